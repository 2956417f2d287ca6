/*
 * A modal dialog for choosing a certificate or key from several sources: the system or user
 * certificate stores, a PFX file, a PEM file, a certificate or public key file or pasted data, or
 * an SSH public key. The form passes itself to a Dit as its DiK callback sink. LoadStores and
 * ListCertificates call into that Dit, which reports store names through Tg and certificates
 * through Y into two shared ArrayLists. The form then copies those lists into its combo boxes and
 * list views and empties them again. The current choice lives in selectedCertificate, which
 * enables OK and Clear, and WM and Wp read and restore it.
 */
using dzo150j;
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;

namespace dzo150j
{
	internal class DiV : Form, DiK
	{
        /// <summary>
        /// Controls are all created and wired to their handlers in InitializeComponent; the Open
        /// and Browse buttons of every tab share one Click handler each, which tells them apart by
        /// sender.
        /// </summary>
        private Button cancelButton;
        private Button okButton;
        private Button clearButton;
        private Button createCertificateButton;
        private TabControl tabControl;
        private TabPage systemStoreTab;
        private TabPage userStoreTab;
        private TabPage pfxStoreTab;
        private TabPage pemTab;
        private TabPage publicKeyTab;
        private TabPage sshPublicKeyTab;
        private GroupBox systemStoreGroup;
        private GroupBox systemCertificatesGroup;
        private ComboBox systemStoreComboBox;
        private ListView systemCertificatesListView;
        private ColumnHeader systemIssuedToColumn;
        private ColumnHeader systemIssuedByColumn;
        private ColumnHeader systemExpirationColumn;
        private GroupBox userCertificatesGroup;
        private ListView userCertificatesListView;
        private ColumnHeader userIssuedToColumn;
        private ColumnHeader userIssuedByColumn;
        private ColumnHeader userExpirationColumn;
        private GroupBox userStoreGroup;
        private ComboBox userStoreComboBox;
        private GroupBox userAccountGroup;
        private GroupBox pfxCertificatesGroup;
        private ListView pfxCertificatesListView;
        private ColumnHeader pfxIssuedToColumn;
        private ColumnHeader pfxIssuedByColumn;
        private ColumnHeader pfxExpirationColumn;
        private GroupBox pfxFileGroup;
        private Button pfxBrowseButton;
        private GroupBox pemKeyGroup;
        private TextBox pemKeyTextBox;
        private TextBox pfxFileTextBox;
        private Button pfxOpenButton;
        private GroupBox publicKeyDataGroup;
        private TextBox publicKeyDataTextBox;
        private GroupBox publicKeyGroup;
        private Button publicKeyOpenButton;
        private Button publicKeyBrowseButton;
        private TextBox publicKeyFileTextBox;
        private OpenFileDialog openFileDialog;
        private Label userAccountLabel;
        private Button changeUserButton;
        private Label pfxPasswordLabel;
        private TextBox pfxPasswordTextBox;
        private Label pfxFileLabel;
        private GroupBox pemFileGroup;
        private Label pemPasswordLabel;
        private TextBox pemPasswordTextBox;
        private Label pemFileLabel;
        private Button pemOpenButton;
        private TextBox pemFileTextBox;
        private Button pemBrowseButton;
        private GroupBox sshPublicKeyDataGroup;
        private TextBox sshPublicKeyDataTextBox;
        private GroupBox sshPublicKeyGroup;
        private Button sshPublicKeyOpenButton;
        private Button sshPublicKeyBrowseButton;
        private TextBox sshPublicKeyFileTextBox;

		/// <summary>
		/// Parses a string in the fixed "dd-MMM-yyyy HH:mm:ss" shape using the invariant culture,
		/// then formats it as a short date in the current culture; for example "05-Mar-2030
		/// 14:00:00" becomes "3/5/2030" under en-US. Any other shape throws FormatException out of
		/// ListCertificates.
		/// </summary>
		private static string FormatExpirationDate(string date)
		{
			string text = DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", DiV.dateFormatProvider).ToShortDateString();
			return text;
		}

		/// <summary>
		/// Mode 1 opens the dialog for public keys and certificates, with every tab present.
		/// </summary>
		public DiV() : this(1)
		{
		}

		/// <summary>
		/// The entry that OK would return; it is set by list clicks, SelectCertificate and the
		/// Show* methods, and cleared by Clear.
		/// </summary>
		private Dpf selectedCertificate = null;

		/// <summary>
		/// Created with this form as its callback target, so its enumerations end up in DiK.Y and
		/// DiK.Tg below.
		/// </summary>
		private Dit certificateManager = null;

		private Dim userSwitcher = null;

		/// <summary>
		/// Filled by DiK.Y during ListCertificates and emptied before and after each listing, so it
		/// only holds data for the duration of one call.
		/// </summary>
		private ArrayList certificates = new ArrayList();

		/// <summary>
		/// Filled by DiK.Tg during LoadStores and emptied at both ends of that call.
		/// </summary>
		private ArrayList storeNames = new ArrayList();

		/// <summary>
		/// True for any mode other than 1; in that case DiK.Y keeps only certificates that report a
		/// private key, and the PEM browse filter offers private key files.
		/// </summary>
		private bool privateKeyMode = false;

		public DiV(int mode)
		{
			// Mode 3 removes every tab except System Store; any other value besides 1 keeps the
			// system, user, PFX and PEM tabs.
			this.privateKeyMode = (mode != 1);
			this.InitializeComponent();
			this.certificateManager = new Dit(this, this);
			this.userSwitcher = new Dim();
			if (this.privateKeyMode)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tabControl.TabPages.Remove(this.publicKeyTab);
				this.tabControl.TabPages.Remove(this.sshPublicKeyTab);
				if (mode == 3)
				{
					this.tabControl.TabPages.Remove(this.pemTab);
					this.tabControl.TabPages.Remove(this.pfxStoreTab);
					this.tabControl.TabPages.Remove(this.userStoreTab);
				}
				this.tabControl.SelectedTab = this.systemStoreTab;
			}
			else
			{
				this.tabControl.SelectedTab = this.userStoreTab;
			}
			// Called directly because assigning SelectedTab does not raise the event when the tab
			// is already selected, for example the System Store tab at index 0 in private key
			// mode, and the first store load would otherwise be skipped.
			this.TabControl_SelectedIndexChanged(null, null);
		}

        private void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.createCertificateButton = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tabControl = new TabControl();
            this.userStoreTab = new TabPage();
            this.userAccountGroup = new System.Windows.Forms.GroupBox();
            this.userAccountLabel = new System.Windows.Forms.Label();
            this.changeUserButton = new System.Windows.Forms.Button();
            this.userCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.userCertificatesListView = new System.Windows.Forms.ListView();
            this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.userStoreGroup = new System.Windows.Forms.GroupBox();
            this.userStoreComboBox = new System.Windows.Forms.ComboBox();
            this.systemStoreTab = new TabPage();
            this.systemCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.systemCertificatesListView = new System.Windows.Forms.ListView();
            this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.systemStoreGroup = new System.Windows.Forms.GroupBox();
            this.systemStoreComboBox = new System.Windows.Forms.ComboBox();
            this.pfxStoreTab = new TabPage();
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
            this.pemTab = new TabPage();
            this.pemFileGroup = new System.Windows.Forms.GroupBox();
            this.pemPasswordLabel = new System.Windows.Forms.Label();
            this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
            this.pemFileLabel = new System.Windows.Forms.Label();
            this.pemOpenButton = new System.Windows.Forms.Button();
            this.pemFileTextBox = new System.Windows.Forms.TextBox();
            this.pemBrowseButton = new System.Windows.Forms.Button();
            this.pemKeyGroup = new System.Windows.Forms.GroupBox();
            this.pemKeyTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyTab = new TabPage();
            this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.publicKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyGroup = new System.Windows.Forms.GroupBox();
            this.publicKeyOpenButton = new System.Windows.Forms.Button();
            this.publicKeyFileTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyBrowseButton = new System.Windows.Forms.Button();
            this.sshPublicKeyTab = new TabPage();
            this.sshPublicKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.sshPublicKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.sshPublicKeyGroup = new System.Windows.Forms.GroupBox();
            this.sshPublicKeyOpenButton = new System.Windows.Forms.Button();
            this.sshPublicKeyFileTextBox = new System.Windows.Forms.TextBox();
            this.sshPublicKeyBrowseButton = new System.Windows.Forms.Button();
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
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(525, 334);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(444, 334);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            this.okButton.Enabled = false;
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.clearButton.Location = new System.Drawing.Point(12, 334);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.TabIndex = 6;
            this.clearButton.Text = "Clear";
            this.clearButton.Click += new EventHandler(this.ClearButton_Click);
            this.clearButton.Enabled = false;
            // 
            // createCertificateButton
            // 
            this.createCertificateButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.createCertificateButton.Location = new Point(93, 334);
            this.createCertificateButton.Name = "createCertificateButton";
            this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
            this.createCertificateButton.TabIndex = 6;
            this.createCertificateButton.Text = "Create New Certificate";
            this.createCertificateButton.Click += new EventHandler(this.CreateCertificateButton_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.systemStoreTab);
            this.tabControl.Controls.Add(this.userStoreTab);
            this.tabControl.Controls.Add(this.pfxStoreTab);
            this.tabControl.Controls.Add(this.pemTab);
            this.tabControl.Controls.Add(this.publicKeyTab);
            this.tabControl.Controls.Add(this.sshPublicKeyTab);
            this.tabControl.Location = new Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(588, 316);
            this.tabControl.TabIndex = 7;
            this.tabControl.SelectedIndexChanged += new EventHandler(this.TabControl_SelectedIndexChanged);
            // 
            // userStoreTab
            // 
            this.userStoreTab.Controls.Add(this.userAccountGroup);
            this.userStoreTab.Controls.Add(this.userCertificatesGroup);
            this.userStoreTab.Controls.Add(this.userStoreGroup);
            this.userStoreTab.Location = new Point(4, 22);
            this.userStoreTab.Name = "userStoreTab";
            this.userStoreTab.Size = new System.Drawing.Size(580, 290);
            this.userStoreTab.TabIndex = 1;
            this.userStoreTab.Text = "User Store";
            // 
            // userAccountGroup
            // 
            this.userAccountGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.userAccountGroup.Controls.Add(this.userAccountLabel);
            this.userAccountGroup.Controls.Add(this.changeUserButton);
            this.userAccountGroup.Location = new Point(329, 3);
            this.userAccountGroup.Name = "userAccountGroup";
            this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
            this.userAccountGroup.TabIndex = 1;
            this.userAccountGroup.TabStop = false;
            this.userAccountGroup.Text = "User Account";
            // 
            // userAccountLabel
            // 
            this.userAccountLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.userAccountLabel.Location = new Point(6, 22);
            this.userAccountLabel.Name = "userAccountLabel";
            this.userAccountLabel.Size = new System.Drawing.Size(155, 18);
            this.userAccountLabel.TabIndex = 0;
            this.userAccountLabel.Text = "Current User";
            // 
            // changeUserButton
            // 
            this.changeUserButton.Location = new Point(167, 17);
            this.changeUserButton.Name = "changeUserButton";
            this.changeUserButton.Size = new System.Drawing.Size(75, 23);
            this.changeUserButton.TabIndex = 1;
            this.changeUserButton.Text = "Change...";
            this.changeUserButton.Click += new EventHandler(this.ChangeUserButton_Click);
            // 
            // userCertificatesGroup
            // 
            this.userCertificatesGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.userCertificatesGroup.Controls.Add(this.userCertificatesListView);
            this.userCertificatesGroup.Location = new Point(3, 55);
            this.userCertificatesGroup.Name = "userCertificatesGroup";
            this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.userCertificatesGroup.TabIndex = 2;
            this.userCertificatesGroup.TabStop = false;
            this.userCertificatesGroup.Text = "Certificates";
            // 
            // userCertificatesListView
            // 
            this.userCertificatesListView.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.userCertificatesListView.Columns.AddRange(new ColumnHeader[] {
						this.userIssuedToColumn,
						this.userIssuedByColumn,
						this.userExpirationColumn});
            this.userCertificatesListView.Location = new Point(6, 19);
            this.userCertificatesListView.Name = "userCertificatesListView";
            this.userCertificatesListView.MultiSelect = false;
            this.userCertificatesListView.HideSelection = false;
            this.userCertificatesListView.FullRowSelect = true;
            this.userCertificatesListView.Size = new System.Drawing.Size(562, 207);
            this.userCertificatesListView.TabIndex = 0;
            this.userCertificatesListView.View = View.Details;
            this.userCertificatesListView.Click += new EventHandler(this.CertificatesListView_Click);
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
            this.userStoreGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.userStoreGroup.Controls.Add(this.userStoreComboBox);
            this.userStoreGroup.Location = new Point(3, 3);
            this.userStoreGroup.Name = "userStoreGroup";
            this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
            this.userStoreGroup.TabIndex = 0;
            this.userStoreGroup.TabStop = false;
            this.userStoreGroup.Text = "Store";
            // 
            // userStoreComboBox
            // 
            this.userStoreComboBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.userStoreComboBox.Location = new Point(6, 19);
            this.userStoreComboBox.Name = "userStoreComboBox";
            this.userStoreComboBox.Size = new System.Drawing.Size(308, 21);
            this.userStoreComboBox.TabIndex = 0;
            this.userStoreComboBox.SelectedIndexChanged += new EventHandler(this.UserStoreComboBox_SelectedIndexChanged);
            // 
            // systemStoreTab
            // 
            this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
            this.systemStoreTab.Controls.Add(this.systemStoreGroup);
            this.systemStoreTab.Location = new Point(4, 22);
            this.systemStoreTab.Name = "systemStoreTab";
            this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
            this.systemStoreTab.TabIndex = 0;
            this.systemStoreTab.Text = "System Store";
            // 
            // systemCertificatesGroup
            // 
            this.systemCertificatesGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.systemCertificatesGroup.Controls.Add(this.systemCertificatesListView);
            this.systemCertificatesGroup.Location = new Point(3, 55);
            this.systemCertificatesGroup.Name = "systemCertificatesGroup";
            this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.systemCertificatesGroup.TabIndex = 1;
            this.systemCertificatesGroup.TabStop = false;
            this.systemCertificatesGroup.Text = "Certificates";
            // 
            // systemCertificatesListView
            // 
            this.systemCertificatesListView.AllowColumnReorder = true;
            this.systemCertificatesListView.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.systemCertificatesListView.Columns.AddRange(new ColumnHeader[] {
						this.systemIssuedToColumn,
						this.systemIssuedByColumn,
						this.systemExpirationColumn});
            this.systemCertificatesListView.Location = new Point(6, 19);
            this.systemCertificatesListView.Name = "systemCertificatesListView";
            this.systemCertificatesListView.MultiSelect = false;
            this.systemCertificatesListView.HideSelection = false;
            this.systemCertificatesListView.FullRowSelect = true;
            this.systemCertificatesListView.Size = new System.Drawing.Size(562, 207);
            this.systemCertificatesListView.TabIndex = 0;
            this.systemCertificatesListView.View = View.Details;
            this.systemCertificatesListView.Click += new EventHandler(this.CertificatesListView_Click);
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
            this.systemStoreGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.systemStoreGroup.Controls.Add(this.systemStoreComboBox);
            this.systemStoreGroup.Location = new Point(3, 3);
            this.systemStoreGroup.Name = "systemStoreGroup";
            this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
            this.systemStoreGroup.TabIndex = 0;
            this.systemStoreGroup.TabStop = false;
            this.systemStoreGroup.Text = "Store";
            // 
            // systemStoreComboBox
            // 
            this.systemStoreComboBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.systemStoreComboBox.Location = new Point(6, 19);
            this.systemStoreComboBox.Name = "systemStoreComboBox";
            this.systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
            this.systemStoreComboBox.TabIndex = 0;
            this.systemStoreComboBox.SelectedIndexChanged += new EventHandler(this.SystemStoreComboBox_SelectedIndexChanged);
			this.systemStoreComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // pfxStoreTab
            // 
            this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
            this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
            this.pfxStoreTab.Location = new Point(4, 22);
            this.pfxStoreTab.Name = "pfxStoreTab";
            this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
            this.pfxStoreTab.TabIndex = 2;
            this.pfxStoreTab.Text = "PFX Store";
            // 
            // pfxCertificatesGroup
            // 
            this.pfxCertificatesGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesListView);
            this.pfxCertificatesGroup.Location = new Point(3, 83);
            this.pfxCertificatesGroup.Name = "pfxCertificatesGroup";
            this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
            this.pfxCertificatesGroup.TabIndex = 1;
            this.pfxCertificatesGroup.TabStop = false;
            this.pfxCertificatesGroup.Text = "Certificates";
            // 
            // pfxCertificatesListView
            // 
            this.pfxCertificatesListView.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.pfxCertificatesListView.Columns.AddRange(new ColumnHeader[] {
						this.pfxIssuedToColumn,
						this.pfxIssuedByColumn,
						this.pfxExpirationColumn});
            this.pfxCertificatesListView.Location = new Point(6, 19);
            this.pfxCertificatesListView.Name = "pfxCertificatesListView";
            this.pfxCertificatesListView.MultiSelect = false;
            this.pfxCertificatesListView.HideSelection = false;
            this.pfxCertificatesListView.FullRowSelect = true;
            this.pfxCertificatesListView.Size = new System.Drawing.Size(562, 179);
            this.pfxCertificatesListView.TabIndex = 0;
            this.pfxCertificatesListView.View = View.Details;
            this.pfxCertificatesListView.Click += new EventHandler(this.CertificatesListView_Click);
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
            this.pfxFileGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
            this.pfxFileGroup.Controls.Add(this.pfxFileTextBox);
            this.pfxFileGroup.Controls.Add(this.pfxPasswordTextBox);
            this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
            this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
            this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
            this.pfxFileGroup.Location = new Point(3, 3);
            this.pfxFileGroup.Name = "pfxFileGroup";
            this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
            this.pfxFileGroup.TabIndex = 0;
            this.pfxFileGroup.TabStop = false;
            this.pfxFileGroup.Text = "PFX File";
            // 
            // pfxPasswordLabel
            // 
            this.pfxPasswordLabel.Location = new Point(6, 50);
            this.pfxPasswordLabel.Name = "pfxPasswordLabel";
            this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.pfxPasswordLabel.TabIndex = 3;
            this.pfxPasswordLabel.Text = "Password (Optional):";
            // 
            // pfxFileTextBox
            // 
            this.pfxFileTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.pfxFileTextBox.Location = new Point(132, 18);
            this.pfxFileTextBox.Name = "pfxFileTextBox";
            this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
            this.pfxFileTextBox.TabIndex = 1;
            // 
            // pfxPasswordTextBox
            // 
            this.pfxPasswordTextBox.Location = new Point(132, 47);
            this.pfxPasswordTextBox.Name = "pfxPasswordTextBox";
            this.pfxPasswordTextBox.PasswordChar = '*';
            this.pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.pfxPasswordTextBox.TabIndex = 4;
            // 
            // pfxBrowseButton
            // 
            this.pfxBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.pfxBrowseButton.Location = new Point(493, 16);
            this.pfxBrowseButton.Name = "pfxBrowseButton";
            this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.pfxBrowseButton.TabIndex = 2;
            this.pfxBrowseButton.Text = "Browse...";
            this.pfxBrowseButton.Click += new EventHandler(this.BrowseButton_Click);
            // 
            // pfxFileLabel
            // 
            this.pfxFileLabel.Location = new Point(6, 21);
            this.pfxFileLabel.Name = "pfxFileLabel";
            this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
            this.pfxFileLabel.TabIndex = 0;
            this.pfxFileLabel.Text = "PFX File Location:";
            // 
            // pfxOpenButton
            // 
            this.pfxOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.pfxOpenButton.Location = new Point(493, 45);
            this.pfxOpenButton.Name = "pfxOpenButton";
            this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
            this.pfxOpenButton.TabIndex = 5;
            this.pfxOpenButton.Text = "Open";
            this.pfxOpenButton.Click += new EventHandler(this.OpenButton_Click);
            // 
            // pemTab
            // 
            this.pemTab.Controls.Add(this.pemFileGroup);
            this.pemTab.Controls.Add(this.pemKeyGroup);
            this.pemTab.Location = new Point(4, 22);
            this.pemTab.Name = "pemTab";
            this.pemTab.Size = new System.Drawing.Size(580, 290);
            this.pemTab.TabIndex = 3;
            this.pemTab.Text = "PEM";
            // 
            // pemFileGroup
            // 
            this.pemFileGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
            this.pemFileGroup.Controls.Add(this.pemPasswordTextBox);
            this.pemFileGroup.Controls.Add(this.pemFileLabel);
            this.pemFileGroup.Controls.Add(this.pemOpenButton);
            this.pemFileGroup.Controls.Add(this.pemFileTextBox);
            this.pemFileGroup.Controls.Add(this.pemBrowseButton);
            this.pemFileGroup.Location = new Point(3, 3);
            this.pemFileGroup.Name = "pemFileGroup";
            this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
            this.pemFileGroup.TabIndex = 0;
            this.pemFileGroup.TabStop = false;
            this.pemFileGroup.Text = "PEM File";
            // 
            // pemPasswordLabel
            // 
            this.pemPasswordLabel.Location = new Point(6, 50);
            this.pemPasswordLabel.Name = "pemPasswordLabel";
            this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.pemPasswordLabel.TabIndex = 3;
            this.pemPasswordLabel.Text = "Password (Optional):";
            // 
            // pemPasswordTextBox
            // 
            this.pemPasswordTextBox.Location = new Point(132, 47);
            this.pemPasswordTextBox.Name = "pemPasswordTextBox";
            this.pemPasswordTextBox.PasswordChar = '*';
            this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.pemPasswordTextBox.TabIndex = 4;
            // 
            // pemFileLabel
            // 
            this.pemFileLabel.Location = new Point(6, 21);
            this.pemFileLabel.Name = "pemFileLabel";
            this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
            this.pemFileLabel.TabIndex = 0;
            this.pemFileLabel.Text = "PEM File Location:";
            // 
            // pemOpenButton
            // 
            this.pemOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.pemOpenButton.Location = new Point(493, 45);
            this.pemOpenButton.Name = "bPEMOpen";
            this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
            this.pemOpenButton.TabIndex = 5;
            this.pemOpenButton.Text = "Open";
            this.pemOpenButton.Click += new EventHandler(this.OpenButton_Click);
            // 
            // pemFileTextBox
            // 
            this.pemFileTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.pemFileTextBox.Location = new Point(132, 18);
            this.pemFileTextBox.Name = "pemFileTextBox";
            this.pemFileTextBox.Size = new System.Drawing.Size(355, 20);
            this.pemFileTextBox.TabIndex = 1;
            // 
            // pemBrowseButton
            // 
            this.pemBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.pemBrowseButton.Location = new Point(493, 16);
            this.pemBrowseButton.Name = "bPEMBrowse";
            this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.pemBrowseButton.TabIndex = 2;
            this.pemBrowseButton.Text = "Browse...";
            this.pemBrowseButton.Click += new EventHandler(this.BrowseButton_Click);
            // 
            // pemKeyGroup
            // 
            this.pemKeyGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.pemKeyGroup.Controls.Add(this.pemKeyTextBox);
            this.pemKeyGroup.Location = new Point(3, 83);
            this.pemKeyGroup.Name = "pemKeyGroup";
            this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.pemKeyGroup.TabIndex = 1;
            this.pemKeyGroup.TabStop = false;
            this.pemKeyGroup.Text = "PEM-Encoded Key";
            // 
            // pemKeyTextBox
            // 
            this.pemKeyTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.pemKeyTextBox.Location = new Point(6, 19);
            this.pemKeyTextBox.Multiline = true;
            this.pemKeyTextBox.Name = "pemKeyTextBox";
            this.pemKeyTextBox.ScrollBars = ScrollBars.Both;
            this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
            this.pemKeyTextBox.TabIndex = 0;
            // 
            // publicKeyTab
            // 
            this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
            this.publicKeyTab.Controls.Add(this.publicKeyGroup);
            this.publicKeyTab.Location = new Point(4, 22);
            this.publicKeyTab.Name = "publicKeyTab";
            this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.publicKeyTab.TabIndex = 4;
            this.publicKeyTab.Text = "Public Key / Certificate";
            // 
            // publicKeyDataGroup
            // 
            this.publicKeyDataGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.publicKeyDataGroup.Controls.Add(this.publicKeyDataTextBox);
            this.publicKeyDataGroup.Location = new Point(3, 55);
            this.publicKeyDataGroup.Name = "publicKeyDataGroup";
            this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.publicKeyDataGroup.TabIndex = 1;
            this.publicKeyDataGroup.TabStop = false;
            this.publicKeyDataGroup.Text = "Public Key Data";
            // 
            // publicKeyDataTextBox
            // 
            this.publicKeyDataTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.publicKeyDataTextBox.Location = new Point(6, 19);
            this.publicKeyDataTextBox.Multiline = true;
            this.publicKeyDataTextBox.Name = "publicKeyDataTextBox";
            this.publicKeyDataTextBox.ScrollBars = ScrollBars.Both;
            this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
            this.publicKeyDataTextBox.TabIndex = 0;
            this.publicKeyDataTextBox.ModifiedChanged += new EventHandler(this.PublicKeyDataTextBox_ModifiedChanged);
            // 
			// publicKeyGroup
            // 
            this.publicKeyGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
            this.publicKeyGroup.Controls.Add(this.publicKeyFileTextBox);
            this.publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
            this.publicKeyGroup.Location = new Point(3, 3);
            this.publicKeyGroup.Name = "publicKeyGroup";
            this.publicKeyGroup.Size = new System.Drawing.Size(574, 46);
            this.publicKeyGroup.TabIndex = 0;
            this.publicKeyGroup.TabStop = false;
            this.publicKeyGroup.Text = "Public Key";
            // 
            // publicKeyOpenButton
            // 
            this.publicKeyOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.publicKeyOpenButton.Location = new Point(493, 17);
            this.publicKeyOpenButton.Name = "publicKeyOpenButton";
            this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.publicKeyOpenButton.TabIndex = 2;
            this.publicKeyOpenButton.Text = "Open";
            this.publicKeyOpenButton.Click += new EventHandler(this.OpenButton_Click);
            // 
            // publicKeyFileTextBox
            // 
            this.publicKeyFileTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.publicKeyFileTextBox.Location = new Point(6, 19);
            this.publicKeyFileTextBox.Name = "publicKeyFileTextBox";
            this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
            this.publicKeyFileTextBox.TabIndex = 0;
            // 
            // publicKeyBrowseButton
            // 
            this.publicKeyBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.publicKeyBrowseButton.Location = new Point(412, 17);
            this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
            this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.publicKeyBrowseButton.TabIndex = 1;
            this.publicKeyBrowseButton.Text = "Browse...";
            this.publicKeyBrowseButton.Click += new EventHandler(this.BrowseButton_Click);
            // 
            // sshPublicKeyTab
            // 
            this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyGroup);
            this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyDataGroup);
            this.sshPublicKeyTab.Location = new Point(4, 22);
            this.sshPublicKeyTab.Name = "sshPublicKeyTab";
            this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.sshPublicKeyTab.TabIndex = 5;
            this.sshPublicKeyTab.Text = "SSH Public Key";
            // 
            // sshPublicKeyDataGroup
            // 
            this.sshPublicKeyDataGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.sshPublicKeyDataGroup.Controls.Add(this.sshPublicKeyDataTextBox);
            this.sshPublicKeyDataGroup.Location = new Point(3, 55);
            this.sshPublicKeyDataGroup.Name = "sshPublicKeyDataGroup";
            this.sshPublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.sshPublicKeyDataGroup.TabIndex = 1;
            this.sshPublicKeyDataGroup.TabStop = false;
            this.sshPublicKeyDataGroup.Text = "SSH Public Key Data";
            // 
            // sshPublicKeyDataTextBox
            // 
            this.sshPublicKeyDataTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.sshPublicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.sshPublicKeyDataTextBox.Location = new Point(6, 19);
            this.sshPublicKeyDataTextBox.Multiline = true;
            this.sshPublicKeyDataTextBox.Name = "sshPublicKeyDataTextBox";
            this.sshPublicKeyDataTextBox.ScrollBars = ScrollBars.Both;
            this.sshPublicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
            this.sshPublicKeyDataTextBox.TabIndex = 0;
            this.sshPublicKeyDataTextBox.ModifiedChanged += new EventHandler(this.SshPublicKeyDataTextBox_ModifiedChanged);
            // 
            // sshPublicKeyGroup
            // 
            this.sshPublicKeyGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.sshPublicKeyGroup.Controls.Add(this.sshPublicKeyOpenButton);
            this.sshPublicKeyGroup.Controls.Add(this.sshPublicKeyFileTextBox);
            this.sshPublicKeyGroup.Controls.Add(this.sshPublicKeyBrowseButton);
            this.sshPublicKeyGroup.Location = new Point(3, 3);
            this.sshPublicKeyGroup.Name = "sshPublicKeyGroup";
            this.sshPublicKeyGroup.Size = new System.Drawing.Size(574, 46);
            this.sshPublicKeyGroup.TabIndex = 0;
            this.sshPublicKeyGroup.TabStop = false;
            this.sshPublicKeyGroup.Text = "SSH Public Key";
            // 
            // sshPublicKeyOpenButton
            // 
            this.sshPublicKeyOpenButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.sshPublicKeyOpenButton.Location = new Point(493, 17);
            this.sshPublicKeyOpenButton.Name = "sshPublicKeyOpenButton";
            this.sshPublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.sshPublicKeyOpenButton.TabIndex = 2;
            this.sshPublicKeyOpenButton.Text = "Open";
            this.sshPublicKeyOpenButton.Click += new EventHandler(this.OpenButton_Click);
            // 
            // sshPublicKeyFileTextBox
            // 
            this.sshPublicKeyFileTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.sshPublicKeyFileTextBox.Location = new Point(6, 19);
            this.sshPublicKeyFileTextBox.Name = "sshPublicKeyFileTextBox";
            this.sshPublicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
            this.sshPublicKeyFileTextBox.TabIndex = 0;
            // 
            // sshPublicKeyBrowseButton
            // 
            this.sshPublicKeyBrowseButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.sshPublicKeyBrowseButton.Location = new Point(412, 17);
            this.sshPublicKeyBrowseButton.Name = "sshPublicKeyBrowseButton";
            this.sshPublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.sshPublicKeyBrowseButton.TabIndex = 1;
            this.sshPublicKeyBrowseButton.Text = "Browse...";
            this.sshPublicKeyBrowseButton.Click += new EventHandler(this.BrowseButton_Click);
            // 
            // DiV
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.createCertificateButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
			this.StartPosition = FormStartPosition.CenterScreen;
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
		/// Deselects rows in all three lists and forgets the choice; the OK button's state is left
		/// as it was.
		/// </summary>
		private void ClearButton_Click(object sender, EventArgs e)
		{
			this.systemCertificatesListView.SelectedItems.Clear();
			this.userCertificatesListView.SelectedItems.Clear();
			this.pfxCertificatesListView.SelectedItems.Clear();
			this.selectedCertificate = null;
			this.clearButton.Enabled = false;
		}

		/// <summary>
		/// Every tab switch disables OK. Showing a store tab reloads its stores, which reselects
		/// the first certificate and so re-enables OK. The create button is visible only on the
		/// System Store tab, because it writes to the store chosen there.
		/// </summary>
		private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.okButton.Enabled = false;
			this.createCertificateButton.Visible = false;
			if (this.tabControl.SelectedTab == this.systemStoreTab)
			{
				this.createCertificateButton.Visible = true;
				this.LoadStores(1, this.systemStoreComboBox);
			}
			else
			{
				if (this.tabControl.SelectedTab == this.userStoreTab)
				{
					this.LoadUserStores();
				}
			}
		}

		/// <summary>
		/// This callback is ignored by the form.
		/// </summary>
		void DiK.M(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo)
		{
		}

		/// <summary>
		/// Builds each listed entry from the manager's current t(), c() and Q() values plus the
		/// reported subject. In private key mode, certificates without a private key are dropped
		/// here and never reach the list.
		/// </summary>
		void DiK.Y(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey)
		{
			if (!this.privateKeyMode || hasPrivateKey)
			{
				this.certificates.Add(new Dpf(this.certificateManager.t(), this.certificateManager.c(), this.certificateManager.Q(), certSubject));
			}
		}

		/// <summary>
		/// Ignored by the form, as is the log callback below.
		/// </summary>
		void DiK.x(string keyContainer, int keyType, string algorithm, int keyLength)
		{
		}

		void DiK.ii(int logLevel, string message)
		{
		}

		/// <summary>
		/// Collects one store name per call while AA or AN runs inside LoadStores.
		/// </summary>
		void DiK.Tg(string storeName)
		{
			this.storeNames.Add(storeName);
		}

		/// <summary>
		/// Returns the current choice, or null after Clear or when nothing was picked.
		/// </summary>
		[SpecialName]
		protected Dpf WM()
		{
			Dpf certificate = this.selectedCertificate;
			return certificate;
		}

		/// <summary>
		/// Restores an earlier choice: the first switch on E() picks the tab and the tab handler
		/// loads its stores, then the second switch fills that tab's inputs and reselects the
		/// entry. A null argument just shows the System Store tab. Errors are reported in a message
		/// box and not rethrown.
		/// </summary>
		[SpecialName]
		protected void Wp(Dpf certificate)
		{
			try
			{
				if (certificate != null)
				{
					switch (certificate.E())
					{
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
					}
				}
				else
				{
					this.tabControl.SelectedTab = this.systemStoreTab;
				}
				this.TabControl_SelectedIndexChanged(null, null);
				if (certificate != null)
				{
					switch (certificate.E())
					{
					case 0:
						// Assigning the combo item raises SelectedIndexChanged, which reopens that
						// store and lists it before the match is searched.
						this.userStoreComboBox.SelectedItem = Gui.KF(certificate.t());
						this.SelectCertificate(this.userCertificatesListView, certificate);
						break;
					case 1:
						this.systemStoreComboBox.SelectedItem = Gui.KF(certificate.t());
						this.SelectCertificate(this.systemCertificatesListView, certificate);
						break;
					case 2:
						this.pfxFileTextBox.Text = Gui.KF(certificate.t());
						this.pfxPasswordTextBox.Text = certificate.y();
						// A PFX file has no store list, so it is reopened with the saved path and
						// password and listed explicitly.
						this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
						this.ListCertificates(this.pfxCertificatesListView);
						this.SelectCertificate(this.pfxCertificatesListView, certificate);
						break;
					case 6:
						this.ShowPemCertificate(certificate);
						break;
					case 8:
					case 9:
					{
						this.ShowPublicKey(certificate);
						break;
					}
					case 10:
						this.ShowSshPublicKey(certificate);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void LoadUserStores()
		{
			string userDomainName = Environment.UserDomainName;
			string userName = Environment.UserName;
			if (userDomainName.Length > 0)
			{
				this.userAccountLabel.Text = userDomainName + "\\" + userName;
			}
			else
			{
				this.userAccountLabel.Text = userName;
			}
			this.LoadStores(0, this.userStoreComboBox);
		}

		/// <summary>
		/// The store type (0 user, 1 system) is set on the manager before the enumeration call,
		/// whose Tg callbacks fill storeNames. Clearing the combo leaves no selection, so setting
		/// index 0 raises SelectedIndexChanged and lists the first store's certificates. If no
		/// names come back, the list view is left as it was.
		/// </summary>
		private void LoadStores(int storeType, ComboBox comboBox)
		{
			this.storeNames.Clear();
			comboBox.Items.Clear();
			this.certificateManager.I(storeType);
			switch (storeType)
			{
			case 0:
				this.certificateManager.AA();
				break;
			case 1:
				this.certificateManager.AN();
				break;
			}
			foreach (string text in this.storeNames)
			{
				comboBox.Items.Add(text);
			}
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}
			this.storeNames.Clear();
		}

		/// <summary>
		/// Type and password are handed to the manager before the store name, which is passed
		/// through Gui.Ks.
		/// </summary>
		private void OpenStore(int storeType, string storeName, string password)
		{
			this.certificateManager.I(storeType);
			this.certificateManager.Q(password);
			this.certificateManager.r(Gui.Ks(storeName));
		}

		private void UserStoreComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
			this.ListCertificates(this.userCertificatesListView);
		}

		private void SystemStoreComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
			this.ListCertificates(this.systemCertificatesListView);
		}

		/// <summary>
		/// At() triggers the Y callbacks that fill certificates; each entry is shown as PP(), Pq()
		/// and a formatted Z(), with the Dpf kept in Tag for later selection. The first row is then
		/// selected automatically, so a non-empty store always leaves OK enabled.
		/// </summary>
		private void ListCertificates(ListView listView)
		{
			listView.Items.Clear();
			listView.Focus();
			this.certificates.Clear();
			this.certificateManager.At();
			
			foreach (Dpf certificate in this.certificates)
			{
				ListViewItem listViewItem = new ListViewItem();
				listViewItem.Text = certificate.PP();
				listViewItem.SubItems.Add(certificate.Pq());
				listViewItem.SubItems.Add(DiV.FormatExpirationDate(certificate.Z()));
				listViewItem.Tag = certificate;
				listView.Items.Add(listViewItem);
			}
			
			this.certificates.Clear();
			if (listView.Items.Count > 0)
			{
				ListViewItem child = listView.Items[0];
				this.SelectCertificate(listView, (Dpf)child.Tag);
			}
		}

		/// <summary>
		/// Unlike SelectCertificate, a click also passes the chosen entry to the manager through
		/// c().
		/// </summary>
		private void CertificatesListView_Click(object sender, EventArgs e)
		{
			ListView listView = sender as ListView;
			if (listView != null && listView.SelectedItems.Count > 0)
			{
				this.selectedCertificate = (Dpf)listView.SelectedItems[0].Tag;
				this.certificateManager.c(this.selectedCertificate);
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
		}

		/// <summary>
		/// Matches rows against the target by comparing PP() values through Gui.NS. The loop does
		/// not stop at the first hit, so when several rows match, the last one becomes
		/// selectedCertificate. With no match, the selection stays as it was.
		/// </summary>
		private void SelectCertificate(ListView listView, Dpf certificate)
		{
			listView.SelectedItems.Clear();
			listView.Focus();
			foreach (object obj in listView.Items)
			{
				ListViewItem listViewItem = (ListViewItem)obj;
				Dpf dpf = (Dpf)listViewItem.Tag;
				if (Gui.NS(certificate.PP(), dpf.PP()))
				{
					listViewItem.Selected = true;
					listViewItem.Focused = true;
					this.selectedCertificate = dpf;
					this.clearButton.Enabled = (this.okButton.Enabled = true);
				}
			}
		}

		private void BrowseButton_Click(object sender, EventArgs e)
		{
			if (sender == this.pfxBrowseButton)
			{
				this.BrowseForFile(this.pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else
			{
				if (sender == this.publicKeyBrowseButton)
				{
					this.BrowseForFile(this.publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
				}
				else
				{
					if (sender == this.sshPublicKeyBrowseButton)
					{
						this.BrowseForFile(this.sshPublicKeyFileTextBox, "SSH Public Key Files (*)|*");
					}
					else
					{
						// Any other sender can only be the PEM Browse button, the one button left
						// without a branch.
						if (this.privateKeyMode)
						{
							this.BrowseForFile(this.pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
						}
						else
						{
							this.BrowseForFile(this.pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
						}
					}
				}
			}
		}

		private void BrowseForFile(TextBox textBox, string filter)
		{
			// An "All Files" choice is always appended; if the dialog is cancelled, the text box
			// keeps its old value.
			this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = this.openFileDialog.FileName;
			}
		}

		private void ShowPemCertificate(Dpf certificate)
		{
			this.pemFileTextBox.Text = Gui.KF(certificate.t());
			this.pemPasswordTextBox.Text = certificate.y();
			string text = certificate.PX();
			this.pemKeyTextBox.Text = certificate.PX();
			string text2 = Gui.KF(certificate.h());
			// The h() value is appended below PX() after a CRLF only when it is non-empty.
			if (text2.Length > 0)
			{
				TextBox pc = this.pemKeyTextBox;
				pc.Text = pc.Text + "\r\n" + text2;
			}
			this.selectedCertificate = certificate;
			this.clearButton.Enabled = (this.okButton.Enabled = true);
		}

		private void PublicKeyDataTextBox_ModifiedChanged(object sender, EventArgs e)
		{
			// Only user edits matter here: the ShowPublicKey call below resets Modified to false,
			// which raises this event again but falls through, so the handler does not loop.
			if (this.publicKeyDataTextBox.Modified)
			{
				try
				{
					string text = this.publicKeyDataTextBox.Text;
					if (text.Length == 0)
					{
						this.ShowPublicKey(null);
					}
					else
					{
						this.ShowPublicKey(new Dpf(Gui.Ks(text)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Resetting Modified lets the next edit raise the event again, so the user can
					// correct the text and retry.
					this.publicKeyDataTextBox.Modified = false;
				}
			}
		}

		private void ShowPublicKey(Dpf certificate)
		{
			if (certificate != null)
			{
				// Kind 8 shows the file path plus the h() data; any other kind has no file, so the
				// path is blanked and t() is shown as the data.
				if (certificate.E() == 8)
				{
					this.publicKeyFileTextBox.Text = Gui.KF(certificate.t());
					this.publicKeyDataTextBox.Text = Gui.KF(certificate.h());
				}
				else
				{
					this.publicKeyFileTextBox.Text = "";
					this.publicKeyDataTextBox.Text = Gui.KF(certificate.t());
				}
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
			else
			{
				// A null entry clears the choice and disables OK and Clear together.
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.publicKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}

		private void SshPublicKeyDataTextBox_ModifiedChanged(object sender, EventArgs e)
		{
			if (this.sshPublicKeyDataTextBox.Modified)
			{
				try
				{
					string text = this.sshPublicKeyDataTextBox.Text;
					if (text.Length == 0)
					{
						this.ShowSshPublicKey(null);
					}
					else
					{
						// Pasted text becomes a kind-10 entry with an empty password, matching
						// what the Open button builds from a file path.
						this.ShowSshPublicKey(new Dpf(10, Gui.Ks(text), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this.sshPublicKeyDataTextBox.Modified = false;
				}
			}
		}

		private void ShowSshPublicKey(Dpf certificate)
		{
			if (certificate != null)
			{
				// The data box is rewritten from the parsed entry, so the display reflects what
				// was actually read.
				this.sshPublicKeyDataTextBox.Text = Gui.KF(certificate.h());
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
			else
			{
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.sshPublicKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}

		private void OpenButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Each branch builds an entry from its tab's inputs; any failure while reading the
				// file is shown as "Error Opening File" and leaves the previous choice in place.
				if (sender == this.pfxOpenButton)
				{
					this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
					this.ListCertificates(this.pfxCertificatesListView);
				}
				else
				{
					if (sender == this.pemOpenButton)
					{
						this.ShowPemCertificate(new Dpf(6, this.pemFileTextBox.Text, this.pemPasswordTextBox.Text, "*"));
					}
					else
					{
						if (sender == this.publicKeyOpenButton)
						{
							this.ShowPublicKey(new Dpf(this.publicKeyFileTextBox.Text));
						}
						else
						{
							if (sender == this.sshPublicKeyOpenButton)
							{
								this.ShowSshPublicKey(new Dpf(10, this.sshPublicKeyFileTextBox.Text, "", "*"));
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

		private void ChangeUserButton_Click(object sender, EventArgs e)
		{
			try
			{
				DiO diO = new DiO();
				if (diO.ShowDialog(this) == DialogResult.OK)
				{
					// The account from the dialog is passed to userSwitcher, and the user stores
					// are reloaded so the label and list show that account's stores.
					this.userSwitcher.B(diO.t(), diO.X());
					this.LoadUserStores();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void CreateCertificateButton_Click(object sender, EventArgs e)
		{
			// Any OS major version of 5 or lower only gets a message naming the tool and the EKU
			// OID to use instead.
			if (Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
                // A separate Dit with no callback form, so building the certificate leaves
                // certificateManager's state and the form's lists untouched; the platform setting
                // is switched off around the creation and back on afterwards.
                Dit fFInterop = new Dit(null, new object());
                ((Gfm)fFInterop).A("UsePlatformSecurityAPI=false");
                fFInterop.c(new Dpf());
                fFInterop.N().o("1.3.6.1.5.5.7.3.1");
                // Store type 1 is the same type the System Store tab uses, so the new certificate
                // lands in a store that tab lists.
                fFInterop.I(1);
				// The certificate goes into the store selected in the system combo. The result is
				// null if that combo has no selection.
				fFInterop.r(Gui.Kh((string)this.systemStoreComboBox.SelectedItem));
                fFInterop.G(1825);
                fFInterop.N("sha256");
				// Random.Next with int.MaxValue returns a value from 0 to 2147483646 inclusive.
				fFInterop.F("CN=MelmeTroServer", new Random().Next(2147483647));
                ((Gfm)fFInterop).A("UsePlatformSecurityAPI=true");
				// The system list is reloaded, and the new entry from N() is reselected by
				// matching PP() in SelectCertificate.
				this.ListCertificates(this.systemCertificatesListView);
				if (this.systemCertificatesListView.Items.Count > 0)
				{
					this.SelectCertificate(this.systemCertificatesListView, fFInterop.N());
				}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// The invariant culture lets FormatExpirationDate parse English month abbreviations
		/// whatever the user's locale.
		/// </summary>
		private static IFormatProvider dateFormatProvider = CultureInfo.InvariantCulture;
	}
}
