/*
 * Implements a modal dialog for picking a certificate or key from the system store, the user
 * store, a PFX file, a PEM file, a public key or certificate file, or SSH public key data, with
 * the constructor's mode argument deciding which tabs remain. The form passes itself to a pGZ
 * instance, and results come back through the pGl callbacks: Rd adds store names to storeNames and
 * x adds entries to certificates. LoadStoreNames and LoadCertificates clear those buffers, call
 * into certManager, copy what arrived into a combo box or list view, and clear the buffers again.
 * Every path ends by setting selectedCertificate, which RQ returns. Rb replays an earlier
 * selection onto the tabs.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using System.Security.Cryptography;

namespace rno150J
{
  internal class pGN : System.Windows.Forms.Form, pGl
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

    /// <summary>
    /// Parses a date that must exactly match "dd-MMM-yyyy HH:mm:ss" and returns it as a short date
    /// in the current culture. For example, "05-Mar-2030 14:00:00" becomes "3/5/2030" under en-US.
    /// Any other shape throws FormatException, and that exception passes out of LoadCertificates.
    /// </summary>
    private static string FormatExpirationDate(string date)
    {
      string sS = DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
      return sS;
    }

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
    private System.Windows.Forms.GroupBox sshKeyDataGroup;
    private System.Windows.Forms.TextBox sshKeyDataTextBox;
    private System.Windows.Forms.GroupBox sshKeyGroup;
    private System.Windows.Forms.Button sshOpenButton;
    private System.Windows.Forms.Button sshBrowseButton;
    private System.Windows.Forms.TextBox sshFileTextBox;
    /// <summary>
    /// Mode 1 builds the public key or certificate selector with all six tabs.
    /// </summary>
    public pGN() : this(1)
    {
    }

    /// <summary>
    /// Holds the current choice, or null when nothing is selected. Selection handlers set it,
    /// OnClearClick resets it, and RQ returns it.
    /// </summary>
    private pev selectedCertificate = null;
    private pGZ certManager = null;
    private pGY userImpersonation = null;
    /// <summary>
    /// The x callback fills this buffer during LoadCertificates, and the buffer is empty again
    /// before that method returns.
    /// </summary>
    private ArrayList certificates = new ArrayList();
    /// <summary>
    /// The Rd callback fills this buffer during LoadStoreNames, and the buffer is empty outside
    /// that call.
    /// </summary>
    private ArrayList storeNames = new ArrayList();
    /// <summary>
    /// True for any mode other than 1. When true, the x callback skips entries without a private
    /// key and the PEM Browse filter lists private key files.
    /// </summary>
    private bool selectPrivateKey = false;
    /// <summary>
    /// Mode 1 keeps every tab and opens on the user store. Any other mode removes the public key
    /// and SSH tabs and opens on the system store. Mode 3 also removes the PEM, PFX and user store
    /// tabs, which leaves only the system store. The closing direct call to OnTabChanged makes the
    /// first store list load even when setting SelectedTab raised no SelectedIndexChanged, for
    /// example when the system tab is already index 0.
    /// </summary>
    public pGN(int n)
    {
      this.selectPrivateKey = (n != 1);
      InitializeComponent();

      this.certManager = new pGZ(this, this);
      this.userImpersonation = new pGY();

      if (this.selectPrivateKey != false)
      {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";

        this.tabControl.TabPages.Remove(this.publicKeyTab);
        this.tabControl.TabPages.Remove(this.sshPublicKeyTab);

        if (n == 3)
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

      this.OnTabChanged(null, null);
    }

    /// <summary>
    /// Builds and lays out the controls and wires every event handler. OK and Clear start disabled
    /// and are enabled only when something is selected. OK and Cancel close the dialog through
    /// their DialogResult values and the form's AcceptButton and CancelButton.
    /// </summary>
    private void InitializeComponent()
    {
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.clearButton = new System.Windows.Forms.Button();
      this.createCertificateButton = new System.Windows.Forms.Button();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.userStoreTab = new System.Windows.Forms.TabPage();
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
      this.sshKeyDataGroup = new System.Windows.Forms.GroupBox();
      this.sshKeyDataTextBox = new System.Windows.Forms.TextBox();
      this.sshKeyGroup = new System.Windows.Forms.GroupBox();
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
      this.sshKeyDataGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(525, 334);
      this.cancelButton.Name = "i";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 6;
      this.cancelButton.Text = "Cancel";
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(444, 334);
      this.okButton.Name = "m";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 5;
      this.okButton.Text = "OK";
      this.okButton.Enabled = false;
      // 
      // clearButton
      // 
      this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.clearButton.Location = new System.Drawing.Point(12, 334);
      this.clearButton.Name = "d";
      this.clearButton.Size = new System.Drawing.Size(75, 23);
      this.clearButton.TabIndex = 6;
      this.clearButton.Text = "Clear";
      this.clearButton.Click += new System.EventHandler(this.OnClearClick);
      this.clearButton.Enabled = false;
      // 
      // createCertificateButton
      // 
      this.createCertificateButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
      this.createCertificateButton.Name = "w";
      this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
      this.createCertificateButton.TabIndex = 6;
      this.createCertificateButton.Text = "Create New Certificate";
      this.createCertificateButton.Click += new System.EventHandler(this.OnCreateCertificateClick);
      // 
      // tabControl
      // 
      this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.tabControl.Controls.Add(this.systemStoreTab);
      this.tabControl.Controls.Add(this.userStoreTab);
      this.tabControl.Controls.Add(this.pfxStoreTab);
      this.tabControl.Controls.Add(this.pemTab);
      this.tabControl.Controls.Add(this.publicKeyTab);
      this.tabControl.Controls.Add(this.sshPublicKeyTab);
      this.tabControl.Location = new System.Drawing.Point(12, 12);
      this.tabControl.Name = "S";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(588, 316);
      this.tabControl.TabIndex = 7;
      this.tabControl.SelectedIndexChanged += new System.EventHandler(this.OnTabChanged);
      // 
      // userStoreTab
      // 
      this.userStoreTab.Controls.Add(this.userAccountGroup);
      this.userStoreTab.Controls.Add(this.userCertificatesGroup);
      this.userStoreTab.Controls.Add(this.userStoreGroup);
      this.userStoreTab.Location = new System.Drawing.Point(4, 22);
      this.userStoreTab.Name = "P";
      this.userStoreTab.Size = new System.Drawing.Size(580, 290);
      this.userStoreTab.TabIndex = 1;
      this.userStoreTab.Text = "User Store";
      // 
      // userAccountGroup
      // 
      this.userAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.userAccountGroup.Controls.Add(this.userAccountLabel);
      this.userAccountGroup.Controls.Add(this.changeUserButton);
      this.userAccountGroup.Location = new System.Drawing.Point(329, 3);
      this.userAccountGroup.Name = "Gq";
      this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
      this.userAccountGroup.TabIndex = 1;
      this.userAccountGroup.TabStop = false;
      this.userAccountGroup.Text = "User Account";
      // 
      // userAccountLabel
      // 
      this.userAccountLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.userAccountLabel.Location = new System.Drawing.Point(6, 22);
      this.userAccountLabel.Name = "GZ";
      this.userAccountLabel.Size = new System.Drawing.Size(155, 18);
      this.userAccountLabel.TabIndex = 0;
      this.userAccountLabel.Text = "Current User";
      // 
      // changeUserButton
      // 
      this.changeUserButton.Location = new System.Drawing.Point(167, 17);
      this.changeUserButton.Name = "Hv";
      this.changeUserButton.Size = new System.Drawing.Size(75, 23);
      this.changeUserButton.TabIndex = 1;
      this.changeUserButton.Text = "Change...";
      this.changeUserButton.Click += new System.EventHandler(this.OnChangeUserClick);
      // 
      // userCertificatesGroup
      // 
      this.userCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.userCertificatesGroup.Controls.Add(this.userCertificatesListView);
      this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      this.userCertificatesGroup.Name = "Z";
      this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      this.userCertificatesGroup.TabIndex = 2;
      this.userCertificatesGroup.TabStop = false;
      this.userCertificatesGroup.Text = "Certificates";
      // 
      // userCertificatesListView
      // 
      this.userCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.userCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.userIssuedToColumn,
            this.userIssuedByColumn,
            this.userExpirationColumn});
      this.userCertificatesListView.Location = new System.Drawing.Point(6, 19);
      this.userCertificatesListView.Name = "Gv";
      this.userCertificatesListView.MultiSelect = false;
      this.userCertificatesListView.HideSelection = false;
      this.userCertificatesListView.FullRowSelect = true;
      this.userCertificatesListView.Size = new System.Drawing.Size(562, 207);
      this.userCertificatesListView.TabIndex = 0;
      this.userCertificatesListView.View = System.Windows.Forms.View.Details;
      this.userCertificatesListView.Click += new System.EventHandler(this.OnCertificateClick);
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
      this.userStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
      this.userStoreGroup.Controls.Add(this.userStoreComboBox);
      this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.userStoreGroup.Name = "Ge";
      this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
      this.userStoreGroup.TabIndex = 0;
      this.userStoreGroup.TabStop = false;
      this.userStoreGroup.Text = "Store";
      // 
      // userStoreComboBox
      // 
      this.userStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.userStoreComboBox.Location = new System.Drawing.Point(6, 19);
      this.userStoreComboBox.Name = "Gb";
      this.userStoreComboBox.Size = new System.Drawing.Size(308, 21);
      this.userStoreComboBox.TabIndex = 0;
      this.userStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnUserStoreChanged);
      // 
      // systemStoreTab
      // 
      this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
      this.systemStoreTab.Controls.Add(this.systemStoreGroup);
      this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
      this.systemStoreTab.Name = "x";
      this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
      this.systemStoreTab.TabIndex = 0;
      this.systemStoreTab.Text = "System Store";
      // 
      // systemCertificatesGroup
      // 
      this.systemCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.systemCertificatesGroup.Controls.Add(this.systemCertificatesListView);
      this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      this.systemCertificatesGroup.Name = "O";
      this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      this.systemCertificatesGroup.TabIndex = 1;
      this.systemCertificatesGroup.TabStop = false;
      this.systemCertificatesGroup.Text = "Certificates";
      // 
      // systemCertificatesListView
      // 
      this.systemCertificatesListView.AllowColumnReorder = true;
      this.systemCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.systemCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.systemIssuedToColumn,
            this.systemIssuedByColumn,
            this.systemExpirationColumn});
      this.systemCertificatesListView.Location = new System.Drawing.Point(6, 19);
      this.systemCertificatesListView.Name = "u";
      this.systemCertificatesListView.MultiSelect = false;
      this.systemCertificatesListView.HideSelection = false;
      this.systemCertificatesListView.FullRowSelect = true;
      this.systemCertificatesListView.Size = new System.Drawing.Size(562, 207);
      this.systemCertificatesListView.TabIndex = 0;
      this.systemCertificatesListView.View = System.Windows.Forms.View.Details;
      this.systemCertificatesListView.Click += new System.EventHandler(this.OnCertificateClick);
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
      this.systemStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.systemStoreGroup.Controls.Add(this.systemStoreComboBox);
      this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.systemStoreGroup.Name = "F";
      this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
      this.systemStoreGroup.TabIndex = 0;
      this.systemStoreGroup.TabStop = false;
      this.systemStoreGroup.Text = "Store";
      // 
      // systemStoreComboBox
      // 
      this.systemStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
      this.systemStoreComboBox.Name = "r";
      this.systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
      this.systemStoreComboBox.TabIndex = 0;
      this.systemStoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.systemStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
      // 
      // pfxStoreTab
      // 
      this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
      this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
      this.pfxStoreTab.Location = new System.Drawing.Point(4, 22);
      this.pfxStoreTab.Name = "t";
      this.pfxStoreTab.Size = new System.Drawing.Size(580, 290);
      this.pfxStoreTab.TabIndex = 2;
      this.pfxStoreTab.Text = "PFX Store";
      // 
      // pfxCertificatesGroup
      // 
      this.pfxCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesListView);
      this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
      this.pfxCertificatesGroup.Name = "Gi";
      this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
      this.pfxCertificatesGroup.TabIndex = 1;
      this.pfxCertificatesGroup.TabStop = false;
      this.pfxCertificatesGroup.Text = "Certificates";
      // 
      // pfxCertificatesListView
      // 
      this.pfxCertificatesListView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.pfxCertificatesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pfxIssuedToColumn,
            this.pfxIssuedByColumn,
            this.pfxExpirationColumn});
      this.pfxCertificatesListView.Location = new System.Drawing.Point(6, 19);
      this.pfxCertificatesListView.Name = "Gm";
      this.pfxCertificatesListView.MultiSelect = false;
      this.pfxCertificatesListView.HideSelection = false;
      this.pfxCertificatesListView.FullRowSelect = true;
      this.pfxCertificatesListView.Size = new System.Drawing.Size(562, 179);
      this.pfxCertificatesListView.TabIndex = 0;
      this.pfxCertificatesListView.View = System.Windows.Forms.View.Details;
      this.pfxCertificatesListView.Click += new System.EventHandler(this.OnCertificateClick);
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
      this.pfxFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
      this.pfxFileGroup.Controls.Add(this.pfxFileTextBox);
      this.pfxFileGroup.Controls.Add(this.pfxPasswordTextBox);
      this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
      this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
      this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
      this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
      this.pfxFileGroup.Name = "Gx";
      this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
      this.pfxFileGroup.TabIndex = 0;
      this.pfxFileGroup.TabStop = false;
      this.pfxFileGroup.Text = "PFX File";
      // 
      // pfxPasswordLabel
      // 
      this.pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
      this.pfxPasswordLabel.Name = "HG";
      this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
      this.pfxPasswordLabel.TabIndex = 3;
      this.pfxPasswordLabel.Text = "Password (Optional):";
      // 
      // pfxFileTextBox
      // 
      this.pfxFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
      this.pfxFileTextBox.Name = "Gc";
      this.pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
      this.pfxFileTextBox.TabIndex = 1;
      // 
      // pfxPasswordTextBox
      // 
      this.pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      this.pfxPasswordTextBox.Name = "HH";
      this.pfxPasswordTextBox.PasswordChar = '*';
      this.pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.pfxPasswordTextBox.TabIndex = 4;
      // 
      // pfxBrowseButton
      // 
      this.pfxBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.pfxBrowseButton.Name = "GP";
      this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.pfxBrowseButton.TabIndex = 2;
      this.pfxBrowseButton.Text = "Browse...";
      this.pfxBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // pfxFileLabel
      // 
      this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
      this.pfxFileLabel.Name = "Hl";
      this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
      this.pfxFileLabel.TabIndex = 0;
      this.pfxFileLabel.Text = "PFX File Location:";
      // 
      // pfxOpenButton
      // 
      this.pfxOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
      this.pfxOpenButton.Name = "GY";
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
      this.pemTab.Name = "N";
      this.pemTab.Size = new System.Drawing.Size(580, 290);
      this.pemTab.TabIndex = 3;
      this.pemTab.Text = "PEM";
      // 
      // pemFileGroup
      // 
      this.pemFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
      this.pemFileGroup.Controls.Add(this.pemPasswordTextBox);
      this.pemFileGroup.Controls.Add(this.pemFileLabel);
      this.pemFileGroup.Controls.Add(this.pemOpenButton);
      this.pemFileGroup.Controls.Add(this.pemFileTextBox);
      this.pemFileGroup.Controls.Add(this.pemBrowseButton);
      this.pemFileGroup.Location = new System.Drawing.Point(3, 3);
      this.pemFileGroup.Name = "He";
      this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
      this.pemFileGroup.TabIndex = 0;
      this.pemFileGroup.TabStop = false;
      this.pemFileGroup.Text = "PEM File";
      // 
      // pemPasswordLabel
      // 
      this.pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
      this.pemPasswordLabel.Name = "Hb";
      this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
      this.pemPasswordLabel.TabIndex = 3;
      this.pemPasswordLabel.Text = "Password (Optional):";
      // 
      // pemPasswordTextBox
      // 
      this.pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      this.pemPasswordTextBox.Name = "Hq";
      this.pemPasswordTextBox.PasswordChar = '*';
      this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      this.pemPasswordTextBox.TabIndex = 4;
      // 
      // pemFileLabel
      // 
      this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
      this.pemFileLabel.Name = "Hi";
      this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
      this.pemFileLabel.TabIndex = 0;
      this.pemFileLabel.Text = "PEM File Location:";
      // 
      // pemOpenButton
      // 
      this.pemOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.pemOpenButton.Location = new System.Drawing.Point(493, 45);
      this.pemOpenButton.Name = "bPEMOpen";
      this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
      this.pemOpenButton.TabIndex = 5;
      this.pemOpenButton.Text = "Open";
      this.pemOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // pemFileTextBox
      // 
      this.pemFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.pemFileTextBox.Location = new System.Drawing.Point(132, 18);
      this.pemFileTextBox.Name = "Hd";
      this.pemFileTextBox.Size = new System.Drawing.Size(355, 20);
      this.pemFileTextBox.TabIndex = 1;
      // 
      // pemBrowseButton
      // 
      this.pemBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.pemBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.pemBrowseButton.Name = "bPEMBrowse";
      this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.pemBrowseButton.TabIndex = 2;
      this.pemBrowseButton.Text = "Browse...";
      this.pemBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // pemKeyGroup
      // 
      this.pemKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.pemKeyGroup.Controls.Add(this.pemKeyTextBox);
      this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
      this.pemKeyGroup.Name = "Gt";
      this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
      this.pemKeyGroup.TabIndex = 1;
      this.pemKeyGroup.TabStop = false;
      this.pemKeyGroup.Text = "PEM-Encoded Key";
      // 
      // pemKeyTextBox
      // 
      this.pemKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
      this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
      this.pemKeyTextBox.Multiline = true;
      this.pemKeyTextBox.Name = "GN";
      this.pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
      this.pemKeyTextBox.TabIndex = 0;
      // 
      // publicKeyTab
      // 
      this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
      this.publicKeyTab.Controls.Add(this.publicKeyGroup);
      this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
      this.publicKeyTab.Name = "c";
      this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
      this.publicKeyTab.TabIndex = 4;
      this.publicKeyTab.Text = "Public Key / Certificate";
      // 
      // publicKeyDataGroup
      // 
      this.publicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.publicKeyDataGroup.Controls.Add(this.publicKeyDataTextBox);
      this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      this.publicKeyDataGroup.Name = "GF";
      this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      this.publicKeyDataGroup.TabIndex = 1;
      this.publicKeyDataGroup.TabStop = false;
      this.publicKeyDataGroup.Text = "Public Key Data";
      // 
      // publicKeyDataTextBox
      // 
      this.publicKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
      this.publicKeyDataTextBox.Multiline = true;
      this.publicKeyDataTextBox.Name = "GO";
      this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
      this.publicKeyDataTextBox.TabIndex = 0;
      this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataChanged);
      // 
      // publicKeyGroup
      // 
      this.publicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
      this.publicKeyGroup.Controls.Add(this.publicKeyFileTextBox);
      this.publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
      this.publicKeyGroup.Location = new System.Drawing.Point(3, 3);
      this.publicKeyGroup.Name = "Gr";
      this.publicKeyGroup.Size = new System.Drawing.Size(574, 46);
      this.publicKeyGroup.TabIndex = 0;
      this.publicKeyGroup.TabStop = false;
      this.publicKeyGroup.Text = "Public Key";
      // 
      // publicKeyOpenButton
      // 
      this.publicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
      this.publicKeyOpenButton.Name = "Gu";
      this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
      this.publicKeyOpenButton.TabIndex = 2;
      this.publicKeyOpenButton.Text = "Open";
      this.publicKeyOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // publicKeyFileTextBox
      // 
      this.publicKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
      this.publicKeyFileTextBox.Name = "GA";
      this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
      this.publicKeyFileTextBox.TabIndex = 0;
      // 
      // publicKeyBrowseButton
      // 
      this.publicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
      this.publicKeyBrowseButton.Name = "Gj";
      this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.publicKeyBrowseButton.TabIndex = 1;
      this.publicKeyBrowseButton.Text = "Browse...";
      this.publicKeyBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
      // 
      // sshPublicKeyTab
      // 
      this.sshPublicKeyTab.Controls.Add(this.sshKeyGroup);
      this.sshPublicKeyTab.Controls.Add(this.sshKeyDataGroup);
      this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
      this.sshPublicKeyTab.Name = "Y";
      this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
      this.sshPublicKeyTab.TabIndex = 5;
      this.sshPublicKeyTab.Text = "SSH Public Key";
      // 
      // sshKeyDataGroup
      // 
      this.sshKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.sshKeyDataGroup.Controls.Add(this.sshKeyDataTextBox);
      this.sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      this.sshKeyDataGroup.Name = "HS";
      this.sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      this.sshKeyDataGroup.TabIndex = 1;
      this.sshKeyDataGroup.TabStop = false;
      this.sshKeyDataGroup.Text = "SSH Public Key Data";
      // 
      // sshKeyDataTextBox
      // 
      this.sshKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      this.sshKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.sshKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
      this.sshKeyDataTextBox.Multiline = true;
      this.sshKeyDataTextBox.Name = "Hx";
      this.sshKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.sshKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
      this.sshKeyDataTextBox.TabIndex = 0;
      this.sshKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnSshKeyDataChanged);
      // 
      // sshKeyGroup
      // 
      this.sshKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.sshKeyGroup.Controls.Add(this.sshOpenButton);
      this.sshKeyGroup.Controls.Add(this.sshFileTextBox);
      this.sshKeyGroup.Controls.Add(this.sshBrowseButton);
      this.sshKeyGroup.Location = new System.Drawing.Point(3, 3);
      this.sshKeyGroup.Name = "HP";
      this.sshKeyGroup.Size = new System.Drawing.Size(574, 46);
      this.sshKeyGroup.TabIndex = 0;
      this.sshKeyGroup.TabStop = false;
      this.sshKeyGroup.Text = "SSH Public Key";
      // 
      // sshOpenButton
      // 
      this.sshOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
      this.sshOpenButton.Name = "Ht";
      this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
      this.sshOpenButton.TabIndex = 2;
      this.sshOpenButton.Text = "Open";
      this.sshOpenButton.Click += new System.EventHandler(this.OnOpenClick);
      // 
      // sshFileTextBox
      // 
      this.sshFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.sshFileTextBox.Location = new System.Drawing.Point(6, 19);
      this.sshFileTextBox.Name = "Hc";
      this.sshFileTextBox.Size = new System.Drawing.Size(400, 20);
      this.sshFileTextBox.TabIndex = 0;
      // 
      // sshBrowseButton
      // 
      this.sshBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
      this.sshBrowseButton.Name = "HN";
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
      this.sshKeyDataGroup.ResumeLayout(false);
      this.sshKeyDataGroup.PerformLayout();
      this.sshKeyGroup.ResumeLayout(false);
      this.sshKeyGroup.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Clears the row selection on all three list views and forgets the chosen entry. Text already
    /// shown on the PEM, public key and SSH tabs stays in place.
    /// </summary>
    private void OnClearClick(object sender, EventArgs e)
    {
      this.systemCertificatesListView.SelectedItems.Clear();
      this.userCertificatesListView.SelectedItems.Clear();
      this.pfxCertificatesListView.SelectedItems.Clear();
      this.selectedCertificate = null;
      this.clearButton.Enabled = false;
    }

    /// <summary>
    /// Runs on every tab switch and disables OK first. For a store tab it reloads the store names,
    /// which selects index 0, raises the combo box's change handler, loads that store's
    /// certificates and selects the first one, so OK is enabled again if the store has any
    /// certificates. Create New Certificate is visible only on the system tab.
    /// </summary>
    private void OnTabChanged(object sender, EventArgs e)
    {
      this.okButton.Enabled = false;
      this.createCertificateButton.Visible = false;

      if (this.tabControl.SelectedTab == this.systemStoreTab) //SYSTEM STORE
      {
        this.createCertificateButton.Visible = true;
        this.LoadStoreNames(1, this.systemStoreComboBox);
      }
      else if (this.tabControl.SelectedTab == this.userStoreTab) //USER STORE
      {
        this.LoadUserStores();
      }
    }

    #region pGl Members

    void pGl.R(byte[] data, string str1, string str2, string str3, int i, int n2)
    {
      //Not Available
    }

    /// <summary>
    /// Callback raised while certManager.nT runs. It keeps an entry only when private keys are not
    /// required or the entry has one. The entry is built from certManager's T, Q and K values at
    /// the moment of the callback, plus str1.
    /// </summary>
    void pGl.x(byte[] data, string str1, string str2, string str3, bool hasPrivateKey)
    {
      if (!this.selectPrivateKey || hasPrivateKey)
        certificates.Add(new pev(certManager.T(), certManager.Q(), certManager.K(), str1));
    }

    void pGl.P(string str1, int i, string str2, int f2)
    {
      //Not Available
    }

    void pGl.ha(int n1, string str2)
    {
      //Not Available
    }

    /// <summary>
    /// Callback raised during LoadStoreNames, once for each store name reported.
    /// </summary>
    void pGl.Rd(string str)
    {
      this.storeNames.Add(str);
    }
    #endregion //pGl Members

    /// <summary>
    /// Returns the last selection, or null if none was made or Clear was pressed.
    /// </summary>
    protected pev RQ()
    {
      return this.selectedCertificate;
    }

    /// <summary>
    /// Restores an earlier selection in two passes. The first pass picks the tab from cs.D(): 0 is
    /// the user store, 1 the system store, 2 PFX, 6 PEM, 8 or 9 public key, and 10 SSH; other codes
    /// leave the tab unchanged and null picks the system tab. OnTabChanged then reloads the store
    /// lists, and the second pass selects the matching store, file or row. Any failure, such as a
    /// PFX file that no longer opens, is shown in a message box instead of propagating.
    /// </summary>
    protected void Rb(pev cs)
    {
      try
      {
        if (cs != null)
        {
          switch (cs.D())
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

        this.OnTabChanged(null, null);

        if (cs != null)
        {
          switch (cs.D())
          {
            case 0:
              // Setting the store name raises OnUserStoreChanged, which reloads the list before
              // SelectCertificate searches it.
              this.userStoreComboBox.SelectedItem = XTK.NU(cs.p());
              this.SelectCertificate(this.userCertificatesListView, cs);
              break;

            case 1:
              this.systemStoreComboBox.SelectedItem = XTK.NU(cs.p());
              this.SelectCertificate(this.systemCertificatesListView, cs);
              break;

            case 2:
              // The PFX tab has no change event, so the file is opened and listed explicitly
              // before the row is matched.
              this.pfxFileTextBox.Text = XTK.NU(cs.p());
              this.pfxPasswordTextBox.Text = cs.i();
              this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
              this.LoadCertificates(this.pfxCertificatesListView);
              this.SelectCertificate(this.pfxCertificatesListView, cs);
              break;

            case 6:
              this.ShowPemKey(cs);
              break;

            case 8:
            case 9:
              this.ShowPublicKey(cs);
              break;

            case 10:
              this.ShowSshKey(cs);
              break;
          }
        }
      }
      catch (Exception exc)
      {
        MessageBox.Show(this, exc.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void LoadUserStores()
    {
      string udn = Environment.UserDomainName;
      string un = Environment.UserName;

      if (udn.Length > 0)
      {
        this.userAccountLabel.Text = udn + "\\" + un;
      }
      else
      {
        this.userAccountLabel.Text = un;
      }

      this.LoadStoreNames(0, this.userStoreComboBox);
    }

    /// <summary>
    /// n selects the store kind: 0 for user stores through nc and 1 for system stores through nX.
    /// The names arrive through the Rd callback. Setting SelectedIndex to 0 on the freshly cleared
    /// combo box raises its change handler, which loads the first store's certificates. An empty
    /// result leaves no selection and loads nothing.
    /// </summary>
    private void LoadStoreNames(int n, ComboBox cmb)
    {
      this.storeNames.Clear();
      cmb.Items.Clear();

      this.certManager.MI(n);
      switch (n)
      {
        case 0:
          certManager.nc();
          break;

        case 1:
          certManager.nX();
          break;
      }

      string str;
      foreach (object obj in this.storeNames)
      {
        str = (string)obj;
        cmb.Items.Add(str);
      }

      if (cmb.Items.Count > 0)
      {
        cmb.SelectedIndex = 0;
      }

      this.storeNames.Clear();
    }

    /// <summary>
    /// Sets the store kind, then the password, then the store name passed through XTK.Nd. The store
    /// tabs pass an empty password and the PFX tab passes its password box.
    /// </summary>
    private void OpenStore(int n, string str, string str2)
    {
      this.certManager.MI(n);
      this.certManager.Mt(str2);
      this.certManager.Ma(XTK.Nd(str));
    }

    private void OnUserStoreChanged(object sender, EventArgs e)
    {
      this.OpenStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      this.LoadCertificates(this.userCertificatesListView);
    }

    private void OnSystemStoreChanged(object sender, EventArgs e)
    {
      this.OpenStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
      this.LoadCertificates(this.systemCertificatesListView);
    }

    /// <summary>
    /// nT raises the x callback for each entry, which fills certificates. Each entry then becomes a
    /// row: uk() in Issued To, un() in Issued By and the formatted uX() in Expiration Date, with
    /// the entry kept in Tag. The first row is selected automatically, so a non-empty store always
    /// ends with a selection.
    /// </summary>
    private void LoadCertificates(ListView lv)
    {
      lv.Items.Clear();
      lv.Focus();

      this.certificates.Clear();
      this.certManager.nT();

      pev cert;
      ListViewItem lvi;

      foreach (object obj in this.certificates)
      {
        cert = (pev)obj;
        lvi = new ListViewItem();
        lvi.Text = cert.uk();
        lvi.SubItems.Add(cert.un());
        lvi.SubItems.Add(FormatExpirationDate(cert.uX()));
        lvi.Tag = cert;

        lv.Items.Add(lvi);
      }

      this.certificates.Clear();

      if (lv.Items.Count > 0)
      {
        this.SelectCertificate(lv, (pev)lv.Items[0].Tag);
      }
    }

    /// <summary>
    /// Shared by the three certificate lists. A click that leaves no row selected is ignored.
    /// Otherwise the row's entry becomes the selection and is passed to certManager.RZ.
    /// </summary>
    private void OnCertificateClick(object sender, EventArgs e)
    {
      ListView lv = sender as ListView;

      if (lv == null || lv.SelectedItems.Count <= 0)
        return;

      this.selectedCertificate = (pev)lv.SelectedItems[0].Tag;
      this.certManager.RZ(this.selectedCertificate);

      this.clearButton.Enabled = this.okButton.Enabled = true;
    }

    /// <summary>
    /// Matches rows by comparing uk() values with XTK.ap. Because MultiSelect is off, a later match
    /// replaces an earlier one, so selectedCertificate ends as the last matching row. If no row
    /// matches, the list is left unselected and selectedCertificate and the buttons keep their
    /// previous state. Unlike a click, this method does not call RZ.
    /// </summary>
    private void SelectCertificate(ListView lv, pev cert)
    {
      lv.SelectedItems.Clear();
      lv.Focus();

      ListViewItem lvi;
      pev itemCert;
      foreach (object obj in lv.Items)
      {
        lvi = (ListViewItem)obj;
        itemCert = (pev)lvi.Tag;

        if (XTK.ap(cert.uk(), itemCert.uk()))
        {
          lvi.Selected = true;
          lvi.Focused = true;
          this.selectedCertificate = itemCert;

          this.clearButton.Enabled = this.okButton.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Routes each Browse button to its text box. The PEM button is the fall-through case, and its
    /// filter depends on whether private keys are required.
    /// </summary>
    private void OnBrowseClick(object sender, EventArgs e)
    {
      if (sender == this.pfxBrowseButton)
        this.BrowseForFile(this.pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
      else if (sender == this.publicKeyBrowseButton)
        this.BrowseForFile(this.publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
      else if (sender == this.sshBrowseButton)
        this.BrowseForFile(this.sshFileTextBox, "SSH Public Key Files (*)|*");
      else if (this.selectPrivateKey != false)
        this.BrowseForFile(this.pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
      else
        this.BrowseForFile(this.pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
    }

    /// <summary>
    /// Appends an All Files entry, so the PFX filter becomes "PFX Files
    /// (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". If the dialog is cancelled, the text box is
    /// left unchanged.
    /// </summary>
    private void BrowseForFile(TextBox tb, string str)
    {
      this.openFileDialog.Filter = str + "|All Files (*.*)|*.*";

      if (this.openFileDialog.ShowDialog() == DialogResult.OK)
      {
        tb.Text = this.openFileDialog.FileName;
      }
    }

    /// <summary>
    /// Fills the PEM tab from the entry. The key box shows uW(), followed on a new line by y() when
    /// y() is not empty. The entry becomes the selection.
    /// </summary>
    private void ShowPemKey(pev key)
    {
      this.pemFileTextBox.Text = XTK.NU(key.p());
      this.pemPasswordTextBox.Text = key.i();

      string str = key.uW();
      this.pemKeyTextBox.Text = key.uW();

      string str2 = XTK.NU(key.y());
      if (str2.Length > 0)
        this.pemKeyTextBox.Text += "\r\n" + str2;

      this.selectedCertificate = key;
      this.clearButton.Enabled = this.okButton.Enabled = true;
    }

    /// <summary>
    /// ModifiedChanged fires when Modified turns true and also when it turns false. The guard
    /// ignores the false transitions, including the ones ShowPublicKey causes when it resets the
    /// flag. Empty text clears the selection. After a parse error the flag is reset so that the
    /// next edit fires the event again.
    /// </summary>
    private void OnPublicKeyDataChanged(object sender, EventArgs e)
    {
      if (this.publicKeyDataTextBox.Modified)
      {
        try
        {
          string s = this.publicKeyDataTextBox.Text;

          if (s.Length == 0)
            this.ShowPublicKey(null);
          else
            this.ShowPublicKey(new pev(XTK.Nd(s)));
        }
        catch (Exception exc)
        {
          MessageBox.Show(this, exc.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
          this.publicKeyDataTextBox.Modified = false;
        }
      }
    }

    /// <summary>
    /// A code 8 entry fills both the path box and the data box from y(). Any other entry clears the
    /// path and shows p() as the data. Null disables OK and Clear. Modified is reset at the end so
    /// that text set here does not count as a user edit.
    /// </summary>
    private void ShowPublicKey(pev key)
    {
      if (key != null)
      {
        if (key.D() == 8)
        {
          this.publicKeyFileTextBox.Text = XTK.NU(key.p());
          this.publicKeyDataTextBox.Text = XTK.NU(key.y());
        }
        else
        {
          this.publicKeyFileTextBox.Text = "";
          this.publicKeyDataTextBox.Text = XTK.NU(key.p());
        }

        this.clearButton.Enabled = this.okButton.Enabled = true;
      }
      else
      {
        this.clearButton.Enabled = this.okButton.Enabled = false;
      }

      this.publicKeyDataTextBox.Modified = false;
      this.selectedCertificate = key;
    }

    /// <summary>
    /// Works like OnPublicKeyDataChanged, but builds a code 10 entry from the pasted text through
    /// XTK.Nd.
    /// </summary>
    private void OnSshKeyDataChanged(object sender, EventArgs e)
    {
      if (this.sshKeyDataTextBox.Modified)
      {
        try
        {
          string s = this.sshKeyDataTextBox.Text;

          if (s.Length == 0)
            this.ShowSshKey(null);
          else
            this.ShowSshKey(new pev(10, XTK.Nd(s), "", "*"));
        }
        catch (Exception exc)
        {
          MessageBox.Show(this, exc.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
          this.sshKeyDataTextBox.Modified = false;
        }
      }
    }

    /// <summary>
    /// Shows y() of the entry, or disables OK and Clear for null. Modified is reset for the same
    /// reason as in ShowPublicKey.
    /// </summary>
    private void ShowSshKey(pev key)
    {
      if (key != null)
      {
        this.sshKeyDataTextBox.Text = XTK.NU(key.y());
        this.clearButton.Enabled = this.okButton.Enabled = true;
      }
      else
      {
        this.clearButton.Enabled = this.okButton.Enabled = false;
      }

      this.sshKeyDataTextBox.Modified = false;
      this.selectedCertificate = key;
    }

    /// <summary>
    /// One handler serves all four Open buttons. The PFX button opens the file and lists its
    /// certificates. The others build the entry directly: code 6 with the PEM password, the
    /// one-argument constructor for public key files, and code 10 for SSH. Any exception is shown
    /// as a message box.
    /// </summary>
    private void OnOpenClick(object sender, EventArgs e)
    {
      try
      {
        if (sender == this.pfxOpenButton)
        {
          this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
          this.LoadCertificates(this.pfxCertificatesListView);
        }
        else if (sender == this.pemOpenButton)
        {
          this.ShowPemKey(new pev(6, this.pemFileTextBox.Text, this.pemPasswordTextBox.Text, "*"));
        }
        else if (sender == this.publicKeyOpenButton)
        {
          this.ShowPublicKey(new pev(this.publicKeyFileTextBox.Text));
        }
        else if (sender == this.sshOpenButton)
        {
          this.ShowSshKey(new pev(10, this.sshFileTextBox.Text, "", "*"));
        }
      }
      catch (Exception exc)
      {
        MessageBox.Show(this, exc.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// If the pGR dialog returns OK, its two values are passed to userImpersonation.r. The user
    /// stores are then reloaded so the account label and store list reflect the change. Errors are
    /// shown as a message box instead of propagating.
    /// </summary>
    private void OnChangeUserClick(object sender, EventArgs e)
    {

      try
      {
        pGR cgpm = new pGR();

        if (cgpm.ShowDialog(this) == DialogResult.OK)
        {
          this.userImpersonation.r(cgpm.p(), cgpm.G());
          this.LoadUserStores();
        }
      }
      catch (Exception exc)
      {
        MessageBox.Show(this, exc.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// On OS major version 5 or lower, only a message is shown. Otherwise a separate pGZ without
    /// this form as callback target creates a certificate in the store chosen on the system tab.
    /// The system list is then reloaded and the new certificate is selected by matching its uk().
    /// </summary>
    private void OnCreateCertificateClick(object sender, EventArgs e)
    {
    
      if (System.Environment.OSVersion.Version.Major <= 5)
      {
        System.Windows.Forms.MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
      }
      else
      {
        try
        {
        // UsePlatformSecurityAPI is switched off for the creation steps and switched back on after
        // r.
        pGZ cgpm = new pGZ(null, new object());
        cgpm.p("UsePlatformSecurityAPI=false");

        cgpm.RZ(new pev());

        cgpm.X().u("1.3.6.1.5.5.7.3.1"); //Enhanced Key Usage OID - Server Authentication
        cgpm.MI(1);
        // The store is picked from the system combo box.
        cgpm.Ma(XTK.NQ((string)this.systemStoreComboBox.SelectedItem));
        cgpm.Mn(1825);
        cgpm.MC("sha256");
        // Four random bytes form the serial number. Masking with int.MaxValue clears the sign bit,
        // so the result lies between 0 and 2147483647; for example, bytes FF FF FF FF read as -1,
        // which becomes 2147483647.
        byte[] serialBytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
          rng.GetBytes(serialBytes);
        cgpm.r("CN=MelmeTroServer", BitConverter.ToInt32(serialBytes, 0) & int.MaxValue);

        cgpm.p("UsePlatformSecurityAPI=true");

        this.LoadCertificates(this.systemCertificatesListView);

        if (this.systemCertificatesListView.Items.Count > 0)
          this.SelectCertificate(this.systemCertificatesListView, cgpm.X());
        }
        catch (Exception ex)
        {
          MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Makes the MMM month field in FormatExpirationDate parse English abbreviations such as "Mar"
    /// whatever the user's locale is.
    /// </summary>
    private static IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
  }
}
