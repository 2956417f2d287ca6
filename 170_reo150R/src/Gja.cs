/*
 * Runs a modal dialog where the user picks a certificate or key from up to six tabbed sources: a
 * system store, a user store, a PFX file, a PEM file, public key data, and an SSH public key. The
 * constructor's mode decides which tabs stay. OnTabChanged loads the store list for the shown tab,
 * and that load runs on through the combo box handlers into ListCertificates. Store names and
 * certificates that arrive through the GjM methods are collected in two buffers. LoadStoreNames
 * and ListCertificates clear those buffers, call certManager, and read them afterwards. Every path
 * that picks a non-null item sets selectedCertificate and enables OK and Clear, and the
 * Certificate property reopens the matching tab to restore an earlier choice.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Globalization;
using System.Security.Principal;

namespace reo150R
{
    /// <summary>
    /// Summary description for CertificateSelectorForm.
    /// </summary>
	internal class Gja : Form, GjM
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonCreate;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageSystemStore;
		private System.Windows.Forms.TabPage tabPageUserStore;
		private System.Windows.Forms.TabPage tabPagePfxStore;
		private System.Windows.Forms.TabPage tabPagePem;
		private System.Windows.Forms.TabPage tabPageKeyData;
		private System.Windows.Forms.TabPage tabPageSsh;
		private System.Windows.Forms.GroupBox groupBoxSystemStore;
		private System.Windows.Forms.GroupBox groupBoxSystemCertificates;
		private System.Windows.Forms.ComboBox comboBoxSystemStore;
		private System.Windows.Forms.ListView listViewSystemCertificates;
		private System.Windows.Forms.ColumnHeader columnHeaderSystemIssuedTo;
		private System.Windows.Forms.ColumnHeader columnHeaderSystemIssuedBy;
		private System.Windows.Forms.ColumnHeader columnHeaderSystemExpiration;
		private System.Windows.Forms.GroupBox groupBoxUserCertificates;
		private System.Windows.Forms.ListView listViewUserCertificates;
		private System.Windows.Forms.ColumnHeader columnHeaderUserIssuedTo;
		private System.Windows.Forms.ColumnHeader columnHeaderUserIssuedBy;
		private System.Windows.Forms.ColumnHeader columnHeaderUserExpiration;
		private System.Windows.Forms.GroupBox groupBoxUserStore;
		private System.Windows.Forms.ComboBox comboBoxUserStore;
		private System.Windows.Forms.GroupBox groupBoxUserAccount;
		private System.Windows.Forms.GroupBox groupBoxPfxCertificates;
		private System.Windows.Forms.ListView listViewPfxCertificates;
		private System.Windows.Forms.ColumnHeader columnHeaderPfxIssuedTo;
		private System.Windows.Forms.ColumnHeader columnHeaderPfxIssuedBy;
		private System.Windows.Forms.ColumnHeader columnHeaderPfxExpiration;
		private System.Windows.Forms.GroupBox groupBoxPfxFile;
		private System.Windows.Forms.Button buttonBrowsePfx;
		private System.Windows.Forms.GroupBox groupBoxPemKeyData;
		private System.Windows.Forms.TextBox textBoxPemKeyData;
		private System.Windows.Forms.TextBox textBoxPfxFile;
		private System.Windows.Forms.Button buttonOpenPfx;
		private System.Windows.Forms.GroupBox groupBoxPublicKeyData;
		private System.Windows.Forms.TextBox textBoxPublicKeyData;
		private System.Windows.Forms.GroupBox groupBoxPublicKeyFile;
		private System.Windows.Forms.Button buttonOpenPublicKey;
		private System.Windows.Forms.Button buttonBrowsePublicKey;
		private System.Windows.Forms.TextBox textBoxPublicKeyFile;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label labelUserAccount;
		private System.Windows.Forms.Button buttonChangeUser;
		private System.Windows.Forms.Label labelPfxPassword;
		private System.Windows.Forms.TextBox textBoxPfxPassword;
		private System.Windows.Forms.Label labelPfxFile;
		private System.Windows.Forms.GroupBox groupBoxPemFile;
		private System.Windows.Forms.Label labelPemPassword;
		private System.Windows.Forms.TextBox textBoxPemPassword;
		private System.Windows.Forms.Label labelPemFile;
		private System.Windows.Forms.Button buttonOpenPem;
		private System.Windows.Forms.TextBox textBoxPemFile;
		private System.Windows.Forms.Button buttonBrowsePem;
		private System.Windows.Forms.GroupBox groupBoxSshKeyData;
		private System.Windows.Forms.TextBox textBoxSshKeyData;
		private System.Windows.Forms.GroupBox groupBoxSshFile;
		private System.Windows.Forms.Button buttonOpenSsh;
		private System.Windows.Forms.Button buttonBrowseSsh;
		private System.Windows.Forms.TextBox textBoxSshFile;

		/// <summary>
		/// Parses a date string that must match dd-MMM-yyyy HH:mm:ss under the invariant culture
		/// and returns only its date part, in the current culture's short form. Any other shape
		/// throws FormatException, and ListCertificates does not catch it.
		/// </summary>
		static private string FormatDate( string sDateTime ) 
		{
			string dt = DateTime.ParseExact( sDateTime, "dd-MMM-yyyy HH:mm:ss", InvariantFormat ).ToShortDateString( );
			return dt;
		}

		/// <summary>
		/// The default mode 1 is the public key and certificate selector, with all six tabs.
		/// </summary>
		public Gja()
			: this(1)
		{
		}
		
		/// <summary>
		/// Holds the current choice, which is read and restored through Certificate; null means
		/// nothing is selected.
		/// </summary>
		private GxW selectedCertificate = null;
		private GYh certManager = null;
		private GYY userContext = null;
		/// <summary>
		/// Only GjM.a fills this buffer. ListCertificates empties it before and after turning it
		/// into list rows, so it holds nothing between listings.
		/// </summary>
		private ArrayList certificates = new ArrayList();
		/// <summary>
		/// Only GjM.Ig fills this buffer. LoadStoreNames empties it before and after copying it
		/// into a combo box.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		private bool keyPickerMode = false; // keypicker mode flag

		public Gja( int nMode )
		{
			keyPickerMode = ( nMode != 1 ); // anything except 1 is keypicker mode
			
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			
			// Created after InitializeComponent and before the OnTabChanged call below, which
			// loads stores through it.
			certManager = new GYh(this, this);
			userContext = new GYY();
			
			if ( keyPickerMode ) 
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				// remove the public key tabs
				tabControl.TabPages.Remove(tabPageKeyData);
				tabControl.TabPages.Remove(tabPageSsh);

				// Mode 3 leaves the system store as the only tab. Any other mode except 1 also
				// keeps the user store, PFX and PEM tabs.
				if (nMode == 3)
				{
					// disable pfx/pem/user store
					tabControl.TabPages.Remove(tabPagePem);
					tabControl.TabPages.Remove(this.tabPagePfxStore);
					tabControl.TabPages.Remove(this.tabPageUserStore);
				}
				tabControl.SelectedTab = tabPageSystemStore;
			} 
			else 
			{
				tabControl.SelectedTab = this.tabPageUserStore;
			}

			// Called directly because setting SelectedTab raises SelectedIndexChanged only when
			// the index changes, and the system store page already sits at index 0. Without this
			// call the first store list would not load.
			this.OnTabChanged(null, null);
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Beyond layout, this wires the dialog's behaviour. OK starts disabled and, like Cancel,
		/// closes the dialog through its DialogResult. The three list views share
		/// OnCertificateClick, the four Open buttons share OnOpenClick, and the four Browse buttons
		/// share OnBrowseClick; each handler tells its buttons apart by sender. Pages are added in
		/// the order system, user, PFX, PEM, key data, SSH, so the system store is index 0.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonCreate = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageUserStore = new System.Windows.Forms.TabPage();
			this.groupBoxUserAccount = new System.Windows.Forms.GroupBox();
			this.labelUserAccount = new System.Windows.Forms.Label();
			this.buttonChangeUser = new System.Windows.Forms.Button();
			this.groupBoxUserCertificates = new System.Windows.Forms.GroupBox();
			this.listViewUserCertificates = new System.Windows.Forms.ListView();
			this.columnHeaderUserIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderUserIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderUserExpiration = new System.Windows.Forms.ColumnHeader();
			this.groupBoxUserStore = new System.Windows.Forms.GroupBox();
			this.comboBoxUserStore = new System.Windows.Forms.ComboBox();
			this.tabPageSystemStore = new System.Windows.Forms.TabPage();
			this.groupBoxSystemCertificates = new System.Windows.Forms.GroupBox();
			this.listViewSystemCertificates = new System.Windows.Forms.ListView();
			this.columnHeaderSystemIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSystemIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSystemExpiration = new System.Windows.Forms.ColumnHeader();
			this.groupBoxSystemStore = new System.Windows.Forms.GroupBox();
			this.comboBoxSystemStore = new System.Windows.Forms.ComboBox();
			this.tabPagePfxStore = new System.Windows.Forms.TabPage();
			this.groupBoxPfxCertificates = new System.Windows.Forms.GroupBox();
			this.listViewPfxCertificates = new System.Windows.Forms.ListView();
			this.columnHeaderPfxIssuedTo = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPfxIssuedBy = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPfxExpiration = new System.Windows.Forms.ColumnHeader();
			this.groupBoxPfxFile = new System.Windows.Forms.GroupBox();
			this.labelPfxPassword = new System.Windows.Forms.Label();
			this.textBoxPfxFile = new System.Windows.Forms.TextBox();
			this.textBoxPfxPassword = new System.Windows.Forms.TextBox();
			this.buttonBrowsePfx = new System.Windows.Forms.Button();
			this.labelPfxFile = new System.Windows.Forms.Label();
			this.buttonOpenPfx = new System.Windows.Forms.Button(); 
			this.tabPagePem = new System.Windows.Forms.TabPage();
			this.groupBoxPemFile = new System.Windows.Forms.GroupBox();
			this.labelPemPassword = new System.Windows.Forms.Label();
			this.textBoxPemPassword = new System.Windows.Forms.TextBox();
			this.labelPemFile = new System.Windows.Forms.Label();
			this.buttonOpenPem = new System.Windows.Forms.Button();
			this.textBoxPemFile = new System.Windows.Forms.TextBox();
			this.buttonBrowsePem = new System.Windows.Forms.Button();
			this.groupBoxPemKeyData = new System.Windows.Forms.GroupBox();
			this.textBoxPemKeyData = new System.Windows.Forms.TextBox();
			this.tabPageKeyData = new System.Windows.Forms.TabPage();
			this.groupBoxPublicKeyData = new System.Windows.Forms.GroupBox();
			this.textBoxPublicKeyData = new System.Windows.Forms.TextBox();
			this.groupBoxPublicKeyFile = new System.Windows.Forms.GroupBox();
			this.buttonOpenPublicKey = new System.Windows.Forms.Button();
			this.textBoxPublicKeyFile = new System.Windows.Forms.TextBox();
			this.buttonBrowsePublicKey = new System.Windows.Forms.Button();
			this.tabPageSsh = new System.Windows.Forms.TabPage();
			this.groupBoxSshKeyData = new System.Windows.Forms.GroupBox();
			this.textBoxSshKeyData = new System.Windows.Forms.TextBox();
			this.groupBoxSshFile = new System.Windows.Forms.GroupBox();
			this.buttonOpenSsh = new System.Windows.Forms.Button();
			this.textBoxSshFile = new System.Windows.Forms.TextBox();
			this.buttonBrowseSsh = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPageUserStore.SuspendLayout();
			this.groupBoxUserAccount.SuspendLayout();
			this.groupBoxUserCertificates.SuspendLayout();
			this.groupBoxUserStore.SuspendLayout();
			this.tabPageSystemStore.SuspendLayout();
			this.groupBoxSystemCertificates.SuspendLayout();
			this.groupBoxSystemStore.SuspendLayout();
			this.tabPagePfxStore.SuspendLayout();
			this.groupBoxPfxCertificates.SuspendLayout();
			this.groupBoxPfxFile.SuspendLayout();
			this.tabPagePem.SuspendLayout();
			this.groupBoxPemFile.SuspendLayout();
			this.groupBoxPemKeyData.SuspendLayout();
			this.tabPageKeyData.SuspendLayout();
			this.groupBoxPublicKeyData.SuspendLayout();
			this.groupBoxPublicKeyFile.SuspendLayout();
			this.tabPageSsh.SuspendLayout();
			this.groupBoxSshKeyData.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(525, 334);
			this.buttonCancel.Name = "b";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(444, 334);
			this.buttonOK.Name = "f";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.Enabled = false;
			// 
			// buttonClear
			// 
			this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClear.Location = new System.Drawing.Point(12, 334);
			this.buttonClear.Name = "y";
			this.buttonClear.Size = new System.Drawing.Size(75, 23);
			this.buttonClear.TabIndex = 6;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.OnClearClick);
			this.buttonClear.Enabled = false;
			// 
			// buttonCreate
			// 
			this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCreate.Location = new System.Drawing.Point(93, 334);
			this.buttonCreate.Name = "w";
			this.buttonCreate.Size = new System.Drawing.Size(125, 23);
			this.buttonCreate.TabIndex = 6;
			this.buttonCreate.Text = "Create New Certificate";
			this.buttonCreate.Click += new System.EventHandler(this.OnCreateCertificateClick);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.tabControl.Controls.Add(this.tabPageSystemStore);
			this.tabControl.Controls.Add(this.tabPageUserStore);
			this.tabControl.Controls.Add(this.tabPagePfxStore);
			this.tabControl.Controls.Add(this.tabPagePem);
			this.tabControl.Controls.Add(this.tabPageKeyData);
			this.tabControl.Controls.Add(this.tabPageSsh);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = "I";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(588, 316);
			this.tabControl.TabIndex = 7;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
			// 
			// tabPageSystemStore
			// 
			this.tabPageSystemStore.Controls.Add(this.groupBoxSystemCertificates);
			this.tabPageSystemStore.Controls.Add(this.groupBoxSystemStore);
			this.tabPageSystemStore.Location = new System.Drawing.Point(4, 22);
			this.tabPageSystemStore.Name = "h";
			this.tabPageSystemStore.Size = new System.Drawing.Size(580, 290);
			this.tabPageSystemStore.TabIndex = 0;
			this.tabPageSystemStore.Text = "System Store";
			// 
			// groupBoxSystemCertificates
			// 
			this.groupBoxSystemCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxSystemCertificates.Controls.Add(this.listViewSystemCertificates);
			this.groupBoxSystemCertificates.Location = new System.Drawing.Point(3, 55);
			this.groupBoxSystemCertificates.Name = "g";
			this.groupBoxSystemCertificates.Size = new System.Drawing.Size(574, 232);
			this.groupBoxSystemCertificates.TabIndex = 1;
			this.groupBoxSystemCertificates.TabStop = false;
			this.groupBoxSystemCertificates.Text = "Certificates";
			// 
			// listViewSystemCertificates
			// 
			this.listViewSystemCertificates.AllowColumnReorder = true;
			this.listViewSystemCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewSystemCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderSystemIssuedTo, this.columnHeaderSystemIssuedBy, this.columnHeaderSystemExpiration
			});
			this.listViewSystemCertificates.Location = new System.Drawing.Point(6, 19);
			this.listViewSystemCertificates.Name = "s";
			this.listViewSystemCertificates.MultiSelect = false;
			this.listViewSystemCertificates.HideSelection = false;
			this.listViewSystemCertificates.FullRowSelect = true;
			this.listViewSystemCertificates.Size = new System.Drawing.Size(562, 207);
			this.listViewSystemCertificates.TabIndex = 0;
			this.listViewSystemCertificates.View = System.Windows.Forms.View.Details;
			this.listViewSystemCertificates.Click += new System.EventHandler(this.OnCertificateClick);
			// 
			// columnHeaderSystemIssuedTo
			// 
			this.columnHeaderSystemIssuedTo.Text = "Issued To";
			this.columnHeaderSystemIssuedTo.Width = 204;
			// 
			// columnHeaderSystemIssuedBy
			// 
			this.columnHeaderSystemIssuedBy.Text = "Issued By";
			this.columnHeaderSystemIssuedBy.Width = 204;
			// 
			// columnHeaderSystemExpiration
			// 
			this.columnHeaderSystemExpiration.Text = "Expiration Date";
			this.columnHeaderSystemExpiration.Width = 150;
			// 
			// groupBoxSystemStore
			// 
			this.groupBoxSystemStore.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.groupBoxSystemStore.Controls.Add(this.comboBoxSystemStore);
			this.groupBoxSystemStore.Location = new System.Drawing.Point(3, 3);
			this.groupBoxSystemStore.Name = "P";
			this.groupBoxSystemStore.Size = new System.Drawing.Size(574, 46);
			this.groupBoxSystemStore.TabIndex = 0;
			this.groupBoxSystemStore.TabStop = false;
			this.groupBoxSystemStore.Text = "Store";
			// 
			// comboBoxSystemStore
			// 
			this.comboBoxSystemStore.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.comboBoxSystemStore.Location = new System.Drawing.Point(6, 19);
			this.comboBoxSystemStore.Name = "n";
			this.comboBoxSystemStore.Size = new System.Drawing.Size(562, 21);
			this.comboBoxSystemStore.TabIndex = 0;
			this.comboBoxSystemStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSystemStore.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
			// 
			// tabPageUserStore
			// 
			this.tabPageUserStore.Controls.Add(this.groupBoxUserAccount);
			this.tabPageUserStore.Controls.Add(this.groupBoxUserCertificates);
			this.tabPageUserStore.Controls.Add(this.groupBoxUserStore);
			this.tabPageUserStore.Location = new System.Drawing.Point(4, 22);
			this.tabPageUserStore.Name = "D";
			this.tabPageUserStore.Size = new System.Drawing.Size(580, 290);
			this.tabPageUserStore.TabIndex = 1;
			this.tabPageUserStore.Text = "User Store";
			// 
			// groupBoxUserAccount
			// 
			this.groupBoxUserAccount.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.groupBoxUserAccount.Controls.Add(this.labelUserAccount);
			this.groupBoxUserAccount.Controls.Add(this.buttonChangeUser);
			this.groupBoxUserAccount.Location = new System.Drawing.Point(329, 3);
			this.groupBoxUserAccount.Name = "mQ";
			this.groupBoxUserAccount.Size = new System.Drawing.Size(248, 46);
			this.groupBoxUserAccount.TabIndex = 1;
			this.groupBoxUserAccount.TabStop = false;
			this.groupBoxUserAccount.Text = "User Account";
			// 
			// labelUserAccount
			// 
			this.labelUserAccount.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.labelUserAccount.Location = new System.Drawing.Point(6, 22);
			this.labelUserAccount.Name = "mZ";
			this.labelUserAccount.Size = new System.Drawing.Size(155, 18);
			this.labelUserAccount.TabIndex = 0;
			this.labelUserAccount.Text = "Current User";
			// 
			// buttonChangeUser
			// 
			this.buttonChangeUser.Location = new System.Drawing.Point(167, 17);
			this.buttonChangeUser.Name = "tU";
			this.buttonChangeUser.Size = new System.Drawing.Size(75, 23);
			this.buttonChangeUser.TabIndex = 1;
			this.buttonChangeUser.Text = "Change...";
			this.buttonChangeUser.Click += new System.EventHandler(this.OnChangeUserClick);
			// 
			// groupBoxUserCertificates
			// 
			this.groupBoxUserCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxUserCertificates.Controls.Add(this.listViewUserCertificates);
			this.groupBoxUserCertificates.Location = new System.Drawing.Point(3, 55);
			this.groupBoxUserCertificates.Name = "Z";
			this.groupBoxUserCertificates.Size = new System.Drawing.Size(574, 232);
			this.groupBoxUserCertificates.TabIndex = 2;
			this.groupBoxUserCertificates.TabStop = false;
			this.groupBoxUserCertificates.Text = "Certificates";
			// 
			// listViewUserCertificates
			// 
			this.listViewUserCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewUserCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderUserIssuedTo, this.columnHeaderUserIssuedBy, this.columnHeaderUserExpiration
			});
			this.listViewUserCertificates.Location = new System.Drawing.Point(6, 19);
			this.listViewUserCertificates.Name = "mU";
			this.listViewUserCertificates.MultiSelect = false;
			this.listViewUserCertificates.HideSelection = false;
			this.listViewUserCertificates.FullRowSelect = true;
			this.listViewUserCertificates.Size = new System.Drawing.Size(562, 207);
			this.listViewUserCertificates.TabIndex = 0;
			this.listViewUserCertificates.View = System.Windows.Forms.View.Details;
			this.listViewUserCertificates.Click += new System.EventHandler(this.OnCertificateClick);
			// 
			// columnHeaderUserIssuedTo
			// 
			this.columnHeaderUserIssuedTo.Text = "Issued To";
			this.columnHeaderUserIssuedTo.Width = 204;
			// 
			// columnHeaderUserIssuedBy
			// 
			this.columnHeaderUserIssuedBy.Text = "Issued By";
			this.columnHeaderUserIssuedBy.Width = 204;
			// 
			// columnHeaderUserExpiration
			// 
			this.columnHeaderUserExpiration.Text = "Expiration Date";
			this.columnHeaderUserExpiration.Width = 150;

			// 
			// groupBoxUserStore
			// 
			this.groupBoxUserStore.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.groupBoxUserStore.Controls.Add(this.comboBoxUserStore);
			this.groupBoxUserStore.Location = new System.Drawing.Point(3, 3);
			this.groupBoxUserStore.Name = "mX";
			this.groupBoxUserStore.Size = new System.Drawing.Size(320, 46);
			this.groupBoxUserStore.TabIndex = 0;
			this.groupBoxUserStore.TabStop = false;
			this.groupBoxUserStore.Text = "Store";
			// 
			// comboBoxUserStore
			// 
			this.comboBoxUserStore.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.comboBoxUserStore.Location = new System.Drawing.Point(6, 19);
			this.comboBoxUserStore.Name = "mr";
			this.comboBoxUserStore.Size = new System.Drawing.Size(308, 21);
			this.comboBoxUserStore.TabIndex = 0;
			this.comboBoxUserStore.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreChanged);
			// 
			// tabPagePfxStore
			// 
			this.tabPagePfxStore.Controls.Add(this.groupBoxPfxCertificates);
			this.tabPagePfxStore.Controls.Add(this.groupBoxPfxFile);
			this.tabPagePfxStore.Location = new System.Drawing.Point(4, 22);
			this.tabPagePfxStore.Name = "e";
			this.tabPagePfxStore.Size = new System.Drawing.Size(580, 290);
			this.tabPagePfxStore.TabIndex = 2;
			this.tabPagePfxStore.Text = "PFX Store";
			// 
			// groupBoxPfxCertificates
			// 
			this.groupBoxPfxCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPfxCertificates.Controls.Add(this.listViewPfxCertificates);
			this.groupBoxPfxCertificates.Location = new System.Drawing.Point(3, 83);
			this.groupBoxPfxCertificates.Name = "mb";
			this.groupBoxPfxCertificates.Size = new System.Drawing.Size(574, 204);
			this.groupBoxPfxCertificates.TabIndex = 1;
			this.groupBoxPfxCertificates.TabStop = false;
			this.groupBoxPfxCertificates.Text = "Certificates";
			// 
			// listViewPfxCertificates
			// 
			this.listViewPfxCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewPfxCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderPfxIssuedTo, this.columnHeaderPfxIssuedBy, this.columnHeaderPfxExpiration
			});
			this.listViewPfxCertificates.Location = new System.Drawing.Point(6, 19);
			this.listViewPfxCertificates.Name = "mf";
			this.listViewPfxCertificates.MultiSelect = false;
			this.listViewPfxCertificates.HideSelection = false;
			this.listViewPfxCertificates.FullRowSelect = true;
			this.listViewPfxCertificates.Size = new System.Drawing.Size(562, 179);
			this.listViewPfxCertificates.TabIndex = 0;
			this.listViewPfxCertificates.View = System.Windows.Forms.View.Details;
			this.listViewPfxCertificates.Click += new System.EventHandler(this.OnCertificateClick);
			// 
			// columnHeaderPfxIssuedTo
			// 
			this.columnHeaderPfxIssuedTo.Text = "Issued To";
			this.columnHeaderPfxIssuedTo.Width = 204;
			// 
			// columnHeaderPfxIssuedBy
			// 
			this.columnHeaderPfxIssuedBy.Text = "Issued By";
			this.columnHeaderPfxIssuedBy.Width = 204;
			// 
			// columnHeaderPfxExpiration
			// 
			this.columnHeaderPfxExpiration.Text = "Expiration Date";
			this.columnHeaderPfxExpiration.Width = 150;
			// 
			// groupBoxPfxFile
			// 
			this.groupBoxPfxFile.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.groupBoxPfxFile.Controls.Add(this.labelPfxPassword);
			this.groupBoxPfxFile.Controls.Add(this.textBoxPfxFile);
			this.groupBoxPfxFile.Controls.Add(this.textBoxPfxPassword);
			this.groupBoxPfxFile.Controls.Add(this.buttonBrowsePfx);
			this.groupBoxPfxFile.Controls.Add(this.labelPfxFile);
			this.groupBoxPfxFile.Controls.Add(this.buttonOpenPfx);
			this.groupBoxPfxFile.Location = new System.Drawing.Point(3, 3);
			this.groupBoxPfxFile.Name = "mh";
			this.groupBoxPfxFile.Size = new System.Drawing.Size(574, 74);
			this.groupBoxPfxFile.TabIndex = 0;
			this.groupBoxPfxFile.TabStop = false;
			this.groupBoxPfxFile.Text = "PFX File";
			// 
			// labelPfxPassword
			// 
			this.labelPfxPassword.Location = new System.Drawing.Point(6, 50);
			this.labelPfxPassword.Name = "tm";
			this.labelPfxPassword.Size = new System.Drawing.Size(120, 13);
			this.labelPfxPassword.TabIndex = 3;
			this.labelPfxPassword.Text = "Password (Optional):";
			// 
			// textBoxPfxFile
			// 
			this.textBoxPfxFile.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.textBoxPfxFile.Location = new System.Drawing.Point(132, 18);
			this.textBoxPfxFile.Name = "mc";
			this.textBoxPfxFile.Size = new System.Drawing.Size(355, 20);
			this.textBoxPfxFile.TabIndex = 1;
			// 
			// textBoxPfxPassword
			// 
			this.textBoxPfxPassword.Location = new System.Drawing.Point(132, 47);
			this.textBoxPfxPassword.Name = "tt";
			this.textBoxPfxPassword.PasswordChar = '*';
			this.textBoxPfxPassword.Size = new System.Drawing.Size(200, 20);
			this.textBoxPfxPassword.TabIndex = 4;
			// 
			// buttonBrowsePfx
			// 
			this.buttonBrowsePfx.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.buttonBrowsePfx.Location = new System.Drawing.Point(493, 16);
			this.buttonBrowsePfx.Name = "mD";
			this.buttonBrowsePfx.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowsePfx.TabIndex = 2;
			this.buttonBrowsePfx.Text = "Browse...";
			this.buttonBrowsePfx.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// labelPfxFile
			// 
			this.labelPfxFile.Location = new System.Drawing.Point(6, 21);
			this.labelPfxFile.Name = "tv";
			this.labelPfxFile.Size = new System.Drawing.Size(120, 13);
			this.labelPfxFile.TabIndex = 0;
			this.labelPfxFile.Text = "PFX File Location:";
			// 
			// buttonOpenPfx
			// 
			this.buttonOpenPfx.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.buttonOpenPfx.Location = new System.Drawing.Point(493, 45);
			this.buttonOpenPfx.Name = "mJ";
			this.buttonOpenPfx.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenPfx.TabIndex = 5;
			this.buttonOpenPfx.Text = "Open";
			this.buttonOpenPfx.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// tabPagePem
			// 
			this.tabPagePem.Controls.Add(this.groupBoxPemFile);
			this.tabPagePem.Controls.Add(this.groupBoxPemKeyData);
			this.tabPagePem.Location = new System.Drawing.Point(4, 22);
			this.tabPagePem.Name = "K";
			this.tabPagePem.Size = new System.Drawing.Size(580, 290);
			this.tabPagePem.TabIndex = 3;
			this.tabPagePem.Text = "PEM";
			// 
			// groupBoxPemFile
			// 
			this.groupBoxPemFile.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.groupBoxPemFile.Controls.Add(this.labelPemPassword);
			this.groupBoxPemFile.Controls.Add(this.textBoxPemPassword);
			this.groupBoxPemFile.Controls.Add(this.labelPemFile);
			this.groupBoxPemFile.Controls.Add(this.buttonOpenPem);
			this.groupBoxPemFile.Controls.Add(this.textBoxPemFile);
			this.groupBoxPemFile.Controls.Add(this.buttonBrowsePem);
			this.groupBoxPemFile.Location = new System.Drawing.Point(3, 3);
			this.groupBoxPemFile.Name = "tX";
			this.groupBoxPemFile.Size = new System.Drawing.Size(574, 74);
			this.groupBoxPemFile.TabIndex = 0;
			this.groupBoxPemFile.TabStop = false;
			this.groupBoxPemFile.Text = "PEM File";
			// 
			// labelPemPassword
			// 
			this.labelPemPassword.Location = new System.Drawing.Point(6, 50);
			this.labelPemPassword.Name = "tr";
			this.labelPemPassword.Size = new System.Drawing.Size(120, 13);
			this.labelPemPassword.TabIndex = 3;
			this.labelPemPassword.Text = "Password (Optional):";
			// 
			// textBoxPemPassword
			// 
			this.textBoxPemPassword.Location = new System.Drawing.Point(132, 47);
			this.textBoxPemPassword.Name = "tQ";
			this.textBoxPemPassword.PasswordChar = '*';
			this.textBoxPemPassword.Size = new System.Drawing.Size(200, 20);
			this.textBoxPemPassword.TabIndex = 4;
			// 
			// labelPemFile
			// 
			this.labelPemFile.Location = new System.Drawing.Point(6, 21);
			this.labelPemFile.Name = "tb";
			this.labelPemFile.Size = new System.Drawing.Size(120, 13);
			this.labelPemFile.TabIndex = 0;
			this.labelPemFile.Text = "PEM File Location:";
			// 
			// buttonOpenPem
			// 
			this.buttonOpenPem.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.buttonOpenPem.Location = new System.Drawing.Point(493, 45);
			this.buttonOpenPem.Name = "bPEMOpen";
			this.buttonOpenPem.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenPem.TabIndex = 5;
			this.buttonOpenPem.Text = "Open";
			this.buttonOpenPem.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// textBoxPemFile
			// 
			this.textBoxPemFile.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.textBoxPemFile.Location = new System.Drawing.Point(132, 18);
			this.textBoxPemFile.Name = "ty";
			this.textBoxPemFile.Size = new System.Drawing.Size(355, 20);
			this.textBoxPemFile.TabIndex = 1;
			// 
			// buttonBrowsePem
			// 
			this.buttonBrowsePem.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.buttonBrowsePem.Location = new System.Drawing.Point(493, 16);
			this.buttonBrowsePem.Name = "bPEMBrowse";
			this.buttonBrowsePem.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowsePem.TabIndex = 2;
			this.buttonBrowsePem.Text = "Browse...";
			this.buttonBrowsePem.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// groupBoxPemKeyData
			// 
			this.groupBoxPemKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPemKeyData.Controls.Add(this.textBoxPemKeyData);
			this.groupBoxPemKeyData.Location = new System.Drawing.Point(3, 83);
			this.groupBoxPemKeyData.Name = "me";
			this.groupBoxPemKeyData.Size = new System.Drawing.Size(574, 204);
			this.groupBoxPemKeyData.TabIndex = 1;
			this.groupBoxPemKeyData.TabStop = false;
			this.groupBoxPemKeyData.Text = "PEM-Encoded Key";
			// 
			// textBoxPemKeyData
			// 
			this.textBoxPemKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPemKeyData.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.textBoxPemKeyData.Location = new System.Drawing.Point(6, 19);
			this.textBoxPemKeyData.Multiline = true;
			this.textBoxPemKeyData.Name = "mK";
			this.textBoxPemKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxPemKeyData.Size = new System.Drawing.Size(562, 179);
			this.textBoxPemKeyData.TabIndex = 0;
			// 
			// tabPageKeyData
			// 
			this.tabPageKeyData.Controls.Add(this.groupBoxPublicKeyData);
			this.tabPageKeyData.Controls.Add(this.groupBoxPublicKeyFile);
			this.tabPageKeyData.Location = new System.Drawing.Point(4, 22);
			this.tabPageKeyData.Name = "c";
			this.tabPageKeyData.Size = new System.Drawing.Size(580, 290);
			this.tabPageKeyData.TabIndex = 4;
			this.tabPageKeyData.Text = "Public Key / Certificate";
			// 
			// groupBoxPublicKeyData
			// 
			this.groupBoxPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPublicKeyData.Controls.Add(this.textBoxPublicKeyData);
			this.groupBoxPublicKeyData.Location = new System.Drawing.Point(3, 55);
			this.groupBoxPublicKeyData.Name = "mP";
			this.groupBoxPublicKeyData.Size = new System.Drawing.Size(574, 232);
			this.groupBoxPublicKeyData.TabIndex = 1;
			this.groupBoxPublicKeyData.TabStop = false;
			this.groupBoxPublicKeyData.Text = "Public Key Data";
			// 
			// textBoxPublicKeyData
			// 
			this.textBoxPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPublicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxPublicKeyData.Location = new System.Drawing.Point(6, 19);
			this.textBoxPublicKeyData.Multiline = true;
			this.textBoxPublicKeyData.Name = "mg";
			this.textBoxPublicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxPublicKeyData.Size = new System.Drawing.Size(562, 207);
			this.textBoxPublicKeyData.TabIndex = 0;
			this.textBoxPublicKeyData.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataModified);
			// 
			// groupBoxPublicKeyFile
			// 
			this.groupBoxPublicKeyFile.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.groupBoxPublicKeyFile.Controls.Add(this.buttonOpenPublicKey);
			this.groupBoxPublicKeyFile.Controls.Add(this.textBoxPublicKeyFile);
			this.groupBoxPublicKeyFile.Controls.Add(this.buttonBrowsePublicKey);
			this.groupBoxPublicKeyFile.Location = new System.Drawing.Point(3, 3);
			this.groupBoxPublicKeyFile.Name = "mn";
			this.groupBoxPublicKeyFile.Size = new System.Drawing.Size(574, 46);
			this.groupBoxPublicKeyFile.TabIndex = 0;
			this.groupBoxPublicKeyFile.TabStop = false;
			this.groupBoxPublicKeyFile.Text = "Public Key";
			// 
			// buttonOpenPublicKey
			// 
			this.buttonOpenPublicKey.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.buttonOpenPublicKey.Location = new System.Drawing.Point(493, 17);
			this.buttonOpenPublicKey.Name = "ms";
			this.buttonOpenPublicKey.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenPublicKey.TabIndex = 2;
			this.buttonOpenPublicKey.Text = "Open";
			this.buttonOpenPublicKey.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// textBoxPublicKeyFile
			// 
			this.textBoxPublicKeyFile.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.textBoxPublicKeyFile.Location = new System.Drawing.Point(6, 19);
			this.textBoxPublicKeyFile.Name = "mO";
			this.textBoxPublicKeyFile.Size = new System.Drawing.Size(400, 20);
			this.textBoxPublicKeyFile.TabIndex = 0;
			// 
			// buttonBrowsePublicKey
			// 
			this.buttonBrowsePublicKey.Anchor = ((AnchorStyles.Top 
				| AnchorStyles.Right));
			this.buttonBrowsePublicKey.Location = new System.Drawing.Point(412, 17);
			this.buttonBrowsePublicKey.Name = "ma";
			this.buttonBrowsePublicKey.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowsePublicKey.TabIndex = 1;
			this.buttonBrowsePublicKey.Text = "Browse...";
			this.buttonBrowsePublicKey.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// tabPageSsh
			// 
			this.tabPageSsh.Controls.Add(this.groupBoxSshFile);
			this.tabPageSsh.Controls.Add(this.groupBoxSshKeyData);
			this.tabPageSsh.Location = new System.Drawing.Point(4, 22);
			this.tabPageSsh.Name = "J";
			this.tabPageSsh.Size = new System.Drawing.Size(580, 290);
			this.tabPageSsh.TabIndex = 5;
			this.tabPageSsh.Text = "SSH Public Key";
			// 
			// groupBoxSshKeyData
			// 
			this.groupBoxSshKeyData.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.groupBoxSshKeyData.Controls.Add(this.textBoxSshKeyData);
			this.groupBoxSshKeyData.Location = new System.Drawing.Point(3, 55);
			this.groupBoxSshKeyData.Name = "tI";
			this.groupBoxSshKeyData.Size = new System.Drawing.Size(574, 232);
			this.groupBoxSshKeyData.TabIndex = 1;
			this.groupBoxSshKeyData.TabStop = false;
			this.groupBoxSshKeyData.Text = "SSH Public Key Data";
			// 
			// textBoxSshKeyData
			// 
			this.textBoxSshKeyData.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.textBoxSshKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxSshKeyData.Location = new System.Drawing.Point(6, 19);
			this.textBoxSshKeyData.Multiline = true;
			this.textBoxSshKeyData.Name = "th";
			this.textBoxSshKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxSshKeyData.Size = new System.Drawing.Size(562, 207);
			this.textBoxSshKeyData.TabIndex = 0;
			this.textBoxSshKeyData.ModifiedChanged += new System.EventHandler(this.OnSshKeyDataModified);
			// 
			// groupBoxSshFile
			// 
			this.groupBoxSshFile.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right))));
			this.groupBoxSshFile.Controls.Add(this.buttonOpenSsh);
			this.groupBoxSshFile.Controls.Add(this.textBoxSshFile);
			this.groupBoxSshFile.Controls.Add(this.buttonBrowseSsh);
			this.groupBoxSshFile.Location = new System.Drawing.Point(3, 3);
			this.groupBoxSshFile.Name = "tD";
			this.groupBoxSshFile.Size = new System.Drawing.Size(574, 46);
			this.groupBoxSshFile.TabIndex = 0;
			this.groupBoxSshFile.TabStop = false;
			this.groupBoxSshFile.Text = "SSH Public Key";
			// 
			// buttonOpenSsh
			// 
			this.buttonOpenSsh.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpenSsh.Location = new System.Drawing.Point(493, 17);
			this.buttonOpenSsh.Name = "te";
			this.buttonOpenSsh.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenSsh.TabIndex = 2;
			this.buttonOpenSsh.Text = "Open";
			this.buttonOpenSsh.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// textBoxSshFile
			// 
			this.textBoxSshFile.Anchor = ((AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right))));
			this.textBoxSshFile.Location = new System.Drawing.Point(6, 19);
			this.textBoxSshFile.Name = "tc";
			this.textBoxSshFile.Size = new System.Drawing.Size(400, 20);
			this.textBoxSshFile.TabIndex = 0;
			// 
			// buttonBrowseSsh
			// 
			this.buttonBrowseSsh.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseSsh.Location = new System.Drawing.Point(412, 17);
			this.buttonBrowseSsh.Name = "tK";
			this.buttonBrowseSsh.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowseSsh.TabIndex = 1;
			this.buttonBrowseSsh.Text = "Browse...";
			this.buttonBrowseSsh.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCreate);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tabControl.ResumeLayout(false);
			this.tabPageUserStore.ResumeLayout(false);
			this.groupBoxUserAccount.ResumeLayout(false);
			this.groupBoxUserCertificates.ResumeLayout(false);
			this.groupBoxUserStore.ResumeLayout(false);
			this.tabPageSystemStore.ResumeLayout(false);
			this.groupBoxSystemCertificates.ResumeLayout(false);
			this.groupBoxSystemStore.ResumeLayout(false);
			this.tabPagePfxStore.ResumeLayout(false);
			this.groupBoxPfxCertificates.ResumeLayout(false);
			this.groupBoxPfxFile.ResumeLayout(false);
			this.groupBoxPfxFile.PerformLayout();
			this.tabPagePem.ResumeLayout(false);
			this.groupBoxPemFile.ResumeLayout(false);
			this.groupBoxPemFile.PerformLayout();
			this.groupBoxPemKeyData.ResumeLayout(false);
			this.groupBoxPemKeyData.PerformLayout();
			this.tabPageKeyData.ResumeLayout(false);
			this.groupBoxPublicKeyData.ResumeLayout(false);
			this.groupBoxPublicKeyData.PerformLayout();
			this.groupBoxPublicKeyFile.ResumeLayout(false);
			this.groupBoxPublicKeyFile.PerformLayout();
			this.tabPageSsh.ResumeLayout(false);
			this.groupBoxSshKeyData.ResumeLayout(false);
			this.groupBoxSshKeyData.PerformLayout();
			this.groupBoxSshFile.ResumeLayout(false);
			this.groupBoxSshFile.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Drops the selection in the three store lists and forgets the chosen item. The PEM, key
		/// data and SSH text boxes keep their contents.
		/// </summary>
		private void OnClearClick(object sender, System.EventArgs e)
		{
			listViewSystemCertificates.SelectedItems.Clear();
			listViewUserCertificates.SelectedItems.Clear();
			listViewPfxCertificates.SelectedItems.Clear();
			selectedCertificate = null;
			buttonClear.Enabled = false;
		}

		/// <summary>
		/// OK is disabled first and comes back only if loading picks an item. On the system tab,
		/// LoadStoreNames sets the combo box to index 0, which raises OnSystemStoreChanged. That
		/// handler opens the store and calls ListCertificates, whose auto-selection of the first
		/// row re-enables OK; an empty store leaves OK off. The user tab follows the same chain
		/// through LoadUserStore, and the other tabs load nothing until a file is opened or text is
		/// edited.
		/// </summary>
		private void OnTabChanged(object sender, System.EventArgs e)
		{
			// reset ok button
			buttonOK.Enabled = false;
			// only shown on the system store tab, where certificates can be created
			buttonCreate.Visible = false;

			if (tabControl.SelectedTab == this.tabPageSystemStore) 
			{
				buttonCreate.Visible = true;
				LoadStoreNames(1, this.comboBoxSystemStore);
			} 
			else if (tabControl.SelectedTab == this.tabPageUserStore) 
			{
				LoadUserStore();
			} 
		}
		
		void GjM.M(byte[] sBlobBytes, 
				   string sContainerName, 
				   string srtKeyExchangeProvider,
				   string sProviderName, 
				   int lngType, 
				   int lngPermissions) 
		{
		}
		
		void GjM.a(byte[] sRawBytes, string sCertPathUnicode, string storeName, string storePath, bool bCA) 
		{
			// In key picker mode only items reported with bCA true are kept; in selector mode
			// every reported certificate is added.
			if (!keyPickerMode || bCA) 
			{
				certificates.Add(new GxW(certManager.x(), certManager.f(), certManager.c(), sCertPathUnicode));
			}
		}

		void GjM.n(string sKeyBlobUnicode, int lngType, string sKeyNameUnicode, int fPrivateKey) 
		{
		}

		void GjM.Co(int lngType, string sContainerName) 
		{
		}

		void GjM.Ig(string sStoreName) 
		{
			storeNames.Add(sStoreName);
		}

		/// <summary>
		/// The setter restores a saved choice in two passes. The first switch picks the tab from
		/// P(); null falls back to the system store, and unlisted P() values leave the tab
		/// unchanged. OnTabChanged then loads that tab's store names, which must be present before
		/// the second switch can select a name in the combo box and find the item.
		/// </summary>
		protected GxW Certificate
		{
			get 
			{
				return this.selectedCertificate;
			}
			set 
			{
				try 
				{
					if (value != null) 
					{
						switch (value.P())
						{
							case 0:
								tabControl.SelectedTab = this.tabPageUserStore;
								break;
							case 1:
								tabControl.SelectedTab = this.tabPageSystemStore;
								break;
							case 2:
								tabControl.SelectedTab = this.tabPagePfxStore;
								break;
							case 6:
								tabControl.SelectedTab = this.tabPagePem;
								break;
							case 8:
							case 9:
								tabControl.SelectedTab = this.tabPageKeyData;
								break;
							case 10:
								tabControl.SelectedTab = this.tabPageSsh;
								break;
						}
					} 
					else 
					{
						tabControl.SelectedTab = tabPageSystemStore;
					}

					// trigger tab page load
					this.OnTabChanged(null, null);

					/* 
					 * select the certificate in the right store;
					 * the PFX file name and password are also set in here
					 */
					if (value != null) 
					{
						switch (value.P())
						{
							case 0:
								// Setting SelectedItem to a different name raises
								// OnUserStoreChanged, so the list is rebuilt for that store before
								// SelectCertificate searches it.
								comboBoxUserStore.SelectedItem = Wls.Z(value.e());
								SelectCertificate(listViewUserCertificates, value);
								break;
							case 1:
								comboBoxSystemStore.SelectedItem = Wls.Z(value.e());
								SelectCertificate(listViewSystemCertificates, value);
								break;
							case 2:
								// The PFX tab has no automatic load, so the file is reopened here
								// with the saved path and password and then listed.
								textBoxPfxFile.Text = Wls.Z(value.e());
								this.textBoxPfxPassword.Text = value.H();
								OpenStore(2, textBoxPfxFile.Text, this.textBoxPfxPassword.Text);
								ListCertificates(listViewPfxCertificates);
								SelectCertificate(listViewPfxCertificates, value);
								break;
							case 6:
								ShowPemKey(value);
								break;
							case 8:
							case 9:
								ShowPublicKey(value);
								break;
							case 10:
								ShowSshKey(value);
								break;
						}
					}
				} 
				catch (Exception ex) 
				{
					// Any failure in the steps above ends here, and the tab already chosen stays
					// selected.
					MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void LoadUserStore()
		{
			string user = Environment.UserDomainName;
			string account = Environment.UserName;
			if (user.Length > 0) 
			{
				labelUserAccount.Text = user + "\\" + account;
			} 
			else 
			{
				labelUserAccount.Text = account;
			}
			
			LoadStoreNames(0, comboBoxUserStore);
		}
		
		/// <summary>
		/// After f(storeType), type 0 calls gb and type 1 calls gx; any other value makes only the
		/// f call. The combo box then holds exactly the collected names. Selecting index 0 moves
		/// the selection off -1, which raises the combo's SelectedIndexChanged handler, and that
		/// handler opens and lists the store.
		/// </summary>
		private void LoadStoreNames(int storeType, ComboBox cb) 
		{
			storeNames.Clear();
			cb.Items.Clear();
			
			certManager.f(storeType);
			switch(storeType) 
			{
				case 0:
					certManager.gb();
					break;
				case 1:
					certManager.gx();
					break;
			}

			foreach (string sz in storeNames) 
			{
				cb.Items.Add(sz);
			}
			
			if (cb.Items.Count > 0) 
			{
				cb.SelectedIndex = 0;
			}
			
			storeNames.Clear();
		}

		/// <summary>
		/// Sets the store type, then fp, then the name converted by Wls.uf. fp is empty for the
		/// system and user stores, and the PFX tab passes its file path as the name.
		/// </summary>
		private void OpenStore(int storeType, string st, string fp) {
			certManager.f(storeType);
			certManager.m(fp);
			certManager.N(Wls.uf(st));
		}
		
		private void OnUserStoreChanged(object sender, System.EventArgs e) 
		{
			OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
			ListCertificates(listViewUserCertificates);
		}

		private void OnSystemStoreChanged(object sender, System.EventArgs e) 
		{
			OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
			ListCertificates(listViewSystemCertificates);
		}

		/// <summary>
		/// Rows are built only from what arrives in certificates during the gf call. Each row has
		/// text nu(), then nA() and the formatted nn() for the Issued To, Issued By and Expiration
		/// columns. The GxW is kept in Tag so a click gets the object back. The first row is then
		/// auto-selected, which sets selectedCertificate and enables OK.
		/// </summary>
		private void ListCertificates(ListView lv) 
		{
			lv.Items.Clear();
			lv.Focus();
			certificates.Clear();
			certManager.gf();
			GxW cert;
			ListViewItem lvi;
			foreach (object o in certificates) {
				cert = (GxW)o;
				lvi = new ListViewItem();
				lvi.Text = cert.nu();
				lvi.SubItems.Add(cert.nA());
				lvi.SubItems.Add(FormatDate(cert.nn()));
				lvi.Tag = cert;
				lv.Items.Add(lvi);
			}
			certificates.Clear();
			// trigger loading of the item with index 0
			if (lv.Items.Count > 0) 
			{
				SelectCertificate(lv, (GxW)lv.Items[0].Tag);
			}
		}

		/// <summary>
		/// Acts only when a row is selected, and hands the chosen GxW to certManager.x before
		/// enabling OK and Clear.
		/// </summary>
		private void OnCertificateClick(object sender, System.EventArgs e) 
		{
			ListView temp = (sender as ListView);
			if (temp != null && temp.SelectedItems.Count > 0)
			{
				selectedCertificate = (GxW)temp.SelectedItems[0].Tag;
				certManager.x(selectedCertificate);
				buttonClear.Enabled = buttonOK.Enabled = true;
			}
		}

		/// <summary>
		/// Matches by comparing the nu() of the wanted item with each row's through Wls.WW, not by
		/// reference, so a different GxW instance with an equal nu() still finds its row. If
		/// several rows match, each is marked and selectedCertificate ends as the last one. No
		/// match leaves the field and the buttons as they were.
		/// </summary>
		private void SelectCertificate(ListView lv, GxW newValue)
		{
			lv.SelectedItems.Clear();
			lv.Focus();
			foreach (ListViewItem	lvi in lv.Items)
			{
				GxW	cert = (GxW)lvi.Tag;
				if (Wls.WW(newValue.nu(), cert.nu()))
				{
					lvi.Selected = true;
					lvi.Focused = true;
					selectedCertificate = cert;
					buttonClear.Enabled = buttonOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The last branch serves only the PEM Browse button, the one remaining button wired here.
		/// Its filter offers private key files in key picker mode and public or private ones
		/// otherwise.
		/// </summary>
		private void OnBrowseClick(object sender, System.EventArgs e) {
			if (sender == this.buttonBrowsePfx) 
			{
				this.BrowseForFile(this.textBoxPfxFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			} 
			else if (sender == this.buttonBrowsePublicKey) 
			{
				this.BrowseForFile(this.textBoxPublicKeyFile, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			} 
			else if (sender == this.buttonBrowseSsh)
			{
				this.BrowseForFile(this.textBoxSshFile, "SSH Public Key Files (*)|*");
			}
			else 
			{
				if (keyPickerMode) 
				{
					this.BrowseForFile(this.textBoxPemFile, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
				} 
				else 
				{
					this.BrowseForFile(this.textBoxPemFile, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
				}
			}
		}

		/// <summary>
		/// Always appends an All Files entry, so the PFX filter becomes two choices, PFX Files and
		/// All Files. Cancelling the dialog leaves the text box unchanged.
		/// </summary>
		private void BrowseForFile(TextBox box, string fFilter) 
		{
			this.openFileDialog.Filter = fFilter + "|All Files (*.*)|*.*";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK) 
			{
				box.Text = this.openFileDialog.FileName;
			}
		}

		/// <summary>
		/// The key data box shows nt() and, when Wls.Z(cert.b()) is non-empty, that text on the
		/// following line.
		/// </summary>
		private void ShowPemKey(GxW cert) 
		{
			this.textBoxPemFile.Text = Wls.Z(cert.e());
			this.textBoxPemPassword.Text = cert.H();
			string sCertificateStore = cert.nt();
			this.textBoxPemKeyData.Text = cert.nt();
			string strTemp = Wls.Z(cert.b());
			if (strTemp.Length > 0) 
			{
				this.textBoxPemKeyData.Text += "\r\n" + strTemp;
			}
			selectedCertificate = cert;
			buttonClear.Enabled = buttonOK.Enabled = true;
		}

		/// <summary>
		/// ModifiedChanged fires whenever Modified flips, including when ShowPublicKey resets it to
		/// false. The guard makes that second event do nothing, so each edit is parsed once.
		/// Clearing the box clears the selection, and a parse error resets Modified so the next
		/// edit raises the event again.
		/// </summary>
		private void OnPublicKeyDataModified(object sender, System.EventArgs e) {
			// only parse if it was modified...
			if (this.textBoxPublicKeyData.Modified) 
			{
				try 
				{
					string s = this.textBoxPublicKeyData.Text;
					if (s.Length == 0) 
					{
						ShowPublicKey(null);
					} 
					else 
					{
						ShowPublicKey(new GxW(Wls.uf(s)));
					}
				} 
				catch (Exception ex) 
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.textBoxPublicKeyData.Modified = false;
				}
			}
		}

		/// <summary>
		/// For P() of 8 the file box shows e() and the data box shows b(). For other kinds, e()
		/// goes into the data box and the file box is emptied. Null disables OK and Clear and
		/// forgets the selection.
		/// </summary>
		private void ShowPublicKey(GxW cert) 
		{
			if (cert != null) 
			{
				if (cert.P() == 8) 
				{
					this.textBoxPublicKeyFile.Text = Wls.Z(cert.e());
					this.textBoxPublicKeyData.Text = Wls.Z(cert.b());
				} 
				else 
				{
					this.textBoxPublicKeyFile.Text = "";
					this.textBoxPublicKeyData.Text = Wls.Z(cert.e());
				}
				
				buttonClear.Enabled = buttonOK.Enabled = true;
			} 
			else 
			{
				buttonClear.Enabled = buttonOK.Enabled = false;
			}
			this.textBoxPublicKeyData.Modified = false;
			selectedCertificate = cert;
		}

		/// <summary>
		/// Uses the same guard and reset pattern as OnPublicKeyDataModified; pasted text is wrapped
		/// as a kind-10 GxW.
		/// </summary>
		private void OnSshKeyDataModified(object sender, System.EventArgs e) 
		{
			// only parse if it was modified...
			if (this.textBoxSshKeyData.Modified) 
			{
				try 
				{
					string s = this.textBoxSshKeyData.Text;
					if (s.Length == 0) 
					{
						ShowSshKey(null);
					} 
					else 
					{
						ShowSshKey(new GxW(10, Wls.uf(s), "", "*"));
					}
				} 
				catch (Exception ex) 
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.textBoxSshKeyData.Modified = false;
				}
			}
		}

		/// <summary>
		/// Rewrites the box from Wls.Z(cert.b()), so accepted input is shown in that form; null
		/// disables OK and Clear.
		/// </summary>
		private void ShowSshKey(GxW cert) 
		{
			if (cert != null) 
			{
				this.textBoxSshKeyData.Text = Wls.Z(cert.b());
				buttonClear.Enabled = buttonOK.Enabled = true;
			} 
			else 
			{
				buttonClear.Enabled = buttonOK.Enabled = false;
			}
			this.textBoxSshKeyData.Modified = false;
			selectedCertificate = cert;
		}

		/// <summary>
		/// Each button loads its own source, and exceptions from any branch end in one shared
		/// message box.
		/// </summary>
		private void OnOpenClick(object sender, System.EventArgs e) 
		{
			try 
			{
				if (sender == this.buttonOpenPfx) 
				{
					OpenStore(2, this.textBoxPfxFile.Text, this.textBoxPfxPassword.Text);
					ListCertificates(listViewPfxCertificates);
				} 
				else if (sender == this.buttonOpenPem)
				{
					ShowPemKey(new GxW(6, textBoxPemFile.Text, textBoxPemPassword.Text, "*"));
				} 
				else if (sender == this.buttonOpenPublicKey) 
				{
					ShowPublicKey(new GxW(this.textBoxPublicKeyFile.Text));
				} 
				else if (sender == this.buttonOpenSsh) 
				{
					ShowSshKey(new GxW(10, this.textBoxSshFile.Text, "", "*"));
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// On OK the dialog's m() and A() go to userContext.i and the user store tab is reloaded;
		/// cancelling changes nothing.
		/// </summary>
		private void OnChangeUserClick(object sender, System.EventArgs e) {
			try 
			{
				GYj cctpd = new GYj();
				if (cctpd.ShowDialog(this) == DialogResult.OK) 
				{
					userContext.i(cctpd.m(), cctpd.A());
					this.LoadUserStore();
				} 
			} 
			catch (Exception ex) 
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		private void OnCreateCertificateClick(object sender, System.EventArgs e) 
		{
			// Major version 5 and below are refused before any work is done.
			if (Environment.OSVersion.Version.Major <= 5) 
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
				return;
			}
			try
			{
			// A separate GYh instance is used, so certManager keeps the type, password and name
			// from its last OpenStore.
			GYh manager=new GYh(null, new object());
			manager.e("UsePlatformSecurityAPI=false");
			manager.x(new GxW());
			manager.b().T("1.3.6.1.5.5.7.3.1"); // EKU for SSL/TLS server used by SK and FTPS
			manager.f(1);
			// The store name comes from the system combo box, matching store type 1 just set. If it
			// has nothing selected, a null name is passed on.
			manager.N(Wls.ur( (string)this.comboBoxSystemStore.SelectedItem));
			
			manager.i(1825);
			manager.S("sha256");
			// a subject name that's friendlier for a TLS server
			byte[] serialBytes = new byte[4];
			// Four random bytes become the serial. The AND with int.MaxValue clears the sign bit,
			// so FF FF FF FF, read as -1, gives 2147483647 and the serial is never negative.
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(serialBytes);
			}
			manager.O("CN=MelmeTroServer", BitConverter.ToInt32(serialBytes, 0) & int.MaxValue);
			manager.e("UsePlatformSecurityAPI=true");

			// Relists through certManager, then selects the row whose nu() equals that of
			// manager.b().
			ListCertificates(listViewSystemCertificates);
			if (listViewSystemCertificates.Items.Count > 0) 
			{
				SelectCertificate(listViewSystemCertificates, manager.b());
			}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Makes FormatDate read MMM month names the same way under any current culture.
		/// </summary>
		static private IFormatProvider InvariantFormat = CultureInfo.InvariantCulture;
	}
}
