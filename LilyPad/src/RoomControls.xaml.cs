using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    // A room's bans and classes, as the server sent them (18/); Apply sends them back (19/).
    public partial class RoomControls : Window
    {
        string roomname;
        ClientChatConn conndomain;
        public RoomControls(string roomname, IPNames banslist1, userclasses uclasses1, ClientChatConn conndomain, ref Dictionary<int, List<string>> msgs)
        {
            this.roomname = roomname;
            this.conndomain = conndomain;
            Resources["banslist1"] = banslist1;
            Resources["uclasses1"] = uclasses1;
            InitializeComponent();
            Title = "Room Controls: " + roomname;
        }

        private void addbanbutton_Click(object sender, RoutedEventArgs e)
        {
            ((IPNames)Resources["banslist1"]).Add(new IPName(bannametextbox.Text, bandomaintextbox.Text, baniptextbox.Text, banreasontextbox.Text));
        }

        private void removebanbutton_Click(object sender, RoutedEventArgs e)
        {
            if (banslistview.SelectedItem != null)
                ((IPNames)Resources["banslist1"]).Remove((IPName)banslistview.SelectedItem);
        }

        private void addclassbutton_Click(object sender, RoutedEventArgs e)
        {
            userclass uclass1 = new userclass(classnametextbox.Text, new loginpw(classunametextbox.Text, classpasstextbox.Text));
            byte.TryParse(classsidtextbox.Text, out uclass1.sid);
            ((userclasses)Resources["uclasses1"]).Add(uclass1);
        }

        private void removeclassbutton_Click(object sender, RoutedEventArgs e)
        {
            if (classeslistview.SelectedItem != null)
                ((userclasses)Resources["uclasses1"]).Remove((userclass)classeslistview.SelectedItem);
        }

        private void applybutton_Click(object sender, RoutedEventArgs e)
        {
            conndomain.addmsg(((int)MsgMode.chat.setroomstats).ToString() + "/" + roomname + "/"
                + ((IPNames)Resources["banslist1"]).MakeString() + "/" + ((userclasses)Resources["uclasses1"]).MakeString());
            Close();
        }

        private void closebutton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
