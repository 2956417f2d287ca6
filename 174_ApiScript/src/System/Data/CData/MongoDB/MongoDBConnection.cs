/*
 * Implements an ADO.NET connection for a MongoDB provider on top of DataConnectionBase, together
 * with a license provider, a designer About editor, a schema source wrapper and a transaction
 * class. A connection stores its raw connection string in wd and parses it lazily through
 * ConnString, reusing a pooled builder when the pool manager has an entry for that string. Open,
 * or the first read of DataConnection, runs Initialize, which loads the properties into wp and
 * builds the session uz, and State, Database and ConnectionTimeout all read through that session.
 * BeginTransaction opens the connection if needed and returns a MongoDBTransaction whose Commit
 * and Rollback call back into the connection, and Close disposes any pending transaction before
 * closing.
 */
namespace System.Data.CData.MongoDB
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Security;
	using ZenraRa;
	using System.Collections.Generic;
	using ApiScript.Translation;
	using System.Collections.Concurrent;

	[ToolboxItem("System.Data.CData.MongoDB.MongoDBConnectionToolboxItem, System.Data.CData.MongoDB.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076"), LicenseProvider(typeof(MongoDBConnectionExtraValues)), Designer("System.Data.CData.MongoDB.MongoDBConnectionDesigner, System.Data.CData.MongoDB.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class MongoDBConnection : DataConnectionBase, IDbConnection, IDisposable, ICloneable
	{
		/// <summary>
		/// Set by the ConnString getter; ReadSchema reads its RTK value when no key has passed
		/// validation yet.
		/// </summary>
		internal MongoDBConnectionStringBuilder connString = null;

		/// <summary>
		/// Runtime key, taken from the constructor, the RuntimeLicense setter, the connection
		/// string's RTK value or the session's "rtk" property.
		/// </summary>
		private string rtk;
/// <summary>
/// Becomes true only when LicenseManager.K returns without throwing, in the constructor or in
/// ReadSchema; after that, ReadSchema skips the key lookup.
/// </summary>
private bool rtk_pass = false;
        /// <summary>
        /// Starts at -1 and is passed by ref to LicenseManager.K and ServerInfo.W; ReadSchema
        /// applies the server flavor checks only while it is zero or below.
        /// </summary>
        private int daysLeft = -1;
		/// <summary>
		/// Holds the last transaction from BeginTransaction; Close disposes and clears it.
		/// </summary>
		private MongoDBTransaction _transaction;

		private License lob = null;
		private static readonly object licenseManagerLock = new object();

		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutMongoDBConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[DefaultValue("CData ODBC Driver for MongoDB 2024 - www.cdata.com")]
		public string About { 
			// The getter returns fixed text and the setter keeps nothing, so designer edits never
			// change the shown value.
			get { 
				return "CData ADO.NET Provider for MongoDB 2024 [Build 9175]";
			} set {
		} 
		}

		static MongoDBConnection() {
			ResourceLocalizer.c("en");
		}

		public MongoDBConnection() : this("") { }

		public MongoDBConnection(MongoDBConnectionStringBuilder settings) : this(settings.ConnectionString, null) { }

		public MongoDBConnection(MongoDBConnectionStringBuilder settings, String rtk) : this(settings.ConnectionString, rtk) { }

		public MongoDBConnection(string connectionString) : this(connectionString, null) { }

		/// <summary>
		/// The string is stored unparsed; parsing waits until ConnString is read. A non-null key is
		/// checked at once, and any exception from that check leaves the constructor with rtk_pass
		/// still false.
		/// </summary>
		public MongoDBConnection(string connectionString, String rtk) {
			wd = connectionString;
bool rkp = false;
if (rtk != null) {
    this.rtk = rtk;
            ApiScript.Translation.LicenseManager.K(15, typeof(MongoDBConnection), rtk, rkp, ref daysLeft);
            rtk_pass = true;
}
		}

		public event DataConnectionBase.ConnectionLogHandler Log {
			add {
				rj += value;
			}
			remove {
				rj -= value;
				if (rj == null && uz != null) {
					uz.Op(null);
				}
			}
		}

		/// <summary>
		/// Handlers are kept as one multicast delegate in ta, so a handler added twice runs twice
		/// until it is removed twice.
		/// </summary>
		public event SyncTransformEventHandler SyncTransformSchema {
			add {
				ta = Delegate.Combine(ta, value);
			}
			remove {
				ta = Delegate.Remove(ta, value);
			}
		}

		[Category("MongoDB")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty stored key wins; otherwise LicenseManager.j is asked on each read and
			// its result cached in rtk, and any exception is swallowed so the getter returns ""
			// instead of throwing.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					// This local shadows the field, so the field daysLeft is not changed here.
					int daysLeft = 0;
                    rtk = ApiScript.Translation.LicenseManager.j(15, typeof(MongoDBConnection), ref daysLeft);
				}
				catch (Exception){}

				return (rtk == null) ? "" : rtk;
			}
			// null and "" leave the key as it is; the single string "-" is stored and then cleared
			// to null, so the next getter read looks a key up again.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if ("-".Equals(value)) {
					rtk = null;
				}
			}
		}

		public bool CheckRuntimeLicense {
			get {
				// Only a zero result counts as valid; every other result gives false.
				int res = ApiScript.Translation.LicenseManager.q(15, rtk);
				if (res == 0) { return true; }
				return false;
			}
		}

		/// <summary>
		/// On the first read, a pooled ConnectionInfo for the same string supplies its builder if
		/// it has one, otherwise wd is parsed; once connString is set, each read parses wd again,
		/// so a new ConnectionString shows through.
		/// </summary>
		internal override DbConnectionStringBuilder ConnString {
			get {
				if (connString == null) {
					ConnectionInfo cfo = ConnectionPoolManager.v().s(wd);
					if (cfo != null && cfo.K != null) {
						connString = (MongoDBConnectionStringBuilder)cfo.K;
						return connString;
					}
					connString = new MongoDBConnectionStringBuilder(wd);
					return connString;
				}
				connString = new MongoDBConnectionStringBuilder(wd);
				return connString;
			}
		}

		public override string ConnectionString {
			get { return ((MongoDBConnectionStringBuilder)ConnString).ConnectionString; }
			set {
				// G() runs before the new string is stored, so it still sees the previous wd.
				G();
				wd = value;
              }
		}

		internal override DataSession DataConnection {
			get {
				// The first access builds the session through Initialize, so reading Database or
				// ConnectionTimeout creates a session even on a closed connection.
				if (uz == null) {
					Initialize();
				}
				return uz;
			}
		}


		/// <summary>
		/// Gets the time to wait while trying to establish a connection before terminating the attempt and generating an error.
		/// </summary>
		/// <value>The time (in seconds) to wait for a connection to open. The default value is determined by the specific type of connection that you are using.</value>
		[Browsable(false), DesignOnly(true), DefaultValue(30)]
		public override int ConnectionTimeout {
			get { return DataConnection.qF(); }
		}

		/// <summary>
		/// Gets the name of the current database or the database to be used after a connection is opened.
		/// </summary>
		/// <value>The name of the current database or the name of the database to be used after a connection is opened. The default value is an empty string.</value>
		[Browsable(false), DesignOnly(true)]
		public override string Database {
			get { return DataConnection.CZ(); }
		}

		public override string DataSource {
			get { return DriverSettings.DisplayName; }
		}

		protected override DbProviderFactory DbProviderFactory {
			get { return ProviderFactory; }
		}

		public MongoDBProviderFactory ProviderFactory {
			get { return MongoDBProviderFactory.Instance; }
		}
		
		/// <summary>
		/// Gets a string that represents the version of the server to which the object is connected.
		/// </summary>
		/// <value>The version of the database. The format of the string returned depends on the specific type of connection you are using.</value>
		public override string ServerVersion {
			get { return "24.0.9175.0"; }
		}


		/// <summary>
		/// Indicates the state of the connection.
		/// </summary>
		/// <value>
		/// One of the <see cref="System.Data.ConnectionState"/> values.
		/// </value>
		public override System.Data.ConnectionState State {
			// Open only while a session exists and its y() returns true; a connection that was
			// never opened reports Closed.
			get { return uz != null && uz.y() ? ConnectionState.Open : ConnectionState.Closed; }
		}


		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
			return BeginTransaction(isolationLevel);
		}

		/// <summary>
		/// Registers a user-defined function
		/// </summary>
		/// <param name="function">The UDF to register</param>
		public static void RegisterFunction(ProviderFunction function)
		{
			FunctionRegistry.r(function);
		}

		/// <summary>
		/// Opens the connection first if needed. When uz.kk(SupportsTransactions, false) is true,
		/// the isolation level goes to the session and uz.v() runs before the transaction object is
		/// built; otherwise the returned transaction reports ReadCommitted and nothing is sent to
		/// the session. Any exception is wrapped by ExceptionWrapper.n.
		/// </summary>
		public MongoDBTransaction BeginTransaction(IsolationLevel isolationLevel) {
			try {
				if (this.State != ConnectionState.Open)
					this.Open();

				if(uz.kk(ConnectionOption.SupportsTransactions,false))
				{
				uz.OJ((int)isolationLevel);
				uz.v();
				_transaction = new MongoDBTransaction(this, isolationLevel);
				}
				else
				{
				_transaction = new MongoDBTransaction(this);
				}

			}
			catch (Exception ex) {
				throw ExceptionWrapper.n(ex);
			}
			return _transaction;
		}

		public override void EnlistTransaction(System.Transactions.Transaction transaction) { }

		public override void ChangeDatabase(string databaseName) { }

		/// <summary>
		/// Closes the connection to the server.
		/// </summary>
		public override void Close() {
			try {

				// The pending transaction is disposed first, and MongoDBTransaction.Dispose rolls
				// back one that is still open, so closing discards uncommitted work.
				if (_transaction != null) { _transaction.Dispose(); _transaction = null; }
				// State is captured before base.Close so that StateChange fires only when the
				// state actually changed; closing an already closed connection raises no event.
				ConnectionState currentState = State;
				base.Close();

				if (currentState != State)
				{
					OnStateChange(new StateChangeEventArgs(currentState, State));
				}

			}
			catch (Exception ex) { throw ExceptionWrapper.n(ex); }
		}

		protected override DbCommand CreateDbCommand() { return new MongoDBCommand("", this); }
		public MongoDBCommand CreateCommand() { return new MongoDBCommand("", this); }

public override void Open() {
    // Returns at once when already open, so repeated calls neither reopen nor raise StateChange.
    if (State == ConnectionState.Open) { return; }

    try
    {
        // Properties are loaded into wp only when the pool manager has no entry for this string.
        ConnectionInfo cfo = ConnectionPoolManager.v().s(wd);
        if (cfo == null)
            InitializeProperties();

        ConnectionState currentState = State;
        base.Open();
        if (currentState != State)
        {
            OnStateChange(new StateChangeEventArgs(currentState, State));
        }

    }
    catch (ArgumentException)
    {
        // ArgumentException and DbException pass through unchanged; only other exceptions are
        // wrapped.
        throw;
    }
    catch (DbException)
    {
        throw;
    }
    catch (Exception ex)
    {
        throw ExceptionWrapper.n(ex);
    }
}

		/// <summary>
		/// Properties are loaded before the session is created so that uz.A receives wp after
		/// InitializeProperties has written to it.
		/// </summary>
		internal override void Initialize() {
			InitializeProperties();
			uz = new ConnectionSession(DriverSettings.ProtocolName);
			uz.A(wp);
		}


		/// <summary>
		/// Resolves the key in order: an already set rtk, then the connection string's RTK, then
		/// the session's "rtk" property. It then checks the key once; on failure the message goes
		/// to the session's "logfile", if one is named, and the exception is rethrown. After that,
		/// while daysLeft is zero or below, Config("SqlBrokerDaemonProtocol") decides which server
		/// flavors are accepted.
		/// </summary>
		internal void ReadSchema() {
if (!rtk_pass) {
                if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
                    rtk = connString.RTK;
                }
                if (string.IsNullOrEmpty(rtk))
                {
                    rtk = uz.IS("rtk");
                }
                bool rkp = false;
                if (!rtk_pass) {
                    try {
                        ApiScript.Translation.LicenseManager.K(15, typeof(MongoDBConnection), rtk, rkp, ref daysLeft);
                        rtk_pass = true;
                    }
                    catch (Exception e) {
                        string logfile = uz.IS("logfile");
                        // Logging errors are swallowed so that the license exception is the one
                        // that propagates.
                        if (!StringHelper.JJ(logfile)) {
                            try {
                                LogWriter.v(logfile).s(0, "Error validating license: " + e.Message);
                            }
                            catch (Exception){}
                        }
                        throw;
                    }
                }
            }
            // For example, protocol TDS accepts flavors ENT, SRRF or 1SRV, and MySQL also accepts
            // PRO; any other protocol value, including an empty one, throws. When the protocol is
            // empty, ServerInfo is not consulted at all.
            if (daysLeft <= 0) {
                string sbdp = Config("SqlBrokerDaemonProtocol");
                string flvr = "";
                if (!StringHelper.JJ(sbdp)) {
                    string provider = "";
                    int instance = 0;
                    // daysLeft is passed by ref here as well, so this call can change it.
                    ServerInfo.W(out provider, out instance, ref daysLeft);
                    flvr = ServerInfo.D(provider);
                }

                if (StringHelper.SY("TDS", sbdp)) {
                    if (!"ENT".Equals(flvr) && !"SRRF".Equals(flvr) && !"1SRV".Equals(flvr)) { throw CommandException.v("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for MongoDB 2024"); }
                } else if (StringHelper.SY("MySQL", sbdp)) {
                    if (!"PRO".Equals(flvr) && !"ENT".Equals(flvr) && !"SRRF".Equals(flvr) && !"1SRV".Equals(flvr)) { throw CommandException.v("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for MongoDB 2024"); }
                } else {
                    throw CommandException.v("LicenseException", "These are internal classes not to be used directly.");
                }
            }
}

		public Hashtable GetLastResult() {
			return base.K();
		}

		public void TestConnection() {
			r();
		}

		public void Cancel() {
			M();
		}

		/// <summary>
		/// The value always goes into wp under the name transformed by StringHelper.vf. Only names
		/// starting with "_modify_", checked on the raw name, are also pushed to an existing
		/// session, converted by concatenation, so a null value becomes "".
		/// </summary>
		public void SetConnectionProperty(string name, object value) {
			wp.c(StringHelper.vf(name), value);

			if (uz != null && name.StartsWith("_modify_"))
			{
				uz.SY(StringHelper.vf(name), value + "");
			}
		}


		public override System.Data.DataTable GetSchema() {
			// With no collection name, the collection named by SchemaCollections.I is returned.
			return GetSchema(SchemaCollections.I);
		}
		public override System.Data.DataTable GetSchema(string collection) {
			return GetSchema(collection, null);
		}
		public override System.Data.DataTable GetSchema(string collection, string[] restrictions) {
			try {
				// DbException passes through unchanged; any other exception is wrapped.
				return K(collection, restrictions);
			} catch (DbException) {
				throw;
			} catch (Exception e) {
				throw ExceptionWrapper.n(e);
			}
		}

		/// <summary>
		/// Wraps the name in a ConfigReader and reads it through S; ReadSchema uses this to read
		/// SqlBrokerDaemonProtocol.
		/// </summary>
		public string Config(string config) {
			ConfigReader configure = new ConfigReader(config);
			return S(configure);
		}

		public static void ClearPool(MongoDBConnection connection) {
			// Passes this connection's stored string to the pool manager; a null connection does
			// nothing.
			if (connection != null) { ConnectionPoolManager.v().OJ(connection.wd); }
		}

		public static void ClearAllPools() {
			ConnectionPoolManager.v().Oa();
		}

		/// <summary>
		/// The clone gets the connection string and rtk but no event handlers, session or
		/// transaction; with a non-null key, its constructor checks the key again.
		/// </summary>
		public object Clone() { return new MongoDBConnection(ConnectionString, rtk); }

		public List<ProviderWarning> GetWarnings(){
			List<ProviderWarning> arr = null;
			return arr;
		}

		public void ClearWarnings() {

		}

		public static void SetTokenStoreFactory(object factory) {
            // Static, so no connection instance is needed; null is rejected before the factory is
            // wrapped in a TokenStoreAdapter.
            if(factory == null) { throw new ArgumentNullException("Cannot assign null token store factory on connection"); }
            DataSession.OO(new TokenStoreAdapter(factory));
		}

		public static void SetOAuthTokenRefresh(object refresher) {
            if (refresher == null) { throw new ArgumentNullException("Cannot assign null OAuth refresher on connection"); }
            DataSession.Ol(new OAuthRefresherAdapter(refresher));
		}

		/// <summary>
		/// xd is filled from the builder's UserInputProperties only when it is still null. The
		/// builder's property manager writes to wp first, and then each undocumented key is written
		/// to wp with its name transformed by StringHelper.vG.
		/// </summary>
		private void InitializeProperties() {
		    MongoDBConnectionStringBuilder cs = (MongoDBConnectionStringBuilder)ConnString;
			if (xd == null)
				xd = cs.UserInputProperties;

			cs.PropertyManagerInternal.O(wp);

			foreach (KeyValuePair<string, string> keyValue in cs.UndocumentedProperties) {
				wp.c(StringHelper.vG(keyValue.Key), keyValue.Value);
			}
		}


	}


	/// <summary>
	/// Named by the LicenseProvider attribute on MongoDBConnection. At runtime, a saved key becomes
	/// both the instance's RuntimeLicense and the returned LicenseData. Otherwise, and at design
	/// time, a key from LicenseManager.j is saved into the context and a LicenseData built from
	/// null is returned.
	/// </summary>
	internal sealed class MongoDBConnectionExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			// A null context yields null instead of a license.
			if (null == context) {
				return null;
			}

            int svg = 0;
			LicenseData lob = null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {}
				if (key != null) {
					// The key gets a trailing NUL character before it is encoded with
					// Encoding.Default.
					lob = new LicenseData(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((MongoDBConnection)instance).RuntimeLicense = key;
				}
				if (lob != null) {
					return lob;
				}
			}

			if (lob == null) {
				string str = null;
				try { 
                    str = ApiScript.Translation.LicenseManager.j(1, type, ref svg);
				} catch (Exception) {}
				if (str != null) {
					// Only a non-null key is saved; the returned LicenseData is built from null
					// either way.
					context.SetSavedLicenseKey(type, str);
				}
			}
			return new LicenseData(null);
		}
    }
}
namespace ApiScript.Translation
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutTypeEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// p1 and p2 keep 0 and null if LicenseManager.E throws. p1 picks a letter counting from
		/// 'A', so 0 gives 'A' and 2 gives 'C'. That letter goes into the query string with the
		/// node id and p2, and the page is launched with Process.Start. The return value is the
		/// same text as the About getter.
		/// </summary>
		public object OpenAboutPage(int product, System.ComponentModel.ITypeDescriptorContext context,
		System.IServiceProvider provider, object value)
		{
            int p1 = 0;
			string p2 = null;
			try {
				p2 = LicenseManager.E(product, null, ref p1, ref p2, false);
			} catch (System.Exception) {}
            char p3 = (char)(65 + p1);
            string url = "http://www.cdata.com/about/?prod=DGN24A";
            url += "&code="+ p3  + "&bld=9175&nodeid=" + NodeIdProvider.S() + "&sno=" + p2;
			System.Diagnostics.Process.Start(url);
			return "CData ADO.NET Provider for MongoDB 2024 [Build 9175]";
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Modal only when the editor has an instance to edit; otherwise the base style
			// applies.
			if (context != null && context.Instance != null)
			{
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}
	}
}


namespace System.Data.CData.MongoDB
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutMongoDBConnectionTypeEditor : ApiScript.Translation.AboutTypeEditor
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context,
		IServiceProvider provider, object value) {
			// The incoming value is not used; the text returned by OpenAboutPage becomes the
			// edited value.
			return OpenAboutPage(0, context, provider, value);
		}
	}
}



namespace ApiScript.Translation
{
	/// <summary>
	/// Both methods fall back when no definition is set: ListSchemas returns an empty ChunkList and
	/// GetSchema returns null.
	/// </summary>
	internal class SchemaSource : SchemaBase
	{
      private System.Data.CData.MongoDB.ISchemaDefinition schemaDefinition = null;

				public ChunkList<string> ListSchemas() {
					if (schemaDefinition == null) { return new ChunkList<string>(); }
					// The cast expects the definition to return a ChunkList<string>; any other
					// list type throws InvalidCastException.
					return (ChunkList<string>)schemaDefinition.ListSchemas();
				}


				public string GetSchema(string name) {
					if (schemaDefinition == null) { return null; }
					return schemaDefinition.GetSchema(name);
				}
	}
}
namespace System.Data.CData.MongoDB {
    using System.Data.Common;

    /// <summary>
    /// A transaction stays open from construction until the first Commit or Rollback, and any later
    /// call throws InvalidOperationException. Commit delegates to the connection's n and Rollback
    /// to its E.
    /// </summary>
    public class MongoDBTransaction : DbTransaction {
        private MongoDBConnection connection;
        private bool open;
        private IsolationLevel isolationLevel;

        /// <summary>
        /// Without an explicit level it reports ReadCommitted; BeginTransaction uses this form when
        /// the session lacks transaction support.
        /// </summary>
        public MongoDBTransaction(MongoDBConnection connection)
            : this(connection, IsolationLevel.ReadCommitted) { }

        public MongoDBTransaction(MongoDBConnection connection, IsolationLevel isolationLevel) {
            this.connection = connection;
            this.open = true;
            this.isolationLevel = isolationLevel;
        }

        public override IsolationLevel IsolationLevel {
            get { return this.isolationLevel; }
        }

        public override void Commit() {
            if (!open) {
                throw new InvalidOperationException(ApiScript.Translation.CommandException.i("Transaction has already been committed or is not pending"));
            }
            // With a null connection, the transaction is still marked finished.
            if (connection != null) {
                connection.n();
            }
            open = false;
        }

        public override void Rollback() {
            if (!open) {
                throw new InvalidOperationException(ApiScript.Translation.CommandException.i("Transaction has already been committed or is not pending"));
            }
            if (connection != null) {
                connection.E();
            }
            open = false;
        }

        protected override DbConnection DbConnection {
            get { return this.connection; }
        }

        public MongoDBConnection Connection {
            get { return this.connection; }
        }

        /// <summary>
        /// Disposing an open transaction rolls it back, while disposing after Commit or Rollback
        /// does nothing; a call with disposing false does nothing.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (open && null != Connection) {
                    Rollback();
                }
            }
        }

    }

}
