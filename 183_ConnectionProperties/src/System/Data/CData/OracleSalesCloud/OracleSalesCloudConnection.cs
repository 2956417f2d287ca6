using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Data.CData.OracleSalesCloud;
using System.Linq;
using System.Runtime.InteropServices;
using System.Transactions;
using System.Drawing.Design;

using ZenraRa;

using ConnectionProperties;


namespace System.Data.CData.OracleSalesCloud {
  /// <summary>
  /// The OracleSalesCloudConnection class represents an open connection to an OracleSalesCloud Data Source within a Designer or at runtime.
  /// Requires the CData.OracleSalesCloud.Designer reference. 
  /// </summary>
  [ToolboxItem("System.Data.CData.OracleSalesCloud.OracleSalesCloudConnectionToolboxItem, System.Data.CData.OracleSalesCloud.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [LicenseProvider(typeof(OracleSalesCloudConnectionExtraValues))]
  [Designer("System.Data.CData.OracleSalesCloud.OracleSalesCloudConnectionDesigner, System.Data.CData.OracleSalesCloud.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class OracleSalesCloudConnection: ProviderConnection, IDbConnection, ICloneable {
    #region class fields
    internal OracleSalesCloudConnectionStringBuilder connString = null;
    private bool rtk_pass = false;
    private int daysLeft = -1;
    private License lob;
    private string rtk;
    private OracleSalesCloudTransaction _transaction;
    private static readonly object licenseManagerLock = new Object();
    
    #endregion
    
    #region class properties

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutOracleSalesCloudConnectionTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("CData ODBC Driver for Oracle Sales 2024 - www.vendor.example")]
    public string About { 
      get {
        return "CData ADO.NET Provider for Oracle Sales 2024 [Build 9175]";
      }
      set { }
    }
    #endregion

    #region class constructors

    /// <summary>
    /// Static constructor that sets the default locale.
    /// </summary>
    static OracleSalesCloudConnection() {
      LocaleSettings.c("en");
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public OracleSalesCloudConnection(): this("") {
    }

    /// <summary>
    /// Constructor that takes ZenraRa.OracleSalesCloudConnectionStringBuilder.
    /// </summary>
    public OracleSalesCloudConnection(OracleSalesCloudConnectionStringBuilder settings) : this(settings.ConnectionString) {
    }

    /// <summary>
    /// Alternative constructor used to set the ConnectionString and licensing information.
    /// </summary>
    public OracleSalesCloudConnection(OracleSalesCloudConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString,rtk) {
      
    }
    
    /// <summary/>
    public OracleSalesCloudConnection(string connectionString) : this(connectionString,null) {} 
    

    /// <summary>
    /// Advanced constructor used to set the ConnectionString and licensing information.
    /// </summary>
    public OracleSalesCloudConnection(string connectionString, string rtk) {
      
      aac = connectionString;
      
      {
        // Validation runs eagerly only when a key is given. With a null key, rtk_pass stays false
        // and the check is deferred to ValidateLicense.
        bool usl = false;
        if (rtk != null) {
        
          this.rtk = rtk;
          // If this call throws, the exception escapes the constructor and rtk_pass is never set.
          LicenseValidator.G(13, typeof(OracleSalesCloudConnection), rtk, usl, ref daysLeft);
          rtk_pass=true;
        }
      }
    }
    #endregion
    
    #region events

    /// <summary>
    /// Delegate type for event handlers for the <see cref="Log">OracleSalesCloudConnection.Log</see> event.
    /// </summary>
    public event LogEventHandler Log {
      add { zx += value; }
      remove {
        zx -= value;
        if(zx == null && X != null)
          ((SchemaConnection)X).x(null);
      }
    }
    
    /// <summary>
    /// Event handler for transforming the channel schema when SyncTransformSchemafalse is used.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add { j = Delegate.Combine(j, value); }
      remove { j = Delegate.Remove(j, value); }
    }
    
    #endregion

    /// <summary>
    /// Empty by default.
    /// Enter license key here.
    /// (Derived automatically from the development license.)
    /// </summary>
    [DefaultValue("")]
    [Category("OracleSalesCloud")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A non-empty stored key is returned as is. Otherwise one is derived once and cached in
        // rtk, so later reads skip LicenseValidator.Y.
        if(rtk!=null && rtk.Length>0) return rtk;
        try {
          int lob=0;
          rtk = LicenseValidator.Y(13,typeof(OracleSalesCloudConnection),ref lob);
        }
        catch(Exception e) {}
        // A failed or null derivation yields "", never null, matching the DefaultValue of "".
        if(rtk==null) return "";
        return rtk;
      }
      set { 
        // Null or empty values leave the current key unchanged. The single value "-" is the only
        // way to clear it back to null.
        if (value!= null && value.Length > 0) {
          rtk=value;
        }
        if("-".Equals(value)) {
          rtk = null;
        }
      }
    }

    /// <summary>
    /// Check Runtime License Key
    /// </summary>
    public bool CheckRuntimeLicense{
      get{
        {
          // LicenseValidator.c returning 0 is treated as success; any other result means the key
          // did not pass.
          if(0==LicenseValidator.c(13,rtk)) 
            return true;
          else
            return false;
        }
      }
    }

    #region method overrides

    #region IDBConnection properties

    #endregion

    #region OracleSalesCloudConnection properties

    /** 
      \cond AUTOGENERATED 
    */
    internal override DbConnectionStringBuilder ConnString { get {
      // A pooled entry for the same connection string wins, so its builder instance is shared with
      // the pool. Otherwise a fresh builder is parsed from aac.
      if (connString == null) {
        ConnectionResult jcc = ConnectionPoolRegistry.F().M(aac);
        if (jcc!= null && jcc.B != null) {
          connString = (OracleSalesCloudConnectionStringBuilder)jcc.B;
          return connString;
        }
        connString = new OracleSalesCloudConnectionStringBuilder(aac);
        return connString;
      }
      // When connString is already set, a new builder is still parsed from aac on every read. This
      // keeps the result in step with ConnectionString changes, but any edits made to the previous
      // builder instance are lost.
      connString = new OracleSalesCloudConnectionStringBuilder(aac);      
      return connString;
    }}
    
    /// <summary>
    /// The ConnectionString used to connect.
    /// </summary>
    public override string ConnectionString { get { return ((OracleSalesCloudConnectionStringBuilder)ConnString).ConnectionString; }
      set {
        // Changing the connection string closes the current connection first. The old session is
        // then never used with the new settings.
        Close(); 
        aac = value;
      } 
    }

    /// <summary>
    /// The session is created lazily. Reading ConnectionTimeout or Database on a new connection
    /// therefore runs Initialize as a side effect.
    /// </summary>
    internal override SchemaConnection DataConnection { get {
      if(X==null)
        Initialize();
      return X;
    }}
    
    /// <summary>
    /// Indicates the time to wait while trying to establish a connection before terminating the attempt and generating an error.
    /// </summary>
    public override int ConnectionTimeout { get { return DataConnection.Rv(); } }
    
    /// <summary>
    /// Indicates the name of the current database or the file to open when the connection is opened.
    /// </summary>
    public override string Database { get { return DataConnection.Wz(); } }
    
    /// <summary>
    /// The name of the database to connect to.
    /// </summary>
    public override string DataSource { get { 
      return DefaultSettings.za;
    }}
    
    /// <summary>
    /// The provider factory that was used to create this connection.
    /// </summary>
    protected override DbProviderFactory DbProviderFactory { get { return ProviderFactory; } }
    
    /// <summary>
    /// The provider factory that was used to create this connection.
    /// </summary>
    public OracleSalesCloudProviderFactory ProviderFactory { get { return OracleSalesCloudProviderFactory.Instance; } }
    
    /// <summary>
    /// The version of the OracleSalesCloud Data Source.
    /// </summary>
    public override string ServerVersion { get { return "24.0.9175.0"; } } 
    
    /// <summary>
    /// The current state of the connection.
    /// </summary>
    public override ConnectionState State { get { return X != null && X.U() ? ConnectionState.Open : ConnectionState.Closed; } }
    #endregion
    
    #region method overloads

    /// <summary>
    /// Begins a transaction.
    /// </summary>
    /// <param name="isolationLevel">The isolation level of the transaction.</param>
    /// <returns>An object representing the new transaction.</returns>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    /// <summary>
    /// Static function registration method.  Call this method once per application, in order to 
    /// register a static function to be callable within an OracleSalesCloud data store query.
    /// </summary>
    /// <param name="function">A function implementation that should be registered.</param>
    public static void RegisterFunction(ExtensionFunction function) {
      FunctionRegistry.v(function);
    }
    
    /// <summary>
    /// Begins a transaction.
    /// </summary>
    /// <param name="isolationLevel">The isolation level of the transaction.</param>
    /// <returns>An object representing the new transaction.</returns>
    public OracleSalesCloudTransaction BeginTransaction(IsolationLevel isolationLevel) {
      try
      {
        // A transaction implicitly opens the connection if needed, so callers need not call Open
        // first.
        if (State != ConnectionState.Open) 
          Open();
        // When the session reports no transaction support, the returned transaction only records
        // state locally and uses the default ReadCommitted level, whatever level was requested.
        if (X.nW(ProviderOption.SupportsTransactions,false))
        { 
          // The isolation level is set before the transaction is started, so the new transaction
          // runs at that level.
          X.j((int)isolationLevel); 
          X.w(); 
          _transaction = new OracleSalesCloudTransaction(this,isolationLevel); 
        }
        else
        { 
          _transaction = new OracleSalesCloudTransaction(this);
        }
      }
      catch (Exception ex)
      {
        throw ErrorMessages.WrapException(ex);
      }

      return _transaction;
    }

    /// <summary>
    /// Enlist the connection in a distributed transaction.
    /// </summary>
    /// <param name="transaction">The transaction to enlist in.</param>
    public override void EnlistTransaction (Transaction transaction)
    {
    }

    /// <summary>
    /// Changes the current database to a different database.  Defaults to not supported.
    /// </summary>
    public override void ChangeDatabase(string databaseName) {
    }

    /// <summary>
    /// Closes the connection to the OracleSalesCloud Data Source.
    /// </summary>
    public override void Close() {
      try
      {
        // A pending transaction is disposed before the base close, which rolls it back if it is
        // still open. Commit and rollback then never run against a closed session.
        if (_transaction != null)
        {
          _transaction.Dispose();
          _transaction = null;
        }
        // The state is captured before and after the base close, so StateChange fires only when
        // the state actually changed. Closing an already closed connection raises no event.
        ConnectionState saveState = State;
        base.Close();
        if (saveState != State)
        {
          OnStateChange(new StateChangeEventArgs(saveState, State));
        }
      }
      catch (Exception ex)
      {
        throw ErrorMessages.WrapException(ex);
      }
    }

    /// <summary>
    /// Creates and returns a OracleSalesCloudCommand object associated with the connection.
    /// </summary>
    /// <returns>A OracleSalesCloudCommand object associated with the connection.</returns>
    protected override DbCommand CreateDbCommand() {
      return new OracleSalesCloudCommand("", this);
    }

    /// <summary>
    /// Creates and returns a OracleSalesCloudCommand object associated with the connection.
    /// </summary>
    /// <returns>A OracleSalesCloudCommand object associated with the connection.</returns>
    public OracleSalesCloudCommand CreateCommand() {
      return new OracleSalesCloudCommand("", this);
    }
    
    /// <summary>
    /// Opens a connection to a OracleSalesCloud Data Source with the property settings specified by the ConnectionString.
    /// </summary>
    public override void Open() {
      // Opening an open connection is a no-op and raises no StateChange event.
      if (State == ConnectionState.Open) return;
      try
      {
        // When a pooled entry exists for this connection string, the properties are assumed to be
        // already loaded and InitializeProperties is skipped.
        ConnectionResult jcc = ConnectionPoolRegistry.F().M(aac);
        if (jcc == null)
          InitializeProperties();
        ConnectionState saveState = State;
        base.Open();
        if (saveState != State)
        {
          OnStateChange(new StateChangeEventArgs(saveState, State));
        }
      }
      catch (ArgumentException)
      {
        throw;
      }
      catch (DbException)
      {
        throw;
      }
      catch (Exception e)
      {
        throw ErrorMessages.WrapException(e);
      }
    }

    internal override void Initialize() {
      InitializeProperties(); 
      // InitializeProperties must run first, so the new session receives fully populated
      // properties from aae.
      X = new DataSessionImpl(DefaultSettings.I);
      X.x(aae);
    }
    
    /** \endcond **/

    #endregion

    #endregion

    #region non-Data IConnection methods

    internal void ValidateLicense() {
      
      // The first successful validation sets rtk_pass. Later calls then skip key lookup and
      // validation, but still run the daysLeft check below.
      if(!rtk_pass){
        // A key passed to the constructor or set through RuntimeLicense takes precedence over one
        // in the connection string. The connection string only fills rtk when rtk is still empty.
        if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        // If neither source supplied a key, the "rtk" value is read from the session. This
        // requires X to be initialised before ValidateLicense is called.
        if(string.IsNullOrEmpty(rtk)){
          rtk = X.ll("rtk");
        }

        {
          bool usl = false;
          if(!rtk_pass) {
            // On failure, the error is written to the configured log file if there is one, and the
            // original exception is rethrown. rtk_pass stays false, so the next call validates
            // again.
            try {
            
            LicenseValidator.G(13, typeof(OracleSalesCloudConnection), rtk, usl, ref daysLeft);
            }
            catch(Exception ex) {
              string logfilepath = X.ll("logfile");
              if(!PropertyNameValidator.aE(logfilepath))
              {
                // A failure to write the log must not hide the license exception. Logging errors
                // are swallowed so that the throw below still reports the original cause.
                try {
                  LogFactory.L(logfilepath).s(0,"Error validating license: " + ex.Message);
                }
                catch {}
              }
              throw;
            }
          rtk_pass=true;
          }
        }


      }

      
    {
      // A non-positive daysLeft sends the call through the server-license check below. Each branch
      // either returns or throws, so reaching this block with daysLeft <= 0 always ends in a
      // return or an exception.
      if (daysLeft <= 0){
        string protocol = Config("SqlBrokerDaemonProtocol");
        var prod = "";
	      // ServerLicenseInfo.n may update daysLeft through its ref argument. The product code is
	      // only looked up when a protocol is configured; otherwise prod stays empty.
	      if(!PropertyNameValidator.aE(protocol)) {
          string key = ""; 
          int y1 = 0; 
          ServerLicenseInfo.n(out key,out y1, ref daysLeft);
          prod = ServerLicenseInfo.D(key);
        }
        // For the TDS protocol, only the "ENT", "SRRF" and "1SRV" product codes are accepted. Any
        // other code, including the empty string left when no protocol is configured, throws a
        // LicenseException.
        if(PropertyNameValidator.KR("TDS",protocol)) {
          if("ENT".Equals(prod) || "SRRF".Equals(prod) || "1SRV".Equals(prod)) return;
          throw MessageFormatter.M("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Oracle Sales 2024");
        }
      
        // The MySQL protocol accepts the same codes as TDS and also "PRO".
        if(PropertyNameValidator.KR("MySQL",protocol)) {
          if("PRO".Equals(prod) || "ENT".Equals(prod) || "SRRF".Equals(prod) || "1SRV".Equals(prod)) return;
          throw MessageFormatter.M("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Oracle Sales 2024");
        }
        
        // Any other protocol value, including none at all, reaches this throw. A non-positive
        // daysLeft therefore only passes for one of the two named protocols.
        throw MessageFormatter.M("LicenseException", "These are internal classes not to be used directly.");
      }

    }
    }

    /// <summary>
    /// Aggregates all of the results from executed statements in a map.
    /// </summary>
    /// <returns>A hashtable of string[] with all results.</returns>
    public Hashtable GetLastResult() {
      return M();
    }

    /// <summary>
    /// Tests the current settings to see if a valid connection can be established.
    /// </summary>
    public void TestConnection() {
      J();
    }

    /// <summary>
    /// Cancels any executing commands.
    /// </summary>
    public void Cancel() {
      V();
    }

    /// <summary>
    /// Set a public value used by the protocols.
    /// </summary>
    public void SetConnectionProperty(string name, object value) {
      aae.j(PropertyNameValidator.af(name), value);

      // Names starting with "_modify_" are also pushed to a live session as strings. All other
      // properties only take effect on the next session, because they are stored in aae alone.
      if (X != null && name.StartsWith("_modify_"))
      {
		    X.fz(PropertyNameValidator.af(name), value + "");
      }

    }

    /// <summary>
    /// Returns a DataTable that contains the schema information for the requested collection.
    /// </summary>
    /// <returns>A DataTable containing schema information.</returns>
    public override DataTable GetSchema() {
      return GetSchema(SchemaCollectionNames.D);
    }

    /// <summary>
    /// Returns a DataTable that contains the schema information for the requested collection.
    /// </summary>
    /// <param name="collection">The name of the collection.</param>
    /// <returns>A DataTable containing the schema information for the requested collection.</returns>
    public override DataTable GetSchema(string collection) {
      return GetSchema(collection,null);
    }

    /// <summary>
    /// Returns a DataTable that contains the schema information for the requested collection.
    /// </summary>
    /// <param name="collection">The name of the collection.</param>
    /// <param name="restrictions">The name of the restrictions.</param>
    /// <returns>A DataTable containing the schema information for the requested collection.</returns>
    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        return U(collection, restrictions);
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        throw ErrorMessages.WrapException(e);
      }
    }

    /// <summary>
    /// Configures a feature of the driver.
    /// </summary>
    /// <param name="config">A SQL statement detailing which config setting to get or set.</param>
    /// <returns>If the config is a getter, returns the value of that setting, otherwise an empty string.</returns>
    public string Config(string config)
    {
      ConnectionOption args = new ConnectionOption(config);
      return U(args);
    }

    /// <summary>
    /// Clears any existing connection pools.
    /// </summary>
    /// <param name="connection">The connection whose pool should be cleared.</param>
    public static void ClearPool(OracleSalesCloudConnection connection) {
      // A null connection is ignored rather than rejected.
      if (connection != null)
        ConnectionPoolRegistry.F().pS(connection.aac);
    }
    
    /// <summary>
    /// Clears all existing connection pools.
    /// </summary>
    public static void ClearAllPools() {
      ConnectionPoolRegistry.F().pB();
    }
    
    /// <summary>
    /// Clones this connection object and its options.
    /// </summary>
    /// <returns>A clone.</returns>
    public object Clone() {
      // The clone shares only the connection string and key, not the open session or any
      // transaction. Passing rtk re-runs license validation in the constructor when rtk is
      // non-null.
      return new OracleSalesCloudConnection(ConnectionString, rtk);
    }

    /// <summary>
    /// Gets an collection of errors and warnings for the last operation performed.  Defaults to not supported.
    /// </summary>
    /// <returns>A list of errors and warnings.</returns>
    public List<ConnectionWarning> GetWarnings()
    {
      return null;
    }

    /// <summary>
    /// Clears the list of errors and warnings for the last operation performed.  Defaults to not supported.
    /// </summary>
    public void ClearWarnings()
    {
    }
    #endregion

    /** 
      \cond AUTOGENERATED 
    */
    /// <summary>
    /// Sets a token cache factory that is capable of generating an IKvStore per connection.
    /// </summary>
    /// <param name="factory">A handle to an object that supports the IKvStoreFactory interface; null is rejected.</param>
    public static void SetTokenStoreFactory(object factory) {
      // The factory is registered globally on SchemaConnection and affects every connection
      // created afterwards. Null throws ArgumentNullException.
      if(factory!=null) {
        SchemaConnection.R(new TokenStoreFactoryAdapter(factory));
      } else {
        throw new ArgumentNullException("Cannot assign null token store factory on connection");
      }
    }
    
    /// <summary>
    /// Sets an OAuth refresher that provides access tokens for new connections.
    /// </summary>
    /// <param name="refresher">A handle to an object that supports the IOAuthTokenRefresher interface; null is rejected.</param>
    public static void SetOAuthTokenRefresh(object refresher) {
      // The refresher is registered globally, like the token store factory. Null throws
      // ArgumentNullException.
      if(refresher!=null) {
        SchemaConnection.y(new OAuthRefresherAdapter(refresher));
      } else {
        throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
      }
    }
    
    private void InitializeProperties() {
      var cs = (OracleSalesCloudConnectionStringBuilder)ConnString;
      // User input properties are captured only once. Later calls keep the first set even when the
      // connection string changes.
      if(G==null) {
        G = cs.UserInputProperties;
      }
      
      cs.PropertyManagerInternal.p(aae);
      // Undocumented properties are applied after the regular ones, so on a duplicate name they
      // take precedence in aae.
      foreach (var kp in cs.UndocumentedProperties)
      {
        aae.j(PropertyNameValidator.aO(kp.Key), kp.Value);
      }
    }
    /** \endcond **/

  }
}

#region ConnectionExtraValues
namespace System.Data.CData.OracleSalesCloud {
  /// <summary>
  /// <para>ConnectionExtraValues validates licenses and customizes the design-time user experience.</para>
  /// </summary>
  sealed internal class OracleSalesCloudConnectionExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      int daysLeft = 0;
      
      ProductLicense agF = null;
      
      // A null context yields no license at all, which differs from the empty ProductLicense
      // returned at the end.
      if(null == context) { return null; }
        else if (context.UsageMode == LicenseUsageMode.Runtime) {
          string re = null;
          try {
            // At run time a saved key becomes the license and is copied to the connection's
            // RuntimeLicense. The cast assumes the instance is an OracleSalesCloudConnection.
            re = context.GetSavedLicenseKey(type,null);
          } catch(Exception ex){}
          if(re!=null) {
            // The key bytes are null-terminated before being passed to ProductLicense.
            agF = new ProductLicense(System.Text.Encoding.Default.GetBytes(re+"\0"));
            OracleSalesCloudConnection ar = (OracleSalesCloudConnection)instance;
            ar.RuntimeLicense = re;
          }
          if(agF!=null) {
            return agF;
          }
        }
        // With no saved key, or in design mode, a key is derived and saved into the context for
        // later runtime use. An empty license is still returned, so the lookup never fails here.
        if(agF==null){
          string key = null;
          try {
            key = LicenseValidator.Y(1,type,ref daysLeft);
          } catch(Exception ex){}
          if(key!=null) {
            context.SetSavedLicenseKey(type, key);
          }
        }
      
      return new ProductLicense(null);
    }
  }
}
#endregion



namespace ConnectionProperties {
  /// <summary>
  /// Base UITypeEditor for providing the user with a method of contacting CData.
  /// </summary>
  [ComVisible(false)] 
  public class AboutLinkEditor : UITypeEditor {
    /// <summary/>
    public object OpenAboutPage(int zH, ITypeDescriptorContext provider, IServiceProvider context, object value) {
      int jx = 0;
      string hn = null;
      try {
        hn = LicenseValidator.W(zH, null, ref jx, ref hn, false);
      } catch(System.Exception ex){}
      // jx is an offset from 'A'; for example, 0 gives 'A' and 2 gives 'C'. A failed lookup leaves
      // jx at 0 and hn at null.
      char code = (char)('A'+jx);
      string uri = "http://www.vendor.example/about/?prod=EON24A";
      uri = uri + "&code=" + code + "&bld=9175" + "&nodeid=" + NodeInfo.q() + "&sno=" + hn;
      System.Diagnostics.Process.Start(uri);
      return "CData ADO.NET Provider for Oracle Sales 2024 [Build 9175]";
    }
    /// <summary/>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // The modal button is offered only when an instance is being edited; otherwise the base
      // style applies.
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}

namespace System.Data.CData.OracleSalesCloud {
  /// <summary>
  /// Code for providing a link to CData from the visual designer.
  /// </summary>
  [ComVisible(false)]
  public class AboutOracleSalesCloudConnectionTypeEditor : ConnectionProperties.AboutLinkEditor {
    /// <summary>
    /// Launch the CData website.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return OpenAboutPage(0,context, provider, value);
    }
  }
}namespace ConnectionProperties {
  internal class SchemaProvider : SchemaProviderBase {
    private System.Data.CData.OracleSalesCloud.ISchemaDefinition definition;
    public ItemList2<string> ListSchemaNames() {
      if (definition==null) return new ItemList2<string>();      
      return (ItemList2<string>)definition.ListSchemas();
    }
    public string GetSchemaDefinition(string name) {
      if (definition==null) return null;
      return definition.GetSchema(name);      
    }
  }
}
#region OracleSalesCloudTransaction
namespace System.Data.CData.OracleSalesCloud {

  /// <summary>
  /// An OracleSalesCloudTransaction is a class representing a transaction taking place on a particular <see cref="OracleSalesCloudConnection" />.
  /// </summary>
  public class OracleSalesCloudTransaction : DbTransaction {

    private OracleSalesCloudConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// Initializes an object of type OracleSalesCloudTransaction.
    /// </summary>
    /// <param name="connection">The parent <see cref="OracleSalesCloudConnection" />.</param>
    public OracleSalesCloudTransaction(OracleSalesCloudConnection connection) :
      this(connection, IsolationLevel.ReadCommitted) {
    }

    /// <summary>
    /// Initializes an object of type OracleSalesCloudTransaction.
    /// </summary>
    /// <param name="connection">The parent <see cref="OracleSalesCloudConnection" />.</param>
    /// <param name="isolationLevel">The isolation level of the transaction.</param>
    public OracleSalesCloudTransaction(OracleSalesCloudConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      open = true;
      this.isolationLevel = isolationLevel;
    }

    #region Properties

    /// <summary>
    /// Specifies the IsolationLevel for this transaction.
    /// </summary>
    /// <value>The IsolationLevel for this transaction.</value>
    public override IsolationLevel IsolationLevel {
      get {
        return this.isolationLevel;
      }
    }

    #endregion

    /// <summary>
    /// Commits the database transaction.
    /// </summary>
    public override void Commit() {
      // Commit and Rollback are each allowed once. After either one, a further call throws
      // InvalidOperationException.
      if (!open)
        throw new InvalidOperationException(MessageFormatter.R("Transaction has already been committed or is not pending"));
      // A null connection still marks the transaction as finished, without contacting any session.
      if (connection!=null) connection.B();
      open = false;
    }
    
    /// <summary>
    /// Rolls back a transaction from a pending state.
    /// </summary>
    public override void Rollback() {
      if (!open)
        throw new InvalidOperationException(MessageFormatter.R("Transaction has already been committed or is not pending"));
      if (connection!=null) connection.H();
      open = false;
    }

    /// <summary>
    /// Releases the resources used by the transaction.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing){
        // Disposing an open transaction rolls it back. Disposing one that was already committed or
        // rolled back does nothing.
        if (open && null != Connection)
        {
          Rollback();
        }
      }
    }

    /// <summary>
    /// Specifies the Connection object to be used for a transaction.
    /// </summary>
    /// <value>The Connection object to be used for a transaction.</value>
    protected override DbConnection DbConnection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Specifies the OracleSalesCloudConnection object associated with the transaction.
    /// </summary>
    public OracleSalesCloudConnection Connection {
      get {
        return connection;
      }
    }

  }
}
#endregion
