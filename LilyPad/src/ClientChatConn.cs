using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WMPLib;

namespace LilyPad
{
    // The chat client's connection to a chat server.
    public class ClientChatConn : BaseUserConn
    {
        public Window1 parentwnd;
        public citem connitem;
        public siteinfo selfilesiteinfo;
        public MainChatWindow mainwnd;
        public Dictionary<int, List<string>> msgs;
        public int clientnum;
        public object lock1;
        public List<string> msgbox;
        public TcpClient client;
        public StreamWriter swriter;
        public StreamReader sreader;
        public TcpClient clientRecv;
        public Socket sockRecv;
        public StreamWriter swriterRecv;
        public StreamReader sreaderRecv;
        public int useport;
        public subfolder subfold1;
        public RoomGridCollection roomslist;
        public RoomGridCollection privroomslist;
        public Thread recvThread, sendThread, closeThread;
        public bbox isstop = new bbox(true);
        private bool byuser;

        public ClientChatConn(Window1 parentwnd, ref citem connitem, ref siteinfo selfilesiteinfo, MainChatWindow mainwnd,
            ref Dictionary<int, List<string>> msgs, int clientnum, object lock1)
        {
            this.parentwnd = parentwnd;
            this.connitem = connitem;
            this.selfilesiteinfo = selfilesiteinfo;
            this.mainwnd = mainwnd;
            this.msgs = msgs;
            this.clientnum = clientnum;
            this.lock1 = lock1;
            msgbox = msgs[clientnum];
            roomslist = new RoomGridCollection();
            privroomslist = new RoomGridCollection();
        }

        public override bool connect(bool isstart, object locker)
        {
            Thread athread = new Thread(ConnectThread);
            athread.Start();
            return true;
        }

        public void ConnectThread()
        {
            Thread prev;
            lock (msgbox) { prev = closeThread; }
            if (prev != null)
                prev.Join();
            try
            {
                IPAddress[] serverIP = Dns.GetHostAddresses(connitem.address);
                client = new TcpClient();
                client.Connect(serverIP[0], Convert.ToInt32(connitem.port));
                sreader = new StreamReader(client.GetStream());
                swriter = new StreamWriter(client.GetStream());
                string localaddress = Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString();
                swriter.WriteLine("/" + connitem.login.uname + "/" + connitem.login.pass + "/" + localaddress + "/0/0/0/" + connitem.displayname.str);
                swriter.Flush();
                useport = Convert.ToInt32(sreader.ReadLine());
                if (useport == 0)
                {
                    MessageBox.Show("Username in use, choose a different one.");
                    client.Close();
                    return;
                }
                clientRecv = new TcpClient();
                clientRecv.Connect(serverIP[0], useport);
                sockRecv = clientRecv.Client;
                sreaderRecv = new StreamReader(clientRecv.GetStream());
                swriterRecv = new StreamWriter(clientRecv.GetStream());
                mainwnd.addmsg(sreaderRecv.ReadLine());
                recvThread = new Thread(chatClientRecv);
                sendThread = new Thread(chatClientSend);
                lock (msgbox)
                {
                    msgbox.Clear();
                    byuser = false;
                    isstop.ab = false;
                    isconnected.Bool1 = true;
                }
                recvThread.Start();
                sendThread.Start();
                parentwnd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new noargDelegate(loggedin));
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
                if (client != null)
                    client.Close();
                if (clientRecv != null)
                    clientRecv.Close();
            }
        }

        private delegate void noargDelegate();
        private void loggedin()
        {
            if (!isconnected.bool1)
                return;
            (parentwnd.Resources["ccselconnstatus"] as BoxBool).Bool1 = true;
            parentwnd.chatselstreamwriter = swriter;
            parentwnd.autojoinrooms(this);
            parentwnd.sendfilestats();
        }

        public override void disconnect()
        {
            stop(true);
        }

        // Ends the session once: the send thread writes end2 when the user asked; closer ends the rest.
        private void stop(bool isuser)
        {
            lock (msgbox)
            {
                if (isstop.ab)
                    return;
                isstop.ab = true;
                byuser = isuser;
                isconnected.Bool1 = false;
                Monitor.PulseAll(msgbox);
                closeThread = new Thread(closer);
                closeThread.Start();
            }
        }

        private void closer()
        {
            sendThread.Join();
            recvThread.Join();
            client.Close();
            clientRecv.Close();
            parentwnd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new noargDelegate(closed));
        }

        private void closed()
        {
            (parentwnd.Resources["ccselconnstatus"] as BoxBool).Bool1 = false;
            parentwnd.removeallrooms(this);
            mainwnd.addmsg("Disconnected.");
        }

        // Command channel: one line out, one answer in; the queue is not held while on the wire.
        public void chatClientSend()
        {
            while (true)
            {
                string line;
                lock (msgbox)
                {
                    while (msgbox.Count == 0 && !isstop.ab)
                        Monitor.Wait(msgbox, 100);
                    if (isstop.ab)
                        break;
                    line = msgbox[0];
                }
                try
                {
                    swriter.WriteLine(line);
                    swriter.Flush();
                    if (sreader.ReadLine() == null)
                        stop(false);
                }
                catch (IOException)
                {
                    stop(false);
                }
                lock (msgbox)
                {
                    msgbox.RemoveAt(0);
                    Monitor.PulseAll(msgbox);
                }
            }
            if (byuser)
            {
                try
                {
                    swriter.WriteLine("end2");
                    swriter.Flush();
                }
                catch (IOException) { }
            }
            lock (msgbox)
            {
                msgbox.Clear();
                Monitor.PulseAll(msgbox);
            }
        }

        // Push channel: answer each line at once, then hand it to the UI thread.
        public void chatClientRecv()
        {
            while (!isstop.ab)
            {
                string line;
                try
                {
                    if (!sockRecv.Poll(100000, SelectMode.SelectRead))
                        continue;
                    line = sreaderRecv.ReadLine();
                    if (line != null)
                    {
                        swriterRecv.WriteLine(line == "end" ? "end2" : "1");
                        swriterRecv.Flush();
                    }
                }
                catch (IOException) { line = null; }
                catch (SocketException) { line = null; }
                if (line == null || line == "end")
                    stop(false);
                else if (line.Length > 0)
                    parentwnd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new parselineDelegate(parseline), line);
            }
        }

        // One server line on the UI thread; a line it cannot show (a sound file or font that is not
        // there) is told in the connection's panel instead of ending the program.
        private delegate void parselineDelegate(string line);
        private void parseline(string line)
        {
            try
            {
                parseline2(line);
            }
            catch (Exception e)
            {
                mainwnd.addmsg("Error: " + e.Message);
            }
        }

        private void parseline2(string line)
        {
            int code;
            int slash = line.IndexOf('/');
            if (slash < 0 || !int.TryParse(line.Substring(0, slash), out code))
                return;
            string rem = line.Substring(slash + 1);
            string[] f;
            roomgrid rg;
            switch (code)
            {
                case (int)MsgMode.chat.addroomtoview:       // 17/{room}
                    if (roomslist.getRoomGrid(rem) == null)
                        parentwnd.addroomfinal(rem, this);
                    break;
                case (int)MsgMode.chat.listuserinroom:      // 1/{room}/{user}/{isserver}
                    f = rem.Split(new char[] { '/' }, 3);
                    rg = roomslist.getRoomGrid(f[0]);
                    if (rg != null && f.Length > 1 && finduser(rg, f[1]) == null)
                        ((userschan)rg.Resources["users"]).Add(new userinchan(new BoxBool(f.Length > 2 && f[2] == "1"), f[1]));
                    break;
                case (int)MsgMode.chat.removeuser:          // 7/{room}/{user}
                case (int)MsgMode.chat.kickroomuser:        // 15/{room}/{user}
                    f = rem.Split(new char[] { '/' }, 2);
                    rg = roomslist.getRoomGrid(f[0]);
                    if (rg != null && f.Length > 1)
                        ((userschan)rg.Resources["users"]).Remove(finduser(rg, f[1]));
                    break;
                case (int)MsgMode.chat.chatmsg:             // 2/{room}/{speaker}/{font}/{size}/{color}/{flag}/{text}
                case (int)MsgMode.chat.privchat:            // 21/{tab}/{speaker}/{font}/{size}/{color}/{flag}/{text}
                    f = rem.Split(new char[] { '/' }, 7);
                    if (f.Length < 7 || isignored(f[1]))
                        break;
                    rg = (code == (int)MsgMode.chat.chatmsg ? roomslist : privroomslist).getRoomGrid(f[0]);
                    if (rg == null && code == (int)MsgMode.chat.privchat)
                        rg = parentwnd.addprivateroomfinal(this, f[0]);
                    if (rg != null)
                        rg.addmsgtoprivRoom(f[1], f[6], f[2], f[4]);
                    break;
                case (int)MsgMode.chat.playsoundroom:       // 14/{room}/{speaker}/{relpath}
                    f = rem.Split(new char[] { '/' }, 3);
                    if (f.Length < 3 || isignored(f[1]))
                        break;
                    WindowsMediaPlayer sound = new WindowsMediaPlayerClass();
                    sound.URL = connitem.soundpath + f[2];
                    sound.settings.volume = parentwnd.wmpvolume.num;
                    sound.controls.play();
                    break;
                case (int)MsgMode.chat.removeuserfromroom:  // 24/{room}/{user}: this user was kicked or banned
                    rg = roomslist.getRoomGrid(rem.Split('/')[0]);
                    if (rg != null)
                        parentwnd.removeRoom(rg, this);
                    break;
                case (int)MsgMode.chat.getroomstats:        // 18/{room}/{bans}/{classes}
                    int first = rem.IndexOf('/'), last = rem.LastIndexOf('/');
                    if (first >= 0 && last > first)
                    {
                        // RoomControls sends its 19/ through the selected chat connection: this one
                        parentwnd.selccsubfolder = subfold1;
                        parentwnd.openroomcontrols(rem.Substring(0, first), IPNames.GetIPNames(rem.Substring(first + 1, last - first - 1)),
                            userclasses.GetUserClasses(rem.Substring(last + 1)), swriter, ref msgs);
                    }
                    break;
                case (int)MsgMode.chat.queryfilestatus:     // 3/{user}/{address}/{isadmin}/{u}:{p}:{port}/...
                    f = rem.Split('/');
                    if (f.Length < 3)
                        break;
                    siteinfo site = new siteinfo("", f[0], f[1]);
                    site.isadmin = new BoxBool(f[2] == "1");
                    for (int i = 3; i < f.Length; i++)
                    {
                        string[] login = f[i].Split(':');
                        if (login.Length == 3)
                        {
                            site.loginname.Add(login[0]);
                            site.loginpass.Add(login[1]);
                            site.loginport.Add(login[2]);
                        }
                    }
                    selfilesiteinfo.applynew(site);
                    foreach (roomgrid rg2 in roomslist)
                        if (rg2.userslisbox.SelectedItem != null && ((userinchan)rg2.userslisbox.SelectedItem).uname == f[0])
                            fillmenu(rg2, site);
                    break;
                case (int)MsgMode.chat.showallrooms:        // 12/{name}:{count}/...
                    foreach (string entry in rem.Split('/'))
                    {
                        int colon = entry.LastIndexOf(':'), count;
                        if (colon > 0 && int.TryParse(entry.Substring(colon + 1), out count))
                            ((roominfos)parentwnd.Resources["roomsearchresults"]).Add(new roominfo(entry.Substring(0, colon), count));
                    }
                    break;
                case (int)MsgMode.chat.fileuserstats:       // 8/{user}/{1or0}
                    f = rem.Split('/');
                    if (f.Length > 1)
                        parentwnd.changeUserStat1(f[0], f[1]);
                    break;
                case (int)MsgMode.chat.showerror:           // 10/{text}
                    MessageBox.Show(rem);
                    break;
            }
        }

        // The user's menu in a room: open or save each file login, and the operator's commands.
        private void fillmenu(roomgrid rg, siteinfo site)
        {
            rg.popupcontextmenu.Items.Clear();
            foreach (string lname in site.loginname)
            {
                Button open1 = new Button();
                open1.Content = "Open " + lname;
                open1.Tag = lname;
                open1.Click += new RoutedEventHandler(rg.openloginbutton_Click);
                rg.popupcontextmenu.Items.Add(open1);
                Button save1 = new Button();
                save1.Content = "Save " + lname;
                save1.Tag = lname;
                save1.Click += new RoutedEventHandler(rg.saveloginbutton_Click);
                rg.popupcontextmenu.Items.Add(save1);
            }
            if (site.isadmin.bool1)
            {
                string[] headers = { "Kick", "Ban", "Make op", "Make voice" };
                RoutedEventHandler[] handlers = { rg.kickmenuitem_Click, rg.banmenuitem_Click, rg.opmenuitem_Click, rg.voicemenuitem_Click };
                for (int i = 0; i < headers.Length; i++)
                {
                    MenuItem mi = new MenuItem();
                    mi.Header = headers[i];
                    mi.Click += handlers[i];
                    rg.popupcontextmenu.Items.Add(mi);
                }
            }
        }

        private userinchan finduser(roomgrid rg, string uname)
        {
            foreach (userinchan cur in (userschan)rg.Resources["users"])
                if (cur.uname == uname)
                    return cur;
            return null;
        }

        private bool isignored(string uname)
        {
            if (parentwnd.ignoreEnabled.bool1)
                foreach (StringObject cur in parentwnd.chatignores)
                    if (cur.str == uname)
                        return true;
            return false;
        }

        // From roomgrid on the UI thread: queued by a sender2 thread.
        public void addmsg(string msg)
        {
            Thread athread = new Thread(new sender2(msg, this).run);
            athread.Start();
        }

        // Join, from addroomobj's thread: waits until a line has gone.
        public void addmsg2(string msg)
        {
            lock (msgbox)
            {
                if (isstop.ab)
                    return;
                msgbox.Add(msg);
                Monitor.PulseAll(msgbox);
                Monitor.Wait(msgbox);
            }
        }

        // From the UI thread: queued without waiting.
        public void addmsg3(string msg)
        {
            lock (msgbox)
            {
                if (isstop.ab)
                    return;
                msgbox.Add(msg);
                Monitor.PulseAll(msgbox);
            }
        }
    }
}
