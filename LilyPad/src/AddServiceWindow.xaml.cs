/*
 * Loads the XAML controls, keeps the window above others, and closes it from the Cancel handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for AddServiceWindow.xaml
    /// </summary>
    public partial class AddServiceWindow : Window
    {
        /// <summary>
        /// Defaults to 0, and nothing in this class reads or sets it.
        /// </summary>
        public int servertype;
        public AddServiceWindow()
        {
            InitializeComponent();
            this.Topmost = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }    
    }
}
