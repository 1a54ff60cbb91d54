/*
 * Two-way converter between a StringObject and its str text; ConvertBack wraps edited text in a
 * new StringObject instead of changing the bound one.
 */
using System;
using System.Windows.Data;

namespace LilyPad {
	public class strobjToStringConverter : System.Windows.Data.IValueConverter
	{


		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			StringObject obj = (StringObject) value;
			return obj.str;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			String str = (String) value;
			return new StringObject(str);
		}
	}
}
