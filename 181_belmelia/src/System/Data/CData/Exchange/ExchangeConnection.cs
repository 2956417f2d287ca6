/*
 * Implements an ADO.NET connection. The connection keeps the raw connection string and resolves it
 * into a typed settings builder, reusing settings cached by the shared connection pool when
 * present. It copies those settings into a property table and creates the underlying driver
 * connection from them on first use. Open, Close and transaction calls go through the base
 * connection and raise StateChange only when the observed state really changes. A runtime license
 * key, given to the constructor or found in the settings or on the driver, is validated against a
 * product code, with a further server-license check when the remaining-days count is not positive.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security;
using System.Security.Cryptography;
using ProviderInternals;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Reflection;
using Microsoft.Win32;
using System.Threading;
using System.Data.CData.Exchange;
using ZenraRa;

namespace System.Data.CData.Exchange {
  [System.ComponentModel.LicenseProviderAttribute(typeof(ExchangeConnectionExtraValues))]
  [System.ComponentModel.ToolboxItem("System.Data.CData.Exchange.ExchangeConnectionToolboxItem, System.Data.CData.Exchange.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [System.ComponentModel.Designer("System.Data.CData.Exchange.ExchangeConnectionDesigner, System.Data.CData.Exchange.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ExchangeConnection : ProviderConnectionBase, IDbConnection, IDisposable, ICloneable {
    /// <summary>
    /// Product identifier passed to each Validation call that ExchangeConnection makes.
    /// </summary>
    private const int PRODUCT_CODE = 13;

    /// <summary>
    /// Runs once, before the type is first used, so every instance sees the same locale language.
    /// </summary>
    static ExchangeConnection() {
      LocaleSettings.SetLanguage("en");
    }

    /// <summary>
    /// An empty string is stored unparsed; settings are resolved only when ConnString is first
    /// read.
    /// </summary>
    public ExchangeConnection() : this("") {}

    public ExchangeConnection(ZenraRa.ExchangeConnectionStringBuilder settings) : this(settings.ConnectionString) {}

    public ExchangeConnection(ZenraRa.ExchangeConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {}

    /// <summary>
    /// Null until ConnString is read; later reads of ConnString store a fresh builder here.
    /// </summary>
    internal ZenraRa.ExchangeConnectionStringBuilder connString = null;

    /// <summary>
    /// Set only after Validate returns without throwing, so an exception leaves it false; while
    /// true, RegisterLicense skips key lookup and validation.
    /// </summary>
    private bool rtk_pass = false;

    public ExchangeConnection(string connectionString) : this(connectionString, null) {}

    /// <summary>
    /// Starts at -1 and is updated by ref through Validate or LicenseInfo.ExtractLicInfo; a value
    /// of zero or below makes RegisterLicense demand a server license.
    /// </summary>
    private int daysLeft = -1;

    /// <summary>
    /// Validation happens here only when a key is supplied, and any exception from Validate
    /// propagates out of the constructor with rtk_pass still false; a null key leaves licensing to
    /// RegisterLicense.
    /// </summary>
    public ExchangeConnection(string connectionString, string rtk) {
      this.rawConnectionString = connectionString;
      bool designMode = false;
      if(rtk != null) {
        this.rtk = rtk;
        Validation.Validate(PRODUCT_CODE, typeof(ExchangeConnection), rtk, designMode, ref daysLeft);
        rtk_pass = true;
      }
    }

    private string rtk;

    [EditorAttribute(typeof(AboutExchangeConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DescriptionAttribute("Information about the component. Click to visit the product web page."), ParenthesizePropertyNameAttribute(true), DefaultValueAttribute("CData ODBC Driver for Microsoft Exchange 2024 - www.vendor.example")]
    public string About {
      // The getter returns a fixed string and the setter discards whatever it is given.
      get { return "CData ADO.NET Provider for Microsoft Exchange 2024 [Build 9175]"; }
      set { }
    }

    public event ProviderConnectionBase.BytesEventHandler Log {
      // Only the local handler list changes here; the driver's log handler is not touched when a
      // handler is added.
      add {
        logEventHandler += value;
      }
      remove {
        logEventHandler -= value;
        // When the last handler is removed, the driver's log handler is cleared too, but only if a
        // driver connection already exists.
        if(logEventHandler == null && baseConnection != null)
          ((Connection) baseConnection).SetLogHandler(null);
      }
    }

    public event SyncTransformEventHandler SyncTransformSchema {
      add {
        syncTransformEvent = Delegate.Combine(syncTransformEvent, value);
      }
      remove {
        syncTransformEvent = Delegate.Remove(syncTransformEvent, value);
      }
    }

    [CategoryAttribute("Exchange")]
    [DefaultValueAttribute("")]
    [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public string RuntimeLicense {
      get {
        // A non-empty stored key is returned as is; otherwise Validation.GetKey is tried, any
        // exception is swallowed, and the result is cached in rtk, with empty string returned
        // instead of null.
        if(rtk != null && rtk.Length > 0) {
        } else {
          try
          {
            int ds = 0;
            rtk = Validation.GetKey(PRODUCT_CODE, typeof(ExchangeConnection), ref ds);
          } catch(Exception) {
          }
          if(rtk == null) return "";
        }
        return rtk;
      }
      // Null or empty values leave the key unchanged, and "-" is the only value that clears it.
      set { if(value != null && value.Length > 0) rtk = value; if("-".Equals(value)) rtk = null; }
    }

    public bool CheckRuntimeLicense {
      get {
        // True only when Validation.Check returns zero for the current key.
        return (Validation.Check(PRODUCT_CODE, rtk) == 0) ? true: false;
      }
    }

    internal override DbConnectionStringBuilder ConnString {
      get {
        // On the first read, pooled settings for this exact raw string are reused and cached; in
        // every other case, including later reads, a new builder is parsed from
        // rawConnectionString.
        if(connString == null) {
          connectionStringContents cs = ProviderInternals.ConnectionPool.Instance().GetConnectionString(rawConnectionString);
          if(cs != null && cs.settings != null) {
            connString = (ZenraRa.ExchangeConnectionStringBuilder) cs.settings;
            return connString;
          }
        }
        connString = new ZenraRa.ExchangeConnectionStringBuilder(rawConnectionString);
        return connString;
      }
    }

    public override string ConnectionString {
      get {
        ZenraRa.ExchangeConnectionStringBuilder cnStrBuilder = (ZenraRa.ExchangeConnectionStringBuilder) ConnString;
        string cnStr = cnStrBuilder.ConnectionString;
        return cnStr;
      }
      set {
        // Closing first keeps the driver connection from staying open under the previous string.
        this.CloseInternal();
        this.rawConnectionString = value;
      }
    }

    internal override Connection DataConnection {
      get {
        // The driver connection is built lazily without calling Open, so ConnectionTimeout and
        // Database create it just by being read.
        if(baseConnection == null) {
          Initialize();
        }
        return baseConnection;
      }
    }

    public override int ConnectionTimeout {
      get { return DataConnection.Timeout; }
    }

    public override string Database {
      get { return DataConnection.Database; }
    }

    public override string DataSource {
      get {
        return ProviderInfo.DataSource;
      }
    }

    protected override DbProviderFactory DbProviderFactory {
      get {
        return ProviderFactory;
      }
    }

    public ExchangeProviderFactory ProviderFactory {
      get {
        return ExchangeProviderFactory.Instance;
      }
    }

    public override string ServerVersion {
      get { return "24.0.9175.0";
      }
    }

    public override ConnectionState State {
      get {
        // Open only when a driver connection exists and reports itself connected; a connection
        // never initialized counts as Closed.
        return ((baseConnection == null) || !((Connection) baseConnection).IsConnected()) ? ConnectionState.Closed : ConnectionState.Open;
      }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    public static void RegisterFunction(Function function) {
      FunctionRegistry.Register(function);
    }


    /// <summary>
    /// Only the most recent transaction is tracked; Close disposes it, which rolls it back if it is
    /// still pending.
    /// </summary>
    ExchangeTransaction _transaction = null;

    public ExchangeTransaction BeginTransaction(IsolationLevel isolationLevel) {

      try {
        //We need an open connection to begin a transaction
        if(State != ConnectionState.Open) {
          // Because of this implicit open, calling BeginTransaction on a closed connection
          // connects with the current settings.
          this.Open();
        }

        // Only use transactional connection if server supports transactions
        if(baseConnection.Check(CheckType.SupportsTransactions, false)) {
          // Start Transaction
          baseConnection.SetIsolationLevel((int)isolationLevel);

          // The isolation level is set on the driver before its transaction starts.
          baseConnection.BeginTransaction();

          _transaction = new ExchangeTransaction(this, isolationLevel);
        } else {
          // Without driver support, no driver transaction begins, yet the returned wrapper has
          // ReadCommitted and its Commit and Rollback still call the connection.
          _transaction = new ExchangeTransaction(this);
        }
      } catch(Exception ex) {
        // Any failure, including one from Open, is rethrown through TraceHandler.Make.
        throw TraceHandler.Make(ex);
      }
      return _transaction;
    }

    public override void EnlistTransaction(System.Transactions.Transaction transaction) {

    }

    public override void ChangeDatabase(string databaseName) {
    }

    public override void Close() {
      try {
        if(_transaction != null) {
          // Disposing a pending transaction rolls it back before the base connection closes.
          _transaction.Dispose();
          _transaction = null;
        }

        // State is sampled before and after closing, so closing an open connection raises Open to
        // Closed, while closing an already closed one raises nothing.
        ConnectionState orig = State;

        base.Close();
        if(orig != State) {
          OnStateChange(new StateChangeEventArgs(orig, State));
        }
      } catch(Exception ex) {
        throw TraceHandler.Make(ex);
      }
    }

    protected override DbCommand CreateDbCommand() {
      return new ExchangeCommand(String.Empty, this);
    }

    public ExchangeCommand CreateCommand() {
      return new ExchangeCommand(String.Empty, this);
    }

    public override void Open() {
      // An already open connection returns at once and raises no event.
      if(State == ConnectionState.Open) return;
      try {
        // Make sure we read properties from current Connection String
        connectionStringContents cs = ProviderInternals.ConnectionPool.Instance().GetConnectionString(rawConnectionString);
        // The pool lookup only decides whether to refresh: with no pooled entry for the raw
        // string, the properties are rebuilt from the parsed settings before base.Open.
        if(cs == null) InitializeProperties();

        ConnectionState orig = State;
        base.Open();
        if(orig != State) {
          OnStateChange(new StateChangeEventArgs(orig, State));
        }
      } catch(ArgumentException ) {
        // ArgumentException and DbException pass through unchanged; any other exception is
        // wrapped.
        throw;
      } catch(DbException) {
        throw;
      } catch(Exception ex) {
        throw TraceHandler.Make(ex);
      }
    }

    internal override void Initialize() {
      // Properties are filled first so the new driver connection is handed the current settings.
      InitializeProperties();
      baseConnection = new DriverConnection(ProviderInfo.PoolType);
      baseConnection.AcceptProperties(properties);
    }

    /// <summary>
    /// Reads connString and baseConnection without null checks, so both must already be set.
    /// </summary>
    internal void RegisterLicense() {
      if(!rtk_pass) {
        // Key precedence: a key already held from the constructor or RuntimeLicense, then the RTK
        // connection property, then the driver's rtk property.
        if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        if(string.IsNullOrEmpty(rtk)) {
          rtk = baseConnection.GetProperty("rtk");
        }

        bool designMode = false;
        if(!rtk_pass) {
          try {
            Validation.Validate(PRODUCT_CODE, typeof(ExchangeConnection), rtk, designMode, ref daysLeft);
            rtk_pass = true;
          }
          catch (Exception ex) {
            // On failure, the message is written at level 0 to the configured log file when one is
            // set, logging errors are ignored, and the original exception is rethrown.
            string logfile = baseConnection.GetProperty("logfile");
            if (!ConvUtils.IsNullOrWhitespace(logfile)) {
              try {
                CDataJavaProxyLog.GetLogger(logfile).LogLevel(0, "Error validating license: " + ex.Message);
              }
              catch (Exception) { }
            }
            throw;
          }
        }
      }
      // A non-positive day count triggers a second check driven by the SqlBrokerDaemonProtocol
      // configuration.
      if(daysLeft <= 0) {
        string daemonProtocol = Config("SqlBrokerDaemonProtocol");
        string serverLicense = "";
        // ExtractLicInfo runs only when a protocol is configured, and it may also update daysLeft.
        if(!ConvUtils.IsNullOrWhitespace(daemonProtocol)) {
          string serverType = "";
          int hours = 0;
          LicenseInfo.ExtractLicInfo(out serverType, out hours, ref daysLeft);
          serverLicense = LicenseInfo.ExtractServerLicense(serverType);
        }
        // TDS accepts ENT, SRRF or 1SRV; MySQL also accepts PRO; any other protocol, including
        // none, throws.
        if(ConvUtils.StrCaseEquals("TDS", daemonProtocol)) {
          if(!"ENT".Equals(serverLicense) && !"SRRF".Equals(serverLicense) && !"1SRV".Equals(serverLicense)) {
            throw GDException.Get("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Microsoft Exchange 2024");
          }
        } else if(ConvUtils.StrCaseEquals("MySQL", daemonProtocol)) {
          if(!"PRO".Equals(serverLicense) && !"ENT".Equals(serverLicense) && !"SRRF".Equals(serverLicense) && !"1SRV".Equals(serverLicense)) {
            throw GDException.Get("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Microsoft Exchange 2024");
          }
        } else {
          throw GDException.Get("LicenseException", "These are internal classes not to be used directly.");
        }
      }
    }

    public Hashtable GetLastResult() {
      return LastResult();
    }

    public void TestConnection() {
      CheckForConnection();
    }

    public void Cancel() {
      CancelOperation();
    }

    public void SetConnectionProperty(string name, object value) {
      // The normalized entry affects driver connections created later; an existing driver is
      // updated at once only for names starting with "_modify_", with the value converted to a
      // string.
      properties.Add(ConvUtils.NormalizeName(name), value);
      if(baseConnection != null && name.StartsWith("_modify_")) {
        baseConnection.SetProperty(ConvUtils.NormalizeName(name), "" + value);
      }
    }

    public override DataTable GetSchema() {
      // With no argument, the MetaDataCollections listing is returned.
      return GetSchema(SchemaNames.MetaDataCollections);
    }

    public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);
    }

    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        // DbException passes through unchanged; anything else is wrapped by TraceHandler.Make.
        return GetSchemaInternal(collection, restrictions);
      } catch(DbException) {
        throw;
      } catch(Exception ex) {
        throw TraceHandler.Make(ex);
      }
    }

    public string Config(string config) {
      // The text is parsed into a ConfigParser and passed to the inherited Config overload.
      ConfigParser configParser = new ConfigParser(config);
      return Config(configParser);
    }

    public static void ClearPool(ExchangeConnection connection) {
       if(connection != null) {
         // Removes the pool entry keyed by this connection's raw string, so the next Open with
         // that string finds no entry and rebuilds properties; a null argument is ignored.
         ProviderInternals.ConnectionPool.Instance().Unregister(connection.rawConnectionString);
       }
    }

    public static void ClearAllPools() {
      ProviderInternals.ConnectionPool.Instance().UnregisterAll();
    }

    public object Clone() {
      // The clone gets the builder's ConnectionString rather than the raw one, plus the current
      // key, so a non-null key is validated again in its constructor.
      return new ExchangeConnection(this.ConnectionString, rtk);
    }

    public List<DbError> GetWarnings() {
      List<DbError> result = null;
      return result;
    }

    public void ClearWarnings() {
    }

    public static void SetTokenStoreFactory(object factory) {
      // Static, so the factory is set on the Connection type rather than on this instance; it is
      // wrapped in a TokenStoreProxy.
      if(factory == null) throw new ArgumentNullException("Cannot assign null token store factory on connection");
      Connection.SetTokenStoreManager(new TokenStoreProxy(factory));
    }

    public static void SetOAuthTokenRefresh(object refresher) {
      if(refresher == null) throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
      Connection.SetOAuthTokenRefreshHandler(new OAuthTokenRefreshHandlerProxy(refresher));
    }

    private void InitializeProperties() {
      // userInputProperties is captured only once, from the first builder seen, and later calls
      // keep it even if the string changes.
      ZenraRa.ExchangeConnectionStringBuilder cnStrBuilder = (ZenraRa.ExchangeConnectionStringBuilder) ConnString;
      if(userInputProperties == null) {
        userInputProperties = cnStrBuilder.UserInputProperties;
      }
      cnStrBuilder.PropertyManagerInternal.ApplyTo(properties);
      // After the documented settings are applied, undocumented key and value pairs are added
      // under normalized keys.
      foreach(KeyValuePair<string, string> entry in cnStrBuilder.UndocumentedProperties) {
        properties.Add(ConvUtils.NormalizeKey(entry.Key), entry.Value);
      }
    }
  }

  internal sealed class ExchangeConnectionExtraValues : LicenseProvider
  {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int ds = 0;
      ProviderLicense result = null;
      if (context == null)
    return null;
      // At runtime, a saved key is copied into the instance's RuntimeLicense and returned as a
      // NUL-terminated byte license; instance must be an ExchangeConnection or the cast throws.
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
    string key = null;
    // Errors reading the saved key are swallowed, leaving key null.
    try { key = context.GetSavedLicenseKey(type, null); } catch(Exception) { }
    if (key != null)
            {
        result = new ProviderLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
              ((ExchangeConnection) instance).RuntimeLicense = key;
            }
    if (result != null)
      return result;
      }
      // Reached at design time, or at runtime when no saved key was found.
      if (result == null)
      {
    string key = null;
    try { key = Validation.GetKey(1, type, ref ds); } catch(Exception) { }
    if (key != null)
    {
      // Saving the key lets a later runtime context find it through GetSavedLicenseKey.
      context.SetSavedLicenseKey(type, key);
    }
      }
      return new ProviderLicense(null);
  }
  }
} // End of namespace
namespace ProviderInternals {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutTypeEditor : System.Drawing.Design.UITypeEditor {
    /// <summary>
    /// Any failure in GetSerial is ignored, leaving codeIndex 0 and serial null.
    /// </summary>
    public object OpenAboutPage(int productIndex, System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      int codeIndex = 0;
      string serial = null;
      try {
        serial = Validation.GetSerial(productIndex, null, ref codeIndex, ref serial, false);
      } catch(System.Exception) {
      }
      // The letter is 'A' offset by codeIndex, so 0 gives 'A' and 2 gives 'C'; it is joined with
      // the node id and serial, and the result is launched through the shell.
      char code = (char)('A' + codeIndex);
      string url = "http://www.vendor.example/about/?prod=CEN24A";
      url = string.Concat(new object[] { url, "&code=", code, "&bld=9175&nodeid=", NodeInfo.GetNodeId(), "&sno=", serial });
      System.Diagnostics.Process.Start(url);
      return "CData ADO.NET Provider for Microsoft Exchange 2024 [Build 9175]";
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
      // Modal when a real instance is being edited, so the property grid offers a button that
      // calls EditValue.
      if(context != null && context.Instance != null) {
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
} // End of namespace
namespace ProviderInternals {
  internal class SchemaDefinitionSource : SchemaSource {
    private System.Data.CData.Exchange.ISchemaDefinition schemaDefinition;

    /// <summary>
    /// With no schema definition attached, listing yields an empty list and lookups return null
    /// instead of throwing.
    /// </summary>
    public NameList<string> ListSchemas() {
      if(this.schemaDefinition == null) {
        return new NameList<string>();
      }
      // The cast requires ListSchemas to return a NameList<string>.
      return (NameList<string>) this.schemaDefinition.ListSchemas();
    }

    public string GetSchema(string name) {
      if(this.schemaDefinition == null) {
        return null;
      }
      return this.schemaDefinition.GetSchema(name);
    }
  }
} // End of namespace
namespace System.Data.CData.Exchange {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutExchangeConnectionTypeEditor : ProviderInternals.AboutTypeEditor
  {
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      // Opens the About page for product index 0 and returns its fixed text, which the About
      // setter then discards.
      object obj = base.OpenAboutPage(0, context, provider, value);
      return obj;
    }
  }
} // End of namespace
namespace System.Data.CData.Exchange {
  public class ExchangeTransaction : System.Data.Common.DbTransaction {
    private ExchangeConnection connection;
    /// <summary>
    /// True from construction until a Commit or Rollback returns; each of them succeeds at most
    /// once.
    /// </summary>
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// ReadCommitted is the default, used when the driver has no transaction support.
    /// </summary>
    public ExchangeTransaction(ExchangeConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) { }

    public ExchangeTransaction(ExchangeConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get {
        return isolationLevel;
      }
    }

    public override void Commit() {
      // A second Commit or Rollback throws InvalidOperationException.
      if(!open) {
        throw new InvalidOperationException(GDException.Format("Transaction has already been committed or is not pending"));
      }
      if(connection != null) {
        connection.CommitTransaction();
      }
      // The flag is cleared only after the connection call returns, so a failed commit leaves the
      // transaction pending and Dispose will roll it back.
      open = false;
    }

    public override void Rollback() {
      if(!open) {
        throw new InvalidOperationException(GDException.Format("Transaction has already been committed or is not pending"));
      }
      if(connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }
    protected override DbConnection DbConnection {
      get {
        return connection;
      }
    }

    public ExchangeConnection Connection {
      get {
        return connection;
      }
    }

    protected override void Dispose(bool disposing) {
      // Disposing a pending transaction rolls it back; after Commit or Rollback, or with disposing
      // false, nothing happens.
      if(disposing) {
        if(open && null != Connection) {
          Rollback();
        }
      }
    }
  }
} // End of namespace
