/*
 * A dialog that lets the user pick a certificate or key from one of up to six tab pages: system
 * store, user store, PFX file, PEM file, public key or certificate file, and SSH public key. One
 * shared CertificateCreator does the loading; it is handed this form as its sink, so its callbacks
 * fill the storeNames and entries lists that LoadStores and LoadCertificates read right after each
 * call. Choosing a tab loads the store names, and choosing a store lists its certificates. Every
 * path ends by setting selectedEntry and enabling OK and Clear. The constructor's mode decides
 * which tabs exist and whether only entries reported with a private key are kept.
 */
namespace App.Labels {
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.Windows.Forms;


    /// <summary>
    /// Implements ICertificateSink so the shared creator can report store names and certificates
    /// back to this form while a load call is running.
    /// </summary>
    internal class CertificateSelectorForm : Form, ICertificateSink {
        /// <summary>
        /// The current choice, read through GetSelectedEntry. It is set by a list click, by
        /// SelectCertificate and by the Show methods, and is null after Clear.
        /// </summary>
        private CertificateEntry selectedEntry = null;
        /// <summary>
        /// Built in the constructor with this form in both arguments; OpenStore, LoadStores and
        /// LoadCertificates all reuse this one instance.
        /// </summary>
        private CertificateCreator certificateCreator = null;
        private UserAccountManager userAccountManager = null;

        /// <summary>
        /// Filled by the B callback during Up() in LoadCertificates, which empties it before and
        /// after, so it only ever holds the results of one load.
        /// </summary>
        private ArrayList entries = new ArrayList();
        /// <summary>
        /// Filled by the Ev callback during LoadStores, which empties it before and after use.
        /// </summary>
        private ArrayList storeNames = new ArrayList();

        /// <summary>
        /// True for any mode other than 1; it makes the B callback drop entries reported without a
        /// private key and picks the PEM browse filter.
        /// </summary>
        private bool selectPrivateKey = false;

        /// <summary>
        /// The invariant culture lets the "MMM" month abbreviation parse the same way whatever the
        /// user's culture is.
        /// </summary>
        private static IFormatProvider FormatProvider =
            CultureInfo.InvariantCulture;

        /// <summary>
        /// Parses the exact layout "dd-MMM-yyyy HH:mm:ss" and reformats it as a short date in the
        /// current culture, e.g. "05-Mar-2030 14:00:00" becomes "3/5/2030" under en-US. A value in
        /// any other layout throws FormatException.
        /// </summary>
        private static string FormatExpirationDate(string value) {
            string result =
                DateTime.ParseExact(value,
                    "dd-MMM-yyyy HH:mm:ss",
                    FormatProvider
                ).ToShortDateString();

            return result;
        }

        /// <summary>
        /// Mode 1 is the public key selector with all six tabs.
        /// </summary>
        public CertificateSelectorForm() : this(1) {}
        /// <summary>
        /// Any mode other than 1 removes the public key and SSH tabs; mode 3 also removes the PEM,
        /// PFX and user store tabs, leaving only the system store.
        /// </summary>
        public CertificateSelectorForm(int mode) {
            selectPrivateKey = (mode != 1);

            InitializeComponent();

            certificateCreator = new CertificateCreator(this, this);
            this.userAccountManager = new UserAccountManager();

            if (selectPrivateKey) {
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";

                tabControl.TabPages.Remove(this.publicKeyTab);
                tabControl.TabPages.Remove(sshTab);

                if(mode == 3){
                    tabControl. TabPages.Remove(this.pemTab);
                    tabControl.TabPages.Remove(this.pfxStoreTab);
                    tabControl.TabPages.Remove(userStoreTab);
                }

                // Private key modes start on the system store tab, which is the only tab every
                // mode keeps.
                tabControl.SelectedTab = this.systemStoreTab;
            }
            else {
                tabControl.SelectedTab = userStoreTab;
            }
            // Called directly because the system tab already sits at index 0, so selecting it may
            // raise no change event; without this call no stores would be loaded at start.
            OnSelectedTabChanged(null, null);
        }

        /// <summary>
        /// Builds every control, sets the tab order as system, user, PFX, PEM, public key, SSH, and
        /// wires all the handlers. Layout stays suspended until the end so nothing is laid out
        /// halfway through. OK and Clear start disabled.
        /// </summary>
        private void InitializeComponent() {
            this.cancelButton = new Button();
            okButton = new Button();
            clearButton = new Button();
            this.createCertificateButton = new System.Windows.Forms.Button();
            openFileDialog = new System.Windows.Forms.OpenFileDialog();

            tabControl = new System.Windows.Forms.TabControl();
            userStoreTab = new System.Windows.Forms.TabPage();
            userAccountGroup = new System.Windows.Forms.GroupBox();
            this.currentUserLabel = new System.Windows.Forms.Label();
            changeUserButton = new Button();
            this.userCertificatesGroup = new System.Windows.Forms.GroupBox();
            userCertificatesList = new System.Windows.Forms.ListView();
            this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.userStoreGroup = new System.Windows.Forms.GroupBox();
            userStoreComboBox = new System.Windows.Forms.ComboBox();
            this.systemStoreTab = new System.Windows.Forms.TabPage();
            systemCertificatesGroup = new System.Windows.Forms.GroupBox();
            systemCertificatesList = new System.Windows.Forms.ListView();
            systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.storeGroup = new System.Windows.Forms.GroupBox();
            this.systemStoreComboBox = new System.Windows.Forms.ComboBox();
            this.pfxStoreTab = new System.Windows.Forms.TabPage();
            this.pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
            pfxCertificatesList = new System.Windows.Forms.ListView();
            this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxFileGroup = new System.Windows.Forms.GroupBox();
            pfxPasswordLabel = new System.Windows.Forms.Label();
            pfxFileTextBox = new System.Windows.Forms.TextBox();
            pfxPasswordTextBox = new System.Windows.Forms.TextBox();
            pfxBrowseButton = new Button();
            pfxFileLabel = new System.Windows.Forms.Label();
            pfxOpenButton = new Button();
            this.pemTab = new System.Windows.Forms.TabPage();
            pemFileGroup = new System.Windows.Forms.GroupBox();
            pemPasswordLabel = new System.Windows.Forms.Label();
            pemPasswordTextBox = new System.Windows.Forms.TextBox();
            pemFileLabel = new System.Windows.Forms.Label();
            pemOpenButton = new Button();
            pemFileTextBox = new System.Windows.Forms.TextBox();
            pemBrowseButton = new Button();
            this.pemKeyGroup = new System.Windows.Forms.GroupBox();
            this.pemKeyTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyTab = new System.Windows.Forms.TabPage();
            this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
            publicKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyFileGroup = new System.Windows.Forms.GroupBox();
            this.publicKeyOpenButton = new Button();
            this.publicKeyFileTextBox = new System.Windows.Forms.TextBox();
            publicKeyBrowseButton = new Button();
            sshTab = new System.Windows.Forms.TabPage();
            sshKeyDataGroup = new System.Windows.Forms.GroupBox();
            sshKeyDataTextBox = new System.Windows.Forms.TextBox();
            sshKeyFileGroup = new System.Windows.Forms.GroupBox();
            sshOpenButton = new Button();
            sshKeyFileTextBox = new System.Windows.Forms.TextBox();
            sshBrowseButton = new System.Windows.Forms.Button();

            tabControl.SuspendLayout();
            userStoreTab.SuspendLayout();
            userAccountGroup.SuspendLayout();
            this.userCertificatesGroup.SuspendLayout();
            this.userStoreGroup.SuspendLayout();
            this.systemStoreTab.SuspendLayout();
            systemCertificatesGroup.SuspendLayout();
            this.storeGroup.SuspendLayout();
            this.pfxStoreTab.SuspendLayout();
            this.pfxCertificatesGroup.SuspendLayout();
            this.pfxFileGroup.SuspendLayout();
            this.pemTab.SuspendLayout();
            pemFileGroup.SuspendLayout();
            this.pemKeyGroup.SuspendLayout();
            this.publicKeyTab.SuspendLayout();
            this.publicKeyDataGroup.SuspendLayout();
            this.publicKeyFileGroup.SuspendLayout();
            sshTab.SuspendLayout();
            sshKeyDataGroup.SuspendLayout();
            this.SuspendLayout();

            // bCancel
            this.cancelButton.Anchor =
                (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(525, 334);
            this.cancelButton.Name = "o";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";

            // bOK
            okButton.Anchor = 
                (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new System.Drawing.Point(444, 334);
            okButton.Name = "N";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.Enabled = false;

            // bClear
            clearButton.Anchor =
                (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            clearButton.Location = new System.Drawing.Point(12, 334);
            clearButton.Name = "s";
            clearButton.Size = new System.Drawing.Size(75, 23);
            clearButton.TabIndex = 6;
            clearButton.Text = "Clear";
            clearButton.Click += new EventHandler(OnClearClick);
            clearButton.Enabled = false;

            this.createCertificateButton.Anchor =
                (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
            this.createCertificateButton.Name = "E";
            this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
            this.createCertificateButton.TabIndex = 6;
            this.createCertificateButton.Text = "Create New Certificate";
            this.createCertificateButton.Click += new System.EventHandler(OnCreateCertificateClick);

            // tabs
            tabControl.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            tabControl.Controls.Add(this.systemStoreTab);
            tabControl.Controls.Add(userStoreTab);
            tabControl.Controls.Add(this.pfxStoreTab);
            tabControl.Controls.Add(this.pemTab);
            tabControl.Controls.Add(this.publicKeyTab);
            tabControl.Controls.Add(sshTab);
            tabControl.Location = new System.Drawing.Point(12, 12);
            tabControl.Name = "x";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new System.Drawing.Size(588, 316);
            tabControl.TabIndex = 7;
            tabControl.SelectedIndexChanged += new EventHandler(OnSelectedTabChanged);

            // System Store
            this.systemStoreTab.Controls.Add(systemCertificatesGroup);
            this.systemStoreTab.Controls.Add(this.storeGroup);
            this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
            this.systemStoreTab.Name = "p";
            this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
            this.systemStoreTab.TabIndex = 0;
            this.systemStoreTab.Text = "System Store";

            // Certificates
            systemCertificatesGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            systemCertificatesGroup.Controls.Add(systemCertificatesList);
            systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            systemCertificatesGroup.Name = "M";
            systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            systemCertificatesGroup.TabIndex = 1;
            systemCertificatesGroup.TabStop = false;
            systemCertificatesGroup.Text = "Certificates";

            // Certificates List
            systemCertificatesList.AllowColumnReorder = true;
            systemCertificatesList.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            systemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                systemIssuedToColumn, systemIssuedByColumn, systemExpirationColumn });
            systemCertificatesList.Location = new System.Drawing.Point(6, 19);
            systemCertificatesList.Name = "K";
            systemCertificatesList.MultiSelect = false;
            systemCertificatesList.HideSelection = false;
            systemCertificatesList.FullRowSelect = true;
            systemCertificatesList.Size = new System.Drawing.Size(562, 207);
            systemCertificatesList.TabIndex = 0;
            systemCertificatesList.View = System.Windows.Forms.View.Details;
            systemCertificatesList.Click += new EventHandler(OnCertificateClick);
            systemIssuedToColumn.Text = "Issued To";
            systemIssuedToColumn.Width = 204;
            systemIssuedByColumn.Text = "Issued By";
            systemIssuedByColumn.Width = 204;
            systemExpirationColumn.Text = "Expiration Date";
            systemExpirationColumn.Width = 150;

            // Store
            this.storeGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.storeGroup.Controls.Add(this.systemStoreComboBox);
            this.storeGroup.Location = new System.Drawing.Point(3, 3);
            this.storeGroup.Name = "Y";
            this.storeGroup.Size = new System.Drawing.Size(574, 46);
            this.storeGroup.TabIndex = 0;
            this.storeGroup.TabStop = false;
            this.storeGroup.Text = "Store";

            // Store List
            this.systemStoreComboBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
            this.systemStoreComboBox.Name = "U";
            this.systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
            this.systemStoreComboBox.TabIndex = 0;
            this.systemStoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.systemStoreComboBox.SelectedIndexChanged += new EventHandler(OnSystemStoreChanged);

            // User Store
            userStoreTab.Controls.Add(userAccountGroup);
            userStoreTab.Controls.Add(this.userCertificatesGroup);
            userStoreTab.Controls.Add(this.userStoreGroup);
            userStoreTab.Location = new System.Drawing.Point(4, 22);
            userStoreTab.Name = "B";
            userStoreTab.Size = new System.Drawing.Size(580, 290);
            userStoreTab.TabIndex = 1;
            userStoreTab.Text = "User Store";

            // User Account
            userAccountGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            userAccountGroup.Controls.Add(this.currentUserLabel);
            userAccountGroup.Controls.Add(changeUserButton);
            userAccountGroup.Location = new System.Drawing.Point(329, 3);
            userAccountGroup.Name = "jC";
            userAccountGroup.Size = new System.Drawing.Size(248, 46);
            userAccountGroup.TabIndex = 1;
            userAccountGroup.TabStop = false;
            userAccountGroup.Text = "User Account";
            
            // Current User
            this.currentUserLabel.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.currentUserLabel.Location = new System.Drawing.Point(6, 22);
            this.currentUserLabel.Name = "jz";
            this.currentUserLabel.Size = new System.Drawing.Size(155, 18);
            this.currentUserLabel.TabIndex = 0;
            this.currentUserLabel.Text = "Current User";

            // Change User
            changeUserButton.Location = new System.Drawing.Point(167, 17);
            changeUserButton.Name = "GA";
            changeUserButton.Size = new System.Drawing.Size(75, 23);
            changeUserButton.TabIndex = 1;
            changeUserButton.Text = "Change...";
            changeUserButton.Click += new EventHandler(OnChangeUserClick);

            // User Certificates
            this.userCertificatesGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            this.userCertificatesGroup.Controls.Add(userCertificatesList);
            this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            this.userCertificatesGroup.Name = "z";
            this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.userCertificatesGroup.TabIndex = 2;
            this.userCertificatesGroup.TabStop = false;
            this.userCertificatesGroup.Text = "Certificates";

            //Use Certificates List
            userCertificatesList.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            userCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.userIssuedToColumn, userIssuedByColumn, this.userExpirationColumn });
            userCertificatesList.Location = new System.Drawing.Point(6, 19);
            userCertificatesList.Name = "jA";
            userCertificatesList.MultiSelect = false;
            userCertificatesList.HideSelection = false;
            userCertificatesList.FullRowSelect = true;
            userCertificatesList.Size = new System.Drawing.Size(562, 207);
            userCertificatesList.TabIndex = 0;
            userCertificatesList.View = System.Windows.Forms.View.Details;
            userCertificatesList.Click += new EventHandler(OnCertificateClick);
            this.userIssuedToColumn.Text = "Issued To";
            this.userIssuedToColumn.Width = 204;
            userIssuedByColumn.Text = "Issued By";
            userIssuedByColumn.Width = 204;
            this.userExpirationColumn.Text = "Expiration Date";
            this.userExpirationColumn.Width = 150;

            // User Store
            this.userStoreGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.userStoreGroup.Controls.Add(userStoreComboBox);
            this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.userStoreGroup.Name = "jH";
            this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
            this.userStoreGroup.TabIndex = 0;
            this.userStoreGroup.TabStop = false;
            this.userStoreGroup.Text = "Store";

            // User List
            userStoreComboBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            userStoreComboBox.Location = new System.Drawing.Point(6, 19);
            userStoreComboBox.Name = "jl";
            userStoreComboBox.Size = new System.Drawing.Size(308, 21);
            userStoreComboBox.TabIndex = 0;
            userStoreComboBox.SelectedIndexChanged += new EventHandler(OnUserStoreChanged);

            // CA Store
            this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
            this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
            this.pfxStoreTab.Location = new System.Drawing.Point(4, 22);
            this.pfxStoreTab.Name = "d";
            this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
            this.pfxStoreTab.TabIndex = 2;
            this.pfxStoreTab.Text = "PFX Store";

            // CA Certificates
            this.pfxCertificatesGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            this.pfxCertificatesGroup.Controls.Add(pfxCertificatesList); this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
            this.pfxCertificatesGroup.Name = "jo";
            this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
            this.pfxCertificatesGroup.TabIndex = 1;
            this.pfxCertificatesGroup.TabStop = false;
            this.pfxCertificatesGroup.Text = "Certificates";

            // CA Certificates List
            pfxCertificatesList.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            pfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.pfxIssuedToColumn, this.pfxIssuedByColumn, this.pfxExpirationColumn });
            pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
            pfxCertificatesList.Name = "jN";
            pfxCertificatesList.MultiSelect = false;
            pfxCertificatesList.HideSelection = false;
            pfxCertificatesList.FullRowSelect = true;
            pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
            pfxCertificatesList.TabIndex = 0;
            pfxCertificatesList.View = System.Windows.Forms.View.Details;
            pfxCertificatesList.Click += new EventHandler(OnCertificateClick);
            this.pfxIssuedToColumn.Text = "Issued To";
            this.pfxIssuedToColumn.Width = 204;
            this.pfxIssuedByColumn.Text = "Issued By";
            this.pfxIssuedByColumn.Width = 204;
            this.pfxExpirationColumn.Text = "Expiration Date";
            this.pfxExpirationColumn.Width = 150;

            // CA File
            this.pfxFileGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.pfxFileGroup.Controls.Add(pfxPasswordLabel);
            this.pfxFileGroup.Controls.Add(pfxFileTextBox);
            this.pfxFileGroup.Controls.Add(pfxPasswordTextBox);
            this.pfxFileGroup.Controls.Add(pfxBrowseButton);
            this.pfxFileGroup.Controls.Add(pfxFileLabel);
            this.pfxFileGroup.Controls.Add(pfxOpenButton);
            this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
            this.pfxFileGroup.Name = "jp";
            this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
            this.pfxFileGroup.TabIndex = 0;
            this.pfxFileGroup.TabStop = false;
            this.pfxFileGroup.Text = "PFX File";

            // Password
            pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
            pfxPasswordLabel.Name = "Gj";
            pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
            pfxPasswordLabel.TabIndex = 3;
            pfxPasswordLabel.Text = "Password (Optional):";

            // CA File Location
            this.pfxFileTextBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
            this.pfxFileTextBox.Name = "jF";
            this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
            this.pfxFileTextBox.TabIndex = 1;

            // Passphrase
            pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
            pfxPasswordTextBox.Name = "GG";
            pfxPasswordTextBox.PasswordChar = '*';
            pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            pfxPasswordTextBox.TabIndex = 4;

            // CA Browse
            pfxBrowseButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
            pfxBrowseButton.Name = "jB";
            pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
            pfxBrowseButton.TabIndex = 2;
            pfxBrowseButton.Text = "Browse...";
            pfxBrowseButton.Click += new EventHandler(OnBrowseClick);

            // File:
            pfxFileLabel.Location = new System.Drawing.Point(6, 21);
            pfxFileLabel.Name = "GR";
            pfxFileLabel.Size = new System.Drawing.Size(120, 13);
            pfxFileLabel.TabIndex = 0;
            pfxFileLabel.Text = "PFX File Location:";

            // CA Open
            pfxOpenButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            pfxOpenButton.Location = new System.Drawing.Point(493, 45);
            pfxOpenButton.Name = "jI";
            pfxOpenButton.Size = new System.Drawing.Size(75, 23);
            pfxOpenButton.TabIndex = 5;
            pfxOpenButton.Text = "Open";
            pfxOpenButton.Click += new EventHandler(OnOpenClick);

            // PEM Store
            this.pemTab.Controls.Add(pemFileGroup);
            this.pemTab.Controls.Add(this.pemKeyGroup);
            this.pemTab.Location = new System.Drawing.Point(4, 22);
            this.pemTab.Name = "Q";
            this.pemTab.Size = new System.Drawing.Size(580, 290);
            this.pemTab.TabIndex = 3;
            this.pemTab.Text = "PEM";

            // PEM File
            pemFileGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pemFileGroup.Controls.Add(pemPasswordLabel);
            pemFileGroup.Controls.Add(pemPasswordTextBox);
            pemFileGroup.Controls.Add(pemFileLabel);
            pemFileGroup.Controls.Add(pemOpenButton);
            pemFileGroup.Controls.Add(pemFileTextBox);
            pemFileGroup.Controls.Add(pemBrowseButton);
            pemFileGroup.Location = new System.Drawing.Point(3, 3);
            pemFileGroup.Name = "GH";
            pemFileGroup.Size = new System.Drawing.Size(574, 74);
            pemFileGroup.TabIndex = 0;
            pemFileGroup.TabStop = false;
            pemFileGroup.Text = "PEM File";

            // Passphrase
            pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
            pemPasswordLabel.Name = "Gl";
            pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
            pemPasswordLabel.TabIndex = 3;
            pemPasswordLabel.Text = "Password (Optional):";

            // Passphrase
            pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
            pemPasswordTextBox.Name = "GC";
            pemPasswordTextBox.PasswordChar = '*';
            pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            pemPasswordTextBox.TabIndex = 4;

            // PEM File Location
            pemFileLabel.Location = new System.Drawing.Point(6, 21);
            pemFileLabel.Name = "Go";
            pemFileLabel.Size = new System.Drawing.Size(120, 13);
            pemFileLabel.TabIndex = 0;
            pemFileLabel.Text = "PEM File Location:";

            // PEM Open
            pemOpenButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            pemOpenButton.Location = new System.Drawing.Point(493, 45);
            pemOpenButton.Name = "bPEMOpen";
            pemOpenButton.Size = new System.Drawing.Size(75, 23);
            pemOpenButton.TabIndex = 5;
            pemOpenButton.Text = "Open";
            pemOpenButton.Click += new EventHandler(OnOpenClick);

            // PEM File Location
            pemFileTextBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pemFileTextBox.Location = new System.Drawing.Point(132, 18);
            pemFileTextBox.Name = "Gs";
            pemFileTextBox.Size = new System.Drawing.Size(355, 20);
            pemFileTextBox.TabIndex = 1;

            // PEM Browse
            pemBrowseButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            pemBrowseButton.Location = new System.Drawing.Point(493, 16);
            pemBrowseButton.Name = "bPEMBrowse";
            pemBrowseButton.Size = new System.Drawing.Size(75, 23);
            pemBrowseButton.TabIndex = 2;
            pemBrowseButton.Text = "Browse...";
            pemBrowseButton.Click += new EventHandler(OnBrowseClick);

            // PEM-Encoded Key
            this.pemKeyGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            this.pemKeyGroup.Controls.Add(this.pemKeyTextBox);
            this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.pemKeyGroup.Name = "jd";
            this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.pemKeyGroup.TabIndex = 1;
            this.pemKeyGroup.TabStop = false;
            this.pemKeyGroup.Text = "PEM-Encoded Key";

            //  PEM File Data
            this.pemKeyTextBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
            this.pemKeyTextBox.Multiline = true;
            this.pemKeyTextBox.Name = "jQ";
            this.pemKeyTextBox.ScrollBars =
                (ScrollBars)(ScrollBars.Both);
            this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
            this.pemKeyTextBox.TabIndex = 0;

            // PKS Store
            this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
            this.publicKeyTab.Controls.Add(this.publicKeyFileGroup);
            this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
            this.publicKeyTab.Name = "F";
            this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.publicKeyTab.TabIndex = 4;
            this.publicKeyTab.Text = "Public Key / Certificate";

            // PKS Data
            this.publicKeyDataGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            this.publicKeyDataGroup.Controls.Add(publicKeyDataTextBox);
            this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.publicKeyDataGroup.Name = "jY";
            this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.publicKeyDataGroup.TabIndex = 1;
            this.publicKeyDataGroup.TabStop = false;
            this.publicKeyDataGroup.Text = "Public Key Data";

            // PKS Data
            publicKeyDataTextBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom |
                    AnchorStyles.Left | AnchorStyles.Right);
            publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
            publicKeyDataTextBox.Multiline = true;
            publicKeyDataTextBox.Name = "jM";
            publicKeyDataTextBox.ScrollBars =
                (ScrollBars)(ScrollBars.Both);
            publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
            publicKeyDataTextBox.TabIndex = 0;
            publicKeyDataTextBox.ModifiedChanged += new EventHandler(OnPublicKeyDataChanged);

            // PKS File
            this.publicKeyFileGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.publicKeyFileGroup.Controls.Add(this.publicKeyOpenButton);
            this.publicKeyFileGroup.Controls.Add(this.publicKeyFileTextBox);
            this.publicKeyFileGroup.Controls.Add(publicKeyBrowseButton);
            this.publicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.publicKeyFileGroup.Name = "jU";
            this.publicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
            this.publicKeyFileGroup.TabIndex = 0;
            this.publicKeyFileGroup.TabStop = false;
            this.publicKeyFileGroup.Text = "Public Key";

            // PKS Open
            this.publicKeyOpenButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
            this.publicKeyOpenButton.Name = "jK";
            this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.publicKeyOpenButton.TabIndex = 2;
            this.publicKeyOpenButton.Text = "Open";
            this.publicKeyOpenButton.Click += new EventHandler(OnOpenClick);

            // PKS File
            this.publicKeyFileTextBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
            this.publicKeyFileTextBox.Name = "jW";
            this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
            this.publicKeyFileTextBox.TabIndex = 0;

            // PKS Browse
            publicKeyBrowseButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
            publicKeyBrowseButton.Name = "jv";
            publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            publicKeyBrowseButton.TabIndex = 1;
            publicKeyBrowseButton.Text = "Browse...";
            publicKeyBrowseButton.Click += new EventHandler(OnBrowseClick);

            // SSH Store
            sshTab.Controls.Add(sshKeyFileGroup);
            sshTab.Controls.Add(sshKeyDataGroup);
            sshTab.Location = new System.Drawing.Point(4, 22);
            sshTab.Name = "I";
            sshTab.Size = new System.Drawing.Size(580, 290);
            sshTab.TabIndex = 5;
            sshTab.Text = "SSH Public Key";

            // SSH Key Data
            sshKeyDataGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | 
                    AnchorStyles.Left | AnchorStyles.Right);
            sshKeyDataGroup.Controls.Add(sshKeyDataTextBox);
            sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            sshKeyDataGroup.Name = "Gx";
            sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            sshKeyDataGroup.TabIndex = 1;
            sshKeyDataGroup.TabStop = false;
            sshKeyDataGroup.Text = "SSH Public Key Data";

            // SSH Key Data
            sshKeyDataTextBox.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | 
                    AnchorStyles.Left | AnchorStyles.Right);
            sshKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            sshKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
            sshKeyDataTextBox.Multiline = true;
            sshKeyDataTextBox.Name = "Gp";
            sshKeyDataTextBox.ScrollBars =
                (ScrollBars)(ScrollBars.Both);
            sshKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
            sshKeyDataTextBox.TabIndex = 0;
            sshKeyDataTextBox.ModifiedChanged += new EventHandler(OnSshKeyDataChanged);

            // SSH File
            sshKeyFileGroup.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | 
                    AnchorStyles.Right);
            sshKeyFileGroup.Controls.Add(sshOpenButton);
            sshKeyFileGroup.Controls.Add(sshKeyFileTextBox);
            sshKeyFileGroup.Controls.Add(sshBrowseButton);
            sshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
            sshKeyFileGroup.Name = "GB";
            sshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
            sshKeyFileGroup.TabIndex = 0;
            sshKeyFileGroup.TabStop = false;
            sshKeyFileGroup.Text = "SSH Public Key";

            // SSH Open
            sshOpenButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            sshOpenButton.Location = new System.Drawing.Point(493, 17);
            sshOpenButton.Name = "Gd";
            sshOpenButton.Size = new System.Drawing.Size(75, 23);
            sshOpenButton.TabIndex = 2;
            sshOpenButton.Text = "Open";
            sshOpenButton.Click += new EventHandler(OnOpenClick);

            // SSH File
            sshKeyFileTextBox.Anchor = 
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | 
                    AnchorStyles.Right);
            sshKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
            sshKeyFileTextBox.Name = "GF";
            sshKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
            sshKeyFileTextBox.TabIndex = 0;

            // SSH Browse
            sshBrowseButton.Anchor =
                (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            sshBrowseButton.Location = new System.Drawing.Point(412, 17);
            sshBrowseButton.Name = "GQ";
            sshBrowseButton.Size = new System.Drawing.Size(75, 23);
            sshBrowseButton.TabIndex = 1;
            sshBrowseButton.Text = "Browse...";
            sshBrowseButton.Click += new EventHandler(OnBrowseClick);

            // Form
            this.AcceptButton = okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(tabControl);
            this.Controls.Add(okButton);
            this.Controls.Add(this.createCertificateButton);
            this.Controls.Add(clearButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select a Public Key or Certificate";

            tabControl.ResumeLayout(false);
            userStoreTab.ResumeLayout(false);
            userAccountGroup.ResumeLayout(false);
            this.userCertificatesGroup.ResumeLayout(false);
            this.userStoreGroup.ResumeLayout(false);
            this.systemStoreTab.ResumeLayout(false);
            systemCertificatesGroup.ResumeLayout(false);
            this.storeGroup.ResumeLayout(false);
            this.pfxStoreTab.ResumeLayout(false);
            this.pfxCertificatesGroup.ResumeLayout(false);
            this.pfxFileGroup.ResumeLayout(false);
            this.pfxFileGroup.PerformLayout();
            this.pemTab.ResumeLayout(false);
            pemFileGroup.ResumeLayout(false);
            pemFileGroup.PerformLayout();
            this.pemKeyGroup.ResumeLayout(false);
            this.pemKeyGroup.PerformLayout();
            this.publicKeyTab.ResumeLayout(false);
            this.publicKeyDataGroup.ResumeLayout(false);
            this.publicKeyDataGroup.PerformLayout();
            this.publicKeyFileGroup.ResumeLayout(false);
            this.publicKeyFileGroup.PerformLayout();
            sshTab.ResumeLayout(false);
            sshKeyDataGroup.ResumeLayout(false);
            sshKeyDataGroup.PerformLayout();
            sshKeyFileGroup.ResumeLayout(false);
            sshKeyFileGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        // event handler (bClear.Click)
        private void OnClearClick(object sender, EventArgs args) {
            // Only the three list views are cleared; the PEM, public key and SSH text boxes keep
            // their contents.
            systemCertificatesList.SelectedItems.Clear();
            userCertificatesList.SelectedItems.Clear();
            pfxCertificatesList.SelectedItems.Clear();

            selectedEntry = null;

            clearButton.Enabled = false;
        }

        // event handler (tabControl.SelectedIndexChanged)
        private void OnSelectedTabChanged(object sender, EventArgs args) {
            // OK stays disabled after each tab switch until something is chosen on the new tab,
            // although selectedEntry keeps its old value. The Create button is shown only on the
            // system tab.
            okButton.Enabled = false;
            this.createCertificateButton.Visible = false;

            if (tabControl.SelectedTab == this.systemStoreTab) { // System Key Store selected
                this.createCertificateButton.Visible = true;
                // Store names are reloaded on every visit. Selecting index 0 in LoadStores raises
                // OnSystemStoreChanged, which then lists that store's certificates.
                LoadStores(1, this.systemStoreComboBox);

            }
            else if (tabControl.SelectedTab == userStoreTab) { // User Key Store selected
                // Refreshes the account label and also loads the user stores.
                ShowCurrentUser();
            }
        }

        // method (ICertificateSink.N)
        void ICertificateSink.N(byte[] data, string marker, string subject, string issuer, int index, int count) {
        }

        // method (ICertificateSink.B)
        void ICertificateSink.B(byte[] data, string marker, string subject, string issuer, bool hasPrivateKey) {
            // In public key mode every reported certificate is kept; in private key mode only
            // those with hasPrivateKey are kept. The entry is built from values read back from the
            // creator, not from the callback's data, subject and issuer arguments.
            if (!selectPrivateKey || hasPrivateKey) {
                entries.Add(new CertificateEntry(
                    certificateCreator.X(),
                    certificateCreator.a(),
                    certificateCreator.S(),
                    ((string)marker)));
            }
        }

        // method (ICertificateSink.K)
        void ICertificateSink.K(string name, int index, string value, int count) {
        }

        // method (ICertificateSink.lj)
        void ICertificateSink.lj(int code, string message) {
        }

        // method (ICertificateSink.Ev)
        void ICertificateSink.Ev(string storeName) {
            // Collects names while LoadStores' enumeration call runs; LoadStores reads the list as
            // soon as that call returns.
            storeNames.Add(storeName);
        }

        protected CertificateEntry GetSelectedEntry() {
            CertificateEntry entry = selectedEntry;
            return entry;
        }

        /// <summary>
        /// Works in two passes. The first picks the tab from entry.n(): 0 user, 1 system, 2 PFX, 6
        /// PEM, 8 or 9 public key, 10 SSH; any other value leaves the tab as it is. After the tab's
        /// stores are loaded, the second pass restores the store, file or key text and the
        /// selection.
        /// </summary>
        protected void SetSelectedEntry(CertificateEntry entry) {
            try {
                if (entry != null) {
                    switch (entry.n())
							{
                        case 0:
                            tabControl.SelectedTab = userStoreTab;
                            break;

                        case 1:
                            tabControl.SelectedTab = this.systemStoreTab;
                            break;

                        case 2:
                            tabControl.SelectedTab = this.pfxStoreTab;
                            break;

                        case 6:
                            tabControl.SelectedTab = this.pemTab;
                            break;

                        case 8:
                        case 9:
                            tabControl.SelectedTab = this.publicKeyTab;
                            break;

                        case 10:
                            tabControl.SelectedTab = sshTab;
                            break;
                        default:
                            break;
                    }
                }
                else {
                    // With no entry the dialog falls back to the system store tab.
                    tabControl.SelectedTab = this.systemStoreTab;
                }

                // Called directly so stores load even when the tab was already selected and no
                // change event fired.
                OnSelectedTabChanged(null, null);

                if (entry != null) {
                    switch (entry.n())
							{
                        case 0: // User tab:
                            // Setting SelectedItem to a different store raises the store change
                            // handler, which reloads the list before SelectCertificate searches
                            // it. If the store is already selected, the list loaded by LoadStores
                            // is still current.
                            userStoreComboBox.SelectedItem = CertificateEncoding.P(entry.S());
                            SelectCertificate(userCertificatesList, entry);
                            break;

                        case 1: // System tab:
                            systemStoreComboBox.SelectedItem = CertificateEncoding.P(entry.S());
                            SelectCertificate(systemCertificatesList, entry);
                            break;

                        case 2: // PFX tab:
                            // The PFX file is reopened with the entry's stored password before the
                            // list can be searched.
                            this.pfxFileTextBox.Text = (CertificateEncoding.P(entry.S()));
                            pfxPasswordTextBox.Text = entry.w();
                            
                            OpenStore(2, this.pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                            LoadCertificates(pfxCertificatesList);

                            SelectCertificate(pfxCertificatesList, entry);
                            break;
                            
                        case 6: // PEM tab:
                            ShowPemEntry(entry);
                            break;

                        case 8: // key tab:
                        case 9: // cert tab:
                            ShowPublicKeyEntry(entry);
                            break;

                        case 10: // SSH tab:
                            ShowSshKeyEntry(entry);
                            break;
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(
                    this,
                    ex.Message,
                    "Error Reloading Certificate",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        // shows the current user and loads the user stores
        private void ShowCurrentUser() {            
            string userDomain = Environment.UserDomainName;
            string userName = Environment.UserName;

            // Shows "DOMAIN\name", or just the name when the domain is empty.
            if (userDomain.Length > 0) {
                this.currentUserLabel.Text = userDomain + "\\" + userName;
            }
            else {
                this.currentUserLabel.Text = userName;
            }

            LoadStores(0, userStoreComboBox);
        }

        /// <summary>
        /// The store type goes to the creator before enumeration. Type 0 calls UB and type 1 calls
        /// UU, and their Ev callbacks fill storeNames synchronously. Any other type makes no call,
        /// so the combo box stays empty. Selecting the first name raises the combo's change
        /// handler, which opens that store.
        /// </summary>
        private void LoadStores(int storeType, ComboBox comboBox) {
            storeNames.Clear();
            comboBox.Items.Clear();

            certificateCreator.S(storeType);

            switch (storeType) {
                case 0:
                    certificateCreator.UB();
                    break;

                case 1:
                    certificateCreator.UU();
                    break;
            }

            foreach (string storeName in storeNames) {
                comboBox.Items.Add(storeName);
            }

            if (comboBox.Items.Count > 0) {
                comboBox.SelectedIndex = 0;
            }

            storeNames.Clear();
        }

        /// <summary>
        /// Sets the type, password and store name on the shared creator in that order;
        /// LoadCertificates' Up() call relies on them being set just before.
        /// </summary>
        private void OpenStore(int storeType, string store, string password) {
            certificateCreator.S(storeType);
            certificateCreator.D(password);
            certificateCreator.q(CertificateEncoding.jX(store));
        }

        // event handler (userStoreComboBox.SelectedIndexChanged)
        private void OnUserStoreChanged(object sender, EventArgs args) {
            // User stores are opened with an empty password. SelectedItem is cast as it is, so a
            // null selection passes a null name.
            OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
            LoadCertificates(userCertificatesList);
        }

        // event handler (systemStoreComboBox.SelectedIndexChanged)
        private void OnSystemStoreChanged(object sender, EventArgs args) {
            OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
            LoadCertificates(systemCertificatesList);
        }

        /// <summary>
        /// Up() makes the creator call B once per certificate, filling entries. Each entry becomes
        /// a row of Issued To, Issued By and a formatted expiration date, with the entry kept in
        /// Tag for later clicks. The first row is then selected automatically, which also sets
        /// selectedEntry and enables OK.
        /// </summary>
        private void LoadCertificates(ListView listView) {
            listView.Items.Clear();
            listView.Focus();
            entries.Clear();

            certificateCreator.Up();

            foreach (CertificateEntry entry in entries) {
                ListViewItem item = new ListViewItem();

                item.Text = entry.UG();
                item.SubItems.Add(entry.UF());
                item.SubItems.Add(FormatExpirationDate(entry.UU()));
                item.Tag = entry;

                listView.Items.Add(item);
            }
            entries.Clear();

            if (listView.Items.Count > 0) {
                SelectCertificate(listView, (CertificateEntry)listView.Items[0].Tag);
            }
        }

        // event handler (certificate list Click)
        private void OnCertificateClick(object sender, EventArgs args) {
            // A click that leaves no row selected changes nothing.
            ListView listView = sender as ListView;

            if (listView != null && listView.SelectedItems.Count > 0) {
                selectedEntry = (CertificateEntry)listView.SelectedItems[0].Tag;
                // The chosen entry is also handed to the shared creator.
                certificateCreator.k(selectedEntry);

                clearButton.Enabled = okButton.Enabled = true;
            }
        }

        /// <summary>
        /// Rows are matched by comparing UG(), the Issued To text, through CertificateEncoding.yq.
        /// selectedEntry ends as the last matching row. If nothing matches, the selection stays
        /// cleared while selectedEntry and the buttons keep their earlier state.
        /// </summary>
        private void SelectCertificate(ListView listView, CertificateEntry entry) {
            listView.SelectedItems.Clear();
            listView.Focus();

            foreach (ListViewItem item in listView.Items) {
                CertificateEntry candidate = (CertificateEntry)item.Tag;

                if (CertificateEncoding.yq(entry.UG(), candidate.UG())) {
                    item.Selected = true;
                    item.Focused = true;
                    
                    selectedEntry = candidate;
                    clearButton.Enabled = okButton.Enabled = true;
                }
            }
        }

        // event handle (browse-button.click)
        private void OnBrowseClick(object sender, EventArgs args) {
            // The sender picks the filter. Any other sender, which is the PEM browse button, gets
            // public key filters in public mode and private key filters in private key mode.
            if (sender == pfxBrowseButton) {
                BrowseForFile(this.pfxFileTextBox,
                    "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
            }
            else if (sender == publicKeyBrowseButton) {
                BrowseForFile(this.publicKeyFileTextBox,
                    "Certificate Files (*.cer;*.der)|*.cer;*.der");
            }
            else if (sender == sshBrowseButton) {
                BrowseForFile(
                    sshKeyFileTextBox,
                    "SSH Public Key Files (*)|*");
            }
            else if (!selectPrivateKey) {
                BrowseForFile(
                    pemFileTextBox,
                    "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
            }
            else {
                BrowseForFile(
                    pemFileTextBox,
                    "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
            }
        }

        private void BrowseForFile(TextBox textBox, string filter) {
            // An "All Files" choice is always appended, e.g. "PFX Files
            // (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". Cancelling leaves the text box
            // unchanged.
            openFileDialog.Filter = filter + "|All Files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                textBox.Text = (openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Fills the path and password boxes from the entry and shows Um() in the key box.
        /// </summary>
        private void ShowPemEntry(CertificateEntry entry) {
            pemFileTextBox.Text = (CertificateEncoding.P(entry.S()));
            pemPasswordTextBox.Text = (entry.w());

            string pemData = entry.Um();

            this.pemKeyTextBox.Text = (entry.Um());

            string publicKey = CertificateEncoding.P(entry.h());

            // P(h()) is appended on its own line only when it is non-empty.
            if (publicKey.Length > 0) {
                this.pemKeyTextBox.Text += "\r\n" + publicKey;
            }

            selectedEntry = entry;
            clearButton.Enabled = okButton.Enabled = true;
        }

        // event handler (publicKeyDataTextBox.ModifiedChanged)
        private void OnPublicKeyDataChanged(object sender, EventArgs args) {
            // ModifiedChanged fires whenever the flag flips, so only the change to true is acted
            // on. ShowPublicKeyEntry resets the flag, so the next edit fires again.
            if (publicKeyDataTextBox.Modified) {
                try {
                    string text = publicKeyDataTextBox.Text;

                    // Clearing the text clears the choice and disables OK and Clear.
                    if (text.Length == 0) {
                        ShowPublicKeyEntry(null);
                    }
                    else {
                        ShowPublicKeyEntry(new CertificateEntry(CertificateEncoding.jX(text)));
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show(
                        this,
                        ex.Message,
                        "Error Parsing Public Key Data",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    // Resetting the flag on failure lets the next edit raise the event again.
                    publicKeyDataTextBox.Modified = false;
                }
            }
        }

        /// <summary>
        /// An entry whose n() is 8 fills the file box with P(S()) and the data box with P(h()). Any
        /// other entry clears the file box and shows P(S()) as the data. Modified is reset
        /// afterwards so this programmatic text is not treated as a user edit.
        /// </summary>
        private void ShowPublicKeyEntry(CertificateEntry entry) {
            if (entry != null) {
                if (entry.n() == 8) {
                    this.publicKeyFileTextBox.Text = CertificateEncoding.P(entry.S());
                    publicKeyDataTextBox.Text = CertificateEncoding.P(entry.h());
                }
                else {
                    this.publicKeyFileTextBox.Text = "";
                    publicKeyDataTextBox.Text = CertificateEncoding.P(entry.S());
                }
                clearButton.Enabled = okButton.Enabled = true;
            }
            else {
                clearButton.Enabled = okButton.Enabled = false;
            }
            publicKeyDataTextBox.Modified = false;
            selectedEntry = entry;
        }

        // event handler (sshKeyDataTextBox.ModifiedChanged)
        private void OnSshKeyDataChanged(object sender, EventArgs args) {
            // Follows the same flag pattern as the public key box; pasted SSH text is wrapped in
            // an entry with type 10 and "*".
            if (sshKeyDataTextBox.Modified) {
                try {
                    string text = sshKeyDataTextBox.Text;

                    if (text.Length == 0) {
                        ShowSshKeyEntry(null);
                    }
                    else {
                        ShowSshKeyEntry(new CertificateEntry(10, CertificateEncoding.jX(text), "", "*"));
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show(
                        this,
                        ex.Message,
                        "Error Parsing SSH Public Key Data",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    sshKeyDataTextBox.Modified = false;
                }
            }
        }

        private void ShowSshKeyEntry(CertificateEntry entry) {
            // Shows P(h()) in the data box; a null entry just disables OK and Clear.
            if (entry != null) {
                sshKeyDataTextBox.Text = CertificateEncoding.P(entry.h());
                clearButton.Enabled = okButton.Enabled = true;
            }
            else {
                clearButton.Enabled = okButton.Enabled = false;
            }
            sshKeyDataTextBox.Modified = false;
            selectedEntry = entry;
        }

        // event handle (open-button.click)
        private void OnOpenClick(object sender, EventArgs args) {
            // The sender picks the source. The PEM and SSH entries are built from the path with
            // types 6 and 10, and the public key entry from the path alone. A failure to read or
            // parse is shown and leaves the current choice unchanged.
            try {
                if (sender == pfxOpenButton) {
                    OpenStore(2, this.pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                    LoadCertificates(pfxCertificatesList);
                }
                else if (sender == pemOpenButton) {
                    ShowPemEntry(new CertificateEntry(6, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));
                }
                else if (sender == publicKeyOpenButton) {
                    ShowPublicKeyEntry(new CertificateEntry(this.publicKeyFileTextBox.Text));
                }
                else if (sender == sshOpenButton) {
                    ShowSshKeyEntry(new CertificateEntry(10, sshKeyFileTextBox.Text, "", "*"));
                }
            }
            catch (Exception ex) {
                MessageBox.Show(
                    this,
                    ex.Message,
                    "Error Opening File",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        // event handle (bChange.Click)
        private void OnChangeUserClick(object sender, EventArgs args) {
            try {
                // The account values entered in the dialog go to userAccountManager.h, then the
                // label and the user store list are refreshed.
                UserAccountDialog dialog = new UserAccountDialog();
                
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    this.userAccountManager.h(dialog.L(), dialog.y());
                    ShowCurrentUser();
                }
            }
            catch (Exception ex) {
                MessageBox.Show(
                    this,
                    ex.Message,
                    "Failed User Change",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        // event handle (createCertificateButton.Click)
        private void OnCreateCertificateClick(object sender, EventArgs args) {
            // On OS major version 5 or lower, creation is refused with a message and nothing is
            // touched.
            if(Environment.OSVersion.Version.Major <= 5)
            {
                MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
                return;
            }

            try {
            CertificateCreator creator;
           
            // A separate creator that is not handed this form; afterwards the new certificate is
            // listed through the form's own creator by LoadCertificates.
            creator = new CertificateCreator(null, new object());

            // The configuration string is set to false for the creation steps and back to true
            // after i(...) returns.
            creator.J("UsePlatformSecurityAPI=false");
            
            creator.k(new CertificateEntry());
            creator.V().S("1.3.6.1.5.5.7.3.1");

            // Type 1 matches the system store combo box.
            creator.S(1);
            // The store is taken from the system combo box, matching store type 1. When nothing is
            // selected, a null store name is passed on.
            creator.q(CertificateEncoding.jD((string)this.systemStoreComboBox.SelectedItem));
            creator.u(1825);
            creator.r("sha256");

            byte[] serialBytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
                rng.GetBytes(serialBytes);
            }
            // Masking clears the sign bit so the serial is never negative; e.g. bytes FB FF FF FF
            // read as -5 become 2147483643.
            int serialNumber = BitConverter.ToInt32(serialBytes, 0) & Int32.MaxValue;

            creator.i("CN=SampleServer", serialNumber);
            creator.J("UsePlatformSecurityAPI=true");

            // Reloads through the shared creator, which was last set up by a system store change
            // on this tab.
            LoadCertificates(systemCertificatesList);

            if (systemCertificatesList.Items.Count > 0) {
                // Selects the new certificate by matching its Issued To text against the rows.
                SelectCertificate(systemCertificatesList, creator.V());
            }
            }
            catch (Exception ex) {
                MessageBox.Show(
                    this,
                    ex.Message,
                    "Error Creating Certificate",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private ListView systemCertificatesList; // ListView.CertStoreIndex
        private ColumnHeader systemIssuedToColumn; // ColumnHeader
        private ColumnHeader systemIssuedByColumn; // ColumnHeader.IssuedBy.Text
        private ColumnHeader systemExpirationColumn; // ColumnHeader.ExpiredOn.Text
        private TabControl tabControl; // TabControl.CertSelector
        private TabPage systemStoreTab; // TabPage.SystemStore.Control
        private GroupBox storeGroup; // GroupBox.CertStore
        private GroupBox systemCertificatesGroup; // GroupBox.SystemCertificates
        private ComboBox systemStoreComboBox; // Combobox.StoreLocation        
        private TabPage userStoreTab; // TabPage.UserStore.Control
        private TabPage pfxStoreTab; // TabPage.CAStore.Control
        private TabPage pemTab; // TabPage.PEMStore.Control
        private GroupBox pemFileGroup; // GroupBox.PEMStore
        private TextBox pemFileTextBox; // TextBox.PEMFileName
        private TextBox pemPasswordTextBox; // TextBox.PEMFilePassword
        private Button pemOpenButton; // Button.PEMOpenFile
        private Button pemBrowseButton; // Button.PEMChooseFile
        private Label pemPasswordLabel; // Label.PEMPasswordText        
        private GroupBox pemKeyGroup; // GroupBox.PEMFileData
        private TextBox pemKeyTextBox; // TextBox.PEMFileData
        private Label pemFileLabel; // Label.PEMFileName
        private TabPage publicKeyTab; // TabPage.KeyStore
        private GroupBox publicKeyDataGroup; // GroupBox.KeyData
        private TextBox publicKeyDataTextBox; // TextBox.KeyData
        private GroupBox publicKeyFileGroup; // GroupBox.KeyFile
        private Button publicKeyOpenButton; // Button.KeyOpenFile
        private TextBox publicKeyFileTextBox; // TextBox.KeyFileName
        private Button publicKeyBrowseButton; // Button.KeyBrowseFile
        private Label currentUserLabel; // Label.UserName
        private GroupBox userAccountGroup; // GroupBox.UserAccount
        private Button changeUserButton; // Button.Change
        private GroupBox userCertificatesGroup; // GroupBox.UserCertificates
        private ListView userCertificatesList; // ListView.UserCertStoreIndex
        private ColumnHeader userIssuedToColumn; // ColumnHeader.UserIssuedTo.Text
        private ColumnHeader userIssuedByColumn; // ColumnHeader.UserIssuedBy.Text
        private ColumnHeader userExpirationColumn; // ColumnHeader.UserExpiredOn.Text
        private GroupBox userStoreGroup; // GroupBox.UserStore
        private ComboBox userStoreComboBox; // Combobox.UserStoreLocation        
        private GroupBox pfxCertificatesGroup; // GroupBox.CACertificates
        private ListView pfxCertificatesList; // ListView.CACertStoreIndex
        private ColumnHeader pfxIssuedToColumn; // ColumnHeader.CAIssuedTo.Text
        private ColumnHeader pfxIssuedByColumn; // ColumnHeader.CAIssuedBy.Text
        private ColumnHeader pfxExpirationColumn; // ColumnHeader.CAExpiredOn.Text 
        private GroupBox pfxFileGroup; // GroupBox.CAFile
        private TextBox pfxFileTextBox; // TextBox.CAFileName
        private TextBox pfxPasswordTextBox; // TextBox.CAFilePassword
        private Button pfxBrowseButton; // Button.CABrowseFile
        private Label pfxFileLabel; // Label.CAFileName
        private Button pfxOpenButton; // Button.CAOpenFile
        private Label pfxPasswordLabel; // Label.CAPasswordText        
        private TextBox sshKeyFileTextBox; // TextBox.SSHKeyFile
        private Button sshBrowseButton; // Button.SSHBrowseFile
        private Button sshOpenButton; // Button.SSHOpenFile
        private GroupBox sshKeyFileGroup; // GroupBox.SSHKeyFile
        private TextBox sshKeyDataTextBox; // TextBox.SSHKeyData
        private GroupBox sshKeyDataGroup; // GroupBox.SSHKeyData
        private TabPage sshTab; // TabPage.SSHStore
        /// <summary>
        /// One dialog is shared by every browse button; BrowseForFile overwrites its filter on each
        /// use.
        /// </summary>
        private OpenFileDialog openFileDialog; // OpenFileDialog        
        private Button createCertificateButton;
        /// <summary>
        /// Also the form's AcceptButton with DialogResult OK; it is enabled only once a choice
        /// exists.
        /// </summary>
        private Button okButton; // Button.OK
        private Button cancelButton; // Button.Cancel
        private Button clearButton; // Button.Clear
    }
}
