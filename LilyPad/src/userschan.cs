/*
 * Observable list of userinchan entries that notifies bound views when members change.
 */
using System.Collections.ObjectModel;

namespace LilyPad {
	public class userschan : ObservableCollection<userinchan>
	{

	}
}
