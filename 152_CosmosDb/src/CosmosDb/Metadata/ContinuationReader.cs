/*
 * Runs a document query through PagedQueryRunner with itself as the paging context. It switches to
 * range-based multi-threaded paging when the query aggregates or has a nested select. Execute
 * first decides whether the query is parallel and, if so, loads the per-collection
 * continuation-token lists, either from the state store cache or from one list-ranges request. It
 * then runs the paged query and folds any results buffered by TryAddResult into one aggregate row.
 * The runner calls back into GetNextContinuationToken, SetContinuation and TryAddResult, each of
 * which ends up taking syncRoot around the shared token and result collections.
 */
using System;
using System.Collections.Generic;

namespace CosmosDb.Metadata {
	
    internal class ContinuationReader : DocumentDbBase, IAuthStep, PagingContext {
        /// <summary>
        /// Guards pendingResults, continuationTokens and aggregateRow between the runner's
        /// callbacks and the final fold in Execute.
        /// </summary>
        private readonly object syncRoot = new object();
		/// <summary>
		/// Accumulates across every buffered result of one Execute call and is then written out as
		/// a single row.
		/// </summary>
		private Dictionary<ColumnKey, string> aggregateRow = new Dictionary<ColumnKey, string>();
        private int threadCount = 1;
		private bool isMultiThreaded = false;
		/// <summary>
		/// Filled by TryAddResult only when aggregates are computed without a nested select, and
		/// replaced with an empty list at the end of each Execute.
		/// </summary>
		private ValueList<ConnectionProperties> pendingResults = new ValueList<ConnectionProperties>(); 
		/// <summary>
		/// Keyed by the collection link. It may be the very dictionary held by the state store's
		/// RangeCacheState, because LoadRanges adopts that object directly instead of copying it.
		/// </summary>
		private Dictionary<string, ValueList<string>> continuationTokens = new Dictionary<string, ValueList<string>>();
        private SqlRequestBuilder queryBuilder;
		public void Execute(RequestContext _connection) {
			InitializeFromContext (_connection);
			IStateStore _stateStore = (IStateStore)_connection.rN ("statestore");
			this.threadCount = ConnectionStringUtil.jP  (RequestHeaders.rw ("MultiThreadCount"), 5);
			this.isMultiThreaded = IsParallelQuery ();
			
			if(this.isMultiThreaded) {
				LoadRanges (_stateStore);
				if( _connection.rN ("sharedkeyindex") == null) {
					_connection.Xv ("sharedkeyindex", new KeyIndex ());
					_connection.Xv ("sharedkeyxpaths", new Dictionary<string, int> ());
				}
			}
			// Because each Execute ends by resetting pendingResults, the runner normally starts
			// here. A list that is not empty means results are already buffered, and only the fold
			// below runs.
			if(pendingResults.u() == 0) {
				new PagedQueryRunner().Execute (_connection, this);
			}
			bool _lockTaken = false;
			try {
				System.Threading.Monitor.Enter (syncRoot, ref _lockTaken);
				if(pendingResults.u() > 0) {
					
					ResultReader.ResolveHttpMethod ();
					foreach(ConnectionProperties errors in pendingResults) {
						FillRowFromRequest (this.aggregateRow, errors);
					}
					WriteColumnAttributes(_connection, this.aggregateRow);
				}
				// Replaced inside the lock, so a later Execute starts with no buffered results.
				pendingResults = new ValueList<ConnectionProperties>();
			} finally {
				if (_lockTaken) { System.Threading.Monitor.Exit(syncRoot); }
			}
        }
        
		/// <summary>
		/// Prefers a RangeCacheState already in the state store under ranges. Otherwise, and only
		/// when no tokens exist yet for this collection link, it sends one list-ranges request
		/// flagged through onMultiThread and listRangesCall.
		/// </summary>
		private void LoadRanges (IStateStore _stateStore) {
			bool _lockTaken = false;
			try {
				System.Threading.Monitor.Enter (syncRoot, ref _lockTaken);
				string _baseCollectionLink = ConnectionHelper.ip(RequestContext, RDN.i ());
				RangeCacheState _ranges = (RangeCacheState) _stateStore.XF("ranges");
				if(_ranges != null ) {
					this.continuationTokens = _ranges.GetRanges();
				} else if (!this.continuationTokens.ContainsKey (_baseCollectionLink)) {
					RequestHeaders.UN("onMultiThread", "true");
					RequestHeaders.UN("listRangesCall", "true");
					DocumentQueryReader ranger = new DocumentQueryReader();
					ConnectionProperties[] ranges = RequestContext.Xw (ranger, RequestHeaders);
					SetColumnNameKey (ranger.QueryBuilder.q());
					// Only a single-row answer is cached. With any other row count nothing is
					// stored, so the next Execute repeats the request.
					if(ranges.Length == 1) {
						this.continuationTokens.s (_baseCollectionLink, ConnectionStringUtil.PF (ConnectionStringUtil.ww (ranges[0].rw("ranges"), ",")));
						_ranges = new RangeCacheState ();
						_ranges.SetRanges (this.continuationTokens);
						
						// Storing the RangeCacheState lets later executions on the same state
						// store skip the list-ranges call.
						_stateStore.dF ("ranges", _ranges);
					}
				}
			} finally {
				if (_lockTaken) { System.Threading.Monitor.Exit(syncRoot); }
			}
		}
		
		/// <summary>
		/// Also creates queryBuilder as a side effect, and TryAddResult relies on it, so this must
		/// run before the paged query starts, as Execute ensures. Without a Query it returns false
		/// and leaves queryBuilder unset.
		/// </summary>
		private bool IsParallelQuery () { 
			if (Query != null)  {
                QueryContext _dokument = Query.f();
				SchemaCatalog _routingInfo = ConnectionHelper.c ((ConnectionSettings)Connection, _dokument.CM().m(), _dokument.CM().i(), GetResourceName(_dokument.H ()));
                queryBuilder = new SqlRequestBuilder(Query.f(), OperationKind.Select, _routingInfo);
				queryBuilder.ResolveHttpMethod ();
				return queryBuilder.IsAggregateQuery() || queryBuilder.HasNestedSelect();
            } else {
				return false;
			}
		}
		
		/// <summary>
		/// Names without a dot are returned unchanged, and so are dotted names that
		/// ConnectionHelper.m resolves to a table. Otherwise, including when m throws
		/// ConnectorException, the result is PathHelper.P over the span from 0 to the first dot;
		/// for shop.orders that dot is at index 4.
		/// </summary>
		public string GetResourceName (string _collectionReference) {
            if(_collectionReference.Contains(".")) {
                TableInfo _dbCollection = null;
                try {
					_dbCollection = ConnectionHelper.m ((ConnectionSettings)Connection, _collectionReference, false);
				} catch(ConnectorException) { }
				if(_dbCollection == null) {
					return PathHelper.P (_collectionReference, 0, _collectionReference.IndexOf ("."));
				}
            } 
			return _collectionReference;
        }
        
		/// <summary>
		/// Each call creates a new DocumentQueryReader, so no two callers share a reader instance.
		/// </summary>
		public IAuthStep CreateRangeReader() {
			IAuthStep _threadConnection = new DocumentQueryReader();
			return _threadConnection;
		}
		
        public int GetThreadCount() {
			int _threadCount = threadCount;
			return _threadCount;
		}
        
		/// <summary>
		/// Fixed at 1000 regardless of the query.
		/// </summary>
		public int GetPageSize() {
			int _jobsPerThread = 1000;
			return _jobsPerThread;
		}
        
		/// <summary>
		/// Does nothing when no thread store is given. The main store is passed to
		/// GetNextContinuationToken, so any continuation token it reports is recorded before a
		/// token is picked for the thread; _threadIndex plays no part.
		/// </summary>
		public void SetContinuation(ConnectionProperties _threadStateStore, ConnectionProperties _mainStateStore, int _threadIndex) {
			if(_threadStateStore != null) { 
				_threadStateStore.UN("rows@next", GetNextContinuationToken(_mainStateStore, _threadIndex));
				_threadStateStore.UN("onMultiThread", "true");
			}
		}
		
		/// <summary>
		/// Marks only the main store; the thread index is ignored.
		/// </summary>
		public void SetMultiThreadFlag(ConnectionProperties _mainStateStore, int _threadIndex) {
			_mainStateStore.UN("onMultiThread", "true");
		}
		/// <summary>
		/// Under syncRoot, a continuationtoken value that passes the cI test is appended to the
		/// collection link's list, or starts a new list when the link has none. The return is that
		/// list's j(0) value when the list has entries. Otherwise it is null, which includes the
		/// case where nothing is recorded for the link.
		/// </summary>
		public string GetNextContinuationToken(ConnectionProperties _threadStateStore, int _threadIndex) {
			bool _lockTaken = false;
			try {
				System.Threading.Monitor.Enter (syncRoot, ref _lockTaken);
				string _baseCollectionLink = ConnectionHelper.ip (RequestContext, RDN.i ());
				if(_threadStateStore != null) {
					
					string _continuationToken = _threadStateStore.rw ("continuationtoken");
					if(!ConnectionStringUtil.cI (_continuationToken)) {
						if(this.continuationTokens.Contains (_baseCollectionLink)) {
							ValueList<string> _continuationTokenSet = continuationTokens.B (_baseCollectionLink);
							_continuationTokenSet.Add(_continuationToken);
							continuationTokens.s (_baseCollectionLink, _continuationTokenSet);
						}else {
							continuationTokens.s (_baseCollectionLink, ConnectionStringUtil.PF (ConnectionStringUtil.ww (_continuationToken, ",")));
						}
					}
				}
				
				if (continuationTokens.ContainsKey (_baseCollectionLink) && continuationTokens.B(_baseCollectionLink).u() > 0) {
					
					return continuationTokens.B(_baseCollectionLink).j (0);
				}
			} finally {
				if (_lockTaken) { System.Threading.Monitor.Exit(syncRoot); }
			}
			return null;
		}
		public bool IsMultiThreaded () {
			return isMultiThreaded;
		}
		/// <summary>
		/// Always returns false.
		/// </summary>
		public bool HasMoreRanges () {
			return false;
		}
        /// <summary>
        /// Copies the callback data into a fresh property set under syncRoot. With
        /// CalculateAggregates set and no nested select, the copy is buffered for the fold in
        /// Execute. Otherwise it is handed to RequestContext through eM and ey at once. Always
        /// returns false.
        /// </summary>
        public bool TryAddResult(ConnectionProperties _queryContext) {
			bool _lockTaken = false;
			try {
				System.Threading.Monitor.Enter (syncRoot, ref _lockTaken);
				ConnectionProperties _errors = RequestContext.et ();
				_errors.rI (true);
				ConnectionStringUtil.CX (_queryContext, _errors, true);
				if(CalculateAggregates && !queryBuilder.HasNestedSelect ()) {
					pendingResults.Add (_errors);
				} else {
					RequestContext.eM().rL (_errors.op ());
					RequestContext.eM().rF (_errors.oN ());
					RequestContext.ey();
				}
			} finally {
				if (_lockTaken) { System.Threading.Monitor.Exit(syncRoot); }
			}
			return false;
        }
		public string GetStatementKey() {
			string _metadataQuery = "";
			return _metadataQuery;
		}
		
		
		/// <summary>
		/// State-store wrapper around the per-link token dictionary. GetRanges and SetRanges pass
		/// the dictionary reference itself, so Reset clears the same object a ContinuationReader
		/// may still hold in continuationTokens.
		/// </summary>
		internal sealed class RangeCacheState : IWritableStream
		{
			private
			Dictionary<string, ValueList<string>> ranges;
			public RangeCacheState() {
				ranges = new Dictionary<string, ValueList<string>>();
			}
			public
			Dictionary<string, ValueList<string>> GetRanges() {
				Dictionary<string, ValueList<string>> _kv = ranges;
				return _kv;
			}
			
			public
			void SetRanges(Dictionary<string, ValueList<string>> _ranges)
			{
				ranges = _ranges;
			}
			
			public
			void Reset()
			{
				ranges.Clear();
			}
		}
	}
	
}
