using Xunit;

namespace LilyPad.Tests
{
    // The rules the chat server rests on: ban and class lists on the wire, ban matching, room settings merged
    // from a relay, local addresses.
    public class ServerRulesTests
    {
        [Fact]
        public void BanListSurvivesTheWire()
        {
            IPNames bans = new IPNames();
            bans.Add(new IPName("bob", "home.net", "10.0.0.5", "spam: again"));
            bans.Add(new IPName("", "", "8.8.8.8", ""));
            IPNames back = IPNames.GetIPNames(bans.MakeString());
            Assert.Equal(2, back.Count);
            Assert.True(back[0].IsSame(bans[0]));
            Assert.Equal("spam: again", back[0].reason);
            Assert.True(back[1].IsSame(bans[1]));
            Assert.Empty(IPNames.GetIPNames(new IPNames().MakeString()));
        }

        [Fact]
        public void BanMatchesEveryFilledFieldButNotEmptyFields()
        {
            IPNames bans = new IPNames();
            bans.Add(new IPName("bob", "", "", ""));
            bans.Add(new IPName("", "", "10.0.0.5", ""));
            bans.Add(new IPName("everyone", "", "10.0.0.7", ""));
            Assert.True(bans.isbanned("bob", "1.2.3.4"));
            Assert.True(bans.isbanned("ann", "1.2.3.4", "10.0.0.5"));
            Assert.False(bans.isbanned("ann", "1.2.3.4", ""));
            Assert.False(bans.isbanned("", "1.2.3.4"));
            Assert.True(bans.isbanned("everyone", "1.2.3.4", "10.0.0.7"));
            Assert.False(bans.isbanned("everyone", "1.2.3.4", "10.0.0.8"));
            Assert.False(bans.isbanned("ann", "10.0.0.7"));
        }

        [Fact]
        public void RoomClassesSurviveTheWire()
        {
            userclasses classes = new userclasses();
            userclass admin = new userclass("admin", new loginpw("admin", "12345"));
            admin.sid = 7;
            classes.Add(admin);
            classes.Add(new userclass("everyone", new loginpw("", "")));
            userclasses back = userclasses.GetUserClasses(classes.MakeString());
            Assert.Equal(2, back.Count);
            Assert.Equal("admin", back[0].classname);
            Assert.Equal("admin", back[0].login.uname);
            Assert.Equal("12345", back[0].login.pass);
            Assert.Equal(7, back[0].sid);
            Assert.Equal("everyone", back[1].classname);
            Assert.Equal("", back[1].login.pass);
            Assert.Equal(0, back[1].sid);
        }

        [Fact]
        public void MergedRoomSettingsUniteBansAndNarrowRights()
        {
            roomInfo room = new roomInfo("lobby");
            room.banlist.Add(new IPName("bob", "", "10.0.0.5", ""));
            userclass mine = new userclass("admin", new loginpw("admin", "1"));
            mine.sid = 7;
            room.classes.Add(mine);

            IPNames theirbans = new IPNames();
            theirbans.Add(new IPName("bob", "", "10.0.0.5", "other reason"));
            theirbans.Add(new IPName("eve", "", "10.0.0.6", ""));
            userclasses theirs = new userclasses();
            userclass theiradmin = new userclass("admin", new loginpw("admin", "2"));
            theiradmin.sid = 5;
            theirs.Add(theiradmin);
            theirs.Add(new userclass("guests", new loginpw("g", "g")));

            room.mergesettings(theirbans, theirs);

            Assert.Equal(2, room.banlist.Count);
            Assert.Equal("eve", room.banlist[1].name);
            Assert.Equal(2, room.classes.Count);
            Assert.Equal(5, room.classes[0].sid);
            Assert.Equal("guests", room.classes[1].classname);
        }

        [Fact]
        public void PrivateAddressesAreLocal()
        {
            Assert.True(IPChecker.islocalchecker("10.1.2.3"));
            Assert.True(IPChecker.islocalchecker("172.16.0.1"));
            Assert.True(IPChecker.islocalchecker("172.31.255.1"));
            Assert.True(IPChecker.islocalchecker("192.168.1.1"));
            Assert.False(IPChecker.islocalchecker("172.32.0.1"));
            Assert.False(IPChecker.islocalchecker("192.169.1.1"));
            Assert.False(IPChecker.islocalchecker("8.8.8.8"));
        }

        [Fact]
        public void PortWithAConnectionIsUsed()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient("127.0.0.1", port))
            using (System.Net.Sockets.TcpClient accepted = listener.AcceptTcpClient())
            {
                Assert.True(IPChecker.isusedport(port));
            }
            listener.Stop();
        }
    }
}
