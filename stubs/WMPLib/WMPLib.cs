// Stand-in for the Windows Media Player COM interop (WMPLib), which cannot be had here.
// Only the members LilyPad calls: URL, controls.play() and settings.volume.
// play() hands the file at URL to System.Media.SoundPlayer (WAV only) and does nothing more;
// the volume is kept but SoundPlayer has no volume control.
using System.Media;

namespace WMPLib
{
    public interface WindowsMediaPlayer
    {
        string URL { get; set; }
        IWMPControls controls { get; }
        IWMPSettings settings { get; }
    }

    public interface IWMPControls
    {
        void play();
    }

    public interface IWMPSettings
    {
        int volume { get; set; }
    }

    public class WindowsMediaPlayerClass : WindowsMediaPlayer, IWMPControls, IWMPSettings
    {
        public string URL { get; set; }
        public IWMPControls controls { get { return this; } }
        public IWMPSettings settings { get { return this; } }
        public int volume { get; set; }

        public void play()
        {
            new SoundPlayer(URL).Play();
        }
    }
}
