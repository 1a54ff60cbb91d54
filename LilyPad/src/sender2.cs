/*
 * Hands one message to a connection's per-client queue and blocks until another thread signals it.
 */
using System.Threading;

namespace LilyPad
{
    public class sender2
    {
        string msg;
        ClientChatConn selconn;
        public sender2(string msg, ClientChatConn selconn)
        {
            this.msg = msg;
            this.selconn = selconn;
        }
        public void run()
        {
            // The queue object is also the monitor, so the stop check and the Add happen under the
            // same lock.
            lock (selconn.msgs[selconn.clientnum])
            {
                if (selconn.isstop.ab)
                    return;
                selconn.msgs[selconn.clientnum].Add(msg);
                // Pulse wakes a thread waiting on the queue, and Wait then releases the lock and
                // blocks this thread until that thread pulses back.
                Monitor.Pulse(selconn.msgs[selconn.clientnum]);
                Monitor.Wait(selconn.msgs[selconn.clientnum]);
            }

        }
    }
}
