/*
 * Identifies a relay peer by its threadnum and servernum, together with a name and the integer
 * isserver flag.
 */
namespace LilyPad {
    public class relayuser {
        public int threadnum, servernum;
        public string name;
        /// <summary>
        /// 1 yes server user
        /// </summary>
        public int isserver;

        public relayuser(int threadnum, int servernum, string name, int isserver) {
            this.threadnum = threadnum;
            this.servernum = servernum;
            this.name = name;
            this.isserver = isserver;
        }
    }
}
