using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Data.CData.Exchange;
using belmelia;

 

namespace System.Data.CData.Exchange {
  /// <summary>
  /// Represents a transact-SQL statement or stored procedure to execute.
  /// </summary>
  [System.ComponentModel.Designer("System.Data.CData.Exchange.ExchangeCommandDesigner, System.Data.CData.Exchange.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public  class ExchangeCommand : belmelia.HO, IDbCommand, IDisposable, System.ICloneable {

    #region Constructors and Initializers

    /// <summary>
    /// Initializes a new instance of the ExchangeCommand class.
    /// </summary>
    public ExchangeCommand() : this((string)null, (ExchangeConnection)null) {
    }


     

    /// <summary> 
    /// Initializes a new instance of the ExchangeCommand class with 
    /// the text of the query. 
    /// </summary> 
    /// <param name="commandText">
    /// Text of the command
    /// </param> 
    public ExchangeCommand(string commandText) : this(commandText, (ExchangeConnection)null) {
    }
    /// <summary>
    /// Initializes a new instance of the ExchangeCommand class with the text of the query 
    /// and the ExchangeConnection.
    /// </summary>
    /// <param name="cmd">An ExchangeCommand used to create a new ExchangeCommand.
    /// </param>
    public ExchangeCommand(ExchangeCommand cmd)
      : this(cmd.CommandText, cmd.Connection) {
      // The copy shares the source's connection and transaction but gets its own parameter clones,
      // so later edits to either command's parameters stay independent.
      this.CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      this.DesignTimeVisible = cmd.DesignTimeVisible;
      this.Transaction = cmd.Transaction;
      this.UpdatedRowSource = cmd.UpdatedRowSource;
      foreach (ExchangeParameter exparam in cmd.Parameters) {
        this.Parameters.Add(exparam.Clone());
      }
    }
    /// <summary>
    /// Initializes a new instance of the ExchangeCommand class with the text of the query 
    /// and the ExchangeConnection.
    /// </summary>
    /// <param name="commandText">
    /// The query string.
    /// </param>
    /// <param name="connection">
    /// The ExchangeConnection.
    /// </param>
    public ExchangeCommand(string commandText, ExchangeConnection connection) : this(commandText, connection, (ExchangeTransaction)null) {
    }

    /// <summary>
    /// Initializes a new instance of the ExchangeCommand class with the query text, 
    /// the ExchangeConnection, and the ExchangeTransaction in which the ExchangeCommand is 
    /// executed.
    /// </summary>
    /// <param name="commandText">
    /// The query string.
    /// </param>
    /// <param name="connection">
    /// The ExchangeConnection.
    /// </param>
    /// <param name="transaction">
    /// The ExchangeTransaction in which the ExchangeCommand executes.
    /// </param> 
    public ExchangeCommand(string commandText, ExchangeConnection connection, ExchangeTransaction transaction) {
      // The parser cache is created before Connection and CommandText are assigned.
      _sqlParsers = new Dictionary<String, Hzr>(StringComparer.Ordinal);
      this.Connection = connection;
      this.CommandText = commandText;
      this.Transaction = transaction;
    }
    #endregion

    #region Commonly Used Properties

    /// <summary>
    /// Gets or sets the SQL statement or the name of the stored procedure to execute 
    /// against the provider's database.
    /// </summary>
    public override string CommandText {
      get { return _commandText; }
      set { _commandText = value; }
    }

    protected override System.Data.Common.DbConnection DbConnection {
      get { return providerexchangeConnection; }
      set { this.providerexchangeConnection = (ExchangeConnection)value; }
    }

    /// <summary>
    /// Gets or sets the connection used by the command.
    /// </summary>
    public ExchangeConnection Connection {
      get { return providerexchangeConnection; }
      set { providerexchangeConnection = value; }
    }

    /// <summary>Gets or sets the wait time (in seconds) before terminating the attempt 
    /// to execute a command and generating an error; 0 indefinitely.</summary>
    /// <value>The time-out value, in seconds. The default is 0.</value>
    /// <remarks>A value of 0 indicates no limit (an attempt to execute a command will wait indefinitely).
    /// </remarks>
    public override int CommandTimeout{
      get { return _commandTimeout; }
      set { 
        _commandTimeout = value;
        // The timeout is pushed to an already created statement immediately. Statements created
        // later receive it on construction.
        if (_adoStatement != null) { _adoStatement.V(_commandTimeout);}
      }
    }

    /// <summary>Gets or sets a value indicating how the <see 
    /// cref="P:System.Data.CData.Exchange.ExchangeCommand.CommandText"></see> property is 
    /// to be interpreted.</summary>
    /// <value>One of the CommandType values. The default is Text.</value> 
    public override CommandType CommandType {
      get { return (CommandType)_commandType; }
      set { _commandType = (int)value; }
    }

    protected override System.Data.Common.DbParameterCollection DbParameterCollection {
      get { return this.Parameters; }
    }

    /// <summary>
    /// Gets the ExchangeParameterCollection.
    /// </summary>
    public ExchangeParameterCollection Parameters {
      get {
        return parameters;
      }
    }

    /// <summary>
    /// Indicates if the command will be visible in a customizable interface.
    /// </summary>
    [DesignOnly(true), 
    Browsable(false),
    EditorBrowsable(EditorBrowsableState.Never),
    DefaultValue(true)]
    public override bool DesignTimeVisible {
      get {
        return _designTimeVisible;
      }
      set {
        _designTimeVisible = value;
      }
    }

    protected override System.Data.Common.DbTransaction DbTransaction {
      get { return this.Transaction; }
      set { this.Transaction = (ExchangeTransaction)value; }
    }
    /// <summary>
    /// Gets or sets the ExchangeTransaction within which the ExchangeCommand object of a 
    /// ExchangeCommand executes.
    /// </summary>
    public ExchangeTransaction Transaction {
      get {
        return transaction;
      }
      set {
        transaction = value;
      }
    }

    /// <summary>Gets or sets how command results are applied to the <see 
    /// cref="T:System.Data.DataRow"></see> when used by the <see 
    /// cref="M:System.Data.Common.DbDataAdapter.Update(System.Data.DataSet)" /> method of a 
    /// <see cref="T:System.Data.Common.DbDataAdapter"></see>.</summary>
    /// <value>One of the UpdateRowSource values. The default is None.</value> 
    public override UpdateRowSource UpdatedRowSource {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;

    /// <summary>Attempts to cancel the execution of a <see 
    /// cref="T:System.Data.CData.Exchange.ExchangeCommand"></see> currently being executed.</summary> 
    /// <remarks>Depending on the type of command, there is no guarantee that the command will 
    /// be cancelled. A .NET Framework data provider may be unable to support cancelling the 
    /// currently executing command and may have to wait until the command returns before the 
    /// execution terminates.</remarks>
    public override void Cancel() {
      if (_adoStatement != null) {
        _adoStatement.dU();
      }
    }

    #endregion

    #region Commonly Used Functions and CommandBehavior

    /// <summary>Creates a new ExchangeParameter object.</summary>
    protected override System.Data.Common.DbParameter CreateDbParameter() {
      return new ExchangeParameter();
    }

    /// <summary>Creates a new ExchangeParameter object.</summary>
    public ExchangeParameter CreateParameter() {
      return new ExchangeParameter();
    }

    /// <summary>
    /// Executes a SQL statement against the ExchangeConnection object and returns the number of 
    /// rows affected.
    /// </summary>
    /// <returns>
    /// The number of rows affected.
    /// </returns>
    public override int ExecuteNonQuery() {
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <summary>Executes the query, and returns the first column of the first row in the 
    /// result set returned by the query. Extra columns or rows are ignored.</summary>
    /// <returns>The first column of the first row in the result set.</returns>
    public override object ExecuteScalar() {
      // SingleRow is requested because only the first column of the first row is used. An empty
      // result returns null, not DBNull.
      VerifyConnectionPresentAndOpen();
      using (ExchangeDataReader rdr = ExecuteReader(CommandBehavior.SingleRow)) {
        return (rdr.Read() ? rdr.GetValue(0) : null);
      }
    }
    #endregion

    #region Asynchronous Command Functions

    /// <summary>
    /// Initiates the asynchronous execution of the ExchangeCommand.
    /// </summary>
    /// <returns>An IAsyncResult that can be used to poll, wait for results, or both; this value is also needed when invoking EndExecuteNonQuery, which returns the number of rows affected.</returns>
    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    /// <summary>
    /// Initiates the asynchronous execution of the ExchangeCommand.
    /// </summary>
    /// <param name="callback">An System.AsyncCallback delegate that is invoked when the command's execution has completed. Pass a null reference (Nothing in Visual Basic) to indicate that no callback is required.</param>
    /// <param name="state">A user-defined state object that is passed to the callback procedure. Retrieve this object from within the callback procedure using the System.IAsyncResult.AsyncState property.</param>
    /// <returns>An IAsyncResult that can be used to poll, wait for results, or both; this value is also needed when invoking EndExecuteNonQuery, which returns the number of rows affected.</returns>
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, Object state) {
      return  BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }
    /// <summary>
    /// Finishes asynchronous execution of a Transact-SQL statement.
    /// </summary>
    /// <param name="asyncResult">The IAsyncResult returned by the call to BeginExecuteNonQuery that has been started.</param>
    /// <returns>Returns the number of rows affected by the sql statement.</returns>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      // The pending flag is cleared before EndInvoke. A new Begin call is therefore allowed even
      // if EndInvoke rethrows the execution's exception.
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      return this._nonQueryEvent.EndInvoke(asyncResult);
    }

    public void SetContextVariable(string variableName, string variableValue)
    {
       // Keys are lower-cased, so names differing only in case collide. A repeated name replaces
       // the earlier value.
       _contextVariables[variableName.ToLower()] = variableValue;
    }
    #endregion

    #region Overridden methods
    /// <summary>
    /// Overrided the ExecuteDbDataReader with a new implementation to
    /// retun ExchangeDataReader
    /// </summary>
    protected override System.Data.Common.DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      return ExecuteDataReader(behavior);
    }

    /// <summary>
    /// Behaviour is translated by ez.F before execution, and the same translated value is handed to
    /// the reader. With CloseConnection, closing the reader disposes the statement and closes the
    /// connection through OnDataReaderClosed.
    /// </summary>
    private ExchangeDataReader ExecuteDataReader(CommandBehavior behavior) {
      this.VerifyConnectionPresentAndOpen();
      ExchangeDataReader rdr = null;
      // The handler is null unless CloseConnection is set. Adding a null delegate to Closed is a
      // no-op, so readers for other behaviours leave the connection open.
      EventHandler closedEventHandler = ((CommandBehavior.CloseConnection & behavior) != 0) ? new EventHandler(this.OnDataReaderClosed) : null;
      try {
        _adoStatement.D(belmelia.ez.F(behavior));
        string tableName = _adoStatement.Bw() == null ? belmelia.cx.bir : _adoStatement.Bw().i();
        We resultSet = _adoStatement.SB(this. DeriveParameters());
        rdr = new ExchangeDataReader(resultSet, tableName, belmelia.ez.F(behavior));
        if (_adoStatement.q()) {
          rdr.D(1);
        }
        rdr.E(new EventHandler(this.OnSPOutputResultFetched));
        rdr.Closed += closedEventHandler;
        rdr.c(this.Connection.j().Fm());
        rdr.t();
      } catch (Exception e) {
        // Exceptions whose inner exception is already a DbException are rethrown unchanged. Every
        // other failure is wrapped as error 500, with the original message and the exception kept
        // as the inner one.
        if (e.InnerException is System.Data.Common.DbException) {
          throw;
        }
        throw belmelia.v.f(500, belmelia.GT.q("Could not execute the specified command: {0}", e.Message), e);
      }
      return rdr;
    }

    /// <summary>
    /// The affected-row count is read from the result set before output parameters are filled. For
    /// a multi-result set, each result that reports output values refreshes the parameters before
    /// the loop advances. A null result set counts as 0 rows.
    /// </summary>
    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      belmelia.We rs = null;
      try {
        _adoStatement.D(belmelia.ez.F(behavior));
        rs = _adoStatement.SB(this.DeriveParameters());
        if (rs != null) {
          int result = rs.IH();
          if (rs is belmelia.SN) {
            belmelia.SN mrs = (belmelia.SN)rs;
            do {
              if (mrs.UC()) {
                this.OnSPOutputResultFetched(mrs, new EventArgs());
              }
            } while (mrs.az());
          } else if (rs is belmelia.Sl) {
            this.OnSPOutputResultFetched(rs, new EventArgs());
          }
          return result;
        }
        return 0;
      } catch (Exception e) {
        if (e.InnerException is System.Data.Common.DbException) {
          throw;
        }
        throw belmelia.v.f(500, belmelia.GT.q("Could not execute the specified command: {0}", e.Message), e);
      } finally {
        if (rs != null) {
          rs.Il();
        }
        if (_adoStatement.A() == null) {
          _adoStatement.dW(); 
        }
      }
    }

    private delegate int NonQueryEventHandler(CommandBehavior behavior);

    /// <summary>
    /// Only one asynchronous operation may be pending per command, whether non-query or reader,
    /// because both share the _pendingAsyncRequest flag. The flag is set under SyncObject before
    /// the delegate is started, and cleared by the matching End call.
    /// </summary>
    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      lock(SyncObject) {
        if (_pendingAsyncRequest) {
          throw belmelia.v.d(500, belmelia.GT.q("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }
        _pendingAsyncRequest = true;
      }
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    private delegate ExchangeDataReader ReaderQueryEventHandler(CommandBehavior behavior);
    #endregion

    #region DataReader Execution Functions

    /// <summary>
    /// Executes the DbCommand against the ExchangeConnection and uses the CommandTimeout.
    /// </summary>
    /// <returns>The data returned from the query as a ExchangeDataReader.</returns>
    public new ExchangeDataReader ExecuteReader() {
      // Any still-open reader from this command is closed first, so a command has at most one open
      // reader at a time.
      if (U != null && !U.IsClosed) { 
        U.Close(); 
      }
      U = base.ExecuteReader();
      return (ExchangeDataReader)U;
    }

    /// <summary>
    /// Executes the DbCommand against the ExchangeConnection by using the provided CommandBehavior.
    /// </summary>
    /// <param name="behavior">One of the CommandBehavior values, which indicate options for statement execution and data retrieval.</param>
    /// <returns>The data returned from the query as a ExchangeDataReader.</returns>
    public new ExchangeDataReader ExecuteReader(CommandBehavior behavior) {
      if (U != null && !U.IsClosed) { U.Close(); }
      U = base.ExecuteReader(behavior);
      return (ExchangeDataReader)U;
    }

    /// <summary>
    /// Initiates the asynchronous execution of the DbCommand against the ExchangeConnection by using the provided CommandBehavior.
    /// </summary>
    /// <param name="behavior">One of the CommandBehavior values, which indicate options for statement execution and data retrieval.</param>
    /// <returns>An IAsyncResult that can be used to poll, wait for results, or both; this value is also needed when invoking EndExecuteReader, which returns a ExchangeDataReader instance that can be used to retrieve the returned rows.</returns>
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      return BeginExecuteReader(null, null, behavior);
    }

    /// <summary>
    /// Initiates the asynchronous execution of the DbCommand.
    /// </summary> 
    /// <returns>An IAsyncResult that can be used to poll, wait for results, or both; this value is also needed when invoking EndExecuteReader, which returns a ExchangeDataReader instance that can be used to retrieve the returned rows.</returns>
    public IAsyncResult BeginExecuteReader() {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    /// <summary>
    /// Initiates the asynchronous execution of the DbCommand.
    /// </summary> 
    /// <param name="callback">An System.AsyncCallback delegate that is invoked when the command's execution has completed. Pass a null reference (Nothing in Visual Basic) to indicate that no callback is required.</param>
    /// <param name="state">A user-defined state object that is passed to the callback procedure. Retrieve this object from within the callback procedure using the System.IAsyncResult.AsyncState property.</param>
    /// <returns>An IAsyncResult that can be used to poll, wait for results, or both; this value is also needed when invoking EndExecuteReader, which returns a ExchangeDataReader instance that can be used to retrieve the returned rows.</returns>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state) {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    /// <summary>
    /// Initiates the asynchronous execution of the DbCommand.
    /// </summary> 
    /// <param name="callback">An System.AsyncCallback delegate that is invoked when the command's execution has completed. Pass a null reference (Nothing in Visual Basic) to indicate that no callback is required.</param>
    /// <param name="state">A user-defined state object that is passed to the callback procedure. Retrieve this object from within the callback procedure using the System.IAsyncResult.AsyncState property.</param>
    /// <param name="behavior">One of the CommandBehavior values, which indicate options for statement execution and data retrieval.</param>
    /// <returns>An IAsyncResult that can be used to poll, wait for results, or both; this value is also needed when invoking EndExecuteReader, which returns a ExchangeDataReader instance that can be used to retrieve the returned rows.</returns>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw belmelia.v.d(500, 
              belmelia.GT.q("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }
        _pendingAsyncRequest = true;
      }
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <summary>
    /// Finishes asynchronous execution of a Transact-SQL statement or stored procedure that was started with 
    /// a call to <see cref="BeginExecuteReader()"/>.
    /// </summary>
    /// <param name="asyncResult">The IAsyncResult returned by the call to a BeginExecuteReader that has been started.</param>
    /// <returns>Returns the DataReader data to be used to read the result set sent by execution of the command.</returns>
    public ExchangeDataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      return this._readerQueryEvent.EndInvoke(asyncResult);
    }
    #endregion
    #region Prepare, BuildParameters, Warnings

    /// <summary>Creates a prepared (or compiled) version of the command on the data 
    /// source.</summary>
    /// <remarks>You can exercise tighter control over your parameters by using the Prepare 
    /// method when you explicitly declare the type, precision, and scale of a parameter — 
    /// by setting the ExchangeParameter.DbType, ExchangeParameter.Precision, and 
    /// ExchangeParameter.Scale properties of a ExchangeParameter object. If you do not, 
    /// the provider assumes default values for parameters.</remarks>
    public override void Prepare() {
      // Prepare silently does nothing without an open connection. The statement is then created
      // lazily by VerifyConnectionPresentAndOpen at execution time.
      if (this.Connection == null || this.Connection.State != ConnectionState.Open) {
        return;
      }
      if (_adoStatement == null) {
        _adoStatement = providerexchangeConnection.s(_commandType, _commandText);

        _adoStatement.V(_commandTimeout);
      } else if (_commandText != null && !_commandText.Equals(_adoStatement.k().e())) {
        _adoStatement.dW();
        _adoStatement = providerexchangeConnection.s(_commandType, _commandText);
        _adoStatement.V(_commandTimeout);
      }
      _adoStatement.r(this._contextVariables);
      _adoStatement.da();
    }

    /// <summary>Populates a ExchangeParameterCollection with ExchangeParameter objects that 
    /// represent the original command parameters of a parameterized statement.</summary> 
    public void BuildParameters() {
      // The BuildParameters method is unnecessary in most situations. Visual Studio .NET 
      // calls this method from its CommandBuilder objects. Most .NET Framework data providers 
      // do not support this method and throw an exception when you call it.
    }

    /// <summary>Returns any warnings from the last command executed.</summary>
    /// <returns>A list of warnings; empty if there are no warnings.</returns>
    public List<vQK> GetWarnings() {
      // Only vvz entries in the driver's chain contribute warnings. A null connection state yields
      // an empty list.
      List<vQK> result = new List<vQK>();
      er erWarn = Connection.j();
      if (erWarn != null) {
        rY b = erWarn.aI();
        while (b != null)
        {
          if (b is vvz)
          {
            List<vQK> err = ((vvz)b).H();
            if (err != null)
            {
              result.AddRange(err);
            }
          }
          b = b.JN();
        }
      }
      return result;
    }

    /// <summary>Clears any warnings from the last command executed.</summary>
    public void ClearWarnings() {
      er erWarn = Connection.j();
      if (erWarn != null)
      {
        rY b = erWarn.aI();
        while (b != null)
        {
          if (b is vvz)
          {
            ((vvz)b).N();
          }
          b = b.JN();
        }
      }
    }
    #endregion
    #region Internal method for exposing ceo functionality
    internal override Hzr GetSqlParser(string commandText) {
      // The cache key is the raw text, compared ordinally. Texts differing only in case get their
      // own parser.
      string key = (commandText);
      Hzr parser;
      if (_sqlParsers.TryGetValue(key, out parser)) {
        return parser;
      } else {
        _sqlParsers.Add(key, Hzr.i(commandText));
        return _sqlParsers[key];
      }
    }
    private Dictionary<String, Hzr> _sqlParsers;

    internal override HxS GetCDataStatement() {
      return _adoStatement;
    }

    internal override Hashtable GetContextVariables() {
      return _contextVariables;
    }

    #endregion
    #region Internal members for assisting the Connection

    /// <summary>
    /// Both branches clear Parameters before refilling them, so any user-added parameters are lost.
    /// An empty CommandText throws before anything is cleared.
    /// </summary>
    internal void FillDeriveParameters() {
      String commandText = this.CommandText;

      if (String.IsNullOrEmpty(commandText)) {
        throw belmelia.v.d(500, belmelia.GT.q("{0} property has not been initialized", "CommandText"));
      }
      try {
        if (_commandType == (int)System.Data.CommandType.StoredProcedure) {
          parameters.Clear();
          DataTable schema = this.Connection.GetSchema(belmelia.cl.I, new String[] { commandText });
          foreach (DataRow row in schema.Rows) {
            String parameterName = row["PARAMETER_NAME"] as String;
            DbType type = belmelia.ez.w(row["PROVIDER_TYPE"] as Type);
            ExchangeParameter newParam = new ExchangeParameter(parameterName, type);
            String direction = row["PARAMETER_MODE"] as String;
            // A null or unrecognised PARAMETER_MODE defaults to Input. Matching of OUT and INOUT
            // ignores case.
            ParameterDirection paramDirection = ParameterDirection.Input;

            if (direction != null) {
              StringComparison comp = StringComparison.InvariantCultureIgnoreCase;
              if (direction.Equals("OUT", comp)) {
                paramDirection = ParameterDirection.Output;
              } else if (direction.Equals("INOUT", comp)) {
                paramDirection = ParameterDirection.InputOutput;
              }
            }
            newParam.Direction = paramDirection;
            parameters.Add(newParam);
          }
        } else if (_commandType == (int)System.Data.CommandType.Text) {

          this.Prepare();
          parameters.Clear();
          if (_adoStatement != null && _adoStatement.k() != null && _adoStatement.k().s() != null) {
            belmelia.HYx ceoParams = _adoStatement.k().s();
            List<belmelia.vQI> pcParams = new List<belmelia.vQI>();
            belmelia.vUI.L(ceoParams, pcParams);
            foreach (belmelia.vQI pcParam in pcParams) {
              // Parameters that appear more than once in the statement are added only once.
              if (!parameters.Contains(pcParam.i())) {
                ExchangeParameter newParam = new ExchangeParameter(pcParam.i(), pcParam.X(), belmelia.ez.t(pcParam.b()));
                parameters.Add(newParam);
              }
            }
          }
        }
      } catch (Exception e) {
        throw belmelia.v.H(e);
      }
    }

    internal override vQO DeriveParameters() {
      belmelia.vQO parameterCache = this._parameterCache;
      ExchangeParameterCollection boundParameters = Parameters;
      // Reordering applies only when the first parameter's name starts with "?". Each placeholder
      // of the parsed statement is matched to the first parameter whose name, after its first
      // character, equals the placeholder name. Parameters are then bound in placeholder order
      // instead of collection order.
      if (_adoStatement is belmelia.HFd && Parameters.Count > 0 && belmelia.rH.CC(Parameters[0].A(), "?", false)) {
        belmelia.HTY statement = ((belmelia.HFd)_adoStatement).h();
        int numParameters = statement.w().SW();

        int[] idx = new int[numParameters];
        for (int i = 0; i < numParameters; i++) {
          belmelia.vQW bind = statement.i(i);
          // -1 marks a placeholder with no matching parameter. That placeholder is dropped from
          // the bound list, so the bound count can be lower than the placeholder count.
          idx[i] = -1;
          for (int j = 0; j < Parameters.Count; j++) {
            ExchangeParameter par = Parameters[j];
            if (belmelia.rH.e(par.A(), 1, bind.k(), 0)) {
              idx[i] = j;
              break;
            }
          }
        }
        boundParameters = new ExchangeParameterCollection();
        for (int i = 0; i < numParameters; i++) {
          if (idx[i] >= 0) {
            boundParameters.Add(Parameters[idx[i]]);
          }
        }
      }

      // The cache is sized to all bound parameters first. Each ReturnValue parameter then shrinks
      // it by one, because return values are read back from the result and never bound.
      parameterCache.s(boundParameters.Count);

      // The index advances only for bound parameters. Cache slots therefore stay contiguous even
      // when ReturnValue entries are skipped.
      int index = 0;
      foreach (ExchangeParameter param in boundParameters) {
        if (param.Direction == ParameterDirection.ReturnValue) {
          parameterCache.s(parameterCache.get_Count() - 1);
          continue;
        }

        // Direction codes are 0 for input, 1 for output and 2 for input-output. Any other
        // direction keeps the default of 1.
        int direction = 1;
        switch (param.Direction) {
          case ParameterDirection.Input: 
            direction = 0;
            break;
          case ParameterDirection.Output:
            direction = 1;
            break;
          case ParameterDirection.InputOutput:
            direction = 2;
            break;
        }
        object value = param.Value;
       
        if (param.Value is DateTime) {
          DateTime dtvalue = (DateTime)param.Value;
          // When the connection's flag is set, non-UTC values are converted to UTC. When it is not
          // set, UTC values are converted to local time. Unspecified-kind values therefore count
          // as local under the first rule. With no connection, the value is passed through
          // unchanged.
          if (Connection != null) {
            bool useLocalTime = Connection.j().bjs.R;
            if (useLocalTime && dtvalue.Kind != DateTimeKind.Utc) {
              dtvalue = dtvalue.ToUniversalTime();
            } else if (!useLocalTime && dtvalue.Kind == DateTimeKind.Utc) {
              dtvalue = dtvalue.ToLocalTime();
            }
          }
          value = new belmelia.OK(dtvalue);
        } else if (param.Value is TimeSpan) {
          if (GetUseRSBTime()) {
            TimeSpan timeValue = (TimeSpan)param.Value;
            // Ticks % TicksPerSecond gives the sub-second part in 100 ns ticks, and * 100 turns it
            // into nanoseconds. For example, 0.5 s is 5,000,000 ticks, which becomes 500,000,000.
            // The int cast happens before the multiply, which is fine for any value under one
            // second.
            value = Br.r(timeValue.Hours, timeValue.Minutes, timeValue.Seconds, (int)(timeValue.Ticks % TimeSpan.TicksPerSecond) * 100);
          } else {
            TimeSpan timeValue = (TimeSpan)param.Value;
            // The time span is added to the Hdl.buh tick base to form a DateTime, and is flagged
            // as time-only (kind 2).
            DateTime dtValue = new DateTime(timeValue.Ticks + Hdl.buh);
            value = new belmelia.OK(dtValue);
            ((belmelia.OK)value).KY(2);
          }
        } else if (param.Value == DBNull.Value) {
          value = null;
        } else if (param.Value is byte[]) {
          byte[] bytesValue = (byte[])param.Value;
          value = new belmelia.QTr(bytesValue);
        } else if (param.Value is System.IO.Stream) {
          System.IO.Stream streamValue = (System.IO.Stream)param.Value;
          value = (belmelia.Qvd)streamValue;
        }
        // An explicit DbType of DateTime, Date or Time overrides the kind flag set above. For any
        // other DbType, the earlier flag stays.
        if (value is belmelia.OK) {
          if (DbType.DateTime == param.DbType) {
            ((belmelia.OK)value).KY(0);
          } else if (DbType.Date == param.DbType) {
            ((belmelia.OK)value).KY(1);
          } else if (DbType.Time == param.DbType) {
            ((belmelia.OK)value).KY(2);
          }
        }

        // Type 13 is used for a null value unless the parameter reports l(), in which case its
        // declared DbType is kept. Streams always use type 1. For DbType.Object, the type is
        // inferred from the value's runtime type.
        int type = 13;
        if (value != null) {
          if (value is belmelia.Qvd) {
            type = 1;
          } else {
            type = (int)(param.DbType == DbType.Object ? ez.w(value.GetType()) : param.DbType);
          }
        } else if (param.l()) {
          type = (int)param.DbType;
        }

        // Cached bind entries are reused across executions and updated in place. New entries are
        // created only for slots that are still empty.
        belmelia.vQI bindValue = parameterCache.o(index);

        if (bindValue == null) {
          if (value is belmelia.Qvd) {
            bindValue = new belmelia.vQI(param.x(), type, direction, (belmelia.Qvd)value, param.Size);
          } else {
            bindValue = new belmelia.vQI(param.x(), type, direction, value);
          }
          parameterCache.p(index, bindValue);
        } else {
          bindValue = parameterCache.o(index);
          bindValue.c(param.x());
          bindValue.b(type);
          bindValue.u(direction);
          if (value is belmelia.Qvd) {
            bindValue.F((belmelia.Qvd)value, param.Size);
          } else {
            bindValue.h(value);
          }
        }
        bindValue.w(Connection.j().ag());

        ++index;
      }
      return parameterCache;
    }
    #endregion

    #region ICloneable Members

    object ICloneable.Clone() {
      ExchangeCommand newCmd = new ExchangeCommand(this);

      return newCmd;
    }

    #endregion
    #region IDisposable
    /// <summary>
    /// Failures while disposing the statement are swallowed so that Close always completes.
    /// Parameters and caches are nulled, so the command is unusable afterwards.
    /// </summary>
    protected override void Close() {
      lock (this) {
        if (_adoStatement != null) {
          try {
            _adoStatement.dW();
          } catch {
          }
          _adoStatement = null;
        }

        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }

      base.Close();
    }

    #endregion

    #region Internal Methods
    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (_adoStatement != null) {
        _adoStatement.dW();
      }
      if (this.Connection != null) {
        this.Connection.Close();
      }
    }

    /// <summary>
    /// Output and input-output values are read by parameter name, and return values by type. Nested
    /// result sets are wrapped in readers. Failures for individual parameters are ignored, so one
    /// bad parameter does not block the rest.
    /// </summary>
    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      belmelia.Sl resultSet = (belmelia.Sl)sender;
      if (this.parameters != null) {
        foreach (ExchangeParameter param in parameters) {
          try {
            if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput) {
              param.Value = resultSet.TW(param.x(), (int)param.DbType);
            }

            if (param.Direction == ParameterDirection.ReturnValue) {
              param.Value = resultSet.aQ((int)param.DbType);
            }
            if (param.Value is belmelia.We) {
              ExchangeDataReader nestedRdr = new ExchangeDataReader((belmelia.We)param.Value, param.x(), belmelia.ez.F(CommandBehavior.Default));
              nestedRdr.t();
              param.Value = nestedRdr;
            }
          } catch (Exception) {
          }
        }
      }
    }
    #endregion
    #region Private methods

    /// <summary>
    /// This ensures a statement exists for the current text and connection. If the driver
    /// connection is missing or not open, the statement is built against the shared
    /// DEFAULT_CONNECTION and rebound after the connection opens or initialises.
    /// </summary>
    private void VerifyConnectionPresentAndOpen() {
      belmelia.HQQ statementConstructor;
      belmelia.er dbConnection;
      int statementOptions;

      if (this.Connection == null) {
        throw belmelia.v.C(240);
      }

      dbConnection = Connection.j();
      if (dbConnection == null || !dbConnection.F()) {
        dbConnection = DEFAULT_CONNECTION;
        statementConstructor = dbConnection.aW();
      } else {
        statementConstructor = Connection.X();
      }

      if (_adoStatement == null) {
        _adoStatement = statementConstructor.TN(dbConnection, _commandType, _commandText);
        _adoStatement.V(_commandTimeout);
      } else if (_commandText != null && !_commandText.Equals(_adoStatement.k().e())) {
        _adoStatement.dW();
        _adoStatement = statementConstructor.TN(dbConnection, _commandType, _commandText);
        _adoStatement.V(_commandTimeout);
      } else if (!object.ReferenceEquals(_adoStatement.p(), dbConnection)) {
        _adoStatement.w(dbConnection);
      }
      _adoStatement.r(this._contextVariables);
      statementOptions = _adoStatement.dg();

      if (!dbConnection.F()) {
        // Statement option bit 2 requires a full Open; otherwise Initialize is enough. After
        // either, the statement is moved onto the real connection and re-prepared with its own
        // parsed form.
        if (0 < (statementOptions & 2)) {
          this.Connection.Open();
        } else {
          this.Connection.Initialize();
        }
        _adoStatement.w(this.Connection.j());
        _adoStatement.Sm(_adoStatement.k());
        _adoStatement.F(_adoStatement.F());
        _adoStatement.dN();
      }

      // Option bit 4 asks the connection to run p() before execution.
      if (0 < (statementOptions & 4)) {
        this.Connection.p();
      }
    }


    #endregion

    private bool GetUseRSBTime() {
      return this.Connection == null ? false : Connection.j().TI(belmelia.vvW.bzr, false);
    }

    private static belmelia.ex DEFAULT_CONNECTION = new belmelia.ex(belmelia.x.A);

    #region Member Variables
    private ExchangeConnection providerexchangeConnection;
    private belmelia.HxS _adoStatement;
    private ExchangeCommand.NonQueryEventHandler _nonQueryEvent;
    private ExchangeCommand.ReaderQueryEventHandler _readerQueryEvent;
    private ExchangeTransaction transaction = null;
    private ExchangeParameterCollection parameters = new ExchangeParameterCollection();
    bool _designTimeVisible = true;
    string _commandText = "";
    int _commandTimeout = 0;
    int _commandType = (int)System.Data.CommandType.Text;
    object SyncObject = new object();
    bool _pendingAsyncRequest = false;
    vQO _parameterCache = new vQO();
    private vJd<string, string> _contextVariables = new vJd<string, string>();
    #endregion

    #region Provider functionality
    [EditorAttribute(typeof(System.Data.CData.Exchange.AboutExchangeConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("CData ODBC Driver for Microsoft Exchange 2024 - www.cdata.com")]
    public string About {
      get {
        return "CData ADO.NET Provider for Microsoft Exchange 2024 [Build 9175]";
      }
      set {
      }
    }
    #endregion
  }
}
