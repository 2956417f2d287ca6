/*
 * Implements the ADO.NET connection for Azure Cosmos DB on top of a shared ConnectionBase. The raw
 * connection string is kept in aby and parsed into a CosmosDBConnectionStringBuilder when needed.
 * The builder's settings are copied into the abz property map, and the map is then handed to a
 * native handle (abx) that is created lazily in Initialize. Open and Close delegate to the base
 * class and raise StateChange only when State actually changes. The runtime license key can come
 * from a constructor argument, the RuntimeLicense property, the connection string or the native
 * handle, and ValidateLicense resolves it in that order.
 */
namespace System.Data.CData.CosmosDB
{
	/// <summary>
	///   Represents a connection to a CosmosDB instance.
	/// </summary>
	[System.ComponentModel.LicenseProviderAttribute(typeof(CosmosDBConnectionExtraValues))]
	[System.ComponentModel.Designer("System.Data.CData.CosmosDB.CosmosDBConnectionDesigner, System.Data.CData.CosmosDB.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	[System.ComponentModel.ToolboxItem("System.Data.CData.CosmosDB.CosmosDBConnectionToolboxItem, System.Data.CData.CosmosDB.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public partial class CosmosDBConnection : CosmosDb.Metadata.ConnectionBase, System.Data.IDbConnection, System.IDisposable, System.ICloneable
	{
		/// <summary>
		/// Runtime license key. It is set by the constructor, by the RuntimeLicense setter or by
		/// ValidateLicense, and Clone passes it to the copy, which validates it again in its
		/// constructor.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds only the transaction most recently returned by BeginTransaction. Close disposes it
		/// and sets the field to null before closing the base connection.
		/// </summary>
		private CosmosDBTransaction _transaction = null;
		private System.ComponentModel.License lob;
		private static readonly object licenseManagerLock = new Object();
	
		/// <summary>
		/// The getter returns a fixed string and the setter discards what it is given, so reading
		/// after any assignment still yields the constant.
		/// </summary>
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.Editor(typeof(AboutCosmosDBConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
			[System.ComponentModel.DefaultValue("CData ODBC Driver for Azure Cosmos DB 2022 - www.cdata.com")]
			[System.ComponentModel.ParenthesizePropertyName(true)]
		public string About
		{
			get
			{
				return "CData ADO.NET Provider for Azure Cosmos DB 2022 [Build 8322]";
			}
			set { }
		}
		

		
		/// <summary>
		/// A static constructor runs once per type, before the first instance is created or any
		/// static member is used. The culture name "en" is therefore passed before any connection
		/// work starts.
		/// </summary>
		static CosmosDBConnection()
		{
			CosmosDb.Metadata.ProviderCulture.D("en");
		}

		/// <summary>
		///   Initializes a new instance of a CosmosDBConnection object.
		/// </summary>
		public CosmosDBConnection()
			: this("")
		{ }

		/// <summary>
		///   Initializes a new instance of a CosmosDBConnection object with the specified parameters.
		/// </summary>
		public CosmosDBConnection(ZenraRa.CosmosDBConnectionStringBuilder settings)
			: this(settings.ConnectionString, null)
		{ }
		
		/// <summary>
		///   Initializes a new instance of a CosmosDBConnection object with the specified parameters.
		/// </summary>
		public CosmosDBConnection(ZenraRa.CosmosDBConnectionStringBuilder settings, string rtk)
			: this(settings.ConnectionString, rtk)
		{ }

		/// <summary>
		///   Initializes a new instance of a CosmosDBConnection object with the specified connection string.
		/// </summary>
		/// <param name='connectionString'>the connection used to open the CosmosDB instance.</param>
		public CosmosDBConnection(string connectionString)
			: this(connectionString, null)
		{ }

		/// <summary>
		/// Cached parsed builder, null until the ConnString getter first runs. ValidateLicense
		/// reads its RTK directly, so it expects ConnString to have been read already, which
		/// InitializeProperties does.
		/// </summary>
		internal ZenraRa.CosmosDBConnectionStringBuilder connString = null;
		
		/// <summary>
		/// Becomes true once LicenseValidator.l returns without throwing, either in the constructor
		/// or in ValidateLicense. After that, ValidateLicense skips resolving and validating the
		/// key again.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Starts at -1 and is filled by reference by LicenseValidator.l. ValidateLicense treats
		/// any value of zero or less as requiring the protocol and license-type checks.
		/// </summary>
		private int daysLeft = -1;

		/// <summary>
		///   Initializes a new instance of a CosmosDBConnection object with the specified connection string.
		/// </summary>
		/// <param name='connectionString'>the connection used to open the CosmosDB instance.</param>
        public CosmosDBConnection(string connectionString, string rtk)
        {
			// The raw string is kept unparsed. It is the value used for lookups in
			// ConnectionPoolManager by ConnString, Open and ClearPool.
			this.aby = connectionString;
			
			// A null key skips validation entirely, which is what every other constructor does by
			// passing null. An empty string is not null, so it is still sent to the validator
			// here.
			if (rtk != null) {
				this.rtk = rtk;
				// If the validator throws, the exception leaves the constructor, no instance is
				// produced and rtk_pass is never set.
				CosmosDb.Metadata.LicenseValidator.l(15, typeof(CosmosDBConnection), rtk, ref daysLeft);
				rtk_pass = true;
			}
		}

	    /// <summary>
        ///   A informational event passed on from the connection.
        /// </summary>
        public event CosmosDb.Metadata.ConnectionBase.LogEventHandler Log
        {
			// Handlers are combined into the abt multicast delegate held by the base class.
			add { abt += value; }
			remove {
				abt -= value;
				// The native handle is called with a null LogEntry only when the last handler has
				// been removed and a handle already exists. Removing handlers before Initialize
				// has run does nothing more than update abt.
				if (abt == null && abx != null)
					abx.l((CosmosDb.Metadata.LogEntry)null);
			}
        }
        
        /// <summary>
		/// Subscribe/Unsubscribe to SyncTransform events.
		/// </summary>
		public event System.Data.CData.CosmosDB.SyncTransformEventHandler SyncTransformSchema
		{
			// Delegate.Combine with a null current value simply returns the new handler.
			// Delegate.Remove of a handler that is not present leaves the list unchanged, and
			// removing the last one yields null.
			add { n = (System.Data.CData.CosmosDB.SyncTransformEventHandler)System.Delegate.Combine(n, value); }
			remove { n = (System.Data.CData.CosmosDB.SyncTransformEventHandler)System.Delegate.Remove(n, value); }
		}


				/// <summary>
				/// Hidden from property browsers. The getter can still fall back to the validator
				/// when no key has been set.
				/// </summary>
				[System.ComponentModel.Category("CosmosDB")]
				[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
				[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
				[System.ComponentModel.Browsable(false)]
				[System.ComponentModel.DefaultValue("")]
				public string RuntimeLicense
				{
					get
					{
						// A non-empty cached key is returned without consulting the validator
						// again.
						if(rtk != null && rtk.Length > 0)
							return rtk;
						
						// The validator's result replaces rtk and the out count in n is discarded.
						// Any exception is swallowed, so the getter returns an empty string
						// instead of throwing.
						try
						{
							int n = 0;
							rtk = CosmosDb.Metadata.LicenseValidator.o(15, typeof(System.Data.CData.CosmosDB.CosmosDBConnection), ref n);
						}
						catch (Exception)
						{
						}

						// A null key is reported as "" so callers never receive null.
						return (rtk == null ? "" : rtk);
					}
					set
					{
						// Null or empty assignments keep the previous key.
						if (value != null && value.Length > 0)
						rtk = value;

						// "-" first passes the length check and is stored, then this line clears
						// it to null. Assigning "-" therefore resets the key, and the next get
						// asks the validator again.
						if ("-".Equals(value)) rtk = null;
					}
				}

				public bool CheckRuntimeLicense
				{
					get
					{
						// Maps the validator's integer result to a bool, where any nonzero value
						// means true.
						if (CosmosDb.Metadata.LicenseValidator.J(15, rtk) != 0)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				
						
		/// <summary>
		/// When connString is null, the ConnectionInfo found for aby is checked first, and its bgn
		/// builder is cached and returned if present. In every other case, including when
		/// connString is already set, a new builder is parsed from aby and stored. Later reads
		/// therefore reflect the current aby.
		/// </summary>
		internal override System.Data.Common.DbConnectionStringBuilder ConnString
		{
			get {
				if (this.connString == null) {
					CosmosDb.Metadata.ConnectionInfo connston = CosmosDb.Metadata.ConnectionPoolManager.g().x(aby);
					if (connston != null && connston.bgn != null) {
						connString = (ZenraRa.CosmosDBConnectionStringBuilder)connston.bgn;
						return connString;
					}
				}
				this.connString = new ZenraRa.CosmosDBConnectionStringBuilder(this.aby);
			return this.connString;
			}
		}

		/// <summary>
		/// The getter returns the builder's own ConnectionString, which can differ in form from the
		/// raw string originally assigned.
		/// </summary>
		public override string ConnectionString
		{
			get { 
				ZenraRa.CosmosDBConnectionStringBuilder cs = (ZenraRa.CosmosDBConnectionStringBuilder)this.ConnString;
				string connstr = cs.ConnectionString;
				return connstr;
			}
			// t() runs before the new raw string is stored. The value is parsed only when
			// ConnString is next read.
			set {
			   this.t();
			   aby = value; }
		}

		internal override CosmosDb.Metadata.ConnectionHandle DataConnection
		{
			// The first access calls Initialize, which fills abz and creates abx. Every member
			// reached through DataConnection can therefore create the native handle even if Open
			// was never called.
			get {
				if (abx == null) Initialize();
				return abx; 
			}
		} 

		/// <summary>
		/// Returns the amount of time to wait for a command execution.
		/// </summary>
		public override int ConnectionTimeout
		{
			// Goes through DataConnection, so reading the timeout on a fresh connection triggers
			// Initialize.
			get { return DataConnection.oJ(); }
		}

		/// <summary>
		///  Returns the Name of the CosmosDB instance.
		/// </summary>
		public override string Database
		{
			get { return DataConnection.Gh(); }
		}

		/// <summary>
		///   Returns the DataSource of the CosmosDB instance.
		/// </summary>
		public override string DataSource
		{
			// Comes from DriverSettings, not from the account being connected to.
			get { return CosmosDb.Metadata.DriverSettings.ProductName; }
		}

		protected override System.Data.Common.DbProviderFactory DbProviderFactory
		{
			// Gives DbConnection callers the same shared factory instance that ProviderFactory
			// exposes.
			get { return ProviderFactory; }
		}

		/// <summary>
		///  Returns the CosmosDBProviderFactory for the connection.
		/// </summary>
		public CosmosDBProviderFactory ProviderFactory
		{
			get { return CosmosDBProviderFactory.Instance; }
		}

		/// <summary>
		///   Returns the Version of the CosmosDB instance.
		/// </summary>
		public override string ServerVersion
		{
			// A fixed string that is not read from the server.
			get { return "22.0.8322.0"; }
		}

		/// <summary>
		///   Returns the ConnectionState of the CosmosDB instance.
		/// </summary>
		public override System.Data.ConnectionState State
		{
			// Reading State never creates the handle. With no handle the result is Closed, and
			// otherwise it is Open only when abx.V() returns true.
			get { return (abx != null && abx.V()) ? ConnectionState.Open : ConnectionState.Closed; }
		}
		
		protected override System.Data.Common.DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
		{
			// Routes DbConnection.BeginTransaction callers through the typed BeginTransaction
			// below, so both paths share the same open-and-track logic.
			return this.BeginTransaction(isolationLevel);
		}

		/// <summary>
		///   Registers a stored proceduer.
		/// </summary>
		public static new void RegisterFunction(CosmosDb.Metadata.ProviderFunction function)
		{
			// Static and declared new, so it hides any base-class member with the same name and
			// needs no connection instance.
			CosmosDb.Metadata.FunctionRegistry.s(function);
		}

		/// <summary>
		///   Transaction method (indirectly calls IDbConnection.BeginTransaction).
		///   Begins a database transaction with the specified CosmosDBTransaction.BeginTransaction. 
		/// </summary>
		/// <param name="isolationLevel">One of the System.Data.IsolationLevel values.</param>
		/// <returns>An object representing the new transaction.</returns>
		public CosmosDBTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel)
		{
			try {
				// Opens the connection first if needed, so a transaction can be started on a
				// closed connection.
				if (this.State != System.Data.ConnectionState.Open) Open();
				// When abx.QG returns true for RAW.Y, the isolation level is cast to its int
				// value, passed to abx.f and followed by abx.z before the transaction is built
				// with that level. Otherwise the transaction is built without a level and the
				// handle receives no calls.
				if (abx.QG(CosmosDb.Metadata.RAW.Y, false)) {
					abx.f((int) isolationLevel);
					abx.z();
					_transaction = new CosmosDBTransaction(this, isolationLevel);
				} else {
					_transaction = new CosmosDBTransaction(this);
				}
			} catch (Exception e) { throw CosmosDb.Metadata.ExceptionMapper.i(e); }
							// The same object stays referenced by _transaction, so a later Close
							// disposes it.
							return _transaction;
		}

		/// <summary>
		///   Not Implemented.
		/// </summary>
		public override void EnlistTransaction(System.Transactions.Transaction transaction)
		{ }
		

		/// <summary>
		///   Not Implemented.
		/// </summary>
		public override void ChangeDatabase(string databaseName)
		{ }
		
		/// <summary>
		///   Closes the database connection.
		/// </summary>
		public override void Close()
		{
			try
			{
				// The transaction is disposed before base.Close runs, so it never outlives the
				// connection that Close tears down.
				if (_transaction != null)
				{
					_transaction.Dispose();
					_transaction = null;
				}

				// Captures State before and after base.Close. Closing a connection that is already
				// closed leaves both equal, so no StateChange event fires.
				System.Data.ConnectionState originalState = State;
				base.Close();
				if (originalState != State)
					OnStateChange(new System.Data.StateChangeEventArgs(originalState, State));
			}
			catch (Exception e)
			{
				// Failures from the transaction's Dispose or from base.Close are rethrown in the
				// form ExceptionMapper.i produces.
				throw CosmosDb.Metadata.ExceptionMapper.i(e);
			}
		}

		protected override System.Data.Common.DbCommand CreateDbCommand()
		{
			// Commands start with empty text and are bound to this connection. The typed
			// CreateCommand below builds them the same way.
			System.Data.Common.DbCommand command = new CosmosDBCommand("", this);
			return command;
		}

		/// <summary>
		///   Creates a CosmosDBCommand object and sets the CosmosDBConnection.
		/// </summary>
		public new CosmosDBCommand CreateCommand()
		{
			CosmosDBCommand command = new CosmosDBCommand("", this);
			return command;
		}

		/// <summary>
		///   Opens a database connection with the property settings specified by the ConnectionString.
		/// </summary>
		public override void Open()
		{
			// Returns early with no event when already open.
			if (State == ConnectionState.Open) return;
			try
			{
				// The properties are copied from the builder only when no ConnectionInfo is found
				// for aby. When one is found, abz is left as it is before base.Open runs.
				var b = CosmosDb.Metadata.ConnectionPoolManager.g().x(aby);
				if (b == null) InitializeProperties();

				ConnectionState originalState = State;
				base.Open();
				// StateChange fires only if base.Open actually changed State, for example from
				// Closed to Open.
				if (originalState != State)
					OnStateChange(new System.Data.StateChangeEventArgs(originalState, State));
			}
			catch (ArgumentException)
			{
				// ArgumentException and DbException are rethrown as they are, keeping their stack
				// traces. Every other exception is converted by ExceptionMapper.i.
				throw;
			}
			catch (System.Data.Common.DbException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw CosmosDb.Metadata.ExceptionMapper.i(e);
			}
		}

		/// <summary>
		/// Called by DataConnection when abx is null.
		/// </summary>
		internal override void Initialize()
		{
			// abz must be filled before the new handle receives it through abx.g.
			// InitializeProperties never overwrites existing keys, so a second call keeps the
			// first values.
			InitializeProperties();
			abx = new CosmosDb.Metadata.NativeConnection(CosmosDb.Metadata.DriverSettings.Edition);
			abx.g(abz);
		}

		/// <summary>
		/// Needs both abx and connString to be set before it is called.
		/// </summary>
		internal void ValidateLicense()
		{
			// The key is resolved in order: an rtk already held, then connString.RTK, then the
			// value abx.dv returns for "rtk". A later source is consulted only while the key is
			// still null or empty.
			if (!this.rtk_pass) {
				if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk)) {
					rtk = connString.RTK;
				}
				if (String.IsNullOrEmpty(rtk)) {
					rtk = abx.dv("rtk");
				}

				if (!rtk_pass) {
					try {
						// On success rtk_pass is set, so later calls skip straight to the daysLeft
						// check.
						CosmosDb.Metadata.LicenseValidator.l(15, typeof(System.Data.CData.CosmosDB.CosmosDBConnection), rtk, ref daysLeft);
						rtk_pass = true;
					}
					catch (Exception e) {
						// Before the validation exception is rethrown, its message is written to
						// the log file named by the handle, if ConnectionStringUtil.cI does not
						// reject that name. Any failure while writing is swallowed, so the caller
						// always receives the original exception through throw.
						string logfile = abx.dv("logfile");
						if (!CosmosDb.Metadata.ConnectionStringUtil.cI(logfile)) {
							try {
								CosmosDb.Metadata.LogManager.c(logfile).x(0, "Error validating license: " + e.Message);
							} catch (Exception) { }
						}
						throw;
					}
				}
			}
			// This check runs even when rtk_pass was set by the constructor. For example, with
			// daysLeft at 0, a protocol matching "MySQL" and license type "PRO", no exception is
			// thrown, but the same type with "TDS" throws. Any other protocol value, including an
			// empty one, always throws.
			if (daysLeft <= 0)
			{
				string LicenseType = CosmosDb.Metadata.LicenseValidator.R();
				string sch = this.Config("SqlBrokerDaemonProtocol");
				// "TDS" accepts only the types ENT, SRRF or 1SRV. The "MySQL" branch below also
				// accepts PRO.
				if (CosmosDb.Metadata.ConnectionStringUtil.jA("TDS", sch))
				{
					if(!("ENT".Equals(LicenseType) || "SRRF".Equals(LicenseType) || "1SRV".Equals(LicenseType)))
						throw CosmosDb.Metadata.LicenseExceptionFactory.Y("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Azure Cosmos DB 2022");
				}
				else if (CosmosDb.Metadata.ConnectionStringUtil.jA("MySQL", sch))
				{
					if(!("PRO".Equals(LicenseType) || "ENT".Equals(LicenseType) || "SRRF".Equals(LicenseType) || "1SRV".Equals(LicenseType)))
						throw CosmosDb.Metadata.LicenseExceptionFactory.Y("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Azure Cosmos DB 2022");
				}
				else {
					throw CosmosDb.Metadata.LicenseExceptionFactory.Y("LicenseException", "These are internal classes not to be used directly.");
				}
			}
		}

		/// <summary>
		///  Returns the server side warnings.
		/// </summary>
		public System.Collections.Hashtable GetLastResult()
		{
			var res = F();
			return res;
		}

		/// <summary>
		///  Tests the connection, returns true if successful.
		/// </summary>
		public void TestConnection()
		{
			K();
		}

		/// <summary>
		///  Sets an undocumented connection property.
		/// </summary>
		public void SetConnectionProperty(string name, object value)
		{
			// The value is stored in abz under the key ConnectionStringUtil.ca produces.
			// InitializeProperties skips names whose ca key is already present, so a value set
			// before the first Open or Initialize takes precedence over the connection string.
			abz.l(CosmosDb.Metadata.ConnectionStringUtil.ca(name), value);
			// Names starting with "_modify_" are also forwarded to a live handle as strings.
			// Because concatenating null with "" gives "", a null value reaches the handle as an
			// empty string.
			if (abx != null && name.StartsWith("_modify_"))
				abx.ht(CosmosDb.Metadata.ConnectionStringUtil.ca(name), value + "");
		}

		/// <summary>
		///   Returns one of the following schema information for the CosmosDB instance: Databases, Columns, Indexes, Keys, Tables, Procedures.
		/// </summary>
		/// <returns>
		///   A DataTable containing the schema information requested.
		/// </returns>
		public override System.Data.DataTable GetSchema()
		{
			// Uses SchemaCollections.m as the default collection name.
			return GetSchema(CosmosDb.Metadata.SchemaCollections.m);
		}

		/// <summary>
		///   Returns one of the following schema information for the CosmosDB instance: Databases, Columns, Indexes, Keys, Tables, Procedures.
		/// </summary>
		/// <returns>
		///   A DataTable containing the schema information requested.
		/// </returns>
		public override System.Data.DataTable GetSchema(string collection)
		{
			// Passes null restrictions, which leaves the filtering choice to p.
			return GetSchema(collection, null);
		}

		/// <summary>
		///   Returns one of the following schema information for the CosmosDB instance: Databases, Columns, Indexes, Keys, Tables, Procedures.
		/// </summary>
		/// <param name="collection">the collection you would like schema information on.</param>
		/// <param name="restrictions">an array of string restrictions used to filter metadata collections according to the collection requested.</param>
		/// <returns>Caller owns object and should call Dispose when finished</returns>
		public override System.Data.DataTable GetSchema(string collection, string[] restrictions)
		{ try {
				// A DbException from p passes through unchanged, and anything else is rethrown in
				// the form ExceptionMapper.i produces.
				return p(collection, restrictions);
		}
			catch (System.Data.Common.DbException) { throw; }
			catch (Exception e) { throw CosmosDb.Metadata.ExceptionMapper.i(e); }
		}

		/// <summary>
		///   Gets a connection config setting.
		/// </summary>
		/// <param name="config">Configuration Setting Name.</param>
		public string Config(string config)
		{
			// The name is wrapped in a ConfigKey before lookup. ValidateLicense uses this same
			// method to read "SqlBrokerDaemonProtocol".
			var s = new CosmosDb.Metadata.ConfigKey(config);
			string result = f(s);
			return result;
		}
		
		/// <summary>
		///  Clears the associated connection pool.
		/// </summary>
		public static void ClearPool(CosmosDBConnection connection)
		{
			// A null connection is ignored. The pool is found through the connection's raw aby,
			// not its normalized ConnectionString.
			if (connection != null)
				CosmosDb.Metadata.ConnectionPoolManager.g().pp(connection.aby);
		}

		/// <summary>
		/// Clears all connections associated with this ADO.NET provider for a given provider.
		/// </summary>
		/// <remarks>Calling ClearAllPools could affect multiple applications.</remarks>
		public static void ClearAllPools()
		{
			CosmosDb.Metadata.ConnectionPoolManager.g().pF();
		}

		/// <summary>
		///  Supports the ICloneable Interface.
		/// </summary>
		public new object Clone()
		{
			// The copy receives the normalized ConnectionString and the current key, but no
			// transaction, handle or abz entries. A non-null key is validated again in the copy's
			// constructor and can throw there.
			object clone = new CosmosDBConnection(this.ConnectionString, rtk);
			return clone;
		}
		
		public System.Collections.Generic.List<CosmosDb.Metadata.ProviderWarning> GetWarnings()
		{
			System.Collections.Generic.List<CosmosDb.Metadata.ProviderWarning> warnings = null;
			return warnings;
		}

		public void ClearWarnings()
		{

		}

		/// <summary>
		///  Used to override the OAuth Session.
		/// </summary>
		public static void SetTokenStoreFactory(object factory)
		{
			// Null is rejected before anything is registered. The factory is wrapped in
			// TokenStoreAdapter and passed to the static ConnectionHandle.H, so this does not
			// depend on any connection instance.
			if (factory == null)
				throw new System.ArgumentNullException("Cannot assign null token store factory on connection");

			CosmosDb.Metadata.ConnectionHandle.H(new CosmosDb.Metadata.TokenStoreAdapter(factory));
		}
		
		/// <summary>
		/// Copies each known setting from the parsed builder into abz as its ToString form, but
		/// only when abz lacks the ca form of that name. Values already placed by
		/// SetConnectionProperty or by an earlier call therefore win. Keys are written in the cr
		/// form of the name.
		/// </summary>
		private void InitializeProperties()
		{
			var _pConnString = (ZenraRa.CosmosDBConnectionStringBuilder)this.ConnString;
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("AccountEndpoint"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("AccountEndpoint"), _pConnString.AccountEndpoint.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("AccountKey"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("AccountKey"), _pConnString.AccountKey.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("AuthScheme"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("AuthScheme"), _pConnString.AuthScheme.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("AutoCache"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("AutoCache"), _pConnString.AutoCache.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("AzureEnvironment"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("AzureEnvironment"), _pConnString.AzureEnvironment.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("AzureTenant"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("AzureTenant"), _pConnString.AzureTenant.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("BatchSize"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("BatchSize"), _pConnString.BatchSize.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("BrowsableSchemas"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("BrowsableSchemas"), _pConnString.BrowsableSchemas.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CacheConnection"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CacheConnection"), _pConnString.CacheConnection.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CacheDriver"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CacheDriver"), _pConnString.CacheDriver.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CacheLocation"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CacheLocation"), _pConnString.CacheLocation.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CacheMetadata"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CacheMetadata"), _pConnString.CacheMetadata.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CacheProvider"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CacheProvider"), _pConnString.CacheProvider.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CacheTolerance"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CacheTolerance"), _pConnString.CacheTolerance.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CalculateAggregates"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CalculateAggregates"), _pConnString.CalculateAggregates.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("CallbackURL"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("CallbackURL"), _pConnString.CallbackURL.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ConsistencyLevel"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ConsistencyLevel"), _pConnString.ConsistencyLevel.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("DefaultDomain"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("DefaultDomain"), _pConnString.DefaultDomain.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("EnableForeignKeyDetection"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("EnableForeignKeyDetection"), _pConnString.EnableForeignKeyDetection.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FirewallPassword"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FirewallPassword"), _pConnString.FirewallPassword.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FirewallPort"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FirewallPort"), _pConnString.FirewallPort.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FirewallServer"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FirewallServer"), _pConnString.FirewallServer.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FirewallType"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FirewallType"), _pConnString.FirewallType.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FirewallUser"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FirewallUser"), _pConnString.FirewallUser.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FlattenArrays"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FlattenArrays"), _pConnString.FlattenArrays.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("FlattenObjects"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("FlattenObjects"), _pConnString.FlattenObjects.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("GenerateSchemaFiles"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("GenerateSchemaFiles"), _pConnString.GenerateSchemaFiles.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("IncludeDualTable"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("IncludeDualTable"), _pConnString.IncludeDualTable.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("InitiateOAuth"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("InitiateOAuth"), _pConnString.InitiateOAuth.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("LimitKeySize"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("LimitKeySize"), _pConnString.LimitKeySize.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Location"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Location"), _pConnString.Location.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Logfile"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Logfile"), _pConnString.Logfile.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("LogModules"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("LogModules"), _pConnString.LogModules.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MapBigintToVarchar"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MapBigintToVarchar"), _pConnString.MapBigintToVarchar.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MapToInt"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MapToInt"), _pConnString.MapToInt.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MapToLongVarchar"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MapToLongVarchar"), _pConnString.MapToLongVarchar.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MapToWVarchar"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MapToWVarchar"), _pConnString.MapToWVarchar.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MaximumColumnSize"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MaximumColumnSize"), _pConnString.MaximumColumnSize.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MaxLogFileCount"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MaxLogFileCount"), _pConnString.MaxLogFileCount.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MaxLogFileSize"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MaxLogFileSize"), _pConnString.MaxLogFileSize.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MaxRows"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MaxRows"), _pConnString.MaxRows.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MaxThreads"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MaxThreads"), _pConnString.MaxThreads.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("MultiThreadCount"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("MultiThreadCount"), _pConnString.MultiThreadCount.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("OAuthClientId"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("OAuthClientId"), _pConnString.OAuthClientId.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("OAuthClientSecret"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("OAuthClientSecret"), _pConnString.OAuthClientSecret.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("OAuthGrantType"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("OAuthGrantType"), _pConnString.OAuthGrantType.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("OAuthVerifier"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("OAuthVerifier"), _pConnString.OAuthVerifier.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Offline"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Offline"), _pConnString.Offline.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Other"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Other"), _pConnString.Other.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Pagesize"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Pagesize"), _pConnString.Pagesize.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyAuthScheme"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyAuthScheme"), _pConnString.ProxyAuthScheme.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyAutoDetect"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyAutoDetect"), _pConnString.ProxyAutoDetect.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyExceptions"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyExceptions"), _pConnString.ProxyExceptions.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyPassword"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyPassword"), _pConnString.ProxyPassword.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyPort"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyPort"), _pConnString.ProxyPort.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyServer"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyServer"), _pConnString.ProxyServer.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxySSLType"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxySSLType"), _pConnString.ProxySSLType.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("ProxyUser"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("ProxyUser"), _pConnString.ProxyUser.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("PseudoColumns"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("PseudoColumns"), _pConnString.PseudoColumns.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Readonly"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Readonly"), _pConnString.Readonly.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("RowScanDepth"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("RowScanDepth"), _pConnString.RowScanDepth.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("RTK"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("RTK"), _pConnString.RTK.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Schema"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Schema"), _pConnString.Schema.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SeparatorCharacter"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SeparatorCharacter"), _pConnString.SeparatorCharacter.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SetPartitionKeyAsPK"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SetPartitionKeyAsPK"), _pConnString.SetPartitionKeyAsPK.ToString());
			// The key name for this entry comes from the font5anBJfw field instead of a literal,
			// and its value comes from SQLDBMSName.
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca(font5anBJfw))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr(font5anBJfw), _pConnString.SQLDBMSName.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SSLClientCert"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SSLClientCert"), _pConnString.SSLClientCert.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SSLClientCertPassword"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SSLClientCertPassword"), _pConnString.SSLClientCertPassword.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SSLClientCertSubject"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SSLClientCertSubject"), _pConnString.SSLClientCertSubject.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SSLClientCertType"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SSLClientCertType"), _pConnString.SSLClientCertType.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("SSLServerCert"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("SSLServerCert"), _pConnString.SSLServerCert.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Tables"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Tables"), _pConnString.Tables.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Timeout"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Timeout"), _pConnString.Timeout.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("TokenType"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("TokenType"), _pConnString.TokenType.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("TypeDetectionScheme"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("TypeDetectionScheme"), _pConnString.TypeDetectionScheme.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("UpperCaseIdentifiers"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("UpperCaseIdentifiers"), _pConnString.UpperCaseIdentifiers.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("UserDefinedViews"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("UserDefinedViews"), _pConnString.UserDefinedViews.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("UseRidAsPk"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("UseRidAsPk"), _pConnString.UseRidAsPk.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Verbosity"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Verbosity"), _pConnString.Verbosity.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("Views"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("Views"), _pConnString.Views.ToString());
			if(!abz.ContainsKey(CosmosDb.Metadata.ConnectionStringUtil.ca("WriteThroughputBudget"))) abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr("WriteThroughputBudget"), _pConnString.WriteThroughputBudget.ToString());
			// Undocumented properties are added last and without the ContainsKey check that guards
			// the named settings above.
			foreach (var kv in _pConnString.UndocumentedProperties)
				abz.l(CosmosDb.Metadata.ConnectionStringUtil.cr(kv.Key), kv.Value);
		}
	}
}
