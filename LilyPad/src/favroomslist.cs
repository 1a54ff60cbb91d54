/*
 * Observable list of roomconninfo entries that notifies bound views when items change.
 */
using System.Collections.ObjectModel;

namespace LilyPad
{
	public class favroomslist : ObservableCollection<roomconninfo>
	{

	}
}
