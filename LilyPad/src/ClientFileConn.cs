/*
 * Runs the client side of a file-sharing session over two TCP connections: a command connection
 * that logs in and carries numbered commands, each answered by one acknowledgment line, and a
 * receive connection on the port the server returns at login, which carries listings, control
 * words and download data. ConnectThread opens both and starts two workers. fileClientSend drains
 * this client's queue in msgs under that list's monitor, and fileClientRecv polls the receive
 * socket and hands replies to messageParser. When the server announces a transfer, fileClientRecv
 * works through browser.queuelist, uploading or downloading framed chunks, while speedMonitor
 * reads the shared rates counters once a second. The workers coordinate through the isstop and
 * isxfer flags, and every browser or search-window change is marshalled onto that window's
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using Microsoft.Win32;



namespace LilyPad
{
    /// <summary>
    /// Holds one session to a file server. client, sreader and swriter are the command channel.
    /// clientRecv and its reader and writer are the receive channel, whose port comes from the
    /// login reply.
    /// </summary>
    public class ClientFileConn : BaseUserConn
    {
        private string uname = "";
        /// <summary>
        /// Command connection. Commands go out on swriter and one acknowledgment line per command
        /// is read back on sreader. During uploads, framed file bytes are also written straight to
        /// netstream.
        /// </summary>
        public TcpClient client;
        public Socket sock;
        public NetworkStream netstream;
        public StreamWriter swriter;
        public StreamReader sreader;
        /// <summary>
        /// Receive connection to the same host on useport. The server pushes listings, "end" and
        /// "end2", transfer notices and download bytes here, and this client answers on
        /// swriterRecv.
        /// </summary>
        public TcpClient clientRecv;
        public Socket sockRecv;
        public NetworkStream netstreamRecv;
        public StreamWriter swriterRecv;
        public StreamReader sreaderRecv;
        public IPAddress[] ipaddy;
        public IPEndPoint ipep;
        public Thread recvThread;
        public Thread sendThread;
        /// <summary>
        /// Port for the receive connection, parsed from the first line the server sends after
        /// login; 0 means the user name was refused.
        /// </summary>
        public int useport;
        public string msg;
        /// <summary>
        /// Shared stop flag for both worker loops. disconnecter, an "end" or "end2" message, a
        /// failed or empty read, and a failed receive connect can each raise it.
        /// </summary>
        public bbox isstop;
        /// <summary>
        /// Read only by closeonstop, which keeps waiting until this is raised.
        /// </summary>
        public bbox isstop2;
        public citem connitem;
        public Window1 parentwnd;
        public FileBrowser browser;
        public FileSearchWindow searchwnd;
        public string sitename;
        /// <summary>
        /// Outgoing command queues keyed by client number. The list for clientnum is also the
        /// monitor through which addmsg hands a command to fileClientSend and waits until it has
        /// been sent.
        /// </summary>
        public Dictionary<int, List<string>> msgs;
        private intholder ih;
        private FileStream fs;
        private System.IO.FileInfo dlfile;
        private bool errorcaught;
        public fileinfos1 sresults = new fileinfos1();
        /// <summary>
        /// The browser's own StringBuilder, assigned in the constructor, so path changes made here
        /// show up in the browser as well.
        /// </summary>
        private StringBuilder curpath;
        /// <summary>
        /// Remote folder of the current transfer item. It is copied into prevpath once that folder
        /// has been listed.
        /// </summary>
        private string remotepath;
        private List<siteinfo> filesites;
        private ListViewItem listViewItem;
        /// <summary>
        /// Last remote folder listed during a transfer. When consecutive queue items share a
        /// folder, the showdir round trip is skipped.
        /// </summary>
        private string prevpath;
        /// <summary>
        /// The browser's download-folder StringBuilder. It is rewritten to the local folder each
        /// download item is written into.
        /// </summary>
        public StringBuilder dlpath;
        private citem selsiteinfo;
        private bool isstopstats2;
        /// <summary>
        /// Raised at the end of a queue run to stop the speedMonitor loop.
        /// </summary>
        public bbox isstopstats = new bbox(false);
        private bbox isok;
        private bool islocal;
        private bbox issearching;
        private List<dirpath> comboassoc1;
        private List<string> comboassoc2;
        private int selid;
        /// <summary>
        /// Byte counters and start time. The transfer loop adds to ratetemp and totalread, and
        /// speedMonitor reads them and resets ratetemp each second.
        /// </summary>
        private speedrates rates;
        /// <summary>
        /// Set by disconnecter during a transfer. The download loop then sends "21" on the receive
        /// channel and clears the flag; sendstopul makes the upload loop mark its next chunk as the
        /// last.
        /// </summary>
        public bool sendstopdl;
        public bool sendstopul;
        private Dictionary<string, siteinfo> recentsites;
        private Thread athread;
        private Thread statsthread;
        /// <summary>
        /// Two ASCII characters placed at the start of every upload chunk header: "12" for a normal
        /// chunk and "21" for the chunk sent after a stop.
        /// </summary>
        private string strcode;
        public List<string> msgbox;
        /// <summary>
        /// Pulsed by fileClientRecv as it exits and waited on by closeonstop.
        /// </summary>
        private object locker = new object();
        public bool abortsent;
        public int clientnum;
        /// <summary>
        /// Handshake monitors. ConnectThread waits on each one until the matching worker thread has
        /// started and pulsed it.
        /// </summary>
        public bbox isstartrecv;
        public bbox isstartsend;
        /// <summary>
        /// Passed in by reference, so the caller sees it too. It is true while a queue transfer
        /// runs, and the send thread waits on it as a monitor until the receive thread clears it
        /// and pulses.
        /// </summary>
        public BoxBool isxfer;


        /// <summary>
        /// Only stores references; no connection is made until connect. dlpath and curpath are the
        /// browser's own builders, so this object and the browser edit the same text.
        /// </summary>
        public ClientFileConn(Window1 parentwnd, ref citem connitem, ref FileBrowser browser, ref Dictionary<int, List<string>> msgs, int clientnum, ref BoxBool isxfer)
        {
            this.isxfer = isxfer;
            this.clientnum = clientnum;
            this.msgs = msgs;
            this.isconnected = new BoxBool(false);
            this.dlpath = browser.dlpath;
            this.curpath = browser.curpath;
            this.parentwnd = parentwnd;
            this.connitem = connitem;
            this.browser = browser;
        }

        /// <summary>
        /// Returns true at once, before the attempt on the new thread has run. The real outcome
        /// appears later through isconnected, the status resource or a message box.
        /// </summary>
        public override bool connect()
        {
            Thread athread = new Thread(ConnectThread);
            athread.Start();
            return true;
        }

        /// <summary>
        /// Validates the port, connects the command channel, logs in, reads the receive port, then
        /// starts the receive worker and after it the send worker. Each worker must signal that it
        /// has started before the next step runs. Finally it lists the remote root and publishes
        /// swriter to the windows.
        /// </summary>
        public void ConnectThread()
        {
            // A fresh flag per attempt, so fileClientRecv can raise it if its own connect fails.
            this.isstop = new bbox(false);
            try
            {
                // Null or empty ports are refused before parsing.
                if (connitem.port == null || connitem.port == "")
                {
                    MessageBox.Show("Error: Connection requires a valid port.");
                    return;
                }
                int portnum;
                // Non-numeric text and values outside 0 to 65535 are refused. For example, "70000"
                // fails the range test and "8a" fails TryParse.
                if (!Int32.TryParse(connitem.port, out portnum) || portnum > 65535 || portnum < 0)
                {
                    MessageBox.Show("Error: Connection requires a valid port.");
                    return;
                }
                client = new TcpClient();
                // Only the first address the name resolves to is tried.
                IPAddress[] serverIP = Dns.GetHostAddresses(connitem.address);
                ipep = new IPEndPoint(serverIP[0], Convert.ToInt32(connitem.port));
                client.Connect(ipep);
                if (client.Connected)
                {
                    isstop.ab = false;
                    netstream = client.GetStream();
                    sreader = new StreamReader(netstream);
                    swriter = new StreamWriter(netstream);
                    String hostname = Dns.GetHostName();
                    IPHostEntry hostnamedetail = Dns.GetHostByName(hostname);
                    IPAddress[] addresses = hostnamedetail.AddressList;
                    string localaddress = addresses[0].ToString();
                    // Login line: a leading slash, then user name, password, this machine's first
                    // local address and three zero fields, all separated by slashes.
                    swriter.WriteLine("/" + connitem.login.uname + "/" + connitem.login.pass + "/" + localaddress + "/0/0/0");
                    swriter.Flush();
                    // The server replies with the port for the second connection, or 0 when the
                    // name is already in use; in that case all command-channel objects are closed.
                    useport = Convert.ToInt32(sreader.ReadLine());
                    if (useport == 0)
                    {
                        MessageBox.Show("Username in use, choose a different one.");
                        swriter.Close();
                        sreader.Close();
                        netstream.Close();
                        client.Close();
                        return;
                    }

                    // Zeroed counters and an empty start time for the progress display; each
                    // transfer resets them before it moves data.
                    long ratetemp = 0, ratefinal = 0, totalread = 0, filelength = 0;
                    DateTime dtstart = new DateTime();
                    rates = new speedrates(ref ratetemp, ref ratefinal, ref totalread, ref filelength, ref dtstart);
                    isstop = new bbox(false);
                    abortsent = false;
                    isstartrecv = new bbox(false);
                    isstartsend = new bbox(false);

                    // The thread is started while isstartrecv is locked, and Monitor.Wait releases
                    // that lock. So the worker's Pulse can only run after this thread is waiting
                    // and cannot be lost.
                    recvThread = new Thread(this.fileClientRecv);
                    lock (isstartrecv)
                    {
                        recvThread.Start();
                        Monitor.Wait(isstartrecv);
                    }
                    // fileClientRecv raises isstop when the receive connection fails, so the
                    // session is abandoned here before any send thread exists.
                    if (isstop.ab)
                    {
                        client.Close();
                        return;
                    }
                    // Same start-and-wait handshake as the receive thread, so commands are queued
                    // only once fileClientSend is draining msgs.
                    sendThread = new Thread(this.fileClientSend);
                    lock (isstartsend)
                    {
                        sendThread.Start();
                        Monitor.Wait(isstartsend);
                    }
                    // Resets the shared remote path to "/" and queues the root listing command.
                    // addmsg blocks until the send thread has sent it and read its acknowledgment.
                    curpath.Remove(0, curpath.Length);
                    curpath.Append("/");
                    addmsg(((int)FileCommands.showdir).ToString() + "//");
                    reloadLocalList();
                    ((FileBrowser)parentwnd.selfcsubfolder.panel1).swriter = swriter;
                    (parentwnd.Resources["ccselconnstatus"] as BoxBool).Bool1 = true;
                    // Marked connected only after both workers run and the first listing has been
                    // requested.
                    isconnected.Bool1 = true;
                    parentwnd.fileselstreamwriter = swriter;
                }
            }
            catch (SocketException e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
            catch (IOException e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
        }

        /// <summary>
        /// The teardown joins worker threads, so it runs on its own thread and the caller is not
        /// blocked.
        /// </summary>
        public override void disconnect()
        {
            Thread athread = new Thread(this.disconnecter);
            athread.Start();
        }


        /// <summary>
        /// Order matters. "end2" tells the server the client is leaving, isstop stops both loops,
        /// the stop flags end any running transfer, and the pulse wakes a send thread waiting on an
        /// empty queue. Only after both threads have joined are the streams closed, receive channel
        /// first, so no worker is mid-read on a closed stream.
        /// </summary>
        public void disconnecter()
        {
            swriter.WriteLine("end2");
            swriter.Flush();
            isstop.ab = true;
            // Only when a queue transfer is running are both stop requests raised, so the download
            // or upload loop notices them.
            if (isxfer.Bool1)
            {
                sendstopdl = true;
                sendstopul = true;
            }

            // fileClientSend may be parked in Monitor.Wait on an empty queue; without this pulse
            // the Join below could wait for a new command.
            lock (msgs[clientnum]) { Monitor.Pulse(msgs[clientnum]); }
            recvThread.Join();
            sendThread.Join();
            sreaderRecv.Close();
            swriterRecv.Close();
            netstreamRecv.Close();
            sockRecv.Close();
            clientRecv.Close();
            swriter.Close();
            sreader.Close();
            netstream.Close();
            client.Close();
            (parentwnd.Resources["ccselconnstatus"] as BoxBool).Bool1 = false;
            isconnected.Bool1 = false;
            clearlocalfile();
            clearremotefile();
        }


        /// <summary>
        /// Sends queued commands one at a time. Under the queue lock it waits while the queue is
        /// empty, writes the head, reads one acknowledgment on sreader, then removes the head and
        /// pulses to release the addmsg caller. While isxfer is set it waits on that monitor
        /// instead.
        /// </summary>
        public void fileClientSend()
        {
            // Tells ConnectThread, which waits on this monitor, that the send loop has started.
            lock (isstartsend)
            {
                Monitor.Pulse(isstartsend);
            }
            while (!isstop.ab)
            {
                lock (msgs[clientnum])
                {
                    // Wakes on addmsg's pulse, on disconnecter's pulse or on the PulseAll sent
                    // when the server says "end".
                    if (msgs[clientnum].Count == 0)
                        Monitor.Wait(msgs[clientnum]);
                    if (!isxfer.bool1)
                    {
                        // Checked after waking, so a wake-up caused by disconnect does not send
                        // anything.
                        if (isstop.ab)
                            break;

                        if (msgs[clientnum].Count > 0)
                        {
                            // The head is removed only after the server's acknowledgment line is
                            // read, so each command is sent and confirmed before the next one goes
                            // out.
                            swriter.WriteLine(msgs[clientnum][0]);
                            swriter.Flush();
                            sreader.ReadLine();
                            msgs[clientnum].RemoveAt(0);
                            // Releases the addmsg caller, which is waiting on the same monitor for
                            // its command to go out.
                            Monitor.Pulse(msgs[clientnum]);
                        }
                    }
                    else
                    {
                        // The queue lock is still held here, so addmsg callers on other threads
                        // block until the transfer ends and fileClientRecv pulses isxfer.
                        lock (isxfer)
                        {
                            if (isxfer.bool1)
                                Monitor.Wait(isxfer);
                        }
                    }
                }
            }
            isconnected.Bool1 = false;
        }


        /// <summary>
        /// Opens the receive connection, signals ConnectThread, then loops. Outside transfers it
        /// polls for control words and listings; when a transfer is announced it processes
        /// browser.queuelist until that queue is empty or a stop occurs.
        /// </summary>
        public void fileClientRecv()
        {
            try
            {
                clientRecv = new TcpClient();
                ipaddy = Dns.GetHostAddresses(connitem.address);
                // Same host as the command channel, but the port is the one the server returned at
                // login.
                ipep = new IPEndPoint(ipaddy[0], useport);
                clientRecv.Connect(ipep);
                sockRecv = clientRecv.Client;
                netstreamRecv = clientRecv.GetStream();
                sreaderRecv = new StreamReader(netstreamRecv);
                swriterRecv = new StreamWriter(netstreamRecv);
                // The first line on the new channel is read and discarded.
                sreaderRecv.ReadLine();
            }
            catch (SocketException e)
            {
                // Raised before the pulse below, so ConnectThread sees the failure as soon as it
                // wakes. The loop then never runs on sockets that were not set up.
                isstop.ab = true;
                MessageBox.Show("Error: " + e.Message);
            }
            catch (IOException e)
            {
                isstop.ab = true;
                MessageBox.Show("Error: " + e.Message);
            }
            lock (isstartrecv)
            {
                Monitor.Pulse(isstartrecv);
            }


            while (!isstop.ab)
            {
                if (!isxfer.bool1)
                {
                    // A one-microsecond poll keeps the loop from blocking in ReadLine while no
                    // data is waiting, so changes to isstop and isxfer are seen.
                    if (sockRecv.Poll(1, SelectMode.SelectRead))
                    {
                        try
                        {
                            msg = sreaderRecv.ReadLine();
                        }
                        catch (IOException e)
                        {
                            MessageBox.Show("Error: " + e.Message);
                            isstop.ab = true;
                            break;
                        }
                        // A null line means the server closed the receive stream, which ends the
                        // session.
                        if (msg == null)
                            isstop.ab = true;
                        if (msg != null && msg.Length > 0)
                        {
                            // "end" is the server closing the session: answer "end2", stop, and
                            // wake every thread waiting on the command queue, both the send loop
                            // and any addmsg callers.
                            if (msg == "end")
                            {
                                swriterRecv.WriteLine("end2");
                                swriterRecv.Flush();
                                isstop.ab = true;
                                lock (msgs[clientnum]) { Monitor.PulseAll(msgs[clientnum]); }
                            }
                            else if (msg == "end2")
                            {
                                isstop.ab = true;
                            }
                            else if (msg == ((int)FileCommands.beginxfer).ToString() + "/")
                            {
                                isxfer.Bool1 = true;
                                (parentwnd.Resources["fcseltransstatus"] as BoxBool).Bool1 = true;
                                swriterRecv.WriteLine("Informative3");
                                swriterRecv.Flush();
                            }
                            else if (msg != null && msg.Length > 0)
                            {
                                // Any other non-empty line is a numbered reply such as a listing
                                // or search results.
                                messageParser(msg, false);
                            }
                        }
                    }
                }
                else
                {
                    // stop ends the queue run after a download ends early (stream closed or a
                    // chunk coded 21). stopped does the same after an upload is stopped. In both
                    // cases the current item stays at the head of the queue.
                    bool stop = false;
                    bool stopped = false;
                    sendstopdl = false;
                    sendstopul = false;
                    isstopstats.ab = false;
                    // A new stats thread per queue run. It is stopped and joined once the queue
                    // loop ends.
                    statsthread = new Thread(speedMonitor);
                    statsthread.Start();
                    while (browser.queuelist.Count > 0 && !stop && !stopped)
                    {
                        // Index 0 is always the current item. Folder items insert their children
                        // right behind it, and each item is removed only when it completes.
                        if (browser.queuelist[0].isupload)
                        {
                            if (browser.queuelist[0].file.type == (int)FileType.Directory)
                            {
                                try
                                {
                                    // createdir command: the code, a slash, then the type digits
                                    // followed directly by dest, subdir, a slash and name. The
                                    // acknowledgment is read on the command channel.
                                    swriter.WriteLine(((int)FileCommands.createdir).ToString() + "/" + browser.queuelist[0].file.type.ToString() + browser.queuelist[0].dest + browser.queuelist[0].file.subdir + "/" + browser.queuelist[0].file.name);
                                    swriter.Flush();
                                    sreader.ReadLine();
                                }
                                catch (IOException)
                                {
                                    isstop.ab = true;
                                    break;
                                }
                                // The remote view follows the new folder so the files uploaded
                                // into it can be added there.
                                curpath.Remove(0, curpath.Length);
                                curpath.Append(browser.queuelist[0].dest + browser.queuelist[0].file.subdir + "/" + browser.queuelist[0].file.name);
                                remotepath = curpath.ToString();
                                clearremotefile();
                                string spath = browser.queuelist[0].file.path + "\\" + browser.queuelist[0].file.name;
                                System.IO.DirectoryInfo updir = new System.IO.DirectoryInfo(spath);
                                System.IO.DirectoryInfo[] subdirs = updir.GetDirectories("*.*");
                                // Children are inserted from position 1, right after this folder's
                                // own entry, subfolders first, then files. Popping the folder then
                                // leaves its contents at the front, so the tree is walked depth
                                // first. Example: [A, X] with A holding folder B and file f
                                // becomes [A, B, f, X], then [B, f, X].
                                int j = 1;
                                foreach (System.IO.DirectoryInfo di in subdirs)
                                {
                                    // A child's subdir is the parent's subdir plus "/" and the
                                    // parent's name, and its path is the local parent folder, so
                                    // files keep their place relative to dest.
                                    inserttoqueue(j, new queueitem(new fileinfo(di.Name, spath, 0, (int)FileType.Directory, browser.queuelist[0].file.subdir + "/" + browser.queuelist[0].file.name), browser.queuelist[0].dest, true));
                                    j++;
                                }
                                System.IO.FileInfo[] files = updir.GetFiles("*.*");
                                foreach (System.IO.FileInfo fi in files)
                                {
                                    inserttoqueue(j, new queueitem(new fileinfo(fi.Name, spath, fi.Length, (int)FileType.File, browser.queuelist[0].file.subdir + "/" + browser.queuelist[0].file.name), browser.queuelist[0].dest, true));
                                    j++;
                                }
                            }
                            else if (browser.queuelist[0].file.type == (int)FileType.File)
                            {
                                curpath.Remove(0, curpath.Length);
                                curpath.Append(browser.queuelist[0].dest + browser.queuelist[0].file.subdir);
                                remotepath = curpath.ToString();

                                // The remote folder is listed only when it differs from the last
                                // one listed. The listing comes back on the receive channel and
                                // the acknowledgment on the command channel, and "affirm7" is sent
                                // to the server on the receive channel.
                                if (prevpath != remotepath)
                                {
                                    clearremotefile();
                                    swriter.WriteLine(((int)FileCommands.showdir).ToString() + "/" + remotepath);
                                    swriter.Flush();
                                    msg = sreaderRecv.ReadLine();
                                    messageParser(msg, false);
                                    sreader.ReadLine();
                                    swriterRecv.WriteLine("affirm7");
                                    swriterRecv.Flush();
                                    prevpath = remotepath;
                                }
                                
                                System.IO.FileInfo upfile = new System.IO.FileInfo(browser.queuelist[0].file.path + "\\" + browser.queuelist[0].file.name);
                                fs = upfile.OpenRead();
                                
                                try
                                {
                                    // beginupload command: the remote target path followed by ":"
                                    // and the local file length in bytes.
                                    swriter.WriteLine(((int)FileCommands.beginupload).ToString() + "/" + browser.queuelist[0].file.type.ToString() + browser.queuelist[0].dest + browser.queuelist[0].file.subdir + "/" + browser.queuelist[0].file.name + ":" + fs.Length.ToString());
                                    swriter.Flush();
                                }
                                catch (IOException)
                                {
                                    fs.Close();
                                    isstop.ab = true;
                                    break;
                                }


                                string reply = sreaderRecv.ReadLine();
                                // The server's go-ahead arrives on the receive channel; "011"
                                // means accepted. Any other reply skips the data and the item
                                // stays queued for the next pass.
                                if (reply == "011")
                                {
                                    curpath.Remove(0, curpath.Length);
                                    curpath.Append(browser.queuelist[0].dest);
                                    if (browser.queuelist[0].file.subdir.Length > 0)
                                    {
                                        curpath.Append(browser.queuelist[0].file.subdir);
                                    }
                                    // Shows the file in the remote list before any of its bytes
                                    // are sent.
                                    addremotefile(new fileinfo(browser.queuelist[0].file));

                                    Int32 readbytes = 0;
                                    Int32 bufferlength = 60000;
                                    // Each chunk is an 8-byte header (2 code bytes, then up to 6
                                    // ASCII length digits, left-aligned, with unused bytes left as
                                    // zero) followed by the data. Example: a full 60000-byte read
                                    // with code "12" gives the bytes "1260000" followed by one
                                    // zero byte.
                                    Int32 readyhlength = 8;
                                    Int32 typelength = 2;
                                    Int32 numlength = 6;
                                    byte[] data = new byte[bufferlength];
                                    long remainingbytes = fs.Length;
                                    long totalbytesread = 0;
                                    strcode = "12";
                                    rates.dtstart = DateTime.Now;
                                    rates.filelength = remainingbytes;
                                    rates.ratetemp = 0;
                                    rates.totalread = 0;

                                    Socket tsock = client.Client;

                                    // Runs until the whole file has been read or a stop is seen.
                                    // After a stop, one more chunk is still sent, carrying code
                                    // "21", and the loop then exits.
                                    while (remainingbytes > totalbytesread && !stopped)
                                    {
                                        // A zero-wait poll checks the command channel for a "21"
                                        // stop from the server without blocking the send.
                                        if (tsock.Poll(0, SelectMode.SelectRead))
                                        {
                                            if (!stopped)
                                            {
                                                string auxmsg = sreader.ReadLine();
                                                if (auxmsg == "21")
                                                {
                                                    strcode = "21";
                                                    stopped = true;
                                                }
                                            }
                                            
                                        }
                                        if (sendstopul)
                                        {
                                            strcode = "21";
                                            stopped = true;
                                        }
                                        // Reads of 60000 bytes or fewer, so the length always fits
                                        // the 6 digit bytes. The final read is usually shorter
                                        // than the buffer.
                                        readbytes = fs.Read(data, 0, bufferlength);
                                        totalbytesread += readbytes;
                                        byte[] cpylen = new byte[numlength];
                                        byte[] cpycode = new byte[typelength];
                                        byte[] mergedbytes = new byte[readyhlength];
                                        Array.Copy(Encoding.ASCII.GetBytes(readbytes.ToString()), cpylen, readbytes.ToString().Length);
                                        Array.Copy(Encoding.ASCII.GetBytes(strcode), cpycode, strcode.Length);
                                        Array.Copy(cpycode, 0, mergedbytes, 0, typelength);
                                        Array.Copy(cpylen, 0, mergedbytes, 2, numlength);
                                        rates.ratetemp += readbytes;
                                        rates.totalread += readbytes;
                                        netstream.Write(mergedbytes, 0, readyhlength);
                                        netstream.Write(data, 0, readbytes);
                                    }
                                }
                                fs.Close();
                                // Reads the command channel's closing line for the upload before
                                // the next item.
                                sreader.ReadLine();
                            }
                            // An item that was stopped stays at the head, and the stop flag ends
                            // the outer loop, so the queue keeps it.
                            if (!stopped)
                            {
                                popfrontqueue();
                            }
                        }
                        else
                        {
                            if (browser.queuelist[0].file.type == (int)FileType.Directory)
                            {
                                // Remote folders use "/" and the local copy uses "\\". Items whose
                                // resolved path would leave dest are dropped from the queue
                                // without being created.
                                string localdir = browser.queuelist[0].dest + "\\" + browser.queuelist[0].file.subdir.Replace('/', '\\') + browser.queuelist[0].file.name;
                                if (!isunderfolder(browser.queuelist[0].dest, localdir))
                                {
                                    popfrontqueue();
                                    continue;
                                }
                                // Creates the folder under dest, then points dlpath and the local
                                // view at it.
                                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(browser.queuelist[0].dest + "\\" + browser.queuelist[0].file.subdir.Replace('/', '\\'));
                                di.CreateSubdirectory(browser.queuelist[0].file.name);
                                string usesubdir = "";
                                if (browser.queuelist[0].file.subdir.Length > 0)
                                {
                                    usesubdir = browser.queuelist[0].file.subdir;
                                }
                                dlpath.Remove(0, dlpath.Length);
                                dlpath.Append(browser.queuelist[0].dest + "\\" + browser.queuelist[0].file.subdir.Replace('/', '\\') + browser.queuelist[0].file.name);
                                clearlocalfile();
                                reloadLocalList();
                                remotepath = browser.queuelist[0].file.path + "/" + usesubdir + browser.queuelist[0].file.name;
                                prevpath = remotepath;
                                // Lists the remote folder with toqueue set. messageParser then
                                // pops this folder item and inserts its entries at the front of
                                // the queue, so the folder's contents are downloaded next.
                                swriter.WriteLine(((int)FileCommands.showdir).ToString() + "/" + browser.queuelist[0].file.path + "/" + usesubdir + browser.queuelist[0].file.name);
                                swriter.Flush();
                                clearremotefile();
                                msg = sreaderRecv.ReadLine();
                                messageParser(msg, true);
                                sreader.ReadLine();
                                swriterRecv.WriteLine("affirm9");
                                swriterRecv.Flush();
                                // Records the new local folder in the browser's local path
                                // combobox.
                                browser.insertToLocalCombobox(dlpath.ToString());
                            }
                            else
                            {
                                // subdir values built by messageParser end with "/". The trailing
                                // slash is cut here and a leading one added. Example: subdir
                                // "a/b/" becomes "/a/b".
                                string remotesubdir = "";
                                if (browser.queuelist[0].file.subdir.Length > 0)
                                {
                                    remotesubdir = "/" + browser.queuelist[0].file.subdir.Remove(browser.queuelist[0].file.subdir.Length - 1);
                                }
                                // As for uploads, the remote folder is listed again only when it
                                // changes. This acknowledgment is "affirm8".
                                if (prevpath != browser.queuelist[0].file.path + remotesubdir)
                                {
                                    clearremotefile();
                                    swriter.WriteLine(((int)FileCommands.showdir).ToString() + "/" + browser.queuelist[0].file.path + remotesubdir);
                                    swriter.Flush();
                                    msg = sreaderRecv.ReadLine();
                                    messageParser(msg, false);
                                    sreader.ReadLine();
                                    swriterRecv.WriteLine("affirm8");
                                    swriterRecv.Flush();
                                    reloadLocalList();
                                    remotepath = browser.queuelist[0].file.path + remotesubdir;
                                    prevpath = remotepath;
                                }
                                string userdestpath = "";
                                if (browser.queuelist[0].file.subdir.Length > 0)
                                {
                                    // The same subdir as a Windows path without its trailing
                                    // separator: "a/b/" becomes "\\a\\b".
                                    string winsubdir = browser.queuelist[0].file.subdir.Replace('/', '\\');
                                    userdestpath = "\\" + winsubdir.Remove(winsubdir.Length - 1);
                                }
                                // A target outside dest is dropped: the item is popped and one
                                // more line is read from the command channel before moving on.
                                if (!isunderfolder(browser.queuelist[0].dest, browser.queuelist[0].dest + userdestpath + "\\" + browser.queuelist[0].file.name))
                                {
                                    popfrontqueue();
                                    sreader.ReadLine();
                                    continue;
                                }
                                dlpath.Remove(0, dlpath.Length);
                                dlpath.Append(browser.queuelist[0].dest + userdestpath);
                                reloadLocalList();
                                string usedestpath = browser.queuelist[0].dest + userdestpath;
                                if (!Directory.Exists(usedestpath))
                                {
                                    Directory.CreateDirectory(usedestpath);
                                }
                                long startpos = 0;
                                string fpath = dlpath.ToString() + "\\" + browser.queuelist[0].file.name;
                                bool resuming = false;
                                // An existing local file is reopened at its end, and its length is
                                // sent as startpos so the server can continue from there.
                                if (File.Exists(fpath))
                                {
                                    fs = new FileStream(fpath, FileMode.Open);
                                    dlfile = new System.IO.FileInfo(fpath);
                                    startpos = dlfile.Length;
                                    fs.Position = dlfile.Length;
                                    resuming = true;
                                }
                                // recvfile command: code, start offset, remote path, subdir and
                                // name, all joined with "/". The reply and the total length come
                                // back on the command channel.
                                swriter.WriteLine(((int)FileCommands.recvfile).ToString() + "/" + startpos.ToString() + "/" + browser.queuelist[0].file.path + "/" + browser.queuelist[0].file.subdir + "/" + browser.queuelist[0].file.name);
                                swriter.Flush();
                                string reply = sreader.ReadLine();
                                if (reply == "011")
                                {
                                    if (!resuming)
                                    {
                                        fs = new FileStream(fpath, FileMode.OpenOrCreate);
                                        dlfile = new System.IO.FileInfo(fpath);
                                        reloadLocalList();
                                    }

                                    // The server's length is compared against downloaded, which
                                    // starts at startpos. So it is treated as the absolute end
                                    // offset of the file.
                                    long longdowntotal = Int64.Parse(sreader.ReadLine());
                                    rates.dtstart = DateTime.Now;
                                    rates.filelength = longdowntotal;
                                    rates.ratetemp = 0;
                                    rates.totalread = 0;
                                
                                    int recvbytes = 0;
                                    long downloaded = startpos;
                                    // Incremental frame parser. readyh means a header is expected
                                    // next, activelen counts header bytes kept from earlier reads,
                                    // len is the current payload length, and prevlen counts
                                    // payload bytes of the current chunk already written.
                                    bool flag = true;
                                    bool readyh = true;
                                    Int32 bufferlength = 60000;
                                    Int32 prevlen = 0;
                                    Int32 readyhlength = 8;
                                    Int32 lengthofnumlength = 6;
                                    Int32 lengthofcommand = 2;
                                    byte[] data = new byte[bufferlength];
                                    byte[] predata = new byte[readyhlength];
                                    byte[] typedata = new byte[lengthofcommand];
                                    byte[] lengthdata = new byte[lengthofnumlength];
                                    Int32 len = 0;
                                    Int32 activelen = 0;
                                    Int32 activecommand = 0;
                                    Int32 endlen = 0;
                                    Int32 partlen = 0;

                                    while (longdowntotal > downloaded && !stop)
                                    {
                                        // A local stop request goes to the server as "21" on the
                                        // receive channel. The loop keeps reading until a chunk
                                        // coded 21 arrives, the stream ends or the file completes.
                                        if (sendstopdl)
                                        {
                                            swriterRecv.WriteLine("21");
                                            swriterRecv.Flush();
                                            sendstopdl = false;
                                        }
                                        recvbytes = netstreamRecv.Read(data, 0, bufferlength);
                                        // Zero bytes read means the peer closed the receive
                                        // stream, so both the transfer and the session stop.
                                        if (recvbytes == 0)
                                        {
                                            stop = true;
                                            isstop.ab = true;
                                        }
                                        int iin = 0, iout = 0;
                                        while (iin < recvbytes && longdowntotal > downloaded && !stop)
                                        {
                                            if (readyh)
                                            {
                                                // A header can be split across reads. Example: with
                                                // 3 bytes buffered in predata, 5 more are taken from
                                                // this read before the code and length are decoded.
                                                if (iin + (readyhlength - activelen) <= recvbytes)
                                                {
                                                    iout = iin;
                                                    iin = iout + (readyhlength - activelen);
                                                    Array.Copy(data, iout, predata, activelen, iin - iout);
                                                    Array.Copy(predata, 0, typedata, 0, lengthofcommand);
                                                    Array.Copy(predata, lengthofcommand, lengthdata, 0, lengthofnumlength);
                                                    
                                                    len = Convert.ToInt32(Encoding.ASCII.GetString(lengthdata));
                                                    activelen = 0;
                                                    activecommand = Convert.ToInt32(Encoding.ASCII.GetString(typedata));
                                                    readyh = false;
                                                }
                                                else //not enough received yet for a full header
                                                {
                                                    iout = iin;
                                                    iin = recvbytes;
                                                    Array.Copy(data, iout, predata, activelen, iin - iout);
                                                    activelen += (iin - iout);
                                                }
                                            }
                                            else if ((len <= (recvbytes + prevlen - iin)))
                                            {
                                                iout = iin;
                                                iin = iin + len - prevlen;
                                                endlen = iin - iout;
                                                readyh = true;
                                                flag = true;
                                                prevlen = 0;
                                                fs.Write(data, iout, endlen);
                                                fs.Flush();
                                                downloaded += endlen;
                                                rates.ratetemp += endlen;
                                                rates.totalread += endlen;
                                                // Code 21 marks the server's last chunk after a
                                                // stop. The item stays at the head and the queue run
                                                // ends.
                                                if (activecommand == 21)
                                                {
                                                    stop = true;
                                                }
                                            }
                                            else
                                            {
                                                // The payload continues past this read, so the rest
                                                // of the buffer is written and prevlen grows by that
                                                // amount.
                                                iout = iin;
                                                if (flag)
                                                {
                                                    flag = false;
                                                }
                                                iin = recvbytes;
                                                partlen = iin - iout;
                                                fs.Write(data, iout, partlen);
                                                fs.Flush();
                                                downloaded += partlen;
                                                prevlen += partlen;
                                                rates.ratetemp += partlen;
                                                rates.totalread += partlen;
                                            }
                                        }
                                    }
                                    fs.Close();
                                }
                                else if (resuming)
                                {
                                    fs.Close();
                                }
                                if (!stop)
                                {
                                    popfrontqueue();
                                }
                                // Reads the command channel's closing line for this download.
                                sreader.ReadLine();

                            }
                        }
                        // Refreshes the local view after every item, whatever its outcome.
                        reloadLocalList();
                    }
                    (parentwnd.Resources["fcseltransstatus"] as BoxBool).Bool1 = false;
                    // Stops the stats thread and waits for it before isxfer is cleared, so no
                    // progress update comes after the transfer ends.
                    isstopstats.ab = true;
                    statsthread.Join();
                    // Clearing isxfer and pulsing under its lock releases fileClientSend, which
                    // waits on this monitor during the transfer.
                    lock (isxfer)
                    {
                        isxfer.Bool1 = false;
                        Monitor.Pulse(isxfer);
                    }
                    browser.insertToRemoteCombobox(curpath.ToString());
                }
            }
            // Wakes closeonstop, if it is waiting, as this worker exits.
            lock (locker) { Monitor.Pulse(locker); }
            isconnected.Bool1 = false;
        }






        /// <summary>
        /// Compares full paths with a trailing separator, ignoring case, so a target must lie
        /// inside basedir. Example: with base "C:\\dl", "C:\\dl\\x" passes, while "C:\\dl2\\x" and
        /// "C:\\dl\\..\\x" fail.
        /// </summary>
        private static bool isunderfolder(string basedir, string target)
        {
            string fullbase = Path.GetFullPath(basedir + "\\");
            string fulltarget = Path.GetFullPath(target);
            return fulltarget.StartsWith(fullbase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Queues a command and blocks until fileClientSend has sent it and had it acknowledged,
        /// because the send loop pulses this same monitor after removing the command. Nothing is
        /// queued once isstop is raised.
        /// </summary>
        public void addmsg(string inmsg)
        {
            lock (msgs[clientnum])
            {
                if (isstop.ab)
                    return;
                msgs[clientnum].Add(inmsg);
                Monitor.Pulse(msgs[clientnum]);
                Monitor.Wait(msgs[clientnum]);
            }
        }

        /// <summary>
        /// Writes directly on the command channel, bypassing the queue, and reads the
        /// acknowledgment on the calling thread.
        /// </summary>
        public void addmsg2(string inmsg)
        {
            swriter.WriteLine(inmsg);
            swriter.Flush();
            sreader.ReadLine();
        }




        delegate void findandremovegridsfileDelegate(ClientFileConn conn);
        /// <summary>
        /// From a worker thread, re-enters itself on the window's dispatcher and waits. On that
        /// thread it queues the removal of this connection's grids without waiting for it to
        /// finish.
        /// </summary>
        private void findandremovefilegrids(ClientFileConn conn)
        {
            if (!parentwnd.Dispatcher.CheckAccess())
            {
                parentwnd.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new findandremovegridsfileDelegate(findandremovefilegrids), conn);
                return;
            }
            parentwnd.Dispatcher.BeginInvoke(new Action(() => { parentwnd.findandremovegridsfile(ref conn); }));
        }






        /// <summary>
        /// About once a second, copies the bytes counted since the last tick into ratefinal,
        /// refreshes the status bar and resets the tick counter. ratefinal therefore holds bytes
        /// moved in roughly the last second.
        /// </summary>
        public void speedMonitor()
        {
            while (!isstopstats.ab)
            {
                Thread.Sleep(1000);
                rates.ratefinal = rates.ratetemp;
                statusbar_OnSecond();
                rates.ratetemp = 0;
            }
        }
        /// <summary>
        /// Turns rates into a percentage, a speed and a remaining time, then updates the browser;
        /// nothing is shown in a second with no bytes moved. Example: length 250000 with 50000 read
        /// gives divby 2500 and 20 percent. Below 100 bytes the scale is inverted, so length 50
        /// gives divby 2 and 25 bytes read gives 50 percent.
        /// </summary>
        public void statusbar_OnSecond()
        {
            long divby = 0, totalperc = 0;
            int perc1 = 0;
            if (rates.filelength >= 100)
            {
                divby = rates.filelength / 100;
                totalperc = rates.totalread / divby;
            }
            else if (rates.filelength > 0)
            {
                divby = 100 / rates.filelength;
                totalperc = rates.totalread * divby;
            }
            // Values above 100 leave the bar at 0 instead of showing them.
            if (totalperc <= 100)
            {
                perc1 = (int)totalperc;
            }
            double finalbytes;
            string rateunit;
            // Units are decimal. Example: 1500000 bytes in the last second prints as 1.50 MB/s.
            if (rates.ratefinal > 1000000)
            {
                rateunit = " MB/s";
                finalbytes = rates.ratefinal / 1000000.0;
            }
            else if (rates.ratefinal > 1000)
            {
                rateunit = " KB/s";
                finalbytes = rates.ratefinal / 1000.0;
            }
            else
            {
                rateunit = " Bytes/s";
                finalbytes = rates.ratefinal;
            }
            string ratetext = string.Format("{0:0.00} {1}", finalbytes, rateunit);
            if (rates.ratefinal > 0)
            {
                long daystotal, hourstotal, minutestotal, secondstotal, secsleft;
                // Whole seconds left at the last second's rate. Example: 9000000 bytes left at
                // 1000000 bytes a second gives 9.
                secsleft = (rates.filelength - rates.totalread) / rates.ratefinal;
                daystotal = 0;
                hourstotal = 0;
                minutestotal = 0;
                secondstotal = 0;
                // Split into days, hours, minutes and seconds. Example: 90061 seconds gives 1 day,
                // 1 hour, 1 minute and 1 second, shown as 01:01:01:01.
                if (secsleft > 86400)
                {
                    daystotal = secsleft / 24 / 60 / 60;
                    hourstotal = secsleft / 60 / 60 - (daystotal * 24);
                    minutestotal = secsleft / 60 - (hourstotal * 60) - (daystotal * 24 * 60);
                    secondstotal = secsleft - (minutestotal * 60) - (hourstotal * 60 * 60) - (daystotal * 24 * 60 * 60);
                }
                else if (secsleft > 3600)
                {
                    hourstotal = secsleft / 60 / 60;
                    minutestotal = secsleft / 60 - (hourstotal * 60);
                    secondstotal = secsleft - (minutestotal * 60) - (hourstotal * 60 * 60);
                }
                else if (secsleft > 60)
                {
                    minutestotal = secsleft / 60;
                    secondstotal = secsleft - (minutestotal * 60);
                }
                else
                {
                    secondstotal = secsleft;
                }

                string lefttext = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", daystotal, hourstotal, minutestotal, secondstotal);
                // Elapsed time is measured from dtstart, which each file transfer resets, so it is
                // per file rather than per queue.
                TimeSpan elapsed = DateTime.Now - rates.dtstart;
                string elapsedtext = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", (elapsed.Days), (elapsed.Hours), (elapsed.Minutes), (elapsed.Seconds));
                setprogress(perc1, ratetext, lefttext, elapsedtext);

            
            }
        }

        /// <summary>
        /// Each pulse on locker, sent by fileClientRecv as it exits, joins athread and closes the
        /// command channel unless isstop2 has been raised. The loop only ends once isstop2 is
        /// raised.
        /// </summary>
        public void closeonstop()
        {
            while (!isstop2.ab)
            {
                lock (locker)
                {
                    Monitor.Wait(locker);
                    if (!isstop2.ab)
                    {
                        athread.Join();
                        swriter.Close();
                        sreader.Close();
                        netstream.Close();
                        client.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Off the UI thread the add is only queued with BeginInvoke, so the caller does not wait
        /// for the entry to appear.
        /// </summary>
        private void addremotefile(fileinfo infile)
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new addremotefileDelegate(addremotefile), infile);
                return;
            }
            else
            {
                browser.filelist.Add(infile);
            }
        }
        private delegate void addlocalfileDelegate(fileinfo infile);
        private delegate void addremotefileDelegate(fileinfo infile);
        /// <summary>
        /// Off the UI thread it re-enters itself synchronously through Invoke. On the UI thread it
        /// adds the entry to locallist.
        /// </summary>
        private void addlocalfile(fileinfo infile)
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new addremotefileDelegate(addlocalfile), infile);
                return;
            }
            else
            {
                browser.Dispatcher.Invoke(new Action(() =>{ browser.locallist.Add(infile);}));
            }
        }
        private delegate void clearremotefileDelegate();
        /// <summary>
        /// Synchronous from worker threads. Because the clear has finished before the call returns,
        /// adds queued afterwards by addremotefile land in an empty list.
        /// </summary>
        private void clearremotefile()
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new clearremotefileDelegate(clearremotefile));
                return;
            }
            else
            {
                browser.Dispatcher.Invoke(new Action(() => { browser.filelist.Clear(); }));
            }
        }
        
        private delegate void clearlocalfileDelegate();
        private void clearlocalfile()
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new clearremotefileDelegate(clearlocalfile));
                return;
            }
            else
            {
                browser.Dispatcher.Invoke(new Action(() => { browser.locallist.Clear(); }));
            }
        }

        public delegate void popfrontqueueDelegate();
        /// <summary>
        /// Synchronous, so the transfer loop sees the shortened queue as soon as this returns. The
        /// loop relies on that when it reads queuelist[0] again.
        /// </summary>
        public void popfrontqueue()
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new popfrontqueueDelegate(popfrontqueue));
                return;
            }
            else
            {
                browser.Dispatcher.Invoke(new Action(() => { browser.queuelist.RemoveAt(0); }));
            }
        }

        public delegate void inserttoqueueDelegate(int idx, queueitem item);
        /// <summary>
        /// Synchronous for the same reason: children inserted here must be in the queue before the
        /// current item is popped.
        /// </summary>
        public void inserttoqueue(int idx, queueitem item)
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new inserttoqueueDelegate(inserttoqueue), idx, item);
                return;
            }

            else
            {
                browser.Dispatcher.Invoke(new Action(() => { browser.queuelist.Insert(idx, item); }));
            }

        }

        private delegate void setprogressDelegate(int completed, string rateout, string remainingtime, string elapsedtime);
        /// <summary>
        /// Passes the formatted percentage, speed, remaining time and elapsed time to the browser's
        /// rate display on its dispatcher.
        /// </summary>
        private void setprogress(int completed, string rateout, string remainingtime, string elapsedtime)
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new setprogressDelegate(setprogress), completed, rateout, remainingtime, elapsedtime);
                return;
            }
            browser.Dispatcher.Invoke(new Action(() => { browser.rates.settimes(completed, rateout, remainingtime, elapsedtime); }));
        }
        private delegate void addsearchresultsDelegate(fileinfo finfo1);
        /// <summary>
        /// Adds one search hit to the search window's results on that window's dispatcher, waiting
        /// for it to finish.
        /// </summary>
        private void addsearchresults(fileinfo finfo1)
        {
            if (!searchwnd.Dispatcher.CheckAccess())
            {
                searchwnd.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new addsearchresultsDelegate(addsearchresults), finfo1);
                return;
            }
            searchwnd.Dispatcher.Invoke(new Action(() => { searchwnd.searchresults.Add(new fileinfo(finfo1)); }));
        }
        private delegate void clearsearchresultsDelegate();
        private void clearsearchresults()
        {
            if (!searchwnd.Dispatcher.CheckAccess())
            {
                searchwnd.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new clearsearchresultsDelegate(clearsearchresults));
                return;
            }
            searchwnd.Dispatcher.Invoke(new Action(() => { searchwnd.searchresults.Clear(); }));
        }

        /// <summary>
        /// Asks the browser to reload its list views on the UI thread and waits until that has run.
        /// </summary>
        private void reloadLocalList()
        {
            if (!browser.Dispatcher.CheckAccess())
            {
                browser.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new reloadLocalListDelegate(reloadLocalList));
                return;
            }
            browser.Dispatcher.Invoke(new Action(() => { browser.reloadListViews3(); }));
        }
        private delegate void reloadLocalListDelegate();

        private delegate void SetXferButtonsCallback(bool first, bool second);

        /// <summary>
        /// Handles one numbered reply of the form code, "/", payload. It fills the remote list or
        /// the search results, and with toqueue set it also expands the queue's head folder into
        /// its entries. It always answers "Informative1" on the receive channel, whatever the code.
        /// </summary>
        public void messageParser(string msg1, bool toqueue)
        {
            int slash = msg1.IndexOf('/', 0);
            int code = Int32.Parse(msg1.Substring(0, slash));
            string rem = "";
            if (slash >= 1)
            {
                rem = msg1.Substring(slash + 1);
            }
            string usesubdir = "";
            string destdir = "";
            // With toqueue, the head item is the remote folder being downloaded. Its entries get
            // subdir = old subdir + name + "/", it is popped, and its entries are inserted from
            // index 0 so they come next.
            if (toqueue)
            {
                if (browser.queuelist[0].file.subdir.Length > 0)
                {
                    usesubdir = browser.queuelist[0].file.subdir;
                }
                destdir = browser.queuelist[0].dest;
                curpath.Remove(0, curpath.Length);
                curpath.Append(browser.queuelist[0].file.path);
                remotepath = curpath.ToString() + "/" + usesubdir + browser.queuelist[0].file.name;
                usesubdir = usesubdir + browser.queuelist[0].file.name + '/';
                popfrontqueue();
            }
            int i = 0;
            int j = 0;
            string name, size, type;
            switch (code)
            {
                // The payload is a run of entries, each being "/" followed by a one-character
                // designator and a name. Designators "1" and "2" mark folders; any other
                // designator is a file, whose name is followed by "/" and a size. Example:
                // "/1docs/0a.txt/120" yields folder docs and file a.txt of 120 bytes.
                case (int)FileCommands.showdir:
                    i = 0;
                    j = 0;
                    // A blank drive-level entry is placed first in the remote list.
                    addremotefile(new fileinfo("", "", 0, (int)filetype.drivemaster, ""));
                    int k = 0;
                    for (i = 0; i < rem.Length; )
                    {
                        string desig = rem.Substring(i + 1, 1);
                        j = rem.IndexOf('/', i + 1);
                        if (desig == "1" || desig == "2")
                        {
                            string tempname = "";
                            j = rem.IndexOf('/', i + 1);
                            // Without another "/" this folder is the last entry, so its name runs
                            // to the end and the loop stops.
                            if (j != -1)
                            {
                                tempname = rem.Substring(i + 2, j - i - 2);
                                if (toqueue)
                                {
                                    addremotefile(new fileinfo(tempname, curpath.ToString(), 0, (int)FileType.Directory, usesubdir));
                                    inserttoqueue(k, new queueitem(new fileinfo(tempname, curpath.ToString(), 0, (int)FileType.Directory, usesubdir), destdir, false));
                                    k++;
                                }
                                else
                                {
                                    addremotefile(new fileinfo(tempname, curpath.ToString(), 0, (int)FileType.Directory, ""));
                                }
                                i = j;
                            }
                            else
                            {
                                tempname = rem.Substring(i + 2, rem.Length - i - 2);
                                if (toqueue)
                                {
                                    addremotefile(new fileinfo(tempname, curpath.ToString(), 0, (int)FileType.Directory, usesubdir));
                                    inserttoqueue(k, new queueitem(new fileinfo(tempname, curpath.ToString(), 0, (int)FileType.Directory, usesubdir), destdir, false));
                                    k++;
                                }
                                else
                                {
                                    addremotefile(new fileinfo(tempname, curpath.ToString(), 0, (int)FileType.Directory, ""));
                                }
                                break;
                            }

                        }
                        else
                        {
                            j = rem.IndexOf('/', i + 1);
                            name = rem.Substring(i + 2, j - i - 2);
                            i = j;
                            j = rem.IndexOf('/', i + 1);
                            string tempsize = "";
                            // Without another "/" the size runs to the end of the payload and the
                            // loop stops.
                            if (j != -1)
                            {
                                tempsize = rem.Substring(i + 1, j - i - 1);
                                if (toqueue)
                                {
                                    addremotefile(new fileinfo(name, curpath.ToString(), Convert.ToInt64(tempsize), (int)FileType.File, usesubdir));
                                    inserttoqueue(k, new queueitem(new fileinfo(name, curpath.ToString(), Convert.ToInt64(tempsize), (int)FileType.File, usesubdir), destdir, false));
                                    k++;
                                }
                                else
                                {
                                    addremotefile(new fileinfo(name, curpath.ToString(), Convert.ToInt64(tempsize), (int)FileType.File, ""));
                                }
                                i = j;
                            }
                            else
                            {
                                tempsize = rem.Substring(i + 1, rem.Length - i - 1);
                                if (toqueue)
                                {
                                    addremotefile(new fileinfo(name, curpath.ToString(), Convert.ToInt64(tempsize), (int)FileType.File, usesubdir));
                                    inserttoqueue(k, new queueitem(new fileinfo(name, curpath.ToString(), Convert.ToInt64(tempsize), (int)FileType.File, usesubdir), destdir, false));
                                    k++;
                                }
                                else
                                {
                                    addremotefile(new fileinfo(name, curpath.ToString(), Convert.ToInt64(tempsize), (int)FileType.File, ""));
                                }
                                break;
                            }
                        }
                    }
                    break;
                // Results are separated by "\\". Each result has a one-character lead, a type
                // digit, then path, "/", name, "/", size, and the last two "/" before a separator
                // split it from the right. Example: "\\1/pub/a.txt/120" gives type 1, path "/pub",
                // name "a.txt" and size 120.
                case (int)FileCommands.searchdir:
                    clearsearchresults();
                    for (i = 0; i < rem.Length; )
                    {
                        j = rem.IndexOf('\\', i + 1);
                        if (j < 0)
                        {
                            j = rem.Length;
                        }
                        int sizeslash = rem.LastIndexOf('/', j - 1);
                        int nameslash = rem.LastIndexOf('/', sizeslash - 1);
                        size = rem.Substring(sizeslash + 1, j - sizeslash - 1);
                        name = rem.Substring(nameslash + 1, sizeslash - nameslash - 1);
                        string path = rem.Substring(i + 2, nameslash - i - 2);
                        type = rem.Substring(i + 1, 1);
                        addsearchresults(new fileinfo(name, path, long.Parse(size), int.Parse(type), ""));
                        i = j;
                    }
                    break;

                // An update confirmation only adds the blank drive-level entry to the remote list.
                case (int)FileCommands.confirmupdate:
                    addremotefile(new fileinfo("", "", 0, (int)filetype.drivemaster, ""));
                    break;
                case (int)FileCommands.createdir:
                    break;
            }
            // The server gets this answer on the receive channel for every reply, including codes
            // the switch ignores.
            swriterRecv.WriteLine("Informative1");
            swriterRecv.Flush();
        }

    }
}
