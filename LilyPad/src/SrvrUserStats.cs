/*
 * Describes one server, room or user entry for display. It holds server and thread numbers,
 * display and login names, domain, external and internal addresses, path, network id, starting
 * port, the rooms it is in, and name and password pairs. Text the view watches is held in
 * StringObject fields, so setting their Str notifies bindings without replacing the object.
 * fillchanstr turns the room list into one displayable string, and setfileprogress updates the
 * transfer-only rate and percent. From this object itself, only Uname, Dispuname, Path,
 * Usersrooms, Usersroomsstr and Fpercentcomplete raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.ComponentModel;

namespace LilyPad
{
    [Serializable]
    public class SrvrUserStats : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }
        public void Notify(string propName)
        {
            if (propertyChangedHandler != null) { propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propName)); }
        }

        public int servernum;
        public int threadnum;
        public StringObject uname;
        public StringObject dispuname;
        public string domain;
        public string extip;
        public string intip;
        public StringObject path;
        public int isserver;
        public int netid;
        public string initport;
        public liststringobs usersrooms;
        public StringObject usersroomsstr;
        public List<UnamePass> userpass;
        public int type;

        //transfer only
        [System.Xml.Serialization.XmlIgnore]
        public StringObject filerate;
        /// <summary>
        /// filerate, fpercentcomplete and isadded are marked XmlIgnore, so unlike the other public
        /// fields they are never written by XmlSerializer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int fpercentcomplete;
        [System.Xml.Serialization.XmlIgnore]
        public bool isadded;

        /// <summary>
        /// Every reference field gets a new empty object, so fillchanstr and setfileprogress can
        /// run on a fresh default instance.
        /// </summary>
        public SrvrUserStats()
        {
            this.servernum = 0;
            this.threadnum = 0;
            this.dispuname = new StringObject();
            this.uname = new StringObject();
            this.domain = "";
            this.extip = "";
            this.intip = "";
            this.path = new StringObject();
            this.netid = 0;
            this.initport = "";
            this.isserver = 0;
            this.type = 0;
            this.usersrooms = new liststringobs();
            this.userpass = new List<UnamePass>();
            this.usersroomsstr = new StringObject();
            this.filerate = new StringObject();
            isadded = false;
        }

        /// <summary>
        /// dispuname and uname are stored as passed, so the caller and this entry share those
        /// StringObjects and a Str change on one shows in the other. path is wrapped in a new
        /// StringObject, and isserver always starts at 0.
        /// </summary>
        public SrvrUserStats(int type, int servernum, int threadnum, StringObject dispuname, StringObject uname, string domain, string extip, string intip, string path, int netid, string initport)
        {
            this.type = type;
            this.servernum = servernum;
            this.threadnum = threadnum;
            this.dispuname = dispuname;
            this.uname = uname;
            this.domain = domain;
            this.extip = extip;
            this.intip = intip;
            this.path = new StringObject(path);
            this.netid = netid;
            this.initport = initport;
            this.isserver = 0;
            this.usersrooms = new liststringobs();
            this.userpass = new List<UnamePass>();
            this.usersroomsstr = new StringObject();
            this.filerate = new StringObject();
            isadded = false;
        }

        /// <summary>
        /// Joins the room names with a space after each. For example, rooms "lobby" and "dev" give
        /// "lobby dev " with a trailing space, and an empty list gives an empty string. foreach
        /// casts every item to StringObject. The result goes through Str on the existing
        /// usersroomsstr, so the notice comes from that StringObject and not from this entry.
        /// </summary>
        public void fillchanstr()
        {
            StringBuilder sb = new StringBuilder();
            foreach (StringObject so in usersrooms)
            {
                sb.Append(so.str + " ");
            }
            usersroomsstr.Str = sb.ToString();
        }

        /// <summary>
        /// The rate is written into the held StringObject, which raises its own Str notice. The
        /// percent goes through Fpercentcomplete, which notifies from this entry.
        /// </summary>
        public void setfileprogress(string filerate, int fpercentcomplete)
        {
            Filerate.Str = filerate;
            Fpercentcomplete = fpercentcomplete;
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Servernum
        {
            get { return servernum; }
            set { servernum = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Threadnum
        {
            get { return threadnum; }
            set { threadnum = value; }
        }
        /// <summary>
        /// Replacing the StringObject notifies from this entry, while changing its Str notifies
        /// only from the StringObject.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Uname
        {
            get { return uname; }
            set {
                    uname = value;
                    Notify("Uname");
                }
        }
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Dispuname
        {
            get { return dispuname; }
            set { dispuname = value; Notify("Dispuname"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Extip
        {
            get { return extip; }
            set { extip = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Intip
        {
            get { return intip; }
            set { intip = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Path
        {
            get { return path; }
            set { path = value; Notify("Path"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Isserver
        {
            get { return isserver; }
            set { isserver = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Netid
        {
            get { return netid; }
            set { netid = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Initport
        {
            get { return initport; }
            set { initport = value; }
        }
        /// <summary>
        /// Setting a new list notifies but does not rebuild usersroomsstr; fillchanstr must run
        /// afterward for the joined text to match.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public liststringobs Usersrooms
        {
            get { return usersrooms; }
            set { usersrooms = value; Notify("Usersrooms"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Usersroomsstr
        {
            get { return usersroomsstr; }
            set { usersroomsstr = value; Notify("Usersroomsstr"); }
        }

        public void Dispose()
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<UnamePass> Userpass
        {
            get { return userpass; }
            set { userpass = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        
        /// <summary>
        /// This setter raises no notice; setfileprogress writes into the existing object instead of
        /// replacing it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Filerate
        {
            get { return filerate; }
            set { filerate = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Fpercentcomplete
        {
            get { return fpercentcomplete; }
            set { fpercentcomplete = value; Notify("Fpercentcomplete"); }
        }
    }
}
