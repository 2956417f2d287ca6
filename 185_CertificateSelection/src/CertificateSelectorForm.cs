/*
 * Shows a tabbed dialog for picking a certificate or key from the machine store, the user's store,
 * a PFX file, a PEM file, a public key or certificate file or text, or an SSH public key, and
 * keeps the pick as the current certificate. Store names and certificates come from a
 * CertificateManager that reports back through this form's ICertificateSink members into two
 * scratch lists. The display methods copy those lists into combo boxes and list views, then empty
 * them. Each store change sets the manager's store type, password and name before listing, because
 * OnCertFound stores those settings with every certificate it accepts. The constructor's mode
 * decides which tabs remain, and selecting, opening or typing a key sets m_certificate together
 * with the OK and Clear buttons.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;
namespace CertificateSelection {
	// This form allows the EXE to select a certificate.
	internal class CertificateSelectorForm : Form, ICertificateSink	{
		private const int PUBLIC_KEY_MODE = 1;
		private const int MACHINE_STORE_PRIVATE_KEY_MODE = 3;

		private const int STORE_TYPE_USER = 0;
		private const int STORE_TYPE_MACHINE = 1;
		private const int STORE_TYPE_PFX_FILE = 2;
		private const int STORE_TYPE_PEM_KEY_FILE = 6;
		private const int STORE_TYPE_PUBLIC_KEY_FILE = 8;
		private const int STORE_TYPE_PUBLIC_KEY_BLOB = 9;
		private const int STORE_TYPE_SSH_PUBLIC_KEY = 10;

		public CertificateSelectorForm() : this(1) {}
		//
		// this is the constructor - selection mode
		//
		public CertificateSelectorForm(int mode) {
			// Only mode 1 is public key mode, which is also what the parameterless constructor
			// passes. Any other value turns on private key mode: for example, 2 keeps the system,
			// user, PFX and PEM tabs, and 3 keeps only the system tab.
			privateKeyMode = (mode != PUBLIC_KEY_MODE);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The form passes itself, so store names and certificates found by m_util arrive in
			// the ICertificateSink members below.
			m_util = new CertificateManager(this, this);
			m_config = new UserAccountManager();

			if (privateKeyMode) {
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				//
				// for private keys, the public key tabs are not used
				//
				this.m_tabControl.TabPages.Remove(this.m_pubTab);
				// Public key and SSH tabs can only yield keys without a private part, so they are
				// removed in private key mode.
				this.m_tabControl.TabPages.Remove(this.m_sshKeyTab);

				if (mode == MACHINE_STORE_PRIVATE_KEY_MODE) {
					this.m_tabControl.TabPages.Remove(this.m_pemTab);
					this.m_tabControl.TabPages.Remove(this.m_pfxTab);
					this.m_tabControl.TabPages.Remove(this.m_userTab);
				}

				// Changing SelectedTab can already raise SelectedIndexChanged, but the explicit
				// OnSelectionChange call afterwards makes sure the first view is loaded even when
				// the index did not change.
				this.m_tabControl.SelectedTab = this.m_systemTab;
			} else {
				this.m_tabControl.SelectedTab = this.m_userTab;
			}

			//
			// initialize the initial view
			//
			this.OnSelectionChange(null, null);
		}
		//
		// InitializeComponent
		//
		private void InitializeComponent() {
			this.m_cbCancel = new Button();
			this.m_cbClose = new Button();
			this.m_cbClear = new Button();
			this.m_cbCreateNew = new Button();

			this.m_dlgOpenFile = new OpenFileDialog();
			this.m_tabControl = new TabControl();
			this.m_userTab = new TabPage();
			this.m_userAccountGroup = new GroupBox();
			this.m_currentUserLabel = new Label();
			this.m_changeUserButton = new Button();
			this.m_userAvailCertGroup = new GroupBox();
			this.m_userAvailCertListView = new ListView();
			this.m_userCertIssuedTo = new ColumnHeader();
			this.m_userCertIssuedBy = new ColumnHeader();
			this.m_userCertValidTo = new ColumnHeader();
			this.m_userCertStoreGroup = new GroupBox();
			this.m_userCertStoreCombo = new ComboBox();
			this.m_systemTab = new TabPage();
			this.m_sysAvailCertGroup = new GroupBox();
			this.m_sysAvailCertListView = new ListView();
			this.m_sysCertIssuedTo = new ColumnHeader();
			this.m_sysCertIssuedBy = new ColumnHeader();
			this.m_sysCertValidTo = new ColumnHeader();
			this.m_sysCertStoresGroup = new GroupBox();
			this.m_sysCertStoresCombo = new ComboBox();
			this.m_pfxTab = new TabPage();
			this.m_pfxAvailCertGroup = new GroupBox();
			this.m_pfxAvailCertList = new ListView();
			this.m_pfxCertIssuedTo = new ColumnHeader();
			this.m_pfxCertIssuedBy = new ColumnHeader();
			this.m_pfxCertValidTo = new ColumnHeader();
			this.m_pfxPasswordGroup = new GroupBox();
			this.m_lblPfxPassword = new Label();
			this.m_pfxFilename = new TextBox();
			this.m_password = new TextBox();
			this.bOpenFile = new Button();
			this.m_lblPfxFilename = new Label();
			this.bOpen = new Button();
			this.m_pemTab = new TabPage();
			this.m_pemFileGroup = new GroupBox();
			this.m_pemPasswordLabel = new Label();
			this.m_pemPasswordEdit = new TextBox();
			this.m_lblPemFilename = new Label();
			this.m_openPEMKey = new Button();
			this.m_pemFilenameTextBox = new TextBox();
			this.m_browsePEMKey = new Button();
			this.m_pemKeyGroup = new GroupBox();
			this.m_pemKeyTextBox = new TextBox();
			this.m_pubTab = new TabPage();
			this.m_publicKeyInfoGroup = new GroupBox();
			this.m_publicKeyInfo = new TextBox();
			this.m_publicKeyFileGroup = new GroupBox();
			this.m_publicKeyOpenButton = new Button();
			this.m_publicKeyFilename = new TextBox();
			this.m_publicKeyBrowseButton = new Button();
			this.m_sshKeyTab = new TabPage();
			this.m_sshKeyInfoGroup = new GroupBox();
			this.m_sshKeyInfo = new TextBox();
			this.m_sshKeyFileGroup = new GroupBox();
			this.m_sshKeyOpenButton = new Button();
			this.m_sshKeyFilename = new TextBox();
			this.m_sshKeyBrowseButton = new Button();
			this.m_tabControl.SuspendLayout();
			this.m_userTab.SuspendLayout();
			this.m_userAccountGroup.SuspendLayout();
			this.m_userAvailCertGroup.SuspendLayout();
			this.m_userCertStoreGroup.SuspendLayout();
			this.m_systemTab.SuspendLayout();
			this.m_sysAvailCertGroup.SuspendLayout();
			this.m_sysCertStoresGroup.SuspendLayout();
			this.m_pfxTab.SuspendLayout();
			this.m_pfxAvailCertGroup.SuspendLayout();
			this.m_pfxPasswordGroup.SuspendLayout();
			this.m_pemTab.SuspendLayout();
			this.m_pemFileGroup.SuspendLayout();
			this.m_pemKeyGroup.SuspendLayout();
			this.m_pubTab.SuspendLayout();
			this.m_publicKeyInfoGroup.SuspendLayout();
			this.m_publicKeyFileGroup.SuspendLayout();
			this.m_sshKeyTab.SuspendLayout();
			this.m_sshKeyInfoGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_cbCancel
			// 
			this.m_cbCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cbCancel.DialogResult = DialogResult.Cancel;
			this.m_cbCancel.Location = new System.Drawing.Point(525, 334);
			this.m_cbCancel.Name = "m_cbCancel";
			this.m_cbCancel.Size = new System.Drawing.Size(75, 23);
			this.m_cbCancel.TabIndex = 6;
			this.m_cbCancel.Text = "Cancel";
			// 
			// m_cbClose
			// 
			this.m_cbClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cbClose.DialogResult = DialogResult.OK;
			this.m_cbClose.Location = new System.Drawing.Point(444, 334);
			this.m_cbClose.Name = "m_cbClose";
			this.m_cbClose.Size = new System.Drawing.Size(75, 23);
			this.m_cbClose.TabIndex = 5;
			this.m_cbClose.Text = "OK";
			this.m_cbClose.Enabled = false;
			// 
			// m_cbClear
			// 
			this.m_cbClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cbClear.Location = new System.Drawing.Point(12, 334);
			this.m_cbClear.Name = "m_cbClear";
			this.m_cbClear.Size = new System.Drawing.Size(75, 23);
			this.m_cbClear.TabIndex = 6;
			this.m_cbClear.Text = "Clear";
			this.m_cbClear.Click += new EventHandler(this.ClearSelection);
			this.m_cbClear.Enabled = false;
			// 
			// m_cbCreateNew
			// 
			this.m_cbCreateNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cbCreateNew.Location = new System.Drawing.Point(93, 334);
			this.m_cbCreateNew.Name = "m_cbCreateNew";
			this.m_cbCreateNew.Size = new System.Drawing.Size(125, 23);
			this.m_cbCreateNew.TabIndex = 6;
			this.m_cbCreateNew.Text = "Create New Certificate";
			this.m_cbCreateNew.Click += new EventHandler(this.CreateCertAction);
			// 
			// m_tabControl
			// 
			this.m_tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_tabControl.Controls.Add(this.m_systemTab);
			this.m_tabControl.Controls.Add(this.m_userTab);
			this.m_tabControl.Controls.Add(this.m_pfxTab);
			this.m_tabControl.Controls.Add(this.m_pemTab);
			this.m_tabControl.Controls.Add(this.m_pubTab);
			this.m_tabControl.Controls.Add(this.m_sshKeyTab);
			this.m_tabControl.Location = new System.Drawing.Point(12, 12);
			this.m_tabControl.Name = "m_tabControl";
			this.m_tabControl.SelectedIndex = 0;
			this.m_tabControl.Size = new System.Drawing.Size(588, 316);
			this.m_tabControl.TabIndex = 7;
			this.m_tabControl.SelectedIndexChanged += new EventHandler(this.OnSelectionChange);
			// 
			// m_systemTab
			// 
			this.m_systemTab.Controls.Add(this.m_sysAvailCertGroup);
			this.m_systemTab.Controls.Add(this.m_sysCertStoresGroup);
			this.m_systemTab.Location = new System.Drawing.Point(4, 22);
			this.m_systemTab.Name = "m_systemTab";
			this.m_systemTab.Size = new System.Drawing.Size(580, 290);
			this.m_systemTab.TabIndex = 0;
			this.m_systemTab.Text = "System Store";
			// 
			// m_sysAvailCertGroup
			// 
			this.m_sysAvailCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sysAvailCertGroup.Controls.Add(this.m_sysAvailCertListView);
			this.m_sysAvailCertGroup.Location = new System.Drawing.Point(3, 55);
			this.m_sysAvailCertGroup.Name = "m_sysAvailCertGroup";
			this.m_sysAvailCertGroup.Size = new System.Drawing.Size(574, 232);
			this.m_sysAvailCertGroup.TabIndex = 1;
			this.m_sysAvailCertGroup.TabStop = false;
			this.m_sysAvailCertGroup.Text = "Certificates";
			// 
			// m_sysAvailCertListView
			// 
			this.m_sysAvailCertListView.AllowColumnReorder = true;
			this.m_sysAvailCertListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sysAvailCertListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.m_sysCertIssuedTo, this.m_sysCertIssuedBy, this.m_sysCertValidTo});
			this.m_sysAvailCertListView.Location = new System.Drawing.Point(6, 19);
			this.m_sysAvailCertListView.Name = "m_sysAvailCertListView";
			this.m_sysAvailCertListView.MultiSelect = false;
			this.m_sysAvailCertListView.HideSelection = false;
			this.m_sysAvailCertListView.FullRowSelect = true;
			this.m_sysAvailCertListView.Size = new System.Drawing.Size(562, 207);
			this.m_sysAvailCertListView.TabIndex = 0;
			this.m_sysAvailCertListView.View = System.Windows.Forms.View.Details;
			this.m_sysAvailCertListView.Click += new EventHandler(this.CertificateClickEvent);
			// 
			// m_sysCertIssuedTo
			// 
			this.m_sysCertIssuedTo.Text = "Issued To";
			this.m_sysCertIssuedTo.Width = 204;
			// 
			// m_sysCertIssuedBy
			// 
			this.m_sysCertIssuedBy.Text = "Issued By";
			this.m_sysCertIssuedBy.Width = 204;
			// 
			// m_sysCertValidTo
			// 
			this.m_sysCertValidTo.Text = "Expiration Date";
			this.m_sysCertValidTo.Width = 150;
			// 
			// m_sysCertStoresGroup
			// 
			this.m_sysCertStoresGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sysCertStoresGroup.Controls.Add(this.m_sysCertStoresCombo);
			this.m_sysCertStoresGroup.Location = new System.Drawing.Point(3, 3);
			this.m_sysCertStoresGroup.Name = "m_sysCertStoresGroup";
			this.m_sysCertStoresGroup.Size = new System.Drawing.Size(574, 46);
			this.m_sysCertStoresGroup.TabIndex = 0;
			this.m_sysCertStoresGroup.TabStop = false;
			this.m_sysCertStoresGroup.Text = "Store";
			// 
			// m_sysCertStoresCombo
			// 
			this.m_sysCertStoresCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sysCertStoresCombo.Location = new System.Drawing.Point(6, 19);
			this.m_sysCertStoresCombo.Name = "m_sysCertStoresCombo";
			this.m_sysCertStoresCombo.Size = new System.Drawing.Size(562, 21);
			this.m_sysCertStoresCombo.TabIndex = 0;
			this.m_sysCertStoresCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_sysCertStoresCombo.SelectedIndexChanged += new EventHandler(SystemStoreChange);
			// 
			// m_userTab
			// 
			this.m_userTab.Controls.Add(this.m_userAccountGroup);
			this.m_userTab.Controls.Add(this.m_userAvailCertGroup);
			this.m_userTab.Controls.Add(this.m_userCertStoreGroup);
			this.m_userTab.Location = new System.Drawing.Point(4, 22);
			this.m_userTab.Name = "m_userTab";
			this.m_userTab.Size = new System.Drawing.Size(580, 290);
			this.m_userTab.TabIndex = 1;
			this.m_userTab.Text = "User Store";
			// 
			// m_userAccountGroup
			// 
			this.m_userAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_userAccountGroup.Controls.Add(this.m_currentUserLabel);
			this.m_userAccountGroup.Controls.Add(this.m_changeUserButton);
			this.m_userAccountGroup.Location = new System.Drawing.Point(329, 3);
			this.m_userAccountGroup.Name = "m_userAccountGroup";
			this.m_userAccountGroup.Size = new System.Drawing.Size(248, 46);
			this.m_userAccountGroup.TabIndex = 1;
			this.m_userAccountGroup.TabStop = false;
			this.m_userAccountGroup.Text = "User Account";
			// 
			// m_currentUserLabel
			// 
			this.m_currentUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_currentUserLabel.Location = new System.Drawing.Point(6, 22);
			this.m_currentUserLabel.Name = "m_currentUserLabel";
			this.m_currentUserLabel.Size = new System.Drawing.Size(155, 18);
			this.m_currentUserLabel.TabIndex = 0;
			this.m_currentUserLabel.Text = "Current User";
			// 
			// m_changeUserButton
			// 
			this.m_changeUserButton.Location = new System.Drawing.Point(167, 17);
			this.m_changeUserButton.Name = "m_changeUserButton";
			this.m_changeUserButton.Size = new System.Drawing.Size(75, 23);
			this.m_changeUserButton.TabIndex = 1;
			this.m_changeUserButton.Text = "Change...";
			this.m_changeUserButton.Click += new EventHandler(this.OnUserChange);
			// 
			// m_userAvailCertGroup
			// 
			this.m_userAvailCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_userAvailCertGroup.Controls.Add(this.m_userAvailCertListView);
			this.m_userAvailCertGroup.Location = new System.Drawing.Point(3, 55);
			this.m_userAvailCertGroup.Name = "m_userAvailCertGroup";
			this.m_userAvailCertGroup.Size = new System.Drawing.Size(574, 232);
			this.m_userAvailCertGroup.TabIndex = 2;
			this.m_userAvailCertGroup.TabStop = false;
			this.m_userAvailCertGroup.Text = "Certificates";
			// 
			// m_userAvailCertListView
			// 
			this.m_userAvailCertListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_userAvailCertListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.m_userCertIssuedTo, this.m_userCertIssuedBy, this.m_userCertValidTo});
			this.m_userAvailCertListView.Location = new System.Drawing.Point(6, 19);
			this.m_userAvailCertListView.Name = "m_userAvailCertListView";
			this.m_userAvailCertListView.MultiSelect = false;
			this.m_userAvailCertListView.HideSelection = false;
			this.m_userAvailCertListView.FullRowSelect = true;
			this.m_userAvailCertListView.Size = new System.Drawing.Size(562, 207);
			this.m_userAvailCertListView.TabIndex = 0;
			this.m_userAvailCertListView.View = System.Windows.Forms.View.Details;
			this.m_userAvailCertListView.Click += new EventHandler(this.CertificateClickEvent);
			// 
			// m_userCertIssuedTo
			// 
			this.m_userCertIssuedTo.Text = "Issued To";
			this.m_userCertIssuedTo.Width = 204;
			// 
			// m_userCertIssuedBy
			// 
			this.m_userCertIssuedBy.Text = "Issued By";
			this.m_userCertIssuedBy.Width = 204;
			// 
			// m_userCertValidTo
			// 
			this.m_userCertValidTo.Text = "Expiration Date";
			this.m_userCertValidTo.Width = 150;
			// 
			// m_userCertStoreGroup
			// 
			this.m_userCertStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_userCertStoreGroup.Controls.Add(this.m_userCertStoreCombo);
			this.m_userCertStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.m_userCertStoreGroup.Name = "m_userCertStoreGroup";
			this.m_userCertStoreGroup.Size = new System.Drawing.Size(320, 46);
			this.m_userCertStoreGroup.TabIndex = 0;
			this.m_userCertStoreGroup.TabStop = false;
			this.m_userCertStoreGroup.Text = "Store";
			// 
			// m_userCertStoreCombo
			// 
			this.m_userCertStoreCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_userCertStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.m_userCertStoreCombo.Name = "m_userCertStoreCombo";
			this.m_userCertStoreCombo.Size = new System.Drawing.Size(308, 21);
			this.m_userCertStoreCombo.TabIndex = 0;
			this.m_userCertStoreCombo.SelectedIndexChanged += new EventHandler(this.UserStoreChange);
			// 
			// m_pfxTab
			// 
			this.m_pfxTab.Controls.Add(this.m_pfxAvailCertGroup);
			this.m_pfxTab.Controls.Add(this.m_pfxPasswordGroup);
			this.m_pfxTab.Location = new System.Drawing.Point(4, 22);
			this.m_pfxTab.Name = "m_pfxTab";
			this.m_pfxTab.Size = new System.Drawing.Size(580, 290);
			this.m_pfxTab.TabIndex = 2;
			this.m_pfxTab.Text = "PFX Store";
			// 
			// m_pfxAvailCertGroup
			// 
			this.m_pfxAvailCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pfxAvailCertGroup.Controls.Add(this.m_pfxAvailCertList);
			this.m_pfxAvailCertGroup.Location = new System.Drawing.Point(3, 83);
			this.m_pfxAvailCertGroup.Name = "m_pfxAvailCertGroup";
			this.m_pfxAvailCertGroup.Size = new System.Drawing.Size(574, 204);
			this.m_pfxAvailCertGroup.TabIndex = 1;
			this.m_pfxAvailCertGroup.TabStop = false;
			this.m_pfxAvailCertGroup.Text = "Certificates";
			// 
			// m_pfxAvailCertList
			// 
			this.m_pfxAvailCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pfxAvailCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.m_pfxCertIssuedTo, this.m_pfxCertIssuedBy, this.m_pfxCertValidTo});
			this.m_pfxAvailCertList.Location = new System.Drawing.Point(6, 19);
			this.m_pfxAvailCertList.Name = "m_pfxAvailCertList";
			this.m_pfxAvailCertList.MultiSelect = false;
			this.m_pfxAvailCertList.HideSelection = false;
			this.m_pfxAvailCertList.FullRowSelect = true;
			this.m_pfxAvailCertList.Size = new System.Drawing.Size(562, 179);
			this.m_pfxAvailCertList.TabIndex = 0;
			this.m_pfxAvailCertList.View = System.Windows.Forms.View.Details;
			this.m_pfxAvailCertList.Click += new EventHandler(this.CertificateClickEvent);
			// 
			// m_pfxCertIssuedTo
			// 
			this.m_pfxCertIssuedTo.Text = "Issued To";
			this.m_pfxCertIssuedTo.Width = 204;
			// 
			// m_pfxCertIssuedBy
			// 
			this.m_pfxCertIssuedBy.Text = "Issued By";
			this.m_pfxCertIssuedBy.Width = 204;
			// 
			// m_pfxCertValidTo
			// 
			this.m_pfxCertValidTo.Text = "Expiration Date";
			this.m_pfxCertValidTo.Width = 150;
			// 
			// m_pfxPasswordGroup
			// 
			this.m_pfxPasswordGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pfxPasswordGroup.Controls.Add(this.m_lblPfxPassword);
			this.m_pfxPasswordGroup.Controls.Add(this.m_pfxFilename);
			this.m_pfxPasswordGroup.Controls.Add(this.m_password);
			this.m_pfxPasswordGroup.Controls.Add(this.bOpenFile);
			this.m_pfxPasswordGroup.Controls.Add(this.m_lblPfxFilename);
			this.m_pfxPasswordGroup.Controls.Add(this.bOpen);
			this.m_pfxPasswordGroup.Location = new System.Drawing.Point(3, 3);
			this.m_pfxPasswordGroup.Name = "m_pfxPasswordGroup";
			this.m_pfxPasswordGroup.Size = new System.Drawing.Size(574, 74);
			this.m_pfxPasswordGroup.TabIndex = 0;
			this.m_pfxPasswordGroup.TabStop = false;
			this.m_pfxPasswordGroup.Text = "PFX File";
			// 
			// m_lblPfxPassword
			// 
			this.m_lblPfxPassword.Location = new System.Drawing.Point(6, 50);
			this.m_lblPfxPassword.Name = "m_lblPfxPassword";
			this.m_lblPfxPassword.Size = new System.Drawing.Size(120, 13);
			this.m_lblPfxPassword.TabIndex = 3;
			this.m_lblPfxPassword.Text = "Password (Optional):";
			// 
			// m_pfxFilename
			// 
			this.m_pfxFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pfxFilename.Location = new System.Drawing.Point(132, 18);
			this.m_pfxFilename.Name = "m_pfxFilename";
			this.m_pfxFilename.Size = new System.Drawing.Size(355, 20);
			this.m_pfxFilename.TabIndex = 1;
			// 
			// m_password
			// 
			this.m_password.Location = new System.Drawing.Point(132, 47);
			this.m_password.Name = "m_password";
			this.m_password.PasswordChar = '*';
			this.m_password.Size = new System.Drawing.Size(200, 20);
			this.m_password.TabIndex = 4;
			// 
			// bOpenFile
			// 
			this.bOpenFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.bOpenFile.Location = new System.Drawing.Point(493, 16);
			this.bOpenFile.Name = "bOpenFile";
			this.bOpenFile.Size = new System.Drawing.Size(75, 23);
			this.bOpenFile.TabIndex = 2;
			this.bOpenFile.Text = "Browse...";
			this.bOpenFile.Click += new EventHandler(this.BrowseFileAction);
			// 
			// m_lblPfxFilename
			// 
			this.m_lblPfxFilename.Location = new System.Drawing.Point(6, 21);
			this.m_lblPfxFilename.Name = "m_lblPfxFilename";
			this.m_lblPfxFilename.Size = new System.Drawing.Size(120, 13);
			this.m_lblPfxFilename.TabIndex = 0;
			this.m_lblPfxFilename.Text = "PFX File Location:";
			// 
			// bOpen
			// 
			this.bOpen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.bOpen.Location = new System.Drawing.Point(493, 45);
			this.bOpen.Name = "bOpen";
			this.bOpen.Size = new System.Drawing.Size(75, 23);
			this.bOpen.TabIndex = 5;
			this.bOpen.Text = "Open";
			this.bOpen.Click += new EventHandler(this.OpenFileAction);
			// 
			// m_pemTab
			// 
			this.m_pemTab.Controls.Add(this.m_pemFileGroup);
			this.m_pemTab.Controls.Add(this.m_pemKeyGroup);
			this.m_pemTab.Location = new System.Drawing.Point(4, 22);
			this.m_pemTab.Name = "m_keyTab";
			this.m_pemTab.Size = new System.Drawing.Size(580, 290);
			this.m_pemTab.TabIndex = 3;
			this.m_pemTab.Text = "PEM";
			// 
			// m_pemFileGroup
			// 
			this.m_pemFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pemFileGroup.Controls.Add(this.m_pemPasswordLabel);
			this.m_pemFileGroup.Controls.Add(this.m_pemPasswordEdit);
			this.m_pemFileGroup.Controls.Add(this.m_lblPemFilename);
			this.m_pemFileGroup.Controls.Add(this.m_openPEMKey);
			this.m_pemFileGroup.Controls.Add(this.m_pemFilenameTextBox);
			this.m_pemFileGroup.Controls.Add(this.m_browsePEMKey);
			this.m_pemFileGroup.Location = new System.Drawing.Point(3, 3);
			this.m_pemFileGroup.Name = "m_pemFileGroup";
			this.m_pemFileGroup.Size = new System.Drawing.Size(574, 74);
			this.m_pemFileGroup.TabIndex = 0;
			this.m_pemFileGroup.TabStop = false;
			this.m_pemFileGroup.Text = "PEM File";
			//
			// m_pemPasswordLabel
			//
			this.m_pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.m_pemPasswordLabel.Name = "m_pemPasswordLabel";
			this.m_pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.m_pemPasswordLabel.TabIndex = 3;
			this.m_pemPasswordLabel.Text = "Password (Optional):";
			//
			// m_pemPasswordEdit
			//
			this.m_pemPasswordEdit.Location = new System.Drawing.Point(132, 47);
			this.m_pemPasswordEdit.Name = "bPEMPassword";
			this.m_pemPasswordEdit.PasswordChar = '*';
			this.m_pemPasswordEdit.Size = new System.Drawing.Size(200, 20);
			this.m_pemPasswordEdit.TabIndex = 4;
			// 
			// m_lblPemFilename
			// 
			this.m_lblPemFilename.Location = new System.Drawing.Point(6, 21);
			this.m_lblPemFilename.Name = "m_pemFilename";
			this.m_lblPemFilename.Size = new System.Drawing.Size(120, 13);
			this.m_lblPemFilename.TabIndex = 0;
			this.m_lblPemFilename.Text = "PEM File Location:";
			// 
			// m_openPEMKey
			// 
			this.m_openPEMKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.m_openPEMKey.Location = new System.Drawing.Point(493, 45);
			this.m_openPEMKey.Name = "bPEMOpen";
			this.m_openPEMKey.Size = new System.Drawing.Size(75, 23);
			this.m_openPEMKey.TabIndex = 5;
			this.m_openPEMKey.Text = "Open";
			this.m_openPEMKey.Click += new System.EventHandler(this.OpenFileAction);
			//
			// m_pemFilenameTextBox
			//
			this.m_pemFilenameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pemFilenameTextBox.Location = new System.Drawing.Point(132, 18);
			this.m_pemFilenameTextBox.Name = "m_pemFilenameTextBox";
			this.m_pemFilenameTextBox.Size = new System.Drawing.Size(355, 20);
			this.m_pemFilenameTextBox.TabIndex = 1;
			//
			// m_browsePEMKey
			// 
			this.m_browsePEMKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.m_browsePEMKey.Location = new System.Drawing.Point(493, 16);
			this.m_browsePEMKey.Name = "bPEMBrowse";
			this.m_browsePEMKey.Size = new System.Drawing.Size(75, 23);
			this.m_browsePEMKey.TabIndex = 2;
			this.m_browsePEMKey.Text = "Browse...";
			this.m_browsePEMKey.Click += new System.EventHandler(this.BrowseFileAction);
			// 
			// m_pemKeyGroup
			// 
			this.m_pemKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pemKeyGroup.Controls.Add(this.m_pemKeyTextBox);
			this.m_pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.m_pemKeyGroup.Name = "m_pemKeyGroup";
			this.m_pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.m_pemKeyGroup.TabIndex = 1;
			this.m_pemKeyGroup.TabStop = false;
			this.m_pemKeyGroup.Text = "PEM-Encoded Key";
			// 
			// m_pemKeyTextBox
			// 
			this.m_pemKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25f);
			this.m_pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.m_pemKeyTextBox.Multiline = true;
			this.m_pemKeyTextBox.Name = "m_pemKeyTextBox";
			this.m_pemKeyTextBox.ScrollBars = ScrollBars.Both;
			this.m_pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
			this.m_pemKeyTextBox.TabIndex = 0;
			// 
			// m_pubTab
			// 
			this.m_pubTab.Controls.Add(this.m_publicKeyInfoGroup);
			this.m_pubTab.Controls.Add(this.m_publicKeyFileGroup);
			this.m_pubTab.Location = new System.Drawing.Point(4, 22);
			this.m_pubTab.Name = "m_pubTab";
			this.m_pubTab.Size = new System.Drawing.Size(580, 290);
			this.m_pubTab.TabIndex = 4;
			this.m_pubTab.Text = "Public Key / Certificate";
			// 
			// m_publicKeyInfoGroup
			// 
			this.m_publicKeyInfoGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_publicKeyInfoGroup.Controls.Add(this.m_publicKeyInfo);
			this.m_publicKeyInfoGroup.Location = new System.Drawing.Point(3, 55);
			this.m_publicKeyInfoGroup.Name = "m_publicKeyInfoGroup";
			this.m_publicKeyInfoGroup.Size = new System.Drawing.Size(574, 232);
			this.m_publicKeyInfoGroup.TabIndex = 1;
			this.m_publicKeyInfoGroup.TabStop = false;
			this.m_publicKeyInfoGroup.Text = "Public Key Data";
			// 
			// m_publicKeyInfo
			// 
			this.m_publicKeyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_publicKeyInfo.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_publicKeyInfo.Location = new System.Drawing.Point(6, 19);
			this.m_publicKeyInfo.Multiline = true;
			this.m_publicKeyInfo.Name = "m_publicKeyInfo";
			this.m_publicKeyInfo.ScrollBars = ScrollBars.Both;
			this.m_publicKeyInfo.Size = new System.Drawing.Size(562, 207);
			this.m_publicKeyInfo.TabIndex = 0;
			this.m_publicKeyInfo.ModifiedChanged += new EventHandler(PublicKeyModified);
			// 
			// m_publicKeyFileGroup
			// 
			this.m_publicKeyFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_publicKeyFileGroup.Controls.Add(this.m_publicKeyOpenButton);
			this.m_publicKeyFileGroup.Controls.Add(this.m_publicKeyFilename);
			this.m_publicKeyFileGroup.Controls.Add(this.m_publicKeyBrowseButton);
			this.m_publicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.m_publicKeyFileGroup.Name = "m_publicKeyFileGroup";
			this.m_publicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.m_publicKeyFileGroup.TabIndex = 0;
			this.m_publicKeyFileGroup.TabStop = false;
			this.m_publicKeyFileGroup.Text = "Public Key";
			// 
			// m_publicKeyOpenButton
			// 
			this.m_publicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.m_publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.m_publicKeyOpenButton.Name = "m_publicKeyOpenButton";
			this.m_publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.m_publicKeyOpenButton.TabIndex = 2;
			this.m_publicKeyOpenButton.Text = "Open";
			this.m_publicKeyOpenButton.Click += new EventHandler(this.OpenFileAction);
			// 
			// m_publicKeyFilename
			// 
			this.m_publicKeyFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_publicKeyFilename.Location = new System.Drawing.Point(6, 19);
			this.m_publicKeyFilename.Name = "m_publicKeyFilename";
			this.m_publicKeyFilename.Size = new System.Drawing.Size(400, 20);
			this.m_publicKeyFilename.TabIndex = 0;
			// 
			// m_publicKeyBrowseButton
			// 
			this.m_publicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.m_publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.m_publicKeyBrowseButton.Name = "m_publicKeyBrowseButton";
			this.m_publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.m_publicKeyBrowseButton.TabIndex = 1;
			this.m_publicKeyBrowseButton.Text = "Browse...";
			this.m_publicKeyBrowseButton.Click += new EventHandler(this.BrowseFileAction);
			// 
			// m_sshKeyTab
			// 
			this.m_sshKeyTab.Controls.Add(this.m_sshKeyFileGroup);
			this.m_sshKeyTab.Controls.Add(this.m_sshKeyInfoGroup);
			this.m_sshKeyTab.Location = new System.Drawing.Point(4, 22);
			this.m_sshKeyTab.Name = "m_sshKeyTab";
			this.m_sshKeyTab.Size = new System.Drawing.Size(580, 290);
			this.m_sshKeyTab.TabIndex = 5;
			this.m_sshKeyTab.Text = "SSH Public Key";
			// 
			// m_sshKeyInfoGroup
			// 
			this.m_sshKeyInfoGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sshKeyInfoGroup.Controls.Add(this.m_sshKeyInfo);
			this.m_sshKeyInfoGroup.Location = new System.Drawing.Point(3, 55);
			this.m_sshKeyInfoGroup.Name = "m_sshKeyInfoGroup";
			this.m_sshKeyInfoGroup.Size = new System.Drawing.Size(574, 232);
			this.m_sshKeyInfoGroup.TabIndex = 1;
			this.m_sshKeyInfoGroup.TabStop = false;
			this.m_sshKeyInfoGroup.Text = "SSH Public Key Data";
			// 
			// m_sshKeyInfo
			// 
			this.m_sshKeyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sshKeyInfo.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_sshKeyInfo.Location = new System.Drawing.Point(6, 19);
			this.m_sshKeyInfo.Multiline = true;
			this.m_sshKeyInfo.Name = "m_sshKeyInfo";
			this.m_sshKeyInfo.ScrollBars = ScrollBars.Both;
			this.m_sshKeyInfo.Size = new System.Drawing.Size(562, 207);
			this.m_sshKeyInfo.TabIndex = 0;
			this.m_sshKeyInfo.ModifiedChanged += new EventHandler(SSHKeyModified);
			// 
			// m_sshKeyFileGroup
			// 
			this.m_sshKeyFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sshKeyFileGroup.Controls.Add(this.m_sshKeyOpenButton);
			this.m_sshKeyFileGroup.Controls.Add(this.m_sshKeyFilename);
			this.m_sshKeyFileGroup.Controls.Add(this.m_sshKeyBrowseButton);
			this.m_sshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.m_sshKeyFileGroup.Name = "m_sshKeyFileGroup";
			this.m_sshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.m_sshKeyFileGroup.TabIndex = 0;
			this.m_sshKeyFileGroup.TabStop = false;
			this.m_sshKeyFileGroup.Text = "SSH Public Key";
			// 
			// m_sshKeyOpenButton
			// 
			this.m_sshKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.m_sshKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.m_sshKeyOpenButton.Name = "m_sshKeyOpenButton";
			this.m_sshKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.m_sshKeyOpenButton.TabIndex = 2;
			this.m_sshKeyOpenButton.Text = "Open";
			this.m_sshKeyOpenButton.Click += new EventHandler(this.OpenFileAction);
			// 
			// m_sshKeyFilename
			// 
			this.m_sshKeyFilename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sshKeyFilename.Location = new System.Drawing.Point(6, 19);
			this.m_sshKeyFilename.Name = "m_sshKeyFilename";
			this.m_sshKeyFilename.Size = new System.Drawing.Size(400, 20);
			this.m_sshKeyFilename.TabIndex = 0;
			// 
			// m_sshKeyBrowseButton
			// 
			this.m_sshKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.m_sshKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.m_sshKeyBrowseButton.Name = "m_sshKeyBrowseButton";
			this.m_sshKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.m_sshKeyBrowseButton.TabIndex = 1;
			this.m_sshKeyBrowseButton.Text = "Browse...";
			this.m_sshKeyBrowseButton.Click += new EventHandler(this.BrowseFileAction);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.m_cbClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_cbCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.m_tabControl);
			this.Controls.Add(this.m_cbClose);
			this.Controls.Add(this.m_cbCreateNew);
			this.Controls.Add(this.m_cbClear);
			this.Controls.Add(this.m_cbCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.m_tabControl.ResumeLayout(false);
			this.m_userTab.ResumeLayout(false);
			this.m_userAccountGroup.ResumeLayout(false);
			this.m_userAvailCertGroup.ResumeLayout(false);
			this.m_userCertStoreGroup.ResumeLayout(false);
			this.m_systemTab.ResumeLayout(false);
			this.m_sysAvailCertGroup.ResumeLayout(false);
			this.m_sysCertStoresGroup.ResumeLayout(false);
			this.m_pfxTab.ResumeLayout(false);
			this.m_pfxAvailCertGroup.ResumeLayout(false);
			this.m_pfxPasswordGroup.ResumeLayout(false);
			this.m_pfxPasswordGroup.PerformLayout();
			this.m_pemTab.ResumeLayout(false);
			this.m_pemFileGroup.ResumeLayout(false);
			this.m_pemFileGroup.PerformLayout();
			this.m_pemKeyGroup.ResumeLayout(false);
			this.m_pemKeyGroup.PerformLayout();
			this.m_pubTab.ResumeLayout(false);
			this.m_publicKeyInfoGroup.ResumeLayout(false);
			this.m_publicKeyInfoGroup.PerformLayout();
			this.m_publicKeyFileGroup.ResumeLayout(false);
			this.m_publicKeyFileGroup.PerformLayout();
			this.m_sshKeyTab.ResumeLayout(false);
			this.m_sshKeyInfoGroup.ResumeLayout(false);
			this.m_sshKeyInfoGroup.PerformLayout();
			this.m_sshKeyFileGroup.ResumeLayout(false);
			this.m_sshKeyFileGroup.PerformLayout();
			this.ResumeLayout(false);
		}

		//
		// ClearSelection
		//
		private void ClearSelection(Object sender, System.EventArgs e) {
			// Selection is dropped on all three list tabs so that no stale highlight hints at a
			// certificate that is no longer current.
			m_sysAvailCertListView.SelectedItems.Clear();
			m_userAvailCertListView.SelectedItems.Clear();
			m_pfxAvailCertList.SelectedItems.Clear();

			m_certificate = null;
			m_cbClear.Enabled = false;
		}

		//
		// OnSelectionChange
		//
		private void OnSelectionChange(Object sender, System.EventArgs e) {
			//
			// only allow OK once an item is selected, initialize to no selection
			//
			m_cbClose.Enabled = false;

			//
			// show/hide controls based on what tab we are now seeing
			//
			this.m_cbCreateNew.Visible = false;

			// The system tab reloads its store names on every visit. DisplayStoreCerts selects the
			// first store, which fires SystemStoreChange, refreshes the list and auto-selects its
			// first certificate, so OK is enabled again if that store has any certificate.
			if (m_tabControl.SelectedTab == m_systemTab) {
				this.m_cbCreateNew.Visible = true;
				DisplayStoreCerts(STORE_TYPE_MACHINE, m_sysCertStoresCombo);
			} else if (m_tabControl.SelectedTab == m_userTab) {
				InitUserStore();
			}
		}

		// ICertificateSink members

		void ICertificateSink.OnCertRead(byte[] certDesc, string issuedTo, string issuedBy, string validFrom, int validDays, int providers) {
		}

		/// <summary>
		/// In private key mode, certificates without a private key are skipped. The store type,
		/// store and password are read from m_util at callback time, so KeyStoreChange must run
		/// before ListCertificates.
		/// </summary>
		void ICertificateSink.OnCertFound(byte[] certDesc, string issuedTo, string issuedBy, string validTo, bool hasPrivateKey) {
			if (!privateKeyMode || hasPrivateKey) {
				m_availCerts.Add(new CertificateInfo(m_util.GetStoreType(), m_util.GetStore(), m_util.GetStorePassword(), issuedTo));
			}
		}

		void ICertificateSink.OnPrivateKeyRead(string algorithm, System.Int32 bits, string publicKeyData, System.Int32 providers) {
		}

		void ICertificateSink.OnError(int code, string description) {
		}

		/// <summary>
		/// Collected here only while DisplayStoreCerts is listing; that method empties the list
		/// before and after.
		/// </summary>
		void ICertificateSink.OnStoreFound(System.String storeName) {
			m_storeList.Add(storeName);
		}

		//
		// get the current selection
		//
		protected CertificateInfo GetCurrentCertificate() {
			return m_certificate;
		}

		//
		// shows the given certificate on its page and selects it
		//
		protected void ShowCertificate(CertificateInfo c) {
			// Works in two passes: first the tab is chosen, then the state is refreshed and the
			// certificate is located. Type values without a case keep the current tab and select
			// nothing, and null shows the system tab.
			try {
				//
				// check which tab we should show
				//
				if (c != null) {
					switch (c.Type) {
					case STORE_TYPE_USER:
						m_tabControl.SelectedTab = m_userTab;
						break;
					case STORE_TYPE_MACHINE:
						m_tabControl.SelectedTab = m_systemTab;
						break;
					case STORE_TYPE_PFX_FILE:
						m_tabControl.SelectedTab = this.m_pfxTab;
						break;
					case STORE_TYPE_PEM_KEY_FILE:
						m_tabControl.SelectedTab = this.m_pemTab;
						break;
					case STORE_TYPE_PUBLIC_KEY_FILE:
					case STORE_TYPE_PUBLIC_KEY_BLOB:
						m_tabControl.SelectedTab = m_pubTab;
						break;
					case STORE_TYPE_SSH_PUBLIC_KEY:
						m_tabControl.SelectedTab = m_sshKeyTab;
						break;
					}
				} else {
					m_tabControl.SelectedTab = m_systemTab;
				}

				//
				// update the tab state
				//
				OnSelectionChange(null, null);

				//
				// select the cert in the list
				//
				if (c != null) {
					
					switch (c.Type) {
						case STORE_TYPE_USER:
							// Setting SelectedItem fires the store change handler, which reloads
							// the list for that store before SetCertificateInList searches it by
							// CN.
							m_userCertStoreCombo.SelectedItem = EncodingHelper.GetString(c.Store);
							SetCertificateInList(m_userAvailCertListView, c);
							break;
						case STORE_TYPE_MACHINE:
							m_sysCertStoresCombo.SelectedItem = EncodingHelper.GetString(c.Store);
							SetCertificateInList(m_sysAvailCertListView, c);
							break;
						case STORE_TYPE_PFX_FILE:
							// PFX files have no combo box to trigger a reload, so the store is set
							// and the list refreshed directly before the match.
							m_pfxFilename.Text = EncodingHelper.GetString(c.Store);
							m_password.Text = c.StorePassword;
							KeyStoreChange(STORE_TYPE_PFX_FILE, m_pfxFilename.Text, m_password.Text);
							RefreshCertList(m_pfxAvailCertList);

							SetCertificateInList(m_pfxAvailCertList, c);
							break;
						case STORE_TYPE_PEM_KEY_FILE:
							DisplayPemKey(c);
							break;
						case STORE_TYPE_PUBLIC_KEY_FILE:
						case STORE_TYPE_PUBLIC_KEY_BLOB:
							DisplayCert(c);
							break;
						case STORE_TYPE_SSH_PUBLIC_KEY:
							DisplaySSHKey(c);
							break;
					}
				}
			} catch (Exception ex) {
				// Any failure is only reported, and whatever tab and selection were reached before
				// it stay in place.
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}


		private void InitUserStore()
		{
			String domain = System.Environment.UserDomainName;
			String username = System.Environment.UserName;

			if (domain.Length > 0)
				m_currentUserLabel.Text = (domain + "\\" + username);
			else
				m_currentUserLabel.Text = username;
			//
			// after changing the user, update the view
			//
			DisplayStoreCerts(STORE_TYPE_USER, m_userCertStoreCombo);
		}


		//
		// displays all available certificate stores of the given type
		//
		private void DisplayStoreCerts(int storeType, ComboBox cCombo) {

			// Clearing first keeps names from an earlier call out of the combo box.
			m_storeList.Clear();
			cCombo.Items.Clear();

			// The store type must be set before listing so the manager enumerates the right kind
			// of store.
			m_util.SetStoreType(storeType);
			
			// Only user and machine types list anything; for any other type the combo box stays
			// empty.
			switch (storeType) {
				case STORE_TYPE_USER:
					m_util.ListCertificateStores();
					break;
				case STORE_TYPE_MACHINE:
					m_util.GetCertificateStores();
					break;
			}

			IEnumerator en = m_storeList.GetEnumerator();

			while(en.MoveNext()) {
				string s = (string)en.Current;
				cCombo.Items.Add(s);
			}
			
			// Selecting index 0 fires the combo's SelectedIndexChanged handler, which loads the
			// certificates of the first store; with no stores, no handler runs.
			if (cCombo.Items.Count > 0) {
				cCombo.SelectedIndex = 0;
			}
			
			m_storeList.Clear();
		}

		/// <summary>
		/// Sets type, password and name in that order for the next ListCertificates call; the name
		/// is converted to bytes through EncodingHelper.
		/// </summary>
		private void KeyStoreChange(int storeType, String storeName, String password)
		{
			m_util.SetStoreType(storeType);
			m_util.SetPassword(password);
			m_util.SetCertificateStoreName(EncodingHelper.GetBytes(storeName));
		}
		
		//
		// SystemStoreChange
		//
		private void SystemStoreChange(Object sender, System.EventArgs e) {
			KeyStoreChange(STORE_TYPE_MACHINE, (String)((ComboBox)sender).SelectedItem, "");
			RefreshCertList(m_sysAvailCertListView);
		}
		
		//
		// UserStoreChange
		//
		private void UserStoreChange(Object sender, System.EventArgs e) {
			KeyStoreChange(STORE_TYPE_USER, (String)((ComboBox)sender).SelectedItem, "");
			RefreshCertList(m_userAvailCertListView);
		}
		
		//
		// RefreshCertList
		//
		private void RefreshCertList(ListView lista) {
			// Focus is taken here so that the selection made later is shown highlighted in this
			// list.
			lista.Items.Clear();
			lista.Focus();

			m_availCerts.Clear();
			// m_availCerts is read right after this call, so the list relies on certificates
			// arriving through OnCertFound during it.
			m_util.ListCertificates();
			
			IEnumerator en = m_availCerts.GetEnumerator();

			while(en.MoveNext()) {
				CertificateInfo certificate = (CertificateInfo)en.Current;

				ListViewItem c = new ListViewItem();

				c.Text = certificate.Cn;
				c.SubItems.Add(certificate.Issuer);
				c.SubItems.Add(FormatDate(certificate.ValidTo));
				// The Tag carries the CertificateInfo that the click handler and
				// SetCertificateInList read back.
				c.Tag = certificate;
				lista.Items.Add(c);
			}
			
			m_availCerts.Clear();
			
			// The first certificate is selected automatically, which makes it current and enables
			// OK and Clear.
			if (lista.Items.Count > 0) {
				SetCertificateInList(lista, (CertificateInfo)lista.Items[0].Tag);
			}
		}
		
		//
		// CertificateClickEvent
		//
		private void CertificateClickEvent(Object sender, System.EventArgs e) {
			//
			// obtain context
			//
			ListView ctx = sender as ListView;

			// A click on empty space leaves no selected item and is ignored, keeping the previous
			// choice.
			if ((ctx != null) && (ctx.SelectedItems.Count > 0)) {
				this.m_certificate = (CertificateInfo)ctx.SelectedItems[0].Tag;
				// The manager is given the chosen certificate as its current handle.
				m_util.SetHandle(this.m_certificate);
				this.m_cbClear.Enabled = this.m_cbClose.Enabled = true;
			}
		}

		//
		// SetCertificateInList
		//
		private void SetCertificateInList(ListView listView, CertificateInfo cert) {
			// Matching is by CN through CompareCnStrings, not by object identity. The loop does
			// not stop at a match, so with two entries of the same CN the later one ends as
			// m_certificate. With no match, the list shows no selection but m_certificate and the
			// buttons keep their previous state.
			listView.SelectedItems.Clear();
			listView.Focus();
			
			foreach(ListViewItem entry in listView.Items) {
				CertificateInfo trial = (CertificateInfo)entry.Tag;
			
				if (EncodingHelper.CompareCnStrings(cert.Cn, trial.Cn)) {
					entry.Selected = true;
					entry.Focused = true;
					this.m_certificate = trial;
					this.m_cbClear.Enabled = this.m_cbClose.Enabled = true;
				}
			}
		}
		
		//
		// BrowseFileAction
		//
		private void BrowseFileAction(Object sender, System.EventArgs e) {
			// Dispatch is by sender; the last branch handles the PEM browse button, the one
			// remaining button wired here.
			if (sender == this.bOpenFile) {
				GetFileName(m_pfxFilename, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			} else if (sender == this.m_publicKeyBrowseButton) {
				GetFileName(m_publicKeyFilename, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			} else if (sender == m_sshKeyBrowseButton) {
				GetFileName(m_sshKeyFilename, "SSH Public Key Files (*)|*");
			} else {
				// In private key mode the PEM filter offers only private key files; otherwise
				// public key files come first, with private key files as a second filter choice.
				if (privateKeyMode) {
					GetFileName(m_pemFilenameTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
				} else {
					GetFileName(m_pemFilenameTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
				}
			}
		}
		
		//
		// GetFileName
		//
		private void GetFileName(TextBox tbx, String filter) {
			// An "All Files" choice is always appended, so "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"
			// becomes a filter with two entries.
			this.m_dlgOpenFile.Filter = (filter + "|All Files (*.*)|*.*");
			
			// Cancelling leaves the text box unchanged.
			if (this.m_dlgOpenFile.ShowDialog() == DialogResult.OK) {
				tbx.Text = this.m_dlgOpenFile.FileName;
			}
		}

		//
		// DisplayPemKey
		//
		private void DisplayPemKey(CertificateInfo certificate) {

			m_pemFilenameTextBox.Text = EncodingHelper.GetString(certificate.Store);
			m_pemPasswordEdit.Text = certificate.StorePassword;

			m_pemKeyTextBox.Text = certificate.PublicKeyData;

			// When Encoded has text, it is shown on its own line below the key data.
			string sFormattedHash = EncodingHelper.GetString(certificate.Encoded);

			if (sFormattedHash.Length > 0) {
				m_pemKeyTextBox.Text += "\r\n" + sFormattedHash;
			}

			this.m_certificate = certificate;
			this.m_cbClear.Enabled = this.m_cbClose.Enabled = true;
		}

		//
		// On the public key text changed
		//
		private void PublicKeyModified(Object sender, EventArgs e) {
			// ModifiedChanged also fires when the code sets Modified to false, for example in
			// DisplayCert. This check ignores those events, so only user edits are parsed.
			if (m_publicKeyInfo.Modified) {
				try {
					String data = this.m_publicKeyInfo.Text;

					// Clearing the text clears the selection and disables OK and Clear.
					if (data.Length == 0) {
						DisplayCert(null);
					} else {
						DisplayCert(new CertificateInfo(EncodingHelper.GetBytes(data)));
					}
				} catch (Exception ex) {
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					// Resetting Modified lets the next user edit raise ModifiedChanged again.
					m_publicKeyInfo.Modified = false;
				}
			}
		}

		//
		// DisplayCert
		//
		private void DisplayCert(CertificateInfo certificate) {
			if (certificate != null) {
				// File certificates show their file name and encoded data. Every other type is
				// treated as pasted text, shown from Store, and the file name is cleared.
				if (certificate.Type == STORE_TYPE_PUBLIC_KEY_FILE) {
					// file format
					this.m_publicKeyFilename.Text = EncodingHelper.GetString(certificate.Store);
					this.m_publicKeyInfo.Text = EncodingHelper.GetString(certificate.Encoded);
				} else {
					// blob format
					this.m_publicKeyFilename.Text = "";
					this.m_publicKeyInfo.Text = EncodingHelper.GetString(certificate.Store);
				}

				this.m_cbClear.Enabled = this.m_cbClose.Enabled = true;
			} else {
				this.m_cbClear.Enabled = this.m_cbClose.Enabled = false;
			}

			// Setting Text from code can mark the box modified, so the flag is reset here to keep
			// PublicKeyModified from parsing its own output.
			this.m_publicKeyInfo.Modified = false;
			this.m_certificate = certificate;
		}

		//
		// on the SSH key text changed
		//
		private void SSHKeyModified(Object sender, EventArgs e) {
			if (m_sshKeyInfo.Modified) {
				try {
					String data = this.m_sshKeyInfo.Text;

					if (data.Length == 0) {
						DisplaySSHKey(null);
					} else {
						// Pasted SSH text becomes the store itself, with an empty password.
						DisplaySSHKey(new CertificateInfo(STORE_TYPE_SSH_PUBLIC_KEY, EncodingHelper.GetBytes(data), "", "*"));
					}
				} catch (Exception ex) {
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					m_sshKeyInfo.Modified = false;
				}
			}
		}

		//
		// DisplaySSHKey
		//
		private void DisplaySSHKey(CertificateInfo certificate) {
			if (certificate != null) {
				this.m_sshKeyInfo.Text = EncodingHelper.GetString(certificate.Encoded);

				this.m_cbClear.Enabled = this.m_cbClose.Enabled = true;
			} else {
				this.m_cbClear.Enabled = this.m_cbClose.Enabled = false;
			}

			this.m_sshKeyInfo.Modified = false;
			this.m_certificate = certificate;
		}

		//
		// OpenFileAction
		//
		private void OpenFileAction(Object sender, System.EventArgs e) {
			try {
				// Only the PFX button loads a list. The other buttons build a CertificateInfo
				// straight from the file name, and any error thrown while building it is shown in
				// the message box below.
				if (sender == bOpen) {
					KeyStoreChange(STORE_TYPE_PFX_FILE, m_pfxFilename.Text, m_password.Text);
					RefreshCertList(m_pfxAvailCertList);
				} else if (sender == m_openPEMKey) {
					DisplayPemKey(new CertificateInfo(STORE_TYPE_PEM_KEY_FILE, m_pemFilenameTextBox.Text, m_pemPasswordEdit.Text, "*"));
				} else if (sender == this.m_publicKeyOpenButton) {
					DisplayCert(new CertificateInfo(m_publicKeyFilename.Text));
				} else if (sender == m_sshKeyOpenButton) {
					DisplaySSHKey(new CertificateInfo(STORE_TYPE_SSH_PUBLIC_KEY, m_sshKeyFilename.Text, "", "*"));
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		//
		// OnUserChange
		//
		private void OnUserChange(object sender, System.EventArgs e) {
			try {
				UserPickerDialog form = new UserPickerDialog();

				// Only a confirmed dialog changes the account, and the user tab is then reloaded.
				if (form.ShowDialog(this) == DialogResult.OK) {
					m_config.SetUser(form.UserName, form.Password);
					this.InitUserStore();
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		private void CreateCertAction(object sender, System.EventArgs e) {
			//
			// create the cert and add it to the store
			//
			if (System.Environment.OSVersion.Version.Major <= 5) {
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
				return;
			}

			try {
			// A separate manager is used, so m_util keeps its store and handle settings.
			CertificateManager cr = new CertificateManager(null, new object());
			cr.SetFlags("UsePlatformSecurityAPI=false");

			cr.SetHandle(new CertificateInfo());
			cr.GetCertificate().SetExtendedKeyUsage("1.3.6.1.5.5.7.3.1");
			cr.SetStoreType(STORE_TYPE_MACHINE);
			// The target store is the machine store type, and the store name comes from the
			// system combo.
			cr.SetCertificateStoreName(EncodingHelper.EncodeStoreName((string)m_sysCertStoresCombo.SelectedItem));
			// 365 * 5 = 1825 days, ignoring leap days.
			cr.SetValidDays(365 * 5); // 5 years
			cr.SetSignatureAlgorithm("sha256");

			byte[] serial = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(serial);
			}
			// Four random bytes form an Int32 whose sign bit is masked off, so the value is never
			// negative: for example -5 & Int32.MaxValue = 2147483643.
			cr.GenerateRandomSelfSignedCertificateForSubjectEx("CN=MelmeTroServer", BitConverter.ToInt32(serial, 0) & Int32.MaxValue);

			cr.SetFlags("UsePlatformSecurityAPI=true");

			// The system list is reloaded so that the new certificate can be found and selected by
			// its CN.
			RefreshCertList(m_sysAvailCertListView);

			if (m_sysAvailCertListView.Items.Count > 0) {
				SetCertificateInList(m_sysAvailCertListView, cr.GetCertificate());
			}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		private static System.IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
		private static String FormatDate(String vtDate) {
			// The input must match "dd-MMM-yyyy HH:mm:ss" with invariant month names, otherwise
			// ParseExact throws. The result is a short date in the current culture.
			String result = System.DateTime.ParseExact(vtDate, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
			return result;
		}

		private Button m_cbCancel;
		private Button m_cbClose;
		private Button m_cbClear;
		private Button m_cbCreateNew;

		/// <summary>
		/// The current selection, returned by GetCurrentCertificate, and the value the OK and Clear
		/// buttons follow.
		/// </summary>
		private CertificateInfo m_certificate = null;
		private CertificateManager m_util = null;
		private UserAccountManager m_config = null;
		/// <summary>
		/// Scratch buffers filled by the sink callbacks and emptied after each listing.
		/// </summary>
		private ArrayList m_availCerts = new ArrayList();
		private ArrayList m_storeList  = new ArrayList();
		private OpenFileDialog m_dlgOpenFile;
		/// <summary>
		/// Set once in the constructor; it filters certificates in OnCertFound and chooses the PEM
		/// file filter.
		/// </summary>
		private bool privateKeyMode = false;

		private TabControl m_tabControl;
		private TabPage m_systemTab;
		private GroupBox m_sysAvailCertGroup;
		private ListView m_sysAvailCertListView;
		private ColumnHeader m_sysCertIssuedTo;
		private ColumnHeader m_sysCertIssuedBy;
		private ColumnHeader m_sysCertValidTo;
		private GroupBox m_sysCertStoresGroup;
		private ComboBox m_sysCertStoresCombo;

		private TabPage m_userTab;
		private GroupBox m_userAccountGroup;
		private Label m_currentUserLabel;
		private Button m_changeUserButton;
		private GroupBox m_userCertStoreGroup;
		private GroupBox m_userAvailCertGroup;
		private ComboBox m_userCertStoreCombo;
		private ListView m_userAvailCertListView;
		private ColumnHeader m_userCertIssuedTo;
		private ColumnHeader m_userCertIssuedBy;
		private ColumnHeader m_userCertValidTo;

		private TabPage m_pfxTab;
		private GroupBox m_pfxAvailCertGroup;
		private ListView m_pfxAvailCertList;
		private ColumnHeader m_pfxCertIssuedTo;
		private ColumnHeader m_pfxCertIssuedBy;
		private ColumnHeader m_pfxCertValidTo;
		private GroupBox m_pfxPasswordGroup;
		private Label m_lblPfxPassword;
		private TextBox m_pfxFilename;
		private TextBox m_password;
		private Button bOpen;
		private Button bOpenFile;
		private Label m_lblPfxFilename;
		private TabPage m_pemTab;
		private GroupBox m_pemFileGroup;
		private TextBox m_pemPasswordEdit;
		private Label m_pemPasswordLabel;
		private Button m_openPEMKey;
		private TextBox m_pemFilenameTextBox;
		private Button m_browsePEMKey;
		private Label m_lblPemFilename;
		private GroupBox m_pemKeyGroup;
		private TextBox m_pemKeyTextBox;
		private TabPage m_pubTab;
		private GroupBox m_publicKeyInfoGroup;
		private TextBox m_publicKeyInfo;
		private GroupBox m_publicKeyFileGroup;
		private Button m_publicKeyOpenButton;
		private TextBox m_publicKeyFilename;
		private Button m_publicKeyBrowseButton;
		private TabPage m_sshKeyTab;
		private GroupBox m_sshKeyInfoGroup;
		private TextBox m_sshKeyInfo;
		private GroupBox m_sshKeyFileGroup;
		private Button m_sshKeyOpenButton;
		private TextBox m_sshKeyFilename;
		private Button m_sshKeyBrowseButton;
	}
}
