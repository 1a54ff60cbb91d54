using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad
{
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
