/*
 * Dialog that lets the user pick a certificate or key from a Windows user or system store, a PFX
 * file, a PEM file, a public key file or pasted text, or an SSH public key, and keeps the choice
 * in selectedCertificate. Store and certificate lists do not come back as return values. The form
 * passes itself to the CertificateManager it creates and implements ICertificateCallback, and the
 * XL and S callbacks append to the storesList and certs scratch lists. The refresh helpers clear
 * those lists, copy them into a combo box or list view, and clear them again. Switching tabs
 * reloads store names, choosing a store reloads its certificates and selects the first one, and a
 * click, an open or a text edit replaces the selection and enables OK.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CertificateSelector
{
	/// <summary>
	/// Acts both as the dialog and as the callback sink for csr, so every list it shows is built
	/// from callbacks made during csr calls.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateCallback
	{
		/// <summary>
		/// Holds the current choice, which every selection path writes. Switching tabs leaves it as
		/// is, and buttonClear and the empty-text paths set it to null.
		/// </summary>
		private CertificateItem selectedCertificate = null;
		private CertificateManager csr = null;
		/// <summary>
		/// Scratch list that only the S callback fills. It holds data only between the clear and
		/// the loop in PopulateDetailsListViewForSelectedStore.
		/// </summary>
		private ArrayList certs = new ArrayList();
		/// <summary>
		/// Scratch list that only the XL callback fills. RefreshStoreNames empties it before and
		/// after use, so no names carry over between locations.
		/// </summary>
		private ArrayList storesList = new ArrayList();
		/// <summary>
		/// True for any selectorType other than 1. When true, S drops certificates that have no
		/// private key and the PEM browse filter changes.
		/// </summary>
		private bool allowHasPrivateKeyOnly = false;
		private UserImpersonator impersonator = null;

		/// <summary>
		/// Parses text of the form dd-MMM-yyyy HH:mm:ss with the invariant culture, so month
		/// abbreviations must be English whatever the user's locale. It returns the date in the
		/// current culture's short date pattern. Text in any other shape throws FormatException,
		/// which propagates to the list-filling caller.
		/// </summary>
		private static string ConvertExpirationDateToSystemDate( string d ) {
			string dateString = DateTime.ParseExact( d, "dd-MMM-yyyy HH:mm:ss", invariantCulture ).ToShortDateString();
			return dateString;
		}

		/// <summary>
		/// Defaults to selectorType 1, the full public key and certificate mode.
		/// </summary>
		public CertificateSelectorForm() : this( 1 )
		{
			
		}

		/// <summary>
		/// selectorType 1 keeps all six tabs and opens on User Store. Any other value removes both
		/// public key tabs and opens on System Store. Value 3 also removes the PEM, PFX and User
		/// Store tabs, leaving only System Store.
		/// </summary>
		public CertificateSelectorForm( int selectorType )
		{						
			allowHasPrivateKeyOnly = (selectorType != 1);
			
			InitializeComponent();
						
			// csr must exist before any tab is selected, because setting SelectedTab to the user
			// store below raises SelectedIndexChanged, which calls csr.
			csr = new CertificateManager( this, this );
			impersonator = new UserImpersonator();
			
			if(allowHasPrivateKeyOnly)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				tabControl1.TabPages.Remove( tabPagePublicKey );
				tabControl1.TabPages.Remove( this.tabPagePublicKey2 );

				if(selectorType == 3)
				{
					tabControl1.TabPages.Remove( tabPagePEMEncoded );
					tabControl1.TabPages.Remove( tabPagePFX );
					tabControl1.TabPages.Remove( tabPageUserStore );
				}	
				tabControl1.SelectedTab = tabPageSystemStore;
			}
			else
			{
				tabControl1.SelectedTab = tabPageUserStore;
			}
			
			// Called directly because System Store is already tab index 0 after
			// InitializeComponent, so selecting it raises no event. Without this call its store
			// combo would stay empty.
			tabControl1_SelectedIndexChanged( null, null );
		}

		/// <summary>
		/// Builds the layout. OK starts disabled, System Store is added first so it is index 0, the
		/// three list views allow a single full-row selection and report clicks to
		/// SelectedCertificateChanged, and the two key text boxes report ModifiedChanged.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonCreateNewCertificate = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageUserStore = new System.Windows.Forms.TabPage();
			this.groupBoxWindowsUser = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonChangeWindowsUser = new System.Windows.Forms.Button();
			this.groupBoxUserCertificates = new System.Windows.Forms.GroupBox();
			this.listViewUserStore = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.groupBoxUserStore = new System.Windows.Forms.GroupBox();
			this.comboBoxUserStore = new System.Windows.Forms.ComboBox();
			this.tabPageSystemStore = new System.Windows.Forms.TabPage();
			this.groupBoxLocation = new System.Windows.Forms.GroupBox();
			this.listViewLocalMachine = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.groupBoxStore = new System.Windows.Forms.GroupBox();
			this.comboBoxSystemStore = new System.Windows.Forms.ComboBox();
			this.tabPagePFX = new System.Windows.Forms.TabPage();
			this.groupBoxPFXCertificates = new System.Windows.Forms.GroupBox();
			this.listViewPFX = new System.Windows.Forms.ListView();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.groupBoxPFXFile = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxPFXFilePath = new System.Windows.Forms.TextBox();
			this.textBoxPFXPassword = new System.Windows.Forms.TextBox();
			this.buttonPFXBrowse = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.buttonOpenPFX = new System.Windows.Forms.Button();
			this.tabPagePEMEncoded = new System.Windows.Forms.TabPage();
			this.groupBoxPEMFile = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxPEMPassword = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.buttonOpenPEM = new System.Windows.Forms.Button();
			this.textBoxPEMFilePath = new System.Windows.Forms.TextBox();
			this.buttonPEMBrowse = new System.Windows.Forms.Button();
			this.groupBoxPEMKey = new System.Windows.Forms.GroupBox();
			this.textBoxPEM = new System.Windows.Forms.TextBox();
			this.tabPagePublicKey = new System.Windows.Forms.TabPage();
			this.groupBoxPublicKeyData = new System.Windows.Forms.GroupBox();
			this.textBoxBase64Text = new System.Windows.Forms.TextBox();
			this.groupBoxPublicKey = new System.Windows.Forms.GroupBox();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.textBoxPublicKeyPath = new System.Windows.Forms.TextBox();
			this.buttonBrowsePublicKey = new System.Windows.Forms.Button();
			this.tabPagePublicKey2 = new System.Windows.Forms.TabPage();
			this.groupBoxSshPublicKey = new System.Windows.Forms.GroupBox();
			this.textSshPubKey = new System.Windows.Forms.TextBox();
			this.groupBoxSshPublicKeyData = new System.Windows.Forms.GroupBox();
			this.buttonOpenSshPubKey = new System.Windows.Forms.Button();
			this.textBoxSshPubKeyPath = new System.Windows.Forms.TextBox();
			this.buttonBrowseSshPubKey = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPageUserStore.SuspendLayout();
			this.groupBoxWindowsUser.SuspendLayout();
			this.groupBoxUserCertificates.SuspendLayout();
			this.groupBoxUserStore.SuspendLayout();
			this.tabPageSystemStore.SuspendLayout();
			this.groupBoxLocation.SuspendLayout();
			this.groupBoxStore.SuspendLayout();
			this.tabPagePFX.SuspendLayout();
			this.groupBoxPFXCertificates.SuspendLayout();
			this.groupBoxPFXFile.SuspendLayout();
			this.tabPagePEMEncoded.SuspendLayout();
			this.groupBoxPEMFile.SuspendLayout();
			this.groupBoxPEMKey.SuspendLayout();
			this.tabPagePublicKey.SuspendLayout();
			this.groupBoxPublicKeyData.SuspendLayout();
			this.groupBoxPublicKey.SuspendLayout();
			this.tabPagePublicKey2.SuspendLayout();
			this.groupBoxSshPublicKeyData.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(525, 334);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(444, 334);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 5;
			this.buttonOk.Text = "OK";
			this.buttonOk.Enabled = false;
			// 
			// buttonClear
			// 
			this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClear.Location = new System.Drawing.Point(12, 334);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(75, 23);
			this.buttonClear.TabIndex = 6;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			this.buttonClear.Enabled = false;
			// 
			// buttonCreateNewCertificate
			// 
			this.buttonCreateNewCertificate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCreateNewCertificate.Location = new System.Drawing.Point(93, 334);
			this.buttonCreateNewCertificate.Name = "buttonCreateNewCertificate";
			this.buttonCreateNewCertificate.Size = new System.Drawing.Size(125, 23);
			this.buttonCreateNewCertificate.TabIndex = 6;
			this.buttonCreateNewCertificate.Text = "Create New Certificate";
			this.buttonCreateNewCertificate.Click += new System.EventHandler(this.buttonCreateUserCertificate_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tabPageSystemStore);
			this.tabControl1.Controls.Add(this.tabPageUserStore);
			this.tabControl1.Controls.Add(this.tabPagePFX);
			this.tabControl1.Controls.Add(this.tabPagePEMEncoded);
			this.tabControl1.Controls.Add(this.tabPagePublicKey);
			this.tabControl1.Controls.Add(this.tabPagePublicKey2);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(588, 316);
			this.tabControl1.TabIndex = 7;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPageUserStore
			// 
			this.tabPageUserStore.Controls.Add(this.groupBoxWindowsUser);
			this.tabPageUserStore.Controls.Add(this.groupBoxUserCertificates);
			this.tabPageUserStore.Controls.Add(this.groupBoxUserStore);
			this.tabPageUserStore.Location = new System.Drawing.Point(4, 22);
			this.tabPageUserStore.Name = "tabPageUserStore";
			this.tabPageUserStore.Size = new System.Drawing.Size(580, 290);
			this.tabPageUserStore.TabIndex = 1;
			this.tabPageUserStore.Text = "User Store";
			// 
			// groupBoxWindowsUser
			// 
			this.groupBoxWindowsUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxWindowsUser.Controls.Add(this.label3);
			this.groupBoxWindowsUser.Controls.Add(this.buttonChangeWindowsUser);
			this.groupBoxWindowsUser.Location = new System.Drawing.Point(329, 3);
			this.groupBoxWindowsUser.Name = "groupBoxWindowsUser";
			this.groupBoxWindowsUser.Size = new System.Drawing.Size(248, 46);
			this.groupBoxWindowsUser.TabIndex = 1;
			this.groupBoxWindowsUser.TabStop = false;
			this.groupBoxWindowsUser.Text = "User Account";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label3.Location = new System.Drawing.Point(6, 22);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(155, 18);
			this.label3.TabIndex = 0;
			this.label3.Text = "Current User";
			// 
			// buttonChangeWindowsUser
			// 
			this.buttonChangeWindowsUser.Location = new System.Drawing.Point(167, 17);
			this.buttonChangeWindowsUser.Name = "buttonChangeWindowsUser";
			this.buttonChangeWindowsUser.Size = new System.Drawing.Size(75, 23);
			this.buttonChangeWindowsUser.TabIndex = 1;
			this.buttonChangeWindowsUser.Text = "Change...";
			this.buttonChangeWindowsUser.Click += new System.EventHandler(this.buttonChangeWindowsUser_Click);
			// 
			// groupBoxUserCertificates
			// 
			this.groupBoxUserCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxUserCertificates.Controls.Add(this.listViewUserStore);
			this.groupBoxUserCertificates.Location = new System.Drawing.Point(3, 55);
			this.groupBoxUserCertificates.Name = "groupBoxUserCertificates";
			this.groupBoxUserCertificates.Size = new System.Drawing.Size(574, 232);
			this.groupBoxUserCertificates.TabIndex = 2;
			this.groupBoxUserCertificates.TabStop = false;
			this.groupBoxUserCertificates.Text = "Certificates";
			// 
			// listViewUserStore
			// 
			this.listViewUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewUserStore.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.columnHeader4,
																								 this.columnHeader5,
																								 this.columnHeader6});
			this.listViewUserStore.Location = new System.Drawing.Point(6, 19);
			this.listViewUserStore.Name = "listViewUserStore";
			this.listViewUserStore.MultiSelect = false;
			this.listViewUserStore.HideSelection = false;
			this.listViewUserStore.FullRowSelect = true;
			this.listViewUserStore.Size = new System.Drawing.Size(562, 207);
			this.listViewUserStore.TabIndex = 0;
			this.listViewUserStore.View = System.Windows.Forms.View.Details;
			this.listViewUserStore.Click += new System.EventHandler(this.SelectedCertificateChanged);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Issued To";
			this.columnHeader4.Width = 204;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Issued By";
			this.columnHeader5.Width = 204;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Expiration Date";
			this.columnHeader6.Width = 150;
			// 
			// groupBoxUserStore
			// 
			this.groupBoxUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxUserStore.Controls.Add(this.comboBoxUserStore);
			this.groupBoxUserStore.Location = new System.Drawing.Point(3, 3);
			this.groupBoxUserStore.Name = "groupBoxUserStore";
			this.groupBoxUserStore.Size = new System.Drawing.Size(320, 46);
			this.groupBoxUserStore.TabIndex = 0;
			this.groupBoxUserStore.TabStop = false;
			this.groupBoxUserStore.Text = "Store";
			// 
			// comboBoxUserStore
			// 
			this.comboBoxUserStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxUserStore.Location = new System.Drawing.Point(6, 19);
			this.comboBoxUserStore.Name = "comboBoxUserStore";
			this.comboBoxUserStore.Size = new System.Drawing.Size(308, 21);
			this.comboBoxUserStore.TabIndex = 0;
			this.comboBoxUserStore.SelectedIndexChanged += new System.EventHandler(this.currentUserStores_SelectedIndexChanged);
			// 
			// tabPageSystemStore
			// 
			this.tabPageSystemStore.Controls.Add(this.groupBoxLocation);
			this.tabPageSystemStore.Controls.Add(this.groupBoxStore);
			this.tabPageSystemStore.Location = new System.Drawing.Point(4, 22);
			this.tabPageSystemStore.Name = "tabPageSystemStore";
			this.tabPageSystemStore.Size = new System.Drawing.Size(580, 290);
			this.tabPageSystemStore.TabIndex = 0;
			this.tabPageSystemStore.Text = "System Store";
			// 
			// groupBoxLocation
			// 
			this.groupBoxLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxLocation.Controls.Add(this.listViewLocalMachine);
			this.groupBoxLocation.Location = new System.Drawing.Point(3, 55);
			this.groupBoxLocation.Name = "groupBoxLocation";
			this.groupBoxLocation.Size = new System.Drawing.Size(574, 232);
			this.groupBoxLocation.TabIndex = 1;
			this.groupBoxLocation.TabStop = false;
			this.groupBoxLocation.Text = "Certificates";
			// 
			// listViewLocalMachine
			// 
			this.listViewLocalMachine.AllowColumnReorder = true;
			this.listViewLocalMachine.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewLocalMachine.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnHeader1,
																									this.columnHeader2,
																									this.columnHeader3});
			this.listViewLocalMachine.Location = new System.Drawing.Point(6, 19);
			this.listViewLocalMachine.Name = "listViewLocalMachine";
			this.listViewLocalMachine.MultiSelect = false;
			this.listViewLocalMachine.HideSelection = false;
			this.listViewLocalMachine.FullRowSelect = true;
			this.listViewLocalMachine.Size = new System.Drawing.Size(562, 207);
			this.listViewLocalMachine.TabIndex = 0;
			this.listViewLocalMachine.View = System.Windows.Forms.View.Details;
			this.listViewLocalMachine.Click += new System.EventHandler(this.SelectedCertificateChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Issued To";
			this.columnHeader1.Width = 204;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Issued By";
			this.columnHeader2.Width = 204;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Expiration Date";
			this.columnHeader3.Width = 150;
			// 
			// groupBoxStore
			// 
			this.groupBoxStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxStore.Controls.Add(this.comboBoxSystemStore);
			this.groupBoxStore.Location = new System.Drawing.Point(3, 3);
			this.groupBoxStore.Name = "groupBoxStore";
			this.groupBoxStore.Size = new System.Drawing.Size(574, 46);
			this.groupBoxStore.TabIndex = 0;
			this.groupBoxStore.TabStop = false;
			this.groupBoxStore.Text = "Store";
			// 
			// comboBoxSystemStore
			// 
			this.comboBoxSystemStore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxSystemStore.Location = new System.Drawing.Point(6, 19);
			this.comboBoxSystemStore.Name = "comboBoxSystemStore";
			this.comboBoxSystemStore.Size = new System.Drawing.Size(562, 21);
			this.comboBoxSystemStore.TabIndex = 0;
			this.comboBoxSystemStore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSystemStore.SelectedIndexChanged += new System.EventHandler(this.currentSystemStores_SelectedIndexChanged);
			// 
			// tabPagePFX
			// 
			this.tabPagePFX.Controls.Add(this.groupBoxPFXCertificates);
			this.tabPagePFX.Controls.Add(this.groupBoxPFXFile);
			this.tabPagePFX.Location = new System.Drawing.Point(4, 22);
			this.tabPagePFX.Name = "tabPagePFX";
			this.tabPagePFX.Size = new System.Drawing.Size(580, 290);
			this.tabPagePFX.TabIndex = 2;
			this.tabPagePFX.Text = "PFX Store";
			// 
			// groupBoxPFXCertificates
			// 
			this.groupBoxPFXCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPFXCertificates.Controls.Add(this.listViewPFX);
			this.groupBoxPFXCertificates.Location = new System.Drawing.Point(3, 83);
			this.groupBoxPFXCertificates.Name = "groupBoxPFXCertificates";
			this.groupBoxPFXCertificates.Size = new System.Drawing.Size(574, 204);
			this.groupBoxPFXCertificates.TabIndex = 1;
			this.groupBoxPFXCertificates.TabStop = false;
			this.groupBoxPFXCertificates.Text = "Certificates";
			// 
			// listViewPFX
			// 
			this.listViewPFX.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewPFX.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.columnHeader7,
																						   this.columnHeader8,
																						   this.columnHeader9});
			this.listViewPFX.Location = new System.Drawing.Point(6, 19);
			this.listViewPFX.Name = "listViewPFX";
			this.listViewPFX.MultiSelect = false;
			this.listViewPFX.HideSelection = false;
			this.listViewPFX.FullRowSelect = true;
			this.listViewPFX.Size = new System.Drawing.Size(562, 179);
			this.listViewPFX.TabIndex = 0;
			this.listViewPFX.View = System.Windows.Forms.View.Details;
			this.listViewPFX.Click += new System.EventHandler(this.SelectedCertificateChanged);
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Issued To";
			this.columnHeader7.Width = 204;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Issued By";
			this.columnHeader8.Width = 204;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Expiration Date";
			this.columnHeader9.Width = 150;
			// 
			// groupBoxPFXFile
			// 
			this.groupBoxPFXFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPFXFile.Controls.Add(this.label4);
			this.groupBoxPFXFile.Controls.Add(this.textBoxPFXFilePath);
			this.groupBoxPFXFile.Controls.Add(this.textBoxPFXPassword);
			this.groupBoxPFXFile.Controls.Add(this.buttonPFXBrowse);
			this.groupBoxPFXFile.Controls.Add(this.label5);
			this.groupBoxPFXFile.Controls.Add(this.buttonOpenPFX);
			this.groupBoxPFXFile.Location = new System.Drawing.Point(3, 3);
			this.groupBoxPFXFile.Name = "groupBoxPFXFile";
			this.groupBoxPFXFile.Size = new System.Drawing.Size(574, 74);
			this.groupBoxPFXFile.TabIndex = 0;
			this.groupBoxPFXFile.TabStop = false;
			this.groupBoxPFXFile.Text = "PFX File";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(6, 50);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "Password (Optional):";
			// 
			// textBoxPFXFilePath
			// 
			this.textBoxPFXFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPFXFilePath.Location = new System.Drawing.Point(132, 18);
			this.textBoxPFXFilePath.Name = "textBoxPFXFilePath";
			this.textBoxPFXFilePath.Size = new System.Drawing.Size(355, 20);
			this.textBoxPFXFilePath.TabIndex = 1;
			// 
			// textBoxPFXPassword
			// 
			this.textBoxPFXPassword.Location = new System.Drawing.Point(132, 47);
			this.textBoxPFXPassword.Name = "textBoxPFXPassword";
			this.textBoxPFXPassword.PasswordChar = '*';
			this.textBoxPFXPassword.Size = new System.Drawing.Size(200, 20);
			this.textBoxPFXPassword.TabIndex = 4;
			// 
			// buttonPFXBrowse
			// 
			this.buttonPFXBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPFXBrowse.Location = new System.Drawing.Point(493, 16);
			this.buttonPFXBrowse.Name = "buttonPFXBrowse";
			this.buttonPFXBrowse.Size = new System.Drawing.Size(75, 23);
			this.buttonPFXBrowse.TabIndex = 2;
			this.buttonPFXBrowse.Text = "Browse...";
			this.buttonPFXBrowse.Click += new System.EventHandler(this.BrowseForFile_Clicked);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(6, 21);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(120, 13);
			this.label5.TabIndex = 0;
			this.label5.Text = "PFX File Location:";
			// 
			// buttonOpenPFX
			// 
			this.buttonOpenPFX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpenPFX.Location = new System.Drawing.Point(493, 45);
			this.buttonOpenPFX.Name = "buttonOpenPFX";
			this.buttonOpenPFX.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenPFX.TabIndex = 5;
			this.buttonOpenPFX.Text = "Open";
			this.buttonOpenPFX.Click += new System.EventHandler(this.buttonOpenFile_Click);
			// 
			// tabPagePEMEncoded
			// 
			this.tabPagePEMEncoded.Controls.Add(this.groupBoxPEMFile);
			this.tabPagePEMEncoded.Controls.Add(this.groupBoxPEMKey);
			this.tabPagePEMEncoded.Location = new System.Drawing.Point(4, 22);
			this.tabPagePEMEncoded.Name = "tabPagePEMEncoded";
			this.tabPagePEMEncoded.Size = new System.Drawing.Size(580, 290);
			this.tabPagePEMEncoded.TabIndex = 3;
			this.tabPagePEMEncoded.Text = "PEM";
			// 
			// groupBoxPEMFile
			// 
			this.groupBoxPEMFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPEMFile.Controls.Add(this.label6);
			this.groupBoxPEMFile.Controls.Add(this.textBoxPEMPassword);
			this.groupBoxPEMFile.Controls.Add(this.label7);
			this.groupBoxPEMFile.Controls.Add(this.buttonOpenPEM);
			this.groupBoxPEMFile.Controls.Add(this.textBoxPEMFilePath);
			this.groupBoxPEMFile.Controls.Add(this.buttonPEMBrowse);
			this.groupBoxPEMFile.Location = new System.Drawing.Point(3, 3);
			this.groupBoxPEMFile.Name = "groupBoxPEMFile";
			this.groupBoxPEMFile.Size = new System.Drawing.Size(574, 74);
			this.groupBoxPEMFile.TabIndex = 0;
			this.groupBoxPEMFile.TabStop = false;
			this.groupBoxPEMFile.Text = "PEM File";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(6, 50);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(120, 13);
			this.label6.TabIndex = 3;
			this.label6.Text = "Password (Optional):";
			// 
			// textBoxPEMPassword
			// 
			this.textBoxPEMPassword.Location = new System.Drawing.Point(132, 47);
			this.textBoxPEMPassword.Name = "textBoxPEMPassword";
			this.textBoxPEMPassword.PasswordChar = '*';
			this.textBoxPEMPassword.Size = new System.Drawing.Size(200, 20);
			this.textBoxPEMPassword.TabIndex = 4;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(6, 21);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(120, 13);
			this.label7.TabIndex = 0;
			this.label7.Text = "PEM File Location:";
			// 
			// buttonOpenPEM
			// 
			this.buttonOpenPEM.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpenPEM.Location = new System.Drawing.Point(493, 45);
			this.buttonOpenPEM.Name = "bPEMOpen";
			this.buttonOpenPEM.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenPEM.TabIndex = 5;
			this.buttonOpenPEM.Text = "Open";
			this.buttonOpenPEM.Click += new System.EventHandler(this.buttonOpenFile_Click);
			// 
			// textBoxPEMFilePath
			// 
			this.textBoxPEMFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPEMFilePath.Location = new System.Drawing.Point(132, 18);
			this.textBoxPEMFilePath.Name = "textBoxPEMFilePath";
			this.textBoxPEMFilePath.Size = new System.Drawing.Size(355, 20);
			this.textBoxPEMFilePath.TabIndex = 1;
			// 
			// buttonPEMBrowse
			// 
			this.buttonPEMBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPEMBrowse.Location = new System.Drawing.Point(493, 16);
			this.buttonPEMBrowse.Name = "bPEMBrowse";
			this.buttonPEMBrowse.Size = new System.Drawing.Size(75, 23);
			this.buttonPEMBrowse.TabIndex = 2;
			this.buttonPEMBrowse.Text = "Browse...";
			this.buttonPEMBrowse.Click += new System.EventHandler(this.BrowseForFile_Clicked);
			// 
			// groupBoxPEMKey
			// 
			this.groupBoxPEMKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPEMKey.Controls.Add(this.textBoxPEM);
			this.groupBoxPEMKey.Location = new System.Drawing.Point(3, 83);
			this.groupBoxPEMKey.Name = "groupBoxPEMKey";
			this.groupBoxPEMKey.Size = new System.Drawing.Size(574, 204);
			this.groupBoxPEMKey.TabIndex = 1;
			this.groupBoxPEMKey.TabStop = false;
			this.groupBoxPEMKey.Text = "PEM-Encoded Key";
			// 
			// textBoxPEM
			// 
			this.textBoxPEM.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPEM.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.textBoxPEM.Location = new System.Drawing.Point(6, 19);
			this.textBoxPEM.Multiline = true;
			this.textBoxPEM.Name = "textBoxPEM";
			this.textBoxPEM.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxPEM.Size = new System.Drawing.Size(562, 179);
			this.textBoxPEM.TabIndex = 0;
			// 
			// tabPagePublicKey
			// 
			this.tabPagePublicKey.Controls.Add(this.groupBoxPublicKeyData);
			this.tabPagePublicKey.Controls.Add(this.groupBoxPublicKey);
			this.tabPagePublicKey.Location = new System.Drawing.Point(4, 22);
			this.tabPagePublicKey.Name = "tabPagePublicKey";
			this.tabPagePublicKey.Size = new System.Drawing.Size(580, 290);
			this.tabPagePublicKey.TabIndex = 4;
			this.tabPagePublicKey.Text = "Public Key / Certificate";
			// 
			// groupBoxPublicKeyData
			// 
			this.groupBoxPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPublicKeyData.Controls.Add(this.textBoxBase64Text);
			this.groupBoxPublicKeyData.Location = new System.Drawing.Point(3, 55);
			this.groupBoxPublicKeyData.Name = "groupBoxPublicKeyData";
			this.groupBoxPublicKeyData.Size = new System.Drawing.Size(574, 232);
			this.groupBoxPublicKeyData.TabIndex = 1;
			this.groupBoxPublicKeyData.TabStop = false;
			this.groupBoxPublicKeyData.Text = "Public Key Data";
			// 
			// textBoxBase64Text
			// 
			this.textBoxBase64Text.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxBase64Text.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxBase64Text.Location = new System.Drawing.Point(6, 19);
			this.textBoxBase64Text.Multiline = true;
			this.textBoxBase64Text.Name = "textBoxBase64Text";
			this.textBoxBase64Text.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxBase64Text.Size = new System.Drawing.Size(562, 207);
			this.textBoxBase64Text.TabIndex = 0;
			this.textBoxBase64Text.ModifiedChanged += new System.EventHandler(this.ProcessPublicKeyDataChanged);
			// 
			// groupBoxPublicKey
			// 
			this.groupBoxPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxPublicKey.Controls.Add(this.buttonOpen);
			this.groupBoxPublicKey.Controls.Add(this.textBoxPublicKeyPath);
			this.groupBoxPublicKey.Controls.Add(this.buttonBrowsePublicKey);
			this.groupBoxPublicKey.Location = new System.Drawing.Point(3, 3);
			this.groupBoxPublicKey.Name = "groupBoxPublicKey";
			this.groupBoxPublicKey.Size = new System.Drawing.Size(574, 46);
			this.groupBoxPublicKey.TabIndex = 0;
			this.groupBoxPublicKey.TabStop = false;
			this.groupBoxPublicKey.Text = "Public Key";
			// 
			// buttonOpen
			// 
			this.buttonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpen.Location = new System.Drawing.Point(493, 17);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(75, 23);
			this.buttonOpen.TabIndex = 2;
			this.buttonOpen.Text = "Open";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpenFile_Click);
			// 
			// textBoxPublicKeyPath
			// 
			this.textBoxPublicKeyPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPublicKeyPath.Location = new System.Drawing.Point(6, 19);
			this.textBoxPublicKeyPath.Name = "textBoxPublicKeyPath";
			this.textBoxPublicKeyPath.Size = new System.Drawing.Size(400, 20);
			this.textBoxPublicKeyPath.TabIndex = 0;
			// 
			// buttonBrowsePublicKey
			// 
			this.buttonBrowsePublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowsePublicKey.Location = new System.Drawing.Point(412, 17);
			this.buttonBrowsePublicKey.Name = "buttonBrowsePublicKey";
			this.buttonBrowsePublicKey.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowsePublicKey.TabIndex = 1;
			this.buttonBrowsePublicKey.Text = "Browse...";
			this.buttonBrowsePublicKey.Click += new System.EventHandler(this.BrowseForFile_Clicked);
			// 
			// tabPagePublicKey2
			// 
			this.tabPagePublicKey2.Controls.Add(this.groupBoxSshPublicKey);
			this.tabPagePublicKey2.Controls.Add(this.groupBoxSshPublicKeyData);
			this.tabPagePublicKey2.Location = new System.Drawing.Point(4, 22);
			this.tabPagePublicKey2.Name = "tabPagePublicKey2";
			this.tabPagePublicKey2.Size = new System.Drawing.Size(580, 290);
			this.tabPagePublicKey2.TabIndex = 5;
			this.tabPagePublicKey2.Text = "SSH Public Key";
			// 
			// groupBoxSshPublicKey
			// 
			this.groupBoxSshPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxSshPublicKey.Controls.Add(this.buttonOpenSshPubKey);
			this.groupBoxSshPublicKey.Controls.Add(this.textBoxSshPubKeyPath);
			this.groupBoxSshPublicKey.Controls.Add(this.buttonBrowseSshPubKey);
			this.groupBoxSshPublicKey.Location = new System.Drawing.Point(3, 3);
			this.groupBoxSshPublicKey.Name = "groupBoxSshPublicKey";
			this.groupBoxSshPublicKey.Size = new System.Drawing.Size(574, 46);
			this.groupBoxSshPublicKey.TabIndex = 0;
			this.groupBoxSshPublicKey.TabStop = false;
			this.groupBoxSshPublicKey.Text = "SSH Public Key";
			// 
			// buttonOpenSshPubKey
			// 
			this.buttonOpenSshPubKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpenSshPubKey.Location = new System.Drawing.Point(493, 17);
			this.buttonOpenSshPubKey.Name = "buttonOpenSshPubKey";
			this.buttonOpenSshPubKey.Size = new System.Drawing.Size(75, 23);
			this.buttonOpenSshPubKey.TabIndex = 2;
			this.buttonOpenSshPubKey.Text = "Open";
			this.buttonOpenSshPubKey.Click += new System.EventHandler(this.buttonOpenFile_Click);
			// 
			// textBoxSshPubKeyPath
			// 
			this.textBoxSshPubKeyPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxSshPubKeyPath.Location = new System.Drawing.Point(6, 19);
			this.textBoxSshPubKeyPath.Name = "textBoxSshPubKeyPath";
			this.textBoxSshPubKeyPath.Size = new System.Drawing.Size(400, 20);
			this.textBoxSshPubKeyPath.TabIndex = 0;
			// 
			// buttonBrowseSshPubKey
			// 
			this.buttonBrowseSshPubKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBrowseSshPubKey.Location = new System.Drawing.Point(412, 17);
			this.buttonBrowseSshPubKey.Name = "buttonBrowseSshPubKey";
			this.buttonBrowseSshPubKey.Size = new System.Drawing.Size(75, 23);
			this.buttonBrowseSshPubKey.TabIndex = 1;
			this.buttonBrowseSshPubKey.Text = "Browse...";
			this.buttonBrowseSshPubKey.Click += new System.EventHandler(this.BrowseForFile_Clicked);
			// 
			// groupBoxSshPublicKeyData
			// 
			this.groupBoxSshPublicKeyData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxSshPublicKeyData.Controls.Add(this.textSshPubKey);
			this.groupBoxSshPublicKeyData.Location = new System.Drawing.Point(3, 55);
			this.groupBoxSshPublicKeyData.Name = "groupBoxSshPublicKeyData";
			this.groupBoxSshPublicKeyData.Size = new System.Drawing.Size(574, 232);
			this.groupBoxSshPublicKeyData.TabIndex = 1;
			this.groupBoxSshPublicKeyData.TabStop = false;
			this.groupBoxSshPublicKeyData.Text = "SSH Public Key Data";
			// 
			// textSshPubKey
			// 
			this.textSshPubKey.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textSshPubKey.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textSshPubKey.Location = new System.Drawing.Point(6, 19);
			this.textSshPubKey.Multiline = true;
			this.textSshPubKey.Name = "textSshPubKey";
			this.textSshPubKey.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textSshPubKey.Size = new System.Drawing.Size(562, 207);
			this.textSshPubKey.TabIndex = 0;
			this.textSshPubKey.ModifiedChanged += new System.EventHandler(this.ProcessSshPublicKeyDataChanged);
			// 
			// CertificateSelectorForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCreateNewCertificate);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Public Key or Certificate";
			this.tabControl1.ResumeLayout(false);
			this.tabPageUserStore.ResumeLayout(false);
			this.groupBoxWindowsUser.ResumeLayout(false);
			this.groupBoxUserCertificates.ResumeLayout(false);
			this.groupBoxUserStore.ResumeLayout(false);
			this.tabPageSystemStore.ResumeLayout(false);
			this.groupBoxLocation.ResumeLayout(false);
			this.groupBoxStore.ResumeLayout(false);
			this.tabPagePFX.ResumeLayout(false);
			this.groupBoxPFXCertificates.ResumeLayout(false);
			this.groupBoxPFXFile.ResumeLayout(false);
			this.groupBoxPFXFile.PerformLayout();
			this.tabPagePEMEncoded.ResumeLayout(false);
			this.groupBoxPEMFile.ResumeLayout(false);
			this.groupBoxPEMFile.PerformLayout();
			this.groupBoxPEMKey.ResumeLayout(false);
			this.groupBoxPEMKey.PerformLayout();
			this.tabPagePublicKey.ResumeLayout(false);
			this.groupBoxPublicKeyData.ResumeLayout(false);
			this.groupBoxPublicKeyData.PerformLayout();
			this.groupBoxPublicKey.ResumeLayout(false);
			this.groupBoxPublicKey.PerformLayout();
			this.tabPagePublicKey2.ResumeLayout(false);
			this.groupBoxSshPublicKeyData.ResumeLayout(false);
			this.groupBoxSshPublicKeyData.PerformLayout();
			this.groupBoxSshPublicKey.ResumeLayout(false);
			this.groupBoxSshPublicKey.PerformLayout();
			this.ResumeLayout(false);

		}

		#region ICertificateCallback Implementation
		/// <summary>
		/// Notifications through c are ignored.
		/// </summary>
		void ICertificateCallback.c(byte[] issuer, string subject, string thumbprint, string label, int options, int provider)
		{}
		void ICertificateCallback.S(byte[] issuer, string subject, string thumbprint, string label, bool hasPrivateKey)
		{
			// In public key mode (allowHasPrivateKeyOnly false) every reported certificate is
			// kept. Otherwise only those with hasPrivateKey are kept.
			if(!allowHasPrivateKeyOnly || hasPrivateKey)
				certs.Add( new CertificateItem( csr.Y(), csr.n(), csr.s(), subject ) );
		}
		/// <summary>
		/// Notifications through g and WZ are ignored.
		/// </summary>
		void ICertificateCallback.g(string path, int location, string name, int flags)
		{}
		void ICertificateCallback.WZ(int code, string message)
		{}
		/// <summary>
		/// Appends each reported store name for RefreshStoreNames to copy into its combo box.
		/// </summary>
		void ICertificateCallback.XL(string name)
		{
			storesList.Add( name );
		}
		#endregion

		#region Selected Certificate
		[ System.Runtime.CompilerServices.SpecialName ]
		protected CertificateItem GetSelectedCertificate() 
		{
			// Returns null when nothing was chosen or the choice was cleared.
			return selectedCertificate;
		}

		[ System.Runtime.CompilerServices.SpecialName ]
		protected void ApplySelectedCertificate( CertificateItem value )
		{
			// Runs in two passes. The first pass picks the tab from Q() and refreshes it, which
			// reloads store names and the first store's certificates. The second pass sets the
			// saved store in the combo, which reloads that store, and then reselects the
			// certificate. Reversing the passes would let the refresh clear the combo and list
			// view after the restore. A Q() value outside the cases leaves the tab unchanged but
			// still refreshes it.
			try
			{
				if( value != null )
				{
					switch( value.Q() )
					{
						case 0: tabControl1.SelectedTab = tabPageUserStore; break;
						case 1: tabControl1.SelectedTab = tabPageSystemStore; break;
						case 2: tabControl1.SelectedTab = tabPagePFX; break;
						case 6: tabControl1.SelectedTab = tabPagePEMEncoded; break;
						case 8: case 9: tabControl1.SelectedTab = tabPagePublicKey; break;
						case 10: tabControl1.SelectedTab = tabPagePublicKey2; break;
					}
				}
				else
					tabControl1.SelectedTab = tabPageSystemStore;
				
				tabControl1_SelectedIndexChanged( null, null );

				if( value != null )
				{
					switch( value.Q() )
					{
						case 0: comboBoxUserStore.SelectedItem = CertificateTools.D(value.r());
							SetListViewSelectedCertificate( listViewUserStore, value ); break;
						case 1: comboBoxSystemStore.SelectedItem = CertificateTools.D(value.r());
							SetListViewSelectedCertificate( listViewLocalMachine, value ); break;
						// The PFX tab has no store combo, so the file is reopened with the saved
						// password and the list refilled before the saved certificate is matched.
						case 2:
							textBoxPFXFilePath.Text = CertificateTools.D(value.r());
							textBoxPFXPassword.Text = value.m();
							RefreshCertificatesForStores( 2, textBoxPFXFilePath.Text, textBoxPFXPassword.Text );
							PopulateDetailsListViewForSelectedStore( listViewPFX );
							SetListViewSelectedCertificate( listViewPFX, value ); 
							break;
						case 6: PopulateUIWithPEMFile( value ); break;
						case 8: case 9: PopulateUiWithPublicKey( value ); break;
						case 10: PopulateUiWithSshPublicKey( value ); break;
					}
				}
			}
			catch( Exception e )
			{
				// Any failure during restore, such as an unreadable PFX or a store name not in the
				// combo, is shown and leaves the form in whatever state it reached.
				MessageBox.Show( this, e.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}
		#endregion

		#region Event Functions
		/// <summary>
		/// Clears only the three list views and the stored choice. Text in the PEM, public key and
		/// SSH tabs is left in place.
		/// </summary>
		private void buttonClear_Click(object sender, EventArgs e)
		{
			listViewUserStore.SelectedItems.Clear();
			listViewLocalMachine.SelectedItems.Clear();
			listViewPFX.SelectedItems.Clear();
			selectedCertificate = null;
			buttonClear.Enabled = false;
		}
		
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// OK is disabled on every tab switch until the new tab produces a selection, though
			// selectedCertificate keeps its old value.
			buttonOk.Enabled = false;
			
			buttonCreateNewCertificate.Visible = false;

			if( tabControl1.SelectedTab == tabPageSystemStore )
			{
				buttonCreateNewCertificate.Visible = true;
				// Location 1 is used for the system store combo and location 0 for the user store
				// combo, matching the switch in RefreshStoreNames.
				RefreshStoreNames( 1, comboBoxSystemStore );
			}
			else if( tabControl1.SelectedTab == tabPageUserStore )
			{
				RefreshUserStoresList();
			}
		}
		#endregion

		#region General Helpers
		private void RefreshUserStoresList()
		{
			string user = System.Environment.UserDomainName;
			string name = System.Environment.UserName;
			
			if( user.Length > 0 )
				label3.Text = user + @"\" + name;
			else
				label3.Text = name;

			RefreshStoreNames( 0, comboBoxUserStore );
		}
		
		/// <summary>
		/// Location 0 calls BC and location 1 calls BB. Any other location calls neither and leaves
		/// the combo empty. Setting SelectedIndex to 0 raises the combo's SelectedIndexChanged, so
		/// listing the stores also loads the first store's certificates. With no stores, the list
		/// view keeps its old rows.
		/// </summary>
		private void RefreshStoreNames( int location, ComboBox comboBox )
		{
			storesList.Clear();
			comboBox.Items.Clear();
			csr.l( location );
			switch( location )
			{
				case 0: csr.BC(); break;
				case 1: csr.BB(); break;
			}
			foreach( string name in storesList )
			{
				comboBox.Items.Add( name );
			}
			if( comboBox.Items.Count > 0 )
				comboBox.SelectedIndex = 0;
			storesList.Clear();
		}

		/// <summary>
		/// The three csr calls are made in the order l, C, i for every location. For location 2 the
		/// store argument is the PFX file path typed by the user, and the password is passed as
		/// given.
		/// </summary>
		private void RefreshCertificatesForStores( int location, string store, string password )
		{
			csr.l( location );
			csr.C( password );
			csr.i( CertificateTools.ff(store) );
		}

		private void currentUserStores_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshCertificatesForStores( 0, (string)comboBoxUserStore.SelectedItem, "" );
			PopulateDetailsListViewForSelectedStore( listViewUserStore );
		}

		private void currentSystemStores_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshCertificatesForStores( 1, (string)comboBoxSystemStore.SelectedItem, "" );
			PopulateDetailsListViewForSelectedStore( listViewLocalMachine );
		}

		/// <summary>
		/// csr.BH is the only step between clearing certs and reading it, so the rows are whatever
		/// S callbacks arrived during that call. Each row keeps its CertificateItem in Tag for
		/// later lookup. The first row is then selected, which sets selectedCertificate and enables
		/// OK, so loading a non-empty store always produces a selection.
		/// </summary>
		private void PopulateDetailsListViewForSelectedStore( ListView listView )
		{
			listView.Items.Clear();
			listView.Focus();

			certs.Clear();
			csr.BH();

			foreach( CertificateItem cert in certs )
			{
				ListViewItem item = new ListViewItem();
				item.Text = cert.NC();
				item.SubItems.Add( cert.Nr() );
				item.SubItems.Add( ConvertExpirationDateToSystemDate( cert.Nf() ) );
				item.Tag = cert;
				listView.Items.Add( item );
			}
				
			certs.Clear();
			
			if( listView.Items.Count > 0 )
				SetListViewSelectedCertificate( listView, (CertificateItem)listView.Items[0].Tag );
		}

		/// <summary>
		/// Handles Click, so a click that leaves nothing selected changes nothing. With MultiSelect
		/// off, only item 0 can be selected.
		/// </summary>
		private void SelectedCertificateChanged(object sender, EventArgs e)
		{
			ListView listView = sender as ListView;
			if( listView != null && listView.SelectedItems.Count > 0 )
			{
				selectedCertificate = (CertificateItem)listView.SelectedItems[0].Tag;
				csr.E( selectedCertificate );
				buttonClear.Enabled = buttonOk.Enabled = true;
			}
		}

		/// <summary>
		/// Matches rows by passing the NC() values of the wanted item and each row to
		/// CertificateTools.Iu. If several rows match, the last one visited becomes
		/// selectedCertificate. If none match, the selection stays cleared and selectedCertificate
		/// keeps its previous value.
		/// </summary>
		private void SetListViewSelectedCertificate( ListView listView, CertificateItem cert )
		{
			listView.SelectedItems.Clear();
			listView.Focus();

			foreach( ListViewItem item in listView.Items )
			{
				CertificateItem ci = (CertificateItem)item.Tag;
				if( CertificateTools.Iu(cert.NC(), ci.NC()) )
				{
					item.Selected = true; item.Focused = true;
					selectedCertificate = ci;
					buttonClear.Enabled = buttonOk.Enabled = true;
				}
			}
		}

		private void BrowseForFile_Clicked(object sender, EventArgs e)
		{
			if( sender == buttonPFXBrowse )
				SetFileDialogFilterandShow( textBoxPFXFilePath, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12" );
			else if (sender == buttonBrowsePublicKey )
				SetFileDialogFilterandShow( textBoxPublicKeyPath, "Certificate Files (*.cer;*.der)|*.cer;*.der" );
			else if (sender == buttonBrowseSshPubKey )
				SetFileDialogFilterandShow( textBoxSshPubKeyPath, "SSH Public Key Files (*)|*" );
			else
			{
				// The remaining sender is the PEM browse button, whose filter depends on the
				// selector mode.
				if(!allowHasPrivateKeyOnly)
					SetFileDialogFilterandShow( textBoxPEMFilePath, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv" );
				else
					SetFileDialogFilterandShow( textBoxPEMFilePath, "Private Key Files (*.pem;*.priv)|*.pem;*.priv" );

			}
		}
		
		/// <summary>
		/// The one shared dialog has its filter replaced on each call, with All Files always
		/// appended. Cancelling leaves the text box unchanged.
		/// </summary>
		private void SetFileDialogFilterandShow( TextBox textBox, string typeFilter )
		{
			openFileDialog.Filter = typeFilter + "|All Files (*.*)|*.*";
			if( openFileDialog.ShowDialog() == DialogResult.OK )
				textBox.Text = openFileDialog.FileName;
		}

		private void PopulateUIWithPEMFile( CertificateItem cert )
		{
			textBoxPEMFilePath.Text = CertificateTools.D(cert.r());
			textBoxPEMPassword.Text = cert.m();
			// The text box shows NQ() and then, only when the decoded w() is non-empty, a CRLF
			// followed by that text.
			textBoxPEM.Text = cert.NQ();
			string keyText = CertificateTools.D(cert.w());
			if( keyText.Length > 0 )
				textBoxPEM.Text += "\r\n" + keyText;
			selectedCertificate = cert;

			buttonClear.Enabled = buttonOk.Enabled = true;
		}

		private void ProcessPublicKeyDataChanged(object sender, EventArgs e)
		{
			// ModifiedChanged also fires when code sets Modified back to false, and this check
			// ignores that case, so only user edits are parsed.
			if( textBoxBase64Text.Modified )
			{
				try
				{
					string certText = textBoxBase64Text.Text;
					// Erasing all text clears the choice and disables OK and Clear instead of
					// trying to parse an empty string.
					if( certText.Length == 0 )
						PopulateUiWithPublicKey( null );
					else
						PopulateUiWithPublicKey( new CertificateItem( CertificateTools.ff(certText) ) );
				} 
				catch( Exception ex )
				{
					MessageBox.Show( this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error );
					// Resetting Modified after a parse error lets the next keystroke set it again
					// and raise another ModifiedChanged.
					textBoxBase64Text.Modified = false;
				}
			}
		}
		
		private void PopulateUiWithPublicKey( CertificateItem cert )
		{
			if( cert != null )
			{
				// For a Q() of 8 the path and the decoded w() are shown. For any other kind, such
				// as the 9 that the switch above also routes here, the path box is blanked and the
				// decoded r() is shown as the data.
				if( cert.Q() == 8 )
				{
					textBoxPublicKeyPath.Text = CertificateTools.D(cert.r());
					textBoxBase64Text.Text = CertificateTools.D(cert.w());
				} 
				else
				{
					textBoxPublicKeyPath.Text = "";
					textBoxBase64Text.Text = CertificateTools.D(cert.r());
				}
				buttonClear.Enabled = buttonOk.Enabled = true;
			}
			else
			{
				buttonClear.Enabled = buttonOk.Enabled = false;
			}
			
			// Cleared after the Text assignments above so that ProcessPublicKeyDataChanged does
			// not treat them as edits and can fire again on the next user change.
			textBoxBase64Text.Modified = false;

			// A null cert also clears the choice here.
			selectedCertificate = cert;
		}

		private void ProcessSshPublicKeyDataChanged( object sender, EventArgs e )
		{
			if( textSshPubKey.Modified )
			{
				try
				{
					string certText = textSshPubKey.Text;
					if( certText.Length == 0 )
						PopulateUiWithSshPublicKey( null );
					else
						PopulateUiWithSshPublicKey( new CertificateItem( 10, CertificateTools.ff(certText), "", "*" ) );
				} 
				catch( Exception ex )
				{
					MessageBox.Show( this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error );
					textSshPubKey.Modified = false;
				}
			}
		}

		private void PopulateUiWithSshPublicKey( CertificateItem cert )
		{
			if( cert != null )
			{
				textSshPubKey.Text = CertificateTools.D(cert.w());
				buttonClear.Enabled = buttonOk.Enabled = true;
			}
			else
			{
				buttonClear.Enabled = buttonOk.Enabled = false;
			}
			
			// Same Modified reset as for the public key box, so programmatic text is not reparsed.
			textSshPubKey.Modified = false;

			selectedCertificate = cert;
		}

		/// <summary>
		/// One handler serves all four Open buttons and dispatches on sender. Any exception from
		/// reading or parsing, including date parsing while filling the PFX list, is shown in one
		/// message box.
		/// </summary>
		private void buttonOpenFile_Click(object sender, EventArgs e)
		{
			try
			{
				if( sender == buttonOpenPFX )
				{
					RefreshCertificatesForStores( 2, textBoxPFXFilePath.Text, textBoxPFXPassword.Text );
					PopulateDetailsListViewForSelectedStore( listViewPFX );
				} 
				else if( sender == buttonOpenPEM )
				{
					PopulateUIWithPEMFile( new CertificateItem( 6, textBoxPEMFilePath.Text, textBoxPEMPassword.Text, "*" ) );
				}
				else if(sender == buttonOpen )
				{
					PopulateUiWithPublicKey( new CertificateItem( textBoxPublicKeyPath.Text ) );
				}
				else if(sender == buttonOpenSshPubKey )
				{
					PopulateUiWithSshPublicKey( new CertificateItem( 10, textBoxSshPubKeyPath.Text, "", "*" ) );
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void buttonChangeWindowsUser_Click(object sender, EventArgs e)
		{
			try
			{
				UserChangeDialog tmp = new UserChangeDialog();
				if(tmp.ShowDialog( this ) == DialogResult.OK)
				{
					// The two values read from the dialog are passed to impersonator.O, and the
					// user store list is rebuilt afterwards so it reflects the change.
					impersonator.O( tmp.u(), tmp.f() );
					RefreshUserStoresList();
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void buttonCreateUserCertificate_Click(object sender, EventArgs e)
		{
			// Major versions 5 and below only get the message box. Creation runs on later
			// versions.
			if(Environment.OSVersion.Version.Major <= 5)
			{
				MessageBox.Show("Unable to create a certificate in this version of Windows.  Please use the Windows Certificate Creation Tool (makecert.exe) \r\nto create a certificate with the Enhanced Key Usage OID '1.3.6.1.5.5.7.3.1'.");
			}
			else
			{
				try
				{
				// Creation works on a separate CertificateManager that is not connected to this
				// form's callbacks. It is pointed at location 1 and the store currently selected
				// in the system combo.
				CertificateManager tmp = new CertificateManager( null, new object() );
				tmp.s( "UsePlatformSecurityAPI=false" );
				tmp.E( new CertificateItem() );
				tmp.v().E( "1.3.6.1.5.5.7.3.1" );
				tmp.l(1);
				tmp.i( CertificateTools.fr((string)comboBoxSystemStore.SelectedItem) );
				tmp.h(1825);	//5 years
				tmp.w( "sha256" );	
				// Four random bytes become the serial. Masking with int.MaxValue clears the sign
				// bit, so the value is in 0 to int.MaxValue: bytes read as -5 (0xFFFFFFFB) become
				// 0x7FFFFFFB, which is 2147483643.
				byte[] serialBytes = new byte[4];
				using( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
					rng.GetBytes( serialBytes );
				tmp.D( "CN=MelmeTroServer", BitConverter.ToInt32( serialBytes, 0 ) & int.MaxValue );
				tmp.s( "UsePlatformSecurityAPI=true" );
				// Reloads the system store list through this form's csr and then selects the row
				// whose NC() matches the new item.
				PopulateDetailsListViewForSelectedStore( listViewLocalMachine );
				if( listViewLocalMachine.Items.Count > 0 )
					SetListViewSelectedCertificate( listViewLocalMachine, tmp.v() );
				}
				catch( Exception ex )
				{
					MessageBox.Show( this, ex.Message, "Error Creating Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}

		#endregion

		/// <summary>
		/// Used only by ConvertExpirationDateToSystemDate, so parsing does not depend on the user's
		/// locale.
		/// </summary>
		private static System.IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;

		/// <summary>
		/// Controls created and laid out in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonCreateNewCertificate;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageSystemStore;
		private System.Windows.Forms.TabPage tabPageUserStore;
		private System.Windows.Forms.TabPage tabPagePFX;
		private System.Windows.Forms.GroupBox groupBoxStore;
		private System.Windows.Forms.GroupBox groupBoxLocation;
		private System.Windows.Forms.ComboBox comboBoxSystemStore;
		private System.Windows.Forms.ListView listViewLocalMachine;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.GroupBox groupBoxUserCertificates;
		private System.Windows.Forms.ListView listViewUserStore;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.GroupBox groupBoxWindowsUser;
		private System.Windows.Forms.ComboBox comboBoxUserStore;
		private System.Windows.Forms.GroupBox groupBoxUserStore;
		private System.Windows.Forms.GroupBox groupBoxPFXCertificates;
		private System.Windows.Forms.ListView listViewPFX;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.GroupBox groupBoxPFXFile;
		private System.Windows.Forms.Button buttonPFXBrowse;
		private System.Windows.Forms.GroupBox groupBoxPEMKey;
		private System.Windows.Forms.TextBox textBoxPFXFilePath;
		private System.Windows.Forms.TextBox textBoxPFXPassword;
		private System.Windows.Forms.Button buttonOpenPFX;
		private System.Windows.Forms.TabPage tabPagePEMEncoded;
		private System.Windows.Forms.GroupBox groupBoxPEMFile;
		private System.Windows.Forms.TextBox textBoxPEMFilePath;
		private System.Windows.Forms.TextBox textBoxPEMPassword;
		private System.Windows.Forms.Button buttonPEMBrowse;
		private System.Windows.Forms.TextBox textBoxPEM;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button buttonChangeWindowsUser;
		private System.Windows.Forms.Button buttonOpenPEM;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBoxPublicKeyData;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxPublicKeyPath;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBoxPublicKey;
		private System.Windows.Forms.Button buttonBrowsePublicKey;
		private System.Windows.Forms.TabPage tabPagePublicKey;
		private System.Windows.Forms.TextBox textBoxBase64Text;
		private System.Windows.Forms.TabPage tabPagePublicKey2;
		private System.Windows.Forms.GroupBox groupBoxSshPublicKeyData;
		private System.Windows.Forms.Button buttonOpenSshPubKey;
		private System.Windows.Forms.TextBox textBoxSshPubKeyPath;
		private System.Windows.Forms.Button buttonBrowseSshPubKey;
		private System.Windows.Forms.GroupBox groupBoxSshPublicKey;
		private System.Windows.Forms.TextBox textSshPubKey;
	}
}
