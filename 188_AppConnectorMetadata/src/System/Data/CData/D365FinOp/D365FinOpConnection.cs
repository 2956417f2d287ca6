/*
 * Implements an ADO.NET connection that keeps its settings as a raw connection string and builds a
 * typed builder from it when asked. Open checks the connection pool, copies builder values into
 * the property cache when no pooled entry exists, then defers to the base class and raises
 * StateChange. Initialize performs the same property copy and then creates the native data
 * connection, held in proxy, which most getters create on first access. License state (rtk,
 * rtk_pass, daysLeft) is filled in by the constructor or by ValidateLicense. A companion
 * LicenseProvider supplies the saved key at runtime or resolves and saves one.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Data;
using System.Threading;
using System.Transactions;
using ZenraRa;
using App.Connector.Metadata;

namespace System.Data.CData.D365FinOp
{
  [ToolboxItem("System.Data.CData.D365FinOp.D365FinOpConnectionToolboxItem, System.Data.CData.D365FinOp.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [LicenseProvider(typeof(D365FinOpConnectionExtraValues))]
  [Designer("System.Data.CData.D365FinOp.D365FinOpConnectionDesigner, System.Data.CData.D365FinOp.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class D365FinOpConnection : ProviderConnectionBase, IDbConnection, IDisposable, ICloneable
  {
    /// <summary>
    /// Typed builder used by InitializeProperties and ValidateLicense; ValidateLicense reads this
    /// field directly, so it is still null until ConnString has been read.
    /// </summary>
    internal new D365FinOpConnectionStringBuilder connString = null;
    internal override DbConnectionStringBuilder ConnString
    {
      // The first read reuses the pooled builder for the same string when there is one, and
      // otherwise parses the string. Every later read parses connectionStringValue again, so a new
      // ConnectionString value shows up on the next read.
      get {
        if (connString == null) {
          ConnectionInfo r;
          if ((r = ConnectionPoolManager.GetInstance().GetConnectionInfo(this.connectionStringValue)) != null && r.ConnectionStringBuilder != null) {
            connString = (D365FinOpConnectionStringBuilder)r.ConnectionStringBuilder;
            return connString;
          } else {
            connString = new D365FinOpConnectionStringBuilder(this.connectionStringValue);
            return connString;
          }
        } else {
          connString = new D365FinOpConnectionStringBuilder(this.connectionStringValue);
          return connString;
        }
      }
    }
    /// <summary>
    /// Runtime key, set by a constructor, by RuntimeLicense or from the RTK connection property;
    /// rtk_pass becomes true only after validation returns without throwing, and later
    /// ValidateLicense calls then skip validation.
    /// </summary>
    private string rtk;
    private bool rtk_pass = false;
    /// <summary>
    /// Starts at -1 and is written by reference by the validator; ValidateLicense compares it with
    /// 0 to decide whether the protocol and edition checks apply.
    /// </summary>
    private int daysLeft = -1;
    private D365FinOpTransaction _transaction;
    /// <summary>
    /// Runs once, before the first instance or static member is used, so the language is set before
    /// any message is built.
    /// </summary>
    static D365FinOpConnection() {
      LocaleSetup.SetLanguage("en");
    }
    public D365FinOpConnection() : this("") {}
    ~D365FinOpConnection(){}
    public D365FinOpConnection(D365FinOpConnectionStringBuilder settings) : this(settings.ConnectionString, null) {}
    public D365FinOpConnection(D365FinOpConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {}
    public D365FinOpConnection(string connectionString) : this(connectionString, null) { }
    public D365FinOpConnection(string connectionString, string rtk){
      this.connectionStringValue = connectionString;
      // A key given to the constructor is validated at once; if Validate throws, construction
      // fails and rtk_pass stays false.
      if(rtk != null){
        this.rtk = rtk;
        LicenseValidator.Validate(14, typeof(D365FinOpConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
    }
    public event ProviderConnectionBase.ConnectionLogHandler Log {
      add {
        this.LogInternal += value;
      }
      // When the last subscriber leaves, the proxy's log handler is cleared as well, but only if
      // the proxy already exists.
      remove {
        this.LogInternal -= value;
        if (this.LogInternal == null && this.proxy != null)
          this.proxy.SetLogHandler(null);
      }
    }
    private License license = null;
    private static readonly Object licenseManagerLock = new Object();
    [Editor(typeof(AboutD365FinOpConnectionTypeEditor), typeof(UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for Dynamics 365 Finance and Operations 2020 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        return "CData ADO.NET Provider for Dynamics 365 Finance and Operations 2020 [Build 7703]";
      }
      set { }
    }
    public event SyncTransformEventHandler SyncTransformSchema {
      add {
        // Delegate.Combine and Delegate.Remove build new delegates; removing a handler that was
        // never added leaves STS as it was, and removing the last one makes it null.
        this.STS = Delegate.Combine(this.STS, value);
      }
      remove {
        this.STS = Delegate.Remove(this.STS, value);
      }
    }

    public event SyncTransformEventHandler SyncTransformRow {
      add {
        this.STR = Delegate.Combine(this.STR, value);
      }
      remove {
        this.STR = Delegate.Remove(this.STR, value);
      }
    }
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Category("D365FinOp")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    public string RuntimeLicense {
      // Returns the stored key if it is non-empty; otherwise it tries to resolve one and stores
      // it, swallowing any error, so callers get "" and never null.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int daysLeft = 0;
          rtk = LicenseValidator.ResolveRuntimeKey(14, typeof(D365FinOpConnection), ref daysLeft);
        } catch (Exception) {}
        return (rtk == null ? "" : rtk);
      }
      // A null or empty value is ignored. "-" clears the key: the first line stores "-", then the
      // second line resets it to null.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if ("-".Equals(value)) rtk = null;
      }
    }
    public bool CheckRuntimeLicense {
      get {
        // Only a result of 0 counts as valid; any other code gives false.
        int r = LicenseValidator.CheckRuntimeKey(14, rtk);
        if (r == 0) {
          return true;
        } else {
          return false;
        }
      }
    }
    public override string ConnectionString {
      get {
        D365FinOpConnectionStringBuilder builder = (D365FinOpConnectionStringBuilder)this.ConnString;
        string str = builder.ConnectionString;
        return str;
      }
      // CheckPooling runs before the string is replaced, and the ConnString getter parses the new
      // value on its next read.
      set {
        this.CheckPooling();
        this.connectionStringValue = value;
      }
    }
    internal override DataConnectionBase DataConnection {
      get {
        // Reading ConnectionTimeout or Database creates the proxy on demand, even while the
        // connection is closed.
        if (this.proxy == null)
          this.Initialize();
        return proxy;
      }
    }
    public override int ConnectionTimeout {
      get {
        return this.DataConnection.ConnectionTimeout;
      }
    }
    public override string Database {
      get {
        string db = this.DataConnection.Database;
        // An empty name is reported as null rather than "".
        if (String.IsNullOrEmpty(db))
          return null;
        return db;
      }
    }
    public override string DataSource {
      get {
        return PropertyCatalog2.DefaultLocation;
      }
    }
    protected override DbProviderFactory DbProviderFactory {
      get {
        return this.ProviderFactory;
      }
    }
    public D365FinOpProviderFactory ProviderFactory {
      get {
        return D365FinOpProviderFactory.Instance;
      }
    }
    public override string ServerVersion {
      get {
        return "20.0.7703.0";
      }
    }
    public override ConnectionState State {
      get {
        int proxyState;
        // Only Open or Closed is ever reported: Closed when there is no proxy or the proxy says it
        // is not open.
        if (this.proxy == null || !this.proxy.IsOpen()) {
          proxyState = (int)ConnectionState.Closed;
        } else {
          proxyState = (int)ConnectionState.Open;
        }
        return (ConnectionState)proxyState;
      }
    }
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return this.BeginTransaction(isolationLevel);
    }
    public static void RegisterFunction(ProviderFunction function) {
      FunctionRegistry.Register(function);
    }
    public new D365FinOpTransaction BeginTransaction(IsolationLevel isolationLevel) {
        // Opens the connection first if needed; every failure, including one from Open, is
        // rethrown through ErrorHelper.
        try {
          if (this.State != ConnectionState.Open)
            this.Open();
          // Without native transaction support, a transaction object is returned with no isolation
          // level and nothing is started on the proxy.
          if (proxy.Supports(ConnectionFlag.SupportsTransactions, false)) {
            proxy.SetTransactionIsolationLevel((int)isolationLevel);
            proxy.StartTransaction();
            // The new transaction replaces _transaction, which Close disposes later.
            this._transaction = new D365FinOpTransaction(this, isolationLevel);
          } else {
            this._transaction = new D365FinOpTransaction(this);
          }
        } catch (Exception e) {
          throw ErrorHelper.CreateException(e);
        }
        return this._transaction;
    }
    /// <summary>
    /// Both are no-ops: ambient transactions are not joined, and the database name is not changed.
    /// </summary>
    public override void EnlistTransaction(Transaction transaction) {}
    public override void ChangeDatabase(string databaseName) {}
    public override void Close() {
      try {
        // The pending transaction is disposed and dropped before the base close, so a closed
        // connection keeps no transaction.
        if (_transaction != null) {
          this._transaction.Dispose();
          this._transaction = null;
        }
        // State is captured before closing, so StateChange fires only when Close actually changed
        // it, for example Open to Closed, and not when the connection was already closed.
        ConnectionState state = this.State;
        base.Close();
        if (state != this.State) {
          this.OnStateChange(new StateChangeEventArgs(state, this.State));          
        }
      } catch (Exception e) {
        throw ErrorHelper.CreateException(e);
      }
    }
    protected override DbCommand CreateDbCommand() {
      return new D365FinOpCommand("", this);
    }
    public new D365FinOpCommand CreateCommand() {
      return new D365FinOpCommand("", this);
    }
    public override void Open() {
      // Opening an open connection returns at once and raises no event.
      if (this.State == ConnectionState.Open)
        return;
      try {
        // With no pool entry for this string, builder values are copied into the cache before
        // base.Open; a pooled connection skips that copy.
        ConnectionInfo r = ConnectionPoolManager.GetInstance().GetConnectionInfo(this.connectionStringValue);
        if (r == null) {
          this.InitializeProperties();
        }
        ConnectionState state = this.State;
        base.Open();
        if (state != this.State) {
          this.OnStateChange(new StateChangeEventArgs(state, this.State));
        }
      } catch (System.Data.Common.DbException) {
        throw;
      } catch (ArgumentException) {
        throw;
      } catch (Exception e) {
        throw ErrorHelper.CreateException(e);
      }
    }
    internal override void Initialize() {
      // Properties must be cached before the native connection is created and handed the cacher,
      // or it would not see them.
      this.InitializeProperties();
      this.proxy = new NativeDataConnection(PropertyCatalog2.ProviderId);
      this.proxy.CacheData(this.propertyCacher);
    }
    /// <summary>
    /// Requires ConnString to have been read, so that connString is set, and requires proxy to
    /// exist, because the catch block reads the log file setting from it.
    /// </summary>
    internal void ValidateLicense() {
      if(!rtk_pass){
        // The RTK connection property is used only when no key is set yet; a key from a
        // constructor or from RuntimeLicense takes priority.
        if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)){
          rtk = connString.RTK;
        }
        if(!rtk_pass){
          try {
            LicenseValidator.Validate(14, typeof(D365FinOpConnection), rtk, ref daysLeft);
            rtk_pass = true;
          } catch(Exception e){
            // The failure is written to the configured log file when there is one; a logging error
            // is swallowed so that the original exception is the one rethrown.
            string logfile = proxy.GetProperty("logfile");
            if(!String.IsNullOrEmpty(logfile)){
              try{
                LogManager.GetLog(logfile).Write(0, "Error validating license: " + e.Message);
              } catch(Exception){}
            }
            throw;
          }
        }
      }
      
      // When daysLeft is 0 or less, the protocol setting decides: TDS needs version ENT, SRRF or
      // 1SRV, and MySQL also accepts PRO. Any other or missing protocol throws. For example,
      // daysLeft 0 with protocol "MySQL" and version "PRO" passes, but the same values with "TDS"
      // throw.
      if(daysLeft <= 0){
        string version = LicenseValidator.GetLicenseVersion();
        string proto = Config("SqlBrokerDaemonProtocol");
        if(StringHelper.Equal("TDS", proto)){
          if(!"ENT".Equals(version) && !"SRRF".Equals(version) && !"1SRV".Equals(version)){
            throw LicenseErrors.CreateFormatted("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[]{"CData Provider for Dynamics 365 Finance and Operations 2020"});
          }
        } else if (StringHelper.Equal("MySQL", proto)){
          if(!"PRO".Equals(version) && !"ENT".Equals(version) && !"SRRF".Equals(version) && !"1SRV".Equals(version)){
            throw LicenseErrors.CreateFormatted("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[]{"CData Provider for Dynamics 365 Finance and Operations 2020"});
          }
        } else {
          throw LicenseErrors.CreateFormatted("LicenseException", "These are internal classes not to be used directly.", new object[0]);
        }
      }
    }
    public Hashtable GetLastResult() {
      return base.GetLastResultTable();
    }
    public void TestConnection() {
      this.Admin();
    }
    public void SetConnectionProperty(string name, object value) {
      // The value is always cached under its unaliased name. Only names that start with
      // "_modify_", checked before unaliasing, are also pushed to a live proxy, as a string in
      // which null becomes "".
      this.propertyCacher.SetCachedValue(StringHelper.UnAlias(name), value);
      if (proxy != null && name.StartsWith("_modify_")) {
        proxy.SetConfigProperty(StringHelper.UnAlias(name), value + String.Empty);
      }
    }
    public override DataTable GetSchema() {
      // With no collection given, the Tables collection is returned.
      return GetSchema(SchemaCollections.Tables);
    }
    public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);
    }
    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        // DbException passes through unchanged; other errors are wrapped by ErrorHelper.
        return this.GetDataTable(collection, restrictions);
      } catch (System.Data.Common.DbException) {
        throw;
      } catch (Exception e) {
        throw ErrorHelper.CreateException(e);
      }
    }
    public new string Config(string config) {
      ConfigKey c = new ConfigKey(config);
      return base.Config(c);
    }
    public static void ClearPool(D365FinOpConnection connection){
      // A null connection is ignored; otherwise only the pool keyed by this connection's string is
      // released.
      if(connection != null){
        ConnectionPoolManager.GetInstance().ReleasePool(connection.connectionStringValue);
      }
    }
    public static void ClearAllPools(){
      ConnectionPoolManager.GetInstance().ReleaseAllPools();
    }
    public object Clone() {
      // The clone gets the connection string and the runtime key only; it starts closed, with no
      // proxy, transaction or cached properties.
      return new D365FinOpConnection(this.ConnectionString, rtk);
    }

    public List<ConnectionWarning> GetWarnings() {
      // Always returns null, and ClearWarnings does nothing, so callers must allow for a null
      // list.
      List<ConnectionWarning> warnings = null;
      return warnings;
    }

    public void ClearWarnings() {
    }
    public static void SetTokenStoreFactory(object factory) {
      // Null is rejected. Any other object is wrapped in an adapter and passed to the static
      // DataConnectionBase setter, so the factory is not tied to one connection.
      if (factory == null) {
        throw new ArgumentNullException("Cannot assign null token store factory on connection");
      }
      DataConnectionBase.SetTokenStoreFactory(new TokenStoreFactoryAdapter(factory));  
    }
    private void InitializeProperties() {
      // Each builder value is cached only when the key is still missing, so values set earlier
      // through SetConnectionProperty win. Undocumented properties are then written without that
      // check and overwrite whatever is there.
      D365FinOpConnectionStringBuilder builder = (D365FinOpConnectionStringBuilder)this.ConnString;
      CacheDefaultProperty("ADFSServer", builder.ADFSServer);
      CacheDefaultProperty("AuthScheme", builder.AuthScheme);
      CacheDefaultProperty("AutoCache", builder.AutoCache);
      CacheDefaultProperty("AzureEnvironment", builder.AzureEnvironment);
      CacheDefaultProperty("AzureTenant", builder.AzureTenant);
      CacheDefaultProperty("CacheConnection", builder.CacheConnection);
      CacheDefaultProperty("CacheLocation", builder.CacheLocation);
      CacheDefaultProperty("CacheMetadata", builder.CacheMetadata);
      CacheDefaultProperty("CacheProvider", builder.CacheProvider);
      CacheDefaultProperty("CacheTolerance", builder.CacheTolerance);
      CacheDefaultProperty("CallbackURL", builder.CallbackURL);
      CacheDefaultProperty("CrossCompany", builder.CrossCompany);
      CacheDefaultProperty("DefaultDomain", builder.DefaultDomain);
      CacheDefaultProperty("Edition", builder.Edition);
      CacheDefaultProperty("EnableForeignKeyDetection", builder.EnableForeignKeyDetection);
      CacheDefaultProperty("FirewallPassword", builder.FirewallPassword);
      CacheDefaultProperty("FirewallPort", builder.FirewallPort);
      CacheDefaultProperty("FirewallServer", builder.FirewallServer);
      CacheDefaultProperty("FirewallType", builder.FirewallType);
      CacheDefaultProperty("FirewallUser", builder.FirewallUser);
      CacheDefaultProperty("IncludeDualTable", builder.IncludeDualTable);
      CacheDefaultProperty("IncludeNavigationProperties", builder.IncludeNavigationProperties);
      CacheDefaultProperty("InitiateOAuth", builder.InitiateOAuth);
      CacheDefaultProperty("LimitKeySize", builder.LimitKeySize);
      CacheDefaultProperty("Location", builder.Location);
      CacheDefaultProperty("Logfile", builder.Logfile);
      CacheDefaultProperty("LogModules", builder.LogModules);
      CacheDefaultProperty("MapToInt", builder.MapToInt);
      CacheDefaultProperty("MapToLongVarchar", builder.MapToLongVarchar);
      CacheDefaultProperty("MapToWVarchar", builder.MapToWVarchar);
      CacheDefaultProperty("MaximumColumnSize", builder.MaximumColumnSize);
      CacheDefaultProperty("MaxLogFileCount", builder.MaxLogFileCount);
      CacheDefaultProperty("MaxLogFileSize", builder.MaxLogFileSize);
      CacheDefaultProperty("MaxRows", builder.MaxRows);
      CacheDefaultProperty("OAuthAccessToken", builder.OAuthAccessToken);
      CacheDefaultProperty("OAuthClientId", builder.OAuthClientId);
      CacheDefaultProperty("OAuthClientSecret", builder.OAuthClientSecret);
      CacheDefaultProperty("OAuthExpiresIn", builder.OAuthExpiresIn);
      CacheDefaultProperty("OAuthGrantType", builder.OAuthGrantType);
      CacheDefaultProperty("OAuthRefreshToken", builder.OAuthRefreshToken);
      CacheDefaultProperty("OAuthSettingsLocation", builder.OAuthSettingsLocation);
      CacheDefaultProperty("OAuthTokenTimestamp", builder.OAuthTokenTimestamp);
      CacheDefaultProperty("OAuthVerifier", builder.OAuthVerifier);
      CacheDefaultProperty("Offline", builder.Offline);
      CacheDefaultProperty("OrganizationURL", builder.OrganizationURL);
      CacheDefaultProperty("Other", builder.Other);
      CacheDefaultProperty("ProxyAuthScheme", builder.ProxyAuthScheme);
      CacheDefaultProperty("ProxyAutoDetect", builder.ProxyAutoDetect);
      CacheDefaultProperty("ProxyExceptions", builder.ProxyExceptions);
      CacheDefaultProperty("ProxyPassword", builder.ProxyPassword);
      CacheDefaultProperty("ProxyPort", builder.ProxyPort);
      CacheDefaultProperty("ProxyServer", builder.ProxyServer);
      CacheDefaultProperty("ProxySSLType", builder.ProxySSLType);
      CacheDefaultProperty("ProxyUser", builder.ProxyUser);
      CacheDefaultProperty("PseudoColumns", builder.PseudoColumns);
      CacheDefaultProperty("Readonly", builder.Readonly);
      CacheDefaultProperty("RTK", builder.RTK);
      CacheDefaultProperty("SSLServerCert", builder.SSLServerCert);
      CacheDefaultProperty("SupportEnhancedSQL", builder.SupportEnhancedSQL);
      CacheDefaultProperty("Tables", builder.Tables);
      CacheDefaultProperty("Timeout", builder.Timeout);
      CacheDefaultProperty("UpperCaseIdentifiers", builder.UpperCaseIdentifiers);
      CacheDefaultProperty("UseClientSidePaging", builder.UseClientSidePaging);
      CacheDefaultProperty("UseDynamicStoredProcedures", builder.UseDynamicStoredProcedures);
      CacheDefaultProperty("Verbosity", builder.Verbosity);
      CacheDefaultProperty("Views", builder.Views);
      foreach (KeyValuePair<string, string> pair in builder.UndocumentedProperties) {
        this.propertyCacher.SetCachedValue(StringHelper.UnAlias(pair.Key), pair.Value);
      }
    }
    /// <summary>
    /// Names are unaliased the same way SetConnectionProperty does it, so both paths share keys;
    /// value.ToString() requires the builder property to be non-null.
    /// </summary>
    private void CacheDefaultProperty(string name, object value) {
      string key = StringHelper.UnAlias(name);
      if (!this.propertyCacher.ContainsKey(key)) {
        this.propertyCacher.SetCachedValue(key, value.ToString());
      }
    }
  }

  /// <summary>
  /// Supplies licenses to LicenseManager for the connection type: null when there is no context, or
  /// a key-backed license at runtime when a saved key exists, or else an empty license after trying
  /// to resolve and save a key.
  /// </summary>
  internal sealed class D365FinOpConnectionExtraValues : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      int daysLeft = 0;
      LicenseObject license = null;
      if(null == context) {
        return null;
      }  else if(context.UsageMode == LicenseUsageMode.Runtime){
        // A saved key becomes the license bytes with a trailing NUL, and it is also pushed into
        // the connection's RuntimeLicense; the cast requires instance to be a D365FinOpConnection.
        string licenseKey = context.GetSavedLicenseKey(type, null);
        if(licenseKey != null) {
          license = new LicenseObject(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
          D365FinOpConnection conn = (D365FinOpConnection)instance;
          conn.RuntimeLicense = licenseKey;
        }
        if (license != null) {
          return license;
        }
      }

      // Reached with license still null, both outside runtime mode and at runtime when no key is
      // saved. A resolved key is saved into the context, and resolution errors are swallowed.
      if(license == null) {
        string licenseKey = null;
        try{
          licenseKey = LicenseValidator.ResolveRuntimeKey(1, type, ref daysLeft);
        } catch(Exception) {}

        if (licenseKey != null) {
          context.SetSavedLicenseKey(type, licenseKey);
        }
      }

      // Whether or not a key was resolved, the license returned here carries no key bytes.
      return new LicenseObject(null);
    }
  }
}
