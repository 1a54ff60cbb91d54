/*
 * Serializable file record with a name, path, size, numeric type and subdir, plus a copy
 * constructor. XML serialization uses the public fields. The matching properties expose the same
 * fields and are marked XmlIgnore, so each value is written only once.
 */
namespace LilyPad {
using System;
    using System.Xml.Serialization;
    
    [Serializable]
    public class fileinfo {
        public string name, path;
        public long size;
        public int type;
        public string subdir;


        /// <summary>
        /// The default constructor sets empty strings and zero numbers, so no field is null after
        /// deserialization creates the object.
        /// </summary>
        public fileinfo() {
            name = "";
            path = "";
            size = 0;
            type = 0;
            subdir = "";
        }

        /// <summary>
        /// Copies each field one by one. Strings are immutable, so changing the copy later leaves
        /// infile untouched.
        /// </summary>
        public fileinfo(fileinfo infile) {
            name = infile.name;
            path = infile.path;
            size = infile.size;
            type = infile.type;
            subdir = infile.subdir;
        }

        public fileinfo(string name, string path, long size, int type, string subdir) {
            this.name = name;
            this.path = path;
            this.size = size;
            this.type = type;
            this.subdir = subdir;
        }

        /// <summary>
        /// XmlIgnore stops XmlSerializer from writing this property in addition to its backing
        /// field; the same holds for each property below.
        /// </summary>
        [XmlIgnore]
        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }
        [XmlIgnore]
        public string Path {
            get {
                return path;
            }
            set {
                path = value;
            }
        }

        [XmlIgnore]
        public long Size {
            get {
                return size;
            }
            set {
                size = value;
            }
        }

        [XmlIgnore]
        public int Type {
            get {
                return type;
            }
            set {
                type = value;
            }
        }

        [XmlIgnore]
        public string Subdir {
            get {
                return subdir;
            }
            set {
                subdir = value;
            }
        }
    }
}
