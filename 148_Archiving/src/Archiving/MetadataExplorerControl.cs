/*
 * A Windows Forms user control for browsing database metadata. The host plugs in loader, definer,
 * query and DDL delegates through the Add* methods, and the control calls them from background
 * threads as the user moves around. On the tables tab a tree of catalog, schema and table nodes
 * drives a right-hand area, which shows either a metadata grid or a query page that also receives
 * generated DDL. The views tab pairs a list of views with their column grid. Worker threads hand
 * results back to the UI thread through Control.Invoke, and each tab's Tag marks whether its
 * content has already been loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Archiving
{

	internal sealed class MetadataExplorerControl : UserControl
	{
		/// <summary>
		/// Holds the combined delegate chain for table loading. It only ever grows through
		/// AddNodeLoader, and FetchTables reads it and invokes every handler in the chain.
		/// </summary>
		private NodeLoader nodeLoader;
		/// <summary>
		/// OnLoad, LoadTables and LoadViews read these flags. The host changes them through
		/// GetOptions, and ShowViewsTab must be set before the control loads to have any effect.
		/// </summary>
		public sealed class ExplorerOptions
		{
			public bool CanDefineTables = false;
			public bool CanDefineViews = false;
			public bool ShowViewsTab = true;
		}
		private ColumnLoader columnLoader;
		private ViewLoader viewLoader;
		private ViewColumnLoader viewColumnLoader;
		private TableDefiner tableDefiner;
		private ViewDefiner viewDefiner;
		private QueryExecutor queryExecutor;
		private DdlGenerator ddlGenerator;
		/// <summary>
		/// Appends a handler without a lock. It builds a new chain from the value last seen and
		/// publishes it with CompareExchange only if the field still holds that value. For example,
		/// with a null field and handler h, the combined value is h and the swap succeeds on the
		/// first pass.
		/// </summary>
		public void AddNodeLoader(NodeLoader handler){
		NodeLoader current = nodeLoader;
		NodeLoader expected;
		NodeLoader combined;
		bool retry;
		do{
		expected = current;
		// Delegate addition returns the other operand when one side is null, so the first
		// registration simply stores the handler.
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<NodeLoader>(ref nodeLoader, combined, expected);
		// If another thread replaced the field in between, CompareExchange returns that newer
		// chain. The next pass then combines onto it, so neither registration is lost.
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append as AddNodeLoader, here for the column loader chain
		/// used by LoadTableColumns.
		/// </summary>
		public void AddColumnLoader(ColumnLoader handler){
		ColumnLoader current = columnLoader;
		ColumnLoader expected;
		ColumnLoader combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<ColumnLoader>(ref columnLoader, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append, for the chain LoadViews calls synchronously on
		/// the UI thread.
		/// </summary>
		public void AddViewLoader(ViewLoader handler){
		ViewLoader current = viewLoader;
		ViewLoader expected;
		ViewLoader combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<ViewLoader>(ref viewLoader, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append, for the chain LoadViewColumns runs on a worker
		/// thread.
		/// </summary>
		public void AddViewColumnLoader(ViewColumnLoader handler){
		ViewColumnLoader current = viewColumnLoader;
		ViewColumnLoader expected;
		ViewColumnLoader combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<ViewColumnLoader>(ref viewColumnLoader, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append, for the chain OnDefineView invokes.
		/// </summary>
		public void AddTableDefiner(TableDefiner handler){
		TableDefiner current = tableDefiner;
		TableDefiner expected;
		TableDefiner combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<TableDefiner>(ref tableDefiner, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append, for the chain OnDefineTable invokes.
		/// </summary>
		public void AddViewDefiner(ViewDefiner handler){
		ViewDefiner current = viewDefiner;
		ViewDefiner expected;
		ViewDefiner combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<ViewDefiner>(ref viewDefiner, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append, for the chain RunQuery invokes on its worker
		/// thread.
		/// </summary>
		public void AddQueryExecutor(QueryExecutor handler){
		QueryExecutor current = queryExecutor;
		QueryExecutor expected;
		QueryExecutor combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<QueryExecutor>(ref queryExecutor, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		/// <summary>
		/// Uses the same compare-and-swap append, for the chain LoadDdl calls to produce the text
		/// shown in the query box.
		/// </summary>
		public void AddDdlGenerator(DdlGenerator handler){
		DdlGenerator current = ddlGenerator;
		DdlGenerator expected;
		DdlGenerator combined;
		bool retry;
		do{
		expected = current;
		combined = current + handler;
		current = System.Threading.Interlocked.CompareExchange<DdlGenerator>(ref ddlGenerator, combined, expected);
		retry = !ReferenceEquals(current, expected);
		}
		while(retry);
		}
		ExplorerOptions options = new ExplorerOptions();

		/// <summary>
		/// Cell positions for table rows. They match the order of the csn columns that
		/// FillCatalogGrid and FillSchemaGrid install before CreateRow runs.
		/// </summary>
		private readonly int catalogIndex   = 0;
		private readonly int schemaIndex   = 1;
		private readonly int tableIndex   = 2;
		private readonly int tableTypeIndex  = 3;
		private readonly int tableDescIndex = 4;

		/// <summary>
		/// Cell positions for column rows. They match the column order in FillColumnGrid and the
		/// order the view grid gets in InitializeComponent.
		/// </summary>
		private readonly int columnNameIndex   = 0;
		private readonly int columnTypeIndex   = 1;
		private readonly int columnSizeIndex   = 2;
		private readonly int columnKeyIndex  = 3;
		private readonly int columnReadOnlyIndex = 4;
		private readonly int columnDescIndex = 5;

		/// <summary>
		/// Image list positions, which follow the order of the first four bitmaps added in
		/// InitializeComponent.
		/// </summary>
		private readonly int catalogImage  = 0;
		private readonly int schemaImage   = 1;
		private readonly int tableImage = 2;
		private readonly int viewImage = 3;

		private System.Windows.Forms.TabControl mainTabs;
		private System.Windows.Forms.TabPage tablesTab;
		private System.Windows.Forms.TabPage viewsTab;

		/**
		 * metadata schema view
		 */

		// metadata left panel tree
		private System.Windows.Forms.TreeView tableTree;
		/// <summary>
		/// Enabled only when a table or container node is selected; its visibility follows
		/// options.CanDefineTables.
		/// </summary>
		private System.Windows.Forms.Button defineTableButton;

		// metadata right panel grid
		private System.Windows.Forms.DataGridView metadataGrid;

		// metadata right panel query result grid
		private System.Windows.Forms.DataGridView queryResultGrid;

		private System.Windows.Forms.SplitContainer tablesSplit;
		/// <summary>
		/// Owns the image list and context menu, and is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel treeLayout;

		private System.Windows.Forms.TableLayoutPanel viewListLayout;

		private System.Windows.Forms.Button refreshTablesButton;
		private System.Windows.Forms.SplitContainer viewsSplit;
		private System.Windows.Forms.DataGridView viewColumnsGrid;
		private System.Windows.Forms.ListView viewList;
		private System.Windows.Forms.TabControl tpDataView;
		private System.Windows.Forms.TabPage metadataPage;
		private System.Windows.Forms.TabPage queryPage;
		/// <summary>
		/// Shared by all instances and created on first use by GetResources.
		/// </summary>
		private static System.Resources.ResourceManager resourceManager;
		private System.Windows.Forms.ImageList images;
		private System.Windows.Forms.ContextMenuStrip treeMenu;
		private System.Windows.Forms.ToolStripMenuItem menuBtCreateTable;
		private System.Windows.Forms.DataGridViewTextBoxColumn csnCatalogNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn csnSchemaNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn csnTableNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn csnTableTypeColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn csnDescColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn tableNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn tableTypeColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn tableSizeColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn tableKeyColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn tableReadonlyColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn tableDescColumn;
		private System.Windows.Forms.Panel tableButtonPanel;
		private System.Windows.Forms.Label tablesLoadingLabel;
		private System.Windows.Forms.Label tablesLoadFailedLabel;
		private System.Windows.Forms.Label columnsLoadingLabel;
		private System.Windows.Forms.Label columnsLoadErrorLabel;
		private System.Windows.Forms.Label queryLoadingLabel;
		private System.Windows.Forms.Label queryErrorLabel;
		private System.Windows.Forms.Panel viewButtonPanel;
		private System.Windows.Forms.Button refreshViewsButton;
		private System.Windows.Forms.Button defineViewButton;
		private System.Windows.Forms.Label viewColumnsLoadingLabel;
		private System.Windows.Forms.Label viewColumnsErrorLabel;

		// query view column names
		private System.Windows.Forms.DataGridViewTextBoxColumn viewNameColumn;

		// query view column types
		private System.Windows.Forms.DataGridViewTextBoxColumn viewTypeColumn;

		// query view column size
		private System.Windows.Forms.DataGridViewTextBoxColumn viewSizeColumn;

		// query view column key
		private System.Windows.Forms.DataGridViewTextBoxColumn viewKeyColumn;

		// query view column readonly
		private System.Windows.Forms.DataGridViewTextBoxColumn viewReadonlyColumn;

		// query view column desc
		private System.Windows.Forms.DataGridViewTextBoxColumn viewDescColumn;

		private System.Windows.Forms.SplitContainer querySplit;
		private System.Windows.Forms.TextBox queryTextBox;
		private System.Windows.Forms.ComboBox limitComboBox;
		private System.Windows.Forms.Label limitLabel;
		private System.Windows.Forms.Button executeButton;
		/// <summary>
		/// Signatures used with Control.Invoke so worker threads can read and write control
		/// properties on the UI thread.
		/// </summary>
		private delegate void SetVisibleHandler(System.Windows.Forms.Control control,bool visible);
		private delegate void SetTextHandler(System.Windows.Forms.Control control,string text);
		private delegate string GetTextHandler(System.Windows.Forms.Control control);
		/// <summary>
		/// One thread slot per kind of background work. Starting new work of a kind first aborts
		/// the previous thread in that slot, so a stale load does not overwrite a newer selection.
		/// </summary>
		private System.Threading.Thread tablesThread;
		private System.Threading.Thread columnsThread;
		private System.Threading.Thread queryThread;
		private System.Threading.Thread viewColumnsThread;
		private System.Threading.Thread ddlThread;
		public MetadataExplorerControl()
		{
			// Controls must exist before WireEvents attaches handlers to them.
			InitializeComponent();
			WireEvents();
		}

		/// <summary>
		/// Returns the live options object rather than a copy, so changes made by the caller affect
		/// later loads.
		/// </summary>
		public ExplorerOptions GetOptions()
		{
			var result = options;
			return result;
		}

		static System.Resources.ResourceManager GetResources()
		{
			System.Resources.ResourceManager result;
			// Builds the manager lazily from the "MetadataExplorerControl" resources in this
			// assembly, and then reuses it for every string and bitmap lookup.
			var loaded = !(resourceManager == null);
			if(!loaded)
			{
				resourceManager = new System.Resources.ResourceManager("MetadataExplorerControl", typeof(MetadataExplorerControl).Assembly);
			}

			result = resourceManager;
			return result;
		}

		/// <summary>
		/// Clears both cache markers so that the next tab activation or control entry reloads
		/// tables and views from the host delegates.
		/// </summary>
		public void ClearTags()
		{
			tablesTab.Tag = null;
			viewsTab.Tag = null;
		}

		protected override void OnLoad(EventArgs e)
		{
			// InitializeComponent adds only the tables tab, so the views tab appears only when
			// ShowViewsTab is true. Otherwise mainTabs holds a single page.
			var hideViews = !options.ShowViewsTab;
			if (!hideViews)
			{
				mainTabs.TabPages.Add(viewsTab);
			}

			base.OnLoad(e);
		}

		protected override void OnEnter(System.EventArgs e)
		{
			// Entering the control triggers the lazy load of whichever main tab is selected.
			// EnsureTablesLoaded and EnsureViewsLoaded skip the load when the tab's Tag is already
			// set.
			LoadSelectedTab();
			base.OnEnter(e);
		}

		protected override void Dispose(bool disposing)
		{
			var skip = !disposing || components == null;
			if(!skip)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Both the button and the context menu item route to OnDefineTable. Switching either tab
		/// control re-runs the matching load or refresh.
		/// </summary>
		private void WireEvents()
		{
			treeMenu.Opening += OnMenuOpening;
			tableTree.NodeMouseClick += OnNodeMouseClick;
			tableTree.AfterSelect += OnTreeAfterSelect;
			defineTableButton.Click += OnDefineTable;
			refreshTablesButton.Click += OnRefreshTables;
			menuBtCreateTable.Click += OnDefineTable;
			viewList.SelectedIndexChanged += OnViewSelected;
			defineViewButton.Click += OnDefineView;
			refreshViewsButton.Click += OnRefreshViews;
			mainTabs.SelectedIndexChanged += (Object sender, EventArgs e) => {
				LoadSelectedTab();
			};
			tpDataView.SelectedIndexChanged += (Object sender, EventArgs e) => {
				RefreshDataView();
			};
			executeButton.Click += OnExecuteClick;
		}

		/// <summary>
		/// Index 0 is the tables tab and index 1 the views tab. When the views tab is hidden, only
		/// index 0 occurs.
		/// </summary>
		void LoadSelectedTab()
		{
			switch (mainTabs.SelectedIndex)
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
		/// Runs when the data view tab changes. It re-shows columns on page 0, or DDL on any other
		/// page, for a selected table node, and does nothing for catalog or schema nodes.
		/// </summary>
		void RefreshDataView()
		{
			var node = tableTree.SelectedNode;
			var skip = node == null;
			if (!skip)
			{
				skip = !(node.Tag is TableInfo2);
				if (!skip)
				{
					switch (tpDataView.SelectedIndex){
						case 0:
							ShowTableColumns((TableInfo2)node.Tag);
							break;
						default:
							ShowTableDdl((TableInfo2)node.Tag);
							break;
					}
				}
			}
		}

		/// <summary>
		/// For a table node this shows columns or DDL depending on the data view page. For any
		/// other node it clears the grid, shows the loading label and starts a thread that lists
		/// the tables under a catalog or schema.
		/// </summary>
		void OnTreeAfterSelect(System.Object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			var node = tableTree.SelectedNode;
			var test = !(node == null);
			if(test)
			{
				UpdateDefineTableButton(node);
				test = !(node.Tag is TableInfo2);
				if (!test)
				{
					switch (tpDataView.SelectedIndex)
					{
						case 0:
							ShowTableColumns((TableInfo2)node.Tag);
							break;
						default:
							ShowTableDdl((TableInfo2)node.Tag);
							break;
					}
				}
				else
				{
					columnsLoadErrorLabel.Visible = false;
					columnsLoadingLabel.Visible = true;
					metadataGrid.Rows.Clear();
					metadataGrid.Columns.Clear();
					metadataGrid.Update();
					metadataPage.Update();
					// Stops any earlier column or table listing before columnsThread is reused for
					// the new node.
					AbortThread(columnsThread);
					test = !(node.Tag is CatalogInfo);
					if (!test)
					{
						// The worker receives the tree node itself; LoadCatalogTables passes it on
						// as the sender to FillCatalogGrid.
						columnsThread = new System.Threading.Thread(LoadCatalogTables);
						columnsThread.Start(node);
					}
					else
					{
						test = !(node.Tag is ContainerInfo);
						if (!test)
						{
							columnsThread = new System.Threading.Thread(LoadSchemaTables);
							columnsThread.Start(node);
						}
					}
				}
			}
		}

		/// <summary>
		/// Table and container nodes enable the define button, and every other node disables it.
		/// </summary>
		void UpdateDefineTableButton(System.Windows.Forms.TreeNode node)
		{
			var test = !(node.Tag is TableInfo2);
			if (!test)
			{
				defineTableButton.Enabled = true;
			}
			else
			{
				test = !(node.Tag is ContainerInfo);
				if (!test)
				{
					defineTableButton.Enabled = true;
				}
				else
				{
					defineTableButton.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Columns already returned by table.K() are shown at once. Otherwise a worker calls the
		/// column loader. When the table or the columnLoader chain is null, only the grid rows are
		/// cleared.
		/// </summary>
		void ShowTableColumns(TableInfo2 table)
		{
			columnsLoadingLabel.Visible = false;
			columnsLoadErrorLabel.Visible = false;
			metadataGrid.Rows.Clear();
			var skip = table == null || columnLoader == null;
			if(!skip)
			{
				AbortThread(columnsThread);
				skip = !(table.K() == null);
				if(!skip)
				{
					// The error text is formatted here on the UI thread with table.H(), so the
					// worker only has to toggle the label's visibility.
					columnsLoadErrorLabel.Text = string.Format(GetResources().GetString("tableColumnsLoadError.text"), table.H());
					columnsThread = new System.Threading.Thread(LoadTableColumns);
					columnsThread.Start(table);
				}
				else
				{
					try {
						this.Invoke(new System.EventHandler(FillColumnGrid), new object[] { table.K() });
					}catch {}
				}
			}
		}

		/// <summary>
		/// DDL is produced on a worker thread. Any previous DDL thread is aborted so that only the
		/// latest selection writes to the query box.
		/// </summary>
		void ShowTableDdl(TableInfo2 table)
		{
			var skip = table == null;
			if(!skip)
			{
				AbortThread(ddlThread);
				ddlThread = new System.Threading.Thread(LoadDdl);
				ddlThread.Start(table);
			}
		}

		void LoadDdl(Object state)
		{
			var table = state as TableInfo2;
			string ddl;
			var skip = state == null || ddlGenerator == null;
			if(!skip)
			{
				// Runs on the worker thread. The generated text is then marshalled to SetDdlText,
				// which replaces the query box contents.
				ddl = ddlGenerator(table);
				try {
					this.Invoke(new System.EventHandler(SetDdlText), new object[] { ddl });
				}catch {}
			}
		}

		/// <summary>
		/// Clears the old results and starts a query thread only when StringUtil.lS returns false
		/// for the query text. The text is captured here because the worker cannot read the box
		/// directly.
		/// </summary>
		void OnExecuteClick(object sender, System.EventArgs e)
		{
			queryLoadingLabel.Visible = false;
			queryErrorLabel.Visible = false;
			queryResultGrid.Rows.Clear();
			queryResultGrid.Columns.Clear();
			var blank = StringUtil.lS(queryTextBox.Text);
			if(!blank)
			{
				AbortThread(queryThread);
				queryThread = new System.Threading.Thread(RunQuery);
				queryThread.Start(queryTextBox.Text);
			}
		}

		void RunQuery(object state)
		{
			var sql = state.ToString();
			string limitText = null;
			try {
				// The limit combo box is read through Invoke because this runs off the UI thread.
				// If the call fails, limitText stays null and StringUtil.Nc receives 100 as its
				// second argument.
				limitText = (string)this.Invoke(new GetTextHandler(ReadText), new object[] { limitComboBox });
			}catch {}
			var limit = StringUtil.Nc(limitText, 100);
			var test = StringUtil.lS(sql);
			LoadRequest<QueryResult, QueryData> request;
			if(!test && queryExecutor != null){
				SetVisible(queryLoadingLabel, true);
				var result = new QueryResult(sql, limit);
				request = new LoadRequest<QueryResult, QueryData>(result);
				queryExecutor(request);
				// The loading label is hidden before the result is checked, so it never stays up
				// after the executor returns.
				SetVisible(queryLoadingLabel, false);
				// A request.V() value for which StringUtil.lS returns false is treated as an error
				// message and shown in the error label. Otherwise the rows from request.t() are
				// stored with result.SF and drawn.
				test = StringUtil.lS(request.V());
				if(!test){
					try {
						this.Invoke(new SetTextHandler(ApplyText), new object[] { queryErrorLabel, string.Format(GetResources().GetString("tableQueryDataLoadError.text"), request.V()) });
					}catch {}
					SetVisible(queryErrorLabel, true);
				} else {
					result.SF(request.t());
					try {
						this.Invoke(new System.EventHandler(FillQueryResult), new object[] { result });
					}catch {}
				}
			}
		}

		/// <summary>
		/// Aborts a thread only if it exists and is still alive. Any exception Abort throws is
		/// swallowed, so callers can always go on to start a replacement thread.
		/// </summary>
		void AbortThread(System.Threading.Thread thread)
		{
			var running = !(thread == null || !thread.IsAlive);
			if(running){
				try {
					thread.Abort();
				} catch(System.Exception) {}
			}
		}

		/// <summary>
		/// The worker only hops back to the UI thread to build the grid from the catalog node. The
		/// finally block hides the loading label even if that call fails.
		/// </summary>
		void LoadCatalogTables(Object state)
		{
			try {
				try {
					this.Invoke(new System.EventHandler(FillCatalogGrid), new object[] { state });
				}catch {}
			}finally {
				SetVisible(columnsLoadingLabel, false);
			}
		}

		void LoadSchemaTables(Object state)
		{
			try {
				try {
					this.Invoke(new System.EventHandler(FillSchemaGrid), new object[] { state });
				}catch {}
			}finally {
				SetVisible(columnsLoadingLabel, false);
			}
		}

		/// <summary>
		/// Runs on columnsThread. Loading happens only while table.K() is null, and afterwards the
		/// grid is filled from K() whenever it is non-null, whatever the outcome.
		/// </summary>
		void LoadTableColumns(Object state)
		{
			var table = (TableInfo2)state;
			var test = !(table.K() == null);
			if(!test){
				bool failed = false;
				SetVisible(columnsLoadingLabel, true);
				try {
					var request = new LoadRequest<TableInfo2, ColumnInfo2>(table);
					columnLoader(request);
					// The load counts as success only when request.V() is null or empty and at
					// least one column came back. An empty column list is treated as a failure.
					test = string.IsNullOrEmpty(request.V()) && request.t().Count != 0;
					if(!test){
						failed = true;
					} else {
						table.e(request.t());
					}
				}catch (Exception ex) {
					// An abort caused by a newer selection is not reported as an error; any other
					// exception shows the error label.
					failed = !(ex is System.Threading.ThreadAbortException);
				}finally {
					SetVisible(columnsLoadingLabel, false);
					test = !failed;
					if (!test) {
						SetVisible(columnsLoadErrorLabel, true);
					}
				}
			}

			test = table.K() == null;
			if(!test){
				try {
					this.Invoke(new System.EventHandler(FillColumnGrid), new object[] { table.K() });
				}catch {}
			}
		}

		/// <summary>
		/// Marshals the visibility change to the UI thread. Failures such as a disposed control are
		/// swallowed.
		/// </summary>
		void SetVisible(System.Windows.Forms.Control control, bool visible)
		{
			try {
				this.Invoke(new SetVisibleHandler(ApplyVisible), new object[] { control, visible });
			}catch {}
		}

		void ApplyVisible(System.Windows.Forms.Control control, bool visible)
		{
			control.Visible = visible;
		}

		void ApplyText(System.Windows.Forms.Control control, string text)
		{
			control.Text = text;
		}

		string ReadText(System.Windows.Forms.Control control)
		{
			return control.Text;
		}

		/// <summary>
		/// Receives the selected catalog node as sender. Schema children contribute each of their
		/// table grandchildren, and table children directly under the catalog contribute
		/// themselves.
		/// </summary>
		void FillCatalogGrid(System.Object sender, System.EventArgs e){
			lock(metadataGrid){
				metadataGrid.Rows.Clear();
				metadataGrid.Columns.Clear();
				// Columns must be installed before CreateRow, because CreateCells shapes each row
				// from metadataGrid's current columns.
				metadataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewTextBoxColumn[] { csnCatalogNameColumn, csnSchemaNameColumn, csnTableNameColumn, csnTableTypeColumn, csnDescColumn });
				var rows = new List<System.Windows.Forms.DataGridViewRow>();
				foreach (System.Windows.Forms.TreeNode child in ((System.Windows.Forms.TreeNode)sender).Nodes){
					var test = !(child == null);
					if(!test)
					{
						continue;
					}

					test = !(child.Tag is ContainerInfo);
					if(!test){
						foreach (System.Windows.Forms.TreeNode grandChild in child.Nodes){
							rows.Add(CreateRow((TableInfo2)grandChild.Tag));
						}
					}
					else
					{
						test = !(child.Tag is TableInfo2);
						if(!test){
							rows.Add(CreateRow((TableInfo2)child.Tag));
						}
					}
				}

				metadataGrid.Rows.AddRange(rows.ToArray());
			}
		}

		/// <summary>
		/// Receives a schema node as sender and casts every child's Tag to TableInfo2, one row per
		/// child.
		/// </summary>
		void FillSchemaGrid(System.Object sender, System.EventArgs e){
			lock(metadataGrid){
				metadataGrid.Rows.Clear();
				metadataGrid.Columns.Clear();
				metadataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewTextBoxColumn[] { csnCatalogNameColumn, csnSchemaNameColumn, csnTableNameColumn, csnTableTypeColumn, csnDescColumn });
				var rows = new List<System.Windows.Forms.DataGridViewRow>();
				foreach (System.Windows.Forms.TreeNode child in ((System.Windows.Forms.TreeNode)sender).Nodes){
					rows.Add(CreateRow((TableInfo2)child.Tag));
				}

				metadataGrid.Rows.AddRange(rows.ToArray());
			}
		}

		/// <summary>
		/// Receives the column list as sender and swaps in the six column-detail headers, so
		/// CreateRow builds six-cell rows.
		/// </summary>
		void FillColumnGrid(System.Object sender, System.EventArgs e){
			lock(metadataGrid){
				metadataGrid.Rows.Clear();
				metadataGrid.Columns.Clear();
				metadataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewTextBoxColumn[] { tableNameColumn, tableTypeColumn, tableSizeColumn, tableKeyColumn, tableReadonlyColumn, tableDescColumn });
				var rows = new List<System.Windows.Forms.DataGridViewRow>();
				foreach (ColumnInfo2 column in (IList<ColumnInfo2>)sender){
					rows.Add(CreateRow(column));
				}

				metadataGrid.Rows.AddRange(rows.ToArray());
			}
		}

		/// <summary>
		/// Fills the five table cells or the six column cells, depending on the item's runtime
		/// type. For any other item the row keeps its empty cells.
		/// </summary>
		System.Windows.Forms.DataGridViewRow CreateRow(MetadataItem item)
		{
			var row = new System.Windows.Forms.DataGridViewRow();
			row.CreateCells(metadataGrid);
			var test = !(item is TableInfo2);
			TableInfo2 table;
			if(!test){
				table = (TableInfo2)item;
				row.Cells[catalogIndex].Value = table.V();
				row.Cells[schemaIndex].Value = table.n();
				row.Cells[tableIndex].Value = table.H();
				row.Cells[tableTypeIndex].Value = table.X();
				row.Cells[tableDescIndex].Value = table.U();
			}
			else {
				test = !(item is ColumnInfo2);
				if(!test){
					var column = (ColumnInfo2)item;
					row.Cells[columnNameIndex].Value = column.H();
					row.Cells[columnTypeIndex].Value = column.V();
					row.Cells[columnSizeIndex].Value = column.e();
					row.Cells[columnKeyIndex].Value = column.w();
					row.Cells[columnReadOnlyIndex].Value = column.D();
					row.Cells[columnDescIndex].Value = column.c();
				}
			}

			return row;
		}

		/// <summary>
		/// Builds one text column per entry of result.kC(), then adds one row per entry of
		/// result.kJ() using A() as the cell values.
		/// </summary>
		void FillQueryResult(System.Object sender, System.EventArgs e)
		{
			lock(queryResultGrid){
				queryResultGrid.Rows.Clear();
				queryResultGrid.Columns.Clear();
				var result = (QueryResult)sender;
				for (var i = 0; i < result.kC().Count; i++){
					var column = new System.Windows.Forms.DataGridViewTextBoxColumn();
					column.HeaderText = result.kC()[i].H();
					// Columns whose V() is exactly "binary" get the header "Byte Array" in place
					// of their H() name.
					var test = !(result.kC()[i].V() == "binary");
					if(!test){
						column.HeaderText = "Byte Array";
					}

					queryResultGrid.Columns.Add(column);
				}

				for (var r = 0; r < result.kJ().Count; r++){
					queryResultGrid.Rows.Add(result.kJ()[r].A());
				}
			}
		}

		/// <summary>
		/// Takes the catalog and schema from the selected container or table node and returns for
		/// any other node. It sends them as a ContainerInfo request to the definer chain.
		/// </summary>
		void OnDefineTable(System.Object sender, System.EventArgs e)
		{
			var node = tableTree.SelectedNode;
			string catalog, schema;
			var test = node == null;
			if(!test)
			{
				test = !(node.Tag is ContainerInfo);
				if(!test)
				{
					var container = node.Tag as ContainerInfo;
					catalog = container.j();
					schema = container.O();
				}
				else
				{
					test = !(node.Tag is TableInfo2);
					if(!test)
					{
						var table = node.Tag as TableInfo2;
						catalog = table.V();
						schema = table.n();
					}
					else
					{
						return;
					}
				}
				test = viewDefiner == null;
				if(!test)
				{
					var target = new ContainerInfo(catalog, schema);
					var request = new DefineRequest<ContainerInfo, DefinitionResult>(target);
					viewDefiner(request);
					// Reloads the table tree only when the request comes back with a D() result
					// whose b() is true; a null result or false leaves the tree as it is.
					test = request.D() == null || !request.D().b();
					if(!test)
					{
						tablesTab.Tag = null;
						EnsureTablesLoaded();
					}
				}
			}
		}

		/// <summary>
		/// Looks up a child whose MetadataItem tag has a kQ() equal to name, ignoring case.
		/// Otherwise it adds a node, tagging it as a catalog at the root or as a container under a
		/// parent. For example, "Sales" then "SALES" both resolve to the first node created.
		/// </summary>
		System.Windows.Forms.TreeNode FindOrAddNode(System.Windows.Forms.TreeNode parent, string name)
		{
			var nodes = parent == null ? tableTree.Nodes : parent.Nodes;
			bool test;
			foreach (System.Windows.Forms.TreeNode node in nodes) {
				var item = node.Tag as MetadataItem;
				test = item == null;
				if (!test) {
					test = !string.Equals(item.kQ(), name, System.StringComparison.CurrentCultureIgnoreCase);
					if (!test) {
						return node;
					}
				}
			}

			System.Windows.Forms.TreeNode added;
			test = !(parent == null);
			if(!test)
			{
				added = tableTree.Nodes.Add(name);
			}
			else
			{
				added = parent.Nodes.Add(name);
			}

			test = !(parent == null);
			if(!test)
			{
				added.Tag = new CatalogInfo(name);
				added.SelectedImageIndex = added.ImageIndex = catalogImage;
			}
			else
			{
				// The new container takes its catalog name from the parent's tag, so it matches
				// the existing node's spelling even when name differed in case.
				added.Tag = new ContainerInfo(((MetadataItem)parent.Tag).kQ(), name);
				added.SelectedImageIndex = added.ImageIndex = schemaImage;
			}

			return added;
		}

		void OnRefreshTables(System.Object sender, System.EventArgs e)
		{
			tablesTab.Tag = null;
			EnsureTablesLoaded();
		}

		void OnRefreshViews(System.Object sender, System.EventArgs e)
		{
			viewsTab.Tag = null;
			EnsureViewsLoaded();
		}

		/// <summary>
		/// Resets the whole tables tab to an empty state before starting a fresh FetchTables
		/// thread. Without a nodeLoader chain, the tree simply stays empty.
		/// </summary>
		void LoadTables()
		{
			defineTableButton.Visible = options.CanDefineTables;
			menuBtCreateTable.Visible = options.CanDefineTables;
			defineTableButton.Enabled = false;
			metadataGrid.Rows.Clear();
			tableTree.Nodes.Clear();
			columnsLoadingLabel.Visible = false;
			columnsLoadErrorLabel.Visible = false;
			queryLoadingLabel.Visible = false;
			queryErrorLabel.Visible = false;
			tablesLoadingLabel.Visible = false;
			tablesLoadFailedLabel.Visible = false;
			var test = !options.CanDefineTables;
			if(!test){
				tableButtonPanel.Visible = true;
			}

			test = nodeLoader == null;
			if(!test){
				tableTree.Nodes.Clear();
				AbortTablesThread();
				tablesThread = new System.Threading.Thread(FetchTables);
				tablesThread.Start();
			}
		}

		/// <summary>
		/// Runs on tablesThread with a request that has a null target. Any loader exception is
		/// swallowed, leaving the list empty, and an empty list shows the failed label instead of
		/// filling the tree.
		/// </summary>
		void FetchTables()
		{
			var tables = new List<TableInfo2>();
			SetVisible(tablesLoadingLabel, true);
			try {
				var request = new LoadRequest<ContainerInfo, TableInfo2>(null);
				nodeLoader(request);
				tables = new List<TableInfo2>(request.t());
			}
			catch {
			}
			finally {
				SetVisible(tablesLoadingLabel, false);
			}

			var any = tables.Count > 0;
			if(any){
				try {
					this.Invoke(new System.EventHandler(FillTree), new object[] { tables });
				}catch {}
			}
			else {
				SetVisible(tablesLoadFailedLabel, true);
			}
		}

		/// <summary>
		/// Places each table by which names it has. Catalog and schema give a catalog, schema and
		/// table path; catalog only puts the table directly under the catalog; a null catalog puts
		/// it at the root. Only a type equal to "TABLE" gets the table icon, and every other type
		/// gets the view icon.
		/// </summary>
		void FillTree(System.Object sender, System.EventArgs e)
		{
			bool test;
			lock(tableTree){
				foreach (TableInfo2 table in (List<TableInfo2>)sender){
					test = table.V() == null || table.n() == null;
					if(!test){
						var catalogNode = FindOrAddNode(null, table.V());
						var schemaNode = FindOrAddNode(catalogNode, table.n());
						var tableNode = schemaNode.Nodes.Add(table.H());
						test = !string.Equals(table.X(), "TABLE");
						if(!test){
							tableNode.ImageIndex = tableImage;
							tableNode.SelectedImageIndex = tableImage;
						}
						else {
							tableNode.ImageIndex = viewImage;
							tableNode.SelectedImageIndex = viewImage;
						}

						// The stored tag is rebuilt from the matched nodes' kQ() values, so tables
						// that differ only in name case share one consistent catalog and schema
						// spelling.
						tableNode.Tag = new TableInfo2(((MetadataItem)catalogNode.Tag).kQ(), ((MetadataItem)schemaNode.Tag).kQ(), table.H(), table.X(), table.U());
					}
					else {
						test = table.V() == null || table.n() != null;
						if(!test){
							var catalogNode = FindOrAddNode(null, table.V());
							var tableNode = catalogNode.Nodes.Add(table.H());
							test = !string.Equals(table.X(), "TABLE");
							if(!test){
								tableNode.ImageIndex = tableImage;
								tableNode.SelectedImageIndex = tableImage;
							}
							else {
								tableNode.ImageIndex = viewImage;
								tableNode.SelectedImageIndex = viewImage;
							}

							tableNode.Tag = new TableInfo2(((MetadataItem)catalogNode.Tag).kQ(), null, table.H(), table.X(), table.U());
						}
						else {
							var tableNode = tableTree.Nodes.Add(table.H());
							test = !string.Equals(table.X(), "TABLE");
							if(!test){
								tableNode.ImageIndex = tableImage;
								tableNode.SelectedImageIndex = tableImage;
							}
							else {
								tableNode.ImageIndex = viewImage;
								tableNode.SelectedImageIndex = viewImage;
							}

							tableNode.Tag = new TableInfo2(null, table.n(), table.H(), table.X(), table.U());
						}
					}
				}
			}

			test = tableTree.Nodes.Count > 0;
			if(test){
				// Selecting the first root node fires AfterSelect, which immediately loads that
				// node's contents into the grid.
				tableTree.ExpandAll();
				tableTree.SelectedNode = tableTree.Nodes[0];
				tableTree.Focus();
				tableTree.Select();
			}
		}

		void AbortTablesThread()
		{
			var skip = tablesThread == null || !tablesThread.IsAlive;
			if(!skip){
				try {
					tablesThread.Abort();
				} catch(System.Exception) {}
			}
		}

		/// <summary>
		/// Selecting on any click, including a right-click, makes the context menu's Opening
		/// handler see the node under the mouse as SelectedNode.
		/// </summary>
		void OnNodeMouseClick(Object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			tableTree.SelectedNode = e.Node;
			tableTree.Focus();
		}

		void OnMenuOpening(Object sender, CancelEventArgs e)
		{
			var node = tableTree.SelectedNode;
			var test = node == null;
			if(!test)
			{
				test = !(node.Tag is TableInfo2);
				if(!test)
				{
					menuBtCreateTable.Enabled = true;
				}
				else
				{
					test = !(node.Tag is ContainerInfo);
					if(!test)
					{
						menuBtCreateTable.Enabled = true;
						defineTableButton.Enabled = true;
					}
					else
					{
						menuBtCreateTable.Enabled = false;
						defineTableButton.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Unlike the tables tab, this calls the view loader synchronously on the UI thread. It
		/// adds one list item per view, with text view.w() and the view icon.
		/// </summary>
		void LoadViews()
		{
			defineViewButton.Visible = options.CanDefineViews;
			viewList.Items.Clear();
			viewColumnsGrid.Rows.Clear();
			viewColumnsErrorLabel.Visible = false;
			viewColumnsLoadingLabel.Visible = false;
			var test = !options.CanDefineViews;
			if(!test){
				viewButtonPanel.Visible = true;
			}

			test = viewLoader == null;
			if(!test){
				viewList.Items.Clear();
				var request = new LoadRequest<MetadataItem, ViewInfo2>(null);
				viewLoader(request);
				foreach (ViewInfo2 view in request.t()){
					var item = viewList.Items.Add(view.w(), viewImage);
					item.Tag = view;
				}
			}
		}

		/// <summary>
		/// Mirrors ShowTableColumns for views: cached view.K() columns are shown directly, and
		/// otherwise LoadViewColumns runs on viewColumnsThread.
		/// </summary>
		void OnViewSelected(Object sender, System.EventArgs e)
		{
			var test = viewList.SelectedItems.Count > 0;
			if(test)
			{
				viewColumnsLoadingLabel.Visible = false;
				viewColumnsErrorLabel.Visible = false;
				viewColumnsGrid.Rows.Clear();
				var item = viewList.SelectedItems[0];
				var view = item.Tag as ViewInfo2;
				test = view == null || viewColumnLoader == null;
				if(!test)
				{
					AbortViewColumnsThread();
					test = !(view.K() == null);
					if(!test)
					{
						viewColumnsErrorLabel.Text = string.Format(GetResources().GetString("udvColumnsLoadError.text"), view.w());
						viewColumnsThread = new System.Threading.Thread(LoadViewColumns);
						viewColumnsThread.Start(view);
					}
					else
					{
						try {
							this.Invoke(new System.EventHandler(FillViewColumnGrid), new object[] { view.K() });
						}catch {}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same rules as LoadTableColumns: an empty result or a non-empty V() counts as
		/// failure, an abort does not, and the grid fills from K() whenever it is non-null.
		/// </summary>
		void LoadViewColumns(Object state)
		{
			var view = (ViewInfo2)state;
			var test = !(view.K() == null);
			if(!test){
				bool failed = false;
				SetVisible(viewColumnsLoadingLabel, true);
				try {
					var request = new LoadRequest<ViewInfo2, ColumnInfo2>(view);
					viewColumnLoader(request);
					test = string.IsNullOrEmpty(request.V()) && request.t().Count != 0;
					if(!test){
						failed = true;
					} else {
						view.U(request.t());
					}
				}catch (Exception ex) {
					failed = !(ex is System.Threading.ThreadAbortException);
				}finally {
					SetVisible(viewColumnsLoadingLabel, false);
					test = !failed;
					if (!test) {
						SetVisible(viewColumnsErrorLabel, true);
					}
				}
			}

			test = view.K() == null;
			if(!test){
				try {
					this.Invoke(new System.EventHandler(FillViewColumnGrid), new object[] { view.K() });
				}catch {}
			}
		}

		/// <summary>
		/// The view grid's columns are fixed in InitializeComponent, so rows are added in place
		/// rather than built with CreateRow.
		/// </summary>
		void FillViewColumnGrid(System.Object sender, System.EventArgs e){
			lock(viewColumnsGrid){
				viewColumnsGrid.Rows.Clear();
				foreach (ColumnInfo2 column in (IList<ColumnInfo2>)sender){
					var index = viewColumnsGrid.Rows.Add();
					var row = viewColumnsGrid.Rows[index];
					row.Cells[columnNameIndex].Value = column.H();
					row.Cells[columnTypeIndex].Value = column.V();
					row.Cells[columnSizeIndex].Value = column.e();
					row.Cells[columnKeyIndex].Value = column.w();
					row.Cells[columnReadOnlyIndex].Value = column.D();
					row.Cells[columnDescIndex].Value = column.c();
				}
			}
		}

		void AbortViewColumnsThread()
		{
			var skip = viewColumnsThread == null || !viewColumnsThread.IsAlive;
			if(!skip){
				try {
					viewColumnsThread.Abort();
				} catch(System.Exception) {}
			}
		}

		/// <summary>
		/// Sends a request with a null target to the definer chain and reloads the views list only
		/// when D() is non-null and its b() is true.
		/// </summary>
		void OnDefineView(System.Object sender, System.EventArgs e)
		{
			var available = !(tableDefiner == null);
			if(available){
				var request = new DefineRequest<MetadataItem, DefinitionResult>(null);
				tableDefiner(request);
				var succeeded = !(request.D() == null || !request.D().b());
				if(succeeded){
					viewsTab.Tag = null;
					EnsureViewsLoaded();
				}
			}
		}

		/// <summary>
		/// A non-null Tag marks the tab as loaded. The marker is set as soon as LoadTables starts
		/// its thread, so a failed fetch stays cached until refresh or ClearTags clears it.
		/// </summary>
		void EnsureTablesLoaded()
		{
			lock(tablesTab){
				var cached = !(tablesTab.Tag == null);
				if(!cached)
				{
					LoadTables();
					tablesTab.Tag = "Cached";
				}
			}
		}

		void EnsureViewsLoaded()
		{
			lock(viewsTab){
				var cached = !(viewsTab.Tag == null);
				if(!cached)
				{
					LoadViews();
					viewsTab.Tag = "Cached";
				}
			}
		}

		/// <summary>
		/// lockTaken records whether Monitor.Enter actually acquired the lock, so Exit runs only
		/// after a successful Enter.
		/// </summary>
		void SetDdlText(Object sender, System.EventArgs e)
		{
			var lockTaken = false;
			try {
				System.Threading.Monitor.Enter(queryTextBox, ref lockTaken);
				queryTextBox.Text = sender as string;
			}finally {
				var skip = !lockTaken;
				if(!skip){
					System.Threading.Monitor.Exit(queryTextBox);
				}
			}
		}

		/// <summary>
		/// Builds the control tree. The views tab is created but not added to mainTabs here; OnLoad
		/// adds it. Bitmaps 0 to 3 back the tree and list icons, 4 to 7 the define, refresh and
		/// execute buttons, and the limit box starts at 100 of 100, 200 and 500.
		/// </summary>
		void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.mainTabs = new System.Windows.Forms.TabControl();
			this.tablesTab = new System.Windows.Forms.TabPage();
			this.tablesSplit = new System.Windows.Forms.SplitContainer();
			this.tpDataView = new System.Windows.Forms.TabControl();
			this.metadataPage = new System.Windows.Forms.TabPage();
			this.queryPage = new System.Windows.Forms.TabPage();
			this.tableButtonPanel = new System.Windows.Forms.Panel();
			this.tablesLoadingLabel = new System.Windows.Forms.Label();
			this.tablesLoadFailedLabel = new System.Windows.Forms.Label();
			this.defineTableButton = new System.Windows.Forms.Button();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.refreshTablesButton = new System.Windows.Forms.Button();
			this.tableTree = new System.Windows.Forms.TreeView();
			this.treeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuBtCreateTable = new System.Windows.Forms.ToolStripMenuItem();
			this.columnsLoadingLabel = new System.Windows.Forms.Label();
			this.columnsLoadErrorLabel = new System.Windows.Forms.Label();
			this.queryLoadingLabel = new System.Windows.Forms.Label();
			this.queryErrorLabel = new System.Windows.Forms.Label();
			this.metadataGrid = new System.Windows.Forms.DataGridView();
			this.csnCatalogNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.csnSchemaNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.csnTableNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.csnTableTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.csnDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableReadonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.queryResultGrid = new System.Windows.Forms.DataGridView();
			this.viewsTab = new System.Windows.Forms.TabPage();
			this.viewsSplit = new System.Windows.Forms.SplitContainer();
			this.viewButtonPanel = new System.Windows.Forms.Panel();
			this.defineViewButton = new System.Windows.Forms.Button();
			this.refreshViewsButton = new System.Windows.Forms.Button();
			this.viewList = new System.Windows.Forms.ListView();
			this.viewColumnsLoadingLabel = new System.Windows.Forms.Label();
			this.viewColumnsErrorLabel = new System.Windows.Forms.Label();
			this.viewColumnsGrid = new System.Windows.Forms.DataGridView();
			this.viewNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.viewTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.viewSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.viewKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.viewReadonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.viewDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.querySplit = new System.Windows.Forms.SplitContainer();
			this.executeButton = new System.Windows.Forms.Button();
			this.limitLabel = new System.Windows.Forms.Label();
			this.limitComboBox = new System.Windows.Forms.ComboBox();
			this.queryTextBox = new System.Windows.Forms.TextBox();
			this.treeLayout = new System.Windows.Forms.TableLayoutPanel();
			this.viewListLayout = new System.Windows.Forms.TableLayoutPanel();
			this.mainTabs.SuspendLayout();
			this.tablesTab.SuspendLayout();
			this.tablesSplit.Panel1.SuspendLayout();
			this.tablesSplit.Panel2.SuspendLayout();
			this.tablesSplit.SuspendLayout();
			this.tableButtonPanel.SuspendLayout();
			this.treeMenu.SuspendLayout();
			this.viewsTab.SuspendLayout();
			this.viewsSplit.Panel1.SuspendLayout();
			this.viewsSplit.Panel2.SuspendLayout();
			this.viewsSplit.SuspendLayout();
			this.viewButtonPanel.SuspendLayout();
			this.SuspendLayout();
			this.images.TransparentColor = System.Drawing.Color.Transparent;
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_catalog.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_schema.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_table.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_view.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_add_table.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_add_view.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_refresh.png")));
			this.images.Images.Add(((System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_bg.png")));
			this.mainTabs.Controls.Add(this.tablesTab);
			this.mainTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTabs.Location = new System.Drawing.Point(0, 0);
			this.mainTabs.Name = "mainTabs";
			this.mainTabs.SelectedIndex = 0;
			this.mainTabs.Size = new System.Drawing.Size(629, 417);
			this.mainTabs.TabIndex = 0;
			this.tablesTab.Controls.Add(this.tablesSplit);
			this.tablesTab.Location = new System.Drawing.Point(4, 22);
			this.tablesTab.Name = "tablesTab";
			this.tablesTab.Padding = new System.Windows.Forms.Padding(3);
			this.tablesTab.Size = new System.Drawing.Size(621, 391);
			this.tablesTab.TabIndex = 0;
			this.tablesTab.Text = GetResources().GetString("tabTable.text");
			this.tablesTab.UseVisualStyleBackColor = true;
			this.tablesSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tablesSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.tablesSplit.Location = new System.Drawing.Point(3, 3);
			this.tablesSplit.Name = "tablesSplit";
			this.metadataPage.Controls.Add(this.columnsLoadingLabel);
			this.metadataPage.Controls.Add(this.columnsLoadErrorLabel);
			this.metadataPage.Controls.Add(this.metadataGrid);
			this.metadataPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.metadataPage.Margin = new System.Windows.Forms.Padding(0);
			this.metadataPage.Name = "metadataPage";
			this.metadataPage.TabIndex = 1;
			this.metadataPage.Text = GetResources().GetString("tpMetadata.text");
			this.querySplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.querySplit.Location = new System.Drawing.Point(0, 0);
			this.querySplit.Name = "querySplit";
			this.querySplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.querySplit.Size = new System.Drawing.Size(800, 450);
			this.querySplit.SplitterDistance = 80;
			this.querySplit.Panel1MinSize = 80;
			this.querySplit.TabIndex = 1;
			this.executeButton.Location = new System.Drawing.Point(0, 3);
			this.executeButton.Name = "executeButton";
			this.executeButton.Size = new System.Drawing.Size(75, 23);
			this.executeButton.TabIndex = 0;
			this.executeButton.Text = GetResources().GetString("btExecute.text");
			this.executeButton.ForeColor = Color.White;
			this.executeButton.UseVisualStyleBackColor = true;
			this.executeButton.BackgroundImage = this.images.Images[7];
			this.executeButton.BackgroundImageLayout = ImageLayout.Stretch;
			this.executeButton.TextImageRelation = TextImageRelation.TextAboveImage;
			this.limitLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.limitLabel.Location = new System.Drawing.Point(708, 7);
			this.limitLabel.Name = "limitLabel";
			this.limitLabel.Size = new System.Drawing.Size(42, 16);
			this.limitLabel.TabIndex = 1;
			this.limitLabel.Text = GetResources().GetString("lbLimit.text");
			this.limitComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.limitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.limitComboBox.Items.AddRange(new object[] { 100, 200, 500 });
			this.limitComboBox.SelectedIndex = 0;
			this.limitComboBox.FormattingEnabled = true;
			this.limitComboBox.Location = new System.Drawing.Point(749, 3);
			this.limitComboBox.Name = "limitComboBox";
			this.limitComboBox.Size = new System.Drawing.Size(50, 21);
			this.limitComboBox.TabIndex = 2;
			this.queryTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.queryTextBox.Location = new System.Drawing.Point(0, 27);
			this.queryTextBox.Multiline = true;
			this.queryTextBox.Name = "queryTextBox";
			this.queryTextBox.Size = new System.Drawing.Size(800, 62);
			this.queryTextBox.TabIndex = 3;
			this.querySplit.Panel1.Controls.Add(this.queryTextBox);
			this.querySplit.Panel1.Controls.Add(this.limitComboBox);
			this.querySplit.Panel1.Controls.Add(this.limitLabel);
			this.querySplit.Panel1.Controls.Add(this.executeButton);
			this.querySplit.Panel1.Cursor = System.Windows.Forms.Cursors.Default;
			this.querySplit.Panel2.Controls.Add(this.queryLoadingLabel);
			this.querySplit.Panel2.Controls.Add(this.queryErrorLabel);
			this.querySplit.Panel2.Controls.Add(this.queryResultGrid);
			this.querySplit.Panel2.Cursor = System.Windows.Forms.Cursors.Default;
			this.queryPage.Controls.Add(this.querySplit);
			this.queryPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.queryPage.Margin = new System.Windows.Forms.Padding(0);
			this.queryPage.Name = "queryPage";
			this.queryPage.TabIndex = 2;
			this.queryPage.Text = GetResources().GetString("tpQuery.text");
			this.tpDataView.Controls.Add(this.metadataPage);
			this.tpDataView.Controls.Add(this.queryPage);
			this.tpDataView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tpDataView.Name = "tpDataView";
			this.tpDataView.SelectedIndex = 0;
			this.tpDataView.TabIndex = 0;
			this.tablesSplit.Panel1.Controls.Add(this.tablesLoadingLabel);
			this.tablesSplit.Panel1.Controls.Add(this.tablesLoadFailedLabel);
			this.tablesSplit.Panel1.Controls.Add(this.treeLayout);
			this.tablesSplit.Panel1MinSize = 120;
			this.tablesSplit.Panel2.Controls.Add(this.tpDataView);
			this.tablesSplit.Size = new System.Drawing.Size(615, 385);
			this.tablesSplit.SplitterDistance = 190;
			this.tablesSplit.TabIndex = 4;
			this.treeLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeLayout.RowCount = 2;
			this.treeLayout.ColumnCount = 1;
			this.treeLayout.RowStyles.Add((new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f)));
			this.treeLayout.RowStyles.Add((new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize)));
			this.treeLayout.Controls.Add(this.tableTree, 0, 0);
			this.treeLayout.Controls.Add(this.tableButtonPanel, 0, 1);
			this.tableButtonPanel.Controls.Add(this.defineTableButton);
			this.tableButtonPanel.Controls.Add(this.refreshTablesButton);
			this.tableButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tableButtonPanel.Location = new System.Drawing.Point(0, 359);
			this.tableButtonPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableButtonPanel.Name = "tableButtonPanel";
			this.tableButtonPanel.Size = new System.Drawing.Size(190, 26);
			this.tableButtonPanel.Visible = false;
			this.tableButtonPanel.TabIndex = 1;
			this.tablesLoadingLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tablesLoadingLabel.Location = new System.Drawing.Point(15, 147);
			this.tablesLoadingLabel.Name = "tablesLoadingLabel";
			this.tablesLoadingLabel.Size = new System.Drawing.Size(150, 17);
			this.tablesLoadingLabel.TabIndex = 2;
			this.tablesLoadingLabel.Text = GetResources().GetString("tableLoading.text");
			this.tablesLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.tablesLoadingLabel.Visible = false;
			this.tablesLoadFailedLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tablesLoadFailedLabel.Location = new System.Drawing.Point(10, 147);
			this.tablesLoadFailedLabel.Name = "tablesLoadFailedLabel";
			this.tablesLoadFailedLabel.Size = new System.Drawing.Size(150, 40);
			this.tablesLoadFailedLabel.TabIndex = 2;
			this.tablesLoadFailedLabel.Text = GetResources().GetString("tableLoadFailed.text");
			this.tablesLoadFailedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.tablesLoadFailedLabel.Visible = false;
			this.defineTableButton.AutoSize = true;
			this.defineTableButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.defineTableButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.defineTableButton.ImageIndex = 4;
			this.defineTableButton.ImageList = this.images;
			this.defineTableButton.Location = new System.Drawing.Point(0, 3);
			this.defineTableButton.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.defineTableButton.Name = "defineTableButton";
			this.defineTableButton.MaximumSize = new System.Drawing.Size(150, 24);
			this.defineTableButton.TabIndex = 0;
			this.defineTableButton.Text = GetResources().GetString("defineNewTable.text");
			this.defineTableButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.defineTableButton.UseVisualStyleBackColor = true;
			this.defineTableButton.Visible = false;
			this.refreshTablesButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.refreshTablesButton.ImageIndex = 6;
			this.refreshTablesButton.ImageList = this.images;
			this.refreshTablesButton.Location = new System.Drawing.Point(166, 3);
			this.refreshTablesButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.refreshTablesButton.Name = "refreshTablesButton";
			this.refreshTablesButton.Size = new System.Drawing.Size(24, 24);
			this.refreshTablesButton.TabIndex = 1;
			this.refreshTablesButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.refreshTablesButton.UseVisualStyleBackColor = true;
			this.refreshTablesButton.Visible = false;
			this.tableTree.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tableTree.ContextMenuStrip = this.treeMenu;
			this.tableTree.HideSelection = false;
			this.tableTree.ImageIndex = 0;
			this.tableTree.ImageList = this.images;
			this.tableTree.Location = new System.Drawing.Point(0, 0);
			this.tableTree.Margin = new System.Windows.Forms.Padding(0);
			this.tableTree.Name = "tableTree";
			this.tableTree.SelectedImageIndex = 0;
			this.tableTree.ShowLines = false;
			this.tableTree.Size = new System.Drawing.Size(190, 359);
			this.tableTree.TabIndex = 0;
			this.treeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuBtCreateTable });
			this.treeMenu.Name = "treeMenu";
			this.treeMenu.Size = new System.Drawing.Size(166, 26);
			this.menuBtCreateTable.Name = "menuBtCreateTable";
			this.menuBtCreateTable.Size = new System.Drawing.Size(165, 22);
			this.menuBtCreateTable.Text = GetResources().GetString("defineNewTable.text");
			this.menuBtCreateTable.Visible = false;
			this.columnsLoadingLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.columnsLoadingLabel.Location = new System.Drawing.Point(30, 30);
			this.columnsLoadingLabel.Name = "columnsLoadingLabel";
			this.columnsLoadingLabel.Size = new System.Drawing.Size(150, 17);
			this.columnsLoadingLabel.TabIndex = 1;
			this.columnsLoadingLabel.Text = GetResources().GetString("tableColumnsLoading.text");
			this.columnsLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.columnsLoadingLabel.BackColor = System.Drawing.SystemColors.Window;
			this.columnsLoadingLabel.Visible = false;
			this.columnsLoadErrorLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.columnsLoadErrorLabel.Location = new System.Drawing.Point(30, 30);
			this.columnsLoadErrorLabel.Name = "columnsLoadErrorLabel";
			this.columnsLoadErrorLabel.Size = new System.Drawing.Size(150, 25);
			this.columnsLoadErrorLabel.TabIndex = 1;
			this.columnsLoadErrorLabel.Text = "";
			this.columnsLoadErrorLabel.BackColor = System.Drawing.SystemColors.Window;
			this.columnsLoadErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.columnsLoadErrorLabel.Visible = false;
			this.queryLoadingLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.queryLoadingLabel.Location = new System.Drawing.Point(30, 30);
			this.queryLoadingLabel.Name = "lbLoadingTableColumns";
			this.queryLoadingLabel.Size = new System.Drawing.Size(150, 17);
			this.queryLoadingLabel.TabIndex = 1;
			this.queryLoadingLabel.Text = GetResources().GetString("tableQueryDataLoading.text");
			this.queryLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.queryLoadingLabel.BackColor = System.Drawing.SystemColors.Window;
			this.queryLoadingLabel.Visible = false;
			this.queryErrorLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.queryErrorLabel.Location = new System.Drawing.Point(30, 30);
			this.queryErrorLabel.Name = "queryErrorLabel";
			this.queryErrorLabel.Size = new System.Drawing.Size(150, 25);
			this.queryErrorLabel.TabIndex = 1;
			this.queryErrorLabel.Text = "";
			this.queryErrorLabel.BackColor = System.Drawing.SystemColors.Window;
			this.queryErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.queryErrorLabel.Visible = false;
			this.metadataGrid.AllowUserToAddRows = false;
			this.metadataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.metadataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.metadataGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.metadataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.metadataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.metadataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.metadataGrid.GridColor = System.Drawing.SystemColors.Control;
			this.metadataGrid.Location = new System.Drawing.Point(0, 0);
			this.metadataGrid.MultiSelect = false;
			this.metadataGrid.Name = "metadataGrid";
			this.metadataGrid.ReadOnly = true;
			this.metadataGrid.RowHeadersVisible = false;
			this.metadataGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.metadataGrid.Size = new System.Drawing.Size(421, 385);
			this.metadataGrid.TabIndex = 0;
			this.csnCatalogNameColumn.HeaderText = GetResources().GetString("csnGridColumnCatalogName.text");
			this.csnCatalogNameColumn.Name = "CSNCatalogNameColumn";
			this.csnCatalogNameColumn.ReadOnly = true;
			this.csnCatalogNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.csnCatalogNameColumn.Width = 80;
			this.csnSchemaNameColumn.HeaderText = GetResources().GetString("csnGridColumnSchemaName.text");
			this.csnSchemaNameColumn.Name = "CSNSchemaNameColumn";
			this.csnSchemaNameColumn.ReadOnly = true;
			this.csnSchemaNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.csnSchemaNameColumn.Width = 80;
			this.csnTableNameColumn.HeaderText = GetResources().GetString("csnGridColumnTableName.text");
			this.csnTableNameColumn.Name = "CSNTableNameColumn";
			this.csnTableNameColumn.ReadOnly = true;
			this.csnTableNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.csnTableTypeColumn.HeaderText = GetResources().GetString("csnGridColumnTableType.text");
			this.csnTableTypeColumn.Name = "CSNTableTypeColumn";
			this.csnTableTypeColumn.ReadOnly = true;
			this.csnTableTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.csnTableTypeColumn.Width = 65;
			this.csnDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.csnDescColumn.HeaderText = GetResources().GetString("csnGridColumnDesc.text");
			this.csnDescColumn.Name = "CSNDescColumn";
			this.csnDescColumn.ReadOnly = true;
			this.csnDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.tableNameColumn.HeaderText = GetResources().GetString("tableGridColumnName.text");
			this.tableNameColumn.Name = "tableNameColumn";
			this.tableNameColumn.ReadOnly = true;
			this.tableNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.tableTypeColumn.HeaderText = GetResources().GetString("tableGridColumnType.text");
			this.tableTypeColumn.Name = "tableTypeColumn";
			this.tableTypeColumn.ReadOnly = true;
			this.tableTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.tableTypeColumn.Width = 65;
			this.tableSizeColumn.HeaderText = GetResources().GetString("tableGridColumnSize.text");
			this.tableSizeColumn.Name = "tableSizeColumn";
			this.tableSizeColumn.ReadOnly = true;
			this.tableSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.tableSizeColumn.Width = 40;
			this.tableKeyColumn.HeaderText = GetResources().GetString("tableGridColumnKey.text");
			this.tableKeyColumn.Name = "tableKeyColumn";
			this.tableKeyColumn.ReadOnly = true;
			this.tableKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.tableKeyColumn.Width = 40;
			this.tableReadonlyColumn.HeaderText = GetResources().GetString("tableGridColumnReadOnly.text");
			this.tableReadonlyColumn.Name = "tableReadonlyColumn";
			this.tableReadonlyColumn.ReadOnly = true;
			this.tableReadonlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.tableReadonlyColumn.Width = 65;
			this.tableDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.tableDescColumn.HeaderText = GetResources().GetString("tableGridColumnDesc.text");
			this.tableDescColumn.Name = "tableDescColumn";
			this.tableDescColumn.ReadOnly = true;
			this.tableDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.queryResultGrid.AllowUserToAddRows = false;
			this.queryResultGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.queryResultGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.queryResultGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.queryResultGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.queryResultGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.queryResultGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.queryResultGrid.GridColor = System.Drawing.SystemColors.Control;
			this.queryResultGrid.Location = new System.Drawing.Point(0, 0);
			this.queryResultGrid.MultiSelect = false;
			this.queryResultGrid.Name = "listTableColumns";
			this.queryResultGrid.ReadOnly = true;
			this.queryResultGrid.RowHeadersVisible = false;
			this.queryResultGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.queryResultGrid.Size = new System.Drawing.Size(421, 385);
			this.queryResultGrid.TabIndex = 0;
			this.viewsTab.Controls.Add(this.viewsSplit);
			this.viewsTab.Location = new System.Drawing.Point(4, 22);
			this.viewsTab.Name = "viewsTab";
			this.viewsTab.Padding = new System.Windows.Forms.Padding(3);
			this.viewsTab.Size = new System.Drawing.Size(621, 391);
			this.viewsTab.TabIndex = 1;
			this.viewsTab.Text = GetResources().GetString("tabUDV.text");
			this.viewsTab.UseVisualStyleBackColor = true;
			this.viewsSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewsSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.viewsSplit.Location = new System.Drawing.Point(3, 3);
			this.viewsSplit.Name = "viewsSplit";
			this.viewsSplit.Panel1.Controls.Add(this.viewListLayout);
			this.viewsSplit.Panel1MinSize = 120;
			this.viewsSplit.Panel2.Controls.Add(this.viewColumnsLoadingLabel);
			this.viewsSplit.Panel2.Controls.Add(this.viewColumnsErrorLabel);
			this.viewsSplit.Panel2.Controls.Add(this.viewColumnsGrid);
			this.viewsSplit.Size = new System.Drawing.Size(615, 385);
			this.viewsSplit.SplitterDistance = 190;
			this.viewsSplit.TabIndex = 5;
			this.viewListLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewListLayout.RowCount = 2;
			this.viewListLayout.ColumnCount = 1;
			this.viewListLayout.RowStyles.Add((new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f)));
			this.viewListLayout.RowStyles.Add((new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize)));
			this.viewListLayout.Controls.Add(this.viewList, 0, 0);
			this.viewListLayout.Controls.Add(this.viewButtonPanel, 0, 1);
			this.viewButtonPanel.Controls.Add(this.defineViewButton);
			this.viewButtonPanel.Controls.Add(this.refreshViewsButton);
			this.viewButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.viewButtonPanel.Location = new System.Drawing.Point(0, 359);
			this.viewButtonPanel.Margin = new System.Windows.Forms.Padding(0);
			this.viewButtonPanel.Name = "viewButtonPanel";
			this.viewButtonPanel.Size = new System.Drawing.Size(190, 26);
			this.viewButtonPanel.Visible = false;
			this.viewButtonPanel.TabIndex = 1;
			this.defineViewButton.AutoSize = true;
			this.defineViewButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.defineViewButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.defineViewButton.ImageIndex = 5;
			this.defineViewButton.ImageList = this.images;
			this.defineViewButton.Location = new System.Drawing.Point(0, 3);
			this.defineViewButton.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.defineViewButton.Name = "defineViewButton";
			this.defineViewButton.MaximumSize = new System.Drawing.Size(150, 24);
			this.defineViewButton.TabIndex = 0;
			this.defineViewButton.Text = GetResources().GetString("defineNewView.text");
			this.defineViewButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.defineViewButton.UseVisualStyleBackColor = true;
			this.defineViewButton.Visible = false;
			this.refreshViewsButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.refreshViewsButton.ImageIndex = 6;
			this.refreshViewsButton.ImageList = this.images;
			this.refreshViewsButton.Location = new System.Drawing.Point(166, 3);
			this.refreshViewsButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.refreshViewsButton.Name = "refreshViewsButton";
			this.refreshViewsButton.Size = new System.Drawing.Size(24, 24);
			this.refreshViewsButton.TabIndex = 1;
			this.refreshViewsButton.UseVisualStyleBackColor = true;
			this.refreshViewsButton.Visible = false;
			this.viewList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.viewList.FullRowSelect = true;
			this.viewList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.viewList.HideSelection = false;
			this.viewList.Location = new System.Drawing.Point(0, 0);
			this.viewList.Margin = new System.Windows.Forms.Padding(0);
			this.viewList.MultiSelect = false;
			this.viewList.Name = "viewList";
			this.viewList.Size = new System.Drawing.Size(190, 359);
			this.viewList.SmallImageList = this.images;
			this.viewList.TabIndex = 0;
			this.viewList.UseCompatibleStateImageBehavior = false;
			this.viewList.View = System.Windows.Forms.View.List;
			this.viewColumnsLoadingLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.viewColumnsLoadingLabel.Location = new System.Drawing.Point(132, 147);
			this.viewColumnsLoadingLabel.Name = "viewColumnsLoadingLabel";
			this.viewColumnsLoadingLabel.Size = new System.Drawing.Size(185, 17);
			this.viewColumnsLoadingLabel.TabIndex = 1;
			this.viewColumnsLoadingLabel.Text = GetResources().GetString("udvColumnsLoading.text");
			this.viewColumnsLoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.viewColumnsLoadingLabel.Visible = false;
			this.viewColumnsErrorLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.viewColumnsErrorLabel.Location = new System.Drawing.Point(132, 147);
			this.viewColumnsErrorLabel.Name = "viewColumnsErrorLabel";
			this.viewColumnsErrorLabel.Size = new System.Drawing.Size(185, 17);
			this.viewColumnsErrorLabel.TabIndex = 1;
			this.viewColumnsErrorLabel.Text = "";
			this.viewColumnsErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.viewColumnsErrorLabel.Visible = false;
			this.viewColumnsGrid.AllowUserToAddRows = false;
			this.viewColumnsGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.viewColumnsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.viewColumnsGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.viewColumnsGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.viewColumnsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.viewColumnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.viewNameColumn, this.viewTypeColumn, this.viewSizeColumn, this.viewKeyColumn, this.viewReadonlyColumn, this.viewDescColumn });
			this.viewColumnsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewColumnsGrid.GridColor = System.Drawing.SystemColors.Control;
			this.viewColumnsGrid.Location = new System.Drawing.Point(0, 0);
			this.viewColumnsGrid.MultiSelect = false;
			this.viewColumnsGrid.Name = "viewColumnsGrid";
			this.viewColumnsGrid.ReadOnly = true;
			this.viewColumnsGrid.RowHeadersVisible = false;
			this.viewColumnsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.viewColumnsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.viewColumnsGrid.Size = new System.Drawing.Size(421, 385);
			this.viewColumnsGrid.TabIndex = 0;
			this.viewNameColumn.HeaderText = GetResources().GetString("udvGridColumnName.text");
			this.viewNameColumn.Name = "viewNameColunm";
			this.viewNameColumn.ReadOnly = true;
			this.viewNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.viewTypeColumn.HeaderText = GetResources().GetString("udvGridColumnType.text");
			this.viewTypeColumn.Name = "viewTypeColumn";
			this.viewTypeColumn.ReadOnly = true;
			this.viewTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.viewTypeColumn.Width = 65;
			this.viewSizeColumn.HeaderText = GetResources().GetString("udvGridColumnSize.text");
			this.viewSizeColumn.Name = "viewSizeColumn";
			this.viewSizeColumn.ReadOnly = true;
			this.viewSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.viewSizeColumn.Width = 40;
			this.viewKeyColumn.HeaderText = GetResources().GetString("udvGridColumnKey.text");
			this.viewKeyColumn.Name = "viewKeyColumn";
			this.viewKeyColumn.ReadOnly = true;
			this.viewKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.viewKeyColumn.Width = 40;
			this.viewReadonlyColumn.HeaderText = GetResources().GetString("udvGridColumnReadOnly.text");
			this.viewReadonlyColumn.Name = "viewReadonlyColumn";
			this.viewReadonlyColumn.ReadOnly = true;
			this.viewReadonlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.viewReadonlyColumn.Width = 65;
			this.viewDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.viewDescColumn.HeaderText = GetResources().GetString("udvGridColumnDesc.text");
			this.viewDescColumn.Name = "viewDescColumn";
			this.viewDescColumn.ReadOnly = true;
			this.viewDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainTabs);
			this.Name = "MetadataExplorerControl";
			this.Size = new System.Drawing.Size(629, 417);
			this.mainTabs.ResumeLayout(false);
			this.tablesTab.ResumeLayout(false);
			this.tablesSplit.Panel1.ResumeLayout(false);
			this.tablesSplit.Panel2.ResumeLayout(false);
			this.tablesSplit.ResumeLayout(false);
			this.querySplit.Panel1.ResumeLayout(false);
			this.querySplit.Panel2.ResumeLayout(false);
			this.querySplit.ResumeLayout(false);
			this.tableButtonPanel.ResumeLayout(false);
			this.treeMenu.ResumeLayout(false);
			this.viewsTab.ResumeLayout(false);
			this.viewsSplit.Panel1.ResumeLayout(false);
			this.viewsSplit.Panel2.ResumeLayout(false);
			this.viewsSplit.ResumeLayout(false);
			this.viewButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
