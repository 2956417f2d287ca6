/*
 * Implements the provider's ADO.NET connection. It keeps the raw connection string, resolves it
 * into a settings builder (taken from the pool when possible), creates the underlying session
 * lazily, and validates a runtime license key. Open and Close delegate to the base class and raise
 * StateChange only when the state actually changed. The connection tracks the transaction from
 * BeginTransaction so that Close can dispose it. Failures are generally rethrown wrapped by
 * ServiceNowMessages.WrapException, except that Open lets ArgumentException and DbException
 * through and GetSchema lets DbException through.
 */
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing.Design;
using System.Transactions;
using System.Timers;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Security;
using System.Data.Sql;

using QueryRewriting;
using ZenraRa;

namespace System.Data.CData.ServiceNow {
#region ServiceNowConnection
[System.ComponentModel.LicenseProvider(typeof(ServiceNowConnectionExtraValues))]
[System.ComponentModel.Designer("System.Data.CData.ServiceNow.ServiceNowConnectionDesigner, System.Data.CData.ServiceNow.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
[System.ComponentModel.ToolboxItem("System.Data.CData.ServiceNow.ServiceNowConnectionToolboxItem, System.Data.CData.ServiceNow.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
public class ServiceNowConnection : ConnectionBase, IDbConnection, IDisposable, ICloneable  {
  internal ZenraRa.ServiceNowConnectionStringBuilder connString = null;
  
  /// <summary>
  /// Runtime license key, taken from the constructor, the RuntimeLicense setter, the RTK connection
  /// setting or the session's "rtk" property.
  /// </summary>
  private string rtk; 
  /// <summary>
  /// Set once the key has passed the license check, so ValidateLicense does not check it again.
  /// </summary>
  private bool rtk_pass = false;
  private ServiceNowTransaction _transaction = null;

  /// <summary>
  /// Filled in by the license status calls and -1 until then; any value at or below zero makes
  /// ValidateLicense also check the server protocol license.
  /// </summary>
  private int daysLeft = -1;

  [System.ComponentModel.ParenthesizePropertyName(true)]
  [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
  [System.ComponentModel.DefaultValue("CData ODBC Driver for ServiceNow 2024 - www.vendor.example")]
  [System.ComponentModel.Editor(typeof(AboutServiceNowConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public string About {
    get { 
        return "CData ADO.NET Provider for ServiceNow 2024 [Build 9175]";
    }
    // Assignments are ignored, so the displayed text cannot change.
    set { return; }
  }

  /// <summary>
  /// Runs once per process, before the first instance is created or any static member is used.
  /// </summary>
  static ServiceNowConnection() {
    Localizer.L("en");
  }

  // constructors
  public ServiceNowConnection() : this("") { }

  public ServiceNowConnection(ZenraRa.ServiceNowConnectionStringBuilder settings) : this(settings.ConnectionString,null) { }
  
   public ServiceNowConnection(ZenraRa.ServiceNowConnectionStringBuilder settings,
                                      string rtk) : this(settings.ConnectionString,rtk) { }

  public ServiceNowConnection(string connectionString) : this(connectionString,null) { }
  
  public ServiceNowConnection(string connectionString,
								      string rtk) {
    // Only the raw string is kept here; it is parsed when ConnString is first read.
    np = connectionString;
    bool offline = false;
    // A key passed in here is checked immediately, so any exception from the check comes out of
    // the constructor; a null key leaves the check to ValidateLicense.
    if(rtk != null) {
      this.rtk = rtk;
	  QueryRewriting.LicenseManager.ReadLicenseStatus(13, typeof(ServiceNowConnection), rtk, offline, ref this.daysLeft);
      this.rtk_pass = true;
	}
  }

  private static readonly Object licenseManagerLock = new Object();
  private System.ComponentModel.License licenseCache = null;

  public event ConnectionBase.LogHandler Log {
    add { ni += value; }
    // When the last handler is removed, a null LogListener is passed to the session, but only if a
    // session already exists.
    remove {
      ni -= value;
      if (ni == null && no != null) {
        no.A((LogListener)null);
      }
    }
  }

  public event SyncTransformEventHandler SyncTransformSchema {
        add { nj = Delegate.Combine(nj, value); }
        remove { nj = Delegate.Remove(nj, value); }
  }

  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Category("ServiceNow")]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
	get {
        // Returns the cached key if there is one; otherwise it asks the license manager, caches
        // the answer, and returns "" instead of null when that lookup fails.
        if (null != this.rtk && this.rtk.Length > 0)
          return this.rtk;
        int daysUsed = 0;
        try {
          this.rtk = QueryRewriting.LicenseManager.GetLicenseMessage(13, typeof(ServiceNowConnection), ref daysUsed);
        } catch (Exception) { }
        return (null == this.rtk ? "" : this.rtk);
	}
	set {
      // Null and empty values leave the key unchanged, while a single "-" clears it, so the next
      // read asks the license manager again.
      if (null != value && value.Length > 0)
        this.rtk = value;
      if ("-".Equals(value))
        this.rtk = null;
    }
  }

  public bool CheckRuntimeLicense {
    get {
      int code = QueryRewriting.LicenseManager.ValidateKeyString(13, this.rtk);
	  // True only when the validator returns 0; any other code means the key was rejected.
	  return (code == 0 ? true : false);
	}
  }

  internal override DbConnectionStringBuilder ConnString { 
        get { 
            // On the first read a pool lookup by the raw string may supply an already parsed
            // builder; every later read parses a fresh builder from np.
            if( connString == null ){
                ConnectionLookupResult cd = ConnectionPoolManager.b().i( np );
				if( cd != null && cd.bqd != null ) { 
                  connString = (ZenraRa.ServiceNowConnectionStringBuilder) cd.bqd;
				  return connString;
				}
                connString = new ZenraRa.ServiceNowConnectionStringBuilder(np);
                return connString;
            }
            connString = new ZenraRa.ServiceNowConnectionStringBuilder(np);
            return connString;
        }
    }

  public override string ConnectionString {
	get { return ((ZenraRa.ServiceNowConnectionStringBuilder)ConnString).ConnectionString; }
	set {
      // np is replaced only after F() returns, so if F() throws, the old string stays.
      F();
      np = value;
    }
  }

  internal override ConnectionCore DataConnection {
    get {
        // The first access creates the session through Initialize, which also loads the connection
        // properties.
        if (no == null)
          Initialize(); 
      return no;
    }
  }

  public override int ConnectionTimeout {
	get { return DataConnection.rH(); }
  }

  public override string Database {
	get { return DataConnection.dz(); }
  }

  public override string DataSource {
	get { return DriverSettings.ProductName; }
  }

  protected override DbProviderFactory DbProviderFactory {
	get { return ProviderFactory; }
  }
  
  public ServiceNowProviderFactory ProviderFactory {
	get { return ServiceNowProviderFactory.Instance; }
  }

  public override string ServerVersion {
	get { return "24.0.9175.0"; }
  }

  public override ConnectionState State {
	// Reports Open only when a session exists and its L() check returns true, so a connection that
	// was never initialized reads Closed.
	get { return (no != null && ((ConnectionCore)no).L()) ? ConnectionState.Open : ConnectionState.Closed; }
  }
 
  // methods  
  protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
    return BeginTransaction(isolationLevel);
  }

  public static void RegisterFunction(FunctionDefinition function) {
	FunctionRegistry.T(function);
  }

  public new ServiceNowTransaction BeginTransaction(IsolationLevel isolationLevel) { 
    try {
      // Opens the connection if needed, so a transaction can be started on a closed connection.
      if (this.State != ConnectionState.Open)
	    this.Open();
	  // When the session supports transactions, the isolation level is passed as its integer value
	  // and y() is called before the transaction object is built; otherwise a ReadCommitted
	  // transaction object is returned and the session is left alone.
	  if (no.fd(ConnectionFeature.Transactions, false)) {
        no.S((int)isolationLevel);
        no.y();
        // Only the latest transaction is kept, so a second BeginTransaction replaces the first and
        // Close disposes only the newer one.
        _transaction = new ServiceNowTransaction(this, isolationLevel);
      } else {
        _transaction = new ServiceNowTransaction(this);
      }
      return _transaction;
	}catch(Exception ex) {
	  throw ServiceNowMessages.WrapException(ex);
    }
  }

  public override void EnlistTransaction(System.Transactions.Transaction transaction) {
	// do nothing
  }
	    
  public override void ChangeDatabase(string databaseName) {
  }

  public override void Close()  {
	try {
      // A pending transaction is disposed before closing, which rolls it back if it is still open.
      if (_transaction != null) {
  		_transaction.Dispose();
        _transaction = null;
	  }
      // State is recorded before base.Close and compared after it, so StateChange fires only on a
      // real change, such as Open to Closed, and not when the connection was already closed.
      ConnectionState state = this.State;
      base.Close();
      if (state != this.State) {
        OnStateChange(new StateChangeEventArgs(state, this.State));
      }
	}catch(Exception ex) {
	  throw ServiceNowMessages.WrapException(ex);
    }
  } 
   
  protected override DbCommand CreateDbCommand() {
    return new ServiceNowCommand("",this);
  }

  public new ServiceNowCommand CreateCommand() {
    return new ServiceNowCommand("",this);
  }

  public override void Open()  {
    // Opening an open connection returns at once and raises no StateChange.
    if (this.State == ConnectionState.Open)
      return;

    try {
      ConnectionLookupResult cd;
      // Properties are loaded only when the pool has no entry for this exact connection string; a
      // pooled entry skips this step.
      if((cd = ConnectionPoolManager.b().i(np)) == null)
        InitializeProperties();
      ConnectionState state = State;
      base.Open();
      if (state != State) {
        OnStateChange(new StateChangeEventArgs(state, State));
      }
    } catch(ArgumentException) {
      throw;
    } catch(System.Data.Common.DbException) {
	  throw;
	} catch(Exception ex) {
	  throw ServiceNowMessages.WrapException(ex);
    }
  }

  internal override void Initialize() {
    InitializeProperties();
    // Properties are copied into nr first, and nr is then handed to the newly created session.
    no = new ConnectionSession(DriverSettings.EditionName);
    no.i(nr);
  }

  /// <summary>
  /// Until the key has passed, connString and no are used without null checks, so both must already
  /// be set.
  /// </summary>
  internal void ValidateLicense() {
    if (!this.rtk_pass) {
      // Key sources are tried in this order: a key already held, then the RTK connection setting,
      // then the session's "rtk" property.
      if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(this.rtk))
        this.rtk = connString.RTK;
      if (string.IsNullOrEmpty(this.rtk))
        this.rtk = no.MM("rtk");
      bool offline = false;
      if(!this.rtk_pass) {
        try {
          QueryRewriting.LicenseManager.ReadLicenseStatus(13, typeof(ServiceNowConnection), this.rtk, offline, ref this.daysLeft);
          this.rtk_pass = true;
        }
        catch (Exception ex) {
          // On failure, the error is written to the configured log file when one is set; errors
          // from logging are swallowed, and the original exception is rethrown.
          string fileName = no.MM("logfile");
          if (!ImportHelpers.dG(fileName)) {
            try {
              LogManager.P(fileName).c(0, "Error validating license: " + ex.Message);
            } catch (Exception) { }
          }
          throw;
        }
      }
    }
    // Runs on every call while daysLeft is at or below zero, even after the key has passed.
    if (this.daysLeft <= 0) {
      // The protocol decides which license types are accepted: TDS needs ENT, SRRF or 1SRV, MySQL
      // also accepts PRO, and a protocol that matches neither throws.
      string protocol = Config("SqlBrokerDaemonProtocol");
      string licenseType = "";
      if (!ImportHelpers.dG(protocol)) {
        string licenseExtra = "";
        int numlic_unused = 0;
        LicenseInfo.m(out licenseExtra, out numlic_unused, ref this.daysLeft);
        licenseType = LicenseInfo.r(licenseExtra);
      }
      if (ImportHelpers.Cr("TDS", protocol)) {
        if (!"ENT".Equals(licenseType) && !"SRRF".Equals(licenseType) && !"1SRV".Equals(licenseType))
          throw MessageFormatter.D("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[]{"CData Provider for ServiceNow 2024"});
      } else if (ImportHelpers.Cr("MySQL", protocol)) {
        if (!"PRO".Equals(licenseType) && !"ENT".Equals(licenseType) && !"SRRF".Equals(licenseType) && !"1SRV".Equals(licenseType))
          throw MessageFormatter.D("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[]{"CData Provider for ServiceNow 2024"});
      } else {
        throw MessageFormatter.D("LicenseException", "These are internal classes not to be used directly.");
      }
    }
  }

  public System.Collections.Hashtable GetLastResult() {
    return O();
  }

  public void TestConnection() {
    s();
  }

  public void Cancel() {
    t();
  }

  public void SetConnectionProperty(string name, Object value) {
    // The value is always stored in nr; it reaches a live session only for names starting with
    // "_modify_", and it is sent as a string, so a null value becomes "".
    nr.L(ImportHelpers.@do(name), value);
    if (no != null && name.StartsWith("_modify_"))
      no.qz(ImportHelpers.@do(name), ("" + value));
  }

  public override DataTable GetSchema() {
      return GetSchema(SchemaCollectionNames.m);
  }
  public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);
  }
  public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
          // DbException passes through unchanged; any other failure is wrapped.
          return t(collection, restrictions);
      } catch (System.Data.Common.DbException) {
          throw;
      } catch (Exception ex) {
          throw ServiceNowMessages.WrapException(ex);
      }
  }

  public string Config(string config) {
    ConfigEntry cMsg = new ConfigEntry(config);
    return L(cMsg);
  }

  public static void ClearPool(ServiceNowConnection connection) {
    // Pools are keyed by the raw connection string, so only the pool for this exact string is
    // cleared, and a null connection is ignored.
    if (null != connection)
      ConnectionPoolManager.b().op(connection.np);
  }

  public static void ClearAllPools() {
    ConnectionPoolManager.b().oY();
  }

  public object Clone() {
      // The clone gets the same string and key; if the key is not null, the new instance checks it
      // again in its constructor.
      return new ServiceNowConnection(ConnectionString, rtk);
  }
  
  public List<ConnectionWarning> GetWarnings() {
	  List<ConnectionWarning> w = null;
	  return w;
  }

  public void ClearWarnings() {
  }
  
  public static void SetTokenStoreFactory(object factory) {
    if (factory == null){ throw new ArgumentNullException("Cannot assign null token store factory on connection"); }
    // The factory is wrapped and registered through a static call, so the setting is not tied to
    // any one connection.
    ConnectionCore.m(new TokenStoreAdapter(factory));
  }

  public static void SetOAuthTokenRefresh(object refresher) {
    if (refresher == null){ throw new ArgumentNullException("Cannot assign null OAuth refresher on connection"); }
    ConnectionCore.i(new OAuthRefresherAdapter(refresher));
  }
  
  private void InitializeProperties() {
    ZenraRa.ServiceNowConnectionStringBuilder builder = (ZenraRa.ServiceNowConnectionStringBuilder) ConnString;
    // User input properties are captured only the first time properties are initialized on this
    // connection.
    if (nt == null)  {
        nt = builder.UserInputProperties;
    }
    builder.PropertyManagerInternal.o(nr);

    // Undocumented properties are copied after the builder's own properties, and each key is
    // converted through dr first.
    foreach(KeyValuePair<string, string> keyVal in builder.UndocumentedProperties) {
        nr.L(ImportHelpers.dr(keyVal.Key), keyVal.Value);
    }
}
}
#endregion
}
