/*
 * Shows database metadata in a user control with two tabs: a tree of catalogs, schemas and tables,
 * with a column grid and a data preview for the selected table, and a list of views with their
 * columns. Each tab loads its data lazily: CheckCurrentTabPageData runs when the control is
 * entered or the tab changes, and initializes a page only while its Tag is null. The refresh and
 * create actions clear that Tag to force a reload. Slow queries run on worker threads held in one
 * field per kind of load; the earlier thread is aborted before a new one starts. Workers pass
 * results back with Control.Invoke, and exceptions from Invoke are swallowed. Loaded columns, rows
 * and view entries are cached on the GridEntry or EntryGroup objects, so selecting the same item
 * again reuses them.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class MetadataBrowserControl : UserControl
	{
		#region Fields (4) 

		/// <summary>
		/// Query and service hooks that are called with ItemsArgs or ValueArgs. Every use checks
		/// the hook for null first, so a null hook skips that load or action.
		/// </summary>
		private TableListQuery tableListQuery = null;
		private TableColumnQuery tableColumnQuery = null;
		private TableRowQuery tableRowQuery = null;
		private ViewListQuery viewListQuery = null;
		private ViewColumnQuery viewColumnQuery = null;
		private ViewDefinitionService viewDefinitionService = null;
		private TableDefinitionService tableDefinitionService = null;
		/// <summary>
		/// Read by OnLoad and by both page initializers. ShowViewsTab is only read in OnLoad, so
		/// changing it later does not add or remove the views tab.
		/// </summary>
		private DisplaySettings settings = new DisplaySettings();
		
		private TabControl uxTabPageRouter;
		private TabPage uxTabPageTable;
        private TabPage uxTabPageDataView;
		private TreeView uxTableListTree;
		private Button uxBtCreateTable;
		private DataGridView uxTableGridView;
		private DataGridView uxTablePreviewGridView;
		private SplitContainer uxTreeviewSplitContainer;
		private Button uxBtRefreshTree;
		private SplitContainer uxDataViewSplitContainer;
		private DataGridView uxUDVColumnView;
		private ListView uxUdvListBox;
		private TabControl uxTabPageDataViewRouter;
		private TabPage uxTabPageMetadata;
		private TabPage uxTabPagePreview;
		/// <summary>
		/// Created on first access through the ResourceManager property, which InitializeComponent
		/// already uses during construction.
		/// </summary>
		private static System.Resources.ResourceManager resourceManager;
		private ImageList uxImageList;
		private ContextMenuStrip uxContextMenu;
		private ToolStripMenuItem uxMenuItemCreateTable;
		private DataGridViewTextBoxColumn uxTableNameColumn;
        private DataGridViewTextBoxColumn uxTableTypeColumn;
        private DataGridViewTextBoxColumn uxTableSizeColumn;
        private DataGridViewTextBoxColumn uxTableKeyColumn;
        private DataGridViewTextBoxColumn uxTableReadOnlyColumn;
        private DataGridViewTextBoxColumn uxTableDescColumn;
		private Panel uxTablePanel;
		private Label uxLoadingLabelTableList;
		private Label uxErrLabelTableList;
		private Label uxLoadingLabelTableColumn;
		private Label uxErrLabelTableColumn;
		private Label uxLoadingLabelTablePreview;
		private Label uxErrLabelTablePreview;
		private Panel uxUDVPanel;
		private Button uxBtRefreshUDV;
		private Button uxBtCreateUDV;
		private Label uxLoadingLabelUdvColumn;
		private Label uxErrLabelUdvColumn;
        private DataGridViewTextBoxColumn uxViewNameColumn;
        private DataGridViewTextBoxColumn uxViewTypeColumn;
        private DataGridViewTextBoxColumn uxViewSizeColumn;
        private DataGridViewTextBoxColumn uxViewKeyColumn;
        private DataGridViewTextBoxColumn uxViewReadOnlyColumn;
        private DataGridViewTextBoxColumn uxViewDescColumn;
		/// <summary>
		/// One worker per kind of load. The matching Stop method aborts a live worker before the
		/// field is overwritten with a new one.
		/// </summary>
		private Thread tableListThread;
		private Thread tableColumnThread;
		private Thread tablePreviewThread;
		private Thread udvColumnThread;

		/// <summary>
		/// Cell positions shared by uxTableGridView and uxUDVColumnView. They must match the order
		/// of the Columns.AddRange calls in InitializeComponent.
		/// </summary>
		private readonly int nameColumnIndex = 0, typeColumnIndex = 1, sizeColumnIndex = 2, keyColumnIndex = 3, readOnlyColumnIndex = 4, descColumnIndex = 5;
		/// <summary>
		/// Positions in uxImageList, matching the order in which InitializeComponent adds the
		/// images. Images 4, 5 and 6 are assigned directly to the create and refresh buttons.
		/// </summary>
		private readonly int catalogImageIndex = 0, schemaImageIndex = 1, tableImageIndex = 2, viewImageIndex = 3;

		/// <summary>
		/// Resource keys for the user-visible texts, looked up through ResourceManager.
		/// </summary>
		private static readonly string TabTableKey = "tabTable.text";
		private static readonly string TabUdvKey = "tabUDV.text";
		private static readonly string TableLoadingKey = "tableLoading.text";
		private static readonly string TableLoadFailedKey = "tableLoadFailed.text";
		private static readonly string DefineNewTableKey = "defineNewTable.text";
		private static readonly string DefineNewViewKey = "defineNewView.text";
		private static readonly string TableColumnsLoadingKey = "tableColumnsLoading.text";
		private static readonly string TableColumnsLoadErrorKey = "tableColumnsLoadError.text";
		private static readonly string TablePreviewDataLoadingKey = "tablePreviewDataLoading.text";
		private static readonly string TablePreviewDataLoadErrorKey = "tablePreviewDataLoadError.text";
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

		private IContainer components = null;
		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// InitializeComponent must run first, because EventBinding attaches handlers to the
		/// controls it creates.
		/// </summary>
		public MetadataBrowserControl()
			: base()
		{
			InitializeComponent();
			EventBinding();
		}

		#endregion Constructors 

		#region Properties (1) 

		/// <summary>
		/// Builds a manager for the base name "MetadataExplorerControl" from this assembly on first
		/// use, then returns the same instance.
		/// </summary>
		private static System.Resources.ResourceManager ResourceManager
		{
			get 
			{
				if (object.ReferenceEquals(resourceManager, null))
					resourceManager = new System.Resources.ResourceManager("MetadataExplorerControl", typeof(MetadataBrowserControl).Assembly); 
				return MetadataBrowserControl.resourceManager;
			}
		}

		#endregion Properties 

		#region Methods (53) 

		/// <summary>
		/// InitializeComponent adds only the table tab to the router, so the views tab exists, at
		/// index 1, only when ShowViewsTab is set when the control loads.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (settings.ShowViewsTab) uxTabPageRouter.TabPages.Add(uxTabPageDataView); 
			base.OnLoad(e);
		}

		/// <summary>
		/// Entering the control loads the selected tab's data if it is not cached yet.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			CheckCurrentTabPageData();
			base.OnEnter(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) 
				components.Dispose();
			base.Dispose(disposing);
		}
		#region Methods/Events (18) 

		/// <summary>
		/// Called once from the constructor. The create button and the context menu item share the
		/// same Click handler.
		/// </summary>
		private void EventBinding()
		{
			// uxContextMenu
			uxContextMenu.Opening += new CancelEventHandler(uxContextMenu_Opening);
			
			#region uxTableListTree
			// uxTableListTree
			uxTableListTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(uxTableListTree_NodeMouseClick);
			uxTableListTree.AfterSelect += new TreeViewEventHandler(uxTableListTree_AfterSelect);
			#endregion uxTableListTree

			#region uxBtCreateTable
			// uxBtCreateTable
			uxBtCreateTable.Click += new EventHandler(uxBtCreateTable_Click);
			#endregion uxBtCreateTable

			#region uxBtRefreshTree
			uxBtRefreshTree.Click += new EventHandler(uxBtRefreshTree_Click);
			#endregion uxBtRefreshTree

			#region uxMenuItemCreateTable
			// uxMenuItemCreateTable
			uxMenuItemCreateTable.Click += new EventHandler(uxBtCreateTable_Click);
			#endregion uxMenuItemCreateTable

			#region uxUdvListBox
			// uxUdvListBox
			uxUdvListBox.SelectedIndexChanged += new EventHandler(uxUdvListBox_SelectedIndexChanged);
			#endregion uxUdvListBox

			#region uxBtCreateUDV
			// uxBtCreateUDV
			uxBtCreateUDV.Click += new EventHandler(uxBtCreateUDV_Click);
			#endregion uxBtCreateUDV

			#region uxBtRefreshUDV
			uxBtRefreshUDV.Click += new EventHandler(uxBtRefreshUDV_Click);
			#endregion uxBtRefreshUDV

			#region uxTabPageRouter
			uxTabPageRouter.SelectedIndexChanged += new EventHandler(uxTabPageRouter_SelectedIndexChanged);
			#endregion uxTabPageRouter

			#region uxTabPageDataViewRouter
			uxTabPageDataViewRouter.SelectedIndexChanged += new EventHandler(uxTabPageDataViewRouter_SelectedIndexChanged);
			#endregion uxTabPageDataViewRouter
		}

		/// <summary>
		/// Handle <see cref="MetadataBrowserControl.uxTabPageRouter"/> Control's <see cref="TabControl.SelectedIndexChanged"/> event.
		/// </summary>
		/// <param name="sender">The event source object.</param>
		/// <param name="e">The event arguments.</param>
		/// <remarks>This method will call <see cref="MetadataBrowserControl.CheckCurrentTabPageData"/>.</remarks>
		private void uxTabPageRouter_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckCurrentTabPageData();
		}

		/// <summary>
		/// Handle <see cref="MetadataBrowserControl.uxTabPageDataViewRouter"/> Control's <see cref="TabControl.SelectedIndexChanged"/> event.
		/// </summary>
		/// <param name="sender">The event source object.</param>
		/// <param name="e">The event arguments.</param>
		/// <remarks>This method will call <see cref="MetadataBrowserControl.RefreshTableData"/>.</remarks>
		private void uxTabPageDataViewRouter_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshTableData();
		}

		/// <summary>
		/// Refresh the current tab page data.
		/// </summary>
		private void CheckCurrentTabPageData()
		{
			// Index 0 is the table page and index 1 is the views page. Any other index does
			// nothing.
			switch (uxTabPageRouter.SelectedIndex)
			{
				case 0:
					CheckTablePageData();
					break;
				case 1:
					CheckUDVPageData();
					break;
				default:
					// do nothing
					break;
			}
		}

		/// <summary>
		/// Refresh the data on <see cref="MetadataBrowserControl.uxTabPageDataViewRouter"/> Control.
		/// </summary>
		private void RefreshTableData()
		{
			// Only nodes tagged with a GridEntry, meaning table nodes, load anything. Inner tab 0
			// shows the Metadata column grid, and any other index shows the Preview.
			TreeNode uxTreeNode = uxTableListTree.SelectedNode;
			if (uxTreeNode != null)
			{
				if (uxTreeNode.Tag is GridEntry)
				{
					GridEntry uxTable = uxTreeNode.Tag as GridEntry;
					switch (uxTabPageDataViewRouter.SelectedIndex)
					{
						case 0:
							RefreshTableColumn(uxTable);
							break;
						default:
							RefreshTablePreview(uxTable);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Same dispatch as RefreshTableData, plus updating the create button. For a catalog or
		/// schema node, both workers are stopped and both grids cleared, so the previous table's
		/// data does not stay on screen.
		/// </summary>
		private void uxTableListTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode uxTreeNode = uxTableListTree.SelectedNode;
			if (uxTreeNode != null)
			{
				CheckCreateButtonEnableState(uxTreeNode);

				if (uxTreeNode.Tag is GridEntry)
				{
					GridEntry uxTable = uxTreeNode.Tag as GridEntry;
					switch (uxTabPageDataViewRouter.SelectedIndex)
					{
						case 0:
							RefreshTableColumn(uxTable);
							break;
						default:
							RefreshTablePreview(uxTable);
							break;
					}
				}
				else
				{
					StopRefreshTableColumnData();
					StopRefreshTablePreview();

					uxLoadingLabelTableColumn.Visible = false;
					uxLoadingLabelTablePreview.Visible = false;
					uxTableGridView.Rows.Clear();
					uxTablePreviewGridView.Rows.Clear();
					uxTablePreviewGridView.Columns.Clear();
				}
			}
		}

		/// <summary>
		/// Table nodes and schema nodes (tagged DualTextHolder) enable creation. Catalog nodes
		/// carry a FixedTextHolder and disable it.
		/// </summary>
		private void CheckCreateButtonEnableState(TreeNode uxTreeNode)
		{
			if (uxTreeNode.Tag is GridEntry)
			{
				uxBtCreateTable.Enabled = true;
			}
			else if (uxTreeNode.Tag is DualTextHolder)
			{
				uxBtCreateTable.Enabled = true;
			}
			else
			{
				uxBtCreateTable.Enabled = false;
			}
		}

		/// <summary>
		/// Clears the column grid, then either fills it from the columns cached on the GridEntry or
		/// starts LoadTableColumnData on a worker. The error text is formatted with the table name
		/// (GetCategory) before the worker starts, so the worker only has to make the label
		/// visible. When this runs on the UI thread, Invoke runs the fill synchronously.
		/// </summary>
		private void RefreshTableColumn(GridEntry pTable)
		{
			uxLoadingLabelTableColumn.Visible = false;
			uxErrLabelTableColumn.Visible = false;
			uxTableGridView.Rows.Clear();

			if (pTable != null && tableColumnQuery != null)
			{
				// Aborts a column load that is still running for an earlier selection.
				StopRefreshTableColumnData();

				if (pTable.GetChildren() == null)
				{
					uxErrLabelTableColumn.Text = String.Format(ResourceManager.GetString(TableColumnsLoadErrorKey), pTable.GetCategory());
					tableColumnThread = new Thread(new ParameterizedThreadStart(LoadTableColumnData));
					tableColumnThread.Start(pTable);
				}
				else
				{
					try
					{
						Invoke(new EventHandler(uxTableGridView_Load), pTable.GetChildren());
					}
					catch
					{
						// do nothing
					}
				}
			}
		}

		/// <summary>
		/// Always starts a worker, even when columns are cached. LoadTablePreviewData reuses cached
		/// columns but queries the rows again each time.
		/// </summary>
		private void RefreshTablePreview(GridEntry pTable)
		{
			uxLoadingLabelTablePreview.Visible = false;
			uxErrLabelTablePreview.Visible = false;
			uxTablePreviewGridView.Rows.Clear();
			uxTablePreviewGridView.Columns.Clear();

			if (pTable != null && tableColumnQuery != null)
			{
				// Both workers are stopped, because a preview load may also be fetching the column
				// list.
				StopRefreshTableColumnData();
				StopRefreshTablePreview();

				uxErrLabelTablePreview.Text = String.Format(ResourceManager.GetString(TablePreviewDataLoadErrorKey), pTable.GetCategory());
				tablePreviewThread = new Thread(new ParameterizedThreadStart(LoadTablePreviewData));
				tablePreviewThread.Start(pTable);
			}
		}

		/// <summary>
		/// Abort raises ThreadAbortException inside the worker. Exceptions from Abort itself are
		/// ignored here.
		/// </summary>
		private void StopRefreshTableColumnData()
		{
			if ((tableColumnThread != null) && (tableColumnThread.IsAlive == true))
			{
				try
				{
					tableColumnThread.Abort();
				}
				catch (Exception)
				{ }
			}
		}

		private void StopRefreshTablePreview()
		{
			if ((tablePreviewThread != null) && (tablePreviewThread.IsAlive == true))
			{
				try
				{
					tablePreviewThread.Abort();
				}
				catch (Exception)
				{ }
			}
		}

		/// <summary>
		/// Runs on a worker thread. It shows the loading label and fetches and caches the columns
		/// if they are missing; a query counts as successful only with an empty label and at least
		/// one item. If columns are then available and tableRowQuery is set, it fetches the rows.
		/// It then hides the loading label and either shows the error label or builds the preview
		/// grid on the UI thread.
		/// </summary>
		private void LoadTablePreviewData(object state)
		{
			GridEntry uxTable = (GridEntry)state;

			// Control properties are only changed through Invoke, so this delegate runs on the UI
			// thread.
			Action<Control, bool> ShowUI = delegate(Control pControl, bool pVisuable)
				{
					pControl.Visible = pVisuable;
				};

			try
			{
				Invoke(ShowUI, uxLoadingLabelTablePreview, true);
			}
			catch
			{
				// do nothing
			}

			if (uxTable.GetChildren() == null)
			{
				try
				{
					// The args carry the table in. The query fills in items and a label, and a
					// non-empty label marks failure.
					ItemsArgs<GridEntry, GridRow> uxEventArgs = new ItemsArgs<GridEntry, GridRow>(uxTable);
					tableColumnQuery.Invoke(uxEventArgs);

					if (String.IsNullOrEmpty(uxEventArgs.GetLabel()) && (uxEventArgs.GetItems().Count > 0))
						uxTable.SetChildren(uxEventArgs.GetItems());
					else
					{
						try
						{
							Invoke(ShowUI, uxLoadingLabelTablePreview, false);
						}
						catch
						{
							// do nothing
						}

						try
						{
							Invoke(ShowUI, uxErrLabelTablePreview, true);
						}
						catch
						{
							// do nothing
						}
					}
				}
				catch
				{
					// do nothing
				}
			}

			if (uxTable.GetChildren() != null)
			{
				bool lLoadSchemaError = false;
				if (tableRowQuery != null)
				{
					try
					{
						ItemsArgs<GridEntry, ValueBag> uxEventArgs = new ItemsArgs<GridEntry, ValueBag>(uxTable);
						tableRowQuery.Invoke(uxEventArgs);

						// Rows are accepted with an empty label even when there are zero rows,
						// while columns need at least one item.
						if (String.IsNullOrEmpty(uxEventArgs.GetLabel()))
							uxTable.SetDetails(uxEventArgs.GetItems());
						else
							lLoadSchemaError = true;
					}
					catch
					{
						// do nothing
					}
					finally
					{
						try
						{
							Invoke(ShowUI, uxLoadingLabelTablePreview, false);
						}
						catch { }

						// Only a non-empty label sets the flag. An exception in the query leaves
						// it false, so uxTableGridColumn_Load is called with whatever details are
						// already cached.
						if (lLoadSchemaError == true)
						{
							try
							{
								Invoke(ShowUI, uxErrLabelTablePreview, true);
							}
							catch { }
						}
						else
						{
							try
							{
								Invoke(new EventHandler(uxTableGridColumn_Load), uxTable);
							}
							catch { }
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread. If the columns are not cached, it shows the loading label,
		/// queries them and caches them on success, then hides the label and shows the error label
		/// on failure. Example: an empty label with 3 items caches them and fills 3 grid rows. An
		/// empty label with 0 items shows the error and leaves the children null, so the next
		/// selection queries again.
		/// </summary>
		private void LoadTableColumnData(object state)
		{
			GridEntry uxTable = (GridEntry)state;

			if (uxTable.GetChildren() == null)
			{
				bool lLoadError = false;

				try
				{
					Invoke(new SetVisibleDelegate(SetControlVisible), uxLoadingLabelTableColumn, true);
				}
				catch { }

				try
				{
					ItemsArgs<GridEntry, GridRow> uxEventArgs = new ItemsArgs<GridEntry, GridRow>(uxTable);
					tableColumnQuery.Invoke(uxEventArgs);

					if (String.IsNullOrEmpty(uxEventArgs.GetLabel()) && (uxEventArgs.GetItems().Count != 0))
						uxTable.SetChildren(uxEventArgs.GetItems());
					else
						lLoadError = true;
				}
				catch (ThreadAbortException)
				{
					// aborted by a newer selection
				}
				catch
				{
					lLoadError = true;
				}
				finally
				{
					try
					{
						Invoke(new SetVisibleDelegate(SetControlVisible), uxLoadingLabelTableColumn, false);
					}
					catch { }

					if (lLoadError)
					{
						try
						{
							Invoke(new SetVisibleDelegate(SetControlVisible), uxErrLabelTableColumn, true);
						}
						catch { }
					}
				}
			}

			if (uxTable.GetChildren() != null)
			{
				try
				{
					Invoke(new EventHandler(uxTableGridView_Load), uxTable.GetChildren());
				}
				catch { }
			}
		}

		/// <summary>
		/// Target of SetVisibleDelegate. It must run on the UI thread, through Invoke.
		/// </summary>
		private void SetControlVisible(Control pControl, bool pVisuable)
		{
			pControl.Visible = pVisuable;
		}

		/// <summary>
		/// Control.Invoke calls an EventHandler with its single argument as sender and empty event
		/// args, so sender is the IList&lt;GridRow&gt; of columns. Each GridRow fills one row:
		/// name, category, description, type name, display name and default value go to cells 0 to
		/// 5 in that order.
		/// </summary>
		private void uxTableGridView_Load(object sender, EventArgs e)
		{
			// Begin to populate the grid
			lock (uxTableGridView)
			{
				uxTableGridView.Rows.Clear();

				IList<GridRow> uxColumns = (IList<GridRow>)sender;
				foreach (GridRow uxColumn in uxColumns)
				{
					int rowIndex = uxTableGridView.Rows.Add();
					DataGridViewRow row = uxTableGridView.Rows[rowIndex];

					// Note: we are responsible to make sure which column should fill with what.
					row.Cells[nameColumnIndex].Value = uxColumn.GetName();
					row.Cells[typeColumnIndex].Value = uxColumn.GetCategory();
					row.Cells[sizeColumnIndex].Value = uxColumn.GetDescription();
					row.Cells[keyColumnIndex].Value = uxColumn.GetTypeName();
					row.Cells[readOnlyColumnIndex].Value = uxColumn.GetDisplayName();
					row.Cells[descColumnIndex].Value = uxColumn.GetDefaultValue();
				}
			}
		}

		/// <summary>
		/// Builds a (first text, second text) pair from a schema node's DualTextHolder or from a
		/// table node's name and title, and returns for any other node. If the definition service
		/// reports a visible result, the tree cache flag is cleared and the tree is reloaded.
		/// </summary>
		private void uxBtCreateTable_Click(object sender, EventArgs e)
		{
			TreeNode uxTreeNode = uxTableListTree.SelectedNode;
			if (uxTreeNode != null)
			{
				string uxDataSource = null, uxDataBase = null;

				if (uxTreeNode.Tag is DualTextHolder)
				{
					DualTextHolder uxSchema = uxTreeNode.Tag as DualTextHolder;
					uxDataSource = uxSchema.GetFirstText(); uxDataBase = uxSchema.GetSecondText();
				}
				else if (uxTreeNode.Tag is GridEntry)
				{
					GridEntry uxTable = uxTreeNode.Tag as GridEntry;
					uxDataSource = uxTable.GetName(); uxDataBase = uxTable.GetTitle();
				}
				else
				{
					return;
				}

				if (tableDefinitionService != null)
				{
					DualTextHolder uxSchema = new DualTextHolder(uxDataSource, uxDataBase);
					ValueArgs<DualTextHolder, VisibilityFlag> uxEventArgs = new ValueArgs<DualTextHolder, VisibilityFlag>(uxSchema);
					tableDefinitionService.Invoke(uxEventArgs);

					if ((uxEventArgs.GetValue() != null) && uxEventArgs.GetValue().IsVisible())
					{
						uxTabPageTable.Tag = null;
						CheckTablePageData();
					}
				}
			}
		}

		/// <summary>
		/// Find-or-create by text: scans the children of node, or the tree roots when node is null,
		/// for a TextHolder tag whose text matches ignoring case in the current culture. New root
		/// nodes get a FixedTextHolder and the catalog image. New child nodes get a DualTextHolder
		/// of the parent's text and the new text, plus the schema image, so the parent's Tag must
		/// be a TextHolder. Example: adding "dbo" under "Sales" creates
		/// DualTextHolder("Sales","dbo"), and adding "DBO" later returns that same node.
		/// </summary>
		private TreeNode uxTableListTree_AddData(TreeNode node, string text)
		{
			TreeNode uxCatalogTreeNode = null;
			System.Collections.IEnumerable uxTreeNodeList = (node == null) ? uxTableListTree.Nodes : node.Nodes;
			foreach (TreeNode uxTreeNode in uxTreeNodeList)
			{
				TextHolder uxValue = uxTreeNode.Tag as TextHolder;
				if (uxValue != null)
				if (String.Equals(uxValue.GetText(), text, StringComparison.CurrentCultureIgnoreCase))
				{
					return uxTreeNode;
				}
			}

			if (node == null)
				uxCatalogTreeNode = uxTableListTree.Nodes.Add(text);
			else
				uxCatalogTreeNode = node.Nodes.Add(text);

			if (node == null)
			{
				uxCatalogTreeNode.Tag = new FixedTextHolder(text);
				uxCatalogTreeNode.SelectedImageIndex = uxCatalogTreeNode.ImageIndex = catalogImageIndex;
			}
			else
			{
				uxCatalogTreeNode.Tag = new DualTextHolder((node.Tag as TextHolder).GetText(), text);
				uxCatalogTreeNode.SelectedImageIndex = uxCatalogTreeNode.ImageIndex = schemaImageIndex;
			}

			return uxCatalogTreeNode;
		}

		/// <summary>
		/// Clearing the Tag makes CheckTablePageData rebuild the whole tree.
		/// </summary>
		private void uxBtRefreshTree_Click(object sender, EventArgs e)
		{
			uxTabPageTable.Tag = null;
			CheckTablePageData();
		}

		/// <summary>
		/// Clearing the Tag makes CheckUDVPageData reload the view list.
		/// </summary>
		private void uxBtRefreshUDV_Click(object sender, EventArgs e)
		{
			uxTabPageDataView.Tag = null;
			CheckUDVPageData();
		}

		/// <summary>
		/// Resets the table page: button visibility from settings, create button disabled until a
		/// node is selected, grids and tree cleared, all status labels hidden. It then starts the
		/// list load on a worker when tableListQuery is set.
		/// </summary>
		private void InitializeStatus()
		{
			uxBtCreateTable.Visible = settings.CanDefineTables;
			uxMenuItemCreateTable.Visible = settings.CanDefineTables;
			uxBtCreateTable.Enabled = false;

			uxTableGridView.Rows.Clear();
			uxTableListTree.Nodes.Clear();

			uxLoadingLabelTableColumn.Visible = false;
			uxErrLabelTableColumn.Visible = false;
			uxLoadingLabelTablePreview.Visible = false;
			uxErrLabelTablePreview.Visible = false;
			uxLoadingLabelTableList.Visible = false;
			uxErrLabelTableList.Visible = false;

			// Without table creation, the button panel is hidden and the tree fills the panel.
			if (settings.CanDefineTables == false)
			{
				uxTablePanel.Visible = false; 
				uxTableListTree.Dock = DockStyle.Fill; 
			}

			if (tableListQuery != null)
			{
				uxTableListTree.Nodes.Clear();
				StopRefreshTableData();
				tableListThread = new Thread(new ThreadStart(LoadAllDatabasesAndTable));
				tableListThread.Start();
			}
		}

		/// <summary>
		/// Runs on a worker thread. It queries with a null input and casts the items to
		/// List&lt;GridEntry&gt;. If the query fails or the cast throws, the empty default list
		/// remains and the error label is shown instead of the tree.
		/// </summary>
		private void LoadAllDatabasesAndTable()
		{
			List<GridEntry> uxTables = new List<GridEntry>();

			try
			{
				Invoke(new SetVisibleDelegate(SetControlVisible), uxLoadingLabelTableList, true);
			}
			catch
			{
				// do nothing
			}

			try
			{
				ItemsArgs<DualTextHolder, GridEntry> uxEventArgs = new ItemsArgs<DualTextHolder, GridEntry>(null);
				tableListQuery.Invoke(uxEventArgs);
				uxTables = (List<GridEntry>)uxEventArgs.GetItems();
			}
			catch
			{
				// do nothing
			}
			finally
			{
				try
				{
					Invoke(new SetVisibleDelegate(SetControlVisible), uxLoadingLabelTableList, false);
				}
				catch
				{
					// do nothing
				}
			}

			// A non-empty result builds the tree on the UI thread.
			if (uxTables.Count > 0)
			{
				try
				{
					Invoke(new EventHandler(LoadTableListTree), uxTables); return;
				}
				catch
				{
					// do nothing
				}
			}
			else
			{
				try
				{
					Invoke(new SetVisibleDelegate(SetControlVisible), uxErrLabelTableList, true);
				}
				catch
				{
					// do nothing
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke. Each entry is placed by GetName (catalog) and
		/// GetTitle (schema): with both it goes under catalog &gt; schema, with a name only
		/// directly under the catalog, otherwise at the root. A type of exactly "TABLE"
		/// (case-sensitive) gets the table image, anything else the view image. Example:
		/// ("Sales","dbo","Orders","TABLE") yields Sales &gt; dbo &gt; Orders with the table image.
		/// </summary>
		private void LoadTableListTree(object sender, EventArgs e)
		{
			lock (uxTableListTree)
			{
				foreach (GridEntry uxTable in (IList<GridEntry>)sender)
				{
					if (uxTable.GetName() != null && uxTable.GetTitle() != null)
					{
						TreeNode uxCatalogNode = uxTableListTree_AddData(null, uxTable.GetName());
						TreeNode uxSchemaNode = uxTableListTree_AddData(uxCatalogNode, uxTable.GetTitle());

						TreeNode uxTableNode = uxSchemaNode.Nodes.Add(uxTable.GetCategory());
						if (String.Equals(uxTable.GetTooltip(), "TABLE"))
						{
							uxTableNode.ImageIndex = tableImageIndex;	// Table Icon Index
							uxTableNode.SelectedImageIndex = tableImageIndex;
						}
						else
						{
							uxTableNode.ImageIndex = viewImageIndex;	// View Icon Index 
							uxTableNode.SelectedImageIndex = viewImageIndex;
						}

						// The tag is rebuilt from the node texts, so when a catalog or schema was
						// first added with different casing, the table keeps the existing node's
						// spelling.
						uxTableNode.Tag = new GridEntry((uxCatalogNode.Tag as TextHolder).GetText(), (uxSchemaNode.Tag as TextHolder).GetText(), uxTable.GetCategory(), uxTable.GetTooltip());
					}
					else if (uxTable.GetName() != null && uxTable.GetTitle() == null)
					{
						TreeNode uxCatalogNode = uxTableListTree_AddData(null, uxTable.GetName());

						TreeNode uxTableNode = uxCatalogNode.Nodes.Add(uxTable.GetCategory());
						if (String.Equals(uxTable.GetTooltip(), "TABLE"))
						{
							uxTableNode.ImageIndex = tableImageIndex;	// Table Icon Index
							uxTableNode.SelectedImageIndex = tableImageIndex;
						}
						else
						{
							uxTableNode.ImageIndex = viewImageIndex;	// View Icon Index 
							uxTableNode.SelectedImageIndex = viewImageIndex;
						}

						uxTableNode.Tag = new GridEntry((uxCatalogNode.Tag as TextHolder).GetText(), null, uxTable.GetCategory(), uxTable.GetTooltip());
					}
					else
					{
						TreeNode uxTableNode = uxTableListTree.Nodes.Add(uxTable.GetCategory());
						if (String.Equals(uxTable.GetTooltip(), "TABLE"))
						{
							uxTableNode.ImageIndex = tableImageIndex;	// Table Icon Index
							uxTableNode.SelectedImageIndex = tableImageIndex;
						}
						else
						{
							uxTableNode.ImageIndex = viewImageIndex;	// View Icon Index 
							uxTableNode.SelectedImageIndex = viewImageIndex;
						}

						uxTableNode.Tag = new GridEntry(null, uxTable.GetTitle(), uxTable.GetCategory(), uxTable.GetTooltip());
					}
				}
			}

			// Setting SelectedNode raises AfterSelect, which updates the create button and, for a
			// root table node, loads its data.
			if (uxTableListTree.Nodes.Count > 0)
			{
				uxTableListTree.ExpandAll();

				// Make sure the first one has been selected.
				uxTableListTree.SelectedNode = uxTableListTree.Nodes[0];
				uxTableListTree.Focus();
				uxTableListTree.Select();
			}
		}

		/// <summary>
		/// Aborts a list load still running from an earlier initialization.
		/// </summary>
		private void StopRefreshTableData()
		{
			if ((tableListThread != null) && (tableListThread.IsAlive == true))
			{
				try
				{
					tableListThread.Abort();
				}
				catch (Exception)
				{
					// do nothing
				}
			}
		}

		#region About TreeView's ContextMenu (2) 

		/// <summary>
		/// Right-click selects the clicked node first, so the context menu and AfterSelect act on
		/// it.
		/// </summary>
		private void uxTableListTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Note 'NodeMouseClick' event was called before 'ContextMenuStrip' was opened.
			uxTableListTree.SelectedNode = e.Node;
			uxTableListTree.Focus();
		}

		/// <summary>
		/// The menu item is enabled for table and schema nodes. With no selection nothing changes,
		/// and the menu is not cancelled.
		/// </summary>
		private void uxContextMenu_Opening(object sender, CancelEventArgs e)
		{
			TreeNode uxTreeNode = uxTableListTree.SelectedNode;
			if (uxTreeNode != null)
			{
				if (uxTreeNode.Tag is GridEntry)
				{
					uxMenuItemCreateTable.Enabled = true;
				}
				else if (uxTreeNode.Tag is DualTextHolder)
				{
					uxMenuItemCreateTable.Enabled = true;
					uxBtCreateTable.Enabled = true;
				}
				else
				{
					uxMenuItemCreateTable.Enabled = false;
					uxBtCreateTable.Enabled = false;
				}
			}
		}

		#endregion About TreeView's ContextMenu 



		/// <summary>
		/// Resets the views page and, unlike the table list, runs viewListQuery synchronously on
		/// the UI thread. Each EntryGroup becomes one list item with the view image, and the group
		/// is stored in the item's Tag.
		/// </summary>
		private void InitializeUDVStatus()
		{
			uxBtCreateUDV.Visible = settings.CanDefineViews;

			uxUdvListBox.Items.Clear();
			uxUDVColumnView.Rows.Clear();

			uxErrLabelUdvColumn.Visible = false;
			uxLoadingLabelUdvColumn.Visible = false;

			if (settings.CanDefineViews == false)
			{
				uxUDVPanel.Visible = false;
				uxUdvListBox.Dock = DockStyle.Fill;
			}

			if (viewListQuery != null)
			{
				uxUdvListBox.Items.Clear();

				ItemsArgs<TextHolder, EntryGroup> e = new ItemsArgs<TextHolder, EntryGroup>(null);
				viewListQuery.Invoke(e);

				foreach (EntryGroup view in e.GetItems())
				{
					System.Windows.Forms.ListViewItem uxItem = uxUdvListBox.Items.Add(view.GetLabel(), viewImageIndex);
					uxItem.Tag = view;
				}
			}
		}

		/// <summary>
		/// Acts only when an item is selected. Otherwise it follows the same pattern as
		/// RefreshTableColumn: use the cached entries or start a worker.
		/// </summary>
		private void uxUdvListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (uxUdvListBox.SelectedItems.Count > 0)
			{
				uxLoadingLabelUdvColumn.Visible = false;
				uxErrLabelUdvColumn.Visible = false;
				uxUDVColumnView.Rows.Clear();

				System.Windows.Forms.ListViewItem uxItem = uxUdvListBox.SelectedItems[0];
				EntryGroup uxUDV = uxItem.Tag as EntryGroup;

				if ((uxUDV != null) && (viewColumnQuery != null))
				{
					StopRefreshUDVColumnData();

					if (uxUDV.GetEntries() == null)
					{
						uxErrLabelUdvColumn.Text = String.Format(ResourceManager.GetString(UdvColumnsLoadErrorKey), uxUDV.GetLabel());
						udvColumnThread = new Thread(new ParameterizedThreadStart(PreviewTheUDVData));
						udvColumnThread.Start(uxUDV);
					}
					else
					{
						try
						{
							Invoke(new EventHandler(LoadUDVGridView), uxUDV.GetEntries());
						}
						catch
						{
							// do nothing
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread with the same steps and rules as LoadTableColumnData, using
		/// viewColumnQuery and caching the result with SetEntries.
		/// </summary>
		private void PreviewTheUDVData(object state)
		{
			EntryGroup uxUDV = (EntryGroup)state;

			if (uxUDV.GetEntries() == null)
			{
				bool lLoadError = false;

				try
				{
					Invoke(new SetVisibleDelegate(SetControlVisible), uxLoadingLabelUdvColumn, true);
				}
				catch { }

				try
				{
					ItemsArgs<EntryGroup, GridRow> uxEventArgs = new ItemsArgs<EntryGroup, GridRow>(uxUDV);
					viewColumnQuery.Invoke(uxEventArgs);

					if (String.IsNullOrEmpty(uxEventArgs.GetLabel()) && (uxEventArgs.GetItems().Count != 0))
						uxUDV.SetEntries(uxEventArgs.GetItems());
					else
						lLoadError = true;
				}
				catch (ThreadAbortException)
				{
					// aborted by a newer selection
				}
				catch
				{
					lLoadError = true;
				}
				finally
				{
					try
					{
						Invoke(new SetVisibleDelegate(SetControlVisible), uxLoadingLabelUdvColumn, false);
					}
					catch { }

					if (lLoadError)
					{
						try
						{
							Invoke(new SetVisibleDelegate(SetControlVisible), uxErrLabelUdvColumn, true);
						}
						catch { }
					}
				}
			}

			if (uxUDV.GetEntries() != null)
			{
				try
				{
					Invoke(new EventHandler(LoadUDVGridView), uxUDV.GetEntries());
				}
				catch { }
			}
		}

		/// <summary>
		/// Uses the same GridRow-to-cell mapping as uxTableGridView_Load. sender is the entries
		/// list passed through Invoke.
		/// </summary>
		private void LoadUDVGridView(object sender, EventArgs e)
		{
			// Begin to populate the grid

			lock (uxUDVColumnView)
			{
				uxUDVColumnView.Rows.Clear();
				foreach (GridRow uxColumn in (IList<GridRow>)sender)
				{
					int rowIndex = uxUDVColumnView.Rows.Add();
					DataGridViewRow row = uxUDVColumnView.Rows[rowIndex];

					row.Cells[nameColumnIndex].Value = uxColumn.GetName();
					row.Cells[typeColumnIndex].Value = uxColumn.GetCategory();
					row.Cells[sizeColumnIndex].Value = uxColumn.GetDescription();
					row.Cells[keyColumnIndex].Value = uxColumn.GetTypeName();
					row.Cells[readOnlyColumnIndex].Value = uxColumn.GetDisplayName();
					row.Cells[descColumnIndex].Value = uxColumn.GetDefaultValue();
				}
			}
		}

		private void StopRefreshUDVColumnData()
		{
			if ((udvColumnThread != null) && (udvColumnThread.IsAlive == true))
			{
				try
				{
					udvColumnThread.Abort();
				}
				catch (Exception)
				{
					// do nothing
				}
			}
		}

		/// <summary>
		/// Calls the view definition service with a null input. A visible result clears the views
		/// cache flag and reloads the list.
		/// </summary>
		private void uxBtCreateUDV_Click(object sender, EventArgs e)
		{
			if (viewDefinitionService != null)
			{
				ValueArgs<TextHolder, VisibilityFlag> uxEventArgs = new ValueArgs<TextHolder, VisibilityFlag>(null);
				viewDefinitionService.Invoke(uxEventArgs);

				if ((uxEventArgs.GetValue() != null) && uxEventArgs.GetValue().IsVisible())
				{
					uxTabPageDataView.Tag = null;
					CheckUDVPageData();
				}
			}
		}

		/// <summary>
		/// The tab page's Tag acts as the loaded flag: null means not loaded, and any other value
		/// skips InitializeStatus.
		/// </summary>
		private void CheckTablePageData()
		{
			lock (uxTabPageTable)
			{
				if (uxTabPageTable.Tag == null)
				{
					InitializeStatus();
					uxTabPageTable.Tag = "Cached";
				}
			}
		}

		/// <summary>
		/// Same cached-flag rule for the views page, using InitializeUDVStatus.
		/// </summary>
		private void CheckUDVPageData()
		{
			lock (uxTabPageDataView)
			{
				if (uxTabPageDataView.Tag == null)
				{
					InitializeUDVStatus();
					uxTabPageDataView.Tag = "Cached";
				}
			}
		}

		/// <summary>
		/// sender is the GridEntry. One preview column is added per cached GridRow, named and
		/// titled by GetName. Each ValueBag's values then become a row, filled in column order. The
		/// entry's details must already be set.
		/// </summary>
		private void uxTableGridColumn_Load(object sender, EventArgs e)
		{
			lock (uxTablePreviewGridView)
			{
				uxTablePreviewGridView.Rows.Clear();
				uxTablePreviewGridView.Columns.Clear();

				GridEntry uxTable = (GridEntry)sender;
				foreach (GridRow uxColumn in uxTable.GetChildren())
				{
					uxTablePreviewGridView.Columns.Add(uxColumn.GetName(), uxColumn.GetName());
				}

				foreach (ValueBag uxRow in uxTable.GetDetails())
				{
					uxTablePreviewGridView.Rows.Add(uxRow.GetValues());
				}
			}
		}
		#endregion Methods/Events 
		#endregion Methods 

		#region Nested Classes (1) 

		/// <summary>
		/// Public switches read when the control loads and each time a page initializes. All
		/// default to true.
		/// </summary>
		public sealed class DisplaySettings
		{
			#region Fields (3) 

			public bool CanDefineTables = true;
			public bool CanDefineViews = true;
			public bool ShowViewsTab = true;

			#endregion Fields 
		}

		/// <summary>
		/// Signature used with Invoke to set a control's Visible on the UI thread.
		/// </summary>
		private delegate void SetVisibleDelegate(Control pControl, bool pVisible);

		#endregion Nested Classes 

		#region Designer generated code

		/// <summary>
		/// Builds the layout. Only the table tab is added to the router here. The images are added
		/// in the order that the image index fields rely on.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.uxTabPageRouter = new TabControl();
			this.uxTabPageTable = new TabPage();
			this.uxTreeviewSplitContainer = new SplitContainer();
			this.uxTabPageDataViewRouter = new TabControl();
			this.uxTabPageMetadata = new TabPage();
			this.uxTabPagePreview = new TabPage();
			this.uxTablePanel = new Panel();
			this.uxLoadingLabelTableList = new Label();
			this.uxErrLabelTableList = new Label();
			this.uxBtCreateTable = new Button();
			this.uxImageList = new ImageList(components);
			this.uxBtRefreshTree = new Button();
			this.uxTableListTree = new TreeView();
			this.uxContextMenu = new ContextMenuStrip(components);
			this.uxMenuItemCreateTable = new ToolStripMenuItem();
			this.uxLoadingLabelTableColumn = new Label();
			this.uxErrLabelTableColumn = new Label();
			this.uxLoadingLabelTablePreview = new Label();
			this.uxErrLabelTablePreview = new Label();
			this.uxTableGridView = new DataGridView();
			this.uxTableNameColumn = new DataGridViewTextBoxColumn();
			this.uxTableTypeColumn = new DataGridViewTextBoxColumn();
			this.uxTableSizeColumn = new DataGridViewTextBoxColumn();
			this.uxTableKeyColumn = new DataGridViewTextBoxColumn();
			this.uxTableReadOnlyColumn = new DataGridViewTextBoxColumn();
			this.uxTableDescColumn = new DataGridViewTextBoxColumn();
			this.uxTablePreviewGridView = new DataGridView();
			this.uxTabPageDataView = new TabPage();
			this.uxDataViewSplitContainer = new SplitContainer();
			this.uxUDVPanel = new Panel();
			this.uxBtCreateUDV = new Button();
			this.uxBtRefreshUDV = new Button();
			this.uxUdvListBox = new ListView();
			this.uxLoadingLabelUdvColumn = new Label();
			this.uxErrLabelUdvColumn = new Label();
			this.uxUDVColumnView = new DataGridView();
			this.uxViewNameColumn = new DataGridViewTextBoxColumn();
			this.uxViewTypeColumn = new DataGridViewTextBoxColumn();
			this.uxViewSizeColumn = new DataGridViewTextBoxColumn();
			this.uxViewKeyColumn = new DataGridViewTextBoxColumn();
			this.uxViewReadOnlyColumn = new DataGridViewTextBoxColumn();
			this.uxViewDescColumn = new DataGridViewTextBoxColumn();
			
			this.uxTabPageRouter.SuspendLayout();
			this.uxTabPageTable.SuspendLayout();
			this.uxTreeviewSplitContainer.Panel1.SuspendLayout();
			this.uxTreeviewSplitContainer.Panel2.SuspendLayout();
			this.uxTreeviewSplitContainer.SuspendLayout();
			this.uxTablePanel.SuspendLayout();
			this.uxContextMenu.SuspendLayout();
			this.uxTabPageDataView.SuspendLayout();
			this.uxDataViewSplitContainer.Panel1.SuspendLayout();
			this.uxDataViewSplitContainer.Panel2.SuspendLayout();
			this.uxDataViewSplitContainer.SuspendLayout();
			this.uxUDVPanel.SuspendLayout();
			this.SuspendLayout();

			#region uxTabPageRouter
			// 
			// uxTabPageRouter
			// 
			this.uxTabPageRouter.Controls.Add(this.uxTabPageTable);
			this.uxTabPageRouter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxTabPageRouter.Location = new System.Drawing.Point(0, 0);
			this.uxTabPageRouter.Name = "uxTabPageRouter";
			this.uxTabPageRouter.SelectedIndex = 0;
			this.uxTabPageRouter.Size = new System.Drawing.Size(629, 417);
			this.uxTabPageRouter.TabIndex = 0;
			#endregion uxTabPageRouter

			#region uxTabPageTable
			// 
			// uxTabPageTable
			// 
			this.uxTabPageTable.Controls.Add(this.uxTreeviewSplitContainer);
			this.uxTabPageTable.Location = new System.Drawing.Point(4, 22);
			this.uxTabPageTable.Name = "uxTabPageTable";
			this.uxTabPageTable.Padding = new System.Windows.Forms.Padding(3);
			this.uxTabPageTable.Size = new System.Drawing.Size(621, 391);
			this.uxTabPageTable.TabIndex = 0;
			this.uxTabPageTable.Text = ResourceManager.GetString(TabTableKey);
			this.uxTabPageTable.UseVisualStyleBackColor = true;
			#endregion uxTabPageTable

			#region uxTreeviewSplitContainer

			this.uxTreeviewSplitContainer.Dock = DockStyle.Fill;
			this.uxTreeviewSplitContainer.FixedPanel = FixedPanel.Panel1;
			this.uxTreeviewSplitContainer.Location = new System.Drawing.Point(3, 3);
			this.uxTreeviewSplitContainer.Name = "uxTreeviewSplitContainer";

			// 
			// uxTabPageMetadata
			// 
			this.uxTabPageMetadata.Controls.Add(this.uxLoadingLabelTableColumn);
			this.uxTabPageMetadata.Controls.Add(this.uxErrLabelTableColumn);
			this.uxTabPageMetadata.Controls.Add(this.uxTableGridView);
			this.uxTabPageMetadata.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxTabPageMetadata.Margin = new System.Windows.Forms.Padding(0);
			this.uxTabPageMetadata.Name = "uxTabPageMetadata";
			this.uxTabPageMetadata.TabIndex = 1;
			this.uxTabPageMetadata.Text = "Metadata";

			// 
			// uxTabPagePreview
			//
			this.uxTabPagePreview.Controls.Add(this.uxLoadingLabelTablePreview);
			this.uxTabPagePreview.Controls.Add(this.uxErrLabelTablePreview);
			this.uxTabPagePreview.Controls.Add(this.uxTablePreviewGridView);
			this.uxTabPagePreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxTabPagePreview.Margin = new System.Windows.Forms.Padding(0);
			this.uxTabPagePreview.Name = "tpMetadata";
			this.uxTabPagePreview.TabIndex = 2;
			this.uxTabPagePreview.Text = "Preview";

			// 
			// uxTabPageDataViewRouter
			// 
			this.uxTabPageDataViewRouter.Controls.Add(this.uxTabPageMetadata);
			this.uxTabPageDataViewRouter.Controls.Add(this.uxTabPagePreview);
			this.uxTabPageDataViewRouter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxTabPageDataViewRouter.Name = "tpDataView";
			this.uxTabPageDataViewRouter.SelectedIndex = 0;
			this.uxTabPageDataViewRouter.TabIndex = 0;

			// 
			// uxTreeviewSplitContainer.Panel1
			// 
			this.uxTreeviewSplitContainer.Panel1.Controls.Add(this.uxLoadingLabelTableList);
			this.uxTreeviewSplitContainer.Panel1.Controls.Add(this.uxErrLabelTableList);
			this.uxTreeviewSplitContainer.Panel1.Controls.Add(this.uxTablePanel);
			this.uxTreeviewSplitContainer.Panel1.Controls.Add(this.uxTableListTree);
			this.uxTreeviewSplitContainer.Panel1MinSize = 120;

			// 
			// uxTreeviewSplitContainer.Panel2
			// 
			this.uxTreeviewSplitContainer.Panel2.Controls.Add(this.uxTabPageDataViewRouter);
			this.uxTreeviewSplitContainer.Size = new System.Drawing.Size(615, 385);
			this.uxTreeviewSplitContainer.SplitterDistance = 190;
			this.uxTreeviewSplitContainer.TabIndex = 4;
			#endregion uxTreeviewSplitContainer

			#region uxTablePanel

			// 
			// uxTablePanel
			// 
			this.uxTablePanel.Controls.Add(this.uxBtCreateTable);
			this.uxTablePanel.Controls.Add(this.uxBtRefreshTree);
			this.uxTablePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.uxTablePanel.Location = new System.Drawing.Point(0, 359);
			this.uxTablePanel.Margin = new System.Windows.Forms.Padding(0);
			this.uxTablePanel.Name = "uxTablePanel";
			this.uxTablePanel.Size = new System.Drawing.Size(190, 26);
			this.uxTablePanel.TabIndex = 1;
			// 
			// uxLoadingLabelTableList
			// 
			this.uxLoadingLabelTableList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.uxLoadingLabelTableList.Location = new System.Drawing.Point(15, 147);
			this.uxLoadingLabelTableList.Name = "uxLoadingLabelTableList";
			this.uxLoadingLabelTableList.Size = new System.Drawing.Size(150, 17);
			this.uxLoadingLabelTableList.TabIndex = 2;
			this.uxLoadingLabelTableList.Text = ResourceManager.GetString(TableLoadingKey);
			this.uxLoadingLabelTableList.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxLoadingLabelTableList.Visible = false;
			// 
			// uxErrLabelTableList
			// 
			this.uxErrLabelTableList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.uxErrLabelTableList.Location = new System.Drawing.Point(10, 147);
			this.uxErrLabelTableList.Name = "uxErrLabelTableList";
			this.uxErrLabelTableList.Size = new System.Drawing.Size(150, 40);
			this.uxErrLabelTableList.TabIndex = 2;
			this.uxErrLabelTableList.Text = ResourceManager.GetString(TableLoadFailedKey);
			this.uxErrLabelTableList.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxErrLabelTableList.Visible = false;
			// 
			// uxBtCreateTable
			// 
			this.uxBtCreateTable.AutoSize = true;
			this.uxBtCreateTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uxBtCreateTable.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.uxBtCreateTable.ImageIndex = 4;
			this.uxBtCreateTable.ImageList = this.uxImageList;
			this.uxBtCreateTable.Location = new System.Drawing.Point(0, 3);
			this.uxBtCreateTable.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.uxBtCreateTable.Name = "uxBtCreateTable";
			this.uxBtCreateTable.MaximumSize = new Size(150, 24);
			this.uxBtCreateTable.TabIndex = 0;
			this.uxBtCreateTable.Text = ResourceManager.GetString(DefineNewTableKey);
			this.uxBtCreateTable.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.uxBtCreateTable.UseVisualStyleBackColor = true;
			// 
			// uxImageList
			// 
			this.uxImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_catalog.png"));
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_schema.png"));
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_table.png"));
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_view.png"));
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_add_table.png"));
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_add_view.png"));
			this.uxImageList.Images.Add((Bitmap)ResourceManager.GetObject("odbc_dsn_refresh.png"));
			// 
			// uxBtRefreshTree
			// 
			this.uxBtRefreshTree.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.uxBtRefreshTree.ImageIndex = 6;
			this.uxBtRefreshTree.ImageList = this.uxImageList;
			this.uxBtRefreshTree.Location = new System.Drawing.Point(166, 3);
			this.uxBtRefreshTree.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.uxBtRefreshTree.Name = "uxBtRefreshTree";
			this.uxBtRefreshTree.Size = new System.Drawing.Size(24, 24);
			this.uxBtRefreshTree.TabIndex = 1;
			this.uxBtRefreshTree.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.uxBtRefreshTree.UseVisualStyleBackColor = true;
			this.uxBtRefreshTree.Visible = false;
			// 
			// uxTableListTree
			// 
			this.uxTableListTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.uxTableListTree.ContextMenuStrip = this.uxContextMenu;
			this.uxTableListTree.HideSelection = false;
			this.uxTableListTree.ImageIndex = 0;
			this.uxTableListTree.ImageList = this.uxImageList;
			this.uxTableListTree.Location = new System.Drawing.Point(0, 0);
			this.uxTableListTree.Margin = new System.Windows.Forms.Padding(0);
			this.uxTableListTree.Name = "uxTableListTree";
			this.uxTableListTree.SelectedImageIndex = 0;
			this.uxTableListTree.ShowLines = false;
			this.uxTableListTree.Size = new System.Drawing.Size(190, 359);
			this.uxTableListTree.TabIndex = 0;
			// 
			// uxContextMenu
			// 
			this.uxContextMenu.Items.AddRange(new ToolStripItem[] { this.uxMenuItemCreateTable });
			this.uxContextMenu.Name = "uxContextMenu";
			this.uxContextMenu.Size = new System.Drawing.Size(166, 26);
			// 
			// uxMenuItemCreateTable
			// 
			this.uxMenuItemCreateTable.Name = "menuBtCreateTable";
			this.uxMenuItemCreateTable.Size = new System.Drawing.Size(165, 22);
			this.uxMenuItemCreateTable.Text = ResourceManager.GetString(DefineNewTableKey);
			#endregion uxTablePanel

			#region uxTableGridView

			// 
			// uxLoadingLabelTableColumn
			// 
			this.uxLoadingLabelTableColumn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.uxLoadingLabelTableColumn.Location = new System.Drawing.Point(30, 30);
			this.uxLoadingLabelTableColumn.Name = "uxLoadingLabelTableColumn";
			this.uxLoadingLabelTableColumn.Size = new System.Drawing.Size(150, 17);
			this.uxLoadingLabelTableColumn.TabIndex = 1;
			this.uxLoadingLabelTableColumn.Text = ResourceManager.GetString(TableColumnsLoadingKey);
			this.uxLoadingLabelTableColumn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxLoadingLabelTableColumn.BackColor = System.Drawing.SystemColors.Window;
			this.uxLoadingLabelTableColumn.Visible = false;
			// 
			// uxErrLabelTableColumn
			// 
			this.uxErrLabelTableColumn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.uxErrLabelTableColumn.Location = new System.Drawing.Point(30, 30);
			this.uxErrLabelTableColumn.Name = "uxErrLabelTableColumn";
			this.uxErrLabelTableColumn.Size = new System.Drawing.Size(150, 25);
			this.uxErrLabelTableColumn.TabIndex = 1;
			this.uxErrLabelTableColumn.Text = "";
			this.uxErrLabelTableColumn.BackColor = System.Drawing.SystemColors.Window;
			this.uxErrLabelTableColumn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxErrLabelTableColumn.Visible = false;
			// 
			// uxLoadingLabelTablePreview
			// 
			this.uxLoadingLabelTablePreview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.uxLoadingLabelTablePreview.Location = new System.Drawing.Point(30, 30);
			this.uxLoadingLabelTablePreview.Name = "lbLoadingTableColumns";
			this.uxLoadingLabelTablePreview.Size = new System.Drawing.Size(150, 17);
			this.uxLoadingLabelTablePreview.TabIndex = 1;
			this.uxLoadingLabelTablePreview.Text = ResourceManager.GetString(TablePreviewDataLoadingKey);
			this.uxLoadingLabelTablePreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxLoadingLabelTablePreview.BackColor = System.Drawing.SystemColors.Window;
			this.uxLoadingLabelTablePreview.Visible = false;
			// 
			// uxErrLabelTablePreview
			// 
			this.uxErrLabelTablePreview.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.uxErrLabelTablePreview.Location = new System.Drawing.Point(30, 30);
			this.uxErrLabelTablePreview.Name = "uxErrLabelTablePreview";
			this.uxErrLabelTablePreview.Size = new System.Drawing.Size(150, 25);
			this.uxErrLabelTablePreview.TabIndex = 1;
			this.uxErrLabelTablePreview.Text = "";
			this.uxErrLabelTablePreview.BackColor = System.Drawing.SystemColors.Window;
			this.uxErrLabelTablePreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxErrLabelTablePreview.Visible = false;
			// 
			// uxTableGridView
			// 
			this.uxTableGridView.AllowUserToAddRows = false;
			this.uxTableGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.uxTableGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.uxTableGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.uxTableGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.uxTableGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uxTableGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.uxTableNameColumn,
				this.uxTableTypeColumn,
				this.uxTableSizeColumn,
				this.uxTableKeyColumn,
				this.uxTableReadOnlyColumn,
				this.uxTableDescColumn
				});
			this.uxTableGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxTableGridView.GridColor = System.Drawing.SystemColors.Control;
			this.uxTableGridView.Location = new System.Drawing.Point(0, 0);
			this.uxTableGridView.MultiSelect = false;
			this.uxTableGridView.Name = "uxTableGridView";
			this.uxTableGridView.ReadOnly = true;
			this.uxTableGridView.RowHeadersVisible = false;
			this.uxTableGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;			this.uxTableGridView.Size = new System.Drawing.Size(421, 385);
			this.uxTableGridView.TabIndex = 0;
			// 
			// uxTableNameColumn
			// 
			this.uxTableNameColumn.HeaderText = ResourceManager.GetString(TableGridColumnNameKey);
			this.uxTableNameColumn.Name = "tableNameColumn";
			this.uxTableNameColumn.ReadOnly = true;
			this.uxTableNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// uxTableTypeColumn
			// 
			this.uxTableTypeColumn.HeaderText = ResourceManager.GetString(TableGridColumnTypeKey);
			this.uxTableTypeColumn.Name = "tableTypeColumn";
			this.uxTableTypeColumn.ReadOnly = true;
			this.uxTableTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxTableTypeColumn.Width = 65;
			this.uxTableSizeColumn.HeaderText = ResourceManager.GetString(TableGridColumnSizeKey);
			this.uxTableSizeColumn.Name = "tableSizeColumn";
			this.uxTableSizeColumn.ReadOnly = true;
			this.uxTableSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxTableSizeColumn.Width = 40;
			// 
			// uxTableKeyColumn
			// 
			this.uxTableKeyColumn.HeaderText = ResourceManager.GetString(TableGridColumnKeyKey);
			this.uxTableKeyColumn.Name = "tableKeyColumn";
			this.uxTableKeyColumn.ReadOnly = true;
			this.uxTableKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxTableKeyColumn.Width = 40;
			// 
			// uxTableReadOnlyColumn
			// 
			this.uxTableReadOnlyColumn.HeaderText = ResourceManager.GetString(TableGridColumnReadOnlyKey);
			this.uxTableReadOnlyColumn.Name = "tableReadonlyColumn";
			this.uxTableReadOnlyColumn.ReadOnly = true;
			this.uxTableReadOnlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxTableReadOnlyColumn.Width = 65;
			// 
			// uxTableDescColumn
			// 
			this.uxTableDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.uxTableDescColumn.HeaderText = ResourceManager.GetString(TableGridColumnDescKey);
			this.uxTableDescColumn.Name = "tableDescColumn";
			this.uxTableDescColumn.ReadOnly = true;
			this.uxTableDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			#endregion uxTableGridView

			#region uxTablePreviewGridView

			// 
			// uxTablePreviewGridView
			// 
			this.uxTablePreviewGridView.AllowUserToAddRows = false;
			this.uxTablePreviewGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.uxTablePreviewGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.uxTablePreviewGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.uxTablePreviewGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.uxTablePreviewGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uxTablePreviewGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxTablePreviewGridView.GridColor = System.Drawing.SystemColors.Control;
			this.uxTablePreviewGridView.Location = new System.Drawing.Point(0, 0);
			this.uxTablePreviewGridView.MultiSelect = false;
			this.uxTablePreviewGridView.Name = "listTableColumns";
			this.uxTablePreviewGridView.ReadOnly = true;
			this.uxTablePreviewGridView.RowHeadersVisible = false;
			this.uxTablePreviewGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;			this.uxTablePreviewGridView.Size = new System.Drawing.Size(421, 385);
			this.uxTablePreviewGridView.TabIndex = 0;

			#endregion uxTablePreviewGridView


			#region uxTabPageDataView

			// 
			// uxTabPageDataView
			// 
			this.uxTabPageDataView.Controls.Add(this.uxDataViewSplitContainer);
			this.uxTabPageDataView.Location = new System.Drawing.Point(4, 22);
			this.uxTabPageDataView.Name = "uxTabPageDataView";
			this.uxTabPageDataView.Padding = new System.Windows.Forms.Padding(3);
			this.uxTabPageDataView.Size = new System.Drawing.Size(621, 391);
			this.uxTabPageDataView.TabIndex = 1;
			this.uxTabPageDataView.Text = ResourceManager.GetString(TabUdvKey);
			this.uxTabPageDataView.UseVisualStyleBackColor = true;
			#endregion uxTabPageDataView

			#region uxDataViewSplitContainer
			
			this.uxDataViewSplitContainer.Dock = DockStyle.Fill;
			this.uxDataViewSplitContainer.FixedPanel = FixedPanel.Panel1;
			this.uxDataViewSplitContainer.Location = new System.Drawing.Point(3, 3);
			this.uxDataViewSplitContainer.Name = "uxDataViewSplitContainer";

			// 
			// uxDataViewSplitContainer.Panel1
			// 
			this.uxDataViewSplitContainer.Panel1.Controls.Add(this.uxUDVPanel);
			this.uxDataViewSplitContainer.Panel1.Controls.Add(this.uxUdvListBox);
			this.uxDataViewSplitContainer.Panel1MinSize = 120;
			// 
			// uxDataViewSplitContainer.Panel2
			// 
			this.uxDataViewSplitContainer.Panel2.Controls.Add(this.uxLoadingLabelUdvColumn);
			this.uxDataViewSplitContainer.Panel2.Controls.Add(this.uxErrLabelUdvColumn);
			this.uxDataViewSplitContainer.Panel2.Controls.Add(this.uxUDVColumnView);
			this.uxDataViewSplitContainer.Size = new System.Drawing.Size(615, 385);
			this.uxDataViewSplitContainer.SplitterDistance = 190;
			this.uxDataViewSplitContainer.TabIndex = 5;
			#endregion uxDataViewSplitContainer

			#region uxUDVPanel

			// 
			// uxUDVPanel
			// 
			this.uxUDVPanel.Controls.Add(this.uxBtCreateUDV);
			this.uxUDVPanel.Controls.Add(this.uxBtRefreshUDV);
			this.uxUDVPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.uxUDVPanel.Location = new System.Drawing.Point(0, 359);
			this.uxUDVPanel.Margin = new System.Windows.Forms.Padding(0);
			this.uxUDVPanel.Name = "uxUDVPanel";
			this.uxUDVPanel.Size = new System.Drawing.Size(190, 26);
			this.uxUDVPanel.TabIndex = 1;
			// 
			// uxBtCreateUDV
			// 
			this.uxBtCreateUDV.AutoSize = true;
			this.uxBtCreateUDV.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uxBtCreateUDV.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.uxBtCreateUDV.ImageIndex = 5;
			this.uxBtCreateUDV.ImageList = this.uxImageList;
			this.uxBtCreateUDV.Location = new System.Drawing.Point(0, 3);
			this.uxBtCreateUDV.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.uxBtCreateUDV.Name = "uxBtCreateUDV";
			this.uxBtCreateUDV.MaximumSize = new Size(150, 24);
			this.uxBtCreateUDV.TabIndex = 0;
			this.uxBtCreateUDV.Text = ResourceManager.GetString(DefineNewViewKey);
			this.uxBtCreateUDV.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.uxBtCreateUDV.UseVisualStyleBackColor = true;
			// 
			// uxBtRefreshUDV
			// 
			this.uxBtRefreshUDV.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.uxBtRefreshUDV.ImageIndex = 6;
			this.uxBtRefreshUDV.ImageList = this.uxImageList;
			this.uxBtRefreshUDV.Location = new System.Drawing.Point(166, 3);
			this.uxBtRefreshUDV.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.uxBtRefreshUDV.Name = "uxBtRefreshUDV";
			this.uxBtRefreshUDV.Size = new System.Drawing.Size(24, 24);
			this.uxBtRefreshUDV.TabIndex = 1;
			this.uxBtRefreshUDV.UseVisualStyleBackColor = true;
			this.uxBtRefreshUDV.Visible = false;
			#endregion uxUDVPanel

			#region uxUdvListBox
			// 
			// uxUdvListBox
			// 
			this.uxUdvListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.uxUdvListBox.FullRowSelect = true;
			this.uxUdvListBox.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.uxUdvListBox.HideSelection = false;
			this.uxUdvListBox.Location = new System.Drawing.Point(0, 0);
			this.uxUdvListBox.Margin = new System.Windows.Forms.Padding(0);
			this.uxUdvListBox.MultiSelect = false;
			this.uxUdvListBox.Name = "uxUdvListBox";
			this.uxUdvListBox.Size = new System.Drawing.Size(190, 359);
			this.uxUdvListBox.SmallImageList = this.uxImageList;
			this.uxUdvListBox.TabIndex = 0;
			this.uxUdvListBox.UseCompatibleStateImageBehavior = false;
			this.uxUdvListBox.View = System.Windows.Forms.View.List;
			#endregion uxUdvListBox

			#region uxUDVColumnView

			// 
			// uxLoadingLabelUdvColumn
			// 
			this.uxLoadingLabelUdvColumn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.uxLoadingLabelUdvColumn.Location = new System.Drawing.Point(132, 147);
			this.uxLoadingLabelUdvColumn.Name = "uxLoadingLabelUdvColumn";
			this.uxLoadingLabelUdvColumn.Size = new System.Drawing.Size(185, 17);
			this.uxLoadingLabelUdvColumn.TabIndex = 1;
			this.uxLoadingLabelUdvColumn.Text = ResourceManager.GetString(UdvColumnsLoadingKey);
			this.uxLoadingLabelUdvColumn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxLoadingLabelUdvColumn.Visible = false;
			// 
			// uxErrLabelUdvColumn
			// 
			this.uxErrLabelUdvColumn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.uxErrLabelUdvColumn.Location = new System.Drawing.Point(132, 147);
			this.uxErrLabelUdvColumn.Name = "uxErrLabelUdvColumn";
			this.uxErrLabelUdvColumn.Size = new System.Drawing.Size(185, 17);
			this.uxErrLabelUdvColumn.TabIndex = 1;
			this.uxErrLabelUdvColumn.Text = "";
			this.uxErrLabelUdvColumn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.uxErrLabelUdvColumn.Visible = false;
			// 
			// uxUDVColumnView
			// 
			this.uxUDVColumnView.AllowUserToAddRows = false;
			this.uxUDVColumnView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.uxUDVColumnView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.uxUDVColumnView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.uxUDVColumnView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this.uxUDVColumnView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uxUDVColumnView.Columns.AddRange(new DataGridViewColumn[] {
				this.uxViewNameColumn,
				this.uxViewTypeColumn,
				this.uxViewSizeColumn,
				this.uxViewKeyColumn,
				this.uxViewReadOnlyColumn,
				this.uxViewDescColumn
				});
			this.uxUDVColumnView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uxUDVColumnView.GridColor = System.Drawing.SystemColors.Control;
			this.uxUDVColumnView.Location = new System.Drawing.Point(0, 0);
			this.uxUDVColumnView.MultiSelect = false;
			this.uxUDVColumnView.Name = "uxUDVColumnView";
			this.uxUDVColumnView.ReadOnly = true;
			this.uxUDVColumnView.RowHeadersVisible = false;
			this.uxUDVColumnView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.uxUDVColumnView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.uxUDVColumnView.Size = new System.Drawing.Size(421, 385);
			this.uxUDVColumnView.TabIndex = 0;
			// 
			// uxViewNameColumn
			// 
			this.uxViewNameColumn.HeaderText = ResourceManager.GetString(UdvGridColumnNameKey);
			this.uxViewNameColumn.Name = "viewNameColunm";
			this.uxViewNameColumn.ReadOnly = true;
			this.uxViewNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// uxViewTypeColumn
			// 
			this.uxViewTypeColumn.HeaderText = ResourceManager.GetString(UdvGridColumnTypeKey);
			this.uxViewTypeColumn.Name = "viewTypeColumn";
			this.uxViewTypeColumn.ReadOnly = true;
			this.uxViewTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxViewTypeColumn.Width = 65;
			// 
			// uxViewSizeColumn
			// 
			this.uxViewSizeColumn.HeaderText = ResourceManager.GetString(UdvGridColumnSizeKey);
			this.uxViewSizeColumn.Name = "viewSizeColumn";
			this.uxViewSizeColumn.ReadOnly = true;
			this.uxViewSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxViewSizeColumn.Width = 40;
			// 
			// uxViewKeyColumn
			// 
			this.uxViewKeyColumn.HeaderText = ResourceManager.GetString(UdvGridColumnKeyKey);
			this.uxViewKeyColumn.Name = "viewKeyColumn";
			this.uxViewKeyColumn.ReadOnly = true;
			this.uxViewKeyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxViewKeyColumn.Width = 40;
			// 
			// uxViewReadOnlyColumn
			// 
			this.uxViewReadOnlyColumn.HeaderText = ResourceManager.GetString(UdvGridColumnReadOnlyKey);
			this.uxViewReadOnlyColumn.Name = "viewReadonlyColumn";
			this.uxViewReadOnlyColumn.ReadOnly = true;
			this.uxViewReadOnlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.uxViewReadOnlyColumn.Width = 65;
			// 
			// uxViewDescColumn
			// 
			this.uxViewDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.uxViewDescColumn.HeaderText = ResourceManager.GetString(UdvGridColumnDescKey);
			this.uxViewDescColumn.Name = "viewDescColumn";
			this.uxViewDescColumn.ReadOnly = true;
			this.uxViewDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

			#endregion

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

			this.Controls.Add(this.uxTabPageRouter);
			this.Name = "MetadataBrowserControl";
			this.Size = new System.Drawing.Size(629, 417);

			this.uxTabPageRouter.ResumeLayout(false);
			this.uxTabPageTable.ResumeLayout(false);
			this.uxTreeviewSplitContainer.Panel1.ResumeLayout(false);
			this.uxTreeviewSplitContainer.Panel2.ResumeLayout(false);
			this.uxTreeviewSplitContainer.ResumeLayout(false);
			this.uxTablePanel.ResumeLayout(false);
			this.uxContextMenu.ResumeLayout(false);
			this.uxTabPageDataView.ResumeLayout(false);
			this.uxDataViewSplitContainer.Panel1.ResumeLayout(false);
			this.uxDataViewSplitContainer.Panel2.ResumeLayout(false);
			this.uxDataViewSplitContainer.ResumeLayout(false);
			this.uxUDVPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		#endregion

	}
}
