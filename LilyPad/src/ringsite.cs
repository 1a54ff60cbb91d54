/*
 * Serializable ring site entry holding name, ip, port (kept as a string), user name and password,
 * plus a BoxBool enabled flag. XmlSerializer writes only the five string fields because enabled is
 * ignored, so a deserialized site gets a fresh false BoxBool from the parameterless constructor.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class ringsite
	{
		public ringsite()
		{
			name = "";
			ip = "";
			port = "";
			uname = "";
			pass = "";
			enabled = new BoxBool(false);			
		}

		public ringsite(String name, String ip, String port, String uname, String pass, BoxBool enabled) {
			this.name = name;
			this.ip = ip;
			this.port = port;
			this.uname = uname;
			this.pass = pass;
			this.enabled = enabled;
		}
		public String name;
		public String ip;
		public String port;
		public String uname;
		public String pass;
		
		[XmlIgnoreAttribute]	
		public BoxBool enabled = new BoxBool(false);
		
		[XmlIgnoreAttribute]
		public String Name {
			get {return name;}
			set {name = value;}
		}

		[XmlIgnoreAttribute]
		public String Ip {
			get {return ip;}
			set {ip = value;}
		}
		
		[XmlIgnoreAttribute]
		public String Port {
			get {return port;}
			set {port = value;}
		}

		[XmlIgnoreAttribute]
		public String Uname {
			get {return uname;}
			set {uname = value;}
		}
		
		[XmlIgnoreAttribute]
		public String Pass {
			get {return pass;}
			set {pass = value;}
		}
		
		[XmlIgnoreAttribute]
		public BoxBool Enabled {
			get {return enabled;}
			set {enabled = value;}
		}
	}
}
