using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace QueryEngine
{
    sealed internal class ExplorerControl : UserControl
	{
        public sealed class ExplorerOptions
        {
            public bool TablesEnabled = true;
                
            public bool ViewsEnabled = true;
                
            public bool ShowViewsTab = true;
        }
        private delegate void SetControlVisibleDelegate(Control control, bool visible);
        private static readonly string TabTableTextKey = "tabTable.text";
        private static readonly string TabViewsTextKey = "tabUDV.text";
        private static readonly string TableLoadingTextKey = "tableLoading.text";
        private static readonly string TableLoadFailedTextKey = "tableLoadFailed.text";
        private static readonly string DefineNewTableTextKey = "defineNewTable.text";
        private static readonly string DefineNewViewTextKey = "defineNewView.text";
        private static readonly string TableColumnsLoadingTextKey = "tableColumnsLoading.text";
        private static readonly string TableColumnsLoadErrorTextKey = "tableColumnsLoadError.text";
        private static readonly string ViewColumnsLoadingTextKey = "udvColumnsLoading.text";
        private static readonly string ViewColumnsLoadErrorTextKey = "udvColumnsLoadError.text";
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
        TableLoader tableLoader;
        ColumnLoader columnLoader;
        ViewLoader viewLoader;
        ViewColumnLoader viewColumnLoader;
        ViewDefiner viewDefiner;
        TableDefiner tableDefiner;
        private ExplorerOptions options = new ExplorerOptions();
        readonly int nameColumnIndex = 0;
        readonly int typeColumnIndex = 1;
        readonly int sizeColumnIndex = 2;
        readonly int keyColumnIndex = 3;
        readonly int readOnlyColumnIndex = 4;
        readonly int descriptionColumnIndex = 5;
        readonly int catalogImageIndex = 0;
        readonly int schemaImageIndex = 1;
        readonly int tableImageIndex = 2;
        readonly int viewImageIndex = 3;

        public ExplorerControl()
        {
            InitializeComponent();
            _Initialize();
        }

        private static ResourceManager LocalResources
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("MetadataExplorerControl", typeof(ExplorerControl).Assembly);
                }
                
                return resourceManager;
            }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            if (options.ShowViewsTab)
            {
                tabControl.TabPages.Add(viewsTabPage);
            }

            base.OnLoad(e);
        }

        protected override void OnEnter(System.EventArgs e)
        {
            _LoadControMetadata();

            base.OnEnter(e);
        }

        #region Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }
        #endregion

        private void _Initialize()
        {
            treeContextMenu.Opening += new CancelEventHandler(_OnContextMenuOpenHandler);
            tableTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(_OnTreeViewNodeMouseSingleClick);
            tableTreeView.AfterSelect += new TreeViewEventHandler(_OnTreeNodeAfterSelectedHandler);
            createTableButton.Click += new System.EventHandler(_OnTableCreateButtonClickHandler);
            refreshTablesButton.Click += new System.EventHandler(_OnCacheFlushButtonClickHandler);
            createTableMenuItem.Click += new System.EventHandler(_OnTableCreateButtonClickHandler);
            viewListView.SelectedIndexChanged += new System.EventHandler(_OnViewNodeOnSelectedHandler);
            createViewButton.Click += new System.EventHandler(_OnUDVCreateButtonClickHandler);
            refreshViewsButton.Click += new System.EventHandler(_OnCacheFlushUDVButtonClickHandler);
            tabControl.SelectedIndexChanged += new System.EventHandler(_OnTabSelectedHandler);
        }

        void _OnTabSelectedHandler(object sender, System.EventArgs e)
        {
            _LoadControMetadata();
        }

        void _LoadControMetadata()
        {
            switch (tabControl.SelectedIndex)
            {
                case 0:
                    _LoadTableMetadata();
                    break;

                case 1:
                    _LoadUDVMetadata();
                    break;
            }
        }

        void _OnTreeNodeAfterSelectedHandler(object sender, TreeViewEventArgs e)
        {
            TreeNode node = tableTreeView.SelectedNode;

            if (node != null)
            {
                _AdjustMetadataButtonVisibility(node);

                if (node.Tag is EntryRecord)
                {
                    _InvalidateMetadataTableDataGridView(node.Tag as EntryRecord);
                }

                else
                {
                    _ResetMetadataDataTableGridView();
                    
                    tableColumnsLoadingLabel.Visible = false;
                    
                    tableColumnsGrid.Rows.Clear();
                }
            }
        }

        void _AdjustMetadataButtonVisibility(TreeNode node)
        {
            if (node.Tag is EntryRecord)
            {
                createTableButton.Enabled = true;
            }

            else if (node.Tag is TextPair)
            {
                createTableButton.Enabled = true;
            }

            else
            {
                createTableButton.Enabled = false;
            }
        }

        void _InvalidateMetadataTableDataGridView(EntryRecord entry)
        {
            tableColumnsLoadingLabel.Visible = false;
            tableColumnsLoadErrorLabel.Visible = false;
            
            tableColumnsGrid.Rows.Clear();

            if (entry != null && columnLoader != null)
            {
                _ResetMetadataDataTableGridView();

                if (entry.Items() == null)
                {
                    tableColumnsLoadErrorLabel.Text = string.Format(LocalResources.GetString(TableColumnsLoadErrorTextKey), entry.Title());

                    tableColumnsThread = new Thread(new ParameterizedThreadStart(_InvalidateMetadataTableDataGridView));

                    tableColumnsThread.Start(entry);
                }

                else
                {
                    try
                    {
                        Invoke(
                            new EventHandler(_MetadataTableHandler), 
                            entry.Items()
                        );
                    }

                    catch
                    {
                        // control has been terminated programmatically...
                    }
                }
            }
        }

        void _ResetMetadataDataTableGridView()
        {
            if (tableColumnsThread != null)
            {
                if (tableColumnsThread.IsAlive)
                {
                    try
                    {
                        tableColumnsThread.Abort();
                    }

                    catch (Exception)
                    {
                        // thread has been terminated externally...
                    }
                }                
            }
        }

        void _InvalidateMetadataTableDataGridView(object state)
        {
            EntryRecord entry = (EntryRecord)state;

            if (entry.Items() == null)
            {
                bool failed = false;

                try
                {
                    Invoke(
                        new SetControlVisibleDelegate(
                            _UpdateControlVisibility
                        ), 

                        new object[] { tableColumnsLoadingLabel, true }
                    );
                }

                catch
                {
                    // control has been terminated programmatically...
                }

                try
                {
                    SelectionEventArgs<EntryRecord, ItemDetail> args = new SelectionEventArgs<EntryRecord, ItemDetail>(entry);

                    columnLoader.Invoke(args);

                    if (!(string.IsNullOrEmpty(args.Message()) && args.Selected().Count != 0))
                    {
                        failed = true;
                    }

                    else
                    {
                        entry.Items(args.Selected());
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
                        Invoke(
                            new SetControlVisibleDelegate(
                                _UpdateControlVisibility
                            ),
                            
                            new object[] { tableColumnsLoadingLabel, false }
                        );
                    }

                    catch
                    {
                        // control has been terminated programmatically...
                    }

                    if (failed)
                    {
                        try
                        {
                            Invoke(
                                new SetControlVisibleDelegate(
                                    _UpdateControlVisibility
                                ), 

                                new object[] { tableColumnsLoadErrorLabel, true }
                            );
                        }

                        catch
                        {
                            // form control has been terminated programmatically...
                        }
                    }
                }
            }

            if (entry.Items() != null)
            {
                try
                {
                    Invoke(
                        new EventHandler(_MetadataTableHandler), 
                        entry.Items()
                    );
                }

                catch
                {
                    // control has been terminated programmatically...
                }
            }
        }

        void _UpdateControlVisibility(Control control, bool visible)
        {
            control.Visible = visible;
        }

        void _MetadataTableHandler(object sender, System.EventArgs e)
        {
            lock (tableColumnsGrid)
            {
                tableColumnsGrid.Rows.Clear();

                foreach (ItemDetail detail in (System.Collections.Generic.IList<ItemDetail>) sender)
                {
                    int rowIndex = tableColumnsGrid.Rows.Add();
                
                    DataGridViewRow row = tableColumnsGrid.Rows[rowIndex];
                
                    row.Cells[nameColumnIndex].Value = detail.Code();
                    row.Cells[typeColumnIndex].Value = detail.Description();
                    row.Cells[sizeColumnIndex].Value = detail.Category();
                    row.Cells[keyColumnIndex].Value = detail.Kind();
                    row.Cells[readOnlyColumnIndex].Value = detail.Status();
                    row.Cells[descriptionColumnIndex].Value = detail.Owner();
                }
            }
        }

        void _OnTableCreateButtonClickHandler(object sender, System.EventArgs e)
        {
            TreeNode node = tableTreeView.SelectedNode;
            
            string catalog, schema;
            
            if (node != null)
            {
                if (node.Tag is TextPair)
                {
                    TextPair pair = node.Tag as TextPair;

                    catalog = pair.First();
                    schema = pair.Second();
                }

                else if (node.Tag is EntryRecord)
                {
                    EntryRecord entry = node.Tag as EntryRecord;

                    catalog = entry.Name();
                    schema = entry.Path();
                }

                else
                {
                    return;
                }

                if (tableDefiner != null)
                {
                    TextPair target = new TextPair(catalog, schema);

                    ResultEventArgs<TextPair, Toggle> result = new ResultEventArgs<TextPair, Toggle>(target);

                    tableDefiner.Invoke(result);

                    if (result.Result() != null && result.Result().Enabled())
                    {
                        tablesTabPage.Tag = null;

                        _LoadTableMetadata();
                    }
                }
            }
        }

        TreeNode _FindOrCreateTreeNode(TreeNode parent, string text)
        {
            TreeNodeCollection nodes = (parent == null) ? tableTreeView.Nodes : parent.Nodes;

            foreach (TreeNode existing in nodes)
            {
                TextHolder holder = existing.Tag as TextHolder;

                if (holder != null && 0 == string.Compare(holder.Text(), text, true))
                {
                    return existing;
                }
            }

            TreeNode created;

            if (parent == null)
            {
                created = tableTreeView.Nodes.Add(text);
            }

            else
            {
                created = parent.Nodes.Add(text);
            }

            if (parent == null)
            {
                created.Tag = new LabeledText(text);

                created.SelectedImageIndex = created.ImageIndex = catalogImageIndex;
            }

            else
            {
                created.Tag = new TextPair(((TextHolder)parent.Tag).Text(), text);

                created.SelectedImageIndex = created.ImageIndex = schemaImageIndex;
            }

            return created;
        }

        void _OnCacheFlushButtonClickHandler(object sender, System.EventArgs e)
        {
            tablesTabPage.Tag = null;

            _LoadTableMetadata();
        }

        void _OnCacheFlushUDVButtonClickHandler(object sender, System.EventArgs e)
        {
            viewsTabPage.Tag = null;

            _LoadUDVMetadata();
        }

        void _LoadTableMetadata()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(tablesTabPage, ref lockTaken);

                if (tablesTabPage.Tag == null)
                {
                    _RefreshTableMetadata();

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

        void _RefreshTableMetadata()
        {
            createTableButton.Visible = options.TablesEnabled;
            createTableMenuItem.Visible = options.TablesEnabled;
            createTableButton.Enabled = false;

            tableColumnsGrid.Rows.Clear();

            tableTreeView.Nodes.Clear();

            tableColumnsLoadingLabel.Visible = false;
            tableColumnsLoadErrorLabel.Visible = false;

            tableLoadingLabel.Visible = false;
            tableLoadFailedLabel.Visible = false;

            if (!options.TablesEnabled)
            {
                tableButtonPanel.Visible = false;
                tableTreeView.Dock = DockStyle.Fill;
            }

            if (tableLoader != null)
            {
                tableTreeView.Nodes.Clear();

                _ResetTableTreeViewer();

                this.tableLoadThread = new Thread(
                    new ThreadStart(
                        _LoadTableThreadHandler
                    )
                );

                tableLoadThread.Start();
            }
        }

        void _LoadTableThreadHandler()
        {
            List<EntryRecord> entries = new List<EntryRecord>();

            try
            {
                Invoke(new SetControlVisibleDelegate(_UpdateControlVisibility), new object[] { tableLoadingLabel, true });
            }

            catch
            {
            }

            try
            {
                SelectionEventArgs<TextPair, EntryRecord> args = new SelectionEventArgs<TextPair, EntryRecord>(null);

                tableLoader.Invoke(args);

                entries = (List<EntryRecord>)(args.Selected());
            }

            catch
            {
                // unable to load meta data... out of memory/thread interruption or issue w/some system call...
            }
            
            finally
            {
                try
                {
                    Invoke(new SetControlVisibleDelegate(_UpdateControlVisibility), new object[] { tableLoadingLabel, false });
                }

                catch
                {
                }
            }

            if (entries.Count > 0)
            {
                try
                {
                    Invoke(
                        new EventHandler(
                            _UpdateTableTreeViewer
                        ), 

                        entries
                    );
                }

                catch
                {
                    // metadata explorer terminated right in-middle of updating...
                }

                return;
            }

            try
            {
                Invoke(new SetControlVisibleDelegate(_UpdateControlVisibility), new object[] { tableLoadFailedLabel, true });
            }

            catch
            {
            }
        }

        void _UpdateTableTreeViewer(object sender, System.EventArgs e)
        {
            lock (tableTreeView)
            {
                foreach (EntryRecord entry in (System.Collections.Generic.IList<EntryRecord>)sender)
                {
                    if (entry.Name() != null && entry.Path() != null)
                    {
                        TreeNode catalogNode = _FindOrCreateTreeNode(null, entry.Name());
                    
                        TreeNode schemaNode = _FindOrCreateTreeNode(catalogNode, entry.Path());

                        TreeNode tableNode = schemaNode.Nodes.Add(entry.Title());

                        tableNode.ImageIndex = (string.Equals(entry.Caption(), "TABLE")) ? tableNode.ImageIndex = tableImageIndex : tableNode.ImageIndex = viewImageIndex;
                        tableNode.SelectedImageIndex = (string.Equals(entry.Caption(), "TABLE")) ? tableNode.SelectedImageIndex = tableImageIndex : tableNode.SelectedImageIndex = viewImageIndex;
                    
                        tableNode.Tag = new EntryRecord(((TextHolder)catalogNode.Tag).Text(), ((TextHolder)schemaNode.Tag).Text(), entry.Title(), entry.Caption());
                    }
                
                    // else if only the catalog is defined...
                    else if (entry.Name() != null && entry.Path() == null)
                    {
                        TreeNode catalogNode = this._FindOrCreateTreeNode(null, entry.Name());
                    
                        TreeNode tableNode = catalogNode.Nodes.Add(entry.Title());

                        tableNode.ImageIndex = (string.Equals(entry.Caption(), "TABLE")) ? tableNode.ImageIndex = tableImageIndex : tableNode.ImageIndex = viewImageIndex;
                        tableNode.SelectedImageIndex = (string.Equals(entry.Caption(), "TABLE")) ? tableNode.SelectedImageIndex = tableImageIndex : tableNode.SelectedImageIndex = viewImageIndex;
                    
                        tableNode.Tag = new EntryRecord(((TextHolder)catalogNode.Tag).Text(), null, entry.Title(), entry.Caption());
                    }
                    
                    // else if the catalog isn't identified...
                    else
                    {
                        TreeNode tableNode = tableTreeView.Nodes.Add(entry.Title());

                        tableNode.ImageIndex = (string.Equals(entry.Caption(), "TABLE")) ? tableNode.ImageIndex = tableImageIndex : tableNode.ImageIndex = viewImageIndex;
                        tableNode.SelectedImageIndex = (string.Equals(entry.Caption(), "TABLE")) ? tableNode.SelectedImageIndex = tableImageIndex : tableNode.SelectedImageIndex = viewImageIndex;
                    
                        tableNode.Tag = new EntryRecord(null, entry.Path(), entry.Title(), entry.Caption());
                    }
                }
            }

            if (tableTreeView.Nodes.Count > 0)
            {
                tableTreeView.ExpandAll();
                tableTreeView.SelectedNode = tableTreeView.Nodes[0];
                tableTreeView.Focus();
                tableTreeView.Select();
            }
        }

        void _ResetTableTreeViewer()
        {
            if (tableLoadThread != null)
            {
                if (tableLoadThread.IsAlive)
                {
                    try
                    {
                        tableLoadThread.Abort();
                    }

                    catch (Exception)
                    {
                    }
                }
            }
        }

        void _OnTreeViewNodeMouseSingleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tableTreeView.SelectedNode = e.Node;
            tableTreeView.Focus();
        }

        void _OnContextMenuOpenHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = tableTreeView.SelectedNode;
            
            if (node != null)
            {
                if (node.Tag is EntryRecord)
                {
                    createTableMenuItem.Enabled = true;
                }

                else if (node.Tag is TextPair)
                {
                    createTableMenuItem.Enabled = true;
                    createTableButton.Enabled = true;
                }

                else
                {
                    createTableMenuItem.Enabled = false;
                    createTableButton.Enabled = false;
                }
            }
        }

        void _ResetUDVListView()
        {
            createViewButton.Visible = options.ViewsEnabled;

            viewListView.Items.Clear();

            viewColumnsGrid.Rows.Clear();

            viewColumnsLoadErrorLabel.Visible = false;
            viewColumnsLoadingLabel.Visible = false;

            if (!options.ViewsEnabled)
            {
                viewButtonPanel.Visible = false;
                viewListView.Dock = DockStyle.Fill;
            }
        }

        void _LoadUDVMetadata()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(viewsTabPage, ref lockTaken);

                if (viewsTabPage.Tag == null)
                {
                    _RefreshUDVMetadata();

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

        void _RefreshUDVMetadata()
        {
            _ResetUDVListView();

            if (viewLoader != null)
            {
                viewListView.Items.Clear();

                SelectionEventArgs<TextHolder, ItemGroup> args = new SelectionEventArgs<TextHolder, ItemGroup>(null);

                viewLoader.Invoke(args);

                foreach (ItemGroup view in args.Selected())
                {
                    ListViewItem item = viewListView.Items.Add(view.Label(), viewImageIndex);

                    item.Tag = view;
                }
            }
        }

        void _OnViewNodeOnSelectedHandler(object sender, System.EventArgs e)
        {
            if (viewListView.SelectedItems.Count > 0)
            {
                viewColumnsLoadingLabel.Visible = false;
                viewColumnsLoadErrorLabel.Visible = false;

                viewColumnsGrid.Rows.Clear();

                ListViewItem item = viewListView.SelectedItems[0];

                ItemGroup view = item.Tag as ItemGroup;

                if (view != null && viewColumnLoader != null)
                {
                    _ResetUDVDataTableGridView();

                    if (view.Items() == null)
                    {
                        viewColumnsLoadErrorLabel.Text = string.Format(LocalResources.GetString(ViewColumnsLoadErrorTextKey), view.Label());

                        viewColumnsThread = new Thread(new ParameterizedThreadStart(_OnViewNodeOnSelectedHandler));
                        viewColumnsThread.Start(view);
                    }

                    else
                    {
                        try
                        {
                            Invoke(
                                new EventHandler(_OnViewMetadataHandler), 
                                view.Items()
                            );
                        }

                        catch
                        {
                            // control has been terminated programmatically...
                        }
                    }
                }
            }
        }

        void _OnViewNodeOnSelectedHandler(object state)
        {
            ItemGroup view = (ItemGroup)state;
            if (view.Items() == null)
            {
                bool failed = false;

                try
                {
                    Invoke(
                        new SetControlVisibleDelegate(
                            _UpdateControlVisibility
                        ),

                        new object[] { viewColumnsLoadingLabel, true }
                    );
                }

                catch
                {
                    // control has been terminated programmatically...
                }

                try
                {
                    SelectionEventArgs<ItemGroup, ItemDetail> args = new SelectionEventArgs<ItemGroup, ItemDetail>(view);

                    viewColumnLoader.Invoke(args);

                    if (!(string.IsNullOrEmpty(args.Message()) && args.Selected().Count != 0))
                    {
                        failed = true;
                    }
                    
                    else
                    {
                        view.Items(args.Selected());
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
                        Invoke(
                            new SetControlVisibleDelegate(
                                _UpdateControlVisibility
                            ),

                            new object[] { viewColumnsLoadingLabel, false }
                        );
                    }

                    catch
                    {
                        // control has been terminated programmatically...
                    }

                    if (failed)
                    {
                        try
                        {
                            Invoke(
                                new SetControlVisibleDelegate(
                                    _UpdateControlVisibility
                                ),
                                
                                new object[] { viewColumnsLoadErrorLabel, true }
                            );
                        }

                        catch
                        {
                            // control has been terminated programmatically...
                        }
                    }
                }
            }

            if (view.Items() != null)
            {
                try
                {
                    Invoke(
                        new EventHandler(_OnViewMetadataHandler),
                        view.Items()
                    );
                }

                catch
                {
                    // control has been terminated programmatically...
                }
            }
        }

        void _OnViewMetadataHandler(object sender, System.EventArgs e)
        {
            lock (viewColumnsGrid)
            {
                viewColumnsGrid.Rows.Clear();

                foreach (ItemDetail detail in (System.Collections.Generic.IList<ItemDetail>) sender)
                {
                    int rowIndex = viewColumnsGrid.Rows.Add();

                    DataGridViewRow row = viewColumnsGrid.Rows[rowIndex];

                    row.Cells[nameColumnIndex].Value = detail.Code();
                    row.Cells[typeColumnIndex].Value = detail.Description();
                    row.Cells[sizeColumnIndex].Value = detail.Category();
                    row.Cells[keyColumnIndex].Value = detail.Kind();
                    row.Cells[readOnlyColumnIndex].Value = detail.Status();
                    row.Cells[descriptionColumnIndex].Value = detail.Owner();
                }
            }
        }

        void _ResetUDVDataTableGridView()
        {
            if (viewColumnsThread != null)
            {
                if (viewColumnsThread.IsAlive)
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
        }

        void _OnUDVCreateButtonClickHandler(object sender, System.EventArgs e)
        {
            if (viewDefiner != null)
            {
                ResultEventArgs<TextHolder, Toggle> result = new ResultEventArgs<TextHolder, Toggle>(null);

                viewDefiner.Invoke(result);

                if (result.Result() != null && result.Result().Enabled())
                {
                    viewsTabPage.Tag = null;

                    _LoadUDVMetadata();
                }
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.tabControl = new TabControl();
            this.tablesTabPage = new TabPage();
            this.tableSplitContainer = new SplitContainer();
            this.tableButtonPanel = new Panel();
            this.tableLoadingLabel = new Label();
            this.tableLoadFailedLabel = new Label();
            this.createTableButton = new Button();
            this.imageList = new ImageList(this.components);
            this.refreshTablesButton = new Button();
            this.tableTreeView = new TreeView();
            this.treeContextMenu = new ContextMenuStrip(this.components);
            this.createTableMenuItem = new ToolStripMenuItem();
            this.tableColumnsLoadingLabel = new Label();
            this.tableColumnsLoadErrorLabel = new Label();
            this.tableColumnsGrid = new DataGridView();
            this.tableNameColumn = new DataGridViewTextBoxColumn();
            this.tableTypeColumn = new DataGridViewTextBoxColumn();
            this.tableSizeColumn = new DataGridViewTextBoxColumn();
            this.tableKeyColumn = new DataGridViewTextBoxColumn();
            this.tableReadonlyColumn = new DataGridViewTextBoxColumn();
            this.tableDescColumn = new DataGridViewTextBoxColumn();
            this.viewsTabPage = new TabPage();
            this.viewSplitContainer = new SplitContainer();
            this.viewButtonPanel = new Panel();
            this.createViewButton = new Button();
            this.refreshViewsButton = new Button();
            this.viewListView = new ListView();
            this.viewColumnsLoadingLabel = new Label();
            this.viewColumnsLoadErrorLabel = new Label();
            this.viewColumnsGrid = new DataGridView();
            this.viewNameColumn = new DataGridViewTextBoxColumn();
            this.viewTypeColumn = new DataGridViewTextBoxColumn();
            this.viewSizeColumn = new DataGridViewTextBoxColumn();
            this.viewKeyColumn = new DataGridViewTextBoxColumn();
            this.viewReadonlyColumn = new DataGridViewTextBoxColumn();
            this.viewDescColumn = new DataGridViewTextBoxColumn();
            this.tabControl.SuspendLayout();
            this.tablesTabPage.SuspendLayout();
            this.tableSplitContainer.Panel1.SuspendLayout();
            this.tableSplitContainer.Panel2.SuspendLayout();
            this.tableSplitContainer.SuspendLayout();
            this.tableButtonPanel.SuspendLayout();
            this.treeContextMenu.SuspendLayout();
            this.viewsTabPage.SuspendLayout();
            this.viewSplitContainer.Panel1.SuspendLayout();
            this.viewSplitContainer.Panel2.SuspendLayout();
            this.viewSplitContainer.SuspendLayout();
            this.viewButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tablesTabPage);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(629, 417);
            this.tabControl.TabIndex = 0;
            // 
            // tablesTabPage
            // 
            this.tablesTabPage.Controls.Add(this.tableSplitContainer);
            this.tablesTabPage.Location = new Point(4, 22);
            this.tablesTabPage.Name = "tablesTabPage";
            this.tablesTabPage.Padding = new Padding(3);
            this.tablesTabPage.Size = new Size(621, 391);
            this.tablesTabPage.TabIndex = 0;
            this.tablesTabPage.Text = LocalResources.GetString(TabTableTextKey);
            this.tablesTabPage.UseVisualStyleBackColor = true;
            // 
            // tableSplitContainer
            // 
            this.tableSplitContainer.Dock = DockStyle.Fill;
            this.tableSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.tableSplitContainer.Location = new Point(3, 3);
            this.tableSplitContainer.Name = "tableSplitContainer";
            this.tableSplitContainer.Panel1.Controls.Add(this.tableLoadingLabel);
            this.tableSplitContainer.Panel1.Controls.Add(this.tableLoadFailedLabel);
            this.tableSplitContainer.Panel1.Controls.Add(this.tableButtonPanel);
            this.tableSplitContainer.Panel1.Controls.Add(this.tableTreeView);
            this.tableSplitContainer.Panel1MinSize = 120;
            this.tableSplitContainer.Panel2.Controls.Add(this.tableColumnsLoadingLabel);
            this.tableSplitContainer.Panel2.Controls.Add(this.tableColumnsLoadErrorLabel);
            this.tableSplitContainer.Panel2.Controls.Add(this.tableColumnsGrid);
            this.tableSplitContainer.Size = new Size(615, 385);
            this.tableSplitContainer.SplitterDistance = 190;
            this.tableSplitContainer.TabIndex = 4;
            // 
            // tableButtonPanel
            // 
            this.tableButtonPanel.Controls.Add(this.createTableButton);
            this.tableButtonPanel.Controls.Add(this.refreshTablesButton);
            this.tableButtonPanel.Dock = DockStyle.Bottom;
            this.tableButtonPanel.Location = new Point(0, 359);
            this.tableButtonPanel.Margin = new Padding(0);
            this.tableButtonPanel.Name = "tableButtonPanel";
            this.tableButtonPanel.Size = new Size(190, 26);
            this.tableButtonPanel.TabIndex = 1;
            // 
            // tableLoadingLabel
            // 
            this.tableLoadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLoadingLabel.Location = new Point(15, 147);
            this.tableLoadingLabel.Name = "tableLoadingLabel";
            this.tableLoadingLabel.Size = new Size(150, 17);
            this.tableLoadingLabel.TabIndex = 2;
            this.tableLoadingLabel.Text = LocalResources.GetString(TableLoadingTextKey);
            this.tableLoadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.tableLoadingLabel.Visible = false;
            // 
            // tableLoadFailedLabel
            // 
            this.tableLoadFailedLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLoadFailedLabel.Location = new Point(10, 147);
            this.tableLoadFailedLabel.Name = "tableLoadFailedLabel";
            this.tableLoadFailedLabel.Size = new Size(150, 40);
            this.tableLoadFailedLabel.TabIndex = 2;
            this.tableLoadFailedLabel.Text = LocalResources.GetString(TableLoadFailedTextKey);
            this.tableLoadFailedLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.tableLoadFailedLabel.Visible = false;
            // 
            // createTableButton
            // 
            this.createTableButton.AutoSize = true;
            this.createTableButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.createTableButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.createTableButton.ImageIndex = 4;
            this.createTableButton.ImageList = this.imageList;
            this.createTableButton.Location = new Point(0, 3);
            this.createTableButton.Margin = new Padding(0, 3, 0, 3);
            this.createTableButton.Name = "createTableButton";
            this.createTableButton.MaximumSize = new Size(150, 24);
            this.createTableButton.TabIndex = 0;
            this.createTableButton.Text = LocalResources.GetString(DefineNewTableTextKey);
            this.createTableButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.createTableButton.UseVisualStyleBackColor = true;
            // 
            // imageList
            // 
            this.imageList.TransparentColor = Color.Transparent;
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_catalog.png"));
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_schema.png"));
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_table.png"));
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_view.png"));
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_add_table.png"));
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_add_view.png"));
            this.imageList.Images.Add((Image)LocalResources.GetObject("odbc_dsn_refresh.png"));
            // 
            // refreshTablesButton
            // 
            this.refreshTablesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.refreshTablesButton.ImageIndex = 6;
            this.refreshTablesButton.ImageList = this.imageList;
            this.refreshTablesButton.Location = new Point(166, 3);
            this.refreshTablesButton.Margin = new Padding(3, 3, 0, 3);
            this.refreshTablesButton.Name = "refreshTablesButton";
            this.refreshTablesButton.Size = new Size(24, 24);
            this.refreshTablesButton.TabIndex = 1;
            this.refreshTablesButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.refreshTablesButton.UseVisualStyleBackColor = true;
            this.refreshTablesButton.Visible = false;
            // 
            // tableTreeView
            // 
            this.tableTreeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableTreeView.ContextMenuStrip = this.treeContextMenu;
            this.tableTreeView.HideSelection = false;
            this.tableTreeView.ImageIndex = 0;
            this.tableTreeView.ImageList = this.imageList;
            this.tableTreeView.Location = new Point(0, 0);
            this.tableTreeView.Margin = new Padding(0);
            this.tableTreeView.Name = "tableTreeView";
            this.tableTreeView.SelectedImageIndex = 0;
            this.tableTreeView.ShowLines = false;
            this.tableTreeView.Size = new Size(190, 359);
            this.tableTreeView.TabIndex = 0;
            // 
            // treeContextMenu
            // 
            this.treeContextMenu.Items.AddRange(new ToolStripItem[] {
                this.createTableMenuItem});
            this.treeContextMenu.Name = "treeContextMenu";
            this.treeContextMenu.Size = new Size(166, 26);
            // 
            // createTableMenuItem
            // 
            this.createTableMenuItem.Name = "menuBtCreateTable";
            this.createTableMenuItem.Size = new Size(165, 22);
            this.createTableMenuItem.Text = LocalResources.GetString(DefineNewTableTextKey);
            // 
            // tableColumnsLoadingLabel
            // 
            this.tableColumnsLoadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableColumnsLoadingLabel.Location = new Point(132, 147);
            this.tableColumnsLoadingLabel.Name = "tableColumnsLoadingLabel";
            this.tableColumnsLoadingLabel.Size = new Size(185, 17);
            this.tableColumnsLoadingLabel.TabIndex = 1;
            this.tableColumnsLoadingLabel.Text = LocalResources.GetString(TableColumnsLoadingTextKey);
            this.tableColumnsLoadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.tableColumnsLoadingLabel.Visible = false;
            // 
            // tableColumnsLoadErrorLabel
            // 
            this.tableColumnsLoadErrorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableColumnsLoadErrorLabel.Location = new Point(132, 147);
            this.tableColumnsLoadErrorLabel.Name = "tableColumnsLoadErrorLabel";
            this.tableColumnsLoadErrorLabel.Size = new Size(185, 25);
            this.tableColumnsLoadErrorLabel.TabIndex = 1;
            this.tableColumnsLoadErrorLabel.Text = "";
            this.tableColumnsLoadErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.tableColumnsLoadErrorLabel.Visible = false;
            // 
            // tableColumnsGrid
            // 
            this.tableColumnsGrid.AllowUserToAddRows = false;
            this.tableColumnsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.tableColumnsGrid.BackgroundColor = SystemColors.Window;
            this.tableColumnsGrid.BorderStyle = BorderStyle.Fixed3D;
            this.tableColumnsGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.tableColumnsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tableColumnsGrid.Columns.AddRange(new DataGridViewColumn[] {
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
            this.tableColumnsGrid.Name = "tableColumnsGrid";
            this.tableColumnsGrid.ReadOnly = true;
            this.tableColumnsGrid.RowHeadersVisible = false;
            this.tableColumnsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.tableColumnsGrid.Size = new Size(421, 385);
            this.tableColumnsGrid.TabIndex = 0;
            // 
            // tableNameColumn
            // 
            this.tableNameColumn.HeaderText = LocalResources.GetString(TableGridColumnNameKey);
            this.tableNameColumn.Name = "tableNameColumn";
            this.tableNameColumn.ReadOnly = true;
            this.tableNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // tableTypeColumn
            // 
            this.tableTypeColumn.HeaderText = LocalResources.GetString(TableGridColumnTypeKey);
            this.tableTypeColumn.Name = "tableTypeColumn";
            this.tableTypeColumn.ReadOnly = true;
            this.tableTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableTypeColumn.Width = 65;
            // 
            // tableSizeColumn
            // 
            this.tableSizeColumn.HeaderText = LocalResources.GetString(TableGridColumnSizeKey);
            this.tableSizeColumn.Name = "tableSizeColumn";
            this.tableSizeColumn.ReadOnly = true;
            this.tableSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableSizeColumn.Width = 40;
            // 
            // tableKeyColumn
            // 
            this.tableKeyColumn.HeaderText = LocalResources.GetString(TableGridColumnKeyKey);
            this.tableKeyColumn.Name = "tableKeyColumn";
            this.tableKeyColumn.ReadOnly = true;
            this.tableKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableKeyColumn.Width = 40;
            // 
            // tableReadonlyColumn
            // 
            this.tableReadonlyColumn.HeaderText = LocalResources.GetString(TableGridColumnReadOnlyKey);
            this.tableReadonlyColumn.Name = "tableReadonlyColumn";
            this.tableReadonlyColumn.ReadOnly = true;
            this.tableReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.tableReadonlyColumn.Width = 65;
            // 
            // tableDescColumn
            // 
            this.tableDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.tableDescColumn.HeaderText = LocalResources.GetString(TableGridColumnDescKey);
            this.tableDescColumn.Name = "tableDescColumn";
            this.tableDescColumn.ReadOnly = true;
            this.tableDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // viewsTabPage
            // 
            this.viewsTabPage.Controls.Add(this.viewSplitContainer);
            this.viewsTabPage.Location = new Point(4, 22);
            this.viewsTabPage.Name = "viewsTabPage";
            this.viewsTabPage.Padding = new Padding(3);
            this.viewsTabPage.Size = new Size(621, 391);
            this.viewsTabPage.TabIndex = 1;
            this.viewsTabPage.Text = LocalResources.GetString(TabViewsTextKey);
            this.viewsTabPage.UseVisualStyleBackColor = true;
            // 
            // viewSplitContainer
            // 
            this.viewSplitContainer.Dock = DockStyle.Fill;
            this.viewSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.viewSplitContainer.Location = new Point(3, 3);
            this.viewSplitContainer.Name = "viewSplitContainer";
            this.viewSplitContainer.Panel1.Controls.Add(this.viewButtonPanel);
            this.viewSplitContainer.Panel1.Controls.Add(this.viewListView);
            this.viewSplitContainer.Panel1MinSize = 120;
            this.viewSplitContainer.Panel2.Controls.Add(this.viewColumnsLoadingLabel);
            this.viewSplitContainer.Panel2.Controls.Add(this.viewColumnsLoadErrorLabel);
            this.viewSplitContainer.Panel2.Controls.Add(this.viewColumnsGrid);
            this.viewSplitContainer.Size = new Size(615, 385);
            this.viewSplitContainer.SplitterDistance = 190;
            this.viewSplitContainer.TabIndex = 5;
            // 
            // viewButtonPanel
            // 
            this.viewButtonPanel.Controls.Add(this.createViewButton);
            this.viewButtonPanel.Controls.Add(this.refreshViewsButton);
            this.viewButtonPanel.Dock = DockStyle.Bottom;
            this.viewButtonPanel.Location = new Point(0, 359);
            this.viewButtonPanel.Margin = new Padding(0);
            this.viewButtonPanel.Name = "viewButtonPanel";
            this.viewButtonPanel.Size = new Size(190, 26);
            this.viewButtonPanel.TabIndex = 1;
            // 
            // createViewButton
            // 
            this.createViewButton.AutoSize = true;
            this.createViewButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.createViewButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.createViewButton.ImageIndex = 5;
            this.createViewButton.ImageList = this.imageList;
            this.createViewButton.Location = new Point(0, 3);
            this.createViewButton.Margin = new Padding(0, 3, 0, 3);
            this.createViewButton.Name = "createViewButton";
            this.createViewButton.MaximumSize = new Size(150, 24);
            this.createViewButton.TabIndex = 0;
            this.createViewButton.Text = LocalResources.GetString(DefineNewViewTextKey);
            this.createViewButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.createViewButton.UseVisualStyleBackColor = true;
            // 
            // refreshViewsButton
            // 
            this.refreshViewsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.refreshViewsButton.ImageIndex = 6;
            this.refreshViewsButton.ImageList = this.imageList;
            this.refreshViewsButton.Location = new Point(166, 3);
            this.refreshViewsButton.Margin = new Padding(3, 3, 0, 3);
            this.refreshViewsButton.Name = "refreshViewsButton";
            this.refreshViewsButton.Size = new Size(24, 24);
            this.refreshViewsButton.TabIndex = 1;
            this.refreshViewsButton.UseVisualStyleBackColor = true;
            this.refreshViewsButton.Visible = false;
            // 
            // viewListView
            // 
            this.viewListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.viewListView.FullRowSelect = true;
            this.viewListView.HeaderStyle = ColumnHeaderStyle.None;
            this.viewListView.HideSelection = false;
            this.viewListView.Location = new Point(0, 0);
            this.viewListView.Margin = new Padding(0);
            this.viewListView.MultiSelect = false;
            this.viewListView.Name = "viewListView";
            this.viewListView.Size = new Size(190, 359);
            this.viewListView.SmallImageList = this.imageList;
            this.viewListView.TabIndex = 0;
            this.viewListView.UseCompatibleStateImageBehavior = false;
            this.viewListView.View = View.List;
            // 
            // viewColumnsLoadingLabel
            // 
            this.viewColumnsLoadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.viewColumnsLoadingLabel.Location = new Point(132, 147);
            this.viewColumnsLoadingLabel.Name = "viewColumnsLoadingLabel";
            this.viewColumnsLoadingLabel.Size = new Size(185, 17);
            this.viewColumnsLoadingLabel.TabIndex = 1;
            this.viewColumnsLoadingLabel.Text = LocalResources.GetString(ViewColumnsLoadingTextKey);
            this.viewColumnsLoadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.viewColumnsLoadingLabel.Visible = false;
            // 
            // viewColumnsLoadErrorLabel
            // 
            this.viewColumnsLoadErrorLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.viewColumnsLoadErrorLabel.Location = new Point(132, 147);
            this.viewColumnsLoadErrorLabel.Name = "viewColumnsLoadErrorLabel";
            this.viewColumnsLoadErrorLabel.Size = new Size(185, 17);
            this.viewColumnsLoadErrorLabel.TabIndex = 1;
            this.viewColumnsLoadErrorLabel.Text = "";
            this.viewColumnsLoadErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.viewColumnsLoadErrorLabel.Visible = false;
            // 
            // viewColumnsGrid
            // 
            this.viewColumnsGrid.AllowUserToAddRows = false;
            this.viewColumnsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.viewColumnsGrid.BackgroundColor = SystemColors.Window;
            this.viewColumnsGrid.BorderStyle = BorderStyle.Fixed3D;
            this.viewColumnsGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.viewColumnsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.viewColumnsGrid.Columns.AddRange(new DataGridViewColumn[] {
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
            this.viewColumnsGrid.Name = "viewColumnsGrid";
            this.viewColumnsGrid.ReadOnly = true;
            this.viewColumnsGrid.RowHeadersVisible = false;
            this.viewColumnsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.viewColumnsGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.viewColumnsGrid.Size = new Size(421, 385);
            this.viewColumnsGrid.TabIndex = 0;
            // 
            // viewNameColumn
            // 
            this.viewNameColumn.HeaderText = LocalResources.GetString(ViewGridColumnNameKey);
            this.viewNameColumn.Name = "viewNameColunm";
            this.viewNameColumn.ReadOnly = true;
            this.viewNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // viewTypeColumn
            // 
            this.viewTypeColumn.HeaderText = LocalResources.GetString(ViewGridColumnTypeKey);
            this.viewTypeColumn.Name = "viewTypeColumn";
            this.viewTypeColumn.ReadOnly = true;
            this.viewTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewTypeColumn.Width = 65;
            // 
            // viewSizeColumn
            // 
            this.viewSizeColumn.HeaderText = LocalResources.GetString(ViewGridColumnSizeKey);
            this.viewSizeColumn.Name = "viewSizeColumn";
            this.viewSizeColumn.ReadOnly = true;
            this.viewSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewSizeColumn.Width = 40;
            // 
            // viewKeyColumn
            // 
            this.viewKeyColumn.HeaderText = LocalResources.GetString(ViewGridColumnKeyKey);
            this.viewKeyColumn.Name = "viewKeyColumn";
            this.viewKeyColumn.ReadOnly = true;
            this.viewKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewKeyColumn.Width = 40;
            // 
            // viewReadonlyColumn
            // 
            this.viewReadonlyColumn.HeaderText = LocalResources.GetString(ViewGridColumnReadOnlyKey);
            this.viewReadonlyColumn.Name = "viewReadonlyColumn";
            this.viewReadonlyColumn.ReadOnly = true;
            this.viewReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.viewReadonlyColumn.Width = 65;
            // 
            // viewDescColumn
            // 
            this.viewDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.viewDescColumn.HeaderText = LocalResources.GetString(ViewGridColumnDescKey);
            this.viewDescColumn.Name = "viewDescColumn";
            this.viewDescColumn.ReadOnly = true;
            this.viewDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ExplorerControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "ExplorerControl";
            this.Size = new Size(629, 417);
            this.tabControl.ResumeLayout(false);
            this.tablesTabPage.ResumeLayout(false);
            this.tableSplitContainer.Panel1.ResumeLayout(false);
            this.tableSplitContainer.Panel2.ResumeLayout(false);
            this.tableSplitContainer.ResumeLayout(false);
            this.tableButtonPanel.ResumeLayout(false);
            this.treeContextMenu.ResumeLayout(false);
            this.viewsTabPage.ResumeLayout(false);
            this.viewSplitContainer.Panel1.ResumeLayout(false);
            this.viewSplitContainer.Panel2.ResumeLayout(false);
            this.viewSplitContainer.ResumeLayout(false);
            this.viewButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Panel tableButtonPanel;
        private ImageList imageList;
        private ContextMenuStrip treeContextMenu;
        private ToolStripMenuItem createTableMenuItem;
        private Thread tableLoadThread;
        private Thread tableColumnsThread;
        private Thread viewColumnsThread;
        private DataGridViewTextBoxColumn tableNameColumn;
        private DataGridViewTextBoxColumn tableTypeColumn;
        private DataGridViewTextBoxColumn tableSizeColumn;
        private DataGridViewTextBoxColumn tableKeyColumn;
        private DataGridViewTextBoxColumn tableReadonlyColumn;
        private DataGridViewTextBoxColumn tableDescColumn;
        private Label tableLoadingLabel;
        private Label tableLoadFailedLabel;
        private Label tableColumnsLoadingLabel;
        private Label tableColumnsLoadErrorLabel;
        private Panel viewButtonPanel;
        private Button refreshViewsButton;
        private Button createViewButton;
        private Label viewColumnsLoadingLabel;
        private Label viewColumnsLoadErrorLabel;
        private DataGridViewTextBoxColumn viewNameColumn;
        private DataGridViewTextBoxColumn viewTypeColumn;
        private DataGridViewTextBoxColumn viewSizeColumn;
        private DataGridViewTextBoxColumn viewKeyColumn;
        private DataGridViewTextBoxColumn viewReadonlyColumn;
        private DataGridViewTextBoxColumn viewDescColumn;

        private TabControl tabControl;
        
        private TabPage tablesTabPage;

        private TabPage viewsTabPage;
        
        private TreeView tableTreeView;
        
        private Button createTableButton;
        
        private DataGridView tableColumnsGrid;
        
        private SplitContainer tableSplitContainer;
        
        private Button refreshTablesButton;
        
        private SplitContainer viewSplitContainer;
        
        private DataGridView viewColumnsGrid;
        
        private ListView viewListView;
        
        private static ResourceManager resourceManager;

        private IContainer components = null;
    };
}
