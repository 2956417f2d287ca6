/*
 * Runs a modal dialog where the user picks a certificate or key from system or user stores, a PFX
 * file, a PEM file, pasted public-key data or SSH public-key data. A CertificateProvider is built
 * with the form as its handler. The handler methods E and hL are the only writers of the scratch
 * lists certificates and storeNames, which LoadCertificates and LoadStoreNames fill through
 * provider calls and then read. On the system and user tabs, a tab change reloads the store names.
 * Selecting the first store raises the combo handler, which opens that store, fills the list view
 * and selects its first entry. Every path that picks something sets selectedCertificate and
 * enables OK and Clear; callers read the result through GetSelectedCertificate.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;

namespace Records
{
	/// <summary>
	/// Dialog for selecting a certificate, public key or private key.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateHandler
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button createCertificateButton;
		private System.Windows.Forms.TabControl storeTabControl;
		private System.Windows.Forms.TabPage systemStoreTab;
		private System.Windows.Forms.TabPage userStoreTab;
		private System.Windows.Forms.TabPage pfxStoreTab;
		private System.Windows.Forms.TabPage pemTab;
		private System.Windows.Forms.TabPage publicKeyTab;
		private System.Windows.Forms.TabPage sshPublicKeyTab;
		private System.Windows.Forms.GroupBox systemStoreGroupBox;
		private System.Windows.Forms.GroupBox systemCertificatesGroupBox;
		private System.Windows.Forms.ComboBox systemStoreComboBox;
		private System.Windows.Forms.ListView systemCertificateListView;
		private System.Windows.Forms.ColumnHeader systemIssuedToColumn;
		private System.Windows.Forms.ColumnHeader systemIssuedByColumn;
		private System.Windows.Forms.ColumnHeader systemExpirationColumn;
		private System.Windows.Forms.GroupBox userCertificatesGroupBox;
		private System.Windows.Forms.ListView userCertificateListView;
		private System.Windows.Forms.ColumnHeader userIssuedToColumn;
		private System.Windows.Forms.ColumnHeader userIssuedByColumn;
		private System.Windows.Forms.ColumnHeader userExpirationColumn;
		private System.Windows.Forms.GroupBox userStoreGroupBox;
		private System.Windows.Forms.ComboBox userStoreComboBox;
		private System.Windows.Forms.GroupBox userAccountGroupBox;
		private System.Windows.Forms.GroupBox pfxCertificatesGroupBox;
		private System.Windows.Forms.ListView pfxCertificateListView;
		private System.Windows.Forms.ColumnHeader pfxIssuedToColumn;
		private System.Windows.Forms.ColumnHeader pfxIssuedByColumn;
		private System.Windows.Forms.ColumnHeader pfxExpirationColumn;
		private System.Windows.Forms.GroupBox pfxFileGroupBox;
		private System.Windows.Forms.Button pfxBrowseButton;
		private System.Windows.Forms.GroupBox pemKeyGroupBox;
		private System.Windows.Forms.TextBox pemKeyTextBox;
		private System.Windows.Forms.TextBox pfxFileTextBox;
		private System.Windows.Forms.Button pfxOpenButton;
		private System.Windows.Forms.GroupBox publicKeyDataGroupBox;
		private System.Windows.Forms.TextBox publicKeyDataTextBox;
		private System.Windows.Forms.GroupBox publicKeyGroupBox;
		private System.Windows.Forms.Button publicKeyOpenButton;
		private System.Windows.Forms.Button publicKeyBrowseButton;
		private System.Windows.Forms.TextBox publicKeyFileTextBox;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label currentUserLabel;
		private System.Windows.Forms.Button changeUserButton;
		private System.Windows.Forms.Label pfxPasswordLabel;
		private System.Windows.Forms.TextBox pfxPasswordTextBox;
		private System.Windows.Forms.Label pfxFileLabel;
		private System.Windows.Forms.GroupBox pemFileGroupBox;
		private System.Windows.Forms.Label pemPasswordLabel;
		private System.Windows.Forms.TextBox pemPasswordTextBox;
		private System.Windows.Forms.Label pemFileLabel;
		private System.Windows.Forms.Button pemOpenButton;
		private System.Windows.Forms.TextBox pemFileTextBox;
		private System.Windows.Forms.Button pemBrowseButton;
		private System.Windows.Forms.GroupBox sshKeyDataGroupBox;
		private System.Windows.Forms.TextBox sshKeyDataTextBox;
		private System.Windows.Forms.GroupBox sshKeyGroupBox;
		private System.Windows.Forms.Button sshOpenButton;
		private System.Windows.Forms.Button sshBrowseButton;
		private System.Windows.Forms.TextBox sshKeyFileTextBox;

		/// <summary>
		/// Expects the exact pattern "dd-MMM-yyyy HH:mm:ss" with an English month abbreviation. Any
		/// other shape makes ParseExact throw FormatException, and LoadCertificates does not catch
		/// it. The result is rendered as a short date in the current UI culture.
		/// </summary>
		private static string FormatExpirationDate(string date)
		{
			return(System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", DateFormatProvider).ToShortDateString());
		}

		/// <summary>
		/// Mode 1 keeps privateKeyMode false, so every tab stays and the user tab opens first.
		/// </summary>
		public CertificateSelectorForm() : this(1)
		{
		}

		/// <summary>
		/// The single result of the dialog. List clicks, SelectCertificate and the Show* methods
		/// set it; ClearButton_Click and the Show* methods with null input reset it to null.
		/// </summary>
		private CertificateItem selectedCertificate = null;
		private CertificateProvider certificateProvider = null;
		private UserAccountManager userAccountManager = null;
		/// <summary>
		/// Scratch list: cleared before and after each LoadCertificates run, so between loads it is
		/// empty and the loaded items survive only in ListViewItem.Tag.
		/// </summary>
		private System.Collections.ArrayList certificates = new System.Collections.ArrayList();
		/// <summary>
		/// Scratch list for LoadStoreNames, emptied at its start and end.
		/// </summary>
		private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
		/// <summary>
		/// When true, E drops entries without a private key and the PEM browse filter offers only
		/// private-key files.
		/// </summary>
		private bool privateKeyMode = false;

		/// <summary>
		/// Initializes the form.  Any mode other than 1 selects a private key instead of a public key or
		/// certificate; mode 3 limits the choice to the system store.
		/// </summary>
		public CertificateSelectorForm(int mode)
		{
			privateKeyMode = (mode != 1);
			InitializeComponent();
			// Passes the form twice; as ICertificateHandler it receives the E and hL calls that
			// feed the two scratch lists.
			this.certificateProvider = new CertificateProvider(this, this);
			userAccountManager = new UserAccountManager();
			if (privateKeyMode)
			{
				Name = "PrivateKeySelectorForm";
				Text = "Select a Private Key";
				// Public-key and SSH tabs make no sense when a private key is required.
				this.storeTabControl.TabPages.Remove(this.publicKeyTab);
				this.storeTabControl.TabPages.Remove(this.sshPublicKeyTab);

				// Mode 3 leaves only the system store tab.
				if (mode == 3)
				{
					storeTabControl.TabPages.Remove(this.pemTab);
					storeTabControl.TabPages.Remove(this.pfxStoreTab);
					storeTabControl.TabPages.Remove(this.userStoreTab);
				}

				storeTabControl.SelectedTab = systemStoreTab;
			}
			else
			{
				storeTabControl.SelectedTab = this.userStoreTab;
			}
			
			// In private-key mode the system tab is already index 0, so setting SelectedTab raises
			// no change event. This direct call makes sure the store names are loaded anyway. The
			// handler ignores its null arguments.
			this.StoreTabControl_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Builds the control tree. OK and Clear start disabled until something is selected. The
		/// three certificate list views share CertificateListView_Click, and every Browse and Open
		/// button shares one handler that branches on sender.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.clearButton = new System.Windows.Forms.Button();
			this.createCertificateButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.storeTabControl = new System.Windows.Forms.TabControl();
			this.userStoreTab = new System.Windows.Forms.TabPage();
			this.userAccountGroupBox = new System.Windows.Forms.GroupBox();
			this.currentUserLabel = new System.Windows.Forms.Label();
			this.changeUserButton = new System.Windows.Forms.Button();
			this.userCertificatesGroupBox = new System.Windows.Forms.GroupBox();
			this.userCertificateListView = new System.Windows.Forms.ListView();
			this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.userStoreGroupBox = new System.Windows.Forms.GroupBox();
			this.userStoreComboBox = new System.Windows.Forms.ComboBox();
			this.systemStoreTab = new System.Windows.Forms.TabPage();
			this.systemCertificatesGroupBox = new System.Windows.Forms.GroupBox();
			this.systemCertificateListView = new System.Windows.Forms.ListView();
			this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.systemStoreGroupBox = new System.Windows.Forms.GroupBox();
			this.systemStoreComboBox = new System.Windows.Forms.ComboBox();
			this.pfxStoreTab = new System.Windows.Forms.TabPage();
			this.pfxCertificatesGroupBox = new System.Windows.Forms.GroupBox();
			this.pfxCertificateListView = new System.Windows.Forms.ListView();
			this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxFileGroupBox = new System.Windows.Forms.GroupBox();
			this.pfxPasswordLabel = new System.Windows.Forms.Label();
			this.pfxFileTextBox = new System.Windows.Forms.TextBox();
			this.pfxPasswordTextBox = new System.Windows.Forms.TextBox();
			this.pfxBrowseButton = new System.Windows.Forms.Button();
			this.pfxFileLabel = new System.Windows.Forms.Label();
			this.pfxOpenButton = new System.Windows.Forms.Button();
			this.pemTab = new System.Windows.Forms.TabPage();
			this.pemFileGroupBox = new System.Windows.Forms.GroupBox();
			this.pemPasswordLabel = new System.Windows.Forms.Label();
			this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
			this.pemFileLabel = new System.Windows.Forms.Label();
			this.pemOpenButton = new System.Windows.Forms.Button();
			this.pemFileTextBox = new System.Windows.Forms.TextBox();
			this.pemBrowseButton = new System.Windows.Forms.Button();
			this.pemKeyGroupBox = new System.Windows.Forms.GroupBox();
			this.pemKeyTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyTab = new System.Windows.Forms.TabPage();
			this.publicKeyDataGroupBox = new System.Windows.Forms.GroupBox();
			this.publicKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyGroupBox = new System.Windows.Forms.GroupBox();
			this.publicKeyOpenButton = new System.Windows.Forms.Button();
			this.publicKeyFileTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyBrowseButton = new System.Windows.Forms.Button();
			this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
			this.sshKeyDataGroupBox = new System.Windows.Forms.GroupBox();
			this.sshKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.sshKeyGroupBox = new System.Windows.Forms.GroupBox();
			this.sshOpenButton = new System.Windows.Forms.Button();
			this.sshKeyFileTextBox = new System.Windows.Forms.TextBox();
			this.sshBrowseButton = new System.Windows.Forms.Button();
			this.storeTabControl.SuspendLayout();
			this.userStoreTab.SuspendLayout();
			this.userAccountGroupBox.SuspendLayout();
			this.userCertificatesGroupBox.SuspendLayout();
			this.userStoreGroupBox.SuspendLayout();
			this.systemStoreTab.SuspendLayout();
			this.systemCertificatesGroupBox.SuspendLayout();
			this.systemStoreGroupBox.SuspendLayout();
			this.pfxStoreTab.SuspendLayout();
			this.pfxCertificatesGroupBox.SuspendLayout();
			this.pfxFileGroupBox.SuspendLayout();
			this.pemTab.SuspendLayout();
			this.pemFileGroupBox.SuspendLayout();
			this.pemKeyGroupBox.SuspendLayout();
			this.publicKeyTab.SuspendLayout();
			this.publicKeyDataGroupBox.SuspendLayout();
			this.publicKeyGroupBox.SuspendLayout();
			this.sshPublicKeyTab.SuspendLayout();
			this.sshKeyDataGroupBox.SuspendLayout();
			this.SuspendLayout();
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
			// clearButton
			// 
			this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.clearButton.Location = new System.Drawing.Point(12, 334);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new System.Drawing.Size(75, 23);
			this.clearButton.TabIndex = 6;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += new System.EventHandler(this.ClearButton_Click);
			this.clearButton.Enabled = false;
			// 
			// createCertificateButton
			// 
			this.createCertificateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
			this.createCertificateButton.Name = "createCertificateButton";
			this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
			this.createCertificateButton.TabIndex = 6;
			this.createCertificateButton.Text = "Create New Certificate";
			this.createCertificateButton.Click += new System.EventHandler(this.CreateCertificateButton_Click);
			// 
			// storeTabControl
			// 
			this.storeTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.storeTabControl.Controls.Add(this.systemStoreTab);
			this.storeTabControl.Controls.Add(this.userStoreTab);
			this.storeTabControl.Controls.Add(this.pfxStoreTab);
			this.storeTabControl.Controls.Add(this.pemTab);
			this.storeTabControl.Controls.Add(this.publicKeyTab);
			this.storeTabControl.Controls.Add(this.sshPublicKeyTab);
			this.storeTabControl.Location = new System.Drawing.Point(12, 12);
			this.storeTabControl.Name = "storeTabControl";
			this.storeTabControl.SelectedIndex = 0;
			this.storeTabControl.Size = new System.Drawing.Size(588, 316);
			this.storeTabControl.TabIndex = 7;
			this.storeTabControl.SelectedIndexChanged += new System.EventHandler(this.StoreTabControl_SelectedIndexChanged);
			// 
			// userStoreTab
			// 
			this.userStoreTab.Controls.Add(this.userAccountGroupBox);
			this.userStoreTab.Controls.Add(this.userCertificatesGroupBox);
			this.userStoreTab.Controls.Add(this.userStoreGroupBox);
			this.userStoreTab.Location = new System.Drawing.Point(4, 22);
			this.userStoreTab.Name = "userStoreTab";
			this.userStoreTab.Size = new System.Drawing.Size(580, 290);
			this.userStoreTab.TabIndex = 1;
			this.userStoreTab.Text = "User Store";
			// 
			// userAccountGroupBox
			// 
			this.userAccountGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.userAccountGroupBox.Controls.Add(this.currentUserLabel);
			this.userAccountGroupBox.Controls.Add(this.changeUserButton);
			this.userAccountGroupBox.Location = new System.Drawing.Point(329, 3);
			this.userAccountGroupBox.Name = "userAccountGroupBox";
			this.userAccountGroupBox.Size = new System.Drawing.Size(248, 46);
			this.userAccountGroupBox.TabIndex = 1;
			this.userAccountGroupBox.TabStop = false;
			this.userAccountGroupBox.Text = "User Account";
			// 
			// currentUserLabel
			// 
			this.currentUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.currentUserLabel.Location = new System.Drawing.Point(6, 22);
			this.currentUserLabel.Name = "currentUserLabel";
			this.currentUserLabel.Size = new System.Drawing.Size(155, 18);
			this.currentUserLabel.TabIndex = 0;
			this.currentUserLabel.Text = "Current User";
			// 
			// changeUserButton
			// 
			this.changeUserButton.Location = new System.Drawing.Point(167, 17);
			this.changeUserButton.Name = "changeUserButton";
			this.changeUserButton.Size = new System.Drawing.Size(75, 23);
			this.changeUserButton.TabIndex = 1;
			this.changeUserButton.Text = "Change...";
			this.changeUserButton.Click += new System.EventHandler(this.ChangeUserButton_Click);
			// 
			// userCertificatesGroupBox
			// 
			this.userCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.userCertificatesGroupBox.Controls.Add(this.userCertificateListView);
			this.userCertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
			this.userCertificatesGroupBox.Name = "userCertificatesGroupBox";
			this.userCertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
			this.userCertificatesGroupBox.TabIndex = 2;
			this.userCertificatesGroupBox.TabStop = false;
			this.userCertificatesGroupBox.Text = "Certificates";
			// 
			// userCertificateListView
			// 
			this.userCertificateListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.userCertificateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.userIssuedToColumn,
				this.userIssuedByColumn,
				this.userExpirationColumn});
			this.userCertificateListView.Location = new System.Drawing.Point(6, 19);
			this.userCertificateListView.Name = "userCertificateListView";
			this.userCertificateListView.MultiSelect = false;
			this.userCertificateListView.HideSelection = false;
			this.userCertificateListView.FullRowSelect = true;
			this.userCertificateListView.Size = new System.Drawing.Size(562, 207);
			this.userCertificateListView.TabIndex = 0;
			this.userCertificateListView.View = System.Windows.Forms.View.Details;
			this.userCertificateListView.Click += new System.EventHandler(this.CertificateListView_Click);
			// 
			// userIssuedToColumn
			// 
			this.userIssuedToColumn.Text = "Issued To";
			this.userIssuedToColumn.Width = 204;
			// 
			// userIssuedByColumn
			// 
			this.userIssuedByColumn.Text = "Issued By";
			this.userIssuedByColumn.Width = 204;
			// 
			// userExpirationColumn
			// 
			this.userExpirationColumn.Text = "Expiration Date";
			this.userExpirationColumn.Width = 150;
			// 
			// userStoreGroupBox
			// 
			this.userStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.userStoreGroupBox.Controls.Add(this.userStoreComboBox);
			this.userStoreGroupBox.Location = new System.Drawing.Point(3, 3);
			this.userStoreGroupBox.Name = "userStoreGroupBox";
			this.userStoreGroupBox.Size = new System.Drawing.Size(320, 46);
			this.userStoreGroupBox.TabIndex = 0;
			this.userStoreGroupBox.TabStop = false;
			this.userStoreGroupBox.Text = "Store";
			// 
			// userStoreComboBox
			// 
			this.userStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.userStoreComboBox.Location = new System.Drawing.Point(6, 19);
			this.userStoreComboBox.Name = "userStoreComboBox";
			this.userStoreComboBox.Size = new System.Drawing.Size(308, 21);
			this.userStoreComboBox.TabIndex = 0;
			this.userStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.UserStoreComboBox_SelectedIndexChanged);
			// 
			// systemStoreTab
			// 
			this.systemStoreTab.Controls.Add(this.systemCertificatesGroupBox);
			this.systemStoreTab.Controls.Add(this.systemStoreGroupBox);
			this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
			this.systemStoreTab.Name = "systemStoreTab";
			this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
			this.systemStoreTab.TabIndex = 0;
			this.systemStoreTab.Text = "System Store";
			// 
			// systemCertificatesGroupBox
			// 
			this.systemCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.systemCertificatesGroupBox.Controls.Add(this.systemCertificateListView);
			this.systemCertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
			this.systemCertificatesGroupBox.Name = "systemCertificatesGroupBox";
			this.systemCertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
			this.systemCertificatesGroupBox.TabIndex = 1;
			this.systemCertificatesGroupBox.TabStop = false;
			this.systemCertificatesGroupBox.Text = "Certificates";
			// 
			// systemCertificateListView
			// 
			this.systemCertificateListView.AllowColumnReorder = true;
			this.systemCertificateListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.systemCertificateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.systemIssuedToColumn,
				this.systemIssuedByColumn,
				this.systemExpirationColumn});
			this.systemCertificateListView.Location = new System.Drawing.Point(6, 19);
			this.systemCertificateListView.Name = "systemCertificateListView";
			this.systemCertificateListView.MultiSelect = false;
			this.systemCertificateListView.HideSelection = false;
			this.systemCertificateListView.FullRowSelect = true;
			this.systemCertificateListView.Size = new System.Drawing.Size(562, 207);
			this.systemCertificateListView.TabIndex = 0;
			this.systemCertificateListView.View = System.Windows.Forms.View.Details;
			this.systemCertificateListView.Click += new System.EventHandler(this.CertificateListView_Click);
			// 
			// systemIssuedToColumn
			// 
			this.systemIssuedToColumn.Text = "Issued To";
			this.systemIssuedToColumn.Width = 204;
			// 
			// systemIssuedByColumn
			// 
			this.systemIssuedByColumn.Text = "Issued By";
			this.systemIssuedByColumn.Width = 204;
			// 
			// systemExpirationColumn
			// 
			this.systemExpirationColumn.Text = "Expiration Date";
			this.systemExpirationColumn.Width = 150;
			// 
			// systemStoreGroupBox
			// 
			this.systemStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.systemStoreGroupBox.Controls.Add(this.systemStoreComboBox);
			this.systemStoreGroupBox.Location = new System.Drawing.Point(3, 3);
			this.systemStoreGroupBox.Name = "systemStoreGroupBox";
			this.systemStoreGroupBox.Size = new System.Drawing.Size(574, 46);
			this.systemStoreGroupBox.TabIndex = 0;
			this.systemStoreGroupBox.TabStop = false;
			this.systemStoreGroupBox.Text = "Store";
			// 
			// systemStoreComboBox
			// 
			this.systemStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
			this.systemStoreComboBox.Name = "systemStoreComboBox";
			this.systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
			this.systemStoreComboBox.TabIndex = 0;
			this.systemStoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.systemStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.SystemStoreComboBox_SelectedIndexChanged);
			// 
			// pfxStoreTab
			// 
			this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroupBox);
			this.pfxStoreTab.Controls.Add(this.pfxFileGroupBox);
			this.pfxStoreTab.Location = new System.Drawing.Point(4, 22);
			this.pfxStoreTab.Name = "pfxStoreTab";
			this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
			this.pfxStoreTab.TabIndex = 2;
			this.pfxStoreTab.Text = "PFX Store";
			// 
			// pfxCertificatesGroupBox
			// 
			this.pfxCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pfxCertificatesGroupBox.Controls.Add(this.pfxCertificateListView);
			this.pfxCertificatesGroupBox.Location = new System.Drawing.Point(3, 83);
			this.pfxCertificatesGroupBox.Name = "pfxCertificatesGroupBox";
			this.pfxCertificatesGroupBox.Size = new System.Drawing.Size(574, 204);
			this.pfxCertificatesGroupBox.TabIndex = 1;
			this.pfxCertificatesGroupBox.TabStop = false;
			this.pfxCertificatesGroupBox.Text = "Certificates";
			// 
			// pfxCertificateListView
			// 
			this.pfxCertificateListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pfxCertificateListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.pfxIssuedToColumn,
				this.pfxIssuedByColumn,
				this.pfxExpirationColumn});
			this.pfxCertificateListView.Location = new System.Drawing.Point(6, 19);
			this.pfxCertificateListView.Name = "pfxCertificateListView";
			this.pfxCertificateListView.MultiSelect = false;
			this.pfxCertificateListView.HideSelection = false;
			this.pfxCertificateListView.FullRowSelect = true;
			this.pfxCertificateListView.Size = new System.Drawing.Size(562, 179);
			this.pfxCertificateListView.TabIndex = 0;
			this.pfxCertificateListView.View = System.Windows.Forms.View.Details;
			this.pfxCertificateListView.Click += new System.EventHandler(this.CertificateListView_Click);
			// 
			// pfxIssuedToColumn
			// 
			this.pfxIssuedToColumn.Text = "Issued To";
			this.pfxIssuedToColumn.Width = 204;
			// 
			// pfxIssuedByColumn
			// 
			this.pfxIssuedByColumn.Text = "Issued By";
			this.pfxIssuedByColumn.Width = 204;
			// 
			// pfxExpirationColumn
			// 
			this.pfxExpirationColumn.Text = "Expiration Date";
			this.pfxExpirationColumn.Width = 150;
			// 
			// pfxFileGroupBox
			// 
			this.pfxFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pfxFileGroupBox.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroupBox.Controls.Add(this.pfxFileTextBox);
			this.pfxFileGroupBox.Controls.Add(this.pfxPasswordTextBox);
			this.pfxFileGroupBox.Controls.Add(this.pfxBrowseButton);
			this.pfxFileGroupBox.Controls.Add(this.pfxFileLabel);
			this.pfxFileGroupBox.Controls.Add(this.pfxOpenButton);
			this.pfxFileGroupBox.Location = new System.Drawing.Point(3, 3);
			this.pfxFileGroupBox.Name = "pfxFileGroupBox";
			this.pfxFileGroupBox.Size = new System.Drawing.Size(574, 74);
			this.pfxFileGroupBox.TabIndex = 0;
			this.pfxFileGroupBox.TabStop = false;
			this.pfxFileGroupBox.Text = "PFX File";
			// 
			// pfxPasswordLabel
			// 
			this.pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pfxPasswordLabel.Name = "pfxPasswordLabel";
			this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxPasswordLabel.TabIndex = 3;
			this.pfxPasswordLabel.Text = "Password (Optional):";
			// 
			// pfxFileTextBox
			// 
			this.pfxFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.pfxFileTextBox.Name = "pfxFileTextBox";
			this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.pfxFileTextBox.TabIndex = 1;
			// 
			// pfxPasswordTextBox
			// 
			this.pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.pfxPasswordTextBox.Name = "pfxPasswordTextBox";
			this.pfxPasswordTextBox.PasswordChar = '*';
			this.pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.pfxPasswordTextBox.TabIndex = 4;
			// 
			// pfxBrowseButton
			// 
			this.pfxBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pfxBrowseButton.Name = "pfxBrowseButton";
			this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pfxBrowseButton.TabIndex = 2;
			this.pfxBrowseButton.Text = "Browse...";
			this.pfxBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// pfxFileLabel
			// 
			this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pfxFileLabel.Name = "pfxFileLabel";
			this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxFileLabel.TabIndex = 0;
			this.pfxFileLabel.Text = "PFX File Location:";
			// 
			// pfxOpenButton
			// 
			this.pfxOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pfxOpenButton.Name = "pfxOpenButton";
			this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pfxOpenButton.TabIndex = 5;
			this.pfxOpenButton.Text = "Open";
			this.pfxOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			// 
			// pemTab
			// 
			this.pemTab.Controls.Add(this.pemFileGroupBox);
			this.pemTab.Controls.Add(this.pemKeyGroupBox);
			this.pemTab.Location = new System.Drawing.Point(4, 22);
			this.pemTab.Name = "pemTab";
			this.pemTab.Size = new System.Drawing.Size(580, 290);
			this.pemTab.TabIndex = 3;
			this.pemTab.Text = "PEM";
			// 
			// pemFileGroupBox
			// 
			this.pemFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pemFileGroupBox.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroupBox.Controls.Add(this.pemPasswordTextBox);
			this.pemFileGroupBox.Controls.Add(this.pemFileLabel);
			this.pemFileGroupBox.Controls.Add(this.pemOpenButton);
			this.pemFileGroupBox.Controls.Add(this.pemFileTextBox);
			this.pemFileGroupBox.Controls.Add(this.pemBrowseButton);
			this.pemFileGroupBox.Location = new System.Drawing.Point(3, 3);
			this.pemFileGroupBox.Name = "pemFileGroupBox";
			this.pemFileGroupBox.Size = new System.Drawing.Size(574, 74);
			this.pemFileGroupBox.TabIndex = 0;
			this.pemFileGroupBox.TabStop = false;
			this.pemFileGroupBox.Text = "PEM File";
			// 
			// pemPasswordLabel
			// 
			this.pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pemPasswordLabel.Name = "pemPasswordLabel";
			this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pemPasswordLabel.TabIndex = 3;
			this.pemPasswordLabel.Text = "Password (Optional):";
			// 
			// pemPasswordTextBox
			// 
			this.pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.pemPasswordTextBox.Name = "pemPasswordTextBox";
			this.pemPasswordTextBox.PasswordChar = '*';
			this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.pemPasswordTextBox.TabIndex = 4;
			// 
			// pemFileLabel
			// 
			this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pemFileLabel.Name = "pemFileLabel";
			this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pemFileLabel.TabIndex = 0;
			this.pemFileLabel.Text = "PEM File Location:";
			// 
			// pemOpenButton
			// 
			this.pemOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pemOpenButton.Name = "bPEMOpen";
			this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pemOpenButton.TabIndex = 5;
			this.pemOpenButton.Text = "Open";
			this.pemOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			// 
			// pemFileTextBox
			// 
			this.pemFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pemFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.pemFileTextBox.Name = "pemFileTextBox";
			this.pemFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.pemFileTextBox.TabIndex = 1;
			// 
			// pemBrowseButton
			// 
			this.pemBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pemBrowseButton.Name = "bPEMBrowse";
			this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pemBrowseButton.TabIndex = 2;
			this.pemBrowseButton.Text = "Browse...";
			this.pemBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// pemKeyGroupBox
			// 
			this.pemKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pemKeyGroupBox.Controls.Add(this.pemKeyTextBox);
			this.pemKeyGroupBox.Location = new System.Drawing.Point(3, 83);
			this.pemKeyGroupBox.Name = "pemKeyGroupBox";
			this.pemKeyGroupBox.Size = new System.Drawing.Size(574, 204);
			this.pemKeyGroupBox.TabIndex = 1;
			this.pemKeyGroupBox.TabStop = false;
			this.pemKeyGroupBox.Text = "PEM-Encoded Key";
			// 
			// pemKeyTextBox
			// 
			this.pemKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.pemKeyTextBox.Multiline = true;
			this.pemKeyTextBox.Name = "pemKeyTextBox";
			this.pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
			this.pemKeyTextBox.TabIndex = 0;
			// 
			// publicKeyTab
			// 
			this.publicKeyTab.Controls.Add(this.publicKeyDataGroupBox);
			this.publicKeyTab.Controls.Add(this.publicKeyGroupBox);
			this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.publicKeyTab.Name = "publicKeyTab";
			this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.publicKeyTab.TabIndex = 4;
			this.publicKeyTab.Text = "Public Key / Certificate";
			// 
			// publicKeyDataGroupBox
			// 
			this.publicKeyDataGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyDataGroupBox.Controls.Add(this.publicKeyDataTextBox);
			this.publicKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
			this.publicKeyDataGroupBox.Name = "publicKeyDataGroupBox";
			this.publicKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
			this.publicKeyDataGroupBox.TabIndex = 1;
			this.publicKeyDataGroupBox.TabStop = false;
			this.publicKeyDataGroupBox.Text = "Public Key Data";
			// 
			// publicKeyDataTextBox
			// 
			this.publicKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
			this.publicKeyDataTextBox.Multiline = true;
			this.publicKeyDataTextBox.Name = "publicKeyDataTextBox";
			this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
			this.publicKeyDataTextBox.TabIndex = 0;
			this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.PublicKeyDataTextBox_ModifiedChanged);
			// 
			// publicKeyGroupBox
			// 
			this.publicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyGroupBox.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyGroupBox.Controls.Add(this.publicKeyFileTextBox);
			this.publicKeyGroupBox.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyGroupBox.Location = new System.Drawing.Point(3, 3);
			this.publicKeyGroupBox.Name = "publicKeyGroupBox";
			this.publicKeyGroupBox.Size = new System.Drawing.Size(574, 46);
			this.publicKeyGroupBox.TabIndex = 0;
			this.publicKeyGroupBox.TabStop = false;
			this.publicKeyGroupBox.Text = "Public Key";
			// 
			// publicKeyOpenButton
			// 
			this.publicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.publicKeyOpenButton.Name = "publicKeyOpenButton";
			this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyOpenButton.TabIndex = 2;
			this.publicKeyOpenButton.Text = "Open";
			this.publicKeyOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			// 
			// publicKeyFileTextBox
			// 
			this.publicKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.publicKeyFileTextBox.Name = "publicKeyFileTextBox";
			this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.publicKeyFileTextBox.TabIndex = 0;
			// 
			// publicKeyBrowseButton
			// 
			this.publicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
			this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyBrowseButton.TabIndex = 1;
			this.publicKeyBrowseButton.Text = "Browse...";
			this.publicKeyBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// sshPublicKeyTab
			// 
			this.sshPublicKeyTab.Controls.Add(this.sshKeyGroupBox);
			this.sshPublicKeyTab.Controls.Add(this.sshKeyDataGroupBox);
			this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.sshPublicKeyTab.Name = "sshPublicKeyTab";
			this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.sshPublicKeyTab.TabIndex = 5;
			this.sshPublicKeyTab.Text = "SSH Public Key";
			// 
			// sshKeyDataGroupBox
			// 
			this.sshKeyDataGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sshKeyDataGroupBox.Controls.Add(this.sshKeyDataTextBox);
			this.sshKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
			this.sshKeyDataGroupBox.Name = "sshKeyDataGroupBox";
			this.sshKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
			this.sshKeyDataGroupBox.TabIndex = 1;
			this.sshKeyDataGroupBox.TabStop = false;
			this.sshKeyDataGroupBox.Text = "SSH Public Key Data";
			// 
			// sshKeyDataTextBox
			// 
			this.sshKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sshKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.sshKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
			this.sshKeyDataTextBox.Multiline = true;
			this.sshKeyDataTextBox.Name = "sshKeyDataTextBox";
			this.sshKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.sshKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
			this.sshKeyDataTextBox.TabIndex = 0;
			this.sshKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.SshKeyDataTextBox_ModifiedChanged);
			// 
			// sshKeyGroupBox
			// 
			this.sshKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sshKeyGroupBox.Controls.Add(this.sshOpenButton);
			this.sshKeyGroupBox.Controls.Add(this.sshKeyFileTextBox);
			this.sshKeyGroupBox.Controls.Add(this.sshBrowseButton);
			this.sshKeyGroupBox.Location = new System.Drawing.Point(3, 3);
			this.sshKeyGroupBox.Name = "sshKeyGroupBox";
			this.sshKeyGroupBox.Size = new System.Drawing.Size(574, 46);
			this.sshKeyGroupBox.TabIndex = 0;
			this.sshKeyGroupBox.TabStop = false;
			this.sshKeyGroupBox.Text = "SSH Public Key";
			// 
			// sshOpenButton
			// 
			this.sshOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
			this.sshOpenButton.Name = "sshOpenButton";
			this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.sshOpenButton.TabIndex = 2;
			this.sshOpenButton.Text = "Open";
			this.sshOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			// 
			// sshKeyFileTextBox
			// 
			this.sshKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sshKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.sshKeyFileTextBox.Name = "sshKeyFileTextBox";
			this.sshKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.sshKeyFileTextBox.TabIndex = 0;
			// 
			// sshBrowseButton
			// 
			this.sshBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.sshBrowseButton.Name = "sshBrowseButton";
			this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.sshBrowseButton.TabIndex = 1;
			this.sshBrowseButton.Text = "Browse...";
			this.sshBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.storeTabControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.createCertificateButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.storeTabControl.ResumeLayout(false);
			this.userStoreTab.ResumeLayout(false);
			this.userAccountGroupBox.ResumeLayout(false);
			this.userCertificatesGroupBox.ResumeLayout(false);
			this.userStoreGroupBox.ResumeLayout(false);
			this.systemStoreTab.ResumeLayout(false);
			this.systemCertificatesGroupBox.ResumeLayout(false);
			this.systemStoreGroupBox.ResumeLayout(false);
			this.pfxStoreTab.ResumeLayout(false);
			this.pfxCertificatesGroupBox.ResumeLayout(false);
			this.pfxFileGroupBox.ResumeLayout(false);
			this.pfxFileGroupBox.PerformLayout();
			this.pemTab.ResumeLayout(false);
			this.pemFileGroupBox.ResumeLayout(false);
			this.pemFileGroupBox.PerformLayout();
			this.pemKeyGroupBox.ResumeLayout(false);
			this.pemKeyGroupBox.PerformLayout();
			this.publicKeyTab.ResumeLayout(false);
			this.publicKeyDataGroupBox.ResumeLayout(false);
			this.publicKeyDataGroupBox.PerformLayout();
			this.publicKeyGroupBox.ResumeLayout(false);
			this.publicKeyGroupBox.PerformLayout();
			this.sshPublicKeyTab.ResumeLayout(false);
			this.sshKeyDataGroupBox.ResumeLayout(false);
			this.sshKeyDataGroupBox.PerformLayout();
			this.sshKeyGroupBox.ResumeLayout(false);
			this.sshKeyGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Clears the selection.
		/// </summary>
		private void ClearButton_Click(object sender, System.EventArgs e)
		{
			// Only the three list views are cleared; PEM, public-key and SSH text boxes keep their
			// contents.
			this.systemCertificateListView.SelectedItems.Clear();
			this.userCertificateListView.SelectedItems.Clear();
			this.pfxCertificateListView.SelectedItems.Clear();
			selectedCertificate = null;
			clearButton.Enabled = false;
		}

		/// <summary>
		/// Event handler for switching between tab panes.
		/// </summary>
		private void StoreTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// OK stays off on the new tab until a click, a load or an Open re-enables it.
			this.okButton.Enabled = false;
			// Certificate creation writes into the system store chosen on this tab, so the button
			// shows only here.
			createCertificateButton.Visible = false;
			if (storeTabControl.SelectedTab == systemStoreTab)
			{
				createCertificateButton.Visible = true;
				// Loading the names selects index 0, which cascades into
				// SystemStoreComboBox_SelectedIndexChanged and fills the list view. The PFX, PEM
				// and key tabs load nothing until the user presses Open.
				LoadStoreNames(1, systemStoreComboBox);
			}
			else if (storeTabControl.SelectedTab == userStoreTab)
			{
				LoadUserStore();
			}
		}

		void ICertificateHandler.J(byte[] data, string subject, string issuer, string serialNumber, int index, int count)
		{
		}

		void ICertificateHandler.E(byte[] certEncoded, string subject, string issuer, string serialNumber, bool hasPrivateKey)
		{
			// A non-private mode keeps every entry. The item is built from values read back from
			// the provider plus the subject string.
			if (!privateKeyMode || hasPrivateKey)
			{
				this.certificates.Add(new CertificateItem(this.certificateProvider.A(), this.certificateProvider.l(), this.certificateProvider.B(), subject));
			}
		}

		void ICertificateHandler.p(string text, int code, string detail, int flags)
		{
		}

		void ICertificateHandler.vu(int code, string message)
		{
		}

		void ICertificateHandler.hL(string storeName)
		{
			// Names are appended in arrival order with no duplicate check.
			this.storeNames.Add(storeName);
		}
		
		/// <summary>
		/// Returns the currently selected certificate.
		/// </summary>
		protected CertificateItem GetSelectedCertificate()
		{
			// Null when nothing has been chosen or after Clear.
			return selectedCertificate;
		}

		/// <summary>
		/// Shows the tab matching the given certificate and selects that certificate in it.
		/// </summary>
		protected void SetSelectedCertificate(CertificateItem certificate)
		{
			// Works in two passes. First it picks the tab and loads its store names, because that
			// load resets the combo to index 0. Then it restores the specific store and entry.
			// Types with no case keep the current tab. Any exception is shown to the user, not
			// rethrown.
			try
			{
				if (certificate != null)
				{
					switch (certificate.l())
					{
						case 0:
							storeTabControl.SelectedTab = userStoreTab;
							break;
						case 1:
							storeTabControl.SelectedTab = systemStoreTab;
							break;
						case 2:
							storeTabControl.SelectedTab = this.pfxStoreTab;
							break;
						case 6:
							storeTabControl.SelectedTab = pemTab;
							break;
						case 8:
						case 9:
							storeTabControl.SelectedTab = publicKeyTab;
							break;
						case 10:
							storeTabControl.SelectedTab = sshPublicKeyTab;
							break;
					}
				}
				else
				{
					// With nothing to restore, the dialog opens on the system store.
					storeTabControl.SelectedTab = systemStoreTab;
				}

				// Called directly because setting SelectedTab to the tab already shown raises no
				// event, and the second switch needs the combo already filled.
				this.StoreTabControl_SelectedIndexChanged(null, null);

				if (certificate != null)
				{
					switch (certificate.l())
					{
						case 0:
							// Setting SelectedItem to a different store raises the combo handler,
							// which opens it and reloads the list before the entry is matched.
							userStoreComboBox.SelectedItem = CertificateUtilities.uP(certificate.j());
							SelectCertificate(userCertificateListView, certificate);
							break;
						case 1:
							systemStoreComboBox.SelectedItem = CertificateUtilities.uP(certificate.j());
							SelectCertificate(systemCertificateListView, certificate);
							break;
						case 2:
							// PFX has no store list, so the file is reopened with the saved
							// password and reloaded before matching.
							pfxFileTextBox.Text = CertificateUtilities.uP(certificate.j());
							pfxPasswordTextBox.Text = certificate.e();
							OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
							LoadCertificates(pfxCertificateListView);
							SelectCertificate(pfxCertificateListView, certificate);
							break;
						case 6:
							ShowPemKey(certificate);
							break;
						case 8:
						case 9:
							ShowPublicKey(certificate);
							break;
						case 10:
							ShowSshPublicKey(certificate);
							break;
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void LoadUserStore()
		{
			string domain = Environment.UserDomainName;
			string user = Environment.UserName;

			// If we got a domain, display it with the user name
			if (domain.Length > 0)
			{
				// For example, domain "CORP" and user "alice" display as "CORP\alice".
				currentUserLabel.Text = domain + "\\" + user;
			}
			else
			{
				currentUserLabel.Text = user;
			}

			this.LoadStoreNames(0, userStoreComboBox);
		}

		/// <summary>
		/// Sequence: clear both name sources, set the store type, ask the provider to enumerate,
		/// then copy whatever hL appended into the combo. Type 0 uses rF and type 1 uses rq; any
		/// other type enumerates nothing.
		/// </summary>
		private void LoadStoreNames(int storeType, ComboBox comboBox)
		{
			this.storeNames.Clear();
			comboBox.Items.Clear();
			this.certificateProvider.o(storeType);

			switch (storeType)
			{
				case 0:
					this.certificateProvider.rF();
					break;
				case 1:
					this.certificateProvider.rq();
					break;
			}

			// Loop through each unique store name found.
			foreach (string n in this.storeNames)
			{
				// Add the store name to the GUI list
				comboBox.Items.Add(n);
			}

			// Selecting index 0 opens the first store through the combo handler. With no names, no
			// store is opened and the certificate list is left as it was.
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}

			this.storeNames.Clear();
		}

		/// <summary>
		/// Opens the certificate store of the given type and name, using the given password.
		/// </summary>
		private void OpenStore(int storeType, string storeName, string password)
		{
			// Type and password are set before the name; the name passes through
			// CertificateUtilities.ud first.
			this.certificateProvider.o(storeType);
			this.certificateProvider.C(password);
			this.certificateProvider.K(CertificateUtilities.ud(storeName));
		}

		private void UserStoreComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Store-backed tabs always open with an empty password.
			this.OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
			LoadCertificates(userCertificateListView);
		}

		private void SystemStoreComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
			LoadCertificates(systemCertificateListView);
		}

		/// <summary>
		/// Clears the view and the scratch list, lets the provider run so E appends matching items,
		/// then shows each one. The Issued To column comes from ks, Issued By from ko and
		/// expiration from Z. Each row keeps its item in Tag for clicks and SelectCertificate.
		/// Selecting row 0 enables OK as soon as a store has any entry.
		/// </summary>
		private void LoadCertificates(ListView listView)
		{
			// Clear any existing certificates from the GUI
			listView.Items.Clear();
			listView.Focus();
			certificates.Clear();
			this.certificateProvider.ru();

			// Loop through each certificate we find
			foreach (CertificateItem n in certificates)
			{
				// Create a ListView item to represent the certificate.  Set the text of each ListView column
				// to appropriate values from the cert.  Add the certificate to the Tag property of the ListView item.
				System.Windows.Forms.ListViewItem o = new ListViewItem();
				o.Text = n.ks();
				o.SubItems.Add(n.ko());
				o.SubItems.Add(FormatExpirationDate(n.Z()));
				o.Tag = n;

				// Add the ListView item to the ListView control to display it to the user.
				listView.Items.Add(o);
			}
			certificates.Clear();

			// Select the first certificate, if any
			if (listView.Items.Count > 0)
			{
				SelectCertificate(listView, (CertificateItem) listView.Items[0].Tag);
			}
		}

		/// <summary>
		/// Keeps the selected certificate updated whenever the user selects one from a certificate list.
		/// Hooked to the click events of all certificate list views.
		/// </summary>
		private void CertificateListView_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView o = sender as ListView;

			// A click on empty space leaves the previous choice intact.
			if (o != null && o.SelectedItems.Count > 0)
			{
				selectedCertificate = (CertificateItem) o.SelectedItems[0].Tag;
				certificateProvider.l(selectedCertificate);
				clearButton.Enabled = okButton.Enabled = true;
			}
		}

		/// <summary>
		/// Matches rows by comparing ks of each Tag with the target through
		/// CertificateUtilities.kC. When several rows match, the last one ends up selected because
		/// MultiSelect is false. With no match the selection is cleared, but selectedCertificate
		/// and the buttons keep their old state.
		/// </summary>
		private void SelectCertificate(ListView listView, CertificateItem certificate)
		{
			listView.SelectedItems.Clear();
			listView.Focus();

			foreach (ListViewItem h in listView.Items)
			{
				CertificateItem o = (CertificateItem) h.Tag;

				if (CertificateUtilities.kC(certificate.ks(), o.ks()))
				{
					h.Selected = true;
					h.Focused = true;
					selectedCertificate = o;
					clearButton.Enabled = okButton.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Lets the user pick the file for the tab whose Browse button was clicked.
		/// </summary>
		private void BrowseButton_Click(object sender, System.EventArgs e)
		{
			// The PEM branch is the fallback for any other sender, which here is only
			// pemBrowseButton; its filter depends on privateKeyMode.
			if (sender == pfxBrowseButton)
			{
				BrowseForFile(pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == publicKeyBrowseButton)
			{
				BrowseForFile(publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == sshBrowseButton)
			{
				BrowseForFile(sshKeyFileTextBox, "SSH Public Key Files (*)|*");
			}
			else if (privateKeyMode)
			{
				BrowseForFile(pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				BrowseForFile(pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private void BrowseForFile(TextBox target, string filter)
		{
			// Appends a catch-all entry, for example "PFX Files (*.pfx;*.p12)|*.pfx;*.p12|All
			// Files (*.*)|*.*". Cancelling leaves the text box unchanged.
			openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				target.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Fills the file, password and key boxes from the item, adding C on its own line only when
		/// it is non-empty. It selects the item directly, since the PEM tab has no list.
		/// </summary>
		private void ShowPemKey(CertificateItem certificate)
		{
			pemFileTextBox.Text = CertificateUtilities.uP(certificate.j());
			pemPasswordTextBox.Text = certificate.e();
			pemKeyTextBox.Text = certificate.kj();
			string h = CertificateUtilities.uP(certificate.C());

			if (h.Length > 0)
			{
				pemKeyTextBox.Text += "\r\n" + h;
			}

			selectedCertificate = certificate;
			clearButton.Enabled = okButton.Enabled = true;
		}

		private void PublicKeyDataTextBox_ModifiedChanged(object sender, System.EventArgs e)
		{
			// Acts only when the flag turns true after a user edit. ShowPublicKey and the catch
			// block set it back to false, which re-arms the event; otherwise later edits would
			// raise no ModifiedChanged.
			if (publicKeyDataTextBox.Modified)
			{
				try
				{
					string n = publicKeyDataTextBox.Text;

					// Emptying the box clears the selection and disables OK and Clear.
					if (n.Length == 0)
					{
						ShowPublicKey(null);
					}
					else
					{
						ShowPublicKey(new CertificateItem(CertificateUtilities.ud(n)));
					}
				}
				catch (System.Exception o)
				{
					System.Windows.Forms.MessageBox.Show(this, o.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					publicKeyDataTextBox.Modified = false;
				}
			}
		}

		private void ShowPublicKey(CertificateItem certificate)
		{
			if (certificate != null)
			{
				// Type 8 shows j as the file path and C as the data; other types leave the path
				// empty and show j as the data.
				if (certificate.l() == 8)
				{
					publicKeyFileTextBox.Text = CertificateUtilities.uP(certificate.j());
					publicKeyDataTextBox.Text = CertificateUtilities.uP(certificate.C());
				}
				else
				{
					publicKeyFileTextBox.Text = "";
					publicKeyDataTextBox.Text = CertificateUtilities.uP(certificate.j());
				}

				clearButton.Enabled = okButton.Enabled = true;
			}
			else
			{
				clearButton.Enabled = okButton.Enabled = false;
			}

			publicKeyDataTextBox.Modified = false;
			selectedCertificate = certificate;
		}

		private void SshKeyDataTextBox_ModifiedChanged(object sender, System.EventArgs e)
		{
			if (sshKeyDataTextBox.Modified)
			{
				try
				{
					string n = sshKeyDataTextBox.Text;

					if (n.Length == 0)
					{
						ShowSshPublicKey(null);
					}
					else
					{
						// Pasted SSH data goes through the same four-argument constructor as the
						// SSH Open path, with type 10.
						ShowSshPublicKey(new CertificateItem(10, CertificateUtilities.ud(n), "", "*"));
					}
				}
				catch (System.Exception o)
				{
					System.Windows.Forms.MessageBox.Show(this, o.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					sshKeyDataTextBox.Modified = false;
				}
			}
		}

		private void ShowSshPublicKey(CertificateItem certificate)
		{
			if (certificate != null)
			{
				// The data box is rewritten from the item, so the text shown is what the item
				// holds, not the raw paste.
				sshKeyDataTextBox.Text = CertificateUtilities.uP(certificate.C());
				clearButton.Enabled = okButton.Enabled = true;
			}
			else
			{
				clearButton.Enabled = okButton.Enabled = false;
			}

			sshKeyDataTextBox.Modified = false;
			selectedCertificate = certificate;
		}


		/// <summary>
		/// Opens the file named on the tab whose Open button was clicked, parses its contents
		/// and displays them to the user.
		/// </summary>
		private void OpenButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Each branch builds an item straight from the typed path. Failures show a message
				// and keep the previous selection.
				if (sender == pfxOpenButton)
				{
					OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
					LoadCertificates(pfxCertificateListView);
				}
				else if (sender == pemOpenButton)
				{
					// Type 6 matches the PEM case in SetSelectedCertificate, so the choice can be
					// restored later.
					ShowPemKey(new CertificateItem(6, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));
				}
				else if (sender == publicKeyOpenButton)
				{
					ShowPublicKey(new CertificateItem(publicKeyFileTextBox.Text));
				}
				else if (sender == sshOpenButton)
				{
					ShowSshPublicKey(new CertificateItem(10, sshKeyFileTextBox.Text, "", "*"));
				}
			}
			catch (System.Exception n)
			{
				System.Windows.Forms.MessageBox.Show(this, n.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ChangeUserButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserChangeDialog o = new UserChangeDialog();
				if (o.ShowDialog(this) == DialogResult.OK)
				{
					// After P succeeds, the label and store names are reloaded from Environment
					// values and the provider.
					this.userAccountManager.P(o.V(), o.H());
					LoadUserStore();
				}
			}
			catch (System.Exception n)
			{
				System.Windows.Forms.MessageBox.Show(this, n.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void CreateCertificateButton_Click(object sender, System.EventArgs e)
		{
			// Major version 5 or lower only shows the message; nothing is created.
			if (Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\n" +
					"to create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// Uses a separate provider, so the form's own provider keeps its store type, open
				// store and selection.
				CertificateProvider create = new CertificateProvider(null, new object());
				((CertificateProviderBase)create).K("UsePlatformSecurityAPI=false");
				create.l(new CertificateItem());
				create.q().n("1.3.6.1.5.5.7.3.1");
				create.o(1);
				// The certificate goes into the store chosen on the system tab.
				create.K(CertificateUtilities.ug((string)systemStoreComboBox.SelectedItem));
				// 365 * 5 passes 1825.
				create.s(365 * 5);
				create.Z("sha256");
				// The second argument is a random non-negative int below int.MaxValue.
				create.d("CN=ExampleServer", new System.Random().Next(int.MaxValue));
				((CertificateProviderBase)create).K("UsePlatformSecurityAPI=true");

				// Reloads through the form's provider, whose last opened store came from the
				// system combo, since the button is only shown on the system tab.
				LoadCertificates(systemCertificateListView);

				if (systemCertificateListView.Items.Count > 0)
				{
					// Matching on ks selects the row for the new item if it appears after the
					// reload.
					SelectCertificate(systemCertificateListView, create.q());
				}
				}
				catch (System.Exception ex)
				{
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

		}

		/// <summary>
		/// Invariant culture lets the English month abbreviations parse under any user culture.
		/// </summary>
		private static IFormatProvider DateFormatProvider = System.Globalization.CultureInfo.InvariantCulture;
	}
}
