/*
 * Sets up and runs one file-server connection. The constructor builds the General, Activity, User
 * Rights and Bans panels, files them under a subfolder named after the connection in the main
 * window's tree, and adds them to its canvas. connect checks the port and user settings, creates
 * fresh collections and passes them by ref to a SrvrBase, whose Beta method then runs on its own
 * thread. disconnect hands shutdown to a background thread. That thread flags each file-mode user
 * to stop and waits on each one, then signals the server through stopList and joins its thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;

namespace LilyPad {
    public class SrvrFileConn : BaseUserConn {
        // main socket (server)
        public TcpClient client;
        public Socket sock;
        public NetworkStream netstream;
        public StreamWriter swriter;
        public StreamReader sreader;

        // incoming correspondence socket (client)
        public TcpClient clientRecv;
        public Socket sockRecv;
        public NetworkStream netstreamRecv;
        public StreamWriter swriterRecv;
        public StreamReader sreaderRecv;

        // addressing
        public IPAddress[] ipaddy;
        public IPEndPoint ipep;

        public Thread recvThread, sendThread;

        public conninfo conninfo1;

        public Window1 parentwnd;
        FileServerActivityWindow sactwnd1;

        // server
        public SrvrBase aServer;
        public bbox isstop3;
        /// <summary>
        /// disconnecter1 sets isstop3.ab and then pulses stopList, so a thread waiting on stopList
        /// wakes and finds the flag already set.
        /// </summary>
        public List<ibox> stopList;

        //outgoing message queue
        // message type, port, queue
        Dictionary<int, Dictionary<int, List<string>>> msgs;
        Dictionary<int, Dictionary<int, commObjects>> channels;

        // rooms collection
        public roomcollection rooms;

        // numbers of the linked relay servers
        public List<int> actRelays;
        public List<relayconninfo> relayconns;

        // this server's number in the relay ring
        public ibox localnum = new ibox(1);

        public List<Mutex> usermutexes = new List<Mutex>();
        /// <summary>
        /// Mutex(true) makes the thread that constructs this object the first owner of gm2; it goes
        /// to SrvrBase by ref along with usermutexes.
        /// </summary>
        public Mutex gm2 = new Mutex(true);

        bool isxfer;
        bool sendstopdl, sendstopul;

        public Thread aThread;
        public Thread discthread;

        public SrvrFileConn(ref conninfo conninfo1, Window1 parentwnd) {

            // channels is created once here rather than in connect, so it is kept across
            // reconnects and handed to each new SrvrBase.
            channels = new Dictionary<int, Dictionary<int, commObjects>>();
            
            this.conninfo1 = conninfo1;
            this.parentwnd = parentwnd;

            isconnected = new BoxBool(false);

            // fileserver general settings
            ServerFileGeneral fileserver1 = new ServerFileGeneral(parentwnd, ref conninfo1, ref parentwnd.Canvas1);

            // fileserver activity
            sactwnd1 = new FileServerActivityWindow(ref conninfo1, ref parentwnd.Canvas1, this);

            // Ban Settings
            ServerBansWindow serverbanswindow1 = new ServerBansWindow(ref conninfo1, ref parentwnd.Canvas1);

            // user rights 
            UserRightsWindow usrrights1 = new UserRightsWindow(ref conninfo1, ref parentwnd.Canvas1);

            // add UI
            items subitems1 = new items();
            // Every item is made with haspanel true, so subfolder.removegrids can later find these
            // panels and take them off the canvas.
            subitems1.Add(new item(3, 6, new StringObject("General"), fileserver1, new subitems(), true));
            subitems1.Add(new item(3, 16, new StringObject("Activity"), sactwnd1, new subitems(), true));
            subitems1.Add(new item(3, 17, new StringObject("User Rights"), usrrights1, new subitems(), true));
            subitems1.Add(new item(3, 18, new StringObject("Bans"), serverbanswindow1, new subitems(), true));

            // The subfolder gets this object as its conndomain, so the tree node leads back to
            // this connection.
            subfolder fsub = new subfolder(3, 14, conninfo1.name, null, subitems1, false, this);
            parentwnd.AddItem(fsub, 3);
     
            parentwnd.Canvas1.Children.Add(fileserver1);
            parentwnd.Canvas1.Children.Add(sactwnd1);
            parentwnd.Canvas1.Children.Add(serverbanswindow1);
            parentwnd.Canvas1.Children.Add(usrrights1);
        }

        public override bool connect() {
            // Example: initport 5000, begport 6000, endport 6100 and maxusers 10 passes. begport
            // equal to endport fails because the range check is strict, and so do maxusers 0 or
            // any port above 65535. On failure nothing is created and a message box reports it.
            if ((conninfo1.initport > 0 && conninfo1.initport <= 65535) &&
                (conninfo1.begport > 0 && conninfo1.begport <= 65535) && 
                (conninfo1.endport > 0 && conninfo1.endport <= 65535) &&
                (conninfo1.begport < conninfo1.endport) &&
                conninfo1.maxusers > 0)
            {
                // The collections below are recreated on each successful connect, so a reconnect
                // starts with an empty stop list, rooms, relays and messages, and localnum starts
                // at 0.
                isconnected.Bool1 = true;

                stopList = new List<ibox>();
                isstop3 = new bbox(false);

                // create list of linked relay numbers
                actRelays = new List<int>();

                // create list of relay links
                relayconns = new List<relayconninfo>();

                // rooms
                rooms = new roomcollection();

                // message content
                msgs = new Dictionary<int, Dictionary<int, List<string>>>();

                // this server's ring number
                localnum = new ibox(0);

                // statistics
                SrvrUserStats1 sstats1 = new SrvrUserStats1();
                sstats1.parentwnd = this.parentwnd;
                sstats1.dispatcherUIThread = parentwnd.Dispatcher;
                // The stats object goes into the activity window's resources under this key and
                // carries the main window's Dispatcher for work on the UI thread.
                sactwnd1.Resources["SrvrUserStats13"] = sstats1;

                msgs = new Dictionary<int, Dictionary<int, List<string>>>();

                object startlocker1 = new object();
                
                // Start Server
                ServerRelayWindow relaywnd1 = new ServerRelayWindow();
                
                aServer = new SrvrBase(conninfo1.name, 
                    null,                        // gsrvrid
                    ref sstats1,                 // SrvrUserStats
                    ref rooms,                 
                    ref conninfo1.banslist, 
                    conninfo1.initport, 
                    conninfo1.begport, 
                    conninfo1.endport, 
                    conninfo1.maxusers, 
                    LilyPad.smode.file,          // servertype
                    ref isstop3, 
                    ref stopList, 
                    ref conninfo1.fur,      // verify
                    ref msgs, 
                    ref actRelays,              // linked relay numbers
                    ref relayconns,   // relay links
                    ref localnum,                // ring number
                    ref relaywnd1, 
                    new ringsites(),
                    ref channels, 
                    ref startlocker1,
                    this.parentwnd,
                    ref usermutexes,
                    ref gm2);

                ThreadStart aStart1 = new ThreadStart(aServer.Beta);
                aThread = new Thread(aStart1);
                aThread.Start();

                // Spins until the new thread reports IsAlive, so connect returns only after Beta's
                // thread has started.
                do { } while (!(aThread.IsAlive));

                return true;
            } else {
                MessageBox.Show("Settings problem, try again.");
                return false;
            }
        }

        /// <summary>
        /// Shutdown runs on its own thread, so the Monitor.Wait and Join in disconnecter1 block
        /// that thread and not the caller.
        /// </summary>
        public override void disconnect() {
            
            // cleanup, disconnect
            discthread = new Thread(disconnecter1);
            discthread.Start();
        }

        public void disconnecter1() {

            // wrap up client
            int ix1 = 0;
            SrvrObj aSrvrObj1;

            // ix1 advances only past users that are not in file mode. For a file-mode user the
            // index stays put, so after waking the same position is checked again. The loop moves
            // on only once that entry changes or the list shrinks.
            while (aServer.srvrObjects.Count > ix1) {
                aSrvrObj1 = aServer.srvrObjects[ix1];
                if (aSrvrObj1.aUser.serverMode == smode.file) {
                    lock (aServer.srvrObjects) {
                        aServer.srvrObjects[ix1].aUser.isstop3.ab = true;
                        aServer.srvrObjects[ix1].aUser.sendstopul = true;
                        aServer.srvrObjects[ix1].aUser.isstopdl2 = true;
                        aServer.srvrObjects[ix1].aUser.isstopdl = true;
                        // Wait releases the lock on srvrObjects and blocks until another thread
                        // pulses it, after all four stop flags are set for this user.
                        Monitor.Wait(aServer.srvrObjects);
                    }
                } else {
                    ix1++;
                }
            }

            isconnected.Bool1 = false;
            // return pulse to the server that dispatched this thread
            lock (stopList) {
                isstop3.ab = true;
                Monitor.Pulse(stopList);
            }
            aThread.Join();
        }

    }
}
