/*
 * Runs a two-pane file transfer browser: a remote pane navigated with '/' paths and a local pane
 * navigated with Windows paths, plus a queue of pending transfers. Double-clicking a folder
 * rewrites curpath or dlpath and pushes the new path to the top of the matching combo box. The
 * combo box selection handlers then act on that path: the remote one sends a showdir request over
 * the client connection, and the local one rebuilds the local list from disk. The context menus
 * add selected items to queuelist, and the Transfer items also post a beginxfer message to the
 * connection's message list. Remote navigation is ignored while the shared isxfer flag is set.
 */
namespace LilyPad
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    public partial class FileBrowser : Grid
    {
        public Window1 wnd1;
        public fileinfos1 filelist;
        public queueitems1 queuelist;
        public fileinfos1 locallist;
        /// <summary>
        /// Shared flag object. While bool1 is true, remote navigation and remote combo box inserts
        /// are ignored, and local double-clicks stop changing dlpath.
        /// </summary>
        public BoxBool isxfer;
        /// <summary>
        /// Remote path with '/' separators. The root is exactly "/", and subfolders have no
        /// trailing slash, for example "/docs/sub".
        /// </summary>
        public System.Text.StringBuilder curpath;
        /// <summary>
        /// Local path. The empty string means the drive list. A drive root keeps its trailing
        /// backslash ("C:\"), but deeper folders do not ("C:\Users").
        /// </summary>
        public System.Text.StringBuilder dlpath;
        bool noquery;
        public StreamWriter swriter;
        public transstats rates;

        public Window1 parentwnd;
        public fileinfos1 searchlist = new fileinfos1();

        public FileBrowser(ref Canvas canvas1, Window1 wnd1, ref BoxBool isxfer)
        {
            this.isxfer = isxfer;
            this.parentwnd = wnd1;
            this.curpath = new StringBuilder("/");
            this.dlpath = new StringBuilder("C:\\");
            // canvas1 is placed in Resources before InitializeComponent, so it is already there
            // while the markup loads.
            this.Resources["canvas1"] = canvas1;

            InitializeComponent();

            // The collections are read back from Resources only after InitializeComponent, once
            // the markup-defined instances exist.
            this.filelist = (fileinfos1)Resources["remotefiles"];
            this.locallist = (fileinfos1)Resources["localfiles"];
            this.queuelist = (queueitems1)Resources["queuefiles"];
            this.rates = (transstats)Resources["rates1"];
        }

        protected void RemoteHandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Files and double-clicks during a transfer are ignored. Only folder-like entries (up
            // arrow, drive, folder) change curpath.
            if (RemoteListView.SelectedItem != null && ((fileinfo)RemoteListView.SelectedItem).type != (int)filetype.file && isxfer.bool1 == false)
            {
                // At the root, the name is appended straight after the "/", so "docs" becomes
                // "/docs" rather than "//docs".
                if (curpath.ToString() == "/")
                {
                    curpath.Append(((fileinfo)RemoteListView.SelectedItem).name);
                }
                else
                {
                    if (((fileinfo)RemoteListView.SelectedItem).type == (int)filetype.drivemaster)
                    {
                        // The up entry cuts from the last '/', so "/docs/sub" becomes "/docs".
                        // "/docs" becomes an empty string, which the check below turns back into
                        // "/".
                        int index = curpath.ToString().LastIndexOf('/');
                        curpath.Remove(index, curpath.ToString().Length - index);
                        if (curpath.ToString() == "")
                        {
                            curpath.Remove(0, curpath.Length);
                            curpath.Append("/");
                        }
                    }
                    else if (((fileinfo)RemoteListView.SelectedItem).type == (int)filetype.folder)
                    {
                        curpath.Append("/" + ((fileinfo)RemoteListView.SelectedItem).name);
                    }
                }

                noquery = false;

                ((liststring)Resources["remotepaths"]).Insert(0, curpath.ToString());
                remotecombobox.SelectedIndex = 0;
            }
        }

        protected void LocalHandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LocalListView.SelectedItem != null && ((fileinfo)LocalListView.SelectedItem).type != (int)filetype.file)
            {
                if (isxfer.bool1 == false)
                {
                    // An empty dlpath means the list shows drives, so the chosen drive name (for
                    // example "C:\") becomes the whole path.
                    if (dlpath.ToString() == "")
                    {
                        dlpath.Remove(0, dlpath.Length);
                        dlpath.Append(((fileinfo)LocalListView.SelectedItem).name);
                    }
                    else
                    {
                        int lastsep = dlpath.ToString().LastIndexOf("\\");
                        // prevsep is the separator before the last one. It tells a single-level
                        // folder such as "C:\Users" (prevsep -1) apart from a deeper one.
                        int prevsep = dlpath.ToString().LastIndexOf("\\", lastsep - 1);
                        if (((fileinfo)LocalListView.SelectedItem).type == (int)filetype.drivemaster)
                        {
                            // At a bare drive root such as "C:\" (last separator at index 2,
                            // length 3), going up clears dlpath back to the drive list.
                            if (lastsep == 2 && dlpath.Length <= lastsep + 1)
                            {
                                dlpath.Remove(0, dlpath.Length);
                            }
                            else if (prevsep == -1)
                            {
                                // One level below the root: "C:\Users" keeps up to and including
                                // the separator, giving "C:\".
                                string directorystring = dlpath.ToString().Substring(0, lastsep + 1);
                                dlpath.Remove(0, dlpath.Length);
                                dlpath.Append(directorystring);
                            }
                            else
                            {
                                // Deeper paths drop the last segment and its separator:
                                // "C:\Users\me" becomes "C:\Users".
                                string directorystring = dlpath.ToString().Substring(0, lastsep);
                                dlpath.Remove(0, dlpath.Length);
                                dlpath.Append(directorystring);
                            }
                        }
                        else
                        {
                            if (dlpath.ToString() == "")
                            {
                                dlpath.Append(((fileinfo)LocalListView.SelectedItem).name);
                            }
                            else if (lastsep == 2 && dlpath.Length <= lastsep + 1)
                            {
                                dlpath.Append(((fileinfo)LocalListView.SelectedItem).name);
                            }
                            else
                            {
                                // Any other folder gets a separator first: "C:\Users" plus "me"
                                // gives "C:\Users\me".
                                dlpath.Append("\\" + ((fileinfo)LocalListView.SelectedItem).name);
                            }
                        }
                    }
                }
                ((liststring)Resources["localpaths"]).Insert(0, dlpath.ToString());
                localcombobox.SelectedIndex = 0;
            }
        }

        public void reloadListViews3()
        {
            // The list is always rebuilt from scratch, with the up entry (drivemaster) as the
            // first row.
            locallist.Clear();
            locallist.Add(new fileinfo("", "", 0, (int)filetype.drivemaster, ""));
            if (dlpath.ToString() == "")
            {
                string[] locallogicaldrives1;

                locallogicaldrives1 = Environment.GetLogicalDrives();
                foreach (string drive in locallogicaldrives1)
                {
                    locallist.Add(new fileinfo(drive, "", 0, (int)filetype.drive, ""));
                }
            }
            else
            {
                DirectoryInfo localdir;
                DirectoryInfo[] localsubfolders;
                FileInfo[] localfiles1;

                try
                {
                    localdir = new DirectoryInfo(dlpath.ToString());
                    localsubfolders = localdir.GetDirectories("*.*");
                    // Subfolders are listed before files. Each row carries dlpath as its folder.
                    // Folder rows get size 0, and file rows get their length in bytes.
                    foreach (DirectoryInfo subfolder in localsubfolders)
                    {
                        locallist.Add(new fileinfo(subfolder.Name, dlpath.ToString(), 0, (int)filetype.folder, ""));
                    }
                    localfiles1 = localdir.GetFiles("*.*");
                    foreach (FileInfo localfile1 in localfiles1)
                    {
                        locallist.Add(new fileinfo(localfile1.Name, dlpath.ToString(), localfile1.Length, (int)filetype.file, ""));
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    // On an access or I/O error, a message is shown and the rows added before the
                    // failure stay in the list.
                    MessageBox.Show("Error: " + e.Message);
                }
                catch (IOException e)
                {
                    MessageBox.Show("Error: " + e.Message);
                }
            }
        }

        private void transferuploadmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            // Each selected local item becomes an upload (true) into the current remote folder
            // curpath.
            for (int i = 0; i < LocalListView.SelectedItems.Count; i++)
            {
                queuelist.Add(new queueitem((fileinfo)LocalListView.SelectedItems[i], curpath.ToString(), true));
            }
            ClientFileConn conn;

            conn = (ClientFileConn)(parentwnd.selfcsubfolder.conndomain);
            // Pulse is only legal while holding the monitor of the same object. The message is
            // therefore added and the waiter woken inside one lock on this client's message list.
            lock (conn.msgs[conn.clientnum])
            {
                // The message is the numeric beginxfer command followed by "/". Pulse then wakes
                // one thread waiting on that list.
                conn.msgs[conn.clientnum].Add(((int)FileCommands.beginxfer).ToString() + "/");
                Monitor.Pulse(conn.msgs[conn.clientnum]);
            }
        }

        private void transferdownloadmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < RemoteListView.SelectedItems.Count; i++)
            {
                // Each selected remote item becomes a download (false) into the current local
                // folder dlpath.
                queuelist.Add(new queueitem((fileinfo)RemoteListView.SelectedItems[i], dlpath.ToString(), false));
            }
            ClientFileConn conn;

            conn = (ClientFileConn)(parentwnd.selfcsubfolder.conndomain);
            lock (conn.msgs[conn.clientnum])
            {
                conn.msgs[conn.clientnum].Add(((int)FileCommands.beginxfer).ToString() + "/");
                Monitor.Pulse(conn.msgs[conn.clientnum]);
            }
        }

        private void queuedownloadmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            // Queues downloads the same way as the Transfer item, but does not post beginxfer.
            for (int i = 0; i < RemoteListView.SelectedItems.Count; i++)
            {
                queuelist.Add(new queueitem((fileinfo)RemoteListView.SelectedItems[i], dlpath.ToString(), false));
            }
        }

        private void queueuploadmenuitem1_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < LocalListView.SelectedItems.Count; i++)
            {
                // Queues uploads to curpath without starting a transfer.
                queuelist.Add(new queueitem((fileinfo)LocalListView.SelectedItems[i], curpath.ToString(), true));
            }
        }

        private void removemenuitem1_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            // When removal succeeds, the item also leaves the list the view shows and
            // SelectedItems shrinks, so index i stays put. It only advances past an item Remove
            // could not find, which keeps the loop from spinning forever.
            while (i < QueueListView.SelectedItems.Count)
            {
                if (queuelist.Remove((queueitem)QueueListView.SelectedItems[i]) == false)
                {
                    i++;
                }
            }
        }

        private void transfermenuitem1_Click(object sender, RoutedEventArgs e)
        {
            ClientFileConn conn;

            // Only signals the connection to start. It processes whatever is already in queuelist
            // and adds nothing itself.
            conn = (ClientFileConn)(parentwnd.selfcsubfolder.conndomain);
            lock (conn.msgs[conn.clientnum])
            {
                conn.msgs[conn.clientnum].Add(((int)FileCommands.beginxfer).ToString() + "/");
                Monitor.Pulse(conn.msgs[conn.clientnum]);
            }
        }

        private void LocalListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A new menu is built and assigned on every right-button release, so its handlers
            // always act on the current selection.
            ContextMenu shortcutMenu1 = new System.Windows.Controls.ContextMenu();
            MenuItem queuemenuitem1 = new System.Windows.Controls.MenuItem();
            MenuItem transfermenuitem1 = new System.Windows.Controls.MenuItem();

            queuemenuitem1.Header = "Add To Queue";
            queuemenuitem1.Click += new System.Windows.RoutedEventHandler(queueuploadmenuitem1_Click);
            shortcutMenu1.Items.Add(queuemenuitem1);

            transfermenuitem1.Header = "Transfer";
            transfermenuitem1.Click += new System.Windows.RoutedEventHandler(transferuploadmenuitem1_Click);
            shortcutMenu1.Items.Add(transfermenuitem1);

            LocalListView.ContextMenu = shortcutMenu1;
        }

        private void RemoteListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Remote counterpart: the same two entries, wired to the download handlers.
            ContextMenu shortcutMenu1 = new System.Windows.Controls.ContextMenu();
            MenuItem queuemenuitem1 = new System.Windows.Controls.MenuItem();
            MenuItem transfermenuitem1 = new System.Windows.Controls.MenuItem();

            queuemenuitem1.Header = "Add To Queue";
            queuemenuitem1.Click += new System.Windows.RoutedEventHandler(queuedownloadmenuitem1_Click);
            shortcutMenu1.Items.Add(queuemenuitem1);

            transfermenuitem1.Header = "Transfer";
            transfermenuitem1.Click += new System.Windows.RoutedEventHandler(transferdownloadmenuitem1_Click);
            shortcutMenu1.Items.Add(transfermenuitem1);

            RemoteListView.ContextMenu = shortcutMenu1;
        }

        private void QueueListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The queue menu offers Transfer (signal only) and Remove for the selected queue
            // entries.
            ContextMenu shortcutMenu1 = new System.Windows.Controls.ContextMenu();
            MenuItem transfermenuitem1 = new System.Windows.Controls.MenuItem();
            MenuItem removemenuitem1 = new System.Windows.Controls.MenuItem();

            transfermenuitem1.Header = "Transfer";
            transfermenuitem1.Click += new System.Windows.RoutedEventHandler(transfermenuitem1_Click);
            shortcutMenu1.Items.Add(transfermenuitem1);

            removemenuitem1.Header = "Remove";
            removemenuitem1.Click += new System.Windows.RoutedEventHandler(removemenuitem1_Click);
            shortcutMenu1.Items.Add(removemenuitem1);

            QueueListView.ContextMenu = shortcutMenu1;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This reads localcombobox directly rather than the sender, then reloads the local
            // list for the selected path.
            dlpath.Remove(0, dlpath.Length);
            dlpath.Append((string)localcombobox.SelectedItem);
            reloadListViews3();
        }

        private void ComboBox_SelectionChanged2(object sender, SelectionChangedEventArgs e)
        {
            // During a transfer, remote selection changes leave curpath and filelist unchanged and
            // send nothing.
            if (isxfer.bool1 == false)
            {
                // The old listing is cleared before the request, so entries of the previous folder
                // are not shown under the new path.
                this.filelist.Clear();
                curpath.Remove(0, curpath.Length);
                curpath.Append((string)remotecombobox.SelectedItem);

                ClientFileConn conn;

                conn = (ClientFileConn)(parentwnd.selfcsubfolder.conndomain);
                // The request is the numeric showdir command, then "/", then the path, for example
                // "N//docs" for "/docs". addmsg handles the queuing for the connection.
                conn.addmsg(((int)FileCommands.showdir).ToString() + "/" + (string)remotecombobox.SelectedItem);
            }
        }

        public void insertToRemoteCombobox(string pathname)
        {
            if (isxfer.bool1 == false)
            {
                // Off the UI thread, the call is re-posted asynchronously to the dispatcher, which
                // calls this method again on the UI thread. isxfer is therefore checked both
                // before and after the hop.
                if (this.Dispatcher.CheckAccess())
                {
                    ((liststring)Resources["remotepaths"]).Insert(0, pathname);
                    remotecombobox.SelectedIndex = 0;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new insertToRemoteComboboxDelegate(insertToRemoteCombobox), pathname);
                }
            }
        }

        public void insertToLocalCombobox(string pathname)
        {
            // Unlike the remote version, this has no isxfer check, so local paths are published
            // even during a transfer.
            if (this.Dispatcher.CheckAccess())
            {
                ((liststring)Resources["localpaths"]).Insert(0, pathname);
                localcombobox.SelectedIndex = 0;
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new insertToLocalComboboxDelegate(insertToLocalCombobox), pathname);
            }
        }

        private delegate void insertToRemoteComboboxDelegate(string pathname);
        private delegate void insertToLocalComboboxDelegate(string pathname);
    }

    /// <summary>
    /// An observable collection of fileinfo. It adds nothing to the base constructor.
    /// </summary>
    public class FileObjects : ObservableCollection<fileinfo>
    {
        public FileObjects()
            : base()
        {
        }
    }

    /// <summary>
    /// Maps a filetype value to the relative path of its icon image, for use in bindings.
    /// </summary>
    public class typetoimageConverter2 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be the boxed int type code. Any code not listed below leaves uri empty,
            // so no icon path is produced.
            int type1 = (int)value;
            string uri = string.Empty;

            switch (type1)
            {
                case (int)filetype.drivemaster:
                    uri = "Images/arrow_turn_left.png";
                    break;
                case (int)filetype.drive:
                    uri = "Images/drive.png";
                    break;
                case (int)filetype.folder:
                    uri = "Images/folder.png";
                    break;
                case (int)filetype.file:
                    uri = "Images/page_white_text.png";
                    break;
            }
            return uri;
        }
        public object ConvertBack(object value, System.Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back is not supported and throws.
            throw new System.NotImplementedException();
        }
    }
}
