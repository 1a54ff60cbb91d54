/*
 * Holds a group id and an IP address string, with count set to 1 when an instance is constructed.
 */
using System;
using System.Xml.Serialization;

namespace LilyPad {
	public class networks
	{
		public int groupid;
		public String ipaddress;
		public int count;

		public networks(int groupid, String ipaddress)
		{
			this.groupid = groupid;
			this.ipaddress = ipaddress;
			this.count = 1;
		}
	}
}
