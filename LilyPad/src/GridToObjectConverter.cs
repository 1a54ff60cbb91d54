/*
 * WPF value converter that hands the bound value through unchanged; ConvertBack throws
 * NotImplementedException, so it works only in one-way bindings.
 */
using System;
using System.Windows.Data;

namespace LilyPad
{
    public class GridToObjectConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
