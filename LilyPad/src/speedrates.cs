/*
 * Holds transfer-rate figures, bytes read, file length and a start time. The ref parameters are
 * only read, and each value is copied into a field, so later changes on either side stay apart.
 */
namespace LilyPad {
using System;
    
    public class speedrates {
        public long ratetemp, ratefinal, totalread, filelength;
        public DateTime dtstart;

        /// <summary>
        /// This overload leaves totalread and filelength at 0 and dtstart at its default.
        /// </summary>
        public speedrates(ref long ratetemp, ref long ratefinal) {
            this.ratetemp = ratetemp;
            this.ratefinal = ratefinal;
        }


        public speedrates(ref long ratetemp, ref long ratefinal, ref long totalread,
                ref long filelength, ref DateTime dtstart) {
            this.ratefinal = ratefinal;
            this.ratetemp = ratetemp;
            this.totalread = totalread;
            this.dtstart = dtstart;
            this.filelength = filelength;
        }
    }
}
