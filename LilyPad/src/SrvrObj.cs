/*
 * Pairs a SrvrUser with a Thread. The ref parameters are only read, and their references are
 * stored in the fields.
 */
namespace LilyPad {
    using System.Threading;
    
    public class SrvrObj {
        public Thread aThread;
        public SrvrUser aUser;

        public SrvrObj(ref SrvrUser aUser, ref Thread aThread) {
            this.aUser = aUser;
            this.aThread = aThread;
        }
    }
}
