/*
 * Backs the general settings panel of a chat server. The constructor puts the connection info and
 * canvas into the grid's resources. The Apply button writes every edited field back through its
 * binding, then raises a change notification on the connection info.
 */
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for ServerGeneralWindow.xaml
    /// </summary>
    public partial class ServerGeneralWindow : Grid
    {
        private Window1 parentwnd;
        public ServerGeneralWindow(Window1 parentwnd, ref conninfo inconninfo1, ref Canvas canvas1)
        {
            this.parentwnd = parentwnd;
            // These resources are stored before InitializeComponent so they are already present
            // when the markup is loaded and looks them up.
            Resources["canvas1"] = canvas1;
            Resources["conninfo1"] = inconninfo1;
     

            InitializeComponent();
        }

        private void applychatserverbutton_Click(object sender, RoutedEventArgs e)
        {
            // Each field's current value is pushed into its bound source here, before the
            // notification below, so anything reacting to that notification reads the new values.
            srvrnametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            initporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            begporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            endporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            maxuserstextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            welcometextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            autoconncheckbox.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
            ((conninfo)Resources["conninfo1"]).Notify(string.Empty); // every property, for MainServerWindow
        }
    }
}
