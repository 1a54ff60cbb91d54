using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace LilyPad {
    /// <summary>
    /// A collection of conninfo-s, but is made up of Type ObservableCollection
    /// so that the connections list is able to be bound via XAML to a listbox UI element 
    /// and await for connection data to be given. 
    /// </summary>
    public class conninfos: ObservableCollection<conninfo> {
        public conninfos() { }
    }
}
