/*
 * Holds one saved site: a server or room address, its nickname, a folder name, an admin flag, and
 * three lists of login names, passwords and ports. The login lists are ObservableCollections, so
 * bound views see entries being added or cleared even though most property setters raise no
 * PropertyChanged. applynew copies another site into this one. It clears the three lists and
 * refills them through AddRange, keeping the same collection objects so bindings stay attached to
 * them. XmlIgnore on the properties means XmlSerializer writes those values through the public
 * fields instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LilyPad
{
    [Serializable]
    public class siteinfo : System.ComponentModel.INotifyPropertyChanged
    {
        //INotifyPropertyChanged obj
        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove {
                    if (propertyChangedHandler != null)
                        propertyChangedHandler -= value;
                   }
        }
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached.
        /// </summary>
        public void Notify(string propName)
        {
            if (propertyChangedHandler != null) { propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propName)); }
        }

        public ObservableCollection<string> loginname; //Info about user accounts
        public ObservableCollection<string> loginpass;
        public string address; //server or room address
        public ObservableCollection<string> loginport;
        public string name; //server nickname
        public string foldername;
        public BoxBool isadmin;

        /// <summary>
        /// Appends each source list to its matching list in order. The three lists are filled
        /// independently, so the same index lines up across them only when the sources have equal
        /// lengths.
        /// </summary>
        public void AddRange(ObservableCollection<string> lname, ObservableCollection<string> lpass, ObservableCollection<string> lport)
        {
            foreach (var i in lname)
            {
                loginname.Add(i);
            }
            foreach (var i in lpass)
            {
                loginpass.Add(i);
            }
            foreach (var i in lport)
            {
                loginport.Add(i);
            }
        }

        public siteinfo()
        {
            this.loginname = new ObservableCollection<string>();
            this.loginpass = new ObservableCollection<string>();
            this.loginport = new ObservableCollection<string>();
            this.name = "";
            this.address = "";
            this.foldername = "";
            // A new site always starts as not admin.
            this.isadmin = new BoxBool(false);
        }
        public siteinfo(string foldername, string name, string address)
        {
            this.loginname = new ObservableCollection<string>();
            this.loginpass = new ObservableCollection<string>();
            this.loginport = new ObservableCollection<string>();
            this.foldername = foldername;
            this.name = name;
            this.address = address;
            this.isadmin = new BoxBool(false);
        }

        public void applynew(siteinfo insite1)
        {
            // Clearing instead of replacing keeps the same collection instances, so views bound to
            // them get Clear and Add events rather than losing their source.
            this.loginname.Clear();
            this.loginpass.Clear();
            this.loginport.Clear();
            this.AddRange(insite1.loginname, insite1.loginpass, insite1.loginport);
            this.name = insite1.name;
            this.foldername = insite1.foldername;
            this.address = insite1.address;
            this.isadmin = insite1.isadmin;
        }

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged so bindings move to the new one.
        /// Changes inside the collection are reported by the collection itself.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<string> Loginname
        {
            get { return loginname; }
            set { loginname = value; Notify("Loginname"); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<string> Loginpass
        {
            get { return loginpass; }
            set { loginpass = value; Notify("Loginpass"); }
        }

        /// <summary>
        /// This property and the ones below raise no change notice, and only their backing fields
        /// are serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<string> Loginport
        {
            get { return loginport; }
            set { loginport = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Name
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
        public BoxBool Isadmin
        {
            get { return isadmin; }
            set { isadmin = value; }
        }
    }
}
