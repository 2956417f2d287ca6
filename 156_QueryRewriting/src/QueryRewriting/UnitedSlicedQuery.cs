using System;
using EvdeFen.Sql;
namespace QueryRewriting {
	/// <summary>
	/// Row source over successive SlicedQuery drivers: when one is drained, pending slices are
	/// collected from the model and composed into a new driver.
	/// </summary>
	sealed class UnitedSlicedQuery:IItemCollection,ICounter {
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="e">Query dispatcher.</param>
		/// <param name="g">Slice queries.</param>
		/// <param name="h">Query owning the pending slices.</param>
		/// <param name="j">Source closing flag.</param>
		/// <param name="k">Domain object mappings engine.</param>
		/// <param name="l">Join united result set maker.</param>
		/// <param name="m">Initial slices queue size.</param>
		/// <param name="o">Pageable result set flag.</param>
		public UnitedSlicedQuery(IWorkspaceModel e,ICommandText[] g,SelectQuery h,Boolean j,DataSourceProxy k,IJsonSession l,Int32 m,Boolean o) {
			model = e;
			closeSource = j;
			pendingQuery = h;
			this.dataSource = k;
			this.session = l;
			this.queueSize = m;
			pageable = o;
			this.transaction = new ExpressionSet3(e.GetModelRoot());
			sliceLimit = e.GetModelRoot().GetStack().Y();
			// Keeps collecting pending slices until one batch yields columns or nothing is
			// pending, so a driver always starts with known metadata.
			while((g != null)&&(!Compose(g,true))) {
				g = this.CollectPendingSlices();
			}

			// if a driver was created initialize the union metadata
			columns = (slicedQuery == null) ?null:(slicedQuery.GetAllItems());
			}

		#endregion

		#region Local support

		/// <summary>
		/// Build a new driver from the query slices.
		/// </summary>
		/// <param name="e">Array of slice queries to add to the slicing driver queue.</param>
		/// <param name="g">Whether to read the first slice while building the driver.</param>
		/// <returns>True or false in case of success or fialure respectively.</returns>
		private Boolean Compose(ICommandText[] e,Boolean g) {
			CompositeNode h = new PlainComposite();

			// open join united slices driver
			IQueryTracer j = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());	// Trace - for each slice
			j.TraceMarkedText("Executing h-sliced query! Composing united result set with slices",LogLevel.Verbose);
			for (Int32 k=0;k<e.Length;k++) {
				ICommandText l = e[k];
				h.AddChild(l.l());
				j.TraceSliceText(k,l.c().ToString());
			}

			// build driver and run the initializing query
			SlicedQuery m = new SlicedQuery(h.GetChildren(),this.dataSource,this.session,this.queueSize,this.model,this.pageable,transaction,g,this.sliceLimit);
			// With g set, a driver whose metadata read found no columns is discarded, so the
			// caller moves on to the next pending batch.
			slicedQuery = (g && m.GetAllItems() == null)?null:m;

			Boolean o = (slicedQuery!=null);
			return o;
		}

		/// <summary>
		/// Collect query slices that are pending for execution.
		/// </summary>
		/// <returns>Array of pending slices queries or <b>null</b>.</returns>
		private ICommandText[] CollectPendingSlices() {
			IQueryTracer e = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());
			// Pending slices are tracked under the query alias; ClearItems removes that name to
			// release them.
			Boolean k = this.model.GetModelRoot().ContainsName(pendingQuery.GetAlias());
			if(!k) {
				// no more slices are pending
				e.TraceMarkedText("There are no pending slices",LogLevel.Info);
				return null;
			}

			// we have to combine queries once again with new range limitations
			e.TraceMarkedText("Continue with pending slices",LogLevel.Info);
			IResultSet g = this.model.ResolveModelEntry(this.closeSource,true,pendingQuery);
			ICommandText[] h = g.GetResultItems();

			// An empty array counts as no pending slices.
			return (h == null || h.Length == 0)?null:h;
			}
		#endregion

		#region IExecutableStatement
		/// <summary>
		/// Always <b>false</b>.
		/// </summary>
		public Boolean IsEmpty() {
			Boolean d = false;
			return d;
		}

		/// <summary>
		/// Proceed to the next row, building a new driver from the pending slices
		/// when the current one is exhausted.
		/// </summary>
		/// <returns><b>true</b> if a row is available.</returns>
		public Boolean IsReadOnly() {
			while (slicedQuery!=null) {
				if(slicedQuery.IsReadOnly()) {
					// advance to the current result set if any
					return true;
				}

				// try join future slices if any
				slicedQuery.ClearItems();
				slicedQuery = null;
				ICommandText[] j = null;
				Boolean l;
				System.Exception m = null;

				IQueryTracer k = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());
				try
				{
					// Trace - start aggregate trace span
					k.BeginOperation("Look for pending slices.");

					// Query the server for next slices.
					j = this.CollectPendingSlices();
					// New drivers are built without reading metadata first; the columns from the
					// first driver are kept.
					l = (j != null)&&this.Compose(j,false)&&(slicedQuery != null);
				}
				catch (System.Exception e)
				{
					// Trace - save caught exception
					m = e;
					throw;
				}
				finally
				{
					// Trace - finalize trace record
					k.EndOperation(m,null);
				}

				// When l is false, slicedQuery is null, so the loop ends and false is returned.
				if(l) {
					// A new driver does not inherit the context, so the saved query properties are
					// passed on again.
					slicedQuery.AddItem(queryContext);
					// Advance to the current result set if any
					slicedQuery.ContainsIndex(-1);
				}
			}
			return false;
			}

		/// <summary>
		/// Position the cursor.
		/// </summary>
		/// <param name="d">-1 opens the first available row.</param>
		/// <returns><b>true</b> if the cursor was positioned.</returns>
		public Boolean ContainsIndex(Int32 d) {
			if(d==-1) {
				if(slicedQuery!=null && slicedQuery.ContainsIndex(d)) {
					return true;
				}

				// Moves to the next driver with rows, then rewinds it so the first row is read
				// again.
				return this.IsReadOnly() && (slicedQuery!=null) && (slicedQuery.ContainsIndex(-2));
			}

			return false;
			}

		/// <summary>
		/// Close the driver and leave it ready to execute queries once again.
		/// </summary>
		public void ClearItems() {
			// close the active query connection and reset the state to closed
			transaction.Clear();
			if(slicedQuery!=null) {
				slicedQuery.ClearItems();
				slicedQuery = null;
			}

			// release the pending slices
			model.GetModelRoot().RemoveName(pendingQuery.GetAlias());
			}

		/// <summary>
		/// Get list of columns definitions.
		/// </summary>
		/// <returns>Array of columns definitions.</returns>
		public ColumnInfo2[] GetAllItems() {
			return columns;
			}

		/// <summary>
		/// Get a data value from the current result set (the same for all result sets).
		/// </summary>
		/// <param name="d">0-based column index.</param>
		/// <returns>Column value or <b>null</b> if not current row is standing by.</returns>
		public Object GetItemAt(Int32 d) {
			return (slicedQuery == null)?null:(slicedQuery.GetItemAt(d));
			}

		/// <summary>
		/// Same as GetItemAt().
		/// </summary>
		/// <param name="d">Column index.</param>
		/// <param name="e">Unused.</param>
		/// <returns>Column value or <b>null</b> if not current row is standing by.</returns>
		public object GetItemPair(Int32 d,Int32 e) {
			return (slicedQuery == null)?null:(slicedQuery.GetItemPair(d,e));
			}

		/// <summary>
		/// Get the columns count.
		/// </summary>
		/// <returns>Columns count.</returns>
		public Int32 GetItemCount() {
			return columns == null?(0):(columns.Length);
			}

		/// <summary>
		/// Get rows count for the current resul set.
		/// </summary>
		/// <returns>0 if no current result set is open, otherwise the cached rows count.</returns>
		public Int32 GetItemCapacity() {
			return (slicedQuery!=null)?(slicedQuery.GetItemCapacity()):(0);
			}

		/// <summary>
		/// Set the query properties for all queries needed to serve the request.
		/// </summary>
		/// <param name="d">Query properties.</param>
		public void AddItem(IMessageSink d) {
			queryContext = d;
			if(slicedQuery!=null) {
				slicedQuery.AddItem(d);
			}
			}

		// ICounter.

		/// <summary>
		/// Has a valid record.
		/// </summary>
		/// <param name="d">Index.</param>
		/// <returns><b>true</b> is index is -1.</returns>
		public Boolean IsAbove(Int32 d) {
			return (d == -1);
			}

		/// <summary>
		/// Get current rows count for the current result set.
		/// </summary>
		/// <returns>Rows count.</returns>
		public Int32 GetValue() {
			return (slicedQuery == null)?(0):(slicedQuery.GetItemCapacity());
			}

		/// <summary>
		/// Ignored.
		/// </summary>
		public void SetValue(Int32 d) {
			}

		/// <summary>
		/// Fetch size is always 1.
		/// </summary>
		/// <returns>1.</returns>
		public Int32 GetMax() {
			return 1;
			}

		/// <summary>
		/// Is set.
		/// </summary>
		/// <returns><b>true</b> if engine != null.</returns>
		public Boolean IsFull() {
			return (slicedQuery != null);
			}

		/// <summary>
		/// Is opened.
		/// </summary>
		/// <returns><b>true</b> if engine != null.</returns>
		public Boolean IsEmpty2() {
			return (slicedQuery != null);
			}

		/// <summary>
		/// Is closed.
		/// </summary>
		/// <returns><b>true</b>.</returns>
		public Boolean IsReset() {
			return true;
			}
		#endregion

		#region Data members
		/// <summary>
		/// Query slicing engine.
		/// </summary>
		private IItemCollection slicedQuery = null;

		// Query dispatcher.
		private IWorkspaceModel model;

		// Source closing flag.
		private Boolean closeSource;

		// Query whose pending slices are released when
		// the join united slices driver is closed.
		private SelectQuery pendingQuery;

		// Join domain object mappings convertion helper
		private DataSourceProxy dataSource;

		// Join united result set populater.
		private IJsonSession session;

		// Initial slices queue size.
		private Int32 queueSize = 0;

		// Page mode.
		private Boolean pageable;

		// Advisory transaction.
		private ExpressionSet3 transaction = null;
		private Int32 sliceLimit = 0;

		// Columns definition.
		private ColumnInfo2[] columns = null;

		// Query properties saved for a new slicing driver further creation.
		private IMessageSink queryContext = null;
		#endregion
		}
	}
