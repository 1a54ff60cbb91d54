/*
 * Observable collection of queueitem entries with no added members.
 */
namespace LilyPad {
    using System.Collections.ObjectModel;
    
    
    public class queueitems1 : ObservableCollection<queueitem> {
    }
}
