namespace SelneVio.GoogleAnalytics
{
  using DataAccess;
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Collections;
  using System.Collections.Generic;
  using System.Text;

  /// <summary>
  /// Contains logic to execute queries, insertions, updates, and deletions
  /// </summary>
  public class GoogleAnalyticsQueryExecuter {
    /// <summary>
    /// Character used to separate elements of a persist string
    /// </summary>
    private const char CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR = ';';
    /// <summary>
    /// Character used to designate key/value pairs for a persist string
    /// </summary>
    private const char CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS = '=';
        /// <summary>
        /// Fires whenever a row is retrieved from a data source.
        /// </summary>
        public event EventHandler<DataRowChangeEventArgs> GetRecord;

        /// <summary>
        /// Fires before reading the entire set of data rows for a query.
        /// </summary>
        public event EventHandler<DataTableClearEventArgs> GetSchema;

        /// <summary>
        /// Fires after all query data has been processed
        /// </summary>
        public event EventHandler QueryFinished;

    static GoogleAnalyticsQueryExecuter() {
       LocaleSetup.c("en");
    }

    /// <summary>
    /// The connectionstring builder for the associated driver.
    /// </summary>
    private GoogleAnalyticsConnectionStringBuilder connString = new GoogleAnalyticsConnectionStringBuilder();

    /// <summary>
    /// All properties of the connection for persistence in a string format
    /// </summary>
    private string _persistString = string.Empty;

    /// <summary>
    /// Used to identify a successful execution of a CreateSchemaTable Procedure
    /// </summary>
    private bool _executeCreateSchemaTableSuccess = false;

    /// <summary>
    /// Class to interact directly with the data source.
    /// </summary>
    private ProviderConnection _connectionObj = new ProviderConnection("Excel Add-In");

    #region Public Members

    #region Query Functions - DoSelect, DoInsert, DoDelete, DoUpdate, DoStoredProcedure

    /// <summary>
    /// Execute a standard query against Google Analytics
    /// </summary>
    /// <param name="queryString">The query to execute</param>
    /// <param name="paramNames">A parameter name for each parameter value</param>
    /// <param name="paramValues">A parameter value for each parameter name</param>
    /// <returns>A datatable containing the records resulting from the query</returns>
    public DataTable DoSelect(string queryString, string[] paramNames, string[] paramValues) {
      ResultSet set = null;
      try {
        CheckLicense();

        List<ParameterValue> parameterList = new List<ParameterValue>();

        // Parameters are sent only when both arrays are present and of equal length; otherwise
        // every parameter is dropped silently and the query runs with none.
        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int i = 0; i < paramNames.Length; i++) {
            ParameterValue parameter = new ParameterValue(paramNames[i], paramValues[i]);
            parameterList.Add(parameter);
          }
        }

        // The false argument runs the text as a plain command rather than a stored procedure.
        set = this.ExecuteQuery(queryString, parameterList, false);
        return GetTable(set);
      } finally {
        // The result set is released in finally so it is freed even when GetTable throws partway
        // through the rows.
        if (set != null) {
          set.Bv();
        }
      }
    }

    /// <summary>
    /// Execute an insert statement against Google Analytics
    /// </summary>
    /// <param name="insertString">The insert statement to execute</param>
    /// <param name="paramNames">A parameter name for each parameter value</param>
    /// <param name="paramValues">A parameter value for each parameter name</param>
    /// <returns>An integer value corresponding to the success of the insert</returns>
    public int DoInsert(string insertString, string[] paramNames, string[] paramValues) {
      // A free licence blocks writes before anything reaches the connection; IsFreeVersion also
      // runs the full licence check, which throws when the licence is not valid.
      if (IsFreeVersion()) {
        throw LocalizedExceptions.b("QueryException", "Ability to insert rows is not available in the trial version. A full license is required to enable inserts.", new object[0]);
      }

      return ExecuteNonQuery(insertString, paramNames, paramValues);
    }

    /// <summary>
    /// Execute a delete statement against Google Analytics
    /// </summary>
    /// <param name="deleteString">The delete statement to execute</param>
    /// <param name="paramNames">A parameter name for each parameter value</param>
    /// <param name="paramValues">A parameter value for each parameter name</param>
    /// <returns>An integer value corresponding to the success of the delete</returns>
    public int DoDelete(string deleteString, string[] paramNames, string[] paramValues) {
      if (IsFreeVersion()) {
        throw LocalizedExceptions.b("QueryException", "Ability to delete rows is not available in the trial version. A full license is required to enable deletes.", new object[0]);
      }

      return ExecuteNonQuery(deleteString, paramNames, paramValues);
    }

    /// <summary>
    /// Execute an update statement against Google Analytics
    /// </summary>
    /// <param name="updateString">The update statement to execute</param>
    /// <param name="paramNames">A parameter name for each parameter value</param>
    /// <param name="paramValues">A parameter value for each parameter name</param>
    /// <returns>An integer value corresponding to the success of the update</returns>
    public int DoUpdate(string updateString, string[] paramNames, string[] paramValues) {
      if (IsFreeVersion()) {
        throw LocalizedExceptions.b("QueryException", "Ability to update rows is not available in the trial version. A full license is required to enable updates.", new object[0]);
      }

      return ExecuteNonQuery(updateString, paramNames, paramValues);
    }

    /// <summary>
    /// Execute a stored procedure against Google Analytics
    /// </summary>
    /// <param name="storedProcedure">The procedure to execute</param>
    /// <param name="paramNames">A parameter name for each parameter value</param>
    /// <param name="paramValues">A parameter value for each parameter name</param>
    /// <returns>A datatable of the result of the procedure, or null</returns>
    public DataTable DoStoredProcedure(string storedProcedure, string[] paramNames, string[] paramValues) {
      ResultSet set = null;
      try {
        CheckLicense();

        List<ParameterValue> parameterList = new List<ParameterValue>();

        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int i = 0; i < paramNames.Length; i++) {
            ParameterValue parameter = new ParameterValue(paramNames[i], paramValues[i]);
            parameterList.Add(parameter);
          }
        }

        // The true argument sets the command type to StoredProcedure for this call.
        set = this.ExecuteQuery(storedProcedure, parameterList, true);
        return GetTable(set);
      } catch {
        throw;
      } finally {
        if (set != null) {
          set.Bv();
        }
      }
    }

    #endregion

    #region Connection Functions - TestConnection, GetLastMessage, GetSchemaTable, GetStringBuilder

    /// <summary>
    /// Test connection with the configured connection settings.
    /// </summary>
    /// <exception cref="DbException">Operation failed using the specified arguments or no connection string has been set</exception>
    public void TestConnection() {
      // Testing requires an already opened connection; it does not open one itself.
      if (_connectionObj.XG() == false) // not open
        {
          throw LocalizedExceptions.b("QueryException", "Connection could not be tested: Connection not open.", new object[0]);
        }

        _connectionObj.GS();
        // The persist string is refreshed after every call that talks to the data source, so
        // values the connection stores under "_persist" keys survive into the next Open.
        _persistString = GetPersistFromConnection();
    }

    /// <summary>
    /// Returns the messages produced when last executing the processor's connection method.
    /// </summary>
    /// <returns>A hashtable containing all the messages returned by the data source.</returns>
    public Hashtable GetLastResult() {
      Hashtable messages = new Hashtable();
      // Only the last entry of the returned list is read; an empty or null list gives an empty
      // hashtable.
      List<ColumnDefinition> data = (List<ColumnDefinition>)_connectionObj.pz(null);

      if (data == null || data.Count == 0) {
        return messages;
      }

      ColumnDefinition receivedData = data[data.Count - 1];
      List<string> tables = new List<string>();
      string tableName = string.Empty;
      foreach (string key in receivedData.vM()) {
        tableName = key;
        // Keys of the form "prefix:name" are reduced to the text after the first colon, so
        // "a:Rows" and "b:Rows" both become "Rows" and appear once in the list.
        if (key.Contains(":")) {
          tableName = key.Substring(key.IndexOf(":") + 1);
        }
        if (!tables.Contains(tableName)) {
          tables.Add(tableName);
        }
      }

      foreach (string alias in tables) {
        // A name with several values is written as name#1, name#2 and so on; a single value keeps
        // the plain name.
        if (receivedData.CP(alias) > 1) {
          for (int i = 1; i <= receivedData.CP(alias); i++) {
            messages.Add(alias + "#" + i, receivedData.kl(alias, i));
          }
        }
        else {
          messages.Add(alias, receivedData.CB(alias));
        }
      }

      return messages;
    }

    /// <summary>
    /// Returns a Schema Table from the given data
    /// </summary>
    /// <param name="collection">The Collection values to pass to the server. Value options are: TABLES, VIEWS, COLUMNS</param>
    /// <param name="restrictions">The Restrictions required to get the Schema Collection information. Not required for the TABLES or VIEWS option, but required for the COLUMNS option. The name of the table would be sent in as a restriction.</param>
    /// <returns>A DataTable with all the requested information or null.</returns>
    public DataTable GetSchemaTable(string collection, string[] restrictions) {
      ItemList<ColumnDefinition> sTs = null;
      DataTable dataSource = new DataTable();
      DataRow newRow;
      string curTableName = string.Empty;
      ItemEnumerator<ColumnDefinition> it;

      // The collection name is compared case-insensitively; any name other than TABLES, VIEWS or
      // COLUMNS returns an empty table with no columns.
      if (collection.ToUpper() == "TABLES" || collection.ToUpper() == "VIEWS") {
        sTs = collection.ToUpper() == "TABLES" ? _connectionObj.pc(null) : _connectionObj.py(null);
        dataSource.Columns.Add("TableName");

        it = sTs.d();
        try {
          while (it.MoveNext()) {
            ColumnDefinition curData = it.Current;
            newRow = dataSource.NewRow();
            newRow["TableName"] = curData.CB("TableName");
            dataSource.Rows.Add(newRow);
          }
        } finally {
          // The enumerator is disposed only if it implements IDisposable, as a foreach loop would
          // do.
          IDisposable disposable = it as IDisposable;
          if (disposable != null) {
            disposable.Dispose();
          }
        }
      } else {
        if (collection.ToUpper() == "COLUMNS") {
          // The COLUMNS option reads restrictions[0] as the table name, so a null or empty array
          // throws here.
          sTs = _connectionObj.pT(restrictions[0]);
          dataSource.Columns.Add("ColumnName");
          dataSource.Columns.Add("IsKey", Type.GetType("System.Boolean"));
          dataSource.Columns.Add("ColumnSize");
          dataSource.Columns.Add("DataType");
          dataSource.Columns.Add("IsReadOnly", Type.GetType("System.Boolean"));
          dataSource.Columns.Add("Description");

          it = sTs.d();
          try {
            while (it.MoveNext()) {
              ColumnDefinition curData = it.Current;
              newRow = dataSource.NewRow();
              newRow["ColumnName"] = curData.CB("ColumnName");
              // Boolean flags arrive as text and are true only for a case-insensitive "TRUE"; any
              // other value becomes false.
              newRow["IsKey"] = (curData.CB("IsKey").ToUpper() == "TRUE");
              newRow["ColumnSize"] = curData.CB("ColumnSize");
              newRow["DataType"] = curData.CB("DataType");
              newRow["IsReadOnly"] = (curData.CB("IsReadOnly").ToUpper() == "TRUE");
              newRow["Description"] = curData.CB("Description");
              dataSource.Rows.Add(newRow);
            }
          } finally {
            IDisposable disposable = it as IDisposable;
            if (disposable != null) {
              disposable.Dispose();
            }
          }
        }
      }

      _persistString = GetPersistFromConnection();
      return dataSource;
    }

    /// <summary>
    /// Create a new DBConnectionStringBuilder (or proprietary ExcelADOConnectionStringBuilder, depending on deisgner's choice) and return it
    /// </summary>
    /// <returns></returns>
    public DbConnectionStringBuilder GetStringBuilder() {
      DbConnectionStringBuilder builder = new GoogleAnalyticsConnectionStringBuilder();
      return builder;
    }
        #endregion

        #endregion

        #region Private Members

        #region Query Handling
        /// <summary>
        /// Execute non-query statements on Google Analytics with the given parameters
        /// </summary>
        /// <param name="queryString">The query to execute</param>
        /// <param name="paramNames">A parameter name for each parameter value</param>
        /// <param name="paramValues">A parameter value for each parameter name</param>
        /// <returns>An integer value corresponding to the success of the query</returns>
        private int ExecuteNonQuery(string queryString, string[] paramNames, string[] paramValues) {
      ResultSet set = null;
      try {
        List<ParameterValue> parameterList = new List<ParameterValue>();
        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int i = 0; i < paramValues.Length; i++) {
            ParameterValue parameter = new ParameterValue(paramNames[i], paramValues[i]);
            parameterList.Add(parameter);
          }
        }

        set = this.ExecuteQuery(queryString, parameterList, false);
        _persistString = GetPersistFromConnection();

        // Statements that return a row count pass that count back; a status result maps to 1 for
        // success and 0 otherwise, and any other result type gives 0.
        if (set is RowCountResult) {
          // success code in row count
          return (set as RowCountResult).BF();
        } else if (set is ExecutionStatus) {
          return (set as ExecutionStatus).BC() == true ? 1 : 0;
        }

        return 0;
      } catch {
        throw;
      } finally {
        if (set != null) {
          set.Bv();
        }
      }
    }

    /// <summary>
    /// The internal execution of SQL queries using this processor.  The result is a result set.  
    /// </summary>
    /// <param name="sql">The statement to execute</param>
    /// <param name="parameterList">The list of parameters to send to the server with the statement</param>
    /// <returns>A result set corresponding to the type of statement being executed</returns>
    private ResultSet ExecuteQuery(string sql, List<ParameterValue> parameterList, bool isStoredProcedure) {
      CacheCommandExecutor set = new CacheCommandExecutor();
      set.Executor = new CommandBuilder();
      set.Context = this._connectionObj;
      // The connection is set both as the context and on the executor before any parameters or
      // command type are applied.
      set.Executor.q(this._connectionObj);
      // Parameters are added here, with date values converted.
      set.SetParametersConvertingDates((ItemList<ParameterValue>)parameterList);
      set.Executor.x(CommandFactory.h(isStoredProcedure ? System.Data.CommandType.StoredProcedure : System.Data.CommandType.Text));
      set.BatchSize = CommandFactory.h(isStoredProcedure ? System.Data.CommandType.StoredProcedure : System.Data.CommandType.Text);
      set.SessionId = CommandFactory.g(System.Data.CommandBehavior.Default);

      ResultSet result = set.ExecuteCommand(ParsedQuery.f(sql));
      _persistString = GetPersistFromConnection();
      return result;
    }

    /// <summary>
    /// Translate the internal, proprietary result set into a standard DataTable
    /// </summary>
    /// <param name="set">The internal, proprietary result set</param>
    /// <returns>A standard DataTable representing the query results</returns>
    private DataTable GetTable(ResultSet set) {
      DataTable metadata = set.Bk();
      DataTable tableRetValue = new DataTable();
      List<string> ColumnList = new List<string>();
      foreach (DataRow row in metadata.Rows) {
        string tmpColumnName = row["ColumnName"] as string;
        string actualColumnName = tmpColumnName;
        int dedupId = 1;
        // A repeated column name gets a numeric suffix starting at 2, so three columns named "Id"
        // become "Id", "Id2", "Id3"; DataTable rejects duplicate column names otherwise.
        while (tableRetValue.Columns.Contains(actualColumnName)) {
          actualColumnName = tmpColumnName + (++dedupId);
        }
        DataColumn column = new DataColumn(actualColumnName);
        ColumnList.Add(actualColumnName);
        Type colDataType = row["DataType"] as Type;
        // These types are widened to Object because the row loop below stores them as strings or
        // OLE Automation dates, which a typed DateTime, TimeSpan or Guid column would reject.
        if (colDataType == typeof(DateTime) || colDataType == typeof(TimeSpan) || colDataType == typeof(Guid)) {//Datetime, timespan and guid can not display in Excel
          column.DataType = typeof(System.Object);
        } else {
          column.DataType = colDataType;
        }
        tableRetValue.Columns.Add(column);
      }
      if (GetSchema != null) {
        GetSchema(this, new DataTableClearEventArgs(metadata));
      }
      Object value = null;
      while (set.BP()) {
        DataRow row = tableRetValue.NewRow();
        for (int i = 0; i < ColumnList.Count; i++) {
          value = set.Pk(i);

          // Values are read by column position, so ColumnList must stay in the same order as the
          // metadata rows the columns were built from.
          if (value != null && value.GetType().Equals(typeof(DateTime))) {
            //Excel limit Date >= 1900
            DateTime dt = (DateTime)value;
            // Dates before 1900 are kept as text because Excel dates do not reach below 1900;
            // later dates become OLE Automation numbers, for example 1900-01-01 gives 2.0.
            if (dt.Year < 1900) {
              //set as string
              row[i] = value.ToString();
            } else {
              row[i] = dt.ToOADate();
            }
          } else if (value != null && value.GetType().Equals(typeof(TimeSpan))) {
            //Excel simply can not display TimeSpan value, just show it as string
            row[i] = value.ToString();
          } else if (value != null && value.GetType().Equals(typeof(Guid))) {
            row[i] = value.ToString();
          } else {
            // A null from the result set is stored as DBNull, since DataRow cells use DBNull
            // rather than null for missing values.
            row[i] = value == null ? DBNull.Value : value;
          }
        }
        tableRetValue.Rows.Add(row);
                if (GetRecord != null) {
                    GetRecord(this, new DataRowChangeEventArgs(row, DataRowAction.Add));
                }
            }
            // When the table has a primary key, its first column is moved to position 0.
            if (tableRetValue.PrimaryKey != null && tableRetValue.PrimaryKey.Length > 0) {
                tableRetValue.PrimaryKey[0].SetOrdinal(0);
            }
            if (QueryFinished != null) {
                QueryFinished(this, new EventArgs());
            }
      // The licence is checked again after all rows are read, so a licence that is no longer valid
      // at this point still raises an error even though the rows were fetched.
      CheckLicense();
      return tableRetValue;
    }
        #endregion

        #region Connection Handling

        /// <summary>
        /// Returns the stored persist string
        /// </summary>
        /// <returns>The current persist string</returns>
        public string GetPersistString() {
      String result = _persistString;
      return result;
    }

    /// <summary>
    /// Returns an array of the Properties to be encrypted in the connection String
    /// </summary>
    /// <returns>Array of Properties to be encrypted</returns>
    public String[] GetEncryptProperties() {
            // These names are the connection properties whose values are encrypted when the
            // connection string is saved.
            String[] encryptProperties = new String[] { "FirewallPassword", "ProxyPassword" };

      return encryptProperties;
    }

    /// <summary>
    /// Stores the connection string and persist string in object properties
    /// </summary>
    /// <param name="connnectionString">The connection string to store in an object property</param>
    /// <param name="persistString">The persist string to store in an object property</param>
    public void SetConnectionString(string connnectionString, string persistString) {
      // Only the stored string is changed here; the values take effect on the next Open, which
      // copies them onto the connection.
      connString.ConnectionString = connnectionString;
      _persistString = persistString;
    }

    /// <summary>
    /// returns the connection state of the processor:
    ///    True - user has opened a connection, but not closed it
    ///    False - no connection has been opened by the user, or user has closed connection
    /// </summary>
    /// <returns>A boolean variable representing connection state</returns>
    public bool IsOpen() {
      bool open = _connectionObj.XG();
      return open;
    }

    /// <summary>
    /// Close the current connection with a data source, and release any associated core processing resources, including memory.
    /// </summary>
    public void Close() {
      try {
        _connectionObj.Gw();
      }
      catch (Exception e) {
        throw ErrorTranslator.p(e);
      }
    }

    /// <summary>
    /// Open a connection with the data source, placing it into service for data requests.
    /// </summary>
    /// <exception cref="DbException">Operation failed using the specified arguments or no connection string has been set</exception>
    public void Open() {
      try {
        CheckLicense();

        //Set connection attributes    
                _connectionObj.c("AutoCache", connString.AutoCache.ToString());
                _connectionObj.c("CacheConnection", connString.CacheConnection);
                _connectionObj.c("CacheLocation", connString.CacheLocation);
                _connectionObj.c("CacheMetadata", connString.CacheMetadata.ToString());
                _connectionObj.c("DefaultFilter", connString.DefaultFilter);
                _connectionObj.c("FirewallPassword", connString.FirewallPassword);
                _connectionObj.c("FirewallPort", connString.FirewallPort);
                _connectionObj.c("FirewallServer", connString.FirewallServer);
                _connectionObj.c("FirewallType", connString.FirewallType);
                _connectionObj.c("FirewallUser", connString.FirewallUser);
                _connectionObj.c("Location", connString.Location);
                _connectionObj.c("Logfile", connString.Logfile);
                _connectionObj.c("MaxLogFileSize", connString.MaxLogFileSize);
                _connectionObj.c("OAuthClientId", connString.OAuthClientId);
                _connectionObj.c("OAuthClientSecret", connString.OAuthClientSecret);
                _connectionObj.c("OAuthJWTCert", connString.OAuthJWTCert);
                _connectionObj.c("OAuthJWTCertPassword", connString.OAuthJWTCertPassword);
                _connectionObj.c("OAuthJWTCertSubject", connString.OAuthJWTCertSubject);
                _connectionObj.c("OAuthJWTCertType", connString.OAuthJWTCertType);
                _connectionObj.c("OAuthJWTIssuer", connString.OAuthJWTIssuer);
                _connectionObj.c("OAuthJWTSubject", connString.OAuthJWTSubject);
                _connectionObj.c("Offline", connString.Offline.ToString());
                _connectionObj.c("Other", connString.Other);
                _connectionObj.c("Pagesize", connString.Pagesize);
                _connectionObj.c("Profile", connString.Profile);
                _connectionObj.c("ProxyAuthScheme", connString.ProxyAuthScheme);
                _connectionObj.c("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
                _connectionObj.c("ProxyPassword", connString.ProxyPassword);
                _connectionObj.c("ProxyPort", connString.ProxyPort);
                _connectionObj.c("ProxyServer", connString.ProxyServer);
                _connectionObj.c("ProxySSLType", connString.ProxySSLType);
                _connectionObj.c("ProxyUser", connString.ProxyUser);
                _connectionObj.c("QueryCache", connString.QueryCache);
                _connectionObj.c("Readonly", connString.Readonly.ToString());
                _connectionObj.c("SamplingLevel", connString.SamplingLevel);
                _connectionObj.c("SSLCert", connString.SSLCert);
                _connectionObj.c("Tables", connString.Tables);
                _connectionObj.c("Timeout", connString.Timeout);
                _connectionObj.c("Verbosity", connString.Verbosity);

        // Only "_persist" entries from the saved persist string are copied onto the connection,
        // and their values are trimmed; they are applied after the connection string values and
        // before the connection opens.
        if (!string.IsNullOrEmpty(_persistString)) {
          PersistStringReader hashtable = CommandFactory.o(_persistString);
          KeyEnumerator it = hashtable.j();
          while (it.vO()) {
            string pKey = it.vn() as string;
            if (!string.IsNullOrEmpty(pKey) && pKey.StartsWith("_persist")) {
              string pValue = hashtable.m(pKey) as string;
              if (pValue != null) pValue = pValue.Trim();
              _connectionObj.c(pKey, pValue);
            }
          }
        }


        // The connection is opened only after all attributes are set, so every setting above
        // applies to this session.
        _connectionObj.GH();

      }
      catch (ArgumentException) {
        throw;
      }
      catch (DbException) {
        throw;
      }
      catch (Exception e) {
        throw ErrorTranslator.p(e);
      }
    }

    /// <summary>
    /// Provides the attributes required to control the display of connection properties in the Properties grid.
    /// </summary>
    /// <returns>The attributes required to control the display of connection properties in the Properties grid</returns>
    public static System.Attribute GetMyBrowsableAttribute() {
      var ab = new MyBrowsableAttribute();
      return ab;
    }

    /// <summary>
    /// Returns the current persist string for all of the connection's current properties
    /// </summary>
    /// <returns>The current string for this connection object</returns>
    private string GetPersistFromConnection() {
      StringBuilder tmpStringBuilder = new StringBuilder();
      ItemEnumerator<string> keys = _connectionObj.GX().d();
      try
      {
        while (keys.MoveNext())
        {
          string key = keys.Current;
          if (!string.IsNullOrEmpty(key) && key.StartsWith("_persist"))
          {
            // Each entry is written as key=value; with a trailing semicolon, matching the format
            // Open reads back.
            tmpStringBuilder.Append(key + CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS + CommandFactory.x(_connectionObj.b(key)) + CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR);
          }
        }
      }
      finally
      {
        IDisposable disposable = keys as IDisposable;
        if (disposable != null)
        {
          disposable.Dispose();
        }
      }
      return tmpStringBuilder.ToString();
    }

    public bool OpenCreateSchemaForm() {
      CreateSchemaDialog createForm = new CreateSchemaDialog();
      if (OperationRegistry.RequiredSchemas == null) {
        return false;
      }

      foreach (string tableName in OperationRegistry.RequiredSchemas) {
        // When the connection returns a catalog name, only descriptions found in that catalog are
        // added; otherwise the default catalog supplies every description.
        if (!StringHelper2.wU(_connectionObj.So())) {
          string procedureDescription = SchemaCatalog.GetCatalog(_connectionObj.So()).GetValue(tableName.ToUpper());
          if (!StringHelper2.wU(procedureDescription)) {
                        createForm.K(SchemaFormBuilder.U("EvdeFen Excel Add-In for Google Analytics 2015", procedureDescription, "GoogleAnalytics"));
          }
        } else {
                    createForm.K(SchemaFormBuilder.U("EvdeFen Excel Add-In for Google Analytics 2015", SchemaCatalog.GetDefault().GetValue(tableName.ToUpper()), "GoogleAnalytics"));
        }
      }

      createForm.f(this.form_DefineTable);
      // The flag is reset before the dialog opens so the result reflects only what the apply
      // handler does during this dialog.
      _executeCreateSchemaTableSuccess = false;
      createForm.ShowDialog();
      return _executeCreateSchemaTableSuccess;
    }

    /// <summary>
    /// Judge if this connection has CreateSchemaTable Procedure.
    /// </summary>
    /// <returns></returns>
    public static bool HaveCreateSchemaProcedure() {
      return OperationRegistry.RequiredSchemas != null && OperationRegistry.RequiredSchemas.Length > 0;
    }

    /// <summary>
    /// Judge if can update view
    /// </summary>
    /// <returns></returns>
    public static bool CanUpdateView() {
      return OperationRegistry.DefaultOptions.W("CanUpdateView", false);
    }

    /// <summary>
    /// Get Identifier Open Quote
    /// </summary>
    /// <returns></returns>
    public static string GetIdentifierOpenQuote() {
      string val = OperationRegistry.DefaultOptions.g("IdentifierOpenQuote","[");
      return val;
    }
    /// <summary>
    /// Get Identifier Close Quote
    /// </summary>
    /// <returns></returns>
    public static string GetIdentifierCloseQuote() {
      string val = OperationRegistry.DefaultOptions.g("IdentifierCloseQuote", "]");
      return val;
    }

    /// <summary>
    /// Event handler for form apply button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void form_DefineTable(object sender, SchemaDialogEventArgs e) {
      try {
        List<ParameterValue> parameterList = new List<ParameterValue>();
        foreach (string key in e.r().Keys) {
          parameterList.Add(new ParameterValue(key, e.r()[key]));
        }
        // A failure here is shown in the dialog through the event arguments rather than thrown,
        // and the success flag stays false.
        this.ExecuteQuery(e.q(), parameterList, true);
        e.h(true);
        _executeCreateSchemaTableSuccess = true;
      } catch (Exception ex) {
        e.r(ex.Message);
      }
    }

    #region License Handling

    /// <summary>
    /// License has been validated, and it is a trial version
    /// </summary>
    /// <returns>A boolean value representing evaluation mode</returns>
    public static bool IsTrialVersion() {
      bool isTrialVersion = false;
      bool isFreeVersion = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
      return isTrialVersion;
    }

    /// <summary>
    /// License has been validated and it is a free license, which does not allow deletes, inserts, updates
    /// </summary>
    /// <returns>A boolean value representing the level of license privileges</returns>
    public static bool IsFreeVersion() {
      bool isTrialVersion = false;
      bool isFreeVersion = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
      return isFreeVersion;
    }

    /// <summary>
    /// Check the license
    /// </summary>
    private static void CheckLicense() {
      bool isTrialVersion = false;
      bool isFreeVersion = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
    }

    /// <summary>
    /// Verify if the license has expired
    /// Throw an exception if the license has expired or is unavailable
    /// </summary>
    /// <returns></returns>
    private static void CheckLicense(ref bool isTrialVersion, ref bool isFreeVersion) {
      int daysLeft = -1;
      string msg = "";
      bool isValid = LicenseManager.m(out msg, out daysLeft);
      if (!isValid) {
        if (string.IsNullOrEmpty(msg)) {
          msg = LocalizedExceptions.T("The license for this product has already expired or is not valid", new object[0]);
        }
                // A message box is shown before the exception is thrown, so an invalid licence
                // always shows a dialog to the user as well as raising an error.
                System.Windows.Forms.MessageBox.Show(msg, LocalizedExceptions.T("{0} Excel Add-In", new object[0]), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        throw LocalizedExceptions.b("LicenseException:", msg, new object[0]);
      }
      // The licence counts as trial only while 1 to 30 days remain; 0, negative or more than 30
      // days count as not trial.
      if (daysLeft > 0 && daysLeft <= 30) {
        isTrialVersion = true;
      } else {
        isTrialVersion = false;
      }

      // The licence type is read from the message returned by the licence check; only an exact
      // "FREE" counts as a free licence.
      string licVer = LicenseTypeResolver.kI(msg);
      if ("FREE".Equals(licVer)) {
        isFreeVersion = true;
      } else {
        isFreeVersion = false;
      }
    }

    #endregion
    #endregion

    #endregion
  }
}
