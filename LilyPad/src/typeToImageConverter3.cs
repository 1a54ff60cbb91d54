/*
 * Maps type codes 0 to 19 to image paths under Images/ for one-way display. Other integers give an
 * empty string, and ConvertBack throws NotImplementedException. Some codes share an image: 7 and
 * 16, 8 and 18, and 10 and 17.
 */
using System;
using System.Windows.Data;

namespace LilyPad {
	public class typeToImageConverter3 : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			String ret = String.Empty;
			// Unboxing to int means a boxed long, short or string throws InvalidCastException
			// rather than matching a case.
			switch ((int)value)
			{
				// Code 0 differs from typeToImageConverter, where 0 is the folder image, while 1
				// gives the same application window image in both.
				case 0: ret = "Images/computer_link.png"; break;
				case 1: ret = "Images/App_Window.png"; break;
				case 2: ret = "Images/group.png"; break;
                case 3: ret = "Images/user.png"; break;
                case 4: ret = "Images/server_link.png"; break;
                case 5: ret = "Images/house_link.png"; break;
                case 6: ret = "Images/cog.png"; break;
                case 7: ret = "Images/transmit.png"; break;
                case 8: ret = "Images/group_delete.png"; break;
                case 9: ret = "Images/chart_organisation.png"; break;
                case 10: ret = "Images/group_gear.png"; break;
                case 11: ret = "Images/computer_go.png"; break;
                case 12: ret = "Images/folder_explore.png"; break;
                case 13: ret = "Images/server_go.png"; break;
                case 14: ret = "Images/house_go.png"; break;
                case 15: ret = "Images/folder_wrench.png"; break;
                case 16: ret = "Images/transmit.png"; break;
                case 17: ret = "Images/group_gear.png"; break;
                case 18: ret = "Images/group_delete.png"; break;
                case 19: ret = "Images/folder.png"; break;
			    
			}
			return ret;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
