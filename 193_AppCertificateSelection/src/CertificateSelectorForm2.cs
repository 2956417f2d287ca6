/*
 * Lets the user choose one certificate or key as a CertificateEntry. Sources are a Windows user or
 * machine certificate store, a PFX file, a PEM or PPK key file, a public key or certificate given
 * as a file or pasted data, or an SSH public key. The form hands itself to a CertificateManager,
 * clears a shared buffer, and asks the manager to list stores or certificates. It then reads the
 * buffer as soon as the call returns, so the Fire callbacks must fill it during that call.
 * OpenStore has to set the store type, password and store text before any certificate listing,
 * because each listed entry copies those settings. Each path that picks an entry sets
 * selectedEntry and enables OK, Clear and Export, and every tab switch disables OK again.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceProcess;

namespace App.CertificateSelection {
	/// <summary>
	/// ICertificateEvents is implemented explicitly, so the Fire methods below can be called only
	/// through an ICertificateEvents reference, not as ordinary members of the form; each one
	/// either ignores its event or appends to one of the form's listing buffers.
	/// </summary>
	internal class CertificateSelectorForm2 : System.Windows.Forms.Form, ICertificateEvents {
		/// <summary>
		/// Layout that expiration strings must match exactly for FormatExpirationDate: two-digit
		/// day, abbreviated month name, four-digit year, then a 24-hour time with seconds.
		/// </summary>
		private const string ExpirationDateFormat = "dd-MMM-yyyy HH:mm:ss";
		/// <summary>
		/// Store type codes given to certificateManager.SetStoreType and compared with
		/// CertificateEntry.GetStoreType in the SelectedEntry setter and ShowPublicKey; an entry
		/// carrying any other code switches no tab and fills no fields when handed to the setter.
		/// </summary>
		private const int StoreTypeUser = 0;
		private const int StoreTypeSystem = 1;
		private const int StoreTypePfxFile = 2;
		private const int StoreTypePemKey = 6;
		private const int StoreTypePublicKeyFile = 8;
		private const int StoreTypePublicKeyBlob = 9;
		private const int StoreTypeSshPublicKey = 10;
		private const int StoreTypePpkFile = 14;
		/// <summary>
		/// Controls created in InitializeComponent. Each file-based tab pairs a path text box with
		/// a Browse button, which only fills the path, and an Open button, which reads it; all
		/// Browse buttons share one handler and all Open buttons another, both branching on sender.
		/// </summary>
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button createCertificateButton;
		private System.Windows.Forms.Button exportPublicKeyButton;
		private System.Windows.Forms.TabControl storeTabs;
		private System.Windows.Forms.TabPage systemStoreTab;
		private System.Windows.Forms.TabPage userStoreTab;
		private System.Windows.Forms.TabPage pfxStoreTab;
		private System.Windows.Forms.TabPage pemTab;
		private System.Windows.Forms.TabPage ppkTab;
		private System.Windows.Forms.TabPage publicKeyTab;
		private System.Windows.Forms.TabPage sshPublicKeyTab;
		private System.Windows.Forms.GroupBox systemStoreGroup;
		private System.Windows.Forms.GroupBox systemCertificatesGroup;
		private System.Windows.Forms.ComboBox systemStoreCombo;
		private System.Windows.Forms.ListView systemCertificatesList;
		private System.Windows.Forms.ColumnHeader systemIssuedToColumn;
		private System.Windows.Forms.ColumnHeader systemIssuedByColumn;
		private System.Windows.Forms.ColumnHeader systemExpirationColumn;
		private System.Windows.Forms.GroupBox userCertificatesGroup;
		private System.Windows.Forms.ListView userCertificatesList;
		private System.Windows.Forms.ColumnHeader userIssuedToColumn;
		private System.Windows.Forms.ColumnHeader userIssuedByColumn;
		private System.Windows.Forms.ColumnHeader userExpirationColumn;
		private System.Windows.Forms.GroupBox userStoreGroup;
		private System.Windows.Forms.ComboBox userStoreCombo;
		private System.Windows.Forms.GroupBox userAccountGroup;
		private System.Windows.Forms.GroupBox pfxCertificatesGroup;
		private System.Windows.Forms.ListView pfxCertificatesList;
		private System.Windows.Forms.ColumnHeader pfxIssuedToColumn;
		private System.Windows.Forms.ColumnHeader pfxIssuedByColumn;
		private System.Windows.Forms.ColumnHeader pfxExpirationColumn;
		private System.Windows.Forms.GroupBox pfxFileGroup;
		private System.Windows.Forms.Button pfxBrowseButton;
		private System.Windows.Forms.GroupBox pemKeyGroup;
		private System.Windows.Forms.TextBox pemKeyText;
		private System.Windows.Forms.GroupBox ppkKeyGroup;
		private System.Windows.Forms.TextBox ppkKeyText;
		private System.Windows.Forms.TextBox pfxFileText;
		private System.Windows.Forms.Button pfxOpenButton;
		private System.Windows.Forms.GroupBox publicKeyDataGroup;
		private System.Windows.Forms.TextBox publicKeyDataText;
		private System.Windows.Forms.GroupBox publicKeyFileGroup;
		private System.Windows.Forms.Button publicKeyOpenButton;
		private System.Windows.Forms.Button publicKeyBrowseButton;
		private System.Windows.Forms.TextBox publicKeyFileText;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label currentUserLabel;
		private System.Windows.Forms.Button changeUserButton;
		private System.Windows.Forms.Label pfxPasswordLabel;
		private System.Windows.Forms.TextBox pfxPasswordText;
		private System.Windows.Forms.Label pfxFileLabel;
		private System.Windows.Forms.GroupBox pemFileGroup;
		private System.Windows.Forms.Label pemPasswordLabel;
		private System.Windows.Forms.TextBox pemPasswordText;
		private System.Windows.Forms.Label pemFileLabel;
		private System.Windows.Forms.Button pemOpenButton;
		private System.Windows.Forms.TextBox pemFileText;
		private System.Windows.Forms.Button pemBrowseButton;
		private System.Windows.Forms.GroupBox ppkFileGroup;
		private System.Windows.Forms.Label ppkPasswordLabel;
		private System.Windows.Forms.TextBox ppkPasswordText;
		private System.Windows.Forms.Label ppkFileLabel;
		private System.Windows.Forms.Button ppkOpenButton;
		private System.Windows.Forms.TextBox ppkFileText;
		private System.Windows.Forms.Button ppkBrowseButton;
		private System.Windows.Forms.GroupBox sshKeyDataGroup;
		private System.Windows.Forms.TextBox sshKeyDataText;
		private System.Windows.Forms.GroupBox sshKeyFileGroup;
		private System.Windows.Forms.Button sshOpenButton;
		private System.Windows.Forms.Button sshBrowseButton;
		private System.Windows.Forms.TextBox sshKeyFileText;
		/// <summary>
		/// Turns an expiration string into the current culture's short date and drops the time
		/// part; parsing goes through dateCulture, but ToShortDateString formats in the thread's
		/// culture, so day and month order follow the user's locale. A string that does not match
		/// ExpirationDateFormat throws FormatException, which leaves LoadCertificates part way
		/// through filling its list.
		/// </summary>
		private static string FormatExpirationDate (string value){
			string result = System.DateTime.ParseExact(value, ExpirationDateFormat, dateCulture).ToShortDateString();
			return result;
			}
		/// <summary>
		/// Values for the int constructor. The other constructors pass the literals 1 and 3, which
		/// equal ModeStandard and ModeFullPrivateKey. Any value other than 1 turns on private-key
		/// mode, and only 3 also strips the store tabs, so an unlisted value such as 0 behaves like
		/// ModeKeyOnly.
		/// </summary>
		public const int ModeStandard = 1;
		public const int ModeKeyOnly = 2;
		public const int ModeFullPrivateKey = 3;

		/// <summary>
		/// Standard mode: all seven tabs stay, the User Store tab opens first, and certificates are
		/// listed whether or not they carry a private key.
		/// </summary>
		public CertificateSelectorForm2() : this(1) {
			}

		/// <summary>
		/// true gives mode 3, leaving only the System Store tab and listing only certificates with
		/// a private key; false gives standard mode.
		/// </summary>
		public CertificateSelectorForm2(bool systemStoreOnly) : this(systemStoreOnly ? 3 : 1) {
			}
		/// <summary>
		/// The entry the dialog currently holds as its answer. It is null until something is
		/// chosen, and set back to null by Clear and by emptying the public key or SSH data boxes;
		/// a tab change does not reset it, it only disables OK.
		/// </summary>
		private CertificateEntry selectedEntry = null;
		/// <summary>
		/// Gets the store type, secret and key blob from OpenStore and LoadStoreNames and is asked
		/// to list stores and certificates; its results come back through the ICertificateEvents
		/// methods.
		/// </summary>
		private CertificateManager certificateManager = null;
		/// <summary>
		/// Used only by OnChangeUserClick, to switch account before the user stores are listed
		/// again.
		/// </summary>
		private UserManager userManager = null;
		/// <summary>
		/// Scratch buffer filled by FireCertList while LoadCertificates is inside ListCertificates;
		/// LoadCertificates clears it before and after, so it holds entries only for the length of
		/// one listing.
		/// </summary>
		private ArrayList certificateEntries = new ArrayList();
		/// <summary>
		/// Scratch buffer filled by FireStoreList; LoadStoreNames clears it at both ends, so it is
		/// empty outside that call.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		/// <summary>
		/// True for every mode except 1. It makes FireCertList keep only certificates with a
		/// private key, and it picks the PEM browse filter.
		/// </summary>
		private bool privateKeyMode = false;
		/// <summary>
		/// Order matters here: InitializeComponent must create the controls before any tab is
		/// removed, and the manager must exist before OnTabChanged lists stores at the end.
		/// </summary>
		public CertificateSelectorForm2 (int mode){
			privateKeyMode = (mode != 1);
			InitializeComponent();
			// The form is passed as both constructor arguments. LoadStoreNames and
			// LoadCertificates read their buffers right after the list calls return, so they
			// depend on the results arriving through this form's Fire methods during those calls.
			certificateManager = new CertificateManager(this, this);
			userManager = new UserManager();
			if (privateKeyMode)
			{
				Name = "PrivateKeySelectorForm";
				Text = "Select a Private Key";
				// Private-key modes drop the Public Key / Certificate and SSH Public Key tabs; the
				// title and form name change as well.
				storeTabs.TabPages.Remove(publicKeyTab);
				storeTabs.TabPages.Remove(sshPublicKeyTab);
				// Mode 3 also removes the PEM, PPK, PFX and User Store tabs, so only the System
				// Store tab remains.
				if (mode == ModeFullPrivateKey)
				{
					storeTabs.TabPages.Remove(this.pemTab);
					storeTabs.TabPages.Remove(ppkTab);
					storeTabs.TabPages.Remove(pfxStoreTab);
					storeTabs.TabPages.Remove(userStoreTab);
			}
				// Both private-key modes start on the System Store tab. It is index 0 because
				// InitializeComponent adds it first, and removing later tabs does not move it.
				storeTabs.SelectedTab = systemStoreTab;
			}
			else
			{
				storeTabs.SelectedTab = userStoreTab;
			}
			// Called directly because setting SelectedTab to the tab already selected, as with the
			// system tab above, raises no SelectedIndexChanged. This call lists the starting tab's
			// stores, which selects the first store and loads its certificates.
			OnTabChanged(null, null);
		}

		/// <summary>
		/// The export button is hidden by default, and callers that want it call this after
		/// construction. OnTabChanged sets its position, and its Enabled state follows each
		/// selection.
		/// </summary>
		public void ShowExportButton()
		{
			exportPublicKeyButton.Visible = true;
		}

		/// <summary>
		/// Builds and lays out every control and wires user actions to the handlers below. The tabs
		/// are added system first, so the initial SelectedIndex of 0 is the System Store tab.
		/// </summary>
		private void InitializeComponent () {
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.clearButton = new System.Windows.Forms.Button();
			this.createCertificateButton = new System.Windows.Forms.Button();
			this.exportPublicKeyButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.storeTabs = new System.Windows.Forms.TabControl();
			this.userStoreTab = new System.Windows.Forms.TabPage();
			this.userAccountGroup = new System.Windows.Forms.GroupBox();
			this.currentUserLabel = new System.Windows.Forms.Label();
			this.changeUserButton = new System.Windows.Forms.Button();
			this.userCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.userCertificatesList = new System.Windows.Forms.ListView();
			this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.userStoreGroup = new System.Windows.Forms.GroupBox();
			this.userStoreCombo = new System.Windows.Forms.ComboBox();
			this.systemStoreTab = new System.Windows.Forms.TabPage();
			this.systemCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.systemCertificatesList = new System.Windows.Forms.ListView();
			this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.systemStoreGroup = new System.Windows.Forms.GroupBox();
			this.systemStoreCombo = new System.Windows.Forms.ComboBox();
			this.pfxStoreTab = new System.Windows.Forms.TabPage();
			this.pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.pfxCertificatesList = new System.Windows.Forms.ListView();
			this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxFileGroup = new System.Windows.Forms.GroupBox();
			this.pfxPasswordLabel = new System.Windows.Forms.Label();
			this.pfxFileText = new System.Windows.Forms.TextBox();
			this.pfxPasswordText = new System.Windows.Forms.TextBox();
			this.pfxBrowseButton = new System.Windows.Forms.Button();
			this.pfxFileLabel = new System.Windows.Forms.Label();
			this.pfxOpenButton = new System.Windows.Forms.Button();
			this.pemTab = new System.Windows.Forms.TabPage();
			this.pemFileGroup = new System.Windows.Forms.GroupBox();
			this.pemPasswordLabel = new System.Windows.Forms.Label();
			this.pemPasswordText = new System.Windows.Forms.TextBox();
			this.pemFileLabel = new System.Windows.Forms.Label();
			this.pemOpenButton = new System.Windows.Forms.Button();
			this.pemFileText = new System.Windows.Forms.TextBox();
			this.pemBrowseButton = new System.Windows.Forms.Button();
			this.pemKeyGroup = new System.Windows.Forms.GroupBox();
			this.pemKeyText = new System.Windows.Forms.TextBox();
			this.ppkTab = new System.Windows.Forms.TabPage();
			this.ppkFileGroup = new System.Windows.Forms.GroupBox();
			this.ppkPasswordLabel = new System.Windows.Forms.Label();
			this.ppkPasswordText = new System.Windows.Forms.TextBox();
			this.ppkFileLabel = new System.Windows.Forms.Label();
			this.ppkOpenButton = new System.Windows.Forms.Button();
			this.ppkFileText = new System.Windows.Forms.TextBox();
			this.ppkBrowseButton = new System.Windows.Forms.Button();
			this.ppkKeyGroup = new System.Windows.Forms.GroupBox();
			this.ppkKeyText = new System.Windows.Forms.TextBox();
			this.publicKeyTab = new System.Windows.Forms.TabPage();
			this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyDataText = new System.Windows.Forms.TextBox();
			this.publicKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyOpenButton = new System.Windows.Forms.Button();
			this.publicKeyFileText = new System.Windows.Forms.TextBox();
			this.publicKeyBrowseButton = new System.Windows.Forms.Button();
			this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
			this.sshKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.sshKeyDataText = new System.Windows.Forms.TextBox();
			this.sshKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.sshOpenButton = new System.Windows.Forms.Button();
			this.sshKeyFileText = new System.Windows.Forms.TextBox();
			this.sshBrowseButton = new System.Windows.Forms.Button();
			// Layout is suspended on each container while properties are set and resumed at the
			// end, so positions and anchors are applied in one pass instead of after every
			// assignment.
			this.storeTabs.SuspendLayout();
			this.userStoreTab.SuspendLayout();
			this.userAccountGroup.SuspendLayout();
			this.userCertificatesGroup.SuspendLayout();
			this.userStoreGroup.SuspendLayout();
			this.systemStoreTab.SuspendLayout();
			this.systemCertificatesGroup.SuspendLayout();
			this.systemStoreGroup.SuspendLayout();
			this.pfxStoreTab.SuspendLayout();
			this.pfxCertificatesGroup.SuspendLayout();
			this.pfxFileGroup.SuspendLayout();
			this.pemTab.SuspendLayout();
			this.pemFileGroup.SuspendLayout();
			this.pemKeyGroup.SuspendLayout();
			this.ppkTab.SuspendLayout();
			this.ppkFileGroup.SuspendLayout();
			this.ppkKeyGroup.SuspendLayout();
			this.publicKeyTab.SuspendLayout();
			this.publicKeyDataGroup.SuspendLayout();
			this.publicKeyFileGroup.SuspendLayout();
			this.sshPublicKeyTab.SuspendLayout();
			this.sshKeyDataGroup.SuspendLayout();
			this.sshKeyFileGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			// Because Cancel and OK carry a DialogResult, a click on either closes the form with
			// that result when it is shown through ShowDialog; neither button needs a click
			// handler.
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(525, 334);
			this.cancelButton.Name = "h";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(444, 334);
			this.okButton.Name = "e";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			// OK starts disabled. It is enabled only when an entry is selected or shown, and
			// OnTabChanged disables it again.
			this.okButton.Enabled = false;
			// 
			// clearButton
			// 
			this.clearButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.clearButton.Location = new System.Drawing.Point(12, 334);
			this.clearButton.Name = "f";
			this.clearButton.Size = new System.Drawing.Size(75, 23);
			this.clearButton.TabIndex = 6;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += new System.EventHandler(this.OnClearClick);
			// Clear starts disabled and is enabled and disabled together with OK.
			this.clearButton.Enabled = false;
			// 
			// createCertificateButton
			// 
			this.createCertificateButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
			this.createCertificateButton.Name = "K";
			this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
			this.createCertificateButton.TabIndex = 6;
			this.createCertificateButton.Text = "Create New Certificate";
			this.createCertificateButton.Click += new System.EventHandler(this.OnCreateCertificateClick);
			// 
			// exportPublicKeyButton
			// 
			this.exportPublicKeyButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.exportPublicKeyButton.Location = new System.Drawing.Point(224, 334);
			this.exportPublicKeyButton.Name = "o";
			this.exportPublicKeyButton.Size = new System.Drawing.Size(100, 23);
			this.exportPublicKeyButton.TabIndex = 6;
			this.exportPublicKeyButton.Text = "Export Public Key";
			this.exportPublicKeyButton.Click += new System.EventHandler(this.OnExportPublicKeyClick);
			// Hidden until ShowExportButton is called.
			this.exportPublicKeyButton.Visible = false;
			// 
			// storeTabs
			// 
			this.storeTabs.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
				| AnchorStyles.Right)));
			// Insertion order fixes the tab order: System, User, PFX, PEM, PPK, Public Key, SSH.
			// The constructor removes some of these depending on mode.
			this.storeTabs.Controls.Add(this.systemStoreTab);
			this.storeTabs.Controls.Add(this.userStoreTab);
			this.storeTabs.Controls.Add(this.pfxStoreTab);
			this.storeTabs.Controls.Add(this.pemTab);
			this.storeTabs.Controls.Add(this.ppkTab);
			this.storeTabs.Controls.Add(this.publicKeyTab);
			this.storeTabs.Controls.Add(this.sshPublicKeyTab);
			this.storeTabs.Location = new System.Drawing.Point(12, 12);
			this.storeTabs.Name = "U";
			this.storeTabs.SelectedIndex = 0;
			this.storeTabs.Size = new System.Drawing.Size(588, 316);
			this.storeTabs.TabIndex = 7;
			// Every tab switch runs OnTabChanged, which disables OK and relists stores on the
			// system and user tabs.
			this.storeTabs.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
			// 
			// userStoreTab
			// 
			this.userStoreTab.Controls.Add(this.userAccountGroup);
			this.userStoreTab.Controls.Add(this.userCertificatesGroup);
			this.userStoreTab.Controls.Add(this.userStoreGroup);
			this.userStoreTab.Location = new System.Drawing.Point(4, 22);
			this.userStoreTab.Name = "C";
			this.userStoreTab.Size = new System.Drawing.Size(580, 290);
			this.userStoreTab.TabIndex = 1;
			this.userStoreTab.Text = "User Store";
			// 
			// userAccountGroup
			// 
			this.userAccountGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.userAccountGroup.Controls.Add(this.currentUserLabel);
			this.userAccountGroup.Controls.Add(this.changeUserButton);
			this.userAccountGroup.Location = new System.Drawing.Point(329, 3);
			this.userAccountGroup.Name = "xe";
			this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
			this.userAccountGroup.TabIndex = 1;
			this.userAccountGroup.TabStop = false;
			this.userAccountGroup.Text = "User Account";
			// 
			// currentUserLabel
			// 
			this.currentUserLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.currentUserLabel.Location = new System.Drawing.Point(6, 22);
			this.currentUserLabel.Name = "ty";
			this.currentUserLabel.Size = new System.Drawing.Size(155, 18);
			this.currentUserLabel.TabIndex = 0;
			this.currentUserLabel.Text = "Current User";
			// 
			// changeUserButton
			// 
			this.changeUserButton.Location = new System.Drawing.Point(167, 17);
			this.changeUserButton.Name = "tQ";
			this.changeUserButton.Size = new System.Drawing.Size(75, 23);
			this.changeUserButton.TabIndex = 1;
			this.changeUserButton.Text = "Change...";
			this.changeUserButton.Click += new System.EventHandler(this.OnChangeUserClick);
			// 
			// userCertificatesGroup
			// 
			this.userCertificatesGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.userCertificatesGroup.Controls.Add(this.userCertificatesList);
			this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.userCertificatesGroup.Name = "xL";
			this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.userCertificatesGroup.TabIndex = 2;
			this.userCertificatesGroup.TabStop = false;
			this.userCertificatesGroup.Text = "Certificates";
			// 
			// userCertificatesList
			// 
			this.userCertificatesList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.userCertificatesList.Columns.AddRange(new ColumnHeader[] {
															this.userIssuedToColumn,
															this.userIssuedByColumn,
															this.userExpirationColumn});
			this.userCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.userCertificatesList.Name = "xJ";
			// Single selection with full-row highlight, as on the other two lists:
			// OnCertificateListClick takes SelectedItems[0], and with HideSelection off the chosen
			// row stays visible when focus moves to OK.
			this.userCertificatesList.MultiSelect = false;
			this.userCertificatesList.HideSelection = false;
			this.userCertificatesList.FullRowSelect = true;
			this.userCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.userCertificatesList.TabIndex = 0;
			this.userCertificatesList.View = System.Windows.Forms.View.Details;
			// All three certificate lists share OnCertificateListClick, which gets the entry back
			// from the clicked row's Tag.
			this.userCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
			// 
			// userIssuedToColumn
			// 
			this.userIssuedToColumn.Text = "Issued To";
			this.userIssuedToColumn.Width = 204;
			// 
			// userIssuedByColumn
			// 
			this.userIssuedByColumn.Text = "Issued By";
			this.userIssuedByColumn.Width = 204;
			// 
			// userExpirationColumn
			// 
			this.userExpirationColumn.Text = "Expiration Date";
			this.userExpirationColumn.Width = 150;
			// 
			// userStoreGroup
			// 
			this.userStoreGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.userStoreGroup.Controls.Add(this.userStoreCombo);
			this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.userStoreGroup.Name = "xA";
			this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
			this.userStoreGroup.TabIndex = 0;
			this.userStoreGroup.TabStop = false;
			this.userStoreGroup.Text = "Store";
			// 
			// userStoreCombo
			// 
			this.userStoreCombo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.userStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.userStoreCombo.Name = "xh";
			this.userStoreCombo.Size = new System.Drawing.Size(308, 21);
			this.userStoreCombo.TabIndex = 0;
			// The user store combo keeps the default editable DropDown style, unlike the system
			// combo. Only a change of selected index runs OnUserStoreChanged and reloads
			// certificates; typed text does not.
			this.userStoreCombo.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreChanged);
			// 
			// systemStoreTab
			// 
			this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
			this.systemStoreTab.Controls.Add(this.systemStoreGroup);
			this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
			this.systemStoreTab.Name = "P";
			this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
			this.systemStoreTab.TabIndex = 0;
			this.systemStoreTab.Text = "System Store";
			// 
			// systemCertificatesGroup
			// 
			this.systemCertificatesGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.systemCertificatesGroup.Controls.Add(this.systemCertificatesList);
			this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.systemCertificatesGroup.Name = "Z";
			this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.systemCertificatesGroup.TabIndex = 1;
			this.systemCertificatesGroup.TabStop = false;
			this.systemCertificatesGroup.Text = "Certificates";
			// 
			// systemCertificatesList
			// 
			this.systemCertificatesList.AllowColumnReorder = true;
			this.systemCertificatesList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.systemCertificatesList.Columns.AddRange(new ColumnHeader[] {
															this.systemIssuedToColumn,
															this.systemIssuedByColumn,
															this.systemExpirationColumn});
			this.systemCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.systemCertificatesList.Name = "xx";
			this.systemCertificatesList.MultiSelect = false;
			this.systemCertificatesList.HideSelection = false;
			this.systemCertificatesList.FullRowSelect = true;
			this.systemCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.systemCertificatesList.TabIndex = 0;
			this.systemCertificatesList.View = System.Windows.Forms.View.Details;
			this.systemCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
			// 
			// systemIssuedToColumn
			// 
			this.systemIssuedToColumn.Text = "Issued To";
			this.systemIssuedToColumn.Width = 204;
			// 
			// systemIssuedByColumn
			// 
			this.systemIssuedByColumn.Text = "Issued By";
			this.systemIssuedByColumn.Width = 204;
			// 
			// systemExpirationColumn
			// 
			this.systemExpirationColumn.Text = "Expiration Date";
			this.systemExpirationColumn.Width = 150;
			// 
			// systemStoreGroup
			// 
			this.systemStoreGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.systemStoreGroup.Controls.Add(this.systemStoreCombo);
			this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.systemStoreGroup.Name = "g";
			this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
			this.systemStoreGroup.TabIndex = 0;
			this.systemStoreGroup.TabStop = false;
			this.systemStoreGroup.Text = "Store";
			// 
			// systemStoreCombo
			// 
			this.systemStoreCombo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.systemStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.systemStoreCombo.Name = "xv";
			this.systemStoreCombo.Size = new System.Drawing.Size(562, 21);
			this.systemStoreCombo.TabIndex = 0;
			// DropDownList limits the system combo to the names LoadStoreNames put in it.
			this.systemStoreCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.systemStoreCombo.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
			// 
			// pfxStoreTab
			// 
			this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
			this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
			this.pfxStoreTab.Location = new System.Drawing.Point(4, 22);
			this.pfxStoreTab.Name = "m";
			this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
			this.pfxStoreTab.TabIndex = 2;
			this.pfxStoreTab.Text = "PFX Store";
			// 
			// pfxCertificatesGroup
			// 
			this.pfxCertificatesGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesList);
			this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			this.pfxCertificatesGroup.Name = "xf";
			this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			this.pfxCertificatesGroup.TabIndex = 1;
			this.pfxCertificatesGroup.TabStop = false;
			this.pfxCertificatesGroup.Text = "Certificates";
			// 
			// pfxCertificatesList
			// 
			this.pfxCertificatesList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pfxCertificatesList.Columns.AddRange(new ColumnHeader[] {
															this.pfxIssuedToColumn,
															this.pfxIssuedByColumn,
															this.pfxExpirationColumn});
			this.pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.pfxCertificatesList.Name = "xK";
			this.pfxCertificatesList.MultiSelect = false;
			this.pfxCertificatesList.HideSelection = false;
			this.pfxCertificatesList.FullRowSelect = true;
			this.pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
			this.pfxCertificatesList.TabIndex = 0;
			this.pfxCertificatesList.View = System.Windows.Forms.View.Details;
			this.pfxCertificatesList.Click += new System.EventHandler(this.OnCertificateListClick);
			// 
			// pfxIssuedToColumn
			// 
			this.pfxIssuedToColumn.Text = "Issued To";
			this.pfxIssuedToColumn.Width = 204;
			// 
			// pfxIssuedByColumn
			// 
			this.pfxIssuedByColumn.Text = "Issued By";
			this.pfxIssuedByColumn.Width = 204;
			// 
			// pfxExpirationColumn
			// 
			this.pfxExpirationColumn.Text = "Expiration Date";
			this.pfxExpirationColumn.Width = 150;
			// 
			// pfxFileGroup
			// 
			this.pfxFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroup.Controls.Add(this.pfxFileText);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordText);
			this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
			this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
			this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
			this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
			this.pfxFileGroup.Name = "xC";
			this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
			this.pfxFileGroup.TabIndex = 0;
			this.pfxFileGroup.TabStop = false;
			this.pfxFileGroup.Text = "PFX File";
			// 
			// pfxPasswordLabel
			// 
			this.pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pfxPasswordLabel.Name = "tB";
			this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxPasswordLabel.TabIndex = 3;
			this.pfxPasswordLabel.Text = "Password (Optional):";
			// 
			// pfxFileText
			// 
			this.pfxFileText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pfxFileText.Location = new System.Drawing.Point(132, 18);
			this.pfxFileText.Name = "xg";
			this.pfxFileText.Size = new System.Drawing.Size(355, 20);
			this.pfxFileText.TabIndex = 1;
			// 
			// pfxPasswordText
			// 
			this.pfxPasswordText.Location = new System.Drawing.Point(132, 47);
			this.pfxPasswordText.Name = "tA";
			// The PFX and PEM password boxes mask with '*', and the PPK box uses the system
			// password character; OnOpenClick reads the text as typed in each case.
			this.pfxPasswordText.PasswordChar = '*';
			this.pfxPasswordText.Size = new System.Drawing.Size(200, 20);
			this.pfxPasswordText.TabIndex = 4;
			// 
			// pfxBrowseButton
			// 
			this.pfxBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pfxBrowseButton.Name = "xm";
			this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pfxBrowseButton.TabIndex = 2;
			this.pfxBrowseButton.Text = "Browse...";
			this.pfxBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// pfxFileLabel
			// 
			this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pfxFileLabel.Name = "th";
			this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxFileLabel.TabIndex = 0;
			this.pfxFileLabel.Text = "PFX File Location:";
			// 
			// pfxOpenButton
			// 
			this.pfxOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pfxOpenButton.Name = "xZ";
			this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pfxOpenButton.TabIndex = 5;
			this.pfxOpenButton.Text = "Open";
			this.pfxOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// pemTab
			// 
			this.pemTab.Controls.Add(this.pemFileGroup);
			this.pemTab.Controls.Add(this.pemKeyGroup);
			this.pemTab.Location = new System.Drawing.Point(4, 22);
			this.pemTab.Name = "d";
			this.pemTab.Size = new System.Drawing.Size(580, 290);
			this.pemTab.TabIndex = 3;
			this.pemTab.Text = "PEM";
			// 
			// pemFileGroup
			// 
			this.pemFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroup.Controls.Add(this.pemPasswordText);
			this.pemFileGroup.Controls.Add(this.pemFileLabel);
			this.pemFileGroup.Controls.Add(this.pemOpenButton);
			this.pemFileGroup.Controls.Add(this.pemFileText);
			this.pemFileGroup.Controls.Add(this.pemBrowseButton);
			this.pemFileGroup.Location = new System.Drawing.Point(3, 3);
			this.pemFileGroup.Name = "te";
			this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
			this.pemFileGroup.TabIndex = 0;
			this.pemFileGroup.TabStop = false;
			this.pemFileGroup.Text = "PEM File";
			// 
			// pemPasswordLabel
			// 
			this.pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pemPasswordLabel.Name = "tf";
			this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pemPasswordLabel.TabIndex = 3;
			this.pemPasswordLabel.Text = "Password (Optional):";
			// 
			// pemPasswordText
			// 
			this.pemPasswordText.Location = new System.Drawing.Point(132, 47);
			this.pemPasswordText.Name = "tK";
			this.pemPasswordText.PasswordChar = '*';
			this.pemPasswordText.Size = new System.Drawing.Size(200, 20);
			this.pemPasswordText.TabIndex = 4;
			// 
			// pemFileLabel
			// 
			this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pemFileLabel.Name = "to";
			this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pemFileLabel.TabIndex = 0;
			this.pemFileLabel.Text = "PEM File Location:";
			// 
			// pemOpenButton
			// 
			this.pemOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pemOpenButton.Name = "bPEMOpen";
			this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pemOpenButton.TabIndex = 5;
			this.pemOpenButton.Text = "Open";
			this.pemOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// pemFileText
			// 
			this.pemFileText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pemFileText.Location = new System.Drawing.Point(132, 18);
			this.pemFileText.Name = "tP";
			this.pemFileText.Size = new System.Drawing.Size(355, 20);
			this.pemFileText.TabIndex = 1;
			// 
			// pemBrowseButton
			// 
			this.pemBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pemBrowseButton.Name = "bPEMBrowse";
			this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pemBrowseButton.TabIndex = 2;
			this.pemBrowseButton.Text = "Browse...";
			this.pemBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// pemKeyGroup
			// 
			this.pemKeyGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pemKeyGroup.Controls.Add(this.pemKeyText);
			this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.pemKeyGroup.Name = "xd";
			this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.pemKeyGroup.TabIndex = 1;
			this.pemKeyGroup.TabStop = false;
			this.pemKeyGroup.Text = "PEM-Encoded Key";
			// 
			// pemKeyText
			// 
			this.pemKeyText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.pemKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.pemKeyText.Location = new System.Drawing.Point(6, 19);
			// Multiline display of what ShowPemKey writes: the encoded key, plus the encoded data
			// when there is any. It has no change handler, so editing it does not alter the
			// selection.
			this.pemKeyText.Multiline = true;
			this.pemKeyText.Name = "xR";
			this.pemKeyText.ScrollBars = ((System.Windows.Forms.ScrollBars)((System.Windows.Forms.ScrollBars.Both)));
			this.pemKeyText.Size = new System.Drawing.Size(562, 179);
			this.pemKeyText.TabIndex = 0;
			// 
			// ppkTab
			// 
			this.ppkTab.Controls.Add(this.ppkFileGroup);
			this.ppkTab.Controls.Add(this.ppkKeyGroup);
			this.ppkTab.Location = new System.Drawing.Point(4, 22);
			this.ppkTab.Name = "R";
			this.ppkTab.Size = new System.Drawing.Size(580, 290);
			this.ppkTab.TabIndex = 3;
			this.ppkTab.Text = "PPK";
			// 
			// ppkFileGroup
			// 
			this.ppkFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.ppkFileGroup.Controls.Add(this.ppkPasswordLabel);
			this.ppkFileGroup.Controls.Add(this.ppkPasswordText);
			this.ppkFileGroup.Controls.Add(this.ppkFileLabel);
			this.ppkFileGroup.Controls.Add(this.ppkOpenButton);
			this.ppkFileGroup.Controls.Add(this.ppkFileText);
			this.ppkFileGroup.Controls.Add(this.ppkBrowseButton);
			this.ppkFileGroup.Location = new System.Drawing.Point(3, 3);
			this.ppkFileGroup.Name = "tm";
			this.ppkFileGroup.Size = new System.Drawing.Size(574, 74);
			this.ppkFileGroup.TabIndex = 0;
			this.ppkFileGroup.TabStop = false;
			this.ppkFileGroup.Text = "PPK File";
			// 
			// ppkPasswordLabel
			// 
			this.ppkPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.ppkPasswordLabel.Name = "td";
			this.ppkPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.ppkPasswordLabel.TabIndex = 3;
			this.ppkPasswordLabel.Text = "Password (Optional):";
			// 
			// ppkPasswordText
			// 
			this.ppkPasswordText.Location = new System.Drawing.Point(132, 47);
			this.ppkPasswordText.Name = "tR";
			this.ppkPasswordText.Size = new System.Drawing.Size(200, 20);
			this.ppkPasswordText.TabIndex = 4;
			this.ppkPasswordText.UseSystemPasswordChar = true;
			// 
			// ppkFileLabel
			// 
			this.ppkFileLabel.Location = new System.Drawing.Point(6, 21);
			this.ppkFileLabel.Name = "tn";
			this.ppkFileLabel.Size = new System.Drawing.Size(120, 13);
			this.ppkFileLabel.TabIndex = 0;
			this.ppkFileLabel.Text = "PPK File Location:";
			// 
			// ppkOpenButton
			// 
			this.ppkOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.ppkOpenButton.Location = new System.Drawing.Point(493, 45);
			this.ppkOpenButton.Name = "bPPKOpen";
			this.ppkOpenButton.Size = new System.Drawing.Size(75, 23);
			this.ppkOpenButton.TabIndex = 5;
			this.ppkOpenButton.Text = "Open";
			this.ppkOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// ppkFileText
			// 
			this.ppkFileText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.ppkFileText.Location = new System.Drawing.Point(132, 18);
			this.ppkFileText.Name = "tg";
			this.ppkFileText.Size = new System.Drawing.Size(355, 20);
			this.ppkFileText.TabIndex = 1;
			// 
			// ppkBrowseButton
			// 
			this.ppkBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.ppkBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.ppkBrowseButton.Name = "bPPKBrowse";
			this.ppkBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.ppkBrowseButton.TabIndex = 2;
			this.ppkBrowseButton.Text = "Browse...";
			this.ppkBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// ppkKeyGroup
			// 
			this.ppkKeyGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.ppkKeyGroup.Controls.Add(this.ppkKeyText);
			this.ppkKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.ppkKeyGroup.Name = "xn";
			this.ppkKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.ppkKeyGroup.TabIndex = 1;
			this.ppkKeyGroup.TabStop = false;
			this.ppkKeyGroup.Text = "PEM-Encoded Key";
			// 
			// ppkKeyText
			// 
			this.ppkKeyText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.ppkKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.ppkKeyText.Location = new System.Drawing.Point(6, 19);
			this.ppkKeyText.Multiline = true;
			this.ppkKeyText.Name = "xW";
			this.ppkKeyText.ScrollBars = ((System.Windows.Forms.ScrollBars)((System.Windows.Forms.ScrollBars.Both)));
			this.ppkKeyText.Size = new System.Drawing.Size(562, 179);
			this.ppkKeyText.TabIndex = 0;
			// 
			// publicKeyTab
			// 
			this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
			this.publicKeyTab.Controls.Add(this.publicKeyFileGroup);
			this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.publicKeyTab.Name = "n";
			this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.publicKeyTab.TabIndex = 4;
			this.publicKeyTab.Text = "Public Key / Certificate";
			// 
			// publicKeyDataGroup
			// 
			this.publicKeyDataGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.publicKeyDataGroup.Controls.Add(this.publicKeyDataText);
			this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.publicKeyDataGroup.Name = "tv";
			this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.publicKeyDataGroup.TabIndex = 1;
			this.publicKeyDataGroup.TabStop = false;
			this.publicKeyDataGroup.Text = "Public Key Data";
			// 
			// publicKeyDataText
			// 
			this.publicKeyDataText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.publicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.publicKeyDataText.Location = new System.Drawing.Point(6, 19);
			this.publicKeyDataText.Multiline = true;
			this.publicKeyDataText.Name = "tx";
			this.publicKeyDataText.ScrollBars = ((System.Windows.Forms.ScrollBars)((System.Windows.Forms.ScrollBars.Both)));
			this.publicKeyDataText.Size = new System.Drawing.Size(562, 207);
			this.publicKeyDataText.TabIndex = 0;
			// ModifiedChanged fires when the Modified flag flips, not on every edit.
			// OnPublicKeyDataChanged resets the flag after each attempt, so the next user edit
			// fires it again.
			this.publicKeyDataText.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataChanged);
			// 
			// publicKeyFileGroup
			// 
			this.publicKeyFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.publicKeyFileGroup.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyFileGroup.Controls.Add(this.publicKeyFileText);
			this.publicKeyFileGroup.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.publicKeyFileGroup.Name = "tt";
			this.publicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.publicKeyFileGroup.TabIndex = 0;
			this.publicKeyFileGroup.TabStop = false;
			this.publicKeyFileGroup.Text = "Public Key";
			// 
			// publicKeyOpenButton
			// 
			this.publicKeyOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.publicKeyOpenButton.Name = "tS";
			this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyOpenButton.TabIndex = 2;
			this.publicKeyOpenButton.Text = "Open";
			this.publicKeyOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// publicKeyFileText
			// 
			this.publicKeyFileText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.publicKeyFileText.Location = new System.Drawing.Point(6, 19);
			this.publicKeyFileText.Name = "tL";
			this.publicKeyFileText.Size = new System.Drawing.Size(400, 20);
			this.publicKeyFileText.TabIndex = 0;
			// 
			// publicKeyBrowseButton
			// 
			this.publicKeyBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.publicKeyBrowseButton.Name = "tI";
			this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyBrowseButton.TabIndex = 1;
			this.publicKeyBrowseButton.Text = "Browse...";
			this.publicKeyBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// sshPublicKeyTab
			// 
			this.sshPublicKeyTab.Controls.Add(this.sshKeyFileGroup);
			this.sshPublicKeyTab.Controls.Add(this.sshKeyDataGroup);
			this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.sshPublicKeyTab.Name = "W";
			this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.sshPublicKeyTab.TabIndex = 5;
			this.sshPublicKeyTab.Text = "SSH Public Key";
			// 
			// sshKeyDataGroup
			// 
			this.sshKeyDataGroup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.sshKeyDataGroup.Controls.Add(this.sshKeyDataText);
			this.sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.sshKeyDataGroup.Name = "Sv";
			this.sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.sshKeyDataGroup.TabIndex = 1;
			this.sshKeyDataGroup.TabStop = false;
			this.sshKeyDataGroup.Text = "SSH Public Key Data";
			// 
			// sshKeyDataText
			// 
			this.sshKeyDataText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.sshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.sshKeyDataText.Location = new System.Drawing.Point(6, 19);
			this.sshKeyDataText.Multiline = true;
			this.sshKeyDataText.Name = "Sx";
			this.sshKeyDataText.ScrollBars = ((System.Windows.Forms.ScrollBars)((System.Windows.Forms.ScrollBars.Both)));
			this.sshKeyDataText.Size = new System.Drawing.Size(562, 207);
			this.sshKeyDataText.TabIndex = 0;
			// The same Modified-flag scheme as the public key data box, handled by
			// OnSshKeyDataChanged.
			this.sshKeyDataText.ModifiedChanged += new System.EventHandler(this.OnSshKeyDataChanged);
			// 
			// sshKeyFileGroup
			// 
			this.sshKeyFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.sshKeyFileGroup.Controls.Add(this.sshOpenButton);
			this.sshKeyFileGroup.Controls.Add(this.sshKeyFileText);
			this.sshKeyFileGroup.Controls.Add(this.sshBrowseButton);
			this.sshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.sshKeyFileGroup.Name = "St";
			this.sshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.sshKeyFileGroup.TabIndex = 0;
			this.sshKeyFileGroup.TabStop = false;
			this.sshKeyFileGroup.Text = "SSH Public Key";
			// 
			// sshOpenButton
			// 
			this.sshOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
			this.sshOpenButton.Name = "SS";
			this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.sshOpenButton.TabIndex = 2;
			this.sshOpenButton.Text = "Open";
			this.sshOpenButton.Click += new System.EventHandler(this.OnOpenClick);
			// 
			// sshKeyFileText
			// 
			this.sshKeyFileText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.sshKeyFileText.Location = new System.Drawing.Point(6, 19);
			this.sshKeyFileText.Name = "SL";
			this.sshKeyFileText.Size = new System.Drawing.Size(400, 20);
			this.sshKeyFileText.TabIndex = 0;
			// 
			// sshBrowseButton
			// 
			this.sshBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.sshBrowseButton.Name = "SI";
			this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.sshBrowseButton.TabIndex = 1;
			this.sshBrowseButton.Text = "Browse...";
			this.sshBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.storeTabs);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.createCertificateButton);
			this.Controls.Add(this.exportPublicKeyButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			// Layout resumes without an immediate pass, except that PerformLayout is forced on the
			// groups that hold text boxes.
			this.storeTabs.ResumeLayout(false);
			this.userStoreTab.ResumeLayout(false);
			this.userAccountGroup.ResumeLayout(false);
			this.userCertificatesGroup.ResumeLayout(false);
			this.userStoreGroup.ResumeLayout(false);
			this.systemStoreTab.ResumeLayout(false);
			this.systemCertificatesGroup.ResumeLayout(false);
			this.systemStoreGroup.ResumeLayout(false);
			this.pfxStoreTab.ResumeLayout(false);
			this.pfxCertificatesGroup.ResumeLayout(false);
			this.pfxFileGroup.ResumeLayout(false);
			this.pfxFileGroup.PerformLayout();
			this.pemTab.ResumeLayout(false);
			this.pemFileGroup.ResumeLayout(false);
			this.pemFileGroup.PerformLayout();
			this.pemKeyGroup.ResumeLayout(false);
			this.pemKeyGroup.PerformLayout();
			this.ppkTab.ResumeLayout(false);
			this.ppkFileGroup.ResumeLayout(false);
			this.ppkFileGroup.PerformLayout();
			this.ppkKeyGroup.ResumeLayout(false);
			this.ppkKeyGroup.PerformLayout();
			this.publicKeyTab.ResumeLayout(false);
			this.publicKeyDataGroup.ResumeLayout(false);
			this.publicKeyDataGroup.PerformLayout();
			this.publicKeyFileGroup.ResumeLayout(false);
			this.publicKeyFileGroup.PerformLayout();
			this.sshPublicKeyTab.ResumeLayout(false);
			this.sshKeyDataGroup.ResumeLayout(false);
			this.sshKeyDataGroup.PerformLayout();
			this.sshKeyFileGroup.ResumeLayout(false);
			this.sshKeyFileGroup.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Drops the current choice. It clears the row selection in all three certificate lists,
		/// not only the visible one, and sets selectedEntry to null. The path and key text boxes on
		/// the file tabs keep their contents.
		/// </summary>
		private void OnClearClick(object sender, EventArgs args) {
			systemCertificatesList.SelectedItems.Clear();
			userCertificatesList.SelectedItems.Clear();
			pfxCertificatesList.SelectedItems.Clear();
			selectedEntry = null;
			clearButton.Enabled = exportPublicKeyButton.Enabled = false;
		}

		/// <summary>
		/// Resets the buttons for the newly shown tab and relists stores on the two tabs that have
		/// a store combo. On the system tab, LoadStoreNames selects combo index 0, which fires
		/// OnSystemStoreChanged. That handler opens the store, loads its certificates and selects
		/// the first one, which enables OK again. File and key tabs get no reload, so OK stays
		/// disabled until the user opens or picks something there.
		/// </summary>
		private void OnTabChanged(object sender, EventArgs args) {
			okButton.Enabled = false;
			createCertificateButton.Visible = false;
			// By default the export button takes the create button's slot, because the create
			// button is hidden on every tab but the system one.
			exportPublicKeyButton.Location = new System.Drawing.Point(createCertificateButton.Location.X, exportPublicKeyButton.Location.Y);
			if (storeTabs.SelectedTab == systemStoreTab)
			{
				createCertificateButton.Visible = true;
				// On the system tab the export button moves to the right of the create button with
				// a 6-pixel gap: 93 + 125 + 6 = 224, the X given to the export button in
				// InitializeComponent.
				exportPublicKeyButton.Location = new System.Drawing.Point(createCertificateButton.Location.X + createCertificateButton.Size.Width + 6, exportPublicKeyButton.Location.Y);
				// 1 is StoreTypeSystem.
				LoadStoreNames(1, systemStoreCombo);
			}
			else if (storeTabs.SelectedTab == userStoreTab)
			{
				LoadUserStores();
			}
		}
		/// <summary>
		/// Chain notifications, and the key-list and error notifications handled further down, are
		/// accepted but have no effect on this form.
		/// </summary>
		void ICertificateEvents.FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo) {
			}

		/// <summary>
		/// Receives one listed certificate. LoadCertificates expects these calls to arrive during
		/// its ListCertificates call.
		/// </summary>
		void ICertificateEvents.FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) {
			// Standard mode keeps every certificate. Private-key modes keep only certificates
			// reported with a private key, so a certificate without one never reaches any list.
			if (!privateKeyMode || hasPrivateKey)
			{
				// The entry copies the manager's store type, key blob and secret as they are at
				// callback time, which are the counterparts of what OpenStore set before listing.
				// The subject, issuer and serial strings passed in are not kept; the list columns
				// come from the entry's own getters.
				certificateEntries.Add(new CertificateEntry(this.certificateManager.GetStoreType(), certificateManager.GetKeyBlob(), this.certificateManager.GetSecret(), certEncoded));
			}
		}
		void ICertificateEvents.FireKeyList(string keyContainer, int keyType, string algorithmId, int keyLength) {
			}

		void ICertificateEvents.FireError(int errorCode, string description) {
			}

		/// <summary>
		/// Collects store names for LoadStoreNames in the order they arrive.
		/// </summary>
		void ICertificateEvents.FireStoreList(string certStore) {
			storeNames.Add(certStore);
		}

		/// <summary>
		/// Reads the current choice, or restores a given one by switching to its tab and refilling
		/// that tab from the entry.
		/// </summary>
		protected CertificateEntry SelectedEntry {
			get {
				CertificateEntry entry = selectedEntry;
				return entry;
				}

			// Runs in three steps: pick the tab that matches the entry's store type, run
			// OnTabChanged so the system or user tab relists its stores, then refill the chosen
			// tab from the entry. Any exception is shown in a message box and not rethrown, and
			// the form keeps whatever state it had reached.
			set {
				try
				{
					if (value != null)
					{
						switch (value.GetStoreType())
						{
							case StoreTypeUser:
								storeTabs.SelectedTab = userStoreTab;
								break;
							case StoreTypeSystem:
								storeTabs.SelectedTab = systemStoreTab;
								break;
							case StoreTypePfxFile:
								storeTabs.SelectedTab = pfxStoreTab;
								break;
							case StoreTypePemKey:
								storeTabs.SelectedTab = pemTab;
								break;
							case StoreTypePpkFile:
								storeTabs.SelectedTab = ppkTab;
								break;
							case StoreTypePublicKeyFile:
							case StoreTypePublicKeyBlob:
								storeTabs.SelectedTab = publicKeyTab;
								break;
							case StoreTypeSshPublicKey:
								storeTabs.SelectedTab = sshPublicKeyTab;
								break;
						}
					}
					else
					{
						// A null value shows the System Store tab. The OnTabChanged call below
						// then loads the first system store and selects its first certificate, so
						// when that store has any certificates the choice becomes that certificate
						// rather than null.
						storeTabs.SelectedTab = systemStoreTab;
					}
					// Called directly because selecting a tab that is already shown raises no
					// event. On the system and user tabs this reloads the store list and selects
					// store 0.
					OnTabChanged(null, null);
					if (value != null)
					{
						switch (value.GetStoreType())
						{
							case StoreTypeUser:
								// For this case and the system case below, setting SelectedItem to
								// a different store name fires the combo's change handler, which
								// reloads the list for that store. If the name is store 0,
								// OnTabChanged has already loaded that list. In both cases
								// SelectCertificate then finds the entry by thumbprint.
								userStoreCombo.SelectedItem = CryptoHelper.BytesToString(value.GetStore());
								SelectCertificate(userCertificatesList, value);
								break;
							case StoreTypeSystem:
								systemStoreCombo.SelectedItem = CryptoHelper.BytesToString(value.GetStore());
								SelectCertificate(systemCertificatesList, value);
								break;
							case StoreTypePfxFile:
								// A PFX file has no combo, so the path and password go back into
								// their boxes and the file is opened and listed here, as the PFX
								// Open button would do.
								pfxFileText.Text = CryptoHelper.BytesToString(value.GetStore());
								pfxPasswordText.Text = value.GetStorePassword();
								OpenStore(StoreTypePfxFile, pfxFileText.Text, pfxPasswordText.Text);
								LoadCertificates(pfxCertificatesList);
								SelectCertificate(pfxCertificatesList, value);
								break;
							case StoreTypePemKey:
								// PEM, PPK, public key and SSH entries carry their own data and
								// are shown without listing any store.
								ShowPemKey(value);
								break;
							case StoreTypePpkFile:
								ShowPpkKey(value);
								break;
							case StoreTypePublicKeyFile:
							case StoreTypePublicKeyBlob:
								ShowPublicKey(value);
								break;
							case StoreTypeSshPublicKey:
								ShowSshKey(value);
								break;
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				}
			}

		private void LoadUserStores()
		{
			string domainName = System.Environment.UserDomainName;
			string userName = System.Environment.UserName;
			if (domainName.Length > 0)
			{
				currentUserLabel.Text = domainName + "\\" + userName;
			}
			else
			{
				currentUserLabel.Text = userName;
			}
			LoadStoreNames(StoreTypeUser, userStoreCombo);
		}

		/// <summary>
		/// Refills a store combo. The buffer is emptied first so only this listing's names appear.
		/// The combo is emptied too, which drops its SelectedIndex to -1, so setting it to 0 below
		/// counts as a change and fires the store-changed handler. Only types 0 and 1 list
		/// anything; any other type leaves the combo empty.
		/// </summary>
		private void LoadStoreNames(int storeType, ComboBox combo)
		{
			storeNames.Clear();
			combo.Items.Clear();
			certificateManager.SetStoreType(storeType);
			switch (storeType)
			{
				case StoreTypeUser:
					certificateManager.ListCurrentUserStores();
					break;
				case StoreTypeSystem:
					certificateManager.ListMachineStores();
					break;
			}
			foreach (string storeName in storeNames)
			{
				combo.Items.Add(storeName);
			}
			// With no stores the combo stays empty, no store-changed handler runs, and the
			// certificate list below it keeps what it showed before.
			if (combo.Items.Count > 0)
			{
				combo.SelectedIndex = 0;
			}
			// Emptied again so that names from this call do not linger until the next listing.
			storeNames.Clear();
		}
		/// <summary>
		/// Opens nothing itself. It passes the type, the password and the store text to the
		/// manager, turning the store name or file path into bytes with CryptoHelper.StringToBytes.
		/// The next ListCertificates call uses these settings, so OpenStore must come before
		/// LoadCertificates.
		/// </summary>
		private void OpenStore(int storeType, string store, string password)
		{
			this.certificateManager.SetStoreType(storeType);
			this.certificateManager.SetSecret(password);
			this.certificateManager.SetKeyBlob(CryptoHelper.StringToBytes(store));
		}
		/// <summary>
		/// Certificate stores are opened with an empty password. SelectedItem is cast to string,
		/// which matches the strings LoadStoreNames puts in the combo; the system handler below
		/// works the same way.
		/// </summary>
		private void OnUserStoreChanged(object sender, EventArgs args)
		{
			OpenStore(StoreTypeUser, (string) ((ComboBox) sender).SelectedItem, "");
			LoadCertificates(userCertificatesList);
		}
		private void OnSystemStoreChanged(object sender, EventArgs args) 
		{
			OpenStore(StoreTypeSystem, (string) ((ComboBox) sender).SelectedItem, "");
			LoadCertificates(systemCertificatesList);
		}
		/// <summary>
		/// Fills a list view from the store last given to OpenStore. It clears the view and the
		/// buffer, calls ListCertificates so FireCertList fills the buffer, and turns each entry
		/// into a row of subject, issuer and short expiration date. It then selects the first row.
		/// An empty result leaves the view empty, and the current selection and buttons stay as
		/// they were.
		/// </summary>
		private void LoadCertificates(ListView list)
		{
			list.Items.Clear();
			list.Focus();
			// Cleared before listing so that entries left behind by an earlier call that threw
			// part way cannot appear in this list.
			certificateEntries.Clear();
			certificateManager.ListCertificates();
			foreach (CertificateEntry entry in certificateEntries)
			{
				ListViewItem item = new ListViewItem();
				item.Text = entry.GetSubject();
				item.SubItems.Add(entry.GetIssuer());
				item.SubItems.Add(FormatExpirationDate(entry.GetExpirationDate()));
				// The entry is kept in Tag so that the click and selection code can get it back
				// from the row.
				item.Tag = entry;
				list.Items.Add(item);
			}
			// Cleared after use; the rows' Tags now hold the entries.
			certificateEntries.Clear();
			if (list.Items.Count > 0)
			{
				// Choosing the first row makes it the current entry and enables OK, Clear and
				// Export. Opening a store that has any listed certificates therefore always ends
				// with a selection.
				SelectCertificate(list, (CertificateEntry)list.Items[0].Tag);
			}
		}
		/// <summary>
		/// Handles a click on any of the three lists. MultiSelect is off, so SelectedItems[0] is
		/// the single highlighted row. Only this handler passes the entry to
		/// certificateManager.SetCertificate; SelectCertificate and the Show methods update
		/// selectedEntry alone.
		/// </summary>
		private void OnCertificateListClick(object sender, EventArgs args)
		{
			ListView list = sender as ListView;
			if (list != null && list.SelectedItems.Count > 0)
			{
				selectedEntry = (CertificateEntry)list.SelectedItems[0].Tag;
				this.certificateManager.SetCertificate(selectedEntry);
				this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = true;
			}
		}
		/// <summary>
		/// Highlights the row whose entry has the same thumbprint as target. Thumbprints are
		/// compared instead of references because LoadCertificates builds new entry objects on each
		/// listing, so an entry from an earlier listing or from a caller need not be the same
		/// object as a row's Tag.
		/// </summary>
		private void SelectCertificate (ListView list, CertificateEntry target)
		{
			// The existing highlight is cleared first. If no row matches, nothing ends up
			// highlighted, while selectedEntry and the buttons keep their previous state.
			list.SelectedItems.Clear();
			list.Focus();
			foreach (ListViewItem item in list.Items)
			{
				CertificateEntry entry = (CertificateEntry)item.Tag;
				if (CryptoHelper.BytesEqual(target.GetThumbprint(), entry.GetThumbprint()))
				{
					item.Selected = true;
					item.Focused = true;
					selectedEntry = entry;
					this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = true;
				}
			}
		}
		/// <summary>
		/// Each Browse button only fills its path box; nothing is read until the matching Open
		/// button is clicked. Any sender not matched above falls to the PEM branch, whose filter
		/// depends on mode: private-key files only in private-key modes, and public key files first
		/// otherwise.
		/// </summary>
		private void OnBrowseClick(object sender, EventArgs args)
		{
			if (sender == pfxBrowseButton)
			{
				BrowseForFile(pfxFileText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == publicKeyBrowseButton)
			{
				BrowseForFile(publicKeyFileText, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == sshBrowseButton)
			{
				BrowseForFile(sshKeyFileText, "SSH Public Key Files (*)|*");
			}
			else if (sender == ppkBrowseButton)
			{
				BrowseForFile(ppkFileText, "PuTTY Private Key Files (*.ppk)|*.ppk");
			}
			else
			{
				if (privateKeyMode)
				{
					BrowseForFile(pemFileText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
				}
				else
				{
					BrowseForFile(pemFileText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
				}
			}
		}
		/// <summary>
		/// Shows the shared OpenFileDialog with the given filter plus an All Files entry. On OK the
		/// chosen path replaces target's text; on cancel target is left alone. For the PFX button
		/// the full filter is 'PFX Files (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*', which is
		/// two description and pattern pairs.
		/// </summary>
		private void BrowseForFile(TextBox target, string filter)
		{
			this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				target.Text = this.openFileDialog.FileName;
			}
		}

		 /// <summary>
		 /// Fills the PEM tab from an entry. The path and password come from the entry, and the key
		 /// box gets GetEncodedKey, with the entry's encoded data added on a new line when it is
		 /// not empty. The entry becomes the choice, and OK, Clear and Export are enabled.
		 /// </summary>
		 private void ShowPemKey(CertificateEntry entry)
		{
			pemFileText.Text = CryptoHelper.BytesToString(entry.GetStore());
			this.pemPasswordText.Text = entry.GetStorePassword();
			pemKeyText.Text = entry.GetEncodedKey();
			string encoded = CryptoHelper.BytesToString(entry.GetEncoded());
			if (encoded.Length > 0)
			{
				this.pemKeyText.Text += "\r\n" + encoded;
			}
			this.selectedEntry = entry;
			this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = true;
		}
		/// <summary>
		/// Follows the same layout and rules as ShowPemKey, writing to the PPK tab's boxes.
		/// </summary>
		private void ShowPpkKey(CertificateEntry entry)
		{
			this.ppkFileText.Text = CryptoHelper.BytesToString(entry.GetStore());
			this.ppkPasswordText.Text = entry.GetStorePassword();
			this.ppkKeyText.Text = entry.GetEncodedKey();
			string encoded = CryptoHelper.BytesToString(entry.GetEncoded());
			if (encoded.Length > 0)
			{
				this.ppkKeyText.Text += "\r\n" + encoded;
			}
			this.selectedEntry = entry;
			this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = true;
		}
		/// <summary>
		/// Handles text typed or pasted into the public key data box. The Modified check skips the
		/// ModifiedChanged that fires when the flag is reset to false. Empty text clears the choice
		/// through ShowPublicKey(null); any other text is turned into bytes for a new
		/// CertificateEntry. ShowPublicKey resets Modified, so the next keystroke fires again and
		/// partial text is reparsed on each edit.
		/// </summary>
		private void OnPublicKeyDataChanged(object sender, EventArgs args)
		{
			if (this.publicKeyDataText.Modified)
			{
				try
				{
					string text = this.publicKeyDataText.Text;
					if (text.Length == 0)
					{
						ShowPublicKey(null);
					}
					else
					{
						ShowPublicKey(new CertificateEntry(CryptoHelper.StringToBytes(text)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// The flag is reset on a parse error as well. Otherwise ModifiedChanged would
					// not fire for later edits, and the box would no longer be parsed.
					this.publicKeyDataText.Modified = false;
				}
			}
		}
		/// <summary>
		/// Shows an entry on the public key tab, or clears the choice when entry is null. For a
		/// public key file (type 8) the path box gets the file name and the data box its encoded
		/// contents; for any other type the path is blanked and the store bytes go into the data
		/// box.
		/// </summary>
		private void ShowPublicKey(CertificateEntry entry)
		{
			if (entry != null)
			{
				if (entry.GetStoreType() == StoreTypePublicKeyFile)
				{
					this.publicKeyFileText.Text = CryptoHelper.BytesToString(entry.GetStore());
					this.publicKeyDataText.Text = CryptoHelper.BytesToString(entry.GetEncoded());
				}
				else
				{
					this.publicKeyFileText.Text = "";
					this.publicKeyDataText.Text = CryptoHelper.BytesToString(entry.GetStore());
				}
				this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = true;
			}
			else
			{
				this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = false;
			}
			// Reset after the Text assignments so the data box counts as unedited, whatever those
			// assignments did to the flag, and the next user edit raises ModifiedChanged.
			this.publicKeyDataText.Modified = false;
			this.selectedEntry = entry;
		}
		/// <summary>
		/// Uses the same scheme as OnPublicKeyDataChanged for the SSH data box. Non-empty text
		/// becomes an entry of type 10 built from the text's bytes.
		/// </summary>
		private void OnSshKeyDataChanged(object sender, EventArgs args)
		{
			if (this.sshKeyDataText.Modified)
			{
				try
				{
					string text = this.sshKeyDataText.Text;
					if (text.Length == 0)
					{
						ShowSshKey(null);
					}
					else
					{
						ShowSshKey(new CertificateEntry(StoreTypeSshPublicKey, CryptoHelper.StringToBytes(text), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Reset on error for the same reason as in OnPublicKeyDataChanged.
					this.sshKeyDataText.Modified = false;
				}
			}
		}
		/// <summary>
		/// Writes the entry's encoded data back into the SSH data box and leaves the path box as
		/// typed, or disables the buttons when entry is null. Modified is then reset so this
		/// rewrite is not taken for an edit.
		/// </summary>
		private void ShowSshKey(CertificateEntry entry)
		{
			if (entry != null)
			{
				this.sshKeyDataText.Text = CryptoHelper.BytesToString(entry.GetEncoded());
				this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = true;
			}
			else
			{
				this.clearButton.Enabled = this.okButton.Enabled = this.exportPublicKeyButton.Enabled = false;
			}
			this.sshKeyDataText.Modified = false;
			this.selectedEntry = entry;
		}
		/// <summary>
		/// Handles every Open button, branching on sender. PFX opens a store and lists its
		/// certificates. PEM, PPK, public key and SSH build an entry straight from the typed path,
		/// plus the password for PEM and PPK, then show it. Any exception from these steps is
		/// reported in a message box instead of propagating.
		/// </summary>
		private void OnOpenClick(object sender, EventArgs args)
		{
			try
			{
				if (sender == pfxOpenButton)
				{
					OpenStore(StoreTypePfxFile, pfxFileText.Text, pfxPasswordText.Text);
					LoadCertificates(pfxCertificatesList);
				}
				else if (sender == pemOpenButton)
				{
					ShowPemKey(new CertificateEntry(StoreTypePemKey, pemFileText.Text, pemPasswordText.Text, "*"));
				}
				else if (sender == ppkOpenButton)
				{
					ShowPpkKey(new CertificateEntry(StoreTypePpkFile, ppkFileText.Text, ppkPasswordText.Text, "*"));
				}
				else if (sender == publicKeyOpenButton)
				{
					ShowPublicKey(new CertificateEntry(publicKeyFileText.Text));
				}
				else if (sender == sshOpenButton)
				{
					ShowSshKey(new CertificateEntry(StoreTypeSshPublicKey, sshKeyFileText.Text, "", "*"));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Asks for another account. On OK the user manager switches to it and the user stores are
		/// relisted, which reloads the certificates of store 0. Cancel changes nothing, and errors
		/// from the switch or the relisting are shown in a message box.
		/// </summary>
		private void OnChangeUserClick(object sender, EventArgs args)
		{
			try
			{
				ChangeUserDialog dialog = new ChangeUserDialog();
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					this.userManager.SwitchUser(dialog.UserName, dialog.Password);
					this.LoadUserStores();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Opens the export dialog for the current choice with this form as owner; with no choice
		/// the click does nothing. The dialog's result is not used.
		/// </summary>
		private void OnExportPublicKeyClick(object sender, EventArgs args) 
		{
			ExportPublicKeyDialog dialog;
			if (this.selectedEntry != null)
			{
				dialog = new ExportPublicKeyDialog(this.selectedEntry);
				dialog.ShowDialog(this);
			}
		}
		/// <summary>
		/// The button is visible only on the system tab, where OnTabChanged shows it. On Windows
		/// versions with a major number of 5 or lower it only shows a message. Otherwise, after the
		/// creation dialog returns OK, the list is reloaded and the new certificate is selected by
		/// thumbprint.
		/// </summary>
		private void OnCreateCertificateClick(object sender, EventArgs args)
		{
			CreateCertificateDialog dialog;
			CertificateEntry created;
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				dialog = new CreateCertificateDialog();
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					created = dialog.GetCreatedCertificate();
					// LoadCertificates lists whatever store OpenStore last set, which after
					// OnTabChanged or a system combo change is the store shown in the system
					// combo. If the new certificate is not in that list, SelectCertificate leaves
					// no row highlighted, while selectedEntry stays on the first row that
					// LoadCertificates picked.
					LoadCertificates(this.systemCertificatesList);
					if (systemCertificatesList.Items.Count > 0)
					{
						SelectCertificate(systemCertificatesList, created);
					}
				}
			}
		}
		/// <summary>
		/// Invariant culture for parsing expiration strings, so the month abbreviations in
		/// ExpirationDateFormat parse the same way on every locale. As a static field initializer,
		/// it is set before any static member of the class is used.
		/// </summary>
		private static IFormatProvider dateCulture = System.Globalization.CultureInfo.InvariantCulture;
	}
}
