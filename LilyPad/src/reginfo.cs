/*
 * Serializable record of four strings; all four stay null until assigned, because the constructor
 * sets nothing.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class reginfo
	{
		public reginfo ()
		{

		}

		public String name;
		public String date;
		public String nameregcode;
		public String dateregcode;
	
	}

}
