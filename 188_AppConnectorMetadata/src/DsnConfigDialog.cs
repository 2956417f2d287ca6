/*
 * Shows a tabbed Windows Forms dialog for configuring an ODBC-style data source. A property grid
 * edits a driver-specific connection string builder, a tables tab lists tables and their columns
 * over a live connection, and a license tab shows license status and activation. Add-in tabs can
 * also be loaded from an assembly. One of the four Set...Config methods chooses the mode and input
 * before the dialog is shown. OnLoad then creates the builder, fills it from DSN settings, a file
 * DSN or a connection string, and restores the saved window position. On OK the mode decides
 * whether values go into DSN registry entries or come back as a connection string, and the shared
 * persistedValues string carries "_persist_" entries between reads, connection calls and saves.
 */
using System; using System.Collections.Generic; using System.ComponentModel; using System.Data; using System.Diagnostics;
using System.IO; using System.Net; using System.Reflection; using System.Text; using System.Web; using System.Windows.Forms;

using System.Runtime.InteropServices;
using System.Drawing;

using System.Resources;

using System.Data.Common;

using System.Transactions;

namespace App.Connector.Metadata
{
    /// <summary>
    /// Callers choose a mode through SetDsnConfig, SetSystemDsnConfig, SetUserDsnConfig or
    /// SetFileDsnConfig before showing the dialog. Afterwards they read the outcome through
    /// GetDsnName, GetDsnText, BuildConnectionString and GetResultConnection.
    /// </summary>
    class DsnConfigDialog : System.Windows.Forms.Form, IDsnConfigDialog
    {
        /// <summary>
        /// Returns the driverName field. OnLoad may have filled it from the connection string or
        /// the DSN settings when no driver was passed in, and GetHelpFile replaces an empty value
        /// with the default driver name.
        /// </summary>
        public string GetDsnName() { return this.driverName; }

        /// <summary>
        /// The combo's Tag holds the load state of the table list: "LOADING" while items are being
        /// replaced, "LOADED" after a load attempt, and null when the next tab visit or drop-down
        /// must fetch again.
        /// </summary>
        TableComboBox tableBox;
        private TabControl tabControl;
        private TabPage connectionTab;
        private TabPage licenseTab;
        private TabPage tablesTab;
        private Label dsnLabel;
        private GroupBox dsnGroup;
        private GroupBox propertiesGroup;
        private TextBox dsnTextBox;
        private TextBox productKeyTextBox;
        private Button okButton;
        private Button testButton;
        private Button resetButton;
        private Button cancelButton;
        private Button helpButton;
        private Button buyButton;
        private Button activateButton;
        private PropertyGridPanel propertyGrid;
        DataGridView columnsGrid;
        private Label loadingLabel;
        private Label tableLabel;
        private Label columnsLabel;
        private Label productNameLabel;
        private Label productVersionLabel;
        private Label companyLabel;
        private Label copyrightLabel;
        private Label licenseTypeTitleLabel;
        private Label licenseTypeLabel;
        private Label licenseInfoLabel;
        private Label activationLabel;
        private GroupBox tablesGroup;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn typeColumn;
        private DataGridViewTextBoxColumn sizeColumn;
        private DataGridViewTextBoxColumn keyColumn;
        private DataGridViewTextBoxColumn readonlyColumn;
        private DataGridViewTextBoxColumn descColumn;
        /// <summary>
        /// Created on first use by GetConnectionHelper and then reused by the view-support check
        /// and by view creation. The other connection calls build their own ConnectionHelper each
        /// time.
        /// </summary>
        ConnectionHelper connectionHelper;
        /// <summary>
        /// Created in OnLoad from DriverInfo.ConnectionStringBuilderType and shown in the property
        /// grid. It stays null when that type is null; BuildConnectionString then returns an empty
        /// string and the connection test is skipped.
        /// </summary>
        private DbConnectionStringBuilder builder;
        /// <summary>
        /// Also serves as the section name for driver settings and as the last part of the registry
        /// path used for the install directory and the window position.
        /// </summary>
        private String driverName;
        /// <summary>
        /// Holds the DSN name in EditDsn mode and the file path in FileDsn mode.
        /// LoadConnectionString sets it to the value of a "dsn" key when the input string has one.
        /// </summary>
        private String dsnName;
        private String inputConnectionString;
        private String dsnDisplayName;
        private bool settingsLoaded;
        /// <summary>
        /// Chosen by the Set...Config methods. It drives which loader OnLoad runs, which save path
        /// OnOkClick takes, and where ReadPersistedValues and ResetConnection look.
        /// </summary>
        private ConfigMode mode;
        /// <summary>
        /// When this is exactly "AUTO", SaveDsn writes both a user DSN and a system DSN; any other
        /// value writes one DSN to the default target.
        /// </summary>
        private String driverMode;
        /// <summary>
        /// Set only by BuildResult, which covers the UserDsn and FileDsn modes. It stays null
        /// otherwise, and GetResultConnection reports null as an empty string.
        /// </summary>
        private string resultConnectionString;
        private readonly static string X64Suffix = " x64";
        private readonly static string SysSuffix = " Sys";
        /// <summary>
        /// Semicolon-separated "_persist_..." pairs. ReadPersistedValues never returns an empty
        /// string, only null, so IsNullOrEmpty checks re-read it lazily. Connection helper calls
        /// receive it by ref and may replace it, and saves store it under "_persist_".
        /// </summary>
        private string persistedValues;
        /// <summary>
        /// These keys, like the block near the end of the class, are looked up through
        /// GetResourceManager. ResourceManager.GetString returns null for a key that is not
        /// present, which leaves a control's text empty.
        /// </summary>
        private static readonly string LicenseTabKey = "tabLicense.Text";
        private readonly static string TableLoadingKey = "TEXT_TABLE_LOADING.Text";
        private readonly static string TableAddNewKey = "TEXT_TABLE_ADD_NEW.Text";
        private readonly static string ViewAddNewKey = "TEXT_VIEW_ADD_NEW.Text";
        private readonly static string ConnectionTabKey = "tabConnection.Text";

        /// <summary>
        /// Standard designer disposal: releases the components container when disposing, then lets
        /// the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Reads values from the driver INI, the DSN INI and file DSNs, and writes the "_persist_"
        /// entries that ResetConnection clears.
        /// </summary>
        SettingsStore settings = new SettingsStore();
        /// <summary>
        /// Creates and lays out every control, with localized texts from the resource manager. Only
        /// the connection tab is added to the tab control here. OnLoad adds the tables tab,
        /// LoadExtensions adds add-in tabs and, for non-OEM drivers, the license tab, so the tab
        /// order follows that sequence.
        /// </summary>
        private void InitializeComponent() {
            this.tabControl = new System.Windows.Forms.TabControl(); this.connectionTab = new System.Windows.Forms.TabPage(); this.licenseTab = new System.Windows.Forms.TabPage();
            this.propertyGrid = new PropertyGridPanel((System.Attribute)null, DsnConfigDialog.GetResourceManager()); this.testButton = new System.Windows.Forms.Button(); this.resetButton = new System.Windows.Forms.Button(); this.dsnTextBox =
            new System.Windows.Forms.TextBox(); this.productKeyTextBox = new System.Windows.Forms.TextBox(); this.dsnLabel = new System.Windows.Forms.Label(); this.dsnGroup = new System.Windows.Forms.GroupBox();
            this.propertiesGroup = new System.Windows.Forms.GroupBox(); this.tablesTab = new System.Windows.Forms.TabPage(); this.columnsGrid = new System.Windows.Forms.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn(); this.typeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn(); this.sizeColumn
            = new System.Windows.Forms.DataGridViewTextBoxColumn(); this.keyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn(); this.readonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn(); this.descColumn
            = new System.Windows.Forms.DataGridViewTextBoxColumn(); this.loadingLabel = new System.Windows.Forms.Label(); this.tablesGroup = new System.Windows.Forms.GroupBox(); this.tableBox = new TableComboBox(); this.tableLabel = new System.Windows.Forms.Label();
            this.columnsLabel = new System.Windows.Forms.Label(); this.productNameLabel = new System.Windows.Forms.Label(); this.productVersionLabel = new System.Windows.Forms.Label(); this.companyLabel = new System.Windows.Forms.Label(); this.copyrightLabel = new System.Windows.Forms.Label();
            this.licenseTypeTitleLabel = new System.Windows.Forms.Label(); this.licenseTypeLabel = new System.Windows.Forms.Label(); this.licenseInfoLabel = new System.Windows.Forms.Label(); this.activationLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button(); this.helpButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button(); this.buyButton = new System.Windows.Forms.Button(); this.activateButton = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout(); this.connectionTab.SuspendLayout(); this.licenseTab.SuspendLayout(); this.tablesTab.SuspendLayout(); ((System.ComponentModel.ISupportInitialize)(this.columnsGrid)).BeginInit(); this.SuspendLayout();
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Location = new System.Drawing.Point(12, 12); this.tabControl.Name = "tabControl"; this.tabControl.SelectedIndex = 0; this.tabControl.Size = new System.Drawing.Size(626, 418); this.tabControl.TabIndex = 0;
            this.connectionTab.BackColor = System.Drawing.Color.Transparent; this.connectionTab.Controls.Add(this.dsnGroup); this.connectionTab.Controls.Add(this.propertiesGroup); this.connectionTab.Location = new System.Drawing.Point(4, 22); this.connectionTab.Name = "o";
            this.connectionTab.Padding = new System.Windows.Forms.Padding(3); this.connectionTab.Size = new System.Drawing.Size(618, 392); this.connectionTab.TabIndex = 1; this.connectionTab.Text = DsnConfigDialog.GetResourceManager().GetString(ConnectionTabKey); this.connectionTab.UseVisualStyleBackColor = true;
            this.licenseTab.BackColor = System.Drawing.Color.Transparent; this.licenseTab.Controls.Add(this.productNameLabel); this.licenseTab.Controls.Add(this.productVersionLabel); this.licenseTab.Controls.Add(this.companyLabel); this.licenseTab.Controls.Add(this.copyrightLabel); this.licenseTab.Controls.Add(this.licenseTypeTitleLabel); this.licenseTab.Controls.Add(this.licenseTypeLabel); this.licenseTab.Controls.Add(this.licenseInfoLabel); this.licenseTab.Controls.Add(this.activationLabel); this.licenseTab.Controls.Add(this.buyButton); this.licenseTab.Controls.Add(this.productKeyTextBox); this.licenseTab.Controls.Add(this.activateButton);
            this.licenseTab.Location = new System.Drawing.Point(4, 22); this.licenseTab.Name = "tabLicense"; this.licenseTab.Padding = new System.Windows.Forms.Padding(3); this.licenseTab.Size = new System.Drawing.Size(618, 392); this.licenseTab.TabIndex = 1; this.licenseTab.Text = DsnConfigDialog.GetResourceManager().GetString(LicenseTabKey); this.licenseTab.UseVisualStyleBackColor = true;
            this.dsnGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dsnGroup.Controls.Add(this.dsnLabel); this.dsnGroup.Controls.Add(this.dsnTextBox); this.dsnGroup.Controls.Add(this.testButton); this.dsnGroup.Controls.Add(this.resetButton); this.dsnGroup.Location = new System.Drawing.Point(6, 10); this.dsnGroup.Name = "H";
            this.dsnGroup.Size = new System.Drawing.Size(606, 58); this.dsnGroup.TabIndex = 23; this.dsnGroup.TabStop = false;
            this.dsnGroup.Text = DsnConfigDialog.GetResourceManager().GetString(DsnGroupKey);
            this.propertiesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.propertiesGroup.Controls.Add(this.propertyGrid); this.propertiesGroup.Location = new System.Drawing.Point(6, 74); this.propertiesGroup.Name = "d"; this.propertiesGroup.Size = new System.Drawing.Size(606, 312); this.propertiesGroup.TabIndex = 24; this.propertiesGroup.TabStop = false; this.propertiesGroup.Text = DsnConfigDialog.GetResourceManager().GetString(ConnPropGroupKey);
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.BackColor = System.Drawing.SystemColors.Window; this.propertyGrid.Location = new System.Drawing.Point(12, 26); this.propertyGrid.Name = "y"; this.propertyGrid.Size = new System.Drawing.Size(585, 275);
            this.propertyGrid.TabIndex = 5;
            this.testButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.testButton.Location = new System.Drawing.Point(370, 20); this.testButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3); this.testButton.Name = "T"; this.testButton.Size = new System.Drawing.Size(110, 22); this.testButton.TabIndex = 4;
            this.testButton.Text = DsnConfigDialog.GetResourceManager().GetString(TestConnectionKey); this.testButton.UseVisualStyleBackColor = true;
            this.resetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.resetButton.Location = new System.Drawing.Point(488, 20); this.resetButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3); this.resetButton.Name = "V"; this.resetButton.Size = new System.Drawing.Size(110, 22);
            this.resetButton.TabIndex = 4; this.resetButton.Text = DsnConfigDialog.GetResourceManager().GetString(ResetKey); this.resetButton.UseVisualStyleBackColor = true;
            this.dsnTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dsnTextBox.Location = new System.Drawing.Point(116, 21);
            this.dsnTextBox.Name = "b"; this.dsnTextBox.Size = new System.Drawing.Size(245, 23);
            this.productKeyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.productKeyTextBox.Location = new System.Drawing.Point(17, 182);
            this.productKeyTextBox.Name = "g"; this.productKeyTextBox.Size = new System.Drawing.Size(195, 20);
            this.dsnLabel.AutoSize = true; this.dsnLabel.Location = new System.Drawing.Point(9, 24); this.dsnLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.dsnLabel.Name = "E"; this.dsnLabel.Size = new System.Drawing.Size(101, 13); this.dsnLabel.TabIndex = 2;
            this.dsnLabel.Text = DsnConfigDialog.GetResourceManager().GetString(DsnLabelKey);
            this.tablesTab.BackColor = System.Drawing.Color.Transparent; this.tablesTab.Controls.Add(this.tablesGroup); this.tablesTab.Location = new System.Drawing.Point(4, 22); this.tablesTab.Name = "W";
            this.tablesTab.Padding = new System.Windows.Forms.Padding(3); this.tablesTab.Size = new System.Drawing.Size(618, 392); this.tablesTab.TabIndex = 1; this.tablesTab.Text = DsnConfigDialog.GetResourceManager().GetString(TablesTabKey); this.tablesTab.UseVisualStyleBackColor = true;
            this.tablesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tablesGroup.Controls.Add(this.tableLabel); this.tablesGroup.Controls.Add(this.columnsLabel); this.tablesGroup.Controls.Add(this.columnsGrid); this.tablesGroup.Controls.Add(this.loadingLabel); this.tablesGroup.Controls.Add(this.tableBox);
            this.tablesGroup.Location = new System.Drawing.Point(6, 10); this.tablesGroup.Name = "RE"; this.tablesGroup.Size = new System.Drawing.Size(606, 376); this.tablesGroup.TabIndex = 5;
            this.tablesGroup.TabStop = false; this.tablesGroup.Text = DsnConfigDialog.GetResourceManager().GetString(TablesGroupKey);
            this.columnsGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.columnsGrid.BackgroundColor = System.Drawing.SystemColors.Window; this.columnsGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.columnsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;            this.columnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn, this.typeColumn, this.sizeColumn, this.keyColumn, this.readonlyColumn, this.descColumn});
            this.columnsGrid.GridColor = System.Drawing.SystemColors.Control; this.columnsGrid.Location = new System.Drawing.Point(12, 69); this.columnsGrid.MultiSelect = false; this.columnsGrid.Name = "dataGridView";
            this.columnsGrid.ReadOnly = true; this.columnsGrid.ScrollBars = System.Windows.Forms.ScrollBars.Both; this.columnsGrid.RowHeadersVisible = false; this.columnsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.columnsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect; this.columnsGrid.Size = new System.Drawing.Size(585, 296); this.columnsGrid.TabIndex = 4; this.columnsGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.columnsGrid.AllowUserToAddRows = false;
            this.columnsGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.nameColumn.HeaderText = DsnConfigDialog.GetResourceManager().GetString(NameColumnKey); this.nameColumn.Name = "nameColumn"; this.nameColumn.ReadOnly = true;
            this.typeColumn.HeaderText = DsnConfigDialog.GetResourceManager().GetString(TypeColumnKey); this.typeColumn.Name = "typeColumn"; this.typeColumn.ReadOnly = true; this.typeColumn.Width = 80;
            this.sizeColumn.HeaderText = DsnConfigDialog.GetResourceManager().GetString(SizeColumnKey); this.sizeColumn.Name = "sizeColumn"; this.sizeColumn.ReadOnly = true; this.sizeColumn.Width = 50;
            this.keyColumn.HeaderText = DsnConfigDialog.GetResourceManager().GetString(KeyColumnKey); this.keyColumn.Name = "keyColumn"; this.keyColumn.ReadOnly = true; this.keyColumn.Width = 50;
            this.readonlyColumn.HeaderText = DsnConfigDialog.GetResourceManager().GetString(ReadonlyColumnKey); this.readonlyColumn.Name = "readonlyColumn"; this.readonlyColumn.ReadOnly = true; this.readonlyColumn.Width = 80;
            this.descColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill; this.descColumn.HeaderText = DsnConfigDialog.GetResourceManager().GetString(DescColumnKey); this.descColumn.Name = "descColumn"; this.descColumn.ReadOnly = true;
            this.loadingLabel.AutoSize = true; this.loadingLabel.Name = "cbTablesTip"; this.loadingLabel.TabIndex = 9999; this.loadingLabel.Visible = false;
            this.tableBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableBox.FormattingEnabled = true; this.tableBox.Location = new System.Drawing.Point(92, 21); this.tableBox.Name = "tableBox"; this.tableBox.Size = new System.Drawing.Size(505, 22); this.tableBox.TabIndex = 2;
            this.tableLabel.AutoSize = true; this.tableLabel.Location = new System.Drawing.Point(9, 24); this.tableLabel.Name = "j"; this.tableLabel.Size = new System.Drawing.Size(77, 13); this.tableLabel.TabIndex = 1;
            this.tableLabel.Text = DsnConfigDialog.GetResourceManager().GetString(TableLabelKey);
            this.columnsLabel.AutoSize = true; this.columnsLabel.Location = new System.Drawing.Point(9, 51); this.columnsLabel.Name = "x"; this.columnsLabel.Size = new System.Drawing.Size(50, 13);
            this.columnsLabel.TabIndex = 5; this.columnsLabel.Text = DsnConfigDialog.GetResourceManager().GetString(ColumnsLabelKey);
            this.productNameLabel.AutoSize = true; this.productNameLabel.Location = new System.Drawing.Point(15, 19); this.productNameLabel.Name = "u"; this.productNameLabel.Size = new System.Drawing.Size(196, 13); this.productNameLabel.Text = "";
            this.productVersionLabel.AutoSize = true; this.productVersionLabel.Location = new System.Drawing.Point(15, 36); this.productVersionLabel.Name = "m"; this.productVersionLabel.Size = new System.Drawing.Size(144, 13); this.productVersionLabel.Text = "";
            this.companyLabel.AutoSize = true; this.companyLabel.Location = new System.Drawing.Point(15, 54); this.companyLabel.Name = "Z"; this.companyLabel.Size = new System.Drawing.Size(192, 13); this.companyLabel.Text = "";
            this.copyrightLabel.AutoSize = true;
            this.copyrightLabel.Location = new System.Drawing.Point(15, 72); this.copyrightLabel.Name = "Rn"; this.copyrightLabel.Size = new System.Drawing.Size(93, 13); this.copyrightLabel.Text = DsnConfigDialog.GetResourceManager().GetString(CopyrightKey);
            this.licenseTypeTitleLabel.AutoSize = true; this.licenseTypeTitleLabel.Location = new System.Drawing.Point(15, 110); this.licenseTypeTitleLabel.Name = "RR"; this.licenseTypeTitleLabel.Size = new System.Drawing.Size(53, 13); this.licenseTypeTitleLabel.Text = DsnConfigDialog.GetResourceManager().GetString(LicenseTypeTitleKey);
            this.licenseTypeLabel.AutoSize = true; this.licenseTypeLabel.Location = new System.Drawing.Point(15, 128); this.licenseTypeLabel.Height = 23; this.licenseTypeLabel.Name = "Ro";
            this.licenseInfoLabel.AutoSize = true; this.licenseInfoLabel.Location = new System.Drawing.Point(15, 145); this.licenseInfoLabel.Height = 23; this.licenseInfoLabel.Name = "RF";
            this.activationLabel.AutoSize = true;
            this.activationLabel.Location = new System.Drawing.Point(15, 163); this.activationLabel.Name = "lbLicenseActivation"; this.activationLabel.Size = new System.Drawing.Size(50, 13); this.activationLabel.TabIndex = 5;
            this.activationLabel.Text = DsnConfigDialog.GetResourceManager().GetString(ActivationKey);
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(396, 437);
            this.okButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3); this.okButton.Name = "C"; this.okButton.Size = new System.Drawing.Size(76, 24); this.okButton.TabIndex = 5; this.okButton.Text = DsnConfigDialog.GetResourceManager().GetString(OkKey);
            this.okButton.UseVisualStyleBackColor = true;
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpButton.Location = new System.Drawing.Point(562, 437);
            this.helpButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3); this.helpButton.Name = "l"; this.helpButton.Size = new System.Drawing.Size(76, 24); this.helpButton.TabIndex = 7; this.helpButton.Text = DsnConfigDialog.GetResourceManager().GetString(HelpKey);
            this.helpButton.UseVisualStyleBackColor = true;
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(479, 437);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3); this.cancelButton.Name = "i"; this.cancelButton.Size = new System.Drawing.Size(76, 24); this.cancelButton.TabIndex = 6; this.cancelButton.Text = DsnConfigDialog.GetResourceManager().GetString(CancelKey);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.buyButton.Location = new System.Drawing.Point(298, 123); this.buyButton.Name = "K"; this.buyButton.Size = new System.Drawing.Size(90, 20);
            this.buyButton.Text = DsnConfigDialog.GetResourceManager().GetString(BuyKey); this.buyButton.UseVisualStyleBackColor = true;
            this.activateButton.Location = new System.Drawing.Point(230, 182); this.activateButton.Name = "A"; this.activateButton.Size = new System.Drawing.Size(90, 20);
            this.activateButton.Text = DsnConfigDialog.GetResourceManager().GetString(ActivateKey); this.activateButton.UseVisualStyleBackColor = true;
            this.AcceptButton = this.okButton; this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F); this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font; this.CancelButton = this.cancelButton; this.ClientSize = new System.Drawing.Size(648, 473);
            this.tabControl.Controls.Add(this.connectionTab); this.Controls.Add(this.tabControl); this.Controls.Add(this.okButton); this.Controls.Add(this.helpButton); this.Controls.Add(this.cancelButton); this.Name = "Quz";
            this.ShowIcon = false; this.ShowInTaskbar = true; this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.tabControl.ResumeLayout(false); this.connectionTab.ResumeLayout(false); this.connectionTab.PerformLayout(); this.licenseTab.ResumeLayout(false); this.licenseTab.PerformLayout();
            this.tablesTab.ResumeLayout(false); this.tablesTab.PerformLayout(); ((System.ComponentModel.ISupportInitialize)(this.columnsGrid)).EndInit(); this.ResumeLayout(false);
        }

        /// <summary>
        /// A single ResourceManager for the base name "DSNConfigDlg" in this class's assembly,
        /// created on the first GetResourceManager call and shared by every instance.
        /// </summary>
        static System.Resources.ResourceManager resourceManager = null;
        internal static System.Resources.ResourceManager GetResourceManager()
        {
            if (resourceManager == null)
            {
                resourceManager = new System.Resources.ResourceManager("DSNConfigDlg", typeof(DsnConfigDialog).Assembly);
            }
            return resourceManager;
        }

        /// <summary>
        /// Returns the protected form of value, made with the given key, when
        /// SecretProtector.TryProtect succeeds. Otherwise it returns the value unchanged, and null
        /// or empty input comes back as is. Saves use it for sensitive properties and for the
        /// persisted values.
        /// </summary>
        public String ResolveWithFallback(String value, String key)
        {
            String protectedValue;
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            if (SecretProtector.TryProtect(value, key, out protectedValue))
            {
                return protectedValue;
            }
            return value;
        }

        /// <summary>
        /// The reverse of ResolveWithFallback. It returns the unprotected text when TryUnprotect
        /// succeeds and otherwise the input itself, so values stored in plain text load unchanged.
        /// </summary>
        public String ResolveValue(String value)
        {
            String plainValue;
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            if (SecretProtector.TryUnprotect(value, out plainValue))
            {
                return plainValue;
            }
            return value;
        }

        /// <summary>
        /// Add-in pages created by LoadExtensions. On OK each one is asked to Save, and each one's
        /// connection string fragment is appended when values are written.
        /// </summary>
        List<ICustomDsnPage> customPages;

        string[] driverNames = DriverInfo.DriverNames;

        /// <summary>
        /// Wires every control event. Any exception during setup is shown in a message box instead
        /// of being thrown, so the caller still receives an instance.
        /// </summary>
        public DsnConfigDialog()
        {
            try
            {
                InitializeComponent();

                this.dsnTextBox.TextChanged += new EventHandler(this.OnDsnTextChanged);
                this.testButton.Click += new EventHandler(this.OnTestClick);
                this.resetButton.Click += new EventHandler(this.OnResetClick);
                this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
                this.tableBox.SelectedIndexChanged += new EventHandler(this.OnTableSelected);
                this.tableBox.DropDown += new EventHandler(this.OnTableDropDown);
                this.tableBox.DropDownClosed += new EventHandler(this.OnTableDropDownClosed);
                this.tabControl.SelectedIndexChanged += new EventHandler(this.OnTabChanged);
                this.okButton.Click += new EventHandler(this.OnOkClick);
                this.cancelButton.Click += new EventHandler(this.OnCancelClick);
                this.helpButton.Click += new EventHandler(this.OnHelpClick);
                this.settingsLoaded = false;
                // The caption help button and F1 (HelpRequested) both end in OpenHelp with the
                // same topic as the Help button.
                HelpButton = true;
                this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
                this.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
                // Overrides the CenterParent set in InitializeComponent; OnLoad can still move the
                // form to its saved position.
                StartPosition = FormStartPosition.CenterScreen;
                this.customPages = new List<ICustomDsnPage>();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public string GetDsnText() { return this.dsnTextBox.Text; }

        public string GetDriverMode() { return this.driverMode; }

        public void SetDriverMode(string value) { this.driverMode = value; }

        /// <summary>
        /// Appends the persisted "_persist_" values to the builder's current string through
        /// MergePersisted, so a caller gets credentials that the grid does not show.
        /// </summary>
        public string BuildConnectionString()
        {
            return this.builder == null ? String.Empty : ConnectionHelper.MergePersisted(builder.ConnectionString, persistedValues);
        }

        public string GetResultConnection()
        {
            return this.resultConnectionString == null ? String.Empty : this.resultConnectionString;
        }

        /// <summary>
        /// EditDsn mode: OnLoad reads the named DSN's stored values, and OK writes them back
        /// through SaveDsn.
        /// </summary>
        public void SetDsnConfig(String driver, String dsn)
        {
            this.mode = ConfigMode.EditDsn;
            this.driverName = driver;
            this.dsnName = dsn;
        }

        /// <summary>
        /// SystemDsn mode starts from a connection string. OK still saves through SaveDsn, and the
        /// DSN text box is left enabled so a name can be typed.
        /// </summary>
        public void SetSystemDsnConfig(String driver, String connectionString)
        {
            this.mode = ConfigMode.SystemDsn;
            this.driverName = driver;
            this.inputConnectionString = connectionString;
        }

        /// <summary>
        /// UserDsn mode starts from a connection string, and OK returns the result through
        /// BuildResult instead of writing the registry.
        /// </summary>
        public void SetUserDsnConfig(String driver, String connectionString)
        {
            this.mode = ConfigMode.UserDsn;
            this.driverName = driver;
            this.inputConnectionString = connectionString;
        }

        /// <summary>
        /// FileDsn mode: the file path goes into dsnName and the display name into the text box,
        /// which LoadFileDsn disables.
        /// </summary>
        public void SetFileDsnConfig(String driver, String file, String displayName)
        {
            this.mode = ConfigMode.FileDsn;
            this.driverName = driver;
            this.dsnName = file;
            this.dsnDisplayName = displayName;
        }

        /// <summary>
        /// Steps run in this order: help button layout, native show, base Load, tables tab, builder
        /// creation and value loading, driver resolution, title, default connector location,
        /// persisted values, extensions and license tab, then position restore.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Captured before GetHelpFile runs, because GetHelpFile replaces an empty driverName
            // with the default. Driver resolution below must see the caller's original empty
            // value.
            string initialDriverName = this.driverName;
            // Without a configured help file, the Help button is removed and OK and Cancel shift
            // right by the 83-pixel gap between buttons. Cancel moves from x=479 to 562, into
            // Help's old slot, and OK moves from 396 to 479.
            if (String.IsNullOrEmpty(this.GetHelpFile()) && this.Controls.IndexOf(this.helpButton) > -1)
            {
                // no help
                this.Controls.Remove(this.helpButton);
                int offset = 83;
                this.okButton.Location = this.okButton.Location + new Size(offset, 0);
                this.cancelButton.Location = this.cancelButton.Location + new Size(offset, 0);
            }
            // Reading Handle forces creation of the window, so the native ShowWindow call runs
            // before the base class raises Load.
            NativeMethods.ShowWindow(this.Handle, 4);
            base.OnLoad(e);
            // Added at run time so the tables tab comes after the connection tab.
            this.tabControl.Controls.Add(this.tablesTab);

            this.AlignTableBox();

            // When the driver exposes no builder type, this whole block is skipped: no values are
            // loaded, the title is not set, and OK stays in its designer state.
            System.Type builderType = DriverInfo.ConnectionStringBuilderType;
            if (builderType != null)
            {
                this.builder = Activator.CreateInstance(builderType) as System.Data.Common.DbConnectionStringBuilder;
                // Hides the builder's own ConnectionString property, so the grid lists only the
                // individual keywords.
                this.builder.BrowsableConnectionString = false;
                this.propertyGrid.SelectedObject = this.builder;
                this.propertyGrid.SetBrowsableAttribute(new ZenraRa.MyBrowsableAttribute());

                // User and System modes enable OK at once, while EditDsn and FileDsn enable it
                // only if loading produced a DSN name. OnDsnTextChanged keeps this up to date
                // afterwards.
                switch (this.mode)
                {
                    case ConfigMode.UserDsn:
                        this.LoadConnectionString(this.inputConnectionString);
                        this.okButton.Enabled = true;
                        break;

                    case ConfigMode.SystemDsn:
                        this.LoadConnectionString(this.inputConnectionString);
                        this.dsnTextBox.Enabled = true;
                        this.okButton.Enabled = true;
                        break;

                    case ConfigMode.EditDsn:
                        this.LoadDsn(this.dsnName);
                        this.okButton.Enabled = !String.IsNullOrEmpty(this.dsnTextBox.Text);
                        break;

                    case ConfigMode.FileDsn:
                        this.LoadFileDsn(this.dsnName);
                        this.okButton.Enabled = !String.IsNullOrEmpty(this.dsnTextBox.Text);
                        break;
                }

                // FileDsn is left out of this step. For the other modes, a missing driver is taken
                // from a DRIVER keyword, or from the data-sources entry for the DSN, when one of
                // them yields a name.
                if (this.mode == ConfigMode.UserDsn || this.mode == ConfigMode.SystemDsn || this.mode == ConfigMode.EditDsn)
                {
                    if (String.IsNullOrEmpty(initialDriverName))
                    {
                        string resolvedDriver = this.GetDriver(this.inputConnectionString);
                        if (String.IsNullOrEmpty(resolvedDriver) && !String.IsNullOrEmpty(this.dsnName))
                        {
                            // Builds a minimal "DSN=name" string so GetDriver can look the name
                            // up. For example, dsnName "Sales" gives "DSN=Sales", and GetDriver
                            // then reads the driver registered for "Sales".
                            resolvedDriver = this.GetDriver("DSN=" + this.dsnName);

                        }
                        if (!String.IsNullOrEmpty(resolvedDriver))
                        {
                            this.driverName = resolvedDriver;
                        }
                    }
                }
                this.Text = this.driverName + " " + DsnConfigDialog.GetResourceManager().GetString(TitleKey);
                // Fills an empty "Remote Connector Location" with a subfolder of the driver's
                // install directory. This runs only when the builder already has a connection
                // string, and any exception from the builder's indexer is ignored.
                if (this.builder != null && !String.IsNullOrEmpty(this.builder.ConnectionString))
                {
                    try
                    {
                        string location = this.builder["Remote Connector Location"] as string;
                        if (String.IsNullOrEmpty(location))
                        {
                            string installDir = GetInstallDir(this.driverName);
                            if (!String.IsNullOrEmpty(installDir))
                            {
                                this.builder["Remote Connector Location"] = System.IO.Path.Combine(installDir, "QuickBooksRemoteConnector\\4.0");
                            }
                        }
                    }
                    catch { }
                }
            }
            // Read after the mode-specific loaders have run, because in UserDsn mode it parses
            // inputConnectionString and in the file and edit modes it uses dsnName.
            this.persistedValues = this.ReadPersistedValues();

            // Sorts the grid by category and then alphabetically; LoadExtensions then decides
            // whether every category or only required properties are shown.
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.CategorizedAlphabetical;

            this.LoadExtensions();

            try
            {
                // The stored value is "left,top,width,height". The position is clamped so the
                // whole window fits inside the screen bounds. For example, a 1920x1080 screen, a
                // size of 660x512 and a stored point of (1500,-20) give a maximum of (1260,568),
                // so the window lands at (1260,0).
                int[] position = ReadPosition(driverName, "DSNDialogPositions");
                if (position != null && position.Length == 4)
                {
                    System.Drawing.Size size = new System.Drawing.Size(position[2], position[3]);
                    Point point = new Point(position[0], position[1]);

                    Rectangle screenBounds = Screen.FromControl(this).Bounds;
                    Point minPos = new Point(0, 0);
                    Point maxPos = new Point(screenBounds.Width - size.Width, screenBounds.Height - size.Height);

                    point.X = Math.Max(point.X, minPos.X);
                    point.X = Math.Min(point.X, maxPos.X);
                    point.Y = Math.Max(point.Y, minPos.Y);
                    point.Y = Math.Min(point.Y, maxPos.Y);

                    this.Location = point;
                    this.Size = size;
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores the final bounds as "left,top,width,height" under the driver's registry key
        /// before the base close handling. A failed write is ignored.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                SaveRegistryValue(driverName, "DSNDialogPositions", string.Format("{0},{1},{2},{3}", this.Left, this.Top, this.Width, this.Height));
            }
            catch { }

            base.OnClosed(e);
        }

        /// <summary>
        /// Looks for the driver key under SOFTWARE first, then under the Wow6432Node view. It
        /// returns its "InstallDir" string, or null when neither key exists, the value is missing
        /// or not a string, or access throws.
        /// </summary>
        static string GetInstallDir(String driver)
        {
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key;

            try
            {
                key = root.OpenSubKey("SOFTWARE\\" + DriverInfo.CompanyKey + "\\" + driver);
                if (key == null) key = root.OpenSubKey("SOFTWARE\\Wow6432Node\\" + DriverInfo.CompanyKey + "\\" + driver);
                if (key != null) return key.GetValue("InstallDir") as string;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Opens the driver key for writing in the same order as GetInstallDir. Nothing is written
        /// when neither key exists, and exceptions are swallowed.
        /// </summary>
        static void SaveRegistryValue(String driver, String name, String value)
        {
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine;
            try
            {
                Microsoft.Win32.RegistryKey key = root.OpenSubKey("SOFTWARE\\" + DriverInfo.CompanyKey + "\\" + driver, true);
                if (key == null)
                {
                    key = root.OpenSubKey("SOFTWARE\\Wow6432Node\\" + DriverInfo.CompanyKey + "\\" + driver, true);
                }
                if (key != null)
                {
                    key.SetValue(name, value);
                }
            }
            catch { }
        }

        /// <summary>
        /// A value that is not a string fails the cast; that exception is caught like any other,
        /// and the method returns null.
        /// </summary>
        static String ReadRegistryValue(String driver, String name)
        {
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine;
            try
            {
                Microsoft.Win32.RegistryKey key = root.OpenSubKey("SOFTWARE\\" + DriverInfo.CompanyKey + "\\" + driver, false);
                if (key == null)
                {
                    key = root.OpenSubKey("SOFTWARE\\Wow6432Node\\" + DriverInfo.CompanyKey + "\\" + driver, false);
                }
                if (key != null)
                {
                    return (String)key.GetValue(name, null);
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Needs exactly four comma-separated parts; each part is trimmed and converted with 0
        /// passed as the fallback. "10, 20, 660, 512" gives [10,20,660,512], while "10,20,660"
        /// gives null, so OnLoad keeps the default placement.
        /// </summary>
        static int[] ReadPosition(String driver, String name)
        {
            string stored = ReadRegistryValue(driver, name);
            if (!String.IsNullOrEmpty(stored))
            {
                string[] parts = stored.Split(',');
                if (parts.Length == 4)
                {
                    int[] values = new int[4];

                    values[0] = StringHelper.ToInt(parts[0].Trim(), 0);
                    values[1] = StringHelper.ToInt(parts[1].Trim(), 0);
                    values[2] = StringHelper.ToInt(parts[2].Trim(), 0);
                    values[3] = StringHelper.ToInt(parts[3].Trim(), 0);

                    return values;
                }
            }

            return null;
        }

        /// <summary>
        /// Any close attempted while DialogResult is None is cancelled. OnOkClick relies on this:
        /// it sets None when saving fails so the dialog stays open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.None) { e.Cancel = true; }
            base.OnClosing(e);
        }

        /// <summary>
        /// Keeps the combo's right edge fixed and starts it 10 pixels after the label. With a combo
        /// right edge of 597 and a label right edge of 86, Left becomes 96 and Width becomes 501.
        /// </summary>
        private void AlignTableBox()
        {
            int right = this.tableBox.Right;
            int left = this.tableLabel.Right + 10;
            this.tableBox.Left = left;
            this.tableBox.Width = right - left;
        }

        /// <summary>
        /// Asks DriverLicense for the server key and checks only that key; the count and flags it
        /// also returns are not used here.
        /// </summary>
        bool HasServerLicense()
        {
            int count = 0;
            int flags = 0;
            string key = "";
            DriverLicense.GetServerKey(out key, out count, ref flags);
            return DriverLicense.IsServerLicense(key);
        }

        /// <summary>
        /// Add-in pages come from the path stored as "Remoting" in the driver INI. If its folder
        /// does not already end in "4.0", that subfolder is inserted, so "dir\Remoting.dll" becomes
        /// "dir\4.0\Remoting.dll". Property grid filtering and the license tab are set up
        /// afterwards whether or not a remoting path exists.
        /// </summary>
        void LoadExtensions()
        {
            string remotingPath;
            if (settings.ReadValue(driverName, "Remoting", "", out remotingPath, SettingsStore.DriverIni) > 0)
            {
                string remotingDir = System.IO.Path.GetDirectoryName(remotingPath);
                string remotingFile = System.IO.Path.GetFileName(remotingPath);

                if (!remotingDir.EndsWith("4.0")) { remotingDir = System.IO.Path.Combine(remotingDir, "4.0"); }
                remotingPath = System.IO.Path.Combine(remotingDir, remotingFile);

                this.tabControl.SuspendLayout();
                // Checked once for all pages. Without a server license, every page is given a
                // disabled message whose {0} placeholder is left for the page to fill.
                bool serverLicensed = HasServerLicense();
                try
                {
                    // Any failure while loading the assembly or listing its types is swallowed,
                    // and the dialog goes on with the tabs added so far.
                    System.Reflection.Assembly assembly = Assembly.LoadFile(remotingPath);
                    // Pages are taken only from an assembly that contains this exact type name.
                    // Then every non-abstract type implementing an interface with the given full
                    // name becomes a tab.
                    if (assembly.GetType("MelmeTro.ODBC.Remoting.Program") != null)
                    {
                        int pageCount = 0;
                        foreach (System.Type pageType in assembly.GetTypes())
                        {
                            if (!pageType.IsAbstract && pageType.GetInterface("TorreDex.ICustomDSNPage") != null)
                            {
                                try
                                {
                                    ICustomDsnPage page = Activator.CreateInstance(pageType) as ICustomDsnPage;
                                    TabPage tab = new TabPage();
                                    tab.BackColor = System.Drawing.Color.Transparent;
                                    Control pageControl = page.GetControl(); pageControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
                                    tab.Location = new System.Drawing.Point(4, 22);
                                    // Tabs are named custom_page_0, custom_page_1 and so on, in
                                    // the order GetTypes returns the types.
                                    tab.Name = "custom_page_" + (pageCount++);
                                    tab.Padding = new System.Windows.Forms.Padding(3);
                                    tab.Size = new System.Drawing.Size(618, 392);
                                    tab.TabIndex = 1;
                                    tab.Text = page.GetTitle();
                                    tab.UseVisualStyleBackColor = true;
                                    tab.Controls.Add(pageControl);
                                    // The page receives this dialog as its host before its tab
                                    // joins the tab control and before it is added to customPages,
                                    // so a page that throws here gets no tab.
                                    page.SetHost(this); if (!serverLicensed) { page.SetDisabledMessage("A server license is required to enable {0}."); }
                                    this.tabControl.Controls.Add(tab);

                                    this.customPages.Add(page);
                                }
                                catch
                                {
                                    // A page that fails to construct or set up shows a message,
                                    // and the loop moves on to the next type instead of stopping.
                                    System.Windows.Forms.MessageBox.Show("An add-in page can't be loaded.", "ODBC " + DsnConfigDialog.GetResourceManager().GetString(TitleKey)); continue;
                                }
                            }
                        }
                    }
                }
                catch { }

                this.tabControl.ResumeLayout();
            }

            // A "DisplayProperties" value of "Required", in any letter case, limits the grid to
            // required properties. Any other value, including the "All" returned when the setting
            // is missing, shows every category.
            string displayProperties = this.GetDisplayProperties(driverName);
            if (StringHelper.EqualsIgnoreCase("Required", displayProperties))
            {
                this.propertyGrid.ShowRequiredOnly();
            }
            else
            {
                this.propertyGrid.ShowCategories();
            }

            // OEM drivers get no license tab, and the Buy and Activate buttons are never wired.
            if (!this.IsOem(driverName))
            {
                this.tabControl.Controls.Add(licenseTab);
                this.UpdateLicenseInfo();
                this.buyButton.Click += new System.EventHandler(this.OnBuyClick);
                this.activateButton.Click += new System.EventHandler(this.OnActivateClick);
            }
        }

        /// <summary>
        /// An empty DSN name disables OK in every mode; in FileDsn mode the box itself is disabled,
        /// so the loaded display name decides.
        /// </summary>
        private void OnDsnTextChanged(object sender, EventArgs e)
        {
            this.okButton.Enabled = !String.IsNullOrEmpty(this.dsnTextBox.Text);
        }

        /// <summary>
        /// Tests the builder's raw string, with persisted values passed separately by ref so the
        /// helper can use or update them. Button and cursor are restored in finally even if the
        /// test throws.
        /// </summary>
        private void OnTestClick(object sender, EventArgs e)
        {
            bool connected = false;
            string message = string.Empty;
            if (this.builder != null)
            {
                ConnectionHelper helper = new ConnectionHelper(null);
                try
                {
                    this.testButton.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;

                    if (String.IsNullOrEmpty(persistedValues)) persistedValues = ReadPersistedValues();

                    if (this.builder != null && this.builder.ConnectionString != null)
                    {
                        connected = helper.TestConnection(this.builder.ConnectionString, this.GetDsnName(), this.GetDsnText(), out message, ref persistedValues);
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                    this.testButton.Enabled = true;
                }
            }
            // Defaults to the success text. A failure shows the helper's own message when it gave
            // one and a generic configuration error otherwise.
            string text = LicenseErrors.Format("The connection test was successful.", new object[0]);
            if (!connected)
            {
                text = String.IsNullOrEmpty(message) ? LicenseErrors.Format("Cannot connect to the server: invalid configuration.", new object[0]) : message;
            }
            MessageBox.Show(text, "ODBC " + DsnConfigDialog.GetResourceManager().GetString(TitleKey));
        }

        /// <summary>
        /// Always reports success after ResetConnection returns; an exception inside it propagates
        /// before the message is shown.
        /// </summary>
        private void OnResetClick(object sender, EventArgs e)
        {
            this.ResetConnection();

            string text = LicenseErrors.Format("Reset connection successful.", new object[0]);
            MessageBox.Show(text, "ODBC " + DsnConfigDialog.GetResourceManager().GetString(TitleKey));
        }

        /// <summary>
        /// User and File modes build a result string, Edit and System modes write DSN registry
        /// entries, and any other mode counts as failure.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            bool saved = true;
            switch (this.mode)
            {
                case ConfigMode.UserDsn:
                    saved = this.BuildResult();
                    break;

                case ConfigMode.EditDsn:
                case ConfigMode.SystemDsn:
                    saved = this.SaveDsn();
                    break;

                case ConfigMode.FileDsn:
                    saved = this.BuildResult();
                    break;

                default:
                    saved = false;
                    break;
            }

            if (saved)
            {
                // Pages save in list order, and the first one that returns false stops the rest.
                // Registry or result changes already made above are not undone.
                foreach (ICustomDsnPage page in this.customPages)
                {
                    if (!page.Save(this.mode))
                    {
                        saved = false;
                        break;
                    }
                }
            }

            if (saved)
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // Overrides the OK result the button assigns on click, and OnClosing then cancels
                // the close, so the user can fix the values.
                this.DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Sets Cancel before Close so OnClosing lets the form close.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e){ DialogResult = DialogResult.Cancel;Close();}

        /// <summary>
        /// The caption help button, F1 and the Help button all open the same help topic.
        /// </summary>
        private void OnHelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.OpenHelp("/html/pg_connectiono.htm");
        }

        private void OnHelpRequested(object sender, HelpEventArgs e)
        {
            this.OpenHelp("/html/pg_connectiono.htm");
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            this.OpenHelp("/html/pg_connectiono.htm");
        }

        /// <summary>
        /// Reads the "Help" path from the driver INI, using the default driver name when none is
        /// set. It shows the topic, or the whole file when the topic is empty, and returns after a
        /// successful call. Any other outcome falls through to an error message.
        /// </summary>
        private void OpenHelp(string topic)
        {
            string helpFile = "";
            if (String.IsNullOrEmpty(this.driverName)) this.driverName = DriverInfo.DefaultDriverName;
            if (settings.ReadValue(this.driverName, "Help", "", out helpFile, SettingsStore.DriverIni) > 0)
            {
                if (!String.IsNullOrEmpty(helpFile))
                {
                    try
                    {
                        if (String.IsNullOrEmpty(topic))
                        {
                            Help.ShowHelp(this, helpFile);
                        }
                        else
                        {
                            Help.ShowHelp(this, helpFile, HelpNavigator.Topic, "/html/pg_connectiono.htm");
                        }
                        return;
                    }
                    catch { }
                }
            }

            // Names the file in the message when a path was configured; otherwise it shows a
            // generic message.
            string fileName = System.IO.Path.GetFileName(helpFile);
            if (String.IsNullOrEmpty(fileName)) { MessageBox.Show(LicenseErrors.Format("The help file cannot be opened.", new object[0])); } else { MessageBox.Show(LicenseErrors.Format("The help file '{0}' cannot be opened.", new object[] { fileName })); }
        }

        /// <summary>
        /// Opening the drop-down triggers a load, which LoadTables skips when Tag already says
        /// "LOADED" or "LOADING".
        /// </summary>
        private void OnTableDropDown(object sender, EventArgs e)
        {
            this.LoadTables(false);
        }

        /// <summary>
        /// Ignores selection changes made while LoadTables is refilling the list. When an "add new"
        /// entry is picked, the selection jumps past those entries to the first real table. With
        /// both a schema-script entry and a view entry present, index becomes 2.
        /// </summary>
        private void OnTableSelected(object sender, EventArgs e)
        {
            if ("LOADING".Equals(this.tableBox.Tag)) return;

            if (GetResourceManager().GetString(TableAddNewKey).Equals((string)this.tableBox.SelectedItem) || GetResourceManager().GetString(ViewAddNewKey).Equals((string)this.tableBox.SelectedItem))
            {
                int index = 0;
                if (HasSchemaScripts()) { index++; }
                if (SupportsViews(this.GetConnectionHelper())) { index++; }
                if (this.tableBox.Items.Count > index) { this.tableBox.SelectedIndex = index; }
            }
            else
            {
                // Selecting a real table replaces the grid rows with that table's columns.
                this.LoadColumns();
            }
        }

        /// <summary>
        /// Any property edit clears the load state, so the next drop-down or visit to the tables
        /// tab fetches the tables again with the new settings.
        /// </summary>
        private void OnPropertyValueChanged(object sender, EventArgs e)
        {
            this.tableBox.Tag = null;
        }

        /// <summary>
        /// On entering the tables tab, a successful load with nothing selected selects item 1 when
        /// the list has more than one item.
        /// </summary>
        private void OnTabChanged(object sender, EventArgs e)
        {
            if (object.ReferenceEquals(this.tabControl.SelectedTab, this.tablesTab))
            {
                if (this.LoadTables(false))
                {
                    if (this.tableBox.SelectedIndex < 0 && this.tableBox.Items.Count > 1)
                    {
                        this.tableBox.SelectedIndex = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the drop-down closes, so the dialog for an "add new" entry opens only once
        /// the user has made a choice. After a successful run the list reloads with selectNew set,
        /// which selects the new object.
        /// </summary>
        private void OnTableDropDownClosed(object sender, EventArgs e)
        {
            if (GetResourceManager().GetString(TableAddNewKey).Equals((string)this.tableBox.SelectedItem))
            {
                SchemaScriptDialog dialog = new SchemaScriptDialog();
                try
                {
                    // The script handler is removed in finally, even when loading scripts or
                    // showing the dialog throws.
                    dialog.AddExecuteHandler(new System.EventHandler<ScriptExecuteEventArgs>(OnExecuteScript));
                    bool found = false;
                    ConnectionHelper helper = new ConnectionHelper(null);
                    if (String.IsNullOrEmpty(persistedValues)) persistedValues = ReadPersistedValues();
                    string connection = (this.builder != null && this.builder.ConnectionString != null) ? this.builder.ConnectionString : null;
                    string merged = ConnectionHelper.MergePersisted(connection, persistedValues);
                    // Scripts are fetched with the persisted values merged in. Empty entries are
                    // skipped, and a non-empty one sets found so the dialog is only shown when
                    // there is something to run.
                    ResultList<string> scripts = helper.GetSchemaScripts(merged, ref persistedValues);
                    ItemIterator<string> items = scripts.GetItems();
                    try
                    {
                        while (items.MoveNext())
                        {
                            string script = items.Current;
                            if (!String.IsNullOrEmpty(script))
                            {
                                found = true;
                                dialog.AddScript(SchemaScript.Create(this.driverName, script));
                            }
                        }
                    }
                    finally
                    {
                        // The iterator is disposed in finally even if adding a script throws.
                        if (items != null) { ((IDisposable)items).Dispose(); }
                    }
                    if (!found)
                    {

                        MessageBox.Show(LicenseErrors.Format("No procedure to create the schema was found.", new object[0]));

                    }
                    else
                    {
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // Clearing Tag first lets LoadTables run again even though a list was
                            // already loaded.
                            this.tableBox.Tag = null;
                            this.LoadTables(true);
                        }
                    }
                }
                finally
                {
                    dialog.RemoveExecuteHandler((new System.EventHandler<ScriptExecuteEventArgs>(OnExecuteScript)));
                }
            }
            else if (GetResourceManager().GetString(ViewAddNewKey).Equals((string)this.tableBox.SelectedItem))
            {
                // The handler is registered before the try, and removed in finally after the
                // dialog closes.
                CreateViewDialog dialog = new CreateViewDialog();
                dialog.AddCreateHandler(new System.EventHandler<CreateViewEventArgs>(OnCreateView));
                try
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        this.tableBox.Tag = null;
                        this.LoadTables(true);
                    }
                }
                finally
                {
                    dialog.RemoveCreateHandler(new System.EventHandler<CreateViewEventArgs>(OnCreateView));
                }
            }
        }

        /// <summary>
        /// Copies the dialog's parameters into a ParameterList. The result starts as failed with no
        /// message, and is replaced only when a builder exists and ExecuteScript has run against
        /// the builder's string.
        /// </summary>
        private void OnExecuteScript(object sender, ScriptExecuteEventArgs e)
        {
            ParameterList parameters = new ParameterList();
            foreach (string key in e.Parameters().Keys) { parameters.Add(new ParameterItem(key, e.Parameters()[key])); }

            e.SetSuccess(false);
            e.SetMessage(null);

            if (this.builder != null)
            {
                string message;
                e.SetSuccess(new ConnectionHelper(null).ExecuteScript(this.builder.ConnectionString, e.ScriptName(), parameters, out message, ref this.persistedValues));
                e.SetMessage(message);
            }
        }

        /// <summary>
        /// Builds a persistent CREATE VIEW for the given name and query in the connection's SQL
        /// dialect, renders it to SQL and executes it as a plan. Without a helper or connection it
        /// returns with success false and no message. Exceptions leave success false and put their
        /// text in the message.
        /// </summary>
        private void OnCreateView(object sender, CreateViewEventArgs e)
        {
            try
            {
                e.SetSuccess(false);
                e.SetMessage(null);

                if (this.GetConnectionHelper() == null) return;

                DataConnectionBase connection = this.GetConnectionHelper().GetConnection();
                if (connection == null) return;

                SqlDialect dialect = connection.GetDialect();
                CreateViewStatement statement = new CreateViewStatement(dialect);
                statement.SetPersistent(true);
                statement.SetName(new TableName(e.GetViewName()));
                statement.SetQuery(TableSource.Parse(e.GetQuery()).GetStatement());
                ProviderFactory factory = ProviderFactory.Create(dialect);
                factory.Write(statement);
                string sql = factory.ToSql();
                PlanBase plan = connection.GetCommandFactory().CreatePlan(connection, 1, sql);
                IPlanResult result = plan.Execute(null);

                // Success is reported only after Execute returns without throwing; the returned
                // result is not inspected.
                e.SetSuccess(true);
            }
            catch (System.Exception ex)
            {
                e.SetMessage(ex.Message);
            }
        }

        /// <summary>
        /// Lowercases a fixed token into an order page address and opens it with the shell's
        /// default handler.
        /// </summary>
        private void OnBuyClick(object sender, EventArgs e)
        {
            System.String url = string.Format("https://www.vendor.example/drivers/{0}/order/odbc/", "D365FinOp".ToLower());
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Sends the typed product key and this assembly's folder to a system activation command
        /// over a connection opened without a license, then refreshes the license labels. An empty
        /// key only shows an error.
        /// </summary>
        private void OnActivateClick(object sender, EventArgs e)
        {
            if (StringHelper.IsEmpty(this.productKeyTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show("The product key is required.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // CodeBase is a file URI. LocalPath plus unescaping turns "%20" back into spaces
                // before the folder is taken.
                String codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                System.String assemblyPath = System.Uri.UnescapeDataString(new System.Uri(codeBase).LocalPath);
                System.String assemblyDir = System.IO.Path.GetDirectoryName(assemblyPath);

                ParameterList parameters = new ParameterList();
                parameters.Add(new ParameterItem("ProductKey", this.productKeyTextBox.Text));
                parameters.Add(new ParameterItem("FileLocation", assemblyDir));

                DataConnectionBase connection = null;
                PlanBase plan = null;
                IPlanResult result = null;
                try
                {
                    connection = new NativeDataConnection("NO_LICENSE");
                    plan = connection.GetCommandFactory().CreatePlan(connection, 4, "SYS_ACTIVATELICENSE");
                    result = plan.Execute(parameters);
                    // Refreshes the labels only when activation did not throw; a failure shows the
                    // exception text instead.
                    this.UpdateLicenseInfo();
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Each resource is released in its own try, so a failure closing one does not
                    // stop the others.
                    if (result != null)
                    {
                        try { result.Close(); } catch { }
                    }
                    if (plan != null)
                    {
                        try { plan.Release(); } catch { }
                    }
                    if (connection != null)
                    {
                        try { connection.Close(); } catch { }
                    }

                }
            }
        }

        /// <summary>
        /// Reads the DSN section's key names, split on '\0', and keeps only keys that match a
        /// builder property's display name. Protected values are unprotected and empty ones
        /// skipped. It returns the builder's string, or an empty string when builder, driver or DSN
        /// name is missing.
        /// </summary>
        private String LoadDsn(String dsn)
        {
            this.dsnTextBox.Text = this.dsnName;
            this.dsnTextBox.Enabled = true;

            System.Data.Common.DbConnectionStringBuilder values = null;
            if (this.builder != null && !String.IsNullOrEmpty(this.driverName) && !String.IsNullOrEmpty(this.dsnName))
            {
                values = new System.Data.Common.DbConnectionStringBuilder();
                string keys;
                settings.ReadValue(dsn, (String)null, "", out keys, SettingsStore.DsnIni);
                if (!String.IsNullOrEmpty(keys))
                {
                    String displayName;
                    foreach (String key in keys.Split(new char[] { '\0' }))
                    {
                        if (TryGetDisplayName(key, out displayName))
                        {
                            string value;
                            settings.ReadValue(dsn, key, "", out value, SettingsStore.DsnIni);

                            if (SecretProtector.IsProtected(value)) { value = ResolveValue(value); }

                            if (!String.IsNullOrEmpty(value)) { values.Add(displayName, value); }
                        }
                    }
                }

                // When nothing usable was read, the builder keeps whatever it already held.
                if (values.Count > 0) { this.builder.ConnectionString = values.ConnectionString; }
                this.settingsLoaded = true;
                return this.builder.ConnectionString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Clears the persisted values in memory and in the stored DSN or file, or strips them from
        /// the input string. It also collects any "other" string and OAuthSettingsLocation so the
        /// saved OAuth settings can be deleted.
        /// </summary>
        private void ResetConnection()
        {
            this.persistedValues = "";
            string other = "";
            string oauthLocation = "";
            if (this.mode == ConfigMode.EditDsn)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    // persisted password
                    settings.WriteValue(this.dsnName, "_persist_", "", SettingsStore.DsnIni);

                    settings.ReadValue(this.dsnName, "other", "", out other, SettingsStore.DsnIni);
                }
            }
            else if (this.mode == ConfigMode.FileDsn)
            {
                if (!string.IsNullOrEmpty(this.dsnName))
                {
                    string keys;
                    settings.ReadFileValue(this.dsnName, "ODBC", null, out keys);
                    if (!string.IsNullOrEmpty(keys))
                    {
                        foreach (string key in keys.Split(new char[] { ';' }))
                        {
                            if (key != null)
                            {
                                // In file DSNs, every key beginning with "_persist_", in any
                                // letter case, is blanked; "other" and the OAuth location are read
                                // in the same pass.
                                if (key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    settings.WriteFileValue(this.dsnName, "ODBC", key, "");
                                }
                                if (key.Equals("other", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    settings.ReadFileValue(this.dsnName, "ODBC", key, out other);
                                }
                                // Spaces are removed before comparing, so both "OAuth Settings
                                // Location" and "OAuthSettingsLocation" match.
                                if (key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    settings.ReadFileValue(this.dsnName, "ODBC", key, out oauthLocation);
                                }
                            }
                        }
                    }
                }
            }
            else if (this.mode == ConfigMode.UserDsn || this.mode == ConfigMode.SystemDsn)
            {
                // Rebuilds the input string without "_persist_" keys or empty values, escaping
                // each value. For example, "dsn=a;_persist_x=1;user=b" becomes "dsn=a;user=b".
                if (!string.IsNullOrEmpty(this.inputConnectionString))
                {
                    ResultRow values = ConnectionStringParser.Parse(this.inputConnectionString);
                    ColumnIterator keys = values.GetKeys();
                    StringBuilder rebuilt = new StringBuilder();
                    while (keys.MoveNext())
                    {
                        string key = keys.CurrentKey() as string;
                        if (key != null)
                        {
                            if (!key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                string value = values.Get(key) as string;
                                if (!string.IsNullOrEmpty(value))
                                {
                                    if (rebuilt.Length > 0) { rebuilt.Append(";"); }
                                    rebuilt.Append(key).Append("=").Append(ConnectionStringParser.EscapeValue(value));
                                }
                            }
                            if (key.Equals("other", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                other = values.Get(key) as string;
                            }
                            if (key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                            {
                                oauthLocation = values.Get(key) as string;
                            }
                        }
                    }
                    this.inputConnectionString = rebuilt.ToString();
                }
            }

            // An OAuth location inside "other" is used only when none was found directly. The loop
            // stops at the first matching key either way.
            if (!string.IsNullOrEmpty(other))
            {
                ResultRow otherValues = ConnectionStringParser.Parse(other);
                ColumnIterator otherKeys = otherValues.GetKeys();
                while (otherKeys.MoveNext())
                {
                    string key = otherKeys.CurrentKey() as string;
                    if (key != null && key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (string.IsNullOrEmpty(oauthLocation))
                        {
                            oauthLocation = otherValues.Get(key) as string;
                        }
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(oauthLocation))
            {
                this.DeleteOAuthSettings(oauthLocation);
            }

            // The grid's "Other" value is checked too, and every OAuth location found there is
            // deleted, not just the first.
            if (this.builder != null)
            {
                string otherProperty = this.builder["Other"] as string;
                ResultRow otherValues = ConnectionStringParser.Parse(otherProperty);
                ColumnIterator otherKeys = otherValues.GetKeys();
                while (otherKeys.MoveNext())
                {
                    string key = otherKeys.CurrentKey() as string;
                    if (key != null && key.Replace(" ", "").StartsWith("OAuthSettingsLocation", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        oauthLocation = otherValues.Get(key) as string;
                        this.DeleteOAuthSettings(oauthLocation);
                    }
                }
            }
        }

        /// <summary>
        /// A directory means the settings file "OAuthSettings.txt" inside it is deleted; a file
        /// path is deleted directly. A location that does not exist is left alone.
        /// </summary>
        void DeleteOAuthSettings(String location)
        {
            FileEntry entry = new FileEntry(location);
            if (entry.Exists())
            {
                if (entry.IsDirectory()) { entry = new FileEntry(StringHelper.Combine(location, "OAuthSettings.txt")); }
                entry.Delete();
            }
        }

        /// <summary>
        /// EditDsn reads the single "_persist_" value, FileDsn joins every "_persist_..." key, and
        /// UserDsn collects those keys from the input string. SystemDsn has no branch here, so it
        /// yields null.
        /// </summary>
        private string ReadPersistedValues()
        {
            string persisted = null;
            if (this.mode == ConfigMode.EditDsn)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    settings.ReadValue(this.dsnName, "_persist_", "", out persisted, SettingsStore.DsnIni);
                    persisted = ResolveValue(persisted);
                }
            }
            else if (this.mode == ConfigMode.FileDsn)
            {
                if (!String.IsNullOrEmpty(this.dsnName))
                {
                    string keys;
                    settings.ReadFileValue(this.dsnName, "ODBC", null, out keys);
                    if (!String.IsNullOrEmpty(keys))
                    {
                        System.Text.StringBuilder values = new System.Text.StringBuilder();
                        foreach (String key in keys.Split(new char[] { ';' }))
                        {
                            if (key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string value;
                                settings.ReadFileValue(this.dsnName, "ODBC", key, out value);
                                if (!string.IsNullOrEmpty(value))
                                {
                                    if (values.Length > 0) { values.Append(";"); }
                                    // Each value is unprotected before joining. "_persist_a" and
                                    // "_persist_b" with values x and y give
                                    // "_persist_a=x;_persist_b=y".
                                    values.Append(key).Append("=").Append(ResolveValue(value));
                                }
                            }
                        }
                        persisted = values.ToString();
                    }
                }
            }
            else if (this.mode == ConfigMode.UserDsn)
            {
                if (!string.IsNullOrEmpty(this.inputConnectionString))
                {
                    ResultRow parsed = ConnectionStringParser.Parse(this.inputConnectionString);
                    ColumnIterator keys = parsed.GetKeys();
                    System.Text.StringBuilder values = new System.Text.StringBuilder();
                    while (keys.MoveNext())
                    {
                        string key = keys.CurrentKey() as string;
                        if (!string.IsNullOrEmpty(key) && key.StartsWith("_persist_", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            string value = parsed.Get(key) as string;
                            if (!string.IsNullOrEmpty(value))
                            {
                                if (values.Length > 0) { values.Append(";"); }
                                values.Append(key).Append("=").Append(ResolveValue(value));
                            }
                        }
                    }
                    persisted = values.ToString();
                }
            }

            // Empty results become null, which callers treat as "not yet read" and retry before
            // each connection call.
            return (string.IsNullOrEmpty(persisted) ? null : persisted);
        }

        /// <summary>
        /// Same filtering as LoadDsn, but the key list comes from the file's ODBC section,
        /// separated by ';', and nothing is returned.
        /// </summary>
        private void LoadFileDsn(String file)
        {
            this.dsnTextBox.Text = this.dsnDisplayName;

            this.dsnTextBox.Enabled = false;

            System.Data.Common.DbConnectionStringBuilder values = null;
            if (this.builder != null && !String.IsNullOrEmpty(this.driverName) && !String.IsNullOrEmpty(this.dsnName))
            {
                values = new System.Data.Common.DbConnectionStringBuilder();
                string keys;
                settings.ReadFileValue(this.dsnName, "ODBC", null, out keys);
                if (!String.IsNullOrEmpty(keys))
                {
                    String displayName;
                    foreach (String key in keys.Split(new char[] { ';' }))
                    {
                        if (TryGetDisplayName(key, out displayName))
                        {
                            string value;
                            settings.ReadFileValue(this.dsnName, "ODBC", key, out value);

                            if (SecretProtector.IsProtected(value)) { value = ResolveValue(value); }

                            if (!String.IsNullOrEmpty(value)) values.Add(displayName, value);
                        }
                    }
                }

                if (values.Count > 0) this.builder.ConnectionString = values.ConnectionString;
                this.settingsLoaded = true;
            }
        }

        /// <summary>
        /// Scans the builder type's public properties for a DisplayNameAttribute matching key
        /// through NameEquals. It returns the attribute's own spelling, so builder entries use the
        /// driver's display names.
        /// </summary>
        private static bool TryGetDisplayName(String key, out string displayName)
        {
            displayName = "";
            System.Type builderType = DriverInfo.ConnectionStringBuilderType;
            foreach (System.Reflection.PropertyInfo property in builderType.GetProperties())
            {
                System.ComponentModel.DisplayNameAttribute[] attributes = property.GetCustomAttributes(
                    typeof(System.ComponentModel.DisplayNameAttribute), true)
                    as System.ComponentModel.DisplayNameAttribute[];
                if (attributes.Length > 0)
                {
                    if (StringHelper.NameEquals(key, attributes[0].DisplayName))
                    {
                        displayName = attributes[0].DisplayName;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The helper is built once from the merged string at that moment, and later property edits
        /// do not rebuild it.
        /// </summary>
        ConnectionHelper GetConnectionHelper()
        {
            if (this.connectionHelper == null)
            {
                string connection = ConnectionHelper.MergePersisted(this.builder.ConnectionString, persistedValues);
                this.connectionHelper = ConnectionHelper.Create(connection, ref persistedValues);
            }
            return this.connectionHelper;
        }

        /// <summary>
        /// True when the connector settings list at least one create-table script; LoadTables then
        /// offers the "add new table" entry.
        /// </summary>
        static bool HasSchemaScripts()
        {
            string[] scripts = ConnectorRegistry.ConnectionSettings.GetStrings(ConnectionFlag.CreateTableScripts);
            return scripts != null && scripts.Length > 0;
        }

        /// <summary>
        /// Views are offered only with a helper and connection, a non-empty connection "Location",
        /// and a "RealDB" catalog value other than "TRUE", compared without regard to case.
        /// </summary>
        static bool SupportsViews(ConnectionHelper helper)
        {
            if (helper == null) return false;

            DataConnectionBase connection = helper.GetConnection();
            if (connection == null) return false;

            string location = connection.GetProperty("Location");

            return !StringHelper.EqualsIgnoreCase(PropertyCatalog2.GetValue("RealDB"), "TRUE") && !StringHelper.IsEmpty(location);
        }

        /// <summary>
        /// With a "dsn" keyword, the stored DSN is loaded, and each stored key takes the input
        /// string's value when that string has the key. Stored "user=a;pwd=b" with input
        /// "dsn=S;user=c" gives "user=c;pwd=b", and input keys the DSN lacks are dropped. Without a
        /// DSN the whole string goes to the builder.
        /// </summary>
        private void LoadConnectionString(String connectionString)
        {
            this.dsnTextBox.Text = "";

            this.dsnTextBox.Enabled = false;
            String dsn = String.Empty;
            ResultRow parsed = ConnectionStringParser.Parse(connectionString);
            System.Data.Common.DbConnectionStringBuilder values;
            if (parsed.ContainsKey("dsn"))
            {
                dsn = parsed.Get("dsn") as String;
            }
            if (!StringHelper.IsEmpty(dsn))
            {
                this.dsnName = dsn;
                values = new System.Data.Common.DbConnectionStringBuilder();
                ConnectionStringReader reader = new ConnectionStringReader(this.LoadDsn(this.dsnName));
                KeyValueEntry entry = reader.Next();
                while (entry != null)
                {
                    if (entry.Key != null && parsed.ContainsKey(entry.Key.ToLower()))
                    {
                        values.Add(entry.Key, parsed.Get(entry.Key.ToLower()));
                    }
                    else
                    {
                        values.Add(entry.Key, entry.Value);
                    }
                    entry = reader.Next();
                }
                this.builder.ConnectionString = values.ConnectionString;
            }
            else if (this.builder != null)
            {
                if (!String.IsNullOrEmpty(connectionString))
                {
                    this.builder.ConnectionString = connectionString;
                }
            }
        }

        /// <summary>
        /// In AUTO mode the targets depend on where the driver is registered. Only the 64-bit tree
        /// gives User64; only the WOW6432Node tree gives User32; both give User32|User64, and
        /// likewise for System. The system copy's name swaps "Source" for "Sys", and both saves
        /// must succeed.
        /// </summary>
        bool SaveDsn()
        {
            bool saved = false;
            if ("AUTO".Equals(this.driverMode))
            {
                Microsoft.Win32.RegistryKey nativeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBCINST.INI\\" + this.driverName);
                Microsoft.Win32.RegistryKey wowKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\WOW6432Node\\ODBC\\ODBCINST.INI\\" + this.driverName);
                DsnTarget userTarget = DsnTarget.User64;
                if (wowKey != null) { userTarget = DsnTarget.User32; }
                if (nativeKey != null) { userTarget = userTarget | DsnTarget.User64; }
                bool userSaved = this.CreateDsn(this.dsnTextBox.Text, userTarget);

                DsnTarget systemTarget = DsnTarget.System64;
                if (wowKey != null) { systemTarget = DsnTarget.System32; }
                if (nativeKey != null) { systemTarget = systemTarget | DsnTarget.System64; }

                string systemName = this.dsnTextBox.Text.Replace("Source", SysSuffix.Trim());
                // Attempted even when the user DSN failed, since both calls run before their
                // results are combined.
                bool systemSaved = this.CreateDsn(systemName, systemTarget);
                saved = userSaved && systemSaved ? true : false;
            }
            else
            {
                saved = this.CreateDsn(this.dsnTextBox.Text, DsnRegistry.GetDefaultTarget());
            }
            return saved;
        }

        /// <summary>
        /// Merges the builder's string with each add-in page's fragment. It takes the encryption
        /// key from the main keyword, then the alternate one, then the same two inside "OTHER".
        /// Each trimmed property is stored, sensitive ones in protected form, and persisted values
        /// are stored the same way.
        /// </summary>
        void WriteDsnValues(String name, DsnTarget target)
        {
            StringBuilder connection = new StringBuilder(this.builder.ConnectionString);
            foreach (ICustomDsnPage page in this.customPages)
            {
                if (!System.String.IsNullOrEmpty(page.GetConnectionString())) { connection.Append(";" + page.GetConnectionString()); }
            }
            string key = GetValue(connection.ToString(), ConnectionKeys.EncryptionKeyProperty); key = String.IsNullOrEmpty(key) ? GetValue(connection.ToString(), ConnectionKeys.AltEncryptionKeyProperty) : key;
            if (String.IsNullOrEmpty(key))
            {
                string other = GetValue(connection.ToString(), "OTHER"); try { key = GetValue(other, ConnectionKeys.EncryptionKeyProperty); key = String.IsNullOrEmpty(key) ? GetValue(other, ConnectionKeys.AltEncryptionKeyProperty) : key; } catch (System.Exception) { }
            }

            // Used only to ask SecretProtector which property names are sensitive.
            DataConnectionBase dummy = new NativeDataConnection("dummy");
            ResultRow parsed = ConnectionStringParser.Parse(connection.ToString());
            ColumnIterator keys = parsed.GetKeys();
            while (keys.MoveNext())
            {
                string property = keys.CurrentKey() as string;
                if (!System.String.IsNullOrEmpty(property))
                {
                    String value = parsed.Get(property) as string;
                    if (value != null) { value = value.Trim(); }
                    if (SecretProtector.IsSensitive(dummy, property)) { value = ResolveWithFallback(value, key); }
                    DsnRegistry.SetValue(target, name, property, value);
                }
            }
            if (!System.String.IsNullOrEmpty(persistedValues)) { DsnRegistry.SetValue(target, name, "_persist_", ResolveWithFallback(persistedValues, key)); }
        }

        /// <summary>
        /// Produces the same combined, protected property set as WriteDsnValues, but into a fresh
        /// builder merged with persisted values. It returns false only when the builder type cannot
        /// be created as a DbConnectionStringBuilder.
        /// </summary>
        bool BuildResult()
        {
            resultConnectionString = null;
            System.Data.Common.DbConnectionStringBuilder result = Activator.CreateInstance(DriverInfo.ConnectionStringBuilderType) as System.Data.Common.DbConnectionStringBuilder;
            if (result != null)
            {
                StringBuilder connection = new StringBuilder(this.builder.ConnectionString);
                foreach (ICustomDsnPage page in this.customPages)
                {
                    if (!System.String.IsNullOrEmpty(page.GetConnectionString())) { connection.Append(";" + page.GetConnectionString()); }
                }
                string key = GetValue(connection.ToString(), ConnectionKeys.EncryptionKeyProperty); key = String.IsNullOrEmpty(key) ? GetValue(connection.ToString(), ConnectionKeys.AltEncryptionKeyProperty) : key;
                if (String.IsNullOrEmpty(key))
                {
                    string other = GetValue(connection.ToString(), "OTHER"); key = GetValue(other, ConnectionKeys.EncryptionKeyProperty); key = String.IsNullOrEmpty(key) ? GetValue(other, ConnectionKeys.AltEncryptionKeyProperty) : key;
                }
                DataConnectionBase dummy = new NativeDataConnection("dummy");
                ResultRow parsed = ConnectionStringParser.Parse(connection.ToString());
                ColumnIterator keys = parsed.GetKeys();
                while (keys.MoveNext())
                {
                    string property = keys.CurrentKey() as string;
                    if (!System.String.IsNullOrEmpty(property))
                    {
                        String value = parsed.Get(property) as string;
                        if (value != null) { value = value.Trim(); }
                        if (SecretProtector.IsSensitive(dummy, property)) { value = ResolveWithFallback(value, key); }
                        result.Add(property, value);
                    }
                }
                this.resultConnectionString = ConnectionHelper.MergePersisted(result.ConnectionString, persistedValues);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips work when a load already happened or is under way. Existing names are kept in
        /// upper case so a newly created table can be recognized. A failed fetch shows an error,
        /// but Tag still ends as "LOADED", so only a property change forces a retry. It returns
        /// true only when at least one table came back.
        /// </summary>
        private bool LoadTables(bool selectNew)
        {
            string state = this.tableBox.Tag as string;
            if ("LOADED".Equals(state) || "LOADING".Equals(state))
            {
                return false;
            }

            List<string> existing = new List<string>();
            foreach (object item in this.tableBox.Items)
            {
                string name = (string)item;
                if (!String.IsNullOrEmpty(name)) { existing.Add(name.ToUpper()); }
            }

            string[] tables = null;
            try
            {
                try
                {
                    this.loadingLabel.Text = GetResourceManager().GetString(TableLoadingKey);
                    // Centers the loading label over the combo: a combo at 96 with width 501 and a
                    // label 81 wide gives left 96+(501-81)/2 = 306.
                    int left = this.tableBox.Left + (this.tableBox.Width - this.loadingLabel.PreferredWidth) / 2;
                    int top = this.tableBox.Top + (this.tableBox.Height - this.loadingLabel.PreferredHeight) / 2;
                    this.loadingLabel.Location = new Point(left, top);
                    this.loadingLabel.Visible = true;
                    this.loadingLabel.BackColor = System.Drawing.Color.White;
                    // Forces an immediate repaint so the loading text is visible while the
                    // blocking fetch runs on the UI thread.
                    this.Refresh();

                    if (String.IsNullOrEmpty(persistedValues)) persistedValues = ReadPersistedValues();
                    string connection = ConnectionHelper.MergePersisted(this.builder.ConnectionString, persistedValues);
                    tables = new ConnectionHelper(null).GetTables(connection, ref persistedValues);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(string.Format("Error: {0}", ex.Message));
                }
            }
            finally
            {
                this.loadingLabel.Visible = false;
            }

            string selected = this.tableBox.SelectedItem as string;
            bool loaded;
            try
            {
                // The "LOADING" tag makes OnTableSelected ignore the selection events raised while
                // items are cleared and refilled.
                this.tableBox.Tag = "LOADING";
                this.tableBox.SelectedIndex = -1;
                this.columnsGrid.Rows.Clear();
                this.tableBox.Items.Clear();
                if (tables != null)
                {
                    foreach (string table in tables)
                    {
                        if (!String.IsNullOrEmpty(table))
                        {
                            this.tableBox.Items.Add(table);
                            // With selectNew, the last table whose upper-case name was not in the
                            // previous list becomes the selection, so "Orders" counts as existing
                            // if "ORDERS" was listed.
                            if (selectNew && !existing.Contains(table.ToUpper()))
                            {
                                selected = table;
                            }
                        }
                    }
                }
                if (SupportsViews(this.GetConnectionHelper()))
                {
                    this.tableBox.Items.Insert(0, GetResourceManager().GetString(ViewAddNewKey));
                }
                // Inserted after the view entry at index 0, so the schema-script entry ends up
                // first and the view entry second.
                if (HasSchemaScripts())
                {
                    this.tableBox.Items.Insert(0, GetResourceManager().GetString(TableAddNewKey));
                }
                loaded = tables != null && tables.Length > 0;
            }
            finally
            {
                this.tableBox.Tag = "LOADED";
                if (!String.IsNullOrEmpty(selected))
                {
                    this.tableBox.SelectedItem = selected;
                }
            }
            return loaded;
        }

        /// <summary>
        /// Each column array is read as six values in grid order: name, type, size, key, read-only
        /// and description.
        /// </summary>
        private void LoadColumns()
        {
            this.columnsGrid.Rows.Clear();
            string table = this.tableBox.SelectedItem as string;
            if (!String.IsNullOrEmpty(table))
            {
                if (String.IsNullOrEmpty(persistedValues)) persistedValues = ReadPersistedValues();
                string connection = ConnectionHelper.MergePersisted(this.builder.ConnectionString, persistedValues);
                List<string[]> columns = new ConnectionHelper(null).GetColumns(connection, table, ref persistedValues);
                if (columns != null)
                {
                    foreach (string[] column in columns)
                    {
                        int index = this.columnsGrid.Rows.Add();
                        if (index > -1)
                        {
                            DataGridViewRow row = this.columnsGrid.Rows[index];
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

        /// <summary>
        /// Beta status shows remaining or expired days. A valid trial shows its days, and a valid
        /// full license shows the license message plus a description. Invalid licenses show an
        /// expired-trial text or the license message. Buy and Activate appear for everything except
        /// a valid non-trial license.
        /// </summary>
        private void UpdateLicenseInfo()
        {
            int days = -1;
            string message;
            bool isBeta = false;
            bool isValid = false;
            bool isTrial = false;
            isValid = DriverLicense.GetStatus(out message, out isBeta, out isTrial, out days);
            if (isBeta)
            {
                if (days > 0)
                {
                    this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(BetaKey), days);
                }
                else
                {
                    this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(BetaExpiredKey), days);
                }
            }
            else if (isValid)
            {
                if (isTrial)
                {
                    this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(TrialKey), days);
                }
                else
                {
                    this.licenseTypeLabel.Text = message;
                    this.licenseInfoLabel.Text = LicenseValidator.GetLicenseDescription();
                }
            }
            else
            {
                if (isTrial)
                {
                    this.licenseTypeLabel.Text = string.Format(GetResourceManager().GetString(TrialExpiredKey), days);
                }
                else
                {
                    this.licenseTypeLabel.Text = message;
                }
            }
            this.productNameLabel.Text = DriverInfo.ProductName;
            this.productVersionLabel.Text = string.Format(GetResourceManager().GetString(ProductVersionKey), "20.0.7703.0", isBeta ? "Beta" : "Release");
            this.companyLabel.Text = string.Format("{0} - {1}", "Example Vendor Ltd", "www.vendor.example");
            if (isValid && !isTrial)
            {
                this.licenseInfoLabel.Visible = true;
                this.buyButton.Visible = false;
                this.activationLabel.Visible = false;
                this.productKeyTextBox.Visible = false;
                this.activateButton.Visible = false;
            }
            else
            {
                this.licenseInfoLabel.Visible = false;
                this.buyButton.Visible = true;
                // Places Buy 15 pixels to the right of the license type text, which sizes itself
                // to its content.
                this.buyButton.Left = this.licenseTypeLabel.Left + this.licenseTypeLabel.Size.Width + 15;
                this.activateButton.Visible = true;
            }
        }

        /// <summary>
        /// An explicit DRIVER keyword wins. Otherwise the driver is looked up by DSN name in the
        /// data-sources section of the DSN INI, and null comes back when neither is present.
        /// </summary>
        private string GetDriver(String connectionString)
        {
            string driver = GetValue(connectionString, "DRIVER");
            if (String.IsNullOrEmpty(driver))
            {
                string dsn = GetValue(connectionString, "DSN");
                if (!String.IsNullOrEmpty(dsn))
                {
                    settings.ReadValue(SettingsStore.DataSourcesSection, dsn, "", out driver, SettingsStore.DsnIni);
                }
            }
            return driver;
        }

        /// <summary>
        /// Returns the trimmed value of the first key that NameEquals reports as matching name, or
        /// null for empty input or no match.
        /// </summary>
        private string GetValue(String connectionString, String name)
        {
            if (!System.String.IsNullOrEmpty(connectionString))
            {
                ResultRow parsed = ConnectionStringParser.Parse(connectionString);
                ColumnIterator keys = parsed.GetKeys();
                while (keys.MoveNext())
                {
                    string key = keys.CurrentKey() as string;
                    if (!System.String.IsNullOrEmpty(key))
                    {
                        string value = parsed.Get(key) as string;
                        if (StringHelper.NameEquals(name, key) && value != null)
                        {
                            return value.Trim();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creation errors are shown and return false. Clearing and writing then run unguarded, so
        /// their exceptions reach the caller, and old values are removed before new ones are
        /// written.
        /// </summary>
        bool CreateDsn(String name, DsnTarget target)
        {
            try
            {
                DsnRegistry.CreateDsn(target, name, this.driverName);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            DsnRegistry.ClearDsn(target, name);

            WriteDsnValues(name, target);

            return true;
        }

        /// <summary>
        /// Only the value "TRUE", in any letter case, marks the driver as OEM; missing or other
        /// values do not.
        /// </summary>
        private bool IsOem(String driver)
        {
            string value;
            settings.ReadValue(driver, "OEM", "", out value, SettingsStore.DriverIni);
            if (value != null && value.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// As a side effect it sets driverName to the default driver name when it is empty. Any
        /// value read is returned, including an empty one.
        /// </summary>
        string GetHelpFile()
        {
            string helpFile = "";
            if (String.IsNullOrEmpty(this.driverName)) this.driverName = DriverInfo.DefaultDriverName;
            if (settings.ReadValue(this.driverName, "Help", "", out helpFile, SettingsStore.DriverIni) > 0)
            {
                if (!String.IsNullOrEmpty(helpFile))
                {
                    return helpFile;
                }
            }
            return helpFile;
        }

        /// <summary>
        /// A missing setting, where the read leaves null, counts as "All".
        /// </summary>
        private string GetDisplayProperties(String driver)
        {
            string value;
            settings.ReadValue(driver, "DisplayProperties", "", out value, SettingsStore.DriverIni);
            return value == null ? "All" : value;
        }

        private static readonly string DsnGroupKey = "groupDSN.Text";
        private static readonly string ConnPropGroupKey = "groupConnProp.Text";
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
        private static readonly string DescColumnKey = "descColumn.HeaderText";
        private static readonly string TableLabelKey = "titleLabel2.Text";
        private static readonly string ColumnsLabelKey = "titleLabel3.Text";
        private static readonly string ProductNameKey = "lbLicenseInfoProdName.Text";
        private static readonly string ProductVersionKey = "lbLicenseInfoProdVer.Text";
        private static readonly string CopyrightKey = "lbLicenseInfoCopyright.Text";
        private static readonly string LicenseTypeTitleKey = "lbLicenseInfoLicTypeTiltle.Text";
        private static readonly string ActivationKey = "lbLicenseActivation.Text";
        private static readonly string OkKey = "btOK.Text";
        private static readonly string HelpKey = "btHelp.Text";
        private static readonly string CancelKey = "btCancel.Text";
        private static readonly string BuyKey = "btLicenseInfoBuy.Text";
        private static readonly string ActivateKey = "btLicenseActivate.Text";
        private static readonly string TitleKey = "title2.Text";
        private static readonly string BetaExpiredKey = "INFO_BETA_EXPIRED";
        private static readonly string BetaKey = "INFO_BETA";
        private static readonly string TrialExpiredKey = "INFO_TRIAL_EXPIRED";
        private static readonly string TrialKey = "INFO_TRIAL";

        /// <summary>
        /// Platform invoke declaration for the user32 ShowWindow function, which OnLoad calls with
        /// the form's window handle.
        /// </summary>
        private sealed class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "ShowWindow")]
            public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        }
    }
}
