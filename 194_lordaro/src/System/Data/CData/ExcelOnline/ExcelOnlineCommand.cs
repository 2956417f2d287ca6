/*
 * Implements an ADO.NET command: it holds the command text, type, timeout, parameters, transaction
 * and context variables, and turns them into an internal statement object kept in _adoStatement.
 * Before each run, VerifyConnectionPresentAndOpen creates, replaces or rebinds that statement and
 * may open the connection. DeriveParameters then converts the ADO.NET parameters into a reused
 * cached list, which the statement runs through HK. Results come back as an ExcelOnlineDataReader
 * or a row count, and OnSPOutputResultFetched copies output and return values back into the
 * parameters. The Begin/End pairs run the synchronous methods through delegates, and one shared
 * flag allows only one pending asynchronous call at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.IO;
using System.Runtime;
using System.Runtime.Versioning;
using System.Threading;
using System.Security.Permissions;
using System.ComponentModel;

using System.Security.Principal;
using System.Transactions;

namespace System.Data.CData.ExcelOnline
{
  /// <summary>
  /// The command keeps one statement object per instance and replaces it whenever the command text
  /// changes, so a single instance is not built for running two texts at once.
  /// </summary>
  [Designer("System.Data.CData.ExcelOnline.ExcelOnlineCommandDesigner, System.Data.CData.ExcelOnline.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class ExcelOnlineCommand : lordaro.Ue, System.Data.IDbCommand, System.ICloneable
	{
    public ExcelOnlineCommand()
      : this((string)null, (ExcelOnlineConnection)null)
		{
		}

    public ExcelOnlineCommand(string commandText)
			: this(commandText, (ExcelOnlineConnection)null)
		{
		}

    /// <summary>
    /// Copy constructor used by ICloneable.Clone. The copy shares the same connection and
    /// transaction objects, and each parameter is added through its own Clone, so the two parameter
    /// collections are separate lists.
    /// </summary>
    public ExcelOnlineCommand(ExcelOnlineCommand cmd)
      : this(cmd.CommandText, cmd.Connection)
		{
			CommandTimeout = cmd.CommandTimeout;
			CommandType = cmd.CommandType;
			DesignTimeVisible = cmd.DesignTimeVisible;
			Transaction = cmd.Transaction;
			UpdatedRowSource = cmd.UpdatedRowSource;

      // Parameters are added after the chained constructor has set the text and connection; the
      // target collection starts empty from its field initializer.
      foreach (ExcelOnlineParameter p in cmd.Parameters)
				Parameters.Add(p.Clone());
		}

    public ExcelOnlineCommand(String commandText, ExcelOnlineConnection connection)
      : this(commandText, connection, (ExcelOnlineTransaction)null)
		{
		}
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private ExcelOnlineTransaction transaction = null;
    private ExcelOnlineParameterCollection parameters = new ExcelOnlineParameterCollection();
    private bool _designTimeVisible = true;
    private string _commandText = "";
    private int _commandTimeout = 0;
    private int _commandType = (int)CommandType.Text;
    /// <summary>
    /// Lock object for _pendingAsyncRequest only; Close locks on the instance itself, so the two
    /// are separate locks.
    /// </summary>
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;
    /// <summary>
    /// Static, so every command instance shares this fallback connection object;
    /// VerifyConnectionPresentAndOpen uses it when the command's own connection has no inner
    /// connection yet or that connection's s() is false.
    /// </summary>
    private static lordaro.JR DEFAULT_CONNECTION = new lordaro.JR(lordaro.X.A);
    /// <summary>
    /// Reused across executions: DeriveParameters refills its slots in place instead of allocating
    /// a new list each time.
    /// </summary>
    private lordaro.AVW _parameterCache = new lordaro.AVW();
    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate ExcelOnlineDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    private ExcelOnlineConnection providerexcelonlineConnection;
    private lordaro.UCH _adoStatement;
    private ExcelOnlineCommand.NonQueryEventHandler _nonQueryEvent;
    private ExcelOnlineCommand.ReaderQueryEventHandler _readerQueryEvent;
    /// <summary>
    /// Created in the main constructor with ordinal comparison; GetSqlParser fills it lazily and
    /// Close sets it to null.
    /// </summary>
    private Dictionary<String, lordaro.Uzg> _sqlParsers;
    /// <summary>
    /// Passed to the statement through e(...) in Prepare and in VerifyConnectionPresentAndOpen, so
    /// a variable set after execution takes effect on the next Prepare or execution.
    /// </summary>
    private lordaro.AKV<String, String> _contextVariables = new lordaro.AKV<String, String>();

    public ExcelOnlineCommand(String commandText, ExcelOnlineConnection connection, ExcelOnlineTransaction transaction)
		{
      // Runs after the field initializers, so every constructor path, including the copy
      // constructor, has a parser cache before any property is set.
      _sqlParsers = new Dictionary<String, lordaro.Uzg>(StringComparer.Ordinal);
			Connection = connection;
			CommandText = commandText;
			Transaction = transaction;
		}

    #region Provider Known Options

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [DefaultValue("CData ODBC Driver for Microsoft Excel Online 2024 - www.cdata.example")]
    [Editor(typeof(AboutExcelOnlineConnectionTypeEditor), typeof(UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About { get { return "CData ADO.NET Provider for Microsoft Excel Online 2024 [Build 9175]"; } set { } }

    #endregion

    #region Property implementations

	  public override string CommandText
		{
      get { return _commandText; }
      // Only the text is stored here; a changed text is noticed later, when Prepare or
      // VerifyConnectionPresentAndOpen compares it with the live statement's text and rebuilds the
      // statement.
      set { _commandText = value; }
		}

    protected override System.Data.Common.DbConnection DbConnection
		{
      get { return providerexcelonlineConnection; }
      // The cast throws InvalidCastException for any other DbConnection type; null passes through
      // and clears the connection.
      set { providerexcelonlineConnection = (ExcelOnlineConnection)value; }
		}

    public ExcelOnlineConnection Connection
    {
      get { return providerexcelonlineConnection; }
      set { providerexcelonlineConnection = value; }
    }

    public override int CommandTimeout
		{
      get { return _commandTimeout; }
			set
			{
        // The value is kept for statements created later, and an existing statement receives it at
        // once through O.
        _commandTimeout = value;
        if( _adoStatement != null )
          _adoStatement.O(_commandTimeout);
      }
		}

		public override CommandType CommandType
		{
      get { return (CommandType)_commandType; }
      // Stored as an int so the rest of the class can compare it with casts such as
      // (int)CommandType.StoredProcedure.
      set { _commandType = (int)value; }
		}

    protected override System.Data.Common.DbParameterCollection DbParameterCollection
		{
			get { return Parameters; }
		}

    public ExcelOnlineParameterCollection Parameters
		{
      get { return parameters; }
		}

    [Browsable(false)]
    [DesignOnly(true)]
    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool DesignTimeVisible
		{
      get { return _designTimeVisible; }
      set { _designTimeVisible = value; }
		}

    protected override System.Data.Common.DbTransaction DbTransaction
		{
			get { return Transaction; }
			set { Transaction = (ExcelOnlineTransaction)value; }
		}

    public ExcelOnlineTransaction Transaction
		{
      get { return transaction; }
      set { transaction = value; }
    }

    public override UpdateRowSource UpdatedRowSource
		{
			get { return updatedRowSource; }
			set { updatedRowSource = value; }
		}

		#endregion

    #region Method implementations

	  public override void Cancel()
		{
      // Does nothing if no statement has been created yet; otherwise the request goes to the live
      // statement's yX.
      if( _adoStatement != null )
        _adoStatement.yX();
    }

    protected override DbParameter CreateDbParameter()
    {
      return new ExcelOnlineParameter();
    }

    public ExcelOnlineParameter CreateParameter()
		{
			return new ExcelOnlineParameter();
		}

    /// <summary>
    /// Executes a command that does not return any result.
    /// </summary>
    /// <returns>The number of rows affected.</returns>
    public override int ExecuteNonQuery()
    {
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <summary>
    /// Executes a command that returns a single scalar value.
    /// </summary>
    /// <returns>The value of first column in the first row of the query results.</returns>
    public override Object ExecuteScalar()
    {
      // SingleRow is passed so only the first row is needed; with no rows the result is null, not
      // DBNull.Value, and the reader is disposed either way by the using block.
      VerifyConnectionPresentAndOpen();
      using (DbDataReader reader = ExecuteReader(CommandBehavior.SingleRow))
        return reader.Read() ? reader.GetValue(0) : null;
    }


    /// <summary>
    /// Initiates the asynchronous execution of the command.
    /// </summary>
    public IAsyncResult BeginExecuteNonQuery()
    {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    /// <summary>
    /// Initiates the asynchronous execution of the command. Parameters allow 
    /// the user to pass in a callback function that can make a call to 
    /// EndExecuteXXX function upon the command's completion.
    /// </summary>
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, Object state)
    {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <summary>
    /// Clears the pending flag before waiting, so a new Begin call may start while this one is
    /// still blocked in EndInvoke. The handle must come from the most recent BeginExecuteNonQuery,
    /// because only the last delegate is kept in _nonQueryEvent.
    /// </summary>
    public int EndExecuteNonQuery(IAsyncResult asyncResult)
    {
      bool lockTaken = false;
      try
      {
        Monitor.Enter(SyncObject, ref lockTaken);
        _pendingAsyncRequest = false;
      }
      finally
      {
        if (lockTaken) Monitor.Exit(SyncObject);
      }

      return _nonQueryEvent.EndInvoke(asyncResult);
    }

    /// <summary>
    /// Names are stored in lower case, and the map is read only when a statement is prepared or
    /// executed.
    /// </summary>
    public void SetContextVariable(string variableName, string variableValue)
    {
        // Names are lower-cased, so names that differ only in case collide. A repeated name
        // replaces the earlier value, and a null name throws on ToLower.
        _contextVariables[variableName.ToLower()] = variableValue;
    }

    #endregion

    #region Execution of queries

    /// <summary>
    /// Executes a command that returns data rows
    /// </summary>
    /// <param name="behavior">Preferred result set behavior</param>
    /// <returns>ExcelOnlineDataReader</returns>
    protected override System.Data.Common.DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteDataReader(behavior);
    }

    /// <summary>
    /// Executes a command that returns data rows
    /// </summary>
    /// <param name="behavior">Preferred result set behavior</param>
    /// <returns>ExcelOnlineDataReader</returns>
    private ExcelOnlineDataReader ExecuteDataReader(CommandBehavior behavior)
    {
      // Creates or refreshes _adoStatement, so the calls below can use it without a null check.
      VerifyConnectionPresentAndOpen();

      try
      {
        ExcelOnlineDataReader adoReader = null;

        // A handler is made only when CloseConnection is requested; adding a null handler to the
        // Closed event further down leaves the event unchanged.
        EventHandler dataReaderCloseHandler = (CommandBehavior.CloseConnection & behavior) != 0 ? new EventHandler(this.OnDataReaderClosed) : null;

        _adoStatement.b(lordaro.Jf.W(behavior));

        // Falls back to QR.O as the result set name when the statement's sO() returns null.
        string recordsetName = (_adoStatement.sO() == null) ? lordaro.QR.O : _adoStatement.sO().I();

        // Parameters are converted just before execution, so values changed after Prepare are
        // still sent.
        lordaro.TQ result = _adoStatement.HK(DeriveParameters());

        adoReader = new ExcelOnlineDataReader(result, recordsetName, lordaro.Jf.W(behavior));
        if (_adoStatement.k())
        {
          adoReader.J(1);
        }
        // Lets the reader feed output and return values back into this command's parameters
        // through the same handler ExecuteNonQuery uses.
        adoReader.y(new EventHandler(this.OnSPOutputResultFetched));
        adoReader.Closed += dataReaderCloseHandler;
        adoReader.w(this.Connection.h().sr());
        adoReader.U();

        return adoReader;
      }
      catch (Exception exception)
      {
        // preserve the stack trace
        if (exception.InnerException is DbException)
        {
          // A failure whose inner exception is already a DbException is rethrown unchanged; any
          // other failure is wrapped with code 500 and the original message.
          throw;
        }

        throw lordaro.I.L(500, lordaro.MessageFormatter.h("Could not execute the specified command: {0}", exception.Message), exception);
      }
    }

    private int ExecuteNonQuery(CommandBehavior behavior)
    {
      VerifyConnectionPresentAndOpen();

      lordaro.TQ ado_result = null;
      try
      {
        _adoStatement.b(lordaro.Jf.W(behavior));
        ado_result = _adoStatement.HK(DeriveParameters());
        if (ado_result != null)
        {
          // The row count is read first, before output results are processed and before mA in the
          // finally block runs.
          int recordsAffected = ado_result.mD();

          if (ado_result is lordaro.RO)
          {
            lordaro.RO serverCursor = (lordaro.RO)ado_result;
            // A do-while, so the first result is checked even if BZ() would report nothing more;
            // each result for which Xf() is true has its output values copied to the parameters.
            do
            {
              if (serverCursor.Xf())
              {
                this.OnSPOutputResultFetched(serverCursor, new EventArgs());
              }

            } while (serverCursor.BZ() == true);
          }
          else if (ado_result is lordaro.RH)
          {
            lordaro.RH customResult = (lordaro.RH)ado_result;
            if ((customResult != null))
            {
              // Needs to be populated when we want to read out-param values for custom stored procedures 
              this.OnSPOutputResultFetched(customResult, new EventArgs());
            }
          }

          return recordsAffected;
        }

        return 0;
      }
      catch (Exception exception)
      {
        // preserve the stack trace
        if (exception.InnerException is DbException)
        {
          throw;
        }

        throw lordaro.I.L(500, lordaro.MessageFormatter.h("Could not execute the specified command: {0}", exception.Message), exception);
      }
      finally
      {
        // Runs on success and failure alike; the result's mA is called whenever HK returned
        // something.
        if (ado_result != null)
        {
          ado_result.mA();
        }

        // The statement is cleaned up through yw when its N() is null after the run; otherwise it
        // stays for reuse.
        if (_adoStatement.N() == null)
        {
          _adoStatement.yw();
        }
      }
    }

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, Object state)
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);

        // Only one asynchronous request of any kind may be pending; a second Begin before the
        // matching End throws with code 500.
        if (_pendingAsyncRequest)
        {
          throw lordaro.I.v(500, lordaro.MessageFormatter.h("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }

        _pendingAsyncRequest = true;
      }
      finally
      {
        if (lockTaken) System.Threading.Monitor.Exit(SyncObject);
      }

      // The delegate is stored in a field because EndExecuteNonQuery needs the same instance to
      // call EndInvoke.
      _nonQueryEvent = new NonQueryEventHandler(this.ExecuteNonQuery);

      // Runs the private synchronous ExecuteNonQuery on a delegate thread; the callback and state
      // go to the caller's IAsyncResult.
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    public new ExcelOnlineDataReader ExecuteReader()
    {
        // A reader this command returned earlier and left open is closed before the new one
        // replaces it in N.
        if( N != null && !N.IsClosed )
            N.Close();
        // base.ExecuteReader leads to ExecuteDbDataReader and on to ExecuteDataReader, so the cast
        // is valid when that path returns.
        N = base.ExecuteReader();
        return (ExcelOnlineDataReader)N;
    }

    public new ExcelOnlineDataReader ExecuteReader(CommandBehavior behavior)
    {
        if( N != null && !N.IsClosed )
            N.Close();
        N = base.ExecuteReader(behavior);
        return (ExcelOnlineDataReader)N;
    }

    public IAsyncResult BeginExecuteReader(CommandBehavior behavior)
    {
      return BeginExecuteReader(null, null, behavior);
    }

    public IAsyncResult BeginExecuteReader()
    {
      return this.BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state)
    {
      return this.BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state, CommandBehavior behavior )
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);

        if (_pendingAsyncRequest)
        {
          throw lordaro.I.v(500, lordaro.MessageFormatter.h("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }

        _pendingAsyncRequest = true;
      }
      finally
      {
        if (lockTaken) System.Threading.Monitor.Exit(SyncObject);
      }

      // Binds to the public ExecuteReader(CommandBehavior), so an open reader from an earlier call
      // is closed on the worker thread as well.
      _readerQueryEvent = new ReaderQueryEventHandler(this.ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <summary>
    /// Uses the same shared pending flag as the non-query pair, and the handle must come from the
    /// latest BeginExecuteReader.
    /// </summary>
    public ExcelOnlineDataReader EndExecuteReader(IAsyncResult asyncResult)
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(SyncObject, ref lockTaken);
        _pendingAsyncRequest = false;
      }
      finally
      {
        if (lockTaken) System.Threading.Monitor.Exit(SyncObject);
      }
      return _readerQueryEvent.EndInvoke(asyncResult);
    }


    #endregion
    /// <summary>
    /// Creates a prepared or compiled version of the command on the data source.
    /// </summary>
    public override void Prepare()
    {
      // Without an open connection Prepare returns silently and no statement is created.
      if (Connection == null || Connection.State != System.Data.ConnectionState.Open)
      {
        return;
      }

      if (_adoStatement == null)
      {
        _adoStatement = providerexcelonlineConnection.h(_commandType, _commandText);
        _adoStatement.O(_commandTimeout);
      }
      else if (_commandText == null || _commandText.Equals(_adoStatement.O().j()) == false)
      {
        _adoStatement.yw();
        _adoStatement = providerexcelonlineConnection.h(_commandType, _commandText);
        _adoStatement.O(_commandTimeout);
      }
     
      // Context variables are applied on every Prepare, even when the statement is reused.
      _adoStatement.e(_contextVariables);
      _adoStatement.yB();
    }

    public void BuildParameters()
    {
	}

    /// <summary>
    /// Returns a list of all the warnings that was generated by executing the last command.
    /// </summary>
    public List<lordaro.AVO> GetWarnings()
    {
      // Returns an empty list when the connection has no inner connection; a null Connection makes
      // the h() call throw.
      List<lordaro.AVO> warnings = new List<lordaro.AVO>();

      lordaro.JS conn = this.Connection.h();
      if (conn != null)
      {
        // Walks the chain from Bm() through nG() until null, gathering warnings from each node
        // that is an AAm, nearest node first.
        for (lordaro.dB parent = conn.Bm(); parent != null; parent = parent.nG())
        {
          if (parent is lordaro.AAm)
          {
            List<lordaro.AVO> parentWarnings = ((lordaro.AAm)parent).d();
            if (parentWarnings != null)
            {
              warnings.AddRange(parentWarnings);
            }
          }
        }
      }

      return warnings;
    }

    /// <summary>
    /// Clears all warnings for the last command executed.
    /// </summary>
    public void ClearWarnings()
    {
      lordaro.JS conn = this.Connection.h();
      if (conn != null)
      {
        // Same walk as GetWarnings, calling n() on each AAm node in the chain.
        for (lordaro.dB parent = conn.Bm(); parent != null; parent = parent.nG())
        {
          if (parent is lordaro.AAm)
          {
            ((lordaro.AAm)parent).n();
          }
        }
      }
    }

    internal override lordaro.Uzg GetSqlParser(String commandText)
    {
      // A null command text throws ArgumentNullException, because Dictionary rejects null keys.
      String key = commandText;
      lordaro.Uzg parser;
      // Parsers are cached per command text. Keys compare ordinally, so texts that differ only
      // in case get their own parser.
      if( _sqlParsers.TryGetValue(key, out parser) == true )
        return parser;

      // The parser is created once per distinct text and lives until Close clears the cache.
      _sqlParsers.Add(key, lordaro.Uzg.s(commandText));
      return _sqlParsers[key];
    }

    internal override lordaro.UCH GetCDataStatement()
    {
      // Null before the first Prepare or execution and again after Close.
      return _adoStatement;
    }

    internal override System.Collections.Hashtable GetContextVariables()
    {
        return _contextVariables;
    }

    #region Parameter Derivation

    /// <summary>
    /// Rebuilds Parameters from the data source: for stored procedures from schema rows, for text
    /// from the parsed statement. Other command types leave the collection untouched, and any
    /// failure is rethrown through I.M.
    /// </summary>
    internal void FillDeriveParameters()
    {
      string commandText = CommandText;
      if (string.IsNullOrEmpty(commandText))
        throw lordaro.I.v(500, lordaro.MessageFormatter.h("{0} property has not been initialized", "CommandText"));

      try
      {
        if (_commandType == (int)CommandType.StoredProcedure)
        {
          parameters.Clear();
          // Reads the QH.E schema collection with the command text as the only restriction; each
          // row gives the name, type and mode of one parameter.
          DataTable _params = Connection.GetSchema(lordaro.QH.E, new String[] { commandText });
          foreach (DataRow _paremeter in _params.Rows)
          {
            String _name = _paremeter["PARAMETER_NAME"] as string;
            DbType _type = lordaro.Jf.N(_paremeter["PROVIDER_TYPE"] as Type);
            ExcelOnlineParameter newParameter = new ExcelOnlineParameter(_name, _type);

            string _direction = _paremeter["PARAMETER_MODE"] as string;
            ParameterDirection pDirection = ParameterDirection.Input;

            // The mode is compared ignoring case: "OUT" becomes Output and "INOUT" becomes
            // InputOutput. A null mode or any other value stays Input.
            if (_direction != null)
            {
              StringComparison _compare = StringComparison.InvariantCultureIgnoreCase;
              if (_direction.Equals("OUT", _compare))
              {
                pDirection = ParameterDirection.Output;
              }
              else if (_direction.Equals("INOUT", _compare))
              {
                pDirection = ParameterDirection.InputOutput;
              }
            }

            newParameter.Direction = pDirection;
            parameters.Add(newParameter);
          }
        }
        else if (_commandType == (int)CommandType.Text)
        {
          // Prepare runs before the clear; if the connection is closed and no statement exists
          // yet, the collection ends up empty.
          Prepare();
          parameters.Clear();
          if (_adoStatement != null && _adoStatement.O() != null && _adoStatement.O().h() != null)
          {
            lordaro.Uml _sqlStatement = _adoStatement.O().h();
            List<lordaro.AVV> querySpecParameters = new List<lordaro.AVV>();

            lordaro.ANV.x(_sqlStatement, querySpecParameters);

            foreach (lordaro.AVV p in querySpecParameters)
            {
              // A name used more than once in the statement is added only once, the first time it
              // appears.
              if (!parameters.Contains(p.g()))
              {
                ExcelOnlineParameter _parameter = new ExcelOnlineParameter(p.g(), p.Y(), lordaro.Jf.Q(p.M()));
                parameters.Add(_parameter);
              }
            }
          }
        }
      }
      catch (Exception exp)
      {
        throw lordaro.I.M(exp);
      }
    }

    /// <summary>
    /// Turns the ADO.NET parameters into the cached AVV list, one slot per parameter except
    /// ReturnValue ones. The same _parameterCache instance is returned every time, with its slots
    /// overwritten in place.
    /// </summary>
    internal override lordaro.AVW DeriveParameters()
    {
      lordaro.AVW result = _parameterCache;
      ExcelOnlineParameterCollection commandParameters = Parameters;
      // The reordering happens only when the statement is a UBA, there is at least one parameter,
      // and the first parameter's i() passes the dN.LA check against "?".
      if( _adoStatement is lordaro.UBA && Parameters.Count > 0 && lordaro.dN.LA(Parameters[0].i(), "?", false) == true)
      {
        lordaro.USQ stmt = ((lordaro.UBA)_adoStatement).s();
        int numberOfParameters = stmt.r().Hw();
        int[] parameterIndexMappings = new int[ numberOfParameters ];
        // For each parameter position in the statement, finds the first command parameter that
        // dN.h matches with the position's h(), or records -1. For example, with three positions
        // matched to command indexes 2, -1 and 0, the new collection below holds Parameters[2]
        // then Parameters[0].
        for( int parameterIndex = 0; parameterIndex < numberOfParameters; parameterIndex++)
        {
          lordaro.AVY parameterNode = ((lordaro.Bm<lordaro.AVY>)stmt).d(parameterIndex);
          parameterIndexMappings[ parameterIndex ] = -1;
          for( int connectionIndex = 0; connectionIndex < Parameters.Count; connectionIndex++)
          {
            ExcelOnlineParameter connectionParameter = Parameters[ connectionIndex ];
            if( lordaro.dN.h(connectionParameter.i(), 1, parameterNode.h(), 0) )
            {
              parameterIndexMappings[ parameterIndex ] = connectionIndex;
              break;
            }

          }
        }

        // Built in statement order; unmatched positions are skipped, and a command parameter
        // matched by two positions is added twice.
        commandParameters = new ExcelOnlineParameterCollection();

        for (int parameterIndex = 0; parameterIndex < numberOfParameters; parameterIndex++)
        {
          if (parameterIndexMappings[ parameterIndex ] >= 0)
          {
            commandParameters.Add(Parameters[parameterIndexMappings[ parameterIndex ]]);
          }
        }
      }
      // The cache is sized to the working collection before filling.
      result.M(commandParameters.Count);
      int _index = 0;
      
      foreach (ExcelOnlineParameter param in commandParameters)
      {
        if (param.Direction == ParameterDirection.ReturnValue)
        {
          // A ReturnValue parameter gets no slot: M is called with get_Count() minus one and
          // _index is not advanced, so the next parameter takes the slot. With three parameters,
          // one of them ReturnValue, the cache is sized to 3 and then to 2.
          result.M(result.get_Count() - 1);
          continue;
        }
        // Input maps to 0, Output to 1 and InputOutput to 2; the default of 1 stays for any other
        // direction that reaches the switch.
        int _direction = 1;
        switch (param.Direction)
        {
          case ParameterDirection.Input:
            _direction = 0;
            break;
          case ParameterDirection.Output:
            _direction = 1;
            break;
          case ParameterDirection.InputOutput:
            _direction = 2;
            break;
          default:
            break;
        }
        object value = param.Value;
        if (param.Value is DateTime)
        {
          DateTime original = (DateTime)param.Value;
          if (Connection != null)
          {
            // When the connection's G.q flag is true, any non-UTC value is converted with
            // ToUniversalTime, and Unspecified is treated as local time. When the flag is false,
            // only UTC values are converted, with ToLocalTime.
            bool treatUnspecifiedValuesAs = Connection.h().G.q;
            if (treatUnspecifiedValuesAs && original.Kind != DateTimeKind.Utc)
            {
              original = original.ToUniversalTime();
            }
            else if (!treatUnspecifiedValuesAs && original.Kind == DateTimeKind.Utc)
            {
              original = original.ToLocalTime();
            }
          }
          value = new lordaro.gH(original);
        }
        else if(param.Value is TimeSpan)
        {
          if (GetUseRSBTime())
          {
            TimeSpan original = (TimeSpan)param.Value;
            // The fourth argument is the sub-second part in nanoseconds: a tick is 100 ns, so 1.5
            // s is 15,000,000 ticks, 15,000,000 % 10,000,000 gives 5,000,000, and times 100 gives
            // 500,000,000.
            value = lordaro.YY.I(original.Hours, original.Minutes, original.Seconds, (int)((original.Ticks % 10000000) * 100));
          }
          else
          {
            TimeSpan original = (TimeSpan)param.Value;
            // The TimeSpan's ticks are shifted by UIT.A to build a DateTime. The RB(2) set on this
            // value can be replaced by the DbType check further down.
            DateTime temp = new DateTime(original.Ticks + lordaro.UIT.A);
            value = new lordaro.gH(temp);
            ((lordaro.gH)value).RB(2);
          }
        }
        else if(param.Value == DBNull.Value)
        {
          // Passing "null" to a parameter with null value means the value is passed as DBNull
          value = null;
        }
        else if (param.Value is byte[])
        {
          byte[] byteVal = (byte[])param.Value;
          value = new lordaro.VSY(byteVal);
        }
        else if(param.Value is Stream)
        {
          Stream streamValue = (Stream)param.Value;
          // The explicit cast works only if the stream object is itself a VAW; otherwise it throws
          // InvalidCastException.
          value = (lordaro.VAW)streamValue;
        }

        if(value is lordaro.gH)
        {
          // The DbType decides the final RB setting for any gH value: DateTime gives 0, Date gives
          // 1 and Time gives 2. Other DbTypes keep whatever was set earlier.
          if(DbType.DateTime == param.DbType)
          {
            ((lordaro.gH)value).RB(0);
          }
          else if(DbType.Date == param.DbType)
          {
            ((lordaro.gH)value).RB(1);
          }
          else if(DbType.Time == param.DbType)
          {
            ((lordaro.gH)value).RB(2);
          }
        }
        // The type code stays 13 only when the value is null and param.h() is false. A VAW value
        // gets 1, and a DbType of Object is replaced by the type inferred from the value's runtime
        // type.
        int _type = 13;
        if(value != null)
        {
          if(value is lordaro.VAW)
          {
            _type = 1;
          }
          else
          {
            _type = (int)param.DbType == (int)DbType.Object ? (int)lordaro.Jf.N(value.GetType()) : (int)param.DbType;
          }
        }
        else if(param.h())
        {
          _type = (int)param.DbType;
        }
        // An empty slot gets a new AVV, and an existing one from an earlier run is updated field
        // by field. A VAW value also carries param.Size.
        lordaro.AVV parameter = result.r(_index);
        if(parameter == null)
        {
          if(value is lordaro.VAW)
          {
            parameter = new lordaro.AVV(param.F(), _type, _direction, (lordaro.VAW)value, param.Size);
          }
          else
          {
            parameter = new lordaro.AVV(param.F(), _type, _direction, value);
          }
          result.r(_index, parameter);
        }
        else
        {
          parameter = result.r(_index);
          parameter.W(param.F());
          parameter.r(_type);
          parameter.p(_direction);

          if(value is lordaro.VAW)
          {
            parameter.W((lordaro.VAW)value, param.Size);
          }
          else
          {
            parameter.x(value);
          }
        }
        // Every slot, new or reused, gets the connection's BJ() value before the index moves on.
        parameter.j(Connection.h().BJ());
        _index++;
      }
      return result;
    }

    #endregion Parameter Derivation

    #region HelperFunction

    object ICloneable.Clone()
    {
      // Goes through the copy constructor, so the clone has its own parameter list but no
      // statement or parser cache state.
      return new ExcelOnlineCommand(this);
    }

    protected override void Close()
    {
      bool lockTaken = false;
      try
      {
        // The lock is taken on the instance, not on SyncObject, so it does not coordinate with the
        // asynchronous pending flag.
        Monitor.Enter(this, ref lockTaken);

        if (_adoStatement != null)
        {
          try
          {
             // Any exception from cleaning up the statement is swallowed, so the fields below are
             // still cleared and base.Close still runs.
             _adoStatement.yw();
          }
          catch
          {
          }
          _adoStatement = null;
        }

        _sqlParsers = null;
        // After Close, Parameters returns null and parameter derivation can no longer run on this
        // instance.
        parameters = null;
        _parameterCache = null;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(this);
      }

      base.Close();
    }

    /// <summary>
    /// VerifyConnectionPresentAndOpen will ensure that the state of the connection object is present and open.
    /// </summary>
    private void VerifyConnectionPresentAndOpen()
    {
      if (Connection == null)
      {
        // Fails at once with I.U(240) when no connection object is set.
        throw lordaro.I.U(240);
      }

      lordaro.JS ado_connection = Connection.h();
      lordaro.UVU serviceLayer;

      // With no usable inner connection, the shared static DEFAULT_CONNECTION and its own service
      // layer are used, so a statement can be built before the real connection is open.
      if (ado_connection == null || ado_connection.s() == false)
      {
        ado_connection = DEFAULT_CONNECTION;
        serviceLayer = ado_connection.Bw();
      }
      else
      {
        serviceLayer = Connection.y();
      }

      // The statement is created if missing, rebuilt if the text changed or is null, and otherwise
      // only rebound with k when it belongs to a different inner connection.
      if (_adoStatement == null)
      {
        _adoStatement = serviceLayer.RG(ado_connection, _commandType, _commandText);
        _adoStatement.O(_commandTimeout);
      }
      else if (_commandText == null || _commandText.Equals(_adoStatement.O().j()) == false)
      {
        _adoStatement.yw();
        _adoStatement = serviceLayer.RG(ado_connection, _commandType, _commandText);
        _adoStatement.O(_commandTimeout);
      }
      else if (_adoStatement.g() != ado_connection) 
      {
          _adoStatement.k(ado_connection);
      }

      _adoStatement.e(_contextVariables);

      // The flags come from the statement and decide two steps below. With flags = 6, 6 & 2 gives
      // 2, so the connection is opened, and 6 & 4 gives 4, so Connection.i() runs. With flags = 4,
      // Initialize is used instead of Open, and i() still runs.
      int flags = _adoStatement.yJ();

      if (ado_connection.s() == false)
      {
        if ((flags & 2) > 0)
        {
          Connection.Open();
        }
        else
        {
          Connection.Initialize();
        }

        // After opening or initializing, the statement is moved from the fallback connection to
        // the real one, and HP, h and yG are called on it.
        _adoStatement.k(Connection.h());
        _adoStatement.HP(_adoStatement.O());
        _adoStatement.h(_adoStatement.M());

        _adoStatement.yG();
      }

      if ((flags & 4) > 0)
      {
        Connection.i();
      }
    }

    /// <summary>
    /// Attached only for readers run with CommandBehavior.CloseConnection; closing such a reader
    /// also cleans up the statement and closes the connection.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e)
    {
      // do cleanup
      if (_adoStatement != null)
      {
        _adoStatement.yw();
      }

      if (Connection != null)
      {
        Connection.Close();
      }
    }

    private void OnSPOutputResultFetched(object sender, EventArgs e)
    {
      // The sender must be an RH, or the cast throws InvalidCastException before the loop starts.
      lordaro.RH serverResult = (lordaro.RH)sender;
      if (parameters != null)
      {
        foreach (ExcelOnlineParameter param in parameters)
        {
          try
          {
            // Output and InputOutput values are fetched by parameter name, and a ReturnValue is
            // fetched by type alone. Input parameters keep their values.
            if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput)
            {
              param.Value = serverResult.Rw(param.F(), (int)param.DbType);
            }
            if (param.Direction == ParameterDirection.ReturnValue)
            {
              param.Value = serverResult.Bc((int)param.DbType);
            }

            // A value that comes back as a TQ is wrapped in a new reader, with U() called, so the
            // caller gets a ready reader instead of the raw result.
            if (param.Value is lordaro.TQ)
            {
              ExcelOnlineDataReader reader = new ExcelOnlineDataReader((lordaro.TQ)param.Value, param.F(), lordaro.Jf.W(CommandBehavior.Default));
              reader.U();
              param.Value = reader;
            }
          }
          catch (Exception)
          {
          }
        }
      }
    }

    private bool GetUseRSBTime()
    {
      // Without a connection, TimeSpan parameters take the DateTime-based path in
      // DeriveParameters.
      if (Connection == null)
      {
        return false;
      }

      // Reads the AAY.m setting through Rm with false as the fallback.
      return Connection.h().Rm(lordaro.AAY.m, false);
    }

    #endregion HelperFunction
	}
    
}
