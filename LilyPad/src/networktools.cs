/*
 * Returns this machine's IPv4 address as text by resolving its own host name. When there are
 * several, the last one listed is returned, and when there are none the result is empty.
 */
using System.Windows;
using System.Net;
using System.Net.Sockets;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.Windows.Controls;


namespace LilyPad {
public static class networktools
{
public static string getLocalIP()
{
IPHostEntry host;
host = Dns.GetHostEntry(Dns.GetHostName());
string tempstr = "";
    foreach (IPAddress ip in host.AddressList)
    {
        if (ip.AddressFamily == AddressFamily.InterNetwork)
        {
            tempstr = ip.ToString();
        }
    }
return tempstr;
}
}

}
