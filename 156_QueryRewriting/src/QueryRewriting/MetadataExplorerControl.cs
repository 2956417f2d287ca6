/*
 * Browses database metadata in a Windows Forms user control with two tabs. The first shows a tree
 * of catalogs, schemas and tables beside a detail grid and a query sub-tab; the second lists views
 * and their columns. The control fetches nothing itself: every load or action raises one of eight
 * private events that the host subscribes to through the Add methods, passing request objects the
 * handler fills with results or an error. Slow requests run on worker threads kept in five fields,
 * and each new request of a kind first aborts the previous thread of that kind. Results reach the
 * controls through Invoke, and each tab's Tag marks whether its content has already been loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace QueryRewriting
{
    // ---------------------------------------------------------------
    //  EXPLORADOR DE METADATOS
    // ---------------------------------------------------------------
    internal sealed class MetadataExplorerControl : UserControl
    {
        // Events ----------------------------------------------------
        private event LoadTreeHandler LoadTreeRequested;
        /// <summary>
        /// These events are private, so the host can only subscribe through the matching Add
        /// method. Each one is checked for null before it is raised, or before the worker that
        /// raises it is started.
        /// </summary>
        private event LoadColumnsHandler LoadColumnsRequested;
        private event LoadViewsHandler LoadViewsRequested;
        private event LoadViewColumnsHandler LoadViewColumnsRequested;
        private event DefineViewHandler DefineViewRequested;
        private event DefineTableHandler DefineTableRequested;
        /// <summary>
        /// Raised on the tQuery worker thread. The handler fills the RequestArgs with either result
        /// rows or an error string.
        /// </summary>
        private event RunQueryHandler RunQueryRequested;
        /// <summary>
        /// The only event with a return value. The returned script text goes straight into the
        /// query text box, and it is raised on the tScript worker thread.
        /// </summary>
        private event GenerateScriptHandler GenerateScriptRequested;

        /// <summary>
        /// Subscriptions add up, so adding the same handler twice makes it run twice per raise.
        /// LoadTree, LoadColumns, RunQuery, GenerateScript and LoadViewColumns handlers are called
        /// on worker threads. LoadViews, DefineTable and DefineView handlers are called on the UI
        /// thread.
        /// </summary>
        public void AddLoadTreeRequested(LoadTreeHandler handler)
        {
            LoadTreeRequested += handler;
        }

        public void AddLoadColumnsRequested(LoadColumnsHandler handler)
        {
            LoadColumnsRequested += handler;
        }

        public void AddLoadViewsRequested(LoadViewsHandler handler)
        {
            LoadViewsRequested += handler;
        }

        public void AddLoadViewColumnsRequested(LoadViewColumnsHandler handler)
        {
            LoadViewColumnsRequested += handler;
        }

        public void AddDefineViewRequested(DefineViewHandler handler)
        {
            DefineViewRequested += handler;
        }

        public void AddDefineTableRequested(DefineTableHandler handler)
        {
            DefineTableRequested += handler;
        }

        public void AddRunQueryRequested(RunQueryHandler handler)
        {
            RunQueryRequested += handler;
        }

        public void AddGenerateScriptRequested(GenerateScriptHandler handler)
        {
            GenerateScriptRequested += handler;
        }

        // Inner Types -----------------------------------------------
        public sealed class ExplorerCapabilities
        {
            /// <summary>
            /// Read by RefreshCatalogTree on each tree reload. It shows or hides the create-table
            /// button, its context menu item and the button panel.
            /// </summary>
            public bool SupportsTables = false;
            /// <summary>
            /// Read by LoadViewList on each view reload. It shows or hides the create-view button
            /// and the views button panel.
            /// </summary>
            public bool SupportsViews  = false;
            /// <summary>
            /// Read only in OnLoad. Changing it after the control has loaded neither adds nor
            /// removes the views tab.
            /// </summary>
            public bool ShowViewsTab   = true;

            public ExplorerCapabilities() { }
        }

        /// <summary>
        /// These delegates let worker threads set a control's visibility or text, or read its text,
        /// by handing the work to the UI thread through Invoke.
        /// </summary>
        private delegate void ControlVisibilitySetter(Control ctrl, bool visible);

        private delegate void ControlTextSetter(Control ctrl, string text);

        private delegate string ControlTextGetter(Control ctrl);

        // Fields ------------------------------------------------------
        private readonly ExplorerCapabilities config = new ExplorerCapabilities();

        // Indices of images in imageList1
        private const int IMG_CATALOG      = 0;
        /// <summary>
        /// These indices follow the order in which InitializeComponent adds the eight bitmaps to
        /// imageList1. Reordering either side swaps icons on tree nodes, list items and buttons.
        /// </summary>
        private const int IMG_SCHEMA       = 1;
        private const int IMG_TABLE        = 2;
        private const int IMG_VIEW         = 3;
        private const int IMG_ADD_TABLE    = 4;
        private const int IMG_ADD_VIEW     = 5;
        private const int IMG_REFRESH      = 6;
        /// <summary>
        /// Used only as the stretched background image of the execute button.
        /// </summary>
        private const int IMG_BG           = 7;

        // Column indices: top grid
        private const int COL_CAT_NAME     = 0;
        /// <summary>
        /// Cell positions in the catalog/schema listing. They must follow the order of the five CSN
        /// columns that FillCatalogGrid and FillSchemaGrid install before rows are built.
        /// </summary>
        private const int COL_SCH_NAME     = 1;
        private const int COL_TBL_NAME     = 2;
        private const int COL_TBL_TYPE     = 3;
        private const int COL_TBL_DESC     = 4;

        // Column indices: table columns
        private const int COL_C_NAME       = 0;
        /// <summary>
        /// Shared by two grids: the six table-column columns in dataGridTables and the six view
        /// columns in dataGridUDV. Both sets are declared in this order.
        /// </summary>
        private const int COL_C_TYPE       = 1;
        private const int COL_C_SIZE       = 2;
        private const int COL_C_KEY        = 3;
        private const int COL_C_READONLY   = 4;
        private const int COL_C_DESC       = 5;

        private IContainer   components = null;
        /// <summary>
        /// Static, so every instance of the control shares one ResourceManager, created on first
        /// use by GetResources.
        /// </summary>
        private static ResourceManager resources;

        private TabControl tabControl1;
        private TabPage tabTables;
        private TabPage tabUDV;
        private TreeView treeCatalog;
        private Button btCreateTable;
        private DataGridView dataGridTables;
        private DataGridView dataGridData;
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btRefresh;
        private SplitContainer splitContainer2;
        private DataGridView dataGridUDV;
        private ListView listViewDataView;
        private TabControl tabDataView;
        private TabPage tabTablesData;
        private TabPage tabQueryData;
        private ImageList imageList1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuBtCreateTable;
        private DataGridViewTextBoxColumn CSNCatalogNameColumn;
        private DataGridViewTextBoxColumn CSNSchemaNameColumn;
        private DataGridViewTextBoxColumn CSNTableNameColumn;
        private DataGridViewTextBoxColumn CSNTableTypeColumn;
        private DataGridViewTextBoxColumn CSNDescColumn;
        private DataGridViewTextBoxColumn tableNameColumn;
        private DataGridViewTextBoxColumn tableTypeColumn;
        private DataGridViewTextBoxColumn tableSizeColumn;
        private DataGridViewTextBoxColumn tableKeyColumn;
        private DataGridViewTextBoxColumn tableReadonlyColumn;
        private DataGridViewTextBoxColumn tableDescColumn;
        private Panel panel1;
        private Label dlMetadados;
        private Label lbLoadTableInfo;
        private Label lbLoadingColumns;
        private Label lbFailedLoadColumns;
        private Label lbLoadingData;
        private Label lbFailedLoadData;
        private Panel panel2;
        private Button btRefreshViews;
        private Button btCreateView;
        private Label lbLoadingUDVColumns;
        private Label lbFailedLoadUDVColumns;
        private DataGridViewTextBoxColumn viewNameColumn;
        private DataGridViewTextBoxColumn viewTypeColumn;
        private DataGridViewTextBoxColumn viewSizeColumn;
        private DataGridViewTextBoxColumn viewKeyColumn;
        private DataGridViewTextBoxColumn viewReadonlyColumn;
        private DataGridViewTextBoxColumn viewDescColumn;
        private SplitContainer splitContainer3;
        private TextBox tbSQLCommand;
        private ComboBox cmLimit;
        private Label lbLimit;
        private Button btExec;

        /// <summary>
        /// Each field holds the latest worker for one kind of request: tree, detail grid, query,
        /// view columns, script. StopThread can abort the old worker before a replacement is
        /// stored.
        /// </summary>
        private Thread tTables, tColumns, tQuery, tViewDef, tScript;
        // ------------------------------------------------------------

        public MetadataExplorerControl()
        {
            // InitializeEvents attaches handlers to controls that InitializeComponent creates, so
            // it must run second.
            InitializeComponent();
            InitializeEvents();
        }

        /// <summary>
        /// Returns the live settings object rather than a copy. Flag changes take effect on the
        /// next tree or view reload, except ShowViewsTab, which only OnLoad reads.
        /// </summary>
        public ExplorerCapabilities GetCapabilities()
        {
            return config;
        }

        private static ResourceManager GetResources()
        {
            // Created on the first call and reused after that. The base name has to match the
            // embedded resource, or every GetString and GetObject lookup fails.
            if (resources == null)
                resources = new ResourceManager("MetadataExplorerControl", typeof(MetadataExplorerControl).Assembly);

            return resources;
        }

        /// <summary>
        /// Clearing both markers does not reload anything by itself. It makes the next
        /// RefreshActiveTab call, from OnEnter or a tab switch, load the active tab again.
        /// </summary>
        public void ClearTabTags()
        {
            tabTables.Tag = null;
            tabUDV.Tag    = null;
        }

        /// <summary>
        /// InitializeComponent only adds tabTables to tabControl1. The views tab appears only when
        /// added here, and it then takes index 1, which RefreshActiveTab maps to the view list.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Ajuste de pestañas UDV según configuración
            if (config.ShowViewsTab)
                tabControl1.TabPages.Add(tabUDV);

            base.OnLoad(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            // Runs on every focus entry, but because of the Tag markers only the first entry, or
            // one after a reset, actually reloads.
            RefreshActiveTab();
            base.OnEnter(e);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns imageList1 and contextMenuStrip1, which were created with it. Child
            // controls in Controls are disposed by the base class.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeEvents()
        {
            // The toolbar button and the context menu item share createTableButton_Click, so both
            // act on the tree's selected node.
            contextMenuStrip1.Opening        += ContextMenuStrip1_Opening;
            treeCatalog.NodeMouseClick       += treeCatalog_NodeMouseClick;
            treeCatalog.AfterSelect          += treeCatalog_AfterSelect;
            btCreateTable.Click              += createTableButton_Click;
            btRefresh.Click                  += btRefresh_Click;
            menuBtCreateTable.Click          += createTableButton_Click;
            listViewDataView.SelectedIndexChanged += listViewDataView_SelectedIndexChanged;
            btCreateView.Click               += createViewButton_Click;
            btRefreshViews.Click             += btRefreshViews_Click;
            tabControl1.SelectedIndexChanged += tabControl_SelectedIndexChanged;
            // Switching between the metadata and query sub-tabs reloads the selected table's
            // content for the newly shown sub-tab.
            tabDataView.SelectedIndexChanged += OnDataViewChanged;
            btExec.Click                     += toolBt_Click;
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshActiveTab();
        }

        private void OnDataViewChanged(object sender, EventArgs e)
        {
            OnSubTabPageChanged();
        }

        private void RefreshActiveTab()
        {
            // Index 0 is always the tables tab. Index 1 exists only when OnLoad added the views
            // tab; any other index does nothing.
            int tabIndex = tabControl1.SelectedIndex;

            switch (tabIndex)
            {
                case 0:
                    // An empty tree clears the marker, so the tree is requested again. This
                    // includes an earlier load that returned nothing, and a load still running,
                    // which RefreshCatalogTree aborts and restarts.
                    if (treeCatalog.Nodes.Count == 0)
                        tabTables.Tag = null;
                    RefreshCatalogTable();
                    break;
                case 1:
                    RefreshListView();
                    break;
            }
        }

        /// <summary>
        /// Only table nodes have sub-tab content. Index 0 shows the table's column metadata; any
        /// other index generates a script into the query box.
        /// </summary>
        private void OnSubTabPageChanged()
        {
            TreeNode node = treeCatalog.SelectedNode;
            if (node != null && node.Tag is TableNode)
            {
                if (tabDataView.SelectedIndex == 0)
                    GetSelectedMetadata(node.Tag as TableNode);
                else
                    GetExecutedDataView(node.Tag as TableNode);
            }
        }

        /// <summary>
        /// Table nodes are routed by the active sub-tab. Catalog and schema nodes instead list
        /// their tables in the detail grid through a worker that hands the fill back to the UI
        /// thread.
        /// </summary>
        private void treeCatalog_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = treeCatalog.SelectedNode;
            if (node == null) return;

            EnableDisableButtons(node);

            if (node.Tag is TableNode)
            {
                if (tabDataView.SelectedIndex == 0)
                    GetSelectedMetadata(node.Tag as TableNode);
                else
                    GetExecutedDataView(node.Tag as TableNode);
            }
            else
            {
                // The loading label shown here is hidden again in the finally block of
                // CatalogSelected or SchemaSelected.
                lbFailedLoadColumns.Visible = false;
                lbLoadingColumns.Visible = true;
                dataGridTables.Rows.Clear();
                dataGridTables.Columns.Clear();
                dataGridTables.Update();
                tabTablesData.Update();
                // Aborts any column load still running for an earlier table, so its result cannot
                // arrive after the catalog or schema listing and replace it.
                StopThread(tColumns);

                if (node.Tag is CatalogNode)
                {
                    tColumns = new Thread(new ParameterizedThreadStart(CatalogSelected));
                    tColumns.Start(node);
                }
                else if (node.Tag is SchemaNode)
                {
                    tColumns = new Thread(new ParameterizedThreadStart(SchemaSelected));
                    tColumns.Start(node);
                }
            }
        }

        /// <summary>
        /// Table and schema nodes both carry a catalog and schema that createTableButton_Click can
        /// use. Catalog nodes and anything else disable the button.
        /// </summary>
        private void EnableDisableButtons(TreeNode node)
        {
            if (node.Tag is TableNode)
            {
                btCreateTable.Enabled = true;
            }
            else if (node.Tag is SchemaNode)
            {
                btCreateTable.Enabled = true;
            }
            else
            {
                btCreateTable.Enabled = false;
            }
        }

        /// <summary>
        /// Columns are cached on the TableNode. The first selection starts a worker to fetch them,
        /// and later selections render the cached list directly without raising the event.
        /// </summary>
        private void GetSelectedMetadata(TableNode meta)
        {
            lbLoadingColumns.Visible = false;
            lbFailedLoadColumns.Visible = false;
            dataGridTables.Rows.Clear();

            // With no subscriber nothing more happens, and the grid stays with its rows cleared.
            if (meta != null && LoadColumnsRequested != null)
            {
                StopThread(tColumns);

                if (meta.GetColumns() == null)
                {
                    // The failure text is formatted here on the UI thread with the table name as
                    // {0}. The worker then only has to toggle the label's visibility.
                    lbFailedLoadColumns.Text = String.Format(GetResources().GetString("tableColumnsLoadError.text"), meta.GetName());

                    tColumns = new Thread(new ParameterizedThreadStart(TableSelectedGetMetadata));
                    tColumns.Start(meta);
                }
                else
                {
                    try
                    {
                        // Called from the UI thread, Invoke runs ColumnsLoaded right away. For an
                        // EventHandler, the first array element arrives as sender, which is how
                        // the column list is passed.
                        Invoke(new EventHandler(ColumnsLoaded), new object[] { meta.GetColumns() });
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Script generation runs on its own worker, and starting a new one aborts the previous
        /// one. The script replaces whatever is in the query text box.
        /// </summary>
        private void GetExecutedDataView(TableNode meta)
        {
            if (meta != null)
            {
                StopThread(tScript);
                tScript = new Thread(new ParameterizedThreadStart(GenerateScript));
                tScript.Start(meta);
            }
        }

        private void GenerateScript(object obj)
        {
            TableNode table = obj as TableNode;

            if (obj != null && GenerateScriptRequested != null)
            {
                // The handler runs on the worker thread. Its string is passed as sender to
                // SetQueryText on the UI thread.
                string script = GenerateScriptRequested(table);
                try
                {
                    Invoke(new EventHandler(SetQueryText), new object[] { script });
                }
                catch
                {
                }
            }
        }

        // ---------------------------------------------------------
        // Query handlers
        // ---------------------------------------------------------

        private void toolBt_Click(object sender, EventArgs e)
        {
            // Previous results and status labels are cleared on every click, even when the SQL
            // text is blank and no query is started.
            lbLoadingData.Visible = false;
            lbFailedLoadData.Visible = false;
            dataGridData.Rows.Clear();
            dataGridData.Columns.Clear();

            if (!StringUtil2.IsNullOrBlank(tbSQLCommand.Text))
            {
                StopThread(tQuery);
                tQuery = new Thread(new ParameterizedThreadStart(ExecuteQuery));
                // The SQL text is read here on the UI thread and passed as the thread parameter,
                // so the worker never touches tbSQLCommand.
                tQuery.Start(tbSQLCommand.Text);
            }
        }

        private void ExecuteQuery(object obj)
        {
            string sql = obj.ToString();
            string limitText = null;
            try
            {
                // cmLimit belongs to the UI thread, so its text is read through Invoke. If Invoke
                // throws, limitText stays null.
                limitText = (string)Invoke(new ControlTextGetter(GetText), new object[] { cmLimit });
            }
            catch
            {
            }
            // The combo box offers 100, 200 and 500. If "500" is selected, the text "500" is
            // parsed, and 100 is passed as the second argument.
            int limit = StringUtil2.ParseInt(limitText, 100);

            // Checked again on the worker, because the subscriber could be absent even though the
            // click handler already tested the text.
            if (StringUtil2.IsNullOrBlank(sql) || RunQueryRequested == null)
                return;

            // The loading label stays visible for the whole synchronous call to the query handler
            // and is hidden right after it returns.
            ShowHideMethod(lbLoadingData, true);
            // The QueryResult carries the SQL and the row limit into the handler through the args,
            // and later receives the rows.
            QueryResult result = new QueryResult(sql, limit);
            RequestArgs<QueryResult, QueryError> args = new RequestArgs<QueryResult, QueryError>(result);
            RunQueryRequested(args);
            ShowHideMethod(lbLoadingData, false);

            // A non-blank error wins. Any results in the args are then ignored, and the data grid
            // stays empty.
            if (!StringUtil2.IsNullOrBlank(args.GetError()))
            {
                try
                {
                    // The localized failure message takes the handler's error string as {0}. The
                    // text is set through Invoke before the label is shown.
                    Invoke(new ControlTextSetter(SetText), new object[] { lbFailedLoadData, String.Format(GetResources().GetString("tableQueryDataLoadError.text"), args.GetError()) });
                }
                catch
                {
                }
                ShowHideMethod(lbFailedLoadData, true);
            }
            else
            {
                // Rows are copied into the same QueryResult that holds the column metadata, so
                // QueryExecuted reads everything from one object.
                result.SetRows(args.GetResults());
                try
                {
                    Invoke(new EventHandler(QueryExecuted), new object[] { result });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Does nothing for a null or finished thread. Any exception thrown by Abort is discarded,
        /// so callers can always go on to start a replacement.
        /// </summary>
        private void StopThread(Thread thread)
        {
            if (thread != null && thread.IsAlive)
            {
                try
                {
                    thread.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The worker only marshals the fill to the UI thread. The finally block hides the loading
        /// label even when Invoke throws.
        /// </summary>
        private void CatalogSelected(object node)
        {
            try
            {
                try
                {
                    Invoke(new EventHandler(FillCatalogGrid), new object[] { node });
                }
                catch
                {
                }
            }
            finally
            {
                ShowHideMethod(lbLoadingColumns, false);
            }
        }

        /// <summary>
        /// Same pattern as CatalogSelected, but it lists only the schema node's direct children.
        /// </summary>
        private void SchemaSelected(object node)
        {
            try
            {
                try
                {
                    Invoke(new EventHandler(FillSchemaGrid), new object[] { node });
                }
                catch
                {
                }
            }
            finally
            {
                ShowHideMethod(lbLoadingColumns, false);
            }
        }

        /// <summary>
        /// Errors are tracked so that the failure label is shown only for real failures. The
        /// label's text was prepared earlier by GetSelectedMetadata.
        /// </summary>
        private void TableSelectedGetMetadata(object obj)
        {
            TableNode table = (TableNode)obj;
            bool retError;

            if (table.GetColumns() == null)
            {
                retError = false;
                ShowHideMethod(lbLoadingColumns, true);

                try
                {
                    RequestArgs<TableNode, ColumnInfo> args = new RequestArgs<TableNode, ColumnInfo>(table);
                    LoadColumnsRequested(args);
                    // A handler error or an empty column list both count as failure. Nothing is
                    // cached, so selecting the table again retries the load.
                    if (!String.IsNullOrEmpty(args.GetError()) || args.GetResults().Count == 0)
                        retError = true;
                    else
                        table.SetColumns(args.GetResults());
                }
                catch (Exception ex)
                {
                    // ThreadAbortException comes from StopThread aborting this worker because of a
                    // newer selection, so it is not reported as a failure.
                    retError = !(ex is ThreadAbortException);
                }
                finally
                {
                    ShowHideMethod(lbLoadingColumns, false);
                    if (retError)
                    {
                        ShowHideMethod(lbFailedLoadColumns, true);
                    }
                }
            }

            // Reached both when columns were cached and when they were just fetched. After a
            // failure nothing is rendered, and the grid stays cleared.
            if (table.GetColumns() != null)
            {
                try
                {
                    Invoke(new EventHandler(ColumnsLoaded), new object[] { table.GetColumns() });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Worker threads use this to change label visibility. Exceptions from Invoke, for example
        /// when the control's handle does not exist, are dropped, and the label keeps its state.
        /// </summary>
        private void ShowHideMethod(Control ctrl, bool visible)
        {
            try
            {
                ControlVisibilitySetter setter = new ControlVisibilitySetter(ShowHide);
                Invoke(setter, new object[] { ctrl, visible });
            }
            catch
            {
            }
        }

        private void ShowHide(Control ctrl, bool visible)
        {
            ctrl.Visible = visible;
        }

        private void SetText(Control ctrl, string text)
        {
            ctrl.Text = text;
        }

        private string GetText(Control ctrl)
        {
            return ctrl.Text;
        }

        /// <summary>
        /// sender is the catalog TreeNode, passed as the first Invoke argument. Its tables,
        /// directly or one schema level down, are listed in the five-column layout.
        /// </summary>
        private void FillCatalogGrid(object sender, EventArgs e)
        {
            lock (dataGridTables)
            {
                dataGridTables.Rows.Clear();
                dataGridTables.Columns.Clear();
                // The column set must be swapped before rows are built, because CreateRow creates
                // cells from the grid's current columns.
                dataGridTables.Columns.AddRange(new DataGridViewTextBoxColumn[] {
                    this.CSNCatalogNameColumn,
                    this.CSNSchemaNameColumn,
                    this.CSNTableNameColumn,
                    this.CSNTableTypeColumn,
                    this.CSNDescColumn
                });

                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                // For example, a catalog holding schema S with tables A and B, plus table C
                // directly under it, produces rows A, B, C in that order.
                foreach (TreeNode node in ((TreeNode)sender).Nodes)
                {
                    if (node == null)
                    {
                        continue;
                    }
                    if (node.Tag is SchemaNode)
                    {
                        foreach (TreeNode item in node.Nodes)
                        {
                            // Every child of a schema node is cast to TableNode, matching how
                            // FillCatalogTree builds the tree.
                            rows.Add(CreateRow((TableNode)item.Tag));
                        }
                    }
                    else if (node.Tag is TableNode)
                    {
                        rows.Add(CreateRow((TableNode)node.Tag));
                    }
                }
                // Adding all rows in one AddRange call inserts the whole batch at once instead of
                // row by row.
                dataGridTables.Rows.AddRange(rows.ToArray());
            }
        }

        private void FillSchemaGrid(object sender, EventArgs e)
        {
            lock (dataGridTables)
            {
                dataGridTables.Rows.Clear();
                dataGridTables.Columns.Clear();
                dataGridTables.Columns.AddRange(new DataGridViewTextBoxColumn[] {
                    this.CSNCatalogNameColumn,
                    this.CSNSchemaNameColumn,
                    this.CSNTableNameColumn,
                    this.CSNTableTypeColumn,
                    this.CSNDescColumn
                });
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                foreach (TreeNode node in ((TreeNode)sender).Nodes)
                {
                    // Only the schema's direct children are listed, each cast as a TableNode.
                    rows.Add(CreateRow((TableNode)node.Tag));
                }
                dataGridTables.Rows.AddRange(rows.ToArray());
            }
        }

        /// <summary>
        /// sender is the IList of ColumnInfo passed through Invoke. The grid switches to the
        /// six-column layout before CreateRow builds cells from it.
        /// </summary>
        private void ColumnsLoaded(object sender, EventArgs e)
        {
            lock (dataGridTables)
            {
                dataGridTables.Rows.Clear();
                dataGridTables.Columns.Clear();
                dataGridTables.Columns.AddRange(new DataGridViewTextBoxColumn[]
                {
                    this.tableNameColumn,
                    this.tableTypeColumn,
                    this.tableSizeColumn,
                    this.tableKeyColumn,
                    this.tableReadonlyColumn,
                    this.tableDescColumn
                });
                List<DataGridViewRow> rows = new List<DataGridViewRow>();
                foreach (ColumnInfo column in (IList<ColumnInfo>)sender)
                {
                    rows.Add(CreateRow(column));
                }
                dataGridTables.Rows.AddRange(rows.ToArray());
            }
        }

        /// <summary>
        /// Cells come from whatever columns dataGridTables currently has. A TableNode fills indices
        /// 0 to 4 and a ColumnInfo fills 0 to 5; any other node type returns a row with empty
        /// cells.
        /// </summary>
        private DataGridViewRow CreateRow(MetadataNodeBase node)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(dataGridTables);
            if (node is TableNode)
            {
                TableNode metadata = (TableNode)node;
                row.Cells[COL_CAT_NAME].Value = metadata.GetCatalog();
                row.Cells[COL_SCH_NAME].Value = metadata.GetSchema();
                row.Cells[COL_TBL_NAME].Value = metadata.GetName();
                row.Cells[COL_TBL_TYPE].Value = metadata.GetTableType();
                row.Cells[COL_TBL_DESC].Value = metadata.GetDescription();
            }
            else if (node is ColumnInfo)
            {
                ColumnInfo metadata = (ColumnInfo)node;
                row.Cells[COL_C_NAME].Value = metadata.GetName();
                row.Cells[COL_C_TYPE].Value = metadata.GetDataType();
                row.Cells[COL_C_SIZE].Value = metadata.GetSize();
                row.Cells[COL_C_KEY].Value = metadata.GetKey();
                row.Cells[COL_C_READONLY].Value = metadata.GetReadOnly();
                row.Cells[COL_C_DESC].Value = metadata.GetDescription();
            }
            return row;
        }

        /// <summary>
        /// Columns are rebuilt from the result's metadata on each run. A column whose data type is
        /// exactly "binary" is headed "Byte Array" instead of its name.
        /// </summary>
        private void QueryExecuted(object sender, EventArgs e)
        {
            lock (dataGridData)
            {
                dataGridData.Rows.Clear();
                dataGridData.Columns.Clear();

                QueryResult tableData = (QueryResult)sender;
                for (int i = 0; i < tableData.GetColumns().Count; i++)
                {
                    DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                    column.HeaderText = tableData.GetColumns()[i].GetName();
                    if (tableData.GetColumns()[i].GetDataType() == "binary")
                    {
                        column.HeaderText = "Byte Array";
                    }
                    dataGridData.Columns.Add(column);
                }

                for (int i = 0; i < tableData.GetRows().Count; i++)
                {
                    // Each row's value array fills the cells by position, so value i lands in
                    // column i.
                    dataGridData.Rows.Add(tableData.GetRows()[i].GetValues());
                }
            }
        }

        /// <summary>
        /// The catalog and schema for the new table come from the selected schema or table node.
        /// Catalog nodes and an empty selection do nothing.
        /// </summary>
        private void createTableButton_Click(object sender, EventArgs e)
        {
            TreeNode node = treeCatalog.SelectedNode;
            string catalog, schema;

            if (node == null)
                return;

            if (node.Tag is SchemaNode)
            {
                SchemaNode schemaNode = node.Tag as SchemaNode;
                catalog = schemaNode.GetCatalog();
                schema = schemaNode.GetSchema();
            }
            else if (node.Tag is TableNode)
            {
                TableNode tableNode = node.Tag as TableNode;
                catalog = tableNode.GetCatalog();
                schema = tableNode.GetSchema();
            }
            else
            {
                return;
            }

            if (DefineTableRequested != null)
            {
                ActionRequest<SchemaNode, TableDefinition> request =
                    new ActionRequest<SchemaNode, TableDefinition>(new SchemaNode(catalog, schema));
                DefineTableRequested(request);
                // Only a result that reports creation clears the marker and reloads the tree. A
                // null or uncreated result leaves the tree untouched.
                if (request.GetResult() != null && request.GetResult().IsCreated())
                {
                    tabTables.Tag = null;
                    RefreshCatalogTable();
                }
            }
        }

        /// <summary>
        /// Finds or creates a node: with no parent it works on catalog nodes at the root, otherwise
        /// on schema nodes under the parent. Names match case-insensitively under the current
        /// culture, so "Sales" and "SALES" share one node, named by whichever arrived first.
        /// </summary>
        private TreeNode AddCatalogNode(TreeNode parent, string name)
        {
            TreeNodeCollection nodes = parent == null ? treeCatalog.Nodes : parent.Nodes;
            foreach (TreeNode existing in nodes)
            {
                MetadataNodeBase tag = existing.Tag as MetadataNodeBase;
                if (tag != null && String.Equals(tag.GetDisplayName(), name, StringComparison.CurrentCultureIgnoreCase))
                    return existing;
            }

            TreeNode node;
            if (parent == null)
                node = treeCatalog.Nodes.Add(name);
            else
                node = parent.Nodes.Add(name);

            if (parent == null)
            {
                node.Tag = new CatalogNode(name);
                node.SelectedImageIndex = node.ImageIndex = IMG_CATALOG;
            }
            else
            {
                // The schema's tag takes the parent node's display name as its catalog, not the
                // raw string from the incoming entry.
                node.Tag = new SchemaNode(((MetadataNodeBase)parent.Tag).GetDisplayName(), name);
                node.SelectedImageIndex = node.ImageIndex = IMG_SCHEMA;
            }
            return node;
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            // Clearing the marker first is what makes RefreshCatalogTable reload instead of
            // skipping.
            tabTables.Tag = null;
            RefreshCatalogTable();
        }

        private void btRefreshViews_Click(object sender, EventArgs e)
        {
            tabUDV.Tag = null;
            RefreshListView();
        }

        /// <summary>
        /// Resets buttons, grid, tree and every status label, then starts LoadCatalogTree on a
        /// fresh worker, aborting any tree load still running.
        /// </summary>
        private void RefreshCatalogTree()
        {
            btCreateTable.Visible = config.SupportsTables;
            menuBtCreateTable.Visible = config.SupportsTables;
            btCreateTable.Enabled = false;

            dataGridTables.Rows.Clear();
            treeCatalog.Nodes.Clear();
            lbLoadingColumns.Visible = false;
            lbFailedLoadColumns.Visible = false;
            lbLoadingData.Visible = false;
            lbFailedLoadData.Visible = false;
            dlMetadados.Visible = false;
            lbLoadTableInfo.Visible = false;

            // The panel is only ever shown here, never hidden, so it stays visible once
            // SupportsTables has been true.
            if (config.SupportsTables)
                panel1.Visible = true;

            // Invoke callback
            if (LoadTreeRequested != null)
            {
                treeCatalog.Nodes.Clear();
                StopThread(tTables);
                tTables = new Thread(new ThreadStart(LoadCatalogTree));
                tTables.Start();
            }
        }

        /// <summary>
        /// The handler receives args with a null input. Any exception, including a failed cast to
        /// List of TableNode, leaves the list empty, which shows the no-tables label.
        /// </summary>
        private void LoadCatalogTree()
        {
            List<TableNode> list = new List<TableNode>();

            ShowHideMethod(dlMetadados, true);

            try
            {
                try
                {
                    RequestArgs<SchemaNode, TableNode> args = new RequestArgs<SchemaNode, TableNode>(null);
                    LoadTreeRequested(args);
                    list = (List<TableNode>)args.GetResults();
                }
                catch
                {
                }
            }
            finally
            {
                ShowHideMethod(dlMetadados, false);
            }

            // A non-empty list is built into the tree on the UI thread. An empty one shows
            // lbLoadTableInfo instead.
            if (list.Count > 0)
            {
                try
                {
                    Invoke(new EventHandler(FillCatalogTree), new object[] { list });
                }
                catch
                {
                }
            }
            else
            {
                ShowHideMethod(lbLoadTableInfo, true);
            }
        }

        /// <summary>
        /// Each entry lands in one of three shapes: catalog and schema, catalog only, or at the
        /// root. An entry with a schema but no catalog falls into the root branch, and its schema
        /// is kept on the node's tag. Table nodes are never deduplicated, so a repeated entry
        /// appears twice.
        /// </summary>
        private void FillCatalogTree(object sender, EventArgs e)
        {
            TreeNode catalogNode;
            TreeNode schemaNode;
            TreeNode tableNode;

            // sender is the list from LoadCatalogTree, passed through Invoke.
            lock (treeCatalog)
            {
                foreach (TableNode columnInfo in (IList<TableNode>)sender)
                {
                    if (columnInfo.GetCatalog() != null && columnInfo.GetSchema() != null)
                    {
                        // Entries (C1, S1, T1) and (C1, S1, T2) reuse the same catalog and schema
                        // nodes, so both tables end up under one S1.
                        catalogNode = AddCatalogNode(null, columnInfo.GetCatalog());
                        schemaNode = AddCatalogNode(catalogNode, columnInfo.GetSchema());

                        tableNode = schemaNode.Nodes.Add(columnInfo.GetName());
                        // Only the exact, case-sensitive text "TABLE" gets the table icon. Any
                        // other type, null included, gets the view icon.
                        if (String.Equals(columnInfo.GetTableType(), "TABLE"))
                        {
                            tableNode.ImageIndex = IMG_TABLE;
                            tableNode.SelectedImageIndex = IMG_TABLE;
                        }
                        else
                        {
                            tableNode.ImageIndex = IMG_VIEW;
                            tableNode.SelectedImageIndex = IMG_VIEW;
                        }
                        // Catalog and schema on the new tag come from the tree nodes. An entry
                        // spelled "sales" placed under an existing "Sales" node therefore stores
                        // "Sales".
                        tableNode.Tag = new TableNode(
                            ((MetadataNodeBase)catalogNode.Tag).GetDisplayName(),
                            ((MetadataNodeBase)schemaNode.Tag).GetDisplayName(),
                            columnInfo.GetName(),
                            columnInfo.GetTableType(),
                            columnInfo.GetDescription()
                        );
                    }
                    else if (columnInfo.GetCatalog() != null && columnInfo.GetSchema() == null)
                    {
                        catalogNode = AddCatalogNode(null, columnInfo.GetCatalog());
                        tableNode = catalogNode.Nodes.Add(columnInfo.GetName());
                        if (String.Equals(columnInfo.GetTableType(), "TABLE"))
                        {
                            tableNode.ImageIndex = IMG_TABLE;
                            tableNode.SelectedImageIndex = IMG_TABLE;
                        }
                        else
                        {
                            tableNode.ImageIndex = IMG_VIEW;
                            tableNode.SelectedImageIndex = IMG_VIEW;
                        }
                        tableNode.Tag = new TableNode(
                            ((MetadataNodeBase)catalogNode.Tag).GetDisplayName(),
                            null,
                            columnInfo.GetName(),
                            columnInfo.GetTableType(),
                            columnInfo.GetDescription()
                        );
                    }
                    else
                    {
                        tableNode = treeCatalog.Nodes.Add(columnInfo.GetName());
                        if (String.Equals(columnInfo.GetTableType(), "TABLE"))
                        {
                            tableNode.ImageIndex = IMG_TABLE;
                            tableNode.SelectedImageIndex = IMG_TABLE;
                        }
                        else
                        {
                            tableNode.ImageIndex = IMG_VIEW;
                            tableNode.SelectedImageIndex = IMG_VIEW;
                        }
                        tableNode.Tag = new TableNode(
                            null,
                            columnInfo.GetSchema(),
                            columnInfo.GetName(),
                            columnInfo.GetTableType(),
                            columnInfo.GetDescription()
                        );
                    }
                }
            }

            // Setting SelectedNode raises AfterSelect, so the first root node's detail grid loads
            // as soon as the tree is filled.
            if (treeCatalog.Nodes.Count > 0)
            {
                treeCatalog.ExpandAll();
                treeCatalog.SelectedNode = treeCatalog.Nodes[0];
                treeCatalog.Focus();
                treeCatalog.Select();
            }
        }

        private void treeCatalog_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selecting the node under the mouse for any button means a right-click also selects,
            // and the context menu then acts on the clicked node.
            treeCatalog.SelectedNode = e.Node;
            treeCatalog.Focus();
        }

        /// <summary>
        /// Table nodes enable only the menu item, schema nodes enable both the item and the button,
        /// and other nodes disable both. With no selection, neither changes.
        /// </summary>
        private void ContextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            TreeNode node = treeCatalog.SelectedNode;
            if (node != null)
            {
                if (node.Tag is TableNode)
                {
                    menuBtCreateTable.Enabled = true;
                }
                else if (node.Tag is SchemaNode)
                {
                    menuBtCreateTable.Enabled = true;
                    btCreateTable.Enabled = true;
                }
                else
                {
                    menuBtCreateTable.Enabled = false;
                    btCreateTable.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Unlike the tree, views load synchronously on the UI thread, so the LoadViews handler
        /// blocks the interface while it runs.
        /// </summary>
        private void LoadViewList()
        {
            btCreateView.Visible = config.SupportsViews;
            listViewDataView.Items.Clear();
            dataGridUDV.Rows.Clear();
            lbFailedLoadUDVColumns.Visible = false;
            lbLoadingUDVColumns.Visible = false;

            if (config.SupportsViews)
                panel2.Visible = true;

            // Invoke callback
            if (LoadViewsRequested != null)
            {
                listViewDataView.Items.Clear();
                RequestArgs<MetadataNodeBase, ViewInfo> args = new RequestArgs<MetadataNodeBase, ViewInfo>(null);
                LoadViewsRequested(args);
                // Each view becomes a list item with the view icon, and the ViewInfo in its Tag,
                // which the selection handler later reads.
                foreach (ViewInfo view in args.GetResults())
                {
                    ListViewItem listItem = listViewDataView.Items.Add(view.GetName(), IMG_VIEW);
                    listItem.Tag = view;
                }
            }
        }

        /// <summary>
        /// Uses the same caching pattern as table columns: view columns are fetched once on a
        /// worker and then rendered from the ViewInfo.
        /// </summary>
        private void listViewDataView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewDataView.SelectedItems.Count > 0)
            {
                lbLoadingUDVColumns.Visible = false;
                lbFailedLoadUDVColumns.Visible = false;
                dataGridUDV.Rows.Clear();

                ListViewItem selectedItem = listViewDataView.SelectedItems[0];
                ViewInfo view = selectedItem.Tag as ViewInfo;
                if (view != null && LoadViewColumnsRequested != null)
                {
                    // Any earlier view-column worker is aborted before either branch runs, so its
                    // result cannot arrive after this view's columns are shown.
                    StopThread(tViewDef);
                    if (view.GetColumns() == null)
                    {
                        // The failure text is prepared here with the view name as {0}, so the
                        // worker only has to show the label.
                        lbFailedLoadUDVColumns.Text = String.Format(GetResources().GetString("udvColumnsLoadError.text"), view.GetName());

                        tViewDef = new Thread(new ParameterizedThreadStart(LoadViewColumns));
                        tViewDef.Start(view);
                    }
                    else
                    {
                        try
                        {
                            Invoke(new EventHandler(ViewColumnsLoaded), new object[] { view.GetColumns() });
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors TableSelectedGetMetadata: an error or an empty list is a failure and is not
        /// cached, and an abort is not reported.
        /// </summary>
        private void LoadViewColumns(object obj)
        {
            ViewInfo view = (ViewInfo)obj;
            bool retError;

            if (view.GetColumns() == null)
            {
                retError = false;
                ShowHideMethod(lbLoadingUDVColumns, true);

                try
                {
                    RequestArgs<ViewInfo, ColumnInfo> args = new RequestArgs<ViewInfo, ColumnInfo>(view);
                    LoadViewColumnsRequested(args);
                    if (!String.IsNullOrEmpty(args.GetError()) || args.GetResults().Count == 0)
                        retError = true;
                    else
                        view.SetColumns(args.GetResults());
                }
                catch (Exception ex)
                {
                    retError = !(ex is ThreadAbortException);
                }
                finally
                {
                    ShowHideMethod(lbLoadingUDVColumns, false);
                    if (retError)
                    {
                        ShowHideMethod(lbFailedLoadUDVColumns, true);
                    }
                }
            }

            if (view.GetColumns() != null)
            {
                try
                {
                    Invoke(new EventHandler(ViewColumnsLoaded), new object[] { view.GetColumns() });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// dataGridUDV keeps the fixed six columns added in InitializeComponent, so only its rows
        /// are replaced, written through the COL_C indices.
        /// </summary>
        private void ViewColumnsLoaded(object sender, EventArgs e)
        {
            lock (dataGridUDV)
            {
                dataGridUDV.Rows.Clear();
                foreach (ColumnInfo column in (IList<ColumnInfo>)sender)
                {
                    int index = dataGridUDV.Rows.Add();
                    DataGridViewRow row = dataGridUDV.Rows[index];
                    row.Cells[COL_C_NAME].Value = column.GetName();
                    row.Cells[COL_C_TYPE].Value = column.GetDataType();
                    row.Cells[COL_C_SIZE].Value = column.GetSize();
                    row.Cells[COL_C_KEY].Value = column.GetKey();
                    row.Cells[COL_C_READONLY].Value = column.GetReadOnly();
                    row.Cells[COL_C_DESC].Value = column.GetDescription();
                }
            }
        }

        /// <summary>
        /// The define-view request carries a null input. The list reloads only when the returned
        /// definition reports creation.
        /// </summary>
        private void createViewButton_Click(object sender, EventArgs e)
        {
            if (DefineViewRequested != null)
            {
                ActionRequest<MetadataNodeBase, TableDefinition> request =
                    new ActionRequest<MetadataNodeBase, TableDefinition>(null);
                DefineViewRequested(request);
                if (request.GetResult() != null && request.GetResult().IsCreated())
                {
                    tabUDV.Tag = null;
                    RefreshListView();
                }
            }
        }

        /// <summary>
        /// RefreshCatalogTree returns once the worker has started, so the marker is set before any
        /// data arrives. A failed load stays cached until a refresh, a create, or tab 0 finding an
        /// empty tree.
        /// </summary>
        private void RefreshCatalogTable()
        {
            lock (tabTables)
            {
                if (tabTables.Tag == null)
                {
                    RefreshCatalogTree();
                    tabTables.Tag = "Cached";
                }
            }
        }

        /// <summary>
        /// LoadViewList runs to completion before the marker is set. If it throws, the marker stays
        /// null and the next activation tries again.
        /// </summary>
        private void RefreshListView()
        {
            lock (tabUDV)
            {
                if (tabUDV.Tag == null)
                {
                    LoadViewList();
                    tabUDV.Tag = "Cached";
                }
            }
        }

        /// <summary>
        /// sender carries the generated script from GenerateScript. It replaces the text box
        /// contents entirely.
        /// </summary>
        private void SetQueryText(object sender, EventArgs e)
        {
            lock (tbSQLCommand)
            {
                tbSQLCommand.Text = sender as string;
            }
        }

        // ------------------
        // Paint / Layout
        // ------------------
        private void InitializeComponent()
        {
            components       = new System.ComponentModel.Container();

            // Control principal
            tabControl1      = new TabControl();
            tabTables        = new TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabDataView = new System.Windows.Forms.TabControl();
            this.tabTablesData = new System.Windows.Forms.TabPage();
            this.tabQueryData = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dlMetadados = new System.Windows.Forms.Label();
            this.lbLoadTableInfo = new System.Windows.Forms.Label();
            this.btCreateTable = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btRefresh = new System.Windows.Forms.Button();
            this.treeCatalog = new System.Windows.Forms.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuBtCreateTable = new System.Windows.Forms.ToolStripMenuItem();
            this.lbLoadingColumns = new System.Windows.Forms.Label();
            this.lbFailedLoadColumns = new System.Windows.Forms.Label();
            this.lbLoadingData = new System.Windows.Forms.Label();
            this.lbFailedLoadData = new System.Windows.Forms.Label();
            this.dataGridTables = new System.Windows.Forms.DataGridView();
            this.CSNCatalogNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CSNSchemaNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CSNTableNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CSNTableTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CSNDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableReadonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridData = new System.Windows.Forms.DataGridView();
            this.tabUDV = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btCreateView = new System.Windows.Forms.Button();
            this.btRefreshViews = new System.Windows.Forms.Button();
            this.listViewDataView = new System.Windows.Forms.ListView();
            this.lbLoadingUDVColumns = new System.Windows.Forms.Label();
            this.lbFailedLoadUDVColumns = new System.Windows.Forms.Label();
            this.dataGridUDV = new System.Windows.Forms.DataGridView();
            this.viewNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewReadonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            //
            // QUERY TAB
            this.splitContainer3 = new SplitContainer();
            this.btExec = new Button();
            this.lbLimit = new Label();
            this.cmLimit = new ComboBox();
            this.tbSQLCommand = new TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            tabControl1.SuspendLayout();
            tabTables.SuspendLayout();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            panel1.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            tabUDV.SuspendLayout();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // imageList1 (ICONES + BG)
            //
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_catalog.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_schema.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_table.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_view.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_add_table.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_add_view.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_refresh.png"));
            imageList1.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_bg.png"));
            //
            // tabControl1
            //
            tabControl1.Controls.Add(tabTables);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(629, 417);
            tabControl1.TabIndex = 0;
            //
            // tabTables  (General tab)
            //
            tabTables.Controls.Add(splitContainer1);
            tabTables.Location = new Point(4, 22);
            tabTables.Name = "tabTables";
            tabTables.Padding = new Padding(3);
            tabTables.Size = new Size(621, 391);
            tabTables.TabIndex = 0;
            tabTables.Text = GetResources().GetString("tabTable.text");
            tabTables.UseVisualStyleBackColor = true;
            //
            // Split container
            //
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new Point(3, 3);
            splitContainer1.Name = "splitContainer1";
            //
            // tabTablesData
            //
            tabTablesData.Controls.Add(lbLoadingColumns);
            tabTablesData.Controls.Add(lbFailedLoadColumns);
            tabTablesData.Controls.Add(dataGridTables);
            tabTablesData.Dock = DockStyle.Fill;
            tabTablesData.Margin = new Padding(0);
            tabTablesData.Name = "tabTablesData";
            tabTablesData.TabIndex = 1;
            tabTablesData.Text = GetResources().GetString("tpMetadata.text");
            //
            // splitContainer3
            //
            splitContainer3.Dock = DockStyle.Fill;
            splitContainer3.Location = new Point(0, 0);
            splitContainer3.Name = "splitContainer3";
            splitContainer3.Orientation = Orientation.Horizontal;
            splitContainer3.Size = new Size(800, 450);
            splitContainer3.SplitterDistance = 80;
            splitContainer3.Panel1MinSize = 80;
            splitContainer3.TabIndex = 1;
            //
            // btExec
            //
            btExec.Location = new Point(0, 3);
            btExec.Name = "btExec";
            btExec.Size = new Size(75, 23);
            btExec.TabIndex = 0;
            btExec.Text = GetResources().GetString("btExecute.text");
            btExec.ForeColor = Color.White;
            btExec.UseVisualStyleBackColor = true;
            btExec.BackgroundImage = imageList1.Images[IMG_BG];
            btExec.BackgroundImageLayout = ImageLayout.Stretch;
            btExec.TextImageRelation = TextImageRelation.TextAboveImage;
            //
            // lbLimit
            //
            lbLimit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            lbLimit.Location = new Point(708, 7);
            lbLimit.Name = "lbLimit";
            lbLimit.Size = new Size(42, 16);
            lbLimit.TabIndex = 1;
            lbLimit.Text = GetResources().GetString("lbLimit.text");
            //
            // cmLimit
            //
            cmLimit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            cmLimit.DropDownStyle = ComboBoxStyle.DropDownList;
            cmLimit.Items.AddRange(new object[] { 100, 200, 500 });
            cmLimit.SelectedIndex = 0;
            cmLimit.FormattingEnabled = true;
            cmLimit.Location = new Point(749, 3);
            cmLimit.Name = "cmLimit";
            cmLimit.Size = new Size(50, 21);
            cmLimit.TabIndex = 2;
            //
            // tbSQLCommand
            //
            tbSQLCommand.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbSQLCommand.Location = new Point(0, 27);
            tbSQLCommand.Multiline = true;
            tbSQLCommand.Name = "tbSQLCommand";
            tbSQLCommand.Size = new Size(800, 62);
            tbSQLCommand.TabIndex = 3;
            splitContainer3.Panel1.Controls.Add(tbSQLCommand);
            splitContainer3.Panel1.Controls.Add(cmLimit);
            splitContainer3.Panel1.Controls.Add(lbLimit);
            splitContainer3.Panel1.Controls.Add(btExec);
            splitContainer3.Panel1.Cursor = Cursors.Default;
            splitContainer3.Panel2.Controls.Add(lbLoadingData);
            splitContainer3.Panel2.Controls.Add(lbFailedLoadData);
            splitContainer3.Panel2.Controls.Add(dataGridData);
            splitContainer3.Panel2.Cursor = Cursors.Default;
            //
            // tabQueryData
            //
            tabQueryData.Controls.Add(splitContainer3);
            tabQueryData.Dock = DockStyle.Fill;
            tabQueryData.Margin = new Padding(0);
            tabQueryData.Name = "tabQueryData";
            tabQueryData.TabIndex = 2;
            tabQueryData.Text = GetResources().GetString("tpQuery.text");
            //
            // tabDataView
            //
            tabDataView.Controls.Add(tabTablesData);
            tabDataView.Controls.Add(tabQueryData);
            tabDataView.Dock = DockStyle.Fill;
            tabDataView.Name = "tpDataView";
            tabDataView.SelectedIndex = 0;
            tabDataView.TabIndex = 0;
            //
            // Split container
            //
            splitContainer1.Panel1.Controls.Add(dlMetadados);
            splitContainer1.Panel1.Controls.Add(lbLoadTableInfo);
            splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            splitContainer1.Panel1MinSize = 120;
            splitContainer1.Panel2.Controls.Add(this.tabDataView);
            splitContainer1.Size = new Size(615, 385);
            splitContainer1.SplitterDistance = 190;
            splitContainer1.TabIndex = 4;
            //
            // tableLayoutPanel1
            //
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel1.Controls.Add(treeCatalog, 0, 0);
            tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            //
            // panel1
            //
            this.panel1.Controls.Add(this.btCreateTable);
            this.panel1.Controls.Add(this.btRefresh);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 359);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(190, 26);
            this.panel1.Visible = false;
            this.panel1.TabIndex = 1;
            //
            // dlMetadados
            //
            dlMetadados.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dlMetadados.Location = new Point(15, 147);
            dlMetadados.Name = "dlMetadados";
            dlMetadados.Size = new Size(150, 17);
            dlMetadados.TabIndex = 2;
            dlMetadados.Text = GetResources().GetString("tableLoading.text");
            dlMetadados.TextAlign = ContentAlignment.MiddleCenter;
            dlMetadados.Visible = false;
            //
            // lbLoadTableInfo
            //
            lbLoadTableInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbLoadTableInfo.Location = new Point(10, 147);
            lbLoadTableInfo.Name = "lbLoadTableInfo";
            lbLoadTableInfo.Size = new Size(150, 40);
            lbLoadTableInfo.TabIndex = 2;
            lbLoadTableInfo.Text = GetResources().GetString("tableLoadFailed.text");
            lbLoadTableInfo.TextAlign = ContentAlignment.MiddleCenter;
            lbLoadTableInfo.Visible = false;
            //
            // btCreateTable
            //
            btCreateTable.AutoSize = true;
            btCreateTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            btCreateTable.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btCreateTable.ImageIndex = IMG_ADD_TABLE;
            btCreateTable.ImageList = imageList1;
            btCreateTable.Location = new Point(0, 3);
            btCreateTable.Margin = new Padding(0, 3, 0, 3);
            btCreateTable.Name = "btCreateTable";
            btCreateTable.MaximumSize = new Size(150, 24);
            btCreateTable.TabIndex = 0;
            btCreateTable.Text = GetResources().GetString("defineNewTable.text");
            btCreateTable.TextImageRelation = TextImageRelation.ImageBeforeText;
            btCreateTable.UseVisualStyleBackColor = true;
            btCreateTable.Visible = false;
            //
            // btRefresh
            //
            btRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btRefresh.ImageIndex = IMG_REFRESH;
            btRefresh.ImageList = imageList1;
            btRefresh.Location = new Point(166, 3);
            btRefresh.Margin = new Padding(3, 3, 0, 3);
            btRefresh.Name = "btRefresh";
            btRefresh.Size = new Size(24, 24);
            btRefresh.TabIndex = 1;
            btRefresh.TextImageRelation = TextImageRelation.ImageBeforeText;
            btRefresh.UseVisualStyleBackColor = true;
            btRefresh.Visible = false;
            //
            // treeCatalog
            //
            treeCatalog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            treeCatalog.ContextMenuStrip = contextMenuStrip1;
            treeCatalog.HideSelection = false;
            treeCatalog.ImageIndex = IMG_CATALOG;
            treeCatalog.ImageList = imageList1;
            treeCatalog.Location = new Point(0, 0);
            treeCatalog.Margin = new Padding(0);
            treeCatalog.Name = "treeCatalog";
            treeCatalog.SelectedImageIndex = IMG_CATALOG;
            treeCatalog.ShowLines = false;
            treeCatalog.Size = new Size(190, 359);
            treeCatalog.TabIndex = 0;
            //
            // contextMenuStrip1
            //
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.menuBtCreateTable});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(166, 26);
            //
            // menuBtCreateTable
            //
            menuBtCreateTable.Name = "menuBtCreateTable";
            menuBtCreateTable.Size = new Size(165, 22);
            menuBtCreateTable.Text = GetResources().GetString("defineNewTable.text");
            menuBtCreateTable.Visible = false;
            //
            // lbLoadingColumns
            //
            this.lbLoadingColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbLoadingColumns.Location = new Point(30, 30);
            this.lbLoadingColumns.Name = "lbLoadingColumns";
            this.lbLoadingColumns.Size = new Size(150, 17);
            this.lbLoadingColumns.TabIndex = 1;
            this.lbLoadingColumns.Text = GetResources().GetString("tableColumnsLoading.text");
            this.lbLoadingColumns.TextAlign = ContentAlignment.MiddleCenter;
            this.lbLoadingColumns.BackColor = SystemColors.Window;
            this.lbLoadingColumns.Visible = false;
            //
            // lbFailedLoadColumns
            //
            this.lbFailedLoadColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbFailedLoadColumns.Location = new Point(30, 30);
            this.lbFailedLoadColumns.Name = "lbFailedLoadColumns";
            this.lbFailedLoadColumns.Size = new Size(150, 25);
            this.lbFailedLoadColumns.TabIndex = 1;
            this.lbFailedLoadColumns.Text = "";
            this.lbFailedLoadColumns.BackColor = SystemColors.Window;
            this.lbFailedLoadColumns.TextAlign = ContentAlignment.MiddleCenter;
            this.lbFailedLoadColumns.Visible = false;
            //
            // lbLoadingData
            //
            this.lbLoadingData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbLoadingData.Location = new Point(30, 30);
            this.lbLoadingData.Name = "lbLoadingTableColumns";
            this.lbLoadingData.Size = new Size(150, 17);
            this.lbLoadingData.TabIndex = 1;
            this.lbLoadingData.Text = GetResources().GetString("tableQueryDataLoading.text");
            this.lbLoadingData.TextAlign = ContentAlignment.MiddleCenter;
            this.lbLoadingData.BackColor = SystemColors.Window;
            this.lbLoadingData.Visible = false;
            //
            // lbFailedLoadData
            //
            this.lbFailedLoadData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbFailedLoadData.Location = new Point(30, 30);
            this.lbFailedLoadData.Name = "lbFailedLoadData";
            this.lbFailedLoadData.Size = new Size(150, 25);
            this.lbFailedLoadData.TabIndex = 1;
            this.lbFailedLoadData.Text = "";
            this.lbFailedLoadData.BackColor = SystemColors.Window;
            this.lbFailedLoadData.TextAlign = ContentAlignment.MiddleCenter;
            this.lbFailedLoadData.Visible = false;
            //
            // dataGridTables
            //
            dataGridTables.AllowUserToAddRows = false;
            dataGridTables.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridTables.BackgroundColor = SystemColors.Window;
            dataGridTables.BorderStyle = BorderStyle.Fixed3D;
            dataGridTables.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridTables.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridTables.Dock = DockStyle.Fill;
            dataGridTables.GridColor = SystemColors.Control;
            dataGridTables.Location = new Point(0, 0);
            dataGridTables.MultiSelect = false;
            dataGridTables.Name = "dataGridTables";
            dataGridTables.ReadOnly = true;
            dataGridTables.RowHeadersVisible = false;
            dataGridTables.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridTables.Size = new Size(421, 385);
            dataGridTables.TabIndex = 0;
            //
            // CSNCatalogNameColumn
            //
            this.CSNCatalogNameColumn.HeaderText = GetResources().GetString("csnGridColumnCatalogName.text");
            this.CSNCatalogNameColumn.Name = "CSNCatalogNameColumn";
            this.CSNCatalogNameColumn.ReadOnly = true;
            this.CSNCatalogNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.CSNCatalogNameColumn.Width = 80;
            // 
            // CSNSchemaNameColumn
            // 
            this.CSNSchemaNameColumn.HeaderText = GetResources().GetString("csnGridColumnSchemaName.text");
            this.CSNSchemaNameColumn.Name = "CSNSchemaNameColumn";
            this.CSNSchemaNameColumn.ReadOnly = true;
            this.CSNSchemaNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CSNSchemaNameColumn.Width = 80;
            // 
            // CSNTableNameColumn
            // 
            this.CSNTableNameColumn.HeaderText = GetResources().GetString("csnGridColumnTableName.text");
            this.CSNTableNameColumn.Name = "CSNTableNameColumn";
            this.CSNTableNameColumn.ReadOnly = true;
            this.CSNTableNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CSNTableTypeColumn
            // 
            this.CSNTableTypeColumn.HeaderText = GetResources().GetString("csnGridColumnTableType.text");
            this.CSNTableTypeColumn.Name = "CSNTableTypeColumn";
            this.CSNTableTypeColumn.ReadOnly = true;
            this.CSNTableTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CSNTableTypeColumn.Width = 65;
            // 
            // CSNDescColumn
            // 
            this.CSNDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.CSNDescColumn.HeaderText = GetResources().GetString("csnGridColumnDesc.text");
            this.CSNDescColumn.Name = "CSNDescColumn";
            this.CSNDescColumn.ReadOnly = true;
            this.CSNDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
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
            // dataGridData
            //
            dataGridData.AllowUserToAddRows = false;
            dataGridData.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridData.BackgroundColor = SystemColors.Window;
            dataGridData.BorderStyle = BorderStyle.Fixed3D;
            dataGridData.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridData.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridData.Dock = DockStyle.Fill;
            dataGridData.GridColor = SystemColors.Control;
            dataGridData.Location = new Point(0, 0);
            dataGridData.MultiSelect = false;
            dataGridData.Name = "listTableColumns";
            dataGridData.ReadOnly = true;
            dataGridData.RowHeadersVisible = false;
            dataGridData.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridData.Size = new Size(421, 385);
            dataGridData.TabIndex = 0;
            //
            // tabUDV
            //
            this.tabUDV.Controls.Add(this.splitContainer2);
            this.tabUDV.Location = new Point(4, 22);
            this.tabUDV.Name = "tabUDV";
            this.tabUDV.Padding = new Padding(3);
            this.tabUDV.Size = new Size(621, 391);
            this.tabUDV.TabIndex = 1;
            this.tabUDV.Text = GetResources().GetString("tabUDV.text");
            this.tabUDV.UseVisualStyleBackColor = true;
            //
            // splitContainer2
            //
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.FixedPanel = FixedPanel.Panel1;
            splitContainer2.Location = new Point(3, 3);
            splitContainer2.Name = "splitContainer2";
            splitContainer2.Panel1.Controls.Add(tableLayoutPanel2);
            splitContainer2.Panel1MinSize = 120;
            splitContainer2.Panel2.Controls.Add(this.lbLoadingUDVColumns);
            splitContainer2.Panel2.Controls.Add(this.lbFailedLoadUDVColumns);
            splitContainer2.Panel2.Controls.Add(dataGridUDV);
            splitContainer2.Size = new Size(615, 385);
            splitContainer2.SplitterDistance = 190;
            splitContainer2.TabIndex = 5;
            //
            // tableLayoutPanel2
            //
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel2.Controls.Add(listViewDataView, 0, 0);
            tableLayoutPanel2.Controls.Add(this.panel2, 0, 1);
            //
            // panel2
            //
            this.panel2.Controls.Add(this.btCreateView);
            this.panel2.Controls.Add(this.btRefreshViews);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(0, 359);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(190, 26);
            this.panel2.Visible = false;
            this.panel2.TabIndex = 1;
            //
            // btCreateView
            //
            btCreateView.AutoSize = true;
            btCreateView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            btCreateView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btCreateView.ImageIndex = IMG_ADD_VIEW;
            btCreateView.ImageList = imageList1;
            btCreateView.Location = new Point(0, 3);
            btCreateView.Margin = new Padding(0, 3, 0, 3);
            btCreateView.Name = "btCreateView";
            btCreateView.MaximumSize = new Size(150, 24);
            btCreateView.TabIndex = 0;
            btCreateView.Text = GetResources().GetString("defineNewView.text");
            btCreateView.TextImageRelation = TextImageRelation.ImageBeforeText;
            btCreateView.UseVisualStyleBackColor = true;
            btCreateView.Visible = false;
            //
            // btRefreshViews
            //
            btRefreshViews.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btRefreshViews.ImageIndex = IMG_REFRESH;
            btRefreshViews.ImageList = imageList1;
            btRefreshViews.Location = new Point(166, 3);
            btRefreshViews.Margin = new Padding(3, 3, 0, 3);
            btRefreshViews.Name = "btRefreshViews";
            btRefreshViews.Size = new Size(24, 24);
            btRefreshViews.TabIndex = 1;
            btRefreshViews.UseVisualStyleBackColor = true;
            btRefreshViews.Visible = false;
            //
            // listViewDataView
            //
            listViewDataView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewDataView.FullRowSelect = true;
            listViewDataView.HeaderStyle = ColumnHeaderStyle.None;
            listViewDataView.HideSelection = false;
            listViewDataView.Location = new Point(0, 0);
            listViewDataView.Margin = new Padding(0);
            listViewDataView.MultiSelect = false;
            listViewDataView.Name = "listViewDataView";
            listViewDataView.Size = new Size(190, 359);
            listViewDataView.SmallImageList = imageList1;
            listViewDataView.TabIndex = 0;
            listViewDataView.UseCompatibleStateImageBehavior = false;
            listViewDataView.View = View.List;
            //
            // lbLoadingUDVColumns
            //
            lbLoadingUDVColumns.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbLoadingUDVColumns.Location = new Point(132, 147);
            lbLoadingUDVColumns.Name = "lbLoadingUDVColumns";
            lbLoadingUDVColumns.Size = new Size(185, 17);
            lbLoadingUDVColumns.TabIndex = 1;
            lbLoadingUDVColumns.Text = GetResources().GetString("udvColumnsLoading.text");
            lbLoadingUDVColumns.TextAlign = ContentAlignment.MiddleCenter;
            lbLoadingUDVColumns.Visible = false;
            //
            // lbFailedLoadUDVColumns
            //
            lbFailedLoadUDVColumns.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lbFailedLoadUDVColumns.Location = new Point(132, 147);
            lbFailedLoadUDVColumns.Name = "lbFailedLoadUDVColumns";
            lbFailedLoadUDVColumns.Size = new Size(185, 17);
            lbFailedLoadUDVColumns.TabIndex = 1;
            lbFailedLoadUDVColumns.Text = "";
            lbFailedLoadUDVColumns.TextAlign = ContentAlignment.MiddleCenter;
            lbFailedLoadUDVColumns.Visible = false;
            //
            // dataGridUDV
            //
            dataGridUDV.AllowUserToAddRows = false;
            dataGridUDV.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridUDV.BackgroundColor = SystemColors.Window;
            dataGridUDV.BorderStyle = BorderStyle.Fixed3D;
            dataGridUDV.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridUDV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridUDV.Columns.AddRange(new DataGridViewColumn[] {
                this.viewNameColumn,
                this.viewTypeColumn,
                this.viewSizeColumn,
                this.viewKeyColumn,
                this.viewReadonlyColumn,
                this.viewDescColumn
            });
            dataGridUDV.Dock = DockStyle.Fill;
            dataGridUDV.GridColor = SystemColors.Control;
            dataGridUDV.Location = new Point(0, 0);
            dataGridUDV.MultiSelect = false;
            dataGridUDV.Name = "dataGridUDV";
            dataGridUDV.ReadOnly = true;
            dataGridUDV.RowHeadersVisible = false;
            dataGridUDV.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridUDV.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dataGridUDV.Size = new Size(421, 385);
            dataGridUDV.TabIndex = 0;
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
            // MetadataExplorerControl
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "MetadataExplorerControl";
            this.Size = new Size(629, 417);
            tabControl1.ResumeLayout(false);
            tabTables.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.ResumeLayout(false);
            splitContainer3.Panel1.ResumeLayout(false);
            splitContainer3.Panel2.ResumeLayout(false);
            splitContainer3.ResumeLayout(false);
            panel1.ResumeLayout(false);
            contextMenuStrip1.ResumeLayout(false);
            tabUDV.ResumeLayout(false);
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            splitContainer2.ResumeLayout(false);
            panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
