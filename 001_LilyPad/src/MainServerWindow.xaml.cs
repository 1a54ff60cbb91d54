using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class MainServerWindow : Grid
    {
        public MainServerWindow(Window1 parentwnd, ref Canvas canvas1, conninfos conninfos1, int servertype)
        {
            InitializeComponent();
        }
    }
}
