using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Transactions;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using ZenraRa;


namespace System.Data.CData.GoogleBigQuery {
  /// <summary>
  /// The license provider named here is consulted by the component licensing system when a license
  /// is requested for this type. The designer and toolbox attributes load their types by name from
  /// a separate designer assembly.
  /// </summary>
  [System.ComponentModel.LicenseProvider(typeof(global::System.Data.CData.GoogleBigQuery.GoogleBigQueryConnectionExtraValues))]
  [ToolboxItem("System.Data.CData.GoogleBigQuery.GoogleBigQueryConnectionToolboxItem, System.Data.CData.GoogleBigQuery.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.GoogleBigQuery.GoogleBigQueryConnectionDesigner, System.Data.CData.GoogleBigQuery.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class GoogleBigQueryConnection : global::BigQueryConnector.DriverConnectionBase, IDbConnection, IDisposable, ICloneable
 {
#region '.Net interface'
    /// <summary>
    /// Runtime license key. It is set from the constructor argument, from RuntimeLicense, or from
    /// the connection string or settings during ValidateLicense.
    /// </summary>
    private string rtk;
    internal new GoogleBigQueryConnectionStringBuilder connString = null;
    private GoogleBigQueryTransaction _transaction;
    private System.ComponentModel.License lob;
    //-- Attributes for the UI
    static private readonly object licenseManagerLock;

    /// <summary>
    /// The editor opens the about page when this property is edited in a designer. The setter
    /// ignores any value, so the text returned is always the same.
    /// </summary>
    [System.ComponentModel.Editor(typeof(global::System.Data.CData.GoogleBigQuery.AboutGoogleBigQueryConnectionTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.DefaultValue("CData ODBC Driver for Google BigQuery 2024 - www.product-vendor.example")]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    public string About { get { return "CData ADO.NET Provider for Google BigQuery 2024 [Build 9175]"; } set {} }

    /// <summary>
    /// This runs once per process, before any instance exists. It fixes the localization language
    /// for every connection.
    /// </summary>
    static GoogleBigQueryConnection() {
      licenseManagerLock = new object();
      global::BigQueryConnector.Localization.SetLanguage("en");
    }

    /// <summary>
    /// Every constructor ends in the (connectionString, rtk) overload. The parameterless form
    /// passes an empty connection string and no key.
    /// </summary>
    public GoogleBigQueryConnection() : this("") {
    }
    public GoogleBigQueryConnection(GoogleBigQueryConnectionStringBuilder settings)
      : this(settings.ConnectionString) {
    }
    public GoogleBigQueryConnection(GoogleBigQueryConnectionStringBuilder settings,string rtk) : this(settings.ConnectionString, rtk) {
    }
    public GoogleBigQueryConnection(string connectionString) : this(connectionString, null) {
    }


    /// <summary>
    /// rtk_pass records that Validate has returned without throwing. After that, ValidateLicense
    /// skips validation for this instance.
    /// </summary>
    private Boolean rtk_pass = false;
    /// <summary>
    /// daysLeft starts at -1, so ValidateLicense runs its protocol checks unless a successful
    /// validation raised it above zero.
    /// </summary>
    private int daysLeft = -1;
    /// <summary>
    /// The connection string is only stored here. It is parsed later, when ConnString is first
    /// read.
    /// </summary>
    public GoogleBigQueryConnection(string connectionString,string rtk) {
      this.connectionStringValue = connectionString;
      Boolean isRtkRequired = false;
      // The key is validated only when one is passed in. A failed Validate throws out of the
      // constructor, and rtk_pass stays false in that case.
      if(rtk != null) {
              this.rtk = rtk;
                global::BigQueryConnector.LicenseValidator.Validate(13, typeof(GoogleBigQueryConnection), rtk, isRtkRequired, ref daysLeft);
              rtk_pass = true;
        }
    }

    /// <summary>
    /// Once the last handler is removed, the handler on an existing data connection is cleared, so
    /// it stops logging to this object.
    /// </summary>
    public event global::BigQueryConnector.DriverConnectionBase.ConnectionLogHandler Log {
      add {
        logHandler += value;
      }
      remove {
        logHandler -= value;
        if (logHandler == null && dataConnection != null) {
          dataConnection.SetLogHandler(null);
        }
      }
    }

    /// <summary>
    /// Delegate.Combine and Delegate.Remove accept null, so adding to or removing from an empty
    /// list works without a check.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add {
        syncTransformHandlers = Delegate.Combine(syncTransformHandlers, value);
      }
      remove {
        syncTransformHandlers = Delegate.Remove(syncTransformHandlers, value);
      }
    }

    [Browsable(false),
    Category("GoogleBigQuery"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Description("Runtime license key (derived automatically from the development license)."),
    DefaultValue("")]
    public string RuntimeLicense {
      // When no key is stored, a runtime key is requested and cached in rtk. Any failure is
      // swallowed and the property returns "" instead of null.
      get {
        if(rtk != null && rtk.Length > 0) {
          return rtk;
        } else {
          try {
            int validationStart = 0;
            this.rtk = global::BigQueryConnector.LicenseValidator.GetRuntimeKey(13, typeof(GoogleBigQueryConnection), ref validationStart);
          } catch (Exception e) {
          }
          return (this.rtk == null ? "" : this.rtk);
        }
      }
      // Null or empty values are ignored and leave the current key in place. The value "-" is the
      // only way to clear the key.
      set {
        if(value != null && value.Length > 0) {
          this.rtk = value;
        }
        // "-" has a nonzero length, so the branch above stores it first. This line then replaces
        // it with null.
        if("-".Equals(value)) {
          this.rtk = null;
        }
      }
    }

    /// <summary>
    /// Returns true if the component has validated the installed license (if any) and represents a valid/supported license. You may call this manually to debug your license validation issue when you are unable to connect to the component without a valid license.
    /// </summary>
    public bool CheckRuntimeLicense {
        // The property is true only when Check returns 0. Any other code gives false.
        get {
            int result = global::BigQueryConnector.LicenseValidator.Check(13, rtk);
            if (result == 0) {
                return true;
            } else {
                return false;
            }
        }
    }


    /// <summary>
    /// A named connection registered with the pool manager supplies its own builder. Otherwise a
    /// new builder is parsed from connectionStringValue.
    /// </summary>
    internal override System.Data.Common.DbConnectionStringBuilder ConnString {
      get {
        if (connString == null) {
          global::BigQueryConnector.ConnectionStringInfo ncs = global::BigQueryConnector.ConnectionPoolManager.GetInstance().getNamedConnection(connectionStringValue);
          if (ncs != null && ncs.Builder != null) {
              connString = ((GoogleBigQueryConnectionStringBuilder)ncs.Builder);
              return connString;
          }
          connString = new GoogleBigQueryConnectionStringBuilder(connectionStringValue);
          return connString;
        }
        connString = new GoogleBigQueryConnectionStringBuilder(connectionStringValue);
        return connString;
      }
    }

    /// <summary>
    /// Setting the string resets the current connection first, so the old session does not outlive
    /// its settings.
    /// </summary>
    public override string ConnectionString {
      get {
        GoogleBigQueryConnectionStringBuilder builder = (GoogleBigQueryConnectionStringBuilder)ConnString;
        return builder.ConnectionString;
      }
      set {
        ResetConnection();
        base.ConnectionString = value;
      }
    }

    /// <summary>
    /// The data connection is created on first use. Reading Database or ConnectionTimeout before
    /// Open therefore builds it from the current properties.
    /// </summary>
    internal override global::BigQueryConnector.ConnectionCore DataConnection {
      get {
        if(dataConnection == null) {
          Initialize();
        }
        return dataConnection;
      }
    }

    public override int ConnectionTimeout {
      get {
        return DataConnection.GetConnectionTimeout();
      }
    }
    public override string Database {
      get {
        return DataConnection.GetDatabase();
      }
    }
    public override string DataSource {
      get {
        return global::BigQueryConnector.ProviderSettings2.ProductDisplayName;
      }
    }
    protected override System.Data.Common.DbProviderFactory DbProviderFactory {
      get {
          return ProviderFactory;
      }

    }
    /// <summary>
    /// Gets the <see cref="GoogleBigQueryProviderFactory"/>.
    /// </summary>
    public GoogleBigQueryProviderFactory ProviderFactory {
      get {
        return (GoogleBigQueryProviderFactory.Instance);
      }
    }

    public override string ServerVersion { get { string s = "24.0.9175.0"; return s; } }
    /// <summary>
    /// The state is Closed both when no data connection exists and when one exists but is not open.
    /// </summary>
    public override System.Data.ConnectionState State {
      get {
        return ((dataConnection == null || !dataConnection.IsOpen()) ? ConnectionState.Closed : ConnectionState.Open);
      }
    }
    protected override System.Data.Common.DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
    {
      return (BeginTransaction(isolationLevel));
    }

    /// Register a custom CData extension function at runtime.
    ///
    /// Warning! This is an advanced API and can put the driver in an unusable state if not used correctly.
    /// Please be sure you know what you are doing before attempting to use it from within your program!
    /// You must add code to register your extension function if you wish to use it!
    public static void RegisterFunction(global::BigQueryConnector.ConnectionFunction function)
    {
        global::BigQueryConnector.FunctionRegistry.Register(function);
    }

#endregion


    /// <summary>
    /// Begins a database transaction with the specified System.Data.IsolationLevel value.
    /// </summary>
    /// <param name="isolationLevel">One of the System.Data.IsolationLevel values.</param>
    /// <returns>An object representing the new transaction.</returns>
    public new GoogleBigQueryTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel) {
      // Begin a transaction if the database supports it.
      try {
        // A closed connection is opened implicitly, so callers may begin a transaction without
        // calling Open first.
        if (State != ConnectionState.Open) {
          Open();
        }
        // When the driver reports no transaction support, a transaction object is still returned.
        // It carries ReadCommitted, and the requested isolation level is not sent to the driver.
        if (dataConnection.IsSupported(global::BigQueryConnector.ConnectionFeature.Transactions, false)) {
            dataConnection.SetIsolationLevel((int) isolationLevel);
            dataConnection.BeginTransaction();
            _transaction = new GoogleBigQueryTransaction(this, isolationLevel);
        } else {
            _transaction = new GoogleBigQueryTransaction(this);
        }
        return _transaction;
      } catch(Exception e) {
        // Every failure is wrapped through BigQueryErrors, including failures in the implicit
        // Open.
        throw (global::BigQueryConnector.BigQueryErrors.WrapException(e));
      }
    }

    /// <summary>
    /// Enlists in the specified transaction as a distributed transaction.
    /// </summary>
    /// <param name="transaction">A reference to an existing System.Transactions.Transaction in which to enlist.</param>
    public override void EnlistTransaction(System.Transactions.Transaction transaction) {
      // Do nothing - no support for transactions.
    }

    /// <summary>
    /// No support for changing databases, do nothing.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "DbConnection object to be implemented by derived classes.")]
    public override void ChangeDatabase(string databaseName) {
      // No support.
    }

    /// <summary>
    /// Close the database connection.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "DbConnection object to be implemented by derived classes.")]
    public override void Close() {
      // The transaction is disposed before the base close. Disposing an open transaction rolls it
      // back while the connection can still accept the call.
      try {
        if (_transaction != null) {
          _transaction.Dispose();
          _transaction = null;
        }
                // The state is captured before closing so that StateChange fires only on a real
                // change. Closing an already closed connection raises no event.
                ConnectionState oldState = State;
                base.Close();

          // Raise the "OnStateChange" event for our new connection state.
           if (oldState != State) {
            OnStateChange(new StateChangeEventArgs(oldState, State));
          }
      } catch(Exception e) {
        throw (global::BigQueryConnector.BigQueryErrors.WrapException(e));
      }
    }

    /// <summary>
    /// Creates a new GoogleBigQueryCommand object.
    /// </summary>
    /// <remarks>
    /// This is implemented explicitly to support the DbCommand pattern.
    /// </remarks>
    protected override System.Data.Common.DbCommand CreateDbCommand() {
          return new GoogleBigQueryCommand("", this);
    }

    /// <summary>
    /// Creates and returns a GoogleBigQueryCommand object associated with the GoogleBigQueryConnection.
    /// </summary>
    /// <returns>A GoogleBigQueryCommand object.</returns>
    /// <remarks>
    /// Calling CreateCommand is functionally equivalent to creating a new GoogleBigQueryCommand object with the parameterized constructor passing in the CommandText property value and this corresponding GoogleBigQueryConnection.
    /// </remarks>
    public new GoogleBigQueryCommand CreateCommand() {
        return new GoogleBigQueryCommand("", this);
    }

    /// <summary>
    /// Opens a database connection with the property settings specified by the ConnectionString.
    /// </summary>
    public override void Open() {
      // Make sure the connection is not in a state where it's already open.
      if(State == ConnectionState.Open) {
        // Open on an open connection returns without raising StateChange.
        return;
      }

      try {
        // A named pooled connection arrives with its properties already set, so the properties are
        // initialized only when none is found.
        var str = global::BigQueryConnector.ConnectionPoolManager.GetInstance().getNamedConnection(connectionStringValue);
        if (str == null){
          this.InitializeProperties();
		  }
        ConnectionState oldState = State;
        base.Open();


        // Raise the "OnStateChange" event for our new connection state.
        if (oldState != State) {
          OnStateChange(new StateChangeEventArgs(oldState, State));
        }
      } catch (ArgumentException) {
        // Argument and DbException errors are rethrown unchanged. Every other exception type is
        // wrapped.
        throw;
      } catch (DbException) {
        throw;
      } catch(Exception e) {
        throw (global::BigQueryConnector.BigQueryErrors.WrapException(e));
      }
    }




    /// <summary>
    /// Initializes the property values and creates the data connection.
    /// </summary>
    internal override void Initialize() {
      // Initialize the driver
      InitializeProperties();
      // The properties must be filled before SetProperties copies them into the new data
      // connection.
      dataConnection = new global::BigQueryConnector.ConnectionSettings(global::BigQueryConnector.ProviderSettings2.EditionName);
      dataConnection.SetProperties(PropertyImpls);
    }


        /// <summary>
        /// The key is resolved in order: the constructor key, then the RTK value from the
        /// connection string, then the "rtk" setting of the data connection. It needs connString
        /// and dataConnection to be set before it runs.
        /// </summary>
        internal void ValidateLicense() {
            if (!rtk_pass) {
                if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
                    rtk = connString.RTK;
                }
                if(string.IsNullOrEmpty(rtk)) {
                    rtk = dataConnection.GetSetting("rtk");
                }
                Boolean IsRTKRequired = false;
                //license checks
                if (!rtk_pass) {
                    try {
                        global::BigQueryConnector.LicenseValidator.Validate(13, typeof(GoogleBigQueryConnection), rtk, IsRTKRequired, ref daysLeft);
                        rtk_pass = true;
                    } catch(Exception e) {
                        // Before rethrowing, the validation error is written to the configured log
                        // file, if there is one. A failure to write the log is ignored so the
                        // original exception is the one that propagates.
                        String logfile = dataConnection.GetSetting("logfile");
                        if(!global::BigQueryConnector.StringUtils.IsNullOrEmpty(logfile))
                        {
                            try {
                                global::BigQueryConnector.Logger.Open(logfile).Write(0, "Error validating license: " + e.Message);
                            } catch (Exception) { }
                        }
                        throw;
                    }
                }
            }
            // With no remaining days, only the SqlBrokerDaemonProtocol setting decides the
            // outcome. "TDS" and "MySQL" each accept their own list of license types, and an empty
            // or any other value always throws.
            if (daysLeft <= 0) {
                string sqlBrokerDaemonProtocol = Config("SqlBrokerDaemonProtocol");
                string lsrf = "";
                if (!global::BigQueryConnector.StringUtils.IsNullOrEmpty(sqlBrokerDaemonProtocol)) {
                    string lic = "";
                    int code =0;
                    global::BigQueryConnector.LicenseParser.GetBuildInfo(out lic, out code, ref daysLeft);
                    lsrf = global::BigQueryConnector.LicenseParser.GetLicenseType(lic);
                }
                if (global::BigQueryConnector.StringUtils.EqualsIgnoreCase("TDS", sqlBrokerDaemonProtocol)) {
                    if ("ENT".Equals(lsrf) || "SRRF".Equals(lsrf) || "1SRV".Equals(lsrf)) {
                    } else {
                        throw global::BigQueryConnector.MessageFormatter.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Google BigQuery 2024");
                    }
                } else if (global::BigQueryConnector.StringUtils.EqualsIgnoreCase("MySQL", sqlBrokerDaemonProtocol)) {
                    if ("PRO".Equals(lsrf) || "ENT".Equals(lsrf) || "SRRF".Equals(lsrf) || "1SRV".Equals(lsrf)) {
                    } else {
                        throw global::BigQueryConnector.MessageFormatter.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Google BigQuery 2024");
                    }
                } else {
                    throw global::BigQueryConnector.MessageFormatter.CreateException("LicenseException", "These are internal classes not to be used directly.");
                }
            }
        }

        /// <summary>
        /// Returns a Hashtable containing all info messages from the most recently-executed command
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Keeping for consistency and existing access structures.")]
        public Hashtable GetLastResult() {
    return (misc());
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        public void TestConnection()
        {
            testConnection();
        }

        /// <summary>
        /// Cancels any operations the connection is currently processing.
        /// </summary>

        public void Cancel()
        {
            cancel();
        }

        /// <summary>
        /// Sets the connection property.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        public void SetConnectionProperty(string name, object value) {
            // The key is normalized before it is stored. Only names starting with "_modify_" are
            // also pushed to a data connection that is already live.
            PropertyImpls.SetProperty(global::BigQueryConnector.StringUtils.NormalizeKey(name), value);
            if (dataConnection != null && name.StartsWith("_modify_"))
            {
                dataConnection.SetSetting(global::BigQueryConnector.StringUtils.NormalizeKey(name), value + "");
            }
        }
        /// <summary>
        /// With no collection named, the Tables collection is returned.
        /// </summary>
        public override DataTable GetSchema()
        {
            return GetSchema(global::BigQueryConnector.SchemaCollectionNames.Tables);
        }

        public override DataTable GetSchema(string collection)
        {
            return GetSchema(collection, null);
        }

#pragma warning disable 1591
        /// <summary>
        /// DbException passes through unchanged. Every other exception is wrapped, as it is in
        /// Open.
        /// </summary>
        public override DataTable GetSchema(string collection, string[] restrictions) {
          try {
            return GetSchemaOverride(collection, restrictions);
          } catch(DbException) {
            throw;
          } catch(Exception e) {
            throw (global::BigQueryConnector.BigQueryErrors.WrapException(e));
          }
        }
#pragma warning restore 1591

        /// <summary>
        /// Returns the value of the specified configuration setting.
        /// </summary>
        public string Config(string config)
        {
            var cd = new global::BigQueryConnector.ConfigKey(config);
            return Config(cd);
        }
        /// <summary>
        /// Clears the pooled connection associated with the particular connection string 
        /// </summary>
        /// <param name=" connection">the connection to clear the pool for</param>
        public static void ClearPool(GoogleBigQueryConnection connection)
        {
            // A null connection is ignored. Pools are keyed by the raw connection string.
            if (connection != null)
            {
                global::BigQueryConnector.ConnectionPoolManager.GetInstance().ClearPool(connection.connectionStringValue);
            }
        }

        public static void ClearAllPools(){
                global::BigQueryConnector.ConnectionPoolManager.GetInstance().ClearAllPools();

            }

        public object Clone() {
          // The clone copies the connection string and key only. It starts closed and gets its own
          // data connection.
          return new GoogleBigQueryConnection(ConnectionString, rtk);
        }

      public List<global::BigQueryConnector.ConnectionWarning> GetWarnings()
      {
              List<global::BigQueryConnector.ConnectionWarning> l = null;
              return l;
      }

      public void ClearWarnings()
      {
      }

      /// <summary>
      /// Sets the token store factory used by the connection
      /// </summary>
      /// <param name="factory">The factory to use</param>
      public static void SetTokenStoreFactory(object factory) {
          // This setting is static and process-wide. It affects connections that are created
          // later.
          if (factory == null) {
              throw new ArgumentNullException("Cannot assign null token store factory on connection");
          }
          global::BigQueryConnector.ConnectionCore.SetTokenStoreFactory(new global::BigQueryConnector.TokenStoreFactoryAdapter(factory));
      }

      /// <summary>
      /// Sets the oauth token refresher used by the connection
      /// </summary>
      /// <param name="refresher">The refresher to use</param>
      public static void SetOAuthTokenRefresh(object refresher) {
          if (refresher == null) {
              throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
          }
          global::BigQueryConnector.ConnectionCore.SetOAuthTokenRefresher(new global::BigQueryConnector.OAuthRefresherAdapter(refresher));
      }

      /// <summary>
      /// The user input properties are taken from the builder only once. Undocumented connection
      /// string entries are applied after the documented ones, under their own key normalization.
      /// </summary>
      private void InitializeProperties() {
          GoogleBigQueryConnectionStringBuilder builder = (GoogleBigQueryConnectionStringBuilder)ConnString;

          if (UserInputProperties == null) {
              UserInputProperties = builder.UserInputProperties;
          }
          builder.PropertyManagerInternal.InitializeProperties(PropertyImpls);
          foreach (KeyValuePair<string, string> entry in builder.UndocumentedProperties) {
              PropertyImpls.SetProperty(global::BigQueryConnector.StringUtils.NormalizeUndocumentedKey(entry.Key), entry.Value);
          }
      }
  }

  /// <summary>
  /// Provides a license validation hook for the CData GoogleBigQuery component.
  /// </summary>
  internal sealed class GoogleBigQueryConnectionExtraValues : LicenseProvider {
    /// <summary>
    /// A null context gets no license. At runtime a saved key is turned into a license and copied
    /// to the connection's RuntimeLicense. The cast expects the instance to be a
    /// GoogleBigQueryConnection.
    /// </summary>
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int validationStart = 0;
            global::BigQueryConnector.ProductLicense l = null;
            if (null == context)
            {
                return null;
            }
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string key = null;
                try
                {
                    key = context.GetSavedLicenseKey(type, null);
                } catch (Exception e) { }
                if (key != null) {
                    l = new global::BigQueryConnector.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));

                        GoogleBigQueryConnection c = (GoogleBigQueryConnection) instance;
                        c.RuntimeLicense = key;

                }

                if (l != null) {
                    return l;
                }
            }
            // Without a saved key, a runtime key is looked up and saved in the context. A license
            // object with no key data is returned in every case.
            if (l == null)
            {
                string key = null;
                try
                {
                    key = global::BigQueryConnector.LicenseValidator.GetRuntimeKey(1, type, ref validationStart);
                } catch (Exception e) { }
                if (key != null) {
                 context.SetSavedLicenseKey(type, key);
                }
             }
            return new global::BigQueryConnector.ProductLicense(null);
   }
  }
}
