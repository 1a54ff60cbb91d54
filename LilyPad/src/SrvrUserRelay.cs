namespace LilyPad {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    // Relay mode: one link to another chat server. The channel written here is channels[relaynum][0]
    // (the peer answers each line); the other channel is read here, each line answered at once and carried out after.
    public partial class SrvrUser {
        // kind 2: the login to dial back with; null for kind 3
        public string relayuname, relaypass;
        commObjects relaywr, relayrd;
        List<string> relayinbox = new List<string>();
        List<string> relayq0;

        public void runrelay() {
            if (cmdchan == null && !connectback())
                return;
            // kind 3 (accepted here): the peer writes on its login socket, we write on the push channel; kind 2 the reverse
            relaywr = relayuname == null ? pushchan : cmdchan;
            relayrd = relayuname == null ? cmdchan : pushchan;
            lock (recv.stopList) {
                if (!recv.msgs.ContainsKey(relaynum))
                    recv.msgs.Add(relaynum, new Dictionary<int, List<string>>());
                if (!recv.msgs[relaynum].ContainsKey(0))
                    recv.msgs[relaynum].Add(0, new List<string>());
                if (!recv.channels.ContainsKey(relaynum))
                    recv.channels.Add(relaynum, new Dictionary<int, commObjects>());
                Dictionary<int, commObjects> d2 = recv.channels[relaynum];
                foreach (int T in d2.Keys.ToList())
                    d2[T] = relaywr;
                d2[0] = relaywr;
            }
            recv.relaywnd.changeConnStatus(true);
            Thread reader = new Thread(readlink);
            reader.Start();
            try {
                while (!isstop3.ab) {
                    string[] lines;
                    lock (relayinbox) {
                        lines = relayinbox.ToArray();
                        relayinbox.Clear();
                    }
                    if (lines.Length > 0) {
                        lock (recv.stopList) {
                            foreach (string line in lines)
                                relayline(line);
                        }
                    }
                    if (!drain())
                        break;
                    List<string> q0 = relayq0;
                    if (q0 != null) {
                        lock (q0) {
                            if (q0.Count == 0 && relayinbox.Count == 0)
                                Monitor.Wait(q0, 100);
                        }
                    }
                }
            } finally {
                isstop3.ab = true;
                reader.Join();
            }
        }

        // Kind 2: logs in to the peer's initport as kind 3, takes the usePort it answers and reads the greeting there.
        bool connectback() {
            cmdchan = channel(new TcpClient(ipaddy1, port1).Client);
            cmdchan.streamWriter.WriteLine("/" + relayuname + "/" + relaypass + "/" + networktools.getLocalIP() + "/" + recv.initPort + "/3/1");
            cmdchan.streamWriter.Flush();
            int port;
            if (!int.TryParse(pollline(cmdchan, isstop3), out port) || port == 0)
                return false;
            pushchan = channel(new TcpClient(ipaddy1, port).Client);
            return pollline(pushchan, isstop3) != null;
        }

        // A socket's stream with its writer and reader: the login socket of an accepted or a dialled session.
        internal static commObjects channel(Socket sock) {
            NetworkStream ns = new NetworkStream(sock, true);
            return new commObjects(null, sock, ns, new StreamWriter(ns), new StreamReader(ns));
        }

        // Reader thread: answers every line of the peer at once and leaves it to runrelay; the link ends at EOF.
        void readlink() {
            try {
                string line;
                while ((line = pollline(relayrd, isstop3)) != null) {
                    relayrd.streamWriter.WriteLine("1");
                    relayrd.streamWriter.Flush();
                    lock (relayinbox)
                        relayinbox.Add(line);
                    List<string> q0 = relayq0;
                    if (q0 != null) {
                        lock (q0)
                            Monitor.Pulse(q0);
                    }
                }
            } catch (IOException) {
            } catch (ObjectDisposedException) {
            } catch (SocketException) {
            }
            isstop3.ab = true;
        }

        // Sends msgs[relaynum][0] (prefix "0"), then each msgs[relaynum][T] (prefix "1{T}/"); an item goes after its answer.
        bool drain() {
            Dictionary<int, List<string>> d;
            int[] keys;
            lock (recv.stopList) {
                if (!recv.msgs.TryGetValue(relaynum, out d))
                    return true;
                keys = d.Keys.OrderBy(k => k).ToArray();
                d.TryGetValue(0, out relayq0);
            }
            foreach (int T in keys) {
                List<string> q;
                lock (recv.stopList) {
                    if (!d.TryGetValue(T, out q))
                        continue;
                }
                while (!isstop3.ab) {
                    string item;
                    lock (recv.stopList) {
                        lock (q) {
                            if (q.Count == 0)
                                break;
                            item = q[0];
                        }
                    }
                    lock (relaywr) {
                        relaywr.streamWriter.WriteLine((T == 0 ? "0" : "1" + T + "/") + item);
                        relaywr.streamWriter.Flush();
                        if (pollline(relaywr, isstop3) == null)
                            return false;
                    }
                    lock (recv.stopList) {
                        lock (q) {
                            q.RemoveAt(0);
                        }
                    }
                }
            }
            return true;
        }

        // One line of the peer, under lock(recv.stopList): "1{T}/{line}" for local user T, or "0{code}/..." for this server.
        void relayline(string line) {
            Dictionary<int, commObjects> d2;
            commObjects co;
            int i = line.IndexOf('/'), T, S;
            if (line.StartsWith("1")) {
                if (i > 1 && int.TryParse(line.Substring(1, i - 1), out T) && T != 0
                    && recv.channels.TryGetValue(recv.localnum.num, out d2) && d2.TryGetValue(T, out co))
                    send(co, line.Substring(i + 1));
                return;
            }
            int code;
            if (!line.StartsWith("0") || i < 0 || !int.TryParse(line.Substring(1, i - 1), out code))
                return;
            string[] f = line.Substring(1).Split(new char[] { '/' }, code == (int)MsgMode.relay.setroomstats ? 4 : code == (int)MsgMode.relay.joinroom ? 6 : code == (int)MsgMode.relay.adduser ? 10 : 1000);
            SrvrUserStats sus;
            roomInfo ri;
            switch ((MsgMode.relay)code) {
                case MsgMode.relay.stoprelay:
                    // "06/{num}": the peer is now number num
                    if (int.TryParse(f[1], out S))
                        rekey(S);
                    break;
                case MsgMode.relay.adduser:
                    // "03/{S}/{T}/{disp}/{uname}/{domain}/{extip}/{intip}/{netid}/{initport}"
                    int netid;
                    if (f.Length < 10 || !int.TryParse(f[1], out S) || !int.TryParse(f[2], out T) || relayed(S, T) != null)
                        break;
                    int.TryParse(f[8], out netid);
                    if (!recv.msgs.ContainsKey(S))
                        recv.msgs.Add(S, new Dictionary<int, List<string>>());
                    recv.msgs[S][T] = new List<string>();
                    if (!recv.channels.TryGetValue(S, out d2))
                        recv.channels.Add(S, d2 = new Dictionary<int, commObjects>());
                    d2[T] = S != relaynum && d2.ContainsKey(0) ? d2[0] : relaywr;
                    recv.addstat(new SrvrUserStats((int)smode.chat, S, T, new StringObject(f[3]), new StringObject(f[4]), f[5], f[6], f[7], "", netid, f[9]));
                    break;
                case MsgMode.relay.joinroom:
                    // "01/{T}/{S}/{room}/{classuser}/{classpass}"
                    if (f.Length < 6 || !int.TryParse(f[1], out T) || !int.TryParse(f[2], out S) || (sus = relayed(S, T)) == null)
                        break;
                    enterroom(recv.rooms.getRoom(f[3]) ?? newroom(f[3]), sus, f[4], f[5]);
                    break;
                case MsgMode.relay.setroomstats:
                    // "012/{room}/{bans}/{classes}"
                    if (f.Length == 4)
                        (recv.rooms.getRoom(f[1]) ?? newroom(f[1])).mergesettings(IPNames.GetIPNames(f[2]), userclasses.GetUserClasses(f[3]));
                    break;
                case MsgMode.relay.fileuserstats:
                    // "016/{1or0}/{disp}/{u}:{p}:{port}/..."
                    if (f.Length > 2 && (sus = recv.userStats.ToArray().FirstOrDefault(s => s.dispuname.str == f[2] && s.servernum != recv.localnum.num)) != null)
                        setlogins(sus, f[1] == "1", f.Skip(3));
                    break;
                case MsgMode.relay.removeuser:
                    // "07/{S}/{T}/": the user's session ended on its server
                    if (f.Length < 3 || !int.TryParse(f[1], out S) || !int.TryParse(f[2], out T) || (sus = relayed(S, T)) == null)
                        break;
                    foreach (roomInfo r in myrooms(sus))
                        leaveroom(r, sus);
                    if (recv.msgs.ContainsKey(S))
                        recv.msgs[S].Remove(T);
                    if (recv.channels.ContainsKey(S))
                        recv.channels[S].Remove(T);
                    recv.userStats.RemoveItem2(sus);
                    break;
                case MsgMode.relay.removeuserfromroom:
                    // "013/{S}/{T}/{room}"
                    if (f.Length > 3 && int.TryParse(f[1], out S) && int.TryParse(f[2], out T) && (sus = relayed(S, T)) != null
                        && (ri = recv.rooms.getRoom(f[3])) != null)
                        leaveroom(ri, sus);
                    break;
                case MsgMode.relay.kickroomuser:
                    // "014/{room}/{user}/{0or1}" (1 = banned)
                    if (f.Length > 3 && (ri = recv.rooms.getRoom(f[1])) != null && (sus = recv.rooms.finduserinroom(ri, f[2])) != null) {
                        recv.rooms.kickuser(recv.channels, f[1], f[2], f[3] == "1", recv.localnum.num);
                        sus.fillchanstr();
                    }
                    break;
            }
        }

        SrvrUserStats relayed(int S, int T) {
            return recv.userStats.ToArray().FirstOrDefault(s => s.servernum == S && s.threadnum == T);
        }

        roomInfo newroom(string name) {
            roomInfo ri = new roomInfo(name);
            recv.rooms.Add(ri);
            return ri;
        }

        // "06/{num}": every slot, relay entry and user of the peer moves from relaynum to num.
        void rekey(int num) {
            int old = relaynum;
            if (old == num)
                return;
            Dictionary<int, List<string>> d;
            Dictionary<int, commObjects> d2;
            if (recv.msgs.TryGetValue(old, out d)) {
                recv.msgs.Remove(old);
                recv.msgs[num] = d;
            }
            if (recv.channels.TryGetValue(old, out d2)) {
                recv.channels.Remove(old);
                recv.channels[num] = d2;
            }
            recv.actRelays.Remove(old);
            if (!recv.actRelays.Contains(num))
                recv.actRelays.Add(num);
            foreach (relayconninfo rc in recv.relayconns.Where(r => r.num == old))
                rc.num = num;
            foreach (SrvrUserStats sus in recv.userStats.Where(u => u.servernum == old))
                sus.servernum = num;
            relaynum = num;
        }

        // One line read byte by byte (nothing past it is taken from the socket), polling stop every 100 ms; null at EOF or stop.
        public static string pollline(commObjects c, bbox stop) {
            List<byte> bytes = new List<byte>();
            while (true) {
                if (!c.sock.Poll(100000, SelectMode.SelectRead)) {
                    if (stop.ab)
                        return null;
                    continue;
                }
                int b = c.netStream.ReadByte();
                if (b == -1)
                    return null;
                if (b == '\n')
                    return Encoding.UTF8.GetString(bytes.ToArray());
                if (b != '\r')
                    bytes.Add((byte)b);
            }
        }
    }
}
