/*
 * Shows a modal dialog for choosing a certificate or key from several sources: a system store, a
 * user store, a PFX file, a PEM file, a public key or certificate given as a file or pasted text,
 * or an SSH public key. The form passes itself twice to a qJL instance. Its qYo callbacks rX and t
 * are the only code that adds to the storeNames and certificates buffers. LoadStores and
 * LoadCertificates clear those buffers, call certificateManager, and copy what arrived into combo
 * boxes and list views. The current choice is kept in selectedCertificate, which L returns and G
 * restores.
 */
using System;
using System.Collections;
using System.Drawing;

namespace mivaNix {
/// <summary>
/// The constructor's mode decides two things: which tabs stay on the form, and whether t discards
/// entries without a private key.
/// </summary>
internal class qYP: System.Windows.Forms.Form, qYo {
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button clearButton;
    private System.Windows.Forms.Button createCertificateButton;
    private System.Windows.Forms.TabControl storeTabs;
    private System.Windows.Forms.TabPage systemStoreTab;
    private System.Windows.Forms.TabPage userStoreTab;
    private System.Windows.Forms.TabPage pfxStoreTab;
    private System.Windows.Forms.TabPage pemTab;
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
    private System.Windows.Forms.Label userAccountLabel;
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
    private System.Windows.Forms.TextBox sshPublicKeyFileTextBox;
    /// <summary>
    /// Parses a day-month-year time string with an abbreviated month name. The parse uses the
    /// invariant culture, so the month names are English whatever the user's locale is. The result
    /// is a short date in the current culture. A string in any other layout makes ParseExact throw,
    /// and that exception reaches LoadCertificates's caller.
    /// </summary>
    private static string FormatExpirationDate(string date) {
        string shortDate = System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", InvariantFormat).ToShortDateString();
        return shortDate;
    }
    /// <summary>
    /// The default constructor passes mode 1, which is the only value that leaves privateKeyMode
    /// false.
    /// </summary>
    public qYP(): this(1) {
    }
    /// <summary>
    /// Holds the current choice that L returns. It is set by list clicks, SelectCertificate and the
    /// Show methods, and OnClearClick sets it back to null.
    /// </summary>
    private qXE selectedCertificate = null;
    private qJL certificateManager = null;
    private qYt userContext = null;
    /// <summary>
    /// A buffer that only qYo.t adds to. LoadCertificates empties it before and after calling dd,
    /// so it holds items only during that call.
    /// </summary>
    private System.Collections.ArrayList certificates = new System.Collections.ArrayList();
    /// <summary>
    /// A buffer that only qYo.rX adds to. LoadStores empties it on both sides of its
    /// certificateManager calls.
    /// </summary>
    private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
    private bool privateKeyMode = false;
    /// <summary>
    /// Here is how the mode shapes the form. Mode 1 keeps all six tabs and opens on the user store.
    /// Mode 2, or any other value except 3, drops the public key and SSH tabs and opens on the
    /// system store. Mode 3 also drops the PEM, PFX and user tabs, which leaves only the system
    /// store.
    /// </summary>
    public qYP(int mode) {
        privateKeyMode = !(mode == 1);
        InitializeComponent();
        certificateManager = new qJL(this, this);
        userContext = new qYt();
        if (privateKeyMode) {
            this.Name = "PrivateKeySelectorForm";
            this.Text = "Select a Private Key";
            this.storeTabs.TabPages.Remove(this.publicKeyTab);
            this.storeTabs.TabPages.Remove(this.sshPublicKeyTab);
            if (mode == 3) {
                this.storeTabs.TabPages.Remove(pemTab);
                this.storeTabs.TabPages.Remove(pfxStoreTab);
                this.storeTabs.TabPages.Remove(userStoreTab);
            }
            this.storeTabs.SelectedTab = this.systemStoreTab;
        } else {
            this.storeTabs.SelectedTab = userStoreTab;
        }
        // The system store tab is already at index 0, so selecting it raises no
        // SelectedIndexChanged. This explicit call makes sure its stores are loaded anyway.
        OnTabChanged(null, null);
    }
    /// <summary>
    /// Builds and lays out every control and wires up the events. The list views share one click
    /// handler, and so do the Browse buttons and the Open buttons; each shared handler tells its
    /// sources apart by sender. OK starts disabled. OK and Cancel carry DialogResult values and
    /// serve as the form's Accept and Cancel buttons, so either one closes the dialog with its
    /// result. The two data text boxes react to ModifiedChanged instead of TextChanged.
    /// </summary>
    private void InitializeComponent() {
        cancelButton = new System.Windows.Forms.Button();
        okButton = new System.Windows.Forms.Button();
        this.clearButton = new System.Windows.Forms.Button();
        createCertificateButton = new System.Windows.Forms.Button();
        openFileDialog = new System.Windows.Forms.OpenFileDialog();
        this.storeTabs = new System.Windows.Forms.TabControl();
        userStoreTab = new System.Windows.Forms.TabPage();
        userAccountGroup = new System.Windows.Forms.GroupBox();
        userAccountLabel = new System.Windows.Forms.Label();
        changeUserButton = new System.Windows.Forms.Button();
        userCertificatesGroup = new System.Windows.Forms.GroupBox();
        userCertificatesList = new System.Windows.Forms.ListView();
        this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
        userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
        userExpirationColumn = new System.Windows.Forms.ColumnHeader();
        userStoreGroup = new System.Windows.Forms.GroupBox();
        this.userStoreCombo = new System.Windows.Forms.ComboBox();
        this.systemStoreTab = new System.Windows.Forms.TabPage();
        systemCertificatesGroup = new System.Windows.Forms.GroupBox();
        systemCertificatesList = new System.Windows.Forms.ListView();
        systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
        systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
        systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
        systemStoreGroup = new System.Windows.Forms.GroupBox();
        systemStoreCombo = new System.Windows.Forms.ComboBox();
        pfxStoreTab = new System.Windows.Forms.TabPage();
        pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
        pfxCertificatesList = new System.Windows.Forms.ListView();
        this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
        pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
        this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
        this.pfxFileGroup = new System.Windows.Forms.GroupBox();
        pfxPasswordLabel = new System.Windows.Forms.Label();
        this.pfxFileTextBox = new System.Windows.Forms.TextBox();
        pfxPasswordTextBox = new System.Windows.Forms.TextBox();
        this.pfxBrowseButton = new System.Windows.Forms.Button();
        pfxFileLabel = new System.Windows.Forms.Label();
        this.pfxOpenButton = new System.Windows.Forms.Button();
        pemTab = new System.Windows.Forms.TabPage();
        pemFileGroup = new System.Windows.Forms.GroupBox();
        pemPasswordLabel = new System.Windows.Forms.Label();
        pemPasswordTextBox = new System.Windows.Forms.TextBox();
        pemFileLabel = new System.Windows.Forms.Label();
        pemOpenButton = new System.Windows.Forms.Button();
        pemFileTextBox = new System.Windows.Forms.TextBox();
        pemBrowseButton = new System.Windows.Forms.Button();
        pemKeyGroup = new System.Windows.Forms.GroupBox();
        this.pemKeyTextBox = new System.Windows.Forms.TextBox();
        this.publicKeyTab = new System.Windows.Forms.TabPage();
        publicKeyDataGroup = new System.Windows.Forms.GroupBox();
        this.publicKeyDataTextBox = new System.Windows.Forms.TextBox();
        this.publicKeyGroup = new System.Windows.Forms.GroupBox();
        publicKeyOpenButton = new System.Windows.Forms.Button();
        publicKeyFileTextBox = new System.Windows.Forms.TextBox();
        this.publicKeyBrowseButton = new System.Windows.Forms.Button();
        this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
        sshPublicKeyDataGroup = new System.Windows.Forms.GroupBox();
        sshPublicKeyDataTextBox = new System.Windows.Forms.TextBox();
        sshPublicKeyGroup = new System.Windows.Forms.GroupBox();
        sshOpenButton = new System.Windows.Forms.Button();
        sshPublicKeyFileTextBox = new System.Windows.Forms.TextBox();
        sshBrowseButton = new System.Windows.Forms.Button();
        this.storeTabs.SuspendLayout();
        userStoreTab.SuspendLayout();
        userAccountGroup.SuspendLayout();
        userCertificatesGroup.SuspendLayout();
        userStoreGroup.SuspendLayout();
        this.systemStoreTab.SuspendLayout();
        systemCertificatesGroup.SuspendLayout();
        systemStoreGroup.SuspendLayout();
        pfxStoreTab.SuspendLayout();
        pfxCertificatesGroup.SuspendLayout();
        this.pfxFileGroup.SuspendLayout();
        pemTab.SuspendLayout();
        pemFileGroup.SuspendLayout();
        pemKeyGroup.SuspendLayout();
        this.publicKeyTab.SuspendLayout();
        publicKeyDataGroup.SuspendLayout();
        this.publicKeyGroup.SuspendLayout();
        this.sshPublicKeyTab.SuspendLayout();
        sshPublicKeyDataGroup.SuspendLayout();
        this.SuspendLayout();
        cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        cancelButton.Location = new System.Drawing.Point(525, 334);
        cancelButton.Name = "l";
        cancelButton.Size = new System.Drawing.Size(75, 23);
        cancelButton.TabIndex = 6;
        cancelButton.Text = "Cancel";
        okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        okButton.Location = new System.Drawing.Point(444, 334);
        okButton.Name = "h";
        okButton.Size = new System.Drawing.Size(75, 23);
        okButton.TabIndex = 5;
        okButton.Text = "OK";
        okButton.Enabled = false;
        this.clearButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        this.clearButton.Location = new System.Drawing.Point(12, 334);
        this.clearButton.Name = "o";
        this.clearButton.Size = new System.Drawing.Size(75, 23);
        this.clearButton.TabIndex = 6;
        this.clearButton.Text = "Clear";
        this.clearButton.Click += new System.EventHandler(OnClearClick);
        this.clearButton.Enabled = false;
        createCertificateButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        createCertificateButton.Location = new System.Drawing.Point(93, 334);
        createCertificateButton.Name = "M";
        createCertificateButton.Size = new System.Drawing.Size(125, 23);
        createCertificateButton.TabIndex = 6;
        createCertificateButton.Text = "Create New Certificate";
        createCertificateButton.Click += new System.EventHandler(OnCreateCertificateClick);
        this.storeTabs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.storeTabs.Controls.Add((System.Windows.Forms.Control)this.systemStoreTab);
        this.storeTabs.Controls.Add((System.Windows.Forms.Control)userStoreTab);
        this.storeTabs.Controls.Add((System.Windows.Forms.Control)pfxStoreTab);
        this.storeTabs.Controls.Add((System.Windows.Forms.Control)pemTab);
        this.storeTabs.Controls.Add((System.Windows.Forms.Control)this.publicKeyTab);
        this.storeTabs.Controls.Add((System.Windows.Forms.Control)this.sshPublicKeyTab);
        this.storeTabs.Location = new System.Drawing.Point(12, 12);
        this.storeTabs.Name = "r";
        this.storeTabs.SelectedIndex = 0;
        this.storeTabs.Size = new System.Drawing.Size(588, 316);
        this.storeTabs.TabIndex = 7;
        this.storeTabs.SelectedIndexChanged += new System.EventHandler(OnTabChanged);
        this.systemStoreTab.Controls.Add((System.Windows.Forms.Control)systemCertificatesGroup);
        this.systemStoreTab.Controls.Add((System.Windows.Forms.Control)systemStoreGroup);
        this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
        this.systemStoreTab.Name = "P";
        this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
        this.systemStoreTab.TabIndex = 0;
        this.systemStoreTab.Text = "System Store";
        systemCertificatesGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        systemCertificatesGroup.Controls.Add((System.Windows.Forms.Control)systemCertificatesList);
        systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
        systemCertificatesGroup.Name = "k";
        systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
        systemCertificatesGroup.TabIndex = 1;
        systemCertificatesGroup.TabStop = false;
        systemCertificatesGroup.Text = "Certificates";
        systemCertificatesList.AllowColumnReorder = true;
        systemCertificatesList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        System.Windows.Forms.ListView.ColumnHeaderCollection systemColumns = systemCertificatesList.Columns;
        System.Windows.Forms.ColumnHeader[] headers = new System.Windows.Forms.ColumnHeader[3];
        headers[0] = systemIssuedToColumn;
        headers[1] = systemIssuedByColumn;
        headers[2] = systemExpirationColumn;
        systemColumns.AddRange(headers);
        systemCertificatesList.Location = new System.Drawing.Point(6, 19);
        systemCertificatesList.Name = "j";
        systemCertificatesList.MultiSelect = false;
        systemCertificatesList.HideSelection = false;
        systemCertificatesList.FullRowSelect = true;
        systemCertificatesList.Size = new System.Drawing.Size(562, 207);
        systemCertificatesList.TabIndex = 0;
        systemCertificatesList.View = System.Windows.Forms.View.Details;
        systemCertificatesList.Click += new System.EventHandler(OnCertificateListClick);
        systemIssuedToColumn.Text = "Issued To";
        systemIssuedToColumn.Width = 204;
        systemIssuedByColumn.Text = "Issued By";
        systemIssuedByColumn.Width = 204;
        systemExpirationColumn.Text = "Expiration Date";
        systemExpirationColumn.Width = 150;
        systemStoreGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        systemStoreGroup.Controls.Add((System.Windows.Forms.Control)systemStoreCombo);
        systemStoreGroup.Location = new System.Drawing.Point(3, 3);
        systemStoreGroup.Name = "s";
        systemStoreGroup.Size = new System.Drawing.Size(574, 46);
        systemStoreGroup.TabIndex = 0;
        systemStoreGroup.TabStop = false;
        systemStoreGroup.Text = "Store";
        systemStoreCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        systemStoreCombo.Location = new System.Drawing.Point(6, 19);
        systemStoreCombo.Name = "q";
        systemStoreCombo.Size = new System.Drawing.Size(562, 21);
        systemStoreCombo.TabIndex = 0;
        systemStoreCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        systemStoreCombo.SelectedIndexChanged += new System.EventHandler(OnSystemStoreChanged);
        userStoreTab.Controls.Add((System.Windows.Forms.Control)userAccountGroup);
        userStoreTab.Controls.Add((System.Windows.Forms.Control)userCertificatesGroup);
        userStoreTab.Controls.Add((System.Windows.Forms.Control)userStoreGroup);
        userStoreTab.Location = new System.Drawing.Point(4, 22);
        userStoreTab.Name = "t";
        userStoreTab.Size = new System.Drawing.Size(580, 290);
        userStoreTab.TabIndex = 1;
        userStoreTab.Text = "User Store";
        userAccountGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        userAccountGroup.Controls.Add((System.Windows.Forms.Control)userAccountLabel);
        userAccountGroup.Controls.Add((System.Windows.Forms.Control)changeUserButton);
        userAccountGroup.Location = new System.Drawing.Point(329, 3);
        userAccountGroup.Name = "XC";
        userAccountGroup.Size = new System.Drawing.Size(248, 46);
        userAccountGroup.TabIndex = 1;
        userAccountGroup.TabStop = false;
        userAccountGroup.Text = "User Account";
        userAccountLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        userAccountLabel.Location = new System.Drawing.Point(6, 22);
        userAccountLabel.Name = "Xz";
        userAccountLabel.Size = new System.Drawing.Size(155, 18);
        userAccountLabel.TabIndex = 0;
        userAccountLabel.Text = "Current User";
        changeUserButton.Location = new System.Drawing.Point(167, 17);
        changeUserButton.Name = "DW";
        changeUserButton.Size = new System.Drawing.Size(75, 23);
        changeUserButton.TabIndex = 1;
        changeUserButton.Text = "Change...";
        changeUserButton.Click += new System.EventHandler(OnChangeUserClick);
        userCertificatesGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        userCertificatesGroup.Controls.Add((System.Windows.Forms.Control)userCertificatesList);
        userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
        userCertificatesGroup.Name = "z";
        userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
        userCertificatesGroup.TabIndex = 2;
        userCertificatesGroup.TabStop = false;
        userCertificatesGroup.Text = "Certificates";
        userCertificatesList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        System.Windows.Forms.ListView.ColumnHeaderCollection userColumns = userCertificatesList.Columns;
        headers = new System.Windows.Forms.ColumnHeader[3];
        headers[0] = this.userIssuedToColumn;
        headers[1] = userIssuedByColumn;
        headers[2] = userExpirationColumn;
        userColumns.AddRange(headers);
        userCertificatesList.Location = new System.Drawing.Point(6, 19);
        userCertificatesList.Name = "XW";
        userCertificatesList.MultiSelect = false;
        userCertificatesList.HideSelection = false;
        userCertificatesList.FullRowSelect = true;
        userCertificatesList.Size = new System.Drawing.Size(562, 207);
        userCertificatesList.TabIndex = 0;
        userCertificatesList.View = System.Windows.Forms.View.Details;
        userCertificatesList.Click += new System.EventHandler(OnCertificateListClick);
        this.userIssuedToColumn.Text = "Issued To";
        this.userIssuedToColumn.Width = 204;
        userIssuedByColumn.Text = "Issued By";
        userIssuedByColumn.Width = 204;
        userExpirationColumn.Text = "Expiration Date";
        userExpirationColumn.Width = 150;
        userStoreGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        userStoreGroup.Controls.Add((System.Windows.Forms.Control)this.userStoreCombo);
        userStoreGroup.Location = new System.Drawing.Point(3, 3);
        userStoreGroup.Name = "Xg";
        userStoreGroup.Size = new System.Drawing.Size(320, 46);
        userStoreGroup.TabIndex = 0;
        userStoreGroup.TabStop = false;
        userStoreGroup.Text = "Store";
        this.userStoreCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.userStoreCombo.Location = new System.Drawing.Point(6, 19);
        this.userStoreCombo.Name = "Xi";
        this.userStoreCombo.Size = new System.Drawing.Size(308, 21);
        this.userStoreCombo.TabIndex = 0;
        this.userStoreCombo.SelectedIndexChanged += new System.EventHandler(OnUserStoreChanged);
        pfxStoreTab.Controls.Add((System.Windows.Forms.Control)pfxCertificatesGroup);
        pfxStoreTab.Controls.Add((System.Windows.Forms.Control)this.pfxFileGroup);
        pfxStoreTab.Location = new System.Drawing.Point(4, 22);
        pfxStoreTab.Name = "F";
        pfxStoreTab.Size = new System.Drawing.Size(580, 290);
        pfxStoreTab.TabIndex = 2;
        pfxStoreTab.Text = "PFX Store";
        pfxCertificatesGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        pfxCertificatesGroup.Controls.Add((System.Windows.Forms.Control)pfxCertificatesList);
        pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
        pfxCertificatesGroup.Name = "Xl";
        pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
        pfxCertificatesGroup.TabIndex = 1;
        pfxCertificatesGroup.TabStop = false;
        pfxCertificatesGroup.Text = "Certificates";
        pfxCertificatesList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        System.Windows.Forms.ListView.ColumnHeaderCollection pfxColumns = pfxCertificatesList.Columns;
        headers = new System.Windows.Forms.ColumnHeader[3];
        headers[0] = this.pfxIssuedToColumn;
        headers[1] = pfxIssuedByColumn;
        headers[2] = this.pfxExpirationColumn;
        pfxColumns.AddRange(headers);
        pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
        pfxCertificatesList.Name = "Xh";
        pfxCertificatesList.MultiSelect = false;
        pfxCertificatesList.HideSelection = false;
        pfxCertificatesList.FullRowSelect = true;
        pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
        pfxCertificatesList.TabIndex = 0;
        pfxCertificatesList.View = System.Windows.Forms.View.Details;
        pfxCertificatesList.Click += new System.EventHandler(OnCertificateListClick);
        this.pfxIssuedToColumn.Text = "Issued To";
        this.pfxIssuedToColumn.Width = 204;
        pfxIssuedByColumn.Text = "Issued By";
        pfxIssuedByColumn.Width = 204;
        this.pfxExpirationColumn.Text = "Expiration Date";
        this.pfxExpirationColumn.Width = 150;
        this.pfxFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.pfxFileGroup.Controls.Add((System.Windows.Forms.Control)pfxPasswordLabel);
        this.pfxFileGroup.Controls.Add((System.Windows.Forms.Control)this.pfxFileTextBox);
        this.pfxFileGroup.Controls.Add((System.Windows.Forms.Control)pfxPasswordTextBox);
        this.pfxFileGroup.Controls.Add((System.Windows.Forms.Control)this.pfxBrowseButton);
        this.pfxFileGroup.Controls.Add((System.Windows.Forms.Control)pfxFileLabel);
        this.pfxFileGroup.Controls.Add((System.Windows.Forms.Control)this.pfxOpenButton);
        this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
        this.pfxFileGroup.Name = "XP";
        this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
        this.pfxFileGroup.TabIndex = 0;
        this.pfxFileGroup.TabStop = false;
        this.pfxFileGroup.Text = "PFX File";
        pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
        pfxPasswordLabel.Name = "DX";
        pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
        pfxPasswordLabel.TabIndex = 3;
        pfxPasswordLabel.Text = "Password (Optional):";
        this.pfxFileTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
        this.pfxFileTextBox.Name = "Xu";
        this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
        this.pfxFileTextBox.TabIndex = 1;
        pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
        pfxPasswordTextBox.Name = "DD";
        pfxPasswordTextBox.PasswordChar = '*';
        pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
        pfxPasswordTextBox.TabIndex = 4;
        this.pfxBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
        this.pfxBrowseButton.Name = "Xt";
        this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
        this.pfxBrowseButton.TabIndex = 2;
        this.pfxBrowseButton.Text = "Browse...";
        this.pfxBrowseButton.Click += new System.EventHandler(OnBrowseClick);
        pfxFileLabel.Location = new System.Drawing.Point(6, 21);
        pfxFileLabel.Name = "De";
        pfxFileLabel.Size = new System.Drawing.Size(120, 13);
        pfxFileLabel.TabIndex = 0;
        pfxFileLabel.Text = "PFX File Location:";
        this.pfxOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
        this.pfxOpenButton.Name = "XA";
        this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
        this.pfxOpenButton.TabIndex = 5;
        this.pfxOpenButton.Text = "Open";
        this.pfxOpenButton.Click += new System.EventHandler(OnOpenClick);
        pemTab.Controls.Add((System.Windows.Forms.Control)pemFileGroup);
        pemTab.Controls.Add((System.Windows.Forms.Control)pemKeyGroup);
        pemTab.Location = new System.Drawing.Point(4, 22);
        pemTab.Name = "b";
        pemTab.Size = new System.Drawing.Size(580, 290);
        pemTab.TabIndex = 3;
        pemTab.Text = "PEM";
        pemFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        pemFileGroup.Controls.Add((System.Windows.Forms.Control)pemPasswordLabel);
        pemFileGroup.Controls.Add((System.Windows.Forms.Control)pemPasswordTextBox);
        pemFileGroup.Controls.Add((System.Windows.Forms.Control)pemFileLabel);
        pemFileGroup.Controls.Add((System.Windows.Forms.Control)pemOpenButton);
        pemFileGroup.Controls.Add((System.Windows.Forms.Control)pemFileTextBox);
        pemFileGroup.Controls.Add((System.Windows.Forms.Control)pemBrowseButton);
        pemFileGroup.Location = new System.Drawing.Point(3, 3);
        pemFileGroup.Name = "Dg";
        pemFileGroup.Size = new System.Drawing.Size(574, 74);
        pemFileGroup.TabIndex = 0;
        pemFileGroup.TabStop = false;
        pemFileGroup.Text = "PEM File";
        pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
        pemPasswordLabel.Name = "Di";
        pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
        pemPasswordLabel.TabIndex = 3;
        pemPasswordLabel.Text = "Password (Optional):";
        pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
        pemPasswordTextBox.Name = "DC";
        pemPasswordTextBox.PasswordChar = '*';
        pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
        pemPasswordTextBox.TabIndex = 4;
        pemFileLabel.Location = new System.Drawing.Point(6, 21);
        pemFileLabel.Name = "Dl";
        pemFileLabel.Size = new System.Drawing.Size(120, 13);
        pemFileLabel.TabIndex = 0;
        pemFileLabel.Text = "PEM File Location:";
        pemOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        pemOpenButton.Location = new System.Drawing.Point(493, 45);
        pemOpenButton.Name = "bPEMOpen";
        pemOpenButton.Size = new System.Drawing.Size(75, 23);
        pemOpenButton.TabIndex = 5;
        pemOpenButton.Text = "Open";
        pemOpenButton.Click += new System.EventHandler(OnOpenClick);
        pemFileTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        pemFileTextBox.Location = new System.Drawing.Point(132, 18);
        pemFileTextBox.Name = "Do";
        pemFileTextBox.Size = new System.Drawing.Size(355, 20);
        pemFileTextBox.TabIndex = 1;
        pemBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        pemBrowseButton.Location = new System.Drawing.Point(493, 16);
        pemBrowseButton.Name = "bPEMBrowse";
        pemBrowseButton.Size = new System.Drawing.Size(75, 23);
        pemBrowseButton.TabIndex = 2;
        pemBrowseButton.Text = "Browse...";
        pemBrowseButton.Click += new System.EventHandler(OnBrowseClick);
        pemKeyGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        pemKeyGroup.Controls.Add((System.Windows.Forms.Control)this.pemKeyTextBox);
        pemKeyGroup.Location = new System.Drawing.Point(3, 83);
        pemKeyGroup.Name = "XF";
        pemKeyGroup.Size = new System.Drawing.Size(574, 204);
        pemKeyGroup.TabIndex = 1;
        pemKeyGroup.TabStop = false;
        pemKeyGroup.Text = "PEM-Encoded Key";
        this.pemKeyTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
        this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
        this.pemKeyTextBox.Multiline = true;
        this.pemKeyTextBox.Name = "Xb";
        this.pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
        this.pemKeyTextBox.TabIndex = 0;
        this.publicKeyTab.Controls.Add((System.Windows.Forms.Control)publicKeyDataGroup);
        this.publicKeyTab.Controls.Add((System.Windows.Forms.Control)this.publicKeyGroup);
        this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
        this.publicKeyTab.Name = "u";
        this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
        this.publicKeyTab.TabIndex = 4;
        this.publicKeyTab.Text = "Public Key / Certificate";
        publicKeyDataGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        publicKeyDataGroup.Controls.Add((System.Windows.Forms.Control)this.publicKeyDataTextBox);
        publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
        publicKeyDataGroup.Name = "Xs";
        publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
        publicKeyDataGroup.TabIndex = 1;
        publicKeyDataGroup.TabStop = false;
        publicKeyDataGroup.Text = "Public Key Data";
        this.publicKeyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
        this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
        this.publicKeyDataTextBox.Multiline = true;
        this.publicKeyDataTextBox.Name = "Xk";
        this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
        this.publicKeyDataTextBox.TabIndex = 0;
        this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(OnPublicKeyDataChanged);
        this.publicKeyGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.publicKeyGroup.Controls.Add((System.Windows.Forms.Control)publicKeyOpenButton);
        this.publicKeyGroup.Controls.Add((System.Windows.Forms.Control)publicKeyFileTextBox);
        this.publicKeyGroup.Controls.Add((System.Windows.Forms.Control)this.publicKeyBrowseButton);
        this.publicKeyGroup.Location = new System.Drawing.Point(3, 3);
        this.publicKeyGroup.Name = "Xq";
        this.publicKeyGroup.Size = new System.Drawing.Size(574, 46);
        this.publicKeyGroup.TabIndex = 0;
        this.publicKeyGroup.TabStop = false;
        this.publicKeyGroup.Text = "Public Key";
        publicKeyOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
        publicKeyOpenButton.Name = "Xj";
        publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
        publicKeyOpenButton.TabIndex = 2;
        publicKeyOpenButton.Text = "Open";
        publicKeyOpenButton.Click += new System.EventHandler(OnOpenClick);
        publicKeyFileTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
        publicKeyFileTextBox.Name = "Xy";
        publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
        publicKeyFileTextBox.TabIndex = 0;
        this.publicKeyBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
        this.publicKeyBrowseButton.Name = "XV";
        this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
        this.publicKeyBrowseButton.TabIndex = 1;
        this.publicKeyBrowseButton.Text = "Browse...";
        this.publicKeyBrowseButton.Click += new System.EventHandler(OnBrowseClick);
        this.sshPublicKeyTab.Controls.Add((System.Windows.Forms.Control)sshPublicKeyGroup);
        this.sshPublicKeyTab.Controls.Add((System.Windows.Forms.Control)sshPublicKeyDataGroup);
        this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
        this.sshPublicKeyTab.Name = "A";
        this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
        this.sshPublicKeyTab.TabIndex = 5;
        this.sshPublicKeyTab.Text = "SSH Public Key";
        sshPublicKeyDataGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        sshPublicKeyDataGroup.Controls.Add((System.Windows.Forms.Control)sshPublicKeyDataTextBox);
        sshPublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
        sshPublicKeyDataGroup.Name = "Dr";
        sshPublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
        sshPublicKeyDataGroup.TabIndex = 1;
        sshPublicKeyDataGroup.TabStop = false;
        sshPublicKeyDataGroup.Text = "SSH Public Key Data";
        sshPublicKeyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        sshPublicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
        sshPublicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
        sshPublicKeyDataTextBox.Multiline = true;
        sshPublicKeyDataTextBox.Name = "DP";
        sshPublicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        sshPublicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
        sshPublicKeyDataTextBox.TabIndex = 0;
        sshPublicKeyDataTextBox.ModifiedChanged += new System.EventHandler(OnSshPublicKeyDataChanged);
        sshPublicKeyGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        sshPublicKeyGroup.Controls.Add((System.Windows.Forms.Control)sshOpenButton);
        sshPublicKeyGroup.Controls.Add((System.Windows.Forms.Control)sshPublicKeyFileTextBox);
        sshPublicKeyGroup.Controls.Add((System.Windows.Forms.Control)sshBrowseButton);
        sshPublicKeyGroup.Location = new System.Drawing.Point(3, 3);
        sshPublicKeyGroup.Name = "Dt";
        sshPublicKeyGroup.Size = new System.Drawing.Size(574, 46);
        sshPublicKeyGroup.TabIndex = 0;
        sshPublicKeyGroup.TabStop = false;
        sshPublicKeyGroup.Text = "SSH Public Key";
        sshOpenButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        sshOpenButton.Location = new System.Drawing.Point(493, 17);
        sshOpenButton.Name = "DF";
        sshOpenButton.Size = new System.Drawing.Size(75, 23);
        sshOpenButton.TabIndex = 2;
        sshOpenButton.Text = "Open";
        sshOpenButton.Click += new System.EventHandler(OnOpenClick);
        sshPublicKeyFileTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        sshPublicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
        sshPublicKeyFileTextBox.Name = "Du";
        sshPublicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
        sshPublicKeyFileTextBox.TabIndex = 0;
        sshBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        sshBrowseButton.Location = new System.Drawing.Point(412, 17);
        sshBrowseButton.Name = "Db";
        sshBrowseButton.Size = new System.Drawing.Size(75, 23);
        sshBrowseButton.TabIndex = 1;
        sshBrowseButton.Text = "Browse...";
        sshBrowseButton.Click += new System.EventHandler(OnBrowseClick);
        AcceptButton = okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new System.Drawing.Size(612, 369);
        this.Controls.Add((System.Windows.Forms.Control)this.storeTabs);
        this.Controls.Add((System.Windows.Forms.Control)okButton);
        this.Controls.Add((System.Windows.Forms.Control)createCertificateButton);
        this.Controls.Add((System.Windows.Forms.Control)this.clearButton);
        this.Controls.Add((System.Windows.Forms.Control)cancelButton);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "CertificateSelectorForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Select a Public Key or Certificate";
        this.storeTabs.ResumeLayout(false);
        userStoreTab.ResumeLayout(false);
        userAccountGroup.ResumeLayout(false);
        userCertificatesGroup.ResumeLayout(false);
        userStoreGroup.ResumeLayout(false);
        this.systemStoreTab.ResumeLayout(false);
        systemCertificatesGroup.ResumeLayout(false);
        systemStoreGroup.ResumeLayout(false);
        pfxStoreTab.ResumeLayout(false);
        pfxCertificatesGroup.ResumeLayout(false);
        this.pfxFileGroup.ResumeLayout(false);
        this.pfxFileGroup.PerformLayout();
        pemTab.ResumeLayout(false);
        pemFileGroup.ResumeLayout(false);
        pemFileGroup.PerformLayout();
        pemKeyGroup.ResumeLayout(false);
        pemKeyGroup.PerformLayout();
        this.publicKeyTab.ResumeLayout(false);
        publicKeyDataGroup.ResumeLayout(false);
        publicKeyDataGroup.PerformLayout();
        this.publicKeyGroup.ResumeLayout(false);
        this.publicKeyGroup.PerformLayout();
        this.sshPublicKeyTab.ResumeLayout(false);
        sshPublicKeyDataGroup.ResumeLayout(false);
        sshPublicKeyDataGroup.PerformLayout();
        sshPublicKeyGroup.ResumeLayout(false);
        sshPublicKeyGroup.PerformLayout();
        this.ResumeLayout(false);
    }
    /// <summary>
    /// Deselects the items in the three list views and drops the current choice. The PEM, public
    /// key and SSH tabs keep their text.
    /// </summary>
    private void OnClearClick(object sender, System.EventArgs e) {
        systemCertificatesList.SelectedItems.Clear();
        userCertificatesList.SelectedItems.Clear();
        pfxCertificatesList.SelectedItems.Clear();
        selectedCertificate = null;
        this.clearButton.Enabled = false;
    }
    /// <summary>
    /// Runs on every tab switch. It disables OK until a certificate on the new tab is selected.
    /// Only the system and user tabs reload their store lists here, and only the system tab shows
    /// the create button.
    /// </summary>
    private void OnTabChanged(object sender, System.EventArgs e) {
        okButton.Enabled = false;
        createCertificateButton.Visible = false;
        if (this.storeTabs.SelectedTab == this.systemStoreTab) {
            createCertificateButton.Visible = true;
            LoadStores(1, systemStoreCombo);
        } else if (this.storeTabs.SelectedTab == userStoreTab) {
            LoadUserStores();
        }
    }
    void qYo.r(byte[] data, string a, string b, string c, int d, int
     e) {
    }
    /// <summary>
    /// Keeps an entry unless the dialog is in private key mode and the entry has no private key.
    /// Each kept entry becomes a qXE built from three certificateManager values plus the subject.
    /// </summary>
    void qYo.t(byte[] data, string subject, string issuer, string expiration, bool hasPrivateKey) {
        if (!(privateKeyMode && !hasPrivateKey)) {
            certificates.Add(new qXE(certificateManager.J(), certificateManager.H(), certificateManager.K(), subject));
        }
    }
    void qYo.j(string a, int b, string c, int d) {
    }
    void qYo.iC(int code, string message) {
    }
    void qYo.rX(string storeName) {
        storeNames.Add(storeName);
    }
    /// <summary>
    /// Returns null when nothing is chosen or the choice was cleared.
    /// </summary>
    protected qXE L() {
        qXE certificate = selectedCertificate;
        return certificate;
    }
    /// <summary>
    /// Restores an earlier choice in two passes. The first switch picks the tab that matches the
    /// value H returns. A null certificate picks the system store, and H values not listed leave
    /// the tab unchanged. OnTabChanged is then called directly, because setting the tab that is
    /// already selected raises no event. The second switch fills that tab's controls and selects
    /// the entry. Any exception is reported in a message box.
    /// </summary>
    protected void G(qXE certificate) {
        try {
            if (certificate != null) {
                switch (certificate.H()) {
                    case 0:
                        this.storeTabs.SelectedTab = userStoreTab;
                        break;
                    case 1:
                        this.storeTabs.SelectedTab = this.systemStoreTab;
                        break;
                    case 2:
                        this.storeTabs.SelectedTab = pfxStoreTab;
                        break;
                    case 6:
                        this.storeTabs.SelectedTab = pemTab;
                        break;
                    case 8:
                    case 9:
                        this.storeTabs.SelectedTab = this.publicKeyTab;
                        break;
                    case 10:
                        this.storeTabs.SelectedTab = this.sshPublicKeyTab;
                        break;
                }
            } else {
                this.storeTabs.SelectedTab = this.systemStoreTab;
            }
            OnTabChanged(null, null);
            if (certificate != null) {
                switch (certificate.H()) {
                    case 0:
                        userStoreCombo.SelectedItem = LmE.U(certificate.G());
                        SelectCertificate(userCertificatesList, certificate);
                        break;
                    case 1:
                        systemStoreCombo.SelectedItem = LmE.U(certificate.G());
                        SelectCertificate(systemCertificatesList, certificate);
                        break;
                    case 2:
                        this.pfxFileTextBox.Text = LmE.U(certificate.G());
                        pfxPasswordTextBox.Text = certificate.w();
                        // A PFX file has no store list, so the file is reopened with the saved
                        // password and its certificates are listed before the entry is matched.
                        OpenStore(2, this.pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                        LoadCertificates(pfxCertificatesList);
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
        } catch (System.Exception ex) {
            System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Reloading Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }
    /// <summary>
    /// The label shows the process account as domain and user joined by a backslash, or the user
    /// name alone when the domain is empty.
    /// </summary>
    private void LoadUserStores() {
        string domain = System.Environment.UserDomainName;
        string user = System.Environment.UserName;
        if (domain.Length > 0) {
            userAccountLabel.Text = domain + "\\" + user;
        } else {
            userAccountLabel.Text = user;
        }
        LoadStores(0, userStoreCombo);
    }
    /// <summary>
    /// Clears the combo and the name buffer, then passes storeType to K. It calls R for type 0 and
    /// dB for type 1, and any other type calls neither. Next it copies whatever names rX collected.
    /// Choosing index 0 makes the matching store handler open that store and list its certificates.
    /// An empty result leaves the combo with no selection.
    /// </summary>
    private void LoadStores(int storeType, System.Windows.Forms.ComboBox combo) {
        storeNames.Clear();
        combo.Items.Clear();
        certificateManager.K(storeType);
        switch (storeType) {
            case 0:
                certificateManager.R();
                break;
            case 1:
                certificateManager.dB();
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
    /// Passes the type, the password and the store name (converted through LmE.O) to
    /// certificateManager in this order.
    /// </summary>
    private void OpenStore(int storeType, string store, string password) {
        certificateManager.K(storeType);
        certificateManager.c(password);
        certificateManager.d(LmE.O(store));
    }
    private void OnUserStoreChanged(object sender, System.EventArgs e) {
        // System and user stores are opened with an empty password.
        OpenStore(0, (string) ((System.Windows.Forms.ComboBox) sender).SelectedItem, "");
        LoadCertificates(userCertificatesList);
    }
    private void OnSystemStoreChanged(object sender, System.EventArgs e) {
        OpenStore(1, (string) ((System.Windows.Forms.ComboBox) sender).SelectedItem, "");
        LoadCertificates(systemCertificatesList);
    }
    /// <summary>
    /// Empties the list and the buffer, then calls dd so that t can fill the buffer. Each entry
    /// becomes a row of subject, issuer and short expiration date, tagged with its qXE. The first
    /// row is then selected automatically, which enables OK. An empty store leaves OK as
    /// OnTabChanged set it.
    /// </summary>
    private void LoadCertificates(System.Windows.Forms.ListView list) {
        list.Items.Clear();
        list.Focus();
        certificates.Clear();
        certificateManager.dd();
        foreach (qXE certificate in certificates) {
            System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
            item.Text = certificate.lB();
            item.SubItems.Add(certificate.lm());
            item.SubItems.Add(FormatExpirationDate(certificate.O()));
            item.Tag = certificate;
            list.Items.Add(item);
        }
        certificates.Clear();
        if (list.Items.Count > 0) {
            SelectCertificate(list, (qXE) list.Items[0].Tag);
        }
    }
    /// <summary>
    /// Shared by all three list views. Besides recording the choice, it passes the choice to
    /// certificateManager.J. Clicks that leave nothing selected change nothing.
    /// </summary>
    private void OnCertificateListClick(object sender, System.EventArgs e) {
        System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;
        if (list != null && list.SelectedItems.Count > 0) {
            selectedCertificate = (qXE) list.SelectedItems[0].Tag;
            certificateManager.J(selectedCertificate);
            this.clearButton.Enabled = okButton.Enabled = true;
        }
    }
    /// <summary>
    /// Compares lB of the target with lB of each row through LmE.Lw and selects every row that
    /// matches. When several rows match, selectedCertificate ends up as the last one. When none
    /// match, the list is left with no selection, and the earlier choice and button states stay as
    /// they were.
    /// </summary>
    private void SelectCertificate(System.Windows.Forms.ListView list, qXE certificate) {
        list.SelectedItems.Clear();
        list.Focus();
        foreach (System.Windows.Forms.ListViewItem item in list.Items) {
            qXE candidate = (qXE) item.Tag;
            if (LmE.Lw(certificate.lB(), candidate.lB())) {
                item.Selected = true;
                item.Focused = true;
                selectedCertificate = candidate;
                this.clearButton.Enabled = okButton.Enabled = true;
            }
        }
    }
    /// <summary>
    /// Any sender not tested above is treated as the PEM Browse button. Its filter offers only
    /// private key files in private key mode, and public key files first otherwise.
    /// </summary>
    private void OnBrowseClick(object sender, System.EventArgs e) {
        if (sender == this.pfxBrowseButton) {
            BrowseForFile(this.pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
        } else if (sender == this.publicKeyBrowseButton) {
            BrowseForFile(publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
        } else if (sender == sshBrowseButton) {
            BrowseForFile(sshPublicKeyFileTextBox, "SSH Public Key Files (*)|*");
        } else if (privateKeyMode) {
            BrowseForFile(pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
        } else {
            BrowseForFile(pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv"
            );
        }
    }
    /// <summary>
    /// Appends an All Files entry. For example, the PFX filter becomes two choices: PFX files and
    /// all files. If the user cancels, the text box keeps its old path.
    /// </summary>
    private void BrowseForFile(System.Windows.Forms.TextBox target, string filter) {
        openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
            target.Text = openFileDialog.FileName;
        }
    }
    /// <summary>
    /// Shows the key text from lf. If the converted R value is not empty, it is appended on a new
    /// line. The certificate is then made the current choice.
    /// </summary>
    private void ShowPemKey(qXE certificate) {
        pemFileTextBox.Text = LmE.U(certificate.G());
        pemPasswordTextBox.Text = certificate.w();
        this.pemKeyTextBox.Text = certificate.lf();
        string publicKey = LmE.U(certificate.R());
        if (publicKey.Length > 0) {
            System.Windows.Forms.TextBox keyBox = this.pemKeyTextBox;
            keyBox.Text = keyBox.Text + "\r\n" + publicKey;
        }
        selectedCertificate = certificate;
        this.clearButton.Enabled = okButton.Enabled = true;
    }
    /// <summary>
    /// ModifiedChanged fires only when Modified flips. The check skips the event raised when
    /// ShowPublicKey resets the flag. Clearing Modified after a parse error lets the next edit
    /// raise the event again. Empty text drops the choice and disables OK and Clear.
    /// </summary>
    private void OnPublicKeyDataChanged(object sender, System.EventArgs e) {
        if (publicKeyDataTextBox.Modified) {
            try {
                string data = publicKeyDataTextBox.Text;
                if (data.Length == 0) {
                    ShowPublicKey(null);
                } else {
                    ShowPublicKey(new qXE(LmE.O(data)));
                }
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                publicKeyDataTextBox.Modified = false;
            }
        }
    }
    /// <summary>
    /// When H is 8, the entry came from a file: G supplies the path and R supplies the data.
    /// Otherwise the file box is emptied and G is shown as the data. Resetting Modified keeps these
    /// programmatic writes from being treated as user edits.
    /// </summary>
    private void ShowPublicKey(qXE certificate) {
        if (certificate != null) {
            if (certificate.H() == 8) {
                publicKeyFileTextBox.Text = LmE.U(certificate.G());
                publicKeyDataTextBox.Text = LmE.U(certificate.R());
            } else {
                publicKeyFileTextBox.Text = "";
                publicKeyDataTextBox.Text = LmE.U(certificate.G());
            }
            this.clearButton.Enabled = okButton.Enabled = true;
        } else {
            this.clearButton.Enabled = okButton.Enabled = false;
        }
        publicKeyDataTextBox.Modified = false;
        selectedCertificate = certificate;
    }
    /// <summary>
    /// Follows the same Modified handshake as OnPublicKeyDataChanged. Pasted text is wrapped in a
    /// type 10 qXE with an empty password.
    /// </summary>
    private void OnSshPublicKeyDataChanged(object sender, System.EventArgs e) {
        if (sshPublicKeyDataTextBox.Modified) {
            try {
                string data = sshPublicKeyDataTextBox.Text;
                if (data.Length == 0) {
                    ShowSshPublicKey(null);
                } else {
                    ShowSshPublicKey(new qXE(10, LmE.O(data), "", "*"));
                }
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                sshPublicKeyDataTextBox.Modified = false;
            }
        }
    }
    /// <summary>
    /// Shows R as the data text. A null certificate disables OK and Clear and drops the current
    /// choice.
    /// </summary>
    private void ShowSshPublicKey(qXE certificate) {
        if (certificate != null) {
            sshPublicKeyDataTextBox.Text = LmE.U(certificate.R());
            this.clearButton.Enabled = okButton.Enabled = true;
        } else {
            this.clearButton.Enabled = okButton.Enabled = false;
        }
        sshPublicKeyDataTextBox.Modified = false;
        selectedCertificate = certificate;
    }
    /// <summary>
    /// Each Open button builds a choice from its tab's text boxes. Any failure is shown as an error
    /// message, and the previous choice stays in place.
    /// </summary>
    private void OnOpenClick(object sender, System.EventArgs e) {
        try {
            if (sender == this.pfxOpenButton) {
                OpenStore(2, this.pfxFileTextBox.Text, pfxPasswordTextBox.Text);
                LoadCertificates(pfxCertificatesList);
            } else if (sender == pemOpenButton) {
                ShowPemKey(new qXE(6, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));
            } else if (sender == publicKeyOpenButton) {
                ShowPublicKey(new qXE(publicKeyFileTextBox.Text));
            } else if (sender == sshOpenButton) {
                ShowSshPublicKey(new qXE(10, sshPublicKeyFileTextBox.Text, "", "*"));
            }
        } catch (System.Exception ex) {
            System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Opening File", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }
    /// <summary>
    /// The login form's two values go to userContext. The store list is reloaded only when the user
    /// confirms with OK.
    /// </summary>
    private void OnChangeUserClick(object sender, System.EventArgs e) {
        try {
            qYr loginForm = new qYr();
            if (loginForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                userContext.J(loginForm.O(), loginForm.Y());
                LoadUserStores();
            }
        } catch (System.Exception ex) {
            System.Windows.Forms.MessageBox.Show(this, ex.Message, "Failed User Change", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }
    /// <summary>
    /// Runs only when the operating system's major version is above 5. Otherwise a message points
    /// the user to an external tool.
    /// </summary>
    private void OnCreateCertificateClick(object sender, System.EventArgs e) {
        if (System.Environment.OSVersion.Version.Major > 5) {
            try {
            // A separate qJL is used here, so the form's own certificateManager keeps its current
            // store.
            qJL manager = new qJL(null, new object());
            manager.Q("UsePlatformSecurityAPI=false");
            manager.J(new qXE());
            manager.d().T("1.3.6.1.5.5.7.3.1");
            manager.K(1);
            // The target store comes from the system combo. The selected item may be null if the
            // combo is empty.
            manager.d(LmE.B((string) systemStoreCombo.SelectedItem));
            manager.T(1825);
            manager.L("sha256");
            byte[] serialBytes = new byte[4];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                rng.GetBytes(serialBytes);
            }
            // Masking with int.MaxValue clears the sign bit, so the serial is never negative. For
            // example, the bytes giving -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is 2147483643.
            int serialNumber = System.BitConverter.ToInt32(serialBytes, 0) & int.MaxValue;
            manager.v("CN=MelmeTroServer", serialNumber);
            // The setting changed before creation is switched back after creation. This happens
            // only if creation did not throw.
            manager.Q("UsePlatformSecurityAPI=true");
            // The list is refilled through the form's own manager. The new certificate is then
            // selected by matching it against manager.d().
            LoadCertificates(systemCertificatesList);
            if (systemCertificatesList.Items.Count > 0) {
                SelectCertificate(systemCertificatesList, manager.d());
            }
            } catch (System.Exception ex) {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Creating Certificate", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        } else {
            System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'."
            );
        }
    }
    /// <summary>
    /// Used by FormatExpirationDate. As a static field it is initialised before any call to that
    /// method.
    /// </summary>
    private static System.IFormatProvider InvariantFormat = System.Globalization.CultureInfo.InvariantCulture;
}
}
