/*
 * Tree node for a sound directory or file: soundlist.dolist sets type 0 for directories and 1 for
 * files, and it fills children recursively. Children is XmlIgnore, so XmlSerializer keeps only
 * type, name and path, and a deserialized node starts with an empty child collection.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class soundfile
	{
		public int type;
		public String name;
		public String path;
		[XmlIgnoreAttribute]
		public soundfiles children;

		public soundfile ()
		{
			type = 0;
			name = "";
			path = "";
			children = new soundfiles ();
		}

		public  soundfile (int type, String path, String name) {
			this.type = type;
			this.path = path;
			this.name = name;
			children = new soundfiles ();
		}

		/// <summary>
		/// Stores the given collection object itself instead of creating a new one.
		/// </summary>
		public soundfile (int type, String path,  String name, soundfiles children)
		{
			this.type = type;
			this.path = path;
			this.name = name;
			this.children = children;
		}
		
		[XmlIgnoreAttribute]
		public int Type {
		   get {return type;}
		   set {type = value;}
		}

		[XmlIgnoreAttribute]
		public String Name {
		   get {return name;}
		   set {name = value;}
		}

		[XmlIgnoreAttribute]
		public String Path {
		   get {return path;}
		   set {path = value;}
		}

		[XmlIgnoreAttribute]
		public soundfiles Children {
			get { return children;}
			set { children = value;}
		}
	}
}
