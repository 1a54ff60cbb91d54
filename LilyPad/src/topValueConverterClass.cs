/*
 * WPF converters for one-way bindings that turn a twodoubles value into the sum of its two parts.
 * The first returns the sum as a double and the second as a string. ConvertBack throws in both, so
 * they cannot be used for two-way bindings.
 */
using System;
using System.Windows.Data;

namespace LilyPad
{
    public class TopValueConverterClass : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must supply a twodoubles; any other value makes the cast throw. For
            // example, window 100 and button 25 give 125.
            twodoubles td= (twodoubles)value;
            return td.add();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class TopValueConverterClass2 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            twodoubles td = (twodoubles)value;
            // Same sum as text, so window 100 and button 25 give "125".
            return td.add().ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Pairs a window and a button value; the public fields and the properties read and write the
    /// same storage.
    /// </summary>
    public class twodoubles
    {
        public double window, button;
        public twodoubles(double window, double button)
        {
            this.window = window;
            this.button = button;
            
        }
        public double add(){return window + button;}
        public double Window { get { return window; } set { window = value; } }
        public double Button { get { return button; } set { button = value; } }
    }
}
