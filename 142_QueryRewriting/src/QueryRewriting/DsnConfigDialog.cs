/*
 * Runs the Windows Forms dialog that configures an ODBC data source for one driver. A caller picks
 * one of four Setup methods to record the mode and its inputs. OnLoad then creates the driver's
 * connection-string builder, fills it from a stored DSN, a template or a passed connection string,
 * and binds it to the property grid. While the dialog is open, the user edits properties, tests
 * the connection on a worker thread, and browses tables, views and queries in the metadata
 * explorer. The explorer is fed through one lazily opened shared session, and a License tab
 * handles activation. OK either writes the DSN into driver settings or builds a normalized result
 * connection string, and then lets each add-in page save; closing stores the dialog bounds and
 * closes the shared session.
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

namespace QueryRewriting {
    /// <summary>
    /// Also serves as the IDsnConfigView handed to each add-in page through Initialize, so pages
    /// can call back into the public accessors below.
    /// </summary>
    internal class DsnConfigDialog : Form, IDsnConfigView {
        private PictureBox logoPictureBox;
        private TabControl tabControl;
        private TabPage tabConnection;
        private TabPage tabLicense;
        private TabPage tabTables;
        private Label lbDsnName;
        private GroupBox groupDSN;
        private GroupBox groupConnProp;
        private GroupBox grpProductInformation;
        private GroupBox grpLicenseInformation;
        private GroupBox grpTechnicalResources;
        private TextBox txtDSN;
        private TextBox txtLicenseInfoActivation;
        private Button btOK;
        private Button btnTest;
        private Button btnReset;
        private Button btCancel;
        private Button btHelp;
        private Button btLicenseInfoBuy;
        private Button btLicenseActivate;
        private Button btTrialLicenseActivate;
        private ConnectionPropertyGrid propGridConnProps;
        private Label lbLicenseInfoProdName;
        private Label lbLicenseInfoProdVer;
        private Label lbCompanyName;
        private LinkLabel llbWebsite;
        private Label lbLicenseInfoCopyright;
        private Label lbLicenseInfoLicTypeTitle;
        private Label lbLicenseInfoLicType;
        private Label lbLicenseKey;
        private Label lbLicenseActivation;
        private LinkLabel llbProductDocumentation;
        private LinkLabel llbContactSupport;
        private Panel panelBanner;
        private Panel panelContent;
        private MetadataExplorer metadataExpReportControl;
        /// <summary>
        /// Shared session for the Tables tab and the explorer callbacks; GetSession creates it on
        /// first use and reconnects it after grid edits, and OnClosed closes it.
        /// </summary>
        private OdbcDriverSession m_xlwDbConn;
        /// <summary>
        /// Driver-specific builder created in OnLoad from DriverMetadata; it stays null when no
        /// builder type is available, and most connection features then do nothing or return empty
        /// strings.
        /// </summary>
        private DbConnectionStringBuilder m_connTokens;
        /// <summary>
        /// Set by the Setup methods and possibly filled in OnLoad from the connection string;
        /// OpenHelp and GetHelpFile replace an empty value with the product title. It is used as
        /// the registry and driver-config subkey everywhere.
        /// </summary>
        private string driverName;
        /// <summary>
        /// DSN name for the FromDsn and FromTemplate modes; LoadDriverConnectionString overwrites
        /// it when the passed connection string carries a DSN key.
        /// </summary>
        private string sODBCDSN;
        /// <summary>
        /// Holds the connection string passed to SetupFromDriver or SetupNew; OnLoad also scans it
        /// for DRIVER or DSN when no driver name was given.
        /// </summary>
        private string sDSNDriverName;
        private string dsnDisplayName;
        /// <summary>
        /// Chosen by the Setup methods; OnLoad switches on it to decide how to load, and btOK_Click
        /// switches on it to decide how to save.
        /// </summary>
        private DsnSetupMode m_Action;
        /// <summary>
        /// The value "AUTO" makes SaveDsn register both a user and a system DSN instead of one DSN
        /// with stored flags.
        /// </summary>
        private string connectionScope;
        /// <summary>
        /// Stays null until BuildResultConnectionString succeeds; GetResultConnectionString maps
        /// null to an empty string.
        /// </summary>
        private string resultConnectionString;
        /// <summary>
        /// Passed by ref into session calls and normalization so they can record error text;
        /// ResetConnection clears it before each reset.
        /// </summary>
        private string lastError;
        /// <summary>
        /// Set by HandleExportData after a successful create, then reported back to the explorer by
        /// HandleMetadataExportCreateView.
        /// </summary>
        private string createdObjectName;
        /// <summary>
        /// Set by HandleExecuteCommand before it runs, then reported back to the explorer by
        /// HandleMetadataExportCreateTable when its dialog returns OK.
        /// </summary>
        private string executedObjectName;
        /// <summary>
        /// Static cache shared by every instance and by ConnectionTestDialog; GetResources fills it
        /// on first use.
        /// </summary>
        private static ResourceManager resources;
        /// <summary>
        /// Add-in pages in load order; their connection strings are appended when saving, and
        /// btOK_Click calls Save on them in this order.
        /// </summary>
        private List<CustomDsnPage> lstDsnExts;
        /// <summary>
        /// Progress dialog for the current connection test; the worker thread closes it by setting
        /// its DialogResult.
        /// </summary>
        private ConnectionTestDialog fTestConnFm;
        /// <summary>
        /// Worker thread running RunConnectionTest; btnTest_Click aborts it when the user cancels.
        /// </summary>
        private Thread m_thTestConn;
        /// <summary>
        /// UI synchronization context captured by StartConnectionTest so the worker can run
        /// Configure on the UI thread.
        /// </summary>
        private SynchronizationContext isc;
        private IContainer components = null;
        private DsnConfigStore configStore = new DsnConfigStore();
        /// <summary>
        /// Set when the grid changes a property; GetSession(true) then drops an open connection
        /// once, so the next connect uses the edited string.
        /// </summary>
        private bool m_isConnStrModifiedByHand = false;

        /// <summary>
        /// Topic path passed to the help viewer by every help entry point in the dialog.
        /// </summary>
        private const string HelpTopic = "/html/pg_connectiono.htm";
        private const string WebsiteHost = "www.vendor.example";

        /// <summary>
        /// Wires event handlers after the designer layout is built. An exception here is shown in a
        /// message box instead of being thrown, so a failed constructor leaves a partly wired form.
        /// </summary>
        public DsnConfigDialog() {
            try {
                InitializeComponent();
                txtDSN.TextChanged += new EventHandler(this.txtDSN_TextChanged);
                btnTest.Click += new EventHandler(this.btnTest_Click);
                btnReset.Click += new EventHandler(this.btnReset_Click);
                propGridConnProps.PropertyValueChanged += new PropertyValueChangedEventHandler(propGridConnProps_PropertyValueChanged);
                tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);
                btOK.Click += new EventHandler(this.btOK_Click);
                btCancel.Click += new EventHandler(this.btCancel_Click);
                btHelp.Click += new EventHandler(this.btHelp_Click);
                llbWebsite.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llbWebsite_LinkClicked);
                llbProductDocumentation.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llbProductDocumentation_LinkClicked);
                llbContactSupport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llbContactSupport_LinkClicked);
                HelpButton = true;
                HelpButtonClicked += new CancelEventHandler(OnHelpButtonClick);
                this.HelpRequested += new HelpEventHandler(this.OnHelp);
                // This runs after InitializeComponent sets CenterParent, so it replaces that
                // setting; OnLoad may still move the form to saved bounds.
                this.StartPosition = FormStartPosition.CenterScreen;
                // Created here so LoadCustomPages, WriteDsnValues and btOK_Click can iterate it
                // even when no add-in is found.
                this.lstDsnExts = new List<CustomDsnPage>();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Routes each explorer request type to the handler in this class that serves it through
        /// the shared session. OnLoad calls it before the Tables tab can be shown.
        /// </summary>
        private void HookMetadataExplorer() {
            metadataExpReportControl.TablesRequested(new TablesHandler(HandleMetadataExportObtainTables));
            metadataExpReportControl.ColumnsRequested(new ColumnsHandler(HandleMetadataExportObtainColumns));
            metadataExpReportControl.ViewsRequested(new ViewsHandler(this.HandleMetadataExportObtainViews));
            metadataExpReportControl.ViewColumnsRequested(new ViewColumnsHandler(this.HandleMetadataExportObtainViewColumns));
            metadataExpReportControl.ViewCreateRequested(new ViewCreateHandler(this.HandleMetadataExportCreateView));
            metadataExpReportControl.TableCreateRequested(new TableCreateHandler(this.HandleMetadataExportCreateTable));
            metadataExpReportControl.QueryRequested(new QueryHandler(this.HandleMetadataExportQuery));
            metadataExpReportControl.DescriptionRequested(new DescriptionHandler(SQLForDBViewExport));
        }

        /// <summary>
        /// Each probe connects through GetSession(true), so this may open the shared session. When
        /// local storage is unavailable, the copy option is unchecked as well as disabled, so an
        /// earlier checked state does not stay in effect.
        /// </summary>
        private void UpdateExplorerOptions() {
            if (HasFunctions()) {
                metadataExpReportControl.GetOptions().ProceduresEnabled = true;
            } else {
                metadataExpReportControl.GetOptions().ProceduresEnabled = false;
            }
            if (HasLocalStorage()) {
                metadataExpReportControl.GetOptions().CopyToLocalEnabled = true;
            } else {
                metadataExpReportControl.GetOptions().CopyToLocalChecked = false;
                metadataExpReportControl.GetOptions().CopyToLocalEnabled = false;
            }
        }

        /// <summary>
        /// Disposes the designer container only when disposing is true; controls themselves go
        /// through the base Form disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the static layout. tabLicense is created but not placed in the tab control here;
        /// LoadCustomPages adds it unless the driver is OEM. The explorer is attached to the Tables
        /// tab only when that tab is first selected.
        /// </summary>
        private void InitializeComponent() {
            logoPictureBox = new PictureBox();
            tabControl = new TabControl();
            tabConnection = new TabPage();
            tabLicense = new TabPage();
            propGridConnProps = new ConnectionPropertyGrid();
            btnTest = new Button();
            btnReset = new Button();
            txtDSN = new TextBox();
            txtLicenseInfoActivation = new TextBox();
            lbDsnName = new Label();
            groupDSN = new GroupBox();
            groupConnProp = new GroupBox();
            grpProductInformation = new GroupBox();
            grpLicenseInformation = new GroupBox();
            grpTechnicalResources = new GroupBox();
            tabTables = new TabPage();
            lbLicenseInfoProdName = new Label();
            lbLicenseInfoProdVer = new Label();
            lbCompanyName = new Label();
            llbWebsite = new LinkLabel();
            lbLicenseInfoCopyright = new Label();
            lbLicenseInfoLicTypeTitle = new Label();
            lbLicenseInfoLicType = new Label();
            lbLicenseKey = new Label();
            lbLicenseActivation = new Label();
            llbProductDocumentation = new LinkLabel();
            llbContactSupport = new LinkLabel();
            btOK = new Button();
            btHelp = new Button();
            btCancel = new Button();
            btLicenseInfoBuy = new Button();
            btLicenseActivate = new Button();
            btTrialLicenseActivate = new Button();
            metadataExpReportControl = new MetadataExplorer();
            panelBanner = new Panel();
            panelContent = new Panel();
            tabControl.SuspendLayout();
            tabConnection.SuspendLayout();
            tabLicense.SuspendLayout();
            grpProductInformation.SuspendLayout();
            grpLicenseInformation.SuspendLayout();
            grpTechnicalResources.SuspendLayout();
            tabTables.SuspendLayout();
            panelBanner.SuspendLayout();
            panelContent.SuspendLayout();
            this.SuspendLayout();
            // panelBanner
            panelBanner.Dock = DockStyle.Top;
            panelBanner.Location = new Point(0, 0);
            panelBanner.Margin = new Padding(0);
            panelBanner.Name = "panelBanner";
            panelBanner.Size = new Size(650, 64);
            panelBanner.BackColor = Color.Transparent;
            panelBanner.BackgroundImage = (Bitmap)GetResources().GetObject("odbc_dsn_bg.png");
            panelBanner.BackgroundImageLayout = ImageLayout.Stretch;
            panelBanner.TabIndex = 0;
            // panelContent
            panelContent.Dock = DockStyle.Fill;
            panelContent.Location = new Point(0, 64);
            panelContent.Margin = new Padding(0);
            panelContent.Name = "panelContent";
            panelContent.Size = new Size(650, 409);
            panelContent.TabIndex = 1;
            // logoPictureBox
            logoPictureBox.Location = new Point(0, 0);
            logoPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            logoPictureBox.Size = new Size(128, 64);
            logoPictureBox.BackColor = Color.Transparent;
            logoPictureBox.BackgroundImageLayout = ImageLayout.None;
            logoPictureBox.Image = (Bitmap)GetResources().GetObject("odbc_dsn_logo.png");
            logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // tabControl
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Location = new Point(12, 12);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(626, 354);
            tabControl.TabIndex = 0;
            // tabConnection
            tabConnection.BackColor = Color.Transparent;
            tabConnection.Controls.Add(groupDSN);
            tabConnection.Controls.Add(groupConnProp);
            tabConnection.Location = new Point(4, 22);
            tabConnection.Name = "tabConnection";
            tabConnection.Padding = new Padding(3);
            tabConnection.Size = new Size(618, 392);
            tabConnection.TabIndex = 1;
            tabConnection.Text = GetResources().GetString(TabConnectionText);
            tabConnection.UseVisualStyleBackColor = true;
            // tabLicense
            tabLicense.BackColor = Color.Transparent;
            tabLicense.Controls.Add(grpProductInformation);
            tabLicense.Controls.Add(grpLicenseInformation);
            tabLicense.Controls.Add(grpTechnicalResources);
            tabLicense.Location = new Point(4, 22);
            tabLicense.Name = "tabLicense";
            tabLicense.Padding = new Padding(3);
            tabLicense.Size = new Size(618, 392);
            tabLicense.TabIndex = 1;
            tabLicense.Text = GetResources().GetString(TabLicenseText);
            tabLicense.UseVisualStyleBackColor = true;
            // groupDSN
            groupDSN.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupDSN.Controls.Add(lbDsnName);
            groupDSN.Controls.Add(txtDSN);
            groupDSN.Controls.Add(btnTest);
            groupDSN.Controls.Add(btnReset);
            groupDSN.Location = new Point(6, 10);
            groupDSN.Name = "groupDSN";
            groupDSN.Size = new Size(606, 58);
            groupDSN.TabIndex = 23;
            groupDSN.TabStop = false;
            groupDSN.Text = GetResources().GetString(GroupDsnText);
            // groupConnProp
            groupConnProp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupConnProp.Controls.Add(propGridConnProps);
            groupConnProp.Location = new Point(6, 74);
            groupConnProp.Name = "groupConnProp";
            groupConnProp.Size = new Size(606, 312);
            groupConnProp.TabIndex = 24;
            groupConnProp.TabStop = false;
            groupConnProp.Text = GetResources().GetString(GroupConnPropText);
            // grpProductInformation
            grpProductInformation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpProductInformation.Controls.Add(lbLicenseInfoProdName);
            grpProductInformation.Controls.Add(lbLicenseInfoProdVer);
            grpProductInformation.Controls.Add(lbCompanyName);
            grpProductInformation.Controls.Add(llbWebsite);
            grpProductInformation.Controls.Add(lbLicenseInfoCopyright);
            grpProductInformation.Location = new Point(10, 10);
            grpProductInformation.Name = "grpProductInformation";
            grpProductInformation.Size = new Size(595, 110);
            grpProductInformation.Text = GetResources().GetString(GroupProductInfoText);
            // grpLicenseInformation
            grpLicenseInformation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpLicenseInformation.Controls.Add(lbLicenseInfoLicTypeTitle);
            grpLicenseInformation.Controls.Add(lbLicenseInfoLicType);
            grpLicenseInformation.Controls.Add(btLicenseInfoBuy);
            grpLicenseInformation.Controls.Add(lbLicenseActivation);
            grpLicenseInformation.Controls.Add(txtLicenseInfoActivation);
            grpLicenseInformation.Controls.Add(btLicenseActivate);
            grpLicenseInformation.Controls.Add(btTrialLicenseActivate);
            grpLicenseInformation.Controls.Add(lbLicenseKey);
            grpLicenseInformation.Location = new Point(10, 131);
            grpLicenseInformation.Name = "grpLicenseInformation";
            grpLicenseInformation.Size = new Size(595, 100);
            grpLicenseInformation.Text = GetResources().GetString(GroupLicenseInfoText);
            // grpTechnicalResources
            grpTechnicalResources.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpTechnicalResources.Controls.Add(llbProductDocumentation);
            grpTechnicalResources.Controls.Add(llbContactSupport);
            grpTechnicalResources.Location = new Point(10, 242);
            grpTechnicalResources.Name = "grpTechnicalResources";
            grpTechnicalResources.Size = new Size(595, 100);
            grpTechnicalResources.Text = GetResources().GetString(GroupTechResourcesText);
            // propGridConnProps
            propGridConnProps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            propGridConnProps.BackColor = SystemColors.Window;
            propGridConnProps.Location = new Point(12, 26);
            propGridConnProps.Name = "propGridConnProps";
            propGridConnProps.Size = new Size(585, 275);
            propGridConnProps.TabIndex = 5;
            // btnTest
            btnTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnTest.Location = new Point(370, 20);
            btnTest.Margin = new Padding(3, 3, 6, 3);
            btnTest.Name = "btnTest";
            btnTest.Size = new Size(110, 22);
            btnTest.TabIndex = 4;
            btnTest.Text = GetResources().GetString(TestConnectionText);
            btnTest.UseVisualStyleBackColor = true;
            // btnReset
            btnReset.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnReset.Location = new Point(488, 20);
            btnReset.Margin = new Padding(3, 3, 6, 3);
            btnReset.Name = "btnReset";
            btnReset.Size = new Size(110, 22);
            btnReset.TabIndex = 4;
            btnReset.Text = GetResources().GetString(ResetText);
            btnReset.UseVisualStyleBackColor = true;
            // txtDSN
            txtDSN.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtDSN.Location = new Point(116, 21);
            txtDSN.Name = "txtDSN";
            txtDSN.Size = new Size(245, 23);
            // txtLicenseInfoActivation
            txtLicenseInfoActivation.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            txtLicenseInfoActivation.Location = new Point(79, 51);
            txtLicenseInfoActivation.Name = "txtLicenseInfoActivation";
            txtLicenseInfoActivation.Size = new Size(276, 20);
            // lbDsnName
            lbDsnName.AutoSize = true;
            lbDsnName.Location = new Point(9, 24);
            lbDsnName.Margin = new Padding(3, 3, 3, 0);
            lbDsnName.Name = "lbDsnName";
            lbDsnName.Size = new Size(101, 13);
            lbDsnName.TabIndex = 2;
            lbDsnName.Text = GetResources().GetString(TitleLabel1Text);
            // metadataExpReportControl
            metadataExpReportControl.Dock = DockStyle.Fill;
            metadataExpReportControl.Location = new Point(0, 0);
            metadataExpReportControl.Name = "metadataExporerControl";
            metadataExpReportControl.Size = new Size(613, 400);
            metadataExpReportControl.TabIndex = 5;
            // tabTables
            tabTables.BackColor = Color.Transparent;
            tabTables.Location = new Point(4, 22);
            tabTables.Name = "tabTables";
            tabTables.Padding = new Padding(3);
            tabTables.Size = new Size(618, 392);
            tabTables.TabIndex = 1;
            tabTables.Text = GetResources().GetString(TabTablesText);
            tabTables.UseVisualStyleBackColor = true;
            // lbLicenseInfoProdName
            lbLicenseInfoProdName.AutoSize = true;
            lbLicenseInfoProdName.Font = new Font(lbLicenseInfoProdName.Font, FontStyle.Bold);
            lbLicenseInfoProdName.Location = new Point(16, 26);
            lbLicenseInfoProdName.Name = "lbLicenseInfoProdName";
            lbLicenseInfoProdName.Size = new Size(181, 13);
            lbLicenseInfoProdName.Text = "";
            // lbLicenseInfoProdVer
            lbLicenseInfoProdVer.AutoSize = true;
            lbLicenseInfoProdVer.Location = new Point(16, 44);
            lbLicenseInfoProdVer.Name = "lbLicenseInfoProdVer";
            lbLicenseInfoProdVer.Size = new Size(93, 13);
            lbLicenseInfoProdVer.Text = "";
            // lbCompanyName
            lbCompanyName.AutoSize = true;
            lbCompanyName.Location = new Point(16, 62);
            lbCompanyName.Name = "lbCompanyName";
            lbCompanyName.Size = new Size(109, 13);
            lbCompanyName.Text = "";
            // llbWebsite
            llbWebsite.AutoSize = true;
            llbWebsite.Location = new Point(131, 62);
            llbWebsite.Name = "llbWebsite";
            llbWebsite.Size = new Size(84, 13);
            llbWebsite.Text = "";
            // lbLicenseInfoCopyright
            lbLicenseInfoCopyright.AutoSize = true;
            lbLicenseInfoCopyright.Location = new Point(16, 80);
            lbLicenseInfoCopyright.Name = "lbLicenseInfoCopyright";
            lbLicenseInfoCopyright.Size = new Size(93, 13);
            lbLicenseInfoCopyright.Text = GetResources().GetString(CopyrightText);
            // lbLicenseInfoLicTypeTitle
            lbLicenseInfoLicTypeTitle.AutoSize = true;
            lbLicenseInfoLicTypeTitle.Location = new Point(16, 26);
            lbLicenseInfoLicTypeTitle.Name = "lbLicenseInfoLicTypeTitle";
            lbLicenseInfoLicTypeTitle.Size = new Size(47, 13);
            lbLicenseInfoLicTypeTitle.Text = GetResources().GetString(LicenseTypeTitleText);
            // lbLicenseInfoLicType
            lbLicenseInfoLicType.AutoSize = true;
            lbLicenseInfoLicType.Location = new Point(76, 26);
            lbLicenseInfoLicType.Size = new Size(279, 13);
            lbLicenseInfoLicType.Name = "lbLicenseInfoLicType";
            // lbLicenseKey
            lbLicenseKey.AutoSize = true;
            lbLicenseKey.Location = new Point(16, 76);
            lbLicenseKey.Name = "lbLicenseKey";
            lbLicenseKey.Size = new Size(102, 13);
            // lbLicenseActivation
            lbLicenseActivation.AutoSize = true;
            lbLicenseActivation.Location = new Point(16, 54);
            lbLicenseActivation.Name = "lbLicenseActivation";
            lbLicenseActivation.Size = new Size(57, 13);
            lbLicenseActivation.TabIndex = 5;
            lbLicenseActivation.Text = GetResources().GetString(LicenseActivationText);
            // llbProductDocumentation
            llbProductDocumentation.AutoSize = true;
            llbProductDocumentation.Location = new Point(16, 26);
            llbProductDocumentation.Name = "llbProductDocumentation";
            llbProductDocumentation.Size = new Size(119, 13);
            llbProductDocumentation.Text = GetResources().GetString(ProductDocumentationText);
            // llbContactSupport
            llbContactSupport.AutoSize = true;
            llbContactSupport.Location = new Point(16, 44);
            llbContactSupport.Name = "llbContactSupport";
            llbContactSupport.Size = new Size(84, 13);
            llbContactSupport.Text = GetResources().GetString(ContactSupportText);
            // btOK
            btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btOK.DialogResult = DialogResult.OK;
            btOK.Location = new Point(396, 373);
            btOK.Margin = new Padding(3, 3, 6, 3);
            btOK.Name = "btOK";
            btOK.Size = new Size(76, 24);
            btOK.TabIndex = 5;
            btOK.Text = GetResources().GetString(OkText);
            btOK.UseVisualStyleBackColor = true;
            // btHelp
            btHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btHelp.Location = new Point(562, 373);
            btHelp.Margin = new Padding(3, 3, 6, 3);
            btHelp.Name = "btHelp";
            btHelp.Size = new Size(76, 24);
            btHelp.TabIndex = 7;
            btHelp.Text = GetResources().GetString(HelpText);
            btHelp.UseVisualStyleBackColor = true;
            // btCancel
            btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new Point(479, 373);
            btCancel.Margin = new Padding(3, 3, 6, 3);
            btCancel.Name = "btCancel";
            btCancel.Size = new Size(76, 24);
            btCancel.TabIndex = 6;
            btCancel.Text = GetResources().GetString(CancelText);
            btCancel.UseVisualStyleBackColor = true;
            // btLicenseInfoBuy
            btLicenseInfoBuy.Location = new Point(361, 21);
            btLicenseInfoBuy.Name = "btLicenseInfoBuy";
            btLicenseInfoBuy.Size = new Size(90, 23);
            btLicenseInfoBuy.Text = GetResources().GetString(BuyLicenseText);
            btLicenseInfoBuy.UseVisualStyleBackColor = true;
            // btLicenseActivate
            btLicenseActivate.Location = new Point(361, 49);
            btLicenseActivate.Name = "btLicenseActivate";
            btLicenseActivate.Size = new Size(90, 23);
            btLicenseActivate.Text = GetResources().GetString(ActivateLicenseText);
            btLicenseActivate.UseVisualStyleBackColor = true;
            // btTrialLicenseActivate
            btTrialLicenseActivate.Location = new Point(453, 49);
            btTrialLicenseActivate.Name = "btTrialLicenseActivate";
            btTrialLicenseActivate.Size = new Size(90, 23);
            btTrialLicenseActivate.Text = GetResources().GetString(TrialLicenseText);
            btTrialLicenseActivate.UseVisualStyleBackColor = true;
            // DsnConfigDialog
            AcceptButton = btOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btCancel;
            ClientSize = new Size(554, 511);
            tabControl.Controls.Add(tabConnection);
            tabControl.Controls.Add(tabTables);
            panelBanner.Controls.Add(logoPictureBox);
            panelContent.Controls.Add(tabControl);
            panelContent.Controls.Add(btOK);
            panelContent.Controls.Add(btHelp);
            panelContent.Controls.Add(btCancel);
            this.Controls.Add(panelContent);
            this.Controls.Add(panelBanner);
            this.MinimumSize = new Size(660, 550);
            this.Name = "DsnConfigDialog";
            ShowIcon = false;
            ShowInTaskbar = true;
            StartPosition = FormStartPosition.CenterParent;
            tabControl.ResumeLayout(false);
            panelBanner.ResumeLayout(false);
            panelContent.ResumeLayout(false);
            tabConnection.ResumeLayout(false);
            tabConnection.PerformLayout();
            tabLicense.ResumeLayout(false);
            tabLicense.PerformLayout();
            tabTables.ResumeLayout(false);
            tabTables.PerformLayout();
            grpProductInformation.ResumeLayout(false);
            grpProductInformation.PerformLayout();
            grpLicenseInformation.ResumeLayout(false);
            grpLicenseInformation.PerformLayout();
            grpTechnicalResources.ResumeLayout(false);
            grpTechnicalResources.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the driver name, not the text typed in the DSN box; RunConnectionTest passes
        /// both to Configure as separate arguments.
        /// </summary>
        public string DsnName() {
            var result = this.driverName;
            return result;
        }

        /// <summary>
        /// Creates the DSNConfigDlg resource manager from this assembly on first call and reuses it
        /// on later calls.
        /// </summary>
        internal static ResourceManager GetResources() {
            if (object.ReferenceEquals(DsnConfigDialog.resources, null)) {
                ResourceManager temp = new ResourceManager("DSNConfigDlg", typeof(DsnConfigDialog).Assembly);
                DsnConfigDialog.resources = temp;
            }
            return DsnConfigDialog.resources;
        }

        /// <summary>
        /// Null or empty input is returned as is. Otherwise the helper resolves the value with the
        /// given key, and the original value is kept when it cannot resolve. WriteDsnValues and
        /// BuildResultConnectionString call it for secret properties, passing the encryption key.
        /// </summary>
        public string ResolveConfigValue(string value, string key) {
            if (string.IsNullOrEmpty(value)) {
                return value;
            }

            string resolved;
            if (ConnectionStringHelper.TryResolve(value, key, out resolved)) {
                return resolved;
            }

            return value;
        }

        /// <summary>
        /// Same shape as ResolveConfigValue, without a key. LoadDsn and LoadTemplateDsn call it for
        /// stored values that the helper marks as protected, so the grid shows the unprotected
        /// text.
        /// </summary>
        public string ResolveProtectedValue(string value) {
            if (string.IsNullOrEmpty(value)) {
                return value;
            }

            string unprotected;
            if (ConnectionStringHelper.TryUnprotect(value, out unprotected)) {
                return unprotected;
            }

            return value;
        }

        /// <summary>
        /// Returns the DSN name as currently typed; sessions opened by this dialog use it as their
        /// data source name.
        /// </summary>
        public string DsnNameText() {
            var result = this.txtDSN.Text;
            return result;
        }

        public string ConnectionScope() {
            var result = this.connectionScope;
            return result;
        }

        public void SetConnectionScope(string scope) {
            this.connectionScope = scope;
        }

        /// <summary>
        /// Returns empty when no builder exists; otherwise normalizes the builder's current string,
        /// which may record error text in lastError.
        /// </summary>
        public string GetConnectionString() {
            return m_connTokens == null ? string.Empty : OdbcDriverSession.NormalizeConnectionString(m_connTokens.ConnectionString, this.lastError);
        }

        public string GetResultConnectionString() {
            return resultConnectionString == null ? string.Empty : resultConnectionString;
        }

        /// <summary>
        /// Each Setup method must be called before the form loads, because OnLoad reads the mode
        /// and fields they set. Here the second argument is a DSN name.
        /// </summary>
        public void SetupFromDsn(string driver, string dsn) {
            m_Action = DsnSetupMode.FromDsn;
            driverName = driver;
            this.sODBCDSN = dsn;
        }

        /// <summary>
        /// The second argument is a full connection string; in this mode OnLoad also re-enables the
        /// DSN name box.
        /// </summary>
        public void SetupFromDriver(string driver, string connectionString) {
            m_Action = DsnSetupMode.FromDriver;
            driverName = driver;
            this.sDSNDriverName = connectionString;
        }

        /// <summary>
        /// Like SetupFromDriver, but the DSN name box stays disabled and OK later builds a result
        /// string instead of registering a DSN.
        /// </summary>
        public void SetupNew(string driver, string connectionString) {
            m_Action = DsnSetupMode.New;
            driverName = driver;
            this.sDSNDriverName = connectionString;
        }

        /// <summary>
        /// The DSN names a template section; displayName is shown in the disabled DSN box and is
        /// not used as a lookup key.
        /// </summary>
        public void SetupFromTemplate(string driver, string dsn, string displayName) {
            m_Action = DsnSetupMode.FromTemplate;
            driverName = driver;
            this.sODBCDSN = dsn;
            dsnDisplayName = displayName;
        }

        /// <summary>
        /// Runs the load sequence: attach the explorer, build and fill the builder for the chosen
        /// mode, resolve the driver name and title, bind the grid, load add-in and license tabs,
        /// then restore saved bounds.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            // Captured before GetHelpFile runs, because that call replaces an empty driverName
            // with the product title; the resolution step below must test the caller's original
            // value.
            string initialDriverName = driverName;
            if (string.IsNullOrEmpty(GetHelpFile()) && this.Controls.IndexOf(btHelp) > -1) {
                this.Controls.Remove(btHelp);
                int offset = 83;
                this.btOK.Location += new Size(offset, 0);
                this.btCancel.Location += new Size(offset, 0);
            }

            // Reading Handle forces the native window to exist before the native show call and
            // base.OnLoad run.
            NativeWindowMethods.ShowWindow(this.Handle, 0x04);
            base.OnLoad(e);

            // Handlers are registered on every load, so loading the same instance twice would
            // register them twice.
            this.HookMetadataExplorer();

            // When the driver provides no builder type, everything up to LoadCustomPages is
            // skipped and m_connTokens stays null.
            Type connectionType = DriverMetadata.ConnectionStringBuilderType;
            if (connectionType != null) {
                this.m_connTokens = Activator.CreateInstance(connectionType) as DbConnectionStringBuilder;
                // Hides the raw ConnectionString property so the grid lists only the individual
                // connection properties.
                this.m_connTokens.BrowsableConnectionString = false;
                this.propGridConnProps.SetSourceName(this.LoadHierarchyData());

                // New and FromDriver load from the passed connection string. FromDsn and
                // FromTemplate read stored values, and OK is enabled only if the DSN box ends up
                // non-empty.
                switch (this.m_Action) {
                    case DsnSetupMode.New:
                        this.LoadDriverConnectionString(sDSNDriverName);
                        this.btOK.Enabled = true;
                        break;
                    case DsnSetupMode.FromDriver:
                        this.LoadDriverConnectionString(sDSNDriverName);
                        txtDSN.Enabled = true;
                        this.btOK.Enabled = true;
                        break;
                    case DsnSetupMode.FromDsn:
                        this.LoadDsn(sODBCDSN);
                        this.btOK.Enabled = !string.IsNullOrEmpty(this.txtDSN.Text);
                        break;
                    case DsnSetupMode.FromTemplate:
                        this.LoadTemplateDsn(sODBCDSN);
                        this.btOK.Enabled = !string.IsNullOrEmpty(this.txtDSN.Text);
                        break;
                }

                // Resolution runs only when the caller gave no driver name. It tries the DRIVER or
                // DSN key of the passed string first, then falls back to the DSN field. For
                // example, sODBCDSN "Sales" becomes "DSN=Sales", which is looked up in the data
                // sources section.
                if (m_Action == DsnSetupMode.New || m_Action == DsnSetupMode.FromDriver || m_Action == DsnSetupMode.FromDsn) {
                    if (string.IsNullOrEmpty(initialDriverName)) {
                        string resolvedDriver = ResolveDriverName(sDSNDriverName);
                        if (string.IsNullOrEmpty(resolvedDriver) && !string.IsNullOrEmpty(this.sODBCDSN)) {
                            resolvedDriver = ResolveDriverName("DSN=" + this.sODBCDSN);
                        }
                        if (!string.IsNullOrEmpty(resolvedDriver)) {
                            driverName = resolvedDriver;
                        }
                    }
                }

                // Title is the driver name followed by the resource title text; an unresolved
                // driver name leaves a leading space.
                this.Text = driverName + " " + DsnConfigDialog.GetResources().GetString(DialogTitleText);
                // When a connection string is present but has no remote connector location, a
                // default subfolder of the driver's install directory is filled in. Any exception
                // from the keyed access is swallowed, so a builder without that key is left
                // unchanged.
                if (this.m_connTokens != null && !string.IsNullOrEmpty(this.m_connTokens.ConnectionString)) {
                    try {
                        string orLocation = this.m_connTokens["Remote Connector Location"] as string;
                        if (string.IsNullOrEmpty(orLocation)) {
                            string installDir = GetInstallDir(driverName);
                            if (!string.IsNullOrEmpty(installDir)) {
                                this.m_connTokens["Remote Connector Location"] = Path.Combine(installDir, "QuickBooksRemoteConnector\\4.0");
                            }
                        }
                    } catch {
                    }
                }

                // Binds after all loading and defaulting, so the grid shows the final values;
                // trial builds hide the basic view.
                ConnectionStringExtensions.BindConnectionString(this.propGridConnProps, this.m_connTokens);
                this.propGridConnProps.SetBasicViewHidden(DriverMetadata.IsTrialBuild);
            }

            // Runs even when no builder exists, so the license tab and banner state are always set
            // up here.
            this.LoadCustomPages();
            try {
                // Saved bounds are stored as "x,y,w,h". The location is clamped so the saved size
                // fits on the current screen. For example, on a 1920x1080 screen, saved
                // 1800,50,660,550 gives a maximum X of 1260, so the form opens at 1260,50. Any
                // failure keeps the default placement.
                int[] position = ReadDialogPosition(driverName, "DSNDialogPositions");
                if (position != null && position.Length == 4) {
                    Size dialogSize = new Size(position[2], position[3]);
                    Point location = new Point(position[0], position[1]);
                    Rectangle ScreenBounds = Screen.FromControl(this).Bounds;
                    Point minimumLocation = new Point(0, 0);
                    Point maxLocation = new Point(ScreenBounds.Width - dialogSize.Width, ScreenBounds.Height - dialogSize.Height);
                    location.X = Math.Max(location.X, minimumLocation.X);
                    location.X = Math.Min(location.X, maxLocation.X);
                    location.Y = Math.Max(location.Y, minimumLocation.Y);
                    location.Y = Math.Min(location.Y, maxLocation.Y);

                    this.Location = location;
                    this.Size = dialogSize;
                }
            } catch { }
        }

        /// <summary>
        /// Stores the final bounds in the same comma format that ReadDialogPosition parses. Both
        /// steps ignore errors so closing cannot fail, and the shared session is closed last.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            try {
                setRegVal(driverName, "DSNDialogPositions", string.Format("{0},{1},{2},{3}", this.Left, this.Top, this.Width, this.Height));
            } catch { }

            try {
                if (this.m_xlwDbConn != null)
                    this.m_xlwDbConn.Close();
            } catch { }

            base.OnClosed(e);
        }

        /// <summary>
        /// Looks under the native software key first and then the Wow6432Node key. It returns null
        /// when neither key exists, InstallDir is missing or not a string, or the registry throws.
        /// </summary>
        private static string GetInstallDir(string driver) {
            var localMachine = Registry.LocalMachine;
            try {
                var key = localMachine.OpenSubKey("SOFTWARE\\" + DriverMetadata.VendorName + "\\" + driver);

                if (null == key) {
                    key = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + DriverMetadata.VendorName + "\\" + driver);
                }

                if (null != key) {
                    return key.GetValue("InstallDir") as string;
                }
            } catch { }

            return null;
        }

        /// <summary>
        /// Opens the driver key for writing under LocalMachine, native path first. When neither key
        /// opens or the write throws, the value is silently not stored.
        /// </summary>
        private static void setRegVal(string driver, string sKey, string sVal) {
            var localMachine = Registry.LocalMachine;
            try {
                var key = localMachine.OpenSubKey("SOFTWARE\\" + DriverMetadata.VendorName + "\\" + driver, true);

                if (null == key) {
                    key = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + DriverMetadata.VendorName + "\\" + driver, true);
                }

                if (null != key) {
                    key.SetValue(sKey, sVal);
                }
            } catch { }
        }

        /// <summary>
        /// Read-only counterpart of setRegVal with the same key search order. It returns null on a
        /// missing key, a missing value or any error; a non-string value makes the cast throw,
        /// which is swallowed to null.
        /// </summary>
        private static string getRegVal(string driver, string sKey) {
            var localMachine = Registry.LocalMachine;
            try {
                var key = localMachine.OpenSubKey("SOFTWARE\\" + DriverMetadata.VendorName + "\\" + driver, false);

                if (null == key) {
                    key = localMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + DriverMetadata.VendorName + "\\" + driver, false);
                }

                if (null != key) {
                    return (string)key.GetValue(sKey, null);
                }
            } catch { }

            return null;
        }

        /// <summary>
        /// Returns null unless the stored value splits into exactly four parts; each part is
        /// trimmed and parsed, and an unparsable part becomes 0. For example, "10, 20,abc,550"
        /// yields {10,20,0,550}.
        /// </summary>
        private static int[] ReadDialogPosition(string driver, string sKey) {
            var value = getRegVal(driver, sKey);
            if (!string.IsNullOrEmpty(value)) {
                var parts = value.Split(',');
                if (parts.Length == 4) {
                    return new int[] { ImportHelpers.ParseInt(parts[0].Trim(), 0), ImportHelpers.ParseInt(parts[1].Trim(), 0), ImportHelpers.ParseInt(parts[2].Trim(), 0), ImportHelpers.ParseInt(parts[3].Trim(), 0) };
                }
            }

            return null;
        }

        /// <summary>
        /// Any close attempt while DialogResult is None is vetoed; btOK_Click relies on this to
        /// keep the form open when saving fails.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            if (this.DialogResult == DialogResult.None) {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Reads the "odbc" entry of the HierarchyData resources; the cast throws if that entry is
        /// not a string.
        /// </summary>
        private string LoadHierarchyData() {
            var hierarchyResources = new ResourceManager("HierarchyData", typeof(DsnConfigDialog).Assembly);
            var hierarchy = (string)hierarchyResources.GetObject("odbc");
            return hierarchy;
        }

        /// <summary>
        /// Only the license type is used; the day counts are filled in by the call and then
        /// ignored.
        /// </summary>
        private bool HasServerLicense() {
            int dwDaysLeft = 0;
            int expiringDays = 0;
            string licenseType = "";
            LicenseInfo.GetLicenseDetails(out licenseType, out dwDaysLeft, ref expiringDays);
            return LicenseInfo.IsServerLicense(licenseType);
        }

        /// <summary>
        /// Reads an add-in assembly path from the driver's Remoting setting and forces the file
        /// into a "4.0" folder. For example, C:\x\ext.dll becomes C:\x\4.0\ext.dll, and a path
        /// already ending in 4.0 is kept. Each non-abstract type implementing the page interface
        /// becomes a tab. Afterwards the license tab is added for non-OEM drivers, and the banner
        /// is updated.
        /// </summary>
        private void LoadCustomPages() {
            string dsnExt;
            // A positive return from ReadValue means a value was found; otherwise no add-in pages
            // are loaded.
            if (this.configStore.ReadValue(driverName, "Remoting", "", out dsnExt, DsnConfigStore.DriverSource) > 0) {
                string sPath = Path.GetDirectoryName(dsnExt);
                string sName = Path.GetFileName(dsnExt);
                if (!sPath.EndsWith("4.0")) {
                    sPath = Path.Combine(sPath, "4.0");
                }
                dsnExt = Path.Combine(sPath, sName);
                this.tabControl.SuspendLayout();
                var serverLicense = HasServerLicense();
                try {
                    var extAssembly = Assembly.LoadFile(dsnExt);
                    // The assembly is scanned only if it contains the expected entry type;
                    // otherwise no pages are added.
                    if (extAssembly.GetType("MelmeTro.ODBC.Remoting.Program") != null) {
                        int pageIndex = 0;
                        foreach (var type in extAssembly.GetTypes()) {
                            if (!type.IsAbstract && type.GetInterface("TorreDex.ICustomDSNPage") != null) {
                                try {
                                    // If the created object is not a CustomDsnPage, the next call
                                    // throws and the catch below reports it; the remaining types
                                    // are still scanned.
                                    var page = Activator.CreateInstance(type) as CustomDsnPage;

                                    TabPage tabPage = new TabPage();
                                    tabPage.BackColor = Color.Transparent;

                                    Control pageControl = page.GetControl();
                                    pageControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                                    tabPage.Location = new Point(4, 22);
                                    tabPage.Name = "custom_page_" + (pageIndex++);
                                    tabPage.Padding = new Padding(3);
                                    tabPage.Size = new Size(618, 392);
                                    tabPage.TabIndex = 1;
                                    tabPage.Text = page.GetTitle();
                                    tabPage.UseVisualStyleBackColor = true;
                                    tabPage.Controls.Add(pageControl);
                                    // Initialize runs after the page's control is placed in its
                                    // tab, so the page can use both the dialog and its hosted
                                    // control.
                                    page.Initialize(this);

                                    // Without a server license the page is still shown, but it is
                                    // disabled with a format message into which the page inserts
                                    // its own text.
                                    if (!serverLicense) {
                                        page.Disable("A server license is required to enable {0}.");
                                    }

                                    tabControl.Controls.Add(tabPage);
                                    this.lstDsnExts.Add(page);
                                } catch {
                                    MessageBox.Show("An add-in page can't be loaded.", "ODBC " + DsnConfigDialog.GetResources().GetString(DialogTitleText));
                                }
                            }
                        }
                    }
                } catch { }
                this.tabControl.ResumeLayout();
            }

            if (!IsOem(driverName)) {
                // Adding the license tab, refreshing its text and wiring its buttons happen
                // together, so OEM drivers get neither the tab nor the handlers.
                this.tabControl.Controls.Add(this.tabLicense);

                UpdateLicenseInfo();
                this.btLicenseInfoBuy.Click += new EventHandler(this.btLicenseInfoBuy_Click);
                this.btLicenseActivate.Click += new EventHandler(this.btLicenseActivate_Click);
                this.btTrialLicenseActivate.Click += new EventHandler(btTrialLicenseActivate_Click);
            }

            UpdateBanner();
        }

        /// <summary>
        /// Keeps OK usable only while a DSN name is present; this also fires when the load methods
        /// set the box text.
        /// </summary>
        private void txtDSN_TextChanged(object sender, EventArgs e) {
            this.btOK.Enabled = !string.IsNullOrEmpty(this.txtDSN.Text);
        }

        /// <summary>
        /// Runs the test on a worker thread while a modal progress dialog blocks this handler. The
        /// worker closes the dialog with OK after storing the result in state; Cancel aborts the
        /// worker. When no message was produced, for example because no builder exists, the generic
        /// invalid-configuration text is shown.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e) {
            string sMessage = string.Empty;
            bool bConnectionResult = false;

            if (this.m_connTokens != null) {
                this.btnTest.Enabled = false;
                Cursor = Cursors.WaitCursor;
                try {
                    if (this.m_connTokens.ConnectionString != null) {
                        fTestConnFm = new ConnectionTestDialog(this);
                        ConnectionTestResult state = new ConnectionTestResult();
                        StartConnectionTest(state);
                        // ShowDialog returns only after the worker sets OK or the user cancels, so
                        // state is complete in the else branch.
                        if (fTestConnFm.ShowDialog() == DialogResult.Cancel) {
                            if (m_thTestConn != null && m_thTestConn.IsAlive) {
                                m_thTestConn.Abort();
                            }
                            sMessage = MessageFormatter.Format("The connection test was canceled.");
                        } else {
                            bConnectionResult = state.Succeeded();
                            if (bConnectionResult) {
                                sMessage = MessageFormatter.Format("The connection test was successful.");
                            } else {
                                sMessage = string.IsNullOrEmpty(state.ErrorMessage()) ? MessageFormatter.Format("Cannot connect to the server: invalid configuration.") : state.ErrorMessage();
                            }
                        }
                    }
                } finally {
                    Cursor = Cursors.Default;
                    btnTest.Enabled = true;
                }
            }

            if (string.IsNullOrEmpty(sMessage)) {
                sMessage = MessageFormatter.Format("Cannot connect to the server: invalid configuration.");
            }
            MessageBox.Show(sMessage, "ODBC " + DsnConfigDialog.GetResources().GetString(DialogTitleText));
        }

        /// <summary>
        /// Captures the UI context before starting, so the worker can marshal back to it. The
        /// thread runs in a single-threaded apartment.
        /// </summary>
        private void StartConnectionTest(ConnectionTestResult state) {
            isc = SynchronizationContext.Current;

            m_thTestConn = new Thread(RunConnectionTest);
            m_thTestConn.SetApartmentState(ApartmentState.STA);
            m_thTestConn.Start(state);
        }

        /// <summary>
        /// Configure runs synchronously on the UI thread through Send because it reads the text box
        /// and builder. Only TestConnection runs on the worker. Without a captured context, success
        /// stays false with an empty message, and the caller shows the generic failure text.
        /// </summary>
        private void RunConnectionTest(object param) {
            SynchronizationContext.SetSynchronizationContext(isc);

            string errorMessage = "";
            bool success = false;
            ConnectionTestResult state = (ConnectionTestResult)param;

            var xlw = new OdbcDriverSession(null);
            try {
                if (SynchronizationContext.Current != null) {
                    SynchronizationContext.Current.Send(new SendOrPostCallback((o) => {
                        xlw.Configure(this.DsnName(), this.DsnNameText(), this.m_connTokens.ConnectionString);
                    }), null);
                    success = xlw.TestConnection(out errorMessage);
                }

                state.SetSucceeded(success);
                state.SetErrorMessage(errorMessage);
                // Setting the progress dialog's result here is what ends its modal loop and
                // returns control to btnTest_Click.
                fTestConnFm.DialogResult = DialogResult.OK;
            } catch (ThreadAbortException) {
                if (xlw != null) {
                    try {
                        xlw.Cancel();
                    } catch { }
                }
            } catch (Exception ex) {
                state.SetSucceeded(false);
                state.SetErrorMessage(ex.Message);
                fTestConnFm.DialogResult = DialogResult.OK;
            } finally {
                // The temporary session is disconnected on every path, including abort and
                // failure.
                if (xlw != null) {
                    xlw.Disconnect();
                }
            }
        }

        /// <summary>
        /// Resets through ResetConnection and shows either the success text or the returned error.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e) {
            string sError;
            if (this.ResetConnection(out sError)) {
                var sMessage = MessageFormatter.Format("Reset connection successful.");
                MessageBox.Show(sMessage, "ODBC " + DsnConfigDialog.GetResources().GetString(DialogTitleText));
            } else {
                MessageBox.Show(sError);
            }
        }

        /// <summary>
        /// The explorer control is attached to the Tables tab the first time that tab is shown.
        /// Every visit connects the shared session and refreshes the explorer options, which itself
        /// probes the connection.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e) {
            if (this.tabControl.SelectedTab == this.tabTables) {
                if (!this.tabTables.Controls.Contains(this.metadataExpReportControl))
                    this.tabTables.Controls.Add(this.metadataExpReportControl);

                this.GetSession(true);
                UpdateExplorerOptions();
                metadataExpReportControl.Focus();
            }
        }

        /// <summary>
        /// Marks the grid edit so the next GetSession(true) reconnects with the new values, and
        /// clears the explorer's tab tags.
        /// </summary>
        private void propGridConnProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
            m_isConnStrModifiedByHand = true;
            metadataExpReportControl.ClearTabTags();
        }

        /// <summary>
        /// Copies the event's parameters into a batch and defaults the result to failure. It runs
        /// the named command on the shared session only when a builder exists, recording the name
        /// for the create-table callback. Metadata is refreshed after a success so the explorer
        /// sees new objects.
        /// </summary>
        private void HandleExecuteCommand(object sender, DriverMessageArgs e) {
            BatchOptions parameters = new BatchOptions();
            foreach (var key in e.GetParameters().Keys) {
                parameters.Add(new ParameterDescriptor(key, e.GetParameters()[key]));
            }
            e.SetSucceeded(false);
            e.SetError(null);

            if (this.m_connTokens != null) {
                executedObjectName = e.GetName();
                string error;
                e.SetSucceeded(this.GetSession(true).ExecuteCommand(e.GetName(), parameters, out error, ref this.lastError));
                e.SetError(error);
            }
            if (e.Succeeded()) {
                this.GetSession(true).RefreshMetadata();
            }
        }

        /// <summary>
        /// Builds a replace-style statement whose target is the requested table and whose source is
        /// the parsed user query, renders it to SQL for this connection and executes it. Any
        /// exception becomes the event's error; with no connection it returns still marked as
        /// failed.
        /// </summary>
        private void HandleExportData(object sender, CreateDsnEventArgs e) {
            try {
                e.SetSucceeded(false);
                e.SetError(null);
                ConnectionCore connection = this.GetSession(true).GetConnection();
                if (connection == null) {
                    return;
                }

                DriverHandle handle = connection.GetHandle();
                SqlRequestBuilder request = new SqlRequestBuilder(handle);
                request.SetReplace(true);
                request.SetTarget(ColumnSpec2.FromName(e.GetTableName()).Build());
                request.SetSource(SqlParser.ParseQuery(e.GetQuery()).GetSource());
                QueryBuilder builder = QueryBuilder.Create(handle);
                builder.Write(request);
                string sql = builder.ToSql();
                EvdeFenStatement statement = connection.GetStatementFactory().CreateStatement(connection, 1, sql);
                statement.Execute(null);
                createdObjectName = e.GetTableName();
                e.SetSucceeded(true);
            } catch (Exception ex) {
                e.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Sets Cancel before closing so OnClosing allows the close.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnHelp(object sender, HelpEventArgs e) {
            this.OpenHelp(HelpTopic);
        }

        private void OnHelpButtonClick(object sender, CancelEventArgs e) {
            this.OpenHelp(HelpTopic);
        }

        private void btHelp_Click(object sender, EventArgs e) {
            this.OpenHelp(HelpTopic);
        }

        /// <summary>
        /// Reads the help file path from the driver config, using the product title when the driver
        /// name is empty, and opens it in the help viewer. When the path is missing or the viewer
        /// throws, a message is shown; it names the file, or uses generic text when no file name is
        /// available.
        /// </summary>
        private void OpenHelp(string topic) {
            string sHelpFile = "";
            if (string.IsNullOrEmpty(driverName)) {
                driverName = DriverMetadata.ProductTitle;
            }

            if (this.configStore.ReadValue(driverName, "Help", "", out sHelpFile, DsnConfigStore.DriverSource) > 0 && !string.IsNullOrEmpty(sHelpFile)) {
                try {
                    if (string.IsNullOrEmpty(topic)) {
                        Help.ShowHelp(this, sHelpFile);
                    } else {
                        Help.ShowHelp(this, sHelpFile, HelpNavigator.Topic, HelpTopic);
                    }
                    return;
                } catch {
                }
            }

            var sDisplayFile = Path.GetFileName(sHelpFile);
            if (string.IsNullOrEmpty(sDisplayFile)) {
                MessageBox.Show(MessageFormatter.Format("The help file cannot be opened."));
            } else {
                MessageBox.Show(MessageFormatter.Format("The help file '{0}' cannot be opened.", sDisplayFile));
            }
        }

        /// <summary>
        /// Opens the website host string through the shell.
        /// </summary>
        private void llbWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process.Start(WebsiteHost);
        }

        private void llbProductDocumentation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            this.OpenHelp(HelpTopic);
        }

        /// <summary>
        /// The support address comes from the resource table, so changing it needs no code change.
        /// </summary>
        private void llbContactSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            var supportUrl = DsnConfigDialog.GetResources().GetString(ContactSupportUrl);
            Process.Start(supportUrl);
        }

        /// <summary>
        /// The order address combines the website host with a fixed path and product code.
        /// </summary>
        private void btLicenseInfoBuy_Click(object sender, EventArgs e) {
            string orderUrl = string.Format("https://{0}/drivers/{1}/order/odbc/", WebsiteHost, "BNDK-U");
            Process.Start(orderUrl);
        }

        /// <summary>
        /// Activates a product key through a config-only session. The driver writes a license file
        /// to the temp folder, and the file is then installed by the first of three methods that
        /// works: registry import, copy to a dot-folder in the user profile, or copy beside the
        /// driver assembly. Errors from failed methods accumulate, and all three failing shows them
        /// together.
        /// </summary>
        private void btLicenseActivate_Click(object sender, EventArgs e) {
            if (ImportHelpers.IsNullOrEmpty(this.txtLicenseInfoActivation.Text)) {
                MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var tempDir = Path.GetTempPath();
            var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var driverDir = Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));

            var licenseFileName = DriverSettings.ProviderName + ".lic";
            string tempFile = Path.Combine(tempDir, licenseFileName);
            // The user-profile target is <profile>\.<publisher in lower case>\<provider>.lic.
            string userHomeFile = Path.Combine(userProfile, "." + DriverMetadata.Publisher.ToLower(), licenseFileName);
            string driverPathFile = Path.Combine(driverDir, licenseFileName);

            var session = new OdbcDriverSession(null);
            try {
                try {
                    var parameters = new BatchOptions();
                    parameters.Add(new ParameterDescriptor("ProductKey", this.txtLicenseInfoActivation.Text));
                    parameters.Add(new ParameterDescriptor("FileLocation", tempDir));
                    // The options passed inside other set TransportConnectOnOpen=false and
                    // DriverConfigOnly=true.
                    session.Open("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", this.DsnNameText());
                    string error;

                    var activated = session.ExecuteCommand("SYS_ACTIVATELICENSE", parameters, out error, ref this.lastError);
                    if (!activated)
                        throw new Exception(error);

                    try {
                        // Imports the temp file with the REG tool and captures its standard error.
                        // Exit code 0 ends activation here; otherwise the error text starts the
                        // message list.
                        using (Process process = new Process()) {
                            process.StartInfo.FileName = "REG";
                            process.StartInfo.Arguments = "IMPORT \"" + tempFile + "\"";
                            process.StartInfo.RedirectStandardError = true;
                            process.StartInfo.UseShellExecute = false;
                            process.Start();

                            process.WaitForExit();

                            if (process.ExitCode == 0) {
                                UpdateLicenseInfo();
                                return;
                            }

                            error = string.Format("Error1: install into regedit failed, {0}\n", process.StandardError.ReadToEnd());
                        }
                    } catch (Exception ex) {
                        error = string.Format("Error1: install into regedit failed, {0}\n", ex.Message);
                    }

                    // The target folder is created first when missing; overwrite is allowed, so an
                    // existing license file is replaced.
                    try {
                        var licenseDir = Path.GetDirectoryName(userHomeFile);
                        if (!ImportHelpers.Exists(licenseDir)) {
                            ImportHelpers.CreateDirectory(licenseDir);
                        }

                        ImportHelpers.CopyFile(tempFile, userHomeFile, true);
                        this.UpdateLicenseInfo();
                        return;
                    } catch (Exception ex) {
                        error += string.Format("Error2: install into user home failed, {0}\n", ex.Message);
                    }

                    try {
                        ImportHelpers.CopyFile(tempFile, driverPathFile, true);
                        this.UpdateLicenseInfo();
                        return;
                    } catch (Exception ex) {
                        error += string.Format("Error3: install into driver path failed, {0}\n", ex.Message);
                    }

                    throw new Exception(error);
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            } finally {
                try {
                    session.Disconnect();
                } catch {
                }
                if (ImportHelpers.Exists(tempFile)) {
                    try {
                        ImportHelpers.DeleteFile(tempFile);
                    } catch {
                    }
                }
            }
        }

        /// <summary>
        /// Toggles every license input together, so a trial install cannot be started twice while
        /// one is running.
        /// </summary>
        private void SetLicenseButtonsEnabled(bool enabled) {
            this.btLicenseInfoBuy.Enabled = enabled;
            this.btLicenseActivate.Enabled = enabled;
            this.btTrialLicenseActivate.Enabled = enabled;
            this.txtLicenseInfoActivation.Enabled = enabled;
        }

        /// <summary>
        /// Uses stored trial information when it has at least two entries, taken as name then
        /// email. Otherwise a prompt dialog collects them and calls InstallTrialLicense itself.
        /// Buttons are re-enabled after either path returns.
        /// </summary>
        private void btTrialLicenseActivate_Click(object sender, EventArgs e) {
            this.SetLicenseButtonsEnabled(false);
            var trialInfo = DriverSettingsStore.GetTrialLicenseInfo();

            if (trialInfo == null || trialInfo.Length < 2) {
                var dialog = new LicenseActivationDialog(this);
                dialog.SetActivationHandler(new LicenseActivationDialog.LicenseActivationHandler(this.InstallTrialLicense));
                dialog.ShowDialog();
            } else {
                var request = new TrialLicenseRequest(trialInfo[0], trialInfo[1]);
                var holder = new LicenseHolder<TrialLicenseRequest>(request);
                this.InstallTrialLicense(holder);
                if (holder.GetRequest().HasFailed()) {
                    MessageBox.Show("Activated trial license failed.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } else {
                    MessageBox.Show("Activated trial license successfully.", "Tips", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            this.SetLicenseButtonsEnabled(true);
        }

        /// <summary>
        /// Same three-step install as btLicenseActivate_Click, but the driver command takes a name
        /// and email. Every failure path marks the request as failed so the caller can report the
        /// result. It passes a throwaway state string instead of lastError.
        /// </summary>
        private void InstallTrialLicense(LicenseHolder<TrialLicenseRequest> holder) {
            var name = holder.GetRequest().GetName();
            var email = holder.GetRequest().GetEmail();

            var tempDir = Path.GetTempPath();
            var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var driverDir = Path.GetDirectoryName(Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath));

            var licenseFileName = DriverSettings.ProviderName + ".lic";
            var tempFile = Path.Combine(tempDir, licenseFileName);
            var userHomeFile = Path.Combine(userProfile, "." + DriverMetadata.Publisher.ToLower(), licenseFileName);
            var driverPathFile = Path.Combine(driverDir, licenseFileName);

            OdbcDriverSession session = new OdbcDriverSession(null);
            try {
                try {
                    var parameters = new BatchOptions();
                    parameters.Add(new ParameterDescriptor("Name", name));
                    parameters.Add(new ParameterDescriptor("Email", email));
                    parameters.Add(new ParameterDescriptor("FileLocation", tempDir));
                    session.Open("other=TransportConnectOnOpen=false;DriverConfigOnly=true;", this.DsnNameText());
                    string error;
                    var state = string.Empty;

                    var result = session.ExecuteCommand("SYS_INSTALLTRIALLICENSE", parameters, out error, ref state);
                    if (!result) {
                        holder.GetRequest().SetFailed(true);
                        throw new Exception(error);
                    }

                    try {
                        using (var process = new Process()) {
                            process.StartInfo.FileName = "REG";
                            process.StartInfo.Arguments = "IMPORT \"" + tempFile + "\"";
                            process.StartInfo.RedirectStandardError = true;
                            process.StartInfo.UseShellExecute = false;
                            process.Start();

                            process.WaitForExit();

                            if (process.ExitCode == 0) {
                                UpdateLicenseInfo();
                                return;
                            }

                            error = string.Format("Error1: install into regedit failed, {0}\n", process.StandardError.ReadToEnd());
                        }
                    } catch (Exception ex) {
                        error = string.Format("Error1: install into regedit failed, {0}\n", ex.Message);
                    }

                    try {
                        var licenceDir = Path.GetDirectoryName(userHomeFile);
                        if (!ImportHelpers.Exists(licenceDir)) {
                            ImportHelpers.CreateDirectory(licenceDir);
                        }

                        ImportHelpers.CopyFile(tempFile, userHomeFile, true);
                        UpdateLicenseInfo();
                        return;
                    } catch (Exception ex) {
                        error += string.Format("Error2: install into user home failed, {0}\n", ex.Message);
                    }

                    try {
                        ImportHelpers.CopyFile(tempFile, driverPathFile, true);
                        UpdateLicenseInfo();
                        return;
                    } catch (Exception ex) {
                        error += string.Format("Error3: install into driver path failed, {0}\n", ex.Message);
                    }
                    holder.GetRequest().SetFailed(true);
                    throw new Exception(error);
                } catch (Exception ex) {
                    holder.GetRequest().SetFailed(true);
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            } finally {
                try {
                    session.Disconnect();
                } catch {
                }
                if (ImportHelpers.Exists(tempFile)) {
                    try {
                        ImportHelpers.DeleteFile(tempFile);
                    } catch {
                    }
                }
            }
        }

        /// <summary>
        /// New and FromTemplate produce a result connection string, while FromDsn and FromDriver
        /// register the DSN; an unknown mode fails. Add-in pages save only after that succeeds.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e) {
            bool succeeded = true;
            switch (m_Action) {
                case DsnSetupMode.New:
                    succeeded = this.BuildResultConnectionString();
                    break;
                case DsnSetupMode.FromDsn:
                case DsnSetupMode.FromDriver:
                    succeeded = SaveDsn();
                    break;
                case DsnSetupMode.FromTemplate:
                    succeeded = this.BuildResultConnectionString();
                    break;
                default:
                    succeeded = false;
                    break;
            }

            if (succeeded) {
                // Pages save in load order, and the first one that fails stops the rest; pages
                // that already saved are not rolled back.
                foreach (CustomDsnPage page in this.lstDsnExts) {
                    if (!page.Save(m_Action)) {
                        succeeded = false;
                        break;
                    }
                }
            }

            if (succeeded) {
                DialogResult = DialogResult.OK;
                Close();
            } else {
                // The OK button's designer result is applied before this handler runs; resetting
                // it to None keeps the dialog open through OnClosing.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Session errors are swallowed. The finally block always gives the request a list, empty
        /// when nothing was read, and each row's first four entries become one SchemaItem.
        /// </summary>
        private void HandleMetadataExportObtainTables(AsyncRequest<CatalogRequest, SchemaItem> request) {
            List<string[]> tables = null;
            try {
                tables = GetSession(true).GetTables(ref this.lastError);
            } catch {
            } finally {
                request.SetItems(new List<SchemaItem>());
                if (tables != null) {
                    foreach (string[] table in tables) {
                        request.GetItems().Add(new SchemaItem(table[0], table[1], table[2], table[3]));
                    }
                }
            }
        }

        /// <summary>
        /// An empty table name skips the query and returns an empty list. A session error is passed
        /// back as the request error, and each row's first six entries become one ColumnItem.
        /// </summary>
        private void HandleMetadataExportObtainColumns(AsyncRequest<SchemaItem, ColumnItem> request) {
            SchemaItem item = request.GetRequest();
            string catalog = item.GetCatalog();
            string schema = item.GetSchema();
            string table = item.GetTable();
            request.SetItems(new List<ColumnItem>());
            List<string[]> columns = null;
            try {
                if (!string.IsNullOrEmpty(table)) {
                    columns = GetSession(true).GetColumns(catalog, schema, table, ref this.lastError);
                }
            } catch (Exception ex) {
                request.SetError(ex.Message);
            } finally {
                if (columns != null) {
                    foreach (string[] column in columns) {
                        request.GetItems().Add(new ColumnItem(column[0], column[1], column[2], column[3], column[4], column[5]));
                    }
                }
            }
        }

        /// <summary>
        /// Like the tables handler, except the list is set after the try, and each row's first
        /// three entries become one item.
        /// </summary>
        private void HandleMetadataExportObtainViews(AsyncRequest<MetadataNode, SchemaItemRequest> request) {
            List<string[]> views = null;
            try {
                views = GetSession(true).GetViews(ref this.lastError);
            } catch {
            }

            request.SetItems(new List<SchemaItemRequest>());
            if (views != null) {
                foreach (string[] view in views) {
                    request.GetItems().Add(new SchemaItemRequest(view[0], view[1], view[2]));
                }
            }
        }

        /// <summary>
        /// Same as the columns handler, applied to the selected view's name.
        /// </summary>
        private void HandleMetadataExportObtainViewColumns(AsyncRequest<SchemaItemRequest, ColumnItem> request) {
            SchemaItemRequest item = request.GetRequest();
            string catalog = item.GetCatalog();
            string schema = item.GetSchema();
            string view = item.GetTable();
            request.SetItems(new List<ColumnItem>());
            List<string[]> columns = null;
            try {
                if (!string.IsNullOrEmpty(view)) {
                    columns = GetSession(true).GetColumns(catalog, schema, view, ref this.lastError);
                }
            } catch (Exception ex) {
                request.SetError(ex.Message);
            } finally {
                if (columns != null) {
                    foreach (string[] column in columns) {
                        request.GetItems().Add(new ColumnItem(column[0], column[1], column[2], column[3], column[4], column[5]));
                    }
                }
            }
        }

        /// <summary>
        /// Lists the catalog and schema's table schemas in a DataTableDialog and routes its
        /// commands to HandleExecuteCommand. The dialog is shown only when at least one schema
        /// converts to metadata, and on OK the last executed object name is reported back.
        /// </summary>
        private void HandleMetadataExportCreateTable(AsyncRequestWithResult<CatalogRequest, ConnectionResult> request) {
            CatalogRequest catalogRequest = request.GetRequest();
            string catalog = catalogRequest.GetCatalog();
            string schema = catalogRequest.GetSchema();
            DataTableDialog dialog = new DataTableDialog();
            try {
                dialog.AddCommandHandler(new EventHandler<DriverMessageArgs>(this.HandleExecuteCommand));
                bool hasTables = false;
                OdbcDriverSession session = GetSession(true);
                List<DataTable> tables = session.GetTableSchemas(catalog, schema);
                foreach (DataTable table in tables) {
                    if (table != null) {
                        TableMetadata metadata = TableMetadata.FromDataTable(this.driverName, table);
                        if (metadata == null) {
                            continue;
                        }
                        hasTables = true;
                        dialog.AddTable(metadata);
                    }
                }

                if (hasTables) {
                    if (dialog.ShowDialog() == DialogResult.OK) {
                        ConnectionResult result = new ConnectionResult();
                        result.SetSucceeded(true);
                        result.SetObjectName(this.executedObjectName);
                        request.SetResult(result);
                    }
                }
            } finally {
                // A newly built delegate with the same target and method compares equal, so this
                // removes the handler added above.
                dialog.RemoveCommandHandler(new EventHandler<DriverMessageArgs>(this.HandleExecuteCommand));
            }
        }

        /// <summary>
        /// Shows the create dialog with HandleExportData as its create handler; on OK it reports
        /// the object name recorded by that handler.
        /// </summary>
        private void HandleMetadataExportCreateView(AsyncRequestWithResult<MetadataNode, ConnectionResult> request) {
            CreateDsnDialog dialog = new CreateDsnDialog();
            dialog.AddCreateHandler(new EventHandler<CreateDsnEventArgs>(this.HandleExportData));
            try {
                if (dialog.ShowDialog() == DialogResult.OK) {
                    ConnectionResult result = new ConnectionResult();
                    result.SetSucceeded(true);
                    result.SetObjectName(this.createdObjectName);
                    request.SetResult(result);
                }
            } finally {
                dialog.RemoveCreateHandler(new EventHandler<CreateDsnEventArgs>(this.HandleExportData));
            }
        }

        /// <summary>
        /// Builds a select over the item using the connector's quote characters, defaulting to
        /// double quotes. Empty parts are left out. For example, catalog "c", an empty schema and
        /// table "t" give SELECT * FROM "c"."t".
        /// </summary>
        private string SQLForDBViewExport(SchemaItem item) {
            string quotePrefix = OperationRegistry.ConnectorSettings.GetFeature(ConnectionFeature.QuotePrefix, "\"");
            string quoteSuffix = OperationRegistry.ConnectorSettings.GetFeature(ConnectionFeature.QuoteSuffix, "\"");
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT * FROM ");
            if (!ImportHelpers.IsNullOrEmpty(item.GetCatalog()))
                sql.Append(quotePrefix).Append(item.GetCatalog()).Append(quoteSuffix).Append(".");
            if (!ImportHelpers.IsNullOrEmpty(item.GetSchema()))
                sql.Append(quotePrefix).Append(item.GetSchema()).Append(quoteSuffix).Append(".");
            sql.Append(quotePrefix).Append(item.GetTable()).Append(quoteSuffix);
            var result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Records column metadata, then reads at most maxRows rows; the row cap also goes into the
        /// rewritten SQL through BuildLimitedQuery. Any error becomes the request error, and the
        /// reader is closed on every path that opened it.
        /// </summary>
        private void HandleMetadataExportQuery(AsyncRequest<QueryRequest, QueryOutcome> request) {
            QueryRequest query = request.GetRequest();
            string sql = query.GetQuery();
            int maxRows = query.GetMaxRows();
            query.SetColumns(new List<ColumnItem>());
            request.SetItems(new List<QueryOutcome>());
            EvdeFenReader reader = null;
            try {
                OdbcDriverSession session = GetSession(true);
                sql = BuildLimitedQuery(session.GetConnection(), sql, maxRows);
                reader = session.ExecuteQuery(sql);
                ProcedureInfo[] columns = reader.GetColumns();
                for (int i = 0; i < columns.Length; i++) {
                    query.GetColumns().Add(new ColumnItem(columns[i].GetName(), columns[i].GetTypeName(), "" + columns[i].GetSize(), "" + columns[i].IsKey(), "" + columns[i].IsReadOnly(), columns[i].GetDescription()));
                }

                // With maxRows 0 the loop adds no rows; each row is a new array in column order.
                for (int row = 0; reader.Read() && row < maxRows; row++) {
                    object[] values = new object[columns.Length];
                    for (int i = 0; i < columns.Length; i++) {
                        values[i] = reader.GetValue(i, 16);
                    }

                    request.GetItems().Add(new QueryOutcome(values));
                }
            } catch (Exception ex) {
                request.SetError(ex.Message);
            } finally {
                if (reader != null) {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// A parsed SELECT with a source is wrapped as a subquery aliased q with a limit literal.
        /// For example, maxRows 100 renders a limit of 100 in this connection's dialect. Other
        /// statements are either rejected or passed through unchanged: a parse error is rethrown
        /// unless the connection ignores parse errors.
        /// </summary>
        private string BuildLimitedQuery(ConnectionCore connection, string sql, int maxRows) {
            DriverHandle handle = connection.GetHandle();
            SqlParser parsed = SqlParser.Parse(sql, handle);
            if (parsed.GetKind() == ImportOption.Select && parsed.GetSource() != null) {
                QueryRequest3 select = new QueryRequest3(handle);
                ColumnSpec2 source = ColumnSpec2.FromSource(parsed.GetSource()).WithAlias("q").Build();
                select.SetFrom(source);
                ItemList<IItem> columns = new ItemList<IItem>();
                columns.Add(new DataSourceOptions());
                select.SetColumns(columns);
                select.SetLimit(new Literal(ParameterKind.Integer, "" + maxRows));
                QueryBuilder builder = QueryBuilder.Create(handle);
                builder.Write(select);
                sql = builder.ToSql();
            } else {
                if (parsed.GetError() != null) {
                    if (!connection.IgnoresParseErrors()) {
                        throw parsed.GetError();
                    }
                } else {
                    // Parsing succeeded, but the statement is not a rewritable SELECT, so the
                    // resource error text is thrown.
                    throw new Exception(GetResources().GetString(RebuildSqlErrorText));
                }
            }

            var result = sql;
            return result;
        }

        /// <summary>
        /// Reads the DSN's list of stored value names, split on NUL, and keeps only names matching
        /// a builder display name. Protected values are unprotected and empty values are skipped.
        /// The builder is replaced only when at least one value survives, and the builder's current
        /// string is returned, possibly an earlier one.
        /// </summary>
        private string LoadDsn(string dsn) {
            this.txtDSN.Text = this.sODBCDSN;
            this.txtDSN.Enabled = true;

            if (this.m_connTokens != null && !string.IsNullOrEmpty(driverName) && !string.IsNullOrEmpty(this.sODBCDSN)) {
                var builder = new DbConnectionStringBuilder();
                string keyList;
                this.configStore.ReadValue(dsn, null, "", out keyList, DsnConfigStore.DsnSource);

                if (!string.IsNullOrEmpty(keyList)) {
                    var keys = keyList.Split('\0');
                    foreach (var key in keys) {
                        string propertyName;
                        // The match ignores case and yields the builder's own display name. For
                        // example, stored "server" is added as "Server" when that is the display
                        // name.
                        if (!FindPropertyDisplayName(key, out propertyName)) {
                            continue;
                        }
                        string value;
                        this.configStore.ReadValue(dsn, key, "", out value, DsnConfigStore.DsnSource);

                        if (ConnectionStringHelper.IsProtectedValue(value)) {
                            value = ResolveProtectedValue(value);
                        }

                        if (!string.IsNullOrEmpty(value))
                            builder.Add(propertyName, value);
                    }
                }

                if (builder.Count > 0) {
                    this.m_connTokens.ConnectionString = builder.ConnectionString;
                }

                return this.m_connTokens.ConnectionString;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reuses the shared session without connecting it; when it has no connection, a temporary
        /// session is opened with TransportConnectOnOpen=false inside other. Any exception becomes
        /// the error text and a false result, and only the temporary session is closed here.
        /// </summary>
        private bool ResetConnection(out string error) {
            this.lastError = "";
            error = null;

            OdbcDriverSession session = this.GetSession(false);
            OdbcDriverSession tempSession = null;
            try {
                if (session == null || session.GetConnection() == null) {
                    session = new OdbcDriverSession(null);
                    session.Open("other=TransportConnectOnOpen=false;", this.DsnNameText());
                    tempSession = session;
                }
                return session.Reset(out error);
            } catch (Exception ex) {
                error = ex.Message;
            } finally {
                if (tempSession != null) {
                    tempSession.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Like LoadDsn, but the key list and values come from the template's ODBC section, the
        /// list is semicolon-separated, and the DSN box shows the display name and stays disabled.
        /// </summary>
        private void LoadTemplateDsn(string dsn) {
            this.txtDSN.Text = dsnDisplayName;
            this.txtDSN.Enabled = false;
            if (this.m_connTokens != null && !string.IsNullOrEmpty(driverName) && !string.IsNullOrEmpty(this.sODBCDSN)) {
                var builder = new DbConnectionStringBuilder();
                string keyList;
                this.configStore.ReadSectionValue(this.sODBCDSN, "ODBC", null, out keyList);
                if (!string.IsNullOrEmpty(keyList)) {
                    var keys = keyList.Split(';');
                    foreach (var key in keys) {
                        string propertyName;
                        if (!FindPropertyDisplayName(key, out propertyName)) {
                            continue;
                        }
                        string value;
                        this.configStore.ReadSectionValue(this.sODBCDSN, "ODBC", key, out value);

                        if (ConnectionStringHelper.IsProtectedValue(value)) {
                            value = ResolveProtectedValue(value);
                        }

                        if (!string.IsNullOrEmpty(value))
                            builder.Add(propertyName, value);
                    }
                }

                if (builder.Count > 0) {
                    this.m_connTokens.ConnectionString = builder.ConnectionString;
                }
            }
        }

        /// <summary>
        /// Scans the builder type's public properties and compares only the first DisplayName
        /// attribute of each, ignoring case; properties without one are skipped. Callers reach this
        /// only when m_connTokens exists, which means the builder type is non-null.
        /// </summary>
        private static bool FindPropertyDisplayName(string str, out string value) {
            value = "";
            var builderType = DriverMetadata.ConnectionStringBuilderType;
            foreach (var prop in builderType.GetProperties()) {
                var displayNameAttributes = prop.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
                if (displayNameAttributes.Length > 0) {
                    if (ImportHelpers.EqualsIgnoreCase(str, displayNameAttributes[0].DisplayName)) {
                        value = displayNameAttributes[0].DisplayName;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the shared session on first use. With connect false it returns the session as it
        /// is, possibly unopened. With connect true it first drops a connection opened before a
        /// grid edit, then opens the builder's current string if nothing is open.
        /// </summary>
        private OdbcDriverSession GetSession(bool connect) {
            if (object.ReferenceEquals(this.m_xlwDbConn, null)) {
                this.m_xlwDbConn = new OdbcDriverSession(null);
            }
            if (this.m_isConnStrModifiedByHand && this.m_xlwDbConn.GetConnection() != null && this.m_xlwDbConn.GetConnection().IsOpen() && connect) {
                this.m_xlwDbConn.Disconnect();
                this.m_isConnStrModifiedByHand = false;
            }
            if (!(this.m_xlwDbConn.GetConnection() != null && this.m_xlwDbConn.GetConnection().IsOpen()) && connect) {
                this.m_xlwDbConn.Open(this.m_connTokens.ConnectionString, this.DsnNameText());
            }

            return this.m_xlwDbConn;
        }

        /// <summary>
        /// Probes each function category the connection reports and returns true at the first
        /// category with at least one function; no connection gives false.
        /// </summary>
        private bool HasFunctions() {
            var session = this.GetSession(true);

            if (session.GetConnection() != null) {
                var categories = session.GetConnection().GetFeatureList(ConnectionFeature.FunctionCategories);
                foreach (string category in categories) {
                    var functions = session.GetConnection().GetFunctions(session.GetCatalog(), session.GetSchema(), ImportHelpers.EscapePattern(category));
                    if (functions != null && functions.Length > 0) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A true RealDB built-in setting means no local storage. Otherwise the connection's
        /// Location property is used, or the DefaultLocation setting when there is no connection,
        /// and a non-empty value means storage exists.
        /// </summary>
        private bool HasLocalStorage() {
            var realDb = ImportHelpers.ToBool(DriverSettings.GetBuiltInSetting("RealDB"), false);
            if (!realDb) {
                string location;
                var session = this.GetSession(true);
                if (session.GetConnection() != null) {
                    location = session.GetConnection().GetProperty("Location");
                } else {
                    location = DriverSettings.GetBuiltInSetting("DefaultLocation");
                }
                return !ImportHelpers.IsNullOrEmpty(location);
            }
            return false;
        }

        /// <summary>
        /// When the passed string names a DSN, the stored DSN is loaded and then overlaid: each
        /// stored key present in the passed string takes the passed value. For example, passed
        /// "DSN=Sales;Port=1" over stored "Server=a;Port=5" gives "Server=a;Port=1". Keys found
        /// only in the passed string are not copied.
        /// </summary>
        private void LoadDriverConnectionString(string connectionString) {
            this.txtDSN.Text = "";
            this.txtDSN.Enabled = false;

            string dsn = string.Empty;
            ProviderEventArgs properties = DbTypeConverter.ParseConnectionString(connectionString);
            if (properties.ContainsKey("dsn")) {
                dsn = properties.GetValue("dsn") as string;
            }

            if (!ImportHelpers.IsNullOrEmpty(dsn)) {
                this.sODBCDSN = dsn;

                var builder = new DbConnectionStringBuilder();
                var reader = new ConnectionStringReader(this.LoadDsn(this.sODBCDSN));
                var pair = reader.Next();
                while (pair != null) {
                    if (pair.Key != null && properties.ContainsKey(pair.Key.ToLower())) {
                        builder.Add(pair.Key, properties.GetValue(pair.Key.ToLower()));
                    } else {
                        builder.Add(pair.Key, pair.Value);
                    }
                    pair = reader.Next();
                }

                this.m_connTokens.ConnectionString = builder.ConnectionString;
            } else {
                // Without a DSN key, the passed string is copied into the builder as is, unless it
                // is empty.
                if (this.m_connTokens != null) {
                    if (!string.IsNullOrEmpty(connectionString)) {
                        this.m_connTokens.ConnectionString = connectionString;
                    }
                }
            }
        }

        /// <summary>
        /// With AUTO scope, the DSN is registered twice: as a user DSN under the typed name, and as
        /// a system DSN whose name replaces a trailing " Source" with " Sys". For example, "Sales
        /// Source" and "Sales" both give "Sales Sys". Bitness flags depend on which driver keys
        /// exist, and both registrations run even if the first fails.
        /// </summary>
        private bool SaveDsn() {
            bool result;
            if ("AUTO".Equals(this.connectionScope)) {
                RegistryKey nativeKey = Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + driverName);
                RegistryKey wowKey = Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + driverName);
                DriverRegistrationFlags userFlags = DriverRegistrationFlags.None;
                if (wowKey != null) {
                    userFlags |= DriverRegistrationFlags.User32;
                }
                if (nativeKey != null) {
                    userFlags |= DriverRegistrationFlags.User64;
                }
                string name = this.txtDSN.Text;
                bool userSaved = RegisterDsn(name, userFlags);
                DriverRegistrationFlags systemFlags = DriverRegistrationFlags.None;
                if (wowKey != null) {
                    systemFlags |= DriverRegistrationFlags.System32;
                }
                if (nativeKey != null) {
                    systemFlags |= DriverRegistrationFlags.System64;
                }
                string systemName = (name.EndsWith(DsnSourceSuffix) ? name.Substring(0, name.Length - DsnSourceSuffix.Length) : name) + DsnSystemSuffix;
                bool systemSaved = RegisterDsn(systemName, systemFlags);
                result = userSaved && systemSaved;
            } else {
                result = RegisterDsn(this.txtDSN.Text, DriverSettingsStore.GetRegistrationFlags());
            }
            return result;
        }

        /// <summary>
        /// Combines the builder string with each add-in page's string, joined with ';'. It looks up
        /// an encryption key under its main name, then its alias, then inside the OTHER value. Each
        /// key is written with a trimmed value, and secret values are resolved with that key first.
        /// </summary>
        private void WriteDsnValues(string dsn, DriverRegistrationFlags flags) {
            var connectionString = new StringBuilder(this.m_connTokens.ConnectionString);
            foreach (CustomDsnPage page in this.lstDsnExts) {
                if (!string.IsNullOrEmpty(page.GetConnectionString())) {
                    connectionString.Append(";").Append(page.GetConnectionString());
                }
            }

            var encryptionKey = this.GetConnectionValue(connectionString.ToString(), DriverKeyNames.EncryptionKey);
            encryptionKey = string.IsNullOrEmpty(encryptionKey) ? this.GetConnectionValue(connectionString.ToString(), DriverKeyNames.EncryptionKeyAlias) : encryptionKey;
            if (string.IsNullOrEmpty(encryptionKey)) {
                var other = this.GetConnectionValue(connectionString.ToString(), "OTHER");
                try {
                    encryptionKey = this.GetConnectionValue(other, DriverKeyNames.EncryptionKey);
                    encryptionKey = string.IsNullOrEmpty(encryptionKey) ? this.GetConnectionValue(other, DriverKeyNames.EncryptionKeyAlias) : encryptionKey;
                } catch (Exception) {
                }
            }

            // The placeholder connection is used only to ask which property names are secret.
            ConnectionCore dummy = new ConnectionSession("dummy");

            var properties = DbTypeConverter.ParseConnectionString(connectionString.ToString());
            var keys = properties.GetKeyEnumerator();
            while (keys.MoveNext()) {
                var key = keys.GetCurrent() as string;
                if (!string.IsNullOrEmpty(key)) {
                    string value = properties.GetValue(key) as string;
                    if (value != null) {
                        value = value.Trim();
                    }

                    if (ConnectionStringHelper.IsSecretProperty(dummy, key)) {
                        value = ResolveConfigValue(value, encryptionKey);
                    }

                    DriverSettingsStore.WriteDsnValue(flags, dsn, key, value);
                }
            }
        }

        /// <summary>
        /// Shows a creation failure and returns false. On success the DSN's old values are cleared
        /// before writing, so removed properties do not remain; exceptions from the write
        /// propagate.
        /// </summary>
        private bool RegisterDsn(string dsn, DriverRegistrationFlags flags) {
            try {
                DriverSettingsStore.CreateDsn(flags, dsn, driverName);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            DriverSettingsStore.ClearDsnValues(flags, dsn);
            WriteDsnValues(dsn, flags);
            return true;
        }

        /// <summary>
        /// Runs the same merge, encryption-key lookup and secret resolution as WriteDsnValues, but
        /// collects the result in a new typed builder and normalizes it into
        /// resultConnectionString. It returns false only when the builder type cannot be
        /// instantiated as a DbConnectionStringBuilder.
        /// </summary>
        private bool BuildResultConnectionString() {
            resultConnectionString = null;
            var builder = Activator.CreateInstance(DriverMetadata.ConnectionStringBuilderType) as DbConnectionStringBuilder;
            if (null != builder) {
                var connectionString = new StringBuilder(this.m_connTokens.ConnectionString);
                foreach (CustomDsnPage page in this.lstDsnExts) {
                    if (!string.IsNullOrEmpty(page.GetConnectionString())) {
                        connectionString.Append(";").Append(page.GetConnectionString());
                    }
                }

                var encryptionKey = this.GetConnectionValue(connectionString.ToString(), DriverKeyNames.EncryptionKey);
                encryptionKey = string.IsNullOrEmpty(encryptionKey) ? this.GetConnectionValue(connectionString.ToString(), DriverKeyNames.EncryptionKeyAlias) : encryptionKey;
                if (string.IsNullOrEmpty(encryptionKey)) {
                    var other = this.GetConnectionValue(connectionString.ToString(), "OTHER");
                    encryptionKey = this.GetConnectionValue(other, DriverKeyNames.EncryptionKey);
                    encryptionKey = string.IsNullOrEmpty(encryptionKey) ? this.GetConnectionValue(other, DriverKeyNames.EncryptionKeyAlias) : encryptionKey;
                }

                ConnectionCore dummy = new ConnectionSession("dummy");

                var properties = DbTypeConverter.ParseConnectionString(connectionString.ToString());
                var keys = properties.GetKeyEnumerator();
                while (keys.MoveNext()) {
                    var key = keys.GetCurrent() as string;
                    if (!string.IsNullOrEmpty(key)) {
                        string value = properties.GetValue(key) as string;
                        if (value != null) {
                            value = value.Trim();
                        }

                        if (ConnectionStringHelper.IsSecretProperty(dummy, key)) {
                            value = ResolveConfigValue(value, encryptionKey);
                        }

                        builder.Add(key, value);
                    }
                }

                resultConnectionString = OdbcDriverSession.NormalizeConnectionString(builder.ConnectionString, this.lastError);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the license text by state: beta, with an expired form when days are 0 or fewer;
        /// valid trial; valid full, which also shows the stored key; expired trial; or otherwise
        /// the plain license text. Controls are then shown for the state, and the row is laid out
        /// from the activation label's right edge.
        /// </summary>
        private void UpdateLicenseInfo() {
            int daysLeft = -1;
            string licenseText;
            bool isBeta = false;
            bool isValid = false;
            bool isTrial = false;
            isValid = LicenseInfo.GetLicenseStatus(out licenseText, out isBeta, out isTrial, out daysLeft);
            if (isBeta) {
                if (daysLeft <= 0) {
                    lbLicenseInfoLicType.Text = string.Format(GetResources().GetString(InfoBetaExpired), daysLeft);
                } else {
                    lbLicenseInfoLicType.Text = string.Format(GetResources().GetString(InfoBeta), daysLeft);
                }
            } else if (isValid) {
                if (isTrial) {
                    lbLicenseInfoLicType.Text = string.Format(GetResources().GetString(InfoTrial), daysLeft);
                } else {
                    lbLicenseInfoLicType.Text = licenseText;
                    lbLicenseKey.Text = LicenseManager.ReadLicenseKey();
                }
            } else {
                if (isTrial) {
                    lbLicenseInfoLicType.Text = string.Format(GetResources().GetString(InfoTrialExpired), daysLeft);
                } else {
                    lbLicenseInfoLicType.Text = licenseText;
                }
            }

            lbLicenseInfoProdName.Text = DriverMetadata.DisplayName;
            lbLicenseInfoProdVer.Text = string.Format(GetResources().GetString(ProductVersionText), "24.0.9175.0");
            lbCompanyName.Text = string.Format("{0}", "EvdeFen Software, Inc.");
            llbWebsite.Text = string.Format("{0}", WebsiteHost);
            llbWebsite.Left = lbCompanyName.Left + lbCompanyName.Width;

            // A valid full license shows only the key. Any trial state shows buy and activate, and
            // an invalid non-trial state also offers the trial button.
            if (isValid) {
                if (isTrial) {
                    lbLicenseKey.Visible = false;
                    btLicenseInfoBuy.Visible = true;
                    lbLicenseActivation.Visible = true;
                    txtLicenseInfoActivation.Visible = true;
                    btLicenseActivate.Visible = true;
                    btTrialLicenseActivate.Visible = false;
                } else {
                    lbLicenseKey.Visible = true;
                    btLicenseInfoBuy.Visible = false;
                    lbLicenseActivation.Visible = false;
                    txtLicenseInfoActivation.Visible = false;
                    btLicenseActivate.Visible = false;
                    btTrialLicenseActivate.Visible = false;
                }
            } else {
                if (isTrial) {
                    lbLicenseKey.Visible = false;
                    btLicenseInfoBuy.Visible = true;
                    lbLicenseActivation.Visible = true;
                    txtLicenseInfoActivation.Visible = true;
                    btLicenseActivate.Visible = true;
                    btTrialLicenseActivate.Visible = false;
                } else {
                    lbLicenseKey.Visible = false;
                    btLicenseInfoBuy.Visible = true;
                    lbLicenseActivation.Visible = true;
                    txtLicenseInfoActivation.Visible = true;
                    btLicenseActivate.Visible = true;
                    btTrialLicenseActivate.Visible = true;
                }
            }

            lbLicenseInfoLicType.Left = lbLicenseActivation.Left + lbLicenseActivation.Width;
            txtLicenseInfoActivation.Left = lbLicenseActivation.Left + lbLicenseActivation.Width;
            // The key box is at least as wide as the license type text, and the buttons are placed
            // to its right using their left margins.
            txtLicenseInfoActivation.Width = Math.Max(lbLicenseInfoLicType.Width, txtLicenseInfoActivation.Width);
            btLicenseInfoBuy.Left = txtLicenseInfoActivation.Left + txtLicenseInfoActivation.Width + btLicenseInfoBuy.Margin.Left;
            btLicenseActivate.Left = txtLicenseInfoActivation.Left + txtLicenseInfoActivation.Width + btLicenseActivate.Margin.Left;
            btTrialLicenseActivate.Left = btLicenseActivate.Right + btTrialLicenseActivate.Margin.Left;
        }

        /// <summary>
        /// Parses the string and returns the trimmed value of the first key equal to key ignoring
        /// case. It returns null for an empty string, no match or a non-string value. For example,
        /// "Driver= X ;dsn=y" with "DSN" gives "y".
        /// </summary>
        private string GetConnectionValue(string connectionString, string key) {
            if (!string.IsNullOrEmpty(connectionString)) {
                var properties = DbTypeConverter.ParseConnectionString(connectionString);
                var keys = properties.GetKeyEnumerator();
                while (keys.MoveNext()) {
                    var name = keys.GetCurrent() as string;
                    if (!string.IsNullOrEmpty(name)) {
                        string value = properties.GetValue(name) as string;
                        if (ImportHelpers.EqualsIgnoreCase(key, name) && value != null) {
                            return value.Trim();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers an explicit DRIVER key; otherwise it maps the DSN through the data sources
        /// section. It returns null or empty when neither yields a name.
        /// </summary>
        private string ResolveDriverName(string connectionString) {
            string driver = this.GetConnectionValue(connectionString, "DRIVER");
            if (string.IsNullOrEmpty(driver)) {
                string dsn = this.GetConnectionValue(connectionString, "DSN");
                if (!string.IsNullOrEmpty(dsn)) {
                    this.configStore.ReadValue(DsnConfigStore.DataSourcesSection, dsn, "", out driver, DsnConfigStore.DsnSource);
                }
            }
            return driver;
        }

        /// <summary>
        /// True only when the driver's OEM setting equals TRUE, ignoring case.
        /// </summary>
        private bool IsOem(string driver) {
            string oem;
            this.configStore.ReadValue(driver, "OEM", "", out oem, DsnConfigStore.DriverSource);
            return oem != null && oem.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Also replaces an empty driverName with the product title, so calling this changes the
        /// driver key used by later lookups.
        /// </summary>
        private string GetHelpFile() {
            string helpFile = "";
            if (string.IsNullOrEmpty(driverName)) {
                driverName = DriverMetadata.ProductTitle;
            }
            this.configStore.ReadValue(driverName, "Help", "", out helpFile, DsnConfigStore.DriverSource);
            return helpFile;
        }

        /// <summary>
        /// The banner is hidden for OEM drivers and when the WhiteLabel built-in setting is "TRUE".
        /// </summary>
        private void UpdateBanner() {
            bool showBanner = !IsOem(driverName) && !ImportHelpers.AreEqual(DriverSettings.GetBuiltInSetting("WhiteLabel"), "TRUE");

            if (showBanner) {
                this.panelBanner.Visible = true;
            } else {
                this.panelBanner.Visible = false;
            }
        }

        /// <summary>
        /// Suffix removed from a user DSN name before the system suffix is added in AUTO scope.
        /// </summary>
        private const string DsnSourceSuffix = " Source";
        private const string DsnSystemSuffix = " Sys";

        /// <summary>
        /// Resource keys into the DSNConfigDlg table; each string must match its resource entry
        /// exactly as written, or the lookup returns no text.
        /// </summary>
        private const string TabConnectionText = "tabConnection.Text";
        private const string TabLicenseText = "tabLicense.Text";
        private const string GroupDsnText = "groupDSN.Text";
        private const string GroupConnPropText = "groupConnProp.Text";
        private const string GroupProductInfoText = "grpProductInformation.Text";
        private const string GroupLicenseInfoText = "grpLicenseInformation.Text";
        private const string GroupTechResourcesText = "grpTechnicalResources.Text";
        private const string TestConnectionText = "btTestConnection.Text";
        private const string ResetText = "btReset.Text";
        private const string TitleLabel1Text = "titleLabel1.Text";
        private const string TabTablesText = "tabTables.Text";
        private const string ProductVersionText = "lbLicenseInfoProdVer.Text";
        private const string CopyrightText = "lbLicenseInfoCopyright.Text";
        private const string LicenseTypeTitleText = "lbLicenseInfoLicTypeTiltle.Text";
        private const string LicenseActivationText = "lbLicenseActivation.Text";
        private const string ProductDocumentationText = "llbProductDocumentation.Text";
        private const string ContactSupportText = "llbContactSupport.Text";
        private const string ContactSupportUrl = "CONTACT_SUPPORT_URL.Text";
        private const string OkText = "btOK.Text";
        private const string HelpText = "btHelp.Text";
        private const string CancelText = "btCancel.Text";
        private const string BuyLicenseText = "btLicenseInfoBuy.Text";
        private const string ActivateLicenseText = "btLicenseActivate.Text";
        private const string TrialLicenseText = "btTrialLicenseActivate.Text";
        private const string DialogTitleText = "title2.Text";
        private const string InfoBetaExpired = "INFO_BETA_EXPIRED";
        private const string InfoBeta = "INFO_BETA";
        private const string InfoTrialExpired = "INFO_TRIAL_EXPIRED";
        private const string InfoTrial = "INFO_TRIAL";
        private const string TestConnectionTitleText = "lbTestConnectionTitle.Text";
        private const string TestConnectionLabelText = "lbTestConnectionLabel.Text";
        private const string TestConnectionButtonText = "lbTestConnectionButton.Text";
        private const string RebuildSqlErrorText = "rebuildSQLError.Text";

        /// <summary>
        /// Win32 entry point used by OnLoad on the form handle.
        /// </summary>
        private sealed class NativeWindowMethods {
            [DllImport("user32.dll")]
            public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        }

        /// <summary>
        /// Small modal progress form shown during a connection test. It closes when the user
        /// cancels or when the worker thread sets its DialogResult to OK.
        /// </summary>
        private sealed class ConnectionTestDialog : Form {
            private Button btnCancel;
            private ProgressBar progressBar;
            private Label lbMessage;

            /// <summary>
            /// Centers on the parent after layout, when the dialog's size is known.
            /// </summary>
            public ConnectionTestDialog(Form parent) {
                this.InitializeComponent();
                CenterOnParent(this, parent);
            }

            private void InitializeComponent() {
                btnCancel = new Button();
                progressBar = new ProgressBar();
                lbMessage = new Label();
                this.SuspendLayout();
                btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                btnCancel.DialogResult = DialogResult.Cancel;
                btnCancel.Location = new Point(197, 53);
                btnCancel.Name = "btnCancel";
                btnCancel.Size = new Size(75, 23);
                btnCancel.TabIndex = 0;
                btnCancel.Text = DsnConfigDialog.GetResources().GetString(DsnConfigDialog.TestConnectionButtonText);
                btnCancel.UseVisualStyleBackColor = true;
                btnCancel.Click += new EventHandler(btnCancel_Click);
                progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                progressBar.Location = new Point(12, 12);
                progressBar.MarqueeAnimationSpeed = 30;
                progressBar.Name = "progressBar";
                progressBar.Size = new Size(260, 23);
                progressBar.Style = ProgressBarStyle.Marquee;
                progressBar.TabIndex = 1;
                lbMessage.AutoSize = true;
                lbMessage.Location = new Point(9, 38);
                lbMessage.Name = "lbMessage";
                lbMessage.Size = new Size(21, 13);
                lbMessage.TabIndex = 2;
                lbMessage.Text = DsnConfigDialog.GetResources().GetString(DsnConfigDialog.TestConnectionLabelText);
                AcceptButton = btnCancel;
                this.AutoScaleDimensions = new SizeF(6f, 13f);
                this.AutoScaleMode = AutoScaleMode.Font;
                ClientSize = new Size(284, 88);
                this.Controls.Add(lbMessage);
                this.Controls.Add(progressBar);
                this.Controls.Add(btnCancel);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = false;
                MinimizeBox = false;
                ShowIcon = false;
                ShowInTaskbar = false;
                this.Name = "ConnectionTestDialog";
                this.Text = DsnConfigDialog.GetResources().GetString(DsnConfigDialog.TestConnectionTitleText);
                this.ResumeLayout(false);
                this.PerformLayout();
            }

            /// <summary>
            /// Centers on the parent's desktop location. For example, a 660x550 parent at 100,100
            /// and a 300x120 dialog give 280,315. StartPosition must be Manual or Location is
            /// ignored.
            /// </summary>
            private void CenterOnParent(Form dialog, Form parent) {
                int x = parent.DesktopLocation.X + parent.Width / 2 - dialog.Width / 2;
                int y = parent.DesktopLocation.Y + parent.Height / 2 - dialog.Height / 2;
                Point location = new Point(x, y);
                dialog.StartPosition = FormStartPosition.Manual;
                dialog.Location = location;
            }

            /// <summary>
            /// Cancel is recorded before Close runs so btnTest_Click sees it; Close is run through
            /// Invoke on this form's thread.
            /// </summary>
            private void btnCancel_Click(object sender, EventArgs e) {
                DialogResult = DialogResult.Cancel;
                this.Invoke(new Action(CloseDialog));
            }

            private void CloseDialog() {
                Close();
            }
        }

        /// <summary>
        /// Result holder written by the worker thread and read by btnTest_Click only after the
        /// progress dialog returns OK.
        /// </summary>
        private sealed class ConnectionTestResult {
            private bool succeeded;
            private string errorMessage;

            public bool Succeeded() {
                return succeeded;
            }

            public void SetSucceeded(bool value) {
                succeeded = value;
            }

            public string ErrorMessage() {
                return errorMessage;
            }

            public void SetErrorMessage(string value) {
                errorMessage = value;
            }
        }
    }
}
