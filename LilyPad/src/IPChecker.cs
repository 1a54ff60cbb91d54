/*
 * Two static network checks: whether a dotted IPv4 string lies in a private range, and whether a
 * local port is in use by a TCP connection.
 */
namespace LilyPad {
using System;
    using System.Net.NetworkInformation;

    public class IPChecker
    {
        public static bool islocalchecker(string ip)
        {
            int firstindex = ip.IndexOf(".");
            int secondindex = ip.IndexOf(".", firstindex + 1);
            string str1 = ip.Substring(0,firstindex);
            string str2 = ip.Substring(firstindex+1,secondindex - firstindex - 1);
            int num1 = int.Parse(str1);
            int num2 = int.Parse(str2);

            if (num1 == 10 || (num1 == 172 && num2 >= 16 && num2 <= 31) || (num1 == 192 && num2 == 168))
                return true;
            return false;
        }

        public static bool isusedport(int port)
        {
            IPGlobalProperties ipgp = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpinfos = ipgp.GetActiveTcpConnections();
            // GetActiveTcpConnections lists connections, not listeners, so a port that is only
            // listening is not matched here.
            foreach (TcpConnectionInformation tci in tcpinfos)
            {
                if (tci.LocalEndPoint.Port == port)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
