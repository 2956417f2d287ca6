/*
 * Presents database metadata in a WinForms user control: a tree of catalog, schema and table
 * nodes, with a column grid and a free-text query grid beside it, plus an optional tab listing
 * views and their columns. The control fetches nothing itself. The host adds delegate handlers;
 * the control fills request objects, passes them to those handlers and renders whatever the
 * requests carry back. Slow loads run on background threads that hand results to the UI thread
 * through Control.Invoke, and each kind of load keeps one thread field whose previous worker is
 * aborted before a new one starts. Each tab loads once and marks its TabPage.Tag as cached, so
 * handlers and DisplayOptions must be set before the tab is first entered, or ResetTabTags called
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace ConnectionProperties
{
    /// <summary>
    /// All state lives in instance fields (the handler delegates, the display options, the
    /// designer-built controls and one Thread field per background load). The only static state is
    /// the shared ResourceManager.
    /// </summary>
    internal sealed class MetadataExplorerControl : UserControl
    {
        #region Interface Protocols
        /// <summary>
        /// Each handler field stays null until its Add method runs. Every call site checks for null
        /// and, when no handler is set, skips that load or create step and leaves the related view
        /// empty.
        /// </summary>
        private TablesLoadHandler tablesLoadHandler;
        private ColumnsLoadHandler columnsLoadHandler;
        private ViewsLoadHandler viewsLoadHandler;
        private ViewColumnsLoadHandler viewColumnsLoadHandler;
        private CreateViewHandler createViewHandler;
        private CreateTableHandler createTableHandler;
        private QueryHandler queryHandler;
        private DdlHandler ddlHandler;

        /// <summary>
        /// Appends the handler without a lock. It reads the field, builds a combined delegate and
        /// publishes it with Interlocked.CompareExchange only if the field still holds what was
        /// read. If another thread added a handler in between, the exchange returns that newer
        /// value, the loop retries with it, and neither addition is lost. Delegate.Combine treats a
        /// null field as empty, so the first handler becomes the field's sole value; adding the
        /// same handler twice makes it run twice per invocation.
        /// </summary>
        public void AddTablesLoadHandler(TablesLoadHandler value)
        {
            TablesLoadHandler event_Completed_New = tablesLoadHandler;
            TablesLoadHandler event_Completed_Old;
            bool result;
            do
            {
                event_Completed_Old = event_Completed_New;
                TablesLoadHandler value_New = (TablesLoadHandler)Delegate.Combine(event_Completed_Old, value);
                event_Completed_New = System.Threading.Interlocked.CompareExchange(ref this.tablesLoadHandler, value_New, event_Completed_Old);
                result = event_Completed_New == event_Completed_Old;
            } while (!result);
        }

        /// <summary>
        /// Same compare-and-swap append as AddTablesLoadHandler, applied to the columns handler
        /// that the table column worker calls.
        /// </summary>
        public void AddColumnsLoadHandler(ColumnsLoadHandler value)
        {
            ColumnsLoadHandler event_Completed_New = columnsLoadHandler;
            ColumnsLoadHandler event_Completed_Old;
            bool result;
            do
            {
                event_Completed_Old = event_Completed_New;
                ColumnsLoadHandler value_New = (ColumnsLoadHandler)Delegate.Combine(event_Completed_Old, value);
                event_Completed_New = System.Threading.Interlocked.CompareExchange(ref columnsLoadHandler, value_New, event_Completed_Old);
                result = event_Completed_New == event_Completed_Old;
            } while (!result);
        }

        /// <summary>
        /// Same append loop; the views handler is invoked synchronously on the UI thread when the
        /// view tab is initialised.
        /// </summary>
        public void AddViewsLoadHandler(ViewsLoadHandler value)
        {
            ViewsLoadHandler event_Completed_New = viewsLoadHandler;
            ViewsLoadHandler event_Completed_Old;
            bool result;
            do
            {
                event_Completed_Old = event_Completed_New;
                ViewsLoadHandler value_New = (ViewsLoadHandler)Delegate.Combine(event_Completed_Old, value);
                event_Completed_New = System.Threading.Interlocked.CompareExchange(ref viewsLoadHandler, value_New, event_Completed_Old);
                result = event_Completed_New == event_Completed_Old;
            } while (!result);
        }

        /// <summary>
        /// Same append loop; the view-columns handler is the one called from the view column worker
        /// thread.
        /// </summary>
        public void AddViewColumnsLoadHandler(ViewColumnsLoadHandler value)
        {
            ViewColumnsLoadHandler event_Completed_New = viewColumnsLoadHandler;
            ViewColumnsLoadHandler event_Completed_Old;
            bool result;
            do
            {
                event_Completed_Old = event_Completed_New;
                ViewColumnsLoadHandler value_New = (ViewColumnsLoadHandler)Delegate.Combine(event_Completed_Old, value);
                event_Completed_New = System.Threading.Interlocked.CompareExchange(ref viewColumnsLoadHandler, value_New, event_Completed_Old);
                result = event_Completed_New == event_Completed_Old;
            } while (!result);
        }

        /// <summary>
        /// Same append loop; the create-view handler runs synchronously when the new-view button is
        /// clicked.
        /// </summary>
        public void AddCreateViewHandler(CreateViewHandler value)
        {
            CreateViewHandler event_Completed_New = createViewHandler;
            CreateViewHandler event_Completed_Old;
            bool result;
            do
            {
                event_Completed_Old = event_Completed_New;
                CreateViewHandler value_New = (CreateViewHandler)Delegate.Combine(event_Completed_Old, value);
                event_Completed_New = System.Threading.Interlocked.CompareExchange(ref createViewHandler, value_New, event_Completed_Old);
                result = event_Completed_New == event_Completed_Old;
            } while (!result);
        }

        /// <summary>
        /// Same append loop; the create-table handler runs synchronously from both the create-table
        /// button and its context-menu item.
        /// </summary>
        public void AddCreateTableHandler(CreateTableHandler value)
        {
            CreateTableHandler event_Completed_New = createTableHandler;
            CreateTableHandler event_Completed_Old;
            bool result;
            do
            {
                event_Completed_Old = event_Completed_New;
                CreateTableHandler value_New = (CreateTableHandler)Delegate.Combine(event_Completed_Old, value);
                event_Completed_New = System.Threading.Interlocked.CompareExchange(ref createTableHandler, value_New, event_Completed_Old);
                result = event_Completed_New == event_Completed_Old;
            } while (!result);
        }

        /// <summary>
        /// Same append loop for the query handler, which the query worker thread invokes with a
        /// request wrapping the typed SQL and the row limit.
        /// </summary>
        public void AddQueryHandler(QueryHandler value)
        {
            QueryHandler event_Invoked_New_2 = queryHandler;
            QueryHandler event_Invoked_Old_2;
            bool result_2;
            do
            {
                event_Invoked_Old_2 = event_Invoked_New_2;
                QueryHandler value_New_2 = (QueryHandler)Delegate.Combine(event_Invoked_Old_2, value);
                event_Invoked_New_2 = System.Threading.Interlocked.CompareExchange(ref queryHandler, value_New_2, event_Invoked_Old_2);
                result_2 = event_Invoked_New_2 == event_Invoked_Old_2;
            } while (!result_2);
        }

        /// <summary>
        /// Same append loop. Because InvokeGetQueryText_ uses this handler's return value, a
        /// multicast with several targets yields only the string returned by the last one added.
        /// </summary>
        public void AddDdlHandler(DdlHandler value)
        {
            DdlHandler event_Invoked_New_3 = ddlHandler;
            DdlHandler event_Invoked_Old_3;
            bool result_3;
            do
            {
                event_Invoked_Old_3 = event_Invoked_New_3;
                DdlHandler value_New_3 = (DdlHandler)Delegate.Combine(event_Invoked_Old_3, value);
                event_Invoked_New_3 = System.Threading.Interlocked.CompareExchange(ref ddlHandler, value_New_3, event_Invoked_Old_3);
                result_3 = event_Invoked_New_3 == event_Invoked_Old_3;
            } while (!result_3);
        }
        #endregion
        #region Runtime Properties
        /// <summary>
        /// A single instance shared by reference with the host through GetDisplayOptions.
        /// ShowViewTab is read once in OnLoad, while CanDefineTable and CanDefineView are read each
        /// time the table or view tab is rebuilt.
        /// </summary>
        private DisplayOptions displayOptions = new DisplayOptions();

        /// <summary>
        /// Values are indexes into metadataImageList_, so they must match the order in which
        /// InitializeComponent adds the images: catalog, schema, table, view. The add-table,
        /// add-view, refresh and background images follow at 4 to 7, and the buttons use those
        /// indexes directly.
        /// </summary>
        private enum MetadataImage
        {
            Catalog = 0,
            Schema = 1,
            Table = 2,
            View = 3
        }
        #endregion
        #region Constructors
        /// <summary>
        /// InitializeComponent must run before RegisterEvents, because the event wiring subscribes
        /// to controls that exist only once the layout has been built.
        /// </summary>
        public MetadataExplorerControl() // Constructor
        {
            InitializeComponent();
            RegisterEvents();
        }
        #endregion
        #region Incidental methods
        
        ///<summary>
        ///    获取控件显示选项
        /// </summary>
        /// <returns></returns>
        public DisplayOptions GetDisplayOptions()
        {
            // Returns the live instance, not a copy, so the host changes the flags by setting
            // fields on the returned object.
            DisplayOptions event_Invoke_New = displayOptions;
            return event_Invoke_New;
        }

        /// <summary>
        /// Creates the ResourceManager on first use for base name "MetadataExplorerControl" in this
        /// assembly and keeps it in a static field, so every instance and every caption lookup
        /// shares one manager.
        /// </summary>
        private static System.Resources.ResourceManager GetResMngr()// Resource Message
        {
            System.Resources.ResourceManager event_Invoke_New;
            bool event_Rule = resMngr == null;
            if (event_Rule)
            {
                resMngr = new System.Resources.ResourceManager("MetadataExplorerControl", typeof(MetadataExplorerControl).Assembly);
            }
            event_Invoke_New = resMngr;
            return event_Invoke_New;
        }

        /// <summary>
        /// Only clears the cached markers. Nothing reloads until InitTablePage or InitUdvPage runs
        /// again, which happens on the next Enter of the control or the next tab change.
        /// </summary>
        public void ResetTabTags() // Reset Cached Pages
        {
            tpTable.Tag = null;
            tpUdv.Tag = null;
        }
        /// <summary>
        /// InitializeComponent puts only tpTable into the tab control, so the view tab exists as
        /// index 1 only when ShowViewTab is true at load time. Changing the option afterwards does
        /// not alter the tabs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            bool event_Rule = displayOptions.ShowViewTab;
            if (event_Rule)
            {
                tabControl_.TabPages.Add(tpUdv);
            }
            base.OnLoad(e);
        }
        /// <summary>
        /// Runs whenever the control gains focus; the Tag check inside the init methods turns
        /// repeat entries into no-ops unless the cache was reset.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            InitTabPageContent();
            base.OnEnter(e);
        }
        /// <summary>
        /// Disposes the designer container, which owns the image list and context menu; child
        /// controls are disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bool event_Rule = disposing && components != null;
            if (event_Rule)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Handler
        /// <summary>
        /// Two wirings differ from the button names: outBtExecuteSql reloads the metadata tree and
        /// outBtDrop reloads the view list. The create-table button and its menu item share one
        /// click handler.
        /// </summary>
        private void RegisterEvents() // Register General Listener
        {
            contextMenuStrip_.Opening += ContextMenuStrip__Opening;
            tableView.NodeMouseClick += MetadataTreeView_NodeMouseClick;
            tableView.AfterSelect += MetadataTreeView_AfterSelect;
            createTableBts.Click += CreateTableOrViewBt_Click;
            outBtExecuteSql.Click += MetadataCreateMenuItem_Click;
            createTableBtsMu.Click += CreateTableOrViewBt_Click;
            outBtViewList.SelectedIndexChanged += OutBtViewList_SelectedIndexChanged;
            outBtNew.Click += OutBtCreateFunc;
            outBtDrop.Click += OutBtCreateMenuItem_Click;
            tabControl_.SelectedIndexChanged += TabControl__SelectedIndexChanged;
            tpDataView.SelectedIndexChanged += TpDataView_SelectedIndexChanged;
            fetchData.Click += fetchData_Click;
        }
        private void TabControl__SelectedIndexChanged(object sender, EventArgs e)
        {
            InitTabPageContent();
        }

        /// <summary>
        /// Switching between the column tab and the query tab reloads content for whichever node is
        /// currently selected.
        /// </summary>
        private void TpDataView_SelectedIndexChanged(object sender, EventArgs e)
        {
            InitQueryDataPage();
        }
        /// <summary>
        /// Index 0 is the table tab and 1 the view tab added in OnLoad; any other index, such as -1
        /// with no tabs, does nothing.
        /// </summary>
        private void InitTabPageContent() // Activation Default Tab View
        {
            switch (tabControl_.SelectedIndex)
            {
                case 0: // Load Metadata
                    InitTablePage();
                    break;
                case 1: // Load UDV
                    InitUdvPage();
                    break;
            }
        }
        /// <summary>
        /// Acts only when the selected node carries a TableNode; catalog and schema nodes leave
        /// both grids as they are. Inner tab 0 shows columns, and every other index goes to the
        /// query text path.
        /// </summary>
        private void InitQueryDataPage()
        {
            TreeNode selectedNode = tableView.SelectedNode;
            if (selectedNode != null)
            {
                if (selectedNode.Tag is TableNode)
                {
                    if (tpDataView.SelectedIndex == 0)
                    {// metadata columns view
                        tableViewSelected(selectedNode.Tag as TableNode);
                    }
                    else
                    {// metadata query data view
                        tableViewQuerySelected(selectedNode.Tag as TableNode);
                    }
                }
            }
        }

        /// <summary>
        /// Also fires when code sets SelectedNode, as GenerateMetaDataTree_ does after building the
        /// tree, so the first node's button state is set up without a click.
        /// </summary>
        private void MetadataTreeView_AfterSelect(object sender, TreeViewEventArgs e)// Selected Metadata Node
        {
            TreeNode selectedNode = tableView.SelectedNode;
            if (selectedNode != null)
            {
                ControlEnablebyMetadataCurNode(selectedNode);

                if (selectedNode.Tag is TableNode)
                {
                    if (tpDataView.SelectedIndex == 0)
                    {// metadata columns view
                        tableViewSelected(selectedNode.Tag as TableNode);
                    }
                    else
                    {// metadata query data view
                        tableViewQuerySelected(selectedNode.Tag as TableNode);
                    }
                }
                else
                {// Clear View Information

                    // Aborting the column and query workers before clearing keeps a still-running
                    // load from refilling the grids after this reset.
                    ThreadTerminate(tableColumnsThread);
                    ThreadTerminate(tableQueryDataThread);

                    labelTableColumnsLoad.Visible = false;
                    labelQueryDataLoad.Visible = false;

                    tableValueView.Rows.Clear();
                    tableQueryDataView.Rows.Clear();
                    // The query grid's columns are built per result set, so they are removed along
                    // with the rows.
                    tableQueryDataView.Columns.Clear();
                }
            }

        }

        /// <summary>
        ///  按照当前选中的元数据节点状态调整操作按钮功能
        /// </summary>
        /// <param name="selectedNode">选中节点</param>
        private void ControlEnablebyMetadataCurNode(TreeNode selectedNode)
        {
            // Enables the button for table and schema nodes, the two node kinds from which
            // CreateTableOrViewBt_Click can take a catalog and schema. Catalog nodes and untagged
            // nodes disable it.
            if (selectedNode.Tag is TableNode) // metadata's table or view
            {
                createTableBts.Enabled = true;
            }
            else if (selectedNode.Tag is SchemaNode) // udvs
            {
                createTableBts.Enabled = true;
            }
            else
            {
                createTableBts.Enabled = false;
            }

        }

        /// <summary>
        /// 加载表列数据
        /// </summary>
        /// <param name="selectedTable">所选表</param>
        private void tableViewSelected(TableNode selectedTable)
        {
            // Both status labels are hidden and the grid emptied first, so nothing from the
            // previously selected table stays visible while the new one loads.
            labelTableColumnsLoad.Visible = false;
            labelTableColumnsLoadFailed.Visible = false;

            tableValueView.Rows.Clear();


            if ((selectedTable != null) && (columnsLoadHandler != null))
            {
                // Only one column worker runs at a time: the previous one is aborted before a new
                // one is started or the grid is filled directly.
                ThreadTerminate(tableColumnsThread);

                // When s() is null the columns are fetched on a worker thread. Otherwise the value
                // of s() is handed straight to FillTableColumnsView_ without calling the handler.
                if (selectedTable.s() == null)
                {
                    // The failure message is formatted here on the UI thread with the table's y()
                    // value, so the worker only has to toggle the label's visibility.
                    labelTableColumnsLoadFailed.Text = string.Format(GetResMngr().GetString(tableColumnsLoadFailed), selectedTable.y());

                    tableColumnsThread = new Thread(InvokeGetTableColumns_);
                    tableColumnsThread.Start(selectedTable);
                }
                else
                {
                    try
                    {
                        // Called on the UI thread, Invoke runs the fill synchronously. Any
                        // exception thrown by the fill, such as an invalid cast, surfaces here and
                        // is discarded.
                        Invoke(new EventHandler(FillTableColumnsView_), new object[] { selectedTable.s() });
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 按照所选表对象生成对应的数据查询语句，并填入查询语句输入框
        /// </summary>
        /// <param name="selectedUdv"></param>
        private void tableViewQuerySelected(TableNode selectedUdv)
        {
            // Each selection made while the query tab is active starts a fresh worker to produce
            // query text, aborting one that is still running.
            if (selectedUdv != null)
            {
                ThreadTerminate(udvsQueryThread);
                udvsQueryThread = new Thread(InvokeGetQueryText_);
                udvsQueryThread.Start(selectedUdv);

            }
        }

        /// <summary>
        /// Runs on the worker thread, so the DDL handler is called off the UI thread. Its string is
        /// passed back through Invoke to set the query box text; a null string leaves the box
        /// empty.
        /// </summary>
        private void InvokeGetQueryText_(object argument)
        {
            TableNode selectedTable = argument as TableNode;

            if ((argument != null) && (ddlHandler != null))
            {
                string queryText = ddlHandler.Invoke(selectedTable);
                try
                {
                    Invoke(new EventHandler(MetaDataTxtBoxSetText_), new object[] { queryText });
                }
                catch { }
            }
        }

        /// <summary>
        /// 终止线程
        /// </summary>
        /// <param name="thread">需要操作的线程</param>
        private void ThreadTerminate(Thread thread)
        {
            // Aborting raises ThreadAbortException in the worker, and the column workers do not
            // treat that as a failure. Exceptions thrown by Abort itself are discarded here.
            if ((thread != null) && (thread.IsAlive))
            {
                try
                {
                    thread.Abort();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Runs on a worker thread. It shows the loading label, passes a LoadRequest wrapping the
        /// table to the columns handler, and counts the load as failed when N() is non-empty or K()
        /// has no items. On success K(list) is called on the table node. In every case the finally
        /// block hides the loading label and shows the failure label when needed. The grid is
        /// filled only when s() is non-null afterwards.
        /// </summary>
        private void InvokeGetTableColumns_(object selectedTable) // Get Sub Cols
        {
            TableNode derivedMetadata = (TableNode)selectedTable;

            if (derivedMetadata.s() == null)
            { // Not Select Self
                bool refreshFailed = false;
                try
                {
                    // Invoke blocks the worker until the UI thread has run the setter. If the
                    // control's handle no longer exists, the exception is swallowed and the load
                    // still proceeds.
                    Invoke(new VisibilitySetter(SetControlVisible), labelTableColumnsLoad, true);
                }
                catch { }


                try
                {
                    LoadRequest<TableNode, ColumnInfo2> iMChangeProperty = new LoadRequest<TableNode, ColumnInfo2>(derivedMetadata);
                    columnsLoadHandler.Invoke(iMChangeProperty);
                    if ((!string.IsNullOrEmpty(iMChangeProperty.N())) || (iMChangeProperty.K().Count == 0))
                    {
                        refreshFailed = true;
                        // The return skips the fill step below, but the finally block still runs,
                        // so the loading label is hidden and the failure label shown. Example: a
                        // handler that returns zero columns with an empty N() ends here with
                        // refreshFailed true.
                        return;
                    }

                    derivedMetadata.K(iMChangeProperty.K());
                }
                catch (Exception ex)
                {
                    // An abort is not reported as a failure because a newer selection replaced
                    // this load. The runtime rethrows ThreadAbortException after this catch and
                    // the finally, so the fill step is skipped.
                    refreshFailed = !(ex is ThreadAbortException);
                }
                finally
                {
                    try
                    {
                        Invoke(new VisibilitySetter(SetControlVisible), labelTableColumnsLoad, false);
                    }
                    catch { }

                    if (refreshFailed)
                    {
                        try
                        {
                            Invoke(new VisibilitySetter(SetControlVisible), labelTableColumnsLoadFailed, true);
                        }
                        catch { }
                    }
                }
            }

            if (derivedMetadata.s() != null)
            {
                try
                {

                    Invoke(new EventHandler(FillTableColumnsView_), new object[] { derivedMetadata.s() });
                }
                catch { }
            }
        }

        /// <summary>
        /// These three helpers match the VisibilitySetter, TextSetter and TextGetter delegates, so
        /// worker threads can read and change controls by passing them to Invoke.
        /// </summary>
        private void SetControlVisible(Control control, bool visible)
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

        /// <summary>
        /// 设置表参数的列表加载显示
        /// </summary>
        /// <param name="argument">加载列</param>
        /// <param name="argumentEvent">事件参数</param>
        private void FillTableColumnsView_(object argument, EventArgs argumentEvent)
        {
            // Runs on the UI thread through Invoke, and the argument must be an
            // IList<ColumnInfo2>. Each column becomes one row, and cells are addressed by each
            // grid column's Index, so reordering the designer columns does not misplace values.
            lock (tableValueView)
            {
                tableValueView.Rows.Clear();
                var colsInfo = ((IList<ColumnInfo2>)argument);
                foreach (ColumnInfo2 colInfo in colsInfo)
                {
                    int rowIndex = tableValueView.Rows.Add();
                    DataGridViewRow row = tableValueView.Rows[rowIndex];
                    row.Cells[tableNameColumn.Index].Value = colInfo.g();
                    row.Cells[tableTypeColumn.Index].Value = colInfo.O();
                    row.Cells[tableSizeColumn.Index].Value = colInfo.y();
                    row.Cells[tableKeyColumn.Index].Value = colInfo.E();
                    row.Cells[tableReadonlyColumn.Index].Value = colInfo.a();
                    row.Cells[tableDescColumn.Index].Value = colInfo.R();
                }
            }
        }

        /// <summary>
        ///  设置表查询参数的列表加载显示
        /// </summary>
        /// <param name="argument">加载列</param>
        /// <param name="argumentEvent">事件参数</param>
        private void FillTableQueryDataView_(object argument, EventArgs argumentEvent)
        {
            //填充查询数据视图
            lock (tableQueryDataView)
            {
                // Both rows and columns are rebuilt on every call, so a query with a different
                // column set never inherits the previous layout.
                tableQueryDataView.Rows.Clear();
                tableQueryDataView.Columns.Clear();

                // One grid column is created per entry in s(), with its header taken from g(). An
                // O() value exactly equal to "binary" (case-sensitive) replaces that header with
                // "Byte Array".
                QueryResult queryData = (QueryResult)argument;

                //初始化列名
                for (int i = 0; i < queryData.s().Count; i++)
                {
                    DataGridViewTextBoxColumn textboxColumn = new DataGridViewTextBoxColumn();
                    textboxColumn.HeaderText = queryData.s()[i].g();
                    //binary类型特殊处理
                    if (queryData.s()[i].O() == "binary")
                    {
                        textboxColumn.HeaderText = "Byte Array";
                    }
                    tableQueryDataView.Columns.Add(textboxColumn);
                }
                //加载列表数据
                for (int j = 0; j < queryData.N().Count; j++)
                {
                    tableQueryDataView.Rows.Add(queryData.N()[j].b());
                }

            }

        }

        /// <summary>
        /// Works only for schema and table nodes: the catalog and schema come from the schema
        /// node's g() and D(), or from the table node's U() and R(). A new SchemaNode built from
        /// those two values is wrapped in a CreateRequest and passed to the handler synchronously
        /// on the UI thread. The tree cache is cleared and reloaded only when D() is non-null and
        /// D().E() is true.
        /// </summary>
        private void CreateTableOrViewBt_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = tableView.SelectedNode;
            if (selectedNode != null)
            {
                string catalog;
                string schema;
                if (selectedNode.Tag is SchemaNode) // udvs
                {
                    SchemaNode udv = selectedNode.Tag as SchemaNode;
                    catalog = udv.g();
                    schema = udv.D();
                }
                else if (selectedNode.Tag is TableNode)
                {
                    TableNode metaTable = selectedNode.Tag as TableNode;
                    catalog = metaTable.U();
                    schema = metaTable.R();
                }
                else
                {
                    return;
                }

                // With no create-table handler the click has no effect, even though the button may
                // be enabled.
                if (createTableHandler != null)
                {
                    SchemaNode udvInfo = new SchemaNode(catalog, schema);
                    CreateRequest<SchemaNode, CreationResult> Si_Table = new CreateRequest<SchemaNode, CreationResult>(udvInfo);
                    createTableHandler.Invoke(Si_Table);

                    if ((Si_Table.D() != null) && (Si_Table.D().E()))
                    {
                        tpTable.Tag = null;

                        InitTablePage();
                    }
                }
            }
        }

        /// <summary>
        /// Finds or creates a node for one level of the tree. It scans only the roots, or only the
        /// parent's direct children, comparing each ContainerNode's pd() with item
        /// case-insensitively in the current culture. Example: adding "Sales" and later "SALES"
        /// under the same parent reuses the first node, whose text keeps the first spelling. A
        /// missing root becomes a CatalogNode; a missing child becomes a SchemaNode that takes the
        /// parent's pd() as its catalog.
        /// </summary>
        private TreeNode GetTableNode(TreeNode parent, string item) // Get Metadata Node Method
        {
            TreeNodeCollection tableNodes = parent == null ? tableView.Nodes : parent.Nodes;

            foreach (TreeNode tableNode in tableNodes)
            {
                // Nodes tagged with anything other than a ContainerNode, such as table nodes
                // placed at the root, are skipped in the match.
                ContainerNode tableItem = tableNode.Tag as ContainerNode;
                if (tableItem != null)
                {
                    if (string.Equals(tableItem.pd(), item, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return tableNode;
                    }
                }
            }

            TreeNode node;
            if (parent == null)
            {
                node = tableView.Nodes.Add(item);
            }
            else
            {
                node = parent.Nodes.Add(item);
            }

            if (parent == null)
            {
                node.Tag = new CatalogNode(item);
                node.SelectedImageIndex = node.ImageIndex = (int)MetadataImage.Catalog;
            }
            else
            {
                node.Tag = new SchemaNode(((ContainerNode)parent.Tag).pd(), item);
                node.SelectedImageIndex = node.ImageIndex = (int)MetadataImage.Schema;
            }

            return node;
        }

        /// <summary>
        /// The refresh button drops the cached marker first, since InitTablePage does nothing while
        /// tpTable.Tag is set.
        /// </summary>
        private void MetadataCreateMenuItem_Click(object sender, EventArgs e)
        {
            tpTable.Tag = null;
            InitTablePage();
        }

        /// <summary>
        /// Wired to outBtDrop; it clears the view tab's cached marker and reloads the view list.
        /// </summary>
        private void OutBtCreateMenuItem_Click(object sender, EventArgs e)
        {
            tpUdv.Tag = null;
            InitUdvPage();
        }

        /// <summary>
        /// Rebuilds the table tab from scratch. It applies CanDefineTable, disables the create
        /// button until a node is selected, and clears the tree, the column grid and every status
        /// label. It then starts a metadata worker when a tables handler exists. It is called only
        /// through InitTablePage, so that caller decides whether a reload is due.
        /// </summary>
        private void classParamEParam()
        {
            createTableBts.Visible = displayOptions.CanDefineTable;
            createTableBtsMu.Visible = displayOptions.CanDefineTable;
            createTableBts.Enabled = false;
            tableValueView.Rows.Clear();

            tableView.Nodes.Clear();
            labelTableColumnsLoad.Visible = false;
            labelTableColumnsLoadFailed.Visible = false;
            labelQueryDataLoad.Visible = false;
            labelQueryDataLoadFailed.Visible = false;
            labelMetadataLoad.Visible = false;
            labelMetadataLGF.Visible = false;

            // The button panel starts hidden and is only ever shown here, so once CanDefineTable
            // has been true the panel stays visible for the life of the control.
            if (displayOptions.CanDefineTable)
            {
                tabMetadataBarFrame.Visible = true;
            }

            if (tablesLoadHandler != null)
            {
                tableView.Nodes.Clear();
                // Any earlier metadata worker is aborted before a new one starts, so two tree
                // loads never run together.
                DisposeMetadataThread();
                renewMetadataThread = new Thread(RenewMetadata_);
                renewMetadataThread.Start();
            }
        }

        /// <summary>
        /// Runs on a worker thread. A LoadRequest with a null parent is passed to the tables
        /// handler, and the result list is marshalled to GenerateMetaDataTree_. Handler exceptions
        /// are discarded, leaving the list empty. An empty list, whether from a failure or from
        /// having no tables, shows the failure label instead of a tree.
        /// </summary>
        private void RenewMetadata_()
        {
            List<TableNode> metadataReturns = new List<TableNode>();

            try
            {
                Invoke(new VisibilitySetter(SetControlVisible), labelMetadataLoad, true);
            }
            catch { }

            try
            {

                LoadRequest<SchemaNode, TableNode> iM = new LoadRequest<SchemaNode, TableNode>(null);
                tablesLoadHandler.Invoke(iM);
                // The cast through object compiles whatever K() is declared to return. At run time
                // anything that is not a List<TableNode> throws InvalidCastException, which the
                // empty catch absorbs, so the failure label appears.
                metadataReturns = (List<TableNode>)(object)iM.K();
            }
            catch { }
            finally
            {
                try
                {
                    Invoke(new VisibilitySetter(SetControlVisible), labelMetadataLoad, false);
                }
                catch { }
            }

            if (metadataReturns.Count > 0)
            {

                try
                {
                    // Control.Invoke calls an EventHandler with a single argument as sender and
                    // EventArgs.Empty, so the list reaches GenerateMetaDataTree_ as its first
                    // parameter.
                    Invoke(new EventHandler(GenerateMetaDataTree_), metadataReturns);
                }
                catch { }

            }
            else
            {

                try
                {
                    Invoke(new VisibilitySetter(SetControlVisible), labelMetadataLGF, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Places each loaded entry in the tree under its catalog and schema. With both U() and R()
        /// set, the entry goes under a schema node inside a catalog node; with only U(), directly
        /// under the catalog; otherwise at the root, keeping R() in the new TableNode. Example:
        /// entries ("Main", "dbo", "Orders") and ("MAIN", "dbo", "V1") share one catalog node
        /// "Main" and one schema node "dbo". An F() of exactly "TABLE" gets the table icon;
        /// anything else gets the view icon.
        /// </summary>
        private void GenerateMetaDataTree_(object argument, EventArgs argumentEvent)
        {
            lock (tableView)
            {
                var tableMetadataList = ((IList<TableNode>)argument);

                foreach (TableNode metadataMembers in tableMetadataList)
                {
                    if ((metadataMembers.U() != null) && (metadataMembers.R() != null))
                    {
                        TreeNode catalogNode = GetTableNode(null, metadataMembers.U());
                        TreeNode schemaNode = GetTableNode(catalogNode, metadataMembers.R());
                        TreeNode tableNode = schemaNode.Nodes.Add(metadataMembers.y());
                        if (string.Equals(metadataMembers.F(), "TABLE"))
                        {
                            tableNode.ImageIndex = (int)MetadataImage.Table;
                            tableNode.SelectedImageIndex = (int)MetadataImage.Table;
                        }
                        else
                        {
                            tableNode.ImageIndex = (int)MetadataImage.View;
                            tableNode.SelectedImageIndex = (int)MetadataImage.View;
                        }
                        // The stored TableNode takes its catalog and schema from the container
                        // nodes' pd(), not from the entry, so differently cased names collapse to
                        // the spelling of the first entry seen.
                        tableNode.Tag = new TableNode(((ContainerNode)catalogNode.Tag).pd(), ((ContainerNode)schemaNode.Tag).pd(), metadataMembers.y(), metadataMembers.F());
                    }
                    else if ((metadataMembers.U() != null) && (metadataMembers.R() == null))
                    {
                        TreeNode catalogNode = GetTableNode(null, metadataMembers.U());

                        TreeNode tableNode = catalogNode.Nodes.Add(metadataMembers.y());
                        if (string.Equals(metadataMembers.F(), "TABLE"))
                        {
                            tableNode.ImageIndex = (int)MetadataImage.Table;
                            tableNode.SelectedImageIndex = (int)MetadataImage.Table;
                        }
                        else
                        {
                            tableNode.ImageIndex = (int)MetadataImage.View;
                            tableNode.SelectedImageIndex = (int)MetadataImage.View;
                        }
                        tableNode.Tag = new TableNode(((ContainerNode)catalogNode.Tag).pd(), null, metadataMembers.y(), metadataMembers.F());
                    }
                    else
                    {
                        TreeNode tableNode = tableView.Nodes.Add(metadataMembers.y());

                        if (string.Equals(metadataMembers.F(), "TABLE"))
                        {
                            tableNode.ImageIndex = (int)MetadataImage.Table;
                            tableNode.SelectedImageIndex = (int)MetadataImage.Table;
                        }
                        else
                        {
                            tableNode.ImageIndex = (int)MetadataImage.View;
                            tableNode.SelectedImageIndex = (int)MetadataImage.View;
                        }
                        tableNode.Tag = new TableNode(null, metadataMembers.R(), metadataMembers.y(), metadataMembers.F());
                    }
                }
            }

            // Expanding and selecting the first root raises AfterSelect, which sets the create
            // button state and, for a table node, starts loading its columns.
            if (tableView.Nodes.Count > 0)
            {
                tableView.ExpandAll();
                tableView.SelectedNode = tableView.Nodes[0];
                tableView.Focus();
                tableView.Select();
            }
        }

        /// <summary>
        /// Works like ThreadTerminate but always targets the metadata worker field.
        /// </summary>
        private void DisposeMetadataThread()
        {
            if ((renewMetadataThread != null) && (renewMetadataThread.IsAlive))
            {
                try
                {
                    renewMetadataThread.Abort();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// A right-click does not change a TreeView's selection by itself, so setting SelectedNode
        /// here makes the context menu act on the clicked node. When the node changes this also
        /// raises AfterSelect, so the table load can be requested twice; the second request aborts
        /// the first worker and starts a new one.
        /// </summary>
        private void MetadataTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) // Selected Node
        {
            tableView.SelectedNode = e.Node;
            InitQueryDataPage();
            tableView.Focus();
        }

        /// <summary>
        /// Sets the menu item's state from the selected node: table and schema nodes enable it, and
        /// anything else disables it. For schema and other nodes the toolbar button is set to
        /// match; for a table node the button is left as it was.
        /// </summary>
        private void ContextMenuStrip__Opening(object sender, System.ComponentModel.CancelEventArgs e) // Right Menu 
        {
            TreeNode selectedNode = tableView.SelectedNode;
            if (selectedNode != null)
            {
                if (selectedNode.Tag is TableNode) // metadata's table or view
                {
                    createTableBtsMu.Enabled = true;
                }
                else if (selectedNode.Tag is SchemaNode) // udvs
                {
                    createTableBtsMu.Enabled = true;
                    createTableBts.Enabled = true;
                }
                else
                {
                    createTableBtsMu.Enabled = false;
                    createTableBts.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the view tab. It applies CanDefineView and empties the list, grid and labels,
        /// then calls the views handler synchronously on the UI thread. It adds one list item per
        /// returned ViewInfo, showing its y() with the view icon and keeping the ViewInfo in the
        /// item's Tag for later column loads.
        /// </summary>
        private void classParamEFunction()
        {
            outBtNew.Visible = displayOptions.CanDefineView;

            outBtViewList.Items.Clear();
            tableUDVDataGrid.Rows.Clear();
            labelUdvColumnsLoadFailed.Visible = false;
            labelUdvColumnsLoad.Visible = false;

            if (displayOptions.CanDefineView)
            {
                tableBarFrame.Visible = true;
            }

            if (viewsLoadHandler != null)
            {
                outBtViewList.Items.Clear();
                LoadRequest<ContainerNode, ViewInfo> iMChangeProperty = new LoadRequest<ContainerNode, ViewInfo>(null);
                viewsLoadHandler.Invoke(iMChangeProperty);
                foreach (ViewInfo udv in iMChangeProperty.K())
                {
                    ListViewItem viewItem = outBtViewList.Items.Add(udv.y(), (int)MetadataImage.View);
                    viewItem.Tag = udv;
                }

            }
        }

        /// <summary>
        /// Runs on every selection change, including when the selection is cleared; with no
        /// selected item it does nothing and leaves the previous columns shown. Otherwise it
        /// follows the pattern of tableViewSelected: abort the previous worker, then fetch on a new
        /// thread when F() is null, or fill directly from F().
        /// </summary>
        private void OutBtViewList_SelectedIndexChanged(object sender, EventArgs e) // Implement One Model A Method
        {
            if (outBtViewList.SelectedItems.Count > 0)
            {
                labelUdvColumnsLoad.Visible = false;
                labelUdvColumnsLoadFailed.Visible = false;
                tableUDVDataGrid.Rows.Clear();

                ListViewItem viewItem = outBtViewList.SelectedItems[0];
                ViewInfo udv = viewItem.Tag as ViewInfo;
                if ((udv != null) && (viewColumnsLoadHandler != null))
                {
                    DisposeOutBtViewListThreand();
                    if (udv.F() == null)
                    {
                        // The failure message uses the view's y() and is prepared on the UI thread
                        // before the worker starts.
                        labelUdvColumnsLoadFailed.Text = string.Format(GetResMngr().GetString(udvColumnsLoadFailed), udv.y());

                        outBtViewListThread = new Thread(InvokeGetUDVColumnsIO);
                        outBtViewListThread.Start(udv);
                    }
                    else
                    {
                        try
                        {
                            Invoke(new EventHandler(FillUdvColumnsView_), new object[] { udv.F() });
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// View-column counterpart of InvokeGetTableColumns_, with the same label handling and
        /// abort handling. The result is stored with U(list) on the ViewInfo, and the grid is
        /// filled from F().
        /// </summary>
        private void InvokeGetUDVColumnsIO(object argument)
        {
            var udv = (ViewInfo)argument;

            if (udv.F() == null)
            { // Not Select Self
                bool refreshFailed = false;
                try
                {
                    Invoke(new VisibilitySetter(SetControlVisible), labelUdvColumnsLoad, true);
                }
                catch { }


                try
                {
                    LoadRequest<ViewInfo, ColumnInfo2> iMChangeProperty = new LoadRequest<ViewInfo, ColumnInfo2>(udv);
                    viewColumnsLoadHandler.Invoke(iMChangeProperty);

                    if ((!string.IsNullOrEmpty(iMChangeProperty.N())) || (iMChangeProperty.K().Count == 0))
                    {
                        refreshFailed = true;
                        // As in the table worker, returning here still runs the finally block, so
                        // the failure label appears while the grid stays empty.
                        return;
                    }

                    udv.U(iMChangeProperty.K());
                }
                catch (Exception ex)
                {
                    refreshFailed = !(ex is ThreadAbortException);
                }
                finally
                {
                    try
                    {
                        Invoke(new VisibilitySetter(SetControlVisible), labelUdvColumnsLoad, false);
                    }
                    catch { }

                    if (refreshFailed)
                    {
                        try
                        {
                            Invoke(new VisibilitySetter(SetControlVisible), labelUdvColumnsLoadFailed, true);
                        }
                        catch { }
                    }
                }
            }

            if (udv.F() != null)
            {
                try
                {
                    Invoke(new EventHandler(FillUdvColumnsView_), new object[] { udv.F() });
                }
                catch { }
            }
        }

        /// <summary>
        /// Same per-row fill as FillTableColumnsView_, writing into the view grid's own columns by
        /// Index.
        /// </summary>
        private void FillUdvColumnsView_(object argument, EventArgs argumentEvent)
        {
            lock (tableUDVDataGrid)
            {
                tableUDVDataGrid.Rows.Clear();
                foreach (ColumnInfo2 colInfo in ((IList<ColumnInfo2>)argument))
                {
                    var rowIndex = tableUDVDataGrid.Rows.Add();
                    DataGridViewRow row = tableUDVDataGrid.Rows[rowIndex];
                    row.Cells[viewNameColunm.Index].Value = colInfo.g();
                    row.Cells[viewTypeColumn.Index].Value = colInfo.O();
                    row.Cells[viewSizeColumn.Index].Value = colInfo.y();
                    row.Cells[viewKeyColumn.Index].Value = colInfo.E();
                    row.Cells[viewReadonlyColumn.Index].Value = colInfo.a();
                    row.Cells[viewDescColumn.Index].Value = colInfo.R();
                }
            }
        }

        /// <summary>
        /// Works like ThreadTerminate but targets the view column worker field.
        /// </summary>
        private void DisposeOutBtViewListThreand()
        {
            if ((outBtViewListThread != null) && (outBtViewListThread.IsAlive))
            {
                try
                {
                    outBtViewListThread.Abort();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Passes a CreateRequest with a null container to the create-view handler synchronously.
        /// The view list reloads only when D() is non-null and D().E() is true.
        /// </summary>
        private void OutBtCreateFunc(object sender, EventArgs e) // Create UVO Func
        {
            if (createViewHandler != null)
            {
                CreateRequest<ContainerNode, CreationResult> Si_Table = new CreateRequest<ContainerNode, CreationResult>(null);
                createViewHandler.Invoke(Si_Table);
                if ((Si_Table.D() != null) && (Si_Table.D().E()))
                {
                    tpUdv.Tag = null;
                    InitUdvPage();
                }
            }
        }
        #endregion

        #region Connect AboutMetadata Object
        /// <summary>
        /// Loads the table tab at most once per cache reset; a non-null tpTable.Tag means loaded.
        /// The marker is set even when no tables handler exists or the worker later fails, so a
        /// retry needs ResetTabTags, the refresh button or a successful create. Monitor.Enter with
        /// the ref flag ensures Exit runs only when the lock was actually taken.
        /// </summary>
        private void InitTablePage()
        {
            bool isAquired = false;
            object target = tpTable;
            try
            {
                Monitor.Enter(target, ref isAquired);
                if (tpTable.Tag == null)
                {
                    classParamEParam();
                    tpTable.Tag = "Cached";
                }
            }
            finally
            {
                if (isAquired)
                    Monitor.Exit(target);
            }
        }

        /// <summary>
        /// Same once-per-reset guard for the view tab, keyed on tpUdv.Tag; here the list is loaded
        /// synchronously inside the lock.
        /// </summary>
        private void InitUdvPage()
        {
            bool isAquired = false;
            object target = tpUdv;
            try
            {
                Monitor.Enter(target, ref isAquired);
                if (tpUdv.Tag == null)
                {
                    classParamEFunction();
                    tpUdv.Tag = "Cached";
                }
            }
            finally
            {
                if (isAquired)
                    Monitor.Exit(target);
            }
        }
        #endregion

        /// <summary>
        /// Clears the previous result and status first. It then starts a query worker only when
        /// ConvertUtil.aE returns false for the query text, aborting any earlier query worker
        /// before it does.
        /// </summary>
        private void fetchData_Click(object sender, EventArgs e)
        {
            labelQueryDataLoad.Visible = false;
            this.labelQueryDataLoadFailed.Visible = false;
            tableQueryDataView.Rows.Clear();
            tableQueryDataView.Columns.Clear();
            bool checkSQL = ConvertUtil.aE(tableQueryDataUrl.Text);
            if (!checkSQL)
            {
                ThreadTerminate(tableQueryDataThread);
                tableQueryDataThread = new Thread(InvokeAboutGridView_);
                tableQueryDataThread.Start(tableQueryDataUrl.Text);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The row limit is read from rowStepPicker through Invoke,
        /// because control properties must be read on the UI thread, and is converted by
        /// ConvertUtil.KQ with 100 as its second argument. A QueryResult carrying the SQL and the
        /// limit is wrapped in a LoadRequest and passed to the query handler on this thread.
        /// </summary>
        private void InvokeAboutGridView_(object argument)
        {
            string sqlRequest = argument.ToString();
            string fetchText = null;
            try
            {
                // If the read fails, fetchText stays null and ConvertUtil.KQ alone decides the
                // limit.
                fetchText = (string)Invoke(new TextGetter(GetControlText), rowStepPicker);
            }
            catch { }
            int fetchtRows = ConvertUtil.KQ(fetchText, 100);

            QueryResult tableData;
            LoadRequest<QueryResult, QueryStatus> iMChangeProperty;

            if (!(ConvertUtil.aE(sqlRequest)) && (queryHandler != null))
            {
                try
                {
                    Invoke(new VisibilitySetter(SetControlVisible), labelQueryDataLoad, true);
                }
                catch { }

                tableData = new QueryResult(sqlRequest, fetchtRows);
                iMChangeProperty = new LoadRequest<QueryResult, QueryStatus>(tableData);
                queryHandler.Invoke(iMChangeProperty);

                try
                {
                    Invoke(new VisibilitySetter(SetControlVisible), labelQueryDataLoad, false);
                }
                catch { }

                // When ConvertUtil.aE returns false for N(), the failure label receives the
                // formatted text before it is made visible. Otherwise x(K()) is called on the
                // QueryResult, and that object is marshalled to FillTableQueryDataView_.
                if (!(ConvertUtil.aE(iMChangeProperty.N())))
                {
                    try
                    {
                        Invoke(new TextSetter(SetControlText), labelQueryDataLoadFailed, string.Format(GetResMngr().GetString(tableQueryDataLoadFailed), iMChangeProperty.N()));
                    }
                    catch { }
                    try
                    {
                        Invoke(new VisibilitySetter(SetControlVisible), labelQueryDataLoadFailed, true);
                    }
                    catch { }
                }
                else
                {
                    tableData.x(iMChangeProperty.K());
                    try
                    {
                        Invoke(new EventHandler(FillTableQueryDataView_), tableData);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread via Invoke from InvokeGetQueryText_. An argument that is not a
        /// string sets the text to null, which a TextBox shows as empty.
        /// </summary>
        private void MetaDataTxtBoxSetText_(object argument, EventArgs argumentEvent)
        {
            bool isAquired = false;
            TextBox target = tableQueryDataUrl;
            try
            {
                Monitor.Enter(target, ref isAquired);
                tableQueryDataUrl.Text = argument as string;
            }
            finally
            {
                if (isAquired)
                    Monitor.Exit(target);
            }
        }

        #region InitializeControl

        /// <summary>
        /// Builds every control and the layout. tpUdv is created but not added to the tab control
        /// here; OnLoad adds it. The images are added in the order that the MetadataImage values
        /// and the button image indexes 4 to 7 expect. Every caption comes from the resource keys
        /// declared below, looked up through GetResMngr.
        /// </summary>
        private void InitializeComponent() // Render Layout Of The View - MetaData UVO ControlJoinParent
        {
            components = new System.ComponentModel.Container();
            tabControl_ = new System.Windows.Forms.TabControl();
            tpTable = new System.Windows.Forms.TabPage();
            tableFrame = new System.Windows.Forms.SplitContainer();
            tpDataView = new System.Windows.Forms.TabControl();
            valueView = new System.Windows.Forms.TabPage();
            queryDataView = new System.Windows.Forms.TabPage();
            tabMetadataBarFrame = new System.Windows.Forms.Panel();
            labelMetadataLoad = new System.Windows.Forms.Label();
            labelMetadataLGF = new System.Windows.Forms.Label();
            createTableBts = new System.Windows.Forms.Button();
            metadataImageList_ = new System.Windows.Forms.ImageList(components);
            outBtExecuteSql = new System.Windows.Forms.Button();
            tableView = new System.Windows.Forms.TreeView();
            contextMenuStrip_ = new System.Windows.Forms.ContextMenuStrip(components);
            createTableBtsMu = new System.Windows.Forms.ToolStripMenuItem();
            labelTableColumnsLoad = new System.Windows.Forms.Label();
            labelTableColumnsLoadFailed = new System.Windows.Forms.Label();
            labelQueryDataLoad = new System.Windows.Forms.Label();
            this.labelQueryDataLoadFailed = new System.Windows.Forms.Label();
            tableValueView = new System.Windows.Forms.DataGridView();
            this.tableNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableReadonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            tableQueryDataView = new System.Windows.Forms.DataGridView();
            tpUdv = new System.Windows.Forms.TabPage();
            barFrameEach = new System.Windows.Forms.SplitContainer();
            tableBarFrame = new System.Windows.Forms.Panel();
            outBtNew = new System.Windows.Forms.Button();
            outBtDrop = new System.Windows.Forms.Button();
            outBtViewList = new System.Windows.Forms.ListView();
            labelUdvColumnsLoad = new System.Windows.Forms.Label();
            labelUdvColumnsLoadFailed = new System.Windows.Forms.Label();
            tableUDVDataGrid = new System.Windows.Forms.DataGridView();
            this.viewNameColunm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewReadonlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            queryDataBarFrame = new System.Windows.Forms.SplitContainer();
            fetchData = new System.Windows.Forms.Button();
            limitDataLabel = new System.Windows.Forms.Label();
            rowStepPicker = new System.Windows.Forms.ComboBox();
            tableQueryDataUrl = new System.Windows.Forms.TextBox();
            tabMetadataBarFrameLayout = new System.Windows.Forms.TableLayoutPanel();
            tableBarFrameFrame = new System.Windows.Forms.TableLayoutPanel();
            tabControl_.SuspendLayout();
            tpTable.SuspendLayout();
            tableFrame.Panel1.SuspendLayout();
            tableFrame.Panel2.SuspendLayout();
            tableFrame.SuspendLayout();
            tabMetadataBarFrame.SuspendLayout();
            contextMenuStrip_.SuspendLayout();
            tpUdv.SuspendLayout();
            barFrameEach.Panel1.SuspendLayout();
            barFrameEach.Panel2.SuspendLayout();
            barFrameEach.SuspendLayout();
            tableBarFrame.SuspendLayout();
            SuspendLayout();
            // metadataImageList_
            metadataImageList_.TransparentColor = System.Drawing.Color.Transparent;
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_catalog.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_schema.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_table.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_view.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_add_table.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_add_view.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_refresh.png"))));
            metadataImageList_.Images.Add(((Image)(GetResMngr().GetObject("odbc_dsn_bg.png"))));
            // tabControl_
            tabControl_.Controls.Add(tpTable);
            tabControl_.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl_.Location = new Point(0, 0);
            tabControl_.Name = "tabControl_";
            tabControl_.SelectedIndex = 0;
            tabControl_.Size = new Size(629, 417);
            tabControl_.TabIndex = 0;
            // tpTable
            tpTable.Controls.Add(tableFrame);
            tpTable.Location = new Point(4, 22);
            tpTable.Name = "tpTable";
            tpTable.Padding = new System.Windows.Forms.Padding(3);
            tpTable.Size = new Size(621, 391);
            tpTable.TabIndex = 0;
            tpTable.Text = GetResMngr().GetString(tabTableText);
            tpTable.UseVisualStyleBackColor = true;
            // tableFrame
            tableFrame.Dock = System.Windows.Forms.DockStyle.Fill;
            tableFrame.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            tableFrame.Location = new Point(3, 3);
            tableFrame.Name = "tableFrame";
            // valueView
            valueView.Controls.Add(labelTableColumnsLoad);
            valueView.Controls.Add(labelTableColumnsLoadFailed);
            valueView.Controls.Add(tableValueView);
            valueView.Dock = System.Windows.Forms.DockStyle.Fill;
            valueView.Margin = new System.Windows.Forms.Padding(0);
            valueView.Name = "valueView";
            valueView.TabIndex = 1;
            valueView.Text = GetResMngr().GetString(valueViewText);
            // queryDataBarFrame
            queryDataBarFrame.Dock = System.Windows.Forms.DockStyle.Fill;
            queryDataBarFrame.Location = new Point(0, 0);
            queryDataBarFrame.Name = "queryDataBarFrame";
            queryDataBarFrame.Orientation = System.Windows.Forms.Orientation.Horizontal;
            queryDataBarFrame.Size = new Size(800, 450);
            queryDataBarFrame.SplitterDistance = 80;
            queryDataBarFrame.Panel1MinSize = 80;
            queryDataBarFrame.TabIndex = 1;
            // fetchData
            fetchData.Location = new Point(0, 3);
            fetchData.Name = "fetchData";
            fetchData.Size = new Size(75, 23);
            fetchData.TabIndex = 0;
            fetchData.Text = GetResMngr().GetString(btExecuteText);
            fetchData.ForeColor = System.Drawing.Color.White;
            fetchData.UseVisualStyleBackColor = true;
            fetchData.BackgroundImage = metadataImageList_.Images[7];
            fetchData.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            fetchData.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            // limitDataLabel
            limitDataLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            limitDataLabel.Location = new Point(708, 7);
            limitDataLabel.Name = "limitDataLabel";
            limitDataLabel.Size = new Size(42, 16);
            limitDataLabel.TabIndex = 1;
            limitDataLabel.Text = GetResMngr().GetString(limitDataLabelText);
            // rowStepPicker
            rowStepPicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            rowStepPicker.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            rowStepPicker.Items.AddRange(new object[] { 100, 200, 500 });
            rowStepPicker.SelectedIndex = 0;
            rowStepPicker.FormattingEnabled = true;
            rowStepPicker.Location = new Point(749, 3);
            rowStepPicker.Name = "rowStepPicker";
            rowStepPicker.Size = new Size(50, 21);
            rowStepPicker.TabIndex = 2;
            // tableQueryDataUrl
            tableQueryDataUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            tableQueryDataUrl.Location = new Point(0, 27);
            tableQueryDataUrl.Multiline = true;
            tableQueryDataUrl.Name = "tableQueryDataUrl";
            tableQueryDataUrl.Size = new Size(800, 62);
            tableQueryDataUrl.TabIndex = 3;
            // queryDataBarFrame panels
            queryDataBarFrame.Panel1.Controls.Add(tableQueryDataUrl);
            queryDataBarFrame.Panel1.Controls.Add(rowStepPicker);
            queryDataBarFrame.Panel1.Controls.Add(limitDataLabel);
            queryDataBarFrame.Panel1.Controls.Add(fetchData);
            queryDataBarFrame.Panel1.Cursor = Cursors.Default;
            queryDataBarFrame.Panel2.Controls.Add(labelQueryDataLoad);
            queryDataBarFrame.Panel2.Controls.Add(this.labelQueryDataLoadFailed);
            queryDataBarFrame.Panel2.Controls.Add(tableQueryDataView);
            queryDataBarFrame.Panel2.Cursor = Cursors.Default;
            // queryDataView
            queryDataView.Controls.Add(queryDataBarFrame);
            queryDataView.Dock = System.Windows.Forms.DockStyle.Fill;
            queryDataView.Margin = new System.Windows.Forms.Padding(0);
            queryDataView.Name = "queryDataView";
            queryDataView.TabIndex = 2;
            queryDataView.Text = GetResMngr().GetString(queryDataViewText);
            // tpDataView
            tpDataView.Controls.Add(valueView);
            tpDataView.Controls.Add(queryDataView);
            tpDataView.Dock = System.Windows.Forms.DockStyle.Fill;
            tpDataView.Name = "tpDataView";
            tpDataView.SelectedIndex = 0;
            tpDataView.TabIndex = 0;
            // dataOrigin
            tableFrame.Panel1.Controls.Add(labelMetadataLoad);
            tableFrame.Panel1.Controls.Add(labelMetadataLGF);
            tableFrame.Panel1.Controls.Add(tabMetadataBarFrameLayout);
            tableFrame.Panel1MinSize = 120;
            // tableOperationResults
            tableFrame.Panel2.Controls.Add(tpDataView);
            tableFrame.Size = new Size(615, 385);
            tableFrame.SplitterDistance = 190;
            tableFrame.TabIndex = 4;
            // tabMetadataBarFrameLayout
            tabMetadataBarFrameLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            tabMetadataBarFrameLayout.RowCount = 2;
            tabMetadataBarFrameLayout.ColumnCount = 1;
            tabMetadataBarFrameLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tabMetadataBarFrameLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            tabMetadataBarFrameLayout.Controls.Add(tableView, 0, 0);
            tabMetadataBarFrameLayout.Controls.Add(tabMetadataBarFrame, 0, 1);
            // tabMetadataBarFrame
            tabMetadataBarFrame.Controls.Add(createTableBts);
            tabMetadataBarFrame.Controls.Add(outBtExecuteSql);
            tabMetadataBarFrame.Dock = System.Windows.Forms.DockStyle.Bottom;
            tabMetadataBarFrame.Location = new Point(0, 359);
            tabMetadataBarFrame.Margin = new System.Windows.Forms.Padding(0);
            tabMetadataBarFrame.Name = "tabMetadataBarFrame";
            tabMetadataBarFrame.Size = new Size(190, 26);
            tabMetadataBarFrame.Visible = false;
            tabMetadataBarFrame.TabIndex = 1;
            // labelMetadataLoad
            labelMetadataLoad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelMetadataLoad.Location = new Point(15, 147);
            labelMetadataLoad.Name = "labelMetadataLoad";
            labelMetadataLoad.Size = new Size(150, 17);
            labelMetadataLoad.TabIndex = 2;
            labelMetadataLoad.Text = GetResMngr().GetString(labelTableColumnsLoadText);
            labelMetadataLoad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelMetadataLoad.Visible = false;
            // labelMetadataLGF
            labelMetadataLGF.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelMetadataLGF.Location = new Point(10, 147);
            labelMetadataLGF.Name = "labelMetadataLGF";
            labelMetadataLGF.Size = new Size(150, 40);
            labelMetadataLGF.TabIndex = 2;
            labelMetadataLGF.Text = GetResMngr().GetString(labelTableColumnsLGF);
            labelMetadataLGF.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelMetadataLGF.Visible = false;
            // createTableBts
            createTableBts.AutoSize = true;
            createTableBts.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            createTableBts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            createTableBts.ImageIndex = 4;
            createTableBts.ImageList = metadataImageList_;
            createTableBts.Location = new Point(0, 3);
            createTableBts.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            createTableBts.Name = "createTableBts";
            createTableBts.MaximumSize = new Size(150, 24);
            createTableBts.TabIndex = 0;
            createTableBts.Text = GetResMngr().GetString(createTableBtsText);
            createTableBts.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            createTableBts.UseVisualStyleBackColor = true;
            createTableBts.Visible = false;
            // outBtExecuteSql
            outBtExecuteSql.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            outBtExecuteSql.ImageIndex = 6;
            outBtExecuteSql.ImageList = metadataImageList_;
            outBtExecuteSql.Location = new Point(166, 3);
            outBtExecuteSql.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            outBtExecuteSql.Name = "outBtExecuteSql";
            outBtExecuteSql.Size = new Size(24, 24);
            outBtExecuteSql.TabIndex = 1;
            outBtExecuteSql.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            outBtExecuteSql.UseVisualStyleBackColor = true;
            outBtExecuteSql.Visible = false;
            // tableView
            tableView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            tableView.ContextMenuStrip = contextMenuStrip_;
            tableView.HideSelection = false;
            tableView.ImageIndex = 0;
            tableView.ImageList = metadataImageList_;
            tableView.Location = new Point(0, 0);
            tableView.Margin = new System.Windows.Forms.Padding(0);
            tableView.Name = "tableView";
            tableView.SelectedImageIndex = 0;
            tableView.ShowLines = false;
            tableView.Size = new Size(190, 359);
            tableView.TabIndex = 0;
            // contextMenuStrip_
            contextMenuStrip_.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { createTableBtsMu });
            contextMenuStrip_.Name = "contextMenuStrip_";
            contextMenuStrip_.Size = new Size(166, 26);
            // createTableBtsMu
            createTableBtsMu.Name = "menuBtCreateTable";
            createTableBtsMu.Size = new Size(165, 22);
            createTableBtsMu.Text = GetResMngr().GetString(createTableBtsText);
            createTableBtsMu.Visible = false;
            // labelTableColumnsLoad
            labelTableColumnsLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelTableColumnsLoad.Location = new Point(30, 30);
            labelTableColumnsLoad.Name = "labelTableColumnsLoad";
            labelTableColumnsLoad.Size = new Size(150, 17);
            labelTableColumnsLoad.TabIndex = 1;
            labelTableColumnsLoad.Text = GetResMngr().GetString(columnLoadinginfoText);
            labelTableColumnsLoad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelTableColumnsLoad.BackColor = System.Drawing.SystemColors.Window;
            labelTableColumnsLoad.Visible = false;
            // labelTableColumnsLoadFailed
            labelTableColumnsLoadFailed.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelTableColumnsLoadFailed.Location = new Point(30, 30);
            labelTableColumnsLoadFailed.Name = "labelTableColumnsLoadFailed";
            labelTableColumnsLoadFailed.Size = new Size(150, 25);
            labelTableColumnsLoadFailed.TabIndex = 1;
            labelTableColumnsLoadFailed.Text = "";
            labelTableColumnsLoadFailed.BackColor = System.Drawing.SystemColors.Window;
            labelTableColumnsLoadFailed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelTableColumnsLoadFailed.Visible = false;
            // labelQueryDataLoad
            labelQueryDataLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelQueryDataLoad.Location = new Point(30, 30);
            labelQueryDataLoad.Name = "lbLoadingTableColumns";
            labelQueryDataLoad.Size = new Size(150, 17);
            labelQueryDataLoad.TabIndex = 1;
            labelQueryDataLoad.Text = GetResMngr().GetString(labelQueryDataLoadText);
            labelQueryDataLoad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelQueryDataLoad.BackColor = System.Drawing.SystemColors.Window;
            labelQueryDataLoad.Visible = false;
            // labelQueryDataLoadFailed
            this.labelQueryDataLoadFailed.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelQueryDataLoadFailed.Location = new Point(30, 30);
            this.labelQueryDataLoadFailed.Name = "labelQueryDataLoadFailed";
            this.labelQueryDataLoadFailed.Size = new Size(150, 25);
            this.labelQueryDataLoadFailed.TabIndex = 1;
            this.labelQueryDataLoadFailed.Text = "";
            this.labelQueryDataLoadFailed.BackColor = System.Drawing.SystemColors.Window;
            this.labelQueryDataLoadFailed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelQueryDataLoadFailed.Visible = false;
            // tableValueView
            tableValueView.AllowUserToAddRows = false;
            tableValueView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            tableValueView.BackgroundColor = System.Drawing.SystemColors.Window;
            tableValueView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tableValueView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            tableValueView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            tableValueView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.tableNameColumn, this.tableTypeColumn, this.tableSizeColumn, this.tableKeyColumn, this.tableReadonlyColumn, this.tableDescColumn });
            tableValueView.Dock = System.Windows.Forms.DockStyle.Fill;
            tableValueView.GridColor = System.Drawing.SystemColors.Control;
            tableValueView.Location = new Point(0, 0);
            tableValueView.MultiSelect = false;
            tableValueView.Name = "tableValueView";
            tableValueView.ReadOnly = true;
            tableValueView.RowHeadersVisible = false;
            tableValueView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            tableValueView.Size = new Size(421, 385);
            tableValueView.TabIndex = 0;
            // tableNameColumn
            this.tableNameColumn.HeaderText = GetResMngr().GetString(tableGridColumnNameText);
            this.tableNameColumn.Name = "tableNameColumn";
            this.tableNameColumn.ReadOnly = true;
            this.tableNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // tableTypeColumn
            this.tableTypeColumn.HeaderText = GetResMngr().GetString(tableGridColumnTypeText);
            this.tableTypeColumn.Name = "tableTypeColumn";
            this.tableTypeColumn.ReadOnly = true;
            this.tableTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableTypeColumn.Width = 65;
            // tableSizeColumn
            this.tableSizeColumn.HeaderText = GetResMngr().GetString(tableGridColumnSizeText);
            this.tableSizeColumn.Name = "tableSizeColumn";
            this.tableSizeColumn.ReadOnly = true;
            this.tableSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableSizeColumn.Width = 40;
            // tableKeyColumn
            this.tableKeyColumn.HeaderText = GetResMngr().GetString(tableGridColumnKeyText);
            this.tableKeyColumn.Name = "tableKeyColumn";
            this.tableKeyColumn.ReadOnly = true;
            this.tableKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableKeyColumn.Width = 40;
            // tableReadonlyColumn
            this.tableReadonlyColumn.HeaderText = GetResMngr().GetString(tableGridColumnReadOnlyText);
            this.tableReadonlyColumn.Name = "tableReadonlyColumn";
            this.tableReadonlyColumn.ReadOnly = true;
            this.tableReadonlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.tableReadonlyColumn.Width = 65;
            // tableDescColumn
            this.tableDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.tableDescColumn.HeaderText = GetResMngr().GetString(tableGridColumnDescText);
            this.tableDescColumn.Name = "tableDescColumn";
            this.tableDescColumn.ReadOnly = true;
            this.tableDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // tableQueryDataView
            tableQueryDataView.AllowUserToAddRows = false;
            tableQueryDataView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            tableQueryDataView.BackgroundColor = System.Drawing.SystemColors.Window;
            tableQueryDataView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tableQueryDataView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            tableQueryDataView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            tableQueryDataView.Dock = System.Windows.Forms.DockStyle.Fill;
            tableQueryDataView.GridColor = System.Drawing.SystemColors.Control;
            tableQueryDataView.Location = new Point(0, 0);
            tableQueryDataView.MultiSelect = false;
            tableQueryDataView.Name = "listTableColumns";
            tableQueryDataView.ReadOnly = true;
            tableQueryDataView.RowHeadersVisible = false;
            tableQueryDataView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            tableQueryDataView.Size = new Size(421, 385);
            tableQueryDataView.TabIndex = 0;
            // tpUdv
            tpUdv.Controls.Add(barFrameEach);
            tpUdv.Location = new Point(4, 22);
            tpUdv.Name = "tpUdv";
            tpUdv.Padding = new System.Windows.Forms.Padding(3);
            tpUdv.Size = new Size(621, 391);
            tpUdv.TabIndex = 1;
            tpUdv.Text = GetResMngr().GetString(tpUdvText);
            tpUdv.UseVisualStyleBackColor = true;
            // barFrameEach
            barFrameEach.Dock = System.Windows.Forms.DockStyle.Fill;
            barFrameEach.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            barFrameEach.Location = new Point(3, 3);
            barFrameEach.Name = "barFrameEach";
            // barFrameEach.Panel1
            barFrameEach.Panel1.Controls.Add(tableBarFrameFrame);
            barFrameEach.Panel1MinSize = 120;
            // barFrameEach.Panel2
            barFrameEach.Panel2.Controls.Add(labelUdvColumnsLoad);
            barFrameEach.Panel2.Controls.Add(labelUdvColumnsLoadFailed);
            barFrameEach.Panel2.Controls.Add(tableUDVDataGrid);
            barFrameEach.Size = new Size(615, 385);
            barFrameEach.SplitterDistance = 190;
            barFrameEach.TabIndex = 5;
            // tableBarFrameFrame
            tableBarFrameFrame.Dock = System.Windows.Forms.DockStyle.Fill;
            tableBarFrameFrame.RowCount = 2;
            tableBarFrameFrame.ColumnCount = 1;
            tableBarFrameFrame.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableBarFrameFrame.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            tableBarFrameFrame.Controls.Add(outBtViewList, 0, 0);
            tableBarFrameFrame.Controls.Add(tableBarFrame, 0, 1);
            // tableBarFrame
            tableBarFrame.Controls.Add(outBtNew);
            tableBarFrame.Controls.Add(outBtDrop);
            tableBarFrame.Dock = System.Windows.Forms.DockStyle.Bottom;
            tableBarFrame.Location = new Point(0, 359);
            tableBarFrame.Margin = new System.Windows.Forms.Padding(0);
            tableBarFrame.Name = "tableBarFrame";
            tableBarFrame.Size = new Size(190, 26);
            tableBarFrame.Visible = false;
            tableBarFrame.TabIndex = 1;
            // outBtNew
            outBtNew.AutoSize = true;
            outBtNew.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            outBtNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            outBtNew.ImageIndex = 5;
            outBtNew.ImageList = metadataImageList_;
            outBtNew.Location = new Point(0, 3);
            outBtNew.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            outBtNew.Name = "outBtNew";
            outBtNew.MaximumSize = new Size(150, 24);
            outBtNew.TabIndex = 0;
            outBtNew.Text = GetResMngr().GetString(outBtViewMu);
            outBtNew.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            outBtNew.UseVisualStyleBackColor = true;
            outBtNew.Visible = false;
            // outBtDrop
            outBtDrop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            outBtDrop.ImageIndex = 6;
            outBtDrop.ImageList = metadataImageList_;
            outBtDrop.Location = new Point(166, 3);
            outBtDrop.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            outBtDrop.Name = "outBtDrop";
            outBtDrop.Size = new Size(24, 24);
            outBtDrop.TabIndex = 1;
            outBtDrop.UseVisualStyleBackColor = true;
            outBtDrop.Visible = false;
            // outBtViewList
            outBtViewList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            outBtViewList.FullRowSelect = true;
            outBtViewList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            outBtViewList.HideSelection = false;
            outBtViewList.Location = new Point(0, 0);
            outBtViewList.Margin = new System.Windows.Forms.Padding(0);
            outBtViewList.MultiSelect = false;
            outBtViewList.Name = "outBtViewList";
            outBtViewList.Size = new Size(190, 359);
            outBtViewList.SmallImageList = metadataImageList_;
            outBtViewList.TabIndex = 0;
            outBtViewList.UseCompatibleStateImageBehavior = false;
            outBtViewList.View = System.Windows.Forms.View.List;
            // labelUdvColumnsLoad
            labelUdvColumnsLoad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelUdvColumnsLoad.Location = new Point(132, 147);
            labelUdvColumnsLoad.Name = "labelUdvColumnsLoad";
            labelUdvColumnsLoad.Size = new Size(185, 17);
            labelUdvColumnsLoad.TabIndex = 1;
            labelUdvColumnsLoad.Text = GetResMngr().GetString(labelUdvColumnsLoadText);
            labelUdvColumnsLoad.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelUdvColumnsLoad.Visible = false;
            // labelUdvColumnsLoadFailed
            labelUdvColumnsLoadFailed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            labelUdvColumnsLoadFailed.Location = new Point(132, 147);
            labelUdvColumnsLoadFailed.Name = "labelUdvColumnsLoadFailed";
            labelUdvColumnsLoadFailed.Size = new Size(185, 17);
            labelUdvColumnsLoadFailed.TabIndex = 1;
            labelUdvColumnsLoadFailed.Text = "";
            labelUdvColumnsLoadFailed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            labelUdvColumnsLoadFailed.Visible = false;
            // tableUDVDataGrid
            tableUDVDataGrid.AllowUserToAddRows = false;
            tableUDVDataGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            tableUDVDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            tableUDVDataGrid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tableUDVDataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            tableUDVDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            tableUDVDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.viewNameColunm, this.viewTypeColumn, this.viewSizeColumn, this.viewKeyColumn, this.viewReadonlyColumn, this.viewDescColumn });
            tableUDVDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            tableUDVDataGrid.GridColor = System.Drawing.SystemColors.Control;
            tableUDVDataGrid.Location = new Point(0, 0);
            tableUDVDataGrid.MultiSelect = false;
            tableUDVDataGrid.Name = "tableUDVDataGrid";
            tableUDVDataGrid.ReadOnly = true;
            tableUDVDataGrid.RowHeadersVisible = false;
            tableUDVDataGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            tableUDVDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            tableUDVDataGrid.Size = new Size(421, 385);
            tableUDVDataGrid.TabIndex = 0;
            // viewNameColunm
            this.viewNameColunm.HeaderText = GetResMngr().GetString(udvGridColumnNameText);
            this.viewNameColunm.Name = "viewNameColunm";
            this.viewNameColunm.ReadOnly = true;
            this.viewNameColunm.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // viewTypeColumn
            this.viewTypeColumn.HeaderText = GetResMngr().GetString(udvGridColumnTypeText);
            this.viewTypeColumn.Name = "viewTypeColumn";
            this.viewTypeColumn.ReadOnly = true;
            this.viewTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewTypeColumn.Width = 65;
            // viewSizeColumn
            this.viewSizeColumn.HeaderText = GetResMngr().GetString(udvGridColumnSizeText);
            this.viewSizeColumn.Name = "viewSizeColumn";
            this.viewSizeColumn.ReadOnly = true;
            this.viewSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewSizeColumn.Width = 40;
            // viewKeyColumn
            this.viewKeyColumn.HeaderText = GetResMngr().GetString(udvGridColumnKeyText);
            this.viewKeyColumn.Name = "viewKeyColumn";
            this.viewKeyColumn.ReadOnly = true;
            this.viewKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewKeyColumn.Width = 40;
            // viewReadonlyColumn
            this.viewReadonlyColumn.HeaderText = GetResMngr().GetString(udvGridColumnReadOnlyText);
            this.viewReadonlyColumn.Name = "viewReadonlyColumn";
            this.viewReadonlyColumn.ReadOnly = true;
            this.viewReadonlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewReadonlyColumn.Width = 65;
            // viewDescColumn
            this.viewDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.viewDescColumn.HeaderText = GetResMngr().GetString(udvGridColumnDescText);
            this.viewDescColumn.Name = "viewDescColumn";
            this.viewDescColumn.ReadOnly = true;
            this.viewDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // this
            this.AutoScaleDimensions = new SizeF(6, 13);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tabControl_);
            this.Name = "MetadataExplorerControl";
            this.Size = new Size(629, 417);
            tabControl_.ResumeLayout(false);
            tpTable.ResumeLayout(false);
            tableFrame.Panel1.ResumeLayout(false);
            tableFrame.Panel2.ResumeLayout(false);
            tableFrame.ResumeLayout(false);
            queryDataBarFrame.Panel1.ResumeLayout(false);
            queryDataBarFrame.Panel2.ResumeLayout(false);
            queryDataBarFrame.ResumeLayout(false);
            tabMetadataBarFrame.ResumeLayout(false);
            contextMenuStrip_.ResumeLayout(false);
            tpUdv.ResumeLayout(false);
            barFrameEach.Panel1.ResumeLayout(false);
            barFrameEach.Panel2.ResumeLayout(false);
            barFrameEach.ResumeLayout(false);
            tableBarFrame.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Resource keys read with ResourceManager.GetString. The two column-load error keys and
        /// the query error key are used as composite format strings with one argument, so their
        /// texts need a {0} placeholder to show the name or message.
        /// </summary>
        private static readonly string tabTableText = "tabTable.text";
        private static readonly string tpUdvText = "tabUDV.text";
        private static readonly string labelTableColumnsLoadText = "tableLoading.text";
        private static readonly string labelTableColumnsLGF = "tableLoadFailed.text";
        private static readonly string createTableBtsText = "defineNewTable.text";
        private static readonly string outBtViewMu = "defineNewView.text";
        private static readonly string columnLoadinginfoText = "tableColumnsLoading.text";
        private static readonly string tableColumnsLoadFailed = "tableColumnsLoadError.text";
        private static readonly string labelQueryDataLoadText = "tableQueryDataLoading.text";
        private static readonly string tableQueryDataLoadFailed = "tableQueryDataLoadError.text";
        private static readonly string labelUdvColumnsLoadText = "udvColumnsLoading.text";
        private static readonly string udvColumnsLoadFailed = "udvColumnsLoadError.text";
        private static readonly string tableGridColumnNameText = "tableGridColumnName.text";
        private static readonly string tableGridColumnTypeText = "tableGridColumnType.text";
        private static readonly string tableGridColumnSizeText = "tableGridColumnSize.text";
        private static readonly string tableGridColumnKeyText = "tableGridColumnKey.text";
        private static readonly string tableGridColumnReadOnlyText = "tableGridColumnReadOnly.text";
        private static readonly string tableGridColumnDescText = "tableGridColumnDesc.text";
        private static readonly string udvGridColumnNameText = "udvGridColumnName.text";
        private static readonly string udvGridColumnTypeText = "udvGridColumnType.text";
        private static readonly string udvGridColumnSizeText = "udvGridColumnSize.text";
        private static readonly string udvGridColumnKeyText = "udvGridColumnKey.text";
        private static readonly string udvGridColumnReadOnlyText = "udvGridColumnReadOnly.text";
        private static readonly string udvGridColumnDescText = "udvGridColumnDesc.text";
        private static readonly string btExecuteText = "btExecute.text";
        private static readonly string limitDataLabelText = "lbLimit.text";
        private static readonly string queryDataViewText = "tpQuery.text";
        private static readonly string valueViewText = "tpMetadata.text";

        #region Trigger Class
        /// <summary>
        ///  控件显示选项
        /// </summary>
        public sealed class DisplayOptions
        {
            /// <summary>
            ///    允许定义新表
            /// </summary>
            public bool CanDefineTable = false;
            /// <summary>
            ///    允许定义新视图
            /// </summary>
            public bool CanDefineView = false;
            /// <summary>
            ///    显示视图页
            /// </summary>
            public bool ShowViewTab = true;
        }

        /// <summary>
        ///     设置控件可见性
        /// </summary>
        /// <param name="control">Control.</param>
        /// <param name="visible">Bool.</param>
        private delegate void VisibilitySetter(Control control, bool visible);

        /// <summary>
        /// Signatures for reading and writing a control's Text through Invoke from a worker; Invoke
        /// returns TextGetter's string to the caller.
        /// </summary>
        private delegate void TextSetter(Control control, string text);

        private delegate string TextGetter(Control control);
        #endregion

        #region PrivateParam
        /// <summary>
        /// Owns the image list and the context menu, which are created with it and disposed through
        /// it in Dispose.
        /// </summary>
        private IContainer components = null;
        private TabControl tabControl_;
        private TabPage tpTable;
        private TabPage tpUdv;
        private TreeView tableView;
        private Button createTableBts;
        private DataGridView tableValueView;
        private DataGridView tableQueryDataView;
        private SplitContainer tableFrame;
        private Panel tabMetadataBarFrame;
        private TableLayoutPanel tabMetadataBarFrameLayout;
        private Button outBtExecuteSql;
        private SplitContainer barFrameEach;
        private DataGridView tableUDVDataGrid;
        private ListView outBtViewList;
        private TabControl tpDataView;
        private TabPage valueView;
        private TabPage queryDataView;
        /// <summary>
        /// Static, so it is shared by all instances and created lazily by GetResMngr.
        /// </summary>
        private static System.Resources.ResourceManager resMngr;
        private ImageList metadataImageList_;
        private ContextMenuStrip contextMenuStrip_;
        private ToolStripMenuItem createTableBtsMu;
        private DataGridViewTextBoxColumn tableNameColumn;
        private DataGridViewTextBoxColumn tableTypeColumn;
        private DataGridViewTextBoxColumn tableSizeColumn;
        private DataGridViewTextBoxColumn tableKeyColumn;
        private DataGridViewTextBoxColumn tableReadonlyColumn;
        private DataGridViewTextBoxColumn tableDescColumn;
        private Panel tableBarFrame;
        private Label labelMetadataLoad;
        private Label labelMetadataLGF;
        private Label labelTableColumnsLoad;
        private Label labelTableColumnsLoadFailed;
        private Label labelQueryDataLoad;
        private Label labelQueryDataLoadFailed;
        private Label labelUdvColumnsLoad;
        private Label labelUdvColumnsLoadFailed;
        private TableLayoutPanel tableBarFrameFrame;
        private Button outBtNew;
        private Button outBtDrop;
        private DataGridViewTextBoxColumn viewNameColunm;
        private DataGridViewTextBoxColumn viewTypeColumn;
        private DataGridViewTextBoxColumn viewSizeColumn;
        private DataGridViewTextBoxColumn viewKeyColumn;
        private DataGridViewTextBoxColumn viewReadonlyColumn;
        private DataGridViewTextBoxColumn viewDescColumn;
        private Label limitDataLabel;
        private SplitContainer queryDataBarFrame;
        private TextBox tableQueryDataUrl;
        private ComboBox rowStepPicker;
        private Button fetchData;
        #endregion

        #region Thread
        /// <summary>
        /// Each field holds the most recent worker for one kind of load. Starting a new load aborts
        /// the previous worker through ThreadTerminate or the matching Dispose method and then
        /// replaces the field.
        /// </summary>
        private Thread renewMetadataThread;
        private Thread tableColumnsThread;
        private Thread tableQueryDataThread;
        private Thread outBtViewListThread;
        private Thread udvsQueryThread;
        #endregion
    }
}
