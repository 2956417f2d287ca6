/*
 * Implements an ADO.NET connection for a MongoDB data provider on top of a shared provider core
 * base class, together with its license provider and a designer type editor. A constructor stores
 * the connection string and runs a license check, either with an explicit runtime key or through
 * LicenseManager. Open copies each builder setting into the inherited engine where the engine
 * holds no value yet, then adds undocumented properties and calls base.Open. Transactions, schema
 * queries, config calls and logging events all forward to that same engine, and transaction calls
 * do work only while the global SupportTransaction option is on. CheckLicense records success in
 * rtk_pass, so later calls on the same instance skip the check.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Data;
using System.Text;
using System.Transactions;
using System.ComponentModel;
using System.ComponentModel.Design;
using EvdeFen;
using EvdeFen.Sql;
using System.Drawing.Design;
using DBNull = System.DBNull;

namespace System.Data.CData.MongoDB
{
    /// <summary>
    /// The LicenseProvider attribute makes LicenseManager.Validate call
    /// MongoDBConnectionExtraValues.GetLicense for this type; the designer and toolbox types are
    /// named by string and resolved only at design time.
    /// </summary>
    [LicenseProvider(typeof(MongoDBConnectionExtraValues))]

    [Designer("System.Data.CData.MongoDB.MongoDBConnectionDesigner, System.Data.CData.MongoDB.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    [ToolboxItem("System.Data.CData.MongoDB.MongoDBConnectionToolboxItem, System.Data.CData.MongoDB.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    public class MongoDBConnection : ProviderCore.DbConnectionBase, IDbConnection, IDisposable, ICloneable
    {
        /// <summary>
        /// Runtime license key. It can come from the constructor, the RuntimeLicense setter or the
        /// connection string's RTK value in CheckLicense, or it is fetched lazily by the
        /// RuntimeLicense getter.
        /// </summary>
        private string rtk;

		/// <summary>
		/// Set only on the design-time path of the constructor; the runtime path never assigns it,
		/// so it stays null there.
		/// </summary>
		private License license = null;
        /// <summary>
        /// LicenseManager.UnlockContext must receive the same object that was passed to
        /// LockContext, so one static instance is shared by every constructor call.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        [DefaultValue("CData ADO.NET Provider for MongoDB 2017J - www.cdata.co.jp")]
        [Editor(typeof(AboutMongoDBConnectionTypeEditor), typeof(UITypeEditor))]
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About
        {
            // Always returns the fixed text, whatever was assigned.
            get
            {
                return "CData ADO.NET Provider for MongoDB 2017J [Build 6667]";
			}
            // Assignments are discarded, so a designer can write the property back without
            // changing it.
            set
            {
            }
        }
        /// <summary>
        /// Reports the constant DataSource string as the product name.
        /// </summary>
        internal override string GetDataSourceProductName()
        {
            return DataSource;
        }

        /// <summary>
        /// Reports the constant ServerVersion string as the product version.
        /// </summary>
        internal override string GetDataSourceProductVersion()
        {
            return ServerVersion;
        }

		/// <summary>
		/// Runs once per AppDomain, before the first instance is created or any static member is
		/// used.
		/// </summary>
		static MongoDBConnection()
		{
            ProviderCore.Startup.Initialize("jp");
		}

        /// <summary>
        /// Uses an empty connection string and no key, so licensing goes through LicenseManager.
        /// </summary>
        public MongoDBConnection() : this("")
        {
        }

        /// <summary>
        /// settings must not be null, because its ConnectionString is read before any constructor
        /// body runs.
        /// </summary>
        public MongoDBConnection(MongoDBConnectionStringBuilder settings) 
            : this(settings.ConnectionString, null)
        {
        }

        public MongoDBConnection(MongoDBConnectionStringBuilder settings, string rtk)
			: this(settings.ConnectionString, rtk)
        {
		}

		public MongoDBConnection(string connectionString) : this(connectionString, null)
		{
		}

        /// <summary>
        /// Field initializers run before the constructor body, so the builder already exists when
        /// the constructor assigns ConnectionString.
        /// </summary>
        internal MongoDBConnectionStringBuilder connString = new MongoDBConnectionStringBuilder();

        // license check state
        bool rtk_pass = false;

        /// <summary>
        /// Stays -1 until a license check fills it by ref; CheckLicense treats a value from 1 to 30
        /// as close to expiry.
        /// </summary>
        int daysLeft = -1;

		public MongoDBConnection(string connectionString, string rtk)
		{
			// Goes through the ConnectionString setter, which also closes the engine if it is
			// open.
			this.ConnectionString = connectionString;
            // Explicit key path: check with that key, set rtk_pass so CheckLicense skips its own
            // check later, and return without consulting LicenseManager.
            if (rtk != null) {
                this.rtk = rtk;
                ProviderCore.LicenseCheckWrapper.Check(15, typeof(MongoDBConnection), rtk, ref daysLeft);
                rtk_pass = true;
                return;
            }

			// At run time, the process-wide license context is swapped for the provider's own
			// context while Validate runs, under a lock on the LicenseManager type so concurrent
			// constructors do not interleave their swaps.
			if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                lock (typeof(LicenseManager))
                {
                LicenseContext currentContext = LicenseManager.CurrentContext;
				try
                {
                    try
                    {
                        LicenseManager.CurrentContext = new ProviderCore.RuntimeLicenseContext();
                        // Locking the context stops other code from replacing it during
                        // validation; any exception thrown by Validate is caught and dropped, so
                        // construction continues.
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(MongoDBConnection), this);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // Unlock must come first, because LicenseManager refuses to change
                    // CurrentContext while the context is locked.
                    LicenseManager.UnlockContext(licenseManagerLock);
                    // Restores the caller's context, so the temporary context never outlives this
                    // call.
                    LicenseManager.CurrentContext = currentContext;
                }
                }
            }
			else
			{
                // Design-time path: validation exceptions propagate to the caller, and the
                // returned License is kept.
                license = LicenseManager.Validate(typeof(MongoDBConnection), this);
			}
		}
		~MongoDBConnection()
		{
        }

        /// <summary>
        /// Adding a handler points the engine's log output at this connection; removing one clears
        /// the engine's target before the handler is removed.
        /// </summary>
        public event ProviderCore.DbConnectionBase.LogEventHandler Log
		{
            add
            {
                LogHandlers += value;
                engine.SetLogTarget(this);
            }
            remove
            {
                engine.SetLogTarget(null);
                LogHandlers -= value;
            }
		}

        /// <summary>
        /// Adding a handler switches on sync transforms in the engine; removing it only drops the
        /// delegate and leaves the engine setting as it is.
        /// </summary>
        public event SyncTransformEventHandler SyncTransformSchema
        {
            add
            {
                SchemaTransformHandlers = (SyncTransformEventHandler)Delegate.Combine(SchemaTransformHandlers, value);
                engine.EnableSyncTransform(this);
            }
            remove
            {
                SchemaTransformHandlers = (SyncTransformEventHandler)Delegate.Remove(SchemaTransformHandlers, value);
            }
        }

        /// <summary>
        /// Same pattern as SyncTransformSchema, but for the row-transform delegate list.
        /// </summary>
        public event SyncTransformEventHandler SyncTransformRow
        {
            add
            {
                RowTransformHandlers = (SyncTransformEventHandler)Delegate.Combine(RowTransformHandlers, value);
                engine.EnableSyncTransform(this);
            }
            remove
            {
                RowTransformHandlers = (SyncTransformEventHandler)Delegate.Remove(RowTransformHandlers, value);
            }
        }

        /// <summary>
        /// Hidden from the property grid, yet serialized as content by the designer.
        /// </summary>
        [Category("MongoDB")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
            get
            {
                // A non-empty cached key is returned as is; otherwise the wrapper is asked for
                // one, using the same product code as the other checks here.
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                else
                {
                    int fC = 0;
                    try
                    {
                        // Any failure while fetching is ignored, so the getter never throws; the
                        // fetched key, or null, is cached in rtk.
                        rtk = ProviderCore.LicenseCheckWrapper.GetKey(15, typeof(MongoDBConnection), ref fC);
                    }
                    catch (Exception)
                    {
                    }
                    // Callers get an empty string rather than null when no key is available.
                    return (rtk == null) ? "" : rtk;
                }
            }
			set
			{
			    // A null or empty value leaves the current key unchanged. For example, assigning
			    // "" keeps the old key, while assigning "-" first stores "-" and is then cleared
			    // to null, so the next get fetches a key again.
			    if (value != null && value.Length > 0)
			    {
                    rtk = value;
			    }
                if (value == "-")
                {
                    rtk = null;
                }
			}
		}

        public override string ConnectionString
        {
            get
            {
                return connString.ConnectionString;
            }
            set
            {
                // An open connection is closed before the string is replaced, so a new string
                // never applies to a connection that is already open.
                CloseIfOpen();
                // The builder parses and stores the string; Open later reads typed values from it.
                connString.ConnectionString = value;
            }
        }

        public override int ConnectionTimeout
        {
            get
            {
                // Read from the engine rather than from the builder's Timeout value.
                return engine.GetConnectionTimeout();
            }
        }

        public override string Database
        {
            get
            {
                // No database name is reported, and ChangeDatabase does nothing.
                return "";
            }
        }

        public override string DataSource
        {
            get
            {
                return "CData ADO.NET Provider for MongoDB 2017J";
            }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get
            {
                return ProviderFactory;
            }
        }

        public MongoDBProviderFactory ProviderFactory
        {
            get
            {
                return MongoDBProviderFactory.Instance;
            }
        }

        public override string ServerVersion
        {
            get
            {
                return "17.0.6667.0";
            }
        }

        public override ConnectionState State
        {
            get
            {
                // Derived from the engine on every read, so only Open and Closed are ever
                // reported.
                return engine.IsOpen() ? ConnectionState.Open : ConnectionState.Closed;
            }
        }

        #region IDbConnection Members

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Routes DbConnection.BeginTransaction to the typed overload below.
            return BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Associates an external IFunction instance with the data provider.
        /// </summary>
        /// <param name="function">An object that implements CData.Sql.IFunction.</param>
        public static void RegisterFunction(global::EvdeFen.Sql.IFunction function)
        {
            // The static registry is global, so a registered function applies to every connection,
            // not only to one instance.
            ProviderCore.FunctionRegistry.Register(function);
        }

        /// <summary>
		/// Begins a database transaction.
		/// </summary>
		/// <param name="isolationLevel">Specifies the <see cref="IsolationLevel">transaction locking behavior</see> for the connection.</param>
        /// <returns>An object representing the new transaction.</returns>
        public MongoDBTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			// With SupportTransaction on, the connection opens itself if needed, passes the
			// isolation level to the engine as an int and begins a transaction. Otherwise the
			// returned transaction is built without an isolation level and the engine is never
			// touched.
			if (ProviderCore.GlobalSettings.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false))
			{
				try {
					if(State != ConnectionState.Open)
						Open();

                    engine.SetIsolationLevel((int)isolationLevel);

					engine.BeginTransaction(); // begin transaction
				}
				catch(Exception __ex__) {
					// Any failure, including one from the implicit Open, is rethrown in translated
					// form.
					throw ProviderCore.Errors.TranslateEx(__ex__);
				}
				return new MongoDBTransaction(this, isolationLevel);
			}
			else
				return new MongoDBTransaction(this);
		}

        /// <summary>
		/// This implementation does nothing.
		/// </summary>
		/// <param name="transaction">Ignored.</param>
		public override void EnlistTransaction(Transaction transaction)
		{
            // Not supported
		}

        /// <summary>
		/// This implementation does nothing.
		/// </summary>
		/// <param name="databaseName">Ignored.</param>
		public override void ChangeDatabase(string databaseName)
		{
            // Not supported
		}

        /// <summary>
		/// Closes the connection to the data source. This is the preferred method of closing any open connection.
		/// </summary>
		public override void Close()
		{
			try {
                // The state is captured before closing, so StateChange fires only on an actual
                // transition; closing a connection that is already closed raises no event.
                ConnectionState previousState = this.State;

                base.Close();

                if (previousState != this.State)
                {
                    OnStateChange(new StateChangeEventArgs(previousState, this.State));
                }
			}
			catch(Exception __ex__) {
				throw ProviderCore.Errors.TranslateEx(__ex__);
			}
		}

        protected override DbCommand CreateDbCommand()
        {
            // Commands start with empty text and are bound to this connection.
            return new MongoDBCommand("", this);
        }

        /// <summary>
		/// Creates and returns a <see cref="MongoDBCommand">MongoDBCommand</see> object associated with the <see cref="MongoDBConnection">MongoDBConnection</see>. 
		/// </summary>
		/// <returns>A MongoDBCommand object.</returns>
		public new MongoDBCommand CreateCommand()
		{
            // Typed counterpart of CreateDbCommand, with the same empty text and binding.
            return new MongoDBCommand("", this);
		}

        public override void Open()
        {
            // Opening twice is an error (code 200), not a no-op.
            if (engine.IsOpen())
            {
                throw ProviderCore.Errors.ErrorForCode(200);
            }

            try
            {
                #region properties

                // Each setting is copied only when the engine has no value under that name, so a
                // value the engine already holds wins over the builder's value. Every builder
                // value is passed as its ToString form.
                if (engine.GetConnectionProperty("AuthDatabase") == null)
				{
					engine.SetConnectionProperty("AuthDatabase", connString.AuthDatabase.ToString());
				}

				if (engine.GetConnectionProperty("AuthMechanism") == null)
				{
					engine.SetConnectionProperty("AuthMechanism", connString.AuthMechanism.ToString());
				}

				if (engine.GetConnectionProperty("AutoCache") == null)
				{
					engine.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
				}

				if (engine.GetConnectionProperty("CacheConnection") == null)
				{
					engine.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
				}

				if (engine.GetConnectionProperty("CacheLocation") == null)
				{
					engine.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
				}

				if (engine.GetConnectionProperty("CacheMetadata") == null)
				{
					engine.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
				}

				if (engine.GetConnectionProperty("CacheProvider") == null)
				{
					engine.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
				}

				if (engine.GetConnectionProperty("CacheQueryResult") == null)
				{
					engine.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
				}

				if (engine.GetConnectionProperty("Database") == null)
				{
					engine.SetConnectionProperty("Database", connString.Database.ToString());
				}

				if (engine.GetConnectionProperty("FirewallPassword") == null)
				{
					engine.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
				}

				if (engine.GetConnectionProperty("FirewallPort") == null)
				{
					engine.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
				}

				if (engine.GetConnectionProperty("FirewallServer") == null)
				{
					engine.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
				}

				if (engine.GetConnectionProperty("FirewallType") == null)
				{
					engine.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
				}

				if (engine.GetConnectionProperty("FirewallUser") == null)
				{
					engine.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
				}

				if (engine.GetConnectionProperty("FlattenArrays") == null)
				{
					engine.SetConnectionProperty("FlattenArrays", connString.FlattenArrays.ToString());
				}

				if (engine.GetConnectionProperty("FlattenObjects") == null)
				{
					engine.SetConnectionProperty("FlattenObjects", connString.FlattenObjects.ToString());
				}

				if (engine.GetConnectionProperty("GenerateSchemaFiles") == null)
				{
					engine.SetConnectionProperty("GenerateSchemaFiles", connString.GenerateSchemaFiles.ToString());
				}

				if (engine.GetConnectionProperty("Location") == null)
				{
					engine.SetConnectionProperty("Location", connString.Location.ToString());
				}

				if (engine.GetConnectionProperty("Logfile") == null)
				{
					engine.SetConnectionProperty("Logfile", connString.Logfile.ToString());
				}

				if (engine.GetConnectionProperty("MaxLogFileSize") == null)
				{
					engine.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
				}

				if (engine.GetConnectionProperty("Offline") == null)
				{
					engine.SetConnectionProperty("Offline", connString.Offline.ToString());
				}

				if (engine.GetConnectionProperty("Other") == null)
				{
					engine.SetConnectionProperty("Other", connString.Other.ToString());
				}

				if (engine.GetConnectionProperty("Password") == null)
				{
					engine.SetConnectionProperty("Password", connString.Password.ToString());
				}

				if (engine.GetConnectionProperty("PoolIdleTimeout") == null)
				{
					engine.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
				}

				if (engine.GetConnectionProperty("PoolMaxSize") == null)
				{
					engine.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
				}

				if (engine.GetConnectionProperty("PoolWaitTime") == null)
				{
					engine.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
				}

				if (engine.GetConnectionProperty("Port") == null)
				{
					engine.SetConnectionProperty("Port", connString.Port.ToString());
				}

				if (engine.GetConnectionProperty("PseudoColumns") == null)
				{
					engine.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
				}

				if (engine.GetConnectionProperty("") == null)
				{
					engine.SetConnectionProperty("QueryPassthrough", connString.QueryPassthrough.ToString());
				}

				if (engine.GetConnectionProperty("Readonly") == null)
				{
					engine.SetConnectionProperty("Readonly", connString.Readonly.ToString());
				}

				if (engine.GetConnectionProperty("ReadPreference") == null)
				{
					engine.SetConnectionProperty("ReadPreference", connString.ReadPreference.ToString());
				}

				if (engine.GetConnectionProperty("ReplicaSet") == null)
				{
					engine.SetConnectionProperty("ReplicaSet", connString.ReplicaSet.ToString());
				}

				if (engine.GetConnectionProperty("RowScanDepth") == null)
				{
					engine.SetConnectionProperty("RowScanDepth", connString.RowScanDepth.ToString());
				}

				if (engine.GetConnectionProperty("RTK") == null)
				{
					engine.SetConnectionProperty("RTK", connString.RTK.ToString());
				}

				if (engine.GetConnectionProperty("Server") == null)
				{
					engine.SetConnectionProperty("Server", connString.Server.ToString());
				}

				if (engine.GetConnectionProperty("SlaveOK") == null)
				{
					engine.SetConnectionProperty("SlaveOK", connString.SlaveOK.ToString());
				}

				if (engine.GetConnectionProperty("SSLServerCert") == null)
				{
					engine.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
				}

				if (engine.GetConnectionProperty("SupportEnhancedSQL") == null)
				{
					engine.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
				}

				if (engine.GetConnectionProperty("Tables") == null)
				{
					engine.SetConnectionProperty("Tables", connString.Tables.ToString());
				}

				if (engine.GetConnectionProperty("Timeout") == null)
				{
					engine.SetConnectionProperty("Timeout", connString.Timeout.ToString());
				}

				if (engine.GetConnectionProperty("TypeDetectionScheme") == null)
				{
					engine.SetConnectionProperty("TypeDetectionScheme", connString.TypeDetectionScheme.ToString());
				}

				if (engine.GetConnectionProperty("UseConnectionPooling") == null)
				{
					engine.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
				}

				if (engine.GetConnectionProperty("User") == null)
				{
					engine.SetConnectionProperty("User", connString.User.ToString());
				}

				if (engine.GetConnectionProperty("UseSSL") == null)
				{
					engine.SetConnectionProperty("UseSSL", connString.UseSSL.ToString());
				}

				if (engine.GetConnectionProperty("Verbosity") == null)
				{
					engine.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
				}

				if (engine.GetConnectionProperty("Views") == null)
				{
					engine.SetConnectionProperty("Views", connString.Views.ToString());
				}

				// Undocumented properties are set unconditionally and last, so they overwrite any
				// documented setting with the same name.
				foreach (KeyValuePair<string, string> undocumentedProperty in connString.UndocumentedProperties)
                {
                    engine.SetConnectionProperty(undocumentedProperty.Key, undocumentedProperty.Value);
                }

                #endregion

                // The state is snapshotted before base.Open so that StateChange reports the
                // transition from the old state.
                ConnectionState previousState = (this).State;

                base.Open();

                if (previousState != this.State)
                {
                    OnStateChange(new StateChangeEventArgs(previousState, this.State));
                }
            }
            catch (ArgumentException)
            {
                // Argument and provider exceptions pass through unchanged; any other exception is
                // translated into the provider's error type.
                throw;
            }
            catch (DbException)
            {
                throw;
            }
            catch (Exception __ex__) {
                throw ProviderCore.Errors.TranslateEx(__ex__);
            }
        }

        /// <summary>
        /// Success is recorded only after a check returns, so a check that throws leaves rtk_pass
        /// false and runs again on the next call.
        /// </summary>
        internal void CheckLicense()
        {
            // success is cached, so this only calls into the library once
            if (!rtk_pass) {
                // also take connection string RTK value if it is provided
                if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk))
                {
                    // The connection string's key is used only when no key was supplied in any
                    // other way.
                    rtk = connString.RTK;
                }
                if (ProviderCore.LicenseInit.IsInitialized()) {
                    ProviderCore.LicenseInit.Check(15, typeof(MongoDBConnection), rtk, ref daysLeft);

                    // For example, daysLeft 12 sets the engine warning; 0, 45 or the initial -1
                    // leave it unset.
                    if (daysLeft > 0 && daysLeft <= 30)
                    {
   	                    engine.LicenseWarning = 50;
                    }
                }
                else {
                    // When the license library is not initialized, the wrapper checks the key
                    // instead and no expiry warning is set.
                    ProviderCore.LicenseCheckWrapper.Check(15, typeof(MongoDBConnection), rtk, ref daysLeft);
                }
                rtk_pass = true;
            }
        }

        public Hashtable GetLastResult()
        {
            // Returns the result table that the base class kept from the last operation.
            return FetchLastResult();
        }

        /// <summary>
		/// Tests the current connection.
		/// </summary>
		public void TestConnection()
        {
            // Delegates to the base class check.
            TestConnectionCore();
        }

        /// <summary>
		/// Provides a generic interface for setting config properties.
		/// </summary>
		public new void SetConnectionProperty(string name, object value)
        {
            // Hides the base member and writes through engine.SetProperty, which is a different
            // call from the SetConnectionProperty calls in Open.
            engine.SetProperty(name, value);
        }

        #region DbConnection overrides

        public override DataTable GetSchema()
        {
            // With no argument, the schema collection that lists the available collections is
            // returned.
            return GetSchema(ProviderCore.SchemaNames.COLLECTIONS);
        }

        public override DataTable GetSchema(string collection)
        {
            // Equivalent to calling with no restrictions.
            return GetSchema(collection, null);
        }

        public override DataTable GetSchema(string collection, string[] restrictions)
        {
            try
            {
                // Provider exceptions pass through unchanged; others are translated.
                return GetSchemaCore(collection, restrictions);
            }
            catch (DbException)
            {
                throw;
            }
            catch (Exception __ex__) {
                throw ProviderCore.Errors.TranslateEx(__ex__);
            }
        }
        #endregion

        #region Transaction Support

        public virtual new void CommitTransaction()
        {
            // With SupportTransaction off this returns silently and commits nothing.
            if (ProviderCore.GlobalSettings.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false))
            {
                try
                {
                    // A closed connection raises error 201, which is then passed through
                    // TranslateEx like any other failure.
                    if (State != ConnectionState.Open)
                        throw ProviderCore.Errors.ErrorForCode(201);

                    engine.CommitTransaction();
                }
                catch (Exception __ex__) {
                    throw ProviderCore.Errors.TranslateEx(__ex__);
                }
            }
        }

        public virtual new void RollbackTransaction()
        {
            // Mirrors CommitTransaction: silent when SupportTransaction is off, and error 201 when
            // the connection is closed.
            if (ProviderCore.GlobalSettings.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false))
            {
                try
                {
                    if (State != ConnectionState.Open)
                        throw ProviderCore.Errors.ErrorForCode(201);

                    engine.RollbackTransaction();
                }
                catch (Exception __ex__) {
                    throw ProviderCore.Errors.TranslateEx(__ex__);
                }
            }
        }

        #endregion // Transaction Support

        /// <summary>
		///Implements a generic interface for execution/retrieval of configuration properties.
		/// </summary>
		public new string Config(string config)
        {
            // The raw string is parsed into ConfigArguments, and the base class executes it and
            // returns its result as a string.
            ProviderCore.ConfigArguments config_args = new ProviderCore.ConfigArguments(config);
            return ExecuteConfig(config_args);
        }
        #endregion

        public static void ClearPool(MongoDBConnection connection)
        {
            // A null connection or a missing pool instance makes this a no-op; otherwise only the
            // entry for this connection's pool key is released.
            if (connection != null)
            {
                if (ProviderCore.ConnectionPool.Instance != null)
                    ProviderCore.ConnectionPool.Instance.ReleaseConn(connection.GetPoolKey());
            }
        }

        public static void ClearAllPools()
        {
            // A missing pool instance makes this a no-op; otherwise every pooled connection is
            // cleared.
            if (ProviderCore.ConnectionPool.Instance != null)
                ProviderCore.ConnectionPool.Instance.ClearAll();
        }

        public object Clone()
        {
            // A non-null rtk sends the clone down the explicit-key path of the constructor; with a
            // null rtk the clone is validated through LicenseManager again.
            return new MongoDBConnection(this.ConnectionString, rtk);
        }
    }

	internal sealed class MongoDBConnectionExtraValues : LicenseProvider
	{
        /// <summary>
        /// A null context yields no license. At run time a saved key produces a license at once;
        /// otherwise a key is fetched and saved into the context, and an empty LicenseGlue is
        /// returned whether or not a key was found.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
            int daysLeft = 0;
            ProviderCore.LicenseGlue lic = null;

            if (null == context)
            {
                return null;
            }

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string savedKey = context.GetSavedLicenseKey(type, null);
                if (savedKey != null)
                {
                    // The key is encoded with the system default encoding and a trailing NUL
                    // character is appended before it is wrapped.
                    lic = new ProviderCore.LicenseGlue(System.Text.Encoding.Default.GetBytes(savedKey + (char)0));
                    // The cast assumes the instance is a MongoDBConnection; any other type throws
                    // InvalidCastException, and a null instance throws NullReferenceException when
                    // the key is assigned.
                    MongoDBConnection c = (MongoDBConnection) instance;
                    // Pushes the saved key into the connection's cached key, so the RuntimeLicense
                    // getter returns it without fetching.
                    c.RuntimeLicense = savedKey;
                }
                if (lic != null)
                {
                    return lic;
                }
            }

            string rtk = null;
            try
            {
                if (ProviderCore.LicenseInit.IsInitialized()) {
                    // Both branches ask for a key with the same code and fill daysLeft by ref; any
                    // failure leaves rtk null.
                    rtk = ProviderCore.LicenseInit.GetKey(1, type, ref daysLeft);
                } else {
                    rtk = ProviderCore.LicenseCheckWrapper.GetKey(1, type, ref daysLeft);
                }
            }
            catch (Exception)
            {
            }

            if (rtk != null)
            { 
                // The key is saved only when one was obtained, so a later runtime call can find it
                // through GetSavedLicenseKey.
                context.SetSavedLicenseKey(type, rtk);
            }

            return new ProviderCore.LicenseGlue(null);
        }
    }
    /// <summary>
    /// Kept out of COM; the editor forwards to the base implementation with 0 as the first
    /// argument.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    
    public class AboutMongoDBConnectionTypeEditor : ProviderCore.AboutTypeEditorBase
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return EditValue(0, context, provider, value);
        }        
    }
}
