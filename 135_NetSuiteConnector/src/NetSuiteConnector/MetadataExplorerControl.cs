/*
 * Browses table and view metadata from a host-supplied source and runs typed queries against it,
 * all inside one Windows Forms control. The host registers callbacks through the Add... methods,
 * and every feature checks its callback for null before using it, so a missing handler leaves that
 * feature idle. Tab changes and focus call UpdateMetaDataTree, which builds the table tree or the
 * view list only while the owning tab's Tag is null and then marks it cached. Slow work (table
 * list, columns, query text, query execution) runs on dedicated threads that send every control
 * update back through Control.Invoke, and each new request aborts the previous thread of its kind.
 * The ViewState flags must be set before the control loads, because OnLoad decides whether the
 * views tab exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace NetSuiteConnector {
    /// <summary>
    /// UserControl for Metadata Meta Explorer
    /// </summary>
    internal sealed class MetadataExplorerControl : UserControl {

        #region Private fields

        /// <summary>
        /// Resource keys, each read through GetResourceManager().GetString while building the UI.
        /// The three load-error keys for table columns, query data and view columns are used as
        /// String.Format patterns with one argument: the table name, the query error text, or the
        /// view name.
        /// </summary>
        private static readonly string TabTableKey = "tabTable.text";

        private static readonly string TabViewKey = "tabUDV.text";

        private static readonly string TableLoadingKey = "tableLoading.text";

        private static readonly string TableLoadFailedKey = "tableLoadFailed.text";

        private static readonly string DefineNewTableKey = "defineNewTable.text";

        private static readonly string DefineNewViewKey = "defineNewView.text";

        private static readonly string TableColumnsLoadingKey = "tableColumnsLoading.text";

        private static readonly string TableColumnsLoadErrorKey = "tableColumnsLoadError.text";

        private static readonly string TableQueryDataLoadingKey = "tableQueryDataLoading.text";

        private static readonly string TableQueryDataLoadErrorKey = "tableQueryDataLoadError.text";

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

        private static readonly string ExecuteButtonKey = "btExecute.text";

        private static readonly string LimitLabelKey = "lbLimit.text";

        private static readonly string QueryTabKey = "tpQuery.text";

        private static readonly string MetadataTabKey = "tpMetadata.text";

        /// <summary>
        /// Host callbacks, each null until its Add... method combines a handler in. They are called
        /// synchronously, and the request object passed in is read for results or errors right
        /// after the call returns.
        /// </summary>
        private TableListLoader tableListLoader;
        private ColumnLoader columnLoader;
        private ViewListLoader viewListLoader;
        private ViewColumnLoader viewColumnLoader;
        private ViewCreator viewCreator;
        private TableCreator tableCreator;
        private QueryExecutor queryExecutor;
        private DdlGenerator ddlGenerator;

        /// <summary>
        /// One instance for the control's lifetime. GetViewState hands it out so the host can set
        /// flags, which OnLoad, BuildTableTree and LoadViewList then read.
        /// </summary>
        private readonly ViewState viewState = new ViewState();

        /// <summary>
        /// Cell positions shared by gridTableColumns and gridViewColumns. They must follow the
        /// order of the six columns added in InitializeComponent (name, type, size, key, read-only,
        /// description), or FillTableColumns and FillViewColumns write values under the wrong
        /// headers.
        /// </summary>
        private readonly int nameColumnIndex = 0;
        private readonly int typeColumnIndex = 1;
        private readonly int sizeColumnIndex = 2;
        private readonly int keyColumnIndex = 3;
        private readonly int readOnlyColumnIndex = 4;
        private readonly int descColumnIndex = 5;

        /// <summary>
        /// Positions in imageList, which follow the order the images are added in
        /// InitializeComponent: catalog, schema, table, view, then add-table (4), add-view (5),
        /// refresh (6) and the execute-button background (7); the last four are referenced by
        /// literal number.
        /// </summary>
        private readonly int catalogImageIndex = 0;
        private readonly int schemaImageIndex = 1;

        /// <summary>
        /// The table image marks nodes whose type is exactly "TABLE"; the view image marks every
        /// other type in the tree and every entry in the views list.
        /// </summary>
        private readonly int tableImageIndex = 2;
        private readonly int viewImageIndex = 3;

        /// <summary>
        /// Holds the image list and context menu created with it; Dispose releases it only when
        /// disposing is true.
        /// </summary>
        private IContainer components = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Construct an default metatdata meta explorer.
        /// </summary>
        public MetadataExplorerControl() {
            // InitializeComponent must run first, because InitializeEvents subscribes to the
            // controls it creates.
            InitializeComponent();
            InitializeEvents();
        }

        #endregion

        #region Public fields

        /// <summary>
        /// Control Flags
        /// </summary>
        public ViewState GetViewState() {
            // Returns the live instance rather than a copy, so flags the host sets take effect at
            // the next OnLoad or rebuild of the tree or view list.
            return this.viewState;
        }

        /// <summary>
        /// Creates the shared ResourceManager on the first call and reuses it afterwards.
        /// InitializeComponent calls it during construction, so the first control constructed
        /// creates it; the base name and this assembly decide where strings and images are looked
        /// up.
        /// </summary>
        static ResourceManager GetResourceManager() {
            if (resourceManager == null) {
                resourceManager = new ResourceManager("MetadataExplorerControl", typeof(MetadataExplorerControl).Assembly);
            }
            return resourceManager;
        }
        /// <summary>
        /// Reset the cached tab state
        /// </summary>
        public void ClearTabTags() {
            // With both tags cleared, the next LoadTables or LoadViews rebuilds from the loaders.
            // Nothing reloads here; a tab change, focus or refresh must trigger it.
            tablesTab.Tag = null;
            viewsTab.Tag = null;
        }

        #endregion

        #region Protected fields

        protected override void OnLoad(EventArgs e) {
            // viewsTab is built in InitializeComponent but not added there, so it appears only if
            // ViewsSupported is true at load. Setting the flag later has no effect, and without
            // the tab mainTabs.SelectedIndex can only be 0.
            if (viewState.ViewsSupported) {
                // Require Module is able to support udv
                mainTabs.TabPages.Add(viewsTab);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// OnEnter
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnter(EventArgs e) {
            // Focus entering the control is one trigger for building the current tab's content;
            // because of the Tag cache, work is done only the first time or after a reset.
            UpdateMetaDataTree();
            base.OnEnter(e);
        }

        protected override void Dispose(Boolean disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region UserInterface runtime events

        /// <summary>
        /// Initialize events
        /// </summary>
        private void InitializeEvents() {
            // The toolbar button and the context-menu item share btCreateTable_Click, so both take
            // catalog and schema from the selected node.
            menuMetaTreeActions.Opening += menuMetaTreeActions_Opening;
            metaTree.NodeMouseClick += metaTree_NodeMouseClick;
            metaTree.AfterSelect += metaTree_AfterSelect;
            btCreateTable.Click += btCreateTable_Click;
            btRefreshTables.Click += btRefreshTables_Click;
            menuBtCreateTable.Click += btCreateTable_Click;
            viewList.SelectedIndexChanged += viewList_SelectedIndexChanged;
            btCreateView.Click += btCreateView_Click;
            btRefreshViews.Click += btRefreshViews_Click;
            mainTabs.SelectedIndexChanged += mainTabs_SelectedIndexChanged;
            tabInformationPages.SelectedIndexChanged += tabInformationPages_SelectedIndexChanged;
            btExecute.Click += btExecute_Click;
        }

        private void mainTabs_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateMetaDataTree();
        }

        /// <summary>
        /// Switching between the Metadata and Query pages re-runs the preview for the selected
        /// table, so the newly visible page is filled.
        /// </summary>
        private void tabInformationPages_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateTablePreview();
        }

        /// <summary>
        /// UpdateMetaDataTree
        /// </summary>
        private void UpdateMetaDataTree() {
            // Index 0 is the tables tab and index 1 the views tab, which exists only when
            // ViewsSupported was set at load; any other index does nothing.
            switch (mainTabs.SelectedIndex) {
                case 0:
                    LoadTables();
                    break;
                case 1:
                    LoadViews();
                    break;
            }
        }

        /// <summary>
        /// Update table/udv preview table
        /// </summary>
        private void UpdateTablePreview() {
            // Refreshes the right-hand page for the selected node: the Metadata page (index 0)
            // shows its columns, and any other page gets generated query text. Catalog and schema
            // nodes are ignored here, unlike in metaTree_AfterSelect.
            TreeNode tn = metaTree.SelectedNode;
            if (tn != null) {
                if (tn.Tag is TableItem) {
                    if (tabInformationPages.SelectedIndex == 0) {
                        ShowTableColumns(tn.Tag as TableItem);
                    }
                    else {
                        UpdateViewPreview(tn.Tag as TableItem);
                    }
                }
            }
        }

        /// <summary>
        /// Tables meta tree afterSelect event
        /// </summary>
        private void metaTree_AfterSelect(Object sender, TreeViewEventArgs e) {
            // Runs on every selection change, including the automatic selection of the first root
            // at the end of AddTablesToTree.
            TreeNode tn = metaTree.SelectedNode;
            if (tn != null) {
                UpdateCreateTableButton(tn);
                if (tn.Tag is TableItem) {
                    if (tabInformationPages.SelectedIndex == 0) {
                        ShowTableColumns(tn.Tag as TableItem);
                    }
                    else {
                        UpdateViewPreview(tn.Tag as TableItem);
                    }
                }
                else {
                    // Selecting a catalog or schema node stops any column or query work still
                    // running and empties both grids, so results from the previous table do not
                    // stay on screen.
                    AbortThread(columnLoadThread);
                    AbortThread(queryThread);
                    lbLoadingColumns.Visible = false;
                    lbLoadingQueryData.Visible = false;
                    gridTableColumns.Rows.Clear();
                    gridQueryResult.Rows.Clear();
                    gridQueryResult.Columns.Clear();
                }
            }
        }

        /// <summary>
        /// Enable the create table button for the selected node
        /// </summary>
        private void UpdateCreateTableButton(TreeNode node) {
            // Table and schema nodes both yield a catalog and schema for btCreateTable_Click;
            // catalog nodes and any other Tag disable the button. Visibility is set separately in
            // BuildTableTree from CreateTableSupported.
            if (node.Tag is TableItem) {
                btCreateTable.Enabled = true;
            }
            else if (node.Tag is SchemaItem) {
                btCreateTable.Enabled = true;
            }
            else {
                btCreateTable.Enabled = false;
            }
        }

        /// <summary>
        /// Table preview
        /// </summary>
        private void ShowTableColumns(TableItem tableItem) {
            // Labels and grid are reset first, so a stale error or column list never shows under a
            // newly selected table.
            lbLoadingColumns.Visible = false;
            lbLoadColumnsError.Visible = false;
            gridTableColumns.Rows.Clear();
            if (tableItem != null && columnLoader != null) {
                // Only one column load runs at a time: the previous thread is aborted before a new
                // one starts or cached columns are shown.
                AbortThread(columnLoadThread);
                // Columns are cached on the TableItem after a successful load, so only the first
                // selection of a table starts a thread. The error label text is prepared here with
                // the table name but stays hidden; LoadTableColumns decides whether to show it.
                if (tableItem.GetColumns() == null) {
                    lbLoadColumnsError.Text = String.Format(GetResourceManager().GetString(TableColumnsLoadErrorKey), tableItem.GetTableName());
                    columnLoadThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(LoadTableColumns));
                    columnLoadThread.Start(tableItem);
                }
                else {
                    try {
                        // Called on the UI thread, so Invoke runs FillTableColumns directly; its
                        // single argument arrives as the sender parameter.
                        Invoke(new EventHandler(FillTableColumns), new Object[] { tableItem.GetColumns() });
                    }
                    catch {
                    }
                }
            }
        }

        /// <summary>
        /// View preview
        /// </summary>
        private void UpdateViewPreview(TableItem tableNode) {
            // Null input does nothing. Otherwise the previous generation thread is aborted, so
            // only the latest selection writes into the query box.
            if(tableNode != null) {
                AbortThread(this.ddlThread);

                this.ddlThread = new Thread(new ParameterizedThreadStart(LoadDdl));
                this.ddlThread.Start(tableNode);

            }

        }

        /// <summary>
        /// Generate the query text for a table
        /// </summary>
        private void LoadDdl(object state) {
            // Runs on ddlThread. The generator's string replaces the whole query box text through
            // SetQueryText, and whatever the user had typed is lost. If several generators were
            // combined, the multicast call returns only the last handler's result.
            TableItem tableNode = state as TableItem;
            if(state != null && this.ddlGenerator != null) {
                string strQuery = this.ddlGenerator(tableNode);
                try {
                    this.Invoke(new EventHandler(this.SetQueryText), new Object[] { strQuery });
                }
                catch {
                }
            }
        }

        #endregion

        #region Execute sql query panel 
    
        /// <summary>
        /// query_btExecute_Click
        /// </summary>
        private void btExecute_Click(Object sender, EventArgs e) {
            // Clears the old result and both status labels before checking the text, so clicking
            // Execute with an empty box still empties the result grid.
            this.lbLoadingQueryData.Visible = false;
            this.lbQueryError.Visible = false;
            gridQueryResult.Rows.Clear();
            gridQueryResult.Columns.Clear();

            bool empty = StringUtil2.IsNullOrEmptyText(queryTextBox.Text);
            if (empty) {
                return;
            }
            // Aborts any running query before starting the new one. The text is read here on the
            // UI thread and passed to the thread as its start argument.
            AbortThread(queryThread);
            queryThread = new Thread(new ParameterizedThreadStart(ExecuteQuery));
            queryThread.Start(queryTextBox.Text);
        }

        /// <summary>
        /// Run the query and show its result
        /// </summary>
        private void ExecuteQuery(Object state) {
            // Runs on queryThread. Controls are touched only through Invoke with the small helper
            // delegates, and every Invoke failure is swallowed.
            String query = state.ToString();
            String limitText = null;
            try {
                // The row-limit combo is read back through Invoke because this thread may not
                // access controls directly; if Invoke throws, limitText stays null.
                limitText = (String)Invoke(new GetTextHandler(GetControlText), rowLimitSelection);
            }
            catch {
            }
            // The combo offers 100, 200 or 500, so selecting 200 gives a limit of 200; 100 is
            // passed as ParseInt's default value.
            int limit = StringUtil2.ParseInt(limitText, 100);
            // A blank query or a null queryExecutor ends the thread silently, before the loading
            // label is shown.
            bool empty = StringUtil2.IsNullOrEmptyText(query) || queryExecutor == null;
            if (empty) {
                return;
            }
            else {
                // clear grid
                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingQueryData, true);
                }
                catch {
                }

                // The QueryResult carries the query text and limit into the request, and
                // queryExecutor fills that request synchronously on this thread.
                QueryResult defview = new QueryResult(query, limit);
                LoadRequest<QueryResult, QueryOutput> request = new LoadRequest<QueryResult, QueryOutput>(defview);

                queryExecutor(request);

                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingQueryData, false);
                }
                catch {
                }

                // Any non-empty error text wins over results: the formatted message is shown, and
                // the grid stays as btExecute_Click cleared it.
                empty = StringUtil2.IsNullOrEmptyText(request.GetError());
                if (!empty) {
                    try {
                        Invoke(new SetTextHandler(SetControlText), lbQueryError,
                               String.Format(GetResourceManager().GetString(TableQueryDataLoadErrorKey),
                                                                            request.GetError()));
                    }
                    catch {
                    }
                    try {
                        Invoke(new SetVisibleHandler(SetControlVisible), lbQueryError, true);
                    }
                    catch {
                    }
                    return;
                }
                else {
                    // Results are moved from the request onto defview, which FillQueryResult then
                    // reads for both columns and rows.
                    defview.SetOutput(request.GetResults());
                    try {
                        Invoke(new EventHandler(FillQueryResult), defview);
                    }
                    catch {
                    }
                }
            }
        }

        #endregion

        #region Helper 

        /// <summary>
        /// Used for the column, query and ddl threads. A null or finished thread is skipped, and
        /// any exception from Abort is swallowed so the caller can still start a new thread.
        /// </summary>
        private void AbortThread(Thread thread) {
            if (thread != null) {
                if (thread.IsAlive) {
                    try {
                        thread.Abort();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        private void LoadTableColumns(object state) {
            // Runs on columnLoadThread with the TableItem passed by ShowTableColumns. busy means
            // "show the error label": it is set when the loader reports an error or returns no
            // columns, and for any exception other than ThreadAbortException. An aborted load
            // therefore hides the loading label without showing an error.
            TableItem tableItem = (TableItem)state;
            if (tableItem.GetColumns() == null) {
                bool busy = false;
                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingColumns, true);
                }
                catch {
                }

                try {
                    LoadRequest<TableItem, ColumnInfo> tTableDefinitionRequest = new LoadRequest<TableItem, ColumnInfo>(tableItem);
                    columnLoader(tTableDefinitionRequest);
                    // An empty column list counts as a failure. A table whose loader returns 0
                    // columns shows the error on each selection and is retried each time, because
                    // SetColumns is never called for it.
                    if (!String.IsNullOrEmpty(tTableDefinitionRequest.GetError())
                         || tTableDefinitionRequest.GetResults().Count == 0) {
                        busy = true;
                        // The return still passes through finally, which hides the loading label
                        // and shows the error; the grid fill below is skipped.
                        return;
                    }
                    tableItem.SetColumns(tTableDefinitionRequest.GetResults());
                }
                catch (Exception ex) {
                    busy = !(ex is ThreadAbortException);
                }
                finally {
                    try {
                        Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingColumns, false);
                    }
                    catch {
                    }
                    if (busy) {
                        try {
                            Invoke(new SetVisibleHandler(SetControlVisible), lbLoadColumnsError, true);
                        }
                        catch {
                        }
                    }
                }
            }

            // Reached after a successful load, or when the columns were already cached before the
            // thread started; the grid is filled on the UI thread.
            if (tableItem.GetColumns() != null) {
                try {
                    Invoke(new EventHandler(FillTableColumns), tableItem.GetColumns());
                }
                catch {
                }
            }
        }
        
        /// <summary>
        /// lbLoadingData visibility
        /// </summary>
        private void SetControlVisible(Control control, bool newvisible) {
            // SetControlVisible, SetControlText and GetControlText exist to be wrapped in the
            // delegate types below and handed to Invoke from worker threads.
            control.Visible = newvisible;
        }

        private void SetControlText(Control control, String text) {
            control.Text = text;
        }

        private String GetControlText(Control control) {
            return control.Text;
        }

        /// <summary>
        /// Put column definition to common table
        /// </summary>
        private void FillTableColumns(Object sender, EventArgs e) {
            // Called through Invoke on the UI thread with the column list as sender. The grid is
            // rebuilt from scratch, one row per ColumnInfo, with cells written at the shared index
            // fields.
            lock (gridTableColumns) {
                gridTableColumns.Rows.Clear();
                foreach (ColumnInfo tableColumnDefinition in (IList<ColumnInfo>)sender) {
                    // Rows.Add() returns the new row's index, which is then used to fetch the row
                    // and fill its six cells.
                    int row_num = gridTableColumns.Rows.Add();
                    DataGridViewRow row = gridTableColumns.Rows[row_num];
                    row.Cells[nameColumnIndex].Value = tableColumnDefinition.GetColumnName();
                    row.Cells[typeColumnIndex].Value = tableColumnDefinition.GetDataType();
                    row.Cells[sizeColumnIndex].Value = tableColumnDefinition.GetSize();
                    row.Cells[keyColumnIndex].Value = tableColumnDefinition.GetKey();
                    row.Cells[readOnlyColumnIndex].Value = tableColumnDefinition.GetReadOnly();
                    row.Cells[descColumnIndex].Value = tableColumnDefinition.GetDescription();
                }
            }
        }

        /// <summary>
        /// Put query result data to metadata expolorer
        /// </summary>
        private void FillQueryResult(Object sender, EventArgs e) {
            // Receives the QueryResult as sender. Grid columns are recreated for every query
            // because each result has its own shape: one text column per result column, headed by
            // the column name, except data type "binary", which is headed "Byte Array".
            lock (gridQueryResult) {
                gridQueryResult.Rows.Clear();
                gridQueryResult.Columns.Clear();
                QueryResult result = (QueryResult)sender;
                for (int i = 0; i < result.GetColumns().Count; i++) {
                    DataGridViewTextBoxColumn tableColumnDefinition = new DataGridViewTextBoxColumn();
                    tableColumnDefinition.HeaderText = result.GetColumns()[i].GetColumnName();
                    if (result.GetColumns()[i].GetDataType() == "binary") {
                        tableColumnDefinition.HeaderText = "Byte Array";
                    }
                    gridQueryResult.Columns.Add(tableColumnDefinition);
                }
                for (int rowIndex = 0; rowIndex < result.GetRows().Count; rowIndex++) {
                    // Each row's values are added by position, so their order must match the
                    // column order built above.
                    gridQueryResult.Rows.Add(result.GetRows()[rowIndex].GetValues());
                }
            }
        }

        /// <summary>
        /// Create a new table
        /// </summary>
        private void btCreateTable_Click(Object sender, EventArgs e) {
            // Catalog and schema come from a schema node or from the TableItem's own fields. Any
            // other node, including a catalog, returns without action, and a root-level table can
            // supply a null catalog.
            TreeNode tn = metaTree.SelectedNode;
            if (tn != null) {
                String catalog, schema;
                if (tn.Tag is SchemaItem) {
                    SchemaItem schemaNode = tn.Tag as SchemaItem;
                    catalog = schemaNode.GetCatalog();
                    schema = schemaNode.GetSchema();
                }
                else if (tn.Tag is TableItem) {
                    TableItem tableNode = tn.Tag as TableItem;
                    catalog = tableNode.GetCatalog();
                    schema = tableNode.GetSchema();
                }
                else
                    return;
                if (tableCreator != null) {
                    // A fresh SchemaItem is sent even for a table node, so the creator receives
                    // only the location, not the selected table. The call runs synchronously on
                    // the UI thread.
                    SchemaItem schemaItem = new SchemaItem(catalog, schema);
                    DefineRequest<SchemaItem, DefinitionResult> tableCreateRequest = new DefineRequest<SchemaItem, DefinitionResult>(schemaItem);
                    tableCreator(tableCreateRequest);
                    // Only a non-null, successful result triggers a reload. Clearing the tag makes
                    // BuildTableTree discard and rebuild the whole tree, which also drops every
                    // cached column list.
                    if (tableCreateRequest.GetResult() != null && tableCreateRequest.GetResult().IsSuccess()) {
                        tablesTab.Tag = null;
                        LoadTables();
                    }
                }
            }
        }

        #endregion

        #region Meta tab interface

        /// <summary>
        /// Find the schema treeNode or add a new one
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        private TreeNode FindOrAddNode(TreeNode parentNode, String code) {
            // Searches only the direct children of parentNode, or the roots when it is null,
            // matching TreeItem codes case-insensitively in the current culture. For example,
            // loader rows with catalog "Sales" and then "SALES" share one catalog node labelled
            // "Sales", the first spelling seen.
            TreeNodeCollection nodes = (parentNode != null) ? parentNode.Nodes : metaTree.Nodes;
            foreach (TreeNode node in nodes) {
                TreeItem item = node.Tag as TreeItem;
                if (item != null && String.Equals(item.GetCode(), code, StringComparison.CurrentCultureIgnoreCase)) {
                    return node;
                }
            }
            TreeNode ctlg;
            if (parentNode == null) {
                ctlg = metaTree.Nodes.Add(code);
            }
            else {
                ctlg = parentNode.Nodes.Add(code);
            }
            // Root nodes become catalogs. Child nodes become schemas whose catalog is the parent's
            // code, so a SchemaItem always carries the first-seen catalog spelling.
            if (parentNode == null) {
                ctlg.Tag = new CatalogItem(code);
                ctlg.SelectedImageIndex = ctlg.ImageIndex = catalogImageIndex;
            }
            else {
                ctlg.Tag = new SchemaItem(((TreeItem)parentNode.Tag).GetCode(), code);
                ctlg.SelectedImageIndex = ctlg.ImageIndex = schemaImageIndex;
            }
            return ctlg;
        }

        /// <summary>
        /// Reload the table list
        /// </summary>
        private void btRefreshTables_Click(Object sender, EventArgs e) {
            // Clearing the tag is what forces the rebuild; with the flag still set, LoadTables
            // would return without doing anything.
            tablesTab.Tag = null;
            LoadTables();
        }

        /// <summary>
        /// Reload the view list
        /// </summary>
        private void btRefreshViews_Click(Object sender, EventArgs e) {
            // Same as the table refresh: the cleared tag makes LoadViews run LoadViewList again.
            this.viewsTab.Tag = null;
            LoadViews();
        }

        #endregion

        #region UDV tab interface

        /// <summary>
        /// Abort the table list thread
        /// </summary>
        private void AbortTableListThread() {
            // Same pattern as AbortThread, bound to tableListThread; BuildTableTree calls it
            // before starting a new table list load.
            if (tableListThread != null) {
                if (tableListThread.IsAlive) {
                    try {
                        tableListThread.Abort();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// metaTree_NodeMouseClick
        /// </summary>
        private void metaTree_NodeMouseClick(Object sender, TreeNodeMouseClickEventArgs e) {
            // Assigning SelectedNode makes a right-click select the node before the context menu
            // opens, since menuMetaTreeActions_Opening reads SelectedNode. UpdateTablePreview is
            // also called because clicking the already-selected node raises no AfterSelect.
            metaTree.SelectedNode = e.Node;
            UpdateTablePreview();
            metaTree.Focus();
        }

        /// <summary>
        /// menuMetaTreeActions_Opening
        /// </summary>
        private void menuMetaTreeActions_Opening(Object sender, System.ComponentModel.CancelEventArgs e) {
            // Enables the menu item for table and schema nodes. For a table node btCreateTable
            // keeps the state metaTree_AfterSelect gave it, and with no selection nothing changes.
            TreeNode tn = metaTree.SelectedNode;
            if (tn != null) {
                if (tn.Tag is TableItem) {
                    menuBtCreateTable.Enabled = true;
                }
                else if (tn.Tag is SchemaItem) {
                    menuBtCreateTable.Enabled = true;
                    btCreateTable.Enabled = true;
                }
                else {
                    menuBtCreateTable.Enabled = false;
                    btCreateTable.Enabled = false;
                }
            }
        }

        /// <summary>
        /// LoadUDVs
        /// </summary>
        private void LoadViewList() {
            // Unlike the table list, views load synchronously on the UI thread, so a slow
            // viewListLoader blocks the control until it returns.
            btCreateView.Visible = viewState.CreateViewSupported;
            viewList.Items.Clear();
            gridViewColumns.Rows.Clear();
            lbLoadViewError.Visible = false;
            lbLoadingView.Visible = false;
            if (viewState.CreateViewSupported) {
                viewButtonPanel.Visible = true;
            }

            if (viewListLoader != null) {
                viewList.Items.Clear();
                // The request is built with a null item; each returned ViewItem becomes one list
                // entry whose Tag holds it for viewList_SelectedIndexChanged.
                LoadRequest<TreeItem, ViewItem> udvrequest = new LoadRequest<TreeItem, ViewItem>(null);
                viewListLoader(udvrequest);

                foreach (ViewItem bndUdvDefn in udvrequest.GetResults()) {
                    System.Windows.Forms.ListViewItem item = viewList.Items.Add(bndUdvDefn.GetViewName(), viewImageIndex);
                    item.Tag = bndUdvDefn;
                }
            }
        }

        /// <summary>
        /// udvTree_SelectedIndexChanged
        /// </summary>
        private void viewList_SelectedIndexChanged(Object sender, EventArgs e) {
            // With MultiSelect off, only the first selected item matters; a deselection (count 0)
            // leaves the previous columns on screen.
            if (viewList.SelectedItems.Count > 0) {
                lbLoadingView.Visible = false;
                lbLoadViewError.Visible = false;
                gridViewColumns.Rows.Clear();
                System.Windows.Forms.ListViewItem item = viewList.SelectedItems[0];
                ViewItem udvNode = item.Tag as ViewItem;
                if (udvNode != null && viewColumnLoader != null) {
                    AbortViewColumnThread();
                    // Same caching as for tables: a ViewItem keeps its columns after a successful
                    // load, the error text is prepared with the view name, and LoadViewColumns
                    // decides whether to show it.
                    if (udvNode.GetColumns() == null) {
                        lbLoadViewError.Text = String.Format(GetResourceManager().GetString(ViewColumnsLoadErrorKey), udvNode.GetViewName());
                        viewColumnThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(LoadViewColumns));
                        viewColumnThread.Start(udvNode);
                    }
                    else {
                        try {
                            Invoke(new EventHandler(FillViewColumns), new Object[] { udvNode.GetColumns() });
                        }
                        catch {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LoadUdvDefinition
        /// </summary>
        private void LoadViewColumns(Object state) {
            // Mirrors LoadTableColumns for views. An error text or zero columns shows
            // lbLoadViewError and leaves the columns uncached for a retry, an abort shows no
            // error, and a success fills the grid through FillViewColumns on the UI thread.
            ViewItem udvNode = (ViewItem)state;
            if (udvNode.GetColumns() == null) {
                bool busy = false;
                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingView, true);
                }
                catch {
                }
                try {
                    LoadRequest<ViewItem, ColumnInfo> udvdRequest = new LoadRequest<ViewItem, ColumnInfo>(udvNode);
                    viewColumnLoader(udvdRequest);
                    if (!String.IsNullOrEmpty(udvdRequest.GetError())
                        || udvdRequest.GetResults().Count == 0) {
                        busy = true;
                        return;
                    }
                    udvNode.SetColumns(udvdRequest.GetResults());
                }
                catch (Exception ex) {
                    busy = !(ex is ThreadAbortException);
                }
                finally {
                    try {
                        Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingView, false);
                    }
                    catch {
                    }
                    if (busy) {
                        try {
                            Invoke(new SetVisibleHandler(SetControlVisible), lbLoadViewError, true);
                        }
                        catch {
                        }
                    }
                }
            }

            if (udvNode.GetColumns() != null) {
                try {
                    Invoke(new EventHandler(FillViewColumns), new Object[] { udvNode.GetColumns() });
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Put column definition to udv table
        /// </summary>
        private void FillViewColumns(Object sender, EventArgs e) {
            // Same layout as FillTableColumns, using the same index fields, so gridViewColumns
            // must keep the same six-column order.
            lock (gridViewColumns) {
                gridViewColumns.Rows.Clear();
                foreach (ColumnInfo azDefinition in (IList<ColumnInfo>)sender) {
                    int row_num = gridViewColumns.Rows.Add();
                    DataGridViewRow row = gridViewColumns.Rows[row_num];
                    row.Cells[nameColumnIndex].Value = azDefinition.GetColumnName();
                    row.Cells[typeColumnIndex].Value = azDefinition.GetDataType();
                    row.Cells[sizeColumnIndex].Value = azDefinition.GetSize();
                    row.Cells[keyColumnIndex].Value = azDefinition.GetKey();
                    row.Cells[readOnlyColumnIndex].Value = azDefinition.GetReadOnly();
                    row.Cells[descColumnIndex].Value = azDefinition.GetDescription();
                }
            }
        }

        /// <summary>
        /// Abort the view column thread
        /// </summary>
        private void AbortViewColumnThread() {
            // Called before each new view column load, so only the latest selection's load keeps
            // running.
            if (viewColumnThread != null) {
                if (viewColumnThread.IsAlive) {
                    try {
                        viewColumnThread.Abort();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Create a new udv file
        /// </summary>
        private void btCreateView_Click(Object sender, EventArgs e) {
            // Runs the creator synchronously with a request holding no tree item. On a non-null,
            // successful result the views cache flag is cleared and the list is reloaded.
            if (viewCreator != null) {
                DefineRequest<TreeItem, DefinitionResult> azCreateRequest = new DefineRequest<TreeItem, DefinitionResult>(null);
                viewCreator(azCreateRequest);
                if (azCreateRequest.GetResult() != null && azCreateRequest.GetResult().IsSuccess()) {
                    this.viewsTab.Tag = null;
                    LoadViews();
                }
            }
        }

        #endregion

        #region Metadata Explorer behavior

        /// <summary>
        /// Table meta tree
        /// </summary>
        private void LoadTables() {
            // The Tag acts as a "built" flag. It is set as soon as BuildTableTree has started the
            // loading thread, so a load that later fails still counts as built until Refresh, a
            // table creation or ClearTabTags resets it.
            lock (tablesTab) {
                if (tablesTab.Tag == null) {
                    BuildTableTree();
                    tablesTab.Tag = "Cached";
                }
            }
        }

        /// <summary>
        /// Userdefined view tree 
        /// </summary>
        private void LoadViews() {
            // Same cache flag for the views tab; here LoadViewList has fully finished before the
            // tag is set.
            lock (viewsTab) {
                if (viewsTab.Tag == null) {
                    LoadViewList();
                    viewsTab.Tag = "Cached";
                }
            }
        }


        /// <summary>
        /// Set write sql query context
        /// </summary>
        private void SetQueryText(object sender, EventArgs e) {
            // Invoked from LoadDdl with the generated string as sender; a sender that is not a
            // string casts to null, which leaves the box empty.
            lock (queryTextBox) {
                queryTextBox.Text = sender as String;
            }
        }

        /// <summary>
        /// Reset the table tree and start loading the table list
        /// </summary>
        private void BuildTableTree() {
            // Resets the whole table side (tree, column grid and every status label), then starts
            // a fresh load on tableListThread. The create button stays disabled until a table or
            // schema node is selected.
            btCreateTable.Visible = viewState.CreateTableSupported;
            menuBtCreateTable.Visible = viewState.CreateTableSupported;
            btCreateTable.Enabled = false;
            gridTableColumns.Rows.Clear();
            metaTree.Nodes.Clear();

            lbLoadingColumns.Visible = false;
            lbLoadColumnsError.Visible = false;
            lbLoadingQueryData.Visible = false;
            lbQueryError.Visible = false;
            lbLoadingTables.Visible = false;
            lbTableLoadFailure.Visible = false;

            if (viewState.CreateTableSupported) {
                tableButtonPanel.Visible = true;
            }
            if (tableListLoader != null) {
                metaTree.Nodes.Clear();
                AbortTableListThread();
                tableListThread = new System.Threading.Thread(new System.Threading.ThreadStart(LoadTableList));
                tableListThread.Start();
            }
        }

        /// <summary>
        /// BuildMetaDataTree
        /// </summary>
        private void LoadTableList() {
            // Runs on tableListThread. Any exception from the loader is swallowed and leaves the
            // list empty, which shows the failure label, the same outcome as a loader that returns
            // no tables.
            List<TableItem> tableDefinitions = new List<TableItem>();
            try {
                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingTables, true);
                }
                catch {
                }

                try {
                    LoadRequest<SchemaItem, TableItem> tableListReqeust = new LoadRequest<SchemaItem, TableItem>(null);
                    tableListLoader(tableListReqeust);
                    // The cast requires the results to be a List<TableItem> at runtime; any other
                    // type throws, and the catch treats it as an empty list.
                    tableDefinitions = ((List<TableItem>)tableListReqeust.GetResults());
                }
                catch {
                }
            }
            finally {
                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbLoadingTables, false);
                }
                catch {
                }
            }
            // The tree is filled only with at least one table; otherwise the failure label
            // replaces the loading label.
            if (tableDefinitions.Count > 0) {
                try {
                    Invoke(new EventHandler(AddTablesToTree), new Object[] { tableDefinitions });
                }
                catch {
                }
            }
            else {
                try {
                    Invoke(new SetVisibleHandler(SetControlVisible), lbTableLoadFailure, true);
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Append new table definition to meta tree
        /// </summary>
        private void AddTablesToTree(Object sender, EventArgs e) {
            // Runs on the UI thread through Invoke with the loaded list as sender. Each new
            // TableItem takes its catalog and schema codes from the tree nodes, so their casing
            // follows the first spelling FindOrAddNode saw.
            lock (metaTree) {
                foreach (TableItem tableDefinition in (IList<TableItem>)sender) {
                    // The loader's items take one of three shapes: catalog and schema, catalog
                    // only, or neither. An item with a schema but no catalog falls into the last
                    // branch and is placed at the root; its schema is kept on the node's Tag.
                    if (tableDefinition.GetCatalog() != null && tableDefinition.GetSchema() != null) {
                        TreeNode cn = FindOrAddNode(null, tableDefinition.GetCatalog());
                        TreeNode sn = FindOrAddNode(cn, tableDefinition.GetSchema());
                        TreeNode node = sn.Nodes.Add(tableDefinition.GetTableName());
                        // Case-sensitive comparison: only exactly "TABLE" gets the table image,
                        // while "table", "VIEW" or null get the view image.
                        if (String.Equals(tableDefinition.GetTableType(), "TABLE")) {
                            node.ImageIndex = tableImageIndex;
                            node.SelectedImageIndex = tableImageIndex;
                        }
                        else {
                            node.ImageIndex = viewImageIndex;
                            node.SelectedImageIndex = viewImageIndex;
                        }
                        // New TableItems hold no columns, so after any rebuild each table's
                        // columns are loaded again on its next selection.
                        node.Tag = new TableItem((cn.Tag as TreeItem).GetCode(), (sn.Tag as TreeItem).GetCode(), tableDefinition.GetTableName(), tableDefinition.GetTableType());
                    }
                    else if (tableDefinition.GetCatalog() != null && tableDefinition.GetSchema() == null) {
                        TreeNode cn = FindOrAddNode(null, tableDefinition.GetCatalog());
                        TreeNode node = cn.Nodes.Add(tableDefinition.GetTableName());
                        if (String.Equals(tableDefinition.GetTableType(), "TABLE")) {
                            node.ImageIndex = tableImageIndex;
                            node.SelectedImageIndex = tableImageIndex;
                        }
                        else {
                            node.ImageIndex = viewImageIndex;
                            node.SelectedImageIndex = viewImageIndex;
                        }
                        node.Tag = new TableItem((cn.Tag as TreeItem).GetCode(), null, tableDefinition.GetTableName(), tableDefinition.GetTableType());
                    }
                    else {
                        TreeNode node = metaTree.Nodes.Add(tableDefinition.GetTableName());
                        if (String.Equals(tableDefinition.GetTableType(), "TABLE")) {
                            node.ImageIndex = tableImageIndex;
                            node.SelectedImageIndex = tableImageIndex;
                        }
                        else {
                            node.ImageIndex = viewImageIndex;
                            node.SelectedImageIndex = viewImageIndex;
                        }
                        node.Tag = new TableItem(null, tableDefinition.GetSchema(), tableDefinition.GetTableName(), tableDefinition.GetTableType());
                    }
                }
            }
            // Selecting the first root raises AfterSelect, which for a catalog node clears the
            // grids and disables the create button.
            if (metaTree.Nodes.Count > 0) {
                metaTree.ExpandAll();
                metaTree.SelectedNode = metaTree.Nodes[0];
                metaTree.Focus();
                metaTree.Select();
            }
        }

        #endregion

        #region Generated code by Visual stdio
        /// <summary>
        /// Builds every child control. viewsTab is created but not added to mainTabs, which OnLoad
        /// does on demand. Images are added in the fixed order the image index fields rely on, and
        /// the row-limit combo is a drop-down list preset to its first value, 100.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            mainTabs = new System.Windows.Forms.TabControl();
            tablesTab = new System.Windows.Forms.TabPage();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.tabInformationPages = new System.Windows.Forms.TabControl();
            tabMetadataPage = new System.Windows.Forms.TabPage();
            tabQueryPage = new System.Windows.Forms.TabPage();
            this.tableButtonPanel = new System.Windows.Forms.Panel();
            this.lbLoadingTables = new System.Windows.Forms.Label();
            lbTableLoadFailure = new System.Windows.Forms.Label();
            btCreateTable = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btRefreshTables = new System.Windows.Forms.Button();
            this.metaTree = new System.Windows.Forms.TreeView();
            this.menuMetaTreeActions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuBtCreateTable = new System.Windows.Forms.ToolStripMenuItem();
            lbLoadingColumns = new System.Windows.Forms.Label();
            this.lbLoadColumnsError = new System.Windows.Forms.Label();
            this.lbLoadingQueryData = new System.Windows.Forms.Label();
            this.lbQueryError = new System.Windows.Forms.Label();
            gridTableColumns = new System.Windows.Forms.DataGridView();
            tableColumnNameHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            tableColumnTypeHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableColumnSizeHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableColumnKeyHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableColumnReadOnlyHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableColumnDescHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridQueryResult = new System.Windows.Forms.DataGridView();
            this.viewsTab = new System.Windows.Forms.TabPage();
            this.splitContainerViews = new System.Windows.Forms.SplitContainer();
            viewButtonPanel = new System.Windows.Forms.Panel();
            this.btCreateView = new System.Windows.Forms.Button();
            this.btRefreshViews = new System.Windows.Forms.Button();
            viewList = new System.Windows.Forms.ListView();
            this.lbLoadingView = new System.Windows.Forms.Label();
            lbLoadViewError = new System.Windows.Forms.Label();
            this.gridViewColumns = new System.Windows.Forms.DataGridView();
            this.viewColumnNameHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewColumnTypeHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewColumnSizeHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewColumnKeyHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewColumnReadOnlyHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewColumnDescHeader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainerQuery = new System.Windows.Forms.SplitContainer();
            this.btExecute = new System.Windows.Forms.Button();
            lbLimit = new System.Windows.Forms.Label();
            this.rowLimitSelection = new System.Windows.Forms.ComboBox();
            this.queryTextBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelViews = new System.Windows.Forms.TableLayoutPanel();
            mainTabs.SuspendLayout();
            tablesTab.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tableButtonPanel.SuspendLayout();
            this.menuMetaTreeActions.SuspendLayout();
            this.viewsTab.SuspendLayout();
            this.splitContainerViews.Panel1.SuspendLayout();
            this.splitContainerViews.Panel2.SuspendLayout();
            this.splitContainerViews.SuspendLayout();
            viewButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_catalog.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_schema.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_table.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_view.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_add_table.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_add_view.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_refresh.png"))));
            this.imageList.Images.Add(((System.Drawing.Bitmap)(GetResourceManager().GetObject("odbc_dsn_bg.png"))));
            // 
            // mainTabs
            // 
            mainTabs.Controls.Add(tablesTab);
            mainTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            mainTabs.Location = new System.Drawing.Point(0, 0);
            mainTabs.Name = "uv";
            mainTabs.SelectedIndex = 0;
            mainTabs.Size = new System.Drawing.Size(629, 417);
            mainTabs.TabIndex = 0;
            // 
            // tablesTab
            // 
            tablesTab.Controls.Add(this.splitContainer);
            tablesTab.Location = new System.Drawing.Point(4, 22);
            tablesTab.Name = "uT";
            tablesTab.Padding = new System.Windows.Forms.Padding(3);
            tablesTab.Size = new System.Drawing.Size(621, 391);
            tablesTab.TabIndex = 0;
            tablesTab.Text = GetResourceManager().GetString(TabTableKey);
            tablesTab.UseVisualStyleBackColor = true;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(3, 3);
            this.splitContainer.Name = "CC";
            // 
            // tabMetadataPage
            // 
            tabMetadataPage.Controls.Add(lbLoadingColumns);
            tabMetadataPage.Controls.Add(this.lbLoadColumnsError);
            tabMetadataPage.Controls.Add(gridTableColumns);
            tabMetadataPage.Dock = System.Windows.Forms.DockStyle.Fill;
            tabMetadataPage.Margin = new System.Windows.Forms.Padding(0);
            tabMetadataPage.Name = "Cp";
            tabMetadataPage.TabIndex = 1;
            tabMetadataPage.Text = GetResourceManager().GetString(MetadataTabKey);
            // 
            // splitContainerQuery
            // 
            this.splitContainerQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerQuery.Location = new System.Drawing.Point(0, 0);
            this.splitContainerQuery.Name = "JW";
            this.splitContainerQuery.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerQuery.Size = new System.Drawing.Size(800, 450);
            this.splitContainerQuery.SplitterDistance = 80;
            this.splitContainerQuery.Panel1MinSize = 80;
            this.splitContainerQuery.TabIndex = 1;
            // 
            // btExecute
            // 
            this.btExecute.Location = new System.Drawing.Point(0, 3);
            this.btExecute.Name = "JX";
            this.btExecute.Size = new System.Drawing.Size(75, 23);
            this.btExecute.TabIndex = 0;
            this.btExecute.Text = GetResourceManager().GetString(ExecuteButtonKey);
            this.btExecute.ForeColor = System.Drawing.Color.White;
            this.btExecute.UseVisualStyleBackColor = true;
            this.btExecute.BackgroundImage = this.imageList.Images[7];
            this.btExecute.BackgroundImageLayout = ImageLayout.Stretch;
            this.btExecute.TextImageRelation = TextImageRelation.TextAboveImage;

            // 
            // lbLimit
            // 
            lbLimit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right));
            lbLimit.Location = new System.Drawing.Point(708, 7);
            lbLimit.Name = "Jn";
            lbLimit.Size = new System.Drawing.Size(42, 16);
            lbLimit.TabIndex = 1;
            lbLimit.Text = GetResourceManager().GetString(LimitLabelKey);
            // 
            // rowLimitSelection
            // 
            this.rowLimitSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.rowLimitSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.rowLimitSelection.Items.AddRange(new Object[] {
            100,
            200,
            500});
            this.rowLimitSelection.SelectedIndex = 0;
            this.rowLimitSelection.FormattingEnabled = true;
            this.rowLimitSelection.Location = new System.Drawing.Point(749, 3);
            this.rowLimitSelection.Name = "Jr";
            this.rowLimitSelection.Size = new System.Drawing.Size(50, 21);
            this.rowLimitSelection.TabIndex = 2;
            // 
            // queryTextBox
            // 
            this.queryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.queryTextBox.Location = new System.Drawing.Point(0, 27);
            this.queryTextBox.Multiline = true;
            this.queryTextBox.Name = "Jo";
            this.queryTextBox.Size = new System.Drawing.Size(800, 62);
            this.queryTextBox.TabIndex = 3;
            // 
            // panel1
            // 
            this.splitContainerQuery.Panel1.Controls.Add(this.queryTextBox);
            this.splitContainerQuery.Panel1.Controls.Add(this.rowLimitSelection);
            this.splitContainerQuery.Panel1.Controls.Add(lbLimit);
            this.splitContainerQuery.Panel1.Controls.Add(this.btExecute);
            this.splitContainerQuery.Panel1.Cursor = System.Windows.Forms.Cursors.Default;
            // 
            // panel2
            // 
            this.splitContainerQuery.Panel2.Controls.Add(this.lbLoadingQueryData);
            this.splitContainerQuery.Panel2.Controls.Add(this.lbQueryError);
            this.splitContainerQuery.Panel2.Controls.Add(this.gridQueryResult);
            this.splitContainerQuery.Panel2.Cursor = System.Windows.Forms.Cursors.Default;
            // 
            // tabQueryPage
            // 
            tabQueryPage.Controls.Add(this.splitContainerQuery);
            tabQueryPage.Dock = System.Windows.Forms.DockStyle.Fill;
            tabQueryPage.Margin = new System.Windows.Forms.Padding(0);
            tabQueryPage.Name = "Ce";
            tabQueryPage.TabIndex = 2;
            tabQueryPage.Text = GetResourceManager().GetString(QueryTabKey);
            // 
            // tpDataView
            // 
            this.tabInformationPages.Controls.Add(tabMetadataPage);
            this.tabInformationPages.Controls.Add(tabQueryPage);
            this.tabInformationPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabInformationPages.Name = "tpDataView";
            this.tabInformationPages.SelectedIndex = 0;
            this.tabInformationPages.TabIndex = 0;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.lbLoadingTables);
            this.splitContainer.Panel1.Controls.Add(lbTableLoadFailure);
            this.splitContainer.Panel1.Controls.Add(this.tableLayoutPanel);
            this.splitContainer.Panel1MinSize = 120;
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.tabInformationPages);
            this.splitContainer.Size = new System.Drawing.Size(615, 385);
            this.splitContainer.SplitterDistance = 190;
            this.splitContainer.TabIndex = 4;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Controls.Add(this.metaTree, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tableButtonPanel, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            // 
            // tableButtonPanel
            // 
            this.tableButtonPanel.Controls.Add(btCreateTable);
            this.tableButtonPanel.Controls.Add(this.btRefreshTables);
            this.tableButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableButtonPanel.Location = new System.Drawing.Point(0, 359);
            this.tableButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableButtonPanel.Name = "Ci";
            this.tableButtonPanel.Size = new System.Drawing.Size(190, 26);
            this.tableButtonPanel.Visible = false;
            this.tableButtonPanel.TabIndex = 1;
            // 
            // lbLoadingTables
            // 
            this.lbLoadingTables.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLoadingTables.Location = new System.Drawing.Point(15, 147);
            this.lbLoadingTables.Name = "Cd";
            this.lbLoadingTables.Size = new System.Drawing.Size(150, 17);
            this.lbLoadingTables.TabIndex = 2;
            this.lbLoadingTables.Text = GetResourceManager().GetString(TableLoadingKey);
            this.lbLoadingTables.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbLoadingTables.Visible = false;
            // 
            // lbTableLoadFailure
            // 
            lbTableLoadFailure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            lbTableLoadFailure.Location = new System.Drawing.Point(10, 147);
            lbTableLoadFailure.Name = "Cz";
            lbTableLoadFailure.Size = new System.Drawing.Size(150, 40);
            lbTableLoadFailure.TabIndex = 2;
            lbTableLoadFailure.Text = GetResourceManager().GetString(TableLoadFailedKey);
            lbTableLoadFailure.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbTableLoadFailure.Visible = false;
            // 
            // btCreateTable
            // 
            btCreateTable.AutoSize = true;
            btCreateTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            btCreateTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            btCreateTable.ImageIndex = 4;
            btCreateTable.ImageList = this.imageList;
            btCreateTable.Location = new System.Drawing.Point(0, 3);
            btCreateTable.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            btCreateTable.Name = "uz";
            btCreateTable.MaximumSize = new System.Drawing.Size(150, 24);
            btCreateTable.TabIndex = 0;
            btCreateTable.Text = GetResourceManager().GetString(DefineNewTableKey);
            btCreateTable.TextImageRelation = TextImageRelation.ImageBeforeText;
            btCreateTable.UseVisualStyleBackColor = true;
            btCreateTable.Visible = false;
            // 
            // btRefreshTables
            // 
            this.btRefreshTables.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btRefreshTables.ImageIndex = 6;
            this.btRefreshTables.ImageList = this.imageList;
            this.btRefreshTables.Location = new System.Drawing.Point(166, 3);
            this.btRefreshTables.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.btRefreshTables.Name = "Cm";
            this.btRefreshTables.Size = new System.Drawing.Size(24, 24);
            this.btRefreshTables.TabIndex = 1;
            this.btRefreshTables.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btRefreshTables.UseVisualStyleBackColor = true;
            this.btRefreshTables.Visible = false;
            // 
            // metaTree
            // 
            this.metaTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.metaTree.ContextMenuStrip = this.menuMetaTreeActions;
            this.metaTree.HideSelection = false;
            this.metaTree.ImageIndex = 0;
            this.metaTree.ImageList = this.imageList;
            this.metaTree.Location = new System.Drawing.Point(0, 0);
            this.metaTree.Margin = new System.Windows.Forms.Padding(0);
            this.metaTree.Name = "ud";
            this.metaTree.SelectedImageIndex = 0;
            this.metaTree.ShowLines = false;
            this.metaTree.Size = new System.Drawing.Size(190, 359);
            this.metaTree.TabIndex = 0;
            // 
            // menuMetaTreeActions
            // 
            this.menuMetaTreeActions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuBtCreateTable});
            this.menuMetaTreeActions.Name = "CW";
            this.menuMetaTreeActions.Size = new System.Drawing.Size(166, 26);
            // 
            // menuBtCreateTable
            // 
            this.menuBtCreateTable.Name = "menuBtCreateTable";
            this.menuBtCreateTable.Size = new System.Drawing.Size(165, 22);
            this.menuBtCreateTable.Text = GetResourceManager().GetString(DefineNewTableKey);
            this.menuBtCreateTable.Visible = false;
            // 
            // lbLoadingColumns
            // 
            lbLoadingColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            lbLoadingColumns.Location = new System.Drawing.Point(30, 30);
            lbLoadingColumns.Name = "Jh";
            lbLoadingColumns.Size = new System.Drawing.Size(150, 17);
            lbLoadingColumns.TabIndex = 1;
            lbLoadingColumns.Text = GetResourceManager().GetString(TableColumnsLoadingKey);
            lbLoadingColumns.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbLoadingColumns.BackColor = System.Drawing.SystemColors.Window;
            lbLoadingColumns.Visible = false;
            // 
            // lbLoadColumnsError
            // 
            this.lbLoadColumnsError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLoadColumnsError.Location = new System.Drawing.Point(30, 30);
            this.lbLoadColumnsError.Name = "Ju";
            this.lbLoadColumnsError.Size = new System.Drawing.Size(150, 25);
            this.lbLoadColumnsError.TabIndex = 1;
            this.lbLoadColumnsError.Text = "";
            this.lbLoadColumnsError.BackColor = System.Drawing.SystemColors.Window;
            this.lbLoadColumnsError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbLoadColumnsError.Visible = false;
            // 
            // lbLoadingQueryData
            // 
            this.lbLoadingQueryData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLoadingQueryData.Location = new System.Drawing.Point(30, 30);
            this.lbLoadingQueryData.Name = "lbLoadingTableColumns";
            this.lbLoadingQueryData.Size = new System.Drawing.Size(150, 17);
            this.lbLoadingQueryData.TabIndex = 1;
            this.lbLoadingQueryData.Text = GetResourceManager().GetString(TableQueryDataLoadingKey);
            this.lbLoadingQueryData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbLoadingQueryData.BackColor = System.Drawing.SystemColors.Window;
            this.lbLoadingQueryData.Visible = false;
            // 
            // lbQueryError
            // 
            this.lbQueryError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbQueryError.Location = new System.Drawing.Point(30, 30);
            this.lbQueryError.Name = "JJ";
            this.lbQueryError.Size = new System.Drawing.Size(150, 25);
            this.lbQueryError.TabIndex = 1;
            this.lbQueryError.Text = "";
            this.lbQueryError.BackColor = System.Drawing.SystemColors.Window;
            this.lbQueryError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbQueryError.Visible = false;
            // 
            // gridTableColumns
            // 
            gridTableColumns.AllowUserToAddRows = false;
            gridTableColumns.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            gridTableColumns.BackgroundColor = System.Drawing.SystemColors.Window;
            gridTableColumns.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            gridTableColumns.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            gridTableColumns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridTableColumns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            tableColumnNameHeader,
            tableColumnTypeHeader,
            this.tableColumnSizeHeader,
            this.tableColumnKeyHeader,
            this.tableColumnReadOnlyHeader,
            this.tableColumnDescHeader});
            gridTableColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            gridTableColumns.GridColor = System.Drawing.SystemColors.Control;
            gridTableColumns.Location = new System.Drawing.Point(0, 0);
            gridTableColumns.MultiSelect = false;
            gridTableColumns.Name = "Ch";
            gridTableColumns.ReadOnly = true;
            gridTableColumns.RowHeadersVisible = false;
            gridTableColumns.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            gridTableColumns.Size = new System.Drawing.Size(421, 385);
            gridTableColumns.TabIndex = 0;
            // 
            // tableColumnNameHeader
            // 
            tableColumnNameHeader.HeaderText = GetResourceManager().GetString(TableGridColumnNameKey);
            tableColumnNameHeader.Name = "tableNameColumn";
            tableColumnNameHeader.ReadOnly = true;
            tableColumnNameHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tableColumnTypeHeader
            // 
            tableColumnTypeHeader.HeaderText = GetResourceManager().GetString(TableGridColumnTypeKey);
            tableColumnTypeHeader.Name = "tableTypeColumn";
            tableColumnTypeHeader.ReadOnly = true;
            tableColumnTypeHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            tableColumnTypeHeader.Width = 65;
            // 
            // tableColumnSizeHeader
            //
            this.tableColumnSizeHeader.HeaderText = GetResourceManager().GetString(TableGridColumnSizeKey);
            this.tableColumnSizeHeader.Name = "tableSizeColumn";
            this.tableColumnSizeHeader.ReadOnly = true;
            this.tableColumnSizeHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableColumnSizeHeader.Width = 40;
            // 
            // tableColumnKeyHeader
            // 
            this.tableColumnKeyHeader.HeaderText = GetResourceManager().GetString(TableGridColumnKeyKey);
            this.tableColumnKeyHeader.Name = "tableKeyColumn";
            this.tableColumnKeyHeader.ReadOnly = true;
            this.tableColumnKeyHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableColumnKeyHeader.Width = 40;
            // 
            // tableColumnReadOnlyHeader
            // 
            this.tableColumnReadOnlyHeader.HeaderText = GetResourceManager().GetString(TableGridColumnReadOnlyKey);
            this.tableColumnReadOnlyHeader.Name = "tableReadonlyColumn";
            this.tableColumnReadOnlyHeader.ReadOnly = true;
            this.tableColumnReadOnlyHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableColumnReadOnlyHeader.Width = 65;
            // 
            // tableColumnDescHeader
            // 
            this.tableColumnDescHeader.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.tableColumnDescHeader.HeaderText = GetResourceManager().GetString(TableGridColumnDescKey);
            this.tableColumnDescHeader.Name = "tableDescColumn";
            this.tableColumnDescHeader.ReadOnly = true;
            this.tableColumnDescHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // gridQueryResult
            // 
            this.gridQueryResult.AllowUserToAddRows = false;
            this.gridQueryResult.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gridQueryResult.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridQueryResult.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridQueryResult.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.gridQueryResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridQueryResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridQueryResult.GridColor = System.Drawing.SystemColors.Control;
            this.gridQueryResult.Location = new System.Drawing.Point(0, 0);
            this.gridQueryResult.MultiSelect = false;
            this.gridQueryResult.Name = "listTableColumns";
            this.gridQueryResult.ReadOnly = true;
            this.gridQueryResult.RowHeadersVisible = false;
            this.gridQueryResult.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.gridQueryResult.Size = new System.Drawing.Size(421, 385);
            this.gridQueryResult.TabIndex = 0;
            // 
            // viewsTab
            // 
            this.viewsTab.Controls.Add(this.splitContainerViews);
            this.viewsTab.Location = new System.Drawing.Point(4, 22);
            this.viewsTab.Name = "ui";
            this.viewsTab.Padding = new System.Windows.Forms.Padding(3);
            this.viewsTab.Size = new System.Drawing.Size(621, 391);
            this.viewsTab.TabIndex = 1;
            this.viewsTab.Text = GetResourceManager().GetString(TabViewKey);
            this.viewsTab.UseVisualStyleBackColor = true;
            // 
            // splitContainerViews
            // 
            this.splitContainerViews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerViews.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerViews.Location = new System.Drawing.Point(3, 3);
            this.splitContainerViews.Name = "CA";
            // 
            // splitContainerViews.Panel1
            // 
            this.splitContainerViews.Panel1.Controls.Add(tableLayoutPanelViews);
            this.splitContainerViews.Panel1MinSize = 120;
            // 
            // splitContainerViews.Panel2
            // 
            this.splitContainerViews.Panel2.Controls.Add(this.lbLoadingView);
            this.splitContainerViews.Panel2.Controls.Add(lbLoadViewError);
            this.splitContainerViews.Panel2.Controls.Add(this.gridViewColumns);
            this.splitContainerViews.Size = new System.Drawing.Size(615, 385);
            this.splitContainerViews.SplitterDistance = 190;
            this.splitContainerViews.TabIndex = 5;
            // 
            // tableLayoutPanelViews
            // 
            tableLayoutPanelViews.Controls.Add(viewList, 0, 0);
            tableLayoutPanelViews.Controls.Add(viewButtonPanel, 0, 1);
            tableLayoutPanelViews.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelViews.RowCount = 2;
            tableLayoutPanelViews.ColumnCount = 1;
            tableLayoutPanelViews.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelViews.RowStyles.Add(new System.Windows.Forms.RowStyle());
            // 
            // viewButtonPanel
            // 
            viewButtonPanel.Controls.Add(this.btCreateView);
            viewButtonPanel.Controls.Add(this.btRefreshViews);
            viewButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            viewButtonPanel.Location = new System.Drawing.Point(0, 359);
            viewButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            viewButtonPanel.Name = "Js";
            viewButtonPanel.Size = new System.Drawing.Size(190, 26);
            viewButtonPanel.Visible = false;
            viewButtonPanel.TabIndex = 1;
            // 
            // btCreateView
            // 
            this.btCreateView.AutoSize = true;
            this.btCreateView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btCreateView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btCreateView.ImageIndex = 5;
            this.btCreateView.ImageList = this.imageList;
            this.btCreateView.Location = new System.Drawing.Point(0, 3);
            this.btCreateView.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.btCreateView.Name = "JA";
            this.btCreateView.MaximumSize = new System.Drawing.Size(150, 24);
            this.btCreateView.TabIndex = 0;
            this.btCreateView.Text = GetResourceManager().GetString(DefineNewViewKey);
            this.btCreateView.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btCreateView.UseVisualStyleBackColor = true;
            this.btCreateView.Visible = false;
            // 
            // btRefreshViews
            // 
            this.btRefreshViews.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btRefreshViews.ImageIndex = 6;
            this.btRefreshViews.ImageList = this.imageList;
            this.btRefreshViews.Location = new System.Drawing.Point(166, 3);
            this.btRefreshViews.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.btRefreshViews.Name = "Jm";
            this.btRefreshViews.Size = new System.Drawing.Size(24, 24);
            this.btRefreshViews.TabIndex = 1;
            this.btRefreshViews.UseVisualStyleBackColor = true;
            this.btRefreshViews.Visible = false;
            // 
            // viewList
            // 
            viewList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            viewList.FullRowSelect = true;
            viewList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            viewList.HideSelection = false;
            viewList.Location = new System.Drawing.Point(0, 0);
            viewList.Margin = new System.Windows.Forms.Padding(0);
            viewList.MultiSelect = false;
            viewList.Name = "Cy";
            viewList.Size = new System.Drawing.Size(190, 359);
            viewList.SmallImageList = this.imageList;
            viewList.TabIndex = 0;
            viewList.UseCompatibleStateImageBehavior = false;
            viewList.View = System.Windows.Forms.View.List;
            // 
            // lbLoadingView
            // 
            this.lbLoadingView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLoadingView.Location = new System.Drawing.Point(132, 147);
            this.lbLoadingView.Name = "JL";
            this.lbLoadingView.Size = new System.Drawing.Size(185, 17);
            this.lbLoadingView.TabIndex = 1;
            this.lbLoadingView.Text = GetResourceManager().GetString(ViewColumnsLoadingKey);
            this.lbLoadingView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbLoadingView.Visible = false;
            // 
            // lbLoadViewError
            // 
            lbLoadViewError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            lbLoadViewError.Location = new System.Drawing.Point(132, 147);
            lbLoadViewError.Name = "Jy";
            lbLoadViewError.Size = new System.Drawing.Size(185, 17);
            lbLoadViewError.TabIndex = 1;
            lbLoadViewError.Text = "";
            lbLoadViewError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbLoadViewError.Visible = false;
            // 
            // gridViewColumns
            // 
            this.gridViewColumns.AllowUserToAddRows = false;
            this.gridViewColumns.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gridViewColumns.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridViewColumns.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridViewColumns.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.gridViewColumns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridViewColumns.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.viewColumnNameHeader,
            this.viewColumnTypeHeader,
            this.viewColumnSizeHeader,
            this.viewColumnKeyHeader,
            this.viewColumnReadOnlyHeader,
            this.viewColumnDescHeader});
            this.gridViewColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridViewColumns.GridColor = System.Drawing.SystemColors.Control;
            this.gridViewColumns.Location = new System.Drawing.Point(0, 0);
            this.gridViewColumns.MultiSelect = false;
            this.gridViewColumns.Name = "CL";
            this.gridViewColumns.ReadOnly = true;
            this.gridViewColumns.RowHeadersVisible = false;
            this.gridViewColumns.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.gridViewColumns.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.gridViewColumns.Size = new System.Drawing.Size(421, 385);
            this.gridViewColumns.TabIndex = 0;
            // 
            // viewColumnNameHeader
            // 
            this.viewColumnNameHeader.HeaderText = GetResourceManager().GetString(ViewGridColumnNameKey);
            this.viewColumnNameHeader.Name = "viewNameColunm";
            this.viewColumnNameHeader.ReadOnly = true;
            this.viewColumnNameHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // viewColumnTypeHeader
            // 
            this.viewColumnTypeHeader.HeaderText = GetResourceManager().GetString(ViewGridColumnTypeKey);
            this.viewColumnTypeHeader.Name = "viewTypeColumn";
            this.viewColumnTypeHeader.ReadOnly = true;
            this.viewColumnTypeHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewColumnTypeHeader.Width = 65;
            // 
            // viewColumnSizeHeader
            // 
            this.viewColumnSizeHeader.HeaderText = GetResourceManager().GetString(ViewGridColumnSizeKey);
            this.viewColumnSizeHeader.Name = "viewSizeColumn";
            this.viewColumnSizeHeader.ReadOnly = true;
            this.viewColumnSizeHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewColumnSizeHeader.Width = 40;
            // 
            // viewColumnKeyHeader
            // 
            this.viewColumnKeyHeader.HeaderText = GetResourceManager().GetString(ViewGridColumnKeyKey);
            this.viewColumnKeyHeader.Name = "viewKeyColumn";
            this.viewColumnKeyHeader.ReadOnly = true;
            this.viewColumnKeyHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewColumnKeyHeader.Width = 40;
            // 
            // viewColumnReadOnlyHeader
            // 
            this.viewColumnReadOnlyHeader.HeaderText = GetResourceManager().GetString(ViewGridColumnReadOnlyKey);
            this.viewColumnReadOnlyHeader.Name = "viewReadonlyColumn";
            this.viewColumnReadOnlyHeader.ReadOnly = true;
            this.viewColumnReadOnlyHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewColumnReadOnlyHeader.Width = 65;
            // 
            // viewColumnDescHeader
            // 
            this.viewColumnDescHeader.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.viewColumnDescHeader.HeaderText = GetResourceManager().GetString(ViewGridColumnDescKey);
            this.viewColumnDescHeader.Name = "viewDescColumn";
            this.viewColumnDescHeader.ReadOnly = true;
            this.viewColumnDescHeader.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Component
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(mainTabs);
            this.Name = "XN";
            this.Size = new System.Drawing.Size(629, 417);
            mainTabs.ResumeLayout(false);
            tablesTab.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.splitContainerQuery.Panel1.ResumeLayout(false);
            this.splitContainerQuery.Panel2.ResumeLayout(false);
            this.splitContainerQuery.ResumeLayout(false);
            this.tableButtonPanel.ResumeLayout(false);
            this.menuMetaTreeActions.ResumeLayout(false);
            this.viewsTab.ResumeLayout(false);
            this.splitContainerViews.Panel1.ResumeLayout(false);
            this.splitContainerViews.Panel2.ResumeLayout(false);
            this.splitContainerViews.ResumeLayout(false);
            viewButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        
        #region Id

        /// <summary>
        /// Tables meta tree
        /// </summary>
        private System.Windows.Forms.TabControl mainTabs;
        /// <summary>
        /// tablesTab.Tag and viewsTab.Tag serve as cache flags: null means the content must be
        /// rebuilt, and "Cached" makes LoadTables or LoadViews skip it. Both tabs are also the lock
        /// objects for those methods.
        /// </summary>
        private System.Windows.Forms.TabPage tablesTab;
        /// <summary>
        /// Added to mainTabs only in OnLoad, and only when ViewsSupported is true.
        /// </summary>
        private System.Windows.Forms.TabPage viewsTab;
        private System.Windows.Forms.DataGridView gridTableColumns;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableColumnNameHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableColumnTypeHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableColumnSizeHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableColumnKeyHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableColumnReadOnlyHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn tableColumnDescHeader;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel tableButtonPanel;
        private System.Windows.Forms.Button btRefreshTables;
        private System.Windows.Forms.Label lbLoadingTables;
        private System.Windows.Forms.Label lbTableLoadFailure;
        private System.Windows.Forms.Button btCreateTable;
        /// <summary>
        /// Node Tags are CatalogItem, SchemaItem or TableItem, and the handlers branch on the Tag
        /// type to decide what a selection means.
        /// </summary>
        private System.Windows.Forms.TreeView metaTree;
        private System.Windows.Forms.ContextMenuStrip menuMetaTreeActions;
        private System.Windows.Forms.ToolStripMenuItem menuBtCreateTable;
        private System.Windows.Forms.Label lbLoadingQueryData;
        private System.Windows.Forms.Label lbLoadingColumns;
        private System.Windows.Forms.TabControl tabInformationPages;
        private System.Windows.Forms.TabPage tabMetadataPage;
        private System.Windows.Forms.TabPage tabQueryPage;
        private System.Windows.Forms.DataGridView gridQueryResult;
        private System.Windows.Forms.Label lbLoadColumnsError;
        private System.Windows.Forms.Label lbQueryError;

        /// <summary>
        /// Udv tree
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerViews;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelViews;
        private System.Windows.Forms.Panel viewButtonPanel;
        private System.Windows.Forms.Button btRefreshViews;
        private System.Windows.Forms.Button btCreateView;
        private System.Windows.Forms.Label lbLoadViewError;
        private System.Windows.Forms.Label lbLoadingView;
        /// <summary>
        /// Each item's Tag holds its ViewItem, whose cached columns survive until the list is
        /// rebuilt.
        /// </summary>
        private System.Windows.Forms.ListView viewList;
        private System.Windows.Forms.DataGridView gridViewColumns;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewColumnNameHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewColumnTypeHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewColumnSizeHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewColumnKeyHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewColumnReadOnlyHeader;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewColumnDescHeader;

        /// <summary>
        /// Query panel
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerQuery;
        /// <summary>
        /// Written by LoadDdl when a table is selected with the Query page open, and read by
        /// btExecute_Click.
        /// </summary>
        private System.Windows.Forms.TextBox queryTextBox;
        /// <summary>
        /// Offers 100, 200 and 500 as a drop-down list, and is read from the query thread through
        /// GetControlText.
        /// </summary>
        private System.Windows.Forms.ComboBox rowLimitSelection;
        private System.Windows.Forms.Label lbLimit;
        private System.Windows.Forms.Button btExecute;

        /// <summary>
        /// Threads
        /// </summary>

        private System.Threading.Thread tableListThread;
        /// <summary>
        /// Each field holds the latest worker of its kind and is aborted before being replaced, so
        /// normally only one worker of each kind is running.
        /// </summary>
        private System.Threading.Thread columnLoadThread;
        private System.Threading.Thread queryThread;
        private System.Threading.Thread viewColumnThread;
        private System.Threading.Thread ddlThread;

        /// <summary>
        /// Available resx and image resources
        /// </summary>

        private static ResourceManager resourceManager;

        private ImageList imageList;

        #endregion

        #region Delegate

        /// <summary>
        /// Delegate types that let worker threads hand the small control helpers to Control.Invoke.
        /// </summary>
        private delegate void SetVisibleHandler(Control control, bool visible);

        private delegate void SetTextHandler(Control control, String text);

        private delegate String GetTextHandler(Control control);

        /// <summary>
        /// Control Flags
        /// </summary>
        public sealed class ViewState {
            /// <summary>
            /// The flags are read at specific times: ViewsSupported only in OnLoad,
            /// CreateTableSupported in BuildTableTree, and CreateViewSupported in LoadViewList. A
            /// change takes effect at the next such call. By default creation is off and views are
            /// on.
            /// </summary>
            public bool CreateTableSupported = false;          // Support creating new table
            public bool CreateViewSupported = false;           // Support creating new udv
            public bool ViewsSupported = true;                 // Support current metadata explorer is support udv
            public ViewState() {

            }
        }

        #endregion

        /// <summary>
        /// Adds a handler without a lock: read the current delegate, combine the handler onto it,
        /// and store the result only if the field still holds what was read. If another thread
        /// added a handler in between, CompareExchange returns that newer value, the check fails,
        /// and the loop combines onto it, so no handler is lost. The other Add... methods follow
        /// the same pattern.
        /// </summary>
        public void AddTableListLoader(TableListLoader handler) {
            TableListLoader current = tableListLoader;
            TableListLoader expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (TableListLoader)Delegate.Combine(expected, handler);
                // On the first call the field is null, so combined is just the handler;
                // CompareExchange stores it and returns null, which equals expected, and the loop
                // ends after one pass.
                current = System.Threading.Interlocked.CompareExchange<TableListLoader>(ref tableListLoader, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine for column loaders; every registered handler runs on each column
        /// request.
        /// </summary>
        public void AddColumnLoader(ColumnLoader handler) {
            ColumnLoader current = columnLoader;
            ColumnLoader expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (ColumnLoader)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<ColumnLoader>(ref columnLoader, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine for view list loaders; every registered handler receives the same
        /// request.
        /// </summary>
        public void AddViewListLoader(ViewListLoader handler) {
            ViewListLoader current = viewListLoader;
            ViewListLoader expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (ViewListLoader)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<ViewListLoader>(ref viewListLoader, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine for view column loaders.
        /// </summary>
        public void AddViewColumnLoader(ViewColumnLoader handler) {
            ViewColumnLoader current = viewColumnLoader;
            ViewColumnLoader expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (ViewColumnLoader)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<ViewColumnLoader>(ref viewColumnLoader, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine for view creators; btCreateView_Click reads only the request's
        /// final result.
        /// </summary>
        public void AddViewCreator(ViewCreator handler) {
            ViewCreator current = viewCreator;
            ViewCreator expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (ViewCreator)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<ViewCreator>(ref viewCreator, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine for table creators.
        /// </summary>
        public void AddTableCreator(TableCreator handler) {
            TableCreator current = tableCreator;
            TableCreator expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (TableCreator)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<TableCreator>(ref tableCreator, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine for query executors; all handlers share one request, so a later
        /// handler sees an earlier one's errors and results.
        /// </summary>
        public void AddQueryExecutor(QueryExecutor handler) {
            QueryExecutor current = queryExecutor;
            QueryExecutor expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (QueryExecutor)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<QueryExecutor>(ref queryExecutor, combined, expected);
                retry = (current != expected);
            } while (retry);
        }

        /// <summary>
        /// Same lock-free combine. Because this delegate returns a string, invoking several
        /// combined generators yields only the last handler's text in LoadDdl.
        /// </summary>
        public void AddDdlGenerator(DdlGenerator handler) {
            DdlGenerator current = ddlGenerator;
            DdlGenerator expected, combined;
            bool retry;
            do {
                expected = current;
                combined = (DdlGenerator)Delegate.Combine(expected, handler);
                current = System.Threading.Interlocked.CompareExchange<DdlGenerator>(ref ddlGenerator, combined, expected);
                retry = (current != expected);
            } while (retry);
        }
    }
}
