/*
 * A window for editing a userRights object. The constructor exposes the object and its Shares and
 * Searches collections as resources for the XAML bindings. Shares (DirMap items) and search
 * folders (foldersearch items) each get an Add/Edit/Remove context menu that is rebuilt on mouse
 * down. Shares are edited in the FilePath dialog, and search folders through a folder browser.
 * Apply pushes the text-box bindings and packs three check boxes into the selected share's sid
 * byte, which the bittobool converters read bit by bit.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;




namespace LilyPad
{
    public partial class UserSettings : Window
    {

        public UserSettings(ref userRights inrights)
        {
            // These resource keys must exist before InitializeComponent so the XAML bindings
            // resolve while the window loads.
            this.Resources["urights3"] = inrights;
            this.Resources["dirmaps1"] = inrights.Shares;
            this.Resources["searchdirs"] = inrights.Searches;
            
            InitializeComponent();

            this.Topmost = true;
        }



        /// <summary>
        /// A fresh menu with new items is built on each mouse down and replaces the previous one,
        /// so the Click handlers do not pile up on the same items.
        /// </summary>
        private void sharelist_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {


            ContextMenu con = new ContextMenu();

            MenuItem addmenuitem1 = new MenuItem();
            MenuItem editmenuitem1 = new MenuItem();
            MenuItem removemenuitem1 = new MenuItem();


            addmenuitem1.Header = "Add";
            addmenuitem1.Click += new RoutedEventHandler(addmenuitem1_Click);
            con.Items.Add(addmenuitem1);

            editmenuitem1.Header = "Edit";
            editmenuitem1.Click += new RoutedEventHandler(editmenuitem1_Click);
            con.Items.Add(editmenuitem1);

            removemenuitem1.Header = "Remove";
            removemenuitem1.Click += new RoutedEventHandler(removemenuitem1_Click);
            con.Items.Add(removemenuitem1);

            pathrightslistview.ContextMenu = con;


        }



        private void removemenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (pathrightslistview.SelectedItems != null)
            {

                // Walking from the end keeps the remaining indices valid while each removal from
                // the bound collection shrinks SelectedItems.
                for (int i = (pathrightslistview.SelectedItems.Count - 1); i >= 0; i--)
                {
                    (((dirmaps)this.Resources["dirmaps1"])).Remove((DirMap)pathrightslistview.SelectedItems[i]);
                }


            }
        }

        private void editmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (pathrightslistview.SelectedItem != null)
            {
                DirMap dmap = (DirMap)pathrightslistview.SelectedItem;

                // The dialog edits the selected DirMap object itself, so nothing has to be written
                // back to the collection afterwards.
                FilePath fileform = new FilePath(ref dmap);
                fileform.Owner = this;
                fileform.ShowDialog();

            }
        }

        private void addmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            // The new DirMap joins the collection before the dialog opens, so it stays in the list
            // even when the dialog is cancelled.
            DirMap dmap = new DirMap();

            (((dirmaps)this.Resources["dirmaps1"])).Add(dmap);

            FilePath fileform = new FilePath(ref dmap);
            fileform.Owner = this;
            fileform.ShowDialog();

        }

        private void addsearchmenuitem1_Click(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.FolderBrowserDialog curfolder = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = curfolder.ShowDialog();

            // A folder is added only on OK, and a new entry starts with depth "0".
            if (result == System.Windows.Forms.DialogResult.OK)
            {

                (((foldersearches)this.Resources["searchdirs"])).Add(new foldersearch(curfolder.SelectedPath,  "0"));

            }

        }

        private void editsearchmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (searcheslistbox.SelectedItem != null)
            {
                System.Windows.Forms.FolderBrowserDialog curfolder = new System.Windows.Forms.FolderBrowserDialog();

                // The selected row is kept so its index and depth can be used after the browser
                // closes.
                foldersearch currow = (foldersearch)searcheslistbox.SelectedItem;

                curfolder.SelectedPath = ((foldersearch)searcheslistbox.SelectedItem).foldname;
                System.Windows.Forms.DialogResult result = curfolder.ShowDialog();

                // The entry is replaced at the same index by a new foldersearch that keeps the old
                // depth, so its position in the list does not change.
                if (result == System.Windows.Forms.DialogResult.OK)
                {

                    (((foldersearches)this.Resources["searchdirs"]))[(((foldersearches)this.Resources["searchdirs"])).IndexOf(currow)] = new foldersearch(curfolder.SelectedPath, currow.depth);

                }

            }
        }

        private void removesearchmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (searcheslistbox.SelectedItems != null)
            {

                // The backward walk keeps indices valid as removals shrink SelectedItems, the same
                // as for shares.
                for (int i = (searcheslistbox.SelectedItems.Count - 1); i >= 0; i--)
                {
                    (((foldersearches)this.Resources["searchdirs"])).Remove((foldersearch)searcheslistbox.SelectedItems[i]);
                }


            }
        }

        private void applybutton_Click(object sender, RoutedEventArgs e)
        {

            // Each text box's current text is pushed to its binding source here, only when Apply
            // is clicked.
            maxperiptextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            maxuserstextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            passtextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            unametextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            DepthTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();




            // The check boxes are written only when a share is selected. For example, with
            // download and list checked, bitsid is 1 + 4 = 5.
            if (pathrightslistview.Items.Count > 0 && pathrightslistview.SelectedItem != null)
            {
                byte bitsid = 0;

                // The values 1, 2 and 4 are the same masks tested by bittobool1, bittobool2 and
                // bittobool3.
                if (dlsid.IsChecked == true)
                    bitsid += 1;
                if (ulsid.IsChecked == true)
                    bitsid += 2;
                if (listsid.IsChecked == true)
                    bitsid += 4;

                ((DirMap)pathrightslistview.SelectedItem).sid = bitsid;


            }


        }

        private void sharelist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {



        }



        private void okbutton_Click(object sender, RoutedEventArgs e)
        {

            // This handler only closes the window and does not run any of the Apply steps.
            this.Close();

        }


        /// <summary>
        /// Like the share list, the search list gets a new Add/Edit/Remove menu on each
        /// right-button press, wired to the search handlers.
        /// </summary>
        private void searcheslistbox_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            ContextMenu con = new ContextMenu();

            MenuItem addsearchmenuitem1 = new MenuItem();
            MenuItem editsearchmenuitem1 = new MenuItem();
            MenuItem removesearchmenuitem1 = new MenuItem();


            addsearchmenuitem1.Header = "Add";
            addsearchmenuitem1.Click += new RoutedEventHandler(addsearchmenuitem1_Click);
            con.Items.Add(addsearchmenuitem1);

            editsearchmenuitem1.Header = "Edit";
            editsearchmenuitem1.Click += new RoutedEventHandler(editsearchmenuitem1_Click);
            con.Items.Add(editsearchmenuitem1);

            removesearchmenuitem1.Header = "Remove";
            removesearchmenuitem1.Click += new RoutedEventHandler(removesearchmenuitem1_Click);
            con.Items.Add(removesearchmenuitem1);

            searcheslistbox.ContextMenu = con;



        }

    }
}
