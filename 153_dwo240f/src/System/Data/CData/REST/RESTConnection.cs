/*
 * Implements the ADO.NET connection for the REST provider on top of the inherited dwo240f.gk base,
 * keeping the connection string in mk and building the object held in g lazily through Initialize.
 * State is derived only from g, and Open, Close, BeginTransaction and GetSchema all pass
 * exceptions other than ArgumentException and DbException to O.b and throw what it returns.
 * Runtime license keys reach rtk from the constructor, the RuntimeLicense setter, the connection
 * string's RTK, or g. checkLicense then validates the key once per instance, tracked by rtk_pass
 * and daysLeft. Close disposes any pending transaction before the base close runs.
 */
using System.Data.Common;

using System.Collections;
using System;
using System.Data;
using System.Collections.Generic;
using System.Transactions;
using System.Data.CData.REST;
using System.Security.Permissions;
using System.ComponentModel;
using System.Drawing.Design;

namespace System.Data.CData.REST
{
    [
Designer("System.Data.CData.REST.RESTConnectionDesigner, System.Data.CData.REST.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076"),
ToolboxItem("System.Data.CData.REST.RESTConnectionToolboxItem, System.Data.CData.REST.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076"),
LicenseProvider(typeof(RESTConnectionExtraValues)),
]
    public class RESTConnection : dwo240f.gk, ICloneable
    {
        /// <summary>
        /// Runtime license key. Null or empty means none has been supplied yet, and the
        /// RuntimeLicense getter fills it lazily.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Most recent transaction returned by BeginTransaction. Close disposes it and resets it to
        /// null.
        /// </summary>
        private RESTTransaction _transaction;

        private System.ComponentModel.License lob;
        private static readonly object licenseManagerLock;

        [DefaultValue("CData ODBC Driver for REST 2024 - www.cdata.example")]
        [Editor(typeof(AboutRESTConnectionTypeEditor), typeof(UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        public string About
        {
            // Always returns the fixed build string. The setter discards its value, so editing
            // About in a designer never changes it.
            get { string retval = "CData ADO.NET Provider for REST 2024 [Build 9175]"; return retval; }
            set {;}
        }

        static RESTConnection() {
            licenseManagerLock = new object();
            dwo240f.EE.n("en");
        }

        public RESTConnection()
            : this("") {
        }

        public RESTConnection(ZenraRa.RESTConnectionStringBuilder settings)
            : this(settings.ConnectionString, null) {
        }

        public RESTConnection(ZenraRa.RESTConnectionStringBuilder settings, string rtk)
            : this(settings.ConnectionString, rtk) {
        }

        public RESTConnection(string connectionString) : this(connectionString, null) {
        }

        /// <summary>
        /// Builder cache filled by ConnString and reassigned by InitializeProperties.
        /// </summary>
        internal EvdeFen.REST.ZenraRa.RESTConnectionStringBuilder connString = null;
        /// <summary>
        /// Becomes true after a successful T.a call, so later checkLicense calls skip key lookup
        /// and validation.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Starts at -1. T.a and A.f update it by reference, and checkLicense applies the protocol
        /// and edition checks only while it is zero or negative.
        /// </summary>
        private int daysLeft = -1;

        public RESTConnection(string connectionString, string rtk)
        {
      mk = connectionString;
            bool failed = false;

            // A key is validated only when one is supplied. If T.a throws, construction fails and
            // rtk_pass stays false. With a null key, checkLicense resolves one later.
            bool hasRtk = rtk != null;
            if (hasRtk)
            {
                this.rtk = rtk;
                dwo240f.T.a(12, typeof(RESTConnection), rtk, failed, ref daysLeft);
                rtk_pass = true;
            }
        }

        public event dwo240f.gk.G Log
        {
            add
            {
                s += value;
            }

            remove
            {
                s -= value;
                // When the last Log handler is removed and g exists, g.e is called with null.
                // Removing a handler before g exists only updates s.
                bool detach = (s == null && g != null);
                if (detach) g.e(null);
            }
        }

        public event SyncTransformEventHandler SyncTransformSchema
        {
            // Handlers are combined into the inherited lt field. Delegate.Remove leaves lt
            // unchanged when the handler was never added.
            add { lt = (SyncTransformEventHandler)Delegate.Combine(lt, value); }
            remove { lt = (SyncTransformEventHandler)Delegate.Remove(lt, value); }
        }

        [Category("REST")]
        [Browsable(false)]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            get {
                string retval;
                // A non-empty stored key is returned as is. Otherwise T.s is asked for one, any
                // exception is ignored, and the result is cached in rtk. A null result comes back
                // as an empty string, and the next read retries the lookup.
                if (rtk != null && rtk.Length > 0) {
                    retval = this.rtk;
                }
                else
                {
                    try
                    {
                        int code = 0;
                        rtk = dwo240f.T.s(12, typeof(RESTConnection), ref code);
                    }
                    catch (Exception)
                    {
                    }
                    retval = rtk == null ? "" : rtk;
                }
                return retval;
            }
            set {
                // A null or empty value leaves rtk unchanged. The value "-" is first stored
                // because it is non-empty, then cleared to null by the next check.
                if (value != null && value.Length > 0)
                    this.rtk = value;
                if ("-".Equals(value))
                    this.rtk = null;
            }
        }

        public bool CheckRuntimeLicense
        {
            get
            {
                // True only when T.K returns 0 for product 12 and the current rtk, which may be
                // null.
                int d_check = dwo240f.T.K(12, rtk);
                bool retval;
                if (d_check == 0)
                {
                    retval = true;
                }
                else
                {
                    retval = false;
                }
                return retval;
            }
        }

        internal override System.Data.Common.DbConnectionStringBuilder ConnString
        {
            get
            {
                // On the first call, a pooled entry for mk that carries a builder in bjw is
                // reused. Otherwise a builder is parsed from mk.
                if (connString == null) {
                    dwo240f.Xf pooled = dwo240f.IJ.p().S(mk);
                    if (pooled != null && pooled.bjw != null) {
                        connString = (Data.CData.REST.ZenraRa.RESTConnectionStringBuilder)pooled.bjw;
                        return connString;
                    }

                    connString = new ZenraRa.RESTConnectionStringBuilder(mk);
                    return connString;
                }
                // Once connString is set, every later call builds a new builder from mk and
                // replaces the cached one, so the pooled builder is used only on the first call.
                connString = new ZenraRa.RESTConnectionStringBuilder(mk);
                return connString;
            }
        }

        public override string ConnectionString {
            get {
        // The string comes from the builder parsed from mk, not from mk itself.
        ZenraRa.RESTConnectionStringBuilder retval = (ZenraRa.RESTConnectionStringBuilder)this.ConnString;
                return retval.ConnectionString;
            }
            // Close runs before mk changes, so an open session never continues under a different
            // connection string.
            set { Close(); mk = value; }
        }

        internal override dwo240f.fk DataConnection {
            get {
                // The first access runs Initialize, which replaces connString and creates g even
                // if Open was never called.
                if (g == null) Initialize();
                return g;
            }
        }

        public override int ConnectionTimeout {
            get { return this.DataConnection.BN(); }
        }

        public override string Database {
            get { return this.DataConnection.WD() ; }
        }

        public override string DataSource {
            get {
                return dwo240f.gg.D;
            }
        }

        protected override DbProviderFactory DbProviderFactory {
            get {
                return this.ProviderFactory;
            }
        }

        public RESTProviderFactory ProviderFactory {
            get { return RESTProviderFactory.Instance; }
        }

        public override string ServerVersion { get { return "24.0.9175.0"; } }

        public override ConnectionState State {
            // Closed whenever g is null, for example before Initialize or DataConnection has run.
            get { return g != null && g.U() ? ConnectionState.Open : ConnectionState.Closed; }
        }

        protected override System.Data.Common.DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            System.Data.Common.DbTransaction scope = BeginTransaction(isolationLevel);
            return scope;
        }

        public static void RegisterFunction(dwo240f.gLX function) {
            dwo240f.gMP.a(function);
        }

        public RESTTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            RESTTransaction retval;
            try
            {
                // Opens the connection if needed, because the following g.JW call requires g to
                // exist.
                bool notOpen = State != ConnectionState.Open;if (notOpen){
                    Open();
                }

                // If g reports transaction support, the isolation level is passed to g as its
                // integer enum value and g.H is called. The returned transaction then records the
                // requested level.
                bool supported = g.JW(dwo240f.DDP.SupportsTransactions, false);if(supported){
                   
                    g.d((int)isolationLevel);
                    g.H();
                    _transaction = new RESTTransaction(this, isolationLevel);
                   
                }else{
                    // Without support, no call is made on g, and the transaction reports
                    // ReadCommitted whatever level was requested.
                    _transaction = new RESTTransaction(this); 

                }
            }
            catch (Exception e) { throw dwo240f.O.b(e); }
            retval = _transaction;
            return retval;
        }

        public override void EnlistTransaction(Transaction transaction) {}

        public override void ChangeDatabase(string databaseName) {}

        public override void Close() {
            try {
                // Disposing a still-open transaction rolls it back through RESTTransaction.Dispose
                // before the base close runs.
                if (_transaction != null) {
                    _transaction.Dispose();
                    _transaction = null;
                }
                ConnectionState lastState = State;
                base.Close();
                // StateChange is raised only if State actually changed, so closing an already
                // closed connection raises nothing.
                if (lastState != State) OnStateChange(new StateChangeEventArgs(lastState, State));
            } catch (Exception e) { throw dwo240f.O.b(e); }
        }

        protected override System.Data.Common.DbCommand CreateDbCommand()
        {
            System.Data.Common.DbCommand retval = new RESTCommand("", this);
            return retval;
        }

        public RESTCommand CreateCommand()
        {
            RESTCommand retval = new RESTCommand("", this);
            return retval;
        }

        public override void Open() {
  // Opening an open connection returns at once without raising StateChange.
  bool alreadyOpen = State == ConnectionState.Open ;if(alreadyOpen){return;}
            try {
                dwo240f.Xf pooled = dwo240f.IJ.p().S(mk);
                // Properties are copied into ml only when the pool has no entry for mk.
                if (pooled == null) {
                    InitializeProperties();
                }
                ConnectionState lastState = State;
                base.Open();
                if (lastState != State) OnStateChange(new StateChangeEventArgs(lastState, State));

            } catch (ArgumentException) {
                throw;
            } catch (System.Data.Common.DbException) {
                throw;
            } catch (Exception e) {
                throw dwo240f.O.b(e);
            }
        }

        internal override void Initialize() {
            InitializeProperties();
            // InitializeProperties must run first, so that ml is filled before it is handed to the
            // new g.
            g = new dwo240f.fh(dwo240f.gg.eh);
            g.d(ml);
        }
        internal void checkLicense()
        {
            bool failed1;
            string strLogValue;
            
            // Needs connString and g to be set, as they are after Initialize. Both are
            // dereferenced when rtk_pass is false.
            bool flag = rtk_pass;
            if (!flag)
            {
                // The connection string's RTK is copied only when it is non-empty and no key is
                // stored yet. A key from the constructor or setter takes precedence.
                flag = string.IsNullOrEmpty(connString.RTK) || !string.IsNullOrEmpty(rtk);
                if (!flag)
                {
                    this.rtk = connString.RTK;
                }
                flag = !string.IsNullOrEmpty(rtk);
                if (!flag)
                {
                    // If neither the stored key nor RTK is available, g's "rtk" value is used.
                    this.rtk = g.Wu("rtk");
                }

                failed1 = false;
                flag = rtk_pass;  if (!flag){
                    try
                    {
                        // Success marks the instance as validated, so later calls go straight to
                        // the daysLeft check.
                        dwo240f.T.a(12, typeof(RESTConnection), rtk, failed1, ref daysLeft);
                        rtk_pass = true;
                    }
                    catch (Exception e1)
                    {
                        // On failure, the message is written through AL.y to the "logfile" value
                        // when LA.Gh returns false for it. Logging errors are ignored, and the
                        // original exception is rethrown.
                        strLogValue = g.Wu("logfile");
                        flag = dwo240f.LA.Gh(strLogValue);
                        if (!flag)
                        {
                            try
                            {
                                dwo240f.AL.y(strLogValue).a(0, "Error validating license: " + e1.Message);
                            }
                            catch (Exception) { }
                        }
                        throw;
                    }
                }
            }
            // A positive daysLeft ends the check. Otherwise the edition rules below decide.
            flag = daysLeft > 0;
            if (!flag)
            {
                string strLogValue1 = Config("SqlBrokerDaemonProtocol");
                string strSvrID = "";

                flag = dwo240f.LA.Gh(strLogValue1);
                if (!flag)
                {
                    string userInfo = "";
                    int eval = 0;
                    // A.f fills userInfo and may update daysLeft, and A.q maps userInfo to the
                    // edition code. When LA.Gh returns true for the protocol, strSvrID stays
                    // empty.
                    dwo240f.A.f(out userInfo, out eval, ref daysLeft);
                    strSvrID = dwo240f.A.q(userInfo);
                }

                // When LA.NL matches "TDS", only ENT, SRRF or 1SRV pass. For example, PRO throws
                // here.
                flag = !dwo240f.LA.NL("TDS", strLogValue1); if (!flag){
                    flag = !"ENT".Equals(strSvrID) && !"SRRF".Equals(strSvrID) && !"1SRV".Equals(strSvrID); if (flag){
                       throw dwo240f.hN.w("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for REST 2024" });
                    }
                }else{
                    // When LA.NL matches "MySQL", PRO also passes. A protocol that matches neither
                    // throws below, even when strSvrID is set.
                    flag = !dwo240f.LA.NL("MySQL", strLogValue1);if(!flag){
                        flag = !"PRO".Equals(strSvrID) && !"ENT".Equals(strSvrID) && !"SRRF".Equals(strSvrID) && !"1SRV".Equals(strSvrID);if(flag){
                            throw dwo240f.hN.w("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] { "CData Provider for REST 2024" });
                        }
                     }else{
                         throw dwo240f.hN.w("LicenseException", "These are internal classes not to be used directly.", new object[] { });
                     }
                }
            }
        }
        public Hashtable GetLastResult() { return X(); }

        public void TestConnection() { q(); }

        public void Cancel() { u(); }

        public void SetConnectionProperty(string name, object value) {
            // The value is stored in ml under the name as converted by LA.jo, so it also applies
            // to a g created later.
            ml.j(dwo240f.LA.jo(name), value);
            // A live g is updated as well, but only for names starting with "_modify_". A null
            // value is sent as an empty string. Because & does not short-circuit, StartsWith runs
            // even when g is null.
            if (g != null & name.StartsWith("_modify_")) {
                g.Js(dwo240f.LA.jo(name), value + "");
            }
        }

        public override DataTable GetSchema()
        {
            // Uses the TI.A collection name as the default collection.
            DataTable retval = GetSchema(dwo240f.TI.A);
            return retval;
        }

        public override DataTable GetSchema(string collection) {
            DataTable retval = GetSchema(collection, null);
            return retval;
        }

        public override DataTable GetSchema(string collection, string[] restrictions) {
            try {
                return Q(collection, restrictions);
            } catch (System.Data.Common.DbException) {
                throw;
            } catch (Exception e) {
                throw dwo240f.O.b(e);
            }
        }

        public string Config(string config) {
            dwo240f.JqZ request = new dwo240f.JqZ(config);
            string retval = r(request);
            return retval;
        }

        public static void ClearPool(RESTConnection connection) {
            // A null connection is ignored. The pool entry is keyed by the connection's mk.
            if (connection != null) dwo240f.IJ.p().OY(connection.mk);
        }

        public static void ClearAllPools() {
            dwo240f.IJ.p().As();
        }

        public object Clone() {
            // The clone gets the builder's rendering of the connection string and the same key.
            // Event handlers and open state are not carried over.
            object retval = new RESTConnection(ConnectionString, rtk);
            return retval;
        }

        public List<dwo240f.DJT> GetWarnings() {
            List<dwo240f.DJT> retval;
            // Returns null rather than an empty list, so callers must check for null.
            retval = null;

            return retval;
        }

        public void ClearWarnings() {}

        public static void SetTokenStoreFactory(object factory)
        {
            // The message string goes to ArgumentNullException's parameter-name argument.
            if (factory == null) throw new ArgumentNullException("Cannot assign null token store factory on connection");
            dwo240f.fk.j(new dwo240f.gLE(factory));
        }

        public static void SetOAuthTokenRefresh(object refresher)
        {
            if (refresher == null) throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
            dwo240f.fk.G(new dwo240f.gLO(refresher));
        }

        private void InitializeProperties() {
            connString = (ZenraRa.RESTConnectionStringBuilder)this.ConnString;
            // mp is taken from the first builder's UserInputProperties and kept on later calls.
            if (mp == null) {
                mp = connString.UserInputProperties;
            }
            connString.PropertyManagerInternal.O(ml);
            // Undocumented properties are written into ml after PropertyManagerInternal.O has run,
            // with their keys converted by LA.jB.
            foreach (KeyValuePair<string, string> kvp in connString.UndocumentedProperties) {
                ml.j(dwo240f.LA.jB(kvp.Key), kvp.Value);
            }
        }
    }
}
