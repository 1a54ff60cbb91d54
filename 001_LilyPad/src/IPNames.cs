namespace LilyPad {
    using System;
    using System.Text;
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

        public static IPNames GetIPNames(string str2) {
            IPNames ipnames1 = new IPNames();
            foreach (string li in str2.Split('|')) {
                string[] info = li.Split(new char[] { ':' }, 4);
                if (info.Length > 3)
                    ipnames1.Add(new IPName(info[0], info[1], info[2], info[3]));
            }
            return ipnames1;
        }
    }
}
