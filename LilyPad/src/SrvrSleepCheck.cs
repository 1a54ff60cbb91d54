/*
 * Blocks the calling thread for a delay given in seconds, stored as milliseconds; e.g. 5 gives
 * 5000.
 */
namespace LilyPad {
    using System.Threading;

    public class SrvrSleepCheck {
        private int msecs;

        public SrvrSleepCheck(int secs) {
            this.msecs = secs * 1000;
        }

        public void Beta() {
            Thread.Sleep(msecs);
        }
    }
}
