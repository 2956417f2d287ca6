/*
 * Implements an ADO.NET connection over a native connection handle that is created lazily and
 * configured from a property table filled from the parsed connection string. Opening fills that
 * table when the pool has no entry for the connection string, delegates to the base class and
 * raises StateChange only when the state really changes. ValidateLicense resolves a runtime key
 * from the constructor, the connection string or the native handle, stores it once, and then
 * checks the edition against the configured daemon protocol. A companion LicenseProvider supplies
 * saved or queried keys through the component licensing model, copying a runtime key into the
 * instance.
 */
using System;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data;
using System.ComponentModel.Design;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography.X509Certificates;

using App.Networking;
using LicenseManager = App.Networking.LicenseManager;

using Microsoft.Win32;

using ZenraRa;

namespace System.Data.CData.Btrieve {
  [Designer("System.Data.CData.Btrieve.BtrieveConnectionDesigner, System.Data.CData.Btrieve.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [ToolboxItem("System.Data.CData.Btrieve.BtrieveConnectionToolboxItem, System.Data.CData.Btrieve.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]

  [LicenseProvider(typeof(BtrieveConnectionExtraValues))]
   public class BtrieveConnection : ConnectionBase2, IDbConnection, IDisposable, ICloneable {
    /// <summary>
    /// Cached builder; ValidateLicense reads connString.RTK directly, so ConnString must have been
    /// read first (InitializeProperties does this on Open and Initialize).
    /// </summary>
    internal BtrieveConnectionStringBuilder connString = null; 
    /// <summary>
    /// Runtime key, taken from the constructor, the RuntimeLicense setter, the connection string's
    /// RTK value or the native handle's "rtk" option, in that order of precedence.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true only after StoreLicenseKey succeeds, so ValidateLicense resolves and stores the
    /// key at most once per connection.
    /// </summary>
    private bool rtk_pass = false;
    private BtrieveTransaction _transaction;
    private System.ComponentModel.License license;
    private static readonly object licenseManagerLock;
    /// <summary>
    /// Starts at -1 and is written by reference by StoreLicenseKey; ValidateLicense applies its
    /// edition checks only while this is zero or below.
    /// </summary>
    private int daysLeft = -1;
    /// <summary>
    /// Runs once before the type is first used, creating the shared lock and calling ErrorFactory.L
    /// with "en".
    /// </summary>
    static BtrieveConnection() {
      licenseManagerLock = new object();
      ErrorFactory.L("en");
    }

    /// <summary>
    /// Chains with an empty string and a null key, so no license key is stored at construction.
    /// </summary>
    public BtrieveConnection()
      : this("") {
    }

    [Editor(typeof(AboutBtrieveConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    [DefaultValue("CData ODBC Driver for Btrieve 2022 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    public  string About {
      get {
        return "CData ADO.NET Provider for Btrieve 2022 [Build 8322]";
      }
      set { }
    }

    public BtrieveConnection(BtrieveConnectionStringBuilder settings)
      : this(settings.ConnectionString, null) {
    }

    public BtrieveConnection(BtrieveConnectionStringBuilder settings, string rtk)
      : this(settings.ConnectionString, rtk) {
    }

    public BtrieveConnection(string connectionString)
      : this(connectionString, null) {
    }

    /// <summary>
    /// A non-null key is stored immediately; if StoreLicenseKey throws, the exception leaves the
    /// constructor, while an empty string still counts as non-null and is passed on.
    /// </summary>
    public BtrieveConnection(string connectionString, string rtk) {
      ConnStr = connectionString;
      if( rtk != null ) {
        this.rtk = rtk;
        LicenseManager.StoreLicenseKey(15, typeof(BtrieveConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Removing the last handler while a native handle exists also calls cb with null on that
    /// handle, so it is not left holding the detached handler.
    /// </summary>
    public event LogEventHandler Log {
      add { Logger2 += value; }
      remove {
        Logger2 -= value;
        if (Logger2 == null && _CDataConnection != null)
          _CDataConnection.cb(null);
      }
    }

    /// <summary>
    /// Delegate.Combine and Delegate.Remove keep the handler chain; removing a handler that was
    /// never added leaves the chain unchanged.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add { SyncTransformSchemaCB = (SyncTransformEventHandler)Delegate.Combine(SyncTransformSchemaCB, value); }
      remove { SyncTransformSchemaCB = (SyncTransformEventHandler)Delegate.Remove(SyncTransformSchemaCB, value); }
    }

    [DefaultValue("")]
   [Description("Runtime license key (derived automatically from the development license).")]
   [Category("Btrieve")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A cached non-empty key is returned as is; otherwise the key is queried and cached, and the
      // local daysLeft shadows the field, so this query never changes the days the license checks
      // see.
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;
         else {
          int daysLeft = 0;
          try {
            rtk = LicenseManager.GetLicenseStatus(15, typeof(BtrieveConnection), ref daysLeft);
          } catch (Exception) { }
          // A failed or empty query yields "" rather than null, and rtk stays null, so the next
          // read queries again.
          return (rtk == null ? "" : rtk);
        }
      }
      // Null or empty values are ignored so a blank designer value cannot erase a key; the literal
      // "-" is the only way to clear it.
      set {
        if (value != null && value.Length > 0)
          rtk = value;
	      if ("-".Equals(value)) rtk = null;
      }
    }

    public bool CheckRuntimeLicense {
      get {
        // True only when ComputeLicenseCode returns 0 for the current key; any other code means
        // the check failed.
        return (LicenseManager.ComputeLicenseCode(15, rtk) == 0 ? true : false);
      }
    }

    #region Base class property overrides

    internal override DbConnectionStringBuilder ConnString {
      get {
        // Only the first read can take the builder from a matching pool entry; every later read
        // rebuilds it from ConnStr, so changes to ConnStr are always seen.
        if (connString == null) {
          PoolEntry csb = ConnectionPoolManager.Instance().GetConnectionStringBuilder(ConnStr);
          if (csb != null && csb.CSB != null) {
            connString = (BtrieveConnectionStringBuilder)csb.CSB;
            return connString;
          }
          else {
            connString = new BtrieveConnectionStringBuilder(ConnStr);
            return connString;
          }
        }
        else {
          connString = new BtrieveConnectionStringBuilder(ConnStr);
          return connString;
        }
      }
    }

    
    public override string ConnectionString {
      get {
        // Returns the builder's form of the string, not the raw ConnStr that was assigned.
        return ((BtrieveConnectionStringBuilder)ConnString).ConnectionString;
      }
      set {
	      // Preconditions are checked before ConnStr is replaced, so a rejected assignment leaves
	      // the old string in place.
	      CheckSetPreconditions();
        ConnStr = value;
      }
    }
    

    internal override ConnectionHandle DataConnection {
      get {
        // The first access creates and configures the native handle through Initialize; later
        // accesses reuse it.
        if (_CDataConnection == null) Initialize();
        return _CDataConnection;
      }
    }

    public override int ConnectionTimeout {
      // Reading this or Database creates the native handle if none exists, even on a closed
      // connection.
      get { return this.DataConnection.OQ(); }
    }

    public override string Database {
      [System.Diagnostics.DebuggerStepThrough]
      get { return this.DataConnection.W(); }
    }

    
    public override string DataSource {
      get { return DriverInfo.ProductName; }
    }

    protected override DbProviderFactory DbProviderFactory {
      get { return ProviderFactory; }
    }

    public BtrieveProviderFactory ProviderFactory {
      get { return BtrieveProviderFactory.Instance; }
    }

    public override string ServerVersion {
      get { return "22.0.8322.0"; }
    }

    public override ConnectionState State {
      // Never creates the handle: with no native handle yet, the state is Closed.
      get { return this._CDataConnection != null && this._CDataConnection.IsOpen() ? ConnectionState.Open : ConnectionState.Closed; }
    }

    #endregion

    #region Base class method overrides
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }
    
    public static void RegisterFunction(RegisteredFunction function) {
      FunctionRegistry.v(function);
    }
    
    /// <summary>
    /// Opens the connection first if needed, so the isolation option can be queried on a live
    /// handle.
    /// </summary>
    public new BtrieveTransaction BeginTransaction(IsolationLevel isolationLevel) {
      try {
        if (State != ConnectionState.Open)
          Open();
        // When the handle supports setting an isolation level, the level is passed as its integer
        // enum value and h and b are called on the handle; otherwise the transaction is created
        // with the default ReadCommitted level.
        if (_CDataConnection.HW(ConnectionOption.SetIsolationLevelSyntax, false)) {
          _CDataConnection.h((int)isolationLevel);
          _CDataConnection.b();
          // The field keeps only the most recent transaction, which Close disposes.
          _transaction = new BtrieveTransaction(this, isolationLevel);
        } else
          _transaction = new BtrieveTransaction(this);

        return _transaction;
      }
      catch (Exception e) {
        // Any failure, including one from Open, is rewrapped through ExceptionWrapper.s.
        throw ExceptionWrapper.s(e);
      }
    }

    public override void EnlistTransaction(System.Transactions.Transaction transaction) {
    }

    public override void ChangeDatabase(string databaseName) {
    }

    public override void Close() {
      try {
        // Disposing a still-open transaction rolls it back, so pending work is discarded before
        // the handle closes.
        if (_transaction != null) {
          _transaction.Dispose();
          _transaction = null;
          }
        // StateChange is raised only on a real change; closing an already closed connection raises
        // nothing.
        ConnectionState oldState = this.State;
        base.Close();
        if (oldState != this.State)
          OnStateChange(new StateChangeEventArgs(oldState, this.State));
      }
      catch (Exception ex) {
        throw ExceptionWrapper.s(ex);
      }
    }

    protected override System.Data.Common.DbCommand CreateDbCommand() {
      return new BtrieveCommand("", this);
    }
    
    public new BtrieveCommand CreateCommand() {
      return new BtrieveCommand("", this);
    }

    public override void Open() {
      // Opening an open connection does nothing and raises no event.
      if (State == ConnectionState.Open) {
      }
      else {
        try {
          // With no pool entry for this string, the property table is filled here; a pooled entry
          // is left to the base class.
          PoolEntry oscsb = ConnectionPoolManager.Instance().GetConnectionStringBuilder(ConnStr);
          if (oscsb == null) {
            this.InitializeProperties();
          }
          ConnectionState oldState = this.State;
          base.Open();
          if (oldState != this.State)
            OnStateChange(new StateChangeEventArgs(oldState, this.State));
        }
        catch (System.ArgumentException) {
          throw;
        }
        catch (System.Data.Common.DbException) {
          throw;
        }
        catch (Exception ex) {
          throw ExceptionWrapper.s(ex);
        }
      }
    }

    

    internal override void Initialize() {
      // Properties must be in htProps before the handle is created, because the whole table is
      // handed to it with h right after.
      this.InitializeProperties();
      _CDataConnection = new NativeConnectionImpl(DriverInfo.EditionName);
      _CDataConnection.h(htProps);
    }


    #endregion


    /// <summary>
    /// Precondition: connString and the native handle are both set, since they are read directly
    /// without null checks.
    /// </summary>
    internal void ValidateLicense() {
      if( !rtk_pass ) {
        // A key from the connection string is used only when no key came from the constructor or
        // the RuntimeLicense setter.
        if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        if(string.IsNullOrEmpty(rtk)) {
          // Falls back to the native handle's "rtk" option when neither source gave a key.
          rtk = _CDataConnection.ER("rtk");
        }
        if( !rtk_pass ) {
          try {
            LicenseManager.StoreLicenseKey(15, typeof(BtrieveConnection), rtk, ref daysLeft);
            rtk_pass = true;
          }
          catch ( Exception ex ) {
            String logfile = _CDataConnection.ER("logfile");
            if (!ConnectionKeys.SJ(logfile)) {
              try {
                LogFactory.y(logfile).m(0, "Error validating license: " + ex.Message);
              }
              catch (Exception) { }
            }
            throw;
          }
        }
      }

      // With no days left, access depends on the edition key and the SqlBrokerDaemonProtocol
      // setting: the TDS protocol accepts three editions, MySQL accepts four, and any other
      // setting throws a license exception.
      if ( daysLeft <= 0) {
        string ed = LicenseManager.GetLicenseKey();
        String config = Config("SqlBrokerDaemonProtocol");
        if (ConnectionKeys.Yk("TDS", config)) {
          if (!"ENT".Equals(ed) && !"SRRF".Equals(ed) && !"1SRV".Equals(ed)) {
            throw ErrorMessages.p("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Btrieve 2022");
          }
        }
        else if (ConnectionKeys.Yk("MySQL", config)) {
          if (!"PRO".Equals(ed) && !"ENT".Equals(ed) && !"SRRF".Equals(ed) && !"1SRV".Equals(ed)) {
            throw ErrorMessages.p("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Btrieve 2022");
          }
        }
        else {
        throw ErrorMessages.p("LicenseException", "These are internal classes not to be used directly.");
        }
      }
    }



    public Hashtable GetLastResult() {
      return N();
    }

    public new void TestConnection() {
      F();
    }

    /// <summary>
    /// The value always goes into htProps, which InitializeProperties will not overwrite; only
    /// names starting with "_modify_" are also pushed to an existing handle, converted to text by
    /// concatenation so null becomes "".
    /// </summary>
    public void SetConnectionProperty(String name, object value) {
      this.htProps.p(ConnectionKeys.SG(name), value);
      if (_CDataConnection != null && name.StartsWith("_modify_")) {
        _CDataConnection.kl(ConnectionKeys.SG(name), value + "");
        }
      }

    #region ADO.NET Interface
    public override DataTable GetSchema() {
      // With no arguments, the default collection SchemaCollections.p is used with no
      // restrictions.
      return this.GetSchema(SchemaCollections.p);
    }
    public override DataTable GetSchema(string collection) {
      return this.GetSchema(collection, null);
    }
    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        // Provider exceptions pass through unchanged, and others are wrapped through
        // ExceptionWrapper.s.
        return H(collection, restrictions);
      }
      catch (System.Data.Common.DbException) {
        throw;
      }
      catch (Exception ex) {
        throw ExceptionWrapper.s(ex);
      }
    }
    #endregion

    #region Helper Methods

    public string Config(string config) {
      ConfigKey confVar = new ConfigKey(config);
      return Config(confVar);
    }


    /// <summary>
    /// A null connection is ignored; otherwise only the pool keyed by this connection's raw ConnStr
    /// is removed.
    /// </summary>
    public static void ClearPool(BtrieveConnection connection) {
      if (connection != null) {
        ConnectionPoolManager.Instance().RemoveConnectionPool(connection.ConnStr);
      }
    }

    public static void ClearAllPools() {
      ConnectionPoolManager.Instance().RemoveAllConnectionPools();
    }

    public object Clone() {
      // The clone gets the builder's form of the string and the same key, and a non-null key is
      // stored again by the constructor.
      return new BtrieveConnection(this.ConnectionString, this.rtk);
    }

    #region Utility Methods

    /// <summary>
    /// Returns null rather than an empty list, so callers must check for null.
    /// </summary>
    public List<ConnectionWarning> GetWarnings() { return null; }
    public void ClearWarnings() { }
    #endregion

    /// <summary>
    /// Replaces the token store factory used by connections with a custom token store factory. 
    /// </summary>
    /// <param name="factory">A user supplied TokenStoreFactory object.</param>

    public static void SetTokenStoreFactory(Object factory) {
      // The factory is wrapped in an adapter and passed to the static ConnectionHandle.m, so the
      // call is not tied to any one connection.
      if (factory == null) {
        throw new ArgumentNullException("Cannot assign null token store factory on connection");
        }
      ConnectionHandle.m(new TokenStoreFactoryAdapter(factory));
       }

    #endregion

    #region Helpers
    private void InitializeProperties() {
      // Each setting is copied as text only when htProps lacks it: lookup uses the SG key form and
      // insertion the SD form, so values set earlier through SetConnectionProperty are kept.
      BtrieveConnectionStringBuilder connSettings = (BtrieveConnectionStringBuilder)this.ConnString;
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("BatchSize")))
        this.htProps.p(ConnectionKeys.SD("BatchSize"), connSettings.BatchSize.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("BrowsableSchemas")))
        this.htProps.p(ConnectionKeys.SD("BrowsableSchemas"), connSettings.BrowsableSchemas.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Database")))
        this.htProps.p(ConnectionKeys.SD("Database"), connSettings.Database.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("DatabaseLocation")))
        this.htProps.p(ConnectionKeys.SD("DatabaseLocation"), connSettings.DatabaseLocation.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("DefaultDomain")))
        this.htProps.p(ConnectionKeys.SD("DefaultDomain"), connSettings.DefaultDomain.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("EnableForeignKeyDetection")))
        this.htProps.p(ConnectionKeys.SD("EnableForeignKeyDetection"), connSettings.EnableForeignKeyDetection.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("FirewallPassword")))
        this.htProps.p(ConnectionKeys.SD("FirewallPassword"), connSettings.FirewallPassword.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("FirewallPort")))
        this.htProps.p(ConnectionKeys.SD("FirewallPort"), connSettings.FirewallPort.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("FirewallServer")))
        this.htProps.p(ConnectionKeys.SD("FirewallServer"), connSettings.FirewallServer.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("FirewallType")))
        this.htProps.p(ConnectionKeys.SD("FirewallType"), connSettings.FirewallType.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("FirewallUser")))
        this.htProps.p(ConnectionKeys.SD("FirewallUser"), connSettings.FirewallUser.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("IncludeDualTable")))
        this.htProps.p(ConnectionKeys.SD("IncludeDualTable"), connSettings.IncludeDualTable.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("LimitKeySize")))
        this.htProps.p(ConnectionKeys.SD("LimitKeySize"), connSettings.LimitKeySize.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Location")))
        this.htProps.p(ConnectionKeys.SD("Location"), connSettings.Location.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Logfile")))
        this.htProps.p(ConnectionKeys.SD("Logfile"), connSettings.Logfile.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("LogModules")))
        this.htProps.p(ConnectionKeys.SD("LogModules"), connSettings.LogModules.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MapBigintToVarchar")))
        this.htProps.p(ConnectionKeys.SD("MapBigintToVarchar"), connSettings.MapBigintToVarchar.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MapToInt")))
        this.htProps.p(ConnectionKeys.SD("MapToInt"), connSettings.MapToInt.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MapToLongVarchar")))
        this.htProps.p(ConnectionKeys.SD("MapToLongVarchar"), connSettings.MapToLongVarchar.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MapToWVarchar")))
        this.htProps.p(ConnectionKeys.SD("MapToWVarchar"), connSettings.MapToWVarchar.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MaximumColumnSize")))
        this.htProps.p(ConnectionKeys.SD("MaximumColumnSize"), connSettings.MaximumColumnSize.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MaxLogFileCount")))
        this.htProps.p(ConnectionKeys.SD("MaxLogFileCount"), connSettings.MaxLogFileCount.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MaxLogFileSize")))
        this.htProps.p(ConnectionKeys.SD("MaxLogFileSize"), connSettings.MaxLogFileSize.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MaxRows")))
        this.htProps.p(ConnectionKeys.SD("MaxRows"), connSettings.MaxRows.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("MetadataVersion")))
        this.htProps.p(ConnectionKeys.SD("MetadataVersion"), connSettings.MetadataVersion.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Other")))
        this.htProps.p(ConnectionKeys.SD("Other"), connSettings.Other.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Password")))
        this.htProps.p(ConnectionKeys.SD("Password"), connSettings.Password.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Readonly")))
        this.htProps.p(ConnectionKeys.SD("Readonly"), connSettings.Readonly.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("RTK")))
        this.htProps.p(ConnectionKeys.SD("RTK"), connSettings.RTK.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Server")))
        this.htProps.p(ConnectionKeys.SD("Server"), connSettings.Server.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("SQLDBMSName")))
        this.htProps.p(ConnectionKeys.SD("SQLDBMSName"), connSettings.SQLDBMSName.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("SSLClientCert")))
        this.htProps.p(ConnectionKeys.SD("SSLClientCert"), connSettings.SSLClientCert.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("SSLClientCertPassword")))
        this.htProps.p(ConnectionKeys.SD("SSLClientCertPassword"), connSettings.SSLClientCertPassword.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("SSLClientCertSubject")))
        this.htProps.p(ConnectionKeys.SD("SSLClientCertSubject"), connSettings.SSLClientCertSubject.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("SSLClientCertType")))
        this.htProps.p(ConnectionKeys.SD("SSLClientCertType"), connSettings.SSLClientCertType.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("SSLServerCert")))
        this.htProps.p(ConnectionKeys.SD("SSLServerCert"), connSettings.SSLServerCert.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Tables")))
        this.htProps.p(ConnectionKeys.SD("Tables"), connSettings.Tables.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Timeout")))
        this.htProps.p(ConnectionKeys.SD("Timeout"), connSettings.Timeout.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("UpperCaseIdentifiers")))
        this.htProps.p(ConnectionKeys.SD("UpperCaseIdentifiers"), connSettings.UpperCaseIdentifiers.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("User")))
        this.htProps.p(ConnectionKeys.SD("User"), connSettings.User.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Verbosity")))
        this.htProps.p(ConnectionKeys.SD("Verbosity"), connSettings.Verbosity.ToString());
      if(!this.htProps.ContainsKey(ConnectionKeys.SG("Views")))
        this.htProps.p(ConnectionKeys.SD("Views"), connSettings.Views.ToString());
      // Undocumented properties are inserted without a presence check, so they replace any
      // existing entry with the same key.
      foreach (KeyValuePair<string, string> prop in connSettings.UndocumentedProperties) {
        this.htProps.p(ConnectionKeys.SD(prop.Key), prop.Value);
      }
    }

    #endregion
}

  // LicenseProvider for the BtrieveConnection Class
  internal sealed class BtrieveConnectionExtraValues : LicenseProvider {
    /// <summary>
    /// Returns null only for a null context; every other path returns a BinaryLicense.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int daysLeft = 0;
      BinaryLicense i = null;

      if (null == context) {
        return null;
      }
      // At run time a saved key is read, with lookup errors ignored; when found, its
      // default-encoded bytes plus a trailing NUL become the license and the key is copied into
      // the instance's RuntimeLicense, which assumes the instance is a BtrieveConnection.
      if ( context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch ( Exception ) { }
        if ( key != null) {
          i = new BinaryLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          BtrieveConnection c = (BtrieveConnection)instance;
          c.RuntimeLicense = key;
        }
          
        if ( i != null) {
          return i;
        }
      }
      // Reached at design time or when no runtime key was saved: the key from GetLicenseStatus, if
      // any, is saved in the context for later runtime use.
      if (i == null) {
        string key = null;
        try {
          key = LicenseManager.GetLicenseStatus(1, type, ref daysLeft);
        }
        catch (Exception) {
        }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }



      // The returned license carries no key bytes on this path.
      return new BinaryLicense(null);
    }
  }
}
