/*
 * Runs a tabbed dialog that lets the user pick a certificate or key from a system store, a user
 * store, a PFX file, a PEM file, a certificate or public key file, or an SSH public key, with the
 * tabs on offer set by the mode passed to the constructor. Store work is handed to an fQV built
 * with this form as both arguments. Results come back through the fuS callbacks: uV appends store
 * names and G appends fCB entries, which LoadStoreNames and ListCertificates read right after
 * their calls and then clear. Changing tab reloads store names, and choosing a store in a combo
 * box opens it and fills its list. Picking an entry sets selectedCertificate, which kY returns; kU
 * takes a saved fCB and restores its tab and selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ralriRen {
    internal class fur : Form, fuS {
        /// <summary>
        /// Turns an expiry string such as "05-Mar-2030 14:00:00" into a short date in the current
        /// culture, for example "3/5/2030" under en-US. The text is parsed with the invariant
        /// culture, so the month abbreviation must be English. Any other layout makes ParseExact
        /// throw a FormatException, which aborts the list being filled.
        /// </summary>
        private static string FormatDate(string value) {
            string result = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
            return result;
        }

        /// <summary>
        /// The parameterless form uses mode 1, the only mode that is not private-key mode, so all
        /// six tabs stay.
        /// </summary>
        public fur()
            : this(1) {
        }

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
        private ComboBox userStoreComboBox;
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
        private GroupBox sshPublicKeyDataGroup;
        private TextBox sshPublicKeyDataTextBox;
        private GroupBox sshPublicKeyGroup;
        private Button sshOpenButton;
        private TextBox sshFileTextBox;
        private Button sshBrowseButton;
        /// <summary>
        /// The entry the OK button stands for; it is null after Clear, or when a typed key box is
        /// emptied.
        /// </summary>
        private fCB selectedCertificate = null;
        private fQV certificateManager = null;
        private fQQ userSwitcher = null;
        /// <summary>
        /// A scratch buffer filled by the G callback while certificateManager.o() runs inside
        /// ListCertificates, and emptied right after the rows are built.
        /// </summary>
        private ArrayList certificates = new ArrayList();
        /// <summary>
        /// A scratch buffer filled by the uV callback during LoadStoreNames and cleared again
        /// before that method returns.
        /// </summary>
        private ArrayList storeNames = new ArrayList();
        /// <summary>
        /// When true, G drops entries without a private key, and the PEM browse filter asks for
        /// private key files.
        /// </summary>
        private Boolean privateKeyMode = false;

        /// <summary>
        /// Mode 1 shows every tab. Mode 2 drops the public key and SSH tabs. Mode 3 also drops the
        /// PEM, PFX and user store tabs, leaving only the system store.
        /// </summary>
        public fur(int mode) {
            privateKeyMode = (mode != 1);

            // This must run first, because every control used below, and the tab pages removed,
            // are created here.
            InitializeComponent();

            certificateManager = new fQV(this, this);
            userSwitcher = new fQQ();

            if (privateKeyMode) {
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

            // Setting SelectedTab to the tab already shown raises no SelectedIndexChanged event,
            // so this explicit call makes sure the first tab's store names load.
            OnTabChanged(null, null);
        }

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
            userStoreComboBox = new ComboBox();
            systemStoreTab = new TabPage();
            systemCertificatesGroup = new GroupBox();
            systemCertificatesList = new ListView();
            systemIssuedToColumn = new ColumnHeader();
            systemIssuedByColumn = new ColumnHeader();
            systemExpirationColumn = new ColumnHeader();
            systemStoreGroup = new GroupBox();
            systemStoreComboBox = new ComboBox();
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
            sshPublicKeyDataGroup = new GroupBox();
            sshPublicKeyDataTextBox = new TextBox();
            sshPublicKeyGroup = new GroupBox();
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
            sshPublicKeyDataGroup.SuspendLayout();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(525, 334);
            cancelButton.Name = "H";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            okButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(444, 334);
            okButton.Name = "m";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.Enabled = false;
            // 
            // clearButton
            // 
            clearButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            clearButton.Location = new Point(12, 334);
            clearButton.Name = "I";
            clearButton.Size = new Size(75, 23);
            clearButton.TabIndex = 6;
            clearButton.Text = "Clear";
            clearButton.Click += new EventHandler(OnClearClick);
            clearButton.Enabled = false;
            // 
            // createCertificateButton
            // 
            createCertificateButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            createCertificateButton.Location = new Point(93, 334);
            createCertificateButton.Name = "y";
            createCertificateButton.Size = new Size(125, 23);
            createCertificateButton.TabIndex = 6;
            createCertificateButton.Text = "Create New Certificate";
            createCertificateButton.Click += new EventHandler(OnCreateCertificateClick);
            // 
            // tabControl
            // 
            tabControl.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            tabControl.Controls.Add(systemStoreTab);
            tabControl.Controls.Add(userStoreTab);
            tabControl.Controls.Add(pfxStoreTab);
            tabControl.Controls.Add(pemTab);
            tabControl.Controls.Add(publicKeyTab);
            tabControl.Controls.Add(sshPublicKeyTab);
            tabControl.Location = new Point(12, 12);
            tabControl.Name = "g";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(588, 316);
            tabControl.TabIndex = 7;
            tabControl.SelectedIndexChanged += new EventHandler(OnTabChanged);
            // 
            // systemStoreTab
            // 
            systemStoreTab.Controls.Add(systemCertificatesGroup);
            systemStoreTab.Controls.Add(systemStoreGroup);
            systemStoreTab.Location = new Point(4, 22);
            systemStoreTab.Name = "k";
            systemStoreTab.Size = new Size(580, 290);
            systemStoreTab.TabIndex = 0;
            systemStoreTab.Text = "System Store";
            // 
            // systemCertificatesGroup
            // 
            systemCertificatesGroup.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            systemCertificatesGroup.Controls.Add(systemCertificatesList);
            systemCertificatesGroup.Location = new Point(3, 55);
            systemCertificatesGroup.Name = "J";
            systemCertificatesGroup.Size = new Size(574, 232);
            systemCertificatesGroup.TabIndex = 1;
            systemCertificatesGroup.TabStop = false;
            systemCertificatesGroup.Text = "Certificates";
            // 
            // systemCertificatesList
            // 
            systemCertificatesList.AllowColumnReorder = true;
            systemCertificatesList.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            systemCertificatesList.Columns.AddRange(new ColumnHeader[] {
            systemIssuedToColumn,
            systemIssuedByColumn,
            systemExpirationColumn});
            systemCertificatesList.Location = new Point(6, 19);
            systemCertificatesList.Name = "u";
            systemCertificatesList.MultiSelect = false;
            systemCertificatesList.HideSelection = false;
            systemCertificatesList.FullRowSelect = true;
            systemCertificatesList.Size = new Size(562, 207);
            systemCertificatesList.TabIndex = 0;
            systemCertificatesList.View = View.Details;
            systemCertificatesList.Click += new EventHandler(OnCertificateListClick);
            // 
            // systemIssuedToColumn
            // 
            systemIssuedToColumn.Text = "Issued To";
            systemIssuedToColumn.Width = 204;
            // 
            // systemIssuedByColumn
            // 
            systemIssuedByColumn.Text = "Issued By";
            systemIssuedByColumn.Width = 204;
            // 
            // systemExpirationColumn
            // 
            systemExpirationColumn.Text = "Expiration Date";
            systemExpirationColumn.Width = 150;
            // 
            // systemStoreGroup
            // 
            systemStoreGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            systemStoreGroup.Controls.Add(systemStoreComboBox);
            systemStoreGroup.Location = new Point(3, 3);
            systemStoreGroup.Name = "s";
            systemStoreGroup.Size = new Size(574, 46);
            systemStoreGroup.TabIndex = 0;
            systemStoreGroup.TabStop = false;
            systemStoreGroup.Text = "Store";
            // 
            // systemStoreComboBox
            // 
            systemStoreComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            systemStoreComboBox.Location = new Point(6, 19);
            systemStoreComboBox.Name = "F";
            systemStoreComboBox.Size = new Size(562, 21);
            systemStoreComboBox.TabIndex = 0;
            systemStoreComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            systemStoreComboBox.SelectedIndexChanged += new EventHandler(OnSystemStoreChanged);
            // 
            // pfxStoreTab
            // 
            pfxStoreTab.Controls.Add(pfxCertificatesGroup);
            pfxStoreTab.Controls.Add(pfxFileGroup);
            pfxStoreTab.Location = new Point(4, 22);
            pfxStoreTab.Name = "b";
            pfxStoreTab.Size = new Size(580, 290);
            pfxStoreTab.TabIndex = 2;
            pfxStoreTab.Text = "PFX Store";
            // 
            // userStoreTab
            // 
            userStoreTab.Controls.Add(userAccountGroup);
            userStoreTab.Controls.Add(userCertificatesGroup);
            userStoreTab.Controls.Add(userStoreGroup);
            userStoreTab.Location = new Point(4, 22);
            userStoreTab.Name = "D";
            userStoreTab.Size = new Size(580, 290);
            userStoreTab.TabIndex = 1;
            userStoreTab.Text = "User Store";
            // 
            // userAccountGroup
            // 
            userAccountGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            userAccountGroup.Controls.Add(userAccountLabel);
            userAccountGroup.Controls.Add(changeUserButton);
            userAccountGroup.Location = new Point(329, 3);
            userAccountGroup.Name = "cO";
            userAccountGroup.Size = new Size(248, 46);
            userAccountGroup.TabIndex = 1;
            userAccountGroup.TabStop = false;
            userAccountGroup.Text = "User Account";
            // 
            // userAccountLabel
            // 
            userAccountLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            userAccountLabel.Location = new Point(6, 22);
            userAccountLabel.Name = "cZ";
            userAccountLabel.Size = new Size(155, 18);
            userAccountLabel.TabIndex = 0;
            userAccountLabel.Text = "Current User";
            // 
            // changeUserButton
            // 
            changeUserButton.Location = new Point(167, 17);
            changeUserButton.Name = "Px";
            changeUserButton.Size = new Size(75, 23);
            changeUserButton.TabIndex = 1;
            changeUserButton.Text = "Change...";
            changeUserButton.Click += new EventHandler(OnChangeUserClick);
            // 
            // userCertificatesGroup
            // 
            userCertificatesGroup.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            userCertificatesGroup.Controls.Add(userCertificatesList);
            userCertificatesGroup.Location = new Point(3, 55);
            userCertificatesGroup.Name = "Z";
            userCertificatesGroup.Size = new Size(574, 232);
            userCertificatesGroup.TabIndex = 2;
            userCertificatesGroup.TabStop = false;
            userCertificatesGroup.Text = "Certificates";
            // 
            // userCertificatesList
            // 
            userCertificatesList.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            userCertificatesList.Columns.AddRange(new ColumnHeader[] {
            userIssuedToColumn,
            userIssuedByColumn,
            userExpirationColumn});
            userCertificatesList.Location = new Point(6, 19);
            userCertificatesList.Name = "cx";
            userCertificatesList.MultiSelect = false;
            userCertificatesList.HideSelection = false;
            userCertificatesList.FullRowSelect = true;
            userCertificatesList.Size = new Size(562, 207);
            userCertificatesList.TabIndex = 0;
            userCertificatesList.View = View.Details;
            userCertificatesList.Click += new EventHandler(OnCertificateListClick);
            // 
            // userIssuedToColumn
            // 
            userIssuedToColumn.Text = "Issued To";
            userIssuedToColumn.Width = 204;
            // 
            // userIssuedByColumn
            // 
            userIssuedByColumn.Text = "Issued By";
            userIssuedByColumn.Width = 204;
            // 
            // userExpirationColumn
            // 
            userExpirationColumn.Text = "Expiration Date";
            userExpirationColumn.Width = 150;
            // 
            // userStoreGroup
            // 
            userStoreGroup.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            userStoreGroup.Controls.Add(userStoreComboBox);
            userStoreGroup.Location = new Point(3, 3);
            userStoreGroup.Name = "cQ";
            userStoreGroup.Size = new Size(320, 46);
            userStoreGroup.TabIndex = 0;
            userStoreGroup.TabStop = false;
            userStoreGroup.Text = "Store";
            // 
            // userStoreComboBox
            // 
            userStoreComboBox.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            userStoreComboBox.Location = new Point(6, 19);
            userStoreComboBox.Name = "cV";
            userStoreComboBox.Size = new Size(308, 21);
            userStoreComboBox.TabIndex = 0;
            userStoreComboBox.SelectedIndexChanged += new EventHandler(OnUserStoreChanged);
            // 
            // pfxCertificatesGroup
            // 
            pfxCertificatesGroup.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            pfxCertificatesGroup.Controls.Add(pfxCertificatesList);
            pfxCertificatesGroup.Location = new Point(3, 83);
            pfxCertificatesGroup.Name = "cH";
            pfxCertificatesGroup.Size = new Size(574, 204);
            pfxCertificatesGroup.TabIndex = 1;
            pfxCertificatesGroup.TabStop = false;
            pfxCertificatesGroup.Text = "Certificates";
            // 
            // pfxCertificatesList
            // 
            pfxCertificatesList.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            pfxCertificatesList.Columns.AddRange(new ColumnHeader[] {
            pfxIssuedToColumn,
            pfxIssuedByColumn,
            pfxExpirationColumn});
            pfxCertificatesList.Location = new Point(6, 19);
            pfxCertificatesList.Name = "cm";
            pfxCertificatesList.MultiSelect = false;
            pfxCertificatesList.HideSelection = false;
            pfxCertificatesList.FullRowSelect = true;
            pfxCertificatesList.Size = new Size(562, 179);
            pfxCertificatesList.TabIndex = 0;
            pfxCertificatesList.View = View.Details;
            pfxCertificatesList.Click += new EventHandler(OnCertificateListClick);
            // 
            // pfxIssuedToColumn
            // 
            pfxIssuedToColumn.Text = "Issued To";
            pfxIssuedToColumn.Width = 204;
            // 
            // pfxIssuedByColumn
            // 
            pfxIssuedByColumn.Text = "Issued By";
            pfxIssuedByColumn.Width = 204;
            // 
            // pfxExpirationColumn
            // 
            pfxExpirationColumn.Text = "Expiration Date";
            pfxExpirationColumn.Width = 150;
            // 
            // pfxFileGroup
            // 
            pfxFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            pfxFileGroup.Controls.Add(pfxPasswordLabel);
            pfxFileGroup.Controls.Add(pfxFileTextBox);
            pfxFileGroup.Controls.Add(pfxPasswordTextBox);
            pfxFileGroup.Controls.Add(pfxBrowseButton);
            pfxFileGroup.Controls.Add(pfxFileLabel);
            pfxFileGroup.Controls.Add(pfxOpenButton);
            pfxFileGroup.Location = new Point(3, 3);
            pfxFileGroup.Name = "ck";
            pfxFileGroup.Size = new Size(574, 74);
            pfxFileGroup.TabIndex = 0;
            pfxFileGroup.TabStop = false;
            pfxFileGroup.Text = "PFX File";
            // 
            // pfxPasswordLabel
            // 
            pfxPasswordLabel.Location = new Point(6, 50);
            pfxPasswordLabel.Name = "Pc";
            pfxPasswordLabel.Size = new Size(120, 13);
            pfxPasswordLabel.TabIndex = 3;
            pfxPasswordLabel.Text = "Password (Optional):";
            // 
            // pfxFileTextBox
            // 
            pfxFileTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            pfxFileTextBox.Location = new Point(132, 18);
            pfxFileTextBox.Name = "cw";
            pfxFileTextBox.Size = new Size(355, 20);
            pfxFileTextBox.TabIndex = 1;
            // 
            // pfxPasswordTextBox
            // 
            pfxPasswordTextBox.Location = new Point(132, 47);
            pfxPasswordTextBox.Name = "PP";
            pfxPasswordTextBox.PasswordChar = '*';
            pfxPasswordTextBox.Size = new Size(200, 20);
            pfxPasswordTextBox.TabIndex = 4;
            // 
            // pfxBrowseButton
            // 
            pfxBrowseButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            pfxBrowseButton.Location = new Point(493, 16);
            pfxBrowseButton.Name = "cD";
            pfxBrowseButton.Size = new Size(75, 23);
            pfxBrowseButton.TabIndex = 2;
            pfxBrowseButton.Text = "Browse...";
            pfxBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // pfxFileLabel
            // 
            pfxFileLabel.Location = new Point(6, 21);
            pfxFileLabel.Name = "PL";
            pfxFileLabel.Size = new Size(120, 13);
            pfxFileLabel.TabIndex = 0;
            pfxFileLabel.Text = "PFX File Location:";
            // 
            // pfxOpenButton
            // 
            pfxOpenButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            pfxOpenButton.Location = new Point(493, 45);
            pfxOpenButton.Name = "cA";
            pfxOpenButton.Size = new Size(75, 23);
            pfxOpenButton.TabIndex = 5;
            pfxOpenButton.Text = "Open";
            pfxOpenButton.Click += new EventHandler(OnOpenClick);
            // 
            // pemTab
            // 
            pemTab.Controls.Add(pemFileGroup);
            pemTab.Controls.Add(pemKeyGroup);
            pemTab.Location = new Point(4, 22);
            pemTab.Name = "t";
            pemTab.Size = new Size(580, 290);
            pemTab.TabIndex = 3;
            pemTab.Text = "PEM";
            // 
            // pemFileGroup
            // 
            pemFileGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            pemFileGroup.Controls.Add(pemPasswordLabel);
            pemFileGroup.Controls.Add(pemPasswordTextBox);
            pemFileGroup.Controls.Add(pemFileLabel);
            pemFileGroup.Controls.Add(pemOpenButton);
            pemFileGroup.Controls.Add(pemFileTextBox);
            pemFileGroup.Controls.Add(pemBrowseButton);
            pemFileGroup.Location = new Point(3, 3);
            pemFileGroup.Name = "PQ";
            pemFileGroup.Size = new Size(574, 74);
            pemFileGroup.TabIndex = 0;
            pemFileGroup.TabStop = false;
            pemFileGroup.Text = "PEM File";
            // 
            // pemPasswordLabel
            // 
            pemPasswordLabel.Location = new Point(6, 50);
            pemPasswordLabel.Name = "PV";
            pemPasswordLabel.Size = new Size(120, 13);
            pemPasswordLabel.TabIndex = 3;
            pemPasswordLabel.Text = "Password (Optional):";
            // 
            // pemPasswordTextBox
            // 
            pemPasswordTextBox.Location = new Point(132, 47);
            pemPasswordTextBox.Name = "PO";
            pemPasswordTextBox.PasswordChar = '*';
            pemPasswordTextBox.Size = new Size(200, 20);
            pemPasswordTextBox.TabIndex = 4;
            // 
            // pemFileLabel
            // 
            pemFileLabel.Location = new Point(6, 21);
            pemFileLabel.Name = "PH";
            pemFileLabel.Size = new Size(120, 13);
            pemFileLabel.TabIndex = 0;
            pemFileLabel.Text = "PEM File Location:";
            // 
            // pemOpenButton
            // 
            pemOpenButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            pemOpenButton.Location = new Point(493, 45);
            pemOpenButton.Name = "bPEMOpen";
            pemOpenButton.Size = new Size(75, 23);
            pemOpenButton.TabIndex = 5;
            pemOpenButton.Text = "Open";
            pemOpenButton.Click += new EventHandler(OnOpenClick);
            // 
            // pemFileTextBox
            // 
            pemFileTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            pemFileTextBox.Location = new Point(132, 18);
            pemFileTextBox.Name = "PI";
            pemFileTextBox.Size = new Size(355, 20);
            pemFileTextBox.TabIndex = 1;
            // 
            // pemBrowseButton
            // 
            pemBrowseButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            pemBrowseButton.Location = new Point(493, 16);
            pemBrowseButton.Name = "bPEMBrowse";
            pemBrowseButton.Size = new Size(75, 23);
            pemBrowseButton.TabIndex = 2;
            pemBrowseButton.Text = "Browse...";
            pemBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // pemKeyGroup
            // 
            pemKeyGroup.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            pemKeyGroup.Controls.Add(pemKeyTextBox);
            pemKeyGroup.Location = new Point(3, 83);
            pemKeyGroup.Name = "cb";
            pemKeyGroup.Size = new Size(574, 204);
            pemKeyGroup.TabIndex = 1;
            pemKeyGroup.TabStop = false;
            pemKeyGroup.Text = "PEM-Encoded Key";
            // 
            // pemKeyTextBox
            // 
            pemKeyTextBox.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            pemKeyTextBox.Font = new Font("Courier New", 8.25F);
            pemKeyTextBox.Location = new Point(6, 19);
            pemKeyTextBox.Multiline = true;
            pemKeyTextBox.Name = "ct";
            pemKeyTextBox.ScrollBars = ScrollBars.Both;
            pemKeyTextBox.Size = new Size(562, 179);
            pemKeyTextBox.TabIndex = 0;
            // 
            // publicKeyTab
            // 
            publicKeyTab.Controls.Add(publicKeyDataGroup);
            publicKeyTab.Controls.Add(publicKeyGroup);
            publicKeyTab.Location = new Point(4, 22);
            publicKeyTab.Name = "w";
            publicKeyTab.Size = new Size(580, 290);
            publicKeyTab.TabIndex = 4;
            publicKeyTab.Text = "Public Key / Certificate";
            // 
            // publicKeyDataGroup
            // 
            publicKeyDataGroup.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            publicKeyDataGroup.Controls.Add(publicKeyDataTextBox);
            publicKeyDataGroup.Location = new Point(3, 55);
            publicKeyDataGroup.Name = "cs";
            publicKeyDataGroup.Size = new Size(574, 232);
            publicKeyDataGroup.TabIndex = 1;
            publicKeyDataGroup.TabStop = false;
            publicKeyDataGroup.Text = "Public Key Data";
            // 
            // publicKeyDataTextBox
            // 
            publicKeyDataTextBox.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            publicKeyDataTextBox.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            publicKeyDataTextBox.Location = new Point(6, 19);
            publicKeyDataTextBox.Multiline = true;
            publicKeyDataTextBox.Name = "cJ";
            publicKeyDataTextBox.ScrollBars = ScrollBars.Both;
            publicKeyDataTextBox.Size = new Size(562, 207);
            publicKeyDataTextBox.TabIndex = 0;
            publicKeyDataTextBox.ModifiedChanged += new EventHandler(OnPublicKeyDataChanged);
            // 
            // publicKeyGroup
            // 
            publicKeyGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            publicKeyGroup.Controls.Add(publicKeyOpenButton);
            publicKeyGroup.Controls.Add(publicKeyFileTextBox);
            publicKeyGroup.Controls.Add(publicKeyBrowseButton);
            publicKeyGroup.Location = new Point(3, 3);
            publicKeyGroup.Name = "cF";
            publicKeyGroup.Size = new Size(574, 46);
            publicKeyGroup.TabIndex = 0;
            publicKeyGroup.TabStop = false;
            publicKeyGroup.Text = "Public Key";
            // 
            // publicKeyOpenButton
            // 
            publicKeyOpenButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            publicKeyOpenButton.Location = new Point(493, 17);
            publicKeyOpenButton.Name = "cu";
            publicKeyOpenButton.Size = new Size(75, 23);
            publicKeyOpenButton.TabIndex = 2;
            publicKeyOpenButton.Text = "Open";
            publicKeyOpenButton.Click += new EventHandler(OnOpenClick);
            // 
            // publicKeyFileTextBox
            // 
            publicKeyFileTextBox.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            publicKeyFileTextBox.Location = new Point(6, 19);
            publicKeyFileTextBox.Name = "ce";
            publicKeyFileTextBox.Size = new Size(400, 20);
            publicKeyFileTextBox.TabIndex = 0;
            // 
            // publicKeyBrowseButton
            // 
            publicKeyBrowseButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            publicKeyBrowseButton.Location = new Point(412, 17);
            publicKeyBrowseButton.Name = "cr";
            publicKeyBrowseButton.Size = new Size(75, 23);
            publicKeyBrowseButton.TabIndex = 1;
            publicKeyBrowseButton.Text = "Browse...";
            publicKeyBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // sshPublicKeyTab
            // 
            sshPublicKeyTab.Controls.Add(sshPublicKeyGroup);
            sshPublicKeyTab.Controls.Add(sshPublicKeyDataGroup);
            sshPublicKeyTab.Location = new Point(4, 22);
            sshPublicKeyTab.Name = "A";
            sshPublicKeyTab.Size = new Size(580, 290);
            sshPublicKeyTab.TabIndex = 5;
            sshPublicKeyTab.Text = "SSH Public Key";
            // 
            // sshPublicKeyDataGroup
            // 
            sshPublicKeyDataGroup.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            sshPublicKeyDataGroup.Controls.Add(sshPublicKeyDataTextBox);
            sshPublicKeyDataGroup.Location = new Point(3, 55);
            sshPublicKeyDataGroup.Name = "Pg";
            sshPublicKeyDataGroup.Size = new Size(574, 232);
            sshPublicKeyDataGroup.TabIndex = 1;
            sshPublicKeyDataGroup.TabStop = false;
            sshPublicKeyDataGroup.Text = "SSH Public Key Data";
            // 
            // sshPublicKeyDataTextBox
            // 
            sshPublicKeyDataTextBox.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            sshPublicKeyDataTextBox.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            sshPublicKeyDataTextBox.Location = new Point(6, 19);
            sshPublicKeyDataTextBox.Multiline = true;
            sshPublicKeyDataTextBox.Name = "Pk";
            sshPublicKeyDataTextBox.ScrollBars = ScrollBars.Both;
            sshPublicKeyDataTextBox.Size = new Size(562, 207);
            sshPublicKeyDataTextBox.TabIndex = 0;
            sshPublicKeyDataTextBox.ModifiedChanged += new EventHandler(OnSshPublicKeyDataChanged);
            // 
            // sshPublicKeyGroup
            // 
            sshPublicKeyGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            sshPublicKeyGroup.Controls.Add(sshOpenButton);
            sshPublicKeyGroup.Controls.Add(sshFileTextBox);
            sshPublicKeyGroup.Controls.Add(sshBrowseButton);
            sshPublicKeyGroup.Location = new Point(3, 3);
            sshPublicKeyGroup.Name = "PD";
            sshPublicKeyGroup.Size = new Size(574, 46);
            sshPublicKeyGroup.TabIndex = 0;
            sshPublicKeyGroup.TabStop = false;
            sshPublicKeyGroup.Text = "SSH Public Key";
            // 
            // sshOpenButton
            // 
            sshOpenButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            sshOpenButton.Location = new Point(493, 17);
            sshOpenButton.Name = "Pb";
            sshOpenButton.Size = new Size(75, 23);
            sshOpenButton.TabIndex = 2;
            sshOpenButton.Text = "Open";
            sshOpenButton.Click += new EventHandler(OnOpenClick);
            // 
            // sshFileTextBox
            // 
            sshFileTextBox.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right));
            sshFileTextBox.Location = new Point(6, 19);
            sshFileTextBox.Name = "Pw";
            sshFileTextBox.Size = new Size(400, 20);
            sshFileTextBox.TabIndex = 0;
            // 
            // sshBrowseButton
            // 
            sshBrowseButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            sshBrowseButton.Location = new Point(412, 17);
            sshBrowseButton.Name = "Pt";
            sshBrowseButton.Size = new Size(75, 23);
            sshBrowseButton.TabIndex = 1;
            sshBrowseButton.Text = "Browse...";
            sshBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // CertificateSelectorForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(612, 369);
            Controls.Add(tabControl);
            Controls.Add(okButton);
            Controls.Add(createCertificateButton);
            Controls.Add(clearButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "CertificateSelectorForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Select a Public Key or Certificate";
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
            sshPublicKeyDataGroup.ResumeLayout(false);
            sshPublicKeyDataGroup.PerformLayout();
            sshPublicKeyGroup.ResumeLayout(false);
            sshPublicKeyGroup.PerformLayout();
            ResumeLayout(false);
        }

        private void OnClearClick(object sender, EventArgs e) {
            systemCertificatesList.SelectedItems.Clear();
            userCertificatesList.SelectedItems.Clear();
            pfxCertificatesList.SelectedItems.Clear();
            selectedCertificate = null;
            clearButton.Enabled = false;
        }

        /// <summary>
        /// Runs on every tab switch. Store names are reloaded each time, and OK stays disabled
        /// until something on the new tab is picked. The create button is shown only on the system
        /// store tab, whose combo box names the target store.
        /// </summary>
        private void OnTabChanged(object sender, EventArgs e) {
            okButton.Enabled = false;
            createCertificateButton.Visible = false;

            if (tabControl.SelectedTab == systemStoreTab) {
                createCertificateButton.Visible = true;
                LoadStoreNames(1, systemStoreComboBox);
            } else if (tabControl.SelectedTab == userStoreTab) {
                LoadUserStore();
            }
        }

        /// <summary>
        /// The manager's other fuS callbacks V, Z and Qb are accepted and ignored.
        /// </summary>
        void fuS.V(byte[] data, string name, string value, string description, int code, int flags) {
        }

        /// <summary>
        /// The fCB is built from the manager's current v, L and P values plus the subject; encoded,
        /// issuer and expiration are not stored. Example: in private-key mode an entry with
        /// hasPrivateKey false is skipped.
        /// </summary>
        void fuS.G(byte[] encoded, string subject, string issuer, string expiration, bool hasPrivateKey) {
            if (!privateKeyMode || hasPrivateKey) {
                certificates.Add(new fCB(certificateManager.v(), certificateManager.L(), certificateManager.P(), subject));
            }
        }

        void fuS.Z(string name, int code, string value, int flags) {
        }

        void fuS.Qb(int code, string message) {
        }

        void fuS.uV(string storeName) {
            storeNames.Add(storeName);
        }

        protected fCB kY() {
            return selectedCertificate;
        }

        /// <summary>
        /// The switch on n() maps stored kinds to tabs: 0 user store, 1 system store, 2 PFX, 6 PEM,
        /// 8 and 9 public key, 10 SSH. Any other value leaves the current tab. Any exception along
        /// the way is shown in a message box, not thrown.
        /// </summary>
        protected void kU(fCB certificate) {
            try {
                if (certificate != null) {
                    switch (certificate.n()) {
                    case 0:
                        tabControl.SelectedTab = userStoreTab;
                        break;
                    case 1:
                        tabControl.SelectedTab = systemStoreTab;
                        break;
                    case 2:
                        tabControl.SelectedTab = pfxStoreTab;
                        break;
                    case 6:
                        tabControl.SelectedTab = pemTab;
                        break;
                    case 8:
                    case 9:
                        tabControl.SelectedTab = publicKeyTab;
                        break;
                    case 10:
                        tabControl.SelectedTab = sshPublicKeyTab;
                        break;
                    }
                } else {
                    tabControl.SelectedTab = systemStoreTab;
                }

                // The tab must be loaded before the second switch, because that switch picks store
                // names in combo boxes that this call refills.
                OnTabChanged(null, null);

                if (certificate != null) {
                    switch (certificate.n()) {
                    case 0:
                        userStoreComboBox.SelectedItem = BoE.n(certificate.w());
                        SelectCertificate(userCertificatesList, certificate);
                        break;
                    case 1:
                        systemStoreComboBox.SelectedItem = BoE.n(certificate.w());
                        SelectCertificate(systemCertificatesList, certificate);
                        break;
                    case 2:
                        // A PFX entry has no combo box, so the file is reopened with its stored
                        // password and listed again before the entry can be selected.
                        pfxFileTextBox.Text = BoE.n(certificate.w());
                        pfxPasswordTextBox.Text = certificate.k();
                        OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                        ListCertificates(pfxCertificatesList);
                        SelectCertificate(pfxCertificatesList, certificate);
                        break;
                    case 6:
                        ShowPemKey(certificate);
                        break;
                    case 8:
                    case 9:
                        ShowPublicKey(certificate);
                        break;
                    case 10:
                        ShowSshPublicKey(certificate);
                        break;
                    }
                }
            } catch (Exception e) {
                MessageBox.Show(this, e.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The label shows the process's Environment domain and user name, with no backslash when
        /// the domain is empty. It is not read from the userSwitcher.
        /// </summary>
        private void LoadUserStore() {
            String sDomainName = Environment.UserDomainName;
            String sUserName = Environment.UserName;

            if (sDomainName.Length > 0) {
                userAccountLabel.Text = sDomainName + "\\" + sUserName;
            } else {
                userAccountLabel.Text = sUserName;
            }

            LoadStoreNames(0, userStoreComboBox);
        }

        /// <summary>
        /// Type 0 asks the manager's x for names and type 1 asks its e; other types add none.
        /// Setting SelectedIndex to 0 on the emptied combo raises SelectedIndexChanged, which opens
        /// the first store and fills its certificate list.
        /// </summary>
        private void LoadStoreNames(int storeType, ComboBox comboBox) {
            storeNames.Clear();
            comboBox.Items.Clear();
            certificateManager.U(storeType);

            switch (storeType) {
            case 0:
                certificateManager.x();
                break;
            case 1:
                certificateManager.e();
                break;
            }

            foreach (String name in storeNames) {
                comboBox.Items.Add(name);
            }

            if (comboBox.Items.Count > 0) {
                comboBox.SelectedIndex = 0;
            }

            storeNames.Clear();
        }

        /// <summary>
        /// Store type, then password, then store name are passed to the manager in that order; the
        /// system and user store handlers pass an empty password.
        /// </summary>
        private void OpenStore(int storeType, String store, String password) {
            certificateManager.U(storeType);
            certificateManager.k(password);
            certificateManager.f(BoE.bH(store));
        }

        private void OnUserStoreChanged(System.Object sender, System.EventArgs e) {
            OpenStore(0, (String)(((ComboBox)sender).SelectedItem), "");
            ListCertificates(userCertificatesList);
        }

        private void OnSystemStoreChanged(System.Object sender, System.EventArgs e) {
            OpenStore(1, (String)(((ComboBox)sender).SelectedItem), "");
            ListCertificates(systemCertificatesList);
        }

        private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;

        /// <summary>
        /// The previous rows and entries are dropped, then o() refills certificates through the G
        /// callback. Each row keeps its fCB in Tag so that clicks and SelectCertificate can get it
        /// back. The first row is selected, which enables OK.
        /// </summary>
        private void ListCertificates(ListView listView) {
            listView.Items.Clear();
            listView.Focus();
            certificates.Clear();
            certificateManager.o();

            foreach (fCB certificate in certificates) {
                ListViewItem item = new ListViewItem();
                item.Text = certificate.Ds();
                item.SubItems.Add(certificate.Du());
                item.SubItems.Add(FormatDate(certificate.Dr()));
                item.Tag = certificate;
                listView.Items.Add(item);
            }

            certificates.Clear();

            if (listView.Items.Count > 0) {
                SelectCertificate(listView, (fCB)listView.Items[0].Tag);
            }
        }

        /// <summary>
        /// Besides recording the choice, this hands it to the manager through M. Clicks that leave
        /// nothing selected change nothing.
        /// </summary>
        private void OnCertificateListClick(object sender, EventArgs e) {
            ListView listView = (sender as ListView);

            if (listView != null && listView.SelectedItems.Count > 0) {
                selectedCertificate = (fCB)(listView.SelectedItems[0].Tag);
                certificateManager.M(selectedCertificate);
                clearButton.Enabled = okButton.Enabled = true;
            }
        }

        /// <summary>
        /// Rows are matched on Ds() through BoE.QJ. The loop does not stop at a match; with
        /// MultiSelect off, a later match replaces an earlier one, and selectedCertificate ends as
        /// the last match. With no match, the selection and buttons stay as they were.
        /// </summary>
        private void SelectCertificate(ListView listView, fCB certificate) {
            listView.SelectedItems.Clear();
            listView.Focus();

            foreach (ListViewItem item in listView.Items) {
                fCB itemCertificate = (fCB)item.Tag;

                if (BoE.QJ(certificate.Ds(), itemCertificate.Ds())) {
                    item.Selected = true;
                    item.Focused = true;
                    selectedCertificate = itemCertificate;
                    clearButton.Enabled = okButton.Enabled = true;
                }
            }
        }

        private void OnBrowseClick(object sender, EventArgs e) {
            if (sender == pfxBrowseButton) {
                BrowseForFile(pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
            } else if (sender == publicKeyBrowseButton) {
                BrowseForFile(publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
            } else if (sender == sshBrowseButton) {
                BrowseForFile(sshFileTextBox, "SSH Public Key Files (*)|*");
            } else if (privateKeyMode) {
                BrowseForFile(pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
            } else {
                BrowseForFile(pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
            }
        }

        /// <summary>
        /// An "All Files" choice is always appended to the filter. Cancelling the dialog leaves the
        /// target text unchanged.
        /// </summary>
        private void BrowseForFile(TextBox target, string filter) {
            openFileDialog.Filter = (filter + "|All Files (*.*)|*.*");

            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                target.Text = openFileDialog.FileName;
            }
        }

        private void ShowPemKey(fCB certificate) {
            pemFileTextBox.Text = BoE.n(certificate.w());
            pemPasswordTextBox.Text = certificate.k();
            String pemText = certificate.Dp();
            // The key box shows Dp(), then Dc() through BoE.n on a new line when that part is not
            // empty.
            pemKeyTextBox.Text = certificate.Dp();
            String encoded = BoE.n(certificate.Dc());

            if (encoded.Length > 0) {
                pemKeyTextBox.Text += ("\r\n" + encoded);
            }

            selectedCertificate = certificate;
            clearButton.Enabled = okButton.Enabled = true;
        }

        private void OnPublicKeyDataChanged(System.Object sender, System.EventArgs e) {
            // ModifiedChanged fires when Modified turns false as well as when it turns true. This
            // check skips the event raised when ShowPublicKey resets the flag. Resetting it after
            // a parse error lets the next edit trigger a new parse.
            if (publicKeyDataTextBox.Modified) {
                try {
                    String text = publicKeyDataTextBox.Text;

                    if (text.Length == 0) {
                        // An emptied text box clears the selection and disables OK and Clear.
                        ShowPublicKey(null);
                    } else {
                        ShowPublicKey(new fCB(BoE.bH(text)));
                    }
                } catch (Exception x) {
                    MessageBox.Show(this, x.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    publicKeyDataTextBox.Modified = false;
                }
            }
        }

        private void ShowPublicKey(fCB certificate) {
            if (certificate != null) {
                // Kind 8 shows its file name and the Dc() data. Any other kind, such as 9 from
                // typed data, clears the file box and shows w() as the data.
                if (certificate.n() == 8) {
                    publicKeyFileTextBox.Text = BoE.n(certificate.w());
                    publicKeyDataTextBox.Text = BoE.n(certificate.Dc());
                } else {
                    publicKeyFileTextBox.Text = "";
                    publicKeyDataTextBox.Text = BoE.n(certificate.w());
                }

                clearButton.Enabled = okButton.Enabled = true;
            } else {
                clearButton.Enabled = okButton.Enabled = false;
            }

            publicKeyDataTextBox.Modified = false;
            selectedCertificate = certificate;
        }

        private void OnSshPublicKeyDataChanged(System.Object sender, System.EventArgs e) {
            // Same guard as the public key box: only user edits, which set Modified, lead to a
            // parse, and typed text becomes a kind 10 fCB.
            if (sshPublicKeyDataTextBox.Modified) {
                try {
                    string text = sshPublicKeyDataTextBox.Text;

                    if (text.Length == 0) {
                        ShowSshPublicKey(null);
                    } else {
                        ShowSshPublicKey(new fCB(10, BoE.bH(text), "", "*"));
                    }
                } catch (Exception x) {
                    MessageBox.Show(this, x.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    sshPublicKeyDataTextBox.Modified = false;
                }
            }
        }

        private void ShowSshPublicKey(fCB certificate) {
            if (certificate != null) {
                sshPublicKeyDataTextBox.Text = BoE.n(certificate.Dc());
                clearButton.Enabled = okButton.Enabled = true;
            } else {
                clearButton.Enabled = okButton.Enabled = false;
            }

            sshPublicKeyDataTextBox.Modified = false;
            selectedCertificate = certificate;
        }

        /// <summary>
        /// Each Open button builds or loads its own kind: PFX lists the file's store, PEM is kind
        /// 6, a certificate file goes through the one-argument fCB constructor, and SSH is kind 10.
        /// A failure only shows a message box.
        /// </summary>
        private void OnOpenClick(System.Object sender, System.EventArgs e) {
            try {
                if (sender == pfxOpenButton) {
                    OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                    ListCertificates(pfxCertificatesList);
                } else if (sender == pemOpenButton) {
                    ShowPemKey(new fCB(6, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));
                } else if (sender == publicKeyOpenButton) {
                    ShowPublicKey(new fCB(publicKeyFileTextBox.Text));
                } else if (sender == sshOpenButton) {
                    ShowSshPublicKey(new fCB(10, sshFileTextBox.Text, "", "*"));
                }
            } catch (Exception x) {
                MessageBox.Show(this, x.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void OnChangeUserClick(object sender, EventArgs e) {
            try {
                fQu userDialog = new fQu();

                if (userDialog.ShowDialog(this) == DialogResult.OK) {
                    // The dialog's c and w values go to the userSwitcher, then the account label
                    // and user store names are reloaded.
                    userSwitcher.s(userDialog.c(), userDialog.w());
                    LoadUserStore();
                }
            } catch (Exception x) {
                MessageBox.Show(this, x.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void OnCreateCertificateClick(object sender, EventArgs e) {
            // Windows versions with a major number of 5 or less only get a message pointing at
            // makecert.
            if (Environment.OSVersion.Version.Major <= 5) {
                MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
            } else {
                try {
                fQV certificateCreator = new fQV(null, new object());
                certificateCreator.s("UsePlatformSecurityAPI=false");
                certificateCreator.M(new fCB());
                // The EKU added is 1.3.6.1.5.5.7.3.1, the TLS server authentication purpose.
                certificateCreator.B().o("1.3.6.1.5.5.7.3.1");
                certificateCreator.U(1);
                // The target name comes from the system store combo, matching the store type 1 set
                // above, and the result is listed in the system tab.
                certificateCreator.f(BoE.bk((String)(systemStoreComboBox.SelectedItem)));
                certificateCreator.i(1825);
                certificateCreator.NM("sha256");
                byte[] serialBytes = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                    rng.GetBytes(serialBytes);
                }
                // Masking with int.MaxValue clears the sign bit, so the serial falls between 0 and
                // 2147483647. Example: bytes FF FF FF FF give -1, and -1 & 0x7FFFFFFF gives
                // 2147483647.
                certificateCreator.c("CN=ContosoServer", BitConverter.ToInt32(serialBytes, 0) & int.MaxValue);
                certificateCreator.s("UsePlatformSecurityAPI=true");
                // The system list is refilled so the new certificate shows up, then
                // SelectCertificate looks for a row whose Ds() matches the creator's B().
                ListCertificates(systemCertificatesList);

                if (systemCertificatesList.Items.Count > 0) {
                    SelectCertificate(systemCertificatesList, certificateCreator.B());
                }
                } catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
    }
}
