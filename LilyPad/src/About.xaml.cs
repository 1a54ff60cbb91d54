using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    /// <summary>
    /// Shows the program's name and version, read from the assembly.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            AssemblyName asmname = Assembly.GetExecutingAssembly().GetName();
            nametext.Text = asmname.Name;
            versiontext.Text = "Version " + asmname.Version.ToString();
        }

        private void closebutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
