/*
 * An observable collection of BaseUserConn that raises change notifications when items are added
 * or removed.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LilyPad
{
    public class connectdomains : ObservableCollection<BaseUserConn>
    {
        public connectdomains()
        {

        }

    }

}
