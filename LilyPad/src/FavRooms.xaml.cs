/*
 * Lets the user keep a list of favourite rooms, edit each entry and join one through the main
 * window. The favroomslist passed in is stored as the "favrooms" window resource, and adding,
 * removing and applying all act on that same list object. The password box is copied to and from
 * the selected roomconninfo by hand on selection change and on Apply. Joining goes through
 * addfavroom, which asks Window1 to add the room only when a connection is selected and connected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for FavRooms.xaml
    /// </summary>
    public partial class FavRooms : Window
    {
        Window1 wnd1;
        /// <summary>
        /// The list is stored as a resource before InitializeComponent so it is already in place
        /// when the XAML is loaded.
        /// </summary>
        public FavRooms(favroomslist roomslist1, Window1 wnd1)
        {
            this.Resources["favrooms"] = roomslist1;
            this.wnd1 = wnd1;
            InitializeComponent();
            // PasswordBox.Password is not a dependency property and cannot be bound, so the
            // selected entry's password is copied in by hand here and in the selection handler.
            if (roomslistbox.SelectedItem != null && roompass != null)
            {
                roompass.Password = ((roomconninfo)roomslistbox.SelectedItem).loginpass;
            }
            this.Topmost = true;
      
        }

        private void addbutton_Click(object sender, RoutedEventArgs e)
        {
            // A new entry is built from the current field values and then selected, so the fields
            // show it right away.
            roomconninfo inroom = new roomconninfo(roomnametextbox.Text, roomuname.Text, roompass.Password, autojoincb.IsChecked.Value);
            ((favroomslist)Resources["favrooms"]).Add(inroom);
            roomslistbox.SelectedItem = inroom;
        }

        private void joinbutton_Click(object sender, RoutedEventArgs e)
        {
            // Despite the button's name, this joins the selected room rather than adding one.
            addfavroom();
        }

        private void removebutton_Click(object sender, RoutedEventArgs e)
        {
            if (roomslistbox.SelectedItem != null)
            {
                ((favroomslist)Resources["favrooms"]).Remove((roomconninfo)roomslistbox.SelectedItem);
            }
        }

        private void closebutton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void applybutton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the edited name, user and auto-join values into the selected entry; the
            // password is written separately because it has no binding.
            roomnametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            roomuname.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (roomslistbox.SelectedItem != null && roompass != null)
            {
                ((roomconninfo)roomslistbox.SelectedItem).loginpass = roompass.Password;
            }
            autojoincb.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
        }

        private void roomslistbox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            addfavroom();
    
        }

        private void addfavroom()
        {
            // Joins only with a selected, connected connection and a selected item whose text is
            // not empty; otherwise nothing happens and the window stays open.
            if(wnd1.selccsubfolder!=null && wnd1.selccsubfolder.conndomain.isconnected.bool1 &  roomslistbox.SelectedItem!=null && roomslistbox.SelectedItem.ToString()!=""){
                roomconninfo rci = (roomconninfo)roomslistbox.SelectedItem;
                wnd1.addroom(rci.roomname, rci.loginuname, rci.loginpass);
                Close();
        }
        }

        private void roomslistbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (roomslistbox.SelectedItem != null && roompass != null)
            {
                roompass.Password = ((roomconninfo)roomslistbox.SelectedItem).loginpass;
            }
        }
    }
}
