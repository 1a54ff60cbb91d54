/*
 * Observable collection of fileinfo items with no added members.
 */
namespace LilyPad {
    using System.Collections.ObjectModel;
    
    
    public class fileinfos1 : ObservableCollection<fileinfo> {
    }
}
