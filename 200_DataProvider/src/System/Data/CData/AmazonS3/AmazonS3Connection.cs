using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using System.Drawing.Design;
using System.Data.Common;
using System.ComponentModel;
using System.Web.UI.Design;
using DataProvider;
using System.Resources;
using System.Security;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Management;

namespace System.Data.CData.AmazonS3
{
	/// <summary>
	/// This component allows you to connect to Amazon S3-APIs through an easy to use Connection Component.    This is implemented through the  ADO.NET DbConnection Interface.
	/// </summary>
    [ToolboxItem("System.Data.CData.AmazonS3.AmazonS3ConnectionToolboxItem, System.Data.CData.AmazonS3.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [Designer("System.Data.CData.AmazonS3.AmazonS3ConnectionDesigner, System.Data.CData.AmazonS3.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [LicenseProvider(typeof(AmazonS3ConnectionExtraValues))]
	public class AmazonS3Connection : AdoConnectionBase, IDbConnection, IDisposable, ICloneable
	{
		#region Constructors/Destructors

		/// <summary>
		/// The lock object is created here, before any instance exists, so every connection shares
		/// one instance. Messages are set to English once per process, not per connection.
		/// </summary>
		static AmazonS3Connection() {
			licenseManagerLock = new object();
			Messages.SetLanguage("en");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AmazonS3Connection"/> class.
		///</summary>
		public AmazonS3Connection() : this("") { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmazonS3Connection"/> class.
		///</summary>
		///<param name="settings">The connection string to use for connecting.</param>
		public AmazonS3Connection(ZenraRa.AmazonS3ConnectionStringBuilder settings) : this(settings.ConnectionString, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmazonS3Connection"/> class.
		///</summary>
		///<param name="settings">The connection string to use for connecting.</param>
		///<param name="rtk">А runtime license key.</param> 
		public AmazonS3Connection(ZenraRa.AmazonS3ConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmazonS3Connection"/> class.
		///</summary>
		///<param name="connectionString">The connection string to use for connecting</param> 
		public AmazonS3Connection(string connectionString) : this(connectionString, null) { }

		/// <summary>
		/// This is cached by ConnString and read by ValidateLicense for the RTK setting. It stays
		/// null until ConnString or InitializeProperties has run.
		/// </summary>
		internal ZenraRa.AmazonS3ConnectionStringBuilder connString = null;

		private string rtk;
		/// <summary>
		/// This becomes true once ApplyLicenseCheck returns without throwing. After that,
		/// ValidateLicense skips the key lookup and the check.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// This starts at -1, so ValidateLicense takes the server-licence branch unless
		/// ApplyLicenseCheck or CheckLicenseStatus sets it above zero.
		/// </summary>
		private int daysLeft = -1;
		private AmazonS3Transaction transaction;
		private License lob;
		private static readonly object licenseManagerLock;

		/// <summary>
		/// Initializes a new instance of the <see cref="AmazonS3Connection"/> class.
		///</summary>
		///<param name="connectionString">The connection string to use for connecting</param>
		///<param name="rtk">А runtime license key</param>
		public AmazonS3Connection(string connectionString, string rtk)
		{
			// The connection string is stored before any license work, so a failing check still
			// leaves the string in place.
			this.ProviderConnectionString = connectionString;
			bool licensed = false;
			// A null key defers the license check to ValidateLicense. An empty string is not null
			// and is checked here.
			if (rtk != null) {
				this.rtk = rtk;
				DataProvider.LicenseManager.ApplyLicenseCheck(14, typeof(AmazonS3Connection), rtk, licensed, ref daysLeft);
				// This line is reached only if ApplyLicenseCheck did not throw, so a bad key
				// leaves rtk_pass false and the exception goes to the caller.
				rtk_pass = true;
			}
		}

		#endregion

		#region Logging
		/// <summary>
		/// Raised whenever a log message is triggered for the Amazon S3 provider.
		/// </summary>
		///<param name="sender">The instance of AmazonS3Connection that executed the command.</param>
		///<param name="e">An AmazonS3LogEventArgs with details about the log event.</param>
		public event AdoConnectionBase.LogEventHandler Log {
			add { InfoMessageHandler += value; }
			remove { 
				InfoMessageHandler -= value;
		    	// When the last log handler is removed, the session's transaction handle is
		    	// cleared. With no inner connection there is nothing to clear.
		    	if (InfoMessageHandler == null && InnerConnection != null) {
		        	InnerConnection.SetTransactionHandle(null);
		    	}
			}
		}

		#endregion

		#region SyncTransformSchema
		/// <summary>
		/// Raised when a sync operation is being transformed.
		/// </summary>
		///<param name="sender">The instance of AmazonS3Connection that executed the command.</param>
		///<param name="e">An AmazonS3SyncTransformEventArgs with information about the event</param>
		public event SyncTransformEventHandler SyncTransformSchema {
			// SyncTransformSchema handlers share ConnectionEventDelegate. Removing a handler that
			// was never added leaves the delegate unchanged.
			add { ConnectionEventDelegate = Delegate.Combine(ConnectionEventDelegate, value); }
			remove { ConnectionEventDelegate = Delegate.Remove(ConnectionEventDelegate, value);}
		}
	
		#endregion

		#region Properties
		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutAmazonS3ConnectionTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[DefaultValue("CData ODBC Driver for Amazon S3 2024 - www.provider-vendor.example")]
		public string About {			  
		    get { return "CData ADO.NET Provider for Amazon S3 2024 [Build 9175]"; }
			// The setter ignores its value so the designer can serialize the property without
			// altering the fixed text returned by the getter.
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[Category("AmazonS3")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
			get {
				// A non-empty key set earlier wins. Otherwise a key is fetched from the license
				// manager, and any failure is swallowed so the getter never throws.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int code = 0;
					rtk = DataProvider.LicenseManager.GetLicenseMessage(14, typeof(AmazonS3Connection), ref code);
				} catch(Exception) {}
				// The getter returns "" rather than null, so the designer always sees a string.
				return rtk == null ? "" : rtk;
			}
			set { 
				// Null or empty values are ignored, so the key cannot be blanked this way. Only
				// "-" clears it back to null.
				if (value != null && value.Length > 0)
					rtk = value;
				if ("-".Equals(value)) rtk = null;
			}
		}

		/// <summary>
		/// Reflects if the license check has been successful.
		/// </summary>
		public bool CheckRuntimeLicense{
			get {
				// This runs the check against the current key on every read. A nonzero error code
				// means not licensed. No result is cached.
				int err = DataProvider.LicenseManager.ComputeLicenseCheck(14, rtk);
				if (err != 0) return false; else return true;
			}
		}

		internal override DbConnectionStringBuilder ConnString {
			get {
				ConnectionPool2 triplet;
				// When nothing is cached yet, a pooled builder for the same string is reused,
				// which avoids reparsing. A cached builder is replaced by a fresh parse of
				// ProviderConnectionString.
				if (connString == null) {
					triplet = ConnectionPoolManager.GetInstance().FindPool(ProviderConnectionString);
					if (triplet != null && triplet.connectionStringBuilder != null) {
						// The double cast through object matches the pool's builder to the
						// provider-specific type. It throws if the pool holds a different builder
						// type.
						connString = (ZenraRa.AmazonS3ConnectionStringBuilder)(object)triplet.connectionStringBuilder;
					} else {
						connString = new ZenraRa.AmazonS3ConnectionStringBuilder(ProviderConnectionString);
					}
				} else {
					connString = new ZenraRa.AmazonS3ConnectionStringBuilder(ProviderConnectionString);
				}
				return connString;
			}
		}

		/// <summary>
		/// The ConnectionString used for connecting to the data source.
		/// </summary>
		public override string ConnectionString {
			get { return ((ZenraRa.AmazonS3ConnectionStringBuilder)(object)ConnString).ConnectionString; }
			set {
				// The connection is closed before the new string is stored, so an open session
				// never runs under a string that differs from ConnectionString.
				Close();
				this.ProviderConnectionString = value;
			}
		}

		internal override ConnectionContext DataConnection {
			get {
				// The session is created lazily here. Reading ConnectionTimeout or Database
				// therefore builds one even while the connection is closed.
				if (InnerConnection == null) {
					Initialize();
	    		}
				return InnerConnection;
			}
		}

        /// <summary>
        /// The amount of time in seconds to wait before generating a timeout error when attempting a Connection.
        /// </summary>
		public override int ConnectionTimeout {
			get { return DataConnection.GetTimeoutSeconds2(); }
		}

        /// <summary>
        /// The name of the database to connect to.
        /// </summary>
		public override string Database {
			get { return DataConnection.GetServerName(); }
		}

        /// <summary>
        /// The display name of the driver.
        /// </summary>
		public override string DataSource {
			get { return DriverConfig.DriverDisplayName; }
		}

        /// <summary>
        /// The AmazonS3ProviderFactory instance.
        /// </summary>
        protected override DbProviderFactory DbProviderFactory {
            get { return ProviderFactory; }
        }

        /// <summary>
        /// The AmazonS3ProviderFactory instance.
        /// </summary>
        public AmazonS3ProviderFactory ProviderFactory {
            get { return AmazonS3ProviderFactory.Instance; }
        }

        /// <summary>
        /// The driver version.
        /// </summary>
		public override string ServerVersion {
			get { return "24.0.9175.0"; }
		}

        /// <summary>
        /// The State of the connection.
        /// </summary>
		///<remarks>The State returned if the connection is open to the data source, otherwise closed.</remarks>
		public override ConnectionState State {
		    get {
		        // The state is Open only if a session exists and reports itself open. A missing
		        // session counts as Closed.
		        if (InnerConnection != null && InnerConnection.IsOpen()) return ConnectionState.Open; else return ConnectionState.Closed;
			}
        }
        #endregion
			
		#region Methods
        /// <summary>
        /// Creates and returns a AmazonS3Transaction object.
        /// </summary>
        ///<param name="isolationLevel">The transaction isolation level of the AmazonS3Transaction object.</param>
        ///<returns>An AmazonS3Transaction object.</returns>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            return BeginTransaction(isolationLevel);
         }

        /// <summary>
        /// Registers a DataFunction in the driver.
        /// </summary>
        public static void RegisterFunction(IDataNode function) {
             FunctionResolver.RegisterFunction(function);
         }

        /// <summary>
        /// Creates and returns a AmazonS3Transaction object.
        /// </summary>
        ///<param name="isolationLevel">The transaction isolation level of the AmazonS3Transaction object.</param>
        ///<returns>An AmazonS3Transaction object.</returns>
		public new AmazonS3Transaction BeginTransaction(IsolationLevel isolationLevel) {
			try {				
				// Beginning a transaction opens the connection implicitly when it is not open.
				if (State != ConnectionState.Open) Open();
				// When the session does not advertise transaction support, a transaction object is
				// still returned with ReadCommitted, but no isolation level or begin is sent to
				// the session.
				if (InnerConnection.GetBoolSetting(ConnectionOption.SupportsTransactions, false)) {
					InnerConnection.SetIsolationLevel((int)isolationLevel);
					InnerConnection.BeginTransaction();
					transaction = new AmazonS3Transaction(this, isolationLevel);
				} else {
					transaction = new AmazonS3Transaction(this);
				}
			} catch(Exception ex) {
			   	// All failures, including ones from Open, are rethrown as provider errors.
			   	throw ProviderErrors.WrapException(ex);
			}
			return transaction;
		}

        /// <summary>
        ///  Not supported.
        /// </summary>
        ///<param name="transaction">The Transaction to be enlisted.</param>
        public override void EnlistTransaction(System.Transactions.Transaction transaction) { }
        /// <summary>
        ///  Not supported.
        /// </summary>
        ///<param name="databaseName">The new Database to be used.</param>
        public override void ChangeDatabase(string databaseName) { }
    
        /// <summary>
        ///  Closes the connection to the database.
        /// </summary>
        public override void Close() {
    	    try {
                // A pending transaction is disposed first. Its Dispose rolls back an open
                // transaction while the session still exists.
                if (transaction != null) {
                    transaction.Dispose();
                    transaction = null;
                }
                // The state is taken before base.Close so StateChange fires only if closing
                // actually changed it.
                ConnectionState currentState = State;
                base.Close();
                if (currentState != this.State)
                    this.OnStateChange(new StateChangeEventArgs(currentState, this.State));
            } catch (Exception ex) {
                throw ProviderErrors.WrapException(ex);
            }
        }

        /// <summary>
        /// Creates and returns a DbCommand object associated with the current connection.
        /// </summary>
        ///<returns> A DbCommand object.</returns>
        protected override DbCommand CreateDbCommand() {
            return (AmazonS3Command)CreateCommand() as DbCommand;
        }

        /// <summary>
        /// Creates and returns an AmazonS3Command object associated with the AmazonS3Connection.
        /// </summary>
        ///<returns> A AmazonS3Command object.</returns>
        public AmazonS3Command CreateCommand() {
			AmazonS3Command cmd = new AmazonS3Command("", this);
			return cmd;
		}
			
        /// <summary>
        /// Opens a connection to a data source with the property settings specified by the ConnectionString.
        /// </summary>
		public override void Open() {
			// Open is a no-op when the connection is already open, so no StateChange is raised.
			if (State == ConnectionState.Open) return;
			try {
				ConnectionPool2 triplet = ConnectionPoolManager.GetInstance().FindPool(ProviderConnectionString);
				// Properties are copied from the string only when no pool exists for it. A pooled
				// string keeps the pool's settings.
				if (triplet == null) InitializeProperties();
				ConnectionState currentState = this.State;
				base.Open();
				if (currentState != this.State)
                    this.OnStateChange(new StateChangeEventArgs(currentState, this.State));
			} catch(ArgumentException) {
				// Argument and Db exceptions pass through unchanged. Only other exceptions are
				// wrapped.
				throw;
			} catch(System.Data.Common.DbException) {
				throw;
			} catch(Exception ex) {
				throw ProviderErrors.WrapException(ex);
			}
		}

		internal override void Initialize() {
			InitializeProperties();
			// The order matters here: properties must be loaded before the session imports them.
			InnerConnection = new ConnectionSession(DriverConfig.DriverProtocol);
			InnerConnection.ImportProperties(ConnectionProperties);
		}
		
		internal void ValidateLicense() {
			bool licensed;
			string logFile;
			if (!rtk_pass) {
				// The key is searched in order: the constructor or RuntimeLicense value, then the
				// RTK connection setting, then the session's "rtk" option. The connString field
				// must be set, because it is read without a null check.
				if (string.IsNullOrEmpty(rtk) && !string.IsNullOrEmpty(connString.RTK))
					rtk = connString.RTK;
				if (string.IsNullOrEmpty(rtk))
					rtk = InnerConnection.GetConnectionOption("rtk");
				licensed = false;
				if (!rtk_pass) {
					try {
						DataProvider.LicenseManager.ApplyLicenseCheck(14, typeof(AmazonS3Connection), rtk, licensed, ref daysLeft);
						rtk_pass = true;
					} catch (Exception ex) {
						// A check failure is written to the configured log file, if any, before
						// rethrowing. Logging errors are swallowed so the license exception is
						// what surfaces.
						logFile = InnerConnection.GetConnectionOption("logfile");
						if (!StringUtil.IsNullOrEmpty(logFile)) {
							try {
								Logger2.GetExisting(logFile).Log(0, "Error validating license: " + ex.Message);
							} catch (Exception) {}
						}
						throw;
					}
				}
			}
			// If no days remain, the SqlBrokerDaemonProtocol setting decides access. TDS needs an
			// ENT, SRRF or 1SRV key. MySQL also accepts PRO. Any other value, including empty,
			// always throws.
			if (daysLeft <= 0) {
				string intentType = Config("SqlBrokerDaemonProtocol");
				// The license stays "" when the protocol setting is empty. No key info is read in
				// that case, so both protocol tests fail and the final throw is reached.
				string license = "";
				if (!StringUtil.IsNullOrEmpty(intentType)) {
					string keyText;
					int keyCode;
					LicenseChecker.CheckLicenseStatus(out keyText, out keyCode, ref daysLeft);
					license = LicenseChecker.GetKeyInfo(keyText);
				}
				if (StringUtil.EqualsIgnoreCase("TDS", intentType)) {
					if (!"ENT".Equals(license) && !"SRRF".Equals(license) && !"1SRV".Equals(license))
						throw ErrorFactory5.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] {
							"CData Provider for Amazon S3 2024"
						});
					return;
				}
				if (StringUtil.EqualsIgnoreCase("MySQL", intentType)) {
					if (!"PRO".Equals(license) && !"ENT".Equals(license) && !"SRRF".Equals(license) && !"1SRV".Equals(license))
						throw ErrorFactory5.CreateException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", new object[] {
							"CData Provider for Amazon S3 2024"
						});
					return;
				}
				throw ErrorFactory5.CreateException("LicenseException", "These are internal classes not to be used directly.");
			}
		}

        public Hashtable GetLastResult() {
            return BuildRestrictionTable();
        }

		/// <summary>
		/// Tests the connection.
		/// </summary>
		public void TestConnection() {
			TestConnection2();
		}

		public void Cancel() {
			ResetStatistics();
		}

		/// <summary>
		/// Sets the specified undocumented property
		/// </summary>
		public void SetConnectionProperty(string name, object value) {
			// The name is normalized before storing. Only names starting with "_modify_" are also
			// pushed to a live session; other names take effect when the session is next built.
			ConnectionProperties.SetProperty(StringUtil.NormalizeName(name), value);
			if (InnerConnection != null && name.StartsWith("_modify_"))
				InnerConnection.SetConnectionOption(StringUtil.NormalizeName(name), ""+value);
		}

        /// <summary>
        ///  Returns schema information for the data source of this DbConnection using the default restrictions.
        /// </summary>
        ///<returns>A DataTable containings schema information.</returns>
		public override DataTable GetSchema() {
			return GetSchema(MetaDataCollectionNames.MetaDataCollections);
		}

        /// <summary>
        /// Returns schema information for the data source of this DbConnection using the specified schema name.
        /// </summary>
        ///<param name="collection">The name of the schema.</param>
        ///<returns>A DataTable containings schema information.</returns>
		public override DataTable GetSchema(string collection) {
			return GetSchema(collection, null);
		}

        /// <summary>
        /// Returns schema information for the data source of this DbConnection using the specified schema name and restrictions.
        /// </summary>
        ///<param name="collection">The name of the schema.</param>
        ///<param name="restrictions">An array of values to restrict the schema information.</param>
        ///<returns>A DataTable containings schema information.</returns>
		public override DataTable GetSchema(string collection, string[] restrictions) {
			try {
				return ReadSchema(collection, restrictions);
			} catch(DbException) {
				throw;
			} catch(Exception ex) {
				throw ProviderErrors.WrapException( ex );
			}
		}

		public string Config(string config) {
			ConfigKey config_C = new ConfigKey(config);
			return ResolveConnectionOption(config_C);
		}

		/// <summary>
		/// Clears the connection pool.
		/// </summary>
		///<param name="connection">The connection.</param>  
		public static void ClearPool( AmazonS3Connection connection ){
			// A null connection is ignored rather than rejected.
			if (connection != null)
                ConnectionPoolManager.GetInstance().ClearPool(connection.ProviderConnectionString);
		}
	
		/// <summary>
		/// Clears all connections from all pools.
		/// </summary>
		public static void ClearAllPools(){
			ConnectionPoolManager.GetInstance().ClearAllPools();
		}

		#endregion

		//implementation of the cloneable interface
		/// <summary>
		///  Returns a new AmazonS3Connection with an identical ConnectionString.
		/// </summary>
		///<returns> A cloned AmazonS3Connection object.</returns>
		public object Clone() {
			// The clone is built from the ConnectionString and key only. A non-null key is
			// re-checked in the constructor, and the open state and transaction are not copied.
			return new AmazonS3Connection(ConnectionString, rtk);
		}

		/// <summary>
		///  Gets a list of the last warnings generated on the active Connection.
		/// </summary>
		///<returns>Null.</returns>
		public List<ErrorInfo> GetWarnings() {
			// This always returns null, never an empty list, so callers must check for null.
			List<ErrorInfo> list = null;
			return list;
		}
		
		/// <summary>
		///  Clears all warnings reported.
		/// </summary>
		public void ClearWarnings() {
		}

		/// <summary>
		/// Sets the token store factory to use for connections.
		/// </summary>
		public static void SetTokenStoreFactory(object factory) {
			if (factory == null) throw new ArgumentNullException("Cannot assign null token store factory on connection");
			ConnectionContext.SetTokenStoreFactory(new StoreProvider(factory));
		}

		/// <summary>
		/// Sets the OAuth token refresher to use for connections.
		/// </summary>
		public static void SetOAuthTokenRefresh(object refresher) {
			if (refresher == null) throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
			ConnectionContext.SetOAuthTokenRefresh(new RefreshTokenStore(refresher));
		}

		private void InitializeProperties() {
			ZenraRa.AmazonS3ConnectionStringBuilder bld = (ZenraRa.AmazonS3ConnectionStringBuilder)(object)ConnString;
			// Options are taken from the builder only once. Later calls keep the first set, while
			// the properties are recopied every time.
			if (ConnectionOptions == null)
				ConnectionOptions = bld.UserInputProperties;
			bld.PropertyManagerInternal.CopyTo(ConnectionProperties);
			// Undocumented entries are applied after the documented ones, so they overwrite a
			// property of the same normalized key.
			foreach(KeyValuePair<string, string> pair in bld.UndocumentedProperties)
				ConnectionProperties.SetProperty(StringUtil.NormalizeKey(pair.Key), pair.Value);
		}
    }

    internal sealed class AmazonS3ConnectionExtraValues : LicenseProvider
    {
        override public License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int code = 0;
            RuntimeLicense lic = null; 
	    	// With no license context, null is returned.
	    	if (context == null) {
	    		return null;
	    	}
	    	// At runtime, a saved key in the context is applied to the connection instance. The
	    	// "\0" terminator is appended before encoding to bytes. The instance must be an
	    	// AmazonS3Connection or the cast throws.
	    	if (context.UsageMode == LicenseUsageMode.Runtime) {
				string rtlk = null;
				try {		
	    			rtlk = context.GetSavedLicenseKey(type, null);
				} catch(Exception) {}
	    		if (rtlk != null) {
	    			lic = new RuntimeLicense(System.Text.Encoding.Default.GetBytes(rtlk+"\0"));
	    			AmazonS3Connection locker = (AmazonS3Connection)instance;
					locker.RuntimeLicense = rtlk; 
	    		}
	    		if (lic != null) {
	    			return lic;
	    		}
	    	}
	    	// At design time, or at runtime with no saved key, a key is fetched with code 1 and
	    	// saved to the context when found. A license with a null key is still returned.
	    	if (lic == null) {
				string licenseKey = null;
				try {
		    		licenseKey = DataProvider.LicenseManager.GetLicenseMessage(1, type, ref code);	
		    	} catch (Exception) {}
				if (licenseKey != null) {
			    	context.SetSavedLicenseKey(type, licenseKey);
				}
		    	return new RuntimeLicense(null);
			}
			return null; 
    	}
    }
}
