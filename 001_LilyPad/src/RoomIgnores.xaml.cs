using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class RoomIgnores : Window
    {
        public RoomIgnores(liststringobs chatignores, BoxBool ignoreEnabled)
        {
            InitializeComponent();
        }
    }
}
