/*
 * Serializable observable list of userRights entries with change notification for bound views.
 */
using System.Collections.ObjectModel;
using System;
using System.Xml.Serialization;

namespace LilyPad {
	[Serializable]
	public class fileuserrights : ObservableCollection<userRights>
	{

	}
}
