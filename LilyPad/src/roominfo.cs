/*
 * Room name and user count, exposed through properties so WPF bindings can read and update them.
 */
using System;

namespace LilyPad {
	public class roominfo
	{

		public String name;
		public int numusers;

		public roominfo(String name, int numusers)
		{
			this.name = name;
			this.numusers = numusers;
		}
		
		public String Name {
			get {return name;}
			set {name = value;}
		}
		
		public int Numusers {
			get {return numusers;}
			set {numusers = value;}
		}
	}

}
