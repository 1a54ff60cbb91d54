/*
 * Sends search requests for the typed text to the client connection and shows the returned
 * results, which are bound through the "searchfiles" resource. The user can queue a selected
 * result for download or browse its folder. A search goes through the connection's per-client
 * message list and a monitor pulse, which a waiting thread then handles. Browsing instead writes
 * straight to the stream writer and resets the shared browser path and file list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives ;
using System.Windows.Threading ;
using System.Windows.Media.Animation ;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using WMPLib;
namespace LilyPad
{
    /// <summary>
    /// Interaction logic for FileSearchWindow.xaml
    /// </summary>
    public partial class FileSearchWindow : Window
    {
        public queueitems1 queuelist;
        public fileinfos1 filelist;
        public StreamWriter swriter;
        public fileinfos1 searchresults;
        public string dlpath;
        FileBrowser browser;
        public ClientFileConn parentdom;
        public FileSearchWindow(ref BaseUserConn conn, ref StreamWriter swriter, ref queueitems1 queuelist, ref fileinfos1 filelist,ref fileinfos1 resultslist, string dlpath)
        {
            // conn must really be a ClientFileConn, or this cast throws InvalidCastException.
            this.parentdom = (ClientFileConn)conn;
            this.browser = ((ClientFileConn)conn).browser;
            this.dlpath = dlpath;
            this.swriter = swriter;
            this.queuelist = queuelist;
            this.filelist = filelist;

            // Set before InitializeComponent so XAML that looks up "searchfiles" finds this list
            // while loading.
            this.Resources["searchfiles"] = resultslist;
            searchresults = resultslist;
            InitializeComponent();
            this.Topmost = true;
        }

        private void searchbutton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Monitor.Pulse needs this lock held, otherwise it throws
            // SynchronizationLockException.
            lock (parentdom.msgs[parentdom.clientnum])
            {
                // The message is the command's integer value, a slash, then the raw search text.
                parentdom.msgs[parentdom.clientnum].Add(((int)FileCommands.searchdir).ToString() + "/" + searchtextbox.Text);
                Monitor.Pulse(parentdom.msgs[parentdom.clientnum]);
            }
        }

        private void StackPanel_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This is a StackPanel object!
            ContextMenu cm = new ContextMenu();
            MenuItem m1 = new MenuItem();
            m1.Header = "Add To Queue";
            m1.Click +=new RoutedEventHandler(queuemenuitem1_Click);
            MenuItem m2 = new MenuItem();
            m2.Header = "Explore";
            m2.Click += new RoutedEventHandler(exploremenuitem1_Click);
            cm.Items.Add(m1);
            cm.Items.Add(m2);
            // A new menu is built on every right-click and attached to the whole result list, not
            // to the clicked panel.
            searchfiles.ContextMenu = cm;
        }

        private void exploremenuitem1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.searchfiles.SelectedItem == null)
                return;
            // Clearing and appending keeps the same StringBuilder that the browser already holds.
            browser.curpath.Remove(0, browser.curpath.Length);
            browser.curpath.Append(((fileinfo)this.searchfiles.SelectedItem).path);
            filelist.Clear();
            // Flush pushes the request out at once instead of leaving it in the writer's buffer.
            swriter.WriteLine("001" + ((fileinfo)this.searchfiles.SelectedItem).path);
            swriter.Flush();
        }

        private void queuemenuitem1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.searchfiles.SelectedItem != null)
                queuelist.Add(new queueitem((fileinfo)this.searchfiles.SelectedItem, dlpath, false));
        }

        private void closebutton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
