/*
 * Returns the last IPv4 address in the DNS entry for the local host name. It returns an empty
 * string when no listed address is IPv4.
 */
namespace LilyPad {
    using System.Net.Sockets;
    using System.Net;
    
    public class getlocalip {
        public static string get() {//ANY IP
            IPHostEntry ipentry;
            string str = "";
            ipentry = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in ipentry.AddressList) {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                    str = ip.ToString();
            }
            return str;
        }
    }
}
