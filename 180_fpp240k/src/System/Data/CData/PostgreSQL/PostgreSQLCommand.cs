/*
 * Implements an ADO.NET command for the PostgreSQL provider: it holds the command text, type,
 * timeout, transaction and parameters, and runs them through a statement object kept in
 * _adoStatement. Before each run, VerifyConnectionPresentAndOpen creates that statement, reuses
 * it, or rebuilds it when the text has changed, then applies the context variables.
 * DeriveParameters then turns the bound parameters into a cached list for the statement. After
 * execution, OnSPOutputResultFetched copies output and return values back into Parameters. The
 * Begin/End async pairs share one pending flag under SyncObject, so only one asynchronous
 * operation can run per command at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Transactions;

using fpp240k = System.Data.CData.PostgreSQL;

namespace System.Data.CData.PostgreSQL {
    [Designer("System.Data.CData.PostgreSQL.PostgreSQLCommandDesigner, System.Data.CData.PostgreSQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class PostgreSQLCommand : fpp240k.Lr, IDbCommand, IDisposable, ICloneable {
        /// <summary>
        /// Backing store for both Connection and DbConnection. The DbConnection setter casts, so
        /// assigning a connection of another provider type throws InvalidCastException, while null
        /// is accepted.
        /// </summary>
        private PostgreSQLConnection providerpostgresqlConnection;
        /// <summary>
        /// Created lazily by Prepare or VerifyConnectionPresentAndOpen and rebuilt when CommandText
        /// no longer matches the text it was built from. Close releases it and sets it to null.
        /// </summary>
        private fpp240k.LTX _adoStatement;
        internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
        private PostgreSQLTransaction transaction = null;
        private PostgreSQLParameterCollection parameters = new PostgreSQLParameterCollection();
        private bool _designTimeVisible = true;
        private string _commandText = "";
        private int _commandTimeout = 0;
        /// <summary>
        /// Kept as the int value of CommandType; the initial 1 equals CommandType.Text. The field
        /// is also passed unchanged to the statement factories.
        /// </summary>
        private int _commandType = 1;
        private NonQueryEventHandler _nonQueryEvent;
        /// <summary>
        /// Guards only _pendingAsyncRequest; the statement itself is not locked during execution.
        /// </summary>
        private object SyncObject = new object();
        /// <summary>
        /// Set by BeginExecuteNonQuery or BeginExecuteReader and cleared by the matching End call.
        /// One flag covers both kinds, so a pending reader also blocks a new non-query.
        /// </summary>
        private bool _pendingAsyncRequest = false;
        private ReaderQueryEventHandler _readerQueryEvent;
        /// <summary>
        /// Reused across executions by DeriveParameters, which updates existing slots in place
        /// rather than allocating new entries each time.
        /// </summary>
        private fpp240k.eHH _parameterCache = new fpp240k.eHH();
        /// <summary>
        /// Keys are lower-cased by SetContextVariable; the table is pushed to the statement on
        /// every Prepare and on every execution.
        /// </summary>
        private fpp240k.ese<string, string> _contextVariables = new fpp240k.ese<string, string>();
        /// <summary>
        /// Created in the three-argument constructor, which every other constructor chains to, so
        /// it is never null before Close.
        /// </summary>
        private Dictionary<string, fpp240k.eKJ> _sqlParsers;

        private static fpp240k.Bw DEFAULT_CONNECTION = new fpp240k.Bw(fpp240k.LK.qg);

        /// <summary>
        /// The getter always returns fixed text and the setter discards its value, so the property
        /// is read-only in effect.
        /// </summary>
        [ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page."), Editor(typeof(AboutPostgreSQLConnectionTypeEditor), typeof(UITypeEditor)), DefaultValue("CData ODBC Driver for PostgreSQL 2024 - www.vendor.example")]
        public string About {
            get {
                return "CData ADO.NET Provider for PostgreSQL 2024 [Build 9175]";
            }
            set {
            }
        }

        public PostgreSQLCommand()
            : this(null, null) {
        }

        public PostgreSQLCommand(String commandText)
            : this(commandText, null) {
        }

        /// <summary>
        /// Copies the settings and adds each parameter's Clone result instead of the same instance.
        /// Statement, parser cache and context variables are not copied, so the new command starts
        /// with empty ones.
        /// </summary>
        public PostgreSQLCommand(PostgreSQLCommand cmd)
            : this(cmd.CommandText, cmd.Connection) {
            CommandTimeout = cmd.CommandTimeout;
            CommandType = cmd.CommandType;
            DesignTimeVisible = cmd.DesignTimeVisible;
            Transaction = cmd.Transaction;
            UpdatedRowSource = cmd.UpdatedRowSource;
            foreach (PostgreSQLParameter p in cmd.Parameters)
                Parameters.Add(p.Clone());
        }

        public PostgreSQLCommand(string commandText, PostgreSQLConnection connection)
            : this(commandText, connection, null) {
        }

        /// <summary>
        /// The setters only store values, so assigning Connection before CommandText carries no
        /// ordering requirement.
        /// </summary>
        public PostgreSQLCommand(string commandText, PostgreSQLConnection connection, PostgreSQLTransaction transaction) {
            _sqlParsers = new Dictionary<string, fpp240k.eKJ>(StringComparer.Ordinal);
            Connection = connection;
            CommandText = commandText;
            Transaction = transaction;
        }

        public override string CommandText {
            get {
                return _commandText;
            }
            set {
                _commandText = value;
            }
        }

        protected override DbConnection DbConnection {
            get {
                return providerpostgresqlConnection;
            }
            set {
                providerpostgresqlConnection = (PostgreSQLConnection)value;
            }
        }

        public PostgreSQLConnection Connection {
            get {
                return providerpostgresqlConnection;
            }
            set {
                providerpostgresqlConnection = value;
            }
        }

        public override int CommandTimeout {
            get {
                return _commandTimeout;
            }
            // A statement that already exists receives the new timeout right away. A statement
            // built later gets _commandTimeout when it is created.
            set {
                _commandTimeout = value;
                if (_adoStatement != null) {
                    _adoStatement.L(_commandTimeout);
                }
            }
        }

        public override CommandType CommandType {
            get {
                return (CommandType)_commandType;
            }
            set {
                _commandType = (int)value;
            }
        }

        protected override DbParameterCollection DbParameterCollection {
            get {
                return Parameters;
            }
        }

        public PostgreSQLParameterCollection Parameters {
            get {
                return parameters;
            }
        }

        [DefaultValue(true), Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignOnly(true)]
        public override bool DesignTimeVisible {
            get {
                return _designTimeVisible;
            }
            set {
                _designTimeVisible = value;
            }
        }

        protected override DbTransaction DbTransaction {
            get {
                return Transaction;
            }
            set {
                Transaction = (PostgreSQLTransaction)value;
            }
        }

        public PostgreSQLTransaction Transaction {
            get {
                return transaction;
            }
            set {
                transaction = value;
            }
        }

        public override UpdateRowSource UpdatedRowSource {
            get {
                return updatedRowSource;
            }
            set {
                updatedRowSource = value;
            }
        }

        /// <summary>
        /// Does nothing if no statement has been created yet, that is, before any Prepare or
        /// execution.
        /// </summary>
        public override void Cancel() {
            if (_adoStatement != null) {
                _adoStatement.NP();
            }
        }

        protected override DbParameter CreateDbParameter() {
            return new PostgreSQLParameter();
        }

        public PostgreSQLParameter CreateParameter() {
            return new PostgreSQLParameter();
        }

        public override int ExecuteNonQuery() {
            int ret = ExecuteNonQuery(CommandBehavior.Default);
            return ret;
        }

        /// <summary>
        /// Returns column 0 of the first row, or null when the reader has no rows. The using block
        /// disposes the reader, and ExecuteDataReader checks the connection again.
        /// </summary>
        public override object ExecuteScalar() {
            VerifyConnectionPresentAndOpen();
            using (var dataReader = ExecuteReader(CommandBehavior.SingleRow)) {
                if (dataReader.Read()) {
                    return dataReader.GetValue(0);
                }
            }
            return null;
        }

        public IAsyncResult BeginExecuteNonQuery() {
            return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
        }

        public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
            return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
        }

        /// <summary>
        /// The flag is cleared before EndInvoke, so a failed operation that throws from EndInvoke
        /// still allows a new Begin call.
        /// </summary>
        public int EndExecuteNonQuery(IAsyncResult asyncResult) {
            lock (SyncObject) {
                _pendingAsyncRequest = false;
            }
            return _nonQueryEvent.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Values set here reach the statement only at the next Prepare or execution. A null name
        /// throws when ToLower is called.
        /// </summary>
        public void SetContextVariable(String variableName, String variableValue) {
            // Names are stored in lower case, so names differing only in case map to the same key.
            // A repeated name replaces the earlier value.
            _contextVariables[variableName.ToLower()] = variableValue;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
            return ExecuteDataReader(behavior);
        }

        /// <summary>
        /// Runs the statement and wraps the result in a reader. If any exception's InnerException
        /// is a DbException, it is rethrown as is; otherwise it is wrapped with code 500 and the
        /// original message.
        /// </summary>
        private PostgreSQLDataReader ExecuteDataReader(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            PostgreSQLDataReader reader = null;
            try {
                EventHandler onCloseEvent = ((behavior & CommandBehavior.CloseConnection) != 0) ? new EventHandler(OnDataReaderClosed) : null;
                _adoStatement.T(fpp240k.Bq.L(behavior));
                string dataObject = (_adoStatement.K() == null) ? fpp240k.yw.bfs : _adoStatement.K().u();
                fpp240k.Xc pVal = _adoStatement.Pk(DeriveParameters());
                reader = new PostgreSQLDataReader(pVal, dataObject, fpp240k.Bq.L(behavior));
                if (_adoStatement.H()) {
                    reader.f(1);
                }
                // Registers the output-parameter callback, so output and return values are copied
                // into Parameters once the reader has fetched them.
                reader.U(new EventHandler(OnSPOutputResultFetched));
                reader.Closed += onCloseEvent;
                reader.J(Connection.P().tG());
                reader.i();
            } catch (Exception e) {
                if (e.InnerException is DbException) {
                    throw;
                }
                else {
                    throw fpp240k.J.V(500, fpp240k.ZO.O("Could not execute the specified command: {0}", new Object[] { e.Message }), e);
                }
            }
            return reader;
        }

        /// <summary>
        /// Returns vZ() from the result, or 0 when the statement returns no result object. Output
        /// values are copied for each result that passes the he() check.
        /// </summary>
        private int ExecuteNonQuery(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            fpp240k.Xc adoResultSet = null;
            int affectedRecords;
            try {
                _adoStatement.T(fpp240k.Bq.L(behavior));
                adoResultSet = _adoStatement.Pk(DeriveParameters());
                if (adoResultSet != null) {
                    affectedRecords = adoResultSet.vZ();

                    // The cv check comes first, so a cv value always takes the looping branch and
                    // never reaches the single-result branch.
                    if (adoResultSet is fpp240k.cv) {
                        fpp240k.cv r = (fpp240k.cv)adoResultSet;
                        do {
                            if (r.he()) {
                                OnSPOutputResultFetched(r, new EventArgs());
                            }
                        } while (r.hj());
                    }
                    else if (adoResultSet is fpp240k.cr) {
                        OnSPOutputResultFetched(adoResultSet, new EventArgs());
                    }
                } else {
                    affectedRecords = 0;
                }
            } catch (Exception e) {
                if (e.InnerException is DbException) {
                    throw;
                }
                else {
                    throw fpp240k.J.V(500, fpp240k.ZO.O("Could not execute the specified command: {0}", new Object[] { e.Message }), e);
                }
            } finally {
                if (adoResultSet != null) {
                    adoResultSet.vQ();
                }
                if (_adoStatement.X() == null) {
                    _adoStatement.NN();
                }
            }
            return affectedRecords;
        }

        /// <summary>
        /// The flag is tested and set inside one lock, so two concurrent callers cannot both start.
        /// The delegate is kept in a field because EndExecuteNonQuery needs the same instance.
        /// </summary>
        private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
            lock (SyncObject) {
                if (_pendingAsyncRequest) {
                    throw fpp240k.J.L(500, fpp240k.ZO.O("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new Object[] { "" }));
                }
                _pendingAsyncRequest = true;
            }

            _nonQueryEvent = new NonQueryEventHandler(this.ExecuteNonQuery);
            return _nonQueryEvent.BeginInvoke(behavior, callback, state);
        }

        /// <summary>
        /// Any reader still open in w is closed first, and the new reader replaces it in w, so at
        /// most one reader per command is left open here.
        /// </summary>
        public PostgreSQLDataReader ExecuteReader() {
            if ((w != null) && (!w.IsClosed)) {
                w.Close();
            }
            w = base.ExecuteReader();
            return (PostgreSQLDataReader)w;
        }

        public PostgreSQLDataReader ExecuteReader(CommandBehavior behavior) {
            if ((w != null) && (!w.IsClosed)) {
                w.Close();
            }
            w = base.ExecuteReader(behavior);
            return (PostgreSQLDataReader)w;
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

        /// <summary>
        /// Uses the same flag and locking as the non-query path; _readerQueryEvent must remain in
        /// place until EndExecuteReader runs.
        /// </summary>
        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
            lock (SyncObject) {
                if (_pendingAsyncRequest) {
                    throw fpp240k.J.L(500, fpp240k.ZO.O("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new Object[] { "" }));
                }
                _pendingAsyncRequest = true;
            }

            _readerQueryEvent = new ReaderQueryEventHandler(this.ExecuteReader);
            return _readerQueryEvent.BeginInvoke(behavior, callback, state);
        }

        public PostgreSQLDataReader EndExecuteReader(IAsyncResult asyncResult) {
            lock (SyncObject) {
                _pendingAsyncRequest = false;
            }
            return _readerQueryEvent.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Returns without error when there is no open connection. Otherwise it keeps the existing
        /// statement only if its stored text equals CommandText; a null CommandText always forces a
        /// rebuild.
        /// </summary>
        public override void Prepare() {
            if (Connection == null || Connection.State != ConnectionState.Open) {
                return;
            }
            if (_adoStatement == null) {
                _adoStatement = providerpostgresqlConnection.F(_commandType, _commandText);
                _adoStatement.L(_commandTimeout);
            }
            else if (_commandText == null || _commandText.Equals(_adoStatement.I().S()) == false) {
                _adoStatement.NN();
                _adoStatement = providerpostgresqlConnection.F(_commandType, _commandText);
                _adoStatement.L(_commandTimeout);
            }
            _adoStatement.S(_contextVariables);
            _adoStatement.Nc();
        }

        public void BuildParameters() {
        }

        /// <summary>
        /// Follows the chain that starts at MM() and continues through so(), and collects warnings
        /// only from eNq entries. It returns an empty list when the connection has no inner object
        /// or none of the entries have warnings.
        /// </summary>
        public List<fpp240k.eHM> GetWarnings() {
            List<fpp240k.eHM> warnings = new List<fpp240k.eHM>();
            fpp240k.BJ dbpgConn = Connection.P();
            if (dbpgConn != null) {
                for (fpp240k.MT st = dbpgConn.MM(); st != null; st = st.so()) {
                    if (st is fpp240k.eNq) {
                        List<fpp240k.eHM> stmtWarnings = ((fpp240k.eNq)st).K();
                        if (stmtWarnings != null) {
                            warnings.AddRange(stmtWarnings);
                        }
                    }
                }
            }
            return warnings;
        }

        /// <summary>
        /// Uses the same chain walk as GetWarnings and calls R() on each eNq entry.
        /// </summary>
        public void ClearWarnings() {
            fpp240k.BJ pgConn = Connection.P();
            if (pgConn != null) {
                for (fpp240k.MT stm = pgConn.MM(); stm != null; stm = stm.so()) {
                    if (stm is fpp240k.eNq) {
                        ((fpp240k.eNq)stm).R();
                    }
                }
            }
        }

        /// <summary>
        /// On a cache miss the parser is built once and stored under its exact text. A null
        /// commandText makes the Dictionary throw ArgumentNullException.
        /// </summary>
        internal override fpp240k.eKJ GetSqlParser(String commandText) {
            String commKey = commandText;
            fpp240k.eKJ p;
            // Parsers are cached per command text, matched ordinally.
            if (_sqlParsers.TryGetValue(commKey, out p)) {
                return p;
            }
            else {
                _sqlParsers.Add(commKey, fpp240k.eKJ.E(commandText));
                return _sqlParsers[commKey];
            }
        }

        internal override fpp240k.LTX GetCDataStatement() {
            return _adoStatement;
        }

        internal override Hashtable GetContextVariables() {
            return _contextVariables;
        }

        /// <summary>
        /// Rebuilds Parameters from metadata. An empty or null CommandText throws before anything
        /// is cleared. Command types other than StoredProcedure and Text leave Parameters
        /// untouched, and any failure inside is rethrown through J.f.
        /// </summary>
        internal void FillDeriveParameters() {
            String p = CommandText;
            if (string.IsNullOrEmpty(p)) {
                throw fpp240k.J.L(500, fpp240k.ZO.O("{0} property has not been initialized", new Object[] { "CommandText" }));
            }
            try {
                if (_commandType == (int)CommandType.StoredProcedure) {
                    parameters.Clear();

                    DataTable storedProcDescribeTable = Connection.GetSchema(fpp240k.yr.l, new String[] { p });
                    foreach (DataRow row in storedProcDescribeTable.Rows) {
                        String columnName = row["PARAMETER_NAME"] as string;
                        DbType columnType = fpp240k.Bq.n(row["PROVIDER_TYPE"] as Type);
                        PostgreSQLParameter param = new PostgreSQLParameter(columnName, columnType);
                        // PARAMETER_MODE is compared case-insensitively: "INOUT" becomes
                        // InputOutput, "out" becomes Output, and null or any other value such as
                        // "IN" stays Input.
                        String direction = row["PARAMETER_MODE"] as string;
                        ParameterDirection dir = ParameterDirection.Input;
                        if (direction != null) {
                            StringComparison ic = StringComparison.InvariantCultureIgnoreCase;
                            if (direction.Equals("OUT", ic)) {
                                dir = ParameterDirection.Output;
                            }
                            else if (direction.Equals("INOUT", ic)) {
                                dir = ParameterDirection.InputOutput;
                            }
                        }
                        param.Direction = dir;
                        parameters.Add(param);
                    }                    
                }
                else if (_commandType == (int)CommandType.Text) {
                    // Prepare runs first so the parsed statement exists. If the connection is
                    // closed, Prepare returns early and Parameters ends up cleared and left empty.
                    this.Prepare();
                    parameters.Clear();

                    if (this._adoStatement != null && this._adoStatement.I() != null && this._adoStatement.I().p() != null) {
                        fpp240k.LAw preparedSql = this._adoStatement.I().p();

                        List<fpp240k.eHN> sqlParams = new List<fpp240k.eHN>();
                        fpp240k.eLN.K(preparedSql, sqlParams);

                        foreach (fpp240k.eHN cdparam in sqlParams) {
                            // Names already added are skipped, so a placeholder that repeats in
                            // the SQL gives one parameter.
                            if (!parameters.Contains(cdparam.K())) {
                                PostgreSQLParameter param = new PostgreSQLParameter(cdparam.K(), cdparam.u(), fpp240k.Bq.q(cdparam.d()));
                                parameters.Add(param);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                throw fpp240k.J.f(ex);
            }
        }

        /// <summary>
        /// Converts Parameters into the cached list the statement consumes. Each call overwrites
        /// the same cache object, so values from an earlier execution do not remain once the slots
        /// are rebound.
        /// </summary>
        internal override fpp240k.eHH DeriveParameters() {
            fpp240k.eHH mappedSQLParams = _parameterCache;
            PostgreSQLParameterCollection boundParams = Parameters;

            // When the statement is an Lqe and the first parameter passes the Yr test, the
            // parameters are reordered to match the statement's own order. For each statement
            // position i, dParams[i] holds the index of the first parameter whose L() matches, or
            // -1 when none matches.
            if (_adoStatement is fpp240k.Lqe && Parameters.Count > 0 && fpp240k.vG.Yr(Parameters[0].L(), "?", false)) {
                fpp240k.LpT dpg = ((fpp240k.Lqe)_adoStatement).A();
                int numParams = dpg.C().Pc();
                int[] dParams = new int[numParams];
                for (int i = 0; i < numParams; i++) {
                    fpp240k.eHp dparam = dpg.n(i);
                    dParams[i] = -1;
                    for (int paramIdx = 0; paramIdx < Parameters.Count; paramIdx++) {
                        PostgreSQLParameter param = Parameters[paramIdx];
                        if (fpp240k.vG.y(param.L(), 1, dparam.S(), 0)) {
                            dParams[i] = paramIdx;
                            break;
                        }
                    }
                }

                // Builds the collection in statement order and skips unmatched positions. Example:
                // three positions with dParams {1, -1, 0} give [Parameters[1], Parameters[0]]. The
                // same parameter can be picked for more than one position.
                boundParams = new PostgreSQLParameterCollection();
                for (int i = 0; i < numParams; i++) {
                    if (dParams[i] >= 0) {
                        boundParams.Add(Parameters[dParams[i]]);
                    }
                }
            }

            mappedSQLParams.d(boundParams.Count);

            int outParamIdx = 0;
            // ReturnValue parameters are skipped without using up a slot, because outParamIdx
            // advances only for bound parameters. Example: [Input, ReturnValue, Output] fills slot
            // 0 with the Input and slot 1 with the Output.
            foreach (PostgreSQLParameter param in boundParams) {
                if (param.Direction == ParameterDirection.ReturnValue) {
                    mappedSQLParams.d(mappedSQLParams.get_Count() - 1);
                    continue;
                }

                int bindingType = 1;
                // Input becomes 0, Output 1 and InputOutput 2. ReturnValue has already been
                // skipped, so every remaining direction matches a case.
                switch (param.Direction) {
                    case ParameterDirection.Input: {
                            bindingType = 0;
                            break;
                        }
                    case ParameterDirection.Output: {
                            bindingType = 1;
                            break;
                        }
                    case ParameterDirection.InputOutput: {
                            bindingType = 2;
                            break;
                        }
                }

                Object value = param.Value;
                if (param.Value is DateTime) {
                    DateTime dtv = (DateTime)param.Value;
                    // When the connection flag r.L is true, any Kind other than Utc is converted
                    // with ToUniversalTime, which treats Unspecified as local. When the flag is
                    // false, only Utc values are converted, and they become local. Without a
                    // connection the value is left as it is.
                    if (Connection != null) {
                        bool useLocalTime = Connection.P().r.L;
                        if (useLocalTime && dtv.Kind != DateTimeKind.Utc) {
                            dtv = dtv.ToUniversalTime();
                        }
                        else if (!useLocalTime && dtv.Kind == DateTimeKind.Utc) {
                            dtv = dtv.ToLocalTime();
                        }
                    }
                    value = new fpp240k.JA(dtv);
                } else if (param.Value is TimeSpan) {
                    if (GetUseRSBTime()) {
                        TimeSpan ts = (TimeSpan)param.Value;
                        // The ticks remainder gives the sub-second part in 100 ns units, and
                        // multiplying by 100 gives nanoseconds. Example: 1.5 s leaves 5,000,000
                        // ticks, which becomes 500,000,000. The largest result, 999,999,900, fits
                        // in an int, and the Days part is not passed.
                        value = fpp240k.vJ.b(ts.Hours, ts.Minutes, ts.Seconds, (int)(ts.Ticks % TimeSpan.TicksPerSecond) * 100);
                    } else {
                        TimeSpan ts = (TimeSpan)param.Value;
                        DateTime dtv = new DateTime(ts.Ticks + fpp240k.LDr.p);
                        value = new fpp240k.JA(dtv);
                        ((fpp240k.JA)value).jj(2);
                    }
                } else if (param.Value == (Object)DBNull.Value) {
                    value = null;
                } else if (param.Value is byte[]) {
                    byte[] b = (byte[])param.Value;
                    value = new fpp240k.Npf(b);
                } else if (param.Value is Stream) {
                    Stream s = (Stream)param.Value;
                    value = new fpp240k.NNe(s);
                }

                // A declared DbType of DateTime, Date or Time overrides the jj setting, including
                // the jj(2) set by the TimeSpan branch above.
                if (value is fpp240k.JA) {
                    if (DbType.DateTime == param.DbType) {
                        ((fpp240k.JA)value).jj(0);
                    }
                    else if (DbType.Date == param.DbType) {
                        ((fpp240k.JA)value).jj(1);
                    }
                    else if (DbType.Time == param.DbType) {
                        ((fpp240k.JA)value).jj(2);
                    }
                }

                // A stream always gets type 1. Other non-null values use the declared DbType, or a
                // type inferred from the runtime value when the declared DbType is Object. A null
                // value keeps 13 unless param.A() is true.
                int paramType = 13;
                if (value != null) {
                    if (value is fpp240k.NNe) {
                        paramType = 1;
                    }
                    else {
                        paramType = (param.DbType == DbType.Object) ? (int)fpp240k.Bq.n(value.GetType()) : (int)param.DbType;
                    }
                } else if (param.A()) {
                    paramType = (int)param.DbType;
                }

                // An empty slot gets a new entry. An existing entry has its name, type, binding
                // and value overwritten. Streams also carry param.Size in both paths.
                fpp240k.eHN cdParam = mappedSQLParams.B(outParamIdx);
                if (cdParam == null) {
                    if (value is fpp240k.NNe) {
                        cdParam = new fpp240k.eHN(param.n(), paramType, bindingType, (fpp240k.NNe)value, param.Size);
                    } else {
                        cdParam = new fpp240k.eHN(param.n(), paramType, bindingType, value);
                    }
                    mappedSQLParams.L(outParamIdx, cdParam);
                }
                else {
                    cdParam = mappedSQLParams.B(outParamIdx);
                    cdParam.B(param.n());
                    cdParam.J(paramType);
                    cdParam.p(bindingType);
                    if (value is fpp240k.NNe) {
                        cdParam.f((fpp240k.NNe)value, param.Size);
                    }
                    else {
                        cdParam.I(value);
                    }
                }
                cdParam.S(Connection.P().MP());
                outParamIdx++;
            }

            return mappedSQLParams;
        }

        object ICloneable.Clone() {
            return new PostgreSQLCommand(this);
        }

        /// <summary>
        /// The lock covers the teardown. Errors from releasing the statement are swallowed so the
        /// caches are still cleared. After this, Parameters returns null.
        /// </summary>
        protected override void Close() {
            lock (this) {
                if (_adoStatement != null) {
                    try {
                        _adoStatement.NN();
                    }
                    catch {
                    }
                    _adoStatement = null;
                }
                _sqlParsers = null;
                parameters = null;
                _parameterCache = null;
            }
            base.Close();
        }

        /// <summary>
        /// Throws J.i(240) when there is no Connection. If the connection's inner object is missing
        /// or its B() is false, DEFAULT_CONNECTION and its factory are used instead. The statement
        /// is then created, reused or rebuilt by the same text rule as Prepare.
        /// </summary>
        private void VerifyConnectionPresentAndOpen() {
            if (Connection == null) {
                throw fpp240k.J.i(240);
            }
            fpp240k.BJ dbConn = Connection.P();
            fpp240k.LHK pgFactory;
            if (dbConn == null || (dbConn.B() == false)) {
                dbConn = DEFAULT_CONNECTION;
                pgFactory = dbConn.Mo();
            }
            else {
                pgFactory = Connection.I();
            }

            if (_adoStatement == null) {
                _adoStatement = pgFactory.lx(dbConn, _commandType, _commandText);
                _adoStatement.L(_commandTimeout);
            }
            else if (_commandText == null || _commandText.Equals(_adoStatement.I().S()) == false) {
                _adoStatement.NN();
                _adoStatement = pgFactory.lx(dbConn, _commandType, _commandText);
                _adoStatement.L(_commandTimeout);
            }
            else {
                // Same text but a different connection object, so the existing statement is moved
                // to dbConn instead of being rebuilt.
                if (_adoStatement.V() != dbConn) {
                    _adoStatement.R(dbConn);
                }
            }
            _adoStatement.S(_contextVariables);

            // The hint bits from Nw() are tested separately. Example: 6 triggers both Open, when
            // the connection was not ready, and D().
            int dbHint = _adoStatement.Nw();
            // This branch runs only when the fallback connection was chosen. It opens or
            // initializes the real connection, then moves the statement onto it before execution.
            if (dbConn.B() == false) {
                if ((dbHint & 2) > 0) {
                    Connection.Open();
                }
                else {
                    Connection.Initialize();
                }
                _adoStatement.R(Connection.P());
                _adoStatement.Pw(_adoStatement.I());
                _adoStatement.u(_adoStatement.R());
                _adoStatement.Nk();
            }

            if ((dbHint & 4) > 0) {
                Connection.D();
            }
        }

        #region DataReader Events Handlers

        /// <summary>
        /// Registered only for CommandBehavior.CloseConnection: closing the reader releases the
        /// statement and closes the connection.
        /// </summary>
        private void OnDataReaderClosed(object sender, EventArgs e) {
            if (_adoStatement != null) {
                _adoStatement.NN();
            }
            if (Connection != null) {
                Connection.Close();
            }
        }

        /// <summary>
        /// The sender must be a cr, and the cast sits outside the try, so any other sender type
        /// throws. Output and InputOutput values are read by parameter name, and ReturnValue values
        /// by DbType.
        /// </summary>
        private void OnSPOutputResultFetched(object sender, EventArgs e) {
            fpp240k.cr adoResultSet = (fpp240k.cr)sender;
            if (parameters != null) {                
                foreach (PostgreSQLParameter cdparam in parameters) {
                    try {
                        if ((cdparam.Direction == ParameterDirection.Output) || (cdparam.Direction == ParameterDirection.InputOutput)) {
                            cdparam.Value = adoResultSet.lc(cdparam.n(), (int)cdparam.DbType);
                        }
                        if (cdparam.Direction == ParameterDirection.ReturnValue) {
                            cdparam.Value = adoResultSet.MF((int)cdparam.DbType);
                        }
                        // A value that comes back as an Xc is wrapped in a new
                        // PostgreSQLDataReader, so the caller receives a reader as the parameter
                        // value.
                        if (cdparam.Value is fpp240k.Xc) {
                            PostgreSQLDataReader dr = new PostgreSQLDataReader((fpp240k.Xc)cdparam.Value, cdparam.n(), fpp240k.Bq.L(CommandBehavior.Default));
                            dr.i();
                            cdparam.Value = dr;
                        }
                    }
                    catch (Exception) {}
                }
            }
        }

        #endregion
        /// <summary>
        /// Returns false when no connection is set. Otherwise it reads the connection setting keyed
        /// by 179, with false as the default, and the answer picks the TimeSpan encoding in
        /// DeriveParameters.
        /// </summary>
        private bool GetUseRSBTime() {
            if (Connection == null) {
                return false;
            }
            return Connection.P().lh((fpp240k.eNp)179, false);            
        }
        /// <summary>
        /// These signatures match the private ExecuteNonQuery(CommandBehavior) and the public
        /// ExecuteReader(CommandBehavior), which the Begin methods invoke through BeginInvoke.
        /// </summary>
        private delegate int NonQueryEventHandler(CommandBehavior behavior);
        private delegate PostgreSQLDataReader ReaderQueryEventHandler(CommandBehavior behavior);
    }
}
