/*
 * Implements the provider's ADO.NET command: it holds text, type, timeout, parameters and
 * transaction, and turns them into an internal statement object created lazily and reused while
 * the command text stays the same. Execution goes through VerifyConnectionPresentAndOpen, which
 * creates, replaces or rebinds that statement and may open the connection. DeriveParameters then
 * converts the public EmailParameter collection into a ParameterCache that is reused between runs.
 * Results come back as an EmailDataReader or a row count, and OnSPOutputResultFetched copies
 * output and return values back into Parameters. Begin/End pairs run the synchronous paths through
 * delegates, with one pending-request flag guarded by SyncObject.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.CData.Email;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;

using Ado.Email; namespace System.Data.CData.Email {
  /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/Comment/*' />
  [Designer("System.Data.CData.Email.EmailCommandDesigner, System.Data.CData.Email.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class EmailCommand : DataCommandBase, IDbCommand, ICloneable {
    /// <summary>
    /// Single backing field for both Connection and the DbConnection override, so setting either
    /// changes the other. The DbConnection setter casts, so a non-null connection of another type
    /// throws InvalidCastException.
    /// </summary>
    private EmailConnection provideremailConnection;
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private EmailTransaction transaction = null;
    /// <summary>
    /// Created eagerly, so Parameters is non-null from construction until Close sets it to null.
    /// </summary>
    private EmailParameterCollection parameters = new EmailParameterCollection();
    private bool _designTimeVisible = true;

    /// <summary>
    /// Starts empty, but every constructor assigns the text it is given, so the parameterless
    /// constructor leaves it null.
    /// </summary>
    private string _commandText = "";
    /// <summary>
    /// Pushed to each statement when it is created; the CommandTimeout setter also pushes changes
    /// to an existing one.
    /// </summary>
    private int _commandTimeout = (int)0;
    /// <summary>
    /// Kept as the int form of CommandType because the statement factories below take it as an int.
    /// </summary>
    private int _commandType = (int)CommandType.Text;
    /// <summary>
    /// Guards _pendingAsyncRequest. One flag is shared by the reader and non-query Begin methods,
    /// so only one asynchronous call of either kind can be outstanding at a time.
    /// </summary>
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;
    /// <summary>
    /// Null until the first Prepare on an open connection or the first execute, and null again
    /// after Close. It is replaced whenever CommandText no longer matches the text the statement
    /// reports.
    /// </summary>
    private CommandBase _adoStatement = null;

    /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/About/*' />
    [DefaultValue("CData ODBC Driver for Email 2024 - www.provider.example")]
    [Editor(typeof(AboutEmailConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        string version = "CData ADO.NET Provider for Email 2024 [Build 9175]";

        return version;
      }
      // The setter discards the value, so the getter always returns the fixed build string.
      set { }
    }

    #region Constructors

    /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/ctor[@name="constructor"]/*' />
    public EmailCommand() : this(null, null) {
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/ctor[@name="constructor_commandText"]/*' />
    public EmailCommand(String commandText) : this(commandText, null) {
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/ctor[@name="constructor_commandText_conn"]/*' />
    public EmailCommand(String commandText, EmailConnection connection) : this(commandText, connection, null) {
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/ctor[@name="constructor_cmd"]/*' />
    public EmailCommand(EmailCommand cmd) : this(cmd.CommandText, cmd.Connection) {
      // The chained constructor has already copied the text and connection. The CommandTimeout
      // setter has no statement to update here, because _adoStatement is still null.
      this.CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      this.DesignTimeVisible = cmd.DesignTimeVisible;
      this.Transaction = cmd.Transaction;
      this.UpdatedRowSource = cmd.UpdatedRowSource;

      // Each parameter is added through its Clone result rather than as the original object.
      foreach (EmailParameter p in cmd.Parameters) {
        this.Parameters.Add(p.Clone());
      }
    }
    /// <include file='Doc/EmailCommand.xml.doc' path='//Class[@name="EmailCommand"]/ctor[@name="constructor_commandText_conn_trans"]/*' />
    public EmailCommand(String commandText, EmailConnection connection, EmailTransaction transaction) {
      // Created before the properties are set. Lookups compare ordinally, so texts that differ
      // only in case get their own parser.
      _sqlParsers = new Dictionary<string, SqlParser>(StringComparer.Ordinal);
      // Only the property setters run here; none of them touches the statement, which does not
      // exist yet.
      this.Connection = connection;
      this.CommandText = commandText;
      this.Transaction = transaction;
    }


    #endregion

    #region Properties

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="CommandText"]/*' />
    public override string CommandText {
      get { return _commandText; }
      set { _commandText = value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="DbConnection"]/*' />
    protected override DbConnection DbConnection {
      get { return (DbConnection)provideremailConnection; }
      set { provideremailConnection = (EmailConnection)value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="Connection"]/*' />
    public EmailConnection Connection {
      get { return provideremailConnection; }
      set { provideremailConnection = value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="CommandTimeout"]/*' />
    public override int CommandTimeout {
      // Stores the value first, then passes it to an existing statement. With no statement, the
      // value is applied when one is created.
      get { return _commandTimeout; }
      set {
        _commandTimeout = value;
        if (_adoStatement != null) {
          _adoStatement.v(_commandTimeout);
        }
      }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="CommandType"]/*' />
    public override CommandType CommandType {
      // No validation: an undefined enum value is stored as its int and reaches the statement
      // factory unchanged.
      get { return (CommandType)_commandType; }
      set { _commandType = (int)value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="DbParameterCollection"]/*' />
    protected override DbParameterCollection DbParameterCollection {
      // Returns the same collection as Parameters, so base DbCommand callers and typed callers see
      // one set.
      get { return Parameters; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="Parameters"]/*' />
    public EmailParameterCollection Parameters {
      get { return parameters; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="DesignTimeVisible"]/*' />
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue(true)]
    [Browsable(false)]
    [DesignOnly(true)]
    public override bool DesignTimeVisible {
      get { return _designTimeVisible; }
      set { _designTimeVisible = value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="DbTransaction"]/*' />
    protected override DbTransaction DbTransaction {
      // Casts in both directions; setting a DbTransaction of another type throws
      // InvalidCastException.
      get { return (DbTransaction)Transaction; }
      set { Transaction = (EmailTransaction)value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="Transaction"]/*' />
    public EmailTransaction Transaction {
      get { return transaction; }
      set { transaction = value; }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Property[@name="UpdatedRowSource"]/*' />
    public override UpdateRowSource UpdatedRowSource {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }
    #endregion

    #region Methods

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="Cancel"]/*' />
    public override void Cancel() {
      // Does nothing until a statement exists, that is, before the first Prepare or execute.
      if (_adoStatement != null) {
        _adoStatement.xc();
      }
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="CreateDbParameter"]/*' />
    protected override DbParameter CreateDbParameter() {
      // The new parameter is not added to Parameters; the caller must add it.
      return new EmailParameter();
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="CreateParameter"]/*' />
    public EmailParameter CreateParameter() {
      return new EmailParameter();
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="ExecuteNonQuery"]/*' />
    public override int ExecuteNonQuery() {
      // Forwards to the private overload with CommandBehavior.Default; that overload does the
      // work.
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="ExecuteScalar"]/*' />
    public override object ExecuteScalar() {
      VerifyConnectionPresentAndOpen();
      // Requests SingleRow and returns only column 0 of the first row. An empty result gives null
      // rather than DBNull, and the using block disposes the reader before returning.
      using (DbDataReader r = ExecuteReader(CommandBehavior.SingleRow)) {
        return (r.Read()) ? r.GetValue(0) : null;
      }
    }

    #region Execute asynchronously

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BeginExecuteNonQuery"]/*' />
    /// <exclude />
    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BeginExecuteNonQuery_callback"]/*' />
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, Object state) {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="EndExecuteNonQuery"]/*' />
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      // The flag is cleared before EndInvoke, so a new Begin call is accepted as soon as End is
      // entered. EndInvoke then blocks until the delegate finishes and rethrows any exception it
      // raised.
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      return _nonQueryEvent.EndInvoke(asyncResult);
    }
    #endregion

    #region Context Methods - [Beta]

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="SetContextVariable"]/*' />
    public void SetContextVariable(String variableName, String variableValue) {
      // Names are lower-cased with the current culture, so names that differ only in case
      // overwrite each other, and a null name throws NullReferenceException. The store is applied
      // to the statement on every Prepare and verify.
      _contextVariables[variableName.ToLower()] = variableValue;
    }
    #endregion

    #region Command Execution Methods

    /// <summary>
    /// May return null before the first Prepare or execute, and after Close.
    /// </summary>
    internal override CommandBase GetCDataStatement() {
      return _adoStatement;
    }

    /// <summary>
    /// Returns the same store that SetContextVariable writes to.
    /// </summary>
    internal override Hashtable GetContextVariables() {
      return _contextVariables;
    }

    /// <summary>
    /// Base-class reader requests go through the private implementation, so they get the same
    /// verification and error wrapping.
    /// </summary>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      return ExecuteDataReader(behavior);
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="ExecuteReader"]/*' />
    public Email.EmailDataReader ExecuteReader() {
      // A reader stored by an earlier call is closed if it is still open, then replaced by the new
      // one.
      if (this.y != null && !this.y.IsClosed) {
        this.y.Close();
      }

      this.y = base.ExecuteReader();

      return (Email.EmailDataReader)this.y;
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="ExecuteReader_behavior"]/*' />
    public Email.EmailDataReader ExecuteReader(CommandBehavior behavior) {
      // Same close-then-replace step as the parameterless overload, with the caller's behavior
      // passed through.
      if (this.y != null && !this.y.IsClosed) {
        this.y.Close();
      }
      this.y = base.ExecuteReader(behavior);

      return (Email.EmailDataReader)this.y;
    }

    private EmailDataReader ExecuteDataReader(CommandBehavior behavior) {
      // Order matters: the statement must exist and match CommandText before the behavior is set
      // and the statement runs.
      VerifyConnectionPresentAndOpen();

      EmailDataReader reader = null;

      // A handler is attached only when CloseConnection is requested; closing the reader then runs
      // OnDataReaderClosed. Otherwise handler is null, and adding null to the Closed event does
      // nothing.
      EventHandler handler = ((behavior & CommandBehavior.CloseConnection) != 0) ? new EventHandler(OnDataReaderClosed) : null;

      try {
        _adoStatement.S(TypeMapper.U(behavior));

        // The reader's name comes from the statement when CD() is non-null, otherwise from a
        // default constant.
        string procName;
        if (_adoStatement.CD() != null)
          procName = _adoStatement.CD().U();
        else
          procName = Defaults.bfm;

        // DeriveParameters runs before the statement executes, so the cache reflects Parameters as
        // they are at this moment.
        DataCursor results = _adoStatement.hM(DeriveParameters());

        reader = new EmailDataReader(results, procName, TypeMapper.U(behavior));

        if (_adoStatement.y())
          reader.X(1);

        // OnSPOutputResultFetched is passed to the reader so output and return values can be
        // copied back into Parameters.
        reader.g(new EventHandler(OnSPOutputResultFetched));

        reader.Closed += handler;
        reader.L(this.Connection.x().SA());
        reader.s();
      } catch (Exception ex) {
        // An exception whose inner exception is a DbException is rethrown as is. Any other failure
        // becomes error 500 carrying the original message and exception.
        if (ex.InnerException is DbException)
          throw;
        else
          throw ErrorFactory.BuildException(500, ErrorFactory2.P("Could not execute the specified command: {0}", new object[] { ex.Message }), ex);
      }

      return reader;
    }

    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();

      DataCursor results = null;

      try {
        _adoStatement.S(TypeMapper.U(behavior));
        // Same preparation as the reader path, but the cursor is consumed here rather than handed
        // to the caller.
        results = _adoStatement.hM(DeriveParameters());

        if (results != null) {
          // The row count is read from GetDepth before any output results are consumed.
          int rowsAffected = results.GetDepth();

          if (results is BatchReader) {
            BatchReader jl = (BatchReader)results;

            // For a batch, each result for which GY() is true has its outputs copied into
            // Parameters; the loop continues while cZ() returns true.
            do {
              if (jl.GY())
                OnSPOutputResultFetched(jl, new EventArgs());
            } while (jl.cZ());
          } else if (results is OutputResult) {
            OnSPOutputResultFetched(results, new EventArgs());
          }
          // Returns the count read before output processing; a null cursor counts as 0.
          return rowsAffected;
        } else {
          return 0;
        }
      } catch (Exception ex) {
        if (ex.InnerException is DbException)
          throw;
        else
          throw ErrorFactory.BuildException(500, ErrorFactory2.P("Could not execute the specified command: {0}", new object[] { ex.Message }), ex);
      } finally {
        // Runs on success and on failure: the cursor is closed, and xG() is called on the
        // statement when F() returns null.
        if (results != null) {
          results.CloseAll();
        }
        if (_adoStatement.F() == null) {
          _adoStatement.xG();
        }
      }
    }

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, Object state) {
      // The flag is tested and set under one lock, so two concurrent Begin calls cannot both pass.
      // A second call throws until End clears it.
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw ErrorFactory.CreateExceptionWithText(500, ErrorFactory2.P("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        }
        _pendingAsyncRequest = true;
      }

      // Kept in a field because End needs the same delegate instance to call EndInvoke; a later
      // Begin of this kind replaces it.
      NonQueryEventHandler NonQueryHandler = new NonQueryEventHandler(ExecuteNonQuery);
      _nonQueryEvent = NonQueryHandler;

      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    private ReaderQueryEventHandler _readerQueryEvent;
    private NonQueryEventHandler _nonQueryEvent;

    /// <summary>
    /// These signatures match ExecuteNonQuery(CommandBehavior) and ExecuteReader(CommandBehavior),
    /// so those methods can be run through BeginInvoke.
    /// </summary>
    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate EmailDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    #region BeginExecuteReader functions

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BeginExecuteReader"]/*' />
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      // All the overloads funnel into the three-argument form, using a null callback and state
      // where none are given.
      return BeginExecuteReader(null, null, behavior);
    }
    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BeginExecuteReader1"]/*' />
    public IAsyncResult BeginExecuteReader() {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BeginExecuteReader2"]/*' />
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BeginExecuteReader3"]/*' />
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest) {
          throw ErrorFactory.CreateExceptionWithText(500, ErrorFactory2.P("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        }
        _pendingAsyncRequest = true;
      }

      // Binds to the public ExecuteReader(CommandBehavior), so the earlier reader is closed and
      // the new one stored, as in a synchronous call.
      ReaderQueryEventHandler ReaderQueryHandler = new ReaderQueryEventHandler(ExecuteReader);
      _readerQueryEvent = ReaderQueryHandler;

      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }
    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="EndExecuteReader"]/*' />
    public EmailDataReader EndExecuteReader(IAsyncResult asyncResult) {
      // Clears the shared flag, then EndInvoke waits for the reader and rethrows any failure from
      // the asynchronous call.
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }
      return _readerQueryEvent.EndInvoke(asyncResult);
    }
    #endregion
    #endregion // Command Execution Methods

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="Prepare"]/*' />
    public override void Prepare() {
      // Returns silently without an open connection; executing later builds the statement through
      // VerifyConnectionPresentAndOpen instead.
      if (Connection == null || Connection.State != ConnectionState.Open) {
        return;
      }

      if (_adoStatement == null) {
        _adoStatement = provideremailConnection.F(_commandType, _commandText);
        _adoStatement.v(_commandTimeout);
      } else {
        // Replaced when the text is null or differs from the text reported by K().q().
        // string.Equals is ordinal, so a change in letter case alone also creates a new statement.
        if (_commandText == null || !_commandText.Equals(_adoStatement.K().q())) {
          _adoStatement.xG();
          _adoStatement = provideremailConnection.F(_commandType, _commandText);
          _adoStatement.v(_commandTimeout);
        }
      }

      // Context variables are applied again even when the statement is reused, so values set since
      // the last run take effect.
      _adoStatement.E(_contextVariables);
      _adoStatement.xf();
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="BuildParameters"]/*' />
    public void BuildParameters() {
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="GetWarnings"]/*' />
    public List<ConnectionWarning> GetWarnings() {
      List<ConnectionWarning> warnings = new List<ConnectionWarning>();
      // Requires a non-null Connection. Walks the chain from cf() through lp() until null,
      // collecting lists from WarningSink nodes. The result is a new list, empty when there is no
      // host or no warnings.
      CommandHost connInfo = Connection.x();

      if (connInfo != null) {
        SessionContext sumCurrentHandleNode = connInfo.cf();
        while (sumCurrentHandleNode != null) {
          if (sumCurrentHandleNode is WarningSink) {
            List<ConnectionWarning> tempList = ((WarningSink)sumCurrentHandleNode).f();
            if (tempList != null) {
              warnings.AddRange(tempList);
            }
          }

          sumCurrentHandleNode = sumCurrentHandleNode.lp();
        }
      }
      return warnings;
    }

    /// <include file='Doc/EmailCommand.xml.doc' path='//Method[@name="ClearWarnings"]/*' />
    public void ClearWarnings() {
      // Same chain walk as GetWarnings, calling a() on each WarningSink node instead of collecting
      // from it.
      CommandHost connInfo = Connection.x();
      if (connInfo != null) {
        SessionContext sumCurrentHandleNode = connInfo.cf();

        while (sumCurrentHandleNode != null) {
          if (sumCurrentHandleNode is WarningSink) {
            ((WarningSink)sumCurrentHandleNode).a();
          }

          sumCurrentHandleNode = sumCurrentHandleNode.lp();
        }
      }
    }

    /// <summary>
    /// Caches one parser per exact command text for the life of the command. The first request
    /// parses with SqlParser.U, and later ones reuse it. A null text throws ArgumentNullException
    /// from the dictionary.
    /// </summary>
    internal override SqlParser GetSqlParser(string commandText) {
      string key = commandText;

      SqlParser parser;
      if (_sqlParsers.TryGetValue(key, out parser))
        return parser;

      _sqlParsers.Add(key, SqlParser.U(commandText));
      return _sqlParsers[key];
    }

    /// <summary>
    /// Created in the constructor with an ordinal comparer and set to null by Close.
    /// </summary>
    private Dictionary<string, SqlParser> _sqlParsers;

    #region Command Parameters and Related Private Methods - [Alpha]

    /// <summary>
    /// Static, so it is shared by every command. VerifyConnectionPresentAndOpen uses it when the
    /// connection's host is null or its S() is false.
    /// </summary>
    private static DefaultConnectionProvider DEFAULT_CONNECTION = new DefaultConnectionProvider(ProviderConstants.g);

    /// <summary>
    /// Reused across executions so DeriveParameters can update cached Parameter objects by position
    /// instead of rebuilding them.
    /// </summary>
    private ParameterCache _parameterCache = new ParameterCache();
    private ContextVariableStore<string, string> _contextVariables = new ContextVariableStore<string, string>();

    /// <summary>
    /// Rebuilds Parameters from metadata and discards whatever the caller had added.
    /// </summary>
    internal void FillDeriveParameters() {
      string cmdTextReference = this.CommandText;

      // This check sits outside the try, so its error is thrown directly and is not wrapped below.
      if (String.IsNullOrEmpty(cmdTextReference))
        throw ErrorFactory.CreateExceptionWithText(500, ErrorFactory2.P("{0} property has not been initialized", new object[] { "CommandText" }));

      try {
        if (_commandType == (int)CommandType.StoredProcedure) {
          parameters.Clear();

          // One schema row per procedure parameter, looked up by the procedure name held in
          // CommandText.
          DataTable spParamDetailTable = Connection.GetSchema(SchemaNames.n, new string[] { cmdTextReference });

          foreach (DataRow row in spParamDetailTable.Rows) {
            string paramName = row["PARAMETER_NAME"] as String;

            DbType paramType = TypeMapper.X(row["PROVIDER_TYPE"] as Type);

            EmailParameter param = new EmailParameter(paramName, paramType);
            string paramDirection = row["PARAMETER_MODE"] as String;

            // Mode defaults to Input. OUT and INOUT are matched ignoring case, and any other text,
            // or null, stays Input.
            ParameterDirection paramMode = ParameterDirection.Input;
            if (paramDirection != null) {
              StringComparison c = StringComparison.InvariantCultureIgnoreCase;

              if (paramDirection.Equals("OUT", c))
                paramMode = ParameterDirection.Output;
              else if (paramDirection.Equals("INOUT", c))
                paramMode = ParameterDirection.InputOutput;
            }

            param.Direction = paramMode;
            parameters.Add(param);
          }
        } else if (_commandType == (int)CommandType.Text) {
          // With a closed connection Prepare returns early, so parameters come only from a
          // statement left by an earlier call, or there are none.
          Prepare();

          parameters.Clear();

          if (_adoStatement != null && _adoStatement.K() != null && _adoStatement.K().b() != null) {
            ProcedureMetadata interfaceNode = _adoStatement.K().b();

            List<Parameter> vars = new List<Parameter>();
            ParameterCollector.m(interfaceNode, vars);

            foreach (var v in vars) {
              // A Parameter whose P() value is already in the collection is skipped, so a repeated
              // marker adds one entry.
              if (!parameters.Contains(v.P())) {
                EmailParameter portableParam = new EmailParameter(v.P(), v.n(), TypeMapper.QQ(v.t()));
                parameters.Add(portableParam);
              }
            }
          }
        }
      } catch (Exception ex) {
        // Any failure during the lookup is passed through ErrorFactory.WrapException.
        throw ErrorFactory.WrapException(ex);
      }
    }

    internal override ParameterCache DeriveParameters() {
      ParameterCache cacheReference = _parameterCache;
      EmailParameterCollection validParams = Parameters;

      // Remapping applies only to procedure statements whose first parameter name passes the
      // StringUtil2.Dt check against "?".
      if (_adoStatement is ProcedureStatement && Parameters.Count > 0 && StringUtil2.Dt(Parameters[0].GetParameterName(), "?", false)) {
        ProcedureInfo sqlParseNode = ((ProcedureStatement)_adoStatement).GetAllParameters();

        int markerCount = sqlParseNode.S().hG();

        int[] mapping = new int[markerCount];
        // mapping[i] holds the index of the first parameter whose name matches marker i by
        // StringUtil2.a (parameter name from offset 1, marker name from offset 0), or -1 if none
        // does.
        for (int i = 0; i < markerCount; i++) {
          ParameterInfo marker = ((IIndexedCollection<ParameterInfo>)sqlParseNode).A(i);
          mapping[i] = -1;

          for (int j = 0; j < Parameters.Count; j++) {
            EmailParameter parameter = Parameters[j];
            if (StringUtil2.a(parameter.GetParameterName(), 1, marker.K(), 0)) {
              mapping[i] = j;
              break;
            }
          }
        }

        // validParams is rebuilt in marker order; markers with no match are dropped, and
        // parameters that match no marker are left out.
        validParams = new EmailParameterCollection();
        for (int i = 0; i < markerCount; i++) {
          if (mapping[i] >= 0)
            validParams.Add(Parameters[mapping[i]]);
        }
      }

      // The cache is given the parameter count first. Each ReturnValue parameter calls y again
      // with one less than Count and is skipped without advancing parameterIndex, so it takes no
      // slot.
      cacheReference.y(validParams.Count);

      int parameterIndex = 0;
      foreach (EmailParameter param in validParams) {
        if (param.Direction == ParameterDirection.ReturnValue) {
          cacheReference.y(cacheReference.Count - 1);
          continue;
        }

        // Direction codes are Input 0, Output 1 and InputOutput 2; an undefined direction value
        // keeps the default 1.
        int direction = 1;
        switch (param.Direction) {
          case ParameterDirection.Input: direction = 0; break;
          case ParameterDirection.Output: direction = 1; break;
          case ParameterDirection.InputOutput: direction = 2; break;
        }

        Object value = param.Value;

        if (param.Value is DateTime) {
          DateTime dateTime = (DateTime)param.Value;

          // With the connection flag set, non-UTC values go to UTC: an Unspecified 10:00 on a
          // UTC+2 machine becomes 08:00. With the flag clear, a UTC value becomes local time
          // instead. Without a connection the value is left as is.
          if (Connection != null) { // we'll localise parameters at connection level
            bool useTZAwareCombine = Connection.x().i.V;

            if (useTZAwareCombine && dateTime.Kind != DateTimeKind.Utc)
              dateTime = dateTime.ToUniversalTime();
            else if (!useTZAwareCombine && dateTime.Kind == DateTimeKind.Utc)
              dateTime = dateTime.ToLocalTime();
          }

          value = new DateTimeValue(dateTime);
        } else if (param.Value is TimeSpan) {
          // Days are dropped, and the sub-second ticks are multiplied by 100 (one tick is 100 ns),
          // so 1.02:03:04.5 gives 2, 3, 4 and 5,000,000 × 100 = 500,000,000.
          if (this.GetUseRSBTime()) {
            TimeSpan ts = (TimeSpan)param.Value;
            value = TimeSpanFactory.m(ts.Hours, ts.Minutes, ts.Seconds, (((int)(ts.Ticks % TimeSpan.TicksPerSecond)) * 100));
          } else {
            TimeSpan ts = (TimeSpan)param.Value;
            // Otherwise the span's ticks are added to the TimeConstants.brg base, and qH(2) is
            // applied, the same call used below for DbType.Time.
            DateTime dt = new DateTime(ts.Ticks + TimeConstants.brg);
            value = new DateTimeValue(dt);
            ((DateTimeValue)value).qH(2);
          }
        } else if (param.Value == DBNull.Value) {
          // DBNull is passed to the statement as null.
          value = null;
        } else if (param.Value is byte[]) {
          byte[] b = (byte[])param.Value;

          value = new BinaryValue(b);
        } else if (param.Value is Stream) {
          Stream s = (Stream)param.Value;

          // Streams are turned into a StreamValue by an explicit cast.
          value = (StreamValue)s;
        }

        // An explicit DbType of DateTime, Date or Time overrides the earlier setting with qH 0, 1
        // or 2; other DbTypes leave it unchanged.
        if (value is DateTimeValue) {
          if (param.DbType == DbType.DateTime)
            ((DateTimeValue)value).qH(0);
          else if (param.DbType == DbType.Date)
            ((DateTimeValue)value).qH(1);
          else if (param.DbType == DbType.Time)
            ((DateTimeValue)value).qH(2);
        }

        // Type code: Binary for streams. Otherwise the declared DbType is used, unless it is
        // Object, in which case the code comes from the converted value's runtime type. A null
        // value uses the declared type only if it was set explicitly, and Object otherwise.
        int pType = (int)DbType.Object; 

        if (value != null) {

          if (value is StreamValue)
            pType = (int)DbType.Binary;
          else
            pType = (int)((param.DbType == DbType.Object) ? TypeMapper.X(value.GetType()) : param.DbType);
        } else if (param.IsDbTypeExplicit())
          pType = (int)param.DbType;

        // The Parameter at each position is created once and updated in place on later runs.
        Parameter cachedParam = cacheReference.g(parameterIndex);
        if (cachedParam == null) {
          if (value is StreamValue)
            cachedParam = new Parameter(param.GetNameWithoutPrefix(), pType, direction, (StreamValue)value, param.Size);
          else
            cachedParam = new Parameter(param.GetNameWithoutPrefix(), pType, direction, value);

          cacheReference.P(parameterIndex, cachedParam);
        } else {
          cachedParam = cacheReference.g(parameterIndex);
          cachedParam.P(param.GetNameWithoutPrefix());
          cachedParam.t(pType);
          cachedParam.g(direction);

          // Stream values also carry param.Size; other values are set without it.
          if (value is StreamValue)
            cachedParam.P((StreamValue)value, param.Size);
          else
            cachedParam.U(value);
        }

        // Every cached parameter gets the same Connection.x().cV() result, so this needs a
        // non-null Connection.
        cachedParam.n(Connection.x().cV());

        parameterIndex++;
      }

      // Returns the same cache object each time, so the previous run's entries are overwritten by
      // position.
      return cacheReference;
    }

    #endregion // Command Parameters and Related Private Methods - [Alpha]

    #region Helper Methods

    private void VerifyConnectionPresentAndOpen() {
      // A null connection fails at once with error 240, before any statement work.
      if (Connection == null) {
        throw ErrorFactory.CreateException(240);
      }


      CommandHost CI = Connection.x();
      StatementFactory provider;
      // When the host is null or its S() is false, the shared default provider and its factory are
      // used. The later S() check is then made on whichever host was chosen.
      if (CI == null || !CI.S()) {
        CI = DEFAULT_CONNECTION;
        provider = CI.ci();

      } else {
        provider = Connection.q();
      }
      //if a statement for executing the command has not been created yet, create the  
      //statement using the connection object; else check if the statement is valid   
      //create a new one if the commandText is not the same as the previous commandText
      if (_adoStatement == null) {
        // A new statement always receives the current timeout, matching what Prepare does.
        _adoStatement = provider.Dc(CI, _commandType, _commandText);
        _adoStatement.v(_commandTimeout);
      } else {
        if (_commandText == null || !_commandText.Equals(_adoStatement.K().q())) {
          _adoStatement.xG();
          _adoStatement = provider.Dc(CI, _commandType, _commandText);
          _adoStatement.v(_commandTimeout);
        } else {
          // Same text: the statement is kept, but rebound to the chosen host if it points
          // elsewhere.
          if ((_adoStatement.C() != CI))
            _adoStatement.C(CI);
        }
      }

      _adoStatement.E(_contextVariables);
      // Bit value 2 of xp chooses Open over Initialize, and bit value 4 triggers ValidateLicense.
      int xp = _adoStatement.xp();

      if (!CI.S()) {
        if ((xp & 2) > 0)
          Connection.Open();
        else
          Connection.Initialize();

        // After the connection is opened or initialised, the statement is rebound to the
        // connection's current host, replacing the default chosen above, before the following
        // calls run.
        _adoStatement.C(Connection.x());
        _adoStatement.hB(_adoStatement.K());
        _adoStatement.J(_adoStatement.t());
        _adoStatement.xi();
      }

      if ((xp & 4) > 0) {
        Connection.ValidateLicense();
      }
    }

    /// <summary>
    /// Attached only for readers run with CloseConnection; calls xG() on the statement, then closes
    /// the connection.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e) {
      if (_adoStatement != null) {
        _adoStatement.xG();
      }

      if (Connection != null) {
        Connection.Close();
      }
    }

    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      // Copies Output and InputOutput values by name without prefix, and ReturnValue values by
      // DbType. A value that is a DataCursor is wrapped in a new EmailDataReader under the
      // parameter's name.
      OutputResult results = (OutputResult)sender;

      if (parameters != null) {
        foreach (EmailParameter p in parameters) {
          // A failure on one parameter is swallowed, so the remaining parameters are still
          // processed.
          try {
            if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput) {
              p.Value = results.Dh(p.GetNameWithoutPrefix(), (int)p.DbType);
            }

            if (p.Direction == ParameterDirection.ReturnValue) {
              p.Value = results.ca((int)p.DbType);
            }

            if (p.Value is DataCursor) {
              EmailDataReader cursor_results = new EmailDataReader((DataCursor)p.Value, p.GetNameWithoutPrefix(), TypeMapper.U(CommandBehavior.Default));
              cursor_results.s();
              p.Value = (Object)cursor_results;
            }
          } catch (Exception) {
            // ignore
          }
        }
      }
    }

    /// <summary>
    /// False without a connection; otherwise asks the host for a boolean option, defaulting to
    /// false.
    /// </summary>
    private bool GetUseRSBTime() {
      if (Connection == null) {
        return false;
      }
      
      return Connection.x().Di((ConnectionOption)179, false);
    }

    /// <summary>
    /// Goes through the copy constructor: same text, connection and settings, cloned parameters,
    /// and no statement, so the copy prepares its own.
    /// </summary>
    object ICloneable.Clone() {
      return new EmailCommand(this);
    }
    #endregion // Helper Methods

    #region Destructors
    protected override void Close() {
      // Best-effort teardown. Afterwards Parameters returns null and GetSqlParser throws
      // NullReferenceException.
      lock (this) {
        if (_adoStatement != null) {
          try {
            _adoStatement.xG();
          } catch {
            // ignore exceptions - best effort (to avoid exceptions in `Dispose ()` finalizer)
          }
          // Set to null even when xG() throws, so a second Close skips the statement.
          _adoStatement = null;
        }

        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }

      // Called after the lock is released, so the base teardown runs outside it.
      base.Close();
    }
    #endregion

    #endregion
  }
}
