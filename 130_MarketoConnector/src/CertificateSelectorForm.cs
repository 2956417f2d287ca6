/*
 * Runs a modal dialog that lets the user pick a certificate or key from a system store, a user
 * store, a PFX file, a PEM file, a public key file or an SSH public key file, with tabs shown
 * according to the constructor's mode. Store names and certificate entries reach the form through
 * its ICertificateCallback methods, which append to the storeNames and certificates buffers. Each
 * buffer is drained into a combo box or list view and then cleared. Every path that picks an entry
 * stores it in selectedCertificate, which the get and set methods expose. OK and Clear are enabled
 * only once an entry is chosen, and a tab switch disables OK again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
namespace MarketoConnector
{
	internal class CertificateSelectorForm : Form, ICertificateCallback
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
		private System.Windows.Forms.TextBox sshKeyFileTextBox;
		/// <summary>
		/// Parses the store's expiry text strictly in the invariant culture and reformats it as a
		/// short date in the current culture. For example, "05-Mar-2030 14:00:00" becomes
		/// "3/5/2030" under en-US. Any other layout makes ParseExact throw, and LoadCertificates
		/// does not catch that.
		/// </summary>
		private static string FormatExpirationDate(string value)
		{
			string date = DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
			return date;
		}
		
		public CertificateSelectorForm() : this(1)
		{
		}
		
		/// <summary>
		/// The entry handed out by GetSelectedCertificate. List clicks, SelectCertificate and the
		/// Show methods set it, and OnClearClick resets it to null.
		/// </summary>
		private CertificateEntry selectedCertificate = null;
		
		private CertificateStore certificateStore = null;
		
		private AccountSettings accountSettings = null;
		
		/// <summary>
		/// Scratch buffer filled only by the p callback. LoadCertificates clears it before and
		/// after use, so only entries added during one load are listed.
		/// </summary>
		private ArrayList certificates = new ArrayList();
		
		/// <summary>
		/// Scratch buffer filled by the Hx callback and emptied on both sides of each
		/// LoadStoreNames call.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		
		/// <summary>
		/// Set for every mode except 1. It filters out entries that have no private key and changes
		/// the PEM browse filter.
		/// </summary>
		private bool privateKeyMode = false;
		
		/// <summary>
		/// Mode 1 keeps all six tabs and opens on User Store. Any other mode drops both public key
		/// tabs. Mode 3 also drops PEM, PFX and User Store, so only System Store remains.
		/// </summary>
		public CertificateSelectorForm(int mode)
		{
			privateKeyMode = !(mode == 1);
			InitializeComponent();
			certificateStore = new CertificateStore(this, this);
			accountSettings = new AccountSettings();
			bool skip = !privateKeyMode;
			if (!skip)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				tabControl.TabPages.Remove(publicKeyTab);
				tabControl.TabPages.Remove(this.sshPublicKeyTab);
				skip = !(mode == 3);
				if (!skip)
				{
					tabControl.TabPages.Remove(pemTab);
					tabControl.TabPages.Remove(pfxStoreTab);
					tabControl.TabPages.Remove(userStoreTab);
				}
				tabControl.SelectedTab = systemStoreTab;
			}
			else
			{
				tabControl.SelectedTab = userStoreTab;
			}
			// Called explicitly because assigning SelectedTab raises SelectedIndexChanged only
			// when the tab really changes. System Store is already index 0, so selecting it in
			// private key mode would otherwise load nothing.
			this.OnTabChanged(null, null);
		}
		
		/// <summary>
		/// Builds the layout. All three certificate list views share OnCertificateListClick, and
		/// every Open and Browse button shares one handler that branches on the sender. OK starts
		/// disabled and closes the dialog with DialogResult.OK.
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
			this.sshKeyFileTextBox = new System.Windows.Forms.TextBox();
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
			this.cancelButton.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
			this.cancelButton.DialogResult=DialogResult.Cancel;
			this.cancelButton.Location=new Point(525, 334);
			this.cancelButton.Name="cancelButton";
			this.cancelButton.Size=new Size(75, 23);
			this.cancelButton.TabIndex=6;
			this.cancelButton.Text="Cancel";
			this.okButton.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
			this.okButton.DialogResult=DialogResult.OK;
			this.okButton.Location=new Point(444, 334);
			this.okButton.Name="okButton";
			this.okButton.Size=new Size(75, 23);
			this.okButton.TabIndex=5;
			this.okButton.Text="OK";
			this.okButton.Enabled=false;
			this.clearButton.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
			this.clearButton.Location=new Point(12, 334);
			this.clearButton.Name="clearButton";
			this.clearButton.Size=new Size(75, 23);
			this.clearButton.TabIndex=6;
			this.clearButton.Text="Clear";
			this.clearButton.Click+=this.OnClearClick;
			this.clearButton.Enabled=false;
			this.createCertificateButton.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
			this.createCertificateButton.Location=new Point(93, 334);
			this.createCertificateButton.Name="createCertificateButton";
			this.createCertificateButton.Size=new Size(125, 23);
			this.createCertificateButton.TabIndex=6;
			this.createCertificateButton.Text="Create New Certificate";
			this.createCertificateButton.Click+=this.OnCreateCertificateClick;
			this.tabControl.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.tabControl.Controls.Add(this.systemStoreTab);
			this.tabControl.Controls.Add(this.userStoreTab);
			this.tabControl.Controls.Add(this.pfxStoreTab);
			this.tabControl.Controls.Add(this.pemTab);
			this.tabControl.Controls.Add(this.publicKeyTab);
			this.tabControl.Controls.Add(this.sshPublicKeyTab);
			this.tabControl.Location=new Point(12, 12);
			this.tabControl.Name="tabControl";
			this.tabControl.SelectedIndex=0;
			this.tabControl.Size=new Size(588, 316);
			this.tabControl.TabIndex=7;
			this.tabControl.SelectedIndexChanged+=this.OnTabChanged;
			this.systemStoreTab.Controls.Add(this.systemCertificatesGroup);
			this.systemStoreTab.Controls.Add(this.systemStoreGroup);
			this.systemStoreTab.Location=new Point(4, 22);
			this.systemStoreTab.Name="systemStoreTab";
			this.systemStoreTab.Size=new Size(580, 290);
			this.systemStoreTab.TabIndex=0;
			this.systemStoreTab.Text="System Store";
			this.systemCertificatesGroup.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.systemCertificatesGroup.Controls.Add(this.systemCertificatesListView);
			this.systemCertificatesGroup.Location=new Point(3, 55);
			this.systemCertificatesGroup.Name="systemCertificatesGroup";
			this.systemCertificatesGroup.Size=new Size(574, 232);
			this.systemCertificatesGroup.TabIndex=1;
			this.systemCertificatesGroup.TabStop=false;
			this.systemCertificatesGroup.Text="Certificates";
			this.systemCertificatesListView.AllowColumnReorder=true;
			this.systemCertificatesListView.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.systemCertificatesListView.Columns.AddRange(new ColumnHeader[]{this.systemIssuedToColumn, this.systemIssuedByColumn, this.systemExpirationColumn});
			this.systemCertificatesListView.Location=new Point(6, 19);
			this.systemCertificatesListView.Name="systemCertificatesListView";
			this.systemCertificatesListView.MultiSelect=false;
			this.systemCertificatesListView.HideSelection=false;
			this.systemCertificatesListView.FullRowSelect=true;
			this.systemCertificatesListView.Size=new Size(562, 207);
			this.systemCertificatesListView.TabIndex=0;
			this.systemCertificatesListView.View=View.Details;
			this.systemCertificatesListView.Click+=this.OnCertificateListClick;
			this.systemIssuedToColumn.Text="Issued To";
			this.systemIssuedToColumn.Width=204;
			this.systemIssuedByColumn.Text="Issued By";
			this.systemIssuedByColumn.Width=204;
			this.systemExpirationColumn.Text="Expiration Date";
			this.systemExpirationColumn.Width=150;
			this.systemStoreGroup.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.systemStoreGroup.Controls.Add(this.systemStoreComboBox);
			this.systemStoreGroup.Location=new Point(3, 3);
			this.systemStoreGroup.Name="systemStoreGroup";
			this.systemStoreGroup.Size=new Size(574, 46);
			this.systemStoreGroup.TabIndex=0;
			this.systemStoreGroup.TabStop=false;
			this.systemStoreGroup.Text="Store";
			this.systemStoreComboBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.systemStoreComboBox.Location=new Point(6, 19);
			this.systemStoreComboBox.Name="systemStoreComboBox";
			this.systemStoreComboBox.Size=new Size(562, 21);
			this.systemStoreComboBox.TabIndex=0;
			this.systemStoreComboBox.DropDownStyle=ComboBoxStyle.DropDownList;
			this.systemStoreComboBox.SelectedIndexChanged+=this.OnSystemStoreChanged;
			this.userStoreTab.Controls.Add(this.userAccountGroup);
			this.userStoreTab.Controls.Add(this.userCertificatesGroup);
			this.userStoreTab.Controls.Add(this.userStoreGroup);
			this.userStoreTab.Location=new Point(4, 22);
			this.userStoreTab.Name="userStoreTab";
			this.userStoreTab.Size=new Size(580, 290);
			this.userStoreTab.TabIndex=1;
			this.userStoreTab.Text="User Store";
			this.userAccountGroup.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.userAccountGroup.Controls.Add(this.userAccountLabel);
			this.userAccountGroup.Controls.Add(this.changeUserButton);
			this.userAccountGroup.Location=new Point(329, 3);
			this.userAccountGroup.Name="userAccountGroup";
			this.userAccountGroup.Size=new Size(248, 46);
			this.userAccountGroup.TabIndex=1;
			this.userAccountGroup.TabStop=false;
			this.userAccountGroup.Text="User Account";
			this.userAccountLabel.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.userAccountLabel.Location=new Point(6, 22);
			this.userAccountLabel.Name="userAccountLabel";
			this.userAccountLabel.Size=new Size(155, 18);
			this.userAccountLabel.TabIndex=0;
			this.userAccountLabel.Text="Current User";
			this.changeUserButton.Location=new Point(167, 17);
			this.changeUserButton.Name="changeUserButton";
			this.changeUserButton.Size=new Size(75, 23);
			this.changeUserButton.TabIndex=1;
			this.changeUserButton.Text="Change...";
			this.changeUserButton.Click+=this.OnChangeUserClick;
			this.userCertificatesGroup.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.userCertificatesGroup.Controls.Add(this.userCertificatesListView);
			this.userCertificatesGroup.Location=new Point(3, 55);
			this.userCertificatesGroup.Name="userCertificatesGroup";
			this.userCertificatesGroup.Size=new Size(574, 232);
			this.userCertificatesGroup.TabIndex=2;
			this.userCertificatesGroup.TabStop=false;
			this.userCertificatesGroup.Text="Certificates";
			this.userCertificatesListView.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.userCertificatesListView.Columns.AddRange(new ColumnHeader[]{this.userIssuedToColumn, this.userIssuedByColumn, this.userExpirationColumn});
			this.userCertificatesListView.Location=new Point(6, 19);
			this.userCertificatesListView.Name="userCertificatesListView";
			this.userCertificatesListView.MultiSelect=false;
			this.userCertificatesListView.HideSelection=false;
			this.userCertificatesListView.FullRowSelect=true;
			this.userCertificatesListView.Size=new Size(562, 207);
			this.userCertificatesListView.TabIndex=0;
			this.userCertificatesListView.View=View.Details;
			this.userCertificatesListView.Click+=this.OnCertificateListClick;
			this.userIssuedToColumn.Text="Issued To";
			this.userIssuedToColumn.Width=204;
			this.userIssuedByColumn.Text="Issued By";
			this.userIssuedByColumn.Width=204;
			this.userExpirationColumn.Text="Expiration Date";
			this.userExpirationColumn.Width=150;
			this.userStoreGroup.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.userStoreGroup.Controls.Add(this.userStoreComboBox);
			this.userStoreGroup.Location=new Point(3, 3);
			this.userStoreGroup.Name="userStoreGroup";
			this.userStoreGroup.Size=new Size(320, 46);
			this.userStoreGroup.TabIndex=0;
			this.userStoreGroup.TabStop=false;
			this.userStoreGroup.Text="Store";
			this.userStoreComboBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.userStoreComboBox.Location=new Point(6, 19);
			this.userStoreComboBox.Name="userStoreComboBox";
			this.userStoreComboBox.Size=new Size(308, 21);
			this.userStoreComboBox.TabIndex=0;
			this.userStoreComboBox.SelectedIndexChanged+=this.OnUserStoreChanged;
			this.pfxStoreTab.Controls.Add(this.pfxCertificatesGroup);
			this.pfxStoreTab.Controls.Add(this.pfxFileGroup);
			this.pfxStoreTab.Location=new Point(4, 22);
			this.pfxStoreTab.Name="pfxStoreTab";
			this.pfxStoreTab.Size=new Size(580, 290);
			this.pfxStoreTab.TabIndex=2;
			this.pfxStoreTab.Text="PFX Store";
			this.pfxCertificatesGroup.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.pfxCertificatesGroup.Controls.Add(this.pfxCertificatesListView);
			this.pfxCertificatesGroup.Location=new Point(3, 83);
			this.pfxCertificatesGroup.Name="pfxCertificatesGroup";
			this.pfxCertificatesGroup.Size=new Size(574, 204);
			this.pfxCertificatesGroup.TabIndex=1;
			this.pfxCertificatesGroup.TabStop=false;
			this.pfxCertificatesGroup.Text="Certificates";
			this.pfxCertificatesListView.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.pfxCertificatesListView.Columns.AddRange(new ColumnHeader[]{this.pfxIssuedToColumn, this.pfxIssuedByColumn, this.pfxExpirationColumn});
			this.pfxCertificatesListView.Location=new Point(6, 19);
			this.pfxCertificatesListView.Name="pfxCertificatesListView";
			this.pfxCertificatesListView.MultiSelect=false;
			this.pfxCertificatesListView.HideSelection=false;
			this.pfxCertificatesListView.FullRowSelect=true;
			this.pfxCertificatesListView.Size=new Size(562, 179);
			this.pfxCertificatesListView.TabIndex=0;
			this.pfxCertificatesListView.View=View.Details;
			this.pfxCertificatesListView.Click+=this.OnCertificateListClick;
			this.pfxIssuedToColumn.Text="Issued To";
			this.pfxIssuedToColumn.Width=204;
			this.pfxIssuedByColumn.Text="Issued By";
			this.pfxIssuedByColumn.Width=204;
			this.pfxExpirationColumn.Text="Expiration Date";
			this.pfxExpirationColumn.Width=150;
			this.pfxFileGroup.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.pfxFileGroup.Controls.Add(this.pfxPasswordLabel);
			this.pfxFileGroup.Controls.Add(this.pfxFileTextBox);
			this.pfxFileGroup.Controls.Add(this.pfxPasswordTextBox);
			this.pfxFileGroup.Controls.Add(this.pfxBrowseButton);
			this.pfxFileGroup.Controls.Add(this.pfxFileLabel);
			this.pfxFileGroup.Controls.Add(this.pfxOpenButton);
			this.pfxFileGroup.Location=new Point(3, 3);
			this.pfxFileGroup.Name="pfxFileGroup";
			this.pfxFileGroup.Size=new Size(574, 74);
			this.pfxFileGroup.TabIndex=0;
			this.pfxFileGroup.TabStop=false;
			this.pfxFileGroup.Text="PFX File";
			this.pfxPasswordLabel.Location=new Point(6, 50);
			this.pfxPasswordLabel.Name="pfxPasswordLabel";
			this.pfxPasswordLabel.Size=new Size(120, 13);
			this.pfxPasswordLabel.TabIndex=3;
			this.pfxPasswordLabel.Text="Password (Optional):";
			this.pfxFileTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.pfxFileTextBox.Location=new Point(132, 18);
			this.pfxFileTextBox.Name="pfxFileTextBox";
			this.pfxFileTextBox.Size=new Size(355, 20);
			this.pfxFileTextBox.TabIndex=1;
			this.pfxPasswordTextBox.Location=new Point(132, 47);
			this.pfxPasswordTextBox.Name="pfxPasswordTextBox";
			this.pfxPasswordTextBox.PasswordChar='*';
			this.pfxPasswordTextBox.Size=new Size(200, 20);
			this.pfxPasswordTextBox.TabIndex=4;
			this.pfxBrowseButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.pfxBrowseButton.Location=new Point(493, 16);
			this.pfxBrowseButton.Name="pfxBrowseButton";
			this.pfxBrowseButton.Size=new Size(75, 23);
			this.pfxBrowseButton.TabIndex=2;
			this.pfxBrowseButton.Text="Browse...";
			this.pfxBrowseButton.Click+=this.OnBrowseClick;
			this.pfxFileLabel.Location=new Point(6, 21);
			this.pfxFileLabel.Name="pfxFileLabel";
			this.pfxFileLabel.Size=new Size(120, 13);
			this.pfxFileLabel.TabIndex=0;
			this.pfxFileLabel.Text="PFX File Location:";
			this.pfxOpenButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.pfxOpenButton.Location=new Point(493, 45);
			this.pfxOpenButton.Name="pfxOpenButton";
			this.pfxOpenButton.Size=new Size(75, 23);
			this.pfxOpenButton.TabIndex=5;
			this.pfxOpenButton.Text="Open";
			this.pfxOpenButton.Click+=this.OnOpenClick;
			this.pemTab.Controls.Add(this.pemFileGroup);
			this.pemTab.Controls.Add(this.pemKeyGroup);
			this.pemTab.Location=new Point(4, 22);
			this.pemTab.Name="pemTab";
			this.pemTab.Size=new Size(580, 290);
			this.pemTab.TabIndex=3;
			this.pemTab.Text="PEM";
			this.pemFileGroup.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
			this.pemFileGroup.Controls.Add(this.pemPasswordTextBox);
			this.pemFileGroup.Controls.Add(this.pemFileLabel);
			this.pemFileGroup.Controls.Add(this.pemOpenButton);
			this.pemFileGroup.Controls.Add(this.pemFileTextBox);
			this.pemFileGroup.Controls.Add(this.pemBrowseButton);
			this.pemFileGroup.Location=new Point(3, 3);
			this.pemFileGroup.Name="pemFileGroup";
			this.pemFileGroup.Size=new Size(574, 74);
			this.pemFileGroup.TabIndex=0;
			this.pemFileGroup.TabStop=false;
			this.pemFileGroup.Text="PEM File";
			this.pemPasswordLabel.Location=new Point(6, 50);
			this.pemPasswordLabel.Name="pemPasswordLabel";
			this.pemPasswordLabel.Size=new Size(120, 13);
			this.pemPasswordLabel.TabIndex=3;
			this.pemPasswordLabel.Text="Password (Optional):";
			this.pemPasswordTextBox.Location=new Point(132, 47);
			this.pemPasswordTextBox.Name="pemPasswordTextBox";
			this.pemPasswordTextBox.PasswordChar='*';
			this.pemPasswordTextBox.Size=new Size(200, 20);
			this.pemPasswordTextBox.TabIndex=4;
			this.pemFileLabel.Location=new Point(6, 21);
			this.pemFileLabel.Name="pemFileLabel";
			this.pemFileLabel.Size=new Size(120, 13);
			this.pemFileLabel.TabIndex=0;
			this.pemFileLabel.Text="PEM File Location:";
			this.pemOpenButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.pemOpenButton.Location=new Point(493, 45);
			this.pemOpenButton.Name="bPEMOpen";
			this.pemOpenButton.Size=new Size(75, 23);
			this.pemOpenButton.TabIndex=5;
			this.pemOpenButton.Text="Open";
			this.pemOpenButton.Click+=this.OnOpenClick;
			this.pemFileTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.pemFileTextBox.Location=new Point(132, 18);
			this.pemFileTextBox.Name="pemFileTextBox";
			this.pemFileTextBox.Size=new Size(355, 20);
			this.pemFileTextBox.TabIndex=1;
			this.pemBrowseButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.pemBrowseButton.Location=new Point(493, 16);
			this.pemBrowseButton.Name="bPEMBrowse";
			this.pemBrowseButton.Size=new Size(75, 23);
			this.pemBrowseButton.TabIndex=2;
			this.pemBrowseButton.Text="Browse...";
			this.pemBrowseButton.Click+=this.OnBrowseClick;
			this.pemKeyGroup.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.pemKeyGroup.Controls.Add(this.pemKeyTextBox);
			this.pemKeyGroup.Location=new Point(3, 83);
			this.pemKeyGroup.Name="pemKeyGroup";
			this.pemKeyGroup.Size=new Size(574, 204);
			this.pemKeyGroup.TabIndex=1;
			this.pemKeyGroup.TabStop=false;
			this.pemKeyGroup.Text="PEM-Encoded Key";
			this.pemKeyTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.pemKeyTextBox.Font=new Font("Courier New", 8.25f);
			this.pemKeyTextBox.Location=new Point(6, 19);
			this.pemKeyTextBox.Multiline=true;
			this.pemKeyTextBox.Name="pemKeyTextBox";
			this.pemKeyTextBox.ScrollBars=ScrollBars.Both;
			this.pemKeyTextBox.Size=new Size(562, 179);
			this.pemKeyTextBox.TabIndex=0;
			this.publicKeyTab.Controls.Add(this.publicKeyDataGroup);
			this.publicKeyTab.Controls.Add(this.publicKeyGroup);
			this.publicKeyTab.Location=new Point(4, 22);
			this.publicKeyTab.Name="publicKeyTab";
			this.publicKeyTab.Size=new Size(580, 290);
			this.publicKeyTab.TabIndex=4;
			this.publicKeyTab.Text="Public Key / Certificate";
			this.publicKeyDataGroup.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.publicKeyDataGroup.Controls.Add(this.publicKeyDataTextBox);
			this.publicKeyDataGroup.Location=new Point(3, 55);
			this.publicKeyDataGroup.Name="publicKeyDataGroup";
			this.publicKeyDataGroup.Size=new Size(574, 232);
			this.publicKeyDataGroup.TabIndex=1;
			this.publicKeyDataGroup.TabStop=false;
			this.publicKeyDataGroup.Text="Public Key Data";
			this.publicKeyDataTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.publicKeyDataTextBox.Font=new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.publicKeyDataTextBox.Location=new Point(6, 19);
			this.publicKeyDataTextBox.Multiline=true;
			this.publicKeyDataTextBox.Name="publicKeyDataTextBox";
			this.publicKeyDataTextBox.ScrollBars=ScrollBars.Both;
			this.publicKeyDataTextBox.Size=new Size(562, 207);
			this.publicKeyDataTextBox.TabIndex=0;
			this.publicKeyDataTextBox.ModifiedChanged+=this.OnPublicKeyDataChanged;
			this.publicKeyGroup.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.publicKeyGroup.Controls.Add(this.publicKeyOpenButton);
			this.publicKeyGroup.Controls.Add(this.publicKeyFileTextBox);
			this.publicKeyGroup.Controls.Add(this.publicKeyBrowseButton);
			this.publicKeyGroup.Location=new Point(3, 3);
			this.publicKeyGroup.Name="publicKeyGroup";
			this.publicKeyGroup.Size=new Size(574, 46);
			this.publicKeyGroup.TabIndex=0;
			this.publicKeyGroup.TabStop=false;
			this.publicKeyGroup.Text="Public Key";
			this.publicKeyOpenButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.publicKeyOpenButton.Location=new Point(493, 17);
			this.publicKeyOpenButton.Name="publicKeyOpenButton";
			this.publicKeyOpenButton.Size=new Size(75, 23);
			this.publicKeyOpenButton.TabIndex=2;
			this.publicKeyOpenButton.Text="Open";
			this.publicKeyOpenButton.Click+=this.OnOpenClick;
			this.publicKeyFileTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.publicKeyFileTextBox.Location=new Point(6, 19);
			this.publicKeyFileTextBox.Name="publicKeyFileTextBox";
			this.publicKeyFileTextBox.Size=new Size(400, 20);
			this.publicKeyFileTextBox.TabIndex=0;
			this.publicKeyBrowseButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.publicKeyBrowseButton.Location=new Point(412, 17);
			this.publicKeyBrowseButton.Name="publicKeyBrowseButton";
			this.publicKeyBrowseButton.Size=new Size(75, 23);
			this.publicKeyBrowseButton.TabIndex=1;
			this.publicKeyBrowseButton.Text="Browse...";
			this.publicKeyBrowseButton.Click+=this.OnBrowseClick;
			this.sshPublicKeyTab.Controls.Add(this.sshKeyGroup);
			this.sshPublicKeyTab.Controls.Add(this.sshKeyDataGroup);
			this.sshPublicKeyTab.Location=new Point(4, 22);
			this.sshPublicKeyTab.Name="sshPublicKeyTab";
			this.sshPublicKeyTab.Size=new Size(580, 290);
			this.sshPublicKeyTab.TabIndex=5;
			this.sshPublicKeyTab.Text="SSH Public Key";
			this.sshKeyDataGroup.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.sshKeyDataGroup.Controls.Add(this.sshKeyDataTextBox);
			this.sshKeyDataGroup.Location=new Point(3, 55);
			this.sshKeyDataGroup.Name="sshKeyDataGroup";
			this.sshKeyDataGroup.Size=new Size(574, 232);
			this.sshKeyDataGroup.TabIndex=1;
			this.sshKeyDataGroup.TabStop=false;
			this.sshKeyDataGroup.Text="SSH Public Key Data";
			this.sshKeyDataTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.sshKeyDataTextBox.Font=new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.sshKeyDataTextBox.Location=new Point(6, 19);
			this.sshKeyDataTextBox.Multiline=true;
			this.sshKeyDataTextBox.Name="sshKeyDataTextBox";
			this.sshKeyDataTextBox.ScrollBars=ScrollBars.Both;
			this.sshKeyDataTextBox.Size=new Size(562, 207);
			this.sshKeyDataTextBox.TabIndex=0;
			this.sshKeyDataTextBox.ModifiedChanged+=this.OnSshKeyDataChanged;
			this.sshKeyGroup.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.sshKeyGroup.Controls.Add(this.sshOpenButton);
			this.sshKeyGroup.Controls.Add(this.sshKeyFileTextBox);
			this.sshKeyGroup.Controls.Add(this.sshBrowseButton);
			this.sshKeyGroup.Location=new Point(3, 3);
			this.sshKeyGroup.Name="sshKeyGroup";
			this.sshKeyGroup.Size=new Size(574, 46);
			this.sshKeyGroup.TabIndex=0;
			this.sshKeyGroup.TabStop=false;
			this.sshKeyGroup.Text="SSH Public Key";
			this.sshOpenButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.sshOpenButton.Location=new Point(493, 17);
			this.sshOpenButton.Name="sshOpenButton";
			this.sshOpenButton.Size=new Size(75, 23);
			this.sshOpenButton.TabIndex=2;
			this.sshOpenButton.Text="Open";
			this.sshOpenButton.Click+=this.OnOpenClick;
			this.sshKeyFileTextBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
			this.sshKeyFileTextBox.Location=new Point(6, 19);
			this.sshKeyFileTextBox.Name="sshKeyFileTextBox";
			this.sshKeyFileTextBox.Size=new Size(400, 20);
			this.sshKeyFileTextBox.TabIndex=0;
			this.sshBrowseButton.Anchor=AnchorStyles.Top|AnchorStyles.Right;
			this.sshBrowseButton.Location=new Point(412, 17);
			this.sshBrowseButton.Name="sshBrowseButton";
			this.sshBrowseButton.Size=new Size(75, 23);
			this.sshBrowseButton.TabIndex=1;
			this.sshBrowseButton.Text="Browse...";
			this.sshBrowseButton.Click+=this.OnBrowseClick;
			this.AcceptButton=this.okButton;
			this.AutoScaleDimensions=new SizeF(6f, 13f);
			this.AutoScaleMode=AutoScaleMode.Font;
			this.CancelButton=this.cancelButton;
			this.ClientSize=new Size(612, 369);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.createCertificateButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle=FormBorderStyle.FixedDialog;
			this.Name="CertificateSelectorForm";
			this.StartPosition=FormStartPosition.CenterScreen;
			this.Text="Select a Public Key or Certificate";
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
		/// Deselects rows in every list view but leaves the PEM, public key and SSH text boxes
		/// unchanged. It disables only Clear, not OK.
		/// </summary>
		private void OnClearClick(object sender, EventArgs e)
		{
			systemCertificatesListView.SelectedItems.Clear();
			userCertificatesListView.SelectedItems.Clear();
			pfxCertificatesListView.SelectedItems.Clear();
			selectedCertificate = null;
			clearButton.Enabled = false;
		}
		
		/// <summary>
		/// OK is disabled on every switch, so a selection made on another tab cannot be confirmed
		/// from this one. Loading store names selects index 0, which raises the combo's change
		/// handler, opens that store and fills its list view.
		/// </summary>
		private void OnTabChanged(object sender, EventArgs e)
		{
			this.okButton.Enabled = false;
			createCertificateButton.Visible = false;
			bool otherTab = !(tabControl.SelectedTab == systemStoreTab);
			if (!otherTab)
			{
				createCertificateButton.Visible = true;
				this.LoadStoreNames(1, systemStoreComboBox);
			}
			else
			{
				otherTab = !(tabControl.SelectedTab == userStoreTab);
				if (!otherTab)
				{
					this.LoadUserStore();
				}
			}
		}
		
		void ICertificateCallback.H(byte[] data, string subject, string issuer, string serialNumber, int flags, int length)
		{
		}
		
		/// <summary>
		/// Adds one list entry per enumerated certificate. In private key mode, certificates
		/// without a private key are skipped.
		/// </summary>
		void ICertificateCallback.p(byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey)
		{
			bool skip = this.privateKeyMode && !hasPrivateKey;
			if (!skip)
			{
				this.certificates.Add(new CertificateEntry(this.certificateStore.b(), this.certificateStore.w(), this.certificateStore.g(), subject));
			}
		}
		
		/// <summary>
		/// These callbacks are ignored by this form.
		/// </summary>
		void ICertificateCallback.G(string message, int code, string detail, int level)
		{
		}
		
		void ICertificateCallback.vB(int code, string message)
		{
		}
		
		/// <summary>
		/// Collects each store name reported during LoadStoreNames.
		/// </summary>
		void ICertificateCallback.Hx(string storeName)
		{
			this.storeNames.Add(storeName);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected CertificateEntry GetSelectedCertificate()
		{
			CertificateEntry certificate = this.selectedCertificate;
			return certificate;
		}
		/// <summary>
		/// Restores a saved choice in two passes. The first pass selects the tab for the entry's
		/// V() code, and a null entry selects System Store. After tab loading, the second pass
		/// refills that tab's controls and reselects the entry. Codes other than 0, 1, 2, 6, 8, 9
		/// and 10 leave the tab and controls as they are.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected void SetSelectedCertificate(CertificateEntry certificate)
		{
			try
			{
				bool hasCertificate = certificate != null;
				if (!hasCertificate)
				{
					this.tabControl.SelectedTab = this.systemStoreTab;
				}
				else
				{
					switch (certificate.V())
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
				// Runs even if assigning SelectedTab already raised the event, so a changed tab
				// loads its stores twice. Running it here guarantees the lists are filled before
				// the second switch searches them.
				this.OnTabChanged(null, null);
				hasCertificate = certificate != null;
				if (hasCertificate)
				{
					switch (certificate.V())
					{
						case 0:
							this.userStoreComboBox.SelectedItem = CertificateEncoding.xx(certificate.X());
							this.SelectCertificate(this.userCertificatesListView, certificate);
							break;
						case 1:
							this.systemStoreComboBox.SelectedItem = CertificateEncoding.xx(certificate.X());
							this.SelectCertificate(this.systemCertificatesListView, certificate);
							break;
						case 2:
							this.pfxFileTextBox.Text = CertificateEncoding.xx(certificate.X());
							this.pfxPasswordTextBox.Text = certificate.E();
							// A PFX file has no combo box, so the file is reopened with its saved
							// password and listed before it is searched.
							this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
							this.LoadCertificates(this.pfxCertificatesListView);
							this.SelectCertificate(this.pfxCertificatesListView, certificate);
							break;
						case 6:
							this.ShowPemKey(certificate);
							break;
						case 8:
						case 9:
							this.ShowPublicKey(certificate);
							break;
						case 10:
							this.ShowSshKey(certificate);
							break;
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		
		private void LoadUserStore()
		{
			string domain = Environment.UserDomainName;
			string user = Environment.UserName;
			bool hasDomain = domain.Length > 0;
			if (hasDomain)
			{
				this.userAccountLabel.Text = domain + "\\" + user;
			}
			else
			{
				this.userAccountLabel.Text = user;
			}
			this.LoadStoreNames(0, this.userStoreComboBox);
		}
		
		/// <summary>
		/// Clears both the buffer and the combo box before enumerating. Only types 0 and 1 trigger
		/// an enumeration call, so any other type leaves the combo box empty. Setting SelectedIndex
		/// to 0 makes the store change handler load the first store's certificates.
		/// </summary>
		private void LoadStoreNames(int storeType, ComboBox comboBox)
		{
			this.storeNames.Clear();
			comboBox.Items.Clear();
			this.certificateStore.O(storeType);
			int type = storeType;
			switch (type)
			{
				case 0:
					this.certificateStore.cO();
					break;
				case 1:
					this.certificateStore.cc();
					break;
			}
			foreach (string storeName in this.storeNames)
			{
				comboBox.Items.Add(storeName);
			}
			bool hasItems = comboBox.Items.Count > 0;
			if (hasItems)
			{
				comboBox.SelectedIndex = 0;
			}
			this.storeNames.Clear();
		}
		
		/// <summary>
		/// Every store load goes through this fixed sequence: O with the type, l with the password,
		/// then A with the encoded name. User and system stores pass an empty password.
		/// </summary>
		private void OpenStore(int storeType, string storeName, string password)
		{
			this.certificateStore.O(storeType);
			this.certificateStore.l(password);
			this.certificateStore.A(CertificateEncoding.xC(storeName));
		}
		
		private void OnUserStoreChanged(object sender, EventArgs e)
		{
			this.OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.userCertificatesListView);
		}
		
		private void OnSystemStoreChanged(object sender, EventArgs e)
		{
			this.OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
			this.LoadCertificates(this.systemCertificatesListView);
		}
		
		/// <summary>
		/// Clearing and filling the buffer around cy() means this view shows only the entries
		/// reported by the p callback during that call. Each row's Tag holds its CertificateEntry,
		/// which the click and selection code reads back. The first row is then auto-selected,
		/// which enables OK.
		/// </summary>
		private void LoadCertificates(ListView listView)
		{
			listView.Items.Clear();
			listView.Focus();
			this.certificates.Clear();
			this.certificateStore.cy();
			foreach (CertificateEntry entry in this.certificates)
			{
				ListViewItem item = new ListViewItem();
				item.Text = entry.Dj();
				item.SubItems.Add(entry.Dw());
				item.SubItems.Add(CertificateSelectorForm.FormatExpirationDate(entry.z()));
				item.Tag = entry;
				listView.Items.Add(item);
			}
			this.certificates.Clear();
			bool hasItems = listView.Items.Count > 0;
			if (hasItems)
			{
				this.SelectCertificate(listView, (CertificateEntry)listView.Items[0].Tag);
			}
		}
		
		/// <summary>
		/// Reads the entry from the clicked row's Tag, records it as the selection, passes it to
		/// certificateStore.m, and enables OK and Clear.
		/// </summary>
		private void OnCertificateListClick(object sender, EventArgs e)
		{
			ListView listView = sender as ListView;
			bool hasSelection = listView != null && listView.SelectedItems.Count > 0;
			if (hasSelection)
			{
				this.selectedCertificate = (CertificateEntry)listView.SelectedItems[0].Tag;
				this.certificateStore.m(this.selectedCertificate);
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
		}
		
		/// <summary>
		/// Matches rows by comparing Dj() values with cS. The views allow only one selection, so
		/// when several rows match, the last one stays selected and becomes selectedCertificate. If
		/// nothing matches, the rows are deselected but selectedCertificate and the buttons are
		/// unchanged.
		/// </summary>
		private void SelectCertificate(ListView listView, CertificateEntry certificate)
		{
			listView.SelectedItems.Clear();
			listView.Focus();
			foreach (ListViewItem item in listView.Items)
			{
				CertificateEntry entry = (CertificateEntry)item.Tag;
				bool matches = CertificateEncoding.cS(certificate.Dj(), entry.Dj());
				if (matches)
				{
					item.Selected = true;
					item.Focused = true;
					this.selectedCertificate = entry;
					this.clearButton.Enabled = (this.okButton.Enabled = true);
				}
			}
		}
		
		/// <summary>
		/// Any sender other than the PFX, public key and SSH buttons is treated as the PEM browse
		/// button. That button's filter depends on privateKeyMode.
		/// </summary>
		private void OnBrowseClick(object sender, EventArgs e)
		{
			bool matches = sender == this.pfxBrowseButton;
			if (matches)
			{
				this.BrowseForFile(this.pfxFileTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12");
			}
			else
			{
				matches = (sender == this.publicKeyBrowseButton);
				if (matches)
				{
					this.BrowseForFile(this.publicKeyFileTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
				}
				else
				{
					matches = (sender == this.sshBrowseButton);
					if (matches)
					{
						this.BrowseForFile(this.sshKeyFileTextBox, "SSH Public Key Files (*)|*");
					}
					else
					{
						matches = (!this.privateKeyMode);
						if (matches)
						{
							this.BrowseForFile(this.pemFileTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
						}
						else
						{
							this.BrowseForFile(this.pemFileTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// An "All Files" choice is always appended to the filter. Cancelling the dialog leaves the
		/// text box unchanged.
		/// </summary>
		private void BrowseForFile(TextBox textBox, string filter)
		{
			this.openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			bool accepted = this.openFileDialog.ShowDialog() == DialogResult.OK;
			if (accepted)
			{
				textBox.Text = this.openFileDialog.FileName;
			}
		}
		
		/// <summary>
		/// Shows the entry's DX() text and then, after a CRLF, its n() text, but only when the n()
		/// text is not empty. The entry becomes the selection without any other check.
		/// </summary>
		private void ShowPemKey(CertificateEntry certificate)
		{
			this.pemFileTextBox.Text = CertificateEncoding.xx(certificate.X());
			this.pemPasswordTextBox.Text = certificate.E();
			this.pemKeyTextBox.Text = certificate.DX();
			string publicKey = CertificateEncoding.xx(certificate.n());
			bool hasPublicKey = publicKey.Length > 0;
			if (hasPublicKey)
			{
				TextBox pemText = this.pemKeyTextBox;
				pemText.Text = pemText.Text + "\r\n" + publicKey;
			}
			this.selectedCertificate = certificate;
			this.clearButton.Enabled = (this.okButton.Enabled = true);
		}
		
		/// <summary>
		/// ModifiedChanged also fires when ShowPublicKey resets Modified to false, and the Modified
		/// check ignores that second call. Clearing the text removes the selection.
		/// </summary>
		private void OnPublicKeyDataChanged(object sender, EventArgs e)
		{
			bool modified = this.publicKeyDataTextBox.Modified;
			if (modified)
			{
				try
				{
					string text = this.publicKeyDataTextBox.Text;
					bool flag = text.Length == 0;
					if (flag)
					{
						this.ShowPublicKey(null);
					}
					else
					{
						this.ShowPublicKey(new CertificateEntry(CertificateEncoding.xC(text)));
					}
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Resetting Modified lets the next edit raise ModifiedChanged again.
					this.publicKeyDataTextBox.Modified = false;
				}
			}
		}
		
		/// <summary>
		/// For code 8, the file box gets X() and the data box gets n(). For any other code, the
		/// file box is emptied and the data box gets X(). A null entry disables OK and Clear and
		/// clears the selection.
		/// </summary>
		private void ShowPublicKey(CertificateEntry certificate)
		{
			bool hasCertificate = certificate != null;
			if (hasCertificate)
			{
				bool flag = certificate.V() == 8;
				if (flag)
				{
					this.publicKeyFileTextBox.Text = CertificateEncoding.xx(certificate.X());
					this.publicKeyDataTextBox.Text = CertificateEncoding.xx(certificate.n());
				}
				else
				{
					this.publicKeyFileTextBox.Text = "";
					this.publicKeyDataTextBox.Text = CertificateEncoding.xx(certificate.X());
				}
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
			else
			{
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.publicKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}
		
		/// <summary>
		/// Works like OnPublicKeyDataChanged, but builds a code 10 entry from the pasted text with
		/// an empty password and "*".
		/// </summary>
		private void OnSshKeyDataChanged(object sender, EventArgs e)
		{
			bool modified = this.sshKeyDataTextBox.Modified;
			if (modified)
			{
				try
				{
					string text = this.sshKeyDataTextBox.Text;
					bool flag = text.Length == 0;
					if (flag)
					{
						this.ShowSshKey(null);
					}
					else
					{
						this.ShowSshKey(new CertificateEntry(10, CertificateEncoding.xC(text), "", "*"));
					}
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					this.sshKeyDataTextBox.Modified = false;
				}
			}
		}
		
		/// <summary>
		/// Only the key data box is refreshed. A null entry disables OK and Clear, and the key file
		/// box is left as it is.
		/// </summary>
		private void ShowSshKey(CertificateEntry certificate)
		{
			bool hasCertificate = certificate != null;
			if (hasCertificate)
			{
				this.sshKeyDataTextBox.Text = CertificateEncoding.xx(certificate.n());
				this.clearButton.Enabled = (this.okButton.Enabled = true);
			}
			else
			{
				this.clearButton.Enabled = (this.okButton.Enabled = false);
			}
			this.sshKeyDataTextBox.Modified = false;
			this.selectedCertificate = certificate;
		}
		
		/// <summary>
		/// Open buttons read paths and passwords from their text boxes as typed. Every failure,
		/// including a bad PFX password, shows up as an "Error Opening File" message.
		/// </summary>
		private void OnOpenClick(object sender, EventArgs e)
		{
			try
			{
				bool matches = sender == this.pfxOpenButton;
				if (matches)
				{
					this.OpenStore(2, this.pfxFileTextBox.Text, this.pfxPasswordTextBox.Text);
					this.LoadCertificates(this.pfxCertificatesListView);
				}
				else
				{
					matches = (sender == this.pemOpenButton);
					if (matches)
					{
						this.ShowPemKey(new CertificateEntry(6, this.pemFileTextBox.Text, this.pemPasswordTextBox.Text, "*"));
					}
					else
					{
						matches = (sender == this.publicKeyOpenButton);
						if (matches)
						{
							this.ShowPublicKey(new CertificateEntry(this.publicKeyFileTextBox.Text));
						}
						else
						{
							matches = (sender == this.sshOpenButton);
							if (matches)
							{
								this.ShowSshKey(new CertificateEntry(10, this.sshKeyFileTextBox.Text, "", "*"));
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		
		/// <summary>
		/// Passes the dialog's m() and K() values to accountSettings.d and then reloads the user
		/// stores. A cancelled dialog changes nothing.
		/// </summary>
		private void OnChangeUserClick(object sender, EventArgs e)
		{
			try
			{
				UserChangeDialog dialog = new UserChangeDialog();
				bool accepted = dialog.ShowDialog(this) == DialogResult.OK;
				if (accepted)
				{
					this.accountSettings.d(dialog.m(), dialog.K());
					this.LoadUserStore();
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		
		private void OnCreateCertificateClick(object sender, EventArgs e)
		{
			// Windows versions with a major version of 5 or lower only get the message about
			// makecert.
			bool supported = Environment.OSVersion.Version.Major > 5;
			if (!supported)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// Uses a separate store object, not the form's own. Afterwards the form's store,
				// which still has the selected system store open, reloads the list view.
				CertificateStore store = new CertificateStore(null, new object());
				store.P("UsePlatformSecurityAPI=false");
				store.m(new CertificateEntry());
				store.c().K("1.3.6.1.5.5.7.3.1");
				store.O(1);
				// The name comes from the system store combo box.
				store.A(CertificateEncoding.xH((string)this.systemStoreComboBox.SelectedItem));
				store.X(1825);
				store.S("sha256");
				// Next(2147483647) returns a value from 0 to 2147483646.
				store.I("CN=MelmeTroServer", new Random().Next(2147483647));
				store.P("UsePlatformSecurityAPI=true");
				this.LoadCertificates(this.systemCertificatesListView);
				// The entry returned by store.c() is reselected by its Dj() value only when the
				// reloaded list has rows.
				supported = (this.systemCertificatesListView.Items.Count > 0);
				if (supported)
				{
					this.SelectCertificate(this.systemCertificatesListView, store.c());
				}
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
		
		/// <summary>
		/// Used only by FormatExpirationDate.
		/// </summary>
		private static IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
	}
}
