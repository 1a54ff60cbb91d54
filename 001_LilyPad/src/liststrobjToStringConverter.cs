using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace LilyPad {
	public class liststrobjToStringConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object sender, System.Globalization.CultureInfo culture)
		{
			ObservableCollection<StringObject> obj = value as ObservableCollection<StringObject>;
			String ret = String.Empty;
			foreach (StringObject str in obj) {
				ret += str.str;
			}
			return ret;
		}
		public object ConvertBack(object value, Type targetType, object sender, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
