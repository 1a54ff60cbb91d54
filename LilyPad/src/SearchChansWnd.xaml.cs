/*
 * Shows room search results and lets the user join a room or save it to the favourites. The
 * roominfos collection is stored as the "roominfos1" resource before the XAML loads.
 * Double-clicking a result joins it, and right-clicking offers Join and Add. Joining goes through
 * Window1.addroom with the fixed user name "everyone" and an empty password, and only works while
 * the selected connection is connected. Adding puts a roomconninfo into the "favrooms" list held
 * in Window1's resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for SearchChansWnd.xaml
    /// </summary>
    public partial class SearchChansWnd : Window
    {
        Window1 wnd1;
        public SearchChansWnd(roominfos rooms, Window1 wnd1)
        {
            this.wnd1 = wnd1;
            this.Resources["roominfos1"] = rooms;
            InitializeComponent();
            // The mouse handlers are attached in code after InitializeComponent, once the list
            // view exists.
            this.searchresultslistview.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(searchresultslistview_MouseRightButtonDown);
            this.searchresultslistview.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(searchresultslistview_MouseDoubleClick);
        }

        private void searchresultslistview_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            addsearchroom();
            // Closes the window even when the join was skipped.
            Close();
        }

        private void searchresultslistview_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each right-click builds a new menu and sets it as the window's context menu.
            ContextMenu cm = new ContextMenu();
            MenuItem joinitem = new MenuItem();
            joinitem.Header = "Join";
            joinitem.Click += new System.Windows.RoutedEventHandler(joinmenuitem_Click);
            cm.Items.Add(joinitem);
            MenuItem additem = new MenuItem();
            additem.Header = "Add";
            additem.Click += new System.Windows.RoutedEventHandler(addmenuitem_Click);
            cm.Items.Add(additem);
           
            this.ContextMenu = cm;
        }

        private void addmenuitem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (searchresultslistview.SelectedItem != null)
            {
                ((favroomslist)wnd1.Resources["favrooms"]).Add(new roomconninfo(((roominfo)searchresultslistview.SelectedItem).name, "", "", false));
            }
        }

        private void joinmenuitem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (wnd1.selccsubfolder != null && wnd1.selccsubfolder.conndomain.isconnected.bool1 && searchresultslistview.SelectedItem != null)
            {
                wnd1.addroom(((roominfo)searchresultslistview.SelectedItem).name, "everyone", "");
               
            }
            // Unlike the double-click path, the Join menu item closes the window even when no room
            // was joined.
            Close();
        }

        private void addsearchroom()
        {
      
            if (wnd1.selccsubfolder != null && wnd1.selccsubfolder.conndomain.isconnected.bool1 && searchresultslistview.SelectedItem != null)
            {
                wnd1.addroom(((roominfo)searchresultslistview.SelectedItem).name, "everyone", "");
                Close();
            }

        }
    }
}
