/*
 * Picks an image path for a type code: 0 gives the folder image, 1 the application window image,
 * and anything else an empty string. It is for display only, since ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace LilyPad
{
    public class typeToImageConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String ret = String.Empty;
            // The unboxing cast accepts only a boxed int, and other types throw
            // InvalidCastException.
            switch ((int)value)
            {
                case 0: ret = "Images/folder.png"; break;
                case 1: ret = "Images/App_Window.png"; break;
            }
            return ret;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
