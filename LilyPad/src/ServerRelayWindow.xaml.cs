/*
 * Holds the relay settings panel, where the user keeps a list of relay sites and uses a
 * Connect/Disconnect button to link this chat server with other relay servers. Connecting runs
 * connectThread on a worker thread. That thread logs in to the chosen site and reads its rooms,
 * users and relay list. It then takes the server number the peer hands out, merges rooms and
 * users, and queues announcements for the newly linked relays before opening a short link
 * connection to each known relay. The msgs and channels dictionaries come from the creator and are
 * shared with the rest of the server, keyed by server number and then thread number. UI changes
 * made from the worker go back through the Dispatcher.
 */
using System;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
namespace LilyPad
{
public partial class ServerRelayWindow : Grid
{
/// <summary>
/// Connection settings supplied by the creator; initport is the port this server advertises in its
/// login and link lines and uses in the self check.
/// </summary>
private conninfo conninfo1;
/// <summary>
/// Login connection to the selected site; connectThread uses it only while gathering the peer's
/// data and closes it before the relay links are made.
/// </summary>
public TcpClient client1;
public NetworkStream netstream1;
public StreamReader streamReader1;
public StreamWriter streamWriter1;
/// <summary>
/// Reused for each relay during the link phase of connectThread; every pass replaces these and
/// closes them.
/// </summary>
public TcpClient client;
public NetworkStream netstream;
public StreamReader streamReader;
public StreamWriter streamWriter;

private IPAddress[] ipaddy;
private IPEndPoint ipep;
private bool srvrstarted = false;
/// <summary>
/// Site captured on the UI thread in connectbutton_Click, so connectThread can read it without
/// touching the list view.
/// </summary>
private ringsite selrsite1;
public SrvrChatConn chatdomain1;
/// <summary>
/// Rooms deserialized from the peer during login and merged into chatdomain1.rooms.
/// </summary>
private roomcollection peerrooms;
private List<SrvrGroupStats> groupStats2;
/// <summary>
/// Outgoing line queues keyed by server number, then by thread number, where thread 0 of a server
/// carries relay-level lines; it is the creator's instance, so entries added here are seen by the
/// rest of the server.
/// </summary>
public Dictionary<int,Dictionary<int,List<string>>> msgs;
/// <summary>
/// Keyed like msgs; SrvrUser.send is handed one of these entries, and entry 0 of a relay's number
/// is the one direct relay messages go through.
/// </summary>
public Dictionary<int,Dictionary<int,commObjects>> channels;
private string selfipaddy1;
private object locker9;
public ServerRelayWindow()
{
}

/// <summary>
/// Stores the shared queues and lock, and places the site list and canvas in Resources before
/// InitializeComponent so markup that looks them up while loading finds them.
/// </summary>
public ServerRelayWindow(ref Canvas canvas1,ref conninfo inconninfo1,SrvrChatConn chatdomain1,ref Dictionary<int,Dictionary<int,List<string>>> msgs,ref Dictionary<int,Dictionary<int,commObjects>> channels,ref object locker9)
{
this.locker9 = locker9; 	
this.msgs = msgs;
this.channels = channels;
this.chatdomain1 = chatdomain1;
// Gives the site collection the Dispatcher of the thread that builds this control.
inconninfo1.ringsites1.dispatcherUIThread = this.Dispatcher;
this.Resources["ringsites"] = inconninfo1.ringsites1;
this.Resources["canvas1"] = canvas1;
conninfo1 = inconninfo1;
InitializeComponent();
// Fills the password box for a selection that already exists once loading is done, the same way
// relaylistview_SelectionChanged does later.
if(this.relaylistview.SelectedItem != null &&  userpasstextbox != null)
{
    this.userpasstextbox.Password = ((ringsite)this.relaylistview.SelectedItem).pass;
}
}


private void addbutton_Click(object sender, RoutedEventArgs e)
{
    // New sites start with enabled false, which connectThread treats as a site to log in to rather
    // than one to drop.
    ringsite aringsite = new ringsite(this.nametextbox.Text,this.iptextbox.Text,this.porttextbox.Text,this.usernametextbox.Text,this.userpasstextbox.Password,new BoxBool(false));
    ((ringsites)this.Resources["ringsites"]).Add(aringsite);
}

private void removebutton_Click(object sender, RoutedEventArgs e)
{
    if(this.relaylistview.SelectedItem != null)
    {
        ((ringsites)this.Resources["ringsites"]).Remove((ringsite)this.relaylistview.SelectedItem);
    }
}

private void applybutton_Click(object sender, RoutedEventArgs e)
{
    if(this.relaylistview.SelectedItem != null)
    {
        // UpdateSource pushes each box's current text into the bound property of the selected
        // site; the password has to be copied by hand below.
        this.nametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        this.iptextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();   
        this.porttextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        this.usernametextbox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        ((ringsite)this.relaylistview.SelectedItem).pass = this.userpasstextbox.Password;
    }
}
/// <summary>
/// Reads one block of lines. The first ReadLine blocks until data arrives, and further lines are
/// taken as long as Peek reports another character, so the block ends when the reader has nothing
/// more ready. The first line is appended with no line break and each later line with a trailing
/// one.
/// </summary>
public string readData1(ref StreamReader streamReader1)
{
StringBuilder stringBuilder1 = new StringBuilder();
string line = streamReader1.ReadLine();
stringBuilder1.Append(line);
while(streamReader1.Peek() > -1)
{
    line = streamReader1.ReadLine();
    stringBuilder1.AppendLine(line);
}
return stringBuilder1.ToString();
}

/// <summary>
/// Turns a list such as "3:hostA:9000/4:hostB:9001" into the entries (3, hostA, 9000) and (4,
/// hostB, 9001). A piece that does not split into exactly three colon parts, such as the empty
/// piece after a trailing slash, is skipped. A non-numeric number or port throws FormatException,
/// which connectThread catches.
/// </summary>
public List<relayconninfo> parseAllConns(string relaylist)
{
List<relayconninfo> relconnlist = new List<relayconninfo>();    
string[] slashSep = relaylist.Split('/');
if(slashSep.Length > 0)
{
foreach(string relconnstr in slashSep)
{
    string[] colSep = relconnstr.Split(':');
    if(colSep.Length == 3)
    {
    relconnlist.Add(new relayconninfo(Convert.ToInt32(colSep[0]),colSep[1],Convert.ToInt32(colSep[2])));
    }
}
}
return relconnlist;
}

private void connectbutton_Click(object sender, RoutedEventArgs e)
{
// Read first so the self check below and the link lines in connectThread use the same address.
selfipaddy1 = networktools.getLocalIP();
// relaystarted is set by changeConnStatus; while it is true the button acts as Disconnect.
if(!chatdomain1.relaystarted)
{
    if(this.relaylistview.SelectedItem != null)
    {
        this.selrsite1 = (ringsite)this.relaylistview.SelectedItem;
        
        // Refuses a site whose ip and port both equal this host's address and initport, since that
        // would link this server to itself.
        if(this.selrsite1.ip != selfipaddy1 || this.selrsite1.port != conninfo1.initport.ToString())
        {
            int port1;
            // The port must parse as an integer in 0..65535; for example "70000" or "abc" shows
            // the error and no thread starts.
            if(this.selrsite1.port != null && this.selrsite1.port != "" && int.TryParse(this.selrsite1.port, out port1) && port1 <= 65535 && port1 >= 0)
            {
                // Connecting blocks on DNS and socket reads, so it runs off the UI thread, and UI
                // changes come back through changeConnStatus.
                Thread t = new Thread(connectThread);
                t.Start();
            }
            else
            {
                MessageBox.Show("Error: Connection requires a valid port.");
            }
        }
        else
        {
            MessageBox.Show("Error: Already connected to this relay");
        }
     }
    else
    {
        MessageBox.Show("Error: Connecting to self");
    }
}
else{
     Thread t = new Thread(disconnectThread);
     t.Start();
}
}

/// <summary>
/// Stops relay-mode server objects one at a time. Setting isstop3.ab asks an object to stop, and
/// Monitor.Wait releases the list's lock until another thread pulses the list. The index is not
/// advanced after a relay entry, so the loop relies on that entry having left the list or changed
/// mode by then; Count is read again on each pass, so a shrinking list ends the loop.
/// </summary>
public void disconnectThread()
{
for(int x=0;x<chatdomain1.aServer.srvrObjects.Count;)
{
SrvrObj srvrobj1 = chatdomain1.aServer.srvrObjects[x];
if(srvrobj1.aUser.serverMode == smode.relay)
{
    lock (chatdomain1.aServer.srvrObjects)
    {
        chatdomain1.aServer.srvrObjects[x].aUser.isstop3.ab = true;
        Monitor.Wait(chatdomain1.aServer.srvrObjects);
    }
}
else
{
    x = x+1;
}
}
}

/// <summary>
/// Takes the connect path when the selected site is not yet enabled and the disconnect path at the
/// end otherwise. Connecting follows a fixed exchange with the peer: login line, numeric result,
/// rooms XML, "pulse", users XML, "pulse", relay list line, and then a "peer/local" number line.
/// Every read must match the order in which the peer replies.
/// </summary>
public void connectThread()
{
if(selrsite1.enabled.bool1 == false)
{
// Relaying needs the local chat server to be running; otherwise only an error is shown.
if(chatdomain1.isconnected.bool1 == true)
{
    try
    {
        // Only the first resolved address is tried.
        IPAddress[] siteips=Dns.GetHostAddresses(selrsite1.ip);
        client1 = new TcpClient();
        ipep=new IPEndPoint(siteips[0],Convert.ToInt32(selrsite1.port));
        client1.Connect(ipep);
        if(client1.Connected == true)
        {
            netstream1 = client1.GetStream();
            streamWriter1 = new StreamWriter(netstream1);
            streamReader1 = new StreamReader(netstream1);
            string local_ip = networktools.getLocalIP();
            // Field order is user name, password, local IP, this server's initport, "1" and "1";
            // the link phase later sends "2" in the fifth field.
            String loginfmt ="/{0}/{1}/{2}/{3}/{4}/{5}";
            String loginline;
            loginline = String.Format(loginfmt,selrsite1.uname,selrsite1.pass,local_ip,conninfo1.initport,"1","1");
            streamWriter1.WriteLine(loginline);
            streamWriter1.Flush();	
            // A non-zero number means the login was accepted. A null line, as when the peer
            // closes, converts to 0 and is reported as an invalid login, while non-numeric text
            // throws FormatException.
            string relaychk = streamReader1.ReadLine();
            int isRelaySuccess = Convert.ToInt32(relaychk);
            if(isRelaySuccess != 0)
            {
                // DTD processing is prohibited and no resolver is set, so peer XML that carries a
                // DTD fails to deserialize instead of being processed.
                XmlReaderSettings safesettings1 = new XmlReaderSettings();
                safesettings1.DtdProcessing = DtdProcessing.Prohibit;
                safesettings1.XmlResolver = null;
                StringReader srrooms1 = new StringReader(readData1(ref streamReader1));
                XmlSerializer serrooms1 = new XmlSerializer(typeof(roomcollection));
                peerrooms = (roomcollection)serrooms1.Deserialize(XmlReader.Create(srrooms1, safesettings1));
                srrooms1.Close();
                // The users block is read only after this line is sent.
                streamWriter1.WriteLine("pulse");
                streamWriter1.Flush();
                StringReader srusers1 = new StringReader(readData1(ref streamReader1));
                XmlSerializer serusers1 = new XmlSerializer(typeof(List<SrvrUserStats>));
                List<SrvrUserStats> peerusers = new List<SrvrUserStats>();
                peerusers = (List<SrvrUserStats>)serusers1.Deserialize(XmlReader.Create(srusers1, safesettings1));
                srusers1.Close();
                streamWriter1.WriteLine("pulse");
                streamWriter1.Flush();
                // Relays the peer knows about. Each one is added to the site list as enabled and
                // reuses the selected site's user name and password.
                List<relayconninfo> relconnlist = parseAllConns(streamReader1.ReadLine());
                foreach(relayconninfo newconn in relconnlist)
                {
                    ((ringsites)this.Resources["ringsites"]).AddUnique2(new ringsite("newsite",newconn.ip,newconn.begport.ToString(),selrsite1.uname,selrsite1.pass,new BoxBool(true)));
                }
                // For example "2/5" sets peernum to 2 and renumbers this server from its old
                // number to 5.
                string numsline = streamReader1.ReadLine();
                string[] splitSlash1 = numsline.Split('/');  
                int peernum = Convert.ToInt32(splitSlash1[0]);
                int oldlocalnum1 = chatdomain1.localnum.num;
                chatdomain1.localnum.num = Convert.ToInt32(splitSlash1[1]);
                // Tells relays linked before this connect that this server now goes by its new
                // number. relayconns does not hold the new relays yet, because they are appended
                // near the end.
                foreach(relayconninfo relayconn in chatdomain1.relayconns)
                {
                    SrvrUser.send(channels[relayconn.num][0], "0" + (int)MsgMode.relay.stoprelay + "/" + chatdomain1.localnum.num);
                }
                // Local users take the new server number, so the announcements below carry it.
                foreach(SrvrUserStats user in chatdomain1.userStats)
                {
                    user.servernum = chatdomain1.localnum.num;
                }
                    // Keys are copied to arrays because entries are added and removed during the
                    // loop, and enumerating the live dictionary would throw.
                    int[] servernums = channels.Keys.ToArray();
                    for(int serverindex = 0; serverindex < servernums.Length; serverindex++)
                    {
                        // Only the entry under the old local number is moved; other servers'
                        // entries stay as they are.
                        if(servernums[serverindex] != oldlocalnum1)
                            continue;
                        if(!channels.Keys.Contains(chatdomain1.localnum.num))
                        {
                            Dictionary<int,commObjects> chans = new Dictionary<int,commObjects>();
                            chans.Add(0,new commObjects());
                            channels.Add(chatdomain1.localnum.num,chans);
                            Dictionary<int,List<string>> queues = new Dictionary<int,List<string>>();
                            queues.Add(0,new List<string>());
                            msgs.Add(chatdomain1.localnum.num,queues);
                        }
                        // Moves local connection threads to the new number. With old 1 and new 5,
                        // channels[1][7] is also stored as channels[5][7], and the server object
                        // with useNum 7 gets selfnum and relaynum 5. Thread 0 is skipped because
                        // the new number already has its own.
                        int[] threadnums = channels[servernums[serverindex]].Keys.ToArray();
                        for(int threadindex=0;threadindex < threadnums.Length;threadindex++)
                        {
                            if(threadnums[threadindex] != 0)
                            {
                                foreach(SrvrObj srvrobj in chatdomain1.aServer.srvrObjects)
                                {
                                    if(srvrobj.aUser.useNum == threadnums[threadindex])
                                    {
                                        if(!channels[chatdomain1.localnum.num].Keys.Contains(threadnums[threadindex]))
                                        {
                                            channels[chatdomain1.localnum.num].Add(threadnums[threadindex],channels[oldlocalnum1][threadnums[threadindex]]);
                                        }
                                        srvrobj.aUser.selfnum = chatdomain1.localnum.num;
                                        srvrobj.aUser.relaynum = chatdomain1.localnum.num;
                                    }
                                }
                            }
                        }     
                        // Drops the old number's channels once they are copied; when the old and
                        // new numbers are equal, nothing is removed. The msgs entry for the old
                        // number is kept.
                        if(servernums[serverindex] != chatdomain1.localnum.num)
                        {
                        channels.Remove(servernums[serverindex]);
                        }
                    }
                
                // Covers the case where the old number had no channel entry, so the loop above
                // created nothing for the new one.
                if(!channels.Keys.Contains(chatdomain1.localnum.num))
                {
                channels.Add(chatdomain1.localnum.num,new Dictionary<int,commObjects>());
                channels[chatdomain1.localnum.num].Add(0,new commObjects(null,null,null,null,null));
                }
                if(!msgs.Keys.Contains(chatdomain1.localnum.num))
                {
                msgs.Add(chatdomain1.localnum.num,new Dictionary<int,List<string>>());
                msgs[chatdomain1.localnum.num].Add(0,new List<string>());
                }
                // Afterwards actRelays holds the peer's number and this server's number, each only
                // once.
                if(!chatdomain1.actRelays.Contains(peernum))
                {
                chatdomain1.actRelays.Add(peernum);
                }
                if(!chatdomain1.actRelays.Contains(chatdomain1.localnum.num))
                {
                chatdomain1.actRelays.Add(chatdomain1.localnum.num);
                }
                // The peer itself becomes one of the new relays, next to those from its relay
                // list.
                relconnlist.Add(new relayconninfo(peernum,selrsite1.ip,Convert.ToInt32(selrsite1.port)));
                // Makes sure every relay linked earlier has a channel 0; a relay that gets one
                // here is also recorded in actRelays.
                foreach(relayconninfo relayconn in chatdomain1.relayconns)
                {
                    if(!channels.ContainsKey(relayconn.num))
                    {
                    channels.Add(relayconn.num,new Dictionary<int,commObjects>());
                    channels[relayconn.num].Add(0,new commObjects());
                    chatdomain1.actRelays.Add(relayconn.num);
                    }
                }
                // Creates channel slots for each peer user, so later lookups by servernum and
                // threadnum find an entry.
                foreach(SrvrUserStats peeruser in peerusers)
                {
                if(!channels.Keys.Contains(peeruser.servernum))
                {
                    channels.Add(peeruser.servernum,new Dictionary<int,commObjects>());
                    channels[peeruser.servernum].Add(0,new commObjects());
                }
                if(!channels[peeruser.servernum].ContainsKey(peeruser.threadnum))
                {
                channels[peeruser.servernum].Add(peeruser.threadnum,new commObjects());
                }
                }
                // Queues for every relay and peer user are created before any lines are added,
                // because the code below indexes msgs directly and a missing key would throw
                // KeyNotFoundException.
                foreach(relayconninfo relayconn in chatdomain1.relayconns)
                {
                    if(!msgs.ContainsKey(relayconn.num))
                    {
                    msgs.Add(relayconn.num,new Dictionary<int,List<string>>());
                    msgs[relayconn.num].Add(0,new List<string>());
                    }
                }
                foreach(relayconninfo newconn in relconnlist)
                {
                    if(!msgs.Keys.Contains(newconn.num))
                    {
                    msgs.Add(newconn.num,new Dictionary<int,List<string>>());
                    msgs[newconn.num].Add(0,new List<string>());
                    }
                }
                foreach(SrvrUserStats peeruser in peerusers)
                {
                if(!msgs.Keys.Contains(peeruser.servernum))
                {
                    msgs.Add(peeruser.servernum,new Dictionary<int,List<string>>());
                    msgs[peeruser.servernum].Add(0,new List<string>());
                }
                if(!msgs[peeruser.servernum].ContainsKey(peeruser.threadnum))
                {
                msgs[peeruser.servernum].Add(peeruser.threadnum,new List<string>());
                }
                }
                // Announces each peer user at once to relays linked earlier through their channel
                // 0. A "0" comes before the mode number here, unlike the queued lines below.
                foreach(relayconninfo relayconn in chatdomain1.relayconns)
                {
                    foreach(SrvrUserStats peeruser in peerusers)
                    {
                        SrvrUser.send(channels[relayconn.num][0], "0" + (int)MsgMode.relay.adduser + "/" + peeruser.servernum + "/" + peeruser.threadnum + "/" + peeruser.dispuname + "/" + peeruser.uname + "/" + peeruser.domain + "/" + peeruser.extip + "/" + peeruser.intip + "/" + peeruser.netid + "/" + peeruser.initport);
                    }
                }
                // Queues an adduser line for each local user to every new relay, including the
                // peer.
                foreach(relayconninfo newconn in relconnlist)
                {
                    foreach(SrvrUserStats user in chatdomain1.userStats)
                    {
                        msgs[newconn.num][0].Add((int)MsgMode.relay.adduser + "/" + user.servernum + "/" + user.threadnum + "/" + user.dispuname + "/" + user.uname + "/" + user.domain + "/" + user.extip + "/" + user.intip + "/" + user.netid + "/" + user.initport);
                    }
                }
                // Queues each local user's stored logins as mode/1/name/u:p:port/... when the user
                // has at least one, otherwise as mode/0/name.
                foreach(relayconninfo newconn in relconnlist)
                {
                    foreach(SrvrUserStats user in chatdomain1.userStats)
                    {
                        StringBuilder loginsline = new StringBuilder((int)MsgMode.relay.fileuserstats + "/1/" + user.dispuname);
                        bool haslogins = false;
                        foreach(UnamePass up1 in user.userpass)
                        {
                            haslogins = true;
                            loginsline.Append("/" + up1.uname + ":" + up1.pass + ":" + up1.port);
                        }
                        if(haslogins)
                        {
                        msgs[newconn.num][0].Add(loginsline.ToString());
                        }
                        else
                        {
                        msgs[newconn.num][0].Add((int)MsgMode.relay.fileuserstats + "/0/" + user.dispuname);
                        }
                    }
                }
                foreach(SrvrUserStats peeruser in peerusers)
                {
                    // Registers the peer's users locally.
                    chatdomain1.addsusitem(peeruser);
                }
                // Merges rooms by name, starting from the local side. A local room that matches a
                // peer room takes the peer's ban list and classes, plus the users of groups with
                // the same class name. The settings of every local room are queued to each new
                // relay. A room with no peer match also queues join lines that use its own class
                // logins.
                for(int roomindex = 0;roomindex < chatdomain1.rooms.Count;roomindex++)
                {
                   bool found = false;
                   roomInfo localroom = chatdomain1.rooms[roomindex];
                   for(int peerindex = 0;peerindex < peerrooms.Count;peerindex++)
                   {
                       roomInfo peerroom= peerrooms[peerindex];
                        if(localroom.roomname == peerroom.roomname)
                        { 
                            localroom.mergesettings(peerroom.banlist,peerroom.classes);
                            // Only the first peer group with the same class name is merged,
                            // because of the break.
                            for(int groupindex = 0;groupindex < localroom.groups.Count;groupindex++)
                            {
                                SrvrGroupStats localgroup = localroom.groups[groupindex];
                                for(int peergroupindex = 0;peergroupindex < peerroom.groups.Count;peergroupindex++)
                                {
                                    SrvrGroupStats peergroup = peerroom.groups[peergroupindex];
                                    if(localgroup.classname == peergroup.classname)
                                    {
                                        for(int userindex = 0;userindex < peergroup.users.Count;userindex++)
                                        {
                                            localgroup.users.Add(peergroup.users[userindex]);
                                        }
                                        break;
                                    }
                                }
                            }
                            // Queues a join line for each of this server's users in the merged
                            // room. Class logins come from the peer room, and a class without a
                            // login there sends a fresh loginpw.
                            foreach(relayconninfo newconn in relconnlist)
                            {
                                foreach(SrvrGroupStats group in localroom.groups)
                                {
                                    loginpw classlogin = peerroom.getlogin(group.classname) ?? new loginpw();
                                    foreach(SrvrUserStats user in group.users)
                                    {
                                        if(user.servernum == chatdomain1.localnum.num)
                                        {
                                        msgs[newconn.num][0].Add((int)MsgMode.relay.joinroom + "/" + user.threadnum + "/" + user.servernum + "/" + localroom.roomname + "/" + classlogin.uname + "/" + classlogin.pass);
                                        }
                                    }
                                }
                            }
                            // Introduces users to each other. Each local user in the room is told
                            // at once about every non-local user, and the matching line is queued
                            // for that remote user. The groups now include the peer users merged
                            // above, which is how local and peer users learn of each other.
                            foreach(SrvrGroupStats group in localroom.groups)
                            {
                                foreach(SrvrUserStats user in group.users)
                                {
                                    if(user.servernum == chatdomain1.localnum.num)
                                    {
                                        foreach(SrvrGroupStats othergroup in localroom.groups)
                                        {
                                            foreach(SrvrUserStats otheruser in othergroup.users)
                                            {
                                                if(otheruser.servernum != chatdomain1.localnum.num)
                                                {
                                                SrvrUser.send(channels[user.servernum][user.threadnum], (int)MsgMode.chat.listuserinroom + "/" + localroom.roomname + "/" + otheruser.dispuname + "/" + otheruser.isserver);
                                                msgs[otheruser.servernum][otheruser.threadnum].Add((int)MsgMode.chat.listuserinroom + "/" + localroom.roomname + "/" + user.dispuname + "/" + user.isserver);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // No break follows, so several peer rooms with the same name are each
                            // merged.
                            found = true;
                        }
                  }      
                   if(!found)
                   {
                       foreach(relayconninfo newconn in relconnlist)
                       {
                    // For an unmatched room, the settings line goes ahead of its join lines for
                    // each relay.
                    msgs[newconn.num][0].Add((int)MsgMode.relay.setroomstats + "/" + localroom.roomname + "/" + localroom.banlist.MakeString() + "/" + localroom.classes.MakeString());
                    foreach(SrvrGroupStats group in localroom.groups)
                    {
                        loginpw classlogin = localroom.getlogin(group.classname) ?? new loginpw();
                        foreach(SrvrUserStats user in group.users)
                        {
                            if(user.servernum == chatdomain1.localnum.num)
                            {
                            msgs[newconn.num][0].Add((int)MsgMode.relay.joinroom + "/" + user.threadnum + "/" + user.servernum + "/" + localroom.roomname + "/" + classlogin.uname + "/" + classlogin.pass);
                            }
                        }
                    }
                       }
                   }
                   else
                    foreach(relayconninfo newconn in relconnlist)
                    {
                    // For a matched room, the merged settings are queued after the join lines
                    // added above.
                    msgs[newconn.num][0].Add((int)MsgMode.relay.setroomstats + "/" + localroom.roomname + "/" + localroom.banlist.MakeString() + "/" + localroom.classes.MakeString());
                    }
                }
                // Then the peer side. A peer room with no local match is added whole. A matched
                // room gains each peer group whose class name is missing locally, after the local
                // users in the room and that group's non-local users are introduced to each other.
                for(int peerindex = 0;peerindex < peerrooms.Count; peerindex++)
                {
                    bool found = false;
                    roomInfo peerroom = peerrooms[peerindex];
                    for(int roomindex = 0;roomindex < chatdomain1.rooms.Count;roomindex++)
                    {
                        roomInfo localroom = chatdomain1.rooms[roomindex];
                        if(peerroom.roomname == localroom.roomname)
                        {
                            found = true;
                        for(int peergroupindex = 0;peergroupindex < peerroom.groups.Count;peergroupindex++)
                        {
                            bool groupfound = false;
                            SrvrGroupStats peergroup = peerroom.groups[peergroupindex];
                            for(int groupindex=0;groupindex < localroom.groups.Count;groupindex++)
                            {
                                SrvrGroupStats localgroup = localroom.groups[groupindex];
                                if(peergroup.classname == localgroup.classname)
                                {
                                   groupfound = true;											
                                }
                            }
                            if(groupfound == false)
                            {
                                    for(int groupindex = 0;groupindex < localroom.groups.Count;groupindex++)
                                    {
                                        SrvrGroupStats group = localroom.groups[groupindex];
                                        foreach(SrvrUserStats user in group.users)
                                        {
                                            if(user.servernum == chatdomain1.localnum.num)
                                            {
                                                foreach(SrvrUserStats peeruser in peergroup.users)
                                                {
                                                    if(peeruser.servernum != chatdomain1.localnum.num)
                                                    {
                                            SrvrUser.send(channels[user.servernum][user.threadnum], (int)MsgMode.chat.listuserinroom + "/" + localroom.roomname + "/" + peeruser.dispuname + "/" + peeruser.isserver);
                                                        msgs[peeruser.servernum][peeruser.threadnum].Add((int)MsgMode.chat.listuserinroom + "/" + localroom.roomname + "/" + user.dispuname + "/" + user.isserver);
                                                    }
                                                }
                                            }
                                        }
                                    }
                            // roomindex here is the matched local room from the enclosing loop.
                            chatdomain1.rooms[roomindex].groups.Add(peergroup);
                            }
                        }
                        }
                    }
                    if(!found)
                    {
                    chatdomain1.rooms.Add(peerroom);
                    }
                }
                // Replaces each room entry that matches a peer user by servernum and threadnum
                // with that peer user's object, so the rooms and the users passed to addsusitem
                // share instances.
                for(int roomindex = 0;roomindex < chatdomain1.rooms.Count;roomindex++)
                {
                    for(int groupindex = 0;groupindex < chatdomain1.rooms[roomindex].groups.Count;groupindex++)
                    {
                        for(int userindex = 0;userindex < chatdomain1.rooms[roomindex].groups[groupindex].users.Count;userindex++)
                        {
                            for(int peeruserindex = 0; peeruserindex < peerusers.Count;peeruserindex++)
                            {
                                if(chatdomain1.rooms[roomindex].groups[groupindex].users[userindex].servernum == peerusers[peeruserindex].servernum && chatdomain1.rooms[roomindex].groups[groupindex].users[userindex].threadnum == peerusers[peeruserindex].threadnum)
                                {
                                    chatdomain1.rooms[roomindex].groups[groupindex].users[userindex] = peerusers[peeruserindex];
                                }
                            }
                        }
                    }
                }
                // New relays join relayconns only now, so the earlier loops over relayconns
                // covered only relays that were linked before.
                foreach(relayconninfo newconn in relconnlist)
                {
                    chatdomain1.relayconns.Add(newconn);            
                }
                // The login connection is finished; the links below use separate connections.
                streamReader1.Close();
                streamWriter1.Close();
                netstream1.Close();
                client1.Close();
                // Links to every relay, old and new, with "2" in the fifth field. A reply of "0"
                // stops all relay-mode server objects, clears relayconns and leaves the loop. Any
                // other reply is taken as that relay's number, after which this server's address,
                // port and new number are sent and the connection is closed.
                for(int connindex = 0;connindex < chatdomain1.relayconns.Count;connindex++)
                {
                    relayconninfo relayconn = chatdomain1.relayconns[connindex];
                    client = new TcpClient();
                    ipaddy = Dns.GetHostAddresses(relayconn.ip);
                    ipep=new IPEndPoint(ipaddy[0],relayconn.begport);
                    client.Connect(ipep);
                    if(client.Connected == true)
                    {
                        netstream = client.GetStream();
                        streamWriter = new StreamWriter(netstream);
                        streamReader = new StreamReader(netstream);
                        string linkline = String.Empty;
                        String linkfmt ="/{0}/{1}/{2}/{3}/{4}/{5}";
                        linkline = String.Format(linkfmt,selrsite1.uname,selrsite1.pass,selfipaddy1,conninfo1.initport,"2","1");
                        streamWriter.WriteLine(linkline);
                        streamWriter.Flush();
                        String readresp = streamReader.ReadLine();
                        if(readresp == "0")
                        {
                            foreach(SrvrObj srvrobj in chatdomain1.aServer.srvrObjects)
                            {
                                if(srvrobj.aUser.serverMode == smode.relay)
                                {
                                srvrobj.aUser.isstop3.ab = true;
                                }
                            }
                            chatdomain1.relayconns.Clear();
                        break;
                        }
                        else
                        {
                            // A non-numeric reply throws FormatException, which skips the
                            // remaining links.
                            relayconn.num = Convert.ToInt32(readresp);
                            streamWriter.WriteLine(selfipaddy1 + "/" + conninfo1.initport + "/" + chatdomain1.localnum.num + "/warez1/warez2");
                            streamWriter.Flush();	
                            streamWriter.Close();
                            streamReader.Close();
                            netstream.Close();
                            client.Close();
                        }
                    }
                }
                // Switches the UI to Disconnect through the dispatcher and marks the chosen site
                // Enabled.
                changeConnStatus(true);
                selrsite1.Enabled.Bool1 = true;
            }
            else
            {
                MessageBox.Show("Error: Invalid login.");
            }
        }
    }
    catch(SocketException ex)
    {
        // Each of these failures only shows a message; other exception types are not caught here.
        MessageBox.Show("Error: " + ex.Message);
    }
    catch(FormatException ex)
    {
        MessageBox.Show("Error: " + ex.Message);
    }
    catch(ArgumentNullException ex)
    {
        MessageBox.Show("Error: " + ex.Message);
    }
    catch(IOException ex)
    {
        MessageBox.Show("Error: " + ex.Message);
    }
    finally
    {
        // Both sockets are closed on every path, including a failure part way through.
        if(client1 != null) client1.Close();
        if(client != null) client.Close();
    }
}
else
{
    MessageBox.Show("Error: Chat server not started");
    return;
}
}

else
{

// Disconnect path for a site that is already enabled. Each relay-mode server object is told to
// stop, and this worker waits for its thread to end before relayconns is cleared and the UI is
// reset.
foreach(SrvrObj srvrobj in chatdomain1.aServer.srvrObjects)
{
if(srvrobj.aUser.serverMode == smode.relay)
{
srvrobj.aUser.isstop3.ab = true;
srvrobj.aThread.Join();
}
}
chatdomain1.relayconns.Clear();
changeConnStatus(false);
}
}

private delegate void changeConnStatusCallback(bool on);
/// <summary>
/// Can be called from any thread. Off the UI thread it posts itself with BeginInvoke and returns at
/// once, so relaystarted changes only when the dispatcher runs the call.
/// </summary>
public void changeConnStatus(bool on)
{
if(!this.Dispatcher.CheckAccess())
{
this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
new changeConnStatusCallback(changeConnStatus),on);
return;
}
if(on == true)
{
    this.relaylistview.IsEnabled = false;
    this.connectbutton.Content = "Disconnect";
    chatdomain1.relaystarted = true;
}
else if(on == false)
{
    this.relaylistview.IsEnabled = true;
    this.connectbutton.Content = "Connect";
    chatdomain1.relaystarted = false;
}
}
private delegate void disableringsiteCallback(string ip,int port);
/// <summary>
/// Clears Enabled on every site whose ip and port match. Invoke at Send priority makes a caller on
/// another thread wait until this has run. The port is compared as text, so a site stored as
/// "09000" does not match 9000.
/// </summary>
public void disableringsite(string ip, int port)
{
if(!this.Dispatcher.CheckAccess())
{
this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
new disableringsiteCallback(disableringsite),ip,port);
return;
}
foreach(ringsite aringsite in ((ringsites)this.Resources["ringsites"]))
{
    if(ip == aringsite.ip && port.ToString() == aringsite.port)
    {
         if(aringsite.Enabled.Bool1 == true)
         {
         aringsite.Enabled.Bool1 = false;
         }
    }
}
}

private void relaylistview_SelectionChanged(object sender, SelectionChangedEventArgs e)
{
// Fills the password box by hand because PasswordBox.Password cannot be bound; the null check
// covers the event arriving before the box field is set.
if(this.relaylistview.SelectedItem != null &&  userpasstextbox != null)
{
    this.userpasstextbox.Password = ((ringsite)this.relaylistview.SelectedItem).pass;
}
}
}
}
