/*
 * Removes disconnected users and relay links from a server's shared state. Beta starts a SrvrRecv
 * receiver on its own thread and hands it the shared user, room, message and channel collections.
 * It then loops, waiting to be pulsed on stopList. After each pulse it holds one of the per-user
 * mutexes, takes the first item number on stopList, finds the matching SrvrObj and clears its
 * state by mode: chat users leave their rooms and the other members are told, file users lose
 * their stats entry, and relay links lose every user they carried plus their message, channel and
 * port entries. Once isstop is set, the loop ends, isstop2 tells the receiver to stop, and Beta
 * joins its thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives ;
using System.Windows.Documents ;
using System.Windows.Threading ;
using System.Windows.Media.Effects;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using WMPLib;

namespace LilyPad
{
    /// <summary>
    /// Holds references to state shared with the rest of the server, and runs the cleanup loop in
    /// Beta.
    /// </summary>
    public class SrvrBase
    {
        /// <summary>
        /// Per-user mutexes; the cleanup loop holds one of them while it edits shared state, and a
        /// departing user's mutex is taken out of this list.
        /// </summary>
        List<Mutex> usermutexes;
        Mutex gm2;
        StringObject sitename;
        StringObject welcomemsg;
        StreamWriter sw_baselog;
        int initPort;
        int begPort;
        int endPort;
        int maxUsers;
        /// <summary>
        /// Outer stop flag, read at the top of each loop pass and again after each wake-up in Beta.
        /// </summary>
        public bbox isstop;
        /// <summary>
        /// Stop flag handed to SrvrRecv; Beta sets it only after its own loop has ended.
        /// </summary>
        public bbox isstop2;
        smode serverMode;
        SrvrRecv srvrRecv;
        serviceInfo srvrInfo;
        public List<SrvrObj> srvrObjects;
        /// <summary>
        /// Queue of item numbers waiting for cleanup; only the head entry is handled per wake-up,
        /// and it is removed afterwards whether or not a SrvrObj matched it.
        /// </summary>
        public List<ibox> stopList;
        public SrvrUserStats1 userStats;
        
        List<networks> relaynetworks, chatnetworks;
        fileuserrights uRights;
        IPNames ipbans;
        serverForm parentForm;
        List<int> actPorts, userNums;
        /// <summary>
        /// Outgoing message lists keyed first by server number, then by thread number; for relay
        /// entries, thread slot 0 holds the relay's own queue.
        /// </summary>
        Dictionary<int, Dictionary<int, List<string>>> msgs;
        /// <summary>
        /// Send channels keyed the same way as msgs, server number then thread number.
        /// </summary>
        Dictionary<int, Dictionary<int, commObjects>> channels;
        Thread aRecv, srvrInfoThread;
        roomcollection rooms;
        List<int> actRelays;
        
        List<relayconninfo> relayconns;
        /// <summary>
        /// This server's own number, compared with each user's servernum to tell local members from
        /// members on other servers.
        /// </summary>
        ibox localnum;
        List<ibox> itemnums;
        int procnum;
        Window1 srvrwnd;
        object suslocker;
        BaseUserConn domain;
        ServerRelayWindow relaywnd;
        ringsites ringsites1;
        object locker9;
        /// <summary>
        /// Only stores what it is given; the lists and dictionaries are the caller's instances, so
        /// removals made later in Beta are seen by every other holder of them.
        /// </summary>
        public SrvrBase(StringObject sitename, StringObject welcomemsg, ref SrvrUserStats1 userStats, ref roomcollection rooms, 
            ref IPNames ipbans, int initPort, int begPort, int endPort, int maxUsers, 
            smode serverMode, ref bbox isstop, ref List<ibox> stopList, ref fileuserrights uRights, 
            ref Dictionary<int, Dictionary<int, List<string>>> msgs, ref List<int> actRelays, ref List<relayconninfo> relayconns, ref ibox localnum,
            ref ServerRelayWindow relaywnd, ringsites ringsites1, ref Dictionary<int, Dictionary<int, commObjects>> channels, ref object locker9, Window1 srvrwnd, ref List<Mutex> usermutexes, ref Mutex gm2)
        {
            this.usermutexes = usermutexes;
            this.gm2 = gm2;
            this.channels = channels;
            this.sitename = sitename;
            this.welcomemsg = welcomemsg;
            this.msgs = msgs;
            this.initPort = initPort;
            this.begPort = begPort;
            this.endPort = endPort;
            this.maxUsers = maxUsers;
            this.isstop = isstop;
            this.serverMode = serverMode;
            // These collections are created here rather than passed in; they are shared with
            // SrvrRecv through its constructor in Beta.
            srvrObjects = new List<SrvrObj>();
            this.stopList = stopList;
            this.userStats = userStats;
            relaynetworks = new List<networks>();
            chatnetworks = new List<networks>();
            actPorts = new List<int>();
            userNums = new List<int>();
            itemnums = new List<ibox>();
            this.rooms = rooms;
            this.uRights = uRights;
            this.ipbans = ipbans;
            this.actRelays = actRelays;
            this.relayconns = relayconns;
            this.localnum = localnum;
            this.srvrwnd = srvrwnd;
            this.relaywnd = relaywnd;
            this.ringsites1 = ringsites1;
            this.locker9 = locker9;
        }
        


      

        /// <summary>
        /// Blocks the calling thread for the server's lifetime and returns only after isstop is
        /// set, the loop exits and the receiver thread has finished.
        /// </summary>
        public void Beta()
        {


            // A fresh flag on each call, so a receiver from a previous run cannot be stopped or
            // restarted by this one.
            isstop2 = new bbox(false);
            object locker = new object();
            // The receiver gets the same collection references this class edits, so users it adds
            // are the ones this loop later removes; the locker it receives is a new object local
            // to this call.
            srvrRecv = new SrvrRecv(sitename, welcomemsg, ref srvrObjects, ref userStats, ref relaynetworks, ref chatnetworks, ref uRights, ref ipbans, 
                ref stopList, initPort, begPort, endPort, maxUsers, ref isstop2, serverMode,
                ref parentForm, ref userNums, ref actPorts, ref msgs, ref rooms, ref actRelays,
                ref relayconns, ref localnum, ref itemnums, ref relaywnd, ref ringsites1, ref channels, ref locker, ref usermutexes, ref gm2);
            aRecv = new Thread(srvrRecv.Beta);
            // The empty loop that follows spins until the receiver thread reports alive, so the
            // cleanup loop never starts ahead of it.
            aRecv.Start();
            while (!aRecv.IsAlive) ;


            // isstop is checked again after each wake-up, so a pulse sent only to stop the server
            // skips the cleanup work.
            while (!isstop.ab)
            {
                lock (stopList)
                {
                    // Monitor.Wait releases the stopList lock while waiting and takes it back when
                    // another thread pulses stopList; each pulse leads to at most one item being
                    // processed.
                    Monitor.Wait(stopList);
                    if (!isstop.ab)
                    {
                        // WaitAny returns the index of whichever per-user mutex it acquired; that
                        // mutex is held for the whole cleanup below and released at the end.
                        Mutex held = usermutexes[WaitHandle.WaitAny(usermutexes.ToArray())];
                        // An empty stopList after a pulse means there is nothing to remove, and
                        // only the mutex is released.
                        if (0 < stopList.Count)
                        {

                            // Finds the SrvrObj whose item number is the head of stopList; the
                            // loop breaks after the first match.
                            for (int a = 0; a < srvrObjects.Count; a++)
                            {
                                if (srvrObjects[a].aUser.itemnum == stopList[0])
                                {

                                    // Chat users belong to this server, so they are matched in
                                    // userStats by this connection's own server number and thread
                                    // number.
                                    if (srvrObjects[a].aUser.serverMode == smode.chat)
                                    {
                                        // b is advanced only when nothing is removed, because
                                        // RemoveItemAt shifts the next entry into slot b.
                                        for (int b = 0; b < userStats.Count; )
                                        {
                                            SrvrUserStats sus = userStats[b];
                                            // A user is identified by the pair (servernum,
                                            // threadnum); matching only threadnum would also catch
                                            // users with the same thread number on other servers.
                                            if (sus.threadnum == srvrObjects[a].aUser.useNum && srvrObjects[a].aUser.selfnum == sus.servernum)
                                            {
                                                
                                                // For each room the user joined, every other member
                                                // is told of the departure before the user is taken
                                                // out of the room's groups.
                                                foreach (StringObject roomname in userStats[b].usersrooms)
                                                {
                                                    for (int c = 0; c < rooms.Count; c++)
                                                    {
                                                        if (rooms.Count > 0 && rooms.Count > c)
                                                        {
                                                            roomInfo ri = rooms[c];
                                                            if (ri.roomname == roomname.str)
                                                            {
                                                                for (int d = 0; d < ri.groups.Count; d++)
                                                                {
                                                                    
                                                                    for (int e = 0; e < ri.groups[d].users.Count; e++)
                                                                    {
                                                                        SrvrUserStats member = ri.groups[d].users[e];
                                                                        // Skips the departing user, so the removal notice
                                                                        // goes only to the other members.
                                                                        if (srvrObjects[a].aUser.selfnum != member.servernum || member.threadnum != srvrObjects[a].aUser.useNum)
                                                                        {
                                                                            // Members on this server get the bare notice;
                                                                            // members on another server get it through that
                                                                            // server's channel with an addressing prefix.
                                                                            if (member.servernum == localnum.num)
                                                                            {
                                                                                // Payload is the removeuser code, room name and
                                                                                // display name joined by slashes, e.g. code N, room
                                                                                // lobby, name guest gives "N/lobby/guest".
                                                                                SrvrUser.send(channels[member.servernum][member.threadnum], ((int)MsgMode.chat.removeuser).ToString() + "/" + ri.roomname + "/" + sus.dispuname.str);
                                                                            }
                                                                            else
                                                                            {
                                                                                // The prefix is "1" followed by the member's thread
                                                                                // number with no separator, so thread 3 and the
                                                                                // example above give "13N/lobby/guest"… more exactly
                                                                                // "13/N/lobby/guest", since a slash follows the
                                                                                // thread number.
                                                                                SrvrUser.send(channels[member.servernum][member.threadnum], "1" + member.threadnum + "/" + ((int)MsgMode.chat.removeuser).ToString() + "/" + ri.roomname + "/" + sus.dispuname.str);
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                // i2 is not advanced after RemoveAt, because the
                                                                // next group shifts into slot i2; groups left empty
                                                                // are dropped.
                                                                for (int i2 = 0; i2 < ri.groups.Count; )
                                                                {
                                                                    if (ri.groups[i2].users.Contains(sus))
                                                                    {
                                                                        ri.groups[i2].users.Remove(sus);
                                                                        if (ri.groups[i2].users.Count == 0)
                                                                        {
                                                                            ri.groups.RemoveAt(i2);
                                                                        }
                                                                        else
                                                                        {
                                                                            i2++;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        i2++;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                

                                                // Network entries count users per external IP: the
                                                // count drops by one, and the entry is removed when
                                                // the last user leaves.
                                                foreach (networks net in relaynetworks)
                                                {
                                                    if (net.ipaddress == userStats[b].extip)
                                                    {
                                                        if (net.count <= 1)
                                                        {
                                                            relaynetworks.Remove(net);
                                                        }
                                                        else
                                                        {
                                                            net.count -= 1;
                                                        }
                                                        // Leaving the foreach right after the change
                                                        // matters, because continuing to enumerate a List
                                                        // after Remove would throw.
                                                        break;
                                                    }
                                                }

                                                foreach (networks net in chatnetworks)
                                                {
                                                    if (net.ipaddress == userStats[b].extip)
                                                    {
                                                        if (net.count <= 1)
                                                        {
                                                            chatnetworks.Remove(net);
                                                        }
                                                        else
                                                        {
                                                            net.count -= 1;
                                                        }
                                                        break;
                                                    }
                                                }

                                                // Removes only this user's thread slot, leaving the
                                                // server-level dictionaries for other users.
                                                msgs[srvrObjects[a].aUser.selfnum].Remove(srvrObjects[a].aUser.useNum);
                                                channels[srvrObjects[a].aUser.selfnum].Remove(srvrObjects[a].aUser.useNum);
                                                // Every connected relay gets a removeuser notice in
                                                // its slot-0 queue, e.g. server 2, thread 7 gives
                                                // "R/2/7/" with R as the relay removeuser code.
                                                foreach (relayconninfo rci in relayconns)
                                                {
                                                    msgs[rci.num][0].Add(((int)MsgMode.relay.removeuser).ToString() + "/" + sus.servernum + "/" + sus.threadnum + "/");
                                                }
                                                
                                                // The entry is removed last, after every step above
                                                // has read from sus.
                                                userStats.RemoveItemAt(b);
                                            }
                                            else
                                            {
                                                b++;
                                            }
                                        }
                                    }
                                    else if (srvrObjects[a].aUser.serverMode == smode.file)
                                    {
                                        // A file user has no rooms or networks to update; only the
                                        // first matching stats entry is removed.
                                        for (int b = 0; b < userStats.Count; b++)
                                        {
                                            SrvrUserStats sus = userStats[b];
                                            if (sus.threadnum == srvrObjects[a].aUser.useNum && srvrObjects[a].aUser.selfnum == sus.servernum)
                                            {
                                                userStats.RemoveItem2(sus);
                                                break;
                                            }
                                        }
                                    }
                                    else if (srvrObjects[a].aUser.serverMode == smode.relay)
                                    {
                                        // A relay link carries many users, so every stats entry
                                        // whose servernum equals the relay's number is removed.
                                        for (int b = 0; b < userStats.Count; )
                                        {
                                            

                                            // Users are matched only by server number here, so
                                            // each user reached through this relay is removed.
                                            if (userStats[b].servernum == srvrObjects[a].aUser.relaynum)
                                            {
                                                for (int c = 0; c < userStats[b].usersrooms.Count; c++)
                                                {
                                                    StringObject roomname = userStats[b].usersrooms[c];
                                                    for (int d = 0; d < rooms.Count; d++)
                                                    {
                                                        roomInfo ri = rooms[d];

                                                        if (roomname.str == ri.roomname)
                                                        {
                                                            for (int e = 0; e < rooms[d].groups.Count; e++)
                                                            {
                                                                for (int f = 0; f < rooms[d].groups[e].users.Count; f++)
                                                                {
                                                                    // Only members on this server are notified directly;
                                                                    // members on other servers are not sent anything in
                                                                    // this branch.
                                                                    if (rooms[d].groups[e].users[f].servernum == localnum.num)
                                                                    {
                                                                        // Excludes the departing user itself from the
                                                                        // notice, using the same (servernum, threadnum)
                                                                        // pair.
                                                                        if (rooms[d].groups[e].users[f].threadnum != userStats[b].threadnum || userStats[b].servernum != rooms[d].groups[e].users[f].servernum)
                                                                        {
                                                                            SrvrUser.send(channels[rooms[d].groups[e].users[f].servernum][rooms[d].groups[e].users[f].threadnum], ((int)MsgMode.chat.removeuser).ToString() + "/" + roomname + "/" + userStats[b].dispuname.str);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // Both e and f advance only when nothing is removed,
                                                            // because RemoveAt shifts later items into the
                                                            // current index; a group emptied by the removal is
                                                            // dropped.
                                                            for (int e = 0; e < rooms[d].groups.Count; )
                                                            {
                                                                for (int f = 0; f < rooms[d].groups[e].users.Count; )
                                                                {
                                                                    if (rooms[d].groups[e].users[f].servernum == userStats[b].servernum
                                                                        && rooms[d].groups[e].users[f].threadnum == userStats[b].threadnum)
                                                                    {
                                                                        rooms[d].groups[e].Users.RemoveAt(f);
                                                                    }
                                                                    else
                                                                    {
                                                                        f++;
                                                                    }
                                                                }

                                                                if (rooms[d].groups[e].users.Count == 0)
                                                                {
                                                                    rooms[d].groups.RemoveAt(e);
                                                                }
                                                                else
                                                                {
                                                                    e++;
                                                                }
                                                            }

                                                            // Recomputes the room's user count after members and
                                                            // groups have been removed.
                                                            ri.usercount();

                                                            d++;
                                                            // A room name is matched at most once per joined
                                                            // room, so the search moves on to the user's next
                                                            // room.
                                                            break;
                                                        }
                                                    }
                                                }
                                                // Not incrementing b lets the next relay user, now
                                                // shifted into slot b, be checked.
                                                userStats.RemoveItemAt(b);
                                            }
                                            else
                                            {
                                                b++;
                                            }

                                        }



                                        // remove relayconninfo
                                        for (int b = 0; b < relayconns.Count; b++)
                                        {
                                            
                                            // The connection record is matched by the relay
                                            // number; only the first match is removed.
                                            if (relayconns[b].num == srvrObjects[a].aUser.relaynum)
                                            {
                                                
                                                relayconns.RemoveAt(b);
                                                break;
                                            }
                                        }
                                        
                                        // Drops the whole server-level entries for the relay
                                        // number, covering every thread slot under it at once.
                                        msgs.Remove(srvrObjects[a].aUser.relaynum);
                                        channels.Remove(srvrObjects[a].aUser.relaynum);
                                        actRelays.Remove(srvrObjects[a].aUser.relaynum);
                                        actPorts.Remove(srvrObjects[a].aUser.usePort);
                                        // Removes the head item number from itemnums here, and
                                        // again below by the object's own itemnum; both equal
                                        // stopList[0] for a matched object.
                                        itemnums.Remove(stopList[0]);


                                        // Marks the relay's remote address and port as disabled in
                                        // the relay window.
                                        relaywnd.disableringsite(srvrObjects[a].aUser.ipaddy1, srvrObjects[a].aUser.port1);
                                        // With no relay connections left, the window is switched
                                        // to its disconnected status.
                                        if (relayconns.Count == 0)
                                        {
                                            relaywnd.changeConnStatus(false);
                                        }
                                    }

                                    // These steps run for every mode, releasing the item number,
                                    // the user number and the user's mutex.
                                    itemnums.Remove(srvrObjects[a].aUser.itemnum);
                                    userNums.Remove(srvrObjects[a].aUser.useNum);

                                    // Later WaitAny calls no longer wait on the departing user's
                                    // mutex once it is removed here.
                                    usermutexes.Remove(srvrObjects[a].aUser.usermutex);

                                    

                                    // The object is removed before the pulse, so a thread woken on
                                    // srvrObjects sees the shorter list.
                                    srvrObjects.RemoveAt(a);
                                    // Pulse must be called while holding the lock on srvrObjects;
                                    // the break ends the search, since the removal has shifted
                                    // later indexes.
                                    lock (srvrObjects)
                                    {
                                        Monitor.Pulse(srvrObjects);
                                        break;
                                    }
                                }
                            }
                            

                            // The head is removed even when no SrvrObj matched it, so a stale item
                            // number cannot block the queue.
                            stopList.RemoveAt(0);
                        }
                        // Releases the mutex taken by WaitAny, whether or not anything was
                        // removed.
                        held.ReleaseMutex();
                    }
                }
            }
            // The receiver is told to stop only after the cleanup loop has ended.
            isstop2.ab = true;
            // Join waits for SrvrRecv.Beta to return, so this method returns only after the
            // receiver thread has finished.
            aRecv.Join();
        }

    }
}
