/*
 * An ADO.NET connection that keeps the raw connection string in tz. It parses that string into a
 * connection string builder on demand and creates the ProviderConnectionCore tq on first need,
 * handing it ue. Open consults ConnectionManager and pushes properties only when nothing is pooled
 * for tz. Close disposes a pending transaction before closing. Open and Close raise StateChange
 * only when the state really moved. A runtime key is activated from the constructor or later by
 * ValidateLicense. Unexpected exceptions from transactions, schema calls, Open and Close are
 * passed through ErrorMessageCatalog.WrapError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.CData.ExcelServices;
using DataProviderCore;
using ZenraRa;

namespace System.Data.CData.ExcelServices {
  [ToolboxItem("System.Data.CData.ExcelServices.ExcelServicesConnectionToolboxItem, System.Data.CData.ExcelServices.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076"),
   Designer("System.Data.CData.ExcelServices.ExcelServicesConnectionDesigner, System.Data.CData.ExcelServices.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076"),
   LicenseProvider(typeof(ExcelServicesConnectionExtraValues))]
  public class ExcelServicesConnection : ConnectionBase, IDbConnection, IDisposable, ICloneable
  {
    /// <summary>
    /// Runtime key, taken from the constructor, the RuntimeLicense setter, the connection string's
    /// RTK or the core's "rtk" value, checked in that order.
    /// </summary>
    private string rtk;
    private ExcelServicesTransaction _transaction;
    private System.ComponentModel.License license;
    private static readonly object licenseManagerLock = new object();

    [DefaultValue("CData ODBC Driver for Microsoft SharePoint Excel 2024 - www.provider.example"),
     Editor(typeof(AboutExcelServicesConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
     Description("Information about the component. Click to visit the product web page."),
     ParenthesizePropertyName(true)]
    public string About {
      // The getter always returns fixed text and the setter discards its input, so the grid shows
      // a constant while the editor button opens the page.
      get { return "CData ADO.NET Provider for Microsoft SharePoint Excel 2024 [Build 9175]"; }
      set { }
    }

    /// <summary>
    /// Runs LocaleSetup.B("en") once, before the type is first used.
    /// </summary>
    static ExcelServicesConnection () {
      LocaleSetup.B("en");
    }

    /// <summary>
    /// Every public constructor ends in the (string, string) one; a null key there skips license
    /// activation.
    /// </summary>
    public ExcelServicesConnection () : this ("") {}
    public ExcelServicesConnection (ZenraRa.ExcelServicesConnectionStringBuilder settings) : this (settings.ConnectionString, null) {}
    public ExcelServicesConnection (ZenraRa.ExcelServicesConnectionStringBuilder settings, String rtk) : this (settings.ConnectionString, rtk) {}
    public ExcelServicesConnection (String connectionString) : this (connectionString, null) {}

    internal ZenraRa.ExcelServicesConnectionStringBuilder connString = null;
    /// <summary>
    /// Becomes true once ActivateLicense succeeds, after which ValidateLicense skips activation
    /// entirely.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Starts at -1 and is filled by reference from ActivateLicense; a value of 0 or less sends
    /// ValidateLicense into the server-type check.
    /// </summary>
    private int daysLeft = -1;

    internal override System.Data.Common.DbConnectionStringBuilder ConnString {
      get {
        // Only the first read can take a builder cached by ConnectionManager for tz. Every later
        // read rebuilds from tz, so a newly assigned string is reflected at once.
        if (connString == null) {
            ConnectionResult parsedConn = ConnectionManager.D().U(tz);
            if (parsedConn != null && parsedConn.brp != null) {
                connString = ((ZenraRa.ExcelServicesConnectionStringBuilder)parsedConn.brp);
                return connString;
            }
            connString = new ZenraRa.ExcelServicesConnectionStringBuilder(tz);
            return connString;
        }
        connString = new ZenraRa.ExcelServicesConnectionStringBuilder(tz);
        return connString;
      }
    }
    override public String ConnectionString {
      get {
        // The returned string is what the builder produces from tz, which need not match the text
        // that was assigned.
        ZenraRa.ExcelServicesConnectionStringBuilder conn = (ZenraRa.ExcelServicesConnectionStringBuilder)ConnString;
        return conn.ConnectionString;
      }
      set {
        P();
        tz = value;
      }
    }    
    internal override ProviderConnectionCore DataConnection {
        get {
            // Reading ConnectionTimeout or Database goes through this getter, so the core can be
            // created before Open is ever called.
            if (tq == null)
                Initialize();
            return tq;
        }
    }
    override public int ConnectionTimeout { get { return this.DataConnection.Gx(); } }
    override public String Database { get { return this.DataConnection.MZ(); } }
    override public String DataSource { get { return DriverSettings.ProductName; } }
    protected override System.Data.Common.DbProviderFactory DbProviderFactory {
      get {
        return this.ProviderFactory;
      }
    }
    public ExcelServicesProviderFactory ProviderFactory {
      get { return System.Data.CData.ExcelServices.ExcelServicesProviderFactory.Instance; }
    }
    override public String ServerVersion { get { return "24.0.9175.0"; } }

    override public ConnectionState State {
        get {
            // Reported as Open only when the core exists and tq.i() is true; otherwise Closed.
            return ((this.tq == null) || (!this.tq.i()) ? (ConnectionState.Closed) : (ConnectionState.Open));
        }
    }

    /// <summary>
    /// If ActivateLicense throws, the exception leaves the constructor, with rtk already stored and
    /// rtk_pass still false.
    /// </summary>
    public ExcelServicesConnection (String connectionString, String rtk) {
      tz = connectionString;
      bool deploy = false;
      if (rtk != null) {
        this.rtk = rtk;
        LicenseManager.ActivateLicense(14, typeof(ExcelServicesConnection), rtk, deploy, ref daysLeft);
        rtk_pass = true;
      }
    }

    public event ConnectionBase.LogHandler Log {
      add { ti += value; }
      remove {
        ti -= value;
        // When the last handler goes away, the existing core is given null through f.
        if (ti == null && tq != null) tq.f(null);
      }
    }
    
    public event SyncTransformEventHandler SyncTransformSchema {
        // Delegate.Combine and Delegate.Remove handle a null tk, so the first add and the last
        // remove need no special case.
        add { tk = Delegate.Combine(tk, value); }
        remove { tk = Delegate.Remove(tk, value); }
    }    

    protected override System.Data.Common.DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    public static void RegisterFunction(FunctionDescriptor function) {
      FunctionRegistry.L(function);
    }

    public ExcelServicesTransaction BeginTransaction(IsolationLevel isolationLevel) {
      try {
        if (State != ConnectionState.Open) {
          Open();
        }
        // The transaction is passed to the core, with the isolation level as an int, only if the
        // core reports SupportsTransactions, which defaults to false. Otherwise the transaction
        // object is created with ReadCommitted, whatever level was requested.
        if (tq.nM(ConnectionOption.SupportsTransactions, false)) {
          tq.g((int)isolationLevel);
          tq.D();
          _transaction = new ExcelServicesTransaction(this, isolationLevel);
        }
        else {
          _transaction = new ExcelServicesTransaction(this);
        }
      }
      catch (Exception e) { throw ErrorMessageCatalog.WrapError(e); }
      return _transaction;
    }

    override public void EnlistTransaction(System.Transactions.Transaction transaction) {
    }

    override public void ChangeDatabase(string databaseName) {
    }

    override public void Close() {
      try {
        if (_transaction != null) {
          // Disposing a still-pending transaction rolls it back through this connection, and that
          // happens before base.Close runs.
          _transaction.Dispose();
          _transaction = null;
        }
        // The state is compared before and after, so closing an already closed connection raises
        // no event.
        ConnectionState previousState = State;
        base.Close();
        if (previousState != State) {
          OnStateChange(new StateChangeEventArgs(previousState, State));
        }
      }
      catch (Exception e) { throw ErrorMessageCatalog.WrapError(e); }
    }

    protected override System.Data.Common.DbCommand CreateDbCommand() {
      return new ExcelServicesCommand("", this);
    }

    public ExcelServicesCommand CreateCommand() {
      return new ExcelServicesCommand("", this);
    }

    override public void Open() {
      if (State == ConnectionState.Open) return;
      try {
        ConnectionResult pooled = ConnectionManager.D().U(tz);
        // Properties are pushed into ue only when ConnectionManager returns nothing for this exact
        // tz; a pooled entry skips this step.
        if (pooled == null) {
          InitializeProperties();
        }
        ConnectionState previousState = State;
        base.Open();
        if (previousState != State) {
          OnStateChange(new StateChangeEventArgs(previousState, State));
        }
      }
      catch (ArgumentException) { throw; }
      catch (System.Data.Common.DbException) { throw; }
      catch (Exception e) { throw ErrorMessageCatalog.WrapError(e); }
    }

    internal override void Initialize() {
      // Properties must be loaded into ue before the core is created and handed ue.
      InitializeProperties();
      tq = new DataConnectionImpl(DriverSettings.EditionName);
      tq.A(ue);
    }

    /// <summary>
    /// The connString field and tq must already exist before this runs: the field is set by any
    /// ConnString read, for example through InitializeProperties, and tq by Initialize.
    /// </summary>
    internal void ValidateLicense() {
        if (!rtk_pass) {
            if (!string.IsNullOrEmpty(connString.RTK)&& string.IsNullOrEmpty(this.rtk)) {
                this.rtk = connString.RTK;
            }
            if (string.IsNullOrEmpty(this.rtk)) { this.rtk = tq.vM("rtk"); }
            bool deploy = false;
            if (!rtk_pass) {
                try {
                    LicenseManager.ActivateLicense(14, typeof(ExcelServicesConnection), this.rtk, deploy, ref daysLeft);
                    rtk_pass = true;
                }
                catch (Exception ex) {
                    // On failure, the message goes to the file named by the core's "logfile" value
                    // when StringUtil.xf allows it. Logging errors are swallowed, and throw;
                    // rethrows the activation error with its stack.
                    string pLogFile = tq.vM("logfile");
                    if (!StringUtil.xf(pLogFile)) {
                      try {
                          Logger.U(pLogFile).H(0, "Error validating license: " + ex.Message);
                      } catch(Exception) { }
                    }
                    throw;
                }
            }
        }
        // With daysLeft at 0 or less, the SqlBrokerDaemonProtocol setting decides. "TDS" needs
        // ENT, SRRF or 1SRV, and "MySQL" also accepts PRO, so "MySQL" with PRO passes while "TDS"
        // with PRO throws. Any other protocol value throws.
        if (daysLeft <= 0) {
            string pSQLBrokerDaemonProtocol = Config("SqlBrokerDaemonProtocol");
            string  serverType ="";
            if (!StringUtil.xf(pSQLBrokerDaemonProtocol)) {
                string edition = "";
                int b = 0;
                LicenseFile.e(out edition, out b, ref daysLeft);
                serverType = LicenseFile.jc(edition);
            }
            if (StringUtil.ov("TDS", pSQLBrokerDaemonProtocol)) {
                if (!"ENT".Equals(serverType) && !"SRRF".Equals(serverType) && !"1SRV".Equals(serverType)) {
                    throw DataProviderCore.ErrorFactory.D("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for Microsoft SharePoint Excel 2024" });
                }
            }
            else if (StringUtil.ov("MySQL", pSQLBrokerDaemonProtocol )) {
                if (!"PRO".Equals(serverType) && !"ENT".Equals(serverType) && !"SRRF".Equals(serverType) && !"1SRV".Equals(serverType)) {
                    throw DataProviderCore.ErrorFactory.D("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for Microsoft SharePoint Excel 2024" });
                }
            }
            else {
                throw DataProviderCore.ErrorFactory.D("LicenseException", "These are internal classes not to be used directly.", new object[0]);
            }
        }
    }

    /// <summary>
    /// Gets or sets the Runtime License which was assigned to this connection.
    /// </summary>
    [Category("ExcelServices"),
    DefaultValue(""),
    Description("Runtime license key (derived automatically from the development license)."),
    Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
        get {
            // A cached key is returned as is. Otherwise the key is fetched from LicenseManager
            // with id 14 and cached; a failure yields "".
            if (rtk != null && rtk.Length > 0) return rtk;
              try {
                int deploy = 0;
                rtk = LicenseManager.GetLicenseMessage(14, typeof(ExcelServicesConnection), ref deploy);
              } catch (Exception) {}
              return rtk == null ? "" : rtk;
        }
        set {
          // Null or empty input is ignored, and "-" clears the stored key.
          if (value != null && value.Length > 0) {
                rtk = value;
            }
          if ("-".Equals(value)) rtk = null;
        }
    }

    /// <summary>
    /// Checks if the Runtime License which was assigned to this connection is valid.
    /// </summary>
    public bool CheckRuntimeLicense {
      // True only when LicenseManager reports status code 0 for the current key.
      get { return LicenseManager.GetLicenseStatusCode(14, this.rtk) == 0 ? true : false; }
    }    

    public System.Collections.Hashtable GetLastResult() {
      return Q();
    }

    public void TestConnection()
    {
      R();
    }

    new public void Cancel()
    {
      base.l();
    }
    
    public void SetConnectionProperty(
        string name,
        object value)
    {
      // The name is passed through StringUtil.fd before it is stored in ue. Names starting with
      // "_modify_" are also sent to an existing core, with the value turned into a string by
      // string.Concat, so null becomes "".
      ue.k(StringUtil.fd(name), value);
      if (this.tq != null && name.StartsWith("_modify_"))
      {
        this.tq.wZ(StringUtil.fd(name), string.Concat(value));
      }
    }

    override public System.Data.DataTable GetSchema() {
      // The parameterless form queries the SchemaNames.j collection with no restrictions.
      return this.GetSchema(SchemaNames.j);
    }

    override public System.Data.DataTable GetSchema(string collection) {
      return this.GetSchema(collection, null);
    }

    override public System.Data.DataTable GetSchema(string collection, string[] restrictions) {
       try {
         return this.l(collection, restrictions);
       }
       catch (System.Data.Common.DbException ) { throw; }
         catch( Exception e ) { throw ErrorMessageCatalog.WrapError(e); }
    }

    new public string Config(string config) {
      ConfigEntry req = new ConfigEntry(config);
      return A(req);
    }
    public static void ClearPool(ExcelServicesConnection connection) {
      // Pools are keyed by the raw tz string; a null connection is ignored.
      if (connection != null) ConnectionManager.D().FK(connection.tz);
    }
    
    public static void ClearAllPools() {
      ConnectionManager.D().Fo();
    }

    public object Clone() {
      // The clone gets the builder-produced string and the same key, so a non-null key is
      // activated again in its constructor.
      return new ExcelServicesConnection(this.ConnectionString, this.rtk);
    }

    public System.Collections.Generic.List<ConnectionWarning2> GetWarnings() {
      // Returns null, not an empty list, so callers must check for null.
      List <ConnectionWarning2> warning = null;
      return warning;
    }

    public void ClearWarnings() {
    }

    /// <summary>
    /// Sets a custom token store factory to be used by the connection to cache tokens from the provider. 
    /// </summary>
    /// <remarks>
    /// The factory should provide a type which extends the ITokenStore interface to store and retrieve tokens. 
    /// </remarks>
    public static void SetTokenStoreFactory(object factory) {
        if (factory == null) {
            throw new ArgumentNullException("Cannot assign null token store factory on connection");
        }
        // The adapter is registered statically through ProviderConnectionCore.y, so it affects
        // every connection, not just one.
        ProviderConnectionCore.y(new TokenStoreFactoryAdapter(factory));
    }
    /// <summary>
    /// Sets a custom OAuth refresher to be used by the connection to refresh expired tokens. 
    /// </summary>
    /// <remarks>
    /// The factory should provide a type which extends the IOAuthRefresher interface to refresh tokens. 
    /// </remarks>
    public static void SetOAuthTokenRefresh(object refresher) {
        if (refresher == null) {
            throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
        }
        // Registered statically through ProviderConnectionCore.r, in the same way as the token
        // store factory.
        ProviderConnectionCore.r(new OAuthRefresherAdapter(refresher));
    }

    private void InitializeProperties() {
      // Reading ConnString here also fills the connString field that ValidateLicense depends on.
      ZenraRa.ExcelServicesConnectionStringBuilder connString = (ZenraRa.ExcelServicesConnectionStringBuilder)ConnString;
      if (ug == null)
          ug = connString.UserInputProperties;
      connString.PropertyManagerInternal.F(ue);
      foreach (KeyValuePair<string, string> kp in connString.UndocumentedProperties)
      {
        // Undocumented properties are copied into ue after the builder's own properties, with each
        // key passed through StringUtil.fK.
        ue.k(StringUtil.fK(kp.Key), kp.Value);
      }
    }
  }
}
