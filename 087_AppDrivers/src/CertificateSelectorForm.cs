/*
 * Shows a modal dialog for picking a certificate or key from six sources: Windows system and user
 * stores, a PFX file, PEM text or a PEM file, a public key or certificate file, and an SSH public
 * key. The constructor's style argument decides which tabs stay. Switching tabs reloads store
 * names into a combo box, and choosing a store loads its certificates into a list view. The DEC
 * callbacks append to the querySource and certificates scratch lists, which RefreshCertStores and
 * RefreshCertList read after calling certificateCreator and then clear. The selection paths set
 * selectedCertificate and enable OK, GetSelectedItem returns that value, and ShowItem restores a
 * previously chosen item.
 */
using System;
using System.Collections;
using System.Windows.Forms;
namespace App.Drivers
{
internal class CertificateSelectorForm : Form, DEC
{
private static System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;

/// <summary>
/// Parses the expiry text with the invariant culture in the exact "dd-MMM-yyyy HH:mm:ss" pattern
/// and renders only the date in the current culture's short format. Any other shape throws a
/// FormatException, which reaches whoever called RefreshCertList.
/// </summary>
private static string FormatDate(string date)
{
string formatted = System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
return formatted;
}
/// <summary>
/// Holds the dialog's result. DataClick, selectCert and the three Load*UI methods set it, and
/// DataReset and a null Load*UI argument clear it back to null.
/// </summary>
private CertificateItem selectedCertificate = null;
private CertificateCreator certificateCreator = null;
private UserStore userStore = null;
/// <summary>
/// Scratch list that the DEC.o callback appends to. RefreshCertList empties it before and after
/// building rows, so entries never carry over between loads.
/// </summary>
private ArrayList certificates = new ArrayList();
/// <summary>
/// Scratch list of store names filled through DEC.Ts. RefreshCertStores empties it on both sides of
/// its creator calls.
/// </summary>
private ArrayList querySource = new ArrayList();
   
private System.Windows.Forms.Button cancelButton;
private System.Windows.Forms.Button okButton;
private System.Windows.Forms.Button clearButton;
private System.Windows.Forms.Button certCreateButton;
private System.Windows.Forms.TabControl certificateSelectorTabControl;
private System.Windows.Forms.TabPage systemStoreTab;
private System.Windows.Forms.TabPage userStoreTab;
private System.Windows.Forms.TabPage pfxStoreTab;
private System.Windows.Forms.TabPage pemStoreTab;
private System.Windows.Forms.TabPage publicKeyCertificateTab;
private System.Windows.Forms.TabPage sshPublicKeyTab;
private System.Windows.Forms.GroupBox systemStoreGroupBox;
private System.Windows.Forms.GroupBox systemStoreCertificatesGroupBox;
private System.Windows.Forms.ComboBox systemStoreNameCombobox;
private System.Windows.Forms.ListView systemStoreCertificateList;
private System.Windows.Forms.ColumnHeader systemStoreIssuedToColumn;
private System.Windows.Forms.ColumnHeader systemStoreIssuedByColumn;
private System.Windows.Forms.ColumnHeader systemStoreExpiryColumn;
private System.Windows.Forms.GroupBox userStoreCertificatesGroupBox;
private System.Windows.Forms.ListView userStoreCertificateList;
private System.Windows.Forms.ColumnHeader userStoreIssuedToColumn;
private System.Windows.Forms.ColumnHeader userStoreIssuedByColumn;
private System.Windows.Forms.ColumnHeader userStoreExpiryColumn;
private System.Windows.Forms.GroupBox userStoreGroupBox;
private System.Windows.Forms.ComboBox userStoreNameCombobox;
private System.Windows.Forms.GroupBox userStoreUserGroupBox;
private System.Windows.Forms.GroupBox pfxStoreCertificatesGroupBox;
private System.Windows.Forms.ListView pfxStoreCertificateList;
private System.Windows.Forms.ColumnHeader pfxStoreIssuedToColumn;
private System.Windows.Forms.ColumnHeader pfxStoreIssuedByColumn;
private System.Windows.Forms.ColumnHeader pfxStoreExpiryColumn;
private System.Windows.Forms.GroupBox pfxStoreGroupBox;
private System.Windows.Forms.Button pfxStoreBrowseButton;
private System.Windows.Forms.TextBox pfxStoreLocationTextbox;
private System.Windows.Forms.TextBox pfxStorePasswordTextbox;
private System.Windows.Forms.Button pfxStoreOpenButton;
private System.Windows.Forms.GroupBox pemStoreFileGroupBox;
private System.Windows.Forms.Button pemStoreOpenButton;
private System.Windows.Forms.TextBox pemStoreLocationTextbox;
private System.Windows.Forms.Button pemStoreBrowseButton;
private System.Windows.Forms.GroupBox pemStoreKeyGroupBox;
private System.Windows.Forms.TextBox pemStoreKeyTextbox;
private System.Windows.Forms.Label pemStoreFileLabel;
private System.Windows.Forms.Label pfxStoreFileLabel;
private System.Windows.Forms.Label pfxStoreLabel2;
private System.Windows.Forms.Label pemStoreFileLabel2;
private System.Windows.Forms.TextBox pemStorePassword;
private System.Windows.Forms.Button userStoreUserButton;
private System.Windows.Forms.Label userStoreUserLabel;
private System.Windows.Forms.OpenFileDialog openFileDialog1;
private System.Windows.Forms.GroupBox publicKeyGroupBox;
private System.Windows.Forms.GroupBox publicKeyDataGroupBox;
private System.Windows.Forms.TextBox publicKeyData;
private System.Windows.Forms.GroupBox sshPublicKeyDataGroupBox;
private System.Windows.Forms.TextBox sshPublicKeyData;
private System.Windows.Forms.Button publicKeyOpenButton;
private System.Windows.Forms.TextBox publicKeyLocation;
private System.Windows.Forms.GroupBox sshPublicKeyGroupBox;
private System.Windows.Forms.Button sshPublicKeyOpenButton;
private System.Windows.Forms.TextBox sshPublicKeyLocation;
private System.Windows.Forms.Button publicKeyBrowseButton;
private System.Windows.Forms.Button sshPublicKeyBrowseButton;

public CertificateSelectorForm() : this(1)
{
}
/// <summary>
/// Set once from the constructor's style and never changed afterwards. It filters DEC.o to entries
/// that have a private key, and it picks the PEM browse filter.
/// </summary>
private bool privateKeyMode = false;
/// <summary>
/// Style 1 (also the parameterless default) keeps every tab and opens on User Store. Any other
/// value enters private-key mode and removes both public-key tabs. Style 3 also removes the PEM,
/// PFX and User Store tabs, which leaves only System Store.
/// </summary>
public CertificateSelectorForm(int style) {
privateKeyMode = style != 1;
InitializeComponent();
  
this.certificateCreator = new CertificateCreator(this, this);
          
userStore = new UserStore();
if (privateKeyMode) {
this.Name = "PrivateKeySelectorForm";
this.Text = "Select a Private Key";
certificateSelectorTabControl.TabPages.Remove(publicKeyCertificateTab);
certificateSelectorTabControl.TabPages.Remove(this.sshPublicKeyTab);
if (style == 3) {
certificateSelectorTabControl.TabPages.Remove(this.pemStoreTab);
certificateSelectorTabControl.TabPages.Remove(pfxStoreTab);
certificateSelectorTabControl.TabPages.Remove(this.userStoreTab);
}
certificateSelectorTabControl.SelectedTab = systemStoreTab;
} 
else {
certificateSelectorTabControl.SelectedTab = this.userStoreTab;
}
// Assigning SelectedTab raises SelectedIndexChanged only when the index actually changes, and
// System Store is already index 0. This explicit call makes sure the opening tab's stores load
// either way.
CertificateTabChanged(null, null);
}

#region Windows Form Designer generated code
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent() {
this.cancelButton = new System.Windows.Forms.Button();
okButton = new System.Windows.Forms.Button();
clearButton = new System.Windows.Forms.Button();
certCreateButton = new System.Windows.Forms.Button();
openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
certificateSelectorTabControl = new System.Windows.Forms.TabControl();
userStoreTab = new System.Windows.Forms.TabPage();
userStoreUserGroupBox = new System.Windows.Forms.GroupBox();
this.userStoreUserLabel = new System.Windows.Forms.Label();
this.userStoreUserButton = new System.Windows.Forms.Button();
userStoreCertificatesGroupBox = new System.Windows.Forms.GroupBox();
this.userStoreCertificateList = new System.Windows.Forms.ListView();
this.userStoreIssuedToColumn = new System.Windows.Forms.ColumnHeader();
this.userStoreIssuedByColumn = new System.Windows.Forms.ColumnHeader();
userStoreExpiryColumn = new System.Windows.Forms.ColumnHeader();
userStoreGroupBox = new System.Windows.Forms.GroupBox();
userStoreNameCombobox = new System.Windows.Forms.ComboBox();
systemStoreTab = new System.Windows.Forms.TabPage();
systemStoreCertificatesGroupBox = new System.Windows.Forms.GroupBox();
this.systemStoreCertificateList = new System.Windows.Forms.ListView();
this.systemStoreIssuedToColumn = new System.Windows.Forms.ColumnHeader();
this.systemStoreIssuedByColumn = new System.Windows.Forms.ColumnHeader();
systemStoreExpiryColumn = new System.Windows.Forms.ColumnHeader();
systemStoreGroupBox = new System.Windows.Forms.GroupBox();
systemStoreNameCombobox = new System.Windows.Forms.ComboBox();
pfxStoreTab = new System.Windows.Forms.TabPage();
pfxStoreCertificatesGroupBox = new System.Windows.Forms.GroupBox();
this.pfxStoreCertificateList = new System.Windows.Forms.ListView();
this.pfxStoreIssuedToColumn = new System.Windows.Forms.ColumnHeader();
this.pfxStoreIssuedByColumn = new System.Windows.Forms.ColumnHeader();
pfxStoreExpiryColumn = new System.Windows.Forms.ColumnHeader();
this.pfxStoreGroupBox = new System.Windows.Forms.GroupBox();
this.pfxStoreLabel2 = new System.Windows.Forms.Label();
this.pfxStoreLocationTextbox = new System.Windows.Forms.TextBox();
this.pfxStorePasswordTextbox = new System.Windows.Forms.TextBox();
this.pfxStoreBrowseButton = new System.Windows.Forms.Button();
this.pfxStoreFileLabel = new System.Windows.Forms.Label();
this.pfxStoreOpenButton = new System.Windows.Forms.Button();
pemStoreTab = new System.Windows.Forms.TabPage();
pemStoreFileGroupBox = new System.Windows.Forms.GroupBox();
pemStoreFileLabel2 = new System.Windows.Forms.Label();
pemStorePassword = new System.Windows.Forms.TextBox();
this.pemStoreFileLabel = new System.Windows.Forms.Label();
this.pemStoreOpenButton = new System.Windows.Forms.Button();
this.pemStoreLocationTextbox = new System.Windows.Forms.TextBox();
this.pemStoreBrowseButton = new System.Windows.Forms.Button();
this.pemStoreKeyGroupBox = new System.Windows.Forms.GroupBox();
this.pemStoreKeyTextbox = new System.Windows.Forms.TextBox();
this.publicKeyCertificateTab = new System.Windows.Forms.TabPage();
this.publicKeyDataGroupBox = new System.Windows.Forms.GroupBox();
this.publicKeyData = new System.Windows.Forms.TextBox();
this.publicKeyGroupBox = new System.Windows.Forms.GroupBox();
this.publicKeyOpenButton = new System.Windows.Forms.Button();
this.publicKeyLocation = new System.Windows.Forms.TextBox();
this.publicKeyBrowseButton = new System.Windows.Forms.Button();
this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
this.sshPublicKeyDataGroupBox = new System.Windows.Forms.GroupBox();
this.sshPublicKeyData = new System.Windows.Forms.TextBox();
this.sshPublicKeyGroupBox = new System.Windows.Forms.GroupBox();
this.sshPublicKeyOpenButton = new System.Windows.Forms.Button();
this.sshPublicKeyLocation = new System.Windows.Forms.TextBox();
this.sshPublicKeyBrowseButton = new System.Windows.Forms.Button();
certificateSelectorTabControl.SuspendLayout();
this.userStoreTab.SuspendLayout();
userStoreUserGroupBox.SuspendLayout();
userStoreCertificatesGroupBox.SuspendLayout();
userStoreGroupBox.SuspendLayout();
systemStoreTab.SuspendLayout();
systemStoreCertificatesGroupBox.SuspendLayout();
systemStoreGroupBox.SuspendLayout();
pfxStoreTab.SuspendLayout();
pfxStoreCertificatesGroupBox.SuspendLayout();
this.pfxStoreGroupBox.SuspendLayout();
pemStoreTab.SuspendLayout();
pemStoreFileGroupBox.SuspendLayout();
this.pemStoreKeyGroupBox.SuspendLayout();
this.publicKeyCertificateTab.SuspendLayout();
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
this.clearButton.Click += new System.EventHandler(this.DataReset);
this.clearButton.Enabled = false;
// 
// certCreateButton
// 
this.certCreateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
this.certCreateButton.Location = new System.Drawing.Point(93, 334);
this.certCreateButton.Name = "certCreateButton";
this.certCreateButton.Size = new System.Drawing.Size(125, 23);
this.certCreateButton.TabIndex = 6;
this.certCreateButton.Text = "Create New Certificate";
this.certCreateButton.Click += new System.EventHandler(this.CreateCert);
// 
// certificateSelectorTabControl
// 
this.certificateSelectorTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.certificateSelectorTabControl.Controls.Add(this.systemStoreTab);
this.certificateSelectorTabControl.Controls.Add(this.userStoreTab);
this.certificateSelectorTabControl.Controls.Add(pfxStoreTab);
this.certificateSelectorTabControl.Controls.Add(this.pemStoreTab);
this.certificateSelectorTabControl.Controls.Add(this.publicKeyCertificateTab);
this.certificateSelectorTabControl.Controls.Add(this.sshPublicKeyTab);
this.certificateSelectorTabControl.Location = new System.Drawing.Point(12, 12);
this.certificateSelectorTabControl.Name = "certificateSelectorTabControl";
this.certificateSelectorTabControl.SelectedIndex = 0;
this.certificateSelectorTabControl.Size = new System.Drawing.Size(588, 316);
this.certificateSelectorTabControl.TabIndex = 7;
this.certificateSelectorTabControl.SelectedIndexChanged += new System.EventHandler(this.CertificateTabChanged);
// 
// systemStoreTab
// 
this.systemStoreTab.Controls.Add(systemStoreCertificatesGroupBox);
this.systemStoreTab.Controls.Add(systemStoreGroupBox);
this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
this.systemStoreTab.Name = "systemStoreTab";
this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
this.systemStoreTab.TabIndex = 0;
this.systemStoreTab.Text = "System Store";
// 
// systemStoreCertificatesGroupBox
// 
this.systemStoreCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.systemStoreCertificatesGroupBox.Controls.Add(this.systemStoreCertificateList);
this.systemStoreCertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
this.systemStoreCertificatesGroupBox.Name = "systemStoreCertificatesGroupBox";
this.systemStoreCertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
this.systemStoreCertificatesGroupBox.TabIndex = 1;
this.systemStoreCertificatesGroupBox.TabStop = false;
this.systemStoreCertificatesGroupBox.Text = "Certificates";
// 
// systemStoreCertificateList
// 
this.systemStoreCertificateList.AllowColumnReorder = true;
this.systemStoreCertificateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.systemStoreCertificateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
this.systemStoreIssuedToColumn,
this.systemStoreIssuedByColumn,
systemStoreExpiryColumn});
this.systemStoreCertificateList.Location = new System.Drawing.Point(6, 19);
this.systemStoreCertificateList.Name = "systemStoreCertificateList";
this.systemStoreCertificateList.MultiSelect = false;
this.systemStoreCertificateList.HideSelection = false;
this.systemStoreCertificateList.FullRowSelect = true;
this.systemStoreCertificateList.Size = new System.Drawing.Size(562, 207);
this.systemStoreCertificateList.TabIndex = 0;
this.systemStoreCertificateList.View = System.Windows.Forms.View.Details;
this.systemStoreCertificateList.Click += new System.EventHandler(this.DataClick);
// 
// systemStoreIssuedToColumn
// 
this.systemStoreIssuedToColumn.Text = "Issued To";
this.systemStoreIssuedToColumn.Width = 204;
// 
// systemStoreIssuedByColumn
// 
this.systemStoreIssuedByColumn.Text = "Issued By";
this.systemStoreIssuedByColumn.Width = 204;
// 
// systemStoreExpiryColumn
// 
systemStoreExpiryColumn.Text = "Expiration Date";
systemStoreExpiryColumn.Width = 150;
// 
// systemStoreGroupBox
// 
this.systemStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.systemStoreGroupBox.Controls.Add(systemStoreNameCombobox);
this.systemStoreGroupBox.Location = new System.Drawing.Point(3, 3);
this.systemStoreGroupBox.Name = "systemStoreGroupBox";
this.systemStoreGroupBox.Size = new System.Drawing.Size(574, 46);
this.systemStoreGroupBox.TabIndex = 0;
this.systemStoreGroupBox.TabStop = false;
this.systemStoreGroupBox.Text = "Store";
// 
// systemStoreNameCombobox
// 
systemStoreNameCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
systemStoreNameCombobox.Location = new System.Drawing.Point(6, 19);
systemStoreNameCombobox.Name = "systemStoreNameCombobox";
systemStoreNameCombobox.Size = new System.Drawing.Size(562, 21);
systemStoreNameCombobox.TabIndex = 0;
systemStoreNameCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
systemStoreNameCombobox.SelectedIndexChanged += new System.EventHandler(this.SystemStoreChanged);
// 
// userStoreTab
// 
this.userStoreTab.Controls.Add(userStoreUserGroupBox);
this.userStoreTab.Controls.Add(userStoreCertificatesGroupBox);
this.userStoreTab.Controls.Add(userStoreGroupBox);
this.userStoreTab.Location = new System.Drawing.Point(4, 22);
this.userStoreTab.Name = "userStoreTab";
this.userStoreTab.Size = new System.Drawing.Size(580, 290);
this.userStoreTab.TabIndex = 1;
this.userStoreTab.Text = "User Store";
// 
// userStoreUserGroupBox
// 
this.userStoreUserGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.userStoreUserGroupBox.Controls.Add(this.userStoreUserLabel);
this.userStoreUserGroupBox.Controls.Add(this.userStoreUserButton);
this.userStoreUserGroupBox.Location = new System.Drawing.Point(329, 3);
this.userStoreUserGroupBox.Name = "userStoreUserGroupBox";
this.userStoreUserGroupBox.Size = new System.Drawing.Size(248, 46);
this.userStoreUserGroupBox.TabIndex = 1;
this.userStoreUserGroupBox.TabStop = false;
this.userStoreUserGroupBox.Text = "User Account";
// 
// userStoreUserLabel
// 
this.userStoreUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.userStoreUserLabel.Location = new System.Drawing.Point(6, 22);
this.userStoreUserLabel.Name = "userStoreUserLabel";
this.userStoreUserLabel.Size = new System.Drawing.Size(155, 18);
this.userStoreUserLabel.TabIndex = 0;
this.userStoreUserLabel.Text = "Current User";
// 
// userStoreUserButton
// 
this.userStoreUserButton.Location = new System.Drawing.Point(167, 17);
this.userStoreUserButton.Name = "userStoreUserButton";
this.userStoreUserButton.Size = new System.Drawing.Size(75, 23);
this.userStoreUserButton.TabIndex = 1;
this.userStoreUserButton.Text = "Change...";
this.userStoreUserButton.Click += new System.EventHandler(this.ChangeUser);
// 
// userStoreCertificatesGroupBox
// 
this.userStoreCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.userStoreCertificatesGroupBox.Controls.Add(this.userStoreCertificateList);
this.userStoreCertificatesGroupBox.Location = new System.Drawing.Point(3, 55);
this.userStoreCertificatesGroupBox.Name = "userStoreCertificatesGroupBox";
this.userStoreCertificatesGroupBox.Size = new System.Drawing.Size(574, 232);
this.userStoreCertificatesGroupBox.TabIndex = 2;
this.userStoreCertificatesGroupBox.TabStop = false;
this.userStoreCertificatesGroupBox.Text = "Certificates";
// 
// userStoreCertificateList
// 
this.userStoreCertificateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.userStoreCertificateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
this.userStoreIssuedToColumn,
this.userStoreIssuedByColumn,
userStoreExpiryColumn});
this.userStoreCertificateList.Location = new System.Drawing.Point(6, 19);
this.userStoreCertificateList.Name = "userStoreCertificateList";
this.userStoreCertificateList.MultiSelect = false;
this.userStoreCertificateList.HideSelection = false;
this.userStoreCertificateList.FullRowSelect = true;
this.userStoreCertificateList.Size = new System.Drawing.Size(562, 207);
this.userStoreCertificateList.TabIndex = 0;
this.userStoreCertificateList.View = System.Windows.Forms.View.Details;
this.userStoreCertificateList.Click += new System.EventHandler(this.DataClick);
// 
// userStoreIssuedToColumn
// 
this.userStoreIssuedToColumn.Text = "Issued To";
this.userStoreIssuedToColumn.Width = 204;
// 
// userStoreIssuedByColumn
// 
this.userStoreIssuedByColumn.Text = "Issued By";
this.userStoreIssuedByColumn.Width = 204;
// 
// userStoreExpiryColumn
// 
userStoreExpiryColumn.Text = "Expiration Date";
userStoreExpiryColumn.Width = 150;
// 
// userStoreGroupBox
// 
this.userStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.userStoreGroupBox.Controls.Add(userStoreNameCombobox);
this.userStoreGroupBox.Location = new System.Drawing.Point(3, 3);
this.userStoreGroupBox.Name = "userStoreGroupBox";
this.userStoreGroupBox.Size = new System.Drawing.Size(320, 46);
this.userStoreGroupBox.TabIndex = 0;
this.userStoreGroupBox.TabStop = false;
this.userStoreGroupBox.Text = "Store";
// 
// userStoreNameCombobox
// 
this.userStoreNameCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.userStoreNameCombobox.Location = new System.Drawing.Point(6, 19);
this.userStoreNameCombobox.Name = "userStoreNameCombobox";
this.userStoreNameCombobox.Size = new System.Drawing.Size(308, 21);
this.userStoreNameCombobox.TabIndex = 0;
this.userStoreNameCombobox.SelectedIndexChanged += new System.EventHandler(this.UserStoreChanged);
// 
// pfxStoreTab
// 
pfxStoreTab.Controls.Add(pfxStoreCertificatesGroupBox);
pfxStoreTab.Controls.Add(this.pfxStoreGroupBox);
pfxStoreTab.Location = new System.Drawing.Point(4, 22);
pfxStoreTab.Name = "pfxStoreTab";
pfxStoreTab.Size = new System.Drawing.Size(580, 290);
pfxStoreTab.TabIndex = 2;
pfxStoreTab.Text = "PFX Store";
// 
// pfxStoreCertificatesGroupBox
// 
pfxStoreCertificatesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
pfxStoreCertificatesGroupBox.Controls.Add(this.pfxStoreCertificateList);
pfxStoreCertificatesGroupBox.Location = new System.Drawing.Point(3, 83);
pfxStoreCertificatesGroupBox.Name = "pfxStoreCertificatesGroupBox";
pfxStoreCertificatesGroupBox.Size = new System.Drawing.Size(574, 204);
pfxStoreCertificatesGroupBox.TabIndex = 1;
pfxStoreCertificatesGroupBox.TabStop = false;
pfxStoreCertificatesGroupBox.Text = "Certificates";
// 
// pfxStoreCertificateList
// 
this.pfxStoreCertificateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.pfxStoreCertificateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
this.pfxStoreIssuedToColumn,
this.pfxStoreIssuedByColumn,
pfxStoreExpiryColumn});
this.pfxStoreCertificateList.Location = new System.Drawing.Point(6, 19);
this.pfxStoreCertificateList.Name = "pfxStoreCertificateList";
this.pfxStoreCertificateList.MultiSelect = false;
this.pfxStoreCertificateList.HideSelection = false;
this.pfxStoreCertificateList.FullRowSelect = true;
this.pfxStoreCertificateList.Size = new System.Drawing.Size(562, 179);
this.pfxStoreCertificateList.TabIndex = 0;
this.pfxStoreCertificateList.View = System.Windows.Forms.View.Details;
this.pfxStoreCertificateList.Click += new System.EventHandler(this.DataClick);
// 
// pfxStoreIssuedToColumn
// 
this.pfxStoreIssuedToColumn.Text = "Issued To";
this.pfxStoreIssuedToColumn.Width = 204;
// 
// pfxStoreIssuedByColumn
// 
this.pfxStoreIssuedByColumn.Text = "Issued By";
this.pfxStoreIssuedByColumn.Width = 204;
// 
// pfxStoreExpiryColumn
// 
pfxStoreExpiryColumn.Text = "Expiration Date";
pfxStoreExpiryColumn.Width = 150;
// 
// pfxStoreGroupBox
// 
this.pfxStoreGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.pfxStoreGroupBox.Controls.Add(this.pfxStoreLabel2);
this.pfxStoreGroupBox.Controls.Add(this.pfxStoreLocationTextbox);
this.pfxStoreGroupBox.Controls.Add(this.pfxStorePasswordTextbox);
this.pfxStoreGroupBox.Controls.Add(this.pfxStoreBrowseButton);
this.pfxStoreGroupBox.Controls.Add(this.pfxStoreFileLabel);
this.pfxStoreGroupBox.Controls.Add(this.pfxStoreOpenButton);
this.pfxStoreGroupBox.Location = new System.Drawing.Point(3, 3);
this.pfxStoreGroupBox.Name = "pfxStoreGroupBox";
this.pfxStoreGroupBox.Size = new System.Drawing.Size(574, 74);
this.pfxStoreGroupBox.TabIndex = 0;
this.pfxStoreGroupBox.TabStop = false;
this.pfxStoreGroupBox.Text = "PFX File";
// 
// pfxStoreLabel2
// 
this.pfxStoreLabel2.Location = new System.Drawing.Point(6, 50);
this.pfxStoreLabel2.Name = "pfxStoreLabel2";
this.pfxStoreLabel2.Size = new System.Drawing.Size(120, 13);
this.pfxStoreLabel2.TabIndex = 3;
this.pfxStoreLabel2.Text = "Password (Optional):";
// 
// pfxStoreLocationTextbox
// 
this.pfxStoreLocationTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.pfxStoreLocationTextbox.Location = new System.Drawing.Point(132, 18);
this.pfxStoreLocationTextbox.Name = "pfxStoreLocationTextbox";
this.pfxStoreLocationTextbox.Size = new System.Drawing.Size(355, 20);
this.pfxStoreLocationTextbox.TabIndex = 1;
// 
// pfxStorePasswordTextbox
// 
this.pfxStorePasswordTextbox.Location = new System.Drawing.Point(132, 47);
this.pfxStorePasswordTextbox.Name = "pfxStorePasswordTextbox";
this.pfxStorePasswordTextbox.PasswordChar = '*';
this.pfxStorePasswordTextbox.Size = new System.Drawing.Size(200, 20);
this.pfxStorePasswordTextbox.TabIndex = 4;
// 
// pfxStoreBrowseButton
// 
this.pfxStoreBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.pfxStoreBrowseButton.Location = new System.Drawing.Point(493, 16);
this.pfxStoreBrowseButton.Name = "pfxStoreBrowseButton";
this.pfxStoreBrowseButton.Size = new System.Drawing.Size(75, 23);
this.pfxStoreBrowseButton.TabIndex = 2;
this.pfxStoreBrowseButton.Text = "Browse...";
this.pfxStoreBrowseButton.Click += new System.EventHandler(this.FileBrowse);
// 
// pfxStoreFileLabel
// 
this.pfxStoreFileLabel.Location = new System.Drawing.Point(6, 21);
this.pfxStoreFileLabel.Name = "pfxStoreFileLabel";
this.pfxStoreFileLabel.Size = new System.Drawing.Size(120, 13);
this.pfxStoreFileLabel.TabIndex = 0;
this.pfxStoreFileLabel.Text = "PFX File Location:";
// 
// pfxStoreOpenButton
// 
this.pfxStoreOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.pfxStoreOpenButton.Location = new System.Drawing.Point(493, 45);
this.pfxStoreOpenButton.Name = "pfxStoreOpenButton";
this.pfxStoreOpenButton.Size = new System.Drawing.Size(75, 23);
this.pfxStoreOpenButton.TabIndex = 5;
this.pfxStoreOpenButton.Text = "Open";
this.pfxStoreOpenButton.Click += new System.EventHandler(this.FileOpen);
// 
// pemStoreTab
// 
pemStoreTab.Controls.Add(pemStoreFileGroupBox);
pemStoreTab.Controls.Add(this.pemStoreKeyGroupBox);
pemStoreTab.Location = new System.Drawing.Point(4, 22);
pemStoreTab.Name = "pemStoreTab";
pemStoreTab.Size = new System.Drawing.Size(580, 290);
pemStoreTab.TabIndex = 3;
pemStoreTab.Text = "PEM";
// 
// pemStoreFileGroupBox
// 
pemStoreFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
pemStoreFileGroupBox.Controls.Add(pemStoreFileLabel2);
pemStoreFileGroupBox.Controls.Add(pemStorePassword);
pemStoreFileGroupBox.Controls.Add(this.pemStoreFileLabel);
pemStoreFileGroupBox.Controls.Add(this.pemStoreOpenButton);
pemStoreFileGroupBox.Controls.Add(this.pemStoreLocationTextbox);
pemStoreFileGroupBox.Controls.Add(this.pemStoreBrowseButton);
pemStoreFileGroupBox.Location = new System.Drawing.Point(3, 3);
pemStoreFileGroupBox.Name = "pemStoreFileGroupBox";
pemStoreFileGroupBox.Size = new System.Drawing.Size(574, 74);
pemStoreFileGroupBox.TabIndex = 0;
pemStoreFileGroupBox.TabStop = false;
pemStoreFileGroupBox.Text = "PEM File";
// 
// pemStoreFileLabel2
// 
this.pemStoreFileLabel2.Location = new System.Drawing.Point(6, 50);
this.pemStoreFileLabel2.Name = "pemStoreFileLabel2";
this.pemStoreFileLabel2.Size = new System.Drawing.Size(120, 13);
this.pemStoreFileLabel2.TabIndex = 3;
this.pemStoreFileLabel2.Text = "Password (Optional):";
// 
// pemStorePassword
// 
pemStorePassword.Location = new System.Drawing.Point(132, 47);
pemStorePassword.Name = "pemStorePassword";
pemStorePassword.PasswordChar = '*';
pemStorePassword.Size = new System.Drawing.Size(200, 20);
pemStorePassword.TabIndex = 4;
// 
// pemStoreFileLabel
// 
this.pemStoreFileLabel.Location = new System.Drawing.Point(6, 21);
this.pemStoreFileLabel.Name = "pemStoreFileLabel";
this.pemStoreFileLabel.Size = new System.Drawing.Size(120, 13);
this.pemStoreFileLabel.TabIndex = 0;
this.pemStoreFileLabel.Text = "PEM File Location:";
// 
// pemStoreOpenButton
// 
this.pemStoreOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.pemStoreOpenButton.Location = new System.Drawing.Point(493, 45);
this.pemStoreOpenButton.Name = "bPEMOpen";
this.pemStoreOpenButton.Size = new System.Drawing.Size(75, 23);
this.pemStoreOpenButton.TabIndex = 5;
this.pemStoreOpenButton.Text = "Open";
this.pemStoreOpenButton.Click += new System.EventHandler(this.FileOpen);
// 
// pemStoreLocationTextbox
// 
this.pemStoreLocationTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.pemStoreLocationTextbox.Location = new System.Drawing.Point(132, 18);
this.pemStoreLocationTextbox.Name = "pemStoreLocationTextbox";
this.pemStoreLocationTextbox.Size = new System.Drawing.Size(355, 20);
this.pemStoreLocationTextbox.TabIndex = 1;
// 
// pemStoreBrowseButton
// 
this.pemStoreBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.pemStoreBrowseButton.Location = new System.Drawing.Point(493, 16);
this.pemStoreBrowseButton.Name = "bPEMBrowse";
this.pemStoreBrowseButton.Size = new System.Drawing.Size(75, 23);
this.pemStoreBrowseButton.TabIndex = 2;
this.pemStoreBrowseButton.Text = "Browse...";
this.pemStoreBrowseButton.Click += new System.EventHandler(this.FileBrowse);
// 
// pemStoreKeyGroupBox
// 
this.pemStoreKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.pemStoreKeyGroupBox.Controls.Add(this.pemStoreKeyTextbox);
this.pemStoreKeyGroupBox.Location = new System.Drawing.Point(3, 83);
this.pemStoreKeyGroupBox.Name = "pemStoreKeyGroupBox";
this.pemStoreKeyGroupBox.Size = new System.Drawing.Size(574, 204);
this.pemStoreKeyGroupBox.TabIndex = 1;
this.pemStoreKeyGroupBox.TabStop = false;
this.pemStoreKeyGroupBox.Text = "PEM-Encoded Key";
// 
// pemStoreKeyTextbox
// 
this.pemStoreKeyTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.pemStoreKeyTextbox.Font = new System.Drawing.Font("Courier New", 8.25F);
this.pemStoreKeyTextbox.Location = new System.Drawing.Point(6, 19);
this.pemStoreKeyTextbox.Multiline = true;
this.pemStoreKeyTextbox.Name = "pemStoreKeyTextbox";
this.pemStoreKeyTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
this.pemStoreKeyTextbox.Size = new System.Drawing.Size(562, 179);
this.pemStoreKeyTextbox.TabIndex = 0;
// 
// publicKeyCertificateTab
// 
this.publicKeyCertificateTab.Controls.Add(this.publicKeyDataGroupBox);
this.publicKeyCertificateTab.Controls.Add(this.publicKeyGroupBox);
this.publicKeyCertificateTab.Location = new System.Drawing.Point(4, 22);
this.publicKeyCertificateTab.Name = "publicKeyCertificateTab";
this.publicKeyCertificateTab.Size = new System.Drawing.Size(580, 290);
this.publicKeyCertificateTab.TabIndex = 4;
this.publicKeyCertificateTab.Text = "Public Key / Certificate";
// 
// publicKeyDataGroupBox
// 
this.publicKeyDataGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.publicKeyDataGroupBox.Controls.Add(this.publicKeyData);
this.publicKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
this.publicKeyDataGroupBox.Name = "publicKeyDataGroupBox";
this.publicKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
this.publicKeyDataGroupBox.TabIndex = 1;
this.publicKeyDataGroupBox.TabStop = false;
this.publicKeyDataGroupBox.Text = "Public Key Data";
// 
// publicKeyData
// 
this.publicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.publicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
this.publicKeyData.Location = new System.Drawing.Point(6, 19);
this.publicKeyData.Multiline = true;
this.publicKeyData.Name = "publicKeyData";
this.publicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
this.publicKeyData.Size = new System.Drawing.Size(562, 207);
this.publicKeyData.TabIndex = 0;
this.publicKeyData.ModifiedChanged += new System.EventHandler(this.PublicKeyChanged);
// 
// publicKeyGroupBox
// 
this.publicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.publicKeyGroupBox.Controls.Add(this.publicKeyOpenButton);
this.publicKeyGroupBox.Controls.Add(this.publicKeyLocation);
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
this.publicKeyOpenButton.Click += new System.EventHandler(this.FileOpen);
// 
// publicKeyLocation
// 
this.publicKeyLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.publicKeyLocation.Location = new System.Drawing.Point(6, 19);
this.publicKeyLocation.Name = "publicKeyLocation";
this.publicKeyLocation.Size = new System.Drawing.Size(400, 20);
this.publicKeyLocation.TabIndex = 0;
// 
// publicKeyBrowseButton
// 
this.publicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
this.publicKeyBrowseButton.TabIndex = 1;
this.publicKeyBrowseButton.Text = "Browse...";
this.publicKeyBrowseButton.Click += new System.EventHandler(this.FileBrowse);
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
this.sshPublicKeyDataGroupBox.Controls.Add(this.sshPublicKeyData);
this.sshPublicKeyDataGroupBox.Location = new System.Drawing.Point(3, 55);
this.sshPublicKeyDataGroupBox.Name = "sshPublicKeyDataGroupBox";
this.sshPublicKeyDataGroupBox.Size = new System.Drawing.Size(574, 232);
this.sshPublicKeyDataGroupBox.TabIndex = 1;
this.sshPublicKeyDataGroupBox.TabStop = false;
this.sshPublicKeyDataGroupBox.Text = "SSH Public Key Data";
// 
// sshPublicKeyData
// 
this.sshPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.sshPublicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
this.sshPublicKeyData.Location = new System.Drawing.Point(6, 19);
this.sshPublicKeyData.Multiline = true;
this.sshPublicKeyData.Name = "sshPublicKeyData";
this.sshPublicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
this.sshPublicKeyData.Size = new System.Drawing.Size(562, 207);
this.sshPublicKeyData.TabIndex = 0;
this.sshPublicKeyData.ModifiedChanged += new System.EventHandler(this.SshPublicKeyChanged);
// 
// sshPublicKeyGroupBox
// 
this.sshPublicKeyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.sshPublicKeyGroupBox.Controls.Add(this.sshPublicKeyOpenButton);
this.sshPublicKeyGroupBox.Controls.Add(this.sshPublicKeyLocation);
this.sshPublicKeyGroupBox.Controls.Add(this.sshPublicKeyBrowseButton);
this.sshPublicKeyGroupBox.Location = new System.Drawing.Point(3, 3);
this.sshPublicKeyGroupBox.Name = "sshPublicKeyGroupBox";
this.sshPublicKeyGroupBox.Size = new System.Drawing.Size(574, 46);
this.sshPublicKeyGroupBox.TabIndex = 0;
this.sshPublicKeyGroupBox.TabStop = false;
this.sshPublicKeyGroupBox.Text = "SSH Public Key";
// 
// sshPublicKeyOpenButton
// 
this.sshPublicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.sshPublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
this.sshPublicKeyOpenButton.Name = "sshPublicKeyOpenButton";
this.sshPublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
this.sshPublicKeyOpenButton.TabIndex = 2;
this.sshPublicKeyOpenButton.Text = "Open";
this.sshPublicKeyOpenButton.Click += new System.EventHandler(this.FileOpen);
// 
// sshPublicKeyLocation
// 
this.sshPublicKeyLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
this.sshPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
this.sshPublicKeyLocation.Name = "sshPublicKeyLocation";
this.sshPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
this.sshPublicKeyLocation.TabIndex = 0;
// 
// sshPublicKeyBrowseButton
// 
this.sshPublicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
this.sshPublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
this.sshPublicKeyBrowseButton.Name = "sshPublicKeyBrowseButton";
this.sshPublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
this.sshPublicKeyBrowseButton.TabIndex = 1;
this.sshPublicKeyBrowseButton.Text = "Browse...";
this.sshPublicKeyBrowseButton.Click += new System.EventHandler(this.FileBrowse);

this.AcceptButton = this.okButton;
this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
this.CancelButton = this.cancelButton;
this.ClientSize = new System.Drawing.Size(612, 369);
this.Controls.Add(this.certificateSelectorTabControl);
this.Controls.Add(this.okButton);
this.Controls.Add(this.certCreateButton);
this.Controls.Add(this.clearButton);
this.Controls.Add(this.cancelButton);
this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
this.Name = "CertificateSelectorForm";
this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
this.Text = "Select a Public Key or Certificate";
certificateSelectorTabControl.ResumeLayout(false);
this.userStoreTab.ResumeLayout(false);
userStoreUserGroupBox.ResumeLayout(false);
userStoreCertificatesGroupBox.ResumeLayout(false);
userStoreGroupBox.ResumeLayout(false);
systemStoreTab.ResumeLayout(false);
systemStoreCertificatesGroupBox.ResumeLayout(false);
systemStoreGroupBox.ResumeLayout(false);
pfxStoreTab.ResumeLayout(false);
pfxStoreCertificatesGroupBox.ResumeLayout(false);
this.pfxStoreGroupBox.ResumeLayout(false);
this.pfxStoreGroupBox.PerformLayout();
pemStoreTab.ResumeLayout(false);
pemStoreFileGroupBox.ResumeLayout(false);
pemStoreFileGroupBox.PerformLayout();
this.pemStoreKeyGroupBox.ResumeLayout(false);
this.pemStoreKeyGroupBox.PerformLayout();
this.publicKeyCertificateTab.ResumeLayout(false);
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
/// Clears the highlight in the three store lists and drops the current selection. The PEM, public
/// key and SSH text boxes keep their contents.
/// </summary>
private void DataReset(object sender, EventArgs e) {
systemStoreCertificateList.SelectedItems.Clear();
userStoreCertificateList.SelectedItems.Clear();
pfxStoreCertificateList.SelectedItems.Clear();

selectedCertificate = null;

clearButton.Enabled = false;
}
/// <summary>
/// OK is disabled on every tab switch until a selection is made again. Only the system tab shows
/// the create button. Only the two Windows-store tabs reload anything; the file-based tabs keep
/// what they already show.
/// </summary>
private void CertificateTabChanged(object sender, EventArgs e)
{
okButton.Enabled = false;
this.certCreateButton.Visible = false;
if (certificateSelectorTabControl.SelectedTab == systemStoreTab)
{
this.certCreateButton.Visible = true;
RefreshCertStores(1, systemStoreNameCombobox);
}
else if (certificateSelectorTabControl.SelectedTab == this.userStoreTab)
{
LoadUserUI();
}
}
/// <summary>
/// T, a and NJ have empty bodies, so this form ignores those DEC callbacks.
/// </summary>
void DEC.T(byte[] data, string text, string value, string extra, int code, int flags)
{
}
/// <summary>
/// In private-key mode, entries without a private key are dropped; otherwise every entry is kept.
/// The added item is built from certificateCreator's W(), V() and D() plus the subject.
/// </summary>
void DEC.o(byte[] data, string subject, string issuer, string expiry, bool hasPrivateKey)
{
if (!privateKeyMode || hasPrivateKey)
{
this.certificates.Add(new CertificateItem(this.certificateCreator.W(), this.certificateCreator.V(), this.certificateCreator.D(), subject));
}
}
void DEC.a(string text, int code, string value, int flags)
{
}
void DEC.NJ(int code, string text)
{
}
/// <summary>
/// Collects one store name; RefreshCertStores copies these into its combo box.
/// </summary>
void DEC.Ts(string storeName)
{
this.querySource.Add(storeName);
}

protected CertificateItem GetSelectedItem()
{
return selectedCertificate;
}

/// <summary>
/// The first switch picks the tab from the item's A() kind: 0 user, 1 system, 2 PFX, 6 PEM, 8 or 9
/// public key, 10 SSH. Any other kind leaves the current tab in place, and a null item goes to
/// System Store. The second switch then refills that tab's fields and reselects the item. Any
/// exception ends up in an error message box.
/// </summary>
protected void ShowItem(CertificateItem cert)
{
try
{
if (cert != null)
{
switch (cert.A())
{
case 0:
this.certificateSelectorTabControl.SelectedTab = userStoreTab;
break;
case 1:
this.certificateSelectorTabControl.SelectedTab = systemStoreTab;
break;
case 2:
this.certificateSelectorTabControl.SelectedTab = pfxStoreTab;
break;
case 6:
this.certificateSelectorTabControl.SelectedTab = pemStoreTab;
break;
case 8: 
case 9: // Certificate / Public Key
this.certificateSelectorTabControl.SelectedTab = publicKeyCertificateTab;
break;
case 10: // SSH Keyfile
this.certificateSelectorTabControl.SelectedTab = this.sshPublicKeyTab;
break;
}
}
else
{
this.certificateSelectorTabControl.SelectedTab = systemStoreTab;
}
// Reload the active combobox store
CertificateTabChanged(null, null);

if (cert != null)
{
switch (cert.A())
{
case 0:
// When this assignment matches an entry and changes the combo index, UserStoreChanged reloads the
// list before selectCert searches it. The system case on the next branch works the same way
// through SystemStoreChanged.
this.userStoreNameCombobox.SelectedItem = CertificateTextHelper.M(cert.F());
this.selectCert(this.userStoreCertificateList, cert);
break;
case 1:
systemStoreNameCombobox.SelectedItem = CertificateTextHelper.M(cert.F());
this.selectCert(this.systemStoreCertificateList, cert);
break;
case 2:
this.pfxStoreLocationTextbox.Text = CertificateTextHelper.M(cert.F());
this.pfxStorePasswordTextbox.Text = cert.X();
// A PFX file has no combo box to trigger a reload, so the store is opened and listed explicitly
// with the saved password before the item is reselected.
this.LoadStore(2, this.pfxStoreLocationTextbox.Text, this.pfxStorePasswordTextbox.Text);
this.RefreshCertList(this.pfxStoreCertificateList);
this.selectCert(this.pfxStoreCertificateList, cert);
break;
case 6:
this.LoadPemUI(cert);
break;
case 8: // Certificate
case 9: // Public Key
this.LoadPubkeyCertUI(cert);
break;
case 10: // SSH File
this.LoadSshPubUI(cert);
break;
}
}
}
catch (System.Exception f)
{
MessageBox.Show(this, f.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}
private void LoadUserUI()
{
string domain = System.Environment.UserDomainName;
string user = System.Environment.UserName;
if (domain.Length > 0)
{
userStoreUserLabel.Text = domain + @"\" + user;
}
else
{
userStoreUserLabel.Text = user;
}
RefreshCertStores(0, userStoreNameCombobox);
}
/// <summary>
/// iStore 0 lists user stores and 1 lists system stores; other values only call F and add nothing.
/// The combo is cleared first, so setting index 0 always changes the index and fires the
/// store-changed handler that loads certificates. If no names arrive, nothing is selected and the
/// certificate list is not refreshed.
/// </summary>
private void RefreshCertStores(int iStore, ComboBox combo)
{
querySource.Clear();
combo.Items.Clear();
this.certificateCreator.F(iStore);
switch (iStore)
{
case 0:
this.certificateCreator.JM();
break;
case 1:
this.certificateCreator.Jn();
break;
}
// get the stores
foreach (string storeName in querySource)
{
combo.Items.Add(storeName);
}
if (combo.Items.Count > 0)
{
combo.SelectedIndex = 0;
}
this.querySource.Clear();
}
/// <summary>
/// F, O and S are called in that order with the kind, the password and the store text converted
/// through oW. An empty password is passed for the Windows stores.
/// </summary>
private void LoadStore(int iStore, string sStore, string sPassword)
{
this.certificateCreator.F(iStore);
this.certificateCreator.O(sPassword);
this.certificateCreator.S(CertificateTextHelper.oW(sStore));
}
private void UserStoreChanged(object sender, EventArgs e)
{
this.LoadStore(0, (string)((ComboBox)sender).SelectedItem, "");
this.RefreshCertList(this.userStoreCertificateList);
}
private void SystemStoreChanged(object sender, EventArgs e)
{
this.LoadStore(1, (string)((ComboBox)sender).SelectedItem, "");
this.RefreshCertList(this.systemStoreCertificateList);
}
/// <summary>
/// Rebuilds the list view from the certificates gathered during JW. Each row shows yy() under
/// Issued To, yi() under Issued By, and the formatted l() as the expiry, and keeps the
/// CertificateItem in Tag for later selection. Selecting the first row means a store with any
/// certificates opens with OK already enabled.
/// </summary>
private void RefreshCertList(System.Windows.Forms.ListView cert)
{
cert.Items.Clear();
cert.Focus();

this.certificates.Clear();
this.certificateCreator.JW();

foreach (CertificateItem item0 in certificates)
{
System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
item.Text = item0.yy();
item.SubItems.Add(item0.yi());
item.SubItems.Add(FormatDate(item0.l()));
item.Tag = item0;
cert.Items.Add(item);

}
this.certificates.Clear();
if (cert.Items.Count > 0)
{
this.selectCert(cert, (CertificateItem)cert.Items[0].Tag); // select the first cert, so that OK is enabled
}
}
/// <summary>
/// MultiSelect is off, so SelectedItems[0] is the only selected row. A click that selects nothing
/// leaves the previous state alone.
/// </summary>
private void DataClick(object sender, EventArgs e)
{
System.Windows.Forms.ListView cList = sender as System.Windows.Forms.ListView;
if (cList != null
&& cList.SelectedItems.Count > 0)
{
selectedCertificate = (CertificateItem)cList.SelectedItems[0].Tag;
this.certificateCreator.e(selectedCertificate);
clearButton.Enabled = okButton.Enabled = true;
}
}
/// <summary>
/// Compares the first-column yy() value of each row with cert's through NP. Every match is selected
/// and the loop does not stop early, so the last match becomes selectedCertificate. With no match,
/// the list ends with nothing selected and the buttons keep their previous state.
/// </summary>
private void selectCert(System.Windows.Forms.ListView cList, CertificateItem cert)
{
cList.SelectedItems.Clear();
cList.Focus();

foreach (System.Windows.Forms.ListViewItem listItem in cList.Items)
{
CertificateItem currCert = (CertificateItem)listItem.Tag;
if (CertificateTextHelper.NP(cert.yy(), currCert.yy()))
{
listItem.Selected = true;
listItem.Focused = true;
selectedCertificate = currCert;
clearButton.Enabled = okButton.Enabled = true;
}
}
}

/// <summary>
/// Picks the target text box and filter by sender. The PEM browse button reaches one of the last
/// two branches, so its filter depends on privateKeyMode.
/// </summary>
private void FileBrowse(object sender, EventArgs e)
{
if (sender == pfxStoreBrowseButton)
{
FileFilter(pfxStoreLocationTextbox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
}
else if (sender == publicKeyBrowseButton)
{
FileFilter(publicKeyLocation, "Certificate Files (*.cer;*.der)|*.cer;*.der");
}
else if (sender == sshPublicKeyBrowseButton)
{
FileFilter(sshPublicKeyLocation, "SSH Public Key Files (*)|*");
}
else if (privateKeyMode)
{
FileFilter(pemStoreLocationTextbox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
}
else // .PUB, .PRIV, or .PEM files...
{
FileFilter(pemStoreLocationTextbox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
}
}
/// <summary>
/// Every filter gets an all-files entry appended; the PFX one becomes "PFX Files
/// (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". Cancelling the dialog leaves the text box
/// unchanged.
/// </summary>
private void FileFilter(System.Windows.Forms.TextBox box, string filter)
{
openFileDialog1.Filter = filter + "|All Files (*.*)|*.*";

if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
{
box.Text = openFileDialog1.FileName;
}
}

private void LoadPemUI(CertificateItem cert)
{
this.pemStoreLocationTextbox.Text = CertificateTextHelper.M(cert.F());
pemStorePassword.Text = cert.X();
this.pemStoreKeyTextbox.Text = cert.yv();
// The e() text is appended under the yv() text, separated by CRLF, only when it is non-empty.
string ca = CertificateTextHelper.M(cert.e());
if (ca.Length > 0)
{
this.pemStoreKeyTextbox.Text += "\r\n" + ca;
}
selectedCertificate = cert;
clearButton.Enabled = okButton.Enabled = true;
}
/// <summary>
/// Runs on ModifiedChanged, so the Modified guard limits it to user edits. LoadPubkeyCertUI and the
/// catch block both reset Modified to false, so the next edit fires the event again, and the event
/// raised by that reset returns at the guard.
/// </summary>
private void PublicKeyChanged(object sender, EventArgs e)
{
if (this.publicKeyData.Modified)
{
try
{
string b64 = this.publicKeyData.Text;
if (b64.Length == 0) // clear the certificate
{
LoadPubkeyCertUI(null);
}
else
{
this.LoadPubkeyCertUI(new CertificateItem(CertificateTextHelper.oW(b64)));
}
}
catch (System.Exception m)
{
MessageBox.Show(this, m.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
this.publicKeyData.Modified = false;
}
}
}
/// <summary>
/// Kind 8 shows the file location and e() text. Any other kind blanks the location and shows F() as
/// the data. A null item disables OK and Clear and clears the selection.
/// </summary>
private void LoadPubkeyCertUI(CertificateItem c)
{
if (c != null)
{
if (c.A() == 8) // pubkeyCert
{
this.publicKeyLocation.Text = CertificateTextHelper.M(c.F());
this.publicKeyData.Text = CertificateTextHelper.M(c.e());
}
else
{
this.publicKeyLocation.Text = "";
this.publicKeyData.Text = CertificateTextHelper.M(c.F());
}
clearButton.Enabled = okButton.Enabled = true;
}
else
{
clearButton.Enabled = okButton.Enabled = false;
}
this.publicKeyData.Modified = false;
selectedCertificate = c;
}
/// <summary>
/// Follows the same Modified pattern as PublicKeyChanged. Pasted text is wrapped as a kind 10 item
/// with an empty password and "*".
/// </summary>
private void SshPublicKeyChanged(object sender, EventArgs e)
{
if (this.sshPublicKeyData.Modified)
{
try
{
string b64 = this.sshPublicKeyData.Text;
if (b64.Length == 0) // clear the certificate
this.LoadSshPubUI(null);
else
LoadSshPubUI(new CertificateItem(10, CertificateTextHelper.oW(b64), "", "*"));
}
catch (System.Exception m)
{
MessageBox.Show(this, m.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
this.sshPublicKeyData.Modified = false;
}
}
}
private void LoadSshPubUI(CertificateItem c)
{
if (c != null)
{
this.sshPublicKeyData.Text = CertificateTextHelper.M(c.e());
clearButton.Enabled = okButton.Enabled = true;
}
else
{
clearButton.Enabled = okButton.Enabled = false;
}
this.sshPublicKeyData.Modified = false;
selectedCertificate = c;
}
/// <summary>
/// Dispatches on the Open button that was pressed. The PFX button lists the whole file, while the
/// others build a single item and show it directly. Errors from missing files or bad data are
/// reported in a message box and leave the current selection as it was.
/// </summary>
private void FileOpen(object sender, System.EventArgs e)
{
try
{
if (sender == this.pfxStoreOpenButton)
{
this.LoadStore(2, this.pfxStoreLocationTextbox.Text, this.pfxStorePasswordTextbox.Text);
this.RefreshCertList(this.pfxStoreCertificateList);
}
else if (sender == this.pemStoreOpenButton)
{
this.LoadPemUI(new CertificateItem(6, this.pemStoreLocationTextbox.Text, pemStorePassword.Text, "*"));
}
else if (sender == this.publicKeyOpenButton)
{
this.LoadPubkeyCertUI(new CertificateItem(this.publicKeyLocation.Text));
}
else if (sender == this.sshPublicKeyOpenButton)
{
this.LoadSshPubUI(new CertificateItem(10, this.sshPublicKeyLocation.Text, "", "*"));
}
}
catch (System.Exception k)
{
MessageBox.Show(this, k.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}
/// <summary>
/// Only an OK result changes userStore and reloads the user tab; cancelling keeps the current
/// account.
/// </summary>
private void ChangeUser(object sender, System.EventArgs e)
{
try
{
UserPickerDialog f = new UserPickerDialog();
if (f.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
{
this.userStore.W(f.c(), f.V());
LoadUserUI();
}
}
catch (System.Exception m)
{
MessageBox.Show(this, m.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}
private void CreateCert(object sender, EventArgs e)
{
	// On Windows versions with major number below 6, the dialog only shows the guidance message
	// and creates nothing.
	if (Environment.OSVersion.Version.Major < 6)
	{
		MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows " +
		"Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the " +
		"Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
		return;
	}

	try
	{
	// A separate CertificateCreator is used here; the form's own certificateCreator field is not
	// touched by these calls.
	CertificateCreator creator = new CertificateCreator(null, new object());
	creator.P("UsePlatformSecurityAPI=false");
	creator.e(new CertificateItem());

	creator.n().A("1.3.6.1.5.5.7.3.1");
	creator.F(1);

	// The target store name comes from the system store combo, and the system store list is
	// refreshed afterwards.
	creator.S(CertificateTextHelper.oo((string)systemStoreNameCombobox.SelectedItem));
	creator.W(1825);
	creator.K("sha256");
	// The second argument is a random integer from 0 up to, but not including, int.MaxValue.
	creator.h("CN=ExampleServer", new System.Random().Next(int.MaxValue));
	creator.P("UsePlatformSecurityAPI=true");
	// Re-reading the system store list makes the new entry appear; it is then looked up by its
	// first-column yy() value, the same as any other item.
	RefreshCertList(this.systemStoreCertificateList);
	if (this.systemStoreCertificateList.Items.Count > 0)
	{
		this.selectCert(this.systemStoreCertificateList, creator.n());
	}
	}
	catch (System.Exception ex)
	{
		MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}
}
}
}
