/*
 * Three one-way WPF value converters each read a boxed byte and return true when one bit is set:
 * bittobool1 tests 0x1, bittobool2 tests 0x2 and bittobool3 tests 0x4. These are the same bit
 * values that UserSettings' apply handler adds into a share's sid byte.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;



namespace LilyPad
{
    public class bittobool1 : IValueConverter
    {


        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to byte, so a boxed int or any other type fails the
            // cast. For example, 5 (binary 101) & 0x1 gives 1, so the result is true.
            if (((byte)value & 0x1) > 0)
                return true;
            else
                return false;

        }


        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Only source-to-target binding works, because converting back always throws.
            throw new NotSupportedException();

        }

    }

    public class bittobool2 : IValueConverter
    {


        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 5 & 0x2 gives 0, so the result is false; 6 & 0x2 gives 2, so it is
            // true.
            if (((byte)value & 0x2) > 0)
                return true;
            else
                return false;

        }


        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();

        }

    }

    public class bittobool3 : IValueConverter
    {


        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 5 & 0x4 gives 4, so the result is true.
            if (((byte)value & 0x4) > 0)
                return true;
            else
                return false;

        }


        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();

        }

    }




}
