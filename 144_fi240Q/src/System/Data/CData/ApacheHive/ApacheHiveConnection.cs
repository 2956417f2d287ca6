/*
 * Implements the ADO.NET connection on top of the Oj base class. Connection text is kept in hg and
 * parsed on demand into an ApacheHiveConnectionStringBuilder, whose settings are copied into hi
 * before Initialize builds hf. Open checks for a pooled entry keyed by the same text and parses
 * settings only when there is none. Close disposes any pending ApacheHiveTransaction before
 * closing. A runtime key can come from the constructor, the RuntimeLicense property, the RTK
 * setting or hf, and i validates it and then applies a server edition rule.
 * ApacheHiveConnectionExtraValues is registered as this type's LicenseProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Transactions;
using System.Runtime.InteropServices;
using System.ComponentModel;



using fi240Q;
using ZenraRa;

namespace System.Data.CData.ApacheHive {
  [ComVisible(false)]
  public class AboutApacheHiveConnectionTypeEditor : fi240Q.AboutTypeEditor {
    
    /// <summary>
    /// Always opens the about page for product index 0 and returns its fixed text, ignoring the
    /// incoming value.
    /// </summary>
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
      object ret = OpenAboutPage(0, context, provider, value);
      return ret;
    }

  }

  [Designer("System.Data.CData.ApacheHive.ApacheHiveConnectionDesigner, System.Data.CData.ApacheHive.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [ToolboxItem("System.Data.CData.ApacheHive.ApacheHiveConnectionToolboxItem, System.Data.CData.ApacheHive.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [LicenseProvider(typeof(ApacheHiveConnectionExtraValues))]
  public class ApacheHiveConnection : fi240Q.Oj, IDbConnection, IDisposable, ICloneable {
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for Apache Hive 2024 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutApacheHiveConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      get {
        string ret = "CData ADO.NET Provider for Apache Hive 2024 [Build 9175]";
        return ret;
      }
      // Assignments are discarded, so About always reads the fixed build string even after a
      // designer sets it.
      set {}
    }

    static ApacheHiveConnection() { 
      // Runs once, before the type is first used; this is fi240Q.GC, not System.GC.
      fi240Q.GC.y("en");
    }

    // empty constructor for instances at design / toolbox time
    public ApacheHiveConnection() : this("") { }
    /// <summary>
    /// A null settings argument throws NullReferenceException when ConnectionString is read from
    /// it.
    /// </summary>
    public ApacheHiveConnection(ApacheHiveConnectionStringBuilder settings) : this(settings.ConnectionString, null) { }
    public ApacheHiveConnection(ApacheHiveConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) { }
    public ApacheHiveConnection(string connectionString) : this(connectionString, null) { }

    /// <summary>
    /// Cached builder, filled by the ConnString getter; i reads its RTK, so ConnString must have
    /// been read before i runs.
    /// </summary>
    internal ApacheHiveConnectionStringBuilder connString = null;

    private string rtk;
    private License lob;
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Set once a key has passed U.K, after which i skips the key check entirely.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Starts at -1 and is updated by reference through U.K or t.I; i applies the edition rule
    /// whenever it is 0 or less.
    /// </summary>
    private int daysLeft = -1;

    private ApacheHiveTransaction _transaction;

    /// <summary>
    /// Only a null rtk skips the check; an empty string still goes to U.K. An exception from U.K
    /// escapes the constructor and leaves rtk_pass false.
    /// </summary>
    public ApacheHiveConnection(string connectionString, string rtk) {
      hg = connectionString;
      if (rtk != null) {
        this.rtk = rtk;
        fi240Q.U.K(15, typeof(ApacheHiveConnection), rtk, false, ref daysLeft);
        rtk_pass = true;
      }
    }

    public event Oj.ag Log {
      add {

        gs += value;
      }
      remove {
        gs -= value;
        // Only removing the last handler touches hf, passing null to hf.F, and only if hf has
        // already been created.
        if (gs == null && hf != null) {
          hf.F((Od)null);
        }
      }
    }

    /// <summary>
    /// Provides an opportunity to modify the schema for tables during a sync operation.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      // Removing a handler that was never added leaves gv unchanged, as Delegate.Remove returns
      // the source list.
      add { gv = Delegate.Combine(gv, value); }
      remove { gv = Delegate.Remove(gv, value); }
    }

    #region Public Properties

    /// <summary>
    /// The license key is required in a design-time or runtime environment.
    /// </summary>
    [Browsable(false)]
    [DefaultValue("")]
    [Category("ApacheHive")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get
      {
        // A non-empty cached key is returned without any lookup.
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int daysLeft = 0;
          // The local daysLeft hides the field, so this lookup never changes the value that i
          // checks. The lookup runs again on each read until it yields a non-empty key.
          rtk = U.t(15, typeof(ApacheHiveConnection), ref daysLeft);
        } catch (Exception) {
        }
        // A failed lookup is swallowed, so the getter returns "" rather than null or an exception.
        return rtk == null ? "" : rtk;
      }
      set {
        // Null or empty values leave the key unchanged.
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        // "-" is first stored by the check above and then cleared here, so it is the only value
        // that resets the key to null.
        if ("-".Equals(value)) {
          rtk = null;
        }
      }
    }

    /// <summary>
    /// Whether a runtime (deployed) license key is valid.
    /// </summary>
    public bool CheckRuntimeLicense {
      get {
        int result = U.x(15, rtk);
        // True only when U.x returns 0 for the current key.
        return 0 == result ? true : false;
      }
    }

    internal override DbConnectionStringBuilder ConnString {
      get {
        if (connString == null) {
          LQ h = sL.L().L(hg);
          // The first read can reuse the builder kept with a pooled entry for hg.
          if (h != null && h.w != null) {
            connString = (ApacheHiveConnectionStringBuilder)h.w;
            return connString;
          } else {
            connString = new ApacheHiveConnectionStringBuilder(hg);
            return connString;
          }
        } else {
          // Once connString is set, each read parses hg again, so text assigned through
          // ConnectionString since then is reflected.
          connString = new ApacheHiveConnectionStringBuilder(hg);
          return connString;
        }
      }
    }
    

    /// <summary>
    /// Gets or sets the string used to open the connection.
    /// </summary>
    public override string ConnectionString {
      get {
        // The returned text comes from the builder, not from hg, so it may differ in form from the
        // string that was assigned.
        ApacheHiveConnectionStringBuilder strBuilder = (ApacheHiveConnectionStringBuilder)ConnString;
        string str = strBuilder.ConnectionString;
        return str;
      }
      set {
        // The cached builder is not cleared here; ConnString re-parses the new hg on its next
        // read.
        u();
        hg = value;
      }
    }

    internal override sV DataConnection {
      get {
        // Reading ConnectionTimeout or Database on a fresh, closed connection creates hf through
        // Initialize.
        if (hf == null) {
          Initialize();
        }
        return hf;
      }
    }

    /// <summary>
    /// Gets the time to wait while trying to establish a connection before terminating the attempt.
    /// </summary>
    public override int ConnectionTimeout {
      get {
        int ret = DataConnection.Ri();
        return ret;
      }
    }

    /// <summary>
    /// Gets the name of the current database after a connection is opened, or the database name specified in the connection string before the connection is opened.
    /// </summary>
    public override string Database {
      get {
        string ret = DataConnection.dc();
        return ret;
      }
    }

    /// <summary>
    /// Gets the name of the Apache Hive server to which to connect.
    /// </summary>
    public override string DataSource {
      get {
        // Read from s.eg directly, so unlike Database it never triggers Initialize.
        string ret = s.eg;
        return ret;
      }
    }

    protected override DbProviderFactory DbProviderFactory {
      get {
        var factory = ProviderFactory;
        return factory;
      }
    }

    /// <summary>
    /// An instance of ApacheHiveProviderFactory for creating strongly typed IDbDataParameter fields.
    /// </summary>
    public ApacheHiveProviderFactory ProviderFactory {
      get {
        ApacheHiveProviderFactory ret = ApacheHiveProviderFactory.Instance;
        return ret;
      }
    }

    /// <summary>
    /// Gets a string that represents the version of the server to which the object is connected.
    /// </summary>
    public override string ServerVersion {
      get {
        // A fixed build string; the server is not queried, so this also works while closed.
        string ret = "24.0.9175.0";
        return ret;
      }
    }

    /// <summary>
    /// Indicates the state of the ApacheHiveConnection during the most recent network 
    /// operation performed on the connection.
    /// </summary>
    public override ConnectionState State {
      get {
        // Closed both before hf exists and when hf.C() is false.
        if (hf == null || !hf.C()) {
          return ConnectionState.Closed;
        } else {
          return ConnectionState.Open;
        }
      }
    }

    #endregion

    #region Transactions

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      // Delegates so that DbConnection.BeginTransaction also opens the connection when needed.
      DbTransaction transaction = BeginTransaction(isolationLevel);
      return transaction;
    }

    #endregion

    #region Functions

    /// <summary>
    /// Registers a function class with the connection.
    /// </summary>
    /// <param name="function"></param>
    public static void RegisterFunction(OjN function) {
      // A static call: registration goes through OVQ.j and is not tied to any connection instance.
      OVQ.j(function);
    }

    #endregion

    #region Open/Close Methods

    /// <summary>
    /// Begins a database transaction.
    /// </summary>
    /// <param name="isolationLevel">Specifies the isolation level to use for the transaction.</param>
    /// <returns>A DbTransaction object.</returns>		
    public new ApacheHiveTransaction BeginTransaction(IsolationLevel isolationLevel) {
      ApacheHiveTransaction ret;
      try {
        // A closed connection is opened first, so a failure to open surfaces from
        // BeginTransaction, wrapped by h.D.
        if (State != ConnectionState.Open) {
          Open();
        }
        // Only when hf.qW accepts feature 162 is the isolation level passed to hf and hf.h()
        // called. Otherwise the transaction object reports ReadCommitted whatever level was
        // requested.
        if (hf.qW((FFe)162, false)) {
          hf.h((int)isolationLevel);
          hf.h();
          _transaction = new ApacheHiveTransaction(this, isolationLevel);
        }
        else {
          _transaction = new ApacheHiveTransaction(this);
        }
      } catch (Exception e) {
        throw h.D(e);
      }
      ret = _transaction;
      return ret;
    }

    /// <summary>
    /// Does nothing, so an ambient System.Transactions transaction has no effect on this
    /// connection.
    /// </summary>
    public override void EnlistTransaction(System.Transactions.Transaction transaction) {}


    /// <summary>
    /// Changes the current database for an open Connection object.
    /// </summary>
    /// <param name="databaseName"></param>
    public override void ChangeDatabase(string databaseName) {}

    /// <summary>
    /// Closes the connection to the database.
    /// </summary>
    public override void Close() {
      try {
        // Disposing an open transaction rolls it back through the connection before the base close
        // runs.
        if (_transaction != null) {
            _transaction.Dispose();
            _transaction = null;
        }

        ConnectionState originalState = State;
        base.Close();

        // StateChange is raised only on a real transition, so closing an already closed connection
        // raises nothing.
        if (originalState != State) {
            OnStateChange(new StateChangeEventArgs(originalState, State));
        }
      } catch (Exception e) {
        throw h.D(e);
      }
    }

    /// <summary>
    /// Creates and returns a Command object associated with the connection.
    /// </summary>
    /// <returns></returns>
    protected override DbCommand CreateDbCommand() {
      // Commands start with empty text; the caller must set CommandText.
      DbCommand ret = new ApacheHiveCommand("", this);
      return ret;
    }

    /// <summary>
    /// Creates and returns a Command object associated with the connection.
    /// </summary>
    /// <returns></returns>
    public new ApacheHiveCommand CreateCommand() {
      ApacheHiveCommand ret = new ApacheHiveCommand("", this);
      return ret;
    }
    
    public override void Open() {
      // Opening an open connection is a no-op and raises no StateChange.
      if (State == ConnectionState.Open) {
        return;
      }
      try {
        // With a pooled entry for the same text, settings are not copied into hi again, because
        // the pooled state already holds them.
        LQ pool_conn = sL.L().L(hg);
        // the DataConnection is either created or allocated from a prior pool
        if(null == pool_conn) {
          InitializeProperties();
        }
        ConnectionState originalState = State;

        base.Open();

        if (originalState != State) {
          OnStateChange(new StateChangeEventArgs(originalState, State));
        }

      } catch (ArgumentException) {
        throw;
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        throw h.D(e);
      }
    }
    #endregion
    
    #region Internal Methods

    /// <summary>
    /// hi must be filled before hf is created, because hf.j receives hi. Calling this again
    /// replaces hf with a new instance.
    /// </summary>
    internal override void Initialize() {
      InitializeProperties();
      hf = new se(s.C);
      hf.j(hi);
    }

    /// <summary>
    /// Precondition: connString and hf must both exist. The key is taken from the constructor or
    /// property first, then from the RTK setting, then from hf.dJ("rtk").
    /// </summary>
    internal void i() {
      if(!rtk_pass) {
        if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        if(string.IsNullOrEmpty(rtk)) {
          rtk = hf.dJ("rtk");
        }
        bool exp = false;
        if(!rtk_pass) {
         try {
            U.K(15, typeof(ApacheHiveConnection), rtk, exp, ref daysLeft);
            rtk_pass = true;
          } catch (Exception e) {
            string logfile = hf.dJ("logfile");
            // A failure to write the log is swallowed so that the original validation exception is
            // the one rethrown.
            if (!jF.oI(logfile)) {
              try {
                tC.e(logfile).L(0, ("Error validating license: " + e.Message));
              } catch (Exception) {}
            }
            throw;
          }
        }
      }
      // Also runs after a key has passed, whenever daysLeft is 0 or less. t.I can update daysLeft
      // before the edition is read.
      if(daysLeft <= 0) {
        string protocol = Config("SqlBrokerDaemonProtocol");
        string edition = "";
        if (!jF.oI(protocol)) {
          string licInfo = "";
          int type = 0;
          t.I(out licInfo, out type, ref daysLeft);
          edition = t.u(licInfo);
        }

        // Example: with protocol "TDS", edition "PRO" throws, while the same edition passes under
        // "MySQL" below.
        if(jF.on("TDS", protocol)) {
          if(!"ENT".Equals(edition) && !"SRRF".Equals(edition) && !"1SRV".Equals(edition)) {
            throw xG.C("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for Apache Hive 2024" });
          }
        }
        else if(jF.on("MySQL", protocol)) {
          if(!"PRO".Equals(edition) && !"ENT".Equals(edition) && !"SRRF".Equals(edition) && !"1SRV".Equals(edition)) {
             throw xG.C("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for Apache Hive 2024" });
          }
        }
        else {
          // Any protocol that neither jF.on call accepts throws here.
          throw xG.C("LicenseException", "These are internal classes not to be used directly.", new object[0]);
        }
      }
    }

    #endregion
    
    public Hashtable GetLastResult() {
      Hashtable ret = Q();
      return ret;
    }

    
    public void TestConnection() {
      // Calls the base class's i, not the key-checking i declared above.
      base.i();
    }

    public void Cancel() {
      Y();
    }

    public void SetConnectionProperty(string name, object value) {
      // The value is always stored in hi. It is passed to hf as a string only for names starting
      // with "_modify_" once hf exists; a null value becomes "".
      hi.L(jF.ts(name), value);
      if (hf != null & name.StartsWith("_modify_")) {
        hf.JZ(jF.ts(name), "" + value);
      }
    }

    #region DbConnectionSchema Methods

    public override DataTable GetSchema() {
      // With no collection named, the default collection eR.u is used.
      DataTable ret = GetSchema(eR.u);
      return ret;
    }

    public override DataTable GetSchema(string collection) {
      DataTable ret = GetSchema(collection, null);
      return ret;
    }

    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        return l(collection, restrictions);
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        // DbException passes through unchanged; any other exception is wrapped by h.D.
        throw h.D(e);
      }
    }
    #endregion
    
    #region Config Methods

    public string Config(string config) {
      // The setting name is wrapped in hGj and resolved through the base l overload.
      hGj args = new hGj(config);
      string ret = l(args);
      return ret;
    }
    
    #endregion

    #region Static methods

    public static void ClearPool(ApacheHiveConnection connection) {
      if (connection != null) {
        // A null connection is ignored. Pools are keyed by the connection text, so every
        // connection with the same text is affected.
        sL.L().EV(connection.hg);
      }
    }

    public static void ClearAllPools() {
      sL.L().EN();
    }

    #endregion

    public object Clone() {
      // Only the text and key are copied; the clone starts closed. A non-null rtk makes its
      // constructor run U.K again.
      object ret = new ApacheHiveConnection(ConnectionString, rtk);
      return ret;
    }

    public List<FhN> GetWarnings() {
      // Returns null rather than an empty list, so callers must check for null.
      List<FhN> ret = null; // No warnings
      return ret;
    }

    public void ClearWarnings() {
    }

    public static void SetTokenStoreFactory(object factory)
    {
      if (factory == null)
        throw new ArgumentNullException("Cannot assign null token store factory on connection");

      // A static call, so the factory is set through sV for all connections, not for one instance.
      sV.w(new Ojt(factory));
    }

    public static void SetOAuthTokenRefresh(object refresher)
    {
      if (refresher == null)
        throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");

      // A static call, applied through sV and not tied to an instance.
      sV.v(new OjC(refresher));
    }

    private void InitializeProperties() {
      ApacheHiveConnectionStringBuilder connStr = (ApacheHiveConnectionStringBuilder)ConnString;
      // ho is captured only the first time; later calls keep the original user input properties.
      if (ho == null) {
        ho = connStr.UserInputProperties;
      }
      connStr.PropertyManagerInternal.E(hi);
      foreach (KeyValuePair<string, string> kvp in connStr.UndocumentedProperties) {
        // Undocumented keys pass through jF.tV before being stored in hi, while documented ones
        // are applied by PropertyManagerInternal.E.
        hi.L((jF.tV(kvp.Key)), kvp.Value);
      }
    }
  }

  internal sealed class ApacheHiveConnectionExtraValues : LicenseProvider {

    /// <summary>
    /// A null context yields null. At runtime a saved key becomes the license, with its
    /// Default-encoded bytes ending in a NUL, and is also copied to the instance's RuntimeLicense;
    /// the instance must therefore be an ApacheHiveConnection. Otherwise a key from U.t is saved
    /// into the context, and a license built from null is returned.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int daysLeft = 0;
      fi240Q.Q license = null;
      string key;
      if (null == context) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        key = null;
        try {
          key = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {
        }
        if (key != null) {
          license = new fi240Q.Q(Encoding.Default.GetBytes(key + "\0"));
          ApacheHiveConnection conn = (ApacheHiveConnection)instance;
          conn.RuntimeLicense = key;
        }
        if (license != null) {
          return license;
        }
      }
      if (license == null) {
        key = null;
        try {
          key = U.t(1, type, ref daysLeft);
        } catch (Exception) {
        }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }
      return new fi240Q.Q(null);
    }
  }
}
