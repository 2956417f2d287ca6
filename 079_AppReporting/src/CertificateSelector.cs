/*
 * A Windows Forms dialog that lets the user pick a certificate or key from one of six tabs: system
 * store, user store, PFX file, PEM file, public key/certificate file, or SSH public key. A
 * CertificateBuilder created with this form as its sink reports results back through the
 * ICertificateSink2 callbacks. Store names arrive through Ak into storeNames and fill a combo box.
 * Certificates arrive through t into certificates and become list rows tagged with their
 * CertificateEntry. Picking a store or opening a file fills a list or text box, and the current
 * choice is kept in selectedCertificate. OK and Clear are enabled only while there is a choice.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Globalization;

namespace App.Reporting
{
  /// <summary>
  /// A dialog form that also acts as the certificate sink, so it can collect what its own
  /// certificateBuilder reports.
  /// </summary>
  internal class CertificateSelector : System.Windows.Forms.Form, ICertificateSink2
  {
    /// <summary>
    /// Parses the exact pattern "dd-MMM-yyyy HH:mm:ss" with invariant month names and returns the
    /// short date in the current culture. Input that does not match throws FormatException.
    /// </summary>
    private static string FormatExpirationDate(string value)
    {
      string result = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", Invariant).ToShortDateString();
      return result;
    }

    private System.Windows.Forms.Button  cancelButton;
    private System.Windows.Forms.Button  okButton;
    private System.Windows.Forms.Button  clearButton;
    private System.Windows.Forms.Button  createCertificateButton;
    private System.Windows.Forms.TabControl  tabControl;
    private System.Windows.Forms.TabPage  systemStoreTab;
    private System.Windows.Forms.TabPage  userStoreTab;
    private System.Windows.Forms.TabPage  pfxStoreTab;
    private System.Windows.Forms.TabPage  pemTab;
    private System.Windows.Forms.TabPage  publicKeyTab;
    private System.Windows.Forms.TabPage  sshPublicKeyTab;
    private System.Windows.Forms.GroupBox  systemStoreGroup;
    private System.Windows.Forms.GroupBox  systemCertificatesGroup;
    private System.Windows.Forms.ComboBox  systemStoreComboBox;
    private System.Windows.Forms.ListView  systemCertificatesList;
    private System.Windows.Forms.ColumnHeader  systemIssuedToColumn;
    private System.Windows.Forms.ColumnHeader  systemIssuedByColumn;
    private System.Windows.Forms.ColumnHeader  systemExpirationColumn;
    private System.Windows.Forms.GroupBox  userCertificatesGroup;
    private System.Windows.Forms.ListView  userCertificatesList;
    private System.Windows.Forms.ColumnHeader  userIssuedToColumn;
    private System.Windows.Forms.ColumnHeader  userIssuedByColumn;
    private System.Windows.Forms.ColumnHeader  userExpirationColumn;
    private System.Windows.Forms.GroupBox  userStoreGroup;
    private System.Windows.Forms.ComboBox  userStoreComboBox;
    private System.Windows.Forms.GroupBox  userAccountGroup;
    private System.Windows.Forms.GroupBox  pfxCertificatesGroup;
    private System.Windows.Forms.ListView  pfxCertificatesList;
    private System.Windows.Forms.ColumnHeader  pfxIssuedToColumn;
    private System.Windows.Forms.ColumnHeader  pfxIssuedByColumn;
    private System.Windows.Forms.ColumnHeader  pfxExpirationColumn;
    private System.Windows.Forms.GroupBox  pfxFileGroup;
    private System.Windows.Forms.Button  pfxBrowseButton;
    private System.Windows.Forms.GroupBox  pemKeyGroup;
    private System.Windows.Forms.TextBox  pemKeyTextBox;
    private System.Windows.Forms.TextBox  pfxFileTextBox;
    private System.Windows.Forms.Button  pfxOpenButton;
    private System.Windows.Forms.GroupBox  publicKeyDataGroup;
    private System.Windows.Forms.TextBox  publicKeyDataTextBox;
    private System.Windows.Forms.GroupBox  publicKeyGroup;
    private System.Windows.Forms.Button  publicKeyOpenButton;
    private System.Windows.Forms.Button  publicKeyBrowseButton;
    private System.Windows.Forms.TextBox  publicKeyFileTextBox;
    private System.Windows.Forms.OpenFileDialog  openFileDialog;
    private System.Windows.Forms.Label  userAccountLabel;
    private System.Windows.Forms.Button  changeUserButton;
    private System.Windows.Forms.Label  pfxPasswordLabel;
    private System.Windows.Forms.TextBox  pfxPasswordTextBox;
    private System.Windows.Forms.Label  pfxFileLabel;
    private System.Windows.Forms.GroupBox  pemFileGroup;
    private System.Windows.Forms.Label  pemPasswordLabel;
    private System.Windows.Forms.TextBox  pemPasswordTextBox;
    private System.Windows.Forms.Label  pemFileLabel;
    private System.Windows.Forms.Button  pemOpenButton;
    private System.Windows.Forms.TextBox  pemFileTextBox;
    private System.Windows.Forms.Button  pemBrowseButton;
    private System.Windows.Forms.GroupBox  sshKeyDataGroup;
    private System.Windows.Forms.TextBox  sshKeyDataTextBox;
    private System.Windows.Forms.GroupBox  sshKeyGroup;
    private System.Windows.Forms.Button  sshOpenButton;
    private System.Windows.Forms.Button  sshBrowseButton;
    private System.Windows.Forms.TextBox  sshKeyFileTextBox;

    /// <summary>
    /// Mode 1 gives the public key / certificate selector with all six tabs.
    /// </summary>
    public CertificateSelector() : this(1)
    {
    }

    /// <summary>
    /// selectedCertificate is the current choice and is returned by GetSelectedCertificate. It is
    /// set by clicks, SelectCertificate and the Show* methods, and reset by OnClearClick.
    /// </summary>
    private CertificateEntry    selectedCertificate = null;  private CertificateBuilder    certificateBuilder = null;
    /// <summary>
    /// certificates is only a scratch buffer for LoadCertificates: the t callback fills it and it
    /// is cleared before and after each load.
    /// </summary>
    private UserStore    userStore = null;  private System.Collections.ArrayList certificates = new System.Collections.ArrayList();
    /// <summary>
    /// Scratch buffer filled only by the Ak callback and drained by LoadStoreNames.
    /// </summary>
    private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
    private bool                 privateKeyMode = false;

    /// <summary>
    /// Any mode other than 1 selects a private key. Public key and SSH tabs are removed, and mode 3
    /// also removes PEM, PFX and user store tabs, leaving only the system store.
    /// </summary>
    public CertificateSelector(int mode)
    {
      privateKeyMode = (mode != 1);
      InitializeComponent();
      // The builder needs the controls to exist, because its callbacks end up filling lists and
      // combos.
      certificateBuilder = new CertificateBuilder(this, this);
      userStore = new UserStore  (                 );
      if (privateKeyMode)
      {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        tabControl.TabPages.Remove(publicKeyTab);
        tabControl.TabPages.Remove(sshPublicKeyTab);
        if (mode == 3)
        {
          tabControl.TabPages.Remove(this.pemTab);
          tabControl.TabPages.Remove(pfxStoreTab);
          tabControl.TabPages.Remove(userStoreTab);
        }
        tabControl.SelectedTab = systemStoreTab;
      }
      else
      {
        tabControl.SelectedTab = userStoreTab;
      }
      // Called directly so the starting tab loads its store names even when setting SelectedTab
      // raises no change event, for example when the system tab is already index 0.
      OnTabChanged(null, null);
    }

    /// <summary>
    /// Lays out all controls and wires their events. The three list views share OnCertificateClick,
    /// and every Open and Browse button shares one handler that branches on sender. OK and Clear
    /// start disabled.
    /// </summary>
    private void InitializeComponent()
    {
      cancelButton= new System.Windows.Forms.Button();
      okButton= new System.Windows.Forms.Button();
      clearButton= new System.Windows.Forms.Button();
      createCertificateButton= new System.Windows.Forms.Button();
      this.openFileDialog= new System.Windows.Forms.OpenFileDialog();
      tabControl= new System.Windows.Forms.TabControl();
      systemStoreTab= new System.Windows.Forms.TabPage();
      this.systemCertificatesGroup= new System.Windows.Forms.GroupBox();
      this.systemCertificatesList= new System.Windows.Forms.ListView();
      systemIssuedToColumn= new System.Windows.Forms.ColumnHeader();
      this.systemIssuedByColumn= new System.Windows.Forms.ColumnHeader();
      this.systemExpirationColumn= new System.Windows.Forms.ColumnHeader();
      systemStoreGroup= new System.Windows.Forms.GroupBox();
      systemStoreComboBox= new System.Windows.Forms.ComboBox();
      userStoreTab= new System.Windows.Forms.TabPage();
      userAccountGroup= new System.Windows.Forms.GroupBox();
      this.userAccountLabel= new System.Windows.Forms.Label();
      changeUserButton= new System.Windows.Forms.Button();
      this.userCertificatesGroup= new System.Windows.Forms.GroupBox();
      userCertificatesList= new System.Windows.Forms.ListView();
      this.userIssuedToColumn= new System.Windows.Forms.ColumnHeader();
      userIssuedByColumn= new System.Windows.Forms.ColumnHeader();
      this.userExpirationColumn= new System.Windows.Forms.ColumnHeader();
      this.userStoreGroup= new System.Windows.Forms.GroupBox();
      userStoreComboBox= new System.Windows.Forms.ComboBox();
      pfxStoreTab= new System.Windows.Forms.TabPage();
      pfxCertificatesGroup= new System.Windows.Forms.GroupBox();
      pfxCertificatesList= new System.Windows.Forms.ListView();
      pfxIssuedToColumn= new System.Windows.Forms.ColumnHeader();
      this.pfxIssuedByColumn= new System.Windows.Forms.ColumnHeader();
      this.pfxExpirationColumn= new System.Windows.Forms.ColumnHeader();
      this.pfxFileGroup= new System.Windows.Forms.GroupBox();
      pfxPasswordLabel= new System.Windows.Forms.Label();
      pfxFileTextBox= new System.Windows.Forms.TextBox();
      pfxPasswordTextBox= new System.Windows.Forms.TextBox();
      this.pfxBrowseButton= new System.Windows.Forms.Button();
      pfxFileLabel= new System.Windows.Forms.Label();
      this.pfxOpenButton= new System.Windows.Forms.Button();
      this.pemTab= new System.Windows.Forms.TabPage();
      pemFileGroup= new System.Windows.Forms.GroupBox();
      pemPasswordLabel= new System.Windows.Forms.Label();
      pemPasswordTextBox= new System.Windows.Forms.TextBox();
      pemFileLabel= new System.Windows.Forms.Label();
      pemOpenButton= new System.Windows.Forms.Button();
      pemFileTextBox= new System.Windows.Forms.TextBox();
      pemBrowseButton= new System.Windows.Forms.Button();
      pemKeyGroup= new System.Windows.Forms.GroupBox();
      this.pemKeyTextBox= new System.Windows.Forms.TextBox();
      publicKeyTab= new System.Windows.Forms.TabPage();
      publicKeyDataGroup= new System.Windows.Forms.GroupBox();
      this.publicKeyDataTextBox= new System.Windows.Forms.TextBox();
      publicKeyGroup= new System.Windows.Forms.GroupBox();
      this.publicKeyOpenButton= new System.Windows.Forms.Button();
      this.publicKeyFileTextBox= new System.Windows.Forms.TextBox();
      this.publicKeyBrowseButton= new System.Windows.Forms.Button();
      sshPublicKeyTab= new System.Windows.Forms.TabPage();
      sshKeyDataGroup= new System.Windows.Forms.GroupBox();
      sshKeyDataTextBox= new System.Windows.Forms.TextBox();
      sshKeyGroup= new System.Windows.Forms.GroupBox();
      sshOpenButton= new System.Windows.Forms.Button();
      sshKeyFileTextBox= new System.Windows.Forms.TextBox();
      sshBrowseButton= new System.Windows.Forms.Button();
      tabControl.SuspendLayout();
      userStoreTab.SuspendLayout();
      userAccountGroup.SuspendLayout();
      this.userCertificatesGroup.SuspendLayout();
      this.userStoreGroup.SuspendLayout();
      systemStoreTab.SuspendLayout();
      this.systemCertificatesGroup.SuspendLayout();
      systemStoreGroup.SuspendLayout();
      pfxStoreTab.SuspendLayout();
      pfxCertificatesGroup.SuspendLayout();
      this.pfxFileGroup.SuspendLayout();
      this.pemTab.SuspendLayout();
      pemFileGroup.SuspendLayout();
      pemKeyGroup.SuspendLayout();
      publicKeyTab.SuspendLayout();
      publicKeyDataGroup.SuspendLayout();
      publicKeyGroup.SuspendLayout();
      sshPublicKeyTab.SuspendLayout();
      sshKeyDataGroup.SuspendLayout();
      this.SuspendLayout();
      cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      cancelButton.Location = new System.Drawing.Point(525, 334);
      cancelButton.Name = "cancelButton";
      cancelButton.Size = new System.Drawing.Size(75, 23);
      cancelButton.TabIndex = 6;
      cancelButton.Text = "Cancel";
      okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      okButton.Location = new System.Drawing.Point(444, 334);
      okButton.Name = "okButton";
      okButton.Size = new System.Drawing.Size(75, 23);
      okButton.TabIndex = 5;
      okButton.Text = "OK";
      okButton.Enabled = false;
      clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      clearButton.Location = new System.Drawing.Point(12, 334);
      clearButton.Name = "clearButton";
      clearButton.Size = new System.Drawing.Size(75, 23);
      clearButton.TabIndex = 6;
      clearButton.Text = "Clear";
      clearButton.Click += new System.EventHandler(OnClearClick);
      clearButton.Enabled = false;
      createCertificateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      createCertificateButton.Location = new System.Drawing.Point(93, 334);
      createCertificateButton.Name = "createCertificateButton";
      createCertificateButton.Size = new System.Drawing.Size(125, 23);
      createCertificateButton.TabIndex = 6;
      createCertificateButton.Text = "Create New Certificate";
      createCertificateButton.Click += new System.EventHandler(OnCreateCertificateClick);
      tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      tabControl.Controls.Add(systemStoreTab);
      tabControl.Controls.Add(userStoreTab);
      tabControl.Controls.Add(pfxStoreTab);
      tabControl.Controls.Add(this.pemTab);
      tabControl.Controls.Add(publicKeyTab);
      tabControl.Controls.Add(sshPublicKeyTab);
      tabControl.Location = new System.Drawing.Point(12, 12);
      tabControl.Name = "tabControl";
      tabControl.SelectedIndex = 0;
      tabControl.Size = new System.Drawing.Size(588, 316);
      tabControl.TabIndex = 7;
      tabControl.SelectedIndexChanged += new System.EventHandler(OnTabChanged);
      systemStoreTab.Controls.Add(this.systemCertificatesGroup);
      systemStoreTab.Controls.Add(systemStoreGroup);
      systemStoreTab.Location = new System.Drawing.Point(4, 22);
      systemStoreTab.Name = "systemStoreTab";
      systemStoreTab.Size = new System.Drawing.Size(580, 290);
      systemStoreTab.TabIndex = 0;
      systemStoreTab.Text = "System Store";
      this.systemCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.systemCertificatesGroup.Controls.Add(this.systemCertificatesList);
      this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      this.systemCertificatesGroup.Name = "systemCertificatesGroup";
      this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      this.systemCertificatesGroup.TabIndex = 1;
      this.systemCertificatesGroup.TabStop = false;
      this.systemCertificatesGroup.Text = "Certificates";
      this.systemCertificatesList.AllowColumnReorder = true;
      this.systemCertificatesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.systemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            systemIssuedToColumn,
            this.systemIssuedByColumn,
            this.systemExpirationColumn});
      this.systemCertificatesList.Location = new System.Drawing.Point(6, 19);
      this.systemCertificatesList.Name = "systemCertificatesList";
      this.systemCertificatesList.MultiSelect = false;
      this.systemCertificatesList.HideSelection = false;
      this.systemCertificatesList.FullRowSelect = true;
      this.systemCertificatesList.Size = new System.Drawing.Size(562, 207);
      this.systemCertificatesList.TabIndex = 0;
      this.systemCertificatesList.View = System.Windows.Forms.View.Details;
      this.systemCertificatesList.Click += new System.EventHandler(OnCertificateClick);
      systemIssuedToColumn.Text = "Issued To";
      systemIssuedToColumn.Width = 204;
      this.systemIssuedByColumn.Text = "Issued By";
      this.systemIssuedByColumn.Width = 204;
      this.systemExpirationColumn.Text = "Expiration Date";
      this.systemExpirationColumn.Width = 150;
      systemStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      systemStoreGroup.Controls.Add(systemStoreComboBox);
      systemStoreGroup.Location = new System.Drawing.Point(3, 3);
      systemStoreGroup.Name = "systemStoreGroup";
      systemStoreGroup.Size = new System.Drawing.Size(574, 46);
      systemStoreGroup.TabIndex = 0;
      systemStoreGroup.TabStop = false;
      systemStoreGroup.Text = "Store";
      systemStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      systemStoreComboBox.Location = new System.Drawing.Point(6, 19);
      systemStoreComboBox.Name = "systemStoreComboBox";
      systemStoreComboBox.Size = new System.Drawing.Size(562, 21);
      systemStoreComboBox.TabIndex = 0;
      systemStoreComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      systemStoreComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSystemStoreChanged);
      userStoreTab.Controls.Add(userAccountGroup);
      userStoreTab.Controls.Add(this.userCertificatesGroup);
      userStoreTab.Controls.Add(this.userStoreGroup);
      userStoreTab.Location = new System.Drawing.Point(4, 22);
      userStoreTab.Name = "userStoreTab";
      userStoreTab.Size = new System.Drawing.Size(580, 290);
      userStoreTab.TabIndex = 1;
      userStoreTab.Text = "User Store";
      userAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      userAccountGroup.Controls.Add(this.userAccountLabel);
      userAccountGroup.Controls.Add(changeUserButton);
      userAccountGroup.Location = new System.Drawing.Point(329, 3);
      userAccountGroup.Name = "userAccountGroup";
      userAccountGroup.Size = new System.Drawing.Size(248, 46);
      userAccountGroup.TabIndex = 1;
      userAccountGroup.TabStop = false;
      userAccountGroup.Text = "User Account";
      this.userAccountLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.userAccountLabel.Location = new System.Drawing.Point(6, 22);
      this.userAccountLabel.Name = "userAccountLabel";
      this.userAccountLabel.Size = new System.Drawing.Size(155, 18);
      this.userAccountLabel.TabIndex = 0;
      this.userAccountLabel.Text = "Current User";
      changeUserButton.Location = new System.Drawing.Point(167, 17);
      changeUserButton.Name = "changeUserButton";
      changeUserButton.Size = new System.Drawing.Size(75, 23);
      changeUserButton.TabIndex = 1;
      changeUserButton.Text = "Change...";
      changeUserButton.Click += new System.EventHandler(this.OnChangeUserClick);
      this.userCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.userCertificatesGroup.Controls.Add(userCertificatesList);
      this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
      this.userCertificatesGroup.Name = "userCertificatesGroup";
      this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
      this.userCertificatesGroup.TabIndex = 2;
      this.userCertificatesGroup.TabStop = false;
      this.userCertificatesGroup.Text = "Certificates";
      userCertificatesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      userCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.userIssuedToColumn,
            userIssuedByColumn,
            this.userExpirationColumn});
      userCertificatesList.Location = new System.Drawing.Point(6, 19);
      userCertificatesList.Name = "userCertificatesList";
      userCertificatesList.MultiSelect = false;
      userCertificatesList.HideSelection = false;
      userCertificatesList.FullRowSelect = true;
      userCertificatesList.Size = new System.Drawing.Size(562, 207);
      userCertificatesList.TabIndex = 0;
      userCertificatesList.View = System.Windows.Forms.View.Details;
      userCertificatesList.Click += new System.EventHandler(OnCertificateClick);
      this.userIssuedToColumn.Text = "Issued To";
      this.userIssuedToColumn.Width = 204;
      userIssuedByColumn.Text = "Issued By";
      userIssuedByColumn.Width = 204;
      this.userExpirationColumn.Text = "Expiration Date";
      this.userExpirationColumn.Width = 150;
      this.userStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.userStoreGroup.Controls.Add(userStoreComboBox);
      this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
      this.userStoreGroup.Name = "userStoreGroup";
      this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
      this.userStoreGroup.TabIndex = 0;
      this.userStoreGroup.TabStop = false;
      this.userStoreGroup.Text = "Store";
      userStoreComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      userStoreComboBox.Location = new System.Drawing.Point(6, 19);
      userStoreComboBox.Name = "userStoreComboBox";
      userStoreComboBox.Size = new System.Drawing.Size(308, 21);
      userStoreComboBox.TabIndex = 0;
      userStoreComboBox.SelectedIndexChanged += new System.EventHandler(OnUserStoreChanged);
      pfxStoreTab.Controls.Add(pfxCertificatesGroup);
      pfxStoreTab.Controls.Add(this.pfxFileGroup);
      pfxStoreTab.Location = new System.Drawing.Point(4, 22);
      pfxStoreTab.Name = "pfxStoreTab";
      pfxStoreTab.Size = new System.Drawing.Size(580, 290);
      pfxStoreTab.TabIndex = 2;
      pfxStoreTab.Text = "PFX Store";
      pfxCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      pfxCertificatesGroup.Controls.Add(pfxCertificatesList);
      pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
      pfxCertificatesGroup.Name = "pfxCertificatesGroup";
      pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
      pfxCertificatesGroup.TabIndex = 1;
      pfxCertificatesGroup.TabStop = false;
      pfxCertificatesGroup.Text = "Certificates";
      pfxCertificatesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      pfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            pfxIssuedToColumn,
            this.pfxIssuedByColumn,
            this.pfxExpirationColumn});
      pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
      pfxCertificatesList.Name = "pfxCertificatesList";
      pfxCertificatesList.MultiSelect = false;
      pfxCertificatesList.HideSelection = false;
      pfxCertificatesList.FullRowSelect = true;
      pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
      pfxCertificatesList.TabIndex = 0;
      pfxCertificatesList.View = System.Windows.Forms.View.Details;
      pfxCertificatesList.Click += new System.EventHandler(OnCertificateClick);
      pfxIssuedToColumn.Text = "Issued To";
      pfxIssuedToColumn.Width = 204;
      this.pfxIssuedByColumn.Text = "Issued By";
      this.pfxIssuedByColumn.Width = 204;
      this.pfxExpirationColumn.Text = "Expiration Date";
      this.pfxExpirationColumn.Width = 150;
      this.pfxFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.pfxFileGroup.Controls.Add(pfxPasswordLabel);
      this.pfxFileGroup.Controls.Add(pfxFileTextBox);
      this.pfxFileGroup.Controls.Add(pfxPasswordTextBox);
      this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
      this.pfxFileGroup.Controls.Add(pfxFileLabel);
      this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
      this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
      this.pfxFileGroup.Name = "pfxFileGroup";
      this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
      this.pfxFileGroup.TabIndex = 0;
      this.pfxFileGroup.TabStop = false;
      this.pfxFileGroup.Text = "PFX File";
      pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
      pfxPasswordLabel.Name = "pfxPasswordLabel";
      pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
      pfxPasswordLabel.TabIndex = 3;
      pfxPasswordLabel.Text = "Password (Optional):";
      pfxFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      pfxFileTextBox.Location = new System.Drawing.Point(132, 18);
      pfxFileTextBox.Name = "pfxFileTextBox";
      pfxFileTextBox.Size = new System.Drawing.Size(355, 20);
      pfxFileTextBox.TabIndex = 1;
      pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      pfxPasswordTextBox.Name = "pfxPasswordTextBox";
      pfxPasswordTextBox.PasswordChar = '*';
      pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      pfxPasswordTextBox.TabIndex = 4;
      this.pfxBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
      this.pfxBrowseButton.Name = "pfxBrowseButton";
      this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.pfxBrowseButton.TabIndex = 2;
      this.pfxBrowseButton.Text = "Browse...";
      this.pfxBrowseButton.Click += new System.EventHandler(OnBrowseClick);
      pfxFileLabel.Location = new System.Drawing.Point(6, 21);
      pfxFileLabel.Name = "pfxFileLabel";
      pfxFileLabel.Size = new System.Drawing.Size(120, 13);
      pfxFileLabel.TabIndex = 0;
      pfxFileLabel.Text = "PFX File Location:";
      this.pfxOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
      this.pfxOpenButton.Name = "pfxOpenButton";
      this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
      this.pfxOpenButton.TabIndex = 5;
      this.pfxOpenButton.Text = "Open";
      this.pfxOpenButton.Click += new System.EventHandler(OnOpenClick);
      this.pemTab.Controls.Add(pemFileGroup);
      this.pemTab.Controls.Add(pemKeyGroup);
      this.pemTab.Location = new System.Drawing.Point(4, 22);
      this.pemTab.Name = "pemTab";
      this.pemTab.Size = new System.Drawing.Size(580, 290);
      this.pemTab.TabIndex = 3;
      this.pemTab.Text = "PEM";
      pemFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      pemFileGroup.Controls.Add(pemPasswordLabel);
      pemFileGroup.Controls.Add(pemPasswordTextBox);
      pemFileGroup.Controls.Add(pemFileLabel);
      pemFileGroup.Controls.Add(pemOpenButton);
      pemFileGroup.Controls.Add(pemFileTextBox);
      pemFileGroup.Controls.Add(pemBrowseButton);
      pemFileGroup.Location = new System.Drawing.Point(3, 3);
      pemFileGroup.Name = "pemFileGroup";
      pemFileGroup.Size = new System.Drawing.Size(574, 74);
      pemFileGroup.TabIndex = 0;
      pemFileGroup.TabStop = false;
      pemFileGroup.Text = "PEM File";
      pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
      pemPasswordLabel.Name = "pemPasswordLabel";
      pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
      pemPasswordLabel.TabIndex = 3;
      pemPasswordLabel.Text = "Password (Optional):";
      pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
      pemPasswordTextBox.Name = "pemPasswordTextBox";
      pemPasswordTextBox.PasswordChar = '*';
      pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
      pemPasswordTextBox.TabIndex = 4;
      pemFileLabel.Location = new System.Drawing.Point(6, 21);
      pemFileLabel.Name = "pemFileLabel";
      pemFileLabel.Size = new System.Drawing.Size(120, 13);
      pemFileLabel.TabIndex = 0;
      pemFileLabel.Text = "PEM File Location:";
      pemOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      pemOpenButton.Location = new System.Drawing.Point(493, 45);
      pemOpenButton.Name = "bPEMOpen";
      pemOpenButton.Size = new System.Drawing.Size(75, 23);
      pemOpenButton.TabIndex = 5;
      pemOpenButton.Text = "Open";
      pemOpenButton.Click += new System.EventHandler(OnOpenClick);
      pemFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      pemFileTextBox.Location = new System.Drawing.Point(132, 18);
      pemFileTextBox.Name = "pemFileTextBox";
      pemFileTextBox.Size = new System.Drawing.Size(355, 20);
      pemFileTextBox.TabIndex = 1;
      pemBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      pemBrowseButton.Location = new System.Drawing.Point(493, 16);
      pemBrowseButton.Name = "bPEMBrowse";
      pemBrowseButton.Size = new System.Drawing.Size(75, 23);
      pemBrowseButton.TabIndex = 2;
      pemBrowseButton.Text = "Browse...";
      pemBrowseButton.Click += new System.EventHandler(OnBrowseClick);
      pemKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      pemKeyGroup.Controls.Add(this.pemKeyTextBox);
      pemKeyGroup.Location = new System.Drawing.Point(3, 83);
      pemKeyGroup.Name = "pemKeyGroup";
      pemKeyGroup.Size = new System.Drawing.Size(574, 204);
      pemKeyGroup.TabIndex = 1;
      pemKeyGroup.TabStop = false;
      pemKeyGroup.Text = "PEM-Encoded Key";
      this.pemKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pemKeyTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
      this.pemKeyTextBox.Location = new System.Drawing.Point(6, 19);
      this.pemKeyTextBox.Multiline = true;
      this.pemKeyTextBox.Name = "pemKeyTextBox";
      this.pemKeyTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.pemKeyTextBox.Size = new System.Drawing.Size(562, 179);
      this.pemKeyTextBox.TabIndex = 0;
      publicKeyTab.Controls.Add(publicKeyDataGroup);
      publicKeyTab.Controls.Add(publicKeyGroup);
      publicKeyTab.Location = new System.Drawing.Point(4, 22);
      publicKeyTab.Name = "publicKeyTab";
      publicKeyTab.Size = new System.Drawing.Size(580, 290);
      publicKeyTab.TabIndex = 4;
      publicKeyTab.Text = "Public Key / Certificate";
      publicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      publicKeyDataGroup.Controls.Add(this.publicKeyDataTextBox);
      publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      publicKeyDataGroup.Name = "publicKeyDataGroup";
      publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      publicKeyDataGroup.TabIndex = 1;
      publicKeyDataGroup.TabStop = false;
      publicKeyDataGroup.Text = "Public Key Data";
      this.publicKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
      this.publicKeyDataTextBox.Multiline = true;
      this.publicKeyDataTextBox.Name = "publicKeyDataTextBox";
      this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
      this.publicKeyDataTextBox.TabIndex = 0;
      this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.OnPublicKeyDataChanged);
      publicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
      publicKeyGroup.Controls.Add(this.publicKeyFileTextBox);
      publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
      publicKeyGroup.Location = new System.Drawing.Point(3, 3);
      publicKeyGroup.Name = "publicKeyGroup";
      publicKeyGroup.Size = new System.Drawing.Size(574, 46);
      publicKeyGroup.TabIndex = 0;
      publicKeyGroup.TabStop = false;
      publicKeyGroup.Text = "Public Key";
      this.publicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
      this.publicKeyOpenButton.Name = "publicKeyOpenButton";
      this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
      this.publicKeyOpenButton.TabIndex = 2;
      this.publicKeyOpenButton.Text = "Open";
      this.publicKeyOpenButton.Click += new System.EventHandler(OnOpenClick);
      this.publicKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.publicKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
      this.publicKeyFileTextBox.Name = "publicKeyFileTextBox";
      this.publicKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
      this.publicKeyFileTextBox.TabIndex = 0;
      this.publicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
      this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
      this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
      this.publicKeyBrowseButton.TabIndex = 1;
      this.publicKeyBrowseButton.Text = "Browse...";
      this.publicKeyBrowseButton.Click += new System.EventHandler(OnBrowseClick);
      sshPublicKeyTab.Controls.Add(sshKeyGroup);
      sshPublicKeyTab.Controls.Add(sshKeyDataGroup);
      sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
      sshPublicKeyTab.Name = "sshPublicKeyTab";
      sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
      sshPublicKeyTab.TabIndex = 5;
      sshPublicKeyTab.Text = "SSH Public Key";
      sshKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      sshKeyDataGroup.Controls.Add(sshKeyDataTextBox);
      sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
      sshKeyDataGroup.Name = "sshKeyDataGroup";
      sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
      sshKeyDataGroup.TabIndex = 1;
      sshKeyDataGroup.TabStop = false;
      sshKeyDataGroup.Text = "SSH Public Key Data";
      sshKeyDataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      sshKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      sshKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
      sshKeyDataTextBox.Multiline = true;
      sshKeyDataTextBox.Name = "sshKeyDataTextBox";
      sshKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      sshKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
      sshKeyDataTextBox.TabIndex = 0;
      sshKeyDataTextBox.ModifiedChanged += new System.EventHandler(OnSshKeyDataChanged);
      sshKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      sshKeyGroup.Controls.Add(sshOpenButton);
      sshKeyGroup.Controls.Add(sshKeyFileTextBox);
      sshKeyGroup.Controls.Add(sshBrowseButton);
      sshKeyGroup.Location = new System.Drawing.Point(3, 3);
      sshKeyGroup.Name = "sshKeyGroup";
      sshKeyGroup.Size = new System.Drawing.Size(574, 46);
      sshKeyGroup.TabIndex = 0;
      sshKeyGroup.TabStop = false;
      sshKeyGroup.Text = "SSH Public Key";
      sshOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      sshOpenButton.Location = new System.Drawing.Point(493, 17);
      sshOpenButton.Name = "sshOpenButton";
      sshOpenButton.Size = new System.Drawing.Size(75, 23);
      sshOpenButton.TabIndex = 2;
      sshOpenButton.Text = "Open";
      sshOpenButton.Click += new System.EventHandler(OnOpenClick);
      sshKeyFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      sshKeyFileTextBox.Location = new System.Drawing.Point(6, 19);
      sshKeyFileTextBox.Name = "sshKeyFileTextBox";
      sshKeyFileTextBox.Size = new System.Drawing.Size(400, 20);
      sshKeyFileTextBox.TabIndex = 0;
      sshBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      sshBrowseButton.Location = new System.Drawing.Point(412, 17);
      sshBrowseButton.Name = "sshBrowseButton";
      sshBrowseButton.Size = new System.Drawing.Size(75, 23);
      sshBrowseButton.TabIndex = 1;
      sshBrowseButton.Text = "Browse...";
      sshBrowseButton.Click += new System.EventHandler(OnBrowseClick);
      this.AcceptButton = okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = cancelButton;
      this.ClientSize = new System.Drawing.Size(612, 369);
      this.Controls.Add(tabControl);
      this.Controls.Add(okButton);
      this.Controls.Add(createCertificateButton);
      this.Controls.Add(clearButton);
      this.Controls.Add(cancelButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "CertificateSelectorForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Select a Public Key or Certificate";
      tabControl.ResumeLayout(false);
      userStoreTab.ResumeLayout(false);
      userAccountGroup.ResumeLayout(false);
      this.userCertificatesGroup.ResumeLayout(false);
      this.userStoreGroup.ResumeLayout(false);
      systemStoreTab.ResumeLayout(false);
      this.systemCertificatesGroup.ResumeLayout(false);
      systemStoreGroup.ResumeLayout(false);
      pfxStoreTab.ResumeLayout(false);
      pfxCertificatesGroup.ResumeLayout(false);
      this.pfxFileGroup.ResumeLayout(false);
      this.pfxFileGroup.PerformLayout();
      this.pemTab.ResumeLayout(false);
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

    private void OnClearClick(object sender, System.EventArgs e)
    {
      // Drops every list selection and the current choice, so GetSelectedCertificate returns null
      // afterwards.
      this.systemCertificatesList.SelectedItems.Clear();  userCertificatesList.SelectedItems.Clear();  pfxCertificatesList.SelectedItems.Clear();  this.selectedCertificate = null;     clearButton.Enabled = false;
    }

    /// <summary>
    /// Runs on each tab switch and disables OK until a new choice is made. Loading a store combo
    /// sets its index to 0, which raises the combo's change handler and in turn loads and selects
    /// that store's first certificate.
    /// </summary>
    private void OnTabChanged(object sender, System.EventArgs e)
    {
      okButton.Enabled = false;  createCertificateButton.Visible = false;
      if (tabControl.SelectedTab == systemStoreTab)
      {
        createCertificateButton.Visible = true;  LoadStoreNames(1, systemStoreComboBox);
      }
      else if (tabControl.SelectedTab == userStoreTab) LoadUserStores();
    }
    /// <summary>
    /// Ignored callback; only t and Ak carry data this form uses.
    /// </summary>
    void ICertificateSink2.l(byte [] data, string text, string detail, string extra, int code, int count) { }

    void ICertificateSink2.t(byte [] data, string subject, string issuer, string expiration, bool hasPrivateKey)
    {
      // In private key mode, entries reported without a private key are dropped. In public key
      // mode every reported entry is kept.
      if (!(privateKeyMode && hasPrivateKey == false)) this.certificates.Add(new CertificateEntry(certificateBuilder.R(), certificateBuilder.B(), certificateBuilder.p(), subject));
    }

    void ICertificateSink2.J(string text, int code, string detail, int level) { }
    void ICertificateSink2.ok(int code, string message) { }
    /// <summary>
    /// Collects one store name per callback for LoadStoreNames.
    /// </summary>
    void ICertificateSink2.Ak(string storeName) { storeNames.Add(storeName); }


    protected CertificateEntry GetSelectedCertificate() { return selectedCertificate; }
    /// <summary>
    /// Restores a saved choice in two passes. The first pass picks the tab from certificate.R(): 0
    /// user store, 1 system, 2 PFX, 6 PEM, 8 or 9 public key, 10 SSH. Null goes to the system tab.
    /// OnTabChanged then reloads that tab's stores, and the second pass selects the specific store,
    /// file or key. Any exception is shown instead of thrown.
    /// </summary>
    protected void ShowCertificate(CertificateEntry certificate)
    {
      try
      {
        if (certificate != null)
        {
          switch (certificate.R())
          {
            case 0:  tabControl.SelectedTab = userStoreTab;           break;  case 1:  tabControl.SelectedTab = systemStoreTab;           break;
            case 2:  tabControl.SelectedTab = pfxStoreTab;           break;  case 6:  tabControl.SelectedTab = this.pemTab;      break;
            case 8:  tabControl.SelectedTab = publicKeyTab;           break;  case 9:  tabControl.SelectedTab = publicKeyTab;           break;
            case 10: tabControl.SelectedTab = sshPublicKeyTab;           break;
          }
        }
        else tabControl.SelectedTab = systemStoreTab;
        OnTabChanged(null, null);
        if (certificate != null)
        {
          switch (certificate.R())
          {
            case 0:     userStoreComboBox.SelectedItem = ByteConverter.K(certificate.j());  SelectCertificate(userCertificatesList, certificate);  break;  case 1:     systemStoreComboBox.SelectedItem = ByteConverter.K(certificate.j());  SelectCertificate(systemCertificatesList, certificate);  break;
            // The PFX case reopens the file with the saved password and reloads its list before
            // the entry can be matched.
            case 2:     pfxFileTextBox.Text = ByteConverter.K(certificate.j());  pfxPasswordTextBox.Text = certificate.x();  OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);  LoadCertificates(pfxCertificatesList);  SelectCertificate(pfxCertificatesList, certificate);         break;
            case 6:     ShowPemKey(certificate);                                                                      break;  case 8: case 9: ShowPublicKey(certificate);                    break;
            case 10:    ShowSshKey(certificate);                                                                      break;
          }
        }
      }
      catch (System.Exception ex)
      {
        MessageBox.Show((IWin32Window)this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    private void LoadUserStores()
    {
      string domain = Environment.UserDomainName;  string user = Environment.UserName;
      if (domain.Length > 0) userAccountLabel.Text = domain + "\\" + user; else userAccountLabel.Text = user;
      LoadStoreNames(0, userStoreComboBox);
    }

    /// <summary>
    /// storeType 0 lists user stores and 1 lists system stores. Clearing storeNames before and
    /// after the builder calls keeps names from an earlier call out of the combo. With no names the
    /// combo stays unselected and no certificates are loaded.
    /// </summary>
    private void LoadStoreNames(int storeType, System.Windows.Forms.ComboBox comboBox)
    {
      storeNames.Clear();                                                                       comboBox.Items.Clear();                               certificateBuilder.E(storeType);
      switch (storeType)
      {
        case 0: certificateBuilder.L(); break;  case 1: certificateBuilder.Q(); break;
      }
      foreach (string name in storeNames) comboBox.Items.Add(name);  if (comboBox.Items.Count > 0) comboBox.SelectedIndex = 0;  storeNames.Clear();
    }

    /// <summary>
    /// Store combos (with an empty password), PFX Open and ShowCertificate all use this same
    /// three-call sequence on the shared builder.
    /// </summary>
    private void OpenStore(int storeType, string store, string password)
    {
      certificateBuilder.E(storeType);
      certificateBuilder.Q(password);
      certificateBuilder.j(ByteConverter.gr(store));
    }

    /// <summary>
    /// Both store combos route here on selection and open that named store, then list its
    /// certificates.
    /// </summary>
    private void OnUserStoreChanged(object sender, System.EventArgs e) { OpenStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, ""); LoadCertificates(userCertificatesList); }
    private void OnSystemStoreChanged(object sender, System.EventArgs e) { OpenStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, ""); LoadCertificates(systemCertificatesList);  }

    /// <summary>
    /// Each entry becomes a row of subject, issuer and formatted expiry with the entry as Tag. The
    /// first row is then auto-selected, which sets the choice and enables OK. A
    /// FormatExpirationDate failure throws to the caller.
    /// </summary>
    private void LoadCertificates(System.Windows.Forms.ListView list)
    {
      list.Items.Clear();  list.Focus();
      certificates.Clear();        certificateBuilder.m();
      foreach (CertificateEntry entry in this.certificates)
      {
         System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
         item.Text = entry.OO();  item.SubItems.Add(entry.OG());  item.SubItems.Add(FormatExpirationDate(entry.Z()));  item.Tag = entry;  list.Items.Add(item);
      }
      certificates.Clear();  if (list.Items.Count > 0) SelectCertificate(list, (CertificateEntry)list.Items[0].Tag);
    }

    /// <summary>
    /// Records the clicked row and passes it to the builder. Clicks that leave nothing selected
    /// change nothing.
    /// </summary>
    private void OnCertificateClick(object sender, System.EventArgs e)
    {
      System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;
      if (list != null && list.SelectedItems.Count > 0)
      { this.selectedCertificate = (CertificateEntry)list.SelectedItems[0].Tag;  certificateBuilder.U(this.selectedCertificate);  clearButton.Enabled = okButton.Enabled = true; }
    }

    /// <summary>
    /// Matches rows by comparing OO() values with ByteConverter.xO. If several rows match, the last
    /// one becomes the choice. With no match, the selection is cleared and the previous choice is
    /// kept.
    /// </summary>
    private void SelectCertificate(System.Windows.Forms.ListView list, CertificateEntry certificate)
    {
      list.SelectedItems.Clear();  list.Focus();
      foreach (System.Windows.Forms.ListViewItem item in list.Items)
      {
         CertificateEntry entry = (CertificateEntry)item.Tag;
         if (ByteConverter.xO(certificate.OO(), entry.OO()))
         { item.Selected = true;  item.Focused = true;  this.selectedCertificate = entry;  clearButton.Enabled = okButton.Enabled = true; }
      }
    }

    /// <summary>
    /// Any sender other than the first three is treated as the PEM Browse button. Its filter
    /// depends on the mode.
    /// </summary>
    private void OnBrowseClick(object sender, System.EventArgs e)
    {
             if (sender == this.pfxBrowseButton) BrowseForFile(pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
        else if (sender == this.publicKeyBrowseButton) BrowseForFile(this.publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
        else if (sender == sshBrowseButton) BrowseForFile(sshKeyFileTextBox, "SSH Public Key Files (*)|*");
        else BrowseForFile(pemFileTextBox, privateKeyMode ? "Private Key Files (*.pem;*.priv)|*.pem;*.priv" : "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
    }

    /// <summary>
    /// The filter gets an "All Files" entry appended, e.g. "PFX Files (*.pfx;*.p12)|*.pfx;*.p12|All
    /// Files (*.*)|*.*". Cancelling leaves the text box unchanged.
    /// </summary>
    private void BrowseForFile(System.Windows.Forms.TextBox target, string filter)
    {
      this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";  if (this.openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) target.Text = this.openFileDialog.FileName;
    }

    private void ShowPemKey(CertificateEntry certificate)
    {
      pemFileTextBox.Text = ByteConverter.K(certificate.j());  pemPasswordTextBox.Text = certificate.x();  this.pemKeyTextBox.Text = certificate.OH();
      // Text from T() is appended on a new line only when it is non-empty.
      string extra = ByteConverter.K(certificate.T()); if (extra.Length > 0) this.pemKeyTextBox.Text += "\r\n" + extra;
      this.selectedCertificate = certificate;
      clearButton.Enabled = okButton.Enabled = true;
    }

    /// <summary>
    /// ModifiedChanged also fires when ShowPublicKey resets Modified to false, so the Modified
    /// check lets only real edits through. Empty text clears the choice, and other text is parsed
    /// into a new entry.
    /// </summary>
    private void OnPublicKeyDataChanged(object sender, System.EventArgs e)
    {
      try
      {
        if (publicKeyDataTextBox.Modified) { string text = publicKeyDataTextBox.Text;  if (text.Length == 0) ShowPublicKey(null); else ShowPublicKey(new CertificateEntry(ByteConverter.gr(text))); }
      }
      catch (System.Exception ex)
      {
        MessageBox.Show((IWin32Window)this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        // Resetting Modified makes the user's next edit raise ModifiedChanged again.
        publicKeyDataTextBox.Modified = false;
      }
    }

    private void ShowPublicKey(CertificateEntry certificate)
    {
      // Code 8 shows both the file path and the T() data. Any other entry has no file, and its j()
      // data goes into the box. A null entry disables OK and Clear.
      if (certificate != null) { if (certificate.R() == 8) { publicKeyFileTextBox.Text = ByteConverter.K(certificate.j());  publicKeyDataTextBox.Text = ByteConverter.K(certificate.T()); } else { publicKeyFileTextBox.Text = "";  publicKeyDataTextBox.Text = ByteConverter.K(certificate.j()); } clearButton.Enabled = okButton.Enabled = true; }
      else clearButton.Enabled = okButton.Enabled = false;
      publicKeyDataTextBox.Modified = false;  this.selectedCertificate = certificate;
    }

    private void OnSshKeyDataChanged(object sender, System.EventArgs e)
    {
       try
       {
         // Typed SSH key text is wrapped as a code 10 entry, the same form the SSH Open button
         // builds from a file path.
         if (sshKeyDataTextBox.Modified) { string text = sshKeyDataTextBox.Text;  if (text.Length == 0) ShowSshKey(null); else ShowSshKey(new CertificateEntry(10, ByteConverter.gr(text), "", "*")); }
       }
       catch (System.Exception ex)
       {
        MessageBox.Show((IWin32Window)this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        sshKeyDataTextBox.Modified = false;
       }
    }

    private void ShowSshKey(CertificateEntry certificate)
    {
      // Resetting Modified below keeps this programmatic text change from being treated as an
      // edit.
      if (certificate != null) { sshKeyDataTextBox.Text = ByteConverter.K(certificate.T());  clearButton.Enabled = okButton.Enabled = true; } else clearButton.Enabled = okButton.Enabled = false;
      sshKeyDataTextBox.Modified = false;  this.selectedCertificate = certificate;
    }

    private void OnOpenClick(object sender, System.EventArgs e)
    {
      try
      {
               // Each Open button builds its own kind of entry. All errors, including bad paths,
               // passwords and dates, end in one message box.
               if (sender == this.pfxOpenButton) { OpenStore(2, pfxFileTextBox.Text, pfxPasswordTextBox.Text);  LoadCertificates(pfxCertificatesList); }
          else if (sender == pemOpenButton)      { ShowPemKey(new CertificateEntry(6, pemFileTextBox.Text, pemPasswordTextBox.Text, "*"));  }
          else if (sender == this.publicKeyOpenButton) { ShowPublicKey(new CertificateEntry(this.publicKeyFileTextBox.Text)); }
          else if (sender == sshOpenButton)      { ShowSshKey(new CertificateEntry(10, sshKeyFileTextBox.Text, "", "*")); }
      }
      catch (System.Exception ex)
      {
         MessageBox.Show((IWin32Window)this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    private void OnChangeUserClick(object sender, System.EventArgs e)
    {
      try
      {
        UserPickerDialog picker = new UserPickerDialog();
        // The picker's two values go to userStore, and the user store tab is reloaded. The label
        // still comes from the process's own domain and user names.
        if (picker.ShowDialog((IWin32Window)this) == System.Windows.Forms.DialogResult.OK) { userStore.m(picker.L(), picker.D());  LoadUserStores(); }
      }
      catch (System.Exception ex)
      {
         MessageBox.Show((IWin32Window)this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    private void OnCreateCertificateClick(object sender, System.EventArgs e)
    {
      // Windows with major version 5 or lower only gets a message pointing at makecert.
      if (Environment.OSVersion.Version.Major <= 5)
        MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
      else {
          try
          {
          // A separate builder is used here instead of the form's own, so the shared builder's
          // open store is left untouched.
          CertificateBuilder builder = new CertificateBuilder(null, new object());
          builder.f("UsePlatformSecurityAPI=false");
          builder.U(new CertificateEntry());
          builder.w().m("1.3.6.1.5.5.7.3.1");
          builder.E(1);
          // The store name comes from the system combo.
          builder.j(ByteConverter.gg((string)systemStoreComboBox.SelectedItem));
          // The setting is switched back to true after creation, so the order of the f calls
          // around this block matters.
          builder.B(1825);
          builder.Ut("sha256");
          byte[] serialBytes = new byte[4];
          using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(serialBytes);
          // Masking with int.MaxValue clears the sign bit, so the serial is never negative: bytes
          // FF FF FF FF read as -1 and become 2147483647.
          builder.R("CN=MelmeTroServer", BitConverter.ToInt32(serialBytes, 0) & int.MaxValue);
          builder.f("UsePlatformSecurityAPI=true");
          // The system list is reloaded so the new certificate appears, then matched by the
          // builder's w() entry.
          LoadCertificates(this.systemCertificatesList);
          if (this.systemCertificatesList.Items.Count > 0) SelectCertificate(this.systemCertificatesList, builder.w());
          }
          catch (System.Exception ex)
          {
            MessageBox.Show((IWin32Window)this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          }
        }
    }

    #region Locals

    /// <summary>
    /// Used by FormatExpirationDate so month names parse the same way under any user culture.
    /// </summary>
    static IFormatProvider Invariant = CultureInfo.InvariantCulture;
    #endregion
  }
}
