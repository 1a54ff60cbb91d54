namespace LilyPad {
    using System.Collections.ObjectModel;

    public class liststring : ObservableCollection<string> {
    }
}
