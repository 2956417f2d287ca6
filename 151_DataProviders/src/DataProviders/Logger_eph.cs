/*
 * Provides helpers for a driver that fetches query results over Thrift and HTTP: a GET-based row
 * source, an Arrow batch prefetcher that hands out batches in link order, a row cursor, and a
 * per-operation background fetcher with a bounded queue. It also holds a growable byte buffer, a
 * result set that reads typed Thrift columns, a recursive parser for Hive type signatures, session
 * state, and a name de-duplicator. Two transports close it out: an HTTP one that sends each
 * flushed write buffer as one POST and serves the reply from memory, and one that reads a fixed
 * byte range. Fetch requests share the session's state lock around Thrift client calls.
 */
using System;

namespace DataProviders {
	internal sealed class HttpDownloader : IRowSource {
		private HttpRequestWrapper request;
		private byte[] data;
		public HttpDownloader(HttpRequestWrapper httpRequest) {
			request = httpRequest;
		}
		/// <summary>
		/// Each call sends a fresh GET and replaces the cached bytes, so GetData returns null until
		/// Rewind has run once.
		/// </summary>
		public void Rewind() {
			PendingRequest client = new PendingRequest(request);
			FormBodyEncoder recv = new FormBodyEncoder();
			data = recv.j(client, "get");
		}

		/// <summary>
		/// Returns the array stored by Rewind itself, not a copy.
		/// </summary>
		public byte[] GetData() {
			byte[] dataBytes = data;
			return dataBytes;
		}

		/// <summary>
		/// Returns a new, empty list on every call.
		/// </summary>
		public ItemList<HttpRequestTemplate> GetRowsSource() {
			ItemList<HttpRequestTemplate> restReqData = new ItemList<HttpRequestTemplate>();
			return restReqData;
		}
	}
	/// <summary>
	/// Download workers report into slots by task id through SetBatchData and SetBatchError, and
	/// the consumer polls TakeNextBatch. All three use syncRoot except the error write.
	/// </summary>
	internal sealed class ArrowBatchPrefetcher : IBatchPrefetcher {
		/// <summary>
		/// Holds one link's downloaded bytes or its failure. Data is cleared once the batch is
		/// handed out.
		/// </summary>
		internal sealed class SlotState {
			public readonly int Index;
			public byte[] Data = null;
			public Exception Error = null;
			public SlotState(int i) {
				Index = i;
			}
		}
		private ArrowResultSet resultSet;
		private object syncRoot;
		private ArrowBatchPrefetcher.SlotState[] slots;
		/// <summary>
		/// Next slot to hand out. It only advances when that slot has data, so batches come back in
		/// link order even when downloads finish out of order.
		/// </summary>
		private int nextIndex;
		/// <summary>
		/// Last hasMoreData value passed to SetBatchData, whatever slot it came from.
		/// </summary>
		private bool moreData;
		public ArrowBatchPrefetcher(ArrowResultSet driver, ArrowBatchDescriptor[] downloadLinks) {
			resultSet = driver;
			nextIndex = 0;
			syncRoot = new object();
			// One slot per download link. A slot's array position is the task id used by the
			// setters, while Index keeps the link's Q value.
			slots = new ArrowBatchPrefetcher.SlotState[downloadLinks.Length];
			for(int i = 0; i < downloadLinks.Length; i++) {
				slots[i] = new ArrowBatchPrefetcher.SlotState(downloadLinks[i].Q);
			}
		}
		/// <summary>
		/// Does not block: hasMoreData[0] receives moreData, so the caller must pass an array of at
		/// least one element. Null comes back both when every slot is consumed and when the next
		/// slot is not ready yet. Example: slot 1 finishes before slot 0, so calls return null
		/// until slot 0 arrives, then return slot 0's bytes, then slot 1's.
		/// </summary>
		public byte[] TakeNextBatch(bool[] hasMoreData) {
			lock(syncRoot) {
				hasMoreData[0] = moreData;
				if(nextIndex == slots.Length)
					return null;
				ArrowBatchPrefetcher.SlotState task = slots[nextIndex];
				if(null != task.Data) {
					nextIndex++;
					byte[] data = task.Data;
					// Dropping the reference keeps consumed batches from staying alive in the slot
					// array.
					task.Data = null;
					return data;
				}
				// A failed slot throws on every call, and nextIndex never moves past it.
				if(null != slots[nextIndex].Error)
					throw slots[nextIndex].Error;
			}
			return null;
		}

		public void Reset() {
			//do nothing
		}

		/// <summary>
		/// moreData is updated even when the slot already holds an error. In that case the bytes
		/// are dropped and only the failure is logged.
		/// </summary>
		public void SetBatchData(int taskId, byte[] downloadData, bool hasMoreData) {
			lock(syncRoot) {
				moreData = hasMoreData;
				if(null != slots[taskId].Error) {
					resultSet.LogMessage(1, "ArrowLink", "Failed to downloaded Arrow data, index: " + taskId + ", error: " + KeywordValidator.hJ(slots[taskId].Error));
					return;
				}
				resultSet.LogMessage(2, "ArrowLink", "Arrow data is downloaded, index: " + taskId + ", size: " + downloadData.Length);
				slots[taskId].Data = downloadData;
			}
		}

		/// <summary>
		/// A 403 whose message contains the authentication text is replaced by a
		/// DOWNLOAD_LINK_EXPIRED error that keeps the same message. Other errors are stored
		/// unchanged.
		/// </summary>
		public void SetBatchError(int taskId, Exception err) {
			if(err is NotSupportedException2) {
				NotSupportedException2 dbErr = (NotSupportedException2)err;
				if(dbErr.X().Equals("403") && dbErr.P().Contains("Server failed to authenticate the request. Make sure the value of Authorization header is formed correctly including the signature..")) {
					err = new NotSupportedException2("DOWNLOAD_LINK_EXPIRED", dbErr.P());
				}
			}
			slots[taskId].Error = err;
		}
	}
	/// <summary>
	/// Starts before the first row, so MoveNext must run before GetColumnValue. IsAtEnd means there
	/// is no next row. With 3 rows it turns true once the index reaches 2; with 0 rows it is
	/// already true at -1.
	/// </summary>
	internal sealed class RowCursor {
		private RecordBatchBuilder batch;

		private int rowIndex;
		public RowCursor(RecordBatchBuilder list) {
			this.batch = list;
			this.rowIndex = -1;
		}
		public void MoveNext() {
			rowIndex++;
		}

		public bool IsAtEnd() {
			return (rowIndex >= batch.GetRowCount() - 1);
		}

		/// <summary>
		/// Reads the current row from the column's array, with no index check here.
		/// </summary>
		public object GetColumnValue(int columnIndex) {
			object result = batch.GetArray(columnIndex).fn(rowIndex);
			return result;
		}
	}
	/// <summary>
	/// Counts days from 1970-01-01 UTC. For example, 1 gives 1970-01-02 and -1 gives 1969-12-31,
	/// and the result is boxed with Kind Utc.
	/// </summary>
	internal sealed class DateConverter {
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public static object ToDateObject(int i) {
			object ret = Epoch.AddDays(i);
			return ret;
		}
	}
	/// <summary>
	/// Keeps one RowSetBuffer per operation handle and gives each to the worker pool. FetchResults
	/// drains the buffer and CloseOperation stops and unregisters it. Of the callbacks, only
	/// OnOperationFailed does anything.
	/// </summary>
	internal class OperationManager : IDownloadCallback {
		/// <summary>
		/// Producer/consumer queue for one operation. FillBuffer adds row sets and TakeRowSet
		/// removes them. Both sides wait through KeywordValidator.Et on syncRoot between checks,
		/// and finished and cancelled control when they stop.
		/// </summary>
		private sealed class RowSetBuffer : IOperationListener {
			private int fetchSize;
			private int maxQueued;
			private bool cancelled;
			private bool finished;
			private TOperationHandle operationHandle;
			private ISessionContext session;
			private System.Collections.Generic.Queue<TRowSet> queue;
			private OperationManager owner;
			private object syncRoot = new object();
			/// <summary>
			/// Submit passes maxRows first, so maxRows becomes the rows requested per fetch, and
			/// fetchConcurrency becomes the queue bound.
			/// </summary>
			public RowSetBuffer(int fetchConcurrentNum, int maxQueuedRowSets, TOperationHandle OperationHandle, ISessionContext connection, OperationManager parent) {
				this.fetchSize = fetchConcurrentNum;
				this.maxQueued = maxQueuedRowSets;
				this.operationHandle = OperationHandle;
				this.session = connection;
				this.queue = new System.Collections.Generic.Queue<TRowSet>();
				owner = parent;
			}
			/// <summary>
			/// Loops until a row set is queued or the producer is finished. Row sets already queued
			/// are still delivered after finished is set, and null means the stream is exhausted.
			/// </summary>
			public TRowSet TakeRowSet() {
				lock(syncRoot) {
					TRowSet rowSet = null;
					while(true) {
						if(queue.Count > 0) {
							rowSet = queue.Dequeue();
							break;
						} else if(finished) {
							break;
						}
						KeywordValidator.Et(syncRoot, 20);
					}
					return rowSet;
				}
			}

			public TOperationHandle GetOperationHandle() {
				TOperationHandle handle = operationHandle;
				return handle;
			}

			/// <summary>
			/// Sets cancelled, not finished. FillBuffer stops at its next check and its finally
			/// sets finished, which then lets TakeRowSet return null.
			/// </summary>
			public void MarkFinished() {
				cancelled = true;
			}

			public string GetDescription() {
				string jobInfo = KeywordValidator.YZ("Job-{0}", new string[] { operationHandle.ToString() });
				return jobInfo;
			}

			/// <summary>
			/// Each pass, under syncRoot, checks for cancellation, waits while the queue is full,
			/// and otherwise fetches and enqueues one row set. FetchNext runs while syncRoot is
			/// held, so a consumer in TakeRowSet waits for that request to return.
			/// </summary>
			public void FillBuffer(IValueHolder driver) {
				try {
					while(true) {
						lock(syncRoot) {
							if(cancelled) {
								break;
							}
							if(queue.Count >= maxQueued) {
								KeywordValidator.Et(syncRoot, 20);
								continue;
							}
							TRowSet RowSet = FetchNext();
							if(null == RowSet) {
								finished = true;
								break;
							}
							queue.Enqueue(RowSet);
						}
					}
				} catch(Exception) {
					throw;
				} finally {
					// Set even when a fetch throws, so a waiting TakeRowSet can finish while the
					// exception still propagates.
					finished = true;
				}
			}

			/// <summary>
			/// Asks for the next fetchSize rows. The client call takes the session's state lock, so
			/// it is serialized with other users of that lock. A null or zero-row result returns
			/// null, which FillBuffer treats as the end.
			/// </summary>
			private TRowSet FetchNext() {
				TFetchResultsResp xFetchReq = null;
				TFetchResultsReq xFetchResultsReq = new TFetchResultsReq(operationHandle, FetchOrientation.FETCH_NEXT, fetchSize);
				lock(this.session.GetStateLock()) {
					xFetchReq = this.session.GetThriftClient().xE(xFetchResultsReq);
				}
				TRowSet rowSet = xFetchReq.v();
				if(null == rowSet || owner.CountRows(rowSet) == 0) {
					return null;
				}
				return rowSet;
			}
		}

		private int maxRows;
		private int fetchConcurrency;
		private IErrorHandler errorHandler;
		private ISessionContext session;
		private WorkerPool workerPool;
		private ConnectionProperties properties;
		private TypeMap<TOperationHandle, OperationManager.RowSetBuffer> operations;
		/// <summary>
		/// Shared by all operations. Each new failure overwrites it.
		/// </summary>
		private Exception lastError;
		public OperationManager(int maxRows, int fetchConcurrentNum, ConnectionProperties connectionProp, ISessionContext connection) {
			session = connection;
			properties = connectionProp;
			errorHandler = properties.Ly();
			this.maxRows = maxRows;
			fetchConcurrency = fetchConcurrentNum;
			operations = new TypeMap<TOperationHandle, OperationManager.RowSetBuffer>();
			// MaxThreads is read through KeywordValidator.QR with 1 passed as the fallback.
			int maxThreads = KeywordValidator.QR(connectionProp.LL("MaxThreads"), 1);
			// Unless KeywordValidator.uh holds for both HTTPTestFile and GenerateHTTPTestFile, the
			// pool gets one thread and each fetch concurrency becomes 1.
			if(!(KeywordValidator.uh(connectionProp.LL("HTTPTestFile")) && KeywordValidator.uh(connectionProp.LL("GenerateHTTPTestFile")))) {
				maxThreads = 1;
				fetchConcurrency = 1;
			}
			workerPool = new WorkerPool(this, maxThreads);
		}

		/// <summary>
		/// The buffer is given to the pool before it is registered. Until then, FetchResults for
		/// this handle returns null.
		/// </summary>
		public void Submit(TOperationHandle OperationHandle) {
			OperationManager.RowSetBuffer task = new OperationManager.RowSetBuffer(maxRows, fetchConcurrency, OperationHandle, session, this);
			workerPool.K(task);
			operations.e(OperationHandle, task);
		}

		/// <summary>
		/// An unknown handle gives null, the same as an exhausted stream.
		/// </summary>
		public TRowSet FetchResults(TOperationHandle OperationHandle) {
			if(!operations.ContainsKey(OperationHandle))
				return null;
			OperationManager.RowSetBuffer task = operations.B(OperationHandle);
			return task.TakeRowSet();
		}

		/// <summary>
		/// workerPool.W() is called even when the handle was never registered.
		/// </summary>
		public void CloseOperation(TOperationHandle OperationHandle) {
			if(operations.ContainsKey(OperationHandle)) {
				OperationManager.RowSetBuffer task = operations.B(OperationHandle);
				task.MarkFinished();
				operations.X(OperationHandle);
			}
			if(null != workerPool) {
				workerPool.W();
			}
		}

		public void OnStarted(IValueHolder driver) {
		}

		public void OnFinished(IValueHolder driver) {
		}

		public void OnRunning(IValueHolder driver) {
		}

		public void OnRowsAvailable(IValueHolder driver, IOperationListener task) {
		}

		public void OnRowsFetched(IValueHolder driver, IOperationListener task) {
		}

		/// <summary>
		/// Logs at level 3 with the handle and the cause, then keeps the cause for GetLastError.
		/// </summary>
		public void OnOperationFailed(IValueHolder driver, IOperationListener task, Exception cause) {
			TOperationHandle operationHandle = ((OperationManager.RowSetBuffer)task).GetOperationHandle();
			this.Log(3, "Thrift", KeywordValidator.YZ("Executing operation {0} failed. Exception: {1}.", new string[] {operationHandle.ToString(), KeywordValidator.hJ(cause) }));
			lastError = cause;
		}

		public Exception GetLastError() {
			Exception cause = lastError;
			return cause;
		}

		/// <summary>
		/// Does nothing when the connection properties supplied no error handler.
		/// </summary>
		private void Log(int level, string tags, string message) {
			if(errorHandler != null) {
				errorHandler.ReportError(level, LogLevel.rt, tags + " " + message, new object[0]);
			}
		}

		/// <summary>
		/// For column-oriented sets, the count is the length of the first column's value list,
		/// checked in the order below; if none of those lists is set, it returns 0. Otherwise it
		/// sums j() over C() or A() over s(), or falls back to h().Count. Example: two C() entries
		/// with j() of 100 and 50 give 150.
		/// </summary>
		private int CountRows(TRowSet rows) {
			if(null != rows.O() && rows.O().Count > 0) {
				TColumn resultSet = rows.O()[0];
				if(resultSet.__isset.stringVal) {
					return resultSet.K().X().Count;
				}
				if(resultSet.__isset.binaryVal) {
					return resultSet.T().m().Count;
				}
				if(resultSet.__isset.boolVal) {
					return resultSet.v().W().Count;
				}
				if(resultSet.__isset.byteVal) {
					return resultSet.e().K().Count;
				}
				if(resultSet.__isset.doubleVal) {
					return resultSet.s().h().Count;
				}
				if(resultSet.__isset.i16Val) {
					return resultSet.F().e().Count;
				}
				if(resultSet.__isset.i32Val) {
					return resultSet.i().v().Count;
				}
				if(resultSet.__isset.i64Val) {
					return resultSet.N().e().Count;
				}
			} else if(null != rows.C() && rows.C().Count > 0) {
				int total = 0;
				for(int i = 0; i < rows.C().Count; i++) {
					total += (int)rows.C()[i].j();
				}
				return total;
			} else if(null != rows.s() && rows.s().Count > 0) {
				int total = 0;
				for(int i = 0; i < rows.s().Count; i++) {
					total += (int)rows.s()[i].A();
				}
				return total;
			} else if(null != rows.h()) {
				return rows.h().Count;
			}
			return 0;
		}
	}
	/// <summary>
	/// Holds bytes in one array that grows on demand, with length marking the used part.
	/// </summary>
	internal sealed class GrowableBuffer {
		protected byte[] buffer;
		private int length;
		protected int GetLength() {
			return length;
		}
		private void SetLength(int value) {
			length = value;
		}
		/// <summary>
		/// Default capacity is 32 bytes.
		/// </summary>
		public GrowableBuffer():this(32) {	}


		/// <summary>
		/// Zero or negative capacity throws ArgumentException.
		/// </summary>
		public GrowableBuffer(int capacity) {
			if(capacity > 0) {
				buffer = new byte[capacity];
			} else {
				throw new ArgumentException();
			}
		}

		public void Write(byte[] b, int off, int len) {
			// The check off + len < 0 catches int overflow of the sum.
			if(off < 0 || off > b.Length || len < 0 || off + len > b.Length || off + len < 0) {
				throw new IndexOutOfRangeException();
			}
			if(len == 0) {
				return;
			}
			// Growth doubles the array or jumps straight to the needed size. Example: 30 of 32
			// bytes used plus 10 more needs 40, so max(64, 40) = 64. Writing 100 bytes into an
			// empty 32-byte buffer allocates 100.
			int newcount = GetLength() + len;
			if(newcount > buffer.Length) {
				byte[] newbuf = new byte[Math.Max(buffer.Length << 1, newcount)];
				Array.Copy(buffer, 0, newbuf, 0, GetLength());
				buffer = newbuf;
			}
			Array.Copy(b, off, buffer, GetLength(), len);
			this.SetLength(newcount);
		}
		/// <summary>
		/// Keeps the allocated array; only the used length drops to 0.
		/// </summary>
		public void Reset() {
			this.SetLength(0);
		}

		/// <summary>
		/// Returns a copy of the used bytes only, so later writes do not change it.
		/// </summary>
		public byte[] ToArray() {
			byte[] bytes = new byte[GetLength()];
			Array.Copy(buffer, 0, bytes, 0, GetLength());
			byte[] bytes1 = bytes;
			return bytes1;
		}

		public int Count() {
			int length1 = GetLength();
			return length1;
		}
	}
	internal class ColumnarResultSet : ResultSetBase {
		public ColumnarResultSet(TTableSchema schema, TRowSet rowSet, NameResolver toBeClosed, DatabaseContext seg) : base(schema, rowSet, toBeClosed, seg) {
		}
		public ColumnarResultSet(ExecuteCommand driver, TTableSchema schema, TOperationHandle operationHandle, ISessionContext connection, int columnLength, int capacity, NameResolver toBeClosed, DatabaseContext seg) : base(driver, schema, operationHandle, connection, columnLength, capacity, toBeClosed, seg) {
		}

		/// <summary>
		/// Reads row rowIndex of column i from the current row set. The branch is chosen by which
		/// typed list is set, and the column's null list is checked first. A value is returned raw
		/// when the column type VE() equals dataTypeTemp; the double branch also requires that type
		/// to be 8. Anything else passes through ConvertValue at the end.
		/// </summary>
		public override object GetValue(int i/* column index */, int dataTypeTemp) {
			object sj;
			TColumn column = currentRowSet.O()[i];
			if(column.__isset.stringVal) {
				if(ResultSetBase.IsNull(rowIndex, column.K().j())) {
					return null;
				}
				// Strings: with dataTypeTemp 16 and column type 16 the string comes back as is,
				// and with dataTypeTemp 16 and any other column type it goes through
				// valueConverter. Otherwise types other than 6, 5 and 17 are converted first,
				// while those three keep the raw string. With dataTypeTemp -99 they are converted
				// using the column's own type instead of ResolveLength.
				if(dataTypeTemp == 16) {
					if(this.columns[i].VE() == 16) {
						return column.K().X()[rowIndex];
					}
					sj = valueConverter.ConvertValue(column.K().X()[rowIndex], this.columns[i].VE(), this.columns[i].VS());
				} else if(this.columns[i].VE() != 6 && this.columns[i].VE() != 5 && this.columns[i].VE() != 17) {
					sj = valueConverter.ConvertValue(column.K().X()[rowIndex], this.columns[i].VE(), this.columns[i].VS());
				} else {
					sj = column.K().X()[rowIndex];
				}
				if((dataTypeTemp == -99) && (this.columns[i].VE() == 6 || this.columns[i].VE() == 5 || this.columns[i].VE() == 17)) {
					return ConvertValue(sj, this.columns[i].VE(), this.columns[i].VS());
				}
			} else if(column.__isset.binaryVal) {
				if(ResultSetBase.IsNull(rowIndex, column.T().Q())) {
					return null;
				}
				if(this.columns[i].VE() == dataTypeTemp) {
					return column.T().m()[rowIndex];
				}
				sj = column.T().m()[rowIndex];
			} else if(column.__isset.boolVal) {
				if(ResultSetBase.IsNull(rowIndex, column.v().O())) {
					return null;
				}
				if(this.columns[i].VE() == dataTypeTemp) {
					return column.v().W()[rowIndex];
				}
				sj = column.v().W()[rowIndex];
			} else if(column.__isset.byteVal) {
				if(ResultSetBase.IsNull(rowIndex, column.e().Q())) {
					return null;
				}
				if(this.columns[i].VE() == dataTypeTemp) {
					return column.e().K()[rowIndex];
				}
				sj = column.e().K()[rowIndex];
			} else if(column.__isset.doubleVal) {
				if(ResultSetBase.IsNull(rowIndex, column.s().D())) {
					return null;
				}
				if(this.columns[i].VE() == 8 && this.columns[i].VE() == dataTypeTemp) {
					return column.s().h()[rowIndex];
				}
				sj = column.s().h()[rowIndex];
			} else if(column.__isset.i16Val) {
				if(ResultSetBase.IsNull(rowIndex, column.F().C())) {
					return null;
				}
				if(this.columns[i].VE() == dataTypeTemp) {
					return column.F().e()[rowIndex];
				}
				sj = column.F().e()[rowIndex];
			} else if(column.__isset.i32Val) {
				if(ResultSetBase.IsNull(rowIndex, column.i().B())) {
					return null;
				}
				if(this.columns[i].VE() == dataTypeTemp) {
					return column.i().v()[rowIndex];
				}
				sj = column.i().v()[rowIndex];
			} else if(column.__isset.i64Val) {
				if(ResultSetBase.IsNull(rowIndex, column.N().N())) {
					return null;
				}
				if(this.columns[i].VE() == dataTypeTemp) {
					return column.N().e()[rowIndex];
				}
				sj = column.N().e()[rowIndex];
			} else {
				// A column with none of these lists set cannot be read.
				throw new NotSupportedException2("ResultSet", "It doesn't support the data type [" + this.columns[i].VE() + "].");
			}
			// The target type is ResolveLength(dataTypeTemp, i), not the column's type.
			return ConvertValue(sj, this.ResolveLength(dataTypeTemp, i), this.columns[i].VS());
		}
	}
	/// <summary>
	/// Recursive descent over tokens from TypeSignatureTokenizer. Example
	/// "map&lt;string,array&lt;int&gt;&gt;": MAP leads to ParseMap, which reads "&lt;", parses the
	/// key string, reads ",", then parses ARRAY, whose ParseArray reads "&lt;", int and "&gt;", and
	/// ParseMap finally reads "&gt;".
	/// </summary>
	internal class HiveTypeParser {
		public static HiveTypeNode Parse(string n, string t, string c, Mid f, ColumnTypeResolver so) {
			HiveTypeNode column = ParseType(n, new TypeSignatureTokenizer(t), c, f, so);
			return column;
		}

		private static HiveTypeNode ParseType(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			// The first token picks the branch. Map, struct and array nodes also store the
			// tokenizer's GetText() through K after they are parsed.
			string t = s.ReadToken();
			HiveTypeNode result;
			if(SqlFormatter.r(t, "MAP")) {
				HiveTypeNode array1 = ParseMap(n, s, c, f, so);
				array1.K(s.GetText());
				return array1;
			} else if(SqlFormatter.r(t, "STRUCT")) {
				HiveTypeNode struct1 = ParseStruct(n, s, c, f, so);
				struct1.K(s.GetText());
				return struct1;
			} else if(SqlFormatter.r(t, "ARRAY")) {
				HiveTypeNode array = ParseArray(n, s, c, f, so);
				array.K(s.GetText());
				return array;
			} else if(SqlFormatter.r(t, "decimal")) {
				result = ParseDecimal(n, s, c, f, so);
			} else if(SqlFormatter.r(t, "varchar")) {
				result = ParseVarchar(n, s, c, f, so);
			} else if(SqlFormatter.r(t, "char")) {
				result = ParseChar(n, s, c, f, so);
			} else {
				// Any other token is mapped by TypeCodeMapper and resolved without length,
				// precision or scale.
				int dataTypeTemp = TypeCodeMapper.ParseTypeCode(t);
				ColumnSchema typeInfo = so.h(dataTypeTemp, null, null, null);
				result = HiveTypeNode.X(n, new ColumnInfo(0, f.GetRawText(), f.GetAliasName(), f.GetTableName(), n, dataTypeTemp, 0, typeInfo.w, typeInfo.u, typeInfo.h, false, true, false, true, false, false, false, c, null, null));
			}
			return result;
		}

		/// <summary>
		/// Reads "(precision,scale)". For example, decimal(10,2) passes "10" and "2" to the
		/// resolver as strings.
		/// </summary>
		private static HiveTypeNode ParseDecimal(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			s.Expect("(");
			string precision = s.ReadToken();
			s.Expect(",");
			string scale = s.ReadToken();
			s.Expect(")");
			int dataTypeTemp = TypeCodeMapper.ParseTypeCode("decimal");
			ColumnSchema typeInfo = so.h(dataTypeTemp, null, precision, scale);
			HiveTypeNode column = HiveTypeNode.X(n, new ColumnInfo(0, f.GetRawText(), f.GetAliasName(), f.GetTableName(), n, dataTypeTemp, 0, typeInfo.w, typeInfo.u, typeInfo.h, false, true, false, true, false, false, false, c, null, null));
			return column;
		}

		private static HiveTypeNode ParseVarchar(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			s.Expect("(");
			string length = s.ReadToken();
			s.Expect(")");
			int dataTypeTemp = TypeCodeMapper.ParseTypeCode("varchar");
			ColumnSchema typeInfo = so.h(dataTypeTemp, length, null, null);
			HiveTypeNode column = HiveTypeNode.X(n, new ColumnInfo(0, f.GetRawText(), f.GetAliasName(), f.GetTableName(), n, dataTypeTemp, 0, typeInfo.w, typeInfo.u, typeInfo.h, false, true, false, true, false, false, false, c, null, null));
			return column;
		}

		private static HiveTypeNode ParseChar(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			s.Expect("(");
			string length = s.ReadToken();
			s.Expect(")");
			int dataTypeTemp = TypeCodeMapper.ParseTypeCode("char");
			ColumnSchema typeInfo = so.h(dataTypeTemp, length, null, null);
			HiveTypeNode column = HiveTypeNode.X(n, new ColumnInfo(0, f.GetRawText(), f.GetAliasName(), f.GetTableName(), n, dataTypeTemp, 0, typeInfo.w, typeInfo.u, typeInfo.h, false, true, false, true, false, false, false, c, null, null));
			return column;
		}

		/// <summary>
		/// The key must satisfy Y(), and the returned node is built from the name and the value
		/// type only.
		/// </summary>
		private static HiveTypeNode ParseMap(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			s.Expect("<");
			HiveTypeNode key = ParseType("", s, c, f, so);
			if(!key.Y()) {
				throw new NotSupportedException2("", "The key type must be a primitive type in map.");
			}
			s.Expect(",");
			HiveTypeNode value = HiveTypeNode.j(n, ParseType("", s, c, f, so));
			s.Expect(">");
			return value;
		}
		/// <summary>
		/// Reads name:type pairs while the token after each type is ",". That token read also
		/// consumes the closing "&gt;", so there is no final Expect. Example
		/// struct&lt;a:int,b:string&gt; reads a, int, ",", b, string, then "&gt;" and stops.
		/// </summary>
		private static HiveTypeNode ParseStruct(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			s.Expect("<");
			HiveTypeNode fieldsColumn = HiveTypeNode.X(n);
			while(true) {
				string memberName = s.ReadToken();
				s.Expect(":");
				HiveTypeNode childColumn = ParseType(memberName, s, c, f, so);
				string separator = s.ReadToken();
				fieldsColumn.j(childColumn);
				if(separator == null || !separator.Equals(","))
					break;
			}
			return fieldsColumn;
		}
		private static HiveTypeNode ParseArray(string n, TypeSignatureTokenizer s, string c, Mid f, ColumnTypeResolver so) {
			s.Expect("<");
			HiveTypeNode element = ParseType("", s, c, f, so);
			HiveTypeNode array = HiveTypeNode.r(n, element, 0);
			s.Expect(">");
			return array;
		}
	}
	internal class HiveSession : ISessionContext {
		public TransportBase transport;
		public TSessionHandle sessionHandle;
		public ThriftClient thriftClient;
		public int rowLimit;
		public string host;
		public int retryCount;
		public string endpoint;
		public string userName;
		public int connectTimeout;
		public DataContext connection;
		/// <summary>
		/// For a SaslTransport this asks the transport; for any other transport it only checks that
		/// one is set.
		/// </summary>
		public bool IsOpen() {
			bool isOpen;
			if(transport is SaslTransport) {
				isOpen = transport.IsOpen();
			} else {
				isOpen = (null != transport);
			}
			return isOpen;
		}

		private object stateLock = new object();
		public HiveSession(string endpoint, string userName, int connectTimeout) {
			this.endpoint = endpoint;
			this.userName = userName;
			this.connectTimeout = connectTimeout;
		}
		public ThriftClient GetThriftClient() {
			return thriftClient;
		}
		/// <summary>
		/// Stricter than IsOpen: the client, session handle and transport must all be set and the
		/// transport must report open.
		/// </summary>
		public bool IsConnected() {
			if((null != thriftClient) && (null != sessionHandle) && (null != transport) && transport.IsOpen()) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// FetchNext holds this lock around Thrift client calls.
		/// </summary>
		public object GetStateLock() {
			return stateLock;
		}
		/// <summary>
		/// Only a DataContext is accepted, so a ConnectionContext must also be one to get past the
		/// first check; it is then unwrapped through K().
		/// </summary>
		public void SetConnection(ConnectionProperties connProp) {
			if(!(connProp is DataContext)) {
				throw new NotSupportedException2("HiveDataConnection", "The connection object created can not be cast to the valid connection object.");
			}
			if(connProp is ConnectionContext) {
				this.connection = ((ConnectionContext)connProp).K();
			} else {
				this.connection = ((DataContext)connProp);
			}
		}
	}
	/// <summary>
	/// Gives each schema name a unique name. ReverseNames maps the lowercased unique name back to
	/// the schema name, and aliases are also keyed in lowercase.
	/// </summary>
	internal class NameResolver {
		internal TypeMap<string, string> UniqueNames = null;
		internal TypeMap<string, string> ReverseNames = null;
		internal TypeMap<string, string> Aliases = null;
		internal TypeMap<string, string> DisplayNames = null;
		public NameResolver() {
			UniqueNames = new TypeMap<string, string>();
			ReverseNames = new TypeMap<string, string>();
			Aliases = new TypeMap<string, string>();
			DisplayNames = new TypeMap<string, string>();
		}

		/// <summary>
		/// Results are cached per schema name. Collisions are checked in lowercase, and suffixed
		/// candidates are built from the schema name even when the first candidate was the table
		/// name. Example: not renamed, table "orders" already taken, schema "s1" gives "s1_1", then
		/// "s1_2" and so on. Any exception falls back to the table name without a collision check.
		/// </summary>
		public string GetUniqueName(Mid column) {
			string uniqueName = UniqueNames.B(column.GetSchemaName());
			if(KeywordValidator.uh(uniqueName)) {
				try {
					if(column.IsRenamed()) {
						if(column.GetTableName().ToLower().Equals(column.GetSchemaName().ToLower())) {
							uniqueName = column.GetSchemaName();
							int suffix = 1;
							while(ReverseNames.ContainsKey(uniqueName.ToLower())) {
								uniqueName = column.GetSchemaName() + "_" + suffix;
								suffix++;
							}
						} else {
							uniqueName = column.GetSchemaName();
						}
					} else {
						uniqueName = column.GetTableName();
						int suffix = 1;
						while(ReverseNames.ContainsKey(uniqueName.ToLower())) {
							uniqueName = column.GetSchemaName() + "_" + suffix;
							suffix++;
						}
					}
				} catch(Exception) {
					uniqueName = column.GetTableName();
				}
				UniqueNames.e(column.GetSchemaName(), uniqueName);
				ReverseNames.e(uniqueName.ToLower(), column.GetSchemaName());
			}
			return uniqueName;
		}

		/// <summary>
		/// Lookup is case-insensitive, and an unknown name comes back unchanged.
		/// </summary>
		public string GetOriginalName(string name) {
			string originalName = ReverseNames.B(name.ToLower());
			if(KeywordValidator.uh(originalName)) {
				return name;
			}
			return originalName;
		}

		public void AddAlias(string name, string alias) {
			Aliases.e(name.ToLower(), alias);
		}

		/// <summary>
		/// Lookup is case-insensitive, and a name with no alias comes back unchanged.
		/// </summary>
		public string GetAlias(string name) {
			string alias = Aliases.B(name.ToLower());
			if(KeywordValidator.uh(alias)) {
				return name;
			}
			return alias;
		}
	}
	/// <summary>
	/// Write collects bytes, and Flush sends them all as one POST. Read then serves the reply from
	/// memory. Headers from the first response are copied into the request once and kept for later
	/// calls.
	/// </summary>
	internal class ThriftHttpTransport : TransportBase {
		private readonly HttpRequestWrapper request;
		private RetryPolicy responseHeaders;
		private readonly ChunkBuffer writeBuffer = new ChunkBuffer();
		private ReadableStream responseStream = null;
		private bool hasCredentials = false;
		private string logFile = null;
		private int verbosity = 0;
		private IErrorHandler logger = null;
		/// <summary>
		/// Sets application/x-thrift through WQ and v, adds X-XSRF-HEADER when EnableXSRF is on,
		/// and attaches the logger only when a logfile is set. Any failure here becomes an
		/// HttpTransportException carrying only the message.
		/// </summary>
		public ThriftHttpTransport(string url, HttpRequestTemplate cp, ConnectionProperties connProp) {
			try {
				request = new HttpRequestWrapper(cp, connProp.Ly());
				if(!(KeywordValidator.uh(url))) {
					request.fc(url);
				}
				request.WQ("application/x-thrift");
				request.v("application/x-thrift");
				if(KeywordValidator.Qx(connProp.LL("EnableXSRF"), false)) {
					request.e("X-XSRF-HEADER", "valid");
				}
				request.IS(true);
				if(!(KeywordValidator.uh(cp.bV("")) && KeywordValidator.uh(cp.bV("")))) {
					hasCredentials = true;
				}
				logFile = cp.bV("logfile");
				this.verbosity = KeywordValidator.QR(cp.bV("verbosity"), 0);
				if(!(KeywordValidator.uh(logFile))) {
					logger = connProp.Ly();
					request.It(logger);
				}
			} catch(Exception rethrow) {
				throw new HttpTransportException(rethrow.Message);
			}
		}
		/// <summary>
		/// A key that KeywordValidator.QO matches to Authorization goes to WR; any other key
		/// becomes an ordinary header.
		/// </summary>
		public void SetHeader(string k, string v) {
			if(KeywordValidator.QO(k, "Authorization")) {
				request.WR(v);
			} else {
				request.e(k, v);
			}
		}
		public override void Open() {
		}

		/// <summary>
		/// IOException from closing is ignored. Clearing the stream makes Read throw until the next
		/// Flush.
		/// </summary>
		public override void Close() {
			if(null != responseStream) {
				try {
					responseStream.Sd();
				} catch(System.IO.IOException ) {
				}
				responseStream = null;
			}
		}

		public override bool IsOpen() {
			bool open = true;
			return open;
		}

		/// <summary>
		/// Needs a prior Flush. End of data (-1) is raised as an exception instead of returning 0.
		/// </summary>
		public override int Read(byte[] buf, int off, int len) {
			if(responseStream == null) {
				throw new HttpTransportException("Response buffer is empty, no request.");
			}
			try {
				int ret = responseStream.yH(buf, off, len);
				if(ret == -1) {
					throw new HttpTransportException("No more data available.");
				}
				return ret;
			} catch(System.IO.IOException iox) {
				throw new HttpTransportException(iox.Message);
			}
		}

		/// <summary>
		/// Only buffers; nothing is sent until Flush.
		/// </summary>
		public override void Write(byte[] buf, int off, int len) {
			writeBuffer.v(buf, off, len);
		}

		/// <summary>
		/// Flush builds its sender here, so a subclass can swap it out.
		/// </summary>
		public virtual FormBodyEncoder CreateSender() {
			FormBodyEncoder recv = new FormBodyEncoder();
			return recv;
		}

		/// <summary>
		/// The buffer is emptied before sending, so a failed request's bytes are not carried into
		/// the next Flush. A status other than 200 throws, but only after the first response's
		/// headers are copied. The request is released through v() in finally for every attempt.
		/// </summary>
		public override void Flush() {
			HttpTransportException ex;
			if(null == request) {
				throw new HttpTransportException("Null HttpClient, aborting.");
			}
			PendingRequest client = null;
			try {
				client = new PendingRequest(request);
				byte[] data = writeBuffer.P();
				writeBuffer.O();
				client.B(data);
				FormBodyEncoder recv = CreateSender();
				byte[] respData = recv.j(client, "POST");
				// Both payloads pass this check at verbosity 3, but LogPayload writes them only at
				// 4 or above.
				if(this.verbosity >= 3) {
					LogPayload("Request Data", data, true);
					LogPayload("Response Data", respData, true);
				}
				int statusCode = client.U();
				if(responseHeaders == null) {
					responseHeaders = client.r();
					KeyEnumerator reqHeaders = responseHeaders.Y();
					while(reqHeaders.fd()) {
						string key = (string)reqHeaders.fL();
						string value = (string)responseHeaders.B(key);
						request.D(key, value);
					}
				}
				if(statusCode != 200) {
					throw new HttpTransportException("HTTP Response code: " + statusCode);
				}
				responseStream = new MemoryResponse(respData);
			} catch(NotSupportedException2 hcx) {
				string reason = hcx.Message;
				// Only a StorageException keeps the original exception as the inner cause.
				if(hcx is StorageException) {
					ex = new HttpTransportException(reason, hcx);
				} else {
					ex = new HttpTransportException(reason);
				}
				throw ex;
			} finally {
				if(client != null) {
					client.v();
				}
			}
		}

		protected override void Dispose(bool disposing) {
		}

		/// <summary>
		/// With maskData set, the data is replaced by KeywordValidator.hw(data) before logging. Any
		/// exception is swallowed so logging cannot fail the request.
		/// </summary>
		protected internal void LogPayload(string headerKey, byte[] data, bool maskData) {
			try {
				if(this.verbosity >= 4 && this.logger != null) {
					if(maskData)
						data = KeywordValidator.hw(data);

					this.logger.ReportError(4, LogLevel.rt, "HttpClient " + headerKey + " " + data, 0, data.Length);
				}
			}
			catch(Exception)
			{
			}
		}
	}
	/// <summary>
	/// Serves reads from a caller-supplied byte range and ignores writes.
	/// </summary>
	internal sealed class MemoryTransport : TransportBase {
		private byte[] buffer;
		private int position;
		private int limit;
		public MemoryTransport() {
		}
		public void SetBuffer(byte[] buf) {
			SetBufferRange(buf, 0, buf.Length);
		}
		/// <summary>
		/// Example: SetBufferRange(buf, 4, 10) sets position 4 and limit 14. A Read of 20 then
		/// returns 10, and the next Read returns 0.
		/// </summary>
		public void SetBufferRange(byte[] buf, int off, int len) {
			buffer = buf;
			this.position = off;
			limit = off + len;
		}

		public override void Close() {
		}

		public override bool IsOpen() {
			bool open = true;
			return open;
		}

		public override void Open() {
		}

		/// <summary>
		/// Returns fewer bytes than asked at the end of the range and 0 once it is used up, unlike
		/// ThriftHttpTransport, which throws.
		/// </summary>
		public override int Read(byte[] buf, int off, int len) {
			int bytesRemaining = GetAvailable();
			int bytesRead = len > bytesRemaining ? bytesRemaining : len;
			if(bytesRead > 0) {
				Array.Copy(buffer, this.position, buf, off, bytesRead);
				Skip(bytesRead);
			}
			return bytesRead;
		}

		public override void Write(byte[] buf, int off, int len) {
		}

		public int GetAvailable() {
			int available = limit - this.position;
			return available;
		}
		public void Skip(int _deltaPos) {
			this.position += _deltaPos;
		}
		protected override void Dispose(bool disposing) {
			Dispose();
		}
	}
}
