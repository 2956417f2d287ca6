/*
 * A dialog that lets the user pick a certificate or key from a system store, a user store, a PFX
 * file, a PEM file, a public key or certificate file, or SSH public key text. The form implements
 * nOF and hands itself to certManager, and nOF.kp and nOF.S are the only code that adds to the
 * storeNames and certificates buffers. Each buffer is cleared, filled during a certManager call,
 * copied into a combo box or list view, and then cleared again. Every path that finds a choice
 * stores it in selectedCertificate, which the Certificate property exposes, and enables OK and
 * Clear. The constructor's usage value decides which tabs remain.
 */
namespace obritec {
	using System;

	internal class nOP : System.Windows.Forms.Form, nOF
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button createCertificateButton;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage systemStoreTab;
		private System.Windows.Forms.TabPage userStoreTab;
		private System.Windows.Forms.TabPage pfxStoreTab;
		private System.Windows.Forms.TabPage pemTab;
		private System.Windows.Forms.TabPage publicKeyTab;
		private System.Windows.Forms.TabPage sshPublicKeyTab;
		private System.Windows.Forms.GroupBox systemStoreGroup;
		private System.Windows.Forms.GroupBox systemCertificatesGroup;
		private System.Windows.Forms.ComboBox systemStoreComboBox;
		private System.Windows.Forms.ListView systemCertificatesListView;
		private System.Windows.Forms.ColumnHeader systemIssuedToColumn;
		private System.Windows.Forms.ColumnHeader systemIssuedByColumn;
		private System.Windows.Forms.ColumnHeader systemExpirationColumn;
		private System.Windows.Forms.GroupBox userCertificatesGroup;
		private System.Windows.Forms.ListView userCertificatesListView;
		private System.Windows.Forms.ColumnHeader userIssuedToColumn;
		private System.Windows.Forms.ColumnHeader userIssuedByColumn;
		private System.Windows.Forms.ColumnHeader userExpirationColumn;
		private System.Windows.Forms.GroupBox userStoreGroup;
		private System.Windows.Forms.ComboBox userStoreComboBox;
		private System.Windows.Forms.GroupBox userAccountGroup;
		private System.Windows.Forms.GroupBox pfxCertificatesGroup;
		private System.Windows.Forms.ListView pfxCertificatesListView;
		private System.Windows.Forms.ColumnHeader pfxIssuedToColumn;
		private System.Windows.Forms.ColumnHeader pfxIssuedByColumn;
		private System.Windows.Forms.ColumnHeader pfxExpirationColumn;
		private System.Windows.Forms.GroupBox pfxFileGroup;
		private System.Windows.Forms.Button pfxBrowseButton;
		private System.Windows.Forms.GroupBox pemKeyGroup;
		private System.Windows.Forms.TextBox pemKeyTextBox;
		private System.Windows.Forms.TextBox pfxFileTextBox;
		private System.Windows.Forms.Button pfxOpenButton;
		private System.Windows.Forms.GroupBox publicKeyDataGroup;
		private System.Windows.Forms.TextBox publicKeyDataTextBox;
		private System.Windows.Forms.GroupBox publicKeyGroup;
		private System.Windows.Forms.Button publicKeyOpenButton;
		private System.Windows.Forms.Button publicKeyBrowseButton;
		private System.Windows.Forms.TextBox publicKeyFileTextBox;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label currentUserLabel;
		private System.Windows.Forms.Button changeUserButton;
		private System.Windows.Forms.Label pfxPasswordLabel;
		private System.Windows.Forms.TextBox pfxPasswordTextBox;
		private System.Windows.Forms.Label pfxFileLabel;
		private System.Windows.Forms.GroupBox pemFileGroup;
		private System.Windows.Forms.Label pemPasswordLabel;
		private System.Windows.Forms.TextBox pemPasswordTextBox;
		private System.Windows.Forms.Label pemFileLabel;
		private System.Windows.Forms.Button pemOpenButton;
		private System.Windows.Forms.TextBox pemFileTextBox;
		private System.Windows.Forms.Button pemBrowseButton;
		private System.Windows.Forms.GroupBox sshPublicKeyDataGroup;
		private System.Windows.Forms.TextBox sshPublicKeyDataTextBox;
		private System.Windows.Forms.GroupBox sshPublicKeyGroup;
		private System.Windows.Forms.Button sshOpenButton;
		private System.Windows.Forms.Button sshBrowseButton;
		private System.Windows.Forms.TextBox sshFileTextBox;

		/// <summary>
		/// ParseExact with the invariant culture needs the text to be in exactly the "dd-MMM-yyyy
		/// HH:mm:ss" shape, with English month abbreviations whatever the user's locale is; any
		/// other shape throws FormatException. The short date that comes back is formatted in the
		/// current culture.
		/// </summary>
		private static string FormatDate(string s) {
			string ret = System.DateTime.ParseExact(s, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
			return ret;
		}

		/// <summary>
		/// With no argument the form runs in usage 1, the public key or certificate mode.
		/// </summary>
		public nOP()
			: this(1)
		{
		}

		/// <summary>
		/// Set by list clicks, by SelectCertificate and by the Show methods, and cleared by Clear;
		/// the Certificate getter returns it as it stands.
		/// </summary>
		private nPH selectedCertificate = null;

		/// <summary>
		/// Gets this form for both constructor arguments; its store and certificate results come
		/// back through the nOF members below.
		/// </summary>
		private nOC certManager = null;

		/// <summary>
		/// Used only when the user changes account from the User Store tab.
		/// </summary>
		private nOW accountManager = null;

		/// <summary>
		/// Scratch buffer: nOF.S adds to it while certManager.Z() runs, and ListCertificates
		/// empties it before and after copying it into a list view.
		/// </summary>
		private System.Collections.ArrayList certificates = new System.Collections.ArrayList();

		/// <summary>
		/// Scratch buffer: nOF.kp adds to it during LoadStores, which clears it at both ends.
		/// </summary>
		private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();

		/// <summary>
		/// True for every usage other than 1. nOF.S then drops certificates that have no private
		/// key, and the PEM browse filter lists private key files.
		/// </summary>
		private bool selectPrivateKey = false;

		/// <summary>
		/// 1 selects a public key or certificate; any other value selects a private key,
		/// and 3 limits the choice to the system store.
		/// </summary>
		public nOP(int usage)
		{
			// Constructs
			selectPrivateKey = !(usage == 1);
			// The controls must exist before the tab removals and the first load below touch them.
			InitializeComponent();
			certManager = new nOC(this, this);
			accountManager = new nOW();

			// Setup for different cases
			if (selectPrivateKey) {
				// With usage 2 the System, User, PFX and PEM tabs remain; with usage 3 only System
				// Store remains.
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tabControl.TabPages.Remove(publicKeyTab);
				this.tabControl.TabPages.Remove(this.sshPublicKeyTab);
				if (usage == 3) {
					this.tabControl.TabPages.Remove(this.pemTab);
					this.tabControl.TabPages.Remove(pfxStoreTab);
					this.tabControl.TabPages.Remove(this.userStoreTab);
				}
				this.tabControl.SelectedTab = this.systemStoreTab;
			}
			else {
				this.tabControl.SelectedTab = this.userStoreTab;
			}

			// Called directly so that the chosen tab's stores load whether or not the SelectedTab
			// assignment raised the change event; System Store is already index 0.
			TabControl_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Builds six tabs in the order System, User, PFX, PEM, Public Key, SSH. The three list
		/// views share one click handler, and the four Open and four Browse buttons each share one
		/// handler that tells them apart by sender. OK starts disabled.
		/// </summary>
		private void InitializeComponent()
		{
			// Constructs

			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.clearButton = new System.Windows.Forms.Button();
			this.createCertificateButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();

			this.tabControl = new System.Windows.Forms.TabControl();
			this.userStoreTab = new System.Windows.Forms.TabPage();
			this.userAccountGroup = new System.Windows.Forms.GroupBox();
			this.currentUserLabel = new System.Windows.Forms.Label();
			this.changeUserButton = new System.Windows.Forms.Button();
			this.userCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.userCertificatesListView = new System.Windows.Forms.ListView();
			this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.userStoreGroup = new System.Windows.Forms.GroupBox();
			this.userStoreComboBox = new System.Windows.Forms.ComboBox();
			this.systemStoreTab = new System.Windows.Forms.TabPage();
			this.systemCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.systemCertificatesListView = new System.Windows.Forms.ListView();
			this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.systemStoreGroup = new System.Windows.Forms.GroupBox();
			this.systemStoreComboBox = new System.Windows.Forms.ComboBox();
			this.pfxStoreTab = new System.Windows.Forms.TabPage();
			this.pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.pfxCertificatesListView = new System.Windows.Forms.ListView();
			this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.pfxFileGroup = new System.Windows.Forms.GroupBox();
			this.pfxPasswordLabel = new System.Windows.Forms.Label();
			this.pfxFileTextBox = new System.Windows.Forms.TextBox();
			this.pfxPasswordTextBox = new System.Windows.Forms.TextBox();
			this.pfxBrowseButton = new System.Windows.Forms.Button();
			this.pfxFileLabel = new System.Windows.Forms.Label();
			this.pfxOpenButton = new System.Windows.Forms.Button();
			this.pemTab = new System.Windows.Forms.TabPage();
			this.pemFileGroup = new System.Windows.Forms.GroupBox();
			this.pemPasswordLabel = new System.Windows.Forms.Label();
			this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
			this.pemFileLabel = new System.Windows.Forms.Label();
			this.pemOpenButton = new System.Windows.Forms.Button();
			this.pemFileTextBox = new System.Windows.Forms.TextBox();
			this.pemBrowseButton = new System.Windows.Forms.Button();
			this.pemKeyGroup = new System.Windows.Forms.GroupBox();
			this.pemKeyTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyTab = new System.Windows.Forms.TabPage();
			this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyOpenButton = new System.Windows.Forms.Button();
			this.publicKeyFileTextBox = new System.Windows.Forms.TextBox();
			this.publicKeyBrowseButton = new System.Windows.Forms.Button();
			this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
			this.sshPublicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.sshPublicKeyDataTextBox = new System.Windows.Forms.TextBox();
			this.sshPublicKeyGroup = new System.Windows.Forms.GroupBox();
			this.sshOpenButton = new System.Windows.Forms.Button();
			this.sshFileTextBox = new System.Windows.Forms.TextBox();
			this.sshBrowseButton = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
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
			this.publicKeyTab.SuspendLayout();
			this.publicKeyDataGroup.SuspendLayout();
			this.publicKeyGroup.SuspendLayout();
			this.sshPublicKeyTab.SuspendLayout();
			this.sshPublicKeyDataGroup.SuspendLayout();
			this.SuspendLayout();

			this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(525, 334);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";

			this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(444, 334);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.Enabled = false;

			this.clearButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.clearButton.Location = new System.Drawing.Point(12, 334);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new System.Drawing.Size(75, 23);
			this.clearButton.TabIndex = 6;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += (new System.EventHandler(ClearButton_Click));
			this.clearButton.Enabled = false;

			this.createCertificateButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
			this.createCertificateButton.Name = "createCertificateButton";
			this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
			this.createCertificateButton.TabIndex = 6;
			this.createCertificateButton.Text = "Create New Certificate";
			this.createCertificateButton.Click += (new System.EventHandler(CreateCertificateButton_Click));

			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.tabControl.Controls.Add(this.systemStoreTab);
			this.tabControl.Controls.Add(this.userStoreTab);
			this.tabControl.Controls.Add(this.pfxStoreTab);
			this.tabControl.Controls.Add(this.pemTab);
			this.tabControl.Controls.Add(this.publicKeyTab);
			this.tabControl.Controls.Add(this.sshPublicKeyTab);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(588, 316);
			this.tabControl.TabIndex = 7;
			this.tabControl.SelectedIndexChanged += (new System.EventHandler(TabControl_SelectedIndexChanged));

			this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
			this.systemStoreTab.Controls.Add(this.systemStoreGroup);
			this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
			this.systemStoreTab.Name = "systemStoreTab";
			this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
			this.systemStoreTab.TabIndex = 0;
			this.systemStoreTab.Text = "System Store";

			this.systemCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.systemCertificatesGroup.Controls.Add(this.systemCertificatesListView);
			this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.systemCertificatesGroup.Name = "systemCertificatesGroup";
			this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.systemCertificatesGroup.TabIndex = 1;
			this.systemCertificatesGroup.TabStop = false;
			this.systemCertificatesGroup.Text = "Certificates";

			this.systemCertificatesListView.AllowColumnReorder = true;
			this.systemCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.systemCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.systemIssuedToColumn,
			this.systemIssuedByColumn,
			this.systemExpirationColumn});
			this.systemCertificatesListView.Location = new System.Drawing.Point(6, 19);
			this.systemCertificatesListView.Name = "systemCertificatesListView";
			this.systemCertificatesListView.MultiSelect = false;
			this.systemCertificatesListView.HideSelection = false;
			this.systemCertificatesListView.FullRowSelect = true;
			this.systemCertificatesListView.Size = new System.Drawing.Size(562, 207);
			this.systemCertificatesListView.TabIndex = 0;
			this.systemCertificatesListView.View = System.Windows.Forms.View.Details;
			this.systemCertificatesListView.Click += (new System.EventHandler(CertificatesListView_Click));

			this.systemIssuedToColumn.Text = "Issued To";
			this.systemIssuedToColumn.Width = 204;

			this.systemIssuedByColumn.Text = "Issued By";
			this.systemIssuedByColumn.Width = 204;

			this.systemExpirationColumn.Text = "Expiration Date";
			this.systemExpirationColumn.Width = 150;

			this.systemStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.systemStoreGroup.Controls.Add(this.systemStoreComboBox);
			this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.systemStoreGroup.Name = "systemStoreGroup";
			this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
			this.systemStoreGroup.TabIndex = 0;
			this.systemStoreGroup.TabStop = false;
			this.systemStoreGroup.Text = "Store";

			this.systemStoreComboBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
			this.systemStoreComboBox.Name = "systemStoreComboBox";
			this.systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
			this.systemStoreComboBox.TabIndex = 0;
			this.systemStoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.systemStoreComboBox.SelectedIndexChanged += (new System.EventHandler(SystemStoreComboBox_SelectedIndexChanged));

			this.userStoreTab.Controls.Add(this.userAccountGroup);
			this.userStoreTab.Controls.Add(this.userCertificatesGroup);
			this.userStoreTab.Controls.Add(this.userStoreGroup);
			this.userStoreTab.Location = new System.Drawing.Point(4, 22);
			this.userStoreTab.Name = "userStoreTab";
			this.userStoreTab.Size = new System.Drawing.Size(580, 290);
			this.userStoreTab.TabIndex = 1;
			this.userStoreTab.Text = "User Store";

			this.userAccountGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.userAccountGroup.Controls.Add(this.currentUserLabel);
			this.userAccountGroup.Controls.Add(this.changeUserButton);
			this.userAccountGroup.Location = new System.Drawing.Point(329, 3);
			this.userAccountGroup.Name = "userAccountGroup";
			this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
			this.userAccountGroup.TabIndex = 1;
			this.userAccountGroup.TabStop = false;
			this.userAccountGroup.Text = "User Account";

			this.currentUserLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.currentUserLabel.Location = new System.Drawing.Point(6, 22);
			this.currentUserLabel.Name = "currentUserLabel";
			this.currentUserLabel.Size = new System.Drawing.Size(155, 18);
			this.currentUserLabel.TabIndex = 0;
			this.currentUserLabel.Text = "Current User";

			this.changeUserButton.Location = new System.Drawing.Point(167, 17);
			this.changeUserButton.Name = "changeUserButton";
			this.changeUserButton.Size = new System.Drawing.Size(75, 23);
			this.changeUserButton.TabIndex = 1;
			this.changeUserButton.Text = "Change...";
			this.changeUserButton.Click += (new System.EventHandler(ChangeUserButton_Click));

			this.userCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.userCertificatesGroup.Controls.Add(this.userCertificatesListView);
			this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.userCertificatesGroup.Name = "userCertificatesGroup";
			this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.userCertificatesGroup.TabIndex = 2;
			this.userCertificatesGroup.TabStop = false;
			this.userCertificatesGroup.Text = "Certificates";

			this.userCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.userCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.userIssuedToColumn,
			this.userIssuedByColumn,
			this.userExpirationColumn});
			this.userCertificatesListView.Location = new System.Drawing.Point(6, 19);
			this.userCertificatesListView.Name = "userCertificatesListView";
			this.userCertificatesListView.MultiSelect = false;
			this.userCertificatesListView.HideSelection = false;
			this.userCertificatesListView.FullRowSelect = true;
			this.userCertificatesListView.Size = new System.Drawing.Size(562, 207);
			this.userCertificatesListView.TabIndex = 0;
			this.userCertificatesListView.View = System.Windows.Forms.View.Details;
			this.userCertificatesListView.Click += (new System.EventHandler(CertificatesListView_Click));

			this.userIssuedToColumn.Text = "Issued To";
			this.userIssuedToColumn.Width = 204;

			this.userIssuedByColumn.Text = "Issued By";
			this.userIssuedByColumn.Width = 204;

			this.userExpirationColumn.Text = "Expiration Date";
			this.userExpirationColumn.Width = 150;

			this.userStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.userStoreGroup.Controls.Add(this.userStoreComboBox);
			this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.userStoreGroup.Name = "userStoreGroup";
			this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
			this.userStoreGroup.TabIndex = 0;
			this.userStoreGroup.TabStop = false;
			this.userStoreGroup.Text = "Store";

			this.userStoreComboBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.userStoreComboBox.Location = new System.Drawing.Point(6, 19);
			this.userStoreComboBox.Name = "userStoreComboBox";
			this.userStoreComboBox.Size = new System.Drawing.Size(308, 21);
			this.userStoreComboBox.TabIndex = 0;
			this.userStoreComboBox.SelectedIndexChanged += (new System.EventHandler(UserStoreComboBox_SelectedIndexChanged));

			this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
			this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
			this.pfxStoreTab.Location = new System.Drawing.Point(4, 22);
			this.pfxStoreTab.Name = "pfxStoreTab";
			this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
			this.pfxStoreTab.TabIndex = 2;
			this.pfxStoreTab.Text = "PFX Store";

			this.pfxCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesListView);
			this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			this.pfxCertificatesGroup.Name = "pfxCertificatesGroup";
			this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			this.pfxCertificatesGroup.TabIndex = 1;
			this.pfxCertificatesGroup.TabStop = false;
			this.pfxCertificatesGroup.Text = "Certificates";

			this.pfxCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pfxCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.pfxIssuedToColumn,
			this.pfxIssuedByColumn,
			this.pfxExpirationColumn});
			this.pfxCertificatesListView.Location = new System.Drawing.Point(6, 19);
			this.pfxCertificatesListView.Name = "pfxCertificatesListView";
			this.pfxCertificatesListView.MultiSelect = false;
			this.pfxCertificatesListView.HideSelection = false;
			this.pfxCertificatesListView.FullRowSelect = true;
			this.pfxCertificatesListView.Size = new System.Drawing.Size(562, 179);
			this.pfxCertificatesListView.TabIndex = 0;
			this.pfxCertificatesListView.View = System.Windows.Forms.View.Details;
			this.pfxCertificatesListView.Click += (new System.EventHandler(CertificatesListView_Click));

			this.pfxIssuedToColumn.Text = "Issued To";
			this.pfxIssuedToColumn.Width = 204;

			this.pfxIssuedByColumn.Text = "Issued By";
			this.pfxIssuedByColumn.Width = 204;

			this.pfxExpirationColumn.Text = "Expiration Date";
			this.pfxExpirationColumn.Width = 150;

			this.pfxFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroup.Controls.Add(this.pfxFileTextBox);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordTextBox);
			this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
			this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
			this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
			this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
			this.pfxFileGroup.Name = "pfxFileGroup";
			this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
			this.pfxFileGroup.TabIndex = 0;
			this.pfxFileGroup.TabStop = false;
			this.pfxFileGroup.Text = "PFX File";

			this.pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pfxPasswordLabel.Name = "pfxPasswordLabel";
			this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxPasswordLabel.TabIndex = 3;
			this.pfxPasswordLabel.Text = "Password (Optional):";

			this.pfxFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.pfxFileTextBox.Name = "pfxFileTextBox";
			this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.pfxFileTextBox.TabIndex = 1;

			this.pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.pfxPasswordTextBox.Name = "pfxPasswordTextBox";
			this.pfxPasswordTextBox.PasswordChar = '*';
			this.pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.pfxPasswordTextBox.TabIndex = 4;

			this.pfxBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pfxBrowseButton.Name = "pfxBrowseButton";
			this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pfxBrowseButton.TabIndex = 2;
			this.pfxBrowseButton.Text = "Browse...";
			this.pfxBrowseButton.Click += (new System.EventHandler(BrowseButton_Click));

			this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pfxFileLabel.Name = "pfxFileLabel";
			this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxFileLabel.TabIndex = 0;
			this.pfxFileLabel.Text = "PFX File Location:";

			this.pfxOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pfxOpenButton.Name = "pfxOpenButton";
			this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pfxOpenButton.TabIndex = 5;
			this.pfxOpenButton.Text = "Open";
			this.pfxOpenButton.Click += (new System.EventHandler(OpenButton_Click));

			this.pemTab.Controls.Add(this.pemFileGroup);
			this.pemTab.Controls.Add(this.pemKeyGroup);
			this.pemTab.Location = new System.Drawing.Point(4, 22);
			this.pemTab.Name = "pemTab";
			this.pemTab.Size = new System.Drawing.Size(580, 290);
			this.pemTab.TabIndex = 3;
			this.pemTab.Text = "PEM";

			this.pemFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroup.Controls.Add(this.pemPasswordTextBox);
			this.pemFileGroup.Controls.Add(this.pemFileLabel);
			this.pemFileGroup.Controls.Add(this.pemOpenButton);
			this.pemFileGroup.Controls.Add(this.pemFileTextBox);
			this.pemFileGroup.Controls.Add(this.pemBrowseButton);
			this.pemFileGroup.Location = new System.Drawing.Point(3, 3);
			this.pemFileGroup.Name = "pemFileGroup";
			this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
			this.pemFileGroup.TabIndex = 0;
			this.pemFileGroup.TabStop = false;
			this.pemFileGroup.Text = "PEM File";

			this.pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.pemPasswordLabel.Name = "pemPasswordLabel";
			this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.pemPasswordLabel.TabIndex = 3;
			this.pemPasswordLabel.Text = "Password (Optional):";

			this.pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
			this.pemPasswordTextBox.Name = "pemPasswordTextBox";
			this.pemPasswordTextBox.PasswordChar = '*';
			this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
			this.pemPasswordTextBox.TabIndex = 4;

			this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pemFileLabel.Name = "pemFileLabel";
			this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pemFileLabel.TabIndex = 0;
			this.pemFileLabel.Text = "PEM File Location:";

			this.pemOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pemOpenButton.Name = "bPEMOpen";
			this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pemOpenButton.TabIndex = 5;
			this.pemOpenButton.Text = "Open";
			this.pemOpenButton.Click += (new System.EventHandler(OpenButton_Click));

			this.pemFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pemFileTextBox.Location = new System.Drawing.Point(132, 18);
			this.pemFileTextBox.Name = "pemFileTextBox";
			this.pemFileTextBox.Size = new System.Drawing.Size(355, 20);
			this.pemFileTextBox.TabIndex = 1;

			this.pemBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pemBrowseButton.Name = "bPEMBrowse";
			this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pemBrowseButton.TabIndex = 2;
			this.pemBrowseButton.Text = "Browse...";
			this.pemBrowseButton.Click += (new System.EventHandler(BrowseButton_Click));

			this.pemKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pemKeyGroup.Controls.Add(this.pemKeyTextBox);
			this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.pemKeyGroup.Name = "pemKeyGroup";
			this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.pemKeyGroup.TabIndex = 1;
			this.pemKeyGroup.TabStop = false;
			this.pemKeyGroup.Text = "PEM-Encoded Key";

			this.pemKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
			this.pemKeyTextBox.Multiline = true;
			this.pemKeyTextBox.Name = "pemKeyTextBox";
			this.pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
			this.pemKeyTextBox.TabIndex = 0;

			this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
			this.publicKeyTab.Controls.Add(this.publicKeyGroup);
			this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.publicKeyTab.Name = "publicKeyTab";
			this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.publicKeyTab.TabIndex = 4;
			this.publicKeyTab.Text = "Public Key / Certificate";

			this.publicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.publicKeyDataGroup.Controls.Add(this.publicKeyDataTextBox);
			this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.publicKeyDataGroup.Name = "publicKeyDataGroup";
			this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.publicKeyDataGroup.TabIndex = 1;
			this.publicKeyDataGroup.TabStop = false;
			this.publicKeyDataGroup.Text = "Public Key Data";

			this.publicKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
			this.publicKeyDataTextBox.Multiline = true;
			this.publicKeyDataTextBox.Name = "publicKeyDataTextBox";
			this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
			this.publicKeyDataTextBox.TabIndex = 0;
			this.publicKeyDataTextBox.ModifiedChanged += (new System.EventHandler(PublicKeyDataTextBox_ModifiedChanged));

			this.publicKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyGroup.Controls.Add(this.publicKeyFileTextBox);
			this.publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyGroup.Location = new System.Drawing.Point(3, 3);
			this.publicKeyGroup.Name = "publicKeyGroup";
			this.publicKeyGroup.Size = new System.Drawing.Size(574, 46);
			this.publicKeyGroup.TabIndex = 0;
			this.publicKeyGroup.TabStop = false;
			this.publicKeyGroup.Text = "Public Key";

			this.publicKeyOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.publicKeyOpenButton.Name = "publicKeyOpenButton";
			this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyOpenButton.TabIndex = 2;
			this.publicKeyOpenButton.Text = "Open";
			this.publicKeyOpenButton.Click += (new System.EventHandler(OpenButton_Click));

			this.publicKeyFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.publicKeyFileTextBox.Name = "publicKeyFileTextBox";
			this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.publicKeyFileTextBox.TabIndex = 0;

			this.publicKeyBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
			this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyBrowseButton.TabIndex = 1;
			this.publicKeyBrowseButton.Text = "Browse...";
			this.publicKeyBrowseButton.Click += (new System.EventHandler(BrowseButton_Click));

			this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyGroup);
			this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyDataGroup);
			this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.sshPublicKeyTab.Name = "sshPublicKeyTab";
			this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.sshPublicKeyTab.TabIndex = 5;
			this.sshPublicKeyTab.Text = "SSH Public Key";

			this.sshPublicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.sshPublicKeyDataGroup.Controls.Add(this.sshPublicKeyDataTextBox);
			this.sshPublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.sshPublicKeyDataGroup.Name = "sshPublicKeyDataGroup";
			this.sshPublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.sshPublicKeyDataGroup.TabIndex = 1;
			this.sshPublicKeyDataGroup.TabStop = false;
			this.sshPublicKeyDataGroup.Text = "SSH Public Key Data";

			this.sshPublicKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.sshPublicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.sshPublicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
			this.sshPublicKeyDataTextBox.Multiline = true;
			this.sshPublicKeyDataTextBox.Name = "sshPublicKeyDataTextBox";
			this.sshPublicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.sshPublicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
			this.sshPublicKeyDataTextBox.TabIndex = 0;
			this.sshPublicKeyDataTextBox.ModifiedChanged += (new System.EventHandler(SshPublicKeyDataTextBox_ModifiedChanged));

			this.sshPublicKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.sshPublicKeyGroup.Controls.Add(this.sshOpenButton);
			this.sshPublicKeyGroup.Controls.Add(this.sshFileTextBox);
			this.sshPublicKeyGroup.Controls.Add(this.sshBrowseButton);
			this.sshPublicKeyGroup.Location = new System.Drawing.Point(3, 3);
			this.sshPublicKeyGroup.Name = "sshPublicKeyGroup";
			this.sshPublicKeyGroup.Size = new System.Drawing.Size(574, 46);
			this.sshPublicKeyGroup.TabIndex = 0;
			this.sshPublicKeyGroup.TabStop = false;
			this.sshPublicKeyGroup.Text = "SSH Public Key";

			this.sshOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
			this.sshOpenButton.Name = "sshOpenButton";
			this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.sshOpenButton.TabIndex = 2;
			this.sshOpenButton.Text = "Open";
			this.sshOpenButton.Click += (new System.EventHandler(OpenButton_Click));

			this.sshFileTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.sshFileTextBox.Location = new System.Drawing.Point(6, 19);
			this.sshFileTextBox.Name = "sshFileTextBox";
			this.sshFileTextBox.Size = new System.Drawing.Size(400, 20);
			this.sshFileTextBox.TabIndex = 0;

			this.sshBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.sshBrowseButton.Name = "sshBrowseButton";
			this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.sshBrowseButton.TabIndex = 1;
			this.sshBrowseButton.Text = "Browse...";
			this.sshBrowseButton.Click += (new System.EventHandler(BrowseButton_Click));

			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.createCertificateButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tabControl.ResumeLayout(false);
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
			this.publicKeyTab.ResumeLayout(false);
			this.publicKeyDataGroup.ResumeLayout(false);
			this.publicKeyDataGroup.PerformLayout();
			this.publicKeyGroup.ResumeLayout(false);
			this.publicKeyGroup.PerformLayout();
			this.sshPublicKeyTab.ResumeLayout(false);
			this.sshPublicKeyDataGroup.ResumeLayout(false);
			this.sshPublicKeyDataGroup.PerformLayout();
			this.sshPublicKeyGroup.ResumeLayout(false);
			this.sshPublicKeyGroup.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Drops the row selection in all three store lists and forgets the stored choice; the PEM,
		/// public key and SSH text fields keep their contents.
		/// </summary>
		private void ClearButton_Click(object sender, System.EventArgs e)
		{
			this.systemCertificatesListView.SelectedItems.Clear();
			this.userCertificatesListView.SelectedItems.Clear();
			this.pfxCertificatesListView.SelectedItems.Clear();
			this.selectedCertificate = null;
			this.clearButton.Enabled = false;
		}

		/// <summary>
		/// Every tab switch disables OK and hides Create New Certificate. Only the System Store tab
		/// shows that button and reloads system stores, and the User Store tab reloads user stores.
		/// The file tabs load nothing until Open is pressed, and selectedCertificate is not reset
		/// here.
		/// </summary>
		private void TabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.okButton.Enabled = false;
			this.createCertificateButton.Visible = false;

			// Provide different functionality for each tab.
			if (this.tabControl.SelectedTab == this.systemStoreTab) {
				this.createCertificateButton.Visible = true;
				this.LoadStores(1, this.systemStoreComboBox);
			}
			else if (this.tabControl.SelectedTab == this.userStoreTab) {
				this.LoadUserStore();
			}
		}
		
		/// <summary>
		/// Left empty; the dialog acts only on the S and kp callbacks.
		/// </summary>
		void nOF.k(byte[] data, string name, string info, string extra, int code, int flags)
		{
			// Do nothing
		}

		/// <summary>
		/// In private key mode a certificate is kept only when hasPrivateKey is true; in the other
		/// mode every certificate is kept. Each kept entry is built from certManager's K(), d() and
		/// y(), read at the moment of the callback, plus the name.
		/// </summary>
		void nOF.S(byte[] data, string name, string info, string extra, bool hasPrivateKey)
		{
			if (!(selectPrivateKey && !hasPrivateKey)) {
				this.certificates.Add(new nPH(certManager.K(), certManager.d(), certManager.y(), name));
			}
		}


		void nOF.g(string text, int code, string info, int flags)
		{
			// Do nothing
		}

		void nOF.rt(int code, string message)
		{
			// Do nothing
		}

		/// <summary>
		/// Called once for each store name found while LoadStores runs.
		/// </summary>
		void nOF.kp(string storeName)
		{
			this.storeNames.Add(storeName);
		}

		/// <summary>
		/// The setter first switches to the tab that matches value.J(): 0 user, 1 system, 2 PFX, 6
		/// PEM, 8 or 9 public key, 10 SSH. A null value selects System Store, and any other code
		/// leaves the tab unchanged.
		/// </summary>
		protected nPH Certificate
		{
			get {
				nPH result = this.selectedCertificate;
				return result;
			}
			set {
				try {
					if (value != null) {
						// Select the appropriate tab for the setting
						switch (value.J()) {
							case 0:
								this.tabControl.SelectedTab = this.userStoreTab;
								break;
							case 1:
								this.tabControl.SelectedTab = this.systemStoreTab;
								break;
							case 2:
								this.tabControl.SelectedTab = this.pfxStoreTab;
								break;
							case 6:
								this.tabControl.SelectedTab = this.pemTab;
								break;
							case 8:
							case 9:
								this.tabControl.SelectedTab = this.publicKeyTab;
								break;
							case 10:
								this.tabControl.SelectedTab = this.sshPublicKeyTab;
								break;
							default:
								break;
						}
					}
					else {
						this.tabControl.SelectedTab = this.systemStoreTab;
					}
					// Reloads the tab's stores and disables OK before the fields below are filled,
					// so OK is enabled again only if a later step finds the certificate.
					TabControl_SelectedIndexChanged(null, null);

					if (value != null) {
						// Handle the filling in of the form fields
						switch (value.J()) {
							case 0:
								// If this changes the selected item, the combo box handler reopens
								// and relists that store before SelectCertificate searches the
								// rows.
								this.userStoreComboBox.SelectedItem = gdS.Fi(value.y());
								this.SelectCertificate(this.userCertificatesListView, value);
								return;
							case 1:
								this.systemStoreComboBox.SelectedItem = gdS.Fi(value.y());
								this.SelectCertificate(this.systemCertificatesListView, value);
								return;
							case 2:
								// Switching tabs never loads PFX files, so the file is opened and
								// listed here with its saved password.
								this.pfxFileTextBox.Text = gdS.Fi(value.y());
								this.pfxPasswordTextBox.Text = value.Q();
								this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
								this.ListCertificates(this.pfxCertificatesListView);
								this.SelectCertificate(this.pfxCertificatesListView, value);
								return;
							case 6:
								this.ShowPemCertificate(value);
								return;
							case 8:
							case 9:
								this.ShowPublicKey(value);
								return;
							case 10:
								this.ShowSshPublicKey(value);
								return;
							default:
								// Nothing to do.
								return;
						}
					}
				}
				catch (System.Exception exception) {
					// A failure at any step is only reported; by then the tab may already have
					// been switched and partly filled.
					System.Windows.Forms.MessageBox.Show(this, exception.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}

		private void LoadUserStore()
		{
			// Get the current user
			string text = System.Environment.UserDomainName;
			string text2 = System.Environment.UserName;
			bool flag = text.Length > 0;
			if (flag) {
				this.currentUserLabel.Text = text + "\\" + text2;
			}
			else {
				this.currentUserLabel.Text = text2;
			}
			this.LoadStores(0, this.userStoreComboBox);
		}

		/// <summary>
		/// Store type 0 enumerates through certManager.H() and type 1 through certManager.i(); any
		/// other type adds no names, leaving the combo box empty.
		/// </summary>
		private void LoadStores(int storeType, System.Windows.Forms.ComboBox comboBox)
		{
			// Setup the certificates to be found
			this.storeNames.Clear();
			comboBox.Items.Clear();
			// The store type is set on the shared manager before enumerating, because the same
			// manager also serves other tabs.
			this.certManager.K(storeType);

			// Find the certificates
			switch (storeType) {
				case 0:
					this.certManager.H();
					break;
				case 1:
					this.certManager.i();
					break;
				default:
					break;
			}

			// List the items
			string text;
			foreach (string text2 in this.storeNames) {
				text = text2;
				comboBox.Items.Add(text);
			}

			// Select the first store
			if (comboBox.Items.Count > 0) {
				// Items were just cleared, so the index moves from -1 to 0 and raises
				// SelectedIndexChanged, which opens and lists the first store. With no stores the
				// list view is left as it was.
				comboBox.SelectedIndex = 0;
			}

			this.storeNames.Clear();
		}

		/// <summary>
		/// Sets the type, then the password, then the name converted by gdS.FR. All three are set
		/// on every call because one certManager serves every tab.
		/// </summary>
		private void OpenStore(int certType, string storeName, string password)
		{
			this.certManager.K(certType);
			this.certManager.C(password);
			this.certManager.J(gdS.FR(storeName));
		}

		private void UserStoreComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// User and system stores are opened with an empty password.
			this.OpenStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			this.ListCertificates(this.userCertificatesListView);
		}

		private void SystemStoreComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.OpenStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			this.ListCertificates(this.systemCertificatesListView);
		}

		/// <summary>
		/// Each row shows Z() as Issued To, pt() as Issued By and the formatted i() as Expiration,
		/// and its Tag keeps the nPH for later clicks and matching. The first row is selected
		/// automatically; an empty list leaves OK and Clear as they were.
		/// </summary>
		private void ListCertificates(System.Windows.Forms.ListView listView)
		{
			listView.Items.Clear();
			listView.Focus();
			this.certificates.Clear();
			this.certManager.Z();

			foreach (nPH current in this.certificates) {
				System.Windows.Forms.ListViewItem listViewItem = new System.Windows.Forms.ListViewItem();
				listViewItem.Text = current.Z();
				listViewItem.SubItems.Add(current.pt());
				listViewItem.SubItems.Add(FormatDate(current.i()));
				listViewItem.Tag = current;
				listView.Items.Add(listViewItem);
			}

			// Reset the list
			this.certificates.Clear();

			// Select the first certificate in the list
			if (listView.Items.Count > 0) {
				this.SelectCertificate(listView, (nPH)listView.Items[0].Tag);
			}
		}

		/// <summary>
		/// MultiSelect is off, so at most one row is selected; its Tag becomes the choice and is
		/// passed to certManager.i.
		/// </summary>
		private void CertificatesListView_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView listView = sender as System.Windows.Forms.ListView;

			// Set the selected certificate & get info
			if (listView != null && listView.SelectedItems.Count > 0) {
				this.selectedCertificate = (nPH)listView.SelectedItems[0].Tag;
				this.certManager.i(this.selectedCertificate);
				// Enable Clear/OK buttons
				this.clearButton.Enabled = this.okButton.Enabled = true;
			}
		}

		/// <summary>
		/// Rows are matched on their Z() text through gdS.cM, and the loop does not stop at the
		/// first hit. With duplicates the last match becomes selectedCertificate and, since
		/// MultiSelect is off, the selected row. With no match nothing changes.
		/// </summary>
		private void SelectCertificate(System.Windows.Forms.ListView listView, nPH certificate)
		{
			listView.SelectedItems.Clear();
			listView.Focus();

			// Look for and re-select our certificate in the list
			foreach (System.Windows.Forms.ListViewItem listViewItem in listView.Items) {
				nPH candidate = (nPH)listViewItem.Tag;
				if (gdS.cM(certificate.Z(), candidate.Z())) {
					listViewItem.Selected = true;
					listViewItem.Focused = true;
					this.selectedCertificate = candidate;

					// Enable Clear/OK buttons
					this.clearButton.Enabled = this.okButton.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The PEM Browse button is the fallback branch, and its filter depends on
		/// selectPrivateKey.
		/// </summary>
		private void BrowseButton_Click(object sender, System.EventArgs e)
		{
			// Determine which browse button was clicked & open the browse dialog
			if (sender == this.pfxBrowseButton) {
				this.BrowseFile(this.pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else if (sender == this.publicKeyBrowseButton) {
				this.BrowseFile(this.publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == this.sshBrowseButton) {
				this.BrowseFile(this.sshFileTextBox, "SSH Public Key Files (*)|*");
			}
			else if (this.selectPrivateKey) {
				this.BrowseFile(this.pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else {
				this.BrowseFile(this.pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		/// <summary>
		/// Every filter ends with an All Files entry. The text box changes only when the dialog
		/// returns OK, and nothing is opened until the user presses Open.
		/// </summary>
		private void BrowseFile(System.Windows.Forms.TextBox textBox, string filter)
		{
			// Setup the filter & show the dialog
			this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (this.openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				textBox.Text = this.openFileDialog.FileName;
			}
		}

		/// <summary>
		/// The key text box shows pn(), followed by a CRLF and gdS.Fi(B()) when that text is not
		/// empty.
		/// </summary>
		private void ShowPemCertificate(nPH certificate)
		{
			// Display the certificate
			this.pemFileTextBox.Text = gdS.Fi(certificate.y());
			this.pemPasswordTextBox.Text = certificate.Q();

			// Show the encoded key and any further data below it.
			string text = certificate.pn();
			this.pemKeyTextBox.Text = certificate.pn();
			string text2 = gdS.Fi(certificate.B());
			if (text2.Length > 0) {
				this.pemKeyTextBox.Text = this.pemKeyTextBox.Text + "\r\n" + text2;
			}

			this.selectedCertificate = certificate;

			// Enable Clear/OK buttons
			this.clearButton.Enabled = this.okButton.Enabled = true;
		}

		/// <summary>
		/// ModifiedChanged fires whenever the flag flips, so only a change to true, meaning a user
		/// edit, is parsed. ShowPublicKey sets the flag back to false, and the event that follows
		/// is ignored. Empty text clears the choice and disables OK and Clear.
		/// </summary>
		private void PublicKeyDataTextBox_ModifiedChanged(object sender, System.EventArgs e)
		{
			// Only parse if the code has been changed.
			if (publicKeyDataTextBox.Modified) {
				try {
					// Convert the existing text & handle the case when the user has cleared the text
					// entirely.
					string sEncoded = publicKeyDataTextBox.Text;
					if (sEncoded.Length == 0) {
						ShowPublicKey(null);
					}
					else {
						ShowPublicKey(new nPH(gdS.FR(sEncoded)));
					}
				}
				catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					// Reset after a parse error so that the next edit flips the flag and triggers
					// parsing again.
					publicKeyDataTextBox.Modified = false;
				}
			}
		}

		/// <summary>
		/// Kind 8 shows its source path in the file box and B() as data. Any other kind clears the
		/// file box and shows y() in the data box.
		/// </summary>
		private void ShowPublicKey(nPH certificate)
		{
			bool bEnable = false;

			// Display the certificate.
			if (certificate != null) {
				bEnable = true;

				if (certificate.J() == 8) {
					publicKeyFileTextBox.Text = gdS.Fi(certificate.y());
					publicKeyDataTextBox.Text = gdS.Fi(certificate.B());
				}
				else {
					publicKeyFileTextBox.Text = "";
					publicKeyDataTextBox.Text = gdS.Fi(certificate.y());
				}
			}

			// Enable Clear/OK buttons
			clearButton.Enabled = okButton.Enabled = bEnable;

			// Prevent the modified flag from activating our code & set the certificate
			// object.
			publicKeyDataTextBox.Modified = false;
			selectedCertificate = certificate;
		}

		/// <summary>
		/// Pasted text becomes a kind 10 entry, the same kind the SSH Open button builds from a
		/// file path.
		/// </summary>
		private void SshPublicKeyDataTextBox_ModifiedChanged(object sender, System.EventArgs e)
		{
			// Only parse if the code has been changed.
			if (this.sshPublicKeyDataTextBox.Modified) {
				try {
					// Convert the existing text & handle the case when the user has cleared the text
					// entirely.
					string sOpenSshKey = this.sshPublicKeyDataTextBox.Text;
					if (sOpenSshKey.Length == 0) {
						ShowSshPublicKey(null);
					}
					else {
						ShowSshPublicKey(new nPH(10, gdS.FR(sOpenSshKey), "", "*"));
					}
				}
				catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					sshPublicKeyDataTextBox.Modified = false;
				}
			}
		}

		/// <summary>
		/// A null value disables OK and Clear; either way the value becomes the current choice.
		/// </summary>
		private void ShowSshPublicKey(nPH certificate)
		{
			// Display the certificate data
			if (certificate != null) {
				this.sshPublicKeyDataTextBox.Text = gdS.Fi(certificate.B());
				this.clearButton.Enabled = this.okButton.Enabled = true;
			}
			else {
				this.clearButton.Enabled = this.okButton.Enabled = false;
			}

			// Prevent the modified flag from activating our code & set the certificate
			// object.
			this.sshPublicKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}

		/// <summary>
		/// PFX files are listed so that a row can be chosen, while PEM, public key and SSH files
		/// become the choice as soon as they open. Any exception is shown without changing the tab.
		/// </summary>
		private void OpenButton_Click(object sender, System.EventArgs e)
		{
			try {
				// Determine which open button was clicked & open the certificate
				if (sender == this.pfxOpenButton) {
					this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
					this.ListCertificates(this.pfxCertificatesListView);
				}
				else if (sender == this.pemOpenButton) {
					ShowPemCertificate(new nPH(6, this.pemFileTextBox.Text, this.pemPasswordTextBox.Text, "*"));
				}
				else if (sender == this.publicKeyOpenButton) {
					ShowPublicKey(new nPH(this.publicKeyFileTextBox.Text));
				}
				else if (sender == this.sshOpenButton) {
					ShowSshPublicKey(new nPH(10, this.sshFileTextBox.Text, "", "*"));
				}
			}
			catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		private void ChangeUserButton_Click(object sender, System.EventArgs e)
		{
			try {
				// Show the change user dialog
				nOd dlg = new nOd();
				// This branch runs only when the dialog returns OK; the two values it returns go
				// to accountManager.o before the user stores reload.
				if (!(dlg.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)) {
					accountManager.o(dlg.C(), dlg.J());
					LoadUserStore();
				}
			}
			catch (System.Exception ex) {
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// On Windows with a major version of 5 or lower only a message is shown. Otherwise a
		/// separate generator creates a certificate in the store selected on the System Store tab,
		/// and the list is then reloaded.
		/// </summary>
		private void CreateCertificateButton_Click(object sender, System.EventArgs e) {
			// Generate the certificate
			if (System.Environment.OSVersion.Version.Major <= 5) {
				System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try {
				// A separate manager receives null instead of this form, so the callbacks and
				// settings of certManager are untouched.
				nOC generator = new nOC(null, new object());
				((gdI)generator).R("UsePlatformSecurityAPI=false");
				generator.i(new nPH());
				generator.T().T("1.3.6.1.5.5.7.3.1");
				generator.K(1);
				// The new certificate goes into the store picked on the System Store tab; a null
				// selection is passed on as it is.
				generator.J(gdS.Fk((string)this.systemStoreComboBox.SelectedItem));
				generator.B(1825);
				generator.s("sha256");
				byte[] serialBytes = new byte[4];
				using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
					rng.GetBytes(serialBytes);
				}
				// The mask clears the sign bit, so the serial is never negative: bytes that read
				// as -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is 2147483643.
				generator.rc("CN=MelmeTroServer", System.BitConverter.ToInt32(serialBytes, 0) & int.MaxValue);
				((gdI)generator).R("UsePlatformSecurityAPI=true");
				// The list is reloaded and the new certificate is selected by matching its Z()
				// text against the rows.
				this.ListCertificates(this.systemCertificatesListView);
				if (this.systemCertificatesListView.Items.Count > 0) {
					this.SelectCertificate(this.systemCertificatesListView, generator.T());
				}
				}
				catch (System.Exception ex) {
					System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Used only by FormatDate for parsing. The static initializer has run before any static or
		/// instance member of the class is used.
		/// </summary>
		private static System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
	}
}
