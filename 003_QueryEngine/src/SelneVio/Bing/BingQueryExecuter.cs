/*
 * Runs SQL text and stored procedures against a Bing connection object and turns the returned row
 * sets into DataTables for a spreadsheet add-in. Callers set a connection string and persist
 * string with SetConnectionString, then call Open, which copies each builder property and any
 * "_persist"-prefixed persist entries onto the connection before opening it. Every query path goes
 * through ExecuteQuery, which throws unless Open has created the connection object, and then
 * refreshes _persistString from the connection so GetPersistString can return it for a later Open.
 * GetTable builds columns from the schema, converts date, time and Guid values into forms a
 * spreadsheet can hold, and raises GetSchema, GetRecord and QueryFinished along the way. A license
 * check runs before selects, stored procedures and Open, and again after each table is built.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using QueryEngine;
using System.Windows.Forms;
using System.Text;


namespace SelneVio.Bing
{
  public class BingQueryExecuter
  {
    /// <summary>
    /// Persist entries are written as key=value followed by the separator, e.g. two properties give
    /// "_persistA=x;_persistB=y;" with a trailing separator.
    /// </summary>
    private const Char CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR = ';';
    private const Char CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS    = '=';
    /// <summary>
    /// Holds the settings from SetConnectionString; nothing reads them until Open copies each
    /// property onto the connection.
    /// </summary>
    private BingConnectionStringBuilder connString = new BingConnectionStringBuilder();
    /// <summary>
    /// Stays null until Open runs, and while it is null TestConnection, GetLastResult,
    /// GetSchemaTable and every query path throw a QueryException.
    /// </summary>
    private BingExcelAddInConnection _connectionObj;
    /// <summary>
    /// Serialized "_persist" properties; Open applies them to the connection, and each query or
    /// schema call rewrites them from the connection.
    /// </summary>
    private string _persistString = String.Empty;
    /// <summary>
    /// Sets the translator language once, before any instance is created.
    /// </summary>
    static BingQueryExecuter() {
      Translator.SetLanguage("en");
    }
    /// <summary>
    /// Names and values are paired by index only when both arrays are non-null and of equal length;
    /// two names with one value, for example, runs the query with no parameters at all.
    /// </summary>
    public DataTable DoSelect(string queryString, string[] paramNames, string[] paramValues) {
      IRowSet command = null;
      try {
        CheckLicense();
        List<QueryParameter> parameterList = new List<QueryParameter>();
        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int i = 0; i < paramNames.Length; i++) {
            QueryParameter myParam = new QueryParameter(paramNames[i], paramValues[i]);
            parameterList.Add(myParam);
          }
        }
        command = ExecuteQuery(queryString, parameterList, false);
        return GetTable(command);
      }
      finally {
        if (command != null)
          command.Reset();
      }
    }
    /// <summary>
    /// Insert, delete and update differ only by argument name; all three use ExecuteNonQuery, which
    /// performs no license check.
    /// </summary>
    public int DoInsert(string insertString, string[] paramNames, string[] paramValues) {
      int result = ExecuteNonQuery(insertString, paramNames, paramValues);
      return result;
    }
    public int DoDelete(string deleteString, string[] paramNames, string[] paramValues) {
      int result = ExecuteNonQuery(deleteString, paramNames, paramValues);
      return result;
    }
    public int DoUpdate(string updateString, string[] paramNames, string[] paramValues) {
      int result = ExecuteNonQuery(updateString, paramNames, paramValues);
      return result;
    }
    /// <summary>
    /// Same steps as DoSelect except that the text is run with CommandType.StoredProcedure.
    /// </summary>
    public DataTable DoStoredProcedure(string storedProcedure, string[] paramNames, string[] paramValues) {
      IRowSet command = null;
      try {
        CheckLicense();
        List<QueryParameter> parameterList = new List<QueryParameter>();
        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int i = 0; i < paramNames.Length; i++) {
            QueryParameter myParam = new QueryParameter(paramNames[i], paramValues[i]);
            parameterList.Add(myParam);
          }
        }
        // Passing true makes ExecuteQuery create the statement as a stored procedure call.
        command = ExecuteQuery(storedProcedure, parameterList, true);
        DataTable returnResult = GetTable(command);
        return returnResult;
      }
      catch {
        throw;
      }
      finally {
        if (command != null)
          command.Reset();
      }
    }
    /// <summary>
    /// Throws unless the connection object exists and reports open; it then closes the underlying
    /// connection and captures its "_persist" properties.
    /// </summary>
    public void TestConnection() {
      if (_connectionObj == null) {
        throw ErrorFactory.Create("QueryException", "Connection could not be tested: Connection not open.", new object[0]);
      }
      if (!_connectionObj._connection.IsOpen()) {
        throw ErrorFactory.Create("QueryException", "Connection could not be tested: Connection not open.", new object[0]);
      }
      _connectionObj._connection.Close();
      _persistString = GetPersistFromConnection();
    }
    /// <summary>
    /// Hands back the connection object's last result table, after the same null check as the other
    /// calls.
    /// </summary>
    public Hashtable GetLastResult() {
      if (_connectionObj == null) {
        throw ErrorFactory.Create("QueryException", "Connection could not be tested: Connection not open.", new object[0]);
      }
      Hashtable lastResult = _connectionObj.GetLastResult();
      return lastResult;
    }
    /// <summary>
    /// Schema lookups can change connection properties, so the persist string is refreshed
    /// afterwards.
    /// </summary>
    public DataTable GetSchemaTable(string collection, string[] restrictions) {
      if (_connectionObj == null) {
        throw ErrorFactory.Create("QueryException", "Connection could not be tested: Connection not open.", new object[0]);
      }
      DataTable myTable = _connectionObj.GetSchema(collection, restrictions);
      _persistString = GetPersistFromConnection();
      return myTable;
    }
    /// <summary>
    /// Returns a fresh, empty builder on each call rather than the one holding the current
    /// settings.
    /// </summary>
    public DbConnectionStringBuilder GetStringBuilder() {
      DbConnectionStringBuilder stringBuilder = new BingConnectionStringBuilder();
      return stringBuilder;
    }
    private int ExecuteNonQuery(string queryString, string[] paramNames, string[] paramValues) {
      IRowSet command = null;
      try {
        List<QueryParameter> parameterList = new List<QueryParameter>();
        if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length) {
          for (int i = 0; i < paramValues.Length; i++) {
            QueryParameter myParam = new QueryParameter(paramNames[i], paramValues[i]);
            parameterList.Add(myParam);
          }
        }
        // Run as plain text; the persist string is read once inside ExecuteQuery and again here.
        command = ExecuteQuery(queryString, parameterList, false);
        _persistString = GetPersistFromConnection();
        int recordsAffected = command.GetColumnCount();
        // Negative counts are reported as zero: -1 becomes 0, while 3 stays 3.
        return recordsAffected > -1 ? recordsAffected : 0;
      }
      catch {
        throw;
      }
      finally {
        if (command != null)
          command.Reset();
      }
    }
    /// <summary>
    /// Shared execution step: builds a statement of the chosen command type, asks for key
    /// information, runs it with the parameter list and returns the row set.
    /// </summary>
    private IRowSet ExecuteQuery(string sql, List<QueryParameter> parameterList, bool isStoredProcedure) {
      if (_connectionObj == null) {
        throw ErrorFactory.Create("QueryException", "Connection could not be tested: Connection not open.", new object[0]);
      }
      QueryStatement statement = _connectionObj.CreateStatement(isStoredProcedure ? CommandType.StoredProcedure : CommandType.Text, sql);
      statement.SetFlags(IntParser.ToFlags(CommandBehavior.KeyInfo));
      IRowSet result = statement.ExecuteWithParameters(parameterList);
      // For a batch, the reader is moved forward once for every statement except the first; if
      // ParseBatchStatements returns 3 entries, HasMore is called twice before the row set is
      // returned.
      if (result is IHasMore) {
        CacheQuery[] statements = CacheQuery.ParseBatchStatements(sql);
        IHasMore rdr = (IHasMore)result;
        for (int i = 0; i < statements.Length-1; i++) {
          rdr.HasMore();
        }
      }
      _persistString = GetPersistFromConnection();
      return result;
    }
    /// <summary>
    /// Builds one column per schema row, then copies values row by row, converting dates, times and
    /// Guids according to each column's type and provider type code.
    /// </summary>
    private DataTable GetTable(IRowSet set) {
      DataTable schema = SchemaHelper2.BuildSchemaTable(set.GetColumns(), "EXCEL_ADDIN_DATA");
      DataTable data = new DataTable();
      string[] columns = new string[schema.Rows.Count];
      int[] nvcs       = new int[schema.Rows.Count];
      for (int i = 0; i < schema.Rows.Count; i++) {
        DataRow col     = schema.Rows[i];
        string colName  = col["ColumnName"] as string;
        string uniqueName = colName;
        // Duplicate names get a number: a second "Id" becomes "Id2", and if that name is taken
        // too, "Id3".
        int uniqueNameCount = 1;
        while (data.Columns.Contains(uniqueName))
          uniqueName = colName + (++uniqueNameCount);
        DataColumn dataColumn = new DataColumn(uniqueName);
        columns[i] = uniqueName;
        // Kept per column so the row loop can pick the time-of-day conversion below.
        nvcs[i]    = (int)col["NonVersionedProviderType"];
        System.Type colType = col["DataType"] as System.Type;
        // These columns are typed object because their cells receive doubles or strings rather
        // than the raw types.
        if (colType == typeof(System.DateTime) || colType == typeof(System.TimeSpan) || colType == typeof(System.Guid))
          dataColumn.DataType = typeof(object);
        else
          dataColumn.DataType = colType;
        data.Columns.Add(dataColumn);
      }
      // Subscribers get the schema table before any rows are read.
      if (GetSchema != null)
        GetSchema(this, new DataTableClearEventArgs(schema));
      object val = null;
      // Rows are added for as long as set.IsAtEnd() returns true.
      while (set.IsAtEnd()) {
        DataRow row = data.NewRow();
        for (int i = 0; i < columns.Length; i++) {
          val = set.GetValue(i);
          if (val == null) {
            row[i] = DBNull.Value;
          }
          else {
            Type valType = val.GetType();
            if (val.GetType().Equals(typeof(DateTimeValue))) {
              DateTimeValue DateTimeVal = val as DateTimeValue;
              // For provider type code 17 the value's ticks become a TimeSpan, stored as its
              // string form.
              if (nvcs[i] == 17) {
                TimeSpan result = new TimeSpan(DateTimeVal.ToDateTime().Ticks);
                row[i] = result.ToString();
              }
              else {
                DateTime dateValue = DateTimeVal.ToDateTime();
                // Excel caps from 1900 to present
                if(dateValue.Year >= 1900) {
                  // Stored as an OLE Automation date number; 1900-01-01, for example, becomes 2.0.
                  row[i] = dateValue.ToOADate();
                }
                else {
                  // Dates before 1900 are kept as the value's own text instead.
                  row[i] = val.ToString();
                }
              }
            }
            else {
              // Matches the object-typed columns set up above, which hold these values as text.
              if (val.GetType().Equals(typeof(Guid)) || val.GetType().Equals(typeof(TimeSpan))) {
                row[i] = val.ToString();
              }
              else {
                row[i] = val;
              }
            }
          }
        }
        data.Rows.Add(row);
        // Raised after each row has been added to the table.
        if (GetRecord != null)
          GetRecord(this, new DataRowChangeEventArgs(row, DataRowAction.Add));
      }
      if (data.PrimaryKey != null && data.PrimaryKey.Length > 0)
        data.PrimaryKey[0].SetOrdinal(0);
      if (QueryFinished != null)
        QueryFinished(this, new EventArgs());
      // Checked again after all rows are read, so a failing license throws even though GetRecord
      // events have already fired.
      CheckLicense();
      return data;
    }
    public string GetPersistString() {
      string result = _persistString;
      return result;
    }
    /// <summary>
    /// Lists the two password property names, FirewallPassword and ProxyPassword.
    /// </summary>
    public string[] GetEncryptProperties() {
      string[] result = new string[] {"FirewallPassword", "ProxyPassword"};
      return result;
    }
    /// <summary>
    /// Only stores the values; they take effect on the next Open.
    /// </summary>
    public void SetConnectionString(string connnectionString, string persistString) {
      connString.ConnectionString = connnectionString;
      _persistString              = persistString;
    }
    /// <summary>
    /// Reports false when Open has never been called, without touching a connection.
    /// </summary>
    public bool IsOpen() {
      bool result;
      if(_connectionObj == null) {
        result = false;
      }
      else {
        result = _connectionObj._connection.IsOpen();
      }
      return result;
    }
    /// <summary>
    /// Disposes the underlying connection but keeps the wrapper object, so a later Open reuses it;
    /// any failure is rethrown through ErrorMessages.AsException.
    /// </summary>
    public void Close() {
      try {
        if(_connectionObj != null) {
          _connectionObj._connection.Dispose();
        }
      }
      catch (Exception ex) {
        throw ErrorMessages.AsException(ex);
      }
    }
    public void Open() {
      try {
        CheckLicense();        
        if (_connectionObj == null)
          _connectionObj = new BingExcelAddInConnection();
        // Every builder property is passed to the connection as a string before it opens, so each
        // one must be non-null for its ToString call.
        _connectionObj._connection.SetProperty("ApiKey", connString.ApiKey.ToString());
        _connectionObj._connection.SetProperty("AutoCache", connString.AutoCache.ToString());
        _connectionObj._connection.SetProperty("CacheConnection", connString.CacheConnection.ToString());
        _connectionObj._connection.SetProperty("CacheLocation", connString.CacheLocation.ToString());
        _connectionObj._connection.SetProperty("CacheMetadata", connString.CacheMetadata.ToString());
        _connectionObj._connection.SetProperty("CacheProvider", connString.CacheProvider.ToString());
        _connectionObj._connection.SetProperty("FirewallPassword", connString.FirewallPassword.ToString());
        _connectionObj._connection.SetProperty("FirewallPort", connString.FirewallPort.ToString());
        _connectionObj._connection.SetProperty("FirewallServer", connString.FirewallServer.ToString());
        _connectionObj._connection.SetProperty("FirewallType", connString.FirewallType.ToString());
        _connectionObj._connection.SetProperty("FirewallUser", connString.FirewallUser.ToString());
        _connectionObj._connection.SetProperty("Location", connString.Location.ToString());
        _connectionObj._connection.SetProperty("Logfile", connString.Logfile.ToString());
        _connectionObj._connection.SetProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
        _connectionObj._connection.SetProperty("Offline", connString.Offline.ToString());
        _connectionObj._connection.SetProperty("Other", connString.Other.ToString());
        _connectionObj._connection.SetProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
        _connectionObj._connection.SetProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
        _connectionObj._connection.SetProperty("ProxyPassword", connString.ProxyPassword.ToString());
        _connectionObj._connection.SetProperty("ProxyPort", connString.ProxyPort.ToString());
        _connectionObj._connection.SetProperty("ProxyServer", connString.ProxyServer.ToString());
        _connectionObj._connection.SetProperty("ProxySSLType", connString.ProxySSLType.ToString());
        _connectionObj._connection.SetProperty("ProxyUser", connString.ProxyUser.ToString());
        _connectionObj._connection.SetProperty("QueryCache", connString.QueryCache.ToString());
        _connectionObj._connection.SetProperty("SSLServerCert", connString.SSLServerCert.ToString());
        _connectionObj._connection.SetProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
        _connectionObj._connection.SetProperty("Tables", connString.Tables.ToString());
        _connectionObj._connection.SetProperty("Timeout", connString.Timeout.ToString());
        _connectionObj._connection.SetProperty("Verbosity", connString.Verbosity.ToString());
        // Persist entries are applied after the builder properties, and only keys starting with
        // "_persist" are copied; values are trimmed, while null values are passed through as null.
        if(!string.IsNullOrEmpty(_persistString)) {
          ColumnOptions table = IntParser.GetHashtableFromPersistString(_persistString);
          ConnectionStringEntries entries = table.GetEnumerator();
          string key;
          string value;
          while (entries.MoveNext()) {
            key   = entries.GetKey() as string;
            if(!string.IsNullOrEmpty(key) && key.StartsWith("_persist")) {
              value = table.Get(key) as string;
              if(value != null) {
                    value = value.Trim();
                }
              _connectionObj._connection.SetProperty(key, value);
            }
          }
        }
        // The connection is opened only after every property has been set.
        _connectionObj._connection.Open();
      }
      catch (ArgumentException) {
        throw;
      }
      catch (DbException) {
        throw;
      }
      catch (Exception ex) {
        throw ErrorMessages.AsException(ex);
      }
    }

    /// <summary>
    /// Creates a new MyBrowsableAttribute on each call.
    /// </summary>
    public static Attribute GetMyBrowsableAttribute() {
      Attribute myAttribute = new MyBrowsableAttribute();
      return myAttribute;
    }
    /// <summary>
    /// Returns an empty string when there is no connection object or no "_persist" properties; each
    /// value is escaped with IntParser.Escape before it is joined.
    /// </summary>
    private string GetPersistFromConnection() {
      StringBuilder builder = new StringBuilder();
      if (_connectionObj != null) {
        foreach (string rawProp in _connectionObj._connection.Properties.AllKeys) {
          if (!string.IsNullOrEmpty(rawProp) && rawProp.StartsWith("_persist")) {
            builder.Append(rawProp + CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS + IntParser.Escape(_connectionObj._connection.GetProperty(rawProp)) + CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR);
          }
        }
      }
      string persistString = builder.ToString();
      return persistString;
    }
    /// <summary>
    /// Returns false without showing anything when no create-schema procedures are configured. Each
    /// procedure name is upper-cased and its schema file is loaded from the configured location, or
    /// from the default catalog when no location is set; a configured location without that file
    /// skips the procedure.
    /// </summary>
    public bool OpenCreateSchemaForm() {
      var rawProcClients  = ConnectorRegistry.ConfigurationLookup.GetStringArray(SettingKey.CreateSchemaProcedures);
      if(rawProcClients == null) {
        return false;
      }
      var createSchemaForm = new CreateSchemaForm();
      foreach (var rawProcClient in rawProcClients) {
        var schemaLocation = ConnectorRegistry.ConfigurationLookup.GetString(SettingKey.SchemaLocation);
        if(!MetadataHelper.IsNullOrEmpty(schemaLocation)) {
          var schemaFile = RsdSchemaCatalog.ForName(schemaLocation).GetFile(rawProcClient.ToUpper());
          if(!MetadataHelper.IsNullOrEmpty(schemaFile)) {
            createSchemaForm.AddClient(InputSchema.LoadFromXml("EvdeFen Excel Add-In for Bing 2016" , schemaFile, "Bing"));
          }
        }
        else {
          createSchemaForm.AddClient(InputSchema.LoadFromXml("EvdeFen Excel Add-In for Bing 2016" , RsdSchemaCatalog.GetDefault().GetFile(rawProcClient.ToUpper()), "Bing"));
        }
      }
      createSchemaForm.InitForm(new EventHandler<ChoiceEventArgs>(form_DefineTable));
      // Reset before the modal dialog so the result reflects only a form_DefineTable call made
      // during this dialog.
      _executeCreateSchemaTableSuccess = false;
      createSchemaForm.ShowDialog();
      return _executeCreateSchemaTableSuccess;
    }
    /// <summary>
    /// Both a missing setting and an empty array give false.
    /// </summary>
    public static bool HaveCreateSchemaProcedure() {
      var rawProcClients  = ConnectorRegistry.ConfigurationLookup.GetStringArray(SettingKey.CreateSchemaProcedures);
      bool result         = rawProcClients != null && rawProcClients.Length > 0 ? true : false;
      return result;
    }
    /// <summary>
    /// Falls back to "[" when the setting is absent; the close quote falls back to "]".
    /// </summary>
    public static string GetIdentifierOpenQuote() {
      return ConnectorRegistry.ConfigurationLookup.GetString(SettingKey.IdentifierOpenQuote, "[");
    }
    public static string GetIdentifierCloseQuote() {
      return ConnectorRegistry.ConfigurationLookup.GetString(SettingKey.IdentifierCloseQuote, "]");
    }
    /// <summary>
    /// Set only by form_DefineTable after a stored procedure call succeeds.
    /// </summary>
    private bool _executeCreateSchemaTableSuccess = false;
    /// <summary>
    /// Runs the chosen procedure with the form's options as parameters and marks the choice
    /// accepted. Errors go back to the form through e.Message instead of being thrown, and the
    /// success flag is left unchanged.
    /// </summary>
    private void form_DefineTable(object sender, ChoiceEventArgs e) {
      try {
        List<QueryParameter> parameterList = new List<QueryParameter>();
        foreach (string key in e.Options().Keys)
          parameterList.Add(new QueryParameter(key, e.Options()[key]));
        this.ExecuteQuery(e.PropertyName(), parameterList, true);
        e.Accepted(true);
        _executeCreateSchemaTableSuccess = true;
      }
      catch (Exception ex) {
        e.Message(ex.Message);
      }
    }
    /// <summary>
    /// True only when the license is valid with 1 to 30 days remaining; 45 days or 0 days both give
    /// false. An invalid license shows a message and throws.
    /// </summary>
    public static bool IsTrialVersion() {
      bool isTrialVersion = false;
      bool isFreeVersion  = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
      bool returnResult = isTrialVersion;
      return returnResult;
    }
    /// <summary>
    /// Returns false whenever the license check passes, because CheckLicense always sets this flag
    /// to false.
    /// </summary>
    public static bool IsFreeVersion() {
      bool isTrialVersion = false;
      bool isFreeVersion  = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
      bool returnResult = isFreeVersion;
      return returnResult;
    }
    /// <summary>
    /// Runs the check for its exception only and discards both flags.
    /// </summary>
    private static void CheckLicense() {
      bool isTrialVersion = false;
      bool isFreeVersion  = false;
      CheckLicense(ref isTrialVersion, ref isFreeVersion);
    }
    /// <summary>
    /// On failure it shows a blocking error box, with a default message if the validator gave none,
    /// and then throws a license exception.
    /// </summary>
    private static void CheckLicense(ref bool isTrialVersion, ref bool isFreeVersion) {
      int daysRemaining = -1; 
      String msg = "";
      bool check = LicenseValidator.CheckLicense(out msg, out daysRemaining);
      if ( !check ) { 
        if (string.IsNullOrEmpty(msg)) {
          msg = ErrorFactory.GetString("The license for this product has already expired or is not valid", new object[0]);
        }
        MessageBox.Show(msg, ErrorFactory.GetString("{0} Excel Add-In", new object[] { "EvdeFen Bing" }), MessageBoxButtons.OK, MessageBoxIcon.Error);
        throw ErrorFactory.Create("LicenseException:", msg, new object[0]);
      }
      if ( (daysRemaining > 0) && (daysRemaining <= 30) ) {
        isTrialVersion = true;
      }else {
        isTrialVersion = false; 
      }
      isFreeVersion = false;
    }
    /// <summary>
    /// GetRecord fires per row, GetSchema once before the rows, and QueryFinished after the last
    /// row, before the final license check.
    /// </summary>
    public event EventHandler<DataRowChangeEventArgs> GetRecord;
    public event EventHandler<DataTableClearEventArgs> GetSchema;
    public event EventHandler QueryFinished;
  }
}
