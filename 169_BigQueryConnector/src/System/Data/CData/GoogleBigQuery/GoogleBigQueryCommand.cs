using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.CData;
using System.Data.CData.GoogleBigQuery;
using System.Data.Common;
using System.Data.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.IO;
using System.Transactions;
using System.Web;
using System.Windows.Forms;

using BigQueryConnector;

namespace System.Data.CData.GoogleBigQuery {
  /// <summary>
  /// Represents an SQL statement or command against a CData Data Source.<p>Represents the methods and properties used to execute an SQL command against an SQL Database.
  /// </summary>
  [DesignerAttribute("System.Data.CData.GoogleBigQuery.GoogleBigQueryCommandDesigner, System.Data.CData.GoogleBigQuery.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class GoogleBigQueryCommand : DbCommandBase, IDbCommand, IDisposable, ICloneable {
    /// <summary>
    /// Internal connection object associated with Command instance.
    /// </summary>
    private GoogleBigQueryConnection providergooglebigqueryConnection;
    private IDataStatement _adoStatement;
    
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private GoogleBigQueryTransaction transaction = null;

    private GoogleBigQueryParameterCollection parameters = new GoogleBigQueryParameterCollection();
    private ParameterSet _parameterCache = new ParameterSet();

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [ParenthesizePropertyName(true), DefaultValue("CData ODBC Driver for Google BigQuery 2024 - www.driver-vendor.example"), Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutGoogleBigQueryConnectionTypeEditor), typeof(UITypeEditor))]
    public string About {
      get {
        string str = "CData ADO.NET Provider for Google BigQuery 2024 [Build 9175]";
        return str;
      }
      set {}
    }


    /// <summary>
    /// Initializes a new instance of the GoogleBigQueryCommand class.
    /// </summary
    public GoogleBigQueryCommand() : this(null, null) {
    }

    /// <summary>
    /// Initializes a new instance of the GoogleBigQueryCommand class with the text of the query.
    /// </summary>
    /// <param name="commandText"></param>
    public GoogleBigQueryCommand(string commandText) : this(commandText, null) {
    }

    /// <summary>
    /// Initializes a new instance of the GoogleBigQuery.GoogleBigQueryCommand class with the text of the query and GoogleBigQuery.GoogleBigQueryConnection.
    /// </summary>
    public GoogleBigQueryCommand(GoogleBigQueryCommand cmd) : this(cmd.CommandText, cmd.Connection) {
      this.CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      this.DesignTimeVisible = cmd.DesignTimeVisible;
      this.Transaction = cmd.Transaction;
      this.UpdatedRowSource = cmd.UpdatedRowSource;
      foreach (GoogleBigQueryParameter freeParameter in cmd.Parameters) {
        this.Parameters.Add(freeParameter.Clone());
      }
    }

    /// <summary>
    /// Initializes a new instance of the GoogleBigQueryCommand class with the text of the query and GoogleBigQueryConnection.
    /// </summary>
    /// <param name="commandText"></param>
    /// <param name="connection"></param>
    public GoogleBigQueryCommand(string commandText, GoogleBigQueryConnection connection) : this(commandText, connection, null) {
    }

    /// <summary>
    /// Initializes a new instance of the GoogleBigQuery.GoogleBigQueryCommand class with the text of the query, GoogleBigQuery.GoogleBigQueryConnection and GoogleBigQuery.GoogleBigQueryTransaction.
    /// </summary>
    /// <param name="commandText"></param>
    /// <param name="connection"></param>
    public GoogleBigQueryCommand(string commandText, GoogleBigQueryConnection connection, GoogleBigQueryTransaction transaction) {
      this._sqlParsers = new Dictionary<string, SqlParser>(StringComparer.Ordinal);

      this.Connection = connection;
      this.CommandText = commandText;
      this.Transaction = transaction;
    }
    /// <summary>
    /// Gets or sets the SQL statement or stored procedure for data source to execute.
    /// </summary>
    public override string CommandText {
      get {
        string str = _commandText;
        return str;
      }
      set {
        _commandText = value;
      }
    }

    /// <summary>
    /// Performs the specified type of connection.
    /// </summary>
    protected override DbConnection DbConnection {
      get {
        DbConnection dbConnection = providergooglebigqueryConnection;
        return dbConnection;
      }
      set {
        providergooglebigqueryConnection = (GoogleBigQueryConnection)value;
      }
    }

    /// <summary>
    /// Gets or sets the GoogleBigQueryConnection associated with this instance of GoogleBigQueryCommand.
    /// </summary>
    public new GoogleBigQueryConnection Connection {
      get {
        GoogleBigQueryConnection googleBigQueryConnection = providergooglebigqueryConnection;
        return googleBigQueryConnection;
      }
      set {
        providergooglebigqueryConnection = value;
      }
    }
    
    private bool _designTimeVisible = true;
    private string _commandText = "";
    private int _commandTimeout = 0;
    private int _commandType = 1;

    /// <summary>
    /// Gets or sets the time to wait while executing the command before terminating the attempt and generating an error.
    /// </summary>
    public override int CommandTimeout {
      get {
        int num = _commandTimeout;
        return num;
      }
      set {
        _commandTimeout = value;
        if (_adoStatement != null) {
          _adoStatement.X(_commandTimeout);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value that indicate how the CommandText property is to be interpretted.
    /// </summary>
    public override CommandType CommandType {
      get {
        CommandType commandType = (CommandType)(_commandType);
        return commandType;
      }
      set {
        _commandType = (int)value;
      }
    }

    /// <summary>
    /// Provides access to IDataParameterCollection in System.Data.Commmon.DbCommand class.
    /// </summary  
    protected override DbParameterCollection DbParameterCollection {
      get {
        DbParameterCollection dbParameterCollection = Parameters;
        return dbParameterCollection;
      }
    }

    /// <summary>
    /// Gets the GoogleBigQueryParameterCollection.
    /// </summary>
    public new GoogleBigQueryParameterCollection Parameters {
      get {
        GoogleBigQueryParameterCollection googleBigQueryParameterCollection = parameters;
        return googleBigQueryParameterCollection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the command object should be visible in a control.
    /// </summary>
    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false), DesignOnly(true)]
    public override bool DesignTimeVisible {
      get {
        bool designTimeVisible = _designTimeVisible;
        return designTimeVisible;
      }
      set {
        _designTimeVisible = value;
      }
    }

    /// <summary>
    /// Overriding System.Data.Common.DbCommand.DbTransaction property provides access to IDbTransaction object of the 
    /// System.Data.Common.DbCommand {used to set the transaction within which
    /// a Command object of a .NET data provider executes}, by setting this to instance of class implementing System.Data.Common.DbTransaction interface.
    /// </summary>
    protected override DbTransaction DbTransaction {
      get {
        DbTransaction dbTransaction = Transaction;
        return dbTransaction;
      }
      set {
        Transaction = (GoogleBigQueryTransaction)value;
      }
    }
    
    /// <summary>
    /// Gets or sets the GoogleBigQueryTransaction for Command object to execute within.
    /// </summary>
    public new GoogleBigQueryTransaction Transaction {
      get {
        GoogleBigQueryTransaction googleBigQueryTransaction = transaction;
        return googleBigQueryTransaction;
      }
      set {
        transaction = value;
      }
    }
    
    /// <summary>
    /// Gets or sets a value indicating how results are applied by the Update method of a 
    /// System.Data.CData.GoogleBigQuery.GoogleBigQueryDataAdapter.
    /// </summary>
    public override UpdateRowSource UpdatedRowSource {
      get {
        UpdateRowSource updateRowSource = updatedRowSource;
        return updateRowSource;
      }
      set {
        updatedRowSource = value;
      }
    }

    /// <summary>
    /// Cancels the execution of the currently running command.
    /// </summary
    public override void Cancel() {
      if (_adoStatement != null) {
        _adoStatement.nn();
      }
    }
    
    /// <summary>
    /// Creates a new instance of GoogleBigQueryParameter class.<p>This method is semantically the same as System.Data.CData.GoogleBigQuery.GoogleBigQueryCommand.CreateParameter.</p>
    /// </summary>
    protected override DbParameter CreateDbParameter() {
      DbParameter dbParameter = new GoogleBigQueryParameter();
      return dbParameter;
    }

    /// <summary>
    /// Creates a new instance of GoogleBigQueryParameter class.<p>This method is semantically the same as System.Data.CData.GoogleBigQuery.GoogleBigQueryCommand.DbCreateParameter.</p>
    /// </summary>
    public GoogleBigQueryParameter CreateParameter() {
      GoogleBigQueryParameter googleBigQueryParameter = new GoogleBigQueryParameter();
      return googleBigQueryParameter;
    }
    
    /// <summary>
    /// Executes an SQL statement against the Connection.
    /// </summary
    public override int ExecuteNonQuery() {
      int int32 = ExecuteNonQuery(CommandBehavior.Default);
      return int32;
    }

    /// <summary>
    /// Executes the query and returns the first column of the first row in the resultset returned by the query.
    /// </summary>
    public override object ExecuteScalar() {
      VerifyConnectionPresentAndOpen();
      DbDataReader reader = ExecuteReader(CommandBehavior.SingleRow);
      object obj;
      using (DbDataReader dbDataReader = reader) {
        if (!reader.Read()) {
          obj = null;
        } else {
          obj = reader.GetValue(0);
          return obj;
        }
      }
      return obj;
    }
    
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;
    private NonQueryEventHandler _nonQueryEvent;

    private delegate int NonQueryEventHandler(CommandBehavior behavior);

    /// <summary
    /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this GoogleBigQueryCommand, using one of the Begin Execute methods.
    /// </summary
    public IAsyncResult BeginExecuteNonQuery() {
      IAsyncResult asyncResult = BeginExecuteNonQuery(CommandBehavior.Default, null, null);
      return asyncResult;
    }

    /// <summary
    /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this GoogleBigQuery.GoogleBigQueryCommand, using one of the Begin Execute methods.
    /// </summary
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
      IAsyncResult asyncResult = BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
      return asyncResult;
    }

    /// <summary
    /// Finishes asynchronous execution of an SQL statement. 
    /// </summary
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      // The pending flag is cleared before EndInvoke, so a failing execution still lets a new
      // Begin call start.
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      int num = _nonQueryEvent.EndInvoke(asyncResult);
      return num;
    }

    private NameMap<string, string> _contextVariables = new NameMap<string, string>();
    
    public void SetContextVariable(string variableName, string variableValue) {
      this._contextVariables[variableName.ToLower()] = variableValue;
    }

    /// <summary>Executes a provider query using the specified behavior.</summary>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      DbDataReader dbDataReader = ExecuteDataReader(behavior);
      return dbDataReader;
    }

    private GoogleBigQueryDataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      GoogleBigQueryDataReader googleBigQueryDataReader1;
      try {
        GoogleBigQueryDataReader googleBigQueryDataReader2 = null;
        // A closed handler is attached only when CloseConnection is requested, so closing the
        // reader then also closes the statement and the connection.
        EventHandler closedHandler = (behavior & CommandBehavior.CloseConnection) == CommandBehavior.Default ? null : new EventHandler(OnDataReaderClosed);
        _adoStatement.y(DbTypeMapper.J(behavior));
        string outputResultNameSQL = null;
        if (_adoStatement.ix() != null) {
          outputResultNameSQL = _adoStatement.ix().y();
        } else {
          outputResultNameSQL = Constants.r;
        }
        // DeriveParameters must run here, after VerifyConnectionPresentAndOpen has set up the
        // statement, because it inspects the statement type to reorder '?' markers.
        DataReader iRsb = _adoStatement.oC(DeriveParameters());
        googleBigQueryDataReader2 = new GoogleBigQueryDataReader(iRsb, outputResultNameSQL, DbTypeMapper.J(behavior));
        if (_adoStatement.L()) {
          googleBigQueryDataReader2.b(1);
        }
        // Output and return parameter values are filled in from this callback once the reader
        // reaches the output result.
        googleBigQueryDataReader2.E(new EventHandler(OnSPOutputResultFetched));
        googleBigQueryDataReader2.Closed += closedHandler;
        googleBigQueryDataReader2.d(this.Connection.g().CK());
        googleBigQueryDataReader2.F();
        googleBigQueryDataReader1 = googleBigQueryDataReader2;
      } catch (Exception ex) {
        // Exceptions whose inner exception is already a DbException are rethrown as they are;
        // everything else is wrapped as error 500 with the original message.
        if (ex.InnerException is DbException) {
          throw;
        } else {
          throw BigQueryErrors.BuildException(500, MessageFormatter.f("Could not execute the specified command: {0}", ex.Message), ex);
        }
      }
      return googleBigQueryDataReader1;
    }

    /// <summary>Executes a provider query that does not return a result set, using the specified behavior.</summary
    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      DataReader iRsb = null;
      try {
        _adoStatement.y(DbTypeMapper.J(behavior));
        iRsb = _adoStatement.oC(DeriveParameters());
        if (iRsb != null) {
          // The affected-row count is read before the result is walked for output values, so it is
          // what the call returns.
          int num = iRsb.Sw();
          RowCursor iDataTable = iRsb as RowCursor;
          if (iDataTable != null) {
            // Every result in the cursor is visited so output parameters from any of them reach
            // the Parameters collection.
            do {
              if (iDataTable.KR())
                OnSPOutputResultFetched(iDataTable, new EventArgs());
            } while (iDataTable.Kj());
          } else {
            OutputResult iParameterRsb = iRsb as OutputResult;
            if (iParameterRsb != null)
              OnSPOutputResultFetched(iParameterRsb, new EventArgs());
          }
          return num;
        } else {
          // A statement that produces no result reports zero affected rows.
          return 0;
        }
      } catch (Exception ex) {
        if (ex.InnerException is DbException) {
          throw;
        } else {
          throw BigQueryErrors.BuildException(500, MessageFormatter.f("Could not execute the specified command: {0}", ex.Message), ex);
        }
      } finally {
        // Runs on success and on failure, so the result is always released.
        if (iRsb != null)
          iRsb.ae();
        if (_adoStatement.W() == null)
          _adoStatement.ni();
      }
    }

    /// <summary>
    /// Only one asynchronous execution may be pending per command; a second Begin before End throws
    /// instead of overwriting the stored delegate.
    /// </summary>
    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw BigQueryErrors.CreateExceptionWithMessage(500, MessageFormatter.f("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        } else {
          _pendingAsyncRequest = true;
        }
      }
      // The delegate is kept in a field because EndExecuteNonQuery needs the same instance to call
      // EndInvoke.
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      IAsyncResult asyncResult = _nonQueryEvent.BeginInvoke(behavior, callback, state);
      return asyncResult;
    }

    private delegate GoogleBigQueryDataReader ReaderQueryEventHandler(CommandBehavior behavior);
    private ReaderQueryEventHandler _readerQueryEvent;
    /// <summary
    /// Executes the command text against the connection.
    /// </summary
    public new GoogleBigQueryDataReader ExecuteReader() {
      // Only one reader per command is kept open; the previous one is closed before a new one is
      // opened.
      if (lastReader != null && !lastReader.IsClosed) {
        lastReader.Close(); // close the opening dataReader first then open a new one
      }
      
      lastReader = base.ExecuteReader();
      return (GoogleBigQueryDataReader)lastReader;
    }

    /// <summary
    /// Executes the command text against the connection, with zero or more System.Data.CData.GoogleBigQuery.GoogleBigQueryParameter objects in Parameters collection.  CommandBehaviors that modify the results may be specified.
    /// </summary
    public new GoogleBigQueryDataReader ExecuteReader(CommandBehavior behavior) {
      if (lastReader != null && !lastReader.IsClosed) {
        lastReader.Close(); // close the opening dataReader first then open a new one
      }

      lastReader = base.ExecuteReader(behavior);
      return (GoogleBigQueryDataReader)lastReader;
    }
    /// <summary
    /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this System.Data.CData.GoogleBigQuery.GoogleBigQueryCommand, using one of the Begin Execute methods.
    /// </summary
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      IAsyncResult asyncResult = BeginExecuteReader(null, null, behavior);
      return asyncResult;
    }

    /// <summary
    /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this GoogleBigQueryCommand, using one of the Begin Execute methods.
    /// </summary
    public IAsyncResult BeginExecuteReader() {
      IAsyncResult asyncResult = BeginExecuteReader(null, null, CommandBehavior.Default);
      return asyncResult;
    }

    /// <summary
    /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this System.Data.CData.GoogleBigQuery.GoogleBigQueryCommand, using one of the Begin Execute methods.
    /// </summary
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      IAsyncResult asyncResult = BeginExecuteReader(callback, state, CommandBehavior.Default);
      return asyncResult;
    }

    /// <summary
    /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this GoogleBigQuery.GoogleBigQueryCommand, using one of the Begin Execute methods.
    /// </summary
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw BigQueryErrors.CreateExceptionWithMessage(500, MessageFormatter.f("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        } else {
          _pendingAsyncRequest = true;
        }
      }
      // Runs the public ExecuteReader on a worker thread, so any earlier open reader is closed
      // there as well.
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      IAsyncResult asyncResult = _readerQueryEvent.BeginInvoke(behavior, callback, state);
      return asyncResult;
    }

    /// <summary
    /// Finishes asynchronous execution of an SQL statement, returning the requested System.Data.CData.GoogleBigQuery.GoogleBigQueryDataReader.
    /// </summary
    public GoogleBigQueryDataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      GoogleBigQueryDataReader googleBigQueryDataReader = _readerQueryEvent.EndInvoke(asyncResult);
      return googleBigQueryDataReader;
    }

    /// <summary>
    /// Creates the IDataStatement for the command text and prepares it.
    /// </summary>
    public override void Prepare() {
      // Without an open connection Prepare does nothing and throws no error; the statement is
      // created later at execution.
      if (Connection == null || Connection.State != ConnectionState.Open) {
        return;
      }
      if (_adoStatement == null) {
        _adoStatement = providergooglebigqueryConnection.Y(_commandType, _commandText);
        _adoStatement.X(_commandTimeout);
      } else if (_commandText == null || _commandText.Equals(_adoStatement.E().h()) == false) {
        _adoStatement.ni();
        _adoStatement = providergooglebigqueryConnection.Y(_commandType, _commandText);
        _adoStatement.X(_commandTimeout);
      }
      //A context variable is a Name/Value pair that can be used
      //throughout multiple queries.
      _adoStatement.v(_contextVariables);

      // Context variables are passed on before preparing so the prepared statement can use them.
      _adoStatement.no();
    }

    public void BuildParameters() {
    }

    public List<ConnectionWarning> GetWarnings() {
      List<ConnectionWarning> list = new List<ConnectionWarning>();
      ConnectionCore CDataConnection = Connection.g();
      if (CDataConnection != null) {
        // Walks the chained sources of the connection and gathers warnings only from those that
        // can report them.
        for (Database iSchemaRowset = CDataConnection.SK(); iSchemaRowset != null; iSchemaRowset = iSchemaRowset.Ro()) {
          if (iSchemaRowset is WarningSource) {
            List<ConnectionWarning> collection = ((WarningSource) iSchemaRowset).r();
            if (collection != null) {
              list.AddRange(collection);
            }
          }
        }
      }
      return list;
    }

    public void ClearWarnings() {
      ConnectionCore CDataConnection = Connection.g();
      if (CDataConnection != null) {
        for (Database iSchemaRowset = CDataConnection.SK(); iSchemaRowset != null; iSchemaRowset = iSchemaRowset.Ro()) {
          if (iSchemaRowset is WarningSource) {
            ((WarningSource) iSchemaRowset).G();
          }
        }
      }
    }

    protected override void Close() {
      // Locks on the command so statement release and field clearing happen as one step with
      // respect to other threads locking the same object.
      lock (this) {
        if (_adoStatement != null) {
          try {
            _adoStatement.ni();
          } catch {
          }
          _adoStatement = null;
        }
        // After Close the parser cache and parameter collections are null, so the command cannot
        // be executed again.
        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }
      base.Close();
    }
    private Dictionary<string, SqlParser> _sqlParsers;

    /// <summary>
    /// Parsers are cached per command text, compared ordinally, so text differing only in case
    /// gets its own parser.
    /// </summary>
    internal override SqlParser GetSqlParser(string commandText) {
      string key = commandText;
      SqlParser _sqlParser;
      if (_sqlParsers.TryGetValue(key, out _sqlParser)) {
        return _sqlParser;
      } else {
        _sqlParsers.Add(key, SqlParser.f(commandText));
        return _sqlParsers[key];
      }
    }

    internal override IDataStatement GetCDataStatement() {
      IDataStatement _stmt = _adoStatement;
      return _stmt;
    }

    internal override Hashtable GetContextVariables() {
      Hashtable _contextVariable = (Hashtable) this._contextVariables;
      return _contextVariable;
    }

    internal void FillDeriveParameters() {
      String commandIdentifier = CommandText;

      // check command text
      if (String.IsNullOrEmpty(commandIdentifier)) throw BigQueryErrors.CreateExceptionWithMessage(500, MessageFormatter.f("{0} property has not been initialized", "CommandText"));

      try {
        // Stored procedures take their parameters from the schema metadata; the collection is
        // cleared first so the derived list replaces any existing one.
        if (_commandType == 4) { //StoredProcedure
          parameters.Clear();

          DataTable parametersList = this.Connection.GetSchema(SchemaCollectionNames.v, new string[]{
            commandIdentifier
          });
          foreach (DataRow row in parametersList.Rows) {
            String name = row["PARAMETER_NAME"] as String;
            DbType dbType = DbTypeMapper.f(row["PROVIDER_TYPE"] as System.Type);
            GoogleBigQueryParameter parameter = new GoogleBigQueryParameter(name, dbType);

            // Modes other than OUT and INOUT, including a missing mode, become Input; the
            // comparison ignores case.
            ParameterDirection paraDirection = ParameterDirection.Input;
            String direction = row["PARAMETER_MODE"] as String;
            if (direction != null) {
              StringComparison ic = StringComparison.InvariantCultureIgnoreCase;
              if (direction.Equals("OUT", ic)) {
                paraDirection = ParameterDirection.Output;
              } else if (direction.Equals("INOUT", ic)) {
                paraDirection = ParameterDirection.InputOutput;
              }
            }
            parameter.Direction = paraDirection;
            parameters.Add(parameter);
          }
        }
        else if (_commandType == 1) { //CommandText
          // Plain text commands are prepared first so parameters can be read from the parsed
          // statement.
          Prepare();
          parameters.Clear();
          if (_adoStatement != null && _adoStatement.E() != null && _adoStatement.E().k() != null) {
            var parser = _adoStatement.E().k();
            var parameterList = new List<NamedParameter>();
            ConditionFactory.E(parser, parameterList);
            foreach (var param in parameterList) {
              // A parameter named more than once in the SQL is added only once.
              if (!parameters.Contains(param.L())) {
                GoogleBigQueryParameter parameter = new GoogleBigQueryParameter(param.L(), param.J(), DbTypeMapper.W(param.y()));
                parameters.Add(parameter);
              }
            }
          }
        }
      } catch (Exception ex) {
        throw BigQueryErrors.WrapException(ex);
      }
    }

    /// <summary>
    /// Builds the ordered list of values sent to the statement, reusing the cached set between
    /// executions.
    /// </summary>
    internal override ParameterSet DeriveParameters() {
      ParameterSet _parameters = _parameterCache;
      GoogleBigQueryParameterCollection orderedParameters = Parameters;

      // check whether the prepared statement uses '?' parameter marks
      if (_adoStatement is SchemaStatement && Parameters.Count > 0 && StringUtils.DQ(Parameters[0].GetName(), "?", false)) {
        // we've found some, we need to rebuild our parameters accordingly
        ProcedureColumnRecordList parser = ((SchemaStatement) _adoStatement).ii();

        int _markersExpected = parser.U().oo();
        int[] _indexer = new int[_markersExpected];

        // match up the index for each parameter mark
        for (int i = 0; i < _markersExpected; i++) {
          ProcedureColumnRecord parameterMark = ((ItemList<ProcedureColumnRecord>) parser).h(i);
          // -1 marks a marker with no matching parameter; such markers are left out, so the result
          // can be shorter than the marker count.
          _indexer[i] = -1;
          for (int j = 0; j < Parameters.Count; j++) {
            GoogleBigQueryParameter param = Parameters[j];
            if (StringUtils.p(param.GetName(), 1, parameterMark.r(), 0)) {
              _indexer[i] = j;
              break;
            }
          }
        }

        orderedParameters = new GoogleBigQueryParameterCollection();

        for (int i = 0; i < _markersExpected; i++) {
          if (_indexer[i] >= 0) {
            orderedParameters.Add(Parameters[_indexer[i]]);
          }
        }
      }

      // initialize ordered list with size of parameters
      _parameters.y(orderedParameters.Count);

      int ordinal = 0;
      //for each GoogleBigQueryParameter object in our parameters collection
      foreach (GoogleBigQueryParameter param in orderedParameters) {
        // ignore return parameters
        if (param.Direction == ParameterDirection.ReturnValue) {
          // The list is sized up front and shrunk by one for each return-value parameter, because
          // those are not sent.
          _parameters.y(_parameters.Count - 1);
          continue;
        }

        // map each direction to an int
        int paraType = 1;
        switch (param.Direction) {
          case ParameterDirection.Input:
            paraType = 0;
            break;
          case ParameterDirection.Output:
            paraType = 1;
            break;
          case ParameterDirection.InputOutput:
            paraType = 2;
            break;
        }

        // try to convert the value to a more readable type
        object paraValue = param.Value;
        if (param.Value is DateTime) {
          DateTime dt = (DateTime) param.Value;
          // DateTime values are shifted to UTC or local time to match the connection setting;
          // values already of the wanted kind are left alone.
          if (this.Connection != null) {
            // convert any local or utc times to the connection's specifications
            bool convertToUtc = this.Connection.g().F.bkm;
            if (convertToUtc && dt.Kind != DateTimeKind.Utc) {
              dt = dt.ToUniversalTime();
            } else if (!convertToUtc && dt.Kind == DateTimeKind.Utc) {
              dt = dt.ToLocalTime();
            }
          }
          paraValue = new CacheableResult(dt);
        } else if (param.Value is TimeSpan) {
          if (this.GetUseRSBTime()) {
            TimeSpan ts = (TimeSpan) param.Value;
            // Fractional seconds become nanoseconds: one tick is 100 ns, so 0.5 s is 5,000,000
            // ticks and gives 500,000,000.
            paraValue = TimeSpanValue.i(ts.Hours, ts.Minutes, ts.Seconds, (int) ((ts.Ticks % 10000000L) * 100));
          } else {
            TimeSpan ts = (TimeSpan) param.Value;
            // Without the time feature a TimeSpan is sent as a DateTime carrying the time-only
            // flag.
            DateTime dt = new DateTime(ts.Ticks + ColumnNameUtil.V);
            paraValue = new CacheableResult(dt);
            ((CacheableResult) paraValue).wE(2);
          }
        } else if (param.Value == DBNull.Value) {
          // DBNull is sent as a null value.
          paraValue = null;
        } else if (param.Value is byte[]) {
          byte[] byteArray = (byte[]) param.Value;
          paraValue = new BinaryValue(byteArray);
        } else if (param.Value is Stream) {
          Stream stream = (Stream) param.Value;
          paraValue = (StreamParameterValue) stream;
        }

        // handle conversions to Date and Time types
        if (paraValue is CacheableResult) {
          // The DbType set on the parameter overrides the date/time kind chosen above.
          if (DbType.DateTime == param.DbType) {
            ((CacheableResult) paraValue).wE(0);
          } else if (DbType.Date == param.DbType) {
            ((CacheableResult) paraValue).wE(1);
          } else if (DbType.Time == param.DbType) {
            ((CacheableResult) paraValue).wE(2);
          }
        }

        // attempt to derive the dataTypeId and the streamId of our parameter
        int dataTypeId = 13;
        if (paraValue != null) {
          if (paraValue is StreamParameterValue)
            dataTypeId = 1;
          else {
            dataTypeId = (int) (param.DbType == DbType.Object ? DbTypeMapper.f(paraValue.GetType()) : param.DbType);
          }
        } else {
          if (param.GetTypeExplicit())
            dataTypeId = (int) param.DbType;
        }

        // ideally reuse existing RSB Parameter objects in our orderedlist
        NamedParameter oldParam = _parameters.D(ordinal);
        // An existing parameter object at this position is updated in place, otherwise a new one
        // is created and stored.
        if (oldParam == null) {
          if (paraValue is StreamParameterValue)
            oldParam = new NamedParameter(param.GetBareName(), dataTypeId, paraType, (StreamParameterValue) paraValue, param.Size);
          else
            oldParam = new NamedParameter(param.GetBareName(), dataTypeId, paraType, paraValue);
          _parameters.c(ordinal, oldParam);
        } else {
          oldParam = _parameters.D(ordinal);
          oldParam.J(param.GetBareName());
          oldParam.h(dataTypeId);
          oldParam.s(paraType);
          if (paraValue is StreamParameterValue) {
            oldParam.c((StreamParameterValue) paraValue, param.Size);
          } else {
            oldParam.b((Object) paraValue);
          }
        }

        oldParam.D(Connection.g().Sn());
        ordinal++;
      }

      return _parameters;
    }

    object ICloneable.Clone() {
      object obj = new GoogleBigQueryCommand(this);
      return obj;
    }

    private void VerifyConnectionPresentAndOpen() {
      StatementFactory iProviderRetrieval;
      if (Connection == null) {
        throw BigQueryErrors.CreateException(240);
      }
      ConnectionCore CDataConnection = Connection.g();
      // If the connection is not yet open, a default connection is used to build the statement, so
      // its execution plan can be read before connecting.
      if (CDataConnection == null || !CDataConnection.b()) {
        CDataConnection = DEFAULT_CONNECTION;
        iProviderRetrieval = CDataConnection.Sd();
      } else {
        iProviderRetrieval = Connection.V();
      }

      if (_adoStatement == null) {
        _adoStatement = iProviderRetrieval.PB(CDataConnection, _commandType, _commandText);
        _adoStatement.X(_commandTimeout);
      } else if (_commandText == null || _commandText.Equals(_adoStatement.E().h()) == false) {
        _adoStatement.ni();
        _adoStatement = iProviderRetrieval.PB(CDataConnection, _commandType, _commandText);
        _adoStatement.X(_commandTimeout);
      } else if (_adoStatement.v() != CDataConnection) {
        _adoStatement.f(CDataConnection);
      }

      //A context variable is a Name/Value pair that can be used
      //throughout multiple queries.
      _adoStatement.v(_contextVariables);
      int executionPlan = _adoStatement.nH();
      if (!CDataConnection.b()) {
        // Flag 2 asks for a full Open; otherwise the connection is only initialized. The statement
        // is then rebound to the now live connection.
        if ((executionPlan & 2) > 0) {
          Connection.Open();
        } else {
          Connection.Initialize();
        }
        _adoStatement.f(Connection.g());
        _adoStatement.oq(_adoStatement.E());
        _adoStatement.k(_adoStatement.N());
        _adoStatement.nu();
      }
      // Flag 4 in the execution plan requires a license check before running.
      if ((executionPlan & 4) > 0) {
        Connection.ValidateLicense();
      }
    }

    /// <summary>
    /// Attached only for CloseConnection readers: closing the reader releases the statement and
    /// closes the connection.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (_adoStatement != null) {
        _adoStatement.ni();
      }
      if (Connection != null) {
        Connection.Close();
      }
    }

    private static ConnectionSettings DEFAULT_CONNECTION = new ConnectionSettings(ProviderSettings2.EditionName);

    /// <summary>
    /// Copies output and return values back into the command's parameters; a failure on one
    /// parameter is ignored so the others are still filled.
    /// </summary>
    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      OutputResult iParameterRsb = (OutputResult) sender;
      if (parameters != null) {
        foreach (GoogleBigQueryParameter param in parameters) {
          try {
            if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput) {
              param.Value = iParameterRsb.PB(param.GetBareName(), (int) param.DbType);
            } 
            if (param.Direction == ParameterDirection.ReturnValue){
              param.Value = iParameterRsb.Se((int) param.DbType);
            }
            // A value that is itself a result set is wrapped as a provider reader before being
            // handed to the caller.
            if (param.Value is DataReader) {
              var reader = new GoogleBigQueryDataReader((DataReader) param.Value, param.GetBareName(), DbTypeMapper.J(CommandBehavior.Default));
              reader.F();
              param.Value = reader;
            }
          } catch (Exception) {}
        }
      }
    }

    /// <summary>
    /// With no connection, the time feature is treated as off.
    /// </summary>
    private bool GetUseRSBTime() {
      if (Connection == null) {
        return false;
      } else {
        return Connection.g().PS((ConnectionFeature) 179, false);
      }
    }
  }
}
