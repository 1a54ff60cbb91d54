/*
 * Serializable observable list of foldersearch entries that notifies bound views of changes.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace LilyPad {
	[Serializable]
	public class foldersearches : ObservableCollection<foldersearch> 
	{

	}
}
