namespace LilyPad {
    using System.Collections.Generic;
    using System.Threading;

    // A server's listener: accepts logins on initPort and starts one SrvrUser per session.
    public partial class SrvrRecv {
        StringObject sitename;
        StringObject welcomemsg;
        List<SrvrObj> srvrObjects;
        SrvrUserStats1 userStats;
        List<networks> relaynetworks, chatnetworks;
        fileuserrights uRights;
        IPNames ipbans;
        List<ibox> stopList;
        int initPort, begPort, endPort, maxUsers;
        bbox isstop2;
        smode serverMode;
        serverForm parentForm;
        List<int> userNums, actPorts;
        Dictionary<int, Dictionary<int, List<string>>> msgs;
        roomcollection rooms;
        List<int> actRelays;
        List<relayconninfo> relayconns;
        ibox localnum;
        List<ibox> itemnums;
        ServerRelayWindow relaywnd;
        ringsites ringsites1;
        Dictionary<int, Dictionary<int, commObjects>> msgs2;
        object locker;
        List<Mutex> gm1;
        Mutex gm2;

        public SrvrRecv(StringObject sitename, StringObject welcomemsg, ref List<SrvrObj> srvrObjects, ref SrvrUserStats1 userStats,
            ref List<networks> relaynetworks, ref List<networks> chatnetworks, ref fileuserrights uRights, ref IPNames ipbans,
            ref List<ibox> stopList, int initPort, int begPort, int endPort, int maxUsers, ref bbox isstop2, smode serverMode,
            ref serverForm parentForm, ref List<int> userNums, ref List<int> actPorts, ref Dictionary<int, Dictionary<int, List<string>>> msgs,
            ref roomcollection rooms, ref List<int> actRelays, ref List<relayconninfo> relayconns, ref ibox localnum, ref List<ibox> itemnums,
            ref ServerRelayWindow relaywnd, ref ringsites ringsites1, ref Dictionary<int, Dictionary<int, commObjects>> msgs2,
            ref object locker, ref List<Mutex> gm1, ref Mutex gm2) {
            this.sitename = sitename;
            this.welcomemsg = welcomemsg;
            this.srvrObjects = srvrObjects;
            this.userStats = userStats;
            this.relaynetworks = relaynetworks;
            this.chatnetworks = chatnetworks;
            this.uRights = uRights;
            this.ipbans = ipbans;
            this.stopList = stopList;
            this.initPort = initPort;
            this.begPort = begPort;
            this.endPort = endPort;
            this.maxUsers = maxUsers;
            this.isstop2 = isstop2;
            this.serverMode = serverMode;
            this.parentForm = parentForm;
            this.userNums = userNums;
            this.actPorts = actPorts;
            this.msgs = msgs;
            this.rooms = rooms;
            this.actRelays = actRelays;
            this.relayconns = relayconns;
            this.localnum = localnum;
            this.itemnums = itemnums;
            this.relaywnd = relaywnd;
            this.ringsites1 = ringsites1;
            this.msgs2 = msgs2;
            this.locker = locker;
            this.gm1 = gm1;
            this.gm2 = gm2;
        }

        public void Beta() {
        }
    }
}
