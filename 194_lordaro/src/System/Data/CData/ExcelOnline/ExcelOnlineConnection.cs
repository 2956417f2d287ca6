using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;

using CData.ExcelOnline.internalodbc.collections;

namespace System.Data.CData.ExcelOnline {
  /// <summary>
  /// Represents a connection to ExcelOnline.
  /// </summary>
  [ToolboxItem("System.Data.CData.ExcelOnline.ExcelOnlineConnectionToolboxItem, System.Data.CData.ExcelOnline.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
		[Designer("System.Data.CData.ExcelOnline.ExcelOnlineConnectionDesigner, System.Data.CData.ExcelOnline.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    #if (NETCORE || NETSTANDARD)
    #else
    [LicenseProvider(typeof(ExcelOnlineConnectionExtraValues))]
    #endif
    public class ExcelOnlineConnection : EvdeFen.ExcelOnline.internalodbc.core.PropertyBasedConnection, IDbConnection, IDisposable
        #if (NETCORE || NETSTANDARD)
        #else
        , ICloneable
        #endif
    {
        private string rtk;
        private System.ComponentModel.License lob;
        private static readonly object licenseManagerLock;
        
        /// <summary>
        /// Returns information about ExcelOnline Connector.
        /// </summary>
        [Editor(typeof(AboutExcelOnlineConnectionTypeEditor), typeof(UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValueAttribute("CData ODBC Driver for Microsoft Excel Online 2024 - www.vendor.example")]
        [ParenthesizePropertyName(true)]
        public string About {
            get { return "CData ADO.NET Provider for Microsoft Excel Online 2024 [Build 9175]"; }
            set {}
        }

        static ExcelOnlineConnection() {
            licenseManagerLock = new object();
            System.Data.CData.ExcelOnline.internalodbc.util.MsgUtils.SetLanguage("en");
        }
        /// <summary>
        /// Constructs a ExcelOnlineConnection with default settings.
        /// </summary>
        public ExcelOnlineConnection() : this(""){ }
        
        
        public ExcelOnlineConnection(ZenraRa.ExcelOnlineConnectionStringBuilder settings) : this(settings.ConnectionString){ }

		public ExcelOnlineConnection(ZenraRa.ExcelOnlineConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk){ }
		
        /// <summary>
        /// Constructs a ExcelOnlineConnection with specified settings.
        /// </summary>
        public ExcelOnlineConnection(string connectionString) : this(connectionString, null){ }
        
        internal ZenraRa.ExcelOnlineConnectionStringBuilder connString = null;
        private bool rtk_pass = false;
        private int daysLeft = -1;
        /// <summary>
        /// Constructs a ExcelOnlineConnection with specified settings.
        /// </summary>
        public ExcelOnlineConnection(string connectionString, string rtk){
			this.connectionProperties = connectionString;
			bool inited = false;
			if(rtk != null) {
				this.rtk = rtk;
				EvdeFen.ExcelOnline.internalodbc.util.Lic.Check(14, typeof(ExcelOnlineConnection), rtk, inited, ref daysLeft);
				rtk_pass = true;
			}
		}
        
        #if (NETCORE || NETSTANDARD)
        #else
        /// <summary>
        /// Used to return connection-specific details.
        /// </summary>
        [Category("Diagnostics")]
        [Description("Logs diagnostic messages from the connector.")]
        [DefaultValue(null)]
        #pragma warning disable 1591
        public event EvdeFen.ExcelOnline.internalodbc.core.PropertyBasedConnection.LogEventHandler Log{
            add{
                LogHandler += value;
            }
            remove {
                LogHandler -= value;
                if(LogHandler == null && m_conn != null) {
                    m_conn.setLoggingCallback(null);
                }
            }
        }
        #pragma warning restore 1591

        /// <summary>
        /// Handles entities in the provider's schema.
        /// </summary>
        [Description("Handles entities in the provider's schema.")]
        public event SyncTransformEventHandler SyncTransformSchema
		{
			add { this.SyncTransform += value; }
			remove { this.SyncTransform -= value; }
		}
        #endif
        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [DefaultValue("")]
        [Category("ExcelOnline")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        #if(NETCORE || NETSTANDARD || SILVERLIGHT)
        #else
        #pragma warning disable 1591
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        #pragma warning restore 1591
        #endif
		public string RuntimeLicense {
			get {
			    if(this.rtk != null && this.rtk.Length > 0){
			        return this.rtk;
			    }
				try {
					int s = 0;
					this.rtk = EvdeFen.ExcelOnline.internalodbc.util.Lic.Stamp(14, typeof(ExcelOnlineConnection), ref s);
				} catch(Exception) { }
				return this.rtk == null ? "" : this.rtk;
			}
			set {
				if(value != null && value.Length > 0){
					this.rtk = value;
				}
				if("-".Equals(value)){
					this.rtk = null;
				}
			}
		}
		
		/// <summary>
		/// Whether the provided Runtime License Key registers properly at runtime.  System or network conditions may prompt
		/// a second check at runtime if the initial key check fails.
		/// </summary>
		public bool CheckRuntimeLicense {
			get { return EvdeFen.ExcelOnline.internalodbc.util.Lic.Check(14, rtk) == 0 ? true : false; }
		}

      internal override DbConnectionStringBuilder ConnString {
        get {
          if (this.connString == null) {
            EvdeFen.ExcelOnline.internalodbc.property.ConnectionPropertySet retval = EvdeFen.ExcelOnline.internalodbc.provider.ConnectionManager.Instance.getManagedConnection(connectionProperties);
            if (retval != null && retval.ConnectionPropertySetInstance != null){
              this.connString = (ZenraRa.ExcelOnlineConnectionStringBuilder)retval.ConnectionPropertySetInstance;
              return this.connString;
            }
          }

		  this.connString = new ZenraRa.ExcelOnlineConnectionStringBuilder(connectionProperties);
          return this.connString;
        }
      }

        /// <summary>
        /// Connector Connection String
        /// </summary>
        [Editor("System.Data.CData.ExcelOnline.ExcelOnlineConnectionStringEditor, System.Data.CData.ExcelOnline.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076", typeof(UITypeEditor))]
        #pragma warning disable
        [CategoryAttribute("Connection")]
        [DescriptionAttribute("Connector Connection String")]
        [DefaultValueAttribute("")]
        [RefreshProperties(RefreshProperties.All)]
        #pragma warning restore
        public override string ConnectionString {
            get {
				var conn = (ZenraRa.ExcelOnlineConnectionStringBuilder)ConnString;
            	var retval = conn.ConnectionString;
                return retval;
            }
            set {
                AssertConnectionNotOpen();
				this.connectionProperties = value;
			}
        }

        internal override EvdeFen.ExcelOnline.internalodbc.core.Connection DataConnection {
            get {
                if (m_conn == null) Initialize();
                return m_conn;
            }
        }

        /// <summary>
        /// Gets the connection timeout for the ExcelOnlineConnection.
        /// </summary>
        public override int ConnectionTimeout {
            get {
                var retval = DataConnection.getConnectionTimeout();
                return retval;
            }
        }

        /// <summary>
        /// Dummy property
        /// </summary>
        public override string Database {
            get {
                var retval = DataConnection.getDatabase();
				if (string.IsNullOrEmpty(retval)) {
					var connStr = ConnString.ToString();
					try {
						var bHasComma = connStr.IndexOf(",");
						if (bHasComma > -1) {
							retval = System.Uri.UnescapeDataString(connStr.Split(new [] { ',' }, 2)[1].Trim());
						}
					} catch (Exception) {
						// give up
					}
				}
				return retval;
            }
        }
        /// <summary>
        /// Dummy property
        /// </summary>
        public override string DataSource {
            get {
                var retval = EvdeFen.ExcelOnline.internalodbc.util.VersionInfo.ProductName;
                return retval;
            }
        }

        /// <summary>
        /// Gets the provider factory for the ExcelOnlineConnection.
        /// </summary>
        protected override DbProviderFactory DbProviderFactory {
            get {
                var retval = ProviderFactory;
                return retval;
            }
        }
        /// <summary>
        /// Gets the provider factory for the ExcelOnlineConnection.
        /// </summary>
        public ExcelOnlineProviderFactory ProviderFactory {
            get {
                var retval = ExcelOnlineProviderFactory.Instance;
                return retval;
            }
        }
        /// <summary>
		/// Gets the server version.
		/// </summary>
        public override string ServerVersion {
            get {
                var retval = "24.0.9175.0";
                return retval;
            }
        }
        /// <summary>
		/// Gets the state of the connection.
		/// </summary>
        public override ConnectionState State {
            get {
                var retval = m_conn != null && m_conn.isConnected() ? ConnectionState.Open : ConnectionState.Closed;
                return retval;
            }
        }


        /// <summary>
        /// Begins a transaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel){
            var retval = BeginTransaction(isolationLevel);
            return retval;
        }
        /// <summary>
        /// Registers a user defined function with the connector.
        /// </summary>
		public static void RegisterFunction(EvdeFen.ExcelOnline.internalodbc.core.UserDefinedFunction function) {
			EvdeFen.ExcelOnline.internalodbc.collections.UserDefinedFunctionList.RegisterFunction(function);
		}
		
        private ExcelOnlineTransaction _transaction;
        /// <summary>
        /// Begins a transaction.
        /// </summary>
        public new ExcelOnlineTransaction BeginTransaction(IsolationLevel isolationLevel){
            try {
				if (State != ConnectionState.Open) Open();

                if (m_conn.supportsAPI(EvdeFen.ExcelOnline.internalodbc.core.Connection.IMPLEMENTED_API.BEGIN_TRANSACTION, false)) {
                    // Send command down to provider
                    m_conn.setTransactionIsolation((int)isolationLevel);
                    m_conn.beginTransaction();
                    _transaction = new ExcelOnlineTransaction(this, isolationLevel);
                } else {
                    _transaction = new ExcelOnlineTransaction(this);
                }
            } catch (Exception e) {
                throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.translateException(e);
            }

            var retval = _transaction;
            return retval;
        }

        /// <summary>
        /// Flags a Connection as enlisted in a distributed transaction
        /// </summary>
        /// <remarks>
        /// <para>Connections enlisted in a distributed transaction cannot enroll into any other transactions until the current transaction has finished.
        /// An exception will be thrown if BeginTransaction or EnlistTransaction is called on a Connection already enlisted in a Distributed Transaction.</para>
        #if (NETCORE || NETSTANDARD)
        #else
        /// </remarks>
        /// <param name="transaction">
        /// The System.Transactions.Transaction in which to enlist.
        /// </param>
        #endif
        public override void EnlistTransaction(System.Transactions.Transaction transaction) { }

        /// <summary>
        /// Changes the current database for an open ExcelOnlineConnection.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { }

        /// <summary>
        /// Releases any resources used by this connection and closes it.
        /// </summary>
        public override void Close() {
            try {
				if (_transaction != null) {
					_transaction.Dispose();
					_transaction = null;
				}
                var originalState = State;
                base.Close();
                if (originalState != State) {
                    OnStateChange(new StateChangeEventArgs(originalState, State));
                }
            } catch (Exception e) {
                throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.translateException(e);
            }
        }

        /// <summary>
        /// Creates a new command using the current connection.
        /// </summary>
        protected override DbCommand CreateDbCommand() {
            var retval = new ExcelOnlineCommand("", this);
            return retval;
        }
        /// <summary>
        /// Creates a new command using the current connection.
        /// </summary>
        new public ExcelOnlineCommand CreateCommand() {
            var retval = new ExcelOnlineCommand("", this);
            return retval;
        }
        /// <summary>
        /// Opens a connection to ExcelOnline.
        /// </summary>
        public override void Open() {
			if (State == ConnectionState.Open){
				return;
			}
			try {
				var weakref = EvdeFen.ExcelOnline.internalodbc.provider.ConnectionManager.Instance.getManagedConnection(this.connectionProperties);
				if(weakref == null){
					InitializeProperties();
				}
				var originalState = State;
				base.Open();
				if (originalState != State) {
					OnStateChange(new StateChangeEventArgs(originalState, State));
				}
			}catch (ArgumentException) {
				throw;
			}catch (DbException) {
				throw;
			}catch (Exception e) {
				throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.translateException(e);
			}
		}

		/// <summary>
		/// Sets up the runtime connection parts of the property based connection based upon the connection string passed in.
		/// </summary>
		internal override void Initialize() {
			InitializeProperties();
            m_conn = new EvdeFen.ExcelOnline.internalodbc.provider.CDataConnection(EvdeFen.ExcelOnline.internalodbc.util.VersionInfo.DataProviderName);
		    m_conn.setPropertyValues(propertyManager);
		}

		internal void checkRuntimeLic() {
            bool inited = rtk_pass;
            if(!inited) {
                if(!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk)) {
                    rtk = connString.RTK;
                }
                if(String.IsNullOrEmpty(rtk)) {
                    rtk = m_conn.getConnectionPropertyValString("rtk");
                }
                inited = false;
                if(!rtk_pass) {
                    try {
                        EvdeFen.ExcelOnline.internalodbc.util.Lic.Check(14, typeof(ExcelOnlineConnection), rtk, inited, ref daysLeft);
                        rtk_pass = true;
                    } catch(Exception e) {
                        String logfile = m_conn.getConnectionPropertyValString("logfile");
                        if(!EvdeFen.ExcelOnline.internalodbc.util.StringUtils.isNullOrWhitespace(logfile)){
                            try {
                                EvdeFen.ExcelOnline.internalodbc.util.LogManager.GetLogger(logfile).debug(0, "Error validating license: "+e.Message);
                            }catch(Exception) {}
                        }
                        throw;
                    }
                }
            }
            if(daysLeft <= 0) {
                String tdsProt = Config("SqlBrokerDaemonProtocol");
                String lic = "";
                if(!EvdeFen.ExcelOnline.internalodbc.util.StringUtils.isNullOrWhitespace(tdsProt)) {
                    String lp = "";
                    int li = 0;
                    EvdeFen.ExcelOnline.internalodbc.util.LicenseRTK.Parse(out lp, out li, ref daysLeft);
                    lic = EvdeFen.ExcelOnline.internalodbc.util.LicenseRTK.Description(lp);
                }

                if(EvdeFen.ExcelOnline.internalodbc.util.StringUtils.equalsIgnoreCase("TDS", tdsProt)) {
                    if("ENT".Equals(lic) || "SRRF".Equals(lic) ||"1SRV".Equals(lic)) {
                        // There's an enterprise or support or operational server license
                        // Do nothing
                    } else {
                        throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.buildAndLogException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Microsoft Excel Online 2024");
                    }
                } else if(EvdeFen.ExcelOnline.internalodbc.util.StringUtils.equalsIgnoreCase("MySQL", tdsProt)) {
                    if("PRO".Equals(lic) || "ENT".Equals(lic) || "SRRF".Equals(lic) ||"1SRV".Equals(lic)) {
                        // There's a professional or enterprise or support or operational server license
                        // Do nothing
                    } else {
                        throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.buildAndLogException("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Microsoft Excel Online 2024");
                    }
                } else {
                    throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.buildAndLogException("LicenseException", "These are internal classes not to be used directly.");
                }
            }
		}

		/// <summary>
		/// Gets data about the last query.
		/// </summary>
		/// <returns>
		/// Returns a hashtable of key-value pairs containing data about the last query.
		/// </returns>
		new public Hashtable GetLastResult(){
			var retval = base.GetLastResult();
			return retval;
		}
		/// <summary>
		/// Tests the connection to ensure that all properties have been set.
		/// </summary>
		/// <exception cref="System.Data.Common.DbException">
		/// Thrown when not all properties have been set.
		/// </exception>
		public void TestConnection(){
			TestConnectionInternal();
		}
        
        #if (NETCORE || NETSTANDARD)
        #else
		[Browsable(false)]
		#endif
		public void Cancel(){
			CancelInternal();
		}
		
		/// <summary>
		/// Sets an undocumented property on the ExcelOnlineConnection.
		/// </summary>
		/// <param name="name">
		/// The name of the property to set.
		/// </param>
		/// <param name="value">
		/// The new value of the property.
		/// </param>
		#if (NETCORE || NETSTANDARD)
		#else
		[Browsable(false)]
		#endif
		public void SetConnectionProperty(string name, object value){
			propertyManager.setConnectionPropertyByName(EvdeFen.ExcelOnline.internalodbc.util.StringUtils.normalizePropertyName(name), value);
			if(m_conn != null && name.StartsWith("_modify_")){
				m_conn.setPropertyValue(EvdeFen.ExcelOnline.internalodbc.util.StringUtils.normalizePropertyName(name), value+"");
			}
		}

		/// <summary>
		/// Returns the schema of a data store.
		/// </summary>
		/// <returns>
		/// A DataTable containing the schema of the data store.
		/// </returns>
		public override DataTable GetSchema() {
			var retval = GetSchema(EvdeFen.ExcelOnline.internalodbc.collections.SchemaCollection.DATABASE);
			return retval;
		}
		/// <summary>
		/// Returns the specifed schema of a data store.
		/// </summary>
		/// <param name="collection">
		/// A schema defined at the data store or provider.
		/// </param>
		/// <returns>
		/// A DataTable containing the schema of the data store or provider.
		/// </returns>
		public override DataTable GetSchema(string collection) {
			var retval = GetSchema(collection, null);
			return retval;
		}
		/// <summary>
		/// Return the specified schema restricted by specific criteria
		/// </summary>
		/// <param name="collection">
		/// A schema defined at the data store or provider.
		/// </param>
		/// <param name="restrictions">
		/// Criteria with which to restrict the result set
		/// </param>
		/// <returns>
		/// A DataTable containing the schema of the data store or provider, restricted by the supplied criteria.
		/// </returns>
		public override DataTable GetSchema(string collection, string[] restrictions) {
			try {
			    return GetSchemaInternal(collection, restrictions);
			}
			catch (DbException) {
				throw;
			}
			catch (Exception e) {
				throw EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.translateException(e);
			}
		}

		/// <summary>
		/// Returns the value of the property specified
		/// </summary>
		/// <param name="config">
		/// The name of the property, class, or configuration key for the DataProviderRelease to be accessed.
		/// </param>
		/// <returns>
		/// A string containing the value(s) of the requested property or properties.
		/// </returns>
		public string Config(string config) {
			var p = new IterativeSplitter(config);
			var output = ConfigInternal(p);
			return output;
		}
		/// <summary>
		/// Clears a connection pool that matches the supplied connection object's property set.
		/// </summary>
		public static void ClearPool(ExcelOnlineConnection connection){
			if (connection != null){
				EvdeFen.ExcelOnline.internalodbc.provider.ConnectionManager.Instance.clearManagedConnection(connection.connectionProperties);
			}
		}
		/// <summary>
		/// Clears all connection pools.
		/// </summary>
		public static void ClearAllPools(){
			EvdeFen.ExcelOnline.internalodbc.provider.ConnectionManager.Instance.clearAllManagedConnections();
		}
		
		/// <summary>
		/// Clones the connection properties into a new connection
		/// </summary>
		public object Clone() {
            var retval = new ExcelOnlineConnection(ConnectionString, rtk);
			return retval; 
		}
		
		/// <summary>
		/// Gets Warnings from the underlying connection object
		/// </summary>
		public List<EvdeFen.ExcelOnline.internalodbc.exception.ConnectionWarning> GetWarnings(){
			List<EvdeFen.ExcelOnline.internalodbc.exception.ConnectionWarning> retval = null;
			return retval;
		}
		/// <summary>
		/// Clears Warnings from the underlying connection object
		/// </summary>
		public void ClearWarnings(){
			// no-op
		}

		/// <summary>
		/// Sets a token store factory that will be used in the OAuth flow.
		/// 
		/// </summary>
		/// <param name="factory"></param>
		/// <exception cref="ArgumentNullException">if factory is null</exception>
		public static void SetTokenStoreFactory(object factory) {
			if (factory == null) {
				throw new ArgumentNullException("Cannot assign null token store factory on connection");
			}
			EvdeFen.ExcelOnline.internalodbc.core.Connection.setTokenStoreFactory(new EvdeFen.ExcelOnline.internalodbc.oauth.TokenStoreFactoryAdapter(factory));
		}

		/// <summary>
		/// Sets an OAuth token refresher that will be used in the OAuth flow.
		/// </summary>
		/// <param name="refresher"></param>
		/// <exception cref="ArgumentNullException">if refresher is null</exception>
		public static void SetOAuthTokenRefresh(object refresher) {
			if (refresher == null) {
				throw new ArgumentNullException("Cannot assign null OAuth refresher on connection");
			}
			EvdeFen.ExcelOnline.internalodbc.core.Connection.setOAuthTokenRefresher(new EvdeFen.ExcelOnline.internalodbc.oauth.OAuthTokenRefresherAdapter(refresher));
		}

        private void InitializeProperties() {
			var connectionStringBuilder = (ZenraRa.ExcelOnlineConnectionStringBuilder)ConnString;
            if (userInputProperties == null) {
                userInputProperties = connectionStringBuilder.UserInputProperties;
            }
			connectionStringBuilder.PropertyManagerInternal.injectPropertiesInto(propertyManager);
            foreach (var kvp in connectionStringBuilder.UndocumentedProperties) {
                propertyManager.setConnectionPropertyByName(
                    ZenraRa.ExcelOnlineConnectionStringBuilder.registry.p(kvp.Key).useNameFormat(0),
                    kvp.Value
                );
            }
        }
    }

	#if (NETCORE || NETSTANDARD)
	#else
	/// <summary>
	/// <para>Verifies the Runtime Key and loads connection information.</para>
	/// </summary>
	internal sealed class ExcelOnlineConnectionExtraValues : LicenseProvider {
		/// <summary>
		/// <para>Confirms that the Runtime Key is valid and that the connection is usable</para>
		/// </summary>
		/// <returns>
		/// <para>The licensed Runtime Key</para>
		/// </returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int s = 0;
			EvdeFen.ExcelOnline.internalodbc.util.LicenseKey key = null;
			if (null == context){
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string rtk = null;
				try {
					rtk = context.GetSavedLicenseKey(type, null);
				}catch(Exception) {}
				if(rtk != null) {
					key = new EvdeFen.ExcelOnline.internalodbc.util.LicenseKey(System.Text.Encoding.Default.GetBytes(rtk+"\0"));
					ExcelOnlineConnection conn = (ExcelOnlineConnection)instance;
					conn.RuntimeLicense = rtk;
				}
				if(key != null) {
					return key;
				}
			}
			if(key == null) {
				string rtk = null;
				try {
					rtk = EvdeFen.ExcelOnline.internalodbc.util.Lic.Stamp(1, type, ref s);
				}catch(Exception) {}
				if(rtk != null) {
					context.SetSavedLicenseKey(type, rtk); 
				}
			}
			return new EvdeFen.ExcelOnline.internalodbc.util.LicenseKey(null);
		}
	}
	#endif
}
namespace System.Data.CData.ExcelOnline.internalodbc.design {
  /// <summary>
  /// Used to provide licensing information for the connection.
  /// </summary>
	[ComVisibleAttribute(false)]
	public class AboutTypeEditorBase : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Edits the value of the specified object using the editor style indicated by GetEditStyle.
        /// </summary>
        /// <param name="mode">
        /// The license mode to report.
        /// </param>
        /// <param name="context">
        /// An ITypeDescriptorContext that can be used to gain additional context information.
        /// </param>
        /// <param name="provider">
        /// An IServiceProvider that this editor can use to obtain services.
        /// </param>
        /// <param name="value">
        /// The object to edit.
        /// </param>
        /// <returns>
        /// The new value of the object.
        /// </returns>
        public object ShowAbout(int mode, System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            int licenseCode = 0;
            string serialNumber = null;
            try {
                serialNumber = EvdeFen.ExcelOnline.internalodbc.util.Lic.ODBCLicLine(mode, null, ref licenseCode, ref serialNumber, false);
            } catch(Exception) {}
            char codeChar = (char)('A' + licenseCode);
            string url = "http://www.vendor.example/about/?prod=FXN24A";
            url += "&code=" + codeChar + "&bld=9175&nodeid=" + EvdeFen.ExcelOnline.internalodbc.util.SystemInfo.GetNodeId() + "&sno=" + serialNumber;
            System.Diagnostics.Process.Start(url);
            return "CData ADO.NET Provider for Microsoft Excel Online 2024 [Build 9175]";
        }

        #pragma warning disable 1591
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            if(context != null && context.Instance != null)
                return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }
        #pragma warning restore 1591
	}
}
namespace System.Data.CData.ExcelOnline {
  #pragma warning disable 1591
	/// <summary>
	/// Used to provide licensing information for the connection.
	/// </summary>
	[ComVisibleAttribute(false)]
	public class AboutExcelOnlineConnectionTypeEditor : EvdeFen.ExcelOnline.internalodbc.design.AboutTypeEditorBase
	{
	    /// <summary>
        /// Edits the value of the specified object using the editor style indicated by GetEditStyle.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>The new value of the object.</returns>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
			return ShowAbout(0, context, provider, value);
		}
	}
  #pragma warning restore 1591
}
namespace System.Data.CData.ExcelOnline.internalodbc.collections {
  #pragma warning disable 1591
    /// <summary>
    /// Exposes the core schema definitions.
    /// </summary>
	internal class SchemaDefinitionDictionary : BidirectionalStringDictionary {
		private System.Data.CData.ExcelOnline.ISchemaDefinition impl = null;
        /// <summary>
        /// List of core schemas
        /// </summary>
        public NameList<string> ListSchemas() {
			if (impl == null) {
				return new NameList<string>();
			}
			return impl.ListSchemas();
		}

	    /// <summary>
        /// Get an XSD defining the specified core schema
	    /// </summary>
        public string GetSchema(string schemaName) {
			if (impl == null) {
				return null;
			}
			return impl.GetSchema(schemaName);
		}
	}
  #pragma warning restore 1591
}
namespace System.Data.CData.ExcelOnline {
    /// <summary>
    /// Represents a transaction with ExcelOnline.
    /// </summary>
	#if (NETCORE || NETSTANDARD)
    #else
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification="We don't implement anything special on dispose, really -- so this won't happen")]
	#endif
    public class ExcelOnlineTransaction : DbTransaction {
        private ExcelOnlineConnection connection;
        private bool open = false;
        private IsolationLevel isolationLevel;

        /// <summary>
        /// Constructs a ExcelOnlineTransaction with no isolation level specified.
        /// </summary>
        public ExcelOnlineTransaction(ExcelOnlineConnection connection) : this(connection, IsolationLevel.ReadCommitted) { }
        /// <summary>
        /// Constructs a ExcelOnlineTransaction with the isolation level specified.
        /// </summary>
        public ExcelOnlineTransaction(ExcelOnlineConnection connection, IsolationLevel isolationLevel) {
            this.connection = connection;
            this.open = true;
            this.isolationLevel = isolationLevel;
        }
        /// <summary>
		/// Returns the isolation level for this connection.
		/// </summary>
        public override IsolationLevel IsolationLevel {
			get {
				var retval = this.isolationLevel;
				return retval;
			}
		}

        /// <summary>
        /// Commits the transaction.
        /// </summary>
		public override void Commit() {
            if (!open) {
            	throw new System.InvalidOperationException(EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.getMessage("Transaction has already been committed or is not pending"));
            }
            if (null != connection) {
				connection.commitTransaction();
			}
			this.open = false;
        }

        /// <summary>
        /// Rolls back the transaction.
        /// </summary>
        public override void Rollback() {
            if (!open) {
                throw new System.InvalidOperationException(EvdeFen.ExcelOnline.internalodbc.exception.ExceptionAssistant.getMessage("Transaction has already been committed or is not pending"));
            }
            if (null != connection) {
				connection.rollbackTransaction();
			}
			this.open = false;
        }

        /// <summary>
        /// Gets the connection associated with this transaction.
        /// </summary>
        protected override DbConnection DbConnection {
			get {
				DbConnection retval = connection;
				return retval;
			}
		}

        /// <summary>
        /// Gets the connection associated with this transaction.
        /// </summary>
        public ExcelOnlineConnection Connection {
			get {
				var retval = connection;
				return retval;
			}
		}

        /// <summary>
        /// Rolls back the transaction.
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
