/*
 * Runs a modal dialog in which the user picks a certificate or key from a system store, a user
 * store, a PFX file, a PEM file, a certificate file or SSH public key text. The form creates a
 * CertificateRequest with itself as the ICertificateSink. Discovery calls on that engine come back
 * through loadStore and loadItem, which fill the discoveredStores and discoveredItems buffers, and
 * the loaders copy those into combo boxes and list views. Each loader stores the chosen entry in
 * cert and enables OK. ShowCertificate runs the same path in reverse to reopen a saved entry.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;  
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;



namespace App.CertificateSelection
{
	internal class CertificateSelectorForm : Form, ICertificateSink
	{
		#region Controls

		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreate;

		/// <summary>
		/// The tab pages match storage levels used in ShowCertificate: 0 user, 1 system, 2 PFX, 6
		/// PEM, 8 or 9 certificate, 10 SSH public key.
		/// </summary>
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.TabPage PageSystem;
		private System.Windows.Forms.TabPage PageUser;
		private System.Windows.Forms.TabPage PagePFX;
		private System.Windows.Forms.TabPage PagePEM;
		private System.Windows.Forms.TabPage PageCER;
		private System.Windows.Forms.TabPage PageSSHPublic;

		private System.Windows.Forms.OpenFileDialog openFileDialog;

		#region Controls: Store

		private System.Windows.Forms.GroupBox grpStore;
		private System.Windows.Forms.GroupBox grpCerts;
		private System.Windows.Forms.ComboBox cmbSysStore;
		private System.Windows.Forms.ListView listSysCert;
		private System.Windows.Forms.ColumnHeader headSuject;
		private System.Windows.Forms.ColumnHeader headIssuedBy;
		private System.Windows.Forms.ColumnHeader headExpiration;

		private System.Windows.Forms.GroupBox grpUserStore;
		private System.Windows.Forms.GroupBox grpUserCerts;
		private System.Windows.Forms.ComboBox cmbUserStore;
		private System.Windows.Forms.ListView listUserCert;
		private System.Windows.Forms.ColumnHeader headUSubject;
		private System.Windows.Forms.ColumnHeader headUIssuedBy;
		private System.Windows.Forms.ColumnHeader headUExpiration;

		private System.Windows.Forms.GroupBox grpUserLogin;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.Button bUserChange;

		#endregion

		#region Controls: Load Files

		private System.Windows.Forms.GroupBox grpPFX;
		private System.Windows.Forms.TextBox tbPFXFile;
		private System.Windows.Forms.TextBox tbPFXPassword;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.Button bPFXOpen;
		private System.Windows.Forms.Label lblPFXFile;
		private System.Windows.Forms.Label lblPFXPassword;

		private System.Windows.Forms.GroupBox grpPFXCerts;
		private System.Windows.Forms.ListView listPFXCert;
		private System.Windows.Forms.ColumnHeader headPSubject;
		private System.Windows.Forms.ColumnHeader headPIssuedBy;
		private System.Windows.Forms.ColumnHeader headPExpiration;

		#endregion

		#region Controls: PEM

		private System.Windows.Forms.GroupBox grpPEMLoad;
		private System.Windows.Forms.TextBox tbPEMFile;
		private System.Windows.Forms.TextBox tbPEMPassword;
		private System.Windows.Forms.Button bPEMBrowse;
		private System.Windows.Forms.Button bPEMOpen;
		private System.Windows.Forms.GroupBox grpPEMKeyText;
		private System.Windows.Forms.Label lblPEMFile;
		private System.Windows.Forms.Label lblPEMPassword;
		private System.Windows.Forms.TextBox tbPEMKey;

		#endregion

		#region Controls: X.509 Certificate

		private System.Windows.Forms.GroupBox grpCERFile;
		private System.Windows.Forms.TextBox tbCERFile;
		private System.Windows.Forms.Button bCERBrowse;
		private System.Windows.Forms.Button bCEROpen;

		private System.Windows.Forms.GroupBox grpCERKey;
		private System.Windows.Forms.TextBox tbCERKey;

		#endregion

		#region Controls: SSH Public Key

		private System.Windows.Forms.GroupBox grpSSHLoad;
		private System.Windows.Forms.TextBox tbSSHFile;
		private System.Windows.Forms.Button bSSHOpen;
		private System.Windows.Forms.Button bSSHBrowse;

		private System.Windows.Forms.GroupBox grpSSHKey;
		private System.Windows.Forms.TextBox tbSSHKey;

		#endregion

		#endregion

		#region Fields

		/// <summary>
		/// Holds the current selection that CurrentCertificate returns. It is null after Clear, and
		/// when the certificate or SSH text box is emptied.
		/// </summary>
		private CertificateEntry cert = null;
		/// <summary>
		/// Built with this form as both arguments, so its discovery calls come back through the
		/// ICertificateSink members below.
		/// </summary>
		private CertificateRequest engine = null;
		private UserAccountManager userAccounts = null;
		/// <summary>
		/// Short-lived buffer filled by loadItem during engine.listCertificates and emptied before
		/// and after each listing.
		/// </summary>
		private ArrayList discoveredItems = new ArrayList();
		/// <summary>
		/// Short-lived buffer filled by loadStore during store discovery and emptied before and
		/// after each discovery.
		/// </summary>
		private ArrayList discoveredStores = new ArrayList();
		/// <summary>
		/// True for every mode other than 1. In this mode loadItem skips entries without a private
		/// key, and the PEM browse filter offers private key files.
		/// </summary>
		private bool privateMode = false;

		private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;

		#endregion

		#region Constructor

		public CertificateSelectorForm() : this(1)
		{
		}

		/// <summary>
		/// Mode 1 is the public key or certificate picker. Any other mode removes the certificate
		/// and SSH tabs. Mode 3 also removes the PEM, PFX and user tabs, which leaves only the
		/// system store tab.
		/// </summary>
		public CertificateSelectorForm(int mode)
		{
			privateMode = (mode != 1);

			InitializeComponent();
			engine = new CertificateRequest(this, this);
			userAccounts = new UserAccountManager();

			if (privateMode)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				tabMain.TabPages.Remove(this.PageCER);
				tabMain.TabPages.Remove(this.PageSSHPublic);

				if (mode == 3) // Private Key (System Certificate Stores Only)
				{
					tabMain.TabPages.Remove(PagePEM);
					tabMain.TabPages.Remove(this.PagePFX);
					tabMain.TabPages.Remove(this.PageUser);
				}

				tabMain.SelectedTab = PageSystem;
			}
			else
			{
				tabMain.SelectedTab = this.PageUser;
			}

			// Called by hand because assigning SelectedTab raises no event when that tab is
			// already selected. PageSystem is index 0, so choosing it at start would otherwise
			// leave its store list empty.
			this.tabMain_SelectedIndexChanged(null, null);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.bOk = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bUserChange = new System.Windows.Forms.Button();
			this.bCreate = new System.Windows.Forms.Button();
			this.lblUsername = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabMain = new System.Windows.Forms.TabControl();
			this.PageUser = new System.Windows.Forms.TabPage();
			this.grpUserLogin = new System.Windows.Forms.GroupBox();
			this.grpUserCerts = new System.Windows.Forms.GroupBox();
			this.listUserCert = new System.Windows.Forms.ListView();
			this.headUSubject = new System.Windows.Forms.ColumnHeader();
			this.headUIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.headUExpiration = new System.Windows.Forms.ColumnHeader();
			this.grpUserStore = new System.Windows.Forms.GroupBox();
			this.cmbUserStore = new System.Windows.Forms.ComboBox();
			this.PageSystem = new System.Windows.Forms.TabPage();
			this.grpCerts = new System.Windows.Forms.GroupBox();
			this.listSysCert = new System.Windows.Forms.ListView();
			this.headSuject = new System.Windows.Forms.ColumnHeader();
			this.headIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.headExpiration = new System.Windows.Forms.ColumnHeader();
			this.grpStore = new System.Windows.Forms.GroupBox();
			this.cmbSysStore = new System.Windows.Forms.ComboBox();
			this.PagePFX = new System.Windows.Forms.TabPage();
			this.grpPFX = new System.Windows.Forms.GroupBox();
			this.tbPFXFile = new System.Windows.Forms.TextBox();
			this.bPFXBrowse = new System.Windows.Forms.Button();
			this.lblPFXFile = new System.Windows.Forms.Label();
			this.grpPFXCerts = new System.Windows.Forms.GroupBox();
			this.listPFXCert = new System.Windows.Forms.ListView();
			this.headPSubject = new System.Windows.Forms.ColumnHeader();
			this.headPIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.headPExpiration = new System.Windows.Forms.ColumnHeader();
			this.lblPFXPassword = new System.Windows.Forms.Label();
			this.tbPFXPassword = new System.Windows.Forms.TextBox();
			this.bPFXOpen = new System.Windows.Forms.Button();
			this.PagePEM = new System.Windows.Forms.TabPage();
			this.grpPEMLoad = new System.Windows.Forms.GroupBox();
			this.lblPEMPassword = new System.Windows.Forms.Label();
			this.tbPEMPassword = new System.Windows.Forms.TextBox();
			this.lblPEMFile = new System.Windows.Forms.Label();
			this.tbPEMFile = new System.Windows.Forms.TextBox();
			this.bPEMOpen = new System.Windows.Forms.Button();
			this.bPEMBrowse = new System.Windows.Forms.Button();
			this.grpPEMKeyText = new System.Windows.Forms.GroupBox();
			this.tbPEMKey = new System.Windows.Forms.TextBox();
			this.PageCER = new System.Windows.Forms.TabPage();
			this.grpCERFile = new System.Windows.Forms.GroupBox();
			this.tbCERFile = new System.Windows.Forms.TextBox();
			this.bCERBrowse = new System.Windows.Forms.Button();
			this.bCEROpen = new System.Windows.Forms.Button();
			this.grpCERKey = new System.Windows.Forms.GroupBox();
			this.tbCERKey = new System.Windows.Forms.TextBox();
			this.PageSSHPublic = new System.Windows.Forms.TabPage();
			this.grpSSHKey = new System.Windows.Forms.GroupBox();
			this.tbSSHKey = new System.Windows.Forms.TextBox();
			this.grpSSHLoad = new System.Windows.Forms.GroupBox();
			this.tbSSHFile = new System.Windows.Forms.TextBox();
			this.bSSHOpen = new System.Windows.Forms.Button();
			this.bSSHBrowse = new System.Windows.Forms.Button();
			this.tabMain.SuspendLayout();
			this.PageUser.SuspendLayout();
			this.grpUserLogin.SuspendLayout();
			this.grpUserCerts.SuspendLayout();
			this.grpUserStore.SuspendLayout();
			this.PageSystem.SuspendLayout();
			this.grpCerts.SuspendLayout();
			this.grpStore.SuspendLayout();
			this.PagePFX.SuspendLayout();
			this.grpPFXCerts.SuspendLayout();
			this.grpPFX.SuspendLayout();
			this.PagePEM.SuspendLayout();
			this.grpPEMLoad.SuspendLayout();
			this.grpPEMKeyText.SuspendLayout();
			this.PageCER.SuspendLayout();
			this.grpCERFile.SuspendLayout();
			this.grpCERKey.SuspendLayout();
			this.PageSSHPublic.SuspendLayout();
			this.grpSSHKey.SuspendLayout();
			this.SuspendLayout();
		
			this.bOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOk.Location = new System.Drawing.Point(444, 334);
			this.bOk.Name = "bOk";
			this.bOk.Size = new System.Drawing.Size(75, 23);
			this.bOk.TabIndex = 5;
			this.bOk.Text = "OK";
			this.bOk.Enabled = false;

			this.bCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(525, 334);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "Cancel";

			this.bClear.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.bClear.Location = new System.Drawing.Point(12, 334);
			this.bClear.Name = "bClear";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 6;
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			this.bClear.Enabled = false;

			this.bCreate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.bCreate.Location = new System.Drawing.Point(93, 334);
			this.bCreate.Name = "bCreate";
			this.bCreate.Size = new System.Drawing.Size(125, 23);
			this.bCreate.TabIndex = 6;
			this.bCreate.Text = "Create New Certificate";
			this.bCreate.Click += new System.EventHandler(this.bCreate_Click);

			this.tabMain.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.tabMain.Controls.Add(this.PageSystem);
			this.tabMain.Controls.Add(this.PageUser);
			this.tabMain.Controls.Add(this.PagePFX);
			this.tabMain.Controls.Add(this.PagePEM);
			this.tabMain.Controls.Add(this.PageCER);
			this.tabMain.Controls.Add(this.PageSSHPublic);
			this.tabMain.Location = new System.Drawing.Point(12, 12);
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			this.tabMain.Size = new System.Drawing.Size(588, 316);
			this.tabMain.TabIndex = 7;
			this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
		
			// 
			// tabPageSystemStore
			// 
			this.PageSystem.Controls.Add(this.grpCerts);
			this.PageSystem.Controls.Add(this.grpStore);
			this.PageSystem.Location = new System.Drawing.Point(4, 22);
			this.PageSystem.Name = "PageSystem";
			this.PageSystem.Size = new System.Drawing.Size(580, 290);
			this.PageSystem.TabIndex = 0;
			this.PageSystem.Text = "System Store";
			// 
			// grpCerts
			// 
			this.grpCerts.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpCerts.Controls.Add(this.listSysCert);
			this.grpCerts.Location = new System.Drawing.Point(3, 55);
			this.grpCerts.Name = "grpCerts";
			this.grpCerts.Size = new System.Drawing.Size(574, 232);
			this.grpCerts.TabIndex = 1;
			this.grpCerts.TabStop = false;
			this.grpCerts.Text = "Certificates";
			// 
			// listSysCert
			// 
			this.listSysCert.AllowColumnReorder = true;
			this.listSysCert.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.listSysCert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{
																						  this.headSuject,
																						  this.headIssuedBy,
																						  this.headExpiration});
			this.listSysCert.Location = new System.Drawing.Point(6, 19);
			this.listSysCert.Name = "listSysCert";
			this.listSysCert.MultiSelect = false;
			this.listSysCert.HideSelection = false;
			this.listSysCert.FullRowSelect = true;
			this.listSysCert.Size = new System.Drawing.Size(562, 207);
			this.listSysCert.TabIndex = 0;
			this.listSysCert.View = System.Windows.Forms.View.Details;
			this.listSysCert.Click += new System.EventHandler(this.listSelectCert_Click);
			// 
			// headSuject
			// 
			this.headSuject.Text = "Issued To";
			this.headSuject.Width = 204;
			// 
			// headIssuedBy
			// 
			this.headIssuedBy.Text = "Issued By";
			this.headIssuedBy.Width = 204;
			// 
			// headExpiration
			// 
			this.headExpiration.Text = "Expiration Date";
			this.headExpiration.Width = 150;
			// 
			// grpStore
			// 
			this.grpStore.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpStore.Controls.Add(this.cmbSysStore);
			this.grpStore.Location = new System.Drawing.Point(3, 3);
			this.grpStore.Name = "grpStore";
			this.grpStore.Size = new System.Drawing.Size(574, 46);
			this.grpStore.TabIndex = 0;
			this.grpStore.TabStop = false;
			this.grpStore.Text = "Store";
			// 
			// cmbSysStore
			// 
			this.cmbSysStore.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.cmbSysStore.Location = new System.Drawing.Point(6, 19);
			this.cmbSysStore.Name = "cmbSysStore";
			this.cmbSysStore.Size = new System.Drawing.Size(562, 21);
			this.cmbSysStore.TabIndex = 0;
			this.cmbSysStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSysStore.SelectedIndexChanged += new System.EventHandler(this.cmbSysStore_SelectedIndexChanged);
			// 
			// tabPageUser
			// 
			this.PageUser.Controls.Add(this.grpUserLogin);
			this.PageUser.Controls.Add(this.grpUserCerts);
			this.PageUser.Controls.Add(this.grpUserStore);
			this.PageUser.Location = new System.Drawing.Point(4, 22);
			this.PageUser.Name = "PageUser";
			this.PageUser.Size = new System.Drawing.Size(580, 290);
			this.PageUser.TabIndex = 1;
			this.PageUser.Text = "User Store";
			// 
			// grpUserLogin
			// 
			this.grpUserLogin.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.grpUserLogin.Controls.Add(this.lblUsername);
			this.grpUserLogin.Controls.Add(this.bUserChange);
			this.grpUserLogin.Location = new System.Drawing.Point(329, 3);
			this.grpUserLogin.Name = "grpUserLogin";
			this.grpUserLogin.Size = new System.Drawing.Size(248, 46);
			this.grpUserLogin.TabIndex = 1;
			this.grpUserLogin.TabStop = false;
			this.grpUserLogin.Text = "User Account";
			// 
			// lblUsername
			// 
			this.lblUsername.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.lblUsername.Location = new System.Drawing.Point(6, 22);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(155, 18);
			this.lblUsername.TabIndex = 0;
			this.lblUsername.Text = "Current User";
			// 
			// bUserChange
			// 
			this.bUserChange.Location = new System.Drawing.Point(167, 17);
			this.bUserChange.Name = "bUserChange";
			this.bUserChange.Size = new System.Drawing.Size(75, 23);
			this.bUserChange.TabIndex = 1;
			this.bUserChange.Text = "Change...";
			this.bUserChange.Click += new System.EventHandler(this.bUserChange_Click);
			// 
			// grpUserCerts
			// 
			this.grpUserCerts.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpUserCerts.Controls.Add(this.listUserCert);
			this.grpUserCerts.Location = new System.Drawing.Point(3, 55);
			this.grpUserCerts.Name = "grpUserCerts";
			this.grpUserCerts.Size = new System.Drawing.Size(574, 232);
			this.grpUserCerts.TabIndex = 2;
			this.grpUserCerts.TabStop = false;
			this.grpUserCerts.Text = "Certificates";
			// 
			// listUserCert
			// 
			this.listUserCert.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.listUserCert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{
																						  this.headUSubject,
																						  this.headUIssuedBy,
																						  this.headUExpiration});
			this.listUserCert.Location = new System.Drawing.Point(6, 19);
			this.listUserCert.Name = "listUserCert";
			this.listUserCert.MultiSelect = false;
			this.listUserCert.HideSelection = false;
			this.listUserCert.FullRowSelect = true;
			this.listUserCert.Size = new System.Drawing.Size(562, 207);
			this.listUserCert.TabIndex = 0;
			this.listUserCert.View = System.Windows.Forms.View.Details;
			this.listUserCert.Click += new System.EventHandler(this.listSelectCert_Click);
			// 
			// headUSubject
			// 
			this.headUSubject.Text = "Issued To";
			this.headUSubject.Width = 204;
			// 
			// headUIssuedBy
			// 
			this.headUIssuedBy.Text = "Issued By";
			this.headUIssuedBy.Width = 204;
			// 
			// headUExpiration
			// 
			this.headUExpiration.Text = "Expiration Date";
			this.headUExpiration.Width = 150;
			// 
			// grpUserStore
			// 
			this.grpUserStore.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpUserStore.Controls.Add(this.cmbUserStore);
			this.grpUserStore.Location = new System.Drawing.Point(3, 3);
			this.grpUserStore.Name = "grpUserStore";
			this.grpUserStore.Size = new System.Drawing.Size(320, 46);
			this.grpUserStore.TabIndex = 0;
			this.grpUserStore.TabStop = false;
			this.grpUserStore.Text = "Store";
			// 
			// cmbUserStore
			// 
			this.cmbUserStore.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.cmbUserStore.Location = new System.Drawing.Point(6, 19);
			this.cmbUserStore.Name = "cmbUserStore";
			this.cmbUserStore.Size = new System.Drawing.Size(308, 21);
			this.cmbUserStore.TabIndex = 0;
			this.cmbUserStore.SelectedIndexChanged += new System.EventHandler(this.cmbUserStore_SelectedIndexChanged);
			// 
			// tabPagePFX
			// 
			this.PagePFX.Controls.Add(this.grpPFXCerts);
			this.PagePFX.Controls.Add(this.grpPFX);
			this.PagePFX.Location = new System.Drawing.Point(4, 22);
			this.PagePFX.Name = "PagePFX";
			this.PagePFX.Size = new System.Drawing.Size(580, 290);
			this.PagePFX.TabIndex = 2;
			this.PagePFX.Text = "PFX Store";
			// 
			// grpPFXCerts
			// 
			this.grpPFXCerts.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpPFXCerts.Controls.Add(this.listPFXCert);
			this.grpPFXCerts.Location = new System.Drawing.Point(3, 83);
			this.grpPFXCerts.Name = "grpPFXCerts";
			this.grpPFXCerts.Size = new System.Drawing.Size(574, 204);
			this.grpPFXCerts.TabIndex = 1;
			this.grpPFXCerts.TabStop = false;
			this.grpPFXCerts.Text = "Certificates";
			// 
			// listPFXCert
			// 
			this.listPFXCert.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.listPFXCert.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]{
																						  this.headPSubject,
																						  this.headPIssuedBy,
																						  this.headPExpiration});
			this.listPFXCert.Location = new System.Drawing.Point(6, 19);
			this.listPFXCert.Name = "listPFXCert";
			this.listPFXCert.MultiSelect = false;
			this.listPFXCert.HideSelection = false;
			this.listPFXCert.FullRowSelect = true;
			this.listPFXCert.Size = new System.Drawing.Size(562, 179);
			this.listPFXCert.TabIndex = 0;
			this.listPFXCert.View = System.Windows.Forms.View.Details;
			this.listPFXCert.Click += new System.EventHandler(this.listSelectCert_Click);
			// 
			// headPSubject
			// 
			this.headPSubject.Text = "Issued To";
			this.headPSubject.Width = 204;
			// 
			// headPIssuedBy
			// 
			this.headPIssuedBy.Text = "Issued By";
			this.headPIssuedBy.Width = 204;
			// 
			// headPExpiration
			// 
			this.headPExpiration.Text = "Expiration Date";
			this.headPExpiration.Width = 150;
			// 
			// grpPFX
			// 
			this.grpPFX.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpPFX.Controls.Add(this.lblPFXPassword);
			this.grpPFX.Controls.Add(this.tbPFXFile);
			this.grpPFX.Controls.Add(this.tbPFXPassword);
			this.grpPFX.Controls.Add(this.bPFXBrowse);
			this.grpPFX.Controls.Add(this.lblPFXFile);
			this.grpPFX.Controls.Add(this.bPFXOpen);
			this.grpPFX.Location = new System.Drawing.Point(3, 3);
			this.grpPFX.Name = "grpPFX";
			this.grpPFX.Size = new System.Drawing.Size(574, 74);
			this.grpPFX.TabIndex = 0;
			this.grpPFX.TabStop = false;
			this.grpPFX.Text = "PFX File";
			// 
			// tbPFXFile
			// 
			this.tbPFXFile.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.tbPFXFile.Location = new System.Drawing.Point(132, 18);
			this.tbPFXFile.Name = "tbPFXFile";
			this.tbPFXFile.Size = new System.Drawing.Size(355, 20);
			this.tbPFXFile.TabIndex = 1;
			// 
			// bPFXOpen
			// 
			this.bPFXOpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
			this.bPFXOpen.Name = "bPFXOpen";
			this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
			this.bPFXOpen.TabIndex = 5;
			this.bPFXOpen.Text = "Open";
			this.bPFXOpen.Click += new System.EventHandler(this.bOpenFile_Click);
			// 
			// bPFXBrowse
			// 
			this.bPFXBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPFXBrowse.Name = "bPFXBrowse";
			this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPFXBrowse.TabIndex = 2;
			this.bPFXBrowse.Text = "Browse...";
			this.bPFXBrowse.Click += new System.EventHandler(this.bOpenFileBrowse_Click);
			// 
			// lblPFXFile
			// 
			this.lblPFXFile.Location = new System.Drawing.Point(6, 21);
			this.lblPFXFile.Name = "lblPFXFile";
			this.lblPFXFile.Size = new System.Drawing.Size(120, 13);
			this.lblPFXFile.TabIndex = 0;
			this.lblPFXFile.Text = "PFX File Location:";
			// 
			// lblPFXPassword
			// 
			this.lblPFXPassword.Location = new System.Drawing.Point(6, 50);
			this.lblPFXPassword.Name = "lblPFXPassword";
			this.lblPFXPassword.Size = new System.Drawing.Size(120, 13);
			this.lblPFXPassword.TabIndex = 3;
			this.lblPFXPassword.Text = "Password (Optional):";
			// 
			// tbPFXPassword
			// 
			this.tbPFXPassword.Location = new System.Drawing.Point(132, 47);
			this.tbPFXPassword.Name = "tbPFXPassword";
			this.tbPFXPassword.PasswordChar = '*';
			this.tbPFXPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPFXPassword.TabIndex = 4;

			// 
			// tabPagePEM
			// 
			this.PagePEM.Controls.Add(this.grpPEMLoad);
			this.PagePEM.Controls.Add(this.grpPEMKeyText);
			this.PagePEM.Location = new System.Drawing.Point(4, 22);
			this.PagePEM.Name = "PagePEM";
			this.PagePEM.Size = new System.Drawing.Size(580, 290);
			this.PagePEM.TabIndex = 3;
			this.PagePEM.Text = "PEM";
			// 
			// grpPEMLoad
			// 
			this.grpPEMLoad.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpPEMLoad.Controls.Add(this.lblPEMPassword);
			this.grpPEMLoad.Controls.Add(this.tbPEMPassword);
			this.grpPEMLoad.Controls.Add(this.lblPEMFile);
			this.grpPEMLoad.Controls.Add(this.bPEMOpen);
			this.grpPEMLoad.Controls.Add(this.tbPEMFile);
			this.grpPEMLoad.Controls.Add(this.bPEMBrowse);
			this.grpPEMLoad.Location = new System.Drawing.Point(3, 3);
			this.grpPEMLoad.Name = "grpPEMLoad";
			this.grpPEMLoad.Size = new System.Drawing.Size(574, 74);
			this.grpPEMLoad.TabIndex = 0;
			this.grpPEMLoad.TabStop = false;
			this.grpPEMLoad.Text = "PEM File";
			// 
			// lblPEMPassword
			// 
			this.lblPEMPassword.Location = new System.Drawing.Point(6, 50);
			this.lblPEMPassword.Name = "lblPEMPassword";
			this.lblPEMPassword.Size = new System.Drawing.Size(120, 13);
			this.lblPEMPassword.TabIndex = 3;
			this.lblPEMPassword.Text = "Password (Optional):";
			// 
			// tbPEMPassword
			// 
			this.tbPEMPassword.Location = new System.Drawing.Point(132, 47);
			this.tbPEMPassword.Name = "tbPEMPassword";
			this.tbPEMPassword.PasswordChar = '*';
			this.tbPEMPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPEMPassword.TabIndex = 4;
			// 
			// lblPEMFile
			// 
			this.lblPEMFile.Location = new System.Drawing.Point(6, 21);
			this.lblPEMFile.Name = "lblPEMFile";
			this.lblPEMFile.Size = new System.Drawing.Size(120, 13);
			this.lblPEMFile.TabIndex = 0;
			this.lblPEMFile.Text = "PEM File Location:";
			// 
			// tbPEMFile
			// 
			this.tbPEMFile.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.tbPEMFile.Location = new System.Drawing.Point(132, 18);
			this.tbPEMFile.Name = "tbPEMFile";
			this.tbPEMFile.Size = new System.Drawing.Size(355, 20);
			this.tbPEMFile.TabIndex = 1;
			// 
			// bPEMOpen
			// 
			this.bPEMOpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
			this.bPEMOpen.Name = "bPEMOpen";
			this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
			this.bPEMOpen.TabIndex = 5;
			this.bPEMOpen.Text = "Open";
			this.bPEMOpen.Click += new System.EventHandler(this.bOpenFile_Click);
			// 
			// bPEMBrowse
			// 
			this.bPEMBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPEMBrowse.Name = "bPEMBrowse";
			this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPEMBrowse.TabIndex = 2;
			this.bPEMBrowse.Text = "Browse...";
			this.bPEMBrowse.Click += new System.EventHandler(this.bOpenFileBrowse_Click);
			// 
			// grpPEMKeyText
			// 
			this.grpPEMKeyText.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpPEMKeyText.Controls.Add(this.tbPEMKey);
			this.grpPEMKeyText.Location = new System.Drawing.Point(3, 83);
			this.grpPEMKeyText.Name = "grpPEMKeyText";
			this.grpPEMKeyText.Size = new System.Drawing.Size(574, 204);
			this.grpPEMKeyText.TabIndex = 1;
			this.grpPEMKeyText.TabStop = false;
			this.grpPEMKeyText.Text = "PEM-Encoded Key";
			// 
			// tbPEMKey
			// 
			this.tbPEMKey.Font = new System.Drawing.Font("Courier New", 8.25f, FontStyle.Regular);
			this.tbPEMKey.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.tbPEMKey.Location = new System.Drawing.Point(6, 19);
			this.tbPEMKey.Multiline = true;
			this.tbPEMKey.Name = "tbPEMKey";
			this.tbPEMKey.ScrollBars = ScrollBars.Both;
			this.tbPEMKey.Size = new System.Drawing.Size(562, 179);
			this.tbPEMKey.TabIndex = 0;
			// 
			// tabPageCER
			// 
			this.PageCER.Controls.Add(this.grpCERFile);
			this.PageCER.Controls.Add(this.grpCERKey);
			this.PageCER.Location = new System.Drawing.Point(4, 22);
			this.PageCER.Name = "PageCER";
			this.PageCER.Size = new System.Drawing.Size(580, 290);
			this.PageCER.TabIndex = 4;
			this.PageCER.Text = "Public Key / Certificate";
			// 
			// grpCERFile
			// 
			this.grpCERFile.Anchor = System.Windows.Forms.AnchorStyles.Top |
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpCERFile.Controls.Add(this.tbCERKey);
			this.grpCERFile.Location = new System.Drawing.Point(3, 55);
			this.grpCERFile.Name = "grpCERFile";
			this.grpCERFile.Size = new System.Drawing.Size(574, 232);
			this.grpCERFile.TabIndex = 1;
			this.grpCERFile.TabStop = false;
			this.grpCERFile.Text = "Public Key Data";
			// 
			// tbCERKey
			// 
			this.tbCERKey.Font = new System.Drawing.Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.tbCERKey.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.tbCERKey.Location = new System.Drawing.Point(6, 19);
			this.tbCERKey.Multiline = true;
			this.tbCERKey.Name = "tbCERKey";
			this.tbCERKey.ScrollBars = ScrollBars.Both;
			this.tbCERKey.Size = new System.Drawing.Size(562, 207);
			this.tbCERKey.TabIndex = 0;
			this.tbCERKey.ModifiedChanged += new System.EventHandler(tbCerKeyText_ModifiedChanged);
			// 
			// grpCERKey
			// 
			this.grpCERKey.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpCERKey.Controls.Add(this.bCEROpen);
			this.grpCERKey.Controls.Add(this.tbCERFile);
			this.grpCERKey.Controls.Add(this.bCERBrowse);
			this.grpCERKey.Location = new System.Drawing.Point(3, 3);
			this.grpCERKey.Name = "grpCERKey";
			this.grpCERKey.Size = new System.Drawing.Size(574, 46);
			this.grpCERKey.TabIndex = 0;
			this.grpCERKey.TabStop = false;
			this.grpCERKey.Text = "Public Key";
			// 
			// bCEROpen
			// 
			this.bCEROpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bCEROpen.Location = new System.Drawing.Point(493, 17);
			this.bCEROpen.Name = "bCEROpen";
			this.bCEROpen.Size = new System.Drawing.Size(75, 23);
			this.bCEROpen.TabIndex = 2;
			this.bCEROpen.Text = "Open";
			this.bCEROpen.Click += new System.EventHandler(this.bOpenFile_Click);
			// 
			// tbCERFile
			// 
			this.tbCERFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tbCERFile.Location = new System.Drawing.Point(6, 19);
			this.tbCERFile.Name = "tbCERFile";
			this.tbCERFile.Size = new System.Drawing.Size(400, 20);
			this.tbCERFile.TabIndex = 0;
			// 
			// bCERBrowse
			// 
			this.bCERBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bCERBrowse.Location = new System.Drawing.Point(412, 17);
			this.bCERBrowse.Name = "bCERBrowse";
			this.bCERBrowse.Size = new System.Drawing.Size(75, 23);
			this.bCERBrowse.TabIndex = 1;
			this.bCERBrowse.Text = "Browse...";
			this.bCERBrowse.Click += new System.EventHandler(this.bOpenFileBrowse_Click);
			// 
			// tabPageSSHPublic
			// 
			this.PageSSHPublic.Controls.Add(this.grpSSHLoad);
			this.PageSSHPublic.Controls.Add(this.grpSSHKey);
			this.PageSSHPublic.Location = new System.Drawing.Point(4, 22);
			this.PageSSHPublic.Name = "PageSSHPublic";
			this.PageSSHPublic.Size = new System.Drawing.Size(580, 290);
			this.PageSSHPublic.TabIndex = 5;
			this.PageSSHPublic.Text = "SSH Public Key";
			// 
			// grpSSHKey
			// 
			this.grpSSHKey.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpSSHKey.Controls.Add(this.tbSSHKey);
			this.grpSSHKey.Location = new System.Drawing.Point(3, 55);
			this.grpSSHKey.Name = "grpSSHKey";
			this.grpSSHKey.Size = new System.Drawing.Size(574, 232);
			this.grpSSHKey.TabIndex = 1;
			this.grpSSHKey.TabStop = false;
			this.grpSSHKey.Text = "SSH Public Key Data";
			// 
			// tbSSHKey
			// 
			this.tbSSHKey.Font = new System.Drawing.Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.tbSSHKey.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.tbSSHKey.Location = new System.Drawing.Point(6, 19);
			this.tbSSHKey.Multiline = true;
			this.tbSSHKey.Name = "tbSSHKey";
			this.tbSSHKey.ScrollBars = ScrollBars.Both;
			this.tbSSHKey.Size = new System.Drawing.Size(562, 207);
			this.tbSSHKey.TabIndex = 0;
			this.tbSSHKey.ModifiedChanged += new System.EventHandler(this.tbSSHKey_ModifiedChanged);
			// 
			// grpSSHLoad
			// 
			this.grpSSHLoad.Anchor = System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Left | 
				System.Windows.Forms.AnchorStyles.Right;
			this.grpSSHLoad.Controls.Add(this.bSSHOpen);
			this.grpSSHLoad.Controls.Add(this.tbSSHFile);
			this.grpSSHLoad.Controls.Add(this.bSSHBrowse);
			this.grpSSHLoad.Location = new System.Drawing.Point(3, 3);
			this.grpSSHLoad.Name = "grpSSHLoad";
			this.grpSSHLoad.Size = new System.Drawing.Size(574, 46);
			this.grpSSHLoad.TabIndex = 0;
			this.grpSSHLoad.TabStop = false;
			this.grpSSHLoad.Text = "SSH Public Key";
			// 
			// bSSHOpen
			// 
			this.bSSHOpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bSSHOpen.Location = new System.Drawing.Point(493, 17);
			this.bSSHOpen.Name = "bSSHOpen";
			this.bSSHOpen.Size = new System.Drawing.Size(75, 23);
			this.bSSHOpen.TabIndex = 2;
			this.bSSHOpen.Text = "Open";
			this.bSSHOpen.Click += new System.EventHandler(this.bOpenFile_Click);
			// 
			// tbSSHFile
			// 
			this.tbSSHFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tbSSHFile.Location = new System.Drawing.Point(6, 19);
			this.tbSSHFile.Name = "tbSSHFile";
			this.tbSSHFile.Size = new System.Drawing.Size(400, 20);
			this.tbSSHFile.TabIndex = 0;
			// 
			// bSSHBrowse
			// 
			this.bSSHBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.bSSHBrowse.Location = new System.Drawing.Point(412, 17);
			this.bSSHBrowse.Name = "bSSHBrowse";
			this.bSSHBrowse.Size = new System.Drawing.Size(75, 23);
			this.bSSHBrowse.TabIndex = 1;
			this.bSSHBrowse.Text = "Browse...";
			this.bSSHBrowse.Click += new System.EventHandler(this.bOpenFileBrowse_Click);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.bOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.tabMain);
			this.Controls.Add(this.bOk);
			this.Controls.Add(this.bCreate);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tabMain.ResumeLayout(false);
			this.PageUser.ResumeLayout(false);
			this.grpUserLogin.ResumeLayout(false);
			this.grpUserCerts.ResumeLayout(false);
			this.grpUserStore.ResumeLayout(false);
			this.PageSystem.ResumeLayout(false);
			this.grpCerts.ResumeLayout(false);
			this.grpStore.ResumeLayout(false);
			this.PagePFX.ResumeLayout(false);
			this.grpPFXCerts.ResumeLayout(false);
			this.grpPFX.ResumeLayout(false);
			this.grpPFX.PerformLayout();
			this.PagePEM.ResumeLayout(false);
			this.grpPEMLoad.ResumeLayout(false);
			this.grpPEMLoad.PerformLayout();
			this.grpPEMKeyText.ResumeLayout(false);
			this.grpPEMKeyText.PerformLayout();
			this.PageCER.ResumeLayout(false);
			this.grpCERFile.ResumeLayout(false);
			this.grpCERFile.PerformLayout();
			this.grpCERKey.ResumeLayout(false);
			this.grpCERKey.PerformLayout();
			this.PageSSHPublic.ResumeLayout(false);
			this.grpSSHKey.ResumeLayout(false);
			this.grpSSHKey.PerformLayout();
			this.grpSSHLoad.ResumeLayout(false);
			this.grpSSHLoad.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		#region Events

		/// <summary>
		/// Clears the selection in the three certificate lists and drops cert. The PEM, certificate
		/// and SSH text boxes keep their text, and OK keeps its current state.
		/// </summary>
		private void bClear_Click(Object sender, EventArgs e)
		{
			this.listSysCert.SelectedItems.Clear();
			this.listUserCert.SelectedItems.Clear();
			this.listPFXCert.SelectedItems.Clear();
			this.cert = null;
			this.bClear.Enabled = false;
		}

		/// <summary>
		/// Each tab switch disables OK until the new tab makes a selection. The system and user
		/// tabs rediscover their stores on every visit. Selecting the first store then lists its
		/// certificates and selects the first one.
		/// </summary>
		private void tabMain_SelectedIndexChanged(Object sender, EventArgs e)
		{
			this.bOk.Enabled = false;
			this.bCreate.Visible = false;
			if (this.tabMain.SelectedTab == this.PageSystem)
			{
				this.bCreate.Visible = true;
				this.loadStoreFiles(1, this.cmbSysStore);
			}
			else if (this.tabMain.SelectedTab == this.PageUser)
			{
				this.loadUser();
			}
		}

		void ICertificateSink.loadPrivateKey(byte[] privateKey, string privateKeyUsage, string privateKeyName, string privateKeyPassword, int privateKeyFormat, int privateKeyLocation)
		{
		}

		/// <summary>
		/// Reached once per certificate during engine.listCertificates. The entry is built from the
		/// engine's current location, store location and storage name, plus the usage string. In
		/// private mode, entries without a private key are dropped.
		/// </summary>
		void ICertificateSink.loadItem(byte[] privateKey, string privateKeyUsage, string privateKeyName, string privateKeyPassword, bool hasPrivateKey)
		{

			// Only allow Private Key entries in private mode
			if (!privateMode || hasPrivateKey)
			{
				this.discoveredItems.Add(new CertificateEntry(
					this.engine.getCurrentLocation(), 
					this.engine.getStoreLocation(), 
					this.engine.getStorageName(), 
					privateKeyUsage));
			}
		}

		void ICertificateSink.loadAlias(string alias, int itemType, string storageName, int storageLevel)
		{
		}

		void ICertificateSink.setProgressLabel(int progress, string name)
		{
		}

		/// <summary>
		/// Reached once per store name during discoverUserStores or discoverSystemStores.
		/// </summary>
		void ICertificateSink.loadStore(string storeName)
		{
			this.discoveredStores.Add(storeName);
		}

		#region Accessors

		protected CertificateEntry CurrentCertificate()
		{
			return this.cert;
		}

		/// <summary>
		/// Works in two passes. The first picks the tab and runs the tab handler, which repopulates
		/// the store combos and disables OK. Only then does the second pass restore the combo, file
		/// and list selection. If the two passes were swapped, the handler would overwrite the
		/// restored selection. A null state shows the system tab. Any failure is reported in a
		/// message box and the form stays open.
		/// </summary>
		protected void ShowCertificate(CertificateEntry state)
		{
			try
			{
				if (state != null)
				{
					switch (state.getStorageLevel())
					{
						case 0:
							this.tabMain.SelectedTab = this.PageUser;
							break;

						case 1:
							this.tabMain.SelectedTab = this.PageSystem;
							break;

						case 2:
							this.tabMain.SelectedTab = this.PagePFX;
							break;

						case 6:
							this.tabMain.SelectedTab = this.PagePEM;
							break;

						case 8:
						case 9:
							this.tabMain.SelectedTab = this.PageCER;
							break;
                    
						case 10:
							this.tabMain.SelectedTab = this.PageSSHPublic;
							break;

						default:
							break;
					}
				}
				else
				{
					this.tabMain.SelectedTab = this.PageSystem;
				}

				this.tabMain_SelectedIndexChanged(null, null);

				if (state != null)
				{
					switch (state.getStorageLevel())
					{
						case 0:
							// Selecting the combo item fires cmbUserStore_SelectedIndexChanged,
							// which relists that store before loadList marks the matching subject.
							this.cmbUserStore.SelectedItem = CertificateUtils.getKeyValue(state.getFileLocation());
							this.loadList(this.listUserCert, state);
							break;

						case 1:
							this.cmbSysStore.SelectedItem = CertificateUtils.getKeyValue(state.getFileLocation());
							this.loadList(this.listSysCert, state);
							break;

						case 2:
							this.tbPFXFile.Text = CertificateUtils.getKeyValue(state.getFileLocation());
							this.tbPFXPassword.Text = state.getStorePassword();
							// Unlike the store tabs, the PFX file is reopened with its saved
							// password and listed here explicitly before the selection is
							// restored.
							this.openStore(2, this.tbPFXFile.Text, this.tbPFXPassword.Text);
							this.loadCertificates(this.listPFXCert);
							this.loadList(this.listPFXCert, state);
							break;

						case 6:
							this.loadKeyForm(state);
							break;

						case 8:
						case 9:
							this.loadCertificateForm(state);
							break;
                    
						case 10:
							this.loadPublicKeyForm(state);
							break;

						default:
							break;
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(
					this,
					e.Message,
					"Error Reloading Certificate",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		#endregion

		#region Certificate Loaders

		/// <summary>
		/// Shows "DOMAIN\name", or just the name when the domain is empty, then rediscovers the
		/// user stores.
		/// </summary>
		private void loadUser()
		{
			String domain = Environment.UserDomainName;
			String name = Environment.UserName;

			if (domain.Length > 0)
			{
				this.lblUsername.Text = domain + @"\" + name;
			}
			else
			{
				this.lblUsername.Text = name;
			}

			this.loadStoreFiles(0, this.cmbUserStore);
		}

		/// <summary>
		/// Location 0 discovers user stores and 1 discovers system stores. Any other value
		/// discovers nothing and leaves the combo empty. Setting SelectedIndex to 0 fires the
		/// combo's SelectedIndexChanged handler, which lists the certificates of the first store.
		/// </summary>
		private void loadStoreFiles(int location, ComboBox combo)
		{
			this.discoveredStores.Clear();

			// Load Stores from Certificate Store
			combo.Items.Clear();
			this.engine.setStoreLocation(location);
			switch (location)
			{
				case 0:
					this.engine.discoverUserStores();
					break;

				case 1:
					this.engine.discoverSystemStores();
					break;
			}

			
			foreach (String storeName in this.discoveredStores)
			{
				combo.Items.Add(storeName);
			}

			if (combo.Items.Count > 0)
			{
				combo.SelectedIndex = 0;
			}

			this.discoveredStores.Clear();
		}

		/// <summary>
		/// Only configures the engine's location, password and storage name. Nothing is read until
		/// loadCertificates calls listCertificates.
		/// </summary>
		private void openStore(int location, String storeName, String password)
		{
			this.engine.setStoreLocation(location);
			this.engine.setStorePassword(password);
			this.engine.setStorageName(CertificateUtils.convertBase64(storeName));
		}

		private void cmbUserStore_SelectedIndexChanged(Object sender, EventArgs e)
		{
			this.openStore(0, (String) ((ComboBox) sender).SelectedItem, "");
			this.loadCertificates(this.listUserCert);
		}

		private void cmbSysStore_SelectedIndexChanged(Object sender, EventArgs e)
		{
			this.openStore(1, (String) ((ComboBox) sender).SelectedItem, "");
			this.loadCertificates(this.listSysCert);
		}

		/// <summary>
		/// Lists whatever store was last configured through openStore, so openStore must come
		/// first. Each row shows subject, issuer and short expiry date, and keeps the
		/// CertificateEntry in Tag. The first row's subject is then selected through loadList,
		/// which also enables OK.
		/// </summary>
		private void loadCertificates(System.Windows.Forms.ListView list)
		{
			list.Items.Clear();
			list.Focus();

			// load Certificates from Store
			this.discoveredItems.Clear();
			this.engine.listCertificates();

			foreach (CertificateEntry state in this.discoveredItems)
			{
				ListViewItem item = new ListViewItem();
				item.Text = state.getSubject();
				item.SubItems.Add(state.getIssuedBy());
				// getDate throws if the engine's expiry text is not in the exact day-month-year
				// time format, and the exception leaves this loop.
				item.SubItems.Add(getDate(state.getExpiryDate()));
				item.Tag = state;
				list.Items.Add(item);
			}

			this.discoveredItems.Clear();

			if (list.Items.Count > 0)
			{
				this.loadList(list, (CertificateEntry) list.Items[0].Tag);
			}
		}

		/// <summary>
		/// Selects every row whose subject DN matches state's subject according to compareDN, and
		/// leaves cert on the last match. If nothing matches, the list ends with no selection and
		/// cert and the buttons are left unchanged. Unlike a click, this path does not pass the
		/// entry to engine.setCertificate.
		/// </summary>
		private void loadList(ListView list, CertificateEntry state)
		{
			list.SelectedItems.Clear();
			list.Focus();
			foreach (ListViewItem item in list.Items)
			{
				CertificateEntry current = (CertificateEntry) item.Tag;
				if (CertificateUtils.compareDN(state.getSubject(), current.getSubject()))
				{
					item.Selected = true;
					item.Focused = true;

					this.cert = current;
					this.bClear.Enabled = this.bOk.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Clicking blank space leaves SelectedItems empty, so the previous selection and button
		/// states stay as they were.
		/// </summary>
		private void listSelectCert_Click(Object sender, EventArgs e)
		{
			ListView list = sender as ListView;

			if ((list != null) && (list.SelectedItems.Count > 0))
			{
				this.cert = (CertificateEntry ) list.SelectedItems[0].Tag;
				this.engine.setCertificate(this.cert);
				this.bClear.Enabled = this.bOk.Enabled = true;
			}
		}

		#endregion

		#region File Loader Events

		/// <summary>
		/// The PEM browse button has no branch of its own. It is handled by the last two branches,
		/// whose filters depend on privateMode.
		/// </summary>
		private void bOpenFileBrowse_Click(Object sender, EventArgs e)
		{
			if(sender == this.bPFXBrowse)
			{
				this.openCertificate(this.tbPFXFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == this.bCERBrowse)
			{
				this.openCertificate(this.tbCERFile, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == this.bSSHBrowse)
			{
				this.openCertificate(this.tbSSHFile, "SSH Public Key Files (*)|*");
			}
			else if (privateMode)
			{
				this.openCertificate(this.tbPEMFile, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				this.openCertificate(this.tbPEMFile, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private void openCertificate(TextBox filePath, String fileFilter)
		{
			// An "All Files" choice is always appended. The text box changes only when the dialog
			// returns OK.
			openFileDialog.Filter = fileFilter + "|All Files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				filePath.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Shows the entry's key text. When the alternate location holds a value, it is appended on
		/// a new line.
		/// </summary>
		private void loadKeyForm(CertificateEntry state)
		{
			this.tbPEMFile.Text = CertificateUtils.getKeyValue(state.getFileLocation());
			this.tbPEMPassword.Text = state.getStorePassword();
			this.tbPEMKey.Text = state.getKeyText();
			String additional = CertificateUtils.getKeyValue(state.getAlterLocation());
			if (additional.Length > 0)
			{				
				this.tbPEMKey.Text += "\r\n" + additional;
			}

			this.cert = state;
			this.bClear.Enabled = this.bOk.Enabled = true;

		}

		/// <summary>
		/// ModifiedChanged fires whenever the flag flips, so only the false-to-true change caused
		/// by a user edit is handled. loadCertificateForm, and the catch below on failure, reset
		/// Modified to false so that the next edit fires again.
		/// </summary>
		private void tbCerKeyText_ModifiedChanged(Object sender, EventArgs e)
		{
			if (this.tbCERKey.Modified)
			{
				try
				{
					// interpret text as data and set it up
					string parsed = this.tbCERKey.Text;
					if (parsed.Length == 0)
					{
						this.loadCertificateForm(null);
					}
					else
					{
						this.loadCertificateForm(new CertificateEntry(CertificateUtils.convertBase64(parsed)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(
						this,
						ex.Message,
						"Error Parsing Public Key Data",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					this.tbCERKey.Modified = false;
				}
			}
		}

		/// <summary>
		/// For level 8 the file path goes in the file box and the alternate location becomes the
		/// key text. Otherwise the file box is cleared and the file location is shown as the key
		/// text. A null state disables OK and Clear.
		/// </summary>
		private void loadCertificateForm(CertificateEntry state)
		{
			if (state != null)
			{
				if (state.getStorageLevel() == 8)
				{
					this.tbCERFile.Text = CertificateUtils.getKeyValue(state.getFileLocation());
					this.tbCERKey.Text = CertificateUtils.getKeyValue(state.getAlterLocation());
				}
				else
				{
					this.tbCERFile.Text = "";
					this.tbCERKey.Text = CertificateUtils.getKeyValue(state.getFileLocation());
				}
				this.bClear.Enabled = this.bOk.Enabled = true;
			}
			else
			{
				this.bClear.Enabled = this.bOk.Enabled = false;
			}

			this.tbCERKey.Modified = false;
			this.cert = state;
		}


		/// <summary>
		/// Any exception from opening or parsing is shown in a message box, and the previous
		/// selection is kept.
		/// </summary>
		private void bOpenFile_Click(Object sender, EventArgs e)
		{
			try
			{
				if(sender == this.bPFXOpen)
				{
					this.openStore(2, this.tbPFXFile.Text, this.tbPFXPassword.Text);
					this.loadCertificates(this.listPFXCert);
				}
				else if (sender == this.bPEMOpen)
				{
					this.loadKeyForm(new CertificateEntry(
						6, this.tbPEMFile.Text, this.tbPEMPassword.Text, "*"));
				}
				else if (sender == this.bCEROpen)
				{
					this.loadCertificateForm(new CertificateEntry(this.tbCERFile.Text));
				}
				else if (sender == this.bSSHOpen)
				{
					this.loadPublicKeyForm(new CertificateEntry(
						10, this.tbSSHFile.Text, "", "*"));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(
					this,
					ex.Message,
					"Error Opening File",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Same flag handling as the certificate text box: user edits are parsed as a level 10
		/// entry, and empty text clears the selection.
		/// </summary>
		private void tbSSHKey_ModifiedChanged(Object sender, EventArgs e)
		{
			if (this.tbSSHKey.Modified)
			{
				try
				{
					// interpret text as data and set it up
					string parsed = this.tbSSHKey.Text;
					if (parsed.Length == 0)
					{
						this.loadPublicKeyForm(null);
					}
					else
					{
						this.loadPublicKeyForm(new CertificateEntry(10, CertificateUtils.convertBase64(parsed), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(
						this,
						ex.Message,
						"Error Parsing SSH Public Key Data",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					this.tbSSHKey.Modified = false;
				}
			}
		}

		/// <summary>
		/// The text box is refilled from the entry's alternate location, and Modified is reset so
		/// that the refill itself is not handled as a user edit.
		/// </summary>
		private void loadPublicKeyForm(CertificateEntry state)
		{
			if (state != null)
			{
				this.tbSSHKey.Text = CertificateUtils.getKeyValue(state.getAlterLocation());
				this.bClear.Enabled = this.bOk.Enabled = true;
			}
			else
			{
				this.bClear.Enabled = this.bOk.Enabled = false;
			}

			this.tbSSHKey.Modified = false;
			this.cert = state;
		}

		#endregion

		#region User Account

		/// <summary>
		/// After the account change succeeds, loadUser refreshes the label and the user store list.
		/// A cancelled dialog changes nothing.
		/// </summary>
		private void bUserChange_Click(Object sender, EventArgs e)
		{
			try
			{
				ChangeUserDialog dialog = new ChangeUserDialog();
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.userAccounts.changeUser(dialog.getUserName(), dialog.getPassword());
					this.loadUser();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(
					this,
					ex.Message,
					"Failed User Change",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		#endregion

		#region Certificate Creation

		private void bCreate_Click(Object sender, EventArgs e)
		{
			CertificateRequest manager;

			// Any platform with major version 5 or below is refused with instructions before
			// anything is created.
			if(System.Environment.OSVersion.Version.Major <= 5)
			{
				System.Windows.Forms.MessageBox.Show(
					"Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
				return;
			}
	
			try
			{
			// A separate request object with no sink is used here, so its callbacks never reach
			// this form's discovery buffers.
			manager = new CertificateRequest(
				null,
				new Object());
			manager.Parameters("UsePlatformSecurityAPI=false");

			manager.setCertificate(new CertificateEntry());
			manager.getCertificate().setEnhancedKeyUsage("1.3.6.1.5.5.7.3.1");
			manager.setStoreLocation(1);
			// The target store name comes from the system combo, matching store location 1.
			manager.setStorageName(CertificateUtils.enforceTextValue((String) this.cmbSysStore.SelectedItem));
			manager.setEffectiveYears(1825);
			manager.setDigestType("sha256");
			manager.RSADfromUserName("CN=MelmeTroServer", nextSerialNumber());
			manager.Parameters("UsePlatformSecurityAPI=true");
			// The refresh lists through this.engine, which the system combo's last selection
			// pointed at a system store. The new entry is then matched by subject.
			this.loadCertificates(this.listSysCert);

			if (this.listSysCert.Items.Count > 0)
			{
				this.loadList(this.listSysCert, manager.getCertificate());
			}
			}
			catch (Exception ex)
			{
				MessageBox.Show(
					this,
					ex.Message,
					"Error Creating Certificate",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Masking clears the sign bit, which gives a value from 0 to Int32.MaxValue. The modulo
		/// then maps only Int32.MaxValue to 0. For example, bytes read as -5 become 2147483643
		/// after masking and stay 2147483643 after the modulo.
		/// </summary>
		private static int nextSerialNumber()
		{
			byte[] buffer = new byte[4];
			using (RandomNumberGenerator rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(buffer);
			}
			return (BitConverter.ToInt32(buffer, 0) & Int32.MaxValue) % Int32.MaxValue;
		}

		#endregion

		#endregion

		#region Utilities

		/// <summary>
		/// Parses with the invariant culture, so month abbreviations must be English. A
		/// FormatException is thrown for any other layout. The result is formatted as a short date
		/// in the current culture.
		/// </summary>
		private static String getDate(String number)
		{
			// 24-Jun-2010 12:13:40
			String dateString = DateTime.ParseExact(number, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
			return dateString;
		}

		#endregion
	}
}
