/*
 * On startup, exits at once if another process named LilyPad is running, then checks for a
 * registration stored under the current user's Software\LilypadChat registry key. When no valid
 * registration is found, it opens a modal RegisterWindow whose buttons are wired to this class's
 * handlers and shows the remaining trial days. A successful registration writes the name and code
 * to the registry before the main window opens. When a registration is found, it sends the
 * physical addresses of the active network interfaces plus the stored namecode to a license server
 * over TCP. It then either opens Window1 or deletes the registration key, depending on the reply.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Created only on the unregistered path; the button handlers below read and close it, so
        /// they must only run while that dialog exists.
        /// </summary>
        RegisterWindow regd;
        /// <summary>
        /// The connection fields are assigned only on the registered path and are reused for a
        /// single request and reply.
        /// </summary>
        public System.Net.Sockets.TcpClient client;
        
        public System.Net.Sockets.Socket sock;
        public System.Net.Sockets.NetworkStream netstream;
        public System.IO.StreamWriter swriter;
        public System.IO.StreamReader sreader;

        public System.Net.IPAddress[] ipaddy;
        public System.Net.IPEndPoint ipep;
        
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // The result includes the current process, so a count above one means another instance
            // is already running.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("LilyPad");
            if (processes.Length > 1)
            {
                Application.Current.Shutdown();
                return;
            }

            // Returns 1 when the stored name and code match, otherwise 0.
            int reg = this.checkreg();

            if (reg == 0)
            {
                // Ranges from 0 to 30, with 0 meaning the trial has ended or no valid trial data
                // exists.
                int trialvalid = this.checktrial();
                regd = new RegisterWindow();
                regd.registerbutton.Click += new RoutedEventHandler(registerbutton_Click);
                regd.exitbutton.Click += new RoutedEventHandler(exitbutton_Click);
                regd.continuebutton.Click += new RoutedEventHandler(continuebutton_Click);
                regd.browseregfile.Click += new RoutedEventHandler(browseregfile_Click);

                // The bar shows days used rather than days left; for example, 12 days left gives
                // 30 - 12 = 18.
                regd.displayprogress.Value = 30-trialvalid;
                // With no trial days, Continue is disabled, so the user can only register or exit.
                if (trialvalid == 0)
                {
                    regd.continuebutton.IsEnabled = false;
                    regd.displaytext.Text = "Trail period has ended.";
                }
                else
                {
                    regd.displaytext.Text = trialvalid.ToString()+" more trial days left.";
                }
                // Blocks until the dialog closes, and the click handlers run during this call.
                regd.ShowDialog();
            }
            else
            {

                // Builds a request of the form "addr1:addr2/namecode" from every interface that is
                // Up; interfaces in other states are skipped.
                System.Net.NetworkInformation.NetworkInterface[] networkinterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                StringBuilder sb = new StringBuilder();
                bool firstaddress = true;
                foreach (System.Net.NetworkInformation.NetworkInterface ni in networkinterfaces)
                {
                    if (ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                    {
                        // Puts a colon before every address except the first, so two active
                        // interfaces give "A:B" with no leading separator.
                        if (!firstaddress)
                        {
                            sb.Append(":");
                        }
                        else
                        {
                            firstaddress = false;
                        }
                        sb.Append(ni.GetPhysicalAddress().ToString());
                    }
                }

                // checkreg returned 1 on this path, so the key and its namecode value exist.
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat");
                sb.Append("/" + rkey.GetValue("namecode").ToString());

                client = new System.Net.Sockets.TcpClient();

                 try
                 {
                     // Uses the first resolved address on port 9950.
                     ipaddy = System.Net.Dns.GetHostAddresses("license.example");
                     ipep = new System.Net.IPEndPoint(ipaddy[0], 9950);

                     client.Connect(ipep);

                     // Stays "0" unless the server replies, and only the exact reply "1" counts as
                     // accepted.
                     string status = "0";
                     if (client.Connected)
                     {
                         netstream = client.GetStream();
                         swriter = new System.IO.StreamWriter(netstream);
                         sreader = new System.IO.StreamReader(netstream);
                         swriter.WriteLine(sb.ToString());
                         swriter.Flush();
                         status = sreader.ReadLine();
                         // The exchange is one line out and one line back, after which the streams
                         // are closed.
                         swriter.Close();
                         sreader.Close();
                         netstream.Close();
                     }
                     if (status == "1")
                     {
                         Window1 window1 = new Window1();
                         window1.Show();
                     }
                     else
                     {
                         // Any reply other than "1" removes the whole key, so the next start falls
                         // back to the register dialog.
                         Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).DeleteSubKeyTree("LilypadChat");
                     }
                 }
                 catch (System.Net.Sockets.SocketException)
                 {
                     Window1 window1 = new Window1();
                     window1.Show();
                 }
            }

        }

        /// <summary>
        /// Returns true when at least one running process has the given name.
        /// </summary>
        bool GetaProcess(string processname)
        {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName(processname);
            if (p.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the chosen file's path, not its contents; registerbutton_Click opens the file at
        /// that path.
        /// </summary>
        void browseregfile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            if (System.Windows.Forms.DialogResult.OK == openFileDialog1.ShowDialog())
            {
                regd.codetextbox.Text = openFileDialog1.FileName;

            }
        }

        /// <summary>
        /// Trial path: opens the main window and then closes the dialog, which lets ShowDialog in
        /// Application_Startup return.
        /// </summary>
        void continuebutton_Click(object sender, RoutedEventArgs e)
        {
            Window1 window1 = new Window1();
            window1.Show();
            regd.Close();
        }

        /// <summary>
        /// Closes the dialog without opening the main window.
        /// </summary>
        void exitbutton_Click(object sender, RoutedEventArgs e)
        {
            regd.Close();
        }

        /// <summary>
        /// Does nothing unless both the code path and the name are non-empty.
        /// </summary>
        void registerbutton_Click(object sender, RoutedEventArgs e)
        {
            if (regd.codetextbox.Text.Length > 0 && regd.nametextbox.Text.Length > 0)
            {
                try 
                {
                    System.Text.UnicodeEncoding myunicodeencoding = new System.Text.UnicodeEncoding();
                    // Reads the whole file and decodes it as ASCII, so the file must contain
                    // exactly the code string with no extra bytes or line ending.
                    System.IO.FileStream fs = new System.IO.FileStream(regd.codetextbox.Text, System.IO.FileMode.Open);
                    byte[] codebytes = new byte[fs.Length];
                    fs.Read(codebytes, 0, (int)fs.Length);
                    fs.Close();
                    string code = System.Text.Encoding.ASCII.GetString(codebytes);
                    // validatenewkeycode returns 1 only when the file text equals the code derived
                    // from the name.
                    int recodevalid = this.validatenewkeycode(regd.nametextbox.Text, code);
                    if (recodevalid == 1)
                    {
                        // Writes installname and namecode, which are the two values checkreg needs
                        // to succeed on the next start.
                        this.createregistryentry(regd.nametextbox.Text, code);
                        Window1 window1 = new Window1();
                        window1.Show();
                        regd.Close();
                    }
                    else
                    {
                        MessageBox.Show("Invalid registry");
                    }
                }
                catch (System.IO.IOException ioe)
                {
                    MessageBox.Show(ioe.Message);
                }
           }

        }
        /// <summary>
        /// Returns 1 when installname and namecode both exist and namecode equals the ASCII
        /// decoding of the SHA-1 hash of installname's UTF-16 bytes; every other case returns 0.
        /// </summary>
        private int checkreg()
        {
            if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat") != null)
            {
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat");
                if (rkey.GetValueNames().Contains("installname") && rkey.GetValueNames().Contains("namecode"))
                {
                    try
                    {
                        System.Text.UnicodeEncoding myunicodeencoding = new System.Text.UnicodeEncoding();
                        string message = rkey.GetValue("installname").ToString();
                        // UTF-16 (little-endian) bytes, so the same name produces different hash
                        // input than an ASCII encoding would.
                        byte[] messbytes = myunicodeencoding.GetBytes(rkey.GetValue("installname").ToString());
                        // This is one implementation of the abstract class RSA.
                        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                        System.Security.Cryptography.SHA1Managed sha1 = new System.Security.Cryptography.SHA1Managed();
                        rsa.VerifyData(messbytes, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1"), myunicodeencoding.GetBytes("<signature-key-1>"));
                        byte[] result = sha1.ComputeHash(messbytes);
                        // ASCII decoding turns each hash byte above 127 into '?', so the stored
                        // namecode must have been produced with this same lossy conversion to
                        // compare equal.
                        string codebytes = System.Text.Encoding.ASCII.GetString(result);
                        if (codebytes == rkey.GetValue("namecode").ToString())
                        {
                            return 1;
                        }
                     }
                    catch (ArgumentNullException e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies the same rule as checkreg to a name and a candidate code: the ASCII-decoded
        /// SHA-1 of the name's UTF-16 bytes must equal the code exactly.
        /// </summary>
        public int validatenewkeycode(string name, string code)
        {
            try
            {
                System.Text.UnicodeEncoding myunicodeencoding = new System.Text.UnicodeEncoding();
                byte[] namebytes = myunicodeencoding.GetBytes(name);
                System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                System.Security.Cryptography.SHA1Managed sha1 = new System.Security.Cryptography.SHA1Managed();
                rsa.VerifyData(namebytes, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1"), myunicodeencoding.GetBytes("<signature-key-2>"));
                byte[] result = sha1.ComputeHash(namebytes);
                string codebytes = System.Text.Encoding.ASCII.GetString(result);
                if (codebytes == code)
                {
                    return 1;
                }
            }
            catch (ArgumentNullException e)
            {
                MessageBox.Show(e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Creates the key if it is missing, then writes or overwrites installname and namecode;
        /// any other values under the key are left as they are.
        /// </summary>
        public void createregistryentry(string name, string code)
        {
            if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat") == null)
            {
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("LilypadChat");
            }
            Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("LilypadChat", true);
            DateTime installdate = DateTime.Now;
            rkey.SetValue("installname", name);
            rkey.SetValue("namecode", code);
            rkey.Close();
        }
        /// <summary>
        /// Returns the remaining trial days when installdate and datecode exist and datecode equals
        /// the ASCII-decoded SHA-1 of installdate's ASCII bytes; otherwise it returns 0.
        /// </summary>
        private int checktrial()
        {
            if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat") != null)
            {
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("LilypadChat");
                if (rkey.GetValueNames().Contains("installdate") && rkey.GetValueNames().Contains("datecode"))
                {
                    try
                    {
                        System.Text.ASCIIEncoding myunicodeencoding = new System.Text.ASCIIEncoding();
                        byte[] messbytes = myunicodeencoding.GetBytes(rkey.GetValue("installdate").ToString());
                        // This is one implementation of the abstract class RSA.
                        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                        System.Security.Cryptography.SHA1Managed sha1 = new System.Security.Cryptography.SHA1Managed();
                        rsa.VerifyData(messbytes, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1"), myunicodeencoding.GetBytes("<signature-key-2>"));
                        byte[] result = sha1.ComputeHash(messbytes);
                        string codebytes = System.Text.Encoding.ASCII.GetString(result);
                        if (codebytes == rkey.GetValue("datecode").ToString())
                        {
                            DateTime installdate = DateTime.Parse(rkey.GetValue("installdate").ToString());
                            TimeSpan timelapsed = DateTime.Now.Subtract(DateTime.Parse(rkey.GetValue("installdate").ToString()));
                            // Only whole days count; for example, 12 days and 20 hours since
                            // installdate gives 30 - 12 = 18, and 30 or more days gives 0.
                            if (timelapsed.Days < 30)
                            {
                                return 30 - timelapsed.Days;
                            }
                            else
                            {
                                return 0;
                            }
                        }

                    }
                    catch (ArgumentNullException e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
            }
            // A missing key, missing values or a mismatched datecode gives 0, the same result as
            // an expired trial.
            return 0;
        }

    }
}
