/*
 * Provides a tabbed dialog for choosing a certificate or key from a machine store, a user store, a
 * PFX file, a PEM file, a public key file or pasted data, or an SSH public key. One shared
 * CertificateCreator is given the form as its callback sink. Listing and browsing clear a buffer
 * (stores or certs), make the creator call, then copy whatever the callbacks added into a combo
 * box or list view. Combo selection changes drive browsing, and list clicks or auto-selection by
 * subject set the cert field. GetSelectedEntry returns that field, and the OK button is enabled
 * only after something is selected.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace App.Session {

  internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateSink {
    private System.Windows.Forms.Button bCancel;
    private System.Windows.Forms.Button bOK;
    private System.Windows.Forms.Button bClear;
    private System.Windows.Forms.Button bNew;
    private System.Windows.Forms.TabControl mTab;
    private System.Windows.Forms.TabPage tSystem;
    private System.Windows.Forms.TabPage tUser;
    private System.Windows.Forms.TabPage tFile;
    private System.Windows.Forms.TabPage tKeyFilePEM;
    private System.Windows.Forms.TabPage tKeyFile;
    private System.Windows.Forms.TabPage tKeyFileSSH;
    private System.Windows.Forms.GroupBox sStoreGroup;
    private System.Windows.Forms.GroupBox sCertGroup;
    private System.Windows.Forms.ComboBox sStore;
    private System.Windows.Forms.ListView sCertList;
    private System.Windows.Forms.ColumnHeader h1;
    private System.Windows.Forms.ColumnHeader h2;
    private System.Windows.Forms.ColumnHeader h3;
    private System.Windows.Forms.GroupBox uCertGroup;
    private System.Windows.Forms.ListView uCertList;
    private System.Windows.Forms.ColumnHeader h4;
    private System.Windows.Forms.ColumnHeader h5;
    private System.Windows.Forms.ColumnHeader h6;
    private System.Windows.Forms.GroupBox uStoreGroup;
    private System.Windows.Forms.ComboBox uStore;
    private System.Windows.Forms.GroupBox uUserGroup;
    private System.Windows.Forms.GroupBox fCertGroup;
    private System.Windows.Forms.ListView fCertList;
    private System.Windows.Forms.ColumnHeader h7;
    private System.Windows.Forms.ColumnHeader h8;
    private System.Windows.Forms.ColumnHeader h9;
    private System.Windows.Forms.GroupBox fAuthGroup;
    private System.Windows.Forms.Button bBrowse;
    private System.Windows.Forms.GroupBox kCertDataGroup;
    private System.Windows.Forms.TextBox kCertData;
    private System.Windows.Forms.TextBox fFile;
    private System.Windows.Forms.Button bOpen;
    private System.Windows.Forms.GroupBox kDataGroup;
    private System.Windows.Forms.TextBox kCert;
    private System.Windows.Forms.GroupBox kCertGroup;
    private System.Windows.Forms.Button kOpen;
    private System.Windows.Forms.Button kBrowse;
    private System.Windows.Forms.TextBox kFile;
    private System.Windows.Forms.OpenFileDialog odCert;
    private System.Windows.Forms.Label uStoreUser;
    private System.Windows.Forms.Button uFind;
    private System.Windows.Forms.Label fPassText;
    private System.Windows.Forms.TextBox fPass;
    private System.Windows.Forms.Label fFileName;
    private System.Windows.Forms.GroupBox kPassGroup;
    private System.Windows.Forms.Label kPassText;
    private System.Windows.Forms.TextBox kPass;
    private System.Windows.Forms.Label kPrivateText;
    private System.Windows.Forms.Button bKeyFind;
    private System.Windows.Forms.TextBox kPrivate;
    private System.Windows.Forms.Button bPEMBrowse;
    private System.Windows.Forms.GroupBox bKeyCertDataGroup;
    private System.Windows.Forms.TextBox bKeyCertData;
    private System.Windows.Forms.GroupBox bKeyDataGroup;
    private System.Windows.Forms.Button bKeyOpen;
    private System.Windows.Forms.Button bKeyBrowse;
    private System.Windows.Forms.TextBox bKeyData;

    /// <summary>
    /// Passed to the int constructor: SelectPublicKey keeps every tab, any other value sets
    /// certonly, and SelectSystemStoreOnly also strips all tabs but System Store.
    /// </summary>
    private const int SelectPublicKey = 1;
    private const int SelectSystemStoreOnly = 3;

    /// <summary>
    /// Store type codes shared by CertificateCreator.CertificateStoreType and CertificateItem.Type.
    /// SetSelectedEntry maps each code to its tab.
    /// </summary>
    private const int StoreUser = 0;
    private const int StoreMachine = 1;
    private const int StorePfxFile = 2;
    private const int StorePemKey = 6;
    private const int StorePublicKeyFile = 8;
    private const int StorePublicKeyBlob = 9;
    private const int StoreSshPublicKeyBlob = 10;

    /// <summary>
    /// Converts a "dd-MMM-yyyy HH:mm:ss" expiry string into the current culture's short date for
    /// the list column. ParseExact throws if the text does not match the pattern exactly, and that
    /// exception goes to the caller.
    /// </summary>
    private static string FormatDate(string invalid) {
      string format = "dd-MMM-yyyy HH:mm:ss";
      string valid = DateTime.ParseExact(invalid, format, provider).ToShortDateString();

      return valid;
    }

    public CertificateSelectorForm()
      : this(SelectPublicKey) {
    }

    /// <summary>
    /// Current selection returned by GetSelectedEntry; null means nothing is selected.
    /// </summary>
    private CertificateItem cert = null;

    /// <summary>
    /// Reused for every listing and browse. Its type, store bytes and password are set by
    /// UpdateOpenStore, and CertInStore copies them into each item it builds.
    /// </summary>
    private CertificateCreator store = null;
    private UserAccountStore utable = null;
    /// <summary>
    /// Scratch buffer filled by CertInStore during BrowseStore, and cleared both before and after
    /// each browse.
    /// </summary>
    private ArrayList certs = new ArrayList();
    /// <summary>
    /// Scratch buffer filled by ListedStore while a store list is being read.
    /// </summary>
    private ArrayList stores = new ArrayList();
    private bool certonly = false;

    public CertificateSelectorForm(int type)
      : base() {
      // Any type other than SelectPublicKey makes the dialog accept only entries that have a
      // private key.
      certonly = (type != SelectPublicKey);

      InitializeComponent();

      // Must exist before the tab changes below, because removing tabs or setting SelectedTab can
      // raise SelectedIndexChanged, which runs SelectType and lists stores.
      this.store = new CertificateCreator(this, this);
      this.utable = new UserAccountStore();

      if (certonly) {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        mTab.TabPages.Remove(tKeyFile);
        mTab.TabPages.Remove(tKeyFileSSH);
        if (type == SelectSystemStoreOnly) {
          mTab.TabPages.Remove(tKeyFilePEM);
          mTab.TabPages.Remove(tFile);
          mTab.TabPages.Remove(tUser);
        }
        mTab.SelectedTab = tSystem;
      }
      else {
        mTab.SelectedTab = tUser;
      }

      // Called explicitly because the chosen tab may already be selected, in which case no change
      // event fires and the store list would stay empty.
      SelectType(null, null);
    }



    #region Designer

    /// <summary>
    /// Wires the list Click events to SelectCert, the combos to ChangeSystemStore and
    /// ChangeUserStore, every Browse button to bBrowse_Click, every Open button to Reopen, the key
    /// text boxes' ModifiedChanged to their parsers, and tab changes to SelectType. OK and Cancel
    /// carry DialogResult values, so clicking them closes a modal dialog.
    /// </summary>
    private void InitializeComponent() {
      this.bCancel = new System.Windows.Forms.Button();
      this.bOK = new System.Windows.Forms.Button();
      this.bClear = new System.Windows.Forms.Button();
      this.bNew = new System.Windows.Forms.Button();
      this.odCert = new System.Windows.Forms.OpenFileDialog();
      this.mTab = new System.Windows.Forms.TabControl();
      this.tUser = new System.Windows.Forms.TabPage();
      this.uUserGroup = new System.Windows.Forms.GroupBox();
      this.uStoreUser = new System.Windows.Forms.Label();
      this.uFind = new System.Windows.Forms.Button();
      this.uCertGroup = new System.Windows.Forms.GroupBox();
      this.uCertList = new System.Windows.Forms.ListView();
      this.h4 = new System.Windows.Forms.ColumnHeader();
      this.h5 = new System.Windows.Forms.ColumnHeader();
      this.h6 = new System.Windows.Forms.ColumnHeader();
      this.uStoreGroup = new System.Windows.Forms.GroupBox();
      this.uStore = new System.Windows.Forms.ComboBox();
      this.tSystem = new System.Windows.Forms.TabPage();
      this.sCertGroup = new System.Windows.Forms.GroupBox();
      this.sCertList = new System.Windows.Forms.ListView();
      this.h1 = new System.Windows.Forms.ColumnHeader();
      this.h2 = new System.Windows.Forms.ColumnHeader();
      this.h3 = new System.Windows.Forms.ColumnHeader();
      this.sStoreGroup = new System.Windows.Forms.GroupBox();
      this.sStore = new System.Windows.Forms.ComboBox();
      this.tFile = new System.Windows.Forms.TabPage();
      this.fCertGroup = new System.Windows.Forms.GroupBox();
      this.fCertList = new System.Windows.Forms.ListView();
      this.h7 = new System.Windows.Forms.ColumnHeader();
      this.h8 = new System.Windows.Forms.ColumnHeader();
      this.h9 = new System.Windows.Forms.ColumnHeader();
      this.fAuthGroup = new System.Windows.Forms.GroupBox();
      this.fPassText = new System.Windows.Forms.Label();
      this.fFile = new System.Windows.Forms.TextBox();
      this.fPass = new System.Windows.Forms.TextBox();
      this.bBrowse = new System.Windows.Forms.Button();
      this.fFileName = new System.Windows.Forms.Label();
      this.bOpen = new System.Windows.Forms.Button();
      this.tKeyFilePEM = new System.Windows.Forms.TabPage();
      this.kPassGroup = new System.Windows.Forms.GroupBox();
      this.kPassText = new System.Windows.Forms.Label();
      this.kPass = new System.Windows.Forms.TextBox();
      this.kPrivateText = new System.Windows.Forms.Label();
      this.bKeyFind = new System.Windows.Forms.Button();
      this.kPrivate = new System.Windows.Forms.TextBox();
      this.bPEMBrowse = new System.Windows.Forms.Button();
      this.kCertDataGroup = new System.Windows.Forms.GroupBox();
      this.kCertData = new System.Windows.Forms.TextBox();
      this.tKeyFile = new System.Windows.Forms.TabPage();
      this.kDataGroup = new System.Windows.Forms.GroupBox();
      this.kCert = new System.Windows.Forms.TextBox();
      this.kCertGroup = new System.Windows.Forms.GroupBox();
      this.kOpen = new System.Windows.Forms.Button();
      this.kFile = new System.Windows.Forms.TextBox();
      this.kBrowse = new System.Windows.Forms.Button();
      this.tKeyFileSSH = new System.Windows.Forms.TabPage();
      this.bKeyCertDataGroup = new System.Windows.Forms.GroupBox();
      this.bKeyCertData = new System.Windows.Forms.TextBox();
      this.bKeyDataGroup = new System.Windows.Forms.GroupBox();
      this.bKeyOpen = new System.Windows.Forms.Button();
      this.bKeyData = new System.Windows.Forms.TextBox();
      this.bKeyBrowse = new System.Windows.Forms.Button();
      this.mTab.SuspendLayout();
      this.tUser.SuspendLayout();
      this.uUserGroup.SuspendLayout();
      this.uCertGroup.SuspendLayout();
      this.uStoreGroup.SuspendLayout();
      this.tSystem.SuspendLayout();
      this.sCertGroup.SuspendLayout();
      this.sStoreGroup.SuspendLayout();
      this.tFile.SuspendLayout();
      this.fCertGroup.SuspendLayout();
      this.fAuthGroup.SuspendLayout();
      this.tKeyFilePEM.SuspendLayout();
      this.kPassGroup.SuspendLayout();
      this.kCertDataGroup.SuspendLayout();
      this.tKeyFile.SuspendLayout();
      this.kDataGroup.SuspendLayout();
      this.kCertGroup.SuspendLayout();
      this.tKeyFileSSH.SuspendLayout();
      this.bKeyCertDataGroup.SuspendLayout();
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
      this.bClear.Click += new System.EventHandler(this.Clear);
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
      this.bNew.Click += new System.EventHandler(this.Generate);
      // 
      // mTab
      // 
      this.mTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.mTab.Controls.Add(this.tSystem);
      this.mTab.Controls.Add(this.tUser);
      this.mTab.Controls.Add(this.tFile);
      this.mTab.Controls.Add(this.tKeyFilePEM);
      this.mTab.Controls.Add(this.tKeyFile);
      this.mTab.Controls.Add(this.tKeyFileSSH);
      this.mTab.Location = new System.Drawing.Point(12, 12);
      this.mTab.Name = "mTab";
      this.mTab.SelectedIndex = 0;
      this.mTab.Size = new System.Drawing.Size(588, 316);
      this.mTab.TabIndex = 7;
      this.mTab.SelectedIndexChanged += new System.EventHandler(this.SelectType);
      // 
      // tSystem
      // 
      this.tSystem.Controls.Add(this.sCertGroup);
      this.tSystem.Controls.Add(this.sStoreGroup);
      this.tSystem.Location = new System.Drawing.Point(4, 22);
      this.tSystem.Name = "tSystem";
      this.tSystem.Size = new System.Drawing.Size(580, 290);
      this.tSystem.TabIndex = 0;
      this.tSystem.Text = "System Store";
      // 
      // sCertGroup
      // 
      this.sCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.sCertGroup.Controls.Add(this.sCertList);
      this.sCertGroup.Location = new System.Drawing.Point(3, 55);
      this.sCertGroup.Name = "sCertGroup";
      this.sCertGroup.Size = new System.Drawing.Size(574, 232);
      this.sCertGroup.TabIndex = 1;
      this.sCertGroup.TabStop = false;
      this.sCertGroup.Text = "Certificates";
      // 
      // sCertList
      // 
      this.sCertList.AllowColumnReorder = true;
      this.sCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.sCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.h1,
            this.h2,
            this.h3});
      this.sCertList.Location = new System.Drawing.Point(6, 19);
      this.sCertList.Name = "sCertList";
      this.sCertList.MultiSelect = false;
      this.sCertList.HideSelection = false;
      this.sCertList.FullRowSelect = true;
      this.sCertList.Size = new System.Drawing.Size(562, 207);
      this.sCertList.TabIndex = 0;
      this.sCertList.View = System.Windows.Forms.View.Details;
      this.sCertList.Click += new System.EventHandler(this.SelectCert);
      // 
      // h1
      // 
      this.h1.Text = "Issued To";
      this.h1.Width = 204;
      // 
      // h2
      // 
      this.h2.Text = "Issued By";
      this.h2.Width = 204;
      // 
      // h3
      // 
      this.h3.Text = "Expiration Date";
      this.h3.Width = 150;
      // 
      // sStoreGroup
      // 
      this.sStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.sStoreGroup.Controls.Add(this.sStore);
      this.sStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.sStoreGroup.Name = "sStoreGroup";
      this.sStoreGroup.Size = new System.Drawing.Size(574, 46);
      this.sStoreGroup.TabIndex = 0;
      this.sStoreGroup.TabStop = false;
      this.sStoreGroup.Text = "Store";
      // 
      // sStore
      // 
      this.sStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.sStore.Location = new System.Drawing.Point(6, 19);
      this.sStore.Name = "sStore";
      this.sStore.Size = new System.Drawing.Size(562, 21);
      this.sStore.TabIndex = 0;
      this.sStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.sStore.SelectedIndexChanged += new System.EventHandler(this.ChangeSystemStore);
      // 
      // tUser
      // 
      this.tUser.Controls.Add(this.uUserGroup);
      this.tUser.Controls.Add(this.uCertGroup);
      this.tUser.Controls.Add(this.uStoreGroup);
      this.tUser.Location = new System.Drawing.Point(4, 22);
      this.tUser.Name = "tUser";
      this.tUser.Size = new System.Drawing.Size(580, 290);
      this.tUser.TabIndex = 1;
      this.tUser.Text = "User Store";
      // 
      // uUserGroup
      // 
      this.uUserGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.uUserGroup.Controls.Add(this.uStoreUser);
      this.uUserGroup.Controls.Add(this.uFind);
      this.uUserGroup.Location = new System.Drawing.Point(329, 3);
      this.uUserGroup.Name = "uUserGroup";
      this.uUserGroup.Size = new System.Drawing.Size(248, 46);
      this.uUserGroup.TabIndex = 1;
      this.uUserGroup.TabStop = false;
      this.uUserGroup.Text = "User Account";
      // 
      // uStoreUser
      // 
      this.uStoreUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.uStoreUser.Location = new System.Drawing.Point(6, 22);
      this.uStoreUser.Name = "uStoreUser";
      this.uStoreUser.Size = new System.Drawing.Size(155, 18);
      this.uStoreUser.TabIndex = 0;
      this.uStoreUser.Text = "Current User";
      // 
      // uFind
      // 
      this.uFind.Location = new System.Drawing.Point(167, 17);
      this.uFind.Name = "uFind";
      this.uFind.Size = new System.Drawing.Size(75, 23);
      this.uFind.TabIndex = 1;
      this.uFind.Text = "Change...";
      this.uFind.Click += new System.EventHandler(uFind_Click);
      // 
      // uCertGroup
      // 
      this.uCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.uCertGroup.Controls.Add(this.uCertList);
      this.uCertGroup.Location = new System.Drawing.Point(3, 55);
      this.uCertGroup.Name = "uCertGroup";
      this.uCertGroup.Size = new System.Drawing.Size(574, 232);
      this.uCertGroup.TabIndex = 2;
      this.uCertGroup.TabStop = false;
      this.uCertGroup.Text = "Certificates";
      // 
      // uCertList
      // 
      this.uCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.uCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.h4,
            this.h5,
            this.h6});
      this.uCertList.Location = new System.Drawing.Point(6, 19);
      this.uCertList.Name = "uCertList";
      this.uCertList.MultiSelect = false;
      this.uCertList.HideSelection = false;
      this.uCertList.FullRowSelect = true;
      this.uCertList.Size = new System.Drawing.Size(562, 207);
      this.uCertList.TabIndex = 0;
      this.uCertList.View = System.Windows.Forms.View.Details;
      this.uCertList.Click += new System.EventHandler(this.SelectCert);
      // 
      // h4
      // 
      this.h4.Text = "Issued To";
      this.h4.Width = 204;
      // 
      // h5
      // 
      this.h5.Text = "Issued By";
      this.h5.Width = 204;
      // 
      // h6
      // 
      this.h6.Text = "Expiration Date";
      this.h6.Width = 150;
      // 
      // uStoreGroup
      // 
      this.uStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.uStoreGroup.Controls.Add(this.uStore);
      this.uStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.uStoreGroup.Name = "uStoreGroup";
      this.uStoreGroup.Size = new System.Drawing.Size(320, 46);
      this.uStoreGroup.TabIndex = 0;
      this.uStoreGroup.TabStop = false;
      this.uStoreGroup.Text = "Store";
      // 
      // uStore
      // 
      this.uStore.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.uStore.Location = new System.Drawing.Point(6, 19);
      this.uStore.Name = "uStore";
      this.uStore.Size = new System.Drawing.Size(308, 21);
      this.uStore.TabIndex = 0;
      this.uStore.SelectedIndexChanged += new System.EventHandler(this.ChangeUserStore);
      // 
      // tFile
      // 
      this.tFile.Controls.Add(this.fCertGroup);
      this.tFile.Controls.Add(this.fAuthGroup);
      this.tFile.Location = new System.Drawing.Point(4, 22);
      this.tFile.Name = "tFile";
      this.tFile.Size = new System.Drawing.Size(580, 290);
      this.tFile.TabIndex = 2;
      this.tFile.Text = "PFX Store";
      // 
      // fCertGroup
      // 
      this.fCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.fCertGroup.Controls.Add(this.fCertList);
      this.fCertGroup.Location = new System.Drawing.Point(3, 83);
      this.fCertGroup.Name = "fCertGroup";
      this.fCertGroup.Size = new System.Drawing.Size(574, 204);
      this.fCertGroup.TabIndex = 1;
      this.fCertGroup.TabStop = false;
      this.fCertGroup.Text = "Certificates";
      // 
      // fCertList
      // 
      this.fCertList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.fCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.h7,
            this.h8,
            this.h9});
      this.fCertList.Location = new System.Drawing.Point(6, 19);
      this.fCertList.Name = "fCertList";
      this.fCertList.MultiSelect = false;
      this.fCertList.HideSelection = false;
      this.fCertList.FullRowSelect = true;
      this.fCertList.Size = new System.Drawing.Size(562, 179);
      this.fCertList.TabIndex = 0;
      this.fCertList.View = System.Windows.Forms.View.Details;
      this.fCertList.Click += new System.EventHandler(this.SelectCert);
      // 
      // h7
      // 
      this.h7.Text = "Issued To";
      this.h7.Width = 204;
      // 
      // h8
      // 
      this.h8.Text = "Issued By";
      this.h8.Width = 204;
      // 
      // h9
      // 
      this.h9.Text = "Expiration Date";
      this.h9.Width = 150;
      // 
      // fAuthGroup
      // 
      this.fAuthGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.fAuthGroup.Controls.Add(this.fPassText);
      this.fAuthGroup.Controls.Add(this.fFile);
      this.fAuthGroup.Controls.Add(this.fPass);
      this.fAuthGroup.Controls.Add(this.bBrowse);
      this.fAuthGroup.Controls.Add(this.fFileName);
      this.fAuthGroup.Controls.Add(this.bOpen);
      this.fAuthGroup.Location = new System.Drawing.Point(3, 3);
      this.fAuthGroup.Name = "fAuthGroup";
      this.fAuthGroup.Size = new System.Drawing.Size(574, 74);
      this.fAuthGroup.TabIndex = 0;
      this.fAuthGroup.TabStop = false;
      this.fAuthGroup.Text = "PFX File";
      // 
      // fPassText
      // 
      this.fPassText.Location = new System.Drawing.Point(6, 50);
      this.fPassText.Name = "fPassText";
      this.fPassText.Size = new System.Drawing.Size(120, 13);
      this.fPassText.TabIndex = 3;
      this.fPassText.Text = "Password (Optional):";
      // 
      // fFile
      // 
      this.fFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.fFile.Location = new System.Drawing.Point(132, 18);
      this.fFile.Name = "fFile";
      this.fFile.Size = new System.Drawing.Size(355, 20);
      this.fFile.TabIndex = 1;
      // 
      // fPass
      // 
      this.fPass.Location = new System.Drawing.Point(132, 47);
      this.fPass.Name = "fPass";
      this.fPass.PasswordChar = '*';
      this.fPass.Size = new System.Drawing.Size(200, 20);
      this.fPass.TabIndex = 4;
      // 
      // bBrowse
      // 
      this.bBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.bBrowse.Location = new System.Drawing.Point(493, 16);
      this.bBrowse.Name = "bBrowse";
      this.bBrowse.Size = new System.Drawing.Size(75, 23);
      this.bBrowse.TabIndex = 2;
      this.bBrowse.Text = "Browse...";
      this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
      // 
      // fFileName
      // 
      this.fFileName.Location = new System.Drawing.Point(6, 21);
      this.fFileName.Name = "fFileName";
      this.fFileName.Size = new System.Drawing.Size(120, 13);
      this.fFileName.TabIndex = 0;
      this.fFileName.Text = "PFX File Location:";
      // 
      // bOpen
      // 
      this.bOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.bOpen.Location = new System.Drawing.Point(493, 45);
      this.bOpen.Name = "bOpen";
      this.bOpen.Size = new System.Drawing.Size(75, 23);
      this.bOpen.TabIndex = 5;
      this.bOpen.Text = "Open";
      this.bOpen.Click += new System.EventHandler(this.Reopen);
      // 
      // tKeyFilePEM
      // 
      this.tKeyFilePEM.Controls.Add(this.kPassGroup);
      this.tKeyFilePEM.Controls.Add(this.kCertDataGroup);
      this.tKeyFilePEM.Location = new System.Drawing.Point(4, 22);
      this.tKeyFilePEM.Name = "tKeyFilePEM";
      this.tKeyFilePEM.Size = new System.Drawing.Size(580, 290);
      this.tKeyFilePEM.TabIndex = 3;
      this.tKeyFilePEM.Text = "PEM";
      // 
      // kPassGroup
      // 
      this.kPassGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kPassGroup.Controls.Add(this.kPassText);
      this.kPassGroup.Controls.Add(this.kPass);
      this.kPassGroup.Controls.Add(this.kPrivateText);
      this.kPassGroup.Controls.Add(this.bKeyFind);
      this.kPassGroup.Controls.Add(this.kPrivate);
      this.kPassGroup.Controls.Add(this.bPEMBrowse);
      this.kPassGroup.Location = new System.Drawing.Point(3, 3);
      this.kPassGroup.Name = "kPassGroup";
      this.kPassGroup.Size = new System.Drawing.Size(574, 74);
      this.kPassGroup.TabIndex = 0;
      this.kPassGroup.TabStop = false;
      this.kPassGroup.Text = "PEM File";
      // 
      // kPassText
      // 
      this.kPassText.Location = new System.Drawing.Point(6, 50);
      this.kPassText.Name = "kPassText";
      this.kPassText.Size = new System.Drawing.Size(120, 13);
      this.kPassText.TabIndex = 3;
      this.kPassText.Text = "Password (Optional):";
      // 
      // kPass
      // 
      this.kPass.Location = new System.Drawing.Point(132, 47);
      this.kPass.Name = "kPass";
      this.kPass.PasswordChar = '*';
      this.kPass.Size = new System.Drawing.Size(200, 20);
      this.kPass.TabIndex = 4;
      // 
      // kPrivateText
      // 
      this.kPrivateText.Location = new System.Drawing.Point(6, 21);
      this.kPrivateText.Name = "kPrivateText";
      this.kPrivateText.Size = new System.Drawing.Size(120, 13);
      this.kPrivateText.TabIndex = 0;
      this.kPrivateText.Text = "PEM File Location:";
      // 
      // bKeyFind
      // 
      this.bKeyFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyFind.Location = new System.Drawing.Point(493, 45);
      this.bKeyFind.Name = "bPEMOpen";
      this.bKeyFind.Size = new System.Drawing.Size(75, 23);
      this.bKeyFind.TabIndex = 5;
      this.bKeyFind.Text = "Open";
      this.bKeyFind.Click += new System.EventHandler(this.Reopen);
      // 
      // kPrivate
      // 
      this.kPrivate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kPrivate.Location = new System.Drawing.Point(132, 18);
      this.kPrivate.Name = "kPrivate";
      this.kPrivate.Size = new System.Drawing.Size(355, 20);
      this.kPrivate.TabIndex = 1;
      // 
      // bPEMBrowse
      // 
      this.bPEMBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
      this.bPEMBrowse.Name = "bPEMBrowse";
      this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
      this.bPEMBrowse.TabIndex = 2;
      this.bPEMBrowse.Text = "Browse...";
      this.bPEMBrowse.Click += new System.EventHandler(this.bBrowse_Click);
      // 
      // kCertDataGroup
      // 
      this.kCertDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kCertDataGroup.Controls.Add(this.kCertData);
      this.kCertDataGroup.Location = new System.Drawing.Point(3, 83);
      this.kCertDataGroup.Name = "kCertDataGroup";
      this.kCertDataGroup.Size = new System.Drawing.Size(574, 204);
      this.kCertDataGroup.TabIndex = 1;
      this.kCertDataGroup.TabStop = false;
      this.kCertDataGroup.Text = "PEM-Encoded Key";
      // 
      // kCertData
      // 
      this.kCertData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kCertData.Font = new System.Drawing.Font("Courier New", 8.25F);
      this.kCertData.Location = new System.Drawing.Point(6, 19);
      this.kCertData.Multiline = true;
      this.kCertData.Name = "kCertData";
      this.kCertData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.kCertData.Size = new System.Drawing.Size(562, 179);
      this.kCertData.TabIndex = 0;
      // 
      // tKeyFile
      // 
      this.tKeyFile.Controls.Add(this.kDataGroup);
      this.tKeyFile.Controls.Add(this.kCertGroup);
      this.tKeyFile.Location = new System.Drawing.Point(4, 22);
      this.tKeyFile.Name = "tKeyFile";
      this.tKeyFile.Size = new System.Drawing.Size(580, 290);
      this.tKeyFile.TabIndex = 4;
      this.tKeyFile.Text = "Public Key / Certificate";
      // 
      // kDataGroup
      // 
      this.kDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kDataGroup.Controls.Add(this.kCert);
      this.kDataGroup.Location = new System.Drawing.Point(3, 55);
      this.kDataGroup.Name = "kDataGroup";
      this.kDataGroup.Size = new System.Drawing.Size(574, 232);
      this.kDataGroup.TabIndex = 1;
      this.kDataGroup.TabStop = false;
      this.kDataGroup.Text = "Public Key Data";
      // 
      // kCert
      // 
      this.kCert.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kCert.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.kCert.Location = new System.Drawing.Point(6, 19);
      this.kCert.Multiline = true;
      this.kCert.Name = "kCert";
      this.kCert.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.kCert.Size = new System.Drawing.Size(562, 207);
      this.kCert.TabIndex = 0;
      this.kCert.ModifiedChanged += new System.EventHandler(this.CertTextChanged);
      // 
      // kCertGroup
      // 
      this.kCertGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kCertGroup.Controls.Add(this.kOpen);
      this.kCertGroup.Controls.Add(this.kFile);
      this.kCertGroup.Controls.Add(this.kBrowse);
      this.kCertGroup.Location = new System.Drawing.Point(3, 3);
      this.kCertGroup.Name = "kCertGroup";
      this.kCertGroup.Size = new System.Drawing.Size(574, 46);
      this.kCertGroup.TabIndex = 0;
      this.kCertGroup.TabStop = false;
      this.kCertGroup.Text = "Public Key";
      // 
      // kOpen
      // 
      this.kOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.kOpen.Location = new System.Drawing.Point(493, 17);
      this.kOpen.Name = "kOpen";
      this.kOpen.Size = new System.Drawing.Size(75, 23);
      this.kOpen.TabIndex = 2;
      this.kOpen.Text = "Open";
      this.kOpen.Click += new System.EventHandler(this.Reopen);
      // 
      // kFile
      // 
      this.kFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.kFile.Location = new System.Drawing.Point(6, 19);
      this.kFile.Name = "kFile";
      this.kFile.Size = new System.Drawing.Size(400, 20);
      this.kFile.TabIndex = 0;
      // 
      // kBrowse
      // 
      this.kBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.kBrowse.Location = new System.Drawing.Point(412, 17);
      this.kBrowse.Name = "kBrowse";
      this.kBrowse.Size = new System.Drawing.Size(75, 23);
      this.kBrowse.TabIndex = 1;
      this.kBrowse.Text = "Browse...";
      this.kBrowse.Click += new System.EventHandler(this.bBrowse_Click);
      // 
      // tKeyFileSSH
      // 
      this.tKeyFileSSH.Controls.Add(this.bKeyDataGroup);
      this.tKeyFileSSH.Controls.Add(this.bKeyCertDataGroup);
      this.tKeyFileSSH.Location = new System.Drawing.Point(4, 22);
      this.tKeyFileSSH.Name = "tKeyFileSSH";
      this.tKeyFileSSH.Size = new System.Drawing.Size(580, 290);
      this.tKeyFileSSH.TabIndex = 5;
      this.tKeyFileSSH.Text = "SSH Public Key";
      // 
      // bKeyCertDataGroup
      // 
      this.bKeyCertDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyCertDataGroup.Controls.Add(this.bKeyCertData);
      this.bKeyCertDataGroup.Location = new System.Drawing.Point(3, 55);
      this.bKeyCertDataGroup.Name = "bKeyCertDataGroup";
      this.bKeyCertDataGroup.Size = new System.Drawing.Size(574, 232);
      this.bKeyCertDataGroup.TabIndex = 1;
      this.bKeyCertDataGroup.TabStop = false;
      this.bKeyCertDataGroup.Text = "SSH Public Key Data";
      // 
      // bKeyCertData
      // 
      this.bKeyCertData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyCertData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.bKeyCertData.Location = new System.Drawing.Point(6, 19);
      this.bKeyCertData.Multiline = true;
      this.bKeyCertData.Name = "bKeyCertData";
      this.bKeyCertData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.bKeyCertData.Size = new System.Drawing.Size(562, 207);
      this.bKeyCertData.TabIndex = 0;
      this.bKeyCertData.ModifiedChanged += new System.EventHandler(this.bKeyCertText_TextChanged);
      // 
      // bKeyDataGroup
      // 
      this.bKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyDataGroup.Controls.Add(this.bKeyOpen);
      this.bKeyDataGroup.Controls.Add(this.bKeyData);
      this.bKeyDataGroup.Controls.Add(this.bKeyBrowse);
      this.bKeyDataGroup.Location = new System.Drawing.Point(3, 3);
      this.bKeyDataGroup.Name = "bKeyDataGroup";
      this.bKeyDataGroup.Size = new System.Drawing.Size(574, 46);
      this.bKeyDataGroup.TabIndex = 0;
      this.bKeyDataGroup.TabStop = false;
      this.bKeyDataGroup.Text = "SSH Public Key";
      // 
      // bKeyOpen
      // 
      this.bKeyOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyOpen.Location = new System.Drawing.Point(493, 17);
      this.bKeyOpen.Name = "bKeyOpen";
      this.bKeyOpen.Size = new System.Drawing.Size(75, 23);
      this.bKeyOpen.TabIndex = 2;
      this.bKeyOpen.Text = "Open";
      this.bKeyOpen.Click += new System.EventHandler(this.Reopen);
      // 
      // bKeyData
      // 
      this.bKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyData.Location = new System.Drawing.Point(6, 19);
      this.bKeyData.Name = "bKeyData";
      this.bKeyData.Size = new System.Drawing.Size(400, 20);
      this.bKeyData.TabIndex = 0;
      // 
      // bKeyBrowse
      // 
      this.bKeyBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.bKeyBrowse.Location = new System.Drawing.Point(412, 17);
      this.bKeyBrowse.Name = "bKeyBrowse";
      this.bKeyBrowse.Size = new System.Drawing.Size(75, 23);
      this.bKeyBrowse.TabIndex = 1;
      this.bKeyBrowse.Text = "Browse...";
      this.bKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
      // 
      // CertificateSelectorForm
      // 
      this.AcceptButton = this.bOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.bCancel;
      this.ClientSize = new System.Drawing.Size(612, 369);
      this.Controls.Add(this.mTab);
      this.Controls.Add(this.bOK);
      this.Controls.Add(this.bNew);
      this.Controls.Add(this.bClear);
      this.Controls.Add(this.bCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "CertificateSelectorForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Select a Public Key or Certificate";
      this.mTab.ResumeLayout(false);
      this.tUser.ResumeLayout(false);
      this.uUserGroup.ResumeLayout(false);
      this.uCertGroup.ResumeLayout(false);
      this.uStoreGroup.ResumeLayout(false);
      this.tSystem.ResumeLayout(false);
      this.sCertGroup.ResumeLayout(false);
      this.sStoreGroup.ResumeLayout(false);
      this.tFile.ResumeLayout(false);
      this.fCertGroup.ResumeLayout(false);
      this.fAuthGroup.ResumeLayout(false);
      this.fAuthGroup.PerformLayout();
      this.tKeyFilePEM.ResumeLayout(false);
      this.kPassGroup.ResumeLayout(false);
      this.kPassGroup.PerformLayout();
      this.kCertDataGroup.ResumeLayout(false);
      this.kCertDataGroup.PerformLayout();
      this.tKeyFile.ResumeLayout(false);
      this.kDataGroup.ResumeLayout(false);
      this.kDataGroup.PerformLayout();
      this.kCertGroup.ResumeLayout(false);
      this.kCertGroup.PerformLayout();
      this.tKeyFileSSH.ResumeLayout(false);
      this.bKeyCertDataGroup.ResumeLayout(false);
      this.bKeyCertDataGroup.PerformLayout();
      this.bKeyDataGroup.ResumeLayout(false);
      this.bKeyDataGroup.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Drops the selection in the three certificate lists and the cert field. The OK button's state
    /// is left as it was.
    /// </summary>
    private void Clear(object sender, System.EventArgs e) {
      sCertList.SelectedItems.Clear();
      uCertList.SelectedItems.Clear();
      fCertList.SelectedItems.Clear();

      cert = null;
      bClear.Enabled = false;
    }
    /// <summary>
    /// Runs on every tab change. It disables OK and shows the Create button only on the System
    /// Store tab. Only the two store tabs are reloaded; the file and key tabs keep their text.
    /// </summary>
    private void SelectType(object sender, System.EventArgs e) {
      this.bOK.Enabled = false;
      this.bNew.Visible = false;
      if (mTab.SelectedTab == tSystem) {
        this.bNew.Visible = true;
        ReloadStore(StoreMachine, sStore);
      }
      else if (mTab.SelectedTab == tUser) {
        ReloadStore();
      }
    }

    void ICertificateSink.KeysInStore(byte[] id, string name, string issuer, string serial, int encoding, int protectionType) {
    }
    /// <summary>
    /// Each item records the creator's current store type, store and password, so a selection
    /// remembers where it was found. In certonly mode, entries without a key are skipped.
    /// </summary>
    void ICertificateSink.CertInStore(byte[] id, string name, string issuer, string serial, bool hasKey) {
      if (!certonly || hasKey) {
        this.certs.Add(new
            CertificateItem(store.CertificateStoreType, store.CertificateStore, store.CertificateStorePassword, name));
      }
    }
    void ICertificateSink.CertListedInLdap(string name, int type, string file, int line) {
    }
    void ICertificateSink.CertListedInDirectory(int index, string dir) {
    }
    void ICertificateSink.ListedStore(string str) {
      this.stores.Add(str);
    }

    protected CertificateItem GetSelectedEntry() {
      return this.cert;
    }

    /// <summary>
    /// Works in two passes. The first picks the tab for the entry's type, or System Store for null;
    /// an unknown type leaves the tab unchanged. After SelectType reloads the store lists, the
    /// second pass refills that tab's fields and reselects the entry. Any exception is reported in
    /// a message box instead of being thrown.
    /// </summary>
    protected void SetSelectedEntry(CertificateItem value) {
      try {
        if (value != null) {
          switch (value.Type) {
            case StoreUser:
              mTab.SelectedTab = tUser;
              break;
            case StoreMachine:
              mTab.SelectedTab = tSystem;
              break;
            case StorePfxFile:
              mTab.SelectedTab = tFile;
              break;
            case StorePemKey:
              mTab.SelectedTab = tKeyFilePEM;
              break;
            case StorePublicKeyFile:
            case StorePublicKeyBlob:
              mTab.SelectedTab = tKeyFile;
              break;
            case StoreSshPublicKeyBlob:
              mTab.SelectedTab = tKeyFileSSH;
              break;
          }
        }
        else {
          mTab.SelectedTab = tSystem;
        }

        SelectType(null, null);

        if (value != null) {
          switch (value.Type) {
            case StoreUser:
              // Setting SelectedItem raises ChangeUserStore, which browses that store and
              // auto-selects its first row. UpdateBrowseStore then moves the selection to the
              // saved subject.
              this.uStore.SelectedItem = ArrayHelper.ToText(value.StoreB64Cert);
              UpdateBrowseStore(this.uCertList, value);
              break;
            case StoreMachine:
              this.sStore.SelectedItem = ArrayHelper.ToText(value.StoreB64Cert);
              UpdateBrowseStore(this.sCertList, value);
              break;
            case StorePfxFile:
              fFile.Text = ArrayHelper.ToText(value.StoreB64Cert);
              fPass.Text = value.StorePassword;
              // The PFX store must be opened with its path and password before browsing can list
              // its contents.
              UpdateOpenStore(StorePfxFile, fFile.Text, fPass.Text);
              UpdateBrowseStore(this.fCertList);
              UpdateBrowseStore(this.fCertList, value);
              break;
            case StorePemKey:
              UpdatekOpenFile(value);
              break;
            case StorePublicKeyFile:
            case StorePublicKeyBlob:
              UpdatekKeyFind(value);
              break;
            case StoreSshPublicKeyBlob:
              UpdatebKeyFind(value);
              break;
          }
        }
      }
      catch (Exception e) {
        MessageBox.Show(this, e.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Shows the account whose store is listed, as "DOMAIN\name" when a domain is set or the bare
    /// user name otherwise. It then reloads the user store list.
    /// </summary>
    private void ReloadStore() {
      string domainName = System.Environment.UserDomainName;
      string userName = System.Environment.UserName;
      if (domainName.Length > 0) {
        uStoreUser.Text = domainName + "\\" + userName;
      }
      else {
        uStoreUser.Text = userName;
      }

      ReloadStore(StoreUser, uStore);
    }
    /// <summary>
    /// Clears the combo, has the creator report store names through ListedStore, and copies them
    /// in. Selecting index 0 raises the combo's change handler, which browses that store. With no
    /// stores, nothing is selected and the certificate list is not refreshed.
    /// </summary>
    private void ReloadStore(int type, System.Windows.Forms.ComboBox box) {
      stores.Clear();
      box.Items.Clear();
      
      store.CertificateStoreType = type;
      switch (type) {
        case StoreUser:
          store.ListStoreCertificates();
          break;
        case StoreMachine:
          store.ListStoreURLs();
          break;
      }
      
      foreach (string s in stores) {
        box.Items.Add(s);
      }
      if (box.Items.Count > 0) {
        box.SelectedIndex = 0;
      }

      stores.Clear();
    }
    private void UpdateOpenStore(int type, string store, string password) {
      this.store.CertificateStoreType = type;
      this.store.CertificateStorePassword = password;
      // The parameter shadows the field, which is why the creator is reached through this.store.
      this.store.CertificateStore = ArrayHelper.ToBytes(store);
    }
    /// <summary>
    /// Store names come from the combo as strings. User and machine stores are opened without a
    /// password.
    /// </summary>
    private void ChangeUserStore(object sender, System.EventArgs e) {
      UpdateOpenStore(StoreUser, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      UpdateBrowseStore(this.uCertList);
    }
    private void ChangeSystemStore(object sender, System.EventArgs e) {
      UpdateOpenStore(StoreMachine, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      UpdateBrowseStore(this.sCertList);
    }

    /// <summary>
    /// Rebuilds a list from the creator's current store. Each row holds subject, issuer and
    /// formatted expiry, and its Tag keeps the CertificateItem. Afterwards the first row's subject
    /// is auto-selected, so a non-empty store always leaves a selection and OK enabled.
    /// </summary>
    private void UpdateBrowseStore(System.Windows.Forms.ListView box) {
      box.Items.Clear();    
      box.Focus();

      this.certs.Clear();
      
      this.store.BrowseStore();

      foreach (CertificateItem b in this.certs) {
        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
        item.Text = b.SubjectName;
        item.SubItems.Add(b.IssuerName);
        item.SubItems.Add(FormatDate(b.ExpirationDate));
        item.Tag = b;
        box.Items.Add(item);
      }

      this.certs.Clear();
      
      if (box.Items.Count > 0) {
        UpdateBrowseStore(box, (CertificateItem)box.Items[0].Tag);
      }
    }
    /// <summary>
    /// Runs on a click in any of the three lists. A click that leaves nothing selected keeps the
    /// previous cert. Unlike auto-selection, this also hands the item to the creator.
    /// </summary>
    private void SelectCert(object sender, System.EventArgs e) {
      System.Windows.Forms.ListView coll = sender as System.Windows.Forms.ListView;
      if (coll != null && coll.SelectedItems.Count > 0) {
        this.cert = (CertificateItem)coll.SelectedItems[0].Tag;
        this.store.Certificate = this.cert;
        this.bClear.Enabled = this.bOK.Enabled = true;
      }
    }

    /// <summary>
    /// Selects rows whose subject name matches the given item. If several rows share that subject,
    /// cert ends as the last match. With no match, cert and the buttons stay as they were.
    /// </summary>
    private void UpdateBrowseStore(System.Windows.Forms.ListView box, CertificateItem cert) {
      box.SelectedItems.Clear();    
      box.Focus();

      foreach (System.Windows.Forms.ListViewItem subject in box.Items) {
        CertificateItem castcert = (CertificateItem)subject.Tag;
        if (ArrayHelper.TextEquals(cert.SubjectName, castcert.SubjectName)) {
          subject.Selected = true;
          subject.Focused = true;
          this.cert = castcert;
          this.bClear.Enabled = this.bOK.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Picks the target text box and filter by sender. The final branches handle the PEM tab's
    /// Browse button: certonly mode offers only private key files, otherwise public key files are
    /// listed first.
    /// </summary>
    private void bBrowse_Click(object sender, System.EventArgs e) {
      if (sender == bBrowse) {
        UpdateOpenFile(fFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
      }
      else if (sender == kBrowse) {
        UpdateOpenFile(kFile, "Certificate Files (*.cer;*.der)|*.cer;*.der");
      }
      else if (sender == bKeyBrowse) {
        UpdateOpenFile(bKeyData, "SSH Public Key Files (*)|*");
      }
      else if (certonly) {
        UpdateOpenFile(kPrivate, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
      }
      else {
        UpdateOpenFile(kPrivate, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
      }
    }
    /// <summary>
    /// Always appends an all-files entry. For example, the PFX filter becomes two choices,
    /// "*.pfx;*.p12" and "*.*". Cancelling the dialog leaves the text box unchanged.
    /// </summary>
    private void UpdateOpenFile(System.Windows.Forms.TextBox box, string filter) {
      this.odCert.Filter = filter + "|All Files (*.*)|*.*";
      if (this.odCert.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
        box.Text = this.odCert.FileName;
      }
    }

    /// <summary>
    /// Shows the item's CertData in the PEM box and adds its encoded text after a CRLF only when
    /// that text is non-empty. The entry is selected without going through a list.
    /// </summary>
    private void UpdatekOpenFile(CertificateItem value) {
      kPrivate.Text = ArrayHelper.ToText(value.StoreB64Cert);
      kPass.Text = value.StorePassword;
      kCertData.Text = value.CertData;

      string certData = ArrayHelper.ToText(value.Encoded);
      if (certData.Length > 0) {
        kCertData.Text += "\r\n" + certData;
      }

      this.cert = value;
      this.bClear.Enabled = this.bOK.Enabled = true;
    }

    /// <summary>
    /// ModifiedChanged fires only when the Modified flag flips, so the handler acts only when it
    /// turned true from user editing. Emptying the box clears the selection. On a parse error the
    /// flag is reset so the next edit fires again.
    /// </summary>
    private void CertTextChanged(object sender, System.EventArgs e) {
      if (kCert.Modified) {    
        try {
          string keyData = kCert.Text;
          if (keyData.Length == 0) {
            UpdatekKeyFind(null);
          }
          else {
            UpdatekKeyFind(new CertificateItem(ArrayHelper.ToBytes(keyData)));
          }
        }
        catch (Exception exc) {
          MessageBox.Show(this, exc.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          kCert.Modified = false;
        }
      }
    }
    /// <summary>
    /// For file-backed entries it shows the path and the encoded key. Any other type clears the
    /// path and shows the item's own store data. Resetting Modified afterwards keeps the text
    /// written here from counting as a user edit and re-arms the change event.
    /// </summary>
    private void UpdatekKeyFind(CertificateItem value) {
      if (value != null) {
        if (value.Type == StorePublicKeyFile) {
          kFile.Text = ArrayHelper.ToText(value.StoreB64Cert);
          kCert.Text = ArrayHelper.ToText(value.Encoded);
        }
        else {
          kFile.Text = "";
          kCert.Text = ArrayHelper.ToText(value.StoreB64Cert);
        }
        this.bClear.Enabled = this.bOK.Enabled = true;
      }
      else {
        this.bClear.Enabled = this.bOK.Enabled = false;
      }
      kCert.Modified = false;
      this.cert = value;
    }

    /// <summary>
    /// Same pattern as CertTextChanged, but the pasted text is wrapped as an SSH public key blob
    /// item with an empty password.
    /// </summary>
    private void bKeyCertText_TextChanged(object sender, System.EventArgs e) {
      if (bKeyCertData.Modified) {    
        try {
          string keyData = bKeyCertData.Text;
          if (keyData.Length == 0) {
            UpdatebKeyFind(null);
          }
          else {
            UpdatebKeyFind(new CertificateItem(StoreSshPublicKeyBlob, ArrayHelper.ToBytes(keyData), "", "*"));
          }
        }
        catch (Exception exc) {
          MessageBox.Show(this, exc.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          bKeyCertData.Modified = false;
        }
      }
    }
    /// <summary>
    /// Replaces the box text with the item's encoded form and resets Modified for the same reason
    /// as UpdatekKeyFind. A null item clears cert and disables OK and Clear.
    /// </summary>
    private void UpdatebKeyFind(CertificateItem value) {
      if (value != null) {
        bKeyCertData.Text = ArrayHelper.ToText(value.Encoded);
        this.bClear.Enabled = this.bOK.Enabled = true;
      }
      else {
        this.bClear.Enabled = this.bOK.Enabled = false;
      }
      bKeyCertData.Modified = false;
      this.cert = value;
    }

    /// <summary>
    /// Maps each of the four Open buttons to its loader. Errors thrown while building an item from
    /// a path or password are shown instead of escaping the click handler.
    /// </summary>
    private void Reopen(object sender, System.EventArgs e) {
      try {
        if (sender == bOpen) {
          UpdateOpenStore(StorePfxFile, fFile.Text, fPass.Text);
          UpdateBrowseStore(this.fCertList);
        }
        else if (sender == bKeyFind) {
          UpdatekOpenFile(new CertificateItem(StorePemKey, kPrivate.Text, kPass.Text, "*"));
        }
        else if (sender == kOpen) {
          UpdatekKeyFind(new CertificateItem(kFile.Text));
        }
        else if (sender == bKeyOpen) {
          UpdatebKeyFind(new CertificateItem(StoreSshPublicKeyBlob, bKeyData.Text, "", "*"));
        }
      }
      catch (Exception exc) {
        MessageBox.Show(this, exc.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }
    /// <summary>
    /// After the picker returns OK, switches the account through utable and relists the user stores
    /// for it. A failed switch is reported without reloading.
    /// </summary>
    private void uFind_Click(object sender, System.EventArgs e) {
      try {
        UserPickerDialog view = new UserPickerDialog();
        if (view.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
          utable.SwitchUser(view.UserName, view.Password);
          ReloadStore();
        }
      }
      catch (Exception exc) {
        MessageBox.Show(this, exc.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Reachable only from the System Store tab, since SelectType shows the button nowhere else.
    /// Windows versions with a major version of 5 or lower are refused with a message.
    /// </summary>
    private void Generate(object sender, System.EventArgs e) {
      if (Environment.OSVersion.Version.Major <= 5) {
        MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
      }
      else {
        try {
        CertificateCreator generator = new CertificateCreator(null, new object());
        
        // The platform security setting is turned off for creation and back on afterwards. An
        // exception in between goes straight to the catch, so the setting is not restored.
        generator.Config("UsePlatformSecurityAPI=false");
        generator.Certificate = new CertificateItem();
        generator.Certificate.AddEnhancedKeyUsage("1.3.6.1.5.5.7.3.1");

        generator.CertificateStoreType = StoreMachine;
        // The target store name comes from the System Store box, matching the machine store type.
        generator.CertificateStore = ArrayHelper.ToStoreBytes((string)this.sStore.SelectedItem);
        // 1825 days is about five years. The serial passed to CreateCertificate is a random value
        // from 0 up to int.MaxValue - 1.
        generator.ExpirationDays = 1825;
        generator.SignatureAlgorithm = "sha256";
        generator.CreateCertificate("CN=MelmeTroServer", new Random().Next(int.MaxValue));

        generator.Config("UsePlatformSecurityAPI=true");

        // Relists the system store so the new certificate appears, then selects it by matching its
        // subject name.
        UpdateBrowseStore(this.sCertList);
        if (this.sCertList.Items.Count > 0) {
          UpdateBrowseStore(this.sCertList, generator.Certificate);
        }
        } catch (Exception ex) {
          MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
    }

    /// <summary>
    /// Invariant culture makes the "MMM" month abbreviations in expiry strings parse the same way
    /// whatever the user's locale is.
    /// </summary>
    private static IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;
  }
}
