/*
 * Defines the state the main window saves, gathered in saveobject: two connection lists, the
 * folder tree, item lists, current selections and favourite rooms. The tree nests folder,
 * subfolder, item and subitem, and each level is held in an ObservableCollection so bound list and
 * tree controls follow changes. items groups subitems under named items and counts them, creating
 * an item on first use and dropping it when its count reaches zero. subfolder holds the panels
 * shown for its items and can take them back off a canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace LilyPad {
    // there are six objects that comprise a saveable object
    // the six. item, subitem, subfolder, folder, citem, and conninfo.
    // XAML does not handle hierarchical objects very well, so what we see is a lot of "hoops" we jump through
    // to make a data display/manipulation front-end.

    [Serializable]
    public class saveobject {
        /// <summary>
        /// Each field is public so XmlSerializer writes it, while its matching property below is
        /// marked XmlIgnore, so each value is written once. The properties exist for WPF data
        /// binding, which works on properties and not fields.
        /// </summary>
        public conninfos cconninfos1;
        public conninfos fconninfos1;
        public folders folders1;
        public citems citems1;
        public citems citemsall1;
        public citems fitemsall1;
        public citem selcitem;
        public citems fitems1;
        public citem selfitem;
        public favroomslist favrooms;
        public int selfilesitem;
        public int selchatsitem;
        public subfolders cssubfolder;

        /// <summary>
        /// Every collection and selection starts non-null, so a fresh or deserialized object
        /// lacking those elements has empty lists instead of nulls; the two int selections stay 0.
        /// </summary>
        public saveobject() {
            this.cconninfos1 = new conninfos();
            this.fconninfos1 = new conninfos();
            this.folders1 = new folders();
            this.citems1 = new citems();
            this.fitems1 = new citems();
            this.citemsall1 = new citems();
            this.fitemsall1 = new citems();
            this.selcitem = new citem();
            this.selfitem = new citem();
            this.favrooms = new favroomslist();
            this.cssubfolder = new subfolders();

        }

        [XmlIgnore()]
        public conninfos Cconninfos1 { get { return this.cconninfos1; } set { this.cconninfos1 = value; } }

        [XmlIgnore()]
        public conninfos Fconninfos1 { get { return this.fconninfos1; } set { this.fconninfos1 = value; } }

        [XmlIgnore()]
        public folders Folders1 { get { return this.folders1; } set { this.folders1 = value; } }

        [XmlIgnore()]
        public citems Citems1 { get { return this.citems1; } set { this.citems1 = value; } }

        [XmlIgnore()]
        public citems Citemsall1 { get { return this.citemsall1; } set { this.citemsall1 = value; } }

        [XmlIgnore()]
        public citems Fitemsall1 { get { return this.fitemsall1; } set { this.fitemsall1 = value; } }

        [XmlIgnore()]
        public citem Selcitem { get { return this.selcitem; } set { this.selcitem = value; } }

        [XmlIgnore()]
        public citems Fitems1 { get { return this.fitems1; } set { this.fitems1 = value; } }

        [XmlIgnore()]
        public citem Selfitem { get { return this.selfitem; } set { this.selfitem = value; } }

        [System.Xml.Serialization.XmlIgnore()]
        public favroomslist Favrooms { get { return this.favrooms; } set { this.favrooms = value; } }

        [XmlIgnore()]
        public int Selfilesitem { get { return this.selfilesitem; } set { this.selfilesitem = value; } }

        [XmlIgnore()]
        public int Selchatsitem { get { return this.selchatsitem; } set { this.selchatsitem = value; } }

        [XmlIgnore()]
        public subfolders Cssubfolder { get { return this.cssubfolder; } set { this.cssubfolder = value; } }

    }

    /// <summary>
    /// Contains an ObservableCollection of subfolders
    /// </summary>
    [Serializable]
    public class folder : subitem {
        /// <summary>
        /// folder nests subfolders the way subfolder nests items; the int constructor sets only the
        /// type number before creating the empty list.
        /// </summary>
        public subfolders subfolds;

        public folder() {
            this.subfolds = new subfolders();
        }

        public folder(int type1) {
            this.type1 = type1;
            this.subfolds = new subfolders();
        }

        [XmlIgnore()]
        public subfolders Subfolds { get { return this.subfolds; } set { this.subfolds = value; } }

    }

    /// <summary>
    /// Represents ObservableCollection of folder -- used in MainWindow for connection creation
    /// </summary>
    public class folders : ObservableCollection<folder> {
        public void discall() {

        }

        public folders()
            : base() {
        }
    }

    [Serializable]
    public class subfolder : subitem {
        public items items1;
        /// <summary>
        /// conndomain is XmlIgnore'd on both the field and its property, so the live connection
        /// object is not written out with the tree.
        /// </summary>
        [XmlIgnore]
        public BaseUserConn conndomain;

        public subfolder() {
            this.type1 = 0;
            this.name.Str = string.Empty;
            this.panel1 = new Grid();
            items1 = new items();
            this.haspanel = false;
            conndomain = new BaseUserConn();
            // A subfolder's subf1 points at itself, and items created by items.AddItem get the
            // subfolder passed in, so nodes at both levels can reach their subfolder.
            this.subf1 = this;
        }

        public subfolder(int conntype1, int type1, StringObject name, Grid panel1, items items1, bool haspanel, BaseUserConn conndomain) {
            this.conntype1 = conntype1;
            this.type1 = type1;
            this.name = name;
            this.panel1 = panel1;
            this.items1 = items1;
            this.haspanel = haspanel;
            this.conndomain = conndomain;
            this.subf1 = this;
        }

        // used by create-connection-insertion
        public subfolder(int conntype1, int type1, Grid panel1, items items1, bool haspanel, BaseUserConn conndomain, ref citem citem1) {
            this.conntype1 = conntype1;
            this.type1 = type1;
            // This overload takes the name from citem1 and keeps a reference to that same citem.
            this.name = citem1.name;
            this.panel1 = panel1;
            this.items1 = items1;
            this.haspanel = haspanel;
            this.conndomain = conndomain;
            this.subf1 = this;
            this.citem1 = citem1;
        }

        public subfolder(int conntype1, int type1, StringObject name, Grid panel1, items items1, bool haspanel, BaseUserConn conndomain, ref citem citem1) {
            this.conntype1 = conntype1;
            this.type1 = type1;
            this.name = name;
            this.panel1 = panel1;
            this.items1 = items1;
            this.haspanel = haspanel;
            this.conndomain = conndomain;
            this.subf1 = this;
            this.citem1 = citem1;
        }

        /// <summary>
        /// Removes each panel this subfolder owns from the canvas: subitem panels inside each item,
        /// then each item's panel, then its own, checking haspanel at every level.
        /// </summary>
        public void removegrids(ref Canvas selcanvas, ref TreeView seltreeview) {
            // A null or empty items1 skips straight to the subfolder's own panel.
            if (this.items1 != null) {
                if (this.items1.Count > 0) {
                    foreach (item item1 in this.items1) {
                        foreach (subitem subitem1 in item1.sitems1) {
                            if (subitem1.haspanel) {
                                selcanvas.Children.Remove(subitem1.panel1);
                            }
                        }
                        if (item1.haspanel) {
                            selcanvas.Children.Remove(item1.panel1);
                        }
                    }
                }
            }
            if (this.haspanel) {
                selcanvas.Children.Remove(this.panel1);
            }
        }

        [XmlIgnore()]
        public items Items1 { get { return this.items1; } set { this.items1 = value; } }

        [XmlIgnore()]
        public BaseUserConn Conndomain { get { return this.conndomain; } set { this.conndomain = value; } }
    }

    [Serializable]
    public class subfolders : ObservableCollection<subfolder> {
        public subfolders() : base() {
        }
    }

    /// <summary>
    /// inherits subitem; contains a contents which as an items-type
    /// </summary>
    [Serializable]
    public class item : subitem {
        /// <summary>
        /// numitems is raised by items.AddItem and lowered by RemoveItem. The constructors leave it
        /// 0 even when the passed sitems1 already has entries.
        /// </summary>
        public subitems sitems1;
        public int numitems;

        public item() {
            this.type1 = 0;
            this.Name = new StringObject();
            this.panel1 = new Grid();
            this.haspanel = false;
            this.sitems1 = new subitems();
        }

        public item(int conntype1, int type1, StringObject name, Grid panel1, subitems sitems1, bool haspanel) {
            this.conntype1 = conntype1;
            this.name = name;
            this.panel1 = panel1;
            this.type1 = type1;
            this.haspanel = haspanel;
            this.sitems1 = sitems1;
        }

        [XmlIgnore()]
        public subitems Sitems1 { get { return this.sitems1; } set { this.sitems1 = value; } }

    }

    /// <summary>
    ///  Items are observable collections of item objects. 
    ///  Contents are represented with ObservableCollection(T). 
    /// </summary>
    [Serializable]
    public class items : ObservableCollection<item> {

        /// <summary>
        /// Example: on an empty list, AddItem("Rooms", a, f, 2) creates item "Rooms" with image
        /// type 2, subitem a and numitems 1. A later AddItem("Rooms", b, f, 5) finds it and appends
        /// b, raising numitems to 2. The 5 is ignored, since imgtype is used only for a new item.
        /// </summary>
        public void AddItem(string inname, subitem initem, subfolder selsubf1, int imgtype) {
            bool contains = false;

            // add a subitem the item
            foreach (item item1 in this.Items) {
                if (item1.name.str == inname) {
                    item1.sitems1.Add(initem);
                    item1.numitems++;
                    contains = true;
                    // Stopping at the first match, and creating an item only when none matched,
                    // keeps one item per name for entries added here.
                    break;
                }
            }

            if (!contains) {
                // A new item has no panel and gets selsubf1 as its subf1.
                item item1 = new item(0, imgtype, new StringObject(inname), null, new subitems(), false);
                item1.sitems1.Add(initem);
                item1.subf1 = selsubf1;
                item1.numitems++;
                this.Add(item1);
            }
        }

        /// <summary>
        /// Continuing the example: RemoveItem("Rooms", a) drops a and lowers numitems to 1.
        /// Removing b brings it to 0, and the "Rooms" item itself leaves the list. A name with no
        /// item does nothing.
        /// </summary>
        public void RemoveItem(string inname, subitem initem) {
            // remove a subitem from the item
            foreach (item item1 in this.Items) {
                if (item1.name.str == inname) {
                    item1.sitems1.Remove(initem);
                    item1.numitems--;
                    if (item1.numitems == 0) {
                        this.Remove(item1);
                    }
                    // The break also ends the foreach right after this.Remove, since continuing to
                    // enumerate a collection changed inside the loop would throw.
                    break;
                }
            }
        }

        public items()
            : base() {
        }
    }

    [Serializable]
    public class subitems : ObservableCollection<subitem> {
        public subitems() : base() {
        }
    }
}
