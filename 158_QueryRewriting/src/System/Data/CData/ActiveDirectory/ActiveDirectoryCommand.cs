/*
 * Implements an ADO.NET command that runs text or stored-procedure commands through an internal
 * statement object and returns readers, scalars or affected-row counts. Every execution path first
 * calls VerifyConnectionPresentAndOpen, which creates or rebinds the cached statement and opens or
 * initializes the connection as the statement's flags require. Each path then calls
 * ClearQueryMetrics, and DeriveParameters converts the user's parameters just before the statement
 * executes. Output, input/output and return-value parameters are filled back from output result
 * sets by OnSPOutputResultFetched. Asynchronous Begin/End pairs share one pending-request flag
 * guarded by a lock, and Close releases the statement and drops the caches.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using QueryRewriting;

namespace System.Data.CData.ActiveDirectory
{
  /// <include file='AdoDotNetParts.xml' path='ActiveDirectoryCommand/class/*' />
  [Designer("System.Data.CData.ActiveDirectory.ActiveDirectoryCommandDesigner, System.Data.CData.ActiveDirectory.Designer, Version=26.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ActiveDirectoryCommand : CommandBase, IDbCommand, IDisposable, ICloneable
  {
    /// <summary>
    /// Defaults to None and is only stored and returned here; the copy constructor carries it over
    /// to the new command.
    /// </summary>
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;

    private ActiveDirectoryTransaction transaction = null;

    /// <summary>
    /// Close sets this to null, after which the Parameters property returns null.
    /// </summary>
    private ActiveDirectoryParameterCollection parameters = new ActiveDirectoryParameterCollection();

    /// <summary>
    /// Backing field for both Connection and the inherited DbConnection property, so setting either
    /// changes what the other returns.
    /// </summary>
    private ActiveDirectoryConnection provideractivedirectoryConnection;

    private bool _designTimeVisible = true;

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="CommandText"]/remarks' />
    private string _commandText = "";

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="CommandTimeout"]/remarks' />
    private int _commandTimeout = 0;

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="CommandType"]/remarks' />
    private int _commandType = 1;

    /// <summary>
    /// The statement that actually runs the query. It is null until Prepare or
    /// VerifyConnectionPresentAndOpen creates it, and it is recreated when CommandText no longer
    /// matches its query. It is released by Close, by OnDataReaderClosed, or after a non-query when
    /// GetStatementInfo returns null.
    /// </summary>
    private QueryCommandBase _adoStatement;

    /// <summary>
    /// Lock object guarding only _pendingAsyncRequest; Close locks on the command itself instead.
    /// </summary>
    private object SyncObject = new object();

    /// <summary>
    /// True from a Begin call until the matching End call. It is shared by the reader and non-query
    /// paths, so only one asynchronous execution of either kind may be outstanding per command.
    /// </summary>
    private bool _pendingAsyncRequest = false;

    /// <summary>
    /// Holds the delegate of the latest BeginExecuteNonQuery so that EndExecuteNonQuery can call
    /// EndInvoke on it; each Begin call overwrites it.
    /// </summary>
    private NonQueryEventHandler _nonQueryEvent;

    /// <summary>
    /// Holds the delegate of the latest BeginExecuteReader so that EndExecuteReader can complete
    /// it; each Begin call overwrites it.
    /// </summary>
    private ReaderQueryEventHandler _readerQueryEvent;

    /// <summary>
    /// Cache used by GetSqlParser, keyed by exact command text; Close sets it to null.
    /// </summary>
    private Dictionary<string, QueryDefinition> _sqlParsers = new Dictionary<string, QueryDefinition>(StringComparer.Ordinal);

    /// <summary>
    /// Reused by every DeriveParameters call; its entries are updated in place rather than rebuilt,
    /// so the same object is handed to each Execute.
    /// </summary>
    private CommandParameters _parameterCache = new CommandParameters();

    /// <summary>
    /// Keys are stored lowercased by SetContextVariable; the table is pushed to the statement
    /// through SetExtraProperties before each prepare or execution.
    /// </summary>
    private LookupTable<string, string> _contextVariables = new LookupTable<string, string>();

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="ctor"]/remarks' />
    public ActiveDirectoryCommand() : this(null, null)
    {
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="ctor.commandText"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="ctor.commandText"]/summary' />
    public ActiveDirectoryCommand(String commandText) : this(commandText, null)
    {
    }

    /// <include file='AdoDotNetParts.xml' path='ActiveDirectoryCommand/constructor[@name="ctor.cmd"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='ActiveDirectoryCommand/constructor[@name="ctor.cmd"]/summary' />
    public ActiveDirectoryCommand(ActiveDirectoryCommand cmd) : this(cmd.CommandText, cmd.Connection)
    {
      // Copies settings after the chained constructor has set text and connection. The connection
      // and transaction are shared by reference, while context variables, the cached statement and
      // the parser cache start empty in the copy.
      CommandTimeout = cmd.CommandTimeout;
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;

      // The copy receives the result of Clone for each parameter, not the source command's
      // parameter objects themselves.
      foreach (ActiveDirectoryParameter parameter in cmd.Parameters)
      {
        Parameters.Add(parameter.Clone());
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="ctor.commandText.connection"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="ctor.commandText.connection"]/summary' />
    public ActiveDirectoryCommand(String commandText, ActiveDirectoryConnection connection)
        : this(commandText, connection, null)
    {
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="ctor.commandText.connection.transaction"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="ctor.commandText.connection.transaction"]/summary' />
    public ActiveDirectoryCommand(String commandText, ActiveDirectoryConnection connection, ActiveDirectoryTransaction transaction)
    {
      // Every other constructor chains here. A null connection, text or transaction is accepted
      // and only checked when the command runs.
      this.Connection = connection;
      this.CommandText = commandText;
      this.Transaction = transaction;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="About"]/remarks' />
    [DefaultValue("CData ODBC Driver for Microsoft Active Directory 2026 - www.driver-vendor.example")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutActiveDirectoryConnectionTypeEditor), typeof(UITypeEditor))]
    public string About
    {
      // Always returns the same fixed text; the empty setter lets designers assign the property
      // without effect.
      get
      {
        string rPJFA = "CData ADO.NET Provider for Microsoft Active Directory 2026 [Build 9796]";
        return rPJFA;
      }
      set
      {
        /* Intentionally blank */
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="CommandText"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="CommandText"]/summary' />
    public override String CommandText
    {
      get
      {
        return _commandText;
      }
      set
      {
        _commandText = value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="DbConnection"]/remarks' />
    protected override DbConnection DbConnection
    {
      get
      {
        return provideractivedirectoryConnection;
      }
      set
      {
        // The cast throws InvalidCastException for a DbConnection of another provider type; null
        // passes through and clears the connection.
        provideractivedirectoryConnection = (ActiveDirectoryConnection)value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="Connection"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="Connection"]/summary' />
    public new ActiveDirectoryConnection Connection
    {
      get
      {
        return provideractivedirectoryConnection;
      }
      set
      {
        provideractivedirectoryConnection = value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="CommandTimeout"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="CommandTimeout"]/summary' />
    public override int CommandTimeout
    {
      get
      {
        return this._commandTimeout;
      }
      // An existing statement receives the new value at once through SetFetchSize; a statement
      // created later gets the stored value from Prepare or VerifyConnectionPresentAndOpen.
      set
      {
        this._commandTimeout = value;

        if (_adoStatement != null)
        {
          _adoStatement.SetFetchSize(_commandTimeout);
        }
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="CommandType"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="CommandType"]/summary' />
    public override CommandType CommandType
    {
      get
      {
        // Stored as an int. The default 1 equals CommandType.Text, and FillDeriveParameters
        // branches on 1 (Text) and 4 (StoredProcedure).
        return (CommandType)this._commandType;
      }

      set
      {
        this._commandType = (int)value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="DbParameterCollection"]/remarks' />
    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        // The inherited and the typed Parameters property return the same collection.
        return this.Parameters;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="Parameters"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="Parameters"]/summary' />
    public new ActiveDirectoryParameterCollection Parameters
    {
      get
      {
        return parameters;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="DesignTimeVisible"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="DesignTimeVisible"]/summary' />
    [DefaultValue(true)]
    [DesignOnly(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public override bool DesignTimeVisible
    {
      get
      {
        return this._designTimeVisible;
      }
      set
      {
        this._designTimeVisible = value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="DbTransaction"]/remarks' />
    protected override DbTransaction DbTransaction
    {
      get
      {
        return this.Transaction;
      }
      set
      {
        // Same cast rule as DbConnection: a transaction of another type throws, and null clears
        // it.
        this.Transaction = (ActiveDirectoryTransaction)value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="Transaction"]/remarks' />
    public new ActiveDirectoryTransaction Transaction
    {
      get
      {
        return transaction;
      }
      set
      {
        transaction = value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/property[@name="UpdatedRowSource"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/property[@name="UpdatedRowSource"]/summary' />
    public override UpdateRowSource UpdatedRowSource
    {
      get
      {
        return this.updatedRowSource;
      }
      set
      {
        this.updatedRowSource = value;
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="Cancel"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="Cancel"]/summary' />
    public override void Cancel()
    {
      // Does nothing before the first execution or Prepare, because no statement exists yet.
      if (_adoStatement != null)
      {
        _adoStatement.Cancel();
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="CreateDbParameter"]/remarks' />
    protected override DbParameter CreateDbParameter()
    {
      // The new parameter is not added to Parameters; the caller must add it.
      DbParameter parameter = new ActiveDirectoryParameter();
      return parameter;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="CreateParameter"]/remarks' />
    public new ActiveDirectoryParameter CreateParameter()
    {
      return new ActiveDirectoryParameter();
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteNonQuery"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteNonQuery"]/summary' />
    public override int ExecuteNonQuery()
    {
      // Runs synchronously with CommandBehavior.Default through the same private method that the
      // asynchronous path invokes.
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteScalar"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteScalar"]/summary' />
    public override Object ExecuteScalar()
    {
      // These two calls are repeated inside ExecuteDataReader; running them here first means a
      // missing connection fails before any reader is requested.
      VerifyConnectionPresentAndOpen();

      ClearQueryMetrics();

      // SingleRow is passed so the statement's row limit is derived from that behavior rather than
      // from Default.
      DbDataReader reader = ExecuteReader(CommandBehavior.SingleRow);
      using (reader)
      {
        // Only column 0 of the first row is returned. With no rows the result is null, not DBNull,
        // and the using block disposes the reader either way.
        if (reader.Read())
        {
          return reader.GetValue(0);
        }
      }
      return null;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteNonQuery"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteNonQuery"]/summary' />
    public IAsyncResult BeginExecuteNonQuery()
    {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteNonQuery"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteNonQuery"]/summary' />
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, Object state)
    {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="EndExecuteNonQuery"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="EndExecuteNonQuery"]/summary' />
    public new int EndExecuteNonQuery(IAsyncResult asyncResult)
    {
      // The flag is cleared before EndInvoke, so it is already reset even when EndInvoke rethrows
      // an exception raised by the execution.
      lock (SyncObject)
      {
        _pendingAsyncRequest = false;
      }
      // Requires a prior BeginExecuteNonQuery; without one, _nonQueryEvent is null and this line
      // throws NullReferenceException.
      return _nonQueryEvent.EndInvoke(asyncResult);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="SetContextVariable"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="SetContextVariable"]/summary' />
    public void SetContextVariable(String variableName, String variableValue)
    {
      // Keys are lowercased with the current culture, so names differing only in case share one
      // entry and a later call overwrites the earlier value; a null name throws.
      _contextVariables[variableName.ToLower()] = variableValue;
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      // Entry point used by the inherited ExecuteReader overloads; all reader execution goes
      // through ExecuteDataReader.
      return ExecuteDataReader(behavior);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteDataReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteDataReader"]/summary' />
    private ActiveDirectoryDataReader ExecuteDataReader(CommandBehavior behavior)
    {
      // The readiness and metric steps run before the try block, so their exceptions escape
      // without being wrapped.
      VerifyConnectionPresentAndOpen();

      ClearQueryMetrics();

      ActiveDirectoryDataReader dataReader = null;
      // The reader-closed handler is attached only when CommandBehavior.CloseConnection is set.
      // Otherwise the handler is null and the later += adds nothing, so closing the reader leaves
      // the statement and connection open.
      EventHandler selectorForReaderClosed = (behavior & CommandBehavior.CloseConnection) != 0 ? OnDataReaderClosed : null;
      try
      {
        // SetRowLimit receives the behavior flags as converted by DataTypeConverter.v, and the
        // reader below is given the same converted value.
        _adoStatement.SetRowLimit(DataTypeConverter.v(behavior));

        string SchemaName;
        // When the statement has no object name, the reader is named with DefaultValues.a instead.
        if (_adoStatement.GetObjectName() == null)
        {
          SchemaName = DefaultValues.a;
        }
        else
        {
          SchemaName = _adoStatement.GetObjectName().v();
        }
        // DeriveParameters converts the current Parameters right before execution, so values
        // changed since Prepare are picked up.
        DataReaderWrapper _adoResultSet = _adoStatement.Execute(DeriveParameters());
        {
          dataReader = new ActiveDirectoryDataReader(_adoResultSet,SchemaName,DataTypeConverter.v(behavior));
          // If IsCancelRequested is true once Execute has returned, the reader gets k(1) before
          // any other setup.
          if (_adoStatement.IsCancelRequested())
          {
            dataReader.k(1);
          }
          // Registers OnSPOutputResultFetched through E; the non-query path calls this same
          // handler directly for output result sets.
          dataReader.E(new EventHandler(OnSPOutputResultFetched));
          dataReader.Closed += selectorForReaderClosed;
          dataReader.o(Connection.D().GetEngineSettings());
          dataReader.G();
        }
        return dataReader;
      }catch (Exception e) {
        // Exceptions whose InnerException is a DbException are rethrown unchanged. All others are
        // wrapped, with their full ToString text as the message and the original as the inner
        // exception.
        if (e.InnerException is DbException) {
          throw;
        }
        throw ExceptionFactory2.CreateActiveDirectoryExceptionWithInner(e.ToString(), e);
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteNonQuery"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteNonQuery"]/summary' />
    private int ExecuteNonQuery(CommandBehavior behavior)
    {
      // As in ExecuteDataReader, these run outside the try, so their exceptions escape unwrapped
      // and the finally block below does not run for them.
      VerifyConnectionPresentAndOpen();

      ClearQueryMetrics();

      DataReaderWrapper _adoResultSet = null;

      try
      {
        _adoStatement.SetRowLimit(DataTypeConverter.v(behavior));
        _adoResultSet = _adoStatement.Execute(DeriveParameters());
        if(_adoResultSet != null)
        {
          // The affected-row count is read before any output results are processed, and it is the
          // value returned.
          int rowsAffected = _adoResultSet.pU();
          if (_adoResultSet is MultiResultSet)
          {
            MultiResultSet resultSet = (MultiResultSet)_adoResultSet;
            // Walks every result of a multi-result set. OnSPOutputResultFetched runs for each
            // result where pn() is true, and pp() decides whether the loop continues. Example:
            // with three results where only the third passes pn(), the output parameters are
            // filled once, from the third.
            do
            {
              if (resultSet.pn())
              {
                OnSPOutputResultFetched(resultSet, new EventArgs());
              }
            } while(resultSet.pp());
          }
          else if(_adoResultSet is OutputResultSet)
          {
            // A single output result set fills the output parameters directly.
            OnSPOutputResultFetched(_adoResultSet, new EventArgs());
          }
          return rowsAffected;
        }
        // A null result from Execute counts as zero affected rows.
        return 0;
      }catch (Exception e) {
        if (e.InnerException is DbException) {
          throw;
        }
        throw ExceptionFactory2.CreateActiveDirectoryExceptionWithInner(e.ToString(), e);
      }finally {
          // Runs on success and on failure. pK() is called on any result set, and the statement is
          // released only when GetStatementInfo returns null; otherwise the command keeps it.
          if(_adoResultSet != null)
          {
            _adoResultSet.pK();
          }
          if(_adoStatement.GetStatementInfo() == null)
          {
            _adoStatement.Release();
          }
     }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteNonQuery"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteNonQuery"]/summary' />
    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, Object state)
    {
      lock (SyncObject)
      {
        // Check and set happen inside one lock, so two threads calling Begin together cannot both
        // pass; the second gets the pending-operation exception.
        if (_pendingAsyncRequest)
        {
          throw ExceptionFactory2.CreateActiveDirectoryException(MessageFormatter.Op("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[1] { "" }));
        }
        _pendingAsyncRequest = true;
      }
      // The delegate is stored so EndExecuteNonQuery can complete this call. It wraps the private
      // ExecuteNonQuery(CommandBehavior), which does the same work as the synchronous path.
      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteReader"]/summary' />
    public new ActiveDirectoryDataReader ExecuteReader()
    {
      // A reader from an earlier call that is still open is closed first, so these overloads leave
      // at most one open reader per command.
      if (h != null && !h.IsClosed)
      {
        h.Close();
      }

      // The new reader is kept in h so that the next ExecuteReader call can close it.
      h = base.ExecuteReader();
      return (ActiveDirectoryDataReader)h;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteReaderBehavior"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ExecuteReaderBehavior"]/summary' />
    public new ActiveDirectoryDataReader ExecuteReader(CommandBehavior behavior)
    {
      if (h != null && !h.IsClosed)
      {
        h.Close();
      }

      h = base.ExecuteReader(behavior);
      return (ActiveDirectoryDataReader)h;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/summary' />
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior)
    {
      return BeginExecuteReader(null, null, behavior);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/summary' />
    public IAsyncResult BeginExecuteReader()
    {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/summary' />
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state)
    {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BeginExecuteReader"]/summary' />
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, Object state, CommandBehavior behavior)
    {
      lock (SyncObject)
      {
        // Uses the same flag as BeginExecuteNonQuery, so a pending non-query also blocks this
        // call.
        if (_pendingAsyncRequest)
        {
          throw ExceptionFactory2.CreateActiveDirectoryException(MessageFormatter.Op("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[1] { "" }));
        }
        _pendingAsyncRequest = true;
      }
      // Bound to the public ExecuteReader(CommandBehavior), so the asynchronous path also closes
      // any previous open reader.
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="EndExecuteReader"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="EndExecuteReader"]/summary' />
    public new ActiveDirectoryDataReader EndExecuteReader(IAsyncResult asyncResult)
    {
      lock (SyncObject)
      {
        // As in EndExecuteNonQuery, the flag is reset before waiting. If no Begin call came first,
        // _readerQueryEvent is null and EndInvoke throws.
        _pendingAsyncRequest = false;
      }
      return _readerQueryEvent.EndInvoke(asyncResult);
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="Prepare"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="Prepare"]/summary' />
    public override void Prepare()
    {
      // Without an open connection Prepare returns silently and leaves any statement untouched;
      // FillDeriveParameters then finds no statement to read parameters from.
      if(Connection == null || Connection.State != ConnectionState.Open)
      {
            return;
      }
      if (_adoStatement == null)
      {
        // On first use, the connection builds the statement from the current command type and
        // text, and the stored timeout is applied.
        _adoStatement = provideractivedirectoryConnection.m(_commandType, _commandText);
        _adoStatement.SetFetchSize(_commandTimeout);
      }
      else if (_commandText != null && !_commandText.Equals(_adoStatement.GetQuery().F()))
      {
        // The text has changed since the statement was built, so the old statement is released
        // before a new one replaces it. A null CommandText never triggers this, so the old
        // statement is kept in that case.
        _adoStatement.Release();
        _adoStatement = provideractivedirectoryConnection.m(_commandType, _commandText);
        _adoStatement.SetFetchSize(_commandTimeout);
      }

      // Context variables are reapplied on every Prepare, so values set since the last call reach
      // the statement.
      _adoStatement.SetExtraProperties(_contextVariables);

      _adoStatement.Prepare();
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="BuildParameters"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="BuildParameters"]/summary' />
    public void BuildParameters()
    {
      /* Intentionally blank */
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="GetWarnings"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="GetWarnings"]/summary' />
    public List<ConnectionWarning> GetWarnings()
    {
      // Starts at GetMetadataStoreLazy and moves to whatever KJ() returns until null, collecting
      // from each WarningSource and skipping null lists. Connection must be set, since
      // Connection.D() is called without a null check.
      List<ConnectionWarning> result = new List<ConnectionWarning>();

      DataConnection activedirectoryContext = Connection.D();

      if (activedirectoryContext != null)
      {
        IDataSource DiagnosticsQueue = activedirectoryContext.GetMetadataStoreLazy();
        while (DiagnosticsQueue != null)
        {
          if (DiagnosticsQueue is WarningSource)
          {
            List<ConnectionWarning> qms = ((WarningSource)DiagnosticsQueue).r();
            if (qms != null)
            {
              result.AddRange(qms);
            }
          }
          DiagnosticsQueue = DiagnosticsQueue.KJ();
        }
      }

      return result;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="ClearWarnings"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="ClearWarnings"]/summary' />
    public void ClearWarnings()
    {
      // Same walk as GetWarnings, calling f() on each WarningSource instead of collecting from it.
      DataConnection activedirectoryContext = Connection.D();

      if (activedirectoryContext != null)
      {
        IDataSource DiagnosticsQueue = activedirectoryContext.GetMetadataStoreLazy();
        while (DiagnosticsQueue != null)
        {
          if (DiagnosticsQueue is WarningSource)
          {
            ((WarningSource)DiagnosticsQueue).f();
          }
          DiagnosticsQueue = DiagnosticsQueue.KJ();
        }
      }
    }

    internal override QueryDefinition GetSqlParser(string commandText)
    {
      // A null commandText throws ArgumentNullException at TryGetValue, because Dictionary rejects
      // null keys.
      string key = commandText;

      QueryDefinition value;
      // Parsed definitions are cached per command text, compared ordinally, so repeated runs of
      // the same text are parsed only once.
      if (_sqlParsers.TryGetValue(key, out value))
      {
        return value;
      }
      else
      {
        // Add throws on a duplicate key, which the TryGetValue check above rules out for calls on
        // a single thread.
        _sqlParsers.Add(key, QueryDefinition.i(commandText));
        return _sqlParsers[key];
      }
    }

    internal override QueryCommandBase GetCDataStatement()
    {
      return _adoStatement;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="GetContextVariables"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="GetContextVariables"]/summary' />
    internal override Hashtable GetContextVariables()
    {
      return _contextVariables;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="FillDeriveParameters"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="FillDeriveParameters"]/summary' />
    internal void FillDeriveParameters()
    {
      // The empty-text check sits outside the try block, so its exception is thrown as is rather
      // than passed through WrapException.
      string Qsk = CommandText;
      if (string.IsNullOrEmpty(Qsk))
      {
        throw ExceptionFactory2.CreateActiveDirectoryException(MessageFormatter.Op("{0} property has not been initialized", new object[1] { "CommandText" }));
      }

      try
      {
        // 4 is CommandType.StoredProcedure: parameters are rebuilt from the provider's parameter
        // schema for the named procedure.
        if (_commandType == 4)
        {
          // Existing parameters and their values are discarded.
          parameters.Clear();

          string objectName;
          string objectQualifier;
          string objectOwner;
          // The command text is parsed into name parts, which become the three schema restrictions
          // in the order name, qualifier, owner.
          MappingSpec sqlName = QueryParser.Kj(new CommandTextSource(Qsk), null);

          objectName = sqlName.j();
          objectQualifier = sqlName.L();
          objectOwner = sqlName.M();

          DataTable paramsSchemaTable = Connection.GetSchema(SchemaCollectionNames.F, new string[3] { objectName, objectQualifier, objectOwner });
          foreach (DataRow row in paramsSchemaTable.Rows)
          {
            string pName = row["PARAMETER_NAME"] as string;
            DbType pDbType = DataTypeConverter.N(row["PROVIDER_TYPE"] as Type);
            ActiveDirectoryParameter p = new ActiveDirectoryParameter(pName, pDbType);

            // Mode text is compared case-insensitively. OUT gives Output, INOUT gives InputOutput,
            // and anything else, including IN or a missing value, stays Input. Example: a row with
            // mode 'inout' yields InputOutput.
            string modeStr = row["PARAMETER_MODE"] as string;
            ParameterDirection pDirection = ParameterDirection.Input;

            if (modeStr != null)
            {
              StringComparison ic = StringComparison.InvariantCultureIgnoreCase;
              if (modeStr.Equals("OUT", ic))
              {
                pDirection = ParameterDirection.Output;
              }
              else if (modeStr.Equals("INOUT", ic))
              {
                pDirection = ParameterDirection.InputOutput;
              }
            }
            p.Direction = pDirection;

            parameters.Add(p);
          }
        }
        else if (_commandType == 1)
        {
          // 1 is CommandType.Text, where Prepare parses the query so its parameters can be
          // collected. Other command types leave Parameters untouched.
          this.Prepare();
          // Cleared after Prepare, so even when Prepare returns early for a closed connection the
          // collection ends up empty.
          parameters.Clear();

          // Guarded because Prepare returns without creating a statement when the connection is
          // not open.
          if (_adoStatement != null && _adoStatement.GetQuery() != null && _adoStatement.GetQuery().j() != null)
          {
            DbObject CapMonStat = _adoStatement.GetQuery().j();
            List<DbParameter2> CapMonStatResultsChild = new List<DbParameter2>();
            SqlHelpers.CollectParameters(CapMonStat, CapMonStatResultsChild);

            foreach (DbParameter2 ResultRow in CapMonStatResultsChild)
            {
              // A name already in the collection is skipped, so a parameter that occurs twice in
              // the query is added only once.
              if (!parameters.Contains(ResultRow.N()))
              {
                ActiveDirectoryParameter p = new ActiveDirectoryParameter(ResultRow.N(), ResultRow.L(), DataTypeConverter.NK(ResultRow.B()));
                parameters.Add(p);
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any failure inside the try, including one from the schema query or Prepare, leaves
        // through WrapException.
        throw ExceptionFactory2.WrapException(e);
      }
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="DeriveParameters"]/remarks' />
    /// <includesummary file='AdoDotNetParts.xml' path='connection/method[@name="DeriveParameters"]/summary' />
    internal override CommandParameters DeriveParameters()
    {
      /* Order of events here is:
       *
       * 1) Convert user-provided parameters into provider parameters.
       * 2) If query uses "?", sort parameters in order of appearance in query.
       * 3) Validate parameters are correct.
       */

      #region Step 1: Convert User Parameters -> Provider Parameters

      CommandParameters result = _parameterCache;

      #endregion
      #region Step 2: Sort parameters in order of appearance in query
        // pc starts as the user's collection and is replaced only for positional stored-procedure
        // calls.
        ActiveDirectoryParameterCollection pc = Parameters;

        // Do this if positional parameter query.
        if(_adoStatement is StoredProcedureQuery && Parameters.Count > 0 && StringUtil.aD(Parameters[0].GetParameterName(), "?", false))
        {
          // Positional case: applies when the statement is a StoredProcedureQuery and the first
          // parameter's name passes the StringUtil.aD check against "?". Each parsed argument i is
          // matched to the first user parameter j that StringUtil.t accepts, and
          // paramIdentifier[i] keeps j, or -1 when none matches.
          ParameterList parserResults = ((StoredProcedureQuery)_adoStatement).GetAllColumns();
          // paramCount comes from the parsed call, not from Parameters.Count, so the two may
          // differ.
          int paramCount = parserResults.q().lK();
          int[] paramIdentifier = new int[paramCount];

          for (int i = 0; i < paramCount; ++i)
          {
            ParameterInfo2 parameterValueControl = ((IndexedProcedureArguments<ParameterInfo2>)parserResults).o(i);
            paramIdentifier[i] = -1;
            for (int j = 0; j < Parameters.Count; ++j)
            {
              if (StringUtil.t(Parameters[j].GetParameterName(), 1, parameterValueControl.j(), 0))
              {
                paramIdentifier[i] = j;
                break;
              }
            }
          }

          // The rebuilt collection follows argument order. Unmatched arguments are dropped, and so
          // are user parameters that match no argument. Example: arguments A, B, C with user
          // parameters [C, A] give paramIdentifier [1, -1, 0] and pc = [A, C].
          pc = new ActiveDirectoryParameterCollection();
          for (int i = 0; i < paramCount;++i )
          {
            if (paramIdentifier[i] >= 0)
              pc.Add(Parameters[paramIdentifier[i]]);
          }
        }
      #endregion
      #region Step 3: Validate that parameters are still all associated
      // Each ReturnValue parameter passes Count minus one to N and is skipped without advancing
      // count, so it takes no slot among the converted entries.
      result.N(pc.Count);
      int count = 0;
      foreach (ActiveDirectoryParameter parameter in pc)
      {
        if (parameter.Direction == ParameterDirection.ReturnValue)
        {
          result.N(result.Count - 1);
          continue;
        }

        // Direction codes passed to DbParameter2 are Input 0, Output 1 and InputOutput 2.
        // ReturnValue never reaches this point, and any other value keeps the initial 1.
        int paramDir = 1;
        switch (parameter.Direction)
        {
          case ParameterDirection.Input:
            paramDir = 0;
            break;
          case ParameterDirection.Output:
            paramDir = 1;
            break;
          case ParameterDirection.InputOutput:
            paramDir = 2;
            break;
        }

        object value = parameter.Value;
        // Only a CLR null is rejected for Input and InputOutput; DBNull.Value passes this check
        // and becomes null further down. Example: an Input parameter '@id' with Value null throws
        // an error naming '@id'.
        if (value == null && (paramDir == 0 || paramDir == 2))
        {
          throw ExceptionFactory2.CreateDbException(ExceptionFactory2.Format("The parameterized query expects the parameter '{0}', which was not supplied.", new object[1] { parameter.ParameterName }));
        }

        if (parameter.Value is DateTime)
        {
          DateTime dt = (DateTime)parameter.Value;
          // Adjust datetime to take into account time zone.
          bool timeZone;
          // When the connection setting U is true, any value not marked Utc, including
          // Unspecified, is converted with ToUniversalTime, which treats it as local; when U is
          // false, Utc values are converted to local. Example: with U true, Local 10:00 on a
          // machine at UTC+2 becomes 08:00 Utc. Without a connection the value is left as is.
          if (Connection != null)
          {
            timeZone = Connection.D().ConnectionSettingsValues.U;
            if (timeZone && !(dt.Kind == DateTimeKind.Utc))
            {
              dt = dt.ToUniversalTime();
            }
            else if (!timeZone && dt.Kind == DateTimeKind.Utc)
            {
              dt = dt.ToLocalTime();
            }
          }
          // Determine the format in which the DateTime is derived from.
          value = new DateTimeParameterValue(dt);
        }
        else if (parameter.Value is TimeSpan)
        {
         // When GetUseRSBTime is true, hours, minutes, seconds and the sub-second part are passed
         // separately. Ticks are 100 ns, so multiplying the remainder by 100 gives nanoseconds.
         // Example: 01:02:03.25 leaves 2,500,000 ticks, giving 250,000,000. Days are not passed,
         // so 1.01:00:00 yields hour 1.
         if(GetUseRSBTime())
         {
            TimeSpan timespan = (TimeSpan)parameter.Value;
            value = TimeValue.t(timespan.Hours, timespan.Minutes, timespan.Seconds, (int)(timespan.Ticks % TimeSpan.TicksPerSecond) * 100);
         }
         else
         {
            TimeSpan time = (TimeSpan)parameter.Value;
            // Otherwise the TimeSpan's ticks are added to DefaultValues2.n to form a DateTime, and
            // the value gets Nc(2), the same call the DbType.Time branch below makes.
            DateTime timeasDate = new DateTime(time.Ticks + DefaultValues2.n);
            value = new DateTimeParameterValue(timeasDate);
            ((DateTimeParameterValue)value).Nc(2);
         }
        }
        else if (parameter.Value == DBNull.Value)
        {
          // DBNull becomes null only here, after the null check above, so an Input parameter can
          // carry a database null this way.
          value = null;
        }
        else if (parameter.Value is byte[])
        {
          byte[] bytes = (byte[])parameter.Value;
          value = new BinaryValue(bytes);
        }
        else if (parameter.Value is Stream)
        {
          Stream fieldStream = (Stream)parameter.Value;
          // Streams are cast to StreamWrapper; such values later get type 1 and are passed
          // together with parameter.Size.
          value = (StreamWrapper)fieldStream;
        }

        if (value is DateTimeParameterValue)
        {
          // The declared DbType decides the Nc call: DateTime 0, Date 1, Time 2; other DbTypes
          // keep any earlier mark. So a TimeSpan sent through the date path but declared
          // DbType.DateTime ends up with 0.
          if (DbType.DateTime == parameter.DbType)
          {
            ((DateTimeParameterValue)value).Nc(0);
          }
          else if (DbType.Date == parameter.DbType)
          {
            ((DateTimeParameterValue)value).Nc(1);
          }
          else if (DbType.Time == parameter.DbType)
          {
            ((DateTimeParameterValue)value).Nc(2);
          }
        }

        // Null values keep 13 unless the parameter's type was set explicitly. Streams get 1. Other
        // values use the DbType, or, for DbType.Object, the type DataTypeConverter.N gives for the
        // value's runtime type.
        int type = 13;
        if (value != null)
        {
          if (value is StreamWrapper)
          {
            type = 1;
          }
          else
          {
            type = (int)(parameter.DbType == DbType.Object ? DataTypeConverter.N(value.GetType()) : parameter.DbType);
          }
        }
        else if (parameter.IsTypeExplicit())
        {
          type = (int)parameter.DbType;
        }

        // Entries in the cached result are reused by position. On the first run a new DbParameter2
        // is built and stored; on later runs the existing entry has its name, type, direction and
        // value overwritten.
        DbParameter2 parameterValueControl = ((ColumnCollection<DbParameter2>)result).N(count);
        if (parameterValueControl == null)
        {
          if (value is StreamWrapper)
          {
            parameterValueControl = new DbParameter2(parameter.GetNameWithoutPrefix(), type, paramDir, (StreamWrapper)value, parameter.Size);
          }
          else
          {
            parameterValueControl = new DbParameter2(parameter.GetNameWithoutPrefix(), type, paramDir, value);
          }
          result.N(count, parameterValueControl);
        }
        else
        {
          parameterValueControl = ((ColumnCollection<DbParameter2>)result).N(count);
          parameterValueControl.h(parameter.GetNameWithoutPrefix());
          parameterValueControl.B(type);
          parameterValueControl.t(paramDir);
          if (value is StreamWrapper)
          {
            parameterValueControl.h((StreamWrapper)value, parameter.Size);
          }
          else
          {
            parameterValueControl.P(value);
          }
        }
        // Each entry is passed Connection.D().UQ() through G; Connection must be non-null here,
        // although the DateTime branch above allows it to be null.
        parameterValueControl.G(Connection.D().UQ());
        ++count;
      }
      #endregion
      return result;
    }

    Object ICloneable.Clone()
    {
      // Goes through the copy constructor, so the clone gets cloned parameters and shares the
      // connection and transaction.
      Object o = new ActiveDirectoryCommand(this);
      return o;
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="Close"]/remarks' />
    protected override void Close()
    {
      // Releases under a lock on the command; a failure while releasing is ignored, so the fields
      // below are still cleared and base.Close still runs.
      lock (this)
      {
        if (_adoStatement != null)
        {
          try
          {
            _adoStatement.Release();
          }
          catch
          {
            /* Ignore and move on */
          }
          _adoStatement = null;
        }

        // After this, parser lookups and parameter access no longer work, and Parameters returns
        // null.
        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }

      base.Close();
    }

    /// <include file='AdoDotNetParts.xml' path='connection/method[@name="VerifyConnectionPresentAndOpen"]/remarks' />
    private void VerifyConnectionPresentAndOpen()
    {
      // Fails early when no connection is assigned; every execution path calls this method first.
      if (Connection == null)
      {
        throw ExceptionFactory2.CreateActiveDirectoryException("You must specify a connection object before executing the command.");
      }

      IQueryBuilder engine;
      DataConnection CommandContext = Connection.D();
      // DriverConfigOnly can only be true when a context exists, so the later CommandContext.t()
      // calls never reach a null context.
      bool DriverConfigOnly = CommandContext != null && CommandContext.GetBoolSetting("DriverConfigOnly", false);

      // When the connection's context is missing or fails t(), the shared DEFAULT_CONNECTION and
      // its engine build the statement; otherwise the connection's own engine is used. With
      // DriverConfigOnly set, the connection's engine is always used.
      if (!DriverConfigOnly && (CommandContext == null || !CommandContext.t()))
      {
        CommandContext = DEFAULT_CONNECTION;
        engine = CommandContext.Uy();
      }
      else
      {
        engine = Connection.b();
      }

      // Same create-or-recreate rule as Prepare, plus a third case: an unchanged statement bound
      // to a different context is rebound to the current one.
      if (_adoStatement == null)
      {
        _adoStatement = engine.CreateStatement(CommandContext, _commandType, _commandText);
        _adoStatement.SetFetchSize(_commandTimeout);
      }
      else if (_commandText != null && !_commandText.Equals(_adoStatement.GetQuery().F()))
      {
        _adoStatement.Release();
        _adoStatement = engine.CreateStatement(CommandContext, _commandType, _commandText);
        _adoStatement.SetFetchSize(_commandTimeout);
      }
      else if (_adoStatement.GetConnection() != CommandContext)
      {
        _adoStatement.SetConnection(CommandContext);
      }

      _adoStatement.SetExtraProperties(_contextVariables);

      // Bits of the GetRetryLimit value decide the steps below: bit 2 selects Open over
      // Initialize, and bit 4 adds ValidateLicense. Example: 6 opens and validates; 4 initializes
      // and validates; 0 only initializes, and only when the context still fails t().
      int flags = _adoStatement.GetRetryLimit();

      // Runs when the context in use still fails t(). After opening or initializing, the statement
      // is moved to the connection's context, and its query and timeout are set again before
      // CaptureTarget.
      if(DriverConfigOnly == false && !CommandContext.t())
      {
        if ((flags & 2) > 0)
        {
          Connection.Open();
        }
        else
        {
          Connection.Initialize();
        }

        _adoStatement.SetConnection(Connection.D());
        _adoStatement.SetQuery(_adoStatement.GetQuery());
        _adoStatement.SetTimeout(_adoStatement.GetTimeout());
        _adoStatement.CaptureTarget();
      }

      // Checked whichever context was used above.
      if ((flags & 4) > 0)
      {
        Connection.ValidateLicense();
      }
    }

    /// <summary>
    /// Attached only for CommandBehavior.CloseConnection: when the reader closes, it releases the
    /// statement and closes the connection.
    /// </summary>
    private void OnDataReaderClosed(Object sender, EventArgs e)
    {
      if (_adoStatement != null)
      {
        _adoStatement.Release();
      }
      if (Connection != null)
      {
        Connection.Close();
      }
    }

    /// <summary>
    /// Signatures for the asynchronous Begin/End pairs, which run through delegate BeginInvoke and
    /// EndInvoke.
    /// </summary>
    private delegate int NonQueryEventHandler(CommandBehavior behavior);
    private delegate ActiveDirectoryDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    /// <summary>
    /// One instance shared by all commands; VerifyConnectionPresentAndOpen uses it when a
    /// connection's own context cannot be used yet.
    /// </summary>
    private static DefaultConnectionContext DEFAULT_CONNECTION = new DefaultConnectionContext(DriverConfig.EditionName);

    private void OnSPOutputResultFetched(object sender, EventArgs e) {
        // Sender must be an OutputResultSet, or this cast throws outside the try block. Output and
        // InputOutput parameters are read by their name without prefix, and ReturnValue by type
        // only.
        OutputResultSet _adoResultSet = (OutputResultSet) sender;
        if(parameters != null)
        {
          foreach (ActiveDirectoryParameter parameter in parameters)
          {
            // Errors are swallowed per parameter, so a failing read leaves that parameter's old
            // Value while the rest are still filled.
            try
            {
              if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
              {
                parameter.Value = _adoResultSet.dR(parameter.GetNameWithoutPrefix(), (int)parameter.DbType);
              }
              if (parameter.Direction == ParameterDirection.ReturnValue)
              {
                parameter.Value = _adoResultSet.ly((int)parameter.DbType);
              }
              // A value that is itself a result set is wrapped in a reader named after the
              // parameter; this check runs for every parameter, whatever its direction.
              if(parameter.Value is DataReaderWrapper) {
                ActiveDirectoryDataReader TableResult = new ActiveDirectoryDataReader((DataReaderWrapper)parameter.Value, parameter.GetNameWithoutPrefix(), DataTypeConverter.v(CommandBehavior.Default));
                TableResult.G();
                parameter.Value = TableResult;
              }
            }
            catch(Exception)
            {
              /* Suppress any kind of exception here */
            }
          }
        }
     }

    /// <summary>
    /// Returns a flag to represent the UseRSB Time flag from the connection
    /// </summary>
    bool GetUseRSBTime()
    {
       if (Connection == null)
       {
          return false;
       }
#pragma warning disable 612, 618
       return Connection.D().GetBoolProperty(ConnectionFlag.b, false);
#pragma warning restore 612, 618
    }

    void ClearQueryMetrics()
    {
       // Dereferences _adoStatement, so it must run after VerifyConnectionPresentAndOpen, as every
       // caller here does. When DefaultValues2.z is false for M() of the statement's object name,
       // or for null when there is none, x() is called on the connection's flags.
       MappingSpec queryTarget = _adoStatement.GetObjectName();
       string driverSchemaName = queryTarget != null ? queryTarget.M() : null;

       if(!DefaultValues2.z(driverSchemaName))
       {
          this.Connection.D().GetFlags().x();
       }
    }
  }
}
