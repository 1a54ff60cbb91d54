/*
 * Main application window that hosts chat and file clients and servers as panels on a shared
 * canvas, listed in a navigation tree of folders, subfolders and subitems held in the window's
 * resources. Startup loads a font list and saved settings, builds the four top-level folders,
 * recreates the saved server and client entries, and connects the servers and chat clients marked
 * for auto-connect. Background connection threads call methods here that re-invoke themselves on
 * the UI dispatcher to add or remove room grids and to update user status. Outgoing protocol
 * messages are queued by locking a per-client string list, appending a "code/args" string and
 * pulsing that list's monitor. The selected chat client, chat server, file client and file server
 * subfolders are kept in fields that the tree's selection handler sets and most button handlers
 * read. Closing asks for confirmation, disconnects every connection on a worker thread, and then
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace LilyPad
{
    public partial class Window1 : Window, IDisposable
    {
        public int numdisc = 0;
        public int numconn = 0;
        public List<BaseUserConn> alldomains;
        public string msg;
        public Thread recvThread;
        public List<FileBrowser> filelist;
        public subfolders fileitems;
        public List<roomInfo> channels;
        public bbox isstop3;
        public bbox isstop4;
        public bbox isstop5;
        public List<int> stopList;
        public List<int> stopList2;
        public List<int> stopList3;
        public List<int> actRelays;
        public List<relayconninfo> relayconns;
        public ibox localnum;
        public System.Windows.Threading.Dispatcher _dispatcher;
        protected List<SrvrUserStats> userStats;
        /// <summary>
        /// Running z-order counter. Each time a panel is brought forward it gets ++highzidx, so the
        /// latest panel sits above every earlier one on Canvas1. Only highzidx is advanced in this
        /// window.
        /// </summary>
        public int highzidx = 0, highzidx2 = 0, highzidx3 = 0, highzidx4 = 0;
        /// <summary>
        /// Current selections for chat client, chat server, file client and file server. They are
        /// set by mainNavTreeView_SelectedItemChanged and when a client folder is created, and most
        /// handlers cast their conndomain to the matching connection class.
        /// </summary>
        public subfolder selccsubfolder;
        public subfolder selcssubfolder;
        public subfolder selfcsubfolder;
        public subfolder selfssubfolder;
        /// <summary>
        /// Writer of the selected file client's connection. It is refreshed whenever selfcsubfolder
        /// changes and is passed by ref to FileSearchWindow.
        /// </summary>
        public StreamWriter fileselstreamwriter;
        /// <summary>
        /// Writer of the chat client connection that was last selected, that last opened a private
        /// room, or that is auto-joining rooms.
        /// </summary>
        public System.IO.StreamWriter chatselstreamwriter;
        public AddServiceWindow addcswnd1;
        public siteinfo selfilesiteinfo;
        SearchChansWnd searchchanswnd1;
        /// <summary>
        /// Tray icon shown for the window's lifetime and hidden once closing is confirmed.
        /// </summary>
        private System.Windows.Forms.NotifyIcon MyNotifyIcon;
        public List<String> fontlist;
        loginpw reginfo;
        /// <summary>
        /// Shared volume box, starting at 50, passed by ref into every roomgrid so all rooms read
        /// and change the same value.
        /// </summary>
        public ibox wmpvolume = new ibox(50);
        /// <summary>
        /// Ignore list whose dispatcher is set to the UI dispatcher in the constructor; it is
        /// handed to RoomIgnores together with ignoreEnabled.
        /// </summary>
        public liststringobs chatignores;
        public BoxBool ignoreEnabled;
        public System.IO.StreamWriter connlog;
        /// <summary>
        /// Counters for the file-stat exchange. sendfilestats resets both to zero, and
        /// changeUserStat1 increments numstatreply once per reply.
        /// </summary>
        public int numstatreply;
        public int numstatsent;
        /// <summary>
        /// Outgoing message queues keyed by client number. getChatClientNum and getFileClientNum
        /// pick the keys, and each new connection receives the dictionary together with its own
        /// number.
        /// </summary>
        public Dictionary<int, List<string>> chatmsgs = new Dictionary<int, List<string>>();
        public Dictionary<int, List<string>> filemsgs = new Dictionary<int, List<string>>();
        public string rname1, uname1, pass1;
        /// <summary>
        /// Lock object passed to ClientChatConn.connect by the connect button and by runconnect;
        /// chatclientaddfolder passes a fresh one for each client instead.
        /// </summary>
        public object locker = new object();
        /// <summary>
        /// Holds the per-room lock objects handed to each new roomgrid, so every grid gets its own
        /// lock and the window keeps a reference to it.
        /// </summary>
        public List<object> lockers1 = new List<object>();
        
        public Window1()
        {
            // The font list has to be loaded before deserialize, because addmainfolders(0) passes
            // it to ChatClientWindow.
            deserializefontlist();
            // InitializeComponent creates Canvas1, mainNavTreeView and the XAML resources
            // (folders1, the conninfos and citems lists) that deserialize fills, so it must run
            // before the settings load.
            InitializeComponent();
            selfilesiteinfo = new siteinfo();
            // Loads settings.xml from the user's documents folder as the main load, which also
            // builds the top-level folders and performs auto-connect.
            deserialize("settings.xml", true);
            filelist = new List<FileBrowser>();
            fileitems = new subfolders();
            channels = new List<roomInfo>();
            localnum = new ibox(1);
            actRelays = new List<int>();
            relayconns = new List<relayconninfo>();
            channels = new List<roomInfo>();
            chatignores = new liststringobs();
            chatignores.dispatcherUIThread = Dispatcher;
            ignoreEnabled = new BoxBool(true);
            localnum = new ibox(0);

            // Works together with OnStateChanged: minimizing hides the window, and double-clicking
            // the tray icon shows it again and restores the normal state.
            MyNotifyIcon = new System.Windows.Forms.NotifyIcon();
            MyNotifyIcon.Icon = LilyPad.Properties.Resources.Lillypad;
            MyNotifyIcon.Visible = true;
            MyNotifyIcon.DoubleClick+=
                delegate(object sender, EventArgs args)
                {
                    this.Show();
                    this.WindowState = WindowState.Normal;
                };
            // The Closing handler cancels the first close and starts the disconnect sequence; see
            // Window1_Closing.
            this.Closing += new System.ComponentModel.CancelEventHandler(Window1_Closing);
        }
        /// <summary>
        /// Hides the window when it is minimized, so it stays reachable only through the tray
        /// icon's double-click.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                this.Hide();
            }
            base.OnStateChanged(e);
        }
        /// <summary>
        /// Creates one top-level navigation folder with its panel. intype sets both Conntype1 and a
        /// separate type1 code: 0 chat client gives 0, 1 file client gives 11, 2 chat server gives
        /// 4, 3 file server gives 13.
        /// </summary>
        void addmainfolders(int intype)
        {
            folder newfolder1 = new folder();
            switch (intype)
            {
                case 0:
                    newfolder1.Name.Str = "Chat Client";
                    // The chat client panel receives the font list loaded by deserializefontlist.
                    newfolder1.panel1 = new ChatClientWindow(this, fontlist);
                    newfolder1.type1 = 0;
                    newfolder1.Conntype1 = intype;
                     break;
                case 1:
                    newfolder1.Name.Str = "File Client";
                    newfolder1.panel1 = new FileClientWindow(this);
                    newfolder1.type1 = 11;
                    newfolder1.Conntype1 = intype;
                    break;
                case 2:
                    newfolder1.Name.Str = "Chat Server";
                    // Server panels get the window's canvas by ref and the conninfos list from
                    // resources; the last argument is 0 for chat and 1 for file.
                    newfolder1.panel1 = new MainServerWindow(this, ref Canvas1, (conninfos)Resources["cconninfos1"], 0);
                    newfolder1.type1 = 4;
                    newfolder1.Conntype1 = intype;
                    break;
                case 3:
                    newfolder1.Name.Str = "File Server";
                    newfolder1.panel1 = new MainServerWindow(this, ref Canvas1, (conninfos)Resources["fconninfos1"], 1);
                    newfolder1.type1 = 13;
                    newfolder1.Conntype1 = intype;
                    break;
            }
            // The folder joins folders1, which backs the navigation tree, and its panel goes onto
            // Canvas1. AddItem, removeItem and the other lookups later find the folder by its
            // conntype1.
            folders folders1 = (folders)Resources["folders1"];
            folders1.Add(newfolder1);
            Canvas1.Children.Add(newfolder1.panel1);
        }
        /// <summary>
        /// e.Cancel is set on every path, so this close itself never completes. After OK, the
        /// handler unhooks itself and runs runDisconnect on a worker thread, and that thread ends
        /// by calling closeMainWindow. That second Close runs without this handler attached and so
        /// goes through. Choosing Cancel leaves the window open with the handler still attached.
        /// </summary>
        void Window1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MessageBoxResult.OK == MessageBox.Show("Are you sure you want to close Lilypad?", "Confirm Close", MessageBoxButton.OKCancel))
            {
                MyNotifyIcon.Visible = false;
                // Removing the handler first lets the later Close from closeMainWindow proceed
                // instead of prompting again; delegates for the same method on the same instance
                // compare equal, so this unhooks the one added in the constructor.
                this.Closing -= new System.ComponentModel.CancelEventHandler(Window1_Closing);
                Thread runthread = new Thread(new ThreadStart(runDisconnect));
                runthread.Start();    
   
            }
            e.Cancel = true;
        }
        /// <summary>
        /// Closes the connection log and then follows the standard dispose pattern. connlog is
        /// closed without a null check, so it must be assigned before Dispose is called.
        /// </summary>
        public void Dispose()
        {
            connlog.Close();

            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose hook for derived classes; it does nothing here for either value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Runs on the worker thread started by Window1_Closing and makes three passes over
        /// folders1: file clients (conntype1 1), then chat and file servers (2 and 3), then chat
        /// clients (0). Each connected domain is disconnected and its threads are joined, so a pass
        /// finishes only after those threads have exited. Finally closeMainWindow marshals Close
        /// back to the UI thread.
        /// </summary>
        public void runDisconnect()
        {
            folders folders1 = (folders)Resources["folders1"];
            foreach (folder curf in folders1)
            {
                if (curf.conntype1 == 1)
                {
                    foreach (subfolder cursf in curf.subfolds)
                    {
                        // Only connected domains are touched. The folder's conntype1 checked above
                        // decides which connection class the cast assumes.
                        if (cursf.conndomain.isconnected.bool1)
                        {
                            ((ClientFileConn)cursf.conndomain).disconnect();

                            ((ClientFileConn)cursf.conndomain).recvThread.Join();
                            ((ClientFileConn)cursf.conndomain).sendThread.Join();
                        }
                    }
                }
            }
            // Second pass, for servers, which each join one thread (aThread) rather than a receive
            // and send pair.
            folders folders2 = (folders)Resources["folders1"];
            foreach (folder curf in folders2)
            {
                if (curf.conntype1 == 2)
                {
                    foreach (subfolder cursf in curf.subfolds)
                    {
                        if (cursf.conndomain.isconnected.bool1)
                        {
                            ((SrvrChatConn)cursf.conndomain).disconnect();
                            ((SrvrChatConn)cursf.conndomain).aThread.Join();
                        }
                    }
                }
                if (curf.conntype1 == 3)
                {
                    foreach (subfolder cursf in curf.subfolds)
                    {
                        if (cursf.conndomain.isconnected.bool1)
                        {
                            ((SrvrFileConn)cursf.conndomain).disconnect();
                            ((SrvrFileConn)cursf.conndomain).aThread.Join();
                        }
                    }
                }
            }
            // Chat clients are disconnected last.
            folders folders3 = (folders)Resources["folders1"];
            foreach (folder curf in folders3)
            {
                if (curf.conntype1 == 0)
                {
                    foreach (subfolder cursf in curf.subfolds)
                    {
                        if (cursf.conndomain.isconnected.bool1)
                        {
                            ((ClientChatConn)cursf.conndomain).disconnect();

                            ((ClientChatConn)cursf.conndomain).recvThread.Join();
                            ((ClientChatConn)cursf.conndomain).sendThread.Join();
                        }
                    }
                }
            }
            // Reached only after every join above has returned.
            closeMainWindow();
        }
        /// <summary>
        /// Finalizer calls the empty Dispose(false), so connlog is closed only through Dispose().
        /// </summary>
        ~Window1() { Dispose(false); }

        private void ListView_MouseDown(object sender, MouseButtonEventArgs e)
        {

            
        }
        private void editmenuitem1_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Builds a saveobject from the chosen resource groups and writes it as XML to savepath
        /// under the documents folder's "Lilypad Chat" subfolder, creating that directory when
        /// needed. Groups not requested keep the saveobject's defaults, and favourite rooms are
        /// included only when ismain is true. Path.Combine returns savepath unchanged when it is
        /// rooted, so a full path is written as given. Any exception is shown in a message box and
        /// swallowed.
        /// </summary>
        public void createandserialize(string savepath, bool ismain, bool savechatclient, bool savechatserver,
            bool savefileclient, bool savefileserver)
        {
            try
            {
                saveobject so1 = new saveobject();
                if (savechatserver)
                {
                    so1.cconninfos1 = (conninfos)FindResource("cconninfos1");
                }
                if (savefileserver)
                {
                    so1.fconninfos1 = (conninfos)FindResource("fconninfos1");
                }
                if (savechatclient)
                {
                    so1.citems1 = (citems)FindResource("citems1");
                    so1.citemsall1 = (citems)FindResource("citemsall1");
                    so1.selcitem = (citem)FindResource("selcitem1");
                }
                if (savefileclient)
                {
                    so1.fitems1 = (citems)FindResource("fitems1");
                    so1.fitemsall1 = (citems)FindResource("fitemsall1");
                    so1.selfitem = (citem)FindResource("selfitem1");
                }
                if (ismain)
                {
                    so1.favrooms = (favroomslist)FindResource("favrooms");
                }
                // Example: savepath "settings.xml" gives <Personal>\Lilypad Chat\settings.xml.
                string savefile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\Lilypad Chat", savepath);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(savefile));
                // The false argument overwrites an existing file rather than appending to it.
                using (System.IO.StreamWriter sw1 = new System.IO.StreamWriter(savefile, false))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(saveobject));
                    serializer.Serialize(sw1, so1);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }
        /// <summary>
        /// Loads a saveobject from filename under the documents folder's "Lilypad Chat" subfolder
        /// and merges it into the window's resources. Server conninfos are appended and a
        /// SrvrFileConn or SrvrChatConn is built for each. Client items are added to the "all"
        /// lists, matching items are re-added to citems1 and fitems1, and favourite rooms are
        /// appended. With ismain true it also creates the four top-level folders, auto-connects and
        /// restores the selected chat item; with false it only imports. Deserialization errors are
        /// not caught here.
        /// </summary>
        public void deserialize(string filename, bool ismain)
        {
            string loadfile = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\Lilypad Chat", filename);
            XmlSerializer serializer = new XmlSerializer(typeof(saveobject));
            saveobject so1 = new saveobject();
            // When the file is missing, so1 stays the newly constructed saveobject.
            if (System.IO.File.Exists(loadfile))
                using (System.IO.StreamReader sr1 = new System.IO.StreamReader(loadfile))
                    so1 = (saveobject)serializer.Deserialize(sr1);
            // Entries are appended without any duplicate check, so loading the same file twice
            // lists its servers twice.
            foreach (conninfo curconn in so1.fconninfos1)
            {
                conninfos conninfos1 = (conninfos)Resources["fconninfos1"];
                conninfos1.Add(curconn);
            }
            foreach (conninfo curconn in so1.cconninfos1)
            {
                conninfos conninfos1 = (conninfos)Resources["cconninfos1"];
                conninfos1.Add(curconn);
            }
            // Server folders are created before the server connections below are constructed;
            // client folders are created only after the client lists have been filled.
            if (ismain)
            {
                addmainfolders(2);
                addmainfolders(3);
            } 
            for (int i = 0, n = so1.fconninfos1.Count; i < n; i++)
            {
                conninfo curitem = so1.fconninfos1[i];
                // A connection object is built for every saved server, but connect is called only
                // during the main load and only for entries with autoconn set.
                SrvrFileConn newserver = new SrvrFileConn(ref curitem, this);
                if (ismain && curitem.autoconn == true)
                {
                    newserver.connect();
                }
            }
            for (int i = 0, n = so1.cconninfos1.Count; i < n; i++)
            {
                conninfo curitem = so1.cconninfos1[i];
                SrvrChatConn newserver = new SrvrChatConn(ref curitem, this, false);
                if (ismain && curitem.autoconn == true)
                {
                    newserver.connect();
                }
            }
            // selcitem1 first points at the deserialized item; during the main load it is swapped
            // at the end for the matching instance in so1.citems1.
            Resources["selcitem1"] = so1.selcitem;
            foreach (citem curitem in so1.citemsall1)
            {
                ((citems)Resources["citemsall1"]).Add(curitem);
            }
            // Count taken before importing, so the loop that creates chat client folders starts at
            // the first newly added entry. Example: with 2 existing items and 3 imported, the loop
            // visits indexes 2, 3 and 4.
            int firstimported = ((citems)Resources["citems1"]).Count;
            // Each saved citems1 entry is matched by name against citemsall1, and the "all"
            // instance is the one added, so citems1 and citemsall1 share objects. A name that
            // matches several entries adds each of them.
            foreach (citem curitem1 in so1.citems1)
            {
                foreach (citem curitem2 in so1.citemsall1)
                {
                    if (curitem1.Name.Str == curitem2.Name.Str)
                    {
                        ((citems)Resources["citems1"]).Add(curitem2);
                    }
                }
            }
            Resources["selfitem1"] = so1.selfitem;
            foreach (citem curitem in so1.fitemsall1)
            {
                ((citems)Resources["fitemsall1"]).Add(curitem);
            }
            // Same matching for file client items against fitemsall1.
            foreach (citem curitem1 in so1.fitems1)
            {
                foreach (citem curitem2 in so1.fitemsall1)
                {
                    if (curitem1.Name.Str == curitem2.name.str)
                    {
                        ((citems)Resources["fitems1"]).Add(curitem2);
                    }
                }
            }
            foreach (roomconninfo favroom in so1.favrooms)
            {
                favroomslist favroomslist1 = (favroomslist)Resources["favrooms"];
                favroomslist1.Add(favroom);
            }
            // Client top-level folders are created here, after both client lists are filled and
            // before any client subfolder is added.
            if (ismain)
            {
                addmainfolders(0);
                addmainfolders(1);
            }
            // Chat client folders are built from the citems1 resource entries, which are the
            // shared "all" instances, while the file client folders below are built from
            // so1.fitems1 directly.
            for (int i = firstimported; i < ((citems)Resources["citems1"]).Count; i++)
            {
                citem curitem = ((citems)Resources["citems1"])[i];
                chatclientaddfolder(ref curitem,ismain);
            }
            foreach (citem curitem in so1.fitems1)
            {
                fileclientaddfolder(curitem);
            }
            // Restores the selected chat item, because chatclientaddfolder sets selcitem1 to each
            // item it adds and so leaves it on the last one.
            if (ismain)
            {
                foreach (citem curitem in so1.citems1)
                {
                    if (so1.selcitem.name.Equals(curitem.name))
                    {
                        Resources["selcitem1"] = curitem;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the font names from defaultfonts.xml, a relative path resolved against the current
        /// working directory. A missing or malformed file throws out of the constructor.
        /// </summary>
        private void deserializefontlist()
        {
            fontlist = new List<string>();
            using (System.IO.StreamReader sr1 = new System.IO.StreamReader("defaultfonts.xml"))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                fontlist = (List<string>)serializer.Deserialize(sr1);
            }
        }
        /// <summary>
        /// Saves every group, including favourites, to settings.xml, the same file the constructor
        /// loads.
        /// </summary>
        private void savebutton_Click(object sender, RoutedEventArgs e)
        {
            createandserialize("settings.xml",true,true,true,true,true);
        }
        private void chatclientbutton_Click(object sender, RoutedEventArgs e)
        {

        }
        private void favoritesbutton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the favourites window over the shared favrooms resource, so its edits change
            // the list that createandserialize saves.
            FavRooms favroomswnd = new FavRooms((favroomslist)Resources["favrooms"],this);
            favroomswnd.Show();
        }
        /// <summary>
        /// Joins a room without blocking the UI. When ccd1 is null the selected chat client's
        /// connection is used, and addroomobj.runaddroom runs on a new thread, one per call.
        /// </summary>
        public void addroom(string rname, string uname, string pass, ClientChatConn ccd1 = null)
        {
            ccd1 = ccd1 ?? (ClientChatConn)selccsubfolder.conndomain;
            addroomobj addroom1 = new addroomobj( ccd1,rname, uname, pass );
            Thread addroomthread = new Thread(new ThreadStart(addroom1.runaddroom));
            addroomthread.Start();

        }
        /// <summary>
        /// Creates the grid for a joined room. Called off the UI thread, it re-invokes itself
        /// synchronously at Send priority and returns. On the UI thread it gives the grid its own
        /// lock object (kept in lockers1), adds the grid to Canvas1, files it under the "Rooms"
        /// group of the connection's subfolder, records it in roomslist and raises it above every
        /// other panel.
        /// </summary>
        public void addroomfinal(string rname, ClientChatConn inccdom)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                    new addroomfinalDelegate(addroomfinal), rname, inccdom);
                return;
            }
            object lock1 = new object();
            lockers1.Add(lock1);
            // roomtype 0 marks a public room; addprivateroomfinal passes 1, and
            // closemenuitem1_Click uses roomtype to choose between the two removal paths.
            roomgrid newroomgrid = new roomgrid(ref Canvas1, this, ref ((ClientChatConn)inccdom.subfold1.conndomain).connitem,
                                rname,
                                ref selfilesiteinfo, fontlist, 0, ref wmpvolume, ref lock1,
                                (ClientChatConn)inccdom.subfold1.conndomain);
            Canvas1.Children.Add(newroomgrid);
            subitem newitem = new subitem(0,2,new StringObject(rname),newroomgrid,true,inccdom.subfold1);
            inccdom.subfold1.items1.AddItem("Rooms", newitem, inccdom.subfold1, (int)MyEnums.subfoldertypes.chatclientsubfolder);
            ((ClientChatConn)inccdom.subfold1.conndomain).roomslist.Add(newroomgrid);
            Panel.SetZIndex(newroomgrid, ++highzidx);
            isfserverstarted();
        }
        /// <summary>
        /// Opens a private room grid named after username for curdomain and returns it, or returns
        /// null. Off the UI thread it blocks in Dispatcher.Invoke and returns the grid created on
        /// the UI thread. It searches only the first chat client folder for curdomain's subfolder;
        /// no grid is made if none matches or a subitem there already carries username.
        /// </summary>
        public roomgrid addprivateroomfinal(ClientChatConn curdomain, string username)
        {
            roomgrid rg1;
            if (!Dispatcher.CheckAccess())
            {
                rg1 = (roomgrid)Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new addprivateroomfinalDelegate(addprivateroomfinal), curdomain, username);
                return rg1;
            }
            subfolder findsubfolder = null;
            foreach (folder curf in (folders)Resources["folders1"])
            {
                if (curf.conntype1 == 0)
                {
                    foreach (subfolder cursf in curf.subfolds)
                    {
 
                        if (cursf.conndomain == curdomain)
                        {
                            findsubfolder = cursf;
                            break;
                        }

                    }
                    break;
                }
            }
            if (findsubfolder != null)
            {
                bool privroomfound = false;
                // The duplicate check spans every group of the subfolder, so a public room with
                // the same name as the user also prevents creation.
                foreach (item curitem in findsubfolder.items1)
                {
                    foreach (subitem cursubitem in curitem.sitems1)
                    {
                        if (cursubitem.name.str == username)
                        {
                            privroomfound = true;
                        }
                    }
                }
                if (privroomfound == false)
                {
                    object lock1 = new object();
                    lockers1.Add(lock1);
                    roomgrid newroomgrid = new roomgrid(ref Canvas1, this, ref ((ClientChatConn)findsubfolder.conndomain).connitem,
                                username,
                                ref selfilesiteinfo, fontlist, 1, ref wmpvolume, ref lock1,
                                (ClientChatConn)findsubfolder.conndomain);
                    Canvas1.Children.Add(newroomgrid);
                    subitem newitem = new subitem(0, 3, new StringObject(username), newroomgrid, true, findsubfolder);
                    findsubfolder.items1.AddItem("Private Rooms", newitem, findsubfolder, (int)MyEnums.subfoldertypes.chatclientsubfolder);
                    // Opening a private room also makes its connection the selected chat client
                    // and its writer the selected chat writer.
                    selccsubfolder = findsubfolder;
                    chatselstreamwriter = curdomain.swriter;

                    ((ClientChatConn)selccsubfolder.conndomain).privroomslist.Add(newroomgrid);
                    Panel.SetZIndex(newroomgrid, ++highzidx);
                    return newroomgrid;
                }
                else return null;
            }
            else return null;
        }
        /// <summary>
        /// Leaves the room named rname on the selected chat client. It finds the first "Rooms"
        /// group, removes the first subitem with that name from roomslist, Canvas1 and the tree,
        /// and returns. If the group or the name is not found, nothing changes.
        /// </summary>
        public void removeroom(string rname)
        {
            if (selccsubfolder != null)
            {
                subfolder cursubfold1 = selccsubfolder;
                for (int i = 0; i < cursubfold1.items1.Count; i++)
                {
                    item curitem = cursubfold1.items1[i];
                    if (curitem.name.str == "Rooms")
                    {
                        for (int j = 0; j < curitem.sitems1.Count; j++)
                        {
                            subitem cursubitem = curitem.sitems1[j];
                            if (cursubitem.name.str == rname)
                            {
                                ((ClientChatConn)cursubfold1.conndomain).roomslist.Remove((roomgrid)cursubitem.panel1);
                                Canvas1.Children.Remove(cursubitem.panel1);
                                cursubfold1.items1.RemoveItem("Rooms", cursubitem);
                                return;
                            }
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Private-room counterpart of removeroom, working on the "Private Rooms" group and
        /// privroomslist of the selected chat client.
        /// </summary>
        public void removeprivroom(string rname)
        {
            if (selccsubfolder != null)
            {
                subfolder cursubfold1 = selccsubfolder;
                for (int i = 0; i < cursubfold1.items1.Count; i++)
                {
                    item curitem = cursubfold1.items1[i];
                    if (curitem.name.str == "Private Rooms")
                    {
                        for (int j = 0; j < curitem.sitems1.Count; j++)
                        {
                            subitem cursubitem = curitem.sitems1[j];
                            if (cursubitem.name.str == rname)
                            {
                                Canvas1.Children.Remove(cursubitem.panel1);

                                ((ClientChatConn)cursubfold1.conndomain).privroomslist.Remove((roomgrid)cursubitem.panel1);
                                cursubfold1.items1.RemoveItem("Private Rooms", cursubitem);
                                return;
                            }
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Tears down every public room grid of ccdomain across all folders and then removes the
        /// "Rooms" group itself; private rooms are left in place.
        /// </summary>
        public void removeallrooms(ClientChatConn ccdomain)
        {
            for (int i = 0, n = ((folders)Resources["folders1"]).Count; i < n; i++)
            {
                for (int j = 0; j < ((folders)Resources["folders1"])[i].subfolds.Count; j++)
                {
                    if (((folders)Resources["folders1"])[i].subfolds[j].conndomain == ccdomain)
                    {
                        for (int k = 0; k < ((folders)Resources["folders1"])[i].subfolds[j].items1.Count; k++)
                        {
                            item curitem = ((folders)Resources["folders1"])[i].subfolds[j].items1[k];
                            if (curitem.name.str == "Rooms")
                            {
                                // idx stays 0 because each pass removes the first subitem, so the
                                // loop ends once the group is empty; for example, three rooms take
                                // three passes.
                                int idx =0;
                                while ( idx < curitem.sitems1.Count)
                                {
                                    subitem cursubitem = curitem.sitems1[idx];
                                    ((ClientChatConn)((folders)Resources["folders1"])[i].subfolds[j].conndomain).roomslist.Remove((roomgrid)cursubitem.panel1);
                                    Canvas1.Children.Remove(cursubitem.panel1);
                                    curitem.sitems1.Remove(cursubitem);
                                }
                                ((folders)Resources["folders1"])[i].subfolds[j].items1.Remove(curitem);
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes room1 and may be called from any thread, marshalling synchronously at Normal
        /// priority. Matching uses room1.roomname1 within the connection's "Rooms" group, and
        /// RemoveItem is called once that group becomes empty.
        /// </summary>
        public void removeRoom(roomgrid room1, ClientChatConn userconnitem)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new removeRoomDelegate(removeRoom), room1,userconnitem);
                return;
            }
            for (int i = 0; i < userconnitem.subfold1.items1.Count; i++)
            {
                item curitem = userconnitem.subfold1.items1[i];
                if (curitem.name.str == "Rooms")
                {
                    for (int j = 0; j < curitem.sitems1.Count; j++)
                    {
                        subitem cursubitem = curitem.sitems1[j];
                        if (cursubitem.name.str == room1.roomname1)
                        {
                            userconnitem.roomslist.Remove((roomgrid)cursubitem.panel1);
                            Canvas1.Children.Remove(room1);
                            curitem.sitems1.Remove(cursubitem);
                            if (curitem.sitems1.Count == 0)
                            {
                                userconnitem.subfold1.items1.RemoveItem("Rooms", cursubitem);
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            // Takes room1 off the canvas even when no tree entry matched its name.
            Canvas1.Children.Remove(room1);
        }
        /// <summary>
        /// Shows the room controls window for roomname, bound to the selected chat client's
        /// connection rather than to a connection passed in. Off the UI thread it first marshals
        /// itself synchronously.
        /// </summary>
        public void openroomcontrols(string roomname, IPNames banslist1, userclasses uclasses1, 
            StreamWriter swriter,ref Dictionary<int, List<string>> msgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new openroomcontrolsDelegate(openroomcontrols), roomname, banslist1, uclasses1, swriter,msgs);
                return;
            }
            RoomControls roomcontrolswnd = new RoomControls(roomname, banslist1, uclasses1, 
                (ClientChatConn)selccsubfolder.conndomain,ref msgs);

            roomcontrolswnd.Show();
        }
        private void fileclientbutton_Click_1(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Opens the add-service dialog for the selected node's conntype1 (2 chat server, 3 file
        /// server) and routes both the OK button and Enter in the name box to addservicefunc.
        /// </summary>
        private void addservicebutton_Click(object sender, RoutedEventArgs e)
        {
            addcswnd1 = new AddServiceWindow();
            // The selected node is read as a subitem; the context menu reaches this handler from
            // both folder and subfolder nodes.
            addcswnd1.servertype = ((subitem)mainNavTreeView.SelectedItem).conntype1;
            addcswnd1.OKButton.Click += new RoutedEventHandler(OKButton_Click);
            addcswnd1.ServerNameTextBox.KeyDown += new KeyEventHandler(ServerNameTextBox_KeyDown);
            addcswnd1.ShowDialog();

        }
        void ServerNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                addservicefunc(addcswnd1.servertype);
            }
        }
        void OKButton_Click(object sender, RoutedEventArgs e)
        {
            addservicefunc(addcswnd1.servertype);
        }
        /// <summary>
        /// Creates a server entry named from the dialog text, closing the dialog before building
        /// it. Type 2 builds a SrvrChatConn and adds the conninfo to cconninfos1, and type 3 builds
        /// a SrvrFileConn and adds it to fconninfos1; any other value only closes the dialog. The
        /// conninfo lists are what createandserialize later saves.
        /// </summary>
        public void addservicefunc( int conntype1 )
        {
            conninfo newconninfo = new conninfo();
            newconninfo.Name.Str = addcswnd1.ServerNameTextBox.Text;
            addcswnd1.Close();
            switch (conntype1)
            {
                case 2:
                    SrvrChatConn newchatserver = new SrvrChatConn(ref newconninfo, this,true);
                    conninfos cconns = (conninfos)Resources["cconninfos1"];
                    cconns.Add(newconninfo);
                    break;
                case 3:
                    SrvrFileConn newfileserver = new SrvrFileConn(ref newconninfo, this );
                    conninfos conns = (conninfos)Resources["fconninfos1"];
                    conns.Add(newconninfo);
                    break;
            }
        }
        /// <summary>
        /// After confirmation, removes the selected server: its grids come off the canvas and tree,
        /// its conninfo leaves the saved list, and its subfolder leaves the server folder. The work
        /// uses selcssubfolder or selfssubfolder, which the selection handler set when the node was
        /// chosen.
        /// </summary>
        private void removeserverbutton_Click(object sender, RoutedEventArgs e)
        {
            if (mainNavTreeView.SelectedItem != null)
            {
                if (mainNavTreeView.SelectedItem.GetType() == typeof(subfolder))
                {
                    MessageBoxResult mbr = MessageBox.Show("Are you sure you want to remove: " + ((subfolder)mainNavTreeView.SelectedItem).name, "Remove Server", MessageBoxButton.OKCancel);
                    if (mbr == MessageBoxResult.OK)
                    {
                        if (((subfolder)mainNavTreeView.SelectedItem).conntype1 == 2)
                        {
                            selcssubfolder.removegrids(ref Canvas1, ref mainNavTreeView);
                            ((conninfos)Resources["cconninfos1"]).Remove(((SrvrChatConn)selcssubfolder.conndomain).conninfo1);
                            removeItem(selcssubfolder, 2);
                        }
                        else if (((subfolder)mainNavTreeView.SelectedItem).conntype1 == 3)
                        {
                            selfssubfolder.removegrids(ref Canvas1, ref mainNavTreeView);
                            ((conninfos)Resources["fconninfos1"]).Remove(((SrvrFileConn)selfssubfolder.conndomain).conninfo1);
                            removeItem(selfssubfolder, 3);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// File-server-only variant of removeserverbutton_Click, acting on selfssubfolder whenever
        /// one is selected.
        /// </summary>
        private void removefileserverbutton_Click(object sender, RoutedEventArgs e)
        {
            if (selfssubfolder != null)
            {
                MessageBoxResult mbr = MessageBox.Show("Are you sure you want to remove: " + selfssubfolder.name, "Remove File Server", MessageBoxButton.OKCancel);
                if (mbr == MessageBoxResult.OK)
                {
                    selfssubfolder.removegrids(ref Canvas1, ref mainNavTreeView);
                    ((conninfos)Resources["fconninfos1"]).Remove(((SrvrFileConn)selfssubfolder.conndomain).conninfo1);
                    removeItem(selfssubfolder, 3);
                }
            }
        }

        /// <summary>
        /// Toggles the selected server using fsselconnstatus as its current state. When the flag is
        /// false it connects and sets the flag only if connect returns true; when it is true it
        /// clears the flag and disconnects. File servers also announce their availability through
        /// sendfilestats after either change.
        /// </summary>
        private void startserverbutton_Click(object sender, RoutedEventArgs e)
        {
            if (mainNavTreeView.SelectedItem != null)
            {
                if (Resources["selitem"].GetType() != typeof(folder))
                {
                    switch (((subitem)Resources["selitem"]).conntype1)
                    {
                        case 2:
                            if (((BoxBool)Resources["fsselconnstatus"]).bool1 == false)
                            {
                                if (((SrvrChatConn)selcssubfolder.conndomain).connect())
                                {
                                    ((BoxBool)Resources["fsselconnstatus"]).Bool1 = true;
                                }
                            }
                            else
                            {
                                ((BoxBool)Resources["fsselconnstatus"]).Bool1 = false;
                                ((SrvrChatConn)selcssubfolder.conndomain).disconnect();
                            }
                            break;
                        case 3:
                            if (((BoxBool)Resources["fsselconnstatus"]).bool1 == false)
                            {
                                if (((SrvrFileConn)selfssubfolder.conndomain).connect())
                                {
                                    ((BoxBool)Resources["fsselconnstatus"]).Bool1 = true;
                                    sendfilestats();
                                }
                            }
                            else
                            {
                                ((BoxBool)Resources["fsselconnstatus"]).Bool1 = false;
                                ((SrvrFileConn)selfssubfolder.conndomain).disconnect();
                                sendfilestats();
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Tells every connected chat client which file server logins are available. Under a lock
        /// on chatmsgs it builds "&lt;qstats&gt;/1" followed by "/uname:pwd:port" for each
        /// userRights entry of each connected server in the first file server folder. Example: one
        /// connected server on port 5000 with users a:x and b:y gives
        /// "&lt;qstats&gt;/1/a:x:5000/b:y:5000". If nothing was appended, each client gets
        /// "&lt;qstats&gt;/0" instead.
        /// </summary>
        public void sendfilestats()
        {
            folders folders1;
            bool sentstats = false;
            StringBuilder sb1;
            lock (chatmsgs)
            {
                sentstats = false;
                sb1 = new StringBuilder();
                // The qstats code is sent as its integer value.
                sb1.Append(((int)MyEnums.clientmsgs.qstats).ToString() + "/1");
                folders1 = (folders)Resources["folders1"];

                foreach (folder curfolder in folders1)
                {
                    if (curfolder.conntype1 == 3)
                    {
                        foreach (subfolder cursubfolder in curfolder.subfolds)
                        {
                            SrvrFileConn curconn = (SrvrFileConn)cursubfolder.conndomain;

                            if (curconn.isconnected.bool1)
                            {
                                foreach (userRights cur in curconn.conninfo1.fur)
                                {
                                    sb1.Append("/" + cur.uname + ":" + cur.pwd + ":" + curconn.conninfo1.initport.ToString());
                                    sentstats = true;
                                }
                            }
                        }
                        break;
                    }

                }
                folders folders2 = (folders)Resources["folders1"];
                // Both counters restart for this round; numstatreply then grows through
                // changeUserStat1 as replies arrive.
                numstatreply = 0;
                numstatsent = 0;
                foreach (folder curfolder in folders2)
                {
                    if (curfolder.conntype1 == 0)
                    {
                        foreach (subfolder cursubfolder in curfolder.subfolds)
                        {

                            ClientChatConn ccdomain = (ClientChatConn)cursubfolder.conndomain;
                            if (ccdomain.Isconnected.Bool1)
                            {

                                if (sentstats == true)
                                {
                                    // Queueing protocol: lock the client's outgoing list, append
                                    // the message, then Monitor.Pulse to wake a thread waiting on
                                    // that list. Pulse has to be called while the lock is held,
                                    // which is why it sits inside the lock block.
                                    lock (ccdomain.msgs[ccdomain.clientnum])
                                    {
                                        ccdomain.msgs[ccdomain.clientnum].Add(sb1.ToString());
                                        Monitor.Pulse(ccdomain.msgs[ccdomain.clientnum]);
                                    }
                                }
                                else
                                {
                                    lock (ccdomain.msgs[ccdomain.clientnum])
                                    {
                                        ccdomain.msgs[ccdomain.clientnum].Add(((int)MyEnums.clientmsgs.qstats).ToString()
                                            +"/0");
                                        Monitor.Pulse(ccdomain.msgs[ccdomain.clientnum]);
                                    }
                                }
                            }

                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true as soon as any file server subfolder is connected, and false otherwise,
        /// including when no file server folder exists.
        /// </summary>
        public bool isfserverstarted()
        {
            folders folders1 = (folders)FindResource("folders1"); 
            foreach (folder curf in folders1)
            {
                if (curf.conntype1 == 3)
                {
                    foreach (subfolder cursf in curf.subfolds)
                    {
                        SrvrFileConn curconn = ((SrvrFileConn)cursf.conndomain);
                        if (curconn.isconnected.bool1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Entry point for connection threads: it marshals synchronously at Send priority, updates
        /// the user's server flag and counts the reply in numstatreply.
        /// </summary>
        public void changeUserStat1(string username, string issrvr)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                    new changeUserStat1Delegate(changeUserStat1), username, issrvr);
                return;
            }
            changeUserStat(username, issrvr);
            numstatreply++;
        }
        /// <summary>
        /// Sets the Isserver flag on every entry named username in the user lists of all public
        /// room grids of the first chat client folder; privroomslist is not visited. issrvr "1"
        /// gives true, and any other string, including null, gives false.
        /// </summary>
        public void changeUserStat(string username, string issrvr)
        {
            bool isserver = false;
            if (issrvr == "1")
            {
                isserver = true;
            }
            folders folders1 = (folders)FindResource("folders1");
            foreach (folder curfolder in folders1)
            {
                if (curfolder.conntype1 == 0)
                {
                    foreach (subfolder cursubfolder1 in curfolder.subfolds)
                    {
                        ClientChatConn curclient = (ClientChatConn)cursubfolder1.conndomain;

                        foreach (roomgrid curroomgrid1 in curclient.roomslist)
                        {
                            for (int i = 0; i < curroomgrid1.userslisbox.Items.Count; i++)
                            {
                                userinchan cur = (userinchan)curroomgrid1.userslisbox.Items[i];
                                if (cur.uname == username)
                                {
                                    cur.Isserver.Bool1 = isserver;
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Returns the smallest positive number that is not yet a key in chatmsgs, scanning upward
        /// from 1. Example: keys {1, 2, 4} give 3, and an empty dictionary gives 1. Numbers freed
        /// by removing a key are reused.
        /// </summary>
        public int getChatClientNum()
        {
            bool goodone = false;
            int clientnum = 1;
            while (goodone == false)
            {
                if (chatmsgs.Keys.Contains<int>(clientnum))
                    clientnum=clientnum+1;
                else
                {
                    goodone = true;
                    return clientnum;
                }
            }
            return clientnum;
        }
        /// <summary>
        /// Same search as getChatClientNum, but over the keys of filemsgs.
        /// </summary>
        public int  getFileClientNum()
        {
            bool goodone = false;
            int clientnum = 1;
            while (goodone == false)
            {
                if (filemsgs.Keys.Contains<int>(clientnum))
                    clientnum++;
                else
                {
                    goodone = true;
                    return clientnum;
                }
            }
            return clientnum;
        }
        /// <summary>
        /// Creates a chat client from a MainChatWindow panel, a fresh outgoing queue in chatmsgs
        /// under a new client number, a ClientChatConn and the subfolder that links them. The new
        /// subfolder becomes selccsubfolder and selcitem1 is set to addcitem. It connects at once
        /// only when ismain and addcitem.autoconn are both true.
        /// </summary>
        public subfolder chatclientaddfolder(ref citem addcitem, bool ismain)
        {
                       Resources["selcitem1"] = addcitem;
            MainChatWindow newmain1 = new MainChatWindow(ref Canvas1);
            items items1 = new items();
            int intclnum = getChatClientNum();
            chatmsgs.Add(intclnum, new List<string>());
            object lock1 = new object();
            ClientChatConn ccd1 = new ClientChatConn(this, ref addcitem, ref selfilesiteinfo, newmain1,
                ref chatmsgs, intclnum,lock1);
            subfolder subfolder1 = new subfolder(0,1, newmain1,
                items1, true, ccd1, ref addcitem);
            // Connection and subfolder refer to each other; addroomfinal and removeRoom reach the
            // tree through ccd1.subfold1.
            ccd1.subfold1 = subfolder1;
            selccsubfolder = subfolder1;
            // subf1 points at itself, so code that reads subf1 from any tree node gets the owning
            // subfolder whether the node is the subfolder or one of its room subitems.
            subfolder1.subf1 = subfolder1;
            AddItem(subfolder1,0 );
            Canvas1.Children.Add(newmain1);
            if (ismain && addcitem.autoconn)
            {
                ccd1.connect(true,lock1);
            }
            return subfolder1;
        }
        /// <summary>
        /// Creates a file client from a FileBrowser sharing a transfer flag with its
        /// ClientFileConn, a queue in filemsgs under a new number, and the subfolder. The subfolder
        /// becomes selfcsubfolder, its writer becomes fileselstreamwriter and its browser is raised
        /// to the top. No connection is started here.
        /// </summary>
        public subfolder fileclientaddfolder(citem addcitem)
        {
            Resources["selfitem1"] = addcitem;
            BoxBool clientfilexfer1 = new BoxBool(false);
            FileBrowser filebrowser1 = new FileBrowser(ref Canvas1, this, ref clientfilexfer1);
            int intclnum = getFileClientNum();
            filemsgs.Add(intclnum, new List<string>());
            ClientFileConn ccd1 = new ClientFileConn(this, ref addcitem,
                ref filebrowser1, ref filemsgs,intclnum,ref clientfilexfer1);
            subfolder subfolder1 = new subfolder(1,12,
                addcitem.name, filebrowser1, null, true, ccd1, ref addcitem);
            selfcsubfolder = subfolder1;
            fileselstreamwriter = ((ClientFileConn)selfcsubfolder.conndomain).swriter;
            AddItem(subfolder1, 1);
            Canvas1.Children.Add(filebrowser1);
            ((CollectionViewSource)Resources["cvs2"]).View.Refresh();
            Panel.SetZIndex(filebrowser1, ++highzidx);
            return subfolder1;
        }
        /// <summary>
        /// Adds a room grid while letting pending dispatcher work run. A nested frame is pushed on
        /// the current thread and DoEventsAddRoomFrame is queued at Background priority, so
        /// higher-priority work runs first. The callback ends the frame and builds the grid, so
        /// PushFrame returns after the grid exists. It builds UI elements, so it has to run on the
        /// UI thread.
        /// </summary>
        public void DoEventsAddRoom(string rname, ClientChatConn inccdom)
        {
            DispatcherFrame frame = new DispatcherFrame();
            var exitFrameOperation = Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new DispatcherOperationAddRoomCallback3(DoEventsAddRoomFrame), frame,rname,inccdom);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Clearing Continue first lets PushFrame return once this callback finishes; the remaining
        /// steps repeat those of addroomfinal.
        /// </summary>
        public void DoEventsAddRoomFrame(Object f, string rname, ClientChatConn inccdom)
        {
            ((DispatcherFrame)f).Continue = false;
            object lock1 = new object();
            lockers1.Add(lock1);
            roomgrid newroomgrid = new roomgrid(ref Canvas1, this, ref ((ClientChatConn)inccdom.subfold1.conndomain).connitem,
                                rname,
                                ref selfilesiteinfo, fontlist, 0, ref wmpvolume, ref lock1,
                                (ClientChatConn)inccdom.subfold1.conndomain);
            Canvas1.Children.Add(newroomgrid);
            subitem newitem = new subitem(0, 2, new StringObject(rname), newroomgrid, true, inccdom.subfold1);
            inccdom.subfold1.items1.AddItem("Rooms", newitem, inccdom.subfold1, (int)MyEnums.subfoldertypes.chatclientsubfolder);

            ((ClientChatConn)inccdom.subfold1.conndomain).roomslist.Add(newroomgrid);
            Panel.SetZIndex(newroomgrid, ++highzidx);
            isfserverstarted();
        }

        /// <summary>
        /// Toggles or creates a client depending on the selected node's conntype1. For a chat
        /// client with a selected chat subfolder it connects (when selcitem1 is set) or
        /// disconnects; with none it creates a folder from selcitem1 when isset is true,
        /// auto-connecting if autoconn is set. For a file client it toggles the selected file
        /// subfolder. Any other type creates a file client from selfitem1 and connects it.
        /// </summary>
        private void connectchatclientbutton_Click(object sender, RoutedEventArgs e)
        {
            if (mainNavTreeView.SelectedItem != null)
            {
                switch (((subitem)mainNavTreeView.SelectedItem).conntype1)
                {
                    case (int)MyEnums.subfoldertypes.chatclient:
                        if (selccsubfolder != null)
                        {
                            if (((ClientChatConn)selccsubfolder.conndomain).isconnected.bool1 == false)
                            {
                                if (((citem)Resources["selcitem1"]) != null)
                                {
                                    ((ClientChatConn)selccsubfolder.conndomain).connect(true, locker);
                                    Thread.Sleep(100);

                                }
                            }
                            else
                            {
                                ((ClientChatConn)selccsubfolder.conndomain).disconnect();
                            }
                        }
                        else
                        {
                            citem selitem = (citem)Resources["selcitem1"];
                            if (selitem.isset == true)
                            {
                                 chatclientaddfolder(ref selitem, true);
                            }
                        }
                        break;
                    case (int)MyEnums.subfoldertypes.fileclient:
                        if (selfcsubfolder != null)
                        {
                            if (((ClientFileConn)selfcsubfolder.conndomain).isconnected.bool1 == false)
                            {
                                if (((citem)Resources["selfitem1"]) != null)
                                {
                                    ((ClientFileConn)selfcsubfolder.conndomain).connect();
                                }
                            }
                            else
                            {
                                ((ClientFileConn)selfcsubfolder.conndomain).disconnect();
                            }
                        }
                        break;
                    default:
                        {
                            citem selitem = (citem)Resources["selfitem1"];
                            if (selitem != null)
                            {
                                fileclientaddfolder(selitem);
                                ((ClientFileConn)selfcsubfolder.conndomain).connect();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Connects the selected chat client with the shared locker, the same call the connect
        /// button makes.
        /// </summary>
        public void runconnect()
        {
            
            ((ClientChatConn)selccsubfolder.conndomain).connect(true, locker);
            Thread.Sleep(100);

        }
        private void connectfileclientbutton_Click(object sender, RoutedEventArgs e)
        {
        }
        private void savebutton1_Click(object sender, RoutedEventArgs e)
        {
            createandserialize("settings.xml", true, true, true, true, true);
        }
        /// <summary>
        /// Opens the file search dialog only for a selected file client that is connected. The
        /// dialog gets that client's queue, file list, results and download path, and is stored in
        /// the connection's searchwnd.
        /// </summary>
        private void filesearchbutton_Click(object sender, RoutedEventArgs e)
        {
            if ((selfcsubfolder != null) && ((ClientFileConn)selfcsubfolder.conndomain).isconnected.bool1 == true)
            {
                ((ClientFileConn)selfcsubfolder.conndomain).searchwnd = new FileSearchWindow (ref selfcsubfolder.conndomain,
                    ref fileselstreamwriter, 
                    ref ((FileBrowser)selfcsubfolder.panel1).queuelist,
                    ref ((FileBrowser)selfcsubfolder.panel1).filelist,
                    ref ((ClientFileConn)selfcsubfolder.conndomain).sresults,
                    (((ClientFileConn)selfcsubfolder.conndomain).dlpath.ToString()));
                ((ClientFileConn)selfcsubfolder.conndomain).searchwnd.ShowDialog();
            }
        }
        /// <summary>
        /// Removes the subfolder whose conndomain is ccd1 from every chat client folder, taking its
        /// grids off the canvas and tree and dropping it through removeItem, then clears
        /// ccselconnstatus. The inner break stops after the first match in a folder. It returns
        /// true whether or not a match was found.
        /// </summary>
        public bool findandremovegrids(ref ClientChatConn ccd1)
        {
            folders folders1 = (folders)FindResource("folders1");

            foreach (folder curfolder in folders1)
            {
                if (curfolder.conntype1 == (int)MyEnums.subfoldertypes.chatclient)
                {
                    foreach (subfolder cursf in curfolder.subfolds)
                    {
                        if (ccd1 == cursf.conndomain)
                        {
                            cursf.removegrids(ref Canvas1, ref mainNavTreeView);
                            removeItem(cursf, (int)MyEnums.subfoldertypes.chatclient);
                            ((BoxBool)Resources["ccselconnstatus"]).Bool1 = false;
                            break;
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// File-client variant of findandremovegrids; it also clears ccselconnstatus, the flag the
        /// file client selection writes as well.
        /// </summary>
        public bool findandremovegridsfile(ref ClientFileConn ccd1)
         {
            folders folders1 = (folders)FindResource("folders1");

            foreach (folder curfolder in folders1) 
            {
                if (curfolder.conntype1 == (int)MyEnums.subfoldertypes.fileclient) 
                {
                    foreach (subfolder cursf in curfolder.subfolds)
                    {
                        if (ccd1 == cursf.conndomain)
                        {
                            cursf.removegrids(ref Canvas1, ref mainNavTreeView);
                            removeItem(cursf, (int)MyEnums.subfoldertypes.fileclient);
                            ((BoxBool)Resources["ccselconnstatus"]).Bool1 = false;
                            break;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Handles Remove/Close from the tree's context menu. A file client subfolder is
        /// disconnected if needed and dropped. A chat room subitem is left: public rooms (roomtype
        /// 0) first send a removeroom message, while private rooms are removed only locally. A chat
        /// client subfolder is disconnected and dropped as a whole.
        /// </summary>
        private void closemenuitem1_Click(object sender, RoutedEventArgs e)
        {
            if (mainNavTreeView.SelectedItem != null)
            {
                if (mainNavTreeView.SelectedItem.GetType() != typeof(folder))
                {
                    if (((subitem)mainNavTreeView.SelectedItem).conntype1 == (int)MyEnums.subfoldertypes.fileclient)
                    {
                        if (mainNavTreeView.SelectedItem.GetType() == typeof(subfolder))
                        {
                            if (((ClientFileConn)selfcsubfolder.conndomain).isconnected.bool1 == true)
                            {
                                ((ClientFileConn)selfcsubfolder.conndomain).disconnect();
                            }
                            selfcsubfolder.removegrids(ref Canvas1, ref mainNavTreeView);
                            RemoveSubFolder(selfcsubfolder, (int)MyEnums.subfoldertypes.fileclient);
                            ((BoxBool)Resources["ccselconnstatus"]).Bool1 = false;
                        }
                    }
                    else if (((subitem)mainNavTreeView.SelectedItem).conntype1 == 0)
                    {
                        if (mainNavTreeView.SelectedItem.GetType() == typeof(subitem))
                        {
                            if (((roomgrid)((subitem)mainNavTreeView.SelectedItem).panel1).roomtype == 0)
                            {
                                subfolder origsubfolder = ((subitem)mainNavTreeView.SelectedItem).subf1;
                                ClientChatConn curcdom = (ClientChatConn)selccsubfolder.conndomain;
                                // Message format is the removeroom code, a slash, then the
                                // subitem's name.
                                curcdom.addmsg3(((int)MyEnums.clientmsgs.removeroom).ToString() + "/"
                                    + ((subitem)mainNavTreeView.SelectedItem).name);
                                removeroom(((subitem)mainNavTreeView.SelectedItem).name.str);
                                // selccsubfolder is set back to the item's owning subfolder after
                                // the removal.
                                selccsubfolder = origsubfolder;
                            }
                            else
                            {
                                subfolder origsubfolder = ((subitem)mainNavTreeView.SelectedItem).subf1;
                                removeprivroom(((subitem)mainNavTreeView.SelectedItem).name.str);
                                selccsubfolder = origsubfolder;
                            }
                        }
                        else if (mainNavTreeView.SelectedItem.GetType() == typeof(subfolder))
                        {
                            if (selccsubfolder != null)
                            {
                                if (((ClientChatConn)selccsubfolder.conndomain).isconnected.bool1 == true)
                                {
                                    ((ClientChatConn)selccsubfolder.conndomain).disconnect();
                                }
                                selccsubfolder.removegrids(ref Canvas1, ref mainNavTreeView);
                                RemoveSubFolder(selccsubfolder, (int)MyEnums.subfoldertypes.chatclient);
                                ((BoxBool)Resources["ccselconnstatus"]).Bool1 = false;
                        }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Acts as start/stop for the selected file client's transfer. With items queued and no
        /// transfer running, it queues a fileselected message; while a transfer is running it sets
        /// both stop flags instead. An empty queue does nothing.
        /// </summary>
        private void filetransbutton_Click(object sender, RoutedEventArgs e)
        {
            if (selfcsubfolder != null)
            {
                if (((ClientFileConn)selfcsubfolder.conndomain) != null)
                {
                    if (((FileBrowser)selfcsubfolder.panel1).queuelist.Count > 0)
                    {
                        ClientFileConn ccd1 = (ClientFileConn)selfcsubfolder.conndomain;
                        if (ccd1.isxfer.bool1 == false)
                        {
                            lock (ccd1.msgs[ccd1.clientnum])
                            {
                                ccd1.msgs[ccd1.clientnum].Add(((int)(MyEnums.clientmsgs.fileselected)) + "/");
                                Monitor.Pulse(ccd1.msgs[ccd1.clientnum]);
                            }
                        }
                        else
                        {
                            ccd1.sendstopdl = true;
                            ccd1.sendstopul = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the room search dialog over the shared roomsearchresults list; its Search button
        /// runs SearchButton_Click here.
        /// </summary>
        private void chatsearchbutton_Click(object sender, RoutedEventArgs e)
        {
            searchchanswnd1 = new SearchChansWnd((roominfos)Resources["roomsearchresults"],this);
            searchchanswnd1.SearchButton.Click+=new RoutedEventHandler(SearchButton_Click);
            searchchanswnd1.ShowDialog();
        }
        /// <summary>
        /// Clears the previous results and queues a receivesearch request carrying the query text
        /// for the selected chat client; with no chat client selected nothing is sent.
        /// </summary>
        private  void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (selccsubfolder != null)
            {

                ClientChatConn ccd1 = (ClientChatConn)selccsubfolder.conndomain;
                lock (ccd1.msgs[ccd1.clientnum])
                {
                    ((roominfos)Resources["roomsearchresults"]).Clear();
                    ccd1.msgs[ccd1.clientnum].Add(((int)MyEnums.clientmsgs.receivesearch).ToString() + "/" + searchchanswnd1.searchquerytextbox.Text);
                    Monitor.Pulse(ccd1.msgs[ccd1.clientnum]);
                }
            }
        }

        /// <summary>
        /// Central selection handler. It stores the node in the selitem resource, raises its panel
        /// and updates the per-type selection fields and status flags by conntype1. For chat (0)
        /// and chat server (2) nodes, a node with a panel becomes its subfolder's highestgrid, and
        /// a node without one brings that remembered grid forward if it belongs to a different
        /// subfolder than the current chat selection. File nodes (1 and 3) change the selection
        /// only when the node is a subfolder.
        /// </summary>
        private void mainNavTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (mainNavTreeView.SelectedItem != null)
            {
                Resources["selitem"] = ((subitem)mainNavTreeView.SelectedItem);
                if (mainNavTreeView.SelectedItem.GetType() != typeof(folder))
                {
                    if (((subitem)mainNavTreeView.SelectedItem).conntype1 == 0)
                    {
                        TreeView tree = (TreeView)sender;

                        if (tree.SelectedItem != null)                  
                        {
                            subitem curitem = (subitem)tree.SelectedItem;

                            if (curitem.panel1 != null)
                            {
                                Panel.SetZIndex(curitem.panel1, ++highzidx);
                                curitem.subf1.highestgrid = curitem.panel1;
                            }
                            else if (curitem.subf1.highestgrid != null)
                            {
                                if (selccsubfolder != null)
                                {
                                    if (curitem.subf1 != selccsubfolder.subf1)
                                    {
                                        Panel.SetZIndex(curitem.subf1.highestgrid, ++highzidx);
                                    }
                                }
                            }
                                // Any chat node selects its owning subfolder, so choosing a room
                                // also makes its connection the chat selection and updates the
                                // connection flag and the writer.
                                selccsubfolder = ((subitem)tree.SelectedItem).subf1;
                                ((BoxBool)Resources["ccselconnstatus"]).Bool1 = ((ClientChatConn)selccsubfolder.conndomain).isconnected.Bool1;
                                chatselstreamwriter = ((ClientChatConn)selccsubfolder.subf1.conndomain).swriter;

                        }
                    }
                    else if (((subitem)mainNavTreeView.SelectedItem).conntype1 == 1)
                    {
                        TreeView tree = (TreeView)sender;
                        if (tree.SelectedItem != null)
                        {

                            subitem curitem = (subitem)tree.SelectedItem;
                            if (curitem.panel1 != null)
                            {
                                Panel.SetZIndex(curitem.panel1, ++highzidx);
                            }
                            if (tree.SelectedItem.GetType() == typeof(subfolder))
                            {
                                    // fcseltransstatus and ccselconnstatus mirror the newly
                                    // selected file client's transfer and connection state for the
                                    // toolbar.
                                    selfcsubfolder = ((subfolder)tree.SelectedItem);
                                    ((BoxBool)Resources["ccselconnstatus"]).Bool1 = ((ClientFileConn)selfcsubfolder.conndomain).isconnected.Bool1;
                                    ((BoxBool)Resources["fcseltransstatus"]).Bool1 = ((ClientFileConn)selfcsubfolder.conndomain).isxfer.Bool1;
                                    fileselstreamwriter = ((ClientFileConn)selfcsubfolder.conndomain).swriter;
                                  
                            }
                        }
                    }
                        else if (((subitem)mainNavTreeView.SelectedItem).conntype1 == 2)
                        {
                            TreeView tree = (TreeView)sender;

                            if (tree.SelectedItem != null) 
                            {

                                subitem curitem = (subitem)mainNavTreeView.SelectedItem;

                                if (curitem.panel1 != null)
                                {
                                    Panel.SetZIndex(curitem.panel1, ++highzidx);
                                    curitem.subf1.highestgrid = curitem.panel1;
                                }
                                else if (curitem.subf1.highestgrid != null)
                                {
                                    if (selccsubfolder != null)
                                    {
                                        if (curitem.subf1 != selccsubfolder.subf1)
                                        {
                                            Panel.SetZIndex(curitem.subf1.highestgrid, ++highzidx);
                                        }
                                    }
                                }

                                if (tree.SelectedItem != null)
                                {
                                        // fsselconnstatus mirrors the chosen chat server's
                                        // connection state, which startserverbutton_Click reads as
                                        // the toggle state.
                                        selcssubfolder = ((subitem)tree.SelectedItem).subf1;
                                        ((BoxBool)Resources["fsselconnstatus"]).Bool1 = ((SrvrChatConn)selcssubfolder.conndomain).isconnected.Bool1;

                                }
                            }
                        }
                        else if (((subitem)mainNavTreeView.SelectedItem).conntype1 == 3)
                        {
                            TreeView tree = (TreeView)sender;

                            if (tree.SelectedItem != null) 
                            {
                          
                                subitem curitem = (subitem)tree.SelectedItem;
                                if (curitem.panel1 != null)
                                {
                                    Panel.SetZIndex(curitem.panel1, ++highzidx);
                                }
                            }

                            if (tree.SelectedItem != null)
                            {
                                if (tree.SelectedItem.GetType() == typeof(subfolder))
                                {
                                    // Only a file server subfolder updates selfssubfolder and
                                    // fsselconnstatus.
                                    selfssubfolder = ((subfolder)tree.SelectedItem);
                                    ((BoxBool)Resources["fsselconnstatus"]).Bool1 = ((SrvrFileConn)selfssubfolder.conndomain).isconnected.Bool1;

                                }
                            }

                        }
                    }
                    else
                    {
                        // Folder nodes just bring forward the top-level panel that addmainfolders
                        // created.
                        Panel.SetZIndex(((subitem)mainNavTreeView.SelectedItem).panel1, ++highzidx); 
                    }
                }
            }
        /// <summary>
        /// Appends the subfolder to the first folder whose conntype1 equals intype; when no such
        /// folder exists the subfolder is not added anywhere.
        /// </summary>
        public void AddItem(subfolder initem, int intype)
        {
            folders folders1 = (folders)Resources["folders1"];
            foreach (folder f1 in folders1)
            {
                if (f1.conntype1 == intype)
                {
                    f1.Subfolds.Add(initem);
                    break;
                }
            }
        }
        /// <summary>
        /// Removes the subfolder from the first folder of that type. For client types 0 and 1 it
        /// also drops the subfolder's citem from citems1 or fitems1, so the client is no longer
        /// saved.
        /// </summary>
        private void removeItem(subfolder initem, int intype)
        {
            folders folders1 = (folders)Resources["folders1"];
            foreach (folder curfolder in folders1)
            {
                if (curfolder.conntype1 == intype)
                {
                    if (intype == 0)
                    {
                        ((citems)Resources["citems1"]).Remove(initem.citem1);
                    }
                    else if (intype == 1)
                    {
                        ((citems)Resources["fitems1"]).Remove(initem.citem1);
                    }
                    curfolder.subfolds.Remove(initem);
                    break;
                }
            }
        }
        /// <summary>
        /// Same as removeItem, but acts only for client types 0 and 1; any other type leaves the
        /// folders unchanged.
        /// </summary>
        private void RemoveSubFolder(subfolder initem, int intype)
        {
            folders folders1 = (folders)Resources["folders1"];
            foreach (folder f1 in folders1)
            {
                if (f1.conntype1 == intype)
                {
                    if (intype == 0)
                    {
                        citems citems1 = (citems)Resources["citems1"];
                        citems1.Remove(initem.citem1);
                        f1.subfolds.Remove(initem);
                        break;
                    }
                    else if (intype == 1)
                    {
                        citems citems1 = (citems)Resources["fitems1"];
                        citems1.Remove(initem.citem1);
                        f1.subfolds.Remove(initem);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Joins every favourite room marked autoJoin on conn, each through addroom on its own
        /// thread, after making conn's writer the selected chat writer. Only the first chat client
        /// folder is searched.
        /// </summary>
        public void autojoinrooms(ClientChatConn conn)
        {
            folders folders1 = (folders)Resources["folders1"];
            foreach (folder ccf in folders1)
            {
                if ( ccf.conntype1 == 0 )
                {
                    foreach(subfolder curcsf in ccf.subfolds)
                    if (curcsf.conndomain == conn)
                    {
                        chatselstreamwriter = ((ClientChatConn)(curcsf.conndomain)).swriter;
                        favroomslist favrooms = (favroomslist)Resources["favrooms"];
                        foreach (roomconninfo favroom in favrooms)
                        {
                            if (favroom.autoJoin == true)
                            {
                                addroom(favroom.roomname, favroom.loginuname, favroom.loginpass, conn);
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a context menu for the selected node on right-click: Add for server folders, Add
        /// and Remove for server subfolders, Remove for client subfolders and Close for chat room
        /// subitems. When no case applies, the tree keeps whatever menu it had before.
        /// </summary>
        private void mainNavTreeView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.ContextMenu navcontextmenu = new System.Windows.Controls.ContextMenu();
            if (mainNavTreeView.SelectedItem != null)
            {
                if (mainNavTreeView.SelectedItem.GetType() == typeof(folder))
                {
                    if (((folder)mainNavTreeView.SelectedItem).conntype1 == 2 || ((folder)mainNavTreeView.SelectedItem).conntype1 == 3)
                    {
                        System.Windows.Controls.MenuItem addserver1 = new System.Windows.Controls.MenuItem();
                        addserver1.Header = "Add";
                        addserver1.Click += new RoutedEventHandler(addservicebutton_Click);
                        navcontextmenu.Items.Add(addserver1);
                        mainNavTreeView.ContextMenu = navcontextmenu;
                    }
                } 
                else if (mainNavTreeView.SelectedItem.GetType() == typeof(subfolder))
                {
                    if (((subfolder)mainNavTreeView.SelectedItem).conntype1 == 2 || ((subfolder)mainNavTreeView.SelectedItem).conntype1 == 3)
                    {
                        System.Windows.Controls.MenuItem addserver1 = new System.Windows.Controls.MenuItem();
                        addserver1.Header = "Add";
                        addserver1.Click += new RoutedEventHandler(addservicebutton_Click);
                        System.Windows.Controls.MenuItem removeserver1 = new System.Windows.Controls.MenuItem();
                        removeserver1.Header = "Remove";
                        removeserver1.Click += new RoutedEventHandler(removeserverbutton_Click);
                        navcontextmenu.Items.Add(addserver1);
                        navcontextmenu.Items.Add(removeserver1);
                        mainNavTreeView.ContextMenu = navcontextmenu;
                    }
                    else if (((subfolder)mainNavTreeView.SelectedItem).conntype1 == 0 || ((subfolder)mainNavTreeView.SelectedItem).conntype1 == 1)
                    {
                        System.Windows.Controls.MenuItem closemenuitem1 = new System.Windows.Controls.MenuItem();
                        closemenuitem1.Header = "Remove";
                        closemenuitem1.Click += new RoutedEventHandler(closemenuitem1_Click);
                        navcontextmenu.Items.Add(closemenuitem1);
                        mainNavTreeView.ContextMenu = navcontextmenu;
                    }
                } 
                else if (mainNavTreeView.SelectedItem.GetType() == typeof(subitem))
                {

                    if (((subitem)mainNavTreeView.SelectedItem).conntype1 == 0)
                    {
                        System.Windows.Controls.MenuItem closemenuitem1 = new System.Windows.Controls.MenuItem();
                        closemenuitem1.Header = "Close";
                        closemenuitem1.Click += new RoutedEventHandler(closemenuitem1_Click);
                        navcontextmenu.Items.Add(closemenuitem1);
                        mainNavTreeView.ContextMenu = navcontextmenu;
                    } 
                }
            }
        }

        /// <summary>
        /// Imports settings from a chosen file with ismain false, so server and client entries are
        /// added without top-level folders, auto-connect or selection restore. The dialog returns a
        /// full path, which Path.Combine in deserialize uses as it is.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd1 = 
                new System.Windows.Forms.OpenFileDialog();
            if (ofd1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                deserialize(ofd1.FileName, false);
            }
        }

        /// <summary>
        /// Exports through ExportWindow to the chosen path; an empty file name is skipped.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd1 =
            new System.Windows.Forms.SaveFileDialog();
            if (sfd1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (sfd1.FileName != "")
                {
                    ExportWindow ew1 = new ExportWindow(this,sfd1.FileName);
                    ew1.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Searches locally over the file server conninfos list.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            SearchLocalWindow slw1 =
            new SearchLocalWindow((conninfos)Resources["fconninfos1"]);
            slw1.ShowDialog();
        }

        /// <summary>
        /// Close goes through Window1_Closing, so it asks for confirmation and disconnects
        /// everything first.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Edits the shared ignore list and its enabled flag in a modal window.
        /// </summary>
        private void ChatIgnores_Click(object sender, RoutedEventArgs e)
        {
            RoomIgnores ignoreswnd1 = new RoomIgnores( chatignores,ignoreEnabled  );
            ignoreswnd1.ShowDialog();
        }

        /// <summary>
        /// Opens the selected chat item's download folder through the shell, only when that path is
        /// neither null nor empty.
        /// </summary>
        private void OpenLocalDir_Click(object sender, RoutedEventArgs e)
        {
            if (selccsubfolder != null)
                if (selccsubfolder.citem1.clientdlpath != null)
                    if (selccsubfolder.citem1.clientdlpath != "")
                        System.Diagnostics.Process.Start(selccsubfolder.citem1.clientdlpath);
        }

        /// <summary>
        /// Same as chatsearchbutton_Click, reached from the menu.
        /// </summary>
        private void searchroomsmenuitem_Click(object sender, RoutedEventArgs e)
        {
            searchchanswnd1 = new SearchChansWnd((roominfos)Resources["roomsearchresults"], this);
            searchchanswnd1.SearchButton.Click += new RoutedEventHandler(SearchButton_Click);
            searchchanswnd1.ShowDialog();
        }

        /// <summary>
        /// Same as filesearchbutton_Click, reached from the menu.
        /// </summary>
        private void searchfilesmenuitem_Click(object sender, RoutedEventArgs e)
        {
            if ((selfcsubfolder != null) && ((ClientFileConn)selfcsubfolder.conndomain).isconnected.bool1 == true)
            {
                ((ClientFileConn)selfcsubfolder.conndomain).searchwnd = new FileSearchWindow(ref selfcsubfolder.conndomain,
                    ref fileselstreamwriter,
                    ref ((FileBrowser)selfcsubfolder.panel1).queuelist,
                    ref ((FileBrowser)selfcsubfolder.panel1).filelist,
                    ref ((ClientFileConn)selfcsubfolder.conndomain).sresults,
                    (((ClientFileConn)selfcsubfolder.conndomain).dlpath.ToString()));
                ((ClientFileConn)selfcsubfolder.conndomain).searchwnd.ShowDialog();
            }
        }

        /// <summary>
        /// Same as MenuItem_Click_2, reached from the search menu.
        /// </summary>
        private void searchlocalmenuitem_Click(object sender, RoutedEventArgs e)
        {
            SearchLocalWindow slw1 =
            new SearchLocalWindow((conninfos)Resources["fconninfos1"]);
            slw1.ShowDialog();
        }

        private void aboutmenuitem_Click(object sender, RoutedEventArgs e)
        {
            About aboutwindow1 = new About();
            aboutwindow1.ShowDialog();
        }
         /// <summary>
         /// Adds a roomInfo for roomname and stats to a chat server's rooms list, first marshalling
         /// synchronously to the UI thread when needed.
         /// </summary>
         public void addroominfoitem(SrvrChatConn csdomain, string roomname,SrvrUserStats stats)
         {
             if (!Dispatcher.CheckAccess())
             {
                 Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                 new addroomInfoDelegate(addroominfoitem), csdomain, roomname, stats);
                 return;
             }
             roomInfo newRoomInfo1 = new roomInfo(roomname,stats);
             csdomain.rooms.Add(newRoomInfo1);
         }
         /// <summary>
         /// Opens the help page in the default browser through the shell.
         /// </summary>
         private void helpmenuitem_Click(object sender, RoutedEventArgs e)
         {
             System.Diagnostics.Process.Start(
                 "http://lilypad.example/lilypadhelp.html");
         }

         /// <summary>
         /// Removes the entry at idx from statslist through a Background-priority callback inside a
         /// nested dispatcher frame, in the same way as DoEventsAddRoom, so higher-priority pending
         /// work runs before the removal.
         /// </summary>
         public void DoRemoveUserStat(SrvrUserStats1 statslist, int idx)
         {
             DispatcherFrame frame = new DispatcherFrame();
             var exitFrameOperation = Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                 new RemoveUserStatCallback(ExitDoRemoveUstatFrame), frame, statslist, idx);
             Dispatcher.PushFrame(frame);
         }
         /// <summary>
         /// Ends the nested frame and then performs the removal; idx must still be in range when
         /// this runs.
         /// </summary>
         public void ExitDoRemoveUstatFrame(Object f, SrvrUserStats1 statslist, int idx)
         {
             ((DispatcherFrame)f).Continue = false;
             statslist.RemoveAt(idx);
         }
         /// <summary>
         /// Closes the window on the UI thread. Called from another thread, it queues itself with
         /// BeginInvoke and returns at once, so runDisconnect's worker does not wait on the UI
         /// thread.
         /// </summary>
         public void closeMainWindow()
         {
             if (!Dispatcher.CheckAccess())
             {
                 Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                 new closeWindowCallback(closeMainWindow));
                 return;
             }
             Close();
         }

        /// <summary>
        /// Delegate types for the self-marshalling methods above; each has to match its target's
        /// parameters, because Dispatcher.Invoke and BeginInvoke pass the arguments through in
        /// order.
        /// </summary>
        private delegate void DispatcherOperationAddRoomCallback3(DispatcherFrame frame, string rname, ClientChatConn inccdom);
        private delegate void RemoveUserStatCallback(DispatcherFrame frame, SrvrUserStats1 statslist, int idx);
        private delegate roomgrid addprivateroomfinalDelegate(ClientChatConn curdomain, string username);
        private delegate void addroomInfoDelegate(SrvrChatConn csdomain, string roomname, SrvrUserStats stats);
        private delegate void addroomfinalDelegate(string rname, ClientChatConn inccdom);
        private delegate void changeUserStat1Delegate(string username, string issrvr);
        private delegate void closeWindowCallback();
        private delegate void openroomcontrolsDelegate(string roomname, IPNames banslist1, userclasses uclasses1, StreamWriter swriter, ref Dictionary<int, List<string>> msgs);
        private delegate void removeRoomDelegate(roomgrid room1, ClientChatConn userconnitem);
       
     }
}
