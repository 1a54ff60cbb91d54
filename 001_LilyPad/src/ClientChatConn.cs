namespace LilyPad {
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    // The chat client's connection to a chat server.
    public class ClientChatConn : BaseUserConn {
        public Window1 parentwnd;
        public citem connitem;
        public siteinfo selfilesiteinfo;
        public MainChatWindow mainwnd;
        public Dictionary<int, List<string>> msgs;
        public int clientnum;
        public object lock1;
        public List<string> msgbox;
        public StreamWriter swriter;
        public subfolder subfold1;
        public RoomGridCollection roomslist;
        public RoomGridCollection privroomslist;
        public Thread recvThread, sendThread;

        public ClientChatConn(Window1 parentwnd, ref citem connitem, ref siteinfo selfilesiteinfo, MainChatWindow mainwnd,
            ref Dictionary<int, List<string>> msgs, int clientnum, object lock1) {
            this.parentwnd = parentwnd;
            this.connitem = connitem;
            this.selfilesiteinfo = selfilesiteinfo;
            this.mainwnd = mainwnd;
            this.msgs = msgs;
            this.clientnum = clientnum;
            this.lock1 = lock1;
            msgbox = msgs[clientnum];
            roomslist = new RoomGridCollection();
            privroomslist = new RoomGridCollection();
        }

        public override bool connect(bool isstart, object locker) {
            return false;
        }

        public override void disconnect() {
        }

        public void addmsg(string msg) {
        }

        public void addmsg2(string msg) {
        }

        public void addmsg3(string msg) {
        }
    }
}
