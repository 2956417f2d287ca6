/*
 * Implements an ADO.NET command for the Amazon S3 provider on top of CommandBase. It holds the
 * command text, type, timeout, parameters and context variables, and turns them into an internal
 * DataStatement that does the work. Every execution path calls VerifyConnectionPresentAndOpen,
 * which builds, reuses or rebuilds that statement and opens or initializes the connection.
 * DeriveParameters then converts the ADO.NET parameters into a reused TypedValueList for Execute.
 * ExecuteReader wraps the resulting ResultSet in an AmazonS3DataReader, and ExecuteNonQuery drains
 * the results and copies output values back into the parameters. The Begin/End methods run the
 * same paths through delegate BeginInvoke, and only one async request may be pending at a time.
 */
namespace System.Data.CData.AmazonS3 {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Data.Common;
  using System.Drawing;
  using System.Drawing.Design;
  using System.IO;
  using System.Runtime.CompilerServices;

  using DataProvider;

  [System.ComponentModel.Designer("System.Data.CData.AmazonS3.AmazonS3CommandDesigner, System.Data.CData.AmazonS3.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class AmazonS3Command : CommandBase, IDbCommand, IDisposable, ICloneable {
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;

    /// <summary>
    /// Single backing field for both the typed Connection property and the DbConnection override,
    /// so assigning through either one changes what the other returns.
    /// </summary>
    AmazonS3Connection provideramazons3Connection;

    #region Constructors
    /// <summary>
    /// Leaves CommandText null rather than the empty-string initializer, because the chained
    /// constructor assigns the null text it is given.
    /// </summary>
    public AmazonS3Command() : this(null, null) {
    }

    public AmazonS3Command(string commandText) : this(commandText, null) {
    }

    /// <summary>
    /// Copies the settings of cmd and clones each parameter through ICloneable, so the two commands
    /// do not share parameter objects. cmd must still have its Parameters collection, which Close
    /// sets to null.
    /// </summary>
    public AmazonS3Command(AmazonS3Command cmd) : this(cmd.CommandText, cmd.Connection) {
      CommandTimeout = cmd.CommandTimeout;
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;
      foreach (AmazonS3Parameter param in cmd.Parameters)
        Parameters.Add(((ICloneable)param).Clone());

    }

    public AmazonS3Command(string commandText, AmazonS3Connection connection) : this(commandText, connection, null) {
    }

    public AmazonS3Command(string commandText, AmazonS3Connection connection, AmazonS3Transaction transaction) {
      // Cache keys compare ordinally, so texts that differ only in case get their own parsed
      // statement.
      _sqlParsers = new Dictionary<string, ParsedStatement>(StringComparer.Ordinal);

      // Values go through the property setters. The transaction is stored as given, with no check
      // that it belongs to the connection.
      Connection = connection;
      CommandText = commandText;
      Transaction = transaction;
    }
    #endregion

    #region Properties
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for Amazon S3 2024 - www.vendor.example")]
    [Editor(typeof(AboutAmazonS3ConnectionTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      // Always returns a fixed build string, and the setter discards any value assigned to it.
      get {
        return "CData ADO.NET Provider for Amazon S3 2024 [Build 9175]";
      }
      set { }
    }

    string _commandText = "";
    /// <summary>
    /// No validation happens here. If CommandText changes to a different non-null text, the next
    /// Prepare or execution releases the current statement and builds a new one.
    /// </summary>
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
        return provideramazons3Connection;
      }
      // The cast throws InvalidCastException for a connection of another provider type, while null
      // passes through.
      set {
        provideramazons3Connection = (AmazonS3Connection)value;
      }
    }

    public new AmazonS3Connection Connection {
      get {
        return provideramazons3Connection;
      }
      set {
        provideramazons3Connection = value;
      }
    }

    int _commandTimeout = 0;
    public override int CommandTimeout {
      get {
        return _commandTimeout;
      }
      set {
        _commandTimeout = value;
        if (_adoStatement != null)
          _adoStatement.SetFetchSize(_commandTimeout);
      }
    }

    /// <summary>
    /// Kept as an int because the statement factories take the command type as an int.
    /// </summary>
    int _commandType = (int)CommandType.Text;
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

    [Browsable(false)]
    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignOnly(true)]
    bool _designTimeVisible = true;
    public override bool DesignTimeVisible {
      get {
        return _designTimeVisible;
      }
      set {
        _designTimeVisible = value;
      }
    }

    public new AmazonS3ParameterCollection Parameters {
      get {
        return parameters;
      }
    }

    protected override DbTransaction DbTransaction {
      get {
        return Transaction;
      }
      set {
        // Same cast rule as DbConnection: a transaction of another type throws, and null is
        // accepted.
        Transaction = (AmazonS3Transaction)value;
      }
    }

    AmazonS3Transaction transaction = null;
    public new AmazonS3Transaction Transaction {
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
    #endregion

    #region Methods
    /// <summary>
    /// Does nothing until Prepare or an execution has created a statement.
    /// </summary>
    public override void Cancel() {
      if (_adoStatement != null)
        _adoStatement.Cancel();
    }
    protected override DbParameter CreateDbParameter() {
      return new AmazonS3Parameter();
    }

    public new AmazonS3Parameter CreateParameter() {
      return new AmazonS3Parameter();
    }

    public override int ExecuteNonQuery() {
      return ExecuteNonQuery(CommandBehavior.Default);
    }
    /// <summary>
    /// Returns the first column of the first row, or null when there is no row. The reader is
    /// disposed in either case.
    /// </summary>
    public override object ExecuteScalar() {
      VerifyConnectionPresentAndOpen();

      DbDataReader reader = ExecuteReader(CommandBehavior.SingleRow);
      using (reader) {
        if (reader.Read())
          return reader.GetValue(0);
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
    /// The pending flag is cleared before EndInvoke runs, so a new Begin call is accepted even when
    /// EndInvoke rethrows the exception of the finished operation.
    /// </summary>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      lock (SyncObject) _pendingAsyncRequest = false;
      return _nonQueryEvent.EndInvoke(asyncResult);
    }
    /// <summary>
    /// The stored values reach the statement only on the next Prepare or execution, which pass them
    /// through SetStringParameters. A null name throws on ToLower.
    /// </summary>
    public void SetContextVariable(string variableName, string variableValue) {
      // Names are lowercased before storage; setting the same name twice, in any case, replaces
      // the earlier value.
      _contextVariables[variableName.ToLower()] = variableValue;
    }

    /// <summary>
    /// Does nothing when there is no connection or it is not open, and unlike
    /// VerifyConnectionPresentAndOpen it never opens the connection. If no statement exists it
    /// builds one through QueryMetadata, and if the text changed it releases and rebuilds it. It
    /// then applies the context variables and prepares the statement.
    /// </summary>
    public override void Prepare() {
      if (Connection != null && Connection.State == ConnectionState.Open) {
        if (_adoStatement == null) {
          _adoStatement = provideramazons3Connection.QueryMetadata(_commandType, _commandText);
          _adoStatement.SetFetchSize(_commandTimeout);
        } else if (_commandText != null && !_commandText.Equals(_adoStatement.GetQuery().GetText())) {
          _adoStatement.Release();

          _adoStatement = provideramazons3Connection.QueryMetadata(_commandType, _commandText);
          _adoStatement.SetFetchSize(_commandTimeout);
        }

        _adoStatement.SetStringParameters(_contextVariables);
        _adoStatement.Prepare();
      }
    }

    public void BuildParameters() {
    }

    #region protected
    /// <summary>
    /// base.ExecuteReader routes here, so the typed ExecuteReader overloads and ExecuteScalar all
    /// end in ExecuteDataReader.
    /// </summary>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      return ExecuteDataReader(behavior);
    }
    #endregion

    #region private

    /// <summary>
    /// Dispose(true) reaches this under lock(this). Release errors are ignored so the caches are
    /// still dropped. Afterwards Parameters returns null and GetSqlParser throws, so the command
    /// cannot be executed again.
    /// </summary>
    protected override void Close() {
      lock (this) {
        if (_adoStatement != null) {
          try {
            _adoStatement.Release();
          } catch { }
          _adoStatement = null;
        };
        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }

      base.Close();
    }

    /// <summary>
    /// Throws provider error 240 when Connection is null. Otherwise it leaves _adoStatement bound
    /// to a usable handle, with the context variables applied.
    /// </summary>
    private void VerifyConnectionPresentAndOpen() {
      if (Connection == null)
        throw ProviderErrors.CreateException(240);

      ConnectionContext dbHandle = Connection.GetProviderConnection();

      ISessionFactory dbFactory;
      // When there is no provider connection, or it is not open, the shared DEFAULT_CONNECTION and
      // its factory are used instead, so a statement can exist before the real connection is open.
      if (dbHandle == null || !dbHandle.IsOpen()) {
        dbHandle = DEFAULT_CONNECTION;
        dbFactory = dbHandle.GetTransaction();
      } else
        dbFactory = Connection.GetMetadataCache();

      // There are three cases: with no statement yet, one is built; when the text changed, the
      // statement is released and rebuilt; when the text is the same but the handle differs, the
      // statement is re-attached.
      if (_adoStatement == null) {
        _adoStatement = dbFactory.CreateStatement(dbHandle, _commandType, _commandText);
        _adoStatement.SetFetchSize(_commandTimeout);
      } else if (_commandText != null && !_commandText.Equals(_adoStatement.GetQuery().GetText())) {
        _adoStatement.Release();

        _adoStatement = dbFactory.CreateStatement(dbHandle, _commandType, _commandText);
        _adoStatement.SetFetchSize(_commandTimeout);
      } else if (_adoStatement.GetDatabase() != dbHandle) // If resuing an existing statement, but the db handle is different.
	  {
        _adoStatement.Attach(dbHandle);
      }

      _adoStatement.SetStringParameters(this._contextVariables);
      // The returned value is tested as flags. Value 2 selects Connection.Open over
      // Connection.Initialize, and value 4 triggers Connection.ValidateLicense.
      int contextValue = _adoStatement.GetDefaultTimeout();

      // If the handle was not open, the connection is opened or initialized and the statement
      // moves to the real provider connection. The query and options are then set again on that
      // handle, and the schema is refreshed.
      if (!dbHandle.IsOpen()) {
        if ((contextValue & 2) > 0) {
          Connection.Open();
        } else {
          Connection.Initialize();
        }

        _adoStatement.Attach(Connection.GetProviderConnection());
        _adoStatement.SetQuery(_adoStatement.GetQuery());
        _adoStatement.SetOptions(_adoStatement.GetOptions());
        _adoStatement.RefreshSchema();
      }

      if ((contextValue & 4) > 0) {
        Connection.ValidateLicense();
      }
    }

    /// <summary>
    /// Attached only for CommandBehavior.CloseConnection. Closing the reader releases the statement
    /// and closes the connection, but _adoStatement keeps its reference.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (_adoStatement != null)
        _adoStatement.Release();
      if (Connection != null)
        Connection.Close();
    }

    /// <summary>
    /// sender is cast to ConnectionHandle. Output and InputOutput parameters take their value from
    /// handle.DQ, and ReturnValue parameters from handle.VL. A ResultSet value is replaced by a
    /// reader already advanced to its first result. A failure on one parameter is ignored and the
    /// loop moves on to the next.
    /// </summary>
    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      ConnectionHandle handle = (ConnectionHandle)sender;
      if (parameters != null) {
        foreach (AmazonS3Parameter param in parameters) {
          try {
            if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput)
              param.Value = handle.DQ(param.s(), (int)param.DbType);
            if (param.Direction == ParameterDirection.ReturnValue)
              param.Value = handle.VL((int)param.DbType);
            if (param.Value is ResultSet) {
              AmazonS3DataReader outReader = new AmazonS3DataReader((ResultSet)param.Value, param.s(), ConnectionHelper.BehaviorToInt(CommandBehavior.Default));
              outReader.AdvanceResultSet();
              param.Value = outReader;
            }
          } catch (Exception) { }
        }
      }
    }

    /// <summary>
    /// Returns false when there is no Connection, otherwise the UseRSBTime setting with a default
    /// of false. DeriveParameters uses it to choose how TimeSpan values are sent.
    /// </summary>
    private bool GetUseRSBTime() {
      if (Connection == null)
        return false;
      return Connection.GetProviderConnection().GetBoolSetting(ConnectionOption.UseRSBTime, false);
    }
    #endregion

    private AmazonS3DataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      AmazonS3DataReader ret = null;

      try {
        // The handler is null unless CloseConnection is requested, and adding a null handler to
        // Closed later does nothing.
        EventHandler closed = ((behavior & CommandBehavior.CloseConnection) != 0 ? new EventHandler(OnDataReaderClosed) : null);

        _adoStatement.ExecutionMode(ConnectionHelper.BehaviorToInt(behavior));

        String tName;
        // The reader's table name comes from the statement's schema when one exists, and from
        // ReaderDefaults otherwise.
        if (_adoStatement.CreateSchema() == null)
          tName = ReaderDefaults.bfd;
        else
          tName = _adoStatement.CreateSchema().U();

        // Parameters are derived right before each execution, so the values current at that moment
        // are the ones sent.
        ResultSet eSR = _adoStatement.Execute(DeriveParameters());
        ret = new AmazonS3DataReader(eSR, tName, ConnectionHelper.BehaviorToInt(behavior));

        if (_adoStatement.IsCancelled())
          ret.SetCancelState(1);

        ret.AddInfoHandler(new EventHandler(OnSPOutputResultFetched));

        ret.Closed += closed;

        ret.SetValueConverter(Connection.GetProviderConnection().GetPrimaryOverride());
        // The reader is placed on the first result set before it is returned.
        ret.AdvanceResultSet();
        return ret;
      } catch (Exception e) {
        // An exception whose InnerException is a DbException is rethrown unchanged. Any other
        // failure becomes provider error 500, carrying the original message and keeping the
        // exception as its inner exception.
        if (e.InnerException is DbException)
          throw;
        throw ProviderErrors.Create(500, ErrorFactory5.q("Could not execute the specified command: {0}", new object[] { e.Message }), e);
      }
    }

    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      ResultSet eSR = null;
      try {
        _adoStatement.ExecutionMode(ConnectionHelper.BehaviorToInt(behavior));

        eSR = _adoStatement.Execute(DeriveParameters());

        if (eSR != null) {
          // The count is read before any output parameters are fetched. A null result returns 0.
          int ret = eSR.RS();
          // For a cursor, the output handler runs for each step where gd.wu() is true, and the
          // loop continues while gd.VZ() returns true. A plain ConnectionHandle gets a single
          // call.
          if (eSR is ResultCursor) {
            ResultCursor gd = (ResultCursor)eSR;
            do {
              if (gd.wu())
                this.OnSPOutputResultFetched(gd, new EventArgs());

            } while (gd.VZ());
          }
          else if (eSR is ConnectionHandle) {
            this.OnSPOutputResultFetched(((ConnectionHandle)eSR), new EventArgs());
          }

          return ret;
        } else
          return 0;
      } catch (Exception e) {
        if (e.InnerException is DbException)
          throw;
        throw ProviderErrors.Create(500, ErrorFactory5.q("Could not execute the specified command: {0}", new object[] { e.Message }), e);
      } finally {
        if (eSR != null)
          eSR.RP();
        if (_adoStatement.GetCommandInfo() == null)
          _adoStatement.Release();
      }
    }

    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate AmazonS3DataReader ReaderQueryEventHandler(CommandBehavior behavior);

    /// <summary>
    /// These fields keep the delegate of the running async call so that End can call EndInvoke on
    /// the same delegate.
    /// </summary>
    NonQueryEventHandler _nonQueryEvent;
    ReaderQueryEventHandler _readerQueryEvent;
    private object SyncObject = new object();
    /// <summary>
    /// SyncObject guards _pendingAsyncRequest. Reader and non-query calls share this one flag, so
    /// only one async execution of either kind can be pending per command.
    /// </summary>
    private bool _pendingAsyncRequest = false;
    private AmazonS3ParameterCollection parameters = new AmazonS3ParameterCollection();
    /// <summary>
    /// DeriveParameters refills and returns this same list on every call, so its contents change
    /// with each execution.
    /// </summary>
    private TypedValueList _parameterCache = new TypedValueList();
    private DataStatement _adoStatement;

    private ConnectionProperties<string, string> _contextVariables = new ConnectionProperties<string, string>();

    /// <summary>
    /// Sets the pending flag under the lock before starting, so a concurrent second Begin call
    /// throws provider error 500.
    /// </summary>
    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw ProviderErrors.CreateExceptionWithMessage(500, ErrorFactory5.q("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        }
        _pendingAsyncRequest = true;
      }
      _nonQueryEvent = ExecuteNonQuery;
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <summary>
    /// Closes a reader from this command that is still open before a new one is created, and keeps
    /// the new reader in currentReader.
    /// </summary>
    public new AmazonS3DataReader ExecuteReader() {
      if (currentReader != null && !currentReader.IsClosed)
        currentReader.Close();

      currentReader = base.ExecuteReader();
      return (AmazonS3DataReader)currentReader;
    }

    public new AmazonS3DataReader ExecuteReader(CommandBehavior behavior) {
      if (currentReader != null && !currentReader.IsClosed)
        currentReader.Close();

      currentReader = base.ExecuteReader(behavior);
      return (AmazonS3DataReader)currentReader;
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
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw ProviderErrors.CreateExceptionWithMessage(500, ErrorFactory5.q("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        }
        _pendingAsyncRequest = true;
      }
      // Binds the typed ExecuteReader(behavior) overload, which also closes any previous open
      // reader.
      _readerQueryEvent = ExecuteReader;
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }
    public AmazonS3DataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock (SyncObject) _pendingAsyncRequest = false;
      return _readerQueryEvent.EndInvoke(asyncResult);
    }


    /// <summary>
    /// Builds the cached TypedValueList from Parameters, in procedure order when the reordering
    /// below applies, and skips ReturnValue parameters. It must run after
    /// VerifyConnectionPresentAndOpen, because it reads _adoStatement and Connection.
    /// </summary>
    internal override TypedValueList DeriveParameters() {
      TypedValueList parameterRef = _parameterCache;
      AmazonS3ParameterCollection paramList = Parameters;
      // Applies only when the statement is a StoredProcedureStatement, there is at least one
      // parameter, and the StringUtil.tU check on the first parameter passes. In that case
      // parameters are reordered to the procedure's declared order.
      if (_adoStatement is StoredProcedureStatement && Parameters.Count > 0 && StringUtil.tU(Parameters[0].f(), "?", false)) {
        ParameterCollection metaSoap = ((StoredProcedureStatement)_adoStatement).GetProvider();
        int paramCount = metaSoap.H().aw();

        // Each idxMap slot holds the index of the first supplied parameter that matches that
        // declared position, or -1. For example, declared A,B,C and supplied C,A give idxMap
        // [1,-1,0], which yields the list A,C. B is dropped.
        int[] idxMap = new int[paramCount];
        for (int ii = 0; ii < paramCount; ++ii) {
          ColumnInfo2 proc = ((DescriptorList<ColumnInfo2>)metaSoap).I(ii);
          idxMap[ii] = -1;

          for (int jj = 0; jj < Parameters.Count; ++jj) {
            AmazonS3Parameter param = Parameters[jj];
            if (StringUtil.r(param.f(), 1, proc.GetDataTypeName(), 0)) {
              idxMap[ii] = jj;
              break;
            }
          }
        }

        paramList = new AmazonS3ParameterCollection();
        for (int ii = 0; ii < paramCount; ++ii) {
          if (idxMap[ii] >= 0)
            paramList.Add(Parameters[idxMap[ii]]);
        }
      }

      // Sized for every parameter, then shrunk by one for each ReturnValue. Three parameters with
      // one ReturnValue end at count 2, and i reaches 2.
      parameterRef.Resize(paramList.Count);
      int i = 0;
      foreach (AmazonS3Parameter param in paramList) {
        if (param.Direction == ParameterDirection.ReturnValue) {
          parameterRef.Resize(parameterRef.Count - 1);
        } else {
          // Direction codes: Input maps to 0, Output to 1 and InputOutput to 2.
          int dbmsParameterDirection = 1;
          switch (param.Direction) {
            case ParameterDirection.Input:
              dbmsParameterDirection = 0;
              break;
            case ParameterDirection.Output:
              dbmsParameterDirection = 1;
              break;
            case ParameterDirection.InputOutput:
              dbmsParameterDirection = 2;
              break;
          }

          object paramValue;
          paramValue = param.Value;
          // With bUSE_LOCALTIME true, a value whose kind is not Utc is converted to UTC, and an
          // Unspecified value is treated as local. With it false, a Utc value is converted to
          // local time. Without a Connection the value is left as is.
          if (param.Value is DateTime) {
            DateTime tmpDoValue = (DateTime)param.Value;
            if (Connection != null) {
              bool bUSE_LOCALTIME = Connection.GetProviderConnection().SchemaLoader.bji;
              if (bUSE_LOCALTIME && tmpDoValue.Kind != DateTimeKind.Utc) {
                tmpDoValue = tmpDoValue.ToUniversalTime();
              } else if (!bUSE_LOCALTIME && tmpDoValue.Kind == DateTimeKind.Utc) {
                tmpDoValue = tmpDoValue.ToLocalTime();
              }
            }
            paramValue = new DateTimeParser(tmpDoValue);
          } else if (param.Value is TimeSpan) {
            if (GetUseRSBTime()) {
              TimeSpan tsDO = (TimeSpan)param.Value;
              // A tick is 100 ns, so the sub-second ticks are multiplied by 100. For 1.5 s the
              // remainder is 5,000,000 ticks, giving 500,000,000 ns. Days are not passed, only
              // Hours, Minutes and Seconds.
              paramValue = TimeOfDay.FromHmsNanoseconds(tsDO.Hours, tsDO.Minutes, tsDO.Seconds, (int)(tsDO.Ticks % TimeSpan.TicksPerSecond) * 100);
            } else {
              TimeSpan tsDO = (TimeSpan)param.Value;
              DateTime tmpDateTimeDO = new DateTime(tsDO.Ticks + DataTypeNames.p);

              paramValue = new DateTimeParser(tmpDateTimeDO);
              ((DateTimeParser)paramValue).ql(2);
            }
          } else if (param.Value == DBNull.Value) {
            paramValue = null;
          } else if (param.Value is byte[]) {
            byte[] value = (byte[])param.Value;
            paramValue = new BinaryValue(value);
          } else if (param.Value is Stream) {
            Stream value = (Stream)param.Value;
            paramValue = (DataStream)value;
          }

          // A DbType of DateTime, Date or Time overrides the earlier ql setting. Other DbTypes
          // leave that setting unchanged.
          if (paramValue is DateTimeParser) {
            if (DbType.DateTime == param.DbType)
              ((DateTimeParser)paramValue).ql(0);
            else if (DbType.Date == param.DbType)
              ((DateTimeParser)paramValue).ql(1);
            else if (DbType.Time == param.DbType)
              ((DateTimeParser)paramValue).ql(2);
          }

          // Null values keep 13 unless param.m() is true. Streams get 1. DbType.Object is inferred
          // from the runtime type of the value, and any other DbType is used as declared.
          int hint = 13;
          if (paramValue != null) {
            if (paramValue is DataStream)
              hint = 1;
            else
              hint = param.DbType == DbType.Object ? (int)ConnectionHelper.ToDbType(paramValue.GetType()) : (int)param.DbType;
          } else if (param.m()) {
            hint = (int)param.DbType;
          }

          // An existing slot is updated in place instead of being replaced, so entries persist
          // across executions.
          TypedValue pSpec = parameterRef.p(i);
          if (pSpec == null) {
            if (paramValue is DataStream)
              pSpec = new TypedValue(param.s(), hint, dbmsParameterDirection, (DataStream)paramValue, param.Size);
            else
              pSpec = new TypedValue(param.s(), hint, dbmsParameterDirection, paramValue);
            parameterRef.I(i, pSpec);
          } else {
            pSpec = parameterRef.p(i);
            pSpec.SetText(param.s());
            pSpec.SetSize(hint);
            pSpec.SetScale(dbmsParameterDirection);
            if (paramValue is DataStream)
              pSpec.SetLob((DataStream)paramValue, param.Size);
            else
              pSpec.SetValue(paramValue);
          }
          // Connection is dereferenced here without a null check.
          pSpec.SetFormats(Connection.GetProviderConnection().GetTypeInfo());
          i++;
        }
      }

      return parameterRef;
    }

    object ICloneable.Clone() {
      return new AmazonS3Command(this);
    }

    /// <summary>
    /// Walks the chain of builders through GetInner and collects the items of each IItemCollector.
    /// Returns an empty list when there is no provider connection. Connection itself must not be
    /// null.
    /// </summary>
    public List<ErrorInfo> GetWarnings() {

      List<ErrorInfo> warnings = new List<ErrorInfo>();

      ConnectionContext dbHandle = Connection.GetProviderConnection();
      if (dbHandle != null) {
        IStatementBuilder stmtList = dbHandle.GetHeaderInfo();
        while (stmtList != null) {
          if (stmtList is IItemCollector) {
            List<ErrorInfo> listX = ((IItemCollector)stmtList).GetItems();
            if (listX != null) {
              warnings.AddRange(listX);
            }
          }
          stmtList = stmtList.GetInner();
        }
      }

      return warnings;
    }

    /// <summary>
    /// Follows the same chain as GetWarnings and calls Flush on each collector.
    /// </summary>
    public void ClearWarnings() {

      ConnectionContext dbHandle = Connection.GetProviderConnection();
      if (dbHandle != null) {
        IStatementBuilder stmtList = dbHandle.GetHeaderInfo();
        while (stmtList != null) {
          if (stmtList is IItemCollector) {
            ((IItemCollector)stmtList).Flush();
          }
          stmtList = stmtList.GetInner();
        }
      }
    }

    /// <summary>
    /// Shared by every command in the process and used whenever the command's own connection is
    /// missing or not open.
    /// </summary>
    static ConnectionSession DEFAULT_CONNECTION = new ConnectionSession(DriverConfig.DriverProtocol);

    Dictionary<string, ParsedStatement> _sqlParsers;

    /// <summary>
    /// Parses each distinct text only once and returns the cached statement on later calls. A null
    /// text throws on the dictionary lookup.
    /// </summary>
    internal override ParsedStatement GetSqlParser(string commandText) {
      string sc = commandText;
      ParsedStatement parser;
      if (_sqlParsers.TryGetValue(sc, out parser))
        return parser;

      _sqlParsers.Add(sc, ParsedStatement.ParseSingle(commandText));
      return _sqlParsers[sc];
    }

    internal override DataStatement GetCDataStatement() { return _adoStatement; }
    internal override Hashtable GetContextVariables() { return _contextVariables; }

    /// <summary>
    /// Rebuilds Parameters from metadata. Null or empty CommandText throws provider error 500, and
    /// any other failure is rethrown through WrapException.
    /// </summary>
    internal void FillDeriveParameters() {
      string commandText = CommandText;
      if (string.IsNullOrEmpty(commandText))
        throw ProviderErrors.CreateExceptionWithMessage(500, ErrorFactory5.q("{0} property has not been initialized", new object[] { "CommandText" }));

      try {
        // One parameter is created per procedure-parameter schema row. PARAMETER_MODE values OUT
        // and INOUT, in any case, set the direction; anything else, including null, gives Input.
        if (_commandType == (int)CommandType.StoredProcedure) {
          parameters.Clear();
          DataTable tbl = Connection.GetSchema(MetaDataCollectionNames.ProcedureParameters, new string[] { commandText });
          foreach (DataRow row in tbl.Rows) {
            string paramName = row["PARAMETER_NAME"] as string;
            DbType type = ConnectionHelper.ToDbType(row["PROVIDER_TYPE"] as Type);
            AmazonS3Parameter param = new AmazonS3Parameter(paramName, type);

            string paramDirection = row["PARAMETER_MODE"] as string;
            ParameterDirection dir = ParameterDirection.Input;
            if (paramDirection != null) {
              StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
              if (paramDirection.Equals("OUT", comparison))
                dir = ParameterDirection.Output;
              else if (paramDirection.Equals("INOUT", comparison))
                dir = ParameterDirection.InputOutput;
            }

            param.Direction = dir;
            parameters.Add(param);
          }
        } else if (_commandType == (int)CommandType.Text) {
          Prepare();
          parameters.Clear();

          if (_adoStatement != null && _adoStatement.GetQuery() != null && _adoStatement.GetQuery().GetNode() != null) {
            ColumnSchemaRow rsMeta = _adoStatement.GetQuery().GetNode();

            List<TypedValue> qryParams = new List<TypedValue>();
            SqlTypeMapper.CollectNamedColumns(rsMeta, qryParams);
            foreach (TypedValue param in qryParams) {
              // Names that repeat are added only once, and the first occurrence decides the value
              // and type.
              if (!parameters.Contains(param.GetText())) {
                AmazonS3Parameter newParam = new AmazonS3Parameter(param.GetText(), param.GetValue(), ConnectionHelper.ToDbTypeFromCode(param.GetSize()));
                parameters.Add(newParam);
              }
            }
          }
        }
      } catch (Exception e) {
        throw ProviderErrors.WrapException(e);
      }
    }
    #endregion
  }
}
