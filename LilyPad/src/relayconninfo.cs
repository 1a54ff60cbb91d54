/*
 * Connection details for a relay: address, starting port, port in use, index num, credentials and
 * a connected flag. Each constructor sets isconnected to false. Only the overload taking useport
 * sets it from an argument, and the others leave it 0. Only the overload taking uname and pass
 * sets credentials, and the rest use empty strings.
 */
using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Windows.Threading;

namespace LilyPad {
	public class relayconninfo
	{
		
		public String ip;
		public int begport;
		public int useport;
		public int num;
		public String uname;
		public String pass;
		public bool isconnected;

		/// <summary>
		/// The parameterless form gives num 0, both ports 0, and empty ip, uname and pass.
		/// </summary>
		public relayconninfo() {
			num = 0;
			this.ip = "";
			this.begport = 0;
			this.useport = 0;
			this.uname = "";
			this.pass = "";
			this.isconnected = false;
		}
		
		public relayconninfo(int num, String ip, int begport) {
			this.num = num;
			this.ip = ip;
			this.begport = begport;
			this.useport = 0;
			this.uname = "";
			this.pass = "";
			this.isconnected = false;
		}

		public relayconninfo(int num, String ip, int begport, String uname, String pass) {
			this.num = num;
			this.ip = ip;
			this.begport = begport;
			this.useport = 0;
			this.uname = uname;
			this.pass = pass;
			this.isconnected = false;
		}
		
		public relayconninfo(int num, String ip, int begport, int useport) {
			this.num = num;
			this.ip = ip;
			this.begport = begport;
			this.useport = useport;
			this.uname = "";
			this.pass = "";
			this.isconnected = false;			
		}
	}
}
