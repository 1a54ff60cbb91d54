/*
 * Event arguments that carry a single boolean, toqueue, to handlers.
 */
namespace LilyPad {
using System;
    
    public class RecvModeEventArgs : EventArgs {
        public bool toqueue;

        public RecvModeEventArgs(bool toqueue) {
            this.toqueue = toqueue;
        }
    }
}
