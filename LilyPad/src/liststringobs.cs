namespace LilyPad {
    using System.Collections.ObjectModel;
    using System.Windows.Threading;

    public class liststringobs : ObservableCollection<StringObject> {
        public Dispatcher dispatcherUIThread;
    }
}
