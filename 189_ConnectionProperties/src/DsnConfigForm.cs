/*
 * Shows a Windows Forms dialog that edits the driver's connection properties. It either saves them
 * as an ODBC data source in the registry or returns them as a connection string. One of the
 * Configure methods must run before the form is shown, because it picks the DialogMode. OnLoad
 * then builds the connection string builder, fills it from a DSN, a preset or an input string, and
 * binds it to the property grid. One DriverConnection, created lazily in GetConnection, serves the
 * Tables tab explorer callbacks, view and table creation, and reset; it is reopened after a
 * property edit. OnOkClick saves or builds the result, then asks every add-in page to validate
 * before the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Win32;

namespace ConnectionProperties
{
	/// <summary>
	/// Implements IDsnConfigHost so that add-in pages built in LoadCustomPages can be handed this
	/// form through Attach.
	/// </summary>
	internal class DsnConfigForm : Form, IDsnConfigHost
	{
		private static readonly string X64Suffix = " x64";

		/// <summary>
		/// SaveDataSource uses these in AUTO driver mode to derive the system DSN name: "Sales
		/// Source" loses " Source" and gains " Sys", giving "Sales Sys".
		/// </summary>
		private static readonly string SourceSuffix = " Source";

		private static readonly string SysSuffix = " Sys";

		/// <summary>
		/// Keys into the DSNConfigDlg string resources, read through ResourceManagerInstance; each
		/// names the localized text of one control or message.
		/// </summary>
		private static readonly string TextTableLoading = "TEXT_TABLE_LOADING.Text";

		private static readonly string TextTableAddNew = "TEXT_TABLE_ADD_NEW.Text";

		private static readonly string TextViewAddNew = "TEXT_VIEW_ADD_NEW.Text";

		private static readonly string TabConnectionText = "tabConnection.Text";

		private static readonly string TabLicenseText = "tabLicense.Text";

		private static readonly string GroupDsnText = "groupDSN.Text";

		private static readonly string GroupConnPropText = "groupConnProp.Text";

		private static readonly string GroupProductInfoText = "grpProductInformation.Text";

		private static readonly string GroupLicenseInfoText = "grpLicenseInformation.Text";

		private static readonly string GroupTechnicalResourcesText = "grpTechnicalResources.Text";

		private static readonly string TestConnectionText = "btTestConnection.Text";

		private static readonly string ResetText = "btReset.Text";

		private static readonly string TitleLabel1Text = "titleLabel1.Text";

		private static readonly string TabTablesText = "tabTables.Text";

		private static readonly string GroupTablesText = "groupTables.Text";

		private static readonly string NameColumnHeader = "nameColumn.HeaderText";

		private static readonly string TypeColumnHeader = "typeColumn.HeaderText";

		private static readonly string SizeColumnHeader = "sizeColumn.HeaderText";

		private static readonly string KeyColumnHeader = "keyColumn.HeaderText";

		private static readonly string ReadOnlyColumnHeader = "readonlyColumn.HeaderText";

		private static readonly string DescColumnHeader = "descColumn.HeaderText";

		private static readonly string TitleLabel2Text = "titleLabel2.Text";

		private static readonly string TitleLabel3Text = "titleLabel3.Text";

		private static readonly string ProductNameText = "lbLicenseInfoProdName.Text";

		private static readonly string ProductVersionText = "lbLicenseInfoProdVer.Text";

		private static readonly string CopyrightText = "lbLicenseInfoCopyright.Text";

		private static readonly string LicenseTypeTitleText = "lbLicenseInfoLicTypeTiltle.Text";

		private static readonly string LicenseActivationText = "lbLicenseActivation.Text";

		private static readonly string ProductDocumentationText = "llbProductDocumentation.Text";

		private static readonly string ContactSupportText = "llbContactSupport.Text";

		private static readonly string ContactSupportUrl = "CONTACT_SUPPORT_URL.Text";

		private static readonly string OkText = "btOK.Text";

		private static readonly string HelpText = "btHelp.Text";

		private static readonly string CancelText = "btCancel.Text";

		private static readonly string BuyText = "btLicenseInfoBuy.Text";

		private static readonly string ActivateText = "btLicenseActivate.Text";

		private static readonly string TrialActivateText = "btTrialLicenseActivate.Text";

		private static readonly string TitleText = "title2.Text";

		/// <summary>
		/// Format strings that UpdateLicenseInfo fills with the remaining day count, one per beta
		/// or trial state.
		/// </summary>
		private static readonly string InfoBetaExpired = "INFO_BETA_EXPIRED";

		private static readonly string InfoBeta = "INFO_BETA";

		private static readonly string InfoTrialExpired = "INFO_TRIAL_EXPIRED";

		private static readonly string InfoTrial = "INFO_TRIAL";

		private static readonly string TestConnectionTitleText = "lbTestConnectionTitle.Text";

		private static readonly string TestConnectionLabelText = "lbTestConnectionLabel.Text";

		private static readonly string TestConnectionButtonText = "lbTestConnectionButton.Text";

		/// <summary>
		/// Message LimitQuery throws when a query parses cleanly but is not a SELECT it can wrap
		/// with a row limit.
		/// </summary>
		private static readonly string RebuildSqlErrorText = "rebuildSQLError.Text";

		/// <summary>
		/// Disposed in Dispose only when it is non-null.
		/// </summary>
		private IContainer components = null;

		private PictureBox logoPictureBox;

		private TabControl tabControl;

		private TabPage connectionTab;

		private TabPage licenseTab;

		private TabPage tablesTab;

		private Label dsnLabel;

		private GroupBox dsnGroup;

		private GroupBox connectionPropertiesGroup;

		private GroupBox productInfoGroup;

		private GroupBox licenseInfoGroup;

		private GroupBox technicalResourcesGroup;

		private TextBox dsnNameTextBox;

		private TextBox productKeyTextBox;

		private Button okButton;

		private Button testConnectionButton;

		private Button resetButton;

		private Button cancelButton;

		private Button helpButton;

		private Button buyButton;

		private Button activateButton;

		private Button trialActivateButton;

		/// <summary>
		/// Bound to connectionStringBuilder in OnLoad; each edit raises OnPropertyValueChanged,
		/// which marks the open connection as stale.
		/// </summary>
		private ConnectionPropertyGrid propertyGrid;

		private Label productNameLabel;

		private Label productVersionLabel;

		private Label companyLabel;

		private LinkLabel websiteLink;

		private Label copyrightLabel;

		private Label licenseTypeTitleLabel;

		private Label licenseTypeLabel;

		private Label licenseKeyLabel;

		private Label activationLabel;

		private LinkLabel documentationLink;

		private LinkLabel contactSupportLink;

		private Panel headerPanel;

		private Panel bodyPanel;

		/// <summary>
		/// Placed on the Tables tab only the first time that tab is selected, in OnTabChanged.
		/// </summary>
		private ExplorerControl explorerControl;

		/// <summary>
		/// Shared connection created lazily by GetConnection and released in OnClosed; the
		/// explorer, reset and create-view/table paths all go through it.
		/// </summary>
		private DriverConnection connection;

		/// <summary>
		/// Created in OnLoad from ProductInfo.ConnectionStringBuilderType; it stays null when that
		/// type is null, and most actions then skip their work.
		/// </summary>
		private DbConnectionStringBuilder connectionStringBuilder;

		/// <summary>
		/// Set by the Configure methods; OnLoad may fill it from the connection string, and
		/// OpenHelp and GetHelpFile replace an empty value with ProductInfo.ProductName.
		/// </summary>
		private string driverName;

		/// <summary>
		/// DSN to load in DataSource and Preset modes; LoadFromConnectionString also sets it when
		/// the input string has a dsn key.
		/// </summary>
		private string dsnName;

		/// <summary>
		/// Raw string passed to ConfigureLocalDriver or ConfigureDriverOnly and parsed by
		/// LoadFromConnectionString during OnLoad.
		/// </summary>
		private string inputConnectionString;

		/// <summary>
		/// Text shown in the disabled name box in Preset mode.
		/// </summary>
		private string dsnDisplayName;

		private bool dsnLoaded;

		/// <summary>
		/// Chosen by whichever Configure method ran last; OnLoad and OnOkClick both branch on it.
		/// </summary>
		private DialogMode mode;

		/// <summary>
		/// When this is "AUTO", SaveDataSource writes both a user and a system data source.
		/// </summary>
		private string driverMode;

		/// <summary>
		/// Filled by BuildResultConnectionString on OK in DriverOnly and Preset modes;
		/// GetConnectionStringResult turns null into an empty string.
		/// </summary>
		private string resultConnectionString;

		/// <summary>
		/// Passed by reference into driver calls, so it holds the latest driver message;
		/// BuildConnectionString and BuildResultConnectionString also pass it to
		/// FormatConnectionString.
		/// </summary>
		private string lastMessage;

		/// <summary>
		/// Written by OnCreateView on success and read by CreateView to name the new view in the
		/// explorer result.
		/// </summary>
		private string createdViewName;

		private bool serverLicense = false;

		private DsnSettingsReader settingsReader = new DsnSettingsReader();

		/// <summary>
		/// Written by OnCreateTable before the procedure runs and reported by CreateTable as the
		/// created item's name.
		/// </summary>
		private string lastProcedureName;

		/// <summary>
		/// Set when a grid property changes; GetConnection then drops the open connection so the
		/// next open uses the edited string.
		/// </summary>
		private bool propertiesChanged = false;

		/// <summary>
		/// Cached on first use by ResourceManagerInstance and shared by every instance, including
		/// the nested test dialog.
		/// </summary>
		private static ResourceManager resourceManager;

		private string[] sensitivePropertyNames = ProductInfo.SensitivePropertyNames;

		/// <summary>
		/// Add-in pages loaded by LoadCustomPages; their connection strings are appended when
		/// saving, and each must pass Validate on OK.
		/// </summary>
		private List<CustomDsnPage> customPages;

		/// <summary>
		/// Modal progress dialog for the running connection test; the worker thread closes it by
		/// setting its DialogResult.
		/// </summary>
		private TestConnectionDialog testDialog;

		private Thread testThread;

		/// <summary>
		/// UI context captured by StartConnectionTest so the worker thread can marshal work back
		/// onto the UI thread.
		/// </summary>
		private SynchronizationContext syncContext;

		/// <summary>
		/// Wires every control event after InitializeComponent. Any exception is shown in a message
		/// box rather than thrown, so a partly wired form can still be returned.
		/// </summary>
		public DsnConfigForm()
		{
			try
			{
				InitializeComponent();
				dsnNameTextBox.TextChanged += new EventHandler(OnDsnNameChanged);
				testConnectionButton.Click += new EventHandler(OnTestConnectionClick);
				resetButton.Click += new EventHandler(OnResetClick);
				propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyValueChanged);
				tabControl.SelectedIndexChanged += new EventHandler(OnTabChanged);
				okButton.Click += new EventHandler(OnOkClick);
				cancelButton.Click += new EventHandler(OnCancelClick);
				helpButton.Click += new EventHandler(OnHelpClick);
				websiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWebsiteLinkClicked);
				documentationLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnDocumentationLinkClicked);
				contactSupportLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnContactSupportLinkClicked);
				dsnLoaded = false;
				// Shows the caption-bar help button; clicking it raises HelpButtonClicked, handled
				// below.
				HelpButton = true;
				HelpButtonClicked += new CancelEventHandler(OnHelpButtonClicked);
				HelpRequested += new HelpEventHandler(OnHelpRequested);
				StartPosition = FormStartPosition.CenterScreen;
				customPages = new List<CustomDsnPage>();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Connects the explorer control to this form's loaders, creators, query runner and SELECT
		/// builder. OnLoad calls it once, before any tab switch can trigger a load.
		/// </summary>
		private void RegisterExplorerHandlers()
		{
			explorerControl.SubscribeTableListLoader(new ItemValidator(LoadTables));
			explorerControl.SubscribeTableColumnLoader(new ItemHandler(LoadTableColumns));
			explorerControl.SubscribeViewListLoader(new ItemListener(LoadViews));
			explorerControl.SubscribeViewColumnLoader(new ItemFilter(LoadViewColumns));
			explorerControl.SubscribeViewCreator(new ItemAction(CreateView));
			explorerControl.SubscribeTableCreator(new ItemNotifier(CreateTable));
			explorerControl.SubscribeQueryExecutor(new ItemCallback(ExecuteQuery));
			explorerControl.SubscribeDefinitionProvider(new ItemTransform(BuildSelectStatement));
		}

		/// <summary>
		/// Both checks call GetConnection, which opens the connection, so this can throw;
		/// OnTabChanged catches and shows the error. Table creation depends on the configured
		/// create procedures existing. View creation depends on a non-empty location. Without a
		/// location, query running is also switched off; otherwise it is left as it was.
		/// </summary>
		private void UpdateExplorerFeatures()
		{
			if (HasCreateProcedures())
			{
				explorerControl.GetFeatureFlags().CanCreateTables = true;
			}
			else
			{
				explorerControl.GetFeatureFlags().CanCreateTables = false;
			}
			if (HasLocation())
			{
				explorerControl.GetFeatureFlags().CanCreateViews = true;
				return;
			}
			explorerControl.GetFeatureFlags().CanRunQueries = false;
			explorerControl.GetFeatureFlags().CanCreateViews = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the static layout. Only the Connection and Tables tabs are added here.
		/// LoadCustomPages appends add-in tabs and then the License tab, which gives the final tab
		/// order. OnLoad may remove the Help button.
		/// </summary>
		private void InitializeComponent()
		{
			logoPictureBox = new PictureBox();
			tabControl = new TabControl();
			connectionTab = new TabPage();
			licenseTab = new TabPage();
			propertyGrid = new ConnectionPropertyGrid();
			testConnectionButton = new Button();
			resetButton = new Button();
			dsnNameTextBox = new TextBox();
			productKeyTextBox = new TextBox();
			dsnLabel = new Label();
			dsnGroup = new GroupBox();
			connectionPropertiesGroup = new GroupBox();
			productInfoGroup = new GroupBox();
			licenseInfoGroup = new GroupBox();
			technicalResourcesGroup = new GroupBox();
			tablesTab = new TabPage();
			productNameLabel = new Label();
			productVersionLabel = new Label();
			companyLabel = new Label();
			websiteLink = new LinkLabel();
			copyrightLabel = new Label();
			licenseTypeTitleLabel = new Label();
			licenseTypeLabel = new Label();
			licenseKeyLabel = new Label();
			activationLabel = new Label();
			documentationLink = new LinkLabel();
			contactSupportLink = new LinkLabel();
			okButton = new Button();
			helpButton = new Button();
			cancelButton = new Button();
			buyButton = new Button();
			activateButton = new Button();
			trialActivateButton = new Button();

			explorerControl = new ExplorerControl();
			headerPanel = new Panel();
			bodyPanel = new Panel();
			tabControl.SuspendLayout();
			connectionTab.SuspendLayout();
			licenseTab.SuspendLayout();
			productInfoGroup.SuspendLayout();
			licenseInfoGroup.SuspendLayout();
			technicalResourcesGroup.SuspendLayout();
			tablesTab.SuspendLayout();
			headerPanel.SuspendLayout();
			bodyPanel.SuspendLayout();
			SuspendLayout();

			headerPanel.Dock = DockStyle.Top;
			headerPanel.Location = new Point(0, 0);
			headerPanel.Margin = new Padding(0);
			headerPanel.Name = "cg";
			headerPanel.Size = new Size(650, 64);
			headerPanel.BackColor = Color.Transparent;
			headerPanel.BackgroundImage = (Bitmap)ResourceManagerInstance().GetObject("odbc_dsn_bg.png");
			headerPanel.BackgroundImageLayout = ImageLayout.Stretch;
			headerPanel.TabIndex = 0;

			bodyPanel.Dock = DockStyle.Fill;
			bodyPanel.Location = new Point(0, 64);
			bodyPanel.Margin = new Padding(0);
			bodyPanel.Name = "cl";
			bodyPanel.Size = new Size(650, 409);
			bodyPanel.TabIndex = 1;

			logoPictureBox.Location = new Point(0, 0);
			logoPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			logoPictureBox.Size = new Size(128, 64);
			logoPictureBox.BackColor = Color.Transparent;
			logoPictureBox.BackgroundImageLayout = ImageLayout.None;
			logoPictureBox.Image = (Bitmap)ResourceManagerInstance().GetObject("odbc_dsn_logo.png");
			logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;

			// tabControl
			tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tabControl.Location = new Point(12, 12);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new Size(626, 354);
			tabControl.TabIndex = 0;

			// tabConnection
			connectionTab.BackColor = Color.Transparent;
			connectionTab.Controls.Add(dsnGroup);
			connectionTab.Controls.Add(connectionPropertiesGroup);
			connectionTab.Location = new Point(4, 22);
			connectionTab.Name = "t";
			connectionTab.Padding = new Padding(3);
			connectionTab.Size = new Size(618, 392);
			connectionTab.TabIndex = 1;
			connectionTab.Text = ResourceManagerInstance().GetString(TabConnectionText);
			connectionTab.UseVisualStyleBackColor = true;

			licenseTab.BackColor = Color.Transparent;
			licenseTab.Controls.Add(productInfoGroup);
			licenseTab.Controls.Add(licenseInfoGroup);
			licenseTab.Controls.Add(technicalResourcesGroup);
			licenseTab.Location = new Point(4, 22);
			licenseTab.Name = "tabLicense";
			licenseTab.Padding = new Padding(3);
			licenseTab.Size = new Size(618, 392);
			licenseTab.TabIndex = 1;
			licenseTab.Text = ResourceManagerInstance().GetString(TabLicenseText);
			licenseTab.UseVisualStyleBackColor = true;

			// groupDSN
			dsnGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			dsnGroup.Controls.Add(dsnLabel);
			dsnGroup.Controls.Add(dsnNameTextBox);
			dsnGroup.Controls.Add(testConnectionButton);
			dsnGroup.Controls.Add(resetButton);
			dsnGroup.Location = new Point(6, 10);
			dsnGroup.Name = "H";
			dsnGroup.Size = new Size(606, 58);
			dsnGroup.TabIndex = 23;
			dsnGroup.TabStop = false;
			dsnGroup.Text = ResourceManagerInstance().GetString(GroupDsnText);

			// groupConnProp
			connectionPropertiesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			connectionPropertiesGroup.Controls.Add(propertyGrid);
			connectionPropertiesGroup.Location = new Point(6, 74);
			connectionPropertiesGroup.Name = "g";
			connectionPropertiesGroup.Size = new Size(606, 312);
			connectionPropertiesGroup.TabIndex = 24;
			connectionPropertiesGroup.TabStop = false;
			connectionPropertiesGroup.Text = ResourceManagerInstance().GetString(GroupConnPropText);

			productInfoGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			productInfoGroup.Controls.Add(productNameLabel);
			productInfoGroup.Controls.Add(productVersionLabel);
			productInfoGroup.Controls.Add(companyLabel);
			productInfoGroup.Controls.Add(websiteLink);
			productInfoGroup.Controls.Add(copyrightLabel);
			productInfoGroup.Location = new Point(10, 10);
			productInfoGroup.Name = "l";
			productInfoGroup.Size = new Size(595, 110);
			productInfoGroup.Text = ResourceManagerInstance().GetString(GroupProductInfoText);

			licenseInfoGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			licenseInfoGroup.Controls.Add(licenseTypeTitleLabel);
			licenseInfoGroup.Controls.Add(licenseTypeLabel);
			licenseInfoGroup.Controls.Add(buyButton);
			licenseInfoGroup.Controls.Add(activationLabel);
			licenseInfoGroup.Controls.Add(productKeyTextBox);
			licenseInfoGroup.Controls.Add(activateButton);
			licenseInfoGroup.Controls.Add(trialActivateButton);
			licenseInfoGroup.Controls.Add(licenseKeyLabel);
			licenseInfoGroup.Location = new Point(10, 131);
			licenseInfoGroup.Name = "B";
			licenseInfoGroup.Size = new Size(595, 100);
			licenseInfoGroup.Text = ResourceManagerInstance().GetString(GroupLicenseInfoText);

			technicalResourcesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			technicalResourcesGroup.Controls.Add(documentationLink);
			technicalResourcesGroup.Controls.Add(contactSupportLink);
			technicalResourcesGroup.Location = new Point(10, 242);
			technicalResourcesGroup.Name = "m";
			technicalResourcesGroup.Size = new Size(595, 100);
			technicalResourcesGroup.Text = ResourceManagerInstance().GetString(GroupTechnicalResourcesText);

			propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			propertyGrid.BackColor = SystemColors.Window;
			propertyGrid.Location = new Point(12, 26);
			propertyGrid.Name = "Y";
			propertyGrid.Size = new Size(585, 275);
			propertyGrid.TabIndex = 5;

			testConnectionButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			testConnectionButton.Location = new Point(370, 20);
			testConnectionButton.Margin = new Padding(3, 3, 6, 3);
			testConnectionButton.Name = "e";
			testConnectionButton.Size = new Size(110, 22);
			testConnectionButton.TabIndex = 4;
			testConnectionButton.Text = ResourceManagerInstance().GetString(TestConnectionText);
			testConnectionButton.UseVisualStyleBackColor = true;

			resetButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			resetButton.Location = new Point(488, 20);
			resetButton.Margin = new Padding(3, 3, 6, 3);
			resetButton.Name = "j";
			resetButton.Size = new Size(110, 22);
			resetButton.TabIndex = 4;
			resetButton.Text = ResourceManagerInstance().GetString(ResetText);
			resetButton.UseVisualStyleBackColor = true;

			dsnNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			dsnNameTextBox.Location = new Point(116, 21);
			dsnNameTextBox.Name = "v";
			dsnNameTextBox.Size = new Size(245, 23);

			productKeyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			productKeyTextBox.Location = new Point(79, 51);
			productKeyTextBox.Name = "U";
			productKeyTextBox.Size = new Size(276, 20);

			dsnLabel.AutoSize = true;
			dsnLabel.Location = new Point(9, 24);
			dsnLabel.Margin = new Padding(3, 3, 3, 0);
			dsnLabel.Name = "w";
			dsnLabel.Size = new Size(101, 13);
			dsnLabel.TabIndex = 2;
			dsnLabel.Text = ResourceManagerInstance().GetString(TitleLabel1Text);

			explorerControl.Dock = DockStyle.Fill;
			explorerControl.Location = new Point(0, 0);
			explorerControl.Name = "metadataExporerControl";
			explorerControl.Size = new Size(613, 400);
			explorerControl.TabIndex = 5;

			tablesTab.BackColor = Color.Transparent;
			tablesTab.Location = new Point(4, 22);
			tablesTab.Name = "a";
			tablesTab.Padding = new Padding(3);
			tablesTab.Size = new Size(618, 392);
			tablesTab.TabIndex = 1;
			tablesTab.Text = ResourceManagerInstance().GetString(TabTablesText);
			tablesTab.UseVisualStyleBackColor = true;

			productNameLabel.AutoSize = true;
			productNameLabel.Font = new Font(productNameLabel.Font, FontStyle.Bold);
			productNameLabel.Location = new Point(16, 26);
			productNameLabel.Name = "r";
			productNameLabel.Size = new Size(181, 13);
			productNameLabel.Text = "";

			productVersionLabel.AutoSize = true;
			productVersionLabel.Location = new Point(16, 44);
			productVersionLabel.Name = "D";
			productVersionLabel.Size = new Size(93, 13);
			productVersionLabel.Text = "";

			companyLabel.AutoSize = true;
			companyLabel.Location = new Point(16, 62);
			companyLabel.Name = "Z";
			companyLabel.Size = new Size(109, 13);
			companyLabel.Text = "";

			websiteLink.AutoSize = true;
			websiteLink.Location = new Point(131, 62);
			websiteLink.Name = "cI";
			websiteLink.Size = new Size(84, 13);
			websiteLink.Text = "";

			copyrightLabel.AutoSize = true;
			copyrightLabel.Location = new Point(16, 80);
			copyrightLabel.Name = "cc";
			copyrightLabel.Size = new Size(93, 13);
			copyrightLabel.Text = ResourceManagerInstance().GetString(CopyrightText);

			licenseTypeTitleLabel.AutoSize = true;
			licenseTypeTitleLabel.Location = new Point(16, 26);
			licenseTypeTitleLabel.Name = "cO";
			licenseTypeTitleLabel.Size = new Size(47, 13);
			licenseTypeTitleLabel.Text = ResourceManagerInstance().GetString(LicenseTypeTitleText);

			licenseTypeLabel.AutoSize = true;
			licenseTypeLabel.Location = new Point(76, 26);
			licenseTypeLabel.Size = new Size(279, 13);
			licenseTypeLabel.Name = "ct";

			licenseKeyLabel.AutoSize = true;
			licenseKeyLabel.Location = new Point(16, 76);
			licenseKeyLabel.Name = "cF";
			licenseKeyLabel.Size = new Size(102, 13);

			activationLabel.AutoSize = true;
			activationLabel.Location = new Point(16, 54);
			activationLabel.Name = "lbLicenseActivation";
			activationLabel.Size = new Size(57, 13);
			activationLabel.TabIndex = 5;
			activationLabel.Text = ResourceManagerInstance().GetString(LicenseActivationText);

			documentationLink.AutoSize = true;
			documentationLink.Location = new Point(16, 26);
			documentationLink.Name = "cw";
			documentationLink.Size = new Size(119, 13);
			documentationLink.Text = ResourceManagerInstance().GetString(ProductDocumentationText);

			contactSupportLink.AutoSize = true;
			contactSupportLink.Location = new Point(16, 44);
			contactSupportLink.Name = "cH";
			contactSupportLink.Size = new Size(84, 13);
			contactSupportLink.Text = ResourceManagerInstance().GetString(ContactSupportText);

			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(396, 373);
			okButton.Margin = new Padding(3, 3, 6, 3);
			okButton.Name = "N";
			okButton.Size = new Size(76, 24);
			okButton.TabIndex = 5;
			okButton.Text = ResourceManagerInstance().GetString(OkText);
			okButton.UseVisualStyleBackColor = true;

			helpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			helpButton.Location = new Point(562, 373);
			helpButton.Margin = new Padding(3, 3, 6, 3);
			helpButton.Name = "s";
			helpButton.Size = new Size(76, 24);
			helpButton.TabIndex = 7;
			helpButton.Text = ResourceManagerInstance().GetString(HelpText);
			helpButton.UseVisualStyleBackColor = true;

			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(479, 373);
			cancelButton.Margin = new Padding(3, 3, 6, 3);
			cancelButton.Name = "q";
			cancelButton.Size = new Size(76, 24);
			cancelButton.TabIndex = 6;
			cancelButton.Text = ResourceManagerInstance().GetString(CancelText);
			cancelButton.UseVisualStyleBackColor = true;

			buyButton.Location = new Point(361, 21);
			buyButton.Name = "k";
			buyButton.Size = new Size(90, 23);
			buyButton.Text = ResourceManagerInstance().GetString(BuyText);
			buyButton.UseVisualStyleBackColor = true;

			activateButton.Location = new Point(361, 49);
			activateButton.Name = "X";
			activateButton.Size = new Size(90, 23);
			activateButton.Text = ResourceManagerInstance().GetString(ActivateText);
			activateButton.UseVisualStyleBackColor = true;

			trialActivateButton.Location = new Point(453, 49);
			trialActivateButton.Name = "P";
			trialActivateButton.Size = new Size(90, 23);
			trialActivateButton.Text = ResourceManagerInstance().GetString(TrialActivateText);
			trialActivateButton.UseVisualStyleBackColor = true;

			AcceptButton = okButton;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			ClientSize = new Size(554, 511);
			tabControl.Controls.Add(connectionTab);
			tabControl.Controls.Add(tablesTab);
			headerPanel.Controls.Add(logoPictureBox);
			bodyPanel.Controls.Add(tabControl);
			bodyPanel.Controls.Add(okButton);
			bodyPanel.Controls.Add(helpButton);
			bodyPanel.Controls.Add(cancelButton);
			Controls.Add(bodyPanel);
			Controls.Add(headerPanel);
			MinimumSize = new Size(660, 550);
			Name = "Lrr";
			ShowIcon = false;
			ShowInTaskbar = true;
			StartPosition = FormStartPosition.CenterParent;
			tabControl.ResumeLayout(false);
			headerPanel.ResumeLayout(false);
			bodyPanel.ResumeLayout(false);
			connectionTab.ResumeLayout(false);
			connectionTab.PerformLayout();
			licenseTab.ResumeLayout(false);
			licenseTab.PerformLayout();
			tablesTab.ResumeLayout(false);
			tablesTab.PerformLayout();
			productInfoGroup.ResumeLayout(false);
			productInfoGroup.PerformLayout();
			licenseInfoGroup.ResumeLayout(false);
			licenseInfoGroup.PerformLayout();
			technicalResourcesGroup.ResumeLayout(false);
			technicalResourcesGroup.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Returns the driver name, not the DSN; the typed DSN name comes from GetDsnNameText.
		/// </summary>
		public string GetDsnName()
		{
			string result = driverName;
			return result;
		}

		/// <summary>
		/// Creates the manager for the DSNConfigDlg resources on first call and returns the same
		/// instance afterwards.
		/// </summary>
		internal static ResourceManager ResourceManagerInstance()
		{
			if (resourceManager == null)
			{
				string fullManifestResourceName = "DSNConfigDlg";
				resourceManager = new ResourceManager(fullManifestResourceName, typeof(DsnConfigForm).Assembly);
			}
			ResourceManager result = resourceManager;
			return result;
		}

		/// <summary>
		/// Null or empty values come back unchanged. Otherwise ConnectionValueHelper.TryTransform
		/// may rewrite the value using key, which the save paths take from the key property in the
		/// connection string; if it declines, the original value is returned.
		/// </summary>
		public string ResolveValueWithDefault(string value, string key)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			if (ConnectionValueHelper.TryTransform(value, key, out var resolved))
			{
				return resolved;
			}
			return value;
		}

		/// <summary>
		/// Same pattern as ResolveValueWithDefault, but expands the value as a path through
		/// ConnectionValueHelper.TryExpandPath.
		/// </summary>
		public string ResolvePathValue(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			if (ConnectionValueHelper.TryExpandPath(value, out var resolved))
			{
				return resolved;
			}
			return value;
		}

		public string GetDsnNameText()
		{
			string result = dsnNameTextBox.Text;
			return result;
		}

		public string GetDriverMode()
		{
			string result = driverMode;
			return result;
		}

		public void SetDriverMode(string value)
		{
			driverMode = value;
		}

		/// <summary>
		/// Empty when OnLoad never created a builder; otherwise the grid's current string passed
		/// through DriverConnection.FormatConnectionString together with lastMessage.
		/// </summary>
		public string BuildConnectionString()
		{
			string result = ((connectionStringBuilder != null) ? DriverConnection.FormatConnectionString(connectionStringBuilder.ConnectionString, lastMessage) : string.Empty);
			return result;
		}

		public string GetConnectionStringResult()
		{
			string result = ((resultConnectionString != null) ? resultConnectionString : string.Empty);
			return result;
		}

		/// <summary>
		/// Edits an existing DSN; OnLoad reads it from the registry through LoadFromDsn. Like the
		/// other Configure methods, it must be called before the form loads.
		/// </summary>
		public void ConfigureFromDsnName(string driver, string dsn)
		{
			mode = DialogMode.DataSource;
			driverName = driver;
			dsnName = dsn;
		}

		/// <summary>
		/// LocalDriver mode parses the given string and leaves the name box enabled, so OK saves a
		/// new data source under the typed name.
		/// </summary>
		public void ConfigureLocalDriver(string driver, string connectionString)
		{
			mode = DialogMode.LocalDriver;
			driverName = driver;
			inputConnectionString = connectionString;
		}

		/// <summary>
		/// DriverOnly mode returns a connection string on OK and writes nothing to the registry.
		/// </summary>
		public void ConfigureDriverOnly(string driver, string connectionString)
		{
			mode = DialogMode.DriverOnly;
			driverName = driver;
			inputConnectionString = connectionString;
		}

		/// <summary>
		/// Preset mode loads values from preset settings and shows displayName in a disabled name
		/// box.
		/// </summary>
		public void ConfigureFromPreset(string driver, string dsn, string displayName)
		{
			mode = DialogMode.Preset;
			driverName = driver;
			dsnName = dsn;
			dsnDisplayName = displayName;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Captured before GetHelpFile runs, because GetHelpFile replaces an empty driverName;
			// the driver lookup further down therefore still sees the original empty value.
			string initialDriverName = driverName;
			// Without a help file, the Help button is removed and OK and Cancel move right by 83
			// pixels, the gap between their x positions: OK goes from 396 to 479 and Cancel from
			// 479 to 562, the spot the Help button held.
			if (string.IsNullOrEmpty(GetHelpFile()) && bodyPanel.Controls.IndexOf(helpButton) > -1)
			{
				bodyPanel.Controls.Remove(helpButton);
				int num = 83;
				okButton.Location += new Size(num, 0);
				cancelButton.Location += new Size(num, 0);
			}
			WindowNative.ShowWindow(Handle, 4);
			base.OnLoad(e);
			RegisterExplorerHandlers();
			Type type = ProductInfo.ConnectionStringBuilderType;
			if (type != null)
			{
				connectionStringBuilder = Activator.CreateInstance(type) as DbConnectionStringBuilder;
				// Hides the builder's raw ConnectionString entry, so the grid shows only the
				// individual properties.
				connectionStringBuilder.BrowsableConnectionString = false;
				propertyGrid.SetConnectionText(GetHierarchyData());
				switch (mode)
				{
					case DialogMode.DriverOnly:
						LoadFromConnectionString(inputConnectionString);
						okButton.Enabled = true;
						break;
					case DialogMode.LocalDriver:
						LoadFromConnectionString(inputConnectionString);
						dsnNameTextBox.Enabled = true;
						okButton.Enabled = true;
						break;
					case DialogMode.DataSource:
						LoadFromDsn(dsnName);
						okButton.Enabled = !string.IsNullOrEmpty(dsnNameTextBox.Text);
						break;
					case DialogMode.Preset:
						LoadFromPreset(dsnName);
						okButton.Enabled = !string.IsNullOrEmpty(dsnNameTextBox.Text);
						break;
				}
				// When no driver was given, it is resolved from DRIVER= or DSN= in the input
				// string, then from the DSN name alone: dsnName "Sales" is looked up as
				// "DSN=Sales" in the ODBC data sources settings.
				if ((mode == DialogMode.DriverOnly || mode == DialogMode.LocalDriver || mode == DialogMode.DataSource) && string.IsNullOrEmpty(initialDriverName))
				{
					string resolvedDriver = ResolveDriverName(inputConnectionString);
					if (string.IsNullOrEmpty(resolvedDriver) && !string.IsNullOrEmpty(dsnName))
					{
						resolvedDriver = ResolveDriverName("DSN=" + dsnName);
					}
					if (!string.IsNullOrEmpty(resolvedDriver))
					{
						driverName = resolvedDriver;
					}
				}
				Text = driverName + " " + ResourceManagerInstance().GetString(TitleText);
				if (connectionStringBuilder != null && !string.IsNullOrEmpty(connectionStringBuilder.ConnectionString))
				{
					try
					{
						// Fills an empty Remote Connector Location with a fixed subfolder of the
						// driver's install directory. Any failure, such as a builder that lacks
						// the key, is ignored.
						string remoteLocation = connectionStringBuilder["Remote Connector Location"] as string;
						if (string.IsNullOrEmpty(remoteLocation))
						{
							string installDir = GetInstallDirectory(driverName);
							if (!string.IsNullOrEmpty(installDir))
							{
								connectionStringBuilder["Remote Connector Location"] = Path.Combine(installDir, "QuickBooksRemoteConnector\\4.0");
							}
						}
					}
					catch
					{
					}
				}
				// Binding happens only after the builder holds its loaded values, so the grid
				// shows them from the start.
				ConnectionStringBinder.BindConnectionString(propertyGrid, connectionStringBuilder);
				propertyGrid.SetAdvancedView(ProductInfo.IsTrialBuild);
			}
			// Runs even without a builder, so the License tab and the header still get set up.
			LoadCustomPages();
			try
			{
				// Restores the saved bounds, clamped so the window fits on the current screen. On
				// a 1920x1080 screen, a saved position of 1800,50 at 660x550 has a maximum X of
				// 1920-660 = 1260, so X becomes 1260 and Y stays 50.
				int[] position = ReadDialogPosition(driverName, "DSNDialogPositions");
				if (position != null && position.Length == 4)
				{
					Size size = new Size(position[2], position[3]);
					Point point = new Point(position[0], position[1]);
					Rectangle screenBounds = Screen.FromControl(this).Bounds;
					Point minimum = new Point(0, 0);
					Point maximum = new Point(screenBounds.Width - size.Width, screenBounds.Height - size.Height);
					point.X = Math.Max(point.X, minimum.X);
					point.X = Math.Min(point.X, maximum.X);
					point.Y = Math.Max(point.Y, minimum.Y);
					point.Y = Math.Min(point.Y, maximum.Y);
					Location = point;
					Size = size;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Saves bounds as "Left,Top,Width,Height", for example "100,80,660,550", which
		/// ReadDialogPosition parses on the next open; then releases the shared connection.
		/// Failures in either step are ignored so the close always completes.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			try
			{
				SaveRegistryValue(driverName, "DSNDialogPositions", string.Format("{0},{1},{2},{3}", Left, Top, Width, Height));
			}
			catch
			{
			}
			try
			{
				connection?.Release();
			}
			catch
			{
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Looks under the vendor/driver key in HKLM, then the Wow6432Node mirror, and returns
		/// InstallDir. Returns null when neither key exists, when the value is not a string, or on
		/// any registry error.
		/// </summary>
		private static string GetInstallDirectory(string driver)
		{
			RegistryKey localMachine = Registry.LocalMachine;
			
			try
			{
				RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\" + ProductInfo.VendorName + "\\" + driver);
				if (registryKey == null)
				{
					registryKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.VendorName + "\\" + driver);
				}
				if (registryKey != null)
				{
					return registryKey.GetValue("InstallDir") as string;
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Needs a writable HKLM key; when neither the native nor the Wow6432Node key opens, or
		/// writing fails, nothing is stored and no error is shown.
		/// </summary>
		private static void SaveRegistryValue(string driver, string name, string value)
		{
			RegistryKey localMachine = Registry.LocalMachine;
			try
			{
				RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\" + ProductInfo.VendorName + "\\" + driver, writable: true);
				if (registryKey == null)
				{
					registryKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.VendorName + "\\" + driver, writable: true);
				}
				if (registryKey != null)
				{
					registryKey.SetValue(name, value);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same key search as GetInstallDirectory, but casts the named value to string and returns
		/// null on any failure.
		/// </summary>
		private static string ReadRegistryValue(string driver, string name)
		{
			RegistryKey localMachine = Registry.LocalMachine;
			
			try
			{
				RegistryKey registryKey = localMachine.OpenSubKey("SOFTWARE\\" + ProductInfo.VendorName + "\\" + driver, writable: false);
				if (registryKey == null)
				{
					registryKey = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.VendorName + "\\" + driver, writable: false);
				}
				if (registryKey != null)
				{
					return (string)registryKey.GetValue(name);
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Accepts only exactly four comma-separated parts, each trimmed and parsed with 0 as the
		/// fallback: "12, x,660,550" gives {12,0,660,550}, while "1,2,3" gives null.
		/// </summary>
		private static int[] ReadDialogPosition(string driver, string name)
		{
			string text = ReadRegistryValue(driver, name);
			if (!string.IsNullOrEmpty(text))
			{
				string[] array = text.Split(',');
				if (array.Length == 4)
				{
					return new int[4]
					{
						StringUtil2.ParseInt(array[0].Trim(), 0),
						StringUtil2.ParseInt(array[1].Trim(), 0),
						StringUtil2.ParseInt(array[2].Trim(), 0),
						StringUtil2.ParseInt(array[3].Trim(), 0)
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Blocks closing while DialogResult is None. OnOkClick sets None when saving or validation
		/// fails, which keeps the dialog open for correction.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (DialogResult == DialogResult.None)
			{
				e.Cancel = true;
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Reads the "odbc" entry of the HierarchyData resources and hands it to the property grid
		/// as its connection text.
		/// </summary>
		private string GetHierarchyData()
		{
			ResourceManager hierarchyResources = new ResourceManager("HierarchyData", typeof(DsnConfigForm).Assembly);
			string result = (string)hierarchyResources.GetObject("odbc");
			return result;
		}

		/// <summary>
		/// Reads the stored license key and asks LicenseStatus whether it is a server license;
		/// LoadCustomPages disables add-in pages when it is not.
		/// </summary>
		private bool HasServerLicense()
		{
			int expiration = 0;
			int flags = 0;
			string licenseKey = "";
			LicenseStatus.GetLicenseInfo(out licenseKey, out expiration, ref flags);
			bool result = LicenseStatus.IsServerLicense(licenseKey);
			return result;
		}

		/// <summary>
		/// Add-in pages come from the assembly named in the driver's Remoting setting. The path is
		/// forced into a "4.0" subfolder: "C:\R\Remote.dll" becomes "C:\R\4.0\Remote.dll", while
		/// "C:\R\4.0\Remote.dll" stays as is. Any failure to load the assembly is ignored. The
		/// License tab is added last, and only for non-OEM drivers.
		/// </summary>
		private void LoadCustomPages()
		{
			if (settingsReader.ReadSetting(driverName, "Remoting", "", out var remotingPath, DsnSettingsReader.DriverKey) > 0)
			{
				string directoryName = Path.GetDirectoryName(remotingPath);
				string fileName = Path.GetFileName(remotingPath);
				if (!directoryName.EndsWith("4.0"))
				{
					directoryName = Path.Combine(directoryName, "4.0");
				}

				remotingPath = Path.Combine(directoryName, fileName);
				tabControl.SuspendLayout();
				bool hasServerLicense = HasServerLicense();
				try
				{
					Assembly assembly = Assembly.LoadFile(remotingPath);
					// Only an assembly holding this specific entry type is searched; each of its
					// non-abstract types that implements the page interface becomes one numbered
					// tab.
					if (assembly.GetType("MelmeTro.ODBC.Remoting.Program") != null)
					{
						int num = 0;
						Type[] types = assembly.GetTypes();
						foreach (Type type in types)
						{
							if (type.IsAbstract || type.GetInterface("TorreDex.ICustomDSNPage") == null)
							{
								continue;
							}
							try
							{
								CustomDsnPage customPage = Activator.CreateInstance(type) as CustomDsnPage;
								TabPage tabPage = new TabPage();
								tabPage.BackColor = Color.Transparent;
								Control control = customPage.GetControl();
								control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
								tabPage.Location = new Point(4, 22);
								tabPage.Name = "custom_page_" + num++;
								tabPage.Padding = new Padding(3);
								tabPage.Size = new Size(618, 392);
								tabPage.TabIndex = 1;
								tabPage.Text = customPage.GetTitle();
								tabPage.UseVisualStyleBackColor = true;
								tabPage.Controls.Add(control);
								// Pages are attached to this form and, without a server license,
								// disabled with a message. Only pages that built without error are
								// added to the tab control and to customPages.
								customPage.Attach(this);
								if (!hasServerLicense)
								{
									customPage.Disable("A server license is required to enable {0}.");
								}
								tabControl.Controls.Add(tabPage);
								customPages.Add(customPage);
							}
							catch
							{
								MessageBox.Show("An add-in page can't be loaded.", "ODBC " + ResourceManagerInstance().GetString(TitleText));
							}
						}
					}
				}
				catch
				{
				}
				tabControl.ResumeLayout();
			}
			if (!IsOem(driverName))
			{
				tabControl.Controls.Add(licenseTab);
				UpdateLicenseInfo();
				buyButton.Click += new EventHandler(OnBuyClick);
				activateButton.Click += new EventHandler(OnActivateClick);
				trialActivateButton.Click += new EventHandler(OnTrialActivateClick);
			}
			UpdateHeaderVisibility();
		}

		/// <summary>
		/// An empty DSN name disables OK, so a nameless data source cannot be saved.
		/// </summary>
		private void OnDsnNameChanged(object sender, EventArgs args)
		{
			okButton.Enabled = !string.IsNullOrEmpty(dsnNameTextBox.Text);
		}

		/// <summary>
		/// Starts the test on a worker thread and shows the progress dialog modally until the
		/// worker closes it or the user cancels. On cancel, a still-running thread is aborted. An
		/// empty outcome, including the no-builder case, falls back to the invalid-configuration
		/// message.
		/// </summary>
		private void OnTestConnectionClick(object sender, EventArgs args)
		{
			string text = string.Empty;
			bool flag = false;
			if (connectionStringBuilder != null)
			{
				testConnectionButton.Enabled = false;
				Cursor = Cursors.WaitCursor;
				try
				{
					if (connectionStringBuilder.ConnectionString != null)
					{
						testDialog = new TestConnectionDialog(this);
						TestConnectionResult result = new TestConnectionResult();
						StartConnectionTest(result);
						if (testDialog.ShowDialog() == DialogResult.Cancel)
						{
							if (testThread != null && testThread.IsAlive)
							{
								testThread.Abort();
							}
							text = Resources2.Localize("The connection test was canceled.");
						}
						else
						{
							flag = result.GetSucceeded();
							if (flag)
							{
								text = Resources2.Localize("The connection test was successful.");
							}
							else
							{
								text = ((!string.IsNullOrEmpty(result.GetErrorText())) ? result.GetErrorText() : Resources2.Localize("Cannot connect to the server: invalid configuration."));
							}
						}
					}
				}
				finally
				{
					Cursor = Cursors.Default;
					testConnectionButton.Enabled = true;
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				text = Resources2.Localize("Cannot connect to the server: invalid configuration.");
			}
			MessageBox.Show(text, "ODBC " + ResourceManagerInstance().GetString(TitleText));
		}

		/// <summary>
		/// Captures the UI SynchronizationContext before starting the thread, so RunConnectionTest
		/// can run Configure on the UI thread; the thread is set to STA before Start, because the
		/// apartment cannot change after that.
		/// </summary>
		private void StartConnectionTest(TestConnectionResult result)
		{
			syncContext = SynchronizationContext.Current;
			testThread = new Thread(RunConnectionTest);
			testThread.SetApartmentState(ApartmentState.STA);
			testThread.Start(result);
		}

		/// <summary>
		/// Reads the form's controls through Send on the UI thread, then runs the test itself on
		/// the worker thread. If no context was captured, the result stays failed with empty error
		/// text, and the caller shows its invalid-configuration message. An abort cancels the
		/// driver call, and the test connection is always disconnected.
		/// </summary>
		private void RunConnectionTest(object state)
		{
			SynchronizationContext.SetSynchronizationContext(syncContext);
			string errorText = "";
			bool succeeded = false;
			TestConnectionResult result = (TestConnectionResult)state;
			DriverConnection testConnection = new DriverConnection(null);
			try
			{
				try
				{
					if (SynchronizationContext.Current != null)
					{
						SynchronizationContext.Current.Send(delegate
						{
							testConnection.Configure(GetDsnName(), GetDsnNameText(), connectionStringBuilder.ConnectionString);
						}, null);
						succeeded = testConnection.TestConnection(out errorText);
					}
					result.SetSucceeded(succeeded);
					result.SetErrorText(errorText);
					// Setting the dialog result closes the modal dialog, which lets
					// OnTestConnectionClick go on to read the result.
					testDialog.DialogResult = DialogResult.OK;
				}
				catch (ThreadAbortException)
				{
					if (testConnection != null)
					{
						try
						{
							testConnection.Cancel();
						}
						catch
						{
						}
					}
				}
				catch (Exception ex)
				{
					result.SetSucceeded(false);
					result.SetErrorText(ex.Message);
					testDialog.DialogResult = DialogResult.OK;
				}
			}
			finally
			{
				testConnection?.Disconnect();
			}
		}

		/// <summary>
		/// Shows a success message, or the error text returned by ResetConnection.
		/// </summary>
		private void OnResetClick(object sender, EventArgs args)
		{
			if (ResetConnection(out var errorText))
			{
				string message = Resources2.Localize("Reset connection successful.");
				MessageBox.Show(message, "ODBC " + ResourceManagerInstance().GetString(TitleText));
			}
			else
			{
				MessageBox.Show(errorText);
			}
		}

		/// <summary>
		/// Selecting the Tables tab adds the explorer on first use, opens or reopens the shared
		/// connection and refreshes the feature flags. Errors are shown, and the tab still opens.
		/// </summary>
		private void OnTabChanged(object sender, EventArgs args)
		{
			if (tabControl.SelectedTab == tablesTab)
			{
				if (!tablesTab.Controls.Contains(explorerControl))
				{
					tablesTab.Controls.Add(explorerControl);
				}
				try
				{
					GetConnection(true);
					UpdateExplorerFeatures();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "ODBC " + ResourceManagerInstance().GetString(TitleText));
				}
				explorerControl.Focus();
			}
		}

		private void OnPropertyValueChanged(object sender, EventArgs args)
		{
			propertiesChanged = true;
			// Also clears the explorer's cached tabs, so its lists reload against the new
			// settings.
			explorerControl.ResetCachedTabs();
		}

		/// <summary>
		/// Turns the dialog's column map into procedure parameters and runs the named create
		/// procedure on the shared connection. Driver metadata is refreshed only after success, so
		/// the explorer sees the new table. Without a builder, the result stays failed with a null
		/// error.
		/// </summary>
		private void OnCreateTable(object sender, CreateTableEventArgs args)
		{
			ParameterCollection parameters = new ParameterCollection();
			foreach (string columnName in args.GetColumns().Keys)
			{
				parameters.Add(new ParameterItem(columnName, args.GetColumns()[columnName]));
			}
			args.SetSucceeded(false);
			args.SetError(null);
			if (connectionStringBuilder != null)
			{
				lastProcedureName = args.GetProcedureName();
				args.SetSucceeded(GetConnection().ExecuteProcedure(args.GetProcedureName(), parameters, out var error, ref lastMessage));
				args.SetError(error);
			}
			if (args.GetSucceeded())
			{
				GetConnection().RefreshMetadata();
			}
		}

		/// <summary>
		/// Builds a CREATE VIEW whose target is the parsed view name and whose body is the SELECT
		/// parsed from the query. It renders the SQL for the session's dialect and executes it. Any
		/// exception becomes the args error; with no data connection, the result simply stays
		/// failed.
		/// </summary>
		private void OnCreateView(object sender, CreateViewEventArgs args)
		{
			try
			{
				args.SetSucceeded(false);
				args.SetError(null);
				DataConnection dataConnection = GetConnection().GetDataConnection();
				if (dataConnection == null)
				{
					return;
				}
				SessionHandle session = dataConnection.GetSession();
				ViewStatement statement = new ViewStatement(session);
				statement.SetCreate(true);
				statement.SetTarget(FilterBuilder.ParseName(args.GetViewName()).ToQualifiedName());
				statement.SetSelect(ResultMetadata.Parse(args.GetQuery()).GetStatement());
				SqlStatementWriter writer = SqlStatementWriter.Create(session);
				writer.Write(statement);
				string sql = writer.GetText();
				EvdeFenStatement command = dataConnection.CreateQueryBuilder().CreateStatement(dataConnection, 1, sql);
				command.Execute(null);
				createdViewName = args.GetViewName();
				args.SetSucceeded(true);
			}
			catch (Exception ex)
			{
				args.SetError(ex.Message);
			}
		}

		private void OnCancelClick(object sender, EventArgs args)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void OnHelpRequested(object sender, HelpEventArgs args)
		{
			OpenHelp("/html/pg_connectiono.htm");
		}

		private void OnHelpButtonClicked(object sender, CancelEventArgs args)
		{
			OpenHelp("/html/pg_connectiono.htm");
		}

		private void OnHelpClick(object sender, EventArgs args)
		{
			OpenHelp("/html/pg_connectiono.htm");
		}

		/// <summary>
		/// Reads the driver's Help setting and opens the file at the connection topic. When no file
		/// is configured or opening it fails, a message names the file, or a generic message is
		/// shown when there is no name. An empty driverName is replaced with the product name
		/// first.
		/// </summary>
		private void OpenHelp(string topic)
		{
			string helpFile = "";
			if (string.IsNullOrEmpty(driverName))
			{
				driverName = ProductInfo.ProductName;
			}
			if (settingsReader.ReadSetting(driverName, "Help", "", out helpFile, DsnSettingsReader.DriverKey) > 0 && !string.IsNullOrEmpty(helpFile))
			{
				try
				{
					if (!string.IsNullOrEmpty(topic))
					{
						Help.ShowHelp(this, helpFile, HelpNavigator.Topic, "/html/pg_connectiono.htm");
					}
					else
					{
						Help.ShowHelp(this, helpFile);
					}
					return;
				}
				catch
				{
				}
			}
			string text = Path.GetFileName(helpFile);
			if (string.IsNullOrEmpty(text))
			{
				MessageBox.Show(Resources2.Localize("The help file cannot be opened."));
			}
			else
			{
				string format = "The help file '{0}' cannot be opened.";
				object[] formatArgs = new object[1] { text };
				MessageBox.Show(Resources2.Localize(format, formatArgs));
			}
		}

		private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
		{
			// Opens the vendor website through the shell.
			Process.Start("www.evdefen.example");
		}

		private void OnDocumentationLinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
		{
			OpenHelp("/html/pg_connectiono.htm");
		}

		private void OnContactSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
		{
			// The support address is a localized resource, so each language can point somewhere
			// different.
			string fileName = ResourceManagerInstance().GetString(ContactSupportUrl);
			Process.Start(fileName);
		}

		private void OnBuyClick(object sender, EventArgs args)
		{
			// Builds the order page address from the site host and a product code, then opens it
			// in the shell.
			string fileName = string.Format("https://{0}/drivers/{1}/order/odbc/", "www.evdefen.example", "OTDK-U");
			Process.Start(fileName);
		}

		/// <summary>
		/// Runs SYS_ACTIVATELICENSE, which writes a .lic file to the temp folder, then installs
		/// that file in the first place that works: a REG IMPORT, the user profile's dot-folder,
		/// then the assembly's folder. Each failure appends to the error, and all three failing
		/// shows the combined text. The temp file is deleted in every case.
		/// </summary>
		private void OnActivateClick(object sender, EventArgs args)
		{
			if (StringUtil2.IsEmpty(productKeyTextBox.Text))
			{
				MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			string tempPath = Path.GetTempPath();
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			string directoryName = Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
			string filename = DriverConfig.DriverClassName + ".lic";
			string path = Path.Combine(tempPath, filename);
			// The folder is the lower-cased publisher with a leading dot: a publisher of "Foo"
			// gives "<profile>\.foo\<DriverClassName>.lic".
			string filename2 = Path.Combine(folderPath, "." + ProductInfo.Publisher.ToLower(), filename);
			string path2 = Path.Combine(directoryName, filename);
			DriverConnection licenseConnection = new DriverConnection(null);
			try
			{
				ParameterCollection parameters = new ParameterCollection();
				parameters.Add(new ParameterItem("ProductKey", productKeyTextBox.Text));
				parameters.Add(new ParameterItem("FileLocation", tempPath));
				// Opens with fixed options instead of the edited grid string, so activation does
				// not depend on the property values.
				licenseConnection.Open("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", GetDsnNameText());
				if (!licenseConnection.ExecuteProcedure("SYS_ACTIVATELICENSE", parameters, out var error, ref lastMessage))
				{
					throw new Exception(error);
				}
				try
				{
					Process process = new Process();

					try
					{
						process.StartInfo.FileName = "REG";
						process.StartInfo.Arguments = "IMPORT \"" + path + "\"";
						process.StartInfo.RedirectStandardError = true;
						process.StartInfo.UseShellExecute = false;
						process.Start();
						process.WaitForExit();
						if (process.ExitCode == 0)
						{
							UpdateLicenseInfo();
							return;
						}
						// Overwrites the procedure's error message, so the combined text starts
						// with the registry step's failure.
						error = $"Error1: install into regedit failed, {process.StandardError.ReadToEnd()}\n";
					}
					finally
					{
						if (process != null)
						{
							process.Dispose();
						}
					}
				}
				catch (Exception ex2)
				{
					error = $"Error1: install into regedit failed, {ex2.Message}\n";
				}

				try
				{
					string text = Path.GetDirectoryName(filename2);
					if (!StringUtil2.Exists(text))
					{
						StringUtil2.CreateDirectory(text);
					}
					StringUtil2.CopyFile(path, filename2, true);
					UpdateLicenseInfo();
					return;
				}
				catch (Exception ex3)
				{
					error += $"Error2: install into user home failed, {ex3.Message}\n";
				}

				try
				{
					StringUtil2.CopyFile(path, path2, true);
					UpdateLicenseInfo();
					return;
				}
				catch (Exception ex4)
				{
					error += $"Error3: install into driver path failed, {ex4.Message}\n";
				}
				throw new Exception(error);
			}
			catch (Exception ex5)
			{
				MessageBox.Show(ex5.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				try
				{
					licenseConnection.Disconnect();
				}
				catch
				{
				}
				if (StringUtil2.Exists(path))
				{
					try
					{
						StringUtil2.DeleteFile(path);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Locks the license controls while a trial activation runs.
		/// </summary>
		private void SetLicenseControlsEnabled(bool enabled)
		{
			buyButton.Enabled = enabled;
			activateButton.Enabled = enabled;
			trialActivateButton.Enabled = enabled;
			productKeyTextBox.Enabled = enabled;
		}

		/// <summary>
		/// Stored user info with at least a name and an email installs the trial at once; otherwise
		/// a form asks for them and calls InstallTrialLicense when submitted. InstallTrialLicense
		/// sets the payload's activated flag on every failure path, so a true flag here selects the
		/// failure message.
		/// </summary>
		private void OnTrialActivateClick(object sender, EventArgs args)
		{
			SetLicenseControlsEnabled(false);
			string[] array = OdbcDsnRegistry.ReadUserInfo();
			if (array == null || array.Length < 2)
			{
				TrialLicenseForm trialForm = new TrialLicenseForm(this);
				trialForm.AddActivatedHandler(new TrialLicenseForm.ActivateHandler(InstallTrialLicense));
				trialForm.ShowDialog();
			}
			else
			{
				TrialLicense trialLicense = new TrialLicense(array[0], array[1]);
				ResultArgs<TrialLicense> resultArgs = new ResultArgs<TrialLicense>(trialLicense);
				InstallTrialLicense(resultArgs);
				if (resultArgs.GetPayload().IsActivated())
				{
					MessageBox.Show("Activated trial license failed.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show("Activated trial license successfully.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			SetLicenseControlsEnabled(true);
		}

		/// <summary>
		/// Same install sequence as OnActivateClick, using SYS_INSTALLTRIALLICENSE with name and
		/// email. It marks failure through the payload flag and keeps the driver message in a local
		/// variable instead of lastMessage.
		/// </summary>
		private void InstallTrialLicense(ResultArgs<TrialLicense> resultArgs)
		{
			string name = resultArgs.GetPayload().GetName();
			string email = resultArgs.GetPayload().GetEmail();
			string tempPath = Path.GetTempPath();
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			string directoryName = Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
			string filename = DriverConfig.DriverClassName + ".lic";
			string path = Path.Combine(tempPath, filename);
			string filename2 = Path.Combine(folderPath, "." + ProductInfo.Publisher.ToLower(), filename);
			string path2 = Path.Combine(directoryName, filename);
			DriverConnection licenseConnection = new DriverConnection(null);
			try
			{
				ParameterCollection parameters = new ParameterCollection();
				parameters.Add(new ParameterItem("Name", name));
				parameters.Add(new ParameterItem("Email", email));
				parameters.Add(new ParameterItem("FileLocation", tempPath));
				licenseConnection.Open("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", GetDsnNameText());
				string message = string.Empty;
				if (!licenseConnection.ExecuteProcedure("SYS_INSTALLTRIALLICENSE", parameters, out var error, ref message))
				{
					resultArgs.GetPayload().SetActivated(true);
					throw new Exception(error);
				}
				try
				{
					Process process = new Process();

					try
					{
						process.StartInfo.FileName = "REG";
						process.StartInfo.Arguments = "IMPORT \"" + path + "\"";
						process.StartInfo.RedirectStandardError = true;
						process.StartInfo.UseShellExecute = false;
						process.Start();
						process.WaitForExit();
						if (process.ExitCode == 0)
						{
							UpdateLicenseInfo();
							return;
						}
						error = $"Error1: install into regedit failed, {process.StandardError.ReadToEnd()}\n";
					}
					finally
					{
						if (process != null)
						{
							process.Dispose();
						}
					}
				}
				catch (Exception ex)
				{
					error = $"Error1: install into regedit failed, {ex.Message}\n";
				}
				try
				{
					string text = Path.GetDirectoryName(filename2);
					if (!StringUtil2.Exists(text))
					{
						StringUtil2.CreateDirectory(text);
					}
					StringUtil2.CopyFile(path, filename2, true);
					UpdateLicenseInfo();
					return;
				}
				catch (Exception ex2)
				{
					error += $"Error2: install into user home failed, {ex2.Message}\n";
				}
				try
				{
					StringUtil2.CopyFile(path, path2, true);
					UpdateLicenseInfo();
					return;
				}
				catch (Exception ex3)
				{
					error += $"Error3: install into driver path failed, {ex3.Message}\n";
				}
				resultArgs.GetPayload().SetActivated(true);
				throw new Exception(error);
			}
			catch (Exception ex4)
			{
				resultArgs.GetPayload().SetActivated(true);
				MessageBox.Show(ex4.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				try
				{
					licenseConnection.Disconnect();
				}
				catch
				{
				}
				if (StringUtil2.Exists(path))
				{
					try
					{
						StringUtil2.DeleteFile(path);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// DriverOnly and Preset build resultConnectionString; DataSource and LocalDriver write the
		/// registry. Any other mode fails. After success, each add-in page validates in turn and
		/// the first refusal stops the loop. Failure sets DialogResult None, which OnClosing uses
		/// to keep the form open.
		/// </summary>
		private void OnOkClick(object sender, EventArgs args)
		{
			bool flag = true;
			switch (mode)
			{
				case DialogMode.DriverOnly:
					flag = BuildResultConnectionString();
					break;
				case DialogMode.DataSource:
				case DialogMode.LocalDriver:
					flag = SaveDataSource();
					break;
				case DialogMode.Preset:
					flag = BuildResultConnectionString();
					break;
				default:
					flag = false;
					break;
			}
			if (flag)
			{
				foreach (CustomDsnPage item in customPages)
				{
					if (!item.Validate(mode))
					{
						flag = false;
						break;
					}
				}
			}
			if (flag)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// The explorer always receives a list: it is empty when the lookup throws, and otherwise
		/// each row's first four fields become one table entry.
		/// </summary>
		private void LoadTables(ServiceCall<SchemaInfo, TableInfo2> call)
		{
			List<string[]> list = null;
			try
			{
				list = GetConnection().GetTables(ref lastMessage);
			}
			catch
			{
			}
			finally
			{
				call.SetResults(new List<TableInfo2>());
				if (list != null)
				{
					foreach (string[] item in list)
					{
						call.GetResults().Add(new TableInfo2(item[0], item[1], item[2], item[3]));
					}
				}
			}
		}

		/// <summary>
		/// A table without a name produces an empty result and no driver call. Lookup errors go to
		/// the call's error, and each row needs six fields.
		/// </summary>
		private void LoadTableColumns(ServiceCall<TableInfo2, ColumnInfo3> call)
		{
			TableInfo2 table = call.GetInput();
			string catalog = table.GetCatalog();
			string schema = table.GetSchema();
			string name = table.GetName();
			call.SetResults(new List<ColumnInfo3>());
			List<string[]> list = null;
			try
			{
				if (!string.IsNullOrEmpty(name))
				{
					list = GetConnection().GetColumns(catalog, schema, name, ref lastMessage);
				}
			}
			catch (Exception ex)
			{
				call.SetError(ex.Message);
			}
			finally
			{
				if (list != null)
				{
					foreach (string[] item in list)
					{
						call.GetResults().Add(new ColumnInfo3(item[0], item[1], item[2], item[3], item[4], item[5]));
					}
				}
			}
		}

		/// <summary>
		/// Unlike the column loaders, errors here are swallowed, leaving an empty list; each row's
		/// first three fields form a view entry.
		/// </summary>
		private void LoadViews(ServiceCall<NamedItem, ViewInfo> call)
		{
			List<string[]> list = null;
			try
			{
				list = GetConnection().GetViews(ref lastMessage);
			}
			catch
			{
			}
			call.SetResults(new List<ViewInfo>());
			if (list != null)
			{
				foreach (string[] item in list)
				{
					call.GetResults().Add(new ViewInfo(item[0], item[1], item[2]));
				}
			}
		}

		/// <summary>
		/// Same as LoadTableColumns, but takes its catalog, schema and name from a view.
		/// </summary>
		private void LoadViewColumns(ServiceCall<ViewInfo, ColumnInfo3> call)
		{
			ViewInfo view = call.GetInput();
			string catalog = view.GetCatalog();
			string schema = view.GetSchema();
			string name = view.GetName();
			call.SetResults(new List<ColumnInfo3>());
			List<string[]> list = null;
			try
			{
				if (!string.IsNullOrEmpty(name))
				{
					list = GetConnection().GetColumns(catalog, schema, name, ref lastMessage);
				}
			}
			catch (Exception ex)
			{
				call.SetError(ex.Message);
			}
			finally
			{
				if (list != null)
				{
					foreach (string[] item in list)
					{
						call.GetResults().Add(new ColumnInfo3(item[0], item[1], item[2], item[3], item[4], item[5]));
					}
				}
			}
		}

		/// <summary>
		/// Fills the dialog with every table definition in the chosen catalog and schema that
		/// converts without returning null. The dialog is shown only when at least one was added.
		/// On OK, the reported name is the last procedure OnCreateTable ran. The handler is removed
		/// in finally, so the dialog cannot keep the form alive.
		/// </summary>
		private void CreateTable(ActionCall<SchemaInfo, ActionResult> call)
		{
			SchemaInfo schemaInfo = call.GetInput();
			string catalog = schemaInfo.GetCatalog();
			string schema = schemaInfo.GetSchema();
			CreateTableDialog dialog = new CreateTableDialog();
			try
			{
				dialog.AddCreateRequestedHandler(OnCreateTable);
				bool hasTables = false;
				DriverConnection driverConnection = GetConnection();
				List<DataTable> list = driverConnection.GetTableDefinitions(catalog, schema);
				foreach (DataTable dataTable in list)
				{
					if (dataTable == null)
					{
						continue;
					}
					TableDefinition definition = TableDefinition.FromDataTable(driverName, dataTable);
					if (definition == null)
					{
						continue;
					}
					hasTables = true;
					dialog.AddTable(definition);
				}
				if (hasTables && dialog.ShowDialog() == DialogResult.OK)
				{
					ActionResult result = new ActionResult();
					result.SetSucceeded(true);
					result.SetName(lastProcedureName);
					call.SetResult(result);
				}
			}
			finally
			{
				dialog.RemoveCreateRequestedHandler(OnCreateTable);
			}
		}

		/// <summary>
		/// Reports success only when the dialog closes with OK, naming the view that OnCreateView
		/// last created.
		/// </summary>
		private void CreateView(ActionCall<NamedItem, ActionResult> call)
		{
			CreateViewDialog dialog = new CreateViewDialog();
			dialog.AddCreateRequestedHandler(OnCreateView);
			try
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					ActionResult result = new ActionResult();
					result.SetSucceeded(true);
					result.SetName(createdViewName);
					call.SetResult(result);
				}
			}
			finally
			{
				dialog.RemoveCreateRequestedHandler(OnCreateView);
			}
		}

		/// <summary>
		/// Quotes each non-empty part with the provider's identifier quotes, which default to
		/// double quotes: catalog "main", an empty schema and table "Orders" give SELECT * FROM
		/// "main"."Orders".
		/// </summary>
		private string BuildSelectStatement(TableInfo2 table)
		{
			String quotePrefix = ProviderSettings.Properties.GetString(ConfigOption.IdentifierQuotePrefix, "\"");
			String quoteSuffix = ProviderSettings.Properties.GetString(ConfigOption.IdentifierQuoteSuffix, "\"");
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("SELECT * FROM ");
			if (!StringUtil2.IsEmpty(table.GetCatalog()))
			{
				stringBuilder.Append(quotePrefix).Append(table.GetCatalog()).Append(quoteSuffix)
					.Append(".");
			}
			if (!StringUtil2.IsEmpty(table.GetSchema()))
			{
				stringBuilder.Append(quotePrefix).Append(table.GetSchema()).Append(quoteSuffix)
					.Append(".");
			}
			stringBuilder.Append(quotePrefix).Append(table.GetName()).Append(quoteSuffix);
			string result = stringBuilder.ToString();
			return result;
		}

		/// <summary>
		/// Rewrites the SQL with a row limit, runs it, copies the column metadata into the request
		/// as strings (size 255 becomes "255", a key flag becomes "True"), and reads at most
		/// maxRows rows. Errors go to the call, and the result is always closed.
		/// </summary>
		private void ExecuteQuery(ServiceCall<QueryRequest, global::QueryResult> call)
		{
			QueryRequest request = call.GetInput();
			string sql = request.GetQuery();
			int maxRows = request.GetMaxRows();
			request.SetColumns(new List<ColumnInfo3>());
			call.SetResults(new List<global::QueryResult>());
			QueryResult queryResult = null;
			try
			{
				DriverConnection driverConnection = GetConnection();
				sql = LimitQuery(driverConnection.GetDataConnection(), sql, maxRows);
				queryResult = driverConnection.ExecuteQuery(sql);
				ColumnInfo[] columns = queryResult.GetColumns();
				for (int i = 0; i < columns.Length; i++)
				{
					request.GetColumns().Add(new ColumnInfo3(columns[i].GetName(), columns[i].GetTypeName(), "" + columns[i].GetSize(), "" + columns[i].IsKey(), "" + columns[i].IsReadOnly(), columns[i].GetDescription()));
				}
				// The loop also stops at maxRows, so the cap holds even when LimitQuery passes SQL
				// through unchanged.
				for (int row = 0; queryResult.Read() && row < maxRows; row++)
				{
					object[] values = new object[columns.Length];
					for (int i = 0; i < columns.Length; i++)
					{
						values[i] = queryResult.GetValue(i, 16);
					}
					call.GetResults().Add(new global::QueryResult(values));
				}
			}
			catch (Exception ex)
			{
				call.SetError(ex.Message);
			}
			finally
			{
				if (queryResult != null)
				{
					queryResult.Close();
				}
			}
		}

		/// <summary>
		/// Parses the SQL in the session's dialect. A SELECT is wrapped as a subquery aliased q,
		/// with one key column entry and a numeric limit (maxRows 100 gives the literal "100"). A
		/// parse error is rethrown unless the connection allows passthrough, in which case the
		/// original SQL is returned. A parse with no error that is not a SELECT throws the
		/// localized rebuild message.
		/// </summary>
		private string LimitQuery(DataConnection dataConnection, string sql, int maxRows)
		{
			SessionHandle session = dataConnection.GetSession();
			ResultMetadata metadata = ResultMetadata.Analyze(sql, session);
			if (metadata.GetKind() == ColumnKind.Select && metadata.GetStatement() != null)
			{
				SqlTableSchema limited = new SqlTableSchema(session);
				FilterBuilder source = FilterBuilder.FromStatement(metadata.GetStatement()).WithAlias("q").ToReference();
				limited.SetTarget(source);
				ColumnCollection<ColumnEntry> columns = new ColumnCollection<ColumnEntry>();
				columns.Add(new KeyColumnInfo());
				limited.SetColumns(columns);
				limited.SetLimit(new ColumnSpec(LiteralKind.Number, "" + maxRows));
				SqlStatementWriter writer = SqlStatementWriter.Create(session);
				writer.Write(limited);
				sql = writer.GetText();
			}
			else
			{
				if (metadata.GetError() != null)
				{
					if (!dataConnection.IsQueryPassthrough())
					{
						throw metadata.GetError();
					}
				}
				else
				{
					throw new Exception(ResourceManagerInstance().GetString(RebuildSqlErrorText));
				}
			}
			return sql;
		}

		/// <summary>
		/// Reading with a null key returns the DSN's key names separated by '\0'. Only names
		/// matching a builder display name are kept, under that display name, and empty values are
		/// dropped. The builder is replaced only when at least one value was found. Returns the
		/// builder's string, or empty when the builder, driver or DSN is missing.
		/// </summary>
		private string LoadFromDsn(string dsn)
		{
			// Shows the dsnName field while reading from the dsn argument; callers pass dsnName,
			// so both are the same.
			dsnNameTextBox.Text = dsnName;
			dsnNameTextBox.Enabled = true;
			if (connectionStringBuilder != null && !string.IsNullOrEmpty(driverName) && !string.IsNullOrEmpty(dsnName))
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				settingsReader.ReadSetting(dsn, null, "", out var keyList, DsnSettingsReader.DataSourceKey);
				if (!string.IsNullOrEmpty(keyList))
				{
					string[] array = keyList.Split('\0');
					string[] array2 = array;
					for (int num = 0; num < array2.Length; num++)
					{
						string key = array2[num];
						if (!TryGetDisplayName(key, out var displayName))
						{
							continue;
						}
						settingsReader.ReadSetting(dsn, key, "", out var value, DsnSettingsReader.DataSourceKey);
						if (ConnectionValueHelper.NeedsResolution(value))
						{
							value = ResolvePathValue(value);
						}
						if (!string.IsNullOrEmpty(value))
						{
							builder.Add(displayName, value);
						}
					}
				}
				if (builder.Count > 0)
				{
					connectionStringBuilder.ConnectionString = builder.ConnectionString;
				}
				dsnLoaded = true;
				return connectionStringBuilder.ConnectionString;
			}
			return string.Empty;
		}
		/// <summary>
		/// Reuses the shared connection without opening it. When no data connection exists, it
		/// opens a temporary one with fixed options and releases that in finally. Returns false
		/// with the exception message on error.
		/// </summary>
		private bool ResetConnection(out string errorText)
		{
			lastMessage = "";
			errorText = null;
			DriverConnection driverConnection = GetConnection(false);
			DriverConnection temporaryConnection = null;
			try
			{
				if (driverConnection == null || driverConnection.GetDataConnection() == null)
				{
					driverConnection = new DriverConnection(null);
					driverConnection.Open("other=TransportConnectOnOpen=false;", GetDsnNameText());
					temporaryConnection = driverConnection;
				}
				return driverConnection.Reset(out errorText);
			}
			catch (Exception ex)
			{
				errorText = ex.Message;
			}
			finally
			{
				temporaryConnection?.Release();
			}
			return false;
		}

		/// <summary>
		/// Like LoadFromDsn, but preset keys are ';'-separated and read from the preset's ODBC
		/// section.
		/// </summary>
		private void LoadFromPreset(string dsn)
		{
			dsnNameTextBox.Text = dsnDisplayName;
			dsnNameTextBox.Enabled = false;
			if (connectionStringBuilder != null && !string.IsNullOrEmpty(driverName) && !string.IsNullOrEmpty(dsnName))
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				settingsReader.ReadPresetSetting(dsnName, "ODBC", null, out var keyList);
				if (!string.IsNullOrEmpty(keyList))
				{
					string[] array = keyList.Split(';');
					string[] array2 = array;
					for (int num = 0; num < array2.Length; num++)
					{
						string key = array2[num];
						if (!TryGetDisplayName(key, out var displayName))
						{
							continue;
						}
						settingsReader.ReadPresetSetting(dsnName, "ODBC", key, out var value);
						if (ConnectionValueHelper.NeedsResolution(value))
						{
							value = ResolvePathValue(value);
						}
						if (!string.IsNullOrEmpty(value))
						{
							builder.Add(displayName, value);
						}
					}
				}
				if (builder.Count > 0)
				{
					connectionStringBuilder.ConnectionString = builder.ConnectionString;
				}
				dsnLoaded = true;
			}
		}

		/// <summary>
		/// Scans the builder type's properties for the first DisplayName that matches
		/// case-insensitively: key "user" matches a property shown as "User" and yields "User",
		/// which keeps grid names canonical.
		/// </summary>
		private static bool TryGetDisplayName(string key, out string displayName)
		{
			displayName = "";
			PropertyInfo[] properties = ProductInfo.ConnectionStringBuilderType.GetProperties();
			foreach (PropertyInfo property in properties)
			{
				if (property.GetCustomAttributes(typeof(DisplayNameAttribute), true) is DisplayNameAttribute[] array && array.Length > 0 && StringUtil2.EqualsIgnoreCase(key, array[0].DisplayName))
				{
					displayName = array[0].DisplayName;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A stale open connection is dropped only when open is true, and the flag is cleared only
		/// then. If nothing was open, the flag stays set, but the next open already reads the
		/// current string. With open false, the connection may be returned unopened.
		/// </summary>
		private DriverConnection GetConnection(bool open = true)
		{
			if (connection == null)
			{
				connection = new DriverConnection(null);
			}
			if (propertiesChanged && connection.GetDataConnection() != null && connection.GetDataConnection().IsOpen() && open)
			{
				connection.Disconnect();
				propertiesChanged = false;
			}
			if ((connection.GetDataConnection() == null || !connection.GetDataConnection().IsOpen()) && open)
			{
				connection.Open(connectionStringBuilder.ConnectionString, GetDsnNameText());
			}
			return connection;
		}

		/// <summary>
		/// True as soon as any procedure named in the CreateTableProcedures option exists in the
		/// current catalog and schema; false when no data connection exists.
		/// </summary>
		private bool HasCreateProcedures()
		{
			DriverConnection driverConnection = GetConnection();
			if (driverConnection.GetDataConnection() != null)
			{
				string[] array = driverConnection.GetDataConnection().GetStringArrayOption(ConfigOption.CreateTableProcedures);
				string[] array2 = array;
				foreach (string procedureName in array2)
				{
					ProcedureInfo[] procedures;
					if ((procedures = driverConnection.GetDataConnection().FindProcedures(driverConnection.GetCatalog(), driverConnection.GetSchema(), StringUtil2.NormalizeName(procedureName))) != null && procedures.Length > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A true RealDB setting always disables view creation. Otherwise the open connection's
		/// Location setting is used, or the driver's DefaultLocation when no data connection
		/// exists.
		/// </summary>
		private bool HasLocation()
		{
			if (StringUtil2.ParseBool(DriverConfig.GetSettingValue("RealDB"), false))
			{
				return false;
			}
			DriverConnection driverConnection = GetConnection();
			string location;
			if (driverConnection.GetDataConnection() != null)
			{
				location = driverConnection.GetDataConnection().GetSetting("Location");
			}
			else
			{
				location = DriverConfig.GetSettingValue("DefaultLocation");
			}
			return !StringUtil2.IsEmpty(location);
		}

		/// <summary>
		/// When the input holds a dsn key, the DSN's saved values are loaded, and any key present
		/// in the input overrides the saved value. Input "DSN=Sales;User=bob" over a saved
		/// "User=alice;Timeout=30" gives "User=bob;Timeout=30". Input keys absent from the DSN are
		/// not carried over. Without a dsn key, the string is used as is.
		/// </summary>
		private void LoadFromConnectionString(string connectionString)
		{
			dsnNameTextBox.Text = "";
			dsnNameTextBox.Enabled = false;
			string text = string.Empty;
			ParameterSet parsed = ConfigReader.Parse(connectionString);
			if (parsed.ContainsKey("dsn"))
			{
				text = parsed.GetValue("dsn") as string;
			}
			if (!StringUtil2.IsEmpty(text))
			{
				dsnName = text;
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				// LoadFromDsn puts the DSN name back in the name box and enables it, overriding
				// the clearing above.
				ConnectionStringParser parser = new ConnectionStringParser(LoadFromDsn(dsnName));
				ConnectionStringPair pair = parser.Next();
				while (pair != null)
				{
					if (pair.Key != null && parsed.ContainsKey(pair.Key.ToLower()))
					{
						builder.Add(pair.Key, parsed.GetValue(pair.Key.ToLower()));
					}
					else
					{
						builder.Add(pair.Key, pair.Value);
					}
					pair = parser.Next();
				}
				connectionStringBuilder.ConnectionString = builder.ConnectionString;
			}
			else if (connectionStringBuilder != null && !string.IsNullOrEmpty(connectionString))
			{
				connectionStringBuilder.ConnectionString = connectionString;
			}
		}

		/// <summary>
		/// In AUTO mode, writes a user DSN in the 32-bit and/or 64-bit scope where the driver is
		/// registered, plus a system DSN named with the " Sys" suffix. Both writes always run
		/// before the results are combined. In any other mode, one DSN is written in the scope
		/// taken from the configured mode.
		/// </summary>
		private bool SaveDataSource()
		{
			if ("AUTO".Equals(driverMode))
			{
				RegistryKey nativeKey = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + driverName);
				RegistryKey wow64Key = Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + driverName);
				DataSourceScope scope = DataSourceScope.None;
				if (wow64Key != null)
				{
					scope |= DataSourceScope.User32;
				}
				if (nativeKey != null)
				{
					scope |= DataSourceScope.User64;
				}
				string name = dsnNameTextBox.Text;
				bool saved = CreateDataSource(name, scope);
				DataSourceScope systemScope = DataSourceScope.None;
				if (wow64Key != null)
				{
					systemScope |= DataSourceScope.System32;
				}
				if (nativeKey != null)
				{
					systemScope |= DataSourceScope.System64;
				}
				string systemName = ((name.EndsWith(SourceSuffix) ? name.Substring(0, name.Length - SourceSuffix.Length) : name) + SysSuffix);
				bool systemSaved = CreateDataSource(systemName, systemScope);
				return saved && systemSaved;
			}
			return CreateDataSource(dsnNameTextBox.Text, OdbcDsnRegistry.GetScopeFromConfigMode());
		}

		/// <summary>
		/// Appends each add-in page's string to the grid's string, then finds the key value: first
		/// from the key property, then from the alternate key property, then inside the nested
		/// OTHER value. Protected properties are transformed with that key before each trimmed
		/// value is written to the scope.
		/// </summary>
		private void WriteDataSourceValues(string name, DataSourceScope scope)
		{
			StringBuilder stringBuilder = new StringBuilder(connectionStringBuilder.ConnectionString);
			foreach (CustomDsnPage item in customPages)
			{
				if (!string.IsNullOrEmpty(item.GetConnectionString()))
				{
					stringBuilder.Append(";").Append(item.GetConnectionString());
				}
			}
			string text = FindValue(stringBuilder.ToString(), DriverPropertyNames.KeyProperty);
			if (string.IsNullOrEmpty(text))
			{
				text = FindValue(stringBuilder.ToString(), DriverPropertyNames.AlternateKeyProperty);
			}
			if (string.IsNullOrEmpty(text))
			{
				string other = FindValue(stringBuilder.ToString(), "OTHER");
				try
				{
					text = FindValue(other, DriverPropertyNames.KeyProperty);
					if (string.IsNullOrEmpty(text))
					{
						text = FindValue(other, DriverPropertyNames.AlternateKeyProperty);
					}
				}
				catch (Exception)
				{
				}
			}
			DataConnection dummyConnection = new DummyConnection("dummy");
			ParameterSet parsed = ConfigReader.Parse(stringBuilder.ToString());
			IBoxedSource keys = parsed.GetKeys();
			while (keys.HasValue())
			{
				string key = keys.GetBoxed() as string;
				if (string.IsNullOrEmpty(key))
				{
					continue;
				}
				string value = parsed.GetValue(key) as string;
				if (value != null)
				{
					value = value.Trim();
				}
				if (ConnectionValueHelper.IsProtectedProperty(dummyConnection, key))
				{
					value = ResolveValueWithDefault(value, text);
				}
				OdbcDsnRegistry.SetValueInScope(scope, name, key, value);
			}
		}

		/// <summary>
		/// Registers the DSN and its driver first; if that throws, the user sees the error and
		/// nothing else is written. Existing values are cleared before writing, so properties
		/// removed in the grid do not remain.
		/// </summary>
		private bool CreateDataSource(string name, DataSourceScope scope)
		{
			try
			{
				OdbcDsnRegistry.WriteDataSource(scope, name, driverName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			OdbcDsnRegistry.ClearDataSource(scope, name);
			WriteDataSourceValues(name, scope);
			return true;
		}

		/// <summary>
		/// Same merge and protected-value handling as WriteDataSourceValues, but into a fresh
		/// builder whose formatted string becomes resultConnectionString. Returns false only when
		/// the builder type does not create a DbConnectionStringBuilder.
		/// </summary>
		private bool BuildResultConnectionString()
		{
			resultConnectionString = null;

			if (Activator.CreateInstance(ProductInfo.ConnectionStringBuilderType) is DbConnectionStringBuilder builder)
			{
				StringBuilder stringBuilder = new StringBuilder(connectionStringBuilder.ConnectionString);
				foreach (CustomDsnPage item in customPages)
				{
					if (!string.IsNullOrEmpty(item.GetConnectionString()))
					{
						stringBuilder.Append(";").Append(item.GetConnectionString());
					}
				}
				string text = FindValue(stringBuilder.ToString(), DriverPropertyNames.KeyProperty);
				if (string.IsNullOrEmpty(text))
				{
					text = FindValue(stringBuilder.ToString(), DriverPropertyNames.AlternateKeyProperty);
				}
				if (string.IsNullOrEmpty(text))
				{
					string other = FindValue(stringBuilder.ToString(), "OTHER");
					text = FindValue(other, DriverPropertyNames.KeyProperty);
					if (string.IsNullOrEmpty(text))
					{
						text = FindValue(other, DriverPropertyNames.AlternateKeyProperty);
					}
				}
				DataConnection dummyConnection = new DummyConnection("dummy");
				ParameterSet parsed = ConfigReader.Parse(stringBuilder.ToString());
				IBoxedSource keys = parsed.GetKeys();
				while (keys.HasValue())
				{
					string key = keys.GetBoxed() as string;
					if (string.IsNullOrEmpty(key))
					{
						continue;
					}
					string value = parsed.GetValue(key) as string;
					if (value != null)
					{
						value = value.Trim();
					}
					if (ConnectionValueHelper.IsProtectedProperty(dummyConnection, key))
					{
						value = ResolveValueWithDefault(value, text);
					}
					builder.Add(key, value);
				}
				resultConnectionString = DriverConnection.FormatConnectionString(builder.ConnectionString, lastMessage);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Beta builds show days left, or an expired text when days is 0 or less. A valid full
		/// license shows its text and stored key. A trial shows its day count, or an expired text
		/// when invalid. Visibility follows the same states, and labels, box and buttons are then
		/// realigned after the activation label's width.
		/// </summary>
		private void UpdateLicenseInfo()
		{
			int days = -1;
			string licenseText;
			bool isBeta = false;
			bool isValid = false;
			bool isTrial = false;
			isValid = LicenseStatus.GetStatus(out licenseText, out isBeta, out isTrial, out days);
			if (isBeta)
			{
				if (days > 0)
				{
					licenseTypeLabel.Text = string.Format(ResourceManagerInstance().GetString(InfoBeta), days);
				}
				else
				{
					licenseTypeLabel.Text = string.Format(ResourceManagerInstance().GetString(InfoBetaExpired), days);
				}
			}
			else if (isValid)
			{
				if (isTrial)
				{
					licenseTypeLabel.Text = string.Format(ResourceManagerInstance().GetString(InfoTrial), days);
				}
				else
				{
					licenseTypeLabel.Text = licenseText;
					licenseKeyLabel.Text = LicenseChecker.ReadLicenseKeyFromStore();
				}
			}
			else if (isTrial)
			{
				licenseTypeLabel.Text = string.Format(ResourceManagerInstance().GetString(InfoTrialExpired), days);
			}
			else
			{
				licenseTypeLabel.Text = licenseText;
			}
			productNameLabel.Text = ProductInfo.ProductDisplayName;
			productVersionLabel.Text = string.Format(ResourceManagerInstance().GetString(ProductVersionText), "24.0.9175.0");
			companyLabel.Text = $"{"EvdeFen Software, Inc."}";
			websiteLink.Text = $"{"www.evdefen.example"}";
			// The link is placed directly after the auto-sized company label, so its position
			// follows the label's text width.
			websiteLink.Left = companyLabel.Left + companyLabel.Width;
			if (isValid)
			{
				if (isTrial)
				{
					licenseKeyLabel.Visible = false;
					buyButton.Visible = true;
					activationLabel.Visible = true;
					productKeyTextBox.Visible = true;
					activateButton.Visible = true;
					trialActivateButton.Visible = false;
				}
				else
				{
					licenseKeyLabel.Visible = true;
					buyButton.Visible = false;
					activationLabel.Visible = false;
					productKeyTextBox.Visible = false;
					activateButton.Visible = false;
					trialActivateButton.Visible = false;
				}
			}
			else if (isTrial)
			{
				licenseKeyLabel.Visible = false;
				buyButton.Visible = true;
				activationLabel.Visible = true;
				productKeyTextBox.Visible = true;
				activateButton.Visible = true;
				trialActivateButton.Visible = false;
			}
			else
			{
				licenseKeyLabel.Visible = false;
				buyButton.Visible = true;
				activationLabel.Visible = true;
				productKeyTextBox.Visible = true;
				activateButton.Visible = true;
				trialActivateButton.Visible = true;
			}
			licenseTypeLabel.Left = activationLabel.Left + activationLabel.Width;
			productKeyTextBox.Left = activationLabel.Left + activationLabel.Width;
			productKeyTextBox.Width = Math.Max(licenseTypeLabel.Width, productKeyTextBox.Width);
			buyButton.Left = productKeyTextBox.Left + productKeyTextBox.Width + buyButton.Margin.Left;
			activateButton.Left = productKeyTextBox.Left + productKeyTextBox.Width + activateButton.Margin.Left;
			trialActivateButton.Left = activateButton.Right + trialActivateButton.Margin.Left;
		}

		/// <summary>
		/// Parses the string and returns the trimmed value of the first key matching name
		/// case-insensitively: "Key= abc " gives "abc". Returns null for empty input or no match.
		/// </summary>
		private string FindValue(string connectionString, string name)
		{
			if (!string.IsNullOrEmpty(connectionString))
			{
				ParameterSet parsed = ConfigReader.Parse(connectionString);
				IBoxedSource keys = parsed.GetKeys();
				while (keys.HasValue())
				{
					string key = keys.GetBoxed() as string;
					if (!string.IsNullOrEmpty(key))
					{
						string value;
						if (StringUtil2.EqualsIgnoreCase(name, key) && (value = parsed.GetValue(key) as string) != null)
						{
							return value.Trim();
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An explicit DRIVER wins. Otherwise a DSN is looked up in the ODBC data sources section,
		/// which maps each DSN to its driver. With neither, the empty result comes back.
		/// </summary>
		private string ResolveDriverName(string connectionString)
		{
			string driver = FindValue(connectionString, "DRIVER");
			if (!string.IsNullOrEmpty(driver))
			{
				return driver;
			}
			string dsn = FindValue(connectionString, "DSN");
			if (!string.IsNullOrEmpty(dsn))
			{
				settingsReader.ReadSetting(DsnSettingsReader.DataSourcesSection, dsn, "", out driver, DsnSettingsReader.DataSourceKey);
				return driver;
			}
			return driver;
		}

		/// <summary>
		/// True only when the driver's OEM setting is "TRUE" in any letter case.
		/// </summary>
		private bool IsOem(string driver)
		{
			settingsReader.ReadSetting(driver, "OEM", "", out var oem, DsnSettingsReader.DriverKey);
			if (oem != null && oem.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Has the same side effect as OpenHelp: an empty driverName becomes the product name. Both
		/// branches return helpFile.
		/// </summary>
		private string GetHelpFile()
		{
			string helpFile = "";
			if (string.IsNullOrEmpty(driverName))
			{
				driverName = ProductInfo.ProductName;
			}
			if (settingsReader.ReadSetting(driverName, "Help", "", out helpFile, DsnSettingsReader.DriverKey) > 0 && !string.IsNullOrEmpty(helpFile))
			{
				return helpFile;
			}
			return helpFile;
		}

		/// <summary>
		/// The header panel with the logo is shown only for OEM drivers or when the WhiteLabel
		/// setting matches TRUE.
		/// </summary>
		private void UpdateHeaderVisibility()
		{
			bool whiteLabel = IsOem(driverName) || StringUtil2.Matches(DriverConfig.GetSettingValue("WhiteLabel"), "TRUE");
			if (whiteLabel)
			{
				headerPanel.Visible = true;
			}
			else
			{
				headerPanel.Visible = false;
			}
		}

		/// <summary>
		/// Win32 ShowWindow, which OnLoad calls on the form's handle before the base load runs.
		/// </summary>
		private sealed class WindowNative
		{
			[DllImport("user32.dll", EntryPoint = "ShowWindow")]
			public static extern bool ShowWindow(IntPtr handle, int command);
		}

		/// <summary>
		/// Modal marquee dialog shown during a connection test; the worker closes it by setting
		/// DialogResult, or the user cancels it.
		/// </summary>
		private sealed class TestConnectionDialog : Form
		{
			private Button cancelButton;

			private ProgressBar progressBar;

			private Label messageLabel;

			public TestConnectionDialog(Form parent)
			{
				InitializeComponent();
				CenterOnParent(this, parent);
			}

			private void InitializeComponent()
			{
				cancelButton = new Button();
				progressBar = new ProgressBar();
				messageLabel = new Label();
				SuspendLayout();

				cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.Location = new Point(197, 53);
				cancelButton.Name = "k";
				cancelButton.Size = new Size(75, 23);
				cancelButton.TabIndex = 0;
				cancelButton.Text = DsnConfigForm.ResourceManagerInstance().GetString(DsnConfigForm.TestConnectionButtonText);
				cancelButton.UseVisualStyleBackColor = true;
				cancelButton.Click += new EventHandler(OnCancelClick);

				progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				progressBar.Location = new Point(12, 12);
				progressBar.MarqueeAnimationSpeed = 30;
				progressBar.Name = "M";
				progressBar.Size = new Size(260, 23);
				progressBar.Style = ProgressBarStyle.Marquee;
				progressBar.TabIndex = 1;

				messageLabel.AutoSize = true;
				messageLabel.Location = new Point(9, 38);
				messageLabel.Name = "A";
				messageLabel.Size = new Size(21, 13);
				messageLabel.TabIndex = 2;
				messageLabel.Text = DsnConfigForm.ResourceManagerInstance().GetString(DsnConfigForm.TestConnectionLabelText);

				AcceptButton = cancelButton;
				AutoScaleDimensions = new SizeF(6f, 13f);
				AutoScaleMode = AutoScaleMode.Font;
				ClientSize = new Size(284, 88);
				Controls.Add(messageLabel);
				Controls.Add(progressBar);
				Controls.Add(cancelButton);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowIcon = false;
				ShowInTaskbar = false;
				Name = "HGS";
				Text = DsnConfigForm.ResourceManagerInstance().GetString(DsnConfigForm.TestConnectionTitleText);
				ResumeLayout(false);
				PerformLayout();
			}

			/// <summary>
			/// Centers the dialog on the parent's desktop bounds using integer halves: a parent at
			/// (100,100) sized 660x550 and a dialog sized 300x127 give x = 100+330-150 = 280 and y
			/// = 100+275-63 = 312.
			/// </summary>
			private void CenterOnParent(Form dialog, Form parent)
			{
				int x = parent.DesktopLocation.X + parent.Width / 2 - dialog.Width / 2;
				int y = parent.DesktopLocation.Y + parent.Height / 2 - dialog.Height / 2;
				Point location = new Point(x, y);
				dialog.StartPosition = FormStartPosition.Manual;
				dialog.Location = location;
			}

			/// <summary>
			/// The Cancel result makes ShowDialog return Cancel, which leads OnTestConnectionClick
			/// to abort the worker thread.
			/// </summary>
			private void OnCancelClick(object sender, EventArgs args)
			{
				DialogResult = DialogResult.Cancel;
				Invoke(new Action(CloseDialog));
			}

			private void CloseDialog()
			{
				Close();
			}
		}

		/// <summary>
		/// Holds the worker's outcome, written before the worker closes the dialog and read by the
		/// UI thread after ShowDialog returns.
		/// </summary>
		private sealed class TestConnectionResult
		{
			private bool succeeded;

			private string errorText;

			public bool GetSucceeded()
			{
				bool result = succeeded;
				return result;
			}

			public void SetSucceeded(bool value)
			{
				succeeded = value;
			}

			public string GetErrorText()
			{
				string result = errorText;
				return result;
			}

			public void SetErrorText(string value)
			{
				errorText = value;
			}
		}
	}
}
