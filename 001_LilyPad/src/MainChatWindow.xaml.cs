using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class MainChatWindow : Grid
    {
        public MainChatWindow(ref Canvas canvas1)
        {
            InitializeComponent();
        }
    }
}
