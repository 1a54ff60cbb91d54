/*
 * Observable list of roominfo entries that notifies bound views on change.
 */
using System.Collections.ObjectModel;

namespace LilyPad {
	public class roominfos : ObservableCollection<roominfo>
	{
	}
}
