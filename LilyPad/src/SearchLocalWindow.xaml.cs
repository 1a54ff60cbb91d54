/*
 * Window that searches the folders granted to the user rights of a chosen server entry. Its
 * results collection is placed in resources before InitializeComponent so the list binds to it.
 * Each search clears the collection, and dirsearch2.dosearch refills it. The window stays on top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Diagnostics;

namespace LilyPad
{
    public partial class SearchLocalWindow : Window
    {

        private fileinfos1 results;

        public SearchLocalWindow(conninfos allfs)
        {
            results = new fileinfos1();
            this.Resources["searchresults"] = results;
            this.Resources["allfservs"] = allfs;
            
            InitializeComponent();
            this.Topmost = true;
        }

        private void searchbutton_Click(object sender, RoutedEventArgs e)
        {
            if(fileserver.SelectedItem != null){
                results.Clear();
                conninfo fserver = (conninfo)fileserver.SelectedItem;
                // Lower-cased once here and then passed to every folder search.
                string searchtext = searchtextbox.Text.ToLower();
                foreach (userRights ur in fserver.fur) {
                    foreach (foldersearch fs in ur.searches)
                    {
                        // Every folder search of every user right adds to the same results
                        // collection, starting at level 0 down to the configured depth.
                        dirsearch2.dosearch(searchtext, fs.foldname, int.Parse(fs.depth), 0, ur.shares, results);
                    }
                }
            }
        }

        private void searchfiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the result's subdir through the shell.
            if (searchfiles.SelectedItem != null)
                Process.Start(((fileinfo)searchfiles.SelectedItem).subdir);
        }

        private void closebutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
