namespace LilyPad {
    using System.Collections.ObjectModel;
    using System.Windows.Threading;
    using System.Xml.Serialization;

    public class SrvrUserStats1 : ObservableCollection<SrvrUserStats> {
        [XmlIgnore]
        public Window1 parentwnd;
        [XmlIgnore]
        public Dispatcher dispatcherUIThread;

        private delegate void RemoveItemAtCallback(int idx);
        private delegate void RemoveItem2Callback(SrvrUserStats item);

        public void RemoveItemAt(int idx) {
            if (!dispatcherUIThread.CheckAccess()) {
                dispatcherUIThread.Invoke(DispatcherPriority.Normal, new RemoveItemAtCallback(RemoveItemAt), idx);
                return;
            }
            parentwnd.DoRemoveUserStat(this, idx);
        }

        public void RemoveItem2(SrvrUserStats item) {
            if (!dispatcherUIThread.CheckAccess()) {
                dispatcherUIThread.Invoke(DispatcherPriority.Normal, new RemoveItem2Callback(RemoveItem2), item);
                return;
            }
            int idx = IndexOf(item);
            if (idx >= 0)
                parentwnd.DoRemoveUserStat(this, idx);
        }
    }
}
