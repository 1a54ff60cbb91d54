/*
 * Serializable pair of a folder name and a depth, both kept as strings. XmlSerializer writes the
 * fields, and the XmlIgnore properties serve bindings without duplicating output.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class foldersearch
	{

		public String foldname;
		public String depth;
		public foldersearch()
		{
			foldname = "";
			depth = "";
		}

		public foldersearch(String foldname, String depth)
		{
			this.foldname = foldname;
			this.depth = depth;
		}

		[XmlIgnoreAttribute]
		public String Foldname {
			get {return foldname;}
			set {foldname = value;}
		}
		
		[XmlIgnoreAttribute]
		public String Depth {
			get {return depth;}
			set {depth = value;}
		}	
	}
 }
