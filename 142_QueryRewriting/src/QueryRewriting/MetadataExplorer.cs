/*
 * Shows database metadata in a WinForms user control and hands every data request to its host
 * through events. A tree of catalogs, schemas and tables is filled on a background thread from
 * TablesRequested. Choosing a table either loads its columns into a grid through ColumnsRequested,
 * or asks DescriptionRequested for text that goes into a query editor, whose SQL runs through
 * QueryRequested with a row limit. A second list shows views and their columns through
 * ViewsRequested and ViewColumnsRequested. Worker threads reach the controls only through
 * Control.Invoke, and each tab page's Tag serves as a load-once flag that refresh actions clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace QueryRewriting
{
	/// <summary>
	/// ODBC Metadata Explorer
	/// </summary>
	internal sealed class MetadataExplorer : UserControl
	{
		// member variables
		#region

		public event TablesHandler TablesRequested;
		/// <summary>
		/// The control does no data access of its own: each event receives a request object that
		/// the handler fills in, and the result is read back from that object once the call
		/// returns. TablesRequested, ColumnsRequested, ViewColumnsRequested, QueryRequested and
		/// DescriptionRequested are raised on worker threads. ViewsRequested, ViewCreateRequested
		/// and TableCreateRequested are raised on the UI thread. If an event has no subscriber, the
		/// matching feature does nothing.
		/// </summary>
		public event ColumnsHandler ColumnsRequested;
		public event ViewsHandler ViewsRequested;
		public event ViewColumnsHandler ViewColumnsRequested;
		public event ViewCreateHandler ViewCreateRequested;
		public event TableCreateHandler TableCreateRequested;
		public event QueryHandler QueryRequested;
		public event DescriptionHandler DescriptionRequested;

		private TabControl tabControl;
		private TabPage tabPageMetadata;
		private TabPage tabPageQuery;
		private TreeView treeView;
		private Button btCreateTable;
		private DataGridView listTables;
		private DataGridView listTableColumns;
		private SplitContainer splitContainerMetadata;
		private TableLayoutPanel tableLayoutMetadata;
		private TableLayoutPanel tableLayoutUdv;
		private Button btRefreshMetadata;
		private SplitContainer splitContainerUdv;
		private DataGridView listUdvColumns;
		private ListView listViewView;
		private TabControl tabControlDataView;
		private TabPage tabPageColumns;
		private TabPage tabPageData;
		private ImageList imageList;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem menuBtCreateTable;
		private DataGridViewTextBoxColumn tableNameColumn;
		private DataGridViewTextBoxColumn tableTypeColumn;
		private DataGridViewTextBoxColumn tableSizeColumn;
		private DataGridViewTextBoxColumn tableKeyColumn;
		private DataGridViewTextBoxColumn tableReadonlyColumn;
		private DataGridViewTextBoxColumn tableDescColumn;
		private Panel panelMetadataToolBar;
		private Label tableLoadLabel;
		private Label tableLoadFailedLabel;
		private Label lbLoadingTables;
		private Label odbcTableErrLabel;
		private Label lbLoadingTableColumns;
		private Label lbQueryError;
		private Panel panelUdvToolBar;
		private Button btRefreshViews;
		private Button btDefineNewView;
		private Label udvColumnsLabel;
		private Label odbcUdvColumnsErrLabel;
		private DataGridViewTextBoxColumn viewNameColumn;
		private DataGridViewTextBoxColumn viewTypeColumn;
		private DataGridViewTextBoxColumn viewSizeColumn;
		private DataGridViewTextBoxColumn viewKeyColumn;
		private DataGridViewTextBoxColumn viewReadonlyColumn;
		private DataGridViewTextBoxColumn viewDescColumn;
		private SplitContainer splitContainerQuery;
		private TextBox queryEditor;
		private ComboBox comboLimit;
		private Label lbLimit;
		private Button btExecute;

		/// <summary>
		/// There is one field for each kind of background job, so starting a new job of that kind
		/// can first abort the one still running. None of these threads is ever joined.
		/// </summary>
		private Thread refreshThread;
		private Thread tableLoadThread;
		private Thread queryThread;
		private Thread udvColumnThread;
		private Thread tableDDLThread;

		/// <summary>
		/// GetOptions returns this live instance. RefreshMetadata and RefreshUdv read it on every
		/// call, while OnLoad reads HideUdvTab once, so later changes to the table and view
		/// switches take effect on the next refresh.
		/// </summary>
		private ExplorerOptions ppty = new ExplorerOptions();

		/// <summary>
		/// Cell indices into a row of listTables, matching the order in which its six columns are
		/// added in InitializeComponent. OnShowUdv reuses them for listUdvColumns, whose view
		/// columns are added in the same order.
		/// </summary>
		private readonly int TABLE_NAME = 0;
		private readonly int TABLE_TYPE = 1;
		private readonly int TABLE_SIZE = 2;
		private readonly int TABLE_KEY = 3;
		private readonly int TABLE_READONLY = 4;
		private readonly int TABLE_DESC = 5;

		/// <summary>
		/// Indices into imageList, which receives the catalog, schema, table and view images first
		/// and in that order. AddNode, AddChildren and RefreshUdv pick node and item icons with
		/// them.
		/// </summary>
		private readonly int CATALOG = 0;
		private readonly int SCHEMA = 1;
		private readonly int TABLE = 2;
		private readonly int VIEW = 3;

		private System.ComponentModel.IContainer components = null;

		#endregion

		/// <summary>
		/// InitializeComponent must run first, because InitializeControl subscribes handlers to the
		/// controls it creates.
		/// </summary>
		public MetadataExplorer() { InitializeComponent(); InitializeControl(); }

		// get method
		#region

		public ExplorerOptions GetOptions() { return ppty; }

		#endregion

		// resource
		#region

		private static ResourceManager resources = new ResourceManager("MetadataExplorerControl", typeof(MetadataExplorer).Assembly);

		/// <summary>
		/// Keys looked up in the MetadataExplorerControl resources. The three LoadError keys that
		/// are formatted in code serve as string.Format patterns with one argument each.
		/// </summary>
		private static readonly string TabTableKey = "tabTable.text";
		private static readonly string TabUdvKey = "tabUDV.text";
		private static readonly string TableLoadingKey = "tableLoading.text";
		private static readonly string TableLoadFailedKey = "tableLoadFailed.text";
		private static readonly string DefineNewTableKey = "defineNewTable.text";
		private static readonly string DefineNewViewKey = "defineNewView.text";
		private static readonly string TableColumnsLoadingKey = "tableColumnsLoading.text";
		private static readonly string TableColumnsLoadErrorKey = "tableColumnsLoadError.text";
		private static readonly string TableQueryDataLoadingKey = "tableQueryDataLoading.text";
		private static readonly string TableQueryDataLoadErrorKey = "tableQueryDataLoadError.text";
		private static readonly string UdvColumnsLoadingKey = "udvColumnsLoading.text";
		private static readonly string UdvColumnsLoadErrorKey = "udvColumnsLoadError.text";
		private static readonly string TableGridColumnNameKey = "tableGridColumnName.text";
		private static readonly string TableGridColumnTypeKey = "tableGridColumnType.text";
		private static readonly string TableGridColumnSizeKey = "tableGridColumnSize.text";
		private static readonly string TableGridColumnKeyKey = "tableGridColumnKey.text";
		private static readonly string TableGridColumnReadOnlyKey = "tableGridColumnReadOnly.text";
		private static readonly string TableGridColumnDescKey = "tableGridColumnDesc.text";
		private static readonly string UdvGridColumnNameKey = "udvGridColumnName.text";
		private static readonly string UdvGridColumnTypeKey = "udvGridColumnType.text";
		private static readonly string UdvGridColumnSizeKey = "udvGridColumnSize.text";
		private static readonly string UdvGridColumnKeyKey = "udvGridColumnKey.text";
		private static readonly string UdvGridColumnReadOnlyKey = "udvGridColumnReadOnly.text";
		private static readonly string UdvGridColumnDescKey = "udvGridColumnDesc.text";
		private static readonly string ExecuteKey = "btExecute.text";
		private static readonly string LimitKey = "lbLimit.text";
		private static readonly string TabQueryKey = "tpQuery.text";
		private static readonly string TabMetadataKey = "tpMetadata.text";

		#endregion

		// method to intialize control
		#region

		public void ClearTabTags()
		{
			// A null Tag makes the next InitMetadata or InitUdv call reload that page, so clearing
			// both forces a full reload the next time a tab is shown.
			this.tabPageMetadata.Tag = null;
			this.tabPageQuery.Tag = null;
		}

		protected override void OnLoad(EventArgs e)
		{
			// InitializeComponent does not place the query page in tabControl. It is added here
			// only when HideUdvTab is true, and only then can SwitchTab reach index 1.
			if (ppty.HideUdvTab)
				this.tabControl.TabPages.Add(this.tabPageQuery);
			base.OnLoad(e);
		}

		protected override void OnEnter(EventArgs e)
		{
			// Re-running SwitchTab on every entry is cheap after the first load, because
			// InitMetadata and InitUdv return at once while their page Tag is set.
			SwitchTab();
			base.OnEnter(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing  && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeControl()
		{
			// MENU
			this.contextMenu.Opening += new CancelEventHandler(OpenContextMenu);

			// EVENTS
			treeView.NodeMouseClick +=new TreeNodeMouseClickEventHandler(OnTreeNodeMouseClick);
			treeView.AfterSelect +=new TreeViewEventHandler(OnTreeViewAfterSelect);

			// BUTTON
			this.btCreateTable.Click +=new EventHandler(OnBtCreateTableClick);
			this.btRefreshMetadata.Click +=new EventHandler(OnBtRefreshMetadataClick);
			// The toolbar button and the context menu item both route to OnBtCreateTableClick.
			this.menuBtCreateTable.Click +=new EventHandler(OnBtCreateTableClick);

			// QUERY EDITOR
			this.listViewView.SelectedIndexChanged +=new EventHandler(OnListViewViewsSelectedIndexChanged);
			this.btDefineNewView.Click +=new EventHandler(OnBtDefineNewViewClick);
			this.btRefreshViews.Click +=new EventHandler(OnBtRefreshViewsClick);

			// TAB EVENT
			this.tabControl.SelectedIndexChanged +=new EventHandler(OnTabControlSelectedIndexChanged);
			this.tabControlDataView.SelectedIndexChanged +=new EventHandler(OnTabControlDataViewSelectedIndexChanged);
			this.btExecute.Click +=new EventHandler(OnBtExecuteClick);
		}

		private void OnTabControlSelectedIndexChanged(object sender, EventArgs args)
		{
			SwitchTab();
		}

		private void OnTabControlDataViewSelectedIndexChanged(object sender, EventArgs args)
		{
			SwitchTableTab();
		}

		private void SwitchTab()
		{
			// Tab index 0 is the metadata page and 1 is the query page. Any other index, including
			// -1 when no tab is selected, does nothing.
			switch (this.tabControl.SelectedIndex)
			{
				case 0:
					InitMetadata();
					break;
				case 1:
					InitUdv();
					break;
			}
		}
		
		private void SwitchTableTab()
		{
			TreeNode node = treeView.SelectedNode;
			if (node != null)
			{
				if (node.Tag is SchemaItem)
				{
					// In tabControlDataView, index 0 shows the column grid and any other index
					// shows the query page. So the same table node either loads its columns or
					// fills the editor with DescriptionRequested text.
					if (this.tabControlDataView.SelectedIndex == 0)
						DisplaySelectTableScript(node.Tag as SchemaItem);
					else
						GetTableDDL(node.Tag as SchemaItem);
				}
			}
		}

		private void OnTreeViewAfterSelect(object sender, TreeViewEventArgs args)
		{
			TreeNode node = treeView.SelectedNode;
			if (node != null)
			{
				// The create-table button state is updated before the pane, so it matches the node
				// even when the node is not a table.
				CheckActiveFuctions(node);

				if (node.Tag is SchemaItem)
				{
					if (this.tabControlDataView.SelectedIndex == 0)
						DisplaySelectTableScript(node.Tag as SchemaItem);
					else
						GetTableDDL(node.Tag as SchemaItem);
				}
				else
				{
					// Selecting a catalog or schema node aborts any column load or query still
					// running and empties both grids, so results from an earlier table are not
					// left beside the new selection.
					AbortThread(this.tableLoadThread);
					AbortThread(this.queryThread);

					this.lbLoadingTables.Visible = false;
					this.lbLoadingTableColumns.Visible = false;
					this.listTables.Rows.Clear();
					this.listTableColumns.Rows.Clear();
					this.listTableColumns.Columns.Clear();
				}
			}
		}

		private void CheckActiveFuctions(TreeNode node)
		{
			// Create-table is allowed on a SchemaItem node or a CatalogRequest node. Any other
			// tag, or no tag, disables it.
			if (node.Tag is SchemaItem){
				this.btCreateTable.Enabled = true;
			}
			else
			{
				if(node.Tag is CatalogRequest)
				{
					this.btCreateTable.Enabled = true;
				}
				else
					this.btCreateTable.Enabled = false;
			}
		}

		private void DisplaySelectTableScript(SchemaItem t)
		{
            // The labels are hidden and the grid emptied first, so a new selection never shows
            // leftovers from the previous table, even when no handler is attached.
            this.lbLoadingTables.Visible = false;
			this.odbcTableErrLabel.Visible = false;
			this.listTables.Rows.Clear();
			if (t != null && this.ColumnsRequested != null)
			{
				AbortThread(this.tableLoadThread);
                // When t.e() is null, any earlier load is aborted and a column load starts on
                // tableLoadThread. Otherwise t.e() is shown at once through OnShowTable. The error
                // text is prepared here on the UI thread, so the worker only has to toggle the
                // label's visibility.
                if (t.e() == null)
                {
                    this.odbcTableErrLabel.Text = string.Format(resources.GetString(TableColumnsLoadErrorKey), t.i());
                    this.tableLoadThread = new Thread(new ParameterizedThreadStart(LoadTableData));
                    this.tableLoadThread.Start(t);
                }
                else
                {
                    try
                    {
                        this.Invoke(new EventHandler(OnShowTable), new object[] { t.e() });
                    }
                    catch
                    {

                    }
                }
			}
		}

        private void GetTableDDL(SchemaItem t)
        {
            if (t != null)
            {
                // A previous description request that is still running is aborted, so only the
                // latest selection writes into the editor.
                AbortThread(this.tableDDLThread);
                this.tableDDLThread = new Thread(new ParameterizedThreadStart(BuildTableDDL));
                this.tableDDLThread.Start(t);
            }
        }

        private void BuildTableDDL(object obj)
        {
            SchemaItem t = obj as SchemaItem;
            if (obj != null && this.DescriptionRequested != null)
            {
                // DescriptionRequested runs on this worker thread. Only the assignment of its
                // result to queryEditor is marshalled to the UI thread, through SetTextBoxText.
                string result = this.DescriptionRequested(t);
                try
                {
                    this.Invoke(new EventHandler(SetTextBoxText), new object[] { result });
                }
                catch
                {

                }
            }
        }

        private void OnBtDefineNewViewClick(object sender, EventArgs args)
		{
			if (this.ViewCreateRequested != null)
			{
				// The request carries no input. The view list reloads only when the handler leaves
				// a non-null Q() whose m() is true; the page Tag is cleared first so InitUdv does
				// not skip the reload.
				AsyncRequestWithResult<MetadataNode, ConnectionResult> result = new AsyncRequestWithResult<MetadataNode, ConnectionResult>(null);
				this.ViewCreateRequested(result);
				if (result.Q() != null && result.Q().m())
				{
					tabPageQuery.Tag = null;
					InitUdv();
				}
			}
		}

		private void OnBtExecuteClick(object sender, EventArgs args)
		{
			this.lbLoadingTableColumns.Visible = false;
			this.lbQueryError.Visible = false;
			this.listTableColumns.Rows.Clear();
			this.listTableColumns.Columns.Clear();
			// Nothing runs when ImportHelpers.dG returns true for the editor text. Otherwise any
			// running query is aborted and the text is passed to a new worker.
			if (!ImportHelpers.dG(this.queryEditor.Text))
			{
				AbortThread(this.queryThread);
				this.queryThread = new Thread(new ParameterizedThreadStart(ExecuteQuery));
				this.queryThread.Start(this.queryEditor.Text);
			}
		}

		private void ExecuteQuery(object obj)
		{
			string sql = obj.ToString();
			string limitText = null;
			try
			{
				// comboLimit belongs to the UI thread, so its text is read through Invoke. If that
				// fails, limitText stays null and is still handed to ImportHelpers.Cq together
				// with 100. The combo offers 100, 200 and 500, with 100 selected at start.
				limitText = (string)this.Invoke(new GetControlTextHandler(GetControlText), new object[] { this.comboLimit });
			}
			catch
			{
			}
			int limit = ImportHelpers.Cq(limitText, 100);

			if (!ImportHelpers.dG(sql) && this.QueryRequested != null)
			{
				try
				{
					// The loading label is shown before QueryRequested is raised and hidden after
					// it returns, whether or not the handler reported an error.
					this.Invoke(new SetControlVisibleHandler(AddControl),
						new object[] { this.lbLoadingTableColumns, true });
				}
				catch
				{
				}

				QueryRequest request = new QueryRequest(sql, limit);
				AsyncRequest<QueryRequest, QueryOutcome> queryArgs = new AsyncRequest<QueryRequest, QueryOutcome>(request);
				this.QueryRequested(queryArgs);

				try
				{
					this.Invoke(new SetControlVisibleHandler(AddControl),
						new object[] { this.lbLoadingTableColumns, false });
				}
				catch
				{
				}

				// A non-empty queryArgs.e() is shown in lbQueryError through the error format
				// string. Otherwise queryArgs.i() is stored on the request with S, and
				// DispalyTableColumns rebuilds the grid from it.
				if (!ImportHelpers.dG(queryArgs.e()))
				{
					try
					{
						this.Invoke(new SetControlTextHandler(SetControlText),
							new object[] { this.lbQueryError, string.Format(resources.GetString(TableQueryDataLoadErrorKey), queryArgs.e()) });
					}
					catch
					{
					}
					try
					{
						this.Invoke(new SetControlVisibleHandler(AddControl),
							new object[] { this.lbQueryError, true });
					}
					catch
					{
					}
				}
				else
				{
					request.S(queryArgs.i());
					try
					{
						this.Invoke(new EventHandler(DispalyTableColumns), new object[] { request });
					}
					catch
					{
					}
				}
			}
		}

		private void AbortThread(Thread thread)
		{
			// Only a live thread is aborted. Any exception from Abort is swallowed, and the call
			// returns without waiting for the thread to end.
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

		private void LoadTableData(object obj)
		{
			// Runs on tableLoadThread, with the SchemaItem that DisplaySelectTableScript passed to
			// Start.
			SchemaItem m = (SchemaItem)obj;

			if (m.e() == null)
			{
				bool showError = false;
				try
				{
                    this.Invoke(new SetControlVisibleHandler(AddControl),
						new object[] { this.lbLoadingTables, true });
				}
				catch 
				{
				}

				try
				{
					AsyncRequest<SchemaItem, ColumnItem> columnsArgs = new AsyncRequest<SchemaItem, ColumnItem>(m);
					this.ColumnsRequested(columnsArgs);
					// An error text and an empty column list both count as failure, so a table
					// with no columns shows the error label instead of an empty grid. Otherwise
					// the list is handed to m.m.
					if (!string.IsNullOrEmpty(columnsArgs.e()) || columnsArgs.i().Count == 0)
					{
						showError = true;
					}
					else
					{
						m.m(columnsArgs.i());
					}
				}
				catch (Exception ex)
				{
					// The ThreadAbortException raised when AbortThread stops this load is not
					// reported as an error; any other exception is.
					showError = !(ex is ThreadAbortException);
				}
				finally
				{
					try
					{
						this.Invoke(new SetControlVisibleHandler(AddControl),
							new object[] { this.lbLoadingTables, false });
					}
					catch 
					{
					}
					if (showError)
					{
						try
						{
							this.Invoke(new SetControlVisibleHandler(AddControl),
								new object[] { this.odbcTableErrLabel, true });
						}
						catch 
						{
						}
					}
				}
			}
            // m.e() is read again after the load, and a non-null value is shown through
            // OnShowTable. When it is still null, the grid stays empty.
            if (m.e() != null)
            {
                try
                {
                    this.Invoke(new EventHandler(OnShowTable), new object[] { m.e() });
                }
                catch
                {
                }
            }
		}

		/// <summary>
		/// AddControl, SetControlText and GetControlText are targets for Invoke, called through the
		/// delegates declared at the end of the class.
		/// </summary>
		private void AddControl(Control control, bool visible)
		{
			control.Visible = visible;
		}

		private void SetControlText(Control control, string text)
		{
			control.Text = text;
		}

		private string GetControlText(Control control)
		{
			return control.Text;
		}

		private void OnShowTable(object sender, EventArgs args)
		{
			// Rows are rebuilt from scratch on every call. sender is the column list, and each
			// ColumnItem fills one row across the six fixed cells.
			lock (this.listTables)
			{
				this.listTables.Rows.Clear();
				foreach (ColumnItem colDef in ((IList<ColumnItem>)sender))
				{
					int rowIndex = this.listTables.Rows.Add();
                    DataGridViewRow row = this.listTables.Rows[rowIndex];
					row.Cells[TABLE_NAME].Value = colDef.S();
					row.Cells[TABLE_TYPE].Value = colDef.w();
					row.Cells[TABLE_SIZE].Value = colDef.j();
					row.Cells[TABLE_KEY].Value = colDef.i();
					row.Cells[TABLE_READONLY].Value = colDef.A();
					row.Cells[TABLE_DESC].Value = colDef.O();
				}
			}
		}

		private void DispalyTableColumns(object sender, EventArgs args)
		{
			lock (this.listTableColumns)
			{
				this.listTableColumns.Rows.Clear();
				// Columns are cleared as well as rows, because each query result brings its own
				// column set.
				this.listTableColumns.Columns.Clear();
				QueryRequest gridDataTable = (QueryRequest)sender;
				// One grid column is created for each entry of K(), headed by its S(). An entry
				// whose w() equals "binary" exactly is headed "Byte Array" instead. Each entry of
				// A() then becomes one row, built from its S().
				for (int i=0; i < gridDataTable.K().Count; i++)
				{
					DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
					column.HeaderText = gridDataTable.K()[i].S();
					if (gridDataTable.K()[i].w() == "binary")
						column.HeaderText = "Byte Array";
					this.listTableColumns.Columns.Add(column);
				}
				for (int i = 0 ; i < gridDataTable.A().Count; i ++)
					this.listTableColumns.Rows.Add(gridDataTable.A()[i].S());
			}
		}

		private void OnBtCreateTableClick(object sender, EventArgs args)
		{
			TreeNode node = treeView.SelectedNode;
			if (node != null)
			{
				string catalog, schema;
				// Catalog and schema come from the selected node's tag, which must be a
				// CatalogRequest or a SchemaItem. Any other tag ends the click without raising
				// TableCreateRequested.
				if (node.Tag is CatalogRequest)
				{
					CatalogRequest sNode = node.Tag as CatalogRequest;
					catalog = sNode.L();
					schema = sNode.m();
				}
				else
				{
					if (node.Tag is SchemaItem) {
						SchemaItem tNode = node.Tag as SchemaItem;
						catalog = tNode.L();
						schema = tNode.m();
					}
					else
					{
						return;
					}
				}
				if (this.TableCreateRequested != null)
				{
					CatalogRequest request = new CatalogRequest(catalog, schema);
					AsyncRequestWithResult<CatalogRequest, ConnectionResult> result = new AsyncRequestWithResult<CatalogRequest, ConnectionResult>(request);
					this.TableCreateRequested(result);
					// Only a non-null Q() with m() true clears the metadata page Tag and reloads
					// the tree.
					if (result.Q() != null && result.Q().m())
					{
						tabPageMetadata.Tag = null;
						InitMetadata();
					}
				}
			}
		}

		private TreeNode AddNode(TreeNode parent, string text)
		{
			// Returns the existing child whose tag's oa() equals the text, ignoring case under the
			// current culture, so repeated catalog or schema names share one node. For example,
			// "Sales" followed by "SALES" both return the node created for "Sales". A new node is
			// added only when none matches.
			TreeNodeCollection nodes = parent == null ? this.treeView.Nodes : parent.Nodes;
			foreach (TreeNode child in nodes)
			{
				MetadataNode childDef = child.Tag as MetadataNode;
				if (childDef != null && string.Equals(childDef.oa(), text, StringComparison.CurrentCultureIgnoreCase))
					return child;
			}

			TreeNode node;
			if (parent == null)
				node = this.treeView.Nodes.Add(text);
			else
				node = parent.Nodes.Add(text);

			// A root node gets a RootNode tag and the catalog icon. A child gets a CatalogRequest
			// built from its parent's oa() and the text, with the schema icon, so the parent's Tag
			// must be a MetadataNode.
			if (parent == null)
			{
				node.Tag = new RootNode(text);
				node.SelectedImageIndex = node.ImageIndex = CATALOG;
			}
			else
			{
				node.Tag = new CatalogRequest(((MetadataNode)parent.Tag).oa(), text);
				node.SelectedImageIndex = node.ImageIndex = SCHEMA;
			}
			return node;
		}

		private void OnBtRefreshMetadataClick(object sender, EventArgs args)
		{
			tabPageMetadata.Tag = null;
			InitMetadata();
		}

		private void OnBtRefreshViewsClick(object sender, EventArgs args)
		{
			tabPageQuery.Tag = null;
			InitUdv();
		}

		private void InitMetadata()
		{
			lock (this.tabPageMetadata)
			{
				// While the page Tag holds the "Cached" marker, the tree is not reloaded. The
				// marker is set as soon as RefreshMetadata has started the background load, not
				// when that load finishes.
				if (this.tabPageMetadata.Tag == null)
				{
					this.RefreshMetadata();
					this.tabPageMetadata.Tag = "Cached";
				}
			}
		}

		private void InitUdv()
		{
			lock (this.tabPageQuery)
			{
				// Follows the same load-once rule as InitMetadata, but here RefreshUdv completes
				// the view list synchronously before the Tag is set.
				if (this.tabPageQuery.Tag == null)
				{
					this.RefreshUdv();
					this.tabPageQuery.Tag = "Cached";
				}
			}
		}

		private void RefreshMetadata()
		{
			// The create-table controls follow AllowTableChanges on every refresh. The button
			// starts disabled until a node selection enables it.
			this.btCreateTable.Visible = this.ppty.AllowTableChanges;
			this.menuBtCreateTable.Visible = this.ppty.AllowTableChanges;
			this.btCreateTable.Enabled = false;
			this.listTables.Rows.Clear();
			this.treeView.Nodes.Clear();
			this.lbLoadingTables.Visible = false;
			this.odbcTableErrLabel.Visible = false;
			this.lbLoadingTableColumns.Visible = false;
			this.lbQueryError.Visible = false;
			this.tableLoadLabel.Visible = false;
			this.tableLoadFailedLabel.Visible = false;
			// The toolbar is made visible only when table changes are allowed; nothing here hides
			// it again.
			if (this.ppty.AllowTableChanges)
				this.panelMetadataToolBar.Visible = true;
			if (this.TablesRequested != null)
			{
				this.treeView.Nodes.Clear();
				// A tree load that is still running is aborted before the new one is started.
				CancelThreads();
				refreshThread = new Thread(new ThreadStart(this.RefreshMetadataProc));
				refreshThread.Start();
			}
		}

		private void RefreshMetadataProc()
		{
			// catDefs starts out empty, so if TablesRequested throws, the failed label is shown
			// instead of the tree.
			List<SchemaItem> catDefs = new List<SchemaItem>();
			try
			{
				this.Invoke(new SetControlVisibleHandler(AddControl),
					new object[] { this.tableLoadLabel, true });
			}
			catch 
			{
			}
			try
			{
				// The request carries a null input. The handler fills fixtureArgs, and its i() is
				// read back as the list of items to place in the tree.
				AsyncRequest<CatalogRequest, SchemaItem> fixtureArgs = new AsyncRequest<CatalogRequest, SchemaItem>(null);
				this.TablesRequested(fixtureArgs);
				catDefs = (List<SchemaItem>)fixtureArgs.i();
			}
			catch
			{
			}
			finally
			{
				try
				{
					this.Invoke(new SetControlVisibleHandler(AddControl),
						new object[] { this.tableLoadLabel, false });
				}
				catch 
				{
				}
			}
			// A non-empty list is added to the tree on the UI thread by AddChildren. An empty list
			// shows tableLoadFailedLabel instead.
			if (catDefs.Count > 0)
			{
				try
				{
					this.Invoke(new EventHandler(this.AddChildren), new object[] { catDefs });
				}
				catch 
				{
				}
			}
			else
			{
				try
				{
					this.Invoke(new SetControlVisibleHandler(AddControl),
						new object[] { this.tableLoadFailedLabel, true });
				}
				catch 
				{
				}
			}
		}

		private void AddChildren(object sender, EventArgs args)
		{
			lock (this.treeView)
			{
				// Each item is placed according to which of L() and m() are set. With both, it
				// goes under catalog and schema nodes; with L() alone, directly under its catalog;
				// otherwise at the root. AddNode reuses existing catalog and schema nodes.
				foreach (SchemaItem td in ((IList<SchemaItem>)sender))
				{
					if (td.L() != null && td.m() != null)
					{
						TreeNode cn = AddNode(null, td.L());
						TreeNode sn = AddNode(cn, td.m());
						TreeNode node = sn.Nodes.Add(td.i());
						// Only a K() equal to "TABLE" exactly, case included, gets the table icon;
						// every other value gets the view icon.
						if (string.Equals(td.K(), "TABLE"))
						{
							node.ImageIndex = TABLE;
							node.SelectedImageIndex = TABLE;
						}
						else
						{
							node.ImageIndex = VIEW;
							node.SelectedImageIndex = VIEW;
						}
						// The new tag takes catalog and schema from the tree nodes' tags rather
						// than from td. An item whose catalog differs only by case from an earlier
						// one therefore carries the earlier spelling.
						node.Tag = new SchemaItem(((MetadataNode)cn.Tag).oa(), ((MetadataNode)sn.Tag).oa(), td.i(), td.K());
					}
					else
					{
						if (td.L() != null && td.m() == null)
						{
							TreeNode cn = AddNode(null, td.L());
							TreeNode node = cn.Nodes.Add(td.i());
							if (string.Equals(td.K(), "TABLE"))
							{
								node.ImageIndex = TABLE;
								node.SelectedImageIndex = TABLE;
							}
							else
							{
								node.ImageIndex = VIEW;
								node.SelectedImageIndex = VIEW;
							}
							node.Tag = new SchemaItem(((MetadataNode)cn.Tag).oa(), null, td.i(), td.K());
						}
						else
						{
							TreeNode node = this.treeView.Nodes.Add(td.i());
							if (string.Equals(td.K(), "TABLE"))
							{
								node.ImageIndex = TABLE;
								node.SelectedImageIndex = TABLE;
							}
							else
							{
								node.ImageIndex = VIEW;
								node.SelectedImageIndex = VIEW;
							}
							// In this branch L() is null, while m() may be set or null and is kept
							// as is.
							node.Tag = new SchemaItem(null, td.m(), td.i(), td.K());
						}
					}
				}
			}
			// Selecting the first root node raises AfterSelect, which updates the create-table
			// button and the right-hand pane.
			if (this.treeView.Nodes.Count > 0)
			{
				this.treeView.ExpandAll();
				this.treeView.SelectedNode = this.treeView.Nodes[0];
				this.treeView.Focus();
				this.treeView.Select();
			}
		}

		private void CancelThreads()
		{
			// Only the tree load is cancelled here; column, query and description threads keep
			// running.
			if (refreshThread != null && refreshThread.IsAlive)
			{
				try
				{
					refreshThread.Abort();
				}
				catch (Exception)
				{
				}
			}
		}

		private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Any mouse button, right-click included, selects the clicked node, and the right-hand
			// pane is then refreshed for it.
			this.treeView.SelectedNode = e.Node;
			this.SwitchTableTab();
			this.treeView.Focus();
		}

		private void OpenContextMenu(object sender, CancelEventArgs args)
		{
			// With no node selected, the enabled state is left as it was. A SchemaItem node
			// enables only the menu item, a CatalogRequest node enables both the menu item and the
			// button, and any other tag disables both.
			TreeNode node = treeView.SelectedNode;
			if (node != null)
			{
				if (node.Tag is SchemaItem)
				{
					this.menuBtCreateTable.Enabled = true;
				}
				else
				{
					if (node.Tag is CatalogRequest)
					{
						this.menuBtCreateTable.Enabled = true;
						this.btCreateTable.Enabled = true;
					}
					else
					{
						this.menuBtCreateTable.Enabled = false;
						this.btCreateTable.Enabled = false;
					}
				}
			}
		}

		private void RefreshUdv()
		{
			// Runs on the UI thread, so ViewsRequested is raised there and the view list is
			// complete when this method returns.
			this.btDefineNewView.Visible = this.ppty.AllowViewChanges;
			this.listViewView.Items.Clear();
			this.listUdvColumns.Rows.Clear();
			this.odbcUdvColumnsErrLabel.Visible = false;
			this.udvColumnsLabel.Visible = false;
			if (this.ppty.AllowViewChanges)
				this.panelUdvToolBar.Visible = true;
			if (this.ViewsRequested != null)
			{
				this.listViewView.Items.Clear();
				AsyncRequest<MetadataNode, SchemaItemRequest> viewArgs = new AsyncRequest<MetadataNode, SchemaItemRequest>(null);
				this.ViewsRequested(viewArgs);
				foreach (SchemaItemRequest vDef in viewArgs.i())
				{
					ListViewItem item = this.listViewView.Items.Add(vDef.i(),
						this.VIEW);
					// The Tag keeps the SchemaItemRequest so that a selection can look up or reuse
					// that view's columns.
					item.Tag = vDef;
				}
			}
		}

		private void OnListViewViewsSelectedIndexChanged(object sender, EventArgs args)
		{
			if (this.listViewView.SelectedItems.Count > 0)
			{
				this.udvColumnsLabel.Visible = false;
				this.odbcUdvColumnsErrLabel.Visible = false;
				this.listUdvColumns.Rows.Clear();

				ListViewItem item = this.listViewView.SelectedItems[0];
				SchemaItemRequest m = item.Tag as SchemaItemRequest;
				if (m != null && this.ViewColumnsRequested != null)
				{					
					CancelUdvThreads();
					// When m.K() is null, the previous view column load is aborted and a new one
					// starts on udvColumnThread. Otherwise K() is shown at once. The error text is
					// filled in here, so the worker only toggles visibility.
					if (m.K() == null)
					{
						this.odbcUdvColumnsErrLabel.Text = String.Format(resources.GetString(UdvColumnsLoadErrorKey), m.i());
						this.udvColumnThread = new Thread(new ParameterizedThreadStart(LoadViewData));
						this.udvColumnThread.Start(m);
					}
					else
					{
						try
						{
							this.Invoke(new EventHandler(this.OnShowUdv),
								new object[] { m.K() });
						}
						catch 
						{
						}
					}
				}
			}
		}

		private void LoadViewData(object obj)
		{
			SchemaItemRequest viewDef = (SchemaItemRequest)obj;

			// Mirrors LoadTableData for views. An error text, an empty column list or any
			// exception other than ThreadAbortException shows the error label, and only a
			// successful load calls viewDef.K with the columns.
			if (viewDef.K() == null)
			{
				bool showError = false;
				try
				{
					this.Invoke(new SetControlVisibleHandler(AddControl),
						new object[] { this.udvColumnsLabel, true });
				}
				catch 
				{
				}
				try
				{
					AsyncRequest<SchemaItemRequest, ColumnItem> columnArgs = new AsyncRequest<SchemaItemRequest, ColumnItem>(viewDef);
					this.ViewColumnsRequested(columnArgs);
					if (!string.IsNullOrEmpty(columnArgs.e()) || columnArgs.i().Count == 0)
					{
						showError = true;
					}
					else
					{
						viewDef.K(columnArgs.i());
					}
				}
				catch (Exception ex)
				{
					showError = !(ex is ThreadAbortException);
				}
				finally
				{
					try
					{
						this.Invoke(new SetControlVisibleHandler(AddControl),
							new object[] { this.udvColumnsLabel, false });
					}
					catch 
					{
					}
					if (showError)
					{
						try
						{
							this.Invoke(new SetControlVisibleHandler(AddControl),
								new object[] { this.odbcUdvColumnsErrLabel, true });
						}
						catch 
						{
						}
					}
				}
			}
			// K() is read again after the load; when it is still null, the column grid stays
			// empty.
			if (viewDef.K() != null)
			{
				try
				{
					this.Invoke(new EventHandler(this.OnShowUdv), new object[] { viewDef.K() });
				}
				catch
				{
				}
			}
		}

		private void OnShowUdv(object sender, EventArgs args)
		{
            lock (this.listUdvColumns)
            {
                // Fills listUdvColumns with the same cell indices as OnShowTable, one row per
                // ColumnItem.
                this.listUdvColumns.Rows.Clear();
                foreach (ColumnItem colDef in ((IList<ColumnItem>)sender))
                {
                    int rowIndex = this.listUdvColumns.Rows.Add();
                    DataGridViewRow row = this.listUdvColumns.Rows[rowIndex];
                    row.Cells[TABLE_NAME].Value = colDef.S();
                    row.Cells[TABLE_TYPE].Value = colDef.w();
                    row.Cells[TABLE_SIZE].Value = colDef.j();
                    row.Cells[TABLE_KEY].Value = colDef.i();
                    row.Cells[TABLE_READONLY].Value = colDef.A();
                    row.Cells[TABLE_DESC].Value = colDef.O();
                }
            }
		}

		private void CancelUdvThreads()
		{
			// Only the view column thread is cancelled here, with the same abort-and-swallow
			// handling as AbortThread.
			if (udvColumnThread != null && udvColumnThread.IsAlive)
			{
				try
				{
					udvColumnThread.Abort();
				}
				catch (Exception)
				{
				}
			}
		}

		private void SetTextBoxText(object sender, EventArgs args)
		{
			lock (this.queryEditor)
			{
				// The description text replaces whatever is in the editor, including anything the
				// user typed there.
				this.queryEditor.Text = sender as String;
			}
		}

		/// <summary>
		/// The metadata page splits the tree and its toolbar on the left from a nested tab control
		/// on the right. That control's first page holds the column grid, and its second holds the
		/// query editor, limit combo and result grid. tabPageQuery is built here but not added to
		/// tabControl. Loading and error labels share panels with the grids and are shown by
		/// toggling Visible. The imageList order fixes the icon indices used elsewhere, and entries
		/// 4 to 7 serve the create, define-view, refresh and execute buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabControl = new TabControl();
			this.tabPageMetadata = new TabPage();
			this.splitContainerMetadata = new SplitContainer();
			this.tabControlDataView = new TabControl();
			this.tabPageColumns = new TabPage();
			this.tabPageData = new TabPage();
			this.panelMetadataToolBar = new Panel();
			this.tableLoadLabel = new Label();
			this.tableLoadFailedLabel = new Label();
			this.btCreateTable = new Button();
			this.imageList = new ImageList(this.components);
			this.btRefreshMetadata = new Button();
			this.treeView = new TreeView();
			this.contextMenu = new ContextMenuStrip(this.components);
			this.menuBtCreateTable = new ToolStripMenuItem();
			this.lbLoadingTables = new Label();
			this.odbcTableErrLabel = new Label();
			this.lbLoadingTableColumns = new Label();
			this.lbQueryError = new Label();
			this.listTables = new DataGridView();
			this.tableNameColumn = new DataGridViewTextBoxColumn();
			this.tableTypeColumn = new DataGridViewTextBoxColumn();
			this.tableSizeColumn = new DataGridViewTextBoxColumn();
			this.tableKeyColumn = new DataGridViewTextBoxColumn();
			this.tableReadonlyColumn = new DataGridViewTextBoxColumn();
			this.tableDescColumn = new DataGridViewTextBoxColumn();
			this.listTableColumns = new DataGridView();
			this.tabPageQuery = new TabPage();
			this.splitContainerUdv = new SplitContainer();
			this.panelUdvToolBar = new Panel();
			this.btDefineNewView = new Button();
			this.btRefreshViews = new Button();
			this.listViewView = new ListView();
			this.udvColumnsLabel = new Label();
			this.odbcUdvColumnsErrLabel = new Label();
			this.listUdvColumns = new DataGridView();
			this.viewNameColumn = new DataGridViewTextBoxColumn();
			this.viewTypeColumn = new DataGridViewTextBoxColumn();
			this.viewSizeColumn = new DataGridViewTextBoxColumn();
			this.viewKeyColumn = new DataGridViewTextBoxColumn();
			this.viewReadonlyColumn = new DataGridViewTextBoxColumn();
			this.viewDescColumn = new DataGridViewTextBoxColumn();
			this.splitContainerQuery = new SplitContainer();
			this.btExecute = new Button();
			this.lbLimit = new Label();
			this.comboLimit = new ComboBox();
			this.queryEditor = new TextBox();
			this.tableLayoutMetadata = new TableLayoutPanel();
			this.tableLayoutUdv = new TableLayoutPanel();
			this.tabControl.SuspendLayout();
			this.tabPageMetadata.SuspendLayout();
			this.splitContainerMetadata.Panel1.SuspendLayout();
			this.splitContainerMetadata.Panel2.SuspendLayout();
			this.splitContainerMetadata.SuspendLayout();
			this.panelMetadataToolBar.SuspendLayout();
			this.contextMenu.SuspendLayout();
			this.tabPageQuery.SuspendLayout();
			this.splitContainerUdv.Panel1.SuspendLayout();
			this.splitContainerUdv.Panel2.SuspendLayout();
			this.splitContainerUdv.SuspendLayout();
			this.panelUdvToolBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.TransparentColor = Color.Transparent;
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_catalog.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_schema.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_table.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_view.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_add_table.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_add_view.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_refresh.png"));
			this.imageList.Images.Add((Bitmap)resources.GetObject("odbc_dsn_bg.png"));
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageMetadata);
			this.tabControl.Dock = DockStyle.Fill;
			this.tabControl.Location = new Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new Size(629, 417);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageMetadata
			// 
			this.tabPageMetadata.Controls.Add(this.splitContainerMetadata);
			this.tabPageMetadata.Location = new Point(4, 22);
			this.tabPageMetadata.Name = "tabPageMetadata";
			this.tabPageMetadata.Padding = new Padding(3);
			this.tabPageMetadata.Size = new Size(621, 391);
			this.tabPageMetadata.TabIndex = 0;
			this.tabPageMetadata.Text = resources.GetString(TabTableKey);
			this.tabPageMetadata.UseVisualStyleBackColor = true;
			// 
			// splitContainerMetadata
			// 
			this.splitContainerMetadata.Dock = DockStyle.Fill;
			this.splitContainerMetadata.FixedPanel = FixedPanel.Panel1;
			this.splitContainerMetadata.Location = new Point(3, 3);
			this.splitContainerMetadata.Name = "splitContainerMetadata";
			// 
			// tabPageColumns
			// 
			this.tabPageColumns.Controls.Add(this.lbLoadingTables);
			this.tabPageColumns.Controls.Add(this.odbcTableErrLabel);
			this.tabPageColumns.Controls.Add(this.listTables);
			this.tabPageColumns.Dock = DockStyle.Fill;
			this.tabPageColumns.Margin = new Padding(0);
			this.tabPageColumns.Name = "tabPageColumns";
			this.tabPageColumns.TabIndex = 1;
			this.tabPageColumns.Text = resources.GetString(TabMetadataKey);
			// 
			// splitContainerQuery
			// 
			this.splitContainerQuery.Dock = DockStyle.Fill;
			this.splitContainerQuery.Location = new Point(0, 0);
			this.splitContainerQuery.Name = "splitContainerQuery";
			this.splitContainerQuery.Orientation = Orientation.Horizontal;
			this.splitContainerQuery.Size = new Size(800, 450);
			this.splitContainerQuery.SplitterDistance = 80;
			this.splitContainerQuery.Panel1MinSize = 80;
			this.splitContainerQuery.TabIndex = 1;
			// 
			// btExecute
			// 
			this.btExecute.Location = new Point(0, 3);
			this.btExecute.Name = "btExecute";
			this.btExecute.Size = new Size(75, 23);
			this.btExecute.TabIndex = 0;
			this.btExecute.Text = resources.GetString(ExecuteKey);
			this.btExecute.ForeColor = Color.White;
			this.btExecute.UseVisualStyleBackColor = true;
			this.btExecute.BackgroundImage = this.imageList.Images[7];
			this.btExecute.BackgroundImageLayout = ImageLayout.Stretch;
			this.btExecute.TextImageRelation = TextImageRelation.TextAboveImage;
			// 
			// lbLimit
			// 
			this.lbLimit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.lbLimit.Location = new Point(708, 7);
			this.lbLimit.Name = "lbLimit";
			this.lbLimit.Size = new Size(42, 16);
			this.lbLimit.TabIndex = 1;
			this.lbLimit.Text = resources.GetString(LimitKey);
			// 
			// comboLimit
			// 
			this.comboLimit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.comboLimit.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboLimit.Items.AddRange(new object[] { 100, 200, 500 });
			this.comboLimit.SelectedIndex = 0;
			this.comboLimit.FormattingEnabled = true;
			this.comboLimit.Location = new Point(749, 3);
			this.comboLimit.Name = "comboLimit";
			this.comboLimit.Size = new Size(50, 21);
			this.comboLimit.TabIndex = 2;
			// 
			// queryEditor
			// 
			this.queryEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.queryEditor.Location = new Point(0, 27);
			this.queryEditor.Multiline = true;
			this.queryEditor.Name = "queryEditor";
			this.queryEditor.Size = new Size(800, 62);
			this.queryEditor.TabIndex = 3;
			this.splitContainerQuery.Panel1.Controls.Add(this.queryEditor);
			this.splitContainerQuery.Panel1.Controls.Add(this.comboLimit);
			this.splitContainerQuery.Panel1.Controls.Add(this.lbLimit);
			this.splitContainerQuery.Panel1.Controls.Add(this.btExecute);
			this.splitContainerQuery.Panel1.Cursor = Cursors.Default;
			this.splitContainerQuery.Panel2.Controls.Add(this.lbLoadingTableColumns);
			this.splitContainerQuery.Panel2.Controls.Add(this.lbQueryError);
			this.splitContainerQuery.Panel2.Controls.Add(this.listTableColumns);
			this.splitContainerQuery.Panel2.Cursor = Cursors.Default;
			// 
			// tabPageData
			// 
			this.tabPageData.Controls.Add(this.splitContainerQuery);
			this.tabPageData.Dock = DockStyle.Fill;
			this.tabPageData.Margin = new Padding(0);
			this.tabPageData.Name = "tabPageData";
			this.tabPageData.TabIndex = 2;
			this.tabPageData.Text = resources.GetString(TabQueryKey);
			// 
			// tabControlDataView
			// 
			this.tabControlDataView.Controls.Add(this.tabPageColumns);
			this.tabControlDataView.Controls.Add(this.tabPageData);
			this.tabControlDataView.Dock = DockStyle.Fill;
			this.tabControlDataView.Name = "tpDataView";
			this.tabControlDataView.SelectedIndex = 0;
			this.tabControlDataView.TabIndex = 0;
			this.splitContainerMetadata.Panel1.Controls.Add(this.tableLoadLabel);
			this.splitContainerMetadata.Panel1.Controls.Add(this.tableLoadFailedLabel);
			this.splitContainerMetadata.Panel1.Controls.Add(this.tableLayoutMetadata);
			this.splitContainerMetadata.Panel1MinSize = 120;
			this.splitContainerMetadata.Panel2.Controls.Add(this.tabControlDataView);
			this.splitContainerMetadata.Size = new Size(615, 385);
			this.splitContainerMetadata.SplitterDistance = 190;
			this.splitContainerMetadata.TabIndex = 4;
			// 
			// tableLayoutMetadata
			// 
			this.tableLayoutMetadata.Dock = DockStyle.Fill;
			this.tableLayoutMetadata.RowCount = 2;
			this.tableLayoutMetadata.ColumnCount = 1;
			this.tableLayoutMetadata.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tableLayoutMetadata.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutMetadata.Controls.Add(this.treeView, 0, 0);
			this.tableLayoutMetadata.Controls.Add(this.panelMetadataToolBar, 0, 1);
			// 
			// panelMetadataToolBar
			// 
			this.panelMetadataToolBar.Controls.Add(this.btCreateTable);
			this.panelMetadataToolBar.Controls.Add(this.btRefreshMetadata);
			this.panelMetadataToolBar.Dock = DockStyle.Bottom;
			this.panelMetadataToolBar.Location = new Point(0, 359);
			this.panelMetadataToolBar.Margin = new Padding(0);
			this.panelMetadataToolBar.Name = "panelMetadataToolBar";
			this.panelMetadataToolBar.Size = new Size(190, 26);
			this.panelMetadataToolBar.Visible = false;
			this.panelMetadataToolBar.TabIndex = 1;
			// 
			// tableLoadLabel
			// 
			this.tableLoadLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLoadLabel.Location = new Point(15, 147);
			this.tableLoadLabel.Name = "tableLoadLabel";
			this.tableLoadLabel.Size = new Size(150, 17);
			this.tableLoadLabel.TabIndex = 2;
			this.tableLoadLabel.Text = resources.GetString(TableLoadingKey);
			this.tableLoadLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.tableLoadLabel.Visible = false;
			// 
			// tableLoadFailedLabel
			// 
			this.tableLoadFailedLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLoadFailedLabel.Location = new Point(10, 147);
			this.tableLoadFailedLabel.Name = "tableLoadFailedLabel";
			this.tableLoadFailedLabel.Size = new Size(150, 40);
			this.tableLoadFailedLabel.TabIndex = 2;
			this.tableLoadFailedLabel.Text = resources.GetString(TableLoadFailedKey);
			this.tableLoadFailedLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.tableLoadFailedLabel.Visible = false;
			// 
			// btCreateTable
			// 
			this.btCreateTable.AutoSize = true;
			this.btCreateTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.btCreateTable.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btCreateTable.ImageIndex = 4;
			this.btCreateTable.ImageList = this.imageList;
			this.btCreateTable.Location = new Point(0, 3);
			this.btCreateTable.Margin = new Padding(0, 3, 0, 3);
			this.btCreateTable.Name = "btCreateTable";
			this.btCreateTable.MaximumSize = new Size(150, 24);
			this.btCreateTable.TabIndex = 0;
			this.btCreateTable.Text = resources.GetString(DefineNewTableKey);
			this.btCreateTable.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btCreateTable.UseVisualStyleBackColor = true;
			this.btCreateTable.Visible = false;
			// 
			// btRefreshMetadata
			// 
			this.btRefreshMetadata.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btRefreshMetadata.ImageIndex = 6;
			this.btRefreshMetadata.ImageList = this.imageList;
			this.btRefreshMetadata.Location = new Point(166, 3);
			this.btRefreshMetadata.Margin = new Padding(3, 3, 0, 3);
			this.btRefreshMetadata.Name = "btRefreshMetadata";
			this.btRefreshMetadata.Size = new Size(24, 24);
			this.btRefreshMetadata.TabIndex = 1;
			this.btRefreshMetadata.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btRefreshMetadata.UseVisualStyleBackColor = true;
			this.btRefreshMetadata.Visible = false;
			// 
			// treeView
			// 
			this.treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.treeView.ContextMenuStrip = this.contextMenu;
			this.treeView.HideSelection = false;
			this.treeView.ImageIndex = 0;
			this.treeView.ImageList = this.imageList;
			this.treeView.Location = new Point(0, 0);
			this.treeView.Margin = new Padding(0);
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = 0;
			this.treeView.ShowLines = false;
			this.treeView.Size = new Size(190, 359);
			this.treeView.TabIndex = 0;
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new ToolStripItem[] { this.menuBtCreateTable });
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new Size(166, 26);
			// 
			// menuBtCreateTable
			// 
			this.menuBtCreateTable.Name = "menuBtCreateTable";
			this.menuBtCreateTable.Size = new Size(165, 22);
			this.menuBtCreateTable.Text = resources.GetString(DefineNewTableKey);
			this.menuBtCreateTable.Visible = false;
			// 
			// lbLoadingTables
			// 
			this.lbLoadingTables.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lbLoadingTables.Location = new Point(30, 30);
			this.lbLoadingTables.Name = "lbLoadingTables";
			this.lbLoadingTables.Size = new Size(150, 17);
			this.lbLoadingTables.TabIndex = 1;
			this.lbLoadingTables.Text = resources.GetString(TableColumnsLoadingKey);
			this.lbLoadingTables.TextAlign = ContentAlignment.MiddleCenter;
			this.lbLoadingTables.BackColor = SystemColors.Window;
			this.lbLoadingTables.Visible = false;
			// 
			// odbcTableErrLabel
			// 
			this.odbcTableErrLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.odbcTableErrLabel.Location = new Point(30, 30);
			this.odbcTableErrLabel.Name = "odbcTableErrLabel";
			this.odbcTableErrLabel.Size = new Size(150, 25);
			this.odbcTableErrLabel.TabIndex = 1;
			this.odbcTableErrLabel.Text = "";
			this.odbcTableErrLabel.BackColor = SystemColors.Window;
			this.odbcTableErrLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.odbcTableErrLabel.Visible = false;
			// 
			// lbLoadingTableColumns
			// 
			this.lbLoadingTableColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lbLoadingTableColumns.Location = new Point(30, 30);
			this.lbLoadingTableColumns.Name = "lbLoadingTableColumns";
			this.lbLoadingTableColumns.Size = new Size(150, 17);
			this.lbLoadingTableColumns.TabIndex = 1;
			this.lbLoadingTableColumns.Text = resources.GetString(TableQueryDataLoadingKey);
			this.lbLoadingTableColumns.TextAlign = ContentAlignment.MiddleCenter;
			this.lbLoadingTableColumns.BackColor = SystemColors.Window;
			this.lbLoadingTableColumns.Visible = false;
			// 
			// lbQueryError
			// 
			this.lbQueryError.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lbQueryError.Location = new Point(30, 30);
			this.lbQueryError.Name = "lbQueryError";
			this.lbQueryError.Size = new Size(150, 25);
			this.lbQueryError.TabIndex = 1;
			this.lbQueryError.Text = "";
			this.lbQueryError.BackColor = SystemColors.Window;
			this.lbQueryError.TextAlign = ContentAlignment.MiddleCenter;
			this.lbQueryError.Visible = false;
			// 
			// listTables
			// 
			this.listTables.AllowUserToAddRows = false;
			this.listTables.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this.listTables.BackgroundColor = SystemColors.Window;
			this.listTables.BorderStyle = BorderStyle.Fixed3D;
			this.listTables.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.listTables.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.listTables.Columns.AddRange(new DataGridViewColumn[] {
				this.tableNameColumn,
				this.tableTypeColumn,
				this.tableSizeColumn,
				this.tableKeyColumn,
				this.tableReadonlyColumn,
				this.tableDescColumn });
			this.listTables.Dock = DockStyle.Fill;
			this.listTables.GridColor = SystemColors.Control;
			this.listTables.Location = new Point(0, 0);
			this.listTables.MultiSelect = false;
			this.listTables.Name = "listTables";
			this.listTables.ReadOnly = true;
			this.listTables.RowHeadersVisible = false;
			this.listTables.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.listTables.Size = new Size(421, 385);
			this.listTables.TabIndex = 0;
			// 
			// tableNameColumn
			// 
			this.tableNameColumn.HeaderText = resources.GetString(TableGridColumnNameKey);
			this.tableNameColumn.Name = "tableNameColumn";
			this.tableNameColumn.ReadOnly = true;
			this.tableNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// tableTypeColumn
			// 
			this.tableTypeColumn.HeaderText = resources.GetString(TableGridColumnTypeKey);
			this.tableTypeColumn.Name = "tableTypeColumn";
			this.tableTypeColumn.ReadOnly = true;
			this.tableTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.tableTypeColumn.Width = 65;
			// 
			// tableSizeColumn
			// 
			this.tableSizeColumn.HeaderText = resources.GetString(TableGridColumnSizeKey);
			this.tableSizeColumn.Name = "tableSizeColumn";
			this.tableSizeColumn.ReadOnly = true;
			this.tableSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.tableSizeColumn.Width = 40;
			// 
			// tableKeyColumn
			// 
			this.tableKeyColumn.HeaderText = resources.GetString(TableGridColumnKeyKey);
			this.tableKeyColumn.Name = "tableKeyColumn";
			this.tableKeyColumn.ReadOnly = true;
			this.tableKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.tableKeyColumn.Width = 40;
			// 
			// tableReadonlyColumn
			// 
			this.tableReadonlyColumn.HeaderText = resources.GetString(TableGridColumnReadOnlyKey);
			this.tableReadonlyColumn.Name = "tableReadonlyColumn";
			this.tableReadonlyColumn.ReadOnly = true;
			this.tableReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.tableReadonlyColumn.Width = 65;
			// 
			// tableDescColumn
			// 
			this.tableDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.tableDescColumn.HeaderText = resources.GetString(TableGridColumnDescKey);
			this.tableDescColumn.Name = "tableDescColumn";
			this.tableDescColumn.ReadOnly = true;
			this.tableDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// listTableColumns
			// 
			this.listTableColumns.AllowUserToAddRows = false;
			this.listTableColumns.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this.listTableColumns.BackgroundColor = SystemColors.Window;
			this.listTableColumns.BorderStyle = BorderStyle.Fixed3D;
			this.listTableColumns.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.listTableColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.listTableColumns.Dock = DockStyle.Fill;
			this.listTableColumns.GridColor = SystemColors.Control;
			this.listTableColumns.Location = new Point(0, 0);
			this.listTableColumns.MultiSelect = false;
			this.listTableColumns.Name = "listTableColumns";
			this.listTableColumns.ReadOnly = true;
			this.listTableColumns.RowHeadersVisible = false;
			this.listTableColumns.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.listTableColumns.Size = new Size(421, 385);
			this.listTableColumns.TabIndex = 0;
			// 
			// tabPageQuery
			// 
			this.tabPageQuery.Controls.Add(this.splitContainerUdv);
			this.tabPageQuery.Location = new Point(4, 22);
			this.tabPageQuery.Name = "tabPageQuery";
			this.tabPageQuery.Padding = new Padding(3);
			this.tabPageQuery.Size = new Size(621, 391);
			this.tabPageQuery.TabIndex = 1;
			this.tabPageQuery.Text = resources.GetString(TabUdvKey);
			this.tabPageQuery.UseVisualStyleBackColor = true;
			// 
			// splitContainerUdv
			// 
			this.splitContainerUdv.Dock = DockStyle.Fill;
			this.splitContainerUdv.FixedPanel = FixedPanel.Panel1;
			this.splitContainerUdv.Location = new Point(3, 3);
			this.splitContainerUdv.Name = "splitContainerUdv";
			this.splitContainerUdv.Panel1.Controls.Add(this.tableLayoutUdv);
			this.splitContainerUdv.Panel1MinSize = 120;
			this.splitContainerUdv.Panel2.Controls.Add(this.udvColumnsLabel);
			this.splitContainerUdv.Panel2.Controls.Add(this.odbcUdvColumnsErrLabel);
			this.splitContainerUdv.Panel2.Controls.Add(this.listUdvColumns);
			this.splitContainerUdv.Size = new Size(615, 385);
			this.splitContainerUdv.SplitterDistance = 190;
			this.splitContainerUdv.TabIndex = 5;
			// 
			// tableLayoutUdv
			// 
			this.tableLayoutUdv.Dock = DockStyle.Fill;
			this.tableLayoutUdv.RowCount = 2;
			this.tableLayoutUdv.ColumnCount = 1;
			this.tableLayoutUdv.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tableLayoutUdv.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayoutUdv.Controls.Add(this.listViewView, 0, 0);
			this.tableLayoutUdv.Controls.Add(this.panelUdvToolBar, 0, 1);
			// 
			// panelUdvToolBar
			// 
			this.panelUdvToolBar.Controls.Add(this.btDefineNewView);
			this.panelUdvToolBar.Controls.Add(this.btRefreshViews);
			this.panelUdvToolBar.Dock = DockStyle.Bottom;
			this.panelUdvToolBar.Location = new Point(0, 359);
			this.panelUdvToolBar.Margin = new Padding(0);
			this.panelUdvToolBar.Name = "panelUdvToolBar";
			this.panelUdvToolBar.Size = new Size(190, 26);
			this.panelUdvToolBar.Visible = false;
			this.panelUdvToolBar.TabIndex = 1;
			// 
			// btDefineNewView
			// 
			this.btDefineNewView.AutoSize = true;
			this.btDefineNewView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.btDefineNewView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btDefineNewView.ImageIndex = 5;
			this.btDefineNewView.ImageList = this.imageList;
			this.btDefineNewView.Location = new Point(0, 3);
			this.btDefineNewView.Margin = new Padding(0, 3, 0, 3);
			this.btDefineNewView.Name = "btDefineNewView";
			this.btDefineNewView.MaximumSize = new Size(150, 24);
			this.btDefineNewView.TabIndex = 0;
			this.btDefineNewView.Text = resources.GetString(DefineNewViewKey);
			this.btDefineNewView.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.btDefineNewView.UseVisualStyleBackColor = true;
			this.btDefineNewView.Visible = false;
			// 
			// btRefreshViews
			// 
			this.btRefreshViews.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btRefreshViews.ImageIndex = 6;
			this.btRefreshViews.ImageList = this.imageList;
			this.btRefreshViews.Location = new Point(166, 3);
			this.btRefreshViews.Margin = new Padding(3, 3, 0, 3);
			this.btRefreshViews.Name = "btRefreshViews";
			this.btRefreshViews.Size = new Size(24, 24);
			this.btRefreshViews.TabIndex = 1;
			this.btRefreshViews.UseVisualStyleBackColor = true;
			this.btRefreshViews.Visible = false;
			// 
			// listViewView
			// 
			this.listViewView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listViewView.FullRowSelect = true;
			this.listViewView.HeaderStyle = ColumnHeaderStyle.None;
			this.listViewView.HideSelection = false;
			this.listViewView.Location = new Point(0, 0);
			this.listViewView.Margin = new Padding(0);
			this.listViewView.MultiSelect = false;
			this.listViewView.Name = "listViewView";
			this.listViewView.Size = new Size(190, 359);
			this.listViewView.SmallImageList = this.imageList;
			this.listViewView.TabIndex = 0;
			this.listViewView.UseCompatibleStateImageBehavior = false;
			this.listViewView.View = View.List;
			// 
			// udvColumnsLabel
			// 
			this.udvColumnsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.udvColumnsLabel.Location = new Point(132, 147);
			this.udvColumnsLabel.Name = "udvColumnsLabel";
			this.udvColumnsLabel.Size = new Size(185, 17);
			this.udvColumnsLabel.TabIndex = 1;
			this.udvColumnsLabel.Text = resources.GetString(UdvColumnsLoadingKey);
			this.udvColumnsLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.udvColumnsLabel.Visible = false;
			// 
			// odbcUdvColumnsErrLabel
			// 
			this.odbcUdvColumnsErrLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.odbcUdvColumnsErrLabel.Location = new Point(132, 147);
			this.odbcUdvColumnsErrLabel.Name = "odbcUdvColumnsErrLabel";
			this.odbcUdvColumnsErrLabel.Size = new Size(185, 17);
			this.odbcUdvColumnsErrLabel.TabIndex = 1;
			this.odbcUdvColumnsErrLabel.Text = "";
			this.odbcUdvColumnsErrLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.odbcUdvColumnsErrLabel.Visible = false;
			// 
			// listUdvColumns
			// 
			this.listUdvColumns.AllowUserToAddRows = false;
			this.listUdvColumns.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this.listUdvColumns.BackgroundColor = SystemColors.Window;
			this.listUdvColumns.BorderStyle = BorderStyle.Fixed3D;
			this.listUdvColumns.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.listUdvColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.listUdvColumns.Columns.AddRange(new DataGridViewColumn[] {
				this.viewNameColumn,
				this.viewTypeColumn,
				this.viewSizeColumn,
				this.viewKeyColumn,
				this.viewReadonlyColumn,
				this.viewDescColumn });
			this.listUdvColumns.Dock = DockStyle.Fill;
			this.listUdvColumns.GridColor = SystemColors.Control;
			this.listUdvColumns.Location = new Point(0, 0);
			this.listUdvColumns.MultiSelect = false;
			this.listUdvColumns.Name = "listUdvColumns";
			this.listUdvColumns.ReadOnly = true;
			this.listUdvColumns.RowHeadersVisible = false;
			this.listUdvColumns.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.listUdvColumns.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this.listUdvColumns.Size = new Size(421, 385);
			this.listUdvColumns.TabIndex = 0;
			// 
			// viewNameColumn
			// 
			this.viewNameColumn.HeaderText = resources.GetString(UdvGridColumnNameKey);
			this.viewNameColumn.Name = "viewNameColunm";
			this.viewNameColumn.ReadOnly = true;
			this.viewNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// viewTypeColumn
			// 
			this.viewTypeColumn.HeaderText = resources.GetString(UdvGridColumnTypeKey);
			this.viewTypeColumn.Name = "viewTypeColumn";
			this.viewTypeColumn.ReadOnly = true;
			this.viewTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.viewTypeColumn.Width = 65;
			// 
			// viewSizeColumn
			// 
			this.viewSizeColumn.HeaderText = resources.GetString(UdvGridColumnSizeKey);
			this.viewSizeColumn.Name = "viewSizeColumn";
			this.viewSizeColumn.ReadOnly = true;
			this.viewSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.viewSizeColumn.Width = 40;
			// 
			// viewKeyColumn
			// 
			this.viewKeyColumn.HeaderText = resources.GetString(UdvGridColumnKeyKey);
			this.viewKeyColumn.Name = "viewKeyColumn";
			this.viewKeyColumn.ReadOnly = true;
			this.viewKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.viewKeyColumn.Width = 40;
			// 
			// viewReadonlyColumn
			// 
			this.viewReadonlyColumn.HeaderText = resources.GetString(UdvGridColumnReadOnlyKey);
			this.viewReadonlyColumn.Name = "viewReadonlyColumn";
			this.viewReadonlyColumn.ReadOnly = true;
			this.viewReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.viewReadonlyColumn.Width = 65;
			// 
			// viewDescColumn
			// 
			this.viewDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.viewDescColumn.HeaderText = resources.GetString(UdvGridColumnDescKey);
			this.viewDescColumn.Name = "viewDescColumn";
			this.viewDescColumn.ReadOnly = true;
			this.viewDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// MetadataExplorer
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tabControl);
			this.Name = "MetadataExplorer";
			this.Size = new Size(629, 417);
			this.tabControl.ResumeLayout(false);
			this.tabPageMetadata.ResumeLayout(false);
			this.splitContainerMetadata.Panel1.ResumeLayout(false);
			this.splitContainerMetadata.Panel2.ResumeLayout(false);
			this.splitContainerMetadata.ResumeLayout(false);
			this.splitContainerQuery.Panel1.ResumeLayout(false);
			this.splitContainerQuery.Panel2.ResumeLayout(false);
			this.splitContainerQuery.ResumeLayout(false);
			this.panelMetadataToolBar.ResumeLayout(false);
			this.contextMenu.ResumeLayout(false);
			this.tabPageQuery.ResumeLayout(false);
			this.splitContainerUdv.Panel1.ResumeLayout(false);
			this.splitContainerUdv.Panel2.ResumeLayout(false);
			this.splitContainerUdv.ResumeLayout(false);
			this.panelUdvToolBar.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Switches set by the host and read by RefreshMetadata, RefreshUdv and OnLoad. Table and
		/// view editing start disabled, and HideUdvTab starts true.
		/// </summary>
		public sealed class ExplorerOptions
		{
			public bool AllowTableChanges = false;
			public bool AllowViewChanges = false;
			public bool HideUdvTab = true;
		}

		// delegate methods
		#region

		private delegate void SetControlVisibleHandler(System.Windows.Forms.Control control, bool visible);

		/// <summary>
		/// These delegates give Control.Invoke a typed target, so worker threads can show, hide,
		/// set or read a control's text on the UI thread.
		/// </summary>
		private delegate void SetControlTextHandler(System.Windows.Forms.Control control, string text);

		private delegate string GetControlTextHandler(System.Windows.Forms.Control control);

		#endregion
	}
}
