/*
 * Shows a dialog for picking a certificate or key from the system store, a user store, a PFX file,
 * PEM text or a PEM file, a public key or certificate file, or SSH public key data. A
 * CertificateStore built with this form as its selector reports back through the
 * ICertificateSelector methods. Ac adds names to storeNames while LoadStoreNames runs, and J adds
 * entries to certificates while LoadCertificates runs. Choosing a combo entry opens that store and
 * refills its list, while clicking a row, opening a file or editing key text sets
 * selectedCertificate and enables OK and Clear. SelectCertificate does the reverse, reopening the
 * tab and store recorded in an entry and reselecting it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Security.Cryptography;

namespace NetSuiteConnector
{
	internal class CertificateSelectorForm : Form, ICertificateSelector
	{
		/// <summary>
		/// Parses the text with a fixed pattern (two-digit day, three-letter month, four-digit
		/// year, 24-hour time) under the invariant culture, then formats it as a short date in the
		/// current culture. Text that does not match throws FormatException, which escapes
		/// LoadCertificates with only the rows added so far.
		/// </summary>
		private static string FormatExpirationDate(string value)
		{
			return DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", CertificateSelectorForm.formatProvider).ToShortDateString();
		}

		/// <summary>
		/// Type 1 gives the public-key mode with all six tabs.
		/// </summary>
		public CertificateSelectorForm() : this(1)
		{
		}
		
		
		/// <summary>
		/// The entry GetSelectedCertificate returns; set by list clicks, by SelectCertificateInList
		/// and by the Show methods, and set back to null by Clear or by emptying a key text box.
		/// </summary>
		private CertificateEntry selectedCertificate = null;
		private CertificateStore certificateStore = null;
		private UserCredentials userCredentials = null;
		
		/// <summary>
		/// Scratch list that only J adds to, filled while LoadCertificates runs and emptied before
		/// it returns.
		/// </summary>
		private ArrayList certificates = new ArrayList();
		/// <summary>
		/// Scratch list that only Ac adds to, filled while LoadStoreNames runs and emptied before
		/// it returns.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		
		/// <summary>
		/// True for any type other than 1; it makes J drop entries without a private key and
		/// narrows the PEM browse filter.
		/// </summary>
		private bool privateKeyMode = false;
		
		/// <summary>
		/// Any type other than 1 drops the public key and SSH tabs, leaving system, user, PFX and
		/// PEM; type 3 also drops PEM, PFX and user, leaving only the system store tab.
		/// </summary>
		public CertificateSelectorForm(int type)
		{
			this.privateKeyMode = type != 1;
			this.InitializeComponent();
			// The store is created before tabs are removed or selected, because a resulting
			// SelectedIndexChanged calls LoadStoreNames, which uses it.
			this.certificateStore = new CertificateStore(this, this);
			this.userCredentials = new UserCredentials();
			if (this.privateKeyMode)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				this.tabControl.TabPages.Remove(this.publicKeyTab);
				this.tabControl.TabPages.Remove(this.sshPublicKeyTab);
				if (type == 3)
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
			// Called directly because assigning the tab that is already selected raises no event;
			// in private-key mode the system tab is index 0 and already selected, so without this
			// call its store names would never load.
			this.TabControl_SelectedIndexChanged(null, null);
		}
		
		
		private Label userAccountLabel;
		private Button changeUserButton;
		private Label pfxPasswordLabel;
		private TextBox pfxPasswordText;
		private Label pfxFileLabel;
		private GroupBox pemFileGroup;
		private Label pemPasswordLabel;
		private TextBox pemPasswordText;
		private Label pemFileLabel;
		private Button pemOpenButton;
		private TextBox pemFileText;
		private Button pemBrowseButton;
		private GroupBox sshPublicKeyDataGroup;
		private TextBox sshPublicKeyDataText;
		private GroupBox sshPublicKeyGroup;
		private Button sshOpenButton;
		private Button sshBrowseButton;
		private TextBox sshPublicKeyFileText;
		
		/// <summary>
		/// Builds the six tabs and the bottom buttons with layout suspended, so positions are
		/// worked out once when layout resumes. OK starts disabled and is enabled only after an
		/// entry is chosen.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.clearButton = new Button();
			this.createCertificateButton = new Button();
			this.openFileDialog = new OpenFileDialog();
			this.tabControl = new TabControl();
			this.userStoreTab = new TabPage();
			this.userAccountGroup = new GroupBox();
			this.userAccountLabel = new Label();
			this.changeUserButton = new Button();
			this.userCertificatesGroup = new GroupBox();
			this.userCertificatesList = new ListView();
			this.userIssuedToColumn = new ColumnHeader();
			this.userIssuedByColumn = new ColumnHeader();
			this.userExpirationColumn = new ColumnHeader();
			this.userStoreGroup = new GroupBox();
			this.userStoreCombo = new ComboBox();
			this.systemStoreTab = new TabPage();
			this.systemCertificatesGroup = new GroupBox();
			this.systemCertificatesList = new ListView();
			this.systemIssuedToColumn = new ColumnHeader();
			this.systemIssuedByColumn = new ColumnHeader();
			this.systemExpirationColumn = new ColumnHeader();
			this.systemStoreGroup = new GroupBox();
			this.systemStoreCombo = new ComboBox();
			this.pfxStoreTab = new TabPage();
			this.pfxCertificatesGroup = new GroupBox();
			this.pfxCertificatesList = new ListView();
			this.pfxIssuedToColumn = new ColumnHeader();
			this.pfxIssuedByColumn = new ColumnHeader();
			this.pfxExpirationColumn = new ColumnHeader();
			this.pfxFileGroup = new GroupBox();
			this.pfxPasswordLabel = new Label();
			this.pfxFileText = new TextBox();
			this.pfxPasswordText = new TextBox();
			this.pfxBrowseButton = new Button();
			this.pfxFileLabel = new Label();
			this.pfxOpenButton = new Button();
			this.pemTab = new TabPage();
			this.pemFileGroup = new GroupBox();
			this.pemPasswordLabel = new Label();
			this.pemPasswordText = new TextBox();
			this.pemFileLabel = new Label();
			this.pemOpenButton = new Button();
			this.pemFileText = new TextBox();
			this.pemBrowseButton = new Button();
			this.pemKeyGroup = new GroupBox();
			this.pemKeyText = new TextBox();
			this.publicKeyTab = new TabPage();
			this.publicKeyDataGroup = new GroupBox();
			this.publicKeyDataText = new TextBox();
			this.publicKeyGroup = new GroupBox();
			this.publicKeyOpenButton = new Button();
			this.publicKeyFileText = new TextBox();
			this.publicKeyBrowseButton = new Button();
			this.sshPublicKeyTab = new TabPage();
			this.sshPublicKeyDataGroup = new GroupBox();
			this.sshPublicKeyDataText = new TextBox();
			this.sshPublicKeyGroup = new GroupBox();
			this.sshOpenButton = new Button();
			this.sshPublicKeyFileText = new TextBox();
			this.sshBrowseButton = new Button();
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
			base.SuspendLayout();
			this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(525, 334);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(444, 334);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.Enabled = false;
			this.clearButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.clearButton.Location = new Point(12, 334);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new Size(75, 23);
			this.clearButton.TabIndex = 6;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += this.ClearButton_Click;
			this.clearButton.Enabled = false;
			this.createCertificateButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.createCertificateButton.Location = new Point(93, 334);
			this.createCertificateButton.Name = "createCertificateButton";
			this.createCertificateButton.Size = new Size(125, 23);
			this.createCertificateButton.TabIndex = 6;
			this.createCertificateButton.Text = "Create New Certificate";
			this.createCertificateButton.Click += this.CreateCertificateButton_Click;
			this.tabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.tabControl.Controls.Add(this.systemStoreTab);
			this.tabControl.Controls.Add(this.userStoreTab);
			this.tabControl.Controls.Add(this.pfxStoreTab);
			this.tabControl.Controls.Add(this.pemTab);
			this.tabControl.Controls.Add(this.publicKeyTab);
			this.tabControl.Controls.Add(this.sshPublicKeyTab);
			this.tabControl.Location = new Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new Size(588, 316);
			this.tabControl.TabIndex = 7;
			this.tabControl.SelectedIndexChanged += this.TabControl_SelectedIndexChanged;
			this.userStoreTab.Controls.Add(this.userAccountGroup);
			this.userStoreTab.Controls.Add(this.userCertificatesGroup);
			this.userStoreTab.Controls.Add(this.userStoreGroup);
			this.userStoreTab.Location = new Point(4, 22);
			this.userStoreTab.Name = "userStoreTab";
			this.userStoreTab.Size = new Size(580, 290);
			this.userStoreTab.TabIndex = 1;
			this.userStoreTab.Text = "User Store";
			this.userAccountGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.userAccountGroup.Controls.Add(this.userAccountLabel);
			this.userAccountGroup.Controls.Add(this.changeUserButton);
			this.userAccountGroup.Location = new Point(329, 3);
			this.userAccountGroup.Name = "userAccountGroup";
			this.userAccountGroup.Size = new Size(248, 46);
			this.userAccountGroup.TabIndex = 1;
			this.userAccountGroup.TabStop = false;
			this.userAccountGroup.Text = "User Account";
			this.userAccountLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.userAccountLabel.Location = new Point(6, 22);
			this.userAccountLabel.Name = "userAccountLabel";
			this.userAccountLabel.Size = new Size(155, 18);
			this.userAccountLabel.TabIndex = 0;
			this.userAccountLabel.Text = "Current User";
			this.changeUserButton.Location = new Point(167, 17);
			this.changeUserButton.Name = "changeUserButton";
			this.changeUserButton.Size = new Size(75, 23);
			this.changeUserButton.TabIndex = 1;
			this.changeUserButton.Text = "Change...";
			this.changeUserButton.Click += this.ChangeUserButton_Click;
			this.userCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.userCertificatesGroup.Controls.Add(this.userCertificatesList);
			this.userCertificatesGroup.Location = new Point(3, 55);
			this.userCertificatesGroup.Name = "userCertificatesGroup";
			this.userCertificatesGroup.Size = new Size(574, 232);
			this.userCertificatesGroup.TabIndex = 2;
			this.userCertificatesGroup.TabStop = false;
			this.userCertificatesGroup.Text = "Certificates";
			this.userCertificatesList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.userCertificatesList.Columns.AddRange(new ColumnHeader[]
			{
				this.userIssuedToColumn,
				this.userIssuedByColumn,
				this.userExpirationColumn
			});
			this.userCertificatesList.Location = new Point(6, 19);
			this.userCertificatesList.Name = "userCertificatesList";
			this.userCertificatesList.MultiSelect = false;
			this.userCertificatesList.HideSelection = false;
			this.userCertificatesList.FullRowSelect = true;
			this.userCertificatesList.Size = new Size(562, 207);
			this.userCertificatesList.TabIndex = 0;
			this.userCertificatesList.View = View.Details;
			this.userCertificatesList.Click += this.CertificateList_Click;
			this.userIssuedToColumn.Text = "Issued To";
			this.userIssuedToColumn.Width = 204;
			this.userIssuedByColumn.Text = "Issued By";
			this.userIssuedByColumn.Width = 204;
			this.userExpirationColumn.Text = "Expiration Date";
			this.userExpirationColumn.Width = 150;
			this.userStoreGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.userStoreGroup.Controls.Add(this.userStoreCombo);
			this.userStoreGroup.Location = new Point(3, 3);
			this.userStoreGroup.Name = "userStoreGroup";
			this.userStoreGroup.Size = new Size(320, 46);
			this.userStoreGroup.TabIndex = 0;
			this.userStoreGroup.TabStop = false;
			this.userStoreGroup.Text = "Store";
			this.userStoreCombo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.userStoreCombo.Location = new Point(6, 19);
			this.userStoreCombo.Name = "userStoreCombo";
			this.userStoreCombo.Size = new Size(308, 21);
			this.userStoreCombo.TabIndex = 0;
			this.userStoreCombo.SelectedIndexChanged += this.UserStoreCombo_SelectedIndexChanged;
			this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
			this.systemStoreTab.Controls.Add(this.systemStoreGroup);
			this.systemStoreTab.Location = new Point(4, 22);
			this.systemStoreTab.Name = "systemStoreTab";
			this.systemStoreTab.Size = new Size(580, 290);
			this.systemStoreTab.TabIndex = 0;
			this.systemStoreTab.Text = "System Store";
			this.systemCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.systemCertificatesGroup.Controls.Add(this.systemCertificatesList);
			this.systemCertificatesGroup.Location = new Point(3, 55);
			this.systemCertificatesGroup.Name = "systemCertificatesGroup";
			this.systemCertificatesGroup.Size = new Size(574, 232);
			this.systemCertificatesGroup.TabIndex = 1;
			this.systemCertificatesGroup.TabStop = false;
			this.systemCertificatesGroup.Text = "Certificates";
			this.systemCertificatesList.AllowColumnReorder = true;
			this.systemCertificatesList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.systemCertificatesList.Columns.AddRange(new ColumnHeader[]
			{
				this.systemIssuedToColumn,
				this.systemIssuedByColumn,
				this.systemExpirationColumn
			});
			this.systemCertificatesList.Location = new Point(6, 19);
			this.systemCertificatesList.Name = "systemCertificatesList";
			this.systemCertificatesList.MultiSelect = false;
			this.systemCertificatesList.HideSelection = false;
			this.systemCertificatesList.FullRowSelect = true;
			this.systemCertificatesList.Size = new Size(562, 207);
			this.systemCertificatesList.TabIndex = 0;
			this.systemCertificatesList.View = View.Details;
			this.systemCertificatesList.Click += this.CertificateList_Click;
			this.systemIssuedToColumn.Text = "Issued To";
			this.systemIssuedToColumn.Width = 204;
			this.systemIssuedByColumn.Text = "Issued By";
			this.systemIssuedByColumn.Width = 204;
			this.systemExpirationColumn.Text = "Expiration Date";
			this.systemExpirationColumn.Width = 150;
			this.systemStoreGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.systemStoreGroup.Controls.Add(this.systemStoreCombo);
			this.systemStoreGroup.Location = new Point(3, 3);
			this.systemStoreGroup.Name = "systemStoreGroup";
			this.systemStoreGroup.Size = new Size(574, 46);
			this.systemStoreGroup.TabIndex = 0;
			this.systemStoreGroup.TabStop = false;
			this.systemStoreGroup.Text = "Store";
			this.systemStoreCombo.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.systemStoreCombo.Location = new Point(6, 19);
			this.systemStoreCombo.Name = "systemStoreCombo";
			this.systemStoreCombo.Size = new Size(562, 21);
			this.systemStoreCombo.TabIndex = 0;
			this.systemStoreCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.systemStoreCombo.SelectedIndexChanged += this.SystemStoreCombo_SelectedIndexChanged;
			this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
			this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
			this.pfxStoreTab.Location = new Point(4, 22);
			this.pfxStoreTab.Name = "pfxStoreTab";
			this.pfxStoreTab.Size = new Size(580, 290);
			this.pfxStoreTab.TabIndex = 2;
			this.pfxStoreTab.Text = "PFX Store";
			this.pfxCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesList);
			this.pfxCertificatesGroup.Location = new Point(3, 83);
			this.pfxCertificatesGroup.Name = "pfxCertificatesGroup";
			this.pfxCertificatesGroup.Size = new Size(574, 204);
			this.pfxCertificatesGroup.TabIndex = 1;
			this.pfxCertificatesGroup.TabStop = false;
			this.pfxCertificatesGroup.Text = "Certificates";
			this.pfxCertificatesList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.pfxCertificatesList.Columns.AddRange(new ColumnHeader[]
			{
				this.pfxIssuedToColumn,
				this.pfxIssuedByColumn,
				this.pfxExpirationColumn
			});
			this.pfxCertificatesList.Location = new Point(6, 19);
			this.pfxCertificatesList.Name = "pfxCertificatesList";
			this.pfxCertificatesList.MultiSelect = false;
			this.pfxCertificatesList.HideSelection = false;
			this.pfxCertificatesList.FullRowSelect = true;
			this.pfxCertificatesList.Size = new Size(562, 179);
			this.pfxCertificatesList.TabIndex = 0;
			this.pfxCertificatesList.View = View.Details;
			this.pfxCertificatesList.Click += this.CertificateList_Click;
			this.pfxIssuedToColumn.Text = "Issued To";
			this.pfxIssuedToColumn.Width = 204;
			this.pfxIssuedByColumn.Text = "Issued By";
			this.pfxIssuedByColumn.Width = 204;
			this.pfxExpirationColumn.Text = "Expiration Date";
			this.pfxExpirationColumn.Width = 150;
			this.pfxFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroup.Controls.Add(this.pfxFileText);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordText);
			this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
			this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
			this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
			this.pfxFileGroup.Location = new Point(3, 3);
			this.pfxFileGroup.Name = "pfxFileGroup";
			this.pfxFileGroup.Size = new Size(574, 74);
			this.pfxFileGroup.TabIndex = 0;
			this.pfxFileGroup.TabStop = false;
			this.pfxFileGroup.Text = "PFX File";
			this.pfxPasswordLabel.Location = new Point(6, 50);
			this.pfxPasswordLabel.Name = "pfxPasswordLabel";
			this.pfxPasswordLabel.Size = new Size(120, 13);
			this.pfxPasswordLabel.TabIndex = 3;
			this.pfxPasswordLabel.Text = "Password (Optional):";
			this.pfxFileText.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.pfxFileText.Location = new Point(132, 18);
			this.pfxFileText.Name = "pfxFileText";
			this.pfxFileText.Size = new Size(355, 20);
			this.pfxFileText.TabIndex = 1;
			this.pfxPasswordText.Location = new Point(132, 47);
			this.pfxPasswordText.Name = "pfxPasswordText";
			this.pfxPasswordText.PasswordChar = '*';
			this.pfxPasswordText.Size = new Size(200, 20);
			this.pfxPasswordText.TabIndex = 4;
			this.pfxBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.pfxBrowseButton.Location = new Point(493, 16);
			this.pfxBrowseButton.Name = "pfxBrowseButton";
			this.pfxBrowseButton.Size = new Size(75, 23);
			this.pfxBrowseButton.TabIndex = 2;
			this.pfxBrowseButton.Text = "Browse...";
			this.pfxBrowseButton.Click += this.BrowseButton_Click;
			this.pfxFileLabel.Location = new Point(6, 21);
			this.pfxFileLabel.Name = "pfxFileLabel";
			this.pfxFileLabel.Size = new Size(120, 13);
			this.pfxFileLabel.TabIndex = 0;
			this.pfxFileLabel.Text = "PFX File Location:";
			this.pfxOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.pfxOpenButton.Location = new Point(493, 45);
			this.pfxOpenButton.Name = "pfxOpenButton";
			this.pfxOpenButton.Size = new Size(75, 23);
			this.pfxOpenButton.TabIndex = 5;
			this.pfxOpenButton.Text = "Open";
			this.pfxOpenButton.Click += this.OpenButton_Click;
			this.pemTab.Controls.Add(this.pemFileGroup);
			this.pemTab.Controls.Add(this.pemKeyGroup);
			this.pemTab.Location = new Point(4, 22);
			this.pemTab.Name = "pemTab";
			this.pemTab.Size = new Size(580, 290);
			this.pemTab.TabIndex = 3;
			this.pemTab.Text = "PEM";
			this.pemFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroup.Controls.Add(this.pemPasswordText);
			this.pemFileGroup.Controls.Add(this.pemFileLabel);
			this.pemFileGroup.Controls.Add(this.pemOpenButton);
			this.pemFileGroup.Controls.Add(this.pemFileText);
			this.pemFileGroup.Controls.Add(this.pemBrowseButton);
			this.pemFileGroup.Location = new Point(3, 3);
			this.pemFileGroup.Name = "pemFileGroup";
			this.pemFileGroup.Size = new Size(574, 74);
			this.pemFileGroup.TabIndex = 0;
			this.pemFileGroup.TabStop = false;
			this.pemFileGroup.Text = "PEM File";
			this.pemPasswordLabel.Location = new Point(6, 50);
			this.pemPasswordLabel.Name = "pemPasswordLabel";
			this.pemPasswordLabel.Size = new Size(120, 13);
			this.pemPasswordLabel.TabIndex = 3;
			this.pemPasswordLabel.Text = "Password (Optional):";
			this.pemPasswordText.Location = new Point(132, 47);
			this.pemPasswordText.Name = "pemPasswordText";
			this.pemPasswordText.PasswordChar = '*';
			this.pemPasswordText.Size = new Size(200, 20);
			this.pemPasswordText.TabIndex = 4;
			this.pemFileLabel.Location = new Point(6, 21);
			this.pemFileLabel.Name = "pemFileLabel";
			this.pemFileLabel.Size = new Size(120, 13);
			this.pemFileLabel.TabIndex = 0;
			this.pemFileLabel.Text = "PEM File Location:";
			this.pemOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.pemOpenButton.Location = new Point(493, 45);
			this.pemOpenButton.Name = "bPEMOpen";
			this.pemOpenButton.Size = new Size(75, 23);
			this.pemOpenButton.TabIndex = 5;
			this.pemOpenButton.Text = "Open";
			this.pemOpenButton.Click += this.OpenButton_Click;
			this.pemFileText.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.pemFileText.Location = new Point(132, 18);
			this.pemFileText.Name = "pemFileText";
			this.pemFileText.Size = new Size(355, 20);
			this.pemFileText.TabIndex = 1;
			this.pemBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.pemBrowseButton.Location = new Point(493, 16);
			this.pemBrowseButton.Name = "bPEMBrowse";
			this.pemBrowseButton.Size = new Size(75, 23);
			this.pemBrowseButton.TabIndex = 2;
			this.pemBrowseButton.Text = "Browse...";
			this.pemBrowseButton.Click += this.BrowseButton_Click;
			this.pemKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.pemKeyGroup.Controls.Add(this.pemKeyText);
			this.pemKeyGroup.Location = new Point(3, 83);
			this.pemKeyGroup.Name = "pemKeyGroup";
			this.pemKeyGroup.Size = new Size(574, 204);
			this.pemKeyGroup.TabIndex = 1;
			this.pemKeyGroup.TabStop = false;
			this.pemKeyGroup.Text = "PEM-Encoded Key";
			this.pemKeyText.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.pemKeyText.Font = new Font("Courier New", 8.25f);
			this.pemKeyText.Location = new Point(6, 19);
			this.pemKeyText.Multiline = true;
			this.pemKeyText.Name = "pemKeyText";
			this.pemKeyText.ScrollBars = ScrollBars.Both;
			this.pemKeyText.Size = new Size(562, 179);
			this.pemKeyText.TabIndex = 0;
			this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
			this.publicKeyTab.Controls.Add(this.publicKeyGroup);
			this.publicKeyTab.Location = new Point(4, 22);
			this.publicKeyTab.Name = "publicKeyTab";
			this.publicKeyTab.Size = new Size(580, 290);
			this.publicKeyTab.TabIndex = 4;
			this.publicKeyTab.Text = "Public Key / Certificate";
			this.publicKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.publicKeyDataGroup.Controls.Add(this.publicKeyDataText);
			this.publicKeyDataGroup.Location = new Point(3, 55);
			this.publicKeyDataGroup.Name = "publicKeyDataGroup";
			this.publicKeyDataGroup.Size = new Size(574, 232);
			this.publicKeyDataGroup.TabIndex = 1;
			this.publicKeyDataGroup.TabStop = false;
			this.publicKeyDataGroup.Text = "Public Key Data";
			this.publicKeyDataText.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.publicKeyDataText.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.publicKeyDataText.Location = new Point(6, 19);
			this.publicKeyDataText.Multiline = true;
			this.publicKeyDataText.Name = "publicKeyDataText";
			this.publicKeyDataText.ScrollBars = ScrollBars.Both;
			this.publicKeyDataText.Size = new Size(562, 207);
			this.publicKeyDataText.TabIndex = 0;
			this.publicKeyDataText.ModifiedChanged += this.PublicKeyDataText_ModifiedChanged;
			this.publicKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyGroup.Controls.Add(this.publicKeyFileText);
			this.publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyGroup.Location = new Point(3, 3);
			this.publicKeyGroup.Name = "publicKeyGroup";
			this.publicKeyGroup.Size = new Size(574, 46);
			this.publicKeyGroup.TabIndex = 0;
			this.publicKeyGroup.TabStop = false;
			this.publicKeyGroup.Text = "Public Key";
			this.publicKeyOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.publicKeyOpenButton.Location = new Point(493, 17);
			this.publicKeyOpenButton.Name = "publicKeyOpenButton";
			this.publicKeyOpenButton.Size = new Size(75, 23);
			this.publicKeyOpenButton.TabIndex = 2;
			this.publicKeyOpenButton.Text = "Open";
			this.publicKeyOpenButton.Click += this.OpenButton_Click;
			this.publicKeyFileText.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.publicKeyFileText.Location = new Point(6, 19);
			this.publicKeyFileText.Name = "publicKeyFileText";
			this.publicKeyFileText.Size = new Size(400, 20);
			this.publicKeyFileText.TabIndex = 0;
			this.publicKeyBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.publicKeyBrowseButton.Location = new Point(412, 17);
			this.publicKeyBrowseButton.Name = "publicKeyBrowseButton";
			this.publicKeyBrowseButton.Size = new Size(75, 23);
			this.publicKeyBrowseButton.TabIndex = 1;
			this.publicKeyBrowseButton.Text = "Browse...";
			this.publicKeyBrowseButton.Click += this.BrowseButton_Click;
			this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyGroup);
			this.sshPublicKeyTab.Controls.Add(this.sshPublicKeyDataGroup);
			this.sshPublicKeyTab.Location = new Point(4, 22);
			this.sshPublicKeyTab.Name = "sshPublicKeyTab";
			this.sshPublicKeyTab.Size = new Size(580, 290);
			this.sshPublicKeyTab.TabIndex = 5;
			this.sshPublicKeyTab.Text = "SSH Public Key";
			this.sshPublicKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.sshPublicKeyDataGroup.Controls.Add(this.sshPublicKeyDataText);
			this.sshPublicKeyDataGroup.Location = new Point(3, 55);
			this.sshPublicKeyDataGroup.Name = "sshPublicKeyDataGroup";
			this.sshPublicKeyDataGroup.Size = new Size(574, 232);
			this.sshPublicKeyDataGroup.TabIndex = 1;
			this.sshPublicKeyDataGroup.TabStop = false;
			this.sshPublicKeyDataGroup.Text = "SSH Public Key Data";
			this.sshPublicKeyDataText.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.sshPublicKeyDataText.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.sshPublicKeyDataText.Location = new Point(6, 19);
			this.sshPublicKeyDataText.Multiline = true;
			this.sshPublicKeyDataText.Name = "sshPublicKeyDataText";
			this.sshPublicKeyDataText.ScrollBars = ScrollBars.Both;
			this.sshPublicKeyDataText.Size = new Size(562, 207);
			this.sshPublicKeyDataText.TabIndex = 0;
			this.sshPublicKeyDataText.ModifiedChanged += this.SshPublicKeyDataText_ModifiedChanged;
			this.sshPublicKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.sshPublicKeyGroup.Controls.Add(this.sshOpenButton);
			this.sshPublicKeyGroup.Controls.Add(this.sshPublicKeyFileText);
			this.sshPublicKeyGroup.Controls.Add(this.sshBrowseButton);
			this.sshPublicKeyGroup.Location = new Point(3, 3);
			this.sshPublicKeyGroup.Name = "sshPublicKeyGroup";
			this.sshPublicKeyGroup.Size = new Size(574, 46);
			this.sshPublicKeyGroup.TabIndex = 0;
			this.sshPublicKeyGroup.TabStop = false;
			this.sshPublicKeyGroup.Text = "SSH Public Key";
			this.sshOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.sshOpenButton.Location = new Point(493, 17);
			this.sshOpenButton.Name = "sshOpenButton";
			this.sshOpenButton.Size = new Size(75, 23);
			this.sshOpenButton.TabIndex = 2;
			this.sshOpenButton.Text = "Open";
			this.sshOpenButton.Click += this.OpenButton_Click;
			this.sshPublicKeyFileText.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.sshPublicKeyFileText.Location = new Point(6, 19);
			this.sshPublicKeyFileText.Name = "sshPublicKeyFileText";
			this.sshPublicKeyFileText.Size = new Size(400, 20);
			this.sshPublicKeyFileText.TabIndex = 0;
			this.sshBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.sshBrowseButton.Location = new Point(412, 17);
			this.sshBrowseButton.Name = "sshBrowseButton";
			this.sshBrowseButton.Size = new Size(75, 23);
			this.sshBrowseButton.TabIndex = 1;
			this.sshBrowseButton.Text = "Browse...";
			this.sshBrowseButton.Click += this.BrowseButton_Click;
			base.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.cancelButton;
			base.ClientSize = new Size(612, 369);
			base.Controls.Add(this.tabControl);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.createCertificateButton);
			base.Controls.Add(this.clearButton);
			base.Controls.Add(this.cancelButton);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Name = "CertificateSelectorForm";
			base.StartPosition = FormStartPosition.CenterScreen;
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
			base.ResumeLayout(false);
		}
		
		
		/// <summary>
		/// Clears the row selection in all three lists and forgets the chosen entry; the key text
		/// boxes keep their contents.
		/// </summary>
		private void ClearButton_Click(object sender, EventArgs e)
		{
			this.systemCertificatesList.SelectedItems.Clear();
			this.userCertificatesList.SelectedItems.Clear();
			this.pfxCertificatesList.SelectedItems.Clear();
			this.selectedCertificate = null;
			this.clearButton.Enabled = false;
		}
		
		/// <summary>
		/// Runs on each tab switch: OK is disabled until something is picked again, and the create
		/// button shows only on the system tab. The two store tabs reload their store names every
		/// time they are shown, which selects the first store and loads its certificates; the file
		/// and key tabs keep whatever they held.
		/// </summary>
		private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.okButton.Enabled = false;
			this.createCertificateButton.Visible = false;
			if (this.tabControl.SelectedTab == this.systemStoreTab)
			{
				this.createCertificateButton.Visible = true;
				this.LoadStoreNames(1, this.systemStoreCombo);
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
		/// G, R and bz are left empty, so only J and Ac change the form's state.
		/// </summary>
		void ICertificateSelector.G(byte[] localOnlyOID, string issuer, string issuer_d, string subject_d, int notBefore, int notAfter)
		{
		}
		
		void ICertificateSelector.J(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey)
		{
			// In private-key mode an entry without a private key is skipped; in public-key mode
			// every reported entry is kept.
			if (!this.privateKeyMode || hasPrivateKey)
			{
				this.certificates.Add(new CertificateEntry(this.certificateStore.g(), this.certificateStore.O(), this.certificateStore.j(), certSubject));
			}
		}
		
		void ICertificateSelector.R(string subject_d, int templateVersion, string templateOID, int certificateType)
		{
		}
		
		void ICertificateSelector.bz(int result, string s)
		{
		}
		
		void ICertificateSelector.Ac(string name)
		{
			// Names become combo items in the order they arrive.
			this.storeNames.Add(name);
		}
		
		/// <summary>
		/// Null until something is picked, and again after Clear.
		/// </summary>
		protected CertificateEntry GetSelectedCertificate()
		{
			CertificateEntry result = this.selectedCertificate;
			return result;
		}
		
		/// <summary>
		/// Works in two passes. First it switches to the tab matching w(): null goes to the system
		/// tab, and an unlisted value leaves the tab as it is. It then calls the tab handler
		/// directly, since reselecting the current tab raises no event. Only once the store names
		/// are loaded does it set the saved store name, reload a PFX file or refill a key tab, and
		/// reselect the entry. Any failure is shown in a message box rather than thrown.
		/// </summary>
		protected void SelectCertificate(CertificateEntry value)
		{
			try
			{
				if (value != null)
				{
					switch (value.w())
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
				if (value != null)
				{
					switch (value.w())
					{
					case 0:
						// Setting SelectedItem to a different store fires the combo handler, which
						// loads that store's certificates before the entry is searched for.
						this.userStoreCombo.SelectedItem = CertificateUtils.cW(value.I());
						this.SelectCertificateInList(this.userCertificatesList, value);
						break;
					case 1:
						this.systemStoreCombo.SelectedItem = CertificateUtils.cW(value.I());
						this.SelectCertificateInList(this.systemCertificatesList, value);
						break;
					case 2:
						this.pfxFileText.Text = CertificateUtils.cW(value.I());
						this.pfxPasswordText.Text = value.B();
						// A PFX entry has no combo, so the file is reopened with its saved
						// password and listed before the entry is selected.
						this.OpenStore(2, this.pfxFileText.Text, this.pfxPasswordText.Text);
						this.LoadCertificates(this.pfxCertificatesList);
						this.SelectCertificateInList(this.pfxCertificatesList, value);
						break;
					case 6:
						this.ShowPemKey(value);
						break;
					case 8:
					case 9:
						this.ShowPublicKey(value);
						break;
					case 10:
						this.ShowSshPublicKey(value);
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
			string domainName = Environment.UserDomainName;
			string userName = Environment.UserName;
			// With a domain, the label shows the domain and user name joined by a backslash; with
			// an empty domain, only the user name.
			if (domainName.Length > 0)
			{
				this.userAccountLabel.Text = domainName + "\\" + userName;
			}
			else
			{
				this.userAccountLabel.Text = userName;
			}
			this.LoadStoreNames(0, this.userStoreCombo);
		}
		
		/// <summary>
		/// Location 0 lists names through Hi and location 1 through HF; neither is called for any
		/// other location. Selecting index 0 raises the combo's SelectedIndexChanged, which opens
		/// the first store and fills its list; an empty combo leaves the list untouched.
		/// </summary>
		private void LoadStoreNames(int location, ComboBox combo)
		{
			// Cleared first so names from an earlier load are not added twice.
			this.storeNames.Clear();
			combo.Items.Clear();
			this.certificateStore.e(location);
			switch (location)
			{
			case 0:
				this.certificateStore.Hi();
				break;
			case 1:
				this.certificateStore.HF();
				break;
			}
			foreach (string text in this.storeNames)
			{
				combo.Items.Add(text);
			}
			if (combo.Items.Count > 0)
			{
				combo.SelectedIndex = 0;
			}
			this.storeNames.Clear();
		}
		
		/// <summary>
		/// The location and password are set before m is handed the name converted by cE; the user
		/// and system combos pass an empty password.
		/// </summary>
		private void OpenStore(int location, string storeName, string password)
		{
			this.certificateStore.e(location);
			this.certificateStore.U(password);
			this.certificateStore.m(CertificateUtils.cE(storeName));
		}
		
		private void UserStoreCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.userCertificatesList);
		}
		
		private void SystemStoreCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.systemCertificatesList);
		}
		
		/// <summary>
		/// Clears the list and certificates, lets Hd run, then turns each collected entry into a
		/// row whose columns come from rn, rL and, through FormatExpirationDate, rU. Each row's Tag
		/// holds its entry so the click and selection code can get it back. When rows exist, the
		/// first is selected, which enables OK and Clear; an empty store leaves those buttons as
		/// they were.
		/// </summary>
		private void LoadCertificates(ListView listView)
		{
			listView.Items.Clear();
			listView.Focus();
			this.certificates.Clear();
			this.certificateStore.Hd();
			foreach (CertificateEntry entry in this.certificates)
			{
				ListViewItem listViewItem = new ListViewItem();
				listViewItem.Text = entry.rn();
				listViewItem.SubItems.Add(entry.rL());
				listViewItem.SubItems.Add(CertificateSelectorForm.FormatExpirationDate(entry.rU()));
				listViewItem.Tag = entry;
				listView.Items.Add(listViewItem);
			}
			this.certificates.Clear();
			if (listView.Items.Count > 0)
			{
				this.SelectCertificateInList(listView, (CertificateEntry)listView.Items[0].Tag);
			}
		}
		
		private void CertificateList_Click(object sender, EventArgs e)
		{
			// The same handler serves the user, system and PFX lists; a click that leaves nothing
			// selected changes nothing.
			ListView listView = sender as ListView;
			if (listView != null && listView.SelectedItems.Count > 0)
			{
				this.selectedCertificate = (CertificateEntry)listView.SelectedItems[0].Tag;
				this.certificateStore.N(this.selectedCertificate);
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
		}
		
		/// <summary>
		/// Rows are compared with To on their rn values. The loop does not stop at a match, so if
		/// several rows match, selectedCertificate ends as the last one; with no match, the list
		/// has nothing selected and the previous entry and buttons stay as they were.
		/// </summary>
		private void SelectCertificateInList(ListView listView, CertificateEntry value)
		{
			listView.SelectedItems.Clear();
			listView.Focus();
			foreach (ListViewItem listViewItem in listView.Items)
			{
				CertificateEntry entry = (CertificateEntry)listViewItem.Tag;
				if (CertificateUtils.To(value.rn(), entry.rn()))
				{
					listViewItem.Selected = true;
					listViewItem.Focused = true;
					this.selectedCertificate = entry;
					this.clearButton.Enabled = (this.okButton.Enabled = true);
				}
			}
		}
		
		/// <summary>
		/// The PEM browse button is the case left after the other three checks; its filter offers
		/// only private key files in private-key mode.
		/// </summary>
		private void BrowseButton_Click(object sender, EventArgs e)
		{
			if (sender == this.pfxBrowseButton)
			{
				this.BrowseForFile(this.pfxFileText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else
			{
				if (sender == this.publicKeyBrowseButton)
				{
					this.BrowseForFile(this.publicKeyFileText, "Certificate Files (*.cer;*.der)|*.cer;*.der");
				}
				else
				{
					if (sender == this.sshBrowseButton)
					{
						this.BrowseForFile(this.sshPublicKeyFileText, "SSH Public Key Files (*)|*");
					}
					else
					{
						if (this.privateKeyMode)
						{
							this.BrowseForFile(this.pemFileText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
						}
						else
						{
							this.BrowseForFile(this.pemFileText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// All Files is appended as the last filter; cancelling the dialog leaves the text box
		/// unchanged.
		/// </summary>
		private void BrowseForFile(TextBox textBox, string filter)
		{
			this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = this.openFileDialog.FileName;
			}
		}
		
		/// <summary>
		/// The key box gets rI, and C's text is appended after a line break only when it is not
		/// empty.
		/// </summary>
		private void ShowPemKey(CertificateEntry entry)
		{
			this.pemFileText.Text = CertificateUtils.cW(entry.I());
			this.pemPasswordText.Text = entry.B();
			this.pemKeyText.Text = entry.rI();
			string certificateText = CertificateUtils.cW(entry.C());
			if (certificateText.Length > 0)
			{
				this.pemKeyText.Text = this.pemKeyText.Text + "\r\n" + certificateText;
			}
			this.selectedCertificate = entry;
			this.clearButton.Enabled = (this.okButton.Enabled = true);
		}
		
		private void PublicKeyDataText_ModifiedChanged(object sender, EventArgs e)
		{
			// ModifiedChanged fires whenever Modified flips, including when the code resets it, so
			// only a change to true is handled.
			if (this.publicKeyDataText.Modified)
			{
				try
				{
					string text = this.publicKeyDataText.Text;
					// An emptied box clears the selection and disables OK and Clear.
					if (text.Length == 0)
					{
						this.ShowPublicKey(null);
					}
					else
					{
						this.ShowPublicKey(new CertificateEntry(CertificateUtils.cE(text)));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Resetting Modified after a parse error lets the next edit raise the event
					// again.
					this.publicKeyDataText.Modified = false;
				}
			}
		}
		
		private void ShowPublicKey(CertificateEntry entry)
		{
			if (entry != null)
			{
				if (entry.w() == 8)
				{
					this.publicKeyFileText.Text = CertificateUtils.cW(entry.I());
					this.publicKeyDataText.Text = CertificateUtils.cW(entry.C());
				}
				else
				{
					this.publicKeyFileText.Text = "";
					this.publicKeyDataText.Text = CertificateUtils.cW(entry.I());
				}
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
			else
			{
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.publicKeyDataText.Modified = false;
			this.selectedCertificate = entry;
		}
		
		private void SshPublicKeyDataText_ModifiedChanged(object sender, EventArgs e)
		{
			if (this.sshPublicKeyDataText.Modified)
			{
				try
				{
					string text = this.sshPublicKeyDataText.Text;
					if (text.Length == 0)
					{
						this.ShowSshPublicKey(null);
					}
					else
					{
						// The value 10 is the one SelectCertificate maps to the SSH tab, so a
						// saved entry reopens there; the PEM entries built with 6 match that tab
						// in the same way.
						this.ShowSshPublicKey(new CertificateEntry(10, CertificateUtils.cE(text), "", "*"));
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this.sshPublicKeyDataText.Modified = false;
				}
			}
		}
		
		private void ShowSshPublicKey(CertificateEntry entry)
		{
			if (entry != null)
			{
				this.sshPublicKeyDataText.Text = CertificateUtils.cW(entry.C());
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
			else
			{
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.sshPublicKeyDataText.Modified = false;
			this.selectedCertificate = entry;
		}
		
		/// <summary>
		/// One handler serves all four Open buttons, told apart by sender; errors are shown in a
		/// message box instead of escaping.
		/// </summary>
		private void OpenButton_Click(object sender, EventArgs e)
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
						this.ShowPemKey(new CertificateEntry(6, this.pemFileText.Text, this.pemPasswordText.Text, "*"));
					}
					else
					{
						if (sender == this.publicKeyOpenButton)
						{
							this.ShowPublicKey(new CertificateEntry(this.publicKeyFileText.Text));
						}
						else
						{
							if (sender == this.sshOpenButton)
							{
								this.ShowSshPublicKey(new CertificateEntry(10, this.sshPublicKeyFileText.Text, "", "*"));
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
				ChangeUserDialog dialog = new ChangeUserDialog();
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// Only an OK result changes the account; the dialog's two values go to
					// userCredentials.B, and the user store names are then reloaded.
					this.userCredentials.B(dialog.s(), dialog.r());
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
			// Version 5 or lower only gets a message; creation is attempted on later versions.
			if (Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// A separate store object does the creation, so the form's certificateStore keeps
				// its state.
				CertificateStore store = new CertificateStore(null, new object());
				((CertificateOptions)store).K("UsePlatformSecurityAPI=false");
				store.N(new CertificateEntry());
				store.B().f("1.3.6.1.5.5.7.3.1");
				store.e(1);
				// The target store name is taken from the system combo, matching location 1. If it
				// has no selection, the cast yields null.
				store.m(CertificateUtils.cR((string)this.systemStoreCombo.SelectedItem));
				store.I(1825);
				store.q("sha256");
				// Four random bytes become the serial. Masking with int.MaxValue clears the sign
				// bit so the serial is never negative; for example, bytes read as -5 give
				// 2147483643.
				byte[] serialBytes = new byte[4];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				{
					rng.GetBytes(serialBytes);
				}
				store.a("CN=MelmeTroServer", BitConverter.ToInt32(serialBytes, 0) & int.MaxValue);
				((CertificateOptions)store).K("UsePlatformSecurityAPI=true");
				// The system list is reloaded from the form's own store, and the entry returned by
				// B() is then reselected by matching rn values.
				this.LoadCertificates(this.systemCertificatesList);
				if (this.systemCertificatesList.Items.Count > 0)
				{
					this.SelectCertificateInList(this.systemCertificatesList, store.B());
				}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
		
		/// <summary>
		/// The invariant culture makes the month abbreviation in expiry text parse the same under
		/// any user locale.
		/// </summary>
		private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;
		
		private GroupBox userAccountGroup;
		
		private Button pfxBrowseButton;
		
		private Button publicKeyBrowseButton;
		
		private Button publicKeyOpenButton;
		
		private Button pfxOpenButton;
		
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
		
		private GroupBox pfxCertificatesGroup;
		
		private ListView pfxCertificatesList;
		
		private ColumnHeader pfxIssuedToColumn;
		
		private ColumnHeader pfxIssuedByColumn;
		
		private ColumnHeader pfxExpirationColumn;
		
		private GroupBox pfxFileGroup;
		
		private GroupBox pemKeyGroup;
		
		private TextBox pemKeyText;
		
		private TextBox pfxFileText;
		
		private GroupBox publicKeyDataGroup;
		
		private TextBox publicKeyDataText;
		
		private GroupBox publicKeyGroup;
		
		private TextBox publicKeyFileText;
		
		private OpenFileDialog openFileDialog;
	}
}
