/*
 * Lets the user add, edit, remove and connect chat server entries (citem) that live in the parent
 * Window1's resources. The constructor copies the parent's lists into local resources before the
 * XAML loads. Connect adds the selected entry to the parent's open-connection collection, and only
 * if it is not already there. Apply pushes every bound control back into the selected entry. If
 * the display name changed, it then queues a change-username message for that entry's live
 * connection and waits for the connection thread to answer.
 */
namespace LilyPad
{
	/// <summary>
	/// Interaction logic for ChatClientWindow.xaml
	/// </summary>
	public partial class ChatClientWindow : System.Windows.Controls.Grid
	{
		private Window1 parentwnd;
		public ChatClientWindow(Window1 parentwnd, System.Collections.Generic.List<string> fontlist)
		{
			// All these resources are set before InitializeComponent so that the XAML resource
			// lookups find them when the controls are built.
			this.Resources["FontProvider"] = fontlist;
			var fontsCollection = new System.Drawing.Text.InstalledFontCollection();
			this.Resources ["defaultfonts"] =fontsCollection.Families;
			this.parentwnd = parentwnd;
			this.Resources ["canvas1"]=parentwnd.Canvas1;
			// The local "citems1" key holds the parent's full "citemsall1" list, not the parent's
			// own "citems1" open-connection collection.
			this.Resources ["citems1"]=parentwnd.Resources["citemsall1"];
			InitializeComponent();
			// Restores the entry last selected in the parent. The password is copied by hand
			// because PasswordBox.Password cannot be data-bound.
			navchatserverlistbox.SelectedItem = parentwnd.Resources ["selcitem1"];
			if (navchatserverlistbox.SelectedItem != null&& passtextbox!=null)
				passtextbox.Password = ((citem)navchatserverlistbox.SelectedItem).login.pass;
		}
		
		private void connectCClientButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (navchatserverlistbox.SelectedItem != null )
			{
				// This reads the parent's "citems1", the set of open connections, so each entry
				// can be connected at most once.
				bool isopen=((citems)parentwnd.Resources["citems1"]).Contains((citem)navchatserverlistbox.SelectedItem);
				if(!isopen)
				{
					parentwnd.Resources["selcitem1"]=(citem)navchatserverlistbox.SelectedItem;
					citem citem1=(citem)navchatserverlistbox.SelectedItem;
					// The item is passed by ref, so the entry added below is whatever the call
					// leaves in citem1.
					parentwnd.chatclientaddfolder(ref citem1,true);
					((citems)parentwnd.Resources["citems1"]).Add(citem1);
				}
				else
				{
					System.Windows.MessageBox.Show("Error: Only one connection instance allowed per site listed.");
				}
			}
			
			
		}
		private void closeCClientButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			
		}
		private void addchatserverbutton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// An unselected combo box yields an empty string, not null.
			string fonttype="";
			string fontcolor="";
			if (fonttypecombobox.SelectedValue != null)
				fonttype=fonttypecombobox.SelectedValue.ToString();
			if (fontcolorcombobox.SelectedValue != null)
				fontcolor=fontcolorcombobox.SelectedValue.ToString();
			((citems)parentwnd.Resources["citemsall1"]).Add(new citem(new StringObject(cservernametextbox.Text),new StringObject(displaynametextbox.Text),cserveraddresstextbox.Text,cserverporttextbox.Text,cserverfoldertextbox.Text,new loginpw(logintextbox.Text,passtextbox.Password),dlpathtextbox.Text,fonttype,fontcolor,soundpathtextbox.Text));
			
		}
		private void applychatserverbutton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (navchatserverlistbox.SelectedItem == null)
				return;
			// The old display name is captured before the bindings are pushed, because afterwards
			// the entry already holds the new text.
			string prevusername=((citem)navchatserverlistbox.SelectedItem).displayname.str;
			// Each UpdateSource writes the control's current value into the bound property of the
			// selected citem.
			logintextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			if (navchatserverlistbox.SelectedItem != null && passtextbox!=null)
				((citem)navchatserverlistbox.SelectedItem).login.pass = passtextbox.Password;
			dlpathtextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			fonttypecombobox.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedValueProperty).UpdateSource();
			fontcolorcombobox.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedValueProperty).UpdateSource();
			displaynametextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			cservernametextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			cserveraddresstextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			cserverporttextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			((citem)navchatserverlistbox.SelectedItem).Foldername=cserverfoldertextbox.Text;
			soundpathtextbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
			autoconncheckbox.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
			
			((System.Windows.Data.CollectionViewSource)this.Resources ["GroupedChatItems"]).View.Refresh();
			parentwnd.Resources["selcitem1"]=(citem)navchatserverlistbox.SelectedItem;
			folders folders1=(folders)parentwnd.Resources ["folders1"];
			// For example, a rename to "Bob" queues the message "4/Bob".
			if(prevusername!=displaynametextbox.Text)
			{
				foreach(folder fold in folders1)
				{
					// Only the first folder with conntype1 equal to 0 is searched, because of the
					// break below.
					if(fold.conntype1==0)
					{
						foreach(subfolder subfold in fold.subfolds)
						{
							if(subfold.citem1==(citem)navchatserverlistbox.SelectedItem)
							{
								if(subfold.conndomain.isconnected.bool1)
								{
									// Pulse wakes the connection thread. Wait then releases the
									// lock and blocks this UI thread until that thread pulses
									// back.
									lock(((ClientChatConn)subfold.conndomain).msgbox)
									{
										((ClientChatConn)subfold.conndomain).msgbox.Add(((int)MsgMode.chat.changeusername).ToString()+"/"+displaynametextbox.Text);
										System.Threading.Monitor.Pulse(((ClientChatConn)subfold.conndomain).msgbox);
										System.Threading.Monitor.Wait(((ClientChatConn)subfold.conndomain).msgbox);
									}
								}
								break;
							}
						}
						break;
					}
				}

			}
		}
		private void removechatserverbutton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// This removes the entry from the full site list held under the local "citems1" key.
			if ((citem)navchatserverlistbox.SelectedItem!= null)
				((citems)this.Resources ["citems1"]).Remove((citem)navchatserverlistbox.SelectedItem);
		}
		private void browsedlpath_Click (object sender, System.Windows.RoutedEventArgs e)
		{
			var folderBrowserDlg1=new System.Windows.Forms.FolderBrowserDialog();
			System.Windows.Forms.DialogResult result= folderBrowserDlg1.ShowDialog();
			if(result==System.Windows.Forms.DialogResult.OK)
			{
				dlpathtextbox.Text=folderBrowserDlg1.SelectedPath;
			}
		}
		private void browsesoundpath_Click (object sender, System.Windows.RoutedEventArgs e)
		{
			var folderBrowserDlg1=new System.Windows.Forms.FolderBrowserDialog();
			System.Windows.Forms.DialogResult result= folderBrowserDlg1.ShowDialog();
			if(result==System.Windows.Forms.DialogResult.OK)
			{
				soundpathtextbox.Text=folderBrowserDlg1.SelectedPath;
			}
		}
		private void newchatserverbutton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			string newname=((citems)parentwnd.Resources["citemsall1"]).findavailname();
			citem newsite=new citem();
			newsite.name.Str=newname;
			newsite.Displayname.Str="Unnamed";
			newsite.Foldername="New Folder";
			// Ports are stored as strings, and new entries start at "1024".
			newsite.Port="1024";
			((citems)parentwnd.Resources["citemsall1"]).Add(newsite);
			// Selecting the new entry raises SelectionChanged, which loads its empty password into
			// the box.
			navchatserverlistbox.SelectedItem=newsite;
		}
		private void navchatserverlistbox_SelectionChanged (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (navchatserverlistbox.SelectedItem != null&& passtextbox!=null)
				passtextbox.Password = ((citem)navchatserverlistbox.SelectedItem).login.pass;
		}
	}
}
