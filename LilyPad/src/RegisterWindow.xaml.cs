/*
 * Backs the registration window declared in XAML; the constructor only builds those controls and
 * attaches no handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Net.Sockets;
using Microsoft.Win32;

namespace LilyPad
{
    /* GUI Window for accepting name and registration code */
    public partial class RegisterWindow : Window
    {
        public RegisterWindow()
        {
            InitializeComponent();
        }
    }
}
