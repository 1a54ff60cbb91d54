namespace LilyPad {
    using System.Threading;

    public class SrvrSleepCheck {
        private int secs;

        public SrvrSleepCheck(int secs) {
            this.secs = secs * 1000;
        }

        public void Beta() {
            Thread.Sleep(secs);
        }
    }
}
