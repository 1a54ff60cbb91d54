using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for MainChatWindow.xaml: the panel of one chat connection, showing the
    /// server's greeting and the connection's messages.
    /// </summary>
    public partial class MainChatWindow : Grid
    {
        public MainChatWindow(ref Canvas canvas1)
        {
            InitializeComponent();
        }

        private delegate void addmsgDelegate(string msg);
        public void addmsg(string msg)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new addmsgDelegate(addmsg), msg);
                return;
            }
            ((liststring)Resources["chatlines"]).Add(msg);
        }
    }
}
