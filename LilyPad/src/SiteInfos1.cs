/*
 * Observable collection of siteinfo items with no added members.
 */
namespace LilyPad {
using System.Collections.ObjectModel;


public class siteinfos1 : ObservableCollection<siteinfo> {

}
}
