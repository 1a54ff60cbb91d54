using System.Collections.Generic;
using System.Drawing.Text;
using System.Drawing;

namespace FontManager
{
    /// <summary>
    /// Gets list of installed fonts. Items contain
    /// Font names, not actual fonts
    /// </summary>
    public class InstalledFonts : List<string>
    {
        public InstalledFonts()
        {
            InstalledFontCollection fonts = new InstalledFontCollection();

            foreach (FontFamily ff in fonts.Families)
            {
                this.Add(ff.Name);
            }
        }

    }
}
