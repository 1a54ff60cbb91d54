/*
 * Joins the str values of a StringObject collection into one string for one-way display, with no
 * separator: items "ab" and "cd" give "abcd", and an empty collection gives "".
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace LilyPad {
	public class liststrobjToStringConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any other value type becomes null here, and the loop then throws
			// NullReferenceException.
			ObservableCollection<StringObject> obj = value as ObservableCollection<StringObject>;
			String ret = String.Empty;
			foreach (StringObject strobj in obj) {
				ret += strobj.str;
			}
			return ret;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
