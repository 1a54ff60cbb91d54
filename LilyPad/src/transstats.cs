/*
 * Holds progress for one file transfer: bytes read, total bytes, speed, percent complete, and
 * texts for rate and times. Only Complete, Rate, Timeremaining and Timeelapsed raise
 * PropertyChanged. The byte counts and speed change silently, so a view showing them won't update
 * by itself. settimes pushes the display values by setting all four notifying properties in one
 * call.
 */
namespace LilyPad
{
    public class transstats : System.ComponentModel.INotifyPropertyChanged
    {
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

        public long totalread;
        public long total;
        public int speed;
        public int complete;
        public string rate;
        public string timeremaining;
        public string timeelapsed;

        /// <summary>
        /// rate is left null here, unlike the two time strings, which start empty.
        /// </summary>
        public transstats()
        {
            totalread = 0;
            total = 0;
            speed = 0;
            complete = 0;
            timeelapsed = "";
            timeremaining = "";
        }

        /// <summary>
        /// Raises four events in the order Complete, Rate, Timeelapsed, Timeremaining, so a
        /// listener handling an early event sees the later values not yet updated.
        /// </summary>
        public void settimes(int complete, string rate, string timeremaining, string timeelapsed)
        {
            this.Complete = complete;
            this.Rate = rate;
            this.Timeelapsed = timeelapsed;
            this.Timeremaining = timeremaining;
        }

        public long Totalread { get { return totalread; } set { totalread = value; } }
        public long Total { get { return total; } set { total = value; } }
        public int Speed { get { return speed; } set { speed = value; } }
        public int Complete { get { return complete; } set { complete = value; Notify("Complete"); } }
        public string Rate { get { return rate; } set { rate = value; Notify("Rate"); } }
        public string Timeremaining { get { return timeremaining; } set { timeremaining = value; Notify("Timeremaining"); } }
        public string Timeelapsed { get { return timeelapsed; } set { timeelapsed = value; Notify("Timeelapsed"); } }
    }
}
