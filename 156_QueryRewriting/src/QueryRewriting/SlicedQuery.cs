using System;
using System.Collections;
using EvdeFen.Sql;
namespace QueryRewriting {
	/// <summary>
	/// Row source that runs a list of slice queries through a chain of SliceExecutor objects and
	/// exposes their rows as one result set, one executor at a time.
	/// </summary>
	sealed class SlicedQuery : IItemCollection {

		#region All internals

		/// <summary>
		/// When true, non-paged slices are opened through the session context instead of being
		/// pushed straight to the data source.
		/// </summary>
		public static bool useLegacyExecution = false;

		/// <summary>
		/// Wait unit for the slice queue; a wait of f units lasts f times this many milliseconds.
		/// </summary>
		public static int waitTimeoutMs = 1000;

		/// <summary>
		/// Runs a bounded batch of slices, either one by one or one thread per slice, and pages
		/// their rows into a shared cache read through a cursor.
		/// </summary>
		private sealed class SliceExecutor {
			#region Threading support

			// Thread signal.
			private sealed class SliceTaskQueue {
				/// <summary>
				/// The wait is bounded, so the caller loops and rechecks its condition after a
				/// timeout or spurious wakeup.
				/// </summary>
				static void WaitFor(Object e,Int32 f) {
					Int32 h = f*SlicedQuery.waitTimeoutMs;
					System.Threading.Monitor.Wait(e,h);
					}
				static void Signal(Object e) {
					System.Threading.Monitor.Pulse(e);
					}
				/// <summary>
				/// The pending count is raised under the lock before the thread starts, so Dequeue
				/// never sees zero while this task can still report back.
				/// </summary>
				public void StartTask(SliceTask e) {
					e.AttachQueue(this);
					System.Threading.Thread f = new System.Threading.Thread(new System.Threading.ThreadStart(e.Run));
					bool h = false;
					try {
						System.Threading.Monitor.Enter(this.sync,ref h);
						this.pending++;
					} finally {
						if(h) System.Threading.Monitor.Exit(this.sync);
					}
					// Starting the thread outside the lock keeps a fast task from blocking on its
					// own Enqueue while this caller holds the monitor.
					f.Start();
				}
				/// <summary>
				/// Blocks until some started task has finished and returns it in completion order,
				/// not start order; returns null once every started task has been handed out.
				/// </summary>
				public SliceTask Dequeue() {
					bool e=false;
					try {
						System.Threading.Monitor.Enter(this.sync,ref e);
						if(this.pending <= 0) {
							return null;
						}
						try {
							while(this.completed.Count == 0) {
								WaitFor(this.sync,1);
							}
							return this.completed.Dequeue();
						} finally {
							// Decremented in finally, so a task counts as consumed even if the
							// wait throws, and the caller's loop still ends.
							this.pending--;
						}
					} finally {
						if(e) System.Threading.Monitor.Exit(this.sync);
					}
				}
				/// <summary>
				/// Called from the worker thread; Pulse wakes the one waiting Dequeue.
				/// </summary>
				public void Enqueue(SliceTask e) {
					bool f=false;
					try {
						System.Threading.Monitor.Enter(this.sync,ref f);
						this.completed.Enqueue(e);
						Signal(this.sync);
					} finally {
						if(f) System.Threading.Monitor.Exit(this.sync);
					}
				}
				private System.Object sync=new System.Object();
				private System.Int32 pending=0;
				private System.Collections.Generic.Queue<SliceTask> completed=new System.Collections.Generic.Queue<SliceTask>();
				}
			/// <summary>
			/// One slice run on its own thread; the outcome, either a result or an exception, is
			/// handed back through the queue.
			/// </summary>
			private sealed class SliceTask {
				// Slice ordinal.
				private Int32 sliceIndex;

				// Running slice.
				private ColumnSetNode query;
				
				// Running engine.
				private SliceExecutor executor;

				// Threading support.
				private SliceTaskQueue queue;
				
				// Result.
				private IItemCollection result = null;

				// Exception.
				private Exception error = null;

				// Constructor.
				public SliceTask(Int32 f, ColumnSetNode h, SliceExecutor j) {
					this.sliceIndex = f;
					this.query = h;
					this.executor = j;
				}

				// Parallelized worker to be scheduled on the new thread.
				public void Run() {
					// Every exception is kept rather than rethrown, so the task always enqueues
					// itself and the consumer is never left waiting.
					try {
						this.result = this.executor.FetchSlice(this.query,this.sliceIndex);
					} catch(Exception f) {
						this.error = f;
					}
					this.queue.Enqueue(this);
				}

				// Retrieve exception.
				public Exception GetError() {
					Exception f = error;
					return f;
				}

				// Get SEL.
				public ColumnSetNode GetQuery() {
					return this.query;
				}

				// Get result
				public IItemCollection GetResult() {
					return this.result;
				}

				// Initialize threading support.
				public void AttachQueue(SliceTaskQueue f) {
					this.queue = f;
				}
			}
			#endregion
			#region Fields
			
			// Driver.
			private IItemCollection firstDriver;

			// The first slice runs again in the next executor, so the driver only gives metadata.
			private Boolean metadataOnly = false;

			// Join uniter.
			private IJsonSession session;
			// Join domain object mappings engine.
			private DataSourceProxy dataSource;

			// Max. allowed count of running threads.
			private Int32 maxThreads;

			// Query dispatcher for SDP operations.
			private IWorkspaceModel model;

			// Predicted columns definition.
			private ColumnInfo2[] columns;

			// Target slices column stats.
			private ResultList<ColumnSetNode> slices = new ResultList<ColumnSetNode>();

			// Source table's rows containing a slice to read.
			private ResultList<IItemList> rows = new ResultList<IItemList>();

			// Slice row containers.
			private ResultList<IItemCollection> drivers = new ResultList<IItemCollection>();

			// Next slice for this engine.
			private SliceExecutor next = null;

			// Query properties assigned to the slice drivers.
			private IMessageSink queryContext;

			// Paging flag.
			private Boolean paged;
			// Page offset.
			private Int32 pageOffset = 0;

			// Key columns check flag.
			private Boolean checkKeys = false;

			// Slice state sequence reset flag.
			private Boolean exhausted = false;

			// Max. count of slices handled by a single engine.
			// Non positive values mean no limitation.
			private Int32 maxSlices = 10;

			// Max. count of rows to be fetched by all the slices.
			// Initial value is MAX_INT.
			private Int32 rowLimit = int.MaxValue;

			// Key column flags.
			private Int32[] keyColumns = null;

			// Cursor index.
			private Int32 cursor = -1;

			// Whether key-not-found errors are thrown.
			private bool throwsKeyNotFound;

			// Fully read asynchronously.
			private bool asynchronous;
			#endregion
			#region Constructor and helpers
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="e">Domain objects mappings calculation engine.</param>
			/// <param name="f">Join united result set maker.</param>
			/// <param name="g">Max. count of running threads.</param>
			/// <param name="h">Query SDP operations dispatcher.</param>
			/// <param name="o">Page offset.</param>
			/// <param name="j">Paging flag.</param>
			/// <param name="q">Key columns check flag.</param>
			/// <param name="s">Max. count of slices.</param>
			public SliceExecutor(DataSourceProxy e,IJsonSession f,Int32 g,IWorkspaceModel h,Int32 o,Boolean j,Boolean q,Int32 s) {
				// The session must be set before the scope and state lookups below.
				session = f;
				dataSource = e;

				maxThreads = g;
				model = h;
				paged = j;
				this.checkKeys = q;
				pageOffset = o;
				maxSlices = s;

				IQueryOptions u = session.GetScope();
				if (u!=null) 
					{asynchronous = u.m();}

				// Read once here; when false, FetchSlice turns protocol-classified LogException
				// failures into a null slice instead of an error.
				throwsKeyNotFound = session.GetState().Po("ThrowsKeyNotFound",false);

				next = null;
			}

			// Check if the query is primary key based and 
			// initialize the query ordering column indices list.
			private void InitializeKeyOrdering(ColumnSetNode e,ColumnInfo2[] f) {
				// Runs at most once per executor, because checkKeys is cleared on every path past
				// this check.
				if(!this.checkKeys) {
					return;
				} 

				//now initialize possible ordering columns indices
				this.keyColumns = new Int32[f.Length];
				Int32 h = 0;

				for(Int32 j=0;j < f.Length;j++) {
					if(f[j].SS()) {
						this.keyColumns[j] = 1;
						h++;
					} 
				}

				// With no key column in the result there is nothing to group by, so rows are fully
				// united.
				if(h <= 0) {
					this.keyColumns = null;
					this.checkKeys = false;
					return;
				}

				// Initialize the PK lookup array (if it exists).
				Int32 o = 0;
				SelectQuery q = e.Tv();
				// Walks the chain through each node's where link and counts key columns only on
				// tables with no further link. Grouping by key is kept only when that count equals
				// the key count in the result; for example, 2 key columns in the result against 1
				// key column on the table drops it.
				while(q != null) {
					if(q.HasWhere() == false) {
						ColumnInfo2[] u = session.GetState().nn(q.GetCatalog(),q.GetSchema(),q.GetName());
						foreach(ColumnInfo2 y in u) {
							if(y.SS()) {
								o++;
							} 
						}
					}

					q = (q.HasWhere())?(q.GetWhere().V()):(null);
				}

				if(h != o) {
					this.keyColumns = null;
				}

				this.checkKeys = false;
			}

			// Fetch a slice from a single source according to a slice definition,
			// returns the opened driver and caches predicted columns definition.
			private IItemCollection FetchSlice(ColumnSetNode e,Int32 f) {
				// Each slice gets its own scope, marked as a slice below, so its execution does
				// not share state with the other slices.
				IStateNode h = session.CreateScope(this.model.GetModelRoot().GetRoot(),new ICommandText((QueryNode)e),null,this.model.GetModelRoot().GetLocation());

				//mark this query as a slice
				h.GetWorkspaceLayout().W("is_slice",true);

				//fetch
				IItemCollection j = null;
				System.Exception o = null;
				IQueryTracer q = QueryExecutionModel.GetTracer(h);
				try {
					//trace "beginning" fetch message
					q.BeginStatementIndexed(h,"Slice execution",f + pageOffset);

					//now read source rows
					if(paged) {
						j = session.GetItemOptions(h,h.GetWorkspaceState(),this.maxThreads);
					} else {
						j = (SlicedQuery.useLegacyExecution) 
							?(session.CreateContext(h,this.maxThreads,false))
							:(this.PushSliceQuery(h));
					}
				} catch (LogException s) {
					// A protocol-classified error is treated as an empty slice unless
					// ThrowsKeyNotFound is set; returning null skips the slice everywhere it is
					// used.
					Boolean u = !(ExceptionConverter.FindProtocolErrorKind(s)==null);
					if ((u)&&(!throwsKeyNotFound)) {return null;}

					// Recorded so the finally block can close the trace span with the error before
					// it propagates.
					o = s;
					throw;
				} catch (Exception y) {
					o = y;
					throw;
				} finally {
					q.EndOperation(o,j);
				}
				return j;
			}

			// Cache columns definition and allow for the slices grouping if necessary.
			private void RegisterSlice(ColumnSetNode e,IItemCollection f) {
				// A null slice adds nothing, so the first non-null slice supplies the column
				// definition for all of them.
				if(f == null) {
					return;
				}

				f.AddItem(queryContext);
				if(this.columns == null) {
					this.columns = f.GetAllItems();
					this.InitializeKeyOrdering(e,this.columns);

					// log the grouping only when tracing is active
					IQueryTracer h = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());
					if(!(h is NullTraceWriter)) {
						if(keyColumns != null) {
							TextBuilder j = new TextBuilder();
							for(Int32 o = 0;o < this.columns.Length;o++) {
								if(this.columns[o].SS()) {
									if(j.D() > 0) {
										j.Md("|");
									}
									j.Md(this.columns[o].J());
								}
							}

							h.TraceMarkedText("Sliced result set will be grouped by key value: "+j,LogLevel.Info);
						} else {
							h.TraceMarkedText("Sliced result set will be fully united [unknown key value to group by]",LogLevel.Debug);
						}
					}
				}
			}

			// Predict limit per slice from the first row of the first slice.
			private Boolean PredictLimit(IItemCollection e) {
				// Computed once per executor; a non-positive count from the first slice falls back
				// to the scope setting.
				if(rowLimit==int.MaxValue) {
					Int32 f = KeySliceSource.CountRows(e);
					rowLimit = (f<=0)?(session.GetScope().BW()):f;
				} 
				return true;
			}

			// Read a bunch of rows from a slice into a single row container.
			private Boolean ReadSliceRows(IItemCollection e,ExpressionSet3 f) {
				//next slice row
				while (e.IsReadOnly() && PredictLimit(e)) {
					IItemList h;
					if(keyColumns != null) {
						h = f.BuildRowOrNull(e,keyColumns);
						// Rows with a null key are skipped, so they never reach the merged result
						// when grouping by key.
						if(h == null) {
							//no null key values ever allowed
							continue;
						}
					} else {
						h = f.BuildRow(e);
					}

					this.rows.Add(h);
					if(rows.ra() >= rowLimit) {
						// The driver stays at the head of the list, so the next FillPage carries
						// on from where this page stopped.
						return true; //set complete
					}
				}

				return false; //slice complete
			}

			// Open and setup the drivers for remaining slices.
			private Boolean FillPage(ExpressionSet3 e) {
				// Each call replaces the cached page, so rows from the previous page are no longer
				// reachable through the cursor.
				rows.Clear();
				cursor = -1;
				while (drivers.ra() > 0) {
					IItemCollection f = drivers.LB(0);

					//process all the rows of the slice
					if(ReadSliceRows(f,e)) {
						return true;
					}

					//slice completed
					try {
						// Close failures are ignored so one bad driver cannot stop the remaining
						// slices from being read.
						f.ClearItems();
					} catch(Exception) {
					}
					drivers.RemoveAt(0);
				}

				// Only true when at least one row was buffered; false means every driver is
				// drained.
				return rows.ra() > 0;
			}

			// Fetch slices sequentially.
			private void FetchSequentially() {
				for(Int32 e=0;e<slices.ra();e++) {
					ColumnSetNode f = slices.LB(e);
					IItemCollection h = FetchSlice(f,e);

					if(h != null) {
						RegisterSlice(f,h);
						drivers.Add(h);
					}
				}
			}

			// Fetch slices in parallel threads, one per slice.
			private void FetchInParallel() {
				// Each slice runs on its own thread, so there is no cap on thread count here
				// beyond maxSlices per executor.
				SliceTaskQueue e = new SliceTaskQueue();
				for(Int32 f=0;f<slices.ra();f++) {
					e.StartTask(new SliceTask(f,slices.LB(f),this));
				}

				ResultList<Exception> h = null;
				// All tasks are drained even after a failure, so every started thread is collected
				// before any error is raised.
				while (true) {
					try {
						SliceTask j = e.Dequeue();
						if(j == null) {
							break;
						}

						if(j.GetError()!=null) {
							throw j.GetError();
						}

						IItemCollection o = j.GetResult();
						if(o != null) {
							RegisterSlice(j.GetQuery(),o);
							drivers.Add(o);
						}
					} catch (Exception q) {
						if(h == null) {
							h = new ResultList<Exception>();
						}
						h.Add(q);
					}
				}

				// All failure messages are joined, one per line, into a single error.
				if(h != null) {
					TextBuilder s = new TextBuilder();

					using(RowEnumerator<Exception> z = h.c()) {
						while(z.MoveNext()) {
							Exception q = z.Current;
							String u = q.Message;
							s.Md((u == null)?(q.ToString()):(u)).Md("\n");
						}
					}

					throw ExceptionConverter.WrapRecord(new ErrorRecord(s.ToString()));
				}
			}

			// Open the source queries.
			private void OpenSources(ExpressionSet3 e) {
				// Runs once: skipped while rows are buffered or after the sources were found
				// empty.
				if((rows.ra() > 0)||(exhausted)) {return;}
				
				// prepare ado.net and odbc traces
				Exception f = null;
				IQueryTracer h = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());
				try {
					// there are no rows so far - open driver(s) and read the first one
					h.BeginOperation("Slicing a bunch of queries " + ((asynchronous)?("asynchronously"):("synchronously")));
					// Reuses the driver already opened by InitializeMetadata so the first slice is
					// not queried twice, unless it runs again in the next executor (metadataOnly).
					if(this.firstDriver != null) {
						this.RegisterSlice(slices.LB(0),this.firstDriver);
						if(!this.metadataOnly) {
							drivers.Add(this.firstDriver);
						}
					} else {
						if(asynchronous) {
							try {
								this.model.GetModelRoot().ResetCursor();
								this.FetchInParallel();
							} finally {
								// Set even when a parallel fetch fails, with the slice count of
								// this executor.
								this.model.GetModelRoot().SetAt(slices.ra());
							}
						} else {
							this.FetchSequentially();
						}
					}
				} catch (Exception j) {
					f = j;
					throw;
				} finally {
					h.EndOperation(f,null);
				}

				// Marks the executor empty so later calls do not reopen its sources.
				this.exhausted = !this.FillPage(e);
			}
			#endregion

			#region Engine operations
			/// <summary>
			/// Push a slice query to the data source driver.
			/// </summary>
			/// <param name="e">Slice query.</param>
			/// <returns>Opened driver.</returns>
			private IItemCollection PushSliceQuery(IStateNode e) {
				IQueryTracer f = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());
				f.TraceMarkedText("Pushing slice query to the driver",LogLevel.Verbose);
				f.TracePushedParameters(e);

				IItemCollection h = dataSource.GetItemOptions(e,e.GetWorkspaceState(),this.maxThreads);
				return h;
			}

			/// <summary>
			/// Make the 1st slice ready and return predicted columns definition.
			/// </summary>
			/// <returns>Pedicted columns metadata.</returns>
			public ColumnInfo2[] InitializeMetadata() {
				IQueryTracer e = QueryExecutionModel.GetTracer(this.model.GetModelRoot().GetRoot());
				e.TraceMarkedText("Initializing metadata for the slices",LogLevel.Verbose);

				// Opens slice 0 only; a null result means that slice produced no driver and the
				// caller must treat the metadata as unknown.
				firstDriver = this.FetchSlice(slices.LB(0),0);
				return firstDriver == null ? null : firstDriver.GetAllItems();
				}

			public void MarkMetadataOnly() {
				metadataOnly = true;
			}

			/// <summary>
			/// Link a new slicing engine continuation.
			/// </summary>
			/// <param name="e">Slicing engine to handle the next slice.</param>
			/// <returns>The linked engine.</returns>
			public SlicedQuery.SliceExecutor SetNextBatch(SlicedQuery.SliceExecutor e) {
				next = e;
				return next;
			}

			/// <summary>
			/// Get the next slicing engine.
			/// </summary>
			/// <returns>Next engine or null for the sequence end.</returns>
			public SlicedQuery.SliceExecutor GetNextBatch() {
				return next;;
				}

			/// <summary>
			/// Get total count of slices handled by the engine.
			/// </summary>
			/// <returns>Count of handled slices.</returns>
			public Int32 CountSlices() {
				return slices.ra();
				}

			/// <summary>
			/// Append a new slice to the queue.
			/// </summary>
			/// <param name="e">Slice definition.</param>
			/// <returns><b>true</b> if the slice was added, otherwise result set size limit exceeded.</returns>
			public Boolean AddSliceQuery(ColumnSetNode e) {
				// A non-positive maxSlices removes the limit; otherwise a false return tells the
				// caller to start a new chained executor.
				if((maxSlices<=0) || (slices.ra() < maxSlices)) {
					slices.Add(e);
					return true;
				}

				return false;
					}

			/// <summary>
			/// Reset the rows cursor.
			/// </summary>
			/// <returns><b>true</b>.</returns>
			public Boolean RewindCursor() {
				cursor = -1;
				return true;
			}

			/// <summary>
			/// Read all the remote rows including pretch and caching steps and reset
			/// the rows cursor to the first row.
			/// </summary>
			/// <param name="e">Advisory Transaction object.</param>
			/// <returns><b>true</b>.</returns>
			public Boolean ExecuteAndRewind(ExpressionSet3 e) {
				this.OpenSources(e);
				cursor = -1;
				return true;
				}

			/// <summary>
			/// Advance the row cursor to next position.
			/// </summary>
			/// <param name="e">Advisory Transaction object.</param>
			/// <returns><b>true</b> if cursor is ready to read the current row.</returns>
			public Boolean MoveNextResult(ExpressionSet3 e) {
				Int32 f = this.cursor+1;
				if(f < rows.ra()) {
					// current cached row data page is open - just advance the cursor
					cursor = f;
					return true;
				}

				// next cached row data page is requred
				return this.FillPage(e) && this.MoveNextResult(e);
			}

			/// <summary>
			/// Close the engine drivers and empty the row cache.
			/// </summary>
			public void DisposeBatches() {
				using(RowEnumerator<IItemCollection> h = drivers.c()) {
					while(h.MoveNext()) {
						IItemCollection e = h.Current;
						try {
							if(e != null) {
								e.ClearItems();
							}
						} catch(Exception) {}
					}
				}

				try {
					if(firstDriver != null) {
						firstDriver.ClearItems();
					}
				} catch(Exception) {}
				firstDriver = null;
				drivers.Clear();
				exhausted = false;
				rows.Clear();
				}

			/// <summary>
			/// Inform the driver of properties to be assigned to slicing queries
			/// to properly read batches of remote rows.
			/// </summary>
			/// <param name="e">Query properties.</param>
			public void AssignContext(IMessageSink e) {
				queryContext = e;
			}

			/// <summary>
			/// Get the column value for the most recently read row.
			/// </summary>
			/// <param name="e">Column ordinal.</param>
			/// <returns>Column value or <b>null</b> if no current row is available.</returns>
			public object GetCellValue(Int32 e) {
				// Only the upper bound is checked; the cursor must have been advanced from -1 by
				// MoveNextResult before this is called.
				return (cursor < rows.ra())?((rows.LB(cursor)).GetItemAt(e)).GetHeldObject():null;
			}

			/// <summary>
			/// Works the same as GetCellValue().
			/// </summary>
			/// <param name="e">Column ordinal.</param>
			/// <param name="f">Unused.</param>
			/// <returns>Column value for the most recently read row.</returns>
			public object GetCell(Int32 e,Int32 f) {
				object h = this.GetCellValue(e);
				return h;
			}

			/// <summary>
			/// Get read rows count.
			/// </summary>
			/// <returns>Read rows count.</returns>
			public Int32 CountResults() {
				Int32 e = rows.ra();
				return e;
			}

			/// <summary>
			/// Return next slicing engine down the continuation chain.
			/// </summary>
			/// <returns>Next slicing engine.</returns>
			public SlicedQuery.SliceExecutor TakeNextBatch() {
				// Carries the first executor's key grouping and columns forward, so the next
				// executor skips its own detection and logs nothing.
				if(next != null) {
					next.keyColumns = keyColumns;
					next.columns = columns;
				}
				return next;
			}
			#endregion
			}

		#endregion

		/// <summary>
		/// Builds the chain: each executor takes up to l slices, then a new one is linked. With k
		/// set, slice metadata is read from the first executor that yields a driver.
		/// </summary>
		public SlicedQuery(ResultList<ColumnSetNode> d,DataSourceProxy e,IJsonSession f,Int32 g,IWorkspaceModel h,Boolean i,ExpressionSet3 j,Boolean k,Int32 l) {
			this.transaction = j;
			first = null;

			IQueryOptions m = h.GetModelRoot().GetStack();
			Boolean o = m.m();
			Int32 p = 0;
			// While reading metadata with the scope flag set, the first executor is limited to 2
			// threads; later ones use g.
			Int32 q = (k && o) ?2:g;

			// Split larger result sets into a bunch of smaller pieces to prevent
			// client machine resource consumption.
			SlicedQuery.SliceExecutor r = new SlicedQuery.SliceExecutor(e,f,q,h,p,i,true,l);
			SlicedQuery.SliceExecutor s = r;
			for(Int32 u=0;u < d.ra();u++) {
				ColumnSetNode y = d.LB(u);
				// Once first is set, it takes no more slices, so the next slice starts a new
				// executor.
				if(r != first && r.AddSliceQuery(y)) {
					if(first == null) {
						if(k) {
							//1st slice only is read here
							columns = r.InitializeMetadata();
							
							if(columns != null) {
								first = r;

								q = g;
								if(o) {
									// continue with the last slice; its rows come from the next executor
									r.MarkMetadataOnly();
									u--;
								}
							} else {
								// No driver came back, so the next executor takes over with
								// pageOffset advanced by the slices already counted, keeping trace
								// numbering continuous.
								p += r.CountSlices();
								r = new SlicedQuery.SliceExecutor(e,f,q,h,p,i,true,l);
								s = r;
							}
						}
					}
				} else {
					p += r.CountSlices();
					r = r.SetNextBatch(new SlicedQuery.SliceExecutor(e,f,q,h,p,i,false,l));

					// add last slice
					r.AddSliceQuery(y);
				}
			}

			// Without metadata reading, the chain head is the first executor; with it, first stays
			// null when no slice produced columns.
			if(first==null && (!k)) {
				first = s;
			} 
			}

		#region IExecutableStatement
		/// <summary>
		/// Always <b>false</b>.
		/// </summary>
		public Boolean IsEmpty() {
			Boolean d = false;
			return d;
			}

		/// <summary>
		/// Advance to the next row, moving on to the next slicing engine when needed.
		/// </summary>
		/// <returns><b>true</b> if a row is available.</returns>
		public Boolean IsReadOnly() {
			// Moves through the chain until one executor yields a row; an executor that runs out
			// is disposed by AdvanceBatch.
			while (current!=null) {
				if(current.MoveNextResult(transaction)) {
					return true;
				}

				if((AdvanceBatch())&&(IsReadOnly())) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Position the cursor.
		/// </summary>
		/// <param name="d">-1 opens the first non-empty batch, -2 rewinds the current batch.</param>
		/// <returns><b>true</b> if the cursor was positioned.</returns>
		public Boolean ContainsIndex(Int32 d) {
			// -1 opens executors in turn until one has buffered rows.
			if(d==-1) {
				if(this.PositionFirstBatch()) {
					do {
						if(current != null && current.CountResults() > 0) {
							return true;
						}
					} while (this.AdvanceBatch());
				}
			} else if(d == -2) {
				if(current!=null) {
					return current.RewindCursor();
				}
			}

			return false;
		}

		/// <summary>
		/// Close the driver and leave it ready to execute queries once again.
		/// </summary>
		public void ClearItems() {
			SliceExecutor e = first;
			while (e != null) {
				e.DisposeBatches();
				e = e.GetNextBatch();
			}
			}

		/// <summary>
		/// Get the columns definition used for all result sets.
		/// </summary>
		/// <returns>Columns definition.</returns>
		public ColumnInfo2[] GetAllItems() {
			return columns;
			}

		/// <summary>
		/// Get a data value from the current result set (the same for all result sets).
		/// </summary>
		/// <param name="d">0-based column index.</param>
		/// <returns>Column value or <b>null</b> if not current row is standing by.</returns>
		public Object GetItemAt(Int32 d) {
			// Throws if no executor is current; callers must position the cursor first.
			return current.GetCellValue(d);
			}

		/// <summary>
		/// Same as GetItemAt().
		/// </summary>
		/// <param name="d">Column index.</param>
		/// <param name="e">Unused.</param>
		/// <returns>Column value or <b>null</b> if not current row is standing by.</returns>
		public object GetItemPair(Int32 d,Int32 e) {
			object g = current.GetCell(d,e);
			return g;
			}

		/// <summary>
		/// Get the columns count.
		/// </summary>
		/// <returns>Columns count.</returns>
		public Int32 GetItemCount() {
			return columns==null?(0):(columns.Length);
			}

		/// <summary>
		/// Get rows count for the current resul set.
		/// </summary>
		/// <returns>0 if no current result set is open, otherwise the cached rows count.</returns>
		public Int32 GetItemCapacity() {
			return current == null?0:current.CountResults();
			}

		/// <summary>
		/// Set the query properties for all queries needed to serve the request.
		/// </summary>
		/// <param name="d">Query properties.</param>
		public void AddItem(IMessageSink d) {
			SliceExecutor e = first;
			while (e != null) {
				e.AssignContext(d);
				e = e.GetNextBatch();
			}
			}
		#endregion

		#region Local support
		// Initialize the 1st result set.
		public Boolean PositionFirstBatch() {
			current = first;
			return (first!=null) && first.ExecuteAndRewind(this.transaction); 
			}

		// Open the next result set if available.
		public Boolean AdvanceBatch() {
			// Dispose before moving on, so only one executor's drivers are open at a time.
			if(current!=null) {
				current.DisposeBatches();
				current = current.TakeNextBatch();
			}
			return (current!=null) && current.ExecuteAndRewind(transaction); 
			}
		#endregion

		#region Data members
		/// <summary>
		/// A bunch of query slicing drivers chained together.
		/// </summary>
		private SlicedQuery.SliceExecutor first;

		// Current slicing engine.
		private SlicedQuery.SliceExecutor current=null;

		// Columns definition.
		private ColumnInfo2[] columns = null;

			// Advisory transaction.
		private ExpressionSet3 transaction;
		#endregion
		}
	}
