using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class RoomControls : Window
    {
        public RoomControls(string roomname, IPNames banslist1, userclasses uclasses1, ClientChatConn conndomain, ref Dictionary<int, List<string>> msgs)
        {
            InitializeComponent();
        }
    }
}
