namespace LilyPad {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;

    // One server-side session: a chat user, a file user or a relay link.
    public partial class SrvrUser {
        public ibox itemnum;
        public smode serverMode;
        public int useNum;
        public int selfnum;
        public int relaynum;
        public int usePort;
        public int port1;
        public string ipaddy1;
        public Mutex usermutex;
        public bbox isstop3;
        public bool sendstopul;
        public bool isstopdl;
        public bool isstopdl2;

        // the login socket (command channel) and the push channel
        public commObjects cmdchan;
        public commObjects pushchan;
        // the account that logged in, and this session's entry in the server's stats
        public userRights account;
        public SrvrUserStats stats;
        // the server's state (rooms, msgs, channels, userStats, relayconns, localnum, stopList, ...)
        public SrvrRecv recv;

        public void Beta() {
            try {
                if (pushchan == null || pushchan.server == null || acceptpush()) {
                    if (serverMode == smode.chat)
                        runchat();
                    else if (serverMode == smode.file)
                        runfile();
                    else
                        runrelay();
                }
            } catch (Exception) {
            }
            foreach (commObjects co in new commObjects[] { cmdchan, pushchan }) {
                if (co != null && co.sock != null)
                    co.sock.Close();
            }
            if (pushchan != null && pushchan.server != null)
                pushchan.server.Stop();
            lock (recv.stopList) {
                if (serverMode != smode.relay)
                    recv.actPorts.Remove(usePort);
                recv.stopList.Add(itemnum);
                Monitor.Pulse(recv.stopList);
            }
            // SrvrBase misses a pulse that comes while it is busy: pulse until it has taken this session off
            while (!recv.isstop2.ab) {
                lock (recv.stopList) {
                    if (!recv.stopList.Contains(itemnum))
                        break;
                    Monitor.Pulse(recv.stopList);
                }
                Thread.Sleep(100);
            }
        }

        // Accepts the peer's push connection on usePort and writes the greeting, which the peer reads without answering.
        bool acceptpush() {
            while (!pushchan.server.Pending()) {
                // the peer gave up (its login socket closed) or the server stops
                if (isstop3.ab || (cmdchan.sock.Poll(0, SelectMode.SelectRead) && cmdchan.sock.Available == 0))
                    return false;
                Thread.Sleep(50);
            }
            Socket sock = pushchan.server.AcceptSocket();
            NetworkStream ns = new NetworkStream(sock, true);
            lock (pushchan) {
                pushchan.sock = sock;
                pushchan.netStream = ns;
                pushchan.streamReader = new StreamReader(ns);
                pushchan.streamWriter = new StreamWriter(ns);
                pushchan.streamWriter.WriteLine(recv.welcomemsg == null ? "Welcome" : recv.welcomemsg.Str);
                pushchan.streamWriter.Flush();
            }
            return true;
        }

        // Chat mode: answers each command line at once, then carries it out under the server lock.
        void runchat() {
            lock (recv.stopList) {
                tellrelays(((int)MsgMode.relay.adduser).ToString() + "/" + stats.servernum + "/" + stats.threadnum + "/" + stats.dispuname.str + "/" + stats.uname.str + "/" + stats.domain
                    + "/" + stats.extip + "/" + stats.intip + "/" + stats.netid + "/" + stats.initport);
            }
            while (!isstop3.ab) {
                if (!cmdchan.sock.Poll(100000, SelectMode.SelectRead))
                    continue;
                string line = cmdchan.streamReader.ReadLine();
                if (line == null || line == "end2")
                    return;
                cmdchan.streamWriter.WriteLine("1");
                cmdchan.streamWriter.Flush();
                lock (recv.stopList) {
                    chatcommand(line);
                }
            }
            lock (pushchan) {
                pushchan.streamWriter.WriteLine("end");
                pushchan.streamWriter.Flush();
                if (pushchan.sock.Poll(5000000, SelectMode.SelectRead))
                    pushchan.streamReader.ReadLine();
            }
        }

        void chatcommand(string line) {
            string[] f = line.Split(new char[] { '/' }, 2);
            int code;
            if (f.Length < 2 || !int.TryParse(f[0], out code))
                return;
            string me = stats.dispuname.str;
            int S = stats.servernum, T = stats.threadnum;
            if (code == (int)MsgMode.chat.searchforroom) {
                // room search: "12/{name}:{count}/..."
                send(pushchan, ((int)MsgMode.chat.showallrooms).ToString() + "/" + string.Join("/", recv.rooms.ToArray().Where(r => f[1] == "" || r.roomname.IndexOf(f[1], StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(r => r.roomname + ":" + r.usercount())));
                return;
            }
            if (code == (int)MsgMode.chat.changeusername) {
                // display name change: the members of my rooms see the old name go and the new one come
                if (f[1] == "" || recv.finduser(f[1]) != null) {
                    send(pushchan, ((int)MsgMode.chat.showerror).ToString() + "/The name " + f[1] + " is in use.");
                    return;
                }
                List<roomInfo> mine = myrooms(stats);
                foreach (roomInfo r in mine)
                    tellroom(r, ((int)MsgMode.chat.removeuser).ToString() + "/" + r.roomname + "/" + me, true, null);
                stats.dispuname.Str = f[1];
                foreach (roomInfo r in mine)
                    tellroom(r, ((int)MsgMode.chat.listuserinroom).ToString() + "/" + r.roomname + "/" + f[1] + "/" + stats.isserver, true, null);
                return;
            }
            if (code == (int)MsgMode.chat.fileuserstats) {
                // my file servers' logins: "8/1/{u}:{p}:{port}/..." or "8/0"
                string[] q = f[1].Split('/');
                setlogins(stats, q[0] == "1", q.Skip(1));
                tellrelays(((int)MsgMode.relay.fileuserstats).ToString() + "/" + (q[0] == "1" ? 1 : 0) + "/" + me + string.Concat(stats.userpass.Select(up => "/" + up.uname + ":" + up.pass + ":" + up.port)));
                return;
            }
            if (code == (int)MsgMode.chat.privchat) {
                // private text: "21/{user}/{font}/{size}/{color}/{flag}/{text}"
                string[] p = line.Split(new char[] { '/' }, 7);
                SrvrUserStats to = p.Length < 7 ? null : recv.finduser(p[1]);
                if (to == null) {
                    send(pushchan, ((int)MsgMode.chat.showerror).ToString() + "/" + p[1] + " is not on this server.");
                } else {
                    string rest = fontpart(p) + "/" + p[5] + "/" + p[6];
                    push(to, ((int)MsgMode.chat.privchat).ToString() + "/" + me + "/" + me + "/" + rest);
                    send(pushchan, ((int)MsgMode.chat.privchat).ToString() + "/" + p[1] + "/" + me + "/" + rest);
                }
                return;
            }
            string[] a = line.Split(new char[] { '/' }, code == (int)MsgMode.chat.chatmsg ? 7 : code == (int)MsgMode.chat.setroomstats ? 4 : 3);
            roomInfo ri = recv.rooms.getRoom(a[1]);
            bool member = ri != null && ri.getGroup(stats) != null;
            bool isop = member && recv.rooms.findifoperator(a[1], me);
            SrvrUserStats target = ri != null && a.Length > 2 ? recv.rooms.finduserinroom(ri, a[2]) : null;
            switch (code) {
                case (int)MsgMode.chat.joinusertoroom:
                    // join: "5/{room}/{classuser}/{classpass}"
                    string[] j = line.Split(new char[] { '/' }, 4);
                    if (member || a[1] == "")
                        break;
                    if (ri == null) {
                        if ((account.sid & 0x01) == 0) {
                            send(pushchan, ((int)MsgMode.chat.showerror).ToString() + "/You may not make rooms on this server.");
                            break;
                        }
                        recv.rooms.parentwnd.addroominfoitem(recv.rooms.srvchatconn, a[1], stats);
                        ri = recv.rooms.getRoom(a[1]);
                        tellrelays(((int)MsgMode.relay.setroomstats).ToString() + "/" + ri.roomname + "/" + ri.banlist.MakeString() + "/" + ri.classes.MakeString());
                    } else if (ri.banlist.isbanned(stats.uname.str, stats.extip, stats.intip)) {
                        send(pushchan, ((int)MsgMode.chat.showerror).ToString() + "/You are banned from " + a[1] + ".");
                        break;
                    }
                    enterroom(ri, stats, j.Length > 2 ? j[2] : "", j.Length > 3 ? j[3] : "");
                    send(pushchan, ((int)MsgMode.chat.addroomtoview).ToString() + "/" + ri.roomname);
                    foreach (SrvrUserStats m in members(ri))
                        if (m != stats)
                            send(pushchan, ((int)MsgMode.chat.listuserinroom).ToString() + "/" + ri.roomname + "/" + m.dispuname.str + "/" + m.isserver);
                    loginpw lp = ri.getlogin(ri.getGroup(stats).classname) ?? new loginpw();
                    tellrelays(((int)MsgMode.relay.joinroom).ToString() + "/" + T + "/" + S + "/" + ri.roomname + "/" + lp.uname + "/" + lp.pass);
                    break;
                case (int)MsgMode.chat.chatmsg:
                    // room text: "2/{room}/{font}/{size}/{color}/{flag}/{text}"
                    if (member && a.Length == 7)
                        tellroom(ri, ((int)MsgMode.chat.chatmsg).ToString() + "/" + a[1] + "/" + me + "/" + fontpart(a) + "/" + a[5] + "/" + a[6], false, null);
                    break;
                case (int)MsgMode.chat.playsoundroom:
                    // sound: "14/{room}/{relpath}"
                    if (member && a.Length == 3 && (account.sid & 0x04) != 0)
                        tellroom(ri, ((int)MsgMode.chat.playsoundroom).ToString() + "/" + a[1] + "/" + me + "/" + a[2], false, null);
                    break;
                case (int)MsgMode.chat.kickroomuser:
                case (int)MsgMode.chat.banroomuser:
                    // kick, ban: "15/{room}/{user}", "16/{room}/{user}"
                    if (target != null && member && ri.checkUserRights(stats, code == (int)MsgMode.chat.kickroomuser ? (int)userstats.CanKick : (int)userstats.CanBan)) {
                        recv.rooms.kickuser(recv.channels, a[1], a[2], code == (int)MsgMode.chat.banroomuser, recv.localnum.num);
                        target.fillchanstr();
                        tellrelays(((int)MsgMode.relay.kickroomuser).ToString() + "/" + a[1] + "/" + a[2] + "/" + (code == (int)MsgMode.chat.banroomuser ? 1 : 0));
                    }
                    break;
                case (int)chatMsgBeginnings.RoomMakeOp:
                case (int)chatMsgBeginnings.RoomMakeVoice:
                    // make op (into "admin"), make voice (back into "everyone")
                    if (target != null && isop)
                        setgroup(ri, target, code == (int)chatMsgBeginnings.RoomMakeOp ? "admin" : "everyone");
                    break;
                case (int)MsgMode.chat.getroomstats:
                    // room rights request
                    if (isop)
                        send(pushchan, ((int)MsgMode.chat.getroomstats).ToString() + "/" + a[1] + "/" + ri.banlist.MakeString() + "/" + ri.classes.MakeString());
                    else
                        send(pushchan, ((int)MsgMode.chat.showerror).ToString() + "/You are not an operator of " + a[1] + ".");
                    break;
                case (int)MsgMode.chat.setroomstats:
                    // room rights apply: "19/{room}/{bans}/{classes}"
                    if (isop && a.Length == 4) {
                        ri.banlist = IPNames.GetIPNames(a[2]);
                        ri.classes = userclasses.GetUserClasses(a[3]);
                        tellrelays(((int)MsgMode.relay.setroomstats).ToString() + "/" + a[1] + "/" + ri.banlist.MakeString() + "/" + ri.classes.MakeString());
                    }
                    break;
                case (int)MsgMode.chat.queryfilestatus:
                    // site info: "3/{user}/{address}/{isadmin}/{u}:{p}:{port}/..."
                    SrvrUserStats who = target ?? (a.Length > 2 ? recv.finduser(a[2]) : null);
                    if (who != null)
                        send(pushchan, ((int)MsgMode.chat.queryfilestatus).ToString() + "/" + who.dispuname.str + "/" + who.extip + "/" + (isop ? 1 : 0)
                            + string.Concat(who.userpass.Select(up => "/" + up.uname + ":" + up.pass + ":" + up.port)));
                    break;
                case (int)MsgMode.chat.removeroom:
                    // leave room
                    if (member) {
                        leaveroom(ri, stats);
                        tellrelays(((int)MsgMode.relay.removeuserfromroom).ToString() + "/" + S + "/" + T + "/" + a[1]);
                    }
                    break;
            }
        }

        // "{font}/{size}/{color}" of a text line; without the account's Change fonts bit the server's default.
        string fontpart(string[] p) {
            if ((account.sid & 0x02) == 0)
                return "Courier New/" + p[3] + "/Black";
            return p[2] + "/" + p[3] + "/" + p[4];
        }

        // Writes one line on a push (or link) channel and reads the answer.
        public static void send(commObjects co, string line) {
            lock (co) {
                if (co.streamWriter == null)
                    return;
                try {
                    co.streamWriter.WriteLine(line);
                    co.streamWriter.Flush();
                    co.streamReader.ReadLine();
                } catch (IOException) {
                } catch (ObjectDisposedException) {
                }
            }
        }

        // A line to one user: a local user's push channel, or queued for a remote user's relay link.
        public void push(SrvrUserStats sus, string line) {
            Dictionary<int, commObjects> d;
            commObjects co;
            if (sus.servernum != recv.localnum.num)
                queue(sus.servernum, sus.threadnum, line);
            else if (recv.channels.TryGetValue(sus.servernum, out d) && d.TryGetValue(sus.threadnum, out co))
                send(co, line);
        }

        // Queues a line in msgs[S][T] for the relay link to server S.
        public void queue(int S, int T, string line) {
            Dictionary<int, List<string>> d;
            List<string> q;
            if (!recv.msgs.TryGetValue(S, out d) || !d.TryGetValue(T, out q))
                return;
            lock (q) {
                q.Add(line);
                Monitor.Pulse(q);
            }
            if (T != 0 && d.TryGetValue(0, out q)) {
                lock (q) {
                    Monitor.Pulse(q);
                }
            }
        }

        public void tellrelays(string line) {
            foreach (relayconninfo rci in recv.relayconns.ToArray())
                queue(rci.num, 0, line);
        }

        public static List<SrvrUserStats> members(roomInfo ri) {
            return ri.groups.ToArray().SelectMany(g => g.users.ToArray()).ToList();
        }

        public void tellroom(roomInfo ri, string line, bool localonly, SrvrUserStats except) {
            foreach (SrvrUserStats m in members(ri)) {
                if (m != except && (!localonly || m.servernum == recv.localnum.num))
                    push(m, line);
            }
        }

        // The rooms sus is in.
        public List<roomInfo> myrooms(SrvrUserStats sus) {
            return sus.usersrooms.ToArray().Select(so => recv.rooms.getRoom(so.str)).Where(r => r != null).ToList();
        }

        // Puts sus in the room: the class whose login it gave, else "everyone"; tells the local members.
        public void enterroom(roomInfo ri, SrvrUserStats sus, string classuser, string classpass) {
            if (ri.getGroup(sus) == null && !ri.assignusertogroup(sus, classuser, classpass))
                setgroup(ri, sus, "everyone");
            if (!sus.usersrooms.Any(so => so.str == ri.roomname))
                sus.usersrooms.Add(new StringObject(ri.roomname));
            sus.fillchanstr();
            tellroom(ri, ((int)MsgMode.chat.listuserinroom).ToString() + "/" + ri.roomname + "/" + sus.dispuname.str + "/" + sus.isserver, true, sus);
        }

        // Takes sus out of the room (empty groups dropped, the room kept); tells the local members.
        public void leaveroom(roomInfo ri, SrvrUserStats sus) {
            setgroup(ri, sus, null);
            StringObject so = sus.usersrooms.FirstOrDefault(s => s.str == ri.roomname);
            if (so != null)
                sus.usersrooms.Remove(so);
            sus.fillchanstr();
            tellroom(ri, ((int)MsgMode.chat.removeuser).ToString() + "/" + ri.roomname + "/" + sus.dispuname.str, true, sus);
        }

        // Moves sus out of its group into the group classname (created if missing); null only takes it out.
        void setgroup(roomInfo ri, SrvrUserStats sus, string classname) {
            SrvrGroupStats g = ri.getGroup(sus);
            if (g != null) {
                g.users.Remove(sus);
                if (g.users.Count == 0)
                    ri.groups.Remove(g);
            }
            if (classname == null)
                return;
            g = ri.groups.FirstOrDefault(x => x.classname == classname);
            if (g == null)
                ri.groups.Add(new SrvrGroupStats(classname, sus));
            else
                g.users.Add(sus);
        }

        // A user's file-server logins ("u:p:port") and whether it runs one; tells the local members of its rooms.
        public void setlogins(SrvrUserStats sus, bool isserver, IEnumerable<string> logins) {
            sus.userpass = logins.Select(l => l.Split(':')).Where(l => l.Length == 3).Select(l => new UnamePass(l[0], l[1], l[2])).ToList();
            sus.isserver = isserver ? 1 : 0;
            foreach (SrvrUserStats m in myrooms(sus).SelectMany(r => members(r)).Distinct().ToList()) {
                if (m != sus && m.servernum == recv.localnum.num)
                    push(m, ((int)MsgMode.chat.fileuserstats).ToString() + "/" + sus.dispuname.str + "/" + sus.isserver);
            }
        }
    }
}
