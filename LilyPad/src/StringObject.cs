/*
 * Wraps one string in an object that can be shared and bound: every holder of the same
 * StringObject sees new text set through Str, and Str raises PropertyChanged. ToString returns the
 * text, so the object displays as its string.
 */
using System;



namespace LilyPad
{
    [Serializable]
    public class StringObject : System.ComponentModel.INotifyPropertyChanged
    {
        public string str;

        //INotifyPropertyChanged obj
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

        public StringObject()
        {
            str = "";
        }
        public StringObject(string str)
        {
            this.str = str;
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Str
        {
            get { return str; }
            // Writing the str field directly changes the text without this notification.
            set { str = value; Notify("Str"); }
        }

        public override string ToString()
        {
            return str;
        }
    }
}
