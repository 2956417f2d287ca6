/*
 * Shows a tabbed dialog for choosing a certificate or key from the system store, the user store, a
 * PFX file, a PEM file, a public key or certificate file, or an SSH public key. The constructor's
 * mode decides which tabs stay. Store names and certificate entries do not come back as return
 * values. The shared certManager calls back into this form through ICertificateCallback, and the
 * fH and x handlers append to the stores and certificates lists, which the populate methods read
 * and then clear. Changing tabs refills a store combo box, and changing a combo opens that store
 * and refills its list view. Clicks and Open buttons set selectedCertificate and enable OK and
 * Clear.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;

namespace App.Keyed
{
	/// <summary>
	/// Form that allows users to select a certificate store and select a private key contained within it.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateCallback
	{
        /// <summary>
        /// FormatDate parses with the invariant culture so that the month abbreviation in
        /// "dd-MMM-yyyy" is read the same way whatever the user's culture is.
        /// </summary>
        private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;

        private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreate;
		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabPage tabPageSystemStore;
		private System.Windows.Forms.TabPage tabPageUserStore;
		private System.Windows.Forms.TabPage tabPagePFX;
		private System.Windows.Forms.TabPage tabPagePEM;
		private System.Windows.Forms.TabPage tabPagePublic;
		private System.Windows.Forms.TabPage tabPageSSHPublic;
		// System Store
		private System.Windows.Forms.GroupBox grpSysStore;
		private System.Windows.Forms.GroupBox grpSysCerts;
		private System.Windows.Forms.ComboBox comboBoxCMStores;
		private System.Windows.Forms.ListView lvCertificatesSys;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		// User Store
		private System.Windows.Forms.GroupBox grpUserCerts;
		private System.Windows.Forms.ListView lvCertificatesUser;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.GroupBox grpUserStore;
		private System.Windows.Forms.ComboBox comboBoxUserStores;
		private System.Windows.Forms.GroupBox grpUserAccount;
		// PFX Store
		private System.Windows.Forms.GroupBox grpPFXCerts;
		private System.Windows.Forms.ListView lvCertificatesPFX;
		private System.Windows.Forms.ColumnHeader columnHeader12;
		private System.Windows.Forms.ColumnHeader columnHeader13;
		private System.Windows.Forms.ColumnHeader columnHeader14;
		private System.Windows.Forms.GroupBox grpPFXFile;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.GroupBox grpPEMData;
		private System.Windows.Forms.TextBox txtPEMData;
		private System.Windows.Forms.TextBox txtPFXFile;
		private System.Windows.Forms.Button bPFXOpen;
		private System.Windows.Forms.GroupBox grpPublicKeyData;
		private System.Windows.Forms.TextBox txtPublicKeyData;
		private System.Windows.Forms.GroupBox grpPublicKey;
		private System.Windows.Forms.Button bPublicOpen;
		private System.Windows.Forms.Button bPublicBrowse;
		private System.Windows.Forms.TextBox txtPublicKeyLocation;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label lblCurUser;
		private System.Windows.Forms.Button bChangeUser;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtPFXPassword;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox grpPEMFile;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtPEMFilePassword;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button bPEMOpen;
		private System.Windows.Forms.TextBox txtPEMFileLocation;
		private System.Windows.Forms.Button bPEMBrowse;
		private System.Windows.Forms.GroupBox grpSSHPublicData;
		private System.Windows.Forms.TextBox txtSSHPublicData;
		private System.Windows.Forms.GroupBox grpSSHPublicKey;
		private System.Windows.Forms.Button bSSHOpen;
		private System.Windows.Forms.Button bSSHBrowse;
		private System.Windows.Forms.TextBox txtSSHPublicLocation;

		/// <summary>
		/// The entry currently chosen, handed out by GetSelectedCertificate; null after Clear or
		/// when a text box has been emptied.
		/// </summary>
		CertificateItem selectedCertificate;
		/// <summary>
		/// Created with this form as both arguments, so its enumeration callbacks land in the
		/// ICertificateCallback methods below.
		/// </summary>
		CertificateGenerator certManager;
		CredentialStore credentialStore;

		/// <summary>
		/// Filled by the x callback while certManager.XY() runs; PopulateListView empties it before
		/// and after each use, so it holds entries only during one listing.
		/// </summary>
		System.Collections.ArrayList certificates = new System.Collections.ArrayList();
		/// <summary>
		/// Filled by the fH callback during XO or XX, and cleared both before and after
		/// PopulateCMStoreWithStores copies it into a combo box.
		/// </summary>
		System.Collections.ArrayList stores = new System.Collections.ArrayList();

        /// <summary>
        /// True for any mode other than 1. It makes the x callback drop entries without a private
        /// key and changes the PEM browse filter.
        /// </summary>
        bool privateKeyMode = false;

        /// <summary>
        /// Throws FormatException unless the text matches the pattern exactly, for example
        /// "05-Mar-2030 14:20:00", which becomes the current culture's short date, such as
        /// "3/5/2030" under en-US.
        /// </summary>
        private static string FormatDate(string a)
        {
            string b = DateTime.ParseExact(a, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
            return (b);
        }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CertificateSelectorForm() : this (1)
		{
		}

		/// <summary>
		/// Constructor, specifies if the certificate selection form selects public keys and certificates or private keys.
		/// </summary>
		/// <param name="mode">1 for public keys and certificates; any other value for private keys, 3 showing the system store only</param>
		public CertificateSelectorForm(int mode)
		{
            // Mode 1 keeps every tab; mode 3 leaves only the system store tab; any other value
            // keeps the system, user, PFX and PEM tabs.
            privateKeyMode = (mode != 1);

            // The controls must exist before the tab pages below are removed or selected.
            InitializeComponent();
            // certManager must be set before the tab handler runs, because that handler enumerates
            // stores through it.
            certManager = new CertificateGenerator(this, this);
			credentialStore = new CredentialStore();
            if (privateKeyMode)
            {
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";
                tabControlMain.TabPages.Remove(tabPagePublic);
                tabControlMain.TabPages.Remove(tabPageSSHPublic);
                if (mode == 3)
                {
                    tabControlMain.TabPages.Remove(tabPagePEM);
                    tabControlMain.TabPages.Remove(tabPagePFX);
                    tabControlMain.TabPages.Remove(this.tabPageUserStore);
                }
                tabControlMain.SelectedTab = tabPageSystemStore;
            }
            else
            {
                tabControlMain.SelectedTab = this.tabPageUserStore;
            }
			// The direct call loads the initial tab's stores even when setting SelectedTab raised
			// no change event, as happens when the system store tab was already selected.
			tabControlMain_SelectedIndexChanged(null, null);
		}

		// ICertificateCallback events
		void ICertificateCallback.y(byte[] cert, string sSubject, string sIssuer, string sExpirationDate, int keySize, int signatureAlgorithm)	{}
		/// <summary>
		/// Called once per enumerated certificate. The item is built from certManager's Y(), W()
		/// and v() values at the moment of the callback, together with the issued-to name, so it
		/// reflects the entry being reported.
		/// </summary>
		void ICertificateCallback.x(byte[] serial, string sIssuedTo, string sIssuedBy, string sExpirationDate, bool hasPrivateKey)
		{
			if(privateKeyMode && !hasPrivateKey)
				return;
			certificates.Add(new CertificateItem(certManager.Y(), certManager.W(), certManager.v(), sIssuedTo));
		}
		void ICertificateCallback.B(string alias, int entryType, string sExpirationDate, int flags) {}
		void ICertificateCallback.yd(int numBytesInFile, string RSAXMLKey)  {}
		/// <summary>
		/// Called once per store name during XO or XX.
		/// </summary>
		void ICertificateCallback.fH(string sStore) 
		{
			stores.Add(sStore);
		}

        /// <summary>
        /// Returns the current choice, or null when nothing is selected.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected CertificateItem GetSelectedCertificate()
        {
            CertificateItem a = this.selectedCertificate;
            return (a);
        }

        /// <summary>
        /// Restores an earlier choice in two passes. The first switch picks the tab for the type
        /// code: 0 user, 1 system, 2 PFX, 6 PEM, 8 or 9 public, 10 SSH. A null item selects the
        /// system tab, and other codes keep the current tab. The second switch reloads that source
        /// and reselects the entry. Any exception is shown in a message box.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void SelectCertificate(CertificateItem a)
        {
            try
            {

                if (a != null)
                {
                    switch (a.T())
                    {
                        case (0):
                            tabControlMain.SelectedTab = this.tabPageUserStore;
                            break;
                        case (1):
                            tabControlMain.SelectedTab = tabPageSystemStore;
                            break;
                        case (2):
                            tabControlMain.SelectedTab = tabPagePFX;
                            break;
                        case (6):
                            tabControlMain.SelectedTab = tabPagePEM;
                            break;
                        case (8):
                        case (9):
                            tabControlMain.SelectedTab = tabPagePublic;
                            break;
                        case (10):
                            tabControlMain.SelectedTab = tabPageSSHPublic;
                            break;
                    }
                }
                else
                {
                    tabControlMain.SelectedTab = tabPageSystemStore;
                }
                // This must come before the second switch. It refills the store combo boxes, and
                // setting their SelectedItem afterwards raises the combo handlers that open the
                // store and list its certificates.
                tabControlMain_SelectedIndexChanged(null, null);

                if (a != null)
                {
                    switch (a.T())
                    {
                        case (0):
                            this.comboBoxUserStores.SelectedItem = CertificateConverter.eC(a.E());
                            ShowListView(this.lvCertificatesUser, a);
                            break;
                        case (1):
                            comboBoxCMStores.SelectedItem = CertificateConverter.eC(a.E());
                            ShowListView(lvCertificatesSys, a);
                            break;
                        case (2):
                            this.txtPFXFile.Text = CertificateConverter.eC(a.E());
                            this.txtPFXPassword.Text = a.D();
                            // The PFX file is reopened with the saved path and password before it
                            // is listed, since no combo handler does this for PFX.
                            OpenPFXStore(2, txtPFXFile.Text, this.txtPFXPassword.Text);
                            PopulateListView(this.lvCertificatesPFX);
                            ShowListView(this.lvCertificatesPFX, a);
                            break;
                        case (6):
                            PopulatePEM(a);
                            break;
                        case (8):
                        case (9):
                            PopulatePublicKey(a);
                            break;
                        case (10):
                            PopulateSSH(a);
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show(this, e.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
		/// <summary>
		/// Drops the selection in all three certificate lists and forgets the chosen entry.
		/// </summary>
		private void bClear_Click(object sender, System.EventArgs e)
		{
			this.lvCertificatesSys.SelectedItems.Clear();
			this.lvCertificatesUser.SelectedItems.Clear();
			this.lvCertificatesPFX.SelectedItems.Clear();
			this.selectedCertificate = null;
			bClear.Enabled = false;
		}

		/// <summary>
		/// Each tab change disables OK until a new choice is made, and shows Create only on the
		/// system store tab. Tabs other than the two store tabs keep their fields as they were.
		/// </summary>
		private void tabControlMain_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.bOK.Enabled = false;
			bCreate.Visible = false;
			if(tabControlMain.SelectedTab == tabPageSystemStore)
			{
				bCreate.Visible = true;
				PopulateCMStoreWithStores(1, comboBoxCMStores);
			}
			else if(tabControlMain.SelectedTab == this.tabPageUserStore)
				PopulateUserStoreWithStores();
		}

		private void PopulateUserStoreWithStores()
		{
			string sDomain = System.Environment.UserDomainName;
			string sUser = System.Environment.UserName;

            if (sDomain.Length > 0)
            {
                this.lblCurUser.Text = sDomain + "\\" + sUser;
            }
            else
            {
                this.lblCurUser.Text = sUser;
            }
			PopulateCMStoreWithStores(0, this.comboBoxUserStores);
		}

		/// <summary>
		/// Clears the shared list and the combo, sets the mode on certManager, and lets XO (mode 0)
		/// or XX (mode 1) report store names through fH; any other mode adds none. Selecting index
		/// 0 raises the combo's change handler, which lists the first store. With no stores nothing
		/// is selected and the list view keeps its old rows.
		/// </summary>
		private void PopulateCMStoreWithStores(int mode, System.Windows.Forms.ComboBox comboBox)
		{
			stores.Clear();
			comboBox.Items.Clear();
			certManager.A(mode);

			switch(mode)
			{
				case 0:
					certManager.XO(); 
					break;
				case 1:
					certManager.XX(); 
					break;
			}

			foreach(string s in stores)
				comboBox.Items.Add(s);
			
			if(comboBox.Items.Count > 0)
				comboBox.SelectedIndex = 0;
			// Cleared so names from this call cannot mix with a later enumeration.
			stores.Clear();
		}

		/// <summary>
		/// Used for user and system stores as well, with an empty password: mode 0 is a user store,
		/// 1 a system store and 2 a PFX file. The mode and password are set before the store name
		/// is passed in with s.
		/// </summary>
		private void OpenPFXStore(int mode, string filename, string password)
		{
			certManager.A(mode);
			certManager.D(password);
			certManager.s(CertificateConverter.er(filename));
		}

		private void comboBoxUserStores_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OpenPFXStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			PopulateListView(this.lvCertificatesUser);
		}

		private void comboBoxCMStores_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OpenPFXStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			PopulateListView(lvCertificatesSys);
		}

		/// <summary>
		/// Enumerates the store last opened on certManager. XY() triggers one x callback per entry,
		/// each entry becomes a row whose Tag holds its CertificateItem, and the first row is then
		/// selected automatically, which enables OK.
		/// </summary>
		private void PopulateListView(System.Windows.Forms.ListView listView)
		{
			listView.Items.Clear();
			listView.Focus();
			certificates.Clear();
			certManager.XY();

			foreach(CertificateItem certInfo in certificates)
			{
				System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
				item.Text = certInfo.j();
				item.SubItems.Add(certInfo.z());
				// The date column goes through FormatDate, so an expiration string in another
				// format throws and stops the listing partway.
				item.SubItems.Add(FormatDate(certInfo.X()));
                item.Tag = certInfo;
				listView.Items.Add(item);
			}
			certificates.Clear();

			if (listView.Items.Count > 0)
			{
				ShowListView(listView, (CertificateItem)listView.Items[0].Tag);
			}
		}

		/// <summary>
		/// Shared by the three certificate lists. It takes the first selected row, passes its item
		/// to certManager.n, and enables OK and Clear.
		/// </summary>
		private void listView_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView listView = sender as System.Windows.Forms.ListView;
			if(listView != null && listView.SelectedItems.Count > 0)
			{
				selectedCertificate = (CertificateItem)listView.SelectedItems[0].Tag;
				certManager.n(selectedCertificate);
                bClear.Enabled = this.bOK.Enabled = true;
            }
		}

		/// <summary>
		/// Selects every row whose j() value matches the given item according to
		/// CertificateConverter.z; the last match becomes selectedCertificate. With no match the
		/// rows end up unselected, but selectedCertificate and the buttons are left unchanged.
		/// </summary>
		private void ShowListView(System.Windows.Forms.ListView listView, CertificateItem certInfo)
		{
			listView.SelectedItems.Clear();
			listView.Focus();
			foreach(System.Windows.Forms.ListViewItem li in listView.Items)
			{
				CertificateItem curCertInfo = (CertificateItem)li.Tag;
				if (CertificateConverter.z(certInfo.j(), curCertInfo.j()))
				{
					li.Selected = true;
					li.Focused = true;
					selectedCertificate = curCertInfo;
                    bClear.Enabled = this.bOK.Enabled = true;
                }
			}
		}

		/// <summary>
		/// Shared by all four Browse buttons. The PEM button falls through to the last two
		/// branches, whose filter depends on privateKeyMode.
		/// </summary>
		private void bPFXBrowse_Click(object sender, System.EventArgs e)
		{
			if(sender == this.bPFXBrowse)
				OpenCertFileFileDialog(txtPFXFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			else if(sender == this.bPublicBrowse)
				OpenCertFileFileDialog(txtPublicKeyLocation, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			else if (sender == bSSHBrowse)
				OpenCertFileFileDialog(txtSSHPublicLocation, "SSH Public Key Files (*)|*");
			else if(privateKeyMode)
				OpenCertFileFileDialog(txtPEMFileLocation, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
            else
                OpenCertFileFileDialog(txtPEMFileLocation, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
        }

		private void OpenCertFileFileDialog(System.Windows.Forms.TextBox textBox, string strFilter)
		{
			// Appends an all-files choice, so a filter such as "PFX Files
			// (*.pfx;*.p12)|*.pfx;*.p12" ends with "|All Files (*.*)|*.*". Cancelling leaves the
			// text box unchanged.
			openFileDialog.Filter = strFilter+"|All Files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
			{
				textBox.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Fills the path and password fields, shows bb() as the key text, and adds the converted
		/// O() value on a new line only when it is non-empty.
		/// </summary>
		private void PopulatePEM(CertificateItem a)
		{
			txtPEMFileLocation.Text = CertificateConverter.eC(a.E());
			txtPEMFilePassword.Text = a.D();
			this.txtPEMData.Text = a.bb();
			string c = CertificateConverter.eC(a.O());
			if (c.Length > 0)
				this.txtPEMData.Text += "\r\n" + c;
			selectedCertificate = a;
			bClear.Enabled = this.bOK.Enabled = true;
		}

		/// <summary>
		/// ModifiedChanged fires in both directions, so only the flip to true, which comes from a
		/// user edit, is acted on. Empty text clears the selection; otherwise the text is converted
		/// and parsed into a new item. On a parse error the flag is reset so the next edit raises
		/// the event again.
		/// </summary>
		private void txt_ModifiedChanged(object sender, System.EventArgs e)
		{
			if(this.txtPublicKeyData.Modified)
			{
				try
				{
					string b64 = this.txtPublicKeyData.Text;
					if(b64.Length == 0)
						PopulatePublicKey(null);
					else
						PopulatePublicKey(new CertificateItem(CertificateConverter.er(b64)));
				}
				catch (System.Exception g)
				{
					System.Windows.Forms.MessageBox.Show(this, g.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					this.txtPublicKeyData.Modified = false;
				}
			}
		}

		/// <summary>
		/// For type 8 it shows the file path and the converted O() value. For any other type it
		/// clears the path and shows the converted E() value. A null item disables OK and Clear.
		/// </summary>
		private void PopulatePublicKey(CertificateItem a)
		{
			if(a != null)
			{
				if(a.T() == 8)
				{
					this.txtPublicKeyLocation.Text = CertificateConverter.eC(a.E());
					this.txtPublicKeyData.Text = CertificateConverter.eC(a.O());
				}
				else
				{
					this.txtPublicKeyLocation.Text = "";
					this.txtPublicKeyData.Text = CertificateConverter.eC(a.E());
				}
				bClear.Enabled = this.bOK.Enabled = true;
			}
			else
				bClear.Enabled = this.bOK.Enabled = false;
			// The flag is reset here, so ModifiedChanged fires with Modified false and the handler
			// above returns without parsing again.
			this.txtPublicKeyData.Modified = false;
		    this.selectedCertificate = a;
		}

		/// <summary>
		/// Works like the public-key handler, but wraps the converted text as a type 10 item with
		/// an empty password and "*".
		/// </summary>
		private void txtSSHPublicData_ModifiedChanged(object sender, System.EventArgs e)
		{
			if(txtSSHPublicData.Modified)
			{
				try
				{
					string b64 = txtSSHPublicData.Text;
					if(b64.Length == 0)
						PopulateSSH(null);
					else
						PopulateSSH(new CertificateItem(10, CertificateConverter.er(b64), "", "*"));
				}
				catch (System.Exception g)
				{
					System.Windows.Forms.MessageBox.Show(this, g.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					txtSSHPublicData.Modified = false;
				}
			}
		}

		/// <summary>
		/// Shows the converted O() value of the item, or disables OK and Clear when the item is
		/// null.
		/// </summary>
		private void PopulateSSH(CertificateItem a)
		{
			if(a != null)
			{
				txtSSHPublicData.Text = CertificateConverter.eC(a.O());
				bClear.Enabled = this.bOK.Enabled = true;
			}
			else
				bClear.Enabled = this.bOK.Enabled = false;
			txtSSHPublicData.Modified = false;
		    this.selectedCertificate = a;
		}

		/// <summary>
		/// Shared by the four Open buttons and dispatches on the sender. Exceptions from reading or
		/// parsing a file are reported in a message box.
		/// </summary>
		private void bOpen_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(sender == bPFXOpen)
				{
					OpenPFXStore(2, txtPFXFile.Text, this.txtPFXPassword.Text);
					PopulateListView(this.lvCertificatesPFX);
				}
				else if(sender == bPEMOpen)
				{
					PopulatePEM(new CertificateItem(6, txtPEMFileLocation.Text, txtPEMFilePassword.Text, "*"));
				}
				else if(sender == bPublicOpen)
					PopulatePublicKey(new CertificateItem(txtPublicKeyLocation.Text));
				else if(sender == bSSHOpen)
					PopulateSSH(new CertificateItem(10, txtSSHPublicLocation.Text, "", "*"));
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// On OK the two values from the change-user dialog go to credentialStore.R, and the user
		/// store tab is then refilled for the new account.
		/// </summary>
		private void bUserStores_Click(object sender, System.EventArgs e)
		{
			try
			{
				ChangeUserForm usf = new ChangeUserForm();	
				if(usf.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					credentialStore.R(usf.p(), usf.k());
					PopulateUserStoreWithStores();
				}
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Creates a self-signed certificate in the store selected in the system store combo, then
		/// lists that store and selects the new entry.
		/// </summary>
		private void bCreate_Click(object sender, System.EventArgs e)
		{
			// Windows versions with major version 5 or lower are turned away before any
			// certificate work is done.
			if(System.Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
				return;
			}

			try
			{
			// Generate a self-signed certificate that can be used for SSL
			CertificateGenerator csc = new CertificateGenerator(null, new Object());
			((CertificateGeneratorBase)csc).D("UsePlatformSecurityAPI=false");
			// A separate generator, created without this form as its callback, is used here, so
			// its enumeration never touches the stores or certificates lists.
			csc.n(new CertificateItem());
			csc.X().p("1.3.6.1.5.5.7.3.1");
			csc.A(1);
			// The target store is the one shown in the system store combo box.
			// If nothing is selected, the cast yields null.
			csc.s(CertificateConverter.eg((string)comboBoxCMStores.SelectedItem));
			csc.F(5 * 365);															// 5 years
			csc.b("sha256");
			// Four random bytes are read as an Int32, and masking with Int32.MaxValue clears the
			// sign bit, so the serial falls between 0 and 2147483647; for example 0xFFFFFFFB (-5)
			// becomes 2147483643.
			byte[] serial = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(serial);
			csc.X("CN=" + RemotingServiceInfo.GetServiceName(), BitConverter.ToInt32(serial, 0) & Int32.MaxValue);
			((CertificateGeneratorBase)csc).D("UsePlatformSecurityAPI=true");
			// The listing uses the form's own certManager, so it shows the store that manager last
			// opened rather than the generator's target.
			PopulateListView(lvCertificatesSys);

			if(this.lvCertificatesSys.Items.Count > 0)
			{
				ShowListView(this.lvCertificatesSys, csc.X());
			}
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
        }

		#region Auto-generated Code

		/// <summary>
		/// Builds the controls and wires their events. The list views share listView_Click, all
		/// Browse buttons go to bPFXBrowse_Click, and all Open buttons go to bOpen_Click. OK and
		/// Cancel close the dialog through their DialogResult, and OK starts disabled. The system
		/// store combo is a DropDownList, while the user store combo accepts typed text.
		/// </summary>
		private void InitializeComponent()
		{
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.bClear = new System.Windows.Forms.Button();
            this.bCreate = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPagePFX = new System.Windows.Forms.TabPage();
            this.grpPFXCerts = new System.Windows.Forms.GroupBox();
            this.lvCertificatesPFX = new System.Windows.Forms.ListView();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.grpPFXFile = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPFXFile = new System.Windows.Forms.TextBox();
            this.txtPFXPassword = new System.Windows.Forms.TextBox();
            this.bPFXBrowse = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.bPFXOpen = new System.Windows.Forms.Button();
            this.tabPagePEM = new System.Windows.Forms.TabPage();
            this.grpPEMFile = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPEMFilePassword = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.bPEMOpen = new System.Windows.Forms.Button();
            this.txtPEMFileLocation = new System.Windows.Forms.TextBox();
            this.bPEMBrowse = new System.Windows.Forms.Button();
            this.grpPEMData = new System.Windows.Forms.GroupBox();
            this.txtPEMData = new System.Windows.Forms.TextBox();
            this.tabPageSystemStore = new System.Windows.Forms.TabPage();
            this.grpSysCerts = new System.Windows.Forms.GroupBox();
            this.lvCertificatesSys = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.grpSysStore = new System.Windows.Forms.GroupBox();
            this.comboBoxCMStores = new System.Windows.Forms.ComboBox();
            this.tabPageUserStore = new System.Windows.Forms.TabPage();
            this.grpUserAccount = new System.Windows.Forms.GroupBox();
            this.lblCurUser = new System.Windows.Forms.Label();
            this.bChangeUser = new System.Windows.Forms.Button();
            this.grpUserCerts = new System.Windows.Forms.GroupBox();
            this.lvCertificatesUser = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.grpUserStore = new System.Windows.Forms.GroupBox();
            this.comboBoxUserStores = new System.Windows.Forms.ComboBox();
            this.tabPagePublic = new System.Windows.Forms.TabPage();
            this.grpPublicKeyData = new System.Windows.Forms.GroupBox();
            this.txtPublicKeyData = new System.Windows.Forms.TextBox();
            this.grpPublicKey = new System.Windows.Forms.GroupBox();
            this.bPublicOpen = new System.Windows.Forms.Button();
            this.txtPublicKeyLocation = new System.Windows.Forms.TextBox();
            this.bPublicBrowse = new System.Windows.Forms.Button();
            this.tabPageSSHPublic = new System.Windows.Forms.TabPage();
            this.grpSSHPublicData = new System.Windows.Forms.GroupBox();
            this.txtSSHPublicData = new System.Windows.Forms.TextBox();
            this.grpSSHPublicKey = new System.Windows.Forms.GroupBox();
            this.bSSHOpen = new System.Windows.Forms.Button();
            this.txtSSHPublicLocation = new System.Windows.Forms.TextBox();
            this.bSSHBrowse = new System.Windows.Forms.Button();
            this.tabControlMain.SuspendLayout();
            this.tabPagePFX.SuspendLayout();
            this.grpPFXCerts.SuspendLayout();
            this.grpPFXFile.SuspendLayout();
            this.tabPagePEM.SuspendLayout();
            this.grpPEMFile.SuspendLayout();
            this.grpPEMData.SuspendLayout();
            this.tabPageSystemStore.SuspendLayout();
            this.grpSysCerts.SuspendLayout();
            this.grpSysStore.SuspendLayout();
            this.tabPageUserStore.SuspendLayout();
            this.grpUserAccount.SuspendLayout();
            this.grpUserCerts.SuspendLayout();
            this.grpUserStore.SuspendLayout();
            this.tabPagePublic.SuspendLayout();
            this.grpPublicKeyData.SuspendLayout();
            this.grpPublicKey.SuspendLayout();
            this.tabPageSSHPublic.SuspendLayout();
            this.grpSSHPublicData.SuspendLayout();
            this.SuspendLayout();
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(525, 334);
            this.bCancel.Name = "M";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 6;
            this.bCancel.Text = "Cancel";
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(444, 334);
            this.bOK.Name = "r";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 5;
            this.bOK.Text = "OK";
            this.bOK.Enabled = false;
            // 
            // bClear
            // 
            this.bClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bClear.Location = new System.Drawing.Point(12, 334);
            this.bClear.Name = "Y";
            this.bClear.Size = new System.Drawing.Size(75, 23);
            this.bClear.TabIndex = 6;
            this.bClear.Text = "Clear";
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            this.bClear.Enabled = false;
            // 
            // bCreate
            // 
            this.bCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCreate.Location = new System.Drawing.Point(93, 334);
            this.bCreate.Name = "b";
            this.bCreate.Size = new System.Drawing.Size(125, 23);
            this.bCreate.TabIndex = 6;
            this.bCreate.Text = "Create New Certificate";
            this.bCreate.Click += new System.EventHandler(this.bCreate_Click);
            //
            // tabControlMain
            // 
            this.tabControlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlMain.Controls.Add(this.tabPageSystemStore);
            this.tabControlMain.Controls.Add(this.tabPageUserStore);
            this.tabControlMain.Controls.Add(this.tabPagePFX);
            this.tabControlMain.Controls.Add(this.tabPagePEM);
            this.tabControlMain.Controls.Add(this.tabPagePublic);
            this.tabControlMain.Controls.Add(this.tabPageSSHPublic);
            this.tabControlMain.Location = new System.Drawing.Point(12, 12);
            this.tabControlMain.Name = "l";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(588, 316);
            this.tabControlMain.TabIndex = 7;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            //
            // tabPagePFX
            // 
            this.tabPagePFX.Controls.Add(this.grpPFXCerts);
            this.tabPagePFX.Controls.Add(this.grpPFXFile);
            this.tabPagePFX.Location = new System.Drawing.Point(4, 22);
            this.tabPagePFX.Name = "d";
            this.tabPagePFX.Size = new System.Drawing.Size(580, 290);
            this.tabPagePFX.TabIndex = 2;
            this.tabPagePFX.Text = "PFX Store";
            // 
            // grpPFXCerts
            // 
            this.grpPFXCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpPFXCerts.Controls.Add(this.lvCertificatesPFX);
            this.grpPFXCerts.Location = new System.Drawing.Point(3, 83);
            this.grpPFXCerts.Name = "KM";
            this.grpPFXCerts.Size = new System.Drawing.Size(574, 204);
            this.grpPFXCerts.TabIndex = 1;
            this.grpPFXCerts.TabStop = false;
            this.grpPFXCerts.Text = "Certificates";
            // 
            // lvCertificatesPFX
            // 
            this.lvCertificatesPFX.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.lvCertificatesPFX.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader12,
            this.columnHeader13,
            this.columnHeader14});
            this.lvCertificatesPFX.Location = new System.Drawing.Point(6, 19);
            this.lvCertificatesPFX.Name = "Kr";
            this.lvCertificatesPFX.MultiSelect = false;
            this.lvCertificatesPFX.HideSelection = false;
            this.lvCertificatesPFX.FullRowSelect = true;
            this.lvCertificatesPFX.Size = new System.Drawing.Size(562, 179);
            this.lvCertificatesPFX.TabIndex = 0;
            this.lvCertificatesPFX.View = System.Windows.Forms.View.Details;
            this.lvCertificatesPFX.Click += new System.EventHandler(this.listView_Click);
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "Issued To";
            this.columnHeader12.Width = 204;
            // 
            // columnHeader13
            // 
            this.columnHeader13.Text = "Issued By";
            this.columnHeader13.Width = 204;
            // 
            // columnHeader14
            // 
            this.columnHeader14.Text = "Expiration Date";
            this.columnHeader14.Width = 150;
            // 
            // grpPFXFile
            // 
            this.grpPFXFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpPFXFile.Controls.Add(this.label3);
            this.grpPFXFile.Controls.Add(this.txtPFXFile);
            this.grpPFXFile.Controls.Add(this.txtPFXPassword);
            this.grpPFXFile.Controls.Add(this.bPFXBrowse);
            this.grpPFXFile.Controls.Add(this.label4);
            this.grpPFXFile.Controls.Add(this.bPFXOpen);
            this.grpPFXFile.Location = new System.Drawing.Point(3, 3);
            this.grpPFXFile.Name = "Kh";
            this.grpPFXFile.Size = new System.Drawing.Size(574, 74);
            this.grpPFXFile.TabIndex = 0;
            this.grpPFXFile.TabStop = false;
            this.grpPFXFile.Text = "PFX File";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 50);
            this.label3.Name = "oK";
            this.label3.Size = new System.Drawing.Size(120, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Password (Optional):";
            // 
            // txtPFXFile
            // 
            this.txtPFXFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtPFXFile.Location = new System.Drawing.Point(132, 18);
            this.txtPFXFile.Name = "Kj";
            this.txtPFXFile.Size = new System.Drawing.Size(355, 20);
            this.txtPFXFile.TabIndex = 1;
            // 
            // txtPFXPassword
            // 
            this.txtPFXPassword.Location = new System.Drawing.Point(132, 47);
            this.txtPFXPassword.Name = "oo";
            this.txtPFXPassword.PasswordChar = '*';
            this.txtPFXPassword.Size = new System.Drawing.Size(200, 20);
            this.txtPFXPassword.TabIndex = 4;
            // 
            // bPFXBrowse
            // 
            this.bPFXBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
            this.bPFXBrowse.Name = "KQ";
            this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPFXBrowse.TabIndex = 2;
            this.bPFXBrowse.Text = "Browse...";
            this.bPFXBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 21);
            this.label4.Name = "oW";
            this.label4.Size = new System.Drawing.Size(120, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "PFX File Location:";
            // 
            // bPFXOpen
            // 
            this.bPFXOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
            this.bPFXOpen.Name = "Ku";
            this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
            this.bPFXOpen.TabIndex = 5;
            this.bPFXOpen.Text = "Open";
            this.bPFXOpen.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // tabPagePEM
            // 
            this.tabPagePEM.Controls.Add(this.grpPEMFile);
            this.tabPagePEM.Controls.Add(this.grpPEMData);
            this.tabPagePEM.Location = new System.Drawing.Point(4, 22);
            this.tabPagePEM.Name = "T";
            this.tabPagePEM.Size = new System.Drawing.Size(580, 290);
            this.tabPagePEM.TabIndex = 3;
            this.tabPagePEM.Text = "PEM";
            // 
            // grpPEMFile
            // 
            this.grpPEMFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpPEMFile.Controls.Add(this.label7);
            this.grpPEMFile.Controls.Add(this.txtPEMFilePassword);
            this.grpPEMFile.Controls.Add(this.label8);
            this.grpPEMFile.Controls.Add(this.bPEMOpen);
            this.grpPEMFile.Controls.Add(this.txtPEMFileLocation);
            this.grpPEMFile.Controls.Add(this.bPEMBrowse);
            this.grpPEMFile.Location = new System.Drawing.Point(3, 3);
            this.grpPEMFile.Name = "op";
            this.grpPEMFile.Size = new System.Drawing.Size(574, 74);
            this.grpPEMFile.TabIndex = 0;
            this.grpPEMFile.TabStop = false;
            this.grpPEMFile.Text = "PEM File";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 50);
            this.label7.Name = "ov";
            this.label7.Size = new System.Drawing.Size(120, 13);
            this.label7.TabIndex = 3;
            this.label7.Text = "Password (Optional):";
            // 
            // txtPEMFilePassword
            // 
            this.txtPEMFilePassword.Location = new System.Drawing.Point(132, 47);
            this.txtPEMFilePassword.Name = "oG";
            this.txtPEMFilePassword.PasswordChar = '*';
            this.txtPEMFilePassword.Size = new System.Drawing.Size(200, 20);
            this.txtPEMFilePassword.TabIndex = 4;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(6, 21);
            this.label8.Name = "oM";
            this.label8.Size = new System.Drawing.Size(120, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "PEM File Location:";
            // 
            // bPEMOpen
            // 
            this.bPEMOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
            this.bPEMOpen.Name = "bPEMOpen";
            this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
            this.bPEMOpen.TabIndex = 5;
            this.bPEMOpen.Text = "Open";
            this.bPEMOpen.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // txtPEMFileLocation
            // 
            this.txtPEMFileLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtPEMFileLocation.Location = new System.Drawing.Point(132, 18);
            this.txtPEMFileLocation.Name = "oY";
            this.txtPEMFileLocation.Size = new System.Drawing.Size(355, 20);
            this.txtPEMFileLocation.TabIndex = 1;
            // 
            // bPEMBrowse
            // 
            this.bPEMBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
            this.bPEMBrowse.Name = "bPEMBrowse";
            this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPEMBrowse.TabIndex = 2;
            this.bPEMBrowse.Text = "Browse...";
            this.bPEMBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);
            // 
            // grpPEMData
            // 
            this.grpPEMData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpPEMData.Controls.Add(this.txtPEMData);
            this.grpPEMData.Location = new System.Drawing.Point(3, 83);
            this.grpPEMData.Name = "Kd";
            this.grpPEMData.Size = new System.Drawing.Size(574, 204);
            this.grpPEMData.TabIndex = 1;
            this.grpPEMData.TabStop = false;
            this.grpPEMData.Text = "PEM-Encoded Key";
            // 
            // txtPEMData
            // 
            this.txtPEMData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtPEMData.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.txtPEMData.Location = new System.Drawing.Point(6, 19);
            this.txtPEMData.Multiline = true;
            this.txtPEMData.Name = "KT";
            this.txtPEMData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtPEMData.Size = new System.Drawing.Size(562, 179);
            this.txtPEMData.TabIndex = 0;
            // 
            // tabPageSystemStore
            // 
            this.tabPageSystemStore.Controls.Add(this.grpSysCerts);
            this.tabPageSystemStore.Controls.Add(this.grpSysStore);
            this.tabPageSystemStore.Location = new System.Drawing.Point(4, 22);
            this.tabPageSystemStore.Name = "h";
            this.tabPageSystemStore.Size = new System.Drawing.Size(580, 290);
            this.tabPageSystemStore.TabIndex = 0;
            this.tabPageSystemStore.Text = "System Store";
            // 
            // grpSysCerts
            // 
            this.grpSysCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpSysCerts.Controls.Add(this.lvCertificatesSys);
            this.grpSysCerts.Location = new System.Drawing.Point(3, 55);
            this.grpSysCerts.Name = "X";
            this.grpSysCerts.Size = new System.Drawing.Size(574, 232);
            this.grpSysCerts.TabIndex = 1;
            this.grpSysCerts.TabStop = false;
            this.grpSysCerts.Text = "Certificates";
            // 
            // lvCertificatesSys
            // 
            this.lvCertificatesSys.AllowColumnReorder = true;
            this.lvCertificatesSys.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.lvCertificatesSys.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.lvCertificatesSys.Location = new System.Drawing.Point(6, 19);
            this.lvCertificatesSys.Name = "A";
            this.lvCertificatesSys.MultiSelect = false;
            this.lvCertificatesSys.HideSelection = false;
            this.lvCertificatesSys.FullRowSelect = true;
            this.lvCertificatesSys.Size = new System.Drawing.Size(562, 207);
            this.lvCertificatesSys.TabIndex = 0;
            this.lvCertificatesSys.View = System.Windows.Forms.View.Details;
            this.lvCertificatesSys.Click += new System.EventHandler(this.listView_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Issued To";
            this.columnHeader1.Width = 204;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Issued By";
            this.columnHeader2.Width = 204;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Expiration Date";
            this.columnHeader3.Width = 150;
            // 
            // grpSysStore
            // 
            this.grpSysStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpSysStore.Controls.Add(this.comboBoxCMStores);
            this.grpSysStore.Location = new System.Drawing.Point(3, 3);
            this.grpSysStore.Name = "n";
            this.grpSysStore.Size = new System.Drawing.Size(574, 46);
            this.grpSysStore.TabIndex = 0;
            this.grpSysStore.TabStop = false;
            this.grpSysStore.Text = "Store";
            // 
            // comboBoxCMStores
            // 
            this.comboBoxCMStores.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxCMStores.Location = new System.Drawing.Point(6, 19);
            this.comboBoxCMStores.Name = "C";
            this.comboBoxCMStores.Size = new System.Drawing.Size(562, 21);
            this.comboBoxCMStores.TabIndex = 0;
            this.comboBoxCMStores.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxCMStores.SelectedIndexChanged += new System.EventHandler(this.comboBoxCMStores_SelectedIndexChanged);
            // 
            // tabPageUserStore
            // 
            this.tabPageUserStore.Controls.Add(this.grpUserAccount);
            this.tabPageUserStore.Controls.Add(this.grpUserCerts);
            this.tabPageUserStore.Controls.Add(this.grpUserStore);
            this.tabPageUserStore.Location = new System.Drawing.Point(4, 22);
            this.tabPageUserStore.Name = "Q";
            this.tabPageUserStore.Size = new System.Drawing.Size(580, 290);
            this.tabPageUserStore.TabIndex = 1;
            this.tabPageUserStore.Text = "User Store";
            // 
            // grpUserAccount
            // 
            this.grpUserAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.grpUserAccount.Controls.Add(this.lblCurUser);
            this.grpUserAccount.Controls.Add(this.bChangeUser);
            this.grpUserAccount.Location = new System.Drawing.Point(329, 3);
            this.grpUserAccount.Name = "KG";
            this.grpUserAccount.Size = new System.Drawing.Size(248, 46);
            this.grpUserAccount.TabIndex = 1;
            this.grpUserAccount.TabStop = false;
            this.grpUserAccount.Text = "User Account";
            // 
            // lblCurUser
            // 
            this.lblCurUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.lblCurUser.Location = new System.Drawing.Point(6, 22);
            this.lblCurUser.Name = "KZ";
            this.lblCurUser.Size = new System.Drawing.Size(155, 18);
            this.lblCurUser.TabIndex = 0;
            this.lblCurUser.Text = "Current User";
            // 
            // bChangeUser
            // 
            this.bChangeUser.Location = new System.Drawing.Point(167, 17);
            this.bChangeUser.Name = "oe";
            this.bChangeUser.Size = new System.Drawing.Size(75, 23);
            this.bChangeUser.TabIndex = 1;
            this.bChangeUser.Text = "Change...";
            this.bChangeUser.Click += new System.EventHandler(this.bUserStores_Click);
            // 
            // grpUserCerts
            // 
            this.grpUserCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpUserCerts.Controls.Add(this.lvCertificatesUser);
            this.grpUserCerts.Location = new System.Drawing.Point(3, 55);
            this.grpUserCerts.Name = "Z";
            this.grpUserCerts.Size = new System.Drawing.Size(574, 232);
            this.grpUserCerts.TabIndex = 2;
            this.grpUserCerts.TabStop = false;
            this.grpUserCerts.Text = "Certificates";
            // 
            // lvCertificatesUser
            // 
            this.lvCertificatesUser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.lvCertificatesUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.lvCertificatesUser.Location = new System.Drawing.Point(6, 19);
            this.lvCertificatesUser.Name = "Ke";
            this.lvCertificatesUser.MultiSelect = false;
            this.lvCertificatesUser.HideSelection = false;
            this.lvCertificatesUser.FullRowSelect = true;
            this.lvCertificatesUser.Size = new System.Drawing.Size(562, 207);
            this.lvCertificatesUser.TabIndex = 0;
            this.lvCertificatesUser.View = System.Windows.Forms.View.Details;
            this.lvCertificatesUser.Click += new System.EventHandler(this.listView_Click);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Issued To";
            this.columnHeader4.Width = 204;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Issued By";
            this.columnHeader5.Width = 204;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Expiration Date";
            this.columnHeader6.Width = 150;
            // 
            // grpUserStore
            // 
            this.grpUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpUserStore.Controls.Add(this.comboBoxUserStores);
            this.grpUserStore.Location = new System.Drawing.Point(3, 3);
            this.grpUserStore.Name = "Kp";
            this.grpUserStore.Size = new System.Drawing.Size(320, 46);
            this.grpUserStore.TabIndex = 0;
            this.grpUserStore.TabStop = false;
            this.grpUserStore.Text = "Store";
            // 
            // comboBoxUserStores
            // 
            this.comboBoxUserStores.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxUserStores.Location = new System.Drawing.Point(6, 19);
            this.comboBoxUserStores.Name = "Kv";
            this.comboBoxUserStores.Size = new System.Drawing.Size(308, 21);
            this.comboBoxUserStores.TabIndex = 0;
            this.comboBoxUserStores.SelectedIndexChanged += new System.EventHandler(this.comboBoxUserStores_SelectedIndexChanged);
            // 
            // tabPagePublic
            // 
            this.tabPagePublic.Controls.Add(this.grpPublicKeyData);
            this.tabPagePublic.Controls.Add(this.grpPublicKey);
            this.tabPagePublic.Location = new System.Drawing.Point(4, 22);
            this.tabPagePublic.Name = "j";
            this.tabPagePublic.Size = new System.Drawing.Size(580, 290);
            this.tabPagePublic.TabIndex = 4;
            this.tabPagePublic.Text = "Public Key / Certificate";
            // 
            // grpPublicKeyData
            // 
            this.grpPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpPublicKeyData.Controls.Add(this.txtPublicKeyData);
            this.grpPublicKeyData.Location = new System.Drawing.Point(3, 55);
            this.grpPublicKeyData.Name = "Kn";
            this.grpPublicKeyData.Size = new System.Drawing.Size(574, 232);
            this.grpPublicKeyData.TabIndex = 1;
            this.grpPublicKeyData.TabStop = false;
            this.grpPublicKeyData.Text = "Public Key Data";
            // 
            // txtPublicKeyData
            // 
            this.txtPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtPublicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtPublicKeyData.Location = new System.Drawing.Point(6, 19);
            this.txtPublicKeyData.Multiline = true;
            this.txtPublicKeyData.Name = "KX";
            this.txtPublicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtPublicKeyData.Size = new System.Drawing.Size(562, 207);
            this.txtPublicKeyData.TabIndex = 0;
            this.txtPublicKeyData.ModifiedChanged += new System.EventHandler(this.txt_ModifiedChanged);
            // 
            // grpPublicKey
            // 
            this.grpPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpPublicKey.Controls.Add(this.bPublicOpen);
            this.grpPublicKey.Controls.Add(this.txtPublicKeyLocation);
            this.grpPublicKey.Controls.Add(this.bPublicBrowse);
            this.grpPublicKey.Location = new System.Drawing.Point(3, 3);
            this.grpPublicKey.Name = "KC";
            this.grpPublicKey.Size = new System.Drawing.Size(574, 46);
            this.grpPublicKey.TabIndex = 0;
            this.grpPublicKey.TabStop = false;
            this.grpPublicKey.Text = "Public Key";
            // 
            // bPublicOpen
            // 
            this.bPublicOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPublicOpen.Location = new System.Drawing.Point(493, 17);
            this.bPublicOpen.Name = "KA";
            this.bPublicOpen.Size = new System.Drawing.Size(75, 23);
            this.bPublicOpen.TabIndex = 2;
            this.bPublicOpen.Text = "Open";
            this.bPublicOpen.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // txtPublicKeyLocation
            // 
            this.txtPublicKeyLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
            this.txtPublicKeyLocation.Name = "Ki";
            this.txtPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
            this.txtPublicKeyLocation.TabIndex = 0;
            // 
            // bPublicBrowse
            // 
            this.bPublicBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPublicBrowse.Location = new System.Drawing.Point(412, 17);
            this.bPublicBrowse.Name = "KS";
            this.bPublicBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPublicBrowse.TabIndex = 1;
            this.bPublicBrowse.Text = "Browse...";
            this.bPublicBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);
            // 
            // tabPageSSHPublic
            // 
            this.tabPageSSHPublic.Controls.Add(this.grpSSHPublicKey);
            this.tabPageSSHPublic.Controls.Add(this.grpSSHPublicData);
            this.tabPageSSHPublic.Location = new System.Drawing.Point(4, 22);
            this.tabPageSSHPublic.Name = "u";
            this.tabPageSSHPublic.Size = new System.Drawing.Size(580, 290);
            this.tabPageSSHPublic.TabIndex = 5;
            this.tabPageSSHPublic.Text = "SSH Public Key";
            // 
            // grpSSHPublicData
            // 
            this.grpSSHPublicData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpSSHPublicData.Controls.Add(this.txtSSHPublicData);
            this.grpSSHPublicData.Location = new System.Drawing.Point(3, 55);
            this.grpSSHPublicData.Name = "ol";
            this.grpSSHPublicData.Size = new System.Drawing.Size(574, 232);
            this.grpSSHPublicData.TabIndex = 1;
            this.grpSSHPublicData.TabStop = false;
            this.grpSSHPublicData.Text = "SSH Public Key Data";
            // 
            // txtSSHPublicData
            // 
            this.txtSSHPublicData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtSSHPublicData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtSSHPublicData.Location = new System.Drawing.Point(6, 19);
            this.txtSSHPublicData.Multiline = true;
            this.txtSSHPublicData.Name = "oh";
            this.txtSSHPublicData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSSHPublicData.Size = new System.Drawing.Size(562, 207);
            this.txtSSHPublicData.TabIndex = 0;
            this.txtSSHPublicData.ModifiedChanged += new System.EventHandler(this.txtSSHPublicData_ModifiedChanged);
            // 
            // grpSSHPublicKey
            // 
            this.grpSSHPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.grpSSHPublicKey.Controls.Add(this.bSSHOpen);
            this.grpSSHPublicKey.Controls.Add(this.txtSSHPublicLocation);
            this.grpSSHPublicKey.Controls.Add(this.bSSHBrowse);
            this.grpSSHPublicKey.Location = new System.Drawing.Point(3, 3);
            this.grpSSHPublicKey.Name = "oQ";
            this.grpSSHPublicKey.Size = new System.Drawing.Size(574, 46);
            this.grpSSHPublicKey.TabIndex = 0;
            this.grpSSHPublicKey.TabStop = false;
            this.grpSSHPublicKey.Text = "SSH Public Key";
            // 
            // bSSHOpen
            // 
            this.bSSHOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bSSHOpen.Location = new System.Drawing.Point(493, 17);
            this.bSSHOpen.Name = "od";
            this.bSSHOpen.Size = new System.Drawing.Size(75, 23);
            this.bSSHOpen.TabIndex = 2;
            this.bSSHOpen.Text = "Open";
            this.bSSHOpen.Click += new System.EventHandler(this.bOpen_Click);
            // 
            // txtSSHPublicLocation
            // 
            this.txtSSHPublicLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.txtSSHPublicLocation.Location = new System.Drawing.Point(6, 19);
            this.txtSSHPublicLocation.Name = "oj";
            this.txtSSHPublicLocation.Size = new System.Drawing.Size(400, 20);
            this.txtSSHPublicLocation.TabIndex = 0;
            // 
            // bSSHBrowse
            // 
            this.bSSHBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bSSHBrowse.Location = new System.Drawing.Point(412, 17);
            this.bSSHBrowse.Name = "oT";
            this.bSSHBrowse.Size = new System.Drawing.Size(75, 23);
            this.bSSHBrowse.TabIndex = 1;
            this.bSSHBrowse.Text = "Browse...";
            this.bSSHBrowse.Click += new System.EventHandler(this.bPFXBrowse_Click);
            // 
            // CertificateSelectorForm
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCreate);
            this.Controls.Add(this.bClear);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select a Public Key or Certificate";
            this.tabControlMain.ResumeLayout(false);
            this.tabPagePFX.ResumeLayout(false);
            this.grpPFXCerts.ResumeLayout(false);
            this.grpPFXFile.ResumeLayout(false);
            this.grpPFXFile.PerformLayout();
            this.tabPagePEM.ResumeLayout(false);
            this.grpPEMFile.ResumeLayout(false);
            this.grpPEMFile.PerformLayout();
            this.grpPEMData.ResumeLayout(false);
            this.grpPEMData.PerformLayout();
            this.tabPageSystemStore.ResumeLayout(false);
            this.grpSysCerts.ResumeLayout(false);
            this.grpSysStore.ResumeLayout(false);
            this.tabPageUserStore.ResumeLayout(false);
            this.grpUserAccount.ResumeLayout(false);
            this.grpUserCerts.ResumeLayout(false);
            this.grpUserStore.ResumeLayout(false);
            this.tabPagePublic.ResumeLayout(false);
            this.grpPublicKeyData.ResumeLayout(false);
            this.grpPublicKeyData.PerformLayout();
            this.grpPublicKey.ResumeLayout(false);
            this.grpPublicKey.PerformLayout();
            this.tabPageSSHPublic.ResumeLayout(false);
            this.grpSSHPublicData.ResumeLayout(false);
            this.grpSSHPublicData.PerformLayout();
            this.grpSSHPublicKey.ResumeLayout(false);
            this.grpSSHPublicKey.PerformLayout();
            this.ResumeLayout(false);

		}
      #endregion
	}
}
