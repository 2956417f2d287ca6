/*
 * Provides a Windows Forms dialog that edits one ODBC driver's connection settings as a registry
 * DSN, a file DSN or a plain connection string. The caller picks the mode with one of the
 * Initialize methods before the form is shown. OnLoad then creates the driver's connection-string
 * builder, binds it to the property grid and fills it from that source. The Tables tab and any
 * add-in tab pages work from the same builder to list tables, show column schemas and run schema
 * procedures. On OK the builder's values, any add-in page strings and the saved "_persist_" pairs
 * are either written back to the ODBC registry entries or packed into an encrypted connection
 * string that the caller reads afterwards.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.Common;
using System.ComponentModel;
using System.Reflection;
using System.Data;
using System.Runtime.InteropServices;
using System.Data.Odbc;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using Microsoft.Win32;
using CalendarEvents;

namespace TorreDex {

  /// <summary>
  /// Implements IDSNPageHost so that add-in pages loaded by InitAddinPages receive this dialog
  /// through ICustomDSNPage.Initialize.
  /// </summary>
  public class DSNConfigDlg : System.Windows.Forms.Form, IDSNPageHost {

    /// <summary>
    /// Appended to a DSN name to form its 64-bit registry entry, so "Sales" becomes "Sales x64".
    /// </summary>
    private static readonly string x64suffix = " x64";
    /// <summary>
    /// Appended by ApplySysDSN to name the system-DSN copy; "Sales x64" first loses " x64" and then
    /// becomes "Sales Sys".
    /// </summary>
    private static readonly string syssuffix = " Sys";

    private System.Windows.Forms.TabControl tcPages;

    private System.Windows.Forms.TabPage tabConnection;
    private System.Windows.Forms.TabPage tabTables;

    private System.Windows.Forms.Label titleLabel1;
    private System.Windows.Forms.GroupBox groupDSN;
    private System.Windows.Forms.GroupBox groupConnProp;

    private System.Windows.Forms.TextBox txtDSN;

    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.Button btTestConnection;
    private System.Windows.Forms.Button btReset;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Button btHelp;

    /// <summary>
    /// Shows the builder's properties, filtered in OnLoad by MyBrowsableAttribute.
    /// </summary>
    private FilteredPropertyGrid propGrid;
    private System.Windows.Forms.DataGridView dgvTableSchema;
    /// <summary>
    /// Hidden label that RefillTables centers over the combo box and shows while table names are
    /// fetched.
    /// </summary>
    private System.Windows.Forms.Label comboTablesTip;
    /// <summary>
    /// After every refill, item 0 is TEXT_TABLE_ADD_NEW and the real table names follow it. Tag
    /// holds the load state: null means reload on the next request, "LOADING" means a refill is in
    /// progress, and "LOADED" means the list is current.
    /// </summary>
    private DropdownComboBox comboTables;
    private System.Windows.Forms.Label titleLabel2;
    private System.Windows.Forms.Label titleLabel3;
    private System.Windows.Forms.GroupBox groupTables;

    private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn typeColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn sizeColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn keyColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn readonlyColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn descColumn;

    /// <summary>
    /// Single source of the edited settings, shared by loading, testing, table listing and saving.
    /// It stays null when OdbcConfig supplies no builder type.
    /// </summary>
    DbConnectionStringBuilder builder = null;
    string driverName = null;
    /// <summary>
    /// Driver name recorded for an existing DSN. When one is set, it is preferred over driverName
    /// whenever a DSN is written.
    /// </summary>
    string loadingDriverName = null;
    /// <summary>
    /// In DSN mode this is the registry DSN name, and InitPlatform may extend it with " x64". In
    /// FILEDSN mode it is the file that is read.
    /// </summary>
    string loadingDSN = null;
    string loadingConnectionString = null;
    /// <summary>
    /// Target file DSN name. It is only displayed, in the disabled text box.
    /// </summary>
    string savingDSN = null;
    /// <summary>
    /// Set by LoadDSN or LoadFileDSN once the stored entry has been read. ApplyDSN then removes the
    /// old entry before writing the new one.
    /// </summary>
    bool dsnLoaded = false;
    /// <summary>
    /// Selects the load path in OnLoad, the save path in OnOKClick, and where ReadOAuthPersist and
    /// ClearSavedOAuthPersist look for "_persist_" keys.
    /// </summary>
    ConfigType configType;
    /// <summary>
    /// Either the caller's value or, when that was "AUTO", the result of InitPlatform: "32", "64",
    /// "3264" or "". "3264" makes ApplyDSN write both the plain and the " x64" entries.
    /// </summary>
    string platform = null;
    /// <summary>
    /// Set only by GenerateEncryptedConnectionString, that is, after OK in CONNECTIONSTRING or
    /// FILEDSN mode.
    /// </summary>
    string encryptedconnString = null;
    /// <summary>
    /// "_persist_" key=value pairs joined by ";", as built by ReadOAuthPersist. They are appended
    /// to produced connection strings and written back with DSNs; null means none.
    /// </summary>
    string persist = null;

    /// <summary>
    /// Created on first use by the ResourceManager property.
    /// </summary>
    static ResourceManager resources;

    /// <summary>
    /// The static initializers go through the ResourceManager property, so the resource set is
    /// created before either text is read.
    /// </summary>
    static readonly string TEXT_TABLE_LOADING = ResourceManager.GetString("TEXT_TABLE_LOADING.Text");
    static readonly string TEXT_TABLE_ADD_NEW = ResourceManager.GetString("TEXT_TABLE_ADD_NEW.Text");

    /// <summary>
    /// Add-in pages in the order they were added as tabs. OnOKClick applies them, and their
    /// ConnectionString values are merged into whatever is saved.
    /// </summary>
    List<ICustomDSNPage> customPages = new List<ICustomDSNPage>();

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Wires every handler after InitializeComponent has built the controls. Any exception is shown
    /// in a message box, so the form is still constructed even if wiring failed part way.
    /// </summary>
    public DSNConfigDlg() {
      try {
        InitializeComponent();

        this.txtDSN.TextChanged += new EventHandler(this.OnTextDSNChanged);

        this.btTestConnection.Click += new EventHandler(this.OnTestConnection_Click);
        this.btReset.Click += new EventHandler(this.OnReset_Click);
        this.propGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
        this.comboTables.SelectedIndexChanged += new EventHandler(this.OnTablesSelectedChanged);
        this.comboTables.DropDown += new EventHandler(this.OnTablesDropDown);
        this.comboTables.DropDownClosed += new EventHandler(this.OnTablesDropDownClosed);

        this.tcPages.SelectedIndexChanged += new EventHandler(OnTabPageSelectedChanged);

        this.btOK.Click += new EventHandler(this.OnOKClick);
        this.btCancel.Click += new EventHandler(this.OnCancelClick);
        this.btHelp.Click += new EventHandler(this.OnHelpClick);

        this.dsnLoaded = false;

        // The title-bar help button only appears because InitializeComponent turns off both
        // MaximizeBox and MinimizeBox.
        this.HelpButton = true;
        this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
        this.HelpRequested += new System.Windows.Forms.HelpEventHandler(OnHelpRequested);
        // Runs after InitializeComponent, so CenterScreen replaces the CenterParent set there.
        this.StartPosition = FormStartPosition.CenterScreen;
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.tcPages = new System.Windows.Forms.TabControl();
      this.tabConnection = new System.Windows.Forms.TabPage();
      this.propGrid = new FilteredPropertyGrid(null, ResourceManager);
      this.btTestConnection = new System.Windows.Forms.Button();
      this.btReset = new System.Windows.Forms.Button();
      this.txtDSN = new System.Windows.Forms.TextBox();
      this.titleLabel1 = new System.Windows.Forms.Label();
      this.groupDSN = new System.Windows.Forms.GroupBox();
      this.groupConnProp = new System.Windows.Forms.GroupBox();
      this.tabTables = new System.Windows.Forms.TabPage();
      this.dgvTableSchema = new System.Windows.Forms.DataGridView();
      this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.typeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.sizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.keyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.readonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.descColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.comboTablesTip = new System.Windows.Forms.Label();
      this.groupTables = new System.Windows.Forms.GroupBox();
      this.comboTables = new DropdownComboBox();
      this.titleLabel2 = new System.Windows.Forms.Label();
      this.titleLabel3 = new System.Windows.Forms.Label();
      this.btOK = new System.Windows.Forms.Button();
      this.btHelp = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.tcPages.SuspendLayout();
      this.tabConnection.SuspendLayout();
      this.tabTables.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgvTableSchema)).BeginInit();
      this.SuspendLayout();
      //
      // tcPages
      //
      this.tcPages.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
      this.tcPages.Location = new System.Drawing.Point(12, 12);
      this.tcPages.Name = "tabControl";
      this.tcPages.SelectedIndex = 0;
      this.tcPages.Size = new System.Drawing.Size(626, 418);
      this.tcPages.TabIndex = 0;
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
      this.tabConnection.Text = ResourceManager.GetString("tabConnection.Text");
      this.tabConnection.UseVisualStyleBackColor = true;
      //
      // groupDSN
      //
      this.groupDSN.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.groupDSN.Controls.Add(this.titleLabel1);
      this.groupDSN.Controls.Add(this.txtDSN);
      this.groupDSN.Controls.Add(this.btTestConnection);
      this.groupDSN.Controls.Add(this.btReset);
      this.groupDSN.Location = new System.Drawing.Point(6, 10);
      this.groupDSN.Name = "groupDSN";
      this.groupDSN.Size = new System.Drawing.Size(606, 58);
      this.groupDSN.TabIndex = 23;
      this.groupDSN.TabStop = false;
      this.groupDSN.Text = ResourceManager.GetString("groupDSN.Text");
      //
      // groupConnProp
      //
      this.groupConnProp.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.groupConnProp.Controls.Add(this.propGrid);
      this.groupConnProp.Location = new System.Drawing.Point(6, 74);
      this.groupConnProp.Name = "groupConnProp";
      this.groupConnProp.Size = new System.Drawing.Size(606, 312);
      this.groupConnProp.TabIndex = 24;
      this.groupConnProp.TabStop = false;
      this.groupConnProp.Text = ResourceManager.GetString("groupConnProp.Text");
      //
      // propGrid
      //
      this.propGrid.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.propGrid.BackColor = System.Drawing.SystemColors.Window;
      this.propGrid.Location = new System.Drawing.Point(12, 26);
      this.propGrid.Name = "propGrid";
      this.propGrid.Size = new System.Drawing.Size(585, 275);
      this.propGrid.TabIndex = 5;
      //
      // btTestConnection
      //
      this.btTestConnection.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.btTestConnection.Location = new System.Drawing.Point(370, 20);
      this.btTestConnection.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.btTestConnection.Name = "btTestConnection";
      this.btTestConnection.Size = new System.Drawing.Size(110, 22);
      this.btTestConnection.TabIndex = 4;
      this.btTestConnection.Text = ResourceManager.GetString("btTestConnection.Text");
      this.btTestConnection.UseVisualStyleBackColor = true;
      //
      // btReset
      //
      this.btReset.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.btReset.Location = new System.Drawing.Point(488, 20);
      this.btReset.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.btReset.Name = "btReset";
      this.btReset.Size = new System.Drawing.Size(110, 22);
      this.btReset.TabIndex = 4;
      this.btReset.Text = ResourceManager.GetString("btReset.Text");
      this.btReset.UseVisualStyleBackColor = true;
      //
      // txtDSN
      //
      this.txtDSN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
      this.txtDSN.Location = new System.Drawing.Point(116, 21);
      this.txtDSN.Name = "txtDSN";
      this.txtDSN.Size = new System.Drawing.Size(245, 23);
      this.txtDSN.TabIndex = 3;
      //
      // titleLabel1
      //
      this.titleLabel1.AutoSize = true;
      this.titleLabel1.Location = new System.Drawing.Point(9, 24);
      this.titleLabel1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
      this.titleLabel1.Name = "titleLabel1";
      this.titleLabel1.Size = new System.Drawing.Size(101, 13);
      this.titleLabel1.TabIndex = 2;
      this.titleLabel1.Text = ResourceManager.GetString("titleLabel1.Text");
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
      this.tabTables.Text = ResourceManager.GetString("tabTables.Text");
      this.tabTables.UseVisualStyleBackColor = true;
      //
      // groupTables
      //
      this.groupTables.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.groupTables.Controls.Add(this.titleLabel2);
      this.groupTables.Controls.Add(this.titleLabel3);
      this.groupTables.Controls.Add(this.dgvTableSchema);
      this.groupTables.Controls.Add(this.comboTablesTip);
      this.groupTables.Controls.Add(this.comboTables);
      this.groupTables.Location = new System.Drawing.Point(6, 10);
      this.groupTables.Name = "groupTables";
      this.groupTables.Size = new System.Drawing.Size(606, 376);
      this.groupTables.TabIndex = 5;
      this.groupTables.TabStop = false;
      this.groupTables.Text = ResourceManager.GetString("groupTables.Text");
      //
      // dataGridView
      //
      this.dgvTableSchema.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
      this.dgvTableSchema.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dgvTableSchema.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
      this.dgvTableSchema.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dgvTableSchema.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.typeColumn,
            this.sizeColumn,
            this.keyColumn,
            this.readonlyColumn,
            this.descColumn});
      this.dgvTableSchema.GridColor = System.Drawing.SystemColors.Control;
      this.dgvTableSchema.Location = new System.Drawing.Point(12, 69);
      this.dgvTableSchema.MultiSelect = false;
      this.dgvTableSchema.Name = "dataGridView";
      this.dgvTableSchema.ReadOnly = true;
      this.dgvTableSchema.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.dgvTableSchema.RowHeadersVisible = false;
      this.dgvTableSchema.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dgvTableSchema.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dgvTableSchema.Size = new System.Drawing.Size(585, 296);
      this.dgvTableSchema.TabIndex = 4;
      this.dgvTableSchema.BorderStyle = BorderStyle.Fixed3D;
      this.dgvTableSchema.AllowUserToAddRows = false;
      this.dgvTableSchema.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
      //
      // nameColumn
      //
      this.nameColumn.HeaderText = ResourceManager.GetString("nameColumn.HeaderText");
      this.nameColumn.Name = "nameColumn";
      this.nameColumn.ReadOnly = true;
      //
      // typeColumn
      //
      this.typeColumn.HeaderText = ResourceManager.GetString("typeColumn.HeaderText");
      this.typeColumn.Name = "typeColumn";
      this.typeColumn.ReadOnly = true;
      this.typeColumn.Width = 80;
      //
      // sizeColumn
      //
      this.sizeColumn.HeaderText = ResourceManager.GetString("sizeColumn.HeaderText");
      this.sizeColumn.Name = "sizeColumn";
      this.sizeColumn.ReadOnly = true;
      this.sizeColumn.Width = 50;
      //
      // keyColumn
      //
      this.keyColumn.HeaderText = ResourceManager.GetString("keyColumn.HeaderText");
      this.keyColumn.Name = "keyColumn";
      this.keyColumn.ReadOnly = true;
      this.keyColumn.Width = 50;
      //
      // readonlyColumn
      //
      this.readonlyColumn.HeaderText = ResourceManager.GetString("readonlyColumn.HeaderText");
      this.readonlyColumn.Name = "readonlyColumn";
      this.readonlyColumn.ReadOnly = true;
      this.readonlyColumn.Width = 80;
      //
      // descColumn
      //
      this.descColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.descColumn.HeaderText = ResourceManager.GetString("descColumn.HeaderText");
      this.descColumn.Name = "descColumn";
      this.descColumn.ReadOnly = true;
      //
      // comboTablesTip
      //
      this.comboTablesTip.AutoSize = true;
      this.comboTablesTip.Name = "cbTablesTip";
      this.comboTablesTip.TabIndex = 9999;
      this.comboTablesTip.Visible = false;
      //
      // comboTables
      //
      this.comboTables.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.comboTables.FormattingEnabled = true;
      this.comboTables.Location = new System.Drawing.Point(92, 21);
      this.comboTables.Name = "tableBox";
      this.comboTables.Size = new System.Drawing.Size(505, 22);
      this.comboTables.TabIndex = 2;
      //
      // titleLabel2
      //
      this.titleLabel2.AutoSize = true;
      this.titleLabel2.Location = new System.Drawing.Point(9, 24);
      this.titleLabel2.Name = "titleLabel2";
      this.titleLabel2.Size = new System.Drawing.Size(77, 13);
      this.titleLabel2.TabIndex = 1;
      this.titleLabel2.Text = ResourceManager.GetString("titleLabel2.Text");
      //
      // titleLabel3
      //
      this.titleLabel3.AutoSize = true;
      this.titleLabel3.Location = new System.Drawing.Point(9, 51);
      this.titleLabel3.Name = "titleLabel3";
      this.titleLabel3.Size = new System.Drawing.Size(50, 13);
      this.titleLabel3.TabIndex = 5;
      this.titleLabel3.Text = ResourceManager.GetString("titleLabel3.Text");
      //
      // btOK
      //
      this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.Location = new System.Drawing.Point(395, 437);
      this.btOK.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(76, 24);
      this.btOK.TabIndex = 5;
      this.btOK.Text = ResourceManager.GetString("btOK.Text");
      this.btOK.UseVisualStyleBackColor = true;
      //
      // btHelp
      //
      this.btHelp.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Right);
      this.btHelp.Location = new System.Drawing.Point(562, 437);
      this.btHelp.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(76, 24);
      this.btHelp.TabIndex = 7;
      this.btHelp.Text = ResourceManager.GetString("btHelp.Text");
      this.btHelp.UseVisualStyleBackColor = true;
      //
      // btCancel
      //
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(479, 437);
      this.btCancel.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(76, 24);
      this.btCancel.TabIndex = 6;
      this.btCancel.Text = ResourceManager.GetString("btCancel.Text");
      this.btCancel.UseVisualStyleBackColor = true;
      //
      // DSNConfigDlg
      //
      this.AcceptButton = this.btOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(648, 473);
      this.tcPages.Controls.Add(this.tabConnection);
      this.Controls.Add(this.tcPages);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btHelp);
      this.Controls.Add(this.btCancel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DSNConfigDlg";
      this.ShowIcon = false;
      this.ShowInTaskbar = true;
      this.StartPosition = FormStartPosition.CenterParent;
      this.tcPages.ResumeLayout(false);
      this.tabConnection.ResumeLayout(false);
      this.tabConnection.PerformLayout();
      this.tabTables.ResumeLayout(false);
      this.tabTables.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgvTableSchema)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Driver name passed to the Initialize call. ShowHelp fills it with the default driver name if
    /// it was left empty.
    /// </summary>
    public String Driver {
      get {
        return driverName;
      }
    }

    /// <summary>
    /// Created once from the "DSNConfigDlg" resources of this assembly and reused for every label,
    /// title and message.
    /// </summary>
    internal static ResourceManager ResourceManager {
      get {
        if (resources == null) {
          string str = "DSNConfigDlg";
          resources = new ResourceManager(str, typeof(DSNConfigDlg).Assembly);
        }
        return resources;
      }
    }

    /// <summary>
    /// Empty in the connection-string modes, because LoadConnectionString clears the box.
    /// </summary>
    public String DSNName {
      get {
        return txtDSN.Text;
      }
    }

    /// <summary>
    /// Must be set before InitializeWithDSN, because InitPlatform reads it there.
    /// </summary>
    public string Platform {
      get {
        return platform;
      }
      set {
        platform = value;
      }
    }

    /// <summary>
    /// Returns the builder's plain, unencrypted string with the persist pairs appended, or an empty
    /// string when there is no builder.
    /// </summary>
    public string GetConnectionString() {
      return ((builder != null) ? OdbcConnHandle.AppendConnectionString(builder.ConnectionString, persist) : String.Empty);
    }

    /// <summary>
    /// Empty unless OK succeeded in CONNECTIONSTRING or FILEDSN mode.
    /// </summary>
    public string GetEncryptedConnectionString() {
      return ((encryptedconnString != null) ? encryptedconnString : String.Empty);
    }

    /// <summary>
    /// Calls InitPlatform, which may append " x64" to loadingDSN before OnLoad reads it.
    /// </summary>
    public void InitializeWithDSN(String driverName, String loadingDriverName, String loadingDSN) {
      configType = ConfigType.DSN;
      this.driverName = driverName;
      this.loadingDriverName = loadingDriverName;
      this.loadingDSN = loadingDSN;

      InitPlatform();
    }

    /// <summary>
    /// The connection string seeds the builder and the DSN box stays editable. OK saves through
    /// ApplyDSN, but with no loadingDSN no old entry is removed.
    /// </summary>
    public void InitializeWithDSNWithCONNSTR(string driverName, string connStr) {
      configType = ConfigType.DSNWITHCONNSTR;
      this.driverName = driverName;
      this.loadingConnectionString = connStr;
    }

    /// <summary>
    /// OK turns the edited settings into an encrypted connection string instead of writing the
    /// registry.
    /// </summary>
    public void InitializeWithCS(String driverName, String connectionString) {
      configType = ConfigType.CONNECTIONSTRING;
      this.driverName = driverName;
      this.loadingConnectionString = connectionString;
    }

    /// <summary>
    /// fileDsn is the file that is read. savefile is only shown in the DSN box.
    /// </summary>
    public void InitializeWithDSNFile(String driverName, String fileDsn, String savefile) {
      configType = ConfigType.FILEDSN;
      this.driverName = driverName;
      this.loadingDSN = fileDsn;
      this.savingDSN = savefile;
    }

    /// <summary>
    /// Builds the Tables tab and the builder, loads the settings for the chosen mode, reads the
    /// persist pairs and then adds the add-in tabs. The add-in tabs come last, so they follow the
    /// Connection and Tables tabs.
    /// </summary>
    protected override void OnLoad(EventArgs e) {
      // SW_SHOWNOACTIVATE (4) shows the window without taking activation.
      Interop.ShowWindow(this.Handle, Interop.SW_SHOWNOACTIVATE);
      base.OnLoad(e);

      this.Text = OdbcConfig.SQL_DRIVER_NAME
        + ResourceManager.GetString("title2.Text");

      // The Tables tab is not added by InitializeComponent. It appears only when the provider
      // registry lists at least one default column procedure, because table definition depends on
      // those procedures.
      if (!(GoogleProviderRegistry.DefaultColumns == null) && GoogleProviderRegistry.DefaultColumns.Length > 0) {
        this.tcPages.Controls.Add(this.tabTables);
        RelocationTablesCombo();
      }

      // When this type is null, no builder exists: the grid stays empty and no settings are
      // loaded.
      Type builderType = OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER;
      if (builderType != null) {
        builder = Activator.CreateInstance(builderType) as DbConnectionStringBuilder;
        // Hides the raw ConnectionString property so the grid lists only individual keys.
        builder.BrowsableConnectionString = false;
        propGrid.SelectedObject = builder;
        propGrid.Filter(new MyBrowsableAttribute());
        switch (configType) {
          case ConfigType.CONNECTIONSTRING:
            LoadConnectionString(loadingConnectionString);
            btOK.Enabled = true;
            break;
          case ConfigType.DSNWITHCONNSTR:
            LoadConnectionString(loadingConnectionString);
            txtDSN.Enabled = true;
            btOK.Enabled = true;
            break;
          case ConfigType.DSN:
            LoadDSN(loadingDSN);
            // OK starts enabled only when a DSN name was loaded; OnTextDSNChanged keeps it in step
            // afterwards.
            btOK.Enabled = !String.IsNullOrEmpty(txtDSN.Text);
            break;
          case ConfigType.FILEDSN:
            LoadFileDSN(loadingDSN);
            btOK.Enabled = !String.IsNullOrEmpty(txtDSN.Text);
            break;
        }

        // Fills the connector location only for a non-empty string whose location key is blank.
        // The default is a fixed subfolder of the registered install folder. If the builder
        // rejects the key, the indexer's exception is swallowed and the value is left as it was.
        if (builder != null && !string.IsNullOrEmpty(builder.ConnectionString)) {
          try {
            var location = builder["Remote Connector Location"] as string;
            if (string.IsNullOrEmpty(location)) {
              string folder = GetInstalledFolder();
              if (!string.IsNullOrEmpty(folder)) {
                builder["Remote Connector Location"] = Path.Combine(folder, @"QuickBooksRemoteConnector\4.0");
              }
            }
          }
          catch {
          }
        }

      }

      // Read after loading, so in DSN mode it uses the name InitPlatform may have suffixed.
      persist = ReadOAuthPersist();

      propGrid.PropertySort = PropertySort.CategorizedAlphabetical;

      InitAddinPages();
    }

    /// <summary>
    /// Looks for the InstallDir value under the driver's key in the native registry view and then
    /// under Wow6432Node. Returns null if neither key exists, the value is missing or not a string,
    /// or reading fails.
    /// </summary>
    static string GetInstalledFolder() {
      RegistryKey hkml = Microsoft.Win32.Registry.LocalMachine;
      try {
        RegistryKey rk = hkml.OpenSubKey(@"SOFTWARE\" + OdbcConfig.SQL_DBMS_NAME + @"\" + OdbcConfig.SQL_DRIVER_NAME);
        if (rk == null) {
          rk = hkml.OpenSubKey(@"SOFTWARE\Wow6432Node\" + OdbcConfig.SQL_DBMS_NAME + @"\" + OdbcConfig.SQL_DRIVER_NAME);
        }
        if (rk != null) {
          return rk.GetValue("InstallDir") as string;
        }
      }
      catch { }

      return null;
    }

    /// <summary>
    /// OnOKClick sets DialogResult to None when saving fails, and cancelling the close here keeps
    /// the dialog open for correction.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e) {
      if (DialogResult == System.Windows.Forms.DialogResult.None) {
        e.Cancel = true;
      }
      base.OnClosing(e);
    }

    /// <summary>
    /// Acts only when Platform is "AUTO" and probes the current user's ODBC.INI keys for the plain
    /// and " x64" names. If only "Sales x64" exists, the result is "64" and loadingDSN becomes
    /// "Sales x64". If both exist, the result is "3264"; if neither does, it is "". Any registry
    /// error leaves "AUTO" in place.
    /// </summary>
    void InitPlatform() {
      try {
        if ("AUTO".Equals(this.platform)) {
          //检查x64
          RegistryKey rK32 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ODBC\ODBC.INI\" + this.loadingDSN);
          RegistryKey rK32_x64 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ODBC\ODBC.INI\" + this.loadingDSN + x64suffix);
          RegistryKey rK64 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\WOW6432Node\ODBC\ODBC.INI\" + this.loadingDSN + x64suffix);

          String appPlatform = "";
          if (rK32 != null) {
            appPlatform += "32";
          }
          if (rK32_x64 != null || rK64 != null) {
            appPlatform += "64";
          }
          if ("64".Equals(appPlatform)) {
            this.loadingDSN = this.loadingDSN + x64suffix;
          }

          this.platform = appPlatform;

        }
      }
      catch {
      }
    }

    /// <summary>
    /// Keeps the combo box's right edge fixed and starts it 10 pixels past titleLabel2, so it does
    /// not overlap a longer localized label.
    /// </summary>
    void RelocationTablesCombo() {
      int r = this.comboTables.Right;
      int left = titleLabel2.Right + 10;
      this.comboTables.Left = left;
      this.comboTables.Width = r - left;
    }

    /// <summary>
    /// Reads the installed license string and maps it to a type code. InitAddinPages compares that
    /// code with two accepted values.
    /// </summary>
    String GetLicensesType() {
      int cls = 0, seats = 0;
      string str = "";
      LicenseChecker.GetLicense(out str, out cls, ref seats);
      String license = LicenseInfo.GetLicenseType(str);
      return license;
    }

    /// <summary>
    /// Reads the driver's "Remoting" assembly path from the driver registry and forces it into a
    /// "4.0" folder, so "C:\x\R.dll" becomes "C:\x\4.0\R.dll". It loads that assembly and continues
    /// only if it contains the expected marker type. It then creates one tab for each concrete type
    /// implementing ICustomDSNPage.
    /// </summary>
    void InitAddinPages() {
      String remotingLoc;
      if (OdbcInstaller.SQLGetPrivateProfileString(driverName, "Remoting", "", out remotingLoc, OdbcInstaller.REGISTRY_DRIVER_FILE) > 0) {

        String remoteDir = Path.GetDirectoryName(remotingLoc);
        String remoteFile = Path.GetFileName(remotingLoc);
        if (!remoteDir.EndsWith("4.0")) {
          remoteDir = Path.Combine(remoteDir, "4.0");
        }
        remotingLoc = Path.Combine(remoteDir, remoteFile);

        tcPages.SuspendLayout();

        String license = GetLicensesType();
        // Without one of the two accepted license codes, every add-in page is still added but
        // disabled.
        Boolean ok = license.Equals("SRRF") || license.Equals("1SRV");

        try {
          Assembly ass = Assembly.LoadFile(remotingLoc);
          if (ass.GetType("MelmeTro.ODBC.Remoting.Program") != null) {
            int i = 0;
            foreach (Type type in ass.GetTypes()) {
              // The interface is matched by its full name, so a type in the loaded assembly
              // qualifies as long as it declares an interface with that name.
              if (!type.IsAbstract && type.GetInterface("TorreDex.ICustomDSNPage") != null) {
                try {
                  ICustomDSNPage icp = Activator.CreateInstance(type) as ICustomDSNPage;
                  TabPage t = new TabPage();
                  t.BackColor = System.Drawing.Color.Transparent;
                  Control cc = icp.GetContent();
                  cc.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                      | AnchorStyles.Left)
                      | AnchorStyles.Right));
                  t.Location = new System.Drawing.Point(4, 22);
                  t.Name = "custom_page_" + (i++);
                  t.Padding = new System.Windows.Forms.Padding(3);
                  t.Size = new System.Drawing.Size(618, 392);
                  t.TabIndex = 1;
                  t.Text = icp.GetTitle();
                  t.UseVisualStyleBackColor = true;
                  t.Controls.Add(cc);

                  // The page is handed this host before its tab is added, so it can read settings
                  // while it initializes.
                  icp.Initialize(this);
                  if (!ok) {
                    icp.Disable("A server license is required to enable {0}.");
                  }
                  this.tcPages.Controls.Add(t);
                  customPages.Add(icp);

                }
                catch {
                  // A failure in one page shows this message and skips only that page. Failures
                  // while loading the assembly or listing its types are swallowed by the outer
                  // catch, and layout is still resumed.
                  MessageBox.Show("An add-in page can't be loaded.", "ODBC " + ResourceManager.GetString("title2.Text"));
                }
              }
            }
          }
        }
        catch {
        }

        tcPages.ResumeLayout();
      }
    }

    //control
    private void OnTextDSNChanged(object sender, EventArgs e) {
      // OK is allowed only while a DSN name is present, in every mode.
      btOK.Enabled = !String.IsNullOrEmpty(txtDSN.Text);
    }

    //control
    private void OnTestConnection_Click(object sender, EventArgs e) {
      Boolean success = false;
      String errormsg = String.Empty;
      if (builder != null) {
        OdbcConnHandle handle = new OdbcConnHandle(null);
        try {
          Cursor = Cursors.WaitCursor;
          persist = ReadOAuthPersist();
          success = handle.TestConnection(builder, DSNName, out errormsg, ref persist);
        }
        finally {
          Cursor = Cursors.Default;
        }
      }
      String succmsg = LocalizedText.Format("The connection test was successful.");
      if (!success) {
        succmsg = String.IsNullOrEmpty(errormsg) ? LocalizedText.Format("Cannot connect to the server: invalid configuration.") : errormsg;
      }

      MessageBox.Show(succmsg, "ODBC " + ResourceManager.GetString("title2.Text"));
    }

    //control
    private void OnReset_Click(object sender, EventArgs e) {
      // Clears the stored persist pairs and deletes any saved OAuth settings file, then always
      // reports success.
      this.ClearSavedOAuthPersist();
      String resetmsg = LocalizedText.Format("Reset connection successful.");
      MessageBox.Show(resetmsg, "ODBC " + ResourceManager.GetString("title2.Text"));
    }

    //control
    private void OnTabPageSelectedChanged(object sender, EventArgs e) {
      // Loads tables the first time the Tables tab is opened. If names were found and nothing is
      // selected, index 1, the first real table after the add-new item, is selected.
      if (this.tcPages.SelectedTab == this.tabTables) {
        if (this.RefillTables(false)) {
          if (this.comboTables.SelectedIndex < 0 && this.comboTables.Items.Count > 1) {
            this.comboTables.SelectedIndex = 1;
          }
        }
      }
    }

    //control
    private void OnTablesDropDown(object sender, EventArgs e) {
      this.RefillTables(false);
    }

    //control
    private void OnPropertyValueChanged(object sender, EventArgs e) {
      // Any property edit may point at a different server, so clearing Tag makes the next refill
      // query again.
      this.comboTables.Tag = null;
    }

    //control
    private void OnTablesDropDownClosed(object sender, EventArgs e) {
      // Choosing the add-new item opens the table definition dialog. Each default column procedure
      // is looked up by its upper-cased name, and the last script found sets the schema. A
      // successful definition forces a reload that highlights the new table.
      if (TEXT_TABLE_ADD_NEW.Equals((String)this.comboTables.SelectedItem)) {

        TableDefinitionDialog definer = new TableDefinitionDialog();
        try {

          definer.AddDefineTable(new EventHandler<ProcessEventArgs>(OnDefineTable));

          bool ready = false;
          foreach (String sp in GoogleProviderRegistry.DefaultColumns) {
            OdbcConnHandle handle = new OdbcConnHandle(null);
            String spscript = handle.FindProcedureScript(sp.ToUpper(), builder);
            if (!String.IsNullOrEmpty(spscript)) {
              ready = true;
              definer.SetSchema(InputSchema.FromXml(OdbcConfig.SQL_DRIVER_NAME, spscript));
            }
          }
          if (ready) {
            if (StringUtil2.IsEmpty(persist)) {
              persist = ReadOAuthPersist();
            }
            if (definer.ShowDialog() == DialogResult.OK) {
              this.comboTables.Tag = null;
              this.RefillTables(true);
            }
          }
          else {
            System.Windows.Forms.MessageBox.Show(LocalizedText.Format("No procedure to create the schema was found."));
          }
        }
        finally {
          // A new delegate to the same method and target compares equal, so this removes the
          // handler added above.
          definer.RemoveDefineTable(new EventHandler<ProcessEventArgs>(OnDefineTable));
        }
      }
    }

    //control
    private void OnDefineTable(object sender, ProcessEventArgs e) {

      // Turns the definition dialog's options into procedure parameters, runs the named procedure
      // with the current persist pairs, and reports success and the returned message back to the
      // dialog.
      List<QueryParameter> paras = new List<QueryParameter>();

      foreach (String i in e.Options().Keys) {
        paras.Add(new QueryParameter(i, e.Options()[i]));
      }

      String result;
      e.Handled(new OdbcConnHandle(null).ExecuteSP(builder, e.Name(), paras, out result, persist));
      e.Message(result);
    }

    //control
    private void OnTablesSelectedChanged(object sender, EventArgs e) {
      // Ignores selection changes caused by RefillTables clearing and refilling the list.
      if ("LOADING".Equals(this.comboTables.Tag)) {
        return;
      }
      if (TEXT_TABLE_ADD_NEW.Equals((String)this.comboTables.SelectedItem)) {
        // The add-new item is never left selected here; selection moves to the first table if
        // there is one.
        if (this.comboTables.Items.Count > 1) {
          this.comboTables.SelectedIndex = 1;
        }
      }
      else {
        this.RefillTableSchema();
      }
    }

    //control
    private void OnRefreshTablesClick(object sender, EventArgs e) {
      // Forces the next refill to query the server again instead of keeping the loaded list.
      this.comboTables.Tag = null;
      this.RefillTables(false);
    }

    //control
    private void OnCancelClick(object sender, EventArgs e) {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    private void OnHelpRequested(object sender, HelpEventArgs hlpevent) {
      ShowHelp("/html/pg_connectiono.htm");
    }

    private void OnHelpButtonClicked(Object sender, CancelEventArgs e) {
      ShowHelp("/html/pg_connectiono.htm");
    }

    private void OnHelpClick(Object sender, EventArgs e) {
      ShowHelp("/html/pg_connectiono.htm");
    }

    /// <summary>
    /// Looks up the driver's "Help" file in the driver registry and opens it, at the connection
    /// topic when a topic is given. If the lookup or opening fails, it shows a message that names
    /// the file when one is known.
    /// </summary>
    private void ShowHelp(string topic) {
      string fileWithPath = "";
      if (string.IsNullOrEmpty(driverName)) {
        driverName = OdbcConfig.SQL_DRIVER_NAME;
      }
      if (OdbcInstaller.SQLGetPrivateProfileString(driverName, "Help", "", out fileWithPath, OdbcInstaller.REGISTRY_DRIVER_FILE) > 0) {
        if (!String.IsNullOrEmpty(fileWithPath)) {
          try {
            if (String.IsNullOrEmpty(topic)) {
              System.Windows.Forms.Help.ShowHelp(this, fileWithPath);
            }
            else {
              System.Windows.Forms.Help.ShowHelp(this, fileWithPath, HelpNavigator.Topic, "/html/pg_connectiono.htm");
            }
            return;
          }
          catch {
          }
        }
      }

      // Path.GetFileName of an empty path is empty, so the message without a file name is chosen.
      string helpfileName = System.IO.Path.GetFileName(fileWithPath);
      if (string.IsNullOrEmpty(helpfileName)) {
        MessageBox.Show(LocalizedText.Format("The help file cannot be opened."));
      }
      else {
        MessageBox.Show(LocalizedText.Format("The help file '{0}' cannot be opened.", helpfileName));
      }
    }

    //control
    private void OnOKClick(object sender, EventArgs e) {
      // Saves according to the mode, then applies each add-in page in order and stops at the first
      // one that fails. The OK button's own DialogResult sets OK before this runs, so failure must
      // reset it to None to keep the form open through OnClosing.
      bool check = true;
      switch (configType) {
        case ConfigType.CONNECTIONSTRING:
          check = GenerateEncryptedConnectionString();
          break;
        case ConfigType.DSN:
        case ConfigType.DSNWITHCONNSTR:
          check = ApplyDSN();
          break;
        case ConfigType.FILEDSN:
          check = GenerateEncryptedConnectionString();
          break;
        default:
          check = false;
          break;
      }
      if (check) {
        foreach (ICustomDSNPage cp in customPages) {
          check = cp.Apply(this.configType);
          if (!check) {
            break;
          }
        }
      }

      if (check) {
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
      }
      else {
        DialogResult = System.Windows.Forms.DialogResult.None;
      }
    }

    private void LoadDSN(String dsn) {

      // Shows loadingDSN, which is the same value OnLoad passes as dsn.
      this.txtDSN.Text = loadingDSN;
      this.txtDSN.Enabled = true;
      // Reads every key of the registry DSN. Only keys that IsValidKey maps to a builder property
      // are kept, under the builder's spelling. Security keys are decrypted when decryption
      // succeeds, and empty values are skipped. The builder string is replaced only if at least
      // one value survives, otherwise its defaults remain.
      if (builder != null
          && !String.IsNullOrEmpty(loadingDriverName) && !String.IsNullOrEmpty(loadingDSN)) {

        DbConnectionStringBuilder dsnBuilder = new DbConnectionStringBuilder();

        String keys;
        OdbcInstaller.SQLGetPrivateProfileString(dsn, null, "", out keys, OdbcInstaller.REGISTRY_DNS_FILE);
        //if key is empty (not found key)
        if (!String.IsNullOrEmpty(keys)) {
          // The key list is separated by null characters, so a trailing separator yields an empty
          // entry, and IsValidKey decides whether such an entry is kept.
          String[] arr = keys.Split('\0');
          foreach (String key in arr) {
            String odbcConnKey = null;
            if (IsValidKey(key, out odbcConnKey)) {
              String v;
              OdbcInstaller.SQLGetPrivateProfileString(dsn, key, "", out v, OdbcInstaller.REGISTRY_DNS_FILE);

              if (ODBCSecurity.IsSecurityKey(key)) {
                String plaintext;
                if (ODBCSecurity.Decrypt(v, out plaintext)) {
                  v = plaintext;
                }
              }
              if (!String.IsNullOrEmpty(v)) {
                dsnBuilder.Add(odbcConnKey, v);
              }
            }
          }
        }
        if (dsnBuilder.Count > 0) {
          builder.ConnectionString = dsnBuilder.ConnectionString;
        }

        this.dsnLoaded = true;
      }
    }

    /// <summary>
    /// Clears the persist pairs in memory and in the stored source for the current mode. It also
    /// collects an OAuthSettingsLocation from that source, from its "other" value and from the
    /// builder's "Other" key, and deletes the settings file each one points to.
    /// </summary>
    private void ClearSavedOAuthPersist() {
      persist = "";
      String otherSetting = "";
      String savedOAuthSettingsFile = "";
      if (this.configType == ConfigType.DSN && !String.IsNullOrEmpty(this.loadingDSN)) {
        // DSN mode blanks the single "_persist_" value, while FILEDSN mode blanks every key
        // starting with "_persist_".
        OdbcInstaller.SQLWritePrivateProfileString(this.loadingDSN, "_persist_", "", OdbcInstaller.REGISTRY_DNS_FILE);
        OdbcInstaller.SQLGetPrivateProfileString(this.loadingDSN, "other", "", out otherSetting, OdbcInstaller.REGISTRY_DNS_FILE);
      }
      else if (this.configType == ConfigType.FILEDSN && !string.IsNullOrEmpty(this.loadingDSN)) {
        String keys;
        OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", null, out keys);
        if (!String.IsNullOrEmpty(keys)) {
          foreach (String key in keys.Split(';')) {
            if (key != null) {
              if (key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase)) {
                OdbcInstaller.SQLWriteFileDSN(this.loadingDSN, "ODBC", key, "");
              }
              if (key.Equals("other", StringComparison.InvariantCultureIgnoreCase)) {
                OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", key, out otherSetting);
              }
              // Spaces are removed before comparing, so "OAuth Settings Location" also matches.
              if (key.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase)) {
                OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", key, out savedOAuthSettingsFile);
              }

            }
          }
        }
      }
      else if ((this.configType == ConfigType.CONNECTIONSTRING || this.configType == ConfigType.DSNWITHCONNSTR) && !String.IsNullOrEmpty(this.loadingConnectionString)) {
        // In the connection-string modes, loadingConnectionString is rebuilt without any
        // "_persist_" keys or empty values, so ReadOAuthPersist finds nothing there afterwards.
        ConnectionStringReader reader = ConnectionStringCodec.Parse(this.loadingConnectionString);
        KeyEnumerator keyEnum = reader.GetKeys();
        StringBuilder sb = new StringBuilder();
        while (keyEnum.MoveNext()) {
          String key = keyEnum.GetCurrent() as String;
          if (key != null) {
            if (!key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase)) {
              String v = reader.GetValue(key) as string;
              if (!String.IsNullOrEmpty(v)) {
                if (sb.Length > 0) {
                  sb.Append(";");
                }
                sb.Append(key).Append("=").Append(ConnectionStringCodec.EscapeValue(v));
              }
            }
            if (key.Equals("other", StringComparison.InvariantCultureIgnoreCase)) {
              otherSetting = reader.GetValue(key) as String;
            }
            if (key.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase)) {
              savedOAuthSettingsFile = reader.GetValue(key) as String;
            }
          }
        }
        this.loadingConnectionString = sb.ToString();
      }
      if (!String.IsNullOrEmpty(otherSetting)) {
        ConnectionStringReader otherReader = ConnectionStringCodec.Parse(otherSetting);
        KeyEnumerator otherKeys = otherReader.GetKeys();
        while (otherKeys.MoveNext()) {
          String key = otherKeys.GetCurrent() as String;
          if (key != null && key.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase)) {
            // A location found directly in the source takes priority over one nested in "other".
            if (String.IsNullOrEmpty(savedOAuthSettingsFile)) {
              savedOAuthSettingsFile = otherReader.GetValue(key) as String;
            }
            break;
          }
        }
      }

      if (!String.IsNullOrEmpty(savedOAuthSettingsFile)) {
        this.DeleteOAuthSettingsFile(savedOAuthSettingsFile);
      }

      if (this.builder != null) {
        // Every matching location key inside the builder's "Other" value is deleted, whatever was
        // found earlier.
        String otherSetting2 = this.builder["Other"] as string;

        ConnectionStringReader builderReader = ConnectionStringCodec.Parse(otherSetting2);
        KeyEnumerator builderKeys = builderReader.GetKeys();
        while (builderKeys.MoveNext()) {
          String key = builderKeys.GetCurrent() as String;
          if (key != null && key.Replace(" ", "").StartsWith("OAuthSettingsLocation", StringComparison.InvariantCultureIgnoreCase)) {
            savedOAuthSettingsFile = builderReader.GetValue(key) as String;
            this.DeleteOAuthSettingsFile(savedOAuthSettingsFile);
          }
        }
      }
    }

    /// <summary>
    /// Deletes the file at location. If location is a directory, it deletes "OAuthSettings.txt"
    /// inside it instead. A missing path is left alone.
    /// </summary>
    private void DeleteOAuthSettingsFile(string location) {
      OAuthSettingsFile dir = new OAuthSettingsFile(location);
      if (dir.Exists()) {
        if (dir.IsDirectory()) {
          dir = new OAuthSettingsFile(StringUtil2.CombinePath(location, "OAuthSettings.txt"));
        }
        dir.Delete();
      }
    }

    /// <summary>
    /// Gathers the "_persist_" pairs for the current mode. DSN mode reads the single "_persist_"
    /// value. FILEDSN and CONNECTIONSTRING join every non-empty "_persist_*" key, for example
    /// "_persist_a=1;_persist_b=2". DSNWITHCONNSTR and empty results return null.
    /// </summary>
    String ReadOAuthPersist() {
      String persist = null;

      if (this.configType == ConfigType.DSN && !String.IsNullOrEmpty(this.loadingDSN)) {
        OdbcInstaller.SQLGetPrivateProfileString(this.loadingDSN, "_persist_", "", out persist, OdbcInstaller.REGISTRY_DNS_FILE);
      }
      else if (this.configType == ConfigType.FILEDSN && !string.IsNullOrEmpty(this.loadingDSN)) {
        string keys;
        OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", null, out keys);
        if (!string.IsNullOrEmpty(keys)) {
          StringBuilder sb = new StringBuilder();
          foreach (String key in keys.Split(';')) {
            if (key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase)) {
              String v;
              OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", key, out v);
              if (!String.IsNullOrEmpty(v)) {
                if (sb.Length > 0) {
                  sb.Append(";");
                }
                sb.Append(key).Append("=").Append(v);
              }
            }
          }
          persist = sb.ToString();
        }
      }
      else if (this.configType == ConfigType.CONNECTIONSTRING && !string.IsNullOrEmpty(this.loadingConnectionString)) {
        ConnectionStringReader reader = ConnectionStringCodec.Parse(this.loadingConnectionString);
        KeyEnumerator keyEnum = reader.GetKeys();
        StringBuilder sb = new StringBuilder();
        while (keyEnum.MoveNext()) {
          String key = keyEnum.GetCurrent() as String;
          if (!string.IsNullOrEmpty(key) && key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase)) {
            String v = reader.GetValue(key) as String;
            if (!String.IsNullOrEmpty(v)) {
              if (sb.Length > 0) {
                sb.Append(";");
              }
              sb.Append(key).Append("=").Append(v);
            }
          }
        }
        persist = sb.ToString();
      }

      return String.IsNullOrEmpty(persist) ? null : persist;
    }

    /// <summary>
    /// Reads a file DSN like LoadDSN reads the registry, but from the "ODBC" section with
    /// ";"-separated keys. The box shows savingDSN and is disabled, so the target file cannot be
    /// renamed here.
    /// </summary>
    private void LoadFileDSN(String dsn) {

      this.txtDSN.Text = this.savingDSN;
      this.txtDSN.Enabled = false;
      if (builder != null
          && !String.IsNullOrEmpty(this.driverName) && !String.IsNullOrEmpty(this.loadingDSN)) {

        DbConnectionStringBuilder dsnBuilder = new DbConnectionStringBuilder();

        String keys;
        OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", null, out keys);

        //if key is empty (not found key)
        if (!String.IsNullOrEmpty(keys)) {
          String[] arr = keys.Split(';');
          foreach (String key in arr) {
            String odbcConnKey = null;
            if (IsValidKey(key, out odbcConnKey)) {
              String v;
              OdbcInstaller.SQLReadFileDSN(this.loadingDSN, "ODBC", key, out v);

              if (ODBCSecurity.IsSecurityKey(key)) {
                String plaintext;
                if (ODBCSecurity.Decrypt(v, out plaintext)) {
                  v = plaintext;
                }
              }
              if (!String.IsNullOrEmpty(v)) {
                dsnBuilder.Add(odbcConnKey, v);
              }
            }
          }
        }
        if (dsnBuilder.Count > 0) {
          builder.ConnectionString = dsnBuilder.ConnectionString;
        }

        this.dsnLoaded = true;
      }
    }

    /// <summary>
    /// Scans the builder type's public properties for the first DisplayName that
    /// StringUtil2.KeyEquals matches with keyword. On a match it returns true and gives the
    /// builder's spelling in orginKey; otherwise it returns false and orginKey is "".
    /// </summary>
    static bool IsValidKey(String keyword, out String orginKey) {
      orginKey = "";
      Type ht = OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER;
      foreach (PropertyInfo pi in ht.GetProperties()) {
        DisplayNameAttribute[] attr = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
        if (attr.Length > 0
            && StringUtil2.KeyEquals(keyword, attr[0].DisplayName)) {
          orginKey = attr[0].DisplayName;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Clears and disables the DSN box. A null or empty string leaves the builder's defaults
    /// unchanged.
    /// </summary>
    private void LoadConnectionString(String connectionString) {

      this.txtDSN.Text = "";
      this.txtDSN.Enabled = false;
      if (builder != null) {
        if (!string.IsNullOrEmpty(connectionString)) {
          builder.ConnectionString = connectionString;
        }
      }
    }

    private Boolean ApplyDSN() {

      // For a known platform, the DSN is written in config mode 1 (user DSN) and then copied as a
      // system DSN. The && skips the copy if the first write fails. Any other value writes once in
      // the current mode.
      if ("3264".Equals(this.platform) || "32".Equals(this.platform) || "64".Equals(this.platform)) {
        return this.ApplyDSN(1, this.platform) && this.ApplySysDSN();
      }
      else {
        return this.ApplyDSN(-1, this.platform);
      }
    }

    private Boolean ApplySysDSN() {

      // For example, "Sales x64" becomes "Sales", and then "Sales Sys".
      String sysdsn = txtDSN.Text;

      if (sysdsn != null && sysdsn.EndsWith(x64suffix)) {
        sysdsn = sysdsn.Substring(0, sysdsn.LastIndexOf(x64suffix));
      }
      sysdsn += syssuffix;

      // The config mode is switched to system DSN and restored in the finally block, so later
      // installer calls run in the caller's mode again.
      short originmode = OdbcInstaller.SQLGetConfigMode();

      try {
        OdbcInstaller.SQLSetConfigMode(2); //SYSTEMDSN
        if (!OdbcInstaller.SQLValidDSN(sysdsn)) {
          MessageBox.Show(LocalizedText.Format("The Data Source Name '{0}' is invalid. ODBC Setup", sysdsn));
          return false;
        }
        // The existing system entry is removed before the new one is written, so keys that are no
        // longer set do not linger.
        OdbcInstaller.SQLRemoveDSNFromIni(sysdsn);

        String message;
        if (!OdbcInstaller.SQLWriteDSNToIni(sysdsn, String.IsNullOrEmpty(loadingDriverName) ? driverName : loadingDriverName, out message)) {
          MessageBox.Show(message, "ODBC Setup");
          return false;
        }
        this.WriteToRegistry(sysdsn, null);
      }
      finally {
        OdbcInstaller.SQLSetConfigMode(originmode);
      }
      return true;
    }

    private void WriteToRegistry(String dsn, String appPlatform) {
      // Merges the builder string with each add-in page's string. Each value is trimmed, and
      // security keys are encrypted when encryption succeeds. Every key is written to dsn, and
      // also to dsn + " x64" when appPlatform is "3264". The persist pairs follow in the same way.
      // A null appPlatform writes only dsn.
      StringBuilder sb = new StringBuilder(builder.ConnectionString);
      foreach (ICustomDSNPage page in customPages) {
        if (!string.IsNullOrEmpty(page.ConnectionString)) {
          sb.Append(";").Append(page.ConnectionString);
        }
      }

      ConnectionStringReader reader = ConnectionStringCodec.Parse(sb.ToString());
      KeyEnumerator keyEnum = reader.GetKeys();
      while (keyEnum.MoveNext()) {
        String key = keyEnum.GetCurrent() as String;
        if (!String.IsNullOrEmpty(key)) {
          String v = reader.GetValue(key) as String;

          if (v != null) {
            v = v.Trim();
          }

          if (ODBCSecurity.IsSecurityKey(key)) {
            String ciphertext;
            if (ODBCSecurity.Encrypt(v, out ciphertext)) {
              v = ciphertext;
            }
          }

          if ("3264".Equals(appPlatform)) {
            OdbcInstaller.SQLWritePrivateProfileString(dsn, key, v, OdbcInstaller.REGISTRY_DNS_FILE);
            OdbcInstaller.SQLWritePrivateProfileString(dsn + x64suffix, key, v, OdbcInstaller.REGISTRY_DNS_FILE);
          }
          else {
            OdbcInstaller.SQLWritePrivateProfileString(dsn, key, v, OdbcInstaller.REGISTRY_DNS_FILE);
          }
        }
      }
      if ("3264".Equals(appPlatform)) {
        if (!String.IsNullOrEmpty(persist)) {
          OdbcInstaller.SQLWritePrivateProfileString(dsn, "_persist_", this.persist, OdbcInstaller.REGISTRY_DNS_FILE);
          OdbcInstaller.SQLWritePrivateProfileString(dsn + x64suffix, "_persist_", this.persist, OdbcInstaller.REGISTRY_DNS_FILE);
        }
      }
      else {
        if (!String.IsNullOrEmpty(persist)) {
          OdbcInstaller.SQLWritePrivateProfileString(dsn, "_persist_", this.persist, OdbcInstaller.REGISTRY_DNS_FILE);
        }
      }
    }

    /// <summary>
    /// Writes the DSN under the text box name, switching to mode only when mode is at least 0 and
    /// differs from the current mode, and restoring the original mode in finally. For "3264", both
    /// the plain and " x64" names must be valid before anything is changed.
    /// </summary>
    private Boolean ApplyDSN(short mode, String appPlatform) {

      String newdsn = txtDSN.Text;

      short originmode = OdbcInstaller.SQLGetConfigMode();

      try {
        if (mode > -1 && mode != originmode) {
          OdbcInstaller.SQLSetConfigMode(mode);
        }
        if ("3264".Equals(appPlatform)) {
          if (!OdbcInstaller.SQLValidDSN(newdsn + x64suffix)) {
            MessageBox.Show(LocalizedText.Format("The Data Source Name '{0}' is invalid. ODBC Setup", newdsn + x64suffix));
            return false;
          }
        }
        if (!OdbcInstaller.SQLValidDSN(newdsn)) {
          MessageBox.Show(LocalizedText.Format("The Data Source Name '{0}' is invalid. ODBC Setup", newdsn));
          return false;
        }

        String driver = null, driver_x64 = null;
        // An already loaded entry is removed so that renaming does not leave the old name behind.
        // For "3264", the existing Driver values of both new names are read first and written back
        // below.
        if (dsnLoaded) {
          if ("3264".Equals(appPlatform)) {
            OdbcInstaller.SQLGetPrivateProfileString(newdsn, "Driver", "", out driver, OdbcInstaller.REGISTRY_DNS_FILE);
            OdbcInstaller.SQLGetPrivateProfileString(newdsn + x64suffix, "Driver", "", out driver_x64, OdbcInstaller.REGISTRY_DNS_FILE);

            OdbcInstaller.SQLRemoveDSNFromIni(this.loadingDSN + x64suffix);
          }
          else {
            OdbcInstaller.SQLRemoveDSNFromIni(this.loadingDSN);
          }
        }

        // driver and driver_x64 are only set on the "3264" path, so other platforms skip this
        // step.
        if (!String.IsNullOrEmpty(driver)) {
          OdbcInstaller.SQLWritePrivateProfileString(newdsn, "Driver", driver, OdbcInstaller.REGISTRY_DNS_FILE);
        }
        if (!String.IsNullOrEmpty(driver_x64)) {
          OdbcInstaller.SQLWritePrivateProfileString(newdsn + x64suffix, "Driver", driver_x64, OdbcInstaller.REGISTRY_DNS_FILE);
        }

        String message;
        if ("3264".Equals(appPlatform)) {
          if (!OdbcInstaller.SQLWriteDSNToIni(newdsn, String.IsNullOrEmpty(loadingDriverName) ? driverName : loadingDriverName, out message)) {
            MessageBox.Show(message, "ODBC Setup");
            return false;
          }

          if (!OdbcInstaller.SQLWriteDSNToIni(newdsn + x64suffix, String.IsNullOrEmpty(loadingDriverName) ? driverName : loadingDriverName, out message)) {
            MessageBox.Show(message, "ODBC Setup");
            return false;
          }
        }
        else {
          if (!OdbcInstaller.SQLWriteDSNToIni(newdsn, String.IsNullOrEmpty(loadingDriverName) ? driverName : loadingDriverName, out message)) {
            MessageBox.Show(message, "ODBC Setup");
            return false;
          }
        }

        this.WriteToRegistry(newdsn, appPlatform);

      }
      finally {
        if (mode > -1 && mode != originmode) {
          OdbcInstaller.SQLSetConfigMode(originmode);
        }
      }
      return true;
    }

    /// <summary>
    /// Builds a new builder of the driver's type from the merged builder and add-in strings. Each
    /// value is trimmed, and security keys are encrypted when encryption succeeds. The persist
    /// pairs are then appended. It returns false only when the created instance is not a
    /// DbConnectionStringBuilder.
    /// </summary>
    private Boolean GenerateEncryptedConnectionString() {

      this.encryptedconnString = null;

      DbConnectionStringBuilder builder2 = Activator.CreateInstance(OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER) as DbConnectionStringBuilder;
      if (builder2 != null) {

        StringBuilder sb = new StringBuilder(builder.ConnectionString);
        foreach (ICustomDSNPage page in customPages) {
          if (!string.IsNullOrEmpty(page.ConnectionString)) {
            sb.Append(";").Append(page.ConnectionString);
          }
        }

        ConnectionStringReader reader = ConnectionStringCodec.Parse(sb.ToString());
        KeyEnumerator keyEnum = reader.GetKeys();
        while (keyEnum.MoveNext()) {
          String key = keyEnum.GetCurrent() as String;
          if (!String.IsNullOrEmpty(key)) {
            String v = reader.GetValue(key) as String;

            if (v != null) {
              v = v.Trim();
            }

            if (ODBCSecurity.IsSecurityKey(key)) {
              String ciphertext;
              if (ODBCSecurity.Encrypt(v, out ciphertext)) {
                v = ciphertext;
              }
            }

            builder2.Add(key, v);
          }
        }
        this.encryptedconnString = OdbcConnHandle.AppendConnectionString(builder2.ConnectionString, persist);
        return true;
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Queries the server for table names unless Tag is "LOADED" or "LOADING", returning false
    /// without a query in those cases. It returns true only if the query gave at least one name.
    /// With highlightNew, the last returned name that was absent from the previous list becomes the
    /// selection.
    /// </summary>
    private Boolean RefillTables(bool highlightNew) {
      String loading = this.comboTables.Tag as String;
      if ("LOADED".Equals(loading) || "LOADING".Equals(loading)) {
        return false;
      }
      List<String> loaded = new List<String>();
      foreach (String str in this.comboTables.Items) {
        if (!string.IsNullOrEmpty(str)) {
          loaded.Add(str.ToUpper());
        }
      }
      String[] tableslst = null;
      try {
        this.comboTablesTip.Text = TEXT_TABLE_LOADING;
        // The tip is centered over the combo box. With left 92, width 505 and a tip 105 wide, its
        // left edge is 92 + 200 = 292.
        int left = comboTables.Left + (comboTables.Width - comboTablesTip.PreferredWidth) / 2;
        int top = comboTables.Top + (comboTables.Height - comboTablesTip.PreferredHeight) / 2;
        comboTablesTip.Location = new System.Drawing.Point(left, top);
        comboTablesTip.Visible = true;
        comboTablesTip.BackColor = System.Drawing.Color.White;
        // Paints the tip before the blocking table query starts.
        this.Refresh();
        tableslst = new OdbcConnHandle(null).GetTablesNames(builder);
      }
      catch (Exception lodEx) {
        MessageBox.Show(String.Format("Error: {0}", lodEx.Message));
      }
      finally {
        comboTablesTip.Visible = false;
      }

      object selected = comboTables.SelectedItem;
      string tohighlight = selected as string;
      try {
        // Suppresses OnTablesSelectedChanged while the list and the schema grid are cleared.
        this.comboTables.Tag = "LOADING";
        this.comboTables.SelectedIndex = -1;
        this.dgvTableSchema.Rows.Clear();
        this.comboTables.Items.Clear();
        if (tableslst != null) {
          foreach (String item in tableslst) {
            if (!string.IsNullOrEmpty(item)) {
              this.comboTables.Items.Add(item);
              if (highlightNew && !loaded.Contains(item.ToUpper())) {
                tohighlight = item;
              }
            }
          }
        }
        this.comboTables.Items.Insert(0, TEXT_TABLE_ADD_NEW);

        // After a failed query the list holds only the add-new item and false is returned.
        return tableslst != null && tableslst.Length > 0;
      }
      finally {
        // Tag becomes "LOADED" even after a failure, so no new query is made until a property
        // edit, a refresh or a new definition clears it. Restoring the selection afterwards fires
        // the handler that loads its schema.
        this.comboTables.Tag = "LOADED";
        if (!string.IsNullOrEmpty(tohighlight)) {
          this.comboTables.SelectedItem = tohighlight;
        }
      }
    }

    /// <summary>
    /// Fills the grid with one row per column array returned for the selected table. Each array is
    /// read as name, type, size, key, read-only and description, in that order.
    /// </summary>
    private void RefillTableSchema() {

      this.dgvTableSchema.Rows.Clear();

      String table = this.comboTables.SelectedItem as String;

      if (!String.IsNullOrEmpty(table)) {
        List<String[]> schmeta = null;
        schmeta = new OdbcConnHandle(null).GetTablesSchema(builder, table);
        if (schmeta != null) {
          foreach (String[] col in schmeta) {
            int r = this.dgvTableSchema.Rows.Add();
            if (r > -1) {
              DataGridViewRow row = this.dgvTableSchema.Rows[r];
              row.Cells[this.nameColumn.Name].Value = col[0];
              row.Cells[this.typeColumn.Name].Value = col[1];
              row.Cells[this.sizeColumn.Name].Value = col[2];
              row.Cells[this.keyColumn.Name].Value = col[3];
              row.Cells[this.readonlyColumn.Name].Value = col[4];
              row.Cells[this.descColumn.Name].Value = col[5];
            }
          }
        }
      }
    }


    /// <summary>
    /// P/Invoke wrapper for user32's ShowWindow, which OnLoad uses to show the form without
    /// activating it.
    /// </summary>
    private sealed class Interop {
      public const Int32 SW_SHOWNOACTIVATE = 4;
      [DllImport("user32.dll")]
      public static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
    }

  }
}
