/*
 * Panel for editing a connection's ban list. The add button builds an IPName from the four text
 * boxes and adds it to the shared conninfo's banslist. The remove button takes the list box
 * selection out of it, and Apply commits the boxes to their bindings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using Microsoft.Win32;

namespace LilyPad {
    public partial class ServerBansWindow : Grid {

        public ServerBansWindow(ref conninfo conninfo1, ref Canvas canvas1) {
            // Both resources are stored before InitializeComponent, so markup that refers to
            // "conninfo1" or "canvas1" can resolve them while it loads.
            Resources["conninfo1"] = conninfo1;
            Resources["canvas1"] = canvas1;

            InitializeComponent();
        }

        private void addchatserverbutton_Click(object sender, RoutedEventArgs e) {
            ((conninfo)FindResource("conninfo1")).banslist.Add(new IPName(bannametextbox.Text, bandomaintextbox.Text, baniptextbox.Text, banreasontextbox.Text));
        }

        private void removechatserverbutton_Click(object sender, RoutedEventArgs e) {
            ((conninfo)Resources["conninfo1"]).banslist.Remove((IPName)banslistbox.SelectedItem);
        }

        private void applychatserverbutton_Click(object sender, RoutedEventArgs e) {
            // Each call pushes the box's current text into its bound source, so the four fields
            // are committed together when Apply is clicked.
            bannametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            bandomaintextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            baniptextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            banreasontextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void removebanmenuitem_Click(object sender, RoutedEventArgs e) {

        }

    }
}
