/*
 * Lets the user pick a certificate or key from up to six tabs: system stores, a user's stores, a
 * PFX file, a PEM file, public key data and SSH public key data. The constructor's mode decides
 * which tabs stay. Selecting a store tab reloads that tab's store combo, and a combo selection
 * opens the store through the CertificateGenerator and lists its certificates. The form's
 * ICertificateSelectorEvents methods fill the storeNames and entries buffers, which LoadStores and
 * LoadCertificates clear before and after calling the generator. Every selection path ends by
 * setting selectedEntry and the OK and Clear buttons; GetSelectedEntry returns the choice, and
 * ShowEntry restores an earlier one.
 */
using System;
using System.Security;
using System.Collections;
using System.Globalization;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SharePointProvider
{
	/// <summary>
	/// Passes itself as both constructor arguments to its own CertificateGenerator. Of and gq are
	/// the only interface methods with bodies, and they are the only code that adds to entries and
	/// storeNames.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateSelectorEvents
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button clearButton;
		private System.Windows.Forms.Button createCertificateButton;

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage systemStoreTab;
		private System.Windows.Forms.TabPage userStoreTab;
		private System.Windows.Forms.TabPage pfxTab;
		private System.Windows.Forms.TabPage pemTab;
		private System.Windows.Forms.TabPage publicKeyTab;
		private System.Windows.Forms.TabPage sshKeyTab;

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
		private System.Windows.Forms.TextBox pfxFileText;
		private System.Windows.Forms.Button pfxOpenButton;
		private System.Windows.Forms.GroupBox publicKeyDataGroup;
		private System.Windows.Forms.TextBox publicKeyDataText;
		private System.Windows.Forms.GroupBox publicKeyFileGroup;
		private System.Windows.Forms.Button publicKeyOpenButton;
		private System.Windows.Forms.Button publicKeyBrowseButton;
		private System.Windows.Forms.TextBox publicKeyFileText;

		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label userAccountLabel;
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
		private System.Windows.Forms.GroupBox sshKeyDataGroup;
		private System.Windows.Forms.TextBox sshKeyDataText;
		private System.Windows.Forms.GroupBox sshKeyFileGroup;
		private System.Windows.Forms.Button sshOpenButton;
		private System.Windows.Forms.Button sshBrowseButton;
		private System.Windows.Forms.TextBox sshKeyFileText;

		/// <summary>
		/// Invariant culture makes the "MMM" part of FormatDate's pattern match English month
		/// abbreviations whatever the user's locale is.
		/// </summary>
		private static System.IFormatProvider formatProvider = CultureInfo.InvariantCulture;

		/// <summary>
		/// Reads a two-digit day, a three-letter month, a four-digit year and 24-hour time,
		/// separated as in the pattern, and returns only the current culture's short date.
		/// ParseExact throws FormatException on any other layout, and that exception leaves
		/// LoadCertificates partway through its loop.
		/// </summary>
		private static string FormatDate(string value)
		{
			string result = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
			return result;
		}

		/// <summary>
		/// Mode 1 is the public-key mode, which keeps all six tabs and opens on the User Store tab.
		/// </summary>
		public CertificateSelectorForm() : this(1)
		{
		}

		/// <summary>
		/// The current choice. Clear, a list click, SelectEntry and the Show methods set it, and
		/// GetSelectedEntry returns it.
		/// </summary>
		private CertificateEntry selectedEntry = null;
		private CertificateGenerator generator = null;
		private UserIdentity userIdentity = null;
		/// <summary>
		/// Scratch buffer for one LoadCertificates call; only Of adds to it.
		/// </summary>
		private ArrayList entries = new ArrayList();
		/// <summary>
		/// Scratch buffer for one LoadStores call; only gq adds to it.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		/// <summary>
		/// True for any mode other than 1. It filters entries in Of and changes the PEM browse
		/// filter.
		/// </summary>
		private bool privateKeyMode = false;

		public CertificateSelectorForm(int mode)
		{
			// Any mode other than 1 removes the public key and SSH tabs; mode 3 also removes PEM,
			// PFX and User Store, leaving only System Store.
			this.privateKeyMode = (mode != 1);
			this.InitializeComponent();
			// Created before the explicit tab-handler call below, because that call reaches
			// LoadStores, which uses the generator.
			this.generator = new CertificateGenerator(this, this);
			this.userIdentity = new UserIdentity();
			if (this.privateKeyMode)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tabControl.TabPages.Remove(this.publicKeyTab);
				this.tabControl.TabPages.Remove(this.sshKeyTab);
				if (mode == 3)
				{
					this.tabControl.TabPages.Remove(this.pemTab);
					this.tabControl.TabPages.Remove(this.pfxTab);
					this.tabControl.TabPages.Remove(this.userStoreTab);
				}
				this.tabControl.SelectedTab = this.systemStoreTab;
			}
			else
			{
				this.tabControl.SelectedTab = this.userStoreTab;
			}
			// Called directly because setting SelectedTab to the tab already at index 0 raises no
			// change event, and the stores would otherwise never load.
			this.TabControl_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Builds all six tabs and wires the handlers. The three certificate lists share
		/// CertificateList_Click, the four Open buttons share OpenButton_Click and the four Browse
		/// buttons share BrowseButton_Click. OK and Clear start disabled. OK and Cancel carry
		/// DialogResults, so clicking either closes the dialog.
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
			this.pfxTab = new System.Windows.Forms.TabPage();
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
			this.publicKeyTab = new System.Windows.Forms.TabPage();
			this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyDataText = new System.Windows.Forms.TextBox();
			this.publicKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.publicKeyOpenButton = new System.Windows.Forms.Button();
			this.publicKeyFileText = new System.Windows.Forms.TextBox();
			this.publicKeyBrowseButton = new System.Windows.Forms.Button();
			this.sshKeyTab = new System.Windows.Forms.TabPage();
			this.sshKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.sshKeyDataText = new System.Windows.Forms.TextBox();
			this.sshKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.sshOpenButton = new System.Windows.Forms.Button();
			this.sshKeyFileText = new System.Windows.Forms.TextBox();
			this.sshBrowseButton = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.userStoreTab.SuspendLayout();
			this.userAccountGroup.SuspendLayout();
			this.userCertificatesGroup.SuspendLayout();
			this.userStoreGroup.SuspendLayout();
			this.systemStoreTab.SuspendLayout();
			this.systemCertificatesGroup.SuspendLayout();
			this.systemStoreGroup.SuspendLayout();
			this.pfxTab.SuspendLayout();
			this.pfxCertificatesGroup.SuspendLayout();
			this.pfxFileGroup.SuspendLayout();
			this.pemTab.SuspendLayout();
			this.pemFileGroup.SuspendLayout();
			this.pemKeyGroup.SuspendLayout();
			this.publicKeyTab.SuspendLayout();
			this.publicKeyDataGroup.SuspendLayout();
			this.publicKeyFileGroup.SuspendLayout();
			this.sshKeyTab.SuspendLayout();
			this.sshKeyDataGroup.SuspendLayout();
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
			this.clearButton.Click += new System.EventHandler(this.ClearButton_Click);
			this.clearButton.Enabled = false;
			this.createCertificateButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.createCertificateButton.Location = new System.Drawing.Point(93, 334);
			this.createCertificateButton.Name = "createCertificateButton";
			this.createCertificateButton.Size = new System.Drawing.Size(125, 23);
			this.createCertificateButton.TabIndex = 6;
			this.createCertificateButton.Text = "Create New Certificate";
			this.createCertificateButton.Click += new System.EventHandler(this.CreateCertificateButton_Click);





			this.tabControl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.tabControl.Controls.Add(this.systemStoreTab);
			this.tabControl.Controls.Add(this.userStoreTab);
			this.tabControl.Controls.Add(this.pfxTab);
			this.tabControl.Controls.Add(this.pemTab);
			this.tabControl.Controls.Add(this.publicKeyTab);
			this.tabControl.Controls.Add(this.sshKeyTab);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(588, 316);
			this.tabControl.TabIndex = 7;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);

			this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
			this.systemStoreTab.Controls.Add(this.systemStoreGroup);
			this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
			this.systemStoreTab.Name = "systemStoreTab";
			this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
			this.systemStoreTab.TabIndex = 0;
			this.systemStoreTab.Text = "System Store";
			this.systemCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.systemCertificatesGroup.Controls.Add(this.systemCertificatesList);
			this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.systemCertificatesGroup.Name = "systemCertificatesGroup";
			this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.systemCertificatesGroup.TabIndex = 1;
			this.systemCertificatesGroup.TabStop = false;
			this.systemCertificatesGroup.Text = "Certificates";
			this.systemCertificatesList.AllowColumnReorder = true;
			this.systemCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.systemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					this.systemIssuedToColumn,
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
			this.systemCertificatesList.Click += new System.EventHandler(this.CertificateList_Click);
			this.systemIssuedToColumn.Text = "Issued To";
			this.systemIssuedToColumn.Width = 204;
			this.systemIssuedByColumn.Text = "Issued By";
			this.systemIssuedByColumn.Width = 204;
			this.systemExpirationColumn.Text = "Expiration Date";
			this.systemExpirationColumn.Width = 150;
			this.systemStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.systemStoreGroup.Controls.Add(this.systemStoreCombo);
			this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.systemStoreGroup.Name = "systemStoreGroup";
			this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
			this.systemStoreGroup.TabIndex = 0;
			this.systemStoreGroup.TabStop = false;
			this.systemStoreGroup.Text = "Store";
			this.systemStoreCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.systemStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.systemStoreCombo.Name = "systemStoreCombo";
			this.systemStoreCombo.Size = new System.Drawing.Size(562, 21);
			this.systemStoreCombo.TabIndex = 0;
			this.systemStoreCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.systemStoreCombo.SelectedIndexChanged += new System.EventHandler(this.SystemStoreCombo_SelectedIndexChanged);

			this.userStoreTab.Controls.Add(this.userAccountGroup);
			this.userStoreTab.Controls.Add(this.userCertificatesGroup);
			this.userStoreTab.Controls.Add(this.userStoreGroup);
			this.userStoreTab.Location = new System.Drawing.Point(4, 22);
			this.userStoreTab.Name = "userStoreTab";
			this.userStoreTab.Size = new System.Drawing.Size(580, 290);
			this.userStoreTab.TabIndex = 1;
			this.userStoreTab.Text = "User Store";
			this.userAccountGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.userAccountGroup.Controls.Add(this.userAccountLabel);
			this.userAccountGroup.Controls.Add(this.changeUserButton);
			this.userAccountGroup.Location = new System.Drawing.Point(329, 3);
			this.userAccountGroup.Name = "userAccountGroup";
			this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
			this.userAccountGroup.TabIndex = 1;
			this.userAccountGroup.TabStop = false;
			this.userAccountGroup.Text = "User Account";
			this.userAccountLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.userAccountLabel.Location = new System.Drawing.Point(6, 22);
			this.userAccountLabel.Name = "userAccountLabel";
			this.userAccountLabel.Size = new System.Drawing.Size(155, 18);
			this.userAccountLabel.TabIndex = 0;
			this.userAccountLabel.Text = "Current User";
			this.changeUserButton.Location = new System.Drawing.Point(167, 17);
			this.changeUserButton.Name = "changeUserButton";
			this.changeUserButton.Size = new System.Drawing.Size(75, 23);
			this.changeUserButton.TabIndex = 1;
			this.changeUserButton.Text = "Change...";
			this.changeUserButton.Click += new System.EventHandler(this.ChangeUserButton_Click);
			this.userCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.userCertificatesGroup.Controls.Add(this.userCertificatesList);
			this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.userCertificatesGroup.Name = "userCertificatesGroup";
			this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.userCertificatesGroup.TabIndex = 2;
			this.userCertificatesGroup.TabStop = false;
			this.userCertificatesGroup.Text = "Certificates";
			this.userCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.userCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 this.userIssuedToColumn,
																				 this.userIssuedByColumn,
																				 this.userExpirationColumn});
			this.userCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.userCertificatesList.Name = "userCertificatesList";
			this.userCertificatesList.MultiSelect = false;
			this.userCertificatesList.HideSelection = false;
			this.userCertificatesList.FullRowSelect = true;
			this.userCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.userCertificatesList.TabIndex = 0;
			this.userCertificatesList.View = System.Windows.Forms.View.Details;
			this.userCertificatesList.Click += new System.EventHandler(this.CertificateList_Click);
			this.userIssuedToColumn.Text = "Issued To";
			this.userIssuedToColumn.Width = 204;
			this.userIssuedByColumn.Text = "Issued By";
			this.userIssuedByColumn.Width = 204;
			this.userExpirationColumn.Text = "Expiration Date";
			this.userExpirationColumn.Width = 150;
			this.userStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.userStoreGroup.Controls.Add(this.userStoreCombo);
			this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.userStoreGroup.Name = "userStoreGroup";
			this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
			this.userStoreGroup.TabIndex = 0;
			this.userStoreGroup.TabStop = false;
			this.userStoreGroup.Text = "Store";
			this.userStoreCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.userStoreCombo.Location = new System.Drawing.Point(6, 19);
			this.userStoreCombo.Name = "userStoreCombo";
			this.userStoreCombo.Size = new System.Drawing.Size(308, 21);
			this.userStoreCombo.TabIndex = 0;
			this.userStoreCombo.SelectedIndexChanged += new System.EventHandler(this.UserStoreCombo_SelectedIndexChanged);

			this.pfxTab.Controls.Add(this.pfxCertificatesGroup);
			this.pfxTab.Controls.Add(this.pfxFileGroup);
			this.pfxTab.Location = new System.Drawing.Point(4, 22);
			this.pfxTab.Name = "pfxTab";
			this.pfxTab.Size = new System.Drawing.Size(580, 290);
			this.pfxTab.TabIndex = 2;
			this.pfxTab.Text = "PFX Store";
			this.pfxCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesList);
			this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			this.pfxCertificatesGroup.Name = "pfxCertificatesGroup";
			this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			this.pfxCertificatesGroup.TabIndex = 1;
			this.pfxCertificatesGroup.TabStop = false;
			this.pfxCertificatesGroup.Text = "Certificates";
			this.pfxCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 this.pfxIssuedToColumn,
																				 this.pfxIssuedByColumn,
																				 this.pfxExpirationColumn});
			this.pfxCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.pfxCertificatesList.Name = "pfxCertificatesList";
			this.pfxCertificatesList.MultiSelect = false;
			this.pfxCertificatesList.HideSelection = false;
			this.pfxCertificatesList.FullRowSelect = true;
			this.pfxCertificatesList.Size = new System.Drawing.Size(562, 179);
			this.pfxCertificatesList.TabIndex = 0;
			this.pfxCertificatesList.View = System.Windows.Forms.View.Details;
			this.pfxCertificatesList.Click += new System.EventHandler(this.CertificateList_Click);
			this.pfxIssuedToColumn.Text = "Issued To";
			this.pfxIssuedToColumn.Width = 204;
			this.pfxIssuedByColumn.Text = "Issued By";
			this.pfxIssuedByColumn.Width = 204;
			this.pfxExpirationColumn.Text = "Expiration Date";
			this.pfxExpirationColumn.Width = 150;
			this.pfxFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroup.Controls.Add(this.pfxFileText);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordText);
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
			this.pfxFileText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pfxFileText.Location = new System.Drawing.Point(132, 18);
			this.pfxFileText.Name = "pfxFileText";
			this.pfxFileText.Size = new System.Drawing.Size(355, 20);
			this.pfxFileText.TabIndex = 1;
			this.pfxPasswordText.Location = new System.Drawing.Point(132, 47);
			this.pfxPasswordText.Name = "pfxPasswordText";
			this.pfxPasswordText.PasswordChar = '*';
			this.pfxPasswordText.Size = new System.Drawing.Size(200, 20);
			this.pfxPasswordText.TabIndex = 4;
			this.pfxBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pfxBrowseButton.Name = "pfxBrowseButton";
			this.pfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pfxBrowseButton.TabIndex = 2;
			this.pfxBrowseButton.Text = "Browse...";
			this.pfxBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pfxFileLabel.Name = "pfxFileLabel";
			this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pfxFileLabel.TabIndex = 0;
			this.pfxFileLabel.Text = "PFX File Location:";
			this.pfxOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pfxOpenButton.Name = "pfxOpenButton";
			this.pfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pfxOpenButton.TabIndex = 5;
			this.pfxOpenButton.Text = "Open";
			this.pfxOpenButton.Click += new System.EventHandler(this.OpenButton_Click);

			this.pemTab.Controls.Add(this.pemFileGroup);
			this.pemTab.Controls.Add(this.pemKeyGroup);
			this.pemTab.Location = new System.Drawing.Point(4, 22);
			this.pemTab.Name = "pemTab";
			this.pemTab.Size = new System.Drawing.Size(580, 290);
			this.pemTab.TabIndex = 3;
			this.pemTab.Text = "PEM";
			this.pemFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroup.Controls.Add(this.pemPasswordText);
			this.pemFileGroup.Controls.Add(this.pemFileLabel);
			this.pemFileGroup.Controls.Add(this.pemOpenButton);
			this.pemFileGroup.Controls.Add(this.pemFileText);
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
			this.pemPasswordText.Location = new System.Drawing.Point(132, 47);
			this.pemPasswordText.Name = "pemPasswordText";
			this.pemPasswordText.PasswordChar = '*';
			this.pemPasswordText.Size = new System.Drawing.Size(200, 20);
			this.pemPasswordText.TabIndex = 4;
			this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
			this.pemFileLabel.Name = "pemFileLabel";
			this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
			this.pemFileLabel.TabIndex = 0;
			this.pemFileLabel.Text = "PEM File Location:";
			this.pemOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.pemOpenButton.Name = "bPEMOpen";
			this.pemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.pemOpenButton.TabIndex = 5;
			this.pemOpenButton.Text = "Open";
			this.pemOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			this.pemFileText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pemFileText.Location = new System.Drawing.Point(132, 18);
			this.pemFileText.Name = "pemFileText";
			this.pemFileText.Size = new System.Drawing.Size(355, 20);
			this.pemFileText.TabIndex = 1;
			this.pemBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.pemBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.pemBrowseButton.Name = "bPEMBrowse";
			this.pemBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.pemBrowseButton.TabIndex = 2;
			this.pemBrowseButton.Text = "Browse...";
			this.pemBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			this.pemKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pemKeyGroup.Controls.Add(this.pemKeyText);
			this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.pemKeyGroup.Name = "pemKeyGroup";
			this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.pemKeyGroup.TabIndex = 1;
			this.pemKeyGroup.TabStop = false;
			this.pemKeyGroup.Text = "PEM-Encoded Key";
			this.pemKeyText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pemKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.pemKeyText.Location = new System.Drawing.Point(6, 19);
			this.pemKeyText.Multiline = true;
			this.pemKeyText.Name = "pemKeyText";
			this.pemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.pemKeyText.Size = new System.Drawing.Size(562, 179);
			this.pemKeyText.TabIndex = 0;

			this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
			this.publicKeyTab.Controls.Add(this.publicKeyFileGroup);
			this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.publicKeyTab.Name = "publicKeyTab";
			this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.publicKeyTab.TabIndex = 4;
			this.publicKeyTab.Text = "Public Key / Certificate";
			this.publicKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyDataGroup.Controls.Add(this.publicKeyDataText);
			this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.publicKeyDataGroup.Name = "publicKeyDataGroup";
			this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.publicKeyDataGroup.TabIndex = 1;
			this.publicKeyDataGroup.TabStop = false;
			this.publicKeyDataGroup.Text = "Public Key Data";
			this.publicKeyDataText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.publicKeyDataText.Location = new System.Drawing.Point(6, 19);
			this.publicKeyDataText.Multiline = true;
			this.publicKeyDataText.Name = "publicKeyDataText";
			this.publicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.publicKeyDataText.Size = new System.Drawing.Size(562, 207);
			this.publicKeyDataText.TabIndex = 0;
			this.publicKeyDataText.ModifiedChanged += new System.EventHandler(this.PublicKeyData_ModifiedChanged);
			this.publicKeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyFileGroup.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyFileGroup.Controls.Add(this.publicKeyFileText);
			this.publicKeyFileGroup.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.publicKeyFileGroup.Name = "publicKeyFileGroup";
			this.publicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.publicKeyFileGroup.TabIndex = 0;
			this.publicKeyFileGroup.TabStop = false;
			this.publicKeyFileGroup.Text = "Public Key";
			this.publicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.publicKeyOpenButton.Name = "publicKeyOpenButton";
			this.publicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyOpenButton.TabIndex = 2;
			this.publicKeyOpenButton.Text = "Open";
			this.publicKeyOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			this.publicKeyFileText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyFileText.Location = new System.Drawing.Point(6, 19);
			this.publicKeyFileText.Name = "publicKeyFileText";
			this.publicKeyFileText.Size = new System.Drawing.Size(400, 20);
			this.publicKeyFileText.TabIndex = 0;
			this.publicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.publicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
			this.publicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.publicKeyBrowseButton.TabIndex = 1;
			this.publicKeyBrowseButton.Text = "Browse...";
			this.publicKeyBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);

			this.sshKeyTab.Controls.Add(this.sshKeyFileGroup);
			this.sshKeyTab.Controls.Add(this.sshKeyDataGroup);
			this.sshKeyTab.Location = new System.Drawing.Point(4, 22);
			this.sshKeyTab.Name = "sshKeyTab";
			this.sshKeyTab.Size = new System.Drawing.Size(580, 290);
			this.sshKeyTab.TabIndex = 5;
			this.sshKeyTab.Text = "SSH Public Key";
			this.sshKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sshKeyDataGroup.Controls.Add(this.sshKeyDataText);
			this.sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.sshKeyDataGroup.Name = "sshKeyDataGroup";
			this.sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.sshKeyDataGroup.TabIndex = 1;
			this.sshKeyDataGroup.TabStop = false;
			this.sshKeyDataGroup.Text = "SSH Public Key Data";
			this.sshKeyDataText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sshKeyDataText.Location = new System.Drawing.Point(6, 19);
			this.sshKeyDataText.Multiline = true;
			this.sshKeyDataText.Name = "sshKeyDataText";
			this.sshKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.sshKeyDataText.Size = new System.Drawing.Size(562, 207);
			this.sshKeyDataText.TabIndex = 0;
			this.sshKeyDataText.ModifiedChanged += new System.EventHandler(this.SshKeyData_ModifiedChanged);
			this.sshKeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sshKeyFileGroup.Controls.Add(this.sshOpenButton);
			this.sshKeyFileGroup.Controls.Add(this.sshKeyFileText);
			this.sshKeyFileGroup.Controls.Add(this.sshBrowseButton);
			this.sshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.sshKeyFileGroup.Name = "sshKeyFileGroup";
			this.sshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.sshKeyFileGroup.TabIndex = 0;
			this.sshKeyFileGroup.TabStop = false;
			this.sshKeyFileGroup.Text = "SSH Public Key";
			this.sshOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.sshOpenButton.Location = new System.Drawing.Point(493, 17);
			this.sshOpenButton.Name = "sshOpenButton";
			this.sshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.sshOpenButton.TabIndex = 2;
			this.sshOpenButton.Text = "Open";
			this.sshOpenButton.Click += new System.EventHandler(this.OpenButton_Click);
			this.sshKeyFileText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sshKeyFileText.Location = new System.Drawing.Point(6, 19);
			this.sshKeyFileText.Name = "sshKeyFileText";
			this.sshKeyFileText.Size = new System.Drawing.Size(400, 20);
			this.sshKeyFileText.TabIndex = 0;
			this.sshBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.sshBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.sshBrowseButton.Name = "sshBrowseButton";
			this.sshBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.sshBrowseButton.TabIndex = 1;
			this.sshBrowseButton.Text = "Browse...";
			this.sshBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);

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
			this.pfxTab.ResumeLayout(false);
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
			this.publicKeyFileGroup.ResumeLayout(false);
			this.publicKeyFileGroup.PerformLayout();
			this.sshKeyTab.ResumeLayout(false);
			this.sshKeyDataGroup.ResumeLayout(false);
			this.sshKeyDataGroup.PerformLayout();
			this.sshKeyFileGroup.ResumeLayout(false);
			this.sshKeyFileGroup.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clears the selection in all three lists regardless of which tab is showing, and forgets
		/// selectedEntry.
		/// </summary>
		private void ClearButton_Click(object sender, System.EventArgs e)
		{
			this.systemCertificatesList.SelectedItems.Clear();
			this.userCertificatesList.SelectedItems.Clear();
			this.pfxCertificatesList.SelectedItems.Clear();
			this.selectedEntry = null;
			this.clearButton.Enabled = false;
		}

		/// <summary>
		/// Disables OK on every tab switch, although selectedEntry keeps its value. The create
		/// button shows only on the System Store tab.
		/// </summary>
		private void TabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.okButton.Enabled = false;

			this.createCertificateButton.Visible = false;
			if (this.tabControl.SelectedTab == this.systemStoreTab)
			{
				this.createCertificateButton.Visible = true;
				// Reloading refills the combo and selects its first store, which lists that
				// store's certificates. Returning to this tab therefore discards any earlier store
				// choice.
				this.LoadStores(1, this.systemStoreCombo);
			}
			else
			{
				if (this.tabControl.SelectedTab == this.userStoreTab)
				{
					this.LoadUserStores();
				}
			}
		}

		void ICertificateSelectorEvents.D(byte[] data, string value, string issuer, string subject, int code, int flags)
		{

		}

		/// <summary>
		/// Skips the entry only when the form is in private-key mode and hasPrivateKey is false; in
		/// public-key mode every entry is kept.
		/// </summary>
		void ICertificateSelectorEvents.Of(byte[] encoded, string key, string issuer, string subject, bool hasPrivateKey)
		{
			if (!(this.privateKeyMode && !hasPrivateKey))
			{
				this.entries.Add(new CertificateEntry(generator.d(), generator.x(), generator.Q(), key));
			}
		}

		void ICertificateSelectorEvents.OL(string message, int code, string detail, int flags)
		{
		}

		void ICertificateSelectorEvents.bu(int code, string message)
		{
		}

		/// <summary>
		/// Collects one store name for LoadStores to copy into its combo.
		/// </summary>
		void ICertificateSelectorEvents.gq(string storeName)
		{
			this.storeNames.Add(storeName);
		}

		/// <summary>
		/// Returns null until something is selected, or after Clear or an emptied key text box.
		/// </summary>
		protected CertificateEntry GetSelectedEntry()
		{
			CertificateEntry entry = this.selectedEntry;
			return entry;
		}

		/// <summary>
		/// Works in two passes. It first picks the tab from entry.Q(): 0 User Store, 1 System
		/// Store, 2 PFX, 6 PEM, 8 or 9 Public Key, 10 SSH. A null entry picks System Store. It then
		/// restores the source inside that tab. Any exception is shown to the user rather than
		/// thrown.
		/// </summary>
		protected void ShowEntry(CertificateEntry entry)
		{
			try
			{
				if (entry != null)
				{
					switch (entry.Q())
					{
					case 0:
						this.tabControl.SelectedTab = userStoreTab;
						break;
					case 1:
						this.tabControl.SelectedTab = systemStoreTab;
						break;
					case 2:
						this.tabControl.SelectedTab = this.pfxTab;
						break;
					case 6:
						this.tabControl.SelectedTab = this.pemTab;
						break;
					case 8:
					case 9:
						this.tabControl.SelectedTab = this.publicKeyTab;
						break;
					case 10:
						this.tabControl.SelectedTab = this.sshKeyTab;
						break;
					default:
						break;
					}
				}
				else
				{
					this.tabControl.SelectedTab = systemStoreTab;
				}
				// Must run before the second switch. The handler refills the store combo at index
				// 0, which would overwrite a store choice restored earlier.
				this.TabControl_SelectedIndexChanged(null, null);
				if (entry != null)
				{
					switch (entry.Q())
					{
					case 0:
						// Assigning SelectedItem raises the combo's change handler, which opens
						// the store and lists it. SelectEntry then replaces the automatic
						// first-row choice with the matching row.
						this.userStoreCombo.SelectedItem = CertificateConverter.E(entry.d());
						this.SelectEntry(this.userCertificatesList, entry);
						break;
					case 1:
						this.systemStoreCombo.SelectedItem = CertificateConverter.E(entry.d());
						this.SelectEntry(this.systemCertificatesList, entry);
						break;
					case 2:
						// Reopens the PFX file with the saved password before listing it, because
						// PFX rows exist only after an explicit open.
						this.pfxFileText.Text = CertificateConverter.E(entry.d());
						this.pfxPasswordText.Text = entry.B();
						this.OpenStore(2, this.pfxFileText.Text, this.pfxPasswordText.Text);
						this.LoadCertificates(this.pfxCertificatesList);
						this.SelectEntry(this.pfxCertificatesList, entry);
						break;
					case 6:
						this.ShowPemEntry(entry);
						break;
					case 8:
					case 9:
						this.ShowPublicKeyEntry(entry);
						break;
					case 10:
						this.ShowSshEntry(entry);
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

		private void LoadUserStores()
		{
			string domain = System.Environment.UserDomainName;
			string userName = System.Environment.UserName;
			if (domain.Length > 0)
			{
				this.userAccountLabel.Text = (domain + ("\\" + userName));
			}
			else
			{
				this.userAccountLabel.Text = userName;
			}
			this.LoadStores(0, this.userStoreCombo);
		}

		/// <summary>
		/// Both the buffer and the combo are emptied first, so names from the other tab never leak
		/// in. Only types 0 and 1 make a further generator call. Any other type leaves the combo
		/// empty and no certificates are listed.
		/// </summary>
		private void LoadStores(int storeType, System.Windows.Forms.ComboBox combo)
		{
			this.storeNames.Clear();
			combo.Items.Clear();

			this.generator.B(storeType);
			switch (storeType)
			{
			case 0:
				this.generator.E();
				break;
			case 1:
				this.generator.F();
				break;
			default:
				break;
			}

			foreach (string storeName in this.storeNames)
			{
				combo.Items.Add(storeName);
			}

			// Setting index 0 raises the combo's change handler, so loading the stores also lists
			// the first store's certificates.
			if (combo.Items.Count > 0)
			{
				combo.SelectedIndex = 0;
			}
			this.storeNames.Clear();
		}

		/// <summary>
		/// The three generator calls run in this order for every store type. The combos pass an
		/// empty password; only the PFX tab passes user text.
		/// </summary>
		private void OpenStore(int storeType, string storeName, string password)
		{
			this.generator.B(storeType);
			this.generator.m(password);
			this.generator.d(CertificateConverter.WB(storeName));
		}

		private void UserStoreCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.OpenStore(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.userCertificatesList);
		}

		private void SystemStoreCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.OpenStore(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.systemCertificatesList);
		}

		/// <summary>
		/// Rebuilds the list from whatever entries holds after GN returns. Each row keeps its
		/// CertificateEntry in Tag, which the click and SelectEntry code reads back.
		/// </summary>
		private void LoadCertificates(System.Windows.Forms.ListView list)
		{
			list.Items.Clear();
			list.Focus();

			// Cleared before GN so that only entries added during this call are listed, and
			// cleared again after the loop.
			this.entries.Clear();
			this.generator.GN();
			foreach (CertificateEntry entry in this.entries)
			{
				System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
				item.Text = entry.Fi();
				item.SubItems.Add(entry.Fe());
				item.SubItems.Add(FormatDate(entry.FO()));
				item.Tag = entry;
				list.Items.Add(item);
			}
			this.entries.Clear();
			if (list.Items.Count > 0)
			{
				// Selects the first row automatically, so OK becomes enabled as soon as a
				// non-empty store is listed.
				this.SelectEntry(list, (CertificateEntry)list.Items[0].Tag);
			}
		}

		/// <summary>
		/// Also passes the chosen entry to the generator, which SelectEntry does not do.
		/// </summary>
		private void CertificateList_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView list = sender as System.Windows.Forms.ListView;
			if (list != null && list.SelectedItems.Count > 0)
			{
				this.selectedEntry = (CertificateEntry)list.SelectedItems[0].Tag;
				this.generator.Q(this.selectedEntry);
				this.clearButton.Enabled = this.okButton.Enabled = true;
			}
		}

		/// <summary>
		/// Matches rows by comparing entry.Fi() through CertificateConverter.BY. The loop does not
		/// stop at a match. With MultiSelect off, the last matching row stays selected and becomes
		/// selectedEntry. When nothing matches, selectedEntry and the buttons keep their previous
		/// values.
		/// </summary>
		private void SelectEntry(System.Windows.Forms.ListView list, CertificateEntry entry)
		{
			list.SelectedItems.Clear();
			list.Focus();

			foreach (System.Windows.Forms.ListViewItem item in list.Items)
			{
				CertificateEntry candidate = (CertificateEntry)item.Tag;
				if (CertificateConverter.BY(entry.Fi(), candidate.Fi()))
				{
					item.Selected = true;
					item.Focused = true;
					this.selectedEntry = candidate;
					this.clearButton.Enabled = this.okButton.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Picks the target text box and filter from the sender. Any other sender is treated as the
		/// PEM browse button.
		/// </summary>
		void BrowseButton_Click(object sender, System.EventArgs e)
		{
			if (sender == this.pfxBrowseButton)
			{
				this.BrowseFile(this.pfxFileText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else
			{
				if (sender == this.publicKeyBrowseButton)
				{
					this.BrowseFile(this.publicKeyFileText, "Certificate Files (*.cer;*.der)|*.cer;*.der");
				}
				else
				{
					if (sender == this.sshBrowseButton)
					{
						this.BrowseFile(this.sshKeyFileText, "SSH Public Key Files (*)|*");
					}
					else
					{
						// In private-key mode only .pem and .priv files are offered; otherwise
						// public key files come first and .priv files are a second choice.
						if (this.privateKeyMode)
						{
							this.BrowseFile(this.pemFileText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
						}
						else
						{
							this.BrowseFile(this.pemFileText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
						}
					}
				}
			}
		}

		/// <summary>
		/// Always appends an All Files choice. For example, the PFX filter becomes the two entries
		/// "PFX Files (*.pfx;*.p12)" and "All Files (*.*)". Cancelling the dialog leaves the text
		/// box unchanged.
		/// </summary>
		private void BrowseFile(System.Windows.Forms.TextBox target, string filter)
		{
			this.openFileDialog.Filter = (filter + "|All Files (*.*)|*.*");
			if (this.openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				target.Text = this.openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Fills the PEM tab from the entry. Text from entry.Ft() is appended after a CRLF only
		/// when it is non-empty. The entry becomes the selection directly, without any list.
		/// </summary>
		private void ShowPemEntry(CertificateEntry entry)
		{
			this.pemFileText.Text = CertificateConverter.E(entry.d());
			this.pemPasswordText.Text = entry.B();
			string pemText = entry.Fp();
			this.pemKeyText.Text = entry.Fp();
			string certificateText = CertificateConverter.E(entry.Ft());
			if (certificateText.Length > 0)
			{
				this.pemKeyText.Text = this.pemKeyText.Text + ("\r\n" + certificateText);
			}
			this.selectedEntry = entry;
			this.clearButton.Enabled = this.okButton.Enabled = true;
		}

		/// <summary>
		/// Runs only when Modified turns true, that is, after a user edit. ShowPublicKeyEntry
		/// resets Modified, so each later keystroke raises this event again and the whole text is
		/// parsed again. Emptying the box clears the selection.
		/// </summary>
		private void PublicKeyData_ModifiedChanged(object sender, System.EventArgs e)
		{
			if (this.publicKeyDataText.Modified)
			{
				try
				{
					string text = this.publicKeyDataText.Text;
					if (text.Length == 0)
					{
						this.ShowPublicKeyEntry(null);
					}
					else
					{
						this.ShowPublicKeyEntry(new CertificateEntry(CertificateConverter.WB(text)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Reset so that the next edit raises ModifiedChanged again even after a failed
					// parse.
					this.publicKeyDataText.Modified = false;
				}
			}
		}

		/// <summary>
		/// Type 8 fills both the file box and the data box. Any other type clears the file box and
		/// shows entry.d() as the data. Modified is reset last so that these programmatic writes
		/// are not handled as user edits.
		/// </summary>
		private void ShowPublicKeyEntry(CertificateEntry entry)
		{
			if (entry != null)
			{
				if (entry.Q() == 8)
				{
					this.publicKeyFileText.Text = CertificateConverter.E(entry.d());
					this.publicKeyDataText.Text = CertificateConverter.E(entry.Ft());
				}
				else
				{
					this.publicKeyFileText.Text = "";
					this.publicKeyDataText.Text = CertificateConverter.E(entry.d());
				}
				this.clearButton.Enabled = this.okButton.Enabled = true;
			}
			else
			{
				this.clearButton.Enabled = this.okButton.Enabled = false;
			}
			this.publicKeyDataText.Modified = false;
			this.selectedEntry = entry;
		}

		/// <summary>
		/// Same flow as the public key box. Each edit builds a type 10 entry from the typed text,
		/// and an empty box clears the selection.
		/// </summary>
		private void SshKeyData_ModifiedChanged(object sender, System.EventArgs e)
		{
			if (this.sshKeyDataText.Modified)
			{
				try
				{
					string text = this.sshKeyDataText.Text;
					if (text.Length == 0)
					{
						this.ShowSshEntry(null);
					}
					else
					{
						this.ShowSshEntry(new CertificateEntry(10, CertificateConverter.WB(text), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this.sshKeyDataText.Modified = false;
				}
			}
		}

		/// <summary>
		/// A null entry disables OK and Clear and leaves the text as it is, so a cleared box stays
		/// empty.
		/// </summary>
		private void ShowSshEntry(CertificateEntry entry)
		{
			if (entry != null)
			{
				this.sshKeyDataText.Text = CertificateConverter.E(entry.Ft());
				this.clearButton.Enabled = this.okButton.Enabled = true;
			}
			else
			{
				this.clearButton.Enabled = this.okButton.Enabled = false;
			}
			this.sshKeyDataText.Modified = false;
			this.selectedEntry = entry;
		}

		/// <summary>
		/// Dispatches on the sender. PFX reopens the store and lists it, while the other three Open
		/// buttons build a single entry from the typed path. Every failure appears in one message
		/// box.
		/// </summary>
		void OpenButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (sender == this.pfxOpenButton)
				{
					this.OpenStore(2, this.pfxFileText.Text, this.pfxPasswordText.Text);
					this.LoadCertificates(this.pfxCertificatesList);
				}
				else
				{
					if (sender == this.pemOpenButton)
					{
						this.ShowPemEntry(new CertificateEntry(6, this.pemFileText.Text, this.pemPasswordText.Text, "*"));
					}
					else
					{
						if (sender == this.publicKeyOpenButton)
						{
							this.ShowPublicKeyEntry(new CertificateEntry(this.publicKeyFileText.Text));
						}
						else
						{
							if (sender == this.sshOpenButton)
							{
								this.ShowSshEntry(new CertificateEntry(10, this.sshKeyFileText.Text, "", "*"));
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
		/// Only an OK result applies the dialog's values and reloads the user stores. A cancelled
		/// dialog changes nothing.
		/// </summary>
		void ChangeUserButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserCredentialsDialog dialog = new UserCredentialsDialog();
				if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
				{
					this.userIdentity.x(dialog.x(), dialog.m());
					this.LoadUserStores();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Reachable only from the System Store tab, where the button is visible.
		/// </summary>
		private void CreateCertificateButton_Click(object sender, System.EventArgs e)
		{
			// Windows versions with a major version number of 5 or lower get only a message, and
			// no certificate is created.
			if (System.Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				CertificateGenerator certificateGenerator = new CertificateGenerator(null, new object());
				// A separate generator with no owner form is used. This setting is set to false
				// for the creation calls and back to true afterwards.
				certificateGenerator.E("UsePlatformSecurityAPI=false");
				certificateGenerator.Q(new CertificateEntry());
				certificateGenerator.v().B("1.3.6.1.5.5.7.3.1");
				certificateGenerator.B(1);
				// The target store comes from the system combo, matching the store type 1 set just above.
				certificateGenerator.d(CertificateConverter.Wi((string)this.systemStoreCombo.SelectedItem));
				certificateGenerator.y(1825);
				certificateGenerator.o("sha256");
				// The integer is a random value from 0 up to int.MaxValue minus 1.
				certificateGenerator.r("CN=MelmeTroServer", new System.Random().Next(int.MaxValue));
				certificateGenerator.E("UsePlatformSecurityAPI=true");
				// Relists the current system store and selects the row whose Fi() matches the
				// generator's entry, so the new certificate becomes the selection.
				this.LoadCertificates(this.systemCertificatesList);
				if (this.systemCertificatesList.Items.Count > 0)
				{
					this.SelectEntry(this.systemCertificatesList, certificateGenerator.v());
				}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
	}
}
