/*
 * Holds the numeric message codes for each connection mode (chat, file, relay) and the mode enum
 * itself. A chat code is sent as its integer text followed by "/" and the payload.
 */
namespace LilyPad
{
	public static class MsgMode
	{
		public enum chat
		{
				listuserinroom=1,
				chatmsg=2,
				queryfilestatus=3,
				/// <summary>
				/// The window's rename sends this code as "4/newname".
				/// </summary>
				changeusername=4,
				joinusertoroom=5,
				searchforroom=6,
				removeuser=7,
				fileuserstats=8,
				listuserinroom2=9,
				showerror=10,
				removeroom=11,
				showallrooms=12,
				removelocaluser=13,
				playsoundroom=14,
				kickroomuser=15,
				banroomuser=16,
				addroomtoview=17,
				getroomstats=18,
				setroomstats=19,
				roomoptions=20,
				privchat=21,
				adduserignore=22,
				removeuserignore=23,
				removeuserfromroom=24,
				mainmsg=25,
		}
		public enum @file
		{
				listdir=1,
				download=2,
				sync=3,
				search=4,
				upload=5,
				addparentdir=6,

		}
		public enum relay
		{
				joinroom=1,
				updatestats=2,
				adduser=3,
				checkconn=4,
				stopuser=5,
				stoprelay=6,
				removeuser=7,
				stopthread=8,
				kickuser=9,
				banuser=10,
				addban=11,
				setroomstats=12,
				removeuserfromroom=13,
				kickroomuser=14,
				updateuserfile=15,
				fileuserstats=16,
		}
	}
	public enum smode
	{
		chat = 1,
		@file = 2,
		relay = 3
	}
}
