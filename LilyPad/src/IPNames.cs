namespace LilyPad {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    [Serializable]
    public class IPNames : ObservableCollection<IPName> {

        public string MakeString() {
            StringBuilder sb1 = new StringBuilder();
            bool toggle = true;

            foreach (IPName ipn in Items) {
                if (toggle)
                    toggle = false;
                else
                    sb1.Append("|");
                sb1.Append(ipn.name + ":" + ipn.domain + ":" + ipn.ip + ":" + ipn.reason);
            }
            return sb1.ToString();
        }

        // An entry bans when every field of name and ip that it fills is equal: an account, an address, or that account from that address.
        public bool isbanned(string uname, params string[] ips) {
            foreach (IPName ipn in new List<IPName>(Items)) {
                if ((ipn.name != "" || ipn.ip != "") && (ipn.name == "" || ipn.name == uname) && (ipn.ip == "" || Array.IndexOf(ips, ipn.ip) >= 0))
                    return true;
            }
            return false;
        }

        public static IPNames GetIPNames(string str) {
            IPNames ipnames1 = new IPNames();
            foreach (string li in str.Split('|')) {
                string[] info = li.Split(new char[] { ':' }, 4);
                if (info.Length > 3)
                    ipnames1.Add(new IPName(info[0], info[1], info[2], info[3]));
            }
            return ipnames1;
        }
    }
}
