namespace LilyPad {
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
        public Mutex gm3;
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

        public void Beta() {
        }
    }
}
