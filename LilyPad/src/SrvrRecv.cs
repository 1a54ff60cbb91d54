namespace LilyPad {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    // A server's listener: accepts logins on initPort and starts one SrvrUser per session.
    // Shared server state is read and changed under lock(stopList), the lock SrvrBase holds for its clean-up.
    public partial class SrvrRecv {
        internal StringObject sitename;
        internal StringObject welcomemsg;
        internal List<SrvrObj> srvrObjects;
        internal SrvrUserStats1 userStats;
        internal List<networks> relaynetworks, chatnetworks;
        internal fileuserrights uRights;
        internal IPNames ipbans;
        internal List<ibox> stopList;
        internal int initPort, begPort, endPort, maxUsers;
        internal bbox isstop2;
        internal smode serverMode;
        internal serverForm parentForm;
        internal List<int> userNums, actPorts;
        internal Dictionary<int, Dictionary<int, List<string>>> msgs;
        internal roomcollection rooms;
        internal List<int> actRelays;
        internal List<relayconninfo> relayconns;
        internal ibox localnum;
        internal List<ibox> itemnums;
        internal ServerRelayWindow relaywnd;
        internal ringsites ringsites1;
        internal Dictionary<int, Dictionary<int, commObjects>> channels;
        internal object locker;
        internal List<Mutex> usermutexes;
        internal Mutex gm2;

        private delegate void AddStatCallback(SrvrUserStats item);

        public SrvrRecv(StringObject sitename, StringObject welcomemsg, ref List<SrvrObj> srvrObjects, ref SrvrUserStats1 userStats,
            ref List<networks> relaynetworks, ref List<networks> chatnetworks, ref fileuserrights uRights, ref IPNames ipbans,
            ref List<ibox> stopList, int initPort, int begPort, int endPort, int maxUsers, ref bbox isstop2, smode serverMode,
            ref serverForm parentForm, ref List<int> userNums, ref List<int> actPorts, ref Dictionary<int, Dictionary<int, List<string>>> msgs,
            ref roomcollection rooms, ref List<int> actRelays, ref List<relayconninfo> relayconns, ref ibox localnum, ref List<ibox> itemnums,
            ref ServerRelayWindow relaywnd, ref ringsites ringsites1, ref Dictionary<int, Dictionary<int, commObjects>> channels,
            ref object locker, ref List<Mutex> usermutexes, ref Mutex gm2) {
            this.sitename = sitename;
            this.welcomemsg = welcomemsg;
            this.srvrObjects = srvrObjects;
            this.userStats = userStats;
            this.relaynetworks = relaynetworks;
            this.chatnetworks = chatnetworks;
            this.uRights = uRights;
            this.ipbans = ipbans;
            this.stopList = stopList;
            this.initPort = initPort;
            this.begPort = begPort;
            this.endPort = endPort;
            this.maxUsers = maxUsers;
            this.isstop2 = isstop2;
            this.serverMode = serverMode;
            this.parentForm = parentForm;
            this.userNums = userNums;
            this.actPorts = actPorts;
            this.msgs = msgs;
            this.rooms = rooms;
            this.actRelays = actRelays;
            this.relayconns = relayconns;
            this.localnum = localnum;
            this.itemnums = itemnums;
            this.relaywnd = relaywnd;
            this.ringsites1 = ringsites1;
            this.channels = channels;
            this.locker = locker;
            this.usermutexes = usermutexes;
            this.gm2 = gm2;
        }

        public void Beta() {
            TcpListener listener = new TcpListener(IPAddress.Any, initPort);
            try {
                listener.Start();
            } catch (SocketException) {
                return;
            }
            while (!isstop2.ab) {
                if (!listener.Pending()) {
                    Thread.Sleep(100);
                    continue;
                }
                Socket sock = listener.AcceptSocket();
                try {
                    login(sock);
                } catch (IOException) {
                    sock.Close();
                } catch (SocketException) {
                    sock.Close();
                }
            }
            listener.Stop();
        }

        // Reads the login line "/{uname}/{pass}/{ip}/{port}/{kind}/{isserver}[/{displayname}]" and applies the checks.
        void login(Socket sock) {
            for (int i = 0; !sock.Poll(100000, SelectMode.SelectRead); i++) {
                if (isstop2.ab || i > 100) {
                    sock.Close();
                    return;
                }
            }
            commObjects cmd = SrvrUser.channel(sock);
            string[] f = (cmd.streamReader.ReadLine() ?? "").Split(new char[] { '/' }, 8);
            int kind = -1;
            if (f.Length > 6)
                int.TryParse(f[5], out kind);
            string remoteip = ((IPEndPoint)sock.RemoteEndPoint).Address.ToString();
            userRights acc = kind < 0 ? null : uRights.ToArray().FirstOrDefault(u => u.uname == f[1] && u.pwd == f[2] && u.enabled);
            bool ok = acc != null && !ipbans.isbanned(f[1], remoteip, f[3])
                && (serverMode != smode.chat || acc.usertype == (kind == 0 ? 0 : 1));
            if (ok && kind >= 1 && kind <= 3 && serverMode == smode.chat) {
                relaylogin(cmd, f, acc, remoteip);
                return;
            }
            if (ok && kind == 0) {
                string disp = f.Length > 7 && f[7] != "" ? f[7] : f[1];
                lock (stopList) {
                    networks net = chatnetworks.Find(n => n.ipaddress == remoteip);
                    int fromip = serverMode == smode.chat ? (net == null ? 0 : net.count)
                        : srvrObjects.Count(o => o.aUser.stats != null && o.aUser.stats.extip == remoteip);
                    TcpListener l = null;
                    if (srvrObjects.Count(o => o.aUser.serverMode != smode.relay) < maxUsers
                        && (acc.maxusers == 0 || srvrObjects.Count(o => o.aUser.account == acc) < acc.maxusers)
                        && (acc.maxuperip == 0 || fromip < acc.maxuperip)
                        && (serverMode != smode.chat || finduser(disp) == null)
                        && (l = openport()) != null) {
                        SrvrObj so = addsession(cmd, acc, serverMode, l, remoteip, f[3], disp);
                        cmd.streamWriter.WriteLine(so.aUser.usePort.ToString());
                        cmd.streamWriter.Flush();
                        so.aThread.Start();
                        return;
                    }
                }
            }
            cmd.streamWriter.WriteLine("0");
            cmd.streamWriter.Flush();
            sock.Close();
        }

        // The lowest port of begPort..endPort not in actPorts that can be listened on (listener started), or null.
        public TcpListener openport() {
            lock (stopList) {
                for (int port = begPort; port <= endPort; port++) {
                    if (actPorts.Contains(port))
                        continue;
                    TcpListener l = new TcpListener(IPAddress.Any, port);
                    try {
                        l.Start();
                        return l;
                    } catch (SocketException) {
                    }
                }
                return null;
            }
        }

        // Registers one session; the caller replies to the peer, then starts aThread.
        public SrvrObj addsession(commObjects cmd, userRights acc, smode mode, TcpListener listener, string remoteip, string loginip, string dispname) {
            lock (stopList) {
                SrvrUser u = new SrvrUser();
                u.recv = this;
                u.serverMode = mode;
                u.account = acc;
                u.cmdchan = cmd;
                u.pushchan = new commObjects();
                u.pushchan.server = listener;
                u.isstop3 = new bbox(false);
                u.useNum = 1;
                while (userNums.Contains(u.useNum))
                    u.useNum++;
                userNums.Add(u.useNum);
                u.itemnum = new ibox(u.useNum);
                itemnums.Add(u.itemnum);
                u.usermutex = new Mutex(false);
                usermutexes.Add(u.usermutex);
                u.selfnum = localnum.num;
                u.ipaddy1 = remoteip;
                if (listener != null) {
                    u.usePort = ((IPEndPoint)listener.LocalEndpoint).Port;
                    actPorts.Add(u.usePort);
                }
                Thread t = new Thread(u.Beta);
                SrvrObj so = new SrvrObj(ref u, ref t);
                srvrObjects.Add(so);
                if (mode != smode.relay) {
                    u.stats = new SrvrUserStats((int)mode, u.selfnum, u.useNum, new StringObject(dispname), new StringObject(acc.uname),
                        "", remoteip, loginip, "", 0, initPort.ToString());
                    addstat(u.stats);
                }
                if (mode == smode.chat) {
                    networks net = chatnetworks.Find(n => n.ipaddress == remoteip);
                    if (net == null)
                        chatnetworks.Add(new networks(0, remoteip));
                    else
                        net.count++;
                    if (!msgs.ContainsKey(u.selfnum))
                        msgs.Add(u.selfnum, new Dictionary<int, List<string>> { { 0, new List<string>() } });
                    if (!channels.ContainsKey(u.selfnum))
                        channels.Add(u.selfnum, new Dictionary<int, commObjects> { { 0, new commObjects() } });
                    msgs[u.selfnum][u.useNum] = new List<string>();
                    channels[u.selfnum][u.useNum] = u.pushchan;
                }
                return so;
            }
        }

        // A user (local or relayed) by display name, or null.
        public SrvrUserStats finduser(string dispname) {
            return userStats.ToArray().FirstOrDefault(s => s.dispuname.str == dispname);
        }
    }
}
