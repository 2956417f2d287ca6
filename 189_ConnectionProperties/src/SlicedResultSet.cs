/*
 * Runs a list of slice commands and presents their rows as one forward-only result set. The
 * commands are split into a linked chain of SliceGroup objects, each holding up to its query cap.
 * The outer class walks that chain. A started group executes its commands, either on parallel
 * threads or one after another, and buffers their rows through the shared RowSet. Rows are
 * deduplicated by a detected key mask or all taken. Moving to the next group closes the current
 * one and hands over its key mask and columns, and reads use the current group's buffer at its
 * cursor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;


namespace ConnectionProperties {
	// slicing cell iterator
	internal sealed class SlicedResultSet: QueryResult {

		public static bool UseInlineExecution = false;          // execute slices through the context factory instead of the driver  [false by default]
		public static int PulseIntervalMs = 1000;               // wait interval for slice results  (in milliseconds)  [1000 by default]

		private sealed class SliceGroup {                       // slice cell iterator set

			private sealed class SliceTask {                   // execution thread container

				// constructor
				public SliceTask(int index, NativeCommand command, SlicedResultSet.SliceGroup owner) { this.index = index; this.command = command; this.owner = owner; } 


				// thread main method
				public void Execute() {

					try {
						result = owner.ExecuteSlice( command, index );
					}
					catch ( System.Exception ex) { 
						error = ex; 
					}

					// Runs after either outcome, so every started task is queued once and the
					// pending count can reach zero.
					queue.Enqueue( this );
				}


				// get execution exception
				public System.Exception GetError() { 
					System.Exception value = error; 
					return value;
				}


				// get statement
				public NativeCommand GetQuery() { 
					 NativeCommand value = command; 
					return value; 
				}


				// get result cell iterator
				public QueryResult GetResult() { 
					QueryResult value = result; 
					return value; 
				}


				// set container
				public void AttachQueue(SlicedResultSet.SliceGroup.WorkQueue queue) { this.queue = queue; }


				private int index;
				private NativeCommand command;
				private SlicedResultSet.SliceGroup owner;
				private SlicedResultSet.SliceGroup.WorkQueue queue;

				private QueryResult result = null;
				private System.Exception error = null;

			}


			private sealed class WorkQueue {                         // execution thread pool

				private object sync = new object();
				private int pending = 0;
				private System.Collections.Generic.Queue <SlicedResultSet.SliceGroup.SliceTask> completed = new System.Collections.Generic.Queue <SlicedResultSet.SliceGroup.SliceTask>();

				// constructor
				public WorkQueue() { }

				/// <summary>
				/// The timeout is intervals times PulseIntervalMs, so Dequeue re-checks its queue
				/// at least once per interval even without a pulse.
				/// </summary>
				private static void WaitForSignal( object monitor, int intervals ) { int timeout = intervals * SlicedResultSet.PulseIntervalMs;  System.Threading.Monitor.Wait( monitor, timeout ); }
				private static void Signal( object monitor ) { System.Threading.Monitor.Pulse( monitor ); }


				// start the execution thread of a slice query
				public void StartTask( SlicedResultSet.SliceGroup.SliceTask task ) {
					task.AttachQueue( this );

					System.Threading.Thread thread = new System.Threading.Thread( task.Execute );

					lock ( sync ) {
						// Counted before the thread starts, and Dequeue uses this count to know
						// how many results are still owed.
						pending++;
					}

					thread.Start();
				}


				// get query execution result
				public SlicedResultSet.SliceGroup.SliceTask Dequeue() {
					
					lock ( sync ) {
						// Returns null once every started task has been handed out, which ends the
						// caller's collection loop.
						if ( pending <= 0 )
							return null;

						try {
							// Monitor.Wait releases the lock so that Enqueue can add a result, and
							// the loop re-checks after timeouts or early wakeups.
							while ( completed.Count == 0 )
								WaitForSignal( sync, 1 );

							return completed.Dequeue();
						}
						finally {
							// Runs in finally, so each returned task lowers the owed count by one.
							pending--;
						}
					}
				}


				// notify the queue new query execution result appears
				public void Enqueue( SlicedResultSet.SliceGroup.SliceTask task ) {

					lock ( sync ) {
						completed.Enqueue( task );
						Signal( sync );
					}
				}

			}


			// constructor
			public SliceGroup( ITokenReader tokenReader, IContextFactory contextFactory, int fetchSize, IDocumentSession session, int offset, bool directExecution, bool detectKeys ) 
			{ 
				this.contextFactory = contextFactory; 
				this.tokenReader = tokenReader;
				this.fetchSize = fetchSize; 
				this.session = session;
				this.directExecution = directExecution;
				this.detectKeys = detectKeys;
				this.offset = offset;

				ExecutionSettings settings = this.contextFactory.gT();
				// Without execution settings the group stays sequential and keeps the default cap
				// of 10 queries.
				if ( settings != null ) {
					parallel = settings.IsCached();
					maxQueries = settings.GetPriority();
				}

				// When this option is false, a slice that fails with key-not-found is skipped
				// instead of failing the whole set.
				throwsKeyNotFound = this.contextFactory.gU().JZ("ThrowsKeyNotFound", false);

				next = null;
			}


			// slice query execution
			private QueryResult ExecuteSlice( NativeCommand command, int index ) {

				IPathContext context = contextFactory.Jb( session.df().UW(), new ResultMetadata((CommandContext)command), null, session.df().UU() );

				QueryResult result = null;
				System.Exception error = null;

				IErrorSink sink = ApplyArguments.X( context );

				try {
					// Slice numbers continue across groups: the third slice of a group with offset
					// 10 is logged as 12.
					sink.qK( context, "Slice execution", index + offset );

					if (directExecution)
						result = contextFactory.YL( context, context.sI(), fetchSize );
					else
						result = SlicedResultSet.UseInlineExecution ? contextFactory.qq(context, fetchSize, false) : PushToDriver(context);
				}
				catch ( ProviderException ex ) {
					// A provider error caused by KeyNotFoundException yields a null result when
					// the option is off, and callers drop null results.
					bool keyNotFound = StringUtil2.Qi( ex, typeof(KeyNotFoundException) );
					if (keyNotFound && !throwsKeyNotFound)
						return null;

					error = ex;  throw;
				}
				catch ( System.Exception ex ) {
					error = ex;  throw;
				}
				finally {
					// Reports the outcome to the sink whether the call succeeded, failed, or
					// returned null.
					sink.IZ( error, result );
				}

				return result;
			}


			// detects the key columns to group the sliced results by
			private void DetectKeyColumns( NativeCommand command, ColumnInfo[] columnInfos ) {
				// Detection runs once per group because detectKeys is cleared at the end; later
				// groups are created with it false and receive the mask through
				// ShareStateWithNext.
				if ( !detectKeys )
					return;

				// Marks key columns with 1: for columns a, b and c where only a is a key, the mask
				// is {1,0,0}.
				keyMask = new int[columnInfos.Length];

				int keyCount = 0;
				for ( int index = 0;  index < columnInfos.Length;  index++ ) {
					if ( columnInfos[index].Uv() ) {
						keyMask[index] = 1;
						keyCount++;
					}
				}

				if (keyCount > 0)
				{	int tableKeyCount = 0;

					BaseConnection connection = contextFactory.gU();
					// Follows node.F().y() while QD() holds, and the first node where QD() is
					// false is the only one whose key columns are counted; the walk stops there.
					for ( FilterBuilder node = command.WI();  node != null;  node = node.QD() ? node.F().y() : null ) {
						if ( !node.QD() ) {
							ColumnInfo[] tableColumns = connection.JI( node.N(), node.Q(), node.m() );
							foreach ( ColumnInfo column in tableColumns )
								if ( column.Uv() )
									tableKeyCount++;
						}
					}

					// Grouping needs every key column of that table in the output; one selected
					// key out of two table keys clears the mask, and then rows are united without
					// deduplication.
					if (keyCount != tableKeyCount) 
						keyMask = null;		// we pretend to not group by keys (if this is not a full set of keys)
				}
				else
					keyMask = null;

				detectKeys = false;
			}


			// log slice execution result set information
			private void RegisterResult( NativeCommand command, QueryResult result ) {

				if ( result == null )
					return;

				// Uses the writer last passed to BindTo, which is null if none was bound yet.
				result.BindParameters( writer );

				// Only the first registered result sets the columns and triggers key detection,
				// and later results reuse that layout.
				if ( columns == null ) {
					columns = result.GetColumns();
					DetectKeyColumns( command, columns );

					IErrorSink sink = ApplyArguments.X( session.df().UW() );
					// The key-list log is skipped when the sink is a UzA.
					if ( (sink as UzA) == null )
						if ( keyMask != null ) {
							SqlBuilder keys = new SqlBuilder();
							for ( int index = 0;  index < columns.Length;  index++ )
								if ( columns[index].Uv() ) {
									if ( keys.k() > 0 )
										keys.Av("|");

									keys.Av( columns[index].l() );  
								}

							sink.LO( "Sliced result set will be grouped by key value: " + keys, (UzH)0 );
						}
						else
							sink.LO( "Sliced result set will be fully united [unknown key value to group by]", (UzH)2 );
				}
			}


			// determine the buffer size limit
			private bool EnsureBufferLimit( QueryResult source ) {
				
				if (bufferLimit == int.MaxValue) {

					// The limit is set from the first source checked, with a fallback to
					// ExecutionSettings.DefaultTimeout when UKO.F returns 0 or less. The method
					// always returns true, so in FillBuffer's loop condition it only sets the
					// limit.
					int limit = UKO.F ( source );
					bufferLimit = ( limit > 0 ) ? limit : ExecutionSettings.DefaultTimeout;
				}

				return true;
			}


			// buffer the rows of a result set
			private bool FillBuffer( QueryResult source, RowSet rowSet ) {

				while ( source.AdvanceWithinSlices() && EnsureBufferLimit( source ) ) {
					IRowValue row;

					// A null from CreateRowIfNew means the row is skipped; it is neither buffered
					// nor counted toward the limit.
					if ( keyMask != null ) {
						row = rowSet.CreateRowIfNew( source, keyMask );
						if ( row == null )
							continue;
					}
					else
						row = rowSet.CreateRow( source );

					rows.Add( row );

					// Returns true with the source still open when the buffer is full, so the next
					// RefillBuffer resumes from the same result.
					if ( rows.fs() >= bufferLimit )
						return true;
				}

				return false;
			}


			// retrieve accumulated cached data
			private bool RefillBuffer( RowSet rowSet ) {
				// Discards the previous buffer and rewinds the cursor; results are drained front
				// to back, and each exhausted one is closed and removed.
				rows.Clear();

				for ( position = -1;  results.fs() > 0;  ) {
					QueryResult result = results.Kf( 0 );
					if ( FillBuffer(result, rowSet) )
						return true;

					try {
						// Close errors are ignored so one bad result does not stop the rest from
						// buffering.
						result.CloseAll();
					}
					catch ( System.Exception ) {}

					results.RemoveAt(0);
				}

				return ( rows.fs() > 0 );
			}


			// (sequential mode) run the requests synchronously && slice it into cached chunks
			private void ExecuteSequential() {

				for ( int index = 0;  index < queries.fs();  index++ ) {
					NativeCommand command = queries.Kf( index );
					// Slices run one at a time on this thread, and null results from skipped
					// key-not-found slices are not kept.
					QueryResult result = ExecuteSlice( command, index );
					if ( result != null ) {
						RegisterResult( command, result );
						results.Add( result );
					}
				}
			}


			// (parallel mode) run the requests in parallel && slice it into cached chunks
			private void ExecuteParallel() {

				WorkQueue queue = new WorkQueue();
				
				// One thread per query, and all threads are started before any result is
				// collected.
				for ( int index = 0;  index < queries.fs();  index++ )
					queue.StartTask( new SliceTask( index, queries.Kf( index ), this ) );

				ElementList<System.Exception> errors = null;
				for ( ;; ) {
					try {
						SliceTask task = queue.Dequeue();
						if ( task == null )
							break;

						// Failures are collected instead of thrown at once, so the loop keeps
						// dequeuing until every thread has reported.
						if ( task.GetError() != null )
							throw task.GetError();

						QueryResult result = task.GetResult();
						if ( result != null ) {			
							RegisterResult( task.GetQuery(), result );
							results.Add( result );
						}
					}
					catch ( System.Exception ex ) { 
						if ( errors == null ) 
							errors = new ElementList< System.Exception >();

						errors.Add(ex);
					}
				}

				// After all tasks finish, every error message is joined into one exception with
				// one message per line.
				if ( errors != null ) {
					SqlBuilder message = new SqlBuilder();
					foreach ( var error in errors ) {
						string text = error.Message;
						message.Av( (text != null ? text : error.ToString()) ).Av("\n");
					}

					throw new System.Exception(message.ToString());
				}
			}


			// repack initially sliced results into uniform chunks
			private void PrepareSlices( RowSet rowSet ) {

				// Does nothing while rows remain buffered or after the group has run dry.
				if ( rows.fs() > 0 || exhausted )
					return;

				System.Exception error = null;

				IErrorSink sink = ApplyArguments.X( session.df().UW() );
				try {
					sink.dR( "Slicing a bunch of queries " + (parallel ? "asynchronously" : "synchronously") );

					// With metadata initialization the first group holds just one query, already
					// run by InitializeMetadata, so that result is registered instead of executing
					// the query again.
					if ( firstResult != null ) {
						RegisterResult( queries.Kf(0), firstResult );
						results.Add( firstResult );
						firstResult = null;
					}
					else {
						if ( parallel ) ExecuteParallel();	//  execute threaded..
						else ExecuteSequential();		//  execute in-line..
					}
				}
				catch ( System.Exception ex ) {
					error = ex;  throw;
				}
				finally {
					sink.IZ( error, null );
				}

				// exhausted is set when nothing was buffered, which stops later PrepareSlices
				// calls until CloseSlices clears it.
				exhausted = !RefillBuffer( rowSet );
			}


			// execute slice single query
			private QueryResult PushToDriver( IPathContext context ) {
				IErrorSink sink = ApplyArguments.X( session.df().UW() );
				sink.LO( "Pushing slice query to the driver", (UzH)1 );

				sink.dZ( context );
				QueryResult result = tokenReader.GetTokenRange( context, context.sI(), fetchSize );

				return result;
				
			}


			// execute the first slice query and retrieve its column titles
			public ColumnInfo[] InitializeMetadata() {

				IErrorSink sink = ApplyArguments.X( session.df().UW() );
				sink.LO( "Initializing metadata for the slices", (UzH)1 );

				// Stored so that PrepareSlices reuses it; a null result makes the constructor drop
				// this group and start a new one at the next offset.
				firstResult = ExecuteSlice( queries.Kf(0), 0 );
				return ( firstResult == null ) ? null : firstResult.GetColumns();
			}


			// link to the next cell iterator
			public SlicedResultSet.SliceGroup SetNext( SlicedResultSet.SliceGroup group ) { 
				next = group;  
				SlicedResultSet.SliceGroup result = next;
				return result;
			}


			// get next slice set
			public SlicedResultSet.SliceGroup GetNext() { 
				SlicedResultSet.SliceGroup result = next;
				return result; 
			}


			// get the number of slice queries
			public int SliceCount() { 
				int count = queries.fs();
				return count; 
			}


			// add a new slice
			public bool AddSliceQuery( NativeCommand command ) {

				// A cap of 0 or less means no limit; otherwise a false return makes the
				// constructor start a new group.
				if (maxQueries <= 0 || queries.fs() < maxQueries) {
					queries.Add( command );
					return true;
				}

				return false;
			}


			// reset the row cursor
			public bool ResetCursor() { 
				position = -1;  
				bool result = true;
				return result; 
			}


			// run the slices and reset the row cursor
			public bool StartSlicing( RowSet rowSet ) {
				PrepareSlices( rowSet );
				position = -1;
				bool result = true;
				return result;
			}

	
			// scroll to the next row
			public bool NextResult( RowSet rowSet ) {

				int nextPosition = position + 1;
				if ( nextPosition < rows.fs() ) {
					position++;
					return true;
				}

				// RefillBuffer loads the next batch and resets position to -1, so the recursive
				// call lands on its first row; recursion stops when no rows remain.
				return RefillBuffer( rowSet ) && NextResult( rowSet );
			}


			// slicing buffer dispose
			public void CloseSlices() {

				// Each close is attempted separately, so one failure does not keep the others
				// open.
				foreach ( var result in results )
					try {
						if ( result != null )
							result.CloseAll();
					}
					catch ( System.Exception ) {}

				try {
					if ( firstResult != null )
						firstResult.CloseAll();
				}
				catch ( System.Exception ) {}
				firstResult = null;
				results.Clear();
				exhausted = false;
				rows.Clear();
			}


			// slice cell iterator binding
			public void BindTo( IPathWriter writer ) { this.writer = writer; }

			// return column data by index
			public object GetSliceValue( int index ) {
				// Returns null when the cursor is past the end of the buffer.
				object value = ( position < rows.fs() ) ? rows.Kf( position ).Kf(index).Value() : null;
				return value; 
			}

			// return column data by index
			public object GetValueAt( int index, int option ) { 
				object value = GetSliceValue(index);  
				return value; 
			}

			// number of buffered rows
			public int ResultCount() { 
				int count = rows.fs(); 
				return count; 
			}


			// link to sequential iterator
			public SlicedResultSet.SliceGroup ShareStateWithNext() { 
				// The next group was created with key detection off, so it inherits this group's
				// mask and columns here.
				if (next != null) {		// propagate the keys..
					next.keyMask = keyMask;
					next.columns = columns;
				}

				SlicedResultSet.SliceGroup result = next; 
				return result;
			}


			private QueryResult firstResult;
			private IContextFactory contextFactory;
			private ITokenReader tokenReader;
			private int fetchSize;
			private IDocumentSession session;
			private ColumnInfo[] columns;
			private SlicedResultSet.SliceGroup next;
			private IPathWriter writer;
			private bool directExecution;
			private bool throwsKeyNotFound;
			private bool parallel;
			private int offset;

			private ElementList<NativeCommand> queries = new ElementList<NativeCommand>();
			private ElementList<IRowValue> rows = new ElementList<IRowValue>();
			private ElementList<QueryResult> results = new ElementList<QueryResult>();

			private bool exhausted = false;
			private int[] keyMask = null;
			private bool detectKeys = false;
			private int position = -1;
			private int bufferLimit = int.MaxValue;			// maximum number of buffered rows
			private int maxQueries = 10;				// maximum number of slice queries
		}



		// constructor
		// wraps slice handles with an iterator interface
		public SlicedResultSet( ElementList<NativeCommand> commands, ITokenReader tokenReader, IContextFactory contextFactory, int fetchSize, IDocumentSession session, bool directExecution, RowSet rowSet, bool initializeMetadata ) 
		{
			this.rowSet = rowSet;
			first = null;

			int offset = 0;
			// Only this initial group detects keys, and groups appended later are built with
			// detection off.
			SliceGroup group = new SliceGroup( tokenReader, contextFactory, fetchSize, session, offset, directExecution, true );
			// Each command goes into the current group until that group is full or, in metadata
			// mode, until the first group is fixed; after that a new group is linked behind it.
			foreach ( NativeCommand command in commands )
				if ( group != first && group.AddSliceQuery(command) ) {
					if ( first != null )  
						continue;

					// In metadata mode the first query runs now; if it yields no columns, that
					// group is dropped without being linked, and the next command starts a fresh
					// group.
					if ( initializeMetadata ) {
						columns = group.InitializeMetadata();
						if ( columns != null ) {
							first = group;
							continue;
						}

						offset += group.SliceCount();
						group = new SliceGroup( tokenReader, contextFactory, fetchSize, session, offset, directExecution, true );
						continue;
					}

					first = group;
				}
				else {
					// The offset counts commands placed in earlier groups, so full groups of 10
					// get offsets 0, 10 and 20; SetNext returns the new group, which becomes the
					// one being filled.
					offset += group.SliceCount();
					group = group.SetNext( new SliceGroup( tokenReader, contextFactory, fetchSize, session, offset, directExecution, false ) );
					group.AddSliceQuery(command);
				}
		}


		public bool IsBuffered() {
			bool result = false;
			return result;
		}


		// move to next row, fetch next chunk if necessary
		public bool AdvanceWithinSlices() {

			// When a group's buffer ends, MoveToNextSlice closes it and starts the next group; the
			// loop ends once current becomes null.
			while ( current != null ) {

				if ( current.NextResult(rowSet) )
					return true;

				if ( MoveToNextSlice() && AdvanceWithinSlices() )
					return true;
			}

			return false;
		}

		// absolute cursor position move
		public bool TryFetch( int position ) {

			if ( position == -1 ) {

				// Position -1 restarts from the first group and skips past groups that buffered no
				// rows, closing them on the way.
				if ( !MoveToFirstSlice() )
					return false;

				do {
					if ( current != null && current.ResultCount() > 0)
						return true;
				} while ( MoveToNextSlice() );

				return false;
			}
			else if ( position == -2 ) {
				if (current != null)
					return current.ResetCursor();
			}

			return false;
		}


		// release cell iterator && cached data
		public void CloseAll() {
			// Closes every group in the chain, not just the current one.
			SliceGroup group = first;
			while ( group != null ) {
				group.CloseSlices();
				group = group.GetNext();
			}
		}


		// get column headers
		public ColumnInfo[] GetColumns() { 
			ColumnInfo[] result = columns;
			return result; 
		}


		// fetch cell value
		public object GetValue( int index ) { 
			object value = current.GetSliceValue( index );  
			return value; 
		}

		// fetch cell value
		public object GetValueAt( int index, int option ) { 
			object value = current.GetValueAt( index, option );  
			return value; 
		}


		// column count
		public int GetColumnCount() {
			int count = ( columns == null ) ? 0 : columns.Length;
			return count;
		}


		// number of buffered rows in the current slice
		public int GetRowCount() {
			int count = ( current == null ) ? 0 : current.ResultCount();
			return count; 
		}


		// bind the output writer to all slices
		public void BindParameters( IPathWriter writer ) { 
			SliceGroup group = first;
			while ( group != null ) {
				group.BindTo(writer);
				group = group.GetNext();
			}
		}


		// move to the first slice set and run it
		public bool MoveToFirstSlice() {
			current = first;
			// StartSlicing runs the group's queries and fills its first buffer.
			bool result = ( first != null && first.StartSlicing(rowSet) );
			return result;
		}

		// release the current slice set, move to the next one and run it
		public bool MoveToNextSlice() {
			if ( current != null ) {
				// Closing releases the finished group's results; its key mask and columns carry
				// over to the next group.
				current.CloseSlices();  
				current = current.ShareStateWithNext();
			}

			bool result = ( current != null && current.StartSlicing(rowSet) );
			return result;
		}

		
		private SliceGroup first;
		private SliceGroup current;
		private ColumnInfo[] columns;
		private RowSet rowSet;
	}

}
