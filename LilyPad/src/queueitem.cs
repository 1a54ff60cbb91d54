/*
 * Serializable queue entry that pairs a fileinfo with a destination string and an upload flag.
 */
namespace LilyPad {
using System;
    
    [Serializable]
    public class queueitem {
        public fileinfo file;
        public string dest;
        public bool isupload;

        /// <summary>
        /// Creating a fresh fileinfo keeps file from being null after default construction or
        /// deserialization.
        /// </summary>
        public queueitem() {
            file = new fileinfo();
            dest = "";
            isupload = false;
        }

        /// <summary>
        /// Stores the given fileinfo reference as is, so later changes to that object show through
        /// this item.
        /// </summary>
        public queueitem(fileinfo file, string dest, bool isupload) {
            this.file = file;
            this.dest = dest;
            this.isupload = isupload;
        }

        public fileinfo File {
            get {
                return file;
            }
            set {
                file = value;
            }
        }

        public string Dest {
            get {
                return dest;
            }
            set {
                dest = value;
            }
        }

        public bool Isupload {
            get {
                return isupload;
            }
            set {
                isupload = value;
            }
        }
    }
}
