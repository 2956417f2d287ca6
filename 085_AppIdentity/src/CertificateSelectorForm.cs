/*
 * Dialog for choosing a certificate or key from up to six tabs: the system and user certificate
 * stores, a PFX file, a PEM file, a public key or certificate file, and an SSH public key.
 * Changing the tab or the store calls into certificateManager. The ICertificateCallback methods M
 * and qg are the only code that adds to loadedCertificates and loadedStoreNames; the form copies
 * those lists into list views and combo boxes and then empties them. Each tab's handlers end by
 * putting the chosen CertificateEntry in selectedEntry and enabling OK and Clear. Callers read the
 * choice with GetSelectedEntry or preset it with SetSelectedEntry, and the constructor's mode
 * decides which tabs remain and whether entries without a private key are skipped.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Text;

namespace App.Identity
{
    /// <summary>
    /// A dialog that allows a user to select a certificate.
    /// </summary>
    internal class CertificateSelectorForm : Form, ICertificateCallback
    {
        #region Designer Controls

        /// <summary>
        /// Controls of the six tabs. Every list view shares OnCertificateClick, every Browse button
        /// shares OnBrowseClick and every Open button shares OnOpenClick; those handlers tell the
        /// tabs apart by comparing sender with these fields.
        /// </summary>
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
        private System.Windows.Forms.ListView systemCertificatesListView;
        private System.Windows.Forms.ColumnHeader systemIssuedToColumn;
        private System.Windows.Forms.ColumnHeader systemIssuedByColumn;
        private System.Windows.Forms.ColumnHeader systemExpirationColumn;
        private System.Windows.Forms.GroupBox userCertificatesGroupBox;
        private System.Windows.Forms.ListView userCertificatesListView;
        private System.Windows.Forms.ColumnHeader userIssuedToColumn;
        private System.Windows.Forms.ColumnHeader userIssuedByColumn;
        private System.Windows.Forms.ColumnHeader userExpirationColumn;
        private System.Windows.Forms.GroupBox userStoreGroupBox;
        private System.Windows.Forms.ComboBox userStoreComboBox;
        private System.Windows.Forms.GroupBox userAccountGroupBox;
        private System.Windows.Forms.GroupBox pfxCertificatesGroupBox;
        private System.Windows.Forms.ListView pfxCertificatesListView;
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
        private System.Windows.Forms.GroupBox sshPublicKeyDataGroupBox;
        private System.Windows.Forms.TextBox sshPublicKeyDataTextBox;
        private System.Windows.Forms.GroupBox sshPublicKeyGroupBox;
        private System.Windows.Forms.Button sshOpenButton;
        private System.Windows.Forms.Button sshBrowseButton;
        private System.Windows.Forms.TextBox sshFileTextBox;

        /// <summary>
        /// Builds the controls and wires their events. OK starts disabled and is enabled only by
        /// the handlers once an entry is chosen. OK and Cancel carry DialogResult values, so either
        /// one closes the dialog. The tab control's SelectedIndexChanged handler is attached only
        /// after SelectedIndex is set, so building the form does not load any store.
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
    this.userCertificatesListView = new System.Windows.Forms.ListView();
    this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
    this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
    this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
    this.userStoreGroupBox = new System.Windows.Forms.GroupBox();
    this.userStoreComboBox = new System.Windows.Forms.ComboBox();
    this.systemStoreTab = new System.Windows.Forms.TabPage();
    this.systemCertificatesGroupBox = new System.Windows.Forms.GroupBox();
    this.systemCertificatesListView = new System.Windows.Forms.ListView();
    this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
    this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
    this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
    this.systemStoreGroupBox = new System.Windows.Forms.GroupBox();
    this.systemStoreComboBox = new System.Windows.Forms.ComboBox();
    this.pfxStoreTab = new System.Windows.Forms.TabPage();
    this.pfxCertificatesGroupBox = new System.Windows.Forms.GroupBox();
    this.pfxCertificatesListView = new System.Windows.Forms.ListView();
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
    this.sshPublicKeyDataGroupBox = new System.Windows.Forms.GroupBox();
    this.sshPublicKeyDataTextBox = new System.Windows.Forms.TextBox();
    this.sshPublicKeyGroupBox = new System.Windows.Forms.GroupBox();
    this.sshOpenButton = new System.Windows.Forms.Button();
    this.sshFileTextBox = new System.Windows.Forms.TextBox();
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
    this.sshPublicKeyDataGroupBox.SuspendLayout();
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
    this.clearButton.Click += new System.EventHandler(this.OnClearClick);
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
    this.createCertificateButton.Click += new System.EventHandler(this.OnCreateCertificateClick);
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
    this.storeTabControl.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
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
    this.changeUserButton.Click += new System.EventHandler(this.OnChangeUserClick);
    // 
    // userCertificatesGroupBox
    // 
    this.userCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
    this.userCertificatesGroupBox.Controls.Add(this.userCertificatesListView);
    this.userCertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
    this.userCertificatesGroupBox.Name = "userCertificatesGroupBox";
    this.userCertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
    this.userCertificatesGroupBox.TabIndex = 2;
    this.userCertificatesGroupBox.TabStop = false;
    this.userCertificatesGroupBox.Text = "Certificates";
    // 
    // userCertificatesListView
    // 
    this.userCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
    this.userCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.userIssuedToColumn,
            this.userIssuedByColumn,
            this.userExpirationColumn});
    this.userCertificatesListView.Location = new System.Drawing.Point(6, 19);
    this.userCertificatesListView.Name = "userCertificatesListView";
    this.userCertificatesListView.MultiSelect = false;
    this.userCertificatesListView.HideSelection = false;
    this.userCertificatesListView.FullRowSelect = true;
    this.userCertificatesListView.Size = new System.Drawing.Size(562, 207);
    this.userCertificatesListView.TabIndex = 0;
    this.userCertificatesListView.View = System.Windows.Forms.View.Details;
    this.userCertificatesListView.Click += new System.EventHandler(this.OnCertificateClick);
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
    this.userStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreChanged);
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
    this.systemCertificatesGroupBox.Controls.Add(this.systemCertificatesListView);
    this.systemCertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
    this.systemCertificatesGroupBox.Name = "systemCertificatesGroupBox";
    this.systemCertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
    this.systemCertificatesGroupBox.TabIndex = 1;
    this.systemCertificatesGroupBox.TabStop = false;
    this.systemCertificatesGroupBox.Text = "Certificates";
    // 
    // systemCertificatesListView
    // 
    this.systemCertificatesListView.AllowColumnReorder = true;
    this.systemCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
    this.systemCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.systemIssuedToColumn,
            this.systemIssuedByColumn,
            this.systemExpirationColumn});
    this.systemCertificatesListView.Location = new System.Drawing.Point(6, 19);
    this.systemCertificatesListView.Name = "systemCertificatesListView";
    this.systemCertificatesListView.MultiSelect = false;
    this.systemCertificatesListView.HideSelection = false;
    this.systemCertificatesListView.FullRowSelect = true;
    this.systemCertificatesListView.Size = new System.Drawing.Size(562, 207);
    this.systemCertificatesListView.TabIndex = 0;
    this.systemCertificatesListView.View = System.Windows.Forms.View.Details;
    this.systemCertificatesListView.Click += new System.EventHandler(this.OnCertificateClick);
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
    this.systemStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.systemStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
    this.systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
    this.systemStoreComboBox.Name = "systemStoreComboBox";
    this.systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
    this.systemStoreComboBox.TabIndex = 0;
    this.systemStoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.systemStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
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
    this.pfxCertificatesGroupBox.Controls.Add(this.pfxCertificatesListView);
    this.pfxCertificatesGroupBox.Location = new System.Drawing.Point(3, 83);
    this.pfxCertificatesGroupBox.Name = "pfxCertificatesGroupBox";
    this.pfxCertificatesGroupBox.Size = new System.Drawing.Size(574, 204);
    this.pfxCertificatesGroupBox.TabIndex = 1;
    this.pfxCertificatesGroupBox.TabStop = false;
    this.pfxCertificatesGroupBox.Text = "Certificates";
    // 
    // pfxCertificatesListView
    // 
    this.pfxCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
    this.pfxCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pfxIssuedToColumn,
            this.pfxIssuedByColumn,
            this.pfxExpirationColumn});
    this.pfxCertificatesListView.Location = new System.Drawing.Point(6, 19);
    this.pfxCertificatesListView.Name = "pfxCertificatesListView";
    this.pfxCertificatesListView.MultiSelect = false;
    this.pfxCertificatesListView.HideSelection = false;
    this.pfxCertificatesListView.FullRowSelect = true;
    this.pfxCertificatesListView.Size = new System.Drawing.Size(562, 179);
    this.pfxCertificatesListView.TabIndex = 0;
    this.pfxCertificatesListView.View = System.Windows.Forms.View.Details;
    this.pfxCertificatesListView.Click += new System.EventHandler(this.OnCertificateClick);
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
    this.pfxFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.pfxFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.pfxBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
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
    this.pfxOpenButton.Click += new System.EventHandler(this.OnOpenClick);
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
    this.pemFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.pemOpenButton.Click += new System.EventHandler(this.OnOpenClick);
    // 
    // pemFileTextBox
    // 
    this.pemFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.pemBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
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
    this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataChanged);
    // 
    // publicKeyGroupBox
    // 
    this.publicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.publicKeyOpenButton.Click += new System.EventHandler(this.OnOpenClick);
    // 
    // publicKeyFileTextBox
    // 
    this.publicKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
    this.publicKeyBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
    // 
    // sshPublicKeyTab
    // 
    this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyGroupBox);
    this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyDataGroupBox);
    this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
    this.sshPublicKeyTab.Name = "sshPublicKeyTab";
    this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
    this.sshPublicKeyTab.TabIndex = 5;
    this.sshPublicKeyTab.Text = "SSH Public Key";
    // 
    // sshPublicKeyDataGroupBox
    // 
    this.sshPublicKeyDataGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
    this.sshPublicKeyDataGroupBox.Controls.Add(this.sshPublicKeyDataTextBox);
    this.sshPublicKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
    this.sshPublicKeyDataGroupBox.Name = "sshPublicKeyDataGroupBox";
    this.sshPublicKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
    this.sshPublicKeyDataGroupBox.TabIndex = 1;
    this.sshPublicKeyDataGroupBox.TabStop = false;
    this.sshPublicKeyDataGroupBox.Text = "SSH Public Key Data";
    // 
    // sshPublicKeyDataTextBox
    // 
    this.sshPublicKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
    this.sshPublicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    this.sshPublicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
    this.sshPublicKeyDataTextBox.Multiline = true;
    this.sshPublicKeyDataTextBox.Name = "sshPublicKeyDataTextBox";
    this.sshPublicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
    this.sshPublicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
    this.sshPublicKeyDataTextBox.TabIndex = 0;
    this.sshPublicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnSshPublicKeyDataChanged);
    // 
    // sshPublicKeyGroupBox
    // 
    this.sshPublicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
    this.sshPublicKeyGroupBox.Controls.Add(this.sshOpenButton);
    this.sshPublicKeyGroupBox.Controls.Add(this.sshFileTextBox);
    this.sshPublicKeyGroupBox.Controls.Add(this.sshBrowseButton);
    this.sshPublicKeyGroupBox.Location = new System.Drawing.Point(3, 3);
    this.sshPublicKeyGroupBox.Name = "sshPublicKeyGroupBox";
    this.sshPublicKeyGroupBox.Size = new System.Drawing.Size(574, 46);
    this.sshPublicKeyGroupBox.TabIndex = 0;
    this.sshPublicKeyGroupBox.TabStop = false;
    this.sshPublicKeyGroupBox.Text = "SSH Public Key";
    // 
    // sshOpenButton
    // 
    this.sshOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
    this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
    this.sshOpenButton.Name = "sshOpenButton";
    this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
    this.sshOpenButton.TabIndex = 2;
    this.sshOpenButton.Text = "Open";
    this.sshOpenButton.Click += new System.EventHandler(this.OnOpenClick);
    // 
    // sshFileTextBox
    // 
    this.sshFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
    this.sshFileTextBox.Location = new System.Drawing.Point(6, 19);
    this.sshFileTextBox.Name = "sshFileTextBox";
    this.sshFileTextBox.Size = new System.Drawing.Size(400, 20);
    this.sshFileTextBox.TabIndex = 0;
    // 
    // sshBrowseButton
    // 
    this.sshBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
    this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
    this.sshBrowseButton.Name = "sshBrowseButton";
    this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
    this.sshBrowseButton.TabIndex = 1;
    this.sshBrowseButton.Text = "Browse...";
    this.sshBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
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
    this.sshPublicKeyDataGroupBox.ResumeLayout(false);
    this.sshPublicKeyDataGroupBox.PerformLayout();
    this.sshPublicKeyGroupBox.ResumeLayout(false);
    this.sshPublicKeyGroupBox.PerformLayout();
    this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Clears the selection in the three certificate list views and drops selectedEntry, so
        /// GetSelectedEntry returns null afterwards. The OK button's state is left as it was.
        /// </summary>
        private void OnClearClick(object sender, EventArgs args)
        {
            systemCertificatesListView.SelectedItems.Clear();
            userCertificatesListView.SelectedItems.Clear();
            pfxCertificatesListView.SelectedItems.Clear();

            this.selectedEntry = null;

            clearButton.Enabled = false;
        }

        /// <summary>
        /// Shown in the User Account group box on the user store tab; LoadUserStores sets the label
        /// text and OnChangeUserClick handles the button.
        /// </summary>
        private Label currentUserLabel;
        private Button changeUserButton;

        /// <summary>
        /// OK is disabled on every tab switch, but selectedEntry is kept. Only the system tab shows
        /// the create button. The system and user tabs reload their store names each time they are
        /// shown, and that reload in turn reloads the certificate list.
        /// </summary>
        private void OnTabChanged(object sender, EventArgs args)
        {
            okButton.Enabled = false;
            createCertificateButton.Visible = false;

            if (storeTabControl.SelectedTab == systemStoreTab)
            {
                createCertificateButton.Visible = true;
                // Store type 1 is the system store. The same number is passed to OpenStore and
                // appears as entry.dO() in SetSelectedEntry.
                LoadStoreNames(1, systemStoreComboBox);
            }
            else if (storeTabControl.SelectedTab == userStoreTab)
            {
                LoadUserStores();
            }
        }

        #region ICertificateCallback Members

        void ICertificateCallback.q(byte[] data, string subject, string issuer, string details, int first, int second)
        {

        }

        /// <summary>
        /// Adds an entry unless privateKeyMode is on and the certificate has no private key. In
        /// public key mode every certificate is added; in private key mode only those with
        /// hasPrivateKey set are added. The entry is built from certificateManager's A, v and Q
        /// values together with the subject.
        /// </summary>
        void ICertificateCallback.M(byte[] data, string subject, string issuer, string details, bool hasPrivateKey)
        {
            if (!(this.privateKeyMode && !hasPrivateKey))
            {
                loadedCertificates.Add(new CertificateEntry(certificateManager.A(), certificateManager.v(), certificateManager.Q(), subject));
            }
        }

        void ICertificateCallback.J(string text, int code, string message, int flags)
        {

        }

        void ICertificateCallback.Pf(int code, string message)
        {

        }

        /// <summary>
        /// Collects store names into loadedStoreNames, which LoadStoreNames reads and then clears.
        /// </summary>
        void ICertificateCallback.qg(string storeName)
        {
            this.loadedStoreNames.Add(storeName);
        }

        #endregion

        /// <summary>
        /// Returns the entry chosen on whichever tab set it last, or null if nothing is chosen or
        /// Clear was pressed.
        /// </summary>
        protected CertificateEntry GetSelectedEntry()
        {
            CertificateEntry entry = selectedEntry;

            return entry;
        }

        /// <summary>
        /// Restores the dialog to show a given entry, in two passes: first it picks the tab that
        /// matches entry.dO(), then it reloads that tab's source and selects the entry. Any
        /// exception is shown in a message box and the dialog stays open.
        /// </summary>
        protected void SetSelectedEntry(CertificateEntry entry)
        {
            try
            {
                if (entry != null)
                {
                    // The numbers match the store types used elsewhere in this form: 0 is user, 1
                    // is system, 2 is PFX, 6 is PEM, 8 and 9 are public key, and 10 is SSH. Any
                    // other value leaves the current tab unchanged.
                    switch (entry.dO())
                    {
                        case 0:
                            storeTabControl.SelectedTab = userStoreTab;
                            break;

                        case 1:
                            storeTabControl.SelectedTab = systemStoreTab;
                            break;

                        case 2:
                            storeTabControl.SelectedTab = pfxStoreTab;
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
                    // A null entry falls back to the system store tab.
                    storeTabControl.SelectedTab = systemStoreTab;
                }

                // Called directly because assigning the tab that is already selected raises no
                // change event. Without this call the store names would not be reloaded.
                OnTabChanged(null, null);

                if (entry != null)
                {
                    switch (entry.dO())
                    {
                        case 0:
                        {
                            // Setting the combo box item raises OnUserStoreChanged, which fills
                            // the list view. SelectCertificate can then find the entry among the
                            // loaded items.
                            userStoreComboBox.SelectedItem = TsJ.cb(entry.dV());
                            SelectCertificate(userCertificatesListView, entry);
                        }
                        break;

                        case 1:
                        {
                            systemStoreComboBox.SelectedItem = TsJ.cb(entry.dV());
                            SelectCertificate(systemCertificatesListView, entry);
                        }
                        break;

                        case 2:
                        {
                            pfxFileTextBox.Text = TsJ.cb(entry.dV());
                            pfxPasswordTextBox.Text = entry.dU();

                            // The PFX tab has no combo box event, so the file is opened and listed
                            // here before the entry is selected.
                            OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                            LoadCertificates(pfxCertificatesListView);
                            SelectCertificate(pfxCertificatesListView, entry);
                        }
                        break;

                        case 6:
                        {
                            ShowPemKey(entry);
                        }
                        break;

                        case 8:
                        case 9:
                        {
                            ShowPublicKey(entry);
                        }
                        break;

                        case 10:
                        {
                            ShowSshPublicKey(entry);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LoadUserStores()
        {
            string domain = Environment.UserDomainName;
            string user = Environment.UserName;

            if (domain.Length > 0)
            {
                currentUserLabel.Text = domain + "\\" + user;
            }
            else
            {
                currentUserLabel.Text = user;
            }

            LoadStoreNames(0, userStoreComboBox);
        }
           
        /// <summary>
        /// Empties loadedStoreNames and the combo box, calls certificateManager with the store
        /// type, and then calls xK for type 0 or xx for type 1. The names gathered by qg are copied
        /// into the combo box. Any other store type adds no names.
        /// </summary>
        private void LoadStoreNames(int storeType, ComboBox comboBox)
        {
            loadedStoreNames.Clear();
            comboBox.Items.Clear();

            certificateManager.v(storeType);

            switch (storeType)
            {
                case 0:
                {
                    certificateManager.xK();
                }
                break;

                case 1:
                {
                    certificateManager.xx(); 
                }
                break;
            }

            foreach (string storeName in loadedStoreNames)
            {
                comboBox.Items.Add(storeName);
            }

            // Items.Clear left the selection at -1, so setting index 0 raises SelectedIndexChanged
            // and loads that store's certificates. When the list is empty no event fires and the
            // list view keeps its old items.
            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }

            // Cleared again so names from this load cannot leak into the next one.
            loadedStoreNames.Clear();
        }

        /// <summary>
        /// Sets the store type, then the password, and then calls F with the store name converted
        /// by TsJ.cT. User and system stores are opened with an empty password.
        /// </summary>
        private void OpenStore(int storeType, string storeName, string password)
        {
            certificateManager.v(storeType);
            certificateManager.D(password);
            certificateManager.F(TsJ.cT(storeName));
        }

        private void OnUserStoreChanged(object sender, EventArgs args)
        {
            OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
            LoadCertificates(userCertificatesListView);
        }

        private void OnSystemStoreChanged(object sender, EventArgs args)
        {
            OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
            LoadCertificates(systemCertificatesListView);
        }

        /// <summary>
        /// Rebuilds the list view from the entries that M adds while xM runs. Each row shows dM, dw
        /// and the formatted dN date, and the entry itself is kept in Tag. The first row is then
        /// selected, which also sets selectedEntry and enables OK.
        /// </summary>
        private void LoadCertificates(ListView listView)
        {
            listView.Items.Clear();
            listView.Focus();
            loadedCertificates.Clear();

            certificateManager.xM();

            foreach (CertificateEntry entry in loadedCertificates)
            {
                ListViewItem item = new ListViewItem();

                item.Text = entry.dM();
                item.SubItems.Add(entry.dw());
                item.SubItems.Add(FormatDate(entry.dN()));
                item.Tag = entry;

                listView.Items.Add(item);
            }

            // Cleared after copying so M can only fill the list during a load.
            loadedCertificates.Clear();

            if (listView.Items.Count > 0)
            {
                SelectCertificate(listView, (CertificateEntry)listView.Items[0].Tag);
            }
        }

        /// <summary>
        /// Parses a two-digit day, a three-letter month name, a four-digit year and a 24-hour time,
        /// all separated as in the pattern, using the invariant culture. The result is written as a
        /// short date in the current culture. Text in any other shape makes ParseExact throw
        /// FormatException to the caller.
        /// </summary>
        private static string FormatDate(string value)
        {
            string result = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", invariantFormat).ToShortDateString();

            return result;
        }

        /// <summary>
        /// MultiSelect is off, so SelectedItems holds at most one row. A click on empty space
        /// leaves selectedEntry and the buttons unchanged.
        /// </summary>
        private void OnCertificateClick(object sender, EventArgs args)
        {
            ListView listView = sender as ListView;

            if (listView != null && listView.SelectedItems.Count > 0)
            {
                selectedEntry = (CertificateEntry)listView.SelectedItems[0].Tag;
                certificateManager.p(selectedEntry);

                clearButton.Enabled = okButton.Enabled = true;
            }
        }

        /// <summary>
        /// Matches rows by comparing dM through TsJ.Z. Because MultiSelect is off, selecting a
        /// later match deselects an earlier one, so the last matching row ends up selected and
        /// becomes selectedEntry. If nothing matches, the list has no selection and selectedEntry
        /// keeps its old value.
        /// </summary>
        private void SelectCertificate(ListView listView, CertificateEntry entry)
        {
            listView.SelectedItems.Clear();
            listView.Focus();

            foreach (ListViewItem item in listView.Items)
            {
                CertificateEntry candidate = (CertificateEntry)item.Tag;

                if (TsJ.Z(entry.dM(), candidate.dM()))
                {
                    item.Selected = true;
                    item.Focused = true;

                    selectedEntry = candidate;

                    clearButton.Enabled = okButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// The PEM Browse button is the remaining sender. Its filter depends on privateKeyMode:
        /// private key files only, or public key files with private key files as a second choice.
        /// </summary>
        private void OnBrowseClick(object sender, EventArgs args)
        {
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
                BrowseForFile(sshFileTextBox, "SSH Public Key Files (*)|*");
            }
            else
            {
                if (this.privateKeyMode)
                {
                    BrowseForFile(pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
                }
                else
                {
                    BrowseForFile(pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
                }
            }
        }

        private void BrowseForFile(TextBox target, string filter)
        {
            // Appends an all-files choice to each filter. The text box changes only when the user
            // confirms the dialog.
            openFileDialog.Filter = filter + "|All Files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                target.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Fills the PEM tab from the entry: file and password from dV and dU, and the key text
        /// from dH. When TsJ.cb(entry.dt()) is not empty, it is appended after a CRLF line break.
        /// </summary>
        private void ShowPemKey(CertificateEntry entry)
        {
            pemFileTextBox.Text = TsJ.cb(entry.dV());
            pemPasswordTextBox.Text = entry.dU();

            string pemText = entry.dH();

            pemKeyTextBox.Text = entry.dH();

            string publicKey = TsJ.cb(entry.dt());

            if (publicKey.Length > 0)
            {
                pemKeyTextBox.Text += "\r\n" + publicKey;
            }

            selectedEntry = entry;

            clearButton.Enabled = okButton.Enabled = true;
        }

        /// <summary>
        /// ModifiedChanged fires whenever Modified flips, so only the change to true, which comes
        /// from a user edit, is handled. Empty text clears the choice; any other text is parsed
        /// through TsJ.cT into a new entry.
        /// </summary>
        private void OnPublicKeyDataChanged(object sender, EventArgs args)
        {
            if (publicKeyDataTextBox.Modified)
            {
                try
                {
                    string text = publicKeyDataTextBox.Text;

                    if (text.Length == 0)
                    {
                        ShowPublicKey(null);
                    }
                    else
                    {
                        ShowPublicKey(new CertificateEntry(TsJ.cT(text)));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Resetting Modified lets the next edit raise ModifiedChanged again.
                    // selectedEntry is left as it was.
                    publicKeyDataTextBox.Modified = false;
                }
            }
        }

        /// <summary>
        /// For type 8 the file name comes from dV and the data text from dt. For other types the
        /// file box is cleared and dV is shown as the data. A null entry disables OK and Clear.
        /// Modified is reset so the text set here is not handled as a user edit.
        /// </summary>
        private void ShowPublicKey(CertificateEntry entry)
        {
            if (entry != null)
            {
                if (entry.dO() == 8)
                {
                    publicKeyFileTextBox.Text = TsJ.cb(entry.dV());
                    publicKeyDataTextBox.Text = TsJ.cb(entry.dt());
                }
                else
                {
                    publicKeyFileTextBox.Text = "";
                    publicKeyDataTextBox.Text = TsJ.cb(entry.dV());
                }

                clearButton.Enabled = okButton.Enabled = true;
            }
            else
            {
                clearButton.Enabled = okButton.Enabled = false;
            }

            publicKeyDataTextBox.Modified = false;
            selectedEntry = entry;
        }

        /// <summary>
        /// Same pattern as OnPublicKeyDataChanged. The typed text becomes a type 10 entry with an
        /// empty password and "*" as its last argument, the same form OnOpenClick builds from a
        /// file name.
        /// </summary>
        private void OnSshPublicKeyDataChanged(object sender, EventArgs args)
        {
            if (sshPublicKeyDataTextBox.Modified)
            {
                try
                {
                    string text = sshPublicKeyDataTextBox.Text;

                    if (text.Length == 0)
                    {
                        ShowSshPublicKey(null);
                    }
                    else
                    {
                        ShowSshPublicKey(new CertificateEntry(10, TsJ.cT(text), "", "*"));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    sshPublicKeyDataTextBox.Modified = false;
                }
            }
        }

        /// <summary>
        /// Shows dt in the data box; a null entry disables OK and Clear and sets selectedEntry to
        /// null.
        /// </summary>
        private void ShowSshPublicKey(CertificateEntry entry)
        {
            if (entry != null)
            {
                sshPublicKeyDataTextBox.Text = TsJ.cb(entry.dt());

                clearButton.Enabled = okButton.Enabled = true;
            }
            else
            {
                clearButton.Enabled = okButton.Enabled = false;
            }

            sshPublicKeyDataTextBox.Modified = false;
            selectedEntry = entry;
        }

        /// <summary>
        /// Dispatches on the Open button that raised the event. PFX opens store type 2 and lists
        /// its certificates; PEM, public key and SSH each build a CertificateEntry from the typed
        /// path. Errors from reading or parsing are shown in one message box.
        /// </summary>
        private void OnOpenClick(object sender, EventArgs args)
        {
            try
            {
                if (sender == pfxOpenButton)
                {
                    OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                    LoadCertificates(pfxCertificatesListView);
                }
                else
                {
                    if (sender == pemOpenButton)
                    {
                        ShowPemKey(new CertificateEntry(6, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));
                    }
                    else
                    {
                        if (sender == publicKeyOpenButton)
                        {
                            ShowPublicKey(new CertificateEntry(publicKeyFileTextBox.Text));
                        }
                        else
                        {
                            if (sender == sshOpenButton)
                            {
                                ShowSshPublicKey(new CertificateEntry(10, sshFileTextBox.Text, "", "*"));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnChangeUserClick(object sender, EventArgs args)
        {
            try
            {
                UserSelectionDialog dialog = new UserSelectionDialog();

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Passes the dialog's T and X values to userService and then reloads the user
                    // stores. The label is still filled from Environment.UserDomainName and
                    // Environment.UserName.
                    userService.j(dialog.T(), dialog.X());

                    LoadUserStores();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnCreateCertificateClick(object sender, EventArgs args)
        {
            // Refuses when the OS major version is 5 or lower and points the user to an external
            // tool instead.
            if (Environment.OSVersion.Version.Major <= 5)
            {
                MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
                return;
            }

            try
            {
            // Uses a separate generator rather than certificateManager. The key usage OID added
            // below is the TLS server authentication purpose. The option string is set to false
            // before generation and back to true afterwards.
            CertificateGenerator generator = new CertificateGenerator(null, new object());

            generator.k("UsePlatformSecurityAPI=false");
            generator.p(new CertificateEntry());

            generator.T().p("1.3.6.1.5.5.7.3.1");

            generator.v(1);
            // The new certificate goes into the system store currently picked in the combo box, as
            // store type 1.
            generator.F(TsJ.cS((string)systemStoreComboBox.SelectedItem));
            generator.R(1825);
            generator.tp("sha256");
            generator.Y("CN=MelmeTroServer", NextSerialNumber());

	        generator.k("UsePlatformSecurityAPI=true");

            // Reloads the system list so the new certificate appears, and then selects it by
            // matching dM against generator.T().
            LoadCertificates(systemCertificatesListView);

            if (systemCertificatesListView.Items.Count > 0)
            {
                SelectCertificate(systemCertificatesListView, generator.T());
            }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills four random bytes and masks off the sign bit, so the result is always between 0
        /// and 2147483647. For example, all four bytes 0xFF give -1, and -1 &amp; int.MaxValue is
        /// 2147483647.
        /// </summary>
        private static int NextSerialNumber()
        {
            byte[] buffer = new byte[4];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buffer);
            }

            return BitConverter.ToInt32(buffer, 0) & int.MaxValue;
        }

        #region Variables and Constants

        /// <summary>
        /// A reference to the selected certificate.
        /// </summary>
        private CertificateEntry selectedEntry = null;

        /// <summary>
        /// A reference to an internal utility class used to manage system and file stores.
        /// </summary>
        private CertificateGenerator certificateManager = null;

        /// <summary>
        /// A reference to an internal utility class used to manage user stores.
        /// </summary>
        private CurrentUserService userService = null;

        /// <summary>
        /// A collection of certificates that are currently loaded.
        /// </summary>
        private ArrayList loadedCertificates = new ArrayList();

        /// <summary>
        /// A collection of certificate strings that are currently loaded.
        /// </summary>
        private ArrayList loadedStoreNames = new ArrayList();

        /// <summary>
        /// Set when the constructor's mode is anything but 1. It makes M skip certificates without
        /// a private key and changes the PEM browse filter.
        /// </summary>
        private bool privateKeyMode = false;

        /// <summary>
        /// Used by FormatDate so month names are parsed the same way under every user culture.
        /// </summary>
        private static IFormatProvider invariantFormat = System.Globalization.CultureInfo.InvariantCulture;

        #endregion

        #region Constructors

        /// <summary>
        /// Mode 1 is the public key selector with all six tabs.
        /// </summary>
        public CertificateSelectorForm()
            : this(1)
        {

        }

        /// <summary>
        /// Any mode other than 1 removes the public key and SSH tabs. Mode 3 also removes the PEM,
        /// PFX and user tabs, which leaves only the system store.
        /// </summary>
        public CertificateSelectorForm(int mode)
        {
            privateKeyMode = (mode != 1);

            InitializeComponent();
            
            // Initialize the certificate manager.
            certificateManager = new CertificateGenerator(this, this);
            // certificateManager and userService must exist before SelectedTab is assigned below,
            // because that assignment can raise SelectedIndexChanged and reach OnTabChanged, which
            // uses certificateManager.
            userService = new CurrentUserService();

            if (privateKeyMode)
            {
                Name = "PrivateKeySelectorForm";
                Text = "Select a Private Key";

                storeTabControl.TabPages.Remove(publicKeyTab);
                storeTabControl.TabPages.Remove(sshPublicKeyTab);

                if (mode == 3)
                {
                    storeTabControl.TabPages.Remove(pemTab);
                    storeTabControl.TabPages.Remove(pfxStoreTab);
                    storeTabControl.TabPages.Remove(userStoreTab);
                }

                storeTabControl.SelectedTab = systemStoreTab;
            }
            else
            {
                storeTabControl.SelectedTab = userStoreTab;
            }

            // Called directly because the system tab may already be selected, and in that case no
            // change event fires to load the store names.
            OnTabChanged(null, null);
        }

        #endregion
    }
}
