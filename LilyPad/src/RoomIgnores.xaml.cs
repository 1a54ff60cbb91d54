using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    // Edits the names whose messages the chat client does not show, and turns that on or off.
    public partial class RoomIgnores : Window
    {
        public RoomIgnores(liststringobs chatignores, BoxBool ignoreEnabled)
        {
            Resources["chatignores"] = chatignores;
            Resources["ignoreEnabled"] = ignoreEnabled;
            InitializeComponent();
        }

        private void addbutton_Click(object sender, RoutedEventArgs e)
        {
            if (ignoretextbox.Text != "")
            {
                ((liststringobs)Resources["chatignores"]).Add(new StringObject(ignoretextbox.Text));
                ignoretextbox.Clear();
            }
        }

        private void removebutton_Click(object sender, RoutedEventArgs e)
        {
            if (ignoreslistbox.SelectedItem != null)
                ((liststringobs)Resources["chatignores"]).Remove((StringObject)ignoreslistbox.SelectedItem);
        }

        private void closebutton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
