/*
 * Grid that lists the userRights of one conninfo and edits them through a context menu. The menu
 * is rebuilt on each right-button release over the list, with Add, Edit and Remove entries. Add
 * and Edit open a modal UserSettings dialog on the chosen entry. Remove takes the selected entry
 * out of the conninfo's fur list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Cryptography;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for UserRightsWindow.xaml
    /// </summary>
    public partial class UserRightsWindow : Grid
    {
        public UserRightsWindow(ref conninfo conninfo1, ref Canvas canvas1)
        {
            // These must be set before InitializeComponent so that the XAML bindings find them.
            this.Resources["conninfo1"] = conninfo1;
            this.Resources["canvas1"] = canvas1;
            InitializeComponent();
        }

        private void editmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (userListView.SelectedItem != null)
            {
                userRights ur = (userRights)userListView.SelectedItem;
                // The selected entry is passed by reference and the dialog is modal, so changes
                // are in place when ShowDialog returns.
                UserSettings us = new UserSettings(ref ur);
                us.ShowDialog();
            }
        }

        private void removemenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (userListView.SelectedItem != null)
            {
                ((conninfo)Resources["conninfo1"]).fur.Remove((userRights)userListView.SelectedItem);
            }
        }

        private void addmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            // The new entry is added to fur before the dialog opens, and it stays in the list
            // however the dialog is closed.
            userRights newrights = new userRights();
            ((conninfo)Resources["conninfo1"]).fur.Add(newrights);
            UserSettings us = new UserSettings(ref newrights);
            us.ShowDialog();
        }

        private void userListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A new menu replaces the previous one on every right-button release, and its three
            // items are wired to the handlers above.
            ContextMenu cm = new ContextMenu();
            MenuItem addmenuitem = new MenuItem();
            MenuItem editmenuitem = new MenuItem();
            MenuItem removemenuitem = new MenuItem();
            addmenuitem.Header = "Add";
            addmenuitem.Click += new RoutedEventHandler(addmenuitem1_Click);
            cm.Items.Add(addmenuitem);

            editmenuitem.Header = "Edit";
            editmenuitem.Click += new RoutedEventHandler(editmenuitem1_Click);
            cm.Items.Add(editmenuitem);

            removemenuitem.Header = "Remove";
            removemenuitem.Click += new RoutedEventHandler(removemenuitem1_Click);
            cm.Items.Add(removemenuitem);
            userListView.ContextMenu = cm;
        }
    }
}
