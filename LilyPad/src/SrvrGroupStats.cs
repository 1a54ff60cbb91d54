/*
 * Groups server users under one class name, holding them in a SrvrUserStats1 created fresh for
 * each instance. The third constructor starts the group with one user already added. Neither
 * Classname nor Users raises PropertyChanged, and Notify is protected and not called here.
 * Bindings therefore see changes only through the held collection.
 */
namespace LilyPad
{
    public class SrvrGroupStats : System.ComponentModel.INotifyPropertyChanged
    {
        public string classname;
        public SrvrUserStats1 users;

        //INotifyPropertyChanged obj
        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }
        protected void Notify(string propName)
        {
            if (propertyChangedHandler != null) { propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propName)); }
        }

        public SrvrGroupStats()
        {
            this.classname = "";
            this.users = new SrvrUserStats1();
        }

        public SrvrGroupStats(string classname)
        {
            this.classname = classname;
            users = new SrvrUserStats1();
        }

        public SrvrGroupStats(string classname, SrvrUserStats user)
        {
            this.classname = classname;
            this.users = new SrvrUserStats1();
            this.users.Add(user);
        }

        /// <summary>
        /// XmlIgnore here and on Users means XmlSerializer writes these values through the public
        /// fields.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Classname
        {
            get { return classname; }
            set { classname = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public SrvrUserStats1 Users
        {
            get { return users; }
            set { users = value; }
        }
    }
}
