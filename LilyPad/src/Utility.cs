/*
 * Holds observable data objects for the client: connection settings (citem), account rights and
 * limits (userRights), saved room logins (roomconninfo), a shared mutable boolean (BoxBool) and
 * one user present in a channel (userinchan). Every class follows the same pattern: a private
 * handler field behind synchronized add/remove accessors, a Notify method that raises
 * PropertyChanged, and public fields mirrored by public properties. In citem and userRights the
 * properties carry XmlIgnore, so XmlSerializer writes only the lower-case fields while views bind
 * to the properties. Only setters that call Notify tell a bound view to refresh; the other setters
 * change the value silently.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

//created: 04/03/2013
//updated: 11/03/2013

namespace LilyPad
{
    /// <summary>
    /// Synchronised collection of client settings
    /// </summary>
    [Serializable]
    public class citem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged. Notify invokes it directly, and the custom
        /// accessors below combine and remove handlers on it.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;
        /// <summary>
        /// Each accessor marked MethodImplOptions.Synchronized locks on this instance, so two
        /// threads subscribing at once cannot both read the old delegate and lose one of the
        /// combined handlers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChangedHandler -= value; }
        }
        /// <summary>
        /// Raises PropertyChanged with propName as the changed property and this object as sender.
        /// Nothing happens when no handler is attached. Setters pass their own property name, e.g.
        /// "Selfonttype", which a binding compares with the property it shows.
        /// </summary>
        public void Notify(string propName) 
        {
            PropertyChangedEventHandler handler = propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }     
        }

        /// <summary>
        /// Client's IP address
        /// </summary>
        public string address;

        /// <summary>
        /// Client's port
        /// </summary>
        public string port;

        /// <summary>
        /// Client's name
        /// </summary>
        public StringObject name;

        /// <summary>
        /// Client's root folder name
        /// </summary>
        public string foldername;

        /// <summary>
        /// Client's download user path
        /// </summary>
        public string clientdlpath;

        /// <summary>
        /// Client's self display font
        /// </summary>
        public string selfonttype;

        /// <summary>
        /// Client's self display font color
        /// </summary>
        public string selfontcolor;

        /// <summary>
        /// Client's display name
        /// </summary>
        public StringObject displayname;

        /// <summary>
        /// Client's login information
        /// </summary>
        public loginpw login;

        /// <summary>
        /// Client's sound names/file names connections
        /// </summary>
        public soundfiles sounds;

        /// <summary>
        /// Client's sound files path
        /// </summary>
        public string soundpath;

        /// <summary>
        /// Client's auto connect at client opening
        /// </summary>
        public bool autoconn;

        /// <summary>
        /// Connection setting is completed
        /// </summary>
        public bool isset;

        /// <summary>
        /// Gives a blank, not yet configured setting: isset stays false while the other two
        /// constructors set it true. It also fills a default font ("Courier New", "Black"), a
        /// default folder label and a login built as loginpw("everyone", "").
        /// </summary>
        public citem()
        {
            this.name = new StringObject();
            this.displayname = new StringObject();
            this.address = string.Empty;
            this.port = string.Empty;
            this.foldername = "New Folder";
            this.clientdlpath = "";
            this.selfonttype = "Courier New";
            this.selfontcolor = "Black";
            this.login = new loginpw("everyone", "");
            // Appends a fixed subfolder to the user's Personal folder with a literal backslash.
            // For example, a Personal folder of C:\Docs gives C:\Docs\Lilypad Chat\Sounds. The
            // other two constructors do not use this default: one uses an empty string and the
            // other uses the caller's value.
            this.soundpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Lilypad Chat\\Sounds";
            this.sounds = new soundfiles();
            this.isset = false;
            this.autoconn = false;
        }

        /// <summary>
        /// Create a new citem object
        /// </summary>
        /// <param name="name">Display name</param>
        /// <param name="address">IP address</param>
        /// <param name="port">Port</param>
        /// <param name="foldername">Root folder display name</param>
        public citem(StringObject name, string address, string port, string foldername, loginpw login)
        {
            // name and login are stored as the given references, so a null argument is kept as
            // null. displayname starts as a new empty StringObject, and sounds is always created
            // fresh here.
            this.name = name;
            this.displayname = new StringObject();
            this.address = address;
            this.port = port;
            this.foldername = foldername;
            this.clientdlpath = "";
            this.selfonttype = "Courier New";
            this.selfontcolor = "Black";
            this.login = login;
            this.soundpath = "";
            this.sounds = new soundfiles();
            this.isset = true;
            this.autoconn = false;
        }

        /// <summary>
        /// Create a new citem object
        /// </summary>
        /// <param name="name">Display name</param>
        /// <param name="displayname">Name displayed to users</param>
        /// <param name="address">IP address</param>
        /// <param name="port">Port</param>
        /// <param name="foldername">Root folder display name</param>
        /// <param name="clientdlpath">Download path</param>
        /// <param name="selfonttype">Self displayed font</param>
        /// <param name="selfontcolor">Self displayed font color</param>
        /// <param name="login">Login information</param>
        /// <param name="soundpath">Sound files path</param>
        public citem(StringObject name, StringObject displayname, string address, string port,
            string foldername, loginpw login, string clientdlpath, string selfonttype, string selfontcolor, string soundpath)
        {
            // Takes every user-supplied setting from the arguments, but sounds is still created
            // new and autoconn still starts false. isset is true, marking the connection setting
            // as complete.
            this.name = name;
            this.displayname = displayname;
            this.address = address;
            this.port = port;
            this.foldername = foldername;
            this.clientdlpath = clientdlpath;
            this.selfonttype = selfonttype;
            this.selfontcolor = selfontcolor;
            this.login = login;
            this.soundpath = soundpath;
            this.sounds = new soundfiles();
            this.isset = true;
            this.autoconn = false;
        }

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing this property next to the public field it
        /// wraps, so each value appears once in the XML. This holds for every property of citem.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Port
        {
            get { return port; }
            set { port = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Name
        {
            get { return name; }
            set { name = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Foldername
        {
            get { return foldername; }
            set { foldername = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Clientdlpath
        {
            get { return clientdlpath; }
            set { clientdlpath = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Selfonttype
        {
            get { return selfonttype; }
            // This is the only citem setter that calls Notify, so a bound view refreshes after a
            // font change. Assignments through the other properties, or straight to the fields,
            // raise no event.
            set { selfonttype = value; Notify("Selfonttype"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Selfontcolor
        {
            get { return selfontcolor; }
            set { selfontcolor = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public StringObject Displayname
        {
            get { return displayname; }
            set { displayname = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public loginpw Login
        {
            get { return login; }
            set { login = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public soundfiles Sounds//sound filenames that correspond to all possible events
        {
            get { return sounds; }
            set { sounds = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Soundpath
        {
            get { return soundpath; }
            set { soundpath = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public bool Autoconn
        {
            get { return autoconn; }
            set { autoconn = value; }
        }
    }

    /// <summary>
    /// Defines all characteristics of a user
    /// </summary>
    [Serializable]
    public class userRights : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChangedHandler -= value; }
        }
        public void Notify(string propName) 
        {
            PropertyChangedEventHandler handler = propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// User Ownership type: Owner, Admin, Moderator for chatrooms, Uploader, Leech, Banned
        /// </summary>
        public int usertype;//0-owner, 1-administrator, 2-channel moderator, 3-uploader, 4-leecher, 5-banned
        /// <summary>
        /// Rights bits of the user on that server: 0x01 make rooms, 0x02 change fonts, 0x04 make sounds
        /// </summary>
        public byte sid;
        /// <summary>
        /// Display name 
        /// </summary>
        public string uname;

        /// <summary>
        /// Total downloaded size limit for the leech user
        /// </summary>
        public long dltotal;

        /// <summary>
        /// Total uploaded limit for the leech user
        /// </summary>
        public long ultotal;

        /// <summary>
        /// Personal share maps that are accessible to the user
        /// </summary>
        public dirmaps shares;
        /// <summary>
        /// Maintaining a list of autosaved folder searches in the server
        /// </summary>
        public foldersearches searches;
        //a backup of the password from login pw
        /// <summary>
        /// Login password for, same as login.pword
        /// </summary>
        public string pwd;

        /// <summary>
        /// Maximum user limit that can use the login name
        /// </summary>
        public int maxusers;

        /// <summary>
        /// Maximum user limit that can log in from one IP
        /// </summary>
        public int maxuperip;
        /// <summary>
        /// Download speed limit on the download speed of the person who's downloading from them
        /// </summary>
        public int dlspeed;
        /// <summary>
        /// Upload speed of the connection to the client requesting this user's shares
        /// </summary>
        public int ulspeed;

        /// <summary>
        /// For the server admin to disable a login
        /// </summary>
        public bool enabled;

        /// <summary>
        /// A parameterless account has usertype 0, is enabled, and has empty name and password. It
        /// gets new empty shares and searches. A value of 0 in maxusers, maxuperip, dlspeed and
        /// ulspeed means no limit. sid, dltotal and ultotal are left at their default of zero.
        /// </summary>
        public userRights()
        {
            this.usertype = 0;
            this.uname = string.Empty;
            this.pwd = string.Empty;
            this.shares = new dirmaps();
            this.enabled = true;
            this.maxusers = 0;//0=unlimited connections allowed
            this.maxuperip = 0;
            this.dlspeed = 0;//0=no speed limit
            this.ulspeed = 0;
            this.searches = new foldersearches();
        }

        /// <summary>
        /// Stores every argument as given, including the shares and searches references, without
        /// checking them. sid, dltotal and ultotal are not parameters and stay zero.
        /// </summary>
        public userRights(string uname, string pwd, dirmaps shares,foldersearches searches, bool enabled,
            int maxusers, int maxuperip, int dlspeed, int ulspeed, int usertype)
        {
            this.usertype = usertype;
            this.uname = uname;
            this.pwd = pwd;
            this.shares = shares;
            this.enabled = enabled;
            this.maxusers = maxusers;//0=unlimited connections allowed
            this.maxuperip = maxuperip;
            this.dlspeed = dlspeed;//0=no speed limit
            this.ulspeed = ulspeed;
            this.searches = searches;
        }

        /// <summary>
        /// Copies each field from inrights by plain assignment. sid, dltotal and ultotal are not copied
        /// and stay zero in the new object. Passing a null inrights throws NullReferenceException on the
        /// first field read.
        /// </summary>
        public userRights(userRights inrights)
        {
            this.usertype = inrights.usertype;
            this.uname = inrights.uname;
            this.pwd = inrights.pwd;
            this.shares = inrights.shares;
            this.enabled = inrights.enabled;
            this.maxusers = inrights.maxusers;
            this.maxuperip = inrights.maxuperip;
            this.dlspeed = inrights.dlspeed;
            this.ulspeed = inrights.ulspeed;
            this.searches = inrights.searches;
        }

        /// <summary>
        /// Builds an enabled account with the given name, password and type. It has new empty
        /// shares and searches and uses 0 (unlimited) for every connection and speed limit.
        /// </summary>
        public userRights(string uname, string pwd, int usertype)
        {
            this.usertype = usertype;
            this.uname = uname;
            this.pwd = pwd;
            this.shares = new dirmaps();
            this.enabled = true;
            this.maxusers = 0;
            this.maxuperip = 0;
            this.dlspeed = 0;
            this.ulspeed = 0;
            this.searches = new foldersearches();
        }

        /// <summary>
        /// Usertype and Uname are the only userRights setters that raise PropertyChanged. Changes
        /// to limits, shares or Enabled do not refresh a bound view by themselves.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Usertype
        {
            get { return usertype; }
            set { usertype = value; Notify("Usertype"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public byte Sid
        {
            // sid is a byte of rights bits, so it can only range from 0 to 255.
            get { return sid; }
            set { sid = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Uname
        {
            get { return uname; }
            set { uname = value; Notify("Uname"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public long Dltotal
        {
            get { return dltotal; }
            set { dltotal = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public long Ultotal
        {
            get { return ultotal; }
            set { ultotal = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public dirmaps Shares
        {
            get { return shares; }
            set { shares = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public foldersearches Searches
        {
            get { return searches; }
            set { searches = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Pwd
        {
            get { return pwd; }
            set { pwd = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Maxusers
        {
            get { return maxusers; }
            set { maxusers = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Maxuperip
        {
            get { return maxuperip; }
            set { maxuperip = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Dlspeed
        {
            get { return dlspeed; }
            set { dlspeed = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Ulspeed
        {
            get { return ulspeed; }
            set { ulspeed = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
    }

    /// <summary>
    /// Maintains the user login ID/Password for rooms
    /// </summary>
    public class roomconninfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike citem and userRights, this class has no Serializable attribute, and its
        /// properties carry no XmlIgnore.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { propertyChangedHandler += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { propertyChangedHandler -= value; }
        }
        public void Notify(string propName)
        {
            PropertyChangedEventHandler handler = propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Room name the connection login belongs to
        /// </summary>
        public string roomname;
        /// <summary>
        /// Loginname of the connection
        /// </summary>
        public string loginuname;
        /// <summary>
        /// Login password of the connection
        /// </summary>
        public string loginpass;
        public bool autoJoin;

        /// <summary>
        /// Starts with empty room, login name and password, and with autoJoin false.
        /// </summary>
        public roomconninfo() 
        {
            this.roomname = "";
            this.loginuname = "";
            this.loginpass = "";
            this.autoJoin = false;
        }

        /// <summary>
        /// Stores the four values as given, with no null or empty check.
        /// </summary>
        public roomconninfo(string roomname, string loginuname, string loginpass, bool autoJoin)
        {
            this.roomname = roomname;
            this.loginuname = loginuname;
            this.loginpass = loginpass;
            this.autoJoin = autoJoin;
        }
        /// <summary>
        /// Every setter in this class calls Notify, even when the new value equals the old one. A
        /// view bound to any of the four properties refreshes on each assignment.
        /// </summary>
        public string Roomname { get { return roomname; } set { roomname = value; Notify("Roomname"); } }
        public string Loginuname {get { return loginuname; } set { loginuname = value; Notify("Loginuname"); }}
        public string Loginpass { get { return loginpass; } set { loginpass = value; Notify("Loginpass"); } }
        public bool AutoJoin { get { return autoJoin; } set { autoJoin = value; Notify("AutoJoin"); } }
    }

    /// <summary>
    /// A simple class to create a Boolean pointer
    /// </summary>
    public class BoxBool : INotifyPropertyChanged
    {
        /// <summary>
        /// Wrapping a bool in a class lets several holders share one reference. A change made
        /// through one holder is seen by all of them, and each change through Bool1 raises this
        /// object's event.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { propertyChangedHandler += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { propertyChangedHandler -= value; }
        }
        public void Notify(string propName)
        {
            PropertyChangedEventHandler handler = propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// bool1 keeps its default value of false.
        /// </summary>
        public BoxBool()
        {
        }
        public BoxBool(bool inbool)
        {
            bool1 = inbool;
        }

        /// <summary>
        /// Boolean pointer
        /// </summary>
        public bool bool1;
        /// <summary>
        /// Only writes through Bool1 raise PropertyChanged. Assigning bool1 directly changes the
        /// value without notifying bound views.
        /// </summary>
        public bool Bool1
        {
            get { return bool1;}
            set { bool1 = value; Notify("Bool1");}
        }
    }

    /// <summary>
    /// Maintains a list of users in a channel
    /// </summary>
    public class userinchan : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { propertyChangedHandler += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { propertyChangedHandler -= value; }
        }
        public void Notify(string propName)
        {
            PropertyChangedEventHandler handler = propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// Is this person a server owner
        /// </summary>
        public BoxBool isserver;
        /// <summary>
        /// Username of that person logged into the room
        /// </summary>
        public string uname;
        /// <summary>
        /// No constructor sets logintype, so it stays null until Logintype is assigned. Its setter,
        /// unlike the other two in this class, does not call Notify.
        /// </summary>
        public string logintype;

        /// <summary>
        /// Assigns through the properties, so Notify runs twice. No handler can be attached yet at
        /// this point, so no event is raised. isserver may be a BoxBool shared with other objects.
        /// </summary>
        public userinchan(BoxBool isserver, string uname)
        {
            Isserver = isserver;
            Uname = uname;
        }

        /// <summary>
        /// Setting Isserver replaces the box reference and notifies this object's listeners.
        /// Flipping isserver.Bool1 instead raises PropertyChanged only on the BoxBool, not on this
        /// userinchan.
        /// </summary>
        public BoxBool Isserver { get { return isserver; } set { isserver = value; Notify("Isserver"); } }
        public string Uname { get { return uname; } set { uname = value; Notify("Uname"); } }
        public string Logintype { get { return logintype; } set { logintype = value; } }
    }
}
