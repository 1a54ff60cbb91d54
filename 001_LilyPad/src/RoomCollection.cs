namespace LilyPad {
using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Threading;
    using System.Windows.Controls;
    
    public class roomcollection : ObservableCollection<roomInfo> {
        public Dispatcher uidispatcher;
        public Window1 parentwnd;
        public SrvrChatConn srvchatconn;


        public SrvrGroupStats getGroup(string roomname, SrvrUserStats seluser) {
            foreach (roomInfo rmi in Items) {
                if (rmi.roomname == roomname) {
                    foreach (SrvrGroupStats p in rmi.groups) {
                        if (p.users.Contains(seluser))
                            return p;
                    }
                    break;
                }
            }
            return null;
        }

        public roomInfo getRoom(string roomname) {
            foreach (roomInfo ri in Items) {
                if (ri.roomname == roomname) {
                    return ri;
                }
            }
            return null;
        }


        public SrvrUserStats finduserinroom(roomInfo room1, string uname) {
            foreach (SrvrGroupStats sgs in room1.groups) {
                foreach (SrvrUserStats sus in sgs.users) {
                    if (sus.dispuname.str == uname)
                        return sus;
                }
            }
            return null;
        }

        public bool findifoperator(string roomname1, string uname) {
            roomInfo room = getRoom(roomname1);
            if (room != null) {
                foreach (SrvrGroupStats sgs in room.groups) {
                    foreach (SrvrUserStats sus in sgs.users) {
                        if (sus.dispuname.str == uname) {
                            foreach (userclass uc in room.classes) {
                                if (uc.classname == sgs.classname) {
                                    if ((uc.sid & (int)(userstats.IsOp)) > 0)
                                        return true;
                                    else
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// official kick
        /// official ban
        /// </summary>
        /// <param name="msgs2"></param>
        /// <param name="roomname"></param>
        /// <param name="uname"></param>
        /// <param name="isban"></param>
        /// <param name="servernum"></param>
        public void kickuser(Dictionary<int, Dictionary<int, commObjects>> msgs2, string roomname, string uname, bool isban, int servernum) {
            roomInfo amyroom = getRoom(roomname);
            if (amyroom != null) {
                SrvrUserStats asus = finduserinroom(amyroom, uname);
                if (asus != null) {
                    foreach (SrvrGroupStats sgs1 in amyroom.groups) {
                        foreach (SrvrUserStats sus in sgs1.users) {
                            if ((sus.threadnum != asus.threadnum) || (sus.servernum != asus.servernum)) {
                                if (sus.servernum == servernum) {
                                    SrvrUser.send(msgs2[sus.servernum][sus.threadnum], ((int)comm.yourkickedout).ToString() + "/" + roomname + "/" + uname);
                                }
                            }
                        }
                    }


                    foreach (SrvrGroupStats sgs in amyroom.groups) {
                        if (sgs.users.Contains(asus))
                            sgs.Users.Remove(asus);
                    }
                    if (isban) {
                        if (IPChecker.islocalchecker(asus.extip))
                            amyroom.banlist.Add(new IPName(asus.uname.str, asus.domain, asus.intip, ""));
                        else
                            amyroom.banlist.Add(new IPName(asus.uname.str, asus.domain, asus.extip, ""));
                    }
                    if (asus.servernum == servernum) {
                        SrvrUser.send(msgs2[asus.servernum][asus.threadnum], ((int)comm.yourbannedfrmchan).ToString() + "/" + roomname + "/" + asus.dispuname.str);
                    } else {
                        SrvrUser.send(msgs2[asus.servernum][asus.threadnum], "1" + asus.threadnum + "/" + ((int)comm.yourbannedfrmchan).ToString() + "/" + roomname + "/" + asus.dispuname.str);
                    }

                    int totalcnt1 = 0;
                    foreach (SrvrGroupStats sgs in amyroom.groups) {
                        totalcnt1 += sgs.users.Count;
                    }
                    if (totalcnt1 == 0) {
                        Remove(amyroom);
                    }


                    for (int i1 = 0; i1 < asus.Usersrooms.Count; i1++) {
                        StringObject aso1 = asus.Usersrooms[i1];
                        if (aso1.str == roomname) {
                            asus.Usersrooms.RemoveAt(i1);
                            asus.Notify("Usersrooms");
                            break;
                        }
                    }
                }
            }
        }
    }
}
