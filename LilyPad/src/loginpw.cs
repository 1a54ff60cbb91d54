/*
 * Serializable user name and password pair. XmlSerializer writes the public fields, and the
 * XmlIgnore properties give bindings access without duplicate elements.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class loginpw
	{

		public String uname;
		public String pass;

		public loginpw ()
		{
			uname = "";
			pass = "";
		}

		public loginpw (String uname, String pass)
		{
			this.uname = uname;
			this.pass = pass;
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

	}

}
