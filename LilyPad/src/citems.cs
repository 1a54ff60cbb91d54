/*
 * Observable list of citem entries that proposes a "New Site(n)" name whose n exceeds every number
 * already used in item names.
 */
using System.Collections.ObjectModel;
using System;

namespace LilyPad {
	public class citems : ObservableCollection<citem>
	{    
		public String findavailname() {
			int maxnum= 1;
			String ret = "New Site";
			foreach (citem item in Items) {
				String[] splitstr = item.name.str.Split ('(');
				if (splitstr != null && splitstr.Length == 2) {
					int loc = splitstr[1].IndexOf(")");
					int num;
					// Only names with exactly one "(" and digits before a ")" count, whatever
					// their prefix: "Home(3)" and "X(1)" give "New Site(4)", and an empty list
					// gives "New Site(1)".
					if (loc > 0 && Int32.TryParse(splitstr[1].Substring(0,loc), out num)) {
						if (num >= maxnum) {
							maxnum = num + 1;
						}
					}
				}
			}
			return ret + "(" + maxnum.ToString() + ")";
		}

	}
}
