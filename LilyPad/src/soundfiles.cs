/*
 * Serializable observable collection of soundfile nodes, used as each node's child list.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace LilyPad
{
	[Serializable]
	public class soundfiles : ObservableCollection<soundfile>
	{
		public soundfiles()
		{
		}
	}
}
