/*
 * Observable list of ringsite entries whose add methods marshal onto the UI thread through
 * dispatcherUIThread, which must be set before any of them is called. Off that thread they queue
 * themselves with BeginInvoke and return at once, so the item appears later. AddUnique and
 * AddUnique2 follow the same steps and skip any site that IsUnique matches.
 */
using System;

using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace LilyPad {
	[Serializable]
	public class ringsites : ObservableCollection<ringsite>
	{
		public Dispatcher dispatcherUIThread;

		delegate void AddItemCallback(ringsite rsite1);
		
		public void AddItem(ringsite rsite1) {
			if (!dispatcherUIThread.CheckAccess())
			{
				dispatcherUIThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new AddItemCallback(AddItem), rsite1);
				return;
			}
			this.Add(rsite1);
		}
		public void AddUnique(ringsite rsite1) {
			if (!dispatcherUIThread.CheckAccess())
			{
				dispatcherUIThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new AddItemCallback(AddUnique), rsite1);
				return;
			}
			if (IsUnique(rsite1)) {
				this.Add(rsite1);
			}
		}
		
		public void AddUnique2(ringsite rsite1) {
			if (!dispatcherUIThread.CheckAccess())
			{
				dispatcherUIThread.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new AddItemCallback(AddUnique2), rsite1);
				return;
			}
			if (IsUnique(rsite1)) {
				this.Add(rsite1);
			}
		}

		public bool IsUnique(ringsite rsite1) {
			foreach (ringsite item in Items) {
				// The name is not compared, and a match also sets Enabled.Bool1 to true on the
				// existing item as a side effect.
				if (item.ip == rsite1.ip && item.port == rsite1.port && item.uname == rsite1.uname && item.pass == rsite1.pass) {
					item.Enabled.Bool1 = true;
					return false;
				}
			}
			return true;
		}
    }
}
