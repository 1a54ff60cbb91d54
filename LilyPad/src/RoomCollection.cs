/*
 * Observable list of rooms, each holding groups of users, with lookups by room name and by user,
 * an operator check, and a kick or ban routine. The kick routine notifies the other members over
 * the channel map, removes the target, can record a ban, and drops a room once it is empty. Names
 * are matched exactly, and each lookup returns the first hit, or null or false.
 */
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


        /// <summary>
        /// Returns the group in the named room whose users include seluser. The break stops after
        /// the first room with that name, so null also results when that room lacks the user.
        /// </summary>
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


        /// <summary>
        /// Matches uname against each user's display name, dispuname.str, going through the groups
        /// in order.
        /// </summary>
        public SrvrUserStats finduserinroom(roomInfo room, string uname) {
            foreach (SrvrGroupStats sgs in room.groups) {
                foreach (SrvrUserStats sus in sgs.users) {
                    if (sus.dispuname.str == uname)
                        return sus;
                }
            }
            return null;
        }

        /// <summary>
        /// A user is an operator when the room class whose classname equals their group's classname
        /// has the IsOp bit set in sid. Only the first class with that name is tested before the
        /// break.
        /// </summary>
        public bool findifoperator(string roomname, string uname) {
            roomInfo room = getRoom(roomname);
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
        /// <param name="channels"></param>
        /// <param name="roomname"></param>
        /// <param name="uname"></param>
        /// <param name="isban"></param>
        /// <param name="servernum"></param>
        public void kickuser(Dictionary<int, Dictionary<int, commObjects>> channels, string roomname, string uname, bool isban, int servernum) {
            roomInfo room = getRoom(roomname);
            if (room != null) {
                SrvrUserStats target = finduserinroom(room, uname);
                if (target != null) {
                    foreach (SrvrGroupStats sgs1 in room.groups) {
                        foreach (SrvrUserStats sus in sgs1.users) {
                            // The target is skipped by its threadnum and servernum pair, and only
                            // users on the given servernum are sent code/room/uname.
                            if ((sus.threadnum != target.threadnum) || (sus.servernum != target.servernum)) {
                                if (sus.servernum == servernum) {
                                    SrvrUser.send(channels[sus.servernum][sus.threadnum], ((int)comm.yourkickedout).ToString() + "/" + roomname + "/" + uname);
                                }
                            }
                        }
                    }


                    foreach (SrvrGroupStats sgs in room.groups) {
                        if (sgs.users.Contains(target))
                            sgs.Users.Remove(target);
                    }
                    if (isban) {
                        // When the external IP is in a private range, the ban records the internal
                        // IP; otherwise it records the external one.
                        if (IPChecker.islocalchecker(target.extip))
                            room.banlist.Add(new IPName(target.uname.str, target.domain, target.intip, ""));
                        else
                            room.banlist.Add(new IPName(target.uname.str, target.domain, target.extip, ""));
                    }
                    // A target on this server gets the plain message. A target on another server
                    // gets it prefixed with "1" and its threadnum.
                    if (target.servernum == servernum) {
                        SrvrUser.send(channels[target.servernum][target.threadnum], ((int)comm.yourbannedfrmchan).ToString() + "/" + roomname + "/" + target.dispuname.str);
                    } else {
                        SrvrUser.send(channels[target.servernum][target.threadnum], "1" + target.threadnum + "/" + ((int)comm.yourbannedfrmchan).ToString() + "/" + roomname + "/" + target.dispuname.str);
                    }

                    // Counts the users left across all groups; a room with zero users is removed
                    // from this collection.
                    int totalcnt = 0;
                    foreach (SrvrGroupStats sgs in room.groups) {
                        totalcnt += sgs.users.Count;
                    }
                    if (totalcnt == 0) {
                        Remove(room);
                    }


                    // Removes only the first entry naming this room, then calls Notify with
                    // "Usersrooms".
                    for (int i1 = 0; i1 < target.Usersrooms.Count; i1++) {
                        StringObject aso1 = target.Usersrooms[i1];
                        if (aso1.str == roomname) {
                            target.Usersrooms.RemoveAt(i1);
                            target.Notify("Usersrooms");
                            break;
                        }
                    }
                }
            }
        }
    }
}
