/*
 * A Windows Forms dialog that edits ODBC data source settings through a property grid bound to a
 * connection string builder, then either writes them to the registry as a DSN or returns them as a
 * resolved connection string. One of the Initialize methods must run before the form is shown; it
 * sets mode, and OnLoad uses mode to decide where to load the settings from (odbc.ini values, a
 * connection string or a runtime section) and OnOkClick uses it to decide how to save them. The
 * builder in connectionBuilder, the lazily opened connection and the sessionState string are
 * shared by the property grid, the connection test, the metadata explorer callbacks and the save
 * paths. Connection tests run on a separate STA thread while a modal progress dialog waits. Add-in
 * tabs come from an assembly named in the driver's registry entry, and license tabs come from the
 * license checker, and both take part in saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DataProvider
{
	internal class DsnConfigDialog : System.Windows.Forms.Form, IDsnConfigHost
	{
		private static readonly string X64Suffix = " x64";
		/// <summary>
		/// Stripped from the end of the user DSN name and replaced by SysSuffix to form the system
		/// DSN name when SaveDsn runs in "AUTO" mode.
		/// </summary>
		private static readonly string SourceSuffix = " Source";
		private static readonly string SysSuffix = " Sys";
		/// <summary>
		/// Keys into the "DSNConfigDlg" resource set that GetResourceManager loads; each one
		/// supplies a localized caption, title or message format.
		/// </summary>
		private static readonly string TableLoadingKey = "TEXT_TABLE_LOADING.Text";
		private static readonly string TableAddNewKey = "TEXT_TABLE_ADD_NEW.Text";
		private static readonly string ViewAddNewKey = "TEXT_VIEW_ADD_NEW.Text";
		private static readonly string ConnectionTabKey = "tabConnection.Text";
		private static readonly string LicenseTabKey = "tabLicense.Text";
		private static readonly string DsnGroupKey = "groupDSN.Text";
		private static readonly string ConnectionPropertiesGroupKey = "groupConnProp.Text";
		private static readonly string ProductInformationGroupKey = "grpProductInformation.Text";
		private static readonly string LicenseInformationGroupKey = "grpLicenseInformation.Text";
		private static readonly string TechnicalResourcesGroupKey = "grpTechnicalResources.Text";
		private static readonly string TestConnectionKey = "btTestConnection.Text";
		private static readonly string ResetKey = "btReset.Text";
		private static readonly string DsnNameLabelKey = "titleLabel1.Text";
		private static readonly string TablesTabKey = "tabTables.Text";
		private static readonly string TablesGroupKey = "groupTables.Text";
		private static readonly string NameColumnKey = "nameColumn.HeaderText";
		private static readonly string TypeColumnKey = "typeColumn.HeaderText";
		private static readonly string SizeColumnKey = "sizeColumn.HeaderText";
		private static readonly string KeyColumnKey = "keyColumn.HeaderText";
		private static readonly string ReadOnlyColumnKey = "readonlyColumn.HeaderText";
		private static readonly string DescriptionColumnKey = "descColumn.HeaderText";
		private static readonly string ProductNameTitleKey = "titleLabel2.Text";
		private static readonly string ProductVersionTitleKey = "titleLabel3.Text";
		private static readonly string ProductCompanyKey = "lbLicenseInfoProdName.Text";
		private static readonly string ProductVersionKey = "lbLicenseInfoProdVer.Text";
		private static readonly string CopyrightKey = "lbLicenseInfoCopyright.Text";
		private static readonly string LicenseTypeTitleKey = "lbLicenseInfoLicTypeTiltle.Text";
		private static readonly string LicenseActivationKey = "lbLicenseActivation.Text";
		private static readonly string ProductDocumentationKey = "llbProductDocumentation.Text";
		private static readonly string ContactSupportKey = "llbContactSupport.Text";
		private static readonly string ContactSupportUrlKey = "CONTACT_SUPPORT_URL.Text";
		private static readonly string OkKey = "btOK.Text";
		private static readonly string HelpKey = "btHelp.Text";
		private static readonly string CancelKey = "btCancel.Text";
		private static readonly string BuyKey = "btLicenseInfoBuy.Text";
		private static readonly string ActivateKey = "btLicenseActivate.Text";
		private static readonly string TrialActivateKey = "btTrialLicenseActivate.Text";
		private static readonly string TitleKey = "title2.Text";
		private static readonly string BetaExpiredKey = "INFO_BETA_EXPIRED";
		private static readonly string BetaKey = "INFO_BETA";
		private static readonly string TrialExpiredKey = "INFO_TRIAL_EXPIRED";
		private static readonly string TrialKey = "INFO_TRIAL";
		private static readonly string TestConnectionTitleKey = "lbTestConnectionTitle.Text";
		private static readonly string TestConnectionLabelKey = "lbTestConnectionLabel.Text";
		private static readonly string TestConnectionButtonKey = "lbTestConnectionButton.Text";
		private static readonly string RebuildSqlErrorKey = "rebuildSQLError.Text";

		private IContainer components = null;
		private PictureBox logoPictureBox = null;
		private TabControl tabControl = null;
		private TabPage connectionTabPage = null;
		private TabPage licenseTabPage = null;
		private TabPage tablesTabPage = null;
		private Label dsnNameLabel = null;
		private GroupBox dsnGroupBox = null;
		private GroupBox propertiesGroupBox = null;
		private GroupBox productGroupBox = null;
		private GroupBox licenseGroupBox = null;
		private GroupBox resourcesGroupBox = null;
		private TextBox dsnNameTextBox = null;
		private TextBox productKeyTextBox = null;
		private Button okButton = null;
		private Button testConnectionButton = null;
		private Button resetButton = null;
		private Button cancelButton = null;
		private Button helpButton = null;
		private Button buyButton = null;
		private Button activateButton = null;
		private Button trialButton = null;
		private ConnectionPropertyGrid propertyGrid = null;
		private Label productNameLabel = null;
		private Label productVersionLabel = null;
		private Label companyLabel = null;
		private LinkLabel websiteLinkLabel = null;
		private Label copyrightLabel = null;
		private Label licenseTypeTitleLabel = null;
		private Label licenseTypeLabel = null;
		private Label licenseKeyInfoLabel = null;
		private Label activationLabel = null;
		private LinkLabel documentationLinkLabel = null;
		private LinkLabel supportLinkLabel = null;
		private Panel headerPanel = null;
		private Panel contentPanel = null;
		private MetadataExplorerControl metadataExplorer = null;

		/// <summary>
		/// Created on first use by GetConnection and reused by the explorer callbacks,
		/// HasForeignKeys, HasLocation and ResetConnection; OnClosed disconnects it.
		/// </summary>
		private DriverConnection connection = null;
		/// <summary>
		/// Instance of ProductInfo.ConnectionBuilderType created in OnLoad; it stays null if that
		/// type is null, which is why most readers check for null first.
		/// </summary>
		private DbConnectionStringBuilder connectionBuilder = null;
		private string driver = null;
		/// <summary>
		/// In RTConfig mode this holds the connection info passed to InitializeForCustom rather
		/// than a DSN name; LoadConnectionInfo overwrites it with the DSN named in a connection
		/// string.
		/// </summary>
		private string dsn = null;
		private string connectionInfo = null;
		private string runtimeName = null;
		private bool loaded = false;
		private bool isConfigured = false;
		/// <summary>
		/// Set by exactly one of the four Initialize methods; OnLoad and OnOkClick both switch on
		/// it.
		/// </summary>
		private DsnSetupMode mode = 0;
		/// <summary>
		/// Only the exact value "AUTO" changes behaviour: SaveDsn then writes both a user DSN and a
		/// system DSN.
		/// </summary>
		private string authMode = "";
		/// <summary>
		/// Output of BuildResolvedString, returned by GetResolvedString as an empty string while it
		/// is null.
		/// </summary>
		private string resolvedString = null;
		/// <summary>
		/// Opaque state passed by reference to driver calls and appended to connection strings by
		/// JoinConnectionValue; ResetConnection clears it.
		/// </summary>
		private string sessionState = "";
		/// <summary>
		/// Set by OnCreateView while DefineViewForm is open, then read by CreateView once the form
		/// closes with OK.
		/// </summary>
		private string createdViewName = null;
		/// <summary>
		/// Set by OnExecuteProcedure while ImportDialog is open, then read by RunProcedure to
		/// report which procedure ran.
		/// </summary>
		private string procedureName = null;
		private OdbcDriverManager driverManager = new OdbcDriverManager();
		/// <summary>
		/// Raised by property edits so the next GetConnection(true) drops the open provider and
		/// reconnects with the new settings.
		/// </summary>
		private bool propertiesChanged = false;
		/// <summary>
		/// Shared by all instances and built on first call to GetResourceManager.
		/// </summary>
		private static ResourceManager resourceManager = null;
		private List<IDsnAddInPage> addInPages = null;
		/// <summary>
		/// The modal progress dialog, the worker thread and the captured UI context of the current
		/// connection test; StartConnectionTest replaces them for each run.
		/// </summary>
		private DsnConfigDialog.ConnectionTestDialog testDialog;
		private Thread testThread;
		private SynchronizationContext syncContext;
		private string[] secretKeys = ProductInfo.connectionSecretKeys;

		/// <summary>
		/// Builds the controls and wires the event handlers; any exception is shown in a message
		/// box instead of being thrown, so the form can still be created with some handlers
		/// missing.
		/// </summary>
		public DsnConfigDialog()
		{
			try
			{
				this.InitializeComponent();
				this.dsnNameTextBox.TextChanged += new EventHandler(OnDsnNameChanged);
				this.testConnectionButton.Click += new EventHandler(OnTestConnectionClick);
				this.resetButton.Click += new EventHandler(OnResetClick);
				this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyValueChanged);
				tabControl.SelectedIndexChanged += new EventHandler(OnTabChanged);
				okButton.Click += new EventHandler(OnOkClick);
				cancelButton.Click += new EventHandler(OnCancelClick);
				helpButton.Click += new EventHandler(OnHelpClick);
				websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWebsiteLinkClicked);
				documentationLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnDocumentationLinkClicked);
				supportLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(OnSupportLinkClicked);
				loaded = false;
				this.HelpButton = true;
				this.HelpButtonClicked += new CancelEventHandler(OnHelpButtonClicked);
				this.HelpRequested += new HelpEventHandler(OnHelpRequested);
				this.StartPosition = FormStartPosition.CenterScreen;
				// Filled by LoadAddInPages; OnOkClick, WriteDsnValues and BuildResolvedString
				// iterate over it.
				addInPages = (new List<IDsnAddInPage>());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Hands the explorer the delegates it calls back into for tables, views, columns, data,
		/// view creation, procedures and query text; OnLoad calls this before any tab switch can
		/// reach the explorer.
		/// </summary>
		private void RegisterExplorerHandlers()
		{
			this.metadataExplorer.SetTableListLoader(new TableListLoader(this.LoadTables));
			this.metadataExplorer.SetTableColumnsLoader(new TableColumnsLoader(this.LoadTableColumns));
			this.metadataExplorer.SetViewListLoader(new ViewListLoader(this.LoadViews));
			this.metadataExplorer.SetViewColumnsLoader(new ViewColumnsLoader(this.LoadViewColumns));
			this.metadataExplorer.SetViewCreator(new ViewCreator(this.CreateView));
			this.metadataExplorer.SetProcedureRunner(new ProcedureRunner(this.RunProcedure));
			this.metadataExplorer.SetTableDataLoader(new TableDataLoader(this.LoadTableData));
			this.metadataExplorer.SetQueryBuilder(new QueryBuilder(this.BuildSelectQuery));
		}

		/// <summary>
		/// Both checks open the connection through GetConnection(true). When there is no location,
		/// views and view editing are both switched off; when there is one, views are allowed and
		/// AllowViewEditing is left at its current value.
		/// </summary>
		private void UpdateExplorerFeatures()
		{
			bool flag = !this.HasForeignKeys();
			if (!flag)
			{
				this.metadataExplorer.GetFeatures().ShowRelations = true;
			}
			else
			{
				this.metadataExplorer.GetFeatures().ShowRelations = false;
			}
			flag = !this.HasLocation();
			if (!flag)
			{
				this.metadataExplorer.GetFeatures().AllowViews = true;
			}
			else
			{
				this.metadataExplorer.GetFeatures().AllowViewEditing = false;
				this.metadataExplorer.GetFeatures().AllowViews = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			bool flag = !disposing || (this.components == null);
			if (!flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the form. The license tab page is not added to the tab control here;
		/// LoadAddInPages adds it for non-OEM drivers, and the explorer control joins the tables
		/// tab only when that tab is first selected.
		/// </summary>
		private void InitializeComponent()
		{
			this.logoPictureBox = new PictureBox();
			this.tabControl = new TabControl();
			this.connectionTabPage = new TabPage();
			this.licenseTabPage = new TabPage();
			this.propertyGrid = new ConnectionPropertyGrid();
			this.testConnectionButton = new Button();
			this.resetButton = new Button();
			this.dsnNameTextBox = new TextBox();
			this.productKeyTextBox = new TextBox();
			this.dsnNameLabel = new Label();
			this.dsnGroupBox = new GroupBox();
			this.propertiesGroupBox = new GroupBox();
			this.productGroupBox = new GroupBox();
			this.licenseGroupBox = new GroupBox();
			this.resourcesGroupBox = new GroupBox();
			this.tablesTabPage = new TabPage();
			this.productNameLabel = new Label();
			this.productVersionLabel = new Label();
			this.companyLabel = new Label();
			this.websiteLinkLabel = new LinkLabel();
			this.copyrightLabel = new Label();
			this.licenseTypeTitleLabel = new Label();
			this.licenseTypeLabel = new Label();
			this.licenseKeyInfoLabel = new Label();
			this.activationLabel = new Label();
			this.documentationLinkLabel = new LinkLabel();
			this.supportLinkLabel = new LinkLabel();
			this.okButton = new Button();
			this.helpButton = new Button();
			this.cancelButton = new Button();
			this.buyButton = new Button();
			this.activateButton = new Button();
			this.trialButton = new Button();
			this.metadataExplorer = new MetadataExplorerControl();
			headerPanel = new System.Windows.Forms.Panel();
			contentPanel = new System.Windows.Forms.Panel();
			this.tabControl.SuspendLayout();
			this.connectionTabPage.SuspendLayout();
			this.licenseTabPage.SuspendLayout();
			this.productGroupBox.SuspendLayout();
			this.licenseGroupBox.SuspendLayout();
			this.resourcesGroupBox.SuspendLayout();
			this.tablesTabPage.SuspendLayout();
			this.headerPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerPanel
			// 
			headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
			headerPanel.Location = new System.Drawing.Point(0, 0);
			headerPanel.Margin = new Padding(0);
			headerPanel.Name = "vK";
			headerPanel.Size = new System.Drawing.Size(650, 64);
			headerPanel.BackColor = Color.Transparent;
			headerPanel.BackgroundImage = ((System.Drawing.Image)(GetResourceManager().GetObject("odbc_dsn_bg.png")));
			headerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			headerPanel.TabIndex = 0;
			// 
			// contentPanel
			// 
			contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			contentPanel.Location = new System.Drawing.Point(0, 64);
			contentPanel.Margin = new Padding(0);
			contentPanel.Name = "vL";
			contentPanel.Size = new System.Drawing.Size(650, 409);
			contentPanel.TabIndex = 1;
			// 
			// logoPictureBox
			// 
			logoPictureBox.Location = new System.Drawing.Point(0, 0);
			logoPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			logoPictureBox.Size = new System.Drawing.Size(128, 64);
			logoPictureBox.BackColor = Color.Transparent;
			logoPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			logoPictureBox.Image = ((System.Drawing.Image)(GetResourceManager().GetObject("odbc_dsn_logo.png")));
			logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			// 
			// tabControl
			// 
			tabControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			tabControl.Location = new System.Drawing.Point(12, 12);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new System.Drawing.Size(626, 354);
			tabControl.TabIndex = 0;
			// 
			// connectionTabPage
			// 
			this.connectionTabPage.BackColor = System.Drawing.Color.Transparent;
			this.connectionTabPage.Controls.Add(this.dsnGroupBox);
			this.connectionTabPage.Controls.Add(this.propertiesGroupBox);
			this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
			this.connectionTabPage.Name = "x";
			this.connectionTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.connectionTabPage.Size = new System.Drawing.Size(618, 392);
			this.connectionTabPage.TabIndex = 1;
			this.connectionTabPage.Text = GetResourceManager().GetString(ConnectionTabKey);
			this.connectionTabPage.UseVisualStyleBackColor = true;
			// 
			// licenseTabPage
			// 
			this.licenseTabPage.BackColor = System.Drawing.Color.Transparent;
			this.licenseTabPage.Controls.Add(this.productGroupBox);
			this.licenseTabPage.Controls.Add(this.licenseGroupBox);
			this.licenseTabPage.Controls.Add(this.resourcesGroupBox);
			this.licenseTabPage.Location = new System.Drawing.Point(4, 22);
			this.licenseTabPage.Name = "tabLicense";
			this.licenseTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.licenseTabPage.Size = new System.Drawing.Size(618, 392);
			this.licenseTabPage.TabIndex = 1;
			this.licenseTabPage.Text = GetResourceManager().GetString(LicenseTabKey);
			this.licenseTabPage.UseVisualStyleBackColor = true;
			// 
			// dsnGroupBox
			// 
			this.dsnGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.dsnGroupBox.Controls.Add(this.dsnNameLabel);
			this.dsnGroupBox.Controls.Add(this.dsnNameTextBox);
			this.dsnGroupBox.Controls.Add(this.testConnectionButton);
			this.dsnGroupBox.Controls.Add(this.resetButton);
			this.dsnGroupBox.Location = new System.Drawing.Point(6, 10);
			this.dsnGroupBox.Name = "P";
			this.dsnGroupBox.Size = new System.Drawing.Size(606, 58);
			this.dsnGroupBox.TabIndex = 23;
			this.dsnGroupBox.TabStop = false;
			this.dsnGroupBox.Text = GetResourceManager().GetString(DsnGroupKey);
			// 
			// propertiesGroupBox
			// 
			this.propertiesGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.propertiesGroupBox.Controls.Add(this.propertyGrid);
			this.propertiesGroupBox.Location = new System.Drawing.Point(6, 74);
			this.propertiesGroupBox.Name = "K";
			this.propertiesGroupBox.Size = new System.Drawing.Size(606, 312);
			this.propertiesGroupBox.TabIndex = 24;
			this.propertiesGroupBox.TabStop = false;
			this.propertiesGroupBox.Text = GetResourceManager().GetString(ConnectionPropertiesGroupKey);
			// 
			// productGroupBox
			// 
			this.productGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.productGroupBox.Controls.Add(this.productNameLabel);
			this.productGroupBox.Controls.Add(this.productVersionLabel);
			this.productGroupBox.Controls.Add(this.companyLabel);
			this.productGroupBox.Controls.Add(this.websiteLinkLabel);
			this.productGroupBox.Controls.Add(this.copyrightLabel);
			this.productGroupBox.Location = new System.Drawing.Point(10, 10);
			this.productGroupBox.Name = "L";
			this.productGroupBox.Size = new System.Drawing.Size(595, 110);
			this.productGroupBox.Text = GetResourceManager().GetString(ProductInformationGroupKey);
			// 
			// licenseGroupBox
			// 
			this.licenseGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.licenseGroupBox.Controls.Add(this.licenseTypeTitleLabel);
			this.licenseGroupBox.Controls.Add(this.licenseTypeLabel);
			this.licenseGroupBox.Controls.Add(this.buyButton);
			this.licenseGroupBox.Controls.Add(this.activationLabel);
			this.licenseGroupBox.Controls.Add(this.productKeyTextBox);
			this.licenseGroupBox.Controls.Add(this.activateButton);
			this.licenseGroupBox.Controls.Add(this.trialButton);
			this.licenseGroupBox.Controls.Add(this.licenseKeyInfoLabel);
			this.licenseGroupBox.Location = new System.Drawing.Point(10, 131);
			this.licenseGroupBox.Name = "u";
			this.licenseGroupBox.Size = new System.Drawing.Size(595, 100);
			this.licenseGroupBox.Text = GetResourceManager().GetString(LicenseInformationGroupKey);
			// 
			// resourcesGroupBox
			// 
			this.resourcesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.resourcesGroupBox.Controls.Add(this.documentationLinkLabel);
			this.resourcesGroupBox.Controls.Add(this.supportLinkLabel);
			this.resourcesGroupBox.Location = new System.Drawing.Point(10, 242);
			this.resourcesGroupBox.Name = "B";
			this.resourcesGroupBox.Size = new System.Drawing.Size(595, 100);
			this.resourcesGroupBox.Text = GetResourceManager().GetString(TechnicalResourcesGroupKey);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.propertyGrid.BackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid.Location = new System.Drawing.Point(12, 26);
			this.propertyGrid.Name = "M";
			this.propertyGrid.Size = new System.Drawing.Size(585, 275);
			this.propertyGrid.TabIndex = 5;
			// 
			// testConnectionButton
			// 
			this.testConnectionButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.testConnectionButton.Location = new System.Drawing.Point(370, 20);
			this.testConnectionButton.Margin = new Padding(3, 3, 6, 3);
			this.testConnectionButton.Name = "h";
			this.testConnectionButton.Size = new System.Drawing.Size(110, 22);
			this.testConnectionButton.TabIndex = 4;
			this.testConnectionButton.Text = GetResourceManager().GetString(TestConnectionKey);
			this.testConnectionButton.UseVisualStyleBackColor = true;
			// 
			// resetButton
			// 
			this.resetButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.resetButton.Location = new System.Drawing.Point(488, 20);
			this.resetButton.Margin = new Padding(3, 3, 6, 3);
			this.resetButton.Name = "e";
			this.resetButton.Size = new System.Drawing.Size(110, 22);
			this.resetButton.TabIndex = 4;
			this.resetButton.Text = GetResourceManager().GetString(ResetKey);
			this.resetButton.UseVisualStyleBackColor = true;
			// 
			// dsnNameTextBox
			// 
			this.dsnNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.dsnNameTextBox.Location = new System.Drawing.Point(116, 21);
			this.dsnNameTextBox.Name = "y";
			this.dsnNameTextBox.Size = new System.Drawing.Size(245, 23);
			// 
			// productKeyTextBox
			// 
			this.productKeyTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
			this.productKeyTextBox.Location = new System.Drawing.Point(79, 51);
			this.productKeyTextBox.Name = "i";
			this.productKeyTextBox.Size = new System.Drawing.Size(276, 20);
			// 
			// dsnNameLabel
			// 
			this.dsnNameLabel.AutoSize = true;
			this.dsnNameLabel.Location = new System.Drawing.Point(9, 24);
			this.dsnNameLabel.Margin = new Padding(3, 3, 3, 0);
			this.dsnNameLabel.Name = "C";
			this.dsnNameLabel.Size = new System.Drawing.Size(101, 13);
			this.dsnNameLabel.TabIndex = 2;
			this.dsnNameLabel.Text = GetResourceManager().GetString(DsnNameLabelKey);
			// 
			// metadataExplorer
			// 
			this.metadataExplorer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.metadataExplorer.Location = new System.Drawing.Point(0, 0);
			this.metadataExplorer.Name = "metadataExporerControl";
			this.metadataExplorer.Size = new System.Drawing.Size(613, 400);
			this.metadataExplorer.TabIndex = 5;
			// 
			// tablesTabPage
			// 
			this.tablesTabPage.BackColor = System.Drawing.Color.Transparent;
			this.tablesTabPage.Location = new System.Drawing.Point(4, 22);
			this.tablesTabPage.Name = "A";
			this.tablesTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.tablesTabPage.Size = new System.Drawing.Size(618, 392);
			this.tablesTabPage.TabIndex = 1;
			this.tablesTabPage.Text = GetResourceManager().GetString(TablesTabKey);
			this.tablesTabPage.UseVisualStyleBackColor = true;
			// 
			// productNameLabel
			// 
			this.productNameLabel.AutoSize = true;
			this.productNameLabel.Font = new System.Drawing.Font(productNameLabel.Font, FontStyle.Bold);
			this.productNameLabel.Location = new System.Drawing.Point(16, 26);
			this.productNameLabel.Name = "F";
			this.productNameLabel.Size = new System.Drawing.Size(181, 13);
			this.productNameLabel.Text = GetResourceManager().GetString(ProductNameTitleKey);
			// 
			// productVersionLabel
			// 
			this.productVersionLabel.AutoSize = true;
			this.productVersionLabel.Location = new System.Drawing.Point(16, 44);
			this.productVersionLabel.Name = "o";
			this.productVersionLabel.Size = new System.Drawing.Size(93, 13);
			this.productVersionLabel.Text = GetResourceManager().GetString(ProductVersionTitleKey);
			// 
			// companyLabel
			// 
			this.companyLabel.AutoSize = true;
			this.companyLabel.Location = new System.Drawing.Point(16, 62);
			this.companyLabel.Name = "z";
			this.companyLabel.Size = new System.Drawing.Size(109, 13);
			this.companyLabel.Text = GetResourceManager().GetString(ProductCompanyKey);
			// 
			// websiteLinkLabel
			// 
			this.websiteLinkLabel.AutoSize = true;
			this.websiteLinkLabel.Location = new System.Drawing.Point(131, 62);
			this.websiteLinkLabel.Name = "vJ";
			this.websiteLinkLabel.Size = new System.Drawing.Size(84, 13);
			this.websiteLinkLabel.Text = GetResourceManager().GetString(ProductVersionKey);
			// 
			// copyrightLabel
			// 
			this.copyrightLabel.AutoSize = true;
			this.copyrightLabel.Location = new System.Drawing.Point(16, 80);
			this.copyrightLabel.Name = "vv";
			this.copyrightLabel.Size = new System.Drawing.Size(93, 13);
			this.copyrightLabel.Text = GetResourceManager().GetString(CopyrightKey);
			// 
			// licenseTypeTitleLabel
			// 
			this.licenseTypeTitleLabel.AutoSize = true;
			this.licenseTypeTitleLabel.Location = new System.Drawing.Point(16, 26);
			this.licenseTypeTitleLabel.Name = "vD";
			this.licenseTypeTitleLabel.Size = new System.Drawing.Size(47, 13);
			this.licenseTypeTitleLabel.Text = GetResourceManager().GetString(LicenseTypeTitleKey);
			// 
			// licenseTypeLabel
			// 
			this.licenseTypeLabel.AutoSize = true;
			this.licenseTypeLabel.Location = new System.Drawing.Point(76, 26);
			this.licenseTypeLabel.Size = new System.Drawing.Size(279, 13);
			this.licenseTypeLabel.Name = "vx";
			// 
			// licenseKeyInfoLabel
			// 
			this.licenseKeyInfoLabel.AutoSize = true;
			this.licenseKeyInfoLabel.Location = new System.Drawing.Point(16, 76);
			this.licenseKeyInfoLabel.Name = "vW";
			this.licenseKeyInfoLabel.Size = new System.Drawing.Size(102, 13);
			// 
			// activationLabel
			// 
			this.activationLabel.AutoSize = true;
			this.activationLabel.Location = new System.Drawing.Point(16, 54);
			this.activationLabel.Name = "lbLicenseActivation";
			this.activationLabel.Size = new System.Drawing.Size(57, 13);
			this.activationLabel.TabIndex = 5;
			this.activationLabel.Text = GetResourceManager().GetString(LicenseActivationKey);
			// 
			// documentationLinkLabel
			// 
			this.documentationLinkLabel.AutoSize = true;
			this.documentationLinkLabel.Location = new System.Drawing.Point(16, 26);
			this.documentationLinkLabel.Name = "vC";
			this.documentationLinkLabel.Size = new System.Drawing.Size(119, 13);
			this.documentationLinkLabel.Text = GetResourceManager().GetString(ProductDocumentationKey);
			// 
			// supportLinkLabel
			// 
			this.supportLinkLabel.AutoSize = true;
			this.supportLinkLabel.Location = new System.Drawing.Point(16, 44);
			this.supportLinkLabel.Name = "vP";
			this.supportLinkLabel.Size = new System.Drawing.Size(84, 13);
			this.supportLinkLabel.Text = GetResourceManager().GetString(ContactSupportKey);
			// 
			// okButton
			// 
			this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(396, 373);
			this.okButton.Margin = new Padding(3, 3, 6, 3);
			this.okButton.Name = "G";
			this.okButton.Size = new System.Drawing.Size(76, 24);
			this.okButton.TabIndex = 5;
			this.okButton.Text = GetResourceManager().GetString(OkKey);
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// helpButton
			// 
			this.helpButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.helpButton.Location = new System.Drawing.Point(562, 373);
			this.helpButton.Margin = new Padding(3, 3, 6, 3);
			this.helpButton.Name = "s";
			this.helpButton.Size = new System.Drawing.Size(76, 24);
			this.helpButton.TabIndex = 7;
			this.helpButton.Text = GetResourceManager().GetString(HelpKey);
			this.helpButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(479, 373);
			this.cancelButton.Margin = new Padding(3, 3, 6, 3);
			this.cancelButton.Name = "R";
			this.cancelButton.Size = new System.Drawing.Size(76, 24);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = GetResourceManager().GetString(CancelKey);
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// buyButton
			// 
			this.buyButton.Location = new System.Drawing.Point(361, 21);
			this.buyButton.Name = "N";
			this.buyButton.Size = new System.Drawing.Size(90, 23);
			this.buyButton.Text = GetResourceManager().GetString(BuyKey);
			this.buyButton.UseVisualStyleBackColor = true;
			// 
			// activateButton
			// 
			this.activateButton.Location = new System.Drawing.Point(361, 49);
			this.activateButton.Name = "T";
			this.activateButton.Size = new System.Drawing.Size(90, 23);
			this.activateButton.Text = GetResourceManager().GetString(ActivateKey);
			this.activateButton.UseVisualStyleBackColor = true;
			// 
			// trialButton
			// 
			this.trialButton.Location = new System.Drawing.Point(453, 49);
			this.trialButton.Name = "Q";
			this.trialButton.Size = new System.Drawing.Size(90, 23);
			this.trialButton.Text = GetResourceManager().GetString(TrialActivateKey);
			this.trialButton.UseVisualStyleBackColor = true;
			// 
			// DsnConfigDialog
			// 
			this.AcceptButton = (IButtonControl)this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = (IButtonControl)cancelButton;
			ClientSize = new System.Drawing.Size(554, 511);
			tabControl.Controls.Add(this.connectionTabPage);
			tabControl.Controls.Add(tablesTabPage);
			headerPanel.Controls.Add(logoPictureBox);
			contentPanel.Controls.Add(tabControl);
			contentPanel.Controls.Add(this.okButton);
			contentPanel.Controls.Add(helpButton);
			contentPanel.Controls.Add(cancelButton);
			this.Controls.Add(contentPanel);
			this.Controls.Add(headerPanel);
			this.MinimumSize = new System.Drawing.Size(660, 550);
			Name = "WSb";
			ShowIcon = false;
			ShowInTaskbar = true;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.tabControl.ResumeLayout(false);
			headerPanel.ResumeLayout(false);
			contentPanel.ResumeLayout(false);
			this.connectionTabPage.ResumeLayout(false);
			this.connectionTabPage.PerformLayout();
			this.licenseTabPage.ResumeLayout(false);
			this.licenseTabPage.PerformLayout();
			this.tablesTabPage.ResumeLayout(false);
			this.tablesTabPage.PerformLayout();
			this.productGroupBox.ResumeLayout(false);
			this.productGroupBox.PerformLayout();
			this.licenseGroupBox.ResumeLayout(false);
			this.licenseGroupBox.PerformLayout();
			this.resourcesGroupBox.ResumeLayout(false);
			this.resourcesGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Returns the driver field, not the DSN text; ConnectionTestWorker passes it as the first
		/// argument to ApplyConnectionValues.
		/// </summary>
		public string GetDsnName()
		{
			return this.driver;
		}

		/// <summary>
		/// Loaded from the "DSNConfigDlg" resources embedded in this assembly on the first call,
		/// then cached in the static field.
		/// </summary>
		internal static ResourceManager GetResourceManager()
		{
			bool flag = DsnConfigDialog.resourceManager == null;
			if (flag)
			{
				string baseName = "DSNConfigDlg";
				DsnConfigDialog.resourceManager = new ResourceManager(baseName, typeof(DsnConfigDialog).Assembly);
			}
			return DsnConfigDialog.resourceManager;
		}

		/// <summary>
		/// Null or empty input is returned unchanged; otherwise TryParseWithDefaults rewrites the
		/// value with key, and the original value is kept when parsing fails. WriteDsnValues and
		/// BuildResolvedString use it for persisted keywords, with the capability value as key.
		/// </summary>
		public string ResolveSetting(string s, string key)
		{
			bool flag = string.IsNullOrEmpty(s);
			string result;
			if (flag)
			{
				result = s;
			}
			else
			{
				string text;
				flag = ValueParser.TryParseWithDefaults(s, key, out text);
				if (flag)
				{
					result = text;
				}
				else
				{
					result = s;
				}
			}
			return result;
		}

		/// <summary>
		/// Same pattern as ResolveSetting: the name pulled out by TryExtractName replaces the value
		/// only when extraction succeeds, and the input is returned as is otherwise.
		/// </summary>
		public string ResolveValue(string val)
		{
			string text;
			bool flag = string.IsNullOrEmpty(val);
			string result;
			if (flag)
			{
				result = val;
			}
			else
			{
				flag = ValueParser.TryExtractName(val, out text);
				if (flag)
				{
					result = text;
				}
				else
				{
					result = val;
				}
			}
			return result;
		}

		public string GetDsnTextValue()
		{
			return this.dsnNameTextBox.Text;
		}

		public string GetAuthMode()
		{
			return this.authMode;
		}

		public void SetAuthMode(string user)
		{
			this.authMode = user;
		}

		/// <summary>
		/// Gives an empty string before OnLoad has created a builder; otherwise the grid's current
		/// connection string with sessionState joined on.
		/// </summary>
		public string BuildConnectionString()
		{
			string result = (this.connectionBuilder == null) ? string.Empty : DriverConnection.JoinConnectionValue(this.connectionBuilder.ConnectionString, this.sessionState);
			return result;
		}

		public string GetResolvedString()
		{
			string result = (this.resolvedString == null) ? string.Empty : this.resolvedString;
			return result;
		}

		/// <summary>
		/// Add mode: dsn is the existing DSN whose odbc.ini values OnLoad loads into the grid.
		/// </summary>
		public void InitializeForDsn(string Driver, string dsn)
		{
			this.mode = DsnSetupMode.DoDSNAdd;
			this.driver = Driver;
			this.dsn = dsn;
		}

		public void InitializeForEdit(string Driver, string connectionInfo)
		{
			this.mode = DsnSetupMode.DoDSNEditin;
			this.driver = Driver;
			this.connectionInfo = connectionInfo;
		}

		public void InitializeForNew(string Driver, string connectionInfo)
		{
			this.mode = DsnSetupMode.DSNConfig;
			this.driver = Driver;
			this.connectionInfo = connectionInfo;
		}

		/// <summary>
		/// Runtime mode: connectionInfo goes into dsn and is used as the section name for
		/// TryDriverConnect, and rt is shown read-only as the name.
		/// </summary>
		public void InitializeForCustom(string Driver, string connectionInfo, string rt)
		{
			this.mode = DsnSetupMode.RTConfig;
			this.driver = Driver;
			this.dsn = connectionInfo;
			this.runtimeName = rt;
		}

		/// <summary>
		/// The order matters: the help button is dropped first, the native window is shown, the
		/// explorer delegates are registered, the builder is created and filled according to mode,
		/// the driver name is resolved, add-in and license tabs are loaded, and finally the saved
		/// window bounds are restored.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Captured before GetHelpPath runs, because GetHelpPath puts the product name into
			// driver when it is empty, and the driver lookup further down must see the value the
			// caller passed.
			string initialDriver = this.driver;
			bool flag = !string.IsNullOrEmpty(this.GetHelpPath()) || (this.contentPanel.Controls.IndexOf(this.helpButton) <= -1);
			if (!flag)
			{
				this.contentPanel.Controls.Remove(this.helpButton);
				// With no help file the Help button is removed, and OK and Cancel shift right by
				// 83 pixels to close the gap at the right edge.
				int num = 83;
				this.okButton.Location += new Size(num, 0);
				cancelButton.Location += new Size(num, 0);
			}
			NativeMethods.ShowWindow(this.Handle, 4);
			base.OnLoad(e);
			this.RegisterExplorerHandlers();
			var type = ProductInfo.ConnectionBuilderType;
			bool flag2 = type != null;
			if (flag2)
			{
				this.connectionBuilder = (Activator.CreateInstance(type) as DbConnectionStringBuilder);
				// Hides the raw ConnectionString entry so the grid lists only the individual
				// keywords.
				this.connectionBuilder.BrowsableConnectionString = false;
				this.propertyGrid.SetConnectionText(this.GetHierarchyData());
				switch (this.mode)
				{
				case DsnSetupMode.DSNConfig:
					this.LoadConnectionInfo(this.connectionInfo);
					this.okButton.Enabled = true;
					break;
				case DsnSetupMode.DoDSNEditin:
					this.LoadConnectionInfo(this.connectionInfo);
					dsnNameTextBox.Enabled = true;
					this.okButton.Enabled = true;
					break;
				case DsnSetupMode.DoDSNAdd:
					this.LoadFromDsn(this.dsn);
					// In add and runtime modes OK stays disabled until a DSN name is present;
					// OnDsnNameChanged keeps it in step as the text changes.
					this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnNameTextBox.Text);
					break;
				case DsnSetupMode.RTConfig:
					this.LoadFromRuntime(this.dsn);
					this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnNameTextBox.Text);
					break;
				}
				bool flag3 = this.mode == DsnSetupMode.DSNConfig || this.mode == DsnSetupMode.DoDSNEditin || this.mode == DsnSetupMode.DoDSNAdd;
				if (flag3)
				{
					// Only when no driver was passed in: GetDriverName first tries DRIVER= or DSN=
					// in connectionInfo, then falls back to looking up "DSN=" plus the dsn field,
					// and driver is replaced only by a non-empty result.
					flag3 = string.IsNullOrEmpty(initialDriver);
					if (flag3)
					{
						string resolvedDriver = this.GetDriverName(this.connectionInfo);
						flag3 = !string.IsNullOrEmpty(resolvedDriver) || string.IsNullOrEmpty(this.dsn);
						if (!flag3)
						{
							resolvedDriver = this.GetDriverName("DSN=" + this.dsn);
						}
						if (!string.IsNullOrEmpty(resolvedDriver))
						{
							this.driver = resolvedDriver;
						}
					}
				}
				this.Text = this.driver + " " + GetResourceManager().GetString(TitleKey);
				// Fills Remote Connector Location from the driver's InstallDir when the loaded
				// settings leave it empty. Any exception, such as the getter rejecting a keyword
				// the builder does not have, is swallowed so loading continues.
				flag3 = this.connectionBuilder == null || string.IsNullOrEmpty(this.connectionBuilder.ConnectionString);
				if (!flag3)
				{
					try
					{
						string text2 = this.connectionBuilder["Remote Connector Location"] as string;
						flag3 = !string.IsNullOrEmpty(text2);
						if (!flag3)
						{
							string text3 = GetInstallDir(this.driver);
							flag3 = !string.IsNullOrEmpty(text3);
							if (flag3)
							{
								this.connectionBuilder["Remote Connector Location"] = Path.Combine(text3, "QuickBooksRemoteConnector\\4.0");
							}
						}
					}
					catch
					{
					}
				}
				// Binds the grid to the filled builder, so edits in the grid change
				// connectionBuilder directly; passwords are shown as plain text only in trial
				// builds.
				ConnectionStringBinding.BindConnectionString(this.propertyGrid, this.connectionBuilder);
				this.propertyGrid.SetPasswordsShown(ProductInfo.IsTrialBuild);
			}
			this.LoadAddInPages();
			try
			{
				// Bounds are stored as "left,top,width,height". The top-left corner is clamped so
				// the saved size fits on the current screen: on 1920x1080 with a saved size of
				// 660x550 and a saved X of 1500, X becomes 1920-660=1260, and a saved Y of -20
				// becomes 0.
				int[] array = ReadDialogPositions(this.driver, "DSNDialogPositions");
				flag2 = (array == null || array.Length != 4);
				if (!flag2)
				{
					var size = new Size(array[2], array[3]);
					var p = new Point(array[0], array[1]);
					var rectangle = Screen.FromControl(this).Bounds;
					var item = new Point(0, 0);
					var item2 = new Point(rectangle.Width - size.Width, rectangle.Height - size.Height);
					p.X = Math.Max(p.X, item.X);
					p.X = Math.Min(p.X, item2.X);
					p.Y = Math.Max(p.Y, item.Y);
					p.Y = Math.Min(p.Y, item2.Y);
					this.Location = p;
					this.Size = size;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Saves the bounds under the driver's registry key and then disconnects the shared
		/// connection; failures in either step, such as the key missing or not writable, are
		/// ignored so closing always goes ahead.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			try
			{
				string text = this.driver;
				string name = "DSNDialogPositions";
				string value = string.Format("{0},{1},{2},{3}", new object[]
				{
					this.Left,
					this.Top,
					this.Width,
					this.Height
				});
				DsnConfigDialog.SaveDriverSetting(text, name, value);
			}
			catch
			{
			}
			try
			{
				bool flag = this.connection != null;
				if (flag)
				{
					this.connection.Disconnect();
				}
			}
			catch
			{
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Looks under the native SOFTWARE key first and then under Wow6432Node, returning
		/// InstallDir from the first key that exists, or null when neither exists or reading fails.
		/// </summary>
		private static string GetInstallDir(string Driver)
		{
			Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
			string result;
			try
			{
				Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey("SOFTWARE\\" + ProductInfo.CompanyName + "\\" + Driver);
				bool flag = registryKey2 == null;
				if (flag)
				{
					registryKey2 = registryKey.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.CompanyName + "\\" + Driver);
				}
				flag = (registryKey2 != null);
				if (flag)
				{
					result = (registryKey2.GetValue("InstallDir") as string);
					return result;
				}
			}
			catch
			{
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Opens the same two locations for writing but never creates a key, so nothing is saved
		/// when neither exists.
		/// </summary>
		private static void SaveDriverSetting(string Driver, string name, string val)
		{
			Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
			try
			{
				Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey("SOFTWARE\\" + ProductInfo.CompanyName + "\\" + Driver, true);
				bool flag = registryKey2 == null;
				if (flag)
				{
					registryKey2 = registryKey.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.CompanyName + "\\" + Driver, true);
				}
				flag = (registryKey2 != null);
				if (flag)
				{
					registryKey2.SetValue(name, val);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns null when the key or value is missing; a value that is not a string makes the
		/// cast throw, which is caught and also gives null.
		/// </summary>
		private static string ReadDriverSetting(string Driver, string name)
		{
			Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
			string result;
			try
			{
				Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey("SOFTWARE\\" + ProductInfo.CompanyName + "\\" + Driver, false);
				bool flag = registryKey2 == null;
				if (flag)
				{
					registryKey2 = registryKey.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.CompanyName + "\\" + Driver, false);
				}
				flag = (registryKey2 != null);
				if (flag)
				{
					result = ((string)registryKey2.GetValue(name, null));
					return result;
				}
			}
			catch
			{
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Returns null unless the stored text splits into exactly four parts; a part that is not a
		/// number becomes 0, so "10, 20,660,x" gives [10, 20, 660, 0] and OnLoad then applies a
		/// zero height.
		/// </summary>
		private static int[] ReadDialogPositions(string Driver, string name)
		{
			string text = DsnConfigDialog.ReadDriverSetting(Driver, name);
			bool flag = !string.IsNullOrEmpty(text);
			if (flag)
			{
				string[] array = text.Split(new char[] { ',' });
				flag = (array.Length != 4);
				if (!flag)
				{
					return new int[]
					{
						StringUtil.ToInt(array[0].Trim(), 0),
						StringUtil.ToInt(array[1].Trim(), 0),
						StringUtil.ToInt(array[2].Trim(), 0),
						StringUtil.ToInt(array[3].Trim(), 0)
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Cancels any close while DialogResult is None; OnOkClick sets None after a failed save,
		/// so the dialog stays open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			bool flag = DialogResult == System.Windows.Forms.DialogResult.None;
			if (flag)
			{
				e.Cancel = true;
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// The grid's layout data is the "odbc" string in the embedded HierarchyData resources; a
		/// non-string object there makes the cast throw.
		/// </summary>
		private string GetHierarchyData()
		{
			var _res = new ResourceManager("HierarchyData", typeof(DsnConfigDialog).Assembly);
			var result = (string)_res.GetObject("odbc");
			return result;
		}

		private bool HasServerLicense()
		{
			int majorVersion = 0;
			int minorVersion = 0;
			string platform = "";
			LicenseChecker.CheckLicenseStatus(out platform, out majorVersion, ref minorVersion);
			return LicenseChecker.IsKeyValid(platform);
		}

		/// <summary>
		/// Reads the driver's "Remoting" path from its ODBCINST entry, forces it into a "4.0"
		/// subfolder, loads that assembly and creates a tab for every non-abstract type
		/// implementing the add-in interface named by the string. After that comes the license tab
		/// and its handlers for non-OEM drivers, and then the header visibility.
		/// </summary>
		private void LoadAddInPages()
		{
			string text;
			bool flag = this.driverManager.DriverConnectWithRetry(this.driver, "Remoting", "", out text, OdbcDriverManager.OdbcInstIniKeyName) <= 0;
			if (!flag)
			{
				string directoryName = Path.GetDirectoryName(text);
				string fileName = Path.GetFileName(text);
				// For example "dir\a.dll" becomes "dir\4.0\a.dll", while "dir\4.0\a.dll" is left
				// unchanged.
				flag = !directoryName.EndsWith("4.0");
				if (flag)
				{
					directoryName = Path.Combine(directoryName, "4.0");
				}
				text = Path.Combine(directoryName, fileName);
				this.tabControl.SuspendLayout();
				bool flag2 = this.HasServerLicense();
				try
				{
					var assembly = Assembly.LoadFile(text);
					// Add-in types are scanned only when the assembly contains this marker type;
					// load or type-scan failures fall to the empty outer catch and leave the
					// dialog without add-in tabs.
					var type = assembly.GetType("MelmeTro.ODBC.Remoting.Program");
					flag = (type != null);
					if (flag)
					{
						var num = 0;
						var types = assembly.GetTypes();
						for (var i = 0; i < types.Length; i++)
						{
							var t = types[i];
							// The interface is matched by its full name. The instance is then cast
							// with as, so a type that does not implement IDsnAddInPage leaves page
							// null, GetControl throws, and the inner catch reports it and moves on
							// to the next type.
							flag = !t.IsAbstract && (null != t.GetInterface("TorreDex.ICustomDSNPage"));
							if (flag)
							{
								try
								{
									var page = Activator.CreateInstance(t) as IDsnAddInPage;
									var tabPage = new TabPage();
									tabPage.BackColor = Color.Transparent;
									var value = page.GetControl();
									value.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
									tabPage.Location = new Point(4, 22);
									// The counter advances only when a matching type is reached,
									// giving custom_page_0, custom_page_1 and so on.
									tabPage.Name = "custom_page_" + num++;
									tabPage.Padding = new Padding(3);
									tabPage.Size = new Size(618, 392);
									tabPage.TabIndex = 1;
									tabPage.Text = page.GetTitle();
									tabPage.UseVisualStyleBackColor = true;
									tabPage.Controls.Add(value);
									// Attach gives the page this dialog as its IDsnConfigHost
									// before it joins the tab control; without a server license
									// each page also gets a message template to show.
									page.Attach(this);
									flag = !flag2;
									if (flag)
									{
										page.SetLicenseMessage("A server license is required to enable {0}.");
									}
									this.tabControl.Controls.Add(tabPage);
									this.addInPages.Add(page);
								}
								catch
								{
									MessageBox.Show("An add-in page can't be loaded.", "ODBC " + GetResourceManager().GetString(TitleKey));
								}
							}
						}
					}
				}
				catch
				{
				}
				this.tabControl.ResumeLayout();
			}
			var flag3 = !this.IsOem(this.driver);
			if (flag3)
			{
				this.tabControl.Controls.Add(this.licenseTabPage);
				this.UpdateLicenseInfo();
				this.buyButton.Click += new EventHandler(this.OnBuyClick);
				this.activateButton.Click += new EventHandler(this.OnActivateClick);
				this.trialButton.Click += new EventHandler(this.OnTrialClick);
			}
			this.UpdateHeaderVisibility();
		}

		private void OnDsnNameChanged(object sender, EventArgs e)
		{
			this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnNameTextBox.Text);
		}

		/// <summary>
		/// Runs the test on a worker thread while a modal progress dialog blocks this handler. The
		/// worker closes that dialog with OK after storing its outcome, and the user's Cancel
		/// aborts the worker. Whatever path is taken, a single message box reports canceled,
		/// success, the driver's message, or a generic invalid-configuration text when no message
		/// was produced, for instance when there is no builder.
		/// </summary>
		private void OnTestConnectionClick(object sender, EventArgs e)
		{
			string text = string.Empty;
			bool flag = false;
			ConnectionTestResult state;
			bool flag2 = this.connectionBuilder == null;
			if (!flag2)
			{
				this.testConnectionButton.Enabled = false;
				this.Cursor = Cursors.WaitCursor;
				try
				{
					flag2 = this.connectionBuilder.ConnectionString == null;
					if (!flag2)
					{
						this.testDialog = new ConnectionTestDialog(this);
						state = new ConnectionTestResult();
						this.StartConnectionTest(state);
						// Returns when either the worker sets the dialog's DialogResult to OK or
						// the user presses Cancel.
						flag2 = this.testDialog.ShowDialog() == DialogResult.Cancel;
						if (flag2)
						{
							flag2 = testThread == null || !testThread.IsAlive;
							if (!flag2)
							{
								testThread.Abort();
							}
							text = ErrorFactory5.Format("The connection test was canceled.", new object[0]);
						}
						else
						{
							flag = state.IsSuccess();
							if (flag)
							{
								text = ErrorFactory5.Format("The connection test was successful.", new object[0]);
							}
							else
							{
								text = ((string.IsNullOrEmpty(state.GetMessage())) ? ErrorFactory5.Format("Cannot connect to the server: invalid configuration.", new object[0]) : state.GetMessage());
							}
						}
					}
				}
				finally
				{
					this.Cursor = Cursors.Default;
					this.testConnectionButton.Enabled = true;
				}
			}
			flag2 = string.IsNullOrEmpty(text);
			if (flag2)
			{
				text = ErrorFactory5.Format("Cannot connect to the server: invalid configuration.", new object[0]);
			}
			MessageBox.Show(text, "ODBC " + GetResourceManager().GetString(TitleKey));
		}

		/// <summary>
		/// The UI SynchronizationContext is captured here, on the UI thread, so the worker can
		/// marshal the settings read back to it; the thread is STA so COM-based driver code can run
		/// on it.
		/// </summary>
		private void StartConnectionTest(ConnectionTestResult state)
		{
			this.syncContext = SynchronizationContext.Current;
			this.testThread = new Thread(new ParameterizedThreadStart(this.RunConnectionTest));
			this.testThread.SetApartmentState(ApartmentState.STA);
			this.testThread.Start(state);
		}

		/// <summary>
		/// Reads the dialog's settings on the UI thread through Send, then calls TryActivate on
		/// this thread. With no captured context the test is reported as a failure with an empty
		/// message. After an abort it only cancels driver callbacks and leaves the result empty,
		/// and in every case it releases the provider.
		/// </summary>
		private void RunConnectionTest(object obj)
		{
			ConnectionTestWorker worker = new ConnectionTestWorker();
			worker.owner = this;
			SynchronizationContext.SetSynchronizationContext(this.syncContext);
			string text = "";
			bool flag = false;
			ConnectionTestResult result = (ConnectionTestResult)obj;
			worker.session = new DriverConnection(null);
			bool flag2;
			try
			{
				flag2 = SynchronizationContext.Current != null;
				if (flag2)
				{
					SynchronizationContext current = SynchronizationContext.Current;
					current.Send(new SendOrPostCallback(worker.SendCallback), null);
					flag = worker.session.TryActivate(out text);
				}
				result.SetSuccess(flag);
				result.SetMessage(text);
				this.testDialog.DialogResult = DialogResult.OK;
			}
			catch (ThreadAbortException)
			{
				flag2 = worker.session != null;
				if (flag2)
				{
					try
					{
						worker.session.CancelCallbacks();
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				result.SetSuccess(false);
				result.SetMessage(ex.Message);
				this.testDialog.DialogResult = DialogResult.OK;
			}
			finally
			{
				flag2 = worker.session != null;
				if (flag2)
				{
					worker.session.ReleaseProvider();
				}
			}
		}

		/// <summary>
		/// Shows a success message or the error text from ResetConnection.
		/// </summary>
		private void OnResetClick(object sender, EventArgs e)
		{
			string text;
			bool flag = this.ResetConnection(out text);
			if (flag)
			{
				var text2 = ErrorFactory5.Format("Reset connection successful.", new object[0]);
				MessageBox.Show(text2, "ODBC " + GetResourceManager().GetString(TitleKey));
			}
			else
			{
				MessageBox.Show(text);
			}
		}

		/// <summary>
		/// The explorer control is added to the tables tab the first time that tab is selected.
		/// Every selection then opens or reopens the connection and refreshes which explorer
		/// features are allowed.
		/// </summary>
		private void OnTabChanged(object sender, EventArgs e)
		{
			object obj = tabControl.SelectedTab;
			bool flag = obj == tablesTabPage;
			if (flag)
			{
				flag = !tablesTabPage.Controls.Contains(this.metadataExplorer);
				if (flag)
				{
					tablesTabPage.Controls.Add(this.metadataExplorer);
				}
				this.GetConnection(true);
				UpdateExplorerFeatures();
				this.metadataExplorer.Focus();
			}
		}

		/// <summary>
		/// A grid edit makes the open connection stale: propertiesChanged makes the next
		/// GetConnection(true) reconnect, and Reset clears what the explorer has already loaded.
		/// </summary>
		private void OnPropertyValueChanged(object sender, EventArgs e)
		{
			this.propertiesChanged = true;
			this.metadataExplorer.Reset();
		}

		/// <summary>
		/// Raised by ImportDialog. Handled and message are cleared first so every early exit
		/// reports failure. The procedure runs with sessionState passed by reference, and after
		/// success the schema cache is reset so objects it created show up in later listings.
		/// </summary>
		private void OnExecuteProcedure(object sender, ProcedureEventArgs args)
		{
			var parameters = new TypedValueList();
			foreach (string current in args.Arguments().Keys)
			{
				parameters.Add(new TypedValue(current, (object)args.Arguments()[current]));
			}
			args.SetHandled(false);
			args.SetMessage(null);
			bool flag = this.connectionBuilder == null;
			if (!flag)
			{
				string text;
				this.procedureName = args.Name();
				args.SetHandled(this.GetConnection(true).RunProcedure(args.Name(), parameters, out text, ref this.sessionState));
				args.SetMessage(text);
			}
			bool flag2 = args.IsHandled();
			if (flag2)
			{
				this.GetConnection(true).ResetSchemaCache();
			}
		}

		/// <summary>
		/// Raised by DefineViewForm. The user's SQL is parsed as a single SELECT, wrapped in a view
		/// definition with the given name, rendered for the connection's dialect and executed.
		/// Parse or execution errors come back as the result text with handled left false, and with
		/// no provider connection both stay at their cleared values.
		/// </summary>
		private void OnCreateView(object sender, ViewRequestEventArgs args)
		{
			try
			{
				args.SetHandled(false);
				args.SetResult(null);
				ConnectionContext context = this.GetConnection(true).GetProviderConnection();
				bool flag = context == null;
				if (flag)
				{
					return;
				}
				SqlDialect dialect = context.GetSession();
				AlterDefinition definition = new AlterDefinition(dialect);
				definition.SetIsView(true);
				definition.SetName(QualifiedName.Begin(args.Name()).Build());
				definition.SetQuery(ParsedStatement.ParseSingle(args.SqlText()).AsSelect());
				IdentifierFormatter formatter = IdentifierFormatter.Create(dialect);
				formatter.Visit(definition);
				string sql = formatter.GetText();
				DataStatement statement = context.GetTransaction().CreateStatement(context, 1, sql);
				statement.Execute(null);
				this.createdViewName = args.Name();
				args.SetHandled(true);
			}
			catch (Exception ex)
			{
				args.SetResult(ex.Message);
			}
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}

		private void OnHelpButtonClicked(object sender, CancelEventArgs e)
		{
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}

		private void OnHelpClick(object sender, EventArgs e)
		{
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}

		/// <summary>
		/// Looks up the driver's "Help" path in ODBCINST (filling driver with the product name when
		/// empty, which persists) and opens the help file. When the lookup fails, the path is empty
		/// or ShowHelp throws, it reports that the file can't be opened, naming the file when a
		/// path was found.
		/// </summary>
		private void ShowHelpTopic(string topic)
		{
			string path = "";
			bool flag = string.IsNullOrEmpty(this.driver);
			if (flag)
			{
				this.driver = ProductInfo.ProductName;
			}
			int num = this.driverManager.DriverConnectWithRetry(this.driver, "Help", "", out path, OdbcDriverManager.OdbcInstIniKeyName);
			bool flag2 = num > 0;
			if (flag2)
			{
				flag = !string.IsNullOrEmpty(path);
				if (flag)
				{
					try
					{
						flag = string.IsNullOrEmpty(topic);
						if (flag)
						{
							Help.ShowHelp(this, path);
						}
						else
						{
							Help.ShowHelp(this, path, HelpNavigator.Topic, "/html/pg_connectiono.htm");
						}
						return;
					}
					catch
					{
					}
				}
			}
			string fileName = Path.GetFileName(path);
			flag = string.IsNullOrEmpty(fileName);
			if (flag)
			{
				MessageBox.Show(ErrorFactory5.Format("The help file cannot be opened.", new object[0]));
			}
			else
			{
				MessageBox.Show(ErrorFactory5.Format("The help file '{0}' cannot be opened.", new object[]
				{
					fileName
				}));
			}
		}

		private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("www.vendor.example");
		}

		private void OnDocumentationLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}

		private void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The support address comes from the localized resources rather than from code.
			string url = GetResourceManager().GetString(ContactSupportUrlKey);
			Process.Start(url);
		}

		private void OnBuyClick(object sender, EventArgs e)
		{
			string requestUri = string.Format("https://{0}/drivers/{1}/order/odbc/", "www.vendor.example", "SXDK-U");
			Process.Start(requestUri);
		}

		/// <summary>
		/// Runs SYS_ACTIVATELICENSE to write a .lic file to the temp folder, then tries three
		/// places to install it in order: import into the registry with REG IMPORT, copy into a
		/// dot-folder under the user profile, copy next to this assembly. The first success
		/// refreshes the license display and returns; each failure adds a line to message, and if
		/// all three fail the combined text is shown. The temp file is deleted whatever happens.
		/// </summary>
		private void OnActivateClick(object sender, EventArgs e)
		{
			bool flag = StringUtil.IsNullOrEmpty(this.productKeyTextBox.Text);
			if (flag)
			{
				MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else
			{
				string tempPath = Path.GetTempPath();
				string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				string directoryName = System.IO.Path.GetDirectoryName(System.Uri.UnescapeDataString(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath));
				string text = DriverConfig.OdbcClassName + ".lic";
				string path = System.IO.Path.Combine(tempPath, text);
				// The profile folder is a dot followed by the lower-cased publisher name, and the
				// file is named after the driver's ODBC class name plus ".lic".
				string path2 = System.IO.Path.Combine(folderPath, "." + ProductInfo.Publisher.ToLower(), text);
				string path3 = System.IO.Path.Combine(directoryName, text);
				DriverConnection conn = new DriverConnection(null);
				bool flag2;
				try
				{
					string message;
					TypedValueList parameters = new TypedValueList();
					parameters.Add(new TypedValue("ProductKey", this.productKeyTextBox.Text));
					parameters.Add(new TypedValue("FileLocation", tempPath));
					// A standalone connection is used, with the option string passed through the
					// other keyword, so the dialog's shared connection is left untouched.
					conn.SetDsnAndRefresh("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", this.GetDsnTextValue());
					flag = !conn.RunProcedure("SYS_ACTIVATELICENSE", parameters, out message, ref this.sessionState);
					if (flag)
					{
						throw new Exception(message);
					}
					try
					{
						var proc = new Process();
						try
						{
							proc.StartInfo.FileName = "REG";
							proc.StartInfo.Arguments = "IMPORT \"" + path + "\"";
							proc.StartInfo.RedirectStandardError = true;
							proc.StartInfo.UseShellExecute = false;
							proc.Start();
							proc.WaitForExit();
							// REG exits with 0 on success; on any other exit code its redirected
							// stderr becomes the first line of the error text.
							flag2 = (proc.ExitCode == 0);
							if (flag2)
							{
								this.UpdateLicenseInfo();
								return;
							}
							// The first failure sets message and later failures append to it, so
							// the final error lists every install target that was tried.
							message = string.Format("Error1: install into regedit failed, {0}\n", proc.StandardError.ReadToEnd());
						}
						finally
						{
							flag2 = proc != null;
							if (flag2)
							{
								proc.Dispose();
							}
						}
					}
					catch (Exception ex)
					{
						message = string.Format("Error1: install into regedit failed, {0}\n", ex.Message);
					}
					try
					{
						string directoryName2 = System.IO.Path.GetDirectoryName(path2);
						flag2 = StringUtil.Exists(directoryName2);
						if (!flag2)
						{
							StringUtil.CreateDirectory(directoryName2);
						}
						StringUtil.CopyFile(path, path2, true);
						this.UpdateLicenseInfo();
						return;
					}
					catch (Exception ex2)
					{
						message += string.Format("Error2: install into user home failed, {0}\n", ex2.Message);
					}
					try
					{
						StringUtil.CopyFile(path, path3, true);
						this.UpdateLicenseInfo();
						return;
					}
					catch (Exception ex3)
					{
						message += string.Format("Error3: install into driver path failed, {0}\n", ex3.Message);
					}
					// Reached only after all three install targets failed; the outer catch shows
					// the combined text.
					throw new Exception(message);
				}
				catch (Exception ex4)
				{
					MessageBox.Show(ex4.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				finally
				{
					try
					{
						conn.ReleaseProvider();
					}
					catch
					{
					}
					// Runs on every path, so the generated license file never stays in the temp
					// folder.
					flag2 = !StringUtil.Exists(path);
					if (!flag2)
					{
						try
						{
							StringUtil.DeleteFile(path);
						}
						catch
						{
						}
					}
				}
			}
		}

		private void SetLicenseControlsEnabled(bool bt_state)
		{
			this.buyButton.Enabled = bt_state;
			this.activateButton.Enabled = bt_state;
			this.trialButton.Enabled = bt_state;
			this.productKeyTextBox.Enabled = bt_state;
		}

		/// <summary>
		/// Controls are disabled while activation runs. Without a stored registered user (at least
		/// a name and an email), TrialLicenseForm asks for them and calls InstallTrialLicense
		/// itself. Otherwise the stored pair is used directly and the outcome is reported here.
		/// </summary>
		private void OnTrialClick(object sender, EventArgs e)
		{
			SetLicenseControlsEnabled(false);
			string[] registeredUser = DataSourceRegistry.GetRegisteredUser();
			bool flag0 = (registeredUser == null || registeredUser.Length < 2);
			if (flag0)
			{
				TrialLicenseForm ds = new TrialLicenseForm(this);
				ds.AddActivationHandler(new TrialLicenseForm.ActivationHandler(this.InstallTrialLicense));
				ds.ShowDialog();
			}
			else
			{
				TrialLicenseRequest request = new TrialLicenseRequest(registeredUser[0], registeredUser[1]);
				ResultEventArgs<TrialLicenseRequest> trialParam = new ResultEventArgs<TrialLicenseRequest>(request);
				InstallTrialLicense(trialParam);
				// InstallTrialLicense sets this flag on every failure path, so a true value
				// selects the failure message.
				if (trialParam.GetResult().IsActivated())
				{
					MessageBox.Show("Activated trial license failed.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					MessageBox.Show("Activated trial license successfully.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			SetLicenseControlsEnabled(true);
		}

		/// <summary>
		/// Same three-step install as OnActivateClick, but it sends name and email to
		/// SYS_INSTALLTRIALLICENSE and keeps a local state string, so the dialog's sessionState is
		/// not touched. Every failure path sets the request's activated flag before the error is
		/// shown.
		/// </summary>
		private void InstallTrialLicense(ResultEventArgs<TrialLicenseRequest> trialParam)
		{
			string name = trialParam.GetResult().GetUserName();
			string email = trialParam.GetResult().GetEmail();
			string tempPath = Path.GetTempPath();
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			string directoryName = System.IO.Path.GetDirectoryName(System.Uri.UnescapeDataString(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath));
			string fileName = DriverConfig.OdbcClassName + ".lic";
			string lic_temp = Path.Combine(tempPath, fileName);
			string lic_localappdata = Path.Combine(folderPath, "." + ProductInfo.Publisher.ToLower(), fileName);
			string lic_driverpath = Path.Combine(directoryName, fileName);
			DriverConnection valConn = new DriverConnection(null);
			bool flag;
			try
			{
				TypedValueList parameters = new TypedValueList();
				parameters.Add(new TypedValue("Name", name));
				parameters.Add(new TypedValue("Email", email));
				parameters.Add(new TypedValue("FileLocation", tempPath));
				valConn.SetDsnAndRefresh("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", this.GetDsnTextValue());
				string state = string.Empty;
				string ErrorMsg;
				if (!valConn.RunProcedure("SYS_INSTALLTRIALLICENSE", parameters, out ErrorMsg, ref state))
				{
					trialParam.GetResult().SetActivated(true);
					throw new Exception(ErrorMsg);
				}
				try
				{
					var proc = new Process();
					try
					{
						proc.StartInfo.FileName = "REG";
						proc.StartInfo.Arguments = "IMPORT \"" + lic_temp + "\"";
						proc.StartInfo.RedirectStandardError = true;
						proc.StartInfo.UseShellExecute = false;
						proc.Start();
						proc.WaitForExit();
						flag = (proc.ExitCode == 0);
						if (flag)
						{
							this.UpdateLicenseInfo();
							return;
						}
						ErrorMsg = string.Format("Error1: install into regedit failed, {0}\n", proc.StandardError.ReadToEnd());
					}
					finally
					{
						flag = proc != null;
						if (flag)
						{
							proc.Dispose();
						}
					}
				}
				catch (Exception e1)
				{
					ErrorMsg = string.Format("Error1: install into regedit failed, {0}\n", e1.Message);
				}
				try
				{
					string directoryName2 = System.IO.Path.GetDirectoryName(lic_localappdata);
					flag = StringUtil.Exists(directoryName2);
					if (!flag)
					{
						StringUtil.CreateDirectory(directoryName2);
					}
					StringUtil.CopyFile(lic_temp, lic_localappdata, true);
					this.UpdateLicenseInfo();
					return;
				}
				catch (Exception e2)
				{
					ErrorMsg += string.Format("Error2: install into user home failed, {0}\n", e2.Message);
				}
				try
				{
					StringUtil.CopyFile(lic_temp, lic_driverpath, true);
					this.UpdateLicenseInfo();
					return;
				}
				catch (Exception e3)
				{
					ErrorMsg += string.Format("Error3: install into driver path failed, {0}\n", e3.Message);
				}
				trialParam.GetResult().SetActivated(true);
				throw new Exception(ErrorMsg);
			}
			catch (Exception e)
			{
				trialParam.GetResult().SetActivated(true);
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				try
				{
					valConn.ReleaseProvider();
				}
				catch
				{
				}
				flag = !StringUtil.Exists(lic_temp);
				if (!flag)
				{
					try
					{
						StringUtil.DeleteFile(lic_temp);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Each mode saves in its own way: DSN modes write the registry, the others build
		/// resolvedString. Every add-in page then saves, stopping at the first one that fails. The
		/// okButton carries DialogResult.OK from the designer, which WinForms applies to the form
		/// on click, so a failure must set it back to None here for OnClosing to keep the dialog
		/// open.
		/// </summary>
		private void OnOkClick(object sender, EventArgs e)
		{
			bool ok = true;
			switch (this.mode)
			{
				case DsnSetupMode.DSNConfig:
					ok = this.BuildResolvedString();
					break;
				case DsnSetupMode.DoDSNAdd:
				case DsnSetupMode.DoDSNEditin:
					ok = this.SaveDsn();
					break;
				case DsnSetupMode.RTConfig:
					ok = this.BuildResolvedString();
					break;
				default:
					ok = false;
					break;
			}
			var flag = ok;
			if (flag)
			{
				var list = this.addInPages;
				foreach (var page in list)
				{
					flag = !page.Save(this.mode);
					if (flag)
					{
						ok = false;
						break;
					}
				}
			}
			flag = ok;
			if (flag)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
				return;
			}
			this.DialogResult = DialogResult.None;
		}

		/// <summary>
		/// Listing errors are swallowed and produce an empty list rather than an error; each
		/// returned row supplies four strings to a CatalogRow.
		/// </summary>
		private void LoadTables(ValueRequest<SchemaRequest, CatalogRow> panel)
		{
			List<string[]> list = null;
			try
			{
				var wSG = this.GetConnection(true);
				list = wSG.ListTables(ref this.sessionState);
			}
			catch
			{
			}
			panel.SetRows(new List<CatalogRow>());
			var flag = list == null;
			if (!flag)
			{
				var list2 = list;
				foreach (var array in list2)
				{
					panel.GetRows().Add(new CatalogRow(array[0], array[1], array[2], array[3]));
				}
			}
		}

		/// <summary>
		/// An empty table name gives an empty list without a query. An error goes to the panel, and
		/// rows are still added in finally for whatever list was obtained.
		/// </summary>
		private void LoadTableColumns(ValueRequest<CatalogRow, ColumnRow> panel)
		{
			var row = panel.GetRequest();
			var text = row.GetCatalog();
			var text2 = row.GetSchema();
			var text3 = row.GetTable();
			panel.SetRows(new List<ColumnRow>());
			List<string[]> list = null;
			try
			{
				bool flag = !string.IsNullOrEmpty(text3);
				if (flag)
				{
					list = this.GetConnection(true).ListColumns(text, text2, text3, ref this.sessionState);
				}
			}
			catch (Exception ex)
			{
				panel.SetError(ex.Message);
			}
			finally
			{
				var flag2 = list == null;
				if (!flag2)
				{
					foreach (var array in list)
					{
						panel.GetRows().Add(new ColumnRow(array[0], array[1], array[2], array[3], array[4], array[5]));
					}
				}
			}
		}

		/// <summary>
		/// Like LoadTables, but each row supplies three strings for a SchemaRow.
		/// </summary>
		private void LoadViews(ValueRequest<CatalogRequest, SchemaRow> panel)
		{
			List<string[]> list = null;
			try
			{
				list = this.GetConnection(true).ListViews(ref this.sessionState);
			}
			catch
			{
			}
			panel.SetRows(new List<SchemaRow>());
			var flag = list == null;
			if (!flag)
			{
				var list2 = list;
				foreach (var array in list2)
				{
					panel.GetRows().Add(new SchemaRow(array[0], array[1], array[2]));
				}
			}
		}

		private void LoadViewColumns(ValueRequest<SchemaRow, ColumnRow> panel)
		{
			var row = panel.GetRequest();
			var text = row.GetCatalog();
			var text2 = row.GetSchema();
			var text3 = row.GetName();
			panel.SetRows(new List<ColumnRow>());
			List<string[]> list = null;
			try
			{
				bool flag = !string.IsNullOrEmpty(text3);
				if (flag)
				{
					list = this.GetConnection(true).ListColumns(text, text2, text3, ref this.sessionState);
				}
			}
			catch (Exception ex)
			{
				panel.SetError(ex.Message);
			}
			finally
			{
				var flag2 = list == null;
				if (!flag2)
				{
					foreach (var array in list)
					{
						panel.GetRows().Add(new ColumnRow(array[0], array[1], array[2], array[3], array[4], array[5]));
					}
				}
			}
		}

		/// <summary>
		/// Lists the procedures for the requested catalog and schema and offers every one that
		/// ProcedureInfo can load for this driver. The dialog opens only if at least one was
		/// loaded; on OK the result names the procedure that OnExecuteProcedure last ran. The
		/// handler is removed in finally with a new delegate, which compares equal to the one added
		/// because it has the same target and method.
		/// </summary>
		private void RunProcedure(ValueRequestWithResult<SchemaRequest, ActivationResult> request)
		{
			var schemaRequest = request.GetRequest();
			var text = schemaRequest.GetCatalog();
			var value = schemaRequest.GetSchema();
			ImportDialog dialog = new ImportDialog();
			try
			{
				dialog.AddExecuteHandler(new EventHandler<ProcedureEventArgs>(this.OnExecuteProcedure));
				var flag = false;
				var collection = this.GetConnection(true).GetProcedureColumns(text, value);
				foreach (var current in collection)
				{
					bool flag2 = current == null;
					if (!flag2)
					{
						var procedure = ProcedureInfo.LoadProcedure(this.driver, current);
						bool flag3 = procedure == null;
						if (!flag3)
						{
							flag = true;
							dialog.AddProcedure(procedure);
						}
					}
				}
				bool flag4 = flag;
				if (flag4)
				{
					bool flag5 = dialog.ShowDialog() == DialogResult.OK;
					if (flag5)
					{
						ActivationResult result = new ActivationResult();
						result.SetSuccess(true);
						result.SetName(this.procedureName);
						request.SetResult(result);
					}
				}
			}
			finally
			{
				dialog.RemoveExecuteHandler(new EventHandler<ProcedureEventArgs>(this.OnExecuteProcedure));
			}
		}

		/// <summary>
		/// Opens DefineViewForm with OnCreateView attached; on OK the result carries the view name
		/// that OnCreateView stored while the form was open.
		/// </summary>
		private void CreateView(ValueRequestWithResult<CatalogRequest, ActivationResult> request)
		{
			DefineViewForm form = new DefineViewForm();
			form.AddCompleted(new EventHandler<ViewRequestEventArgs>(this.OnCreateView));
			try
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					var result = new ActivationResult();
					result.SetSuccess(true);
					result.SetName(this.createdViewName);
					request.SetResult(result);
				}
			}
			finally
			{
				form.RemoveCompleted(new EventHandler<ViewRequestEventArgs>(this.OnCreateView));
			}
		}

		/// <summary>
		/// Quote characters come from the registered formatter, defaulting to a double quote, and
		/// empty catalog or schema parts are left out: catalog "db", no schema and table "t" give
		/// SELECT * FROM "db"."t".
		/// </summary>
		private string BuildSelectQuery(CatalogRow db)
		{
			string quoteStart = OperationRegistry.QuoteFormatter.GetQuote(ConnectionOption.IdentifierQuoteOpen, "\"");
			string quoteEnd = OperationRegistry.QuoteFormatter.GetQuote(ConnectionOption.IdentifierQuoteClose, "\"");

			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("SELECT * FROM ");
			var flag = !StringUtil.IsNullOrEmpty(db.GetCatalog());
			if (flag)
			{
				stringBuilder.Append(quoteStart).Append(db.GetCatalog()).Append(quoteEnd).Append(".");
			}
			flag = !StringUtil.IsNullOrEmpty(db.GetSchema());
			if (flag)
			{
				stringBuilder.Append(quoteStart).Append(db.GetSchema()).Append(quoteEnd).Append(".");
			}
			stringBuilder.Append(quoteStart).Append(db.GetTable()).Append(quoteEnd);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Rewrites the request query to a limited form, reads the column metadata into six-field
		/// ColumnRows, and then reads rows until the result ends or the maximum is reached. Any
		/// error goes to the panel, and the result set is closed in every case.
		/// </summary>
		private void LoadTableData(ValueRequest<TableDataRequest, TableDataRow> panel)
		{
			var request = panel.GetRequest();
			var text = request.GetQuery();
			var num = request.GetMaxRows();
			request.SetColumns(new List<ColumnRow>());
			panel.SetRows(new List<TableDataRow>());
			ResultSet resultSet = null;
			try
			{
				var wSG = this.GetConnection(true);
				text = this.BuildLimitedQuery(wSG.GetProviderConnection(), text, num);
				resultSet = wSG.OpenCommand(text);
				var columnDefinitions = resultSet.GetColumns();
				for (var i = 0; i < columnDefinitions.Length; i++)
				{
					request.GetColumns().Add(new ColumnRow(columnDefinitions[i].GetUnitName(), columnDefinitions[i].GetDataTypeName(), columnDefinitions[i].GetRetryCount() + "", columnDefinitions[i].AllowBatch() + "", columnDefinitions[i].ForceEncryption() + "", columnDefinitions[i].GetCharset()));
				}
				var j = 0;
				// The row counter also bounds the loop because a pass-through query is returned
				// unrewritten by BuildLimitedQuery and carries no limit of its own.
				while (resultSet.Read() && j < num)
				{
					var array = new object[columnDefinitions.Length];
					for (var k = 0; k < columnDefinitions.Length; k++)
					{
						array[k] = resultSet.GetValue(k, 16);
					}
					panel.GetRows().Add(new TableDataRow(array));
					j++;
				}
			}
			catch (Exception ex)
			{
				panel.SetError(ex.Message);
			}
			finally
			{
				var flag2 = resultSet != null;
				if (flag2)
				{
					resultSet.Close();
				}
			}
		}

		/// <summary>
		/// A parsed SELECT is nested as a subquery aliased "q" under SELECT * with a numeric limit,
		/// rendered in the connection's dialect: with count 100, "SELECT a FROM t" becomes a
		/// dialect-specific form of SELECT * FROM (SELECT a FROM t) q limited to 100 rows.
		/// Unparseable SQL passes through unchanged only when pass-through is enabled, otherwise
		/// the parse error is thrown; parsed non-SELECT statements throw the localized rebuild
		/// error.
		/// </summary>
		private string BuildLimitedQuery(ConnectionContext con, string originalQuery, int count)
		{
			string text = originalQuery;
			SqlDialect dialect = con.GetSession();
			ParsedStatement parseResults = ParsedStatement.ParseSingleWithEnvironment(originalQuery, dialect);
			bool flag = parseResults.GetKind() == CommandKind.Select && parseResults.AsSelect() != null;
			if (flag)
			{
				var select = new DerivedTable(dialect);
				QualifiedName source = QualifiedName.BeginNestedQuery(parseResults.AsSelect()).WithAlias("q").End();
				select.SetFrom(source);
				var columns = new ItemList2<SqlNode>();
				columns.Add(new WildcardSource());
				select.SetColumns(columns);
				select.SetLimit(new ValueExpression(LiteralKind.Number, "" + count));
				var formatter = IdentifierFormatter.Create(dialect);
				formatter.Visit(select);
				text = formatter.GetText();
			}
			else if (parseResults.GetError() != null)
			{
				if (!con.IsPassthroughEnabled())
				{
					throw parseResults.GetError();
				}
			}
			else
			{
				throw new Exception(GetResourceManager().GetString(DsnConfigDialog.RebuildSqlErrorKey));
			}
			return text;
		}

		/// <summary>
		/// Reads the DSN's key list from odbc.ini (entries separated by null characters), keeps
		/// only keys matching a DisplayName on the builder type, and fetches each value. Values
		/// that carry a name are passed through ResolveValue, and empty ones are dropped. The
		/// builder is replaced only when at least one value was found, and its resulting connection
		/// string is returned for LoadConnectionInfo to use.
		/// </summary>
		private string LoadFromDsn(string connectionInfo)
		{
			this.dsnNameTextBox.Text = this.dsn;
			this.dsnNameTextBox.Enabled = true;
			bool flag = this.connectionBuilder == null || string.IsNullOrEmpty(this.driver) || string.IsNullOrEmpty(this.dsn);
			string result;
			if (flag)
			{
				result = string.Empty;
			}
			else
			{
				var dbConnectionStringBuilder = new DbConnectionStringBuilder();
				string valueList;
				this.driverManager.DriverConnectWithRetry(connectionInfo, null, "", out valueList, OdbcDriverManager.OdbcIniKeyName);
				bool flag2 = !string.IsNullOrEmpty(valueList);
				if (flag2)
				{
					var array = valueList.Split(new char[]
					{
						'\0'
					});
					for (var i = 0; i < array.Length; i++)
					{
						var text = array[i];
						string text2;
						bool flag3 = DsnConfigDialog.TryGetDisplayName(text, out text2);
						if (flag3)
						{
							string text3;
							this.driverManager.DriverConnectWithRetry(connectionInfo, text, "", out text3, OdbcDriverManager.OdbcIniKeyName);
							bool flag4 = !ValueParser.HasName(text3);
							if (!flag4)
							{
								text3 = this.ResolveValue(text3);
							}
							bool flag5 = !string.IsNullOrEmpty(text3);
							if (flag5)
							{
								dbConnectionStringBuilder.Add(text2, text3);
							}
						}
					}
				}
				bool flag6 = dbConnectionStringBuilder.Count > 0;
				if (flag6)
				{
					this.connectionBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
				}
				this.loaded = true;
				result = this.connectionBuilder.ConnectionString;
			}
			return result;
		}

		/// <summary>
		/// Clears sessionState, then resets credentials on the shared connection when it has a
		/// provider, or else on a temporary connection built from the DSN name, which is
		/// disconnected in finally; the shared connection is never disconnected here. An exception
		/// returns false with its message in error.
		/// </summary>
		private bool ResetConnection(out string error)
		{
			this.sessionState = "";
			error = null;
			DriverConnection wSG = this.GetConnection(false);
			DriverConnection wSG2 = null;
			bool flag;
			try
			{
				var flag2 = wSG == null || wSG.GetProviderConnection() == null;
				if (flag2)
				{
					wSG = new DriverConnection(null);
					wSG.SetDsnAndRefresh("other=TransportConnectOnOpen=false;", this.GetDsnTextValue());
					wSG2 = wSG;
				}
				flag = wSG.ResetCredentials(out error);
				return flag;
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			finally
			{
				var flag3 = wSG2 != null;
				if (flag3)
				{
					wSG2.Disconnect();
				}
			}
			flag = false;
			return flag;
		}

		/// <summary>
		/// Runtime counterpart of LoadFromDsn: keys and values come from the "ODBC" section through
		/// TryDriverConnect, the key list is split on semicolons, and the name box shows the
		/// runtime name read-only.
		/// </summary>
		private void LoadFromRuntime(string connectionInfo)
		{
			this.dsnNameTextBox.Text = this.runtimeName;
			this.dsnNameTextBox.Enabled = false;
			bool flag = this.connectionBuilder == null || string.IsNullOrEmpty(this.driver) || string.IsNullOrEmpty(this.dsn);
			if (!flag)
			{
				var dbConnectionStringBuilder = new DbConnectionStringBuilder();
				string valueList;
				this.driverManager.TryDriverConnect(this.dsn, "ODBC", null, out valueList);
				bool flag2 = !string.IsNullOrEmpty(valueList);
				if (flag2)
				{
					var array = valueList.Split(new char[]
					{
						';'
					});
					for (var i = 0; i < array.Length; i++)
					{
						var text = array[i];
						string text2;
						bool flag3 = DsnConfigDialog.TryGetDisplayName(text, out text2);
						if (flag3)
						{
							string text3;
							this.driverManager.TryDriverConnect(this.dsn, "ODBC", text, out text3);
							bool flag4 = !ValueParser.HasName(text3);
							if (!flag4)
							{
								text3 = this.ResolveValue(text3);
							}
							bool flag5 = !string.IsNullOrEmpty(text3);
							if (flag5)
							{
								dbConnectionStringBuilder.Add(text2, text3);
							}
						}
					}
				}
				bool flag6 = dbConnectionStringBuilder.Count > 0;
				if (flag6)
				{
					this.connectionBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
				}
				this.loaded = true;
			}
		}

		/// <summary>
		/// Compares the key, ignoring case, with the DisplayName of each property on the builder
		/// type and returns the attribute's own spelling: "user" matches a property shown as "User"
		/// and yields "User". The first match wins, and properties without the attribute are
		/// skipped.
		/// </summary>
		private static bool TryGetDisplayName(string key, out string keyDescription)
		{
			keyDescription = "";
			Type type = ProductInfo.ConnectionBuilderType;
			PropertyInfo[] properties = type.GetProperties();
			for (var i = 0; i < properties.Length; i++)
			{
				var propertyInfo = properties[i];
				var array = propertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
				bool flag = array.Length > 0;
				if (flag)
				{
					bool flag2 = StringUtil.EqualsIgnoreCase(key, array[0].DisplayName);
					if (flag2)
					{
						keyDescription = array[0].DisplayName;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the shared connection on first use. With connect set, a provider that is open
		/// but stale after grid edits is released first, and a missing or closed provider is then
		/// reopened from the builder's string and the DSN name. With connect false the connection
		/// is returned as it is, possibly without a provider.
		/// </summary>
		private DriverConnection GetConnection(bool connect)
		{
			bool flag = connection == null;
			if (flag)
			{
				connection = new DriverConnection(null);
			}
			// propertiesChanged is cleared only when an open provider is actually released; if
			// none was open, the flag stays set until a later call finds one open.
			flag = propertiesChanged && connection.GetProviderConnection() != null && connection.GetProviderConnection().IsOpen() && connect;
			if (flag)
			{
				connection.ReleaseProvider();
				propertiesChanged = false;
			}
			flag = (connection.GetProviderConnection() == null || !connection.GetProviderConnection().IsOpen()) && connect;
			if (flag)
			{
				connection.SetDsnAndRefresh(this.connectionBuilder.ConnectionString, this.GetDsnTextValue());
			}
			return connection;
		}

		/// <summary>
		/// Checks each table named in the ForeignKeyTables setting, after unquoting, and returns
		/// true at the first one with any foreign key; with no provider or no such table the answer
		/// is false.
		/// </summary>
		private bool HasForeignKeys()
		{
			DriverConnection wSG = this.GetConnection(true);
			bool flag = wSG.GetProviderConnection() != null;
			if (flag)
			{
				string[] array = wSG.GetProviderConnection().GetStringArraySetting(ConnectionOption.ForeignKeyTables);
				foreach (string tableId in array)
				{
					SchemaEntry[] constraintDefinitions = wSG.GetProviderConnection().GetForeignKeys(wSG.GetDatabaseName(), wSG.GetServerVersion(), StringUtil.Unquote(tableId));
					flag = (constraintDefinitions != null && constraintDefinitions.Length > 0);
					if (flag)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// With RealDB set the answer is always false. Otherwise the Location option of the open
		/// provider is used, or the DefaultLocation property when no provider exists, and any
		/// non-empty value counts.
		/// </summary>
		private bool HasLocation()
		{
			bool flag = StringUtil.ToBool(DriverConfig.GetProperty("RealDB"), false);
			string text;
			DriverConnection wSG;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				wSG = this.GetConnection(true);
				flag = (wSG.GetProviderConnection() != null);
				if (flag)
				{
					text = wSG.GetProviderConnection().GetConnectionOption("Location");
				}
				else
				{
					text = DriverConfig.GetProperty("DefaultLocation");
				}
				result = !StringUtil.IsNullOrEmpty(text);
			}
			return result;
		}

		/// <summary>
		/// When the connection string names a DSN, that DSN's stored settings are loaded and each
		/// keyword takes the connection string's value if it has one (looked up by lower-cased
		/// keyword), else the stored value; keywords found only in the connection string are not
		/// carried over. Without a DSN the whole string is assigned to the builder as it is. The
		/// name box is cleared and disabled; edit mode re-enables it afterwards in OnLoad.
		/// </summary>
		private void LoadConnectionInfo(string connectInfo)
		{
			this.dsnNameTextBox.Text = "";
			this.dsnNameTextBox.Enabled = false;
			string text = string.Empty;
			CookieJar values = ConnectionHelper.ParseConnectionString(connectInfo);
			bool flag = values.ContainsKey("dsn");
			if (flag)
			{
				text = (values.GetValue("dsn") as string);
			}
			flag = !StringUtil.IsNullOrEmpty(text);
			if (flag)
			{
				this.dsn = text;
				var dbConnectionStringBuilder = new DbConnectionStringBuilder();
				var parser = new ConnectionStringParser(this.LoadFromDsn(this.dsn));
				SettingEntry kvp = parser.ReadPair();
				while (kvp != null)
				{
					// For each parsed pair, Value is used as the keyword and Label as the stored
					// value.
					flag = (kvp.Value != null && values.ContainsKey(kvp.Value.ToLower()));
					if (flag)
					{
						dbConnectionStringBuilder.Add(kvp.Value, values.GetValue(kvp.Value.ToLower()));
					}
					else
					{
						dbConnectionStringBuilder.Add(kvp.Value, kvp.Label);
					}
					kvp = parser.ReadPair();
				}
				this.connectionBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
			}
			else
			{
				flag = (this.connectionBuilder != null);
				if (flag)
				{
					flag = !string.IsNullOrEmpty(connectInfo);
					if (flag)
					{
						this.connectionBuilder.ConnectionString = connectInfo;
					}
				}
			}
		}

		/// <summary>
		/// In "AUTO" mode the user and system DSNs are written into every registry view where the
		/// driver is registered: the native ODBCINST key adds the 64-bit scope and the WOW6432Node
		/// key the 32-bit one. The system name drops a trailing " Source" and adds " Sys", so
		/// "Sales Source" and "Sales" both become "Sales Sys". Both writes are attempted, and true
		/// is returned only if both succeed. Other modes write once to the current scope.
		/// </summary>
		private bool SaveDsn()
		{
			bool flag = "AUTO".Equals(this.authMode);
			bool result;
			if (flag)
			{
				Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + this.driver);
				Microsoft.Win32.RegistryKey registryKey2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + this.driver);
				DsnScope userScope = 0;
				flag = (registryKey2 != null);
				if (flag)
				{
					userScope |= DsnScope.User32;
				}
				flag = (registryKey != null);
				if (flag)
				{
					userScope |= DsnScope.User64;
				}
				var dsnName = this.dsnNameTextBox.Text;
				bool userWritten = this.WriteDsn(dsnName, userScope);
				DsnScope systemScope = 0;
				flag = (registryKey2 != null);
				if (flag)
				{
					systemScope |= DsnScope.System32;
				}
				flag = (registryKey != null);
				if (flag)
				{
					systemScope |= DsnScope.System64;
				}
				string systemDsnName = (dsnName.EndsWith(SourceSuffix)
				         ? dsnName.Substring(0, dsnName.Length - SourceSuffix.Length)
				         : dsnName) + SysSuffix;
				bool systemWritten = this.WriteDsn(systemDsnName, systemScope);
				result = userWritten && systemWritten;
			}
			else
			{
				result = this.WriteDsn(this.dsnNameTextBox.Text, DataSourceRegistry.GetCurrentScope());
			}
			return result;
		}

		/// <summary>
		/// Joins the builder's string with each add-in page's string, then finds a capability value
		/// under the primary key name, the fallback name, or the same two names inside the OTHER
		/// value. Every keyword is trimmed, persisted ones are rewritten with ResolveSetting using
		/// that capability, and each is stored under the DSN.
		/// </summary>
		private void WriteDsnValues(string DSN, DsnScope scope)
		{
			var stringBuilder = new StringBuilder(this.connectionBuilder.ConnectionString);
			foreach (var current in this.addInPages)
			{
				bool flag = !string.IsNullOrEmpty(current.GetConnectionString());
				if (flag)
				{
					stringBuilder.Append(";").Append(current.GetConnectionString());
				}
			}
			var capability = this.GetConnectionValue(stringBuilder.ToString(), ConnectionSettings3.PrimaryKeyName);
			capability = (string.IsNullOrEmpty(capability) ? this.GetConnectionValue(stringBuilder.ToString(), ConnectionSettings3.FallbackKeyName) : capability);
			bool flag2 = !string.IsNullOrEmpty(capability);
			if (!flag2)
			{
				var other = this.GetConnectionValue(stringBuilder.ToString(), "OTHER");
				try
				{
					capability = this.GetConnectionValue(other, ConnectionSettings3.PrimaryKeyName);
					capability = (string.IsNullOrEmpty(capability) ? this.GetConnectionValue(other, ConnectionSettings3.FallbackKeyName) : capability);
				}
				catch (Exception)
				{
				}
			}
			// The session is created only to ask IsPersisted which keywords get resolved.
			ConnectionContext session = new ConnectionSession("dummy");
			var values = ConnectionHelper.ParseConnectionString(stringBuilder.ToString());
			var keys = values.GetKeyEnumerator();
			while (keys.MoveNext())
			{
				var keyWord = (keys.GetCurrent() as string);
				bool flag3 = string.IsNullOrEmpty(keyWord);
				if (!flag3)
				{
					var text = (values.GetValue(keyWord) as string);
					flag3 = text != null;
					if (flag3)
					{
						text = text.Trim();
					}
					flag3 = ValueParser.IsPersisted(session, keyWord);
					if (flag3)
					{
						text = this.ResolveSetting(text, capability);
					}
					DataSourceRegistry.SetDataSourceValue(scope, DSN, keyWord, text);
				}
			}
		}

		/// <summary>
		/// Registers the DSN for the driver and clears its old values before writing the new ones,
		/// so keywords removed in the grid do not stay in the registry; a registration error is
		/// shown and returns false.
		/// </summary>
		private bool WriteDsn(string DSN, DsnScope scope)
		{
			bool result;
			try
			{
				DataSourceRegistry.WriteDataSource(scope, DSN, this.driver);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
				return result;
			}
			DataSourceRegistry.ClearDataSourceValues(scope, DSN);
			this.WriteDsnValues(DSN, scope);
			result = true;
			return result;
		}

		/// <summary>
		/// Builds the same merged and resolved keyword set as WriteDsnValues, but into a new
		/// builder of the product's type, and stores the result with sessionState joined on. It
		/// returns false only when that type cannot be created as a DbConnectionStringBuilder.
		/// </summary>
		private bool BuildResolvedString()
		{
			this.resolvedString = null;
			var dbConnectionStringBuilder = Activator.CreateInstance(ProductInfo.ConnectionBuilderType) as DbConnectionStringBuilder;
			bool flag = dbConnectionStringBuilder != null;
			bool result;
			if (flag)
			{
				var stringBuilder = new StringBuilder(this.connectionBuilder.ConnectionString);
				foreach (var current in this.addInPages)
				{
					bool flag2 = !string.IsNullOrEmpty(current.GetConnectionString());
					if (flag2)
					{
						stringBuilder.Append(";").Append(current.GetConnectionString());
					}
				}
				var text = this.GetConnectionValue(stringBuilder.ToString(), ConnectionSettings3.PrimaryKeyName);
				text = (string.IsNullOrEmpty(text) ? this.GetConnectionValue(stringBuilder.ToString(), ConnectionSettings3.FallbackKeyName) : text);
				bool flag3 = !string.IsNullOrEmpty(text);
				if (!flag3)
				{
					var value = this.GetConnectionValue(stringBuilder.ToString(), "OTHER");
					text = this.GetConnectionValue(value, ConnectionSettings3.PrimaryKeyName);
					text = (string.IsNullOrEmpty(text) ? this.GetConnectionValue(value, ConnectionSettings3.FallbackKeyName) : text);
				}
				ConnectionContext session = new ConnectionSession("dummy");
				var values = ConnectionHelper.ParseConnectionString(stringBuilder.ToString());
				var keys = values.GetKeyEnumerator();
				while (keys.MoveNext())
				{
					var keyWord = (keys.GetCurrent() as string);
					flag3 = !string.IsNullOrEmpty(keyWord);
					if (flag3)
					{
						var text2 = (values.GetValue(keyWord) as string);
						flag3 = text2 != null;
						if (flag3)
						{
							text2 = text2.Trim();
						}
						flag3 = ValueParser.IsPersisted(session, keyWord);
						if (flag3)
						{
							text2 = this.ResolveSetting(text2, text);
						}
						dbConnectionStringBuilder.Add(keyWord, text2);
					}
				}
				this.resolvedString = DriverConnection.JoinConnectionValue(dbConnectionStringBuilder.ConnectionString, this.sessionState);
				result = true;
				return result;
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Chooses the license text from beta, valid and trial state (beta texts show days
		/// remaining, expired when days is 0 or less) and which license controls show. A valid full
		/// license shows only the stored key; a valid or expired trial offers buy and activate; no
		/// license of either kind also offers the trial button. Then it lays the controls out in a
		/// row after the activation label.
		/// </summary>
		private void UpdateLicenseInfo()
		{
			int days = -1;
			string text;
			bool isBeta = false;
			bool isValid = false;
			bool isTrial = false;
			isValid = LicenseChecker.GetTrialLicense(out text, out isBeta, out isTrial, out days);
			bool flag = isBeta;
			if (flag)
			{
				flag = (days <= 0);
				if (flag)
				{
					this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(DsnConfigDialog.BetaExpiredKey), days);
				}
				else
				{
					this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(DsnConfigDialog.BetaKey), days);
				}
			}
			else
			{
				flag = isValid;
				if (flag)
				{
					flag = isTrial;
					if (flag)
					{
						this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(DsnConfigDialog.TrialKey), days);
					}
					else
					{
						this.licenseTypeLabel.Text = text;
						this.licenseKeyInfoLabel.Text = LicenseManager.ReadLicenseKeyFromStore();
					}
				}
				else
				{
					flag = isTrial;
					if (flag)
					{
						this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(DsnConfigDialog.TrialExpiredKey), days);
					}
					else
					{
						this.licenseTypeLabel.Text = text;
					}
				}
			}
			this.productNameLabel.Text = ProductInfo.ProductDisplayName;
			this.productVersionLabel.Text = string.Format(GetResourceManager().GetString(DsnConfigDialog.ProductVersionKey), "24.0.9175.0");
			this.companyLabel.Text = string.Format("{0}", "Vendor Example Ltd.");
			this.websiteLinkLabel.Text = string.Format("{0}", "www.vendor.example");
			// The website link is placed right after the company label, whose auto-sized width
			// depends on its text.
			this.websiteLinkLabel.Left = this.companyLabel.Left + this.companyLabel.Width;
			flag = isValid;
			if (flag)
			{
				flag = isTrial;
				if (flag)
				{
					this.licenseKeyInfoLabel.Visible = false;
					this.buyButton.Visible = true;
					this.activationLabel.Visible = true;
					this.productKeyTextBox.Visible = true;
					this.activateButton.Visible = true;
					this.trialButton.Visible = false;
				}
				else
				{
					this.licenseKeyInfoLabel.Visible = true;
					this.buyButton.Visible = false;
					this.activationLabel.Visible = false;
					this.productKeyTextBox.Visible = false;
					this.activateButton.Visible = false;
					this.trialButton.Visible = false;
				}
			}
			else
			{
				flag = isTrial;
				if (flag)
				{
					this.licenseKeyInfoLabel.Visible = false;
					this.buyButton.Visible = true;
					this.activationLabel.Visible = true;
					this.productKeyTextBox.Visible = true;
					this.activateButton.Visible = true;
					this.trialButton.Visible = false;
				}
				else
				{
					this.licenseKeyInfoLabel.Visible = false;
					this.buyButton.Visible = true;
					this.activationLabel.Visible = true;
					this.productKeyTextBox.Visible = true;
					this.activateButton.Visible = true;
					this.trialButton.Visible = true;
				}
			}
			this.licenseTypeLabel.Left = this.activationLabel.Left + this.activationLabel.Width;
			this.productKeyTextBox.Left = this.activationLabel.Left + this.activationLabel.Width;
			// The key box is widened to at least the license type label's width, and the buttons
			// are then placed after the key box's right edge.
			this.productKeyTextBox.Width = Math.Max(this.licenseTypeLabel.Width, this.productKeyTextBox.Width);
			this.buyButton.Left = this.productKeyTextBox.Left + this.productKeyTextBox.Width + this.buyButton.Margin.Left;
			this.activateButton.Left = this.productKeyTextBox.Left + this.productKeyTextBox.Width + this.activateButton.Margin.Left;
			this.trialButton.Left = this.activateButton.Right + this.trialButton.Margin.Left;
		}

		/// <summary>
		/// Parses the connection string and returns the trimmed value of the first keyword that
		/// matches capability, ignoring case: "Driver={X};DSN=s" with "DSN" gives "s". Empty input,
		/// no match or a non-string value gives null.
		/// </summary>
		private string GetConnectionValue(string connectInfo, string capability)
		{
			bool flag = !String.IsNullOrEmpty(connectInfo);
			string result;
			if (flag)
			{
				CookieJar values = ConnectionHelper.ParseConnectionString(connectInfo);
				ConnectionStringEnumerator keys = values.GetKeyEnumerator();
				while (keys.MoveNext())
				{
					string text = keys.GetCurrent() as string;
					flag = !string.IsNullOrEmpty(text);
					if (flag)
					{
						string value = values.GetValue(text) as string;
						flag = (StringUtil.EqualsIgnoreCase(capability, text) && value != null);
						if (flag)
						{
							result = value.Trim();
							return result;
						}
					}
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Prefers an explicit DRIVER value; otherwise the DSN name is looked up in the ODBC Data
		/// Sources section of odbc.ini, whose value there is the driver name.
		/// </summary>
		private string GetDriverName(string connectionInfo)
		{
			string text = this.GetConnectionValue(connectionInfo, "DRIVER");
			bool flag = !string.IsNullOrEmpty(text);
			if (!flag)
			{
				string text2 = this.GetConnectionValue(connectionInfo, "DSN");
				flag = !string.IsNullOrEmpty(text2);
				if (flag)
				{
					this.driverManager.DriverConnectWithRetry(OdbcDriverManager.DataSourcesKeyName, text2, "", out text, OdbcDriverManager.OdbcIniKeyName);
				}
			}
			return text;
		}

		/// <summary>
		/// OEM is true only when the driver's ODBCINST entry has an OEM value equal to "TRUE",
		/// ignoring case.
		/// </summary>
		private bool IsOem(string Driver)
		{
			string valueList;
			this.driverManager.DriverConnectWithRetry(Driver, "OEM", "", out valueList, OdbcDriverManager.OdbcInstIniKeyName);
			bool flag = valueList != null && valueList.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Same lookup as ShowHelpTopic, including setting driver to the product name when empty;
		/// an empty result makes OnLoad remove the Help button.
		/// </summary>
		private string GetHelpPath()
		{
			string text = "";
			bool flag = string.IsNullOrEmpty(this.driver);
			if (flag)
			{
				this.driver = ProductInfo.ProductName;
			}
			this.driverManager.DriverConnectWithRetry(this.driver, "Help", "", out text, OdbcDriverManager.OdbcInstIniKeyName);
			return text;
		}

		private void UpdateHeaderVisibility()
		{
			// The logo header shows only for drivers that are not OEM and when the WhiteLabel
			// property is not "TRUE".
			bool flag = !IsOem(this.driver) && !StringUtil.AreEqual(DriverConfig.GetProperty("WhiteLabel"), "TRUE");
			if (flag)
			{
				headerPanel.Visible = true;
			}
			else
			{
				headerPanel.Visible = false;
			}
		}

		private sealed class NativeMethods
		{
			[DllImport("user32.dll", EntryPoint = "ShowWindow")]
			public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		}

		/// <summary>
		/// Modal marquee dialog shown during a connection test; its Cancel button gives
		/// DialogResult.Cancel, which OnTestConnectionClick treats as a request to abort the
		/// worker.
		/// </summary>
		private sealed class ConnectionTestDialog : Form
		{
			private Button cancelButton;
			private ProgressBar progressBar;
			private Label messageLabel;

			public ConnectionTestDialog(Form parent)
			{
				InitializeComponent();
				CenterOnParent(this, parent);
			}

			private void InitializeComponent()
			{
				cancelButton = new Button();
				progressBar = new System.Windows.Forms.ProgressBar();
				messageLabel = new Label();
				SuspendLayout();
				cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				cancelButton.Location = new Point(197, 53);
				cancelButton.Name = "N";
				cancelButton.Size = new Size(75, 23);
				cancelButton.TabIndex = 0;
				cancelButton.Text = DsnConfigDialog.GetResourceManager().GetString(DsnConfigDialog.TestConnectionButtonKey);
				cancelButton.UseVisualStyleBackColor = true;
				cancelButton.Click += new EventHandler(OnCancelClick);
				progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				progressBar.Location = new Point(12, 12);
				progressBar.MarqueeAnimationSpeed = 30;
				progressBar.Name = "F";
				progressBar.Size = new Size(260, 23);
				progressBar.Style = ProgressBarStyle.Marquee;
				progressBar.TabIndex = 1;
				messageLabel.AutoSize = true;
				messageLabel.Location = new Point(9, 38);
				messageLabel.Name = "x";
				messageLabel.Size = new Size(21, 13);
				messageLabel.TabIndex = 2;
				messageLabel.Text = DsnConfigDialog.GetResourceManager().GetString(DsnConfigDialog.TestConnectionLabelKey);
				AcceptButton = cancelButton;
				AutoScaleDimensions = new SizeF(6f, 13f);
				AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				ClientSize = new Size(284, 88);
				Controls.Add(messageLabel);
				Controls.Add(progressBar);
				Controls.Add(cancelButton);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				ShowIcon = false;
				ShowInTaskbar = false;
				Name = "tHk";
				Text = DsnConfigDialog.GetResourceManager().GetString(DsnConfigDialog.TestConnectionTitleKey);
				ResumeLayout(false);
				PerformLayout();
			}

			/// <summary>
			/// Centers on the parent's desktop position: a parent at (100,100) of 660x550 and a
			/// dialog of 300x130 put the dialog at (100+330-150, 100+275-65) = (280, 310).
			/// </summary>
			private void CenterOnParent(Form dialog, Form parent)
			{
				int num = parent.DesktopLocation.X + parent.Width / 2 - dialog.Width / 2;
				int num2 = parent.DesktopLocation.Y + parent.Height / 2 - dialog.Height / 2;
				Point location = new Point(num, num2);
				dialog.StartPosition = FormStartPosition.Manual;
				dialog.Location = location;
			}

			/// <summary>
			/// Close is routed through Invoke on the dialog's own handle.
			/// </summary>
			private void OnCancelClick(object sender, EventArgs e)
			{
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
				Invoke(new Action(CloseDialog));
			}

			private void CloseDialog()
			{
				Close();
			}
		}

		/// <summary>
		/// Written by the worker thread before it sets the dialog's result, and read on the UI
		/// thread after ShowDialog returns.
		/// </summary>
		private sealed class ConnectionTestResult
		{
			private bool success;
			private string message;

			public bool IsSuccess()
			{
				return this.success;
			}

			public void SetSuccess(bool value)
			{
				this.success = value;
			}

			public string GetMessage()
			{
				return this.message;
			}

			public void SetMessage(string value)
			{
				this.message = value;
			}
		}

		private sealed class ConnectionTestWorker
		{
			public DriverConnection session;
			public DsnConfigDialog owner;

			/// <summary>
			/// Runs on the UI thread through SynchronizationContext.Send, so the grid's builder and
			/// the name box are read there, and their values are copied into the test session.
			/// </summary>
			public void SendCallback(object state)
			{
				this.session.ApplyConnectionValues(this.owner.GetDsnName(), this.owner.GetDsnTextValue(), this.owner.connectionBuilder.ConnectionString);
			}
		}
	}
}
