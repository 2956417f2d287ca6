/*
 * Implements the ADO.NET connection: the connection string text becomes a typed builder, either
 * reused from the connection pool or parsed fresh, whose properties are copied into the connection
 * before a data connection object is created and opened through the base class. A runtime license
 * key can come from the constructor, RuntimeLicense, the connection string or the data connection,
 * and ValidateLicense checks it and, when no days remain, requires a server license matching the
 * configured broker protocol. Transactions, schema queries, pooling and token or OAuth defaults
 * are routed to helper types, and failures are wrapped into provider exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Text;
using System.Transactions;
using NetSuiteConnector;
using ZenraRa;

namespace System.Data.CData.NetSuite {
  [ToolboxItem("System.Data.CData.NetSuite.NetSuiteConnectionToolboxItem, System.Data.CData.NetSuite.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.NetSuite.NetSuiteConnectionDesigner, System.Data.CData.NetSuite.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [LicenseProvider(typeof(NetSuiteConnectionExtraValues))]
  public class NetSuiteConnection : ConnectionBase, IDbConnection, IDisposable, ICloneable {

    /// <summary>
    /// Typed builder for connectionStringText, filled from the pool or parsed by ConnString;
    /// ValidateLicense reads its RTK, so it must be set before that call.
    /// </summary>
    internal NetSuiteConnectionStringBuilder connString = null;
    string rtk;
    NetSuiteTransaction _transaction;
    /// <summary>
    /// Set once a key has passed ValidateKey, so ValidateLicense skips the key search and
    /// validation on later calls.
    /// </summary>
    bool rtk_pass = false;
    private System.ComponentModel.License lob = null;

    private static readonly Object licenseManagerLock = new object();
    /// <summary>
    /// Days left on the license, updated through ref by ValidateKey and GetLicenseInfo; at -1 or
    /// zero, ValidateLicense demands a server license.
    /// </summary>
    private int daysLeft = -1;

    [Editor(typeof(AboutNetSuiteConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for NetSuite 2024 - www.cdata.com")]
    public string About {
      // Always returns the fixed description; the setter discards any assigned value.
      get {
        string state = "CData ADO.NET Provider for NetSuite 2024 [Build 9175]";
        return state;
      }
      set { }
    }

      /// <summary>
      /// Runs once, before the type is first used, and initializes the provider with the "en"
      /// language.
      /// </summary>
      static NetSuiteConnection() {
        ProviderInitializer.Initialize("en");
      }

    /// <summary>
    /// Constructs a new NetSuiteConnection.
    /// </summary>
    public NetSuiteConnection() : this("") { }

    /// <summary>
    /// Constructs a new NetSuiteConnection.
    /// </summary>
    /// <param name="settings">A typed connection string builder with mappings to all standard properties accepted by the builder.</param>
    public NetSuiteConnection(NetSuiteConnectionStringBuilder settings)
    : this(settings.ConnectionString, null) { }

    /// <summary>
    /// Constructs a new NetSuiteConnection with an explicit run-time license key.
    /// </summary>
    /// <param name="settings">A typed connection string builder with mappings to all standard properties accepted by the builder.</param>
    /// <param name="rtk">Run-time license key.</param>
    public NetSuiteConnection(NetSuiteConnectionStringBuilder settings, string rtk)
    : this(settings.ConnectionString, rtk) { }

    /// <summary>
    /// Constructs a new NetSuiteConnection using a connection string.
    /// </summary>
    /// <param name="connectionString">Connection string containing the minimum required connection properties.</param>
    public NetSuiteConnection(string connectionString) : this(connectionString, null) { }

    /// <summary>
    /// Constructs a new NetSuiteConnection using a connection string and an explicit run-time license key.
    /// </summary>
    /// <param name="connectionString">Connection string relevant for the underlying technology.</param>
    /// <param name="rtk">Runtime license key.</param>
    public NetSuiteConnection(string connectionString, string rtk)
      {
      // Only the text is stored here; parsing into a builder waits until ConnString is read.
      this.connectionStringText = connectionString;
      bool valid = false;
      // A supplied key is validated at once: if ValidateKey throws, construction fails and
      // rtk_pass stays false. The valid flag goes in by value and is always false here.
      if (rtk != null) {
        this.rtk = rtk;
        LicenseChecker.ValidateKey(13, typeof(NetSuiteConnection), rtk, valid, ref daysLeft);
        rtk_pass = true;
      }
    }

    public event ConnectionBase.LogEventHandler Log {
      add { base.eventLog += value; }
      // When the last handler is removed, the live data connection's logger is cleared; without a
      // data connection only the delegate changes.
      remove {
        base.eventLog -= value;
        if (base.eventLog == null && this.dataConnection != null)
          ((DataConnection)(this.dataConnection)).SetConnectionLogger((DataConnectionEventArgs)null);
      }
    }

    public event SyncTransformEventHandler SyncTransformSchema {
      // Handlers are combined into the inherited delegate; removing a handler that was never added
      // leaves it unchanged.
      add { this.syncTransformSchema = (SyncTransformEventHandler)Delegate.Combine(this.syncTransformSchema, value); }
      remove { this.syncTransformSchema = (SyncTransformEventHandler)Delegate.Remove(this.syncTransformSchema, value); }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Category("NetSuite")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A cached non-empty key wins. Otherwise the key for product 13 is fetched and cached, and
        // lookup errors are ignored, so the getter returns an empty string instead of throwing.
        if (this.rtk != null && this.rtk.Length > 0) {
          return this.rtk;
        }

        int epIdx;
        try {
          epIdx = 0;
          this.rtk = LicenseChecker.GetLicenseKey(13, typeof(NetSuiteConnection), ref epIdx);
        } catch (Exception) { }

        return this.rtk == null ? "" : this.rtk;
      }
      set {
        // Null or empty values keep the current key. "-" is stored and then cleared, resetting the
        // key to null so the next get looks it up again.
        if (value != null && value.Length > 0) {
          this.rtk = value;
        }

        if ("-".Equals(value)) {
          this.rtk = null;
        }
      }
    }

    /// <summary>
    /// Whether the runtime license is valid.
    /// </summary>
    public bool CheckRuntimeLicense {
      get {
        // A return code of 0 means valid; any other code yields false.
        int rc = LicenseChecker.CheckLicenseKey(13, this.rtk);
        return rc == 0 ? true : false;
      }
    }

    /// <summary>
    /// The definition of the connection.
    /// </summary>
    internal override DbConnectionStringBuilder ConnString {
      get {
        // The pool is consulted only while no builder is held, and a pooled builder is reused as
        // is. After that, every read parses connectionStringText again, so a value set through
        // ConnectionString shows up.
        if (this.connString == null) {
          ConnectionStringResult prev = ConnectionPoolManager.GetInstance().Find(connectionStringText);
          if (prev != null && prev.Builder != null) {
            this.connString = (NetSuiteConnectionStringBuilder)(prev.Builder);
            return this.connString;
          }
          this.connString = new NetSuiteConnectionStringBuilder(connectionStringText);
          return this.connString;
        }
        this.connString = new NetSuiteConnectionStringBuilder(connectionStringText);
        return this.connString;
      }
    }

    /// <summary>
    /// The ADO.NET connection string.
    /// </summary>
    public override string ConnectionString {
      get {
        // Returns the builder's normalized string, not the raw text, so its form may differ from
        // what was assigned.
        NetSuiteConnectionStringBuilder csb = (NetSuiteConnectionStringBuilder)this.ConnString;
        string cs = csb.ConnectionString;
        return cs;
      }
      set {
        // PreConnectionStringChange runs before the text is replaced; the new text is parsed on
        // the next ConnString read.
        this.PreConnectionStringChange();
        this.connectionStringText = value;
      }
    }

    /// <summary>
    /// Information about the connection to the underlying technology.
    /// </summary>
    internal override DataConnection DataConnection {
      get {
        // Built on first access through Initialize, which also copies the connection properties
        // in.
        if (dataConnection == null) {
          this.Initialize();
        }
        return dataConnection;
      }
    }

    /// <summary>
    /// The number of seconds to wait while trying to establish a
    /// connection before terminating the attempt and generating an
    /// error.
    /// </summary>
    public override int ConnectionTimeout {
      get {
        // Reading this creates the data connection if needed, so it works on a closed connection
        // too.
        int connectionTimeout = DataConnection.GetTimeout();
        return connectionTimeout;
      }
    }

    /// <summary>
    /// The name of current database.
    /// </summary>
    public override string Database {
      get {
        string database = this.DataConnection.GetCatalogName();
        return database;
      }
    }

    /// <summary>
    /// The product title of the data source.
    /// </summary>
    public override string DataSource {
      get {
        string dataSource = DriverMetadata.ProductTitle;
        return dataSource;
      }
    }

    /// <summary>
    /// The NetSuiteProviderFactory instance that this connection uses.
    /// </summary>
    protected override DbProviderFactory DbProviderFactory {
      get {
        DbProviderFactory pf = ProviderFactory;
        return pf;
      }
    }

    /// <summary>
    /// The NetSuiteProviderFactory instance that this connection uses.
    /// </summary>
    public NetSuiteProviderFactory ProviderFactory {
      get {
        NetSuiteProviderFactory pf = NetSuiteProviderFactory.Instance;
        return pf;
      }
    }

    /// <summary>
    /// A version string for the provider.
    /// </summary>
    public override string ServerVersion {
      get {
        string serverVersion = "24.0.9175.0";
        return serverVersion;
      }
    }

    /// <summary>
    /// The current state of the connection.
    /// </summary>
    public override ConnectionState State {
      get {
        // Reports Open only when a data connection exists and says it is pooled.
        ConnectionState state = (dataConnection != null && dataConnection.IsPooled()) ? ConnectionState.Open : ConnectionState.Closed;
        return state;
      }
    }


    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      DbTransaction transaction = BeginTransaction(isolationLevel);
      return transaction;
    }

    public static void RegisterFunction(ProviderFunction function) {
      FunctionRegistry.Register(function);
    }

    public new NetSuiteTransaction BeginTransaction(IsolationLevel isolationLevel) {
      // Opens on demand. Without transaction support the returned transaction is local only:
      // nothing starts, and it reports ReadCommitted whatever level was asked for. Otherwise the
      // level is set before the transaction starts. It is kept in _transaction so Close can
      // dispose it, and any failure, including one from Open, is wrapped.
      try {
        if (this.State != ConnectionState.Open)
          this.Open();
        if (!dataConnection.GetBoolSettingOrDefault(ConnectionFeature.SupportsTransactions, false))
          _transaction = new NetSuiteTransaction(this);
        else {
          dataConnection.SetIsolationLevel((int)isolationLevel);
          dataConnection.StartTransaction();
          _transaction = new NetSuiteTransaction(this, isolationLevel);
        }
      } catch (Exception e) {
        throw NetSuiteErrors.WrapException(e);
      }
      return this._transaction;
    }

    /// <summary>
    /// Ambient System.Transactions transactions are not joined; the call does nothing.
    /// </summary>
    public override void EnlistTransaction(Transaction transaction) {
      return;
    }

    public override void ChangeDatabase(string databaseName) {
    }

    /// <summary>
    /// Closes one or more open connections or returns them to the pool.
    /// </summary>
    public override void Close() {
      try {
        // A pending transaction is disposed first, which rolls it back if still open. The field is
        // cleared so a later BeginTransaction starts fresh.
        if (_transaction != null) {
          _transaction.Dispose();
          _transaction = null;
        }

        // StateChange fires only if the base close changed State, so closing a closed connection
        // raises no event.
        ConnectionState oldState = this.State;
        base.Close();
        if (this.State != oldState)
          this.OnStateChange(new StateChangeEventArgs(oldState, this.State));
      } catch (Exception e) {
        throw NetSuiteErrors.WrapException(e);
      }
    }

    /// <summary>
    /// Returns A NetSuiteCommand object, when cast to an IDbCommand,
    /// represents a stored procedure or an SQL statement to execute at a NetSuite
    /// data source.
    /// </summary>
    protected override DbCommand CreateDbCommand() {
      DbCommand cmd = new NetSuiteCommand("", this);
      return cmd;
    }

    public NetSuiteCommand CreateCommand() {
      NetSuiteCommand cmd = new NetSuiteCommand("", this);
      return cmd;
    }

    /// <summary>
    /// Opens a connection with the property settings specified by the
    /// ConnectionString.
    /// </summary>
    public override void Open() {
      // Properties are copied from the builder only when the pool has no entry for this text.
      if (this.State == ConnectionState.Open) return;
      try {
        ConnectionStringResult spm = ConnectionPoolManager.GetInstance().Find(connectionStringText);
        if (spm == null)
          this.InitializeProperties();
        ConnectionState oldState = this.State;
        base.Open();
        if (this.State != oldState)
          this.OnStateChange(new StateChangeEventArgs(oldState, this.State));
      } catch (ArgumentException) {
        throw;
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        throw NetSuiteErrors.WrapException(e);
      }
    }

    override internal void Initialize() {
      // Properties must be filled before the data connection is created and handed them.
      InitializeProperties();
      this.dataConnection = new DataConnectionImpl(DriverMetadata.EditionName);
      this.dataConnection.SetProperties(this.Properties);
    }

    internal void ValidateLicense() {
      // The key search runs only until one validation succeeds. It tries the key already held,
      // then the connection string's RTK, then the data connection's rtk property, so connString
      // and dataConnection must already exist.
      if (!this.rtk_pass) {
        if (!string.IsNullOrEmpty(this.connString.RTK) && string.IsNullOrEmpty(this.rtk)) {
          this.rtk = this.connString.RTK;
        }
        if (string.IsNullOrEmpty(this.rtk)) {
          this.rtk = dataConnection.GetStringProperty("rtk");
        }

        bool valid = false;
        if (!this.rtk_pass) {
          try {
            LicenseChecker.ValidateKey(13, typeof(NetSuiteConnection), rtk, valid, ref daysLeft);
            this.rtk_pass = true;
          } catch (Exception e) {
            // The failure message goes to the configured log file when one is set; logging errors
            // are ignored and the original exception is rethrown.
            string logFile = dataConnection.GetStringProperty("logfile");
            if (!StringUtil.IsNullOrEmpty(logFile)) {
              try {
                LogFactory.GetLogger(logFile).Write(0, "Error validating license: " + e.Message);
              } catch (Exception) {}
            }
            throw;
          }
        }
      }
      // With no days left, a server license is needed, and GetLicenseInfo is consulted only when a
      // broker protocol is configured. TDS accepts ENT, SRRF or 1SRV; MySQL also accepts PRO; any
      // other protocol, or none, throws a LicenseException.
      if (daysLeft <= 0) {
        string proto = this.Config("SqlBrokerDaemonProtocol");
        string edition = "";
        if (!StringUtil.IsNullOrEmpty(proto)) {
          string edt;
          int pedt;
          ServerLicenseHelper.GetLicenseInfo(out edt, out pedt, ref daysLeft);
          edition = ServerLicenseHelper.GetEditionName(edt);
        }

        if (StringUtil.EqualsIgnoreCase("TDS", proto)) {
          if (!("ENT".Equals(edition) || "SRRF".Equals(edition) || "1SRV".Equals(edition))) {
            throw MessageFormatter.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for NetSuite 2024");
          }
        } else if (StringUtil.EqualsIgnoreCase("MySQL", proto)) {
          if (!("PRO".Equals(edition) || "ENT".Equals(edition) || "SRRF".Equals(edition) || "1SRV".Equals(edition))) {
            throw MessageFormatter.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for NetSuite 2024");
          }
        } else {
          throw MessageFormatter.CreateException("LicenseException", "These are internal classes not to be used directly.");
        }
      }
    }

    public System.Collections.Hashtable GetLastResult() {
      System.Collections.Hashtable lastResult = ExtendedDataHashtable();
      return lastResult;
    }

    public void TestConnection() {
      DoTestConnection();
    }

    public void Cancel() {
      DoCancel();
    }

    /// <summary>
    /// Setting the connection wide connection property.
    /// </summary>
    public void SetConnectionProperty(string name, object value) {
      // Names are normalized before storage. Only names starting with "_modify_" are also pushed
      // to an existing data connection as strings, with null becoming empty; other names change
      // only the stored property set.
      this.Properties.SetValue(StringUtil.NormalizePropertyName(name), value);
      if (this.dataConnection != null && name.StartsWith("_modify_"))
        this.dataConnection.UpdateProperty(StringUtil.NormalizePropertyName(name), value + "");
    }

    public override DataTable GetSchema() {
      // The overloads pass down to SchemaInternal, with no restrictions unless they are given.
      DataTable schema = GetSchema(SchemaCollectionNames.MetaDataCollections);
      return schema;
    }

    public override DataTable GetSchema(string collection) {
      DataTable schema = GetSchema(collection, null);
      return schema;
    }

    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        return SchemaInternal(collection, restrictions);
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        throw NetSuiteErrors.WrapException(e);
      }
    }

    public string Config(string config) {
      // Wraps the name in a ConfigurationKey for ProcessConfig; ValidateLicense uses this to read
      // SqlBrokerDaemonProtocol.
      ConfigurationKey propConfig = new ConfigurationKey(config);
      string cfg = ProcessConfig(propConfig);
      return cfg;
    }

    static public void ClearPool(NetSuiteConnection connection) {
      // Pools are keyed by the raw connection string text; a null connection is ignored.
      if (connection != null) {
        ConnectionPoolManager.GetInstance().ClearPool(connection.connectionStringText);
      }
    }

    static public void ClearAllPools() {
      ConnectionPoolManager.GetInstance().ClearAllPools();
    }

    public object Clone() {
      // The clone gets the normalized string and the same key; a non-null key is validated again
      // in its constructor.
      object o = new NetSuiteConnection(this.ConnectionString, this.rtk);
      return o;
    }

    public List<ProviderWarning> GetWarnings() {
      // Always returns null, not an empty list; ClearWarnings does nothing.
      List<ProviderWarning> warnings = null;
      return warnings;
    }

    public void ClearWarnings() {
    }

    /// <summary>
    /// Sets a new default token store factory for connections.
    /// </summary>
    /// <param name="factory">An object implementing the token store factory interface.</param>
    public static void SetTokenStoreFactory(object factory) {
      // The factory is wrapped in an adapter and installed as the default for data connections;
      // null is rejected before anything changes.
      if (factory == null) {
        throw new ArgumentNullException("Cannot assign null token store factory on connection");
      }
      DataConnection.SetDefaultTokenStoreFactory(new TokenStoreFactoryAdapter(factory));
    }

    /// <summary>
    /// Sets a new default OAuth token refresher for connections.
    /// </summary>
    /// <param name="refresher">An object implementing the OAuth token refresh interface.</param>
    public static void SetOAuthTokenRefresh(object refresher) {
      // Same pattern as SetTokenStoreFactory, for the default OAuth refresher.
      if (refresher == null) {
        throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
      }
      DataConnection.SetDefaultOAuthRefresher(new OAuthRefresherAdapter(refresher));
    }

    #region Private Methods
    private void InitializeProperties() {
      // User input properties are taken from the first builder only. Documented properties are
      // copied first, then undocumented ones under normalized names.
      NetSuiteConnectionStringBuilder connString = (NetSuiteConnectionStringBuilder)this.ConnString;

      if (base.userInputProperties == null) {
        base.userInputProperties = connString.UserInputProperties;
      }

      connString.PropertyManagerInternal.CopyTo(this.Properties);

      foreach (KeyValuePair<string, string> prop in connString.UndocumentedProperties) {
        this.Properties.SetValue(StringUtil.NormalizeUndocumentedName(prop.Key), prop.Value);
      }
    }

    #endregion
  }

  /// <summary>
  /// Supplies licenses for NetSuiteConnection through its LicenseProvider attribute.
  /// </summary>
  internal sealed class NetSuiteConnectionExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int epIdx = 0;
      LicenseKeyData l = null;

      // A null context yields no license.
      if (null == context) {
        return null;
      }

      // At runtime a saved key, if any, becomes the license as null-terminated bytes and is copied
      // into the instance's RuntimeLicense; the instance must be a NetSuiteConnection or the cast
      // throws.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string rtkey = null;
        try {
          rtkey = context.GetSavedLicenseKey(type, null);
        } catch (Exception) { }
        if (rtkey != null) {
          l = new LicenseKeyData(Encoding.Default.GetBytes(rtkey + "\0"));
          NetSuiteConnection x = (NetSuiteConnection)instance;
          x.RuntimeLicense = rtkey;
        }
        if (l != null) {
          return l;
        }
      }

      // Otherwise, at design time or with no saved key, the key for product index 1 is saved into
      // the context when found, and an empty license is returned either way.
      if (l == null) {
        string key = null;
        try {
          key = LicenseChecker.GetLicenseKey(1, type, ref epIdx);
        } catch (Exception) { }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }

      return new LicenseKeyData(null);
    }
  }
}
