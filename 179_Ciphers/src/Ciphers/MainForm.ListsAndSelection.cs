using MelmeTro.core.j2cs;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ciphers
{
	internal partial class MainForm : Form, IEntryWriter
	{
		private static IFormatProvider formatProvider;
		private CertificateStore2 controller;
		private UserImpersonator model;
		private Button addButton;

		private void OnResetClick(object sender, EventArgs e)
		{
			certificateListView.SelectedItems.Clear();
			enumerationState.itemList.SelectedItems.Clear();
			keyListView.SelectedItems.Clear();
			enumerationState.options = null;
			applyButton2.Enabled = enableButton.Enabled = false;
		}

		private void OnRefreshClick(object sender, EventArgs e)
		{
			removeButton.Enabled = false;
			browseButton.Visible = false;
			enableButton.Location = new Point(browseButton.Location.X, enableButton.Location.Y);
			if (enumerationState.tabs.SelectedTab == generalTab)
			{
				browseButton.Visible = true;
				enableButton.Location = new Point(browseButton.Location.X + browseButton.Size.Width + 6, enableButton.Location.Y);
				LoadSources(1, enumerationState.sourceCombo);
			}
			else if (enumerationState.tabs.SelectedTab == itemsTab)
			{
				RefreshSourceList();
			}
		}

		/// <summary>
		/// Only flagged entries are collected; plain entries written by the controller are ignored
		/// here.
		/// </summary>
		void IEntryWriter.WriteEntry(byte[] data, string name, string type, string value, int start, int length)
		{
		}

		void IEntryWriter.WriteFlaggedEntry(byte[] data, string name, string type, string value, bool force)
		{
			// While busy, entries are dropped unless the caller forces them in.
			if (!isBusy || force)
			{
				// The entry captures the controller's current page index, certificate data and
				// store location, so the controller must be set up before it reads.
				enumerationState.items.Add(new FeedSession(controller.GetPageIndex(), controller.GetCertData(), controller.GetStoreLocation(), data));
			}
		}

		void IEntryWriter.WriteHeader(string name, int count, string value, int length)
		{
		}

		void IEntryWriter.WriteLabel(int index, string text)
		{
		}

		/// <summary>
		/// Comments from the controller are the store names, gathered into pendingItems for
		/// LoadSources.
		/// </summary>
		void IEntryWriter.WriteComment(string message)
		{
			pendingItems.Add(message);
		}

		protected FeedSession GetCurrentEntry()
		{
			return (FeedSession)(object)enumerationState.options;
		}

		/// <summary>
		/// Picks the tab for the entry's mode, resets the buttons, then fills that tab's views; any
		/// exception is shown in a message box and not rethrown.
		/// </summary>
		protected void SetCurrentEntry(FeedSession entry)
		{
			try
			{
				if (entry == null)
				{
					enumerationState.tabs.SelectedTab = generalTab;
				}
				else
				{
					// Modes with no case here (5 and 9 through 13, apart from 14) leave the
					// current tab unchanged.
					switch (entry.GetMode())
					{
					case 0:
						enumerationState.tabs.SelectedTab = itemsTab;
						break;
					case 1:
						enumerationState.tabs.SelectedTab = generalTab;
						break;
					case 2:
						enumerationState.tabs.SelectedTab = logTab2;
						break;
					case 3:
					case 4:
						enumerationState.tabs.SelectedTab = enumerationState.advancedTab;
						break;
					case 6:
					case 7:
						enumerationState.tabs.SelectedTab = detailsTab;
						break;
					case 8:
						enumerationState.tabs.SelectedTab = enumerationState.generalTab;
						break;
					case 14:
						enumerationState.tabs.SelectedTab = logTab;
						break;
					}
				}
				// Runs after the tab switch, because the button layout and the source list depend
				// on the selected tab.
				OnRefreshClick(null, null);
				// A null entry only selects the general tab and refreshes it.
				if (entry == null)
				{
					return;
				}
				switch (entry.GetMode())
				{
				case 0:
					FillList(enumerationState.itemList, entry);
					break;
				case 1:
					FillList(certificateListView, entry);
					break;
				case 2:
					// The filter and password are set before ShowResult, which reads them back to
					// configure the controller before the key list is reloaded.
					filterBox.Text = ByteConverter.DecodeUtf8(entry.GetPayload());
					passwordTextBox.Text = entry.GetFeedUrl();
					ShowResult(2, filterBox.Text, passwordTextBox.Text);
					RefreshItems(keyListView);
					FillList(keyListView, entry);
					break;
				case 6:
					ReadEntry(entry);
					break;
				case 7:
					ShowItem(entry);
					break;
				case 8:
				case 9:
					ApplyEntry(entry);
					break;
				case 14:
					ShowDetails(entry);
					break;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, CertificateSlot.ResolveString(13L, 3, 417220777), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void RefreshSourceList()
		{
			string domain = ControlBinder.GetDomainOrError(145, 200) as string;
			string userName = ResourceDecryptor.GetUserName(876, 'ͥ') as string;
			if (domain.Length <= 0)
			{
				fileLabel.Text = userName;
			}
			else
			{
				fileLabel.Text = domain + Program.DecryptString(620696344, typeof(BlockCipherTransform2), 4, null) + userName;
			}
			LoadSources(0, sourceCombo);
		}

		/// <summary>
		/// Index 0 reads the store names and index 1 the machine store names; any other index only
		/// clears the combo box.
		/// </summary>
		private void LoadSources(int index, ComboBox comboBox)
		{
			// pendingItems is cleared before and after, so only names written during this read
			// reach the combo box.
			pendingItems.Clear();
			comboBox.Items.Clear();
			controller.SetPageIndex(index);
			switch (index)
			{
			case 0:
				controller.ReadStoreNames();
				break;
			case 1:
				controller.ReadMachineStoreNames();
				break;
			}
			foreach (string name in pendingItems)
			{
				comboBox.Items.Add(name);
			}
			// Choosing the first item may raise the selection-changed handler, which loads that
			// store.
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}
			pendingItems.Clear();
		}

		private void ShowResult(int index, string data, string name)
		{
			controller.SetPageIndex(index);
			controller.SetStoreName(name);
			controller.SetCertData(ByteConverter.EncodeDefault(data));
		}

		private void OnSourceChanged(object sender, EventArgs e)
		{
			ShowResult(0, (string)((ComboBox)sender).SelectedItem, StringTable.DecodeString(1115147792, 2, null));
			RefreshItems(enumerationState.itemList);
		}

		private void OnSelectionChanged2(object sender, EventArgs e)
		{
			ShowResult(1, (string)((ComboBox)sender).SelectedItem, StringTable.DecodeString(1115147802, 8, null));
			RefreshItems(certificateListView);
		}

		/// <summary>
		/// Entries are gathered in enumerationState.items during ReadStoreContents, copied into the
		/// list and then cleared, so the buffer does not carry over between refreshes.
		/// </summary>
		private void RefreshItems(ListView listView)
		{
			listView.Items.Clear();
			listView.Focus();
			enumerationState.items.Clear();
			controller.ReadStoreContents();
			foreach (FeedSession entry in enumerationState.items)
			{
				ListViewItem listViewItem = new ListViewItem();
				listViewItem.Text = entry.ReadTag();
				listViewItem.SubItems.Add(entry.ReadAuthor());
				listViewItem.SubItems.Add(ResolveSetting(entry.ReadKind()));
				listViewItem.Tag = entry;
				listView.Items.Add(listViewItem);
			}
			enumerationState.items.Clear();
			// The first entry's details are shown only when the store is not empty.
			if (listView.Items.Count > 0)
			{
				FillList(listView, (FeedSession)listView.Items[0].Tag);
			}
		}
	}
}
