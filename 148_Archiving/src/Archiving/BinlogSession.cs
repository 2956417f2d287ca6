/*
 * Holds a command's text and type and drives its execution over a connection handler. Parameters
 * sent through SendRequest, SendInitDb and SendText go to an executor that is created lazily: a
 * procedure-call executor for type 4, and a statement executor otherwise. CreateHandler chooses a
 * cursor by command type (procedure result set for 4, binlog downloader for 18, plain cursor
 * otherwise), copies three flags from the connection, and runs it through RunCursor. ExecuteQuery
 * prepares the command instead of executing it and keeps the columns as a bound statement. Close
 * releases that statement and either closes the connection or resets its timeout and logging.
 */
namespace Archiving {
	internal class BinlogSession : QueryRequest {
		private PlanOwner fieldMeta;
			
		private int commandType;
		private ConnectionHandler connectionHandler;
		private TraceWriter traceWriter;
		private ResultSetCursor2 cursor;
		private StatementExecutor executor;
		/// <summary>
		/// The executor field holds whichever of these two concrete executors EnsureExecutor
		/// created; all calls go through it.
		/// </summary>
		private StatementExecutor statementExecutor;
		private ProcedureCallExecutor procedureExecutor;
		private BoundStatement boundStatement;
		private PacketBuilder commandText = new PacketBuilder();
		/// <summary>
		/// When set to SD, RunCursor turns on verbose logging, and Close turns it off again.
		/// </summary>
		private StatementKind logLevel = StatementKind.LIB;
		public BinlogSession(string text, int type, ConnectionHandler handler) {
			this.commandText.SetText(text);
			this.commandType = type;
			connectionHandler = handler;
			traceWriter = handler == null ? null : handler.GetLogger();
		}
		public BinlogSession(ConnectionHandler handler, PlanOwner owner) {
			fieldMeta = owner;
			connectionHandler = handler;
			traceWriter = handler == null ? null : handler.GetLogger();
		}
			
		private int id = -1;
		public void SetCommand(string text, int type) {
			this.commandText.SetText(text);
			this.commandType = type;
		}
		 
		public DbConnection2 GetSessionInfo() {
			DbConnection2 result = connectionHandler.GetSettings();
			return result;
		}
			
		public string GetServerVersion() {
			string result = "0";
			return result;
		}
			
		public QueryResult GetResult() {
			QueryResult result = boundStatement;
			return result;
		}
			
		public PlanOwner GetFieldMeta() {
			PlanOwner result = fieldMeta;
			return result;
		}
		public void SetFieldMeta(PlanOwner owner) {
		}
			
		public CommandParameterList GetWarnings() {
			CommandParameterList result = null;
			return result;
		}
			
		public void SetWarnings(CommandParameterList warnings) {
		}
		/// <summary>
		/// The executor is never null here when boundStatement is set, because ExecuteQuery reaches
		/// EnsureExecutor through RunCursor before it assigns the statement.
		/// </summary>
		public void Close() {
			if (boundStatement != null) {
				executor.CloseStatement(boundStatement.GetIndex());
			}
				
			if (cursor != null) {
				cursor.NextResultSet();
			}
				
			if (connectionHandler != null) {
				// With debug packets on, the connection is closed and dropped, so later calls that
				// use connectionHandler will find it null. Otherwise the connection stays open and
				// only its timeout and verbose logging are reset.
				if (connectionHandler.IsDebugPacketsEnabled()) {
					connectionHandler.CloseConnection();
					connectionHandler = null;
				}
				else {
					connectionHandler.ResetCommandTimeout();
					if (connectionHandler.IsVerboseLogging()) {
						connectionHandler.SetVerboseLogging(false);
					}
				}
			}
				
			boundStatement = null;
		}
		public ConnectionHandler GetConnection() {
			ConnectionHandler result = connectionHandler;
			return result;
		}
		public ResultSetCursor2 GetHandler() {
			ResultSetCursor2 result = CreateHandler(false);
			return result;
		}
			
		private ScopedHashtable state = new ScopedHashtable(null);
		/// <summary>
		/// Each call replaces the stored cursor and executes the command again. closeAfter is
		/// passed on to ExecuteAndClose.
		/// </summary>
		public ResultSetCursor2 CreateHandler(bool closeAfter) {
			ResultSetCursor2 result;
			if (commandType == 4) {
				cursor = new ProcedureResultSet(null, connectionHandler);
			}
			else if (commandType == 18) {
				// This reads executor's parameter list, so the executor is created first if no
				// parameters have been sent yet.
				EnsureExecutor();
				// The downloader gets a null session and reads download_folder and binlog_filename
				// from the parameters already sent to the executor.
				cursor = new BinlogDownloader(null, connectionHandler, executor.parameterList);
			}
			else {
				cursor = new ResultSetCursor2(null, connectionHandler);
			}
				
			// The same three flags are copied in ExecuteQuery, and they are set before RunCursor
			// executes the cursor.
			cursor.SetEnableBinary(this.GetConnection().GetZeroDatesToNull());
			cursor.SetStrictMode(this.GetConnection().GetReplaceInvalidDates());
			cursor.SetIncludeWarnings(this.GetConnection().GetConvertDateTimeToGmt());
			this.RunCursor(false, closeAfter);
			result = cursor;
			return result;
		}
		public void SendCommand(ResultWriterBase writer) {
			EnsureExecutor();
			executor.Dispatch(writer);
		}
		public QueryResult ExecuteQuery() {
			cursor = new ResultSetCursor2(this, connectionHandler);
			cursor.SetEnableBinary(this.GetConnection().GetZeroDatesToNull());
			cursor.SetStrictMode(this.GetConnection().GetReplaceInvalidDates());
			cursor.SetIncludeWarnings(this.GetConnection().GetConvertDateTimeToGmt());
			this.RunCursor(true, false);
			// The bound statement is built from the prepared cursor's columns and field index.
			// GetResult returns it, and Close releases it.
			boundStatement = new BoundStatement(AttributeHelpers.ToDescriptors(cursor.GetColumns()), null, cursor.GetFieldIndex());
			QueryResult result = boundStatement;
			return result;
		}
		public int GetAffectedRows() {
			// Each call builds and runs a fresh cursor through GetHandler. It returns 0 when that
			// cursor has no result set.
			ResultSetCursor2 handler = this.GetHandler();
			int result;
			if (handler.HasResultSet()) {
				result = handler.GetRowsAffected();
			}
			else {
				result = 0;
			}
				
			return result;
		}
		public void SendRequest(string name, int index, string value) {
			// Kind 1 carries a named, indexed value. SendInitDb uses kind 2 with index -1 and no
			// value.
			this.SendStatement(1, index, name, value);
		}
		public void SendInitDb(string database) {
			this.SendStatement(2, - 1, database, null);
		}
		public void Stop() {
			// Before any executor exists, there are no parameters to reset.
			if (executor != null) {
				executor.ResetParameters();
			}
		}
		public void SetLogLevel(StatementKind level) {
			logLevel = level;
		}
		public string[] GetNames() {
			string[] result = null;
			return result;
		}
		public string Quote(string text) {
			string result = null;
			return result;
		}
		public void SetAttribute(string name, string value) {
		}
		private void SendStatement(int kind, int index, string name, string value) {
			EnsureExecutor();
			executor.AddParameter(kind, index, name, value);
		}
		public void SendText(string text) {
			EnsureExecutor();
			executor.AddPlaceholder(text);
		}
		/// <summary>
		/// The executor type is fixed by commandType at first use, so later SetCommand calls change
		/// the text and type stored here but not the executor.
		/// </summary>
		private void EnsureExecutor() {
			if (executor == null) {
				if (commandType == 4) {
					procedureExecutor = new ProcedureCallExecutor();
					procedureExecutor.Initialize(connectionHandler.GetSession(), this.commandText.GetText(), traceWriter);
					executor = procedureExecutor;
				}
				else {
					this.statementExecutor = new StatementExecutor();
					this.statementExecutor.Initialize(connectionHandler.GetSession(), this.commandText.GetText(), traceWriter);
					executor = this.statementExecutor;
				}
			}
		}
		/// <summary>
		/// prepare picks Prepare, which is used by ExecuteQuery. Otherwise ExecuteAndClose is used,
		/// as by CreateHandler.
		/// </summary>
		private void RunCursor(bool prepare, bool closeAfter) {
			EnsureExecutor();
			try {
				// The cursor is closed before running unless debug packets are on. Any failure is
				// rewrapped with its message.
				if (!(connectionHandler.IsDebugPacketsEnabled())) {
					cursor.CloseCursor();
				}
			}
			catch (System.Exception ex) {
				throw ExceptionFactory.ToHttpTestException(ex, new ErrorReport(ErrorCode.Object, 0, StringUtil.GetExceptionMessage(ex)));
			}
			if (logLevel == StatementKind.SD) {
				connectionHandler.SetVerboseLogging(true);
			}
				
			if (prepare) {
				executor.Prepare(cursor);
			}
			else {
				executor.ExecuteAndClose(cursor, closeAfter);
			}
		}
		 
		public string GetDatabase() {
			string result = this.commandText.GetText();
			return result;
		}
		public int GetId() {
			int result = id;
			return result;
		}
		public void SetId(int value) {
			// The id is also passed to the connection as its command timeout.
			id = value;
			connectionHandler.SetCommandTimeout(value);
		}
		public bool IsConnected() {
			bool result = true;
			return result;
		}
		public void SetAutoCommit(bool value) {
		}
		public ScopedHashtable GetState() {
			ScopedHashtable result = state;
			return result;
		}
	}
}
