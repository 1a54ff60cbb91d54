/*
 * Reduces a citems collection to its distinct foldername values in first-seen order; for example,
 * folders A, B, A give A, B.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
namespace LilyPad {
	public class uniqueFolderConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A non-citems value becomes null and the loop throws; the returned List is a new
			// snapshot that later collection changes do not update.
			citems obj = value as citems;
			List<String> foldernames = new List<string>();
			foreach (citem curitem in obj) {
				if (!foldernames.Contains(curitem.foldername))
				{
					foldernames.Add(curitem.foldername);
				}
			}
			return foldernames;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
