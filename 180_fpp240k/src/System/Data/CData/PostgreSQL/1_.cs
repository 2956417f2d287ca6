using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;

namespace System.Data.CData.PostgreSQL {
  /// <summary>
  /// Represents a connection to a PostgreSQL database.
  ///</summary>
  [System.ComponentModel.ToolboxItem("System.Data.CData.PostgreSQL.PostgreSQLConnectionToolboxItem, System.Data.CData.PostgreSQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [System.ComponentModel.LicenseProviderAttribute(typeof(PostgreSQLConnectionExtraValues))]
  [System.ComponentModel.Designer("System.Data.CData.PostgreSQL.PostgreSQLConnectionDesigner, System.Data.CData.PostgreSQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class PostgreSQLConnection : CDataConnection, IDbConnection, IDisposable, ICloneable {
    /// <summary>
    /// Runtime license key, set by the constructor, the RuntimeLicense setter or ValidateRTK; null
    /// until one of them assigns it.
    /// </summary>
    private string rtk;
    private PostgreSQLTransaction _transaction;
    private License lob;
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Runs once per type, before any instance or static member is used, so the cache provider's
    /// locale is fixed before any connection exists.
    /// </summary>
    static PostgreSQLConnection() {
      EvdeFen.CacheProvider.CacheConfiguration.SetLocale("en");
    }

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.DefaultValue("CData ODBC Driver for PostgreSQL 2024 - www.cdata.example")]
    [System.ComponentModel.Editor(typeof(AboutPostgreSQLConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    public string About {
      // The getter always returns the fixed build string and the setter discards any value, so
      // design-time serialization has nothing to round-trip.
      get { 
        return "CData ADO.NET Provider for PostgreSQL 2024 [Build 9175]";
}
      set {
}
    }
    
    /// <summary>
    /// Creates a new PostgreSQL object.
    /// </summary>
    public PostgreSQLConnection() : this("") {}

    /// <summary>
    /// Creates a new PostgreSQLConnection object with an associated ZenraRa.PostgreSQLConnectionStringBuilder object.
    /// </summary>
    public PostgreSQLConnection(ZenraRa.PostgreSQLConnectionStringBuilder settings) : this(settings.ConnectionString, null) {}
    
    /// <summary>
    /// Creates a new PostgreSQLConnection object with an associated ZenraRa.PostgreSQLConnectionStringBuilder object and runtime license.
    /// </summary>
    public PostgreSQLConnection(ZenraRa.PostgreSQLConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {}

    /// <summary>
    /// Creates a new PostgreSQLConnection object with an associated connection string.
    /// </summary>
    public PostgreSQLConnection(string connectionString) : this(connectionString, null) {}

    internal ZenraRa.PostgreSQLConnectionStringBuilder connString = null;

    /// <summary>
    /// Becomes true once a license validation succeeds, so ValidateRTK does not validate again for
    /// this instance.
    /// </summary>
    private bool rtk_pass = false;
    
    /// <summary>
    /// Filled by reference during license validation; -1 until then, and any value of zero or less
    /// makes ValidateRTK check the server license type.
    /// </summary>
    private int daysLeft = -1;
    
    /// <summary>
    /// Creates a new PostgreSQLConnection object with the specified connection string and runtime license.
    /// </summary>
    public PostgreSQLConnection(string connectionString, string rtk) {
       // Only the raw string is stored here; it is parsed lazily in ConnString, so a malformed
       // string fails on first use rather than at construction.
       rawConnectionString = connectionString;
      bool ignore = false;
      // With no key passed, validation is deferred to ValidateRTK. With a key, a failed validation
      // throws out of the constructor, and rtk_pass is set only if it returns.
      if (rtk != null) {
        this.rtk = rtk;
        EvdeFen.LicenseManager.ValidateLicense(15, typeof(PostgreSQLConnection), rtk, ignore, ref daysLeft);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Occurs when the connection writes a log message.
    /// </summary>
    public event CDataConnection.LogEventHandler Log {
      add {
        logHandler += value;
      }
      remove {
        logHandler -= value;
        // Once the last handler is removed, the listener on an existing data connection is
        // cleared. Adding a handler does not re-register it here.
        if (logHandler == null && dataConnection != null) {
          dataConnection.SetLogListener(null);
        }
      }
    }

    /// <summary>
    /// Occurs when a schema is transformed during synchronization.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add {
        // Delegate.Combine and Remove accept null on either side, so the first add and a remove of
        // an absent handler both work.
        syncTransformSchemaHandler = Delegate.Combine(syncTransformSchemaHandler, value);
      }
      remove {
        syncTransformSchemaHandler = Delegate.Remove(syncTransformSchemaHandler, value);
      }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [System.ComponentModel.Category("PostgreSQL")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(false)]
    public string RuntimeLicense {
      get {
        // A key that is already set wins; only an empty or null key triggers a lookup from the
        // installed license.
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int days = 0;
          // Lookup failures are swallowed, so the getter never throws and returns "" when no key
          // is found.
          rtk = EvdeFen.LicenseManager.GetLicenseKey(15, typeof(PostgreSQLConnection), ref days);
        } catch (Exception) {}
        return rtk == null ? "" : rtk;
      }
      set {
        // Null or empty values are ignored, so clearing the key takes the explicit "-" value
        // below.
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if ("-".Equals(value)) {
          rtk = null;
        }
      }
    }

    /// <summary>
    /// Indicates whether the runtime license is valid.
    /// </summary>
    public bool CheckRuntimeLicense {
      get {
        // Checks only the key already held; it never triggers the lookup done by the
        // RuntimeLicense getter.
        int result = EvdeFen.LicenseManager.CheckLicense(15, rtk);
        return result == 0;
      }
    }

    internal override DbConnectionStringBuilder ConnString {
      get {
        // On first access, settings cached by the connection pool for the same raw string are
        // reused when available, which avoids parsing again.
        if (connString == null) {
          EvdeFen.CacheProvider.PooledConnection entry = EvdeFen.CacheProvider.ConnectionPool.GetInstance().GetEntry(rawConnectionString);
          if (entry != null && entry.Settings != null) {
            connString = (ZenraRa.PostgreSQLConnectionStringBuilder)entry.Settings;
            return connString;
          }
          // No pooled entry, or an entry without settings: the raw string is parsed and cached in
          // connString.
          connString = new ZenraRa.PostgreSQLConnectionStringBuilder(rawConnectionString);
          return connString;
        } 
        else {
          connString = new ZenraRa.PostgreSQLConnectionStringBuilder(rawConnectionString);
          return connString;
        }
      }
    }

    /// <summary>
    /// Gets or sets the PostgreSQLConnection connection string to use when opening the connection to the data store.
    /// </summary>
    public override string ConnectionString
    {
      // Returns the builder's normalized form, which may differ in key order or casing from the
      // string that was assigned.
      get { ZenraRa.PostgreSQLConnectionStringBuilder cso = (ZenraRa.PostgreSQLConnectionStringBuilder)ConnString;
return cso.ConnectionString; }
      set {
        // The connection is reset before the new string is stored, so later reads through
        // ConnString and DataConnection use the new value.
        ResetConnection();
        rawConnectionString = value;
      }
    }

    /// <summary>
    /// Gets the underlying data connection, creating it on first use.
    /// </summary>
    internal override EvdeFen.CacheProvider.Connection DataConnection {
      // Reading this property creates the data connection as a side effect, so ConnectionTimeout
      // and Database never return from a null connection.
      get { if (dataConnection == null) Initialize();
return dataConnection; }
    }

    /// <summary>
    /// Gets the time to wait while trying to establish a connection before terminating the attempt and generating an error.
    /// </summary>
    public override int ConnectionTimeout {
      get { return DataConnection.ConnectionTimeout; }
    }

    /// <summary>
    /// Gets the name of the current database or the database to be used after a connection is opened.
    /// </summary>
    public override string Database {
      get { return DataConnection.Database; }
    }

    /// <summary>
    /// Gets the name of the end database the PostgreSQL driver is configured to connect to. The name corresponds to the value defined in the Database property.
    /// </summary>
    public override string DataSource {
      get { return EvdeFen.CacheProvider.ServerConfiguration.DataSource; }
    }

    protected override DbProviderFactory DbProviderFactory {
      get { return ProviderFactory; }
    }
    
    /// <summary>
    /// Gets the provider factory for this PostgreSQLConnection.
    /// </summary>
    public PostgreSQLProviderFactory ProviderFactory {
      get { return PostgreSQLProviderFactory.Instance; }
    }

    /// <summary>
    /// Gets a string containing the version of the component.
    /// </summary>
    public override string ServerVersion {
      get { return "24.0.9175.0"; }
    }

    /// <summary>
    /// Indicates the state of the PostgreSQL connection.
    /// </summary>
    public override ConnectionState State {
      // Checks the field, not DataConnection, so reading State never creates a connection.
      get { return (dataConnection != null && dataConnection.Connected ? System.Data.ConnectionState.Open : System.Data.ConnectionState.Closed); }
    }

    /// <summary>
    /// Overloaded. Starts a database transaction with the specified isolation level.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    /// <summary>
    /// Registers a managed function to be invoked by the provider
    /// </summary>
    public static void RegisterFunction(EvdeFen.CacheProvider.ManagedFunction function) {
      EvdeFen.CacheProvider.FunctionRegistry.Register(function);
    }

    /// <summary>
    /// Starts a database transaction with the specified isolation level.
    /// </summary>
    public new PostgreSQLTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel) {
      try {
        // Opens the connection implicitly, so callers may begin a transaction on a closed
        // connection.
        if (State != System.Data.ConnectionState.Open)
          Open();
        // When the server lacks transaction support, a transaction object is still returned with
        // the default ReadCommitted level; nothing is executed, and Commit and Rollback only call
        // CommitAny and RollbackAny.
        if (dataConnection.SupportsFeature(EvdeFen.CacheProvider.ConnectionFeature.Transactions, false)) {
          dataConnection.Transaction((int)isolationLevel);
          dataConnection.Execute();
          // Only one transaction is tracked per connection; a new one replaces the reference to
          // the previous one without disposing it.
          _transaction = new PostgreSQLTransaction(this, isolationLevel);
        } else {
          _transaction = new PostgreSQLTransaction(this);
        }
      } catch (Exception ex) {
        throw EvdeFen.CacheProvider.ExceptionWrapper.Wrap(ex);
      }
      return _transaction;
    }

    /// <summary>
    /// Enlist a transaction.
    /// </summary>
    public override void EnlistTransaction(System.Transactions.Transaction transaction) {}

    /// <summary>
    /// Changes the current database for an open PostgreSQLConnection object.
    /// </summary>
    public override void ChangeDatabase(string databaseName) {}

    /// <summary>
    /// Closes the connection to the database.
    /// </summary>
    public override void Close() {
      try {
        // Disposing an open transaction rolls it back, so closing a connection discards
        // uncommitted work.
        if (_transaction != null) {
          _transaction.Dispose();
          _transaction = null;
        }
        // The state is captured before the base close so StateChange fires only on an actual
        // transition; closing twice raises no event.
        ConnectionState state = State;
        base.Close();
        if (state != State)
          OnStateChange(new StateChangeEventArgs(state, State));
      } catch (Exception ex) {
        throw EvdeFen.CacheProvider.ExceptionWrapper.Wrap(ex);
      }
    }

    /// <summary>
    /// Creates and returns a PostgreSQLCommand object associated with the PostgreSQLConnection.
    /// </summary>
    protected override DbCommand CreateDbCommand() {
      return new PostgreSQLCommand("", this);
		}

    /// <summary>
    /// Creates and returns a PostgreSQLCommand object associated with the PostgreSQLConnection.
    /// </summary>
    public new PostgreSQLCommand CreateCommand() {
      return new PostgreSQLCommand("", this);
		}
		
		/// <summary>
    /// Establishes a connection to a PostgreSQL data source using the property values specified in the connection string.
    /// </summary>
    public override void Open() {
      // Opening an open connection is a no-op and raises no StateChange event.
      if (State == System.Data.ConnectionState.Open) return;
      try {
        EvdeFen.CacheProvider.PooledConnection entry = EvdeFen.CacheProvider.ConnectionPool.GetInstance().GetEntry(rawConnectionString);
        // Properties are pushed to the property manager only for a string that has no pool entry;
        // pooled entries already carry them.
        if (entry == null) {
          InitializeProperties();
        }
        ConnectionState oldState = State;
        base.Open();
        if (oldState != State)
          OnStateChange(new StateChangeEventArgs(oldState, State));
      } catch (ArgumentException ex) {
        throw;
      } catch (DbException ex) {
        throw;
      } catch (Exception ex) {
        throw EvdeFen.CacheProvider.ExceptionWrapper.Wrap(ex);
      }
    }

    internal override void Initialize() {
      InitializeProperties();
      // InitializeProperties runs first so the property manager is filled before it is registered
      // as the log observer.
      dataConnection = new EvdeFen.CacheProvider.ProviderConnection(EvdeFen.CacheProvider.ServerConfiguration.ProviderName);
      dataConnection.RegisterLogObserver(propertyManager);
    }

    /// <summary>
    /// Requires connString and dataConnection to be set; both are dereferenced without null checks.
    /// </summary>
    internal void ValidateRTK() {
      if (!rtk_pass) {
        // Key precedence: a key already held, then the connection string's RTK, then the data
        // connection's "rtk" property.
        if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        if (String.IsNullOrEmpty(rtk)) {
          rtk = dataConnection.GetProperty("rtk");
        }
        bool ignore = false;
        if (!rtk_pass)
          try {
            EvdeFen.LicenseManager.ValidateLicense(15, typeof(PostgreSQLConnection), rtk, ignore, ref daysLeft);
            rtk_pass = true;
          } catch (Exception ex) {
            // log the license failure
            string fileName = dataConnection.GetProperty("logfile");
            if (!EvdeFen.Support.StringHelper.IsNullOrEmpty(fileName)) {
              try {
                EvdeFen.Support.ILogger logger = EvdeFen.LogFile.GetInstance(fileName);
                logger.WriteRecord(0, "Error validating license: " + ex.Message);
              } catch (Exception) {}
            }
            throw;
          }
      }
      // When daysLeft is zero or less, the configured broker protocol decides which license types
      // are accepted; with no recognised protocol the call always throws.
      if (daysLeft <= 0){
        string proto = Config("SqlBrokerDaemonProtocol");
        string licenseType = "";
        if (!EvdeFen.Support.StringHelper.IsNullOrEmpty(proto)) {
          string code = "";
          int components = 0;
          EvdeFen.LicenseInfo.Load(out code, out components, ref daysLeft);
          licenseType = EvdeFen.LicenseInfo.LicenseTypeFromCode(code);
        }
        if (EvdeFen.Support.StringHelper.EqualsIC("TDS", proto)) {
          if (!(("ENT".Equals(licenseType) || ("SRRF".Equals(licenseType)) || ("1SRV".Equals(licenseType)) ) )) {
            throw EvdeFen.Support.Messages.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for PostgreSQL 2024" });
}
        } else if (EvdeFen.Support.StringHelper.EqualsIC("MySQL", proto)) {
          if (!(("PRO".Equals(licenseType) || ("ENT".Equals(licenseType)) || ("SRRF".Equals(licenseType)) || ("1SRV".Equals(licenseType)) ) )) {
            throw EvdeFen.Support.Messages.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for PostgreSQL 2024" });
}
        } else {
          throw EvdeFen.Support.Messages.CreateException("LicenseException", "These are internal classes not to be used directly.", new object[0] );
}
      }
		}

    /// <summary>
    /// Gets the result of the last operation performed on the connection.
    /// </summary>
    public Hashtable GetLastResult() {
      return ReadLastResult();
    }
    
    /// <summary>
    /// Attempts to connect to the server configured in the connection string.
    ///</summary>
    public void TestConnection() {
      TestConnect();
    }

    /// <summary>
    /// Cancels the current query.
    ///</summary>
    public void Cancel() {
      CancelCommand();
    }

    /// <summary>
    /// Sets the specified property to the specified value.
    ///</summary>
    public void SetConnectionProperty(string name, object value) {
      // Every property is recorded in the property manager; only names starting with "_modify_"
      // are also pushed to a live data connection, as strings.
      propertyManager.SetConnectionProperty(EvdeFen.Support.StringHelper.Intern(name), value);
      if (dataConnection != null && name.StartsWith("_modify_")) {
        dataConnection.SetProperty(EvdeFen.Support.StringHelper.Intern(name), string.Concat(value));
}
    }

    /// <summary>
    /// Gets metadata about the schema, using the default restrictions.
    ///</summary>
    public override DataTable GetSchema() {
      // With no collection given, the catalogs collection is returned.
      return GetSchema(EvdeFen.Schema.SchemaManager.Catalogs);
    }

    /// <summary>
    /// Gets metadata about the schema, using the default restrictions.
    ///</summary>
    public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);
    }

    /// <summary>
    /// Gets metadata about the connection's data store, using the specified restrictions.
    ///</summary>
    public override DataTable GetSchema(string collection, String[] restrictions) {
      try {
        return RetrieveSchema(collection, restrictions);
      } catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw EvdeFen.CacheProvider.ExceptionWrapper.Wrap(ex);
      }
    }

    /// <summary>
    /// Sets driver-specific configuration or retrieves information about the configuration status of the driver.  See the help documentation for a complete list of supported commands.
    /// </summary>
    public string Config(string config) {
      // The raw config text is parsed into a list before it is handed to the base implementation.
      EvdeFen.Support.StringList parsedConfig = new EvdeFen.Support.StringList(config);
      string info = base.Config(parsedConfig);
      return info;
    }

    /// <summary>
    /// Clears the connection pool with the given key that is associated with connection. If the PostgreSQLConnection used to clear connection pool isn't opened, this method will still work if the connection information is provided
    /// </summary>
    public static void ClearPool(PostgreSQLConnection connection) {
      // A null connection is ignored; otherwise pooled connections keyed by its raw string are
      // closed, whether or not this connection is open.
      if (connection != null) {
        EvdeFen.CacheProvider.ConnectionPool.GetInstance().CloseConnections(connection.rawConnectionString);
      }
    }

    /// <summary>
    /// Clears the connection pool.
    /// </summary>
    public static void ClearAllPools() {
      EvdeFen.CacheProvider.ConnectionPool.GetInstance().CloseConnections();
    }

    /// <summary>
    /// Create a new connection object with the same connection string and runtime license.
    /// </summary>
    /// <returns></returns>
    public object Clone() {
      // The copy reuses the normalized connection string. A non-null rtk is validated again in the
      // new instance's constructor.
      return new PostgreSQLConnection(ConnectionString, rtk);
    }

    /// <summary>
    /// Returns the information, warning, and error messages returned from the server.
    /// </summary>
    public List<EvdeFen.CacheProvider.ServerMessage> GetWarnings()
    {
      List<EvdeFen.CacheProvider.ServerMessage> result = null;
      return result;
    }

    /// <summary>
    /// Clear all the warnings that form a list returned including information, warning, and error messages returned from the server. 
    /// </summary>
    public void ClearWarnings()
    {
    }

    /// <summary>
    /// Sets a custom token store factory for a connection
    /// </summary>
    public static void SetTokenStoreFactory(object factory) {
      // Rejects null before wrapping the factory, so the shim never holds a null.
      if (factory == null) throw new ArgumentNullException("Cannot assign null token store factory on connection");
      EvdeFen.CacheProvider.Connection.SetTokenStoreFactory(new EvdeFen.CacheProvider.TokenStoreFactoryShim(factory));
    }
    
    /// <summary>
    /// Sets a custom OAuth refresher function for expiring tokens
    /// </summary>
    public static void SetOAuthTokenRefresh(object refresher) {
      if (refresher == null) throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
      EvdeFen.CacheProvider.Connection.SetOAuthTokenRefresher(new EvdeFen.CacheProvider.OAuthTokenRefresherShim(refresher));
    }

    /// <summary>
    /// Copies user properties only once; later calls still attach the property manager and push the
    /// undocumented properties again.
    /// </summary>
    private void InitializeProperties() {
      ZenraRa.PostgreSQLConnectionStringBuilder scsb = (ZenraRa.PostgreSQLConnectionStringBuilder)ConnString;
      if (connectionProperties == null) {
        connectionProperties = scsb.UserInputProperties;
      }
      scsb.PropertyManagerInternal.Set(propertyManager);
      // Undocumented keys are converted before being set, so they reach the engine under its
      // internal names.
      foreach(KeyValuePair<string, string> pair in scsb.UndocumentedProperties) {
        propertyManager.SetConnectionProperty(EvdeFen.Support.StringHelper.IntegrationConvert(pair.Key), pair.Value);
      }
    }
	}

  /// <summary>
  /// License Extender Class
  /// </summary>
  internal sealed class PostgreSQLConnectionExtraValues : LicenseProvider {
    /// <summary>
    /// At runtime a saved license key is applied to the connection instance; otherwise the
    /// installed key is saved into the context, and an empty license is returned.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      int days = 0;
      License license = null;
      // A null context yields no license at all, unlike the other paths, which always return an
      // object.
      if (null == context) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try { 
          key = context.GetSavedLicenseKey(type, null);
        } catch(Exception) {}


        if (key != null) {
          // The key is passed with a trailing NUL byte, in the system default encoding.
          license = new PostgreSQLConnectionLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          // Assumes the instance is a PostgreSQLConnection; any other type throws
          // InvalidCastException here.
          PostgreSQLConnection point = (PostgreSQLConnection)(instance);
          point.RuntimeLicense = key;
        }

        if(license != null) {
          return license;
        }
      } 
      if (license == null) {
        string key = null;
        try {
          key = EvdeFen.LicenseManager.GetLicenseKey(1, type, ref days);
        } catch (Exception) {}
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      } 
      return new PostgreSQLConnectionLicense(null);
    }
  }

  /// <summary>
	/// Launch About Form
  ///</summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutPostgreSQLConnectionTypeEditor : EvdeFen.Design.AbstractAboutEditor {
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // Product id 0 is passed to the shared editor.
      return base.EditValue(0, context, provider, value);
    }
	}
}

namespace System.Data.CData.Design {

  /// <summary>
  /// Opens the product web page and returns the product description.
  ///</summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AbstractAboutEditor : System.Drawing.Design.UITypeEditor {
    public object EditValue(int product, System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int days = 0;
      string serial = null;
      try {
        serial = EvdeFen.LicenseManager.GetLicenseInfo(product, null, ref days, ref serial, false);
      } catch (Exception) {}
      // Remaining days are encoded as a letter offset from 'A': 0 days gives 'A', 3 gives 'D'.
      char code = (char)('A' + days);
      string url = "http://www.cdata.example/about/?prod=FPN24A";
      url = url + "&code=" + code + "&bld=9175&nodeid=" + EvdeFen.MachineInfo.GetNodeId() + "&sno=" + serial;
      // Opens the URL with the shell's default handler; the returned text becomes the property
      // value.
      System.Diagnostics.Process.Start(url);
      return "CData ADO.NET Provider for PostgreSQL 2024 [Build 9175]";
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
      // A modal style is shown only when an actual instance is being edited.
      if (context != null && context.Instance != null) {
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
