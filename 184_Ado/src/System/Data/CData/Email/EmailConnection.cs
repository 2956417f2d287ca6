/*
 * Implements the Email connection, its transaction object, its component-model license provider
 * and the designer About editor. A connection stores its connection string in ni and builds two
 * things on demand: a settings builder, taken from the pool when an entry exists, and a command
 * host created by Initialize. State, Database and ConnectionTimeout all read from that host. Open
 * and Close defer to the base class and raise StateChange only on a real transition, and Close
 * first disposes any pending transaction. Each transaction keeps a reference back to its
 * connection and forwards Commit and Rollback to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Diagnostics;
using System.Transactions;
using System.Runtime.InteropServices;
using Ado.Email;
using System.ComponentModel;
using System.Drawing.Design;
using LicenseManager = Ado.Email.LicenseManager;

namespace System.Data.CData.Email {
/// <summary>
/// The LicenseProvider attribute makes the component model call
/// EmailConnectionExtraValues.GetLicense, which can write a saved key into RuntimeLicense.
/// </summary>
[LicenseProvider(typeof(EmailConnectionExtraValues))]
[ToolboxItem("System.Data.CData.Email.EmailConnectionToolboxItem, System.Data.CData.Email.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
[Designer("System.Data.CData.Email.EmailConnectionDesigner, System.Data.CData.Email.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
public class EmailConnection : ConnectionBase, IDbConnection, ICloneable {
  [Category("Email")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Browsable(false)]
  public string RuntimeLicense {
    get {
      // The getter returns a non-empty cached key as is. Otherwise it asks the license manager on
      // every read, swallows any failure, and returns "" instead of null.
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      try {
        int d = 0;
        rtk = LicenseManager.GetLicenseText(13, typeof(EmailConnection), ref d);
      } catch (Exception) {}
      return (rtk == null) ? "" : rtk;
    }
    set {
      // Null or empty values leave the key unchanged. "-" is stored first and then cleared, so
      // assigning "-" resets the key to null and makes the next read look it up again.
      if (value != null && value.Length > 0) {
        rtk = value;
      }
      if ("-".Equals(value)) {
        rtk = null;
      }
    }
  }

  public bool CheckRuntimeLicense {
    get {
      // This reads the field directly, so it never triggers the getter's lookup. It is true only
      // when the hash call returns zero.
      int i = LicenseManager.ComputeKeyedHash(13, rtk);
      if (i == 0) {
       return true;
      } else {
        return false;
      }
    }
  }


  /// <summary>
  /// ValidateLicense dereferences this field without a null check, so it relies on ConnString
  /// having been read first, as InitializeProperties does.
  /// </summary>
  internal ZenraRa.EmailConnectionStringBuilder connString = null;

  internal override System.Data.Common.DbConnectionStringBuilder ConnString {
    get {
      // On the first read a pooled entry for ni supplies its stored builder; otherwise a new
      // builder parses ni.
      if (connString == null) {
        PoolLookupResult c = ConnectionPoolManager.w().w(ni);
        if (c != null && c.O != null) {
          connString = (ZenraRa.EmailConnectionStringBuilder)c.O;
          return connString;
        }

        connString = new ZenraRa.EmailConnectionStringBuilder(ni);
        return connString;
      }

      // Once the field is set, every later read replaces it with a fresh builder parsed from ni,
      // so the pool is consulted only on the first read.
      connString = new ZenraRa.EmailConnectionStringBuilder(ni);
      return connString;
    }
  }

  public override string ConnectionString {
    get {
      // The string is read back through the builder rather than returned from ni.
      ZenraRa.EmailConnectionStringBuilder c = (ZenraRa.EmailConnectionStringBuilder)ConnString;
      string cs = c.ConnectionString;
      return cs;
    }
    set {
      // This call runs before ni changes, so it still sees the previous string.
      J();
      ni = value;
    }
  }

  internal override CommandHost DataConnection {
    get {
      // The host is created on first access, so reading ConnectionTimeout or Database runs
      // Initialize even while the connection is closed.
      if (nh == null) {
        Initialize();
      }

      return nh;
    }
  }
  public override int ConnectionTimeout {
    get { return DataConnection.Sw(); }
  }
  public override string Database {
    get { return DataConnection.fZ(); }
  }
  public override string DataSource {
    get { return ProviderConstants.f; }
  }
  protected override System.Data.Common.DbProviderFactory DbProviderFactory {
    get { return ProviderFactory; }
  }
  public EmailProviderFactory ProviderFactory {
    get {
      return EmailProviderFactory.Instance;
    }
  }
  public override string ServerVersion {
    get { return "24.0.9175.0"; }
  }
  public override ConnectionState State {
    get {
      // A connection whose host was never created reports Closed.
      return ((nh != null) && nh.S()) ? ConnectionState.Open : ConnectionState.Closed;
    }
  }

  protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
    return BeginTransaction(isolationLevel);
  }

  public static void RegisterFunction(ProviderFunction function) {
    FunctionRegistry.P(function);
  }

  public EmailTransaction BeginTransaction(IsolationLevel isolationLevel) {
    try {
      // Beginning a transaction opens the connection implicitly.
      if (State != ConnectionState.Open) {
        Open();
      }
      // The support flag defaults to false. When it is set, the level goes to the host as its
      // integer enum value. Otherwise a ReadCommitted transaction object is returned and nothing
      // is sent to the host.
      if (nh.Di(ConnectionOption.SupportsTransactions, false)) {
        nh.qF((int)isolationLevel);
        nh.y();
        // Only the latest transaction is kept in this field, and Close disposes that one.
        _transaction = new EmailTransaction(this, isolationLevel);
      } else {
        _transaction = new EmailTransaction(this);
      }
    } catch (Exception ex) {
      throw ErrorFactory.WrapException(ex);
    }
    return _transaction;
  }

  public override void EnlistTransaction(Transaction transaction) { }

  public override void ChangeDatabase(string databaseName) { }

  public override void Close() {
    try {
      // Disposing a transaction that is still open rolls it back, so Close discards uncommitted
      // work.
      if (_transaction != null) {
        _transaction.Dispose();
        _transaction = null;
      }
      // The state is captured before base.Close, so closing an already closed connection raises no
      // StateChange.
      ConnectionState previous = State;
      base.Close();
      if (previous != State) {
        OnStateChange(new StateChangeEventArgs(previous, State));
      }
    } catch (Exception ex) {
      throw ErrorFactory.WrapException(ex);
    }
  }

  protected override DbCommand CreateDbCommand() {
    return new EmailCommand("", this);
  }

  public EmailCommand CreateCommand() {
    return new EmailCommand("", this);
  }

  public override void Open() {
    // Opening an open connection returns at once and raises no event.
    if (State == ConnectionState.Open) {
      return;
    }
    try {
      PoolLookupResult pooled = ConnectionPoolManager.w().w(ni);
      // Property setup from the builder runs only when the pool has no entry for this connection
      // string.
      if (pooled == null) {
        InitializeProperties();
      }
      ConnectionState previous = State;
      base.Open();
      if (previous != State) {
        OnStateChange(new StateChangeEventArgs(previous, State));
      }
    } catch (ArgumentException) {
      throw;
    } catch (DbException) {
      throw;
    } catch (Exception ex) {
      throw ErrorFactory.WrapException(ex);
    }
  }

  internal override void Initialize() {
    // Properties are loaded into i before the host is built, and the host receives i afterwards.
    InitializeProperties();
    nh = new DefaultConnectionProvider(ProviderConstants.g);
    nh.q(i);
  }

  public EmailConnection() : this("") { }
  /// <summary>
  /// A null builder throws NullReferenceException here, because its ConnectionString is read in the
  /// initializer.
  /// </summary>
  public EmailConnection(ZenraRa.EmailConnectionStringBuilder settings) : this(settings.ConnectionString, null) { }
  public EmailConnection(ZenraRa.EmailConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) { }

  public EmailConnection(string connectionString) :	this(connectionString, null) { }

  public event ConnectionBase.LogEventHandler Log {
    add { m += value; }
    remove {
      m -= value;
      // The host is notified with null only when the last handler is removed and a host exists.
      if (m == null && nh != null) {
        nh.qe(null);
      }
    }
  }

  public event SyncTransformEventHandler SyncTransformSchema {
         add { mu = (SyncTransformEventHandler)Delegate.Combine(mu, value); }
         remove { mu = (SyncTransformEventHandler)Delegate.Remove(mu, value); }
     }

  private string rtk;
  /// <summary>
  /// rtk_pass makes ValidateLicense read a key at most once. daysLeft starts at -1 and is updated
  /// by reference.
  /// </summary>
  private bool rtk_pass = false;
  private int daysLeft = -1;

  public EmailConnection(string connectionString, string rtk) {
    ni = connectionString;
    bool dt = false;
    // A key passed here is read during construction, so a read failure throws from the
    // constructor. On success the fallback key sources in ValidateLicense are skipped.
    if (rtk != null) {
      this.rtk = rtk;
      LicenseManager.ReadLicenseInfo(13, typeof(EmailConnection), rtk, dt, ref daysLeft);
      rtk_pass = true;
    }
  }
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor(typeof(AboutEmailConnectionTypeEditor), typeof(UITypeEditor))]
  [ParenthesizePropertyName(true)]
  [DefaultValue("CData ODBC Driver for Email 2024 - www.provider-vendor.example")]
  public string About {
    // The setter ignores values, so the designer shows this text but cannot change it.
    get { return "CData ADO.NET Provider for Email 2024 [Build 9175]"; }
    set { }
  }
  private EmailTransaction _transaction;
  private License lob;
  private static readonly object licenseManagerLock;
  static EmailConnection() {
    // Runs once before the type is first used, creating the shared lock and passing "en" to
    // Localization.
    licenseManagerLock = new object();
    Localization.y("en");
  }

  internal void ValidateLicense() {
    if (!rtk_pass) {
      // Key sources are tried in order: the constructor argument, then the builder's RTK value,
      // then the host's "rtk" setting.
      if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
        rtk = connString.RTK;
      }
      if (string.IsNullOrEmpty(rtk)) {
        rtk = nh.cc("rtk");
      }
      bool dt = false;
      if (!rtk_pass) {
        try {
          // On failure, the error goes to the file named by the host's "logfile" setting when one
          // is set. Errors from logging are swallowed, and throw; rethrows the original exception
          // with its stack intact.
          LicenseManager.ReadLicenseInfo(13, typeof(EmailConnection), rtk, dt, ref daysLeft);
          rtk_pass = true;
        } catch (Exception ex) {
          string f = nh.cc("logfile");
          if (!StringUtil2.DZ(f)) {
            try {
              LogFactory.X(f).t(0, "Error validating license: " + ex.Message);
            } catch (Exception) {}
          }

          throw;
        }
      }
    }
    // A zero or negative daysLeft leads to a server-mode check driven by the value from Config.
    if (daysLeft <= 0) {
      string uri = Config("SqlBrokerDaemonProtocol");
      string text = "";
      // The edition text is parsed only when the DZ check on uri fails. Otherwise text stays "",
      // and every path below throws, because "" matches no accepted code.
      if (!StringUtil2.DZ(uri)) {
        string status = "";
        int normal = 0;
        LicenseKeyParser.B(out status, out normal, ref daysLeft);
        text = LicenseKeyParser.J(status);
      }

      if (StringUtil2.Dy("TDS", uri)) {
        // On the "TDS" branch only ENT, SRRF or 1SRV are accepted. The "MySQL" branch below also
        // accepts PRO, and a value reaching neither branch throws.
        if (!"ENT".Equals(text) && !"SRRF".Equals(text) && !"1SRV".Equals(text)) {
          throw ErrorFactory2.y("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[1] {
            "CData Provider for Email 2024"
          });
        }

        return;
      }

      if (StringUtil2.Dy("MySQL", uri)) {
        if (!"PRO".Equals(text) && !"ENT".Equals(text) && !"SRRF".Equals(text) && !"1SRV".Equals(text)) {
          throw ErrorFactory2.y("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[1] {
            "CData Provider for Email 2024"
          });
        }

        return;
      }

      throw ErrorFactory2.y("LicenseException", "These are internal classes not to be used directly.", new object[0]);
    }
  }

  public Hashtable GetLastResult() {
    return V();
  }

  /// <summary>
  /// Test the connection.
  /// </summary>
  public void TestConnection() {
    s();
  }

  public void Cancel() {
    O();
  }

  /// <summary>
  /// Set a connection property used by the driver. 
  /// </summary>
  public void SetConnectionProperty(string name, object value) {
    // Names pass through DJ before being stored. Names starting with "_modify_" are also sent to
    // an existing host, and value + "" turns a null value into "".
    i.w(StringUtil2.DJ(name), value);
    if (nh != null & name.StartsWith("_modify_")) {
      nh.Dl(StringUtil2.DJ(name), value + "");
    }
  }

  public override DataTable GetSchema() {
    return GetSchema(SchemaNames.R);
  }

  public override DataTable GetSchema(string collection) {
    return GetSchema(collection, null);
  }

  public override DataTable GetSchema(string collection, string[] restrictions) {
    try {
      return y(collection, restrictions);
    } catch (DbException) {
      throw;
    } catch (Exception ex) {
      throw ErrorFactory.WrapException(ex);
    }
  }

  /// <summary>
  /// Gets specific configuration properties
  /// </summary>
  public string Config(string config) {
    ConfigQuery s = new ConfigQuery(config);
    return g(s);
  }

  public static void ClearPool(EmailConnection connection) {
    if (connection != null) {
      // The pool entry is addressed by this connection's stored string ni; a null connection is
      // ignored.
      ConnectionPoolManager.w().GR(connection.ni);
    }
  }

  public static void ClearAllPools() {
    ConnectionPoolManager.w().Gu();
  }

  public object Clone() {
    // The clone gets the builder's string and the current key, with no open state or transaction.
    // Because the key is non-null, the new constructor reads it again.
    return new EmailConnection(ConnectionString, rtk);
  }

  public List<ConnectionWarning> GetWarnings() {
    List<ConnectionWarning> list = null;
    return list;
  }

  public void ClearWarnings() { }

  /// <summary>
  /// Set a custom TokenStore factory to use globally for all new connections.
  /// </summary>
  public static void SetTokenStoreFactory(Object factory) {
    // Any non-null object is accepted, since it is wrapped in an adapter before registration on
    // CommandHost.
    if (factory == null) {
      throw new ArgumentNullException("Cannot assign null token store factory on connection");
    }
    CommandHost.F(new TokenStoreFactoryAdapter(factory));
  }

  /// <summary>
  /// Set a custom OAuth token refresher to use globally for all new connections.
  /// </summary>
  public static void SetOAuthTokenRefresh(Object refresher) {
    if (refresher == null) {
      throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
    }
    CommandHost.A(new OAuthRefresherAdapter(refresher));
  }
    
  void InitializeProperties() {
    ZenraRa.EmailConnectionStringBuilder builder = (ZenraRa.EmailConnectionStringBuilder)ConnString;
    // np is filled only once, so it keeps the first builder's user properties even after the
    // string changes.
    if (np == null) {
      np = builder.UserInputProperties;
    }
    builder.PropertyManagerInternal.G(i);
    // Undocumented properties are copied after the property manager runs, with their keys passed
    // through DH.
    foreach (KeyValuePair<string, string> item in builder.UndocumentedProperties) {
      i.w(StringUtil2.DH(item.Key), item.Value);
    }
  }

}

/// <summary>
/// A transaction has one pending state. The first Commit or Rollback ends it, and any later call
/// throws InvalidOperationException.
/// </summary>
public class EmailTransaction : DbTransaction {
  private EmailConnection connection;

  private bool open;
  private IsolationLevel isolationLevel;

  public EmailTransaction(EmailConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) { }

  public EmailTransaction(EmailConnection connection, IsolationLevel isolationLevel) {
    this.connection = connection;
    open = true;
    this.isolationLevel = isolationLevel;
  }
  public override IsolationLevel IsolationLevel {
    get { return isolationLevel; }
  }
  public override void Commit() {
    if (!open) {
      throw new InvalidOperationException(ErrorFactory2.P("Transaction has already been committed or is not pending", new object[0]));
    }

    // With no connection the forward is skipped, but the transaction still becomes closed.
    if (connection != null) {
      connection.T();
    }
    open = false;
  }

  public override void Rollback() {
    if (!open) {
      throw new InvalidOperationException(ErrorFactory2.P("Transaction has already been committed or is not pending", new object[0]));
    }

    if (connection != null) {
      connection.M();
    }
    open = false;
  }

  protected override DbConnection DbConnection {
    get { return connection; }
  }
  
  public EmailConnection Connection {
    get { return connection; }
  }

  protected override void Dispose(bool disposing) {
    if (disposing) {
      // Disposing an open transaction rolls it back; after Commit or Rollback, Dispose does
      // nothing.
      if (open && null != Connection) {
        Rollback();
      }
    }
  }
}

[ComVisible(false)]
public class AboutEmailConnectionTypeEditor : AboutEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
    // Passes code 0 to the shared base editor.
    return OpenAboutPage(0, context, provider, value);
  }
}

sealed class EmailConnectionExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int day = 0;
    BinaryLicense license = null;
    // Without a context no license is returned at all.
    if (null == context) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string text = null;
      try {
        // At runtime a saved key wins. Any error while reading it counts as no key.
        text = context.GetSavedLicenseKey(type, null);
      } catch (Exception) {}
      if (text != null) {
        // The key is encoded with the system default encoding and gets a trailing NUL. The cast
        // assumes the licensed instance is an EmailConnection.
        license = new BinaryLicense(System.Text.Encoding.Default.GetBytes(text + "\0"));
        EmailConnection connection = (EmailConnection) instance;
        connection.RuntimeLicense = text;
      }
      if (license != null) {
        return license;
      }
    }
    if (license == null) {
      string key = null;
      try {
        // When no saved key was used, a key from the license manager is saved into the context.
        // The method still returns an empty BinaryLicense.
        key = LicenseManager.GetLicenseText(1, type, ref day);
      } catch (Exception) {}
      if (key != null) {
        context.SetSavedLicenseKey(type, key);
      }
    }
    return new BinaryLicense(null);
  }
}
}

namespace Ado.Email {

/// <summary>
/// Custom schema support for the Email Provider.
/// </summary>
internal class SchemaProvider : SchemaProviderBase {
  private System.Data.CData.Email.ISchemaDefinition schemaDefinition;
  
  public ResultList<string> ListSchemaNames() {
    
    // With no definition assigned, listing yields an empty list and lookup yields null instead of
    // throwing.
    if (schemaDefinition == null) {
      return new ResultList<string>();
    }
    
    return (ResultList<string>)schemaDefinition.ListSchemas();
  }
    
  public string GetSchemaDefinition(string n) {
    if (schemaDefinition == null) {
      return null;
    }

    return schemaDefinition.GetSchema(n);
  }
}

/// <summary>
/// Type editor that opens the product web page.
/// </summary>
[ComVisible(false)] 
public class AboutEditorBase : UITypeEditor {
  /// <summary>
  /// Opens the product web page.
  /// </summary>
  public object OpenAboutPage(int code, ITypeDescriptorContext context, IServiceProvider provider, object value) {
    int day = 0;
    string lic = null;
    // A failure here is swallowed, leaving day at 0 and lic null. A null lic then appends nothing
    // to the query string.
    try {
      lic = LicenseManager.GetLicenseMessage(code, null, ref day, ref lic, false);
    } catch (Exception) {}
    
    // The day count is turned into a single character for the code parameter.
    char t = (char)(65+day);
    string url = "http://www.provider-vendor.example/about/?prod=REN24A";
    url = url + "&code=" + t + "&bld=9175&nodeid=" + o.w() + "&sno=" + lic;
    Process.Start(url);
    return "CData ADO.NET Provider for Email 2024 [Build 9175]"; 
  }

  public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
    // Modal editing is offered only for a real instance; otherwise the base style applies.
    if (context != null && context.Instance != null) {
      return UITypeEditorEditStyle.Modal;
    }
    return base.GetEditStyle(context);
  }
}
}
