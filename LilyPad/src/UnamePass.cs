/*
 * Serializable record of a user name, a password and a listening port, with the port kept as a
 * string. The default constructor leaves all three empty.
 */
namespace LilyPad {
using System;
    
    [Serializable]
    public class UnamePass {
        public string uname;
        public string pass;
        public string port;//listeningport

        public UnamePass() {
            this.uname = "";
            this.pass = "";
            this.port = "";
        }

        public UnamePass(string uname, string pass, string port) {
            this.uname = uname;
            this.pass = pass;
            this.port = port;
        }
    }
}
