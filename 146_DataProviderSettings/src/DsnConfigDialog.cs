/*
 * Drives a Windows Forms dialog that edits the settings of an ODBC data source or connection
 * string and either saves them as a DSN or returns them as a connection string. The caller picks
 * one of four modes through an Init method before showing the form. OnLoad then fills a connection
 * string builder from the DSN entries or the supplied string, shows it in a property grid, and
 * adds the tables, add-in and license tabs. OK routes the builder's values through SaveDsn or
 * BuildConnectionString, depending on the mode. The "_persist_" values are kept apart in
 * persistedValues, reread whenever that field is empty, and appended to every connection string
 * the dialog builds. Window placement is written to the registry on close and restored on load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Odbc;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using System.Windows.Forms.Design;

using ZenraRa;

namespace DataProviderSettings
{
    class DsnConfigDialog : Form, IConfigDialog
    {
        #region Members

        private TabControl tabControl;
        private TabPage tabConnection;
        private TabPage tabLicense;
        private TabPage tabTables;
        private Label titleLabel1;
        private GroupBox groupDSN;
        private GroupBox groupConnProp;
        private TextBox tbDSN;
        private TextBox tbLicense;
        private Button buttonOk;
        private Button testButton;
        private Button resetButton;
        private Button buttonCancel;
        private Button buttonHelp;
        private Button licenseBuy;
        private Button licenseActive;
        private PropertyGridControl propertyGridUI;
        private DataGridView dataGridView;
        private Label labelTips;
        private TableComboBox cbTables;
        private Label titleLabel2;
        private Label titleLabel3;
        private Label titleLabelProdName;
        private Label titleLabelProdVer;
        private Label titleLabelCopyright;
        private Label lbLicenseInfoLicTypeTitle;
        private Label lbLicenseInfoLicTypeValue;
        private Label lbLicenseInfoLicType;
        private Label lbLicenseInfoLicTypeKey;
        private Label licenseTitle;
        private GroupBox groupTables;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn typeColumn;
        private DataGridViewTextBoxColumn sizeColumn;
        private DataGridViewTextBoxColumn keyColumn;
        private DataGridViewTextBoxColumn readonlyColumn;
        private DataGridViewTextBoxColumn descColumn;

        private IContainer components = null;
        /// <summary>
        /// Reads and writes the driver and DSN ini settings; every DSN load, help lookup, add-in
        /// lookup and reset goes through this one instance.
        /// </summary>
        private OdbcIniStore iniStore = new OdbcIniStore();

        /// <summary>
        /// Trimmed to "Sys" in SaveDsn, where it replaces "Source" in the user DSN name to form the
        /// system DSN name.
        /// </summary>
        private static readonly string SystemSuffix = " Sys";

        /// <summary>
        /// Created lazily by GetDriverConnection from the builder's connection string at first use,
        /// then reused for the rest of the dialog's life.
        /// </summary>
        private DriverConnection driverConnection;
        /// <summary>
        /// Holds the edited settings and is the property grid's selected object; it stays null when
        /// AppConstants.aau gives no type, and then most actions do nothing.
        /// </summary>
        private DbConnectionStringBuilder connectionBuilder;
        private string driverName;
        private string dsnName;
        private string connectionString;
        /// <summary>
        /// DSN text shown, read-only, in CUSTOM mode; dsnName is still the section that values are
        /// read from.
        /// </summary>
        private string presetDsn;
        /// <summary>
        /// Set only by the four Init methods; OnLoad, OnOkClick, ResetValue and ReadPersistedValues
        /// all branch on it.
        /// </summary>
        private DialogMode dialogMode;
        /// <summary>
        /// When this equals "AUTO", SaveDsn writes both a user DSN and a system DSN instead of a
        /// single one.
        /// </summary>
        private string driverMode;
        /// <summary>
        /// Filled only by BuildConnectionString, so it stays null in the DSN and FILE modes.
        /// </summary>
        private string resultConnectionString;
        /// <summary>
        /// Semicolon-joined "_persist_..." pairs kept out of the property grid; null or empty means
        /// not loaded yet, so several handlers call ReadPersistedValues before use.
        /// </summary>
        private string persistedValues;

        /// <summary>
        /// Loaded on first use by GetResourceManager and shared by every instance of the dialog.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = null;
        /// <summary>
        /// Add-in pages created by LoadAddins; their extra connection text is merged into saves,
        /// and each must accept the mode before OK closes the dialog.
        /// </summary>
        private List<ICustomDsnPage> customPages;

        #endregion

        #region SetDSN

        /// <summary>
        /// Builds the controls and wires the handlers only; no data is loaded until OnLoad, so an
        /// Init method can still be called after construction.
        /// </summary>
        public DsnConfigDialog()
            : base()
        {
            // Any failure here is shown in a message box and swallowed, so the form can exist with
            // only some handlers attached.
            try
            {
                InitializeComponent();

                this.tbDSN.TextChanged += new EventHandler(this.OnDsnTextChanged);
                this.testButton.Click += new EventHandler(this.OnTestClick);
                this.resetButton.Click += new EventHandler(this.OnResetClick);
                this.propertyGridUI.PropertyValueChanged += new PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
                this.cbTables.SelectedIndexChanged += new EventHandler(this.OnTableSelected);
                this.cbTables.DropDown += new EventHandler(this.OnTablesDropDown);
                this.cbTables.DropDownClosed += new EventHandler(this.OnTablesDropDownClosed);
                this.tabControl.SelectedIndexChanged += new EventHandler(this.OnTabChanged);
                this.buttonOk.Click += new EventHandler(this.OnOkClick);
                this.buttonCancel.Click += new EventHandler(this.OnCancelClick);

                this.buttonHelp.Click += new EventHandler(this.OnHelpClick);

                this.HelpButton = true;
                this.HelpButtonClicked += new CancelEventHandler(this.OnHelpButtonClicked);
                this.HelpRequested += new HelpEventHandler(this.OnHelpRequested);

                // Overrides the CenterParent that InitializeComponent sets; a stored placement
                // applied in OnLoad replaces it again.
                this.StartPosition = FormStartPosition.CenterScreen;
                customPages = new List<ICustomDsnPage>();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the connection tab is put into the tab control here; OnLoad adds the tables tab,
        /// LoadAddins adds the add-in pages and then the license tab for non-OEM drivers, which
        /// gives the final tab order. Every caption comes from the "DSNConfigDlg" resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.tabConnection = new TabPage();
            this.tabLicense = new TabPage(); 
            this.propertyGridUI = new PropertyGridControl(null, GetResourceManager());
            this.testButton = new Button();
            this.resetButton = new Button();

            this.tbDSN = new TextBox();
            this.tbLicense = new TextBox();
            this.titleLabel1 = new Label();
            this.groupDSN = new GroupBox();
            this.groupConnProp = new GroupBox();

            this.tabTables = new TabPage();
            this.dataGridView = new DataGridView();
            this.nameColumn = new DataGridViewTextBoxColumn();
            this.typeColumn = new DataGridViewTextBoxColumn();
            this.sizeColumn = new DataGridViewTextBoxColumn();
            this.keyColumn = new DataGridViewTextBoxColumn();
            this.readonlyColumn = new DataGridViewTextBoxColumn();
            this.descColumn = new DataGridViewTextBoxColumn();

            this.labelTips = new Label();
            this.groupTables = new GroupBox();
            this.cbTables = new TableComboBox();
            this.titleLabel2 = new Label();
            this.titleLabel3 = new Label();
            this.titleLabelProdName = new Label();
            this.titleLabelProdVer = new Label();
            this.titleLabelCopyright = new Label();
            this.lbLicenseInfoLicTypeTitle = new Label();
            this.lbLicenseInfoLicTypeValue = new Label();
            this.lbLicenseInfoLicType = new Label();
            this.lbLicenseInfoLicTypeKey = new Label();
            this.licenseTitle = new Label();
            this.buttonOk = new Button();
            this.buttonHelp = new Button();
            this.buttonCancel = new Button();
            this.licenseBuy = new Button();
            this.licenseActive = new Button();
            this.tabControl.SuspendLayout();
            this.tabConnection.SuspendLayout();
            this.tabLicense.SuspendLayout();
            this.tabTables.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(626, 418);
            this.tabControl.TabIndex = 0;
            // 
            // tabConnection
            // 
            this.tabConnection.BackColor = System.Drawing.Color.Transparent;
            this.tabConnection.Controls.Add(this.groupDSN);
            this.tabConnection.Controls.Add(this.groupConnProp);
            this.tabConnection.Location = new System.Drawing.Point(4, 22);
            this.tabConnection.Name = "tabConnection";
            this.tabConnection.Padding = new System.Windows.Forms.Padding(3);
            this.tabConnection.Size = new System.Drawing.Size(618, 392);
            this.tabConnection.TabIndex = 1;
            this.tabConnection.Text = GetResourceManager().GetString("tabConnection.Text"); ;
            this.tabConnection.UseVisualStyleBackColor = true;
            this.tabLicense.BackColor = System.Drawing.Color.Transparent;
            this.tabLicense.Controls.Add(this.titleLabelProdName);
            this.tabLicense.Controls.Add(this.titleLabelProdVer);
            this.tabLicense.Controls.Add(this.titleLabelCopyright);
            this.tabLicense.Controls.Add(this.lbLicenseInfoLicTypeTitle);
            this.tabLicense.Controls.Add(this.lbLicenseInfoLicTypeValue);
            this.tabLicense.Controls.Add(this.lbLicenseInfoLicType);
            this.tabLicense.Controls.Add(this.lbLicenseInfoLicTypeKey);
            this.tabLicense.Controls.Add(this.licenseTitle);
            this.tabLicense.Controls.Add(this.licenseBuy);
            this.tabLicense.Controls.Add(this.tbLicense);
            this.tabLicense.Controls.Add(this.licenseActive);
            this.tabLicense.Location = new System.Drawing.Point(4, 22);
            this.tabLicense.Name = "tabLicense";
            this.tabLicense.Padding = new System.Windows.Forms.Padding(3);
            this.tabLicense.Size = new System.Drawing.Size(618, 392);
            this.tabLicense.TabIndex = 1;
            this.tabLicense.Text = GetResourceManager().GetString("tabLicense.Text"); ;
            this.tabLicense.UseVisualStyleBackColor = true;
            //
            // groupDSN
            //
            this.groupDSN.Anchor = ((AnchorStyles)(((AnchorStyles.Top 
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.groupDSN.Controls.Add(this.titleLabel1);
            this.groupDSN.Controls.Add(this.tbDSN);
            this.groupDSN.Controls.Add(this.testButton);
            this.groupDSN.Controls.Add(this.resetButton);
            this.groupDSN.Location = new System.Drawing.Point(6, 10);
            this.groupDSN.Name = "groupDSN";
            this.groupDSN.Size = new System.Drawing.Size(606, 58);
            this.groupDSN.TabIndex = 23;
            this.groupDSN.TabStop = false;
            this.groupDSN.Text = GetResourceManager().GetString("groupDSN.Text"); 
            // 
            // groupConnProp
            // 
            this.groupConnProp.Anchor = ((AnchorStyles)((((AnchorStyles.Top 
            | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.groupConnProp.Controls.Add(this.propertyGridUI);
            this.groupConnProp.Location = new System.Drawing.Point(6, 74);
            this.groupConnProp.Name = "groupConnProp";
            this.groupConnProp.Size = new System.Drawing.Size(606, 312);
            this.groupConnProp.TabIndex = 24;
            this.groupConnProp.TabStop = false;
            this.groupConnProp.Text = GetResourceManager().GetString("groupConnProp.Text"); ;
            //
            // propertyGridUI
            //
            this.propertyGridUI.Anchor = ((AnchorStyles)((((AnchorStyles.Top 
            | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.propertyGridUI.BackColor = SystemColors.Window;
            this.propertyGridUI.Location = new System.Drawing.Point(12, 26);
            this.propertyGridUI.Name = "propertyGridUI";
            this.propertyGridUI.Size = new System.Drawing.Size(585, 275);
            this.propertyGridUI.TabIndex = 5;
            //
            // testButton
            // 
            this.testButton.Anchor = ((AnchorStyles)((AnchorStyles.Top 
            | AnchorStyles.Right)));
            this.testButton.Location = new System.Drawing.Point(370, 20);
            this.testButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(110, 22);
            this.testButton.TabIndex = 4;
            this.testButton.Text = GetResourceManager().GetString("btTestConnection.Text"); 
            this.testButton.UseVisualStyleBackColor = true;
            //
            // resetButton
            // 
            this.resetButton.Anchor = ((AnchorStyles)((AnchorStyles.Top 
            | AnchorStyles.Right)));
            this.resetButton.Location = new System.Drawing.Point(488, 20);
            this.resetButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(110, 22);
            this.resetButton.TabIndex = 4;
            this.resetButton.Text = GetResourceManager().GetString("btReset.Text"); 
            this.resetButton.UseVisualStyleBackColor = true;
            // 
            // tbDSN
            // 
            this.tbDSN.Anchor = ((AnchorStyles)(((AnchorStyles.Top 
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tbDSN.Location = new System.Drawing.Point(116, 21);
            this.tbDSN.Name = "tbDSN";
            this.tbDSN.Size = new System.Drawing.Size(245, 23);
            // 
            // tbLicense
            // 
            this.tbLicense.Anchor = ((AnchorStyles)(((AnchorStyles.Top 
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tbLicense.Location = new System.Drawing.Point(17, 182);
            this.tbLicense.Name = "tbLicense";
            this.tbLicense.Size = new System.Drawing.Size(195, 20);
            // 
            // titleLabel1
            // 
            this.titleLabel1.AutoSize = true;
            this.titleLabel1.Location = new System.Drawing.Point(9, 24);
            this.titleLabel1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.titleLabel1.Name = "titleLabel1";
            this.titleLabel1.Size = new System.Drawing.Size(101, 13);
            this.titleLabel1.TabIndex = 2;
            this.titleLabel1.Text = GetResourceManager().GetString("titleLabel1.Text"); 
            //
            // tabTables
            // 
            this.tabTables.BackColor = System.Drawing.Color.Transparent;
            this.tabTables.Controls.Add(this.groupTables);
            this.tabTables.Location = new System.Drawing.Point(4, 22);
            this.tabTables.Name = "tabTables";
            this.tabTables.Padding = new System.Windows.Forms.Padding(3);
            this.tabTables.Size = new System.Drawing.Size(618, 392);
            this.tabTables.TabIndex = 1;
            this.tabTables.Text = GetResourceManager().GetString("tabTables.Text"); 
            this.tabTables.UseVisualStyleBackColor = true;
            // 
            // groupTables
            // 
            this.groupTables.Anchor = ((AnchorStyles)((((AnchorStyles.Top 
            | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.groupTables.Controls.Add(this.titleLabel2);
            this.groupTables.Controls.Add(this.titleLabel3);
            this.groupTables.Controls.Add(this.dataGridView);
            this.groupTables.Controls.Add(this.labelTips);
            this.groupTables.Controls.Add(this.cbTables);
            this.groupTables.Location = new System.Drawing.Point(6, 10);
            this.groupTables.Name = "groupTables";
            this.groupTables.Size = new System.Drawing.Size(606, 376);
            this.groupTables.TabIndex = 5;
            this.groupTables.TabStop = false;
            this.groupTables.Text = GetResourceManager().GetString("groupTables.Text"); 
            // 
            // dataGridView
            // 
            this.dataGridView.Anchor = ((AnchorStyles)((((AnchorStyles.Top 
            | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.dataGridView.BackgroundColor = SystemColors.Window;
            this.dataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { 
            this.nameColumn, this.typeColumn, this.sizeColumn, this.keyColumn, this.readonlyColumn, this.descColumn});
            this.dataGridView.GridColor = SystemColors.Control;
            this.dataGridView.Location = new System.Drawing.Point(12, 69);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.ScrollBars = ScrollBars.Both;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(585, 296);
            this.dataGridView.TabIndex = 4;
            this.dataGridView.BorderStyle = BorderStyle.Fixed3D;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

            this.nameColumn.HeaderText = GetResourceManager().GetString("nameColumn.HeaderText"); 
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.typeColumn.HeaderText = GetResourceManager().GetString("typeColumn.HeaderText"); 
            this.typeColumn.Name = "typeColumn";
            this.typeColumn.ReadOnly = true;
            this.typeColumn.Width = 80;
            this.sizeColumn.HeaderText = GetResourceManager().GetString("sizeColumn.HeaderText"); 
            this.sizeColumn.Name = "sizeColumn";
            this.sizeColumn.ReadOnly = true;
            this.sizeColumn.Width = 50;
            this.keyColumn.HeaderText = GetResourceManager().GetString("keyColumn.HeaderText"); 
            this.keyColumn.Name = "keyColumn";
            this.keyColumn.ReadOnly = true;
            this.keyColumn.Width = 50;
            this.readonlyColumn.HeaderText = GetResourceManager().GetString("readonlyColumn.HeaderText"); 
            this.readonlyColumn.Name = "readonlyColumn";
            this.readonlyColumn.ReadOnly = true;
            this.readonlyColumn.Width = 80;
            this.descColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.descColumn.HeaderText = GetResourceManager().GetString("descColumn.HeaderText"); 
            this.descColumn.Name = "descColumn";
            this.descColumn.ReadOnly = true;
            // 
            // labelTips
            //
            this.labelTips.AutoSize = true;
            this.labelTips.Name = "cbTablesTip";
            this.labelTips.TabIndex = 9999;
            this.labelTips.Visible = false;
            // 
            // cbTables
            // 
            this.cbTables.Anchor = ((AnchorStyles)(((AnchorStyles.Top 
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.cbTables.FormattingEnabled = true;
            this.cbTables.Location = new System.Drawing.Point(92, 21);
            this.cbTables.Name = "tableBox";
            this.cbTables.Size = new System.Drawing.Size(505, 22);
            this.cbTables.TabIndex = 2;
            // 
            // titleLabel2
            // 
            this.titleLabel2.AutoSize = true;
            this.titleLabel2.Location = new System.Drawing.Point(9, 24);
            this.titleLabel2.Name = "titleLabel2";
            this.titleLabel2.Size = new System.Drawing.Size(77, 13);
            this.titleLabel2.TabIndex = 1;
            this.titleLabel2.Text = GetResourceManager().GetString("titleLabel2.Text"); 
            // 
            // titleLabel3
            // 
            this.titleLabel3.AutoSize = true;
            this.titleLabel3.Location = new System.Drawing.Point(9, 51);
            this.titleLabel3.Name = "titleLabel3";
            this.titleLabel3.Size = new System.Drawing.Size(50, 13);
            this.titleLabel3.TabIndex = 5;
            this.titleLabel3.Text = GetResourceManager().GetString("titleLabel3.Text"); 
            // 
            // titleLabelProdName
            // 
            this.titleLabelProdName.AutoSize = true;
            this.titleLabelProdName.Location = new System.Drawing.Point(15, 19);
            this.titleLabelProdName.Name = "titleLabelProdName";
            this.titleLabelProdName.Size = new System.Drawing.Size(196, 13);
            this.titleLabelProdName.Text = "";
            // 
            // titleLabelProdVer
            // 
            this.titleLabelProdVer.AutoSize = true;
            this.titleLabelProdVer.Location = new System.Drawing.Point(15, 36);
            this.titleLabelProdVer.Name = "titleLabelProdVer";
            this.titleLabelProdVer.Size = new System.Drawing.Size(144, 13);
            this.titleLabelProdVer.Text = "";
            // 
            // titleLabelCopyright
            // 
            this.titleLabelCopyright.AutoSize = true;
            this.titleLabelCopyright.Location = new System.Drawing.Point(15, 54);
            this.titleLabelCopyright.Name = "titleLabelCopyright";
            this.titleLabelCopyright.Size = new System.Drawing.Size(192, 13);
            this.titleLabelCopyright.Text = "";
            // 
            // lbLicenseInfoLicTypeTitle
            // 
            this.lbLicenseInfoLicTypeTitle.AutoSize = true;
            this.lbLicenseInfoLicTypeTitle.Location = new System.Drawing.Point(15, 72);
            this.lbLicenseInfoLicTypeTitle.Name = "titleLabelLicTypeTitle";
            this.lbLicenseInfoLicTypeTitle.Size = new System.Drawing.Size(93, 13);
            this.lbLicenseInfoLicTypeTitle.Text = GetResourceManager().GetString("lbLicenseInfoCopyright.Text"); ;
            // 
            // lbLicenseInfoLicTypeValue
            // 
            this.lbLicenseInfoLicTypeValue.AutoSize = true;
            this.lbLicenseInfoLicTypeValue.Location = new System.Drawing.Point(15, 110);
            this.lbLicenseInfoLicTypeValue.Name = "titleLabelLicTypeValue";
            this.lbLicenseInfoLicTypeValue.Size = new System.Drawing.Size(53, 13);
            this.lbLicenseInfoLicTypeValue.Text = GetResourceManager().GetString("lbLicenseInfoLicTypeTiltle.Text"); ;
            // 
            // lbLicenseInfoLicType
            // 
            this.lbLicenseInfoLicType.AutoSize = true;
            this.lbLicenseInfoLicType.Location = new System.Drawing.Point(15, 128);
            this.lbLicenseInfoLicType.Height = 23;
            this.lbLicenseInfoLicType.Name = "titleLabelLicType";
            // 
            // lbLicenseInfoLicTypeKey
            // 
            this.lbLicenseInfoLicTypeKey.AutoSize = true;
            this.lbLicenseInfoLicTypeKey.Location = new System.Drawing.Point(15, 145);
            this.lbLicenseInfoLicTypeKey.Height = 23;
            this.lbLicenseInfoLicTypeKey.Name = "licenseKey";
            // 
            // licenseTitle
            // 
            this.licenseTitle.AutoSize = true;
            this.licenseTitle.Location = new System.Drawing.Point(15, 163);
            this.licenseTitle.Name = "lbLicenseActivation";
            this.licenseTitle.Size = new System.Drawing.Size(50, 13);
            this.licenseTitle.TabIndex = 5;
            this.licenseTitle.Text = GetResourceManager().GetString("lbLicenseActivation.Text"); ;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom 
            | AnchorStyles.Right)));
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(396, 437);
            this.buttonOk.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(76, 24);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = GetResourceManager().GetString("btOK.Text"); ;
            this.buttonOk.UseVisualStyleBackColor = true;
            //
            // buttonHelp
            //
            this.buttonHelp.Anchor = ((AnchorStyles)((AnchorStyles.Bottom 
            | AnchorStyles.Right)));
            this.buttonHelp.Location = new System.Drawing.Point(562, 437);
            this.buttonHelp.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(76, 24);
            this.buttonHelp.TabIndex = 7;
            this.buttonHelp.Text = GetResourceManager().GetString("btHelp.Text");
            this.buttonHelp.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom 
            | AnchorStyles.Right)));
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(479, 437);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(76, 24);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = GetResourceManager().GetString("btCancel.Text");
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // licenseBuy
            // 
            this.licenseBuy.Location = new System.Drawing.Point(298, 123);
            this.licenseBuy.Name = "licenseBuy";
            this.licenseBuy.Size = new System.Drawing.Size(90, 20);
            this.licenseBuy.Text = GetResourceManager().GetString("btLicenseInfoBuy.Text"); ;
            this.licenseBuy.UseVisualStyleBackColor = true;
            // 
            // licenseActive
            // 
            this.licenseActive.Location = new System.Drawing.Point(230, 182);
            this.licenseActive.Name = "licenseActive";
            this.licenseActive.Size = new System.Drawing.Size(90, 20);
            this.licenseActive.Text = GetResourceManager().GetString("btLicenseActivate.Text"); ;
            this.licenseActive.UseVisualStyleBackColor = true;
            // 
            // DSNConfigDlg
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(648, 473);
            this.tabControl.Controls.Add(this.tabConnection);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Name = "DSNConfigDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = true;
            this.StartPosition = FormStartPosition.CenterParent;
            this.tabControl.ResumeLayout(false);
            this.tabConnection.ResumeLayout(false);
            this.tabConnection.PerformLayout();
            this.tabLicense.ResumeLayout(false);
            this.tabLicense.PerformLayout();
            this.tabTables.ResumeLayout(false);
            this.tabTables.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #region PInvoke

        /// <summary>
        /// Holds the ShowWindow import that OnLoad calls on the form's handle.
        /// </summary>
        private sealed class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        }

        #endregion

        #endregion

        #region IConfigDialog
        #region Implementation

        public string GetDriverName()
        {
            return this.driverName;
        }

        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Created on first call and cached in a static field, so each later call returns the same
        /// manager.
        /// </summary>
        internal static System.Resources.ResourceManager GetResourceManager()
        {
            if (resourceManager == null)
            {
                resourceManager = new System.Resources.ResourceManager("DSNConfigDlg", typeof(DsnConfigDialog).Assembly);
            }

            return resourceManager;
        }

        /// <summary>
        /// Empty or null input comes back unchanged; otherwise ConnectionValues.i gets the value
        /// and algorithm, and its output replaces the value only when that call returns true.
        /// </summary>
        public string Localize(string value, string algorithm)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            string encoded;
            if (ConnectionValues.i(value, algorithm, out encoded))
            {
                return encoded;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Same pattern as Localize, using ConnectionValues.q: empty input is returned as is, and
        /// the input also comes back unchanged when q returns false.
        /// </summary>
        public string DecodeValue(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            string decoded;
            if (ConnectionValues.q(value, out decoded))
            {
                return decoded;
            }
            else
            {
                return value;
            }
        }

        public string GetDsnText()
        {
            return this.tbDSN.Text;
        }

        public string GetDriverMode()
        {
            return this.driverMode;
        }

        public void SetDriverMode(string mode)
        {
            this.driverMode = mode;
        }

        /// <summary>
        /// Empty until OnLoad has created the builder; afterwards it is the builder's string with
        /// persistedValues appended by CombineConnectionStrings.
        /// </summary>
        public string GetConnectionString()
        {
            return this.connectionBuilder == null ? String.Empty : DriverConnection.CombineConnectionStrings(this.connectionBuilder.ConnectionString, persistedValues);
        }

        /// <summary>
        /// Never returns null, so callers get an empty string when BuildConnectionString has not
        /// run or has failed.
        /// </summary>
        public string GetResultConnectionString()
        {
            return this.resultConnectionString == null ? String.Empty : resultConnectionString;
        }

        /// <summary>
        /// Each Init method only stores the mode and inputs; OnLoad reads them, so the call has to
        /// come before the form is shown.
        /// </summary>
        public void InitFromDsn(string driver, string dsn)
        {
            this.dialogMode = DialogMode.DSN;
            this.driverName = driver;
            this.dsnName = dsn;
        }

        /// <summary>
        /// FILE mode loads from a connection string like COMMON, but OK saves a DSN and the DSN box
        /// stays editable.
        /// </summary>
        public void InitFromEditableConnectionString(string driver, string connection)
        {
            this.dialogMode = DialogMode.FILE;
            this.driverName = driver;
            this.connectionString = connection;
        }

        /// <summary>
        /// COMMON mode loads from a connection string and returns a new one through
        /// GetResultConnectionString on OK.
        /// </summary>
        public void InitFromConnectionString(string driver, string connection)
        {
            this.dialogMode = DialogMode.COMMON;
            this.driverName = driver;
            this.connectionString = connection;
        }

        /// <summary>
        /// CUSTOM mode reads values from the "ODBC" section of dsn and shows preset as the fixed
        /// DSN text.
        /// </summary>
        public void InitFromDsnWithPreset(string driver, string dsn, string preset)
        {
            this.dialogMode = DialogMode.CUSTOM;
            this.driverName = driver;
            this.dsnName = dsn;
            this.presetDsn = preset;
        }

        #endregion

        #region DSN Config

        /// <summary>
        /// Runs in a fixed order: help-button layout, the tables tab, builder creation,
        /// mode-specific loading, driver-name resolution, title, persisted values, add-ins, and
        /// finally the stored window placement. Add-ins and placement depend on driverName, so
        /// resolution has to come first.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Captured before GetHelpFile runs, because GetHelpFile sets an empty driverName to
            // AppConstants.t; the captured value tells whether resolution from the connection
            // string is still needed.
            string initialDriverName = this.driverName;
            if( String.IsNullOrEmpty(this.GetHelpFile())
                && this.Controls.IndexOf(this.buttonHelp) > -1 )
            {
                this.Controls.Remove(this.buttonHelp);
                // 83 is the gap between the Help and Cancel positions (562 - 479), so Cancel moves
                // to 562 and OK to 479, and no hole is left where Help was.
                int delta = 83;
                buttonOk.Location += new Size(delta, 0);
                buttonCancel.Location += new Size(delta, 0);
            }
            NativeMethods.ShowWindow(this.Handle, 4/*SW_SHOWNOACTIVATE*/);
            base.OnLoad(e);

            // Added after base.OnLoad so it follows the connection tab; LoadAddins later adds
            // pages behind it.
            tabControl.Controls.Add(this.tabTables);

            this.AlignTableBox();

            // Without a builder type, no builder is created and the whole load block is skipped;
            // the grid stays empty and the test, save and table actions find no builder.
            Type builderType = AppConstants.aau;
            if (builderType != null)
            {
                connectionBuilder = Activator.CreateInstance(builderType) as DbConnectionStringBuilder;
                connectionBuilder.BrowsableConnectionString = false;
                this.propertyGridUI.SelectedObject = connectionBuilder;

                this.propertyGridUI.q(new MyBrowsableAttribute());


                // Load modes and the OK button: COMMON and FILE always allow OK; DSN and CUSTOM
                // allow it only when a DSN name is shown, and OnDsnTextChanged keeps it in step
                // later.
                switch (this.dialogMode)
                {
                    case DialogMode.COMMON:
                        this.LoadConnectionString(this.connectionString);
                        this.buttonOk.Enabled = true;
                        break;
                    case DialogMode.FILE:
                        this.LoadConnectionString(this.connectionString);
                        this.tbDSN.Enabled = true;
                        this.buttonOk.Enabled = true;
                        break;
                    case DialogMode.DSN:
                        this.LoadDsn(this.dsnName);
                        this.buttonOk.Enabled = !string.IsNullOrEmpty(this.tbDSN.Text);
                        break;
                    case DialogMode.CUSTOM:
                        this.LoadCustomDsn(this.dsnName);
                        this.buttonOk.Enabled = !string.IsNullOrEmpty(this.tbDSN.Text);
                        break;
                }

                // Only when no driver was passed in: DRIVER in the connection string is tried
                // first, then its DSN, then "DSN=" plus dsnName. If nothing resolves, driverName
                // keeps the AppConstants.t fallback set by GetHelpFile.
                if ( (this.dialogMode == DialogMode.COMMON 
                        || this.dialogMode == DialogMode.FILE
                        || this.dialogMode == DialogMode.DSN
                        ) 
                    && String.IsNullOrEmpty(initialDriverName))
                {
                    string resolvedDriver = this.ResolveDriverName(this.connectionString);
                    if (String.IsNullOrEmpty(resolvedDriver) && !String.IsNullOrEmpty(this.dsnName))
                    {
                        resolvedDriver = this.ResolveDriverName("DSN=" + this.dsnName);
                    }
                    if (!String.IsNullOrEmpty(resolvedDriver))
                    {
                        driverName = resolvedDriver;
                    }
                }

                this.Text = this.driverName + " " + GetResourceManager().GetString("title2.Text");

                // An empty "Remote Connector Location" is filled with a fixed subfolder of the
                // driver's registry install directory. Any failure, including a builder without
                // that key, is swallowed so loading goes on.
                if (this.connectionBuilder != null && !String.IsNullOrEmpty(this.connectionBuilder.ConnectionString))
                {
                    try
                    {
                        object obj = this.connectionBuilder["Remote Connector Location"];
                        String path = obj as String;
                        if (String.IsNullOrEmpty(path))
                        {
                            String installDir = DsnConfigDialog.GetInstallDir(this.driverName);
                            if (!String.IsNullOrEmpty(installDir))
                            {
                                path = System.IO.Path.Combine(installDir, @"QuickBooksRemoteConnector\4.0");
                                this.connectionBuilder["Remote Connector Location"] = path;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // Read after the mode-specific load so that dsnName may already come from a "dsn" key
            // in the connection string.
            this.persistedValues = this.ReadPersistedValues();

            this.propertyGridUI.PropertySort = PropertySort.CategorizedAlphabetical;

            this.LoadAddins();


            try
            {
                // Values are stored as left, top, width and height by OnClosed; any other count or
                // a read failure keeps the default placement.
                int[] dialogSizePos = DsnConfigDialog.ReadDialogPositions(driverName, "DSNDialogPositions");
                if (dialogSizePos != null && 4 == dialogSizePos.Length)
                {
                    Size dialogSize = new Size(dialogSizePos[2], dialogSizePos[3]);

                    Point dialogStartPos = new Point(dialogSizePos[0], dialogSizePos[1]);

                    // The start point is clamped so the whole window fits on its screen; on a
                    // 1920x1080 screen, a stored 1800,50 with width 648 and height 473 moves to
                    // 1272,50.
                    Rectangle workingBounds = Screen.FromControl(this).Bounds;
                    Point lowerLeftBound = new Point(0, 0);
                    Point upperRightBound = new Point(workingBounds.Width - dialogSize.Width, workingBounds.Height - dialogSize.Height);

                    dialogStartPos.X = Math.Max(dialogStartPos.X, lowerLeftBound.X);
                    dialogStartPos.X = Math.Min(dialogStartPos.X, upperRightBound.X);
                    dialogStartPos.Y = Math.Max(dialogStartPos.Y, lowerLeftBound.Y);
                    dialogStartPos.Y = Math.Min(dialogStartPos.Y, upperRightBound.Y);

                    this.Location = dialogStartPos;
                    this.Size = dialogSize;
                }
            }
            catch {};
        }

        /// <summary>
        /// Stores the final placement as "left,top,width,height" under the driver's registry key; a
        /// missing key or a write error is ignored.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                string dialogSizePos = string.Format("{0},{1},{2},{3}", this.Left, this.Top, this.Width, this.Height);
                DsnConfigDialog.SaveRegistryValue(this.driverName, "DSNDialogPositions", dialogSizePos);
            }
            catch {};

            base.OnClosed(e);
        }

        /// <summary>
        /// Looks under HKLM SOFTWARE\&lt;AppConstants.H&gt;\&lt;instRegValue&gt;, then the
        /// Wow6432Node copy, and returns the InstallDir string. It returns null when no key, no
        /// value or an error occurs.
        /// </summary>
        private static string GetInstallDir(string instRegValue)
        {
            RegistryKey hKeyLocalMachine = Microsoft.Win32.Registry.LocalMachine;
            string installDir = null;
            RegistryKey regKey;

            try
            {
                regKey = hKeyLocalMachine.OpenSubKey("SOFTWARE\\" + AppConstants.H + "\\" + instRegValue);

                if (regKey == null)
                {
                    regKey = hKeyLocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + AppConstants.H + "\\" + instRegValue);
                }

                if (regKey != null)
                {
                    installDir = regKey.GetValue("InstallDir") as string;
                }
            }
            catch
            {
            }

            return installDir;
        }

        /// <summary>
        /// Opens the same key pair as GetInstallDir for writing and only sets the value when one
        /// exists; nothing is created, and errors are swallowed.
        /// </summary>
        private static void SaveRegistryValue(string instRegValue, string valueName, string value)
        {
            RegistryKey hKeyLocalMachine = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                RegistryKey regKey = hKeyLocalMachine.OpenSubKey("SOFTWARE\\" + AppConstants.H + "\\" + instRegValue, true);

                if (regKey == null)
                {
                    regKey = hKeyLocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + AppConstants.H + "\\" + instRegValue, true);
                }

                if (regKey != null)
                {
                    regKey.SetValue(valueName, value);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Reads from the same key pair read-only; a missing key, a missing value or any exception
        /// gives null.
        /// </summary>
        private static string ReadRegistryValue(string instRegValue, string valueName)
        {
            RegistryKey hKeyLocalMachine = Microsoft.Win32.Registry.LocalMachine;
            string result;

            try
            {
                RegistryKey regKey = hKeyLocalMachine.OpenSubKey("SOFTWARE\\" + AppConstants.H + "\\" + instRegValue, false);

                if (regKey == null)
                {
                    regKey = hKeyLocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + AppConstants.H + "\\" + instRegValue, false);
                }

                if (regKey != null)
                {
                    result = (String)regKey.GetValue(valueName, null);
                }
                else
                {
                    result = null;
                }
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Splits the stored text on commas and accepts only four fields; each trimmed field is
        /// passed to KeywordHelper.nm with 0 as its fallback argument.
        /// </summary>
        private static int[] ReadDialogPositions(string instRegValue, string valueName)
        {
            string storedValue = DsnConfigDialog.ReadRegistryValue(instRegValue, valueName);

            if (!string.IsNullOrEmpty(storedValue))
            {
                string[] dialogSizePos = storedValue.Split(',');
                if (dialogSizePos.Length == 4)
                {
                    return new int[] 
                    {
                        KeywordHelper.nm(dialogSizePos[0].Trim(), 0),
                        KeywordHelper.nm(dialogSizePos[1].Trim(), 0),
                        KeywordHelper.nm(dialogSizePos[2].Trim(), 0),
                        KeywordHelper.nm(dialogSizePos[3].Trim(), 0)
                    };
                }
            }

            return null;
        }

        #endregion

        #region Form Closing
        /// <summary>
        /// Cancels any close while DialogResult is None; OnOkClick relies on this to keep the form
        /// open after a failed save.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {

            bool noResult = this.DialogResult == DialogResult.None;

            if (noResult)
            {
                e.Cancel = true;
            }


            base.OnClosing(e);
        }

        #endregion

        #region Layout and add-ins

        /// <summary>
        /// Keeps the combo box's right edge fixed and starts it 10 pixels after the label; with the
        /// designer sizes, label right 86 and box right 597 give left 96 and width 501.
        /// </summary>
        private void AlignTableBox()
        {
            int right = this.cbTables.Right;
            int left = this.titleLabel2.Right + 10;
            this.cbTables.Left = left;
            this.cbTables.Width = right - left;
        }

        /// <summary>
        /// The version text and numbers filled by LicenseManager.q are discarded except the version
        /// text, which alone decides the result through LicenseManager.d.
        /// </summary>
        private bool IsServerLicensed()
        {
            int build = 0;
            int revision = 0;
            string versionNumber = "";
            LicenseManager.q(out versionNumber, out build, ref revision);
            bool isValid = LicenseManager.d(versionNumber);
            return isValid;
        }

        /// <summary>
        /// Loads add-in tab pages from the assembly named by the driver's "Remoting" setting, then
        /// chooses the grid's property set from DisplayProperties, and for non-OEM drivers adds the
        /// license tab and its button handlers.
        /// </summary>
        private void LoadAddins()
        {
            string addinPath;
            // A positive return count means the setting was found; without it no add-in is loaded,
            // and the property and license steps below still run.
            if (0 < this.iniStore.ReadSettingAuto(this.driverName, "Remoting", "", out addinPath, OdbcIniStore.DriverIniFileName))
            {
                string folder = System.IO.Path.GetDirectoryName(addinPath);
                string file = System.IO.Path.GetFileName(addinPath);
                // Forces the file into a "4.0" subfolder: "C:\x\addin.dll" becomes
                // "C:\x\4.0\addin.dll", while a path already in "4.0" is left unchanged.
                if (!folder.EndsWith("4.0"))
                {
                    folder = System.IO.Path.Combine(folder, "4.0");
                }

                addinPath = System.IO.Path.Combine(folder, file);
                this.tabControl.SuspendLayout();


                // Computed once before the loop so each page gets the same answer.
                bool isServerLicensed = this.IsServerLicensed();
                try
                {
                    Assembly assembly = Assembly.LoadFile(addinPath);
                    // Pages are created only when the assembly contains this marker type;
                    // otherwise the assembly is ignored.
                    if (assembly.GetType("MelmeTro.ODBC.Remoting.Program") != null)
                    {
                        int tag = 0;
                        Type[] types = assembly.GetTypes();
                        foreach (Type type in types)
                        {
                            // Any concrete type that implements the named page interface becomes a
                            // tab; tag numbers the page names custom_page_0, custom_page_1 and so
                            // on.
                            if (!type.IsAbstract && type.GetInterface("TorreDex.ICustomDSNPage") != null)
                            {
                                try
                                {
                                    ICustomDsnPage dlg = Activator.CreateInstance(type) as ICustomDsnPage;

                                    TabPage page = new TabPage();
                                    page.BackColor = System.Drawing.Color.Transparent;
                                    Control control = dlg.u();
                                    control.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
                                    page.Location = new Point(4, 22);
                                    page.Name = "custom_page_" + (tag++);
                                    page.Padding = new Padding(3);
                                    page.Size = new Size(618, 392);
                                    page.TabIndex = 1;
                                    page.Text = dlg.Y();
                                    page.UseVisualStyleBackColor = true;
                                    page.Controls.Add(control);

                                    dlg.i(this);
                                    // Unlicensed servers still get the page, but it receives the
                                    // notice text first.
                                    if (!isServerLicensed)
                                    {
                                        dlg.j("A server license is required to enable {0}.");
                                    }
                                    this.tabControl.Controls.Add(page);
                                    customPages.Add(dlg);
                                }
                                catch
                                {
                                    // A single failing page shows this message and the loop moves
                                    // on; a failure to load the assembly itself is swallowed
                                    // without notice.
                                    System.Windows.Forms.MessageBox.Show("An add-in page can't be loaded.", "ODBC " + GetResourceManager().GetString("title2.Text"));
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

            // Only a "Required" match against DisplayProperties selects M on the grid; anything
            // else, including the "All" default, selects W.
            string requiredDisplay = this.GetDisplayProperties(this.driverName);
            if (KeywordHelper.nF("Required", requiredDisplay))
            {
                propertyGridUI.M();
            }
            else
            {
                propertyGridUI.W();
            }
            // The license tab and its Buy and Activate handlers exist only for non-OEM drivers,
            // and they are wired here once per load.
            if (!this.IsOem(this.driverName))
            {
                this.tabControl.Controls.Add(this.tabLicense);
                this.UpdateLicenseInfo();
                this.licenseBuy.Click += new EventHandler(this.OnBuyClick);
                this.licenseActive.Click += new EventHandler(this.OnActivateClick);
            }
        }

        #endregion

        #region Clickevents

        /// <summary>
        /// OK tracks whether a DSN name is typed; the COMMON and FILE modes also pass through this
        /// when the text changes.
        /// </summary>
        private void OnDsnTextChanged(object sender, EventArgs e)
        {
            this.buttonOk.Enabled = !string.IsNullOrEmpty(tbDSN.Text);
        }

        /// <summary>
        /// Sends the current builder string, driver name and DSN text to ConfigureDataSource, which
        /// may also update persistedValues by reference. The button is disabled and a wait cursor
        /// is shown until the call returns or throws.
        /// </summary>
        private void OnTestClick(object sender, EventArgs e)
        {
            bool succeeded = false;
            string errorMessage = string.Empty;
            if (this.connectionBuilder != null)
            {

                DriverConnection connection;
                connection = new DriverConnection(null);
                try
                {
                    this.testButton.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;

                    // Persisted values are loaded on demand here, as in the table and column
                    // loaders, because ResetValue clears them.
                    if (String.IsNullOrEmpty(this.persistedValues))
                    {
                        this.persistedValues = this.ReadPersistedValues();
                    }
                    if (this.connectionBuilder != null && this.connectionBuilder.ConnectionString != null)
                    {
                        succeeded = connection.ConfigureDataSource(this.connectionBuilder.ConnectionString, this.GetDriverName(), this.GetDsnText(), out errorMessage, ref this.persistedValues);
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                    this.testButton.Enabled = true;
                }
            }

            // With no builder, succeeded stays false and the generic invalid-configuration message
            // is shown.
            String msg = ErrorFactory.E("The connection test was successful.");
                        
            if (!succeeded)
            {
                msg = string.IsNullOrEmpty(errorMessage) ? ErrorFactory.E("Cannot connect to the server: invalid configuration.") : errorMessage;
            }

            System.Windows.Forms.MessageBox.Show(msg, "ODBC " + GetResourceManager().GetString("title2.Text"));
        }

        /// <summary>
        /// Clears persisted values, removes them from storage and resets OAuth tokens through
        /// ResetValue, then reports success without checking a result.
        /// </summary>
        private void OnResetClick(object sender, EventArgs e)
        {
            this.ResetValue();

            string msg = ErrorFactory.E("Reset connection successful.");

            System.Windows.Forms.MessageBox.Show(msg, "ODBC " + GetResourceManager().GetString("title2.Text"));
        }

        /// <summary>
        /// Switching to the tables tab loads the list at most once per change of settings; when the
        /// load fills items and nothing is selected, index 1 is chosen. If that is an "add new"
        /// entry, OnTableSelected moves on past it.
        /// </summary>
        private void OnTabChanged(object sender, EventArgs e)
        {

            if (tabControl.SelectedTab == this.tabTables)
            {
                if (this.LoadTables(false))
                {
                    if (this.cbTables.SelectedIndex < 0 && this.cbTables.Items.Count > 1)
                    {
                        this.cbTables.SelectedIndex = 1;
                    }
                }
            }
        }

        private void OnTablesDropDown(object sender, System.EventArgs e)
        {
            this.LoadTables(false);
        }

        /// <summary>
        /// Clearing the Tag lets the next LoadTables fetch the list again with the changed
        /// settings.
        /// </summary>
        private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            this.cbTables.Tag = null;
        }

        /// <summary>
        /// Acts on the two "add new" entries that LoadTables puts at the top of the list: the table
        /// entry opens a procedure dialog filled from the connection's data type names, and the
        /// view entry opens a schema dialog. A successful dialog clears the Tag and reloads,
        /// selecting the new item.
        /// </summary>
        private void OnTablesDropDownClosed(object sender, System.EventArgs e)
        {
            if (GetResourceManager().GetString("TEXT_TABLE_ADD_NEW.Text").Equals((string)cbTables.SelectedItem))
            {
                ProcedureDialog procedureDialog = new ProcedureDialog();
                try
                {
                    // The handler passed here is handed to M in the finally block, so the dialog
                    // never keeps a reference to this form.
                    procedureDialog.p(this.OnProcedureExecute);
                    bool found = false;
                    DriverConnection connection = new DriverConnection(null);
                    if (String.IsNullOrEmpty(this.persistedValues))
                    {
                        this.persistedValues = this.ReadPersistedValues();
                    }
                    String str = (this.connectionBuilder != null && this.connectionBuilder.ConnectionString != null) ? this.connectionBuilder.ConnectionString : null;
                    String combined = DriverConnection.CombineConnectionStrings(str, persistedValues);
                    // The builder string is combined with the persisted values first, and the call
                    // may replace persistedValues through the ref argument.
                    RowList<string> names = connection.GetDataTypeNames(combined, ref this.persistedValues);
                    ColumnEnumerator<string> enumerator = names.k();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            String name = enumerator.get_Current();
                            if (!string.IsNullOrEmpty(name))
                            {
                                found = true;
                                procedureDialog.T(PathResolver.y(driverName, name));
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }

                    // With no non-empty names, the dialog is not shown and a message says no
                    // schema procedure was found.
                    if (found)
                    {
                        if (procedureDialog.ShowDialog() == DialogResult.OK)
                        {
                            this.cbTables.Tag = null;
                            this.LoadTables(true);
                        }

                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(ErrorFactory.E("No procedure to create the schema was found."));
                    }
                }
                finally {
                    procedureDialog.M(this.OnProcedureExecute);
                }
            }
            else if (GetResourceManager().GetString("TEXT_VIEW_ADD_NEW.Text").Equals((string)cbTables.SelectedItem))
            {
                // The same pairing as the procedure dialog: OnSchemaCreate is passed to T before
                // the dialog is shown and to k in the finally block.
                SchemaDialog schemaDialog = new SchemaDialog();
                schemaDialog.T(this.OnSchemaCreate);
                try
                {
                    if (schemaDialog.ShowDialog() == DialogResult.OK)
                    {
                        this.cbTables.Tag = null;
                        this.LoadTables(true);
                    }
                }
                finally {
                    schemaDialog.k(this.OnSchemaCreate);
                }
            }
        }


        /// <summary>
        /// Copies every entry of args.X() into a parameter list and runs the procedure named by
        /// args.p() on a new DriverConnection. The outcome and message are written back through S
        /// and W, so without a builder the call reports false with no message.
        /// </summary>
        private void OnProcedureExecute(object sender, ProcedureEventArgs args)
        {

            ColumnBinder parameters = new ColumnBinder();

            foreach (string key in args.X().Keys)
            {
                parameters.Add(new ColumnValue(key, args.X()[key]));
            }

            string message;
            args.S(false);
            args.W(null);
            if (this.connectionBuilder != null)
            {
                args.S(new DriverConnection(null).ExecuteProcedure(this.connectionBuilder.ConnectionString, args.p(), parameters, out message, ref this.persistedValues));
                args.W(message);
            }
        }

        /// <summary>
        /// Both outputs on args start cleared, success is reported only after the built statement
        /// has executed, and any exception's message is handed back instead of being thrown.
        /// </summary>
        private void OnSchemaCreate(object sender, SchemaEventArgs args)
        {
            try
            {
                args.n(false);
                args.M(null);
                if (this.GetDriverConnection() == null)
                {
                    return;
                }
                SageConnection session = this.GetDriverConnection().GetSession();
                if (session != null)
                {
                    ServiceContext context = session.GetDriver();
                    RequestBuilder builder = new RequestBuilder(context);
                    builder.d(true);
                    builder.NQ(new ClientInfo(args.q()));
                    builder.O(ParsedStatement.Parse(args.b()).AsSelectModel());
                    RequestSender sender2 = RequestSender.h(context);
                    sender2.f(builder);
                    string query = sender2.q();
                    StatementBase statement = session.CreateDatabaseAccess().Vz(session, 1, query);
                    statement.Execute(null);
                    args.n(true);
                }
            }
            catch (Exception e)
            {
                args.M(e.Message);
            }
        }

        /// <summary>
        /// While LoadTables is filling the list, the Tag is "LOADING" and selection changes are
        /// ignored. Picking an "add new" entry jumps to the first real item, whose index equals the
        /// number of "add new" entries present: 0, 1 or 2.
        /// </summary>
        private void OnTableSelected(object sender, System.EventArgs e)
        {
            if (!"LOADING".Equals(cbTables.Tag))
            {

                if (GetResourceManager().GetString("TEXT_TABLE_ADD_NEW.Text").Equals((string)cbTables.SelectedItem) || GetResourceManager().GetString("TEXT_VIEW_ADD_NEW.Text").Equals((string)cbTables.SelectedItem))
                {
                    int firstIndex = 0;
                    if (CanCreateTables())
                    {
                        firstIndex++;
                    }
                    if (CanCreateViews(this.GetDriverConnection()))
                    {
                        firstIndex++;
                    }

                    if (cbTables.Items.Count > firstIndex)
                    {
                        cbTables.SelectedIndex = firstIndex;
                    }
                }
                else
                {
                    this.LoadColumns();
                }
            }
        }

        /// <summary>
        /// Setting Cancel first is needed, since OnClosing blocks any close while DialogResult is
        /// None.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnHelpRequested(object sender, HelpEventArgs e)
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
        /// Reads the Help path from the driver ini, with driverName falling back to AppConstants.t.
        /// Any failure falls through to a message that names the file when the path has one; for
        /// example, "C:\x\help.chm" is reported as "help.chm".
        /// </summary>
        private void ShowHelpTopic(string topic)
        {
            string helpFile = "";
            if (String.IsNullOrEmpty(this.driverName))
            {
                this.driverName = AppConstants.t;
            }
            if (0 < this.iniStore.ReadSettingAuto(this.driverName, "Help", "", out helpFile, OdbcIniStore.DriverIniFileName))
            {
                if (!string.IsNullOrEmpty(helpFile))
                {
                    try
                    {
                        if (string.IsNullOrEmpty(topic))
                        {
                            System.Windows.Forms.Help.ShowHelp(this, helpFile);
                        }
                        else
                        {
                            System.Windows.Forms.Help.ShowHelp(this, helpFile, HelpNavigator.Topic, topic);
                        }

                        return;
                    }
                    catch
                    {
                    }
                }
            }


            string fileName = System.IO.Path.GetFileName(helpFile);
            if (string.IsNullOrEmpty(fileName))
            {
                System.Windows.Forms.MessageBox.Show(ErrorFactory.E("The help file cannot be opened."));
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(ErrorFactory.E("The help file '{0}' cannot be opened.", fileName));
            }
        }

        /// <summary>
        /// Opens a fixed ordering address, with a lower-cased name inserted, through the shell's
        /// default handler.
        /// </summary>
        private void OnBuyClick(object sender, EventArgs e)
        {
            string url = string.Format("https://www.contoso.example/drivers/{0}/order/odbc/", "GaltaLor".ToLower());
            Process.Start(url);
        }

        /// <summary>
        /// Sends the typed key and this assembly's folder to the SYS_ACTIVATELICENSE procedure on a
        /// license session. The tab is refreshed on success, and any error is shown in a message
        /// box.
        /// </summary>
        private void OnActivateClick(object sender, EventArgs e)
        {
            if (KeywordHelper.Qk(this.tbLicense.Text))
            {
                System.Windows.Forms.MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // CodeBase is a file URI, so it is converted to a local path and unescaped before the
            // folder is taken.
            String codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            string assemblyPath = System.Uri.UnescapeDataString(new Uri(codeBase).LocalPath);
            String assemblyFolder = System.IO.Path.GetDirectoryName(assemblyPath);

            ColumnBinder parameters = new ColumnBinder();
            parameters.Add(new ColumnValue("ProductKey", this.tbLicense.Text));
            parameters.Add(new ColumnValue("FileLocation", assemblyFolder));


            SageConnection session = null;
            StatementBase statement = null;
            IRowSet rows = null;
            try
            {
                session = new LicenseSession("NO_LICENSE");

                statement = session.CreateDatabaseAccess().Vz(session, 4, "SYS_ACTIVATELICENSE");
                rows = statement.Execute(parameters);

                UpdateLicenseInfo();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Cleans up rows, then the statement, then the session, each in its own try so
                // that one failure does not skip the rest.
                if (rows != null)
                {
                    try
                    {
                        rows.CloseSource();
                    }
                    catch { }
                }
                if (statement != null)
                {
                    try
                    {
                        statement.Reset();
                    }
                    catch { }
                }
                if (session != null)
                {
                    try
                    {
                        session.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Saves the DSN in the DSN and FILE modes and builds a result string in COMMON and CUSTOM.
        /// Each add-in page must then accept the mode, and the first refusal stops the loop.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            bool succeeded = true;

            switch (this.dialogMode)
            {
                case DialogMode.COMMON:
                    succeeded = this.BuildConnectionString();
                    break;
                case DialogMode.DSN:
                case DialogMode.FILE:
                    succeeded = this.SaveDsn();
                    break;
                case DialogMode.CUSTOM:
                    succeeded = this.BuildConnectionString();
                    break;

                default:
                    succeeded = false;
                    break;
            }

            if (succeeded)
            {
                foreach(ICustomDsnPage page in this.customPages)
                {
                    if( !page.F(this.dialogMode) )
                    {
                        succeeded = false;
                        break;
                    }
                }
            }

            // Any failure sets DialogResult to None, which overrides the OK result taken from the
            // button and makes OnClosing cancel the close.
            if (succeeded)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.DialogResult = DialogResult.None;
            }
        }

        #endregion

        #region Update agreement and registry
        /// <summary>
        /// Shows dsnName in an editable box and copies each DSN entry that matches a builder
        /// display name into the builder. The return value is the builder's resulting string, or
        /// empty when there is no builder, driver or DSN name.
        /// </summary>
        private string LoadDsn(string dsn)
        {
            this.tbDSN.Text = this.dsnName;
            this.tbDSN.Enabled = true;

            DbConnectionStringBuilder builder;
            if (this.connectionBuilder != null && !String.IsNullOrEmpty(driverName) && !String.IsNullOrEmpty(this.dsnName))
            {
                builder = new DbConnectionStringBuilder();
                string keys;
                // A null key name asks for the list of keys, which comes back as one string
                // separated by NUL characters.
                iniStore.ReadSettingAuto(dsn, null, "", out keys, OdbcIniStore.IniFileName);
                if (!String.IsNullOrEmpty(keys))
                {
                    String[] keyNames = keys.Split('\0');
                    foreach (String key in keyNames)
                    {
                        string value;
                        string displayName;
                        // Keys are stored under the builder's display names, so a key with no
                        // matching display name is skipped.
                        if (DsnConfigDialog.TryGetDisplayName(key, out displayName))
                        {
                            iniStore.ReadSettingAuto(dsn, key, "", out value, OdbcIniStore.IniFileName);
                            if (ConnectionValues.W(value))
                            {
                                value = DecodeValue(value);
                            }

                            if (!String.IsNullOrEmpty(value))
                            {
                                builder.Add(displayName, value);
                            }
                        }
                    }
                }

                // The builder's current string is kept when nothing matched, so an empty DSN does
                // not wipe out the defaults.
                if (builder.Count > 0)
                {
                    this.connectionBuilder.ConnectionString = builder.ConnectionString;
                }

                return connectionBuilder.ConnectionString;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Clears persisted values in memory and in storage for the current mode, and gathers any
        /// "other" string and OAuth settings location on the way. The tokens at those locations are
        /// then reset, and the builder's Other value is searched for further locations.
        /// </summary>
        private void ResetValue()
        {
            this.persistedValues = "";

            String otherValue = "";
            String oauthLocation = "";
            // In DSN mode, the single "_persist_" entry is overwritten with an empty value rather
            // than removed.
            if (this.dialogMode == DialogMode.DSN)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    this.iniStore.WriteSetting(this.dsnName, "_persist_", "", OdbcIniStore.IniFileName);
                    this.iniStore.ReadSettingAuto(this.dsnName, "other", "", out otherValue, OdbcIniStore.IniFileName);
                }
            }
            else if (this.dialogMode == DialogMode.CUSTOM)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    String keys;
                    iniStore.ReadSetting(this.dsnName, "ODBC", null, out keys);
                    if (!String.IsNullOrEmpty(keys))
                    {
                        // Key lists in the "ODBC" section are split on ';'; every "_persist_" key
                        // is removed, and the "other" and OAuth location values are kept for the
                        // token reset.
                        foreach (String key in keys.Split(';'))
                        {
                            if (key != null)
                            {
                                if (key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    iniStore.RemoveEntry(this.dsnName, "ODBC", key, "");
                                }
                                if (key.Equals("other", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    iniStore.ReadSetting(this.dsnName, "ODBC", key, out otherValue);
                                }
                                // Spaces are removed before the prefix test, so "OAuth Settings
                                // Location" also matches.
                                if (key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    iniStore.ReadSetting(this.dsnName, "ODBC", key, out oauthLocation);
                                }
                            }
                        }
                    }
                }
            }
            else if (this.dialogMode == DialogMode.COMMON || this.dialogMode == DialogMode.FILE)
            {
                // Rebuilds connectionString without any "_persist_" keys or empty values,
                // re-quoting each value with ConnectionParser.G.
                if (!String.IsNullOrEmpty(this.connectionString))
                {
                    ConfigSection section = ConnectionParser.v(this.connectionString);
                    IMetaObject keyEnumerator = section.y();
                    StringBuilder remaining = new StringBuilder();
                    while (keyEnumerator.wV())
                    {
                        string key = keyEnumerator.wj() as string;
                        if (key != null)
                        {
                            if (!key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                string value = section.v(key) as string;
                                if (!string.IsNullOrEmpty(value))
                                {
                                    if( 0 < remaining.Length)
                                    {
                                        remaining.Append(";");
                                    }
                                    remaining.Append(key).Append("=").Append(ConnectionParser.G(value));
                                }
                            }
                            if (key.Equals("other", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                otherValue = section.v(key) as string;
                            }
                            if (key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                oauthLocation = section.v(key) as string;
                            }
                        }
                    }
                    this.connectionString = remaining.ToString();
                }
            }

            // An OAuth location inside "other" is used only when none was found directly; the loop
            // stops at the first match either way.
            if (!String.IsNullOrEmpty(otherValue))
            {
                ConfigSection otherSection = ConnectionParser.v(otherValue);
                IMetaObject otherKeys = otherSection.y();
                while (otherKeys.wV())
                {
                    string key = otherKeys.wj() as string;
                    if (key != null && key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (String.IsNullOrEmpty(oauthLocation))
                        {
                            oauthLocation = otherSection.v(key) as string;
                        }
                        break;
                    }
                }
            }

            if(!String.IsNullOrEmpty(oauthLocation))
            {
                this.ResetToken(oauthLocation);
            }

            // Every OAuth location in the builder's Other value has its token reset, not just the
            // first.
            if (this.connectionBuilder != null)
            {
                String builderOther = this.connectionBuilder["Other"] as string;
                ConfigSection otherSection = ConnectionParser.v(builderOther);
                IMetaObject otherKeys = otherSection.y();
                while (otherKeys.wV())
                {
                    string key = otherKeys.wj() as string;
                    if (key != null && key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        oauthLocation = otherSection.v(key) as string;
                        this.ResetToken(oauthLocation);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the settings object from the folder; when A() is true and M() is also true, it is
        /// rebuilt for "OAuthSettings.txt" inside that folder, and J() then runs on whichever
        /// object remains.
        /// </summary>
        private void ResetToken(string tokenfolderpath)
        {
            OAuthSettingsFile settingsFile = new OAuthSettingsFile(tokenfolderpath);
            if (settingsFile.A())
            {
                if (settingsFile.M())
                {
                    settingsFile = new OAuthSettingsFile(KeywordHelper.y(tokenfolderpath, "OAuthSettings.txt"));
                }
                settingsFile.J();
            }
        }

        /// <summary>
        /// Gathers the "_persist_" values for the current mode and decodes each one. CUSTOM and
        /// COMMON join them as "key=value" pairs with ';', for example "_persist_a=x;_persist_b=y".
        /// FILE mode and empty results give null.
        /// </summary>
        private string ReadPersistedValues()
        {
            string persisted = null;
            if (this.dialogMode == DialogMode.DSN)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    iniStore.ReadSettingAuto(this.dsnName, "_persist_", "", out persisted, OdbcIniStore.IniFileName);
                    persisted = this.DecodeValue(persisted);
                }
            }
            else if (this.dialogMode == DialogMode.CUSTOM)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    String keys;
                    iniStore.ReadSetting(this.dsnName, "ODBC", null, out keys);
                    if (!String.IsNullOrEmpty(keys))
                    {
                        StringBuilder result = new StringBuilder();
                        foreach (String key in keys.Split(';'))
                        {
                            if (key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                string value;
                                iniStore.ReadSetting(this.dsnName, "ODBC", key, out value);
                                if (!string.IsNullOrEmpty(value))
                                {
                                    if( 0 < result.Length)
                                    {
                                        result.Append(";");
                                    }
                                    result.Append(key).Append("=").Append(this.DecodeValue(value));
                                }
                            }
                        }

                        persisted = result.ToString();
                    }
                }
            }
            else if (this.dialogMode == DialogMode.COMMON)
            {
                if (!String.IsNullOrEmpty(this.connectionString))
                {
                    ConfigSection section = ConnectionParser.v(this.connectionString);
                    IMetaObject keyEnumerator = section.y();
                    StringBuilder result = new StringBuilder();
                    while (keyEnumerator.wV())
                    {
                        string key = keyEnumerator.wj() as string;
                        if (!string.IsNullOrEmpty(key) 
                            && key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            string value = section.v(key) as string;
                            if (!string.IsNullOrEmpty(value))
                            {
                                if( 0 < result.Length)
                                {
                                    result.Append(";");
                                }
                                result.Append(key).Append("=").Append(this.DecodeValue(value));
                            }
                        }
                    }
                    persisted = result.ToString();
                }
            }

            // Maps an empty result to null, so callers can test with IsNullOrEmpty and read the
            // values again later.
            return string.IsNullOrEmpty(persisted) ? null : persisted;
        }

        /// <summary>
        /// CUSTOM counterpart of LoadDsn: it reads the "ODBC" section's ';'-separated key list,
        /// shows the preset DSN text read-only, and only fills the builder when matches were found.
        /// </summary>
        private void LoadCustomDsn(string dsn)
        {
            this.tbDSN.Text = this.presetDsn;
            this.tbDSN.Enabled = false;

            if (this.connectionBuilder != null && !String.IsNullOrEmpty(driverName) && !String.IsNullOrEmpty(this.dsnName))
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                string keys;
                iniStore.ReadSetting(this.dsnName, "ODBC", null, out keys);
                if (!String.IsNullOrEmpty(keys))
                {
                    String[] keyNames = keys.Split(';');
                    foreach (String key in keyNames)
                    {
                        string value;
                        string displayName;
                        if (DsnConfigDialog.TryGetDisplayName(key, out displayName))
                        {
                            iniStore.ReadSetting(this.dsnName, "ODBC", key, out value);
                            if (ConnectionValues.W(key))
                            {
                                value = DecodeValue(value);
                            }

                            if (!String.IsNullOrEmpty(value))
                            {
                                builder.Add(displayName, value);
                            }
                        }
                    }
                }

                if (builder.Count > 0)
                {
                    this.connectionBuilder.ConnectionString = builder.ConnectionString;
                }
            }
        }

        /// <summary>
        /// Returns the first builder property whose DisplayNameAttribute passes KeywordHelper.ne
        /// against the key. Properties without the attribute are skipped, and when nothing passes,
        /// displayName is "" and the result is false.
        /// </summary>
        private static bool TryGetDisplayName(string key, out string displayName)
        {
            displayName = "";

            Type builderType = AppConstants.aau;
            foreach (PropertyInfo property in builderType.GetProperties())
            {
                DisplayNameAttribute[] attributes = (DisplayNameAttribute[])property.GetCustomAttributes(typeof(DisplayNameAttribute), true);
                if (attributes.Length > 0)
                {
                    if (KeywordHelper.ne(key, attributes[0].DisplayName))
                    {
                        displayName = attributes[0].DisplayName;
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Extended properties

        /// <summary>
        /// Created once from the builder string and the persisted values, which it may update by
        /// reference; later edits to the settings do not rebuild it.
        /// </summary>
        private DriverConnection GetDriverConnection()
        {
            if (this.driverConnection == null)
            {
                String combined = DriverConnection.CombineConnectionStrings(this.connectionBuilder.ConnectionString, this.persistedValues);
                this.driverConnection = DriverConnection.FromConnectionString(combined, ref this.persistedValues);
            }
            return this.driverConnection;
        }

        /// <summary>
        /// True when the license catalog lists at least one procedure for the CreateSchema feature.
        /// </summary>
        private static bool CanCreateTables()
        {
            String[] procedures = ProviderSetup.LicenseCatalog.y(CacheFeature.CreateSchema);
            bool available = procedures != null && procedures.Length > 0;
            return available;
        }

        /// <summary>
        /// False without a connection or session; otherwise the answer depends on the RealDB
        /// application setting and the session's Location setting.
        /// </summary>
        private static bool CanCreateViews(DriverConnection connection)
        {
            if (connection == null)
            {
                return false;
            }

            SageConnection session = connection.GetSession();
            if (session == null)
            {
                return false;
            }

            string location = session.GetStringSetting("Location");

            bool available = !KeywordHelper.nF(AppSettings.y("RealDB"), "TRUE") && !KeywordHelper.Qk(location);

            return available;
        }
        #endregion

        #region Update DSN
        #region Selected by add file

        /// <summary>
        /// A "dsn" key switches to loading that DSN and then overlaying any of its keys found in
        /// the string, so DSN User=a with string user=b yields User=b. Without a DSN, the string
        /// goes straight into the builder. The DSN box ends up editable and showing the DSN only in
        /// the first case, because LoadDsn re-enables it.
        /// </summary>
        private void LoadConnectionString(string value)
        {
            this.tbDSN.Text = "";
            this.tbDSN.Enabled = false;

            string dsn = string.Empty;

            ConfigSection section = ConnectionParser.v(value);


            if (section.ContainsKey("dsn"))
            {
                dsn = section.v("dsn") as string;
            }

            if (!KeywordHelper.Qk(dsn))
            {
                this.dsnName = dsn;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                ConnectionStringParser parser = new ConnectionStringParser(this.LoadDsn(this.dsnName));
                ConnectionStringPair pair = parser.h();
                while (pair != null)
                {
                    // Keys are looked up in lower case, and the overlay applies only to keys the
                    // DSN already had, so keys found only in the string are dropped.
                    if (pair.L != null && section.ContainsKey(pair.L.ToLower()) )
                    {
                        builder.Add(pair.L, section.v(pair.L.ToLower()));
                    }
                    else
                    {
                        builder.Add(pair.L, pair.y);
                    }

                    pair = parser.h();
                }

                this.connectionBuilder.ConnectionString = builder.ConnectionString;                
            }
            else if (this.connectionBuilder != null && !String.IsNullOrEmpty(value))
            {
                this.connectionBuilder.ConnectionString = value;
            }
        }

        /// <summary>
        /// In AUTO mode, the user DSN flags follow which ODBCINST.INI registry views hold the
        /// driver: both give UserDsn32|UserDsn, the WOW view alone gives UserDsn32, and otherwise
        /// UserDsn. The system flags are chosen the same way.
        /// </summary>
        private bool SaveDsn()
        {
            if ("AUTO".Equals(driverMode))
            {
                RegistryKey nativeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + driverName);
                RegistryKey wowKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + driverName);

                DriverFlags userFlags = DriverFlags.UserDsn;
                if (wowKey != null)
                {
                    userFlags = DriverFlags.UserDsn32;
                }
                if (nativeKey != null)
                {
                    userFlags |= DriverFlags.UserDsn;
                }

                bool userCreated = this.CreateDsn(tbDSN.Text, userFlags);

                DriverFlags systemFlags = DriverFlags.SystemDsn;
                if (wowKey != null)
                {
                    systemFlags = DriverFlags.SystemDsn32;
                }
                if (nativeKey != null)
                {
                    systemFlags |= DriverFlags.SystemDsn;
                }

                // The system DSN name swaps "Source" for "Sys", so "Demo Source" becomes "Demo
                // Sys", and a name without "Source" is reused as it is.
                string systemDsn = this.tbDSN.Text.Replace("Source", SystemSuffix.Trim());
                
                bool systemCreated = this.CreateDsn(systemDsn, systemFlags);

                // Both DSNs are always attempted, and the save counts as successful only when both
                // were created.
                return userCreated && systemCreated;
            }
            else
            {
                // Outside AUTO mode, the flags come from DriverConfig.h() and one DSN is written.
                return this.CreateDsn(tbDSN.Text, DriverConfig.h());
            }
        }

        /// <summary>
        /// Merges the builder string with each add-in page's text, picks the encryption algorithm,
        /// and writes every key with its trimmed value. Values for keys that ConnectionValues.b
        /// flags are first passed through Localize, and the persisted values are written last under
        /// "_persist_".
        /// </summary>
        private void WriteDsnValues(string dsn, DriverFlags flags)
        {
            StringBuilder combined = new StringBuilder(connectionBuilder.ConnectionString);
            foreach (ICustomDsnPage page in customPages)
            {
                if (!string.IsNullOrEmpty(page.I()))
                {
                    combined.Append(";").Append(page.I());
                }
            }

            // The algorithm is looked up by keyword, then by property name, then both again inside
            // the OTHER value; errors in that last step are ignored and the algorithm stays empty.
            string algorithm = this.GetValue(combined.ToString(), ConnectionOptions.EncryptionAlgorithmKeyword);

            algorithm = String.IsNullOrEmpty(algorithm) ? this.GetValue(combined.ToString(), ConnectionOptions.EncryptionAlgorithmProperty) : algorithm;
            if (String.IsNullOrEmpty(algorithm))
            {
                string other = this.GetValue(combined.ToString(), "OTHER");
                try
                {
                    algorithm = GetValue(other, ConnectionOptions.EncryptionAlgorithmKeyword);
                    algorithm = String.IsNullOrEmpty(algorithm) ? this.GetValue(other, ConnectionOptions.EncryptionAlgorithmProperty) : algorithm;
                }
                catch (Exception)
                {

                }
            }

            
            // The session is built only to be passed to ConnectionValues.b for each key.
            SageConnection session = new LicenseSession("dummy");
            ConfigSection section = ConnectionParser.v(combined.ToString());
            IMetaObject keyEnumerator = section.y();
            while (keyEnumerator.wV())
            {
                string key = keyEnumerator.wj() as string;
                if (!String.IsNullOrEmpty(key))
                {
                    string value = section.v(key) as string;
                    if (value != null)
                    {
                        value = value.Trim();
                    }
                    if (ConnectionValues.b(session, key))
                    {
                        value = this.Localize(value, algorithm);
                    }
                    
                    DriverConfig.M(flags, dsn, key, value);
                }
            }

            if (!string.IsNullOrEmpty(this.persistedValues))
            {
                DriverConfig.M(flags, dsn, "_persist_", Localize(this.persistedValues, algorithm));
            }
        }

        /// <summary>
        /// A failure in DriverConfig.f is shown and returns false before anything else is written;
        /// otherwise DriverConfig.y runs and the values are written.
        /// </summary>
        private bool CreateDsn(string dsn, DriverFlags flags)
        {
            try
            {
                DriverConfig.f(flags, dsn, driverName);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            DriverConfig.y(flags, dsn);

            this.WriteDsnValues(dsn, flags);

            return true;
        }

        #endregion

        #region Selected by add file
        /// <summary>
        /// Produces resultConnectionString from a fresh builder of the same type, using the same
        /// merging, algorithm lookup and per-key handling as WriteDsnValues, with persisted values
        /// appended. It returns false only when that type cannot be created.
        /// </summary>
        private bool BuildConnectionString()
        {
            this.resultConnectionString = null;

            DbConnectionStringBuilder builder = Activator.CreateInstance(AppConstants.aau) as DbConnectionStringBuilder;
            if (builder != null)
            {
                StringBuilder combined = new StringBuilder(connectionBuilder.ConnectionString);
                foreach (ICustomDsnPage page in customPages)
                {
                    if (!string.IsNullOrEmpty(page.I()))
                    {
                        combined.Append(";").Append(page.I());
                    }
                }

                string algorithm = this.GetValue(combined.ToString(), ConnectionOptions.EncryptionAlgorithmKeyword);

                algorithm = String.IsNullOrEmpty(algorithm) ? this.GetValue(combined.ToString(), ConnectionOptions.EncryptionAlgorithmProperty) : algorithm;
                if (String.IsNullOrEmpty(algorithm))
                {
                    string other = this.GetValue(combined.ToString(), "OTHER");
                    algorithm = GetValue(other, ConnectionOptions.EncryptionAlgorithmKeyword);
                    algorithm = String.IsNullOrEmpty(algorithm) ? this.GetValue(other, ConnectionOptions.EncryptionAlgorithmProperty) : algorithm;
                }

                
                SageConnection session = new LicenseSession("dummy");
                ConfigSection section = ConnectionParser.v(combined.ToString());
                IMetaObject keyEnumerator = section.y();
                while (keyEnumerator.wV())
                {
                    string key = keyEnumerator.wj() as string;
                    if (!String.IsNullOrEmpty(key))
                    {

                        string value = section.v(key) as string;
                        if (value != null)
                        {
                            value = value.Trim();
                        }
                        if (ConnectionValues.b(session, key))
                        {
                            value = this.Localize(value, algorithm);
                        }
                        builder.Add(key, value);
                    }
                }
                // The persisted values go into the result but never into the property grid's
                // builder.
                this.resultConnectionString = DriverConnection.CombineConnectionStrings(builder.ConnectionString, this.persistedValues);

                return true;
            }

            return false;
        }

        #endregion
        #endregion

        #region Update tables/ views
        /// <summary>
        /// The Tag works as a state flag: "LOADED" and "LOADING" skip the fetch and return false.
        /// It is set to "LOADED" in the finally block even after an error, so only a settings
        /// change or a created table or view triggers a new fetch.
        /// </summary>
        private bool LoadTables(bool selectNew)
        {
            string state = this.cbTables.Tag as string;
            if ("LOADED".Equals(state) || "LOADING".Equals(state))
            {
                return false;
            }

            // Upper-cased copies of the old items let selectNew find the entry that was just
            // created, whatever its case.
            System.Collections.Generic.List<string> previousItems = new System.Collections.Generic.List<string>();
            if (this.cbTables.Items.Count > 0)
            {
                foreach (string item in cbTables.Items)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        previousItems.Add(item.ToUpper());
                    }
                }
            }


            bool loaded = false;

            string[] tablesViews = null;
            try
            {
                this.labelTips.Text = GetResourceManager().GetString("TEXT_TABLE_LOADING.Text");
                // Centers the loading label over the combo box; a 505-pixel box at left 92 and a
                // 105-pixel label give x = 92 + 200 = 292.
                int x = cbTables.Left + (cbTables.Width - this.labelTips.PreferredWidth) / 2;
                int y = cbTables.Top + (cbTables.Height - this.labelTips.PreferredHeight) / 2;
                this.labelTips.Location = new Point(x, y);
                this.labelTips.Visible = true;

                this.labelTips.BackColor = Color.White;
                this.Refresh();

                if (String.IsNullOrEmpty(this.persistedValues))
                {
                    this.persistedValues = this.ReadPersistedValues();
                }

                string combined = DriverConnection.CombineConnectionStrings(this.connectionBuilder.ConnectionString, this.persistedValues);
                tablesViews = new DriverConnection(null).GetTables(combined, ref this.persistedValues);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Error: {0}", e.Message));
            }
            finally
            {
                this.labelTips.Visible = false;
            }

            // The selection is read before the list is cleared, so the old item can be selected
            // again if it still exists.
            string previousSelection = (string)cbTables.SelectedItem;
            string selection = previousSelection;
            try {
                // Setting "LOADING" first stops the SelectedIndex and Items changes below from
                // reaching OnTableSelected.
                cbTables.Tag = "LOADING";

                cbTables.SelectedIndex = -1;

                dataGridView.Rows.Clear();
                cbTables.Items.Clear();
                if (tablesViews != null)
                {
                    foreach (string tablesView in tablesViews)
                    {
                        if (!string.IsNullOrEmpty(tablesView))
                        {
                            cbTables.Items.Add(tablesView);

                            // When several items are new, the last one in list order becomes the
                            // selection.
                            if (selectNew && !previousItems.Contains(tablesView.ToUpper()))
                            {
                                selection = tablesView;
                            }
                        }
                    }
                }

                // The view entry is inserted first and the table entry is then put in front of it,
                // so the table entry sits at index 0 when both are present.
                if (CanCreateViews(this.GetDriverConnection()))
                {
                    cbTables.Items.Insert(0, GetResourceManager().GetString("TEXT_VIEW_ADD_NEW.Text"));
                }

                if (CanCreateTables())
                {
                    cbTables.Items.Insert(0, GetResourceManager().GetString("TEXT_TABLE_ADD_NEW.Text"));
                }

                loaded = tablesViews != null && tablesViews.Length > 0;
            }
            finally
            {
                // Selecting after the Tag is "LOADED" lets OnTableSelected load the columns of the
                // chosen item.
                cbTables.Tag = "LOADED";
                if (!string.IsNullOrEmpty(selection))
                {
                    cbTables.SelectedItem = selection;
                }
            }

            return loaded;
        }

        /// <summary>
        /// Clears the grid, then fills one row per column array, taking indexes 0 to 5 as name,
        /// type, size, key, read-only and description; each array needs at least six entries.
        /// </summary>
        private void LoadColumns()
        {
            this.dataGridView.Rows.Clear();
            string table = this.cbTables.SelectedItem as string;
            if (!string.IsNullOrEmpty(table))
            {
                System.Collections.Generic.List<string[]> columns = null;

                if (String.IsNullOrEmpty(this.persistedValues))
                {
                    this.persistedValues = this.ReadPersistedValues();
                }

                string combined = DriverConnection.CombineConnectionStrings(this.connectionBuilder.ConnectionString, this.persistedValues);

                columns = new DriverConnection(null).GetColumns(combined, table, ref this.persistedValues);

                if (columns != null)
                {
                    foreach (string[] column in columns)
                    {
                        int rowIndex = this.dataGridView.Rows.Add();
                        if (rowIndex > -1)
                        {
                            DataGridViewRow row = this.dataGridView.Rows[rowIndex];
                            row.Cells["nameColumn"].Value = column[0];
                            row.Cells["typeColumn"].Value = column[1];
                            row.Cells["sizeColumn"].Value = column[2];
                            row.Cells["keyColumn"].Value = column[3];
                            row.Cells["readonlyColumn"].Value = column[4];
                            row.Cells["descColumn"].Value = column[5];
                        }
                    }
                }
            }
        }
        #endregion

        #region Info
        /// <summary>
        /// The texts and visible controls come from the license check: beta with days left or
        /// expired, valid trial, valid full license with its key, expired trial, or the plain
        /// message. Only a valid non-trial license hides the Buy, key entry and Activate controls.
        /// </summary>
        private void UpdateLicenseInfo()
        {
            int daysLeft = -1;

            string message;
            bool isBeta = false;
            bool isValid = false;
            bool isTrial = false;

            isValid = LicenseManager.n(out message, out isBeta, out isTrial, out daysLeft);
            if (isBeta)
            {
                if (daysLeft > 0)
                {
                    this.lbLicenseInfoLicType.Text = String.Format(GetResourceManager().GetString("INFO_BETA"), daysLeft);
                }
                else
                {
                    this.lbLicenseInfoLicType.Text = String.Format(GetResourceManager().GetString("INFO_BETA_EXPIRED"), daysLeft);
                }
            }
            else
            {
                if (isValid)
                {
                    if (isTrial)
                    {
                        this.lbLicenseInfoLicType.Text = String.Format(GetResourceManager().GetString("INFO_TRIAL"), daysLeft);
                    }
                    else
                    {
                        this.lbLicenseInfoLicType.Text = message;
                        this.lbLicenseInfoLicTypeKey.Text = EditionInfo.aat();
                    }
                }
                else
                {
                    if (isTrial)
                    {
                        this.lbLicenseInfoLicType.Text = String.Format(GetResourceManager().GetString("INFO_TRIAL_EXPIRED"), daysLeft);
                    }
                    else
                    {
                        this.lbLicenseInfoLicType.Text = message;
                    }
                }
            }

            this.titleLabelProdName.Text = AppConstants.o;
            this.titleLabelProdVer.Text = string.Format(GetResourceManager().GetString("lbLicenseInfoProdVer.Text"), "20.0.7703.0", isBeta ? "Beta" : "Release");
            this.titleLabelCopyright.Text = string.Format("{0} - {1}", "Contoso Ltd.", "www.contoso.example");

            if (isValid && !isTrial)
            {
                this.lbLicenseInfoLicTypeKey.Visible = true;
                this.licenseBuy.Visible = false;

                this.licenseTitle.Visible = false;
                this.tbLicense.Visible = false;
                this.licenseActive.Visible = false;
            }
            else
            {
                this.lbLicenseInfoLicTypeKey.Visible = false;
                this.licenseBuy.Visible = true;
                // Buy is placed 15 pixels to the right of the license-type label, whose width
                // follows its text.
                this.licenseBuy.Left = this.lbLicenseInfoLicType.Left + this.lbLicenseInfoLicType.Size.Width + 15;

                this.licenseActive.Visible = true;
            }
        }
        #endregion

        #region Addin's other function
        /// <summary>
        /// Returns the trimmed value of the first key that passes KeywordHelper.ne against keyword
        /// with a non-null value, or null for an empty string or no match.
        /// </summary>
        private string GetValue(String connection, string keyword)
        {
            if (!string.IsNullOrEmpty(connection))
            {
                ConfigSection section = ConnectionParser.v(connection);
                IMetaObject keyEnumerator = section.y();
                while (keyEnumerator.wV())
                {
                    string key = keyEnumerator.wj() as string;
                    if (!string.IsNullOrEmpty(key))
                    {
                        string value = section.v(key) as string;
                        if (KeywordHelper.ne(keyword, key) && value != null)
                        {
                            return value.Trim();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses DRIVER when present; otherwise the DSN's entry in the data sources section of the
        /// DSN ini gives the driver name, and null or empty means nothing was found.
        /// </summary>
        private string ResolveDriverName(string connection)
        {
            string driver = this.GetValue(connection, "DRIVER");
            if (String.IsNullOrEmpty(driver))
            {
                string dsn = this.GetValue(connection, "DSN");
                if (!String.IsNullOrEmpty(dsn))
                {
                    this.iniStore.ReadSettingAuto(OdbcIniStore.DataSourcesSection, dsn, "", out driver, OdbcIniStore.IniFileName);
                }
            }

            return driver;
        }

        /// <summary>
        /// Only an OEM value equal to "TRUE", in any case, counts; a missing value or any other
        /// text is false.
        /// </summary>
        private bool IsOem(string driver)
        {
            string oem;
            this.iniStore.ReadSettingAuto(driver, "OEM", "", out oem, OdbcIniStore.DriverIniFileName);
            if (oem != null && oem.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets an empty driverName to AppConstants.t as a side effect; OnLoad depends on this. It
        /// returns the configured Help path or an empty string.
        /// </summary>
        private string GetHelpFile()
        {
            String helpFile = "";
            if (String.IsNullOrEmpty(this.driverName))
            {
                this.driverName = AppConstants.t;
            }
            if( 0 < this.iniStore.ReadSettingAuto(this.driverName, "Help", "", out helpFile, OdbcIniStore.DriverIniFileName) )
            {
                if (!string.IsNullOrEmpty(helpFile))
                {
                    return helpFile;
                }
            }

            return helpFile;
        }

        /// <summary>
        /// Only a null read maps to "All"; an empty value is returned as it is, and LoadAddins
        /// treats both the same because neither passes the "Required" test.
        /// </summary>
        private string GetDisplayProperties(string driver)
        {
            string display;
            this.iniStore.ReadSettingAuto(driver, "DisplayProperties", "", out display, OdbcIniStore.DriverIniFileName);
            if (display == null)
            {
                return "All";
            }
            return display;
        }
        #endregion
    }
}
