using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Permissions;
using rxo220u;

namespace System.Data.CData.Excel {
  /// <include file='GeneratedDocumentation.xml' path='docs/class[@name="ExcelCommand"]/overview/*'/>
  [System.ComponentModel.Designer("System.Data.CData.Excel.ExcelCommandDesigner, System.Data.CData.Excel.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ExcelCommand :
    Jl ,IDbCommand ,IDisposable ,ICloneable {
  #region Constructors
    /// <include file='GeneratedDocumentation.xml' path='docs/class[@name="ExcelCommand"]/constructor/*'/>
    public ExcelCommand()
      :this(null, (ExcelConnection)null) { // begin method ExcelCommand()
    } // end method ExcelCommand()

    /// <include file='GeneratedDocumentation.xml' path='docs/class[@name="ExcelCommand"]/constructor0/*'/>
    public ExcelCommand(String commandText)
      :this(commandText, (ExcelConnection)null) { // begin method ExcelCommand(String)
    } // end method ExcelCommand(String)

    /// <include file='GeneratedDocumentation.xml' path='docs/class[@name="ExcelCommand"]/constructor1/*'/>
    public ExcelCommand(ExcelCommand cmd)
      :this(cmd.CommandText, cmd.Connection) { // begin method ExcelCommand(ExcelCommand)
      // The copy shares the connection and transaction with the source but gets cloned parameters.
      // Changing a parameter on one command leaves the other unchanged.
      CommandTimeout = cmd.CommandTimeout; 
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;
      foreach(ExcelParameter parameter in cmd.Parameters) {
        this.Parameters.Add(((ICloneable)parameter).Clone());
      }
    } // end method ExcelCommand(ExcelCommand)
    #endregion

    #region Fields
    /// <include file='GeneratedDocumentation.xml' path='docs/field[@name="UpdatedRowSource"]/*'/>
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private ExcelTransaction transaction = null;
    private ExcelParameterCollection parameters = new ExcelParameterCollection();
    
    private bool _designTimeVisible = true;

    private int _commandType = (int) CommandType.Text;
    private object SyncObject = new object();
    private bool _pendingAsyncRequest = false;

    /// <summary>
    /// The cache of the parameter objects, encapsulates the logic for managing and updating parameter values.
    /// </summary>
    private JGp _parameterCache = new JGp();

    private eV _adoStatement;
    private Dictionary<String, JMV> _sqlParsers;
    #endregion

    #region Constructors
    /// <include file='GeneratedDocumentation.xml' path='docs/class[@name="ExcelCommand"]/constructor2/*'/>
    public ExcelCommand(String commandText, ExcelConnection connection)
      :this(commandText, connection, (ExcelTransaction)null) { // begin method ExcelCommand(String, Connection)
    } // end method ExcelCommand(String, Connection)

    /// <include file='GeneratedDocumentation.xml' path='docs/constructor[@name="ExcelCommand.ExcelCommand"]/*'/>
    public ExcelCommand(String commandText, ExcelConnection connection, ExcelTransaction transaction) {
      // Parser keys compare ordinally, so command texts that differ only in letter case get their
      // own cached parser.
      _sqlParsers = new Dictionary<String, JMV>(StringComparer.Ordinal);
      Connection = connection;
      CommandText = commandText;
      Transaction = transaction;
    } // end method ExcelCommand(String, Connection, Transaction)
    #endregion

    #region Properties
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for Microsoft Excel 2022 - www.vendor.example")]
    [Editor(typeof(AboutExcelConnectionTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public String About {
      get {
        return "CData ADO.NET Provider for Microsoft Excel 2022 [Build 8322]";
      }
      set {
      }
    }
    #endregion


    #region IDbCommand Properties
    private String _commandText = "";
    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.CommandText"]/*'/>
    public override String CommandText {
      get { // begin method get_CommandText()
        return _commandText;
      } // end method get_CommandText()
      set { // begin method set_CommandText()
        _commandText = value;
      } // end method set_CommandText()
    } // end property CommandText

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.DbConnection"]/*'/>
    protected override DbConnection DbConnection {
      get { // begin method get_DbConnection()
        return providerexcelConnection;
      } set {
        providerexcelConnection = (ExcelConnection)value;
      }
    }

    ExcelConnection providerexcelConnection;
    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.Connection"]/*'/>
    public ExcelConnection Connection {
      get { // begin method get_Connection()
        return providerexcelConnection;
      } // end method get_Connection()
      set { // begin method set_Connection()
        providerexcelConnection = value;
      } // end method set_Connection()
    } // end property Connection

    private Int32 _commandTimeout = (Int32)60;
    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.CommandTimeout"]/*'/>
    public override Int32 CommandTimeout {
      get { // begin method get_CommandTimeout()
        return _commandTimeout;
      } // end method get_CommandTimeout()
      set { // begin method set_CommandTimeout()
        _commandTimeout = value;
        // A new timeout also updates the current statement. Statements built later get it when
        // they are created.
        if(_adoStatement != null) _adoStatement.i(_commandTimeout);
      } // end method set_CommandTimeout()
    } // end property CommandTimeout

    

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.CommandType0"]/*'/>
    public override CommandType CommandType {
      get { // begin method get_CommandType()
        return (CommandType)_commandType;
      } // end method get_CommandType()
      set { // begin method set_CommandType()
        _commandType = (Int32)value;
      } // end method set_CommandType()
    } // end property CommandType

    

    
    /// <summary>
    /// Gets the parameter collection for this command.
    /// </summary>
    protected override DbParameterCollection DbParameterCollection {
      get {
        return Parameters;
      }
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.Parameters"]/*'/>
    public ExcelParameterCollection Parameters {
      get { // begin method get_Parameters()
        return parameters;
      } // end method get_Parameters()
    } // end property Parameters

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.DesignTimeVisible"]/*'/>
    [Browsable(false)]
    [DesignOnly(true)]
    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool DesignTimeVisible {
      get { // begin method get_DesignTimeVisible()
        return _designTimeVisible;
      } // end method get_DesignTimeVisible()
      set { // begin method set_DesignTimeVisible()
        _designTimeVisible = value;
      } // end method set_DesignTimeVisible()
    } // end property DesignTimeVisible

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.DbTransaction"]/*'/>
    protected override DbTransaction DbTransaction {
      get { // begin method get_DbTransaction()
        return Transaction;
      } // end method get_DbTransaction()
      set {
        Transaction = (ExcelTransaction)value;
      }
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.Transaction"]/*'/>
   
    public ExcelTransaction Transaction {
      get { // begin method get_Transaction()
        return transaction;
      } set {
        transaction = value;
      }
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/property[@name="ExcelCommand.UpdatedRowSource"]/*'/>
    public override UpdateRowSource UpdatedRowSource {
      get { // begin method get_UpdatedRowSource()
        return updatedRowSource;
      } // end method get_UpdatedRowSource()
      set { // begin method set_UpdatedRowSource()
        updatedRowSource = value;
      } // end method set_UpdatedRowSource()
    } // end property UpdatedRowSource
    #endregion

    #region IDbCommand Methods
    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.Cancel"]/*'/>
    public override void Cancel() {
      if(_adoStatement != null) _adoStatement.yo();
    } // end method Cancel()

    /// <summary>
    /// Creates a new instance of a <see cref="DbParameter"/> object.
    /// </summary>
    protected override DbParameter CreateDbParameter() {
      return new ExcelParameter();
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.CreateParameter"]/*'/>
    public ExcelParameter CreateParameter() {
      return new ExcelParameter();
    } // end method CreateParameter()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.ExecuteNonQuery"]/*'/>
    public override int ExecuteNonQuery() {
      return ExecuteNonQuery(CommandBehavior.Default);
    } // end method ExecuteNonQuery()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.ExecuteScalar"]/*'/>
    public override Object ExecuteScalar() {
      VerifyConnectionPresentAndOpen();

      // Returns the first column of the first row, or null when there are no rows. DBNull is not
      // converted.
      using (DbDataReader reader = ExecuteReader(CommandBehavior.SingleRow)) {
          return reader.Read() ? reader.GetValue(0) : null;
      }
    } // end method ExecuteScalar()
 
    private void VerifyConnectionPresentAndOpen() {
      if(Connection == null)  // Command without a connection
        throw J.A(240);
      tB wrappedConnection = Connection.h();
      Il adoConnection;
      // A closed or missing connection is swapped for the shared static DEFAULT_CONNECTION, so a
      // statement can still be built. The block below later opens or initializes the real
      // connection.
      if(wrappedConnection == null || !wrappedConnection.O()) { // Connection has been Closed, the ADOConnection is gone
        wrappedConnection = DEFAULT_CONNECTION;
        adoConnection = wrappedConnection.Ie();
      } else
        adoConnection = Connection.n();

      if(_adoStatement == null) {
        _adoStatement = adoConnection.Wy(wrappedConnection, _commandType, _commandText);
        _adoStatement.i(_commandTimeout); 
      } else {
        // The statement is rebuilt whenever the text changes or is null, and the command timeout
        // is reapplied each time. Otherwise the existing statement is only rebound if its
        // connection object differs.
        if(_commandText == null || !_commandText.Equals(_adoStatement.C().m())) { // The statement's text is not the very same
          _adoStatement.yr();
          _adoStatement = adoConnection.Wy(wrappedConnection, _commandType, _commandText);
          _adoStatement.i(_commandTimeout);
        } else {
          if(((object)_adoStatement.m()) != ((object)wrappedConnection))
            _adoStatement.K(wrappedConnection);
        }
      }
      // ensureActions is a bit mask from the statement: bit 2 means open the connection and bit 4
      // means ensure a transaction. Without bit 2 the connection is only initialized.
      int ensureActions = _adoStatement.yu();
      if(!wrappedConnection.O()) { // Ensure connection
        if((ensureActions & 2) > 0) { // Ensure connection
          Connection.Open();
        } else {
          Connection.Initialize();
        }
        // After the real connection is opened, the statement is rebound to it and its parsed state
        // is reapplied, because it may have been created against the default connection.
        _adoStatement.K(Connection.h());
        _adoStatement.Hu(_adoStatement.C());
        _adoStatement.G(_adoStatement.j());
        _adoStatement.yv();
      }
      // Ensure transaction
      if((ensureActions & 4) > 0) {
        Connection.C();
      }
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BeginExecuteNonQuery"]/*'/>
    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    } // end method BeginExecuteNonQuery()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BeginExecuteNonQuery0"]/*'/>
    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
       return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    } // end method BeginExecuteNonQuery()

    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      
      lO nativeResultSet = null;
      try {
        _adoStatement.m(IV.C(behavior));
        nativeResultSet = _adoStatement.Hv(DeriveParameters());

            int rowCount;
            if (nativeResultSet != null) {
                // The row count is read before output parameters are fetched. The value returned
                // is this count, even when output results follow.
                rowCount = nativeResultSet.Dg(); // Prior all (partial) update operations

                if(nativeResultSet is XO) { // Output parameters
                  XO multipleValues = (XO)nativeResultSet;
                  // Each result in a multi-value set is visited, and output parameters are copied
                  // from every one that reports output values.
                  do {
                    if(multipleValues.HL()) { // Retrieving INOUT or OUT parameters
                      OnSPOutputResultFetched(multipleValues, new EventArgs()); 
                    }
                  } while(multipleValues.IZ());
                } else if(nativeResultSet is Xu) { // Output parameter fetched
                  OnSPOutputResultFetched(nativeResultSet, new EventArgs());
                }  // others, including the partial updates are simply ignored

                return rowCount;
            } else // No Results
                return 0;
      } catch(Exception generalException) {
        // Exceptions whose inner exception is already a DbException are rethrown unchanged.
        // Everything else is wrapped with error code 500 and the original message.
        if(generalException.InnerException is DbException)
          throw; // Already wrapped by ADO.Net Provider
        throw J.r(500, GJ.i("Could not execute the specified command: {0}", new object[] { generalException.Message }), generalException);
      } finally {
        if(nativeResultSet != null)
          nativeResultSet.Dt();

        // A statement with no i() value is closed after each run. One that has a value stays open
        // for reuse.
        if(_adoStatement.i() == null) // Statement created on-demand by a batch job
          _adoStatement.yr();
      }
      
    } // end method ExecuteNonQuery()
    #endregion
    
  #region Default Connection
  private static tV DEFAULT_CONNECTION = new tV(f.w);
  #endregion

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
        // Only one asynchronous execution can run per command at a time. A second Begin call
        // before End throws. The flag is set under the lock before the delegate is invoked.
        lock(SyncObject) {
          if(_pendingAsyncRequest)
             throw J.v(500, GJ.i("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
          _pendingAsyncRequest = true;
        }
        // The delegate is kept in a field because End needs the same instance to call EndInvoke.
        // The flag clears in End even if EndInvoke throws.
        _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
        return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.EndExecuteNonQuery"]/*'/>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      lock(SyncObject) {
        _pendingAsyncRequest = false;
      }
      return _nonQueryEvent.EndInvoke(asyncResult);
    } // end method EndExecuteNonQuery()

    private NonQueryEventHandler _nonQueryEvent;

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.ExecuteReader"]/*'/>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      return ExecuteDataReader(behavior);
    } // end method ExecuteReader()
    private ExcelDataReader ExecuteDataReader(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen();
      try {
        ExcelDataReader reader = null;

        // With CloseConnection, closing the reader also closes the statement and the connection
        // through OnDataReaderClosed. Otherwise no handler is attached.
        EventHandler closeHandler = (((behavior & CommandBehavior.CloseConnection) != 0x0) ? new EventHandler(OnDataReaderClosed) : null); 

        _adoStatement.m(IV.C(behavior));
        string user = (_adoStatement.BE() != null) ? _adoStatement.BE().S() : Mh.bai;
        
        //Derive parameters, if applicable
        lO nativeResultSet = _adoStatement.Hv(DeriveParameters());

        if(nativeResultSet is Xu) { // Fetch output parameters
          OnSPOutputResultFetched(nativeResultSet, new EventArgs());
        }

        reader = new ExcelDataReader(nativeResultSet, user, IV.C(behavior));
        // For streaming statements the reader is switched with O(1) before it is returned.
        if(_adoStatement.A()) // streaming
          reader.O(1);
        // Output parameters are filled again through this callback when the reader reaches further
        // output results.
        reader.Q(new EventHandler(OnSPOutputResultFetched));
        
        reader.Closed += closeHandler;
        
        reader.r(this.Connection.h().OG());

        reader.h();
              
        return reader;
      } catch(Exception generalException) { // Wraps any exception that is not a DbException
        if(generalException.InnerException is DbException)
          throw;
        throw J.r(500, GJ.i("Could not execute the specified command: {0}", new object[] { generalException.Message }), generalException);
      }
    } // end method ExecuteReader()

    /// <summary>
    /// Executes a SELECT statement on the data source and returns an <see cref="ExcelDataReader"/> object.
    /// </summary>
    /// <return> 
    /// An <see cref="ExcelDataReader"/> object.
    /// </return>
    /// <remarks>
    /// <para>
    /// This method executes a SELECT statement on the data source for retrieving data. 
    /// The statement is executed using the <see cref="CommandBehavior.Default"/> behavior. 
    /// If a transaction already exists, the statement will be executed within the scope 
    /// implied by the transaction.
    /// </para>
    /// </remarks>
    /// <exception cref="ExcelException">
    /// An exception is thrown for an invalid SELECT statement.
    /// </exception>
    /// <seealso cref="ExcelDataReader"/>
    /// <seealso cref="ExcelCommand.ExecuteNonQuery"/>
    public new ExcelDataReader ExecuteReader() {
      // Any reader this command still has open is closed before a new one starts, so at most one
      // reader from this command is open at a time.
      if(Q != null && !Q.IsClosed) Q.Close();
      Q = base.ExecuteReader();
      return (ExcelDataReader)Q;
    } // end method ExecuteReader()

    /// <summary>
    /// Executes a SELECT statement on the data source and returns an <see cref="ExcelDataReader"/> object.
    /// </summary>
    /// <return>
    /// An <see cref="ExcelDataReader"/> object.
    /// </return>
    /// <param name="behavior">
    /// One of the <see cref="CommandBehavior"/> values. 
    /// </param>
    /// <remarks>
    /// <para>
    /// This method executes a SELECT statement on the data source for retrieving data. 
    /// It overrides the command behavior using the <paramref name="behavior"/> specified.
    /// </para>
    /// </remarks>
    /// <exception cref="ExcelException">
    /// An exception is thrown for an invalid SELECT statement.
    /// </exception>
    /// <seealso cref="ExcelDataReader"/>
    /// <seealso cref="ExcelCommand.ExecuteNonQuery"/>
    public new ExcelDataReader ExecuteReader(CommandBehavior behavior) {
      if (Q != null && !Q.IsClosed) Q.Close();
      Q = base.ExecuteReader(behavior);
      return (ExcelDataReader)Q;
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BeginExecuteReader"]/*'/>
    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      return BeginExecuteReader(null, null, behavior);
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BeginExecuteReader0"]/*'/>
    public IAsyncResult BeginExecuteReader() {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    } // end method BeginExecuteReader()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BeginExecuteReader1"]/*'/>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    } // end method BeginExecuteReader()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BeginExecuteReader2"]/*'/>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      lock(SyncObject) {
        if(_pendingAsyncRequest)
           throw J.v(500, GJ.i("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
        _pendingAsyncRequest = true;
      }
      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.EndExecuteReader"]/*'/>
    public ExcelDataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock(SyncObject) {
        _pendingAsyncRequest = false;
      }
      return _readerQueryEvent.EndInvoke(asyncResult);
    } // end method EndExecuteReader()

    private delegate ExcelDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    private ReaderQueryEventHandler _readerQueryEvent;

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.Prepare"]/*'/>
    public override void Prepare() {
      // Prepare does nothing unless the connection is open. Unlike execution, it never opens the
      // connection itself.
      if (Connection == null || Connection.State != ConnectionState.Open)
        return;
      if(_adoStatement == null) {
        _adoStatement = providerexcelConnection.o(_commandType, _commandText);
        _adoStatement.i(_commandTimeout); 
      } else if(_commandText == null || !_commandText.Equals(_adoStatement.C().m())) { // Recreate statement
          _adoStatement.yr();
          _adoStatement = providerexcelConnection.o(_commandType, _commandText);
          _adoStatement.i(_commandTimeout); 
      }
      _adoStatement.ye();
    } // end method Prepare()
    
    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.BuildParameters"]/*'/>
    public void BuildParameters() {
    } // end method BuildParameters()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.GetWarnings"]/*'/>
    public List<JGn> GetWarnings() {
      List<JGn> warningList = new List<JGn>();
      // Connection must not be null here, or this line throws. The warning chain is walked to its
      // end, and only JOZ links contribute their lists.
      tB currentConn = Connection.h(); 
      if(currentConn != null) {
        dd warning = currentConn.Iy();
        while(warning != null) {
          if(warning is JOZ) {
          List<JGn> warnings = ((JOZ)warning).L();
            if(warnings != null) {
              warningList.AddRange(warnings); // Connection warnings
            }
          }
          warning = warning.su();
        }
      }
      return warningList;
    } // end method GetWarnings()

    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.ClearWarnings"]/*'/>
    public void ClearWarnings() {
      tB currentConn = Connection.h();
      
      if(currentConn != null) {
        dd warning = currentConn.Iy();
        while(warning != null) {
          if(warning is JOZ) {
            ((JOZ)warning).T();
          }
          warning = warning.su();
        }
      }
    } // end method ClearWarnings()
    
    #region Internal Methods
    internal override JMV GetSqlParser(string commandText) {
      var key = commandText;
      JMV sqlParser;
      // Parsers are cached per command text, and the key comparison is ordinal. Close sets the
      // dictionary to null, so calling this after Close throws.
      if(_sqlParsers.TryGetValue(key, out sqlParser)) {
        return sqlParser;
      } else {
        _sqlParsers.Add(key, JMV.R(commandText));
        return _sqlParsers[key];
      }
    }

    #endregion

    #region Internal Methods
    internal void FillDeriveParameters() {
      string name = CommandText;
      if (string.IsNullOrEmpty(name))
      {
          throw J.v(500, GJ.i("{0} property has not been initialized", new object[] { "CommandText" }));
      }
      try {
        // For a stored procedure, the existing parameters are replaced with the schema's parameter
        // rows. PARAMETER_MODE OUT or INOUT sets the direction, ignoring case, and anything else,
        // including null, gives Input.
        if(_commandType == (int)CommandType.StoredProcedure) {
          DataTable parameterInfo;
          parameters.Clear();
              parameterInfo = Connection.GetSchema(MQ.g, new string[] { name });
                foreach (DataRow row in parameterInfo.Rows) {
                  String parameterName = row["PARAMETER_NAME"] as String;
                  DbType type = IV.E(row["PROVIDER_TYPE"] as Type);
                  ExcelParameter excelParameter = new ExcelParameter(parameterName, type);
            String isoDir = row["PARAMETER_MODE"] as String;
            ParameterDirection directionType = ParameterDirection.Input;
            if (isoDir != null) {
              StringComparison eComp = StringComparison.InvariantCultureIgnoreCase;
              if (isoDir.Equals("OUT", eComp))
                directionType = ParameterDirection.Output;
              else if (isoDir.Equals("INOUT", eComp))
                directionType = ParameterDirection.InputOutput;
            }
            excelParameter.Direction = directionType;
                  parameters.Add(excelParameter);
                }
              } else if(_commandType == (int)CommandType.Text) {
              // For text commands, Prepare parses the SQL first. If the connection is not open
              // there is no statement, and the parameter list is only cleared.
              Prepare();
              parameters.Clear();
              if(_adoStatement != null && _adoStatement.C() != null && _adoStatement.C().O() != null) {
                JXk sqlQuery = _adoStatement.C().O();
                var parmPropList = new List<JGB>();
                Jtp.p(sqlQuery, parmPropList);
                foreach(var parm in parmPropList) {
                  // A parameter already in the collection is kept, so parsed parameters never
                  // overwrite ones with the same name.
                  if(!parameters.Contains(parm.i())) { // Parameters provided in the Params option have precedence
                    var prm = new ExcelParameter(parm.i(), parm.w(), IV.d(parm.b()));
                    parameters.Add(prm);
                  }
                }
            }
          }
      } catch (Exception generalException)
        {
          throw J.b(generalException);
        }
    }
    #endregion

    #region Result parameters
    internal override JGp DeriveParameters() {
      JGp dpCache = _parameterCache;
      ExcelParameterCollection parameterList = Parameters;
      // Reordering applies only when the statement is of type JQS and the first parameter's name
      // starts with "?". It rebuilds the list in the statement's positional order, and a
      // placeholder that matches no parameter is left out.
      if(_adoStatement is JQS && Parameters.Count > 0 && Parameters[0].x().StartsWith("?")) {
        JQc preparedStatement = ((JQS)_adoStatement).l();
        int params_Count = preparedStatement.Y().oc();
        int[] stat_pos_to_params_pos = new int[params_Count];
        for(int positional_pos = 0; positional_pos < params_Count; positional_pos++) {
          JGX sqlParam = ((Rt<JGX>)preparedStatement).m(positional_pos);
          // -1 marks a placeholder with no matching parameter. The second loop skips such entries,
          // so the reordered list can be shorter than params_Count.
          stat_pos_to_params_pos[positional_pos] = -1;
          for(int i = 0; i < Parameters.Count; i++) {
            var param = Parameters[i];
            // The comparison starts at offset 1 of the parameter name and offset 0 of the
            // placeholder name, so the leading "?" of the parameter name is skipped.
            if(pO.h(param.x(), 1, sqlParam.q(), 0)) {
              stat_pos_to_params_pos[positional_pos] = i;
              break;
            }
          }
        }
        parameterList = new ExcelParameterCollection();
        for(int positional_pos = 0; positional_pos < params_Count; positional_pos++) {
          if(stat_pos_to_params_pos[positional_pos] >= 0) {
            parameterList.Add(Parameters[stat_pos_to_params_pos[positional_pos]]);
          }
        }
      }
      // The cache is sized to the final list before filling. Slots are reused by index across
      // executions, so a parameter's position decides which cached entry it updates.
      dpCache.w(parameterList.Count);
      int i_prm = 0;
      var format = getDatetimeFormat();
      foreach(ExcelParameter param in parameterList) {
        // Direction codes sent to the statement are: 0 input, 1 output, 2 input/output.
        // ReturnValue and any other direction fall back to 1.
        int direction= 1;
        switch(param.Direction) {
          case ParameterDirection.Input: direction = 0; break;
          case ParameterDirection.InputOutput: direction = 2; break;
          case ParameterDirection.Output: direction = 1; break;
          default: direction = 1; break;
        }
        object value = param.Value;
        if(param.Value is DateTime) { // DateTime generic retargeting
          DateTime dateTimeValue = (DateTime)param.Value;
          if(Connection !=null) {
            // The connection setting decides which clock the value is sent in. A Local or
            // Unspecified value converts to UTC when it is set, and a Utc value converts to local
            // time when it is not. Without a connection the value is sent unchanged.
            bool useUTC = Connection.h().e.bdz;
            if(useUTC && dateTimeValue.Kind != DateTimeKind.Utc)
              dateTimeValue = dateTimeValue.ToUniversalTime();
            else if(!useUTC && dateTimeValue.Kind == DateTimeKind.Utc) // Append time with local time zone offset
              dateTimeValue = dateTimeValue.ToLocalTime();
          }
          value = new AG(dateTimeValue);
        } 
        else if (param.Value is TimeSpan)
        {
          TimeSpan atimeValue = (TimeSpan)param.Value;
          // A TimeSpan is carried as a DateTime whose ticks are the span's ticks plus the JWO.bof
          // offset. It is then flagged with 2, the same flag the Time DbType sets below.
          var dateTimeValue = new DateTime(atimeValue.Ticks + JWO.bof);
          value = new AG(dateTimeValue);
          ((AG)value).Js(2);
        } 
        else if (param.Value == DBNull.Value)
        { // Null placeholder
          // DBNull becomes null so that the type below stays at 13 rather than being taken from
          // DBNull.
          value = null;
        }

        // DateTime Emulation
        if (value is AG)
        {
          if (DbType.DateTime == param.DbType)
            ((AG)value).Js(0);
          else if (DbType.Date == param.DbType)
            ((AG)value).Js(1);
          else if (DbType.Time == param.DbType)
            ((AG)value).Js(2);
        }

        // 13 is the type used for null values. A non-null value takes the parameter's DbType, or
        // with DbType.Object the type derived from the runtime value.
        int sqlDataType = 13;
        if(value!=null) {
          //If the Data Type is Object, use type of the .NET object
          sqlDataType = (Int32)(param.DbType == DbType.Object ? IV.E(value.GetType())
                         : param.DbType);
        }
        var cachedTypeRef = ((Jhp<JGB>)dpCache).w(i_prm);
        if(cachedTypeRef == null) {
          // Values of type cIZ also carry param.Size. Every other value is stored without a size.
          if(value is cIZ) // Enrich with sizing information
            cachedTypeRef = new JGB(param.g(), sqlDataType, direction, (cIZ)value, param.Size);
          else
            cachedTypeRef = new JGB(param.g(), sqlDataType, direction, value);
          dpCache.R(i_prm, cachedTypeRef);
        } else {
          // This reuses the existing cache entry and overwrites its name, type, direction and
          // value, so nothing from the previous execution survives except the object itself.
          cachedTypeRef = ((Jhp<JGB>)dpCache).w(i_prm);
          cachedTypeRef.i(param.g());
          cachedTypeRef.b(sqlDataType);
          cachedTypeRef.w(direction);
          if(value is cIZ) {
            cachedTypeRef.i((cIZ)value, param.Size);
          } else {
            cachedTypeRef.A(value);
          }
        }
        // The connection's DateTimeFormat applies only when one is configured. With no connection,
        // or no setting, entries keep their own format.
        if(format != null) {
          cachedTypeRef.j(format);
        }
        ++i_prm;
      }
      return dpCache;
    }
    #endregion

    #region Non-obstructive May-be-compiled functionality

    object ICloneable.Clone() {
      return new ExcelCommand(this);
    }
    /// <include file='GeneratedDocumentation.xml' path='docs/method[@name="ExcelCommand.Close"]/*'/>
    protected override void Close()
    {
      // The statement is closed before the collections are released. Errors on close are swallowed
      // so that the cleanup still runs. Afterwards Parameters returns null.
      lock (this)
      {
        if (_adoStatement != null)
        {
          try
          {
            _adoStatement.yr();
          }
          catch { } // Ignore exceptions during statement closure
          _adoStatement = null;
        }
        // Release command resources used as well
        _sqlParsers = null;
        parameters = null;
        _parameterCache = null;
      }
      base.Close();
    } // end method Close()
    #endregion

    private void OnDataReaderClosed (object sender, EventArgs e) {
      if(_adoStatement != null)
        _adoStatement.yr();
      if(Connection != null)
        Connection.Close();
    }

    private void OnSPOutputResultFetched (Object sender, EventArgs e) {
      // The sender must be an Xu or a subtype, or the cast throws. Failures for a single parameter
      // are ignored, so that parameter keeps its previous value.
      Xu cursorResult = (Xu)sender;
      // Process output parameters one by one sequentially
      if(parameters != null) {
        foreach(ExcelParameter param in parameters) {
          if(param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput || param.Direction == ParameterDirection.ReturnValue) {
            try {
              param.Value = cursorResult.WN(param.g(), (Int32)param.DbType);
              // A result-set value is replaced with a reader over it, so callers receive an
              // ExcelDataReader instead of the raw result.
              if(param.Value is lO) { // Fallback attempted, enrich with temporary dataReader
                var subResultSet = new ExcelDataReader((lO)param.Value, param.g(), IV.C(CommandBehavior.Default));
                subResultSet.h();
                param.Value = subResultSet;
              }
            } catch(Exception) {
            } // end catch
          } // end if
        } // end foreach
      } // end if
    } // end method OnSPOutputResultFetched
    private delegate int NonQueryEventHandler(CommandBehavior behavior);

    private string getDatetimeFormat () {
      if(Connection == null) return null;
      return Connection.h().WD(JOt.DateTimeFormat, null);
    }

  } // end ExcelCommand
} // end namespace System.Data.CData.Excel
