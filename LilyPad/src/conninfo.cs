/*
 * Holds one connection's settings so that XmlSerializer can save and load them. The public fields
 * are what gets written, and each matching property is marked XmlIgnore so the same value is not
 * written twice; the properties only expose the fields to data binding. The default constructor
 * gives every reference member its own fresh object and sets a default port block. Notify raises
 * PropertyChanged, but no setter here calls it, so code that changes a value must call Notify
 * itself for bound controls to refresh.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;

namespace LilyPad
{
    // For connection info
    [Serializable]
    public class conninfo : INotifyPropertyChanged
    {
        // Connection Setup
        public loginpw login;
        public StringObject name;
        /// <summary>
        /// The XML element names come from these field names, so renaming a field changes the saved
        /// format and that value is no longer read from existing files.
        /// </summary>
        public int initport;
        public int begport;
        public int endport;
        public int maxusers;
        public int selitemnum;
        public IPNames banslist;
        public fileuserrights fur;

        // Relay Connection Info
        public loginpw relaylogin;
        public ringsites ringsites1;

        // Connection Messages
        public StringObject welcomemsg = new StringObject("Welcome to my new server!");
        /// <summary>
        /// autoconn gets no assignment in the constructor, so it starts false.
        /// </summary>
        public bool autoconn;

        // For notifying controls (such as labels) that a variable has changed
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// The explicit add and remove store subscribers in the private delegate, which Notify
        /// reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add    { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        // Notifies bound controls that a property has changed
        public void Notify(string propName)
        {
            // The null check skips raising the event when no control has subscribed.
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        // Constructors
        public conninfo()
        {
            // Each instance gets its own objects, so two connections never share a login, ban list
            // or ring site list through their defaults.
            login = new loginpw();
            name = new StringObject();
            // The defaults give an initial port of 1024 and a range from 1025 to 1034, which is
            // ten ports inclusive, the same count as maxusers. The setters accept any value, so
            // keeping begport no greater than endport is left to the caller.
            initport = 1024;
            begport = 1025;
            endport = 1034;
            maxusers = 10;
            selitemnum = 0;
            banslist = new IPNames();
            fur = new fileuserrights();
            relaylogin = new loginpw();
            ringsites1 = new ringsites();
        }

        // Must use XmlIgnore Tag to get rid of properties that don't have associated xaml data bindings
        [XmlIgnore]
        public loginpw Login
        {
            get { return login; }
            set { login = value; }
        }
        [XmlIgnore]
        public StringObject Name
        {
            get { return name; }
            set { name = value; }
        }
        [XmlIgnore]
        public int Initport
        {
            get { return initport; }
            set { initport = value; }
        }
        [XmlIgnore]
        public int Begport
        {
            get { return begport; }
            set { begport = value; }
        }
        [XmlIgnore]
        public int Endport
        {
            get { return endport; }
            set { endport = value; }
        }
        [XmlIgnore]
        public int Maxusers
        {
            get { return maxusers; }
            set { maxusers = value; }
        }
        [XmlIgnore]
        public int Selitemnum
        {
            get { return selitemnum; }
            set { selitemnum = value; }
        }
        [XmlIgnore]
        public IPNames Banslist
        {
            get { return banslist; }
            set { banslist = value; }
        }
        [XmlIgnore]
        public fileuserrights Fur
        {
            get { return fur; }
            set { fur = value; }
        }
        [XmlIgnore]
        public loginpw Relaylogin
        {
            get { return relaylogin; }
            set { relaylogin = value; }
        }
        /// <summary>
        /// The property name differs from its field, so the saved element is named ringsites1, not
        /// Ringsites.
        /// </summary>
        [XmlIgnore]
        public ringsites Ringsites
        {
            get { return ringsites1; }
            set { ringsites1 = value; }
        }
        [XmlIgnore]
        public StringObject Welcomemsg
        {
            get { return welcomemsg; }
            set { welcomemsg = value; }
        }
        [XmlIgnore]
        public bool Autoconn
        {
            get { return autoconn; }
            set { autoconn = value; }
        }
    }
}
