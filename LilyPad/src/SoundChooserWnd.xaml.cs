/*
 * Shows the sound files under a folder as a tree so the user can preview them or add them to a
 * favourites list. The constructor wraps the folder in a single root soundfile and stores it as
 * the "maindir" resource. It also stores the Y position of the button that opened the window as
 * "parentbuttontop". Each play or add button carries its soundfile in its Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WMPLib;

namespace LilyPad
{
    /// <summary>
    /// Interaction logic for SoundChooserWnd.xaml
    /// </summary>
    public partial class SoundChooserWnd : Window
    {
        private string soundpath;
        private soundfiles favs;
        public SoundChooserWnd(string soundpath, soundfiles favs, System.Windows.Point parentbutton)
        {
            Resources["parentbuttontop"] = parentbutton.Y;
            this.soundpath = soundpath;
            this.favs = favs;
            soundfiles newsoundfs = new soundfiles();
                // The display name is the text after the last backslash: "C:\snd\alerts" gives
                // "alerts", and a path with no backslash keeps the whole string, since LastIndexOf
                // returns -1.
                soundfile newsoundf = new soundfile(0,this.soundpath,this.soundpath.Substring(this.soundpath.LastIndexOf('\\') + 1, this.soundpath.Length - this.soundpath.LastIndexOf('\\') - 1));
                soundlist.dolist(newsoundf);
                newsoundfs.Add(newsoundf);
               Resources["maindir"] = newsoundfs;
            
            InitializeComponent();
        this.Topmost = true;
        }
        private void okbutton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void addsound_Click(object sender, RoutedEventArgs e)
        {
            soundfile sfile = (soundfile)((Button)sender).Tag;
            // Adds the same soundfile object that is shown in the tree, so an entry can be added
            // more than once.
            favs.Add(sfile);
        }

        private void playsound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                soundfile sfile = (soundfile)((Button)sender).Tag;
                // A new player is created on each click and starts playing as soon as its URL is
                // set; any failure is shown in a message box.
                WindowsMediaPlayer sound = new WindowsMediaPlayerClass();
                sound.URL = sfile.path;
                sound.controls.play();

            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
    }
}
