/*
 * A modal dialog lets the user pick a certificate or key from a system store, a user store, a PFX
 * file, PEM data, a public key or certificate file, or SSH public key text. The constructor's mode
 * decides which tabs remain, and OnTabChanged reloads store names whenever a store tab is shown.
 * The form hands itself to a CertificateManager as listener. LoadStoreNames and ListCertificates
 * clear a shared list, call the manager, and then read back whatever the listener methods iz and x
 * appended during that call. Every selection path ends by assigning selectedCertificate and
 * turning the OK and Clear buttons on or off.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Collections;

#pragma warning disable

namespace Buffering
{
	/// <summary>
	/// Implements ICertificateListener so that the manager built in the constructor, which receives
	/// this form, can report store names and certificate entries back into the form's scratch
	/// lists.
	/// </summary>
	class CertificateSelectorForm : Form, ICertificateListener
	{
		private Button bCancel;
		private Button bOK;
		private Button bClear;
		private Button bNewSelfSigned;
		private TabControl tcMain;
		private TabPage tpSystemStore;
		private TabPage tpUserStore;
		private TabPage tpPFXStore;
		private TabPage tpPEM;
		private TabPage tpPublicKey;
		private TabPage tpSSHPubKey;
		private GroupBox gbSystemStore;
		private GroupBox gbSystemCerts;
		private ComboBox cbSystemStore;
		private ListView lvSystemCerts;
		private ColumnHeader cSystemIssuedTo;
		private ColumnHeader cSystemIssuedBy;
		private ColumnHeader cSystemExpirationDate;
		private GroupBox gbUserCerts;
		private ListView lvUserCerts;
		private ColumnHeader cUserIssuedTo;
		private ColumnHeader cUserIssuedBy;
		private ColumnHeader cUserExpirationDate;
		private GroupBox gbUserStore;
		private ComboBox cbUserStore;
		private GroupBox gbUser;
		private GroupBox gbPFXCerts;
		private ListView lvPFXCerts;
		private ColumnHeader cPFXIssuedTo;
		private ColumnHeader cPFXIssuedBy;
		private ColumnHeader cPFXExpirationDate;
		private GroupBox gbPFXFile;
		private Button bPFXBrowse;
		private GroupBox gbPEM;
		private TextBox tbPEM;
		private TextBox tbPFXLocation;
		private Button bPFXOpen;
		private GroupBox gbPublicKey;
		private TextBox tbPublicKey;
		private GroupBox gbPublicKeyFile;
		private Button bPublicKeyOpen;
		private Button bPublicKeyBrowse;
		private TextBox tbPublicKeyLocation;
		private OpenFileDialog openFileDialog;
		private Label lbUserName;
		private Button bChangeUser;
		private Label lbPFXPassword;
		private TextBox tbPFXPassword;
		private Label lbPFXLocation;
		private GroupBox gbPEMFile;
		private Label lbPEMPassword;
		private TextBox tbPEMPassword;
		private Label lbPEMLocation;
		private Button bPEMOpen;
		private TextBox tbPEMLocation;
		private Button bPEMBrowse;
		private GroupBox gbSSHPubKey;
		private TextBox tbSSHPubKey;

		private GroupBox gbSSHPubKeyFile;
		private Button bSSHPubKeyOpen;
		private TextBox tbSSHPubKeyLocation;
		private Button bSSHPubKeyBrowse;
		/// <summary>
		/// Parses an expiry string of the exact form day-abbreviated month-year 24h time, using the
		/// invariant culture so that month names are matched in English whatever the user's locale.
		/// It returns the current culture's short date, so "05-Mar-2030 14:00:00" becomes
		/// "3/5/2030" under en-US; any other layout makes ParseExact throw.
		/// </summary>
		private static string FormatDate(string value)
		{
			string result = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
			return result;
		}

		/// <summary>
		/// Mode 1 is the public-key mode, so this opens the dialog with every tab present and User
		/// Store selected.
		/// </summary>
		public CertificateSelectorForm() : this(1)
		{
		}

		/// <summary>
		/// Returned by GetSelectedCertificate; stays null until a list click, SelectCertificate or
		/// one of the Show methods assigns it, and Clear sets it back to null.
		/// </summary>
		private CertificateItem selectedCertificate = null;

		private CertificateManager certificateManager = null;

		private UserIdentityStore userIdentityStore = null;

		/// <summary>
		/// Scratch buffer that x appends to while ListCertificates runs; it is emptied before and
		/// after each listing, so it is empty between calls.
		/// </summary>
		private ArrayList certificates = new ArrayList();

		/// <summary>
		/// Scratch buffer that iz appends to while LoadStoreNames runs; it is cleared on both sides
		/// of each load.
		/// </summary>
		private ArrayList storeNames = new ArrayList();

		/// <summary>
		/// True for any mode other than 1; when set, x drops certificates lacking a private key and
		/// the PEM browse filter offers private key files.
		/// </summary>
		private bool privateKeyMode = false;

		/// <summary>
		/// Mode traces: 1 keeps all six tabs and selects User Store; 3 leaves only System Store;
		/// any other value, such as 2, keeps System, User, PFX and PEM. InitializeComponent must
		/// run first because the tab removals and selection touch its controls.
		/// </summary>
		public CertificateSelectorForm(int mode)
		{
			privateKeyMode = !(mode == 1);
			InitializeComponent();
			certificateManager = new CertificateManager(this, this);
			userIdentityStore = new UserIdentityStore();
			bool publicMode = !privateKeyMode;
			if (!publicMode)
			{
				Name = "PrivateKeySelectorForm";
				Text = "Select a Private Key";
				tcMain.TabPages.Remove(tpPublicKey);
				tcMain.TabPages.Remove(tpSSHPubKey);
				publicMode = !(mode == 3);
				if (!publicMode)
				{
					tcMain.TabPages.Remove(tpPEM);
					tcMain.TabPages.Remove(tpPFXStore);
					tcMain.TabPages.Remove(tpUserStore);
				}
				tcMain.SelectedTab = tpSystemStore;
			}
			else
			{
				tcMain.SelectedTab = tpUserStore;
			}
			// Called directly because System Store is index 0, which is already selected after
			// InitializeComponent, so selecting it again raises no SelectedIndexChanged and the
			// store list would otherwise never load.
			OnTabChanged(null, null);
		}

		// NOTE: The following procedure is required by the Windows Form Designer

		private void InitializeComponent()
		{
			bCancel = new Button();
			bOK = new Button();
			bClear = new Button();
			bNewSelfSigned = new Button();
			openFileDialog = new OpenFileDialog();
			tcMain = new TabControl();
			tpUserStore = new TabPage();
			gbUser = new GroupBox();
			lbUserName = new Label();
			bChangeUser = new Button();
			gbUserCerts = new GroupBox();
			lvUserCerts = new ListView();
			cUserIssuedTo = new ColumnHeader();
			cUserIssuedBy = new ColumnHeader();
			cUserExpirationDate = new ColumnHeader();
			gbUserStore = new GroupBox();
			cbUserStore = new ComboBox();
			tpSystemStore = new TabPage();
			gbSystemCerts = new GroupBox();
			lvSystemCerts = new ListView();
			cSystemIssuedTo = new ColumnHeader();
			cSystemIssuedBy = new ColumnHeader();
			cSystemExpirationDate = new ColumnHeader();
			gbSystemStore = new GroupBox();
			cbSystemStore = new ComboBox();
			tpPFXStore = new TabPage();
			gbPFXCerts = new GroupBox();
			lvPFXCerts = new ListView();
			cPFXIssuedTo = new ColumnHeader();
			cPFXIssuedBy = new ColumnHeader();
			cPFXExpirationDate = new ColumnHeader();
			gbPFXFile = new GroupBox();
			lbPFXPassword = new Label();
			tbPFXLocation = new TextBox();
			tbPFXPassword = new TextBox();
			bPFXBrowse = new Button();
			lbPFXLocation = new Label();
			bPFXOpen = new Button();
			tpPEM = new TabPage();
			gbPEMFile = new GroupBox();
			lbPEMPassword = new Label();
			tbPEMPassword = new TextBox();
			lbPEMLocation = new Label();
			bPEMOpen = new Button();
			tbPEMLocation = new TextBox();
			bPEMBrowse = new Button();
			gbPEM = new GroupBox();
			tbPEM = new TextBox();
			tpPublicKey = new TabPage();
			gbPublicKey = new GroupBox();
			tbPublicKey = new TextBox();
			gbPublicKeyFile = new GroupBox();
			bPublicKeyOpen = new Button();
			tbPublicKeyLocation = new TextBox();
			bPublicKeyBrowse = new Button();
			tpSSHPubKey = new TabPage();
			gbSSHPubKey = new GroupBox();
			tbSSHPubKey = new TextBox();
			gbSSHPubKeyFile = new GroupBox();
			bSSHPubKeyOpen = new Button();
			tbSSHPubKeyLocation = new TextBox();
			bSSHPubKeyBrowse = new Button();
			tcMain.SuspendLayout();
			tpUserStore.SuspendLayout();
			gbUser.SuspendLayout();
			gbUserCerts.SuspendLayout();
			gbUserStore.SuspendLayout();
			tpSystemStore.SuspendLayout();
			gbSystemCerts.SuspendLayout();
			gbSystemStore.SuspendLayout();
			tpPFXStore.SuspendLayout();
			gbPFXCerts.SuspendLayout();
			gbPFXFile.SuspendLayout();
			tpPEM.SuspendLayout();
			gbPEMFile.SuspendLayout();
			gbPEM.SuspendLayout();
			tpPublicKey.SuspendLayout();
			gbPublicKey.SuspendLayout();
			gbPublicKeyFile.SuspendLayout();
			tpSSHPubKey.SuspendLayout();
			gbSSHPubKey.SuspendLayout();
			SuspendLayout();
			// 
			// bCancel
			// 
			bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			bCancel.DialogResult = DialogResult.Cancel;
			bCancel.Location = new System.Drawing.Point(525, 334);
			bCancel.Name = "bCancel";
			bCancel.Size = new System.Drawing.Size(75, 23);
			bCancel.TabIndex = 6;
			bCancel.Text = "Cancel";
			// 
			// bOK
			// 
			bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			bOK.DialogResult = DialogResult.OK;
			bOK.Location = new System.Drawing.Point(444, 334);
			bOK.Name = "bOK";
			bOK.Size = new System.Drawing.Size(75, 23);
			bOK.TabIndex = 5;
			bOK.Text = "OK";
			bOK.Enabled = false;
			// 
			// bClear
			// 
			bClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			bClear.Location = new System.Drawing.Point(12, 334);
			bClear.Name = "bClear";
			bClear.Size = new System.Drawing.Size(75, 23);
			bClear.TabIndex = 6;
			bClear.Text = "Clear";
			bClear.Click += new EventHandler(OnClearClick);
			bClear.Enabled = false;
			// 
			// bNewSelfSigned
			// 
			bNewSelfSigned.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			bNewSelfSigned.Location = new System.Drawing.Point(93, 334);
			bNewSelfSigned.Name = "bNewSelfSigned";
			bNewSelfSigned.Size = new System.Drawing.Size(125, 23);
			bNewSelfSigned.TabIndex = 6;
			bNewSelfSigned.Text = "Create New Certificate";
			bNewSelfSigned.Click += new EventHandler(OnCreateCertificateClick);
			// 
			// tcMain
			// 
			tcMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tcMain.Controls.Add(tpSystemStore);
			tcMain.Controls.Add(tpUserStore);
			tcMain.Controls.Add(tpPFXStore);
			tcMain.Controls.Add(tpPEM);
			tcMain.Controls.Add(tpPublicKey);
			tcMain.Controls.Add(tpSSHPubKey);
			tcMain.Location = new System.Drawing.Point(12, 12);
			tcMain.Name = "tcMain";
			tcMain.SelectedIndex = 0;
			tcMain.Size = new System.Drawing.Size(588, 316);
			tcMain.TabIndex = 7;
			tcMain.SelectedIndexChanged += new EventHandler(OnTabChanged);
			// 
			// tpSystemStore
			// 
			tpSystemStore.Controls.Add(gbSystemCerts);
			tpSystemStore.Controls.Add(gbSystemStore);
			tpSystemStore.Location = new System.Drawing.Point(4, 22);
			tpSystemStore.Name = "tpSystemStore";
			tpSystemStore.Size = new System.Drawing.Size(580, 290);
			tpSystemStore.TabIndex = 0;
			tpSystemStore.Text = "System Store";
			// 
			// gbSystemCerts
			// 
			gbSystemCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbSystemCerts.Controls.Add(lvSystemCerts);
			gbSystemCerts.Location = new System.Drawing.Point(3, 55);
			gbSystemCerts.Name = "gbSystemCerts";
			gbSystemCerts.Size = new System.Drawing.Size(574, 232);
			gbSystemCerts.TabIndex = 1;
			gbSystemCerts.TabStop = false;
			gbSystemCerts.Text = "Certificates";
			// 
			// lvSystemCerts
			// 
			lvSystemCerts.AllowColumnReorder = true;
			lvSystemCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvSystemCerts.Columns.AddRange(new ColumnHeader[] { cSystemIssuedTo, cSystemIssuedBy, cSystemExpirationDate });
			lvSystemCerts.Location = new System.Drawing.Point(6, 19);
			lvSystemCerts.Name = "lvSystemCerts";
			lvSystemCerts.MultiSelect = false;
			lvSystemCerts.HideSelection = false;
			lvSystemCerts.FullRowSelect = true;
			lvSystemCerts.Size = new System.Drawing.Size(562, 207);
			lvSystemCerts.TabIndex = 0;
			lvSystemCerts.View = View.Details;
			lvSystemCerts.Click += new EventHandler(OnCertificateListClick);
			// 
			// cSystemIssuedTo
			// 
			cSystemIssuedTo.Text = "Issued To";
			cSystemIssuedTo.Width = 204;
			// 
			// cSystemIssuedBy
			// 
			cSystemIssuedBy.Text = "Issued By";
			cSystemIssuedBy.Width = 204;
			// 
			// cSystemExpirationDate
			// 
			cSystemExpirationDate.Text = "Expiration Date";
			cSystemExpirationDate.Width = 150;
			// 
			// gbSystemStore
			// 
			gbSystemStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbSystemStore.Controls.Add(cbSystemStore);
			gbSystemStore.Location = new System.Drawing.Point(3, 3);
			gbSystemStore.Name = "gbSystemStore";
			gbSystemStore.Size = new System.Drawing.Size(574, 46);
			gbSystemStore.TabIndex = 0;
			gbSystemStore.TabStop = false;
			gbSystemStore.Text = "Store";
			// 
			// cbSystemStore
			// 
			cbSystemStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cbSystemStore.Location = new System.Drawing.Point(6, 19);
			cbSystemStore.Name = "cbSystemStore";
			cbSystemStore.Size = new System.Drawing.Size(562, 21);
			cbSystemStore.TabIndex = 0;
			cbSystemStore.DropDownStyle = ComboBoxStyle.DropDownList;
			cbSystemStore.SelectedIndexChanged += new EventHandler(OnSystemStoreChanged);
			// 
			// tpUserStore
			// 
			tpUserStore.Controls.Add(gbUser);
			tpUserStore.Controls.Add(gbUserCerts);
			tpUserStore.Controls.Add(gbUserStore);
			tpUserStore.Location = new System.Drawing.Point(4, 22);
			tpUserStore.Name = "tpUserStore";
			tpUserStore.Size = new System.Drawing.Size(580, 290);
			tpUserStore.TabIndex = 1;
			tpUserStore.Text = "User Store";
			// 
			// gbUser
			// 
			gbUser.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			gbUser.Controls.Add(lbUserName);
			gbUser.Controls.Add(bChangeUser);
			gbUser.Location = new System.Drawing.Point(329, 3);
			gbUser.Name = "gbUser";
			gbUser.Size = new System.Drawing.Size(248, 46);
			gbUser.TabIndex = 1;
			gbUser.TabStop = false;
			gbUser.Text = "User Account";
			// 
			// lbUserName
			// 
			lbUserName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lbUserName.Location = new System.Drawing.Point(6, 22);
			lbUserName.Name = "lbUserName";
			lbUserName.Size = new System.Drawing.Size(155, 18);
			lbUserName.TabIndex = 0;
			lbUserName.Text = "Current User";
			// 
			// bChangeUser
			// 
			bChangeUser.Location = new System.Drawing.Point(167, 17);
			bChangeUser.Name = "bChangeUser";
			bChangeUser.Size = new System.Drawing.Size(75, 23);
			bChangeUser.TabIndex = 1;
			bChangeUser.Text = "Change...";
			bChangeUser.Click += new EventHandler(OnChangeUserClick);
			// 
			// gbUserCerts
			// 
			gbUserCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbUserCerts.Controls.Add(lvUserCerts);
			gbUserCerts.Location = new System.Drawing.Point(3, 55);
			gbUserCerts.Name = "gbUserCerts";
			gbUserCerts.Size = new System.Drawing.Size(574, 232);
			gbUserCerts.TabIndex = 2;
			gbUserCerts.TabStop = false;
			gbUserCerts.Text = "Certificates";
			// 
			// lvUserCerts
			// 
			lvUserCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvUserCerts.Columns.AddRange(new ColumnHeader[] { cUserIssuedTo, cUserIssuedBy, cUserExpirationDate });
			lvUserCerts.Location = new System.Drawing.Point(6, 19);
			lvUserCerts.Name = "lvUserCerts";
			lvUserCerts.MultiSelect = false;
			lvUserCerts.HideSelection = false;
			lvUserCerts.FullRowSelect = true;
			lvUserCerts.Size = new System.Drawing.Size(562, 207);
			lvUserCerts.TabIndex = 0;
			lvUserCerts.View = View.Details;
			lvUserCerts.Click += new EventHandler(OnCertificateListClick);
			// 
			// cUserIssuedTo
			// 
			cUserIssuedTo.Text = "Issued To";
			cUserIssuedTo.Width = 204;
			// 
			// cUserIssuedBy
			// 
			cUserIssuedBy.Text = "Issued By";
			cUserIssuedBy.Width = 204;
			// 
			// cUserExpirationDate
			// 
			cUserExpirationDate.Text = "Expiration Date";
			cUserExpirationDate.Width = 150;
			// 
			// gbUserStore
			// 
			gbUserStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbUserStore.Controls.Add(cbUserStore);
			gbUserStore.Location = new System.Drawing.Point(3, 3);
			gbUserStore.Name = "gbUserStore";
			gbUserStore.Size = new System.Drawing.Size(320, 46);
			gbUserStore.TabIndex = 0;
			gbUserStore.TabStop = false;
			gbUserStore.Text = "Store";
			// 
			// cbUserStore
			// 
			cbUserStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cbUserStore.Location = new System.Drawing.Point(6, 19);
			cbUserStore.Name = "cbUserStore";
			cbUserStore.Size = new System.Drawing.Size(308, 21);
			cbUserStore.TabIndex = 0;
			cbUserStore.SelectedIndexChanged += new EventHandler(OnUserStoreChanged);
			// 
			// tpPFXStore
			// 
			tpPFXStore.Controls.Add(gbPFXCerts);
			tpPFXStore.Controls.Add(gbPFXFile);
			tpPFXStore.Location = new System.Drawing.Point(4, 22);
			tpPFXStore.Name = "tpPFXStore";
			tpPFXStore.Size = new System.Drawing.Size(580, 290);
			tpPFXStore.TabIndex = 2;
			tpPFXStore.Text = "PFX Store";
			// 
			// gbPFXCerts
			// 
			gbPFXCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbPFXCerts.Controls.Add(lvPFXCerts);
			gbPFXCerts.Location = new System.Drawing.Point(3, 83);
			gbPFXCerts.Name = "gbPFXCerts";
			gbPFXCerts.Size = new System.Drawing.Size(574, 204);
			gbPFXCerts.TabIndex = 1;
			gbPFXCerts.TabStop = false;
			gbPFXCerts.Text = "Certificates";
			// 
			// lvPFXCerts
			// 
			lvPFXCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvPFXCerts.Columns.AddRange(new ColumnHeader[] { cPFXIssuedTo, cPFXIssuedBy, cPFXExpirationDate });
			lvPFXCerts.Location = new System.Drawing.Point(6, 19);
			lvPFXCerts.Name = "lvPFXCerts";
			lvPFXCerts.MultiSelect = false;
			lvPFXCerts.HideSelection = false;
			lvPFXCerts.FullRowSelect = true;
			lvPFXCerts.Size = new System.Drawing.Size(562, 179);
			lvPFXCerts.TabIndex = 0;
			lvPFXCerts.View = View.Details;
			lvPFXCerts.Click += new EventHandler(OnCertificateListClick);
			// 
			// cPFXIssuedTo
			// 
			cPFXIssuedTo.Text = "Issued To";
			cPFXIssuedTo.Width = 204;
			// 
			// cPFXIssuedBy
			// 
			cPFXIssuedBy.Text = "Issued By";
			cPFXIssuedBy.Width = 204;
			// 
			// cPFXExpirationDate
			// 
			cPFXExpirationDate.Text = "Expiration Date";
			cPFXExpirationDate.Width = 150;
			// 
			// gbPFXFile
			// 
			gbPFXFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbPFXFile.Controls.Add(lbPFXPassword);
			gbPFXFile.Controls.Add(tbPFXLocation);
			gbPFXFile.Controls.Add(tbPFXPassword);
			gbPFXFile.Controls.Add(bPFXBrowse);
			gbPFXFile.Controls.Add(lbPFXLocation);
			gbPFXFile.Controls.Add(bPFXOpen);
			gbPFXFile.Location = new System.Drawing.Point(3, 3);
			gbPFXFile.Name = "gbPFXFile";
			gbPFXFile.Size = new System.Drawing.Size(574, 74);
			gbPFXFile.TabIndex = 0;
			gbPFXFile.TabStop = false;
			gbPFXFile.Text = "PFX File";
			// 
			// lbPFXPassword
			// 
			lbPFXPassword.Location = new System.Drawing.Point(6, 50);
			lbPFXPassword.Name = "lbPFXPassword";
			lbPFXPassword.Size = new System.Drawing.Size(120, 13);
			lbPFXPassword.TabIndex = 3;
			lbPFXPassword.Text = "Password (Optional):";
			// 
			// tbPFXLocation
			// 
			tbPFXLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbPFXLocation.Location = new System.Drawing.Point(132, 18);
			tbPFXLocation.Name = "tbPFXLocation";
			tbPFXLocation.Size = new System.Drawing.Size(355, 20);
			tbPFXLocation.TabIndex = 1;
			// 
			// tbPFXPassword
			// 
			tbPFXPassword.Location = new System.Drawing.Point(132, 47);
			tbPFXPassword.Name = "tbPFXPassword";
			tbPFXPassword.PasswordChar = '*';
			tbPFXPassword.Size = new System.Drawing.Size(200, 20);
			tbPFXPassword.TabIndex = 4;
			// 
			// bPFXBrowse
			// 
			bPFXBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bPFXBrowse.Location = new System.Drawing.Point(493, 16);
			bPFXBrowse.Name = "bPFXBrowse";
			bPFXBrowse.Size = new System.Drawing.Size(75, 23);
			bPFXBrowse.TabIndex = 2;
			bPFXBrowse.Text = "Browse...";
			bPFXBrowse.Click += new EventHandler(OnBrowseClick);
			// 
			// lbPFXLocation
			// 
			lbPFXLocation.Location = new System.Drawing.Point(6, 21);
			lbPFXLocation.Name = "lbPFXLocation";
			lbPFXLocation.Size = new System.Drawing.Size(120, 13);
			lbPFXLocation.TabIndex = 0;
			lbPFXLocation.Text = "PFX File Location:";
			// 
			// bPFXOpen
			// 
			bPFXOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bPFXOpen.Location = new System.Drawing.Point(493, 45);
			bPFXOpen.Name = "bPFXOpen";
			bPFXOpen.Size = new System.Drawing.Size(75, 23);
			bPFXOpen.TabIndex = 5;
			bPFXOpen.Text = "Open";
			bPFXOpen.Click += new EventHandler(OnOpenClick);
			// 
			// tpPEM
			// 
			tpPEM.Controls.Add(gbPEMFile);
			tpPEM.Controls.Add(gbPEM);
			tpPEM.Location = new System.Drawing.Point(4, 22);
			tpPEM.Name = "tpPEM";
			tpPEM.Size = new System.Drawing.Size(580, 290);
			tpPEM.TabIndex = 3;
			tpPEM.Text = "PEM";
			// 
			// gbPEMFile
			// 
			gbPEMFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbPEMFile.Controls.Add(lbPEMPassword);
			gbPEMFile.Controls.Add(tbPEMPassword);
			gbPEMFile.Controls.Add(lbPEMLocation);
			gbPEMFile.Controls.Add(bPEMOpen);
			gbPEMFile.Controls.Add(tbPEMLocation);
			gbPEMFile.Controls.Add(bPEMBrowse);
			gbPEMFile.Location = new System.Drawing.Point(3, 3);
			gbPEMFile.Name = "gbPEMFile";
			gbPEMFile.Size = new System.Drawing.Size(574, 74);
			gbPEMFile.TabIndex = 0;
			gbPEMFile.TabStop = false;
			gbPEMFile.Text = "PEM File";
			// 
			// lbPEMPassword
			// 
			lbPEMPassword.Location = new System.Drawing.Point(6, 50);
			lbPEMPassword.Name = "lbPEMPassword";
			lbPEMPassword.Size = new System.Drawing.Size(120, 13);
			lbPEMPassword.TabIndex = 3;
			lbPEMPassword.Text = "Password (Optional):";
			// 
			// tbPEMPassword
			// 
			tbPEMPassword.Location = new System.Drawing.Point(132, 47);
			tbPEMPassword.Name = "tbPEMPassword";
			tbPEMPassword.PasswordChar = '*';
			tbPEMPassword.Size = new System.Drawing.Size(200, 20);
			tbPEMPassword.TabIndex = 4;
			// 
			// lbPEMLocation
			// 
			lbPEMLocation.Location = new System.Drawing.Point(6, 21);
			lbPEMLocation.Name = "lbPEMLocation";
			lbPEMLocation.Size = new System.Drawing.Size(120, 13);
			lbPEMLocation.TabIndex = 0;
			lbPEMLocation.Text = "PEM File Location:";
			// 
			// bPEMOpen
			// 
			bPEMOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bPEMOpen.Location = new System.Drawing.Point(493, 45);
			bPEMOpen.Name = "bPEMOpen";
			bPEMOpen.Size = new System.Drawing.Size(75, 23);
			bPEMOpen.TabIndex = 5;
			bPEMOpen.Text = "Open";
			bPEMOpen.Click += new EventHandler(OnOpenClick);
			// 
			// tbPEMLocation
			// 
			tbPEMLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbPEMLocation.Location = new System.Drawing.Point(132, 18);
			tbPEMLocation.Name = "tbPEMLocation";
			tbPEMLocation.Size = new System.Drawing.Size(355, 20);
			tbPEMLocation.TabIndex = 1;
			// 
			// bPEMBrowse
			// 
			bPEMBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bPEMBrowse.Location = new System.Drawing.Point(493, 16);
			bPEMBrowse.Name = "bPEMBrowse";
			bPEMBrowse.Size = new System.Drawing.Size(75, 23);
			bPEMBrowse.TabIndex = 2;
			bPEMBrowse.Text = "Browse...";
			bPEMBrowse.Click += new EventHandler(OnBrowseClick);
			// 
			// gbPEM
			// 
			gbPEM.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbPEM.Controls.Add(tbPEM);
			gbPEM.Location = new System.Drawing.Point(3, 83);
			gbPEM.Name = "gbPEM";
			gbPEM.Size = new System.Drawing.Size(574, 204);
			gbPEM.TabIndex = 1;
			gbPEM.TabStop = false;
			gbPEM.Text = "PEM-Encoded Key";
			// 
			// tbPEM
			// 
			tbPEM.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tbPEM.Font = new System.Drawing.Font("Courier New", 8.25f);
			tbPEM.Location = new System.Drawing.Point(6, 19);
			tbPEM.Multiline = true;
			tbPEM.Name = "tbPEM";
			tbPEM.ScrollBars = ScrollBars.Both;
			tbPEM.Size = new System.Drawing.Size(562, 179);
			tbPEM.TabIndex = 0;
			// 
			// tpPublicKey
			// 
			tpPublicKey.Controls.Add(gbPublicKey);
			tpPublicKey.Controls.Add(gbPublicKeyFile);
			tpPublicKey.Location = new System.Drawing.Point(4, 22);
			tpPublicKey.Name = "tpPublicKey";
			tpPublicKey.Size = new System.Drawing.Size(580, 290);
			tpPublicKey.TabIndex = 4;
			tpPublicKey.Text = "Public Key / Certificate";
			// 
			// gbPublicKey
			// 
			gbPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbPublicKey.Controls.Add(tbPublicKey);
			gbPublicKey.Location = new System.Drawing.Point(3, 55);
			gbPublicKey.Name = "gbPublicKey";
			gbPublicKey.Size = new System.Drawing.Size(574, 232);
			gbPublicKey.TabIndex = 1;
			gbPublicKey.TabStop = false;
			gbPublicKey.Text = "Public Key Data";
			// 
			// tbPublicKey
			// 
			tbPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tbPublicKey.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			tbPublicKey.Location = new System.Drawing.Point(6, 19);
			tbPublicKey.Multiline = true;
			tbPublicKey.Name = "tbPublicKey";
			tbPublicKey.ScrollBars = ScrollBars.Both;
			tbPublicKey.Size = new System.Drawing.Size(562, 207);
			tbPublicKey.TabIndex = 0;
			tbPublicKey.ModifiedChanged += new EventHandler(OnPublicKeyModified);
			// 
			// gbPublicKeyFile
			// 
			gbPublicKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbPublicKeyFile.Controls.Add(bPublicKeyOpen);
			gbPublicKeyFile.Controls.Add(tbPublicKeyLocation);
			gbPublicKeyFile.Controls.Add(bPublicKeyBrowse);
			gbPublicKeyFile.Location = new System.Drawing.Point(3, 3);
			gbPublicKeyFile.Name = "gbPublicKeyFile";
			gbPublicKeyFile.Size = new System.Drawing.Size(574, 46);
			gbPublicKeyFile.TabIndex = 0;
			gbPublicKeyFile.TabStop = false;
			gbPublicKeyFile.Text = "Public Key";
			// 
			// bPublicKeyOpen
			// 
			bPublicKeyOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bPublicKeyOpen.Location = new System.Drawing.Point(493, 17);
			bPublicKeyOpen.Name = "bPublicKeyOpen";
			bPublicKeyOpen.Size = new System.Drawing.Size(75, 23);
			bPublicKeyOpen.TabIndex = 2;
			bPublicKeyOpen.Text = "Open";
			bPublicKeyOpen.Click += new EventHandler(OnOpenClick);
			// 
			// tbPublicKeyLocation
			// 
			tbPublicKeyLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbPublicKeyLocation.Location = new System.Drawing.Point(6, 19);
			tbPublicKeyLocation.Name = "tbPublicKeyLocation";
			tbPublicKeyLocation.Size = new System.Drawing.Size(400, 20);
			tbPublicKeyLocation.TabIndex = 0;
			// 
			// bPublicKeyBrowse
			// 
			bPublicKeyBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bPublicKeyBrowse.Location = new System.Drawing.Point(412, 17);
			bPublicKeyBrowse.Name = "bPublicKeyBrowse";
			bPublicKeyBrowse.Size = new System.Drawing.Size(75, 23);
			bPublicKeyBrowse.TabIndex = 1;
			bPublicKeyBrowse.Text = "Browse...";
			bPublicKeyBrowse.Click += new EventHandler(OnBrowseClick);
			// 
			// tpSSHPubKey
			// 
			tpSSHPubKey.Controls.Add(gbSSHPubKeyFile);
			tpSSHPubKey.Controls.Add(gbSSHPubKey);
			tpSSHPubKey.Location = new System.Drawing.Point(4, 22);
			tpSSHPubKey.Name = "tpSSHPubKey";
			tpSSHPubKey.Size = new System.Drawing.Size(580, 290);
			tpSSHPubKey.TabIndex = 5;
			tpSSHPubKey.Text = "SSH Public Key";
			// 
			// gbSSHPubKey
			// 
			gbSSHPubKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gbSSHPubKey.Controls.Add(tbSSHPubKey);
			gbSSHPubKey.Location = new System.Drawing.Point(3, 55);
			gbSSHPubKey.Name = "gbSSHPubKey";
			gbSSHPubKey.Size = new System.Drawing.Size(574, 232);
			gbSSHPubKey.TabIndex = 1;
			gbSSHPubKey.TabStop = false;
			gbSSHPubKey.Text = "SSH Public Key Data";
			// 
			// tbSSHPubKey
			// 
			tbSSHPubKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tbSSHPubKey.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			tbSSHPubKey.Location = new System.Drawing.Point(6, 19);
			tbSSHPubKey.Multiline = true;
			tbSSHPubKey.Name = "tbSSHPubKey";
			tbSSHPubKey.ScrollBars = ScrollBars.Both;
			tbSSHPubKey.Size = new System.Drawing.Size(562, 207);
			tbSSHPubKey.TabIndex = 0;
			tbSSHPubKey.ModifiedChanged += new EventHandler(OnSSHPublicKeyModified);
			// 
			// gbSSHPubKeyFile
			// 
			gbSSHPubKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbSSHPubKeyFile.Controls.Add(bSSHPubKeyOpen);
			gbSSHPubKeyFile.Controls.Add(tbSSHPubKeyLocation);
			gbSSHPubKeyFile.Controls.Add(bSSHPubKeyBrowse);
			gbSSHPubKeyFile.Location = new System.Drawing.Point(3, 3);
			gbSSHPubKeyFile.Name = "gbSSHPubKeyFile";
			gbSSHPubKeyFile.Size = new System.Drawing.Size(574, 46);
			gbSSHPubKeyFile.TabIndex = 0;
			gbSSHPubKeyFile.TabStop = false;
			gbSSHPubKeyFile.Text = "SSH Public Key";
			// 
			// bSSHPubKeyOpen
			// 
			bSSHPubKeyOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bSSHPubKeyOpen.Location = new System.Drawing.Point(493, 17);
			bSSHPubKeyOpen.Name = "bSSHPubKeyOpen";
			bSSHPubKeyOpen.Size = new System.Drawing.Size(75, 23);
			bSSHPubKeyOpen.TabIndex = 2;
			bSSHPubKeyOpen.Text = "Open";
			bSSHPubKeyOpen.Click += new EventHandler(OnOpenClick);
			// 
			// tbSSHPubKeyLocation
			// 
			tbSSHPubKeyLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbSSHPubKeyLocation.Location = new System.Drawing.Point(6, 19);
			tbSSHPubKeyLocation.Name = "tbSSHPubKeyLocation";
			tbSSHPubKeyLocation.Size = new System.Drawing.Size(400, 20);
			tbSSHPubKeyLocation.TabIndex = 0;
			// 
			// bSSHPubKeyBrowse
			// 
			bSSHPubKeyBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			bSSHPubKeyBrowse.Location = new System.Drawing.Point(412, 17);
			bSSHPubKeyBrowse.Name = "bSSHPubKeyBrowse";
			bSSHPubKeyBrowse.Size = new System.Drawing.Size(75, 23);
			bSSHPubKeyBrowse.TabIndex = 1;
			bSSHPubKeyBrowse.Text = "Browse...";
			bSSHPubKeyBrowse.Click += new EventHandler(OnBrowseClick);
			// 
			// CertificateSelectorForm
			// 
			AcceptButton = bOK;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = bCancel;
			ClientSize = new System.Drawing.Size(612, 369);
			Controls.Add(tcMain);
			Controls.Add(bOK);
			Controls.Add(bNewSelfSigned);
			Controls.Add(bClear);
			Controls.Add(bCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "CertificateSelectorForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Select a Public Key or Certificate";
			tcMain.ResumeLayout(false);
			tpUserStore.ResumeLayout(false);
			gbUser.ResumeLayout(false);
			gbUserCerts.ResumeLayout(false);
			gbUserStore.ResumeLayout(false);
			tpSystemStore.ResumeLayout(false);
			gbSystemCerts.ResumeLayout(false);
			gbSystemStore.ResumeLayout(false);
			tpPFXStore.ResumeLayout(false);
			gbPFXCerts.ResumeLayout(false);
			gbPFXFile.ResumeLayout(false);
			gbPFXFile.PerformLayout();
			tpPEM.ResumeLayout(false);
			gbPEMFile.ResumeLayout(false);
			gbPEMFile.PerformLayout();
			gbPEM.ResumeLayout(false);
			gbPEM.PerformLayout();
			tpPublicKey.ResumeLayout(false);
			gbPublicKey.ResumeLayout(false);
			gbPublicKey.PerformLayout();
			gbPublicKeyFile.ResumeLayout(false);
			gbPublicKeyFile.PerformLayout();
			tpSSHPubKey.ResumeLayout(false);
			gbSSHPubKey.ResumeLayout(false);
			gbSSHPubKey.PerformLayout();
			gbSSHPubKeyFile.ResumeLayout(false);
			gbSSHPubKeyFile.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Deselects rows in the three certificate lists and forgets the selection. The PEM, public
		/// key and SSH text boxes keep their contents.
		/// </summary>
		private void OnClearClick(object sender, EventArgs args)
		{
			lvSystemCerts.SelectedItems.Clear();
			lvUserCerts.SelectedItems.Clear();
			lvPFXCerts.SelectedItems.Clear();
			selectedCertificate = null;
			bClear.Enabled = false;
		}

		/// <summary>
		/// OK is turned off on every tab switch, so the user must choose again on the new tab. Only
		/// System Store shows the create button. Each visit to a store tab reloads its names, and
		/// LoadStoreNames selecting index 0 then fires the store-changed handler, which lists that
		/// store's certificates.
		/// </summary>
		private void OnTabChanged(object sender, EventArgs args)
		{
			bOK.Enabled = false;
			bNewSelfSigned.Visible = false;
			bool otherTab = !(tcMain.SelectedTab == tpSystemStore);
			if (!otherTab)
			{
				bNewSelfSigned.Visible = true;
				LoadStoreNames(1, cbSystemStore);
			}
			else
			{
				otherTab = !(tcMain.SelectedTab == tpUserStore);
				if (!otherTab)
				{
					LoadUserStores();
				}
			}
		}

		#region ICertificateListener Members

		void ICertificateListener.i(byte[] data, string first, string second, string third, int value1, int value2)
		{
		}

		/// <summary>
		/// Called per enumerated certificate. In private key mode, entries without a private key
		/// are skipped. The item is built from the manager's current K, f and p values together
		/// with the reported subject.
		/// </summary>
		void ICertificateListener.x(byte[] data, string subject, string issuer, string expiration, bool hasPrivateKey)
		{
			bool skip = privateKeyMode && !hasPrivateKey;
			if (!skip)
			{
				certificates.Add(new CertificateItem(certificateManager.K(), certificateManager.f(), certificateManager.p(), subject));
			}
		}

		void ICertificateListener.J(string first, int value1, string second, int value2)
		{
		}

		void ICertificateListener.Nt(int code, string message)
		{
		}

		/// <summary>
		/// Names are appended in the order reported, and duplicates are kept.
		/// </summary>
		void ICertificateListener.iz(string storeName)
		{
			storeNames.Add(storeName);
		}

		#endregion

		[System.Runtime.CompilerServices.SpecialName]
		protected CertificateItem GetSelectedCertificate()
		{
			CertificateItem certificate = selectedCertificate;
			return certificate;
		}

		/// <summary>
		/// Restores a selection in two passes. The first pass switches to the tab that matches b():
		/// 0 user, 1 system, 2 PFX, 6 PEM, 8 or 9 public key, 10 SSH; a null item goes to System
		/// Store and any other value leaves the tab unchanged. The second pass fills that tab's
		/// inputs and selects the matching row. Any exception is shown in a message box instead of
		/// propagating.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void SetSelectedCertificate(CertificateItem certificate)
		{
			try
			{
				bool none = certificate == null;
				if (!none)
				{
					switch (certificate.b())
					{
						case 0:
							tcMain.SelectedTab = tpUserStore;
							break;
						case 1:
							tcMain.SelectedTab = tpSystemStore;
							break;
						case 2:
							tcMain.SelectedTab = tpPFXStore;
							break;
						case 6:
							tcMain.SelectedTab = tpPEM;
							break;
						case 8:
						case 9:
							tcMain.SelectedTab = tpPublicKey;
							break;
						case 10:
							tcMain.SelectedTab = tpSSHPubKey;
							break;
					}
				}
				else
				{
					tcMain.SelectedTab = tpSystemStore;
				}
				// Forced so that the store combo is refilled even when the tab did not change; the
				// SelectedItem assignments below need those items to exist.
				OnTabChanged(null, null);
				none = certificate == null;
				if (!none)
				{
					switch (certificate.b())
					{
						case 0:
							// Assigning SelectedItem raises OnUserStoreChanged, which lists that
							// store, so SelectCertificate has rows to search.
							cbUserStore.SelectedItem = TextCodec.v(certificate.D());
							SelectCertificate(lvUserCerts, certificate);
							break;
						case 1:
							cbSystemStore.SelectedItem = TextCodec.v(certificate.D());
							SelectCertificate(lvSystemCerts, certificate);
							break;
						case 2:
							tbPFXLocation.Text = TextCodec.v(certificate.D());
							tbPFXPassword.Text = certificate.y();
							// The PFX tab has no combo event to trigger a listing, so the file is
							// opened and listed explicitly before the row is matched.
							OpenStore(2, tbPFXLocation.Text, tbPFXPassword.Text);
							ListCertificates(lvPFXCerts);
							SelectCertificate(lvPFXCerts, certificate);
							break;
						case 6:
							ShowPemKey(certificate);
							break;
						case 8:
						case 9:
							ShowPublicKey(certificate);
							break;
						case 10:
							ShowSSHPublicKey(certificate);
							break;
						default:
							break;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The label shows DOMAIN\name, or just the name when the domain string is empty, and then
		/// the user store names are reloaded.
		/// </summary>
		private void LoadUserStores()
		{
			string domain = Environment.UserDomainName;
			string user = Environment.UserName;
			bool noDomain = domain.Length <= 0;
			if (!noDomain)
			{
				lbUserName.Text = domain + "\\" + user;
			}
			else
			{
				lbUserName.Text = user;
			}
			LoadStoreNames(0, cbUserStore);
		}

		/// <summary>
		/// A(storeType) is set first. Type 0 then calls T and type 1 calls X; other types make
		/// neither call, so the combo stays empty. Selecting index 0 of a non-empty combo fires its
		/// SelectedIndexChanged handler, so the first store is listed straight away.
		/// </summary>
		private void LoadStoreNames(int storeType, ComboBox combo)
		{
			storeNames.Clear();
			combo.Items.Clear();
			certificateManager.A(storeType);
			switch (storeType)
			{
				case 0:
					certificateManager.T();
					break;
				case 1:
					certificateManager.X();
					break;
			}
			foreach (string storeName in storeNames)
			{
				combo.Items.Add(storeName);
			}
			bool empty = combo.Items.Count <= 0;
			if (!empty)
			{
				combo.SelectedIndex = 0;
			}
			storeNames.Clear();
		}

		/// <summary>
		/// The order of calls is store type, then password, then the encoded store name. The user
		/// and system handlers pass an empty password.
		/// </summary>
		private void OpenStore(int storeType, string store, string password)
		{
			certificateManager.A(storeType);
			certificateManager.m(password);
			certificateManager.p(TextCodec.Gb(store));
		}

		private void OnUserStoreChanged(object sender, EventArgs args)
		{
			OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
			ListCertificates(lvUserCerts);
		}

		private void OnSystemStoreChanged(object sender, EventArgs args)
		{
			OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
			ListCertificates(lvSystemCerts);
		}

		private void ListCertificates(ListView list)
		{
			list.Items.Clear();
			list.Focus();
			certificates.Clear();
			certificateManager.I();
			foreach (CertificateItem certificate in certificates)
			{
				ListViewItem item = new ListViewItem();
				item.Text = certificate.Ks();
				item.SubItems.Add(certificate.KR());
				item.SubItems.Add(FormatDate(certificate.KX()));
				item.Tag = certificate;
				list.Items.Add(item);
			}
			certificates.Clear();
			bool empty = list.Items.Count <= 0;
			if (!empty)
			{
				SelectCertificate(list, (CertificateItem)list.Items[0].Tag);
			}
		}

		/// <summary>
		/// Only a click that leaves a row selected counts. The chosen item is also passed to the
		/// manager's j.
		/// </summary>
		private void OnCertificateListClick(object sender, EventArgs args)
		{
			ListView list = sender as ListView;
			bool nothing = list == null || !(list.SelectedItems.Count > 0);
			if (!nothing)
			{
				selectedCertificate = (CertificateItem)list.SelectedItems[0].Tag;
				certificateManager.j(selectedCertificate);
				bClear.Enabled = bOK.Enabled = true;
			}
		}

		/// <summary>
		/// Matches rows by comparing Ks values with TextCodec.EV. Every row is visited, so if
		/// several match, the last one processed ends up in selectedCertificate.
		/// </summary>
		private void SelectCertificate(ListView list, CertificateItem certificate)
		{
			list.SelectedItems.Clear();
			list.Focus();
			foreach (ListViewItem item in list.Items)
			{
				CertificateItem candidate = (CertificateItem)item.Tag;
				bool differs = !TextCodec.EV(certificate.Ks(), candidate.Ks());
				if (!differs)
				{
					item.Selected = true;
					item.Focused = true;
					selectedCertificate = candidate;
					bClear.Enabled = bOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The handler is shared by four Browse buttons and dispatches on the sender. Any sender
		/// other than the PFX, public key or SSH buttons falls through to the PEM branch, where the
		/// filter depends on privateKeyMode.
		/// </summary>
		private void OnBrowseClick(object sender, EventArgs args)
		{
			bool other = !(sender == bPFXBrowse);
			if (!other)
			{
				BrowseForFile(tbPFXLocation, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else
			{
				other = !(sender == bPublicKeyBrowse);
				if (!other)
				{
					BrowseForFile(tbPublicKeyLocation, "Certificate Files (*.cer;*.der)|*.cer;*.der");
				}
				else
				{
					other = !(sender == bSSHPubKeyBrowse);
					if (!other)
					{
						BrowseForFile(tbSSHPubKeyLocation, "SSH Public Key Files (*)|*");
					}
					else
					{
						other = !privateKeyMode;
						if (!other)
						{
							BrowseForFile(tbPEMLocation, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
						}
						else
						{
							BrowseForFile(tbPEMLocation, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
						}
					}
				}
			}
		}

		/// <summary>
		/// "All Files" is always appended as the last filter choice. Only the path text is set, and
		/// only on OK; loading waits for the matching Open button.
		/// </summary>
		private void BrowseForFile(TextBox target, string filter)
		{
			openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			bool cancelled = !(openFileDialog.ShowDialog() == DialogResult.OK);
			if (!cancelled)
			{
				target.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// The PEM box shows KD and, if the decoded m() text is non-empty, appends it after a CRLF.
		/// </summary>
		private void ShowPemKey(CertificateItem certificate)
		{
			tbPEMLocation.Text = TextCodec.v(certificate.D());
			tbPEMPassword.Text = certificate.y();
			string pem = certificate.KD();
			tbPEM.Text = certificate.KD();
			string extra = TextCodec.v(certificate.m());
			bool noExtra = extra.Length <= 0;
			if (!noExtra)
			{
				tbPEM.Text += ("\r\n" + extra);
			}
			selectedCertificate = certificate;
			bClear.Enabled = bOK.Enabled = true;
		}

		/// <summary>
		/// ModifiedChanged also fires when Modified goes back to false, so the guard acts only on
		/// user edits. Empty text clears the selection; any other text is turned into an item.
		/// Modified is reset after success and on error so the next edit fires again.
		/// </summary>
		private void OnPublicKeyModified(object sender, EventArgs args)
		{
			string text;
			bool unchanged = !tbPublicKey.Modified;
			if (!unchanged)
			{
				try
				{
					text = tbPublicKey.Text;
					unchanged = !(text.Length == 0);
					if (!unchanged)
					{
						ShowPublicKey(null);
					}
					else
					{
						ShowPublicKey(new CertificateItem(TextCodec.Gb(text)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					tbPublicKey.Modified = false;
				}
			}
		}

		/// <summary>
		/// For b() 8 the box shows the location from D() and the content from m(). Any other type
		/// clears the location and shows the D() text. A null item turns OK and Clear off.
		/// </summary>
		private void ShowPublicKey(CertificateItem certificate)
		{
			bool none = certificate == null;
			if (!none)
			{
				none = !(certificate.b() == 8);
				if (!none)
				{
					tbPublicKeyLocation.Text = TextCodec.v(certificate.D());
					tbPublicKey.Text = TextCodec.v(certificate.m());
				}
				else
				{
					tbPublicKeyLocation.Text = "";
					tbPublicKey.Text = TextCodec.v(certificate.D());
				}
				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}
			tbPublicKey.Modified = false;
			selectedCertificate = certificate;
		}

		private void OnSSHPublicKeyModified(object sender, EventArgs args)
		{
			string text;
			bool unchanged = !tbSSHPubKey.Modified;
			if (!unchanged)
			{
				try
				{
					text = tbSSHPubKey.Text;
					unchanged = !(text.Length == 0);
					if (!unchanged)
					{
						ShowSSHPublicKey(null);
					}
					else
					{
						// Pasted SSH text is wrapped as a type 10 item, the same form that the SSH
						// Open button builds from a file path.
						ShowSSHPublicKey(new CertificateItem(10, TextCodec.Gb(text), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					tbSSHPubKey.Modified = false;
				}
			}
		}

		/// <summary>
		/// Shows the decoded m() text. Modified is reset so that this programmatic update does not
		/// count as a user edit.
		/// </summary>
		private void ShowSSHPublicKey(CertificateItem certificate)
		{
			bool none = certificate == null;
			if (!none)
			{
				tbSSHPubKey.Text = TextCodec.v(certificate.m());
				bClear.Enabled = bOK.Enabled = true;
			}
			else
			{
				bClear.Enabled = bOK.Enabled = false;
			}
			tbSSHPubKey.Modified = false;
			selectedCertificate = certificate;
		}

		/// <summary>
		/// One handler serves all four Open buttons. Failures while building or opening, such as an
		/// unreadable file, are reported in a message box.
		/// </summary>
		private void OnOpenClick(object sender, EventArgs args)
		{
			try
			{
				bool other = !(sender == bPFXOpen);
				if (!other)
				{
					OpenStore(2, tbPFXLocation.Text, tbPFXPassword.Text);
					ListCertificates(lvPFXCerts);
				}
				else
				{
					other = !(sender == bPEMOpen);
					if (!other)
					{
						ShowPemKey(new CertificateItem(6, tbPEMLocation.Text, tbPEMPassword.Text, "*"));
					}
					else
					{
						other = !(sender == bPublicKeyOpen);
						if (!other)
						{
							ShowPublicKey(new CertificateItem(tbPublicKeyLocation.Text));
						}
						else
						{
							other = !(sender == bSSHPubKeyOpen);
							if (!other)
							{
								ShowSSHPublicKey(new CertificateItem(10, tbSSHPubKeyLocation.Text, "", "*"));
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The identity is only applied, and the stores only reloaded, when the dialog returns OK.
		/// </summary>
		private void OnChangeUserClick(object sender, EventArgs args)
		{
			try
			{
				UserSelectionForm dialog = new UserSelectionForm();
				bool cancelled = !(dialog.ShowDialog(this) == DialogResult.OK);
				if (!cancelled)
				{
					userIdentityStore.A(dialog.S(), dialog.U());
					LoadUserStores();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Runs only when the OS major version is above 5. It uses a separate manager, not tied to
		/// this form's listener, and gives the certificate the TLS server-authentication extended
		/// key usage. The certificate targets store type 1 and the store chosen in the system
		/// combo, with sha256 and subject CN=SelfSignedHost. Afterwards the system list is
		/// refreshed and the row matching the manager's D() item is selected.
		/// </summary>
		private void OnCreateCertificateClick(object sender, EventArgs args)
		{
			CertificateManager manager;
			bool supported = Environment.OSVersion.Version.Major > 5;
			if (!supported)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// The setting is turned off during creation and back on at the end. If any step
				// throws, it stays off for this manager, and the error is shown in the message box below.
				manager = new CertificateManager(null, new object());
				manager.j("UsePlatformSecurityAPI=false");
				manager.j(new CertificateItem());
				manager.D().L("1.3.6.1.5.5.7.3.1");
				manager.A(1);
				manager.p(TextCodec.Gm((string)this.cbSystemStore.SelectedItem));
				manager.L(1825);
				manager.y("sha256");
				// Next(int.MaxValue) yields a value from 0 up to but not including int.MaxValue.
				manager.g("CN=SelfSignedHost", new System.Random().Next(int.MaxValue));
				manager.j("UsePlatformSecurityAPI=true");
				this.ListCertificates(this.lvSystemCerts);
				bool empty = this.lvSystemCerts.Items.Count <= 0;
				if (!empty)
				{
					this.SelectCertificate(this.lvSystemCerts, manager.D());
				}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Read by FormatDate; as a static initializer it is set before FormatDate's first use.
		/// </summary>
		private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;
	}
}
