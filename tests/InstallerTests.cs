using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace LilyPad.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void InstallRecordsTheTrialStartOnceAndKeepsIt()
        {
            // A real install's trial date and registration are kept and put back when the test ends.
            RegistryKey saved = Registry.CurrentUser.OpenSubKey("Software\\LilypadChat");
            Dictionary<string, KeyValuePair<object, RegistryValueKind>> kept = new Dictionary<string, KeyValuePair<object, RegistryValueKind>>();
            if (saved != null)
                foreach (string name in saved.GetValueNames())
                    kept[name] = new KeyValuePair<object, RegistryValueKind>(saved.GetValue(name), saved.GetValueKind(name));
            Registry.CurrentUser.CreateSubKey("Software").DeleteSubKeyTree("LilypadChat", false);
            try
            {
                new GarmeVo.Installer1().Install(new Hashtable());
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\LilypadChat", true);
                string date = (string)key.GetValue("installdate");
                string code = (string)key.GetValue("datecode");
                ASCIIEncoding encoder = new ASCIIEncoding();
                Assert.Equal(encoder.GetString(new SHA1Managed().ComputeHash(encoder.GetBytes(date))), code);

                key.SetValue("installdate", "1/1/2000");
                new GarmeVo.Installer1().Install(new Hashtable());
                key = Registry.CurrentUser.OpenSubKey("Software\\LilypadChat");
                Assert.Equal("1/1/2000", key.GetValue("installdate"));
                Assert.Equal(code, key.GetValue("datecode"));
            }
            finally
            {
                Registry.CurrentUser.OpenSubKey("Software", true).DeleteSubKeyTree("LilypadChat", false);
                if (saved != null)
                {
                    RegistryKey back = Registry.CurrentUser.CreateSubKey("Software\\LilypadChat");
                    foreach (KeyValuePair<string, KeyValuePair<object, RegistryValueKind>> v in kept)
                        back.SetValue(v.Key, v.Value.Key, v.Value.Value);
                }
            }
        }
    }
}
