/*
 * Implements an ADO.NET command that keeps its command text, type, timeout and parameters, and
 * builds a statement object from the connection when it is first prepared or executed. Every
 * execution path, whether reader, scalar, non-query or asynchronous, first runs
 * VerifyConnectionPresentAndOpen, which creates, rebuilds or rebinds that statement.
 * DeriveParameters then turns the parameter collection into bind descriptors held in one reused
 * cache. Stored-procedure outputs are copied back into the parameters by OnSPOutputResultFetched.
 * The reader and non-query Begin methods share one pending flag under SyncObject, so only one
 * asynchronous call can be outstanding until its matching End runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using QueryRewriting;

namespace System.Data.CData.ServiceNow {

  [DesignerAttribute("System.Data.CData.ServiceNow.ServiceNowCommandDesigner, System.Data.CData.ServiceNow.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ServiceNowCommand : ProviderCommandBase, IDbCommand, IDisposable, ICloneable {
    /// <summary>
    /// The delegate signatures match the private ExecuteNonQuery(CommandBehavior) and the public
    /// ExecuteReader(CommandBehavior), so the Begin methods can run them through BeginInvoke.
    /// </summary>
    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate ServiceNowDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    /// <summary>
    /// These are the bind direction codes given to ParameterDescriptor; DeriveParameters maps each
    /// ParameterDirection onto one of them.
    /// </summary>
    private const int BIND_INPUT = 0;
    private const int BIND_OUTPUT = 1;
    private const int BIND_INPUT_OUTPUT = 2;
    /// <summary>
    /// Kind codes passed to CDataDateTime.setKind; DeriveParameters picks one from the parameter's
    /// DbType.
    /// </summary>
    private const int KIND_DATE_TIME = 0;
    private const int KIND_DATE = 1;
    private const int KIND_TIME = 2;
    /// <summary>
    /// Flags tested against the statement's getConnectionHoldBits: OPEN picks Connection.Open over
    /// Initialize for a closed session, and VALIDATE triggers ValidateLicense on every
    /// verification.
    /// </summary>
    private const int HOLD_BIT_OPEN = 2;
    private const int HOLD_BIT_VALIDATE = 4;

    /// <summary>
    /// A static session shared by all instances; VerifyConnectionPresentAndOpen falls back to it
    /// when the command's own connection has no open session.
    /// </summary>
    private static ConnectionSession DEFAULT_CONNECTION = 
      new ConnectionSession(DriverSettings.EditionName);
    private ServiceNowConnection providerservicenowConnection;
    /// <summary>
    /// Null until Prepare or the first execution, rebuilt whenever CommandText no longer equals its
    /// SQL, and reset to null by Close.
    /// </summary>
    private CDataStatement _adoStatement;
    private NonQueryEventHandler _nonQueryEvent;
    private ReaderQueryEventHandler _readerQueryEvent;
    /// <summary>
    /// Parser cache keyed by exact command text; it is filled by GetSqlParser and dropped in Close.
    /// </summary>
    private Dictionary<String, SqlParser> _sqlParsers;

    /// <summary> 
    /// About information for .NET Data Provider 
    /// </summary>
    [DefaultValue("CData ODBC Driver for ServiceNow 2024 - www.cdata.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof (AboutServiceNowConnectionTypeEditor), typeof (System.Drawing.Design.UITypeEditor))]
    public string About {
      get {
        return "CData ADO.NET Provider for ServiceNow 2024 [Build 9175]";
      }
      // Assigned values are discarded; the getter always returns the same fixed string.
      set {}
    }

    /// <summary> 
    /// Initializes a new instance of the ServiceNowCommand class. 
    /// </summary>
    public ServiceNowCommand() : this(null, (ServiceNowConnection)null) {}

    /// <summary> 
    /// Initializes a new instance of the ServiceNowCommand class using the given commandText.
    /// </summary>
    public ServiceNowCommand(string commandText) : this(commandText, (ServiceNowConnection)null) {}

    /// <summary> 
    /// Initializes a new instance of the ServiceNowCommand class using the given ServiceNowCommand object.
    /// </summary>
    public ServiceNowCommand(ServiceNowCommand cmd) : this(cmd.CommandText, cmd.Connection) {
      // The copy keeps all settings, and each parameter is cloned so the two commands do not share
      // parameter objects. No statement is copied; the new command builds its own on first use.
      this.CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      this.DesignTimeVisible = cmd.DesignTimeVisible;
      this.Transaction = cmd.Transaction;
      this.UpdatedRowSource = cmd.UpdatedRowSource;
      foreach (ServiceNowParameter p in cmd.Parameters) {
        this.Parameters.Add(p.Clone());
      }
    }

    /// <summary> 
    /// Initializes a new instance of the ServiceNowCommand class using the given commandText and connection.
    /// </summary>
    public ServiceNowCommand(string commandText, ServiceNowConnection connection) : this(commandText, connection, (ServiceNowTransaction)null) {}

    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;

    private ServiceNowTransaction transaction = null;
    private ServiceNowParameterCollection parameters = new ServiceNowParameterCollection();
    /// <summary> 
    /// Initializes a new instance of the ServiceNowCommand class using the given commandText,connection,transaction.
    /// </summary>
    public ServiceNowCommand(string commandText, ServiceNowConnection connection, ServiceNowTransaction transaction) {
      // Ordinal comparison means command texts that differ only in case get separate parsers.
      this._sqlParsers = new Dictionary<String, SqlParser>(StringComparer.Ordinal);
      this.Connection = connection;
      this.CommandText = commandText;
      this.Transaction = transaction;
    }

    private bool _designTimeVisible = true;
    private string _commandText = "";
    /// <summary>
    /// Passed to the statement when one is created and again whenever the property changes.
    /// </summary>
    private int _commandTimeout = 0;
    /// <summary>
    /// Kept as an int because createDataCommand takes the command type as an int.
    /// </summary>
    private int _commandType = (int)CommandType.Text;
    /// <summary>
    /// Guards _pendingAsyncRequest so that the check and the set in the Begin methods happen
    /// atomically.
    /// </summary>
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;
    /// <summary>
    /// Reused across executions: DeriveParameters updates existing descriptors in place and returns
    /// this same instance each time.
    /// </summary>
    private BatchOptions _parameterCache = new BatchOptions();
    /// <summary>
    /// Forwarded to the statement on every Prepare and verification, so variables set later still
    /// take effect; SetContextVariable lower-cases the keys.
    /// </summary>
    private ContextVariableDictionary<string, string> _contextVariables = new ContextVariableDictionary<string, string>();

    /// <summary> 
    /// Gets or sets the SQL statement resulting from the logical expression of the ServiceNowCommand. 
    /// </summary>
    public override string CommandText {
      get { return this._commandText; }
      // Setting the text does not touch the statement; the mismatch with the statement's SQL is
      // detected at the next Prepare or execution, which rebuilds it.
      set { this._commandText = value; }
    }

    /// <summary> <para> Gets or sets the connection used when executing this command.</para>
   /// </summary>
    protected override DbConnection DbConnection {
      get {
        return providerservicenowConnection;
      }
      set {
        // A connection of any other type throws InvalidCastException here, while null is stored as
        // is.
        providerservicenowConnection = (ServiceNowConnection)value;
      }
    }

    /// <summary> 
    /// Gets or sets the connection used when executing this command. 
    /// </summary>
    public ServiceNowConnection Connection {
      get {
        return providerservicenowConnection;
      }
      set {
        this.providerservicenowConnection = value;
      }
    }

    /// <summary> 
    /// Gets or sets the number of seconds to wait for a command to execute before cancelling the attempt.  
    /// </summary>
    public override int CommandTimeout {
      get { return this._commandTimeout; }
      set {
        this._commandTimeout = value;

        // Applies the new timeout to an existing statement at once; a statement created later
        // receives it when it is built.
        if (_adoStatement != null)
           _adoStatement.setCommandTimeout(_commandTimeout);
      }
    }

    /// <summary> 
    /// Gets or sets the type of command, such as simple text, or a more complicated command like a stored procedure. 
    /// </summary>
    public override CommandType CommandType {
      get { return (CommandType)this._commandType; }
      set { this._commandType = (int)value; }
    }

    /// <summary> 
    /// Gets the ParameterCollection for the ServiceNow statement. 
    /// </summary>
    protected override DbParameterCollection DbParameterCollection {
      get {
        return Parameters;
      }
    }

    /// <summary> <para> Gets the <see cref='System.Data.CData.ServiceNow.ServiceNowCommand.Parameters' path='docs/minclude/coll[@name="parameters"][@item="System.Data.CData.ServiceNow.ServiceNowCommand.DbParameterCollection"]/*'/> </para>
    /// </summary>
    public ServiceNowParameterCollection Parameters {
      get {
        return parameters;
      }
    }

    /// <summary> 
    /// Gets or sets a value indicating whether the command object should be visible in a Containor control. 
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)
    , DefaultValue(true)
    , DesignOnly(true)
    , Browsable(false)]
    public override bool DesignTimeVisible {
      get { return this._designTimeVisible; }
      set { this._designTimeVisible = value; }
    }

    /// <summary> <para> Gets or sets the <see cref='System.Data.Common.DbTransaction'/> within which this <see cref='System.Data.Common.DbCommand'/> object executes.</para>
    /// </summary>
    protected override DbTransaction DbTransaction {
      get {
        return Transaction;
      }
      set {
        Transaction = (ServiceNowTransaction)value;
      }
    }

    /// <summary> 
    /// Gets or sets the ServiceNowTransaction instance in which the ServiceNowCommand executes. 
    /// </summary>
    public ServiceNowTransaction Transaction {
      get { return this.transaction; }
      set { this.transaction = value; }
    }

    /// <summary> 
    /// Gets or sets how command results are applied to the DataRow when used by the DbDataAdapter's Update method. 
    /// </summary>
    public override UpdateRowSource UpdatedRowSource {
      get { return this.updatedRowSource; }
      set { this.updatedRowSource = value; }
    }

    /// <summary> <para> Attempts to cancels the execution of a <see cref='System.Data.Common.DbCommand'/>.</para>
    /// </summary>
    public override void Cancel() {
      // Does nothing if no statement has been created yet.
      if (_adoStatement != null)
        _adoStatement.Cancel();
    }

    /// <summary> <para> Creates a new instance of a <see cref='System.Data.Common.DbParameter'/> object.</para>
    /// </summary>
    protected override DbParameter CreateDbParameter() {
      DbParameter p = new ServiceNowParameter();
      return p;
    }

    /// <summary> 
    /// Create a ServiceNowParameter . 
    /// </summary>
    public ServiceNowParameter CreateParameter() {
      ServiceNowParameter p = new ServiceNowParameter();
      return p;
    }

    /// <summary> 
    /// Executes the command and returns the number of rows affected. 
    /// </summary>
    public override int ExecuteNonQuery() {
      int rowCount = ExecuteNonQuery(CommandBehavior.Default);
      return rowCount;
    }

    /// <summary> 
    /// Executes the selected command and returns the first column of the first returned result set. 
    /// </summary>
    public override object ExecuteScalar() {
      VerifyConnectionPresentAndOpen();
      // Only the first row is read, and the using block disposes the reader. GetValue(0) supplies
      // the first column of that row.
      using (DbDataReader rdr = ExecuteReader(CommandBehavior.SingleRow)) {
        if (rdr.Read())
          return rdr.GetValue(0);
      }
      // An empty result yields null rather than DBNull.Value.
      return null;
    }

    /// <summary> Initiates the asynchronous execution of a DBCommand </summary> 
    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    /// <summary> Initiates the asynchronous execution of a DBCommand </summary> 
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <summary> Waits for the pending asynchronous DBCommand to complete. </summary> 
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      lock (SyncObject) {
        // The flag is cleared before EndInvoke blocks, so a new Begin call is allowed once End has
        // been entered.
        _pendingAsyncRequest = false;
      }
      // EndInvoke rethrows any exception raised by ExecuteNonQuery on the worker thread.
      return _nonQueryEvent.EndInvoke(asyncResult);
    }

    /// <summary> Sets a Context variable into the Provider </summary> 
    public void SetContextVariable(String variableName,String variableValue) {
      // Names are lower-cased, so "Foo" and "FOO" write the same entry and the last value wins; a
      // null name throws NullReferenceException.
      _contextVariables[(object)variableName.ToLower()] = (object)variableValue;
    }

    /// <summary> 
    /// Creates a new instance of a ServiceNowDataReader object. 
    /// </summary>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      // base.ExecuteReader and the overloads below arrive here through DbCommand.
      DbDataReader reader = ExecuteDataReader(behavior);
      return reader;
    }

    private ServiceNowDataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      ServiceNowDataReader reader = null;
      // With CloseConnection, the reader's Closed event runs OnDataReaderClosed, which closes both
      // the statement and the connection.
      EventHandler closedEvent = ((behavior & CommandBehavior.CloseConnection) !=
                                  0) ? new EventHandler(OnDataReaderClosed) : null;
      try {
        _adoStatement.setCommandBehavior(DbTypeConverter.convertCommandBehavior(behavior));
  
        String schema;
        // The schema handed to the reader comes from the statement's table info when there is one,
        // and otherwise from the default schema name.
        if (_adoStatement.getTableInfo() == null) {
          schema = DefaultSchemaNames.DEFAULT_SCHEMA;
        } else {
          schema = _adoStatement.getTableInfo().getSchema();
        }

        // DeriveParameters binds the current parameter values just before execution.
        CDataReader resultSet = _adoStatement.execute(DeriveParameters());
        reader = new ServiceNowDataReader(resultSet,schema,DbTypeConverter.convertCommandBehavior(behavior));

        if (_adoStatement.isTableCommand()) {
          reader.setRecordDisplayCount(1);
        }

        // Lets the reader push stored-procedure output values back into this command's parameters
        // when it fetches them.
        reader.setSPOutputResultFetchHandler(new EventHandler(OnSPOutputResultFetched));
        if (closedEvent != null)
          reader.Closed += closedEvent;
        reader.setNotNullString(Connection.Session().getNotNullString());
        // Initialization runs only after the reader's handlers, null string and display count have
        // been set.
        reader.initialize();

      } catch (Exception e) {
        // When the inner exception is a DbException, the exception is rethrown unchanged. Anything
        // else, including a DbException with no such inner exception, is wrapped as error 500 with
        // the original message.
        if (e.InnerException is DbException) {
          throw;
        } else {
          throw ServiceNowMessages.CreateError(500,
              MessageFormatter.Format("Could not execute the specified command: {0}", new Object[] { e.Message }),
              e);
        }
      }
      return reader;
    }

    /// <summary>
    /// Runs the statement and returns its row count; the result set is always closed in finally,
    /// and the statement is closed when it has no data connection.
    /// </summary>
    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      CDataReader resultSet = null;
      try {
        _adoStatement.setCommandBehavior(DbTypeConverter.convertCommandBehavior(behavior));

        resultSet = _adoStatement.execute(DeriveParameters());

        if (resultSet != null)
        {
          // The count is read before the datasets are walked, because that walk advances the
          // reader.
          int affectedRowCount = resultSet.getRowCount();

          if (resultSet is ResultSetReader) {
            ResultSetReader ds = (ResultSetReader)resultSet;
            // The do-while checks the first dataset before calling nextDataset, so a
            // single-dataset result is still checked for output values.
            do {
              if (ds.existNextDataTable()) {
                OnSPOutputResultFetched(ds, new EventArgs());
              }
            } while (ds.nextDataset());
          } else if (resultSet is StoredProcedure) {
            // The result itself is passed as sender, since OnSPOutputResultFetched reads output
            // values from the StoredProcedure it receives.
            OnSPOutputResultFetched(resultSet, new EventArgs());
          }

          return affectedRowCount;
        }
        else
        {
          // A null result set is reported as zero affected rows.
          return 0;
        }

      } catch (Exception e) {
        if (e.InnerException is DbException) {
          throw;
        } else {
          throw ServiceNowMessages.CreateError(500,
              MessageFormatter.Format("Could not execute the specified command: {0}", new Object[] { e.Message }),
              e);
        }
      } finally {
        if (resultSet != null)
          resultSet.close();
        // The statement is closed only when getDataConnection returns null, and this runs after a
        // failure too.
        if (_adoStatement.getDataConnection() == null)
          _adoStatement.close();
      }
    }

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior,
        AsyncCallback callback, object state) {
      // The check and the set share one lock, so of two racing Begin calls only one succeeds. The
      // flag is shared with BeginExecuteReader, so a pending reader call also blocks a non-query
      // call.
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw ServiceNowMessages.CreateWithMessage(500,
              MessageFormatter.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.",
                  new Object[] { "" }));
        }
        _pendingAsyncRequest = true;
      }
      // Kept in a field because EndExecuteNonQuery must call EndInvoke on the same delegate
      // instance; the pending flag prevents it from being overwritten first.
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      IAsyncResult res = _nonQueryEvent.BeginInvoke(behavior, callback, state);
      return res;
    }

    /// <summary> 
    /// Create a ServiceNowDataReader object. 
    /// </summary>
    new public ServiceNowDataReader ExecuteReader() {
      // A reader this command returned earlier is closed if still open, so only one reader per
      // command is live at a time.
      if (this.Reader != null && !this.Reader.IsClosed) {
        this.Reader.Close();
      }
      this.Reader = base.ExecuteReader();
      return (ServiceNowDataReader)this.Reader;
    }

    /// <summary> 
    /// Create a ServiceNowDataReader object using the CommandBehavior enumeration. 
    /// </summary>
    new public ServiceNowDataReader ExecuteReader(CommandBehavior behavior) {
      if (this.Reader != null && !this.Reader.IsClosed) {
        this.Reader.Close();
      }
      this.Reader = base.ExecuteReader(behavior);
      return (ServiceNowDataReader)this.Reader;
    }

    /// <summary> Initiates the asynchronous execution of a ServiceNowCommand with a potential ServiceNowCommand.CommandBehavior. </summary> 
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      return BeginExecuteReader(null, null, behavior);
    }

    /// <summary> Initiates the asynchronous execution of a ServiceNowCommand with the ServiceNowCommand.CommandBehavior set to Default. </summary> 
    public IAsyncResult BeginExecuteReader() {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    /// <summary> Initiates the asynchronous execution of a ServiceNowCommand with the ServiceNowCommand.CommandBehavior set to Default. </summary> 
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    /// <summary> Initiates the asynchronous execution of a ServiceNowCommand with a potential ServiceNowCommand.CommandBehavior. </summary> 
    public IAsyncResult BeginExecuteReader(AsyncCallback callback
        , object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw ServiceNowMessages.CreateWithMessage(500,
              MessageFormatter.Format("The command execution cannot proceed due to a pending asynchronous operation already in progress.",
                  new Object[] { "" }));
        }
        _pendingAsyncRequest = true;
      }
      // The method group resolves to the public ExecuteReader(CommandBehavior), so asynchronous
      // reads also close the previous reader.
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      IAsyncResult res = _readerQueryEvent.BeginInvoke(behavior, callback, state);
      return res;
    }

    /// <summary> Waits for the pending asynchronous ServiceNowCommand to complete. </summary> 
    public ServiceNowDataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock (SyncObject) {
        // As in EndExecuteNonQuery, the flag is cleared before waiting, and EndInvoke rethrows any
        // failure from the worker.
        _pendingAsyncRequest = false;
      }
      return _readerQueryEvent.EndInvoke(asyncResult);
    }

    /// <summary> 
    /// Prepare the command. 
    /// </summary>
    public override void Prepare() {
      // Without an open connection, Prepare returns silently; execution later builds the statement
      // through VerifyConnectionPresentAndOpen instead.
      if (Connection == null || Connection.State != ConnectionState.Open) {
        return;
      }

      // The statement is rebuilt only when CommandText differs from its SQL, and the old one is
      // closed first. A null CommandText keeps the existing statement.
      if (_adoStatement == null) {
        _adoStatement = providerservicenowConnection.createDataCommand(_commandType, _commandText);
        _adoStatement.setCommandTimeout(_commandTimeout);
      } else if (this._commandText != null && !this._commandText.Equals(_adoStatement.getQueryBuilder().getSQL())) {
        _adoStatement.close();
        _adoStatement = providerservicenowConnection.createDataCommand(_commandType, _commandText);
        _adoStatement.setCommandTimeout(_commandTimeout);
      }
      // Context variables are reapplied on each call, so ones set after an earlier Prepare still
      // reach the statement.
      _adoStatement.setContextVariables(_contextVariables);
      _adoStatement.prepare();
    }

    /// <summary>
    /// Derive Parameters and build
    /// </summary>
    public void BuildParameters() {
    }

    /// <summary> 
    /// Get all warnings from .Net Connection,Command,DataReader 
    /// </summary>
    public List<ConnectionWarning> GetWarnings() {
      // Walks the chain of warning holders linked by getNextInfo and gathers warnings from each
      // one that implements IWarningSource. A null session gives an empty list.
      List<ConnectionWarning> warnings = new List<ConnectionWarning>();
      ConnectionCore session = Connection.Session();
      if (session != null) {
        IBaseConnection wi = session.getWarningInfo();
        while (wi != null) {
          if (wi is IWarningSource) {
            List<ConnectionWarning> tmpWarnings = ((IWarningSource)wi).getWarnings();
            if (tmpWarnings != null) {
              warnings.AddRange(tmpWarnings);
            }
          }
          wi = wi.getNextInfo();
        }
      }
      return warnings;
    }

    /// <summary> 
    /// Clear all warnings from .Net Connection,Command,DataReader 
    /// </summary>
    public void ClearWarnings() {
      // Walks the same chain as GetWarnings and clears every holder that implements
      // IWarningSource.
      ConnectionCore session = Connection.Session();
      if (session != null) {
        IBaseConnection wi = session.getWarningInfo();
        while (wi != null) {
          if (wi is IWarningSource) {
            ((IWarningSource)wi).clearWarnings();
          }
          wi = wi.getNextInfo();
        }
      }
    }
    /// <summary>
    /// Parsers are cached per command text; keys compare ordinally, so text differing only in
    /// case gets its own parser.
    /// </summary>
    internal override SqlParser GetSqlParser(string commandText) {
      String key = commandText;
      SqlParser sqlParser ;
      if (this._sqlParsers.TryGetValue(key, out sqlParser)) {
        return sqlParser;
      } else {
        // A parser is created once per distinct text and kept until Close; a null commandText
        // makes the Dictionary throw ArgumentNullException.
        this._sqlParsers.Add(key ,SqlParser.createNewSqlParser(commandText));
        return this._sqlParsers[key];
      }
    }
    internal override CDataStatement GetCDataStatement() {
      // May return null before the first Prepare or execution, and after Close.
      return _adoStatement;
    }

    internal override Hashtable GetContextVariables() {
      return _contextVariables;
    }
   
    /// <summary>
    /// Replaces the parameter collection with parameters described by metadata, found by procedure
    /// name for stored procedures or taken from the parsed query's filter for text commands; other
    /// command types leave it unchanged.
    /// </summary>
    internal void FillDeriveParameters() {
      string cmdText = CommandText;

      // A null or empty CommandText fails before the try block, so this error is not passed
      // through WrapException.
      if (String.IsNullOrEmpty(cmdText)) {
        throw ServiceNowMessages.CreateWithMessage(500,
            MessageFormatter.Format("{0} property has not been initialized",
                new Object[] { "CommandText" }));
      }
      
      try
      {
        if (_commandType == (int)CommandType.StoredProcedure)
        {
          // Existing parameters are discarded, so values the caller set before this call are lost.
          parameters.Clear();
          DataTable dt = Connection.GetSchema(SchemaCollectionNames.PROCEDURE_PARAMETERS, new string[] { cmdText });

          foreach (DataRow row in dt.Rows)
          {
            string name = row["PARAMETER_NAME"] as string;
            DbType type = DbTypeConverter.GetDbTypeFromType(row["PROVIDER_TYPE"] as Type);

            ServiceNowParameter p = new ServiceNowParameter(name, type);
            string strdirection = row["PARAMETER_MODE"] as string;
            // Modes default to Input. Only "OUT" and "INOUT", matched case-insensitively, change
            // the direction, so "IN", unknown text or null all stay Input and ReturnValue is never
            // produced.
            ParameterDirection direction = ParameterDirection.Input;
            if (strdirection != null)
            {
              StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
              if (strdirection.Equals("OUT", comparison))
              {
                direction = ParameterDirection.Output;
              }
              else if (strdirection.Equals("INOUT", comparison))
              {
                direction = ParameterDirection.InputOutput;
              }
            }

            p.Direction = direction;
            parameters.Add(p);
          }
        }
        else if (_commandType == (int)CommandType.Text)
        {
          // Prepare builds or rebuilds the statement so its query builder exposes the filter. With
          // a closed connection it does nothing, which the null checks below allow for.
          Prepare();
          parameters.Clear();
          if (_adoStatement != null && _adoStatement.getQueryBuilder() != null &&
                  _adoStatement.getQueryBuilder().getFilter() != null)
          {
            ConnectionProperty filter = _adoStatement.getQueryBuilder().getFilter();
            List<ParameterDescriptor> parametersBag = new List<ParameterDescriptor>();
            ParameterListBuilder.ExtractFilterParameter(filter, parametersBag);
            foreach (ParameterDescriptor param in parametersBag)
            {
              // A name that appears several times in the filter yields only one parameter, keeping
              // the first value and type found.
              if (!parameters.Contains(param.getParameterName()))
              {
                ServiceNowParameter parameter = new ServiceNowParameter(param.getParameterName()
                            , param.getParameterValue(), DbTypeConverter.GetDbTypeFromSqlType(param.getParameterType()));
                parameters.Add(parameter);
              }
            }
          }
        }
      } catch (Exception ex) {
        // Every failure inside the try block is wrapped through WrapException.
        throw ServiceNowMessages.WrapException(ex);
      }
    }

    /// <summary>
    /// Builds the bind descriptors for execution in _parameterCache, with one descriptor per
    /// non-ReturnValue parameter in bind order, and returns that shared cache.
    /// </summary>
    internal override BatchOptions DeriveParameters() {
      BatchOptions pc = _parameterCache;
      ServiceNowParameterCollection boundParameters = Parameters;
      // Positional mode applies when the statement is parameterized and the first parameter's name
      // starts with "?". RegionEquals then compares each command parameter name from offset 1
      // against the metadata name from offset 0, and the first match wins. For example, inputs [a,
      // b] with parameters [?b, ?a] give inputMapping [1, 0], which binds ?a then ?b.
      if (_adoStatement is ParameterizedStatement && 
          Parameters.Count > 0 && ImportHelpers.StartsWith(Parameters[0].GetParamName(), "?", false)) {
        ProcedureMetadata metadata = ((ParameterizedStatement)_adoStatement).getParameters();
        int nInput = metadata.getInputs().getCount();
        int[] inputMapping = new int[nInput];
        for (int i = 0; i < nInput; i++) {
          ParameterMetadata parameter = metadata.getParameter(i);
          inputMapping[i] = -1;
          for (int j = 0; j < Parameters.Count; j++) {
            ServiceNowParameter p = Parameters[j];
            if (ImportHelpers.RegionEquals(p.GetParamName(), 1, parameter.getParameterName(), 0)) {
              inputMapping[i] = j;
              break;
            }
          }
        }

        // Inputs with no matching parameter (mapping -1) are skipped, and parameters matching no
        // input are left out entirely.
        ServiceNowParameterCollection newParameterCollection = new ServiceNowParameterCollection();
        for (int i = 0; i < nInput; i++) {
          if (inputMapping[i] >= 0) {
            newParameterCollection.Add(Parameters[inputMapping[i]]);
          }
        }

        boundParameters = newParameterCollection;

      }
      // The count starts at the number of bound parameters and drops by one for each ReturnValue
      // parameter. The index is not advanced for those, so descriptors stay contiguous: [Input,
      // ReturnValue, Output] gives a count of 2 with descriptors at 0 and 1.
      pc.setDataParameterCount(boundParameters.Count);
      int index = 0;
      foreach (ServiceNowParameter parameter in boundParameters) {
        if (parameter.Direction == ParameterDirection.ReturnValue) {
          pc.setDataParameterCount(pc.Count - 1);
          continue;
        }
        
        // The default only matters for directions the switch does not list; ReturnValue has
        // already been skipped above.
        int direction = BIND_OUTPUT;
        switch (parameter.Direction) {
          case ParameterDirection.Input:
            direction = BIND_INPUT;
            break;
          case ParameterDirection.Output:
            direction = BIND_OUTPUT;
            break;
          case ParameterDirection.InputOutput:
            direction = BIND_INPUT_OUTPUT;
            break;
        }
        // deal with parameter value
        object value = parameter.Value;
        // With UseConnectionTimeZone, any value not marked Utc (Local or Unspecified) is converted
        // to UTC. Without it, Utc values are converted to local time. The result is then wrapped
        // in a CDataDateTime.
        if (parameter.Value is DateTime) {
          DateTime timeValue = (DateTime)parameter.Value;
          if (this.Connection != null ) {
            bool useConnectionTimeZone = this.Connection.Session().manager.UseConnectionTimeZone;
            if (useConnectionTimeZone && (timeValue.Kind != DateTimeKind.Utc)) {
              timeValue = timeValue.ToUniversalTime();
            } else if (!useConnectionTimeZone && (timeValue.Kind == DateTimeKind.Utc)) {
              timeValue = timeValue.ToLocalTime();
            }
          }
          value = new CDataDateTime(timeValue);
        }else if (parameter.Value is TimeSpan) {
          // Under the time feature, the value is split into hours (0 to 23, days dropped),
          // minutes, seconds and nanoseconds. The sub-second ticks are Ticks % 10,000,000, each
          // worth 100 ns; for 1.5 s that is 15,000,000 % 10,000,000 = 5,000,000 ticks, times 100
          // gives 500,000,000.
          if (this.GetUseRSBTime()) {
            TimeSpan tsValue = (TimeSpan)parameter.Value;
            value = NumberHelper.createTime(tsValue.Hours, tsValue.Minutes, tsValue.Seconds, (int)(tsValue.Ticks % 10000000L) * 100);
          } else {
            TimeSpan tsValue = (TimeSpan)parameter.Value;
            // Otherwise the duration is added to a base tick count to form a DateTime and is
            // marked as a time value.
            DateTime dtTemp = new DateTime(tsValue.Ticks + DateTimeConstants.TIME_BASE_TICKS);
            value = new CDataDateTime(dtTemp);
            ((CDataDateTime)value).setKind(KIND_TIME);
          }
        } else if (parameter.Value == DBNull.Value) {
          // DBNull.Value is bound as null, and the type then falls back to Object unless a DbType
          // was set explicitly.
          value = null;
        } else if (parameter.Value is Byte[]) {
          Byte[] bytes = (Byte[])parameter.Value;
          value = new CDataBinary(bytes);
        }else if (parameter.Value is Stream ) {
          Stream stream = (Stream)parameter.Value;
          // Setting Value wraps a Stream in BinaryStreamWrapper (ParameterBase.SetValue) unless an
          // explicit non-Binary DbType was set first, so the cast holds for stream values.
          value = ((BinaryStreamWrapper)stream);
        }
        // deal with parameter type
        if (value is CDataDateTime) {
          // An explicit DateTime, Date or Time DbType overrides the kind; any other DbType leaves
          // the kind set above unchanged.
          if (DbType.DateTime == parameter.DbType) {
            ((CDataDateTime)value).setKind(KIND_DATE_TIME);
          } else if (DbType.Date == parameter.DbType) {
            ((CDataDateTime)value).setKind(KIND_DATE);
          } else if (DbType.Time == parameter.DbType) {
            ((CDataDateTime)value).setKind(KIND_TIME);
          }
        }
        // A null value keeps Object unless the DbType was set explicitly. Streams always bind as
        // Binary. A DbType of Object is inferred from the value's runtime type, and any other
        // DbType is used as declared.
        int type = (int)DbType.Object;
        if (value != null)
        {
          if (value is BinaryStreamWrapper) {
            type = (int)DbType.Binary;
          } else
          {
            type = parameter.DbType == DbType.Object ? (int)DbTypeConverter.GetDbTypeFromType(value.GetType()) : (int)parameter.DbType;
          }
        }
        else if (parameter.IsDbTypeExplicit())
        {
          type = (int)parameter.DbType;
        }

        // deal with bindValue
        ParameterDescriptor bindValue = pc.getBindValue(index);
        // A cached descriptor at this index is updated in place; a new one is created and stored
        // only the first time this slot is used.
        if (bindValue == null) {

          if (value is BinaryStreamWrapper) {
            // Stream descriptors also carry the parameter's Size; other values do not.
            bindValue = new ParameterDescriptor(parameter.GetBareParamName(), type, direction, (BinaryStreamWrapper)value, parameter.Size);
          } else {
            bindValue = new ParameterDescriptor(parameter.GetBareParamName(), type, direction, value);
          }
          pc.setBindValue(index, bindValue);
        } else {
          bindValue = pc.getBindValue(index);
          bindValue.setParameterName(parameter.GetBareParamName());
          bindValue.setParameterType(type);
          bindValue.setParameterMode(direction);
          if (value is BinaryStreamWrapper) {
            bindValue.setStreamValue((BinaryStreamWrapper)value, parameter.Size);
          } else {
            bindValue.setParameterValue(value);
          }
        }
        // Read from the session on every call, so a change to the setting applies to the next
        // execution.
        bindValue.setCaseSensitiveCheck(Connection.Session().getAlwaysNormalizingCaseSensitive());
        ++index;
      }
      return pc;
    }

    object ICloneable.Clone() {
      // Cloning goes through the copy constructor, so parameters are cloned and no statement is
      // shared.
      return new ServiceNowCommand(this);
    }

    protected override void Close() {
      // Errors from closing the statement are swallowed so cleanup continues. The parser cache,
      // parameter collection and bind cache are then nulled, so Parameters returns null
      // afterwards.
      lock (this) {
        if (_adoStatement != null) {
          try {
            _adoStatement.close();
          } catch { }
          _adoStatement = null;
        }
        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }
      base.Close();
    }

    /// <summary>
    /// Throws error 240 without a connection. If the connection's session is missing or closed, the
    /// statement is built with the shared DEFAULT_CONNECTION session and its factory.
    /// </summary>
    private void VerifyConnectionPresentAndOpen() {
      if (Connection == null) {
        throw ServiceNowMessages.CreateFromCode(240);
      }
      IConnectionTimer factory;
      ConnectionCore session = Connection.Session();
      if (session == null || !session.isOpen()) {
        session = DEFAULT_CONNECTION;
        factory = session.getStatementFactory();
      } else {
        factory = Connection.GetStatementFactory();
      }
      if (_adoStatement == null) {
        _adoStatement = factory.createDataCommand(session, _commandType, _commandText);
        _adoStatement.setCommandTimeout(_commandTimeout);
      } else if (this._commandText != null && !this._commandText.Equals(_adoStatement.getQueryBuilder().getSQL())) {
        _adoStatement.close();
        _adoStatement = factory.createDataCommand(session, _commandType, _commandText);
        _adoStatement.setCommandTimeout(_commandTimeout);
      } else if (_adoStatement.getSession() != session) {
        _adoStatement.setSession(session);
      }
      _adoStatement.setContextVariables(_contextVariables);

      // If the chosen session is still closed, the hold bits decide between a full Open and
      // Initialize. The statement is then rebound to the connection's new session, has its query
      // builder and command type set again, and is refreshed.
      int bits = _adoStatement.getConnectionHoldBits();
      if (!session.isOpen()) {
        if ((bits & HOLD_BIT_OPEN) > 0) {
          Connection.Open();
        } else {
          Connection.Initialize();
        }
        _adoStatement.setSession(Connection.Session());
        _adoStatement.setQueryBuilder(_adoStatement.getQueryBuilder());
        _adoStatement.setCommandType(_adoStatement.getCommandType());
        _adoStatement.refresh();
      }
      // The VALIDATE bit is checked whether or not the session was just opened.
      if ((bits & HOLD_BIT_VALIDATE) > 0) {
        Connection.ValidateLicense();
      }
    }

    /// <summary>
    /// Attached only for CommandBehavior.CloseConnection: closing the reader closes the statement
    /// and then the connection.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (_adoStatement != null) {
        _adoStatement.close();
      }
      if (Connection != null) {
        Connection.Close();
      }
    }

    /// <summary>
    /// The sender must be a StoredProcedure. Output and InputOutput parameters are read by bare
    /// name and DbType, and ReturnValue through getReturnValue. A result that is a CDataReader is
    /// wrapped in an initialized ServiceNowDataReader named after the parameter.
    /// </summary>
    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      StoredProcedure dataObject = (StoredProcedure)sender;
      if (parameters != null)
      {
        foreach (ServiceNowParameter parameter in parameters)
        {
          // A failure for one parameter is swallowed, leaving its previous Value, and the loop
          // moves on to the rest.
          try {
          if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
            parameter.Value = dataObject.getValue(parameter.GetBareParamName(), (int)parameter.DbType);
          if (parameter.Direction == ParameterDirection.ReturnValue)
            parameter.Value = dataObject.getReturnValue((int)parameter.DbType);

            if (parameter.Value is CDataReader)
            {
              ServiceNowDataReader reader = new ServiceNowDataReader((CDataReader)parameter.Value, parameter.GetBareParamName(), DbTypeConverter.convertCommandBehavior(CommandBehavior.Default));
              reader.initialize();
              parameter.Value = reader;
            }
          }
          catch (Exception) { }
        }
      }
    }

    private bool GetUseRSBTime() {
      // Without a connection, the feature counts as off; otherwise the session flag is read with
      // false as its default.
      if (Connection == null) return false;
      return Connection.Session().getBoolean(ConnectionFeature.USE_ODBC_TIME, false);
    }

  }
}
