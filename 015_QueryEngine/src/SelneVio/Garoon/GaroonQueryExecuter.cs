/*
 * Runs SQL text and stored procedures for a spreadsheet add-in through a
 * GaroonExcelAddInConnection and turns each result set into a DataTable, raising events for the
 * schema, for each row and at the end. Open builds the connection once, from the connection-string
 * builder plus any "_persist" entries in the saved persist string. Queries, connection tests and
 * schema lookups then rebuild that persist string from the connection's own settings, so
 * GetPersistString returns the latest state for the next Open. Queries run before Open fall back
 * to a static default connection shared by all instances. Select, stored-procedure and Open calls
 * first check the license, which can show a message box and throw.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using QueryEngine;

namespace SelneVio.Garoon
{
  public class GaroonQueryExecuter
  {
    /// <summary>
    /// Separator and key/value marker of the persist string that GetPersistFromConnection writes,
    /// in the form "key=value;key=value;".
    /// </summary>
    private const char CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR = ';';
    private const char CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS    = '=';
    
    /// <summary>
    /// Static, so one instance serves every executer; ExecuteQuery uses it whenever this instance
    /// has not been opened yet.
    /// </summary>
    private static GaroonExcelAddInConnection   DEFAULT_CONNECTION = new GaroonExcelAddInConnection(new ConnectionParams());

        private GaroonExcelAddInConnection _connectionObj;
        /// <summary>
        /// Created lazily by AddBatch and dropped by ClearBatch; null means no batch is pending.
        /// </summary>
        private IValueStore _batchOperationMgr;
        /// <summary>
        /// Parsed from the first SQL text added after ClearBatch; every later AddBatch must pass
        /// the same text.
        /// </summary>
        private ColumnCheck _batchQuery = null;

        public event EventHandler<DataRowChangeEventArgs> GetRecord;
        public event EventHandler<DataTableClearEventArgs> GetSchema;
        public event EventHandler QueryFinished;

    /// <summary>
    /// Sets the language once, before any instance exists, so localized messages from the license
    /// check use it.
    /// </summary>
    static GaroonQueryExecuter(){
        CultureInitializer.SetLanguage("jp");
    }
    
    public GaroonQueryExecuter() {
    }
    
    /// <summary>
    /// Parameters are used only when both arrays are non-null and of equal length; otherwise the
    /// query runs with no parameters and no error, e.g. two names with one value.
    /// </summary>
    public DataTable DoSelect(string queryString, string[] paramNames, string[] paramValues)
    {
      IResultSet set = null;
      try
      {
        CheckLicense();
				ParameterList parms = new ParameterList();

        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int j = 0; j < paramNames.Length; j++) {
            QueryParameter2 p = new QueryParameter2(paramNames[j], paramValues[j]);
            parms.Add(p);
          }
        }    
        
        set = ExecuteQuery(queryString, parms, false);
        // GetTable reads every row before the finally block closes the result set.
        return GetTable(set);
      }
      finally
      {
        if (set != null)
        {
          set.Close();
        }
      }
    }
    
    /// <summary>
    /// Insert, delete and update all share ExecuteNonQuery and, unlike DoSelect, do not check the
    /// license themselves.
    /// </summary>
    public int DoInsert(string insertString, string[] paramNames, string[] paramValues)
    {
        int rowsAffected = ExecuteNonQuery(insertString, paramNames, paramValues);
        return rowsAffected;
    }

    public int DoDelete(string deleteString, string[] paramNames, string[] paramValues)
    {
        int rowsAffected = ExecuteNonQuery(deleteString, paramNames, paramValues);
        return rowsAffected;
    }

    public int DoUpdate(string updateString, string[] paramNames, string[] paramValues)
    {
        int rowsAffected = ExecuteNonQuery(updateString, paramNames, paramValues);
        return rowsAffected;
    }

    /// <summary>
    /// Same path as DoSelect, except the text is run as a stored procedure.
    /// </summary>
    public DataTable DoStoredProcedure(string storedProcedure, string[] paramNames, string[] paramValues) {
            IResultSet set = null;
            try
            {
                CheckLicense();
                ParameterList parms = new ParameterList();

                if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
                  for (int j = 0; j < paramNames.Length; j++) {
                    QueryParameter2 p = new QueryParameter2(paramNames[j], paramValues[j]);
                    parms.Add(p);
                  }
                }    
                
                set = ExecuteQuery(storedProcedure, parms, true);
                return GetTable(set);
          }
          catch {
           // Rethrows unchanged; the finally block still closes the result set.
           throw;
          }
          finally
            {
              if (set != null)
              {
                 set.Close();
              }
            }
   }

    /// <summary>
    /// Needs an opened connection; a successful test also refreshes the persist string.
    /// </summary>
    public void TestConnection() {
      if (_connectionObj == null) {
        throw ErrorFactory.CreateException("QueryException", "Connection could not be tested: Connection not open.");
      }
      
      if (!_connectionObj.DataConnection.IsOpen()) {
        throw ErrorFactory.CreateException("QueryException", "Connection could not be tested: Connection not open.");
      }
      
      _connectionObj.DataConnection.Test();
      _persistString = GetPersistFromConnection();
    }

    public Hashtable GetLastResult() {
      if (_connectionObj == null) {
        throw ErrorFactory.CreateException("QueryException", "Connection could not be tested: Connection not open.");
      }
      
      // Needs only a connection object, not an open one, unlike TestConnection.
      Hashtable lastQuery = _connectionObj.GetLastResult();
      return lastQuery;
    }

    public DataTable GetSchemaTable(String collection, String[] restrictions) {
      if (_connectionObj == null) {
        throw ErrorFactory.CreateException("QueryException", "Connection could not be tested: Connection not open.");
      }
      
      // Reading schema can change connection settings, so the persist string is rebuilt
      // afterwards.
      DataTable ret = _connectionObj.GetSchema(collection, restrictions);
      _persistString = GetPersistFromConnection();
      return ret;
    }

    public DbConnectionStringBuilder GetStringBuilder() {
      // Returns a fresh builder each time; it is not the one SetConnectionString and Open use.
      return new GaroonConnectionStringBuilder();
    }

    #region Privates

    private int ExecuteNonQuery(string queryString, string[] paramNames, string[] paramValues) {
        IResultSet set = null;
        try
        {
          ParameterList parms = new ParameterList();

          if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
            for (int j = 0; j < paramNames.Length; j++) {
              QueryParameter2 p = new QueryParameter2(paramNames[j], paramValues[j]);
              parms.Add(p);
            }
          }    
          
          set = ExecuteQuery(queryString, parms, false);
          _persistString = GetPersistFromConnection();
          // The field count of the returned result set is taken as the affected-row count.
          int rowsAffected = set.GetFieldCount();

          // Negative counts become zero, e.g. -1 returns 0 while 3 returns 3.
          return rowsAffected > -1 ? rowsAffected : 0;
        }
        catch
        {
          throw;
        }
        finally
        {
          if (set != null)
          {
            set.Close();
          }
        }
    }
        
    /// <summary>
    /// Picks this instance's connection, or the shared default before Open, and builds the command
    /// with KeyInfo behavior.
    /// </summary>
    private IResultSet ExecuteQuery(String sql, ParameterList parameterList, bool isStoredProcedure)
    {
      GaroonExcelAddInConnection conn;
      if (_connectionObj == null) {
        conn = DEFAULT_CONNECTION;
      }
      else {
        conn = _connectionObj;
      }
      
      CommandBase cmd = conn.CreateStatement(isStoredProcedure? CommandType.StoredProcedure : CommandType.Text, sql);
      int commandFlags = cmd.GetSupportFlags();
      
      // With only the default connection, a command whose support flags have the bit of value 2
      // set is refused.
      if (_connectionObj == null && ((commandFlags & 2) > 0)) {
        throw ErrorFactory.CreateException("QueryException", "Connection could not be tested: Connection not open.");
      }
      
      // Allow KeyInfo to be retrieved for use when updating
      cmd.SetBehavior(ConnectionHelper.ToBehavior(CommandBehavior.KeyInfo));
      IResultSet set = cmd.ExecuteResultSet(parameterList);

      // For result sets that provide flags, IsReadOnly is called once per statement after the
      // first in the SQL text, e.g. twice for three statements.
      if (set is IFlagProvider) {
          ColumnCheck[] queries = ColumnCheck.SplitQueries(sql);
          IFlagProvider mset = set as IFlagProvider;
          
          for (int i = 0; i < queries.Length - 1; i++) {
            mset.IsReadOnly();
          }
      }

      // Persist string is rebuilt after every execution, so GetPersistString reflects the latest
      // state.
      _persistString = GetPersistFromConnection();
      return set;
    }
    
   
    private DataTable GetTable(IResultSet set) {
      // Column metadata is built first; its rows drive the output columns, and it is also what
      // GetSchema listeners receive.
      DataTable schemaTable = DataTableBuilder.BuildSchemaTable(set.GetColumns(), "EXCEL_ADDIN_DATA", true);

      DataTable retValue = new DataTable();
      string[] columnNames = new string[schemaTable.Rows.Count];
      int[] columnTypes = new int[schemaTable.Rows.Count];
      for (int i = 0; i < schemaTable.Rows.Count; i++) {
        DataRow schemaRow = schemaTable.Rows[i];
        String colName = schemaRow["ColumnName"] as string;
        String colRealName = colName;

        int j = 1;
        // Duplicate names get a counter starting at 2: columns "Name", "Name", "Name" become
        // "Name", "Name2", "Name3".
        while (retValue.Columns.Contains(colRealName)) {
          colRealName = colName +  (++j);
        }
        
        DataColumn col = new DataColumn(colRealName);
        columnNames[i] = colRealName;
        columnTypes[i] = (int) schemaRow["NonVersionedProviderType"];
        Type colType = schemaRow["DataType"] as Type;

        // Date, time and Guid columns are typed object because their cells are later filled with
        // strings or OLE Automation doubles, not the original types.
        if(colType == typeof(System.DateTime) ||
           colType == typeof(System.TimeSpan) ||
           colType == typeof(System.Guid))
        {
          col.DataType = typeof(object);
        }
        else
        {
          col.DataType = colType;
        }
        
        retValue.Columns.Add(col);
      }

      if (GetSchema != null) {
        GetSchema(this, new System.Data.DataTableClearEventArgs(schemaTable));
      }

      object data = null;
      while (set.IsClosed())
      {
        DataRow newRow = retValue.NewRow();
        for (int i = 0; i < columnNames.Length; i++) {
          data = set.GetValueAt(i);
          // Null values become DBNull so the row accepts them in typed columns.
          if (data == null) {
            newRow[i] = DBNull.Value;
          }
          else {
            Type dataType = data.GetType();

            if (data.GetType().Equals(typeof(DateTimeValue)))
            {
              DateTimeValue dateTimeValue = data as DateTimeValue;
              // For provider type 17 the value's ticks become a TimeSpan, stored as its string
              // form.
              if (columnTypes[i] == 17) {
                System.TimeSpan timeData = new System.TimeSpan(dateTimeValue.ToDateTime().Ticks);
                newRow[i] = timeData.ToString();
              } else {
                System.DateTime datetimeData = dateTimeValue.ToDateTime();
                // Dates before 1900 stay as text; later ones become OLE Automation dates, e.g.
                // 1900-01-01 becomes 2.0.
                if (datetimeData.Year < 1900) {
                  newRow[i] = data.ToString();
                } else {
                  newRow[i] = datetimeData.ToOADate();
                }
              }
            } else if (data.GetType().Equals(typeof(System.Guid)) || 
                       data.GetType().Equals(typeof(System.TimeSpan))) {
              newRow[i] = data.ToString();
            } else {
              newRow[i] = data;
            }
          }
        }

        retValue.Rows.Add(newRow);
        // GetRecord fires after the row is added to the table, once per row.
        if (GetRecord != null) {
          GetRecord(this, new System.Data.DataRowChangeEventArgs(newRow, System.Data.DataRowAction.Add));
        }
      }
      
      // When the result has a primary key, its first column is moved to the front.
      if (retValue.PrimaryKey != null && retValue.PrimaryKey.Length > 0) {
          retValue.PrimaryKey[0].SetOrdinal(0);
      }

      if (QueryFinished != null) {
        QueryFinished(this, new System.EventArgs());
      }

      // License is checked after all rows and events; a failure throws and discards the table
      // already built.
      CheckLicense();
      return retValue;
    }

    #endregion

        #region Connection Handling

        public string GetPersistString() {
            return _persistString;
        }

        /// <summary>
        /// Names of the three Open properties that hold passwords.
        /// </summary>
        public string[] GetEncryptProperties() {
            string[] encryptedArr = new string[] {
"FirewallPassword","ProxyPassword","SSLClientCertPassword"};
                return encryptedArr;
        }

        /// <summary>
        /// Takes effect only at the next Open that creates the connection; once a connection object
        /// exists, Open reuses it and ignores these values.
        /// </summary>
        public void SetConnectionString(String connnectionString, String persistString) {
            connString.ConnectionString = connnectionString;

            _persistString = persistString;
        }
        
        public bool IsOpen() {
          if (_connectionObj == null) {
            return false;
          }
          return _connectionObj.DataConnection.IsOpen();
        }

        /// <summary>
        /// Disconnects but keeps the connection object, so a later Open reconnects it with the same
        /// settings.
        /// </summary>
        public void Close() {
        try
        {
            if (_connectionObj != null) {
              _connectionObj.Disconnect();
            }
        }
        catch(Exception xX) {
          throw ExceptionTranslator.Translate(xX);
        }
        }

        /// <summary>
        /// Builds the connection only on first use, then initializes and connects on every call.
        /// </summary>
        public void Open() {
            try
            {
                CheckLicense();
                if (_connectionObj == null) {

                    ConnectionParams properties = new ConnectionParams();
                    properties.Add("AutoCache", connString.AutoCache.ToString());
            properties.Add("BasicAuthPassword", connString.BasicAuthPassword.ToString());
            properties.Add("BasicAuthUser", connString.BasicAuthUser.ToString());
            properties.Add("CacheConnection", connString.CacheConnection.ToString());
            properties.Add("CacheLocation", connString.CacheLocation.ToString());
            properties.Add("CacheMetadata", connString.CacheMetadata.ToString());
            properties.Add("CacheProvider", connString.CacheProvider.ToString());
            properties.Add("CacheTolerance", connString.CacheTolerance.ToString());
            properties.Add("FirewallPassword", connString.FirewallPassword.ToString());
            properties.Add("FirewallPort", connString.FirewallPort.ToString());
            properties.Add("FirewallServer", connString.FirewallServer.ToString());
            properties.Add("FirewallType", connString.FirewallType.ToString());
            properties.Add("FirewallUser", connString.FirewallUser.ToString());
            properties.Add("Location", connString.Location.ToString());
            properties.Add("Logfile", connString.Logfile.ToString());
            properties.Add("MaxLogFileCount", connString.MaxLogFileCount.ToString());
            properties.Add("MaxLogFileSize", connString.MaxLogFileSize.ToString());
            properties.Add("MaxRows", connString.MaxRows.ToString());
            properties.Add("Offline", connString.Offline.ToString());
            properties.Add("Other", connString.Other.ToString());
            properties.Add("Pagesize", connString.Pagesize.ToString());
            properties.Add("Password", connString.Password.ToString());
            properties.Add("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
            properties.Add("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
            properties.Add("ProxyExceptions", connString.ProxyExceptions.ToString());
            properties.Add("ProxyPassword", connString.ProxyPassword.ToString());
            properties.Add("ProxyPort", connString.ProxyPort.ToString());
            properties.Add("ProxyServer", connString.ProxyServer.ToString());
            properties.Add("ProxySSLType", connString.ProxySSLType.ToString());
            properties.Add("ProxyUser", connString.ProxyUser.ToString());
            properties.Add("Readonly", connString.Readonly.ToString());
            properties.Add("SSLClientCert", connString.SSLClientCert.ToString());
            properties.Add("SSLClientCertPassword", connString.SSLClientCertPassword.ToString());
            properties.Add("SSLClientCertSubject", connString.SSLClientCertSubject.ToString());
            properties.Add("SSLClientCertType", connString.SSLClientCertType.ToString());
            properties.Add("SSLServerCert", connString.SSLServerCert.ToString());
            properties.Add("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
            properties.Add("Tables", connString.Tables.ToString());
            properties.Add("Timeout", connString.Timeout.ToString());
            properties.Add("URL", connString.URL.ToString());
            properties.Add("UseClientSidePaging", connString.UseClientSidePaging.ToString());
            properties.Add("User", connString.User.ToString());
            properties.Add("Verbosity", connString.Verbosity.ToString());
            properties.Add("Views", connString.Views.ToString());

                     // Only "_persist" keys from the saved string are added, with values trimmed,
                     // after the builder's properties.
                     if (string.IsNullOrEmpty(_persistString) == false) {
                        ConnectionParams ht = ConnectionHelper.ParsePersistString(_persistString);
                        IValueHolder e = ht.GetKeyEnumerator();
                        while (e.MoveNext()) {
                            String key  = e.GetCurrent() as string;
                            if (!string.IsNullOrEmpty(key) && key.StartsWith("_persist")) {
                                String value = ht.Get(key) as string;
                                if (value != null){
                                    value = value.Trim();
                                }
                                properties.Add(key, value);
                            }
                        }
                    }
                    _connectionObj = new GaroonExcelAddInConnection(properties);
                    
                }
                
                _connectionObj.Initialize();
                _connectionObj.EstablishConnection();
            }
            catch (System.ArgumentException) {
                throw;
          }
          catch (DbException) {
            throw;
          }
            catch (System.Exception xX) {
                throw ExceptionTranslator.Translate(xX);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the persist string from the connection's "_persist" settings; with no
        /// connection it returns an empty string.
        /// </summary>
        private string GetPersistFromConnection() {
            StringBuilder sb = new StringBuilder();
            if (_connectionObj != null) {
                ItemEnumerator<string> iter = _connectionObj.DataConnection.GetSettings().GetKeyEnumerator();
                try {
                    while (iter.MoveNext()) {
                        string o = iter.Current;
                        if (!string.IsNullOrEmpty(o) && o.StartsWith("_persist")) {
                            // Each value is encoded before it is appended, and every entry ends
                            // with the separator, so the string ends with ';' when not empty.
                            sb.Append(o + CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS + ConnectionHelper.EncodeValue(_connectionObj.DataConnection.GetSetting(o)) + CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR);
                        }
                    }
                }
                finally {
                    // The settings enumerator is disposed even if reading a setting throws.
                    if (iter != null) {
                        ((IDisposable)iter).Dispose();
                    }
                }
            }
            return sb.ToString();
        }
        #endregion
        
            private GaroonConnectionStringBuilder connString = new GaroonConnectionStringBuilder();
            private string _persistString = string.Empty;
        
      // GetMyBrowsableAttribute
            public static Attribute GetMyBrowsableAttribute() {
                return new MyBrowsableAttribute();
            }
        
      // OpenCreateSchemaForm
        public bool OpenCreateSchemaForm() {
            // Returns false at once when no schema procedures are configured.
            string[] sprocNames = ConfigurationLookup.Current.GetStrings(SettingKey.CreateSchemaProcedures) ;
            CreateSchemaForm f = new CreateSchemaForm();
            if (sprocNames == null) {
                return false;
            }

            foreach (string sprocName in sprocNames) {
                string capSprocName = ConfigurationLookup.Current.GetValue(SettingKey.SchemaCatalogName);
                // With a catalog name configured, a procedure is listed only if that catalog has a
                // description for its upper-cased name; otherwise the Garoon catalog is used
                // without that check.
                if (!StringHelper.IsNullOrEmpty(capSprocName))
                {
                    string spDesc = SchemaCatalog.GetCatalog(capSprocName).GetFile(sprocName.ToUpper());
                    if (!StringHelper.IsNullOrEmpty(spDesc))
                    {
                        f.AddProcedure(DialogOptions.Create("EvdeFen Excel Add-In for Garoon 2019J", spDesc, "Garoon"));
                    }
                }
                else
                {
                    f.AddProcedure(DialogOptions.Create("EvdeFen Excel Add-In for Garoon 2019J", SchemaCatalog.GetGaroonCatalog().GetFile(sprocName.ToUpper()), "Garoon"));
                }
            }

            f.SetDefineTableHandler(new EventHandler<CreateSchemaEventArgs>(form_DefineTable));
            // Flag is reset before the modal dialog; form_DefineTable sets it while the dialog is
            // open, and its value is returned once the dialog closes.
            _executeCreateSchemaTableSuccess = false;
            f.ShowDialog();
            return _executeCreateSchemaTableSuccess;
        }
 
        /// <summary>
        /// True only when at least one schema procedure is configured.
        /// </summary>
        public static bool HaveCreateSchemaProcedure() {
            string[] sprocNames = ConfigurationLookup.Current.GetStrings(SettingKey.CreateSchemaProcedures);
            return (sprocNames != null && sprocNames.Length > 0);
        }

        public static string GetIdentifierOpenQuote() {

            // Falls back to "[" and, for the close quote, "]" when no setting exists.
            return  ConfigurationLookup.Current.GetString(SettingKey.IdentifierOpenQuote, "[");
        }

        public static string GetIdentifierCloseQuote() {
            return ConfigurationLookup.Current.GetString(SettingKey.IdentifierCloseQuote, "]");
        }

       private bool _executeCreateSchemaTableSuccess = false;
            /// <summary>
            /// Runs the chosen procedure; errors go into the event args as a message, not thrown,
            /// so the dialog stays open.
            /// </summary>
            private void form_DefineTable(object sender, CreateSchemaEventArgs e) {
            try {
              ParameterList parms = new ParameterList();

              // Every entry in the event's parameter map becomes one query parameter.
              foreach (string key in e.GetParameters().Keys) {
                QueryParameter2 p = new QueryParameter2(key, e.GetParameters()[key]);
                parms.Add(p);
              }    
              
              ExecuteQuery(e.GetProcedureSql(), parms, true);
              e.SetSucceeded(true);
                _executeCreateSchemaTableSuccess = true;
            } catch (System.Exception xX) {
              e.SetErrorMessage(xX.Message);
            }
        }

    public void AddBatch(string sql, string[] paramNames, string[] paramValues) {
      if (_batchQuery == null) {
        _batchQuery = ColumnCheck.Parse(sql);
      } else {
        // Text must match the batch's first SQL as StringHelper.AreEqual compares it; otherwise
        // the call throws and nothing is stored.
        if(!StringHelper.AreEqual(_batchQuery.GetSql(), sql)) {
          throw new System.Exception(string.Format("The \"{0}\" query is not matched with previous \"{1}\" query.", sql, _batchQuery.GetSql()));
        }
      }

      ParameterList parms = new ParameterList();
      // Unlike the other methods, no length check is made: paramValues must have at least as many
      // entries as paramNames.
      if(paramNames != null) {
         for(int i = 0; i < paramNames.Length; i++) {
          parms.Add(new QueryParameter2(paramNames[i], paramValues[i]));
        }
      }
     
      // The batch manager is created on the first query added after ClearBatch, so its target
      // comes from that query.
      if (_batchOperationMgr == null) {
        // Needs an opened connection at this point.
        _batchOperationMgr = _connectionObj.DataConnection.CreateBatchManager(_batchQuery.GetTarget());
      }
      
      // Each call stores one parameter set for the batch's parsed query.
      _batchOperationMgr.StoreWith(_batchQuery, parms);
    }

    /// <summary>
    /// Clears and drops the batch manager and the query, so the next AddBatch starts a new batch
    /// with new SQL text.
    /// </summary>
    public void ClearBatch() {
      if (_batchOperationMgr != null) {
        _batchOperationMgr.Clear2();
        _batchOperationMgr = null;
      }

      _batchQuery = null;
    }

    /// <summary>
    /// Returns 0 when nothing was added; otherwise the sum of the entries from GetKeys, e.g. 1, 0
    /// and 1 give 2.
    /// </summary>
    public int ExecuteBatch() {
      int ret = 0;
      if (_batchOperationMgr != null) {
        int[] r = _batchOperationMgr.GetKeys();

        Exception ex = null;
        // Every entry is summed before the first stored error is thrown, so later errors are
        // dropped; the batch itself is not cleared.
        for (int i = 0; i < r.Length; i++) {
          ret += r[i];
          Exception currentException = _batchOperationMgr.GetError(i);

          if (currentException != null && ex == null) {
            ex = currentException;
          }
        }
        if (ex != null) {
          throw ex;
        }
      }

      return ret;
    }
    
    public static bool IsTrialVersion() {
      bool licenseIsTrial = false;
      bool licenseIsFree = false;
      CheckLicense(ref licenseIsTrial, ref licenseIsFree);
      return licenseIsTrial;
    }

    public static bool IsFreeVersion() {
      bool licenseIsTrial = false;
      bool licenseIsFree = false;
      CheckLicense(ref licenseIsTrial, ref licenseIsFree);
      return licenseIsFree;
    }
    
    private static void CheckLicense() {
      bool licenseIsTrial = false;
      bool licenseIsFree = false;
      CheckLicense(ref licenseIsTrial, ref licenseIsFree);
    }

    /// <summary>
    /// Throws when the license is not valid; otherwise reports a trial when the days left are
    /// between 1 and 30.
    /// </summary>
    private static void CheckLicense(ref bool licenseIsTrial, ref bool licenseIsFree) {
        int daysLeft = -1;
        
        string warningMessage = "";
        // An invalid license with no warning text gets a localized default message.
        bool valid = LicenseValidator.Validate(out warningMessage, out daysLeft);
        if (!valid) {
          
          if (string.IsNullOrEmpty(warningMessage)) {
            warningMessage = ErrorFactory.GetLocalizedMessage("The license for this product has already expired or is not valid");
          }
          
          // The message box blocks until dismissed, then the license exception is thrown with the
          // same text.
          MessageBox.Show(warningMessage, ErrorFactory.GetLocalizedMessage("{0} Excel Add-In", new object[]{"EvdeFen Garoon"}), MessageBoxButtons.OK, MessageBoxIcon.Error);
          throw ErrorFactory.CreateException("LicenseException:", warningMessage);
        }
        
        // Examples: 30 days left marks a trial; 31 or 0 does not.
        if (0 < daysLeft && daysLeft <= 30) {
          licenseIsTrial = true;
        }
        else {
          licenseIsTrial = false;
        }
        licenseIsFree = false;
    }
  }
}
