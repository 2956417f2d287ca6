/*
 * Runs SQL text and stored procedures over a connection it builds from connection-string settings,
 * and turns result readers into DataTables for the caller. Open copies each builder property onto
 * the inner connection, then replays "_persist"-prefixed keys from a saved persist string. After
 * queries, schema calls and connection tests, the current "_persist" properties are written back
 * into that string, which GetPersistString returns. Select and procedure calls pair name and value
 * arrays into a ParameterList, execute, and convert rows in GetTable, raising GetSchema, GetRecord
 * and QueryFinished as they go. Call SetConnectionString, then Open, before any query, because
 * ExecuteQuery throws while no connection object exists.
 */
namespace SelneVio.Twitter {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Data;
  using System.Data.Common;
  using System.Text;

  using TwitterConnector;

  /// <summary>
  /// Holds one connection object and a persist string, so one instance serves one connection at a
  /// time.
  /// </summary>
  public class TwitterQueryExecuter {
    
    /// <summary>
    /// Stays null until Open creates it. Every query, schema and test path checks it and throws a
    /// QueryException while it is null.
    /// </summary>
    private TwitterExcelAddInConnection _connectionObj = null;
    /// <summary>
    /// Receives the connection string in SetConnectionString. Open reads each named setting from
    /// this builder, so changes only take effect at the next Open.
    /// </summary>
    private TwitterConnectionStringBuilder connString = new TwitterConnectionStringBuilder();
	
    /// <summary>
    /// Separator and equals sign used by GetPersistFromConnection to write "key=value;" pairs.
    /// </summary>
    const char CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR = ';';
    const char CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS = '=';

    /// <summary>
    /// Works both ways: a value set by SetConnectionString is replayed in Open, and it is rebuilt
    /// from the live connection after each execution, schema call or test.
    /// </summary>
    private string _persistString = String.Empty;
    /// <summary>
    /// Cleared before the schema dialog opens and set only by form_DefineTable when its statement
    /// runs without throwing.
    /// </summary>
    private bool _executeCreateSchemaTableSuccess = false;

    public event System.EventHandler<DataRowChangeEventArgs> GetRecord;
    public event System.EventHandler<DataTableClearEventArgs> GetSchema;
    public event System.EventHandler QueryFinished;

    /// <summary>
    /// Runs once, before the type is first used, so the bootstrapper is set up before any query or
    /// license call.
    /// </summary>
    static TwitterQueryExecuter() {
      Bootstrapper.Initialize("jp");
    }

    /// <summary>
    /// Parameters are added only when both arrays are non-null and of equal length. With two names
    /// and one value the list stays empty and the query still runs, without parameters. The reader
    /// is closed in the finally block even when GetTable throws.
    /// </summary>
    public DataTable DoSelect(string queryString, string[] paramNames, string[] paramValues) {
      DataReaderResult resultSetObj = null;
      try {
        CheckLicense();
        ParameterList paramList = new ParameterList();
        if ((paramNames != null) && (paramValues != null) && (paramNames.Length == paramValues.Length)) {
          for (int i = 0; i < paramNames.Length; ++i) {
            Parameter paramObj = new Parameter(paramNames[i], paramValues[i]);
            paramList.Add(paramObj);
          }
        }
        resultSetObj = ExecuteQuery(queryString, paramList, false);
        return GetTable(resultSetObj);
      } finally {
        if (resultSetObj != null) {
          resultSetObj.Close();
        }
      }
    }

    /// <summary>
    /// Insert, delete and update share ExecuteNonQuery, so all three return the same clamped
    /// affected-row count.
    /// </summary>
    public int DoInsert(string insertString, string[] paramNames, string[] paramValues) {
      int recordsAffected = ExecuteNonQuery(insertString, paramNames, paramValues);
      return recordsAffected;
    }

    public int DoDelete(string deleteString, string[] paramNames, string[] paramValues) {
      int recordsAffected = ExecuteNonQuery(deleteString, paramNames, paramValues);
      return recordsAffected;
    }

    public int DoUpdate(string updateString, string[] paramNames, string[] paramValues) {
      int recordsAffected = ExecuteNonQuery(updateString, paramNames, paramValues);
      return recordsAffected;
    }

    /// <summary>
    /// Same steps as DoSelect, but the command is created with CommandType.StoredProcedure. The
    /// catch block rethrows unchanged, so callers see the original exception.
    /// </summary>
    public DataTable DoStoredProcedure(string storedProcedure, string[] paramNames, string[] paramValues) {
      DataReaderResult resultSetObj = null;
      try {
        CheckLicense();
        ParameterList paramList = new ParameterList();
        if ((paramNames != null) && (paramValues != null) && (paramNames.Length == paramValues.Length)) {
          for (int i = 0; i < paramNames.Length; ++i) {
            Parameter paramObj = new Parameter(paramNames[i], paramValues[i]);
            paramList.Add(paramObj);
          }
        }
        resultSetObj = ExecuteQuery(storedProcedure, paramList, true);
        return GetTable(resultSetObj);
      } catch {
        throw;
      } finally {
        if (resultSetObj != null) {
          resultSetObj.Close();
        }
      }
    }

    /// <summary>
    /// Needs a connection object that reports itself connected. After a successful test the persist
    /// string is refreshed, so any "_persist" values the test set are kept.
    /// </summary>
    public void TestConnection() {
      if (_connectionObj == null) {
        throw ExceptionFactory.ByErrorCode("QueryException", "Connection could not be tested: Connection not open.");
      }
      if (!_connectionObj.InnerConnection.IsConnected()) {
        throw ExceptionFactory.ByErrorCode("QueryException", "Connection could not be tested: Connection not open.");
      }
      _connectionObj.InnerConnection.TestConnection();
      _persistString = GetPersistFromConnection();
    }

    /// <summary>
    /// Checks only that a connection object exists, not that it is connected, before returning the
    /// connection's last result table.
    /// </summary>
    public Hashtable GetLastResult() {
      if (_connectionObj == null) {
        throw ExceptionFactory.ByErrorCode("QueryException", "Connection could not be tested: Connection not open.");
      }
      Hashtable result = _connectionObj.GetLastResult();
      return result;
    } 

    /// <summary>
    /// The persist string is refreshed after the schema call, because fetching metadata can change
    /// "_persist" properties on the connection.
    /// </summary>
    public DataTable GetSchemaTable(string collection, string[] restrictions) {
      if (_connectionObj == null) {
        throw ExceptionFactory.ByErrorCode("QueryException", "Connection could not be tested: Connection not open.");
      }
      DataTable schemaTable = _connectionObj.GetSchema(collection, restrictions);
      _persistString = GetPersistFromConnection();
      return schemaTable;
    }

    /// <summary>
    /// Returns a new empty builder, not the connString field, so editing it does not change this
    /// executer's settings.
    /// </summary>
    public DbConnectionStringBuilder GetStringBuilder() {
      DbConnectionStringBuilder connString = new TwitterConnectionStringBuilder();
      return connString;
    }

    /// <summary>
    /// Negative affected counts become 0. A reader reporting -1 gives 0, and one reporting 3 gives
    /// 3. The reader is closed in finally on both success and failure.
    /// </summary>
    private int ExecuteNonQuery(string queryString, string[] paramNames, string[] paramValues) {
      DataReaderResult resultSetObj = null;
      try {
        ParameterList paramList = new ParameterList();
        if ((paramNames != null) && (paramValues != null) && (paramNames.Length == paramValues.Length)) {
          for (int i = 0; i < paramValues.Length; ++i) {
            Parameter paramObj = new Parameter(paramNames[i], paramValues[i]);
            paramList.Add(paramObj);
          }
        }
        resultSetObj = ExecuteQuery(queryString, paramList, false);
        _persistString = GetPersistFromConnection();
        int recordsAffected = resultSetObj.GetRecordsAffected();
        return (recordsAffected > -1) ? recordsAffected : 0;
      } catch {
        throw;
      } finally {
        if (resultSetObj != null) {
          resultSetObj.Close();
        }
      }
    }

    /// <summary>
    /// Command behavior is KeyInfo, so the schema table carries key columns for GetTable. For a
    /// paged result the SQL is split into statements and the reader is advanced once fewer times
    /// than there are statements. Three statements give two NextResult calls, and the caller reads
    /// the third result.
    /// </summary>
    private DataReaderResult ExecuteQuery(string sql, ParameterList parameterList, bool isStoredProcedure) {
      if (_connectionObj == null) {
        throw ExceptionFactory.ByErrorCode("QueryException", "Connection could not be tested: Connection not open.");
      }
      QueryStatement cmdObj = _connectionObj.CreateStatement(
        (isStoredProcedure) ? (int) CommandType.StoredProcedure : (int) CommandType.Text, sql);
      cmdObj.SetLevel(ConnectionHelper2.FromCommandBehavior(CommandBehavior.KeyInfo));
      DataReaderResult resultSetObj = cmdObj.Execute(parameterList);
      if (resultSetObj is PagedResult) {
        CommandTextInfo[] queries = CommandTextInfo.Parse(sql);
        PagedResult concreteResultSet = resultSetObj as PagedResult;
        for (int i = 0; i < queries.Length - 1; ++i) {
          concreteResultSet.NextResult();
        }
      }
      _persistString = GetPersistFromConnection();
      return resultSetObj;
    }

    /// <summary>
    /// Column names, types and provider type codes come from the built schema table. The two arrays
    /// are indexed by column ordinal, matching the reader's GetValue order.
    /// </summary>
    private DataTable GetTable(DataReaderResult resultSetObj) {
      DataTable metadataTable = SchemaBuilder.BuildSchemaTable(resultSetObj.GetSchemaTable(), "EXCEL_ADDIN_DATA");
      DataTable dataTable = new DataTable();
      string[] columnNames = new string[metadataTable.Rows.Count];
      int[] providerType = new int[metadataTable.Rows.Count];
      for (int i = 0; i < metadataTable.Rows.Count; ++i) {
        DataRow row = metadataTable.Rows[i];
        string orignalColumnName = row["ColumnName"] as string;
        string columnName = orignalColumnName;
        int counter = 1;
        // Duplicate names get a numeric suffix starting at 2. Columns "Id", "Id", "Id" become
        // "Id", "Id2", "Id3".
        while (dataTable.Columns.Contains(columnName)) {
          columnName = orignalColumnName + (++counter);
        }
        DataColumn columnObj = new DataColumn(columnName);
        columnNames[i] = columnName;
        providerType[i] = (int) row["NonVersionedProviderType"];
        System.Type dataType = row["DataType"] as System.Type;
        // DateTime, TimeSpan and Guid columns are typed object, because the loop below stores
        // their values as doubles or strings, which a typed column would reject.
        if (dataType==typeof(DateTime) || dataType==typeof(TimeSpan) || dataType==typeof(Guid)){
          columnObj.DataType = typeof(object);
        } else {
          columnObj.DataType = dataType;
        }

        dataTable.Columns.Add(columnObj);
      }

      // Handlers get the metadata table, not the data table, and this fires before any row is
      // read.
      if (GetSchema != null) {
        GetSchema(this, new DataTableClearEventArgs(metadataTable));
      } 

      object currentValue = null;
      while (resultSetObj.Read()) {
        DataRow row = dataTable.NewRow();
        for (int i = 0; i < columnNames.Length; i++) {
          currentValue = resultSetObj.GetValue(i);
          // A null reader value becomes DBNull, since DataRow cells cannot hold null.
          if (currentValue == null) {
            row[i] = DBNull.Value;
          } else {
            System.Type type = currentValue.GetType();
            if (currentValue.GetType().Equals(typeof(ExcelDate))) {
              ExcelDate currentValue1 = currentValue as ExcelDate;
              // When the column's provider type is 17, the date's ticks are rebuilt as a TimeSpan
              // and stored as its string form.
              if (providerType[i]==17)
              {
                   TimeSpan timeSpan = new TimeSpan(currentValue1.ToDateTime().Ticks);
                   row[i] = timeSpan.ToString();               
              }
              else
              {            
                   DateTime currentValueAsDateTime = currentValue1.ToDateTime();
                   // Dates before 1900 are kept as the date object's text. Later dates become OLE
                   // Automation serial numbers, so 2000-01-01 is stored as 36526.0.
                   if (currentValueAsDateTime.Year<1900){
                      row[i] = currentValue.ToString();
                   } else {
                       row[i] = currentValueAsDateTime.ToOADate();
                   }
                  }
              }
            else {
                // Guid and TimeSpan values are stored as strings, to match the object-typed
                // columns set up above.
                if ((currentValue.GetType().Equals(typeof(Guid))) || (currentValue.GetType().Equals(typeof(TimeSpan)))){
                    row[i] = currentValue.ToString();                               
                }else{
                    row[i] = currentValue;
                }
            }   

          }
        }
        // The row is added before GetRecord fires, so handlers already find it in the table.
        dataTable.Rows.Add(row);
        if (GetRecord != null) {
          GetRecord(this, new DataRowChangeEventArgs(row, DataRowAction.Add));
        }
      }

      // When the table has a primary key, its first key column is moved to ordinal 0.
      if ((dataTable.PrimaryKey != null) && (dataTable.PrimaryKey.Length > 0)) {
        dataTable.PrimaryKey[0].SetOrdinal(0);
      }

      if (QueryFinished != null) {
        QueryFinished(this, new EventArgs());
      }

      // The license is checked again after all rows are read and every event has fired. A failure
      // here throws, and the table is not returned.
      CheckLicense();
      return dataTable;
    }
    
    /// <summary>
    /// Returns the last value set by SetConnectionString or rebuilt after an execution, schema call
    /// or test. It is empty until one of those runs.
    /// </summary>
    public string GetPersistString() {
      string result = _persistString;
      return result;
    }

    /// <summary>
    /// Names of the two password settings that Open passes to the connection, for callers that
    /// store them encrypted.
    /// </summary>
    public string[] GetEncryptProperties() {
      string[] result;
      result = new string[] { "FirewallPassword", "ProxyPassword" };
      return result;
    }

    /// <summary>
    /// Only stores values. Nothing reaches the connection until Open copies them over.
    /// </summary>
    public void SetConnectionString(string connnectionString, string persistString) {
      connString.ConnectionString = connnectionString;
      _persistString = persistString;
    }

    /// <summary>
    /// False when Open has never created a connection object; otherwise the inner connection's own
    /// state.
    /// </summary>
    public bool IsOpen() {
      bool result;
      if (_connectionObj == null) {
        result = false;
      } else {
        result = _connectionObj.InnerConnection.IsConnected();
      }
      return result;
    }

    /// <summary>
    /// The connection object is kept after Close, so a later Open reuses it. Any exception is
    /// wrapped as a DbException.
    /// </summary>
    public void Close() {
      try {
        if (_connectionObj != null) {
          _connectionObj.Close();
        }
      } catch(Exception ex) {
        throw ErrorWrapper.ToDbException(ex);
      }
    }
        
    /// <summary>
    /// The license is checked first, so a failed check throws before any connection object is
    /// created or changed.
    /// </summary>
    public void Open() {
      try {
        CheckLicense();
        if (_connectionObj == null) {
          _connectionObj = new TwitterExcelAddInConnection();
        }

        // Each builder setting is pushed as a string under its own property name, before the
        // persisted values are applied.
        _connectionObj.InnerConnection.SetConnectionProperty("AccountId", connString.AccountId.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("CallbackURL", connString.CallbackURL.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Location", connString.Location.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Logfile", connString.Logfile.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("MaxRateLimitDelay", connString.MaxRateLimitDelay.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("OAuthAccessToken", connString.OAuthAccessToken.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("OAuthAccessTokenSecret", connString.OAuthAccessTokenSecret.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("OAuthClientId", connString.OAuthClientId.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("OAuthClientSecret", connString.OAuthClientSecret.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Offline", connString.Offline.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Other", connString.Other.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Password", connString.Password.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxyPassword", connString.ProxyPassword.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxyPort", connString.ProxyPort.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxyServer", connString.ProxyServer.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxySSLType", connString.ProxySSLType.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("ProxyUser", connString.ProxyUser.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Readonly", connString.Readonly.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("SearchTerms", connString.SearchTerms.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("StreamPageSize", connString.StreamPageSize.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("StreamTimeout", connString.StreamTimeout.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Tables", connString.Tables.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Timeout", connString.Timeout.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("User", connString.User.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
        _connectionObj.InnerConnection.SetConnectionProperty("Views", connString.Views.ToString());
        
        // now process the _persistString
        if (!String.IsNullOrEmpty(_persistString)) {
          ConnectionPropertySet persistedProperties = ConnectionHelper2.ParseConnectionString(_persistString);
          IEnumeratorWrapper persistedKeys = persistedProperties.GetKeyEnumerator();
          while (persistedKeys.MoveNext()) {
            string key = persistedKeys.Current() as string;
            // Both negations together mean: act only when the key is non-empty and starts with
            // "_persist". Other keys in the string are ignored.
            if (!(String.IsNullOrEmpty(key) || ! key.StartsWith("_persist"))) {
              string value = persistedProperties.GetValue(key) as string;
              // Values are trimmed of surrounding whitespace, and a missing value is passed on as
              // null.
              if (value!=null) {
                  value=value.Trim();
              }
              _connectionObj.InnerConnection.SetConnectionProperty(key, value);
            }
          }
        }
        // ArgumentException and DbException reach the caller unchanged, and any other exception is
        // wrapped as a DbException.
        _connectionObj.InnerConnection.Open();
      } catch (ArgumentException) {
        throw;
      } catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw ErrorWrapper.ToDbException(ex);
      }
    }
    
    /// <summary>
    /// Creates a new attribute instance on each call.
    /// </summary>
    public static System.Attribute GetMyBrowsableAttribute() {
		System.Attribute attribute = new MyBrowsableAttribute();
		return attribute;
    }
    
    /// <summary>
    /// Writes one "name=encodedvalue;" entry for each connection property whose name starts with
    /// "_persist". Two such properties give "_persistA=x;_persistB=y;", with a trailing separator.
    /// The result is empty when no connection exists.
    /// </summary>
    private string GetPersistFromConnection() {
      StringBuilder persistBuilder = new StringBuilder();
      if (_connectionObj!=null) {
          IEnumeratorGeneric<string> enumerator = _connectionObj.InnerConnection.GetAllPropertyNames().GetEnumerator();
          try {
              while (enumerator.MoveNext()) {
                  string propertyName = (string)enumerator.Current;
                  if (!(string.IsNullOrEmpty(propertyName) || ! propertyName.StartsWith("_persist"))) {
                      persistBuilder.Append(propertyName + CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS + ConnectionHelper2.EncodeValue(_connectionObj.InnerConnection.GetConnectionProperty(propertyName)) + CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR);
                  }
              }
          } finally {
              // The enumerator is disposed only if it implements IDisposable.
              if (enumerator is IDisposable) {
                  ((IDisposable)enumerator).Dispose();
              }
          }
      }
      string result;
      result = persistBuilder.ToString();
      return result;
    }
		
    /// <summary>
    /// Returns false without showing anything when no DDL form types are configured. For each type,
    /// a form template is read from the named script catalog when a form name is configured, and
    /// from the default catalog otherwise. A named-catalog template is applied only when it is
    /// non-empty.
    /// </summary>
    public bool OpenCreateSchemaForm() {
      string[] supportedTypes = TwitterOperationRegistry.ConfigProperties.GetStringArray(ConfigKey.DDL_FORM_TYPES);
      if (supportedTypes==null) {
          return false;
      }
      SchemaForm form = new SchemaForm();
      foreach (string type in supportedTypes) {
          string title = TwitterOperationRegistry.ConfigProperties.GetString(ConfigKey.DDL_FORM_NAME);
          if (!StringUtil.IsNullOrEmpty(title)) {      
              string msgTemplate = ScriptCatalog.ForName(title).GetScript(type.ToUpper());
              if (!StringUtil.IsNullOrEmpty(msgTemplate)) {
                      form.SetFormTemplate(MessageFactory.Create("EvdeFen Excel Add-In for Twitter 2017J",msgTemplate,"Twitter"));
              }
          } else {
                form.SetFormTemplate(MessageFactory.Create("EvdeFen Excel Add-In for Twitter 2017J",ScriptCatalog.GetDefault().GetScript(type.ToUpper()),"Twitter"));
          }
      }
      // The handler is attached and the success flag reset before the modal dialog. The return
      // value is therefore true only if a DefineTable run succeeded while the dialog was open.
      form.DefineTable += new EventHandler<CreateTableEventArgs>(form_DefineTable);
      _executeCreateSchemaTableSuccess = false;
      form.ShowDialog();
      return _executeCreateSchemaTableSuccess;
    }
    
    /// <summary>
    /// True only for a non-null, non-empty list of form types.
    /// </summary>
    public static bool HaveCreateSchemaProcedure() {
      string[] supportedTypes = TwitterOperationRegistry.ConfigProperties.GetStringArray(ConfigKey.DDL_FORM_TYPES);
      return (supportedTypes!=null && supportedTypes.Length>0);
    }
    
    /// <summary>
    /// Falls back to "[" when no quoted-identifier prefix is configured.
    /// </summary>
    public static string GetIdentifierOpenQuote() {
		return TwitterOperationRegistry.ConfigProperties.GetStringOrDefault(ConfigKey.QUOTED_IDENTIFIER_PREFIX, "[");
    }

    /// <summary>
    /// Falls back to "]" when no quoted-identifier suffix is configured.
    /// </summary>
    public static string GetIdentifierCloseQuote() {
		return TwitterOperationRegistry.ConfigProperties.GetStringOrDefault(ConfigKey.QUOTED_IDENTIFIER_SUFFIX, "]");
    }
    
    /// <summary>
    /// Each key and value from the form becomes a parameter, and the statement runs as a stored
    /// procedure. Errors are shown in the form instead of being thrown, and the success flag stays
    /// false.
    /// </summary>
    private void form_DefineTable(object sender, CreateTableEventArgs e) {  
      try {
        ParameterList paramList = new ParameterList();
        foreach (string key in e.GetValues().Keys) {
          paramList.Add(new Parameter(key, e.GetValues()[key]));
        }
        ExecuteQuery(e.GetQuery(), paramList, true);
        e.ShowCreateSchemaSuccessMessage(true);
        _executeCreateSchemaTableSuccess=true;
      } catch (Exception ex) {
        e.ShowCreateSchemaErrorMessage(ex.Message);
      }
    }
    
    /// <summary>
    /// True when the license has 1 to 30 days left. An invalid license shows an error box and
    /// throws instead of returning.
    /// </summary>
    public static bool IsTrialVersion() {
      bool isTrialVersion = false;
      bool isFreeVersion = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
      return isTrialVersion;
    }

    /// <summary>
    /// CheckLicense always sets the free flag to false, so this returns false whenever it returns
    /// at all.
    /// </summary>
    public static bool IsFreeVersion() {
      bool isTrialVersion = false;
      bool isFreeVersion = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
      return isFreeVersion;
    }
    
    /// <summary>
    /// Runs the check only for its side effects: an error box and an exception when the license is
    /// invalid.
    /// </summary>
    private static void CheckLicense() {
      bool isTrialVersion = false;
      bool isFreeVersion = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
    }

    /// <summary>
    /// An invalid license with no message gets a default text. The message box is shown before the
    /// throw, so every failed check, including those on query paths, shows a dialog.
    /// </summary>
    private static void CheckLicense(ref bool isTrialVersion, ref bool isFreeVersion) {
      int licenseDaysLeft = -1;
      string message = "";

      bool isValidLicense = LicenseValidator.Validate(out message, out licenseDaysLeft);
      if (!isValidLicense) {
          if (String.IsNullOrEmpty(message)) {
            message = ExceptionFactory.Format("The license for this product has already expired or is not valid");
          }
          System.Windows.Forms.MessageBox.Show(message, ExceptionFactory.Format("{0} Excel Add-In", "EvdeFen Twitter"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
          throw ExceptionFactory.ByErrorCode("LicenseException:", message);
      }

      // Days left decide the trial flag. 30 gives true, 31 gives false, and 0 or the starting -1
      // gives false.
      if (licenseDaysLeft>0 && licenseDaysLeft<=30) {
        isTrialVersion = true;
      } else {
        isTrialVersion = false;
      }
      isFreeVersion = false;
    }
  }
}
