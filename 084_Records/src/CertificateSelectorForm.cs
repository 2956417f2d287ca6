/*
 * Implements a modal dialog for choosing one certificate or key from several sources: the local
 * machine or current user certificate stores, a PFX file, a PEM file, a DER/CER public key or
 * pasted data, and an SSH public key. The form is passed as both arguments to its
 * CertificateBuilder, and the builder's callbacks fill two buffers that the form then reads. TW
 * fills storeTypesArray with store names for the combo boxes. H fills certs with entries, which
 * become list rows. Whatever the user picks ends up in certificateProxy, which GetCurrentEntry
 * returns and SetCurrentEntry can restore by switching to the matching tab and reselecting it. The
 * constructor's mode argument decides whether public-key tabs or private-key tabs are offered.
 */
namespace Records {
  using System;
  using System.IO;
  using System.Collections;
  using System.Globalization;
  using System.Drawing;
  using System.ComponentModel;
  using System.Management;
  using System.Runtime.InteropServices;
  using System.Web;
  using Microsoft.VisualBasic;
  using System.Windows.Forms;
  using System.Security.Principal;

  using System.ServiceProcess;

  /// <summary>
  /// Form that also acts as the ICertificateListener for its own CertificateBuilder, so that store
  /// names and certificate entries enumerated by the builder flow back into this class.
  /// </summary>
  class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateListener
  {
    // util
    private static string formatODBCTimestampString(string ts) {
      // ParseExact requires exactly two-digit day, three-letter month name, four-digit year and
      // 24-hour time, and throws FormatException for anything else. The invariant culture makes
      // the English month names parse whatever the user's locale is, while ToShortDateString then
      // formats in the current culture for display.
      string retString = DateTime.ParseExact(ts, "dd-MMM-yyyy HH:mm:ss", NORMGREGORIANCULTURE).ToShortDateString();
      return retString;
    }
    private System.Windows.Forms.Button bCancel;
    private System.Windows.Forms.Button bOK;
    private System.Windows.Forms.Button bClear;
    private System.Windows.Forms.Button bNewCert;
    
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tpLocalMachineStore;
    private System.Windows.Forms.TabPage tpUserStore;
    private System.Windows.Forms.TabPage tpPFX;
    private System.Windows.Forms.TabPage tpPEM;
    private System.Windows.Forms.TabPage tpRawKey;
    private System.Windows.Forms.TabPage tpRawSSHKey;

    private System.Windows.Forms.GroupBox gbLocalMachineStore;
    private System.Windows.Forms.GroupBox gbLocalMachineStoreCerts;
    private System.Windows.Forms.ComboBox cbLocalMachineStores;

    private System.Windows.Forms.ListView lvLocalMachineStoreCerts;
    private System.Windows.Forms.ColumnHeader lvLocalMachineStoreCerts_cIssFor;
    private System.Windows.Forms.ColumnHeader lvLocalMachineStoreCerts_cIssBy;
    private System.Windows.Forms.ColumnHeader lvLocalMachineStoreCerts_cExpDate;

    private System.Windows.Forms.GroupBox gbUserStore;
    private System.Windows.Forms.GroupBox gbUserStoreCerts;
    private System.Windows.Forms.ComboBox cbUserStores;

    private System.Windows.Forms.ListView lvUserStoreCerts;
    private System.Windows.Forms.ColumnHeader lvUserStoreCerts_cIssFor;
    private System.Windows.Forms.ColumnHeader lvUserStoreCerts_cIssBy;
    private System.Windows.Forms.ColumnHeader lvUserStoreCerts_cExpDate;

    private System.Windows.Forms.GroupBox gbPFX;
    private System.Windows.Forms.Button bPFXBrowse;
    private System.Windows.Forms.GroupBox gbPFXCerts;
    private System.Windows.Forms.TextBox eKeyUser;
    private System.Windows.Forms.TextBox eKeyPW;
    private System.Windows.Forms.Button bPFXOpen;
    private System.Windows.Forms.Label lePFXLocalFile;
    private System.Windows.Forms.Label lePFXPW;
    
    private System.Windows.Forms.ListView lvPFXCerts;
    private System.Windows.Forms.ColumnHeader lvPFXCerts_cIssFor;
    private System.Windows.Forms.ColumnHeader lvPFXCerts_cIssBy;
    private System.Windows.Forms.ColumnHeader lvPFXCerts_cExpDate;
    
    private System.Windows.Forms.GroupBox gbCurUser;
    private System.Windows.Forms.Label lblCurIdentity;
    private System.Windows.Forms.Button bSetIdentity;

    private System.Windows.Forms.GroupBox gbPEM;
    private System.Windows.Forms.Label lePEMLocalFile;
    private System.Windows.Forms.Label lePEMPW;
    private System.Windows.Forms.TextBox ePEMDir;
    private System.Windows.Forms.TextBox ePEMPW;
    private System.Windows.Forms.Button bPEMBrowse;
    private System.Windows.Forms.Button bPEMOpen;

    private System.Windows.Forms.GroupBox gbPEMKey;
    private System.Windows.Forms.TextBox ePEMKeyTextBox;

    private System.Windows.Forms.GroupBox gbRawKey;
    private System.Windows.Forms.TextBox eRawKeyPath;
    private System.Windows.Forms.Button bRawKeyPathBrowse;
    private System.Windows.Forms.Button bRawKeyPathOpen;

    private System.Windows.Forms.GroupBox gbRawKeyData;
    private System.Windows.Forms.TextBox eRawKeyDataTextBox;

    private System.Windows.Forms.GroupBox gbRawSSHKey;
    private System.Windows.Forms.TextBox eRawSSHKeyPath;
    private System.Windows.Forms.Button bRawSSHKeyPathBrowse;
    private System.Windows.Forms.Button bRawSSHKeyPathOpen;

    private System.Windows.Forms.GroupBox gbRawSSHKeyData;
    private System.Windows.Forms.TextBox eRawSSHKeyDataTextBox;

    /// <summary>
    /// One file dialog is shared by every Browse button, and showFileSelector overwrites its Filter
    /// on each use.
    /// </summary>
    private System.Windows.Forms.OpenFileDialog backFileSelector;

#region generated junk
    /// <summary>
    /// Builds the controls and wires each event handler. OK and Clear start disabled until a
    /// selection exists. OK carries DialogResult.OK and Cancel carries DialogResult.Cancel, so
    /// either closes the modal form. Only the machine store combo is a DropDownList; the user store
    /// combo stays editable.
    /// </summary>
    private void InitializeComponent()
    {
	this.bCancel = new System.Windows.Forms.Button();
	this.bOK = new System.Windows.Forms.Button();
	this.bClear = new System.Windows.Forms.Button();
	this.bNewCert = new System.Windows.Forms.Button();
	this.backFileSelector = new System.Windows.Forms.OpenFileDialog();
	this.tabControl1 = new System.Windows.Forms.TabControl();
	this.tpUserStore = new System.Windows.Forms.TabPage();
	this.gbCurUser = new System.Windows.Forms.GroupBox();
	this.lblCurIdentity = new System.Windows.Forms.Label();
	this.bSetIdentity = new System.Windows.Forms.Button();
	this.gbUserStoreCerts = new System.Windows.Forms.GroupBox();
	this.lvUserStoreCerts = new System.Windows.Forms.ListView();
	this.lvUserStoreCerts_cIssFor = new System.Windows.Forms.ColumnHeader();
	this.lvUserStoreCerts_cIssBy = new System.Windows.Forms.ColumnHeader();
	this.lvUserStoreCerts_cExpDate = new System.Windows.Forms.ColumnHeader();
	this.gbUserStore = new System.Windows.Forms.GroupBox();
	this.cbUserStores = new System.Windows.Forms.ComboBox();
	this.tpLocalMachineStore = new System.Windows.Forms.TabPage();
	this.gbLocalMachineStoreCerts = new System.Windows.Forms.GroupBox();
	this.lvLocalMachineStoreCerts = new System.Windows.Forms.ListView();
	this.lvLocalMachineStoreCerts_cIssFor = new System.Windows.Forms.ColumnHeader();
	this.lvLocalMachineStoreCerts_cIssBy = new System.Windows.Forms.ColumnHeader();
	this.lvLocalMachineStoreCerts_cExpDate = new System.Windows.Forms.ColumnHeader();
	this.gbLocalMachineStore = new System.Windows.Forms.GroupBox();
	this.cbLocalMachineStores = new System.Windows.Forms.ComboBox();
	this.tpPFX = new System.Windows.Forms.TabPage();
	this.gbPFXCerts = new System.Windows.Forms.GroupBox();
	this.lvPFXCerts = new System.Windows.Forms.ListView();
	this.lvPFXCerts_cIssFor = new System.Windows.Forms.ColumnHeader();
	this.lvPFXCerts_cIssBy = new System.Windows.Forms.ColumnHeader();
	this.lvPFXCerts_cExpDate = new System.Windows.Forms.ColumnHeader();
	this.gbPFX = new System.Windows.Forms.GroupBox();
	this.lePFXPW = new System.Windows.Forms.Label();
	this.eKeyUser = new System.Windows.Forms.TextBox();
	this.eKeyPW = new System.Windows.Forms.TextBox();
	this.bPFXBrowse = new System.Windows.Forms.Button();
	this.lePFXLocalFile = new System.Windows.Forms.Label();
	this.bPFXOpen = new System.Windows.Forms.Button();
	this.tpPEM = new System.Windows.Forms.TabPage();
	this.gbPEM = new System.Windows.Forms.GroupBox();
	this.lePEMPW = new System.Windows.Forms.Label();
	this.ePEMPW = new System.Windows.Forms.TextBox();
	this.lePEMLocalFile = new System.Windows.Forms.Label();
	this.bPEMOpen = new System.Windows.Forms.Button();
	this.ePEMDir = new System.Windows.Forms.TextBox();
	this.bPEMBrowse = new System.Windows.Forms.Button();
	this.gbPEMKey = new System.Windows.Forms.GroupBox();
	this.ePEMKeyTextBox = new System.Windows.Forms.TextBox();
	this.tpRawKey = new System.Windows.Forms.TabPage();
	this.gbRawKey = new System.Windows.Forms.GroupBox();
	this.eRawKeyDataTextBox = new System.Windows.Forms.TextBox();
	this.gbRawKeyData = new System.Windows.Forms.GroupBox();
	this.bRawKeyPathOpen = new System.Windows.Forms.Button();
	this.eRawKeyPath = new System.Windows.Forms.TextBox();
	this.bRawKeyPathBrowse = new System.Windows.Forms.Button();
	this.tpRawSSHKey = new System.Windows.Forms.TabPage();
	this.gbRawSSHKey = new System.Windows.Forms.GroupBox();
	this.eRawSSHKeyDataTextBox = new System.Windows.Forms.TextBox();
	this.gbRawSSHKeyData = new System.Windows.Forms.GroupBox();
	this.bRawSSHKeyPathOpen = new System.Windows.Forms.Button();
	this.eRawSSHKeyPath = new System.Windows.Forms.TextBox();
	this.bRawSSHKeyPathBrowse = new System.Windows.Forms.Button();
	this.tabControl1.SuspendLayout();
	this.tpUserStore.SuspendLayout();
	this.gbCurUser.SuspendLayout();
	this.gbUserStoreCerts.SuspendLayout();
	this.gbUserStore.SuspendLayout();
	this.tpLocalMachineStore.SuspendLayout();
	this.gbLocalMachineStoreCerts.SuspendLayout();
	this.gbLocalMachineStore.SuspendLayout();
	this.tpPFX.SuspendLayout();
	this.gbPFXCerts.SuspendLayout();
	this.gbPFX.SuspendLayout();
	this.tpPEM.SuspendLayout();
	this.gbPEM.SuspendLayout();
	this.gbPEMKey.SuspendLayout();
	this.tpRawKey.SuspendLayout();
	this.gbRawKey.SuspendLayout();
	this.gbRawKeyData.SuspendLayout();
	this.tpRawSSHKey.SuspendLayout();
	this.gbRawSSHKey.SuspendLayout();
	this.SuspendLayout();
	// 
	// bCancel
	// 
	this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	this.bCancel.Location = new System.Drawing.Point(525, 334);
	this.bCancel.Name = "bCancel";
	this.bCancel.Size = new System.Drawing.Size(75, 23);
	this.bCancel.TabIndex = 6;
	this.bCancel.Text = "Cancel";
	// 
	// bOK
	// 
	this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
	this.bOK.Location = new System.Drawing.Point(444, 334);
	this.bOK.Name = "bOK";
	this.bOK.Size = new System.Drawing.Size(75, 23);
	this.bOK.TabIndex = 5;
	this.bOK.Text = "OK";
	this.bOK.Enabled = false;
	// 
	// bClear
	// 
	this.bClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.bClear.Location = new System.Drawing.Point(12, 334);
	this.bClear.Name = "bClear";
	this.bClear.Size = new System.Drawing.Size(75, 23);
	this.bClear.TabIndex = 6;
	this.bClear.Text = "Clear";
	this.bClear.Click += new System.EventHandler(this.clear);
	this.bClear.Enabled = false;
	// 
	// bNewCert
	// 
	this.bNewCert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.bNewCert.Location = new System.Drawing.Point(93, 334);
	this.bNewCert.Name = "bNewCert";
	this.bNewCert.Size = new System.Drawing.Size(125, 23);
	this.bNewCert.TabIndex = 6;
	this.bNewCert.Text = "Create New Certificate";
	this.bNewCert.Click += new System.EventHandler(this.createNewCert);
	// 
	// tabControl1
	// 
	this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.tabControl1.Controls.Add(this.tpLocalMachineStore);
	this.tabControl1.Controls.Add(this.tpUserStore);
	this.tabControl1.Controls.Add(this.tpPFX);
	this.tabControl1.Controls.Add(this.tpPEM);
	this.tabControl1.Controls.Add(this.tpRawKey);
	this.tabControl1.Controls.Add(this.tpRawSSHKey);
	this.tabControl1.Location = new System.Drawing.Point(12, 12);
	this.tabControl1.Name = "tabControl1";
	this.tabControl1.SelectedIndex = 0;
	this.tabControl1.Size = new System.Drawing.Size(588, 316);
	this.tabControl1.TabIndex = 7;
	this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabSelectionChanged);
	// 
	// tpLocalMachineStore
	// 
	this.tpLocalMachineStore.Controls.Add(this.gbLocalMachineStoreCerts);
	this.tpLocalMachineStore.Controls.Add(this.gbLocalMachineStore);
	this.tpLocalMachineStore.Location = new System.Drawing.Point(4, 22);
	this.tpLocalMachineStore.Name = "tpLocalMachineStore";
	this.tpLocalMachineStore.Size = new System.Drawing.Size(580, 290);
	this.tpLocalMachineStore.TabIndex = 0;
	this.tpLocalMachineStore.Text = "System Store";
	// 
	// gbLocalMachineStoreCerts
	// 
	this.gbLocalMachineStoreCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbLocalMachineStoreCerts.Controls.Add(this.lvLocalMachineStoreCerts);
	this.gbLocalMachineStoreCerts.Location = new System.Drawing.Point(3, 55);
	this.gbLocalMachineStoreCerts.Name = "gbLocalMachineStoreCerts";
	this.gbLocalMachineStoreCerts.Size = new System.Drawing.Size(574, 232);
	this.gbLocalMachineStoreCerts.TabIndex = 1;
	this.gbLocalMachineStoreCerts.TabStop = false;
	this.gbLocalMachineStoreCerts.Text = "Certificates";
	// 
	// lvLocalMachineStoreCerts
	// 
	this.lvLocalMachineStoreCerts.AllowColumnReorder = true;
	this.lvLocalMachineStoreCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.lvLocalMachineStoreCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvLocalMachineStoreCerts_cIssFor,
            this.lvLocalMachineStoreCerts_cIssBy,
            this.lvLocalMachineStoreCerts_cExpDate});
	this.lvLocalMachineStoreCerts.Location = new System.Drawing.Point(6, 19);
	this.lvLocalMachineStoreCerts.Name = "lvLocalMachineStoreCerts";
    this.lvLocalMachineStoreCerts.MultiSelect = false;
    this.lvLocalMachineStoreCerts.HideSelection = false;
    this.lvLocalMachineStoreCerts.FullRowSelect = true;
	this.lvLocalMachineStoreCerts.Size = new System.Drawing.Size(562, 207);
	this.lvLocalMachineStoreCerts.TabIndex = 0;
	this.lvLocalMachineStoreCerts.View = System.Windows.Forms.View.Details;
    this.lvLocalMachineStoreCerts.Click += new System.EventHandler(this.listViewSelectionChanged);
	// 
	// lvLocalMachineStoreCerts_cIssFor
	// 
	this.lvLocalMachineStoreCerts_cIssFor.Text = "Issued To";
	this.lvLocalMachineStoreCerts_cIssFor.Width = 204;
	// 
	// lvLocalMachineStoreCerts_cIssBy
	// 
	this.lvLocalMachineStoreCerts_cIssBy.Text = "Issued By";
	this.lvLocalMachineStoreCerts_cIssBy.Width = 204;
	// 
	// lvLocalMachineStoreCerts_cExpDate
	// 
	this.lvLocalMachineStoreCerts_cExpDate.Text = "Expiration Date";
	this.lvLocalMachineStoreCerts_cExpDate.Width = 150;
	// 
	// gbLocalMachineStore
	// 
	this.gbLocalMachineStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbLocalMachineStore.Controls.Add(this.cbLocalMachineStores);
	this.gbLocalMachineStore.Location = new System.Drawing.Point(3, 3);
	this.gbLocalMachineStore.Name = "gbLocalMachineStore";
	this.gbLocalMachineStore.Size = new System.Drawing.Size(574, 46);
	this.gbLocalMachineStore.TabIndex = 0;
	this.gbLocalMachineStore.TabStop = false;
	this.gbLocalMachineStore.Text = "Store";
	// 
	// cbLocalMachineStores
	// 
	this.cbLocalMachineStores.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.cbLocalMachineStores.Location = new System.Drawing.Point(6, 19);
	this.cbLocalMachineStores.Name = "cbLocalMachineStores";
	this.cbLocalMachineStores.Size = new System.Drawing.Size(562, 21);
	this.cbLocalMachineStores.TabIndex = 0;
	this.cbLocalMachineStores.DropDownStyle = ComboBoxStyle.DropDownList;
	this.cbLocalMachineStores.SelectedIndexChanged += new System.EventHandler(this.localMachineStoreTypeListChanged);
	// 
	// tpUserStore
	// 
	this.tpUserStore.Controls.Add(this.gbCurUser);
	this.tpUserStore.Controls.Add(this.gbUserStoreCerts);
	this.tpUserStore.Controls.Add(this.gbUserStore);
	this.tpUserStore.Location = new System.Drawing.Point(4, 22);
	this.tpUserStore.Name = "tpUserStore";
	this.tpUserStore.Size = new System.Drawing.Size(580, 290);
	this.tpUserStore.TabIndex = 1;
	this.tpUserStore.Text = "User Store";
	// 
	// gbCurUser
	// 
	this.gbCurUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.gbCurUser.Controls.Add(this.lblCurIdentity);
	this.gbCurUser.Controls.Add(this.bSetIdentity);
	this.gbCurUser.Location = new System.Drawing.Point(329, 3);
	this.gbCurUser.Name = "gbCurUser";
	this.gbCurUser.Size = new System.Drawing.Size(248, 46);
	this.gbCurUser.TabIndex = 1;
	this.gbCurUser.TabStop = false;
	this.gbCurUser.Text = "User Account";
	// 
	// lblCurIdentity
	// 
	this.lblCurIdentity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.lblCurIdentity.Location = new System.Drawing.Point(6, 22);
	this.lblCurIdentity.Name = "lblCurIdentity";
	this.lblCurIdentity.Size = new System.Drawing.Size(155, 18);
	this.lblCurIdentity.TabIndex = 0;
	this.lblCurIdentity.Text = "Current User";
	// 
	// bSetIdentity
	// 
	this.bSetIdentity.Location = new System.Drawing.Point(167, 17);
	this.bSetIdentity.Name = "bSetIdentity";
	this.bSetIdentity.Size = new System.Drawing.Size(75, 23);
	this.bSetIdentity.TabIndex = 1;
	this.bSetIdentity.Text = "Change...";
	this.bSetIdentity.Click += new System.EventHandler(this.changeUser);
	// 
	// gbUserStoreCerts
	// 
	this.gbUserStoreCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbUserStoreCerts.Controls.Add(this.lvUserStoreCerts);
	this.gbUserStoreCerts.Location = new System.Drawing.Point(3, 55);
	this.gbUserStoreCerts.Name = "gbUserStoreCerts";
	this.gbUserStoreCerts.Size = new System.Drawing.Size(574, 232);
	this.gbUserStoreCerts.TabIndex = 2;
	this.gbUserStoreCerts.TabStop = false;
	this.gbUserStoreCerts.Text = "Certificates";
	// 
	// lvUserStoreCerts
	// 
	this.lvUserStoreCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.lvUserStoreCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvUserStoreCerts_cIssFor,
            this.lvUserStoreCerts_cIssBy,
            this.lvUserStoreCerts_cExpDate});
	this.lvUserStoreCerts.Location = new System.Drawing.Point(6, 19);
	this.lvUserStoreCerts.Name = "lvUserStoreCerts";
    this.lvUserStoreCerts.MultiSelect = false;
    this.lvUserStoreCerts.HideSelection = false;
    this.lvUserStoreCerts.FullRowSelect = true;
	this.lvUserStoreCerts.Size = new System.Drawing.Size(562, 207);
	this.lvUserStoreCerts.TabIndex = 0;
	this.lvUserStoreCerts.View = System.Windows.Forms.View.Details;
    this.lvUserStoreCerts.Click += new System.EventHandler(this.listViewSelectionChanged);
	// 
	// lvUserStoreCerts_cIssFor
	// 
	this.lvUserStoreCerts_cIssFor.Text = "Issued To";
	this.lvUserStoreCerts_cIssFor.Width = 204;
	// 
	// lvUserStoreCerts_cIssBy
	// 
	this.lvUserStoreCerts_cIssBy.Text = "Issued By";
	this.lvUserStoreCerts_cIssBy.Width = 204;
	// 
	// lvUserStoreCerts_cExpDate
	// 
	this.lvUserStoreCerts_cExpDate.Text = "Expiration Date";
	this.lvUserStoreCerts_cExpDate.Width = 150;
	// 
	// gbUserStore
	// 
	this.gbUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbUserStore.Controls.Add(this.cbUserStores);
	this.gbUserStore.Location = new System.Drawing.Point(3, 3);
	this.gbUserStore.Name = "gbUserStore";
	this.gbUserStore.Size = new System.Drawing.Size(320, 46);
	this.gbUserStore.TabIndex = 0;
	this.gbUserStore.TabStop = false;
	this.gbUserStore.Text = "Store";
	// 
	// cbUserStores
	// 
	this.cbUserStores.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.cbUserStores.Location = new System.Drawing.Point(6, 19);
	this.cbUserStores.Name = "cbUserStores";
	this.cbUserStores.Size = new System.Drawing.Size(308, 21);
	this.cbUserStores.TabIndex = 0;
	this.cbUserStores.SelectedIndexChanged += new System.EventHandler(this.userStoreTypeListChanged);
	// 
	// tpPFX
	// 
	this.tpPFX.Controls.Add(this.gbPFXCerts);
	this.tpPFX.Controls.Add(this.gbPFX);
	this.tpPFX.Location = new System.Drawing.Point(4, 22);
	this.tpPFX.Name = "tpPFX";
	this.tpPFX.Size = new System.Drawing.Size(580, 290);
	this.tpPFX.TabIndex = 2;
	this.tpPFX.Text = "PFX Store";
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
            this.lvPFXCerts_cIssFor,
            this.lvPFXCerts_cIssBy,
            this.lvPFXCerts_cExpDate});
	this.lvPFXCerts.Location = new System.Drawing.Point(6, 19);
	this.lvPFXCerts.Name = "lvPFXCerts";
    this.lvPFXCerts.MultiSelect = false;
    this.lvPFXCerts.HideSelection = false;
    this.lvPFXCerts.FullRowSelect = true;
	this.lvPFXCerts.Size = new System.Drawing.Size(562, 179);
	this.lvPFXCerts.TabIndex = 0;
	this.lvPFXCerts.View = System.Windows.Forms.View.Details;
    this.lvPFXCerts.Click += new System.EventHandler(this.listViewSelectionChanged);
	// 
	// lvPFXCerts_cIssFor
	// 
	this.lvPFXCerts_cIssFor.Text = "Issued To";
	this.lvPFXCerts_cIssFor.Width = 204;
	// 
	// lvPFXCerts_cIssBy
	// 
	this.lvPFXCerts_cIssBy.Text = "Issued By";
	this.lvPFXCerts_cIssBy.Width = 204;
	// 
	// lvPFXCerts_cExpDate
	// 
	this.lvPFXCerts_cExpDate.Text = "Expiration Date";
	this.lvPFXCerts_cExpDate.Width = 150;
	// 
	// gbPFX
	// 
	this.gbPFX.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbPFX.Controls.Add(this.lePFXPW);
	this.gbPFX.Controls.Add(this.eKeyUser);
	this.gbPFX.Controls.Add(this.eKeyPW);
	this.gbPFX.Controls.Add(this.bPFXBrowse);
	this.gbPFX.Controls.Add(this.lePFXLocalFile);
	this.gbPFX.Controls.Add(this.bPFXOpen);
	this.gbPFX.Location = new System.Drawing.Point(3, 3);
	this.gbPFX.Name = "gbPFX";
	this.gbPFX.Size = new System.Drawing.Size(574, 74);
	this.gbPFX.TabIndex = 0;
	this.gbPFX.TabStop = false;
	this.gbPFX.Text = "PFX File";
	// 
	// lePFXPW
	// 
	this.lePFXPW.Location = new System.Drawing.Point(6, 50);
	this.lePFXPW.Name = "lePFXPW";
	this.lePFXPW.Size = new System.Drawing.Size(120, 13);
	this.lePFXPW.TabIndex = 3;
	this.lePFXPW.Text = "Password (Optional):";
	// 
	// eKeyUser
	// 
	this.eKeyUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.eKeyUser.Location = new System.Drawing.Point(132, 18);
	this.eKeyUser.Name = "eKeyUser";
	this.eKeyUser.Size = new System.Drawing.Size(355, 20);
	this.eKeyUser.TabIndex = 1;
	// 
	// eKeyPW
	// 
	this.eKeyPW.Location = new System.Drawing.Point(132, 47);
	this.eKeyPW.Name = "eKeyPW";
	this.eKeyPW.PasswordChar = '*';
	this.eKeyPW.Size = new System.Drawing.Size(200, 20);
	this.eKeyPW.TabIndex = 4;
	// 
	// bPFXBrowse
	// 
	this.bPFXBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
	this.bPFXBrowse.Name = "bPFXBrowse";
	this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
	this.bPFXBrowse.TabIndex = 2;
	this.bPFXBrowse.Text = "Browse...";
	this.bPFXBrowse.Click += new System.EventHandler(this.fileBrowse);
	// 
	// lePFXLocalFile
	// 
	this.lePFXLocalFile.Location = new System.Drawing.Point(6, 21);
	this.lePFXLocalFile.Name = "lePFXLocalFile";
	this.lePFXLocalFile.Size = new System.Drawing.Size(120, 13);
	this.lePFXLocalFile.TabIndex = 0;
	this.lePFXLocalFile.Text = "PFX File Location:";
	// 
	// bPFXOpen
	// 
	this.bPFXOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
	this.bPFXOpen.Name = "bPFXOpen";
	this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
	this.bPFXOpen.TabIndex = 5;
	this.bPFXOpen.Text = "Open";
	this.bPFXOpen.Click += new System.EventHandler(this.doPFXOpen);
	// 
	// tpPEM
	// 
	this.tpPEM.Controls.Add(this.gbPEM);
	this.tpPEM.Controls.Add(this.gbPEMKey);
	this.tpPEM.Location = new System.Drawing.Point(4, 22);
	this.tpPEM.Name = "tpPEM";
	this.tpPEM.Size = new System.Drawing.Size(580, 290);
	this.tpPEM.TabIndex = 3;
	this.tpPEM.Text = "PEM";
	// 
	// gbPEM
	// 
	this.gbPEM.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbPEM.Controls.Add(this.lePEMPW);
	this.gbPEM.Controls.Add(this.ePEMPW);
	this.gbPEM.Controls.Add(this.lePEMLocalFile);
	this.gbPEM.Controls.Add(this.bPEMOpen);
	this.gbPEM.Controls.Add(this.ePEMDir);
	this.gbPEM.Controls.Add(this.bPEMBrowse);
	this.gbPEM.Location = new System.Drawing.Point(3, 3);
	this.gbPEM.Name = "gbPEM";
	this.gbPEM.Size = new System.Drawing.Size(574, 74);
	this.gbPEM.TabIndex = 0;
	this.gbPEM.TabStop = false;
	this.gbPEM.Text = "PEM File";
	// 
	// lePEMPW
	// 
	this.lePEMPW.Location = new System.Drawing.Point(6, 50);
	this.lePEMPW.Name = "lePEMPW";
	this.lePEMPW.Size = new System.Drawing.Size(120, 13);
	this.lePEMPW.TabIndex = 3;
	this.lePEMPW.Text = "Password (Optional):";
	// 
	// ePEMPW
	// 
	this.ePEMPW.Location = new System.Drawing.Point(132, 47);
	this.ePEMPW.Name = "ePEMPW";
	this.ePEMPW.PasswordChar = '*';
	this.ePEMPW.Size = new System.Drawing.Size(200, 20);
	this.ePEMPW.TabIndex = 4;
	// 
	// lePEMLocalFile
	// 
	this.lePEMLocalFile.Location = new System.Drawing.Point(6, 21);
	this.lePEMLocalFile.Name = "lePEMLocalFile";
	this.lePEMLocalFile.Size = new System.Drawing.Size(120, 13);
	this.lePEMLocalFile.TabIndex = 0;
	this.lePEMLocalFile.Text = "PEM File Location:";
	// 
	// bPEMOpen
	// 
	this.bPEMOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
	this.bPEMOpen.Name = "bPEMOpen";
	this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
	this.bPEMOpen.TabIndex = 5;
	this.bPEMOpen.Text = "Open";
	this.bPEMOpen.Click += new System.EventHandler(this.doPFXOpen);
	// 
	// ePEMDir
	// 
	this.ePEMDir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.ePEMDir.Location = new System.Drawing.Point(132, 18);
	this.ePEMDir.Name = "ePEMDir";
	this.ePEMDir.Size = new System.Drawing.Size(355, 20);
	this.ePEMDir.TabIndex = 1;
	// 
	// bPEMBrowse
	// 
	this.bPEMBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
	this.bPEMBrowse.Name = "bPEMBrowse";
	this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
	this.bPEMBrowse.TabIndex = 2;
	this.bPEMBrowse.Text = "Browse...";
	this.bPEMBrowse.Click += new System.EventHandler(this.fileBrowse);
	// 
	// gbPEMKey
	// 
	this.gbPEMKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbPEMKey.Controls.Add(this.ePEMKeyTextBox);
	this.gbPEMKey.Location = new System.Drawing.Point(3, 83);
	this.gbPEMKey.Name = "gbPEMKey";
	this.gbPEMKey.Size = new System.Drawing.Size(574, 204);
	this.gbPEMKey.TabIndex = 1;
	this.gbPEMKey.TabStop = false;
	this.gbPEMKey.Text = "PEM-Encoded Key";
	// 
	// ePEMKeyTextBox
	// 
	this.ePEMKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.ePEMKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
	this.ePEMKeyTextBox.Location = new System.Drawing.Point(6, 19);
	this.ePEMKeyTextBox.Multiline = true;
	this.ePEMKeyTextBox.Name = "ePEMKeyTextBox";
	this.ePEMKeyTextBox.ScrollBars = ScrollBars.Both;
	this.ePEMKeyTextBox.Size = new System.Drawing.Size(562, 179);
	this.ePEMKeyTextBox.TabIndex = 0;
	// 
	// tpRawKey
	// 
	this.tpRawKey.Controls.Add(this.gbRawKey);
	this.tpRawKey.Controls.Add(this.gbRawKeyData);
	this.tpRawKey.Location = new System.Drawing.Point(4, 22);
	this.tpRawKey.Name = "tpRawKey";
	this.tpRawKey.Size = new System.Drawing.Size(580, 290);
	this.tpRawKey.TabIndex = 4;
	this.tpRawKey.Text = "Public Key / Certificate";
	// 
	// gbRawKey
	// 
	this.gbRawKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbRawKey.Controls.Add(this.eRawKeyDataTextBox);
	this.gbRawKey.Location = new System.Drawing.Point(3, 55);
	this.gbRawKey.Name = "gbRawKey";
	this.gbRawKey.Size = new System.Drawing.Size(574, 232);
	this.gbRawKey.TabIndex = 1;
	this.gbRawKey.TabStop = false;
	this.gbRawKey.Text = "Public Key Data";
	// 
	// eRawKeyDataTextBox
	// 
	this.eRawKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.eRawKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	this.eRawKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
	this.eRawKeyDataTextBox.Multiline = true;
	this.eRawKeyDataTextBox.Name = "eRawKeyDataTextBox";
	this.eRawKeyDataTextBox.ScrollBars = ScrollBars.Both;
	this.eRawKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
	this.eRawKeyDataTextBox.TabIndex = 0;
	this.eRawKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.rawKeyTextBoxModified);
	// 
	// gbRawKeyData
	// 
	this.gbRawKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbRawKeyData.Controls.Add(this.bRawKeyPathOpen);
	this.gbRawKeyData.Controls.Add(this.eRawKeyPath);
	this.gbRawKeyData.Controls.Add(this.bRawKeyPathBrowse);
	this.gbRawKeyData.Location = new System.Drawing.Point(3, 3);
	this.gbRawKeyData.Name = "gbRawKeyData";
	this.gbRawKeyData.Size = new System.Drawing.Size(574, 46);
	this.gbRawKeyData.TabIndex = 0;
	this.gbRawKeyData.TabStop = false;
	this.gbRawKeyData.Text = "Public Key";
	// 
	// bRawKeyPathOpen
	// 
	this.bRawKeyPathOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bRawKeyPathOpen.Location = new System.Drawing.Point(493, 17);
	this.bRawKeyPathOpen.Name = "bRawKeyPathOpen";
	this.bRawKeyPathOpen.Size = new System.Drawing.Size(75, 23);
	this.bRawKeyPathOpen.TabIndex = 2;
	this.bRawKeyPathOpen.Text = "Open";
	this.bRawKeyPathOpen.Click += new System.EventHandler(this.doPFXOpen);
	// 
	// eRawKeyPath
	// 
	this.eRawKeyPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.eRawKeyPath.Location = new System.Drawing.Point(6, 19);
	this.eRawKeyPath.Name = "eRawKeyPath";
	this.eRawKeyPath.Size = new System.Drawing.Size(400, 20);
	this.eRawKeyPath.TabIndex = 0;
	// 
	// bRawKeyPathBrowse
	// 
	this.bRawKeyPathBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bRawKeyPathBrowse.Location = new System.Drawing.Point(412, 17);
	this.bRawKeyPathBrowse.Name = "bRawKeyPathBrowse";
	this.bRawKeyPathBrowse.Size = new System.Drawing.Size(75, 23);
	this.bRawKeyPathBrowse.TabIndex = 1;
	this.bRawKeyPathBrowse.Text = "Browse...";
	this.bRawKeyPathBrowse.Click += new System.EventHandler(this.fileBrowse);
	// 
	// tpRawSSHKey
	// 
	this.tpRawSSHKey.Controls.Add(this.gbRawSSHKeyData);
	this.tpRawSSHKey.Controls.Add(this.gbRawSSHKey);
	this.tpRawSSHKey.Location = new System.Drawing.Point(4, 22);
	this.tpRawSSHKey.Name = "tpRawSSHKey";
	this.tpRawSSHKey.Size = new System.Drawing.Size(580, 290);
	this.tpRawSSHKey.TabIndex = 5;
	this.tpRawSSHKey.Text = "SSH Public Key";
	// 
	// gbRawSSHKey
	// 
	this.gbRawSSHKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbRawSSHKey.Controls.Add(this.eRawSSHKeyDataTextBox);
	this.gbRawSSHKey.Location = new System.Drawing.Point(3, 55);
	this.gbRawSSHKey.Name = "gbRawSSHKey";
	this.gbRawSSHKey.Size = new System.Drawing.Size(574, 232);
	this.gbRawSSHKey.TabIndex = 1;
	this.gbRawSSHKey.TabStop = false;
	this.gbRawSSHKey.Text = "SSH Public Key Data";
	// 
	// eRawSSHKeyDataTextBox
	// 
	this.eRawSSHKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.eRawSSHKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	this.eRawSSHKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
	this.eRawSSHKeyDataTextBox.Multiline = true;
	this.eRawSSHKeyDataTextBox.Name = "eRawSSHKeyDataTextBox";
	this.eRawSSHKeyDataTextBox.ScrollBars = ScrollBars.Both;
	this.eRawSSHKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
	this.eRawSSHKeyDataTextBox.TabIndex = 0;
	this.eRawSSHKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.rawSSHKeyTextBoxModified);
	// 
	// gbRawSSHKeyData
	// 
	this.gbRawSSHKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.gbRawSSHKeyData.Controls.Add(this.bRawSSHKeyPathOpen);
	this.gbRawSSHKeyData.Controls.Add(this.eRawSSHKeyPath);
	this.gbRawSSHKeyData.Controls.Add(this.bRawSSHKeyPathBrowse);
	this.gbRawSSHKeyData.Location = new System.Drawing.Point(3, 3);
	this.gbRawSSHKeyData.Name = "gbRawSSHKeyData";
	this.gbRawSSHKeyData.Size = new System.Drawing.Size(574, 46);
	this.gbRawSSHKeyData.TabIndex = 0;
	this.gbRawSSHKeyData.TabStop = false;
	this.gbRawSSHKeyData.Text = "SSH Public Key";
	// 
	// bRawSSHKeyPathOpen
	// 
	this.bRawSSHKeyPathOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bRawSSHKeyPathOpen.Location = new System.Drawing.Point(493, 17);
	this.bRawSSHKeyPathOpen.Name = "bRawSSHKeyPathOpen";
	this.bRawSSHKeyPathOpen.Size = new System.Drawing.Size(75, 23);
	this.bRawSSHKeyPathOpen.TabIndex = 2;
	this.bRawSSHKeyPathOpen.Text = "Open";
	this.bRawSSHKeyPathOpen.Click += new System.EventHandler(this.doPFXOpen);
	// 
	// eRawSSHKeyPath
	// 
	this.eRawSSHKeyPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.eRawSSHKeyPath.Location = new System.Drawing.Point(6, 19);
	this.eRawSSHKeyPath.Name = "eRawSSHKeyPath";
	this.eRawSSHKeyPath.Size = new System.Drawing.Size(400, 20);
	this.eRawSSHKeyPath.TabIndex = 0;
	// 
	// bRawSSHKeyPathBrowse
	// 
	this.bRawSSHKeyPathBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	this.bRawSSHKeyPathBrowse.Location = new System.Drawing.Point(412, 17);
	this.bRawSSHKeyPathBrowse.Name = "bRawSSHKeyPathBrowse";
	this.bRawSSHKeyPathBrowse.Size = new System.Drawing.Size(75, 23);
	this.bRawSSHKeyPathBrowse.TabIndex = 1;
	this.bRawSSHKeyPathBrowse.Text = "Browse...";
	this.bRawSSHKeyPathBrowse.Click += new System.EventHandler(this.fileBrowse);
	// 
	// CertificateSelectorForm
	// 
	this.AcceptButton = this.bOK;
	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	this.CancelButton = this.bCancel;
	this.ClientSize = new System.Drawing.Size(612, 369);
	this.Controls.Add(this.tabControl1);
	this.Controls.Add(this.bOK);
	this.Controls.Add(this.bNewCert);
	this.Controls.Add(this.bClear);
	this.Controls.Add(this.bCancel);
	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
	this.Name = "CertificateSelectorForm";
	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
	this.Text = "Select a Public Key or Certificate";
	this.tabControl1.ResumeLayout(false);
	this.tpUserStore.ResumeLayout(false);
	this.gbCurUser.ResumeLayout(false);
	this.gbUserStoreCerts.ResumeLayout(false);
	this.gbUserStore.ResumeLayout(false);
	this.tpLocalMachineStore.ResumeLayout(false);
	this.gbLocalMachineStoreCerts.ResumeLayout(false);
	this.gbLocalMachineStore.ResumeLayout(false);
	this.tpPFX.ResumeLayout(false);
	this.gbPFXCerts.ResumeLayout(false);
	this.gbPFX.ResumeLayout(false);
	this.gbPFX.PerformLayout();
	this.tpPEM.ResumeLayout(false);
	this.gbPEM.ResumeLayout(false);
	this.gbPEM.PerformLayout();
	this.gbPEMKey.ResumeLayout(false);
	this.gbPEMKey.PerformLayout();
	this.tpRawKey.ResumeLayout(false);
	this.gbRawKey.ResumeLayout(false);
	this.gbRawKey.PerformLayout();
	this.gbRawKeyData.ResumeLayout(false);
	this.gbRawKeyData.PerformLayout();
	this.tpRawSSHKey.ResumeLayout(false);
	this.gbRawSSHKey.ResumeLayout(false);
	this.gbRawSSHKey.PerformLayout();
	this.gbRawSSHKeyData.ResumeLayout(false);
    this.gbRawSSHKeyData.PerformLayout();
    this.ResumeLayout(false);

        }
#endregion

    /// <summary>
    /// These values are compared with the result of f() on a CertificateEntry to pick a tab, and
    /// they are passed to enroller.k before loading. The gaps between the numbers are deliberate
    /// and must be kept as they stand.
    /// </summary>
    private const int STORE_TYPE_USER             = 0;
    private const int STORE_TYPE_MACHINE          = 1;
    private const int STORE_TYPE_PFX_FILE         = 2;
    private const int STORE_TYPE_PEM_KEY          = 6;
    private const int STORE_TYPE_PUBLIC_KEY_FILE  = 8;
    private const int STORE_TYPE_PUBLIC_KEY_DATA  = 9;
    private const int STORE_TYPE_SSH_PUBLIC_KEY   = 10;

    /// <summary>
    /// Currently selected entry, or null. Every tab writes it, and GetCurrentEntry returns it.
    /// </summary>
    private CertificateEntry       certificateProxy = null;
    private CertificateBuilder     enroller       = null;
    private UserAccountManager     userManager    = null;

    /// <summary>
    /// Scratch buffer that is filled only through the H callback while refreshStore runs, and is
    /// emptied before and after each use.
    /// </summary>
    private ArrayList               certs           = new ArrayList();
    /// <summary>
    /// Scratch buffer that is filled only through the TW callback while loadStoreTypes runs.
    /// </summary>
    private ArrayList               storeTypesArray = new ArrayList();

    /// <summary>
    /// True for any mode other than 1. In that mode private-key oriented tabs and filters are used,
    /// and H drops entries whose accepted flag is false.
    /// </summary>
    private bool importMode = false;

    public CertificateSelectorForm() : this(1)
    {
    }

    /// <summary>
    /// Mode 1 gives the public key/certificate chooser with all six tabs. Any other mode hides the
    /// two public-key tabs. Mode 3 additionally hides PEM, PFX and User Store, leaving only the
    /// system store.
    /// </summary>
    public CertificateSelectorForm(int mode)
    {
        importMode = (mode != 1);

        // Required for Windows Form Designer support
        InitializeComponent();

        // The form is both listener arguments, so the builder's enumeration results arrive through
        // this class's ICertificateListener methods.
        this.enroller = new CertificateBuilder(this, this);
        this.userManager = new UserAccountManager();
        if (importMode)
        {
            this.Name = "PrivateKeySelectorForm";
            this.Text = "Select a Private Key";
            tabControl1.TabPages.Remove(tpRawKey);
            tabControl1.TabPages.Remove(tpRawSSHKey);
            if (mode == 3)
            {
                tabControl1.TabPages.Remove(tpPEM);
                tabControl1.TabPages.Remove(tpPFX);
                tabControl1.TabPages.Remove(tpUserStore);
            }            
            tabControl1.SelectedTab = tpLocalMachineStore;
        }
        else
        {
            tabControl1.SelectedTab = tpUserStore;
        }
        
        // SelectedIndexChanged only fires when the index really changes, and the system store tab
        // is already index 0. This explicit call guarantees the initial store list is loaded even
        // when the selection did not move.
        tabSelectionChanged(null, null);
    }

    // UI Events
    private void clear(object sender, System.EventArgs e)
    {
        // Only the three list-based tabs are deselected. The PEM and raw key text boxes keep their
        // contents.
        lvLocalMachineStoreCerts.SelectedItems.Clear();
        lvUserStoreCerts.SelectedItems.Clear();
        this.lvPFXCerts.SelectedItems.Clear();

        certificateProxy = null;
        bClear.Enabled = false;        
    }
    /// <summary>
    /// Any tab switch disables OK until something on the new tab is chosen. The two store tabs
    /// reload their store-name combo, which in turn triggers a certificate list refresh through the
    /// combo's SelectedIndexChanged handler.
    /// </summary>
    private void tabSelectionChanged(object sender, System.EventArgs e)
    {
        bOK.Enabled           = false;
        this.bNewCert.Visible = false;

        if (tabControl1.SelectedTab == tpLocalMachineStore)
        {
            bNewCert.Visible = true;
            this.loadStoreTypes(STORE_TYPE_MACHINE, this.cbLocalMachineStores);
        }
        else if (tabControl1.SelectedTab == tpUserStore)
        {
            this.showUserDialog();
        }
    }
    void ICertificateListener.U(byte[] data, string name, string detail, string extra, int number, int count)
    {
    }
    /// <summary>
    /// Called by the builder for each certificate during enumeration. Example: with importMode true
    /// and accepted false the entry is skipped; in every other case it is built from the builder's
    /// b, O and h results plus name, and queued in certs.
    /// </summary>
    void ICertificateListener.H(byte[] data, string name, string detail, string extra, bool accepted)
    {
        bool skip = (this.importMode && !accepted);
        if (!skip) this.certs.Add(new CertificateEntry(enroller.b(), enroller.O(), enroller.h(), name));
    }
    void ICertificateListener.F(string message, int code, string detail, int count)
    {
    }
    void ICertificateListener.jQ(int code, string message)
    {
    }
    /// <summary>
    /// Each store name reported by the builder is appended for loadStoreTypes to copy into its
    /// combo box.
    /// </summary>
    void ICertificateListener.TW(string strTypes) 
    {
        this.storeTypesArray.Add(strTypes);
    }

    protected CertificateEntry GetCurrentEntry()
    {
        return certificateProxy;
    }
    /// <summary>
    /// Works in two passes. First it switches to the tab for the entry's type and runs
    /// tabSelectionChanged so that store lists are populated. Then it selects or reloads the entry
    /// inside that tab. A null value falls back to the system store tab. Any exception is shown to
    /// the user instead of propagating.
    /// </summary>
    protected void SetCurrentEntry(CertificateEntry value)
    {
        try
        {
            if (value != null)
            {
                switch (value.f())
                {
                    case STORE_TYPE_USER:
                        this.tabControl1.SelectedTab = tpUserStore;
                        break;
                    case STORE_TYPE_MACHINE:
                        this.tabControl1.SelectedTab = tpLocalMachineStore;
                        break;
                    case STORE_TYPE_PFX_FILE:
                        this.tabControl1.SelectedTab = tpPFX;
                        break;
                    case STORE_TYPE_PEM_KEY:
                        this.tabControl1.SelectedTab = tpPEM;
                        break;
                    case STORE_TYPE_PUBLIC_KEY_FILE:
                    case STORE_TYPE_PUBLIC_KEY_DATA:
                        this.tabControl1.SelectedTab = tpRawKey;
                        break;
                    case STORE_TYPE_SSH_PUBLIC_KEY:
                        this.tabControl1.SelectedTab = tpRawSSHKey;
                        break;
                }
            }
            else
            {
                this.tabControl1.SelectedTab = tpLocalMachineStore;
            }

            this.tabSelectionChanged(null, null);

            if (value != null)
            {
                switch (value.f())
                {
                    case STORE_TYPE_USER:
                        this.cbUserStores.SelectedItem = CertificateCodec.L(value.t());
                        // refreshSelectedMMStore matches by the DB() value through
                        // CertificateCodec.Yk, so a row is found only if setting SelectedItem
                        // above reloaded the list containing it.
                        refreshSelectedMMStore(this.lvUserStoreCerts, value);
                        break;
                    case STORE_TYPE_MACHINE:
                        this.cbLocalMachineStores.SelectedItem = CertificateCodec.L(value.t());
                        refreshSelectedMMStore(this.lvLocalMachineStoreCerts, value);
                        break;
                    case STORE_TYPE_PFX_FILE:
                        this.eKeyUser.Text = CertificateCodec.L(value.t());
                        this.eKeyPW.Text   = value.S();
                        // The PFX file is reopened with the saved path and password, the list
                        // rebuilt, and then the saved entry reselected.
                        loadFilebasedStore(STORE_TYPE_PFX_FILE, this.eKeyUser.Text, this.eKeyPW.Text);
                        refreshStore(this.lvPFXCerts);
                        refreshSelectedMMStore(this.lvPFXCerts, value);
                        break;
                    case STORE_TYPE_PEM_KEY:
                        receivePEMStore(value);
                        break;
                    case STORE_TYPE_PUBLIC_KEY_FILE:
                    case STORE_TYPE_PUBLIC_KEY_DATA:
                        receivePublicKey(value);
                        break;
                    case STORE_TYPE_SSH_PUBLIC_KEY:
                        receiveSSHKeyStore(value);
                        break;
                }
            }
        }
        catch (Exception e)
        {
            MessageBox.Show(this, e.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
    private void showUserDialog()
    {
        // Get the current User
        string curDomain = System.Environment.UserDomainName;
        string curUser   = System.Environment.UserName;
        // An empty domain name gives a label without the backslash prefix.
        if (curDomain.Length > 0) this.lblCurIdentity.Text = curDomain +  "\\" + curUser;
                                  else this.lblCurIdentity.Text = curUser;

        this.loadStoreTypes(STORE_TYPE_USER, this.cbUserStores);
    }
    // Certificate store Selection Changed
    private void loadStoreTypes(int storeLocation, ComboBox list)
    {
        // Both the buffer and the combo are cleared first, so names from a previous location never
        // leak into this list.
        this.storeTypesArray.Clear();
        list.Items.Clear();

        this.enroller.k(storeLocation);
        switch (storeLocation)
        {
            case STORE_TYPE_USER:
                this.enroller.M(); break;
            case STORE_TYPE_MACHINE:
                this.enroller.k();  break;
        }
        // Anything now in storeTypesArray arrived through TW during the enroller calls above.
        foreach (string type in this.storeTypesArray) list.Items.Add(type);

        // Selecting index 0 raises SelectedIndexChanged, which loads that store's certificates. An
        // empty list leaves the certificate view untouched.
        if (list.Items.Count > 0) list.SelectedIndex = 0;

        this.storeTypesArray.Clear();
    }

     // Personal Store Loader
    private void loadFilebasedStore(int operation, string location, string pw)
    {
        // The order is fixed: operation, then password, then location. The same sequence serves
        // system stores (with an empty password) and PFX files.
        this.enroller.k(operation);
        this.enroller.y(pw);
        this.enroller.r(CertificateCodec.DB(location));
    }
    private void userStoreTypeListChanged(Object sender, System.EventArgs e)
    {
        // The selected item is cast to string. A null selection is still passed on to
        // CertificateCodec.DB.
        this.loadFilebasedStore(STORE_TYPE_USER, (string)((ComboBox)sender).SelectedItem, "");
        this.refreshStore(lvUserStoreCerts);
    }
    private void localMachineStoreTypeListChanged(Object sender, System.EventArgs e)
    {
        this.loadFilebasedStore(STORE_TYPE_MACHINE, (string)((ComboBox)sender).SelectedItem, "");
        this.refreshStore(lvLocalMachineStoreCerts);
    }

    /// <summary>
    /// Rebuilds the rows from scratch. certs is cleared, enroller.fL is called, and each entry that
    /// reached certs through H becomes a row of DB(), DD() and the reformatted r() value. The entry
    /// itself is kept in Tag so that selection can recover it.
    /// </summary>
    private void refreshStore(ListView tgtStore)
    {
        tgtStore.Items.Clear();
        tgtStore.Focus();

        this.certs.Clear();
        this.enroller.fL();

        foreach (CertificateEntry cert in this.certs)
        {
            ListViewItem item = new ListViewItem();
            item.Text = cert.DB();
            item.SubItems.Add(cert.DD());
            // A value not in the exact parse pattern throws here and aborts the rest of the
            // refresh.
            item.SubItems.Add(formatODBCTimestampString(cert.r()));
            item.Tag = cert;  
            tgtStore.Items.Add(item);
        }

        // Emptied again so the next H callback sequence starts clean.
        this.certs.Clear();

        if (tgtStore.Items.Count > 0)
        {
            // select the first item
            this.refreshSelectedMMStore(tgtStore, (CertificateEntry)tgtStore.Items[0].Tag);
        }
    }
    /// <summary>
    /// Wired to Click rather than to selection events, so it runs when a row is clicked. A click on
    /// empty space leaves no selected item and returns without changing the current entry.
    /// </summary>
    private void listViewSelectionChanged(Object sender, System.EventArgs e)
    {
        ListView s = sender as ListView;
        if ((s == null) || (s.SelectedItems.Count < 1)) return;

        this.certificateProxy = (CertificateEntry)s.SelectedItems[0].Tag;
        this.enroller.C(this.certificateProxy);
        
        this.bClear.Enabled = bOK.Enabled = true;
    }

    /// <summary>
    /// Selects every row whose DB() value matches the target according to CertificateCodec.Yk.
    /// MultiSelect is false, so the last match wins, and certificateProxy ends up as that row's
    /// entry. If nothing matches, the current entry and the button states stay as they were.
    /// </summary>
    private void refreshSelectedMMStore(ListView tgtStore, CertificateEntry tgtCert)
    {
        tgtStore.SelectedItems.Clear();
        tgtStore.Focus();
        
        foreach (ListViewItem ctl in tgtStore.Items)
        {
            CertificateEntry myC = (CertificateEntry)ctl.Tag;

            if (CertificateCodec.Yk(tgtCert.DB(), myC.DB()))
            {
                ctl.Selected = true;
                ctl.Focused  = true;
                this.certificateProxy = myC;
                bClear.Enabled = bOK.Enabled = true;                
            }
        }
    }

    #region File-based I/O
    /// <summary>
    /// Dispatches on the sending button. Any sender not matched explicitly is treated as the PEM
    /// Browse button, whose filter depends on importMode.
    /// </summary>
    private void fileBrowse(object sender, System.EventArgs e)
    {
        if (sender == this.bPFXBrowse)
        {
            this.showFileSelector(this.eKeyUser, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
        }
        
        else if (sender == this.bRawKeyPathBrowse)
        {
            this.showFileSelector(this.eRawKeyPath, "Certificate Files (*.cer;*.der)|*.cer;*.der");
        }
        
        else if (sender == this.bRawSSHKeyPathBrowse)
        {
            this.showFileSelector(this.eRawSSHKeyPath, "SSH Public Key Files (*)|*");
        }
        else
        {
            if (importMode)
            {
                showFileSelector(ePEMDir, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
            }
            else
            {
                showFileSelector(ePEMDir, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
            }
        }
    }
    private void showFileSelector(TextBox textBox, string str)
    {
        // "All Files" is always appended as a last filter choice. The text box changes only when
        // the user confirms with OK.
        this.backFileSelector.Filter = str + "|All Files (*.*)|*.*";
        if (this.backFileSelector.ShowDialog() == DialogResult.OK) textBox.Text = this.backFileSelector.FileName;
    }
    /// <summary>
    /// The key text shows Dk(), followed by a CRLF and the decoded O() value only when that value
    /// is non-empty. The entry becomes the current selection immediately, without any further
    /// loading.
    /// </summary>
    private void receivePEMStore(CertificateEntry cert)
    {
        ePEMDir.Text        = CertificateCodec.L(cert.t());
        ePEMPW.Text         = cert.S();
        ePEMKeyTextBox.Text = cert.Dk();
        string relayText2 = CertificateCodec.L(cert.O());
        bool test = (relayText2.Length>0);
        if (test)
        {
            ePEMKeyTextBox.Text = ePEMKeyTextBox.Text + "\r\n" + relayText2;
        }
        this.certificateProxy = cert;
        this.bClear.Enabled = bOK.Enabled = true;
    }
    /// <summary>
    /// ModifiedChanged fires whenever the flag flips, including when code resets it to false. The
    /// early return makes only user edits parse the text. Emptying the box clears the selection.
    /// </summary>
    private void rawKeyTextBoxModified(Object sender, System.EventArgs e)
    {
        if (!this.eRawKeyDataTextBox.Modified) return;

        try
        {
            string rawKeyData = this.eRawKeyDataTextBox.Text;
                   if (rawKeyData.Length == 0)  this.receivePublicKey(null);
              else this.receivePublicKey(new CertificateEntry(CertificateCodec.DB(rawKeyData)));
        }
        catch (Exception err)
        {
            MessageBox.Show(this, err.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Resetting the flag lets the next keystroke raise ModifiedChanged again and retry the
            // parse.
            this.eRawKeyDataTextBox.Modified = false;
        }
    }
    /// <summary>
    /// File-based entries show their path and decoded O() data. Entries made from pasted data show
    /// no path and put the decoded t() value in the box. A null entry disables OK and Clear.
    /// </summary>
    private void receivePublicKey(CertificateEntry cert)
    {
        bool test1 = (cert != null);
        if (test1)
        {
            test1 = (cert.f() == STORE_TYPE_PUBLIC_KEY_FILE);
            if (test1)
            {
                eRawKeyPath.Text =  CertificateCodec.L(cert.t());
                this.eRawKeyDataTextBox.Text = CertificateCodec.L(cert.O());
            }
            else
            {
                this.eRawKeyPath.Text = "";
                this.eRawKeyDataTextBox.Text = CertificateCodec.L(cert.t());
            }
            this.bClear.Enabled = bOK.Enabled = true;
        }
        else
        {
            this.bClear.Enabled = bOK.Enabled = false;
        }
        // Reset after the text is written, so a later user edit flips the flag and reaches
        // rawKeyTextBoxModified again.
        eRawKeyDataTextBox.Modified = false;

        this.certificateProxy = cert;
    }
    /// <summary>
    /// Same pattern as the raw key handler, except the text is wrapped as an SSH-type entry with an
    /// empty password and "*" as the last argument.
    /// </summary>
    private void rawSSHKeyTextBoxModified(Object sender, System.EventArgs e)
    {
        if (!this.eRawSSHKeyDataTextBox.Modified) return;

        try
        {
            string rawKeyData = this.eRawSSHKeyDataTextBox.Text;
                   if (rawKeyData.Length == 0)  this.receiveSSHKeyStore(null);
              else this.receiveSSHKeyStore(new CertificateEntry(STORE_TYPE_SSH_PUBLIC_KEY, CertificateCodec.DB(rawKeyData), "", "*"));
        }
        catch (Exception err)
        {
            MessageBox.Show(this, err.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.eRawSSHKeyDataTextBox.Modified = false;
        }
    }
    /// <summary>
    /// The box is refilled from the entry's decoded O() value, and Modified is cleared so this
    /// write is not treated as a user edit.
    /// </summary>
    private void receiveSSHKeyStore(CertificateEntry cert)
    {
        bool test1 = (cert != null);
        if (test1)
        {
            this.eRawSSHKeyDataTextBox.Text = CertificateCodec.L(cert.O());
            this.bClear.Enabled = bOK.Enabled = true;
        }
        else
        {
            this.bClear.Enabled = bOK.Enabled = false;
        }
        eRawSSHKeyDataTextBox.Modified = false;

        this.certificateProxy = cert;
    }
    /// <summary>
    /// Shared by all four Open buttons. PFX loads a store and lists its certificates, while PEM,
    /// public key and SSH build a single entry from the typed path. Errors from any branch appear
    /// in one message box.
    /// </summary>
    private void doPFXOpen(object sender, System.EventArgs e)
    {
        try
        {
            if (sender == this.bPFXOpen)
            {
                loadFilebasedStore(STORE_TYPE_PFX_FILE, this.eKeyUser.Text, this.eKeyPW.Text);
                this.refreshStore(lvPFXCerts);
            }
            else if (sender == bPEMOpen)
            {
                receivePEMStore(new CertificateEntry(STORE_TYPE_PEM_KEY, this.ePEMDir.Text, this.ePEMPW.Text, "*"));
            }
            else if (sender == bRawKeyPathOpen)
            {
                receivePublicKey(new CertificateEntry(eRawKeyPath.Text));
            }
            else if (sender == bRawSSHKeyPathOpen)
            {
                receiveSSHKeyStore(new CertificateEntry(STORE_TYPE_SSH_PUBLIC_KEY, eRawSSHKeyPath.Text, "", "*"));
            }
        }
        catch (Exception err)
        {
            MessageBox.Show(this, err.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
    #endregion

    /// <summary>
    /// After a successful login, the credentials go to userManager.q and the user store list is
    /// reloaded. The label is rebuilt from Environment user and domain names.
    /// </summary>
    private void changeUser(object sender, System.EventArgs e)
    {
        try
        {
            LoginForm login = new LoginForm();
            if (login.ShowDialog(this) == DialogResult.OK)
            {
                this.userManager.q(login.GetUsername(), login.GetPassword());
                this.showUserDialog();
            }
        }
        catch (Exception err)
        {
            MessageBox.Show(this, err.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void createNewCert(object sender, System.EventArgs e)
    {
        // Certificate templates are available in Windows Vista and Windows 2008 and later.
        if (Environment.OSVersion.Version.Major <= 5)
        {
            MessageBox.Show ("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
        }
        else
        {
            try
            {
            // A separate builder is used with a null first argument, so its events do not reach
            // this form's buffers.
            CertificateBuilder enr = new CertificateBuilder(null, new object());
            enr.k("UsePlatformSecurityAPI=false");
            enr.C(new CertificateEntry());
            enr.f().w("1.3.6.1.5.5.7.3.1");
            // The literal 1 here equals STORE_TYPE_MACHINE.
            enr.k(1);
            // The target store name comes from the machine combo box. If nothing is selected there,
            // null is passed on.
            enr.r(CertificateCodec.DD((string)this.cbLocalMachineStores.SelectedItem));
            enr.M(1825);
            enr.p("sha256");

            // Random.Next(Int32.MaxValue) yields a value from 0 to Int32.MaxValue minus 1.
            enr.f("CN=MelmeTroServer", new Random().Next(Int32.MaxValue));
            // The property is set back to true after the f call above, mirroring the false it was
            // given at the start of this sequence.
            enr.k("UsePlatformSecurityAPI=true");

            // The machine store list is refreshed afterwards.
            this.refreshStore(lvLocalMachineStoreCerts);
            
            // The list is rebuilt through this form's own enroller, and the entry returned by
            // enr.f() is then looked up by its DB() value to select the new row.
            if (lvLocalMachineStoreCerts.Items.Count > 0) refreshSelectedMMStore(lvLocalMachineStoreCerts, enr.f());
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// The invariant culture keeps the timestamp parse independent of the user's regional settings.
    /// </summary>
    private static System.IFormatProvider NORMGREGORIANCULTURE = System.Globalization.CultureInfo.InvariantCulture;}
}
