/*
 * Shows a data source's catalog in two tabs: a tree of catalogs, schemas and tables beside a grid
 * of the selected table's columns, and a list of views beside a grid of the selected view's
 * columns. Each tab loads once, when the control is entered or the tab is selected, and its tab
 * page's Tag stays "Cached" until a refresh or a successful define action clears it. The table
 * list and both column lists come from worker threads that call back through Invoke to toggle
 * loading and error labels and to fill the tree or grids on the UI thread. Starting a new worker
 * aborts the previous one of the same kind. The view list is read synchronously on the UI thread.
 * All data comes from the query and runner fields, which are handed request objects and whose
 * results are read back from those requests after Invoke returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace ProviderMetadata
{
    internal sealed class CatalogBrowserControl : UserControl
    {
        /// <summary>
        /// Resource keys read through GetResources. The two column-load-error keys name format
        /// strings that string.Format fills with one argument, the table or view name, before a
        /// column load starts.
        /// </summary>
        private static readonly string TabTableKey = "tabTable.text";
        private static readonly string TabViewsKey = "tabUDV.text";
        private static readonly string TableLoadingKey = "tableLoading.text";
        private static readonly string TableLoadFailedKey = "tableLoadFailed.text";
        private static readonly string DefineNewTableKey = "defineNewTable.text";
        private static readonly string DefineNewViewKey = "defineNewView.text";
        private static readonly string TableColumnsLoadingKey = "tableColumnsLoading.text";
        private static readonly string TableColumnsLoadErrorKey = "tableColumnsLoadError.text";
        private static readonly string ViewColumnsLoadingKey = "udvColumnsLoading.text";
        private static readonly string ViewColumnsLoadErrorKey = "udvColumnsLoadError.text";
        private static readonly string TableGridColumnNameKey = "tableGridColumnName.text";
        private static readonly string TableGridColumnTypeKey = "tableGridColumnType.text";
        private static readonly string TableGridColumnSizeKey = "tableGridColumnSize.text";
        private static readonly string TableGridColumnKeyKey = "tableGridColumnKey.text";
        private static readonly string TableGridColumnReadOnlyKey = "tableGridColumnReadOnly.text";
        private static readonly string TableGridColumnDescKey = "tableGridColumnDesc.text";
        private static readonly string ViewGridColumnNameKey = "udvGridColumnName.text";
        private static readonly string ViewGridColumnTypeKey = "udvGridColumnType.text";
        private static readonly string ViewGridColumnSizeKey = "udvGridColumnSize.text";
        private static readonly string ViewGridColumnKeyKey = "udvGridColumnKey.text";
        private static readonly string ViewGridColumnReadOnlyKey = "udvGridColumnReadOnly.text";
        private static readonly string ViewGridColumnDescKey = "udvGridColumnDesc.text";

        /// <summary>
        /// Switches read by ReloadTables, ReloadViews and OnLoad; every switch defaults to true.
        /// ShowViewsTab is read only in OnLoad, so changing it afterwards has no effect.
        /// </summary>
        public sealed class DisplayOptions
        {
            /// <summary>
            /// When false, ReloadTables hides the define-table button, its menu item and the whole
            /// button panel, and docks the tree to fill the space the panel used.
            /// </summary>
            public bool ShowTableActions = true;

            public bool ShowViewActions = true;

            /// <summary>
            /// When false, the views tab page is never added to the tab control, so LoadSelectedTab
            /// never sees index 1.
            /// </summary>
            public bool ShowViewsTab = true;
        }

        /// <summary>
        /// Lets a worker thread change a control's Visible property through Control.Invoke, so the
        /// change runs on the UI thread.
        /// </summary>
        private delegate void SetControlVisibleHandler(Control control, bool visible);

        /// <summary>
        /// Each query or runner is given a request object through Invoke and its results are read
        /// back from that request; a null query makes the matching load do nothing.
        /// </summary>
        private CatalogQuery catalogQuery;

        private TableColumnQuery tableColumnQuery;

        private ViewQuery viewQuery;

        private ViewColumnQuery viewColumnQuery;

        private TableDefinitionRunner tableDefinitionRunner;

        private ViewDefinitionRunner viewDefinitionRunner;

        private TabControl tabControl;

        private TabPage tablesTabPage;

        private TabPage viewsTabPage;

        private TreeView tablesTreeView;

        private Button defineTableButton;

        private DataGridView tableColumnsGrid;

        private SplitContainer tablesSplitContainer;

        private Button refreshTablesButton;

        private SplitContainer viewsSplitContainer;

        private DataGridView viewColumnsGrid;

        private ListView viewsListView;

        /// <summary>
        /// Options start at their defaults; nothing in this class replaces this instance.
        /// </summary>
        private CatalogBrowserControl.DisplayOptions options = new CatalogBrowserControl.DisplayOptions();

        /// <summary>
        /// Cache behind GetResources, created on the first call and shared by every instance.
        /// </summary>
        private static ResourceManager resourceManager;

        private ImageList imageList;

        private ContextMenuStrip tablesContextMenu;

        private ToolStripMenuItem defineTableMenuItem;

        private DataGridViewTextBoxColumn tableNameColumn;

        private DataGridViewTextBoxColumn tableTypeColumn;

        private DataGridViewTextBoxColumn tableSizeColumn;

        private DataGridViewTextBoxColumn tableKeyColumn;

        private DataGridViewTextBoxColumn tableReadOnlyColumn;

        private DataGridViewTextBoxColumn tableDescColumn;

        private Panel tablesButtonPanel;

        private Label tablesLoadingLabel;

        private Label tablesLoadFailedLabel;

        private Label tableColumnsLoadingLabel;

        private Label tableColumnsErrorLabel;

        private Panel viewsButtonPanel;

        private Button refreshViewsButton;

        private Button defineViewButton;

        private Label viewColumnsLoadingLabel;

        private Label viewColumnsErrorLabel;

        private DataGridViewTextBoxColumn viewNameColumn;

        private DataGridViewTextBoxColumn viewTypeColumn;

        private DataGridViewTextBoxColumn viewSizeColumn;

        private DataGridViewTextBoxColumn viewKeyColumn;

        private DataGridViewTextBoxColumn viewReadOnlyColumn;

        private DataGridViewTextBoxColumn viewDescColumn;

        /// <summary>
        /// Cell positions in both column grids; they must follow the order of the columns passed to
        /// Columns.AddRange in InitializeComponent (name, type, size, key, read-only, description).
        /// </summary>
        private readonly int nameCellIndex = 0;

        private readonly int typeCellIndex = 1;

        private readonly int sizeCellIndex = 2;

        private readonly int keyCellIndex = 3;

        private readonly int readOnlyCellIndex = 4;

        private readonly int descCellIndex = 5;

        /// <summary>
        /// Positions in imageList, matching the order of Images.Add in InitializeComponent;
        /// positions 4 to 6 are used only by the button setup there.
        /// </summary>
        private readonly int catalogImageIndex = 0;

        private readonly int schemaImageIndex = 1;

        private readonly int tableImageIndex = 2;

        private readonly int viewImageIndex = 3;

        /// <summary>
        /// Each field holds the most recent worker of its kind, so the Abort helpers can stop it
        /// before a new one is started.
        /// </summary>
        private Thread tablesLoadThread;

        private Thread tableColumnsThread;

        private Thread viewColumnsThread;

        /// <summary>
        /// Owns imageList and tablesContextMenu, which are created with it, and is disposed in
        /// Dispose.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Controls are built first so AttachEventHandlers has the instances to subscribe to.
        /// </summary>
        public CatalogBrowserControl()
        {
            InitializeComponent();
            AttachEventHandlers();
        }

        /// <summary>
        /// Creates the ResourceManager for the "MetadataExplorerControl" resources of this assembly
        /// on the first call and returns the cached one afterwards; InitializeComponent calls it
        /// for every caption and image.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        private static ResourceManager GetResources()
        {
            object obj = resourceManager;
            if (obj == null)
            {
                obj = (resourceManager = new ResourceManager("MetadataExplorerControl", typeof(CatalogBrowserControl).Assembly));
            }

            return (ResourceManager)obj;
        }

        /// <summary>
        /// The views tab is added here rather than in InitializeComponent, so it appears as the
        /// second page only when ShowViewsTab is still true at load time.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (options.ShowViewsTab)
            {
                tabControl.TabPages.Add(viewsTabPage);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Entering the control is what first triggers a load, so nothing is queried until it
        /// receives focus.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            LoadSelectedTab();
            base.OnEnter(e);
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
        /// The define-table button and the context menu item share one handler, so both act on the
        /// tree's current selection.
        /// </summary>
        private void AttachEventHandlers()
        {
            tablesContextMenu.Opening += new global::System.ComponentModel.CancelEventHandler(OnContextMenuOpening);
            tablesTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(OnTreeNodeMouseClick);
            tablesTreeView.AfterSelect += new TreeViewEventHandler(OnTreeAfterSelect);
            defineTableButton.Click += new EventHandler(OnDefineTableClick);
            refreshTablesButton.Click += new EventHandler(OnRefreshTablesClick);
            defineTableMenuItem.Click += new EventHandler(OnDefineTableClick);
            viewsListView.SelectedIndexChanged += new EventHandler(OnViewSelectedIndexChanged);
            defineViewButton.Click += new EventHandler(OnDefineViewClick);
            refreshViewsButton.Click += new EventHandler(OnRefreshViewsClick);
            tabControl.SelectedIndexChanged += new EventHandler(OnTabSelectedIndexChanged);
        }

        private void OnTabSelectedIndexChanged(object sender, EventArgs e)
        {
            LoadSelectedTab();
        }

        /// <summary>
        /// Index 0 is always the tables tab and index 1 the views tab when it was added; any other
        /// index, such as -1 with no page selected, loads nothing.
        /// </summary>
        private void LoadSelectedTab()
        {
            switch (tabControl.SelectedIndex)
            {
                case 0:
                    EnsureTablesLoaded();
                    break;
                case 1:
                    EnsureViewsLoaded();
                    break;
            }
        }

        /// <summary>
        /// A table node shows its columns; any other node aborts a pending column load first, so a
        /// late result cannot refill the grid after it was cleared here.
        /// </summary>
        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode treeNode = tablesTreeView.SelectedNode;
            if (treeNode != null)
            {
                UpdateDefineTableButton(treeNode);
                if (treeNode.Tag is TableInfo2)
                {
                    ShowTableColumns(treeNode.Tag as TableInfo2);
                }
                else
                {
                    AbortTableColumnsThread();
                    tableColumnsLoadingLabel.Visible = false;
                    tableColumnsGrid.Rows.Clear();
                }
            }
        }

        /// <summary>
        /// Table and schema nodes enable the button and catalog or other nodes disable it, so
        /// defining is only offered where a schema can be taken from the node.
        /// </summary>
        private void UpdateDefineTableButton(TreeNode node)
        {
            if (node.Tag is TableInfo2)
            {
                defineTableButton.Enabled = true;
            }
            else if (node.Tag is SchemaInfo)
            {
                defineTableButton.Enabled = true;
            }
            else
            {
                defineTableButton.Enabled = false;
            }
        }

        /// <summary>
        /// Labels and grid are reset first so a previous table's columns or error never stay on
        /// screen while the new one loads.
        /// </summary>
        private void ShowTableColumns(TableInfo2 table)
        {
            tableColumnsLoadingLabel.Visible = false;
            tableColumnsErrorLabel.Visible = false;
            tableColumnsGrid.Rows.Clear();
            // Nothing happens beyond the reset if there is no column query, so the grid just stays
            // empty.
            if (table != null && tableColumnQuery != null)
            {
                AbortTableColumnsThread();
                // When m() is null the columns are fetched on a worker thread; otherwise m() goes
                // straight to FillTableColumnsGrid, and since this runs on the UI thread, Invoke
                // calls it at once.
                if (table.m() == null)
                {
                    // The error text is set before the worker starts, so the worker only has to
                    // make the label visible on failure.
                    tableColumnsErrorLabel.Text = string.Format(GetResources().GetString(TableColumnsLoadErrorKey), table.O());
                    tableColumnsThread = new Thread(LoadTableColumns);
                    tableColumnsThread.Start(table);
                }
                else
                {
                    try
                    {
                        Invoke(new EventHandler(FillTableColumnsGrid), new object[1] { table.m() });
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions from Abort are dropped; a thread that has already finished is left alone by
        /// the IsAlive check.
        /// </summary>
        private void AbortTableColumnsThread()
        {
            if (tableColumnsThread != null && tableColumnsThread.IsAlive)
            {
                try
                {
                    tableColumnsThread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Worker body started by ShowTableColumns with the table as its state object. Every UI
        /// change goes through Invoke, and any exception from Invoke is dropped, so a control that
        /// cannot be reached simply stays as it was.
        /// </summary>
        private void LoadTableColumns(object state)
        {
            TableInfo2 table = (TableInfo2)state;
            // Checked again on this thread because the table may have changed between the start
            // request and this point.
            if (table.m() == null)
            {
                bool flag = false;
                try
                {
                    CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                    object[] array = new object[2];
                    array[0] = tableColumnsLoadingLabel;
                    array[1] = true;
                    Invoke(handler, array);
                }
                catch
                {
                }

                try
                {
                    LoadRequest<TableInfo2, ColumnInfo> request = new LoadRequest<TableInfo2, ColumnInfo>(table);
                    tableColumnQuery.Invoke(request);
                    // A non-empty X() or zero items in n() both count as failure; so does any
                    // exception other than ThreadAbortException.
                    if (!string.IsNullOrEmpty(request.X()) || request.n().Count == 0)
                    {
                        flag = true;
                    }
                    else
                    {
                        table.P(request.n());
                    }
                }
                catch (ThreadAbortException)
                {
                    // aborted by a newer selection
                }
                catch
                {
                    flag = true;
                }
                finally
                {
                    try
                    {
                        CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                        object[] array = new object[2];
                        array[0] = tableColumnsLoadingLabel;
                        array[1] = false;
                        Invoke(handler, array);
                    }
                    catch
                    {
                    }

                    if (flag)
                    {
                        try
                        {
                            CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                            object[] array = new object[2];
                            array[0] = tableColumnsErrorLabel;
                            array[1] = true;
                            Invoke(handler, array);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // m() is read again after the query; the grid is filled only when it is non-null by
            // now, which covers both a table that arrived with m() set and one filled in above.
            if (table.m() != null)
            {
                try
                {
                    Invoke(new EventHandler(FillTableColumnsGrid), new object[1] { table.m() });
                }
                catch
                {
                }
            }
        }

        private void SetControlVisible(Control control, bool visible)
        {
            control.Visible = visible;
        }

        /// <summary>
        /// Runs on the UI thread via Invoke; the argument must be an IList&lt;ColumnInfo&gt;, or
        /// the cast throws and the exception goes back to the Invoke caller, which drops it.
        /// </summary>
        private void FillTableColumnsGrid(object columns, EventArgs e)
        {
            // The grid is cleared inside the lock so a second fill replaces rows instead of
            // appending to them, e.g. two fills of 3 columns leave 3 rows, not 6.
            lock (tableColumnsGrid)
            {
                tableColumnsGrid.Rows.Clear();
                foreach (ColumnInfo item in (IList<ColumnInfo>)columns)
                {
                    int index = tableColumnsGrid.Rows.Add();
                    DataGridViewRow dataGridViewRow = tableColumnsGrid.Rows[index];
                    dataGridViewRow.Cells[nameCellIndex].Value = item.O();
                    dataGridViewRow.Cells[typeCellIndex].Value = item.S();
                    dataGridViewRow.Cells[sizeCellIndex].Value = item.n();
                    dataGridViewRow.Cells[keyCellIndex].Value = item.l();
                    dataGridViewRow.Cells[readOnlyCellIndex].Value = item.R();
                    dataGridViewRow.Cells[descCellIndex].Value = item.y();
                }
            }
        }

        /// <summary>
        /// Builds a SchemaInfo from the selected node's two names (j() and l() of a schema, f() and
        /// A() of a table) and hands it to the runner; catalog nodes and an empty selection do
        /// nothing.
        /// </summary>
        private void OnDefineTableClick(object sender, EventArgs e)
        {
            TreeNode treeNode = tablesTreeView.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            string text;
            string text2;
            if (treeNode.Tag is SchemaInfo)
            {
                SchemaInfo schema = treeNode.Tag as SchemaInfo;
                text = schema.j();
                text2 = schema.l();
            }
            else
            {
                if (!(treeNode.Tag is TableInfo2))
                {
                    return;
                }

                TableInfo2 table = treeNode.Tag as TableInfo2;
                text = table.f();
                text2 = table.A();
            }

            if (viewDefinitionRunner != null)
            {
                SchemaInfo target = new SchemaInfo(text, text2);
                DefinitionRequest<SchemaInfo, DefinitionResult> request = new DefinitionRequest<SchemaInfo, DefinitionResult>(target);
                viewDefinitionRunner.Invoke(request);
                // Only when the request's V() is non-null and its V() returns true is the tables
                // cache cleared and the tree reloaded; any other result leaves the tree as it was.
                if (request.V() != null && request.V().V())
                {
                    tablesTabPage.Tag = null;
                    EnsureTablesLoaded();
                }
            }
        }

        /// <summary>
        /// Looks among the parent's children, or among the roots when parent is null, for a node
        /// whose CatalogNode tag has a QN() equal to text, ignoring case under the current culture.
        /// If an existing root's QN() gives "Sales", a later call with "SALES" returns that root
        /// instead of adding a second one. Nodes whose Tag is not a CatalogNode are skipped.
        /// </summary>
        private TreeNode GetOrAddContainerNode(TreeNode parent, string text)
        {
            TreeNodeCollection obj = ((parent != null) ? parent.Nodes : tablesTreeView.Nodes);
            foreach (TreeNode item in obj)
            {
                CatalogNode catalogNode = item.Tag as CatalogNode;
                if (catalogNode != null && string.Equals(catalogNode.QN(), text, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }

            // A new root is tagged as a DataSourceInfo with the catalog image; a new child is
            // tagged as a SchemaInfo built from the parent's QN() and text, with the schema image.
            TreeNode treeNode = ((parent == null) ? tablesTreeView.Nodes.Add(text) : parent.Nodes.Add(text));
            if (parent == null)
            {
                treeNode.Tag = new DataSourceInfo(text);
                treeNode.SelectedImageIndex = (treeNode.ImageIndex = catalogImageIndex);
            }
            else
            {
                treeNode.Tag = new SchemaInfo(((CatalogNode)parent.Tag).QN(), text);
                treeNode.SelectedImageIndex = (treeNode.ImageIndex = schemaImageIndex);
            }

            return treeNode;
        }

        /// <summary>
        /// Clearing the Tag is what forces EnsureTablesLoaded to run ReloadTables again.
        /// </summary>
        private void OnRefreshTablesClick(object sender, EventArgs e)
        {
            tablesTabPage.Tag = null;
            EnsureTablesLoaded();
        }

        private void OnRefreshViewsClick(object sender, EventArgs e)
        {
            viewsTabPage.Tag = null;
            EnsureViewsLoaded();
        }

        /// <summary>
        /// Resets the whole tables tab, then starts a fresh load thread after aborting any earlier
        /// one, so only the newest load can fill the tree.
        /// </summary>
        private void ReloadTables()
        {
            defineTableButton.Visible = options.ShowTableActions;
            defineTableMenuItem.Visible = options.ShowTableActions;
            defineTableButton.Enabled = false;
            tableColumnsGrid.Rows.Clear();
            tablesTreeView.Nodes.Clear();
            tableColumnsLoadingLabel.Visible = false;
            tableColumnsErrorLabel.Visible = false;
            tablesLoadingLabel.Visible = false;
            tablesLoadFailedLabel.Visible = false;
            if (!options.ShowTableActions)
            {
                tablesButtonPanel.Visible = false;
                tablesTreeView.Dock = DockStyle.Fill;
            }

            if (catalogQuery != null)
            {
                tablesTreeView.Nodes.Clear();
                AbortTablesThread();
                tablesLoadThread = new Thread(LoadTables);
                tablesLoadThread.Start();
            }
        }

        /// <summary>
        /// Worker body started by ReloadTables. The query gets a request whose target is null, and
        /// the result is read from n().
        /// </summary>
        private void LoadTables()
        {
            List<TableInfo2> list = new List<TableInfo2>();
            try
            {
                CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                object[] array = new object[2];
                array[0] = tablesLoadingLabel;
                array[1] = true;
                Invoke(handler, array);
            }
            catch
            {
            }

            try
            {
                LoadRequest<SchemaInfo, TableInfo2> request = new LoadRequest<SchemaInfo, TableInfo2>(null);
                catalogQuery.Invoke(request);
                // If n() is not a List<TableInfo2>, the cast throws, the exception is dropped, and
                // list stays empty, which ends in the load-failed label.
                list = (List<TableInfo2>)(object)request.n();
            }
            catch
            {
            }
            finally
            {
                try
                {
                    CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                    object[] array = new object[2];
                    array[0] = tablesLoadingLabel;
                    array[1] = false;
                    Invoke(handler, array);
                }
                catch
                {
                }
            }

            // An empty result is treated the same as a failed query: the load-failed label is
            // shown and the tree stays empty.
            if (list.Count > 0)
            {
                try
                {
                    Invoke(new EventHandler(FillTablesTree), new object[1] { list });
                }
                catch
                {
                }

                return;
            }

            try
            {
                CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                object[] array = new object[2];
                array[0] = tablesLoadFailedLabel;
                array[1] = true;
                Invoke(handler, array);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Groups each table under catalog and schema nodes according to which of the two names are
        /// present: both names give catalog, then schema, then table; a catalog alone puts the
        /// table directly under the catalog; no catalog puts the table at the root. A table with a
        /// schema but no catalog falls into this last case, and its schema is kept on the node.
        /// </summary>
        private void FillTablesTree(object tables, EventArgs e)
        {
            lock (tablesTreeView)
            {
                foreach (TableInfo2 item in (IList<TableInfo2>)tables)
                {
                    if (item.A() != null && item.f() != null)
                    {
                        TreeNode treeNode = GetOrAddContainerNode(null, item.f());
                        TreeNode treeNode2 = GetOrAddContainerNode(treeNode, item.A());
                        TreeNode treeNode3 = treeNode2.Nodes.Add(item.O());
                        // The comparison is ordinal and case-sensitive, so any other value,
                        // including null or "table", gets the view image.
                        if (string.Equals(item.i(), "TABLE"))
                        {
                            treeNode3.ImageIndex = tableImageIndex;
                            treeNode3.SelectedImageIndex = tableImageIndex;
                        }
                        else
                        {
                            treeNode3.ImageIndex = viewImageIndex;
                            treeNode3.SelectedImageIndex = viewImageIndex;
                        }

                        // The tag is a new TableInfo2 built from the container nodes' QN() values,
                        // not the item itself.
                        treeNode3.Tag = new TableInfo2(((CatalogNode)treeNode.Tag).QN(), ((CatalogNode)treeNode2.Tag).QN(), item.O(), item.i());
                    }
                    else if (item.f() != null && item.A() == null)
                    {
                        TreeNode treeNode4 = GetOrAddContainerNode(null, item.f());
                        TreeNode treeNode5 = treeNode4.Nodes.Add(item.O());
                        if (string.Equals(item.i(), "TABLE"))
                        {
                            treeNode5.ImageIndex = tableImageIndex;
                            treeNode5.SelectedImageIndex = tableImageIndex;
                        }
                        else
                        {
                            treeNode5.ImageIndex = viewImageIndex;
                            treeNode5.SelectedImageIndex = viewImageIndex;
                        }

                        treeNode5.Tag = new TableInfo2(((CatalogNode)treeNode4.Tag).QN(), null, item.O(), item.i());
                    }
                    else
                    {
                        TreeNode treeNode6 = tablesTreeView.Nodes.Add(item.O());
                        if (string.Equals(item.i(), "TABLE"))
                        {
                            treeNode6.ImageIndex = tableImageIndex;
                            treeNode6.SelectedImageIndex = tableImageIndex;
                        }
                        else
                        {
                            treeNode6.ImageIndex = viewImageIndex;
                            treeNode6.SelectedImageIndex = viewImageIndex;
                        }

                        treeNode6.Tag = new TableInfo2(null, item.A(), item.O(), item.i());
                    }
                }
            }

            // Selecting the first root raises AfterSelect, which updates the define button and,
            // when that root is a table, starts its column load.
            if (tablesTreeView.Nodes.Count > 0)
            {
                tablesTreeView.ExpandAll();
                tablesTreeView.SelectedNode = tablesTreeView.Nodes[0];
                tablesTreeView.Focus();
                tablesTreeView.Select();
            }
        }

        private void AbortTablesThread()
        {
            if (tablesLoadThread != null && tablesLoadThread.IsAlive)
            {
                try
                {
                    tablesLoadThread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Selects the node under the mouse for any button, so a right-click makes the context menu
        /// act on the clicked node, since OnContextMenuOpening reads SelectedNode.
        /// </summary>
        private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tablesTreeView.SelectedNode = e.Node;
            tablesTreeView.Focus();
        }

        /// <summary>
        /// With no selection the menu opens with its items' previous enabled state; the Opening
        /// event is never cancelled.
        /// </summary>
        private void OnContextMenuOpening(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
            TreeNode treeNode = tablesTreeView.SelectedNode;
            if (treeNode == null)
            {
                return;
            }

            // For a table node only the menu item is changed here; the button's state comes from
            // UpdateDefineTableButton.
            if (treeNode.Tag is TableInfo2)
            {
                defineTableMenuItem.Enabled = true;
            }
            else if (treeNode.Tag is SchemaInfo)
            {
                defineTableMenuItem.Enabled = true;
                defineTableButton.Enabled = true;
            }
            else
            {
                defineTableMenuItem.Enabled = false;
                defineTableButton.Enabled = false;
            }
        }

        /// <summary>
        /// Unlike the tables tab, the view list is queried and filled directly on the UI thread, so
        /// the control is blocked until viewQuery.Invoke returns.
        /// </summary>
        private void ReloadViews()
        {
            defineViewButton.Visible = options.ShowViewActions;
            viewsListView.Items.Clear();
            viewColumnsGrid.Rows.Clear();
            viewColumnsErrorLabel.Visible = false;
            viewColumnsLoadingLabel.Visible = false;
            if (!options.ShowViewActions)
            {
                viewsButtonPanel.Visible = false;
                viewsListView.Dock = DockStyle.Fill;
            }

            if (viewQuery != null)
            {
                viewsListView.Items.Clear();
                LoadRequest<CatalogNode, ViewInfo> request = new LoadRequest<CatalogNode, ViewInfo>(null);
                viewQuery.Invoke(request);
                foreach (ViewInfo item in request.n())
                {
                    // Each item shows i() with the view image and keeps its ViewInfo in Tag, which
                    // OnViewSelectedIndexChanged reads back.
                    ListViewItem listViewItem = viewsListView.Items.Add(item.i(), viewImageIndex);
                    listViewItem.Tag = item;
                }
            }
        }

        /// <summary>
        /// SelectedIndexChanged also fires when the selection is cleared; with nothing selected the
        /// grid keeps its rows.
        /// </summary>
        private void OnViewSelectedIndexChanged(object sender, EventArgs e)
        {
            if (viewsListView.SelectedItems.Count <= 0)
            {
                return;
            }

            viewColumnsLoadingLabel.Visible = false;
            viewColumnsErrorLabel.Visible = false;
            viewColumnsGrid.Rows.Clear();
            ListViewItem listViewItem = viewsListView.SelectedItems[0];
            if (!(listViewItem.Tag is ViewInfo view))
            {
                return;
            }

            if (viewColumnQuery != null)
            {
                AbortViewColumnsThread();
                // Same choice as ShowTableColumns: a null d() starts a worker, otherwise d() is
                // shown at once.
                if (view.d() == null)
                {
                    viewColumnsErrorLabel.Text = string.Format(GetResources().GetString(ViewColumnsLoadErrorKey), view.i());
                    viewColumnsThread = new Thread(LoadViewColumns);
                    viewColumnsThread.Start(view);
                }
                else
                {
                    try
                    {
                        Invoke(new EventHandler(FillViewColumnsGrid), new object[1] { view.d() });
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors LoadTableColumns for views: same label toggling, the same failure rule of a
        /// non-empty X() or zero items in n(), and the same abort handling, with e() receiving the
        /// result list.
        /// </summary>
        private void LoadViewColumns(object state)
        {
            ViewInfo view = (ViewInfo)state;
            if (view.d() == null)
            {
                bool flag = false;
                try
                {
                    CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                    object[] array = new object[2];
                    array[0] = viewColumnsLoadingLabel;
                    array[1] = true;
                    Invoke(handler, array);
                }
                catch
                {
                }

                try
                {
                    LoadRequest<ViewInfo, ColumnInfo> request = new LoadRequest<ViewInfo, ColumnInfo>(view);
                    viewColumnQuery.Invoke(request);
                    if (!string.IsNullOrEmpty(request.X()) || request.n().Count == 0)
                    {
                        flag = true;
                    }
                    else
                    {
                        view.e(request.n());
                    }
                }
                catch (ThreadAbortException)
                {
                    // aborted by a newer selection
                }
                catch
                {
                    flag = true;
                }
                finally
                {
                    try
                    {
                        CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                        object[] array = new object[2];
                        array[0] = viewColumnsLoadingLabel;
                        array[1] = false;
                        Invoke(handler, array);
                    }
                    catch
                    {
                    }

                    if (flag)
                    {
                        try
                        {
                            CatalogBrowserControl.SetControlVisibleHandler handler = SetControlVisible;
                            object[] array = new object[2];
                            array[0] = viewColumnsErrorLabel;
                            array[1] = true;
                            Invoke(handler, array);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // d() is read again after the query, so the grid is filled only when it is non-null by
            // now.
            if (view.d() != null)
            {
                try
                {
                    Invoke(new EventHandler(FillViewColumnsGrid), new object[1] { view.d() });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same as FillTableColumnsGrid but for the view grid; the argument must be an
        /// IList&lt;ColumnInfo&gt;.
        /// </summary>
        private void FillViewColumnsGrid(object columns, EventArgs e)
        {
            lock (viewColumnsGrid)
            {
                viewColumnsGrid.Rows.Clear();
                foreach (ColumnInfo item in (IList<ColumnInfo>)columns)
                {
                    int index = viewColumnsGrid.Rows.Add();
                    DataGridViewRow dataGridViewRow = viewColumnsGrid.Rows[index];
                    dataGridViewRow.Cells[nameCellIndex].Value = item.O();
                    dataGridViewRow.Cells[typeCellIndex].Value = item.S();
                    dataGridViewRow.Cells[sizeCellIndex].Value = item.n();
                    dataGridViewRow.Cells[keyCellIndex].Value = item.l();
                    dataGridViewRow.Cells[readOnlyCellIndex].Value = item.R();
                    dataGridViewRow.Cells[descCellIndex].Value = item.y();
                }
            }
        }

        private void AbortViewColumnsThread()
        {
            if (viewColumnsThread != null && viewColumnsThread.IsAlive)
            {
                try
                {
                    viewColumnsThread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs the runner with a null target; only when the request's V() is non-null and its V()
        /// returns true is the views cache cleared and the list reloaded.
        /// </summary>
        private void OnDefineViewClick(object sender, EventArgs e)
        {
            if (tableDefinitionRunner != null)
            {
                DefinitionRequest<CatalogNode, DefinitionResult> request = new DefinitionRequest<CatalogNode, DefinitionResult>(null);
                tableDefinitionRunner.Invoke(request);
                if (request.V() != null && request.V().V())
                {
                    viewsTabPage.Tag = null;
                    EnsureViewsLoaded();
                }
            }
        }

        /// <summary>
        /// The tables tab page is both the lock object and the cache marker. ReloadTables only
        /// starts the worker before the Tag is set, so the lock covers just the setup, and a load
        /// that later fails still counts as cached until a refresh or define clears the Tag.
        /// </summary>
        private void EnsureTablesLoaded()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(tablesTabPage, ref lockTaken);
                if (tablesTabPage.Tag == null)
                {
                    ReloadTables();
                    tablesTabPage.Tag = "Cached";
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(tablesTabPage);
                }
            }
        }

        /// <summary>
        /// Same caching as EnsureTablesLoaded; here ReloadViews does the whole query inside the
        /// lock.
        /// </summary>
        private void EnsureViewsLoaded()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(viewsTabPage, ref lockTaken);
                if (viewsTabPage.Tag == null)
                {
                    ReloadViews();
                    viewsTabPage.Tag = "Cached";
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(viewsTabPage);
                }
            }
        }

        /// <summary>
        /// Builds the tables tab only; the views tab page is built here but added in OnLoad. Grid
        /// column order must match the cell index fields, and the order of Images.Add must match
        /// the image index fields. Both refresh buttons start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tablesTabPage = new System.Windows.Forms.TabPage();
            this.tablesSplitContainer = new System.Windows.Forms.SplitContainer();
            this.tablesButtonPanel = new System.Windows.Forms.Panel();
            this.tablesLoadingLabel = new System.Windows.Forms.Label();
            this.tablesLoadFailedLabel = new System.Windows.Forms.Label();
            this.defineTableButton = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.refreshTablesButton = new System.Windows.Forms.Button();
            this.tablesTreeView = new System.Windows.Forms.TreeView();
            this.tablesContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.defineTableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableColumnsLoadingLabel = new System.Windows.Forms.Label();
            this.tableColumnsErrorLabel = new System.Windows.Forms.Label();
            this.tableColumnsGrid = new System.Windows.Forms.DataGridView();
            this.tableNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableReadOnlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewsTabPage = new System.Windows.Forms.TabPage();
            this.viewsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.viewsButtonPanel = new System.Windows.Forms.Panel();
            this.defineViewButton = new System.Windows.Forms.Button();
            this.refreshViewsButton = new System.Windows.Forms.Button();
            this.viewsListView = new System.Windows.Forms.ListView();
            this.viewColumnsLoadingLabel = new System.Windows.Forms.Label();
            this.viewColumnsErrorLabel = new System.Windows.Forms.Label();
            this.viewColumnsGrid = new System.Windows.Forms.DataGridView();
            this.viewNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewReadOnlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabControl.SuspendLayout();
            this.tablesTabPage.SuspendLayout();
            this.tablesSplitContainer.Panel1.SuspendLayout();
            this.tablesSplitContainer.Panel2.SuspendLayout();
            this.tablesSplitContainer.SuspendLayout();
            this.tablesButtonPanel.SuspendLayout();
            this.tablesContextMenu.SuspendLayout();
            this.viewsTabPage.SuspendLayout();
            this.viewsSplitContainer.Panel1.SuspendLayout();
            this.viewsSplitContainer.Panel2.SuspendLayout();
            this.viewsSplitContainer.SuspendLayout();
            this.viewsButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tablesTabPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "Lo";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(629, 417);
            this.tabControl.TabIndex = 0;
            // 
            // tablesTabPage
            // 
            this.tablesTabPage.Controls.Add(this.tablesSplitContainer);
            this.tablesTabPage.Location = new System.Drawing.Point(4, 22);
            this.tablesTabPage.Name = "LB";
            this.tablesTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.tablesTabPage.Size = new System.Drawing.Size(621, 391);
            this.tablesTabPage.TabIndex = 0;
            this.tablesTabPage.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tabTable.text");
            this.tablesTabPage.UseVisualStyleBackColor = true;
            // 
            // tablesSplitContainer
            // 
            this.tablesSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablesSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.tablesSplitContainer.Location = new System.Drawing.Point(3, 3);
            this.tablesSplitContainer.Name = "LV";
            // 
            // tablesSplitContainer.Panel1
            // 
            this.tablesSplitContainer.Panel1.Controls.Add(this.tablesLoadingLabel);
            this.tablesSplitContainer.Panel1.Controls.Add(this.tablesLoadFailedLabel);
            this.tablesSplitContainer.Panel1.Controls.Add(this.tablesButtonPanel);
            this.tablesSplitContainer.Panel1.Controls.Add(this.tablesTreeView);
            this.tablesSplitContainer.Panel1MinSize = 120;
            // 
            // tablesSplitContainer.Panel2
            // 
            this.tablesSplitContainer.Panel2.Controls.Add(this.tableColumnsLoadingLabel);
            this.tablesSplitContainer.Panel2.Controls.Add(this.tableColumnsErrorLabel);
            this.tablesSplitContainer.Panel2.Controls.Add(this.tableColumnsGrid);
            this.tablesSplitContainer.Size = new System.Drawing.Size(615, 385);
            this.tablesSplitContainer.SplitterDistance = 190;
            this.tablesSplitContainer.TabIndex = 4;
            // 
            // tablesButtonPanel
            // 
            this.tablesButtonPanel.Controls.Add(this.defineTableButton);
            this.tablesButtonPanel.Controls.Add(this.refreshTablesButton);
            this.tablesButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tablesButtonPanel.Location = new System.Drawing.Point(0, 359);
            this.tablesButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tablesButtonPanel.Name = "kE";
            this.tablesButtonPanel.Size = new System.Drawing.Size(190, 26);
            this.tablesButtonPanel.TabIndex = 1;
            // 
            // tablesLoadingLabel
            // 
            this.tablesLoadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablesLoadingLabel.Location = new System.Drawing.Point(15, 147);
            this.tablesLoadingLabel.Name = "kA";
            this.tablesLoadingLabel.Size = new System.Drawing.Size(150, 17);
            this.tablesLoadingLabel.TabIndex = 2;
            this.tablesLoadingLabel.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableLoading.text");
            this.tablesLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tablesLoadingLabel.Visible = false;
            // 
            // tablesLoadFailedLabel
            // 
            this.tablesLoadFailedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablesLoadFailedLabel.Location = new System.Drawing.Point(10, 147);
            this.tablesLoadFailedLabel.Name = "kU";
            this.tablesLoadFailedLabel.Size = new System.Drawing.Size(150, 40);
            this.tablesLoadFailedLabel.TabIndex = 2;
            this.tablesLoadFailedLabel.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableLoadFailed.text");
            this.tablesLoadFailedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tablesLoadFailedLabel.Visible = false;
            // 
            // defineTableButton
            // 
            this.defineTableButton.AutoSize = true;
            this.defineTableButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.defineTableButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.defineTableButton.ImageIndex = 4;
            this.defineTableButton.ImageList = this.imageList;
            this.defineTableButton.Location = new System.Drawing.Point(0, 3);
            this.defineTableButton.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.defineTableButton.Name = "LS";
            this.defineTableButton.MaximumSize = new System.Drawing.Size(150, 24);
            this.defineTableButton.TabIndex = 0;
            this.defineTableButton.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("defineNewTable.text");
            this.defineTableButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.defineTableButton.UseVisualStyleBackColor = true;
            // 
            // imageList
            // 
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_catalog.png"));
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_schema.png"));
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_table.png"));
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_view.png"));
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_add_table.png"));
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_add_view.png"));
            this.imageList.Images.Add((System.Drawing.Bitmap)global::ProviderMetadata.CatalogBrowserControl.GetResources().GetObject("odbc_dsn_refresh.png"));
            // 
            // refreshTablesButton
            // 
            this.refreshTablesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.refreshTablesButton.ImageIndex = 6;
            this.refreshTablesButton.ImageList = this.imageList;
            this.refreshTablesButton.Location = new System.Drawing.Point(166, 3);
            this.refreshTablesButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.refreshTablesButton.Name = "LP";
            this.refreshTablesButton.Size = new System.Drawing.Size(24, 24);
            this.refreshTablesButton.TabIndex = 1;
            this.refreshTablesButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.refreshTablesButton.UseVisualStyleBackColor = true;
            this.refreshTablesButton.Visible = false;
            // 
            // tablesTreeView
            // 
            this.tablesTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablesTreeView.ContextMenuStrip = this.tablesContextMenu;
            this.tablesTreeView.HideSelection = false;
            this.tablesTreeView.ImageIndex = 0;
            this.tablesTreeView.ImageList = this.imageList;
            this.tablesTreeView.Location = new System.Drawing.Point(0, 0);
            this.tablesTreeView.Margin = new System.Windows.Forms.Padding(0);
            this.tablesTreeView.Name = "Ln";
            this.tablesTreeView.SelectedImageIndex = 0;
            this.tablesTreeView.ShowLines = false;
            this.tablesTreeView.Size = new System.Drawing.Size(190, 359);
            this.tablesTreeView.TabIndex = 0;
            // 
            // tablesContextMenu
            // 
            this.tablesContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
    this.defineTableMenuItem
            });
            this.tablesContextMenu.Name = "kL";
            this.tablesContextMenu.Size = new System.Drawing.Size(166, 26);
            // 
            // defineTableMenuItem
            // 
            this.defineTableMenuItem.Name = "menuBtCreateTable";
            this.defineTableMenuItem.Size = new System.Drawing.Size(165, 22);
            this.defineTableMenuItem.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("defineNewTable.text");
            // 
            // tableColumnsLoadingLabel
            // 
            this.tableColumnsLoadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableColumnsLoadingLabel.Location = new System.Drawing.Point(132, 147);
            this.tableColumnsLoadingLabel.Name = "kr";
            this.tableColumnsLoadingLabel.Size = new System.Drawing.Size(185, 17);
            this.tableColumnsLoadingLabel.TabIndex = 1;
            this.tableColumnsLoadingLabel.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableColumnsLoading.text");
            this.tableColumnsLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tableColumnsLoadingLabel.Visible = false;
            // 
            // tableColumnsErrorLabel
            // 
            this.tableColumnsErrorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableColumnsErrorLabel.Location = new System.Drawing.Point(132, 147);
            this.tableColumnsErrorLabel.Name = "ko";
            this.tableColumnsErrorLabel.Size = new System.Drawing.Size(185, 25);
            this.tableColumnsErrorLabel.TabIndex = 1;
            this.tableColumnsErrorLabel.Text = "";
            this.tableColumnsErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tableColumnsErrorLabel.Visible = false;
            // 
            // tableColumnsGrid
            // 
            this.tableColumnsGrid.AllowUserToAddRows = false;
            this.tableColumnsGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.tableColumnsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.tableColumnsGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tableColumnsGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.tableColumnsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tableColumnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]
            {
    this.tableNameColumn,
    this.tableTypeColumn,
    this.tableSizeColumn,
    this.tableKeyColumn,
    this.tableReadOnlyColumn,
    this.tableDescColumn
            });
            this.tableColumnsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableColumnsGrid.GridColor = System.Drawing.SystemColors.Control;
            this.tableColumnsGrid.Location = new System.Drawing.Point(0, 0);
            this.tableColumnsGrid.MultiSelect = false;
            this.tableColumnsGrid.Name = "Lw";
            this.tableColumnsGrid.ReadOnly = true;
            this.tableColumnsGrid.RowHeadersVisible = false;
            this.tableColumnsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.tableColumnsGrid.Size = new System.Drawing.Size(421, 385);
            this.tableColumnsGrid.TabIndex = 0;
            // 
            // tableNameColumn
            // 
            this.tableNameColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableGridColumnName.text");
            this.tableNameColumn.Name = "tableNameColumn";
            this.tableNameColumn.ReadOnly = true;
            this.tableNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tableTypeColumn
            // 
            this.tableTypeColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableGridColumnType.text");
            this.tableTypeColumn.Name = "tableTypeColumn";
            this.tableTypeColumn.ReadOnly = true;
            this.tableTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableTypeColumn.Width = 65;
            // 
            // tableSizeColumn
            // 
            this.tableSizeColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableGridColumnSize.text");
            this.tableSizeColumn.Name = "tableSizeColumn";
            this.tableSizeColumn.ReadOnly = true;
            this.tableSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableSizeColumn.Width = 40;
            // 
            // tableKeyColumn
            // 
            this.tableKeyColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableGridColumnKey.text");
            this.tableKeyColumn.Name = "tableKeyColumn";
            this.tableKeyColumn.ReadOnly = true;
            this.tableKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableKeyColumn.Width = 40;
            // 
            // tableReadOnlyColumn
            // 
            this.tableReadOnlyColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableGridColumnReadOnly.text");
            this.tableReadOnlyColumn.Name = "tableReadonlyColumn";
            this.tableReadOnlyColumn.ReadOnly = true;
            this.tableReadOnlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableReadOnlyColumn.Width = 65;
            // 
            // tableDescColumn
            // 
            this.tableDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.tableDescColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tableGridColumnDesc.text");
            this.tableDescColumn.Name = "tableDescColumn";
            this.tableDescColumn.ReadOnly = true;
            this.tableDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // viewsTabPage
            // 
            this.viewsTabPage.Controls.Add(this.viewsSplitContainer);
            this.viewsTabPage.Location = new System.Drawing.Point(4, 22);
            this.viewsTabPage.Name = "LQ";
            this.viewsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.viewsTabPage.Size = new System.Drawing.Size(621, 391);
            this.viewsTabPage.TabIndex = 1;
            this.viewsTabPage.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("tabUDV.text");
            this.viewsTabPage.UseVisualStyleBackColor = true;
            // 
            // viewsSplitContainer
            // 
            this.viewsSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewsSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.viewsSplitContainer.Location = new System.Drawing.Point(3, 3);
            this.viewsSplitContainer.Name = "Lm";
            // 
            // viewsSplitContainer.Panel1
            // 
            this.viewsSplitContainer.Panel1.Controls.Add(this.viewsButtonPanel);
            this.viewsSplitContainer.Panel1.Controls.Add(this.viewsListView);
            this.viewsSplitContainer.Panel1MinSize = 120;
            // 
            // viewsSplitContainer.Panel2
            // 
            this.viewsSplitContainer.Panel2.Controls.Add(this.viewColumnsLoadingLabel);
            this.viewsSplitContainer.Panel2.Controls.Add(this.viewColumnsErrorLabel);
            this.viewsSplitContainer.Panel2.Controls.Add(this.viewColumnsGrid);
            this.viewsSplitContainer.Size = new System.Drawing.Size(615, 385);
            this.viewsSplitContainer.SplitterDistance = 190;
            this.viewsSplitContainer.TabIndex = 5;
            // 
            // viewsButtonPanel
            // 
            this.viewsButtonPanel.Controls.Add(this.defineViewButton);
            this.viewsButtonPanel.Controls.Add(this.refreshViewsButton);
            this.viewsButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.viewsButtonPanel.Location = new System.Drawing.Point(0, 359);
            this.viewsButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.viewsButtonPanel.Name = "kB";
            this.viewsButtonPanel.Size = new System.Drawing.Size(190, 26);
            this.viewsButtonPanel.TabIndex = 1;
            // 
            // defineViewButton
            // 
            this.defineViewButton.AutoSize = true;
            this.defineViewButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.defineViewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.defineViewButton.ImageIndex = 5;
            this.defineViewButton.ImageList = this.imageList;
            this.defineViewButton.Location = new System.Drawing.Point(0, 3);
            this.defineViewButton.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.defineViewButton.Name = "kn";
            this.defineViewButton.MaximumSize = new System.Drawing.Size(150, 24);
            this.defineViewButton.TabIndex = 0;
            this.defineViewButton.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("defineNewView.text");
            this.defineViewButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.defineViewButton.UseVisualStyleBackColor = true;
            // 
            // refreshViewsButton
            // 
            this.refreshViewsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.refreshViewsButton.ImageIndex = 6;
            this.refreshViewsButton.ImageList = this.imageList;
            this.refreshViewsButton.Location = new System.Drawing.Point(166, 3);
            this.refreshViewsButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.refreshViewsButton.Name = "kQ";
            this.refreshViewsButton.Size = new System.Drawing.Size(24, 24);
            this.refreshViewsButton.TabIndex = 1;
            this.refreshViewsButton.UseVisualStyleBackColor = true;
            this.refreshViewsButton.Visible = false;
            // 
            // viewsListView
            // 
            this.viewsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.viewsListView.FullRowSelect = true;
            this.viewsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.viewsListView.HideSelection = false;
            this.viewsListView.Location = new System.Drawing.Point(0, 0);
            this.viewsListView.Margin = new System.Windows.Forms.Padding(0);
            this.viewsListView.MultiSelect = false;
            this.viewsListView.Name = "Ld";
            this.viewsListView.Size = new System.Drawing.Size(190, 359);
            this.viewsListView.SmallImageList = this.imageList;
            this.viewsListView.TabIndex = 0;
            this.viewsListView.UseCompatibleStateImageBehavior = false;
            this.viewsListView.View = System.Windows.Forms.View.List;
            // 
            // viewColumnsLoadingLabel
            // 
            this.viewColumnsLoadingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.viewColumnsLoadingLabel.Location = new System.Drawing.Point(132, 147);
            this.viewColumnsLoadingLabel.Name = "kS";
            this.viewColumnsLoadingLabel.Size = new System.Drawing.Size(185, 17);
            this.viewColumnsLoadingLabel.TabIndex = 1;
            this.viewColumnsLoadingLabel.Text = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvColumnsLoading.text");
            this.viewColumnsLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.viewColumnsLoadingLabel.Visible = false;
            // 
            // viewColumnsErrorLabel
            // 
            this.viewColumnsErrorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.viewColumnsErrorLabel.Location = new System.Drawing.Point(132, 147);
            this.viewColumnsErrorLabel.Name = "kw";
            this.viewColumnsErrorLabel.Size = new System.Drawing.Size(185, 17);
            this.viewColumnsErrorLabel.TabIndex = 1;
            this.viewColumnsErrorLabel.Text = "";
            this.viewColumnsErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.viewColumnsErrorLabel.Visible = false;
            // 
            // viewColumnsGrid
            // 
            this.viewColumnsGrid.AllowUserToAddRows = false;
            this.viewColumnsGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.viewColumnsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.viewColumnsGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.viewColumnsGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.viewColumnsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.viewColumnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]
            {
    this.viewNameColumn,
    this.viewTypeColumn,
    this.viewSizeColumn,
    this.viewKeyColumn,
    this.viewReadOnlyColumn,
    this.viewDescColumn
            });
            this.viewColumnsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewColumnsGrid.GridColor = System.Drawing.SystemColors.Control;
            this.viewColumnsGrid.Location = new System.Drawing.Point(0, 0);
            this.viewColumnsGrid.MultiSelect = false;
            this.viewColumnsGrid.Name = "Li";
            this.viewColumnsGrid.ReadOnly = true;
            this.viewColumnsGrid.RowHeadersVisible = false;
            this.viewColumnsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.viewColumnsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.viewColumnsGrid.Size = new System.Drawing.Size(421, 385);
            this.viewColumnsGrid.TabIndex = 0;
            // 
            // viewNameColumn
            // 
            this.viewNameColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvGridColumnName.text");
            this.viewNameColumn.Name = "viewNameColunm";
            this.viewNameColumn.ReadOnly = true;
            this.viewNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // viewTypeColumn
            // 
            this.viewTypeColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvGridColumnType.text");
            this.viewTypeColumn.Name = "viewTypeColumn";
            this.viewTypeColumn.ReadOnly = true;
            this.viewTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewTypeColumn.Width = 65;
            // 
            // viewSizeColumn
            // 
            this.viewSizeColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvGridColumnSize.text");
            this.viewSizeColumn.Name = "viewSizeColumn";
            this.viewSizeColumn.ReadOnly = true;
            this.viewSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewSizeColumn.Width = 40;
            // 
            // viewKeyColumn
            // 
            this.viewKeyColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvGridColumnKey.text");
            this.viewKeyColumn.Name = "viewKeyColumn";
            this.viewKeyColumn.ReadOnly = true;
            this.viewKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewKeyColumn.Width = 40;
            // 
            // viewReadOnlyColumn
            // 
            this.viewReadOnlyColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvGridColumnReadOnly.text");
            this.viewReadOnlyColumn.Name = "viewReadonlyColumn";
            this.viewReadOnlyColumn.ReadOnly = true;
            this.viewReadOnlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewReadOnlyColumn.Width = 65;
            // 
            // viewDescColumn
            // 
            this.viewDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.viewDescColumn.HeaderText = global::ProviderMetadata.CatalogBrowserControl.GetResources().GetString("udvGridColumnDesc.text");
            this.viewDescColumn.Name = "viewDescColumn";
            this.viewDescColumn.ReadOnly = true;
            this.viewDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CatalogBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "iVg";
            this.Size = new System.Drawing.Size(629, 417);
            this.tabControl.ResumeLayout(false);
            this.tablesTabPage.ResumeLayout(false);
            this.tablesSplitContainer.Panel1.ResumeLayout(false);
            this.tablesSplitContainer.Panel2.ResumeLayout(false);
            this.tablesSplitContainer.ResumeLayout(false);
            this.tablesButtonPanel.ResumeLayout(false);
            this.tablesContextMenu.ResumeLayout(false);
            this.viewsTabPage.ResumeLayout(false);
            this.viewsSplitContainer.Panel1.ResumeLayout(false);
            this.viewsSplitContainer.Panel2.ResumeLayout(false);
            this.viewsSplitContainer.ResumeLayout(false);
            this.viewsButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
