/*
 * Holds a room, user and password for one connection and sends a join request built from them.
 */
using System;

namespace LilyPad
{
    public class addroomobj
    {
        ClientChatConn inconn;
        string rname;
        string uname;
        string pass;
        public addroomobj(ClientChatConn inconn, string rname, string uname, string pass)
        {
            this.inconn = inconn;
            this.rname = rname;
            this.uname = uname;
            this.pass = pass;
        }
        
        public void runaddroom()
        {
            // The message is the numeric joinusertoroom code, then room, user and password, joined
            // by slashes.
            inconn.addmsg2(((int)MsgMode.chat.joinusertoroom).ToString() + "/" + rname + "/" + uname + "/" + pass);
        }
    }
}
