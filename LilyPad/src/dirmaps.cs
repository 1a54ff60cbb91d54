/*
 * Observable list of DirMap entries that raises change notifications for bound WPF views.
 */
using System.Collections.ObjectModel;

namespace LilyPad {
	public class dirmaps : ObservableCollection<DirMap> 
	{

	}
}
