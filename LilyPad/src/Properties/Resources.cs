using System.Drawing;

namespace LilyPad.Properties
{
    // the program's embedded resources
    internal class Resources
    {
        internal static Icon Lillypad
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("LilyPad.Resources.Lillypad.ico")); }
        }
    }
}
