/*
 * Provides a WPF settings panel for a chat server and a base class for user connections. The panel
 * stores the shared connection-info object and canvas as resources before the markup loads, so its
 * bound controls can reach them. Clicking apply writes each edited control back to that object and
 * raises a change notification.
 */
using System.Windows;
using System.Windows.Controls;


namespace LilyPad {
    public partial class ServerFileGeneral : Grid {
        private Window1 parentwnd = null;

        public ServerFileGeneral(Window1 parentwnd, ref conninfo inconninfo1, 
            ref Canvas canvas1) {
            this.parentwnd = parentwnd;
            
            // These keys are added before InitializeComponent so resource lookups in the markup
            // can find them while it loads.
            this.Resources["canvas1"] = canvas1;
            this.Resources["conninfo1"] = inconninfo1;


            InitializeComponent();
        }
        

        private void applychatserverbutton_Click(object sender, RoutedEventArgs e) {
            
            // Each control's value is written to its binding source here, before the notification
            // below reports the change.
            srvrnametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            initporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            begporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            endporttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            maxuserstextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            autoconncheckbox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            ((conninfo)Resources["conninfo1"]).Notify(string.Empty); // every property, for MainServerWindow
       
        }





    }

   




    public class BaseUserConn {
        
   
        public BaseUserConn() 
        {

        }

        public int conntype;

        /// <summary>
        /// Only the property is excluded from XML serialization; the public conntype field is still
        /// serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public int Conntype {
            get {
                return conntype;
            }
            set {
                conntype = value;
            }
        }

        #region isconnected
        public BoxBool isconnected = new BoxBool(false);
      
        public BoxBool Isconnected {
            get {
                return isconnected;
            }
            set { 
                isconnected = value;
            }
        } 
        #endregion


        
       
      
        /// <summary>
        /// These base versions do nothing, and both connect overloads report success, so a subclass
        /// overrides only what it needs.
        /// </summary>
        public virtual void disconnect() { }
        public virtual void disconnect1() { }
        public virtual void disconnect2() { }
        public virtual void disconnect3() { }
        public virtual bool connect() { return true; }
        public virtual bool connect(bool isstart, object locker) { return true; } 

    }
}
