namespace LilyPad {
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class IPName {
        public string name;
        public string domain;
        public string ip;
        public string reason;

        public IPName() {
            name = "";
            domain = "";
            ip = "";
            reason = "";
        }

        public IPName(string name, string domain, string ip, string reason) {
            this.name = name;
            this.domain = domain;
            this.ip = ip;
            this.reason = reason;
        }

        public bool IsSame(IPName other) {
            return name == other.name && domain == other.domain && ip == other.ip;
        }

        [XmlIgnore]
        public string Name {
            get { return name; }
            set { name = value; }
        }
        [XmlIgnore]
        public string Domain {
            get { return domain; }
            set { domain = value; }
        }
        [XmlIgnore]
        public string Ip {
            get { return ip; }
            set { ip = value; }
        }
        [XmlIgnore]
        public string Reason {
            get { return reason; }
            set { reason = value; }
        }
    }
}
