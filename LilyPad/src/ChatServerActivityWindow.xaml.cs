using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    // The Activity panel of a chat server: its users (local and relayed) with Kick and Ban.
    public partial class ChatServerActivityWindow : Grid
    {
        private SrvrChatConn chatdomain;

        public ChatServerActivityWindow(ref conninfo inconninfo1, ref Canvas canvas1, SrvrChatConn chatdomain)
        {
            this.chatdomain = chatdomain;
            Resources["conninfo1"] = inconninfo1;
            Resources["canvas1"] = canvas1;
            InitializeComponent();
        }

        // Ends the selected user's session (only users of this server have one); SrvrBase cleans up.
        private SrvrUserStats stopselected()
        {
            SrvrUserStats seluser = chatsrvractivitylistview.SelectedItem as SrvrUserStats;
            if (seluser != null && chatdomain.aServer != null)
            {
                foreach (SrvrObj srvrobj1 in chatdomain.aServer.srvrObjects.ToArray())
                {
                    if (srvrobj1.aUser.serverMode == smode.chat && srvrobj1.aUser.stats == seluser)
                    {
                        srvrobj1.aUser.isstop3.ab = true;
                        return seluser;
                    }
                }
            }
            return null;
        }

        private void kickmenuitem_Click(object sender, RoutedEventArgs e)
        {
            stopselected();
        }

        private void banmenuitem_Click(object sender, RoutedEventArgs e)
        {
            SrvrUserStats seluser = stopselected();
            if (seluser != null)
            {
                ((conninfo)Resources["conninfo1"]).banslist.Add(new IPName(seluser.uname.Str, seluser.domain, seluser.extip, "None"));
            }
        }
    }
}
