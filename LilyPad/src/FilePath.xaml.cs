/*
 * A dialog for editing one DirMap's real and virtual path through bound text boxes. The browse
 * button only fills the real-path text box, and OK explicitly pushes both boxes into the DirMap
 * before closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class FilePath : Window
    {

        public FilePath(ref DirMap dmap)
        {
            // The DirMap must be in the resources before InitializeComponent, so that XAML
            // bindings keyed on "dirmap1" find it while the window loads.
            this.Resources["dirmap1"] = dmap;
                       
            
            InitializeComponent();
        }

        private void browselocalforpath_Click(object sender, RoutedEventArgs e)
        {


            System.Windows.Forms.FolderBrowserDialog curfolder = new System.Windows.Forms.FolderBrowserDialog();
            // Browsing starts at whatever path is currently typed.
            curfolder.SelectedPath = realpathtextbox.Text;
            System.Windows.Forms.DialogResult result = curfolder.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                realpathtextbox.Text = curfolder.SelectedPath;
            }


        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // UpdateSource copies the current text into the bound DirMap property. Cancel never
            // does this.
            realpathtextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            virtpathtextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
