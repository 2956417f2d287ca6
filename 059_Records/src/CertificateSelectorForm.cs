/*
 * Runs a dialog for choosing a certificate or key from one of six tabbed sources: the Windows
 * system or user stores, a PFX file, a PEM file, a public key or certificate file, or an SSH
 * public key file. Store names and certificates are fetched through a CertificateManager that
 * reports back through this form's ICertificateSink methods, which fill the storeNames and
 * certificates lists during LoadStoreNames and LoadCertificates. A tab change loads the store
 * names and selects the first one, and that combo's change event fills the list. A click, an
 * automatic first-row selection or a Show method then sets selectedCertificate and enables OK.
 * SetSelectedCertificate reopens a saved entry on its tab, and the constructor's mode picks the
 * public-key layout or one of two private-key layouts.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
namespace Records
{
  /// <summary>
  /// Implements ICertificateSink so the manager created in the constructor can hand store names and
  /// certificates back to this form.
  /// </summary>
  internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateSink
  {
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button clearButton;
    private System.Windows.Forms.Button createCertificateButton;

    /// <summary>
    /// Parses an expiry date in the fixed "dd-MMM-yyyy HH:mm:ss" pattern with the invariant culture
    /// and prints it as a short date in the current culture. For example, "05-Mar-2030 14:00:00"
    /// becomes "3/5/2030" under an en-US culture. Text in any other shape makes ParseExact throw a
    /// FormatException.
    /// </summary>
    private static string FormatDate( string date ){
      return DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
    }

    private System.Windows.Forms.TabControl certificateTabControl;
    private System.Windows.Forms.TabPage systemStoreTab;
    private System.Windows.Forms.TabPage userStoreTab;
    private System.Windows.Forms.TabPage pfxStoreTab;
    private System.Windows.Forms.TabPage pemTab;
    private System.Windows.Forms.TabPage publicKeyTab;
    private System.Windows.Forms.TabPage sshTab;
    private System.Windows.Forms.GroupBox storePanelSystem;
    private System.Windows.Forms.GroupBox certificateBoxSystem;
    private System.Windows.Forms.ComboBox storeNameComboSystem;
    private System.Windows.Forms.ListView certificateListSystem;
    private System.Windows.Forms.ColumnHeader issuedToHeader;
    private System.Windows.Forms.ColumnHeader issuedByHeader;
    private System.Windows.Forms.ColumnHeader expirationDateHeader;
    private System.Windows.Forms.GroupBox certificateBoxUser;
    private System.Windows.Forms.ListView certificateListUser;
    private System.Windows.Forms.ColumnHeader issuedToHeaderUser;
    private System.Windows.Forms.ColumnHeader issuedByHeaderUser;
    private System.Windows.Forms.ColumnHeader expirationDateHeaderUser;
    private System.Windows.Forms.GroupBox storePanelUser;
    private System.Windows.Forms.ComboBox storeNameComboUser;
    private System.Windows.Forms.GroupBox userAccountBox;
    private System.Windows.Forms.GroupBox certificateBoxPfx;
    private System.Windows.Forms.ListView certificateListPfx;
    private System.Windows.Forms.ColumnHeader issuedToHeaderPfx;
    private System.Windows.Forms.ColumnHeader issuedByHeaderPfx;
    private System.Windows.Forms.ColumnHeader expirationDateHeaderPfx;
    private System.Windows.Forms.GroupBox pfxFilePanel;
    private System.Windows.Forms.Button pfxBrowseButton;
    private System.Windows.Forms.GroupBox certificateBoxPem;
    private System.Windows.Forms.TextBox pemTextBox;
    private System.Windows.Forms.TextBox pfxLocationTextBox;
    private System.Windows.Forms.Button pfxOpenButton;
    private System.Windows.Forms.GroupBox publicKeyBox;
    private System.Windows.Forms.TextBox publicKeyTextBox;
    private System.Windows.Forms.GroupBox publicKeyFilePanel;
    private System.Windows.Forms.Button publicKeyOpenButton;
    private System.Windows.Forms.Button publicKeyBrowseButton;
    private System.Windows.Forms.TextBox publicKeyLocationTextBox;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.Label userNameLabel;
    private System.Windows.Forms.Button userChangeButton;
    private System.Windows.Forms.Label pfxPasswordLabel;
    private System.Windows.Forms.TextBox pfxPasswordTextBox;
    private System.Windows.Forms.Label pfxLocationLabel;
    private System.Windows.Forms.GroupBox pemFilePanel;
    private System.Windows.Forms.Label pemPasswordLabel;
    private System.Windows.Forms.TextBox pemPasswordTextBox;
    private System.Windows.Forms.Label pemLocationLabel;
    private System.Windows.Forms.Button pemOpenButton;
    private System.Windows.Forms.TextBox pemLocationTextBox;
    private System.Windows.Forms.Button pemBrowseButton;
    private System.Windows.Forms.GroupBox sshPublicKeyBox;
    private System.Windows.Forms.TextBox sshPublicKeyTextBox;
    private System.Windows.Forms.GroupBox sshPublicKeyFilePanel;
    private System.Windows.Forms.Button sshPublicKeyOpenButton;
    private System.Windows.Forms.Button sshPublicKeyBrowseButton;
    private System.Windows.Forms.TextBox sshPublicKeyLocationTextBox;

    /// <summary>
    /// Mode 1 is the public-key layout, so the parameterless form selects public keys and
    /// certificates.
    /// </summary>
    public CertificateSelectorForm() : this ( 1 ){
    }

    /// <summary>
    /// Holds the dialog's result. List clicks, SelectCertificate and the three Show methods set it,
    /// and OnClearClick resets it to null.
    /// </summary>
    private CertificateEntry selectedCertificate = null;

    private CertificateManager certificateManager = null;
    private UserAccountStore userAccountStore = null;
    /// <summary>
    /// Scratch list that ICertificateSink.F fills while LoadCertificates runs. It is cleared before
    /// and after each load so that no entries from an earlier store remain.
    /// </summary>
    private ArrayList certificates = new ArrayList();
    /// <summary>
    /// Scratch list that ICertificateSink.wE fills while LoadStoreNames runs, and that
    /// LoadStoreNames empties again when it is done.
    /// </summary>
    private ArrayList storeNames = new ArrayList();
    /// <summary>
    /// When true, F drops certificates that report no private key, and the PEM browse filter offers
    /// private key files.
    /// </summary>
    private bool privateKeyMode = false;

    public CertificateSelectorForm( int mode ):base(){
      // Every mode other than 1 is a private-key mode. Mode 3 additionally reduces the dialog to
      // the system store tab alone.
      this.privateKeyMode = (mode != 1);
      this.InitializeComponent();
      // The form is passed for both arguments, which lets the manager's results come back through
      // the ICertificateSink methods below.
      this.certificateManager = new CertificateManager( this, this );
      this.userAccountStore = new UserAccountStore();
      if ( !this.privateKeyMode ){
        this.certificateTabControl.SelectedTab = this.userStoreTab;
      } else {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        this.certificateTabControl.TabPages.Remove( this.publicKeyTab );
        this.certificateTabControl.TabPages.Remove( this.sshTab );
        if ( mode == 3 ){
          this.certificateTabControl.TabPages.Remove( this.pemTab );
          this.certificateTabControl.TabPages.Remove( this.pfxStoreTab );
          this.certificateTabControl.TabPages.Remove( this.userStoreTab );
        }
        this.certificateTabControl.SelectedTab = this.systemStoreTab;
      }
      // Called directly because selecting a tab need not raise SelectedIndexChanged. For example,
      // in private-key mode the system tab is already selected at index 0, so the store names
      // would otherwise never be loaded.
      this.OnTabChanged( null, null );
    }

    /// <summary>
    /// Builds and lays out all six tabs and the button row, and wires the handlers. OK and Clear
    /// start disabled. All three lists share OnCertificateListClick, all Browse buttons share
    /// OnBrowseClick and all Open buttons share OnOpenClick, and each of these handlers tells its
    /// source apart by sender.
    /// </summary>
    private void InitializeComponent(){
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.clearButton = new System.Windows.Forms.Button();
      this.createCertificateButton = new System.Windows.Forms.Button();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.certificateTabControl = new System.Windows.Forms.TabControl();
      this.userStoreTab = new System.Windows.Forms.TabPage();
      this.userAccountBox = new System.Windows.Forms.GroupBox();
      this.userNameLabel = new System.Windows.Forms.Label();
      this.userChangeButton = new System.Windows.Forms.Button();
      this.certificateBoxUser = new System.Windows.Forms.GroupBox();
      this.certificateListUser = new System.Windows.Forms.ListView();
      this.issuedToHeaderUser = new System.Windows.Forms.ColumnHeader();
      this.issuedByHeaderUser = new System.Windows.Forms.ColumnHeader();
      this.expirationDateHeaderUser = new System.Windows.Forms.ColumnHeader();
      this.storePanelUser = new System.Windows.Forms.GroupBox();
      this.storeNameComboUser = new System.Windows.Forms.ComboBox();
      this.systemStoreTab = new System.Windows.Forms.TabPage();
      this.certificateBoxSystem = new System.Windows.Forms.GroupBox();
      this.certificateListSystem = new System.Windows.Forms.ListView();
      this.issuedToHeader = new System.Windows.Forms.ColumnHeader();
      this.issuedByHeader = new System.Windows.Forms.ColumnHeader();
      this.expirationDateHeader = new System.Windows.Forms.ColumnHeader();
      this.storePanelSystem = new System.Windows.Forms.GroupBox();
      this.storeNameComboSystem = new System.Windows.Forms.ComboBox();
      this.pfxStoreTab = new System.Windows.Forms.TabPage();
      this.certificateBoxPfx = new System.Windows.Forms.GroupBox();
      this.certificateListPfx = new System.Windows.Forms.ListView();
      this.issuedToHeaderPfx = new System.Windows.Forms.ColumnHeader();
      this.issuedByHeaderPfx = new System.Windows.Forms.ColumnHeader();
      this.expirationDateHeaderPfx = new System.Windows.Forms.ColumnHeader();
      this.pfxFilePanel = new System.Windows.Forms.GroupBox();
      this.pfxPasswordLabel = new System.Windows.Forms.Label();
      this.pfxPasswordTextBox = new System.Windows.Forms.TextBox();
      this.pfxLocationTextBox = new System.Windows.Forms.TextBox();
      this.pfxBrowseButton = new System.Windows.Forms.Button();
      this.pfxLocationLabel = new System.Windows.Forms.Label();
      this.pfxOpenButton = new System.Windows.Forms.Button();
      this.pemTab = new System.Windows.Forms.TabPage();
      this.pemFilePanel = new System.Windows.Forms.GroupBox();
      this.pemPasswordLabel = new System.Windows.Forms.Label();
      this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
      this.pemLocationLabel = new System.Windows.Forms.Label();
      this.pemOpenButton = new System.Windows.Forms.Button();
      this.pemLocationTextBox = new System.Windows.Forms.TextBox();
      this.pemBrowseButton = new System.Windows.Forms.Button();
      this.certificateBoxPem = new System.Windows.Forms.GroupBox();
      this.pemTextBox = new System.Windows.Forms.TextBox();
      this.publicKeyTab = new System.Windows.Forms.TabPage();
      this.publicKeyBox = new System.Windows.Forms.GroupBox();
      this.publicKeyTextBox = new System.Windows.Forms.TextBox();
      this.publicKeyFilePanel = new System.Windows.Forms.GroupBox();
      this.publicKeyOpenButton = new System.Windows.Forms.Button();
      this.publicKeyLocationTextBox = new System.Windows.Forms.TextBox();
      this.publicKeyBrowseButton = new System.Windows.Forms.Button();
      this.sshTab = new System.Windows.Forms.TabPage();
      this.sshPublicKeyBox = new System.Windows.Forms.GroupBox();
      this.sshPublicKeyTextBox = new System.Windows.Forms.TextBox();
      this.sshPublicKeyFilePanel = new System.Windows.Forms.GroupBox();
      this.sshPublicKeyOpenButton = new System.Windows.Forms.Button();
      this.sshPublicKeyLocationTextBox = new System.Windows.Forms.TextBox();
      this.sshPublicKeyBrowseButton = new System.Windows.Forms.Button();
      this.certificateTabControl.SuspendLayout();
      this.userStoreTab.SuspendLayout();
      this.userAccountBox.SuspendLayout();
      this.certificateBoxUser.SuspendLayout();
      this.storePanelUser.SuspendLayout();
      this.systemStoreTab.SuspendLayout();
      this.certificateBoxSystem.SuspendLayout();
      this.storePanelSystem.SuspendLayout();
      this.pfxStoreTab.SuspendLayout();
      this.certificateBoxPfx.SuspendLayout();
      this.pfxFilePanel.SuspendLayout();
      this.pemTab.SuspendLayout();
      this.pemFilePanel.SuspendLayout();
      this.certificateBoxPem.SuspendLayout();
      this.publicKeyTab.SuspendLayout();
      this.publicKeyBox.SuspendLayout();
      this.publicKeyFilePanel.SuspendLayout();
      this.sshTab.SuspendLayout();
      this.sshPublicKeyBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // Cancel
      // 
      this.cancelButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point( 525, 334 );
      this.cancelButton.Name = "Cancel";
      this.cancelButton.Size = new System.Drawing.Size( 75, 23 );
      this.cancelButton.TabIndex = 6;
      this.cancelButton.Text = "Cancel";
      // 
      // OK
      // 
      this.okButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point( 444, 334 );
      this.okButton.Name = "OK";
      this.okButton.Size = new System.Drawing.Size( 75, 23 );
      this.okButton.TabIndex = 5;
      this.okButton.Text = "OK";
      this.okButton.Enabled = false;
      // 
      // Clear
      // 
      this.clearButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.clearButton.Location = new System.Drawing.Point( 12, 334 );
      this.clearButton.Name = "Clear";
      this.clearButton.Size = new System.Drawing.Size( 75, 23 );
      this.clearButton.TabIndex = 6;
      this.clearButton.Text = "Clear";
      this.clearButton.Click += new System.EventHandler( this.OnClearClick );
      this.clearButton.Enabled = false;
      // 
      // CreateNewCertificate
      // 
      this.createCertificateButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
      this.createCertificateButton.Location = new System.Drawing.Point( 93, 334 );
      this.createCertificateButton.Name = "CreateNewCertificate";
      this.createCertificateButton.Size = new System.Drawing.Size( 125, 23 );
      this.createCertificateButton.TabIndex = 6;
      this.createCertificateButton.Text = "Create New Certificate";
      this.createCertificateButton.Click += new System.EventHandler( this.OnCreateCertificateClick );
      // 
      // CertificateTabControl
      // 
      this.certificateTabControl.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateTabControl.Controls.Add( this.systemStoreTab );
      this.certificateTabControl.Controls.Add( this.userStoreTab );
      this.certificateTabControl.Controls.Add( this.pfxStoreTab );
      this.certificateTabControl.Controls.Add( this.pemTab );
      this.certificateTabControl.Controls.Add( this.publicKeyTab );
      this.certificateTabControl.Controls.Add( this.sshTab );
      this.certificateTabControl.Location = new System.Drawing.Point( 12, 12 );
      this.certificateTabControl.Name = "CertificateTabControl";
      this.certificateTabControl.SelectedIndex = 0;
      this.certificateTabControl.Size = new System.Drawing.Size( 588, 316 );
      this.certificateTabControl.TabIndex = 7;
      this.certificateTabControl.SelectedIndexChanged += new System.EventHandler( this.OnTabChanged );
      // 
      // SystemStoreTab
      // 
      this.systemStoreTab.Controls.Add( this.certificateBoxSystem );
      this.systemStoreTab.Controls.Add( this.storePanelSystem );
      this.systemStoreTab.Location = new System.Drawing.Point( 4, 22 );
      this.systemStoreTab.Name = "SystemStoreTab";
      this.systemStoreTab.Size = new System.Drawing.Size( 580, 290 );
      this.systemStoreTab.TabIndex = 0;
      this.systemStoreTab.Text = "System Store";
      // 
      // certificateBox_System
      // 
      this.certificateBoxSystem.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateBoxSystem.Controls.Add( this.certificateListSystem );
      this.certificateBoxSystem.Location = new System.Drawing.Point( 3, 55 );
      this.certificateBoxSystem.Name = "certificateBox_System";
      this.certificateBoxSystem.Size = new System.Drawing.Size( 574, 232 );
      this.certificateBoxSystem.TabIndex = 1;
      this.certificateBoxSystem.TabStop = false;
      this.certificateBoxSystem.Text = "Certificates";
      // 
      // certificateList_System
      // 
      this.certificateListSystem.AllowColumnReorder = true;
      this.certificateListSystem.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateListSystem.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
                                                this.issuedToHeader,
                                                this.issuedByHeader,
                                                this.expirationDateHeader});
      this.certificateListSystem.Location = new System.Drawing.Point( 6, 19 );
      this.certificateListSystem.Name = "certificateList_System";
      this.certificateListSystem.MultiSelect = false;
      this.certificateListSystem.HideSelection = false;
      this.certificateListSystem.FullRowSelect = true;
      this.certificateListSystem.Size = new System.Drawing.Size( 562, 207 );
      this.certificateListSystem.TabIndex = 0;
      this.certificateListSystem.View = System.Windows.Forms.View.Details;
      this.certificateListSystem.Click += new System.EventHandler( this.OnCertificateListClick );
      // 
      // issuedToHeader
      // 
      this.issuedToHeader.Text = "Issued To";
      this.issuedToHeader.Width = 204;
      // 
      // issuedByHeader
      // 
      this.issuedByHeader.Text = "Issued By";
      this.issuedByHeader.Width = 204;
      // 
      // expirationDateHeader
      // 
      this.expirationDateHeader.Text = "Expiration Date";
      this.expirationDateHeader.Width = 150;
      // 
      // StorePanel_System
      // 
      this.storePanelSystem.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.storePanelSystem.Controls.Add( this.storeNameComboSystem );
      this.storePanelSystem.Location = new System.Drawing.Point( 3, 3 );
      this.storePanelSystem.Name = "StorePanel_System";
      this.storePanelSystem.Size = new System.Drawing.Size( 574, 46 );
      this.storePanelSystem.TabIndex = 0;
      this.storePanelSystem.TabStop = false;
      this.storePanelSystem.Text = "Store";
      // 
      // storeNameCombo_System
      // 
      this.storeNameComboSystem.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.storeNameComboSystem.Location = new System.Drawing.Point( 6, 19 );
      this.storeNameComboSystem.Name = "storeNameCombo_System";
      this.storeNameComboSystem.Size = new System.Drawing.Size( 562, 21 );
      this.storeNameComboSystem.TabIndex = 0;
	  this.storeNameComboSystem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.storeNameComboSystem.SelectedIndexChanged += new System.EventHandler( this.OnSystemStoreChanged );
      // 
      // UserStoreTab
      // 
      this.userStoreTab.Controls.Add( this.userAccountBox );
      this.userStoreTab.Controls.Add( this.certificateBoxUser );
      this.userStoreTab.Controls.Add( this.storePanelUser );
      this.userStoreTab.Location = new System.Drawing.Point( 4, 22 );
      this.userStoreTab.Name = "UserStoreTab";
      this.userStoreTab.Size = new System.Drawing.Size( 580, 290 );
      this.userStoreTab.TabIndex = 1;
      this.userStoreTab.Text = "User Store";
      // 
      // gbUserAccount
      // 
      this.userAccountBox.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.userAccountBox.Controls.Add( this.userNameLabel );
      this.userAccountBox.Controls.Add( this.userChangeButton );
      this.userAccountBox.Location = new System.Drawing.Point( 329, 3 );
      this.userAccountBox.Name = "gbUserAccount";
      this.userAccountBox.Size = new System.Drawing.Size( 248, 46 );
      this.userAccountBox.TabIndex = 1;
      this.userAccountBox.TabStop = false;
      this.userAccountBox.Text = "User Account";
      // 
      // lblUserName
      // 
      this.userNameLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.userNameLabel.Location = new System.Drawing.Point( 6, 22 );
      this.userNameLabel.Name = "lblUserName";
      this.userNameLabel.Size = new System.Drawing.Size( 155, 18 );
      this.userNameLabel.TabIndex = 0;
      this.userNameLabel.Text = "Current User";
      // 
      // btnUserChange
      // 
      this.userChangeButton.Location = new System.Drawing.Point( 167, 17 );
      this.userChangeButton.Name = "btnUserChange";
      this.userChangeButton.Size = new System.Drawing.Size( 75, 23 );
      this.userChangeButton.TabIndex = 1;
      this.userChangeButton.Text = "Change...";
      this.userChangeButton.Click += new System.EventHandler( this.OnChangeUserClick );
      // 
      // certificateBox_User
      // 
      this.certificateBoxUser.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateBoxUser.Controls.Add( this.certificateListUser );
      this.certificateBoxUser.Location = new System.Drawing.Point( 3, 55 );
      this.certificateBoxUser.Name = "certificateBox_User";
      this.certificateBoxUser.Size = new System.Drawing.Size( 574, 232 );
      this.certificateBoxUser.TabIndex = 2;
      this.certificateBoxUser.TabStop = false;
      this.certificateBoxUser.Text = "Certificates";
      // 
      // certificateList_User
      // 
      this.certificateListUser.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateListUser.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
                                                    this.issuedToHeaderUser,
                                                    this.issuedByHeaderUser,
                                                    this.expirationDateHeaderUser});
      this.certificateListUser.Location = new System.Drawing.Point( 6, 19 );
      this.certificateListUser.Name = "certificateList_User";
      this.certificateListUser.MultiSelect = false;
      this.certificateListUser.HideSelection = false;
      this.certificateListUser.FullRowSelect = true;
      this.certificateListUser.Size = new System.Drawing.Size( 562, 207 );
      this.certificateListUser.TabIndex = 0;
      this.certificateListUser.View = System.Windows.Forms.View.Details;
      this.certificateListUser.Click += new System.EventHandler( this.OnCertificateListClick );
      // 
      // issuedToHeader_User
      // 
      this.issuedToHeaderUser.Text = "Issued To";
      this.issuedToHeaderUser.Width = 204;
      // 
      // issuedByHeader_User
      // 
      this.issuedByHeaderUser.Text = "Issued By";
      this.issuedByHeaderUser.Width = 204;
      // 
      // expirationDateHeader_User
      // 
      this.expirationDateHeaderUser.Text = "Expiration Date";
      this.expirationDateHeaderUser.Width = 150;
      // 
      // StorePanel_User
      // 
      this.storePanelUser.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.storePanelUser.Controls.Add( this.storeNameComboUser );
      this.storePanelUser.Location = new System.Drawing.Point( 3, 3 );
      this.storePanelUser.Name = "StorePanel_User";
      this.storePanelUser.Size = new System.Drawing.Size( 320, 46 );
      this.storePanelUser.TabIndex = 0;
      this.storePanelUser.TabStop = false;
      this.storePanelUser.Text = "Store";
      // 
      // storeNameCombo_User
      // 
      this.storeNameComboUser.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.storeNameComboUser.Location = new System.Drawing.Point( 6, 19 );
      this.storeNameComboUser.Name = "storeNameCombo_User";
      this.storeNameComboUser.Size = new System.Drawing.Size( 308, 21 );
      this.storeNameComboUser.TabIndex = 0;
      this.storeNameComboUser.SelectedIndexChanged += new System.EventHandler( this.OnUserStoreChanged );
      // 
      // PFXStoreTab
      // 
      this.pfxStoreTab.Controls.Add( this.certificateBoxPfx );
      this.pfxStoreTab.Controls.Add( this.pfxFilePanel );
      this.pfxStoreTab.Location = new System.Drawing.Point( 4, 22 );
      this.pfxStoreTab.Name = "PFXStoreTab";
      this.pfxStoreTab.Size = new System.Drawing.Size( 580, 290 );
      this.pfxStoreTab.TabIndex = 2;
      this.pfxStoreTab.Text = "PFX Store";
      // 
      // certificateBox_PFX
      // 
      this.certificateBoxPfx.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateBoxPfx.Controls.Add( this.certificateListPfx );
      this.certificateBoxPfx.Location = new System.Drawing.Point( 3, 83 );
      this.certificateBoxPfx.Name = "certificateBox_PFX";
      this.certificateBoxPfx.Size = new System.Drawing.Size( 574, 204 );
      this.certificateBoxPfx.TabIndex = 1;
      this.certificateBoxPfx.TabStop = false;
      this.certificateBoxPfx.Text = "Certificates";
      // 
      // certificateList_PFX
      // 
      this.certificateListPfx.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateListPfx.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
                                                    this.issuedToHeaderPfx,
                                                    this.issuedByHeaderPfx,
                                                    this.expirationDateHeaderPfx});
      this.certificateListPfx.Location = new System.Drawing.Point( 6, 19 );
      this.certificateListPfx.Name = "certificateList_PFX";
      this.certificateListPfx.MultiSelect = false;
      this.certificateListPfx.HideSelection = false;
      this.certificateListPfx.FullRowSelect = true;
      this.certificateListPfx.Size = new System.Drawing.Size( 562, 179 );
      this.certificateListPfx.TabIndex = 0;
      this.certificateListPfx.View = System.Windows.Forms.View.Details;
      this.certificateListPfx.Click += new System.EventHandler( this.OnCertificateListClick );
      // 
      // issuedToHeader_PFX
      // 
      this.issuedToHeaderPfx.Text = "Issued To";
      this.issuedToHeaderPfx.Width = 204;
      // 
      // issuedByHeader_PFX
      // 
      this.issuedByHeaderPfx.Text = "Issued By";
      this.issuedByHeaderPfx.Width = 204;
      // 
      // expirationDateHeader_PFX
      // 
      this.expirationDateHeaderPfx.Text = "Expiration Date";
      this.expirationDateHeaderPfx.Width = 150;
      // 
      // PFXFilePanel
      // 
      this.pfxFilePanel.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.pfxFilePanel.Controls.Add( this.pfxPasswordLabel );
      this.pfxFilePanel.Controls.Add( this.pfxLocationTextBox );
      this.pfxFilePanel.Controls.Add( this.pfxPasswordTextBox );
      this.pfxFilePanel.Controls.Add( this.pfxBrowseButton );
      this.pfxFilePanel.Controls.Add( this.pfxLocationLabel );
      this.pfxFilePanel.Controls.Add( this.pfxOpenButton );
      this.pfxFilePanel.Location = new System.Drawing.Point( 3, 3 );
      this.pfxFilePanel.Name = "PFXFilePanel";
      this.pfxFilePanel.Size = new System.Drawing.Size( 574, 74 );
      this.pfxFilePanel.TabIndex = 0;
      this.pfxFilePanel.TabStop = false;
      this.pfxFilePanel.Text = "PFX File";
      // 
      // lblPasswordPFX
      // 
      this.pfxPasswordLabel.Location = new System.Drawing.Point( 6, 50 );
      this.pfxPasswordLabel.Name = "lblPasswordPFX";
      this.pfxPasswordLabel.Size = new System.Drawing.Size( 120, 13 );
      this.pfxPasswordLabel.TabIndex = 3;
      this.pfxPasswordLabel.Text = "Password (Optional):";
      // 
      // txtPasswordPFX
      // 
      this.pfxPasswordTextBox.Location = new System.Drawing.Point( 132, 47 );
      this.pfxPasswordTextBox.Name = "txtPasswordPFX";
      this.pfxPasswordTextBox.PasswordChar = '*';
      this.pfxPasswordTextBox.Size = new System.Drawing.Size( 200, 20 );
      this.pfxPasswordTextBox.TabIndex = 4;
      // 
      // txtPFXLocation
      // 
      this.pfxLocationTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.pfxLocationTextBox.Location = new System.Drawing.Point( 132, 18 );
      this.pfxLocationTextBox.Name = "txtPFXLocation";
      this.pfxLocationTextBox.Size = new System.Drawing.Size( 355, 20 );
      this.pfxLocationTextBox.TabIndex = 1;
      // 
      // bPFXBrowse
      // 
      this.pfxBrowseButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.pfxBrowseButton.Location = new System.Drawing.Point( 493, 16 );
      this.pfxBrowseButton.Name = "bPFXBrowse";
      this.pfxBrowseButton.Size = new System.Drawing.Size( 75, 23 );
      this.pfxBrowseButton.TabIndex = 2;
      this.pfxBrowseButton.Text = "Browse...";
      this.pfxBrowseButton.Click += new System.EventHandler( this.OnBrowseClick );
      // 
      // lblPFXLocation
      // 
      this.pfxLocationLabel.Location = new System.Drawing.Point( 6, 21 );
      this.pfxLocationLabel.Name = "lblPFXLocation";
      this.pfxLocationLabel.Size = new System.Drawing.Size( 120, 13 );
      this.pfxLocationLabel.TabIndex = 0;
      this.pfxLocationLabel.Text = "PFX File Location:";
      // 
      // bPFXOpen
      // 
      this.pfxOpenButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.pfxOpenButton.Location = new System.Drawing.Point( 493, 45 );
      this.pfxOpenButton.Name = "bPFXOpen";
      this.pfxOpenButton.Size = new System.Drawing.Size( 75, 23 );
      this.pfxOpenButton.TabIndex = 5;
      this.pfxOpenButton.Text = "Open";
      this.pfxOpenButton.Click += new System.EventHandler( this.OnOpenClick );
      // 
      // PEMTab
      // 
      this.pemTab.Controls.Add( this.pemFilePanel );
      this.pemTab.Controls.Add( this.certificateBoxPem );
      this.pemTab.Location = new System.Drawing.Point( 4, 22 );
      this.pemTab.Name = "PEMTab";
      this.pemTab.Size = new System.Drawing.Size( 580, 290 );
      this.pemTab.TabIndex = 3;
      this.pemTab.Text = "PEM";
      // 
      // pemFilePanel
      // 
      this.pemFilePanel.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.pemFilePanel.Controls.Add( this.pemPasswordLabel );
      this.pemFilePanel.Controls.Add( this.pemPasswordTextBox );
      this.pemFilePanel.Controls.Add( this.pemLocationLabel );
      this.pemFilePanel.Controls.Add( this.pemOpenButton );
      this.pemFilePanel.Controls.Add( this.pemLocationTextBox );
      this.pemFilePanel.Controls.Add( this.pemBrowseButton );
      this.pemFilePanel.Location = new System.Drawing.Point( 3, 3 );
      this.pemFilePanel.Name = "pemFilePanel";
      this.pemFilePanel.Size = new System.Drawing.Size( 574, 74 );
      this.pemFilePanel.TabIndex = 0;
      this.pemFilePanel.TabStop = false;
      this.pemFilePanel.Text = "PEM File";
      // 
      // lblPasswordPEM
      // 
      this.pemPasswordLabel.Location = new System.Drawing.Point( 6, 50 );
      this.pemPasswordLabel.Name = "lblPasswordPEM";
      this.pemPasswordLabel.Size = new System.Drawing.Size( 120, 13 );
      this.pemPasswordLabel.TabIndex = 3;
      this.pemPasswordLabel.Text = "Password (Optional):";
      // 
      // txtPasswordPEM
      // 
      this.pemPasswordTextBox.Location = new System.Drawing.Point( 132, 47 );
      this.pemPasswordTextBox.Name = "txtPasswordPEM";
      this.pemPasswordTextBox.PasswordChar = '*';
      this.pemPasswordTextBox.Size = new System.Drawing.Size( 200, 20 );
      this.pemPasswordTextBox.TabIndex = 4;
      // 
      // lblPEMLocation
      // 
      this.pemLocationLabel.Location = new System.Drawing.Point( 6, 21 );
      this.pemLocationLabel.Name = "lblPEMLocation";
      this.pemLocationLabel.Size = new System.Drawing.Size( 120, 13 );
      this.pemLocationLabel.TabIndex = 0;
      this.pemLocationLabel.Text = "PEM File Location:";
      // 
      // bPEMOpen
      // 
      this.pemOpenButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.pemOpenButton.Location = new System.Drawing.Point( 493, 45 );
      this.pemOpenButton.Name = "bPEMOpen";
      this.pemOpenButton.Size = new System.Drawing.Size( 75, 23 );
      this.pemOpenButton.TabIndex = 5;
      this.pemOpenButton.Text = "Open";
      this.pemOpenButton.Click += new System.EventHandler( this.OnOpenClick );
      // 
      // txtPEMLocation
      // 
      this.pemLocationTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.pemLocationTextBox.Location = new System.Drawing.Point( 132, 18 );
      this.pemLocationTextBox.Name = "txtPEMLocation";
      this.pemLocationTextBox.Size = new System.Drawing.Size( 355, 20 );
      this.pemLocationTextBox.TabIndex = 1;
      // 
      // bPEMBrowse
      // 
      this.pemBrowseButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.pemBrowseButton.Location = new System.Drawing.Point( 493, 16 );
      this.pemBrowseButton.Name = "bPEMBrowse";
      this.pemBrowseButton.Size = new System.Drawing.Size( 75, 23 );
      this.pemBrowseButton.TabIndex = 2;
      this.pemBrowseButton.Text = "Browse...";
      this.pemBrowseButton.Click += new System.EventHandler( this.OnBrowseClick );
      // 
      // certificateBox_PEM
      // 
      this.certificateBoxPem.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.certificateBoxPem.Controls.Add( this.pemTextBox );
      this.certificateBoxPem.Location = new System.Drawing.Point( 3, 83 );
      this.certificateBoxPem.Name = "certificateBox_PEM";
      this.certificateBoxPem.Size = new System.Drawing.Size( 574, 204 );
      this.certificateBoxPem.TabIndex = 1;
      this.certificateBoxPem.TabStop = false;
      this.certificateBoxPem.Text = "PEM-Encoded Key";
      // 
      // txtPEMText
      // 
      this.pemTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.pemTextBox.Font = new System.Drawing.Font( "Courier New", 8.25F );
      this.pemTextBox.Location = new System.Drawing.Point( 6, 19 );
      this.pemTextBox.Multiline = true;
      this.pemTextBox.Name = "txtPEMText";
      this.pemTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.pemTextBox.Size = new System.Drawing.Size( 562, 179 );
      this.pemTextBox.TabIndex = 0;
      // 
      // PublicKeyTab
      // 
      this.publicKeyTab.Controls.Add( this.publicKeyBox );
      this.publicKeyTab.Controls.Add( this.publicKeyFilePanel );
      this.publicKeyTab.Location = new System.Drawing.Point( 4, 22 );
      this.publicKeyTab.Name = "PublicKeyTab";
      this.publicKeyTab.Size = new System.Drawing.Size( 580, 290 );
      this.publicKeyTab.TabIndex = 4;
      this.publicKeyTab.Text = "Public Key / Certificate";
      // 
      // publicKeyBox
      // 
      this.publicKeyBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.publicKeyBox.Controls.Add( this.publicKeyTextBox );
      this.publicKeyBox.Location = new System.Drawing.Point( 3, 55 );
      this.publicKeyBox.Name = "publicKeyBox";
      this.publicKeyBox.Size = new System.Drawing.Size( 574, 232 );
      this.publicKeyBox.TabIndex = 1;
      this.publicKeyBox.TabStop = false;
      this.publicKeyBox.Text = "Public Key Data";
      // 
      // txtPublicKey
      // 
      this.publicKeyTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.publicKeyTextBox.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );
      this.publicKeyTextBox.Location = new System.Drawing.Point( 6, 19 );
      this.publicKeyTextBox.Multiline = true;
      this.publicKeyTextBox.Name = "txtPublicKey";
      this.publicKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.publicKeyTextBox.Size = new System.Drawing.Size( 562, 207 );
      this.publicKeyTextBox.TabIndex = 0;
      this.publicKeyTextBox.ModifiedChanged += new System.EventHandler( this.OnPublicKeyModified );
      // 
      // publicKeyFilePanel
      // 
      this.publicKeyFilePanel.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.publicKeyFilePanel.Controls.Add( this.publicKeyOpenButton );
      this.publicKeyFilePanel.Controls.Add( this.publicKeyLocationTextBox );
      this.publicKeyFilePanel.Controls.Add( this.publicKeyBrowseButton );
      this.publicKeyFilePanel.Location = new System.Drawing.Point( 3, 3 );
      this.publicKeyFilePanel.Name = "publicKeyFilePanel";
      this.publicKeyFilePanel.Size = new System.Drawing.Size( 574, 46 );
      this.publicKeyFilePanel.TabIndex = 0;
      this.publicKeyFilePanel.TabStop = false;
      this.publicKeyFilePanel.Text = "Public Key";
      // 
      // btnPublicKeyOpen
      // 
      this.publicKeyOpenButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.publicKeyOpenButton.Location = new System.Drawing.Point( 493, 17 );
      this.publicKeyOpenButton.Name = "btnPublicKeyOpen";
      this.publicKeyOpenButton.Size = new System.Drawing.Size( 75, 23 );
      this.publicKeyOpenButton.TabIndex = 2;
      this.publicKeyOpenButton.Text = "Open";
      this.publicKeyOpenButton.Click += new System.EventHandler( this.OnOpenClick );
      // 
      // txtPublicKeyLocation
      // 
      this.publicKeyLocationTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.publicKeyLocationTextBox.Location = new System.Drawing.Point( 6, 19 );
      this.publicKeyLocationTextBox.Name = "txtPublicKeyLocation";
      this.publicKeyLocationTextBox.Size = new System.Drawing.Size( 400, 20 );
      this.publicKeyLocationTextBox.TabIndex = 0;
      // 
      // btnPublicKeyBrowse
      // 
      this.publicKeyBrowseButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.publicKeyBrowseButton.Location = new System.Drawing.Point( 412, 17 );
      this.publicKeyBrowseButton.Name = "btnPublicKeyBrowse";
      this.publicKeyBrowseButton.Size = new System.Drawing.Size( 75, 23 );
      this.publicKeyBrowseButton.TabIndex = 1;
      this.publicKeyBrowseButton.Text = "Browse...";
      this.publicKeyBrowseButton.Click += new System.EventHandler( this.OnBrowseClick );
      // 
      // SSHTab
      // 
      this.sshTab.Controls.Add( this.sshPublicKeyFilePanel );
      this.sshTab.Controls.Add( this.sshPublicKeyBox );
      this.sshTab.Location = new System.Drawing.Point( 4, 22 );
      this.sshTab.Name = "SSHTab";
      this.sshTab.Size = new System.Drawing.Size( 580, 290 );
      this.sshTab.TabIndex = 5;
      this.sshTab.Text = "SSH Public Key";
      // 
      // sshPublicKeyBox
      // 
      this.sshPublicKeyBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.sshPublicKeyBox.Controls.Add( this.sshPublicKeyTextBox );
      this.sshPublicKeyBox.Location = new System.Drawing.Point( 3, 55 );
      this.sshPublicKeyBox.Name = "sshPublicKeyBox";
      this.sshPublicKeyBox.Size = new System.Drawing.Size( 574, 232 );
      this.sshPublicKeyBox.TabIndex = 1;
      this.sshPublicKeyBox.TabStop = false;
      this.sshPublicKeyBox.Text = "SSH Public Key Data";
      // 
      // txtSshPublicKey
      // 
      this.sshPublicKeyTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.sshPublicKeyTextBox.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );
      this.sshPublicKeyTextBox.Location = new System.Drawing.Point( 6, 19 );
      this.sshPublicKeyTextBox.Multiline = true;
      this.sshPublicKeyTextBox.Name = "txtSshPublicKey";
      this.sshPublicKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.sshPublicKeyTextBox.Size = new System.Drawing.Size( 562, 207 );
      this.sshPublicKeyTextBox.TabIndex = 0;
      this.sshPublicKeyTextBox.ModifiedChanged += new System.EventHandler( this.OnSshPublicKeyModified );
      // 
      // sshPublicKeyFilePanel
      // 
      this.sshPublicKeyFilePanel.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.sshPublicKeyFilePanel.Controls.Add( this.sshPublicKeyOpenButton );
      this.sshPublicKeyFilePanel.Controls.Add( this.sshPublicKeyLocationTextBox );
      this.sshPublicKeyFilePanel.Controls.Add( this.sshPublicKeyBrowseButton );
      this.sshPublicKeyFilePanel.Location = new System.Drawing.Point( 3, 3 );
      this.sshPublicKeyFilePanel.Name = "sshPublicKeyFilePanel";
      this.sshPublicKeyFilePanel.Size = new System.Drawing.Size( 574, 46 );
      this.sshPublicKeyFilePanel.TabIndex = 0;
      this.sshPublicKeyFilePanel.TabStop = false;
      this.sshPublicKeyFilePanel.Text = "SSH Public Key";
      // 
      // btnSshPublicKeyOpen
      // 
      this.sshPublicKeyOpenButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.sshPublicKeyOpenButton.Location = new System.Drawing.Point( 493, 17 );
      this.sshPublicKeyOpenButton.Name = "btnSshPublicKeyOpen";
      this.sshPublicKeyOpenButton.Size = new System.Drawing.Size( 75, 23 );
      this.sshPublicKeyOpenButton.TabIndex = 2;
      this.sshPublicKeyOpenButton.Text = "Open";
      this.sshPublicKeyOpenButton.Click += new System.EventHandler( this.OnOpenClick );
      // 
      // txtSshPublicKeyLocation
      // 
      this.sshPublicKeyLocationTextBox.Anchor = ( (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right ) );
      this.sshPublicKeyLocationTextBox.Location = new System.Drawing.Point( 6, 19 );
      this.sshPublicKeyLocationTextBox.Name = "txtSshPublicKeyLocation";
      this.sshPublicKeyLocationTextBox.Size = new System.Drawing.Size( 400, 20 );
      this.sshPublicKeyLocationTextBox.TabIndex = 0;
      // 
      // btnSshPublicKeyBrowse
      // 
      this.sshPublicKeyBrowseButton.Anchor = ( (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
      this.sshPublicKeyBrowseButton.Location = new System.Drawing.Point( 412, 17 );
      this.sshPublicKeyBrowseButton.Name = "btnSshPublicKeyBrowse";
      this.sshPublicKeyBrowseButton.Size = new System.Drawing.Size( 75, 23 );
      this.sshPublicKeyBrowseButton.TabIndex = 1;
      this.sshPublicKeyBrowseButton.Text = "Browse...";
      this.sshPublicKeyBrowseButton.Click += new System.EventHandler( this.OnBrowseClick );
      // 
      // CertificateSelectorForm
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size( 612, 369 );
      this.Controls.Add( this.certificateTabControl );
      this.Controls.Add( this.okButton );
      this.Controls.Add( this.createCertificateButton );
      this.Controls.Add( this.clearButton );
      this.Controls.Add( this.cancelButton );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "CertificateSelectorForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Select a Public Key or Certificate";
      this.certificateTabControl.ResumeLayout( false );
      this.userStoreTab.ResumeLayout( false );
      this.userAccountBox.ResumeLayout( false );
      this.certificateBoxUser.ResumeLayout( false );
      this.storePanelUser.ResumeLayout( false );
      this.systemStoreTab.ResumeLayout( false );
      this.certificateBoxSystem.ResumeLayout( false );
      this.storePanelSystem.ResumeLayout( false );
      this.pfxStoreTab.ResumeLayout( false );
      this.certificateBoxPfx.ResumeLayout( false );
      this.pfxFilePanel.ResumeLayout( false );
      this.pfxFilePanel.PerformLayout();
      this.pemTab.ResumeLayout( false );
      this.pemFilePanel.ResumeLayout( false );
      this.pemFilePanel.PerformLayout();
      this.certificateBoxPem.ResumeLayout( false );
      this.certificateBoxPem.PerformLayout();
      this.publicKeyTab.ResumeLayout( false );
      this.publicKeyBox.ResumeLayout( false );
      this.publicKeyBox.PerformLayout();
      this.publicKeyFilePanel.ResumeLayout( false );
      this.publicKeyFilePanel.PerformLayout();
      this.sshTab.ResumeLayout( false );
      this.sshPublicKeyBox.ResumeLayout( false );
      this.sshPublicKeyBox.PerformLayout();
      this.sshPublicKeyFilePanel.ResumeLayout( false );
      this.sshPublicKeyFilePanel.PerformLayout();
      this.ResumeLayout( false );

    }

    /// <summary>
    /// Drops the selection in the three store lists and the stored result. The PEM, public key and
    /// SSH text boxes keep their contents.
    /// </summary>
    private void OnClearClick( object sender, System.EventArgs args ){
      this.certificateListSystem.SelectedItems.Clear();
      this.certificateListUser.SelectedItems.Clear();
      this.certificateListPfx.SelectedItems.Clear();
      this.selectedCertificate = null;
      this.clearButton.Enabled = false;
    }

    /// <summary>
    /// Runs on every tab switch and also directly from the constructor and SetSelectedCertificate.
    /// OK stays disabled until something is selected again.
    /// </summary>
    private void OnTabChanged( object sender, System.EventArgs args ){
      this.okButton.Enabled = false;
      this.createCertificateButton.Visible = false;
      // Only the system store tab shows the create button, because OnCreateCertificateClick writes
      // to the store chosen in the system combo. File and key tabs load nothing until Open is
      // pressed.
      if ( this.certificateTabControl.SelectedTab == this.systemStoreTab ){
        this.createCertificateButton.Visible = true;
        this.LoadStoreNames( 1, this.storeNameComboSystem );
      } else if ( this.certificateTabControl.SelectedTab == this.userStoreTab ){
        this.LoadUserStores();
      }
    }

    /// <summary>
    /// This callback, b and Yp below have empty bodies, so the form does nothing with what they
    /// report.
    /// </summary>
    void ICertificateSink.H( byte[] data, string subject, string issuer, string detail, int code, int flags ){
    }

    /// <summary>
    /// Called once per certificate while certificateManager.bV runs inside LoadCertificates. In
    /// private-key mode, entries without a private key are skipped, so they never reach the list.
    /// </summary>
    void ICertificateSink.F( byte[] certificateData, string subject, string issuer, string serialNumber, bool hasPrivateKey ){
      if ( !this.privateKeyMode || hasPrivateKey ){
        this.certificates.Add( new CertificateEntry( this.certificateManager.G(), this.certificateManager.u(), this.certificateManager.D(), subject ) );
      }
    }

    void ICertificateSink.b( string message, int code, string detail, int level ){
    }

    void ICertificateSink.Yp( int code, string message ){
    }

    /// <summary>
    /// Called once per store while bR or bK runs inside LoadStoreNames.
    /// </summary>
    void ICertificateSink.wE( string storeName ){
      this.storeNames.Add( storeName );
    }

    /// <summary>
    /// Returns null until something is selected, and again after Clear.
    /// </summary>
    protected CertificateEntry GetSelectedCertificate(){
      return this.selectedCertificate;
    }

    /// <summary>
    /// Works in two passes. The first pass picks the tab from the entry's e() code (0 user, 1
    /// system, 2 PFX, 6 PEM, 8 or 9 public key, 10 SSH) and reloads that tab's stores. The second
    /// pass puts the store, file or key text back and selects the entry. A null entry shows the
    /// system tab, and an unknown code leaves the tab as it is and returns after the reload. Any
    /// exception from these steps is shown in a message box instead of being thrown.
    /// </summary>
    protected void SetSelectedCertificate( CertificateEntry entry ){
      try {
        if ( entry != null ){
          switch ( entry.e() ){
            case 0 :
              this.certificateTabControl.SelectedTab = this.userStoreTab;
              break;
            case 1 :
              this.certificateTabControl.SelectedTab = this.systemStoreTab;
              break;
            case 2 :
              this.certificateTabControl.SelectedTab = this.pfxStoreTab;
              break;
            case 6 :
              this.certificateTabControl.SelectedTab = this.pemTab;
              break;
            case 8 :
            case 9 :
              this.certificateTabControl.SelectedTab = this.publicKeyTab;
              break;
            case 10 :
              this.certificateTabControl.SelectedTab = this.sshTab;
              break;
          }
        } else {
          this.certificateTabControl.SelectedTab = this.systemStoreTab;
        }
        // This must run before the second pass, because the combos it fills are the ones whose
        // SelectedItem is set next.
        this.OnTabChanged( null, null );
        if ( entry != null ){
          switch ( entry.e() ){
            case 0 :
              // Setting SelectedItem raises the combo's change event, which reloads the list. This
              // happens before SelectCertificate looks for the entry in that list.
              this.storeNameComboUser.SelectedItem = CertificateUtil.C( entry.t() );
              this.SelectCertificate( this.certificateListUser, entry );
              break;
            case 1 :
              this.storeNameComboSystem.SelectedItem = CertificateUtil.C( entry.t() );
              this.SelectCertificate( this.certificateListSystem, entry );
              break;
            case 2 :
              this.pfxLocationTextBox.Text = CertificateUtil.C( entry.t() );
              this.pfxPasswordTextBox.Text = entry.r();
              // A PFX file has no store list, so the file is reopened with its saved password and
              // read before the entry can be matched.
              this.OpenStore( 2, this.pfxLocationTextBox.Text, this.pfxPasswordTextBox.Text );
              this.LoadCertificates( this.certificateListPfx );
              this.SelectCertificate( this.certificateListPfx, entry );
              break;
            case 8 :
            case 9 :
              this.ShowPublicKey( entry );
              break;
            case 6 :
              this.ShowPemKey( entry );
              break;
            case 10 :
              this.ShowSshPublicKey( entry );
              break;
            default :
              return ;
          }
        }
      } catch ( System.Exception ex ){
        System.Windows.Forms.MessageBox.Show( this, ex.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
      }
    }

    private void LoadUserStores(){
      string domain = System.Environment.UserDomainName;
      string user = System.Environment.UserName;
      if ( domain.Length > 0 ){
        this.userNameLabel.Text = domain + "\\" + user;
      } else {
        this.userNameLabel.Text = user;
      }
      this.LoadStoreNames( 0, this.storeNameComboUser );
    }

    /// <summary>
    /// Store type 0 lists user stores through bR and type 1 lists system stores through bK; each
    /// name arrives through wE. Selecting index 0 raises the combo's change event, which loads that
    /// store's certificates. If no store is reported, no selection is made and the list is not
    /// reloaded.
    /// </summary>
    private void LoadStoreNames( int storeType, System.Windows.Forms.ComboBox combo ){
      this.storeNames.Clear();
      combo.Items.Clear();
      this.certificateManager.L( storeType );
      switch ( storeType ){
        case 0 :
          this.certificateManager.bR();
          break;
        case 1 :
          this.certificateManager.bK();
          break;
      }
      foreach ( string storeName in this.storeNames ){
        combo.Items.Add( storeName );
      }
      if ( combo.Items.Count > 0 ){
        combo.SelectedIndex = 0;
      }
      this.storeNames.Clear();
    }

    /// <summary>
    /// Sets the store type and the password before calling j, so the store is opened with both of
    /// these already in place.
    /// </summary>
    private void OpenStore( int storeType, string store, string password ){
      this.certificateManager.L( storeType );
      this.certificateManager.D( password );
      this.certificateManager.j( CertificateUtil.MY( store ) );
    }

    /// <summary>
    /// User and system stores are opened with an empty password.
    /// </summary>
    private void OnUserStoreChanged( object sender, System.EventArgs args ){
      this.OpenStore( 0, (string)( (System.Windows.Forms.ComboBox)sender ).SelectedItem, "" );
      this.LoadCertificates( this.certificateListUser );
    }

    private void OnSystemStoreChanged( object sender, System.EventArgs args ){
      this.OpenStore( 1, (string)( (System.Windows.Forms.ComboBox)sender ).SelectedItem, "" );
      this.LoadCertificates( this.certificateListSystem );
    }

    /// <summary>
    /// Each row shows Mb(), MX() and the formatted date, and its Tag keeps the entry for later
    /// clicks and matching. A date that does not fit FormatDate's pattern throws out of this
    /// method. If any rows were added, the first one is selected at once, so OK becomes enabled
    /// whenever a store holds at least one certificate.
    /// </summary>
    private void LoadCertificates( System.Windows.Forms.ListView list ){
      list.Items.Clear();
      list.Focus();
      this.certificates.Clear();
      this.certificateManager.bV();
      foreach ( CertificateEntry entry in this.certificates ){
        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
        item.Text = entry.Mb();
        item.SubItems.Add( entry.MX() );
        item.SubItems.Add( CertificateSelectorForm.FormatDate( entry.q() ) );
        item.Tag = entry;
        list.Items.Add( item );
      }
      this.certificates.Clear();
      if ( list.Items.Count > 0 ){
        this.SelectCertificate( list, (CertificateEntry)list.Items[ 0 ].Tag );
      }
    }

    /// <summary>
    /// Only this handler passes the chosen entry to certificateManager.V. Automatic selection
    /// through SelectCertificate does not.
    /// </summary>
    private void OnCertificateListClick( object sender, System.EventArgs args ){
      System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;
      if ( list != null && list.SelectedItems.Count > 0 ){
        this.selectedCertificate = (CertificateEntry)list.SelectedItems[ 0 ].Tag;
        this.certificateManager.V( this.selectedCertificate );
        this.clearButton.Enabled = this.okButton.Enabled = true;
      }
    }

    /// <summary>
    /// Matches rows by comparing Mb() values with CertificateUtil.BF, not by object identity, so an
    /// entry rebuilt from saved data can still find its row. Each matching row is selected, and the
    /// last match becomes selectedCertificate. If no row matches, the list is left unselected and
    /// the earlier result and button states stay as they were.
    /// </summary>
    private void SelectCertificate( System.Windows.Forms.ListView list, CertificateEntry entry ){
      list.SelectedItems.Clear();
      list.Focus();
      foreach ( System.Windows.Forms.ListViewItem item in list.Items ){
        CertificateEntry candidate = (CertificateEntry)item.Tag;
        if ( CertificateUtil.BF( entry.Mb(), candidate.Mb() ) ){
          item.Selected = true;
          item.Focused = true;
          this.selectedCertificate = candidate;
          this.clearButton.Enabled = this.okButton.Enabled = true;
        }
      }
    }

    /// <summary>
    /// The PEM browse button has no branch of its own and reaches the last two branches. Which
    /// filter it gets depends on privateKeyMode.
    /// </summary>
    private void OnBrowseClick( object sender, System.EventArgs args ){
      if ( sender == this.pfxBrowseButton ){
        this.BrowseForFile( this.pfxLocationTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12" );
      } else if ( sender == this.publicKeyBrowseButton ){
        this.BrowseForFile( this.publicKeyLocationTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der" );
      } else if ( sender == this.sshPublicKeyBrowseButton ){
        this.BrowseForFile( this.sshPublicKeyLocationTextBox, "SSH Public Key Files (*)|*" );
      } else if ( this.privateKeyMode ){
        this.BrowseForFile( this.pemLocationTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv" );
      } else {
        this.BrowseForFile( this.pemLocationTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv" );
      }
    }

    /// <summary>
    /// Every filter gets an "All Files" choice appended. Only the path is copied; nothing is read
    /// until the tab's Open button is pressed.
    /// </summary>
    private void BrowseForFile( System.Windows.Forms.TextBox target, string filter ){
      this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
      if ( this.openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ){
        target.Text = this.openFileDialog.FileName;
      }
    }

    /// <summary>
    /// The text box shows the entry's Mk() text. When C(P()) is non-empty, that text is appended
    /// after a CRLF.
    /// </summary>
    private void ShowPemKey( CertificateEntry entry ){
      this.pemLocationTextBox.Text = CertificateUtil.C( entry.t() );
      this.pemPasswordTextBox.Text = entry.r();
      string key = entry.Mk();
      this.pemTextBox.Text = entry.Mk();
      string certificate = CertificateUtil.C( entry.P() );
      if ( certificate.Length > 0 ){
        this.pemTextBox.Text = this.pemTextBox.Text + "\r\n" + certificate;
      }
      this.selectedCertificate = entry;
      this.clearButton.Enabled = this.okButton.Enabled = true;
    }

    /// <summary>
    /// Handles ModifiedChanged, which fires both on user edits and when Modified is reset. The
    /// check for Modified being true skips the event raised by ShowPublicKey's own reset, so that
    /// reset does not trigger another parse.
    /// </summary>
    private void OnPublicKeyModified( object sender, System.EventArgs args ){
      if ( this.publicKeyTextBox.Modified ){
        try {
          string text = this.publicKeyTextBox.Text;
          if ( text.Length == 0 ){
            // Empty text clears the selection and disables OK and Clear.
            this.ShowPublicKey( null );
          } else {
            this.ShowPublicKey( new CertificateEntry( CertificateUtil.MY( text ) ) );
          }
        } catch ( System.Exception ex ){
          System.Windows.Forms.MessageBox.Show( this, ex.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
          // Resetting the flag after a parse error lets the next edit raise ModifiedChanged and be
          // parsed again.
          this.publicKeyTextBox.Modified = false;
        }
      }
    }

    /// <summary>
    /// A code 8 entry fills both the path box and the data box. Any other entry, such as one built
    /// from pasted text, clears the path and shows C(t()) as the data.
    /// </summary>
    private void ShowPublicKey( CertificateEntry entry ){
      if ( entry != null ){
        if ( entry.e() == 8 ){
          this.publicKeyLocationTextBox.Text = CertificateUtil.C( entry.t() );
          this.publicKeyTextBox.Text = CertificateUtil.C( entry.P() );
        } else {
          this.publicKeyLocationTextBox.Text = "";
          this.publicKeyTextBox.Text = CertificateUtil.C( entry.t() );
        }
        this.clearButton.Enabled = this.okButton.Enabled = true;
      } else {
        this.clearButton.Enabled = this.okButton.Enabled = false;
      }
      this.publicKeyTextBox.Modified = false;
      this.selectedCertificate = entry;
    }

    /// <summary>
    /// Works like OnPublicKeyModified, but builds a code 10 entry from the pasted text.
    /// </summary>
    private void OnSshPublicKeyModified( object sender, System.EventArgs args ){
      if ( this.sshPublicKeyTextBox.Modified ){
        try {
          string text = this.sshPublicKeyTextBox.Text;
          if ( text.Length == 0 ){
            this.ShowSshPublicKey( null );
          } else {
            this.ShowSshPublicKey( new CertificateEntry( 10, CertificateUtil.MY( text ), "", "*" ) );
          }
        } catch ( System.Exception ex ){
          System.Windows.Forms.MessageBox.Show( this, ex.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
          this.sshPublicKeyTextBox.Modified = false;
        }
      }
    }

    /// <summary>
    /// A null entry disables OK and Clear. Resetting Modified keeps the text written here from
    /// being parsed again as a user edit.
    /// </summary>
    private void ShowSshPublicKey( CertificateEntry entry ){
      if ( entry != null ){
        this.sshPublicKeyTextBox.Text = CertificateUtil.C( entry.P() );
        this.clearButton.Enabled = this.okButton.Enabled = true;
      } else {
        this.clearButton.Enabled = this.okButton.Enabled = false;
      }
      this.sshPublicKeyTextBox.Modified = false;
      this.selectedCertificate = entry;
    }

    /// <summary>
    /// Each Open button builds an entry from its tab's path, and from the password where the tab
    /// has one. Any failure while building or showing the entry is reported as "Error Opening File"
    /// in a message box.
    /// </summary>
    private void OnOpenClick( object sender, System.EventArgs args ){
      try {
        if ( sender == this.pfxOpenButton ){
          this.OpenStore( 2, this.pfxLocationTextBox.Text, this.pfxPasswordTextBox.Text );
          this.LoadCertificates( this.certificateListPfx );
        } else if ( sender == this.pemOpenButton ){
          this.ShowPemKey( new CertificateEntry( 6, this.pemLocationTextBox.Text, this.pemPasswordTextBox.Text, "*" ) );
        } else if ( sender == this.publicKeyOpenButton ){
          this.ShowPublicKey( new CertificateEntry( this.publicKeyLocationTextBox.Text ) );
        } else if ( sender == this.sshPublicKeyOpenButton ){
          this.ShowSshPublicKey( new CertificateEntry( 10, this.sshPublicKeyLocationTextBox.Text, "", "*" ) );
        }
      } catch ( System.Exception ex ){
        System.Windows.Forms.MessageBox.Show( this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
      }
    }

    /// <summary>
    /// After the user confirms the dialog, the account is set through userAccountStore.i and the
    /// user store names are listed again. Any failure in these steps is shown instead of being
    /// thrown.
    /// </summary>
    private void OnChangeUserClick( object sender, System.EventArgs args ){
      try {
        UserAccountDialog dialog = new UserAccountDialog();
        if ( dialog.ShowDialog( this ) == System.Windows.Forms.DialogResult.OK ){
          this.userAccountStore.i( dialog.X(), dialog.P() );
          this.LoadUserStores();
        }
      } catch ( System.Exception ex ){
        System.Windows.Forms.MessageBox.Show( this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
      }
    }

    /// <summary>
    /// Creates a self-signed server certificate in the selected system store, valid 1825
    /// days (five years) and signed with SHA-256. The OID 1.3.6.1.5.5.7.3.1 is server
    /// authentication. Windows versions with a major version of 5 or lower are refused before any
    /// work is done. The platform security setting is switched off for the build and switched back
    /// on afterwards.
    /// </summary>
    private void OnCreateCertificateClick( object sender, System.EventArgs args ){
      if ( Environment.OSVersion.Version.Major <= 5 ){
        MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
        return;
      }
      try {
      // A separate manager is built here with null as its first argument, so this form's sink
      // methods are not used for this step and the form's own manager keeps its state.
      CertificateManager manager = new CertificateManager(null, new object());
      manager.u("UsePlatformSecurityAPI=false");
      manager.V(new CertificateEntry());
      manager.L().e("1.3.6.1.5.5.7.3.1");
      manager.L(1);
      manager.j(CertificateUtil.MM((string)this.storeNameComboSystem.SelectedItem));
      manager.u(1825);
      manager.P("sha256");
      manager.o("CN=MelmeTroServer", new System.Random().Next());
      manager.u("UsePlatformSecurityAPI=true");
      // The list is reloaded through the form's own manager so the new certificate appears.
      // SelectCertificate then picks out the row whose Mb() matches manager.L().
      this.LoadCertificates(this.certificateListSystem);
      if (this.certificateListSystem.Items.Count > 0)
        this.SelectCertificate(this.certificateListSystem, manager.L());
      } catch ( System.Exception ex ){
        System.Windows.Forms.MessageBox.Show( this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand );
      }
    }

    private static System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
  }
}
