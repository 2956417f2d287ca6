/*
 * An ADO.NET connection that keeps the raw connection string in the base field c and builds two
 * things from it on demand: a string builder (ConnString) and an inner connection t, which
 * Initialize creates. Open and Close wrap the base calls and raise StateChange only when State
 * really changed, passing other errors through G.E. A runtime key in rtk is validated either in
 * the constructor or by c(), and c() also limits which SqlBrokerDaemonProtocol values are allowed,
 * depending on a code obtained through R. BeginTransaction opens the connection if it is needed
 * and keeps the current SQLTransaction, which Close disposes.
 */
using System; using System.IO;
using System.ComponentModel; using System.ComponentModel.Design;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Drawing.Design; using System.Runtime.InteropServices;
using System.Data; using System.Data.CData.SQL; using System.Data.Common;
using System.Collections; using System.Collections.Generic; using System.Reflection;
using System.Security; using System.Net; using System.Net.Security;
using System.Transactions;
using ruo240C;
using ZenraRa;

namespace System.Data.CData.SQL {
  using System; using System.IO;
  using System.ComponentModel; using System.ComponentModel.Design;
  using System.Windows.Forms; using System.Windows.Forms.Design;
  using System.Drawing.Design; using System.Runtime.InteropServices;
  using ruo240C;
  using ZenraRa;

  [System.ComponentModel.LicenseProvider(typeof(SQLConnectionExtraValues))]
  [ToolboxItem("System.Data.CData.SQL.SQLConnectionToolboxItem, System.Data.CData.SQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.SQL.SQLConnectionDesigner, System.Data.CData.SQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class SQLConnection : vO, IDbConnection, IDisposable, ICloneable {
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("CData ODBC Driver for SQL Server 2024 - www.vendor.example")]
    [Editor(typeof(AboutSQLConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      get { string val = "CData ADO.NET Provider for SQL Server 2024 [Build 9175]"; return val; }
      // Assignments are discarded, so the property always reads the fixed text.
      set { }
    }
    static SQLConnection() {
      // A static constructor runs once, before the first instance is created or any static member
      // is used.
      ruo240C.al.f("en");
    }
    public override string ConnectionString {
      get { SQLConnectionStringBuilder builder = (SQLConnectionStringBuilder)ConnString; string val = builder.ConnectionString; return val; }
      // I() runs before the new string is stored in base.c.
      set { I(); base.c = value; }
    }
    public override string Database { get { string val = DataConnection.KZ(); return val; } }
    public override string DataSource { get { return  U.pe; } }
    [Category("SQL")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      get {
        // A stored non-empty key wins. Otherwise a key is requested from t.v and cached, and a
        // failure leaves rtk null, so the getter returns "".
        if (rtk != null && rtk.Length > 0) { return rtk; }
        else {
          try {
            int daysLeft = 0;
            rtk = ruo240C.t.v(15, typeof(SQLConnection), ref daysLeft);
          } catch (Exception) { }
          return rtk == null ? "" : rtk;
        }
      }
      set {
        // Null or empty values leave the key unchanged; only the single string "-" clears it.
        if (value != null && value.Length > 0) { rtk = value; }
        if ("-".Equals(value)) {
          rtk = null;
        }
      }
    }
    public bool CheckRuntimeLicense {
      get {
        // Only a zero result from t.D counts as valid, and every other code gives false.
        int rez = ruo240C.t.D(15, rtk);
        if (rez == 0) {
          return true;
        }
        else {
          return false;
        }
      }
    }
    protected override System.Data.Common.DbProviderFactory DbProviderFactory {
      get { DbProviderFactory val = ProviderFactory; return val; }
    }
    internal override DbConnectionStringBuilder ConnString {
      get {
        // The first read takes the builder held by the parser that Cs.G().U returns for base.c, or
        // else parses base.c. Each later read builds a fresh builder from base.c and replaces the
        // field, so edits to a builder returned earlier are lost.
        if (connString == null) {
          sP connStringParser = Cs.G().U(base.c);
          if (connStringParser != null && connStringParser.blf != null) {
            connString = (SQLConnectionStringBuilder)connStringParser.blf;
            return connString;
          } else {
            connString = new SQLConnectionStringBuilder(base.c);
            return connString;
          }
        }
        connString = new SQLConnectionStringBuilder(base.c);
        return connString;
      }
    }
    internal override ruo240C.Cm DataConnection {
      // The inner connection is created on first access, and Initialize loads the properties into
      // it.
      get { if (t == null) Initialize(); return t; }
    }
    public override int ConnectionTimeout {
      get { int val = DataConnection.uA(); return val; }
    }
    public SQLProviderFactory ProviderFactory {
      get { SQLProviderFactory val = SQLProviderFactory.Instance; return val; }
    }
    public override string ServerVersion {
      get { string val = "24.0.9175.0"; return val; }
    }
    public override ConnectionState State {
      // Closed is reported both before any inner connection exists and when t.I() returns false.
      get { ConnectionState val = (t != null && t.I()) ? ConnectionState.Open : ConnectionState.Closed; return val; }
    }
    public static void RegisterFunction(vUW function) {
      vmJ.C(function);
    }
    public SQLTransaction BeginTransaction(IsolationLevel isolationLevel) {
      try {
        // A closed connection is opened here, so a transaction can be started without calling Open
        // first.
        if (State != ConnectionState.Open)
          Open();
        // If the inner connection returns true for 162, the isolation level is sent and k() runs
        // before the transaction object is made. Otherwise the transaction is created with the
        // ReadCommitted default.
        if (DataConnection.XK((GGJ)162, false)) { 
          DataConnection.r((int)isolationLevel); 
          DataConnection.k();
          _transaction = new SQLTransaction(this, isolationLevel);
        } else {
          _transaction = new SQLTransaction(this);
        }
      }
      catch (Exception e) { throw G.E(e); }
      return _transaction;
    }
    public override void EnlistTransaction(System.Transactions.Transaction transaction) { }
    public override void ChangeDatabase(string databaseName) { }
    public override void Close() {
      try {
        // The pending transaction is disposed first, which rolls it back if it is still open, and
        // only then is the base connection closed.
        if (_transaction != null) {
          _transaction.Dispose();
          _transaction = null;
        }
        // State is read before and after the base call, so StateChange fires only on a real
        // transition.
        ConnectionState oldState = State;
        base.Close();
        if (oldState != State) {
          OnStateChange(new StateChangeEventArgs(oldState, State));
        }
      }
      catch (Exception e) { throw G.E(e); }
    }
    public SQLCommand CreateCommand() {
      return new SQLCommand(string.Empty, this);
    }
    public override void Open() {
      // An open connection returns at once, with no property loading and no event.
      if (State == ConnectionState.Open)
        return;
      try {
        // InitializeProperties runs only when Cs.G().U returns null for this connection string.
        var csp = Cs.G().U(base.c);
        if (csp == null)
          InitializeProperties();

        ConnectionState oldState = State;
        base.Open();
        if (oldState != State) {
          OnStateChange(new StateChangeEventArgs(oldState, State));
        }
      }
      catch (ArgumentException) { throw; }
      catch (System.Data.Common.DbException) { throw; }
      catch (Exception e) { throw G.E(e); }
    }
    /// <summary>
    /// The key is looked for in order: the builder's RTK (used only when no key is stored yet),
    /// then the wl("rtk") setting. A key that passes sets rtk_pass, so later calls skip validation.
    /// </summary>
    internal void c() {
      if (!rtk_pass) {

        if (String.IsNullOrEmpty(connString.RTK) == false && String.IsNullOrEmpty(rtk))
          rtk = connString.RTK;
        if (String.IsNullOrEmpty(rtk))
          rtk = t.wl("rtk");
        bool isWeb = false;
        if (rtk_pass == false) {
          try {
            // On failure the message is appended to the configured log file, if there is one, and
            // errors in logging are ignored. The original exception is then rethrown, so rtk_pass
            // stays false and the next call validates again.
            ruo240C.t.Q(15, typeof(SQLConnection), rtk, isWeb, ref daysLeft);
            rtk_pass = true;
          } catch(Exception e_outer) {
            string logFile = t.wl("logfile");
            if(!ruo240C.UK.Eq(logFile)) {
              try { ruo240C.tR.A(logFile).x(0, "Error validating license: " + e_outer.Message); } catch(Exception) { }
            }
            throw;
          }
        }
      }
      // daysLeft starts at -1, so this protocol check runs unless validation has raised it above
      // 0.
      if (daysLeft <= 0) {
        string protocol = Config("SqlBrokerDaemonProtocol");
        string v = "";
        // When a protocol is set, R.H and R.T produce the code v compared below. With no protocol,
        // v stays empty.
        if (ruo240C.UK.Eq(protocol) == false) {
          string mode = "";
          int daemons = 0;
          ruo240C.R.H(out mode, out daemons, ref daysLeft);
          v = ruo240C.R.T(mode);
        }
        // TDS accepts ENT, SRRF or 1SRV, MySQL accepts PRO as well, and any other protocol value
        // throws.
        if (ruo240C.UK.Xd("TDS", protocol)) {
          if (!"ENT".Equals(v) && !"SRRF".Equals(v) && !"1SRV".Equals(v)) {
            throw ruo240C.qa.f("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[]{"CData Provider for SQL Server 2024"});
          }
        } else
        if (ruo240C.UK.Xd("MySQL", protocol)) {
          if (!"PRO".Equals(v) && !"ENT".Equals(v) && !"SRRF".Equals(v) && !"1SRV".Equals(v)) {
            throw ruo240C.qa.f("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[]{"CData Provider for SQL Server 2024"});
          }
        } else
          throw ruo240C.qa.f("LicenseException", "These are internal classes not to be used directly.", new object[0]);
      }
    }
    public Hashtable GetLastResult() {
      Hashtable val = k(); return val;
    }
    public void TestConnection() {
      S();
    }
    public void Cancel() {
      D(); 
    }
    public void SetConnectionProperty(string name, object value) {
      // The value is always stored in vj. It is also pushed, as a string, to an existing inner
      // connection, but only for names that start with "_modify_".
      vj.O(UK.Ea(name), value);
      if (t != null && name.StartsWith("_modify_")) {
        t.PZ(UK.Ea(name), ""+value);
      }
    }
    public override DataTable GetSchema() {
      DataTable val = GetSchema(xi.W); return val;
    }
    public override DataTable GetSchema(string collection) {
      DataTable val = GetSchema(collection, null); return val;
    }
    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        return F(collection, restrictions);
      }
      catch (System.Data.Common.DbException) { throw; }
      catch (Exception e) { throw G.E(e); }
    }
    public string Config(string config) {
      // Looks up a setting by name through w; c() reads SqlBrokerDaemonProtocol this way.
      KaH KH_config  = new KaH(config); 
      string val = w(KH_config); return val;
    }
    public static void ClearPool(SQLConnection connection) {
      // A null connection is ignored, and the pool to clear is chosen by the connection's raw
      // string in c.
      if(connection != null)
        ruo240C.Cs.G().lu(((vO)connection).c);
    }
    public static void ClearAllPools() {
      ruo240C.Cs.G().lQ();
    }
    private void InitializeProperties() {
      SQLConnectionStringBuilder sqlConn = (SQLConnectionStringBuilder)ConnString;
      // UserInputProperties is captured only on the first call.
      if (vn == null)
        vn = sqlConn.UserInputProperties;
      sqlConn.PropertyManagerInternal.l(vj);
      // Undocumented properties are copied after the regular ones, so they are applied last.
      foreach (var item in sqlConn.UndocumentedProperties) {
        vj.O(UK.EL(item.Key), item.Value);
      }
    }
    public object Clone() {
      // The clone gets the current string and key. A non-null key is validated again in the
      // constructor, which can throw.
      return new SQLConnection(ConnectionString, rtk);
    }
    public List<GKE> GetWarnings() {
      // Callers receive null, not an empty list.
      List<GKE> warnings = null;
      return warnings;
    }
    public void ClearWarnings() {
    }
    public SQLConnection() : this("") {}
    public SQLConnection(SQLConnectionStringBuilder settings) : this(settings.ConnectionString, null) {}
    public SQLConnection(SQLConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {}
    public SQLConnection(string connectionString) : this(connectionString, null) {}

    public event vO.ay Log {
      add { sn += value; }
      // When the last handler is removed, an existing inner connection gets E(null).
      remove { sn -= value; if (sn == null && t != null) t.E(null); }
    }
    public event SyncTransformEventHandler SyncTransformSchema {
      add { sr = Delegate.Combine(sr, value); }
      remove { sr = Delegate.Remove(sr, value); }
    }

    public static void SetTokenStoreFactory(object factory) {
      if (factory == null) throw new ArgumentNullException("Cannot assign null token store factory on connection");
      Cm.x(new ruo240C.vUR(factory));
    }

    public static void SetOAuthTokenRefresh(object refresher) {
      if (refresher == null) throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
      Cm.p(new ruo240C.vUv(refresher));
    }

    internal SQLConnectionStringBuilder connString = null;
    private bool rtk_pass = false;
    private string rtk = null;
    /// <summary>
    /// The value -1 means no validation has set a count yet, and c() treats any value up to 0 as
    /// needing the protocol check.
    /// </summary>
    private int daysLeft = -1;

    /// <summary>
    /// A supplied key is validated at once, and any exception escapes the constructor. With a null
    /// key the check waits for c().
    /// </summary>
    public SQLConnection(string connectionString, string rtk) {
      base.c = connectionString;
      bool isWeb = false;
      if (rtk != null) {
        this.rtk = rtk;
        ruo240C.t.Q(15, typeof(SQLConnection), rtk, isWeb, ref daysLeft);
        rtk_pass = true;
      }
    }
    protected override System.Data.Common.DbTransaction BeginDbTransaction( IsolationLevel isolationLevel ) {
      DbTransaction val = BeginTransaction(isolationLevel); return val;
    }
    protected override System.Data.Common.DbCommand CreateDbCommand() {
      DbCommand val = new SQLCommand(string.Empty, this); return val;
    }

    private SQLTransaction _transaction = null;
    private License license = null;
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Reloads properties and always replaces t with a new inner connection built on U.p, then
    /// hands it vj.
    /// </summary>
    internal override void Initialize() {
      InitializeProperties();
      t = new ruo240C.Cx(U.p);
      t.U(vj);
    }

  }
}
