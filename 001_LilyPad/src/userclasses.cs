namespace LilyPad {
using System;
    using System.Linq;
    using System.Text;
    using System.Collections.ObjectModel;


    public class userclasses : ObservableCollection<userclass> {

        public userclass AddUser(string uname, string pass) {
            foreach (userclass uc in Items) {
                if (uc.login.uname == uname && uc.login.pass == pass)
                    return uc;
            }
            return null;
        }

        public string MakeString() {
            StringBuilder sb1 = new StringBuilder();
            bool toggle = true;

            foreach (userclass ipc in Items) {
                if (toggle)
                    toggle = false;
                else
                    sb1.Append("|");
                sb1.Append(ipc.classname + ":" + ipc.login.uname + ":" + ipc.login.pass + ":" + ipc.sid);
            }
            return sb1.ToString();
        }

        public static userclasses GetIPNames(string str2) {
            userclasses liofaownerclasses1 = new userclasses();
            string[] lines = str2.Split('|');
            string[] items;
            userclass ipc;
            bool toggle;
            string[] info;
            foreach (string li in lines) {
                if (li.Length > 7) {
                    items = li.Split(',');
                    ipc = new userclass();
                    toggle = true;
                    foreach (string item in items) {
                        if (toggle) {
                            info = item.Split(':');
                            if (info.Length > 3) {
                                ipc.classname = info[0];
                                ipc.login.uname = info[1];
                                ipc.login.pass = info[2];
                                ipc.sid = (byte)int.Parse(info[3]);
                            }
                            toggle = false;
                        }
                    }
                    liofaownerclasses1.Add(ipc);
                }
            }
            return liofaownerclasses1;
        }
    }
}
