/*
 * Lets the user pick a certificate or key from the system or user certificate stores, a PFX file,
 * a PEM file, a public key file or pasted data, or an SSH public key. The form is its own
 * ICertificateSink. It calls its CertificateProvider and then reads back what the vJ and n
 * callbacks pushed into two shared ArrayLists. It copies those into a combo box or list view and
 * empties the lists again. The current choice lives in selectedCertificate, which also drives the
 * OK and Clear buttons. The constructor mode decides which tabs stay and whether only entries with
 * a private key are listed.
 */
namespace YouTubeAnalytics {
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    internal class CertificateSelectorForm : Form, ICertificateSink {
        /// <summary>
        /// Store type codes are passed to the provider's A and compared with CertificateEntry.B()
        /// to pick a tab. The codes 8 and 9 both lead to the public key tab.
        /// </summary>
        private const int StoreTypeUser = 0;
        private const int StoreTypeSystem = 1;
        private const int StoreTypePfx = 2;
        private const int StoreTypePem = 6;
        private const int StoreTypePublicKeyFile = 8;
        private const int StoreTypePublicKeyBlob = 9;
        private const int StoreTypeSshPublicKey = 10;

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
        private ComboBox systemStoreCombo;
        private ListView systemCertificatesList;
        private ColumnHeader systemIssuedToColumn;
        private ColumnHeader systemIssuedByColumn;
        private ColumnHeader systemExpirationColumn;
        private GroupBox userCertificatesGroup;
        private ListView userCertificatesList;
        private ColumnHeader userIssuedToColumn;
        private ColumnHeader userIssuedByColumn;
        private ColumnHeader userExpirationColumn;
        private GroupBox userStoreGroup;
        private ComboBox userStoreCombo;
        private GroupBox userAccountGroup;
        private GroupBox pfxCertificatesGroup;
        private ListView pfxCertificatesList;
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
        private GroupBox sshKeyDataGroup;
        private TextBox sshKeyDataTextBox;
        private GroupBox sshKeyGroup;
        private Button sshOpenButton;
        private Button sshBrowseButton;
        private TextBox sshFileTextBox;

        /// <summary>
        /// Parses with the invariant culture, so the month abbreviation in, say, "05-Mar-2030
        /// 14:00:00" is read the same under any UI culture. It then prints the short date in the
        /// current culture, for example "3/5/2030" under en-US. Input that does not match the
        /// pattern throws FormatException out of ListCertificates.
        /// </summary>
        private static string FormatExpirationDate(string value) {
            string date = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", InvariantFormat).ToShortDateString();
            return date;
        }

        /// <summary>
        /// The default mode 1 is the public key mode: all tabs stay and every reported certificate
        /// is listed.
        /// </summary>
        public CertificateSelectorForm() : this(1) {
        }

        /// <summary>
        /// A null value means nothing is chosen. List clicks, SelectCertificate and the Show
        /// methods set it, and GetSelectedCertificate hands it out.
        /// </summary>
        private CertificateEntry selectedCertificate = null;
        private CertificateProvider certificateProvider = null;
        private UserContext userContext = null;
        /// <summary>
        /// Filled by the n callback during ListCertificates and cleared before and after each use,
        /// so it only holds entries between those two points.
        /// </summary>
        private ArrayList certificates = new ArrayList();
        /// <summary>
        /// Filled by the vJ callback while LoadStoreNames runs, and emptied at its start and end.
        /// </summary>
        private ArrayList storeNames = new ArrayList();
        private bool privateKeyMode = false;

        /// <summary>
        /// Any mode other than 1 turns on private key mode, which drops both public key tabs. Mode
        /// 3 also drops the PEM, PFX and user store tabs, leaving only the system store tab. The
        /// provider is created before a tab is selected because loading store names needs it. The
        /// explicit handler call at the end loads the starting tab's stores whether or not setting
        /// SelectedTab raised the event.
        /// </summary>
        public CertificateSelectorForm(int mode) {
            this.privateKeyMode = mode != 1;
            this.InitializeComponent();
            certificateProvider = new CertificateProvider(this, this);
            userContext = new UserContext();
            if (this.privateKeyMode) {
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";
                tabControl.TabPages.Remove(publicKeyTab);
                tabControl.TabPages.Remove(sshPublicKeyTab);
                if (mode == 3) {
                    tabControl.TabPages.Remove(pemTab);
                    tabControl.TabPages.Remove(pfxStoreTab);
                    tabControl.TabPages.Remove(userStoreTab);
                }
                tabControl.SelectedTab = systemStoreTab;
            } else {
                tabControl.SelectedTab = userStoreTab;
            }
            TabControl_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Builds the layout. All six tabs are added in the order system, user, PFX, PEM, public
        /// key, SSH, and the constructor removes some of them afterwards. OK starts disabled and is
        /// enabled only once an entry is chosen. OK and Cancel carry DialogResult values, so
        /// pressing either closes the dialog with that result.
        /// </summary>
        private void InitializeComponent() {
            cancelButton = new Button();
            okButton = new Button();
            clearButton = new Button();
            createCertificateButton = new Button();
            openFileDialog = new OpenFileDialog();
            tabControl = new TabControl();
            userStoreTab = new TabPage();
            userAccountGroup = new GroupBox();
            userAccountLabel = new Label();
            changeUserButton = new Button();
            userCertificatesGroup = new GroupBox();
            userCertificatesList = new ListView();
            userIssuedToColumn = new ColumnHeader();
            userIssuedByColumn = new ColumnHeader();
            userExpirationColumn = new ColumnHeader();
            userStoreGroup = new GroupBox();
            userStoreCombo = new ComboBox();
            systemStoreTab = new TabPage();
            systemCertificatesGroup = new GroupBox();
            systemCertificatesList = new ListView();
            systemIssuedToColumn = new ColumnHeader();
            systemIssuedByColumn = new ColumnHeader();
            systemExpirationColumn = new ColumnHeader();
            systemStoreGroup = new GroupBox();
            systemStoreCombo = new ComboBox();
            pfxStoreTab = new TabPage();
            pfxCertificatesGroup = new GroupBox();
            pfxCertificatesList = new ListView();
            pfxIssuedToColumn = new ColumnHeader();
            pfxIssuedByColumn = new ColumnHeader();
            pfxExpirationColumn = new ColumnHeader();
            pfxFileGroup = new GroupBox();
            pfxPasswordLabel = new Label();
            pfxFileTextBox = new TextBox();
            pfxPasswordTextBox = new TextBox();
            pfxBrowseButton = new Button();
            pfxFileLabel = new Label();
            pfxOpenButton = new Button();
            pemTab = new TabPage();
            pemFileGroup = new GroupBox();
            pemPasswordLabel = new Label();
            pemPasswordTextBox = new TextBox();
            pemFileLabel = new Label();
            pemOpenButton = new Button();
            pemFileTextBox = new TextBox();
            pemBrowseButton = new Button();
            pemKeyGroup = new GroupBox();
            pemKeyTextBox = new TextBox();
            publicKeyTab = new TabPage();
            publicKeyDataGroup = new GroupBox();
            publicKeyDataTextBox = new TextBox();
            publicKeyGroup = new GroupBox();
            publicKeyOpenButton = new Button();
            publicKeyFileTextBox = new TextBox();
            publicKeyBrowseButton = new Button();
            sshPublicKeyTab = new TabPage();
            sshKeyDataGroup = new GroupBox();
            sshKeyDataTextBox = new TextBox();
            sshKeyGroup = new GroupBox();
            sshOpenButton = new Button();
            sshFileTextBox = new TextBox();
            sshBrowseButton = new Button();
            tabControl.SuspendLayout();
            userStoreTab.SuspendLayout();
            userAccountGroup.SuspendLayout();
            userCertificatesGroup.SuspendLayout();
            userStoreGroup.SuspendLayout();
            systemStoreTab.SuspendLayout();
            systemCertificatesGroup.SuspendLayout();
            systemStoreGroup.SuspendLayout();
            pfxStoreTab.SuspendLayout();
            pfxCertificatesGroup.SuspendLayout();
            pfxFileGroup.SuspendLayout();
            pemTab.SuspendLayout();
            pemFileGroup.SuspendLayout();
            pemKeyGroup.SuspendLayout();
            publicKeyTab.SuspendLayout();
            publicKeyDataGroup.SuspendLayout();
            publicKeyGroup.SuspendLayout();
            sshPublicKeyTab.SuspendLayout();
            sshKeyDataGroup.SuspendLayout();
            this.SuspendLayout();
            // cancelButton
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(525, 334);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";
            // okButton
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(444, 334);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.Enabled = false;
            // clearButton
            clearButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            clearButton.Location = new Point(12, 334);
            clearButton.Name = "clearButton";
            clearButton.Size = new Size(75, 23);
            clearButton.TabIndex = 6;
            clearButton.Text = "Clear";
            clearButton.Click += new EventHandler(this.ClearButton_Click);
            clearButton.Enabled = false;
            // createCertificateButton
            createCertificateButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            createCertificateButton.Location = new Point(93, 334);
            createCertificateButton.Name = "createCertificateButton";
            createCertificateButton.Size = new Size(125, 23);
            createCertificateButton.TabIndex = 6;
            createCertificateButton.Text = "Create New Certificate";
            createCertificateButton.Click += new EventHandler(this.CreateCertificateButton_Click);
            // tabControl
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Controls.Add(systemStoreTab);
            tabControl.Controls.Add(userStoreTab);
            tabControl.Controls.Add(pfxStoreTab);
            tabControl.Controls.Add(pemTab);
            tabControl.Controls.Add(publicKeyTab);
            tabControl.Controls.Add(sshPublicKeyTab);
            tabControl.Location = new Point(12, 12);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(588, 316);
            tabControl.TabIndex = 7;
            tabControl.SelectedIndexChanged += new EventHandler(TabControl_SelectedIndexChanged);
            // systemStoreTab
            systemStoreTab.Controls.Add(systemCertificatesGroup);
            systemStoreTab.Controls.Add(systemStoreGroup);
            systemStoreTab.Location = new Point(4, 22);
            systemStoreTab.Name = "systemStoreTab";
            systemStoreTab.Size = new Size(580, 290);
            systemStoreTab.TabIndex = 0;
            systemStoreTab.Text = "System Store";
            // systemCertificatesGroup
            systemCertificatesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            systemCertificatesGroup.Controls.Add(systemCertificatesList);
            systemCertificatesGroup.Location = new Point(3, 55);
            systemCertificatesGroup.Name = "systemCertificatesGroup";
            systemCertificatesGroup.Size = new Size(574, 232);
            systemCertificatesGroup.TabIndex = 1;
            systemCertificatesGroup.TabStop = false;
            systemCertificatesGroup.Text = "Certificates";
            // systemCertificatesList
            systemCertificatesList.AllowColumnReorder = true;
            systemCertificatesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            systemCertificatesList.Columns.AddRange(new ColumnHeader[] { systemIssuedToColumn, systemIssuedByColumn, systemExpirationColumn });
            systemCertificatesList.Location = new Point(6, 19);
            systemCertificatesList.Name = "systemCertificatesList";
            systemCertificatesList.MultiSelect = false;
            systemCertificatesList.HideSelection = false;
            systemCertificatesList.FullRowSelect = true;
            systemCertificatesList.Size = new Size(562, 207);
            systemCertificatesList.TabIndex = 0;
            systemCertificatesList.View = View.Details;
            systemCertificatesList.Click += new EventHandler(CertificatesList_Click);
            systemIssuedToColumn.Text = "Issued To";
            systemIssuedToColumn.Width = 204;
            systemIssuedByColumn.Text = "Issued By";
            systemIssuedByColumn.Width = 204;
            systemExpirationColumn.Text = "Expiration Date";
            systemExpirationColumn.Width = 150;
            // systemStoreGroup
            systemStoreGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            systemStoreGroup.Controls.Add(systemStoreCombo);
            systemStoreGroup.Location = new Point(3, 3);
            systemStoreGroup.Name = "systemStoreGroup";
            systemStoreGroup.Size = new Size(574, 46);
            systemStoreGroup.TabIndex = 0;
            systemStoreGroup.TabStop = false;
            systemStoreGroup.Text = "Store";
            // systemStoreCombo
            systemStoreCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            systemStoreCombo.Location = new Point(6, 19);
            systemStoreCombo.Name = "systemStoreCombo";
            systemStoreCombo.Size = new Size(562, 21);
            systemStoreCombo.TabIndex = 0;
            systemStoreCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            systemStoreCombo.SelectedIndexChanged += new EventHandler(SystemStoreCombo_SelectedIndexChanged);
            // userStoreTab
            userStoreTab.Controls.Add(userAccountGroup);
            userStoreTab.Controls.Add(userCertificatesGroup);
            userStoreTab.Controls.Add(userStoreGroup);
            userStoreTab.Location = new Point(4, 22);
            userStoreTab.Name = "userStoreTab";
            userStoreTab.Size = new Size(580, 290);
            userStoreTab.TabIndex = 1;
            userStoreTab.Text = "User Store";
            // userAccountGroup
            userAccountGroup.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            userAccountGroup.Controls.Add(userAccountLabel);
            userAccountGroup.Controls.Add(changeUserButton);
            userAccountGroup.Location = new Point(329, 3);
            userAccountGroup.Name = "userAccountGroup";
            userAccountGroup.Size = new Size(248, 46);
            userAccountGroup.TabIndex = 1;
            userAccountGroup.TabStop = false;
            userAccountGroup.Text = "User Account";
            // userAccountLabel
            userAccountLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            userAccountLabel.Location = new Point(6, 22);
            userAccountLabel.Name = "userAccountLabel";
            userAccountLabel.Size = new Size(155, 18);
            userAccountLabel.TabIndex = 0;
            userAccountLabel.Text = "Current User";
            // changeUserButton
            changeUserButton.Location = new Point(167, 17);
            changeUserButton.Name = "changeUserButton";
            changeUserButton.Size = new Size(75, 23);
            changeUserButton.TabIndex = 1;
            changeUserButton.Text = "Change...";
            changeUserButton.Click += new EventHandler(this.ChangeUserButton_Click);
            // userCertificatesGroup
            userCertificatesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            userCertificatesGroup.Controls.Add(userCertificatesList);
            userCertificatesGroup.Location = new Point(3, 55);
            userCertificatesGroup.Name = "userCertificatesGroup";
            userCertificatesGroup.Size = new Size(574, 232);
            userCertificatesGroup.TabIndex = 2;
            userCertificatesGroup.TabStop = false;
            userCertificatesGroup.Text = "Certificates";
            // userCertificatesList
            userCertificatesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            userCertificatesList.Columns.AddRange(new ColumnHeader[] { userIssuedToColumn, userIssuedByColumn, userExpirationColumn });
            userCertificatesList.Location = new Point(6, 19);
            userCertificatesList.Name = "userCertificatesList";
            userCertificatesList.MultiSelect = false;
            userCertificatesList.HideSelection = false;
            userCertificatesList.FullRowSelect = true;
            userCertificatesList.Size = new Size(562, 207);
            userCertificatesList.TabIndex = 0;
            userCertificatesList.View = View.Details;
            userCertificatesList.Click += new EventHandler(CertificatesList_Click);
            userIssuedToColumn.Text = "Issued To";
            userIssuedToColumn.Width = 204;
            userIssuedByColumn.Text = "Issued By";
            userIssuedByColumn.Width = 204;
            userExpirationColumn.Text = "Expiration Date";
            userExpirationColumn.Width = 150;
            // userStoreGroup
            userStoreGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            userStoreGroup.Controls.Add(userStoreCombo);
            userStoreGroup.Location = new Point(3, 3);
            userStoreGroup.Name = "userStoreGroup";
            userStoreGroup.Size = new Size(320, 46);
            userStoreGroup.TabIndex = 0;
            userStoreGroup.TabStop = false;
            userStoreGroup.Text = "Store";
            // userStoreCombo
            userStoreCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            userStoreCombo.Location = new Point(6, 19);
            userStoreCombo.Name = "userStoreCombo";
            userStoreCombo.Size = new Size(308, 21);
            userStoreCombo.TabIndex = 0;
            userStoreCombo.SelectedIndexChanged += new EventHandler(this.UserStoreCombo_SelectedIndexChanged);
            // pfxStoreTab
            pfxStoreTab.Controls.Add(pfxCertificatesGroup);
            pfxStoreTab.Controls.Add(pfxFileGroup);
            pfxStoreTab.Location = new Point(4, 22);
            pfxStoreTab.Name = "pfxStoreTab";
            pfxStoreTab.Size = new Size(580, 290);
            pfxStoreTab.TabIndex = 2;
            pfxStoreTab.Text = "PFX Store";
            // pfxCertificatesGroup
            pfxCertificatesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pfxCertificatesGroup.Controls.Add(pfxCertificatesList);
            pfxCertificatesGroup.Location = new Point(3, 83);
            pfxCertificatesGroup.Name = "pfxCertificatesGroup";
            pfxCertificatesGroup.Size = new Size(574, 204);
            pfxCertificatesGroup.TabIndex = 1;
            pfxCertificatesGroup.TabStop = false;
            pfxCertificatesGroup.Text = "Certificates";
            // pfxCertificatesList
            pfxCertificatesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pfxCertificatesList.Columns.AddRange(new ColumnHeader[] { pfxIssuedToColumn, pfxIssuedByColumn, pfxExpirationColumn });
            pfxCertificatesList.Location = new Point(6, 19);
            pfxCertificatesList.Name = "pfxCertificatesList";
            pfxCertificatesList.MultiSelect = false;
            pfxCertificatesList.HideSelection = false;
            pfxCertificatesList.FullRowSelect = true;
            pfxCertificatesList.Size = new Size(562, 179);
            pfxCertificatesList.TabIndex = 0;
            pfxCertificatesList.View = View.Details;
            pfxCertificatesList.Click += new EventHandler(CertificatesList_Click);
            pfxIssuedToColumn.Text = "Issued To";
            pfxIssuedToColumn.Width = 204;
            pfxIssuedByColumn.Text = "Issued By";
            pfxIssuedByColumn.Width = 204;
            pfxExpirationColumn.Text = "Expiration Date";
            pfxExpirationColumn.Width = 150;
            // pfxFileGroup
            pfxFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pfxFileGroup.Controls.Add(pfxPasswordLabel);
            pfxFileGroup.Controls.Add(pfxFileTextBox);
            pfxFileGroup.Controls.Add(pfxPasswordTextBox);
            pfxFileGroup.Controls.Add(pfxBrowseButton);
            pfxFileGroup.Controls.Add(pfxFileLabel);
            pfxFileGroup.Controls.Add(pfxOpenButton);
            pfxFileGroup.Location = new Point(3, 3);
            pfxFileGroup.Name = "pfxFileGroup";
            pfxFileGroup.Size = new Size(574, 74);
            pfxFileGroup.TabIndex = 0;
            pfxFileGroup.TabStop = false;
            pfxFileGroup.Text = "PFX File";
            // pfxPasswordLabel
            pfxPasswordLabel.Location = new Point(6, 50);
            pfxPasswordLabel.Name = "pfxPasswordLabel";
            pfxPasswordLabel.Size = new Size(120, 13);
            pfxPasswordLabel.TabIndex = 3;
            pfxPasswordLabel.Text = "Password (Optional):";
            // pfxFileTextBox
            pfxFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pfxFileTextBox.Location = new Point(132, 18);
            pfxFileTextBox.Name = "pfxFileTextBox";
            pfxFileTextBox.Size = new Size(355, 20);
            pfxFileTextBox.TabIndex = 1;
            // pfxPasswordTextBox
            pfxPasswordTextBox.Location = new Point(132, 47);
            pfxPasswordTextBox.Name = "pfxPasswordTextBox";
            pfxPasswordTextBox.PasswordChar = '*';
            pfxPasswordTextBox.Size = new Size(200, 20);
            pfxPasswordTextBox.TabIndex = 4;
            // pfxBrowseButton
            pfxBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pfxBrowseButton.Location = new Point(493, 16);
            pfxBrowseButton.Name = "pfxBrowseButton";
            pfxBrowseButton.Size = new Size(75, 23);
            pfxBrowseButton.TabIndex = 2;
            pfxBrowseButton.Text = "Browse...";
            pfxBrowseButton.Click += new EventHandler(BrowseButton_Click);
            // pfxFileLabel
            pfxFileLabel.Location = new Point(6, 21);
            pfxFileLabel.Name = "pfxFileLabel";
            pfxFileLabel.Size = new Size(120, 13);
            pfxFileLabel.TabIndex = 0;
            pfxFileLabel.Text = "PFX File Location:";
            // pfxOpenButton
            pfxOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pfxOpenButton.Location = new Point(493, 45);
            pfxOpenButton.Name = "pfxOpenButton";
            pfxOpenButton.Size = new Size(75, 23);
            pfxOpenButton.TabIndex = 5;
            pfxOpenButton.Text = "Open";
            pfxOpenButton.Click += new EventHandler(OpenButton_Click);
            // pemTab
            pemTab.Controls.Add(pemFileGroup);
            pemTab.Controls.Add(pemKeyGroup);
            pemTab.Location = new Point(4, 22);
            pemTab.Name = "pemTab";
            pemTab.Size = new Size(580, 290);
            pemTab.TabIndex = 3;
            pemTab.Text = "PEM";
            // pemFileGroup
            pemFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pemFileGroup.Controls.Add(pemPasswordLabel);
            pemFileGroup.Controls.Add(pemPasswordTextBox);
            pemFileGroup.Controls.Add(pemFileLabel);
            pemFileGroup.Controls.Add(pemOpenButton);
            pemFileGroup.Controls.Add(pemFileTextBox);
            pemFileGroup.Controls.Add(pemBrowseButton);
            pemFileGroup.Location = new Point(3, 3);
            pemFileGroup.Name = "pemFileGroup";
            pemFileGroup.Size = new Size(574, 74);
            pemFileGroup.TabIndex = 0;
            pemFileGroup.TabStop = false;
            pemFileGroup.Text = "PEM File";
            // pemPasswordLabel
            pemPasswordLabel.Location = new Point(6, 50);
            pemPasswordLabel.Name = "pemPasswordLabel";
            pemPasswordLabel.Size = new Size(120, 13);
            pemPasswordLabel.TabIndex = 3;
            pemPasswordLabel.Text = "Password (Optional):";
            // pemPasswordTextBox
            pemPasswordTextBox.Location = new Point(132, 47);
            pemPasswordTextBox.Name = "pemPasswordTextBox";
            pemPasswordTextBox.PasswordChar = '*';
            pemPasswordTextBox.Size = new Size(200, 20);
            pemPasswordTextBox.TabIndex = 4;
            // pemFileLabel
            pemFileLabel.Location = new Point(6, 21);
            pemFileLabel.Name = "pemFileLabel";
            pemFileLabel.Size = new Size(120, 13);
            pemFileLabel.TabIndex = 0;
            pemFileLabel.Text = "PEM File Location:";
            // pemOpenButton
            pemOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pemOpenButton.Location = new Point(493, 45);
            pemOpenButton.Name = "bPEMOpen";
            pemOpenButton.Size = new Size(75, 23);
            pemOpenButton.TabIndex = 5;
            pemOpenButton.Text = "Open";
            pemOpenButton.Click += new EventHandler(OpenButton_Click);
            // pemFileTextBox
            pemFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pemFileTextBox.Location = new Point(132, 18);
            pemFileTextBox.Name = "pemFileTextBox";
            pemFileTextBox.Size = new Size(355, 20);
            pemFileTextBox.TabIndex = 1;
            // pemBrowseButton
            pemBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pemBrowseButton.Location = new Point(493, 16);
            pemBrowseButton.Name = "bPEMBrowse";
            pemBrowseButton.Size = new Size(75, 23);
            pemBrowseButton.TabIndex = 2;
            pemBrowseButton.Text = "Browse...";
            pemBrowseButton.Click += new EventHandler(BrowseButton_Click);
            // pemKeyGroup
            pemKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pemKeyGroup.Controls.Add(pemKeyTextBox);
            pemKeyGroup.Location = new Point(3, 83);
            pemKeyGroup.Name = "pemKeyGroup";
            pemKeyGroup.Size = new Size(574, 204);
            pemKeyGroup.TabIndex = 1;
            pemKeyGroup.TabStop = false;
            pemKeyGroup.Text = "PEM-Encoded Key";
            // pemKeyTextBox
            pemKeyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pemKeyTextBox.Font = new Font("Courier New", 8.25f);
            pemKeyTextBox.Location = new Point(6, 19);
            pemKeyTextBox.Multiline = true;
            pemKeyTextBox.Name = "pemKeyTextBox";
            pemKeyTextBox.ScrollBars = ScrollBars.Both;
            pemKeyTextBox.Size = new Size(562, 179);
            pemKeyTextBox.TabIndex = 0;
            // publicKeyTab
            publicKeyTab.Controls.Add(publicKeyDataGroup);
            publicKeyTab.Controls.Add(publicKeyGroup);
            publicKeyTab.Location = new Point(4, 22);
            publicKeyTab.Name = "publicKeyTab";
            publicKeyTab.Size = new Size(580, 290);
            publicKeyTab.TabIndex = 4;
            publicKeyTab.Text = "Public Key / Certificate";
            // publicKeyDataGroup
            publicKeyDataGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            publicKeyDataGroup.Controls.Add(publicKeyDataTextBox);
            publicKeyDataGroup.Location = new Point(3, 55);
            publicKeyDataGroup.Name = "publicKeyDataGroup";
            publicKeyDataGroup.Size = new Size(574, 232);
            publicKeyDataGroup.TabIndex = 1;
            publicKeyDataGroup.TabStop = false;
            publicKeyDataGroup.Text = "Public Key Data";
            // publicKeyDataTextBox
            publicKeyDataTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            publicKeyDataTextBox.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            publicKeyDataTextBox.Location = new Point(6, 19);
            publicKeyDataTextBox.Multiline = true;
            publicKeyDataTextBox.Name = "publicKeyDataTextBox";
            publicKeyDataTextBox.ScrollBars = ScrollBars.Both;
            publicKeyDataTextBox.Size = new Size(562, 207);
            publicKeyDataTextBox.TabIndex = 0;
            publicKeyDataTextBox.ModifiedChanged += new EventHandler(PublicKeyData_ModifiedChanged);
            // publicKeyGroup
            publicKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            publicKeyGroup.Controls.Add(publicKeyOpenButton);
            publicKeyGroup.Controls.Add(publicKeyFileTextBox);
            publicKeyGroup.Controls.Add(publicKeyBrowseButton);
            publicKeyGroup.Location = new Point(3, 3);
            publicKeyGroup.Name = "publicKeyGroup";
            publicKeyGroup.Size = new Size(574, 46);
            publicKeyGroup.TabIndex = 0;
            publicKeyGroup.TabStop = false;
            publicKeyGroup.Text = "Public Key";
            // publicKeyOpenButton
            publicKeyOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            publicKeyOpenButton.Location = new Point(493, 17);
            publicKeyOpenButton.Name = "publicKeyOpenButton";
            publicKeyOpenButton.Size = new Size(75, 23);
            publicKeyOpenButton.TabIndex = 2;
            publicKeyOpenButton.Text = "Open";
            publicKeyOpenButton.Click += new EventHandler(OpenButton_Click);
            // publicKeyFileTextBox
            publicKeyFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            publicKeyFileTextBox.Location = new Point(6, 19);
            publicKeyFileTextBox.Name = "publicKeyFileTextBox";
            publicKeyFileTextBox.Size = new Size(400, 20);
            publicKeyFileTextBox.TabIndex = 0;
            // publicKeyBrowseButton
            publicKeyBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            publicKeyBrowseButton.Location = new Point(412, 17);
            publicKeyBrowseButton.Name = "publicKeyBrowseButton";
            publicKeyBrowseButton.Size = new Size(75, 23);
            publicKeyBrowseButton.TabIndex = 1;
            publicKeyBrowseButton.Text = "Browse...";
            publicKeyBrowseButton.Click += new EventHandler(BrowseButton_Click);
            // sshPublicKeyTab
            sshPublicKeyTab.Controls.Add(sshKeyGroup);
            sshPublicKeyTab.Controls.Add(sshKeyDataGroup);
            sshPublicKeyTab.Location = new Point(4, 22);
            sshPublicKeyTab.Name = "sshPublicKeyTab";
            sshPublicKeyTab.Size = new Size(580, 290);
            sshPublicKeyTab.TabIndex = 5;
            sshPublicKeyTab.Text = "SSH Public Key";
            // sshKeyDataGroup
            sshKeyDataGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            sshKeyDataGroup.Controls.Add(sshKeyDataTextBox);
            sshKeyDataGroup.Location = new Point(3, 55);
            sshKeyDataGroup.Name = "sshKeyDataGroup";
            sshKeyDataGroup.Size = new Size(574, 232);
            sshKeyDataGroup.TabIndex = 1;
            sshKeyDataGroup.TabStop = false;
            sshKeyDataGroup.Text = "SSH Public Key Data";
            // sshKeyDataTextBox
            sshKeyDataTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            sshKeyDataTextBox.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            sshKeyDataTextBox.Location = new Point(6, 19);
            sshKeyDataTextBox.Multiline = true;
            sshKeyDataTextBox.Name = "sshKeyDataTextBox";
            sshKeyDataTextBox.ScrollBars = ScrollBars.Both;
            sshKeyDataTextBox.Size = new Size(562, 207);
            sshKeyDataTextBox.TabIndex = 0;
            sshKeyDataTextBox.ModifiedChanged += new EventHandler(this.SshKeyData_ModifiedChanged);
            // sshKeyGroup
            sshKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            sshKeyGroup.Controls.Add(sshOpenButton);
            sshKeyGroup.Controls.Add(sshFileTextBox);
            sshKeyGroup.Controls.Add(sshBrowseButton);
            sshKeyGroup.Location = new Point(3, 3);
            sshKeyGroup.Name = "sshKeyGroup";
            sshKeyGroup.Size = new Size(574, 46);
            sshKeyGroup.TabIndex = 0;
            sshKeyGroup.TabStop = false;
            sshKeyGroup.Text = "SSH Public Key";
            // sshOpenButton
            sshOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            sshOpenButton.Location = new Point(493, 17);
            sshOpenButton.Name = "sshOpenButton";
            sshOpenButton.Size = new Size(75, 23);
            sshOpenButton.TabIndex = 2;
            sshOpenButton.Text = "Open";
            sshOpenButton.Click += new EventHandler(OpenButton_Click);
            // sshFileTextBox
            sshFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            sshFileTextBox.Location = new Point(6, 19);
            sshFileTextBox.Name = "sshFileTextBox";
            sshFileTextBox.Size = new Size(400, 20);
            sshFileTextBox.TabIndex = 0;
            // sshBrowseButton
            sshBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            sshBrowseButton.Location = new Point(412, 17);
            sshBrowseButton.Name = "sshBrowseButton";
            sshBrowseButton.Size = new Size(75, 23);
            sshBrowseButton.TabIndex = 1;
            sshBrowseButton.Text = "Browse...";
            sshBrowseButton.Click += new EventHandler(BrowseButton_Click);
            // form
            AcceptButton = okButton;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(612, 369);
            this.Controls.Add(tabControl);
            this.Controls.Add(okButton);
            this.Controls.Add(createCertificateButton);
            this.Controls.Add(clearButton);
            this.Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select a Public Key or Certificate";
            tabControl.ResumeLayout(false);
            userStoreTab.ResumeLayout(false);
            userAccountGroup.ResumeLayout(false);
            userCertificatesGroup.ResumeLayout(false);
            userStoreGroup.ResumeLayout(false);
            systemStoreTab.ResumeLayout(false);
            systemCertificatesGroup.ResumeLayout(false);
            systemStoreGroup.ResumeLayout(false);
            pfxStoreTab.ResumeLayout(false);
            pfxCertificatesGroup.ResumeLayout(false);
            pfxFileGroup.ResumeLayout(false);
            pfxFileGroup.PerformLayout();
            pemTab.ResumeLayout(false);
            pemFileGroup.ResumeLayout(false);
            pemFileGroup.PerformLayout();
            pemKeyGroup.ResumeLayout(false);
            pemKeyGroup.PerformLayout();
            publicKeyTab.ResumeLayout(false);
            publicKeyDataGroup.ResumeLayout(false);
            publicKeyDataGroup.PerformLayout();
            publicKeyGroup.ResumeLayout(false);
            publicKeyGroup.PerformLayout();
            sshPublicKeyTab.ResumeLayout(false);
            sshKeyDataGroup.ResumeLayout(false);
            sshKeyDataGroup.PerformLayout();
            sshKeyGroup.ResumeLayout(false);
            sshKeyGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clears the selection in the three list views and the chosen entry. Text already entered
        /// on the PEM, public key and SSH tabs is left as it is.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e) {
            systemCertificatesList.SelectedItems.Clear();
            userCertificatesList.SelectedItems.Clear();
            pfxCertificatesList.SelectedItems.Clear();
            selectedCertificate = null;
            clearButton.Enabled = false;
        }

        /// <summary>
        /// Each tab switch disables OK until something is chosen again. The Create button only
        /// shows on the system store tab. Only the two store tabs reload, and their combo fill then
        /// lists the first store. The other tabs load nothing, and selectedCertificate is not reset
        /// here.
        /// </summary>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e) {
            okButton.Enabled = false;
            createCertificateButton.Visible = false;
            if (tabControl.SelectedTab == systemStoreTab) {
                createCertificateButton.Visible = true;
                this.LoadStoreNames(StoreTypeSystem, systemStoreCombo);
            } else if (tabControl.SelectedTab == userStoreTab) {
                this.LoadUserStores();
            }
        }

        void ICertificateSink.v(byte[] encoded, string subject, string issuer, string serialNumber, int keySize, int flags) {
        }

        /// <summary>
        /// In public key mode every reported certificate is kept. In private key mode only those
        /// reported with hasPrivateKey true are kept.
        /// </summary>
        void ICertificateSink.n(byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey) {
            if (!this.privateKeyMode || hasPrivateKey) {
                certificates.Add(new CertificateEntry(certificateProvider.X(), certificateProvider.V(), certificateProvider.c(), subject));
            }
        }

        void ICertificateSink.l(string name, int code, string description, int level) {
        }

        void ICertificateSink.HC(int code, string message) {
        }

        /// <summary>
        /// Collects names for LoadStoreNames, which copies them into a combo box.
        /// </summary>
        void ICertificateSink.vJ(string storeName) {
            storeNames.Add(storeName);
        }

        /// <summary>
        /// May return null after Clear or after the key data box is emptied.
        /// </summary>
        protected CertificateEntry GetSelectedCertificate() {
            return selectedCertificate;
        }

        /// <summary>
        /// The first switch picks the tab. The handler call then refills that tab's store combo,
        /// which selects and lists the first store. The second switch restores the entry's own
        /// store and selection. Setting the combo's SelectedItem to a different store raises
        /// SelectedIndexChanged, which lists that store before SelectCertificate searches it. A
        /// null entry falls back to the system tab. A store type matching no case still reloads the
        /// current tab. Any exception is shown rather than thrown.
        /// </summary>
        protected void ShowCertificate(CertificateEntry certificate) {
            try {
                if (certificate != null) {
                    switch (certificate.B()) {
                    case StoreTypeUser:
                        tabControl.SelectedTab = userStoreTab;
                        break;
                    case StoreTypeSystem:
                        tabControl.SelectedTab = systemStoreTab;
                        break;
                    case StoreTypePfx:
                        tabControl.SelectedTab = pfxStoreTab;
                        break;
                    case StoreTypePem:
                        tabControl.SelectedTab = pemTab;
                        break;
                    case StoreTypePublicKeyFile:
                    case StoreTypePublicKeyBlob:
                        tabControl.SelectedTab = publicKeyTab;
                        break;
                    case StoreTypeSshPublicKey:
                        tabControl.SelectedTab = sshPublicKeyTab;
                        break;
                    }
                } else {
                    tabControl.SelectedTab = systemStoreTab;
                }
                TabControl_SelectedIndexChanged(null, null);
                if (certificate != null) {
                    switch (certificate.B()) {
                    case StoreTypeUser:
                        userStoreCombo.SelectedItem = CertificateHelper.OE(certificate.t());
                        SelectCertificate(userCertificatesList, certificate);
                        break;
                    case StoreTypeSystem:
                        systemStoreCombo.SelectedItem = CertificateHelper.OE(certificate.t());
                        SelectCertificate(systemCertificatesList, certificate);
                        break;
                    case StoreTypePfx:
                        // PFX entries carry their path and password, so the file is reopened and
                        // listed before the entry can be found in the list.
                        pfxFileTextBox.Text = CertificateHelper.OE(certificate.t());
                        pfxPasswordTextBox.Text = certificate.K();
                        OpenStore(StoreTypePfx, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                        this.ListCertificates(pfxCertificatesList);
                        SelectCertificate(pfxCertificatesList, certificate);
                        break;
                    case StoreTypePem:
                        this.ShowPemKey(certificate);
                        break;
                    case StoreTypePublicKeyFile:
                    case StoreTypePublicKeyBlob:
                        ShowPublicKey(certificate);
                        break;
                    case StoreTypeSshPublicKey:
                        this.ShowSshKey(certificate);
                        break;
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void LoadUserStores() {
            string domain = Environment.UserDomainName;
            string user = Environment.UserName;
            if (domain.Length > 0) {
                userAccountLabel.Text = domain + "\\" + user;
            } else {
                userAccountLabel.Text = user;
            }
            this.LoadStoreNames(StoreTypeUser, userStoreCombo);
        }

        /// <summary>
        /// The store type goes to A, then U (user) or Z (system) is called. The loop reads whatever
        /// names vJ added in the meantime. Setting SelectedIndex to 0 raises the combo's
        /// SelectedIndexChanged, which opens and lists that first store. With no names the combo
        /// stays empty and no list is loaded.
        /// </summary>
        private void LoadStoreNames(int storeType, ComboBox combo) {
            storeNames.Clear();
            combo.Items.Clear();
            certificateProvider.A(storeType);
            switch (storeType) {
            case StoreTypeUser:
                certificateProvider.U();
                break;
            case StoreTypeSystem:
                certificateProvider.Z();
                break;
            }
            foreach (string storeName in storeNames) {
                combo.Items.Add(storeName);
            }
            if (combo.Items.Count > 0) {
                combo.SelectedIndex = 0;
            }
            storeNames.Clear();
        }

        /// <summary>
        /// Hands type, password and converted name to the provider in this order. Every caller
        /// follows it with ListCertificates, which reads from the provider after these calls.
        /// </summary>
        private void OpenStore(int storeType, string store, string password) {
            certificateProvider.A(storeType);
            certificateProvider.I(password);
            certificateProvider.d(CertificateHelper.OT(store));
        }

        /// <summary>
        /// Store combos carry no password, so an empty one is passed.
        /// </summary>
        private void UserStoreCombo_SelectedIndexChanged(object sender, EventArgs e) {
            OpenStore(StoreTypeUser, (string)((ComboBox)sender).SelectedItem, "");
            this.ListCertificates(userCertificatesList);
        }

        private void SystemStoreCombo_SelectedIndexChanged(object sender, EventArgs e) {
            OpenStore(StoreTypeSystem, (string)((ComboBox)sender).SelectedItem, "");
            this.ListCertificates(systemCertificatesList);
        }

        /// <summary>
        /// Entries come back through the n callback during kI. Each row shows Lv, Lu and the
        /// formatted LO, and Tag keeps the entry so selection code can get it back. The first row
        /// is then chosen automatically, which enables OK and Clear. An empty result leaves the
        /// previous selectedCertificate untouched.
        /// </summary>
        private void ListCertificates(ListView list) {
            list.Items.Clear();
            list.Focus();
            certificates.Clear();
            certificateProvider.kI();
            foreach (CertificateEntry certificate in certificates) {
                ListViewItem item = new ListViewItem();
                item.Text = certificate.Lv();
                item.SubItems.Add(certificate.Lu());
                item.SubItems.Add(FormatExpirationDate(certificate.LO()));
                item.Tag = certificate;
                list.Items.Add(item);
            }
            certificates.Clear();
            if (list.Items.Count > 0) {
                SelectCertificate(list, (CertificateEntry)list.Items[0].Tag);
            }
        }

        /// <summary>
        /// Shared by all three certificate lists. Only a click that leaves a row selected changes
        /// the choice, and only this path also passes the entry to the provider's c.
        /// </summary>
        private void CertificatesList_Click(object sender, EventArgs e) {
            ListView list = sender as ListView;
            if (list != null && list.SelectedItems.Count > 0) {
                selectedCertificate = (CertificateEntry)list.SelectedItems[0].Tag;
                certificateProvider.c(selectedCertificate);
                clearButton.Enabled = okButton.Enabled = true;
            }
        }

        /// <summary>
        /// Marks every row whose Lv matches the wanted entry's by HM. With MultiSelect off, the
        /// list keeps just one selected row, and selectedCertificate ends up as the last match. If
        /// nothing matches, the list shows no selection and the field keeps its prior value.
        /// </summary>
        private void SelectCertificate(ListView list, CertificateEntry certificate) {
            list.SelectedItems.Clear();
            list.Focus();
            foreach (ListViewItem item in list.Items) {
                CertificateEntry entry = (CertificateEntry)item.Tag;
                if (CertificateHelper.HM(certificate.Lv(), entry.Lv())) {
                    item.Selected = true;
                    item.Focused = true;
                    selectedCertificate = entry;
                    clearButton.Enabled = okButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Any sender that is not one of the three named buttons is treated as the PEM Browse
        /// button. The PEM filter depends on whether private keys are wanted.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e) {
            if (sender == pfxBrowseButton) {
                this.BrowseForFile(pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
            } else if (sender == publicKeyBrowseButton) {
                this.BrowseForFile(publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
            } else if (sender == sshBrowseButton) {
                this.BrowseForFile(sshFileTextBox, "SSH Public Key Files (*)|*");
            } else if (this.privateKeyMode) {
                this.BrowseForFile(pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
            } else {
                this.BrowseForFile(pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
            }
        }

        /// <summary>
        /// The dialog is shared, so its filter is rebuilt each time. For example, the PFX filter
        /// becomes "PFX Files (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". Cancelling leaves the
        /// text box unchanged.
        /// </summary>
        private void BrowseForFile(TextBox target, string filter) {
            openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                target.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Shows Lm as the key text, adds OE(c()) on a new line only when that is not empty, and
        /// makes the entry the choice.
        /// </summary>
        private void ShowPemKey(CertificateEntry certificate) {
            pemFileTextBox.Text = CertificateHelper.OE(certificate.t());
            pemPasswordTextBox.Text = certificate.K();
            pemKeyTextBox.Text = certificate.Lm();
            string encoded = CertificateHelper.OE(certificate.c());
            if (encoded.Length > 0) {
                pemKeyTextBox.Text = pemKeyTextBox.Text + "\r\n" + encoded;
            }
            selectedCertificate = certificate;
            clearButton.Enabled = okButton.Enabled = true;
        }

        /// <summary>
        /// ModifiedChanged fires when Modified flips either way, so only a user edit (true) is
        /// handled. ShowPublicKey sets Modified back to false, and the event that raises finds it
        /// false and stops. After a parse error Modified is reset so the next edit is handled
        /// again. Emptying the box clears the choice.
        /// </summary>
        private void PublicKeyData_ModifiedChanged(object sender, EventArgs e) {
            if (publicKeyDataTextBox.Modified) {
                try {
                    string data = publicKeyDataTextBox.Text;
                    if (data.Length == 0) {
                        ShowPublicKey(null);
                    } else {
                        ShowPublicKey(new CertificateEntry(CertificateHelper.OT(data)));
                    }
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    publicKeyDataTextBox.Modified = false;
                }
            }
        }

        /// <summary>
        /// File entries (type 8) show their path and OE(c()) as data. Any other entry, such as one
        /// built from pasted text, clears the path and shows OE(t()). A null entry disables OK and
        /// Clear and becomes the choice.
        /// </summary>
        private void ShowPublicKey(CertificateEntry certificate) {
            if (certificate != null) {
                if (certificate.B() == StoreTypePublicKeyFile) {
                    publicKeyFileTextBox.Text = CertificateHelper.OE(certificate.t());
                    publicKeyDataTextBox.Text = CertificateHelper.OE(certificate.c());
                } else {
                    publicKeyFileTextBox.Text = "";
                    publicKeyDataTextBox.Text = CertificateHelper.OE(certificate.t());
                }
                clearButton.Enabled = okButton.Enabled = true;
            } else {
                clearButton.Enabled = okButton.Enabled = false;
            }
            publicKeyDataTextBox.Modified = false;
            selectedCertificate = certificate;
        }

        /// <summary>
        /// Follows the same Modified handshake as the public key box. Pasted text is wrapped as an
        /// SSH entry with an empty password.
        /// </summary>
        private void SshKeyData_ModifiedChanged(object sender, EventArgs e) {
            if (sshKeyDataTextBox.Modified) {
                try {
                    string data = sshKeyDataTextBox.Text;
                    if (data.Length == 0) {
                        this.ShowSshKey(null);
                    } else {
                        this.ShowSshKey(new CertificateEntry(StoreTypeSshPublicKey, CertificateHelper.OT(data), "", "*"));
                    }
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    sshKeyDataTextBox.Modified = false;
                }
            }
        }

        /// <summary>
        /// The data box is refilled from the entry's c(), so text opened from a file replaces what
        /// was typed.
        /// </summary>
        private void ShowSshKey(CertificateEntry certificate) {
            if (certificate != null) {
                sshKeyDataTextBox.Text = CertificateHelper.OE(certificate.c());
                clearButton.Enabled = okButton.Enabled = true;
            } else {
                clearButton.Enabled = okButton.Enabled = false;
            }
            sshKeyDataTextBox.Modified = false;
            selectedCertificate = certificate;
        }

        /// <summary>
        /// Each Open button builds or loads its own kind of entry. Failures, such as a missing
        /// file, are shown rather than thrown.
        /// </summary>
        private void OpenButton_Click(object sender, EventArgs e) {
            try {
                if (sender == pfxOpenButton) {
                    OpenStore(StoreTypePfx, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                    this.ListCertificates(pfxCertificatesList);
                } else if (sender == pemOpenButton) {
                    this.ShowPemKey(new CertificateEntry(StoreTypePem, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));
                } else if (sender == publicKeyOpenButton) {
                    ShowPublicKey(new CertificateEntry(publicKeyFileTextBox.Text));
                } else if (sender == sshOpenButton) {
                    this.ShowSshKey(new CertificateEntry(StoreTypeSshPublicKey, sshFileTextBox.Text, "", "*"));
                }
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// On OK the dialog's K and c values go to userContext.c, and the user tabs reload. The
        /// label still comes from Environment, so it reflects the process identity.
        /// </summary>
        private void ChangeUserButton_Click(object sender, EventArgs e) {
            try {
                UserSelectionDialog dialog = new UserSelectionDialog();
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    userContext.c(dialog.K(), dialog.c());
                    this.LoadUserStores();
                }
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// This button is only visible on the system store tab. Windows versions with a major
        /// number of 5 or lower only get a message. Otherwise a separate provider, not the form's
        /// sink, creates the certificate with the given key usage OID, sha256, and a random serial.
        /// The form's own provider, still pointed at the combo's store, then relists it. The new
        /// entry from G() is selected when its Lv matches, replacing the automatic first-row
        /// choice.
        /// </summary>
        private void CreateCertificateButton_Click(object sender, EventArgs e) {
            if (Environment.OSVersion.Version.Major <= 5) {
                MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
            } else {
                try {
                CertificateProvider provider = new CertificateProvider(null, new object());
                provider.m("UsePlatformSecurityAPI=false");
                provider.c(new CertificateEntry());
                provider.G().d("1.3.6.1.5.5.7.3.1");
                provider.A(StoreTypeSystem);
                // The system store combo is used, matching the store type set just above. If it has
                // nothing selected, a null name is passed on.
                provider.d(CertificateHelper.Ok((string)systemStoreCombo.SelectedItem));
                provider.h(1825);
                provider.L("sha256");
                provider.t("CN=MelmeTroServer", CreateSerialNumber());
                provider.m("UsePlatformSecurityAPI=true");
                this.ListCertificates(systemCertificatesList);
                if (systemCertificatesList.Items.Count > 0) {
                    SelectCertificate(systemCertificatesList, provider.G());
                }
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Clearing the sign bit keeps the serial between 0 and int.MaxValue. For example, bytes
        /// giving -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is 2147483643.
        /// </summary>
        private static int CreateSerialNumber() {
            byte[] serialBytes = new byte[4];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                rng.GetBytes(serialBytes);
            }
            return BitConverter.ToInt32(serialBytes, 0) & int.MaxValue;
        }

        /// <summary>
        /// Used by FormatExpirationDate so parsing does not follow the current culture.
        /// </summary>
        private static IFormatProvider InvariantFormat = System.Globalization.CultureInfo.InvariantCulture;
    }
}
