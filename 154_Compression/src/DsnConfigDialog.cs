/*
 * Builds and runs a Windows Forms dialog that configures an ODBC data source. A caller first picks
 * one of four setup modes through a Use* method and then shows the dialog. OnLoad creates a
 * connection string builder, fills it from the registry, the settings store or an input connection
 * string, and shows it in the property grid. The Test, Reset, Tables and license actions all share
 * one lazily opened DriverConnection2 plus the extraProperties string, which is passed by
 * reference into its calls. On OK, the dialog either registers the DSN through DriverRegistry or
 * stores a finished connection string for the caller to read through GetResultConnectionString.
 */
namespace Compression {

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

  /// <summary>
  /// The dialog keeps its state in fields across the whole modal session. The Use* methods set the
  /// mode and inputs before OnLoad runs, the event handlers change the builder and the connection,
  /// and the public getters are meant to be read after the dialog closes.
  /// </summary>
  internal class DsnConfigDialog: Form, IConfigDialog {
    private PictureBox logoPictureBox;
    private TabControl tabControl;
    private TabPage connectionTabPage;
    private TabPage licenseTabPage;
    private TabPage tablesTabPage;
    private Label dsnLabel;
    private GroupBox dsnGroupBox;
    private GroupBox connectionPropertiesGroupBox;
    private GroupBox productInfoGroupBox;
    private GroupBox licenseInfoGroupBox;
    private GroupBox technicalResourcesGroupBox;
    private TextBox dsnTextBox;
    private TextBox productKeyTextBox;
    private Button okButton;
    private Button testConnectionButton;
    private Button resetButton;
    private Button cancelButton;
    private Button helpButton;
    private Button buyButton;
    private Button activateButton;
    private Button trialActivateButton;
    private ConnectionPropertyGrid propertyGrid;
    private Label productNameLabel;
    private Label productVersionLabel;
    private Label companyLabel;
    private LinkLabel websiteLinkLabel;
    private Label copyrightLabel;
    private Label licenseTypeTitleLabel;
    private Label licenseTypeLabel;
    private Label licenseTextLabel;
    private Label licenseActivationLabel;
    private LinkLabel documentationLinkLabel;
    private LinkLabel contactSupportLinkLabel;
    private Panel headerPanel;
    private Panel contentPanel;
    private MetadataExplorerControl metadataExplorer;

    /// <summary>
    /// Designer container released in Dispose. InitializeComponent never assigns it, so it stays
    /// null unless other code sets it.
    /// </summary>
    private IContainer components = null;
    /// <summary>
    /// Shared by every instance and created on the first GetResources call. Each user-visible text
    /// key below is looked up through it.
    /// </summary>
    private static ResourceManager resources;
    private static readonly string X64Suffix = " x64";
    /// <summary>
    /// SaveDsn strips this suffix from the user DSN name before it appends SysSuffix to build the
    /// system DSN name.
    /// </summary>
    private static readonly string SourceSuffix = " Source";
    private static readonly string SysSuffix = " Sys";
    /// <summary>
    /// Keys into the DSNConfigDlg resource set. Most of them name a control and its property, so
    /// the designer code can fetch localized text.
    /// </summary>
    private static readonly string TableLoadingKey = "TEXT_TABLE_LOADING.Text";
    private static readonly string TableAddNewKey = "TEXT_TABLE_ADD_NEW.Text";
    private static readonly string ViewAddNewKey = "TEXT_VIEW_ADD_NEW.Text";
    private static readonly string ConnectionTabKey = "tabConnection.Text";
    private static readonly string LicenseTabKey = "tabLicense.Text";
    private static readonly string DsnGroupKey = "groupDSN.Text";
    private static readonly string ConnectionPropertiesGroupKey = "groupConnProp.Text";
    private static readonly string ProductInfoGroupKey = "grpProductInformation.Text";
    private static readonly string LicenseInfoGroupKey = "grpLicenseInformation.Text";
    private static readonly string TechnicalResourcesGroupKey = "grpTechnicalResources.Text";
    private static readonly string TestConnectionKey = "btTestConnection.Text";
    private static readonly string ResetKey = "btReset.Text";
    private static readonly string DsnLabelKey = "titleLabel1.Text";
    private static readonly string TablesTabKey = "tabTables.Text";
    private static readonly string TablesGroupKey = "groupTables.Text";
    private static readonly string NameColumnKey = "nameColumn.HeaderText";
    private static readonly string TypeColumnKey = "typeColumn.HeaderText";
    private static readonly string SizeColumnKey = "sizeColumn.HeaderText";
    private static readonly string KeyColumnKey = "keyColumn.HeaderText";
    private static readonly string ReadonlyColumnKey = "readonlyColumn.HeaderText";
    private static readonly string DescriptionColumnKey = "descColumn.HeaderText";
    private static readonly string TitleLabel2Key = "titleLabel2.Text";
    private static readonly string TitleLabel3Key = "titleLabel3.Text";
    private static readonly string ProductNameKey = "lbLicenseInfoProdName.Text";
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
    /// <summary>
    /// The four license message keys are format strings. UpdateLicenseInfo passes them the day
    /// count from LicenseHelper as argument {0}.
    /// </summary>
    private static readonly string BetaExpiredKey = "INFO_BETA_EXPIRED";
    private static readonly string BetaKey = "INFO_BETA";
    private static readonly string TrialExpiredKey = "INFO_TRIAL_EXPIRED";
    private static readonly string TrialKey = "INFO_TRIAL";
    private static readonly string TestConnectionTitleKey = "lbTestConnectionTitle.Text";
    private static readonly string TestConnectionLabelKey = "lbTestConnectionLabel.Text";
    private static readonly string TestConnectionButtonKey = "lbTestConnectionButton.Text";
    private static readonly string RebuildSqlErrorKey = "rebuildSQLError.Text";

    /// <summary>
    /// The one connection shared by the Tables tab, the explorer callbacks and reset. GetConnection
    /// creates it on first use, and OnClosed disconnects it.
    /// </summary>
    private DriverConnection2 connection;
    /// <summary>
    /// Its type comes from ProductInfo.ConnectionStringBuilderType in OnLoad. If that type is null,
    /// the field stays null and the test, build and load paths that check it do nothing.
    /// </summary>
    private DbConnectionStringBuilder connectionStringBuilder;
    private String driverName;
    private String selectedDsn;
    private String inputConnectionString;
    private String presetDsnText;
    private bool dsnSettingsLoaded;
    /// <summary>
    /// Chosen by the last Use* call. OnLoad and OnOkClick both switch on it, so it must be set
    /// before the form is shown.
    /// </summary>
    private DsnSetupMode setupMode;
    /// <summary>
    /// The value "AUTO" makes SaveDsn register both a user DSN and a system DSN. Any other value
    /// registers only one.
    /// </summary>
    private String driverMode;
    private String resultConnectionString;
    /// <summary>
    /// Passed by ref into table, column, view and procedure calls, and joined onto every connection
    /// string this dialog hands out. ResetConnection clears it.
    /// </summary>
    private String extraProperties;
    /// <summary>
    /// CreateView and CreateTable read these after their forms close with OK. They report them as
    /// the name of the new object.
    /// </summary>
    private String createdViewName;
    private String createdTableName;
    private List<IAddInPage> addInPages;
    /// <summary>
    /// The thread, the captured UI context and the progress dialog for a single connection test.
    /// They are replaced on each click of Test Connection.
    /// </summary>
    private DsnConfigDialog.TestConnectionDialog testDialog;
    private Thread testThread;
    private SynchronizationContext testContext;
    private bool busy = false;
    private IniSettingsStore settingsStore = new IniSettingsStore();
    /// <summary>
    /// Set by any property grid edit. It tells GetConnection to release the current client, so the
    /// next connect uses the edited settings.
    /// </summary>
    private bool propertiesChanged = false;
    private String[] secretPropertyNames = ProductInfo.SecretPropertyNames;

    /// <summary>
    /// Attaches handlers after the designer code has run. If InitializeComponent throws, the
    /// message box shows the error, and none of the handlers below are attached.
    /// </summary>
    public DsnConfigDialog() {
      try {
        InitializeComponent();
        this.dsnTextBox.TextChanged += new System.EventHandler(this.OnDsnTextChanged);
        this.testConnectionButton.Click += new System.EventHandler(this.OnTestConnectionClick);
        this.resetButton.Click += new System.EventHandler(this.OnResetClick);
        this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
        this.tabControl.SelectedIndexChanged += new EventHandler(OnTabChanged);
        this.okButton.Click += new EventHandler(this.OnOkClick);
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);
        this.helpButton.Click += new EventHandler(OnHelpClick);
        this.websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnWebsiteLinkClicked);
        this.documentationLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnDocumentationLinkClicked);
        this.contactSupportLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnContactSupportLinkClicked);
        this.dsnSettingsLoaded = false;
        this.HelpButton = true;
        this.HelpButtonClicked += new CancelEventHandler(OnHelpButtonClicked);
        this.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
        // This runs after InitializeComponent, so CenterScreen replaces the CenterParent value set
        // there.
        this.StartPosition = FormStartPosition.CenterScreen;
        this.addInPages = new List<IAddInPage>();
      } catch (Exception e) {
        MessageBox.Show(e.Message);
      }
    }

    /// <summary>
    /// Gives the metadata explorer callbacks into this dialog. Every list, create and query action
    /// in the Tables tab goes through GetConnection on the shared connection. OnLoad calls this
    /// once.
    /// </summary>
    private void RegisterExplorerProviders() {
      metadataExplorer.AddTableListProvider(new TableListProvider(LoadTables));
      metadataExplorer.AddTableColumnsProvider(new TableColumnsProvider(LoadTableColumns));
      metadataExplorer.AddViewListProvider(new ViewListProvider(LoadViews));
      metadataExplorer.AddViewColumnsProvider(new ViewColumnsProvider(LoadViewColumns));
      metadataExplorer.AddViewCreator(new ViewCreator(CreateView));
      metadataExplorer.AddTableCreator(new TableCreator(CreateTable));
      metadataExplorer.AddQueryExecutor(new QueryExecutor(RunQuery));
      metadataExplorer.AddScriptProvider(new ScriptProvider(BuildSelectScript));
    }

    /// <summary>
    /// Both checks call GetConnection(true), so opening the Tables tab connects with the current
    /// grid settings. Flag i follows CanCreateTables. Flag V follows HasLocation, and when there is
    /// no location, d is also cleared.
    /// </summary>
    private void UpdateExplorerPermissions() {
      if (CanCreateTables()) {
        metadataExplorer.GetPermissions().i = true;
      } else {
        metadataExplorer.GetPermissions().i = false;
      }
      if (HasLocation()) {
        metadataExplorer.GetPermissions().V = true;
      } else {
        metadataExplorer.GetPermissions().d = false;
        metadataExplorer.GetPermissions().V = false;
      }
    }

    /// <summary>
    /// Standard designer dispose. The managed components run only when disposing is true, and the
    /// base form is always disposed.
    /// </summary>
    protected override void Dispose(bool d) {
      if (d && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(d);
    }

    /// <summary>
    /// Builds every control with layout suspended until the end. The license tab is not added to
    /// tabControl here: InitializeExtraPages adds it for non-OEM drivers. The metadata explorer is
    /// not put on the Tables tab either: OnTabChanged adds it the first time that tab is selected.
    /// </summary>
    private void InitializeComponent() {
      this.logoPictureBox = new PictureBox();
      this.tabControl = new TabControl();
      this.connectionTabPage = new TabPage();
      this.licenseTabPage = new TabPage();
      this.propertyGrid = new ConnectionPropertyGrid();
      this.testConnectionButton = new Button();
      this.resetButton = new Button();
      this.dsnTextBox = new TextBox();
      this.productKeyTextBox = new TextBox();
      this.dsnLabel = new Label();
      this.dsnGroupBox = new GroupBox();
      this.connectionPropertiesGroupBox = new GroupBox();
      this.productInfoGroupBox = new GroupBox();
      this.licenseInfoGroupBox = new GroupBox();
      this.technicalResourcesGroupBox = new GroupBox();
      this.tablesTabPage = new TabPage();
      this.productNameLabel = new Label();
      this.productVersionLabel = new Label();
      this.companyLabel = new Label();
      this.websiteLinkLabel = new LinkLabel();
      this.copyrightLabel = new Label();
      this.licenseTypeTitleLabel = new Label();
      this.licenseTypeLabel = new Label();
      this.licenseTextLabel = new Label();
      this.licenseActivationLabel = new Label();
      this.documentationLinkLabel = new LinkLabel();
      this.contactSupportLinkLabel = new LinkLabel();
      this.okButton = new Button();
      this.helpButton = new Button();
      this.cancelButton = new Button();
      this.buyButton = new Button();
      this.activateButton = new Button();
      this.trialActivateButton = new Button();
      this.metadataExplorer = new MetadataExplorerControl();
      this.headerPanel = new Panel();
      this.contentPanel = new Panel();
      this.tabControl.SuspendLayout();
      this.connectionTabPage.SuspendLayout();
      this.licenseTabPage.SuspendLayout();
      this.productInfoGroupBox.SuspendLayout();
      this.licenseInfoGroupBox.SuspendLayout();
      this.technicalResourcesGroupBox.SuspendLayout();
      this.tablesTabPage.SuspendLayout();
      this.headerPanel.SuspendLayout();
      this.contentPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // headerPanel
      // 
      this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.headerPanel.Location = new System.Drawing.Point(0, 0);
      this.headerPanel.Margin = new System.Windows.Forms.Padding(0);
      this.headerPanel.Name = "headerPanel";
      this.headerPanel.Size = new System.Drawing.Size(650, 64);
      this.headerPanel.BackColor = System.Drawing.Color.Transparent;
      this.headerPanel.BackgroundImage = ((System.Drawing.Image)(GetResources().GetObject("odbc_dsn_bg.png")));
      this.headerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.headerPanel.TabIndex = 0;
      // 
      // contentPanel
      // 
      this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.contentPanel.Location = new System.Drawing.Point(0, 64);
      this.contentPanel.Margin = new System.Windows.Forms.Padding(0);
      this.contentPanel.Name = "contentPanel";
      this.contentPanel.Size = new System.Drawing.Size(650, 409);
      this.contentPanel.TabIndex = 1;
      // 
      // logoPictureBox
      // 
      this.logoPictureBox.Location = new System.Drawing.Point(0, 0);
      this.logoPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.logoPictureBox.Size = new System.Drawing.Size(128, 64);
      this.logoPictureBox.BackColor = System.Drawing.Color.Transparent;
      this.logoPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
      this.logoPictureBox.Image = ((System.Drawing.Image)(GetResources().GetObject("odbc_dsn_logo.png")));
      this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      // 
      // tabControl
      // 
      this.tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.tabControl.Location = new System.Drawing.Point(12, 12);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(626, 354);
      this.tabControl.TabIndex = 0;
      // 
      // connectionTabPage
      // 
      this.connectionTabPage.BackColor = System.Drawing.Color.Transparent;
      this.connectionTabPage.Controls.Add(this.dsnGroupBox);
      this.connectionTabPage.Controls.Add(this.connectionPropertiesGroupBox);
      this.connectionTabPage.Location = new System.Drawing.Point(4, 22);
      this.connectionTabPage.Name = "connectionTabPage";
      this.connectionTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.connectionTabPage.Size = new System.Drawing.Size(618, 392);
      this.connectionTabPage.TabIndex = 1;
      this.connectionTabPage.Text = GetResources().GetString(ConnectionTabKey);
      this.connectionTabPage.UseVisualStyleBackColor = true;
      // 
      // licenseTabPage
      // 
      this.licenseTabPage.BackColor = System.Drawing.Color.Transparent;
      this.licenseTabPage.Controls.Add(this.productInfoGroupBox);
      this.licenseTabPage.Controls.Add(this.licenseInfoGroupBox);
      this.licenseTabPage.Controls.Add(this.technicalResourcesGroupBox);
      this.licenseTabPage.Location = new System.Drawing.Point(4, 22);
      this.licenseTabPage.Name = "tabLicense";
      this.licenseTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.licenseTabPage.Size = new System.Drawing.Size(618, 392);
      this.licenseTabPage.TabIndex = 1;
      this.licenseTabPage.Text = GetResources().GetString(LicenseTabKey);
      this.licenseTabPage.UseVisualStyleBackColor = true;
      // 
      // dsnGroupBox
      // 
      this.dsnGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.dsnGroupBox.Controls.Add(this.dsnLabel);
      this.dsnGroupBox.Controls.Add(this.dsnTextBox);
      this.dsnGroupBox.Controls.Add(this.testConnectionButton);
      this.dsnGroupBox.Controls.Add(this.resetButton);
      this.dsnGroupBox.Location = new System.Drawing.Point(6, 10);
      this.dsnGroupBox.Name = "dsnGroupBox";
      this.dsnGroupBox.Size = new System.Drawing.Size(606, 58);
      this.dsnGroupBox.TabIndex = 23;
      this.dsnGroupBox.TabStop = false;
      this.dsnGroupBox.Text = GetResources().GetString(DsnGroupKey);
      // 
      // connectionPropertiesGroupBox
      // 
      this.connectionPropertiesGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.connectionPropertiesGroupBox.Controls.Add(this.propertyGrid);
      this.connectionPropertiesGroupBox.Location = new System.Drawing.Point(6, 74);
      this.connectionPropertiesGroupBox.Name = "connectionPropertiesGroupBox";
      this.connectionPropertiesGroupBox.Size = new System.Drawing.Size(606, 312);
      this.connectionPropertiesGroupBox.TabIndex = 24;
      this.connectionPropertiesGroupBox.TabStop = false;
      this.connectionPropertiesGroupBox.Text = GetResources().GetString(ConnectionPropertiesGroupKey);
      // 
      // productInfoGroupBox
      // 
      this.productInfoGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.productInfoGroupBox.Controls.Add(this.productNameLabel);
      this.productInfoGroupBox.Controls.Add(this.productVersionLabel);
      this.productInfoGroupBox.Controls.Add(this.companyLabel);
      this.productInfoGroupBox.Controls.Add(this.websiteLinkLabel);
      this.productInfoGroupBox.Controls.Add(this.copyrightLabel);
      this.productInfoGroupBox.Location = new System.Drawing.Point(10, 10);
      this.productInfoGroupBox.Name = "productInfoGroupBox";
      this.productInfoGroupBox.Size = new System.Drawing.Size(595, 110);
      this.productInfoGroupBox.Text = GetResources().GetString(ProductInfoGroupKey);
      // 
      // licenseInfoGroupBox
      // 
      this.licenseInfoGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.licenseInfoGroupBox.Controls.Add(this.licenseTypeTitleLabel);
      this.licenseInfoGroupBox.Controls.Add(this.licenseTypeLabel);
      this.licenseInfoGroupBox.Controls.Add(this.buyButton);
      this.licenseInfoGroupBox.Controls.Add(this.licenseActivationLabel);
      this.licenseInfoGroupBox.Controls.Add(this.productKeyTextBox);
      this.licenseInfoGroupBox.Controls.Add(this.activateButton);
      this.licenseInfoGroupBox.Controls.Add(this.trialActivateButton);
      this.licenseInfoGroupBox.Controls.Add(this.licenseTextLabel);
      this.licenseInfoGroupBox.Location = new System.Drawing.Point(10, 131);
      this.licenseInfoGroupBox.Name = "licenseInfoGroupBox";
      this.licenseInfoGroupBox.Size = new System.Drawing.Size(595, 100);
      this.licenseInfoGroupBox.Text = GetResources().GetString(LicenseInfoGroupKey);
      // 
      // technicalResourcesGroupBox
      // 
      this.technicalResourcesGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.technicalResourcesGroupBox.Controls.Add(this.documentationLinkLabel);
      this.technicalResourcesGroupBox.Controls.Add(this.contactSupportLinkLabel);
      this.technicalResourcesGroupBox.Location = new System.Drawing.Point(10, 242);
      this.technicalResourcesGroupBox.Name = "technicalResourcesGroupBox";
      this.technicalResourcesGroupBox.Size = new System.Drawing.Size(595, 100);
      this.technicalResourcesGroupBox.Text = GetResources().GetString(TechnicalResourcesGroupKey);
      // 
      // propertyGrid
      // 
      this.propertyGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.propertyGrid.BackColor = System.Drawing.SystemColors.Window;
      this.propertyGrid.Location = new System.Drawing.Point(12, 26);
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.Size = new System.Drawing.Size(585, 275);
      this.propertyGrid.TabIndex = 5;
      // 
      // testConnectionButton
      // 
      this.testConnectionButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.testConnectionButton.Location = new System.Drawing.Point(370, 20);
      this.testConnectionButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.testConnectionButton.Name = "testConnectionButton";
      this.testConnectionButton.Size = new System.Drawing.Size(110, 22);
      this.testConnectionButton.TabIndex = 4;
      this.testConnectionButton.Text = GetResources().GetString(TestConnectionKey);
      this.testConnectionButton.UseVisualStyleBackColor = true;
      // 
      // resetButton
      // 
      this.resetButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.resetButton.Location = new System.Drawing.Point(488, 20);
      this.resetButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.resetButton.Name = "resetButton";
      this.resetButton.Size = new System.Drawing.Size(110, 22);
      this.resetButton.TabIndex = 4;
      this.resetButton.Text = GetResources().GetString(ResetKey);
      this.resetButton.UseVisualStyleBackColor = true;
      // 
      // dsnTextBox
      // 
      this.dsnTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.dsnTextBox.Location = new System.Drawing.Point(116, 21);
      this.dsnTextBox.Name = "dsnTextBox";
      this.dsnTextBox.Size = new System.Drawing.Size(245, 23);
      // 
      // productKeyTextBox
      // 
      this.productKeyTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.productKeyTextBox.Location = new System.Drawing.Point(79, 51);
      this.productKeyTextBox.Name = "productKeyTextBox";
      this.productKeyTextBox.Size = new System.Drawing.Size(276, 20);
      // 
      // dsnLabel
      // 
      this.dsnLabel.AutoSize = true;
      this.dsnLabel.Location = new System.Drawing.Point(9, 24);
      this.dsnLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
      this.dsnLabel.Name = "dsnLabel";
      this.dsnLabel.Size = new System.Drawing.Size(101, 13);
      this.dsnLabel.TabIndex = 2;
      this.dsnLabel.Text = GetResources().GetString(DsnLabelKey);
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
      this.tablesTabPage.Name = "tablesTabPage";
      this.tablesTabPage.Padding = new System.Windows.Forms.Padding(3);
      this.tablesTabPage.Size = new System.Drawing.Size(618, 392);
      this.tablesTabPage.TabIndex = 1;
      this.tablesTabPage.Text = GetResources().GetString(TablesTabKey);
      this.tablesTabPage.UseVisualStyleBackColor = true;
      // 
      // productNameLabel
      // 
      this.productNameLabel.AutoSize = true;
      this.productNameLabel.Font = new System.Drawing.Font(this.productNameLabel.Font, FontStyle.Bold);
      this.productNameLabel.Location = new System.Drawing.Point(16, 26);
      this.productNameLabel.Name = "productNameLabel";
      this.productNameLabel.Size = new System.Drawing.Size(181, 13);
      this.productNameLabel.Text = "";
      // 
      // productVersionLabel
      // 
      this.productVersionLabel.AutoSize = true;
      this.productVersionLabel.Location = new System.Drawing.Point(16, 44);
      this.productVersionLabel.Name = "productVersionLabel";
      this.productVersionLabel.Size = new System.Drawing.Size(93, 13);
      this.productVersionLabel.Text = "";
      // 
      // companyLabel
      // 
      this.companyLabel.AutoSize = true;
      this.companyLabel.Location = new System.Drawing.Point(16, 62);
      this.companyLabel.Name = "companyLabel";
      this.companyLabel.Size = new System.Drawing.Size(109, 13);
      this.companyLabel.Text = "";
      // 
      // websiteLinkLabel
      // 
      this.websiteLinkLabel.AutoSize = true;
      this.websiteLinkLabel.Location = new System.Drawing.Point(131, 62);
      this.websiteLinkLabel.Name = "websiteLinkLabel";
      this.websiteLinkLabel.Size = new System.Drawing.Size(84, 13);
      this.websiteLinkLabel.Text = "";
      // 
      // copyrightLabel
      // 
      this.copyrightLabel.AutoSize = true;
      this.copyrightLabel.Location = new System.Drawing.Point(16, 80);
      this.copyrightLabel.Name = "copyrightLabel";
      this.copyrightLabel.Size = new System.Drawing.Size(93, 13);
      this.copyrightLabel.Text = GetResources().GetString(CopyrightKey);
      // 
      // licenseTypeTitleLabel
      // 
      this.licenseTypeTitleLabel.AutoSize = true;
      this.licenseTypeTitleLabel.Location = new System.Drawing.Point(16, 26);
      this.licenseTypeTitleLabel.Name = "licenseTypeTitleLabel";
      this.licenseTypeTitleLabel.Size = new System.Drawing.Size(47, 13);
      this.licenseTypeTitleLabel.Text = GetResources().GetString(LicenseTypeTitleKey);
      // 
      // licenseTypeLabel
      // 
      this.licenseTypeLabel.AutoSize = true;
      this.licenseTypeLabel.Location = new System.Drawing.Point(76, 26);
      this.licenseTypeLabel.Size = new System.Drawing.Size(279, 13);
      this.licenseTypeLabel.Name = "licenseTypeLabel";
      // 
      // licenseTextLabel
      // 
      this.licenseTextLabel.AutoSize = true;
      this.licenseTextLabel.Location = new System.Drawing.Point(16, 76);
      this.licenseTextLabel.Name = "licenseTextLabel";
      this.licenseTextLabel.Size = new System.Drawing.Size(102, 13);
      // 
      // licenseActivationLabel
      // 
      this.licenseActivationLabel.AutoSize = true;
      this.licenseActivationLabel.Location = new System.Drawing.Point(16, 54);
      this.licenseActivationLabel.Name = "lbLicenseActivation";
      this.licenseActivationLabel.Size = new System.Drawing.Size(57, 13);
      this.licenseActivationLabel.TabIndex = 5;
      this.licenseActivationLabel.Text = GetResources().GetString(LicenseActivationKey);
      // 
      // documentationLinkLabel
      // 
      this.documentationLinkLabel.AutoSize = true;
      this.documentationLinkLabel.Location = new System.Drawing.Point(16, 26);
      this.documentationLinkLabel.Name = "documentationLinkLabel";
      this.documentationLinkLabel.Size = new System.Drawing.Size(119, 13);
      this.documentationLinkLabel.Text = GetResources().GetString(ProductDocumentationKey);
      // 
      // contactSupportLinkLabel
      // 
      this.contactSupportLinkLabel.AutoSize = true;
      this.contactSupportLinkLabel.Location = new System.Drawing.Point(16, 44);
      this.contactSupportLinkLabel.Name = "contactSupportLinkLabel";
      this.contactSupportLinkLabel.Size = new System.Drawing.Size(84, 13);
      this.contactSupportLinkLabel.Text = GetResources().GetString(ContactSupportKey);
      // 
      // okButton
      // 
      this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(396, 373);
      this.okButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(76, 24);
      this.okButton.TabIndex = 5;
      this.okButton.Text = GetResources().GetString(OkKey);
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // helpButton
      // 
      this.helpButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.helpButton.Location = new System.Drawing.Point(562, 373);
      this.helpButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.helpButton.Name = "helpButton";
      this.helpButton.Size = new System.Drawing.Size(76, 24);
      this.helpButton.TabIndex = 7;
      this.helpButton.Text = GetResources().GetString(HelpKey);
      this.helpButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(479, 373);
      this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(76, 24);
      this.cancelButton.TabIndex = 6;
      this.cancelButton.Text = GetResources().GetString(CancelKey);
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // buyButton
      // 
      this.buyButton.Location = new System.Drawing.Point(361, 21);
      this.buyButton.Name = "buyButton";
      this.buyButton.Size = new System.Drawing.Size(90, 23);
      this.buyButton.Text = GetResources().GetString(BuyKey);
      this.buyButton.UseVisualStyleBackColor = true;
      // 
      // activateButton
      // 
      this.activateButton.Location = new System.Drawing.Point(361, 49);
      this.activateButton.Name = "activateButton";
      this.activateButton.Size = new System.Drawing.Size(90, 23);
      this.activateButton.Text = GetResources().GetString(ActivateKey);
      this.activateButton.UseVisualStyleBackColor = true;
      // 
      // trialActivateButton
      // 
      this.trialActivateButton.Location = new System.Drawing.Point(453, 49);
      this.trialActivateButton.Name = "trialActivateButton";
      this.trialActivateButton.Size = new System.Drawing.Size(90, 23);
      this.trialActivateButton.Text = GetResources().GetString(TrialActivateKey);
      this.trialActivateButton.UseVisualStyleBackColor = true;
      // 
      // DSNConfigDlg
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(554, 511);
      this.tabControl.Controls.Add(this.connectionTabPage);
      this.tabControl.Controls.Add(this.tablesTabPage);
      this.headerPanel.Controls.Add(this.logoPictureBox);
      this.contentPanel.Controls.Add(this.tabControl);
      this.contentPanel.Controls.Add(this.okButton);
      this.contentPanel.Controls.Add(this.helpButton);
      this.contentPanel.Controls.Add(this.cancelButton);
      this.Controls.Add(this.contentPanel);
      this.Controls.Add(this.headerPanel);
      this.MinimumSize = new System.Drawing.Size(660, 550);
      this.Name = "DsnConfigDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = true;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.tabControl.ResumeLayout(false);
      this.headerPanel.ResumeLayout(false);
      this.contentPanel.ResumeLayout(false);
      this.connectionTabPage.ResumeLayout(false);
      this.connectionTabPage.PerformLayout();
      this.licenseTabPage.ResumeLayout(false);
      this.licenseTabPage.PerformLayout();
      this.tablesTabPage.ResumeLayout(false);
      this.tablesTabPage.PerformLayout();
      this.productInfoGroupBox.ResumeLayout(false);
      this.productInfoGroupBox.PerformLayout();
      this.licenseInfoGroupBox.ResumeLayout(false);
      this.licenseInfoGroupBox.PerformLayout();
      this.technicalResourcesGroupBox.ResumeLayout(false);
      this.technicalResourcesGroupBox.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Returns the driver name, not the DSN. The Use* methods set it, and OnLoad may fill it in
    /// from the connection string. It is used in the window title and in test credentials.
    /// </summary>
    public String DsnName {
      get { return this.driverName; }
    }

    /** Get a resource manager instance. */
    internal static ResourceManager GetResources() {
      // Created on first use without locking, then cached for all later calls and instances.
      if (resources == null) {
        string fileName = "DSNConfigDlg";
        resources = new ResourceManager(fileName, typeof(DsnConfigDialog).Assembly);
      }
      return resources;
    }

    /// <summary>
    /// Returns v_1 unchanged when it is null or empty, or when ValueCodec.TryDecodeValue cannot
    /// decode it with v_2. Otherwise it returns the decoded text. WriteDsnAttributes and
    /// BuildResultConnectionString pass the server address as v_2.
    /// </summary>
    public String LookupValue(String v_1, String v_2) {
      if (string.IsNullOrEmpty(v_1)) {
        return v_1;
      }
      string actual_value;
      if (!ValueCodec.TryDecodeValue(v_1, v_2, out actual_value)) {
        return v_1;
      }
      return actual_value;
    }

    /// <summary>
    /// Same contract as LookupValue, but without a second argument. It is used when stored DSN
    /// values carry an encoded payload.
    /// </summary>
    public String ResolveValue(String v_) {
      if (string.IsNullOrEmpty(v_)) {
        return v_;
      }
      string actual_value;
      if (!ValueCodec.TryDecodeText(v_, out actual_value)) {
        return v_;
      }
      return actual_value;
    }

    /// <summary>
    /// The live text of the DSN box. Connect, test, reset and license calls pass this as the DSN
    /// name.
    /// </summary>
    public string DsnNameText {
      get { return this.dsnTextBox.Text; }
    }

    public String DriverMode {
      get { return driverMode; }
      set { driverMode = value; }
    }

    /// <summary>
    /// Empty when no builder was created. Otherwise it is the builder's string joined with
    /// extraProperties by DriverConnection2.JoinConnectionStrings.
    /// </summary>
    public String GetBuiltConnectionString() {
      return (this.connectionStringBuilder == null) ? string.Empty : DriverConnection2.JoinConnectionStrings(this.connectionStringBuilder.ConnectionString, extraProperties);
    }

    /// <summary>
    /// Empty until BuildResultConnectionString succeeds, which happens only in the ConnectionString
    /// and PresetDsn modes.
    /// </summary>
    public String GetResultConnectionString() {
      return (resultConnectionString == null) ? string.Empty : resultConnectionString;
    }

    /// <summary>
    /// Edit a stored DSN. OnLoad reads its settings from the settings store, and OK writes it back
    /// through SaveDsn.
    /// </summary>
    public void UseExistingDsn(String v_1, String v_2) {
      this.setupMode = DsnSetupMode.ExistingDsn;
      this.driverName = v_1;
      this.selectedDsn = v_2;
    }

    /// <summary>
    /// Start from a connection string but allow saving as a DSN. OK goes through SaveDsn, like
    /// ExistingDsn.
    /// </summary>
    public void UseConnectionStringEditable(String v_1, String v_2) {
      this.setupMode = DsnSetupMode.EditableConnectionString;
      this.driverName = v_1;
      this.inputConnectionString = v_2;
    }

    /// <summary>
    /// Start from a connection string and return a new one. OK only builds resultConnectionString
    /// and registers nothing.
    /// </summary>
    public void UseConnectionString(String v_1, String v_2) {
      this.setupMode = DsnSetupMode.ConnectionString;
      this.driverName = v_1;
      this.inputConnectionString = v_2;
    }

    /// <summary>
    /// Load a DSN from the "ODBC" section of the preset store. The name box shows v_3 and is
    /// locked, and OK returns a connection string.
    /// </summary>
    public void UseDsnWithPreset(String v_1, String v_2, String v_3) {
      this.setupMode = DsnSetupMode.PresetDsn;
      this.driverName = v_1;
      this.selectedDsn = v_2;
      this.presetDsnText = v_3;
    }

    protected override void OnLoad(EventArgs e) {
      // Captured before GetHelpPath runs, because GetHelpPath may replace an empty driverName with
      // ProductInfo.ProductName. The driver lookup further down must still see the name as it was
      // originally supplied.
      String initialDriverName = this.driverName;

      // Without a help file, the Help button is removed and OK and Cancel move right by 83 px.
      // That is the gap between Cancel (x=479) and Help (x=562), so Cancel takes Help's place and
      // OK takes Cancel's place.
      if (string.IsNullOrEmpty(this.GetHelpPath()) && (this.contentPanel.Controls.IndexOf(this.helpButton) > -1)) {
        this.contentPanel.Controls.Remove(this.helpButton);
        var offset = 83;
        this.okButton.Location = this.okButton.Location + new Size(offset, 0);
        this.cancelButton.Location = this.cancelButton.Location + new Size(offset, 0);
      }

      DsnConfigDialog.NativeMethods.ShowWindow(this.Handle, 4);
      base.OnLoad(e);

      // Must run before the explorer is shown, so that its first table, view or query request has
      // a callback.
      this.RegisterExplorerProviders();

      Type prop = ProductInfo.ConnectionStringBuilderType;
      if (prop != null) {
        this.connectionStringBuilder = Activator.CreateInstance(prop) as DbConnectionStringBuilder;
        // Keeps the raw ConnectionString entry out of the property grid, so only the individual
        // properties can be edited.
        this.connectionStringBuilder.BrowsableConnectionString = false;
        this.propertyGrid.SetConnectionString(this.GetHierarchyData());
        // Fills the builder according to the mode. For DSN modes, OK starts enabled only when a
        // DSN name is already present. OnDsnTextChanged keeps it updated after that.
        switch (this.setupMode) {
          case DsnSetupMode.ConnectionString:
            this.LoadConnectionString(this.inputConnectionString);
            this.okButton.Enabled = true;
            break;
          case DsnSetupMode.EditableConnectionString:
            this.LoadConnectionString(this.inputConnectionString);
            this.dsnTextBox.Enabled = true;
            this.okButton.Enabled = true;
            break;
          case DsnSetupMode.ExistingDsn:
            this.LoadDsnSettings(this.selectedDsn);
            this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnTextBox.Text);
            break;
          case DsnSetupMode.PresetDsn:
            this.LoadPresetDsnSettings(this.selectedDsn);
            this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnTextBox.Text);
            break;
        }

        // When no driver name was supplied, it is taken from DRIVER= in the input string. Failing
        // that, the DSN's entry in the settings store is used. For example, ExistingDsn "Sales"
        // has no input string, so it looks up "DSN=Sales".
        if ((this.setupMode == DsnSetupMode.ConnectionString) || (this.setupMode == DsnSetupMode.EditableConnectionString) || (this.setupMode == DsnSetupMode.ExistingDsn)) {
          if (string.IsNullOrEmpty(initialDriverName)) {
            String resolvedDriver = this.FindDriverName(this.inputConnectionString);
            if (string.IsNullOrEmpty(resolvedDriver) && !string.IsNullOrEmpty(this.selectedDsn)) {
              resolvedDriver = this.FindDriverName("DSN=" + this.selectedDsn);
            }
            if (!string.IsNullOrEmpty(resolvedDriver)) {
              this.driverName = resolvedDriver;
            }
          }
        }

        this.Text = this.DsnName + " " + GetResources().GetString(TitleKey);

        // Fills in a default location under the driver's install directory when the builder has
        // none. The builder indexer can throw for a key it does not hold, and the empty catch lets
        // loading go on.
        if ((this.connectionStringBuilder != null) && !string.IsNullOrEmpty(this.connectionStringBuilder.ConnectionString)) {
          try {
            var location = this.connectionStringBuilder["Remote Connector Location"] as string;
            if (string.IsNullOrEmpty(location)) {
              var installDir = DsnConfigDialog.GetInstallDir(this.driverName);
              if (!string.IsNullOrEmpty(installDir)) {
                this.connectionStringBuilder["Remote Connector Location"] = Path.Combine(installDir, "QuickBooksRemoteConnector\\4.0");
              }
            }
          } catch {
          }
        }

        Vm.j(this.propertyGrid, this.connectionStringBuilder);
        // On trial builds, the grid's basic view is hidden.
        this.propertyGrid.BasicViewHidden = ProductInfo.IsTrialBuild;
      }

      this.InitializeExtraPages();

      // Restores the saved "left,top,width,height" from the registry, clamped to the screen size.
      // For example, on a 1920x1080 screen a saved X of 1800 with width 660 becomes X=1260. If the
      // window is wider than the screen, the upper bound is negative and wins over 0. Parse and
      // registry errors are ignored.
      try {
        var rect = DsnConfigDialog.ReadDialogPosition(this.driverName, "DSNDialogPositions");
        if ((rect != null) && (rect.Length == 4)) {
          Size size = new Size(rect[2], rect[3]);
          Point loc = new Point(rect[0], rect[1]);

          Rectangle screenBounds = Screen.FromControl(this).Bounds;
          Point smallestPoint = new Point(0, 0);
          Point largestPoint = new Point(screenBounds.Width - size.Width, screenBounds.Height - size.Height);

          loc.X = Math.Max(loc.X, smallestPoint.X);
          loc.X = Math.Min(loc.X, largestPoint.X);

          loc.Y = Math.Max(loc.Y, smallestPoint.Y);
          loc.Y = Math.Min(loc.Y, largestPoint.Y);

          this.Location = loc;
          this.Size = size;
        }
      } catch {
      }
    }

    /// <summary>
    /// Saves the window bounds under the driver's registry key, then disconnects the shared
    /// connection. A failure in either step is ignored, so closing always reaches base.OnClosed.
    /// </summary>
    protected override void OnClosed(EventArgs e) {
      try {
        DsnConfigDialog.SaveRegistryValue(this.driverName, "DSNDialogPositions", string.Format("{0},{1},{2},{3}", this.Left, this.Top, this.Width, this.Height));
      } catch {
      }

      try {
        if (this.connection != null) {
          this.connection.Disconnect();
        }
      } catch {
      }

      base.OnClosed(e);
    }

    /// <summary>
    /// Checks SOFTWARE\&lt;vendor&gt;\&lt;driver&gt; first and the Wow6432Node branch second.
    /// Returns the InstallDir value, or null when neither key exists or the read fails.
    /// </summary>
    private static string GetInstallDir(String v_) {
      RegistryKey registry = Registry.LocalMachine;
      try {
        var key = registry.OpenSubKey("SOFTWARE\\" + ProductInfo.VendorName + "\\" + v_);
        if (key == null) {
          key = registry.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.VendorName + "\\" + v_);
        }
        if (key != null) {
          return key.GetValue("InstallDir") as string;
        }
      } catch {}

      return null;
    }

    /// <summary>
    /// Opens the key for writing, with the same lookup order as GetInstallDir. If neither key
    /// exists, nothing is written and no error is reported.
    /// </summary>
    private static void SaveRegistryValue(String v_1, String v_2, String v_3) {
      RegistryKey LM = Registry.LocalMachine;
      try {
        RegistryKey Ds = LM.OpenSubKey("SOFTWARE\\" + ProductInfo.VendorName + "\\" + v_1, true);
        if (Ds == null) {
          Ds = LM.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.VendorName + "\\" + v_1, true);
        }
        if (Ds != null) {
          Ds.SetValue(v_2, v_3);
        }
      } catch {}
    }

    /**
     * @return The registry value v_2 under the product key v_1, else null.
     */
    private static String ReadRegistryValue(String v_1, String v_2) {
      // Read-only open, using the same native-then-Wow6432Node order as the writer, so values
      // saved by OnClosed are found here.
      RegistryKey LM = Registry.LocalMachine;
      try {
        RegistryKey Ds = LM.OpenSubKey("SOFTWARE\\" + ProductInfo.VendorName + "\\" + v_1, false);
        if (Ds == null) {
          Ds = LM.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.VendorName + "\\" + v_1, false);
        }
        if (Ds != null) {
          return (String) Ds.GetValue(v_2, null);
        }
      } catch {}
      return null;
    }

    /// <summary>
    /// Returns null unless the stored text splits into exactly four comma-separated items. For
    /// example, "10, 20, 660, 550" gives four entries, each trimmed and passed through
    /// StringUtil.Hi with 0 as its second argument.
    /// </summary>
    private static int[] ReadDialogPosition(String v_1, String v_2) {
      // value format: "1,2,3,4"
      string value = DsnConfigDialog.ReadRegistryValue(v_1, v_2);
      if (!string.IsNullOrEmpty(value)) {
        var items = value.Split(',');
        if (items.Length == 4) {
          return new int[] { StringUtil.Hi(items[0].Trim(), 0), StringUtil.Hi(items[1].Trim(), 0), StringUtil.Hi(items[2].Trim(), 0), StringUtil.Hi(items[3].Trim(), 0) };
        }
      }
      return null;
    }

    protected override void OnClosing(CancelEventArgs e) {
      // Keeps the form open while DialogResult is None. OnOkClick relies on this: it sets None
      // after a failed save or a page veto, so the user can correct the input.
      if (this.DialogResult == DialogResult.None) {
        e.Cancel = true;
      }
      base.OnClosing(e);
    }

    /// <summary>
    /// Builds a fresh ResourceManager on every call and returns the "odbc" object from the
    /// HierarchyData resources. OnLoad uses it to set up the property grid.
    /// </summary>
    private String GetHierarchyData() {
      ResourceManager rm = new ResourceManager("HierarchyData", typeof(DsnConfigDialog).Assembly);
      return (String) rm.GetObject("odbc");
    }

    /// <summary>
    /// The result comes from LicenseHelper.j applied to the message from LicenseHelper.X. The
    /// status and day outputs are discarded.
    /// </summary>
    private Boolean HasServerLicense() {
      Int32 status = 0;
      Int32 days_pass = 0;
      String msg = "";
      LicenseHelper.X(out msg, out status, ref days_pass);
      return LicenseHelper.j(msg);
    }

    private void InitializeExtraPages() {
      //
      // addin pages
      //
      string path;
      // Add-in pages load only when the driver's "Remoting" setting gives a path, in which case w
      // returns a value above zero.
      if (this.settingsStore.w(this.driverName, "Remoting", "", out path, IniSettingsStore.C) > 0) {
        string directory = Path.GetDirectoryName(path);
        string file_name = Path.GetFileName(path);
        // Forces the assembly into a "4.0" subfolder. For example, C:\d\R.dll becomes
        // C:\d\4.0\R.dll, while C:\d\4.0\R.dll is left as it is.
        if (!directory.EndsWith("4.0")) {
          directory = Path.Combine(directory, "4.0");
        }
        path = Path.Combine(directory, file_name);

        tabControl.SuspendLayout();
        // Checked once, before any page is built. Every page created in this call gets the same
        // answer.
        var has_server_license = HasServerLicense();
        try {
          var assembly = Assembly.LoadFile(path);
          // Pages are scanned only when the loaded assembly contains a specific marker type,
          // looked up by its full name.
          if( assembly.GetType("MelmeTro.ODBC.Remoting.Program") != null ) {
            int addin_page_seq_no = 0;
            foreach (System.Type type in assembly.GetTypes()) {
              // Candidate types are matched by an interface name string and then cast to
              // IAddInPage. A type that passes the name check but gives null from the cast fails
              // on custom_page.E() and lands in the catch below.
              if (type.IsAbstract || (type.GetInterface("TorreDex.ICustomDSNPage") == null)) {
                continue;
              }

              try {
                var custom_page = Activator.CreateInstance(type) as IAddInPage;
                var tab_page = new TabPage();
                tab_page.BackColor = Color.Transparent;
                var c = custom_page.E();
                c.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tab_page.Location = new Point(4, 22);
                // Pages get sequential names: custom_page_0, custom_page_1 and so on, in the order
                // GetTypes returns them.
                tab_page.Name = "custom_page_" + addin_page_seq_no++;
                tab_page.Padding = new Padding(3);
                tab_page.Size = new Size(618, 392);
                tab_page.TabIndex = 1;
                tab_page.Text = custom_page.B();
                tab_page.UseVisualStyleBackColor = true;
                tab_page.Controls.Add(c);
                custom_page.x(this);
                // Without a server license, the page still loads, but it is passed the format text
                // that asks for a server license.
                if( !has_server_license ) {
                  custom_page.V("A server license is required to enable {0}.");
                }
                this.tabControl.Controls.Add(tab_page);

                this.addInPages.Add(custom_page);
              } catch {
                MessageBox.Show("An add-in page can't be loaded.", "ODBC " + GetResources().GetString(TitleKey));
              }
            }
          }
        } catch {
        }
        tabControl.ResumeLayout();
      }

      // The license tab and its three button handlers exist only for non-OEM drivers. For OEM
      // drivers, the activation handlers are never attached.
      if (!this.IsOem(this.driverName)) {
        //
        // trial
        //
        this.tabControl.Controls.Add(this.licenseTabPage);
        this.UpdateLicenseInfo();
        this.buyButton.Click += new System.EventHandler(this.OnBuyClick);
        this.activateButton.Click += new System.EventHandler(this.OnActivateClick);
        this.trialActivateButton.Click += new System.EventHandler(this.OnTrialActivateClick);
      }

      this.UpdateHeaderVisibility();
    }

    /// <summary>
    /// In DSN modes, OK requires a non-empty name.
    /// </summary>
    private void OnDsnTextChanged(Object v_1, EventArgs v_2) {
      this.okButton.Enabled = !string.IsNullOrEmpty(this.dsnTextBox.Text);
    }

    /// <summary>
    /// Runs the test on a worker thread behind a modal progress dialog. ShowDialog blocks until the
    /// worker sets the dialog's result to OK or the user cancels. Any path that leaves dialog_msg
    /// empty, including a null builder, ends with the generic invalid-configuration message.
    /// </summary>
    private void OnTestConnectionClick(Object v_1, EventArgs v_2) {
      String dialog_msg = String.Empty;
      Boolean connected = false;
      if (this.connectionStringBuilder != null) {
        this.testConnectionButton.Enabled = false;
        this.Cursor = Cursors.WaitCursor;
        try {
          if (this.connectionStringBuilder.ConnectionString != null) {
            this.testDialog = new DsnConfigDialog.TestConnectionDialog(this);
            var test_result = new DsnConfigDialog.ConnectionTestResult();
            this.StartConnectionTest(test_result);

            if (this.testDialog.ShowDialog() == DialogResult.Cancel) {
              if ((this.testThread != null) && (this.testThread.IsAlive)) {
                // Canceling aborts the worker while it is still alive. Its ThreadAbortException
                // handler then cancels the pending driver request.
                this.testThread.Abort();
              }
              dialog_msg = ResourceFormatter.a("The connection test was canceled.");
            } else {
              connected = test_result.Succeeded;
              if (connected) {
                dialog_msg = ResourceFormatter.a("The connection test was successful.");
              } else {
                dialog_msg = string.IsNullOrEmpty(test_result.ErrorMessage) ? ResourceFormatter.a("Cannot connect to the server: invalid configuration.") : test_result.ErrorMessage;
              }
            }
          }
        } finally {
          this.Cursor = Cursors.Default;
          testConnectionButton.Enabled = true;
        }
      }
      if (string.IsNullOrEmpty(dialog_msg)) {
        dialog_msg = ResourceFormatter.a("Cannot connect to the server: invalid configuration.");
      }
      MessageBox.Show(dialog_msg, "ODBC " + GetResources().GetString(TitleKey));
    }

    private void StartConnectionTest(DsnConfigDialog.ConnectionTestResult v_1) {
      // Captures the UI thread's context so the worker can marshal the credential setup back onto
      // that thread. The thread is made STA before it starts.
      this.testContext = SynchronizationContext.Current;
      this.testThread = new Thread(this.RunConnectionTest);
      this.testThread.SetApartmentState(ApartmentState.STA);
      this.testThread.Start(v_1);
    }

    private void RunConnectionTest(Object v_1) {
      string error_msg = "";
      bool connected = false;
      var test_result = (DsnConfigDialog.ConnectionTestResult)v_1;
      // Installs the captured UI context on the worker, so Send below runs the delegate on the UI
      // thread.
      SynchronizationContext.SetSynchronizationContext(this.testContext);
      var database = new DriverConnection2(null);
      try {
        try {
          if (SynchronizationContext.Current != null) {
            // SetCredentials runs through Send because it reads the DSN text box and the builder.
            // Only the verification runs on the worker. With no captured context, nothing is
            // attempted, and the result becomes a failure with an empty message.
            SynchronizationContext.Current.Send(delegate(object state) {
              database.SetCredentials(this.DsnName, this.DsnNameText, this.connectionStringBuilder.ConnectionString);
            }, null);

            connected = database.TryVerifyConnection(out error_msg);
          }
          test_result.Succeeded = connected;
          test_result.ErrorMessage = error_msg;

          // Setting the progress dialog's result to OK ends its ShowDialog call in
          // OnTestConnectionClick, which then reads test_result.
          this.testDialog.DialogResult = DialogResult.OK;
        } catch (ThreadAbortException) {
          if (database != null) {
            try {
              database.CancelRequest();
            } catch {
            }
          }
        } catch (Exception e) {
          test_result.Succeeded = false;
          test_result.ErrorMessage = e.Message;
          this.testDialog.DialogResult = DialogResult.OK;
        }
      } finally {
        // The client is released on every exit path, including abort and error.
        if (database != null) {
          database.ReleaseClient();
        }
      }
    }

    /// <summary>
    /// Reports success from ResetConnection in a captioned box. A failure shows the returned error
    /// text on its own.
    /// </summary>
    private void OnResetClick(Object v_1, EventArgs v_2) {
      String error_msg;
      if (this.ResetConnection(out error_msg)) {
        String talk_to_user = ResourceFormatter.a("Reset connection successful.");
        MessageBox.Show(talk_to_user, "ODBC " + GetResources().GetString(TitleKey));
      } else {
        MessageBox.Show(error_msg);
      }
    }

    private void OnTabChanged(Object v_1, EventArgs v_2) {
      // The explorer is put on the Tables tab only on first selection. Every later selection still
      // reconnects if needed and recomputes permissions. Connection errors are shown, and focus
      // still moves to the explorer.
      if (this.tabControl.SelectedTab == this.tablesTabPage) {
        if (!this.tablesTabPage.Controls.Contains(this.metadataExplorer)) {
          this.tablesTabPage.Controls.Add(this.metadataExplorer);
        }

        try {
          this.GetConnection(true);
          this.UpdateExplorerPermissions();
        } catch (Exception e) {
          MessageBox.Show(e.Message, "ODBC " + GetResources().GetString(TitleKey));
        }
        this.metadataExplorer.Focus();
      }
    }

    private void OnPropertyValueChanged(Object v_1, EventArgs v_2) {
      this.propertiesChanged = true;
      // Clears the explorer's cached tags, so trees loaded with the old settings are fetched
      // again.
      this.metadataExplorer.ClearTabTags();
    }

    /// <summary>
    /// Handler for the create-table form. The parameters from v_2.y() become PkT entries, and the
    /// result and output are reset through X(false) and P(null) before anything runs.
    /// createdTableName is stored before the procedure call, so CreateTable can report it after OK.
    /// When s() is true afterwards, the cached schema is reset.
    /// </summary>
    private void OnCreateTableExecute(Object v_1, Vg v_2) {
      SchemaContext parameters = new SchemaContext();
      foreach (String key in v_2.y().Keys) {
        parameters.Add(new PkT(key, v_2.y()[key]));
      }
      v_2.X(false);
      v_2.P(null);
      if (this.connectionStringBuilder != null) {
        this.createdTableName = v_2.T();
        v_2.X(this.GetConnection(true).TryExecuteProcedure(v_2.T(), parameters, out var output, ref this.extraProperties));
        v_2.P(output);
      }
      if (v_2.s()) {
        this.GetConnection(true).TryResetSchemaCache();
      }
    }

    /// <summary>
    /// Handler for the create-view form. It builds a statement for the server's dialect from
    /// v_2.m() and v_2.e(), then executes it. On success it stores m() as createdViewName and
    /// reports j(true). Exceptions go back through o(message). With no server connection, it
    /// returns with j(false) still set.
    /// </summary>
    private void OnCreateViewExecute(Object v_1, VZ v_2) {
      try {
        v_2.j(false);
        v_2.o(null);

        var dN = this.GetConnection(true).ServerConnection();
        if (dN == null) {
          return;
        }

        var dialect = dN.tW();
        var oE = new HRi(dialect);
        oE.y(true);
        oE.WR(UriResolver.i(v_2.m()).D());
        oE.Q(QueryOperation.o(v_2.e()).N());
        var hW = HgO.P(dialect);
        hW.j(oE);
        
        var query = hW.N();
        var reader = dN.FR().VU(dN, 1, query);
        var tableResult = reader.bd(null);

        this.createdViewName = v_2.m();
        v_2.j(true);
        
      } catch (Exception e) {
        v_2.o(e.Message);
      }
    }


    private void OnCancelClick(object v_1, EventArgs v_2) {
      // Setting Cancel first lets OnClosing allow the close.
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }


    /// <summary>
    /// The F1 key, the caption help button, the Help button and the documentation link all go
    /// through ShowHelpTopic.
    /// </summary>
    private void OnHelpRequested(object v_1, HelpEventArgs v_2) {
      this.ShowHelpTopic("/html/pg_connectiono.htm");
    }

    private void OnHelpButtonClicked(object v_1, CancelEventArgs v_2) {
      this.ShowHelpTopic("/html/pg_connectiono.htm");
    }

    private void OnHelpClick(object v_1, EventArgs v_2) {
      this.ShowHelpTopic("/html/pg_connectiono.htm");
    }

    /// <summary>
    /// May replace an empty driverName with ProductInfo.ProductName, and that value stays in the
    /// field. An empty v_ opens the help file itself. Any other value opens the fixed connection
    /// topic; v_ decides only between the two calls. A missing path or a ShowHelp error falls
    /// through to an error box, which names the file when one is known.
    /// </summary>
    private void ShowHelpTopic(String v_) {
      String path = "";
      if (string.IsNullOrEmpty(this.driverName)) {
        this.driverName = ProductInfo.ProductName;
      }

      if (this.settingsStore.w(this.driverName, "Help", "", out path, IniSettingsStore.C) > 0) {
        if (!string.IsNullOrEmpty(path)) {
          try {
            if (string.IsNullOrEmpty(v_)) {
              Help.ShowHelp(this, path);
            } else {
              Help.ShowHelp(this, path, HelpNavigator.Topic, "/html/pg_connectiono.htm");
            }
            return;
          } catch {
          }
        }
      }

      string file = Path.GetFileName(path);
      if (string.IsNullOrEmpty(file)) {
        MessageBox.Show(ResourceFormatter.a("The help file cannot be opened."));
      } else {
        MessageBox.Show(ResourceFormatter.a("The help file '{0}' cannot be opened.", file));
      }
    }


    private void OnWebsiteLinkClicked(object v_1, LinkLabelLinkClickedEventArgs v_2) {
      // Opens the vendor website address through the shell.
      Process.Start("www.evdefen.com");
    }

    private void OnDocumentationLinkClicked(object v_1, LinkLabelLinkClickedEventArgs v_2) {
      this.ShowHelpTopic("/html/pg_connectiono.htm");
    }

    private void OnContactSupportLinkClicked(object v_1, LinkLabelLinkClickedEventArgs v_2) {
      // The support address is a resource string, so it can differ by culture.
      string url = GetResources().GetString(ContactSupportUrlKey);
      Process.Start(url);
    }


    /**
     * Buy online
     */
    private void OnBuyClick(object v_1, EventArgs v_2) {
      // The order page address is built from a fixed host and product code.
      string url = string.Format("https://{0}/drivers/{1}/order/odbc/", "www.evdefen.com", "CJDK-U");
      Process.Start(url);
    }

    /// <summary>
    /// Activates a product key. The first step calls SYS_ACTIVATELICENSE, which is given the temp
    /// folder as FileLocation. The license file is then tried in three places in order: registry
    /// import, the user-profile folder, and the driver folder. The first success refreshes the
    /// license tab and returns. If all three fail, their messages are shown together. The temp file
    /// is removed whatever the outcome.
    /// </summary>
    private void OnActivateClick(object v_1, EventArgs v_2) {
      if (StringUtil.Ts(this.productKeyTextBox.Text)) {
        MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return;  
      }

      var temp_path = Path.GetTempPath();
      var home_path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
      var driver_path = Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
      // The license file name is ConfigLookup.eo plus ".lic". The same name is used in all three
      // destinations.
      var file_name = ConfigLookup.eo + ".lic";
      var temp_file = Path.Combine(temp_path, file_name);
      var home_file = Path.Combine(home_path, "." + ProductInfo.CompanyName.ToLower(), file_name);
      var driver_file = Path.Combine(driver_path, file_name);
      DriverConnection2 database = new DriverConnection2(null);
      try {
        var inputArgs = new SchemaContext();
        inputArgs.Add(new PkT("ProductKey", this.productKeyTextBox.Text));
        inputArgs.Add(new PkT("FileLocation", temp_path));

        // Connects with a fixed option string and the DSN name from the text box, not with the
        // grid's properties. The returned message becomes the exception text when the procedure
        // fails.
        database.SetDsnAndConnect("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", DsnNameText);
        if (!database.TryExecuteProcedure("SYS_ACTIVATELICENSE", inputArgs, out String msg, ref this.extraProperties)) {
          throw new Exception(msg);
        }

        // First attempt: reg.exe IMPORT of the temp file. An exit code of 0 counts as success. Its
        // error output is read only after the process has exited.
        try {
          using (var process = new Process()) {
            process.StartInfo.FileName = "REG";
            process.StartInfo.Arguments = "IMPORT \"" + temp_file + "\"";
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            process.WaitForExit();

            if (process.ExitCode == 0) {
              this.UpdateLicenseInfo();
              return;
            }

            // Replaces the procedure's message rather than adding to it, so the final error lists
            // only the three install attempts, as Error1, Error2 and Error3 lines.
            msg = string.Format("Error1: install into regedit failed, {0}\n", process.StandardError.ReadToEnd());
          }
        } catch (Exception e) {
          msg = string.Format("Error1: install into regedit failed, {0}\n", e.Message);
        }

        // Second attempt: put the file at home_file, preparing its parent folder first through the
        // StringUtil helpers.
        try {
          var home_path2 = Path.GetDirectoryName(home_file);
          if (!StringUtil.a(home_path2)) {
            StringUtil.l(home_path2);
          }
          StringUtil.B(temp_file, home_file, true);
          this.UpdateLicenseInfo();
          return;
        } catch (Exception e) {
          msg += string.Format("Error2: install into user home failed, {0}\n", e.Message);
        }

        // Last attempt: the folder holding the executing assembly, found from its CodeBase URI.
        try {
          StringUtil.B(temp_file, driver_file, true);
          this.UpdateLicenseInfo();
          return;
        } catch (Exception e) {
          msg += string.Format("Error3: install into driver path failed, {0}\n", e.Message);
        }


        // Reached only when all three attempts have failed. The outer catch shows the combined
        // text in an error box.
        throw new Exception(msg);

      } catch (Exception e) {
        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      } finally {
        try {
          database.ReleaseClient();
        } catch { }

        // Deletes the temp file in every case once the attempts are over, whether or not a copy
        // succeeded.
        if (StringUtil.a(temp_file)) {
          try {
            // Remove temporary file regardless of where it gets copied
            StringUtil.Py(temp_file);
          } catch { }
        }
      }
    }

    /// <summary>
    /// Enables or disables the whole activation block together, so no second request can start
    /// while one is running.
    /// </summary>
    private void SetLicenseControlsEnabled(bool v_) {
      buyButton.Enabled = v_;
      activateButton.Enabled = v_;
      trialActivateButton.Enabled = v_;
      productKeyTextBox.Enabled = v_;
    }

    /// <summary>
    /// Uses two stored values from DriverRegistry.G() when they exist. Otherwise it shows a sign-in
    /// dialog that calls InstallTrialLicense itself. In the direct path, the result message depends
    /// on output.f().f(). InstallTrialLicense calls i(true) on that same request object on every
    /// failure path.
    /// </summary>
    private void OnTrialActivateClick(object v_1, EventArgs v_2) {
      this.SetLicenseControlsEnabled(false);

      var values = DriverRegistry.G();
      if (values == null || values.Length < 2) {
        var modal_dlg = new SignInDialog(this);
        modal_dlg.X(this.InstallTrialLicense);
        modal_dlg.ShowDialog();
      } else {
        var data = new TrialLicenseRequest(values[0], values[1]);
        var output = new CredentialHolder<TrialLicenseRequest>(data);
        this.InstallTrialLicense(output);

        if (output.f().f()){ 
          MessageBox.Show("Activated trial license failed.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Information);
        } else {
          MessageBox.Show("Activated trial license successfully.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }

      this.SetLicenseControlsEnabled(true);
    }

    /// <summary>
    /// Same three-step install as OnActivateClick, driven by SYS_INSTALLTRIALLICENSE with Name,
    /// Email and FileLocation parameters. It uses a local extra string instead of extraProperties,
    /// so a trial install never changes the properties that later connection strings carry.
    /// </summary>
    private void InstallTrialLicense(CredentialHolder<TrialLicenseRequest> v_) {
      var name = v_.f().e();
      var email = v_.f().G();

      var temp_path = Path.GetTempPath();
      var home_path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
      var driver_path = Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
      var file_name = ConfigLookup.eo + ".lic";
      var temp_file = Path.Combine(temp_path, file_name);
      var home_file = Path.Combine(home_path, "." + ProductInfo.CompanyName.ToLower(), file_name);
      var driver_file = Path.Combine(driver_path, file_name);
      var database = new DriverConnection2(null);
      try {
        var inputArgs = new SchemaContext();
        inputArgs.Add(new PkT("Name", name));
        inputArgs.Add(new PkT("Email", email));
        inputArgs.Add(new PkT("FileLocation", temp_path));

        database.SetDsnAndConnect("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", this.DsnNameText);
        var extra = string.Empty;
        // A procedure failure marks the request with i(true) before throwing. The catch below
        // marks it again and shows the message.
        if (!database.TryExecuteProcedure("SYS_INSTALLTRIALLICENSE", inputArgs, out String msg, ref extra)) {
          v_.f().i(true);
          throw new Exception(msg);
        }

        try {
          using (var process = new Process()) {
            process.StartInfo.FileName = "REG";
            process.StartInfo.Arguments = "IMPORT \"" + temp_file + "\"";
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            process.WaitForExit();

            if (process.ExitCode == 0) {
              this.UpdateLicenseInfo();
              return;
            }

            msg = string.Format("Error1: install into regedit failed, {0}\n", process.StandardError.ReadToEnd());
          }
        } catch (Exception e) {
          msg = string.Format("Error1: install into regedit failed, {0}\n", e.Message);
        }

        try {
          var home_path2 = Path.GetDirectoryName(home_file);
          if (!StringUtil.a(home_path2)) {
            StringUtil.l(home_path2);
          }
          StringUtil.B(temp_file, home_file, true);
          this.UpdateLicenseInfo();
          return;
        } catch (Exception e) {
          msg += string.Format("Error2: install into user home failed, {0}\n", e.Message);
        }

        try {
          StringUtil.B(temp_file, driver_file, true);
          this.UpdateLicenseInfo();
          return;
        } catch (Exception e) {
          msg += string.Format("Error3: install into driver path failed, {0}\n", e.Message);
        }

        // Reached only when the registry import and both copies have failed. The request is marked
        // failed before the combined message is thrown.
        v_.f().i(true);
        throw new Exception(msg);

      } catch (Exception e) {
        v_.f().i(true);
        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      } finally {
        try {
          database.ReleaseClient();
        } catch { }

        if (StringUtil.a(temp_file)) {
          try {
            // Remove temporary file regardless of where it gets copied
            StringUtil.Py(temp_file);
          } catch { }
        }
      }
    }

    /// <summary>
    /// The two connection-string-result modes only build resultConnectionString. The editable and
    /// existing DSN modes write to the registry. Every add-in page must then accept the mode
    /// through F, and the first refusal stops the loop. On any failure, DialogResult is set to
    /// None, so OnClosing keeps the dialog open.
    /// </summary>
    private void OnOkClick(Object v_1, EventArgs v_2) {
      Boolean success = true;
      switch (this.setupMode) {
        case DsnSetupMode.ConnectionString:
          success = this.BuildResultConnectionString();
          break;
        case DsnSetupMode.EditableConnectionString:
        case DsnSetupMode.ExistingDsn:
          success = this.SaveDsn();
          break;
        case DsnSetupMode.PresetDsn:
          success = this.BuildResultConnectionString();
          break;
        default:
          success = false;
          break;
      }
      if (success) {
        foreach (IAddInPage current in this.addInPages) {
          if (!current.F(this.setupMode)) {
            success = false;
            break;
          }
        }
      }
      if (success) {
        this.DialogResult = DialogResult.OK;
        this.Close();
      } else {
        this.DialogResult = DialogResult.None;
      }
    }

    /// <summary>
    /// The explorer always gets a list, because it is assigned in finally. On a connection or query
    /// error, the list is simply empty. Each row's first four strings become a TableTag.
    /// </summary>
    private void LoadTables(LoadRequest<ObjectTag, TableTag> v_) {
      List<String[]> dataset = null;
      try {
        dataset = this.GetConnection(true).GetTables(ref this.extraProperties);
      } catch {
      } finally {
        v_.i(new List<TableTag>());
        if (dataset != null) {
          foreach (String[] row in dataset) {
            v_.G().Add(new TableTag(row[0], row[1], row[2], row[3]));
          }
        }
      }
    }

    /// <summary>
    /// A table with an empty name gets an empty list and no query. A query error is passed to the
    /// explorer through w, and any rows read are still added.
    /// </summary>
    private void LoadTableColumns(LoadRequest<TableTag, ColumnInfo3> v_) {
      var data_row = v_.e();
      var TABLE_CATALOG = data_row.X();
      var TABLE_SCHEMA = data_row.P();
      var TABLE_NAME = data_row.k();
      v_.i(new List<ColumnInfo3>());
      List<String[]> dataset = null;
      try {
        if (!string.IsNullOrEmpty(TABLE_NAME)) {
          dataset = this.GetConnection(true).GetColumns(TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, ref this.extraProperties);
        }
      } catch (Exception ex) {
        v_.w(ex.Message);
      } finally {
        if (dataset != null) {
          foreach (String[] row in dataset) {
            v_.G().Add(new ColumnInfo3(row[0], row[1], row[2], row[3], row[4], row[5]));
          }
        }
      }
    }

    /// <summary>
    /// Errors are swallowed here without being reported, so a failure shows up as an empty view
    /// list.
    /// </summary>
    private void LoadViews(LoadRequest<TreeNodeTag, ViewInfo> v_) {
      List<String[]> dataset = null;
      try {
        dataset = this.GetConnection(true).GetViews(ref this.extraProperties);
      } catch { }

      v_.i(new List<ViewInfo>());
      if (dataset != null) {
        foreach (String[] row in dataset) {
          v_.G().Add(new ViewInfo(row[0], row[1], row[2]));
        }
      }
    }

    /// <summary>
    /// Mirrors LoadTableColumns, but for views, with the same six-field row layout.
    /// </summary>
    private void LoadViewColumns(LoadRequest<ViewInfo, ColumnInfo3> v_) {
      var dataRow = v_.e();
      var VIEW_CATALOG = dataRow.j();
      var VIEW_SCHEMA = dataRow.i();
      var VIEW_NAME = dataRow.N();
      v_.i(new List<ColumnInfo3>());
      List<String[]> dataset = null;
      try {
        if (!string.IsNullOrEmpty(VIEW_NAME)) {
          dataset = this.GetConnection(true).GetColumns(VIEW_CATALOG, VIEW_SCHEMA, VIEW_NAME, ref this.extraProperties);
        }
      } catch (Exception ex) {
        v_.w(ex.Message);
      } finally {
        if (dataset != null) {
          foreach (String[] row in dataset) {
            v_.G().Add(new ColumnInfo3(row[0], row[1], row[2], row[3], row[4], row[5]));
          }
        }
      }
    }

    /// <summary>
    /// Each procedure column table that VA.X can turn into a view is offered in the create-table
    /// form. The form is shown only when at least one exists. Connection errors are not caught
    /// here, and the handler given to form.D is passed to form.a on every exit path.
    /// </summary>
    private void CreateTable(ActionRequest<ObjectTag, ResultStatus> v_) {
      var TABLE_CATALOG = v_.B().X();
      var TABLE_SCHEMA = v_.B().P();
      var form = new Vc();
      try {
        form.D(OnCreateTableExecute);

        Boolean dataExists = false;
        DriverConnection2 database = this.GetConnection(true);
        List<DataTable> resultSet = database.GetProcedureColumns(TABLE_CATALOG, TABLE_SCHEMA);

        foreach (DataTable dataTable in resultSet) {
          if (dataTable == null) {
            continue;  
          }

          VA dataView = VA.X(this.driverName, dataTable);
          if (dataView == null) { 
            continue;
          }


          dataExists = true;
          // A successful OK from the form reports the name that OnCreateTableExecute stored during
          // execution.
          form.G(dataView);
        }

        if (dataExists) {
          if (form.ShowDialog() == DialogResult.OK) {
            var ar = new ResultStatus();
            ar.o(true);
            ar.h(this.createdTableName);
            v_.e(ar);
          }
        }
      } finally {
        form.a(OnCreateTableExecute);
      }
    }

    /// <summary>
    /// The handler is attached for the life of the form only. On OK, the view name stored by
    /// OnCreateViewExecute is reported.
    /// </summary>
    private void CreateView(ActionRequest<TreeNodeTag, ResultStatus> v_) {
      var qo = new VR();
      qo.h(this.OnCreateViewExecute);
      try {
        if (qo.ShowDialog() == DialogResult.OK) {
          var ar = new ResultStatus();
          ar.o(true);
          ar.h(this.createdViewName);
          v_.e(ar);
        }
      } finally {
        qo.o(OnCreateViewExecute);
      }
    }

    /// <summary>
    /// Quote characters come from provider settings, with " as the default. For example, catalog
    /// Sales, schema dbo and table Orders give SELECT * FROM "Sales"."dbo"."Orders". A part for
    /// which StringUtil.Ts is true is left out, along with its dot.
    /// </summary>
    private String BuildSelectScript(TableTag v_) {
      String open_quote = ProcedureRegistry.ProviderSettings.N(ColumnKind.IdentifierQuotePrefix, "\"");
      String close_quote = ProcedureRegistry.ProviderSettings.N(ColumnKind.IdentifierQuoteSuffix, "\"");
      StringBuilder script = new StringBuilder();
      script.Append("SELECT * FROM ");
      if (!StringUtil.Ts(v_.X())) {
        script.Append(open_quote).Append(v_.X()).Append(close_quote).Append(".");
      }
      if (!StringUtil.Ts(v_.P())) {
        script.Append(open_quote).Append(v_.P()).Append(close_quote).Append(".");
      }
      script.Append(open_quote).Append(v_.k()).Append(close_quote);

      return script.ToString();
    }

    /// <summary>
    /// Runs a user query for the explorer, capped at content.y() rows. Column metadata goes into
    /// content, and rows go into the request's list. Errors are reported through w. The reader is
    /// passed to IH in finally whenever it was opened.
    /// </summary>
    private void RunQuery(LoadRequest<QueryResult, QueryRows> v_) {
      var content = v_.e();
      var query = content.a();
      var count = content.y();
      content.a(new List<ColumnInfo3>());
      v_.i(new List<QueryRows>());
      IResultReader tableResult = null;

      try {
        var hH = this.GetConnection(true);
        query = this.BuildLimitedQuery(hH.ServerConnection(), query, count);
        tableResult = hH.ExecuteQuery(query);
        var oG = tableResult.It();

        for (Int32 i = 0; i < oG.Length; ++i) {
          content.N().Add(new ColumnInfo3(oG[i].JF(), oG[i].k(), "" + oG[i].B(), "" + oG[i].tm(), "" + oG[i].tt(), oG[i].tn()));
        }

        for (Int32 i = 0; tableResult.IS() && i < count; ++i) {
          Object[] values = new Object[oG.Length];
          for (Int32 j = 0; j < oG.Length; ++j) {
            values[j] = tableResult.KH(j, 16);
          }
          v_.G().Add(new QueryRows(values));
        }
      } catch (Exception e) {
        v_.w(e.Message);
      } finally {
        if (tableResult != null) {
          tableResult.IH();
        }
      }
    }

    /// <summary>
    /// A SELECT whose operation has a source from N() is rebuilt for the dialect as a new
    /// expression over that source, with the limit as a numeric constant (for example, 100 becomes
    /// "100"). A parse error from k() is rethrown unless the connection's tl() is true, in which
    /// case the original text is returned. Any other statement fails with the rebuild-SQL error.
    /// </summary>
    private String BuildLimitedQuery(DriverConnection v_1, String v_2, Int32 v_3) {
      SqlDialect dialect = v_1.tW();
      QueryOperation operation = QueryOperation.FH(v_2, dialect);
      if ((operation.j() == OperationKind.Select) && (operation.N() != null)) {
        ExpandExpression expand = new ExpandExpression(dialect);
        UriResolver source = UriResolver.f(operation.N()).m("q").m();
        expand.WR(source);
        IExpressionList<EntityProperty> columns = new IExpressionList<EntityProperty>();
        columns.Add(new ComplexTypeMarker());
        expand.WV(columns);
        expand.B(new ConstantExpression(PXD.Number, string.Concat(v_3)));
        var hO = HgO.P(dialect);
        hO.j(expand);
        v_2 = hO.N();
      } else if (operation.k() != null) {
        if (!v_1.tl()) {
          throw operation.k();
        }
      } else {
        throw new Exception(GetResources().GetString(RebuildSqlErrorKey));
      }

      return v_2;
    }

    /// <summary>
    /// Fills the builder from the stored settings section v_. The text box shows selectedDsn rather
    /// than v_. Entries arrive '\0'-separated. Only names matching a builder property's DisplayName
    /// are kept, and that canonical spelling is used as the key. Encoded values are resolved and
    /// empty values are dropped. The builder is replaced only when at least one entry survives. The
    /// return value is the resulting string, or empty when the guard fails.
    /// </summary>
    private String LoadDsnSettings(String v_) {
      this.dsnTextBox.Text = this.selectedDsn;
      this.dsnTextBox.Enabled = true;

      if (this.connectionStringBuilder != null && !string.IsNullOrEmpty(this.driverName) && !string.IsNullOrEmpty(this.selectedDsn)) {
        DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
        this.settingsStore.w(v_, null, "", out var dsn_settings, IniSettingsStore.S);
        if (!string.IsNullOrEmpty(dsn_settings)) {
          var dsn_entries = dsn_settings.Split('\0');
          foreach (String dsn_entry in dsn_entries) {
            if (!TryGetDisplayName(dsn_entry, out var driver_alias)) {
              continue;
            }

            this.settingsStore.w(v_, dsn_entry, "", out String dsn_val, IniSettingsStore.S);
            if (ValueCodec.HasPayload(dsn_val)) {
              dsn_val = this.ResolveValue(dsn_val);
            }

            if (!string.IsNullOrEmpty(dsn_val)) {
              dbConnectionStringBuilder.Add(driver_alias, dsn_val);
            }
          }
        }

        if (dbConnectionStringBuilder.Count > 0) {
          this.connectionStringBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
        }

        this.dsnSettingsLoaded = true;
        return connectionStringBuilder.ConnectionString;
      }

      return string.Empty;
    }

    /// <summary>
    /// Always clears extraProperties first. It reuses the shared connection without connecting. If
    /// that connection has no server link, a temporary one opened with fixed options performs the
    /// reset and is disconnected in finally. An exception becomes the out message and a false
    /// result.
    /// </summary>
    private Boolean ResetConnection(out String v_) {
      this.extraProperties = "";
      v_ = null;
      DriverConnection2 database = this.GetConnection(false);
      DriverConnection2 database_dispose = null;
      try {
        if ((database == null) || (database.ServerConnection() == null)) {
          database = new DriverConnection2(null);
          database.SetDsnAndConnect("other=TransportConnectOnOpen=false;", this.DsnNameText);
          database_dispose = database;
        }
        return database.ResetCredentials(out v_);
      } catch (Exception e) {
        v_ = e.Message;
      } finally {
        if (database_dispose != null) {
          database_dispose.Disconnect();
        }
      }
      return false;
    }

    /// <summary>
    /// Preset variant of LoadDsnSettings. It reads a ';'-separated entry list from the "ODBC"
    /// section of the preset store, with the same DisplayName filtering and empty-value rule, and
    /// locks the name box.
    /// </summary>
    private void LoadPresetDsnSettings(String v_) {
      this.dsnTextBox.Text = this.presetDsnText;
      this.dsnTextBox.Enabled = false;
      if ((this.connectionStringBuilder != null) && !string.IsNullOrEmpty(this.driverName) && !string.IsNullOrEmpty(this.selectedDsn)) {
        DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
        this.settingsStore.D(this.selectedDsn, "ODBC", null, out var b1);
        if (!string.IsNullOrEmpty(b1)) {
          var dsn_items = b1.Split(';');
          foreach (String dsn_item in dsn_items) {
            if (!TryGetDisplayName(dsn_item, out var dialog_item)) {
              continue;
            }

            this.settingsStore.D(this.selectedDsn, "ODBC", dsn_item, out String dsn_value);
            if (ValueCodec.HasPayload(dsn_item)) {
              dsn_value = this.ResolveValue(dsn_value);
            }

            if (!string.IsNullOrEmpty(dsn_value)) {
              dbConnectionStringBuilder.Add(dialog_item, dsn_value);
            }
          }
        }

        if (dbConnectionStringBuilder.Count > 0) {
          this.connectionStringBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
        }

        this.dsnSettingsLoaded = true;
      }
    }

    /// <summary>
    /// Scans the builder type's public properties in reflection order. It returns the first
    /// DisplayName that StringUtil.Hm matches against v_1, or false with an empty out value.
    /// </summary>
    private static Boolean TryGetDisplayName(String v_1, out String v_2) {
      v_2 = "";
      Type prop = ProductInfo.ConnectionStringBuilderType;
      System.Reflection.PropertyInfo[] properties = prop.GetProperties();
      foreach (System.Reflection.PropertyInfo property in properties) {
        var attributes = property.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
        if ((attributes.Length > 0) && StringUtil.Hm(v_1, attributes[0].DisplayName)) {
          v_2 = attributes[0].DisplayName;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Creates the connection on first use. With v_ false it only returns it. With v_ true, a grid
    /// edit since the last connect releases a live client, and then any connection that is missing
    /// or has m() false is opened with the current builder string and DSN name.
    /// </summary>
    private DriverConnection2 GetConnection(Boolean v_) {
      if (this.connection == null) {
        this.connection = new DriverConnection2(null);
      }
      if (this.propertiesChanged && this.connection.ServerConnection() != null && this.connection.ServerConnection().m() && v_) {
        this.connection.ReleaseClient();
        this.propertiesChanged = false;
      }
      if (((this.connection.ServerConnection() == null) || !this.connection.ServerConnection().m()) && v_) {
        this.connection.SetDsnAndConnect(this.connectionStringBuilder.ConnectionString, this.DsnNameText);
      }
      return this.connection;
    }

    /// <summary>
    /// True as soon as one table-creation procedure type gives a non-empty KJ result for the
    /// current database version and name. False with no server connection.
    /// </summary>
    private Boolean CanCreateTables() {
      DriverConnection2 database = this.GetConnection(true);
      if (database.ServerConnection() != null) {
        var dataTypes = database.ServerConnection().VP(ColumnKind.TableCreationProcedures);
        foreach (var dataType in dataTypes) {
          var data = database.ServerConnection().KJ(database.GetDatabaseVersion(), database.GetDatabaseName(), StringUtil.i(dataType));
          if (data != null && data.Length > 0) {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Returns false early when StringUtil.HL of the RealDB setting, with false as the fallback, is
    /// true. Otherwise it takes the server's Location property, or DefaultLocation when there is no
    /// server connection, and is true when StringUtil.Ts is false for it.
    /// </summary>
    private Boolean HasLocation() {
      Boolean embedded = StringUtil.HL(ConfigLookup.J("RealDB"), false);
      if (embedded) {
        return false;
      }

      var database = this.GetConnection(true);
      string location;
      if (database.ServerConnection() != null) {
        location = database.ServerConnection().FI("Location");
      } else {
        location = ConfigLookup.J("DefaultLocation");
      }
      var result = !StringUtil.Ts(location);
      return result;
    }

    /// <summary>
    /// When the input names a DSN, its stored settings form the base, and each stored key found in
    /// the input (compared lowercased) takes the input's value instead. For example, a stored
    /// Timeout=30 with timeout=60 in the input gives Timeout=60. Input keys absent from the stored
    /// DSN are not carried over. LoadDsnSettings refills and re-enables the name box in that case.
    /// Without a DSN, a non-empty input replaces the builder string as it is.
    /// </summary>
    private void LoadConnectionString(String v_) {
      this.dsnTextBox.Text = "";
      this.dsnTextBox.Enabled = false;
      String dsn = string.Empty;
      var dict = UriFormatter.c(v_);
      if (dict.ContainsKey("dsn")) {
        dsn = dict.w("dsn") as String;
      }
      if (!StringUtil.Ts(dsn)) {
        this.selectedDsn = dsn;
        DbConnectionStringBuilder dbConnectionStringBuilder = new DbConnectionStringBuilder();
        var reader = new ConnectionStringReader(this.LoadDsnSettings(this.selectedDsn));
        var entry = reader.i();
        while (entry != null) {
          if (entry.D != null && dict.ContainsKey(entry.D.ToLower())) {
            dbConnectionStringBuilder.Add(entry.D, dict.w(entry.D.ToLower()));
          } else {
            dbConnectionStringBuilder.Add(entry.D, entry.j);
          }
          entry = reader.i();
        }
        this.connectionStringBuilder.ConnectionString = dbConnectionStringBuilder.ConnectionString;
      } else if (this.connectionStringBuilder != null) {
        if (!string.IsNullOrEmpty(v_)) {
          this.connectionStringBuilder.ConnectionString = v_;
        }
      }
    }

    /// <summary>
    /// In AUTO mode, it registers two DSNs and returns true only if both succeed, but it always
    /// attempts both. The box name is the user DSN. The system DSN name drops a trailing " Source"
    /// and adds " Sys", so "Sales Source" and "Sales" both become "Sales Sys". The Wow6432Node
    /// driver key maps to the 32-bit flags, and the native key to the 64-bit flags.
    /// </summary>
    private Boolean SaveDsn() {
      if ("AUTO".Equals(this.driverMode)) {
        var drv_ = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + this.driverName);
        var drv_x64 = Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + this.driverName);

        DriverRegistrationFlags driverType = DriverRegistrationFlags.None;
        if (drv_x64 != null) {
          driverType |= DriverRegistrationFlags.UserDsn32;
        }
        if (drv_ != null) {
          driverType |= DriverRegistrationFlags.UserDsn64;
        }

        var driverName = this.dsnTextBox.Text;
        var r1 = this.RegisterDsn(driverName, driverType);

        var driverType_ = DriverRegistrationFlags.None;
        if (drv_x64 != null) {
          driverType_ |= DriverRegistrationFlags.SystemDsn32;
        }
        if (drv_ != null) {
          driverType_ |= DriverRegistrationFlags.SystemDsn64;
        }

        var driverName_ = (driverName.EndsWith(SourceSuffix) ? driverName.Substring(0, driverName.Length - SourceSuffix.Length) : driverName) + SysSuffix;
        var r2 = this.RegisterDsn(driverName_, driverType_);

        return r1 && r2;
      } else {
        return this.RegisterDsn(this.dsnTextBox.Text, DriverRegistry.e());
      }
    }

    /// <summary>
    /// Writes every key of the combined string (builder plus add-in page strings) as a DSN
    /// attribute. The address used to encode values is searched for as key mki, then tU, then the
    /// same two keys inside the OTHER value. Values are trimmed, and those that IsPersistedSetting
    /// accepts for the placeholder connection go through LookupValue first.
    /// </summary>
    private void WriteDsnAttributes(string v_1, DriverRegistrationFlags v_2) {
      var dbConnectionString = new StringBuilder(this.connectionStringBuilder.ConnectionString);
      foreach (IAddInPage page in this.addInPages) { // addin pages
        if (!string.IsNullOrEmpty(page.l())) {
          dbConnectionString.Append(";").Append(page.l());
        }
      }

      var address = this.FindValue(dbConnectionString.ToString(), DriverKeywords.mki);
      address = string.IsNullOrEmpty(address) ? this.FindValue(dbConnectionString.ToString(), DriverKeywords.tU) : address;

      if (string.IsNullOrEmpty(address)) {
        String OTHER = this.FindValue(dbConnectionString.ToString(), "OTHER");
        try {
          address = this.FindValue(OTHER, DriverKeywords.mki);
          address = string.IsNullOrEmpty(address) ? this.FindValue(OTHER, DriverKeywords.tU) : address;
        } catch (Exception) { }
      }

      DriverConnection dummy = new StatefulConnection("dummy");
      var dict = UriFormatter.c(dbConnectionString.ToString());
      for (var e_ = dict.e(); e_.SO(); ) {
        if (e_.MZ() is string key && !string.IsNullOrEmpty(key)) {
          var val = dict.w(key) as string;
          if (val != null) {
            val = val.Trim();
          }

          if (ValueCodec.IsPersistedSetting(dummy, key)) {
            val = this.LookupValue(val, address);
          }

          DriverRegistry.m(v_2, v_1, key, val);
        }
      }
    }

    /**
     * <summary>
     * Save driver information to the .ini file and registry values.
     * </summary>
     * <returns> <code>true</code> if saving was successful, else <code>false</code>. </returns>
     */
    private Boolean RegisterDsn(String v_1, DriverRegistrationFlags v_2) {
      // Only the first registration step is guarded. A failure there shows an error and stops
      // before any attributes are written.
      try {
        DriverRegistry.m(v_2, v_1, this.driverName);
      } catch (Exception e) {
        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return false;
      }
      DriverRegistry.e(v_2, v_1);
      this.WriteDsnAttributes(v_1, v_2);
      return true;
    }

    /// <summary>
    /// Same key and value handling as WriteDsnAttributes, but the result goes into a fresh builder
    /// of the product type and is joined with extraProperties. The result is cleared first, so it
    /// returns false, leaving GetResultConnectionString empty, only when that type does not produce
    /// a DbConnectionStringBuilder.
    /// </summary>
    private Boolean BuildResultConnectionString() {
      this.resultConnectionString = null;
      DbConnectionStringBuilder builder = Activator.CreateInstance(ProductInfo.ConnectionStringBuilderType) as DbConnectionStringBuilder;
      if (builder != null) {
        var dbConnectionString = new StringBuilder(this.connectionStringBuilder.ConnectionString);
        foreach (IAddInPage page in this.addInPages) { // addin pages
          if (!string.IsNullOrEmpty(page.l())) {
            dbConnectionString.Append(";").Append(page.l());
          }
        }

        var addr = this.FindValue(dbConnectionString.ToString(), DriverKeywords.mki);
        addr = string.IsNullOrEmpty(addr) ? this.FindValue(dbConnectionString.ToString(), DriverKeywords.tU) : addr;

        if (string.IsNullOrEmpty(addr)) {
          var OTHER = this.FindValue(dbConnectionString.ToString(), "OTHER");
          addr = this.FindValue(OTHER, DriverKeywords.mki);
          addr = string.IsNullOrEmpty(addr) ? this.FindValue(OTHER, DriverKeywords.tU) : addr;
        }

        DriverConnection dummy = new StatefulConnection("dummy");
        var dict = UriFormatter.c(dbConnectionString.ToString());
        for (var e_ = dict.e(); e_.SO(); ) {
          if (e_.MZ() is string key && !string.IsNullOrEmpty(key)) {
            var val = dict.w(key) as string;
            if (val != null) {
              val = val.Trim();
            }

            if (ValueCodec.IsPersistedSetting(dummy, key)) {
              val = this.LookupValue(val, addr);
            }

            builder.Add(key, val);
          }
        }

        this.resultConnectionString = DriverConnection2.JoinConnectionStrings(builder.ConnectionString, extraProperties);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The license state comes from LicenseHelper.H and chooses the text. When expired, a day count
    /// of 0 or less uses the expired text, and a positive count uses the other one. An activated
    /// trial shows its days, and a full activation shows the message and license text. Not
    /// activated shows the trial-expired text or the message. The trial button is shown only when
    /// the license is neither activated nor a trial, and only a full activation hides the purchase
    /// controls.
    /// </summary>
    private void UpdateLicenseInfo() {
      var do_ = -1;
      String msg;
      var expired = false;
      var activated = false;
      var is_trial = false;

      activated = LicenseHelper.H(out msg, out expired, out is_trial, out do_);

      if (expired) {
        if (do_ <= 0) {
          this.licenseTypeLabel.Text = string.Format(GetResources().GetString(BetaExpiredKey), do_);
        } else {
          this.licenseTypeLabel.Text = string.Format(GetResources().GetString(BetaKey), do_);
        }
      } else if (activated) {
        if (is_trial) {
          this.licenseTypeLabel.Text = string.Format(GetResources().GetString(TrialKey), do_);
        } else {
          this.licenseTypeLabel.Text = msg;
          this.licenseTextLabel.Text = LicenseManager.ReadLicenseText();
        }
      } else if (is_trial) {
        this.licenseTypeLabel.Text = string.Format(GetResources().GetString(TrialExpiredKey), do_);
      } else {
        this.licenseTypeLabel.Text = msg;
      }

      this.productNameLabel.Text = ProductInfo.ProductDisplayName;
      this.productVersionLabel.Text = string.Format(GetResources().GetString(ProductVersionKey), "24.0.9175.0");
      this.companyLabel.Text = string.Format("{0}", "EvdeFen Software, Inc.");
      this.websiteLinkLabel.Text = string.Format("{0}", "www.evdefen.com");
      this.websiteLinkLabel.Left = this.companyLabel.Left + this.companyLabel.Width;

      if (activated) {
        if (is_trial) {
          this.licenseTextLabel.Visible = false;
          this.buyButton.Visible = true;
          this.licenseActivationLabel.Visible = true;
          this.productKeyTextBox.Visible = true;
          this.activateButton.Visible = true;
          this.trialActivateButton.Visible = false;
        } else {
          this.licenseTextLabel.Visible = true;
          this.buyButton.Visible = false;
          this.licenseActivationLabel.Visible = false;
          this.productKeyTextBox.Visible = false;
          this.activateButton.Visible = false;
          this.trialActivateButton.Visible = false;
        }
      } else {
        if (is_trial) {
          this.licenseTextLabel.Visible = false;
          this.buyButton.Visible = true;
          this.licenseActivationLabel.Visible = true;
          this.productKeyTextBox.Visible = true;
          this.activateButton.Visible = true;
          this.trialActivateButton.Visible = false;
        } else {
          this.licenseTextLabel.Visible = false;
          this.buyButton.Visible = true;
          this.licenseActivationLabel.Visible = true;
          this.productKeyTextBox.Visible = true;
          this.activateButton.Visible = true;
          this.trialActivateButton.Visible = true;
        }
      }

      // Puts the type label and the key box just right of the activation label. The box widens to
      // at least the label's width, and the buttons follow the box plus their left margins.
      this.licenseTypeLabel.Left = this.licenseActivationLabel.Left + this.licenseActivationLabel.Width;
      this.productKeyTextBox.Left = this.licenseActivationLabel.Left + this.licenseActivationLabel.Width;
      this.productKeyTextBox.Width = Math.Max(this.licenseTypeLabel.Width, this.productKeyTextBox.Width);

      this.buyButton.Left = this.productKeyTextBox.Left + this.productKeyTextBox.Width + this.buyButton.Margin.Left;
      this.activateButton.Left = this.productKeyTextBox.Left + this.productKeyTextBox.Width + this.activateButton.Margin.Left;
      this.trialActivateButton.Left = this.activateButton.Right + this.trialActivateButton.Margin.Left;
    }

    /// <summary>
    /// Returns the trimmed string value of the first key that StringUtil.Hm matches against v_2.
    /// Returns null for empty input, no match, or a value that is not a string.
    /// </summary>
    private String FindValue(String v_1, String v_2) {
      if (!string.IsNullOrEmpty(v_1)) {
        var builder = UriFormatter.c(v_1);
        for (var e_ = builder.e(); e_.SO(); ) {
          if (e_.MZ() is string key && !string.IsNullOrEmpty(key)) {
            var val = builder.w(key) as string;
            if (StringUtil.Hm(v_2, key) && val != null) {
              return val.Trim();
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// A DRIVER= value wins. Otherwise the DSN name is looked up in the IniSettingsStore.J section.
    /// For example, "DSN=Sales" returns whatever is stored under Sales there, or null when neither
    /// key exists.
    /// </summary>
    private String FindDriverName(String v_) {
      String driver_alias = this.FindValue(v_, "DRIVER");
      if (string.IsNullOrEmpty(driver_alias)) {
        var dsn_alias = this.FindValue(v_, "DSN");
        if (!string.IsNullOrEmpty(dsn_alias)) {
          this.settingsStore.w(IniSettingsStore.J, dsn_alias, "", out driver_alias, IniSettingsStore.S);
        }
      }
      return driver_alias;
    }

    /// <summary>
    /// True only when the driver's OEM setting equals TRUE in any letter case. A missing setting
    /// counts as false.
    /// </summary>
    private Boolean IsOem(String v_) {
      this.settingsStore.w(v_, "OEM", "", out var oem, IniSettingsStore.C);
      return (oem != null && oem.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) ? true : false;
    }

    /// <summary>
    /// Shares ShowHelpTopic's side effect of defaulting driverName. It returns whatever w placed in
    /// path, so the result can be empty, and OnLoad then hides the Help button.
    /// </summary>
    private String GetHelpPath() {
      String path = "";
      if (string.IsNullOrEmpty(this.driverName)) {
        this.driverName = ProductInfo.ProductName;
      }

      if (this.settingsStore.w(this.driverName, "Help", "", out path, IniSettingsStore.C) > 0) {
        if (!string.IsNullOrEmpty(path)) {
          return path;
        }
      }

      return path;
    }

    /// <summary>
    /// The logo header is hidden for OEM drivers and whenever StringUtil.HV matches the WhiteLabel
    /// setting against TRUE.
    /// </summary>
    private void UpdateHeaderVisibility() {
      var OEM = this.IsOem(this.driverName);
      var BETA = StringUtil.HV(ConfigLookup.J("WhiteLabel"), "TRUE");

      if (OEM || BETA) {
        this.headerPanel.Visible = false;
      } else {
        this.headerPanel.Visible = true;
      }
    }

    private sealed class NativeMethods {
      /// <summary>
      /// A direct user32 ShowWindow import, used once in OnLoad on the dialog's handle.
      /// </summary>
      [DllImport("user32.dll", EntryPoint = "ShowWindow")]
      public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }

    /// <summary>
    /// Progress dialog with a marquee bar. The worker closes it by setting DialogResult to OK, and
    /// its Cancel button closes it with Cancel.
    /// </summary>
    private sealed class TestConnectionDialog : Form {
      private Button cancelButton;
      private ProgressBar progressBar;
      private Label messageLabel;
      public TestConnectionDialog(Form v_) {
        InitializeComponent();
        this.CenterOnOwner(this, v_);
      }

      private void InitializeComponent() {
        this.cancelButton = new Button();
        this.progressBar = new ProgressBar();
        this.messageLabel = new Label();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(197, 53);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(75, 23);
        this.cancelButton.TabIndex = 0;
        this.cancelButton.Text = GetResources().GetString(TestConnectionButtonKey);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
        // 
        // progressBar
        // 
        this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.progressBar.Location = new System.Drawing.Point(12, 12);
        this.progressBar.MarqueeAnimationSpeed = 30;
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new System.Drawing.Size(260, 23);
        this.progressBar.Style = ProgressBarStyle.Marquee;
        this.progressBar.TabIndex = 1;
        //
        // messageLabel
        //
        this.messageLabel.AutoSize = true;
        this.messageLabel.Location = new System.Drawing.Point(9, 38);
        this.messageLabel.Name = "messageLabel";
        this.messageLabel.Size = new System.Drawing.Size(21, 13);
        this.messageLabel.TabIndex = 2;
        this.messageLabel.Text = GetResources().GetString(TestConnectionLabelKey);
        // 
        // TestConnectionDialog
        //
        this.AcceptButton = cancelButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F); AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(284, 88);
        Controls.Add(this.messageLabel);
        Controls.Add(this.progressBar);
        Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Name = "TestConnectionDialog";
        this.Text = GetResources().GetString(TestConnectionTitleKey);
        ResumeLayout(false);
        PerformLayout();
      }

      /// <summary>
      /// Centers x_1 on x_2's desktop position. For example, an owner at (100,100) sized 660x550
      /// and a 300x120 dialog give (280,315). Manual start position keeps ShowDialog from moving
      /// it.
      /// </summary>
      private void CenterOnOwner(Form x_1, Form x_2) {
        int x = x_2.DesktopLocation.X + x_2.Width / 2 - x_1.Width / 2;
        int y = x_2.DesktopLocation.Y + x_2.Height / 2 - x_1.Height / 2;
        Point location = new Point(x, y);
        x_1.StartPosition = FormStartPosition.Manual;
        x_1.Location = location;
      }

      /// <summary>
      /// Cancel is set before closing, so OnTestConnectionClick sees it as a cancel and aborts the
      /// worker.
      /// </summary>
      private void OnCancelClick(object j_1, EventArgs j_2) {
        this.DialogResult = DialogResult.Cancel;
        this.Invoke(new System.Action(this.CloseDialog));
      }

      private void CloseDialog() {
        Close();
      }
    }

    /// <summary>
    /// Written by the worker thread and read by the UI thread only after the progress dialog
    /// returns OK.
    /// </summary>
    private sealed class ConnectionTestResult {
      private Boolean succeeded;
      private String errorMessage;
      public Boolean Succeeded {
        get { return this.succeeded; }
        set { this.succeeded = value; }
      }
      public String ErrorMessage {
        get { return this.errorMessage; }
        set { this.errorMessage = value; }
      }
    }
  }
}
