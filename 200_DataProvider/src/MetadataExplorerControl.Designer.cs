namespace DataProvider
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Threading;
    using System.Resources;
    using System.Collections;
    using System.Collections.Generic;

    internal sealed class MetadataExplorerControl: System.Windows.Forms.UserControl
    {

        public void AddTablesRequestedHandler(LD handler)
        {
            this.tablesRequested+=handler;
        }

        public void AddTableColumnsRequestedHandler(Lb handler)
        {
            this.tableColumnsRequested+=handler;
        }

        public void AddViewsRequestedHandler(Lq handler)
        {
            this.viewsRequested+=handler;
        }

        public void AddViewColumnsRequestedHandler(LS handler)
        {
            this.viewColumnsRequested+=handler;
        }

        public void AddCreateViewRequestedHandler(Lp handler)
        {
            this.createViewRequested+=handler;
        }

        public void AddCreateTableRequestedHandler(LC handler)
        {
            this.createTableRequested+=handler;
        }

        public void AddQueryRequestedHandler(LU handler)
        {
            this.queryRequested+=handler;
        }

        public void AddDefaultQueryRequestedHandler(LW handler)
        {
            this.defaultQueryRequested+=handler;
        }        
        
        LD tablesRequested;        
        Lb tableColumnsRequested;        
        Lq viewsRequested;        
        LS viewColumnsRequested;        
        Lp createViewRequested;        
        LC createTableRequested;        
        LU queryRequested;        
        LW defaultQueryRequested;
        
        Options options= new Options();
        
        public sealed class Options
        {          
            public Options()
            {
            }
            
            public bool AllowCreateTable=false;
            public bool AllowCreateView=false;
            public bool ShowViewsTab=true;
        }

        readonly int nameColumnIndex=0;
        readonly int typeColumnIndex=1;
        readonly int sizeColumnIndex=2;
        readonly int keyColumnIndex=3;
        readonly int readOnlyColumnIndex=4;
        readonly int descriptionColumnIndex=5;
        readonly int catalogImageIndex=0;
        readonly int schemaImageIndex=1;
        readonly int tableImageIndex=2;
        readonly int viewImageIndex=3;

        private System.Windows.Forms.TabControl mainTabs;
        private System.Windows.Forms.TabPage tablesTab;        
        private System.Windows.Forms.TabPage viewsTab;
        private System.Windows.Forms.TreeView tableTree;
        private System.Windows.Forms.Button createTableButton;
        private System.Windows.Forms.DataGridView columnsGrid;
        private System.Windows.Forms.DataGridView queryResultGrid;
        private System.Windows.Forms.SplitContainer tablesSplit;
        private System.Windows.Forms.TableLayoutPanel tablesLayout;
        private System.Windows.Forms.TableLayoutPanel viewsLayout;
        private System.Windows.Forms.Button refreshTablesButton;
        private System.Windows.Forms.SplitContainer viewsSplit;
        private System.Windows.Forms.DataGridView viewColumnsGrid;
        private System.Windows.Forms.ListView viewList;                
        private System.Windows.Forms.TabControl tableDetailTabs;
        private System.Windows.Forms.TabPage metadataPage;
        private System.Windows.Forms.TabPage queryPage;
        private static ResourceManager resources;
        private System.Windows.Forms.ImageList images;
        private System.ComponentModel.IContainer components = null;        
        private System.Windows.Forms.ContextMenuStrip tableContextMenu;
        private System.Windows.Forms.ToolStripMenuItem createTableMenuItem;       
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn typeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sizeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn keyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn readOnlyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionColumn;
        private System.Windows.Forms.Panel tableButtonsPanel;
        private static readonly string TablesTabKey="tabTable.text";
        private System.Windows.Forms.Label tablesLoadingLabel;
        private System.Windows.Forms.Label tablesLoadFailedLabel;
        private System.Windows.Forms.Label columnsLoadingLabel;
        private System.Windows.Forms.Label columnsLoadFailedLabel;
        private System.Windows.Forms.Label queryLoadingLabel;
        private System.Windows.Forms.Label queryFailedLabel;
        private System.Windows.Forms.Panel viewButtonsPanel;
        private System.Windows.Forms.Button refreshViewsButton;
        private System.Windows.Forms.Button createViewButton;
        private System.Windows.Forms.Label viewColumnsLoadingLabel;
        private System.Windows.Forms.Label viewColumnsLoadFailedLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewSizeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewKeyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewReadOnlyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewDescriptionColumn;
        private System.Windows.Forms.SplitContainer querySplit;
        private System.Windows.Forms.TextBox queryTextBox;
        private System.Windows.Forms.ComboBox limitComboBox;
        private System.Windows.Forms.Label limitLabel;
        private System.Windows.Forms.Button executeButton;        
        private static readonly string ViewsTabKey="tabUDV.text";
        private static readonly string TablesLoadingKey="tableLoading.text";
        private static readonly string TablesLoadFailedKey="tableLoadFailed.text";        
        private static readonly string DefineNewTableKey="defineNewTable.text";
        private static readonly string DefineNewViewKey="defineNewView.text";        
        private static readonly string ColumnsLoadingKey="tableColumnsLoading.text";
        private static readonly string ColumnsLoadErrorKey="tableColumnsLoadError.text";
        private static readonly string QueryLoadingKey="tableQueryDataLoading.text";
        private static readonly string QueryLoadErrorKey="tableQueryDataLoadError.text";        
        private static readonly string ViewColumnsLoadingKey="udvColumnsLoading.text";
        private static readonly string ViewColumnsLoadErrorKey="udvColumnsLoadError.text";        
        private static readonly string TableColumnNameKey="tableGridColumnName.text";
        private static readonly string TableColumnTypeKey="tableGridColumnType.text";
        private static readonly string TableColumnSizeKey="tableGridColumnSize.text";
        private static readonly string TableColumnKeyKey="tableGridColumnKey.text";
        private static readonly string TableColumnReadOnlyKey="tableGridColumnReadOnly.text";
        private static readonly string TableColumnDescKey="tableGridColumnDesc.text";        
        private static readonly string ViewColumnNameKey="udvGridColumnName.text";
        private static readonly string ViewColumnTypeKey="udvGridColumnType.text";
        private static readonly string ViewColumnSizeKey="udvGridColumnSize.text";
        private static readonly string ViewColumnKeyKey="udvGridColumnKey.text";
        private static readonly string ViewColumnReadOnlyKey="udvGridColumnReadOnly.text";
        private static readonly string ViewColumnDescKey="udvGridColumnDesc.text";        
        private static readonly string ExecuteKey="btExecute.text";
        private static readonly string LimitKey="lbLimit.text";
        private static readonly string QueryTabKey="tpQuery.text";
        private static readonly string MetadataTabKey="tpMetadata.text";
        
        Thread tablesThread;
        Thread columnsThread;
        Thread queryThread;
        Thread viewColumnsThread;
        Thread defaultQueryThread;
        
        public MetadataExplorerControl()
        : base()
        {
            InitializeComponent();
            this.WireEvents();
        }
        
        public Options GetOptions()
        {
         Options result=this.options;
            return result;
        }

        private static ResourceManager GetResources()
        {
         ResourceManager result;
         bool missing=resources==null;
            if(missing)
            {
                resources=new ResourceManager("MetadataExplorerControl",typeof(MetadataExplorerControl).Assembly);
            }
            result=resources;
            return result;
        }
        
        public void ResetCache()
        {
            tablesTab.Tag = null;
            viewsTab.Tag = null;
        }
        
        protected override void OnLoad(System.EventArgs e)
        {
         bool hideViews=!this.options.ShowViewsTab;
            if(!hideViews)
            {
                this.mainTabs.TabPages.Add(this.viewsTab); 
            }
            base.OnLoad(e);
        }
        
        protected override void OnEnter(System.EventArgs e)
        {
            this.LoadSelectedTab();
            base.OnEnter(e);
        }
        
        protected override void Dispose(bool disposing)
        {
         bool skip=!disposing||components==null;
            if(!skip)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void WireEvents()
        {
            tableContextMenu.Opening+=new System.ComponentModel.CancelEventHandler(TableContextMenu_Opening);
            this.tableTree.NodeMouseClick+=new System.Windows.Forms.TreeNodeMouseClickEventHandler(TableTree_NodeMouseClick);
            this.tableTree.AfterSelect+=new System.Windows.Forms.TreeViewEventHandler(TableTree_AfterSelect);
            this.createTableButton.Click+=new System.EventHandler(CreateTable_Click);
            this.refreshTablesButton.Click+=new System.EventHandler(RefreshTablesButton_Click);
            this.createTableMenuItem.Click+=new System.EventHandler(CreateTable_Click);

            this.viewList.SelectedIndexChanged+=new System.EventHandler(ViewList_SelectedIndexChanged);
            this.createViewButton.Click+=new System.EventHandler(CreateViewButton_Click);
            this.refreshViewsButton.Click+=new System.EventHandler(RefreshViewsButton_Click);
            
            this.mainTabs.SelectedIndexChanged+=new System.EventHandler(MainTabs_SelectedIndexChanged);
            this.tableDetailTabs.SelectedIndexChanged+=new System.EventHandler(DetailTabs_SelectedIndexChanged);
            this.executeButton.Click+=new System.EventHandler(ExecuteButton_Click);
        }

        private void MainTabs_SelectedIndexChanged(object sender,System.EventArgs e)
        {
            this.LoadSelectedTab();
        }

        private void DetailTabs_SelectedIndexChanged(object sender,System.EventArgs e)
        {
            ShowSelectedTableDetails();
        }

        private void LoadSelectedTab()
        {
         var index=this.mainTabs.SelectedIndex;
            switch(index)
            {
                case 0:
                    EnsureTablesLoaded();
                break;
                        
                case 1:
                    EnsureViewsLoaded();
                break;
            }
        }

        private void ShowSelectedTableDetails()
        {
            TreeNode node=this.tableTree.SelectedNode;
         bool ok=node!=null;
            if(ok)
            {
                ok=!(node.Tag is CatalogRow);
                if(!ok)
                {
                    ok=!(this.tableDetailTabs.SelectedIndex==0);
                    if(!ok)
                    {
                        LoadTableColumns(node.Tag as CatalogRow);
                    }
                    else
                    {
                        LoadDefaultQuery(node.Tag as CatalogRow);
                    }
                }
            }
        }

        private void TableTree_AfterSelect(object sender,TreeViewEventArgs e)
        {
            TreeNode node=this.tableTree.SelectedNode;
         bool ok=node!=null;
            if(ok)
            {
                UpdateCreateTableButton(node);
                ok=node.Tag is CatalogRow;
                if(ok)
                {
                    ok=!(this.tableDetailTabs.SelectedIndex==0);
                    if(!ok)
                    {
                        LoadTableColumns(node.Tag as CatalogRow);
                    }
                    else
                    {
                        LoadDefaultQuery(node.Tag as CatalogRow);
                    }
                }
                else
                {
                    AbortThread(this.columnsThread);
                    AbortThread(this.queryThread);
                    this.columnsLoadingLabel.Visible=false;
                    this.queryLoadingLabel.Visible=false;
                    this.columnsGrid.Rows.Clear();
                    this.queryResultGrid.Rows.Clear();
                    this.queryResultGrid.Columns.Clear();
                }
            }
        }

        private void UpdateCreateTableButton(TreeNode node)
        {
         bool isTable=node.Tag is CatalogRow;
            if(isTable)
            {
                this.createTableButton.Enabled=true;
            }
            else
            {
                isTable=node.Tag is SchemaRequest;
                if(isTable)
                {
                    this.createTableButton.Enabled=true;
                }
                else
                {
                    this.createTableButton.Enabled=false;
                }
            }
        }
        
        private void LoadTableColumns(CatalogRow table)
        {
            this.columnsLoadingLabel.Visible=false;
            this.columnsLoadFailedLabel.Visible=false;
            this.columnsGrid.Rows.Clear();
         bool ok=table!=null&&this.tableColumnsRequested!=null;
            if(ok)
            {
                AbortThread(this.columnsThread);
                ok=table.l()==null;
                if(ok)
                {
                    columnsLoadFailedLabel.Text=string.Format(GetResources().GetString(ColumnsLoadErrorKey),table.x());
                    this.columnsThread=new Thread(new System.Threading.ParameterizedThreadStart(TableColumnsWorker));
                    this.columnsThread.Start(table);
                }
                else
                {
                    try
                    {
                        this.Invoke(new System.EventHandler(ShowTableColumns),new object[]{table.l()});
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void LoadDefaultQuery(CatalogRow table)
        {
         bool ok=table!=null;
            if(ok)
            {
                AbortThread(this.defaultQueryThread);
                this.defaultQueryThread=new Thread(new System.Threading.ParameterizedThreadStart(DefaultQueryWorker));
                this.defaultQueryThread.Start(table);
            }
        }

        private void DefaultQueryWorker(object state)
        {
            CatalogRow table=state as CatalogRow;
         bool skip=state==null||this.defaultQueryRequested==null;
            if(!skip)
            {
             string query=this.defaultQueryRequested(table);
                try
                {
                    this.Invoke(new System.EventHandler(SetQueryText),new object[]{query});
                }
                catch
                {
                }
            }
        }
        
        private void ExecuteButton_Click(object sender,System.EventArgs e)
        {
            this.queryLoadingLabel.Visible=false;
            this.queryFailedLabel.Visible=false;
            this.queryResultGrid.Rows.Clear();
            this.queryResultGrid.Columns.Clear();
         bool empty=StringUtil.vO(queryTextBox.Text);
            if(!empty)
            {
                AbortThread(this.queryThread);
                this.queryThread=new Thread(new System.Threading.ParameterizedThreadStart(QueryWorker));
                this.queryThread.Start(queryTextBox.Text);
            }
        }

        private void QueryWorker(object state)
        {
            string query=state.ToString();
            string limitText=null;
            try
            {
                limitText=(string)this.Invoke(new TextGetter(this.GetText),new object[]{this.limitComboBox});
            }
            catch
            {
            }
            int limit=StringUtil.tk(limitText,100);
            TableDataRequest dataRequest;
            ValueRequest<TableDataRequest,TableDataRow> request;         
         bool skip=StringUtil.vO(query)||this.queryRequested==null;
            if(!skip)
            {
                try
                {
                    this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.queryLoadingLabel,true});
                }
                catch
                {
                }
                dataRequest=new TableDataRequest(query,limit);
                request=new ValueRequest<TableDataRequest,TableDataRow>(dataRequest);
                this.queryRequested(request);
                try
                {
                    this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.queryLoadingLabel,false});
                }
                catch
                {
                }
                skip=StringUtil.vO(request.C());
                if(!skip)
                {
                    try
                    {
                        this.Invoke(new TextSetter(this.SetText),new object[]{this.queryFailedLabel,string.Format(GetResources().GetString(QueryLoadErrorKey),request.C())});
                    }
                    catch
                    {
                    }
                    try
                    {
                        this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.queryFailedLabel,true});
                    }
                    catch
                    {
                    }
                }
                else
                {
                    dataRequest.s(request.p());
                    try
                    {
                        this.Invoke(new System.EventHandler(ShowQueryResult),new object[]{dataRequest});
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void AbortThread(Thread thread)
        {
         bool skip=thread==null||!thread.IsAlive;
            if(!skip)
            {
                try
                {
                    thread.Abort();
                }
                catch(Exception)
                {
                }
            }
        }        

        private void TableColumnsWorker(object state)
        {
            CatalogRow table=(CatalogRow)state;
         bool failed=false;
         bool done=table.l()==null;
            if(done)
            {
                try
                {
                    this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.columnsLoadingLabel,true});
                }
                catch
                {
                }
                
                try
                {
                 ValueRequest<CatalogRow,ColumnRow> request=new ValueRequest<CatalogRow,ColumnRow>(table);
                    this.tableColumnsRequested(request);
                    done=!string.IsNullOrEmpty(request.C())||request.p().Count==0;
                    if(done)
                    {
                        failed=true;
                    }
                    else
                    {
                        table.U(request.p());
                    }
                }
                catch(Exception ex)
                {
                    failed=!(ex is ThreadAbortException);
                }
                finally
                {
                    try
                    {
                        this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.columnsLoadingLabel,false});
                    }
                    catch
                    {
                    }
                    done=!failed;
                    if(!done)
                    {
                        try
                        {
                            this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.columnsLoadFailedLabel,true});
                        }
                        catch
                        {
                        }
                    }
                }
            }
            done=table.l()==null;
            if(!done)
            {
                try
                {
                    this.Invoke(new System.EventHandler(ShowTableColumns),new object[]{table.l()});
                }
                catch
                {
                }
            }
        }
        
        private void SetVisible(Control control,bool visible)
        {
            control.Visible=visible;
        }
        
        private void SetText(Control control,string text)
        {
            control.Text=text;
        }
        
        private string GetText(Control control)
        {
            return control.Text;
        }
        
        private void ShowTableColumns(object data,System.EventArgs e)
        {
         bool lockTaken=false;
            try
            {
                Monitor.Enter(this.columnsGrid,ref lockTaken);
             IList<ColumnRow> columns=(IList<ColumnRow>)data;
                this.columnsGrid.Rows.Clear();
                foreach(ColumnRow column in columns)
                {
                 int index=this.columnsGrid.Rows.Add();
                 DataGridViewRow row=this.columnsGrid.Rows[index];
                    row.Cells[nameColumnIndex].Value=column.q();
                    row.Cells[this.typeColumnIndex].Value=column.l();
                    row.Cells[this.sizeColumnIndex].Value=column.g();
                    row.Cells[this.keyColumnIndex].Value=column.j();
                    row.Cells[readOnlyColumnIndex].Value=column.n();
                    row.Cells[descriptionColumnIndex].Value=column.m();
                }
            }
            finally
            {
             bool release=lockTaken;
                if(release)
                {
                    System.Threading.Monitor.Exit(columnsGrid);
                }
            }
        }

        private void ShowQueryResult(object data,System.EventArgs e)
        {
         bool lockTaken=false;
            try
            {
                System.Threading.Monitor.Enter(this.queryResultGrid,ref lockTaken);
                this.queryResultGrid.Rows.Clear();
                this.queryResultGrid.Columns.Clear();
             TableDataRequest result=(TableDataRequest)data;
                for(int columnIndex=0;columnIndex<result.E().Count;columnIndex++)
                {
                 DataGridViewTextBoxColumn column=new DataGridViewTextBoxColumn();
                    column.HeaderText=result.E()[columnIndex].q();
                 bool isBinary=result.E()[columnIndex].l()=="binary";
                    if(isBinary)
                    {
                        column.HeaderText="Byte Array";
                    }
                    this.queryResultGrid.Columns.Add(column);
                }

                for(int rowIndex=0;rowIndex<result.o().Count;rowIndex++)
                {
                    this.queryResultGrid.Rows.Add(result.o()[rowIndex].q());
                }
            }
            finally
            {
             bool release=lockTaken;
                if(release)
                {
                    System.Threading.Monitor.Exit(queryResultGrid);
                }
            }
        }

        private void CreateTable_Click(object sender,EventArgs e)
        {
            TreeNode node=this.tableTree.SelectedNode;
         bool ok=node!=null;
            if(ok)
            {
                ok=node.Tag is SchemaRequest;
                string catalog;
                string schema;
                if(ok)
                {
                 SchemaRequest schemaRequest=node.Tag as SchemaRequest;
                    catalog=schemaRequest.v();
                    schema=schemaRequest.l();
                }
                else
                {
                    ok=node.Tag is CatalogRow;
                    if(ok)
                    {
                     CatalogRow table=node.Tag as CatalogRow;
                        catalog=table.W();
                        schema=table.q();
                    }
                    else
                    {
                        return;
                    }
                }
                ok=this.createTableRequested!=null;
                if(ok)
                {
                 SchemaRequest target=new SchemaRequest(catalog,schema);
                    ValueRequestWithResult<SchemaRequest,ActivationResult> request=new ValueRequestWithResult<SchemaRequest,ActivationResult>(target);
                    this.createTableRequested(request);
                    ok=request.A()!=null&&request.A().r();
                    if(ok)
                    {
                        this.tablesTab.Tag=null;
                        EnsureTablesLoaded();
                    }
                }
            }
        }

        private TreeNode FindOrAddNode(TreeNode parent,string text)
        {
            TreeNodeCollection nodes=parent==null?this.tableTree.Nodes:parent.Nodes;
            foreach(TreeNode existing in nodes)
            {
             CatalogRequest request=existing.Tag as CatalogRequest;
             bool match=request!=null;
                if(match)
                {
                    match=string.Equals(request.wt(),text,StringComparison.CurrentCultureIgnoreCase);
                    if(match)
                    {
                     TreeNode found=existing;
                        return found;
                    }
                }
            }
            TreeNode added;
         bool isRoot=parent==null;
            if(isRoot)
            {
                added=this.tableTree.Nodes.Add(text);
            }
            else
            {
                added=parent.Nodes.Add(text);
            }
            isRoot=parent==null;
            if(isRoot)
            {
                added.Tag=new VV(text);
                added.SelectedImageIndex=added.ImageIndex=catalogImageIndex;
            }
            else
            {
                added.Tag=new SchemaRequest(((CatalogRequest)parent.Tag).wt(),text);
                added.SelectedImageIndex=added.ImageIndex=schemaImageIndex;
            }
         TreeNode result=added;
            return result;
        }

        private void RefreshTablesButton_Click(object sender,System.EventArgs e)
        {            
            this.tablesTab.Tag=null;
            EnsureTablesLoaded();
        }

        private void RefreshViewsButton_Click(object sender,System.EventArgs e)
        {
            viewsTab.Tag=null;
            EnsureViewsLoaded();
        }

        private void LoadTables()
        {
            this.createTableButton.Visible=this.options.AllowCreateTable;
            this.createTableMenuItem.Visible=this.options.AllowCreateTable;
            this.createTableButton.Enabled=false;           
            this.columnsGrid.Rows.Clear();
            this.tableTree.Nodes.Clear();
            this.columnsLoadingLabel.Visible=false;
            this.columnsLoadFailedLabel.Visible=false;
            this.queryLoadingLabel.Visible=false;
            this.queryFailedLabel.Visible=false;
            this.tablesLoadingLabel.Visible=false;
            this.tablesLoadFailedLabel.Visible=false;
         bool hideButtons=!this.options.AllowCreateTable;
            if(!hideButtons)
            {
                this.tableButtonsPanel.Visible=true;
            }
         bool hasHandler=this.tablesRequested!=null;
            if(hasHandler)
            {                
                this.tableTree.Nodes.Clear();
                AbortTablesThread();
                this.tablesThread=new Thread(new System.Threading.ThreadStart(TablesWorker));
                this.tablesThread.Start();
            }
        }
               
        private void TablesWorker()
        {
         List<CatalogRow> tables=new List<CatalogRow>();
            try
            {
                this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.tablesLoadingLabel,true});
            }
            catch
            {
            }
            try
            {
             ValueRequest<SchemaRequest,CatalogRow> request=new ValueRequest<SchemaRequest,CatalogRow>(null);
                this.tablesRequested(request);
                tables=(List<CatalogRow>)request.p();
            }
            catch
            {
            }
            finally
            {
                try
                {
                    this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.tablesLoadingLabel,false});
                }
                catch
                {
                }
            }

            bool any=tables.Count>0;
            if(any)
            {
                try
                {
                    this.Invoke(new System.EventHandler(ShowTables),new object[]{tables});
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.tablesLoadFailedLabel,true});
                }
                catch
                {
                }
            }
        }

        private void ShowTables(object data,System.EventArgs e)
        {
         bool lockTaken=false;
            try
            {
                System.Threading.Monitor.Enter(this.tableTree,ref lockTaken);
                foreach(CatalogRow table in (IList<CatalogRow>)data)
                {
                 bool match=table.W()!=null&&table.q()!=null;
                    if(match)
                    {
                     TreeNode catalogNode=this.FindOrAddNode(null,table.W());
                     TreeNode schemaNode=this.FindOrAddNode(catalogNode,table.q());
                     TreeNode tableNode=schemaNode.Nodes.Add(table.x());
                        match=string.Equals(table.p(),"TABLE");
                        if(match)
                        {
                            tableNode.ImageIndex=this.tableImageIndex;
                            tableNode.SelectedImageIndex=this.tableImageIndex;
                        }
                        else
                        {
                            tableNode.ImageIndex=this.viewImageIndex;
                            tableNode.SelectedImageIndex=this.viewImageIndex;
                        }
                        tableNode.Tag=new CatalogRow(((CatalogRequest)catalogNode.Tag).wt(),((CatalogRequest)schemaNode.Tag).wt(),table.x(),table.p());
                    }
                    else
                    {
                        match=table.W()!=null&&table.q()==null;
                        if(match)
                        {
                         TreeNode catalogNode=this.FindOrAddNode(null,table.W());
                         TreeNode tableNode=catalogNode.Nodes.Add(table.x());
                            match=string.Equals(table.p(),"TABLE");
                            if(match)
                            {
                                tableNode.ImageIndex=this.tableImageIndex;
                                tableNode.SelectedImageIndex=this.tableImageIndex;
                            }
                            else
                            {
                                tableNode.ImageIndex=this.viewImageIndex;
                                tableNode.SelectedImageIndex=this.viewImageIndex;
                            }
                            tableNode.Tag=new CatalogRow(((CatalogRequest)catalogNode.Tag).wt(),null,table.x(),table.p());
                        }
                        else
                        {
                         TreeNode tableNode=this.tableTree.Nodes.Add(table.x());
                            match=string.Equals(table.p(),"TABLE");
                            if(match)
                            {
                                tableNode.ImageIndex=this.tableImageIndex;
                                tableNode.SelectedImageIndex=this.tableImageIndex;
                            }
                            else
                            {
                                tableNode.ImageIndex=this.viewImageIndex;
                                tableNode.SelectedImageIndex=this.viewImageIndex;
                            }
                            tableNode.Tag=new CatalogRow(null,table.q(),table.x(),table.p());
                        }
                    }
                }
            }
            finally
            {
             bool release=lockTaken;
                if(release)
                {
                    System.Threading.Monitor.Exit(tableTree);
                }
            }
         bool hasNodes=this.tableTree.Nodes.Count>0;
            if(hasNodes)
            {
                tableTree.ExpandAll();
                this.tableTree.SelectedNode=this.tableTree.Nodes[0];
                this.tableTree.Focus();
                this.tableTree.Select();
            }
        }
        
        private void AbortTablesThread()
        {
         bool skip=tablesThread==null||!tablesThread.IsAlive;
            if(!skip)
            {
                try
                {
                    tablesThread.Abort();
                }
                catch(Exception)
                {
                }
            }
        }
                
        private void TableTree_NodeMouseClick(object sender,TreeNodeMouseClickEventArgs e)
        {
            this.tableTree.SelectedNode=e.Node;
            ShowSelectedTableDetails();
            this.tableTree.Focus();
        }       

        private void TableContextMenu_Opening(object sender,System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node=this.tableTree.SelectedNode;
         bool ok=node!=null;
            if(ok)
            {
                ok=node.Tag is CatalogRow;
                if(ok)
                {
                    this.createTableMenuItem.Enabled=true;
                }
                else
                {
                    ok=node.Tag is SchemaRequest;
                    if(ok)
                    {
                        this.createTableMenuItem.Enabled=true;
                        this.createTableButton.Enabled=true;
                    }
                    else
                    {
                        this.createTableMenuItem.Enabled=false;
                        this.createTableButton.Enabled=false;
                    }
                }
            }
        }

        private void LoadViews()
        {
            this.createViewButton.Visible=this.options.AllowCreateView;
            this.viewList.Items.Clear();
            this.viewColumnsGrid.Rows.Clear();
            this.viewColumnsLoadFailedLabel.Visible=false;
            this.viewColumnsLoadingLabel.Visible=false;
         bool hideButtons=!this.options.AllowCreateView;
            if(!hideButtons)
            {
                this.viewButtonsPanel.Visible=true;
            }
         bool hasHandler=this.viewsRequested!=null;
            if(hasHandler)
            {
                this.viewList.Items.Clear();
             ValueRequest<CatalogRequest,SchemaRow> request=new ValueRequest<CatalogRequest,SchemaRow>(null);
                this.viewsRequested(request);
                foreach(SchemaRow view in request.p())
                {
                 ListViewItem item=this.viewList.Items.Add(view.s(),this.viewImageIndex);
                    item.Tag=view;
                }
            }
        }
        
        private void ViewList_SelectedIndexChanged(object sender,System.EventArgs e)
        {         
         bool ok=this.viewList.SelectedItems.Count>0;
            if(ok)
            {
                this.viewColumnsLoadingLabel.Visible=false;
                this.viewColumnsLoadFailedLabel.Visible=false;
                this.viewColumnsGrid.Rows.Clear();
             ListViewItem item=this.viewList.SelectedItems[0];
             SchemaRow view=item.Tag as SchemaRow;
                ok=view!=null&&this.viewColumnsRequested!=null;
                if(ok)
                {
                    AbortViewColumnsThread();
                    ok=view.x()==null;
                    if(ok)
                    {
                        viewColumnsLoadFailedLabel.Text=string.Format(GetResources().GetString(ViewColumnsLoadErrorKey),view.s());
                        this.viewColumnsThread=new Thread(new System.Threading.ParameterizedThreadStart(ViewColumnsWorker));
                        this.viewColumnsThread.Start(view);
                    }
                    else
                    {
                        try
                        {
                            this.Invoke(new System.EventHandler(ShowViewColumns),new object[]{view.x()});
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private void ViewColumnsWorker(object state)
        {
            SchemaRow view=(SchemaRow)state;
         bool failed=false;
         bool done=view.x()==null;
            if(done)
            {
                try
                {
                    this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.viewColumnsLoadingLabel,true});
                }
                catch
                {
                }
                
                try
                {
                 ValueRequest<SchemaRow,ColumnRow> request=new ValueRequest<SchemaRow,ColumnRow>(view);
                    this.viewColumnsRequested(request);
                    done=!string.IsNullOrEmpty(request.C())||request.p().Count==0;
                    if(done)
                    {
                        failed=true;
                    }
                    else
                    {
                        view.q(request.p());
                    }
                }
                catch(Exception ex)
                {
                    failed=!(ex is ThreadAbortException);
                }
                finally
                {
                    try
                    {
                        this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.viewColumnsLoadingLabel,false});
                    }
                    catch
                    {
                    }
                    done=!failed;
                    if(!done)
                    {
                        try
                        {
                            this.Invoke(new VisibilityHandler(this.SetVisible),new object[]{this.viewColumnsLoadFailedLabel,true});
                        }
                        catch
                        {
                        }
                    }
                }
            }
            done=view.x()==null;
            if(!done)
            {
                try
                {
                    this.Invoke(new System.EventHandler(ShowViewColumns),new object[]{view.x()});
                }
                catch
                {
                }
            }
        }

        private void ShowViewColumns(object data,System.EventArgs e)
        {
         bool lockTaken=false;
            try
            {
                System.Threading.Monitor.Enter(this.viewColumnsGrid,ref lockTaken);
                this.viewColumnsGrid.Rows.Clear();
             IList<ColumnRow> columns=(IList<ColumnRow>)data;
                foreach(ColumnRow column in columns)
                {
                 int index=this.viewColumnsGrid.Rows.Add();
                 DataGridViewRow row=this.viewColumnsGrid.Rows[index];
                    row.Cells[nameColumnIndex].Value=column.q();
                    row.Cells[this.typeColumnIndex].Value=column.l();
                    row.Cells[this.sizeColumnIndex].Value=column.g();
                    row.Cells[this.keyColumnIndex].Value=column.j();
                    row.Cells[readOnlyColumnIndex].Value=column.n();
                    row.Cells[descriptionColumnIndex].Value=column.m();
                }
            }
            finally
            {
             bool release=lockTaken;
                if(release)
                {
                    System.Threading.Monitor.Exit(viewColumnsGrid);
                }
            }
        }
        
        private void AbortViewColumnsThread()
        {
         bool skip=viewColumnsThread==null||!viewColumnsThread.IsAlive;
            if(!skip)
            {
                try
                {
                    viewColumnsThread.Abort();
                }
                catch(Exception)
                {
                }
            }
        }
        
        private void CreateViewButton_Click(object sender,System.EventArgs e)
        {
         bool ok=this.createViewRequested!=null;
            if(ok)
            {
                ValueRequestWithResult<CatalogRequest,ActivationResult> request=new ValueRequestWithResult<CatalogRequest,ActivationResult>(null);
                this.createViewRequested(request);
                ok=request.A()!=null&&request.A().r();
                if(ok)
                {
                    this.viewsTab.Tag=null;
                    EnsureViewsLoaded();
                }
            }
        }
        
        private void EnsureTablesLoaded()
        {
            Monitor.Enter(this.tablesTab);
            try
            {
                bool notCached=tablesTab.Tag==null;
                if(notCached)
                {
                    LoadTables();
                    this.tablesTab.Tag="Cached";
                }
            }
            finally
            {
                Monitor.Exit(this.tablesTab);
            }
        }

        private void EnsureViewsLoaded()
        {
            Monitor.Enter(this.viewsTab);
            try
            {
                bool notCached=viewsTab.Tag==null;
                if(notCached)
                {
                    LoadViews();
                    this.viewsTab.Tag="Cached";
                }
            }
            finally
            {
                Monitor.Exit(this.viewsTab);
            }
        }        
        
        private void SetQueryText(object data,EventArgs e)
        {
         bool lockTaken=false;
            try
            {
                System.Threading.Monitor.Enter(this.queryTextBox,ref lockTaken);
                this.queryTextBox.Text=data as string;
            }
            finally
            {
             bool release=lockTaken;
                if(release)
                {
                    System.Threading.Monitor.Exit(queryTextBox);
                }
            }
        }
        
        private delegate void VisibilityHandler(Control control,bool visible);
        private delegate void TextSetter(Control control,string text);
        private delegate string TextGetter(Control control);
        
        private void InitializeComponent()
        {
            this.components=new System.ComponentModel.Container();                                     
            this.mainTabs=new System.Windows.Forms.TabControl();
            this.tablesTab=new System.Windows.Forms.TabPage();
            this.tablesSplit=new System.Windows.Forms.SplitContainer();            
            this.tableDetailTabs=new System.Windows.Forms.TabControl();
            this.metadataPage=new System.Windows.Forms.TabPage();
            this.queryPage=new System.Windows.Forms.TabPage();
            this.tableButtonsPanel=new System.Windows.Forms.Panel();
            this.tablesLoadingLabel=new System.Windows.Forms.Label();
            this.tablesLoadFailedLabel=new System.Windows.Forms.Label();
            this.createTableButton=new System.Windows.Forms.Button();
            this.images=new System.Windows.Forms.ImageList(components);
            this.refreshTablesButton=new System.Windows.Forms.Button();
            this.tableTree=new System.Windows.Forms.TreeView();
            this.tableContextMenu=new System.Windows.Forms.ContextMenuStrip(components);
            this.createTableMenuItem=new System.Windows.Forms.ToolStripMenuItem();
            this.columnsLoadingLabel=new System.Windows.Forms.Label();
            this.columnsLoadFailedLabel=new System.Windows.Forms.Label();
            this.queryLoadingLabel=new System.Windows.Forms.Label();
            this.queryFailedLabel=new System.Windows.Forms.Label();
            this.columnsGrid=new System.Windows.Forms.DataGridView();
            this.nameColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.typeColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sizeColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.keyColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.readOnlyColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descriptionColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.queryResultGrid=new System.Windows.Forms.DataGridView();
            this.viewsTab=new System.Windows.Forms.TabPage();
            this.viewsSplit=new System.Windows.Forms.SplitContainer();
            this.viewButtonsPanel=new System.Windows.Forms.Panel();
            this.createViewButton=new System.Windows.Forms.Button();
            this.refreshViewsButton=new System.Windows.Forms.Button();
            this.viewList=new System.Windows.Forms.ListView();
            this.viewColumnsLoadingLabel=new System.Windows.Forms.Label();
            this.viewColumnsLoadFailedLabel=new System.Windows.Forms.Label();
            this.viewColumnsGrid=new System.Windows.Forms.DataGridView();
            this.viewNameColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewTypeColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewSizeColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewKeyColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewReadOnlyColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewDescriptionColumn=new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.querySplit=new System.Windows.Forms.SplitContainer();
            this.executeButton=new System.Windows.Forms.Button();
            this.limitLabel=new System.Windows.Forms.Label();
            this.limitComboBox=new System.Windows.Forms.ComboBox();
            this.queryTextBox=new System.Windows.Forms.TextBox();
            this.tablesLayout=new System.Windows.Forms.TableLayoutPanel();
            this.viewsLayout=new System.Windows.Forms.TableLayoutPanel();
                     
            this.mainTabs.SuspendLayout();
            this.tablesTab.SuspendLayout();
            this.tablesSplit.Panel1.SuspendLayout();
            this.tablesSplit.Panel2.SuspendLayout();
            this.tablesSplit.SuspendLayout();
            this.tableButtonsPanel.SuspendLayout();
            this.tableContextMenu.SuspendLayout();
            this.viewsTab.SuspendLayout();
            this.viewsSplit.Panel1.SuspendLayout();
            this.viewsSplit.Panel2.SuspendLayout();
            this.viewsSplit.SuspendLayout();
            this.viewButtonsPanel.SuspendLayout();
            this.SuspendLayout();            
                     
            // 
            // images
            //             
            this.images.TransparentColor=System.Drawing.Color.Transparent;
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_catalog.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_schema.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_table.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_view.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_add_table.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_add_view.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_refresh.png"));
            this.images.Images.Add((System.Drawing.Image)(System.Drawing.Bitmap)GetResources().GetObject("odbc_dsn_bg.png"));            
            
            // 
            // mainTabs
            //                         
            this.mainTabs.Controls.Add(this.tablesTab);
            this.mainTabs.Dock=System.Windows.Forms.DockStyle.Fill;
            this.mainTabs.Location=new System.Drawing.Point(0,0);
            this.mainTabs.Name="qo";
            this.mainTabs.SelectedIndex=0;
            this.mainTabs.Size=new System.Drawing.Size(629,417);
            this.mainTabs.TabIndex=0;            
            
            // 
            // tablesTab
            //             
            this.tablesTab.Controls.Add(this.tablesSplit);
            this.tablesTab.Location=new System.Drawing.Point(4,22);
            this.tablesTab.Name="qe";
            this.tablesTab.Padding=new System.Windows.Forms.Padding(3);
            this.tablesTab.Size=new System.Drawing.Size(621,391);
            this.tablesTab.TabIndex=0;
            this.tablesTab.Text=GetResources().GetString(MetadataExplorerControl.TablesTabKey);
            this.tablesTab.UseVisualStyleBackColor=true;            
            
            // 
            // tablesSplit
            // 
            this.tablesSplit.Dock=System.Windows.Forms.DockStyle.Fill;
            this.tablesSplit.FixedPanel=System.Windows.Forms.FixedPanel.Panel1;
            this.tablesSplit.Location=new System.Drawing.Point(3,3);
            this.tablesSplit.Name="ll";

            // 
            // metadataPage
            // 
            this.metadataPage.Controls.Add(this.columnsLoadingLabel);
            this.metadataPage.Controls.Add(this.columnsLoadFailedLabel);
            this.metadataPage.Controls.Add(this.columnsGrid);
            this.metadataPage.Dock=System.Windows.Forms.DockStyle.Fill;
            this.metadataPage.Margin=new System.Windows.Forms.Padding(0);
            this.metadataPage.Name="lm";
            this.metadataPage.TabIndex=1;
            this.metadataPage.Text=GetResources().GetString(MetadataExplorerControl.MetadataTabKey);

			//            
			// querySplit
			//            
			this.querySplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.querySplit.Location = new System.Drawing.Point(0, 0);
			this.querySplit.Name = "fd";
			this.querySplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.querySplit.Size = new System.Drawing.Size(800, 450);
			this.querySplit.SplitterDistance = 80;
			this.querySplit.Panel1MinSize = 80;
			this.querySplit.TabIndex = 1;

            // 
            // executeButton
            //             
            this.executeButton.Location=new System.Drawing.Point(0,3);
            this.executeButton.Name="fu";
            this.executeButton.Size=new System.Drawing.Size(75,23);
            this.executeButton.TabIndex=0;
            this.executeButton.Text=GetResources().GetString(MetadataExplorerControl.ExecuteKey);
                        
            this.executeButton.ForeColor = Color.White;
            this.executeButton.UseVisualStyleBackColor = true;
            this.executeButton.BackgroundImage = this.images.Images[7];
            this.executeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.executeButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;

            // 
            // limitLabel
            //             
            this.limitLabel.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Right));
            this.limitLabel.Location=new System.Drawing.Point(708,7);
            this.limitLabel.Name="fK";
            this.limitLabel.Size=new System.Drawing.Size(42,16);
            this.limitLabel.TabIndex=1;
            this.limitLabel.Text=GetResources().GetString(MetadataExplorerControl.LimitKey);

            // 
            // limitComboBox
            //             
            this.limitComboBox.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Right));
            this.limitComboBox.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.limitComboBox.Items.AddRange(new object[] {100,
            200,
            500});
            this.limitComboBox.SelectedIndex=0;
            this.limitComboBox.FormattingEnabled=true;
            this.limitComboBox.Location=new System.Drawing.Point(749,3);
            this.limitComboBox.Name="fR";
            this.limitComboBox.Size=new System.Drawing.Size(50,21);
            this.limitComboBox.TabIndex=2;

            // 
            // queryTextBox
            //             
            this.queryTextBox.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.queryTextBox.Location=new System.Drawing.Point(0,27);
            this.queryTextBox.Multiline=true;
            this.queryTextBox.Name="fp";
            this.queryTextBox.Size=new System.Drawing.Size(800,62);
            this.queryTextBox.TabIndex=3;

            // 
            // querySplit.Panel1
            // 
            this.querySplit.Panel1.Controls.Add(this.queryTextBox);
            this.querySplit.Panel1.Controls.Add(this.limitComboBox);
            this.querySplit.Panel1.Controls.Add(this.limitLabel);
            this.querySplit.Panel1.Controls.Add(this.executeButton);
            this.querySplit.Panel1.Cursor=System.Windows.Forms.Cursors.Default;

            // 
            // querySplit.Panel2
            // 
            this.querySplit.Panel2.Controls.Add(this.queryLoadingLabel);
            this.querySplit.Panel2.Controls.Add(this.queryFailedLabel);
            this.querySplit.Panel2.Controls.Add(this.queryResultGrid);
            this.querySplit.Panel2.Cursor=System.Windows.Forms.Cursors.Default;           
			
			// 
            // queryPage
            // 
            this.queryPage.Controls.Add(this.querySplit);
            this.queryPage.Dock=System.Windows.Forms.DockStyle.Fill;
            this.queryPage.Margin=new System.Windows.Forms.Padding(0);
            this.queryPage.Name="lh";
            this.queryPage.TabIndex=2;
            this.queryPage.Text=GetResources().GetString(MetadataExplorerControl.QueryTabKey);

            //            
            // tableDetailTabs
            //            
            this.tableDetailTabs.Controls.Add(this.metadataPage);
            this.tableDetailTabs.Controls.Add(this.queryPage);
            this.tableDetailTabs.Dock=System.Windows.Forms.DockStyle.Fill;
            this.tableDetailTabs.Name="tpDataView";
            this.tableDetailTabs.SelectedIndex=0;
            this.tableDetailTabs.TabIndex=0;

            // 
            // tablesSplit panels
            // 
            this.tablesSplit.Panel1.Controls.Add(this.tablesLoadingLabel);
            this.tablesSplit.Panel1.Controls.Add(this.tablesLoadFailedLabel);
            this.tablesSplit.Panel1.Controls.Add(this.tablesLayout);
            this.tablesSplit.Panel1MinSize=120;
            this.tablesSplit.Panel2.Controls.Add(this.tableDetailTabs);
            this.tablesSplit.Size=new System.Drawing.Size(615,385);
            this.tablesSplit.SplitterDistance=190;
            this.tablesSplit.TabIndex=4;
            
            // 
            // tablesLayout
            //            
            this.tablesLayout.Dock=System.Windows.Forms.DockStyle.Fill;
            this.tablesLayout.RowCount=2;
            this.tablesLayout.ColumnCount=1;
            this.tablesLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent,100f));
            this.tablesLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));                       
            this.tablesLayout.Controls.Add(this.tableTree, 0, 0);
            this.tablesLayout.Controls.Add(this.tableButtonsPanel, 0, 1);

            // 
            // tableButtonsPanel
            // 
            this.tableButtonsPanel.Controls.Add(this.createTableButton);
            this.tableButtonsPanel.Controls.Add(this.refreshTablesButton);
            this.tableButtonsPanel.Dock=System.Windows.Forms.DockStyle.Bottom;
            this.tableButtonsPanel.Location=new System.Drawing.Point(0,359);
            this.tableButtonsPanel.Margin=new System.Windows.Forms.Padding(0);
            this.tableButtonsPanel.Name="lv";
            this.tableButtonsPanel.Size=new System.Drawing.Size(190,26);
            this.tableButtonsPanel.Visible=false;
            this.tableButtonsPanel.TabIndex=1;                       
            
            // 
            // tablesLoadingLabel
            // 
            this.tablesLoadingLabel.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.tablesLoadingLabel.Location=new System.Drawing.Point(15,147);
            this.tablesLoadingLabel.Name="lx";
            this.tablesLoadingLabel.Size=new System.Drawing.Size(150,17);
            this.tablesLoadingLabel.TabIndex=2;
            this.tablesLoadingLabel.Text=GetResources().GetString(MetadataExplorerControl.TablesLoadingKey);
            this.tablesLoadingLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.tablesLoadingLabel.Visible=false;
            
            // 
            // tablesLoadFailedLabel
            // 
            this.tablesLoadFailedLabel.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.tablesLoadFailedLabel.Location=new System.Drawing.Point(10,147);
            this.tablesLoadFailedLabel.Name="lZ";
            this.tablesLoadFailedLabel.Size=new System.Drawing.Size(150,40);
            this.tablesLoadFailedLabel.TabIndex=2;
            this.tablesLoadFailedLabel.Text=GetResources().GetString(MetadataExplorerControl.TablesLoadFailedKey);
            this.tablesLoadFailedLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.tablesLoadFailedLabel.Visible=false;
            
            // 
            // createTableButton
            // 
            this.createTableButton.AutoSize=true;
            this.createTableButton.AutoSizeMode=System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.createTableButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Left;
            this.createTableButton.ImageIndex=4;
            this.createTableButton.ImageList=this.images;
            this.createTableButton.Location=new System.Drawing.Point(0,3);
            this.createTableButton.Margin=new System.Windows.Forms.Padding(0,3,0,3);
            this.createTableButton.Name="qZ";
            this.createTableButton.MaximumSize = new System.Drawing.Size(150,24);
            this.createTableButton.TabIndex=0;
            this.createTableButton.Text=GetResources().GetString(MetadataExplorerControl.DefineNewTableKey);            
            this.createTableButton.TextImageRelation=System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.createTableButton.UseVisualStyleBackColor=true;
            this.createTableButton.Visible=false;
            
            // 
            // refreshTablesButton
            // 
            this.refreshTablesButton.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right)));
            this.refreshTablesButton.ImageIndex=6;
            this.refreshTablesButton.ImageList=this.images;
            this.refreshTablesButton.Location=new System.Drawing.Point(166,3);
            this.refreshTablesButton.Margin=new System.Windows.Forms.Padding(3,3,0,3);
            this.refreshTablesButton.Name="lw";
            this.refreshTablesButton.Size=new System.Drawing.Size(24,24);
            this.refreshTablesButton.TabIndex=1;            
            this.refreshTablesButton.TextImageRelation=System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.refreshTablesButton.UseVisualStyleBackColor=true;
            this.refreshTablesButton.Visible=false;
            
            // 
            // tableTree
            // 
            this.tableTree.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.tableTree.ContextMenuStrip=this.tableContextMenu;
            this.tableTree.HideSelection=false;
            this.tableTree.ImageIndex=0;
            this.tableTree.ImageList=this.images;
            this.tableTree.Location=new System.Drawing.Point(0,0);
            this.tableTree.Margin=new System.Windows.Forms.Padding(0);
            this.tableTree.Name="qx";
            this.tableTree.SelectedImageIndex=0;
            this.tableTree.ShowLines=false;
            this.tableTree.Size=new System.Drawing.Size(190,359);
            this.tableTree.TabIndex=0;
            
            // 
            // tableContextMenu
            // 
            this.tableContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createTableMenuItem});
            this.tableContextMenu.Name="ld";
            this.tableContextMenu.Size=new System.Drawing.Size(166,26);            
            
            // 
            // createTableMenuItem
            // 
            this.createTableMenuItem.Name="menuBtCreateTable";
            this.createTableMenuItem.Size=new System.Drawing.Size(165,22);
            this.createTableMenuItem.Text=GetResources().GetString(MetadataExplorerControl.DefineNewTableKey);
            this.createTableMenuItem.Visible=false;
            
            // 
            // columnsLoadingLabel
            // 
            this.columnsLoadingLabel.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.columnsLoadingLabel.Location=new System.Drawing.Point(30,30);
            this.columnsLoadingLabel.Name="fc";
            this.columnsLoadingLabel.Size=new System.Drawing.Size(150,17);
            this.columnsLoadingLabel.TabIndex=1;
            this.columnsLoadingLabel.Text=GetResources().GetString(MetadataExplorerControl.ColumnsLoadingKey);
            this.columnsLoadingLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.columnsLoadingLabel.BackColor=System.Drawing.SystemColors.Window;
            this.columnsLoadingLabel.Visible=false;
            
            // 
            // columnsLoadFailedLabel
            // 
            this.columnsLoadFailedLabel.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.columnsLoadFailedLabel.Location=new System.Drawing.Point(30,30);
            this.columnsLoadFailedLabel.Name="fq";
            this.columnsLoadFailedLabel.Size=new System.Drawing.Size(150,25);
            this.columnsLoadFailedLabel.TabIndex=1;
            this.columnsLoadFailedLabel.Text="";
            this.columnsLoadFailedLabel.BackColor=System.Drawing.SystemColors.Window;
            this.columnsLoadFailedLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.columnsLoadFailedLabel.Visible=false;
            
            // 
            // queryLoadingLabel
            // 
            this.queryLoadingLabel.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.queryLoadingLabel.Location=new System.Drawing.Point(30,30);
            this.queryLoadingLabel.Name="lbLoadingTableColumns";
            this.queryLoadingLabel.Size=new System.Drawing.Size(150,17);
            this.queryLoadingLabel.TabIndex=1;
            this.queryLoadingLabel.Text=GetResources().GetString(MetadataExplorerControl.QueryLoadingKey);
            this.queryLoadingLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.queryLoadingLabel.BackColor=System.Drawing.SystemColors.Window;
            this.queryLoadingLabel.Visible=false;
            
            // 
            // queryFailedLabel
            // 
            this.queryFailedLabel.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.queryFailedLabel.Location=new System.Drawing.Point(30,30);
            this.queryFailedLabel.Name="ff";
            this.queryFailedLabel.Size=new System.Drawing.Size(150,25);
            this.queryFailedLabel.TabIndex=1;
            this.queryFailedLabel.Text="";
            this.queryFailedLabel.BackColor=System.Drawing.SystemColors.Window;
            this.queryFailedLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.queryFailedLabel.Visible=false;
            
            // 
            // columnsGrid
            // 
            this.columnsGrid.AllowUserToAddRows=false;
            this.columnsGrid.AutoSizeRowsMode=System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.columnsGrid.BackgroundColor=System.Drawing.SystemColors.Window;
            this.columnsGrid.BorderStyle=System.Windows.Forms.BorderStyle.Fixed3D;
            this.columnsGrid.ColumnHeadersBorderStyle=System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.columnsGrid.ColumnHeadersHeightSizeMode=System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.columnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.typeColumn,
            this.sizeColumn,
            this.keyColumn,
            this.readOnlyColumn,
            this.descriptionColumn});
            this.columnsGrid.Dock=System.Windows.Forms.DockStyle.Fill;
            this.columnsGrid.GridColor=System.Drawing.SystemColors.Control;
            this.columnsGrid.Location=new System.Drawing.Point(0,0);
            this.columnsGrid.MultiSelect=false;
            this.columnsGrid.Name="lc";
            this.columnsGrid.ReadOnly=true;
            this.columnsGrid.RowHeadersVisible=false;
            this.columnsGrid.RowHeadersWidthSizeMode=System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.columnsGrid.Size=new System.Drawing.Size(421,385);
            this.columnsGrid.TabIndex=0;
            
            // 
            // nameColumn
            // 
            this.nameColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.TableColumnNameKey);
            this.nameColumn.Name="tableNameColumn";
            this.nameColumn.ReadOnly=true;
            this.nameColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            
            // 
            // typeColumn
            // 
            this.typeColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.TableColumnTypeKey);
            this.typeColumn.Name="tableTypeColumn";
            this.typeColumn.ReadOnly=true;
            this.typeColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.typeColumn.Width=65;
            
            // 
            // sizeColumn
            // 
            this.sizeColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.TableColumnSizeKey);
            this.sizeColumn.Name="tableSizeColumn";
            this.sizeColumn.ReadOnly=true;
            this.sizeColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.sizeColumn.Width=40;
            
            // 
            // keyColumn
            // 
            this.keyColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.TableColumnKeyKey);
            this.keyColumn.Name="tableKeyColumn";
            this.keyColumn.ReadOnly=true;
            this.keyColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.keyColumn.Width=40;
            
            // 
            // readOnlyColumn
            // 
            this.readOnlyColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.TableColumnReadOnlyKey);
            this.readOnlyColumn.Name="tableReadonlyColumn";
            this.readOnlyColumn.ReadOnly=true;
            this.readOnlyColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.readOnlyColumn.Width=65;
            
            // 
            // descriptionColumn
            // 
            this.descriptionColumn.AutoSizeMode=System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.TableColumnDescKey);
            this.descriptionColumn.Name="tableDescColumn";
            this.descriptionColumn.ReadOnly=true;
            this.descriptionColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            
            // 
            // queryResultGrid
            // 
            this.queryResultGrid.AllowUserToAddRows=false;
            this.queryResultGrid.AutoSizeRowsMode=System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.queryResultGrid.BackgroundColor=System.Drawing.SystemColors.Window;
            this.queryResultGrid.BorderStyle=System.Windows.Forms.BorderStyle.Fixed3D;
            this.queryResultGrid.ColumnHeadersBorderStyle=System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.queryResultGrid.ColumnHeadersHeightSizeMode=System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.queryResultGrid.Dock=System.Windows.Forms.DockStyle.Fill;
            this.queryResultGrid.GridColor=System.Drawing.SystemColors.Control;
            this.queryResultGrid.Location=new System.Drawing.Point(0,0);
            this.queryResultGrid.MultiSelect=false;
            this.queryResultGrid.Name="listTableColumns";
            this.queryResultGrid.ReadOnly=true;
            this.queryResultGrid.RowHeadersVisible=false;
            this.queryResultGrid.RowHeadersWidthSizeMode=System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.queryResultGrid.Size=new System.Drawing.Size(421,385);
            this.queryResultGrid.TabIndex=0;
            
            // 
            // viewsTab
            // 
            this.viewsTab.Controls.Add(this.viewsSplit);
            this.viewsTab.Location=new System.Drawing.Point(4,22);
            this.viewsTab.Name="qv";
            this.viewsTab.Padding=new System.Windows.Forms.Padding(3);
            this.viewsTab.Size=new System.Drawing.Size(621,391);
            this.viewsTab.TabIndex=1;
            this.viewsTab.Text=GetResources().GetString(MetadataExplorerControl.ViewsTabKey);
            this.viewsTab.UseVisualStyleBackColor=true;
            
            // 
            // viewsSplit
            // 
            this.viewsSplit.Dock=System.Windows.Forms.DockStyle.Fill;
            this.viewsSplit.FixedPanel=System.Windows.Forms.FixedPanel.Panel1;
            this.viewsSplit.Location=new System.Drawing.Point(3,3);
            this.viewsSplit.Name="li";
            this.viewsSplit.Panel1.Controls.Add(this.viewsLayout);
            this.viewsSplit.Panel1MinSize=120;
            this.viewsSplit.Panel2.Controls.Add(this.viewColumnsLoadingLabel);
            this.viewsSplit.Panel2.Controls.Add(this.viewColumnsLoadFailedLabel);
            this.viewsSplit.Panel2.Controls.Add(this.viewColumnsGrid);
            this.viewsSplit.Size=new System.Drawing.Size(615,385);
            this.viewsSplit.SplitterDistance=190;
            this.viewsSplit.TabIndex=5;
            
            // 
            // viewsLayout
            // 
            this.viewsLayout.Dock=System.Windows.Forms.DockStyle.Fill;
            this.viewsLayout.RowCount=2;
            this.viewsLayout.ColumnCount=1;
            this.viewsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent,100f));
            this.viewsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));                       
            this.viewsLayout.Controls.Add(this.viewList, 0, 0);
            this.viewsLayout.Controls.Add(this.viewButtonsPanel, 0, 1);
            
            // 
            // viewButtonsPanel
            // 
            this.viewButtonsPanel.Controls.Add(this.createViewButton);
            this.viewButtonsPanel.Controls.Add(this.refreshViewsButton);
            this.viewButtonsPanel.Dock=System.Windows.Forms.DockStyle.Bottom;
            this.viewButtonsPanel.Location=new System.Drawing.Point(0,359);
            this.viewButtonsPanel.Margin=new System.Windows.Forms.Padding(0);
            this.viewButtonsPanel.Name="ft";
            this.viewButtonsPanel.Size=new System.Drawing.Size(190,26);
            this.viewButtonsPanel.Visible=false;
            this.viewButtonsPanel.TabIndex=1;
            
            // 
            // createViewButton
            // 
            this.createViewButton.AutoSize=true;
            this.createViewButton.AutoSizeMode=System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.createViewButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Left;
            this.createViewButton.ImageIndex=5;
            this.createViewButton.ImageList=this.images;
            this.createViewButton.Location=new System.Drawing.Point(0,3);
            this.createViewButton.Margin=new System.Windows.Forms.Padding(0,3,0,3);
            this.createViewButton.Name="fi";
            this.createViewButton.MaximumSize = new System.Drawing.Size(150,24);            
            this.createViewButton.TabIndex=0;
            this.createViewButton.Text=GetResources().GetString(MetadataExplorerControl.DefineNewViewKey);            
            this.createViewButton.TextImageRelation=System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.createViewButton.UseVisualStyleBackColor=true;
            this.createViewButton.Visible=false;
            
            // 
            // refreshViewsButton
            // 
            this.refreshViewsButton.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right)));
            this.refreshViewsButton.ImageIndex=6;
            this.refreshViewsButton.ImageList=this.images;
            this.refreshViewsButton.Location=new System.Drawing.Point(166,3);
            this.refreshViewsButton.Margin=new System.Windows.Forms.Padding(3,3,0,3);
            this.refreshViewsButton.Name="fw";
            this.refreshViewsButton.Size=new System.Drawing.Size(24,24);
            this.refreshViewsButton.TabIndex=1;
            this.refreshViewsButton.UseVisualStyleBackColor=true;
            this.refreshViewsButton.Visible=false;
            
            // 
            // viewList
            // 
            this.viewList.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.viewList.FullRowSelect=true;
            this.viewList.HeaderStyle=System.Windows.Forms.ColumnHeaderStyle.None;
            this.viewList.HideSelection=false;
            this.viewList.Location=new System.Drawing.Point(0,0);
            this.viewList.Margin=new System.Windows.Forms.Padding(0);
            this.viewList.MultiSelect=false;
            this.viewList.Name="lj";
            this.viewList.Size=new System.Drawing.Size(190,359);
            this.viewList.SmallImageList=this.images;
            this.viewList.TabIndex=0;
            this.viewList.UseCompatibleStateImageBehavior=false;
            this.viewList.View=System.Windows.Forms.View.List;
            
            // 
            // viewColumnsLoadingLabel
            // 
            this.viewColumnsLoadingLabel.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.viewColumnsLoadingLabel.Location=new System.Drawing.Point(132,147);
            this.viewColumnsLoadingLabel.Name="fg";
            this.viewColumnsLoadingLabel.Size=new System.Drawing.Size(185,17);
            this.viewColumnsLoadingLabel.TabIndex=1;
            this.viewColumnsLoadingLabel.Text=GetResources().GetString(MetadataExplorerControl.ViewColumnsLoadingKey);
            this.viewColumnsLoadingLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.viewColumnsLoadingLabel.Visible=false;
            
            // 
            // viewColumnsLoadFailedLabel
            // 
            this.viewColumnsLoadFailedLabel.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right)));
            this.viewColumnsLoadFailedLabel.Location=new System.Drawing.Point(132,147);
            this.viewColumnsLoadFailedLabel.Name="fj";
            this.viewColumnsLoadFailedLabel.Size=new System.Drawing.Size(185,17);
            this.viewColumnsLoadFailedLabel.TabIndex=1;
            this.viewColumnsLoadFailedLabel.Text="";
            this.viewColumnsLoadFailedLabel.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
            this.viewColumnsLoadFailedLabel.Visible=false;
            
            // 
            // viewColumnsGrid
            // 
            this.viewColumnsGrid.AllowUserToAddRows=false;
            this.viewColumnsGrid.AutoSizeRowsMode=System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.viewColumnsGrid.BackgroundColor=System.Drawing.SystemColors.Window;
            this.viewColumnsGrid.BorderStyle=System.Windows.Forms.BorderStyle.Fixed3D;
            this.viewColumnsGrid.ColumnHeadersBorderStyle=System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.viewColumnsGrid.ColumnHeadersHeightSizeMode=System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.viewColumnsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.viewNameColumn,
            this.viewTypeColumn,
            this.viewSizeColumn,
            this.viewKeyColumn,
            this.viewReadOnlyColumn,
            this.viewDescriptionColumn});
            this.viewColumnsGrid.Dock=System.Windows.Forms.DockStyle.Fill;
            this.viewColumnsGrid.GridColor=System.Drawing.SystemColors.Control;
            this.viewColumnsGrid.Location=new System.Drawing.Point(0,0);
            this.viewColumnsGrid.MultiSelect=false;
            this.viewColumnsGrid.Name="lg";
            this.viewColumnsGrid.ReadOnly=true;
            this.viewColumnsGrid.RowHeadersVisible=false;
            this.viewColumnsGrid.RowHeadersWidthSizeMode=System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.viewColumnsGrid.SelectionMode=System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.viewColumnsGrid.Size=new System.Drawing.Size(421,385);
            this.viewColumnsGrid.TabIndex=0;
            
            // 
            // viewNameColumn
            // 
            this.viewNameColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.ViewColumnNameKey);
            this.viewNameColumn.Name="viewNameColunm";
            this.viewNameColumn.ReadOnly=true;
            this.viewNameColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            
            // 
            // viewTypeColumn
            // 
            this.viewTypeColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.ViewColumnTypeKey);
            this.viewTypeColumn.Name="viewTypeColumn";
            this.viewTypeColumn.ReadOnly=true;
            this.viewTypeColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewTypeColumn.Width=65;
            
            // 
            // viewSizeColumn
            // 
            this.viewSizeColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.ViewColumnSizeKey);
            this.viewSizeColumn.Name="viewSizeColumn";
            this.viewSizeColumn.ReadOnly=true;
            this.viewSizeColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewSizeColumn.Width=40;
            
            // 
            // viewKeyColumn
            // 
            this.viewKeyColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.ViewColumnKeyKey);
            this.viewKeyColumn.Name="viewKeyColumn";
            this.viewKeyColumn.ReadOnly=true;
            this.viewKeyColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewKeyColumn.Width=40;
            
            // 
            // viewReadOnlyColumn
            // 
            this.viewReadOnlyColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.ViewColumnReadOnlyKey);
            this.viewReadOnlyColumn.Name="viewReadonlyColumn";
            this.viewReadOnlyColumn.ReadOnly=true;
            this.viewReadOnlyColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.viewReadOnlyColumn.Width=65;
            
            // 
            // viewDescriptionColumn
            // 
            this.viewDescriptionColumn.AutoSizeMode=System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.viewDescriptionColumn.HeaderText=GetResources().GetString(MetadataExplorerControl.ViewColumnDescKey);
            this.viewDescriptionColumn.Name="viewDescColumn";
            this.viewDescriptionColumn.ReadOnly=true;
            this.viewDescriptionColumn.SortMode=System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            
            // 
            // MetadataExplorerControl
            // 
            this.AutoScaleDimensions=new System.Drawing.SizeF(6f,13f);
            this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainTabs);
            this.Name="Vf";
            this.Size=new System.Drawing.Size(629,417);

            this.mainTabs.ResumeLayout(false);
            this.tablesTab.ResumeLayout(false);
            this.tablesSplit.Panel1.ResumeLayout(false);
            this.tablesSplit.Panel2.ResumeLayout(false);
            this.tablesSplit.ResumeLayout(false);
            this.querySplit.Panel1.ResumeLayout(false);
            this.querySplit.Panel2.ResumeLayout(false);
            this.querySplit.ResumeLayout(false);
            this.tableButtonsPanel.ResumeLayout(false);
            this.tableContextMenu.ResumeLayout(false);
            this.viewsTab.ResumeLayout(false);
            this.viewsSplit.Panel1.ResumeLayout(false);
            this.viewsSplit.Panel2.ResumeLayout(false);
            this.viewsSplit.ResumeLayout(false);
            this.viewButtonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
