/*
 * Runs a Windows Forms dialog that edits the connection properties of an ODBC data source, tests
 * and resets the connection, browses metadata and shows or activates the license. A caller first
 * picks one of four modes through a Configure method. OnLoad then fills a driver-specific
 * DbConnectionStringBuilder from a stored DSN, a source entry or a connection string, and binds it
 * to the property grid. A shared, lazily created DriverSession from GetSession serves the metadata
 * explorer and the reset, while the connection test and license activation each build their own
 * session. On OK the mode decides whether the properties are written as DSN entries or turned into
 * a resolved connection string, and every add-in page must then accept before the dialog closes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
namespace NetSuiteConnector
{
	/// <summary>
	/// The form passes itself as IDsnHost to each loaded add-in page. Its public members expose the
	/// DSN text, value resolution and the connection string state to those pages and to the caller.
	/// </summary>
	internal class DsnConfigForm: Form, IDsnHost {
		private PictureBox logoPicture;
		private TabControl tabControl;
		private TabPage tabConnection;
		private TabPage tabLicense;
		private TabPage tabTables;
		private Label lbDsn;
		private GroupBox groupDsn;
		private GroupBox groupConnProp;
		private GroupBox grpProductInformation;
		private GroupBox grpLicenseInformation;
		private GroupBox grpTechnicalResources;
		private TextBox txtDsn;
		private TextBox txtLicenseKey;
		private static readonly string X64Suffix=" x64";
		/// <summary>
		/// Used only by SaveDriverDsn in AUTO mode. A DSN named "Sales Source" loses this suffix
		/// and gains SysSuffix, giving "Sales Sys"; any other name, such as "Sales", just gets
		/// SysSuffix appended, giving "Sales Sys".
		/// </summary>
		private static readonly string SourceSuffix=" Source";
		private static readonly string SysSuffix=" Sys";
		/// <summary>
		/// Keys into the DSNConfigDlg resource set read through GetResources.
		/// ResourceManager.GetString returns null for a missing key, so renaming a key without
		/// updating the resources leaves that caption blank.
		/// </summary>
		private static readonly string TextTableLoadingKey="TEXT_TABLE_LOADING.Text";
		private static readonly string TextTableAddNewKey="TEXT_TABLE_ADD_NEW.Text";
		private static readonly string TextViewAddNewKey="TEXT_VIEW_ADD_NEW.Text";
		private static readonly string TabConnectionKey="tabConnection.Text";
		private static readonly string TabLicenseKey="tabLicense.Text";
		private static readonly string GroupDsnKey="groupDSN.Text";
		private static readonly string GroupConnPropKey="groupConnProp.Text";
		private static readonly string GrpProductInformationKey="grpProductInformation.Text";
		private static readonly string GrpLicenseInformationKey="grpLicenseInformation.Text";
		private static readonly string GrpTechnicalResourcesKey="grpTechnicalResources.Text";
		private static readonly string BtTestConnectionKey="btTestConnection.Text";
		private static readonly string BtResetKey="btReset.Text";
		private Button btOK;
		private Button btTestConnection;
		private Button btReset;
		private Button btCancel;
		private Button btHelp;
		private Button btLicenseInfoBuy;
		private Button btLicenseActivate;
		private Button btTrialLicenseActivate;
		private ConnectionPropertyGrid propertyGrid;
		private Label lbProductName;
		private Label lbProductVersion;
		private Label lbCompany;
		private LinkLabel llbWebsite;
		private Label lbCopyright;
		private Label lbLicenseTypeTitle;
		private Label lbLicenseType;
		private Label lbCustomerInfo;
		private Label lbLicenseActivation;
		private LinkLabel llbProductDocumentation;
		private LinkLabel llbContactSupport;
		private Panel headerPanel;
		private Panel contentPanel;
		private MetadataExplorerControl metadataExplorer;
		/// <summary>
		/// Shared session, created on first use by GetSession. OnClosed calls its K method, and its
		/// connection decides whether the metadata probes have anything to query.
		/// </summary>
		private DriverSession driverSession;
		/// <summary>
		/// Instance of DriverInfo.ConnectionBuilderType made in OnLoad and bound to the property
		/// grid. It stays null when that type is null, which turns the test, the create-table path
		/// and most of the load paths into no-ops.
		/// </summary>
		private DbConnectionStringBuilder connectionBuilder;
		private string driverName;
		private string dataSourceName;
		/// <summary>
		/// Connection string given to ConfigureForEdit or ConfigureForNew. OnLoad parses it, and
		/// also uses it to find a driver name when none was supplied.
		/// </summary>
		private string initialConnectionString;
		private string displayedDsnName;
		private bool loaded;
		/// <summary>
		/// Chosen by the Configure methods and read by OnLoad and btOK_Click. The default value
		/// matches none of the switch cases, so an unconfigured form loads nothing and its OK click
		/// fails.
		/// </summary>
		private ConfigMode configMode;
		private string authenticationMode;
		/// <summary>
		/// Filled only by BuildConnectionString when OK succeeds in the JMC or JME mode.
		/// GetResolvedConnectionString maps null to an empty string.
		/// </summary>
		private string resolvedConnectionString;
		/// <summary>
		/// State string passed by ref into several session calls and into DriverSession.w.
		/// ResetConnection empties it, and the table-creation and metadata loaders may change it.
		/// </summary>
		private string sessionState;
		private string createdViewName;
		private string createdTableName;
		/// <summary>
		/// Static, so every form instance shares one ResourceManager. The nested test dialog uses
		/// it as well.
		/// </summary>
		private static System.Resources.ResourceManager resources;
		/// <summary>
		/// Add-in pages in load order. btOK_Click asks each one to accept, and the save paths
		/// append each page's text to the connection string.
		/// </summary>
		private List<ICustomDsnPage> customPages;
		private static readonly string TitleLabel1Key="titleLabel1.Text";
		private static readonly string TabTablesKey="tabTables.Text";
		private static readonly string GroupTablesKey="groupTables.Text";
		private static readonly string NameColumnKey="nameColumn.HeaderText";
		private static readonly string TypeColumnKey="typeColumn.HeaderText";
		private static readonly string SizeColumnKey="sizeColumn.HeaderText";
		private static readonly string KeyColumnKey="keyColumn.HeaderText";
		private static readonly string ReadonlyColumnKey="readonlyColumn.HeaderText";
		private static readonly string DescColumnKey="descColumn.HeaderText";
		private static readonly string TitleLabel2Key="titleLabel2.Text";
		private static readonly string TitleLabel3Key="titleLabel3.Text";
		private static readonly string LbLicenseInfoProdNameKey="lbLicenseInfoProdName.Text";
		private static readonly string LbLicenseInfoProdVerKey="lbLicenseInfoProdVer.Text";
		private static readonly string LbLicenseInfoCopyrightKey="lbLicenseInfoCopyright.Text";
		private static readonly string LbLicenseInfoLicTypeTitleKey="lbLicenseInfoLicTypeTiltle.Text";
		private static readonly string LbLicenseActivationKey="lbLicenseActivation.Text";
		private static readonly string LlbProductDocumentationKey="llbProductDocumentation.Text";
		private static readonly string LlbContactSupportKey="llbContactSupport.Text";
		private static readonly string ContactSupportUrlKey="CONTACT_SUPPORT_URL.Text";
		private static readonly string BtOKKey="btOK.Text";
		private static readonly string BtHelpKey="btHelp.Text";
		private static readonly string BtCancelKey="btCancel.Text";
		private static readonly string BtLicenseInfoBuyKey="btLicenseInfoBuy.Text";
		private static readonly string BtLicenseActivateKey="btLicenseActivate.Text";
		private static readonly string BtTrialLicenseActivateKey="btTrialLicenseActivate.Text";
		private static readonly string Title2Key="title2.Text";
		private static readonly string InfoBetaExpiredKey="INFO_BETA_EXPIRED";
		private static readonly string InfoBetaKey="INFO_BETA";
		private static readonly string InfoTrialExpiredKey="INFO_TRIAL_EXPIRED";
		private static readonly string InfoTrialKey="INFO_TRIAL";
		private static readonly string LbTestConnectionTitleKey="lbTestConnectionTitle.Text";
		private static readonly string LbTestConnectionLabelKey="lbTestConnectionLabel.Text";
		private static readonly string LbTestConnectionButtonKey="lbTestConnectionButton.Text";
		private string[] secureProperties=DriverInfo.SecureProperties;
		private static readonly string RebuildSqlErrorKey="rebuildSQLError.Text";
		private IContainer components=null;
		/// <summary>
		/// Worker thread of the running connection test. The Cancel path aborts it only while it is
		/// still alive.
		/// </summary>
		private Thread testThread;
		/// <summary>
		/// SynchronizationContext captured on the UI thread before the test thread starts. The
		/// worker installs it as its own, so Send marshals back to the UI thread.
		/// </summary>
		private SynchronizationContext uiContext;
		private bool initialized=false;
		private ConfigReader configReader=new ConfigReader();
		/// <summary>
		/// Set by the property grid and cleared by GetSession once it has run oQ on a pooled
		/// connection. This makes the next metadata request reconnect with the edited properties.
		/// </summary>
		private bool propertiesChanged=false;
		/// <summary>
		/// Progress dialog of the current test. The worker thread closes it by setting its
		/// DialogResult.
		/// </summary>
		private ConnectionTestDialog testDialog;
		/// <summary>
		/// Wires the control events after InitializeComponent. An exception here only shows a
		/// message box and leaves a partially built form. The license tab and the add-in tabs are
		/// not added here; LoadCustomPages adds them during OnLoad.
		/// </summary>
		public DsnConfigForm()
		{
			try
			{
				this.InitializeComponent();
				this.txtDsn.TextChanged+=new System.EventHandler(this.txtDsn_TextChanged);
				this.btTestConnection.Click+=new System.EventHandler(this.btTestConnection_Click);
				this.btReset.Click+=new System.EventHandler(this.btReset_Click);
				this.propertyGrid.PropertyValueChanged+=new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
				this.tabControl.SelectedIndexChanged+=new System.EventHandler(this.tabControl_SelectedIndexChanged);
				this.btOK.Click+=new System.EventHandler(this.btOK_Click);
				this.btCancel.Click+=new System.EventHandler(this.btCancel_Click);
				this.btHelp.Click+=new System.EventHandler(this.btHelp_Click);
				this.llbWebsite.LinkClicked+=new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbWebsite_LinkClicked);
				this.llbProductDocumentation.LinkClicked+=new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbProductDocumentation_LinkClicked);
				this.llbContactSupport.LinkClicked+=new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbContactSupport_LinkClicked);
				this.loaded=false;
				this.HelpButton=true;
				this.HelpButtonClicked+=new CancelEventHandler(this.Form_HelpButtonClicked);
				this.HelpRequested+=new HelpEventHandler(this.Form_HelpRequested);
				this.StartPosition=FormStartPosition.CenterScreen;
				this.customPages=new List<ICustomDsnPage>();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Runs from OnLoad after base.OnLoad. Each explorer callback is a method of this form, and
		/// almost all of them call GetSession(true), so browsing the tree opens the shared
		/// connection when it is needed.
		/// </summary>
		private void RegisterExplorerHandlers()
		{
			this.metadataExplorer.AddTableListLoader(new TableListLoader(this.LoadTables));
			this.metadataExplorer.AddColumnLoader(new ColumnLoader(this.LoadTableColumns));
			this.metadataExplorer.AddViewListLoader(new ViewListLoader(this.LoadViews));
			this.metadataExplorer.AddViewColumnLoader(new ViewColumnLoader(this.LoadViewColumns));
			this.metadataExplorer.AddViewCreator(new ViewCreator(this.CreateView));
			this.metadataExplorer.AddTableCreator(new TableCreator(this.CreateTable));
			this.metadataExplorer.AddQueryExecutor(new QueryExecutor(this.ExecuteQuery));
			this.metadataExplorer.AddDdlGenerator(new DdlGenerator(this.BuildSelectQuery));
		}
		// 配置元数据资源管理器
		private void UpdateExplorerState(){
			bool noProcedures=!this.HasMetadataProcedures();
			if(!noProcedures)
				this.metadataExplorer.GetViewState().h=true;
			else
				this.metadataExplorer.GetViewState().h=false;
			noProcedures=!this.HasMetadataLocation();
			if(!noProcedures){
				this.metadataExplorer.GetViewState().u=true;
			}else{
				this.metadataExplorer.GetViewState().C=false;
				this.metadataExplorer.GetViewState().u=false;
			}
		}
		protected override void Dispose(bool disposing)
		{
			// The usual Dispose pattern: the designer container is released only on an explicit
			// dispose, before the base class releases the form.
			bool skip=!disposing||(this.components==null);
			if(!skip)
				this.components.Dispose();
			base.Dispose(disposing);
		}
		/// <summary>
		/// Builds the control tree. tabLicense is filled here but attached to tabControl only by
		/// LoadCustomPages, and the Tables tab receives metadataExplorer only when it is first
		/// selected. Every caption comes from GetResources, so a missing key yields a null Text.
		/// </summary>
		private void InitializeComponent()
		{
			this.logoPicture=new PictureBox();
			this.tabControl=new TabControl();
			this.tabConnection=new TabPage();
			this.tabLicense=new TabPage();
			this.propertyGrid=new ConnectionPropertyGrid();
			this.btTestConnection=new Button();
			this.btReset=new Button();
			this.txtDsn=new TextBox();
			this.txtLicenseKey=new TextBox();
			this.lbDsn=new Label();
			this.groupDsn=new GroupBox();
			this.groupConnProp=new GroupBox();
			this.grpProductInformation=new GroupBox();
			this.grpLicenseInformation=new GroupBox();
			this.grpTechnicalResources=new GroupBox();
			this.tabTables=new TabPage();
			this.lbProductName=new Label();
			this.lbProductVersion=new Label();
			this.lbCompany=new Label();
			this.llbWebsite=new LinkLabel();
			this.lbCopyright=new Label();
			this.lbLicenseTypeTitle=new Label();
			this.lbLicenseType=new Label();
			this.lbCustomerInfo=new Label();
			this.lbLicenseActivation=new Label();
			this.llbProductDocumentation=new LinkLabel();
			this.llbContactSupport=new LinkLabel();
			this.btOK=new Button();
			this.btHelp=new Button();
			this.btCancel=new Button();
			this.btLicenseInfoBuy=new Button();
			this.btLicenseActivate=new Button();
			this.btTrialLicenseActivate=new Button();
			this.metadataExplorer=new MetadataExplorerControl();
			this.headerPanel=new Panel();
			this.contentPanel=new Panel();
			this.tabControl.SuspendLayout();
			this.tabConnection.SuspendLayout();
			this.tabLicense.SuspendLayout();
			this.grpProductInformation.SuspendLayout();
			this.grpLicenseInformation.SuspendLayout();
			this.grpTechnicalResources.SuspendLayout();
			this.tabTables.SuspendLayout();
			this.headerPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerPanel
			// 
			this.headerPanel.Dock=DockStyle.Top;
			this.headerPanel.Location=new Point(0,0);
			this.headerPanel.Margin=new Padding(0);
			this.headerPanel.Name="dX";
			this.headerPanel.Size=new Size(650,64);
			this.headerPanel.BackColor=Color.Transparent;
			this.headerPanel.BackgroundImage=((Image)(GetResources().GetObject("odbc_dsn_bg.png")));
			this.headerPanel.BackgroundImageLayout=ImageLayout.Stretch;
			this.headerPanel.TabIndex=0;
			// 
			// contentPanel
			// 
			this.contentPanel.Dock=DockStyle.Fill;
			this.contentPanel.Location=new Point(0,64);
			this.contentPanel.Margin=new Padding(0);
			this.contentPanel.Name="dE";
			this.contentPanel.Size=new Size(650,409);
			this.contentPanel.TabIndex=1;
			// 
			// logoPicture
			// 
			this.logoPicture.Location=new Point(0,0);
			this.logoPicture.Anchor=((AnchorStyles.Top|AnchorStyles.Left));
			this.logoPicture.Size=new Size(128,64);
			this.logoPicture.BackColor=Color.Transparent;
			this.logoPicture.BackgroundImageLayout=ImageLayout.None;
			this.logoPicture.Image=((Image)(GetResources().GetObject("odbc_dsn_logo.png")));
			this.logoPicture.SizeMode=PictureBoxSizeMode.Zoom;
			// 
			// tabControl
			// 
			this.tabControl.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Bottom)|AnchorStyles.Left)|AnchorStyles.Right));
			this.tabControl.Location=new Point(12,12);
			this.tabControl.Name="tabControl";
			this.tabControl.SelectedIndex=0;
			this.tabControl.Size=new Size(626,354);
			this.tabControl.TabIndex=0;
			// 
			// tabConnection
			// 
			this.tabConnection.BackColor=Color.Transparent;
			this.tabConnection.Controls.Add((Control)this.groupDsn);
			this.tabConnection.Controls.Add((Control)this.groupConnProp);
			this.tabConnection.Location=new Point(4,22);
			this.tabConnection.Name="m";
			this.tabConnection.Padding=new Padding(3);
			this.tabConnection.Size=new Size(618,392);
			this.tabConnection.TabIndex=1;
			this.tabConnection.Text=GetResources().GetString(TabConnectionKey);
			this.tabConnection.UseVisualStyleBackColor=true;
			// 
			// tabLicense
			// 
			this.tabLicense.BackColor=Color.Transparent;
			this.tabLicense.Controls.Add((Control)this.grpProductInformation);
			this.tabLicense.Controls.Add((Control)this.grpLicenseInformation);
			this.tabLicense.Controls.Add((Control)this.grpTechnicalResources);
			this.tabLicense.Location=new Point(4,22);
			this.tabLicense.Name="tabLicense";
			this.tabLicense.Padding=new Padding(3);
			this.tabLicense.Size=new Size(618,392);
			this.tabLicense.TabIndex=1;
			this.tabLicense.Text=GetResources().GetString(TabLicenseKey);
			this.tabLicense.UseVisualStyleBackColor=true;
			// 
			// groupDsn
			// 
			this.groupDsn.Anchor=((AnchorStyles)((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right));
			this.groupDsn.Controls.Add((Control)this.lbDsn);
			this.groupDsn.Controls.Add((Control)this.txtDsn);
			this.groupDsn.Controls.Add((Control)this.btTestConnection);
			this.groupDsn.Controls.Add((Control)this.btReset);
			this.groupDsn.Location=new Point(6,10);
			this.groupDsn.Name="L";
			this.groupDsn.Size=new Size(606,58);
			this.groupDsn.TabIndex=23;
			this.groupDsn.TabStop=false;
			this.groupDsn.Text=GetResources().GetString(GroupDsnKey);
			// 
			// groupConnProp
			// 
			this.groupConnProp.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Bottom)|AnchorStyles.Left)|AnchorStyles.Right));
			this.groupConnProp.Controls.Add((Control)this.propertyGrid);
			this.groupConnProp.Location=new Point(6,74);
			this.groupConnProp.Name="X";
			this.groupConnProp.Size=new Size(606,312);
			this.groupConnProp.TabIndex=24;
			this.groupConnProp.TabStop=false;
			this.groupConnProp.Text=GetResources().GetString(GroupConnPropKey);
			// 
			// grpProductInformation
			// 
			this.grpProductInformation.Anchor=((AnchorStyles)((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right));
			this.grpProductInformation.Controls.Add((Control)this.lbProductName);
			this.grpProductInformation.Controls.Add((Control)this.lbProductVersion);
			this.grpProductInformation.Controls.Add((Control)this.lbCompany);
			this.grpProductInformation.Controls.Add((Control)this.llbWebsite);
			this.grpProductInformation.Controls.Add((Control)this.lbCopyright);
			this.grpProductInformation.Location=new Point(10,10);
			this.grpProductInformation.Name="E";
			this.grpProductInformation.Size=new Size(595,110);
			this.grpProductInformation.Text=GetResources().GetString(GrpProductInformationKey);
			// 
			// grpLicenseInformation
			// 
			this.grpLicenseInformation.Anchor=((AnchorStyles)((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right));
			this.grpLicenseInformation.Controls.Add((Control)this.lbLicenseTypeTitle);
			this.grpLicenseInformation.Controls.Add((Control)this.lbLicenseType);
			this.grpLicenseInformation.Controls.Add((Control)this.btLicenseInfoBuy);
			this.grpLicenseInformation.Controls.Add((Control)this.lbLicenseActivation);
			this.grpLicenseInformation.Controls.Add((Control)this.txtLicenseKey);
			this.grpLicenseInformation.Controls.Add((Control)this.btLicenseActivate);
			this.grpLicenseInformation.Controls.Add((Control)this.btTrialLicenseActivate);
			this.grpLicenseInformation.Controls.Add((Control)this.lbCustomerInfo);
			this.grpLicenseInformation.Location=new Point(10,131);
			this.grpLicenseInformation.Name="t";
			this.grpLicenseInformation.Size=new Size(595,100);
			this.grpLicenseInformation.Text=GetResources().GetString(GrpLicenseInformationKey);
			// 
			// grpTechnicalResources
			// 
			this.grpTechnicalResources.Anchor=((AnchorStyles)((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right));
			this.grpTechnicalResources.Controls.Add((Control)this.llbProductDocumentation);
			this.grpTechnicalResources.Controls.Add((Control)this.llbContactSupport);
			this.grpTechnicalResources.Location=new Point(10,242);
			this.grpTechnicalResources.Name="Y";
			this.grpTechnicalResources.Size=new Size(595,100);
			this.grpTechnicalResources.Text=GetResources().GetString(GrpTechnicalResourcesKey);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Bottom)|AnchorStyles.Left)|AnchorStyles.Right));
			this.propertyGrid.BackColor=System.Drawing.SystemColors.Window;
			this.propertyGrid.Location=new Point(12,26);
			this.propertyGrid.Name="J";
			this.propertyGrid.Size=new Size(585,275);
			this.propertyGrid.TabIndex=5;
			// 
			// btTestConnection
			//
			this.btTestConnection.Anchor=(AnchorStyles.Top|AnchorStyles.Right);
			this.btTestConnection.Location=new Point(370,20);
			this.btTestConnection.Margin=new Padding(3,3,6,3);
			this.btTestConnection.Name="A";
			this.btTestConnection.Size=new Size(110,22);
			this.btTestConnection.TabIndex=4;
			this.btTestConnection.Text=GetResources().GetString(BtTestConnectionKey);
			this.btTestConnection.UseVisualStyleBackColor=true;
			// 
			// btReset
			// 
			this.btReset.Anchor=((AnchorStyles)(AnchorStyles.Top|AnchorStyles.Right));
			this.btReset.Location=new Point(488,20);
			this.btReset.Margin=new Padding(3,3,6,3);
			this.btReset.Name="w";
			this.btReset.Size=new Size(110,22);
			this.btReset.TabIndex=4;
			this.btReset.Text=GetResources().GetString(BtResetKey);
			this.btReset.UseVisualStyleBackColor=true;
			// 
			// txtDsn
			// 
			this.txtDsn.Anchor=((AnchorStyles)((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right));
			this.txtDsn.Location=new Point(116,21);
			this.txtDsn.Name="V";
			this.txtDsn.Size=new Size(245,23);
			// 
			// txtLicenseKey
			// 
			this.txtLicenseKey.Anchor=AnchorStyles.Top|AnchorStyles.Left;
			this.txtLicenseKey.Location=new Point(79,51);
			this.txtLicenseKey.Name="i";
			this.txtLicenseKey.Size=new Size(276,20);
			// 
			// lbDsn
			// 
			this.lbDsn.AutoSize=true;
			this.lbDsn.Location=new Point(9,24);
			this.lbDsn.Margin=new Padding(3,3,3,0);
			this.lbDsn.Name="c";
			this.lbDsn.Size=new Size(101,13);
			this.lbDsn.TabIndex=2;
			this.lbDsn.Text=GetResources().GetString(TitleLabel1Key);
			// 
			// metadataExplorer
			// 
			this.metadataExplorer.Dock=DockStyle.Fill;
			this.metadataExplorer.Location=new Point(0,0);
			this.metadataExplorer.Name="metadataExporerControl";
			this.metadataExplorer.Size=new Size(613,400);
			this.metadataExplorer.TabIndex=5;
			// 
			// tabTables
			// 
			this.tabTables.BackColor=Color.Transparent;
			this.tabTables.Location=new Point(4,22);
			this.tabTables.Name="b";
			this.tabTables.Padding=new Padding(3);
			this.tabTables.Size=new Size(618,392);
			this.tabTables.TabIndex=1;
			this.tabTables.Text=GetResources().GetString(TabTablesKey);
			this.tabTables.UseVisualStyleBackColor=true;
			// 
			// lbProductName
			// 
			this.lbProductName.AutoSize=true;
			this.lbProductName.Font=new Font(this.lbProductName.Font,FontStyle.Bold);
			this.lbProductName.Location=new Point(16,26);
			this.lbProductName.Name="K";
			this.lbProductName.Size=new Size(181,13);
			this.lbProductName.Text="";
			// 
			// lbProductVersion
			// 
			this.lbProductVersion.AutoSize=true;
			this.lbProductVersion.Location=new Point(16,44);
			this.lbProductVersion.Name="h";
			this.lbProductVersion.Size=new Size(93,13);
			this.lbProductVersion.Text="";
			// 
			// lbCompany
			// 
			this.lbCompany.AutoSize=true;
			this.lbCompany.Location=new Point(16,62);
			this.lbCompany.Name="z";
			this.lbCompany.Size=new Size(109,13);
			this.lbCompany.Text="";
			// 
			// llbWebsite
			// 
			this.llbWebsite.AutoSize=true;
			this.llbWebsite.Location=new Point(131,62);
			this.llbWebsite.Name="dU";
			this.llbWebsite.Size=new Size(84,13);
			this.llbWebsite.Text="";
			// 
			// lbCopyright
			// 
			this.lbCopyright.AutoSize=true;
			this.lbCopyright.Location=new Point(16,80);
			this.lbCopyright.Name="dd";
			this.lbCopyright.Size=new Size(93,13);
			this.lbCopyright.Text=GetResources().GetString(LbLicenseInfoCopyrightKey);
			// 
			// lbLicenseTypeTitle
			// 
			this.lbLicenseTypeTitle.AutoSize=true;
			this.lbLicenseTypeTitle.Location=new Point(16,26);
			this.lbLicenseTypeTitle.Name="ds";
			this.lbLicenseTypeTitle.Size=new Size(47,13);
			this.lbLicenseTypeTitle.Text=GetResources().GetString(LbLicenseInfoLicTypeTitleKey);
			// 
			// lbLicenseType
			// 
			this.lbLicenseType.AutoSize=true;
			this.lbLicenseType.Location=new Point(76,26);
			this.lbLicenseType.Size=new Size(279,13);
			this.lbLicenseType.Name="dm";
			// 
			// lbCustomerInfo
			// 
			this.lbCustomerInfo.AutoSize=true;
			this.lbCustomerInfo.Location=new Point(16,76);
			this.lbCustomerInfo.Name="dO";
			this.lbCustomerInfo.Size=new Size(102,13);
			// 
			// lbLicenseActivation
			// 
			this.lbLicenseActivation.AutoSize=true;
			this.lbLicenseActivation.Location=new Point(16,54);
			this.lbLicenseActivation.Name="lbLicenseActivation";
			this.lbLicenseActivation.Size=new Size(57,13);
			this.lbLicenseActivation.TabIndex=5;
			this.lbLicenseActivation.Text=GetResources().GetString(LbLicenseActivationKey);
			// 
			// llbProductDocumentation
			// 
			this.llbProductDocumentation.AutoSize=true;
			this.llbProductDocumentation.Location=new Point(16,26);
			this.llbProductDocumentation.Name="dc";
			this.llbProductDocumentation.Size=new Size(119,13);
			this.llbProductDocumentation.Text=GetResources().GetString(LlbProductDocumentationKey);
			// 
			// llbContactSupport
			// 
			this.llbContactSupport.AutoSize=true;
			this.llbContactSupport.Location=new Point(16,44);
			this.llbContactSupport.Name="dL";
			this.llbContactSupport.Size=new Size(84,13);
			this.llbContactSupport.Text=GetResources().GetString(LlbContactSupportKey);
			// 
			// btOK
			// 
			this.btOK.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));
			this.btOK.DialogResult=DialogResult.OK;
			this.btOK.Location=new Point(396,373);
			this.btOK.Margin=new Padding(3,3,6,3);
			this.btOK.Name="N";
			this.btOK.Size=new Size(76,24);
			this.btOK.TabIndex=5;
			this.btOK.Text=GetResources().GetString(BtOKKey);
			this.btOK.UseVisualStyleBackColor=true;
			// 
			// btHelp
			// 
			this.btHelp.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));
			this.btHelp.Location=new Point(562,373);
			this.btHelp.Margin=new Padding(3,3,6,3);
			this.btHelp.Name="r";
			this.btHelp.Size=new Size(76,24);
			this.btHelp.TabIndex=7;
			this.btHelp.Text=GetResources().GetString(BtHelpKey);
			this.btHelp.UseVisualStyleBackColor=true;
			// 
			// btCancel
			// 
			this.btCancel.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));
			this.btCancel.DialogResult=DialogResult.Cancel;
			this.btCancel.Location=new Point(479,373);
			this.btCancel.Margin=new Padding(3,3,6,3);
			this.btCancel.Name="P";
			this.btCancel.Size=new Size(76,24);
			this.btCancel.TabIndex=6;
			this.btCancel.Text=GetResources().GetString(BtCancelKey);
			this.btCancel.UseVisualStyleBackColor=true;
			// 
			// btLicenseInfoBuy
			// 
			this.btLicenseInfoBuy.Location=new Point(361,21);
			this.btLicenseInfoBuy.Name="F";
			this.btLicenseInfoBuy.Size=new Size(90,23);
			this.btLicenseInfoBuy.Text=GetResources().GetString(BtLicenseInfoBuyKey);
			this.btLicenseInfoBuy.UseVisualStyleBackColor=true;
			// 
			// btLicenseActivate
			// 
			this.btLicenseActivate.Location=new Point(361,49);
			this.btLicenseActivate.Name="Q";
			this.btLicenseActivate.Size=new Size(90,23);
			this.btLicenseActivate.Text=GetResources().GetString(BtLicenseActivateKey);
			this.btLicenseActivate.UseVisualStyleBackColor=true;
			// 
			// btTrialLicenseActivate
			// 
			this.btTrialLicenseActivate.Location=new Point(453,49);
			this.btTrialLicenseActivate.Name="g";
			this.btTrialLicenseActivate.Size=new Size(90,23);
			this.btTrialLicenseActivate.Text=GetResources().GetString(BtTrialLicenseActivateKey);
			this.btTrialLicenseActivate.UseVisualStyleBackColor=true;
			// 
			// DSNConfigDlg
			// 
			this.AcceptButton=this.btOK;
			this.AutoScaleDimensions=new SizeF(6F,13F);
			this.AutoScaleMode=AutoScaleMode.Font;
			this.CancelButton=this.btCancel;
			this.ClientSize=new Size(554,511);
			this.tabControl.Controls.Add((Control)this.tabConnection);
			this.tabControl.Controls.Add((Control)this.tabTables);
			this.headerPanel.Controls.Add(this.logoPicture);
			this.contentPanel.Controls.Add(this.tabControl);
			this.contentPanel.Controls.Add(this.btOK);
			this.contentPanel.Controls.Add(this.btHelp);
			this.contentPanel.Controls.Add(this.btCancel);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.headerPanel);
			this.MinimumSize=new Size(660,550);
			this.Name="JBi";
			this.ShowIcon=false;
			this.ShowInTaskbar=true;
			this.StartPosition=FormStartPosition.CenterParent;
			this.tabControl.ResumeLayout(false);
			this.headerPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.tabConnection.ResumeLayout(false);
			this.tabConnection.PerformLayout();
			this.tabLicense.ResumeLayout(false);
			this.tabLicense.PerformLayout();
			this.tabTables.ResumeLayout(false);
			this.tabTables.PerformLayout();
			this.grpProductInformation.ResumeLayout(false);
			this.grpProductInformation.PerformLayout();
			this.grpLicenseInformation.ResumeLayout(false);
			this.grpLicenseInformation.PerformLayout();
			this.grpTechnicalResources.ResumeLayout(false);
			this.grpTechnicalResources.PerformLayout();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Returns the driver name, not the data source name. RunTestOnUiThread passes this value
		/// as the first argument of the session call.
		/// </summary>
		public string DsnName{
			get{
				string name=this.driverName;
				return name;
			}
		}
		/// <summary>
		/// Lazily creates one ResourceManager for the DSNConfigDlg base name in this assembly and
		/// returns it on every later call. The first InitializeComponent call therefore triggers
		/// the creation.
		/// </summary>
		internal static System.Resources.ResourceManager GetResources(){
			string baseName;
			System.Resources.ResourceManager result;
			bool exists=!(DsnConfigForm.resources==null);
			if(!exists){
				baseName="DSNConfigDlg";
				DsnConfigForm.resources=new System.Resources.ResourceManager(baseName,typeof(DsnConfigForm).Assembly);
			}
			result=DsnConfigForm.resources;
			return result;
		}
		/// <summary>
		/// Null or empty input comes back unchanged. Otherwise DsnValidator.y is tried with the
		/// key: when it returns true its output replaces the value, and when it returns false the
		/// original value is returned.
		/// </summary>
		public string ResolveValue(string value,string key){
			string resolved,result;
			bool hasValue=!string.IsNullOrEmpty(value);
			if(!hasValue)
				result=value;
			else{
				hasValue=!DsnValidator.y(value,key,out resolved);
				if(!hasValue)
					result=resolved;
				else
					result=value;
			}
			return result;
		}
		/// <summary>
		/// Same pattern as ResolveValue but through DsnValidator.Q without a key. LoadFromDsn and
		/// LoadFromSource use it for stored values that Q's one-argument overload selects.
		/// </summary>
		public string ResolveFileValue(string value){
			string resolved,result;
			bool hasValue=!string.IsNullOrEmpty(value);
			if(!hasValue)
				result=value;
			else{
				hasValue=!DsnValidator.Q(value,out resolved);
				if(!hasValue)
					result=resolved;
				else
					result=value;
			}
			return result;
		}
		public string ConnectionText{
			get{
				string text=this.txtDsn.Text;
				return text;
			}
		}
		public string AuthenticationMode{
			get{
				string mode=this.authenticationMode;
				return mode;
			}
			set{
				this.authenticationMode=value;
			}
		}
		/// <summary>
		/// Empty string when no builder exists. Otherwise the current builder text and sessionState
		/// are passed through DriverSession.w.
		/// </summary>
		public string BuildConnectionStringValue(){
			string value=(this.connectionBuilder==null?string.Empty:DriverSession.w(this.connectionBuilder.ConnectionString,this.sessionState));
			return value;
		}
		public string GetResolvedConnectionString(){
			string value=(this.resolvedConnectionString==null?string.Empty:this.resolvedConnectionString);
			return value;
		}
		/// <summary>
		/// Mode JMD: edit a stored DSN. OnLoad reads the DSN's keys and enables OK only when the
		/// DSN box has text, and on OK SaveDriverDsn writes the DSN back.
		/// </summary>
		public void ConfigureForDsn(string driver,string dsn){
			this.configMode=ConfigMode.JMD;
			this.driverName=driver;
			this.dataSourceName=dsn;
		}
		/// <summary>
		/// Mode JMF: start from a connection string but save as a DSN on OK. OnLoad re-enables the
		/// DSN box, which LoadFromConnectionString disables.
		/// </summary>
		public void ConfigureForEdit(string driver,string connectionString){
			this.configMode=ConfigMode.JMF;
			this.driverName=driver;
			this.initialConnectionString=connectionString;
		}
		/// <summary>
		/// Mode JMC: start from a connection string and return a resolved connection string on OK,
		/// without writing a DSN.
		/// </summary>
		public void ConfigureForNew(string driver,string connectionString){
			this.configMode=ConfigMode.JMC;
			this.driverName=driver;
			this.initialConnectionString=connectionString;
		}
		/// <summary>
		/// Mode JME: load values from a named source and show displayedName in a read-only DSN box.
		/// On OK it produces a connection string, as JMC does.
		/// </summary>
		public void ConfigureForDsnWithValue(string driver,string dsn,string displayedName){
			this.configMode=ConfigMode.JME;
			this.driverName=driver;
			this.dataSourceName=dsn;
			this.displayedDsnName=displayedName;
		}
		protected override void OnLoad(EventArgs e){
			string initialDriverName=this.driverName;
			// The Help button is removed only when no help file is configured and btHelp is a
			// direct child of the form. Shifting by 83 pixels moves OK from x 396 to 479 and
			// Cancel from 479 to 562, the slots that Cancel and Help held.
			bool skip=!string.IsNullOrEmpty(this.GetHelpFile())||this.Controls.IndexOf(this.btHelp)<=-1;
			if(!skip){
				this.Controls.Remove(this.btHelp);
				int offset=83;
				this.btOK.Location=this.btOK.Location+new Size(offset,0);
				this.btCancel.Location=this.btCancel.Location+new Size(offset,0);
			}
			// Shows the native window through user32 ShowWindow before base.OnLoad raises the Load
			// event.
			DsnConfigForm.NativeWindowMethods.ShowWindow(this.Handle,4);
			base.OnLoad(e);
			this.RegisterExplorerHandlers();
			// Without a builder type, the whole property binding and the mode handling below are
			// skipped. The add-in pages and the window position still load.
			Type builderType=DriverInfo.ConnectionBuilderType;
			skip=builderType==null;
			if(!skip){
				this.connectionBuilder=Activator.CreateInstance(builderType) as DbConnectionStringBuilder;
				this.connectionBuilder.BrowsableConnectionString=false;
				// The grid receives the "odbc" entry of the HierarchyData resources before any
				// values are loaded into the builder.
				this.propertyGrid.eW(this.GetHierarchyData());
				// Each mode fills connectionBuilder from its own source. JMC and JMF leave OK
				// enabled even with an empty DSN box, while JMD and JME enable OK only when a DSN
				// name was shown.
				switch(this.configMode){
					case ConfigMode.JMC:
						this.LoadFromConnectionString(this.initialConnectionString);
						this.btOK.Enabled=true;
						break;
					case ConfigMode.JMF:
						this.LoadFromConnectionString(this.initialConnectionString);
						this.txtDsn.Enabled=true;
						this.btOK.Enabled=true;
						break;
					case ConfigMode.JMD:
						this.LoadFromDsn(this.dataSourceName);
						this.btOK.Enabled=!string.IsNullOrEmpty(this.txtDsn.Text);
						break;
					case ConfigMode.JME:
						this.LoadFromSource(this.dataSourceName);
						this.btOK.Enabled=!string.IsNullOrEmpty(this.txtDsn.Text);
						break;
				}
				// Only for JMC, JMF and JMD, and only when no driver name was given. The DRIVER or
				// DSN keys of the initial connection string are tried first, then "DSN=" plus
				// dataSourceName. A name found this way replaces driverName before the title is
				// set.
				skip=this.configMode!=ConfigMode.JMC&&this.configMode!=ConfigMode.JMF&&this.configMode!=ConfigMode.JMD;
				if(!skip){
					skip=!string.IsNullOrEmpty(initialDriverName);
					if(!skip){
						string resolvedDriver=this.ResolveDriverName(this.initialConnectionString);
						skip=!string.IsNullOrEmpty(resolvedDriver)||string.IsNullOrEmpty(this.dataSourceName);
						if(!skip)
							resolvedDriver=this.ResolveDriverName("DSN="+this.dataSourceName);
						if(!string.IsNullOrEmpty(resolvedDriver))
							this.driverName=resolvedDriver;
					}
				}
				this.Text=this.driverName+" "+GetResources().GetString(Title2Key);
				// Fills "Remote Connector Location" only when the builder has text and that
				// property is empty, using the InstallDir value from the registry. Any exception,
				// for example when the builder has no such key, is swallowed.
				skip=this.connectionBuilder==null||string.IsNullOrEmpty(this.connectionBuilder.ConnectionString);
				if(!skip){
					try {
						string location= this.connectionBuilder["Remote Connector Location"] as string;
						skip=!string.IsNullOrEmpty(location);
						if(!skip){
							string installDir = GetInstallDir(this.driverName );
							skip=string.IsNullOrEmpty(installDir);
							if(!skip){
								this.connectionBuilder["Remote Connector Location"]=System.IO.Path.Combine(installDir,"QuickBooksRemoteConnector\\4.0");
							}
						}
					}
					catch {
					}
				}
				XP.d(this.propertyGrid,this.connectionBuilder);
				this.propertyGrid.u(DriverInfo.IsDebugBuild);
			}
			// Runs even when no builder type exists, so the license tab and the header visibility
			// are always settled here.
			this.LoadCustomPages();
			// restore the last window location and size
			try{
				// The stored position is clamped so the window fits on its current screen. On a
				// 1920x1080 screen a saved "100,-20,700,600" has limits (1220,480), so the form
				// moves to (100,0). Min runs after Max, so for a window larger than the screen the
				// limit wins and the coordinate can be negative.
				int[] loc=ReadWindowPosition(this.driverName,"DSNDialogPositions");
				skip=loc==null||loc.Length!=4;
				if(!skip){
					Size sz=new Size(loc[2],loc[3]);
					Point pt=new Point(loc[0],loc[1]);
					// check whether the last window is not outside the screen's bound
					Rectangle srcBounds=Screen.FromControl(this).Bounds;
					Point minPt=new Point(0,0);
					Point maxPt=new Point(srcBounds.Width-sz.Width,srcBounds.Height-sz.Height);
					pt.X=Math.Max(pt.X,minPt.X);
					pt.X=Math.Min(pt.X,maxPt.X);
					pt.Y=Math.Max(pt.Y,minPt.Y);
					pt.Y=Math.Min(pt.Y,maxPt.Y);
					this.Location=pt;
					this.Size=sz;
				}
			}
			catch{
				//ignore
			}
		}
		/// <summary>
		/// Saves "Left,Top,Width,Height" under the driver's key, the format ReadWindowPosition
		/// expects. Then it calls K on the shared session; failures in either step are ignored.
		/// </summary>
		protected override void OnClosed(EventArgs e){
			// save current window's location
			try{
				string odbcdsn=this.driverName;
				SaveRegistryValue(odbcdsn,"DSNDialogPositions",string.Format("{0},{1},{2},{3}",this.Left,this.Top,this.Width,this.Height));
			}
			catch{
				//ignore
			}
			try {
				bool noSession=this.driverSession==null;
				if(!noSession)
					this.driverSession.K();
			}
			catch {
			}
			base.OnClosed(e);
		}
		// retrieve the install dir from the registry
		private static string GetInstallDir(string driver){
			Microsoft.Win32.RegistryKey root= Microsoft.Win32.Registry.LocalMachine;
			Microsoft.Win32.RegistryKey key;
			try{
				key=root.OpenSubKey(@"SOFTWARE\" +DriverInfo.VendorName+@"\" +driver);
				bool found=!(key==null);
				if(!found)
					key=root.OpenSubKey(@"SOFTWARE\Wow6432Node\" +DriverInfo.VendorName+@"\" +driver);
				found=key==null;
				if (!found) 
				{
					return key.GetValue("InstallDir") as string;
				}
			}
			catch {
			}
			return null;
		}
		/// <summary>
		/// Opens the same two candidate keys writable and sets the value on the first one found.
		/// Any failure, such as access denied on HKLM, is silently dropped, so the window position
		/// is simply not kept.
		/// </summary>
		private static void SaveRegistryValue(string driver,string valueName,string value){
			Microsoft.Win32.RegistryKey root=Microsoft.Win32.Registry.LocalMachine;
			try{
				Microsoft.Win32.RegistryKey key=root.OpenSubKey(@"SOFTWARE\" +DriverInfo.VendorName+@"\" +driver,true);
				bool found=!(key==null);
				if(!found)
					key=root.OpenSubKey(@"SOFTWARE\Wow6432Node\"+DriverInfo.VendorName+ @"\" +driver,true);
				found=key==null;
				if (!found) {
					key.SetValue(valueName,value);
				}
			}
			catch {
			}
		}
		/// <summary>
		/// Read-only counterpart of SaveRegistryValue. A value that is not a string makes the cast
		/// throw, and that exception is caught and returns null.
		/// </summary>
		private static string ReadRegistryValue(string driver,string valueName){
			Microsoft.Win32.RegistryKey root= Microsoft.Win32.Registry.LocalMachine;
			Microsoft.Win32.RegistryKey key;
			try{
				key=root.OpenSubKey(@"SOFTWARE\"+DriverInfo.VendorName+ @"\" +driver,false);
				bool found=!(key==null);
				if(!found)
					key=root.OpenSubKey(@"SOFTWARE\Wow6432Node\"+DriverInfo.VendorName+ @"\" +driver,false);
				found=key==null;
				if (!found) {
					return (string)key.GetValue(valueName,null);
				}
			}
			catch {
			}
			return null;
		}
		/// <summary>
		/// Needs exactly four comma-separated parts. Each trimmed part goes through StringUtil.yU
		/// with 0 as its second argument. Any other shape returns null, and OnLoad then keeps the
		/// default placement.
		/// </summary>
		private static int[] ReadWindowPosition(string driver,string valueName){
			string value=ReadRegistryValue(driver,valueName);
			bool empty=string.IsNullOrEmpty(value);
			if(!empty){
				string[] parts=value.Split(',');
				bool wrongCount=!(parts.Length==4);
				if(!wrongCount){
					int[] position=new int[]{
						StringUtil.yU(parts[0].Trim(),0),
						StringUtil.yU(parts[1].Trim(),0),
						StringUtil.yU(parts[2].Trim(),0),
						StringUtil.yU(parts[3].Trim(),0)
					};
					return position;
				}
			}
			return null;
		}
		/// <summary>
		/// Keeps the form open while DialogResult is None. btOK_Click resets the result to None
		/// when saving fails or an add-in page refuses, which stops the OK button's own close.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e){
			bool hasResult=!(this.DialogResult==System.Windows.Forms.DialogResult.None);
			if(!hasResult)
				e.Cancel=true;
			base.OnClosing(e);
		}
		/// <summary>
		/// Builds a new ResourceManager on each call and casts the "odbc" object to string, so a
		/// non-string resource would throw here.
		/// </summary>
		private string GetHierarchyData(){
			ResourceManager manager=new System.Resources.ResourceManager("HierarchyData",typeof(DsnConfigForm).Assembly);
			string data=(string)manager.GetObject("odbc");
			return data;
		}
		/// <summary>
		/// The result is StringUtil-independent: ServerLicenseHelper.C judges the key that
		/// ServerLicenseHelper.h writes out. The license type and flags it also returns are not
		/// used here.
		/// </summary>
		private bool HasServerLicense(){
			int licenseType=0;
			int flags=0;
			string licenseKey="";
			ServerLicenseHelper.h(out licenseKey,out licenseType,ref flags);
			bool result=ServerLicenseHelper.C(licenseKey);
			return result;
		}
		/// <summary>
		/// Reads the "Remoting" path for the driver, loads that assembly and adds one tab per
		/// qualifying page type. It then attaches the license tab unless the driver is OEM, and
		/// finally decides whether the header shows.
		/// </summary>
		private void LoadCustomPages(){
			string remotingPath;
			// A result of zero or less means no add-in path is configured. The whole load block is
			// then skipped, so customPages stays empty.
			int found=configReader.w(this.driverName,"Remoting","",out remotingPath,ConfigReader.lqd);
			bool skip=found<=0;
			if(!skip){
				string directory=System.IO.Path.GetDirectoryName(remotingPath);
				string fileName=System.IO.Path.GetFileName(remotingPath);
				// Forces a "4.0" subfolder. "C:\x\addin.dll" becomes "C:\x\4.0\addin.dll", while a
				// path already ending in "...\4.0\addin.dll" is kept.
				skip=directory.EndsWith("4.0");
				if(!skip)
					directory=Path.Combine(directory,"4.0");
				remotingPath=Path.Combine(directory,fileName);
				this.tabControl.SuspendLayout();
				bool hasServerLicense=this.HasServerLicense();
				try {
					// Any failure to load the assembly or to list its types is swallowed. The
					// dialog then shows no add-in tabs and gives no message.
					Assembly addIn=System.Reflection.Assembly.LoadFile(remotingPath);
					skip=!(addIn.GetType("MelmeTro.ODBC.Remoting.Program")!=null);
					if(!skip){
						int pageIndex=0;
						Type[] types=addIn.GetTypes();
						for(int index=0;index<types.Length;index++){
							Type type=types[index];
							// Matching is by interface name string. Each non-abstract type that
							// implements that interface is created through its parameterless
							// constructor.
							skip=type.IsAbstract||type.GetInterface("TorreDex.ICustomDSNPage")==null;
							if(!skip){
								try{
									ICustomDsnPage page=Activator.CreateInstance(type) as ICustomDsnPage;
									TabPage tabPage=new TabPage();
									tabPage.BackColor=Color.Transparent;
									Control pageControl=page.y();
									pageControl.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Bottom)|AnchorStyles.Left)|AnchorStyles.Right));
									tabPage.Location=new Point(4,22);
									// Tab names count up from custom_page_0 in type order. The
									// counter advances only after the page has produced its
									// control.
									tabPage.Name="custom_page_"+(pageIndex++);
									tabPage.Padding=new Padding(3);
									tabPage.Size=new Size(618,392);
									tabPage.TabIndex=1;
									tabPage.Text=page.B();
									tabPage.UseVisualStyleBackColor=true;
									tabPage.Controls.Add(pageControl);
									page.F(this);
									// Without a server license, each page receives a message
									// template through M, with {0} left for the page to fill.
									skip=hasServerLicense;
									if(!skip)
										page.M("A server license is required to enable {0}.");
									this.tabControl.Controls.Add(tabPage);
									this.customPages.Add(page);
								}
								catch{
									MessageBox.Show("An add-in page can't be loaded.","ODBC "+GetResources().GetString(DsnConfigForm.Title2Key));
								}
							}
						}
					}
				}
				catch{
				}
				this.tabControl.ResumeLayout();
			}
			// OEM drivers never get the license tab, so the license button handlers are also
			// attached only here.
			skip=this.IsOem(this.driverName);
			if(!skip){
				this.tabControl.Controls.Add(this.tabLicense);
				this.UpdateLicenseInfo();
				this.btLicenseInfoBuy.Click+=new System.EventHandler(this.btLicenseInfoBuy_Click);
				this.btLicenseActivate.Click+=new System.EventHandler(this.btLicenseActivate_Click);
				this.btTrialLicenseActivate.Click+=new System.EventHandler(this.btTrialLicenseActivate_Click);
			}
			this.UpdateHeaderVisibility();
		}
		private void txtDsn_TextChanged(object sender,EventArgs e){
			this.btOK.Enabled=!string.IsNullOrEmpty(this.txtDsn.Text);
		}
		private class NativeWindowMethods
		{
			[DllImport("user32.dll",EntryPoint="ShowWindow")]
			public static extern bool ShowWindow(IntPtr windowHandle,int command);
		}
		/// <summary>
		/// Starts the worker thread before showing the modal progress dialog. The worker closes
		/// that dialog by setting its DialogResult to OK, while a Cancel result means the user
		/// stopped the test and the thread is aborted if still running.
		/// </summary>
		private void btTestConnection_Click(object sender,EventArgs e){
			string message=string.Empty;
			bool succeeded=false;
			if(this.connectionBuilder!=null){
				this.btTestConnection.Enabled=false;
				this.Cursor=Cursors.WaitCursor;
				try {
					bool skip=this.connectionBuilder.ConnectionString==null;
					if(!skip) {
						this.testDialog=new ConnectionTestDialog(this);
						var state=new ConnectionTestState();
						this.StartConnectionTest(state);						
						// The state is read only after ShowDialog returns, when the worker has
						// either finished or been aborted.
						skip=!(this.testDialog.ShowDialog()==DialogResult.Cancel);
						if (!skip){
							skip=this.testThread==null||!this.testThread.IsAlive;
							if(!skip) 
								this.testThread.Abort();
							message=MessageFormatter.C("The connection test was canceled.");
						}else{
							succeeded=state.TestSucceeded;
							skip=!succeeded;
							if(!skip) {
								message=MessageFormatter.C("The connection test was successful.");
							}else {
								// An empty error from the session falls back to the generic
								// invalid-configuration text.
								message=(string.IsNullOrEmpty(state.ErrorMessage)?MessageFormatter.C("Cannot connect to the server: invalid configuration."):state.ErrorMessage);
							}
						}
					}
				}
				finally {
					this.Cursor=Cursors.Default;
					this.btTestConnection.Enabled=true;
				}
			}
			// Covers a null builder or a null builder string, where no test ran and message is
			// still empty.
			bool hasMessage=!string.IsNullOrEmpty(message);
			if(!hasMessage)
				message=MessageFormatter.C("Cannot connect to the server: invalid configuration.");
			MessageBox.Show(message,"ODBC "+GetResources().GetString(DsnConfigForm.Title2Key));
		}
		/// <summary>
		/// Passed to the worker as the thread argument and read by the UI thread after the dialog
		/// closes. It holds the outcome and the error text.
		/// </summary>
		private class ConnectionTestState
		{
			private bool testSucceeded;
			private string errorMessage;
			public bool TestSucceeded{
				get{
					bool value=this.testSucceeded;
					return value;
				}
				set{
					this.testSucceeded=value;
				}
			}
			public string ErrorMessage{
				get{
					string value=errorMessage;
					return value;
				}
				set{
					errorMessage=value;
				}
			}
		}
		/// <summary>
		/// Must run on the UI thread so that Current is that thread's context. The test thread is
		/// STA.
		/// </summary>
		private void StartConnectionTest(ConnectionTestState state){
			this.uiContext=SynchronizationContext.Current;
			this.testThread=new Thread(new ParameterizedThreadStart(this.RunConnectionTest));
			this.testThread.SetApartmentState(ApartmentState.STA);
			this.testThread.Start(state);
		}
		/// <summary>
		/// The session's d call must run on the UI thread. It receives DsnName, the DSN box text
		/// and the builder's string.
		/// </summary>
		private class ConnectionTestWorker {
			public DriverSession session;
			public DsnConfigForm owner;
			public void RunTestOnUiThread(object state){
				this.session.d(this.owner.DsnName,this.owner.ConnectionText,owner.connectionBuilder.ConnectionString);
			}
		}
		/// <summary>
		/// The worker installs the UI context as its own, then Send blocks until RunTestOnUiThread
		/// has run on the UI thread. That works because the UI thread is pumping messages inside
		/// testDialog.ShowDialog. The session's y call then runs on the worker thread. Without a
		/// context, succeeded stays false and the message stays empty, so the click handler shows
		/// the invalid-configuration text.
		/// </summary>
		private void RunConnectionTest(object state){
			SynchronizationContext.SetSynchronizationContext(this.uiContext);
			string message="";
			bool succeeded=false;
			var testState=(ConnectionTestState)state;
			
			var worker=new ConnectionTestWorker();
			worker.owner=this;
			worker.session=new DriverSession(null);
			bool skip;
			try {
				skip=SynchronizationContext.Current==null;
				if(!skip){
					SynchronizationContext.Current.Send(new SendOrPostCallback(worker.RunTestOnUiThread),null);
					succeeded=worker.session.y(out message);
				}
				testState.TestSucceeded=succeeded;	
				testState.ErrorMessage=message;
				this.testDialog.DialogResult=System.Windows.Forms.DialogResult.OK;
			}
			catch(ThreadAbortException) {
				// On abort, oN is called on the session and any error from it is ignored. The
				// finally block still calls oQ on every path.
				skip=worker.session==null;
				if(!skip){
					try {
						worker.session.oN();
					}
					catch {
					}
				}
			}
			catch(Exception ex){
				testState.TestSucceeded=false;
				testState.ErrorMessage=ex.Message;
				this.testDialog.DialogResult=System.Windows.Forms.DialogResult.OK;
			}
			finally{
				skip=worker.session==null;
				if(!skip){
					worker.session.oQ();
				}
			}
		}
		/// <summary>
		/// The success text is shown in a titled box, while a failure shows the error alone, which
		/// may be null when ResetConnection returned false without one.
		/// </summary>
		private void btReset_Click(object sender,EventArgs e){
			string error,message;
			bool failed=!this.ResetConnection(out error);
			if(!failed){
				message=MessageFormatter.C("Reset connection successful.");
				MessageBox.Show(message,"ODBC "+GetResources().GetString(Title2Key));
			}else
				MessageBox.Show(error);
		}
		/// <summary>
		/// The explorer control is attached to the Tables tab only on its first selection. Each
		/// visit then calls GetSession(true), which may connect, and refreshes the view-state
		/// flags; errors appear in a message box.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender,EventArgs e){
			bool otherTab=!(this.tabControl.SelectedTab==this.tabTables);
			if(!otherTab){
				otherTab=this.tabTables.Controls.Contains(this.metadataExplorer);
				if(!otherTab)
					this.tabTables.Controls.Add(this.metadataExplorer);
				try{
					this.GetSession(true);
					this.UpdateExplorerState();
				}
				catch(Exception ex){
					MessageBox.Show(ex.Message,"ODBC "+GetResources().GetString(Title2Key));
				}
				this.metadataExplorer.Focus();
			}
		}
		/// <summary>
		/// Marks the session stale for GetSession and clears the explorer's cached tab data, so
		/// metadata is reloaded with the new properties.
		/// </summary>
		private void propertyGrid_PropertyValueChanged(object sender,EventArgs e){
			this.propertiesChanged=true;
			this.metadataExplorer.ClearTabTags();
		}
		/// <summary>
		/// Handler raised by the create-table dialog. It copies every entry of args.V() into a
		/// ParameterCache, resets args with d(false) and s(null), and records args.H() as
		/// createdTableName. It then passes the session's C result and error back through d and s.
		/// When N() on args is then true, the session's oH runs.
		/// </summary>
		private void OnCreateTableRequested(object sender,Xg args){
			ParameterCache parameters=new ParameterCache();
			foreach(string name in args.V().Keys) 
				parameters.Add(new ParameterDescriptor(name,args.V()[name]));
			args.d(false);
			args.s(null);
			bool noBuilder=this.connectionBuilder==null;
			if(!noBuilder){
				this.createdTableName=args.H();
				string error;
				args.d(this.GetSession(true).C(args.H(),parameters,out error,ref this.sessionState));
				args.s(error);
			}
			noBuilder=!args.N();
			if(!noBuilder)
				this.GetSession(true).oH();
		}
		/// <summary>
		/// Handler raised by the create-view dialog. It builds a statement named args.i() over the
		/// SQL parsed from args.A(), renders it with the provider's writer and executes it on the
		/// shared connection. With no connection it returns and the result set through f(false)
		/// stays in place; any exception's text goes into args.O.
		/// </summary>
		private void OnCreateViewRequested(object sender,XC args){
			try {
				args.f(false);
				args.O(null);			
				DataConnection connection=this.GetSession(true).N();
				bool noConnection=connection==null;
				if(noConnection) 
					return;
				DataProvider provider=connection.oN();
				dmg statement=new dmg(provider);
				statement.O(true);
				statement.gj(ColumnDescriptor.G(args.i()).O());
				statement.f(SqlParser.O(args.A()).f());
				dVH writer=dVH.s(provider);
				writer.b(statement);
				string sql=writer.O();
				QueryStatement query=connection.CreateSessionState().Lj(connection,1,sql);
				RawResultSet result=query.cF(null);
				this.createdViewName=args.i();
				args.f(true);
			}
			catch(Exception ex) {
				args.O(ex.Message);
			}
		}
		/// <summary>
		/// Sets Cancel explicitly so OnClosing lets the form close.
		/// </summary>
		private void btCancel_Click(object sender,EventArgs e){
			this.DialogResult=DialogResult.Cancel;
			this.Close();
		}
		private void Form_HelpRequested(object sender,HelpEventArgs e){
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}
		private void Form_HelpButtonClicked(object sender,CancelEventArgs e){
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}
		private void btHelp_Click(object sender,EventArgs e){
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}
		/// <summary>
		/// When driverName is empty it is set to DriverInfo.DisplayName, which changes later title
		/// and registry lookups. A missing or empty "Help" setting, or an exception from
		/// Help.ShowHelp, falls through to an error box naming the file when a file name is known.
		/// </summary>
		private void ShowHelpTopic(string topic){
			string helpFile="";
			bool skip=!string.IsNullOrEmpty(this.driverName);
			if(!skip)
				this.driverName=DriverInfo.DisplayName;
			skip=configReader.w(this.driverName,"Help","",out helpFile,ConfigReader.lqd)<=0;
			if(!skip) {
				skip=string.IsNullOrEmpty(helpFile);
				if(!skip) {
					try {
						skip=!string.IsNullOrEmpty(topic);
						if(!skip)
							Help.ShowHelp(this,helpFile);
						else
							Help.ShowHelp(this,helpFile,HelpNavigator.Topic,"/html/pg_connectiono.htm");
						return;
					}
					catch {
					}
				}
			}
			string fileName=Path.GetFileName(helpFile);
			skip=!string.IsNullOrEmpty(fileName);
			if(!skip)
				MessageBox.Show(MessageFormatter.C("The help file cannot be opened."));
			else
				MessageBox.Show(MessageFormatter.C("The help file \'{0}\' cannot be opened.",new object[]{ fileName }));
		}
		private void llbWebsite_LinkClicked(object sender,LinkLabelLinkClickedEventArgs e){
			Process.Start("www.evdefen.com");
		}
		private void llbProductDocumentation_LinkClicked(object sender,LinkLabelLinkClickedEventArgs e){
			this.ShowHelpTopic("/html/pg_connectiono.htm");
		}
		/// <summary>
		/// The support address comes from resources, so a missing key passes null to Process.Start.
		/// </summary>
		private void llbContactSupport_LinkClicked(object sender,LinkLabelLinkClickedEventArgs e){
			string url=GetResources().GetString(ContactSupportUrlKey);
			Process.Start(url);
		}
		private void btLicenseInfoBuy_Click(object sender,EventArgs e){
			string url=String.Format("https://{0}/drivers/{1}/order/odbc/","www.evdefen.com","DNDK-U");
			Process.Start(url);
		}
		/// <summary>
		/// An empty key, as judged by StringUtil.Ot, is rejected first. The activation call writes
		/// ProductId plus ".lic" into the temp folder, and three installs are then tried in turn: a
		/// REG IMPORT of that file, a copy into the user's folder, and a copy beside the executing
		/// assembly. With ProductId "P1" and company "Co" the user copy is
		/// "%USERPROFILE%\.co\P1.lic".
		/// </summary>
		private void btLicenseActivate_Click(object sender,EventArgs e)
		{
			if (StringUtil.Ot(this.txtLicenseKey.Text))
			{
				MessageBox.Show("The product key is required.","Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Hand);
			}
			else
			{				
				string tempPath=Path.GetTempPath();
				string userFolder=System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				string dir=Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
				
				string flName=DriverMetadata.ProductId+".lic";
				string tempflName=Path.Combine(tempPath,flName);
				string userflName=Path.Combine(userFolder,"."+DriverInfo.CompanyName.ToLower(),flName);
				string dirflName=Path.Combine(dir,flName);

				DriverSession session=new DriverSession(null);
				try
				{
					string text;
					ParameterCache parameters=new ParameterCache();			
					parameters.Add(new ParameterDescriptor("ProductKey",this.txtLicenseKey.Text));
					parameters.Add(new ParameterDescriptor("FileLocation",tempPath));
					// The session is opened with TransportConnectOnOpen=false and
					// DriverConfigOnly=true added, plus the DSN box text. The shared sessionState
					// is passed by ref to the activation call.
					session.e("other=TransportConnectOnOpen=false;DriverConfigOnly=true;",this.ConnectionText);
					bool result=session.C("SYS_ACTIVATELICENSE",parameters,out text,ref this.sessionState);
					// A failed activation throws its text, which the outer catch shows. The later
					// install attempts are then skipped.
					if(!result)
						throw new Exception(text);
					try
					{
						using (Process process = new Process())
						{
							process.StartInfo.FileName = "REG";
							process.StartInfo.Arguments = "IMPORT \"" + tempflName + "\"";
							process.StartInfo.RedirectStandardError = true;
							process.StartInfo.UseShellExecute = false;
							process.Start();
							process.WaitForExit();
							if (process.ExitCode == 0)
							{
								this.UpdateLicenseInfo();
								return;
							}
							// A non-zero REG exit code keeps stderr in text, and the copy steps
							// then append their own errors to it.
							text = string.Format("Error1: install into regedit failed, {0}\n", process.StandardError.ReadToEnd());
						}
					}
					catch (Exception ex)
					{
						text = string.Format("Error1: install into regedit failed, {0}\n", ex.Message);
					}
					try
					{
						string directoryName = Path.GetDirectoryName(userflName);
						if (!StringUtil.hO(directoryName))
						{
							StringUtil.hh(directoryName);
						}
						// The third argument true is passed to the copy helper, and the first
						// install that returns without an exception refreshes the license labels
						// and ends the method.
						StringUtil.V(tempflName, userflName, true);
						this.UpdateLicenseInfo();
						return;
					}
					catch (Exception ex)
					{
						text += string.Format("Error2: install into user home failed, {0}\n", ex.Message);
					}
					try
					{
						StringUtil.V(tempflName, dirflName, true);
						this.UpdateLicenseInfo();
						return;
					}
					catch (Exception ex)
					{
						text += string.Format("Error3: install into driver path failed, {0}\n", ex.Message);
					}
					// Reached only when all three installs failed. The text then lists every
					// step's error.
					throw new Exception(text);
				}
				catch (Exception error)
				{
					MessageBox.Show(error.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
				finally
				{
					// Runs on every path: the session gets oQ, and the temp license file is
					// removed when StringUtil.hO reports it present. Errors during cleanup are
					// ignored.
					try
					{
						session.oQ();
					}
					catch
					{
					}
					if (StringUtil.hO(tempflName))
					{
						try
						{
							StringUtil.hv(tempflName);
						}
						catch
						{
						}
					}
				}
			}
		}
		/// <summary>
		/// Covers the four controls of the activation row. The trial flow disables them for its
		/// duration.
		/// </summary>
		private void SetLicenseControlsEnabled(bool enabled){
			this.btLicenseInfoBuy.Enabled=enabled;
			this.btLicenseActivate.Enabled=enabled;
			this.btTrialLicenseActivate.Enabled=enabled;
			this.txtLicenseKey.Enabled=enabled;
		}
		/// <summary>
		/// When DsnRegistry.x yields at least two entries, the first two become the request that
		/// InstallTrialLicense reads as name and email, and the install runs directly. Otherwise an
		/// ActivationDialog with InstallTrialLicense as its callback collects them. The controls
		/// are enabled again on both branches.
		/// </summary>
		private void btTrialLicenseActivate_Click(object sender,EventArgs e){
			this.SetLicenseControlsEnabled(false);
			string[] userInfo=DsnRegistry.x();
			bool hasUserInfo=userInfo!=null&&!(userInfo.Length<2);
			if(!hasUserInfo){
				ActivationDialog dialog=new ActivationDialog(this);
				dialog.G(new ActivationDialog.kqR(this.InstallTrialLicense));
				dialog.ShowDialog();
			}else {
				TrialLicenseRequest request=new TrialLicenseRequest(userInfo[0],userInfo[1]);
				ResultHolder<TrialLicenseRequest> holder=new ResultHolder<TrialLicenseRequest>(request);
				this.InstallTrialLicense(holder);
				// The outcome is read back from the request after the install. InstallTrialLicense
				// calls d(true) on it on each failure path.
				bool succeeded=!holder.O().O();
				if(!succeeded)
					MessageBox.Show("Activated trial license failed.","Tips",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
				else
					MessageBox.Show("Activated trial license successfully.","Tips",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
			}
			this.SetLicenseControlsEnabled(true);
		}
		/// <summary>
		/// Same three-step install as product-key activation, but with the name and email as
		/// parameters and a fresh empty state string instead of sessionState. Each failure calls
		/// d(true) on the request before the error is shown; the finally block closes the session
		/// and deletes the temp file.
		/// </summary>
		private void InstallTrialLicense(ResultHolder<TrialLicenseRequest> holder){
			string userName=holder.O().d();
			string email=holder.O().p();
			string tempPath=Path.GetTempPath();
			string userFolder=System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			string driverDir=Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));
			string licenseFileName=DriverMetadata.ProductId+".lic";
			string tempFile=Path.Combine(tempPath,licenseFileName);
			string userFile=Path.Combine(userFolder,"."+DriverInfo.CompanyName.ToLower(),licenseFileName);
			string driverFile=Path.Combine(driverDir,licenseFileName);
			DriverSession session=new DriverSession(null);
			try {
				ParameterCache parameters=new ParameterCache();
				parameters.Add(new ParameterDescriptor("Name",userName));
				parameters.Add(new ParameterDescriptor("Email",email));
				parameters.Add(new ParameterDescriptor("FileLocation",tempPath));
				session.e("other=TransportConnectOnOpen=false;DriverConfigOnly=true;",this.ConnectionText);
				string text;
				string state=string.Empty;
				bool succeeded=session.C("SYS_INSTALLTRIALLICENSE",parameters,out text,ref state);
				if(!succeeded) {
					holder.O().d(true);
					throw new Exception(text);
				}
				try {
					using(Process process=new Process()) {
						process.StartInfo.FileName="REG";
						process.StartInfo.Arguments="IMPORT \""+tempFile+"\"";
						process.StartInfo.RedirectStandardError=true;
						process.StartInfo.UseShellExecute=false;
						process.Start();
						process.WaitForExit();
						succeeded=process.ExitCode==0;
						if(succeeded) {
							this.UpdateLicenseInfo();
							return;
						}
						text=string.Format("Error1: install into regedit failed, {0}\n",process.StandardError.ReadToEnd());
					}
				}
				catch(Exception ex) {
					text=string.Format("Error1: install into regedit failed, {0}\n",ex.Message);
				}
				try {
					string userDir=Path.GetDirectoryName(userFile);
					succeeded=!StringUtil.hO(userDir);
					if(succeeded) {
						StringUtil.hh(userDir);
					}
					StringUtil.V(tempFile,userFile,true);
					this.UpdateLicenseInfo();
					return;
				}
				catch(Exception ex) {
					text+=string.Format("Error2: install into user home failed, {0}\n",ex.Message);
				}
				try {
					StringUtil.V(tempFile,driverFile,true);
					this.UpdateLicenseInfo();
					return;
				}
				catch(Exception ex) {
					text+=string.Format("Error3: install into driver path failed, {0}\n",ex.Message);
				}
				holder.O().d(true);
				throw new Exception(text);
			}
			catch(Exception error) {
				holder.O().d(true);
				MessageBox.Show(error.Message,"Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Hand);
			}
			finally {
				try {
					session.oQ();
				}
				catch {
				}
				if(StringUtil.hO(tempFile)){
					try {
						StringUtil.hv(tempFile);
					}
					catch {
					}
				}
			}
		}
		/// <summary>
		/// JMC and JME build a resolved connection string, while JMD and JMF write the DSN. Any
		/// other mode counts as failure. After a successful save each add-in page is asked in order
		/// through L, and the first refusal stops the loop. Setting None on failure keeps the form
		/// open through OnClosing.
		/// </summary>
		private void btOK_Click(object sender,EventArgs e){
			bool saved=true;
			switch(this.configMode){
				case ConfigMode.JMC:
				case ConfigMode.JME:
					saved=this.BuildConnectionString();
					break;
				case ConfigMode.JMD:case ConfigMode.JMF:
					saved=this.SaveDriverDsn();
					break;
				default:
					saved=false;
					break;
			}
			bool failed=!saved;
			if(!failed){
				foreach(ICustomDsnPage page in this.customPages){
					bool accepted=page.L(this.configMode);
					if(!accepted){
						saved=false;
						break;
					}
				}
			}
			failed=!saved;
			if(!failed){
				this.DialogResult=DialogResult.OK;
				this.Close();
			}else
				this.DialogResult=DialogResult.None;
		}
		/// <summary>
		/// The empty list is set in finally, so the explorer always gets a list even when the query
		/// throws. Each row must have at least four fields.
		/// </summary>
		private void LoadTables(LoadRequest<SchemaItem,TableItem> request){
			List<string[]> rows=null;
			try {
				rows=this.GetSession(true).C(ref this.sessionState);
			}
			catch {
			}
			finally {
				request.f(new List<TableItem>());
				bool noRows=rows==null;
				if(!noRows)
					foreach(string[] row in rows)
						request.d().Add(new TableItem(row[0],row[1],row[2],row[3]));
			}
		}
		/// <summary>
		/// An empty table name runs no query and returns an empty list. A query error goes to
		/// request.M, and rows have six fields.
		/// </summary>
		private void LoadTableColumns(LoadRequest<TableItem,ColumnInfo> request){
			TableItem table=request.s();
			string catalog=table.u();
			string schema=table.C();
			string tableName=table.J();
			request.f(new List<ColumnInfo>());
			List<string[]> rows=null;
			try {
				bool noName=string.IsNullOrEmpty(tableName);
				if(!noName)
					rows=this.GetSession(true).J(catalog,schema,tableName,ref this.sessionState);
			}
			catch(Exception ex) {
				request.M(ex.Message);
			}
			finally {
				bool noRows=rows==null;
				if(!noRows)
					foreach(string[] row in rows)
						request.d().Add(new ColumnInfo(row[0],row[1],row[2],row[3],row[4],row[5]));
			}
		}
		/// <summary>
		/// Errors are dropped without a message, unlike the column loaders, so a failing view query
		/// shows an empty list. Rows carry three fields.
		/// </summary>
		private void LoadViews(LoadRequest<TreeItem,ViewItem> request){
			List<string[]> rows=null;
			try {
				rows=this.GetSession(true).J(ref this.sessionState);
			}
			catch {
			}
			request.f(new List<ViewItem>());
			bool noRows=rows==null;
			if(!noRows)
				foreach(string[] row in rows)
					request.d().Add(new ViewItem(row[0],row[1],row[2]));
		}
		/// <summary>
		/// Uses the same session J overload as LoadTableColumns, passing the view's catalog, schema
		/// and name.
		/// </summary>
		private void LoadViewColumns(LoadRequest<ViewItem,ColumnInfo> request){
			ViewItem view=request.s();
			string catalog=view.u();
			string schema=view.C();
			string viewName=view.J();
			request.f(new List<ColumnInfo>());
			List<string[]> rows=null;
			try {
				bool noName=string.IsNullOrEmpty(viewName);
				if(!noName)
					rows=this.GetSession(true).J(catalog,schema,viewName,ref this.sessionState);
			}
			catch(Exception ex) {
				request.M(ex.Message);
			}
			finally {
				bool noRows=rows==null;
				if(!noRows)
					foreach(string[] row in rows)
						request.d().Add(new ColumnInfo(row[0],row[1],row[2],row[3],row[4],row[5]));
			}
		}
		/// <summary>
		/// Each non-null table from the session's i call is turned into a definition through XL.J,
		/// and null definitions are skipped. The dialog opens only when at least one definition
		/// exists. On OK the name recorded by OnCreateTableRequested becomes the result, and the
		/// handler is detached in finally.
		/// </summary>
		private void CreateTable(DefineRequest<SchemaItem,DefinitionResult> request){
			SchemaItem schemaItem=request.mo();
			string catalog=schemaItem.u();
			string schema=schemaItem.C();
			Xo dialog=new Xo();
			try {
				dialog.f(new EventHandler<Xg>(this.OnCreateTableRequested));
				bool hasTables=false;
				DriverSession session=this.GetSession(true);
				List<DataTable> tables=session.i(catalog,schema);
				foreach(DataTable table in tables) {
					bool hasTable=!(table==null);
					if(hasTable) {
						XL definition=XL.J(this.driverName,table);
						if(definition==null)
							continue;
						hasTables=true;
						dialog.s(definition);
					}
				}
				bool skip=!hasTables;
				if(!skip) {
					skip=!(dialog.ShowDialog()==System.Windows.Forms.DialogResult.OK);
					if(!skip) {
						DefinitionResult result=new DefinitionResult();
						result.i(true);
						result.d(this.createdTableName);
						request.p(result);
					}
				}
			}
			finally {
				dialog.M(new EventHandler<Xg>(this.OnCreateTableRequested));
			}
		}
		/// <summary>
		/// On OK the view name recorded by OnCreateViewRequested is returned. It is null if that
		/// handler never succeeded.
		/// </summary>
		private void CreateView(DefineRequest<TreeItem,DefinitionResult> request){
			XH dialog=new XH();
			dialog.f(new EventHandler<XC>(this.OnCreateViewRequested));
			try {
				bool canceled=!(dialog.ShowDialog()==System.Windows.Forms.DialogResult.OK);
				if(!canceled) {
					DefinitionResult result=new DefinitionResult();
					result.i(true);
					result.d(this.createdViewName);
					request.p(result);
				}
			}
			finally {
				dialog.l(new EventHandler<XC>(this.OnCreateViewRequested));
			}
		}
		/// <summary>
		/// Quote characters come from the provider properties and default to a double quote. Empty
		/// parts, as judged by StringUtil.Ot, are left out. An empty catalog, schema "dbo" and
		/// table My"T give SELECT * FROM "dbo"."My""T".
		/// </summary>
		private string BuildSelectQuery(TableItem table){
			string openQuote=ProviderBootstrap.Properties.G(ConnectionFeature.QT,"\"");
			string closeQuote=ProviderBootstrap.Properties.G(ConnectionFeature.QG,"\"");
			StringBuilder sql=new StringBuilder();
			sql.Append("SELECT * FROM ");
			bool empty=StringUtil.Ot(table.u());
			if(!empty)
				sql.Append(openQuote).Append(EscapeIdentifier(table.u(),closeQuote)).Append(closeQuote).Append(".");
			empty=StringUtil.Ot(table.C());
			if(!empty)
				sql.Append(openQuote).Append(EscapeIdentifier(table.C(),closeQuote)).Append(closeQuote).Append(".");
			sql.Append(openQuote).Append(EscapeIdentifier(table.J(),closeQuote)).Append(closeQuote);
			string result=sql.ToString();
			return result;
		}
		/// <summary>
		/// Doubles each closing quote inside the name, so with quote " the name a"b becomes a""b. A
		/// null name, or an empty quote, leaves the text unchanged.
		/// </summary>
		private static string EscapeIdentifier(string name,string closeQuote){
			return string.IsNullOrEmpty(closeQuote)||name==null?name:name.Replace(closeQuote,closeQuote+closeQuote);
		}
		/// <summary>
		/// Rewrites the SQL through RewriteQueryWithLimit, fills the column list, then copies at
		/// most maxRows rows, each cell read with WE(column,16). Errors go to request.M, and the
		/// result set's aI runs in finally whenever one was obtained.
		/// </summary>
		private void ExecuteQuery(LoadRequest<QueryResult,QueryOutput> request){
			QueryResult query=request.s();
			string sql=query.O();
			int maxRows=query.T();
			query.d(new List<ColumnInfo>());
			request.f(new List<QueryOutput>());
			RawResultSet results=null;
			try {
				DriverSession session=this.GetSession(true);
				sql=this.RewriteQueryWithLimit(session.N(),sql,maxRows);
				results=session.A(sql);
				ColumnDefinition2[] columns=results.aX();
				for(int index=0;index<columns.Length;++index ) {
					query.u().Add(new ColumnInfo(columns[index].vq(),columns[index].V(),columns[index].w()+"",columns[index].dk()+"",columns[index].dY()+"",columns[index].dU()));
				}
				int rowCount=0;
				while(results.aE()&&rowCount<maxRows) {
					object[] row=new object[columns.Length];
					for(int column=0;column<columns.Length;++column ) {
						row[column]=results.WE(column,16);
					}
					request.d().Add(new QueryOutput(row));
					rowCount++;
				}
			}
			catch(Exception ex) {
				request.M(ex.Message);
			}
			finally {
				bool hasResults=!(results==null);
				if(hasResults)
					results.aI();
			}
		}
		/// <summary>
		/// When the parse reports OperationKind.PJO with a non-null source, the query is rebuilt
		/// around that source aliased "q", with maxRows rendered as text, so 100 becomes "100".
		/// Otherwise, when d() holds an exception it is thrown only outside auto-commit; in
		/// auto-commit mode the original SQL is returned unchanged. With no exception the rebuild
		/// error from resources is thrown.
		/// </summary>
		private string RewriteQueryWithLimit(DataConnection connection,string sql,int maxRows) {
			DataProvider provider=connection.oN();
			SqlParser parsed=SqlParser.e(sql,provider);
			bool notSelect=parsed.C()!=OperationKind.PJO||parsed.f()==null;
			if(!notSelect) {
				kYR select=new kYR(provider);
				ColumnDescriptor source=ColumnDescriptor.l(parsed.f()).Q("q").u();
				select.gj(source);
				ExpressionList<Formula> columns=new ExpressionList<Formula>();
				columns.Add(new kdd());
				select.gL(columns);
				select.O(new ReferenceValue(ValueKind.dDD,maxRows+""));
				dVH writer=dVH.s(provider);
				writer.b(select);
				sql=writer.O();
			}else{
				bool noError=parsed.d()==null;
				if(!noError) {
					bool autoCommit=connection.IsAutoCommit();
					if(!autoCommit)
						throw parsed.d();
				}else
					throw new Exception(GetResources().GetString(RebuildSqlErrorKey));
			}
			string result=sql;
			return result;
		}
		/// <summary>
		/// Reads the DSN's key list through ConfigReader in mode u, split on '\0'. Only keys that
		/// TryGetDisplayName matches are kept, under the builder's spelling, and empty values are
		/// dropped. It needs a builder, a driver name and dataSourceName, and returns the builder's
		/// string or an empty one.
		/// </summary>
		private string LoadFromDsn(string dsn){
			this.txtDsn.Text=this.dataSourceName;
			this.txtDsn.Enabled=true;
			bool skip=(this.connectionBuilder==null)||string.IsNullOrEmpty(this.driverName)||string.IsNullOrEmpty(this.dataSourceName);
			if(!skip) {
				DbConnectionStringBuilder builder=new DbConnectionStringBuilder();
				string keys;
				configReader.w(dsn,null,"",out keys,ConfigReader.u);
				skip=string.IsNullOrEmpty(keys);
				if(!skip) {
					string[] names=keys.Split('\0');
					for(int index=0;index<names.Length;index++) {
						string key=names[index];
						skip=!DsnConfigForm.TryGetDisplayName(key,out string displayName);
						if(!skip) {
							configReader.w(dsn,key,"",out string value, ConfigReader.u);
							skip=!DsnValidator.Q(value);
							if(!skip)
								value=this.ResolveFileValue(value);
							skip=string.IsNullOrEmpty(value);
							if(!skip)
								builder.Add(displayName,value);
						}
					}
				}
				skip=builder.Count<=0;
				if(!skip)
					this.connectionBuilder.ConnectionString=builder.ConnectionString;
				this.loaded=true;
				string result=this.connectionBuilder.ConnectionString;
				return result;
			}
			return string.Empty;
		}
		/// <summary>
		/// Uses the shared session only when it already has a connection. Otherwise a temporary
		/// session opened with TransportConnectOnOpen=false is used and released through K in
		/// finally. sessionState is emptied first in either case.
		/// </summary>
		private bool ResetConnection(out string error){
			bool result;
			this.sessionState="";
			error=null;
			DriverSession session=this.GetSession(false);
			DriverSession ownSession=null;
			try {
				bool connected=session!=null&&session.N()!=null;
				if(!connected) {
					session=new DriverSession(null);
					session.e("other=TransportConnectOnOpen=false;",this.ConnectionText);
					ownSession=session;
				}
				result=session.s(out error);
				return result;
			}
			catch(Exception ex) {
				error=ex.Message;
			}
			finally {
				bool noOwnSession=ownSession==null;
				if(!noOwnSession)
					ownSession.K();
			}
			result=false;
			return result;
		}
		/// <summary>
		/// Reads the ';'-separated key list and each value from the "ODBC" section of
		/// dataSourceName, applying the same filtering as LoadFromDsn. The DSN box shows
		/// displayedDsnName and stays disabled.
		/// </summary>
		private void LoadFromSource(string source){
			this.txtDsn.Text=this.displayedDsnName;
			this.txtDsn.Enabled=false;
			bool skip=(this.connectionBuilder==null)||string.IsNullOrEmpty(this.driverName)||string.IsNullOrEmpty(this.dataSourceName);
			if(!skip) {
				DbConnectionStringBuilder builder=new DbConnectionStringBuilder();
				string keys;
				configReader.d(this.dataSourceName,"ODBC",null,out keys);
				skip=string.IsNullOrEmpty(keys);
				if(!skip) {
					string[] names=keys.Split(';');
					for(int index=0;index<names.Length;index++) {
						string key=names[index];
						skip=!DsnConfigForm.TryGetDisplayName(key,out string displayName);
						if(!skip) {
							configReader.d(this.dataSourceName,"ODBC",key,out string value);
							skip=!DsnValidator.Q(value);
							if(!skip)
								value=this.ResolveFileValue(value);
							skip=string.IsNullOrEmpty(value);
							if(!skip)
								builder.Add(displayName,value);
						}
					}
				}
				skip=builder.Count<=0;
				if(!skip)
					this.connectionBuilder.ConnectionString=builder.ConnectionString;
				this.loaded=true;
			}
		}
		/// <summary>
		/// Scans the public properties of the builder type and compares name with the first
		/// DisplayNameAttribute of each, using StringUtil.yB. The match returns the attribute's own
		/// spelling, so stored keys are rewritten to the builder's names.
		/// </summary>
		private static bool TryGetDisplayName(string name,out string displayName){
			displayName="";
			Type builderType=DriverInfo.ConnectionBuilderType;
			System.Reflection.PropertyInfo[] properties=builderType.GetProperties();
			for(int index=0;index<properties.Length;index++) {
				PropertyInfo property=properties[index];
				DisplayNameAttribute[] attributes=(DisplayNameAttribute[])property.GetCustomAttributes(typeof(DisplayNameAttribute),true);
				bool hasAttribute=attributes.Length>0;
				if(hasAttribute) {
					bool differs=!StringUtil.yB(name,attributes[0].DisplayName);
					if(!differs) {
						displayName=attributes[0].DisplayName;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Creates the session on first use. When properties changed and the current connection is
		/// pooled, oQ runs and the flag clears. Then, when connect is true and there is no
		/// connection or it is not pooled, e reopens it with the builder text and the DSN box. With
		/// connect false, nothing is opened.
		/// </summary>
		private DriverSession GetSession(bool connect){
			DriverSession result;
			bool exists=!(this.driverSession==null);
			if(!exists)
				this.driverSession=new DriverSession(null);
			bool keep=!this.propertiesChanged||this.driverSession.N()==null||!this.driverSession.N().IsPooled()||!connect;
			if(!keep) {
				this.driverSession.oQ();
				this.propertiesChanged=false;
			}
			keep=(this.driverSession.N()!=null)&&this.driverSession.N().IsPooled()||!connect;
			if(!keep)
				this.driverSession.e(this.connectionBuilder.ConnectionString,this.ConnectionText);
			result=this.driverSession;
			return result;
		}
		/// <summary>
		/// Returns true at the first name in the KQ setting whose procedure lookup finds anything.
		/// With no connection it returns false.
		/// </summary>
		private bool HasMetadataProcedures(){
			DriverSession session=this.GetSession(true);
			bool noConnection=session.N()==null;
			if(!noConnection) {
				string[] names=session.N().GetStringArraySetting(ConnectionFeature.KQ);
				for(int index=0;index<names.Length;index++) {
					string name=names[index];
					ProcedureMetadata[] procedures=session.N().Wv(session.y(),session.u(),StringUtil.hC(name));
					bool none=procedures==null||!(procedures.Length>0);
					if(!none) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// A true "RealDB" info value gives false straight away. Otherwise the connection's
		/// "Location" property is used, or "DefaultLocation" when there is no connection, and the
		/// result is true when that value is not empty by StringUtil.Ot.
		/// </summary>
		private bool HasMetadataLocation(){
			bool realDb=StringUtil.yV(DriverMetadata.GetInfoValue("RealDB"),false);
			bool notRealDb=!realDb;
			if(!notRealDb) {
				return false;
			}else {
				string location;
				DriverSession session=this.GetSession(true);
				bool noConnection=session.N()==null;
				if(!noConnection)
					location=session.N().GetStringProperty("Location");
				else
					location=DriverMetadata.GetInfoValue("DefaultLocation");
				return !StringUtil.Ot(location);
			}
		}
		/// <summary>
		/// With a dsn key, the stored DSN values form the base and same-named keys from the input
		/// override them. Stored "User=a;Timeout=30" with input "DSN=S;Timeout=60" gives User a and
		/// Timeout 60, and keys found only in the input are not carried over. Without a dsn key, a
		/// non-empty input replaces the builder text.
		/// </summary>
		private void LoadFromConnectionString(string connectionText){
			this.txtDsn.Text="";
			this.txtDsn.Enabled=false;
			string dsn=string.Empty;
			ConnectionStringDictionary values=TypeMapper.s(connectionText);
			bool hasDsn=values.ContainsKey("dsn");
			if(hasDsn)
				dsn=(values.C("dsn") as string);
			bool noDsn=StringUtil.Ot(dsn);
			if(!noDsn) {
				this.dataSourceName=dsn;
				DbConnectionStringBuilder builder=new DbConnectionStringBuilder();
				ConnectionStringNavigator navigator=new ConnectionStringNavigator(this.LoadFromDsn(this.dataSourceName));
				ConnectionStringNode node=navigator.O();
				while(node!=null) {
					bool useOwn=node.u==null||!values.ContainsKey(node.u.ToLower());
					if(!useOwn)
						builder.Add(node.u,values.C(node.u.ToLower()));
					else
						builder.Add(node.u,node.C);
					node=navigator.O();
				}
				this.connectionBuilder.ConnectionString=builder.ConnectionString;
			}else {
				bool noBuilder=this.connectionBuilder==null;
				if(!noBuilder) {
					bool empty=string.IsNullOrEmpty(connectionText);
					if(!empty)
						this.connectionBuilder.ConnectionString=connectionText;
				}
			}
		}
		/// <summary>
		/// In AUTO mode two DSNs are written: the typed name with Wow64 and/or Native flags, set by
		/// which ODBCINST.INI driver keys exist, and the Sys-suffixed name with JMN and/or JMf. The
		/// method succeeds only if both are written. Other modes write one DSN with DsnRegistry.b()
		/// flags.
		/// </summary>
		private bool SaveDriverDsn(){
			bool notAuto=!string.Equals("AUTO",this.authenticationMode);
			if(!notAuto) {
				Microsoft.Win32.RegistryKey nativeKey=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\"+this.driverName);
				Microsoft.Win32.RegistryKey wowKey=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\"+this.driverName);
				DriverFlags flags=0;
				bool missing=wowKey==null;
				if(!missing)
					flags|=DriverFlags.Wow64;
				missing=nativeKey==null;
				if(!missing)
					flags|=DriverFlags.Native;
				string dsn=this.txtDsn.Text;
				bool saved=this.RegisterDsn(dsn,flags);
				DriverFlags systemFlags=0;
				missing=wowKey==null;
				if(!missing)
					systemFlags|=DriverFlags.JMN;
				missing=nativeKey==null;
				if(!missing)
					systemFlags|=DriverFlags.JMf;
				string systemDsn=(dsn.EndsWith(DsnConfigForm.SourceSuffix) ? dsn.Substring(0,dsn.Length-DsnConfigForm.SourceSuffix.Length) : dsn)+DsnConfigForm.SysSuffix;
				bool systemSaved=this.RegisterDsn(systemDsn,systemFlags);
				bool result=!saved ? false : systemSaved;
				return result;
			}
			return this.RegisterDsn(this.txtDsn.Text,DsnRegistry.b());
		}
		/// <summary>
		/// Appends each add-in page's text to the builder string, then looks for the resolve key
		/// under JSP.loo, then JSP.rm, then both inside the OTHER value. Every non-empty property
		/// is trimmed, and names that DsnValidator.N flags for the dummy connection go through
		/// ResolveValue before DsnRegistry.C writes them.
		/// </summary>
		private void WriteDsnProperties(string dsn,DriverFlags flags){
			StringBuilder connection=new StringBuilder(this.connectionBuilder.ConnectionString);
			foreach(ICustomDsnPage page in this.customPages) {
				bool empty=string.IsNullOrEmpty(page.C());
				if(!empty) {
					connection.Append(";").Append(page.C());
				}
			}
			string resolveKey=this.FindConnectionValue(connection.ToString(),JSP.loo);
			resolveKey=(string.IsNullOrEmpty(resolveKey)?this.FindConnectionValue(connection.ToString(),JSP.rm):resolveKey);
			bool hasKey=!string.IsNullOrEmpty(resolveKey);
			if(!hasKey) {
				string other=this.FindConnectionValue(connection.ToString(),"OTHER");
				try {
					resolveKey=this.FindConnectionValue(other,JSP.loo);
					resolveKey=(string.IsNullOrEmpty(resolveKey)?this.FindConnectionValue(other,JSP.rm):resolveKey);
				}
				catch(Exception) {
				}
			}
			DataConnection dummyConnection=new DataConnectionImpl("dummy");
			ConnectionStringDictionary values=TypeMapper.s(connection.ToString());
			ConnectionStringCursor cursor=values.e();
			while(cursor.Ea()) {
				string name=cursor.EL() as string;
				bool empty=string.IsNullOrEmpty(name);
				if(!empty) {
					string value=values.C(name) as string;
					bool isNull=value==null;
					if(!isNull) {
						value=value.Trim();
					}
					bool plain=!DsnValidator.N(dummyConnection,name);
					if(!plain) {
						value=this.ResolveValue(value,resolveKey);
					}
					DsnRegistry.C(flags,dsn,name,value);
				}
			}
		}
		/// <summary>
		/// Creating the entry comes first; if it throws, the error is shown and no properties are
		/// written. Otherwise DsnRegistry.O runs before the properties are written.
		/// </summary>
		private bool RegisterDsn(string dsn,DriverFlags flags){
			bool result;
			try {
				DsnRegistry.y(flags,dsn,this.driverName);
			}
			catch(Exception ex) {
				MessageBox.Show(ex.Message,"Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Hand);
				result=false;
				return result;
			}
			DsnRegistry.O(flags,dsn);
			this.WriteDsnProperties(dsn,flags);
			result=true;
			return result;
		}
		/// <summary>
		/// Same gathering and resolving as WriteDsnProperties, but into a fresh builder whose text
		/// passes through DriverSession.w with sessionState. It returns false only when the new
		/// builder instance is null.
		/// </summary>
		private bool BuildConnectionString(){
			this.resolvedConnectionString=null;
			DbConnectionStringBuilder builder=Activator.CreateInstance(DriverInfo.ConnectionBuilderType) as DbConnectionStringBuilder;
			bool hasBuilder=!(builder==null);
			if(!hasBuilder) {
				return false;
			}else {
				StringBuilder connection=new StringBuilder(this.connectionBuilder.ConnectionString);
				foreach(ICustomDsnPage page in this.customPages) {
					bool empty=string.IsNullOrEmpty(page.C());
					if(!empty) {
						connection.Append(";").Append(page.C());
					}
				}
				string resolveKey=this.FindConnectionValue(connection.ToString(),JSP.loo);
				resolveKey=(string.IsNullOrEmpty(resolveKey)?this.FindConnectionValue(connection.ToString(),JSP.rm):resolveKey);
				bool hasKey=!string.IsNullOrEmpty(resolveKey);
				if(!hasKey) {
					string other=this.FindConnectionValue(connection.ToString(),"OTHER");
					resolveKey=this.FindConnectionValue(other,JSP.loo);
					resolveKey=(string.IsNullOrEmpty(resolveKey)?this.FindConnectionValue(other,JSP.rm):resolveKey);
				}
				DataConnection dummyConnection=new DataConnectionImpl("dummy");
				ConnectionStringDictionary values=TypeMapper.s(connection.ToString());
				ConnectionStringCursor cursor=values.e();
				while(cursor.Ea()) {
					string name=cursor.EL() as string;
					bool empty=string.IsNullOrEmpty(name);
					if(!empty) {
						string value=values.C(name) as string;
						bool isNull=value==null;
						if(!isNull) {
							value=value.Trim();
						}
						bool plain=!DsnValidator.N(dummyConnection,name);
						if(!plain) {
							value=this.ResolveValue(value,resolveKey);
						}
						builder.Add(name,value);
					}
				}
				this.resolvedConnectionString=DriverSession.w(builder.ConnectionString,this.sessionState);
				return true;
			}
		}
		/// <summary>
		/// Beta builds show a beta text, or the expired one when no days remain. A licensed trial
		/// shows days left, a full license shows its text and customer info, and an unlicensed
		/// trial shows the expired text. The activation row shows unless fully licensed, and the
		/// trial button only when neither licensed nor on trial.
		/// </summary>
		private void UpdateLicenseInfo(){
			int daysLeft=-1;
			string licenseText;
			bool isBeta=false;
			bool isLicensed=false;
			bool isTrial=false;
			isLicensed=ServerLicenseHelper.u(out licenseText,out isBeta,out isTrial,out daysLeft);
			if(isBeta){
				string key=daysLeft>0?InfoBetaKey:InfoBetaExpiredKey;
				this.lbLicenseType.Text=string.Format(GetResources().GetString(key),daysLeft);
			}else if(isLicensed){
				if(isTrial){
					this.lbLicenseType.Text=string.Format(GetResources().GetString(InfoTrialKey),daysLeft);
				}else{
					this.lbLicenseType.Text=licenseText;
					this.lbCustomerInfo.Text=LicenseChecker.h();
				}
			}else{
				if(isTrial)
					this.lbLicenseType.Text=string.Format(GetResources().GetString(InfoTrialExpiredKey),daysLeft);
				else
					this.lbLicenseType.Text=licenseText;
			}
			this.lbProductName.Text=DriverInfo.FullDisplayName;
			this.lbProductVersion.Text=string.Format(GetResources().GetString(LbLicenseInfoProdVerKey),"24.0.9175.0");
			this.lbCompany.Text=string.Format("{0}","EvdeFen Software, Inc.");
			this.llbWebsite.Text=string.Format("{0}","www.evdefen.com");
			this.llbWebsite.Left=this.lbCompany.Left+this.lbCompany.Width;
			bool showActivation=!isLicensed||isTrial;
			this.lbCustomerInfo.Visible=!showActivation;
			this.btLicenseInfoBuy.Visible=showActivation;
			this.lbLicenseActivation.Visible=showActivation;
			this.txtLicenseKey.Visible=showActivation;
			this.btLicenseActivate.Visible=showActivation;
			this.btTrialLicenseActivate.Visible=!isLicensed&&!isTrial;
			// Layout follows the activation label. With Left 16 and the designer's width 57, the
			// key box starts at 73; at its width of 276 the buttons sit at 73+276+3=352, and the
			// trial button at 352+90+3=445.
			this.lbLicenseType.Left=this.lbLicenseActivation.Left+this.lbLicenseActivation.Width;
			this.txtLicenseKey.Left=this.lbLicenseActivation.Left+this.lbLicenseActivation.Width;
			this.txtLicenseKey.Width=Math.Max(this.lbLicenseType.Width,this.txtLicenseKey.Width);
			this.btLicenseInfoBuy.Left=this.txtLicenseKey.Left+this.txtLicenseKey.Width+this.btLicenseInfoBuy.Margin.Left;
			this.btLicenseActivate.Left=this.txtLicenseKey.Left+this.txtLicenseKey.Width+this.btLicenseActivate.Margin.Left;
			this.btTrialLicenseActivate.Left=this.btLicenseActivate.Right+this.btTrialLicenseActivate.Margin.Left;
		}
		/// <summary>
		/// Returns the first key matching name by StringUtil.yB whose value is non-null, trimmed.
		/// Empty input or no match gives null, which callers treat as not found.
		/// </summary>
		private string FindConnectionValue(string connectionText,string name){
			bool empty=string.IsNullOrEmpty(connectionText);
			if(!empty) {
				ConnectionStringDictionary values=TypeMapper.s(connectionText);
				ConnectionStringCursor cursor=values.e();
				while(cursor.Ea()) {
					string key=cursor.EL() as string;
					bool skip=string.IsNullOrEmpty(key);
					if(!skip) {
						string value=values.C(key) as string;
						skip=!StringUtil.yB(name,key)||value==null;
						if(!skip) {
							string result=value.Trim();
							return result;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Prefers an explicit DRIVER value. Otherwise the DSN value is looked up in the
		/// ConfigReader.h section. With neither, null is returned and OnLoad keeps its current
		/// driver name.
		/// </summary>
		private string ResolveDriverName(string connectionText){
			string text=connectionText;
			string driver=this.FindConnectionValue(text,"DRIVER");
			bool found=!string.IsNullOrEmpty(driver);
			if(!found) {
				string dsn=this.FindConnectionValue(text,"DSN");
				found=string.IsNullOrEmpty(dsn);
				if(!found) {
					this.configReader.w(ConfigReader.h,dsn,"",out driver,ConfigReader.u);
				}
			}
			string result=driver;
			return result;
		}
		/// <summary>
		/// True only when the driver's "OEM" setting equals TRUE, ignoring case. Any other value,
		/// or a missing one, gives false.
		/// </summary>
		private bool IsOem(string driver){
			string oem;
			this.configReader.w(driver,"OEM","",out oem,ConfigReader.lqd);
			bool isOem=!(oem==null)&&oem.Equals("TRUE",StringComparison.OrdinalIgnoreCase);
			if(isOem)
				return true;
			return false;
		}
		/// <summary>
		/// Like ShowHelpTopic, it sets driverName to DriverInfo.DisplayName when empty. OnLoad
		/// calls it before the driver name is resolved from the connection string. Whatever the
		/// lookup left in helpFile is returned either way.
		/// </summary>
		private string GetHelpFile(){
			string helpFile="";
			bool hasDriver=!string.IsNullOrEmpty(this.driverName);
			if(!hasDriver)
				this.driverName=DriverInfo.DisplayName;
			bool notFound=this.configReader.w(this.driverName,"Help","",out helpFile,ConfigReader.lqd)<=0;
			if(!notFound) {
				notFound=string.IsNullOrEmpty(helpFile);
				if(!notFound) {
					string result=helpFile;
					return result;
				}
			}
			string fallback=helpFile;
			return fallback;
		}
		/// <summary>
		/// The header is hidden for OEM drivers and when the WhiteLabel info value matches TRUE by
		/// StringUtil.yW.
		/// </summary>
		private void UpdateHeaderVisibility(){
			bool showHeader=!this.IsOem(this.driverName)&&!StringUtil.yW(DriverMetadata.GetInfoValue("WhiteLabel"),"TRUE");
			bool hide=!showHeader;
			if(!hide)
				this.headerPanel.Visible=true;
			else
				this.headerPanel.Visible=false;
		}
		/// <summary>
		/// Marquee progress dialog shown modally during a test. Its Cancel button returns Cancel,
		/// and the worker thread closes it with OK when the test ends.
		/// </summary>
		private class ConnectionTestDialog:Form
		{
			private Button btnCancelTest;
			private ProgressBar progressBarTest;
			private Label lbTestConnectionTip;
			public ConnectionTestDialog(Form owner) {
				this.InitializeComponent();
				this.CenterOnOwner(this,owner);
			}
			private void InitializeComponent(){
				this.btnCancelTest=new  Button();
				this.progressBarTest=new  ProgressBar();
				this.lbTestConnectionTip=new  Label();
				this.SuspendLayout();
				// 
				// btnCancelTest
				// 
				this.btnCancelTest.Anchor=((AnchorStyles)(AnchorStyles.Bottom|AnchorStyles.Right));
				this.btnCancelTest.DialogResult=System.Windows.Forms.DialogResult.Cancel;
				this.btnCancelTest.Location=new  Point(197,53);
				this.btnCancelTest.Name="J";
				this.btnCancelTest.Size=new  Size(75,23);
				this.btnCancelTest.TabIndex=0;
				this.btnCancelTest.Text=DsnConfigForm.GetResources().GetString(DsnConfigForm.LbTestConnectionButtonKey);
				this.btnCancelTest.UseVisualStyleBackColor=true;
				this.btnCancelTest.Click+=new System.EventHandler(this.btnCancelTest_Click);
				// 
				// progressBarTest
				// 
				this.progressBarTest.Anchor=((AnchorStyles)((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right));
				this.progressBarTest.Location=new  Point(12,12);
				this.progressBarTest.MarqueeAnimationSpeed=30;
				this.progressBarTest.Name="h";
				this.progressBarTest.Size=new  Size(260,23);
				this.progressBarTest.Style=System.Windows.Forms.ProgressBarStyle.Marquee;
				this.progressBarTest.TabIndex=1;
				// 
				// lbTestConnectionTip
				// 
				this.lbTestConnectionTip.AutoSize=true;
				this.lbTestConnectionTip.Location=new  Point(9,38);
				this.lbTestConnectionTip.Name="W";
				this.lbTestConnectionTip.Size=new  Size(21,13);
				this.lbTestConnectionTip.TabIndex=2;
				this.lbTestConnectionTip.Text=DsnConfigForm.GetResources().GetString(DsnConfigForm.LbTestConnectionLabelKey);
				// 
				// testConnectionDlg
				// 
				this.AcceptButton=this.btnCancelTest;
				this.AutoScaleDimensions=new SizeF(6F,13F);
				this.AutoScaleMode=AutoScaleMode.Font;
				this.ClientSize=new  Size(284,88);
				this.Controls.Add(this.lbTestConnectionTip);
				this.Controls.Add(this.progressBarTest);
				this.Controls.Add(this.btnCancelTest);
				this.FormBorderStyle=FormBorderStyle.FixedDialog;
				this.MaximizeBox=false;
				this.MinimizeBox=false;
				this.ShowIcon=false;
				this.ShowInTaskbar=false;
				this.Name="kqa";
				this.Text=DsnConfigForm.GetResources().GetString(DsnConfigForm.LbTestConnectionTitleKey);
				this.ResumeLayout(false);
				this.PerformLayout();
			}
			/// <summary>
			/// Centers the dialog on the owner with integer division. An owner at (100,100) sized
			/// 660x550 and a dialog sized 300x130 give (280,310).
			/// </summary>
			private void CenterOnOwner(Form dialog,Form owner){
				int x=owner.DesktopLocation.X+owner.Width/2-dialog.Width/2;
				int y=owner.DesktopLocation.Y+owner.Height/2-dialog.Height/2;
				Point location=new Point(x,y);
				dialog.StartPosition=FormStartPosition.Manual;
				dialog.Location=location;
			}
			/// <summary>
			/// Sets Cancel, so btTestConnection_Click aborts the worker. It then closes the dialog
			/// through Invoke.
			/// </summary>
			private void btnCancelTest_Click(object sender,EventArgs e){
				this.DialogResult=System.Windows.Forms.DialogResult.Cancel;
				this.Invoke(new System.Action(this.CloseDialog));
			}
			private void CloseDialog(){
				this.Close();
			}
		}
	}
}
