/*
 * Runs a query or a point read against one collection and streams the results as rows. Execute
 * derives the collection URL and partition path from the "_rid" column metadata and builds the
 * token, continuation, session, cross-partition and optional SQL headers. It then takes one of
 * three paths: a plain query whose rows ProcessRow buffers in pendingRows and Execute writes up to
 * rowLimit; an aggregate or nested select filled through FillRowValues; or, for multi-threaded
 * partitioned reads, a range listing or a per-partition page loop. SyncRoot holds the response key
 * index and also serves as the lock object.
 */
using System;
using System.Linq;

namespace CosmosDb.Metadata {
 using System;
	using System.Linq;
	internal class DocumentQueryReader: DocumentDbBase, IAuthStep, eR {
		/// <summary>
		/// Built in Execute only when ResultReader.IsWriteRequest returns true; otherwise it stays
		/// null.
		/// </summary>
		public SelectQueryBuilder QueryBuilder;
		/// <summary>
		/// Holds the latest QueryRequest so ProcessRow can read its body as the next continuation,
		/// along with its response headers.
		/// </summary>
		private QueryRequest currentRequest;
		/// <summary>
		/// Holds the incoming "rows@next" value. On a single-threaded call it has the form
		/// "continuation|count"; on the multi-threaded path it has the form
		/// "partition|continuation". It may be replaced by a value read from the first row.
		/// </summary>
		private string continuationToken;
		private string resourceUrl;
		private string documentId;
		public void Execute(RequestContext context) {
			InitializeFromContext(context);
			IStateStore stateStore = (IStateStore) context.rN("statestore");
			ColumnInfo ridColumn = TableSchema.q ("_rid");
			string databaseRid = ridColumn.JM("OTHER:DBRID");
			string collectionRid = ridColumn.JM("OTHER:COLLRID");
			resourceUrl = AccountEndpoint + "/dbs/" + databaseRid + "/colls/" + collectionRid;
			// When cI does not flag partitionPath, the collection is treated as partitioned; this
			// drives the cross-partition header, the row-limit lookup and the multi-threaded
			// branches below.
			string partitionPath = DocumentDbBase.NormalizeResourcePath(ridColumn.JM ("OTHER:PARTITIONPATH"));
			if (!ConnectionStringUtil.cI(partitionPath)) {
				ResultReader.SetCollectionName(partitionPath);
			}
			string defaultSchema = ridColumn.q();
			string schemaName = ConnectionStringUtil.cI(Connection.dv ("schema")) ? defaultSchema : Connection.dv("schema");
			string elementPath = "/json/Documents";
			string resourceId = collectionRid;
			// When cI flags the connection's DateFormat setting, the fixed pattern, which has
			// milliseconds and a zone offset, is used instead.
			string dateFormat = ConnectionStringUtil.cI(Connection.dv("DateFormat")) ? "yyyy-MM-ddTHH:mm:ss.fff zzz" : Connection.dv("DateFormat");
			ResultReader.SetAliasName(dateFormat);
			ResultReader.SetIsFlatResult(Connection.QS("StripJsonQuotes", true));
			ResultReader.ResolveHttpMethod();
			string requestType = ResultReader.GetHttpMethod();
			bool subCollections = ResultReader.IsWriteRequest();
			documentId = ResultReader.GetResourceId();
			BuildColumnMap();
			resourceUrl += "/docs";
			// A resource id from ResultReader turns the call into a point read. The URL gains
			// "/<id>", the signature uses the lower-cased document id, and the repeating element
			// becomes the bare "/json" object.
			if (!ConnectionStringUtil.cI(documentId)) {
				resourceUrl = resourceUrl + "/" + documentId;
				resourceId = documentId.ToLower();
				elementPath = "/json";
			}
			resourceId = resourceId.ToLower();
			string token = CreateAuthToken(requestType, resourceId, "docs");
			isMultiThread = ConnectionStringUtil.jx(context.rS("onMultiThread"), false);
			continuationToken = RequestHeaders.rw("rows@next");
			// tokenParts comes from ww with the "|" separator. On a single-threaded call its first
			// entry is sent as "x-ms-continuation", and its second, read through jP with default
			// 0, seeds pushedCount so the row limit also counts rows pushed on earlier pages.
			string[] tokenParts = ConnectionStringUtil.ww(continuationToken, "|");
			if (!ConnectionStringUtil.cI(continuationToken) && !isMultiThread) {
				pushedCount = ConnectionStringUtil.jP(tokenParts[1], 0);
				RequestHeaders.UN("x-ms-continuation", tokenParts[0]);
			}
			// A session token saved in the same state store by an earlier call is sent again, so
			// this request continues that session.
			SessionTokenHolder storedToken = (SessionTokenHolder) stateStore.XF("sessionToken");
			if (storedToken != null) {
				RequestHeaders.UN("x-ms-session-token", storedToken.GetSessionToken());
			}
			SqlRequestBuilder.TargetEntry target = ResultReader.GetTargetFilter();
			// A partitioned collection queried without a target filter gets
			// "enablecrosspartition".
			if (!ConnectionStringUtil.cI(partitionPath) && target == null) {
				RequestHeaders.UN("enablecrosspartition", "true");
			}
			// When IsWriteRequest returns true, the request carries a SQL body ("postdata") built
			// by SelectQueryBuilder, with joins taken from a PartitionKeyRangeList source when
			// there is one.
			if (subCollections) {
				QueryBuilder = new SelectQueryBuilder(TableSchema, ResultReader, QueryPlan, dateFormat);
 				columnAliases = QueryBuilder.GetColumnAliases();
				if (Query.f() is PartitionKeyRangeList) {
					QueryBuilder.SetJoins(((PartitionKeyRangeList) Query.f()).GetRanges());
				}
				RequestHeaders.UN("content-type", "application/query+json");
				RequestHeaders.UN("x-ms-documentdb-isquery", "true");
				RequestHeaders.UN("postdata", QueryBuilder.BuildSelectStatement());
			}
			SetPartitionKeyHeader(target, RequestHeaders);
			
			// Only a partitioned, untargeted query over a DocumentSource sets rowLimit here.
			// Otherwise rowLimit keeps its initial -1, which the checks below treat as no limit.
			if (!ConnectionStringUtil.cI(partitionPath) && target == null && (Query.f() is DocumentSource)) { 
				rowLimit = ((DocumentSource) Query.f()).x();
			}
			TypeMap = new uH();
			RequestHeaders.UN("token", token);
			RequestHeaders.UN("x-ms-date", RequestDate);
			// rowLimit + "" is the ji fallback for "pagesize", so with no limit that fallback is
			// "-1".
			RequestHeaders.UN("x-ms-max-item-count", ConnectionStringUtil.ji(RequestHeaders.rw("pagesize"), rowLimit + ""));
			RequestHeaders.UN("repeatelementxpath", elementPath);
			RequestHeaders.UN("requesttype", requestType);
			RequestHeaders.UN("separatorcharacter", PathSeparator + "");
			RequestHeaders.UN("pushedItems", ConnectionStringUtil.cB(pushedCount));
			RequestHeaders.UN("url", resourceUrl);
			OperationSettings.pA("application/query+json");
			OperationSettings.n(sDu.SerialiseStringValues);
			if (!ConnectionStringUtil.cI(ResultReader.GetNextToken())) {
				OperationSettings.n(sDu.UseLowercaseKeys);
				OperationSettings.x(ResultReader.GetNextToken(), "/json/Documents");
			}
			if (ResultReader.IsRawJsonDoc()) { 
				OperationSettings.n(sDu.UseLowercaseKeys);
				OperationSettings.x(ResultReader.GetJsonDataSource(), "/json/Documents");
			}
			// With rowLimit 50 and pushedCount 50 restored from the continuation, nothing is
			// fetched at all.
			if (rowLimit <= 0 || pushedCount < rowLimit) {
				if (!ResultReader.IsAggregateQuery() && !ResultReader.HasNestedSelect()) {
					RequestContext.GQ(currentRequest = new QueryRequest(), RequestHeaders, this);
					// Under session consistency, the response's session token is read, updated and
					// stored back while sessionLock is held, so concurrent calls on this reader do
					// not interleave these steps.
					if (ConnectionStringUtil.jA(ConsistencyLevel, "session")) {
						lock(sessionLock) {
							SessionTokenHolder holder = (SessionTokenHolder) stateStore.XF("sessionToken");
							if (holder == null) {
								holder = new SessionTokenHolder();
							}
							holder.SetSessionToken(currentRequest.GetSessionToken());
							stateStore.dF("sessionToken", holder);
						}
					}
					if (!currentRequest.IsNotFound()) {
						// Schema rows are written only when cI flags continuationToken, that is on
						// the first page, and only if rows were buffered; later pages emit data
						// rows alone.
						if (ConnectionStringUtil.cI(continuationToken) && pendingRows.u() > 0) {
							bool needFirstPartition = (QueryBuilder != null && QueryBuilder.IsRootAliased()) || IsSimpleValueList(Query.f().Cb());
							// For a PartitionKeyRangeList source with a computed column, one
							// schema row per range carries the range's min and max keys as
							// TableName and ColumnName with "@isschema". In the else case, each
							// partition reference gets its own column metadata. Any other source
							// writes metadata once, when the root is aliased or the select list is
							// a simple value list.
							if (Query.f() is PartitionKeyRangeList) 
								if (QueryBuilder.HasComputedColumn()) {
									WriteColumnMetadata(QueryPlan.B(), schemaName, true);
									RBA<PartitionKeyRange> ranges = ((PartitionKeyRangeList) Query.f()).GetRanges().x();
									try {
										while (ranges.MoveNext()) {
											PartitionKeyRange range = ranges.get_Current();
											RequestContext.XJ("TableName", range.GetMinKey());
											RequestContext.XJ("ColumnName", range.GetMaxKey());
											RequestContext.XJ("@isschema", "true");
											RequestContext.ey();
										}
									} finally {
										if (ranges != null) {
											((System.IDisposable) ranges).Dispose();
										}
									}
								} else { 
									RBA<PartitionKeyRef> partitions = ((DocumentSource) Query.f()).i().x();
									try {
										while (partitions.MoveNext()) {
											PartitionKeyRef partition = partitions.get_Current();
											WriteColumnMetadata(partition.B(), schemaName, true);
										}
									} finally {
										if (partitions != null) {
											((System.IDisposable) partitions).Dispose();
										}
									}
								}
							else
								if (needFirstPartition) {
						 			WriteColumnMetadata(QueryPlan.B(), schemaName, true);
								}
						}
						int rowIndex = 0;
						foreach (RowContext row in pendingRows) {
							// Caps this page so that earlier pushed rows plus this page never pass
							// the limit; a limit of zero or less pushes every row.
							if (rowLimit <= 0 || pushedCount + rowIndex < rowLimit) {
 								WriteRow(row);
								rowIndex++;
							} else {
								break;
							}
						}
					}
				} else {
					// Aggregate or nested-select path. On an unpartitioned collection or a
					// single-threaded call, one request resumes from the connection's
					// "_internalToken". The first buffered row's "rows@next" value becomes the
					// next continuation and clears pendingRows. That token is stored back on the
					// connection for the following call.
					Dictionary<ColumnKey, string> columnAttributes = new Dictionary<ColumnKey, string>();
					if (ConnectionStringUtil.cI(partitionPath) || !this.isMultiThread) {
						string internalToken = Connection.dv("_internalToken");
						if (!ConnectionStringUtil.cI(internalToken)) {
							RequestHeaders.UN("x-ms-continuation", internalToken);
						}
						RequestContext.GQ(currentRequest = new QueryRequest(), RequestHeaders, this);
						RowContext firstRow = pendingRows.R(0);
						KeyIndex columnMap = firstRow.GetColumnMap();
						RowBuffer values = firstRow.GetValues();
						var next = columnMap.q("rows@next");
						if (next != null)
						{
							var nextIndex = (int) next;
							// An index at or past values.W(), for example 5 when W() returns 5,
							// drops the continuation instead of reading it.
							if (nextIndex < 0 || values.W() <= nextIndex) {
								continuationToken = null;
							} else {
								continuationToken = (string) values.O(nextIndex);
								pendingRows = new ValueList<RowContext>();
							}
						}
						FillRowValues(columnAttributes, columnMap, values);
						RequestHeaders.UN("x-ms-continuation", continuationToken);
						Connection.ht("_internalToken", continuationToken);
						WriteColumnAttributes(context, columnAttributes);
					} else {
						// A "listRangesCall" request reads the collection's "pkranges" feed and
						// emits one row whose "ranges" value joins the range ids with commas, for
						// example "0,1,2".
						if (ConnectionStringUtil.jx(RequestHeaders.rw("listRangesCall"), false )) {
							string rangesUrl = PathHelper.P(resourceUrl, 0, resourceUrl.LastIndexOf('/')) + "/pkranges";
							ConnectionProperties[] ranges = GetDocumentById(rangesUrl, collectionRid.ToLower (), "pkranges", "/json/PartitionKeyRanges", true);
							StringAccumulator rangeIds = new StringAccumulator();
							foreach(var range in ranges)
								rangeIds.ep (rangeIds.H() == 0 ? "" : ",").ep (range.rw("id"));
							context.eM().rI(true);
							context.XJ("ranges", rangeIds.ToString());
							context.ey();
						} else { 
							// Otherwise each worker reads one partition. A token of the form
							// "partition|continuation" sends its second part as the continuation
							// and its first as the partition id, while a token without "|" is used
							// as the partition id itself.
							if (!ConnectionStringUtil.cI(continuationToken)) {
								if (continuationToken.Contains("|")) { 
									RequestHeaders.UN("x-ms-continuation", tokenParts[1]);
									RequestHeaders.UN("partitionid", collectionRid + "," + tokenParts[0]);
								} else {
									RequestHeaders.UN("partitionid", collectionRid + "," + continuationToken);
								}
								currentRequest = new QueryRequest();
								bool hasMore = false;
								// Pages that come back with a continuation body but zero items are
								// skipped by looping. The worker stops on the first page with
								// items, or when no continuation remains.
								do {
									if (!ConnectionStringUtil.cI(currentRequest.GetBody())) {
										RequestHeaders.UN("x-ms-continuation", currentRequest.GetBody());
									}
									RequestContext.Xv("opSettings", OperationSettings);
									RequestContext.GQ(currentRequest = new QueryRequest(), RequestHeaders, this);
									hasMore = (!ConnectionStringUtil.cI(currentRequest.GetBody()) && currentRequest.GetItemCount() == 0);
								} while (hasMore);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Indexes table columns by lower-cased name, and also under each plain identifier's
		/// lower-cased node name, so select-list names resolve to table columns. Keys that
		/// TableSchema.q rejects with a ConnectorException are skipped.
		/// </summary>
		private void BuildColumnMap() {
			TypeMap = new uH();
			foreach(ColumnInfo column in TableSchema.W()) {
 				columnsByName.l (column.W().ToLower(), column);
			}
			ValueList<SqlRequestBuilder.ExpressionEntry> selectList = ResultReader.GetSelectList();
			for (int i = 0; i < selectList.u(); i++) {
				SqlRequestBuilder.ExpressionEntry entry = selectList.R(i);
				ColumnNode node = entry.GetRecord();
				TypeMap.V(entry.GetKey(), "");
				// RGR nodes, function columns and queries with a qualified table name keep only
				// their own names.
				if (! (node is IdentifierNode) || (node is RGR) || (node is FunctionColumn) || HasQualifiedTableName) {
					continue;
				}
				try{
					ColumnInfo column = TableSchema.q(entry.GetKey());
					columnsByName.l (node.E().ToLower(), column);
				} catch (ConnectorException){
				}
			}
		}
		/// <summary>
		/// On single-threaded calls, rows are buffered while pushedCount is below rowLimit; with
		/// rowLimit 10, a pushedCount of 9 still takes the row and 10 drops it.
		/// </summary>
		public void ProcessRow(ConnectionProperties row) {
			if (SyncRoot == null) {
				SyncRoot = (KeyIndex)row.op();
			}
			RowBuffer result = (RowBuffer) row.oN();
			string nextToken = currentRequest.GetBody();
			if (!isMultiThread) {
				if (rowLimit <= 0 || pushedCount <= rowLimit - 1) {
					// The select list is remapped only when SyncRoot.s() has moved past the value
					// recorded at the last mapping.
					if (mappedColumnCount < SyncRoot.s()) {
						foreach (SqlRequestBuilder.ExpressionEntry entry in ResultReader.GetSelectList()) {
							ColumnNode node = entry.GetRecord();
							if (node is IdentifierNode) {
								IdentifierNode identifier = ((IdentifierNode)node);
								string name = identifier.E();
								MapColumnIndex(name.ToLower());
							} else if (node is ColumnKey) {
								ColumnKey key = ((ColumnKey) node);
								string name = key.E();
								MapColumnIndex(name.ToLower());
							}
						}
						mappedColumnCount = SyncRoot.s();
					}
					// Type detection samples only the first RowScanDepth rows, and only when cI
					// flags continuationToken; ResultLimit counts every buffered row.
					if (ResultLimit < RowScanDepth && ConnectionStringUtil.cI(continuationToken)) {
						CopyRowValues(result, columnsByName, DetectTypes);
					}
					ResultLimit++;
					pendingRows.Add(new RowContext(SyncRoot, result));
				}
			} else {
				// In multi-threaded mode each call emits a status row instead of data.
				// "continuationToken" joins the partition part of the incoming token with the new
				// page body as "partition|next", and "documentsCount" is read from the
				// "documentsCount" entry of the semicolon-separated "x-ms-resource-usage" header.
				if (!ConnectionStringUtil.cI(nextToken)) {
					if (continuationToken.Contains("|")) {
						continuationToken = ConnectionStringUtil.ww(continuationToken, "|") [0];
					}
					bool resultSucess = false;
					try {
						// The ref flag makes sure Monitor.Exit runs only if the lock on SyncRoot
						// was actually taken.
						System.Threading.Monitor.Enter(SyncRoot, ref resultSucess);
						RequestContext.XJ("continuationToken", continuationToken + "|" + nextToken);
					} finally {
						if (resultSucess) {
							System.Threading.Monitor.Exit(SyncRoot);
						}
					}
				}
				KeyIndex responseHeaders = currentRequest.c.j();
				string usage = (string) responseHeaders.q("x-ms-resource-usage");
				string documentsCount = "";
				if (!ConnectionStringUtil.cI(usage)) {
					string[] usageParts = ConnectionStringUtil.ww(usage, ";");
					foreach (string part in usageParts) {
						if (ConnectionStringUtil.Xs (part, "documentsCount", true)) {
							documentsCount = PathHelper.u(part, part.IndexOf("=") + 1);
							break;
						}
					}
				}
				bool success = false;
				try {
					System.Threading.Monitor.Enter(SyncRoot, ref success);
					RequestContext.XJ("documentsCount", documentsCount);
				} finally {
					if (success) {
						System.Threading.Monitor.Exit(SyncRoot);
					}
				}
				RequestContext.ey();
			}
		}
		/// <summary>
		/// Points a select name at a response column index. When a name contains PathSeparator and
		/// is not an alias, it reuses the index of its last segment; with '.' as separator,
		/// "address.city" gets the index of "city". An aliased name reuses the index of its
		/// lower-cased target. Names with no match stay unmapped.
		/// </summary>
		private void MapColumnIndex(string name) {
			if (name.Contains(PathSeparator + "") && !columnAliases.ContainsKey (name)) { 
				string leaf = PathHelper.u(name, name.LastIndexOf(PathSeparator) + 1);
				if (SyncRoot.ContainsKey (leaf)) {
					int index = (int) SyncRoot.q(leaf);					
					SyncRoot.l(name, index);
				}
			} else {
			  	if (columnAliases.ContainsKey(name))
			  	{
			    	string val = (string) columnAliases.q(name);
			    	string alias = val.ToLower();
			    	if (SyncRoot.q(alias) != null)
			    	{
				 		int index = (int) SyncRoot.q(alias);
				 		SyncRoot.l(name, index);
			       	}
			    }
			}
		}
		/// <summary>
		/// Passes SyncRoot, or the row's own map if SyncRoot is not yet set, together with the
		/// row's values to RequestContext.eM() before ey.
		/// </summary>
		private void WriteRow(RowContext row) {
			if (SyncRoot == null)
			{
			    SyncRoot = row.GetColumnMap();
			}
			RowBuffer values = row.GetValues();
			RequestContext.eM().rL(SyncRoot);
			RequestContext.eM().rF(values);
			RequestContext.ey();
		}
		public string GetDefaultText() {
			return null;
		}
		private readonly object sessionLock = new object();
		private ValueList<RowContext> pendingRows = new ValueList<RowContext>();
		private bool isMultiThread = false;
		private KeyIndex columnsByName = new KeyIndex();
		private KeyIndex columnAliases = new KeyIndex();
		/// <summary>
		/// pushedCount is seeded from the incoming continuation token; any rowLimit of zero or less
		/// disables the limit.
		/// </summary>
		private int rowLimit = -1;		
		private int pushedCount = 0;
		private int mappedColumnCount = 0;
    	/// <summary>
    	/// A mutable holder kept in the state store, so the session token is replaced in place
    	/// under sessionLock; it starts as an empty string and is reset to one.
    	/// </summary>
    	internal sealed class SessionTokenHolder: IWritableStream {
    		private string token;
    		public SessionTokenHolder() {
    			token = "";
    		}
    		public string GetSessionToken() {
    			return token;
    		}
    		public void SetSessionToken(string value) {
    			token = value;
    		}
    		public void ClearSessionToken() {
    			token = "";
    		}
		}
	}
}
