/*
 * Pairs a real and a virtual path string with a byte sid. XmlSerializer writes the public fields,
 * and the properties carry XmlIgnore so bindings can use them without any value being written
 * twice.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class DirMap
	{
		public byte sid;
		public String virt;
		public String real;
		public DirMap() {
			real = "";
			virt = "";
		}

		public DirMap(String real, String virt) {
			this.real = real;
			this.virt = virt;
		}
		[XmlIgnoreAttribute]
		public byte Sid {
			get {return sid;}
			set {sid = value;}
		}
		
		[XmlIgnoreAttribute]
		public String Virt {
			get {return virt;}
			set {virt = value;}
		}

		[XmlIgnoreAttribute]
		public String Real {
		   get {return real;}
		   set {real = value;}
		}
	
	}
}
