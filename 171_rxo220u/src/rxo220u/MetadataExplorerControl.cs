/*
 * A two-tab WinForms user control that shows metadata supplied by the host through request events.
 * The first tab fills a tree from the list a TablesRequested handler returns, and a column grid
 * for the selected tree node; the second tab fills a list from UdvListRequested, with its own
 * column grid. The catalog and column fetches run on worker threads and send label changes and
 * grid fills back to the UI thread through Control.Invoke. Each tab page's Tag serves as a loaded
 * flag: ShowTableTab and ShowUdvTab reload only while it is null, and ResetCache, the refresh
 * buttons and a successful create clear it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace rxo220u
{
    /// <summary>
    /// Host code reaches this control through Options, ResetCache and the six request events; every
    /// other member is private or an override.
    /// </summary>
    internal sealed class MetadataExplorerControl : UserControl
    {
        /// <summary>
        /// The flags are read at different times: ShowUdvTab only once in OnLoad, AllowCreateTable
        /// on each LoadCatalog and AllowCreateUdv on each LoadUdvList, so a later change to
        /// ShowUdvTab has no effect while the others apply at the next reload.
        /// </summary>
        public sealed class ExplorerOptions
        {
            public bool AllowCreateTable = true;
            public bool AllowCreateUdv = true;
            public bool ShowUdvTab = true;

            public ExplorerOptions()
            {
            }
        };

        /// <summary>
        /// Matches controlVisible so worker threads can pass a control and a flag through Invoke
        /// and have the change made on the UI thread.
        /// </summary>
        private delegate void SetVisibleDelegate(Control control, bool visible);

        /// <summary>
        /// Created once and returned by Options with no setter, so hosts change fields on this same
        /// instance.
        /// </summary>
        private ExplorerOptions options = new ExplorerOptions();

        /// <summary>
        /// Each event is raised synchronously and the control reads the handler's results back from
        /// the argument object afterwards; TablesRequested, TableColumnsRequested and
        /// UdvColumnsRequested are raised on worker threads, while the other three run on the UI
        /// thread.
        /// </summary>
        public event nQ TablesRequested;
        public event nV TableColumnsRequested;
        public event nX UdvListRequested;
        public event nh UdvColumnsRequested;
        public event nn CreateUdvRequested;
        public event nM CreateTableRequested;

        /// <summary>
        /// Cell positions used by both column grids; they must follow the order of the AddRange
        /// calls in InitializeComponent, which is name, type, size, key, read-only, description.
        /// </summary>
        private readonly int NameColumnIndex = 0;
        private readonly int TypeColumnIndex = 1;
        private readonly int SizeColumnIndex = 2;
        private readonly int KeyColumnIndex = 3;
        private readonly int ReadOnlyColumnIndex = 4;
        private readonly int DescColumnIndex = 5;

        /// <summary>
        /// Positions in imageList, following the order the images are added in InitializeComponent;
        /// the buttons use positions 4, 5 and 6 directly.
        /// </summary>
        private readonly int CatalogImageIndex = 0;
        private readonly int SchemaImageIndex = 1;
        private readonly int TableImageIndex = 2;
        private readonly int ViewImageIndex = 3;

        private IContainer components = null;

        private TabControl tabControl;
        private TabPage tableTabPage;
        private TabPage udvTabPage;
        private TreeView catalogTree;
        private Button createTableBtn;
        private DataGridView tableColumnsGrid;
        private SplitContainer tableSplitContainer;
        private Button refreshCatalogBtn;
        private SplitContainer udvSplitContainer;
        private DataGridView udvColumnsGrid;
        private ListView udvListView;
        private ImageList imageList;
        private ContextMenuStrip catalogContextMenu;
        private ToolStripMenuItem menuBtCreateTable;
        private DataGridViewTextBoxColumn tableNameColumn;
        private DataGridViewTextBoxColumn tableTypeColumn;
        private DataGridViewTextBoxColumn tableSizeColumn;
        private DataGridViewTextBoxColumn tableKeyColumn;
        private DataGridViewTextBoxColumn tableReadonlyColumn;
        private DataGridViewTextBoxColumn tableDescColumn;
        private Panel tableBtnPanel;
        private Label tableLoadingLabel;
        private Label tableLoadFailedLabel;
        private Label tableColumnsLoadingLabel;
        private Label tableColumnsLoadFailedLabel;
        private Panel udvBtnPanel;
        private Button refreshUdvBtn;
        private Button createUdvBtn;
        private Label udvLoadingLabel;
        private Label udvLoadFailedLabel;
        private DataGridViewTextBoxColumn viewNameColumn;
        private DataGridViewTextBoxColumn viewTypeColumn;
        private DataGridViewTextBoxColumn viewSizeColumn;
        private DataGridViewTextBoxColumn viewKeyColumn;
        private DataGridViewTextBoxColumn viewReadonlyColumn;
        private DataGridViewTextBoxColumn viewDescColumn;

        /// <summary>
        /// One reference per kind of load, so a new load can abort the previous still-running
        /// thread of the same kind before replacing it.
        /// </summary>
        private Thread catalogThread;
        private Thread tableColumnsThread;
        private Thread udvColumnsThread;

        public MetadataExplorerControl()
        {
            // Must run before AddEvents, because the controls that AddEvents subscribes to are
            // still null until here.
            InitializeComponent ();

            AddEvents ();
        }

        public ExplorerOptions Options
        {
            get { return options; }
        }

        private static readonly string TabTableKey = "tabTable.text";
        private static readonly string TabUdvKey = "tabUDV.text";

        private static readonly string TableLoadingKey = "tableLoading.text";
        private static readonly string TableLoadFailedKey = "tableLoadFailed.text";
        private static readonly string DefineNewTableKey = "defineNewTable.text";
        private static readonly string DefineNewViewKey = "defineNewView.text";
        private static readonly string TableColumnsLoadingKey = "tableColumnsLoading.text";
        private static readonly string TableColumnsLoadErrorKey = "tableColumnsLoadError.text";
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

        /// <summary>
        /// Created on first use, which happens inside InitializeComponent during the first
        /// construction, and then shared by every instance.
        /// </summary>
        private static ResourceManager resourceManager = null;

        private static ResourceManager Resources
        {
            get
            {
                if (resourceManager == null) 
                {
                    resourceManager = new ResourceManager("MetadataExplorerControl", typeof(MetadataExplorerControl).Assembly);
                }
                return resourceManager;
            }
        }

        // prepare for show ('open') database
        public void ResetCache()
        {
            // Nothing reloads right away; the next OnEnter or tab switch sees the null Tag and
            // loads again.
            tableTabPage.Tag = null;
            udvTabPage.Tag = null;
        }

        // show 'UDV' tab when enabled
        protected override void OnLoad(EventArgs e) 
        {
            // InitializeComponent never adds udvTabPage, so with this flag off tab index 1 does
            // not exist and RefreshCurrentTab only ever takes case 0.
            if (options.ShowUdvTab) {
                tabControl.TabPages.Add(udvTabPage);
            }

            base.OnLoad(e);
        }

        // refresh current tab on enter
        protected override void OnEnter(EventArgs e)
        {
            // Focusing the control loads the selected tab; because of the Tag flag, focusing it
            // again does not reload.
            RefreshCurrentTab();

            base.OnEnter(e);
        }

        // cleanup implementation
        protected override void Dispose(bool disposing)
        {
            // components owns imageList and catalogContextMenu, which were created with it; the
            // child controls are disposed by the base class through its Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // register ui events  
        private void AddEvents() {
            catalogContextMenu.Opening += new CancelEventHandler (this.createTableItemOpen);
            catalogTree.NodeMouseClick += new TreeNodeMouseClickEventHandler (this.selectTreenode);
            catalogTree.AfterSelect += new TreeViewEventHandler (this.catalogTreeAfterSelect);
            createTableBtn.Click += new System.EventHandler (this.createTableBtnClick);
            refreshCatalogBtn.Click += new System.EventHandler (this.refreshCatalogBtnClick);
            // The context menu item and the button share one handler, so both act on the currently
            // selected tree node.
            menuBtCreateTable.Click += new System.EventHandler (this.createTableBtnClick);

            udvListView.SelectedIndexChanged += new System.EventHandler (this.udvListViewAfterSelect);

            createUdvBtn.Click += new System.EventHandler (this.createUdvBtnClick);
            refreshUdvBtn.Click += new System.EventHandler (this.refreshUdvBtnClick);

            tabControl.SelectedIndexChanged += new System.EventHandler (this.tabPageAfterSelect);
        }

        // handle tab page change event
        private void tabPageAfterSelect(object sender, EventArgs e) {
            RefreshCurrentTab();
        }

        // refresh current tab page
        private void RefreshCurrentTab() {
            // Index 0 is the table tab and 1 the UDV tab; any other value, such as -1 with no tab
            // selected, does nothing.
            switch (tabControl.SelectedIndex)
            {
                case 0:
                    ShowTableTab();
                    break;
                case 1:
                    ShowUdvTab();
                    break;
            }
        }
        
        // handle context menu opening event
        private void createTableItemOpen (object o, CancelEventArgs e) {
           // An nB tag enables only the menu item, an nA tag enables both the item and the button,
           // and any other tag disables both; with no node selected the states stay as they were
           // and the menu still opens.
           TreeNode treeNode = catalogTree.SelectedNode;

           if (treeNode != null) {
              
              if (treeNode.Tag is nB) {
                 menuBtCreateTable.Enabled = true;
              }
              else if (treeNode.Tag is nA) {
                 menuBtCreateTable.Enabled = true;
                 createTableBtn.Enabled = true;
              }
              else {
                 menuBtCreateTable.Enabled = false;
                 createTableBtn.Enabled = false;
              }
           }
        }
        
        // handle tree node selection event
        private void catalogTreeAfterSelect(object sender, TreeViewEventArgs e) {
            // An nB tag starts or shows its column list; any other tag aborts a running column
            // load, hides the loading label and empties the grid.
            TreeNode treeNode = catalogTree.SelectedNode;

            if (treeNode != null) {
                UpdateCreateTableButton(treeNode);

                if (treeNode.Tag is nB) {
                    LoadTableColumns(treeNode.Tag as nB);
                } else {
                    CancelTableColumnsLoad();

                    // hide columns label and clean datagridview
                    tableColumnsLoadingLabel.Visible = false;
                    tableColumnsGrid.Rows.Clear();
                }
            }
        }

        // handle tree node mouse click
        private void selectTreenode (object sender, TreeNodeMouseClickEventArgs e) {
           // Selecting the node on every mouse click, right clicks included, makes the context
           // menu's Opening handler see the clicked node, and raises AfterSelect for it.
           catalogTree.SelectedNode = e.Node;
           catalogTree.Focus ();
        }
        
        // control visibility of control method
        private void controlVisible(Control control, bool visible) {
            control.Visible = visible;
        }

        // handle tree node select event
        private void UpdateCreateTableButton(TreeNode treeNode) {
            // The button is enabled for nB and nA tags; nW catalog tags and untagged nodes disable
            // it.
            if (treeNode.Tag is nB) {
                createTableBtn.Enabled = true;
            } else if (treeNode.Tag is nA) {
                createTableBtn.Enabled = true;
            } else {
                createTableBtn.Enabled = false;
            }
        }

        // load table columns
        private void LoadTableColumns(nB table) {
            // Labels and grid are reset first, so with no TableColumnsRequested handler the grid
            // simply stays empty.
            tableColumnsLoadingLabel.Visible = false;
            tableColumnsLoadFailedLabel.Visible = false;
            tableColumnsGrid.Rows.Clear();

            if (table != null && TableColumnsRequested != null) {
                CancelTableColumnsLoad();

                // The failed label text is set here, on the UI thread, so the worker only has to
                // toggle its visibility; when A() is non-null no thread starts and A()'s list is
                // drawn at once by a synchronous Invoke.
                if (table.A () == null) {
                    tableColumnsLoadFailedLabel.Text = string.Format (Resources.GetString (TableColumnsLoadErrorKey), table.Y ());
                    tableColumnsThread = new Thread (LoadTableColumnsThread);
                    tableColumnsThread.Start (table);
                }
                else {
                    try {
                        // show cached columns
                        this.Invoke (new EventHandler (tableColumnsLoaded), new object[] { table.A() });
                    } catch {}
                }
            }
        }

        // cancel previous load table columns query
        private void CancelTableColumnsLoad() {
            // Abort raises ThreadAbortException in the worker, where its own catch and finally
            // blocks run; an exception thrown by Abort itself is ignored here.
            if (tableColumnsThread != null && tableColumnsThread.IsAlive) {
                try {
                    tableColumnsThread.Abort();

                } catch (Exception) {
                }
            }
        }

        // load table columns thread
        private void LoadTableColumnsThread(object state) {
            // Each Invoke sits in its own try so a failure to reach the UI thread, for example
            // after the control is disposed, does not end the worker before the loading label is
            // handled.
            nB table = (nB)state;
            bool failed;
            nt<nB, nd> arg;
            if (table.A() == null) {
                failed = false;
                try {
                    this.Invoke(new SetVisibleDelegate(controlVisible), new object[]
                    {
                        tableColumnsLoadingLabel,
                        true
                    });
                } catch {}
                try {
                    arg = new nt<nB, nd>(table);
                    this.TableColumnsRequested.Invoke(arg);
                    // A non-empty b() or an empty w() list counts as failure; example: a handler
                    // that fills three entries and leaves b() empty passes its list to Y, and the
                    // grid later gets three rows.
                    if (!string.IsNullOrEmpty(arg.b()) || arg.w().Count == 0) {
                        failed = true;
                    }
                    else {
                        table.Y(arg.w());
                    }
                }
                catch (ThreadAbortException) {
                    // aborted by a newer selection
                }
                catch {
                    failed = true;
                }
                finally {
                    try {
                        this.Invoke(new SetVisibleDelegate(controlVisible), new object[]
                        {
                            tableColumnsLoadingLabel,
                            false
                        });
                    } catch {}
                    if (failed) {
                        try {
                            this.Invoke(new SetVisibleDelegate(controlVisible), new object[]
                            {
                                tableColumnsLoadFailedLabel,
                                true
                            });
                        } catch {}
                    }
                }
            }

            // Checked again after the fetch so both a fresh result and a non-null A() seen at the
            // start end in the same grid fill.
            if (table.A() != null) {
                try {
                    // show loaded columns
                    this.Invoke (new EventHandler (tableColumnsLoaded), new object[] { table.A () });
                } catch {}
            }
        }

        // handle load result event
        private void tableColumnsLoaded(object sender, EventArgs e) {
            // Runs on the UI thread through Invoke; sender carries the column list rather than an
            // event source, and the EventArgs is unused.
            Object lock_grid = tableColumnsGrid;
            lock (lock_grid)
            {
                tableColumnsGrid.Rows.Clear();

                // The grid is cleared first, so showing a list again replaces rows instead of
                // adding to them; each entry's six getters fill the cells in column index order.
                foreach (nd column in (IList<nd>)sender) {
                    int newRow = tableColumnsGrid.Rows.Add();
                    DataGridViewRow row = tableColumnsGrid.Rows[newRow];

                    row.Cells[NameColumnIndex].Value = column.f();
                    row.Cells[TypeColumnIndex].Value = column.x();
                    row.Cells[SizeColumnIndex].Value = column.l();
                    row.Cells[KeyColumnIndex].Value = column.O();
                    row.Cells[ReadOnlyColumnIndex].Value = column.w();
                    row.Cells[DescColumnIndex].Value = column.E();
                }
            }
        }

        // create table
        private void createTableBtnClick(object sender, EventArgs e) {
            TreeNode treeNode = catalogTree.SelectedNode;

            if (treeNode != null) {
                
                string catalogName;
                string schemaName;

                // Catalog and schema names come from an nA tag's w() and V() or an nB tag's b()
                // and j(); any other tag leaves without raising the event.
                if (treeNode.Tag is nA) {
                    nA schema = (treeNode.Tag as nA);

                    catalogName = schema.w();
                    schemaName = schema.V ();

                } else if (treeNode.Tag is nB) {
                    nB table = treeNode.Tag as nB;

                    catalogName = table.b();
                    schemaName = table.j();

                } else {
                    return;
                }

                if (CreateTableRequested != null) {

                    // A new nA is built from the two names and handed to the handler; only a
                    // non-null G() whose d() is true clears the flag and rebuilds the whole tree.
                    nA schema = new nA (catalogName, schemaName);
                    nR<nA, nl> arg = new nR<nA, nl> (schema);

                    CreateTableRequested.Invoke (arg);

                    if (arg.G() != null) {

                        if (arg.G().d()) {
                            tableTabPage.Tag = null;
                            ShowTableTab();
                        }
                    }
                }
            }
        }

        // find or create catalog/schema node
        private TreeNode FindOrCreateNode(TreeNode parent, string name) {
            // Nodes whose Tag is not nS are skipped; matching compares Hr() with the name ignoring
            // case under the current culture, so "Sales" and "SALES" find the same node.
            TreeNodeCollection nodeCollection = (parent == null) ? catalogTree.Nodes : parent.Nodes;
            
            foreach (TreeNode node in nodeCollection) {
                nS n = node.Tag as nS;
                if (n != null && string.Equals(n.Hr(), name, StringComparison.CurrentCultureIgnoreCase)) {
                    return node;
                }
            }

            // A new root node gets an nW tag and the catalog image; a new child gets an nA tag
            // built from the parent tag's Hr() and the name, so parent.Tag must be an nS or the
            // cast throws.
            TreeNode child = (parent == null) 
                                ? catalogTree.Nodes.Add(name) 
                                : parent.Nodes.Add(name);
            
            if (parent == null) {
                child.Tag = new nW (name); // catalog tag
                child.SelectedImageIndex = child.ImageIndex = CatalogImageIndex;

            } else {
                child.Tag = new nA(((nS)parent.Tag).Hr(), name); // schema tag
                child.SelectedImageIndex = child.ImageIndex = SchemaImageIndex;
            }

            return child;
        }

        // refresh catalog tree
        private void refreshCatalogBtnClick(object sender, EventArgs e) {
            // Clearing the flag before ShowTableTab forces LoadCatalog to clear the tree and start
            // a new fetch.
            tableTabPage.Tag = null;
            ShowTableTab();
        }

        // refresh UDV list
        private void refreshUdvBtnClick(object sender, EventArgs e)
        {
            // Same as the catalog refresh, but the UDV list reloads synchronously.
            udvTabPage.Tag = null;
            ShowUdvTab();
        }

        // load catalog tree
        private void LoadCatalog() {
            // The whole tab is reset on every load, including any columns and labels from an
            // earlier selection.
            createTableBtn.Visible = options.AllowCreateTable;
            menuBtCreateTable.Visible = options.AllowCreateTable;
            createTableBtn.Enabled = false;
            tableColumnsGrid.Rows.Clear();
            catalogTree.Nodes.Clear();
            tableColumnsLoadingLabel.Visible = false;
            tableColumnsLoadFailedLabel.Visible = false;
            tableLoadingLabel.Visible = false;
            tableLoadFailedLabel.Visible = false;

            // Without create rights the button panel is hidden and the tree fills the freed space.
            if (options.AllowCreateTable == false) {
                tableBtnPanel.Visible = false;
                catalogTree.Dock = System.Windows.Forms.DockStyle.Fill;
            }

            // With no handler the tree stays empty and neither loading nor failed label appears;
            // otherwise any running catalog load is aborted before a new thread starts.
            if (TablesRequested != null) {
                catalogTree.Nodes.Clear();
                CancelCatalogLoad();

                catalogThread = new Thread(LoadCatalogThread);
                catalogThread.Start();
            }
        }

        // load catalog thread
        private void LoadCatalogThread() {
            // Starts as an empty list so that a throwing handler or a result that is not a List of
            // nB falls through to the failed label.
            List<nB> tables = new List<nB> ();

            try {
                this.Invoke (new SetVisibleDelegate(this.controlVisible), new object[] {tableLoadingLabel, true});

            } catch {}

            try {
                nt<nA, nB> arg = new nt<nA, nB>(null);
                TablesRequested.Invoke(arg);
                
                tables = (List<nB>)arg.w ();

            } catch {} finally {

                try {
                    // hide 'load' 
                    this.Invoke (new SetVisibleDelegate(this.controlVisible), new object[] {tableLoadingLabel, false});
                } catch {}

            }

            // An empty result shows the failed label; any entries go to catalogLoaded on the UI
            // thread.
            if (tables.Count > 0) {
                try {
                    this.Invoke (new EventHandler (catalogLoaded), new object[] { tables });
                } catch {}
            }
            else {
                try {
                    this.Invoke (new SetVisibleDelegate(this.controlVisible), new object[] { tableLoadFailedLabel, true });
                } catch {}
            }
        }

        // load catalog complete
        private void catalogLoaded(object sender, EventArgs e) {
            // Runs on the UI thread through Invoke; sender carries the list built by
            // LoadCatalogThread.
            Object lock_catalog = catalogTree;
            lock (lock_catalog)
            {
                foreach (nB table in (IList<nB>)sender)
                {

                    // Three layouts: with b() and j() both set the leaf goes under catalog and
                    // schema nodes, with only b() set it goes under the catalog node, and with b()
                    // null it becomes a root node whatever j() is.
                    if (table.b() != null && table.j() != null)
                    {
                        TreeNode catalog = FindOrCreateNode(null, table.b());
                        TreeNode schema = FindOrCreateNode(catalog, table.j());
                        TreeNode node = schema.Nodes.Add(table.Y());

                        // string.Equals with two strings compares ordinally, so only exactly
                        // "TABLE" gets the table image and any other type, "table" included, gets
                        // the view image.
                        if (string.Equals(table.h(), @"TABLE"))
                        {
                            node.ImageIndex = TableImageIndex;
                            node.SelectedImageIndex = TableImageIndex;
                        }
                        else
                        {
                            node.ImageIndex = ViewImageIndex;
                            node.SelectedImageIndex = ViewImageIndex;
                        }

                        // Names for the new tag come from the matched nodes' tags, so rows with
                        // catalogs "Main" and "MAIN" both end up under the node created for the
                        // first one.
                        node.Tag = new nB(((nS)catalog.Tag).Hr(), ((nS)schema.Tag).Hr(), table.Y(), table.h());

                    } else if (table.b() != null && table.j() == null) {

                        TreeNode catalog = FindOrCreateNode(null, table.b());
                        TreeNode node = catalog.Nodes.Add(table.Y());

                        if (string.Equals(table.h(), @"TABLE")) {
                            node.ImageIndex = TableImageIndex;
                            node.SelectedImageIndex = TableImageIndex;
                        } else {
                            node.ImageIndex = ViewImageIndex;
                            node.SelectedImageIndex = ViewImageIndex;
                        }

                        node.Tag = new nB(((nS)catalog.Tag).Hr(), null, table.Y(), table.h());

                    } else {

                        TreeNode node = catalogTree.Nodes.Add(table.Y());

                        if (string.Equals(table.h(), @"TABLE")) {
                            node.ImageIndex = TableImageIndex;
                            node.SelectedImageIndex = TableImageIndex;
                        } else {
                            node.ImageIndex = ViewImageIndex;
                            node.SelectedImageIndex = ViewImageIndex;
                        }

                        node.Tag = new nB(null, table.j(), table.Y(), table.h());
                    }
                }
            }

            // Selecting the first root node raises AfterSelect, which starts a column load only
            // when that node holds an nB tag.
            if (catalogTree.Nodes.Count > 0) {
                catalogTree.ExpandAll ();
                catalogTree.SelectedNode = catalogTree.Nodes [0];
                catalogTree.Focus ();
                catalogTree.Select ();
            }
        }

        // cancel previous load catalog query
        private void CancelCatalogLoad() {
            if (catalogThread != null && catalogThread.IsAlive) {
                try {
                    catalogThread.Abort();

                } catch (Exception) {}
            }
        }
        
        // create UDV
        private void createUdvBtnClick(object sender, EventArgs e) {

            if (this.CreateUdvRequested != null) {

                // The handler receives a null subject; only a non-null G() whose d() is true
                // clears the flag and reloads the list.
                nR<nS, nl> arg = new nR<nS, nl> (null);

                this.CreateUdvRequested.Invoke (arg);

                if (arg.G () != null) {

                    if (arg.G().d()) {
                        udvTabPage.Tag = null;
                        ShowUdvTab();
                    }
                }
            }
        }

        // load UDV list
        private void LoadUdvList() {
            // Unlike the catalog, this list is fetched on the UI thread, and no loading or failed
            // label is shown for it.
            createUdvBtn.Visible = options.AllowCreateUdv;

            udvListView.Items.Clear();
            udvColumnsGrid.Rows.Clear();

            udvLoadFailedLabel.Visible = false;
            udvLoadingLabel.Visible = false;

            // Without create rights the button panel is hidden and the list fills the freed space.
            if (options.AllowCreateUdv == false) {
                udvBtnPanel.Visible = false;
                udvListView.Dock = System.Windows.Forms.DockStyle.Fill;
            }

            if (UdvListRequested != null) {

                udvListView.Items.Clear();

                nt<nS, np> arg = new nt<nS, np>(null);
                UdvListRequested.Invoke(arg);

                foreach (np view in arg.w()) {

                    // Each entry is shown with E() as text and the view image, and keeps the entry
                    // in Tag for the column load.
                    ListViewItem item = udvListView.Items.Add(view.E(), ViewImageIndex);
                    item.Tag = view;
                }
            }
        }
        
        // handle UDV listview select
        private void udvListViewAfterSelect(object sender, EventArgs e) {

            // SelectedIndexChanged also fires when the selection is cleared; the count check
            // ignores that case and leaves the grid as it was.
            if (udvListView.SelectedItems.Count > 0) {

                udvLoadingLabel.Visible = false;
                udvLoadFailedLabel.Visible = false;
                udvColumnsGrid.Rows.Clear();

                ListViewItem udvNode = udvListView.SelectedItems [0];
                np view = udvNode.Tag as np;

                if (view != null && UdvColumnsRequested != null) {
                
                    CancelUdvColumnsLoad ();

                    // The failed label text is set here on the UI thread; when O() is non-null no
                    // thread starts and its list is drawn at once.
                    if (view.O() == null) {
                        udvLoadFailedLabel.Text = string.Format (Resources.GetString (UdvColumnsLoadErrorKey), view.E ());

                        udvColumnsThread = new Thread (LoadUdvColumnsThread);
                        udvColumnsThread.Start (view);
                    } else {
                        try {
                            // show cached columns
                            this.Invoke (new EventHandler (udvColumnsLoaded), new object[] { view.O () });
                        } catch {}
                    }
                }
            }
        }

        // cancel previous load UDV columns query
        private void CancelUdvColumnsLoad() {
            // Same pattern as CancelTableColumnsLoad, for the UDV column worker.
            if (udvColumnsThread != null && udvColumnsThread.IsAlive) {
                try {
                    udvColumnsThread.Abort();

                } catch (Exception) {
                }
            }
        }

        // load UDV columns thread
        private void LoadUdvColumnsThread(object state) {
            // Mirrors LoadTableColumnsThread: a non-empty b() or an empty list counts as failure,
            // and an abort skips everything after the finally block.
            np view = (np)state;
            bool failed;
            nt<np, nd> arg;
            if (view.O() == null) {
                failed = false;
                try {
                    this.Invoke(new SetVisibleDelegate(controlVisible), new object[]
                    {
                        udvLoadingLabel,
                        true
                    });
                } catch {}

                try {
                    arg = new nt<np, nd>(view);
                    this.UdvColumnsRequested.Invoke(arg);
                    if (!string.IsNullOrEmpty(arg.b()) || arg.w().Count == 0) {
                        failed = true;
                    }
                    else {
                        view.x(arg.w());
                    }
                }
                catch (ThreadAbortException) {
                    // aborted by a newer selection
                }
                catch {
                    failed = true;
                }
                finally {
                    try {
                        this.Invoke(new SetVisibleDelegate(controlVisible), new object[]
                        {
                            udvLoadingLabel,
                            false
                        });
                    } catch {}

                    if (failed) {
                        try {
                            this.Invoke(new SetVisibleDelegate(controlVisible), new object[]
                            {
                                udvLoadFailedLabel,
                                true
                            });
                        } catch {}
                    }
                }
            }

            // Checked again after the fetch so a fresh result and a non-null O() seen at the start
            // both end in the same grid fill.
            if (view.O() != null) {
                try {
                    // show loaded columns
                    this.Invoke (new EventHandler (udvColumnsLoaded), new object[] { view.O () });
                } catch {}
            }
        }
        
        // handle load UDV columns event
        private void udvColumnsLoaded(object sender, EventArgs e) {
            // Runs on the UI thread through Invoke; clears first and fills the six cells per entry
            // in column index order.
            Object lock_grid = udvColumnsGrid;
            lock (lock_grid)
            {
                udvColumnsGrid.Rows.Clear();

                foreach (nd column in (IList<nd>)sender)
                {
                    int newRow = udvColumnsGrid.Rows.Add();
                    DataGridViewRow row = udvColumnsGrid.Rows[newRow];

                    row.Cells[NameColumnIndex].Value = column.f();
                    row.Cells[TypeColumnIndex].Value = column.x();
                    row.Cells[SizeColumnIndex].Value = column.l();
                    row.Cells[KeyColumnIndex].Value = column.O();
                    row.Cells[ReadOnlyColumnIndex].Value = column.w();
                    row.Cells[DescColumnIndex].Value = column.E();
                }
            }
        }

        // load catalog tree unless cached
        private void ShowTableTab() {
            // Any non-null Tag counts as loaded; the flag is set as soon as LoadCatalog returns,
            // which is before the worker finishes, so a failed or empty load stays flagged until a
            // refresh or ResetCache.
            Object lock_tab = tableTabPage;
            lock (lock_tab)
            {
                if (tableTabPage.Tag == null) {
                    LoadCatalog();
                    tableTabPage.Tag = "Cached";
                }
            }
        }

        // load UDV list unless cached
        private void ShowUdvTab() {
            // Because LoadUdvList runs synchronously, the flag is set only after the list has been
            // filled or its handler has returned.
            Object lock_tab = udvTabPage;
            lock (lock_tab)
            {
                if (udvTabPage.Tag == null) {
                    LoadUdvList();
                    udvTabPage.Tag = "Cached";
                }
            }
        }

        /// <summary>
        /// udvTabPage is built here but added to tabControl only in OnLoad; the images must be
        /// added in the order the image index fields and the button ImageIndex values expect, the
        /// failed labels start with empty text that the column loads fill in, and both refresh
        /// buttons start hidden.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            tabControl = new TabControl();
            tableTabPage = new TabPage();
            tableSplitContainer = new SplitContainer();
            tableBtnPanel = new Panel();
            tableLoadingLabel = new Label();
            tableLoadFailedLabel = new Label();
            createTableBtn = new Button();
            imageList = new ImageList(components);
            refreshCatalogBtn = new Button();
            catalogTree = new TreeView();
            catalogContextMenu = new ContextMenuStrip(components);
            menuBtCreateTable = new ToolStripMenuItem();
            tableColumnsLoadingLabel = new Label();
            tableColumnsLoadFailedLabel = new Label();
            tableColumnsGrid = new DataGridView();
            tableNameColumn = new DataGridViewTextBoxColumn();
            tableTypeColumn = new DataGridViewTextBoxColumn();
            tableSizeColumn = new DataGridViewTextBoxColumn();
            tableKeyColumn = new DataGridViewTextBoxColumn();
            tableReadonlyColumn = new DataGridViewTextBoxColumn();
            tableDescColumn = new DataGridViewTextBoxColumn();
            udvTabPage = new TabPage();
            udvSplitContainer = new SplitContainer();
            udvBtnPanel = new Panel();
            createUdvBtn = new Button();
            refreshUdvBtn = new Button();
            udvListView = new ListView();
            udvLoadingLabel = new Label();
            udvLoadFailedLabel = new Label();
            udvColumnsGrid = new DataGridView();
            viewNameColumn = new DataGridViewTextBoxColumn();
            viewTypeColumn = new DataGridViewTextBoxColumn();
            viewSizeColumn = new DataGridViewTextBoxColumn();
            viewKeyColumn = new DataGridViewTextBoxColumn();
            viewReadonlyColumn = new DataGridViewTextBoxColumn();
            viewDescColumn = new DataGridViewTextBoxColumn();
            tabControl.SuspendLayout();
            tableTabPage.SuspendLayout();
            tableSplitContainer.Panel1.SuspendLayout();
            tableSplitContainer.Panel2.SuspendLayout();
            tableSplitContainer.SuspendLayout();
            tableBtnPanel.SuspendLayout();
            catalogContextMenu.SuspendLayout();
            udvTabPage.SuspendLayout();
            udvSplitContainer.Panel1.SuspendLayout();
            udvSplitContainer.Panel2.SuspendLayout();
            udvSplitContainer.SuspendLayout();
            udvBtnPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Controls.Add(tableTabPage);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Location = new Point(0, 0);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(629, 417);
            tabControl.TabIndex = 0;
            // 
            // tableTabPage
            // 
            tableTabPage.Controls.Add(tableSplitContainer);
            tableTabPage.Location = new Point(4, 22);
            tableTabPage.Name = "tableTabPage";
            tableTabPage.Padding = new Padding(3);
            tableTabPage.Size = new Size(621, 391);
            tableTabPage.TabIndex = 0;
            tableTabPage.Text = Resources.GetString(TabTableKey);
            tableTabPage.UseVisualStyleBackColor = true;
            // 
            // tableSplitContainer
            // 
            tableSplitContainer.Dock = DockStyle.Fill;
            tableSplitContainer.FixedPanel = FixedPanel.Panel1;
            tableSplitContainer.Location = new Point(3, 3);
            tableSplitContainer.Name = "tableSplitContainer";
            tableSplitContainer.Panel1.Controls.Add(tableLoadingLabel);
            tableSplitContainer.Panel1.Controls.Add(tableLoadFailedLabel);
            tableSplitContainer.Panel1.Controls.Add(tableBtnPanel);
            tableSplitContainer.Panel1.Controls.Add(catalogTree);
            tableSplitContainer.Panel1MinSize = 120;
            tableSplitContainer.Panel2.Controls.Add(tableColumnsLoadingLabel);
            tableSplitContainer.Panel2.Controls.Add(tableColumnsLoadFailedLabel);
            tableSplitContainer.Panel2.Controls.Add(tableColumnsGrid);
            tableSplitContainer.Size = new Size(615, 385);
            tableSplitContainer.SplitterDistance = 190;
            tableSplitContainer.TabIndex = 4;
            // 
            // tableBtnPanel
            // 
            tableBtnPanel.Controls.Add(createTableBtn);
            tableBtnPanel.Controls.Add(refreshCatalogBtn);
            tableBtnPanel.Dock = DockStyle.Bottom;
            tableBtnPanel.Location = new Point(0, 359);
            tableBtnPanel.Margin = new Padding(0);
            tableBtnPanel.Name = "tableBtnPanel";
            tableBtnPanel.Size = new Size(190, 26);
            tableBtnPanel.TabIndex = 1;
            // 
            // tableLoadingLabel
            // 
            tableLoadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLoadingLabel.Location = new Point(15, 147);
            tableLoadingLabel.Name = "tableLoadingLabel";
            tableLoadingLabel.Size = new Size(150, 17);
            tableLoadingLabel.TabIndex = 2;
            tableLoadingLabel.Text = Resources.GetString(TableLoadingKey);
            tableLoadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            tableLoadingLabel.Visible = false;
            // 
            // tableLoadFailedLabel
            // 
            tableLoadFailedLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLoadFailedLabel.Location = new Point(10, 147);
            tableLoadFailedLabel.Name = "tableLoadFailedLabel";
            tableLoadFailedLabel.Size = new Size(150, 40);
            tableLoadFailedLabel.TabIndex = 2;
            tableLoadFailedLabel.Text = Resources.GetString(TableLoadFailedKey);
            tableLoadFailedLabel.TextAlign = ContentAlignment.MiddleCenter;
            tableLoadFailedLabel.Visible = false;
            // 
            // createTableBtn
            // 
            createTableBtn.AutoSize = true;
            createTableBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            createTableBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            createTableBtn.ImageIndex = 4;
            createTableBtn.ImageList = imageList;
            createTableBtn.Location = new Point(0, 3);
            createTableBtn.Margin = new Padding(0, 3, 0, 3);
            createTableBtn.Name = "createTableBtn";
            createTableBtn.MaximumSize = new Size(150, 24);
            createTableBtn.TabIndex = 0;
            createTableBtn.Text = Resources.GetString(DefineNewTableKey);
            createTableBtn.TextImageRelation = TextImageRelation.ImageBeforeText;
            createTableBtn.UseVisualStyleBackColor = true;
            // 
            // imageList
            // 
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_catalog.png"));
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_schema.png"));
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_table.png"));
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_view.png"));
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_add_table.png"));
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_add_view.png"));
            imageList.Images.Add((Bitmap)Resources.GetObject("odbc_dsn_refresh.png"));
            // 
            // refreshCatalogBtn
            // 
            refreshCatalogBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            refreshCatalogBtn.ImageIndex = 6;
            refreshCatalogBtn.ImageList = imageList;
            refreshCatalogBtn.Location = new Point(166, 3);
            refreshCatalogBtn.Margin = new Padding(3, 3, 0, 3);
            refreshCatalogBtn.Name = "refreshCatalogBtn";
            refreshCatalogBtn.Size = new Size(24, 24);
            refreshCatalogBtn.TabIndex = 1;
            refreshCatalogBtn.TextImageRelation = TextImageRelation.ImageBeforeText;
            refreshCatalogBtn.UseVisualStyleBackColor = true;
            refreshCatalogBtn.Visible = false;
            // 
            // catalogTree
            // 
            catalogTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            catalogTree.ContextMenuStrip = catalogContextMenu;
            catalogTree.HideSelection = false;
            catalogTree.ImageIndex = 0;
            catalogTree.ImageList = imageList;
            catalogTree.Location = new Point(0, 0);
            catalogTree.Margin = new Padding(0);
            catalogTree.Name = "catalogTree";
            catalogTree.SelectedImageIndex = 0;
            catalogTree.ShowLines = false;
            catalogTree.Size = new Size(190, 359);
            catalogTree.TabIndex = 0;
            // 
            // catalogContextMenu
            // 
            catalogContextMenu.Items.AddRange(new ToolStripItem[] { menuBtCreateTable });
            catalogContextMenu.Name = "catalogContextMenu";
            catalogContextMenu.Size = new Size(166, 26);
            // 
            // menuBtCreateTable
            // 
            menuBtCreateTable.Name = "menuBtCreateTable";
            menuBtCreateTable.Size = new Size(165, 22);
            menuBtCreateTable.Text = Resources.GetString(DefineNewTableKey);
            // 
            // tableColumnsLoadingLabel
            // 
            tableColumnsLoadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableColumnsLoadingLabel.Location = new Point(132, 147);
            tableColumnsLoadingLabel.Name = "tableColumnsLoadingLabel";
            tableColumnsLoadingLabel.Size = new Size(185, 17);
            tableColumnsLoadingLabel.TabIndex = 1;
            tableColumnsLoadingLabel.Text = Resources.GetString(TableColumnsLoadingKey);
            tableColumnsLoadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            tableColumnsLoadingLabel.Visible = false;
            // 
            // tableColumnsLoadFailedLabel
            // 
            tableColumnsLoadFailedLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableColumnsLoadFailedLabel.Location = new Point(132, 147);
            tableColumnsLoadFailedLabel.Name = "tableColumnsLoadFailedLabel";
            tableColumnsLoadFailedLabel.Size = new Size(185, 25);
            tableColumnsLoadFailedLabel.TabIndex = 1;
            tableColumnsLoadFailedLabel.Text = "";
            tableColumnsLoadFailedLabel.TextAlign = ContentAlignment.MiddleCenter;
            tableColumnsLoadFailedLabel.Visible = false;
            // 
            // tableColumnsGrid
            // 
            tableColumnsGrid.AllowUserToAddRows = false;
            tableColumnsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            tableColumnsGrid.BackgroundColor = SystemColors.Window;
            tableColumnsGrid.BorderStyle = BorderStyle.Fixed3D;
            tableColumnsGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            tableColumnsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            tableColumnsGrid.Columns.AddRange(new DataGridViewColumn[] {
                tableNameColumn,
                tableTypeColumn,
                tableSizeColumn,
                tableKeyColumn,
                tableReadonlyColumn,
                tableDescColumn });
            tableColumnsGrid.Dock = DockStyle.Fill;
            tableColumnsGrid.GridColor = SystemColors.Control;
            tableColumnsGrid.Location = new Point(0, 0);
            tableColumnsGrid.MultiSelect = false;
            tableColumnsGrid.Name = "tableColumnsGrid";
            tableColumnsGrid.ReadOnly = true;
            tableColumnsGrid.RowHeadersVisible = false;
            tableColumnsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            tableColumnsGrid.Size = new Size(421, 385);
            tableColumnsGrid.TabIndex = 0;
            // 
            // tableNameColumn
            // 
            tableNameColumn.HeaderText = Resources.GetString(TableGridColumnNameKey);
            tableNameColumn.Name = "tableNameColumn";
            tableNameColumn.ReadOnly = true;
            tableNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // tableTypeColumn
            // 
            tableTypeColumn.HeaderText = Resources.GetString(TableGridColumnTypeKey);
            tableTypeColumn.Name = "tableTypeColumn";
            tableTypeColumn.ReadOnly = true;
            tableTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            tableTypeColumn.Width = 65;
            // 
            // tableSizeColumn
            // 
            tableSizeColumn.HeaderText = Resources.GetString(TableGridColumnSizeKey);
            tableSizeColumn.Name = "tableSizeColumn";
            tableSizeColumn.ReadOnly = true;
            tableSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            tableSizeColumn.Width = 40;
            // 
            // tableKeyColumn
            // 
            tableKeyColumn.HeaderText = Resources.GetString(TableGridColumnKeyKey);
            tableKeyColumn.Name = "tableKeyColumn";
            tableKeyColumn.ReadOnly = true;
            tableKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            tableKeyColumn.Width = 40;
            // 
            // tableReadonlyColumn
            // 
            tableReadonlyColumn.HeaderText = Resources.GetString(TableGridColumnReadOnlyKey);
            tableReadonlyColumn.Name = "tableReadonlyColumn";
            tableReadonlyColumn.ReadOnly = true;
            tableReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            tableReadonlyColumn.Width = 65;
            // 
            // tableDescColumn
            // 
            tableDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            tableDescColumn.HeaderText = Resources.GetString(TableGridColumnDescKey);
            tableDescColumn.Name = "tableDescColumn";
            tableDescColumn.ReadOnly = true;
            tableDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // udvTabPage
            // 
            udvTabPage.Controls.Add(udvSplitContainer);
            udvTabPage.Location = new Point(4, 22);
            udvTabPage.Name = "udvTabPage";
            udvTabPage.Padding = new Padding(3);
            udvTabPage.Size = new Size(621, 391);
            udvTabPage.TabIndex = 1;
            udvTabPage.Text = Resources.GetString(TabUdvKey);
            udvTabPage.UseVisualStyleBackColor = true;
            // 
            // udvSplitContainer
            // 
            udvSplitContainer.Dock = DockStyle.Fill;
            udvSplitContainer.FixedPanel = FixedPanel.Panel1;
            udvSplitContainer.Location = new Point(3, 3);
            udvSplitContainer.Name = "udvSplitContainer";
            udvSplitContainer.Panel1.Controls.Add(udvBtnPanel);
            udvSplitContainer.Panel1.Controls.Add(udvListView);
            udvSplitContainer.Panel1MinSize = 120;
            udvSplitContainer.Panel2.Controls.Add(udvLoadingLabel);
            udvSplitContainer.Panel2.Controls.Add(udvLoadFailedLabel);
            udvSplitContainer.Panel2.Controls.Add(udvColumnsGrid);
            udvSplitContainer.Size = new Size(615, 385);
            udvSplitContainer.SplitterDistance = 190;
            udvSplitContainer.TabIndex = 5;
            // 
            // udvBtnPanel
            // 
            udvBtnPanel.Controls.Add(createUdvBtn);
            udvBtnPanel.Controls.Add(refreshUdvBtn);
            udvBtnPanel.Dock = DockStyle.Bottom;
            udvBtnPanel.Location = new Point(0, 359);
            udvBtnPanel.Margin = new Padding(0);
            udvBtnPanel.Name = "udvBtnPanel";
            udvBtnPanel.Size = new Size(190, 26);
            udvBtnPanel.TabIndex = 1;
            // 
            // createUdvBtn
            // 
            createUdvBtn.AutoSize = true;
            createUdvBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            createUdvBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            createUdvBtn.ImageIndex = 5;
            createUdvBtn.ImageList = imageList;
            createUdvBtn.Location = new Point(0, 3);
            createUdvBtn.Margin = new Padding(0, 3, 0, 3);
            createUdvBtn.Name = "createUdvBtn";
            createUdvBtn.MaximumSize = new Size(150, 24);
            createUdvBtn.TabIndex = 0;
            createUdvBtn.Text = Resources.GetString(DefineNewViewKey);
            createUdvBtn.TextImageRelation = TextImageRelation.ImageBeforeText;
            createUdvBtn.UseVisualStyleBackColor = true;
            // 
            // refreshUdvBtn
            // 
            refreshUdvBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            refreshUdvBtn.ImageIndex = 6;
            refreshUdvBtn.ImageList = imageList;
            refreshUdvBtn.Location = new Point(166, 3);
            refreshUdvBtn.Margin = new Padding(3, 3, 0, 3);
            refreshUdvBtn.Name = "refreshUdvBtn";
            refreshUdvBtn.Size = new Size(24, 24);
            refreshUdvBtn.TabIndex = 1;
            refreshUdvBtn.UseVisualStyleBackColor = true;
            refreshUdvBtn.Visible = false;
            // 
            // udvListView
            // 
            udvListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            udvListView.FullRowSelect = true;
            udvListView.HeaderStyle = ColumnHeaderStyle.None;
            udvListView.HideSelection = false;
            udvListView.Location = new Point(0, 0);
            udvListView.Margin = new Padding(0);
            udvListView.MultiSelect = false;
            udvListView.Name = "udvListView";
            udvListView.Size = new Size(190, 359);
            udvListView.SmallImageList = imageList;
            udvListView.TabIndex = 0;
            udvListView.UseCompatibleStateImageBehavior = false;
            udvListView.View = View.List;
            // 
            // udvLoadingLabel
            // 
            udvLoadingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            udvLoadingLabel.Location = new Point(132, 147);
            udvLoadingLabel.Name = "udvLoadingLabel";
            udvLoadingLabel.Size = new Size(185, 17);
            udvLoadingLabel.TabIndex = 1;
            udvLoadingLabel.Text = Resources.GetString(UdvColumnsLoadingKey);
            udvLoadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            udvLoadingLabel.Visible = false;
            // 
            // udvLoadFailedLabel
            // 
            udvLoadFailedLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            udvLoadFailedLabel.Location = new Point(132, 147);
            udvLoadFailedLabel.Name = "udvLoadFailedLabel";
            udvLoadFailedLabel.Size = new Size(185, 17);
            udvLoadFailedLabel.TabIndex = 1;
            udvLoadFailedLabel.Text = "";
            udvLoadFailedLabel.TextAlign = ContentAlignment.MiddleCenter;
            udvLoadFailedLabel.Visible = false;
            // 
            // udvColumnsGrid
            // 
            udvColumnsGrid.AllowUserToAddRows = false;
            udvColumnsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            udvColumnsGrid.BackgroundColor = SystemColors.Window;
            udvColumnsGrid.BorderStyle = BorderStyle.Fixed3D;
            udvColumnsGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            udvColumnsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            udvColumnsGrid.Columns.AddRange(new DataGridViewColumn[] {
                viewNameColumn,
                viewTypeColumn,
                viewSizeColumn,
                viewKeyColumn,
                viewReadonlyColumn,
                viewDescColumn });
            udvColumnsGrid.Dock = DockStyle.Fill;
            udvColumnsGrid.GridColor = SystemColors.Control;
            udvColumnsGrid.Location = new Point(0, 0);
            udvColumnsGrid.MultiSelect = false;
            udvColumnsGrid.Name = "udvColumnsGrid";
            udvColumnsGrid.ReadOnly = true;
            udvColumnsGrid.RowHeadersVisible = false;
            udvColumnsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            udvColumnsGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            udvColumnsGrid.Size = new Size(421, 385);
            udvColumnsGrid.TabIndex = 0;
            // 
            // viewNameColumn
            // 
            viewNameColumn.HeaderText = Resources.GetString(UdvGridColumnNameKey);
            viewNameColumn.Name = "viewNameColunm";
            viewNameColumn.ReadOnly = true;
            viewNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // viewTypeColumn
            // 
            viewTypeColumn.HeaderText = Resources.GetString(UdvGridColumnTypeKey);
            viewTypeColumn.Name = "viewTypeColumn";
            viewTypeColumn.ReadOnly = true;
            viewTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            viewTypeColumn.Width = 65;
            // 
            // viewSizeColumn
            // 
            viewSizeColumn.HeaderText = Resources.GetString(UdvGridColumnSizeKey);
            viewSizeColumn.Name = "viewSizeColumn";
            viewSizeColumn.ReadOnly = true;
            viewSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            viewSizeColumn.Width = 40;
            // 
            // viewKeyColumn
            // 
            viewKeyColumn.HeaderText = Resources.GetString(UdvGridColumnKeyKey);
            viewKeyColumn.Name = "viewKeyColumn";
            viewKeyColumn.ReadOnly = true;
            viewKeyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            viewKeyColumn.Width = 40;
            // 
            // viewReadonlyColumn
            // 
            viewReadonlyColumn.HeaderText = Resources.GetString(UdvGridColumnReadOnlyKey);
            viewReadonlyColumn.Name = "viewReadonlyColumn";
            viewReadonlyColumn.ReadOnly = true;
            viewReadonlyColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            viewReadonlyColumn.Width = 65;
            // 
            // viewDescColumn
            // 
            viewDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            viewDescColumn.HeaderText = Resources.GetString(UdvGridColumnDescKey);
            viewDescColumn.Name = "viewDescColumn";
            viewDescColumn.ReadOnly = true;
            viewDescColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // MetadataExplorerControl
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(tabControl);
            this.Name = "MetadataExplorerControl";
            this.Size = new Size(629, 417);
            tabControl.ResumeLayout(false);
            tableTabPage.ResumeLayout(false);
            tableSplitContainer.Panel1.ResumeLayout(false);
            tableSplitContainer.Panel2.ResumeLayout(false);
            tableSplitContainer.ResumeLayout(false);
            tableBtnPanel.ResumeLayout(false);
            catalogContextMenu.ResumeLayout(false);
            udvTabPage.ResumeLayout(false);
            udvSplitContainer.Panel1.ResumeLayout(false);
            udvSplitContainer.Panel2.ResumeLayout(false);
            udvSplitContainer.ResumeLayout(false);
            udvBtnPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
