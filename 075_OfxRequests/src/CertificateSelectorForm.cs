/*
 * A dialog form lets the user pick a certificate or key from a system store, a user store, a PFX
 * file, a PEM file, a public key or certificate file, or SSH public key data, and it keeps the
 * choice in selectedCert. The form implements ICertificateListener and passes itself to a
 * CertificateProvider. Its iD and V callbacks fill storeListing and certStorage, and both lists
 * are cleared around each fill. Changing tabs loads store names, and selecting a store loads its
 * certificates into a list view whose item tags hold the CertificateInfo objects. A click or an
 * automatic selection then copies one of them into selectedCert and enables OK and Clear.
 * ShowCertificate reopens an earlier choice by switching to the tab for its type number and
 * reloading its source.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace OfxRequests
{
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateListener
	{
		#region " Windows Form Designer generated code "

		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bNew;
		private System.Windows.Forms.TabControl tcTabs;
		private System.Windows.Forms.TabPage tpSystem;
		private System.Windows.Forms.TabPage tpUser;
		private System.Windows.Forms.TabPage tpPFX;
		private System.Windows.Forms.TabPage tpPEM;
		private System.Windows.Forms.TabPage tpKey;
		private System.Windows.Forms.TabPage tpSSH;
		private System.Windows.Forms.GroupBox gbStore;
		private System.Windows.Forms.GroupBox gbSystemCerts;
		private System.Windows.Forms.ComboBox cbSystemStore;
		private System.Windows.Forms.ListView lvSystemCerts;
		private System.Windows.Forms.ColumnHeader cIssuedTo;
		private System.Windows.Forms.ColumnHeader cIssuedBy;
		private System.Windows.Forms.ColumnHeader cExpDate;
		private System.Windows.Forms.GroupBox gbCerts;
		private System.Windows.Forms.ListView lvUserCerts;
		private System.Windows.Forms.ColumnHeader cUserIssuedTo;
		private System.Windows.Forms.ColumnHeader cUserIssuedBy;
		private System.Windows.Forms.ColumnHeader cUserExpDate;
		private System.Windows.Forms.GroupBox gbStore2;
		private System.Windows.Forms.ComboBox cbUserStore;
		private System.Windows.Forms.GroupBox gbUserAccount;
		private System.Windows.Forms.GroupBox gbCerts2;
		private System.Windows.Forms.ListView lvPFXCerts;
		private System.Windows.Forms.ColumnHeader cPFXIssuedTo;
		private System.Windows.Forms.ColumnHeader cPFXIssuedBy;
		private System.Windows.Forms.ColumnHeader cPFXExpDate;
		private System.Windows.Forms.GroupBox gbPFXFile;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.GroupBox gbPEMCert;
		private System.Windows.Forms.TextBox tPEMKey;
		private System.Windows.Forms.TextBox tFile;
		private System.Windows.Forms.Button bPFXOpen;
		private System.Windows.Forms.GroupBox gbPublicKey2;
		private System.Windows.Forms.TextBox tPublicKeyPEM;
		private System.Windows.Forms.GroupBox gbPublicKey;
		private System.Windows.Forms.Button bPublicKeyOpen;
		private System.Windows.Forms.Button bPublicKeyBrowse;
		private System.Windows.Forms.TextBox tPublicKeyFile;
		private OpenFileDialog dlgOpen;
		private Label lblCurrentUser;
		private Button bChangeUser;
		private Label lPassword;
		private TextBox tPassword;
		private Label lFile;
		private GroupBox gbPEMFile;
		private Label lbPassword;
		private TextBox tPEMPassword;
		private Label lbFile;
		private Button bPEMOpen;
		private TextBox tPEMFile;
		private Button bPEMBrowse;
		private GroupBox gbSSHPublicKey;
		private TextBox tSSHPublicKeyPEM;
		private GroupBox gbSSHPublicKey2;
		private Button bSSHPublicKeyOpen;
		private Button bSSHPublicKeyBrowse;
		private TextBox tSSHPublicKeyFile;

		/// <summary>
		/// Invariant culture makes the MMM month abbreviations parse the same whatever the user's
		/// locale; only the output uses the current culture's short date format.
		/// </summary>
		private static System.IFormatProvider ifp = System.Globalization.CultureInfo.InvariantCulture; 

		/// <summary>
		/// Expects exactly a two-digit day, a month abbreviation and a four-digit year joined by
		/// dashes, then a 24-hour time with colons. Any other shape makes ParseExact throw
		/// FormatException, which escapes through PopulateCertList to its caller.
		/// </summary>
		private static string FormatTimestamp(string s)
		{
			string result = System.DateTime.ParseExact(s, "dd-MMM-yyyy HH:mm:ss", ifp).ToShortDateString();

			return result;
		}

		/// <summary>
		/// Mode 1 is the public key or certificate mode, the only value that leaves needPrivate
		/// false.
		/// </summary>
		public CertificateSelectorForm() : this(1)
		{
		}

		private CertificateInfo selectedCert = null;
		private CertificateProvider internalSsl = null;
		private UserAccount userData = null;
		/// <summary>
		/// Filled only by the V callback while PopulateCertList runs By, then emptied again once
		/// its entries are copied into list view tags.
		/// </summary>
		private ArrayList certStorage = new ArrayList();
		/// <summary>
		/// Filled only by the iD callback and emptied before and after each PopulateStoreList, so
		/// names never carry over between stores.
		/// </summary>
		private ArrayList storeListing = new ArrayList();
		/// <summary>
		/// Set once by the constructor; it limits the tabs, filters V callbacks and picks the PEM
		/// browse filter.
		/// </summary>
		private bool needPrivate = false;


		/// <summary>
		/// Any p other than 1 turns on private mode and drops the key and SSH tabs; p == 3 also
		/// drops PEM, PFX and User, leaving only System Store. For example, p == 2 keeps System,
		/// User, PFX and PEM.
		/// </summary>
		public CertificateSelectorForm(int p) : base()
		{
			this.needPrivate = (p != 1);
			InitializeComponent();
			internalSsl = new CertificateProvider(this, this);
			userData = new UserAccount();

			if (this.needPrivate)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tcTabs.TabPages.Remove(this.tpKey);
				this.tcTabs.TabPages.Remove(this.tpSSH);

				if (p == 3)
				{
					this.tcTabs.TabPages.Remove(this.tpPEM);
					this.tcTabs.TabPages.Remove(this.tpPFX);
					this.tcTabs.TabPages.Remove(this.tpUser);
				}

				this.tcTabs.SelectedTab = this.tpSystem;
			}
			else
				this.tcTabs.SelectedTab = this.tpUser;

			// Called directly because assigning SelectedTab raises SelectedIndexChanged only when
			// the index changes. tpSystem already sits at index 0, so without this call the
			// private-mode dialog would open with no store list.
			this.tcTabs_SelectedIndexChanged(null, null);
		}

		private void InitializeComponent()
		{
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bNew = new System.Windows.Forms.Button();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			this.tcTabs = new System.Windows.Forms.TabControl();
			this.tpUser = new System.Windows.Forms.TabPage();
			this.gbUserAccount = new System.Windows.Forms.GroupBox();
			this.lblCurrentUser = new System.Windows.Forms.Label();
			this.bChangeUser = new System.Windows.Forms.Button();
			this.gbCerts = new System.Windows.Forms.GroupBox();
			this.lvUserCerts = new System.Windows.Forms.ListView();
			this.cUserIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.cUserIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.cUserExpDate = new System.Windows.Forms.ColumnHeader();
			this.gbStore2 = new System.Windows.Forms.GroupBox();
			this.cbUserStore = new System.Windows.Forms.ComboBox();
			this.tpSystem = new System.Windows.Forms.TabPage();
			this.gbSystemCerts = new System.Windows.Forms.GroupBox();
			this.lvSystemCerts = new System.Windows.Forms.ListView();
			this.cIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.cIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.cExpDate = new System.Windows.Forms.ColumnHeader();
			this.gbStore = new System.Windows.Forms.GroupBox();
			this.cbSystemStore = new System.Windows.Forms.ComboBox();
			this.tpPFX = new System.Windows.Forms.TabPage();
			this.gbCerts2 = new System.Windows.Forms.GroupBox();
			this.lvPFXCerts = new System.Windows.Forms.ListView();
			this.cPFXIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.cPFXIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.cPFXExpDate = new System.Windows.Forms.ColumnHeader();
			this.gbPFXFile = new System.Windows.Forms.GroupBox();
			this.lPassword = new System.Windows.Forms.Label();
			this.tFile = new System.Windows.Forms.TextBox();
			this.tPassword = new System.Windows.Forms.TextBox();
			this.bPFXBrowse = new System.Windows.Forms.Button();
			this.lFile = new System.Windows.Forms.Label();
			this.bPFXOpen = new System.Windows.Forms.Button();
			this.tpPEM = new System.Windows.Forms.TabPage();
			this.gbPEMFile = new System.Windows.Forms.GroupBox();
			this.lbPassword = new System.Windows.Forms.Label();
			this.tPEMPassword = new System.Windows.Forms.TextBox();
			this.lbFile = new System.Windows.Forms.Label();
			this.bPEMOpen = new System.Windows.Forms.Button();
			this.tPEMFile = new System.Windows.Forms.TextBox();
			this.bPEMBrowse = new System.Windows.Forms.Button();
			this.gbPEMCert = new System.Windows.Forms.GroupBox();
			this.tPEMKey = new System.Windows.Forms.TextBox();
			this.tpKey = new System.Windows.Forms.TabPage();
			this.gbPublicKey2 = new System.Windows.Forms.GroupBox();
			this.tPublicKeyPEM = new System.Windows.Forms.TextBox();
			this.gbPublicKey = new System.Windows.Forms.GroupBox();
			this.bPublicKeyOpen = new System.Windows.Forms.Button();
			this.tPublicKeyFile = new System.Windows.Forms.TextBox();
			this.bPublicKeyBrowse = new System.Windows.Forms.Button();
			this.tpSSH = new System.Windows.Forms.TabPage();
			this.gbSSHPublicKey = new System.Windows.Forms.GroupBox();
			this.tSSHPublicKeyPEM = new System.Windows.Forms.TextBox();
			this.gbSSHPublicKey2 = new System.Windows.Forms.GroupBox();
			this.bSSHPublicKeyOpen = new System.Windows.Forms.Button();
			this.tSSHPublicKeyFile = new System.Windows.Forms.TextBox();
			this.bSSHPublicKeyBrowse = new System.Windows.Forms.Button();
			this.tcTabs.SuspendLayout();
			this.tpUser.SuspendLayout();
			this.gbUserAccount.SuspendLayout();
			this.gbCerts.SuspendLayout();
			this.gbStore2.SuspendLayout();
			this.tpSystem.SuspendLayout();
			this.gbSystemCerts.SuspendLayout();
			this.gbStore.SuspendLayout();
			this.tpPFX.SuspendLayout();
			this.gbCerts2.SuspendLayout();
			this.gbPFXFile.SuspendLayout();
			this.tpPEM.SuspendLayout();
			this.gbPEMFile.SuspendLayout();
			this.gbPEMCert.SuspendLayout();
			this.tpKey.SuspendLayout();
			this.gbPublicKey2.SuspendLayout();
			this.gbPublicKey.SuspendLayout();
			this.tpSSH.SuspendLayout();
			this.gbSSHPublicKey.SuspendLayout();
			this.SuspendLayout();
			//
			//bCancel
			//
			this.bCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(525, 334);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "Cancel";
			//
			//bOK
			//
			this.bOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.Location = new System.Drawing.Point(444, 334);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 5;
			this.bOK.Text = "OK";
			this.bOK.Enabled = false;
			//
			//bClear
			//
			this.bClear.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bClear.Location = new System.Drawing.Point(12, 334);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 6;
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			this.bClear.Enabled = false;
			//
			//bNew
			//
			this.bNew.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bNew.Location = new System.Drawing.Point(93, 334);
			this.bNew.Name = "bNew";
			this.bNew.Size = new System.Drawing.Size(125, 23);
			this.bNew.TabIndex = 6;
			this.bNew.Text = "Create New Certificate";
			this.bNew.Click += new System.EventHandler(this.bNew_Click);
			//
			//tcTabs
			//
			this.tcTabs.Controls.Add(this.tpSystem);
			this.tcTabs.Controls.Add(this.tpUser);
			this.tcTabs.Controls.Add(this.tpPFX);
			this.tcTabs.Controls.Add(this.tpPEM);
			this.tcTabs.Controls.Add(this.tpKey);
			this.tcTabs.Controls.Add(this.tpSSH);
			this.tcTabs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.tcTabs.Location = new System.Drawing.Point(12, 12);
			this.tcTabs.Name = "tcTabs";
			this.tcTabs.SelectedIndex = 0;
			this.tcTabs.Size = new System.Drawing.Size(588, 316);
			this.tcTabs.TabIndex = 7;
			this.tcTabs.SelectedIndexChanged += new System.EventHandler(this.tcTabs_SelectedIndexChanged);
			//
			//tpSystem
			//
			this.tpSystem.Controls.Add(this.gbSystemCerts);
			this.tpSystem.Controls.Add(this.gbStore);
			this.tpSystem.Location = new System.Drawing.Point(4, 22);
			this.tpSystem.Name = "tpSystem";
			this.tpSystem.Size = new System.Drawing.Size(580, 290);
			this.tpSystem.TabIndex = 0;
			this.tpSystem.Text = "System Store";
			//
			//gbSystemCerts
			//
			this.gbSystemCerts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.gbSystemCerts.Controls.Add(this.lvSystemCerts);
			this.gbSystemCerts.Location = new System.Drawing.Point(3, 55);
			this.gbSystemCerts.Name = "gbSystemCerts";
			this.gbSystemCerts.Size = new System.Drawing.Size(574, 232);
			this.gbSystemCerts.TabIndex = 1;
			this.gbSystemCerts.TabStop = false;
			this.gbSystemCerts.Text = "Certificates";
			//
			//lvSystemCerts
			//
			this.lvSystemCerts.AllowColumnReorder = true;
			this.lvSystemCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvSystemCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.cIssuedTo,
			this.cIssuedBy,
			this.cExpDate});
			this.lvSystemCerts.Location = new System.Drawing.Point(6, 19);
			this.lvSystemCerts.Name = "lvSystemCerts";
			this.lvSystemCerts.MultiSelect = false;
			this.lvSystemCerts.HideSelection = false;
			this.lvSystemCerts.FullRowSelect = true;
			this.lvSystemCerts.Size = new System.Drawing.Size(562, 207);
			this.lvSystemCerts.TabIndex = 0;
			this.lvSystemCerts.View = System.Windows.Forms.View.Details;
			this.lvSystemCerts.Click += new System.EventHandler(this.lvCert_Click);
			//
			//cIssuedTo
			//
			this.cIssuedTo.Text = "Issued To";
			this.cIssuedTo.Width = 204;
			//
			//cIssuedBy
			//
			this.cIssuedBy.Text = "Issued By";
			this.cIssuedBy.Width = 204;
			//
			//cExpDate
			//
			this.cExpDate.Text = "Expiration Date";
			this.cExpDate.Width = 150;
			//
			//gbStore
			//
			this.gbStore.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbStore.Controls.Add(this.cbSystemStore);
			this.gbStore.Location = new System.Drawing.Point(3, 3);
			this.gbStore.Name = "gbStore";
			this.gbStore.Size = new System.Drawing.Size(574, 46);
			this.gbStore.TabIndex = 0;
			this.gbStore.TabStop = false;
			this.gbStore.Text = "Store";
			//
			//cbSystemStore
			//
			this.cbSystemStore.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.cbSystemStore.Location = new System.Drawing.Point(6, 19);
			this.cbSystemStore.Name = "cbSystemStore";
			this.cbSystemStore.Size = new System.Drawing.Size(562, 21);
			this.cbSystemStore.TabIndex = 0;
			this.cbSystemStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSystemStore.SelectedIndexChanged += new System.EventHandler(this.cbSystemStore_SelectedIndexChanged);
			//
			//tpUser
			//
			this.tpUser.Controls.Add(this.gbUserAccount);
			this.tpUser.Controls.Add(this.gbCerts);
			this.tpUser.Controls.Add(this.gbStore2);
			this.tpUser.Location = new System.Drawing.Point(4, 22);
			this.tpUser.Name = "tpUser";
			this.tpUser.Size = new System.Drawing.Size(580, 290);
			this.tpUser.TabIndex = 1;
			this.tpUser.Text = "User Store";
			//
			//gbUserAccount
			//
			this.gbUserAccount.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.gbUserAccount.Controls.Add(this.lblCurrentUser);
			this.gbUserAccount.Controls.Add(this.bChangeUser);
			this.gbUserAccount.Location = new System.Drawing.Point(329, 3);
			this.gbUserAccount.Name = "gbUserAccount";
			this.gbUserAccount.Size = new System.Drawing.Size(248, 46);
			this.gbUserAccount.TabIndex = 1;
			this.gbUserAccount.TabStop = false;
			this.gbUserAccount.Text = "User Account";
			//
			//lblCurrentUser
			//
			this.lblCurrentUser.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.lblCurrentUser.Location = new System.Drawing.Point(6, 22);
			this.lblCurrentUser.Name = "lblCurrentUser";
			this.lblCurrentUser.Size = new System.Drawing.Size(155, 18);
			this.lblCurrentUser.TabIndex = 0;
			this.lblCurrentUser.Text = "Current User";
			//
			//bChangeUser
			//
			this.bChangeUser.Location = new System.Drawing.Point(167, 17);
			this.bChangeUser.Name = "bChangeUser";
			this.bChangeUser.Size = new System.Drawing.Size(75, 23);
			this.bChangeUser.TabIndex = 1;
			this.bChangeUser.Text = "Change...";
			this.bChangeUser.Click += new System.EventHandler(this.bChangeUser_Click);
			//
			//gbCerts
			//
			this.gbCerts.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbCerts.Controls.Add(this.lvUserCerts);
			this.gbCerts.Location = new System.Drawing.Point(3, 55);
			this.gbCerts.Name = "gbCerts";
			this.gbCerts.Size = new System.Drawing.Size(574, 232);
			this.gbCerts.TabIndex = 2;
			this.gbCerts.TabStop = false;
			this.gbCerts.Text = "Certificates";
			//
			//lvUserCerts
			//
			this.lvUserCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvUserCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.cUserIssuedTo,
			this.cUserIssuedBy,
			this.cUserExpDate});
			this.lvUserCerts.Location = new System.Drawing.Point(6, 19);
			this.lvUserCerts.Name = "lvUserCerts";
			this.lvUserCerts.MultiSelect = false;
			this.lvUserCerts.HideSelection = false;
			this.lvUserCerts.FullRowSelect = true;
			this.lvUserCerts.Size = new System.Drawing.Size(562, 207);
			this.lvUserCerts.TabIndex = 0;
			this.lvUserCerts.View = System.Windows.Forms.View.Details;
			this.lvUserCerts.Click += new System.EventHandler(this.lvCert_Click);
			//
			//cUserIssuedTo
			//
			this.cUserIssuedTo.Text = "Issued To";
			this.cUserIssuedTo.Width = 204;
			//
			//cUserIssuedBy
			//
			this.cUserIssuedBy.Text = "Issued By";
			this.cUserIssuedBy.Width = 204;
			//
			//cUserExpDate
			//
			this.cUserExpDate.Text = "Expiration Date";
			this.cUserExpDate.Width = 150;
			//
			//gbStore2
			//
			this.gbStore2.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbStore2.Controls.Add(this.cbUserStore);
			this.gbStore2.Location = new System.Drawing.Point(3, 3);
			this.gbStore2.Name = "gbStore2";
			this.gbStore2.Size = new System.Drawing.Size(320, 46);
			this.gbStore2.TabIndex = 0;
			this.gbStore2.TabStop = false;
			this.gbStore2.Text = "Store";
			//
			//cbUserStore
			//
			this.cbUserStore.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.cbUserStore.Location = new System.Drawing.Point(6, 19);
			this.cbUserStore.Name = "cbUserStore";
			this.cbUserStore.Size = new System.Drawing.Size(308, 21);
			this.cbUserStore.TabIndex = 0;
			this.cbUserStore.SelectedIndexChanged += new System.EventHandler(this.cbUserStore_SelectedIndexChanged);
			//
			//tpPFX
			//
			this.tpPFX.Controls.Add(this.gbCerts2);
			this.tpPFX.Controls.Add(this.gbPFXFile);
			this.tpPFX.Location = new System.Drawing.Point(4, 22);
			this.tpPFX.Name = "tpPFX";
			this.tpPFX.Size = new System.Drawing.Size(580, 290);
			this.tpPFX.TabIndex = 2;
			this.tpPFX.Text = "PFX Store";
			//
			//gbCerts2
			//
			this.gbCerts2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.gbCerts2.Controls.Add(this.lvPFXCerts);
			this.gbCerts2.Location = new System.Drawing.Point(3, 83);
			this.gbCerts2.Name = "gbCerts2";
			this.gbCerts2.Size = new System.Drawing.Size(574, 204);
			this.gbCerts2.TabIndex = 1;
			this.gbCerts2.TabStop = false;
			this.gbCerts2.Text = "Certificates";
			//
			//lvPFXCerts
			//
			this.lvPFXCerts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvPFXCerts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.cPFXIssuedTo,
			this.cPFXIssuedBy,
			this.cPFXExpDate});
			this.lvPFXCerts.Location = new System.Drawing.Point(6, 19);
			this.lvPFXCerts.Name = "lvPFXCerts";
			this.lvPFXCerts.MultiSelect = false;
			this.lvPFXCerts.HideSelection = false;
			this.lvPFXCerts.FullRowSelect = true;
			this.lvPFXCerts.Size = new System.Drawing.Size(562, 179);
			this.lvPFXCerts.TabIndex = 0;
			this.lvPFXCerts.View = System.Windows.Forms.View.Details;
			this.lvPFXCerts.Click += new System.EventHandler(this.lvCert_Click);
			//
			//cPFXIssuedTo
			//
			this.cPFXIssuedTo.Text = "Issued To";
			this.cPFXIssuedTo.Width = 204;
			//
			//cPFXIssuedBy
			//
			this.cPFXIssuedBy.Text = "Issued By";
			this.cPFXIssuedBy.Width = 204;
			//
			//cPFXExpDate
			//
			this.cPFXExpDate.Text = "Expiration Date";
			this.cPFXExpDate.Width = 150;
			//
			//gbPFXFile
			//
			this.gbPFXFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbPFXFile.Controls.Add(this.lPassword);
			this.gbPFXFile.Controls.Add(this.tFile);
			this.gbPFXFile.Controls.Add(this.tPassword);
			this.gbPFXFile.Controls.Add(this.bPFXBrowse);
			this.gbPFXFile.Controls.Add(this.lFile);
			this.gbPFXFile.Controls.Add(this.bPFXOpen);
			this.gbPFXFile.Location = new System.Drawing.Point(3, 3);
			this.gbPFXFile.Name = "gbPFXFile";
			this.gbPFXFile.Size = new System.Drawing.Size(574, 74);
			this.gbPFXFile.TabIndex = 0;
			this.gbPFXFile.TabStop = false;
			this.gbPFXFile.Text = "PFX File";
			//
			//lPassword
			//
			this.lPassword.Location = new System.Drawing.Point(6, 50);
			this.lPassword.Name = "lPassword";
			this.lPassword.Size = new System.Drawing.Size(120, 13);
			this.lPassword.TabIndex = 3;
			this.lPassword.Text = "Password (Optional):";
			//
			//tFile
			//
			this.tFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tFile.Location = new System.Drawing.Point(132, 18);
			this.tFile.Name = "tFile";
			this.tFile.Size = new System.Drawing.Size(355, 20);
			this.tFile.TabIndex = 1;
			//
			//tPassword
			//
			this.tPassword.Location = new System.Drawing.Point(132, 47);
			this.tPassword.Name = "tPassword";
			this.tPassword.PasswordChar = '*';
			this.tPassword.Size = new System.Drawing.Size(200, 20);
			this.tPassword.TabIndex = 4;
			//
			//bPFXBrowse
			//
			this.bPFXBrowse.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPFXBrowse.Name = "bPFXBrowse";
			this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPFXBrowse.TabIndex = 2;
			this.bPFXBrowse.Text = "Browse...";
			this.bPFXBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			//
			//lFile
			//
			this.lFile.Location = new System.Drawing.Point(6, 21);
			this.lFile.Name = "lFile";
			this.lFile.Size = new System.Drawing.Size(120, 13);
			this.lFile.TabIndex = 0;
			this.lFile.Text = "PFX File Location:";
			//
			//bPFXOpen
			//
			this.bPFXOpen.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
			this.bPFXOpen.Name = "bPFXOpen";
			this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
			this.bPFXOpen.TabIndex = 5;
			this.bPFXOpen.Text = "Open";
			this.bPFXOpen.Click += new System.EventHandler(this.bOpen_Click);
			//
			//tpPEM
			//
			this.tpPEM.Controls.Add(this.gbPEMFile);
			this.tpPEM.Controls.Add(this.gbPEMCert);
			this.tpPEM.Location = new System.Drawing.Point(4, 22);
			this.tpPEM.Name = "tpPEM";
			this.tpPEM.Size = new System.Drawing.Size(580, 290);
			this.tpPEM.TabIndex = 3;
			this.tpPEM.Text = "PEM";
			//
			//gbPEMFile
			//
			this.gbPEMFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbPEMFile.Controls.Add(this.lbPassword);
			this.gbPEMFile.Controls.Add(this.tPEMPassword);
			this.gbPEMFile.Controls.Add(this.lbFile);
			this.gbPEMFile.Controls.Add(this.bPEMOpen);
			this.gbPEMFile.Controls.Add(this.tPEMFile);
			this.gbPEMFile.Controls.Add(this.bPEMBrowse);
			this.gbPEMFile.Location = new System.Drawing.Point(3, 3);
			this.gbPEMFile.Name = "gbPEMFile";
			this.gbPEMFile.Size = new System.Drawing.Size(574, 74);
			this.gbPEMFile.TabIndex = 0;
			this.gbPEMFile.TabStop = false;
			this.gbPEMFile.Text = "PEM File";
			//
			//lbPassword
			//
			this.lbPassword.Location = new System.Drawing.Point(6, 50);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new System.Drawing.Size(120, 13);
			this.lbPassword.TabIndex = 3;
			this.lbPassword.Text = "Password (Optional):";
			//
			//tPEMPassword
			//
			this.tPEMPassword.Location = new System.Drawing.Point(132, 47);
			this.tPEMPassword.Name = "tPEMPassword";
			this.tPEMPassword.PasswordChar = '*';
			this.tPEMPassword.Size = new System.Drawing.Size(200, 20);
			this.tPEMPassword.TabIndex = 4;
			//
			//lbFile
			//
			this.lbFile.Location = new System.Drawing.Point(6, 21);
			this.lbFile.Name = "lbFile";
			this.lbFile.Size = new System.Drawing.Size(120, 13);
			this.lbFile.TabIndex = 0;
			this.lbFile.Text = "PEM File Location:";
			//
			//bPEMOpen
			//
			this.bPEMOpen.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
			this.bPEMOpen.Name = "bPEMOpen";
			this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
			this.bPEMOpen.TabIndex = 5;
			this.bPEMOpen.Text = "Open";
			this.bPEMOpen.Click += new System.EventHandler(this.bOpen_Click);
			//
			//tPEMFile
			//
			this.tPEMFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tPEMFile.Location = new System.Drawing.Point(132, 18);
			this.tPEMFile.Name = "tPEMFile";
			this.tPEMFile.Size = new System.Drawing.Size(355, 20);
			this.tPEMFile.TabIndex = 1;
			//
			//bPEMBrowse
			//
			this.bPEMBrowse.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPEMBrowse.Name = "bPEMBrowse";
			this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPEMBrowse.TabIndex = 2;
			this.bPEMBrowse.Text = "Browse...";
			this.bPEMBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			//
			//gbPEMCert
			//
			this.gbPEMCert.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbPEMCert.Controls.Add(this.tPEMKey);
			this.gbPEMCert.Location = new System.Drawing.Point(3, 83);
			this.gbPEMCert.Name = "gbPEMCert";
			this.gbPEMCert.Size = new System.Drawing.Size(574, 204);
			this.gbPEMCert.TabIndex = 1;
			this.gbPEMCert.TabStop = false;
			this.gbPEMCert.Text = "PEM-Encoded Key";
			//
			//tPEMKey
			//
			this.tPEMKey.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tPEMKey.Font = new System.Drawing.Font("Courier New", 8.25f);
			this.tPEMKey.Location = new System.Drawing.Point(6, 19);
			this.tPEMKey.Multiline = true;
			this.tPEMKey.Name = "tPEMKey";
			this.tPEMKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tPEMKey.Size = new System.Drawing.Size(562, 179);
			this.tPEMKey.TabIndex = 0;
			//
			//tpKey
			//
			this.tpKey.Controls.Add(this.gbPublicKey2);
			this.tpKey.Controls.Add(this.gbPublicKey);
			this.tpKey.Location = new System.Drawing.Point(4, 22);
			this.tpKey.Name = "tpKey";
			this.tpKey.Size = new System.Drawing.Size(580, 290);
			this.tpKey.TabIndex = 4;
			this.tpKey.Text = "Public Key / Certificate";
			//
			//gbPublicKey2
			//
			this.gbPublicKey2.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbPublicKey2.Controls.Add(this.tPublicKeyPEM);
			this.gbPublicKey2.Location = new System.Drawing.Point(3, 55);
			this.gbPublicKey2.Name = "gbPublicKey2";
			this.gbPublicKey2.Size = new System.Drawing.Size(574, 232);
			this.gbPublicKey2.TabIndex = 1;
			this.gbPublicKey2.TabStop = false;
			this.gbPublicKey2.Text = "Public Key Data";
			//
			//tPublicKeyPEM
			//
			this.tPublicKeyPEM.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tPublicKeyPEM.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tPublicKeyPEM.Location = new System.Drawing.Point(6, 19);
			this.tPublicKeyPEM.Multiline = true;
			this.tPublicKeyPEM.Name = "tPublicKeyPEM";
			this.tPublicKeyPEM.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tPublicKeyPEM.Size = new System.Drawing.Size(562, 207);
			this.tPublicKeyPEM.TabIndex = 0;
			this.tPublicKeyPEM.ModifiedChanged += new System.EventHandler(this.tPublicKeyPEM_ModifiedChanged);
			//
			//gbPublicKey
			//
			this.gbPublicKey.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbPublicKey.Controls.Add(this.bPublicKeyOpen);
			this.gbPublicKey.Controls.Add(this.tPublicKeyFile);
			this.gbPublicKey.Controls.Add(this.bPublicKeyBrowse);
			this.gbPublicKey.Location = new System.Drawing.Point(3, 3);
			this.gbPublicKey.Name = "gbPublicKey";
			this.gbPublicKey.Size = new System.Drawing.Size(574, 46);
			this.gbPublicKey.TabIndex = 0;
			this.gbPublicKey.TabStop = false;
			this.gbPublicKey.Text = "Public Key";
			//
			//bPublicKeyOpen
			//
			this.bPublicKeyOpen.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.bPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bPublicKeyOpen.Name = "bPublicKeyOpen";
			this.bPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bPublicKeyOpen.TabIndex = 2;
			this.bPublicKeyOpen.Text = "Open";
			this.bPublicKeyOpen.Click += new System.EventHandler(this.bOpen_Click);
			//
			//tPublicKeyFile
			//
			this.tPublicKeyFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tPublicKeyFile.Location = new System.Drawing.Point(6, 19);
			this.tPublicKeyFile.Name = "tPublicKeyFile";
			this.tPublicKeyFile.Size = new System.Drawing.Size(400, 20);
			this.tPublicKeyFile.TabIndex = 0;
			//
			//bPublicKeyBrowse
			//
			this.bPublicKeyBrowse.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.bPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bPublicKeyBrowse.Name = "bPublicKeyBrowse";
			this.bPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPublicKeyBrowse.TabIndex = 1;
			this.bPublicKeyBrowse.Text = "Browse...";
			this.bPublicKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			//
			//tpSSH
			//
			this.tpSSH.Controls.Add(this.gbSSHPublicKey2);
			this.tpSSH.Controls.Add(this.gbSSHPublicKey);
			this.tpSSH.Location = new System.Drawing.Point(4, 22);
			this.tpSSH.Name = "tpSSH";
			this.tpSSH.Size = new System.Drawing.Size(580, 290);
			this.tpSSH.TabIndex = 5;
			this.tpSSH.Text = "SSH Public Key";
			//
			//gbSSHPublicKey
			//
			this.gbSSHPublicKey.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbSSHPublicKey.Controls.Add(this.tSSHPublicKeyPEM);
			this.gbSSHPublicKey.Location = new System.Drawing.Point(3, 55);
			this.gbSSHPublicKey.Name = "gbSSHPublicKey";
			this.gbSSHPublicKey.Size = new System.Drawing.Size(574, 232);
			this.gbSSHPublicKey.TabIndex = 1;
			this.gbSSHPublicKey.TabStop = false;
			this.gbSSHPublicKey.Text = "SSH Public Key Data";
			//
			//tSSHPublicKeyPEM
			//
			this.tSSHPublicKeyPEM.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tSSHPublicKeyPEM.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tSSHPublicKeyPEM.Location = new System.Drawing.Point(6, 19);
			this.tSSHPublicKeyPEM.Multiline = true;
			this.tSSHPublicKeyPEM.Name = "tSSHPublicKeyPEM";
			this.tSSHPublicKeyPEM.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tSSHPublicKeyPEM.Size = new System.Drawing.Size(562, 207);
			this.tSSHPublicKeyPEM.TabIndex = 0;
			this.tSSHPublicKeyPEM.ModifiedChanged += new System.EventHandler(this.tSSHPublicKeyPEM_ModifiedChanged);
			//
			//gbSSHPublicKey2
			//
			this.gbSSHPublicKey2.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.gbSSHPublicKey2.Controls.Add(this.bSSHPublicKeyOpen);
			this.gbSSHPublicKey2.Controls.Add(this.tSSHPublicKeyFile);
			this.gbSSHPublicKey2.Controls.Add(this.bSSHPublicKeyBrowse);
			this.gbSSHPublicKey2.Location = new System.Drawing.Point(3, 3);
			this.gbSSHPublicKey2.Name = "gbSSHPublicKey2";
			this.gbSSHPublicKey2.Size = new System.Drawing.Size(574, 46);
			this.gbSSHPublicKey2.TabIndex = 0;
			this.gbSSHPublicKey2.TabStop = false;
			this.gbSSHPublicKey2.Text = "SSH Public Key";
			//
			//bSSHPublicKeyOpen
			//
			this.bSSHPublicKeyOpen.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.bSSHPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bSSHPublicKeyOpen.Name = "bSSHPublicKeyOpen";
			this.bSSHPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bSSHPublicKeyOpen.TabIndex = 2;
			this.bSSHPublicKeyOpen.Text = "Open";
			this.bSSHPublicKeyOpen.Click += new System.EventHandler(this.bOpen_Click);
			//
			//tSSHPublicKeyFile
			//
			this.tSSHPublicKeyFile.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.tSSHPublicKeyFile.Location = new System.Drawing.Point(6, 19);
			this.tSSHPublicKeyFile.Name = "tSSHPublicKeyFile";
			this.tSSHPublicKeyFile.Size = new System.Drawing.Size(400, 20);
			this.tSSHPublicKeyFile.TabIndex = 0;
			//
			//bSSHPublicKeyBrowse
			//
			this.bSSHPublicKeyBrowse.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.bSSHPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bSSHPublicKeyBrowse.Name = "bSSHPublicKeyBrowse";
			this.bSSHPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bSSHPublicKeyBrowse.TabIndex = 1;
			this.bSSHPublicKeyBrowse.Text = "Browse...";
			this.bSSHPublicKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			//
			//CertificateSelectorForm
			//
			this.AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);

			this.Controls.Add(this.tcTabs);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bNew);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tcTabs.ResumeLayout(false);
			this.tpUser.ResumeLayout(false);
			this.gbUserAccount.ResumeLayout(false);
			this.gbCerts.ResumeLayout(false);
			this.gbStore2.ResumeLayout(false);
			this.tpSystem.ResumeLayout(false);
			this.gbSystemCerts.ResumeLayout(false);
			this.gbStore.ResumeLayout(false);
			this.tpPFX.ResumeLayout(false);
			this.gbCerts2.ResumeLayout(false);
			this.gbPFXFile.ResumeLayout(false);
			this.gbPFXFile.PerformLayout();
			this.tpPEM.ResumeLayout(false);
			this.gbPEMFile.ResumeLayout(false);
			this.gbPEMFile.PerformLayout();
			this.gbPEMCert.ResumeLayout(false);
			this.gbPEMCert.PerformLayout();
			this.tpKey.ResumeLayout(false);
			this.gbPublicKey2.ResumeLayout(false);
			this.gbPublicKey2.PerformLayout();
			this.gbPublicKey.ResumeLayout(false);
			this.gbPublicKey.PerformLayout();
			this.tpSSH.ResumeLayout(false);
			this.gbSSHPublicKey.ResumeLayout(false);
			this.gbSSHPublicKey.PerformLayout();
			this.gbSSHPublicKey2.ResumeLayout(false);
			this.gbSSHPublicKey2.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region " Control Event Handlers "

		private void bClear_Click(object sender, System.EventArgs e)
		{
			this.lvSystemCerts.SelectedItems.Clear();
			this.lvUserCerts.SelectedItems.Clear();
			this.lvPFXCerts.SelectedItems.Clear();

			this.selectedCert = null;
			this.bClear.Enabled = false;
		}

		private void tcTabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// OK is disabled on every tab switch until something on the new tab is chosen;
			// selectedCert itself is kept.
			this.bOK.Enabled = false;
			this.bNew.Visible = false;

			// Only the two store tabs load anything here; the file-based tabs wait for Browse or
			// Open. The create button shows on the System tab only, which is why bNew_Click reads
			// cbSystemStore.
			if (this.tcTabs.SelectedTab == this.tpSystem)
			{
				this.bNew.Visible = true;
				PopulateStoreList(1, this.cbSystemStore);
			}
			else if (this.tcTabs.SelectedTab == this.tpUser)
			{
				this.PopulateUserList();
			}
		}

		void ICertificateListener.W(byte[] rawCertificate, string issuer, string subject, string serialNumber, int validDays, int keyLength)
		{}

		/// <summary>
		/// In private mode only calls with done set add an entry; in public mode every call does.
		/// Each entry is built from values read back from internalSsl plus the issuer passed in.
		/// </summary>
		void ICertificateListener.V(byte[] rawCertificate, string issuer, string subject, string serialNumber, bool done)
		{
			if (this.needPrivate && !done)
			{
				return;
			}

			this.certStorage.Add(new CertificateInfo(this.internalSsl.c(), this.internalSsl.e(), this.internalSsl.P(), issuer));
		}

		void ICertificateListener.E(string function, int result, string textualError, int platformError)
		{}

		void ICertificateListener.xJ(int storeCount, string storeName)
		{}

		void ICertificateListener.iD(string storeName)
		{
			this.storeListing.Add(storeName);
		}

		#endregion

		#region " Supporting Properties and Functions "

		/// <summary>
		/// Returns null until a selection is made, and again after Clear.
		/// </summary>
		protected CertificateInfo GetSelectedCertificate()
		{
			return this.selectedCert;
		}

		/// <summary>
		/// Works in two passes: first it selects the tab for the type number so that tab's store
		/// list loads, then it picks the store and item. Types 0, 1, 2, 6, 8 or 9, and 10 map to
		/// User, System, PFX, PEM, Public Key and SSH; any other number keeps the current tab but
		/// still refreshes it. Null opens System Store. Any exception is shown in a message box and
		/// leaves the dialog open.
		/// </summary>
		protected void ShowCertificate(CertificateInfo value)
		{
			try
			{
				if (value != null)
				{
					switch (value.B())
					{
						case 0:
							this.tcTabs.SelectedTab = this.tpUser;
							break;
						case 1:
							this.tcTabs.SelectedTab = this.tpSystem;
							break;
						case 2:
							this.tcTabs.SelectedTab = this.tpPFX;
							break;
						case 6:
							this.tcTabs.SelectedTab = this.tpPEM;
							break;
						case 8:
						case 9:
							this.tcTabs.SelectedTab = this.tpKey;
							break;
						case 10:
							this.tcTabs.SelectedTab = this.tpSSH;
							break;
					}
				}
				else
					this.tcTabs.SelectedTab = this.tpSystem;

				this.tcTabs_SelectedIndexChanged(null, null);

				if (value != null)
				{
					switch (value.B())
					{
						case 0:
							// When this store differs from the current one, setting SelectedItem
							// raises the combo's SelectedIndexChanged, which refills lvUserCerts
							// before SelectCertificate searches it.
							this.cbUserStore.SelectedItem = CertificateFormatter.tW(value.P());
							this.SelectCertificate(this.lvUserCerts, value);
							break;
						case 1:
							this.cbSystemStore.SelectedItem = CertificateFormatter.tW(value.P());
							this.SelectCertificate(this.lvSystemCerts, value);
							break;
						case 2:
							// A PFX source has no combo, so the file and password go back into the
							// text boxes and the list is reloaded by hand.
							this.tFile.Text = CertificateFormatter.tW(value.P());
							this.tPassword.Text = value.I();
							this.PopulateStoreCertList(2, this.tFile.Text, this.tPassword.Text);
							this.PopulateCertList(this.lvPFXCerts);
							this.SelectCertificate(this.lvPFXCerts, value);
							break;
						case 6:
							this.OpenPEM(value);
							break;
						case 8:
						case 9:
							this.OpenPublicKey(value);
							break;
						case 10:
							this.OpenSSHPublicKey(value);
							break;
					}
				}
			}
			catch (System.Exception se)
			{
				System.Windows.Forms.MessageBox.Show(this, se.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private void PopulateUserList()
		{
			string domainName = Environment.UserDomainName;
			string name = Environment.UserName;
		
			// An empty domain shows the bare user name; otherwise the label shows the domain, a
			// backslash, then the name.
			if (domainName.Length > 0)
				this.lblCurrentUser.Text = domainName + "\\" + name;
			else
				this.lblCurrentUser.Text = name;

			// 0 is the number used for user stores throughout the form, as in ShowCertificate's
			// case 0.
			this.PopulateStoreList(0, this.cbUserStore);
		}

		private void PopulateStoreList(int t, ComboBox storeSelector)
		{
			this.storeListing.Clear();
			storeSelector.Items.Clear();

			// t chooses whether BB or Bk follows Y; a t other than 0 or 1 calls only Y and so adds
			// no names.
			internalSsl.Y(t);

			switch (t)
			{
				case 0:
					internalSsl.BB();
					break;
				case 1:
					internalSsl.Bk();
					break;
			}

			foreach (string name in this.storeListing)
				storeSelector.Items.Add(name);

			// Picking index 0 raises SelectedIndexChanged and so loads that store's certificates.
			// An empty store list selects nothing and leaves the list view as it was.
			if (storeSelector.Items.Count > 0)
				storeSelector.SelectedIndex = 0;

			this.storeListing.Clear();
		}

		private void PopulateStoreCertList(int t, string sn, string sl)
		{
			this.internalSsl.Y(t);
			this.internalSsl.B(sl);
			this.internalSsl.R(CertificateFormatter.ts(sn));
		}

		private void cbUserStore_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Store certificates load with an empty password; only the PFX path passes one.
			this.PopulateStoreCertList(0, (string)((System.Windows.Forms.ComboBox)(sender)).SelectedItem, "");
			this.PopulateCertList(this.lvUserCerts);
		}

		private void cbSystemStore_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.PopulateStoreCertList(1, (string)((System.Windows.Forms.ComboBox)(sender)).SelectedItem, "");
			this.PopulateCertList(this.lvSystemCerts);
		}

		private void PopulateCertList(ListView lvCerts)
		{
			lvCerts.Items.Clear();
			lvCerts.Focus();
			// Cleared before By so that only entries reported during this call are shown.
			this.certStorage.Clear();

			this.internalSsl.By();

			foreach (CertificateInfo cert in this.certStorage)
			{
				ListViewItem item = new ListViewItem();
				item.Text = cert.CE();
				item.SubItems.Add(cert.Cq());
				item.SubItems.Add(FormatTimestamp(cert.CC()));
				// The tag carries the CertificateInfo that lvCert_Click and SelectCertificate read
				// back.
				item.Tag = cert;
				
				lvCerts.Items.Add(item);
			}
			
			this.certStorage.Clear();

			// The first row is selected at once, so a non-empty list always leaves a selection
			// with OK and Clear enabled.
			if (lvCerts.Items.Count > 0)
			{
				this.SelectCertificate(lvCerts, (CertificateInfo)lvCerts.Items[0].Tag);
			}
		}

		private void lvCert_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView lvCerts = sender as System.Windows.Forms.ListView;

			// MultiSelect is false, so index 0 is the single selected row.
			if ((lvCerts != null) && (lvCerts.SelectedItems.Count > 0))
			{
				this.selectedCert = (CertificateInfo)lvCerts.SelectedItems[0].Tag;
				// internalSsl receives the choice when it is made, alongside selectedCert.
				internalSsl.H(this.selectedCert);
				this.bClear.Enabled = this.bOK.Enabled = true;
			}
		}

		/// <summary>
		/// Rows are matched by CertificateFormatter.OR on their CE values, not by reference, so a
		/// CertificateInfo from another source can find its row. With several matches the last one
		/// ends in selectedCert; with none, the list ends unselected but selectedCert and the
		/// buttons keep their earlier state.
		/// </summary>
		private void SelectCertificate(ListView lvCerts, CertificateInfo cert)
		{
			lvCerts.SelectedItems.Clear();
			lvCerts.Focus();

			foreach (ListViewItem item in lvCerts.Items)
			{
				CertificateInfo itemcert = (CertificateInfo)item.Tag;

				if (CertificateFormatter.OR(cert.CE(), itemcert.CE()))
				{
					item.Selected = true;
					item.Focused = true;
					this.selectedCert = itemcert;
					this.bClear.Enabled = this.bOK.Enabled = true;
				}
			}
		}

		private void bBrowse_Click(object sender, System.EventArgs e)
		{
			if (sender == this.bPFXBrowse)
				this.Browse(this.tFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			else if (sender == this.bPublicKeyBrowse)
				this.Browse(this.tPublicKeyFile, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			else if (sender == this.bSSHPublicKeyBrowse)
				this.Browse(this.tSSHPublicKeyFile, "SSH Public Key Files (*)|*");
			else
			{
				// The fallback branch is the PEM browse button. Private mode offers only private
				// key extensions, while public mode lists both public and private ones.
				if (this.needPrivate)
					this.Browse(this.tPEMFile, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
				else
					this.Browse(this.tPEMFile, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private void Browse(TextBox tFile, string extensionFilter)
		{
			// An All Files entry is always appended; cancelling the dialog leaves the text box
			// unchanged.
			this.dlgOpen.Filter = extensionFilter + "|All Files (*.*)|*.*";

			if (this.dlgOpen.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				tFile.Text = this.dlgOpen.FileName;
		}

		private void OpenPEM(CertificateInfo cert)
		{
			this.tPEMFile.Text = CertificateFormatter.tW(cert.P());
			this.tPEMPassword.Text = cert.I();
			string tmp = cert.CU();

			// The key text is CU, followed on a new line by the tW form of N when that is
			// non-empty.
			this.tPEMKey.Text = cert.CU();
			string tmp2 = CertificateFormatter.tW(cert.N());
			
			if (tmp2.Length > 0)
				this.tPEMKey.Text += "\r\n" + tmp2;

			this.selectedCert = cert;
			this.bClear.Enabled = this.bOK.Enabled = true;
		}

		private void tPublicKeyPEM_ModifiedChanged(object sender, System.EventArgs e)
		{
			// ModifiedChanged also fires when Modified goes back to false, so this check keeps the
			// resets below from reparsing the text.
			if (this.tPublicKeyPEM.Modified)
			{
				try
				{
					string keyData = this.tPublicKeyPEM.Text;

					// Clearing the box clears the selection and disables OK and Clear.
					if (keyData.Length == 0)
						this.OpenPublicKey(null);
					else
						this.OpenPublicKey(new CertificateInfo(CertificateFormatter.ts(keyData)));
				}
				catch (System.Exception pke)
				{
					System.Windows.Forms.MessageBox.Show(this, pke.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					// Resetting Modified lets the next edit raise ModifiedChanged again; the text
					// stays as typed.
					this.tPublicKeyPEM.Modified = false;
				}
			}
		}

		private void OpenPublicKey(CertificateInfo cert)
		{
			if (cert != null)
			{
				// For type 8 the file box gets tW of P and the text box gets tW of N. Any other
				// type leaves the file box empty and shows tW of P as the key text.
				if (cert.B() == 8)
				{
					this.tPublicKeyFile.Text = CertificateFormatter.tW(cert.P());
					this.tPublicKeyPEM.Text = CertificateFormatter.tW(cert.N());
				}
				else
				{
					this.tPublicKeyFile.Text = "";
					this.tPublicKeyPEM.Text = CertificateFormatter.tW(cert.P());
				}

				this.bClear.Enabled = this.bOK.Enabled = true;
			}
			else
				this.bClear.Enabled = this.bOK.Enabled = false;

			// Both null and non-null input end here, so selectedCert becomes null when the key
			// text is emptied.
			this.tPublicKeyPEM.Modified = false;
			this.selectedCert = cert;
		}

		private void tSSHPublicKeyPEM_ModifiedChanged(object sender, System.EventArgs e)
		{
			if (this.tSSHPublicKeyPEM.Modified)
			{
				try
				{
					string keyData = this.tSSHPublicKeyPEM.Text;

					// Empty text clears the selection. Otherwise the text is wrapped as type 10
					// with "*" last, the same arguments bOpen_Click uses for an SSH file.
					if (keyData.Length == 0)
						this.OpenSSHPublicKey(null);
					else
						this.OpenSSHPublicKey(new CertificateInfo(10, CertificateFormatter.ts(keyData), "", "*"));
				}
				catch (System.Exception pke)
				{
					System.Windows.Forms.MessageBox.Show(this, pke.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					this.tSSHPublicKeyPEM.Modified = false;
				}
			}
		}

		private void OpenSSHPublicKey(CertificateInfo cert)
		{
			if (cert != null)
			{
				this.tSSHPublicKeyPEM.Text = CertificateFormatter.tW(cert.N());
				this.bClear.Enabled = this.bOK.Enabled = true;
			}
			else
				this.bClear.Enabled = this.bOK.Enabled = false;

			this.tSSHPublicKeyPEM.Modified = false;
			this.selectedCert = cert;
		}

		private void bOpen_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Each Open button builds its input from its own text boxes; PEM uses type 6 with
				// the file name and optional password. Any exception from building or loading is
				// caught below and shown.
				if (sender == this.bPFXOpen)
				{
					this.PopulateStoreCertList(2, this.tFile.Text, this.tPassword.Text);
					this.PopulateCertList(this.lvPFXCerts);
				}
				else if (sender == this.bPEMOpen)
					this.OpenPEM(new CertificateInfo(6, this.tPEMFile.Text, this.tPEMPassword.Text, "*"));
				else if (sender == this.bPublicKeyOpen)
					this.OpenPublicKey(new CertificateInfo(this.tPublicKeyFile.Text));
				else if (sender == this.bSSHPublicKeyOpen)
					this.OpenSSHPublicKey(new CertificateInfo(10, this.tSSHPublicKeyFile.Text, "", "*"));
			}
			catch (System.Exception ee)
			{
				System.Windows.Forms.MessageBox.Show(this, ee.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private void bChangeUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserSelectionDialog frmCreds = new UserSelectionDialog();

				if (frmCreds.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					// The dialog's f and q values go to userData before the user list is rebuilt;
					// a failure at either step is reported in a message box.
					this.userData.H(frmCreds.f(), frmCreds.q());
					this.PopulateUserList();
				}
			}
			catch (System.Exception ee)
			{
				System.Windows.Forms.MessageBox.Show(this, ee.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private void bNew_Click(object sender, System.EventArgs e)
		{
			// Major version 5 or lower stops with a message before any provider is created.
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\n" +
					"to create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
				return;
			}

			try
			{
			// A separate provider, so the settings below never touch internalSsl, which the rest
			// of the form keeps using.
			CertificateProvider pktemp = new CertificateProvider(null, new Object());
			// The platform security setting is switched off here and back on after o. An exception
			// in between leaves it off on this temporary provider only.
			pktemp.q("UsePlatformSecurityAPI=false");
			pktemp.H(new CertificateInfo());
			pktemp.k().d("1.3.6.1.5.5.7.3.1");
			pktemp.Y(1);
			// The store name comes from the system combo, matching Y(1).
			pktemp.R(CertificateFormatter.tN((string)this.cbSystemStore.SelectedItem));
			pktemp.g(1825);
			pktemp.M("sha256");
			// Random.Next(Int32.MaxValue) returns a value from 0 to Int32.MaxValue - 1.
			pktemp.o("CN=MelmeTroServer", new System.Random().Next(Int32.MaxValue));
			pktemp.q("UsePlatformSecurityAPI=true");
			// The system list is reloaded through internalSsl, and the matching row is then found
			// by comparing against pktemp.k().
			this.PopulateCertList(this.lvSystemCerts);

			if (this.lvSystemCerts.Items.Count > 0)
				this.SelectCertificate(this.lvSystemCerts, pktemp.k());
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		#endregion
	}

}
