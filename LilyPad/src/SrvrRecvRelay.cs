namespace LilyPad {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Serialization;

    // The accepting side of server-to-server links: relay logins of kinds 1-3.
    public partial class SrvrRecv {

        // Takes a relay login over: kind 1 sync (inline), kind 2 link (a relay session that dials back), kind 3 connect-back.
        public void relaylogin(commObjects cmd, string[] login, userRights account, string remoteip) {
            int kind = Convert.ToInt32(login[5]);
            if (kind == 1) {
                relaysync(cmd);
            } else if (kind == 2) {
                cmd.streamWriter.WriteLine(localnum.num.ToString());
                cmd.streamWriter.Flush();
                // "{ip}/{initport}/{num}/warez1/warez2"
                string[] f = (SrvrUser.pollline(cmd, isstop2) ?? "").Split('/');
                int port, num;
                if (f.Length > 2 && int.TryParse(f[1], out port) && int.TryParse(f[2], out num)) {
                    lock (stopList) {
                        relayconninfo rc = relayconns.Find(r => r.num == num);
                        if (rc == null)
                            relayconns.Add(new relayconninfo(num, f[0], port));
                        else {
                            rc.ip = f[0];
                            rc.begport = port;
                        }
                        if (!actRelays.Contains(num))
                            actRelays.Add(num);
                        if (!msgs.ContainsKey(num))
                            msgs.Add(num, new Dictionary<int, List<string>> { { 0, new List<string>() } });
                        if (!channels.ContainsKey(num))
                            channels.Add(num, new Dictionary<int, commObjects> { { 0, new commObjects() } });
                        SrvrObj so = addsession(null, account, smode.relay, null, remoteip, login[3], "");
                        so.aUser.relaynum = num;
                        so.aUser.ipaddy1 = f[0];
                        so.aUser.port1 = port;
                        so.aUser.relayuname = login[1];
                        so.aUser.relaypass = login[2];
                        so.aThread.Start();
                    }
                }
            } else if (kind == 3) {
                int port;
                int.TryParse(login[4], out port);
                List<relayconninfo> ported;
                lock (stopList)
                    ported = relayconns.FindAll(r => r.begport == port);
                // Resolved outside the lock: a ring site may be typed as a number or as a host name.
                relayconninfo rc = ported.Find(r => resolvesto(r.ip, login[3], remoteip));
                lock (stopList) {
                    TcpListener l = rc == null ? null : openport();
                    if (l != null) {
                        SrvrObj so = addsession(cmd, account, smode.relay, l, remoteip, login[3], "");
                        so.aUser.relaynum = rc.num;
                        so.aUser.ipaddy1 = rc.ip;
                        so.aUser.port1 = rc.begport;
                        cmd.streamWriter.WriteLine(so.aUser.usePort.ToString());
                        cmd.streamWriter.Flush();
                        so.aThread.Start();
                        return;
                    }
                }
                cmd.streamWriter.WriteLine("0");
                cmd.streamWriter.Flush();
            }
            cmd.sock.Close();
        }

        // True when host, resolved, is one of ips (an address typed as a number resolves to itself).
        static bool resolvesto(string host, params string[] ips) {
            try {
                return System.Net.Dns.GetHostAddresses(host).Any(a => ips.Contains(a.ToString()));
            } catch (SocketException) {
                return false;
            }
        }

        // Kind 1: "1", rooms XML, pulse, users XML, pulse, relay list, "{localnum}/{new number}".
        void relaysync(commObjects cmd) {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = false;
            ws.NewLineHandling = NewLineHandling.Entitize;
            string xrooms, xusers, list;
            int y = 1;
            lock (stopList) {
                xrooms = toxml(typeof(roomcollection), rooms, ws);
                xusers = toxml(typeof(List<SrvrUserStats>), userStats.ToList(), ws);
                list = string.Join("/", relayconns.Select(r => r.num + ":" + r.ip + ":" + r.begport).ToArray());
                while (y == localnum.num || actRelays.Contains(y) || relayconns.Any(r => r.num == y) || userStats.Any(s => s.servernum == y))
                    y++;
                actRelays.Add(y);
            }
            cmd.streamWriter.WriteLine("1");
            cmd.streamWriter.WriteLine(xrooms);
            cmd.streamWriter.Flush();
            if (SrvrUser.pollline(cmd, isstop2) == null)
                return;
            cmd.streamWriter.WriteLine(xusers);
            cmd.streamWriter.Flush();
            if (SrvrUser.pollline(cmd, isstop2) == null)
                return;
            cmd.streamWriter.WriteLine(list);
            cmd.streamWriter.WriteLine(localnum.num + "/" + y);
            cmd.streamWriter.Flush();
        }

        static string toxml(Type t, object o, XmlWriterSettings ws) {
            StringWriter sw = new StringWriter();
            using (XmlWriter xw = XmlWriter.Create(sw, ws))
                new XmlSerializer(t).Serialize(xw, o);
            return sw.ToString();
        }

        // Adds a user's stats (local or relayed) on the UI thread and returns when it is in userStats.
        internal void addstat(SrvrUserStats sus) {
            userStats.dispatcherUIThread.Invoke(DispatcherPriority.Normal, new AddStatCallback(userStats.Add), sus);
        }
    }
}
