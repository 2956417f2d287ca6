/*
 * Implements the provider's ADO.NET command: it turns command text, command type and parameters
 * into a provider statement, runs it, and returns a data reader, an affected-row count or a
 * scalar. Each execution path first calls VerifyConnectionPresentAndOpen, which creates or reuses
 * the cached statement and may open or initialize the connection. DeriveParameters then converts
 * the public parameter collection into a reusable ParameterCache, and output and return values
 * flow back into the parameters through OnSPOutputResultFetched. Begin/End pairs run executions on
 * delegates, with a lock-guarded flag that allows one pending asynchronous request per command,
 * and Close releases the statement and drops the caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.IO;
using ConnectionProperties;

namespace System.Data.CData.OracleSalesCloud {
    /// <summary>
    /// Each instance holds at most one statement in _adoStatement, and that statement is replaced
    /// whenever CommandText no longer matches the text the statement reports.
    /// </summary>
    [Designer("System.Data.CData.OracleSalesCloud.OracleSalesCloudCommandDesigner, System.Data.CData.OracleSalesCloud.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class OracleSalesCloudCommand : CommandBase, IDbCommand, IDisposable, ICloneable {
        private OracleSalesCloudConnection provideroraclesalescloudConnection;
        /// <summary>
        /// Created lazily by Prepare or VerifyConnectionPresentAndOpen, which both call s with the
        /// current timeout right after building it. It stays null until one of them runs.
        /// </summary>
        private AdoStatement _adoStatement;
        /// <summary>
        /// Each delegate is kept between a Begin call and its End call so EndInvoke is called on
        /// the same instance. A new Begin of the same kind overwrites it.
        /// </summary>
        private NonQueryEventHandler _nonQueryEvent;
        private ReaderQueryEventHandler _readerQueryEvent;

        #region Public Properties

        /// <summary>
        /// Returns a fixed string, and the setter discards any value assigned.
        /// </summary>
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutOracleSalesCloudConnectionTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("CData ODBC Driver for Oracle Sales 2024 - www.cdata.example")]
        public string About { get { string a = "CData ADO.NET Provider for Oracle Sales 2024 [Build 9175]"; return a; } set { } }

        /// <summary>
        /// All constructors chain to the three-argument one, so a parameterless command starts with
        /// a null CommandText rather than the empty-string field default.
        /// </summary>
        public OracleSalesCloudCommand() : this(null, null) { }
        public OracleSalesCloudCommand(string commandText) : this(commandText, null) { }
        /// <summary>
        /// Copies settings from cmd and fills this command's own collection with Clone() of each
        /// source parameter. Connection and Transaction are the same object references as in the
        /// source.
        /// </summary>
        public OracleSalesCloudCommand(OracleSalesCloudCommand cmd)
            : this(cmd.CommandText, cmd.Connection) {
            CommandTimeout = cmd.CommandTimeout;
            CommandType = cmd.CommandType;
            DesignTimeVisible = cmd.DesignTimeVisible;
            Transaction = cmd.Transaction;
            UpdatedRowSource = cmd.UpdatedRowSource;
            foreach (OracleSalesCloudParameter parameter in cmd.Parameters)
                Parameters.Add(parameter.Clone());
        }

        #endregion
        public OracleSalesCloudCommand(string commandText, OracleSalesCloudConnection connection) : this(commandText, connection, null) { }

        #region Constructors

        /// <summary>
        /// These initializers run before the chained constructor body, so the values assigned there
        /// (text, connection, transaction) override the defaults.
        /// </summary>
        internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
        private OracleSalesCloudTransaction transaction = null;
        private OracleSalesCloudParameterCollection parameters = new OracleSalesCloudParameterCollection();
        private bool _designTimeVisible = true;
        private string _commandText = "";
        private int _commandTimeout = 0;
        /// <summary>
        /// Stored as an int and cast back in the CommandType property. FillDeriveParameters and the
        /// statement factories receive this int form.
        /// </summary>
        private int _commandType = (int)CommandType.Text;
        /// <summary>
        /// Guards only _pendingAsyncRequest. Reader and non-query Begin calls share the flag, so
        /// one outstanding asynchronous call of either kind makes any other Begin throw until the
        /// matching End runs.
        /// </summary>
        private object SyncObject = new object();
        private bool _pendingAsyncRequest = false;
        /// <summary>
        /// Reused across executions: DeriveParameters calls H on it and then fills or overwrites
        /// its entries by position.
        /// </summary>
        private ParameterCache _parameterCache = new ParameterCache();
        private ContextVariables<string, string> _contextVariables = new ContextVariables<string, string>();
        /// <summary>
        /// The parser dictionary is created here with ordinal keys. The property setters store
        /// arguments as given, so any of them may be null.
        /// </summary>
        public OracleSalesCloudCommand(string commandText, OracleSalesCloudConnection connection, OracleSalesCloudTransaction transaction) {
            _sqlParsers = new Dictionary<string, SqlParser>(StringComparer.Ordinal);
            Connection = connection;
            CommandText = commandText;
            Transaction = transaction;
        }

        #endregion

        #region Properties

        public override string CommandText { get { string a = _commandText; return a; } set { _commandText = value; } }

        /// <summary>
        /// The setter casts, so assigning a DbConnection of another type throws
        /// InvalidCastException.
        /// </summary>
        protected override DbConnection DbConnection { get { DbConnection a = provideroraclesalescloudConnection; return a; } set { provideroraclesalescloudConnection = (OracleSalesCloudConnection)value; } }

        public OracleSalesCloudConnection Connection { get { OracleSalesCloudConnection a = provideroraclesalescloudConnection; return a; } set { provideroraclesalescloudConnection = value; } }

        /// <summary>
        /// Only a statement that already exists is updated. A statement created later receives
        /// _commandTimeout when it is built.
        /// </summary>
        public override int CommandTimeout {
            get { int a = _commandTimeout; return a; }
            set {
                _commandTimeout = value;
                if (_adoStatement != null)
                    _adoStatement.s(_commandTimeout);
            }
        }

        public override CommandType CommandType { get { CommandType a = (CommandType)_commandType; return a; } set { _commandType = (int)value; } }

        protected override DbParameterCollection DbParameterCollection { get { DbParameterCollection a = Parameters; return a; } }

        public OracleSalesCloudParameterCollection Parameters { get { OracleSalesCloudParameterCollection a = parameters; return a; } }

        [DefaultValue(true)]
        [DesignOnly(true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override bool DesignTimeVisible { get { bool a = _designTimeVisible; return a; } set { _designTimeVisible = value; } }

        /// <summary>
        /// The setter casts to OracleSalesCloudTransaction, so a transaction of another provider
        /// type throws InvalidCastException.
        /// </summary>
        protected override DbTransaction DbTransaction { get { DbTransaction a = Transaction; return a; } set { Transaction = (OracleSalesCloudTransaction)value; } }

        public OracleSalesCloudTransaction Transaction { get { OracleSalesCloudTransaction a = transaction; return a; } set { transaction = value; } }

        public override UpdateRowSource UpdatedRowSource { get { UpdateRowSource a = updatedRowSource; return a; } set { updatedRowSource = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing before any statement has been created.
        /// </summary>
        public override void Cancel() {
            if (_adoStatement != null)
                _adoStatement.hl();
        }

        protected override DbParameter CreateDbParameter() { DbParameter a = new OracleSalesCloudParameter(); return a; }

        public new OracleSalesCloudParameter CreateParameter() { OracleSalesCloudParameter a = new OracleSalesCloudParameter(); return a; }

        public override int ExecuteNonQuery() { int a = ExecuteNonQuery(CommandBehavior.Default); return a; }

        /// <summary>
        /// Runs with SingleRow and returns column 0 of the first row, or null when no row comes
        /// back. The using block disposes the reader before returning.
        /// </summary>
        public override object ExecuteScalar() {
            VerifyConnectionPresentAndOpen();
            using (DbDataReader dataReader = ExecuteReader(CommandBehavior.SingleRow))
                if (dataReader.Read())
                    return dataReader.GetValue(0);
            return null;
        }

        public IAsyncResult BeginExecuteNonQuery() {
            IAsyncResult a = BeginExecuteNonQuery(CommandBehavior.Default, null, null);
            return a;
        }

        public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
            IAsyncResult a = BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
            return a;
        }

        /// <summary>
        /// The flag is cleared before EndInvoke, so an exception raised by the execution surfaces
        /// from this call after the command is already free for another Begin.
        /// </summary>
        public int EndExecuteNonQuery(IAsyncResult asyncResult) {
            lock (SyncObject) _pendingAsyncRequest = false;
            int a = _nonQueryEvent.EndInvoke(asyncResult);
            return a;
        }

        /// <summary>
        /// Names are lower-cased, so variables are matched case-insensitively; setting a name twice
        /// replaces its value.
        /// </summary>
        public void SetContextVariable(string variableName, string variableValue) { _contextVariables[variableName.ToLower()] = variableValue; }

        /// <summary>
        /// DbCommand.ExecuteReader overloads end here, which is why the public ExecuteReader
        /// methods can cast their result to OracleSalesCloudDataReader.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { DbDataReader a = ExecuteDataReader(behavior); return a; }

        /// <summary>
        /// Order: verify and prepare the statement, convert the behavior once with TypeMapper.y,
        /// run the statement with the derived parameters, then wrap the result set in a reader. The
        /// reader is given the output-parameter callback and the optional close handler.
        /// </summary>
        private OracleSalesCloudDataReader ExecuteDataReader(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            try {
                OracleSalesCloudDataReader a = null;
                // Only with CommandBehavior.CloseConnection does closing the reader also release
                // the statement and close the connection. Otherwise cleanup is null and the
                // subscription below adds nothing.
                EventHandler cleanup = (behavior & CommandBehavior.CloseConnection) != 0 ? new EventHandler(OnDataReaderClosed) : null;
                _adoStatement.a(TypeMapper.y(behavior));
                // When T() returns null the reader is named DefaultNames.bwf. Otherwise it takes
                // T().N().
                string tableName = _adoStatement.T() == null ? DefaultNames.bwf : _adoStatement.T().N();
                ResultSet results = _adoStatement.Aq(DeriveParameters());
                a = new OracleSalesCloudDataReader(results, tableName, TypeMapper.y(behavior));
                if (_adoStatement.i())
                    a.s(1);
                a.n(new EventHandler(OnSPOutputResultFetched));
                a.Closed += cleanup;
                a.J(Connection.C().Rj());
                a.L();
                return a;
            }
            catch (Exception ex) {
                // An exception whose InnerException is a DbException is rethrown unchanged. Any
                // other exception is wrapped as error 500 with its message embedded, keeping the
                // original as the inner exception.
                if (ex.InnerException is DbException)
                    throw;
                else
                    throw ErrorMessages.BuildException(500, MessageFormatter.R("Could not execute the specified command: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// The affected-row count is taken from the result before any output callbacks run, and a
        /// null result yields 0. Output values are copied into parameters through
        /// OnSPOutputResultFetched, either once for an OutputResult or for each part of a
        /// MultiResultCursor.
        /// </summary>
        private int ExecuteNonQuery(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            ResultSet results = null;
            try {
                int num;
                _adoStatement.a(TypeMapper.y(behavior));
                results = _adoStatement.Aq(DeriveParameters());
                if (results != null) {
                    num = results.WV();
                    if (results is MultiResultCursor) {
                        MultiResultCursor cursor = (MultiResultCursor)results;
                        // The loop body runs at least once, calls back only for parts where pm()
                        // is true, and continues while lz() returns true.
                        do {
                            if (cursor.pm())
                                OnSPOutputResultFetched(cursor, new EventArgs());
                        }
                        while (cursor.lz());
                    } else if (results is OutputResult)
                        OnSPOutputResultFetched(results, new EventArgs());
                } else
                    num = 0;
                return num;
            }
            catch (Exception ex) {
                if (ex.InnerException is DbException)
                    throw;
                else
                    throw ErrorMessages.BuildException(500, MessageFormatter.R("Could not execute the specified command: {0}", ex.Message), ex);
            }
            finally {
                // Runs on success and on failure. The result is always given We(), and the
                // statement is given hp() only when Q() returns null.
                if (results != null)
                    results.We();
                if (_adoStatement.Q() == null)
                    _adoStatement.hp();
            }
        }

        /// <summary>
        /// The check and set happen under one lock, so two threads calling Begin at once cannot
        /// both pass. The delegate targets the private ExecuteNonQuery, whose signature matches
        /// NonQueryEventHandler.
        /// </summary>
        private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
            lock (SyncObject) {
                if (_pendingAsyncRequest)
                    throw ErrorMessages.CreateErrorWithText(500, MessageFormatter.R("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
                else
                    _pendingAsyncRequest = true;
            }
            _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
            IAsyncResult result = _nonQueryEvent.BeginInvoke(behavior, callback, state);
            return result;
        }

        /// <summary>
        /// Closes this command's previous reader if it is still open, so at most one reader
        /// obtained through these overloads is open at a time. ActiveReader is the field shared
        /// with CommandBase.
        /// </summary>
        public new OracleSalesCloudDataReader ExecuteReader() {
            if (ActiveReader != null && !ActiveReader.IsClosed)
                ActiveReader.Close();
            ActiveReader = base.ExecuteReader();
            return (OracleSalesCloudDataReader)ActiveReader;
        }

        public new OracleSalesCloudDataReader ExecuteReader(CommandBehavior behavior) {
            if (ActiveReader != null && !ActiveReader.IsClosed)
                ActiveReader.Close();
            ActiveReader = base.ExecuteReader(behavior);
            return (OracleSalesCloudDataReader)ActiveReader;
        }

        public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
            IAsyncResult a = BeginExecuteReader(null, null, behavior);
            return a;
        }

        public IAsyncResult BeginExecuteReader() {
            IAsyncResult a = BeginExecuteReader(null, null, CommandBehavior.Default);
            return a;
        }

        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
            IAsyncResult a = BeginExecuteReader(callback, state, CommandBehavior.Default);
            return a;
        }

        /// <summary>
        /// The delegate binds to the public ExecuteReader(CommandBehavior), so asynchronous reads
        /// also close any earlier active reader before executing.
        /// </summary>
        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
            lock (SyncObject) {
                if (_pendingAsyncRequest)
                    throw ErrorMessages.CreateErrorWithText(500, MessageFormatter.R("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
                else
                    _pendingAsyncRequest = true;
            }
            _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
            IAsyncResult result = _readerQueryEvent.BeginInvoke(behavior, callback, state);
            return result;
        }

        public OracleSalesCloudDataReader EndExecuteReader(IAsyncResult asyncResult) {
            lock (SyncObject) _pendingAsyncRequest = false;
            OracleSalesCloudDataReader a = _readerQueryEvent.EndInvoke(asyncResult);
            return a;
        }


        /// <summary>
        /// Returns without effect unless a connection is present and Open. Only a change of command
        /// text rebuilds an existing statement; with a null CommandText an existing statement is
        /// kept as is. Context variables are applied on every call.
        /// </summary>
        public override void Prepare() {
            if (Connection == null || Connection.State != ConnectionState.Open)
                return;
            if (_adoStatement == null) {
                _adoStatement = provideroraclesalescloudConnection.R(_commandType, _commandText);
                _adoStatement.s(_commandTimeout);
            }
            else if (_commandText != null && !_commandText.Equals(_adoStatement.L().N())) {
                _adoStatement.hp();
                _adoStatement = provideroraclesalescloudConnection.R(_commandType, _commandText);
                _adoStatement.s(_commandTimeout);
            }
            _adoStatement.F(_contextVariables);
            _adoStatement.hW();
        }

        public void BuildParameters() {
        }

        /// <summary>
        /// Walks the node chain from lW() through ft(), collecting the lists held by WarningSink
        /// nodes in chain order. Returns an empty list when the connection has no schema
        /// connection.
        /// </summary>
        public List<ConnectionWarning> GetWarnings() {
            List<ConnectionWarning> a = new List<ConnectionWarning>();
            SchemaConnection connectionData = Connection.C();
            if (connectionData != null) {
                WarningNode dcr = connectionData.lW();
                while (dcr != null) {
                    if (dcr is WarningSink) {
                        List<ConnectionWarning> list = ((WarningSink)dcr).B();
                        if (list != null)
                            a.AddRange(list);
                    }
                    dcr = dcr.ft();
                }
            }
            return a;
        }

        /// <summary>
        /// Uses the same walk as GetWarnings and calls O on each WarningSink node it finds.
        /// </summary>
        public void ClearWarnings() {
            SchemaConnection connectionData = Connection.C();
            if (connectionData != null) {
                WarningNode dcr = connectionData.lW();
                while (dcr != null) {
                    if (dcr is WarningSink)
                        ((WarningSink)dcr).O();
                    dcr = dcr.ft();
                }
            }
        }
        #endregion

        #region Private Methods and Properties

        private Dictionary<string, SqlParser> _sqlParsers;

        /// <summary>
        /// Once cached, a parser is returned for every later call with the identical text.
        /// </summary>
        internal override SqlParser GetSqlParser(string commandText) {
            string key = commandText;
            SqlParser sqlParser;
            if (_sqlParsers.TryGetValue(key, out sqlParser))
                return sqlParser;
            else {
                // Parsers are cached per command text using ordinal keys, so texts differing
                // only in case get their own parser.
                _sqlParsers.Add(key, SqlParser.g(commandText));
                return _sqlParsers[key];
            }
        }

        internal override AdoStatement GetCDataStatement() { AdoStatement a = _adoStatement; return a; }

        internal override Hashtable GetContextVariables() { Hashtable a = _contextVariables; return a; }

        /// <summary>
        /// A null or empty CommandText throws before the try, so that error is not passed through
        /// WrapException. Other command types, such as TableDirect, leave the collection unchanged,
        /// and any failure inside the try is rethrown through ErrorMessages.WrapException.
        /// </summary>
        internal void FillDeriveParameters() {
            string cmdText = CommandText;
            if (string.IsNullOrEmpty(cmdText))
                throw ErrorMessages.CreateErrorWithText(500, MessageFormatter.R("{0} property has not been initialized", "CommandText"));
            try {
                if (_commandType == (int)CommandType.StoredProcedure)
                {
                    parameters.Clear();
                    // Parameters are rebuilt from the schema rows for the procedure named by
                    // CommandText, in the order the rows arrive.
                    DataTable dataTable = Connection.GetSchema(SchemaCollectionNames.u, new string[] { cmdText });
                    foreach (DataRow row in dataTable.Rows) {
                        string paramName = row["PARAMETER_NAME"] as string;
                        DbType providerType = TypeMapper.U(row["PROVIDER_TYPE"] as Type);
                        OracleSalesCloudParameter parameter = new OracleSalesCloudParameter(paramName, providerType);

                        string cdataDirection = row["PARAMETER_MODE"] as string;
                        // The mode is compared ignoring case: "OUT" maps to Output and "INOUT" to
                        // InputOutput. A null or any other value, such as "IN", stays Input.
                        ParameterDirection direction = ParameterDirection.Input;
                        if (cdataDirection != null) {
                            StringComparison ic = StringComparison.InvariantCultureIgnoreCase;
                            if (cdataDirection.Equals("OUT", ic))
                                direction = ParameterDirection.Output;
                            else if (cdataDirection.Equals("INOUT", ic))
                                direction = ParameterDirection.InputOutput;
                        }
                        parameter.Direction = direction;
                        parameters.Add(parameter);
                    }
                }
                else if (_commandType == (int)CommandType.Text)
                {
                    // Prepare runs first so the statement matches the current text. If the
                    // connection is not open, Prepare returns early and any previously built
                    // statement is used.
                    Prepare();
                    parameters.Clear();
                    if (_adoStatement != null && _adoStatement.L() != null && _adoStatement.L().U() != null)
                    {
                        ParameterSetSource statementType = _adoStatement.L().U();
                        List<ParameterDefinition> parameterInfos = new List<ParameterDefinition>();
                        ParameterBinder.b(statementType, parameterInfos);
                        foreach (ParameterDefinition paramInfo in parameterInfos)
                        {
                            // A name that appears more than once in the statement yields a single
                            // parameter, taken from its first occurrence.
                            if (!parameters.Contains(paramInfo.a()))
                            {
                                OracleSalesCloudParameter parameter = new OracleSalesCloudParameter(paramInfo.a(), paramInfo.R(), TypeMapper.M(paramInfo.E()));
                                parameters.Add(parameter);
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                throw ErrorMessages.WrapException(e);
            }
        }

        /// <summary>
        /// Converts the public parameters into positional entries of the shared ParameterCache and
        /// returns that same cache object, so the statement sees values as of this call.
        /// </summary>
        internal override ParameterCache DeriveParameters() {
            ParameterCache data = _parameterCache;
            OracleSalesCloudParameterCollection paramList = Parameters;
            // Procedure statements whose first parameter name passes PropertyNameValidator.ss
            // against "?" are reordered to follow the procedure's argument order. For each
            // argument, the first parameter matched by PropertyNameValidator.N is recorded, or -1
            // when none matches.
            if ((_adoStatement is ProcedureStatement) && Parameters.Count > 0 && PropertyNameValidator.ss(Parameters[0].GetParameterName(), "?", false)) {
                ProcedureInfo info = ((ProcedureStatement)_adoStatement).i();
                int count = info.O().Ap();
                int[] markerPositions = new int[count];
                for (int i = 0; i < count; ++i) {
                    ProcedureArgument paramDef = info.D(i);
                    markerPositions[i] = -1;
                    for (int j = 0; j < Parameters.Count; ++j) {
                        OracleSalesCloudParameter p = Parameters[j];
                        if (PropertyNameValidator.N(p.GetParameterName(), 1, paramDef.dd(), 0)) {
                            markerPositions[i] = j;
                            break;
                        }
                    }
                }
                // Unmatched arguments are dropped. Example: markerPositions [1, -1, 0] yields a
                // list of Parameters[1] followed by Parameters[0].
                paramList = new OracleSalesCloudParameterCollection();
                for (int i = 0; i < count; ++i) {
                    if (markerPositions[i] >= 0)
                        paramList.Add(Parameters[markerPositions[i]]);
                }
            }
            data.H(paramList.Count);
            int currPos = 0;
            foreach (OracleSalesCloudParameter parameter in paramList) {
                // A ReturnValue parameter gets no position: H is called with one less than the
                // current count and currPos does not advance. Later parameters therefore take
                // consecutive positions.
                if (parameter.Direction == ParameterDirection.ReturnValue)
                    data.H(data.get_Count() - 1);
                else {
                    // Input becomes 0, Output 1 and InputOutput 2. ReturnValue never reaches this
                    // switch.
                    int mode = 1;
                    switch (parameter.Direction) {
                        case ParameterDirection.Input:
                            mode = 0;
                            break;
                        case ParameterDirection.Output:
                            mode = 1;
                            break;
                        case ParameterDirection.InputOutput:
                            mode = 2;
                            break;
                    }

                    object raw = parameter.Value;
                    // With useUtc, Local or Unspecified values are converted with ToUniversalTime;
                    // without it, UTC values are converted with ToLocalTime. Values that already
                    // match are left alone, and no conversion happens without a connection.
                    if (parameter.Value is DateTime) {
                        DateTime date = (DateTime)parameter.Value;
                        if (Connection != null) {
                            bool useUtc = Connection.C().k.bze;
                            if (useUtc && date.Kind != DateTimeKind.Utc)
                                date = date.ToUniversalTime();
                            else if (!useUtc && date.Kind == DateTimeKind.Utc)
                                date = date.ToLocalTime();
                        }
                        raw = new DateTimeValue(date);
                    }
                    else if (parameter.Value is TimeSpan) {
                        if (GetUseRSBTime()) {
                            TimeSpan span = (TimeSpan)parameter.Value;
                            // Ticks % 10000000 keeps the sub-second ticks, and each tick is 100
                            // ns. Example: 1.5 s is 15,000,000 ticks, leaving 5,000,000, which
                            // becomes 500,000,000.
                            raw = TimeValueFactory.e(span.Hours, span.Minutes, span.Seconds, (int)(span.Ticks % 10000000) * 100); // in nanoseconds
                        }
                        else {
                            TimeSpan span = (TimeSpan)parameter.Value;
                            // Without UseRSBTime, the span is shifted by DateOffset.G ticks and
                            // marked with fo(2), the same argument the DbType.Time branch below
                            // uses.
                            DateTime date = new DateTime(span.Ticks + DateOffset.G);
                            raw = new DateTimeValue(date);
                            ((DateTimeValue)raw).fo(2);
                        }
                    }
                    else if (parameter.Value == DBNull.Value)
                        raw = null;
                    else if (parameter.Value is byte[]) {
                        byte[] bytes = (byte[])parameter.Value;
                        raw = new BinaryValue(bytes);
                    }
                    else if (parameter.Value is Stream) {
                        Stream stream = (Stream)parameter.Value;
                        raw = (StreamValue)stream;
                    }
                    // An explicit DbType of DateTime, Date or Time sets fo(0), fo(1) or fo(2),
                    // overriding the fo(2) set above for a TimeSpan. With any other DbType the
                    // earlier marking stays.
                    if (raw is DateTimeValue) {
                        if (DbType.DateTime == parameter.DbType)
                            ((DateTimeValue)raw).fo(0);
                        else if (DbType.Date == parameter.DbType)
                            ((DateTimeValue)raw).fo(1);
                        else if (DbType.Time == parameter.DbType)
                            ((DateTimeValue)raw).fo(2);
                    }

                    // map data type
                    int sqlType = 13;
                    // Streams use type 1. DbType.Object infers the type from the runtime type of
                    // raw, which is the wrapper type for dates and binary data; any other DbType
                    // is passed as its enum value. A null raw keeps 13 unless DbType was set
                    // explicitly.
                    if (raw != null) {
                        if (raw is StreamValue)
                            sqlType = 1;
                        else
                            sqlType = (int)(parameter.DbType == DbType.Object ? TypeMapper.U(raw.GetType()) : parameter.DbType);
                    }
                    else if (parameter.IsDbTypeExplicit())
                        sqlType = (int)parameter.DbType;

                    // set parameter data
                    ParameterDefinition apid = data.x(currPos);
                    // Entries are created only for empty positions. An existing entry is updated
                    // in place, so the cache built on an earlier execution is reused; streams also
                    // carry parameter.Size.
                    if (apid == null) {
                        if (raw is StreamValue)
                            apid = new ParameterDefinition(parameter.GetNameWithoutPrefix(), sqlType, mode, (StreamValue)raw, parameter.Size);
                        else
                            apid = new ParameterDefinition(parameter.GetNameWithoutPrefix(), sqlType, mode, raw);
                        data.O(currPos, apid);
                    }
                    else {
                        apid = data.x(currPos);
                        apid.H(parameter.GetNameWithoutPrefix());
                        apid.y(sqlType);
                        apid.L(mode);
                        if (raw is StreamValue)
                            apid.K((StreamValue)raw, parameter.Size);
                        else
                            apid.j(raw);
                    }
                    apid.i(Connection.C().lI());
                    currPos++;
                }
            }
            return data;
        }

        /// <summary>
        /// Builds the copy through the copy constructor, so the clone starts without a statement,
        /// parsers or a parameter cache of its own state.
        /// </summary>
        object ICloneable.Clone() { object a = new OracleSalesCloudCommand(this); return a; }

        /// <summary>
        /// Runs under a lock on this command from Dispose(true). Errors from releasing the
        /// statement are ignored, and afterwards Parameters returns null and the parser and
        /// parameter caches are gone.
        /// </summary>
        protected override void Close() {
            lock (this) {
                if (_adoStatement != null) {
                    try { _adoStatement.hp(); }
                    catch { }
                    _adoStatement = null;
                }
                _sqlParsers = null;
                parameters = null;
                _parameterCache = null;
            }
            base.Close();
        }

        /// <summary>
        /// Throws error 240 without a connection. When the connection's schema connection is
        /// missing or its U() is false, the shared DEFAULT_CONNECTION and its factory are used
        /// instead.
        /// </summary>
        private void VerifyConnectionPresentAndOpen() {
            if (Connection == null)
                throw ErrorMessages.CreateError(240);
            SchemaConnection cData = Connection.C();
            StatementFactory cd;
            if (cData != null && cData.U()) {
                cd = Connection.s();
            }
            else {
                cData = DEFAULT_CONNECTION;
                cd = cData.lG();
            }
            // The statement is built when missing, rebuilt when the text changed, and otherwise
            // rebound with U when R() is not the same object as cData.
            if (_adoStatement == null) {
                _adoStatement = cd.nG(cData, _commandType, _commandText);
                _adoStatement.s(_commandTimeout);
            }
            else if (_commandText != null && !_commandText.Equals(_adoStatement.L().N())) {
                _adoStatement.hp();
                _adoStatement = cd.nG(cData, _commandType, _commandText);
                _adoStatement.s(_commandTimeout);
            }
            else if (!ReferenceEquals(_adoStatement.R(), cData))
                _adoStatement.U(cData);
            _adoStatement.F(_contextVariables);

            int rv = _adoStatement.ht();
            // This block runs only on the DEFAULT_CONNECTION path, and only if that object's U()
            // is false. Bit 2 of rv chooses Open over Initialize, and the statement is then
            // rebound to the connection's own schema connection.
            if (!cData.U()) {
                if ((rv & 2) > 0)
                    Connection.Open();
                else
                    Connection.Initialize();
                _adoStatement.U(Connection.C());
                _adoStatement.Ak(_adoStatement.L());
                _adoStatement.D(_adoStatement.E());
                _adoStatement.hG();
            }
            // Bit 4 of rv is checked on every path. Example: rv 6 on the fallback path opens the
            // connection and then calls ValidateLicense.
            if ((rv & 4) > 0)
                Connection.ValidateLicense();
        }

        /// <summary>
        /// Subscribed only for CommandBehavior.CloseConnection. It releases the statement and
        /// closes the connection when the reader closes.
        /// </summary>
        private void OnDataReaderClosed(object sender, EventArgs e) {
            if (_adoStatement != null)
                _adoStatement.hp();
            if (Connection != null)
                Connection.Close();
        }

        /// <summary>
        /// Output and InputOutput values are read by name without prefix, and ReturnValue through
        /// lC, both using the parameter's DbType. A ResultSet value is replaced with a reader on
        /// it, and an exception for one parameter leaves its value unchanged and moves on to the
        /// next.
        /// </summary>
        private void OnSPOutputResultFetched(object sender, EventArgs e) {
            OutputResult sp = (OutputResult)sender;
            if (parameters != null) {
                foreach (OracleSalesCloudParameter parameter in parameters) {
                    try {
                        if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
                            parameter.Value = sp.nG(parameter.GetNameWithoutPrefix(), (int)parameter.DbType);
                        if (parameter.Direction == ParameterDirection.ReturnValue)
                            parameter.Value = sp.lC((int)parameter.DbType);
                        if (parameter.Value is ResultSet) {
                            ResultSet rs = (ResultSet)parameter.Value;
                            OracleSalesCloudDataReader resultSet = new OracleSalesCloudDataReader(rs, parameter.GetNameWithoutPrefix(), TypeMapper.y(CommandBehavior.Default));
                            resultSet.L();
                            parameter.Value = resultSet;
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Returns false with no connection. Otherwise it reads ProviderOption.UseRSBTime with
        /// false as the default.
        /// </summary>
        private bool GetUseRSBTime() {
            bool a;
            if (Connection == null)
                a = false;
            else
                a = Connection.C().nW(ProviderOption.UseRSBTime, false);
            return a;
        }

        /// <summary>
        /// Static, so every command of this type that falls back in VerifyConnectionPresentAndOpen
        /// shares this single instance.
        /// </summary>
        private static DataSessionImpl DEFAULT_CONNECTION = new DataSessionImpl(DefaultSettings.I);

        /// <summary>
        /// These delegate types exist so the Begin/End methods can run executions through
        /// BeginInvoke and EndInvoke.
        /// </summary>
        private delegate int NonQueryEventHandler(CommandBehavior behavior);

        private delegate OracleSalesCloudDataReader ReaderQueryEventHandler(CommandBehavior behavior);
        #endregion
    }
}
