/*
 * Implements an ADO.NET command that turns CommandText into a provider statement object and runs
 * it as a reader, a scalar or a non-query. Each execution first calls
 * VerifyConnectionPresentAndOpen, which creates or replaces the cached statement when the text
 * changes, binds it to a connection definition and opens or initializes the connection.
 * DeriveParameters then converts the public parameter collection into a reused cache of
 * descriptors, which is handed to the statement's Execute. Output and return values flow back into
 * the parameter objects through OnSPOutputResultFetched, either from a reader event or directly
 * after a non-query. The asynchronous Begin/End pairs share one pending-request flag, so a second
 * Begin before the matching End throws.
 */
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using NetSuiteConnector;

namespace System.Data.CData.NetSuite {
	[System.ComponentModel.Designer("System.Data.CData.NetSuite.NetSuiteCommandDesigner, System.Data.CData.NetSuite.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class NetSuiteCommand : DbCommandBase, IDbCommand, IDisposable, ICloneable {

		#region Delegates

		/// <summary>
		/// Delegate types that let the synchronous ExecuteNonQuery and ExecuteReader overloads run
		/// through delegate BeginInvoke/EndInvoke for the Begin/End methods.
		/// </summary>
		private delegate Int32 NonQueryEventHandler(CommandBehavior behavior);
		private delegate NetSuiteDataReader ReaderQueryEventHandler(CommandBehavior behavior);

		#endregion

		#region Fields

		NetSuiteConnection providernetsuiteConnection;
  	/// <summary>
  	/// Cached statement object; it is created lazily by Prepare or VerifyConnectionPresentAndOpen
  	/// and replaced whenever CommandText no longer matches its text.
  	/// </summary>
  	QueryStatement _adoStatement=null;

		/// <summary>
		/// Set by the matching Begin method and read by its End method; EndInvoke needs the same
		/// delegate instance that started the call.
		/// </summary>
		private NonQueryEventHandler _nonQueryEvent=null;
		private ReaderQueryEventHandler _readerQueryEvent=null;

		/// <summary>
		/// Parsed SQL keyed by command text, filled on demand by GetSqlParser and dropped by Close.
		/// </summary>
		private Dictionary<String, SqlParser>	_sqlParsers = null;

		#endregion

		#region Constructors

		public NetSuiteCommand() : this(null, null) {}

		public NetSuiteCommand(String commandText) : this(commandText, null) {}

		/// <summary>
		/// Copy constructor behind ICloneable.Clone: the connection and transaction are shared by
		/// reference, while each parameter is added as its own Clone so editing the copy's
		/// collection leaves the source's collection unchanged.
		/// </summary>
		public NetSuiteCommand(NetSuiteCommand cmd) : this(cmd.CommandText, cmd.Connection) {
			this.CommandTimeout = cmd.CommandTimeout;
			this.CommandType = cmd.CommandType;
			this.DesignTimeVisible = cmd.DesignTimeVisible;
			this.Transaction = cmd.Transaction;
			this.UpdatedRowSource = cmd.UpdatedRowSource;
			foreach (NetSuiteParameter p in cmd.Parameters) {
				this.Parameters.Add(p.Clone());
			}
		}

		public NetSuiteCommand(String commandText, NetSuiteConnection connection) : this(commandText, connection, null) {}

		internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
		NetSuiteTransaction transaction = null;
		NetSuiteParameterCollection parameters = new NetSuiteParameterCollection();

		/// <summary>
		/// Every other constructor chains here, so the parser cache is always created before any
		/// property is set.
		/// </summary>
		public NetSuiteCommand(String commandText, NetSuiteConnection connection, NetSuiteTransaction transaction) {
			_sqlParsers = new Dictionary<String, SqlParser>(StringComparer.Ordinal);
			this.Connection = connection;
			this.CommandText = commandText;
			this.Transaction = transaction;
		}

		#endregion

		#region Properties

		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("CData ODBC Driver for NetSuite 2024 - www.driver-vendor.example")]
		[Editor(typeof(AboutNetSuiteConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public String About {
			// Returns a fixed descriptive string; the setter ignores any value, which keeps the
			// property editable in a designer without effect.
			get {
				return "CData ADO.NET Provider for NetSuite 2024 [Build 9175]";
			}
			set {
				//do nothing
			}
		}

		private bool _designTimeVisible = true;
		/// <summary>
		/// CommandType is stored as an int so it can be compared directly with the casts used in
		/// FillDeriveParameters and passed to NewStatement and createADOStatement.
		/// </summary>
		private String _commandText = "";
		private Int32 _commandTimeout = 0;
		private Int32 _commandType	= ((int)System.Data.CommandType.Text);
		private Object SyncObject = new Object();
		/// <summary>
		/// Guarded by SyncObject; true from a Begin call until its End call.
		/// </summary>
		private bool _pendingAsyncRequest = false;
		/// <summary>
		/// Reused across executions: DeriveParameters overwrites descriptors in place by index
		/// instead of allocating new ones each time.
		/// </summary>
		private ParameterCache _parameterCache = new ParameterCache();
		/// <summary>
		/// Names are stored lower-cased by SetContextVariable and pushed into the statement on
		/// every Prepare and verification.
		/// </summary>
		private LookupTable<String, String>	_contextVariables = new LookupTable<String, String>();

		override public String CommandText {
			get { return _commandText; }
			set { _commandText = value; }
		}

		override protected DbConnection DbConnection {
			get { return providernetsuiteConnection; }
			// The cast means assigning a connection of another DbConnection type throws
			// InvalidCastException, while null is accepted.
			set { providernetsuiteConnection = (NetSuiteConnection)value; }
		}

		public NetSuiteConnection Connection {
			get { return providernetsuiteConnection; }
			set { providernetsuiteConnection = value; }
		}

		override public Int32 CommandTimeout {
			get { return _commandTimeout; }
			// A statement created later receives this value at creation, so the setter only needs
			// to push it to a statement that already exists.
			set {
				_commandTimeout = value;
				if (_adoStatement != null)
					_adoStatement.SetCommandTimeout(_commandTimeout);
			}
		}

		override public CommandType CommandType {
			get { return (CommandType)_commandType; }
			set { _commandType = (Int32)value; }
		}

		override protected DbParameterCollection DbParameterCollection {
			get { return Parameters; }
		}

		public NetSuiteParameterCollection Parameters {
			get { return parameters; }
		}

		[ Browsable (false)]
		[ DefaultValue(true)]
		[ DesignOnly(true)]
		[ EditorBrowsable(EditorBrowsableState.Never)]
		override public Boolean DesignTimeVisible {
			get { return _designTimeVisible; }
			set { _designTimeVisible = value; }
		}

		override protected DbTransaction DbTransaction {
			get { return Transaction; }
			// As with DbConnection, a transaction of another type fails the cast.
			set { Transaction = (NetSuiteTransaction)value; }
		}

		public NetSuiteTransaction Transaction {
			get { return transaction; }
			set { transaction = value; }
		}

		override public UpdateRowSource UpdatedRowSource {
			get { return updatedRowSource; }
			set { updatedRowSource = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Does nothing before the first execution or Prepare, because no statement exists yet.
		/// </summary>
		override public void Cancel() {
			if(_adoStatement != null)
				_adoStatement.Cancel();
		}

		override protected DbParameter CreateDbParameter() {
			return new NetSuiteParameter();
		}

		public NetSuiteParameter CreateParameter() {
			return new NetSuiteParameter();
		}

		override public Int32 ExecuteNonQuery() {
			return ExecuteNonQuery(CommandBehavior.Default);
		}

		/// <summary>
		/// Uses SingleRow and returns column 0 of the first row; with no rows the result is null,
		/// not DBNull, and the using block closes the reader either way.
		/// </summary>
		override public Object ExecuteScalar() {
			VerifyConnectionPresentAndOpen();

			using (NetSuiteDataReader r = ExecuteReader(CommandBehavior.SingleRow)) {
				if (r.Read()) {
					return r.GetValue(0);
				}
			}
			return null;
		}

		#region Async BeginXXX and EndXXX

		public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
		}

		public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
			return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
		}

		/// <summary>
		/// The flag is cleared before EndInvoke, so it is reset even when the asynchronous
		/// execution rethrows its exception here.
		/// </summary>
		public Int32 EndExecuteNonQuery(IAsyncResult asyncResult) {
			lock (SyncObject)
				_pendingAsyncRequest = false;
			return _nonQueryEvent.EndInvoke(asyncResult);
		}

		#endregion

		/// <summary>
		/// The name is lower-cased, so names differing only in case overwrite one another; a null
		/// name throws NullReferenceException.
		/// </summary>
		public void SetContextVariable(String variableName, String variableValue) {
			_contextVariables[variableName.ToLower()] = variableValue;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
			return ExecuteDataReader(behavior);
		}

		/// <summary>
		/// Shared path for all reader executions: verify and bind the statement, execute with
		/// derived parameters, then wrap the result set in a reader.
		/// </summary>
		private NetSuiteDataReader ExecuteDataReader(CommandBehavior behavior) {
			VerifyConnectionPresentAndOpen();
			NetSuiteDataReader reader = null;
			EventHandler handler = null;
			String tableName;

			try {
				// With CloseConnection the reader gets OnDataReaderClosed, which ends chunked
				// execution and closes the connection; otherwise a null handler is added, which
				// leaves the Closed event unchanged.
				handler = ((behavior & CommandBehavior.CloseConnection) != 0) ? new EventHandler(OnDataReaderClosed) : null;
				_adoStatement.SetResultBehavior(TypeMapper.ToResultBehavior(behavior));
				// The reader's table name comes from the chunked select's FROM table when one
				// exists, else the provider default.
				tableName = (_adoStatement.GetChunkSelectInfo() == null) ? ProviderConstants.DefaultTableName : _adoStatement.GetChunkSelectInfo().GetFromTableFullName();
				RawResultSet resultSet = _adoStatement.Execute(DeriveParameters());
				reader = new NetSuiteDataReader(resultSet, tableName, TypeMapper.ToResultBehavior(behavior));
				if (_adoStatement.GetIsOneTimeCommand())
				  reader.SetSchema(1);
				// Lets the reader push output parameter values into this command's parameters once
				// they are retrieved.
				reader.AddOutputRetrievedHandler(new EventHandler(OnSPOutputResultFetched));
				reader.Closed += handler;
				reader.SetDataSource(Connection.GetConDefinition().GetCatalogProvider());
				reader.InitResultSet();
				return reader;
			} catch (Exception ex) {
				// Exceptions whose inner exception is already a DbException pass through
				// unchanged; all others are wrapped with code 500 and the original message.
				if (ex.InnerException is DbException)
					throw;
				throw NetSuiteErrors.CreateNetSuiteException(500, MessageFormatter.Format("Could not execute the specified command: {0}", new Object[] { ex.Message }), ex);
			}
		}

		/// <summary>
		/// Rows affected are read before output parameters are processed; for a multi-result reader
		/// every result set is visited so each one that carries output parameters updates the
		/// command's parameters.
		/// </summary>
		private int ExecuteNonQuery(CommandBehavior behavior) {
			VerifyConnectionPresentAndOpen();
			RawResultSet resultSet = null;

			try {
				_adoStatement.SetResultBehavior(TypeMapper.ToResultBehavior(behavior));
				resultSet = _adoStatement.Execute(DeriveParameters());
		   if (resultSet != null) {
		     int result = resultSet.GetNumRowsAffected();
		       if (resultSet is IResultSetReader) {
			     IResultSetReader mResultSet = (IResultSetReader)resultSet;
			     do {
				     if (mResultSet.HasOutputParameters())
				       OnSPOutputResultFetched(mResultSet, new EventArgs());
			     } while (mResultSet.NextResult());
		       } else if (resultSet is OutputParameterSource) {
			   OnSPOutputResultFetched(resultSet, new EventArgs());
		       }
		     return result;
			  }
		   // A null result set is reported as 0 rows affected.
		   return 0;

			} catch (Exception ex) {
				if (ex.InnerException is DbException)
					throw;
				throw NetSuiteErrors.CreateNetSuiteException(500, MessageFormatter.Format("Could not execute the specified command: {0}", new Object[] { ex.Message }), ex);
			} finally {
				// The result set is always closed, and chunked execution is ended only when no
				// chunk is still active, so a pending chunked operation survives this call.
				if (resultSet != null)
					resultSet.Close();
				if (_adoStatement.GetActiveChunk() == null)
				  _adoStatement.EndChunkedCommandExecution();
			}
		}

		private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
			// The check and the set happen under one lock, so two concurrent Begin calls cannot
			// both pass.
			lock (SyncObject) {
				if (_pendingAsyncRequest)
					throw NetSuiteErrors.CreateExceptionWithText(500, MessageFormatter.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new Object[] { "" }));
				_pendingAsyncRequest = true;
			}
			_nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
			return _nonQueryEvent.BeginInvoke(behavior, callback, state);
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a NetSuite.NetSuiteDataReader.
		/// </summary>
		/// <returns>A NetSuite.NetSuiteDataReader.</returns>
		new public NetSuiteDataReader ExecuteReader() {
			// Any reader this command returned earlier and left open is closed before a new one
			// replaces it in the Reader property.
			if (this.Reader != null && !this.Reader.IsClosed) {
			 this.Reader.Close();
			}
			this.Reader = base.ExecuteReader();
		 return (NetSuiteDataReader)Reader;
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a NetSuite.NetSuiteDataReader using one of the CommandBehavior values.
		/// </summary>
		/// <param name="behavior">One of the CommandBehavior values.</param>
		/// <returns>A NetSuite.NetSuiteDataReader.</returns>
		new public NetSuiteDataReader ExecuteReader(CommandBehavior behavior) {
			if (this.Reader != null && !this.Reader.IsClosed) {
			 this.Reader.Close();
			}
			this.Reader = base.ExecuteReader(behavior);
			return (NetSuiteDataReader)Reader;
		}

		public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
			return BeginExecuteReader(null, null, behavior);
		}

		public IAsyncResult BeginExecuteReader() {
			return BeginExecuteReader(null, null, CommandBehavior.Default);
		}

		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
			return BeginExecuteReader(callback, state, CommandBehavior.Default);
		}

		public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state, CommandBehavior behavior) {
			lock (SyncObject) {
				if (_pendingAsyncRequest)
					throw NetSuiteErrors.CreateExceptionWithText(500, MessageFormatter.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new Object[] { "" }));
				_pendingAsyncRequest = true;
			}
			// Binds to the public ExecuteReader(CommandBehavior), so the asynchronous path also
			// closes a previous open reader.
			_readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
			return _readerQueryEvent.BeginInvoke(behavior, callback, state);
		}

		/// <summary>
		/// Like EndExecuteNonQuery, this clears the pending flag before EndInvoke can rethrow.
		/// </summary>
		public NetSuiteDataReader EndExecuteReader(IAsyncResult asyncResult) {
			lock (SyncObject)
				_pendingAsyncRequest = false;
			return _readerQueryEvent.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Without an open connection this returns silently, leaving no statement; when the text
		/// has changed, the old statement's chunked execution is ended before it is replaced.
		/// </summary>
		override public void Prepare() {
			if (Connection == null || Connection.State != ConnectionState.Open) {
				// IDE command without connection;
				return;
			}
			if (_adoStatement == null) {
				_adoStatement = providernetsuiteConnection.NewStatement(_commandType, _commandText);
				_adoStatement.SetCommandTimeout(_commandTimeout);
			} else if (_commandText != null && !_commandText.Equals(_adoStatement.GetCommandText().GetCommandText())) {
				_adoStatement.EndChunkedCommandExecution();
				_adoStatement = providernetsuiteConnection.NewStatement(_commandType, _commandText);
				_adoStatement.SetCommandTimeout(_commandTimeout);
			}
			_adoStatement.AddContextVariables(_contextVariables);

			_adoStatement.Prepare();
		}

		public void BuildParameters() {
		}

		/// <summary>
		/// Walks the chain from the connection definition's driver through GetWrapped, collecting
		/// warnings from every WarningCollector link; the result is empty when there is no
		/// definition.
		/// </summary>
		public List<ProviderWarning> GetWarnings() {
			List<ProviderWarning> warnings = new List<ProviderWarning>();

			DataConnection conDefinition = Connection.GetConDefinition();
			if (conDefinition != null) {
				WarningNode logWriter = conDefinition.GetDriver();
				while (logWriter != null) {
					if (logWriter is WarningCollector) {
						List<ProviderWarning> logWarnings = ((WarningCollector)logWriter).GetWarnings();
						if (logWarnings != null) {
							warnings.AddRange(logWarnings);
						}
					}
					logWriter = logWriter.GetWrapped();
				}
			}
			return warnings;
		}

		/// <summary>
		/// Follows the same chain as GetWarnings and clears every WarningCollector found.
		/// </summary>
		public void ClearWarnings() {
			DataConnection conDefinition = Connection.GetConDefinition();
			if (conDefinition != null) {
				WarningNode logWriter = conDefinition.GetDriver();
				while (logWriter != null) {
					if (logWriter is WarningCollector) {
						((WarningCollector)logWriter).ClearWarnings();
					}
					logWriter = logWriter.GetWrapped();
				}
			}
		}

		/// <summary>
		/// Returns the SQLParser instance for the statement. The SQL parser is created on the first request
		/// and cached for future reference.
		/// </summary>
		/// <param name="commandText">statement for which a SQL parser is requested.</param>
		/// <returns>the SQLParser instance for the statement.</returns>
		internal override SqlParser GetSqlParser(String commandText) {
			// Dictionary lookups reject a null key, so a null command text throws
			// ArgumentNullException here.
			String key = commandText;
			SqlParser sqlSqlParser;
			if (_sqlParsers.TryGetValue(key, out sqlSqlParser)) {
				return (sqlSqlParser);
			}
			// Parsers are cached by command text, with keys compared ordinally and
			// case-sensitively.
			_sqlParsers.Add(key, SqlParser.Parse(commandText));
			return (_sqlParsers[key]);
		}

		internal override QueryStatement GetCDataStatement() {
			return _adoStatement;
		}

		internal override System.Collections.Hashtable GetContextVariables() {
			return _contextVariables;
		}

		/// <summary>
		/// Rebuilds Parameters from metadata: from the procedure parameter schema for
		/// StoredProcedure, or from the prepared statement for Text. Other command types leave the
		/// collection untouched. A null or empty CommandText throws before any change.
		/// </summary>
		internal void FillDeriveParameters() {
			String commandText = this.CommandText;
			if (String.IsNullOrEmpty(commandText))
				throw NetSuiteErrors.CreateExceptionWithText(500, MessageFormatter.Format("{0} property has not been initialized", new Object[] { "CommandText" }));
			try {
				if (_commandType == ((int)System.Data.CommandType.StoredProcedure)) {
					parameters.Clear();
					DataTable dataTable = this.Connection.GetSchema(SchemaCollectionNames.ProcedureParameters, new String[] { commandText });
					foreach (DataRow row in dataTable.Rows) {
							String param_name = row["PARAMETER_NAME"] as String;
							DbType dbType = TypeMapper.ToDbType(row["PROVIDER_TYPE"] as Type);
							NetSuiteParameter param = new NetSuiteParameter(param_name, dbType);
							// Mode "OUT" maps to Output and "INOUT" to InputOutput, compared
							// case-insensitively; any other mode, or a missing one, stays Input.
							String direction = row["PARAMETER_MODE"] as String;
							ParameterDirection pd = ParameterDirection.Input;
							if (direction != null) {
								StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
								if (direction.Equals("OUT", comparison))
									pd = ParameterDirection.Output;
								else if (direction.Equals("INOUT", comparison))
									pd = ParameterDirection.InputOutput;
							}
							param.Direction = pd;
							parameters.Add(param);
					}
				} else if (_commandType == ((int)System.Data.CommandType.Text)) {
					// Prepare must run first so the statement exists and carries the parsed
					// parameter metadata; if the connection is not open, no statement is created
					// and the collection is simply left empty.
					Prepare();
					parameters.Clear();
					if (_adoStatement != null && _adoStatement.GetCommandText() != null && _adoStatement.GetCommandText().getParams() != null) {
						StatementMetadata _params = _adoStatement.GetCommandText().getParams();
						List<ParameterDescriptor> paramList = new List<ParameterDescriptor>();
						ParameterDescriptorLoader.addParams(_params, paramList);
						foreach (ParameterDescriptor it in paramList) {
							// The collection was just cleared, so this check only skips later
							// descriptors that repeat a name already added from the same
							// statement.
							if (!parameters.Contains(it.getName()))
							{
								NetSuiteParameter param = new NetSuiteParameter(it.getName(), it.getDataType(), TypeMapper.ToParameterDirection(it.getDirection()));
								parameters.Add(param);
							}
						}
					}
				}
			} catch (Exception ex) {
				// Any failure, including one thrown by Prepare, is rethrown through WrapException.
				throw NetSuiteErrors.WrapException(ex);
			}
		}

		/// <summary>
		/// Converts Parameters into the cached descriptor list passed to Execute, reusing a
		/// descriptor already at the same index.
		/// </summary>
		internal override ParameterCache DeriveParameters() {
			ParameterCache cache = _parameterCache;
			NetSuiteParameterCollection parameterList = Parameters;

			// Reordering applies only to a parameterized statement whose first parameter's name
			// equals "?"; each placeholder takes the first parameter whose name, read from its
			// second character, matches the placeholder name. A placeholder with no match keeps
			// index -1 and is skipped, and unmatched parameters are dropped, so the ordered list
			// can be shorter than either input.
			if ((_adoStatement is ParameterizedStatement) && Parameters.Count > 0 && StringUtil.AreEqual(Parameters[0].GetParameterName(), "?", false)) {
				CommandInfo commandInfo = ((ParameterizedStatement)_adoStatement).GetCommandText();

				int paramCnt = commandInfo.GetParameterList().getCnt();
				int[] paramIdx = new int[paramCnt];
				for (int i = 0; i < paramCnt; i++) {
					ParameterInfo2 p = commandInfo.getRawP(i);
					paramIdx[i] = -1;
					for (int j = 0; j < Parameters.Count; j++) {
						NetSuiteParameter param = Parameters[j];
						if (StringUtil.MatchesFrom(param.GetParameterName(), 1, p.getName(), 0)) {
							paramIdx[i] = j;
							break;
						}
					}
				}
				NetSuiteParameterCollection orderedParemeters = new NetSuiteParameterCollection();
				for (int i = 0; i < paramCnt; i++) {
					if (paramIdx[i] >= 0)
					 orderedParemeters.Add(Parameters[paramIdx[i]]);
				}
				parameterList = orderedParemeters;
			}

			cache.SetParametersCount(parameterList.Count);

			int index = 0;
			foreach (NetSuiteParameter param in parameterList) {
				// ReturnValue parameters shrink the count and do not advance index, so the
				// remaining descriptors stay contiguous; for example three parameters with one
				// ReturnValue leave a count of 2 using slots 0 and 1.
				if (param.Direction == ParameterDirection.ReturnValue)
				{
					//Do not process the ReturnValue parameter if it exists.
					cache.SetParametersCount(cache.Count -1);
					continue;
				}
				// Directions are encoded as 0 for Input, 1 for Output and 2 for InputOutput; any
				// other direction keeps the Input value.
				int direction = (int)ParameterDirection.Input;
				switch (param.Direction) {
					case (ParameterDirection.Input):
						direction = 0;
						break;
					case (ParameterDirection.Output):
						direction = 1;
						break;
					case (ParameterDirection.InputOutput):
						direction = 2;
						break;
				}
				Object val = param.Value;

				if (param.Value is DateTime) {
					DateTime originalDateTime = (DateTime)param.Value;
					if (Connection != null) {
						bool dateTimeKindAsUtc = Connection.GetConDefinition().Options.DateTimeKindAsUtc;
						// With DateTimeKindAsUtc, Local and Unspecified values are converted to
						// UTC, and ToUniversalTime treats Unspecified as local time; without it,
						// only UTC values are converted to local time.
						if (dateTimeKindAsUtc && originalDateTime.Kind != DateTimeKind.Utc)
						{
							originalDateTime = originalDateTime.ToUniversalTime();
						} else if (!dateTimeKindAsUtc && originalDateTime.Kind == DateTimeKind.Utc)
						{
							originalDateTime = originalDateTime.ToLocalTime();
						}
					}
					val = new DateTimeValue(originalDateTime);
				} else if (param.Value is TimeSpan) {
					// With the UseRSBTime setting, the sub-second ticks (100 ns each) are
					// multiplied by 100 to give nanoseconds; for example 1.5 seconds leaves
					// 5,000,000 ticks, which becomes 500,000,000, and the largest remainder,
					// 9,999,999, gives 999,999,900, which still fits in Int32.
					if (GetUseRSBTime()) {
					TimeSpan interval = (TimeSpan)param.Value;
					val = TimeValueFactory.Create(interval.Hours, interval.Minutes, interval.Seconds, (Int32)(interval.Ticks % TimeSpan.TicksPerSecond) * 100);
					} else {
					TimeSpan intervalConst = (TimeSpan)param.Value;
					// Otherwise the interval is added to DateTimeConstants.BaseTicks to form a
					// DateTime marked with date kind 2, which the DbType check below may replace.
					DateTime newDateTime = new DateTime(intervalConst.Ticks + DateTimeConstants.BaseTicks);
					val = new DateTimeValue(newDateTime);
					((DateTimeValue)val).SetDateKind(2);
					}
				} else if (param.Value == DBNull.Value) {
					val = null;
				} else if (param.Value is byte[]) {
					byte[] bytes = (byte[])param.Value;
					val = new BinaryValue2(bytes);
				} else if (param.Value is System.IO.Stream) {
					System.IO.Stream stream = (System.IO.Stream)param.Value;
					val = (StreamValue)stream;
				}

				// An explicit DateTime, Date or Time DbType overrides the date kind set above:
				// kind 0, 1 or 2 respectively.
				if (val is DateTimeValue) {
					if (DbType.DateTime == param.DbType)
					{
						((DateTimeValue)val).SetDateKind(0);
					} else if (DbType.Date == param.DbType)
					{
						((DateTimeValue)val).SetDateKind(1);
					} else if (DbType.Time == param.DbType)
					{
						((DateTimeValue)val).SetDateKind(2);
					}
				}

				// Code 13 remains only when the value is null and the parameter type was not set
				// explicitly; streams use 1, and a DbType of Object is inferred from the runtime
				// type of the converted value.
				int sqlType = 13;
				if (val != null) {
					if (val is StreamValue) {
						sqlType = 1;
					} else {
						sqlType = (int)((param.DbType == DbType.Object) ? TypeMapper.ToDbType(val.GetType()) : param.DbType);
					}
				} else if (param.GetTypeExplicit()) {
					sqlType = (int)param.DbType;
				}
				ParameterDescriptor knownParam = cache.GetValue(index);
				if (null == knownParam) {
					if (val is StreamValue)
						knownParam = new ParameterDescriptor(param.GetUnprefixedName(), sqlType, direction, (StreamValue)val, param.Size);
					else
						knownParam = new ParameterDescriptor(param.GetUnprefixedName(), sqlType, direction, val);
					cache.SetValue(index, knownParam);
				} else {
					knownParam = cache.GetValue(index);
					knownParam.setName(param.GetUnprefixedName());
					knownParam.SetSqlType(sqlType);
					knownParam.setDirection(direction);
					if (val is StreamValue) {
						knownParam.SetVal((StreamValue)val, param.Size);
					} else {
						knownParam.SetVal(val);
					}
				}
				// Each descriptor gets the connection's info; this needs a connection, which every
				// execution path has already verified.
				knownParam.SetConnectionInfo(Connection.GetConDefinition().GetConnectionInfo());
				index++;
			}

			return cache;
		}

		#endregion
		#region ICloneable Members

		object ICloneable.Clone() {
			return new NetSuiteCommand(this);
		}

		#endregion
		#region Overrides

		/// <summary>
		/// Ends any chunked execution while ignoring its errors, then drops the statement, parsers,
		/// parameters and cache, so Parameters returns null afterwards.
		/// </summary>
		protected override void Close() {
			lock(this) {
				if(_adoStatement != null) {
					try {
					_adoStatement.EndChunkedCommandExecution();
					}catch(Exception) {}
					_adoStatement = null;
				}
				_sqlParsers = null;
				parameters = null;
				_parameterCache = null;
			}
			base.Close ();
		}
		#endregion
		#region Helper-Methods

		private static DataConnectionImpl DEFAULT_CONNECTION = new DataConnectionImpl(DriverMetadata.EditionName);
		/// <summary>
		/// Throws error 240 without a connection. A null or unpooled definition is replaced by the
		/// shared static DEFAULT_CONNECTION, with a fresh session state as the statement factory;
		/// otherwise the connection's own factory is used.
		/// </summary>
		private void VerifyConnectionPresentAndOpen() {
			if (Connection == null)
					throw NetSuiteErrors.CreateExceptionFromCode(240);

			DataConnection conDefinition = Connection.GetConDefinition();
			StatementFactory factory;
			if (conDefinition == null || !conDefinition.IsPooled()) {
				conDefinition = DEFAULT_CONNECTION;
				factory = conDefinition.CreateSessionState();
			} else {
				factory = Connection.GetADOConnectorFactory();
			}

		
			if (_adoStatement == null) {
				// create object for the first time
				_adoStatement = factory.createADOStatement(conDefinition, _commandType, _commandText);
				_adoStatement.SetCommandTimeout(_commandTimeout);
		}		else if (_commandText != null && !_commandText.Equals(_adoStatement.GetCommandText().GetCommandText())) {
				_adoStatement.EndChunkedCommandExecution();
				_adoStatement = factory.createADOStatement(conDefinition, _commandType, _commandText);
				_adoStatement.SetCommandTimeout(_commandTimeout);
			} else if(_adoStatement.GetConDefinition() != conDefinition)
				_adoStatement.SetConDefinition(conDefinition);

			_adoStatement.AddContextVariables(_contextVariables);

			// The statement reports which checks it needs as bit flags: bit 2 chooses Open over
			// Initialize and bit 4 requests license validation.
			int check = _adoStatement.GetConnCheckNeeds();
			if (!conDefinition.IsPooled()) {
				if ((check & 2) > 0)
				Connection.Open();
				else
				Connection.Initialize();
				// After opening or initializing, the statement is rebound to the connection's real
				// definition and its text, result behavior and client statement are rebuilt
				// against it.
				_adoStatement.SetConDefinition(Connection.GetConDefinition());
				_adoStatement.SetCommandText(_adoStatement.GetCommandText());
				_adoStatement.ApplyResultBehavior(_adoStatement.GetResultBehavior());
				_adoStatement.CreateClientStatement();
			}
			if ((check & 4) > 0) {
				Connection.ValidateLicense();
			}
		}

		/// <summary>
		/// Added only for CloseConnection readers, so closing such a reader also closes the
		/// connection.
		/// </summary>
		private void OnDataReaderClosed(Object sender, EventArgs e) {
			if (_adoStatement != null)
				_adoStatement.EndChunkedCommandExecution();
			if (Connection != null)
				Connection.Close();
		}

		private void OnSPOutputResultFetched(Object sender, EventArgs e) {
			// The sender must be an OutputParameterSource; both the reader event and
			// ExecuteNonQuery pass the result set itself.
			OutputParameterSource RS = (OutputParameterSource)sender;
			if (parameters != null) {
				foreach (NetSuiteParameter param in parameters) {
					try {
					// We must update *all* parameters of the "out" or "return value" type.
						if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput)
							param.Value = RS.GetOutputValue(param.GetUnprefixedName(), (int)param.DbType);
						if (param.Direction == ParameterDirection.ReturnValue)
							param.Value = RS.GetReturnValue((int)param.DbType);
						// A value that comes back as a raw result set is wrapped in an initialized
						// data reader, named after the parameter.
						if (param.Value is RawResultSet) {
							NetSuiteDataReader reader = new NetSuiteDataReader((RawResultSet)param.Value, param.GetUnprefixedName(), TypeMapper.ToResultBehavior(CommandBehavior.Default));
							reader.InitResultSet();
							param.Value = reader;
						}
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Defaults to false when there is no connection or the setting is absent.
		/// </summary>
		private Boolean GetUseRSBTime() {
			if (Connection == null)
				return false;
			return Connection.GetConDefinition().GetBoolSettingOrDefault(ConnectionFeature.UseRSBTime, false);
		}

		#endregion
	}
}
