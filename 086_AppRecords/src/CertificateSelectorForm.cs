/*
 * A modal dialog lets the user pick a certificate or key and exposes the pick through
 * SelectedCertificate. The sources are the system or user certificate stores, a PFX file, a PEM
 * file, a public key or certificate file, or an SSH public key. Every source feeds the shared
 * selectedCertificate field, and picking one enables OK and Clear. Store tabs go through one
 * CertificateEnrollment built with the form itself, whose listener methods YT and X append to the
 * storeNames and certificates buffers. Switching tabs reloads store names, and choosing a store
 * name opens that store and fills its list.
 */
namespace App.Records 
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Drawing;
	
	using System.Security;
	using System.Management;
	using System.Data;
	using Microsoft.Win32.SafeHandles;
	using System.Runtime.InteropServices;
		
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateListener 
	{
		/// <summary>
		/// Parses the fixed invariant-culture pattern of day, three-letter month, four-digit year
		/// and 24-hour time, then keeps only the date in the current culture's short form; text
		/// that does not match makes ParseExact throw FormatException, which aborts
		/// LoadCertificates.
		/// </summary>
		private static string FormatDate(string date) {
			string shortDate = System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", InvariantFormat).ToShortDateString();
			return shortDate;
		}
		/// <summary>
		/// The parameterless constructor uses mode 1, the public-key mode that keeps all six tabs.
		/// </summary>
		public CertificateSelectorForm() : this(1) {
		}
		
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button createCertificateButton;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage systemStoreTab;
		private System.Windows.Forms.TabPage userStoreTab;
		private System.Windows.Forms.TabPage pfxStoreTab;
		private System.Windows.Forms.TabPage pemTab;
		private System.Windows.Forms.TabPage publicKeyTab;
		private System.Windows.Forms.TabPage sshPublicKeyTab;
		private System.Windows.Forms.GroupBox systemStoreGroup;
		private System.Windows.Forms.GroupBox systemCertificatesGroup;
		private System.Windows.Forms.ComboBox systemStoreCombo;
		private System.Windows.Forms.ListView systemCertificatesList;
		private System.Windows.Forms.ColumnHeader systemIssuedToColumn;
		private System.Windows.Forms.ColumnHeader systemIssuedByColumn;
		private System.Windows.Forms.ColumnHeader systemExpirationColumn;
		private System.Windows.Forms.GroupBox userCertificatesGroup;
		private System.Windows.Forms.ListView userCertificatesList;
		private System.Windows.Forms.ColumnHeader userIssuedToColumn;
		private System.Windows.Forms.ColumnHeader userIssuedByColumn;
		private System.Windows.Forms.ColumnHeader userExpirationColumn;
		private System.Windows.Forms.GroupBox userStoreGroup;
		private System.Windows.Forms.ComboBox userStoreCombo;
		private System.Windows.Forms.GroupBox userAccountGroup;
		private System.Windows.Forms.GroupBox pfxCertificatesGroup;
		private System.Windows.Forms.ListView pfxCertificatesList;
		private System.Windows.Forms.ColumnHeader pfxIssuedToColumn;
		private System.Windows.Forms.ColumnHeader pfxIssuedByColumn;
		private System.Windows.Forms.ColumnHeader pfxExpirationColumn;
		private System.Windows.Forms.GroupBox pfxFileGroup;
		private System.Windows.Forms.Button pfxBrowseButton;
		private System.Windows.Forms.GroupBox pemKeyGroup;
		private System.Windows.Forms.TextBox pemKeyTextBox;
		private System.Windows.Forms.TextBox pfxFileTextBox;
		private System.Windows.Forms.Button pfxOpenButton;
		private System.Windows.Forms.GroupBox publicKeyDataGroup;
		private System.Windows.Forms.TextBox publicKeyDataTextBox;
		private System.Windows.Forms.GroupBox publicKeyGroup;
		private System.Windows.Forms.Button publicKeyOpenButton;
		private System.Windows.Forms.Button publicKeyBrowseButton;
		private System.Windows.Forms.TextBox publicKeyFileTextBox;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label userAccountLabel;
		private System.Windows.Forms.Button changeUserButton;
		private System.Windows.Forms.Label pfxPasswordLabel;
		private System.Windows.Forms.TextBox pfxPasswordTextBox;
		private System.Windows.Forms.Label pfxFileLabel;
		private System.Windows.Forms.GroupBox pemFileGroup;
		private System.Windows.Forms.Label pemPasswordLabel;
		private System.Windows.Forms.TextBox pemPasswordTextBox;
		private System.Windows.Forms.Label pemFileLabel;
		private System.Windows.Forms.Button pemOpenButton;
		private System.Windows.Forms.TextBox pemFileTextBox;
		private System.Windows.Forms.Button pemBrowseButton;
		private System.Windows.Forms.GroupBox sshPublicKeyDataGroup;
		private System.Windows.Forms.TextBox sshPublicKeyDataTextBox;
		private System.Windows.Forms.GroupBox sshPublicKeyGroup;
		private System.Windows.Forms.Button sshOpenButton;
		private System.Windows.Forms.Button sshBrowseButton;
		private System.Windows.Forms.TextBox sshFileTextBox;
		/// <summary>
		/// Builds the six tabs and the bottom buttons and wires every handler used below; OK and
		/// Clear start disabled until something is chosen.
		/// </summary>
		private void InitializeComponent() {
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.clearButton = new System.Windows.Forms.Button();
			this.createCertificateButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.userStoreTab = new System.Windows.Forms.TabPage();
			this.userAccountGroup = new System.Windows.Forms.GroupBox();
			this.userAccountLabel = new System.Windows.Forms.Label();
			this.changeUserButton = new System.Windows.Forms.Button();
			this.userCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.userCertificatesList = new System.Windows.Forms.ListView();
			this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.userStoreGroup = new System.Windows.Forms.GroupBox();
			this.userStoreCombo = new System.Windows.Forms.ComboBox();
			this.systemStoreTab = new System.Windows.Forms.TabPage();
			this.systemCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.systemCertificatesList = new System.Windows.Forms.ListView();
			this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.systemStoreGroup = new System.Windows.Forms.GroupBox();
			this.systemStoreCombo = new System.Windows.Forms.ComboBox();
			this.pfxStoreTab = new System.Windows.Forms.TabPage();
			this.pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.pfxCertificatesList = new System.Windows.Forms.ListView();
			this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxFileGroup = new System.Windows.Forms.GroupBox();
			this.pfxPasswordLabel = new System.Windows.Forms.Label();
			this.pfxFileTextBox = new System.Windows.Forms.TextBox();
			this.pfxPasswordTextBox = new System.Windows.Forms.TextBox();
			this.pfxBrowseButton = new System.Windows.Forms.Button();
			this.pfxFileLabel = new System.Windows.Forms.Label();
			this.pfxOpenButton = new System.Windows.Forms.Button();
			this.pemTab = new System.Windows.Forms.TabPage();
			this.pemFileGroup = new System.Windows.Forms.GroupBox();
			this.pemPasswordLabel = new System.Windows.Forms.Label();
			this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
			this.pemFileLabel = new System.Windows.Forms.Label();
			this.pemOpenButton = new System.Windows.Forms.Button();
			this.pemFileTextBox = new System.Windows.Forms.TextBox();
			this.pemBrowseButton = new System.Windows.Forms.Button();
			this.pemKeyGroup = new System.Windows.Forms.GroupBox();
			this.pemKeyTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyTab = new System.Windows.Forms.TabPage();
			this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyOpenButton = new System.Windows.Forms.Button();
			this.publicKeyFileTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyBrowseButton = new System.Windows.Forms.Button();
			this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
			this.sshPublicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.sshPublicKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.sshPublicKeyGroup = new System.Windows.Forms.GroupBox();
			this.sshOpenButton = new System.Windows.Forms.Button();
			this.sshFileTextBox = new System.Windows.Forms.TextBox();
			this.sshBrowseButton = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.userStoreTab.SuspendLayout();
			this.userAccountGroup.SuspendLayout();
			this.userCertificatesGroup.SuspendLayout();
			this.userStoreGroup.SuspendLayout();
			this.systemStoreTab.SuspendLayout();
			this.systemCertificatesGroup.SuspendLayout();
			this.systemStoreGroup.SuspendLayout();
			this.pfxStoreTab.SuspendLayout();
			this.pfxCertificatesGroup.SuspendLayout();
			this.pfxFileGroup.SuspendLayout();
			this.pemTab.SuspendLayout();
			this.pemFileGroup.SuspendLayout();
			this.pemKeyGroup.SuspendLayout();
			this.publicKeyTab.SuspendLayout();
			this.publicKeyDataGroup.SuspendLayout();
			this.publicKeyGroup.SuspendLayout();
			this.sshPublicKeyTab.SuspendLayout();
			this.sshPublicKeyDataGroup.SuspendLayout();
			this.SuspendLayout();
			this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(525, 334);
			this.cancelButton.Name = "H";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(444, 334);
			this.okButton.Name = "c";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.Enabled = false;
			this.clearButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.clearButton.Location = new System.Drawing.Point(12, 334);
			this.clearButton.Name = "x";
			this.clearButton.Size = new System.Drawing.Size(75, 23);
			this.clearButton.TabIndex = 6;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += new System.EventHandler(this.OnClearClick);
			this.clearButton.Enabled = false;
			this.createCertificateButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
			this.createCertificateButton.Name = "S";
			this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
			this.createCertificateButton.TabIndex = 6;
			this.createCertificateButton.Text = "Create New Certificate";
			this.createCertificateButton.Click += new System.EventHandler(this.OnCreateCertificateClick);
			this.tabControl.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.systemStoreTab);
			this.tabControl.Controls.Add(this.userStoreTab);
			this.tabControl.Controls.Add(this.pfxStoreTab);
			this.tabControl.Controls.Add(this.pemTab);
			this.tabControl.Controls.Add(this.publicKeyTab);
			this.tabControl.Controls.Add(this.sshPublicKeyTab);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = "N";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(588, 316);
			this.tabControl.TabIndex = 7;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
			this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
			this.systemStoreTab.Controls.Add(this.systemStoreGroup);
			this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
			this.systemStoreTab.Name = "f";
			this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
			this.systemStoreTab.TabIndex = 0;
			this.systemStoreTab.Text = "System Store";
			this.systemCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.systemCertificatesGroup.Controls.Add(this.systemCertificatesList);
			this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.systemCertificatesGroup.Name = "r";
			this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.systemCertificatesGroup.TabIndex = 1;
			this.systemCertificatesGroup.TabStop = false;
			this.systemCertificatesGroup.Text = "Certificates";
			this.systemCertificatesList.AllowColumnReorder = true;
			this.systemCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.systemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.systemIssuedToColumn,
									this.systemIssuedByColumn,
									this.systemExpirationColumn});
			this.systemCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.systemCertificatesList.Name = "p";
			this.systemCertificatesList.MultiSelect = false;
			this.systemCertificatesList.HideSelection = false;
			this.systemCertificatesList.FullRowSelect = true;
			this.systemCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.systemCertificatesList.TabIndex = 0;
			this.systemCertificatesList.View = System.Windows.Forms.View.Details;
			this.systemCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
			this.systemIssuedToColumn.Text = "Issued To";
			this.systemIssuedToColumn.Width = 204;
			this.systemIssuedByColumn.Text = "Issued By";
			this.systemIssuedByColumn.Width = 204;
			this.systemExpirationColumn.Text = "Expiration Date";
			this.systemExpirationColumn.Width = 150;
			this.systemStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.systemStoreGroup.Controls.Add(this.systemStoreCombo);
			this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.systemStoreGroup.Name = "V";
			this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
			this.systemStoreGroup.TabIndex = 0;
			this.systemStoreGroup.TabStop = false;
			this.systemStoreGroup.Text = "Store";
			this.systemStoreCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.systemStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.systemStoreCombo.Name = "i";
			this.systemStoreCombo.Size = new System.Drawing.Size(562, 21);
			this.systemStoreCombo.TabIndex = 0;
			this.systemStoreCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.systemStoreCombo.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
			this.userStoreTab.Controls.Add(this.userAccountGroup);
			this.userStoreTab.Controls.Add(this.userCertificatesGroup);
			this.userStoreTab.Controls.Add(this.userStoreGroup);
			this.userStoreTab.Location = new System.Drawing.Point(4, 22);
			this.userStoreTab.Name = "k";
			this.userStoreTab.Size = new System.Drawing.Size(580, 290);
			this.userStoreTab.TabIndex = 1;
			this.userStoreTab.Text = "User Store";
			this.userAccountGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.userAccountGroup.Controls.Add(this.userAccountLabel);
			this.userAccountGroup.Controls.Add(this.changeUserButton);
			this.userAccountGroup.Location = new System.Drawing.Point(329, 3);
			this.userAccountGroup.Name = "Bm";
			this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
			this.userAccountGroup.TabIndex = 1;
			this.userAccountGroup.TabStop = false;
			this.userAccountGroup.Text = "User Account";
			this.userAccountLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.userAccountLabel.Location = new System.Drawing.Point(6, 22);
			this.userAccountLabel.Name = "Bz";
			this.userAccountLabel.Size = new System.Drawing.Size(155, 18);
			this.userAccountLabel.TabIndex = 0;
			this.userAccountLabel.Text = "Current User";
			this.changeUserButton.Location = new System.Drawing.Point(167, 17);
			this.changeUserButton.Name = "Ge";
			this.changeUserButton.Size = new System.Drawing.Size(75, 23);
			this.changeUserButton.TabIndex = 1;
			this.changeUserButton.Text = "Change...";
			this.changeUserButton.Click += new System.EventHandler(this.OnChangeUserClick);
			this.userCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.userCertificatesGroup.Controls.Add(this.userCertificatesList);
			this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.userCertificatesGroup.Name = "z";
			this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.userCertificatesGroup.TabIndex = 2;
			this.userCertificatesGroup.TabStop = false;
			this.userCertificatesGroup.Text = "Certificates";
			this.userCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.userCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.userIssuedToColumn,
									this.userIssuedByColumn,
									this.userExpirationColumn});
			this.userCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.userCertificatesList.Name = "Be";
			this.userCertificatesList.MultiSelect = false;
			this.userCertificatesList.HideSelection = false;
			this.userCertificatesList.FullRowSelect = true;
			this.userCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.userCertificatesList.TabIndex = 0;
			this.userCertificatesList.View = System.Windows.Forms.View.Details;
			this.userCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
			this.userIssuedToColumn.Text = "Issued To";
			this.userIssuedToColumn.Width = 204;
			this.userIssuedByColumn.Text = "Issued By";
			this.userIssuedByColumn.Width = 204;
			this.userExpirationColumn.Text = "Expiration Date";
			this.userExpirationColumn.Width = 150;
			this.userStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.userStoreGroup.Controls.Add(this.userStoreCombo);
			this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.userStoreGroup.Name = "Bt";
			this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
			this.userStoreGroup.TabIndex = 0;
			this.userStoreGroup.TabStop = false;
			this.userStoreGroup.Text = "Store";
			this.userStoreCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.userStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.userStoreCombo.Name = "BU";
			this.userStoreCombo.Size = new System.Drawing.Size(308, 21);
			this.userStoreCombo.TabIndex = 0;
			this.userStoreCombo.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreChanged);
			this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
			this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
			this.pfxStoreTab.Location = new System.Drawing.Point(4, 22);
			this.pfxStoreTab.Name = "D";
			this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
			this.pfxStoreTab.TabIndex = 2;
			this.pfxStoreTab.Text = "PFX Store";
			this.pfxCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesList);
			this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			this.pfxCertificatesGroup.Name = "BH";
			this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			this.pfxCertificatesGroup.TabIndex = 1;
			this.pfxCertificatesGroup.TabStop = false;
			this.pfxCertificatesGroup.Text = "Certificates";
			this.pfxCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.pfxIssuedToColumn,
									this.pfxIssuedByColumn,
									this.pfxExpirationColumn});
			this.pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.pfxCertificatesList.Name = "Bc";
			this.pfxCertificatesList.MultiSelect = false;
			this.pfxCertificatesList.HideSelection = false;
			this.pfxCertificatesList.FullRowSelect = true;
			this.pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
			this.pfxCertificatesList.TabIndex = 0;
			this.pfxCertificatesList.View = System.Windows.Forms.View.Details;
			this.pfxCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
			this.pfxIssuedToColumn.Text = "Issued To";
			this.pfxIssuedToColumn.Width = 204;
			this.pfxIssuedByColumn.Text = "Issued By";
			this.pfxIssuedByColumn.Width = 204;
			this.pfxExpirationColumn.Text = "Expiration Date";
			this.pfxExpirationColumn.Width = 150;
			this.pfxFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroup.Controls.Add(this.pfxFileTextBox);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordTextBox);
			this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
			this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
			this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
			this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
			this.pfxFileGroup.Name = "Bf";
			this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
			this.pfxFileGroup.TabIndex = 0;
			this.pfxFileGroup.TabStop = false;
			this.pfxFileGroup.Text = "PFX File";
			this.pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pfxPasswordLabel.Name = "GB";
			this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxPasswordLabel.TabIndex = 3;
			this.pfxPasswordLabel.Text = "Password (Optional):";
			this.pfxFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.pfxFileTextBox.Name = "BL";
			this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.pfxFileTextBox.TabIndex = 1;
			this.pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.pfxPasswordTextBox.Name = "GG";
			this.pfxPasswordTextBox.PasswordChar = '*';
			this.pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.pfxPasswordTextBox.TabIndex = 4;
			this.pfxBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pfxBrowseButton.Name = "Bk";
			this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pfxBrowseButton.TabIndex = 2;
			this.pfxBrowseButton.Text = "Browse...";
			this.pfxBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pfxFileLabel.Name = "Go";
			this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxFileLabel.TabIndex = 0;
			this.pfxFileLabel.Text = "PFX File Location:";
			this.pfxOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pfxOpenButton.Name = "BA";
			this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pfxOpenButton.TabIndex = 5;
			this.pfxOpenButton.Text = "Open";
			this.pfxOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			this.pemTab.Controls.Add(this.pemFileGroup);
			this.pemTab.Controls.Add(this.pemKeyGroup);
			this.pemTab.Location = new System.Drawing.Point(4, 22);
			this.pemTab.Name = "y";
			this.pemTab.Size = new System.Drawing.Size(580, 290);
			this.pemTab.TabIndex = 3;
			this.pemTab.Text = "PEM";
			this.pemFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroup.Controls.Add(this.pemPasswordTextBox);
			this.pemFileGroup.Controls.Add(this.pemFileLabel);
			this.pemFileGroup.Controls.Add(this.pemOpenButton);
			this.pemFileGroup.Controls.Add(this.pemFileTextBox);
			this.pemFileGroup.Controls.Add(this.pemBrowseButton);
			this.pemFileGroup.Location = new System.Drawing.Point(3, 3);
			this.pemFileGroup.Name = "Gt";
			this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
			this.pemFileGroup.TabIndex = 0;
			this.pemFileGroup.TabStop = false;
			this.pemFileGroup.Text = "PEM File";
			this.pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pemPasswordLabel.Name = "GU";
			this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pemPasswordLabel.TabIndex = 3;
			this.pemPasswordLabel.Text = "Password (Optional):";
			this.pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.pemPasswordTextBox.Name = "Gm";
			this.pemPasswordTextBox.PasswordChar = '*';
			this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.pemPasswordTextBox.TabIndex = 4;
			this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pemFileLabel.Name = "GH";
			this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pemFileLabel.TabIndex = 0;
			this.pemFileLabel.Text = "PEM File Location:";
			this.pemOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pemOpenButton.Name = "bPEMOpen";
			this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pemOpenButton.TabIndex = 5;
			this.pemOpenButton.Text = "Open";
			this.pemOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			this.pemFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.pemFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.pemFileTextBox.Name = "Gx";
			this.pemFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.pemFileTextBox.TabIndex = 1;
			this.pemBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pemBrowseButton.Name = "bPEMBrowse";
			this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pemBrowseButton.TabIndex = 2;
			this.pemBrowseButton.Text = "Browse...";
			this.pemBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			this.pemKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pemKeyGroup.Controls.Add(this.pemKeyTextBox);
			this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.pemKeyGroup.Name = "BD";
			this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.pemKeyGroup.TabIndex = 1;
			this.pemKeyGroup.TabStop = false;
			this.pemKeyGroup.Text = "PEM-Encoded Key";
			this.pemKeyTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.pemKeyTextBox.Multiline = true;
			this.pemKeyTextBox.Name = "By";
			this.pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
			this.pemKeyTextBox.TabIndex = 0;
			this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
			this.publicKeyTab.Controls.Add(this.publicKeyGroup);
			this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.publicKeyTab.Name = "L";
			this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.publicKeyTab.TabIndex = 4;
			this.publicKeyTab.Text = "Public Key / Certificate";
			this.publicKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyDataGroup.Controls.Add(this.publicKeyDataTextBox);
			this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.publicKeyDataGroup.Name = "BV";
			this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.publicKeyDataGroup.TabIndex = 1;
			this.publicKeyDataGroup.TabStop = false;
			this.publicKeyDataGroup.Text = "Public Key Data";
			this.publicKeyDataTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
			this.publicKeyDataTextBox.Multiline = true;
			this.publicKeyDataTextBox.Name = "Br";
			this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
			this.publicKeyDataTextBox.TabIndex = 0;
			this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataModified);
			this.publicKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyGroup.Controls.Add(this.publicKeyFileTextBox);
			this.publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyGroup.Location = new System.Drawing.Point(3, 3);
			this.publicKeyGroup.Name = "Bi";
			this.publicKeyGroup.Size = new System.Drawing.Size(574, 46);
			this.publicKeyGroup.TabIndex = 0;
			this.publicKeyGroup.TabStop = false;
			this.publicKeyGroup.Text = "Public Key";
			this.publicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.publicKeyOpenButton.Name = "Bp";
			this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyOpenButton.TabIndex = 2;
			this.publicKeyOpenButton.Text = "Open";
			this.publicKeyOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			this.publicKeyFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.publicKeyFileTextBox.Name = "BQ";
			this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.publicKeyFileTextBox.TabIndex = 0;
			this.publicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.publicKeyBrowseButton.Name = "Bw";
			this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyBrowseButton.TabIndex = 1;
			this.publicKeyBrowseButton.Text = "Browse...";
			this.publicKeyBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyGroup);
			this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyDataGroup);
			this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.sshPublicKeyTab.Name = "A";
			this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.sshPublicKeyTab.TabIndex = 5;
			this.sshPublicKeyTab.Text = "SSH Public Key";
			this.sshPublicKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.sshPublicKeyDataGroup.Controls.Add(this.sshPublicKeyDataTextBox);
			this.sshPublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.sshPublicKeyDataGroup.Name = "GN";
			this.sshPublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.sshPublicKeyDataGroup.TabIndex = 1;
			this.sshPublicKeyDataGroup.TabStop = false;
			this.sshPublicKeyDataGroup.Text = "SSH Public Key Data";
			this.sshPublicKeyDataTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.sshPublicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sshPublicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
			this.sshPublicKeyDataTextBox.Multiline = true;
			this.sshPublicKeyDataTextBox.Name = "Gf";
			this.sshPublicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.sshPublicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
			this.sshPublicKeyDataTextBox.TabIndex = 0;
			this.sshPublicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnSshPublicKeyDataModified);
			this.sshPublicKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.sshPublicKeyGroup.Controls.Add(this.sshOpenButton);
			this.sshPublicKeyGroup.Controls.Add(this.sshFileTextBox);
			this.sshPublicKeyGroup.Controls.Add(this.sshBrowseButton);
			this.sshPublicKeyGroup.Location = new System.Drawing.Point(3, 3);
			this.sshPublicKeyGroup.Name = "Gk";
			this.sshPublicKeyGroup.Size = new System.Drawing.Size(574, 46);
			this.sshPublicKeyGroup.TabIndex = 0;
			this.sshPublicKeyGroup.TabStop = false;
			this.sshPublicKeyGroup.Text = "SSH Public Key";
			this.sshOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
			this.sshOpenButton.Name = "GD";
			this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.sshOpenButton.TabIndex = 2;
			this.sshOpenButton.Text = "Open";
			this.sshOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			this.sshFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.sshFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.sshFileTextBox.Name = "GL";
			this.sshFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.sshFileTextBox.TabIndex = 0;
			this.sshBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.sshBrowseButton.Name = "Gy";
			this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.sshBrowseButton.TabIndex = 1;
			this.sshBrowseButton.Text = "Browse...";
			this.sshBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.createCertificateButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tabControl.ResumeLayout(false);
			this.userStoreTab.ResumeLayout(false);
			this.userAccountGroup.ResumeLayout(false);
			this.userCertificatesGroup.ResumeLayout(false);
			this.userStoreGroup.ResumeLayout(false);
			this.systemStoreTab.ResumeLayout(false);
			this.systemCertificatesGroup.ResumeLayout(false);
			this.systemStoreGroup.ResumeLayout(false);
			this.pfxStoreTab.ResumeLayout(false);
			this.pfxCertificatesGroup.ResumeLayout(false);
			this.pfxFileGroup.ResumeLayout(false);
			this.pfxFileGroup.PerformLayout();
			this.pemTab.ResumeLayout(false);
			this.pemFileGroup.ResumeLayout(false);
			this.pemFileGroup.PerformLayout();
			this.pemKeyGroup.ResumeLayout(false);
			this.pemKeyGroup.PerformLayout();
			this.publicKeyTab.ResumeLayout(false);
			this.publicKeyDataGroup.ResumeLayout(false);
			this.publicKeyDataGroup.PerformLayout();
			this.publicKeyGroup.ResumeLayout(false);
			this.publicKeyGroup.PerformLayout();
			this.sshPublicKeyTab.ResumeLayout(false);
			this.sshPublicKeyDataGroup.ResumeLayout(false);
			this.sshPublicKeyDataGroup.PerformLayout();
			this.sshPublicKeyGroup.ResumeLayout(false);
			this.sshPublicKeyGroup.PerformLayout();
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// The current choice from any tab. List clicks, SelectCertificate and the Show methods set
		/// it, and Clear or emptied key text sets it to null.
		/// </summary>
		private CertificateInfo selectedCertificate;
		private CertificateEnrollment enrollment;
		private UserAccountStore userAccounts;
		/// <summary>
		/// Scratch buffer filled only through listener method X. LoadCertificates empties it before
		/// and after calling U, so only entries added while U runs reach the list.
		/// </summary>
		private System.Collections.ArrayList certificates = new System.Collections.ArrayList();
		/// <summary>
		/// Same pattern for store names, filled through YT and emptied around the calls in
		/// LoadStoreNames.
		/// </summary>
		private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
		/// <summary>
		/// False only for mode 1. Any other mode hides the public and SSH tabs, filters
		/// certificates in X and changes the PEM browse filter.
		/// </summary>
		private bool privateKeyMode;
		public CertificateSelectorForm(int mode) : base() {
			// Mode 1 keeps every tab and selects the user store tab; mode 2 keeps the system,
			// user, PFX and PEM tabs; mode 3 keeps only the system store tab.
			privateKeyMode = !(mode == 1);
			// InitializeComponent must run first because the tab removals and tab selection below
			// use the controls it creates.
			InitializeComponent();
			this.enrollment = new CertificateEnrollment(this, this);
			this.userAccounts = new UserAccountStore();
			if (this.privateKeyMode) {
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tabControl.TabPages.Remove(this.publicKeyTab);
				this.tabControl.TabPages.Remove(this.sshPublicKeyTab);
				if (mode == 3) {
					this.tabControl.TabPages.Remove(this.pemTab);
					this.tabControl.TabPages.Remove(this.pfxStoreTab);
					this.tabControl.TabPages.Remove(this.userStoreTab);
				}
				this.tabControl.SelectedTab = this.systemStoreTab;
			} else {
				this.tabControl.SelectedTab = this.userStoreTab;
			}
			// Called directly because assigning SelectedTab raises no SelectedIndexChanged when
			// that tab is already selected, as with the system tab at index 0, so the first store
			// list would otherwise not load.
			this.OnTabChanged(null, null);
		}
		
		private void OnClearClick(object sender, System.EventArgs e) {
			// Clears the selection in all three certificate lists and drops the chosen
			// certificate; the key text boxes on the other tabs keep their content.
			this.systemCertificatesList.SelectedItems.Clear();
			this.userCertificatesList.SelectedItems.Clear();
			this.pfxCertificatesList.SelectedItems.Clear();
			this.selectedCertificate = null;
			this.clearButton.Enabled = false;
		}
		private void OnTabChanged(object sender, System.EventArgs e) {
			// OK is disabled on every tab switch and comes back only when something on the new tab
			// is chosen, including the automatic first-row pick when a store loads.
			this.okButton.Enabled = false;
			this.createCertificateButton.Visible = false;
			if (this.tabControl.SelectedTab == this.systemStoreTab) {
				// Only the system store tab shows the create button; OnCreateCertificateClick
				// writes into the store chosen in systemStoreCombo.
				this.createCertificateButton.Visible = true;
				this.LoadStoreNames(1, this.systemStoreCombo);
			} else if (this.tabControl.SelectedTab == this.userStoreTab) {
				this.LoadUserStores();
			}
		}
		/// <summary>
		/// Left empty, so the form ignores this notification, as it does for o and FR.
		/// </summary>
		void ICertificateListener.m(byte[] a, string b, string h, string l, int n, int s) {
		}
		void ICertificateListener.X(byte[] a, string b, string h, string l, bool n) {
			// In private-key mode an entry is kept only when n is true; in public mode every call
			// adds one, built from the enrollment's P, A and t values together with b.
			if (!this.privateKeyMode || n) {
				this.certificates.Add(new CertificateInfo(this.enrollment.P(), this.enrollment.A(), this.enrollment.t(), b));
			}
		}
		void ICertificateListener.o(string a, int b, string h, int l) {
		}
		void ICertificateListener.FR(int a, string b) {
		}
		/// <summary>
		/// Each reported name is appended; LoadStoreNames copies the buffer into a combo and then
		/// clears it.
		/// </summary>
		void ICertificateListener.YT(string a) {
			this.storeNames.Add(a);
		}
		protected CertificateInfo SelectedCertificate {
			get {
				CertificateInfo current = this.selectedCertificate;
				return current;
			}
			// Restoring takes two passes: first the tab for the kind returned by r() is selected
			// and OnTabChanged reloads its stores, then the store, file or key data is put back
			// and the matching row selected. Kinds other than 0, 1, 2, 6, 8, 9 and 10 leave the
			// tab as it is, and null goes to the system tab. Any exception is shown in a message
			// box and does not propagate.
			set {
				try {
					if (value != null) {
						switch (value.r()) {
							case 0:
								this.tabControl.SelectedTab = this.userStoreTab;
								break;
							case 1:
								this.tabControl.SelectedTab = this.systemStoreTab;
								break;
							case 2:
								this.tabControl.SelectedTab = this.pfxStoreTab;
								break;
							case 6:
								this.tabControl.SelectedTab = this.pemTab;
								break;
							case 8:
							case 9:
								this.tabControl.SelectedTab = this.publicKeyTab;
								break;
							case 10:
								this.tabControl.SelectedTab = this.sshPublicKeyTab;
								break;
						}
					} else {
						this.tabControl.SelectedTab = this.systemStoreTab;
					}
					// Called even when the tab did not change, so the store lists are fresh before
					// a row is looked up; this also turns off OK until a row is matched.
					this.OnTabChanged(null, null);
					if (value != null) {
						switch (value.r()) {
							case 0:
								// Setting SelectedItem raises SelectedIndexChanged, which opens
								// that store and loads its list before SelectCertificate searches
								// it; if the name was already selected no event fires, but
								// OnTabChanged has just loaded that store's list.
								this.userStoreCombo.SelectedItem = CertificateFormatter.V(value.N());
								this.SelectCertificate(this.userCertificatesList, value);
								break;
							case 1:
								this.systemStoreCombo.SelectedItem = CertificateFormatter.V(value.N());
								this.SelectCertificate(this.systemCertificatesList, value);
								break;
							case 2:
								this.pfxFileTextBox.Text = CertificateFormatter.V(value.N());
								this.pfxPasswordTextBox.Text = value.k();
								// A PFX store has no combo entry, so the file is reopened with the
								// saved password and its list rebuilt here before the row can be
								// matched.
								this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
								this.LoadCertificates(this.pfxCertificatesList);
								this.SelectCertificate(this.pfxCertificatesList, value);
								break;
							case 6:
								this.ShowPemCertificate(value);
								break;
							case 8:
							case 9:
								this.ShowPublicKey(value);
								break;
							case 10:
								this.ShowSshPublicKey(value);
								break;
						}
					}
				} catch (System.Exception e) {
					System.Windows.Forms.MessageBox.Show(this, e.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}
		private void LoadUserStores() {
			System.String domain = System.Environment.UserDomainName;
			System.String user = System.Environment.UserName;
			// With an empty domain name the label shows just the user name, otherwise domain,
			// backslash, user.
			if (domain.Length > 0) {
				this.userAccountLabel.Text = (domain + ("\\" + user));
			} else {
				this.userAccountLabel.Text = user;
			}
			this.LoadStoreNames(0, this.userStoreCombo);
		}
		private void LoadStoreNames(int storeType, System.Windows.Forms.ComboBox combo) {
			// Both the buffer and the combo start empty, so names from the other store type never
			// carry over.
			this.storeNames.Clear();
			combo.Items.Clear();
			// Type 0 calls f and type 1 calls D after W; any other value only calls W, which
			// leaves storeNames and the combo empty.
			enrollment.W(storeType);
			switch (storeType) {
				case 0:
					enrollment.f();
					break;
				case 1:
					enrollment.D();
					break;
			}
			foreach (System.String storeName in this.storeNames) {
				combo.Items.Add(storeName);
			}
			if (combo.Items.Count > 0) {
				// Selecting index 0 raises SelectedIndexChanged, whose handler opens that store
				// and loads its certificate list; with no names the list is left as it was.
				combo.SelectedIndex = 0;
			}
			this.storeNames.Clear();
		}
		/// <summary>
		/// Calls W, J and L in that order with the type, the password and the store text converted
		/// by CertificateFormatter.AM; system and user stores pass an empty password.
		/// </summary>
		private void OpenStore(int storeType, System.String store, System.String password) {
			enrollment.W(storeType);
			enrollment.J(password);
			enrollment.L(CertificateFormatter.AM(store));
		}
		private void OnUserStoreChanged(object sender, System.EventArgs e) {
			// The sender's SelectedItem is the store name; the cast yields null when nothing is
			// selected.
			this.OpenStore(0, ((System.String)(((System.Windows.Forms.ComboBox)sender).SelectedItem)), "");
			this.LoadCertificates(this.userCertificatesList);
		}
		private void OnSystemStoreChanged(object sender, System.EventArgs e) {
			this.OpenStore(1, ((System.String)(((System.Windows.Forms.ComboBox)sender).SelectedItem)), "");
			this.LoadCertificates(this.systemCertificatesList);
		}
		private void LoadCertificates(System.Windows.Forms.ListView list) {
			// The list is rebuilt from scratch. Each CertificateInfo gathered in the buffer
			// becomes a row whose three columns come from Ge, GD and formatted GV in that order,
			// with the object itself in Tag, which the click and match handlers read back.
			list.Items.Clear();
			list.Focus();
			this.certificates.Clear();
			enrollment.U();
			foreach (CertificateInfo certificate in this.certificates) {
				System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
				item.Text = certificate.Ge();
				item.SubItems.Add(certificate.GD());
				item.SubItems.Add(FormatDate(certificate.GV()));
				item.Tag = certificate;
				list.Items.Add(item);
			}
			// Emptied again so the buffer keeps no CertificateInfo references between loads.
			this.certificates.Clear();
			if (list.Items.Count > 0) {
				// The first row is chosen automatically, which enables OK and Clear whenever the
				// store has at least one certificate.
				this.SelectCertificate(list, ((CertificateInfo)(list.Items[0].Tag)));
			}
		}
		private void OnCertificateListClick(object sender, System.EventArgs e) {
			// Click is shared by all three lists, and the sender tells which one; a click that
			// leaves nothing selected changes nothing.
			System.Windows.Forms.ListView list = (sender as System.Windows.Forms.ListView);
			if (list != null && list.SelectedItems.Count > 0) {
				this.selectedCertificate = ((CertificateInfo)(list.SelectedItems[0].Tag));
				// The choice is also handed to the enrollment through the one-argument U overload.
				enrollment.U(this.selectedCertificate);
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
		}
		private void SelectCertificate(System.Windows.Forms.ListView list, CertificateInfo certificate) {
			// Rows are matched by comparing Ge values with CertificateFormatter.lH. Since
			// MultiSelect is off, when several rows match the last one stays selected and becomes
			// selectedCertificate; with no match the earlier selectedCertificate and button states
			// remain.
			list.SelectedItems.Clear();
			list.Focus();
			foreach (System.Windows.Forms.ListViewItem item in list.Items) {
				CertificateInfo candidate = ((CertificateInfo)(item.Tag));
				if (CertificateFormatter.lH(certificate.Ge(), candidate.Ge())) {
					item.Selected = true;
					item.Focused = true;
					this.selectedCertificate = candidate;
					this.clearButton.Enabled = (this.okButton.Enabled = true);
				}
			}
		}
		private void OnBrowseClick(object sender, System.EventArgs e) {
			// The sender picks the file filter; the PEM browse button falls to the last two
			// branches, where private-key mode offers only private key files.
			if (sender == this.pfxBrowseButton) {
				this.BrowseForFile(this.pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			} else if (sender == this.publicKeyBrowseButton) {
				this.BrowseForFile(this.publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			} else if (sender == this.sshBrowseButton) {
				this.BrowseForFile(this.sshFileTextBox, "SSH Public Key Files (*)|*");
			} else if (this.privateKeyMode) {
				this.BrowseForFile(this.pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			} else {
				this.BrowseForFile(this.pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}
		private void BrowseForFile(System.Windows.Forms.TextBox target, System.String filter) {
			// Each filter gets an All Files entry appended; cancelling the dialog leaves the text
			// box unchanged.
			this.openFileDialog.Filter = (filter + "|All Files (*.*)|*.*");
			if (this.openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				target.Text = this.openFileDialog.FileName;
			}
		}
		private void ShowPemCertificate(CertificateInfo certificate) {
			// Shows the file name and password, then GA text in the key box; when O gives
			// non-empty text it is appended after a CRLF.
			this.pemFileTextBox.Text = CertificateFormatter.V(certificate.N());
			this.pemPasswordTextBox.Text = certificate.k();
			this.pemKeyTextBox.Text = certificate.GA();
			System.String publicKey = CertificateFormatter.V(certificate.O());
			if (publicKey.Length > 0) {
				System.Windows.Forms.TextBox keyBox = this.pemKeyTextBox;
				keyBox.Text = (keyBox.Text + ("\r\n" + publicKey));
			}
			this.selectedCertificate = certificate;
			this.clearButton.Enabled = (this.okButton.Enabled = true);
		}
		private void OnPublicKeyDataModified(object sender, System.EventArgs e) {
			// ModifiedChanged fires only when Modified flips, so this runs on the first user edit
			// after each reset. ShowPublicKey resets Modified, so every further edit is parsed
			// again. Empty text clears the choice and disables OK.
			if (this.publicKeyDataTextBox.Modified) {
				try {
					System.String data = this.publicKeyDataTextBox.Text;
					if (data.Length == 0) {
						this.ShowPublicKey(null);
					} else {
						this.ShowPublicKey(new CertificateInfo(CertificateFormatter.AM(data)));
					}
				} catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					// Modified is reset on a parse error too, so the next edit tries again.
					this.publicKeyDataTextBox.Modified = false;
				}
			}
		}
		private void ShowPublicKey(CertificateInfo certificate) {
			if (certificate != null) {
				// Kind 8 shows the file name from N and the data from O; any other kind clears the
				// file box and shows N as the data.
				if (certificate.r() == 8) {
					this.publicKeyFileTextBox.Text = CertificateFormatter.V(certificate.N());
					this.publicKeyDataTextBox.Text = CertificateFormatter.V(certificate.O());
				} else {
					this.publicKeyFileTextBox.Text = "";
					this.publicKeyDataTextBox.Text = CertificateFormatter.V(certificate.N());
				}
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			} else {
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			// Resetting Modified re-arms ModifiedChanged for the next user edit.
			this.publicKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}
		private void OnSshPublicKeyDataModified(object sender, System.EventArgs e) {
			if (this.sshPublicKeyDataTextBox.Modified) {
				try {
					System.String data = this.sshPublicKeyDataTextBox.Text;
					if (data.Length == 0) {
						this.ShowSshPublicKey(null);
					} else {
						// Typed SSH data is built as kind 10 with an empty password and the same
						// "*" last argument that OnOpenClick uses for an SSH file.
						this.ShowSshPublicKey(new CertificateInfo(10, CertificateFormatter.AM(data), "", "*"));
					}
				} catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					this.sshPublicKeyDataTextBox.Modified = false;
				}
			}
		}
		private void ShowSshPublicKey(CertificateInfo certificate) {
			if (certificate != null) {
				// The text box is rewritten with the text V produces from O, which replaces what
				// the user typed.
				this.sshPublicKeyDataTextBox.Text = CertificateFormatter.V(certificate.O());
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			} else {
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.sshPublicKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}
		private void OnOpenClick(object sender, System.EventArgs e) {
			try {
				// The sender chooses the source. PFX reloads the file's list, while PEM, public
				// key and SSH each build one CertificateInfo from the file box; any failure is
				// reported in a single message box.
				if (sender == this.pfxOpenButton) {
					this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
					this.LoadCertificates(this.pfxCertificatesList);
				} else if (sender == this.pemOpenButton) {
					this.ShowPemCertificate(new CertificateInfo(6, this.pemFileTextBox.Text, this.pemPasswordTextBox.Text, "*"));
				} else if (sender == this.publicKeyOpenButton) {
					this.ShowPublicKey(new CertificateInfo(this.publicKeyFileTextBox.Text));
				} else if (sender == this.sshOpenButton) {
					this.ShowSshPublicKey(new CertificateInfo(10, this.sshFileTextBox.Text, "", "*"));
				}
			} catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		private void OnChangeUserClick(object sender, System.EventArgs e) {
			try {
				UserPickerDialog dialog = new UserPickerDialog();
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
					// The account from the dialog goes to userAccounts before the user stores
					// reload; the label is still rebuilt from Environment.UserDomainName and
					// UserName.
					this.userAccounts.U(dialog.D(), dialog.k());
					this.LoadUserStores();
				}
			} catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}
		private void OnCreateCertificateClick(object sender, System.EventArgs e) {
			// Windows versions with major number 5 or lower get only a message; creation runs on
			// later ones.
			if (System.Environment.OSVersion.Version.Major <= 5) {
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID \'1.3.6.1.5.5.7.3.1\'.");
			} else {
				try {
				// A separate CertificateEnrollment, built with null and a fresh object, does the
				// creation; the form's own enrollment is used again only when the list reloads.
				CertificateEnrollment creator = new CertificateEnrollment(null, new object());
				// The setting is switched to false for the creation steps and back to true after P
				// returns.
				creator.S("UsePlatformSecurityAPI=false");
				creator.U(new CertificateInfo());
				creator.L().A("1.3.6.1.5.5.7.3.1");
				// Store type 1 is the same type OnSystemStoreChanged uses for system stores.
				creator.W(1);
				// The target store comes from the system store combo. With nothing selected in it,
				// SelectedItem is null.
				creator.L(CertificateFormatter.AA((System.String)(this.systemStoreCombo.SelectedItem)));
				creator.V(1825);
				creator.P("sha256");
				// The serial is four random bytes read as an Int32 with the sign bit masked off,
				// so it falls in 0 to 2147483647; bytes FF FF FF FF read as -1 and become
				// 2147483647.
				byte[] serialBytes = new byte[4];
				using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
					rng.GetBytes(serialBytes);
				}
				creator.P("CN=MelmeTroServer", System.BitConverter.ToInt32(serialBytes, 0) & System.Int32.MaxValue);
				creator.S("UsePlatformSecurityAPI=true");
				// The list is rebuilt through the form's own enrollment, and if it has rows the
				// one whose Ge matches creator.L() is selected.
				this.LoadCertificates(this.systemCertificatesList);
				if ((this.systemCertificatesList.Items.Count > 0)) {
					this.SelectCertificate(this.systemCertificatesList, creator.L());
				}
				} catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}
	
		/// <summary>
		/// The invariant culture gives FormatDate fixed English month abbreviations, whatever the
		/// user's regional settings.
		/// </summary>
		private static System.IFormatProvider InvariantFormat = System.Globalization.CultureInfo.InvariantCulture;
	}
}
