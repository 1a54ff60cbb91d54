using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace LilyPad.Tests
{
    // Saved sites: the chat and file clients' "new site" button names a site after the highest "(n)" among them,
    // and a site's logins come back from XML as they were written.
    public class ClientSiteTests
    {
        [Fact]
        public void NewSiteNameFollowsTheHighestNumberAndSkipsOtherBrackets()
        {
            citems sites = new citems();
            foreach (string name in new[] { "New Site(3)", "Home (office)", "New Site(1)" })
            {
                citem site = new citem();
                site.name.Str = name;
                sites.Add(site);
            }
            Assert.Equal("New Site(4)", sites.findavailname());
        }

        [Fact]
        public void SiteLoginsSurviveXmlOnce()
        {
            siteinfo site = new siteinfo("files", "bob", "10.0.0.5");
            site.loginname.Add("guest");
            site.loginpass.Add("pw");
            site.loginport.Add("4001");
            XmlSerializer serializer = new XmlSerializer(typeof(siteinfo));
            StringWriter written = new StringWriter();
            serializer.Serialize(written, site);
            siteinfo back = (siteinfo)serializer.Deserialize(new StringReader(written.ToString()));
            Assert.Equal(new[] { "guest" }, back.loginname);
            Assert.Equal(new[] { "pw" }, back.loginpass);
            Assert.Equal(new[] { "4001" }, back.loginport);
        }
    }
}
