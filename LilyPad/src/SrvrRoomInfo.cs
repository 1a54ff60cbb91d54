/*
 * Holds a chat room's state: its name, a ban list, user classes with logins and rights bits, and
 * groups that tie connected users to those classes. A room can be built empty, from a name, as a
 * copy of another room, or for a creator. In the creator case the creator is put in a generated
 * admin class, beside an "everyone" class with an empty login. Users join a group through
 * assignusertogroup by matching a class login, and checkUserRights then finds that group's class
 * to test rights bits. mergesettings folds another ban list and class set into this room.
 */
namespace LilyPad {
using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using System.Xml.Serialization;
    
    [Serializable]
    public class roomInfo : IDisposable {
        public List<SrvrGroupStats> groups;
        public string roomname;
        public IPNames banlist;
        public userclasses classes;

        public roomInfo() {
            classes = new userclasses();
            groups = new List<SrvrGroupStats>();
            roomname = "";
            banlist = new IPNames();
        }




        /// <summary>
        /// duplicate room
        /// </summary>
        /// <param name="aroom1"></param>
        public roomInfo(roomInfo aroom1) {
            // classes and banlist are assigned directly rather than rebuilt, while the groups are
            // rebuilt carrying over only each group's class name.
            classes = aroom1.classes;
            groups = new List<SrvrGroupStats>();
            foreach (SrvrGroupStats sgs in aroom1.groups) {
                groups.Add(new SrvrGroupStats(sgs.classname));
            }

            roomname = aroom1.roomname;
            banlist = aroom1.banlist;
        }

        public roomInfo(string roomname) {
            classes = new userclasses();
            groups = new List<SrvrGroupStats>();
            this.roomname = roomname;
            banlist = new IPNames();
        }

        public roomInfo(string channame, SrvrUserStats ustat) {
            byte[] rndbytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(rndbytes);
            // The modulo and offset give a five-digit password from 10000 to 99999; for example, a
            // random value of 123456 gives 123456 % 90000 = 33456, then 43456.
            string adminpw = (10000 + (BitConverter.ToUInt32(rndbytes, 0) % 90000)).ToString();
            userclass adminclass1 = new userclass("admin", new loginpw("admin", adminpw));
            userclass unregclass1 = new userclass("everyone", new loginpw("", ""));
            // The admin's sid adds the three rights values, while "everyone" gets 0, so no rights
            // test on it can pass.
            adminclass1.sid = (int)(userstats.CanKick) + (int)(userstats.CanBan) + (int)(userstats.IsOp);
            unregclass1.sid = 0;

            classes = new userclasses();
            classes.Add(adminclass1);
            classes.Add(unregclass1);
            groups = new List<SrvrGroupStats>();
            // The creator is the first member of the admin group.
            groups.Add(new SrvrGroupStats("admin", ustat));
            groups.Add(new SrvrGroupStats("everyone"));

            roomname = channame;
            banlist = new IPNames();
        }

        public void mergesettings(IPNames newbanlist, userclasses newclasses) {
            bool found;
            // A ban is added only when no existing entry reports IsSame with it, so repeated
            // merges do not duplicate bans.
            foreach (IPName newban in newbanlist) {
                found = false;
                foreach (IPName ban in banlist) {
                    if (ban.IsSame(newban)) {
                        found = true;
                    }
                }
                if (!found)
                    banlist.Add(newban);
            }
            bool ifound;
            foreach (userclass newclass in newclasses) {
                ifound = false;
                foreach (userclass uc in classes) {
                    if (newclass.classname == uc.classname) {
                        ifound = true;
                        // A class already present keeps only the rights bits both sides grant, for
                        // example 7 & 3 = 3; unknown class names are appended.
                        uc.Sid = (byte)(uc.Sid & newclass.Sid);
                    }
                }
                if (!ifound)
                    classes.Add(newclass);
            }
        }

        public bool checkUserRights(SrvrUserStats sus1, int sid1) {
            foreach (SrvrGroupStats sgs in groups) {
                // Only the first group that holds the user is checked; the result is true if its
                // class sid shares any bit with sid1, and false if the user is in no group or the
                // class is missing.
                if (sgs.users.Contains(sus1)) {
                    foreach (userclass uc in classes) {
                        if (uc.classname == sgs.classname) {
                            if ((uc.sid & sid1) > 0)
                                return true;
                            else
                                break;
                        }
                    }
                    break; //not found might be root and not part of organizers
                }
            }
            return false;
        }


        public loginpw getlogin(string inclassname) {
            foreach (userclass uc1 in classes) {
                if (inclassname == uc1.classname) {
                    return uc1.login;
                }
            }

            return null;
        }


        public bool assignusertogroup(SrvrUserStats sus1, string uname, string pass) {
            foreach (userclass uc1 in classes) {

                // The first class whose name and password both match wins; empty credentials match
                // the "everyone" class.
                if (uc1.login.uname == uname && uc1.login.pass == pass) {
                    foreach (SrvrGroupStats sgs in groups) {
                        if (sgs.classname == uc1.classname) {
                            sgs.users.Add(sus1);
                            return true;
                        }
                    }
                    // If no group exists yet for the matched class, one is created with this user
                    // in it.
                    groups.Add(new SrvrGroupStats(uc1.classname, sus1));
                    return true;
                }
            }
            return false;
        }


        public SrvrGroupStats getGroup(SrvrUserStats user1) {
            foreach (SrvrGroupStats sgs in groups) {
                if (sgs.users.Contains(user1))
                    return sgs;
            }
            return null;
        }

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing the classes twice, since the public classes
        /// field is already serialized.
        /// </summary>
        [XmlIgnore]
        public userclasses Classes {
            get {
                return classes;
            }
            set {
                classes = value;
            }
        }



        public int usercount() {
            int tcnt = 0;
            // A user who sits in several groups is counted once per group.
            foreach (SrvrGroupStats sgs in groups) {
                tcnt += sgs.users.Count;
            }
            return tcnt;
        }



        public void Dispose() {

        }
    }
}
