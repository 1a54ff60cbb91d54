/*
 * Implements one chat room or private conversation tab. roomgrid shows messages and the user list,
 * and turns user actions into slash-separated protocol strings that start with a chatMsgBeginnings
 * code and the room name, all passed to the room's ClientChatConn through addmsg. A roomtype of 0
 * is a public room where kick, ban, sounds and rights requests are allowed; any other value is
 * sent as a private chat. RoomGridCollection is an observable list of these tabs looked up by
 * name. The sender class queues a message in a connection's per-client list under a monitor and
 * waits to be pulsed back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using System.Windows.Ink;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Media;


namespace LilyPad
{
    /// <summary>
    /// Observable list of open room tabs; Dispose does nothing.
    /// </summary>
    public class RoomGridCollection:ObservableCollection<roomgrid>,IDisposable
    {
        // ObservableCollection dispose
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region collection functions

        /// <summary>
        /// Linear search by exact, case-sensitive name; returns the first match, or null when none
        /// matches.
        /// </summary>
        public roomgrid getRoomGrid(string roomname)
        {
            foreach (roomgrid item in Items)
            {
                if (item.roomname1 == roomname)
                {
                    return item;
                }
            }
            return null;
        }


        /// <summary>
        /// Goes through the protected Items list rather than Add, so no CollectionChanged
        /// notification is raised.
        /// </summary>
        public void addroomgrid(roomgrid rgrid1)
        {
            Items.Add(rgrid1);
        }

        /// <summary>
        /// Like addroomgrid, this removes through Items, so no change notification is raised.
        /// </summary>
        public void removeroomgrid(roomgrid rgrid1)
        {
            Items.Remove(rgrid1);
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for roomgrid.xaml
    /// </summary>
    public partial class roomgrid:Grid,IDisposable
    {
        public Window1 wnd1;
        public citem cinfo1;
        public string roomname1;
        /// <summary>
        /// loginname, loginpass and loginport are parallel lists read with the same index.
        /// </summary>
        public siteinfo selfilesiteinfo;
        public ContextMenu cmenu1;
        public soundfiles maindir;
        public int roomtype;
        public ibox wmpvolume;
        public Object locker;
        public ClientChatConn conndomain;

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Stores shared objects both in fields and in Resources before InitializeComponent. It
        /// then seeds the users resource from the markup with the local display name, plus the
        /// other party when roomtype is 1, and hooks Enter handling and the right-click site-info
        /// request.
        /// </summary>
        public roomgrid(ref Canvas canvas1,Window1 wnd1,ref citem cinfo1,string roomname1,ref siteinfo selfilesiteinfo,List<string> fontlist,int roomtype,ref ibox wmpvolume,ref Object locker,ClientChatConn conndomain)
        {
            this.conndomain = conndomain;

            this.locker = locker;
            Resources["wmpvolume"] = wmpvolume;
            this.roomtype = roomtype;
            Resources["defaultfonts"] = fontlist;
   
            this.selfilesiteinfo = selfilesiteinfo;
          
           
            this.cinfo1 = cinfo1;
            Resources["cinfo1"] = cinfo1;
         
            this.wnd1 = wnd1;
            this.roomname1 = roomname1;

            Resources["canvas1"]=canvas1;
            // Each room gets its own soundfiles collection backing the sound picker.
            maindir = new soundfiles();
            Resources["maindir"] = maindir;

            InitializeComponent();

            ((userschan)Resources["users"]).Add(new userinchan(new BoxBool(wnd1.isfserverstarted()), cinfo1.displayname.str));
            if (roomtype == 1)
            {
                ((userschan)Resources["users"]).Add(new userinchan(new BoxBool(wnd1.isfserverstarted()), roomname1));
            }
           
            write.KeyDown += new KeyEventHandler(write_KeyDown);
            
            userslisbox.MouseRightButtonUp += new MouseButtonEventHandler(userslisbox_MouseRightButtonUp);
         }

        /// <summary>
        /// Right-clicking a user in a public room requests that user's site info, but only while
        /// the main window's chatselstreamwriter is set.
        /// </summary>
        void userslisbox_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (roomtype == 0 && userslisbox.SelectedItem != null)
            {
                if (wnd1.chatselstreamwriter != null)
                {
                    addmsg(((int)chatMsgBeginnings.GetUserSiteInfo).ToString() + "/" + roomname1 + "/" + ((userinchan)userslisbox.SelectedItem).uname);
                }
            }
        }


        public void opmenuitem_Click(object sender, RoutedEventArgs e)
        {
            
            ClientChatConn selconn = (ClientChatConn)wnd1.selccsubfolder.conndomain;
            
            if (userslisbox.SelectedItem != null)
                addmsg(((int)chatMsgBeginnings.RoomMakeOp).ToString() + "/" + roomname1 + "/" + ((userinchan)userslisbox.SelectedItem).uname);
          
        }
        public void voicemenuitem_Click(object sender, RoutedEventArgs e)
        {
           
            if (userslisbox.SelectedItem != null)
                addmsg(((int)chatMsgBeginnings.RoomMakeVoice).ToString() + "/" + roomname1 + "/" + ((userinchan)userslisbox.SelectedItem).uname);

        }
        /// <summary>
        /// The clicked button's Tag holds a login name. Each matching entry becomes a file-client
        /// citem for the selected user's name at the site address and that entry's port; it is
        /// added as a folder and to fitems1, and then the popup closes. Stopping at the shorter of
        /// the name and password lists keeps the index valid for both.
        /// </summary>
        public void openloginbutton_Click(object sender, RoutedEventArgs e)
        {

            for (int i = 0; i < selfilesiteinfo.loginname.Count && i < selfilesiteinfo.loginpass.Count; i++)
            {
                if (selfilesiteinfo.loginname[i] == (string)((Button)sender).Tag && userslisbox.SelectedItem != null)
                {
                    citem fitem1 = new citem(new StringObject(((userinchan)userslisbox.SelectedItem).uname), selfilesiteinfo.address, selfilesiteinfo.loginport[i], "new", new loginpw(selfilesiteinfo.loginname[i], selfilesiteinfo.loginpass[i]));
                    wnd1.fileclientaddfolder(fitem1);

                    ((citems)wnd1.Resources["fitems1"]).Add(fitem1);
                }
            }
            popupcontextmenu.IsOpen = false;



        }

        /// <summary>
        /// Same matching as openloginbutton_Click, but it only stores the entry in fitemsall1 and
        /// does not call fileclientaddfolder.
        /// </summary>
        public void saveloginbutton_Click(object sender, RoutedEventArgs e)
        {

            for (int i = 0; i < selfilesiteinfo.loginname.Count && i < selfilesiteinfo.loginpass.Count; i++)
            {
                if (selfilesiteinfo.loginname[i] == (string)((Button)sender).Tag && userslisbox.SelectedItem != null)
                {

                    ((citems)wnd1.Resources["fitemsall1"]).Add(new citem(new StringObject(((userinchan)userslisbox.SelectedItem).uname), selfilesiteinfo.address, selfilesiteinfo.loginport[i], "new", new loginpw(selfilesiteinfo.loginname[i], selfilesiteinfo.loginpass[i])));

                }
            }
            popupcontextmenu.IsOpen = false;

            
        }
      
        /// <summary>
        /// On Return, sends the text as RoomMsg in public rooms and as PrivateMsg otherwise, in the
        /// form code/room/font/10/color/0/text; e.g. hi in room lobby with Arial and Red gives
        /// code/lobby/Arial/10/Red/0/hi. Without a chosen font and color nothing is sent and the
        /// text stays in the box.
        /// </summary>
        void write_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (cinfo1.selfonttype != null && cinfo1.selfontcolor != null)
                {
                    if (roomtype == 0)
                    {
                        addmsg(((int)chatMsgBeginnings.RoomMsg).ToString() + "/" + roomname1 + "/" + cinfo1.selfonttype + "/" + "10" + "/" + cinfo1.selfontcolor + "/" + "0" + "/" + write.Text);
                    }
                    else
                    {
                        addmsg(((int)chatMsgBeginnings.PrivateMsg).ToString() + "/" + roomname1 + "/" + cinfo1.selfonttype + "/" + "10" + "/" + cinfo1.selfontcolor + "/" + "0" + "/" + write.Text);
                    }
                    write.Clear();
                    display.ScrollToBottom();
                }
                else
                {
                    MessageBox.Show("Font name and color must be selected.");
                }
            
            }

        }
        /// <summary>
        /// Builds a wrapped 16pt TextBlock from the font and color names; an unknown color string
        /// makes BrushConverter throw before anything is added. The Add is queued with BeginInvoke,
        /// so ScrollToBottom below can run before the new line appears.
        /// </summary>
        public void addmsgtoprivRoom(string suname,string inmsg,string fonttype,string fontcolor)
        {
           

                TextBlock tb1 = new TextBlock();
                tb1.TextWrapping = TextWrapping.Wrap;
                tb1.Text = suname + ": " + inmsg;
                tb1.FontSize = 16d;
                BrushConverter brushConverter;
                brushConverter = new BrushConverter();
                tb1.Foreground = (Brush)brushConverter.ConvertFromString(fontcolor); ;
               

                FontFamilyConverter fontConverter;
                fontConverter = new FontFamilyConverter();

                tb1.FontFamily = (FontFamily)fontConverter.ConvertFromString(fonttype);

                displaystack.Dispatcher.BeginInvoke(new Action(() => displaystack.Children.Add(tb1)));
              
              
            
           
            display.ScrollToBottom();

        }

     
        private void fontbutton_Click(object sender, RoutedEventArgs e)
        {
            popup2.IsOpen = true;
        }

        /// <summary>
        /// Public rooms only: rebuilds the picker root from cinfo1.soundpath and names it after the
        /// last path segment. E.g. C:\sounds\buzz gives buzz, while a path with no backslash keeps
        /// its whole text. The root is passed to soundlist.dolist before popup1 opens.
        /// </summary>
        private void soundbutton_Click(object sender, RoutedEventArgs e)
        {
            if (roomtype == 0)
            {
                maindir.Clear();
                soundfile maindirsub = new soundfile(0, cinfo1.soundpath, cinfo1.soundpath.Substring(cinfo1.soundpath.LastIndexOf('\\') + 1, cinfo1.soundpath.Length - cinfo1.soundpath.LastIndexOf('\\') - 1));

                soundlist.dolist(maindirsub);



                maindir.Add(maindirsub);
                popup1.IsOpen = true;
            }
        }



        private void okbutton_Click(object sender, RoutedEventArgs e)
        {
            popup1.IsOpen = false;
        }

        /// <summary>
        /// Each button's Tag carries the soundfile of its row.
        /// </summary>
        private void addsound_Click(object sender, RoutedEventArgs e)
        {
            soundfile sfile = (soundfile)((Button)sender).Tag;
            cinfo1.sounds.Add(sfile);
        }


        /// <summary>
        /// Sends a buzz message naming the sound by its path relative to cinfo1.soundpath; e.g.
        /// C:\sounds\a\b.wav under C:\sounds gives \a\b.wav. A path shorter than soundpath throws,
        /// and the error message is shown instead.
        /// </summary>
        private void playsound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                soundfile sfile = (soundfile)((Button)sender).Tag;
                string relpath = sfile.path.Substring(cinfo1.soundpath.Length);
               

                addmsg(((int)chatMsgBeginnings.buzz).ToString() + "/" + roomname1 + "/" + relpath);
               

            }
            catch (Exception err1)
            {
                MessageBox.Show(err1.Message);
            }


        }
        private void removeSound_Click(object sender, RoutedEventArgs e)
        {

            cinfo1.sounds.Remove((soundfile)((Button)sender).Tag);


        }

        /// <summary>
        /// Public rooms only; sends RoomKick for the selected user.
        /// </summary>
        public void kickmenuitem_Click(object sender, RoutedEventArgs e)
        {
            if (roomtype == 0 && userslisbox.SelectedItem != null)
            {
                
                         
                addmsg(((int)chatMsgBeginnings.RoomKick).ToString()+"/"+roomname1 + "/" + ((userinchan)userslisbox.SelectedItem).uname);
                
                
            }


        }

        public void banmenuitem_Click(object sender, RoutedEventArgs e)
        {
            if (roomtype == 0 && userslisbox.SelectedItem != null)
            {
              

                addmsg(((int)chatMsgBeginnings.RoomBan).ToString() + "/" + roomname1 + "/" + ((userinchan)userslisbox.SelectedItem).uname);


               
            }

        }

        /// <summary>
        /// Unlike opeusermenuitem1_Click below, this request is sent only in public rooms.
        /// </summary>
        private void rcontrolsmenuitem_Click(object sender, RoutedEventArgs e)
        {
            if (roomtype == 0)
            {
               
                addmsg(((int)chatMsgBeginnings.RoomGetRights).ToString() + "/" + roomname1);
               
                
            }

        }

        private void opeusermenuitem1_Click(object sender, RoutedEventArgs e)
        {
            addmsg(((int)chatMsgBeginnings.RoomGetRights).ToString() + "/" + roomname1);
        }

        /// <summary>
        /// Double-clicking another user in a public room opens a private room with them through the
        /// selected connection; one's own name is ignored.
        /// </summary>
        private void userslisbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (userslisbox.SelectedItem != null && roomtype == 0 && ((userinchan)userslisbox.SelectedItem).uname != cinfo1.displayname.str)
            {
                wnd1.addprivateroomfinal((ClientChatConn)wnd1.selccsubfolder.conndomain, ((userinchan)userslisbox.SelectedItem).uname);
            }
        }

        private void volumebutton_Click(object sender, RoutedEventArgs e)
        {
            popup3.IsOpen = true;
        }
        /// <summary>
        /// Every outgoing protocol string in this class passes through here to the room's
        /// connection.
        /// </summary>
        public void addmsg(string inmsg)
        {
            conndomain.addmsg(inmsg);
        }
    }

    /// <summary>
    /// Hands one message to a connection's queue for its current client. Under the list's monitor
    /// it appends the message, pulses a waiting consumer and then waits to be pulsed back, so run
    /// blocks until the other side signals; Wait releases the lock meanwhile.
    /// </summary>
    public class sender
    {
        roomgrid room1;
        string msg;
        ClientChatConn selconn;
        public sender(roomgrid room1,string msg,ClientChatConn selconn)
        {
            this.room1=room1;
            this.msg=msg;
            this.selconn=selconn;
        }
        public void run()
        {
            // The same list object serves as both queue and lock, so Pulse and Wait pair only with
            // code that locks this list too.
            Monitor.Enter(selconn.msgs[selconn.clientnum]);
            try
            {
                
                selconn.msgs[selconn.clientnum].Add(msg);

                Monitor.Pulse(selconn.msgs[selconn.clientnum]);
                Monitor.Wait(selconn.msgs[selconn.clientnum]);

            }
            finally
            {
                // Exit sits in finally, so the lock is released even if Add or Wait throws.
                Monitor.Exit(selconn.msgs[selconn.clientnum]);
            }
        }


    }

}
