using System;
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
namespace GarmeVo
{
    [System.ComponentModel.RunInstaller(true)]
    public class Installer1 : Installer
    {
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public Installer1()
        {
            InitializeComponent();
        }
        public override void Install(IDictionary stateSaver)
        {
            // ensure LilypadChat registry key exists to save date info to (when installation occurs)
            if (Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat") == null)
            {
                Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("LilypadChat");
            }
            RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat", true);
            if (!settingsKey.GetValueNames().Contains("installdate") || !settingsKey.GetValueNames().Contains("datecode"))
            {
                DateTime installTime = DateTime.Now;
                ASCIIEncoding encoder = new ASCIIEncoding();
                byte[] unencodedBytes = encoder.GetBytes(installTime.ToShortDateString());
                RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
                SHA1Managed sha = new SHA1Managed();
                csp.VerifyData(unencodedBytes, CryptoConfig.MapNameToOID("SHA1"), encoder.GetBytes("SIGNATURE_PLACEHOLDER"));
                byte[] hash = sha.ComputeHash(unencodedBytes);
                // Save install date as registry key
                settingsKey.SetValue("installdate", installTime.ToShortDateString());
                settingsKey.SetValue("datecode", encoder.GetString(hash));
            }
            settingsKey.Close();
        }
    }
}
