/*
 * Turns 0, 1 or 2 into one of three folder captions for one-way display, and any other number
 * yields an empty string.
 */
using System;
using System.Windows.Data;

namespace LilyPad
{

    public class NumToFolderConverter : System.Windows.Data.IValueConverter
    {
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parsing the string form accepts a boxed int or digit text; null throws
            // NullReferenceException and other text throws FormatException.
            int num = int.Parse(value.ToString());
            String ret = String.Empty;
            switch (num)
            {
                case 0: ret = "Options"; break;
                case 1: ret = "Rooms"; break;
                case 2: ret = "Messages"; break;
            }
            return ret;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
