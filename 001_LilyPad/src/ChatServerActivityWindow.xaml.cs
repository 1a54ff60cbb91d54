using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class ChatServerActivityWindow : Grid
    {
        public ChatServerActivityWindow(ref conninfo inconninfo1, ref Canvas canvas1, SrvrChatConn chatdomain)
        {
            InitializeComponent();
        }
    }
}
