/*
 * Grid panel for editing the file server entries (citem) held in a collection shared with the
 * parent Window1. The constructor copies the parent's canvas, selected item and item list into its
 * own resources before InitializeComponent, so the XAML bindings can resolve them. Text fields
 * reach the selected entry through bindings pushed by UpdateSource. The password is copied by hand
 * in both directions.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Security.Cryptography;


namespace LilyPad
{
    /// <summary>
    /// Interaction logic for FileClientWindow.xaml
    /// </summary>
    public partial class FileClientWindow : Grid
    {
        /// <summary>
        /// Kept so the handlers can update the parent's resources and call its folder method.
        /// </summary>
        public Window1 parentwnd;
        
        public FileClientWindow(Window1 parentwnd)
        {

            this.parentwnd = parentwnd;
            // These resources must be set before InitializeComponent, because bindings declared in
            // the XAML look them up while it loads.
            this.Resources["canvas1"] = parentwnd.Canvas1;
            this.Resources["selfitem1"] = (citem)parentwnd.Resources["selfitem1"];
            this.Resources["fitems1"] = (citems)parentwnd.Resources["fitemsall1"];

            InitializeComponent();
            
            
            // The list may already have a selection once the XAML loads, so the password box is
            // filled here as well as on selection change.
            if (navfileserverlistbox.SelectedItem != null && passtextbox != null)
            {
                passtextbox.Password = ((citem)navfileserverlistbox.SelectedItem).login.pass;
            }
        }

        private void addtofileclientbutton_Click(object sender, RoutedEventArgs e)
        {
            if (navfileserverlistbox.SelectedItem != null)
            {
                // Sets the parent's selected item, asks the parent to add a folder for it, and
                // appends it to the parent's "fitems1" list.
                parentwnd.Resources["selfitem1"] = (citem)navfileserverlistbox.SelectedItem;
                parentwnd.fileclientaddfolder((citem)navfileserverlistbox.SelectedItem);
                ((citems)parentwnd.Resources["fitems1"]).Add((citem)navfileserverlistbox.SelectedItem);
            }
        }

        private void addfileserverbutton_Click(object sender, RoutedEventArgs e)
        {
            // Builds a new entry from the current field values and adds it to the shared list; the
            // selected entry itself is not changed.
            parentwnd.Resources["selfitem1"] = (citem)navfileserverlistbox.SelectedItem;
            ((citems)Resources["fitems1"]).Add(new citem(new StringObject(fservernametextbox.Text), fserveraddresstextbox.Text, fserverporttextbox.Text,  fserverfoldertextbox.Text, new loginpw(logintextbox.Text, passtextbox.Password)));
            
        }



        private void applyfileserverbutton_Click(object sender, RoutedEventArgs e)
        {
            if (navfileserverlistbox.SelectedItem == null)
            {
                return;
            }

            // UpdateSource pushes the edited text into the bound entry, while the password is
            // assigned directly.
            logintextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            ((citem)navfileserverlistbox.SelectedItem).login.pass = passtextbox.Password;

            fservernametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            fserveraddresstextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // After the values are written, the grouped view is refreshed so its grouping and
            // order reflect the edited entry.
            fserverporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            ((citem)navfileserverlistbox.SelectedItem).Foldername = fserverfoldertextbox.Text;
            
            ((CollectionViewSource)Resources["GroupedChatItems"]).View.Refresh();

        }

        private void removefileserverbutton_Click(object sender, RoutedEventArgs e)
        {
            ((citems)Resources["fitems1"]).Remove((citem)navfileserverlistbox.SelectedItem);
        }

        private void closebutton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Adds an entry with a free name from findavailname and port "1024", selects it, then
        /// gives it the folder "New Folder".
        /// </summary>
        private void newfileserverbutton_Click(object sender, RoutedEventArgs e)
        {
            citem cit = new citem();
            cit.Name.Str = ((citems)Resources["fitems1"]).findavailname();
            cit.Port = "1024";
            ((citems)Resources["fitems1"]).Add(cit);
            navfileserverlistbox.SelectedItem = cit;
            ((citem)navfileserverlistbox.SelectedItem).Foldername = "New Folder";
        }

        /// <summary>
        /// passtextbox is checked for null because selection can change while the XAML is still
        /// loading.
        /// </summary>
        private void navfileserverlistbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (navfileserverlistbox.SelectedItem != null && passtextbox != null)
            {
                passtextbox.Password = ((citem)navfileserverlistbox.SelectedItem).login.pass;
            }
        }

    }
}
