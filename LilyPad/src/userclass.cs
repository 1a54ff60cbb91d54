/*
 * User class definition made of a class name, a login and a byte sid of flag bits. It is
 * serialized through its public fields, while the XmlIgnore properties mirror those fields.
 */
namespace LilyPad {
    using System.Xml.Serialization;
    
    
    public class userclass {
        public string classname;
        public loginpw login;
        public byte sid;

        /// <summary>
        /// Creating a fresh loginpw keeps login from being null, and a sid of 0 means no flag bits
        /// are set.
        /// </summary>
        public userclass() {
            classname = "";
            login = new loginpw();
            sid = 0;
        }

        /// <summary>
        /// Stores the given loginpw reference as is and starts sid at 0 whatever the caller
        /// intends.
        /// </summary>
        public userclass(string classname, loginpw login) {
            this.classname = classname;
            this.login = login;
            sid = 0;
        }


        [XmlIgnore]
        public string Classname {
            get {
                return classname;
            }
            set {
                classname = value;
            }
        }
        [XmlIgnore]
        public loginpw Login {
            get {
                return login;
            }
            set {
                login = value;
            }
        }

        [XmlIgnore]
        public byte Sid {
            get {
                return sid;
            }
            set {
                sid = value;
            }
        }


    }
}
