/*
 * Holds WPF value converters for bindings plus code-behind for three panels. The first is a
 * file-server activity grid whose right-click menu kicks or bans a connected user. The second is a
 * relay rights editor for the user list held in a shared conninfo. The third is an export dialog
 * that hands its checkbox choices to the parent window. The two Grid panels store their conninfo
 * and canvas in Resources before InitializeComponent runs, so both exist when the markup loads.
 * Kick and ban both raise a stop flag on the matching server object; ban also appends an IPName
 * entry to the ban list.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Input;

namespace LilyPad
{
    /// <summary>
    /// One-way converter that casts the bound value to soundfile and shows its name; any other type
    /// throws InvalidCastException, and ConvertBack is not supported.
    /// </summary>
    public class dirfileConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            soundfile afile = (soundfile)value;
            return afile.name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    /// <summary>
    /// Turns a double into a Thickness with only a top margin, 20 less than the input; e.g. 100
    /// gives a top margin of 80, and inputs below 20 give a negative margin.
    /// </summary>
    public class TopMarginConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d = (double)value;
            return new Thickness(0, d - 20, 0, 0); // Magic Number
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }

  
    /// <summary>
    /// Maps an int to true only when it is positive, so zero and negatives give false; the value
    /// must be a boxed int or the unbox throws.
    /// </summary>
    public class isgreaterthanzeroconverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if((int)value>0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    /// <summary>
    /// Interaction logic for FileServerActivityWindow.xaml
    /// </summary>
    public partial class FileServerActivityWindow : Grid
    {

        /// <summary>
        /// File server connection whose aServer.srvrObjects are scanned to find the session behind
        /// a selected row.
        /// </summary>
        private SrvrFileConn filedomain;
    
       
        /// <summary>
        /// The ref parameters are only read and stored, never reassigned.
        /// </summary>
        public FileServerActivityWindow(ref conninfo inconninfo1, ref Canvas canvas1,SrvrFileConn filedomain)
        {

            this.filedomain = filedomain;
            Resources["conninfo1"] = inconninfo1;
            Resources["canvas1"] = canvas1;
            InitializeComponent();
        }

        /// <summary>
        /// Finds the file-mode server object whose useNum equals the selected row's threadnum,
        /// raises its stop flag and adds the user's name, domain and external IP to the ban list in
        /// conninfo1. Only the first match is handled; with no selection or no match nothing
        /// happens.
        /// </summary>
        void banmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (filesrvractivitylistview.SelectedItem != null)
            {
                SrvrUserStats userstats = (SrvrUserStats)filesrvractivitylistview.SelectedItem;
                int usenum = userstats.threadnum;

                foreach (SrvrObj srvrobj1 in filedomain.aServer.srvrObjects)
                {
                    if (srvrobj1.aUser.serverMode == smode.file && srvrobj1.aUser.useNum == usenum)
                    {
                        srvrobj1.aUser.isstop3.ab = true;
                        ((conninfo)Resources["conninfo1"]).banslist.Add(new IPName(userstats.uname.Str, userstats.domain, userstats.extip, "None"));
                        srvrobj1.aUser.isstop3.ab = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same lookup as the ban handler, but it only raises the stop flag and adds no ban entry.
        /// </summary>
        private void kickmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (filesrvractivitylistview.SelectedItem != null)
            {
                SrvrUserStats userstats = (SrvrUserStats)filesrvractivitylistview.SelectedItem;
                int usenum = userstats.threadnum;



                // Both conditions are needed, because the row's threadnum is matched against
                // useNum only among sessions in file mode.
                foreach (SrvrObj srvrobj1 in filedomain.aServer.srvrObjects)
                {
                    if (srvrobj1.aUser.serverMode == smode.file && srvrobj1.aUser.useNum == usenum)
                    {
                        srvrobj1.aUser.isstop3.ab = true;
                        break;
                    }
                }
            }

        }
        

        /// <summary>
        /// Builds a fresh Kick/Ban context menu on every right-button release and attaches it to
        /// the list view, replacing the previous one.
        /// </summary>
        private void filesrvractivitylistview_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContextMenu cmenu = new ContextMenu();
            MenuItem kickmenuitem1 = new MenuItem();
            kickmenuitem1.Header = "Kick";

            kickmenuitem1.Click += new RoutedEventHandler(kickmenuitem1_Click);
            MenuItem banmenuitem1 = new MenuItem();
            banmenuitem1.Header = "Ban";
            banmenuitem1.Click += new RoutedEventHandler(banmenuitem1_Click);




            cmenu.Items.Add(kickmenuitem1);
            cmenu.Items.Add(banmenuitem1);




           
            filesrvractivitylistview.ContextMenu = cmenu;
        }
    }

    /// <summary>
    /// Interaction logic for RelayRightsWindow.xaml
    /// </summary>
    public partial class RelayRightsWindow : Grid
    {




        public RelayRightsWindow(ref conninfo conninfo1,ref Canvas canvas1)
        {

            Resources["conninfo1"] = conninfo1;
            Resources["canvas1"] = canvas1;
            InitializeComponent();
        }



        /// <summary>
        /// Writes the editor fields back to the selected userRights: the username through its
        /// binding, the password and user type directly, and the three permission checkboxes packed
        /// into sid. Does nothing without a selection.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            if (userrightslistbox.SelectedItem != null)
            {

                UsernameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                ((userRights)userrightslistbox.SelectedItem).pwd = PasswordTextBox.Password;




                ((userRights)userrightslistbox.SelectedItem).Usertype = chatuserradio.IsChecked.Value ? 0 : 1;


                // Each checkbox owns one bit: makeroomsid 0x01, changefontsid 0x02, makesoundsid
                // 0x04; with the first and third checked sid becomes 0x05. Adding acts like a
                // bitwise OR because each bit is added at most once.
                byte bitsid=0x00;
                
                if(makeroomsid.IsChecked.Value==true)
                {
                    bitsid+=0x01;
                }
                if (changefontsid.IsChecked.Value == true)
                {
                    bitsid += 0x02;
                }
                if (makesoundsid.IsChecked.Value == true)
                {
                    bitsid += 0x04;
                }
                
                // Pushes the enabled checkbox state to its bound source now, the same way the
                // username is pushed above.
                enabledbox.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
              
                ((userRights)userrightslistbox.SelectedItem).sid = bitsid;
            }
        }

        /// <summary>
        /// Appends a new userRights built from the entered name and password, typed 0 when the chat
        /// radio is checked and 1 otherwise; sid bits are not set here.
        /// </summary>
        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            ((conninfo)Resources["conninfo1"]).Fur.Add(new userRights(UsernameTextBox.Text, PasswordTextBox.Password, ((bool)chatuserradio.IsChecked) ? 0 : 1));
           
                
           

           
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {

            ((conninfo)Resources["conninfo1"]).Fur.Remove((userRights)userrightslistbox.SelectedItem);

        }

        /// <summary>
        /// Loads the selected entry into the controls that are not bound: the password box, the
        /// radio buttons and the three permission checkboxes. Each checkbox is decoded by masking
        /// its bit in sid, the reverse of applyButton_Click; e.g. sid 0x06 checks changefontsid and
        /// makesoundsid only.
        /// </summary>
        private void userrightslistbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
            if (userrightslistbox.SelectedItem != null)
            {
                PasswordTextBox.Password = ((userRights)userrightslistbox.SelectedItem).pwd;


                // Set the values of the radiobuttons
                chatuserradio.IsChecked = ((userRights)userrightslistbox.SelectedItem).usertype == 0? true: false;
                // A usertype other than 0 or 1 leaves both radios unchecked.
                relayuserradio.IsChecked = ((userRights)userrightslistbox.SelectedItem).usertype == 1 ? true: false;
                makeroomsid.IsChecked = (((userRights)userrightslistbox.SelectedItem).sid & 0x01) != 0;
                changefontsid.IsChecked = (((userRights)userrightslistbox.SelectedItem).sid & 0x02) != 0;
                makesoundsid.IsChecked = (((userRights)userrightslistbox.SelectedItem).sid & 0x04) != 0;


            }
                

        }
       
         

        


       


    }
    /// <summary>
    /// Gives true only for a usertype of 0, the value the editor writes when the chat radio is
    /// checked.
    /// </summary>
    public  class userTypeToBooleanConverter : IValueConverter
    {


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
  
    /// <summary>
    /// Shows 1 as Relay and every other value as Chat; ConvertBack returns null.
    /// </summary>
    public class usernumtypetotext : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int usertype = (int)value;
            if (usertype == 1)
            {
                return "Relay";
            }
            else
            {
                return "Chat";
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for ExportWindow.xaml
    /// </summary>
    public partial class ExportWindow : Window
    {
        
    
        private Window1 parentwnd;
        private string savepath;
   
        /// <summary>
        /// Keeps the parent window and target path for the OK handler and keeps the dialog above
        /// other windows.
        /// </summary>
        public ExportWindow(Window1 parentwnd,string savepath)
        {
            this.parentwnd = parentwnd;
            this.savepath = savepath;
            InitializeComponent();
            Topmost = true;
        }

        private void okbutton_Click(object sender, RoutedEventArgs e)
        {
            
            // The fixed false argument and the four checkbox states go straight to the parent's
            // createandserialize along with savepath; the dialog closes only after that call
            // returns.
            parentwnd.createandserialize(savepath,false,chatclientcb.IsChecked.Value,chatservercb.IsChecked.Value,fileclientcb.IsChecked.Value,fileservercb.IsChecked.Value);
            Close();
        }
        private void cancelbutton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
    }
}
