namespace LilyPad {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;

    // File-server mode of SrvrUser: answers ClientFileConn.
    // Both channels are read byte by byte from the socket, never through a StreamReader, so Poll sees every
    // waiting line and upload frames follow their command line exactly.
    public partial class SrvrUser {
        bool filexfer; // the client is in its transfer mode (from "3/" until a transfer is stopped)
        long fileprogbytes;
        DateTime fileprogtime;

        void runfile() {
            try {
                DateTime waitstart = DateTime.Now;
                while (true) {
                    if (!cmdchan.sock.Poll(100000, SelectMode.SelectRead)) {
                        // a stop ends the session at once, except in the client's transfer mode, which it leaves
                        // only when a transfer is stopped (or, its queue done, by falling silent)
                        if (isstop3.ab && (!filexfer || (DateTime.Now - waitstart).TotalSeconds > 5)) {
                            fileend();
                            return;
                        }
                        continue;
                    }
                    string line = filereadline(cmdchan);
                    if (line == null || line == "end2")
                        return;
                    if (line.StartsWith("001")) {
                        // explore from the search window: a listing with no command answer
                        filexfer = false;
                        filelisting(line.Substring(3));
                        waitstart = DateTime.Now;
                        continue;
                    }
                    int code;
                    int.TryParse(line.Split('/')[0], out code);
                    switch (code) {
                        case (int)FileCommands.showdir:
                            fileanswer("1");
                            filelisting(line.Substring(line.IndexOf('/') + 1));
                            break;
                        case (int)FileCommands.searchdir:
                            fileanswer("1");
                            filexfer = false;
                            filesearch(line.Substring(line.IndexOf('/') + 1));
                            break;
                        case (int)FileCommands.beginxfer:
                            fileanswer("1");
                            filexfer = false;
                            if (!isstop3.ab) {
                                filepush(((int)FileCommands.beginxfer).ToString() + "/");
                                filexfer = true;
                            }
                            break;
                        case (int)FileCommands.createdir:
                            fileanswer(filemkdir(line.Length > 3 ? line.Substring(3) : "") ? "1" : "0");
                            break;
                        case (int)FileCommands.beginupload:
                            filerecv(line.Length > 3 ? line.Substring(3) : "");
                            break;
                        case (int)FileCommands.recvfile:
                            filesend(line);
                            break;
                        default:
                            fileanswer("1");
                            break;
                    }
                    waitstart = DateTime.Now;
                }
            } catch (IOException) {
            } catch (SocketException) {
            } catch (ObjectDisposedException) {
            }
        }

        // "end" on push, the client answers "end2"; then answer whatever its send thread still wrote
        void fileend() {
            lock (pushchan) {
                pushchan.streamWriter.WriteLine("end");
                pushchan.streamWriter.Flush();
                string a;
                do { a = filereadline(pushchan); } while (a != null && a != "end2");
            }
            string l;
            while (cmdchan.sock.Poll(1000000, SelectMode.SelectRead) && (l = filereadline(cmdchan)) != null && l != "end2")
                fileanswer("1");
        }

        // "1/" + "/1{virt}" per share at "/", else "/2{folder}" and "/3{file}/{size}" (list bit 4); "1/" if refused
        void filelisting(string vpath) {
            StringBuilder sb = new StringBuilder(((int)FileCommands.showdir).ToString() + "/");
            if (vpath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length == 0) {
                foreach (DirMap dm in account.shares)
                    if ((dm.sid & 7) != 0 && dm.virt.Trim('/').Length > 0)
                        sb.Append("/1" + dm.virt.Trim('/'));
            } else {
                string real = dirsearch2.realpath(vpath, account.shares, 4);
                try {
                    if (real != null) {
                        DirectoryInfo di = new DirectoryInfo(real);
                        StringBuilder sb2 = new StringBuilder(((int)FileCommands.showdir).ToString() + "/");
                        foreach (DirectoryInfo sub in di.GetDirectories())
                            sb2.Append("/2" + sub.Name);
                        foreach (FileInfo fi in di.GetFiles())
                            sb2.Append("/3" + fi.Name + "/" + fi.Length);
                        sb = sb2;
                    }
                } catch (UnauthorizedAccessException) {
                } catch (IOException) {
                }
            }
            stats.Path.Str = vpath;
            filepush(sb.ToString());
        }

        // "4/" + "\{type}{vpath}/{name}/{size}" per hit of the account's searches inside a share with the list bit
        void filesearch(string query) {
            dirmaps listed = new dirmaps();
            foreach (DirMap dm in account.shares)
                if ((dm.sid & 4) != 0)
                    listed.Add(dm);
            fileinfos1 results = new fileinfos1();
            foreach (foldersearch fs in account.searches) {
                int depth;
                int.TryParse(fs.depth, out depth);
                dirsearch2.dosearch(query, fs.foldname, depth, 0, listed, results);
            }
            StringBuilder sb = new StringBuilder(((int)FileCommands.searchdir).ToString() + "/");
            foreach (fileinfo fi in results)
                if (fi.path.Length > 0)
                    sb.Append("\\" + fi.type + fi.path + "/" + fi.name + "/" + fi.size);
            filepush(sb.ToString());
        }

        // "6/2{vpath}": one command answer
        bool filemkdir(string vpath) {
            string real = dirsearch2.realpath(vpath, account.shares, 2);
            try {
                if (real != null) {
                    Directory.CreateDirectory(real);
                    return true;
                }
            } catch (UnauthorizedAccessException) {
            } catch (IOException) {
            }
            return false;
        }

        // "5/3{vpath}/{name}:{length}": push "011" (or "0", then one command answer), frames on the command
        // socket until length or a "21" frame, then one command answer. A server stop writes "21" on command;
        // a client that finished without seeing it reads that "21" as its answer, so none follows.
        void filerecv(string target) {
            int colon = target.LastIndexOf(':');
            long length = 0;
            FileStream fs = null;
            try {
                if (colon >= 0 && long.TryParse(target.Substring(colon + 1), out length)) {
                    string real = dirsearch2.realpath(target.Substring(0, colon), account.shares, 2);
                    if (real != null)
                        fs = new FileStream(real, FileMode.Create, FileAccess.Write, FileShare.Read);
                }
            } catch (UnauthorizedAccessException) {
            } catch (IOException) {
            }
            lock (pushchan) {
                pushchan.streamWriter.WriteLine(fs == null ? "0" : "011");
                pushchan.streamWriter.Flush();
            }
            if (fs == null) {
                fileanswer("1");
                return;
            }
            bool sent21 = false, got21 = false;
            using (fs) {
                stats.Path.Str = target.Substring(0, colon);
                long got = 0;
                fileprogbytes = 0;
                fileprogtime = DateTime.Now;
                byte[] head = new byte[8], data = new byte[60000];
                while (got < length && !got21) {
                    if (!sent21 && (sendstopul || isstop3.ab)) {
                        fileanswer("21");
                        sent21 = true;
                    }
                    int len;
                    if (!filereadexact(cmdchan, head, 8) || !int.TryParse(Encoding.ASCII.GetString(head, 2, 6).TrimEnd('\0'), out len) || len < 0)
                        throw new IOException("upload frame lost");
                    if (len > data.Length)
                        data = new byte[len];
                    if (!filereadexact(cmdchan, data, len))
                        throw new IOException("upload frame lost");
                    fs.Write(data, 0, len);
                    got += len;
                    got21 = Encoding.ASCII.GetString(head, 0, 2) == "21";
                    fileprogress(got, length, false);
                }
                fileprogress(got, length, true);
            }
            if (got21)
                filexfer = false;
            if (!sent21 || got21)
                fileanswer("1");
        }

        // "2/{startpos}/{path}/{subdir}/{name}": command "011" and the length, frames on push from startpos
        // ("21" on the frame that stops: the client's "21" line on push, or isstopdl/isstopdl2/isstop3),
        // then one command answer. A refusal is two command lines.
        void filesend(string line) {
            int slash = line.IndexOf('/', 2);
            long startpos = 0;
            FileStream fs = null;
            try {
                if (slash > 2 && long.TryParse(line.Substring(2, slash - 2), out startpos)) {
                    string real = dirsearch2.realpath(line.Substring(slash + 1), account.shares, 1);
                    if (real != null)
                        fs = new FileStream(real, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
            } catch (UnauthorizedAccessException) {
            } catch (IOException) {
            }
            if (fs == null) {
                fileanswer("0");
                fileanswer("0");
                return;
            }
            bool stop = false;
            using (fs) {
                long length = fs.Length, done = startpos;
                fileanswer("011");
                fileanswer(length.ToString());
                stats.Path.Str = line.Substring(slash + 1);
                fileprogbytes = startpos;
                fileprogtime = DateTime.Now;
                byte[] data = new byte[60000];
                if (startpos < length)
                    fs.Position = startpos;
                lock (pushchan) {
                    while (done < length && !stop) {
                        while (pushchan.sock.Poll(0, SelectMode.SelectRead)) {
                            string l = filereadline(pushchan);
                            if (l == null)
                                throw new IOException("push channel closed");
                            stop = stop || l == "21";
                        }
                        stop = stop || isstopdl || isstopdl2 || isstop3.ab;
                        int n = fs.Read(data, 0, (int)Math.Min(data.Length, length - done));
                        if (n <= 0)
                            break;
                        byte[] head = Encoding.ASCII.GetBytes((stop ? "21" : "12") + n.ToString("D6"));
                        pushchan.netStream.Write(head, 0, head.Length);
                        pushchan.netStream.Write(data, 0, n);
                        done += n;
                        fileprogress(done, length, false);
                    }
                }
                fileprogress(done, length, true);
            }
            if (stop)
                filexfer = false;
            fileanswer("1");
        }

        // the activity view's rate and percent, once a second and at the end
        void fileprogress(long done, long total, bool end) {
            double secs = (DateTime.Now - fileprogtime).TotalSeconds;
            if (!end && secs < 1)
                return;
            stats.setfileprogress(end ? "" : string.Format("{0:0.00} KB/s", (done - fileprogbytes) / secs / 1000), total > 0 ? (int)(done * 100 / total) : 100);
            fileprogbytes = done;
            fileprogtime = DateTime.Now;
        }

        void fileanswer(string s) {
            cmdchan.streamWriter.WriteLine(s);
            cmdchan.streamWriter.Flush();
        }

        // one push line and its answer; a "21" or "affirmN" left over from the transfer mode is skipped
        void filepush(string s) {
            lock (pushchan) {
                pushchan.streamWriter.WriteLine(s);
                pushchan.streamWriter.Flush();
                string a;
                do { a = filereadline(pushchan); } while (a != null && (a == "21" || a.StartsWith("affirm")));
                if (a == null)
                    throw new IOException("push answer lost");
            }
        }

        // one line (UTF-8, CR LF or LF); null at the end of the stream or when filewait gives up
        string filereadline(commObjects c) {
            List<byte> bytes = new List<byte>();
            byte[] one = new byte[1];
            while (true) {
                if (!filewait(c) || c.netStream.Read(one, 0, 1) <= 0)
                    return null;
                if (one[0] == (byte)'\n')
                    return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
                bytes.Add(one[0]);
            }
        }

        bool filereadexact(commObjects c, byte[] buf, int n) {
            for (int got = 0, r; got < n; got += r) {
                if (!filewait(c) || (r = c.netStream.Read(buf, got, n - got)) <= 0)
                    return false;
            }
            return true;
        }

        // waits for data, polling; once isstop3 is set it gives up after 5 s of silence
        bool filewait(commObjects c) {
            DateTime start = DateTime.Now;
            while (!c.sock.Poll(100000, SelectMode.SelectRead))
                if (isstop3.ab && (DateTime.Now - start).TotalSeconds > 5)
                    return false;
            return true;
        }
    }
}
