/*
 * Runs a dialog for picking a certificate or key from one of several sources: the system store, a
 * user store, a PFX file, a PEM file, a certificate file or pasted data, or an SSH public key.
 * Each tab fills its own controls. Every successful pick stores a CertificateEntry in the cert
 * field and enables OK and Clear. Store names and certificates arrive through the
 * ICertificateCallback members kR and p, which append to storeNames and certEntries. LoadStores
 * and RefreshCertsView empty those lists, call into the factory, then copy out what accumulated.
 * Setting SelectedEntry replays a saved entry by choosing its tab, reloading that tab and
 * reselecting the matching row or text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
namespace Configuration
{
	/// <summary>
	///  The form responsible for selecting certificates and keys, and for creating new certificates.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form , ICertificateCallback 
	{
		/// <summary>
		/// Captions for the error boxes shown by the direct-key handler, the SSH-key handler and
		/// the user-change handler.
		/// </summary>
		const System.String ErrorParsingPublicKey = "Error Parsing Public Key Data";
		const System.String ErrorParsingSSHPublicKey = "Error Parsing SSH Public Key Data";
		const System.String ErrorUserChange = "Failed User Change";

		#region Private Windows Forms Controls
		/// <summary>
		/// Each tab pairs a location or store group box with a list view or a multiline text box.
		/// The Browse and Open buttons of every tab share bBrowse_Click and bOpen_Click, which
		/// branch on the sender.
		/// </summary>
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bNew;
		private System.Windows.Forms.TabControl tabConfigurations;
		private System.Windows.Forms.TabPage tabSystemStore;
		private System.Windows.Forms.TabPage tabUserStore;
		private System.Windows.Forms.TabPage tabPFX;
		private System.Windows.Forms.TabPage tabPEM;
		private System.Windows.Forms.TabPage tabCert;
		private System.Windows.Forms.TabPage tabSSH;
		private System.Windows.Forms.GroupBox gbStore;
		private System.Windows.Forms.GroupBox gbCerts;
		private System.Windows.Forms.ComboBox cbStore;
		private System.Windows.Forms.ListView lvCerts;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.GroupBox gbUserAccount;
		private System.Windows.Forms.ListView lvUserCerts;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.GroupBox gbUserStore;
		private System.Windows.Forms.ComboBox cbUserStore;
		private System.Windows.Forms.ListView lvPFXCerts;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.GroupBox gbPFXLocation;
		private System.Windows.Forms.Button bPFXOpen;
		private System.Windows.Forms.GroupBox gbPFXCerts;
		private System.Windows.Forms.TextBox tbPFXSSLLocation;
		private System.Windows.Forms.TextBox tbPFXPassword;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.GroupBox gbPEMLocation;
		private System.Windows.Forms.GroupBox gbPublicKeyInfo;
		private System.Windows.Forms.TextBox tbDirectPublicKey;
		private System.Windows.Forms.GroupBox gbPublicKeyLocation;
		private System.Windows.Forms.Button bDirectOpen;
		private System.Windows.Forms.TextBox tbDirectLocation;
		private System.Windows.Forms.Button bDirectBrowse;
		private System.Windows.Forms.GroupBox gbEncodedKey;
		private System.Windows.Forms.GroupBox gbPrivateKeyInfo;
		private System.Windows.Forms.TextBox tbPrivateKey;
		private System.Windows.Forms.OpenFileDialog dlgFileOpen;
		private System.Windows.Forms.Label lPFXPassword;
		private System.Windows.Forms.Button bUserChange;
		private System.Windows.Forms.Label lCurUser;
		private System.Windows.Forms.Label lPFXSSLLocation;
		private System.Windows.Forms.Label lSSLPasswordP;
		private System.Windows.Forms.TextBox tbPEMPasswordP;
		private System.Windows.Forms.Label lPEMLocationP;
		private System.Windows.Forms.TextBox tbPEMLocationP;
		private System.Windows.Forms.Button bPEMBrowseP;
		private System.Windows.Forms.Button bPEMOpenP;
		private System.Windows.Forms.GroupBox gbSSHPublicKey;
        private System.Windows.Forms.GroupBox gbSSHLocation;
        private System.Windows.Forms.TextBox tbSSHPublicKey;
        private System.Windows.Forms.TextBox tbLocationSSH;
        private System.Windows.Forms.Button bBrowseSSH;
        private System.Windows.Forms.Button bOpenSSH;
        /// <summary>
        /// The invariant culture lets FormatExpiryDate parse English month abbreviations such as
        /// "Mar" whatever the user's regional settings are.
        /// </summary>
        private static System.IFormatProvider dateCulture = System.Globalization.CultureInfo.InvariantCulture;
		#endregion
        
        /// <summary>
        ///  Given a certificate's expiry date number, formats it as a pretty string.
        /// </summary>
        /// <param name="dateNum"> Date number to format </param>
		private static System.String FormatExpiryDate(System.String dateNum) 
		{
			// The input must match the pattern exactly. "05-Mar-2030 14:00:00" parses, but any
			// other shape throws FormatException out of this method and on into RefreshCertsView.
			// The result uses the current culture's short date, for example "3/5/2030" under
			// en-US.
			System.String cert_much_pretty_such_wow = System.DateTime.ParseExact(dateNum, "dd-MMM-yyyy HH:mm:ss", dateCulture).ToShortDateString();
			return cert_much_pretty_such_wow;
		}

		#region Public Methods
		/// <summary>
		///  Constructor to create a form for public keys and certificates.
		/// </summary>
		public CertificateSelectorForm() : this(1) {}


		#region Construction

		/// <summary>
		///  The selected certificate/private key.
		/// </summary>
		private CertificateEntry cert = null;

		/// <summary>
		///  The certificate manager
		/// </summary>
		private CertificateFactory factory;

		/// <summary>
		///  The useraccount object.
		/// </summary>
		private UserSettings userSettings = null;

		/// <summary>
		///  Store of parsed certs.
		/// </summary>
		private System.Collections.ArrayList certEntries = new System.Collections.ArrayList();

		/// <summary>
		///  List of store names.
		/// </summary>
		private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
		/// <summary>
		/// Set once by the constructor. When true, the p callback drops certificates that lack a
		/// private key, and the PEM Browse filter offers only private key files.
		/// </summary>
		private bool privateKeyMode = false;

		/// <summary>
		///  Constructor to create a public or private key form.
		/// </summary>
		/// <param name="type"> 1 for public keys and certificates, any other value for private keys; 3 limits private keys to the system store </param>
		public CertificateSelectorForm(int type) : base() 
		{
			// Only 1 selects public mode. 2, 3 or any other value selects private-key mode, and 3
			// also strips every tab except the system store.
			privateKeyMode = (type != 1);
			
			// The controls must exist before the tab pages below are removed or selected.
			InitializeComponent();

			// The form passes itself for both arguments. Its ICertificateCallback members are the
			// only code that adds to storeNames and certEntries.
			factory = new CertificateFactory(this, this);
			// userSettings is used only by bUserChange_Click.
			userSettings = new UserSettings();

			if (privateKeyMode)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				// Private-key mode hides the certificate-file tab and the SSH tab.
				tabConfigurations.TabPages.Remove(tabCert);
                tabConfigurations.TabPages.Remove(tabSSH);

				if (type == 3)
				{
					tabConfigurations.TabPages.Remove(tabPEM);
					tabConfigurations.TabPages.Remove(tabPFX);
					tabConfigurations.TabPages.Remove(tabUserStore);
				}

				tabConfigurations.SelectedTab = tabSystemStore;
			}
			else
			{
				tabConfigurations.SelectedTab = tabUserStore;
			}

			// This call is needed because setting SelectedTab raises SelectedIndexChanged only
			// when the index changes. In private mode the system store tab is already at index 0,
			// so without this call no store list would load.
			TabSelectionChanged(null, null);
		}
		#endregion

		#region ICertificateCallback Methods
		/// <summary>
		///  Not used by this form.
		/// </summary>
		void ICertificateCallback.k(byte[] certificate, System.String subjectName, System.String issuerName, System.String thumbprint, int serial, int expiry) {}
			

		/// <summary>
		///  Called for each certificate listed from the current store.
		///  In private key mode, certificates without a private key are skipped.
		/// </summary>
		void ICertificateCallback.p(byte[] certificate, System.String subjectName, System.String issuerName, System.String thumbprint, bool hasPrivateKey) 
		{
			// True only in private-key mode for a certificate without a private key; such
			// certificates are skipped. In public mode every reported certificate is kept.
			bool hasPublicKey = privateKeyMode && !hasPrivateKey;

			if (!hasPublicKey)
			certEntries.Add(new CertificateEntry(factory.n(), factory.u(), factory.M(), subjectName));
		}

		/// <summary>
		///  Not used by this form.
		/// </summary>
		void ICertificateCallback.v(System.String hwnd, int device, System.String storeLocation, int encoded) {}


		/// <summary>
		///  Errors reported by the certificate manager are ignored here.
		/// </summary>
		void ICertificateCallback.hb(int errorCode, System.String description) {}

		/// <summary>
		///  Called once for each store found when listing stores.
		/// </summary>
		void ICertificateCallback.kR(System.String storeName) 
		{
			// LoadStores copies these names into a combo box and clears this list both before and
			// after the factory call, so stale names never carry over.
			storeNames.Add(storeName);
		}
		#endregion

		#region Private Methods
		/// <summary>
		///  The cert/key currently selected. Setting it selects the appropriate control for the given key.
		/// </summary>
		protected CertificateEntry SelectedEntry
		{
			get
			{
				CertificateEntry retV = cert;  
				return retV;
			}
			set
			{
				// Any exception while restoring tabs, stores or files is shown in a message box,
				// and the form stays on whatever tab was reached.
				try
				{
					if (value != null)
					{
						// Source codes map to tabs as follows: 0 user store, 1 system store, 2
						// PFX, 6 PEM, 8 and 9 certificate, 10 SSH. Any other code leaves the
						// current tab selected.
						switch (value.u())
						{
						case 0: tabConfigurations.SelectedTab = tabUserStore; break;
						case 1: tabConfigurations.SelectedTab = tabSystemStore; break;
						case 2: tabConfigurations.SelectedTab = tabPFX; break;
						case 6: tabConfigurations.SelectedTab = tabPEM; break;
						case 8: 
						case 9: tabConfigurations.SelectedTab = tabCert; break;
						case 10: tabConfigurations.SelectedTab = tabSSH; break;
						}
					}
					else
					{
						// A null entry falls back to the system store tab.
						tabConfigurations.SelectedTab = tabSystemStore;
					}

					// Reloading after the tab change repopulates the store combo on the store
					// tabs, and selecting its first item refills the list. The second switch then
					// moves the combo to the saved store and highlights the saved row.
					TabSelectionChanged(null, null);

					if (value != null)
					{
						switch (value.u())
						{
						case 0: 
							// Setting SelectedItem raises SelectedIndexChanged when the store
							// differs. That refills lvUserCerts before FillCerts searches it for a
							// row whose mH value matches the entry.
							cbUserStore.SelectedItem = CertificateUtil.a(value.a());
							FillCerts(lvUserCerts, value);
							break;


						case 1:
							cbStore.SelectedItem = CertificateUtil.a(value.a());
							FillCerts(lvCerts, value); 
							break;

						case 2: 
							// The PFX tab has no store combo to trigger a reload. So the file and
							// password are restored into the text boxes, and the store is opened
							// and listed explicitly before the saved row is matched.
							tbPFXSSLLocation.Text = CertificateUtil.a(value.a()); 
							tbPFXPassword.Text = value.r(); 
							CertificateStoreSelected(2, tbPFXSSLLocation.Text, tbPFXPassword.Text);
							RefreshCertsView(lvPFXCerts);
							FillCerts(lvPFXCerts, value); 
							break;

						case 6: 
							// Code 6 entries are restored by FillPFX, which writes into the PEM
							// tab's controls.
							FillPFX(value); 
							break;

						case 8: 
						case 9:
							// Codes 8 and 9 both go through FillDirect, which tells them apart.
							FillDirect(value); 
							break;

						case 10:
							FillSSH(value);
							break;
						}
					}
				}
				catch (System.Exception e)
				{
					System.Windows.Forms.MessageBox.Show(/* Parent */this, e.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		///  Clear the current selection.
		/// </summary>
		private void bClear_Click(object sender, System.EventArgs e)
		{
			// Deselects the rows in all three store list views and forgets the choice. The direct,
			// PEM and SSH text boxes keep their contents.
			lvCerts.SelectedItems.Clear();
			lvUserCerts.SelectedItems.Clear();
			lvPFXCerts.SelectedItems.Clear();
			cert = null;
			bClear.Enabled = false;
		}

		/// <summary>
		///  Reload the stores for the tab that was selected.
		/// </summary>
		private void TabSelectionChanged(object sender, System.EventArgs e)
		{
			// OK stays disabled on arrival at any tab until that tab produces a selection. The
			// Create button is offered only on the system store tab.
			okButton.Enabled = false;
			bNew.Visible = false;

			// Only the two store tabs reload on selection. The file-based tabs keep their fields
			// and wait for Open or an edit.
			if (tabConfigurations.SelectedTab == tabSystemStore)
			{
				bNew.Visible = true;
				LoadStores(1, cbStore);
			}
			else if (tabConfigurations.SelectedTab == tabUserStore)
			{
				RefreshUser();
			}
		}

		/// <summary>
		///  Refresh the user to be the logged in user.
		/// </summary>
		private void RefreshUser()
		{
			System.String domain = System.Environment.UserDomainName;
			System.String user = System.Environment.UserName;

			if (domain.Length > 0)
			{
				lCurUser.Text = domain + "\\" + user;
			}
			else
			{
				lCurUser.Text = user;
			}

			LoadStores(0, cbUserStore);
		}

		/// <summary>
		///  Load the stores for the specified device into the given combo box.
		///  After the stores are loaded, the first is selected.
		/// </summary>
		private void LoadStores(int device, System.Windows.Forms.ComboBox storeCombo)
		{	
			// Cleared first so names from an earlier load are not added to the combo again.
			storeNames.Clear();
			storeCombo.Items.Clear();

			// Callers pass 0 for the user combo and 1 for the system combo. Only those two values
			// run a store listing below, so any other device leaves the combo empty.
			factory.g(device);
			switch (device)
			{
			case 0: factory.hC(); break;
			case 1: factory.ho(); break;
			}

			System.Collections.IEnumerator myEnumerator = storeNames.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				System.String storeName = (System.String)myEnumerator.Current;
				storeCombo.Items.Add(storeName);
			}

			// Selecting index 0 raises the combo's SelectedIndexChanged, whose handler loads that
			// store's certificates. When no stores were found, nothing is selected.
			if (storeCombo.Items.Count > 0)
			{
				storeCombo.SelectedIndex = 0;
			}		

			// Cleared again so the next round of kR callbacks starts from an empty list.
			storeNames.Clear();
		}

		/// <summary>
		///  This function is called when a certificate store is selected and should load
		///  the certificates into the certificate list.
		/// </summary>
		private void CertificateStoreSelected(int device, System.String storeName, System.String storePassword)
		{
			// Every source makes these three calls in this order: the device code, then the
			// password (empty for the system and user stores), then the store name converted by
			// CertificateUtil.Ix. Each caller follows with RefreshCertsView.
			factory.g(device);
			factory.o(storePassword);
			factory.C(CertificateUtil.Ix(storeName));
		}

		private void sUserStore_SelIndexChanged(object sender, System.EventArgs e)
		{
			// Device 0 with no password; the combo's current item names the store.
			CertificateStoreSelected(0, (System.String)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			RefreshCertsView(lvUserCerts);
		}

		private void sStore_SelIndexChanged(object sender, System.EventArgs e)
		{
			CertificateStoreSelected(1, (System.String)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			RefreshCertsView(lvCerts);
		}

		/// <summary>
		///  Clear and refill listview with certificates from managed store.
		/// </summary>
		private void RefreshCertsView(System.Windows.Forms.ListView certList)
		{
			certList.Items.Clear();
			certList.Focus();
			// The list and certEntries are both emptied before factory.hn(). Only entries
			// delivered through the p callback during that call are shown.
			certEntries.Clear();
			factory.hn();

			System.Collections.IEnumerator myEnumerator = certEntries.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				// Each row shows mH, ml and the formatted mO under the Issued To, Issued By and
				// Expiration Date columns. The row keeps the entry in Tag for the click and match
				// handlers.
				CertificateEntry infoEntry = (CertificateEntry)myEnumerator.Current;
				System.Windows.Forms.ListViewItem lvItem = new System.Windows.Forms.ListViewItem();
				lvItem.Text = infoEntry.mH();
				lvItem.SubItems.Add(infoEntry.ml());
				lvItem.SubItems.Add(FormatExpiryDate(infoEntry.mO()));
				lvItem.Tag = infoEntry;
				certList.Items.Add(lvItem);
			}

			// Cleared after copying, since the entries now live only in the row tags.
			certEntries.Clear();

			// After every refresh, the first row's entry goes to FillCerts. FillCerts selects each
			// row that CertificateUtil.ec reports as matching, sets cert and enables OK.
			if (certList.Items.Count > 0)
			{
				FillCerts(certList, (CertificateEntry) certList.Items[0].Tag);
			}
		}

		private void lvCerts_Click(object sender, System.EventArgs e)
		{
			// Shared by all three certificate list views. A click on empty space leaves
			// SelectedItems empty and changes nothing.
			System.Windows.Forms.ListView certList = sender as System.Windows.Forms.ListView;
			if (certList != null && certList.SelectedItems.Count > 0)
			{
				cert = (CertificateEntry) certList.SelectedItems[0].Tag;
				// The chosen entry is also handed to the form's factory through K.
				factory.K(cert);
				bClear.Enabled = okButton.Enabled = true;
			}
		}

		private void FillCerts(System.Windows.Forms.ListView certList, CertificateEntry value)
		{
			// The previous selection is cleared first. Then every row whose mH value
			// CertificateUtil.ec pairs with the given entry is selected; if several match, cert
			// ends on the last one.
			certList.SelectedItems.Clear();
			certList.Focus();
			foreach (System.Windows.Forms.ListViewItem lvItem in certList.Items)
			{
				CertificateEntry tinfo = (CertificateEntry) lvItem.Tag;

                if (CertificateUtil.ec(value.mH(), tinfo.mH()))
				{
					lvItem.Selected = true;
					lvItem.Focused = true;
					cert = tinfo;          
					bClear.Enabled = okButton.Enabled = true;
				}
			}
		}

		private void bBrowse_Click(object sender, System.EventArgs e)
		{
			// Only the PEM Browse button reaches the last two branches, where the filter depends
			// on private-key mode.
			if (sender == bPFXBrowse)
			{
				ShowOpenDialog(tbPFXSSLLocation, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == bDirectBrowse)
			{
				ShowOpenDialog(tbDirectLocation, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == bBrowseSSH)
			{
				ShowOpenDialog(tbLocationSSH, "SSH Public Key Files (*)|*");
			}
			else if (privateKeyMode)
			{
				ShowOpenDialog(tbPEMLocationP, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				ShowOpenDialog(tbPEMLocationP, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private void ShowOpenDialog(System.Windows.Forms.TextBox box, System.String filter)
		{
			// "All Files" is added to every filter. For example, the PFX filter becomes "PFX Files
			// (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". Cancelling the dialog leaves the box
			// untouched.
			dlgFileOpen.Filter = filter + "|All Files (*.*)|*.*";

			if (dlgFileOpen.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				box.Text = dlgFileOpen.FileName;
			}
		}

        private void FillPFX(CertificateEntry value)
        {
            // Restores a code 6 entry into the PEM tab: the location and password come from the
            // entry, then the key text from mY().
            tbPEMLocationP.Text = CertificateUtil.a(value.a());
            tbPEMPasswordP.Text = value.r();

            tbPrivateKey.Text = value.mY();
            // The text from g() is appended on a new line only when it is non-empty.
            System.String casscerts = CertificateUtil.a(value.g());
            if (casscerts.Length > 0)
            {
                tbPrivateKey.Text += "\r\n" + casscerts;
            }

            cert = value;
            bClear.Enabled = okButton.Enabled = true;
        }

		private void tbDirectPublicKey_ValueChanged(object sender, System.EventArgs e)
		{
			// This handler is wired to ModifiedChanged. The Modified check skips the event raised
			// when FillDirect or the catch block resets Modified to false, so only a user edit
			// parses the text.
			if (tbDirectPublicKey.Modified)
			{
				try
				{
					System.String value = tbDirectPublicKey.Text;
						
					if (value.Length != 0) 
					{
						// Non-empty text is parsed into an entry through CertificateUtil.Ix.
						// Emptying the box clears the choice and disables OK.
						FillDirect(new CertificateEntry(CertificateUtil.Ix(value)));
					}
					else 
					{
						FillDirect(null);
					}
				}

				catch (System.Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(/* Parent */this, ex.Message, CertificateSelectorForm.ErrorParsingPublicKey, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					// Resetting Modified lets the next edit raise ModifiedChanged again.
					tbDirectPublicKey.Modified = false;
				}
			}
		}

		private void FillDirect(CertificateEntry value)
		{
			if (value != null)
			{
				// Code 8 entries hold a file location in a() and the key data in g(). Every other
				// code, including 9, leaves the location empty and shows a() as the key text.
				if (value.u() == 8)
				{
					tbDirectLocation.Text = CertificateUtil.a(value.a());
					tbDirectPublicKey.Text = CertificateUtil.a(value.g());
				}
				else
				{
					tbDirectLocation.Text = "";
					tbDirectPublicKey.Text = CertificateUtil.a(value.a());
				}

				bClear.Enabled = okButton.Enabled = true;
			}
			else
			{
				bClear.Enabled = okButton.Enabled = false;
			}

			// Modified is reset after writing Text, so the next user edit counts as a fresh
			// change. cert is set even when null, so an emptied box leaves no selection.
			tbDirectPublicKey.Modified = false;
			cert = value;
		}

		private void tbPublicKey_ValueChanged(object sender, System.EventArgs e)
		{
			if (tbSSHPublicKey.Modified)
			{
				try
				{
					System.String value = tbSSHPublicKey.Text;
						
					if (value.Length != 0) 
					{
						// Pasted SSH text becomes a code 10 entry with an empty string and "*",
						// the same shape bOpen_Click builds from a file path.
						FillSSH(new CertificateEntry(10, CertificateUtil.Ix(value), "", "*"));
					}
					else 
					{
						FillSSH(null);
					}
				}

				catch (System.Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(/* Parent */this, ex.Message, CertificateSelectorForm.ErrorParsingSSHPublicKey, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					tbSSHPublicKey.Modified = false;
				}
			}
		}

		private void FillSSH(CertificateEntry value)
		{
            if (value != null)
            {
                tbSSHPublicKey.Text = CertificateUtil.a(value.g());

                bClear.Enabled = okButton.Enabled = true;
            }
            else
            {
                bClear.Enabled = okButton.Enabled = false;
            }

            // Same reset as in FillDirect; a null value clears the selection and disables OK.
            tbSSHPublicKey.Modified = false;
            cert = value;
		}

		private void bOpen_Click(object sender, System.EventArgs e)
		{
			try
			{
                // The Open buttons of all four file tabs share this handler. PFX lists the file's
                // certificates as a device 2 store. PEM, certificate and SSH each build one entry
                // from the path and fill their tab directly.
                if (sender == bPFXOpen)
                {
                    CertificateStoreSelected(2, tbPFXSSLLocation.Text, tbPFXPassword.Text);
                    RefreshCertsView(lvPFXCerts);
                }
                else if (sender == bPEMOpenP)
                {
                    FillPFX(new CertificateEntry(6, tbPEMLocationP.Text, tbPEMPasswordP.Text, "*"));
                }
                else if (sender == bDirectOpen)
                {
                    // The one-argument constructor is used both for a path here and for parsed
                    // text in tbDirectPublicKey_ValueChanged.
                    FillDirect(new CertificateEntry(tbDirectLocation.Text));
                }
                else if (sender == bOpenSSH)
                {
                    FillSSH(new CertificateEntry(10, tbLocationSSH.Text, "", "*"));
                }
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(/* Parent */this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private void bUserChange_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserChangeDialog ao = new UserChangeDialog();
	
				if (ao.ShowDialog(/* Parent */this) == System.Windows.Forms.DialogResult.OK)
				{
					// The dialog's two values go to userSettings.V, then the user store list
					// reloads. The account label still shows the process user from Environment.
					userSettings.V(ao.u(), ao.r());
					RefreshUser();
				}
			}

			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(/* Parent */this, ex.Message, CertificateSelectorForm.ErrorUserChange, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}

		}

		private void bNew_Click(object sender, System.EventArgs e)
		{
			// Major versions 5 and below get only a message; newer systems create the certificate
			// in-process.
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// A separate local factory is used so the form's own factory, which reports to
				// this form, is left untouched.
				CertificateFactory myFac = new CertificateFactory(null, new System.Object());
				
				// UsePlatformSecurityAPI is turned off for the creation steps and turned back on
				// after them.
				myFac.x("UsePlatformSecurityAPI=false");

				myFac.K(new CertificateEntry());
				myFac.o().l("1.3.6.1.5.5.7.3.1");

				myFac.g(1); 
				// The new certificate goes into whichever store is chosen in the system store
				// combo, as device 1.
				myFac.C(CertificateUtil.II((System.String)cbStore.SelectedItem));
				myFac.f(365 * 5);
				myFac.u("sha256");
				// The second argument is a random non-negative value below Int32.MaxValue, so
				// repeated creations normally differ.
				myFac.y("CN=MelmeTroServer", new System.Random().Next(System.Int32.MaxValue));

				myFac.x("UsePlatformSecurityAPI=true");
				
				// The system list is reloaded. If it is non-empty, FillCerts then moves the
				// selection from the first row to the row matching myFac.o().
				RefreshCertsView(lvCerts);

				if (lvCerts.Items.Count > 0)
				{
					FillCerts(lvCerts, myFac.o());
				}
				}
				catch (System.Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			}
		}
		#endregion
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bNew = new System.Windows.Forms.Button();
			this.dlgFileOpen = new System.Windows.Forms.OpenFileDialog();
			this.tabConfigurations = new System.Windows.Forms.TabControl();
			this.tabUserStore = new System.Windows.Forms.TabPage();
			this.gbUserStore = new System.Windows.Forms.GroupBox();
			this.lCurUser = new System.Windows.Forms.Label();
			this.bUserChange = new System.Windows.Forms.Button();
			this.gbCerts = new System.Windows.Forms.GroupBox();
			this.lvUserCerts = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.gbUserAccount = new System.Windows.Forms.GroupBox();
			this.tabSystemStore = new System.Windows.Forms.TabPage();
			this.gbStore = new System.Windows.Forms.GroupBox();
			this.cbStore = new System.Windows.Forms.ComboBox();
			this.gbEncodedKey = new System.Windows.Forms.GroupBox();
			this.lvCerts = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.cbUserStore = new System.Windows.Forms.ComboBox();
			this.tabPFX = new System.Windows.Forms.TabPage();
			this.gbPFXCerts = new System.Windows.Forms.GroupBox();
			this.lvPFXCerts = new System.Windows.Forms.ListView();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.gbPFXLocation = new System.Windows.Forms.GroupBox();
			this.lPFXPassword = new System.Windows.Forms.Label();
			this.tbPFXPassword = new System.Windows.Forms.TextBox();
			this.bPFXOpen = new System.Windows.Forms.Button();
			this.tbPFXSSLLocation = new System.Windows.Forms.TextBox();
			this.lPFXSSLLocation = new System.Windows.Forms.Label();
			this.bPFXBrowse = new System.Windows.Forms.Button();
			this.tabPEM = new System.Windows.Forms.TabPage();
			this.gbPEMLocation = new System.Windows.Forms.GroupBox();
			this.lPEMLocationP = new System.Windows.Forms.Label();
			this.tbPEMLocationP = new System.Windows.Forms.TextBox();
			this.bPEMBrowseP = new System.Windows.Forms.Button();
			this.lSSLPasswordP = new System.Windows.Forms.Label();
			this.tbPEMPasswordP = new System.Windows.Forms.TextBox();
			this.bPEMOpenP = new System.Windows.Forms.Button();
			this.gbPrivateKeyInfo = new System.Windows.Forms.GroupBox();
			this.tbPrivateKey = new System.Windows.Forms.TextBox();
			this.tabCert = new System.Windows.Forms.TabPage();
			this.gbPublicKeyInfo = new System.Windows.Forms.GroupBox();
			this.tbDirectPublicKey = new System.Windows.Forms.TextBox();
			this.gbPublicKeyLocation = new System.Windows.Forms.GroupBox();
			this.bDirectOpen = new System.Windows.Forms.Button();
			this.tbDirectLocation = new System.Windows.Forms.TextBox();
			this.bDirectBrowse = new System.Windows.Forms.Button();
			this.tabSSH = new System.Windows.Forms.TabPage();
			this.gbSSHPublicKey = new System.Windows.Forms.GroupBox();
			this.tbSSHPublicKey = new System.Windows.Forms.TextBox();
            this.gbSSHLocation = new System.Windows.Forms.GroupBox();
            this.bOpenSSH = new System.Windows.Forms.Button();
            this.tbLocationSSH = new System.Windows.Forms.TextBox();
            this.bBrowseSSH = new System.Windows.Forms.Button();

			this.tabConfigurations.SuspendLayout();
			this.tabUserStore.SuspendLayout();
			this.gbUserStore.SuspendLayout();
			this.gbCerts.SuspendLayout();
			this.gbUserAccount.SuspendLayout();
			this.tabSystemStore.SuspendLayout();
			this.gbStore.SuspendLayout();
			this.gbEncodedKey.SuspendLayout();
			this.tabPFX.SuspendLayout();
			this.gbPFXCerts.SuspendLayout();
			this.gbPFXLocation.SuspendLayout();
			this.tabPEM.SuspendLayout();
			this.gbPEMLocation.SuspendLayout();
			this.gbPrivateKeyInfo.SuspendLayout();
			this.tabCert.SuspendLayout();
			this.gbPublicKeyInfo.SuspendLayout();
			this.gbPublicKeyLocation.SuspendLayout();

			this.tabSSH.SuspendLayout();
			this.gbSSHPublicKey.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(444, 334);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.Enabled = false;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(525, 334);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			// 
			// bClear
			// 
			this.bClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bClear.Location = new System.Drawing.Point(12, 334);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 6;
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			this.bClear.Enabled = false;
			// 
			// bNew
			// 
			this.bNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bNew.Location = new System.Drawing.Point(93, 334);
			this.bNew.Name = "bNew";
			this.bNew.Size = new System.Drawing.Size(125, 23);
			this.bNew.TabIndex = 6;
			this.bNew.Text = "Create New Certificate";
			this.bNew.Click += new System.EventHandler(this.bNew_Click);
			// 
			// tabConfigurations
			// 
			this.tabConfigurations.TabPages.AddRange(new System.Windows.Forms.TabPage[] {
																							 this.tabSystemStore,
																							 this.tabUserStore,
																							 this.tabPFX,
																							 this.tabPEM,
																							 this.tabCert,
																							 this.tabSSH});
			this.tabConfigurations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabConfigurations.Location = new System.Drawing.Point(12, 12);
			this.tabConfigurations.Name = "tabConfigurations";
			this.tabConfigurations.SelectedIndex = 0;
			this.tabConfigurations.Size = new System.Drawing.Size(588, 316);
			this.tabConfigurations.TabIndex = 7;
			this.tabConfigurations.SelectedIndexChanged += new System.EventHandler(this.TabSelectionChanged);
			// 
			// tabUserStore
			// 
			this.tabUserStore.Controls.Add(this.gbUserStore);
			this.tabUserStore.Controls.Add(this.gbCerts);
			this.tabUserStore.Controls.Add(this.gbUserAccount);
			this.tabUserStore.Location = new System.Drawing.Point(4, 22);
			this.tabUserStore.Name = "tabUserStore";
			this.tabUserStore.Size = new System.Drawing.Size(580, 290);
			this.tabUserStore.TabIndex = 1;
			this.tabUserStore.Text = "User Store";
			// 
			// gbUserStore
			// 
			this.gbUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.gbUserStore.Controls.Add(this.lCurUser);
			this.gbUserStore.Controls.Add(this.bUserChange);
			this.gbUserStore.Location = new System.Drawing.Point(329, 3);
			this.gbUserStore.Name = "gbUserStore";
			this.gbUserStore.Size = new System.Drawing.Size(248, 46);
			this.gbUserStore.TabIndex = 1;
			this.gbUserStore.TabStop = false;
			this.gbUserStore.Text = "User Account";
			// 
			// lCurUser
			// 
			this.lCurUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lCurUser.Location = new System.Drawing.Point(6, 22);
			this.lCurUser.Name = "lCurUser";
			this.lCurUser.Size = new System.Drawing.Size(155, 18);
			this.lCurUser.TabIndex = 0;
			this.lCurUser.Text = "Current User";
			// 
			// bUserChange
			// 
			this.bUserChange.Location = new System.Drawing.Point(167, 17);
			this.bUserChange.Name = "bUserChange";
			this.bUserChange.Size = new System.Drawing.Size(75, 23);
			this.bUserChange.TabIndex = 1;
			this.bUserChange.Text = "Change...";
			this.bUserChange.Click += new System.EventHandler(this.bUserChange_Click);
			// 
			// gbCerts
			// 
			this.gbCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbCerts.Controls.Add(this.lvUserCerts);
			this.gbCerts.Location = new System.Drawing.Point(3, 55);
			this.gbCerts.Name = "gbCerts";
			this.gbCerts.Size = new System.Drawing.Size(574, 232);
			this.gbCerts.TabIndex = 2;
			this.gbCerts.TabStop = false;
			this.gbCerts.Text = "Certificates";
			// 
			// lvUserCerts
			// 
			this.lvUserCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvUserCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.columnHeader1,
																						   this.columnHeader2,
																						   this.columnHeader3});
			this.lvUserCerts.Location = new System.Drawing.Point(6, 19);
			this.lvUserCerts.Name = "lvUserCerts";
			this.lvUserCerts.MultiSelect = false;
			this.lvUserCerts.HideSelection = false;
			this.lvUserCerts.FullRowSelect = true;
			this.lvUserCerts.Size = new System.Drawing.Size(562, 207);
			this.lvUserCerts.TabIndex = 0;
			this.lvUserCerts.View = System.Windows.Forms.View.Details;
			this.lvUserCerts.Click += new System.EventHandler(this.lvCerts_Click);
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
			// gbUserAccount
			// 
			this.gbUserAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbUserAccount.Controls.Add(this.cbUserStore);
			this.gbUserAccount.Location = new System.Drawing.Point(3, 3);
			this.gbUserAccount.Name = "gbUserAccount";
			this.gbUserAccount.Size = new System.Drawing.Size(320, 46);
			this.gbUserAccount.TabIndex = 0;
			this.gbUserAccount.TabStop = false;
			this.gbUserAccount.Text = "Store";
			// 
			// cbUserStore
			// 
			this.cbUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbUserStore.Location = new System.Drawing.Point(6, 19);
			this.cbUserStore.Name = "cbUserStore";
			this.cbUserStore.Size = new System.Drawing.Size(308, 21);
			this.cbUserStore.TabIndex = 0;
			this.cbUserStore.SelectedIndexChanged += new System.EventHandler(this.sUserStore_SelIndexChanged);
			// 
			// tabSystemStore
			// 
			this.tabSystemStore.Controls.Add(this.gbStore);
			this.tabSystemStore.Controls.Add(this.gbEncodedKey);
			this.tabSystemStore.Location = new System.Drawing.Point(4, 22);
			this.tabSystemStore.Name = "tabSystemStore";
			this.tabSystemStore.Size = new System.Drawing.Size(580, 290);
			this.tabSystemStore.TabIndex = 0;
			this.tabSystemStore.Text = "System Store";
			// 
			// gbStore
			// 
			this.gbStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbStore.Controls.Add(this.cbStore);
			this.gbStore.Location = new System.Drawing.Point(3, 3);
			this.gbStore.Name = "gbStore";
			this.gbStore.Size = new System.Drawing.Size(574, 46);
			this.gbStore.TabIndex = 0;
			this.gbStore.TabStop = false;
			this.gbStore.Text = "Store";
			// 
			// cbStore
			// 
			this.cbStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbStore.Location = new System.Drawing.Point(6, 19);
			this.cbStore.Name = "cbStore";
			this.cbStore.Size = new System.Drawing.Size(562, 21);
			this.cbStore.TabIndex = 0;
			this.cbStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStore.SelectedIndexChanged += new System.EventHandler(this.sStore_SelIndexChanged);
			// 
			// gbEncodedKey
			// 
			this.gbEncodedKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbEncodedKey.Controls.Add(this.lvCerts);
			this.gbEncodedKey.Location = new System.Drawing.Point(3, 55);
			this.gbEncodedKey.Name = "gbEncodedKey";
			this.gbEncodedKey.Size = new System.Drawing.Size(574, 232);
			this.gbEncodedKey.TabIndex = 1;
			this.gbEncodedKey.TabStop = false;
			this.gbEncodedKey.Text = "Certificates";
			// 
			// lvCerts
			// 
			this.lvCerts.AllowColumnReorder = true;
			this.lvCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader4,
																					  this.columnHeader5,
																					  this.columnHeader6});
			this.lvCerts.Location = new System.Drawing.Point(6, 19);
			this.lvCerts.Name = "lvCerts";
			this.lvCerts.MultiSelect = false;
			this.lvCerts.HideSelection = false;
			this.lvCerts.FullRowSelect = true;
			this.lvCerts.Size = new System.Drawing.Size(562, 207);
			this.lvCerts.TabIndex = 0;
			this.lvCerts.View = System.Windows.Forms.View.Details;
			this.lvCerts.Click += new System.EventHandler(this.lvCerts_Click);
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
			// tbPFXPassword
			// 
			this.tbPFXPassword.Location = new System.Drawing.Point(132, 47);
			this.tbPFXPassword.Name = "tbPFXPassword";
			this.tbPFXPassword.PasswordChar = '*';
			this.tbPFXPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPFXPassword.TabIndex = 4;
			// 
			// bPFXOpen
			// 
			this.bPFXOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
			this.bPFXOpen.Name = "bPFXOpen";
			this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
			this.bPFXOpen.TabIndex = 5;
			this.bPFXOpen.Text = "Open";
			this.bPFXOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbPFXSSLLocation
			// 
            this.tbPFXSSLLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.tbPFXSSLLocation.Location = new System.Drawing.Point(132, 18);
            this.tbPFXSSLLocation.Name = "tbPFXSSLLocation";
            this.tbPFXSSLLocation.Size = new System.Drawing.Size(355, 20);
            this.tbPFXSSLLocation.TabIndex = 1;
			// 
			// lPFXSSLLocation
			// 
            this.lPFXSSLLocation.Location = new System.Drawing.Point(6, 21);
            this.lPFXSSLLocation.Name = "lPFXSSLLocation";
            this.lPFXSSLLocation.Size = new System.Drawing.Size(120, 13);
            this.lPFXSSLLocation.TabIndex = 0;
            this.lPFXSSLLocation.Text = "PFX File Location:";
			// 
			// bPFXBrowse
			// 
            this.bPFXBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
            this.bPFXBrowse.Name = "bPFXBrowse";
			this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
            this.bPFXBrowse.TabIndex = 2;
			this.bPFXBrowse.Text = "Browse...";
			this.bPFXBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// tabPFX
			// 
			this.tabPFX.Controls.Add(this.gbPFXLocation);
			this.tabPFX.Controls.Add(this.gbPFXCerts);
			this.tabPFX.Location = new System.Drawing.Point(4, 22);
			this.tabPFX.Name = "tabPFX";
			this.tabPFX.Size = new System.Drawing.Size(580, 290);
			this.tabPFX.TabIndex = 2;
			this.tabPFX.Text = "PFX Store";
			// 
			// gbPFXCerts
			// 
			this.gbPFXCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPFXCerts.Controls.Add(this.lvPFXCerts);
			this.gbPFXCerts.Location = new System.Drawing.Point(3, 83);
			this.gbPFXCerts.Name = "gbPFXCerts";
			this.gbPFXCerts.Size = new System.Drawing.Size(574, 204);
			this.gbPFXCerts.TabIndex = 1;
			this.gbPFXCerts.TabStop = false;
			this.gbPFXCerts.Text = "Certificates";
			// 
			// lvPFXCerts
			// 
			this.lvPFXCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvPFXCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader7,
																						 this.columnHeader8,
																						 this.columnHeader9});
			this.lvPFXCerts.Location = new System.Drawing.Point(6, 19);
			this.lvPFXCerts.Name = "lvPFXCerts";
			this.lvPFXCerts.MultiSelect = false;
			this.lvPFXCerts.HideSelection = false;
			this.lvPFXCerts.FullRowSelect = true;
			this.lvPFXCerts.Size = new System.Drawing.Size(562, 179);
			this.lvPFXCerts.TabIndex = 0;
			this.lvPFXCerts.View = System.Windows.Forms.View.Details;
			this.lvPFXCerts.Click += new System.EventHandler(this.lvCerts_Click);
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Issued To";
			this.columnHeader7.Width = 204;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Issued By";
			this.columnHeader8.Width = 204;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Expiration Date";
			this.columnHeader9.Width = 150;
			// 
			// gbPFXLocation
			// 
			this.gbPFXLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPFXLocation.Controls.Add(this.lPFXPassword);
			this.gbPFXLocation.Controls.Add(this.tbPFXPassword);
			this.gbPFXLocation.Controls.Add(this.bPFXOpen);
			this.gbPFXLocation.Controls.Add(this.tbPFXSSLLocation);
			this.gbPFXLocation.Controls.Add(this.lPFXSSLLocation);
			this.gbPFXLocation.Controls.Add(this.bPFXBrowse);
			this.gbPFXLocation.Location = new System.Drawing.Point(3, 3);
			this.gbPFXLocation.Name = "gbPFXLocation";
			this.gbPFXLocation.Size = new System.Drawing.Size(574, 74);
			this.gbPFXLocation.TabIndex = 0;
			this.gbPFXLocation.TabStop = false;
			this.gbPFXLocation.Text = "PFX File";
			// 
			// tabPEM
			// 
			this.tabPEM.Controls.Add(this.gbPEMLocation);
			this.tabPEM.Controls.Add(this.gbPrivateKeyInfo);
			this.tabPEM.Location = new System.Drawing.Point(4, 22);
			this.tabPEM.Name = "tabPEM";
			this.tabPEM.Size = new System.Drawing.Size(580, 290);
			this.tabPEM.TabIndex = 3;
			this.tabPEM.Text = "PEM";
			// 
			// gbPEMLocation
			// 
			this.gbPEMLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPEMLocation.Controls.Add(this.lPEMLocationP);
			this.gbPEMLocation.Controls.Add(this.tbPEMLocationP);
			this.gbPEMLocation.Controls.Add(this.bPEMBrowseP);
			this.gbPEMLocation.Controls.Add(this.lSSLPasswordP);
			this.gbPEMLocation.Controls.Add(this.tbPEMPasswordP);
			this.gbPEMLocation.Controls.Add(this.bPEMOpenP);
			this.gbPEMLocation.Location = new System.Drawing.Point(3, 3);
			this.gbPEMLocation.Name = "gbPEMLocation";
			this.gbPEMLocation.Size = new System.Drawing.Size(574, 74);
			this.gbPEMLocation.TabIndex = 0;
			this.gbPEMLocation.TabStop = false;
			this.gbPEMLocation.Text = "PEM File";
			// 
			// lSSLPasswordP
			// 
			this.lSSLPasswordP.Location = new System.Drawing.Point(6, 50);
			this.lSSLPasswordP.Name = "lSSLPasswordP";
			this.lSSLPasswordP.Size = new System.Drawing.Size(120, 13);
			this.lSSLPasswordP.TabIndex = 3;
			this.lSSLPasswordP.Text = "Password (Optional):";
			// 
			// tbPEMPasswordP
			// 
			this.tbPEMPasswordP.Location = new System.Drawing.Point(132, 47);
			this.tbPEMPasswordP.Name = "tbPEMPasswordP";
			this.tbPEMPasswordP.PasswordChar = '*';
			this.tbPEMPasswordP.Size = new System.Drawing.Size(200, 20);
			this.tbPEMPasswordP.TabIndex = 4;
			// 
			// bPEMOpenP
			// 
			this.bPEMOpenP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPEMOpenP.Location = new System.Drawing.Point(493, 45);
			this.bPEMOpenP.Name = "bPEMOpen";
			this.bPEMOpenP.Size = new System.Drawing.Size(75, 23);
			this.bPEMOpenP.TabIndex = 5;
			this.bPEMOpenP.Text = "Open";
			this.bPEMOpenP.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbPEMLocationP
			// 
			this.tbPEMLocationP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbPEMLocationP.Location = new System.Drawing.Point(132, 18);
			this.tbPEMLocationP.Name = "tbPEMLocationP";
			this.tbPEMLocationP.Size = new System.Drawing.Size(355, 20);
			this.tbPEMLocationP.TabIndex = 1;
			// 
			// lPEMLocationP
			// 
			this.lPEMLocationP.Location = new System.Drawing.Point(6, 21);
			this.lPEMLocationP.Name = "lPEMLocationP";
			this.lPEMLocationP.Size = new System.Drawing.Size(120, 13);
			this.lPEMLocationP.TabIndex = 0;
			this.lPEMLocationP.Text = "PEM File Location:";
			// 
			// bPEMBrowseP
			// 
			this.bPEMBrowseP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bPEMBrowseP.Location = new System.Drawing.Point(493, 16);
			this.bPEMBrowseP.Name = "bPEMBrowse";
			this.bPEMBrowseP.Size = new System.Drawing.Size(75, 23);
			this.bPEMBrowseP.TabIndex = 2;
			this.bPEMBrowseP.Text = "Browse...";
			this.bPEMBrowseP.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// gbPrivateKeyInfo
			// 
			this.gbPrivateKeyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPrivateKeyInfo.Controls.Add(this.tbPrivateKey);
			this.gbPrivateKeyInfo.Location = new System.Drawing.Point(3, 83);
			this.gbPrivateKeyInfo.Name = "gbPrivateKeyInfo";
			this.gbPrivateKeyInfo.Size = new System.Drawing.Size(574, 204);
			this.gbPrivateKeyInfo.TabIndex = 1;
			this.gbPrivateKeyInfo.TabStop = false;
			this.gbPrivateKeyInfo.Text = "PEM-Encoded Key";
			// 
			// tbPrivateKey
			// 
			this.tbPrivateKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbPrivateKey.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.tbPrivateKey.Location = new System.Drawing.Point(6, 19);
			this.tbPrivateKey.Multiline = true;
			this.tbPrivateKey.Name = "tbPrivateKey";
			this.tbPrivateKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbPrivateKey.Size = new System.Drawing.Size(562, 179);
			this.tbPrivateKey.TabIndex = 0;
			// 
			// tabCert
			// 
			this.tabCert.Controls.Add(this.gbPublicKeyInfo);
			this.tabCert.Controls.Add(this.gbPublicKeyLocation);
			this.tabCert.Location = new System.Drawing.Point(4, 22);
			this.tabCert.Name = "tabCert";
			this.tabCert.Size = new System.Drawing.Size(580, 290);
			this.tabCert.TabIndex = 4;
			this.tabCert.Text = "Public Key / Certificate";
			// 
			// gbPublicKeyInfo
			// 
			this.gbPublicKeyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPublicKeyInfo.Controls.Add(this.tbDirectPublicKey);
			this.gbPublicKeyInfo.Location = new System.Drawing.Point(3, 55);
			this.gbPublicKeyInfo.Name = "gbPublicKeyInfo";
			this.gbPublicKeyInfo.Size = new System.Drawing.Size(574, 232);
			this.gbPublicKeyInfo.TabIndex = 1;
			this.gbPublicKeyInfo.TabStop = false;
			this.gbPublicKeyInfo.Text = "Public Key Data";
			// 
			// tbDirectPublicKey
			// 
			this.tbDirectPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbDirectPublicKey.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbDirectPublicKey.Location = new System.Drawing.Point(6, 19);
			this.tbDirectPublicKey.Multiline = true;
			this.tbDirectPublicKey.Name = "tbDirectPublicKey";
			this.tbDirectPublicKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbDirectPublicKey.Size = new System.Drawing.Size(562, 207);
			this.tbDirectPublicKey.TabIndex = 0;
			this.tbDirectPublicKey.ModifiedChanged += new System.EventHandler(this.tbDirectPublicKey_ValueChanged);
			// 
			// gbPublicKeyLocation
			// 
			this.gbPublicKeyLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPublicKeyLocation.Controls.Add(this.bDirectOpen);
			this.gbPublicKeyLocation.Controls.Add(this.tbDirectLocation);
			this.gbPublicKeyLocation.Controls.Add(this.bDirectBrowse);
			this.gbPublicKeyLocation.Location = new System.Drawing.Point(3, 3);
			this.gbPublicKeyLocation.Name = "gbPublicKeyLocation";
			this.gbPublicKeyLocation.Size = new System.Drawing.Size(574, 46);
			this.gbPublicKeyLocation.TabIndex = 0;
			this.gbPublicKeyLocation.TabStop = false;
			this.gbPublicKeyLocation.Text = "Public Key";
			// 
			// bDirectOpen
			// 
			this.bDirectOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bDirectOpen.Location = new System.Drawing.Point(493, 17);
			this.bDirectOpen.Name = "bDirectOpen";
			this.bDirectOpen.Size = new System.Drawing.Size(75, 23);
			this.bDirectOpen.TabIndex = 2;
			this.bDirectOpen.Text = "Open";
			this.bDirectOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbDirectLocation
			// 
			this.tbDirectLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbDirectLocation.Location = new System.Drawing.Point(6, 19);
			this.tbDirectLocation.Name = "tbDirectLocation";
			this.tbDirectLocation.Size = new System.Drawing.Size(400, 20);
			this.tbDirectLocation.TabIndex = 0;
			// 
			// bDirectBrowse
			// 
			this.bDirectBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bDirectBrowse.Location = new System.Drawing.Point(412, 17);
			this.bDirectBrowse.Name = "bDirectBrowse";
			this.bDirectBrowse.Size = new System.Drawing.Size(75, 23);
			this.bDirectBrowse.TabIndex = 1;
			this.bDirectBrowse.Text = "Browse...";
			this.bDirectBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// tabSSH
			// 
            this.tabSSH.Controls.Add(this.gbSSHLocation);
            this.tabSSH.Controls.Add(this.gbSSHPublicKey);
            this.tabSSH.Location = new System.Drawing.Point(4, 22);
            this.tabSSH.Name = "tabSSH";
            this.tabSSH.Size = new System.Drawing.Size(580, 290);
			this.tabSSH.TabIndex = 5;
			this.tabSSH.Text = "SSH Public Key";
			// 
			// gbSSHPublicKey
			// 
			this.gbSSHPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbSSHPublicKey.Controls.Add(this.tbSSHPublicKey);
			this.gbSSHPublicKey.Location = new System.Drawing.Point(3, 55);
			this.gbSSHPublicKey.Name = "gbSSHPublicKey";
			this.gbSSHPublicKey.Size = new System.Drawing.Size(574, 232);
			this.gbSSHPublicKey.TabIndex = 1;
			this.gbSSHPublicKey.TabStop = false;
			this.gbSSHPublicKey.Text = "SSH Public Key Data";
			// 
			// tbSSHPublicKey
			// 
			this.tbSSHPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSSHPublicKey.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbSSHPublicKey.Location = new System.Drawing.Point(6, 19);
			this.tbSSHPublicKey.Multiline = true;
			this.tbSSHPublicKey.Name = "tbSSHPublicKey";
			this.tbSSHPublicKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbSSHPublicKey.Size = new System.Drawing.Size(562, 207);
			this.tbSSHPublicKey.TabIndex = 0;
			this.tbSSHPublicKey.ModifiedChanged += new System.EventHandler(this.tbPublicKey_ValueChanged);
			// 
			// gbSSHLocation
			// 
			this.gbSSHLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gbSSHLocation.Controls.Add(this.bOpenSSH);
			this.gbSSHLocation.Controls.Add(this.tbLocationSSH);
			this.gbSSHLocation.Controls.Add(this.bBrowseSSH);
			this.gbSSHLocation.Location = new System.Drawing.Point(3, 3);
			this.gbSSHLocation.Name = "gbSSHLocation";
			this.gbSSHLocation.Size = new System.Drawing.Size(574, 46);
			this.gbSSHLocation.TabIndex = 0;
			this.gbSSHLocation.TabStop = false;
			this.gbSSHLocation.Text = "SSH Public Key";
			// 
			// bOpenSSH
			// 
			this.bOpenSSH.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bOpenSSH.Location = new System.Drawing.Point(493, 17);
			this.bOpenSSH.Name = "bOpenSSH";
			this.bOpenSSH.Size = new System.Drawing.Size(75, 23);
			this.bOpenSSH.TabIndex = 2;
			this.bOpenSSH.Text = "Open";
			this.bOpenSSH.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbLocationSSH
			// 
			this.tbLocationSSH.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbLocationSSH.Location = new System.Drawing.Point(6, 19);
			this.tbLocationSSH.Name = "tbLocationSSH";
			this.tbLocationSSH.Size = new System.Drawing.Size(400, 20);
			this.tbLocationSSH.TabIndex = 0;
			// 
			// bBrowseSSH
			// 
			this.bBrowseSSH.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bBrowseSSH.Location = new System.Drawing.Point(412, 17);
			this.bBrowseSSH.Name = "bBrowseSSH";
			this.bBrowseSSH.Size = new System.Drawing.Size(75, 23);
			this.bBrowseSSH.TabIndex = 1;
			this.bBrowseSSH.Text = "Browse...";
			this.bBrowseSSH.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// lPFXPassword
			// 
			this.lPFXPassword.Location = new System.Drawing.Point(6, 50);
			this.lPFXPassword.Name = "lPFXPassword";
			this.lPFXPassword.Size = new System.Drawing.Size(120, 13);
			this.lPFXPassword.TabIndex = 3;
			this.lPFXPassword.Text = "Password (Optional):";
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.tabConfigurations);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.bNew);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";

			this.tabConfigurations.ResumeLayout(false);
			this.tabUserStore.ResumeLayout(false);
			this.gbUserStore.ResumeLayout(false);
			this.gbCerts.ResumeLayout(false);
			this.gbUserAccount.ResumeLayout(false);
			this.tabSystemStore.ResumeLayout(false);
			this.gbStore.ResumeLayout(false);
			this.gbEncodedKey.ResumeLayout(false);
			this.tabPFX.ResumeLayout(false);
			this.gbPFXCerts.ResumeLayout(false);
			this.gbPFXLocation.ResumeLayout(false);
			this.gbPFXLocation.PerformLayout();
			this.tabPEM.ResumeLayout(false);
			this.gbPEMLocation.ResumeLayout(false);
			this.gbPEMLocation.PerformLayout();
			this.gbPrivateKeyInfo.ResumeLayout(false);
			this.gbPrivateKeyInfo.PerformLayout();
			this.tabCert.ResumeLayout(false);
			this.gbPublicKeyInfo.ResumeLayout(false);
			this.gbPublicKeyInfo.PerformLayout();
			this.gbPublicKeyLocation.ResumeLayout(false);
			this.gbPublicKeyLocation.PerformLayout();
			this.tabSSH.ResumeLayout(false);
			this.gbSSHPublicKey.ResumeLayout(false);
			this.gbSSHPublicKey.PerformLayout();
			this.gbSSHLocation.ResumeLayout(false);
			this.gbSSHLocation.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
