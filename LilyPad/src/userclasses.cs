/*
 * Collection of user classes that can be searched by login and converted to and from a text form.
 * MakeString writes classname:uname:pass:sid records joined by "|". GetUserClasses reads that same
 * shape back, so any colon or bar inside a value shifts the fields.
 */
namespace LilyPad {
using System;
    using System.Linq;
    using System.Text;
    using System.Collections.ObjectModel;


    public class userclasses : ObservableCollection<userclass> {

        /// <summary>
        /// Returns the first class whose login name and password both match exactly, or null.
        /// </summary>
        public userclass FindClass(string uname, string pass) {
            foreach (userclass uc in Items) {
                if (uc.login.uname == uname && uc.login.pass == pass)
                    return uc;
            }
            return null;
        }

        public string MakeString() {
            StringBuilder sb1 = new StringBuilder();
            // toggle puts the "|" separator before every record except the first; e.g. two classes
            // give "a:u:p:1|b:v:q:0".
            bool toggle = true;

            foreach (userclass uclass in Items) {
                if (toggle)
                    toggle = false;
                else
                    sb1.Append("|");
                sb1.Append(uclass.classname + ":" + uclass.login.uname + ":" + uclass.login.pass + ":" + uclass.sid);
            }
            return sb1.ToString();
        }

        public static userclasses GetUserClasses(string str) {
            userclasses classes = new userclasses();
            string[] lines = str.Split('|');
            string[] items;
            userclass uclass;
            bool toggle;
            string[] info;
            foreach (string li in lines) {
                // Segments of seven characters or fewer are skipped. Longer ones are split on
                // commas, and only the first comma part is read as colon fields.
                if (li.Length > 7) {
                    items = li.Split(',');
                    uclass = new userclass();
                    toggle = true;
                    foreach (string item in items) {
                        if (toggle) {
                            info = item.Split(':');
                            // With fewer than four colon fields the class is still added with its
                            // defaults, and int.Parse throws when the sid text is not numeric.
                            if (info.Length > 3) {
                                uclass.classname = info[0];
                                uclass.login.uname = info[1];
                                uclass.login.pass = info[2];
                                uclass.sid = (byte)int.Parse(info[3]);
                            }
                            toggle = false;
                        }
                    }
                    classes.Add(uclass);
                }
            }
            return classes;
        }
    }
}
