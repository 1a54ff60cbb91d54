using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for MainServerWindow.xaml: the panel of the Chat Server (servertype 0) or
    /// File Server (servertype 1) folder, listing that kind's servers.
    /// </summary>
    public partial class MainServerWindow : Grid
    {
        private Window1 parentwnd;
        public MainServerWindow(Window1 parentwnd, ref Canvas canvas1, conninfos conninfos1, int servertype)
        {
            this.parentwnd = parentwnd;
            Resources["canvas1"] = canvas1;
            Resources["conninfos1"] = conninfos1;

            InitializeComponent();

            titlelabel.Content = servertype == 0 ? "Chat Servers" : "File Servers";
        }
    }
}
