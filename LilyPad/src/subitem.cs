/*
 * Represents one node in the connection tree and is saved with XmlSerializer. Only name,
 * conntype1, type1, haspanel and citem1 are written. The Grid references and the containing
 * subfolder are XmlIgnore, so after loading they hold whatever the parameterless constructor left:
 * panel1 is a new empty Grid, and subf1 and highestgrid are null until the caller sets them again.
 * Only the Name setter raises PropertyChanged, so a rename refreshes bound labels but other
 * changes do not.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;

namespace LilyPad
{
    /* Subitems are the basic items stored in our connection tree */
    [Serializable]
    public class subitem : INotifyPropertyChanged
    {
        [XmlIgnore]
        public Grid panel1;         //reference to grid controls (for images or panel to present for each connection type)
        public StringObject name;
        public int conntype1;       //type of ConnectionObject (bind server, bind client, etc.)
        public int type1;           //type of subitem (new, basic, favorites)
        public bool haspanel;       //if the subitem has a grid panel that it references (is a Server or Client connection)
        [XmlIgnore]
        public subfolder subf1;     //the folder where the subitem is contained
        [XmlIgnore]
        public Grid highestgrid;    //the grid where the user puts all their controls for this subitem's client or server
        // eg. highestgrid is where the client connection has its login information, progressbar, chat box, etc

        public citem citem1;        //to reference which ConnectionObject the subitem represents

        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        // Notifies bound controls that a property has changed
        public void Notify(string propName)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        // Constructors
        public subitem()
        {
            // XmlSerializer needs this parameterless constructor. conntype1 and citem1 keep their
            // defaults of 0 and null.
            type1 = 0;
            name = new StringObject();
            panel1 = new Grid();
            haspanel = false;
        }

        /// <summary>
        /// This constructor leaves citem1 and highestgrid null, and it does not create panel1 when
        /// none is passed. Callers must supply a Grid, or set one later, before using panel1.
        /// </summary>
        public subitem(int conntype1, int type1, StringObject name, Grid panel1, bool haspanel, subfolder subf1)
        {
            this.conntype1 = conntype1;
            this.name = name;
            this.panel1 = panel1;
            this.type1 = type1;
            this.haspanel = haspanel;
            this.subf1 = subf1;
        }

        // Must use XmlIgnore Tag to get rid of properties that don't have associated xaml data bindings
        [XmlIgnore]
        public Grid Panel1
        {
            get { return panel1; }
            set { panel1 = value; }
        }

        [XmlIgnore]
        public StringObject Name
        {
            get { return name; }
            set
            {
                name = value;
                // The string must match the property name exactly for bindings to refresh. It is
                // raised even when the same object is assigned again.
                Notify("Name");
            }
        }
        [XmlIgnore]
        public int Conntype1
        {
            get { return conntype1; }
            set { conntype1 = value; }
        }
        [XmlIgnore]
        public int Type1
        {
            get { return type1; }
            set { type1 = value; }
        }
        [XmlIgnore]
        public bool Haspanel
        {
            get { return haspanel; }
            set { haspanel = value; }
        }
        [XmlIgnore]
        public citem Citem1
        {
            get { return citem1; }
            set { citem1 = value; }
        }
    }
}
