namespace LilyPad
{
    public enum chatMsgBeginnings
    {
        RoomMsg = 2,
        GetUserSiteInfo = 3,
        buzz = 14,
        RoomKick = 15,
        RoomBan = 16,
        RoomGetRights = 18,
        RoomMakeOp = 20,
        PrivateMsg = 21,
        RoomMakeVoice = 26
    }
    public static class MyEnums
    {
        public enum clientmsgs
        {
            fileselected = 3,
            receivesearch = 6,
            qstats = 8,
            removeroom = 11
        }
        public enum subfoldertypes
        {
            chatclient = 0,
            fileclient = 1,
            chatclientsubfolder = 2
        }
    }
    public enum comm
    {
        yourkickedout = 15,
        yourbannedfrmchan = 24
    }
    public enum userstats
    {
        CanKick = 1,
        CanBan = 2,
        IsOp = 4
    }
    public enum FileCommands
    {
        showdir = 1,
        recvfile = 2,
        beginxfer = 3,
        searchdir = 4,
        beginupload = 5,
        createdir = 6,
        confirmupdate = 7
    }
    public enum FileType
    {
        Directory = 2,
        File = 3
    }
    public enum filetype
    {
        drivemaster = 0,
        drive = 1,
        folder = 2,
        file = 3
    }
}
