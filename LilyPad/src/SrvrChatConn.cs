/*
 * Manages one chat server entry in the main window. The constructor loads the server's saved rooms
 * and registers its general, activity, relay, rights and bans panels under one subfolder. connect
 * checks the port settings and runs SrvrBase.Beta on its own thread. The message, channel, lock,
 * stop and relay objects are passed by reference to SrvrBase and the relay panel, so all of them
 * share the same instances. disconnect depends on a prior successful connect, because it uses the
 * server, stop list and thread that connect creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Xml.Serialization;

namespace LilyPad
{
    public class SrvrChatConn : BaseUserConn
    {
        public conninfo conninfo1;
        public SrvrUserStats1 SrvrUserStats12;
        public Window1 parentwnd;
        /// <summary>
        /// Stop flag for the server loop; disconnecter1 sets it while holding the stopList lock.
        /// </summary>
        public bbox isstop3;
        /// <summary>
        /// disconnecter1 pulses this list as a monitor to wake the server loop so it sees the stop
        /// flag.
        /// </summary>
        public List<ibox> stopList;
        public List<int> actRelays;
        public List<relayconninfo> relayconns;

        public ringsites ringsites1;
        /// <summary>
        /// Shared with the relay panel and the server, together with channels, through the same
        /// locker9 object.
        /// </summary>
        public Dictionary<int,Dictionary<int, List<string>>> msgs;
        public Dictionary<int, Dictionary<int, commObjects>> channels;
        public ibox localnum = new ibox(1);
        public List<Mutex> usermutexes = new List<Mutex>();
        /// <summary>
        /// Created with initiallyOwned true, so the thread that constructs this connection owns the
        /// mutex from the start.
        /// </summary>
        public Mutex gm2 = new Mutex(true);

        public SrvrBase aServer;
        public roomcollection rooms;
        private delegate void AddItemCallback(SrvrUserStats item);
        ChatServerActivityWindow sactwnd1;
        public Thread aThread;
        public SrvrUserStats1 userStats;
        public ServerRelayWindow csrelaywnd1;
        public bool relaystarted;
        public object locker9;
        public Thread discthread;

        public SrvrChatConn(ref conninfo conninfo1, Window1 parentwnd, bool isnew)
        {
            locker9 = new object();
            msgs = new Dictionary<int, Dictionary<int, List<string>>>();
            channels = new Dictionary<int, Dictionary<int, commObjects>>();
            relaystarted = false;
           
            isconnected = new BoxBool(false);

            this.conninfo1 = conninfo1;
            // Only a new connection gets the default everyone rights entry; otherwise the passed
            // rights list is left unchanged.
            if (isnew)
            {
                userRights ur = new userRights("everyone", "", 0);
                ur.sid = 7;
                conninfo1.fur.Add(ur);
            }
            // An empty collection is created first, so rooms stays usable when deserialize finds
            // no file or fails.
            rooms = new roomcollection();
            deserialize();
            this.parentwnd = parentwnd;
            ServerGeneralWindow servergeneralwnd = new ServerGeneralWindow(parentwnd, ref conninfo1, ref parentwnd.Canvas1);
            sactwnd1 = new ChatServerActivityWindow(ref conninfo1, ref parentwnd.Canvas1, this);
         
            ServerBansWindow bans = new ServerBansWindow(ref conninfo1, ref parentwnd.Canvas1);
            csrelaywnd1 = new ServerRelayWindow(ref parentwnd.Canvas1, ref conninfo1, this, ref msgs, ref channels, ref locker9);
            
            RelayRightsWindow rur = new RelayRightsWindow(ref conninfo1, ref parentwnd.Canvas1);
            items its = new items();
            item genitem = new item(2, 6, new StringObject("General"), servergeneralwnd, new subitems(), true);
            its.Add(genitem);
            item actitem = new item(2, 7, new StringObject("Activity"), sactwnd1, new subitems(), true);
            its.Add(actitem);
            item ritem = new item(2, 9, new StringObject("Relays"), csrelaywnd1, new subitems(), true);
            its.Add(ritem);
            item rightsitem = new item(2, 10, new StringObject("User Rights"), rur, new subitems(), true);
            its.Add(rightsitem);

            item banitem = new item(2, 8, new StringObject("Bans"), bans, new subitems(), true);
            its.Add(banitem);
            // The subfolder takes the finished item list, so each item's subf1 back reference can
            // only be set after it exists.
            subfolder csub = new subfolder(2, 5, conninfo1.Name, null, its, false, this);
            genitem.subf1 = csub; actitem.subf1 = csub; banitem.subf1 = csub; ritem.subf1 = csub; rightsitem.subf1 = csub;
            parentwnd.AddItem(csub, 2);
            parentwnd.Canvas1.Children.Add(servergeneralwnd);
            parentwnd.Canvas1.Children.Add(sactwnd1);
            parentwnd.Canvas1.Children.Add(bans);
            parentwnd.Canvas1.Children.Add(csrelaywnd1);
            parentwnd.Canvas1.Children.Add(rur);
        }

        public void deserialize()
        {
            try
            {
                // For a server named Main, the path resolves to the Personal folder plus \Lilypad
                // Chat\roomsMain.xml.
                using (TextReader tr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Lilypad Chat\\rooms" + conninfo1.name + ".xml"))
                {
                    XmlSerializer sr = new XmlSerializer(typeof(roomcollection));
                    rooms = (roomcollection)sr.Deserialize(tr);
                }
            }
            catch (Exception)
            {
            }
        }

        public override bool connect()
        {

            // All ports must be 1 to 65535, and begport must be strictly below endport. For
            // example, begport 5000 with endport 5000 fails, and so does maxusers 0.
            if ((conninfo1.initport > 0 && conninfo1.initport <= 65535) &
                (conninfo1.begport > 0 && conninfo1.begport <= 65535) &
                (conninfo1.endport > 0 && conninfo1.endport <= 65535) &
                (conninfo1.begport < conninfo1.endport) & (conninfo1.maxusers > 0)
                )
            {
                rooms.parentwnd = parentwnd;
                rooms.srvchatconn = this;
                isconnected.Bool1 = true;
                // Fresh stop flags, relay lists and statistics are made on every connect, so a
                // reconnect starts without state from the previous run.
                isstop3 = new bbox(false);
                stopList = new List<ibox>();
                actRelays = new List<int>();
                actRelays.Add(1);
                relayconns = new List<relayconninfo>();
                userStats = new SrvrUserStats1();
                userStats.parentwnd = parentwnd;
                userStats.dispatcherUIThread = parentwnd.Dispatcher;
                // The activity panel gets this connection's statistics object through its
                // resources.
                sactwnd1.Resources["SrvrUserStats12"] = userStats;
                fileuserrights furs = conninfo1.Fur;
                aServer = new SrvrBase(conninfo1.name, conninfo1.welcomemsg, ref userStats, ref rooms, ref conninfo1.banslist, conninfo1.initport, conninfo1.begport, conninfo1.endport, conninfo1.maxusers, smode.chat, ref isstop3, ref stopList, ref furs, ref msgs, ref actRelays, ref relayconns, ref localnum, ref csrelaywnd1, (ringsites)csrelaywnd1.Resources["ringsites"], ref channels, ref locker9, parentwnd, ref usermutexes, ref gm2);
                ThreadStart tstart = new ThreadStart(aServer.Beta);

                aThread = new Thread(tstart);

                // connect returns as soon as the thread starts; the server keeps running on
                // aThread.
                aThread.Start();



                return true;
            }
            else
            {
                MessageBox.Show("Settings problem, try again.");
                return false;
            }
        }



        public override void disconnect()
        {
            // Runs on a separate thread so the caller does not block on the Monitor.Wait calls and
            // the final Join.
            discthread = new Thread(new ThreadStart(this.disconnecter1));
            discthread.Start();
        }

        public void disconnecter1()
        {
            int i = 0;

            // i is not advanced after a stop request. Once the stopped relay leaves the list, the
            // next entry moves into slot i. Monitor.Wait releases the lock until another thread
            // pulses srvrObjects.
            while (aServer.srvrObjects.Count > i)
            {
                SrvrObj s = aServer.srvrObjects[i];
                if (s.aUser.serverMode == smode.relay)
                {
                    lock (aServer.srvrObjects)
                    {
                        aServer.srvrObjects[i].aUser.isstop3.ab = true;
                        Monitor.Wait(aServer.srvrObjects);
                    }
                }
                else
                    i++;
            }
            // Chat connections are stopped the same way, only after every relay entry has been
            // handled.
            int i2 = 0;
            while (aServer.srvrObjects.Count > i2)
            {
                SrvrObj s = aServer.srvrObjects[i2];
                if (s.aUser.serverMode == smode.chat)
                {
                    lock (aServer.srvrObjects)
                    {
                        aServer.srvrObjects[i2].aUser.isstop3.ab = true;
                        Monitor.Wait(aServer.srvrObjects);
                    }
                }
                else
                    i2++;
            }
            relayconns.Clear();
            isconnected.Bool1 = false;

            // The stop flag is set and the stopList monitor is pulsed under its lock, so the
            // server loop waiting on it wakes up and sees the flag.
            lock (stopList)
            {
                    isstop3.ab = true;
                    Monitor.Pulse(stopList);
            }
            // Blocks until Beta returns, so disconnecter1 finishes only after the server thread
            // has ended.
            aThread.Join();

        }


        public override void disconnect3()
        {
            Thread dthread = new Thread(new ThreadStart(this.disconnecter3));
            dthread.Start();
        }

        public void disconnecter3()
        {
         }

        public void addsusitem(SrvrUserStats item)
        {
            // When called from a worker thread, the method queues itself onto the UI dispatcher
            // with the same item and returns. The queued call then passes this check and adds the
            // item, so userStats is only changed on the UI thread.
            if (!parentwnd.Dispatcher.CheckAccess())
            {
                parentwnd.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new AddItemCallback(addsusitem),
                    item);
                return;
            }

            userStats.Add(item);

        }
    }
}
