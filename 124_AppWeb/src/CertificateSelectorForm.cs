/*
 * A modal dialog that lets the user pick a certificate or key from the system store, a user store,
 * a PFX file, a PEM file, a public key or certificate file, or an SSH public key, each on its own
 * tab. A CertificateManager does the store work and reports back through the ICertificateSink
 * callbacks, which append store names and certificates to two shared ArrayLists that
 * LoadStoreNames and ListCertificates fill and then empty around each manager call. The store tabs
 * load their store list when they are shown, and picking a store in a combo box opens it and fills
 * the list view. The file tabs wait for Browse and Open or, on the two public-key tabs, for the
 * user to edit the text box. Each path ends by setting selectedCertificate and enabling OK, and
 * SetSelectedCertificate runs the same steps from a saved item to restore an earlier choice.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace App.Web { 
	/// <summary>
	/// Summary description for CertificateSelectorForm.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateSink {
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bClear;
		private System.Windows.Forms.Button bCreate;
		private System.Windows.Forms.TabControl tabContainer;
		private System.Windows.Forms.TabPage tabSystemStore;
		private System.Windows.Forms.TabPage tabUserStore;
		private System.Windows.Forms.TabPage tabPFXStore;
		private System.Windows.Forms.TabPage tabPEMFile;
		private System.Windows.Forms.TabPage tabPublicKey;
		private System.Windows.Forms.TabPage tabSSHPublicKey;
		private System.Windows.Forms.GroupBox bgSystemFilter;
		private System.Windows.Forms.GroupBox bgSystemCertificates;
		private System.Windows.Forms.ComboBox cbSystemFilter;
		private System.Windows.Forms.ListView lvSystemCertificates;
		private System.Windows.Forms.ColumnHeader chSystemIssuedTo;
		private System.Windows.Forms.ColumnHeader chSystemIssuedBy;
		private System.Windows.Forms.ColumnHeader chSystemExpirationDate;
		private System.Windows.Forms.GroupBox bgUserCertificates;
		private System.Windows.Forms.ListView lvUserCertificates;
		private System.Windows.Forms.ColumnHeader chUserIssuedTo;
		private System.Windows.Forms.ColumnHeader chUserIssuedBy;
		private System.Windows.Forms.ColumnHeader chUserExpirationDate;
		private System.Windows.Forms.GroupBox bgUserFilter;
		private System.Windows.Forms.ComboBox cbUserFilter;
		private System.Windows.Forms.GroupBox bgUserAccount;
		private System.Windows.Forms.GroupBox bgPFXCertificates;
		private System.Windows.Forms.ListView lvPFXCertificates;
		private System.Windows.Forms.ColumnHeader chPFXIssuedTo;
		private System.Windows.Forms.ColumnHeader chPFXIssuedBy;
		private System.Windows.Forms.ColumnHeader chPFXExpirationDate;
		private System.Windows.Forms.GroupBox bgPFXFile;
		private System.Windows.Forms.Button bPFXBrowse;
		private System.Windows.Forms.GroupBox bgPEMFile;
		private System.Windows.Forms.TextBox tbPEMFileData;
		private System.Windows.Forms.TextBox tbPFXFileLocation;
		private System.Windows.Forms.Button bPFXOpen;
		private System.Windows.Forms.GroupBox bgPublicKeyData;
		private System.Windows.Forms.TextBox tbPublicKeyData;
		private System.Windows.Forms.GroupBox bgPublicKeyLocation;
		private System.Windows.Forms.Button bPublicKeyOpen;
		private System.Windows.Forms.Button bPublicKeyBrowse;
		private System.Windows.Forms.TextBox tbPublicKeyLocation;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label lCurrentUser;
		private System.Windows.Forms.Button bChangeUser;
		private System.Windows.Forms.Label lPFXPassword;
		private System.Windows.Forms.TextBox tbPFXPassword;
		private System.Windows.Forms.Label lPFXFileLocation;
		private System.Windows.Forms.GroupBox bgPEMInputFile;
		private System.Windows.Forms.Label lPEMPassword;
		private System.Windows.Forms.TextBox tbPEMPassword;
		private System.Windows.Forms.Label lPEMFileLocation;
		private System.Windows.Forms.Button bPEMOpen;
		private System.Windows.Forms.TextBox tbPEMFileLocation;
		private System.Windows.Forms.Button bPEMBrowse;
		private System.Windows.Forms.GroupBox bgSSHPublicKeyData;
		private System.Windows.Forms.TextBox tbSSHPublicKeyData;
		private System.Windows.Forms.GroupBox bgSSHPublicKeyLocation;
		private System.Windows.Forms.Button bSSHPublicKeyOpen;
		private System.Windows.Forms.Button bSSHPublicKeyBrowse;
		private System.Windows.Forms.TextBox tbSSHPublicKeyLocation;

		/// <summary>
		/// Parses the manager's expiration text strictly as day-month-year with time under the
		/// invariant culture, then prints only the date in the current culture; "05-Mar-2030
		/// 14:00:00" becomes "3/5/2030" under en-US. Text in any other shape throws
		/// FormatException, which reaches whoever called ListCertificates.
		/// </summary>
		static string FormatExpirationDate(string date) {
			string result;
			
			result = DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();

			return result; 
}

		/// <summary>
		/// Mode 1 is the public-key mode; every other value turns on privateKeyMode.
		/// </summary>
		public CertificateSelectorForm() : this(1) {}
		/// <summary>
		/// The item OK returns; null when nothing is chosen or after Clear.
		/// </summary>
		private CertificateItem selectedCertificate = null;
		private CertificateManager certManager = null;
		private UserSettings userSettings = null;	
		/// <summary>
		/// Filled by the D callback while certManager.ds runs inside ListCertificates, and emptied
		/// before and after, so it holds nothing between calls.
		/// </summary>
		private ArrayList certificates = new ArrayList();
		/// <summary>
		/// Filled by the es callback during LoadStoreNames and emptied on both sides of it.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		private bool privateKeyMode = false;
		public CertificateSelectorForm(int mode) {
			// Mode 2, or any value other than 1 and 3, keeps the system, user, PFX and PEM tabs;
			// mode 3 leaves only the system store tab.
			this.privateKeyMode = mode != 1;

			// The controls must exist before the tab pages are removed or selected below.
			this.InitializeComponent();

			this.certManager = new CertificateManager(this, this);
			this.userSettings = new UserSettings();

			if (this.privateKeyMode) {
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				tabContainer.TabPages.Remove(this.tabPublicKey);
				tabContainer.TabPages.Remove(tabSSHPublicKey);
				if (mode == 3) { 
					tabContainer.TabPages.Remove(this.tabPEMFile);	
					tabContainer.TabPages.Remove(this.tabPFXStore);	
					tabContainer.TabPages.Remove(this.tabUserStore);	
				 }
				tabContainer.SelectedTab = this.tabSystemStore;
			} else {
				tabContainer.SelectedTab = tabUserStore;
			}

			// Setting SelectedTab raises no event when the index does not change, as with the
			// system tab at index 0, so the handler is called directly to make sure the first tab
			// loads its store names.
			this.tabContainer_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Builds and lays out the controls. OK and Clear start disabled until something is
		/// selected, and AcceptButton and CancelButton tie Enter and Esc to OK and Cancel.
		/// </summary>
		private void InitializeComponent() {
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.bClear = new System.Windows.Forms.Button();
			this.bCreate = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();

			this.tabContainer = new TabControl();
			this.tabUserStore = new TabPage();
			this.bgUserAccount = new GroupBox();
			this.lCurrentUser = new Label();
			this.bChangeUser = new Button();
			this.bgUserCertificates = new GroupBox();
			this.lvUserCertificates = new ListView();
			this.chUserIssuedTo = new ColumnHeader();
			this.chUserIssuedBy = new ColumnHeader();
			this.chUserExpirationDate = new ColumnHeader();
			this.bgUserFilter = new GroupBox();
			this.cbUserFilter = new ComboBox();
			this.tabSystemStore = new TabPage();
			this.bgSystemCertificates = new GroupBox();
			this.lvSystemCertificates = new ListView();
			this.chSystemIssuedTo = new ColumnHeader();
			this.chSystemIssuedBy = new ColumnHeader();
			this.chSystemExpirationDate = new ColumnHeader();
			this.bgSystemFilter = new GroupBox();
			this.cbSystemFilter = new ComboBox();
			this.tabPFXStore = new TabPage();
			this.bgPFXCertificates = new GroupBox();
			this.lvPFXCertificates = new ListView();
			this.chPFXIssuedTo = new ColumnHeader();
			this.chPFXIssuedBy = new ColumnHeader();
			this.chPFXExpirationDate = new ColumnHeader();
			this.bgPFXFile = new GroupBox();
			this.lPFXPassword = new Label();
			this.tbPFXFileLocation = new TextBox();
			this.tbPFXPassword = new TextBox();
			this.bPFXBrowse = new Button();
			this.lPFXFileLocation = new Label();
			this.bPFXOpen = new Button();
			this.tabPEMFile = new TabPage();
			this.bgPEMInputFile = new GroupBox();
			this.lPEMPassword = new Label();
			this.tbPEMPassword = new TextBox();
			this.lPEMFileLocation = new Label();
			this.bPEMOpen = new Button();
			this.tbPEMFileLocation = new TextBox();
			this.bPEMBrowse = new Button();
			this.bgPEMFile = new GroupBox();
			this.tbPEMFileData = new TextBox();
			this.tabPublicKey = new TabPage();
			this.bgPublicKeyData = new GroupBox();
			this.tbPublicKeyData = new TextBox();
			this.bgPublicKeyLocation = new GroupBox();
			this.bPublicKeyOpen = new Button();
			this.tbPublicKeyLocation = new TextBox();
			this.bPublicKeyBrowse = new Button();
			this.tabSSHPublicKey = new TabPage();
			this.bgSSHPublicKeyData = new GroupBox();
			this.tbSSHPublicKeyData = new TextBox();
			this.bgSSHPublicKeyLocation = new GroupBox();
			this.bSSHPublicKeyOpen = new Button();
			this.tbSSHPublicKeyLocation = new TextBox();
			this.bSSHPublicKeyBrowse = new Button();
			this.tabContainer.SuspendLayout();
			this.tabUserStore.SuspendLayout();
			this.bgUserAccount.SuspendLayout();
			this.bgUserCertificates.SuspendLayout();
			this.bgUserFilter.SuspendLayout();
			this.tabSystemStore.SuspendLayout();
			this.bgSystemCertificates.SuspendLayout();
			this.bgSystemFilter.SuspendLayout();
			this.tabPFXStore.SuspendLayout();
			this.bgPFXCertificates.SuspendLayout();
			this.bgPFXFile.SuspendLayout();
			this.tabPEMFile.SuspendLayout();
			this.bgPEMInputFile.SuspendLayout();
			this.bgPEMFile.SuspendLayout();
			this.tabPublicKey.SuspendLayout();
			this.bgPublicKeyData.SuspendLayout();
			this.bgPublicKeyLocation.SuspendLayout();
			this.tabSSHPublicKey.SuspendLayout();
			this.bgSSHPublicKeyData.SuspendLayout();
			this.SuspendLayout();
			// 
			// bCancel
			// 
			this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(525, 334);
			this.bCancel.Name = "d";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "Cancel";
			// 
			// bOK
			// 
			this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bOK.DialogResult = DialogResult.OK;
			this.bOK.Location = new System.Drawing.Point(444, 334);
			this.bOK.Name = "U";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 5;
			this.bOK.Text = "OK";
			this.bOK.Enabled = false;
			// 
			// bClear
			// 
			this.bClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bClear.Location = new System.Drawing.Point(12, 334);
			this.bClear.Name = "f";
			this.bClear.Size = new System.Drawing.Size(75, 23);
			this.bClear.TabIndex = 6;
			this.bClear.Text = "Clear";
			this.bClear.Click += new System.EventHandler(this.bClear_Click);
			this.bClear.Enabled = false;
			// 
			// bCreate
			// 
			this.bCreate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bCreate.Location = new System.Drawing.Point(93, 334);
			this.bCreate.Name = "v";
			this.bCreate.Size = new System.Drawing.Size(125, 23);
			this.bCreate.TabIndex = 6;
			this.bCreate.Text = "Create New Certificate";
			this.bCreate.Click += new System.EventHandler(this.bCreate_Click);
			// 
			// tabContainer
			// 
			this.tabContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabContainer.Controls.Add(this.tabSystemStore);
			this.tabContainer.Controls.Add(this.tabUserStore);
			this.tabContainer.Controls.Add(this.tabPFXStore);
			this.tabContainer.Controls.Add(this.tabPEMFile);
			this.tabContainer.Controls.Add(this.tabPublicKey);
			this.tabContainer.Controls.Add(this.tabSSHPublicKey);
			this.tabContainer.Location = new System.Drawing.Point(12, 12);
			this.tabContainer.Name = "c";
			this.tabContainer.SelectedIndex = 0;
			this.tabContainer.Size = new System.Drawing.Size(588, 316);
			this.tabContainer.TabIndex = 7;
			this.tabContainer.SelectedIndexChanged += new System.EventHandler(this.tabContainer_SelectedIndexChanged);
			// 
			// tabSystemStore
			// 
			this.tabSystemStore.Controls.Add(this.bgSystemCertificates);
			this.tabSystemStore.Controls.Add(this.bgSystemFilter);
			this.tabSystemStore.Location = new System.Drawing.Point(4, 22);
			this.tabSystemStore.Name = "l";
			this.tabSystemStore.Size = new System.Drawing.Size(580, 290);
			this.tabSystemStore.TabIndex = 0;
			this.tabSystemStore.Text = "System Store";
			// 
			// bgSystemCertificates
			// 
			this.bgSystemCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bgSystemCertificates.Controls.Add(this.lvSystemCertificates);
			this.bgSystemCertificates.Location = new System.Drawing.Point(3, 55);
			this.bgSystemCertificates.Name = "e";
			this.bgSystemCertificates.Size = new System.Drawing.Size(574, 232);
			this.bgSystemCertificates.TabIndex = 1;
			this.bgSystemCertificates.TabStop = false;
			this.bgSystemCertificates.Text = "Certificates";
			// 
			// lvSystemCertificates
			// 
			this.lvSystemCertificates.AllowColumnReorder = true;
			this.lvSystemCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lvSystemCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				this.chSystemIssuedTo,
																				this.chSystemIssuedBy,
																				this.chSystemExpirationDate});
			this.lvSystemCertificates.Location = new System.Drawing.Point(6, 19);
			this.lvSystemCertificates.Name = "W";
			this.lvSystemCertificates.MultiSelect = false;
			this.lvSystemCertificates.HideSelection = false;
			this.lvSystemCertificates.FullRowSelect = true;
			this.lvSystemCertificates.Size = new System.Drawing.Size(562, 207);
			this.lvSystemCertificates.TabIndex = 0;
			this.lvSystemCertificates.View = View.Details;
			this.lvSystemCertificates.Click += new System.EventHandler(this.lvCertificates_Click);
			// 
			// chSystemIssuedTo
			// 
			this.chSystemIssuedTo.Text = "Issued To";
			this.chSystemIssuedTo.Width = 204;
			// 
			// chSystemIssuedBy
			// 
			this.chSystemIssuedBy.Text = "Issued By";
			this.chSystemIssuedBy.Width = 204;
			// 
			// chSystemExpirationDate
			// 
			this.chSystemExpirationDate.Text = "Expiration Date";
			this.chSystemExpirationDate.Width = 150;
			// 
			// bgSystemFilter
			// 
			this.bgSystemFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bgSystemFilter.Controls.Add(this.cbSystemFilter);
			this.bgSystemFilter.Location = new System.Drawing.Point(3, 3);
			this.bgSystemFilter.Name = "K";
			this.bgSystemFilter.Size = new System.Drawing.Size(574, 46);
			this.bgSystemFilter.TabIndex = 0;
			this.bgSystemFilter.TabStop = false;
			this.bgSystemFilter.Text = "Store";
			// 
			// cbSystemFilter
			// 
			this.cbSystemFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbSystemFilter.Location = new System.Drawing.Point(6, 19);
			this.cbSystemFilter.Name = "s";
			this.cbSystemFilter.Size = new System.Drawing.Size(562, 21);
			this.cbSystemFilter.TabIndex = 0;
			this.cbSystemFilter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbSystemFilter.SelectedIndexChanged += new System.EventHandler(this.cbSystemFilter_SelectedIndexChanged);
			// 
			// tabUserStore
			// 
			this.tabUserStore.Controls.Add(this.bgUserAccount);
			this.tabUserStore.Controls.Add(this.bgUserCertificates);
			this.tabUserStore.Controls.Add(this.bgUserFilter);
			this.tabUserStore.Location = new System.Drawing.Point(4, 22);
			this.tabUserStore.Name = "Q";
			this.tabUserStore.Size = new System.Drawing.Size(580, 290);
			this.tabUserStore.TabIndex = 1;
			this.tabUserStore.Text = "User Store";
			// 
			// bgUserAccount
			// 
			this.bgUserAccount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bgUserAccount.Controls.Add(this.lCurrentUser);
			this.bgUserAccount.Controls.Add(this.bChangeUser);
			this.bgUserAccount.Location = new System.Drawing.Point(329, 3);
			this.bgUserAccount.Name = "BM";
			this.bgUserAccount.Size = new System.Drawing.Size(248, 46);
			this.bgUserAccount.TabIndex = 1;
			this.bgUserAccount.TabStop = false;
			this.bgUserAccount.Text = "User Account";
			// 
			// lCurrentUser
			// 
			this.lCurrentUser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lCurrentUser.Location = new System.Drawing.Point(6, 22);
			this.lCurrentUser.Name = "Bz";
			this.lCurrentUser.Size = new System.Drawing.Size(155, 18);
			this.lCurrentUser.TabIndex = 0;
			this.lCurrentUser.Text = "Current User";
			// 
			// bChangeUser
			// 
			this.bChangeUser.Location = new System.Drawing.Point(167, 17);
			this.bChangeUser.Name = "GN";
			this.bChangeUser.Size = new System.Drawing.Size(75, 23);
			this.bChangeUser.TabIndex = 1;
			this.bChangeUser.Text = "Change...";
			this.bChangeUser.Click += new System.EventHandler(this.bChangeUser_Click);
			// 
			// bgUserCertificates
			// 
			this.bgUserCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bgUserCertificates.Controls.Add(this.lvUserCertificates);
			this.bgUserCertificates.Location = new System.Drawing.Point(3, 55);
			this.bgUserCertificates.Name = "z";
			this.bgUserCertificates.Size = new System.Drawing.Size(574, 232);
			this.bgUserCertificates.TabIndex = 2;
			this.bgUserCertificates.TabStop = false;
			this.bgUserCertificates.Text = "Certificates";
			// 
			// lvUserCertificates
			// 
			this.lvUserCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lvUserCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 this.chUserIssuedTo,
																				 this.chUserIssuedBy,
																				 this.chUserExpirationDate});
			this.lvUserCertificates.Location = new System.Drawing.Point(6, 19);
			this.lvUserCertificates.Name = "BN";
			this.lvUserCertificates.MultiSelect = false;
			this.lvUserCertificates.HideSelection = false;
			this.lvUserCertificates.FullRowSelect = true;
			this.lvUserCertificates.Size = new System.Drawing.Size(562, 207);
			this.lvUserCertificates.TabIndex = 0;
			this.lvUserCertificates.View = View.Details;
			this.lvUserCertificates.Click += new System.EventHandler(this.lvCertificates_Click);
			// 
			// chUserIssuedTo
			// 
			this.chUserIssuedTo.Text = "Issued To";
			this.chUserIssuedTo.Width = 204;
			// 
			// chUserIssuedBy
			// 
			this.chUserIssuedBy.Text = "Issued By";
			this.chUserIssuedBy.Width = 204;
			// 
			// chUserExpirationDate
			// 
			this.chUserExpirationDate.Text = "Expiration Date";
			this.chUserExpirationDate.Width = 150;
			// 
			// bgUserFilter
			// 
			this.bgUserFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bgUserFilter.Controls.Add(this.cbUserFilter);
			this.bgUserFilter.Location = new System.Drawing.Point(3, 3);
			this.bgUserFilter.Name = "Bo";
			this.bgUserFilter.Size = new System.Drawing.Size(320, 46);
			this.bgUserFilter.TabIndex = 0;
			this.bgUserFilter.TabStop = false;
			this.bgUserFilter.Text = "Store";
			// 
			// cbUserFilter
			// 
			this.cbUserFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbUserFilter.Location = new System.Drawing.Point(6, 19);
			this.cbUserFilter.Name = "Bp";
			this.cbUserFilter.Size = new System.Drawing.Size(308, 21);
			this.cbUserFilter.TabIndex = 0;
			this.cbUserFilter.SelectedIndexChanged += new System.EventHandler(this.cbUserFilter_SelectedIndexChanged);
			// 
			// tabPFXStore
			// 
			this.tabPFXStore.Controls.Add(this.bgPFXCertificates);
			this.tabPFXStore.Controls.Add(this.bgPFXFile);
			this.tabPFXStore.Location = new System.Drawing.Point(4, 22);
			this.tabPFXStore.Name = "y";
			this.tabPFXStore.Size = new System.Drawing.Size(580, 290);
			this.tabPFXStore.TabIndex = 2;
			this.tabPFXStore.Text = "PFX Store";
			// 
			// bgPFXCertificates
			// 
			this.bgPFXCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bgPFXCertificates.Controls.Add(this.lvPFXCertificates);
			this.bgPFXCertificates.Location = new System.Drawing.Point(3, 83);
			this.bgPFXCertificates.Name = "Bd";
			this.bgPFXCertificates.Size = new System.Drawing.Size(574, 204);
			this.bgPFXCertificates.TabIndex = 1;
			this.bgPFXCertificates.TabStop = false;
			this.bgPFXCertificates.Text = "Certificates";
			// 
			// lvPFXCertificates
			// 
			this.lvPFXCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lvPFXCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 this.chPFXIssuedTo,
																				 this.chPFXIssuedBy,
																				 this.chPFXExpirationDate});
			this.lvPFXCertificates.Location = new System.Drawing.Point(6, 19);
			this.lvPFXCertificates.Name = "BU";
			this.lvPFXCertificates.MultiSelect = false;
			this.lvPFXCertificates.HideSelection = false;
			this.lvPFXCertificates.FullRowSelect = true;
			this.lvPFXCertificates.Size = new System.Drawing.Size(562, 179);
			this.lvPFXCertificates.TabIndex = 0;
			this.lvPFXCertificates.View = View.Details;
			this.lvPFXCertificates.Click += new System.EventHandler(this.lvCertificates_Click);
			// 
			// chPFXIssuedTo
			// 
			this.chPFXIssuedTo.Text = "Issued To";
			this.chPFXIssuedTo.Width = 204;
			// 
			// chPFXIssuedBy
			// 
			this.chPFXIssuedBy.Text = "Issued By";
			this.chPFXIssuedBy.Width = 204;
			// 
			// chPFXExpirationDate
			// 
			this.chPFXExpirationDate.Text = "Expiration Date";
			this.chPFXExpirationDate.Width = 150;
			// 
			// bgPFXFile
			// 
			this.bgPFXFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bgPFXFile.Controls.Add(this.lPFXPassword);
			this.bgPFXFile.Controls.Add(this.tbPFXFileLocation);
			this.bgPFXFile.Controls.Add(this.tbPFXPassword);
			this.bgPFXFile.Controls.Add(this.bPFXBrowse);
			this.bgPFXFile.Controls.Add(this.lPFXFileLocation);
			this.bgPFXFile.Controls.Add(this.bPFXOpen);
			this.bgPFXFile.Location = new System.Drawing.Point(3, 3);
			this.bgPFXFile.Name = "Bl";
			this.bgPFXFile.Size = new System.Drawing.Size(574, 74);
			this.bgPFXFile.TabIndex = 0;
			this.bgPFXFile.TabStop = false;
			this.bgPFXFile.Text = "PFX File";
			// 
			// lPFXPassword
			// 
			this.lPFXPassword.Location = new System.Drawing.Point(6, 50);
			this.lPFXPassword.Name = "GB";
			this.lPFXPassword.Size = new System.Drawing.Size(120, 13);
			this.lPFXPassword.TabIndex = 3;
			this.lPFXPassword.Text = "Password (Optional):";
			// 
			// tbPFXFileLocation
			// 
			this.tbPFXFileLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbPFXFileLocation.Location = new System.Drawing.Point(132, 18);
			this.tbPFXFileLocation.Name = "BH";
			this.tbPFXFileLocation.Size = new System.Drawing.Size(355, 20);
			this.tbPFXFileLocation.TabIndex = 1;
			// 
			// tbPFXPassword
			// 
			this.tbPFXPassword.Location = new System.Drawing.Point(132, 47);
			this.tbPFXPassword.Name = "GG";
			this.tbPFXPassword.PasswordChar = '*';
			this.tbPFXPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPFXPassword.TabIndex = 4;
			// 
			// bPFXBrowse
			// 
			this.bPFXBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bPFXBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPFXBrowse.Name = "BQ";
			this.bPFXBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPFXBrowse.TabIndex = 2;
			this.bPFXBrowse.Text = "Browse...";
			this.bPFXBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// lPFXFileLocation
			// 
			this.lPFXFileLocation.Location = new System.Drawing.Point(6, 21);
			this.lPFXFileLocation.Name = "Gt";
			this.lPFXFileLocation.Size = new System.Drawing.Size(120, 13);
			this.lPFXFileLocation.TabIndex = 0;
			this.lPFXFileLocation.Text = "PFX File Location:";
			// 
			// bPFXOpen
			// 
			this.bPFXOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bPFXOpen.Location = new System.Drawing.Point(493, 45);
			this.bPFXOpen.Name = "Br";
			this.bPFXOpen.Size = new System.Drawing.Size(75, 23);
			this.bPFXOpen.TabIndex = 5;
			this.bPFXOpen.Text = "Open";
			this.bPFXOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tabPEMFile
			// 
			this.tabPEMFile.Controls.Add(this.bgPEMInputFile);
			this.tabPEMFile.Controls.Add(this.bgPEMFile);
			this.tabPEMFile.Location = new System.Drawing.Point(4, 22);
			this.tabPEMFile.Name = "x";
			this.tabPEMFile.Size = new System.Drawing.Size(580, 290);
			this.tabPEMFile.TabIndex = 3;
			this.tabPEMFile.Text = "PEM";
			// 
			// bgPEMInputFile
			// 
			this.bgPEMInputFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bgPEMInputFile.Controls.Add(this.lPEMPassword);
			this.bgPEMInputFile.Controls.Add(this.tbPEMPassword);
			this.bgPEMInputFile.Controls.Add(this.lPEMFileLocation);
			this.bgPEMInputFile.Controls.Add(this.bPEMOpen);
			this.bgPEMInputFile.Controls.Add(this.tbPEMFileLocation);
			this.bgPEMInputFile.Controls.Add(this.bPEMBrowse);
			this.bgPEMInputFile.Location = new System.Drawing.Point(3, 3);
			this.bgPEMInputFile.Name = "Go";
			this.bgPEMInputFile.Size = new System.Drawing.Size(574, 74);
			this.bgPEMInputFile.TabIndex = 0;
			this.bgPEMInputFile.TabStop = false;
			this.bgPEMInputFile.Text = "PEM File";
			// 
			// lPEMPassword
			// 
			this.lPEMPassword.Location = new System.Drawing.Point(6, 50);
			this.lPEMPassword.Name = "Gp";
			this.lPEMPassword.Size = new System.Drawing.Size(120, 13);
			this.lPEMPassword.TabIndex = 3;
			this.lPEMPassword.Text = "Password (Optional):";
			// 
			// tbPEMPassword
			// 
			this.tbPEMPassword.Location = new System.Drawing.Point(132, 47);
			this.tbPEMPassword.Name = "GM";
			this.tbPEMPassword.PasswordChar = '*';
			this.tbPEMPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPEMPassword.TabIndex = 4;
			// 
			// lPEMFileLocation
			// 
			this.lPEMFileLocation.Location = new System.Drawing.Point(6, 21);
			this.lPEMFileLocation.Name = "Gd";
			this.lPEMFileLocation.Size = new System.Drawing.Size(120, 13);
			this.lPEMFileLocation.TabIndex = 0;
			this.lPEMFileLocation.Text = "PEM File Location:";
			// 
			// bPEMOpen
			// 
			this.bPEMOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bPEMOpen.Location = new System.Drawing.Point(493, 45);
			this.bPEMOpen.Name = "bPEMOpen";
			this.bPEMOpen.Size = new System.Drawing.Size(75, 23);
			this.bPEMOpen.TabIndex = 5;
			this.bPEMOpen.Text = "Open";
			this.bPEMOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbPEMFileLocation
			// 
			this.tbPEMFileLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbPEMFileLocation.Location = new System.Drawing.Point(132, 18);
			this.tbPEMFileLocation.Name = "Gf";
			this.tbPEMFileLocation.Size = new System.Drawing.Size(355, 20);
			this.tbPEMFileLocation.TabIndex = 1;
			// 
			// bPEMBrowse
			// 
			this.bPEMBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bPEMBrowse.Location = new System.Drawing.Point(493, 16);
			this.bPEMBrowse.Name = "bPEMBrowse";
			this.bPEMBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPEMBrowse.TabIndex = 2;
			this.bPEMBrowse.Text = "Browse...";
			this.bPEMBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// bgPEMFile
			// 
			this.bgPEMFile.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bgPEMFile.Controls.Add(this.tbPEMFileData);
			this.bgPEMFile.Location = new System.Drawing.Point(3, 83);
			this.bgPEMFile.Name = "By";
			this.bgPEMFile.Size = new System.Drawing.Size(574, 204);
			this.bgPEMFile.TabIndex = 1;
			this.bgPEMFile.TabStop = false;
			this.bgPEMFile.Text = "PEM-Encoded Key";
			// 
			// tbPEMFileData
			// 
			this.tbPEMFileData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbPEMFileData.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.tbPEMFileData.Location = new System.Drawing.Point(6, 19);
			this.tbPEMFileData.Multiline = true;
			this.tbPEMFileData.Name = "Bx";
			this.tbPEMFileData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbPEMFileData.Size = new System.Drawing.Size(562, 179);
			this.tbPEMFileData.TabIndex = 0;
			// 
			// tabPublicKey
			// 
			this.tabPublicKey.Controls.Add(this.bgPublicKeyData);
			this.tabPublicKey.Controls.Add(this.bgPublicKeyLocation);
			this.tabPublicKey.Location = new System.Drawing.Point(4, 22);
			this.tabPublicKey.Name = "H";
			this.tabPublicKey.Size = new System.Drawing.Size(580, 290);
			this.tabPublicKey.TabIndex = 4;
			this.tabPublicKey.Text = "Public Key / Certificate";
			// 
			// bgPublicKeyData
			// 
			this.bgPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bgPublicKeyData.Controls.Add(this.tbPublicKeyData);
			this.bgPublicKeyData.Location = new System.Drawing.Point(3, 55);
			this.bgPublicKeyData.Name = "BK";
			this.bgPublicKeyData.Size = new System.Drawing.Size(574, 232);
			this.bgPublicKeyData.TabIndex = 1;
			this.bgPublicKeyData.TabStop = false;
			this.bgPublicKeyData.Text = "Public Key Data";
			// 
			// tbPublicKeyData
			// 
			this.tbPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbPublicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbPublicKeyData.Location = new System.Drawing.Point(6, 19);
			this.tbPublicKeyData.Multiline = true;
			this.tbPublicKeyData.Name = "Be";
			this.tbPublicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbPublicKeyData.Size = new System.Drawing.Size(562, 207);
			this.tbPublicKeyData.TabIndex = 0;
			this.tbPublicKeyData.ModifiedChanged += new System.EventHandler(this.tbPublicKeyData_ModifiedChanged);
			// 
			// bgPublicKeyLocation
			// 
			this.bgPublicKeyLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bgPublicKeyLocation.Controls.Add(this.bPublicKeyOpen);
			this.bgPublicKeyLocation.Controls.Add(this.tbPublicKeyLocation);
			this.bgPublicKeyLocation.Controls.Add(this.bPublicKeyBrowse);
			this.bgPublicKeyLocation.Location = new System.Drawing.Point(3, 3);
			this.bgPublicKeyLocation.Name = "Bs";
			this.bgPublicKeyLocation.Size = new System.Drawing.Size(574, 46);
			this.bgPublicKeyLocation.TabIndex = 0;
			this.bgPublicKeyLocation.TabStop = false;
			this.bgPublicKeyLocation.Text = "Public Key";
			// 
			// bPublicKeyOpen
			// 
			this.bPublicKeyOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bPublicKeyOpen.Name = "BW";
			this.bPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bPublicKeyOpen.TabIndex = 2;
			this.bPublicKeyOpen.Text = "Open";
			this.bPublicKeyOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbPublicKeyLocation
			// 
			this.tbPublicKeyLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
			this.tbPublicKeyLocation.Name = "Ba";
			this.tbPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
			this.tbPublicKeyLocation.TabIndex = 0;
			// 
			// bPublicKeyBrowse
			// 
			this.bPublicKeyBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bPublicKeyBrowse.Name = "Bi";
			this.bPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bPublicKeyBrowse.TabIndex = 1;
			this.bPublicKeyBrowse.Text = "Browse...";
			this.bPublicKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// tabSSHPublicKey
			// 
			this.tabSSHPublicKey.Controls.Add(this.bgSSHPublicKeyLocation);
			this.tabSSHPublicKey.Controls.Add(this.bgSSHPublicKeyData);
			this.tabSSHPublicKey.Location = new System.Drawing.Point(4, 22);
			this.tabSSHPublicKey.Name = "r";
			this.tabSSHPublicKey.Size = new System.Drawing.Size(580, 290);
			this.tabSSHPublicKey.TabIndex = 5;
			this.tabSSHPublicKey.Text = "SSH Public Key";
			// 
			// bgSSHPublicKeyData
			// 
			this.bgSSHPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.bgSSHPublicKeyData.Controls.Add(this.tbSSHPublicKeyData);
			this.bgSSHPublicKeyData.Location = new System.Drawing.Point(3, 55);
			this.bgSSHPublicKeyData.Name = "Gc";
			this.bgSSHPublicKeyData.Size = new System.Drawing.Size(574, 232);
			this.bgSSHPublicKeyData.TabIndex = 1;
			this.bgSSHPublicKeyData.TabStop = false;
			this.bgSSHPublicKeyData.Text = "SSH Public Key Data";
			// 
			// tbSSHPublicKeyData
			// 
			this.tbSSHPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbSSHPublicKeyData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbSSHPublicKeyData.Location = new System.Drawing.Point(6, 19);
			this.tbSSHPublicKeyData.Multiline = true;
			this.tbSSHPublicKeyData.Name = "Gl";
			this.tbSSHPublicKeyData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbSSHPublicKeyData.Size = new System.Drawing.Size(562, 207);
			this.tbSSHPublicKeyData.TabIndex = 0;
			this.tbSSHPublicKeyData.ModifiedChanged += new System.EventHandler(this.tbSSHPublicKeyData_ModifiedChanged);
			// 
			// bgSSHPublicKeyLocation
			// 
			this.bgSSHPublicKeyLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bgSSHPublicKeyLocation.Controls.Add(this.bSSHPublicKeyOpen);
			this.bgSSHPublicKeyLocation.Controls.Add(this.tbSSHPublicKeyLocation);
			this.bgSSHPublicKeyLocation.Controls.Add(this.bSSHPublicKeyBrowse);
			this.bgSSHPublicKeyLocation.Location = new System.Drawing.Point(3, 3);
			this.bgSSHPublicKeyLocation.Name = "GQ";
			this.bgSSHPublicKeyLocation.Size = new System.Drawing.Size(574, 46);
			this.bgSSHPublicKeyLocation.TabIndex = 0;
			this.bgSSHPublicKeyLocation.TabStop = false;
			this.bgSSHPublicKeyLocation.Text = "SSH Public Key";
			// 
			// bSSHPublicKeyOpen
			// 
			this.bSSHPublicKeyOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bSSHPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			this.bSSHPublicKeyOpen.Name = "Gy";
			this.bSSHPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			this.bSSHPublicKeyOpen.TabIndex = 2;
			this.bSSHPublicKeyOpen.Text = "Open";
			this.bSSHPublicKeyOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// tbSSHPublicKeyLocation
			// 
			this.tbSSHPublicKeyLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbSSHPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
			this.tbSSHPublicKeyLocation.Name = "GH";
			this.tbSSHPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
			this.tbSSHPublicKeyLocation.TabIndex = 0;
			// 
			// bSSHPublicKeyBrowse
			// 
			this.bSSHPublicKeyBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.bSSHPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			this.bSSHPublicKeyBrowse.Name = "Gx";
			this.bSSHPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			this.bSSHPublicKeyBrowse.TabIndex = 1;
			this.bSSHPublicKeyBrowse.Text = "Browse...";
			this.bSSHPublicKeyBrowse.Click += new System.EventHandler(this.bBrowse_Click);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.tabContainer);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCreate);
			this.Controls.Add(this.bClear);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tabContainer.ResumeLayout(false);
			this.tabUserStore.ResumeLayout(false);
			this.bgUserAccount.ResumeLayout(false);
			this.bgUserCertificates.ResumeLayout(false);
			this.bgUserFilter.ResumeLayout(false);
			this.tabSystemStore.ResumeLayout(false);
			this.bgSystemCertificates.ResumeLayout(false);
			this.bgSystemFilter.ResumeLayout(false);
			this.tabPFXStore.ResumeLayout(false);
			this.bgPFXCertificates.ResumeLayout(false);
			this.bgPFXFile.ResumeLayout(false);
			this.bgPFXFile.PerformLayout();
			this.tabPEMFile.ResumeLayout(false);
			this.bgPEMInputFile.ResumeLayout(false);
			this.bgPEMInputFile.PerformLayout();
			this.bgPEMFile.ResumeLayout(false);
			this.bgPEMFile.PerformLayout();
			this.tabPublicKey.ResumeLayout(false);
			this.bgPublicKeyData.ResumeLayout(false);
			this.bgPublicKeyData.PerformLayout();
			this.bgPublicKeyLocation.ResumeLayout(false);
			this.bgPublicKeyLocation.PerformLayout();
			this.tabSSHPublicKey.ResumeLayout(false);
			this.bgSSHPublicKeyData.ResumeLayout(false);
			this.bgSSHPublicKeyData.PerformLayout();
			this.bgSSHPublicKeyLocation.ResumeLayout(false);
			this.bgSSHPublicKeyLocation.PerformLayout();
			this.ResumeLayout(false);

		}

		void bClear_Click(object sender, System.EventArgs e) {
			// Clears the selection in all three list views so that no stale highlight is left on a
			// tab the user is not looking at.
			this.lvSystemCertificates.SelectedItems.Clear();
			this.lvUserCertificates.SelectedItems.Clear();
			this.lvPFXCertificates.SelectedItems.Clear();
			this.selectedCertificate = null;
			this.bClear.Enabled = false;
		}

		/// <summary>
		/// Runs on every tab switch and also directly from the constructor and
		/// SetSelectedCertificate. OK is disabled each time, and only the two store tabs reload
		/// anything; the file tabs keep their contents until Open is pressed or their text is
		/// edited.
		/// </summary>
		void tabContainer_SelectedIndexChanged(object sender, System.EventArgs e) {
			bOK.Enabled = false;
			bCreate.Visible = false;

			if (tabContainer.SelectedTab == this.tabSystemStore) {
				// The Create button is shown only here because bCreate_Click writes into the store
				// chosen in cbSystemFilter.
				bCreate.Visible = true;
				this.LoadStoreNames(1, this.cbSystemFilter);
			} else if (tabContainer.SelectedTab == this.tabUserStore) { this.LoadUserStore(); }

		}

		/* ICertificateSink */
		void ICertificateSink.e(byte[] data, string name, string subject, string issuer, int code, int flags) {}
		/// <summary>
		/// Called once for each certificate the manager finds. In private-key mode, items without a
		/// private key are dropped, so they never reach the list view.
		/// </summary>
		void ICertificateSink.D(byte[] data, string name, string subject, string issuer, bool hasPrivateKey) { 
			if (!this.privateKeyMode || hasPrivateKey)
				this.certificates.Add(new CertificateItem(this.certManager.y(), this.certManager.p(), this.certManager.Q(), name)); }
		/// <summary>
		/// The remaining callbacks are accepted and ignored.
		/// </summary>
		void ICertificateSink.O(string name, int code, string description, int flags) {}
		void ICertificateSink.cF(int code, string description) {}
		/// <summary>
		/// Collects each store name the manager reports, for LoadStoreNames to copy into its combo
		/// box.
		/// </summary>
		void ICertificateSink.es(string storeName) { this.storeNames.Add(storeName); }

		[System.Runtime.CompilerServices.SpecialName]
		protected CertificateItem GetSelectedCertificate() { return this.selectedCertificate; }
		[System.Runtime.CompilerServices.SpecialName]
		protected void SetSelectedCertificate(CertificateItem certificate) {
			try {
				if (certificate != null) { 
				switch (certificate.u()) {
				case 0: tabContainer.SelectedTab = this.tabUserStore; break;
				case 1: tabContainer.SelectedTab = this.tabSystemStore; break;
				case 2: tabContainer.SelectedTab = this.tabPFXStore; break;
				case 6: tabContainer.SelectedTab = this.tabPEMFile; break;
				case 8: case 9: tabContainer.SelectedTab = this.tabPublicKey; break;
				case 10: tabContainer.SelectedTab = this.tabSSHPublicKey; break;
				default: break;
				}

				// Called directly for the same reason as in the constructor: the tab may already
				// be selected, in which case no event fires.
				this.tabContainer_SelectedIndexChanged(null, null);

				switch (certificate.u()) {
				// Setting SelectedItem raises cbUserFilter_SelectedIndexChanged, which opens the
				// store and fills the list before SelectCertificate searches it.
				case 0: this.cbUserFilter.SelectedItem = EncodingHelper.d(certificate.f());
					this.SelectCertificate(this.lvUserCertificates, certificate); break;
				case 1: this.cbSystemFilter.SelectedItem = EncodingHelper.d(certificate.f());
					this.SelectCertificate(this.lvSystemCertificates, certificate); break;
				case 2:
					this.tbPFXFileLocation.Text = EncodingHelper.d(certificate.f());
					this.tbPFXPassword.Text = certificate.b();
					// The PFX tab loads nothing on selection, so the file is opened and listed
					// here before the row is matched.
					this.OpenStore(2, this.tbPFXFileLocation.Text, this.tbPFXPassword.Text);
					this.ListCertificates(this.lvPFXCertificates);
					this.SelectCertificate(this.lvPFXCertificates, certificate);
					break;
				case 6: this.ShowPEMKey(certificate); break;
				case 8: case 9: this.ShowPublicKey(certificate); break;
				case 10: this.ShowSSHPublicKey(certificate); break;
				default: break;
				}
				}else{
					// With no saved item, the dialog falls back to the system store tab.
					tabContainer.SelectedTab = this.tabSystemStore;
					tabContainer_SelectedIndexChanged(null, null);
				}
			} catch(Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void LoadUserStore() { 
			string domain = Environment.UserDomainName;
			string user = Environment.UserName;

			if (domain.Length > 0) { this.lCurrentUser.Text = domain + "\\" + user; }
			else { this.lCurrentUser.Text = user; }

			this.LoadStoreNames(0, this.cbUserFilter);
		}

		/// <summary>
		/// Store type 0 enumerates with dj and type 1 with dd; any other type enumerates nothing
		/// and leaves the combo box empty. Selecting index 0 raises the combo's
		/// SelectedIndexChanged handler, which opens the first store and lists it; with no names,
		/// the list view is left as it was.
		/// </summary>
		void LoadStoreNames(int storeType, ComboBox comboBox) {
			this.storeNames.Clear();
			comboBox.Items.Clear();

			this.certManager.C(storeType);
			switch (storeType) { case 0: this.certManager.dj(); break; case 1: this.certManager.dd(); break; }

			string storeName;

			foreach (object item in this.storeNames)
				{ storeName = (string) item; comboBox.Items.Add(storeName); }	
			if (comboBox.Items.Count > 0) { comboBox.SelectedIndex = 0; }
			this.storeNames.Clear();
		}

		/// <summary>
		/// The store type and password are passed to the manager before the encoded store name, so
		/// the call to n sees both.
		/// </summary>
		void OpenStore(int storeType, string store, string password) {
			this.certManager.C(storeType);
			this.certManager.g(password);
			this.certManager.n(EncodingHelper.z(store));
		}

		private void cbUserFilter_SelectedIndexChanged(object sender, System.EventArgs e) {
			// User and system stores are opened with an empty password. SelectedItem is cast
			// straight to string.
			this.OpenStore(0, (string) ((ComboBox) sender).SelectedItem, "");
			this.ListCertificates(this.lvUserCertificates);
		}

		private void cbSystemFilter_SelectedIndexChanged(object sender, System.EventArgs e) {
			this.OpenStore(1, (string) ((ComboBox) sender).SelectedItem, "");
			this.ListCertificates(this.lvSystemCertificates);
		}

		/// <summary>
		/// Empties the view and the buffer, then lets certManager.ds fill the buffer through the D
		/// callback. Each item becomes a row of Issued To, Issued By and the short expiration date,
		/// with the item kept in Tag. The first row is then selected, so a list with any rows
		/// leaves OK enabled.
		/// </summary>
		void ListCertificates(ListView listView) {
			listView.Items.Clear();
			listView.Focus();
			
			this.certificates.Clear();
			this.certManager.ds();

			foreach (object item in this.certificates)  {
				CertificateItem certificate = (CertificateItem) item;

				ListViewItem listItem = new ListViewItem();

				listItem.Text = certificate.An();
				listItem.SubItems.Add(certificate.Ak());
				listItem.SubItems.Add(FormatExpirationDate(certificate.Ag()));
				listItem.Tag = certificate;

				listView.Items.Add(listItem);
			}
			this.certificates.Clear();

			if (listView.Items.Count > 0) { this.SelectCertificate(listView, (CertificateItem) listView.Items[0].Tag); }
		}

		/// <summary>
		/// Clicking blank space selects nothing and keeps the previous choice; a real row becomes
		/// the selection and is passed on to the manager.
		/// </summary>
		void lvCertificates_Click(object sender, System.EventArgs e) {
			ListView listView = sender as ListView;

			if (listView != null && listView.SelectedItems.Count > 0) {
				this.selectedCertificate = (CertificateItem) listView.SelectedItems[0].Tag;
				this.certManager.d(this.selectedCertificate);
				this.bClear.Enabled = this.bOK.Enabled = true;
			}	
		}

		/// <summary>
		/// Rows are matched through EncodingHelper.hc on An() rather than by reference, because the
		/// restored item is a different object from the listed ones. Because MultiSelect is off, a
		/// later match takes the highlight, and the last match becomes the selection. With no
		/// match, the highlight is cleared but selectedCertificate keeps its old value.
		/// </summary>
		void SelectCertificate(ListView listView, CertificateItem certificate) {
			listView.SelectedItems.Clear();
			listView.Focus();

			foreach (ListViewItem listItem in listView.Items) { 
				CertificateItem candidate = (CertificateItem) listItem.Tag;

				if (EncodingHelper.hc(certificate.An(), candidate.An())) {
					listItem.Selected = true;
					listItem.Focused = true;
					this.selectedCertificate = candidate;
					this.bClear.Enabled = this.bOK.Enabled = true;
				}
			}
		}

		private void bBrowse_Click(object sender, System.EventArgs e) {
			// The PEM Browse button falls through to the final branch, where the filter depends on
			// the mode: private-key files only in private-key mode, public or private files
			// otherwise.
			if (sender == this.bPFXBrowse) { this.BrowseFile(this.tbPFXFileLocation, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"); }
			else if (sender == this.bPublicKeyBrowse) { this.BrowseFile(this.tbPublicKeyLocation, "Certificate Files (*.cer;*.der)|*.cer;*.der"); }
			else if (sender == this.bSSHPublicKeyBrowse) { this.BrowseFile(this.tbSSHPublicKeyLocation, "SSH Public Key Files (*)|*"); }
			else { if (this.privateKeyMode) { this.BrowseFile(this.tbPEMFileLocation, "Private Key Files (*.pem;*.priv)|*.pem;*.priv"); }
				   else { this.BrowseFile(this.tbPEMFileLocation, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv"); } }
		}

		private void BrowseFile(TextBox textBox, string filter) {
			// "All Files" is always appended, so the user can pick a file of any extension;
			// cancelling leaves the text box unchanged.
			this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK) {	textBox.Text = this.openFileDialog.FileName; }
		}

		private void ShowPEMKey(CertificateItem certificate) {
			this.tbPEMFileLocation.Text = EncodingHelper.d(certificate.f());
			this.tbPEMPassword.Text = certificate.b();
			String keyText = certificate.Aj();
			this.tbPEMFileData.Text = certificate.Aj();
			String extraText = EncodingHelper.d(certificate.l());

			// Text from l(), when not empty, is appended after a CRLF below the key text from
			// Aj().
			if (extraText.Length > 0) { this.tbPEMFileData.Text += "\r\n" + extraText; }
			this.selectedCertificate = certificate;

			this.bClear.Enabled = this.bOK.Enabled = true;
		}

		private void tbPublicKeyData_ModifiedChanged(object sender, System.EventArgs e) {
			string keyData;

			// ModifiedChanged also fires when ShowPublicKey resets Modified to false; this check
			// makes that second call do nothing, and setting Text from code does not set Modified.
			if (this.tbPublicKeyData.Modified) {
				try {
					keyData = this.tbPublicKeyData.Text;

					// Emptying the box clears the selection and disables OK and Clear.
					if (keyData.Length == 0) { this.ShowPublicKey(null); }
					else { this.ShowPublicKey(new CertificateItem(EncodingHelper.z(keyData))); }
				} catch(Exception ex) {
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Resetting Modified after a parse error lets the next edit raise the event
					// again.
					this.tbPublicKeyData.Modified = false;
				}
			}
		}

		private void ShowPublicKey(CertificateItem certificate) {
			if (certificate != null) {
				// Kind 8 shows its source location and the text from l(); any other kind, such as
				// an item built from pasted text, shows f() as the data with no location.
				if (certificate.u() == 8) {	
					this.tbPublicKeyLocation.Text = EncodingHelper.d(certificate.f());
					this.tbPublicKeyData.Text = EncodingHelper.d(certificate.l()); }
				else {
					this.tbPublicKeyLocation.Text = "";
					this.tbPublicKeyData.Text = EncodingHelper.d(certificate.f()); }

				bClear.Enabled = this.bOK.Enabled = true;
			} else { bClear.Enabled = this.bOK.Enabled = false; }

			// Reset after the Text update, so the next user edit raises ModifiedChanged again.
			this.tbPublicKeyData.Modified = false;
			this.selectedCertificate = certificate;
		}

		private void tbSSHPublicKeyData_ModifiedChanged(object sender, System.EventArgs e) {
			string keyData;

			if (this.tbSSHPublicKeyData.Modified) {
				try {
					keyData = this.tbSSHPublicKeyData.Text;

					if (keyData.Length == 0) { ShowSSHPublicKey(null); }
					else { ShowSSHPublicKey(new CertificateItem(10, EncodingHelper.z(keyData), "", "*")); }
				} catch(Exception ex) {
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.tbSSHPublicKeyData.Modified = false;
				}
			}
		}

		private void ShowSSHPublicKey(CertificateItem certificate) {
			// A null item disables OK and Clear but leaves the typed text in place.
			if (certificate != null) { this.tbSSHPublicKeyData.Text = EncodingHelper.d(certificate.l()); bClear.Enabled = this.bOK.Enabled = true; }
			else { bClear.Enabled = this.bOK.Enabled = false; }
					
			this.tbSSHPublicKeyData.Modified = false;
			this.selectedCertificate = certificate;
		}

		private void bOpen_Click(object sender, System.EventArgs e)
		{
			try {
				CertificateItem certificate;
	
				// Dispatches on the sender, because all four Open buttons share this handler. PFX
				// opens a store of type 2 and lists it; the other three build a single item from
				// the path in their text box.
				if (sender == this.bPFXOpen) {
					this.OpenStore(2, this.tbPFXFileLocation.Text, this.tbPFXPassword.Text);
					this.ListCertificates(this.lvPFXCertificates);
				} else if (sender == this.bPEMOpen) {
					certificate = new CertificateItem(6, this.tbPEMFileLocation.Text, this.tbPEMPassword.Text, "*");
					this.ShowPEMKey(certificate);  }
				else if (sender == this.bPublicKeyOpen) {
					certificate = new CertificateItem(this.tbPublicKeyLocation.Text);
					this.ShowPublicKey(certificate);  }
				else if (sender == this.bSSHPublicKeyOpen) {
					certificate = new CertificateItem(10, this.tbSSHPublicKeyLocation.Text, "", "*");
					this.ShowSSHPublicKey(certificate);  }
			} catch (Exception ex) { MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error); }
		}

		private void bChangeUser_Click(object sender, System.EventArgs e)
		{
			try {
				ChangeUserForm changeUserForm = new ChangeUserForm();
				
				if (changeUserForm.ShowDialog(this) == DialogResult.OK) {
					// Passes the two values from the dialog to userSettings, then refreshes the
					// user label and store names. The label still shows the identity of the
					// running process.
					this.userSettings.y(changeUserForm.h(), changeUserForm.S());   this.LoadUserStore();
				}
			} catch (Exception ex) { MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error); }
		}

		private void bCreate_Click(object sender, System.EventArgs e) {
			// Windows versions with a major version of 5 or lower get only a message and no
			// certificate.
			if (Environment.OSVersion.Version.Major <= 5) { 
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try {
				// A separate manager is used, with null where the form's own manager receives
				// this, so its calls do not reach this form's sink callbacks.
				CertificateManager manager = new CertificateManager(null, new object());

				// The platform security API is turned off only while the certificate is generated
				// and turned back on afterwards. If generation throws, the setting is not restored
				// and the error is shown in the message box below.
				manager.d("UsePlatformSecurityAPI=false");
				manager.d(new CertificateItem());
				manager.m().g("1.3.6.1.5.5.7.3.1");
				manager.C(1);
				// The store name comes from the system combo box, matching store type 1.
				manager.n(EncodingHelper.Lr((string)this.cbSystemFilter.SelectedItem));
				manager.A(1825);
				manager.W("sha256");
				// Random.Next(Int32.MaxValue) yields a non-negative value below Int32.MaxValue.
				manager.T("CN=MelmeTroServer", new System.Random().Next(Int32.MaxValue));
				manager.d("UsePlatformSecurityAPI=true");

				// Refreshes the system list and then highlights the new item, matched by An()
				// against the manager's item.
				this.ListCertificates(this.lvSystemCertificates);
				if (this.lvSystemCertificates.Items.Count > 0)
				{
					this.SelectCertificate(this.lvSystemCertificates, manager.m());
				}
				} catch (Exception ex) { MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error); }
			}
		}

		/// <summary>
		/// This is a static field, so it is set before FormatExpirationDate first runs, even though
		/// it is declared last.
		/// </summary>
		private static IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
	}
}
