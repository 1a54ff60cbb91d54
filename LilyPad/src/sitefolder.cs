/*
 * Serializable named folder of siteinfo entries; the list starts empty rather than null.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace LilyPad {
	[Serializable]
	public class sitefolder
	{
	
		public String name;
		public List<siteinfo> sites;

		public sitefolder()
		{
			name = "";
			sites = new List<siteinfo>();

		}
	}
}
