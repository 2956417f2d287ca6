/*
 * Hosts a WinForms explorer with two top-level tabs: a tree of tables and views grouped by the X()
 * and P() of each entry, and a list of views. All data comes from delegate handlers that callers
 * register through the Add* methods; the control builds a request object, passes it to the handler
 * and reads the outcome back from that same request. Table lists and column lists load on
 * background threads, which route every UI change through Invoke, while the view list loads on the
 * calling thread. A tab page whose Tag holds "Cached" counts as loaded until a refresh, a
 * successful create or ClearTabTags sets it back to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Web;

namespace Compression {
  internal sealed class MetadataExplorerControl : UserControl {
    /// <summary>
    /// Handler fields stay null until an Add* method registers something. Each place that starts
    /// work checks its field for null first, so a missing handler leaves that feature inert instead
    /// of failing.
    /// </summary>
    private TableListProvider tableListProvider;
    private TableColumnsProvider tableColumnsProvider;
    private ViewListProvider viewListProvider;
    private ViewColumnsProvider viewColumnsProvider;
    private ViewCreator viewCreator;
    private TableCreator tableCreator;
    private QueryExecutor queryExecutor;
    private ScriptProvider scriptProvider;

    /// <summary>
    /// LoadTables, LoadUDVs and OnLoad read these flags at the moment they run. A change only shows
    /// up on the next load, and HideUdvTab only matters before OnLoad.
    /// </summary>
    public sealed class Permissions2 {
      public bool CanEditTables = false;
      public bool CanEditViews = false;
      public bool HideUdvTab = true;
    }

    private Permissions2 permissions = new Permissions2();
    /// <summary>
    /// These indexes follow the order of the AddRange calls for both column grids in
    /// InitializeComponent, which add name, type, size, key, read-only and description in that
    /// order; reordering those calls moves every cell.
    /// </summary>
    private readonly int colName = 0;
    private readonly int colType = 1;
    private readonly int colSize = 2;
    private readonly int colKey = 3;
    private readonly int colReadOnly = 4;
    private readonly int colDesc = 5;
    /// <summary>
    /// These indexes follow the order of Images.Add in InitializeComponent. Slots 4 to 7 are used
    /// directly as literals by btTable, btCreateUDV, the two refresh buttons and btExecute.
    /// </summary>
    private readonly int imgCatalog = 0;
    private readonly int imgSchema = 1;
    private readonly int imgTable = 2;
    private readonly int imgView = 3;

    private IContainer components = null;

    /// <summary>
    /// OnInitializeComponent subscribes to controls that InitializeComponent creates, so the two
    /// calls must stay in this order.
    /// </summary>
    public MetadataExplorerControl() { InitializeComponent(); OnInitializeComponent(); }
    /// <summary>
    /// Returns the live instance, not a copy. Callers set permissions by assigning its fields
    /// before the next load.
    /// </summary>
    public Permissions2 GetPermissions() { var result = permissions; return result; }

    //localizable resources
    private static readonly string tabTableKey = "tabTable.text";
    private static readonly string tabUDVKey = "tabUDV.text";
    private static readonly string tableLoadingKey = "tableLoading.text";
    private static readonly string tableLoadFailedKey = "tableLoadFailed.text";
    private static readonly string defineNewTableKey = "defineNewTable.text";
    private static readonly string defineNewViewKey = "defineNewView.text";
    private static readonly string tableColumnsLoadingKey = "tableColumnsLoading.text";
    private static readonly string tableColumnsLoadErrorKey = "tableColumnsLoadError.text";
    private static readonly string tableQueryDataLoadingKey = "tableQueryDataLoading.text";
    private static readonly string tableQueryDataLoadErrorKey = "tableQueryDataLoadError.text";
    private static readonly string udvColumnsLoadingKey = "udvColumnsLoading.text";
    private static readonly string udvColumnsLoadErrorKey = "udvColumnsLoadError.text";
    private static readonly string tableGridColumnNameKey = "tableGridColumnName.text";
    private static readonly string tableGridColumnTypeKey = "tableGridColumnType.text";
    private static readonly string tableGridColumnSizeKey = "tableGridColumnSize.text";
    private static readonly string tableGridColumnKeyKey = "tableGridColumnKey.text";
    private static readonly string tableGridColumnReadOnlyKey = "tableGridColumnReadOnly.text";
    private static readonly string tableGridColumnDescKey = "tableGridColumnDesc.text";
    private static readonly string udvGridColumnNameKey = "udvGridColumnName.text";
    private static readonly string udvGridColumnTypeKey = "udvGridColumnType.text";
    private static readonly string udvGridColumnSizeKey = "udvGridColumnSize.text";
    private static readonly string udvGridColumnKeyKey = "udvGridColumnKey.text";
    private static readonly string udvGridColumnReadOnlyKey = "udvGridColumnReadOnly.text";
    private static readonly string udvGridColumnDescKey = "udvGridColumnDesc.text";
    private static readonly string btExecuteKey = "btExecute.text";
    private static readonly string lbLimitKey = "lbLimit.text";
    private static readonly string tpQueryKey = "tpQuery.text";
    private static readonly string tpMetadataKey = "tpMetadata.text";
    private static System.Resources.ResourceManager resourceManager = null;

    /// <summary>
    /// Creates the manager the first time it is asked for, with base name "MetadataExplorerControl"
    /// from this assembly. Worker threads also call this method when they format error text.
    /// </summary>
    private static System.Resources.ResourceManager GetResources() {
      var manager = resourceManager;
      if (manager == null) {
        manager = resourceManager = new System.Resources.ResourceManager("MetadataExplorerControl", typeof(MetadataExplorerControl).Assembly);
      }

      return manager;
    }

    //public handlers
    public void AddTableListProvider(TableListProvider handler) {
      // Lock-free append. Read the field, combine it with the handler, and CompareExchange it in
      // only if the field still holds what was read; otherwise loop with the newer value. If the
      // field starts null, Delegate.Combine returns the handler itself. With two handlers
      // registered, one call runs both in order on the same request object.
      var current = tableListProvider;
      for (TableListProvider previous, combined; ; ) {
        previous = current;
        combined = (TableListProvider)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref tableListProvider, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    /// <summary>
    /// This method and the six Add* methods after it use the same compare-and-swap loop as
    /// AddTableListProvider, each on its own field.
    /// </summary>
    public void AddTableColumnsProvider(TableColumnsProvider handler) {
      var current = tableColumnsProvider;
      for (TableColumnsProvider previous, combined; ; ) {
        previous = current;
        combined = (TableColumnsProvider)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref tableColumnsProvider, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    public void AddViewListProvider(ViewListProvider handler) {
      var current = viewListProvider;
      for (ViewListProvider previous, combined; ; ) {
        previous = current;
        combined = (ViewListProvider)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref viewListProvider, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    public void AddViewColumnsProvider(ViewColumnsProvider handler) {
      var current = viewColumnsProvider;
      for (ViewColumnsProvider previous, combined; ; ) {
        previous = current;
        combined = (ViewColumnsProvider)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref viewColumnsProvider, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    public void AddViewCreator(ViewCreator handler) {
      var current = viewCreator;
      for (ViewCreator previous, combined; ; ) {
        previous = current;
        combined = (ViewCreator)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref viewCreator, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    public void AddTableCreator(TableCreator handler) {
      var current = tableCreator;
      for (TableCreator previous, combined; ; ) {
        previous = current;
        combined = (TableCreator)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref tableCreator, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    public void AddQueryExecutor(QueryExecutor handler) {
      var current = queryExecutor;
      for (QueryExecutor previous, combined; ; ) {
        previous = current;
        combined = (QueryExecutor)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref queryExecutor, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }
    public void AddScriptProvider(ScriptProvider handler) {
      var current = scriptProvider;
      for (ScriptProvider previous, combined; ; ) {
        previous = current;
        combined = (ScriptProvider)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref scriptProvider, combined, previous);
        if ((object)current == (object)previous) { break; }
      }
    }

    //public API
    public void ClearTabTags() {
      // Only clears the loaded marks. Nothing reloads until the next EnsureTablesLoaded or
      // EnsureUDVsLoaded call, for example on the next OnEnter or tab switch.
      tabTable.Tag = null;
      tabUDV.Tag = null;
    }

    //overriden method
    protected override void OnLoad(EventArgs e) {
      // InitializeComponent adds only tabTable to tabData. tabUDV joins here when HideUdvTab is
      // true, and only then can SelectedIndex 1, and with it EnsureUDVsLoaded, be reached.
      if (permissions.HideUdvTab) {
        this.tabData.TabPages.Add(tabUDV);
      }
      base.OnLoad(e);
    }
    protected override void OnEnter(EventArgs e) {
      // Loading waits until the control gets focus. Later entries call the loaders again, but the
      // Tag marks make those calls cheap.
      LoadSelectedTab();
      base.OnEnter(e);
    }
    protected override void Dispose(bool disposing) {
      // components owns imageList and contextMenu. The child controls are disposed through the
      // base class's Controls collection.
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    //control events
    private void OnInitializeComponent() {
      //tabTable
      //contextMenu
      this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(OnContextMenuOpening);

      //treeTables
      treeTables.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.OnTreeNodeMouseClick);
      treeTables.AfterSelect += new TreeViewEventHandler(OnTreeAfterSelect);

      //btTable
      btTable.Click += new EventHandler(OnCreateTableClick);

      //btRefreshTables
      btRefreshTables.Click += new EventHandler(OnRefreshTablesClick);

      //menuBtCreateTable
      menuBtCreateTable.Click += new EventHandler(OnCreateTableClick);

      //tabUDV
      listUDVs.SelectedIndexChanged += new EventHandler(OnUDVSelectionChanged);
      btCreateUDV.Click += new EventHandler(OnCreateUDVClick);
      btRefreshUDVs.Click += new EventHandler(OnRefreshUDVsClick);

      //tabData
      this.tabData.SelectedIndexChanged += new EventHandler(OnDataTabChanged);

      //tpDataView
      this.tpDataView.SelectedIndexChanged += new EventHandler(OnDataViewTabChanged);

      //btExecute
      btExecute.Click += new EventHandler(OnExecuteClick);
    }

    //events
    private void OnDataTabChanged(object sender, EventArgs e) {
      // Switching the outer tab loads that tab's content the first time and is a no-op after that.
      LoadSelectedTab();
    }
    private void OnDataViewTabChanged(object sender, EventArgs e) {
      RefreshSelectedTable();
    }

    /// <summary>
    /// Index 0 is the table tree and index 1 is the view list. Any other index is ignored.
    /// </summary>
    private void LoadSelectedTab() {
      switch (this.tabData.SelectedIndex) {
      case 0:
        EnsureTablesLoaded();
        break;
      case 1:
        EnsureUDVsLoaded();
        break;
      }
    }
    /// <summary>
    /// Only TableTag nodes load anything. Index 0 of tpDataView loads the column grid, and any
    /// other index loads a script into tbQuery.
    /// </summary>
    private void RefreshSelectedTable() {
      var node = treeTables.SelectedNode;
      if (node != null) {
        if (node.Tag is TableTag) {
          if (this.tpDataView.SelectedIndex == 0) {
            LoadTableColumns(node.Tag as TableTag);
          } else {
            LoadTableScript(node.Tag as TableTag);
          }
        }
      }
    }

    //tabTable
    private void OnTreeAfterSelect(object sender, TreeViewEventArgs e) {
      // A node without a TableTag aborts the column and query workers and clears both grids, so
      // the panel never shows data from a table that is no longer selected.
      var node = treeTables.SelectedNode;
      if (node != null) {
        UpdateTableButton(node);
        if (node.Tag is TableTag) {
          if (this.tpDataView.SelectedIndex == 0) {
            LoadTableColumns(node.Tag as TableTag);
          } else {
            LoadTableScript(node.Tag as TableTag);
          }
        } else {
          AbortThread(columnsThread);
          AbortThread(queryThread);

          lbColumnsLoading.Visible = false;
          lbQueryDataLoading.Visible = false;
          gridTableColumns.Rows.Clear();
          gridQueryData.Rows.Clear();
          gridQueryData.Columns.Clear();
        }
      }
    }
    /// <summary>
    /// ObjectTag and TableTag nodes can take a new table. Root nodes, which hold a SchemaTag from
    /// GetOrAddNode, cannot. btTable is only visible when CanEditTables is set.
    /// </summary>
    private void UpdateTableButton(TreeNode node) {
      if (node.Tag is ObjectTag) {
        btTable.Enabled = true;
      } else if (node.Tag is TableTag) {
        btTable.Enabled = true;
      } else {
        btTable.Enabled = false;
      }
    }
    /// <summary>
    /// Clears old rows and labels first. When table.u() is null a worker fetches the columns;
    /// otherwise table.u() is shown straight away without a thread.
    /// </summary>
    private void LoadTableColumns(TableTag table) {
      lbColumnsLoading.Visible = false;
      lbColumnsLoadError.Visible = false;
      gridTableColumns.Rows.Clear(); //clear columns
      if (table != null && tableColumnsProvider != null) {
        AbortThread(columnsThread);
        // The error text is formatted here on the UI thread, so the worker only has to toggle the
        // label's visibility.
        if (table.u() == null) {
          lbColumnsLoadError.Text = string.Format(GetResources().GetString(tableColumnsLoadErrorKey), table.k());
          columnsThread = new Thread(TableColumnsWorker); //set handler
          columnsThread.Start(table);
        } else {
          //columns cached, show them
          try {
            // This already runs on the UI thread, so Invoke calls ShowTableColumns directly, with
            // table.u() arriving as its sender.
            Invoke(new EventHandler(ShowTableColumns), table.u());
          } catch {
          } //mainform closed?
        }
      }
    }
    /// <summary>
    /// Scripts are never cached: each call aborts any running script thread and starts a new one.
    /// The worker checks scriptProvider for null.
    /// </summary>
    private void LoadTableScript(TableTag table) {
      if (table != null) {
        AbortThread(scriptThread);
        scriptThread = new Thread(ScriptWorker); //set handler
        scriptThread.Start(table);
      }
    }

    //tpQuery
    private void ScriptWorker(object state) {
      // The provider runs on this worker thread and its string is handed to ShowScript, which
      // replaces the whole text of tbQuery. Selecting a table while the query tab is open
      // therefore overwrites what the user typed.
      var table = state as TableTag;
      if (state != null && scriptProvider != null) {
        string script = scriptProvider(table);

        try {
          Invoke(new EventHandler(this.ShowScript), script);
        } catch {
        } //mainform closed?
      }
    }

    //tpDataView
    private void OnExecuteClick(object sender, EventArgs e) {
      // Clears the previous result before anything else. The text is passed as thread state, so
      // edits made while the query runs do not affect it.
      lbQueryDataLoading.Visible = false;
      lbQueryDataLoadError.Visible = false;
      gridQueryData.Rows.Clear();
      gridQueryData.Columns.Clear();
      if (!StringUtil.Ts(tbQuery.Text)) {
        AbortThread(queryThread);
        queryThread = new Thread(QueryWorker); //set handler
        queryThread.Start(tbQuery.Text);
      }
    }
    private void QueryWorker(object state) {
      var query = state.ToString();
      // Reads the limit combo through Invoke on the UI thread; 100 is the fallback, matching the
      // first item in the list of 100, 200 and 500.
      string limitText = null;
      try {
        limitText = (string)Invoke(new ControlTextGetter(GetControlText), cbLimit);
      } catch {
      }
      int limit = StringUtil.Hi(limitText, 100);
      // result carries the query and the limit into the handler. On success result.B receives
      // request.G() before the whole result goes to ShowQueryResult.
      QueryResult result;
      LoadRequest<QueryResult, QueryRows> request;
      if (!StringUtil.Ts(query) && queryExecutor != null) {
        //show loading indicator
        try {
          Invoke(new ControlVisibilityHandler(SetControlVisible), lbQueryDataLoading, true);
        } catch {
        }
        //invoke handler
        result = new QueryResult(query, limit);
        queryExecutor(request = new LoadRequest<QueryResult, QueryRows>(result));
        try {
          Invoke(new ControlVisibilityHandler(SetControlVisible), lbQueryDataLoading, false);
        } catch {
        }
        //process errors
        if (!StringUtil.Ts(request.f())) {
          // The label text and its visibility are both changed through Invoke.
          try {
            Invoke(new ControlTextSetter(SetControlText), lbQueryDataLoadError, string.Format(GetResources().GetString(tableQueryDataLoadErrorKey), request.f()));
          } catch {
          }
          try {
            Invoke(new ControlVisibilityHandler(SetControlVisible), lbQueryDataLoadError, true);
          } catch {
          }
        } else {
          result.B(request.G());
          try {
            Invoke(new EventHandler(ShowQueryResult), result);
          } catch {
          } //mainform closed?
        }
      }
    }

    //thread helpers
    private void AbortThread(Thread thread) {
      // Takes the thread by value and does not clear the caller's field. Any exception from Abort,
      // such as when the thread ends between the IsAlive check and the call, is swallowed.
      if (thread != null && thread.IsAlive) {
        try {
          thread.Abort();
        } catch (Exception) { } //thread terminated?
      }
    }
    private void TableColumnsWorker(object state) {
      // Runs on columnsThread with the TableTag that LoadTableColumns passed as state. It fetches
      // the columns only when table.u() is null, then shows table.u() if it is set by then.
      var table = (TableTag)state;
      //preload columns first
      if(table.u() == null) {
        //show loading indicator
        var failed = false;
        try {
          Invoke(new ControlVisibilityHandler(SetControlVisible), lbColumnsLoading, true);
        } catch {
        }

        try {
          //invoke handler
          LoadRequest<TableTag, ColumnInfo3> request;
          tableColumnsProvider(request = new LoadRequest<TableTag, ColumnInfo3>(table));
          // An empty column list with no error also counts as a failure. For example, a provider
          // that returns zero columns and leaves f() empty shows the error label that
          // LoadTableColumns filled in.
          if (string.IsNullOrEmpty(request.f()) && request.G().Count != 0) {
            table.X(request.G());
          } else {
            failed = true;
          }
        } catch (Exception ex) {
          // An abort caused by a newer selection is not a failure, so the error label does not
          // flash while the next load starts.
          failed = !(ex is ThreadAbortException);
        } finally {
          //hide loading indicator
          try {
            Invoke(new ControlVisibilityHandler(SetControlVisible), lbColumnsLoading, false);
          } catch {
          }
          if (failed) {
            //process errors
            try {
              Invoke(new ControlVisibilityHandler(SetControlVisible), lbColumnsLoadError, true);
            } catch {
            }
          }
        }
      }
      //refresh columns
      if (table.u() != null) {
        try {
          Invoke(new EventHandler(ShowTableColumns), table.u());
        } catch {
        } //mainform closed?
      }
    }

    //RTE safe methods
    private void SetControlVisible(Control control, bool visible) { control.Visible = visible; }
    private void SetControlText(Control control, string text) { control.Text = text; }
    private string GetControlText(Control control) { return control.Text; }

    //tpMetadata
    private void ShowTableColumns(object sender, EventArgs e) {
      // Invoked with a single argument, which WinForms passes as sender for an EventHandler. That
      // argument must be an IList of ColumnInfo3. Each entry fills one row, with its six accessors
      // mapped to cells colName through colDesc.
      lock (gridTableColumns) {
        gridTableColumns.Rows.Clear();
        foreach (var column in ((IList<ColumnInfo3>) sender)) {
          var index = gridTableColumns.Rows.Add();
          var row = gridTableColumns.Rows[index];

          row.Cells[colName].Value = column.w();
          row.Cells[colType].Value = column.X();
          row.Cells[colSize].Value = column.s();
          row.Cells[colKey].Value = column.P();
          row.Cells[colReadOnly].Value = column.o();
          row.Cells[colDesc].Value = column.r();
        }
      }
    }
    //tpDataView
    private void ShowQueryResult(object sender, EventArgs e) {
      // Rebuilds the columns from result.N() and the rows from result.r(). Each row's Q() array
      // fills cells in column order. A column whose X() is exactly "binary", case-sensitive, gets
      // the header "Byte Array" in place of its name: columns id(int) and data(binary) become
      // headers id and Byte Array.
      lock (gridQueryData) {
        gridQueryData.Rows.Clear();
        gridQueryData.Columns.Clear();
        var result = (QueryResult)sender;
        for (int index = 0; index < result.N().Count; index++) {
          var column = new DataGridViewTextBoxColumn();
          column.HeaderText = result.N()[index].w();
          if (result.N()[index].X() == "binary") {
            column.HeaderText = "Byte Array";
          }

          gridQueryData.Columns.Add(column);
        }
        for (int row = 0; row < result.r().Count; row++) {
          gridQueryData.Rows.Add(result.r()[row].Q());
        }
      }
    }

    //tabTable
    private void OnCreateTableClick(object sender, EventArgs e) {
      // Both tag kinds send their X() and P() to the handler wrapped in a new ObjectTag, not the
      // tree's own tag. When request.v() is non-null and its Q() is true, the cached mark is
      // dropped and the tree is rebuilt.
      var node = treeTables.SelectedNode;
      if (node != null) {
        if (node.Tag is ObjectTag) {
          var tag = (node.Tag as ObjectTag);
          string schema = tag.X(), catalog = tag.P();

          if (tableCreator != null) {
            var request = new ActionRequest<ObjectTag, ResultStatus>(new ObjectTag(schema, catalog));
            tableCreator(request);
            if(request.v() != null && request.v().Q()) {
              tabTable.Tag = null;
              EnsureTablesLoaded(); //refresh table tree
            }
          }
        }
        if (node.Tag is TableTag) {
          var tag = (node.Tag as TableTag);
          string schema = tag.X(), catalog = tag.P();

          if (tableCreator != null) {
            var request = new ActionRequest<ObjectTag, ResultStatus>(new ObjectTag(schema, catalog));
            tableCreator(request);
            if (request.v() != null && request.v().Q()) {
              tabTable.Tag = null;
              EnsureTablesLoaded(); //refresh table tree
            }
          }
        }
      }
    }
    /// <summary>
    /// Looks for an existing child by comparing its tag's CJ() with name, ignoring case under the
    /// current culture. Otherwise it adds a node: a root gets a SchemaTag and the catalog image,
    /// and a child gets an ObjectTag built from the parent's CJ() and name, with the schema image.
    /// The parent's Tag must be a TreeNodeTag.
    /// </summary>
    private TreeNode GetOrAddNode(TreeNode parent, string name) {
      var nodes = (parent == null ? treeTables.Nodes : parent.Nodes);

      //try get such node
      foreach (TreeNode node in nodes) {
        var tag = (node.Tag as TreeNodeTag);
        if (tag != null) {
          if (string.Equals(tag.CJ(), name, StringComparison.CurrentCultureIgnoreCase)) {
            return node;
          }
        }
      }

      //fallback to add new
      var added = (parent == null ? treeTables.Nodes.Add(name) : parent.Nodes.Add(name));
      if (parent == null) {
        added.Tag = new SchemaTag(name);
        added.SelectedImageIndex = added.ImageIndex = imgCatalog;
      } else {
        added.Tag = new ObjectTag((parent.Tag as TreeNodeTag).CJ(), name);
        added.SelectedImageIndex = added.ImageIndex = imgSchema;
      }
      return added;
    }

    //tabTable
    private void OnRefreshTablesClick(object sender, EventArgs e) {
      // Dropping the mark forces EnsureTablesLoaded to rebuild the tree and start a new
      // TablesWorker.
      tabTable.Tag = null;
      EnsureTablesLoaded();
    }

    //tabUDV
    private void OnRefreshUDVsClick(object sender, EventArgs e) {
      // Dropping the mark forces EnsureUDVsLoaded to call viewListProvider again.
      tabUDV.Tag = null;
      EnsureUDVsLoaded();
    }

    //methods
    private void LoadTables() {
      // Runs on the UI thread inside EnsureTablesLoaded's lock. It resets every label, grid and
      // the tree, then starts TablesWorker. The caller marks the tab "Cached" as soon as the
      // thread starts, not when the data arrives. With no provider, the tree stays empty and no
      // label is shown.
      btTable.Visible = permissions.CanEditTables;
      menuBtCreateTable.Visible = permissions.CanEditTables;

      btTable.Enabled = false;
      gridTableColumns.Rows.Clear();
      treeTables.Nodes.Clear();

      lbColumnsLoading.Visible = false;
      lbColumnsLoadError.Visible = false;
      lbQueryDataLoading.Visible = false;
      lbQueryDataLoadError.Visible = false;
      lbTablesLoading.Visible = false;
      lbTablesLoadFailed.Visible = false;

      // The panel is only ever made visible here, never hidden again.
      if (permissions.CanEditTables) { panelTableButtons.Visible = true; }
      if (tableListProvider != null) {
        treeTables.Nodes.Clear();
        AbortTablesThread();

        tablesThread = new Thread(TablesWorker);
        tablesThread.Start();
      }
    }
    private void TablesWorker() {
      // tables starts empty, so a provider exception, or a G() that is not a List<TableTag> and
      // fails the cast, falls through to the failed label. An empty list also shows that label,
      // since only a count above zero reaches ShowTables.
      var tables = new List<TableTag>();

      //show loading indicator
      try {
        Invoke(new ControlVisibilityHandler(SetControlVisible), lbTablesLoading, true);
      } catch {
      }

      //invoke handler
      try {
        LoadRequest<ObjectTag, TableTag> request;
        tableListProvider(request = new LoadRequest<ObjectTag, TableTag>(null));
        tables = (List<TableTag>)request.G();
      } catch {
      } finally {
        try {
          Invoke(new ControlVisibilityHandler(SetControlVisible), lbTablesLoading, false);
        } catch {
        }
      }

      if (tables.Count > 0) {
        try {
          Invoke(new EventHandler(this.ShowTables), tables);
        } catch {
        } //mainform closed?
      } else {
        try {
          Invoke(new ControlVisibilityHandler(SetControlVisible), lbTablesLoadFailed, true);
        } catch {
        }
      }
    }

    //RTE safe methods
    private void ShowTables(object sender, EventArgs e) {
      // Places each entry by which of X() and P() are null. Take A/B/T1, A/null/V1 and
      // null/null/T2: root A gets child B holding T1, V1 sits directly under A, and T2 sits at the
      // root. The leaf icon is the table image when i() is exactly "TABLE" and the view image
      // otherwise.
      lock (treeTables) {
        foreach (var table in ((IList<TableTag>)sender)) {
          if (table.X() != null && table.P() != null) {
            //we have a complete schema-catalog-namepair reference
            var schemaNode = GetOrAddNode(null, table.X());
            var catalogNode = GetOrAddNode(schemaNode, table.P());
            var node = catalogNode.Nodes.Add(table.k());
            if (string.Equals(table.i(), "TABLE")) {
              node.ImageIndex = imgTable;
              node.SelectedImageIndex = imgTable;
            } else {
              node.ImageIndex = imgView;
              node.SelectedImageIndex = imgView;
            }

            // The schema and catalog values are read back from the matched nodes' tags through
            // CJ(), not copied from the incoming entry.
            node.Tag = new TableTag((schemaNode.Tag as TreeNodeTag).CJ(), (catalogNode.Tag as TreeNodeTag).CJ(), table.k(), table.i());
          } else {
            if (table.X() != null && table.P() == null) {
              //we have a schema node includes no catalog
              var schemaNode = GetOrAddNode(null, table.X());
              var node = schemaNode.Nodes.Add(table.k());
              if (string.Equals(table.i(), "TABLE")) {
                node.ImageIndex = imgTable;
                node.SelectedImageIndex = imgTable;
              } else {
                node.ImageIndex = imgView;
                node.SelectedImageIndex = imgView;
              }

              node.Tag = new TableTag((schemaNode.Tag as TreeNodeTag).CJ(), null, table.k(), table.i());
            } else { //we have none or tables without any reference, objects from root
              var node = treeTables.Nodes.Add(table.k());
              if (string.Equals(table.i(), "TABLE")) {
                node.ImageIndex = imgTable;
                node.SelectedImageIndex = imgTable;
              } else {
                node.ImageIndex = imgView;
                node.SelectedImageIndex = imgView;
              }

              node.Tag = new TableTag(null, table.P(), table.k(), table.i());
            }
          }
        }
      }

      // Selecting the first root raises AfterSelect, so either its columns load or both grids are
      // cleared, depending on its tag.
      if (treeTables.Nodes.Count > 0) {
        treeTables.ExpandAll();
        treeTables.SelectedNode = treeTables.Nodes[0];
        treeTables.Focus(); treeTables.Select();
      }
    }

    //tabTable
    private void AbortTablesThread() {
      // Same guard as AbortThread, applied to the tablesThread field.
      if (tablesThread != null && tablesThread.IsAlive) {
        try {
          tablesThread.Abort();
        } catch (Exception) { } //thread terminated?
      }
    }
    /// <summary>
    /// A right-click selects the node under the pointer before the context menu opens.
    /// RefreshSelectedTable reloads even when the same node is clicked again, a case in which
    /// AfterSelect does not fire.
    /// </summary>
    private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
      treeTables.SelectedNode = e.Node;
      RefreshSelectedTable();
      treeTables.Focus();
    }
    private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e) {
      // With no selected node, both enabled states stay as they were.
      var node = treeTables.SelectedNode;
      if (node != null) {
        if (node.Tag is TableTag) {
          menuBtCreateTable.Enabled = true;
        } else if (node.Tag is ObjectTag) {
          menuBtCreateTable.Enabled = true;
          btTable.Enabled = true;
        } else {
          menuBtCreateTable.Enabled = false;
          btTable.Enabled = false;
        }
      }
    }

    //tabUDV
    private void LoadUDVs() {
      // Unlike tables, the view list is fetched on the calling thread with no loading label. Each
      // ViewInfo is kept in its item's Tag, with N() as the text and the view image.
      btCreateUDV.Visible = permissions.CanEditViews;
      listUDVs.Items.Clear();
      gridUDVColumns.Rows.Clear();
      lbUDVColumnsLoadError.Visible = false;
      lbUDVColumnsLoading.Visible = false;

      if (permissions.CanEditViews) { panelUDVButtons.Visible = true; }
      if (viewListProvider != null) {
        listUDVs.Items.Clear();
        LoadRequest<TreeNodeTag, ViewInfo> request;
        viewListProvider(request = new LoadRequest<TreeNodeTag, ViewInfo>(null));
        foreach (var view in request.G()) {
          var item = listUDVs.Items.Add(view.N(), imgView);
          item.Tag = view;
        }
      }
    }

    //tabUDV
    private void OnUDVSelectionChanged(object sender, EventArgs e) {
      // SelectedIndexChanged also fires when the selection is cleared. With zero selected items
      // the grid keeps its last rows. Only the first selected item is used.
      if (listUDVs.SelectedItems.Count > 0) {
        lbUDVColumnsLoading.Visible = false;
        lbUDVColumnsLoadError.Visible = false;
        gridUDVColumns.Rows.Clear();

        var item = listUDVs.SelectedItems[0];
        var view = item.Tag as ViewInfo;
        if (view != null && viewColumnsProvider != null) {

          //invoke loading thread and exit
          AbortUDVColumnsThread();
          // When view.c() is null a worker fetches the columns; otherwise the cached c() is shown
          // at once, the same as LoadTableColumns.
          if ((view.c() == null)) {
            //load UDV columns
            lbUDVColumnsLoadError.Text = string.Format(GetResources().GetString(udvColumnsLoadErrorKey), view.N());
            udvColumnsThread = new Thread(UDVColumnsWorker); //set handler
            udvColumnsThread.Start(view);
          } else {
            //columns cached, show them
            try {
              Invoke(new EventHandler(ShowUDVColumns), view.c());
            } catch {
            } //mainform closed?
          }
        }
      }
    }
    private void UDVColumnsWorker(object state) {
      // Mirrors TableColumnsWorker with view.c() and view.j(). It has the same rules: an empty
      // list counts as a failure, and an abort does not count as one.
      var view = (ViewInfo)state;
      //preload columns first
      if (view.c() == null) {
        //show loading indicator
        var failed = false;
        try {
          Invoke(new ControlVisibilityHandler(SetControlVisible), lbUDVColumnsLoading, true);
        } catch {
        }

        try {
          //invoke handler
          LoadRequest<ViewInfo, ColumnInfo3> request;
          viewColumnsProvider(request = new LoadRequest<ViewInfo, ColumnInfo3>(view));
          if (string.IsNullOrEmpty(request.f()) && request.G().Count != 0) {
            view.j(request.G());
          } else {
            failed = true;
          }
        } catch (Exception ex) {
          failed = !(ex is ThreadAbortException);
        } finally {
          //hide loading indicator
          try {
            Invoke(new ControlVisibilityHandler(SetControlVisible), lbUDVColumnsLoading, false);
          } catch {
          }
          if (failed) {
            //process errors
            try {
              Invoke(new ControlVisibilityHandler(SetControlVisible), lbUDVColumnsLoadError, true);
            } catch {
            }
          }
        }
      }
      //refresh columns
      if (view.c() != null) {
        try {
          Invoke(new EventHandler(ShowUDVColumns), view.c());
        } catch {
        } //mainform closed?
      }
    }

    //RTE safe methods
    private void ShowUDVColumns(object sender, EventArgs e) {
      // gridUDVColumns has the same six columns in the same order as the table grid, so the same
      // col indexes apply.
      lock (gridUDVColumns) {
        gridUDVColumns.Rows.Clear();
        foreach (var column in ((IList<ColumnInfo3>)sender)) {
          var index = gridUDVColumns.Rows.Add();
          var row = gridUDVColumns.Rows[index];

          row.Cells[colName].Value = column.w();
          row.Cells[colType].Value = column.X();
          row.Cells[colSize].Value = column.s();
          row.Cells[colKey].Value = column.P();
          row.Cells[colReadOnly].Value = column.o();
          row.Cells[colDesc].Value = column.r();
        }
      }
    }
    /// <summary>
    /// Same guard as AbortThread, applied to the udvColumnsThread field.
    /// </summary>
    private void AbortUDVColumnsThread() {
      if (udvColumnsThread != null && udvColumnsThread.IsAlive) {
        try {
          udvColumnsThread.Abort();
        } catch (Exception) { } //thread terminated?
      }
    }

    //tabUDV
    private void OnCreateUDVClick(object sender, EventArgs e) {
      // The view handler gets a request with a null target. Only a result whose Q() is true
      // reloads the list.
      if (viewCreator != null) {
        ActionRequest<TreeNodeTag, ResultStatus> request;
        viewCreator(request = new ActionRequest<TreeNodeTag, ResultStatus>(null));
        if (request.v() != null && request.v().Q()) {
          tabUDV.Tag = null;
          EnsureUDVsLoaded(); //refresh udv list
        }
      }
    }

    //methods
    private void EnsureTablesLoaded() {
      // A null Tag means not loaded, and any non-null Tag counts as loaded. The mark is set right
      // after LoadTables returns, so a second call during a load does not start another worker.
      lock(tabTable) {
        if (tabTable.Tag == null) {
          LoadTables();
          tabTable.Tag = "Cached";
        }
      }
    }
    private void EnsureUDVsLoaded() {
      lock (tabUDV) {
        if (tabUDV.Tag == null) {
          LoadUDVs();
          tabUDV.Tag = "Cached";
        }
      }
    }

    //tpDataView
    private delegate void ControlVisibilityHandler(Control control, bool visible);
    private delegate void ControlTextSetter(Control control, string text);
    private delegate string ControlTextGetter(Control control);
    /// <summary>
    /// A sender that is not a string is assigned as null.
    /// </summary>
    private void ShowScript(object sender, EventArgs e) {
      lock (tbQuery) {
        tbQuery.Text = sender as string;
      }
    }

    //control initialization
    private void InitializeComponent() {
      components = new Container();
      this.tabData = new TabControl();
      tabTable = new TabPage();
      this.splitTables = new SplitContainer();
      this.tpDataView = new TabControl();
      tpMetadata = new TabPage();
      tpQuery = new TabPage();
      panelTableButtons = new Panel();
      lbTablesLoading = new Label();
      lbTablesLoadFailed = new Label();
      btTable = new Button();
      this.imageList = new ImageList(components);
      btRefreshTables = new Button();
      treeTables = new TreeView();
      this.contextMenu = new ContextMenuStrip(components);
      menuBtCreateTable = new ToolStripMenuItem();
      lbColumnsLoading = new Label();
      lbColumnsLoadError = new Label();
      lbQueryDataLoading = new Label();
      lbQueryDataLoadError = new Label();
      gridTableColumns = new DataGridView();
      tableNameColumn = new DataGridViewTextBoxColumn();
      tableTypeColumn = new DataGridViewTextBoxColumn();
      tableSizeColumn = new DataGridViewTextBoxColumn();
      tableKeyColumn = new DataGridViewTextBoxColumn();
      tableReadonlyColumn = new DataGridViewTextBoxColumn();
      tableDescColumn = new DataGridViewTextBoxColumn();
      gridQueryData = new DataGridView();
      tabUDV = new TabPage();
      this.splitUDVs = new SplitContainer();
      panelUDVButtons = new Panel();
      btCreateUDV = new Button();
      btRefreshUDVs = new Button();
      listUDVs = new ListView();
      lbUDVColumnsLoading = new Label();
      lbUDVColumnsLoadError = new Label();
      gridUDVColumns = new DataGridView();
      viewNameColumn = new DataGridViewTextBoxColumn();
      viewTypeColumn = new DataGridViewTextBoxColumn();
      viewSizeColumn = new DataGridViewTextBoxColumn();
      viewKeyColumn = new DataGridViewTextBoxColumn();
      viewReadonlyColumn = new DataGridViewTextBoxColumn();
      viewDescColumn = new DataGridViewTextBoxColumn();
      splitQuery = new SplitContainer();
      btExecute = new Button();
      lbLimit = new Label();
      cbLimit = new ComboBox();
      tbQuery = new TextBox();
      layoutTables = new TableLayoutPanel();
      this.layoutUDVs = new TableLayoutPanel();
      this.tabData.SuspendLayout();
      tabTable.SuspendLayout();
      this.splitTables.Panel1.SuspendLayout();
      this.splitTables.Panel2.SuspendLayout();
      this.splitTables.SuspendLayout();
      panelTableButtons.SuspendLayout();
      this.contextMenu.SuspendLayout();
      tabUDV.SuspendLayout();
      this.splitUDVs.Panel1.SuspendLayout();
      this.splitUDVs.Panel2.SuspendLayout();
      this.splitUDVs.SuspendLayout();
      panelUDVButtons.SuspendLayout();
      this.SuspendLayout();
      //imageList
      this.imageList.TransparentColor = Color.Transparent;
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_catalog.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_schema.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_table.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_view.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_add_table.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_add_view.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_refresh.png"));
      this.imageList.Images.Add((Bitmap)GetResources().GetObject("odbc_dsn_bg.png"));
      //tabData
      this.tabData.Controls.Add(tabTable);
      this.tabData.Dock = DockStyle.Fill;
      this.tabData.Location = new Point(0, 0);
      this.tabData.Name = "tabData";
      this.tabData.SelectedIndex = 0;
      this.tabData.Size = new Size(629, 417);
      this.tabData.TabIndex = 0;
      //tabTable
      tabTable.Controls.Add(this.splitTables);
      tabTable.Location = new Point(4, 22);
      tabTable.Name = "tabTable";
      tabTable.Padding = new Padding(3);
      tabTable.Size = new Size(621, 391);
      tabTable.TabIndex = 0;
      tabTable.Text = GetResources().GetString(tabTableKey);
      tabTable.UseVisualStyleBackColor = true;
      //splitTables
      this.splitTables.Dock = DockStyle.Fill;
      this.splitTables.FixedPanel = FixedPanel.Panel1;
      this.splitTables.Location = new Point(3, 3);
      this.splitTables.Name = "splitTables";
      //tpMetadata
      tpMetadata.Controls.Add(lbColumnsLoading);
      tpMetadata.Controls.Add(lbColumnsLoadError);
      tpMetadata.Controls.Add(gridTableColumns);
      tpMetadata.Dock = DockStyle.Fill;
      tpMetadata.Margin = new Padding(0);
      tpMetadata.Name = "tpMetadata";
      tpMetadata.TabIndex = 1;
      tpMetadata.Text = GetResources().GetString(tpMetadataKey);
      //splitQuery
      splitQuery.Dock = DockStyle.Fill;
      splitQuery.Location = new Point(0, 0);
      splitQuery.Name = "splitQuery";
      splitQuery.Orientation = Orientation.Horizontal;
      splitQuery.Size = new Size(800, 450);
      splitQuery.SplitterDistance = 80;
      splitQuery.Panel1MinSize = 80;
      splitQuery.TabIndex = 1;
      //btExecute
      btExecute.Location = new Point(0, 3);
      btExecute.Name = "btExecute";
      btExecute.Size = new Size(75, 23);
      btExecute.TabIndex = 0;
      btExecute.Text = GetResources().GetString(btExecuteKey);
      btExecute.ForeColor = Color.White;
      btExecute.UseVisualStyleBackColor = true;
      btExecute.BackgroundImage = this.imageList.Images[7];
      btExecute.BackgroundImageLayout = ImageLayout.Stretch;
      btExecute.TextImageRelation = TextImageRelation.TextAboveImage;
      //lbLimit
      lbLimit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
      lbLimit.Location = new Point(708, 7);
      lbLimit.Name = "lbLimit";
      lbLimit.Size = new Size(42, 16);
      lbLimit.TabIndex = 1;
      lbLimit.Text = GetResources().GetString(lbLimitKey);
      //cbLimit
      cbLimit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
      cbLimit.DropDownStyle = ComboBoxStyle.DropDownList;
      cbLimit.Items.AddRange(new object[] { 100, 200, 500 });
      cbLimit.SelectedIndex = 0;
      cbLimit.FormattingEnabled = true;
      cbLimit.Location = new Point(749, 3);
      cbLimit.Name = "cbLimit";
      cbLimit.Size = new Size(50, 21);
      cbLimit.TabIndex = 2;
      //tbQuery
      tbQuery.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tbQuery.Location = new Point(0, 27);
      tbQuery.Multiline = true;
      tbQuery.Name = "tbQuery";
      tbQuery.Size = new Size(800, 62);
      tbQuery.TabIndex = 3;
      splitQuery.Panel1.Controls.Add(tbQuery);
      splitQuery.Panel1.Controls.Add(cbLimit);
      splitQuery.Panel1.Controls.Add(lbLimit);
      splitQuery.Panel1.Controls.Add(btExecute);
      splitQuery.Panel1.Cursor = Cursors.Default;
      splitQuery.Panel2.Controls.Add(lbQueryDataLoading);
      splitQuery.Panel2.Controls.Add(lbQueryDataLoadError);
      splitQuery.Panel2.Controls.Add(gridQueryData);
      splitQuery.Panel2.Cursor = Cursors.Default;
      //tpQuery
      tpQuery.Controls.Add(splitQuery);
      tpQuery.Dock = DockStyle.Fill;
      tpQuery.Margin = new Padding(0);
      tpQuery.Name = "tpQuery";
      tpQuery.TabIndex = 2;
      tpQuery.Text = GetResources().GetString(tpQueryKey);
      //tpDataView
      this.tpDataView.Controls.Add(tpMetadata);
      this.tpDataView.Controls.Add(tpQuery);
      this.tpDataView.Dock = DockStyle.Fill;
      this.tpDataView.Name = "tpDataView";
      this.tpDataView.SelectedIndex = 0;
      this.tpDataView.TabIndex = 0;
      //splitTables panels
      this.splitTables.Panel1.Controls.Add(lbTablesLoading);
      this.splitTables.Panel1.Controls.Add(lbTablesLoadFailed);
      this.splitTables.Panel1.Controls.Add(layoutTables);
      this.splitTables.Panel1MinSize = 120;
      this.splitTables.Panel2.Controls.Add(this.tpDataView);
      this.splitTables.Size = new Size(615, 385);
      this.splitTables.SplitterDistance = 190;
      this.splitTables.TabIndex = 4;
      //layoutTables
      layoutTables.Dock = DockStyle.Fill;
      layoutTables.RowCount = 2;
      layoutTables.ColumnCount = 1;
      layoutTables.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      layoutTables.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      layoutTables.Controls.Add(treeTables, 0, 0);
      layoutTables.Controls.Add(panelTableButtons, 0, 1);
      //panelTableButtons
      panelTableButtons.Controls.Add(btTable);
      panelTableButtons.Controls.Add(btRefreshTables);
      panelTableButtons.Dock = DockStyle.Bottom;
      panelTableButtons.Location = new Point(0, 359);
      panelTableButtons.Margin = new Padding(0);
      panelTableButtons.Name = "panelTableButtons";
      panelTableButtons.Size = new Size(190, 26);
      panelTableButtons.Visible = false;
      panelTableButtons.TabIndex = 1;
      //lbTablesLoading
      lbTablesLoading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lbTablesLoading.Location = new Point(15, 147);
      lbTablesLoading.Name = "lbTablesLoading";
      lbTablesLoading.Size = new Size(150, 17);
      lbTablesLoading.TabIndex = 2;
      lbTablesLoading.Text = GetResources().GetString(tableLoadingKey);
      lbTablesLoading.TextAlign = ContentAlignment.MiddleCenter;
      lbTablesLoading.Visible = false;
      //lbTablesLoadFailed
      lbTablesLoadFailed.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lbTablesLoadFailed.Location = new Point(10, 147);
      lbTablesLoadFailed.Name = "lbTablesLoadFailed";
      lbTablesLoadFailed.Size = new Size(150, 40);
      lbTablesLoadFailed.TabIndex = 2;
      lbTablesLoadFailed.Text = GetResources().GetString(tableLoadFailedKey);
      lbTablesLoadFailed.TextAlign = ContentAlignment.MiddleCenter;
      lbTablesLoadFailed.Visible = false;
      //btTable
      btTable.AutoSize = true;
      btTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      btTable.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btTable.ImageIndex = 4;
      btTable.ImageList = this.imageList;
      btTable.Location = new Point(0, 3);
      btTable.Margin = new Padding(0, 3, 0, 3);
      btTable.Name = "btTable";
      btTable.MaximumSize = new Size(150, 24);
      btTable.TabIndex = 0;
      btTable.Text = GetResources().GetString(defineNewTableKey);
      btTable.TextImageRelation = TextImageRelation.ImageBeforeText;
      btTable.UseVisualStyleBackColor = true;
      btTable.Visible = false;
      //btRefreshTables
      btRefreshTables.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btRefreshTables.ImageIndex = 6;
      btRefreshTables.ImageList = this.imageList;
      btRefreshTables.Location = new Point(166, 3);
      btRefreshTables.Margin = new Padding(3, 3, 0, 3);
      btRefreshTables.Name = "btRefreshTables";
      btRefreshTables.Size = new Size(24, 24);
      btRefreshTables.TabIndex = 1;
      btRefreshTables.TextImageRelation = TextImageRelation.ImageBeforeText;
      btRefreshTables.UseVisualStyleBackColor = true;
      btRefreshTables.Visible = false;
      //treeTables
      treeTables.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      treeTables.ContextMenuStrip = this.contextMenu;
      treeTables.HideSelection = false;
      treeTables.ImageIndex = 0;
      treeTables.ImageList = this.imageList;
      treeTables.Location = new Point(0, 0);
      treeTables.Margin = new Padding(0);
      treeTables.Name = "treeTables";
      treeTables.SelectedImageIndex = 0;
      treeTables.ShowLines = false;
      treeTables.Size = new Size(190, 359);
      treeTables.TabIndex = 0;
      //contextMenu
      this.contextMenu.Items.AddRange(new ToolStripItem[] { menuBtCreateTable });
      this.contextMenu.Name = "contextMenu";
      this.contextMenu.Size = new Size(166, 26);
      //menuBtCreateTable
      menuBtCreateTable.Name = "menuBtCreateTable";
      menuBtCreateTable.Size = new Size(165, 22);
      menuBtCreateTable.Text = GetResources().GetString(defineNewTableKey);
      menuBtCreateTable.Visible = false;
      //lbColumnsLoading
      lbColumnsLoading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lbColumnsLoading.Location = new Point(30, 30);
      lbColumnsLoading.Name = "lbColumnsLoading";
      lbColumnsLoading.Size = new Size(150, 17);
      lbColumnsLoading.TabIndex = 1;
      lbColumnsLoading.Text = GetResources().GetString(tableColumnsLoadingKey);
      lbColumnsLoading.TextAlign = ContentAlignment.MiddleCenter;
      lbColumnsLoading.BackColor = SystemColors.Window;
      lbColumnsLoading.Visible = false;
      //lbColumnsLoadError
      lbColumnsLoadError.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lbColumnsLoadError.Location = new Point(30, 30);
      lbColumnsLoadError.Name = "lbColumnsLoadError";
      lbColumnsLoadError.Size = new Size(150, 25);
      lbColumnsLoadError.TabIndex = 1;
      lbColumnsLoadError.Text = "";
      lbColumnsLoadError.BackColor = SystemColors.Window;
      lbColumnsLoadError.TextAlign = ContentAlignment.MiddleCenter;
      lbColumnsLoadError.Visible = false;
      //lbQueryDataLoading
      lbQueryDataLoading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lbQueryDataLoading.Location = new Point(30, 30);
      lbQueryDataLoading.Name = "lbLoadingTableColumns";
      lbQueryDataLoading.Size = new Size(150, 17);
      lbQueryDataLoading.TabIndex = 1;
      lbQueryDataLoading.Text = GetResources().GetString(tableQueryDataLoadingKey);
      lbQueryDataLoading.TextAlign = ContentAlignment.MiddleCenter;
      lbQueryDataLoading.BackColor = SystemColors.Window;
      lbQueryDataLoading.Visible = false;
      //lbQueryDataLoadError
      lbQueryDataLoadError.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lbQueryDataLoadError.Location = new Point(30, 30);
      lbQueryDataLoadError.Name = "lbQueryDataLoadError";
      lbQueryDataLoadError.Size = new Size(150, 25);
      lbQueryDataLoadError.TabIndex = 1;
      lbQueryDataLoadError.Text = "";
      lbQueryDataLoadError.BackColor = SystemColors.Window;
      lbQueryDataLoadError.TextAlign = ContentAlignment.MiddleCenter;
      lbQueryDataLoadError.Visible = false;
      //gridTableColumns
      gridTableColumns.AllowUserToAddRows = false;
      gridTableColumns.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
      gridTableColumns.BackgroundColor = SystemColors.Window;
      gridTableColumns.BorderStyle = BorderStyle.Fixed3D;
      gridTableColumns.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
      gridTableColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      gridTableColumns.Columns.AddRange(new DataGridViewColumn[] {
        tableNameColumn,
        tableTypeColumn,
        tableSizeColumn,
        tableKeyColumn,
        tableReadonlyColumn,
        tableDescColumn });
      gridTableColumns.Dock = DockStyle.Fill;
      gridTableColumns.GridColor = SystemColors.Control;
      gridTableColumns.Location = new Point(0, 0);
      gridTableColumns.MultiSelect = false;
      gridTableColumns.Name = "gridTableColumns";
      gridTableColumns.ReadOnly = true;
      gridTableColumns.RowHeadersVisible = false;
      gridTableColumns.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      gridTableColumns.Size = new Size(421, 385);
      gridTableColumns.TabIndex = 0;
      //tableNameColumn
      tableNameColumn.HeaderText = GetResources().GetString(tableGridColumnNameKey);
      tableNameColumn.Name = "tableNameColumn";
      tableNameColumn.ReadOnly = true;
      tableNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      //tableTypeColumn
      tableTypeColumn.HeaderText = GetResources().GetString(tableGridColumnTypeKey);
      tableTypeColumn.Name = "tableTypeColumn";
      tableTypeColumn.ReadOnly = true;
      tableTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      tableTypeColumn.Width = 65;
      //tableSizeColumn
      tableSizeColumn.HeaderText = GetResources().GetString(tableGridColumnSizeKey);
      tableSizeColumn.Name = "tableSizeColumn";
      tableSizeColumn.ReadOnly = true;
      tableSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      tableSizeColumn.Width = 40;
      //tableKeyColumn
      tableKeyColumn.HeaderText = GetResources().GetString(tableGridColumnKeyKey);
      tableKeyColumn.Name = "tableKeyColumn";
      tableKeyColumn.ReadOnly = true;
      tableKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      tableKeyColumn.Width = 40;
      //tableReadonlyColumn
      tableReadonlyColumn.HeaderText = GetResources().GetString(tableGridColumnReadOnlyKey);
      tableReadonlyColumn.Name = "tableReadonlyColumn";
      tableReadonlyColumn.ReadOnly = true;
      tableReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      tableReadonlyColumn.Width = 65;
      //tableDescColumn
      tableDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      tableDescColumn.HeaderText = GetResources().GetString(tableGridColumnDescKey);
      tableDescColumn.Name = "tableDescColumn";
      tableDescColumn.ReadOnly = true;
      tableDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      //gridQueryData
      gridQueryData.AllowUserToAddRows = false;
      gridQueryData.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
      gridQueryData.BackgroundColor = SystemColors.Window;
      gridQueryData.BorderStyle = BorderStyle.Fixed3D;
      gridQueryData.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
      gridQueryData.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      gridQueryData.Dock = DockStyle.Fill;
      gridQueryData.GridColor = SystemColors.Control;
      gridQueryData.Location = new Point(0, 0);
      gridQueryData.MultiSelect = false;
      gridQueryData.Name = "listTableColumns";
      gridQueryData.ReadOnly = true;
      gridQueryData.RowHeadersVisible = false;
      gridQueryData.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      gridQueryData.Size = new Size(421, 385);
      gridQueryData.TabIndex = 0;
      //tabUDV
      tabUDV.Controls.Add(this.splitUDVs);
      tabUDV.Location = new Point(4, 22);
      tabUDV.Name = "tabUDV";
      tabUDV.Padding = new Padding(3);
      tabUDV.Size = new Size(621, 391);
      tabUDV.TabIndex = 1;
      tabUDV.Text = GetResources().GetString(tabUDVKey);
      tabUDV.UseVisualStyleBackColor = true;
      //splitUDVs
      this.splitUDVs.Dock = DockStyle.Fill;
      this.splitUDVs.FixedPanel = FixedPanel.Panel1;
      this.splitUDVs.Location = new Point(3, 3);
      this.splitUDVs.Name = "splitUDVs";
      this.splitUDVs.Panel1.Controls.Add(this.layoutUDVs);
      this.splitUDVs.Panel1MinSize = 120;
      this.splitUDVs.Panel2.Controls.Add(lbUDVColumnsLoading);
      this.splitUDVs.Panel2.Controls.Add(lbUDVColumnsLoadError);
      this.splitUDVs.Panel2.Controls.Add(gridUDVColumns);
      this.splitUDVs.Size = new Size(615, 385);
      this.splitUDVs.SplitterDistance = 190;
      this.splitUDVs.TabIndex = 5;
      //layoutUDVs
      this.layoutUDVs.Dock = DockStyle.Fill;
      this.layoutUDVs.RowCount = 2;
      this.layoutUDVs.ColumnCount = 1;
      this.layoutUDVs.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.layoutUDVs.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      this.layoutUDVs.Controls.Add(listUDVs, 0, 0);
      this.layoutUDVs.Controls.Add(panelUDVButtons, 0, 1);
      //panelUDVButtons
      panelUDVButtons.Controls.Add(btCreateUDV);
      panelUDVButtons.Controls.Add(btRefreshUDVs);
      panelUDVButtons.Dock = DockStyle.Bottom;
      panelUDVButtons.Location = new Point(0, 359);
      panelUDVButtons.Margin = new Padding(0);
      panelUDVButtons.Name = "panelUDVButtons";
      panelUDVButtons.Size = new Size(190, 26);
      panelUDVButtons.Visible = false;
      panelUDVButtons.TabIndex = 1;
      //btCreateUDV
      btCreateUDV.AutoSize = true;
      btCreateUDV.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      btCreateUDV.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btCreateUDV.ImageIndex = 5;
      btCreateUDV.ImageList = this.imageList;
      btCreateUDV.Location = new Point(0, 3);
      btCreateUDV.Margin = new Padding(0, 3, 0, 3);
      btCreateUDV.Name = "btCreateUDV";
      btCreateUDV.MaximumSize = new Size(150, 24);
      btCreateUDV.TabIndex = 0;
      btCreateUDV.Text = GetResources().GetString(defineNewViewKey);
      btCreateUDV.TextImageRelation = TextImageRelation.ImageBeforeText;
      btCreateUDV.UseVisualStyleBackColor = true;
      btCreateUDV.Visible = false;
      //btRefreshUDVs
      btRefreshUDVs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btRefreshUDVs.ImageIndex = 6;
      btRefreshUDVs.ImageList = this.imageList;
      btRefreshUDVs.Location = new Point(166, 3);
      btRefreshUDVs.Margin = new Padding(3, 3, 0, 3);
      btRefreshUDVs.Name = "btRefreshUDVs";
      btRefreshUDVs.Size = new Size(24, 24);
      btRefreshUDVs.TabIndex = 1;
      btRefreshUDVs.UseVisualStyleBackColor = true;
      btRefreshUDVs.Visible = false;
      //listUDVs
      listUDVs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      listUDVs.FullRowSelect = true;
      listUDVs.HeaderStyle = ColumnHeaderStyle.None;
      listUDVs.HideSelection = false;
      listUDVs.Location = new Point(0, 0);
      listUDVs.Margin = new Padding(0);
      listUDVs.MultiSelect = false;
      listUDVs.Name = "listUDVs";
      listUDVs.Size = new Size(190, 359);
      listUDVs.SmallImageList = this.imageList;
      listUDVs.TabIndex = 0;
      listUDVs.UseCompatibleStateImageBehavior = false;
      listUDVs.View = View.List;
      //lbUDVColumnsLoading
      lbUDVColumnsLoading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lbUDVColumnsLoading.Location = new Point(132, 147);
      lbUDVColumnsLoading.Name = "lbUDVColumnsLoading";
      lbUDVColumnsLoading.Size = new Size(185, 17);
      lbUDVColumnsLoading.TabIndex = 1;
      lbUDVColumnsLoading.Text = GetResources().GetString(udvColumnsLoadingKey);
      lbUDVColumnsLoading.TextAlign = ContentAlignment.MiddleCenter;
      lbUDVColumnsLoading.Visible = false;
      //lbUDVColumnsLoadError
      lbUDVColumnsLoadError.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lbUDVColumnsLoadError.Location = new Point(132, 147);
      lbUDVColumnsLoadError.Name = "lbUDVColumnsLoadError";
      lbUDVColumnsLoadError.Size = new Size(185, 17);
      lbUDVColumnsLoadError.TabIndex = 1;
      lbUDVColumnsLoadError.Text = "";
      lbUDVColumnsLoadError.TextAlign = ContentAlignment.MiddleCenter;
      lbUDVColumnsLoadError.Visible = false;
      //gridUDVColumns
      gridUDVColumns.AllowUserToAddRows = false;
      gridUDVColumns.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
      gridUDVColumns.BackgroundColor = SystemColors.Window;
      gridUDVColumns.BorderStyle = BorderStyle.Fixed3D;
      gridUDVColumns.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
      gridUDVColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      gridUDVColumns.Columns.AddRange(new DataGridViewColumn[] {
        viewNameColumn,
        viewTypeColumn,
        viewSizeColumn,
        viewKeyColumn,
        viewReadonlyColumn,
        viewDescColumn });
      gridUDVColumns.Dock = DockStyle.Fill;
      gridUDVColumns.GridColor = SystemColors.Control;
      gridUDVColumns.Location = new Point(0, 0);
      gridUDVColumns.MultiSelect = false;
      gridUDVColumns.Name = "gridUDVColumns";
      gridUDVColumns.ReadOnly = true;
      gridUDVColumns.RowHeadersVisible = false;
      gridUDVColumns.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      gridUDVColumns.SelectionMode = DataGridViewSelectionMode.CellSelect;
      gridUDVColumns.Size = new Size(421, 385);
      gridUDVColumns.TabIndex = 0;
      //viewNameColumn
      viewNameColumn.HeaderText = GetResources().GetString(udvGridColumnNameKey);
      viewNameColumn.Name = "viewNameColunm";
      viewNameColumn.ReadOnly = true;
      viewNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      //viewTypeColumn
      viewTypeColumn.HeaderText = GetResources().GetString(udvGridColumnTypeKey);
      viewTypeColumn.Name = "viewTypeColumn";
      viewTypeColumn.ReadOnly = true;
      viewTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      viewTypeColumn.Width = 65;
      //viewSizeColumn
      viewSizeColumn.HeaderText = GetResources().GetString(udvGridColumnSizeKey);
      viewSizeColumn.Name = "viewSizeColumn";
      viewSizeColumn.ReadOnly = true;
      viewSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      viewSizeColumn.Width = 40;
      //viewKeyColumn
      viewKeyColumn.HeaderText = GetResources().GetString(udvGridColumnKeyKey);
      viewKeyColumn.Name = "viewKeyColumn";
      viewKeyColumn.ReadOnly = true;
      viewKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      viewKeyColumn.Width = 40;
      //viewReadonlyColumn
      viewReadonlyColumn.HeaderText = GetResources().GetString(udvGridColumnReadOnlyKey);
      viewReadonlyColumn.Name = "viewReadonlyColumn";
      viewReadonlyColumn.ReadOnly = true;
      viewReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      viewReadonlyColumn.Width = 65;
      //viewDescColumn
      viewDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      viewDescColumn.HeaderText = GetResources().GetString(udvGridColumnDescKey);
      viewDescColumn.Name = "viewDescColumn";
      viewDescColumn.ReadOnly = true;
      viewDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      //MetadataExplorerControl
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.tabData);
      this.Name = "MetadataExplorerControl";
      this.Size = new Size(629, 417);
      this.tabData.ResumeLayout(false);
      tabTable.ResumeLayout(false);
      this.splitTables.Panel1.ResumeLayout(false);
      this.splitTables.Panel2.ResumeLayout(false);
      this.splitTables.ResumeLayout(false);
      splitQuery.Panel1.ResumeLayout(false);
      splitQuery.Panel2.ResumeLayout(false);
      splitQuery.ResumeLayout(false);
      panelTableButtons.ResumeLayout(false);
      this.contextMenu.ResumeLayout(false);
      tabUDV.ResumeLayout(false);
      this.splitUDVs.Panel1.ResumeLayout(false);
      this.splitUDVs.Panel2.ResumeLayout(false);
      this.splitUDVs.ResumeLayout(false);
      panelUDVButtons.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Outer tabs: index 0 is tabTable, and index 1 is tabUDV when OnLoad has added it.
    /// </summary>
    private TabControl tabData;
    private TabPage tabTable;
    private TabPage tabUDV;
    private TreeView treeTables;
    private Button btTable;
    private DataGridView gridTableColumns;
    private DataGridView gridQueryData;

    private SplitContainer splitTables;
    private TableLayoutPanel layoutTables;
    private TableLayoutPanel layoutUDVs;
    private Button btRefreshTables;
    private SplitContainer splitUDVs;
    private DataGridView gridUDVColumns;
    private ListView listUDVs;

    /// <summary>
    /// Inner tabs: index 0 is tpMetadata and index 1 is tpQuery, the two cases that
    /// RefreshSelectedTable and OnTreeAfterSelect test.
    /// </summary>
    private TabControl tpDataView;
    private TabPage tpMetadata;
    private TabPage tpQuery;

    private ImageList imageList;
    private ContextMenuStrip contextMenu;
    private ToolStripMenuItem menuBtCreateTable;
    private DataGridViewTextBoxColumn tableNameColumn;
    private DataGridViewTextBoxColumn tableTypeColumn;
    private DataGridViewTextBoxColumn tableSizeColumn;
    private DataGridViewTextBoxColumn tableKeyColumn;
    private DataGridViewTextBoxColumn tableReadonlyColumn;
    private DataGridViewTextBoxColumn tableDescColumn;
    private Panel panelTableButtons;
    private Label lbTablesLoading;
    private Label lbTablesLoadFailed;
    private Label lbColumnsLoading;
    private Label lbColumnsLoadError;
    private Label lbQueryDataLoading;
    private Label lbQueryDataLoadError;
    private Panel panelUDVButtons;
    private Button btRefreshUDVs;
    private Button btCreateUDV;
    private Label lbUDVColumnsLoading;
    private Label lbUDVColumnsLoadError;
    private DataGridViewTextBoxColumn viewNameColumn;
    private DataGridViewTextBoxColumn viewTypeColumn;
    private DataGridViewTextBoxColumn viewSizeColumn;
    private DataGridViewTextBoxColumn viewKeyColumn;
    private DataGridViewTextBoxColumn viewReadonlyColumn;
    private DataGridViewTextBoxColumn viewDescColumn;
    private SplitContainer splitQuery;
    private TextBox tbQuery;
    /// <summary>
    /// Holds the integers 100, 200 and 500. QueryWorker reads only the displayed Text.
    /// </summary>
    private ComboBox cbLimit;
    private Label lbLimit;
    private Button btExecute;

    /// <summary>
    /// Each field tracks only the latest thread of its kind. A new load aborts the previous thread
    /// when it is still alive, then overwrites the field.
    /// </summary>
    private Thread tablesThread, columnsThread, queryThread, udvColumnsThread, scriptThread;
  }
}
