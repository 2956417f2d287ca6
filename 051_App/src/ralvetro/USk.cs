/*
 * Implements a two-tab WinForms control that browses metadata. One tab holds a tree of catalogs,
 * schemas and tables with a column grid, and an optional second tab holds a list of views with its
 * own column grid. Data comes from provider fields that are invoked with request objects. The
 * table list and every column list are fetched on background threads, which push results back to
 * the UI thread through Control.Invoke, while the view list is fetched on the UI thread. Each tab
 * page's Tag is a load-once marker: EnsureTablesLoaded and EnsureViewsLoaded set it, and refresh
 * or a successful create clears it, so entering the control or switching tabs reloads only what
 * was invalidated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

namespace ralvetro
{

    /// <summary>
    /// Internal control to show metadata.
    /// </summary>
    internal sealed class USk : UserControl
    {
        #region Fields

        /// <summary>
        /// Invoked on the tables worker thread with a request whose argument is null. The request's
        /// S() result is cast to List&lt;UST&gt;, and an empty result shows the load-failed label.
        /// When this is null, LoadTables clears the tree and starts no load.
        /// </summary>
        private USj tableListProvider;

        /// <summary>
        /// Invoked on a worker thread for a selected tree node whose Tag is UST. A result is
        /// accepted only when the request's U() is null or empty and S() holds at least one
        /// element. When this is null, ShowTableColumns only clears the grid.
        /// </summary>
        private USY tableColumnsProvider;

        /// <summary>
        /// Invoked synchronously on the UI thread by LoadViews, with a null argument; each element
        /// of the request's S() becomes one list item. When this is null, the list stays empty.
        /// </summary>
        private USz viewListProvider;

        /// <summary>
        /// Invoked on a worker thread for the selected list item, with the same acceptance rule as
        /// tableColumnsProvider: empty U() and a non-empty S().
        /// </summary>
        private UlX viewColumnsProvider;

        /// <summary>
        /// Run on the UI thread by OnCreateViewClick with a null argument. When its result K() is
        /// non-null and K().O() is true, the view list is invalidated and reloaded.
        /// </summary>
        private UlU createViewHandler;
        
        /// <summary>
        /// Run on the UI thread with the catalog and schema of the selected tree node. A result
        /// whose K().O() is true invalidates and rebuilds the table tree.
        /// </summary>
        private Ulf createTableHandler;

        private TabControl tabControl;
        private TabPage tabTables;
        private TabPage tabViews;

        private TreeView tableTree;
        private Button btnCreateTable;
        private DataGridView tableColumnsGrid;

        private SplitContainer tableSplit;
        private Button btnRefreshTables;
        private SplitContainer viewSplit;
        private DataGridView viewColumnsGrid;
        private ListView viewList;

        private ImageList images;
        private ContextMenuStrip treeContextMenu;
        private ToolStripMenuItem menuCreateTable;

        /// <summary>
        /// Created lazily by GetResources and shared by all instances of the control.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = null;
        private static readonly string TabTableText = "tabTable.text";
        private static readonly string TabViewText = "tabUDV.text";
        private static readonly string TableLoadingText = "tableLoading.text";
        private static readonly string TableLoadFailedText = "tableLoadFailed.text";
        private static readonly string DefineNewTableText = "defineNewTable.text";
        private static readonly string DefineNewViewText = "defineNewView.text";
        private static readonly string TableColumnsLoadingText = "tableColumnsLoading.text";
        private static readonly string TableColumnsLoadErrorText = "tableColumnsLoadError.text";
        private static readonly string ViewColumnsLoadingText = "udvColumnsLoading.text";
        private static readonly string ViewColumnsLoadErrorText = "udvColumnsLoadError.text";

        private static readonly string TableGridColumnNameText = "tableGridColumnName.text";
        private static readonly string TableGridColumnTypeText = "tableGridColumnType.text";
        private static readonly string TableGridColumnSizeText = "tableGridColumnSize.text";
        private static readonly string TableGridColumnKeyText = "tableGridColumnKey.text";
        private static readonly string TableGridColumnReadOnlyText = "tableGridColumnReadOnly.text";
        private static readonly string TableGridColumnDescText = "tableGridColumnDesc.text";

        private static readonly string ViewGridColumnNameText = "udvGridColumnName.text";
        private static readonly string ViewGridColumnTypeText = "udvGridColumnType.text";
        private static readonly string ViewGridColumnSizeText = "udvGridColumnSize.text";
        private static readonly string ViewGridColumnKeyText = "udvGridColumnKey.text";
        private static readonly string ViewGridColumnReadOnlyText = "udvGridColumnReadOnly.text";
        private static readonly string ViewGridColumnDescText = "udvGridColumnDesc.text";

        private System.Windows.Forms.DataGridViewTextBoxColumn tableNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableSizeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableKeyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableReadonlyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableDescColumn;

        private Panel tableButtonPanel;
        private Label lblTablesLoading;
        private Label lblTablesLoadFailed;
        private Label lblTableColumnsLoading;
        private Label lblTableColumnsLoadError;
        private Panel viewButtonPanel;
        private Button btnRefreshViews;
        private Button btnCreateView;
        private Label lblViewColumnsLoading;
        private Label lblViewColumnsLoadError;
        private DataGridViewTextBoxColumn viewNameColumn;
        private DataGridViewTextBoxColumn viewTypeColumn;
        private DataGridViewTextBoxColumn viewSizeColumn;
        private DataGridViewTextBoxColumn viewKeyColumn;
        private DataGridViewTextBoxColumn viewReadonlyColumn;
        private DataGridViewTextBoxColumn viewDescColumn;
        /// <summary>
        /// Runs LoadTablesWorker. LoadTables aborts a live one before starting a new one.
        /// </summary>
        private Thread tablesLoadThread;
        /// <summary>
        /// Display switches, all defaulting to true. ShowViewsTab is read once in OnLoad, and the
        /// two Allow flags are read each time the matching tab is loaded.
        /// </summary>
        public sealed class BrowserOptions
        {
            public bool AllowCreateTable = true;
            public bool AllowCreateView = true;
            public bool ShowViewsTab = true;
            public BrowserOptions()
            {
            }
        }

        /// <summary>
        /// Runs LoadTableColumns for the most recently selected table node; it is aborted when
        /// another node is selected.
        /// </summary>
        private Thread tableColumnsThread;

        /// <summary>
        /// Runs LoadViewColumns for the most recently selected view; it is aborted when another
        /// view is selected.
        /// </summary>
        private Thread viewColumnsThread;

        private BrowserOptions options = new BrowserOptions();

        /// <summary>
        /// Cell positions in both column grids. They follow the order in which the six columns are
        /// passed to Columns.AddRange in InitializeComponent (name, type, size, key, read-only,
        /// description), so reordering either side puts values in the wrong columns.
        /// </summary>
        private readonly int nameColumnIndex = 0;
        private readonly int typeColumnIndex = 1;
        private readonly int sizeColumnIndex = 2;
        private readonly int keyColumnIndex = 3;
        private readonly int readOnlyColumnIndex = 4;
        private readonly int descColumnIndex = 5;

        /// <summary>
        /// Positions in the images list, matching the order of Images.Add: catalog, schema, table,
        /// view. Positions 4, 5 and 6 (add table, add view, refresh) are set directly on the
        /// buttons.
        /// </summary>
        private readonly int catalogImageIndex = 0;
        private readonly int schemaImageIndex = 1;
        private readonly int tableImageIndex = 2;
        private readonly int viewImageIndex = 3;

        #endregion

        #region Construction

        /// <summary>
        /// InitializeComponent must run first because InitializeEvents attaches handlers to the
        /// controls it creates.
        /// </summary>
        public USk()
        {
            InitializeComponent();

            InitializeEvents();
        }

        /// <summary>
        /// Looks up the "MetadataExplorerControl" resources in this control's assembly. The same
        /// instance is reused for every caption, label and image lookup in InitializeComponent.
        /// </summary>
        private static System.Resources.ResourceManager GetResources()
        {
            if (resourceManager == null)
            {
                resourceManager = new System.Resources.ResourceManager("MetadataExplorerControl", typeof(USk).Assembly);
            }
            return resourceManager;
        }

        /// <summary>
        /// Owns the image list and context menu, which are created with it, so Dispose releases
        /// them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Handlers

        /// <summary>
        /// The views tab is built in InitializeComponent but attached only here. With ShowViewsTab
        /// false the TabControl has a single page and RefreshSelectedTab never sees index 1, so
        /// options must be set before the control loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (this.options.ShowViewsTab)
            {
                tabControl.TabPages.Add(tabViews);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Runs each time focus enters the control; because of the Tag markers, data is fetched
        /// only on first entry or after an invalidation.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            RefreshSelectedTab();

            base.OnEnter(e);
        }

        #endregion

        /// <summary>
        /// Disposes the container holding the image list and context menu; the base call disposes
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (null != components))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Components Layout

        /// <summary>
        /// Builds the layout. Only the tables page is added to the TabControl here, both refresh
        /// buttons start hidden, and the two column-error labels start empty because their text is
        /// formatted when a load begins. The images list order fixes the image indices used by the
        /// fields and buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new TabControl();
            this.tabTables = new TabPage();
            this.tableSplit = new SplitContainer();
            this.tableButtonPanel = new Panel();
            this.lblTablesLoading = new Label();
            this.lblTablesLoadFailed = new Label();
            this.btnCreateTable = new Button();
            this.images = new ImageList(this.components);
            this.btnRefreshTables = new Button();
            this.tableTree = new TreeView();
            this.treeContextMenu = new ContextMenuStrip(this.components);
            this.menuCreateTable = new ToolStripMenuItem();
            this.lblTableColumnsLoading = new Label();
            this.lblTableColumnsLoadError = new Label();
            this.tableColumnsGrid = new DataGridView();
            this.tableNameColumn = new DataGridViewTextBoxColumn();
            this.tableTypeColumn = new DataGridViewTextBoxColumn();
            this.tableSizeColumn = new DataGridViewTextBoxColumn();
            this.tableKeyColumn = new DataGridViewTextBoxColumn();
            this.tableReadonlyColumn = new DataGridViewTextBoxColumn();
            this.tableDescColumn = new DataGridViewTextBoxColumn();
            this.tabViews = new TabPage();
            this.viewSplit = new SplitContainer();
            this.viewButtonPanel = new Panel();
            this.btnCreateView = new Button();
            this.btnRefreshViews = new Button();
            this.viewList = new ListView();
            this.lblViewColumnsLoading = new Label();
            this.lblViewColumnsLoadError = new Label();
            this.viewColumnsGrid = new DataGridView();
            this.viewNameColumn = new DataGridViewTextBoxColumn();
            this.viewTypeColumn = new DataGridViewTextBoxColumn();
            this.viewSizeColumn = new DataGridViewTextBoxColumn();
            this.viewKeyColumn = new DataGridViewTextBoxColumn();
            this.viewReadonlyColumn = new DataGridViewTextBoxColumn();
            this.viewDescColumn = new DataGridViewTextBoxColumn();
            this.tabControl.SuspendLayout();
            this.tabTables.SuspendLayout();
            this.tableSplit.Panel1.SuspendLayout();
            this.tableSplit.Panel2.SuspendLayout();
            this.tableSplit.SuspendLayout();
            this.tableButtonPanel.SuspendLayout();
            this.treeContextMenu.SuspendLayout();
            this.tabViews.SuspendLayout();
            this.viewSplit.Panel1.SuspendLayout();
            this.viewSplit.Panel2.SuspendLayout();
            this.viewSplit.SuspendLayout();
            this.viewButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabTables);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new Point(0, 0);
            this.tabControl.Name = "UQ";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(629, 417);
            this.tabControl.TabIndex = 0;
            // 
            // tabTables
            // 
            this.tabTables.Controls.Add(this.tableSplit);
            this.tabTables.Location = new Point(4, 22);
            this.tabTables.Name = "Up";
            this.tabTables.Padding = new Padding(3);
            this.tabTables.Size = new Size(621, 391);
            this.tabTables.TabIndex = 0;
            this.tabTables.Text = GetResources().GetString("tabTable.text");
            this.tabTables.UseVisualStyleBackColor = true;
            // 
            // tableSplit
            // 
            this.tableSplit.Dock = DockStyle.Fill;
            this.tableSplit.FixedPanel = FixedPanel.Panel1;
            this.tableSplit.Location = new Point(3, 3);
            this.tableSplit.Name = "UT";
            // 
            // tableSplit.Panel1
            // 
            this.tableSplit.Panel1.Controls.Add(this.lblTablesLoading);
            this.tableSplit.Panel1.Controls.Add(this.lblTablesLoadFailed);
            this.tableSplit.Panel1.Controls.Add(this.tableButtonPanel);
            this.tableSplit.Panel1.Controls.Add(this.tableTree);
            this.tableSplit.Panel1MinSize = 120;
            // 
            // tableSplit.Panel2
            // 
            this.tableSplit.Panel2.Controls.Add(this.lblTableColumnsLoading);
            this.tableSplit.Panel2.Controls.Add(this.lblTableColumnsLoadError);
            this.tableSplit.Panel2.Controls.Add(this.tableColumnsGrid);
            this.tableSplit.Size = new Size(615, 385);
            this.tableSplit.SplitterDistance = 190;
            this.tableSplit.TabIndex = 4;
            // 
            // tableButtonPanel
            // 
            this.tableButtonPanel.Controls.Add(this.btnCreateTable);
            this.tableButtonPanel.Controls.Add(this.btnRefreshTables);
            this.tableButtonPanel.Dock = DockStyle.Bottom;
            this.tableButtonPanel.Location = new Point(0, 359);
            this.tableButtonPanel.Margin = new Padding(0);
            this.tableButtonPanel.Name = "fI";
            this.tableButtonPanel.Size = new Size(190, 26);
            this.tableButtonPanel.TabIndex = 1;
            // 
            // lblTablesLoading
            // 
            this.lblTablesLoading.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblTablesLoading.Location = new Point(15, 147);
            this.lblTablesLoading.Name = "fn";
            this.lblTablesLoading.Size = new Size(150, 17);
            this.lblTablesLoading.TabIndex = 2;
            this.lblTablesLoading.Text = GetResources().GetString("tableLoading.text");
            this.lblTablesLoading.TextAlign = ContentAlignment.MiddleCenter;
            this.lblTablesLoading.Visible = false;
            // 
            // lblTablesLoadFailed
            // 
            this.lblTablesLoadFailed.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblTablesLoadFailed.Location = new Point(10, 147);
            this.lblTablesLoadFailed.Name = "fe";
            this.lblTablesLoadFailed.Size = new Size(150, 40);
            this.lblTablesLoadFailed.TabIndex = 2;
            this.lblTablesLoadFailed.Text = GetResources().GetString("tableLoadFailed.text");
            this.lblTablesLoadFailed.TextAlign = ContentAlignment.MiddleCenter;
            this.lblTablesLoadFailed.Visible = false;
            // 
            // btnCreateTable
            // 
            this.btnCreateTable.AutoSize = true;
            this.btnCreateTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnCreateTable.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
            this.btnCreateTable.ImageIndex = 4;
            this.btnCreateTable.ImageList = this.images;
            this.btnCreateTable.Location = new Point(0, 3);
            this.btnCreateTable.Margin = new Padding(0, 3, 0, 3);
            this.btnCreateTable.Name = "Ul";
            this.btnCreateTable.MaximumSize = new Size(150, 24);
            this.btnCreateTable.TabIndex = 0;
            this.btnCreateTable.Text = GetResources().GetString("defineNewTable.text");
            this.btnCreateTable.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnCreateTable.UseVisualStyleBackColor = true;
            // 
            // images
            // 
            this.images.TransparentColor = Color.Transparent;
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_catalog.png"));
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_schema.png"));
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_table.png"));
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_view.png"));
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_add_table.png"));
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_add_view.png"));
            this.images.Images.Add((Image)(Bitmap)GetResources().GetObject("odbc_dsn_refresh.png"));
            // 
            // btnRefreshTables
            // 
            this.btnRefreshTables.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnRefreshTables.ImageIndex = 6;
            this.btnRefreshTables.ImageList = this.images;
            this.btnRefreshTables.Location = new Point(166, 3);
            this.btnRefreshTables.Margin = new Padding(3, 3, 0, 3);
            this.btnRefreshTables.Name = "UR";
            this.btnRefreshTables.Size = new Size(24, 24);
            this.btnRefreshTables.TabIndex = 1;
            this.btnRefreshTables.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnRefreshTables.UseVisualStyleBackColor = true;
            this.btnRefreshTables.Visible = false;
            // 
            // tableTree
            // 
            this.tableTree.Anchor = (AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
            this.tableTree.ContextMenuStrip = this.treeContextMenu;
            this.tableTree.HideSelection = false;
            this.tableTree.ImageIndex = 0;
            this.tableTree.ImageList = this.images;
            this.tableTree.Location = new Point(0, 0);
            this.tableTree.Margin = new Padding(0);
            this.tableTree.Name = "US";
            this.tableTree.SelectedImageIndex = 0;
            this.tableTree.ShowLines = false;
            this.tableTree.Size = new Size(190, 359);
            this.tableTree.TabIndex = 0;
            // 
            // treeContextMenu
            // 
            this.treeContextMenu.Items.AddRange(new ToolStripItem[] {
            this.menuCreateTable});
            this.treeContextMenu.Name = "fU";
            this.treeContextMenu.Size = new Size(166, 26);
            // 
            // menuCreateTable
            // 
            this.menuCreateTable.Name = "menuBtCreateTable";
            this.menuCreateTable.Size = new Size(165, 22);
            this.menuCreateTable.Text = GetResources().GetString("defineNewTable.text");
            // 
            // lblTableColumnsLoading
            // 
            this.lblTableColumnsLoading.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblTableColumnsLoading.Location = new Point(132, 147);
            this.lblTableColumnsLoading.Name = "fo";
            this.lblTableColumnsLoading.Size = new Size(185, 17);
            this.lblTableColumnsLoading.TabIndex = 1;
            this.lblTableColumnsLoading.Text = GetResources().GetString("tableColumnsLoading.text");
            this.lblTableColumnsLoading.TextAlign = ContentAlignment.MiddleCenter;
            this.lblTableColumnsLoading.Visible = false;
            // 
            // lblTableColumnsLoadError
            // 
            this.lblTableColumnsLoadError.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblTableColumnsLoadError.Location = new Point(132, 147);
            this.lblTableColumnsLoadError.Name = "fQ";
            this.lblTableColumnsLoadError.Size = new Size(185, 25);
            this.lblTableColumnsLoadError.TabIndex = 1;
            this.lblTableColumnsLoadError.Text = "";
            this.lblTableColumnsLoadError.TextAlign = ContentAlignment.MiddleCenter;
            this.lblTableColumnsLoadError.Visible = false;
            // 
            // tableColumnsGrid
            // 
            this.tableColumnsGrid.AllowUserToAddRows = false;
            this.tableColumnsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.tableColumnsGrid.BackgroundColor = SystemColors.Window;
            this.tableColumnsGrid.BorderStyle = BorderStyle.Fixed3D;
            this.tableColumnsGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.tableColumnsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tableColumnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.tableNameColumn,
            this.tableTypeColumn,
            this.tableSizeColumn,
            this.tableKeyColumn,
            this.tableReadonlyColumn,
            this.tableDescColumn});
            this.tableColumnsGrid.Dock = DockStyle.Fill;
            this.tableColumnsGrid.GridColor = SystemColors.Control;
            this.tableColumnsGrid.Location = new Point(0, 0);
            this.tableColumnsGrid.MultiSelect = false;
            this.tableColumnsGrid.Name = "UB";
            this.tableColumnsGrid.ReadOnly = true;
            this.tableColumnsGrid.RowHeadersVisible = false;
            this.tableColumnsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.tableColumnsGrid.Size = new Size(421, 385);
            this.tableColumnsGrid.TabIndex = 0;
            // 
            // tableNameColumn
            // 
            this.tableNameColumn.HeaderText = GetResources().GetString("tableGridColumnName.text");
            this.tableNameColumn.Name = "tableNameColumn";
            this.tableNameColumn.ReadOnly = true;
            this.tableNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // tableTypeColumn
            // 
            this.tableTypeColumn.HeaderText = GetResources().GetString("tableGridColumnType.text");
            this.tableTypeColumn.Name = "tableTypeColumn";
            this.tableTypeColumn.ReadOnly = true;
            this.tableTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableTypeColumn.Width = 65;
            // 
            // tableSizeColumn
            // 
            this.tableSizeColumn.HeaderText = GetResources().GetString("tableGridColumnSize.text");
            this.tableSizeColumn.Name = "tableSizeColumn";
            this.tableSizeColumn.ReadOnly = true;
            this.tableSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableSizeColumn.Width = 40;
            // 
            // tableKeyColumn
            // 
            this.tableKeyColumn.HeaderText = GetResources().GetString("tableGridColumnKey.text");
            this.tableKeyColumn.Name = "tableKeyColumn";
            this.tableKeyColumn.ReadOnly = true;
            this.tableKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableKeyColumn.Width = 40;
            // 
            // tableReadonlyColumn
            // 
            this.tableReadonlyColumn.HeaderText = GetResources().GetString("tableGridColumnReadOnly.text");
            this.tableReadonlyColumn.Name = "tableReadonlyColumn";
            this.tableReadonlyColumn.ReadOnly = true;
            this.tableReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableReadonlyColumn.Width = 65;
            // 
            // tableDescColumn
            // 
            this.tableDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.tableDescColumn.HeaderText = GetResources().GetString("tableGridColumnDesc.text");
            this.tableDescColumn.Name = "tableDescColumn";
            this.tableDescColumn.ReadOnly = true;
            this.tableDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // tabViews
            // 
            this.tabViews.Controls.Add(this.viewSplit);
            this.tabViews.Location = new Point(4, 22);
            this.tabViews.Name = "Uk";
            this.tabViews.Padding = new Padding(3);
            this.tabViews.Size = new Size(621, 391);
            this.tabViews.TabIndex = 1;
            this.tabViews.Text = GetResources().GetString("tabUDV.text");
            this.tabViews.UseVisualStyleBackColor = true;
            // 
            // viewSplit
            // 
            this.viewSplit.Dock = DockStyle.Fill;
            this.viewSplit.FixedPanel = FixedPanel.Panel1;
            this.viewSplit.Location = new Point(3, 3);
            this.viewSplit.Name = "Ug";
            // 
            // viewSplit.Panel1
            // 
            this.viewSplit.Panel1.Controls.Add(this.viewButtonPanel);
            this.viewSplit.Panel1.Controls.Add(this.viewList);
            this.viewSplit.Panel1MinSize = 120;
            // 
            // viewSplit.Panel2
            // 
            this.viewSplit.Panel2.Controls.Add(this.lblViewColumnsLoading);
            this.viewSplit.Panel2.Controls.Add(this.lblViewColumnsLoadError);
            this.viewSplit.Panel2.Controls.Add(this.viewColumnsGrid);
            this.viewSplit.Size = new Size(615, 385);
            this.viewSplit.SplitterDistance = 190;
            this.viewSplit.TabIndex = 5;
            // 
            // viewButtonPanel
            // 
            this.viewButtonPanel.Controls.Add(this.btnCreateView);
            this.viewButtonPanel.Controls.Add(this.btnRefreshViews);
            this.viewButtonPanel.Dock = DockStyle.Bottom;
            this.viewButtonPanel.Location = new Point(0, 359);
            this.viewButtonPanel.Margin = new Padding(0);
            this.viewButtonPanel.Name = "fp";
            this.viewButtonPanel.Size = new Size(190, 26);
            this.viewButtonPanel.TabIndex = 1;
            // 
            // btnCreateView
            // 
            this.btnCreateView.AutoSize = true;
            this.btnCreateView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnCreateView.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
            this.btnCreateView.ImageIndex = 5;
            this.btnCreateView.ImageList = this.images;
            this.btnCreateView.Location = new Point(0, 3);
            this.btnCreateView.Margin = new Padding(0, 3, 0, 3);
            this.btnCreateView.Name = "fS";
            this.btnCreateView.MaximumSize = new Size(150, 24);
            this.btnCreateView.TabIndex = 0;
            this.btnCreateView.Text = GetResources().GetString("defineNewView.text");
            this.btnCreateView.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnCreateView.UseVisualStyleBackColor = true;
            // 
            // btnRefreshViews
            // 
            this.btnRefreshViews.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnRefreshViews.ImageIndex = 6;
            this.btnRefreshViews.ImageList = this.images;
            this.btnRefreshViews.Location = new Point(166, 3);
            this.btnRefreshViews.Margin = new Padding(3, 3, 0, 3);
            this.btnRefreshViews.Name = "fk";
            this.btnRefreshViews.Size = new Size(24, 24);
            this.btnRefreshViews.TabIndex = 1;
            this.btnRefreshViews.UseVisualStyleBackColor = true;
            this.btnRefreshViews.Visible = false;
            // 
            // viewList
            // 
            this.viewList.Anchor = (AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
            this.viewList.FullRowSelect = true;
            this.viewList.HeaderStyle = ColumnHeaderStyle.None;
            this.viewList.HideSelection = false;
            this.viewList.Location = new Point(0, 0);
            this.viewList.Margin = new Padding(0);
            this.viewList.MultiSelect = false;
            this.viewList.Name = "Uj";
            this.viewList.Size = new Size(190, 359);
            this.viewList.SmallImageList = this.images;
            this.viewList.TabIndex = 0;
            this.viewList.UseCompatibleStateImageBehavior = false;
            this.viewList.View = View.List;
            // 
            // lblViewColumnsLoading
            // 
            this.lblViewColumnsLoading.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblViewColumnsLoading.Location = new Point(132, 147);
            this.lblViewColumnsLoading.Name = "fl";
            this.lblViewColumnsLoading.Size = new Size(185, 17);
            this.lblViewColumnsLoading.TabIndex = 1;
            this.lblViewColumnsLoading.Text = GetResources().GetString("udvColumnsLoading.text");
            this.lblViewColumnsLoading.TextAlign = ContentAlignment.MiddleCenter;
            this.lblViewColumnsLoading.Visible = false;
            // 
            // lblViewColumnsLoadError
            // 
            this.lblViewColumnsLoadError.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblViewColumnsLoadError.Location = new Point(132, 147);
            this.lblViewColumnsLoadError.Name = "fB";
            this.lblViewColumnsLoadError.Size = new Size(185, 17);
            this.lblViewColumnsLoadError.TabIndex = 1;
            this.lblViewColumnsLoadError.Text = "";
            this.lblViewColumnsLoadError.TextAlign = ContentAlignment.MiddleCenter;
            this.lblViewColumnsLoadError.Visible = false;
            // 
            // viewColumnsGrid
            // 
            this.viewColumnsGrid.AllowUserToAddRows = false;
            this.viewColumnsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.viewColumnsGrid.BackgroundColor = SystemColors.Window;
            this.viewColumnsGrid.BorderStyle = BorderStyle.Fixed3D;
            this.viewColumnsGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.viewColumnsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.viewColumnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.viewNameColumn,
            this.viewTypeColumn,
            this.viewSizeColumn,
            this.viewKeyColumn,
            this.viewReadonlyColumn,
            this.viewDescColumn});
            this.viewColumnsGrid.Dock = DockStyle.Fill;
            this.viewColumnsGrid.GridColor = SystemColors.Control;
            this.viewColumnsGrid.Location = new Point(0, 0);
            this.viewColumnsGrid.MultiSelect = false;
            this.viewColumnsGrid.Name = "Ua";
            this.viewColumnsGrid.ReadOnly = true;
            this.viewColumnsGrid.RowHeadersVisible = false;
            this.viewColumnsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.viewColumnsGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.viewColumnsGrid.Size = new Size(421, 385);
            this.viewColumnsGrid.TabIndex = 0;
            // 
            // viewNameColumn
            // 
            this.viewNameColumn.HeaderText = GetResources().GetString("udvGridColumnName.text");
            this.viewNameColumn.Name = "viewNameColunm";
            this.viewNameColumn.ReadOnly = true;
            this.viewNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // viewTypeColumn
            // 
            this.viewTypeColumn.HeaderText = GetResources().GetString("udvGridColumnType.text");
            this.viewTypeColumn.Name = "viewTypeColumn";
            this.viewTypeColumn.ReadOnly = true;
            this.viewTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewTypeColumn.Width = 65;
            // 
            // viewSizeColumn
            // 
            this.viewSizeColumn.HeaderText = GetResources().GetString("udvGridColumnSize.text");
            this.viewSizeColumn.Name = "viewSizeColumn";
            this.viewSizeColumn.ReadOnly = true;
            this.viewSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewSizeColumn.Width = 40;
            // 
            // viewKeyColumn
            // 
            this.viewKeyColumn.HeaderText = GetResources().GetString("udvGridColumnKey.text");
            this.viewKeyColumn.Name = "viewKeyColumn";
            this.viewKeyColumn.ReadOnly = true;
            this.viewKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewKeyColumn.Width = 40;
            // 
            // viewReadonlyColumn
            // 
            this.viewReadonlyColumn.HeaderText = GetResources().GetString("udvGridColumnReadOnly.text");
            this.viewReadonlyColumn.Name = "viewReadonlyColumn";
            this.viewReadonlyColumn.ReadOnly = true;
            this.viewReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewReadonlyColumn.Width = 65;
            // 
            // viewDescColumn
            // 
            this.viewDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.viewDescColumn.HeaderText = GetResources().GetString("udvGridColumnDesc.text");
            this.viewDescColumn.Name = "viewDescColumn";
            this.viewDescColumn.ReadOnly = true;
            this.viewDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // USk
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "USk";
            this.Size = new Size(629, 417);
            this.tabControl.ResumeLayout(false);
            this.tabTables.ResumeLayout(false);
            this.tableSplit.Panel1.ResumeLayout(false);
            this.tableSplit.Panel2.ResumeLayout(false);
            this.tableSplit.ResumeLayout(false);
            this.tableButtonPanel.ResumeLayout(false);
            this.treeContextMenu.ResumeLayout(false);
            this.tabViews.ResumeLayout(false);
            this.viewSplit.Panel1.ResumeLayout(false);
            this.viewSplit.Panel2.ResumeLayout(false);
            this.viewSplit.ResumeLayout(false);
            this.viewButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Event handle relation

        /// <summary>
        /// The create-table button and the context-menu item share OnCreateTableClick, so both act
        /// on the currently selected tree node.
        /// </summary>
        private void InitializeEvents()
        {
            treeContextMenu.Opening += new CancelEventHandler(OnContextMenuOpening);
            tableTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.OnTreeNodeMouseClick);
            tableTree.AfterSelect += new TreeViewEventHandler(OnTreeAfterSelect);
            btnCreateTable.Click += new EventHandler(OnCreateTableClick);
            btnRefreshTables.Click += new EventHandler(OnRefreshTablesClick);
            menuCreateTable.Click += new EventHandler(OnCreateTableClick);
            viewList.SelectedIndexChanged += new EventHandler(OnViewSelectedIndexChanged);
            btnCreateView.Click += new EventHandler(this.OnCreateViewClick);
            btnRefreshViews.Click += new EventHandler(OnRefreshViewsClick);
            tabControl.SelectedIndexChanged += new EventHandler(OnTabSelectedIndexChanged);
        }

        #endregion

        #region Event handlers

        private void OnTabSelectedIndexChanged(object sender, EventArgs args)
        {
            RefreshSelectedTab();
        }

        /// <summary>
        /// Index 0 is the tables page and index 1 is the views page when OnLoad added it; any other
        /// index does nothing.
        /// </summary>
        private void RefreshSelectedTab()
        {
            if (tabControl.SelectedIndex == 0)
            {
                EnsureTablesLoaded();
            }
            else if (tabControl.SelectedIndex == 1)
            {
                EnsureViewsLoaded();
            }
        }

        /// <summary>
        /// Signature used to marshal Visible changes from worker threads through Control.Invoke.
        /// </summary>
        private delegate void SetVisibleHandler(Control control, bool visible);

        /// <summary>
        /// A table node (Tag is UST) triggers a column load. Any other node cancels a running
        /// column fetch and empties the grid, so no columns from a previous table remain visible.
        /// </summary>
        private void OnTreeAfterSelect(object sender, TreeViewEventArgs args)
        {
            TreeNode node = this.tableTree.SelectedNode;
            if (null != node)
            {
                UpdateCreateTableButton(node);
                if (node.Tag is UST)
                {
                    ShowTableColumns(node.Tag as UST);
                }
                else
                {
                    AbortTableColumnsThread();
                    lblTableColumnsLoading.Visible = false;
                    tableColumnsGrid.Rows.Clear();
                }
            }
        }

        /// <summary>
        /// Enabled for a table node (UST) or a schema node (USB), whose catalog and schema
        /// OnCreateTableClick can read; catalog nodes and anything else disable the button.
        /// </summary>
        private void UpdateCreateTableButton(TreeNode node)
        {
            if (node.Tag is UST)
            {
                this.btnCreateTable.Enabled = true;
            }
            else if (node.Tag is USB)
            {
                this.btnCreateTable.Enabled = true;
            }
            else
            {
                this.btnCreateTable.Enabled = false;
            }
        }

        /// <summary>
        /// Resets the column pane, then either fills it from columns already stored on the table or
        /// starts a worker to fetch them. Any earlier worker is aborted first so its results cannot
        /// overwrite the new selection.
        /// </summary>
        private void ShowTableColumns(UST table)
        {
            this.lblTableColumnsLoading.Visible = false;
            this.lblTableColumnsLoadError.Visible = false;
            this.tableColumnsGrid.Rows.Clear();
            if (null != table && null != this.tableColumnsProvider)
            {
                this.AbortTableColumnsThread();
                // S() being null means no columns are stored on this object yet. The error text is
                // formatted now with table.X() as the placeholder value, but the worker shows the
                // label only if the fetch fails.
                if (null == table.S())
                {
                    this.lblTableColumnsLoadError.Text = string.Format(GetResources().GetString("tableColumnsLoadError.text"), table.X());
                    this.tableColumnsThread = new Thread(LoadTableColumns);
                    this.tableColumnsThread.Start(table);
                    return;
                }
                try
                {
                    // Invoke called from the UI thread runs the delegate synchronously, so the
                    // grid is filled before this method returns.
                    this.Invoke(new EventHandler(FillTableColumns), table.S());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Aborting raises ThreadAbortException inside the worker, which LoadTableColumns does not
        /// treat as a failure; exceptions thrown by Abort itself are ignored.
        /// </summary>
        private void AbortTableColumnsThread()
        {
            if (null != this.tableColumnsThread && this.tableColumnsThread.IsAlive)
            {
                try
                {
                    this.tableColumnsThread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Worker-thread body. It shows the loading label, fetches the columns, stores them on the
        /// table object, hides the label, and on failure shows the error label. Every UI change
        /// goes through Invoke, and exceptions from Invoke are swallowed so a worker that outlives
        /// the control's handle ends without raising.
        /// </summary>
        private void LoadTableColumns(object state)
        {
            UST table = (UST)state;
            if (null == table.S())
            {
                bool failed = false;
                try
                {
                    this.Invoke(new SetVisibleHandler(SetVisible), lblTableColumnsLoading, true);
                }
                catch
                {
                }
                try
                {
                    Ulw<UST, USg> request = new Ulw<UST, USg>(table);
                    this.tableColumnsProvider.Invoke(request);
                    // Success needs an empty error text and a non-empty list. An empty column list
                    // counts as a failure, so it is never stored and the fetch repeats each time
                    // that node is selected.
                    if (string.IsNullOrEmpty(request.U()) && request.S().Count != 0)
                    {
                        // Stores the columns on the UST held by the tree node, so reselecting that
                        // node skips the fetch until the tree is rebuilt with new UST objects.
                        table.F(request.S());
                    }
                    else
                    {
                        failed = true;
                    }
                }
                catch (Exception ex)
                {
                    // An abort means a newer selection replaced this load, so no error label is
                    // shown for it.
                    failed = !(ex is ThreadAbortException);
                }
                finally
                {
                    try
                    {
                        this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblTableColumnsLoading, false);
                    }
                    catch
                    {
                    }
                    if (failed)
                    {
                        try
                        {
                            this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblTableColumnsLoadError, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Reached after a successful fetch, or directly when the columns were already stored
            // by the time the worker ran.
            if (null != table.S())
            {
                try
                {
                    this.Invoke(new EventHandler(FillTableColumns), table.S());
                }
                catch
                {
                }
            }
        }

        private void SetVisible(Control control, bool visible)
        {
            control.Visible = visible;
        }

        /// <summary>
        /// Runs on the UI thread via Invoke, and columns must be an IList&lt;USg&gt;. The grid is
        /// cleared first, so a late fill replaces rows rather than appending to them. The lock on
        /// the grid serialises this with any other code that locks the same grid object.
        /// </summary>
        private void FillTableColumns(object columns, EventArgs args)
        {
            DataGridView grid = this.tableColumnsGrid;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(grid, ref lockTaken);
                this.tableColumnsGrid.Rows.Clear();
                foreach (USg column in ((IList<USg>)columns))
                {
                    int rowIndex = this.tableColumnsGrid.Rows.Add();
                    DataGridViewRow row = this.tableColumnsGrid.Rows[rowIndex];
                    row.Cells[nameColumnIndex].Value = column.e();
                    row.Cells[typeColumnIndex].Value = column.C();
                    row.Cells[sizeColumnIndex].Value = column.G();
                    row.Cells[keyColumnIndex].Value = column.R();
                    row.Cells[readOnlyColumnIndex].Value = column.F();
                    row.Cells[descColumnIndex].Value = column.D();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(grid);
                }
            }
        }

        /// <summary>
        /// Reads catalog and schema from a schema node (USB S()/U()) or a table node (UST Y()/L()),
        /// and ignores any other node.
        /// </summary>
        private void OnCreateTableClick(object sender, EventArgs args)
        {
            TreeNode node = this.tableTree.SelectedNode;
            if (null != node)
            {
                string catalogName;
                string schemaName;
                if (node.Tag is USB)
                {
                    USB schema = node.Tag as USB;
                    catalogName = schema.S();
                    schemaName = schema.U();
                }
                else if (!(node.Tag is UST))
                {
                    return;
                }
                else
                {
                    UST table = node.Tag as UST;
                    catalogName = table.Y();
                    schemaName = table.L();
                }
                if (null != this.createTableHandler)
                {
                    // The handler always receives a schema-level target, even when a table node
                    // was selected. For a table with no catalog or no schema, the missing names
                    // are passed as null.
                    USB target = new USB(catalogName, schemaName);
                    UlD<USB, USa> request = new UlD<USB, USa>(target);
                    this.createTableHandler.Invoke(request);
                    if (null != request.K() && request.K().O())
                    {
                        // Clearing the marker makes EnsureTablesLoaded rebuild the whole tree,
                        // which also drops every stored column list.
                        this.tabTables.Tag = null;
                        this.EnsureTablesLoaded();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the child of parent (or a root node when parent is null) whose container name
        /// matches, creating it if absent. For example, "Sales" then "SALES" yield one node, named
        /// with the first spelling seen.
        /// </summary>
        private TreeNode GetOrAddContainerNode(TreeNode parent, string name)
        {
            TreeNodeCollection nodes = null == parent ? this.tableTree.Nodes : parent.Nodes;
            foreach (TreeNode existing in nodes)
            {
                USS container = existing.Tag as USS;
                // Matching relies on the catalog and schema tags set below being readable as USS,
                // and ignores letter case under the current culture.
                if (null != container && string.Equals(container.sw(), name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return existing;
                }
            }
            TreeNode node;
            if (null == parent)
            {
                node = this.tableTree.Nodes.Add(name);
            }
            else
            {
                node = parent.Nodes.Add(name);
            }
            // Root containers get a USl tag and the catalog icon. Child containers get a USB tag
            // built from the parent's name and their own name, which OnCreateTableClick later
            // reads.
            if (null == parent)
            {
                node.Tag = new USl(name);
                node.SelectedImageIndex = node.ImageIndex = this.catalogImageIndex;
            }
            else
            {
                node.Tag = new USB(((USS)parent.Tag).sw(), name);
                node.SelectedImageIndex = node.ImageIndex = this.schemaImageIndex;
            }
            return node;
        }

        /// <summary>
        /// Clears the marker so EnsureTablesLoaded reloads even though the tree was loaded before.
        /// </summary>
        private void OnRefreshTablesClick(object sender, EventArgs args)
        {
            this.tabTables.Tag = null;
            this.EnsureTablesLoaded();
        }

        private void OnRefreshViewsClick(object sender, EventArgs args)
        {
            this.tabViews.Tag = null;
            this.EnsureViewsLoaded();
        }


        /// <summary>
        /// Resets every table-tab control, applies AllowCreateTable, and starts the list fetch on a
        /// new worker thread. EnsureTablesLoaded sets the marker as soon as this returns, while the
        /// worker may still be running.
        /// </summary>
        private void LoadTables()
        {
            this.btnCreateTable.Visible = this.options.AllowCreateTable;
            this.menuCreateTable.Visible = this.options.AllowCreateTable;

            this.btnCreateTable.Enabled = false;
            this.tableColumnsGrid.Rows.Clear();
            this.tableTree.Nodes.Clear();

            this.lblTableColumnsLoading.Visible = false;
            this.lblTableColumnsLoadError.Visible = false;
            this.lblTablesLoading.Visible = false;
            this.lblTablesLoadFailed.Visible = false;

            // Without create permission the button panel is hidden and the tree is docked to fill
            // the freed space.
            if (!this.options.AllowCreateTable)
            {
                this.tableButtonPanel.Visible = false;

                this.tableTree.Dock = DockStyle.Fill;
            }

            if (null != this.tableListProvider)
            {
                this.tableTree.Nodes.Clear();

                // Any previous list worker is aborted so two loads do not fill the tree at once.
                this.AbortTablesThread();
                tablesLoadThread = new Thread(LoadTablesWorker);
                tablesLoadThread.Start();
            }
        }

        /// <summary>
        /// Worker-thread body for the table list. The tree is filled only when at least one entry
        /// came back; otherwise the load-failed label is shown, which also covers a provider
        /// exception.
        /// </summary>
        private void LoadTablesWorker()
        {
            List<UST> tables = new List<UST>();
            try
            {
                this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblTablesLoading, true);
            }
            catch
            {
            }
            try
            {
                // Any exception raised here leaves tables as the empty list, so the code below
                // takes the failure branch.
                Ulw<USB, UST> request = new Ulw<USB, UST>(null);
                this.tableListProvider.Invoke(request);
                tables = (List<UST>)request.S();
            }
            catch
            {
            }
            finally
            {
                try
                {
                    this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblTablesLoading, false);
                }
                catch
                {
                }
            }
            if (tables.Count > 0)
            {
                try
                {
                    this.Invoke(new EventHandler(FillTableTree), tables);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblTablesLoadFailed, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread via Invoke. Each entry is placed according to which names it has,
        /// and the node Tag gets a new UST, so no column list stored on an earlier object carries
        /// over.
        /// </summary>
        private void FillTableTree(object tables, EventArgs args)
        {
            TreeView tree = this.tableTree;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(tree, ref lockTaken);
                foreach (UST table in ((IList<UST>)tables))
                {
                    // Catalog and schema present: catalog, then schema, then the table. Catalog
                    // only: catalog, then the table. No catalog: the table sits at the root. For
                    // example, ("Sales","dbo","Orders") nests three levels deep.
                    if (null != table.Y() && null != table.L())
                    {
                        TreeNode catalogNode = this.GetOrAddContainerNode(null, table.Y());
                        TreeNode schemaNode = this.GetOrAddContainerNode(catalogNode, table.L());
                        TreeNode tableNode = schemaNode.Nodes.Add(table.X());
                        // Only the exact, case-sensitive type text "TABLE" gets the table icon;
                        // every other type, including "table", gets the view icon.
                        if (string.Equals(table.U(), "TABLE"))
                        {
                            tableNode.ImageIndex = this.tableImageIndex;
                            tableNode.SelectedImageIndex = this.tableImageIndex;
                        }
                        else
                        {
                            tableNode.ImageIndex = this.viewImageIndex;
                            tableNode.SelectedImageIndex = this.viewImageIndex;
                        }
                        // The Tag takes the container nodes' names, so a table whose catalog
                        // differs from an earlier one only in letter case carries the earlier
                        // spelling.
                        tableNode.Tag = new UST(((USS)catalogNode.Tag).sw(), ((USS)schemaNode.Tag).sw(), table.X(), table.U());
                        continue;
                    }
                    if (null != table.Y() && null == table.L())
                    {
                        TreeNode catalogNode = this.GetOrAddContainerNode(null, table.Y());
                        TreeNode tableNode = catalogNode.Nodes.Add(table.X());
                        if (string.Equals(table.U(), "TABLE"))
                        {
                            tableNode.ImageIndex = this.tableImageIndex;
                            tableNode.SelectedImageIndex = this.tableImageIndex;
                        }
                        else
                        {
                            tableNode.ImageIndex = this.viewImageIndex;
                            tableNode.SelectedImageIndex = this.viewImageIndex;
                        }
                        tableNode.Tag = new UST(((USS)catalogNode.Tag).sw(), null, table.X(), table.U());
                        continue;
                    }
                    // With no catalog the node sits at the root, but its Tag still keeps
                    // table.L(), so a schema name given without a catalog is passed on.
                    TreeNode rootNode = this.tableTree.Nodes.Add(table.X());
                    if (string.Equals(table.U(), "TABLE"))
                    {
                        rootNode.ImageIndex = this.tableImageIndex;
                        rootNode.SelectedImageIndex = this.tableImageIndex;
                    }
                    else
                    {
                        rootNode.ImageIndex = this.viewImageIndex;
                        rootNode.SelectedImageIndex = this.viewImageIndex;
                    }
                    rootNode.Tag = new UST(null, table.L(), table.X(), table.U());
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(tree);
                }
            }
            // Selecting the first node raises AfterSelect, which sets the create button's state
            // and starts a column load if that node is a table.
            if (this.tableTree.Nodes.Count > 0)
            {
                this.tableTree.ExpandAll();
                this.tableTree.SelectedNode = this.tableTree.Nodes[0];
                this.tableTree.Focus();
                this.tableTree.Select();
            }
        }

        private void AbortTablesThread()
        {
            if (null != this.tablesLoadThread && this.tablesLoadThread.IsAlive)
            {
                try
                {
                    this.tablesLoadThread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Makes any click, including a right-click, select the node, because the context menu and
        /// the create handler act on SelectedNode rather than on the node under the cursor.
        /// </summary>
        private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs args)
        {
            this.tableTree.SelectedNode = args.Node;
            this.tableTree.Focus();
        }

        /// <summary>
        /// Sets the menu item's state from the selected node. With no selection the previous states
        /// are kept.
        /// </summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs args)
        {
            TreeNode node = this.tableTree.SelectedNode;
            if (null != node)
            {
                if (node.Tag is UST)
                {
                    this.menuCreateTable.Enabled = true;
                }
                else if (node.Tag is USB)
                {
                    this.menuCreateTable.Enabled = true;
                    this.btnCreateTable.Enabled = true;
                }
                else
                {
                    this.menuCreateTable.Enabled = false;
                    this.btnCreateTable.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Unlike the tables tab, the view list is fetched synchronously on the UI thread. Each
        /// item shows view.J() with the view icon and keeps the view object in its Tag for column
        /// loading.
        /// </summary>
        private void LoadViews()
        {
            this.btnCreateView.Visible = this.options.AllowCreateView;

            this.viewList.Items.Clear();
            this.viewColumnsGrid.Rows.Clear();

            this.lblViewColumnsLoadError.Visible = false;
            this.lblViewColumnsLoading.Visible = false;

            if (!this.options.AllowCreateView)
            {
                this.viewButtonPanel.Visible = false;
                this.viewList.Dock = DockStyle.Fill;
            }

            if (null != this.viewListProvider)
            {
                this.viewList.Items.Clear();

                Ulw<USS, USR> request = new Ulw<USS, USR>(null);
                this.viewListProvider.Invoke(request);
                foreach (USR view in request.S())
                {
                    ListViewItem item = this.viewList.Items.Add(view.J(), this.viewImageIndex);
                    item.Tag = view;
                }
            }
        }

        /// <summary>
        /// SelectedIndexChanged also fires when the selection is removed. In that case the handler
        /// returns early and the grid keeps the previous view's columns.
        /// </summary>
        private void OnViewSelectedIndexChanged(object sender, EventArgs args)
        {
            if (this.viewList.SelectedItems.Count <= 0)
            {
                return;
            }
            this.lblViewColumnsLoading.Visible = false;
            this.lblViewColumnsLoadError.Visible = false;
            this.viewColumnsGrid.Rows.Clear();
            ListViewItem item = this.viewList.SelectedItems[0];
            USR view = item.Tag as USR;
            if (null != view && null != this.viewColumnsProvider)
            {
                this.AbortViewColumnsThread();
                // U() being null means no columns are stored on this view yet. The error text is
                // formatted with view.J() before the worker starts.
                if (null == view.U())
                {
                    this.lblViewColumnsLoadError.Text = string.Format(GetResources().GetString("udvColumnsLoadError.text"), view.J());
                    this.viewColumnsThread = new Thread(LoadViewColumns);
                    this.viewColumnsThread.Start(view);
                    return;
                }
                try
                {
                    this.Invoke(new EventHandler(FillViewColumns), view.U());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same flow as LoadTableColumns, applied to a view. An empty column list counts as a
        /// failure and an abort is not one.
        /// </summary>
        private void LoadViewColumns(object state)
        {
            USR view = (USR)state;
            if (null == view.U())
            {
                bool failed = false;
                try
                {
                    this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblViewColumnsLoading, true);
                }
                catch
                {
                }
                try
                {
                    Ulw<USR, USg> request = new Ulw<USR, USg>(view);
                    this.viewColumnsProvider.Invoke(request);
                    if (string.IsNullOrEmpty(request.U()) && request.S().Count != 0)
                    {
                        // Stores the columns on the USR held by the list item, so reselecting it
                        // fills the grid without a fetch until the list is reloaded.
                        view.L(request.S());
                    }
                    else
                    {
                        failed = true;
                    }
                }
                catch (Exception ex)
                {
                    failed = !(ex is ThreadAbortException);
                }
                finally
                {
                    try
                    {
                        this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblViewColumnsLoading, false);
                    }
                    catch
                    {
                    }
                    if (failed)
                    {
                        try
                        {
                            this.Invoke(new SetVisibleHandler(this.SetVisible), this.lblViewColumnsLoadError, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            if (null != view.U())
            {
                try
                {
                    this.Invoke(new EventHandler(FillViewColumns), view.U());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same as FillTableColumns but for the view grid; columns must be an IList&lt;USg&gt; in
        /// the six-cell order.
        /// </summary>
        private void FillViewColumns(object columns, EventArgs args)
        {
            DataGridView grid = this.viewColumnsGrid;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(grid, ref lockTaken);
                this.viewColumnsGrid.Rows.Clear();
                foreach (USg column in ((IList<USg>)columns))
                {
                    int rowIndex = this.viewColumnsGrid.Rows.Add();
                    DataGridViewRow row = this.viewColumnsGrid.Rows[rowIndex];
                    row.Cells[nameColumnIndex].Value = column.e();
                    row.Cells[typeColumnIndex].Value = column.C();
                    row.Cells[sizeColumnIndex].Value = column.G();
                    row.Cells[keyColumnIndex].Value = column.R();
                    row.Cells[readOnlyColumnIndex].Value = column.F();
                    row.Cells[descColumnIndex].Value = column.D();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(grid);
                }
            }
        }

        private void AbortViewColumnsThread()
        {
            if (null != this.viewColumnsThread && this.viewColumnsThread.IsAlive)
            {
                try
                {
                    this.viewColumnsThread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A successful result clears the views marker, so the list is fetched again and the new
        /// view appears.
        /// </summary>
        private void OnCreateViewClick(object sender, EventArgs args)
        {
            if (null != this.createViewHandler)
            {
                UlD<USS, USa> request = new UlD<USS, USa>(null);
                this.createViewHandler.Invoke(request);
                if (null != request.K() && request.K().O())
                {
                    this.tabViews.Tag = null;
                    this.EnsureViewsLoaded();
                }
            }
        }

        /// <summary>
        /// Uses the tab's Tag as a load-once marker under a lock on the tab page. Because the
        /// marker is set once LoadTables returns, an empty or failed load stays marked until the
        /// Tag is cleared again.
        /// </summary>
        private void EnsureTablesLoaded()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.tabTables, ref lockTaken);
                if (tabTables.Tag == null)
                {
                    this.LoadTables();
                    tabTables.Tag = "Cached";
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.tabTables);
                }
            }
        }

        /// <summary>
        /// Same marker scheme for the views tab. Here LoadViews finishes its fetch before the
        /// marker is set.
        /// </summary>
        private void EnsureViewsLoaded()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.tabViews, ref lockTaken);
                if (tabViews.Tag == null)
                {
                    this.LoadViews();
                    tabViews.Tag = "Cached";
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.tabViews);
                }
            }
        }

        #endregion
    }

}
