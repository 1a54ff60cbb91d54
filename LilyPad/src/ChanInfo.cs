/*
 * Serializable channel record holding a channel name, a parent name and a join flag.
 */
namespace LilyPad {
using System;

    [Serializable]
    public class chaninfo {
        public bool join;
        public string name;
        public string parent;


        /// <summary>
        /// Empty strings and a false join flag mean no field is null after default construction.
        /// </summary>
        public chaninfo() {
            this.parent = "";
            this.name = "";
            this.join = false;
        }
        /// <summary>
        /// for recv chans
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        public chaninfo(string parent, string name, bool join) {
            this.parent = parent;
            this.name = name;
            this.join = join;
        }
    }
}
