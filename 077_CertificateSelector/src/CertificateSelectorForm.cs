/*
 * A modal WinForms dialog lets the user pick a certificate or key from a system store, a user
 * store, a PFX file, a PEM file, a public key or certificate file, or SSH key data, and
 * GetSelectedEntry and SetSelectedEntry expose that pick. The form owns one CertificateBuilder and
 * implements ICertificateListener: storeNames is filled only by the Nc callback and certificates
 * only by D, and both are cleared before and after use. Switching tabs loads store names into a
 * combo box, and choosing a store opens it and fills the matching list view, whose first matching
 * row is then selected. The file tabs build a CertificateEntry straight from browsed or typed
 * input. Setting an entry switches to the tab for its s() code and reloads its store, file or key
 * text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace CertificateSelector
{
 /// <summary>
 /// Besides being the dialog, the form is the listener the builder is given, so its D and Nc
 /// implementations below feed the lists it displays.
 /// </summary>
 internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateListener
 {
  #region Private Fields
  private System.Windows.Forms.Button btnCancel;
  private System.Windows.Forms.Button btnOK;
  private System.Windows.Forms.Button btnClear;
  private System.Windows.Forms.Button btnCreateCert;
  private System.Windows.Forms.TabControl tabCertType;
  private System.Windows.Forms.TabPage pageSystem;
  private System.Windows.Forms.TabPage pageUser;
  private System.Windows.Forms.TabPage pagePfxFile;
  private System.Windows.Forms.TabPage pagePemFile;
  private System.Windows.Forms.TabPage pageFileCert;
  private System.Windows.Forms.TabPage pageSshFile;
  private System.Windows.Forms.GroupBox grpStoreSys;
  private System.Windows.Forms.GroupBox grpCertSys;
  private System.Windows.Forms.ComboBox cmbStoreSys;
  private System.Windows.Forms.ListView lstCertSys;
  private System.Windows.Forms.ColumnHeader colIssuedToSys;
  private System.Windows.Forms.ColumnHeader colIssuedBySys;
  private System.Windows.Forms.ColumnHeader colExpirationSys;
  private System.Windows.Forms.GroupBox grpCertUser;
  private System.Windows.Forms.ListView lstCertUser;
  private System.Windows.Forms.ColumnHeader colIssuedToUser;
  private System.Windows.Forms.ColumnHeader colIssuedByUser;
  private System.Windows.Forms.ColumnHeader colExpirationUser;
  private System.Windows.Forms.GroupBox grpStoreUser;
  private System.Windows.Forms.ComboBox cmbStoreUser;
  private System.Windows.Forms.GroupBox grpImpersonate;
  private System.Windows.Forms.GroupBox grpCertPfx;
  private System.Windows.Forms.ListView lstCertPfx;
  private System.Windows.Forms.ColumnHeader colIssuedToPfx;
  private System.Windows.Forms.ColumnHeader colIssuedByPfx;
  private System.Windows.Forms.ColumnHeader colExpirationPfx;
  private System.Windows.Forms.GroupBox grpPfxFilePfx;
  private System.Windows.Forms.Button btnBrowsePfx;
  private System.Windows.Forms.GroupBox grpKeyPem;
  private System.Windows.Forms.TextBox txtKeyPem;
  private System.Windows.Forms.TextBox txtPfxFilePfx;
  private System.Windows.Forms.Button btnOpenPfx;
  private System.Windows.Forms.GroupBox grpPublicKeyData;
  private System.Windows.Forms.TextBox txtPublicKeyData;
  private System.Windows.Forms.GroupBox grpFilePublicKey;
  private System.Windows.Forms.Button btnOpenFilePublicKey;
  private System.Windows.Forms.Button btnBrowseFilePublicKey;
  private System.Windows.Forms.TextBox txtFilePublicKey;
  private System.Windows.Forms.OpenFileDialog dlgOpenFile;
  private System.Windows.Forms.Label lblCurrentImpersonate;
  private System.Windows.Forms.Button btnImpersonate;
  private System.Windows.Forms.Label lblPfxPasswordPfx;
  private System.Windows.Forms.TextBox txtPfxPasswordPfx;
  private System.Windows.Forms.Label lblPfxFilePfx;
  private System.Windows.Forms.GroupBox grpPemFilePem;
  private System.Windows.Forms.Label lblPemPasswordPem;
  private System.Windows.Forms.TextBox txtPemPasswordPem;
  private System.Windows.Forms.Label lblPemFilePem;
  private System.Windows.Forms.Button btnOpenPem;
  private System.Windows.Forms.TextBox txtPemFilePem;
  private System.Windows.Forms.Button btnBrowsePem;
  private System.Windows.Forms.GroupBox grpKeyData;
  private System.Windows.Forms.TextBox txtKeyData;
  private System.Windows.Forms.GroupBox grpFileKeyFile;
  private System.Windows.Forms.Button btnOpenFileKeyFile;
  private System.Windows.Forms.Button btnBrowseFileKeyFile;
  private System.Windows.Forms.TextBox txtFileKeyFile;
  #endregion

  #region Private Methods
  /// <summary>
  /// Parses text such as "05-Mar-2030 14:22:10" with the invariant culture and returns only the
  /// date in the current culture's short form, for example "3/5/2030" under en-US. Text in any
  /// other layout makes ParseExact throw a FormatException, which reaches whoever called
  /// LoadCertificates.
  /// </summary>
  static string FormatDate(string dateText)
  {
   // Convert the string into a date and leave out the time.
   string shortDate = DateTime.ParseExact(dateText, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();

   return shortDate;
  }

  #endregion

  #region Constructors
  /// <summary>
  /// Mode 1 is the public key or certificate selector, with all six tabs kept.
  /// </summary>
  public CertificateSelectorForm() : this(1) { }
  #endregion

  #region Private Storage
  /// <summary>
  /// The current pick; null until a row or key is chosen, after Clear, and after an empty key text
  /// box.
  /// </summary>
  private CertificateEntry selectedEntry = null;
  /// <summary>
  /// Created once in the constructor with this form passed for both arguments; all store opening
  /// and listing goes through it.
  /// </summary>
  private CertificateBuilder certificateBuilder = null;
  private UserAccountSettings userAccountSettings = null;

  /// <summary>
  /// Holds entries only while LoadCertificates runs; D appends to it and LoadCertificates empties
  /// it before and after.
  /// </summary>
  private System.Collections.ArrayList certificates = new System.Collections.ArrayList();
  /// <summary>
  /// Holds names only while LoadStoreNames runs; Nc appends to it.
  /// </summary>
  private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();

  /// <summary>
  /// True for any selector mode other than 1; it filters entries in D and picks the PEM browse
  /// filter.
  /// </summary>
  private bool privateKeyMode = false;
  #endregion

  #region Public Constructors
  /// <summary>
  /// Mode 1 keeps every tab; any other mode drops the two public key tabs; mode 3 also drops PEM,
  /// PFX and User, leaving only System.
  /// </summary>
  public CertificateSelectorForm(int selectorMode)
  {
   this.privateKeyMode = (selectorMode != 1);

   // Initialize components
   InitializeComponent();

   // Initialize certificate manager instance
   this.certificateBuilder = new CertificateBuilder(this, this);
   this.userAccountSettings = new UserAccountSettings();

   // Initialize based on type of selector
   if (this.privateKeyMode)
   {
    this.Name = "PrivateKeySelectorForm";
    this.Text = "Select a Private Key";

    this.tabCertType.TabPages.Remove(this.pageFileCert);
    this.tabCertType.TabPages.Remove(this.pageSshFile);

    if (selectorMode == 3)
    {
     this.tabCertType.TabPages.Remove(this.pagePemFile);
     this.tabCertType.TabPages.Remove(this.pagePfxFile);
     this.tabCertType.TabPages.Remove(this.pageUser);
    }

    // pageSystem is already at index 0, so this assignment may not change the index; the direct
    // handler call below makes sure its store list is loaded anyway.
    this.tabCertType.SelectedTab = this.pageSystem;
   }
   else
   {
    // Moving to pageUser changes the index, so the tab handler runs through the event as well as
    // through the direct call below.
    this.tabCertType.SelectedTab = this.pageUser;
   }

   // Map events
    this.tabCertType_SelectedIndexChanged(null, null);
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// Builds every control, wiring the three certificate lists to one click handler and all Browse
  /// and Open buttons to shared handlers that branch on sender. OK starts disabled, and
  /// AcceptButton and CancelButton map Enter and Esc to the OK and Cancel dialog results. Layout is
  /// suspended while controls are added so sizes and anchors are applied once at the end.
  /// </summary>
  private void InitializeComponent()
  {
   this.btnCancel = new System.Windows.Forms.Button();
   this.btnOK = new System.Windows.Forms.Button();
   this.btnClear = new System.Windows.Forms.Button();
   this.btnCreateCert = new System.Windows.Forms.Button();
   this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
   this.tabCertType = new System.Windows.Forms.TabControl();
   this.pageUser = new System.Windows.Forms.TabPage();
   this.grpImpersonate = new System.Windows.Forms.GroupBox();
   this.lblCurrentImpersonate = new System.Windows.Forms.Label();
   this.btnImpersonate = new System.Windows.Forms.Button();
   this.grpCertUser = new System.Windows.Forms.GroupBox();
   this.lstCertUser = new System.Windows.Forms.ListView();
   this.colIssuedToUser = new System.Windows.Forms.ColumnHeader();
   this.colIssuedByUser = new System.Windows.Forms.ColumnHeader();
   this.colExpirationUser = new System.Windows.Forms.ColumnHeader();
   this.grpStoreUser = new System.Windows.Forms.GroupBox();
   this.cmbStoreUser = new System.Windows.Forms.ComboBox();
   this.pageSystem = new System.Windows.Forms.TabPage();
   this.grpCertSys = new System.Windows.Forms.GroupBox();
   this.lstCertSys = new System.Windows.Forms.ListView();
   this.colIssuedToSys = new System.Windows.Forms.ColumnHeader();
   this.colIssuedBySys = new System.Windows.Forms.ColumnHeader();
   this.colExpirationSys = new System.Windows.Forms.ColumnHeader();
   this.grpStoreSys = new System.Windows.Forms.GroupBox();
   this.cmbStoreSys = new System.Windows.Forms.ComboBox();
   this.pagePfxFile = new System.Windows.Forms.TabPage();
   this.grpCertPfx = new System.Windows.Forms.GroupBox();
   this.lstCertPfx = new System.Windows.Forms.ListView();
   this.colIssuedToPfx = new System.Windows.Forms.ColumnHeader();
   this.colIssuedByPfx = new System.Windows.Forms.ColumnHeader();
   this.colExpirationPfx = new System.Windows.Forms.ColumnHeader();
   this.grpPfxFilePfx = new System.Windows.Forms.GroupBox();
   this.lblPfxPasswordPfx = new System.Windows.Forms.Label();
   this.txtPfxFilePfx = new System.Windows.Forms.TextBox();
   this.txtPfxPasswordPfx = new System.Windows.Forms.TextBox();
   this.btnBrowsePfx = new System.Windows.Forms.Button();
   this.lblPfxFilePfx = new System.Windows.Forms.Label();
   this.btnOpenPfx = new System.Windows.Forms.Button();
   this.pagePemFile = new System.Windows.Forms.TabPage();
   this.grpPemFilePem = new System.Windows.Forms.GroupBox();
   this.lblPemPasswordPem = new System.Windows.Forms.Label();
   this.txtPemPasswordPem = new System.Windows.Forms.TextBox();
   this.lblPemFilePem = new System.Windows.Forms.Label();
   this.btnOpenPem = new System.Windows.Forms.Button();
   this.txtPemFilePem = new System.Windows.Forms.TextBox();
   this.btnBrowsePem = new System.Windows.Forms.Button();
   this.grpKeyPem = new System.Windows.Forms.GroupBox();
   this.txtKeyPem = new System.Windows.Forms.TextBox();
   this.pageFileCert = new System.Windows.Forms.TabPage();
   this.grpPublicKeyData = new System.Windows.Forms.GroupBox();
   this.txtPublicKeyData = new System.Windows.Forms.TextBox();
   this.grpFilePublicKey = new System.Windows.Forms.GroupBox();
   this.btnOpenFilePublicKey = new System.Windows.Forms.Button();
   this.txtFilePublicKey = new System.Windows.Forms.TextBox();
   this.btnBrowseFilePublicKey = new System.Windows.Forms.Button();
   this.pageSshFile = new System.Windows.Forms.TabPage();
   this.grpKeyData = new System.Windows.Forms.GroupBox();
   this.txtKeyData = new System.Windows.Forms.TextBox();
   this.grpFileKeyFile = new System.Windows.Forms.GroupBox();
   this.btnOpenFileKeyFile = new System.Windows.Forms.Button();
   this.txtFileKeyFile = new System.Windows.Forms.TextBox();
   this.btnBrowseFileKeyFile = new System.Windows.Forms.Button();
   this.tabCertType.SuspendLayout();
   this.pageUser.SuspendLayout();
   this.grpImpersonate.SuspendLayout();
   this.grpCertUser.SuspendLayout();
   this.grpStoreUser.SuspendLayout();
   this.pageSystem.SuspendLayout();
   this.grpCertSys.SuspendLayout();
   this.grpStoreSys.SuspendLayout();
   this.pagePfxFile.SuspendLayout();
   this.grpCertPfx.SuspendLayout();
   this.grpPfxFilePfx.SuspendLayout();
   this.pagePemFile.SuspendLayout();
   this.grpPemFilePem.SuspendLayout();
   this.grpKeyPem.SuspendLayout();
   this.pageFileCert.SuspendLayout();
   this.grpPublicKeyData.SuspendLayout();
   this.grpFilePublicKey.SuspendLayout();
   this.pageSshFile.SuspendLayout();
   this.grpKeyData.SuspendLayout();
   this.SuspendLayout();
   // 
   // btnCancel
   // 
   this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
   this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
   this.btnCancel.Location = new System.Drawing.Point(525, 334);
   this.btnCancel.Name = "I";
   this.btnCancel.Size = new System.Drawing.Size(75, 23);
   this.btnCancel.TabIndex = 6;
   this.btnCancel.Text = "Cancel";
   // 
   // btnOK
   // 
   this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
   this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
   this.btnOK.Location = new System.Drawing.Point(444, 334);
   this.btnOK.Name = "C";
   this.btnOK.Size = new System.Drawing.Size(75, 23);
   this.btnOK.TabIndex = 5;
   this.btnOK.Text = "OK";
   this.btnOK.Enabled = false;
   // 
   // btnClear
   // 
   this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
   this.btnClear.Location = new System.Drawing.Point(12, 334);
   this.btnClear.Name = "o";
   this.btnClear.Size = new System.Drawing.Size(75, 23);
   this.btnClear.TabIndex = 6;
   this.btnClear.Text = "Clear";
   this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
   this.btnClear.Enabled = false;
   // 
   // btnCreateCert
   // 
   this.btnCreateCert.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
   this.btnCreateCert.Location = new System.Drawing.Point(93, 334);
   this.btnCreateCert.Name = "X";
   this.btnCreateCert.Size = new System.Drawing.Size(125, 23);
   this.btnCreateCert.TabIndex = 6;
   this.btnCreateCert.Text = "Create New Certificate";
   this.btnCreateCert.Click += new System.EventHandler(this.btnCreateCert_Click);
   // 
   // tabCertType
   // 
   this.tabCertType.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.tabCertType.Controls.Add(this.pageSystem);
   this.tabCertType.Controls.Add(this.pageUser);
   this.tabCertType.Controls.Add(this.pagePfxFile);
   this.tabCertType.Controls.Add(this.pagePemFile);
   this.tabCertType.Controls.Add(this.pageFileCert);
   this.tabCertType.Controls.Add(this.pageSshFile);
   this.tabCertType.Location = new System.Drawing.Point(12, 12);
   this.tabCertType.Name = "g";
   this.tabCertType.SelectedIndex = 0;
   this.tabCertType.Size = new System.Drawing.Size(588, 316);
   this.tabCertType.TabIndex = 7;
   this.tabCertType.SelectedIndexChanged += new System.EventHandler(this.tabCertType_SelectedIndexChanged);
   // 
   // pageSystem
   // 
   this.pageSystem.Controls.Add(this.grpCertSys);
   this.pageSystem.Controls.Add(this.grpStoreSys);
   this.pageSystem.Location = new System.Drawing.Point(4, 22);
   this.pageSystem.Name = "h";
   this.pageSystem.Size = new System.Drawing.Size(580, 290);
   this.pageSystem.TabIndex = 0;
   this.pageSystem.Text = "System Store";
   // 
   // grpCertSys
   // 
   this.grpCertSys.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpCertSys.Controls.Add(this.lstCertSys);
   this.grpCertSys.Location = new System.Drawing.Point(3, 55);
   this.grpCertSys.Name = "l";
   this.grpCertSys.Size = new System.Drawing.Size(574, 232);
   this.grpCertSys.TabIndex = 1;
   this.grpCertSys.TabStop = false;
   this.grpCertSys.Text = "Certificates";
   // 
   // lstCertSys
   // 
   this.lstCertSys.AllowColumnReorder = true;
   this.lstCertSys.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.lstCertSys.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colIssuedToSys, this.colIssuedBySys, this.colExpirationSys });
   this.lstCertSys.Location = new System.Drawing.Point(6, 19);
   this.lstCertSys.Name = "D";
   this.lstCertSys.MultiSelect = false;
   this.lstCertSys.HideSelection = false;
   this.lstCertSys.FullRowSelect = true;
   this.lstCertSys.Size = new System.Drawing.Size(562, 207);
   this.lstCertSys.TabIndex = 0;
   this.lstCertSys.View = System.Windows.Forms.View.Details;
   this.lstCertSys.Click += new System.EventHandler(this.lstCert_Click);
   // 
   // colIssuedToSys
   // 
   this.colIssuedToSys.Text = "Issued To";
   this.colIssuedToSys.Width = 204;
   // 
   // colIssuedBySys
   // 
   this.colIssuedBySys.Text = "Issued By";
   this.colIssuedBySys.Width = 204;
   // 
   // colExpirationSys
   // 
   this.colExpirationSys.Text = "Expiration Date";
   this.colExpirationSys.Width = 150;
   // 
   // grpStoreSys
   // 
   this.grpStoreSys.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpStoreSys.Controls.Add(this.cmbStoreSys);
   this.grpStoreSys.Location = new System.Drawing.Point(3, 3);
   this.grpStoreSys.Name = "f";
   this.grpStoreSys.Size = new System.Drawing.Size(574, 46);
   this.grpStoreSys.TabIndex = 0;
   this.grpStoreSys.TabStop = false;
   this.grpStoreSys.Text = "Store";
   // 
   // cmbStoreSys
   // 
   this.cmbStoreSys.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.cmbStoreSys.Location = new System.Drawing.Point(6, 19);
   this.cmbStoreSys.Name = "V";
   this.cmbStoreSys.Size = new System.Drawing.Size(562, 21);
   this.cmbStoreSys.TabIndex = 0;
   this.cmbStoreSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.cmbStoreSys.SelectedIndexChanged += new System.EventHandler(this.cmbStoreSys_SelectedIndexChanged);
   // 
   // pageUser
   // 
   this.pageUser.Controls.Add(this.grpImpersonate);
   this.pageUser.Controls.Add(this.grpCertUser);
   this.pageUser.Controls.Add(this.grpStoreUser);
   this.pageUser.Location = new System.Drawing.Point(4, 22);
   this.pageUser.Name = "J";
   this.pageUser.Size = new System.Drawing.Size(580, 290);
   this.pageUser.TabIndex = 1;
   this.pageUser.Text = "User Store";
   // 
   // grpImpersonate
   // 
   this.grpImpersonate.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.grpImpersonate.Controls.Add(this.lblCurrentImpersonate);
   this.grpImpersonate.Controls.Add(this.btnImpersonate);
   this.grpImpersonate.Location = new System.Drawing.Point(329, 3);
   this.grpImpersonate.Name = "SK";
   this.grpImpersonate.Size = new System.Drawing.Size(248, 46);
   this.grpImpersonate.TabIndex = 1;
   this.grpImpersonate.TabStop = false;
   this.grpImpersonate.Text = "User Account";
   // 
   // lblCurrentImpersonate
   // 
   this.lblCurrentImpersonate.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.lblCurrentImpersonate.Location = new System.Drawing.Point(6, 22);
   this.lblCurrentImpersonate.Name = "SZ";
   this.lblCurrentImpersonate.Size = new System.Drawing.Size(155, 18);
   this.lblCurrentImpersonate.TabIndex = 0;
   this.lblCurrentImpersonate.Text = "Current User";
   // 
   // btnImpersonate
   // 
   this.btnImpersonate.Location = new System.Drawing.Point(167, 17);
   this.btnImpersonate.Name = "np";
   this.btnImpersonate.Size = new System.Drawing.Size(75, 23);
   this.btnImpersonate.TabIndex = 1;
   this.btnImpersonate.Text = "Change...";
   this.btnImpersonate.Click += new System.EventHandler(this.btnImpersonate_Click);
   // 
   // grpCertUser
   // 
   this.grpCertUser.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpCertUser.Controls.Add(this.lstCertUser);
   this.grpCertUser.Location = new System.Drawing.Point(3, 55);
   this.grpCertUser.Name = "Z";
   this.grpCertUser.Size = new System.Drawing.Size(574, 232);
   this.grpCertUser.TabIndex = 2;
   this.grpCertUser.TabStop = false;
   this.grpCertUser.Text = "Certificates";
   // 
   // lstCertUser
   // 
   this.lstCertUser.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.lstCertUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colIssuedToUser, this.colIssuedByUser, this.colExpirationUser });
   this.lstCertUser.Location = new System.Drawing.Point(6, 19);
   this.lstCertUser.Name = "Sp";
   this.lstCertUser.MultiSelect = false;
   this.lstCertUser.HideSelection = false;
   this.lstCertUser.FullRowSelect = true;
   this.lstCertUser.Size = new System.Drawing.Size(562, 207);
   this.lstCertUser.TabIndex = 0;
   this.lstCertUser.View = System.Windows.Forms.View.Details;
   this.lstCertUser.Click += new System.EventHandler(this.lstCert_Click);
   // 
   // colIssuedToUser
   // 
   this.colIssuedToUser.Text = "Issued To";
   this.colIssuedToUser.Width = 204;
   // 
   // colIssuedByUser
   // 
   this.colIssuedByUser.Text = "Issued By";
   this.colIssuedByUser.Width = 204;
   // 
   // colExpirationUser
   // 
   this.colExpirationUser.Text = "Expiration Date";
   this.colExpirationUser.Width = 150;
   // 
   // grpStoreUser
   // 
   this.grpStoreUser.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpStoreUser.Controls.Add(this.cmbStoreUser);
   this.grpStoreUser.Location = new System.Drawing.Point(3, 3);
   this.grpStoreUser.Name = "Se";
   this.grpStoreUser.Size = new System.Drawing.Size(320, 46);
   this.grpStoreUser.TabIndex = 0;
   this.grpStoreUser.TabStop = false;
   this.grpStoreUser.Text = "Store";
   // 
   // cmbStoreUser
   // 
   this.cmbStoreUser.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.cmbStoreUser.Location = new System.Drawing.Point(6, 19);
   this.cmbStoreUser.Name = "Sq";
   this.cmbStoreUser.Size = new System.Drawing.Size(308, 21);
   this.cmbStoreUser.TabIndex = 0;
   this.cmbStoreUser.SelectedIndexChanged += new System.EventHandler(this.cmbStoreUser_SelectedIndexChanged);
   // 
   // pagePfxFile
   // 
   this.pagePfxFile.Controls.Add(this.grpCertPfx);
   this.pagePfxFile.Controls.Add(this.grpPfxFilePfx);
   this.pagePfxFile.Location = new System.Drawing.Point(4, 22);
   this.pagePfxFile.Name = "A";
   this.pagePfxFile.Size = new System.Drawing.Size(580, 290);
   this.pagePfxFile.TabIndex = 2;
   this.pagePfxFile.Text = "PFX Store";
   // 
   // grpCertPfx
   // 
   this.grpCertPfx.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpCertPfx.Controls.Add(this.lstCertPfx);
   this.grpCertPfx.Location = new System.Drawing.Point(3, 83);
   this.grpCertPfx.Name = "SI";
   this.grpCertPfx.Size = new System.Drawing.Size(574, 204);
   this.grpCertPfx.TabIndex = 1;
   this.grpCertPfx.TabStop = false;
   this.grpCertPfx.Text = "Certificates";
   // 
   // lstCertPfx
   // 
   this.lstCertPfx.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.lstCertPfx.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colIssuedToPfx, this.colIssuedByPfx, this.colExpirationPfx });
   this.lstCertPfx.Location = new System.Drawing.Point(6, 19);
   this.lstCertPfx.Name = "SC";
   this.lstCertPfx.MultiSelect = false;
   this.lstCertPfx.HideSelection = false;
   this.lstCertPfx.FullRowSelect = true;
   this.lstCertPfx.Size = new System.Drawing.Size(562, 179);
   this.lstCertPfx.TabIndex = 0;
   this.lstCertPfx.View = System.Windows.Forms.View.Details;
   this.lstCertPfx.Click += new System.EventHandler(this.lstCert_Click);
   // 
   // colIssuedToPfx
   // 
   this.colIssuedToPfx.Text = "Issued To";
   this.colIssuedToPfx.Width = 204;
   // 
   // colIssuedByPfx
   // 
   this.colIssuedByPfx.Text = "Issued By";
   this.colIssuedByPfx.Width = 204;
   // 
   // colExpirationPfx
   // 
   this.colExpirationPfx.Text = "Expiration Date";
   this.colExpirationPfx.Width = 150;
   // 
   // grpPfxFilePfx
   // 
   this.grpPfxFilePfx.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpPfxFilePfx.Controls.Add(this.lblPfxPasswordPfx);
   this.grpPfxFilePfx.Controls.Add(this.txtPfxFilePfx);
   this.grpPfxFilePfx.Controls.Add(this.txtPfxPasswordPfx);
   this.grpPfxFilePfx.Controls.Add(this.btnBrowsePfx);
   this.grpPfxFilePfx.Controls.Add(this.lblPfxFilePfx);
   this.grpPfxFilePfx.Controls.Add(this.btnOpenPfx);
   this.grpPfxFilePfx.Location = new System.Drawing.Point(3, 3);
   this.grpPfxFilePfx.Name = "Sh";
   this.grpPfxFilePfx.Size = new System.Drawing.Size(574, 74);
   this.grpPfxFilePfx.TabIndex = 0;
   this.grpPfxFilePfx.TabStop = false;
   this.grpPfxFilePfx.Text = "PFX File";
   // 
   // lblPfxPasswordPfx
   // 
   this.lblPfxPasswordPfx.Location = new System.Drawing.Point(6, 50);
   this.lblPfxPasswordPfx.Name = "nS";
   this.lblPfxPasswordPfx.Size = new System.Drawing.Size(120, 13);
   this.lblPfxPasswordPfx.TabIndex = 3;
   this.lblPfxPasswordPfx.Text = "Password (Optional):";
   // 
   // txtPfxFilePfx
   // 
   this.txtPfxFilePfx.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtPfxFilePfx.Location = new System.Drawing.Point(132, 18);
   this.txtPfxFilePfx.Name = "Su";
   this.txtPfxFilePfx.Size = new System.Drawing.Size(355, 20);
   this.txtPfxFilePfx.TabIndex = 1;
   // 
   // txtPfxPasswordPfx
   // 
   this.txtPfxPasswordPfx.Location = new System.Drawing.Point(132, 47);
   this.txtPfxPasswordPfx.Name = "nn";
   this.txtPfxPasswordPfx.PasswordChar = '*';
   this.txtPfxPasswordPfx.Size = new System.Drawing.Size(200, 20);
   this.txtPfxPasswordPfx.TabIndex = 4;
   // 
   // btnBrowsePfx
   // 
   this.btnBrowsePfx.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnBrowsePfx.Location = new System.Drawing.Point(493, 16);
   this.btnBrowsePfx.Name = "SJ";
   this.btnBrowsePfx.Size = new System.Drawing.Size(75, 23);
   this.btnBrowsePfx.TabIndex = 2;
   this.btnBrowsePfx.Text = "Browse...";
   this.btnBrowsePfx.Click += new System.EventHandler(this.btnBrowse_Click);
   // 
   // lblPfxFilePfx
   // 
   this.lblPfxFilePfx.Location = new System.Drawing.Point(6, 21);
   this.lblPfxFilePfx.Name = "nR";
   this.lblPfxFilePfx.Size = new System.Drawing.Size(120, 13);
   this.lblPfxFilePfx.TabIndex = 0;
   this.lblPfxFilePfx.Text = "PFX File Location:";
   // 
   // btnOpenPfx
   // 
   this.btnOpenPfx.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnOpenPfx.Location = new System.Drawing.Point(493, 45);
   this.btnOpenPfx.Name = "Sm";
   this.btnOpenPfx.Size = new System.Drawing.Size(75, 23);
   this.btnOpenPfx.TabIndex = 5;
   this.btnOpenPfx.Text = "Open";
   this.btnOpenPfx.Click += new System.EventHandler(this.btnOpen_Click);
   // 
   // pagePemFile
   // 
   this.pagePemFile.Controls.Add(this.grpPemFilePem);
   this.pagePemFile.Controls.Add(this.grpKeyPem);
   this.pagePemFile.Location = new System.Drawing.Point(4, 22);
   this.pagePemFile.Name = "y";
   this.pagePemFile.Size = new System.Drawing.Size(580, 290);
   this.pagePemFile.TabIndex = 3;
   this.pagePemFile.Text = "PEM";
   // 
   // grpPemFilePem
   // 
   this.grpPemFilePem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpPemFilePem.Controls.Add(this.lblPemPasswordPem);
   this.grpPemFilePem.Controls.Add(this.txtPemPasswordPem);
   this.grpPemFilePem.Controls.Add(this.lblPemFilePem);
   this.grpPemFilePem.Controls.Add(this.btnOpenPem);
   this.grpPemFilePem.Controls.Add(this.txtPemFilePem);
   this.grpPemFilePem.Controls.Add(this.btnBrowsePem);
   this.grpPemFilePem.Location = new System.Drawing.Point(3, 3);
   this.grpPemFilePem.Name = "ne";
   this.grpPemFilePem.Size = new System.Drawing.Size(574, 74);
   this.grpPemFilePem.TabIndex = 0;
   this.grpPemFilePem.TabStop = false;
   this.grpPemFilePem.Text = "PEM File";
   // 
   // lblPemPasswordPem
   // 
   this.lblPemPasswordPem.Location = new System.Drawing.Point(6, 50);
   this.lblPemPasswordPem.Name = "nq";
   this.lblPemPasswordPem.Size = new System.Drawing.Size(120, 13);
   this.lblPemPasswordPem.TabIndex = 3;
   this.lblPemPasswordPem.Text = "Password (Optional):";
   // 
   // txtPemPasswordPem
   // 
   this.txtPemPasswordPem.Location = new System.Drawing.Point(132, 47);
   this.txtPemPasswordPem.Name = "nK";
   this.txtPemPasswordPem.PasswordChar = '*';
   this.txtPemPasswordPem.Size = new System.Drawing.Size(200, 20);
   this.txtPemPasswordPem.TabIndex = 4;
   // 
   // lblPemFilePem
   // 
   this.lblPemFilePem.Location = new System.Drawing.Point(6, 21);
   this.lblPemFilePem.Name = "nI";
   this.lblPemFilePem.Size = new System.Drawing.Size(120, 13);
   this.lblPemFilePem.TabIndex = 0;
   this.lblPemFilePem.Text = "PEM File Location:";
   // 
   // btnOpenPem
   // 
   this.btnOpenPem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnOpenPem.Location = new System.Drawing.Point(493, 45);
   this.btnOpenPem.Name = "bPEMOpen";
   this.btnOpenPem.Size = new System.Drawing.Size(75, 23);
   this.btnOpenPem.TabIndex = 5;
   this.btnOpenPem.Text = "Open";
   this.btnOpenPem.Click += new System.EventHandler(this.btnOpen_Click);
   // 
   // txtPemFilePem
   // 
   this.txtPemFilePem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtPemFilePem.Location = new System.Drawing.Point(132, 18);
   this.txtPemFilePem.Name = "no";
   this.txtPemFilePem.Size = new System.Drawing.Size(355, 20);
   this.txtPemFilePem.TabIndex = 1;
   // 
   // btnBrowsePem
   // 
   this.btnBrowsePem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnBrowsePem.Location = new System.Drawing.Point(493, 16);
   this.btnBrowsePem.Name = "bPEMBrowse";
   this.btnBrowsePem.Size = new System.Drawing.Size(75, 23);
   this.btnBrowsePem.TabIndex = 2;
   this.btnBrowsePem.Text = "Browse...";
   this.btnBrowsePem.Click += new System.EventHandler(this.btnBrowse_Click);
   // 
   // grpKeyPem
   // 
   this.grpKeyPem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpKeyPem.Controls.Add(this.txtKeyPem);
   this.grpKeyPem.Location = new System.Drawing.Point(3, 83);
   this.grpKeyPem.Name = "SA";
   this.grpKeyPem.Size = new System.Drawing.Size(574, 204);
   this.grpKeyPem.TabIndex = 1;
   this.grpKeyPem.TabStop = false;
   this.grpKeyPem.Text = "PEM-Encoded Key";
   // 
   // txtKeyPem
   // 
   this.txtKeyPem.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtKeyPem.Font = new System.Drawing.Font("Courier New", 8.25F);
   this.txtKeyPem.Location = new System.Drawing.Point(6, 19);
   this.txtKeyPem.Multiline = true;
   this.txtKeyPem.Name = "Sy";
   this.txtKeyPem.ScrollBars = System.Windows.Forms.ScrollBars.Both;
   this.txtKeyPem.Size = new System.Drawing.Size(562, 179);
   this.txtKeyPem.TabIndex = 0;
   // 
   // pageFileCert
   // 
   this.pageFileCert.Controls.Add(this.grpPublicKeyData);
   this.pageFileCert.Controls.Add(this.grpFilePublicKey);
   this.pageFileCert.Location = new System.Drawing.Point(4, 22);
   this.pageFileCert.Name = "u";
   this.pageFileCert.Size = new System.Drawing.Size(580, 290);
   this.pageFileCert.TabIndex = 4;
   this.pageFileCert.Text = "Public Key / Certificate";
   // 
   // grpPublicKeyData
   // 
   this.grpPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpPublicKeyData.Controls.Add(this.txtPublicKeyData);
   this.grpPublicKeyData.Location = new System.Drawing.Point(3, 55);
   this.grpPublicKeyData.Name = "Sf";
   this.grpPublicKeyData.Size = new System.Drawing.Size(574, 232);
   this.grpPublicKeyData.TabIndex = 1;
   this.grpPublicKeyData.TabStop = false;
   this.grpPublicKeyData.Text = "Public Key Data";
   // 
   // txtPublicKeyData
   // 
   this.txtPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtPublicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
   this.txtPublicKeyData.Location = new System.Drawing.Point(6, 19);
   this.txtPublicKeyData.Multiline = true;
   this.txtPublicKeyData.Name = "Sl";
   this.txtPublicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
   this.txtPublicKeyData.Size = new System.Drawing.Size(562, 207);
   this.txtPublicKeyData.TabIndex = 0;
   this.txtPublicKeyData.ModifiedChanged += new System.EventHandler(this.txtPublicKeyData_ModifiedChanged);
   // 
   // grpFilePublicKey
   // 
   this.grpFilePublicKey.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpFilePublicKey.Controls.Add(this.btnOpenFilePublicKey);
   this.grpFilePublicKey.Controls.Add(this.txtFilePublicKey);
   this.grpFilePublicKey.Controls.Add(this.btnBrowseFilePublicKey);
   this.grpFilePublicKey.Location = new System.Drawing.Point(3, 3);
   this.grpFilePublicKey.Name = "SV";
   this.grpFilePublicKey.Size = new System.Drawing.Size(574, 46);
   this.grpFilePublicKey.TabIndex = 0;
   this.grpFilePublicKey.TabStop = false;
   this.grpFilePublicKey.Text = "Public Key";
   // 
   // btnOpenFilePublicKey
   // 
   this.btnOpenFilePublicKey.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnOpenFilePublicKey.Location = new System.Drawing.Point(493, 17);
   this.btnOpenFilePublicKey.Name = "SD";
   this.btnOpenFilePublicKey.Size = new System.Drawing.Size(75, 23);
   this.btnOpenFilePublicKey.TabIndex = 2;
   this.btnOpenFilePublicKey.Text = "Open";
   this.btnOpenFilePublicKey.Click += new System.EventHandler(this.btnOpen_Click);
   // 
   // txtFilePublicKey
   // 
   this.txtFilePublicKey.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtFilePublicKey.Location = new System.Drawing.Point(6, 19);
   this.txtFilePublicKey.Name = "St";
   this.txtFilePublicKey.Size = new System.Drawing.Size(400, 20);
   this.txtFilePublicKey.TabIndex = 0;
   // 
   // btnBrowseFilePublicKey
   // 
   this.btnBrowseFilePublicKey.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnBrowseFilePublicKey.Location = new System.Drawing.Point(412, 17);
   this.btnBrowseFilePublicKey.Name = "Sb";
   this.btnBrowseFilePublicKey.Size = new System.Drawing.Size(75, 23);
   this.btnBrowseFilePublicKey.TabIndex = 1;
   this.btnBrowseFilePublicKey.Text = "Browse...";
   this.btnBrowseFilePublicKey.Click += new System.EventHandler(this.btnBrowse_Click);
   // 
   // pageSshFile
   // 
   this.pageSshFile.Controls.Add(this.grpFileKeyFile);
   this.pageSshFile.Controls.Add(this.grpKeyData);
   this.pageSshFile.Location = new System.Drawing.Point(4, 22);
   this.pageSshFile.Name = "m";
   this.pageSshFile.Size = new System.Drawing.Size(580, 290);
   this.pageSshFile.TabIndex = 5;
   this.pageSshFile.Text = "SSH Public Key";
   // 
   // grpKeyData
   // 
   this.grpKeyData.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpKeyData.Controls.Add(this.txtKeyData);
   this.grpKeyData.Location = new System.Drawing.Point(3, 55);
   this.grpKeyData.Name = "ng";
   this.grpKeyData.Size = new System.Drawing.Size(574, 232);
   this.grpKeyData.TabIndex = 1;
   this.grpKeyData.TabStop = false;
   this.grpKeyData.Text = "SSH Public Key Data";
   // 
   // txtKeyData
   // 
   this.txtKeyData.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
   this.txtKeyData.Location = new System.Drawing.Point(6, 19);
   this.txtKeyData.Multiline = true;
   this.txtKeyData.Name = "nh";
   this.txtKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
   this.txtKeyData.Size = new System.Drawing.Size(562, 207);
   this.txtKeyData.TabIndex = 0;
   this.txtKeyData.ModifiedChanged += new System.EventHandler(this.txtKeyData_ModifiedChanged);
   // 
   // grpFileKeyFile
   // 
   this.grpFileKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.grpFileKeyFile.Controls.Add(this.btnOpenFileKeyFile);
   this.grpFileKeyFile.Controls.Add(this.txtFileKeyFile);
   this.grpFileKeyFile.Controls.Add(this.btnBrowseFileKeyFile);
   this.grpFileKeyFile.Location = new System.Drawing.Point(3, 3);
   this.grpFileKeyFile.Name = "nJ";
   this.grpFileKeyFile.Size = new System.Drawing.Size(574, 46);
   this.grpFileKeyFile.TabIndex = 0;
   this.grpFileKeyFile.TabStop = false;
   this.grpFileKeyFile.Text = "SSH Public Key";
   // 
   // btnOpenFileKeyFile
   // 
   this.btnOpenFileKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnOpenFileKeyFile.Location = new System.Drawing.Point(493, 17);
   this.btnOpenFileKeyFile.Name = "nA";
   this.btnOpenFileKeyFile.Size = new System.Drawing.Size(75, 23);
   this.btnOpenFileKeyFile.TabIndex = 2;
   this.btnOpenFileKeyFile.Text = "Open";
   this.btnOpenFileKeyFile.Click += new System.EventHandler(this.btnOpen_Click);
   // 
   // txtFileKeyFile
   // 
   this.txtFileKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
   this.txtFileKeyFile.Location = new System.Drawing.Point(6, 19);
   this.txtFileKeyFile.Name = "nu";
   this.txtFileKeyFile.Size = new System.Drawing.Size(400, 20);
   this.txtFileKeyFile.TabIndex = 0;
   // 
   // btnBrowseFileKeyFile
   // 
   this.btnBrowseFileKeyFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
   this.btnBrowseFileKeyFile.Location = new System.Drawing.Point(412, 17);
   this.btnBrowseFileKeyFile.Name = "ny";
   this.btnBrowseFileKeyFile.Size = new System.Drawing.Size(75, 23);
   this.btnBrowseFileKeyFile.TabIndex = 1;
   this.btnBrowseFileKeyFile.Text = "Browse...";
   this.btnBrowseFileKeyFile.Click += new System.EventHandler(this.btnBrowse_Click);
   // 
   // CertificateSelectorForm
   // 
   this.AcceptButton = this.btnOK;
   this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   this.CancelButton = this.btnCancel;
   this.ClientSize = new System.Drawing.Size(612, 369);
   this.Controls.Add(this.tabCertType);
   this.Controls.Add(this.btnOK);
   this.Controls.Add(this.btnCreateCert);
   this.Controls.Add(this.btnClear);
   this.Controls.Add(this.btnCancel);
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
   this.Name = "CertificateSelectorForm";
   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
   this.Text = "Select a Public Key or Certificate";
   this.tabCertType.ResumeLayout(false);
   this.pageUser.ResumeLayout(false);
   this.grpImpersonate.ResumeLayout(false);
   this.grpCertUser.ResumeLayout(false);
   this.grpStoreUser.ResumeLayout(false);
   this.pageSystem.ResumeLayout(false);
   this.grpCertSys.ResumeLayout(false);
   this.grpStoreSys.ResumeLayout(false);
   this.pagePfxFile.ResumeLayout(false);
   this.grpCertPfx.ResumeLayout(false);
   this.grpPfxFilePfx.ResumeLayout(false);
   this.grpPfxFilePfx.PerformLayout();
   this.pagePemFile.ResumeLayout(false);
   this.grpPemFilePem.ResumeLayout(false);
   this.grpPemFilePem.PerformLayout();
   this.grpKeyPem.ResumeLayout(false);
   this.grpKeyPem.PerformLayout();
   this.pageFileCert.ResumeLayout(false);
   this.grpPublicKeyData.ResumeLayout(false);
   this.grpPublicKeyData.PerformLayout();
   this.grpFilePublicKey.ResumeLayout(false);
   this.grpFilePublicKey.PerformLayout();
   this.pageSshFile.ResumeLayout(false);
   this.grpKeyData.ResumeLayout(false);
   this.grpKeyData.PerformLayout();
   this.grpFileKeyFile.ResumeLayout(false);
   this.grpFileKeyFile.PerformLayout();
   this.ResumeLayout(false);
  }
  #endregion

  #region Private Button Event Handlers
  /// <summary>
  /// Clears the selection on all three lists whichever tab is shown, then drops the stored pick.
  /// </summary>
  private void btnClear_Click(object sender, System.EventArgs args)
  {
   // Clear the selected certificate or key
   this.lstCertSys.SelectedItems.Clear();
   this.lstCertUser.SelectedItems.Clear();
   this.lstCertPfx.SelectedItems.Clear();

   this.selectedEntry = null;

   this.btnClear.Enabled = false;
  }
  #endregion

  #region Private Event Handlers
  /// <summary>
  /// Shared by the tab control event and direct calls from the constructor and SetSelectedEntry. A
  /// store load here can re-enable OK, because selecting the first store opens it and auto-selects
  /// its first certificate.
  /// </summary>
  private void tabCertType_SelectedIndexChanged(object sender, System.EventArgs args)
  {
   // A new tab starts with no confirmed pick until something on that tab is selected.
   btnOK.Enabled = false;

   // Handle event depending on certificate type
   btnCreateCert.Visible = false;

   if(tabCertType.SelectedTab == pageSystem)
   { // System
    // Create New Certificate is offered only on the system store tab, since it writes to the store
    // chosen in cmbStoreSys.
    btnCreateCert.Visible = true;

    // Load certificate from system store
    this.LoadStoreNames(1, cmbStoreSys);
   }
   else if (tabCertType.SelectedTab == pageUser)
   { // User
    // PFX, PEM, public key and SSH tabs load nothing here; they wait for Browse or Open or typed
    // key data.
    this.LoadUserStore();
   }
  }

  /// <summary>
  /// The form has no use for this callback.
  /// </summary>
  void ICertificateListener.J(byte[] data, string certSubject, string certIssuer, string certSerial, int keyLength, int flags)
  {
   // Do nothing
  }

  /// <summary>
  /// In public key mode every reported certificate is listed; in private key mode only those with
  /// hasPrivateKey set.
  /// </summary>
  void ICertificateListener.D(byte[] certEncoded, string certSubject, string certIssuer, string certSerial, bool hasPrivateKey)
  {
   // Only list certificates with a private key when selecting a private key
   if (!this.privateKeyMode || hasPrivateKey)
   {
    // The entry combines three values read back from the builder at callback time with the subject
    // passed in.
    this.certificates.Add(new CertificateEntry(this.certificateBuilder.d(), this.certificateBuilder.C(), this.certificateBuilder.y(), certSubject));
   }
  }

  /// <summary>
  /// Ignored by this form.
  /// </summary>
  void ICertificateListener.Op(string text, int value, string detail, int code)
  {
   // Do nothing
  }

  /// <summary>
  /// Ignored by this form.
  /// </summary>
  void ICertificateListener.uc(int code, string message)
  {
   // Do nothing
  }

  /// <summary>
  /// The only way storeNames gains entries; LoadStoreNames reads them after the builder call
  /// returns.
  /// </summary>
  void ICertificateListener.Nc(string storeName)
  {
   // Add to the store list
   this.storeNames.Add(storeName);
  }
  #endregion

  #region Selected Entry

  /// <summary>
  /// Returns the current pick, or null when nothing is chosen.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  protected CertificateEntry GetSelectedEntry()
  {
   CertificateEntry entry;

   entry = this.selectedEntry;

   return entry;
  }

  /// <summary>
  /// Both switches use the same s() codes: 0 user store, 1 system store, 2 PFX, 6 PEM, 8 and 9
  /// public key, 10 SSH. Any other code leaves the tab unchanged and reloads nothing. Null goes to
  /// the system tab and is not reselected.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  protected void SetSelectedEntry(CertificateEntry value)
  {
   try
   {
    // Set the active control depending on certificate type, no need to change
    // if Certificate is null, just reload empty certificate into its type control
    if (value != null)
    {
     switch (value.s())
     {
      case 0: tabCertType.SelectedTab = pageUser; break;
      case 1: tabCertType.SelectedTab = pageSystem; break;
      case 2: tabCertType.SelectedTab = pagePfxFile; break;
      case 6: tabCertType.SelectedTab = pagePemFile; break;
      case 8:
      case 9: tabCertType.SelectedTab = pageFileCert; break;
      case 10: tabCertType.SelectedTab = pageSshFile; break;
     }
    }
    else
    {
     // With no entry, the system tab is shown so its store list still gets loaded.
     tabCertType.SelectedTab = pageSystem;
    }

    //Load certificate
    this.tabCertType_SelectedIndexChanged(null, null);

    // Reload certificate into the current panel type
    if (value != null)
    {
     // This second pass runs after the tab handler has reloaded store names and auto-selected a
     // first row, so it overrides that default with the requested entry.
     switch (value.s())
     {
      // Assigning SelectedItem raises the combo's SelectedIndexChanged, which opens that store and
      // fills the list before SelectCertificate searches it.
      case 0: this.cmbStoreUser.SelectedItem = DataConverter.bu(value.l());
       this.SelectCertificate(this.lstCertUser, value); break;
      case 1: this.cmbStoreSys.SelectedItem = DataConverter.bu(value.l());
       this.SelectCertificate(this.lstCertSys, value); break;
      // A PFX file has no combo box, so the store is opened and listed here directly with the
      // saved path and password.
      case 2:
       {
        this.txtPfxFilePfx.Text = DataConverter.bu(value.l());
        this.txtPfxPasswordPfx.Text = value.g();

        this.OpenStore(2, txtPfxFilePfx.Text, this.txtPfxPasswordPfx.Text);
        this.LoadCertificates(this.lstCertPfx);

        this.SelectCertificate(this.lstCertPfx, value);
       }
       break;
      // Key-based entries are rebuilt into their text boxes rather than found in a list.
      case 6: this.LoadPemKey(value); break;
      case 8:
      case 9: this.LoadPublicKey(value); break;
      case 10: this.LoadSshKey(value); break;
     }
    }
   }
   catch (Exception ex)
   {
    System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
   }
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// The label is read from the process environment each time, so it is refreshed after a user
  /// change.
  /// </summary>
  private void LoadUserStore()
  {
   // Get username of current security context
   string domainName = Environment.UserDomainName;
   string userName = Environment.UserName;

   if (domainName.Length > 0)
   {
    this.lblCurrentImpersonate.Text = domainName + "\\" + userName;
   }
   else
   {
    this.lblCurrentImpersonate.Text = userName;
   }

   // Load the User store list
   this.LoadStoreNames(0, cmbStoreUser);
  }

  /// <summary>
  /// storeType 0 calls e() and 1 calls q() on the builder; any other value calls neither and leaves
  /// the combo box empty.
  /// </summary>
  private void LoadStoreNames(int storeType, System.Windows.Forms.ComboBox storeList)
  {
   string storeName = null;

   // Both lists are emptied first so names from an earlier load cannot remain.
   this.storeNames.Clear();
   storeList.Items.Clear();

   this.certificateBuilder.w(storeType);

   switch (storeType)
   {
    case 0: this.certificateBuilder.e(); break;
    case 1: this.certificateBuilder.q(); break;
   }

   System.Collections.IEnumerator enumerator = storeNames.GetEnumerator();
   try
   {
    while (enumerator.MoveNext())
    {
     storeName = (string)(enumerator.Current);
     storeList.Items.Add(storeName);
    }
   }
   finally
   {
    IDisposable disposable = enumerator as IDisposable;
    if (disposable != null)
    {
     disposable.Dispose();
    }
   }

   // Items were cleared above, so this always changes the index and raises SelectedIndexChanged,
   // which opens the first store and lists its certificates.
   if (storeList.Items.Count > 0)
   {
    storeList.SelectedIndex = 0;
   }

   // Emptied again so storeNames holds names only during this method.
   this.storeNames.Clear();
  }

  /// <summary>
  /// The three builder calls run in this order for each store type; store 2 passes the PFX path and
  /// password, the others an empty password.
  /// </summary>
  private void OpenStore(int storeType, string storeName, string password)
  {
   this.certificateBuilder.w(storeType);
   this.certificateBuilder.B(password);
   this.certificateBuilder.U(DataConverter.bC(storeName));
  }

  /// <summary>
  /// This combo keeps the default editable style, unlike the system list, but only a change of
  /// selected index reloads certificates.
  /// </summary>
  private void cmbStoreUser_SelectedIndexChanged(object sender, System.EventArgs args)
  {
   this.OpenStore(0, (string)(((System.Windows.Forms.ComboBox)(sender)).SelectedItem), "");
   this.LoadCertificates(this.lstCertUser);
  }

  private void cmbStoreSys_SelectedIndexChanged(object sender, System.EventArgs args)
  {
   this.OpenStore(1, (string)(((System.Windows.Forms.ComboBox)(sender)).SelectedItem), "");
   this.LoadCertificates(this.lstCertSys);
  }

  /// <summary>
  /// Rows are rebuilt from whatever D added during X(), one row per entry, with the entry kept in
  /// Tag for later selection.
  /// </summary>
  private void LoadCertificates(System.Windows.Forms.ListView listView)
  {
   listView.Items.Clear();
   listView.Focus();

   // Cleared before X() so only entries reported during this call are shown.
   this.certificates.Clear();
   this.certificateBuilder.X();

   System.Collections.IEnumerator enumerator = certificates.GetEnumerator();
   try
   {
    while (enumerator.MoveNext())
    {
     CertificateEntry entry = (CertificateEntry)(enumerator.Current);
     System.Windows.Forms.ListViewItem newItem = new System.Windows.Forms.ListViewItem();
     newItem.Text = entry.pV();
     newItem.SubItems.Add(entry.pd());
     // The third column shows only the date part of pt().
     newItem.SubItems.Add(FormatDate(entry.pt()));
     newItem.Tag = entry;

     listView.Items.Add(newItem);
    }
   }
   finally
   {
    IDisposable disposable = enumerator as IDisposable;
    if (disposable != null)
    {
     disposable.Dispose();
    }
   }

   // Emptied again; the list view's Tags now own the entries.
   this.certificates.Clear();

   // Auto-selecting the first row sets selectedEntry and enables OK and Clear; an empty store
   // leaves them as they were.
   if (listView.Items.Count > 0)
   {
    this.SelectCertificate(listView, (CertificateEntry)listView.Items[0].Tag);
   }
  }

  /// <summary>
  /// Shared by the system, user and PFX lists; a click on empty space selects nothing and changes
  /// nothing.
  /// </summary>
  private void lstCert_Click(object sender, System.EventArgs args)
  {
   System.Windows.Forms.ListView listView = (sender) as System.Windows.Forms.ListView;

   if (listView != null && listView.SelectedItems.Count > 0)
   {
    this.selectedEntry = (CertificateEntry)(listView.SelectedItems[0].Tag);
    // The chosen entry is also handed to the builder.
    this.certificateBuilder.y(this.selectedEntry);
    this.btnClear.Enabled = btnOK.Enabled = true;
   }
  }

  /// <summary>
  /// Rows are matched by comparing pV() through DataConverter.CU, not by reference, so an entry
  /// rebuilt elsewhere can still find its row. If several rows match, selectedEntry ends as the
  /// last one; if none match, only the selection is cleared and selectedEntry keeps its old value.
  /// </summary>
  private void SelectCertificate(System.Windows.Forms.ListView listView, CertificateEntry entry)
  {
   listView.SelectedItems.Clear();
   listView.Focus();

   System.Collections.IEnumerator enumerator = listView.Items.GetEnumerator();
   try
   {
    while (enumerator.MoveNext())
    {
     System.Windows.Forms.ListViewItem item = (System.Windows.Forms.ListViewItem)(enumerator.Current);
     CertificateEntry itemEntry = (CertificateEntry)(item.Tag);

     if (DataConverter.CU(entry.pV(), itemEntry.pV()))
     {
      item.Selected = item.Focused = true;
      this.selectedEntry = itemEntry;
      this.btnClear.Enabled = btnOK.Enabled = true;
     }
    }
   }
   finally
   {
    IDisposable disposable = enumerator as IDisposable;
    if (disposable != null)
    {
     disposable.Dispose();
    }
   }
  }

  /// <summary>
  /// The PEM button is the only sender left for the last two branches; its filter depends on
  /// privateKeyMode.
  /// </summary>
  private void btnBrowse_Click(object sender, System.EventArgs args)
  {
   if (sender == this.btnBrowsePfx)
   { // Browse PFX
    this.BrowseForFile(txtPfxFilePfx, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
   }
   else if (sender == btnBrowseFilePublicKey)
   { // Browse Public Certificate
    this.BrowseForFile(txtFilePublicKey, "Certificate Files (*.cer;*.der)|*.cer;*.der");
   }
   else if (sender == btnBrowseFileKeyFile)
   { // Browse SSH Key
    this.BrowseForFile(txtFileKeyFile, "SSH Public Key Files (*)|*");
   }
   else if (privateKeyMode)
   { // Browse PEM
    this.BrowseForFile(txtPemFilePem, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
   }
   else
   { // Browse PEM
    this.BrowseForFile(txtPemFilePem, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
   }
  }

  /// <summary>
  /// The filter always gains an All Files pair, so the PFX case gives two entries. Cancelling
  /// leaves the target text unchanged.
  /// </summary>
  private void BrowseForFile(System.Windows.Forms.TextBox target, string filter)
  {
   dlgOpenFile.Filter = filter + "|All Files (*.*)|*.*";

   if (dlgOpenFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
   {
    target.Text = dlgOpenFile.FileName;
   }
  }

  /// <summary>
  /// The path, password and key text come from the entry; the text box shows pF() and, when
  /// non-empty, the converted n() on a following line.
  /// </summary>
  private void LoadPemKey(CertificateEntry entry)
  {
   this.txtPemFilePem.Text = DataConverter.bu(entry.l());
   this.txtPemPasswordPem.Text = entry.g();

   string privateKey = entry.pF();

   this.txtKeyPem.Text = entry.pF();
   string publicKey = DataConverter.bu(entry.n());

   if (publicKey.Length > 0)
   {
    this.txtKeyPem.Text += "\r\n" + publicKey;
   }

   this.selectedEntry = entry;
   this.btnClear.Enabled = btnOK.Enabled = true;
  }

  /// <summary>
  /// ModifiedChanged also fires when Modified is reset to false; only the change to true, meaning a
  /// user edit, is handled, so the reset inside LoadPublicKey does not recurse.
  /// </summary>
  private void txtPublicKeyData_ModifiedChanged(object sender, System.EventArgs args)
  {
   if (this.txtPublicKeyData.Modified)
   {
    try
    {
     string keyData = this.txtPublicKeyData.Text;

     // Clearing the text clears the pick and disables OK and Clear.
     if (keyData.Length == 0)
     {
      this.LoadPublicKey(null);
     }
     else
     {
      this.LoadPublicKey(new CertificateEntry(DataConverter.bC(keyData)));
     }
    }
    catch (System.Exception e)
    {
     System.Windows.Forms.MessageBox.Show(this, e.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
     // Resetting Modified lets the next edit raise ModifiedChanged again after a parse error.
     this.txtPublicKeyData.Modified = false;
    }
   }
  }

  /// <summary>
  /// Code 8 keeps the file path and shows n() as data; other codes clear the path and show l() as
  /// data.
  /// </summary>
  private void LoadPublicKey(CertificateEntry entry)
  {
   if (entry != null)
   {
    if (entry.s() == 8)
    {
     this.txtFilePublicKey.Text = DataConverter.bu(entry.l());
     this.txtPublicKeyData.Text = DataConverter.bu(entry.n());
    }
    else
    {
     this.txtFilePublicKey.Text = "";
     this.txtPublicKeyData.Text = DataConverter.bu(entry.l());
    }

    this.btnClear.Enabled = btnOK.Enabled = true;
   }
   else
   {
    this.btnClear.Enabled = btnOK.Enabled = false;
   }

   // Marks the text as program-set so the next user edit raises ModifiedChanged.
   this.txtPublicKeyData.Modified = false;
   this.selectedEntry = entry;
  }

  /// <summary>
  /// Same pattern as the public key box: only user edits are parsed, and an empty box clears the
  /// pick.
  /// </summary>
  private void txtKeyData_ModifiedChanged(object sender, System.EventArgs args)
  {
   if (this.txtKeyData.Modified)
   {
    try
    {
     string keyData = this.txtKeyData.Text;

     if (keyData.Length == 0)
     {
      this.LoadSshKey(null);
     }
     else
     {
      // Typed data is wrapped as a code 10 entry with an empty password.
      this.LoadSshKey(new CertificateEntry(10, DataConverter.bC(keyData), "", "*"));
     }
    }
    catch (System.Exception e)
    {
     System.Windows.Forms.MessageBox.Show(this, e.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
     this.txtKeyData.Modified = false;
    }
   }
  }

  /// <summary>
  /// A null entry disables OK and Clear but still stores null as the pick.
  /// </summary>
  private void LoadSshKey(CertificateEntry entry)
  {
   if (entry != null)
   {
    this.txtKeyData.Text = DataConverter.bu(entry.n());
    this.btnClear.Enabled = btnOK.Enabled = true;
   }
   else
   {
    this.btnClear.Enabled = btnOK.Enabled = false;
   }

   this.txtKeyData.Modified = false;
   this.selectedEntry = entry;
  }

  /// <summary>
  /// Any exception from opening or parsing is shown in a message box, and the previous pick stays
  /// in place.
  /// </summary>
  private void btnOpen_Click(object sender, System.EventArgs args)
  {
   try
   {
    if (sender == this.btnOpenPfx)
    { // Open PFX
     this.OpenStore(2, txtPfxFilePfx.Text, this.txtPfxPasswordPfx.Text);
     this.LoadCertificates(this.lstCertPfx);
    }
    else if (sender == this.btnOpenPem)
    { // Open PEM
     this.LoadPemKey(new CertificateEntry(6, this.txtPemFilePem.Text, this.txtPemPasswordPem.Text, "*"));
    }
    else if (sender == this.btnOpenFilePublicKey)
    { // Open Public Certificate
     this.LoadPublicKey(new CertificateEntry(this.txtFilePublicKey.Text));
    }
    else if (sender == this.btnOpenFileKeyFile)
    { // Open SSH Key File
     this.LoadSshKey(new CertificateEntry(10, this.txtFileKeyFile.Text, "", "*"));
    }
   }
   catch (System.Exception ex)
   {
    System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
   }
  }

  /// <summary>
  /// The user store list is reloaded only after a confirmed change; failures are reported and leave
  /// the current list.
  /// </summary>
  private void btnImpersonate_Click(object sender, System.EventArgs args)
  {
   try
   {
    ChangeUserDialog dialog = new ChangeUserDialog();

    if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
    {
     this.userAccountSettings.y(dialog.v(), dialog.t());
     this.LoadUserStore();
    }
   }
   catch (System.Exception ex)
   {
    System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
   }
  }

  /// <summary>
  /// Major version 5 or lower only shows the message and creates nothing.
  /// </summary>
  private void btnCreateCert_Click(object sender, System.EventArgs args)
  {
   if (System.Environment.OSVersion.Version.Major <= 5)
   {
    System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
   }
   else
   {
    try
    {
    // A separate builder is used, created with null and a new object instead of this form.
    CertificateBuilder builder = new CertificateBuilder(null, new object());

    ((ICertificateBuilderOptions)builder).v("UsePlatformSecurityAPI=false");

    // load blank certificate
    builder.y(new CertificateEntry());

    // Create certificate
    builder.k().a("1.3.6.1.5.5.7.3.1");
    builder.w(1);
    // The target store comes from the system combo.
    builder.U(DataConverter.bE((string)(this.cmbStoreSys.SelectedItem)));

    // The order of calls on this builder ends with X, which receives the subject and a fresh
    // serial number, before the option is set back to true.
    builder.t(1825);
    builder.l("sha256");
    builder.X("CN=MelmeTroServer", NewSerialNumber());

    ((ICertificateBuilderOptions)builder).v("UsePlatformSecurityAPI=true");

    // The form's own builder relists the system certificates so the result can be shown.
    this.LoadCertificates(this.lstCertSys);

    if (this.lstCertSys.Items.Count > 0)
    {
     // The row chosen is the one whose pV() matches builder.k() in SelectCertificate.
     this.SelectCertificate(this.lstCertSys, builder.k());
    }
    }
    catch (Exception ex)
    {
     System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
    }
   }
  }

  /// <summary>
  /// Four random bytes become an Int32, and the mask clears the sign bit so the result is 0 to
  /// 2147483647. For example, bytes FF FF FF FF read as -1, and -1 &amp; int.MaxValue gives
  /// 2147483647.
  /// </summary>
  private static int NewSerialNumber()
  {
   byte[] buffer = new byte[4];
   using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
   {
    rng.GetBytes(buffer);
   }
   return BitConverter.ToInt32(buffer, 0) & int.MaxValue;
  }
  #endregion

  #region Storage
  /// <summary>
  /// The invariant culture lets FormatDate parse English month names whatever the user's culture.
  /// </summary>
  private static System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
  #endregion
 }
}
