using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using rxo220u;
using ZenraRa;

using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;


using System.Transactions;
using System.Drawing.Design;
using System.Web.UI.Design;

using IDbConnection = System.Data.IDbConnection;

namespace System.Data.CData.Excel
{
    /// <summary>
    /// Represents a Microsoft Excel Connection
    /// </summary>
    [LicenseProvider(typeof(ExcelConnectionExtraValues))]
    [ToolboxItem("System.Data.CData.Excel.ExcelConnectionToolboxItem, System.Data.CData.Excel.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [System.ComponentModel.Designer("System.Data.CData.Excel.ExcelConnectionDesigner, System.Data.CData.Excel.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class ExcelConnection : JX, IDbConnection, ICloneable
    {
        internal ExcelConnectionStringBuilder connString = null;
        private bool rtk_pass = false;

        private string rtk = null; //provided for you by CData Sales
        private int daysLeft = -1;

        private ExcelTransaction _transaction = null;
        private License license = null;
        private static readonly object licenseManagerLock = new object();

        /// <summary>
		/// Prints version 
		/// </summary>
        [Editor(typeof(AboutExcelConnectionTypeEditor), typeof(UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        [DefaultValue("CData ODBC Driver for Microsoft Excel 2022 - www.cdata.com")]
		public string About { 
            get 
            {
                string output = "CData ADO.NET Provider for Microsoft Excel 2022 [Build 8322]";
                return output;
            } 
            set {}
        }
        /// <summary>
        /// Initializes the CData.ExcelConnection class
        /// </summary>
        static ExcelConnection()
        {
            pJ.n("en");
        }

        /// <summary>
        /// Initializes a new the CData.ExcelConnection class
        /// </summary>
        public ExcelConnection() : this("") {}
        /// <summary>
        /// Initializes a new the CData.ExcelConnection class with the specified connection settings (and optional runtime key provided by CData Sales)
        /// </summary>
        public ExcelConnection(ExcelConnectionStringBuilder settings) 
            : this(settings.ConnectionString, null) {}
        /// <summary>
        /// Initializes a new instance of the CData.ExcelConnection class with the 
        /// specified connection settings (and optional runtime key provided by CData Sales).
        /// </summary>
        public ExcelConnection(ExcelConnectionStringBuilder settings, string rtk) 
            : this(settings.ConnectionString, rtk) {}
        /// <summary>
        /// Initializes a new instance of the CData.ExcelConnection class with the specified connection string.
        /// </summary>
        public ExcelConnection(string connectionString) : this(connectionString, null) {}
        /// <summary>
        /// Initializes a new instance of the CData.ExcelConnection class with the 
        /// specified connection string (and optional runtime key provided by CData Sales).
        /// </summary>
        public ExcelConnection(string connectionString, string rtk)
        {
            this.J = connectionString;
            if(rtk != null)
            {
                this.rtk = rtk;
                
                rxo220u.h.F(14, typeof(ExcelConnection), rtk, ref daysLeft);
                rtk_pass = true;
            }
        }

        /// <summary>
        /// Raised to provide debugging information for connections that have enabled logging.
        /// </summary>
        public event JX.b Log {
            add { 
                aar += value;
            }
            remove { 
                aar -= value;
                if (aar == null && D != null)
                    D.G((JQ)null);
            }
        }

        public event SyncTransformEventHandler SyncTransformSchema {
            add { 
                u = (SyncTransformEventHandler)Delegate.Combine(u, value);
            }
            remove { 
                u = (SyncTransformEventHandler)Delegate.Remove(u, value);
            }
        }

        /// <summary>
        /// Gets or sets the Runtime License Key for the application. The Runtime License Key's value is derived automatically by the development license.
        /// You may need to provide your CData Sales Representative with your email address to receive a Runtime License Key even if you have a valid Development license key.
        /// </summary>
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("Excel")]
        [Browsable(false)]
        public string RuntimeLicense {
            #pragma warning disable 0628
            get {          
                if(rtk != null && rtk.Length > 0)	return rtk;
                try
                {
                    int temp = 0;
                    rtk = rxo220u.h.S(14, typeof(ExcelConnection), ref temp);                    
                }
                catch(Exception) {}
                if (rtk == null) {
                	return "";
                }
                return rtk;
            }
            #pragma warning restore 0628
            set {
                if(value != null && value.Length > 0)
                {
                    rtk = value;
                }
                if("-".Equals(value))
                {
                    rtk = null;
                }
            }
        }

        /// <summary>
        /// Returns True if you are using a Runtime License Key; False if there is no key or if you have a full development license.
        /// </summary>
        public bool CheckRuntimeLicense {
            get {
                int x = rxo220u.h.K(14, rtk);
                if(x == 0)
                {
                    return true;
                }
                else
                {
                    // using the dev version
                    return false;
                }
            }
        }

    		internal override DbConnectionStringBuilder ConnString {
    			get { 
    				if (connString == null) {
    						OB uriWrap = tM.HP().h(J);
    						if (uriWrap != null && uriWrap.bga != null) {
    							connString = (ExcelConnectionStringBuilder) uriWrap.bga;
    						} else {
    							connString = new ExcelConnectionStringBuilder(J);
    						}
    				} else {
    					connString = new ExcelConnectionStringBuilder(J); 
    				}
    				return connString;
    			}
    		}

        /// <summary>
        /// Gets or sets the connection string for the connection.
        /// </summary>
        public override string ConnectionString 
        {
            get 
            {
                ExcelConnectionStringBuilder connString = (ExcelConnectionStringBuilder)ConnString;
                string s = connString.ConnectionString;
                return s;
            }
            set 
            {
                R();
                this.J = value;
            }
        }

    		internal override tB DataConnection {
    			get {
    				if (base.D == null)
    					Initialize(); 
    				return base.D;
    			}
    		}

        /// <summary>
        /// The time to wait while trying to establish a connection before terminating the attempt and generating an error.
        /// </summary>
        /// <returns>The time (in seconds) to wait for a connection to open. The default value is determined by the specific type of connection that you are using.</returns>
        public override int ConnectionTimeout 
        {
    			get { return this.DataConnection.Op(); }
		    }

        /// <summary>
        /// Gets the name of the current database or the database to be used after a connection is opened.
        /// </summary>
        public override string Database 
        {
    			get { return this.DataConnection.Is(); }
		    }

        /// <summary>
        /// Gets the name of the database server to which to connect.
        /// </summary>
        public override string DataSource 
        {
    			get { return rxo220u.f.c; }
		    }
 
        /// <summary>
        /// Gets a System.Data.Common.DbProviderFactory for this connection.
        /// </summary>
         protected override DbProviderFactory DbProviderFactory  
         {
             get { return this.ProviderFactory; }
         }

        /// <summary>
        /// Gets a System.Data.Common.DbProviderFactory for this connection.
        /// </summary>
         public ExcelProviderFactory ProviderFactory  
         {
             get { return ExcelProviderFactory.Instance; }
         }

        /// <summary>
        /// Gets a string containing the version of the component used to connect to the data source.
        /// </summary>
        public override string ServerVersion 
        {
            get { return "22.0.8322.0"; }
        }

        /// <summary>
        /// Indicates the state of the connection to the data source.
        /// </summary>
        public override ConnectionState State 
        {
            get 
            { 
                if(base.D == null || !base.D.O())
                {
                	return ConnectionState.Closed; 	
                }
                return ConnectionState.Open;
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) 
        {
            DbTransaction transaction = this.BeginTransaction(isolationLevel);
            return transaction;
        }


        public static void RegisterFunction (tI function)
        {
            JYd.O(function);
        }

		public ExcelTransaction BeginTransaction(IsolationLevel isolationLevel) 
        {
            try
            {
                if (this.State != ConnectionState.Open) this.Open();
                
                if (this.D.WH(JOt.SupportsTransactions, false))
                {
                    D.C((int)isolationLevel);
                    D.m();

                   _transaction = new ExcelTransaction(this,isolationLevel);
                }
                else
                {
                   _transaction = new ExcelTransaction(this);
                }
                return _transaction;
            } 
            catch (Exception ex) 
            {
                throw rxo220u.J.b(ex);
            }
		}

        public override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
        }

        /// <summary>
        /// This function is unsupported.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { }


        /// <summary>
        /// Closes the connection to the database.  This is the preferred method of closing any open connection.
        /// </summary>
        public override void Close() {
            try
            {
                if (_transaction != null)
                {
                    _transaction.Dispose();
                    _transaction = null;
                }
                ConnectionState oldState = this.State;
                base.Close();

                if (oldState != this.State) {
                    // Raise the StateChange event.
                    OnStateChange(new StateChangeEventArgs(oldState, this.State));
                }
            }
            catch (Exception ex) {
                throw rxo220u.J.b(ex);
            }
        }

        /// <summary>
        /// Returns a new DbCommand object.
        /// </summary>
        protected override DbCommand CreateDbCommand() 
        {            	
        	DbCommand c = new ExcelCommand("", this);
        	return c;
        }

        /// <summary>
        /// Returns a new ExcelCommand object.
        /// </summary>
        public ExcelCommand CreateCommand() 
        {
        	ExcelCommand c = new ExcelCommand("", this);
        	return c;
        }


        /// <summary>
        /// Establishes a connection to a data source using the connection properties specified in the connection string.
        /// </summary>
        public override void Open() {
            if (this.State == ConnectionState.Open) { return; }

            try {

                OB uriWrap = tM.HP().h(J);
                if (uriWrap == null) {
                    InitializeProperties();
                }

                // Open new connection

                ConnectionState oldState = this.State;
                base.Open();

                if (oldState != this.State) {
                    // Raise the StateChange event.
                    OnStateChange(new StateChangeEventArgs(oldState, this.State));
                }
            }
            catch (ArgumentException) {
                // Exceptions that should NOT be wrapped.
                throw;
            }
            catch (DbException) {
                // Exceptions that should NOT be wrapped.
                throw;
            }
            catch (Exception ex) {
                throw rxo220u.J.b(ex);
            }
        }
      

        ////// INTERNAL FUNCTIONS ///////
        internal override void Initialize()
        {
            InitializeProperties();
            this.D = new tV(rxo220u.f.w);
            this.D.G(this.aau);
        }
        internal void C()
        { 
            if(!this.rtk_pass)
            {
                if(this.connString.RTK != null && this.connString.RTK.Length > 0 && (this.rtk == null || this.rtk.Length == 0))
                {
                	this.rtk = this.connString.RTK;
                }
                if(this.rtk == null || this.rtk.Length == 0)
                {
                	this.rtk = this.D.DJ("rtk"); 
                }
                if(!this.rtk_pass)
                {
                    try{
                        rxo220u.h.F(14, typeof(ExcelConnection), rtk, ref daysLeft);
                        this.rtk_pass = true;
                    }catch(Exception e)
                    {
                        string datalogname_raw = D.DJ("logfile");
						if(pO.YF(datalogname_raw) == false)
						{
							try{
							An.f(datalogname_raw).V(0, "Error validating license: " + e.Message);
							}catch(Exception){}
						}
                        throw;
                    }
                }
            }
            if(daysLeft <= 0)
            {
                
                string licenseType = rxo220u.h.K();                
                                
                string config = Config("SqlBrokerDaemonProtocol"); 
                
                if(pO.QN("TDS", config))
                {
                    if (!"ENT".Equals(licenseType) && !"SRRF".Equals(licenseType) && !"1SRV".Equals(licenseType))
                    {
                        throw GJ.b("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Microsoft Excel 2022");
                    }
                }
                else if(pO.QN("MySQL", config))
                {
                    if (!"PRO".Equals(licenseType) && !"ENT".Equals(licenseType) && !"SRRF".Equals(licenseType) && !"1SRV".Equals(licenseType))
                    {
                        throw GJ.b("LicenseException", "The feature is only available with an Enterprise server license of {0}.", "CData Provider for Microsoft Excel 2022");
                    }
                }
                else
                {
                    throw GJ.b("LicenseException","These are internal classes not to be used directly.");
                }
                
            }
            
        }


        /// <summary>
        /// Returns a collection containing WARNINGs (partial results, for example) thrown during the most recent executed query.
        /// </summary>
        /// <returns></returns>
        public Hashtable GetLastResult() 
        { 
            Hashtable output = this.g();
            return output;
        }

        /// <summary>
        /// Establishes a connection to the database.
        /// </summary>
        public void TestConnection() 
        {       
            m();
        }

        /// <summary>
        /// Sets a property value for the connection.
        /// </summary>
        /// <param name="name">PropertyName.</param>
        /// <param name="value">Value; could be a string, int, bool, etc. Any valid CData connection parameter is allowed.</param>
        public void SetConnectionProperty(string name,  Object value) {
            aau.E(pO.Wg(name), value);
            if (D != null & name.StartsWith("_modify_"))
            {
                D.sX(pO.Wg(name), "" + value);
            }

        }

        /// <summary>
		/// Gets schema information based on the parameters specified by the user. 
        /// </summary>
        public override DataTable GetSchema() 
        {
        	DataTable output = GetSchema(MQ.d, null);
        	return output;
        }

        /// <summary>
        /// Gets schema information based on the parameters specified by the user. Used by ADO.NET Entity Framework / Visual Studio .NET User Interface.
        /// </summary>
		public override DataTable GetSchema(string collection) 
        {
        	DataTable output = GetSchema(collection, null);
        	return output;
        }

        /// <summary>
        /// Gets schema information based on the parameters specified by the user. Used by ADO.NET Entity Framework / Visual Studio .NET User Interface.
        /// </summary>
		public override DataTable GetSchema(string collection, string[] restrictions) 
        {
            try 
            {
                return this.g(collection, restrictions);
            }
            catch (DbException) 
            {
                // Exceptions that should NOT be wrapped.
                throw;
            }
            catch (Exception ex) 
            {
                throw rxo220u.J.b(ex);
            }
		}
        /// <summary>
        /// Returns a configuration property value; this function takes standard-format config values as inputs.
        /// </summary>
        
        public string Config(string config) 
        {
			ckO c = new ckO(config);
            string output = l(c);
            return output;
        }

    		static public void ClearPool(ExcelConnection connection) {
    			if (connection != null) tM.HP().Ha(connection.J);
    		}

    		static public void ClearAllPools() {
    			tM.HP().Ht();
    		}

    		public object Clone() {
    			ExcelConnection connection = new ExcelConnection(ConnectionString, this.rtk);
    			return connection;
    		}

    		/// <summary>
    		/// Stubbed out for a .NET ADO provider
    		/// </summary>
    		/// <returns></returns>
    		public List<JGn> GetWarnings() {
    			List<JGn> warnings = null;
    			return warnings;
    		}

    		/// <summary>
    		/// Stubbed out for a .NET ADO provider.
    		/// </summary>
    		public void ClearWarnings() { }

    		/// <summary>
    		/// (Subject to change!) Set the user's token store
    		/// </summary>
    		/// <param name="factory"></param>
    		public static void SetTokenStoreFactory(object factory) {
    			if (factory == null) {
    				throw new ArgumentNullException("Cannot assign null token store factory on connection");
    			}
    			tB.w(new kX(factory));
    		}

    		/// <summary>
    		/// Initializes provider properties and metadata for this connection
    		/// </summary>
    		private void InitializeProperties() {
    			ExcelConnectionStringBuilder connString = (ExcelConnectionStringBuilder)ConnString;

    			if (!this.aau.ContainsKey(pO.Wg("AccessKey")))
    				this.aau.E(pO.Wh("AccessKey"), connString.AccessKey); //string

    			if (!this.aau.ContainsKey(pO.Wg("AllowFormula")))
    				this.aau.E(pO.Wh("AllowFormula"), connString.AllowFormula); //bool

    			if (!this.aau.ContainsKey(pO.Wg("AuthKey")))
    				this.aau.E(pO.Wh("AuthKey"), connString.AuthKey); //string

    			if (!this.aau.ContainsKey(pO.Wg("AuthScheme")))
    				this.aau.E(pO.Wh("AuthScheme"), connString.AuthScheme); //string

    			if (!this.aau.ContainsKey(pO.Wg("AuthToken")))
    				this.aau.E(pO.Wh("AuthToken"), connString.AuthToken); //string

    			if (!this.aau.ContainsKey(pO.Wg("AutoCache")))
    				this.aau.E(pO.Wh("AutoCache"), connString.AutoCache); //bool

    			if (!this.aau.ContainsKey(pO.Wg("AWSAccessKey")))
    				this.aau.E(pO.Wh("AWSAccessKey"), connString.AWSAccessKey); //string

    			if (!this.aau.ContainsKey(pO.Wg("AWSPrincipalARN")))
    				this.aau.E(pO.Wh("AWSPrincipalARN"), connString.AWSPrincipalARN); //string

    			if (!this.aau.ContainsKey(pO.Wg("AWSRegion")))
    				this.aau.E(pO.Wh("AWSRegion"), connString.AWSRegion); //string

    			if (!this.aau.ContainsKey(pO.Wg("AWSRoleARN")))
    				this.aau.E(pO.Wh("AWSRoleARN"), connString.AWSRoleARN); //string

    			if (!this.aau.ContainsKey(pO.Wg("AWSSecretKey")))
    				this.aau.E(pO.Wh("AWSSecretKey"), connString.AWSSecretKey); //string

    			if (!this.aau.ContainsKey(pO.Wg("AWSSessionToken")))
    				this.aau.E(pO.Wh("AWSSessionToken"), connString.AWSSessionToken); //string

    			if (!this.aau.ContainsKey(pO.Wg("AzureAccessKey")))
    				this.aau.E(pO.Wh("AzureAccessKey"), connString.AzureAccessKey); //string

    			if (!this.aau.ContainsKey(pO.Wg("AzureEnvironment")))
    				this.aau.E(pO.Wh("AzureEnvironment"), connString.AzureEnvironment); //string

    			if (!this.aau.ContainsKey(pO.Wg("AzureSharedAccessSignature")))
    				this.aau.E(pO.Wh("AzureSharedAccessSignature"), connString.AzureSharedAccessSignature); //string

    			if (!this.aau.ContainsKey(pO.Wg("AzureStorageAccount")))
    				this.aau.E(pO.Wh("AzureStorageAccount"), connString.AzureStorageAccount); //string

    			if (!this.aau.ContainsKey(pO.Wg("AzureTenant")))
    				this.aau.E(pO.Wh("AzureTenant"), connString.AzureTenant); //string

    			if (!this.aau.ContainsKey(pO.Wg("BatchSize")))
    				this.aau.E(pO.Wh("BatchSize"), connString.BatchSize); //int

    			if (!this.aau.ContainsKey(pO.Wg("BrowsableSchemas")))
    				this.aau.E(pO.Wh("BrowsableSchemas"), connString.BrowsableSchemas); //string

    			if (!this.aau.ContainsKey(pO.Wg("BufferChanges")))
    				this.aau.E(pO.Wh("BufferChanges"), connString.BufferChanges); //bool

    			if (!this.aau.ContainsKey(pO.Wg("CacheConnection")))
    				this.aau.E(pO.Wh("CacheConnection"), connString.CacheConnection); //string

    			if (!this.aau.ContainsKey(pO.Wg("CacheDriver")))
    				this.aau.E(pO.Wh("CacheDriver"), connString.CacheDriver); //string

    			if (!this.aau.ContainsKey(pO.Wg("CacheLocation")))
    				this.aau.E(pO.Wh("CacheLocation"), connString.CacheLocation); //string

    			if (!this.aau.ContainsKey(pO.Wg("CacheMetadata")))
    				this.aau.E(pO.Wh("CacheMetadata"), connString.CacheMetadata); //bool

    			if (!this.aau.ContainsKey(pO.Wg("CacheProvider")))
    				this.aau.E(pO.Wh("CacheProvider"), connString.CacheProvider); //string

    			if (!this.aau.ContainsKey(pO.Wg("CacheTolerance")))
    				this.aau.E(pO.Wh("CacheTolerance"), connString.CacheTolerance); //int

    			if (!this.aau.ContainsKey(pO.Wg("CallbackURL")))
    				this.aau.E(pO.Wh("CallbackURL"), connString.CallbackURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("Charset")))
    				this.aau.E(pO.Wh("Charset"), connString.Charset); //string

    			if (!this.aau.ContainsKey(pO.Wg("ClientCulture")))
    				this.aau.E(pO.Wh("ClientCulture"), connString.ClientCulture); //string

    			if (!this.aau.ContainsKey(pO.Wg("ConnectionType")))
    				this.aau.E(pO.Wh("ConnectionType"), connString.ConnectionType); //string

    			if (!this.aau.ContainsKey(pO.Wg("Culture")))
    				this.aau.E(pO.Wh("Culture"), connString.Culture); //string

    			if (!this.aau.ContainsKey(pO.Wg("CustomHeaders")))
    				this.aau.E(pO.Wh("CustomHeaders"), connString.CustomHeaders); //string

    			if (!this.aau.ContainsKey(pO.Wg("CustomUrlParams")))
    				this.aau.E(pO.Wh("CustomUrlParams"), connString.CustomUrlParams); //string

    			if (!this.aau.ContainsKey(pO.Wg("DefaultDomain")))
    				this.aau.E(pO.Wh("DefaultDomain"), connString.DefaultDomain); //string

    			if (!this.aau.ContainsKey(pO.Wg("DefineTables")))
    				this.aau.E(pO.Wh("DefineTables"), connString.DefineTables); //string

    			if (!this.aau.ContainsKey(pO.Wg("EmptyValueMode")))
    				this.aau.E(pO.Wh("EmptyValueMode"), connString.EmptyValueMode); //string

    			if (!this.aau.ContainsKey(pO.Wg("EnableForeignKeyDetection")))
    				this.aau.E(pO.Wh("EnableForeignKeyDetection"), connString.EnableForeignKeyDetection); //bool

    			if (!this.aau.ContainsKey(pO.Wg("EnableOleDbCompatibility")))
    				this.aau.E(pO.Wh("EnableOleDbCompatibility"), connString.EnableOleDbCompatibility); //bool

    			if (!this.aau.ContainsKey(pO.Wg("ExcelFile")))
    				this.aau.E(pO.Wh("ExcelFile"), connString.ExcelFile); //string

    			if (!this.aau.ContainsKey(pO.Wg("FirewallPassword")))
    				this.aau.E(pO.Wh("FirewallPassword"), connString.FirewallPassword); //string

    			if (!this.aau.ContainsKey(pO.Wg("FirewallPort")))
    				this.aau.E(pO.Wh("FirewallPort"), connString.FirewallPort); //int

    			if (!this.aau.ContainsKey(pO.Wg("FirewallServer")))
    				this.aau.E(pO.Wh("FirewallServer"), connString.FirewallServer); //string

    			if (!this.aau.ContainsKey(pO.Wg("FirewallType")))
    				this.aau.E(pO.Wh("FirewallType"), connString.FirewallType); //string

    			if (!this.aau.ContainsKey(pO.Wg("FirewallUser")))
    				this.aau.E(pO.Wh("FirewallUser"), connString.FirewallUser); //string

    			if (!this.aau.ContainsKey(pO.Wg("HasCrossSheetReferences")))
    				this.aau.E(pO.Wh("HasCrossSheetReferences"), connString.HasCrossSheetReferences); //bool

    			if (!this.aau.ContainsKey(pO.Wg("Header")))
    				this.aau.E(pO.Wh("Header"), connString.Header); //bool

    			if (!this.aau.ContainsKey(pO.Wg("IgnoreCalcError")))
    				this.aau.E(pO.Wh("IgnoreCalcError"), connString.IgnoreCalcError); //string

    			if (!this.aau.ContainsKey(pO.Wg("IncludeCustomNames")))
    				this.aau.E(pO.Wh("IncludeCustomNames"), connString.IncludeCustomNames); //bool

    			if (!this.aau.ContainsKey(pO.Wg("IncludeDropboxTeamResources")))
    				this.aau.E(pO.Wh("IncludeDropboxTeamResources"), connString.IncludeDropboxTeamResources); //bool

    			if (!this.aau.ContainsKey(pO.Wg("IncludeDualTable")))
    				this.aau.E(pO.Wh("IncludeDualTable"), connString.IncludeDualTable); //bool

    			if (!this.aau.ContainsKey(pO.Wg("InitiateOAuth")))
    				this.aau.E(pO.Wh("InitiateOAuth"), connString.InitiateOAuth); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosKDC")))
    				this.aau.E(pO.Wh("KerberosKDC"), connString.KerberosKDC); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosKeytabFile")))
    				this.aau.E(pO.Wh("KerberosKeytabFile"), connString.KerberosKeytabFile); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosRealm")))
    				this.aau.E(pO.Wh("KerberosRealm"), connString.KerberosRealm); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosServiceKDC")))
    				this.aau.E(pO.Wh("KerberosServiceKDC"), connString.KerberosServiceKDC); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosServiceRealm")))
    				this.aau.E(pO.Wh("KerberosServiceRealm"), connString.KerberosServiceRealm); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosSPN")))
    				this.aau.E(pO.Wh("KerberosSPN"), connString.KerberosSPN); //string

    			if (!this.aau.ContainsKey(pO.Wg("KerberosTicketCache")))
    				this.aau.E(pO.Wh("KerberosTicketCache"), connString.KerberosTicketCache); //string

    			if (!this.aau.ContainsKey(pO.Wg("LimitKeySize")))
    				this.aau.E(pO.Wh("LimitKeySize"), connString.LimitKeySize); //bool

    			if (!this.aau.ContainsKey(pO.Wg("Location")))
    				this.aau.E(pO.Wh("Location"), connString.Location); //string

    			if (!this.aau.ContainsKey(pO.Wg("Logfile")))
    				this.aau.E(pO.Wh("Logfile"), connString.Logfile); //string

    			if (!this.aau.ContainsKey(pO.Wg("LogModules")))
    				this.aau.E(pO.Wh("LogModules"), connString.LogModules); //string

    			if (!this.aau.ContainsKey(pO.Wg("MapBigintToVarchar")))
    				this.aau.E(pO.Wh("MapBigintToVarchar"), connString.MapBigintToVarchar); //bool

    			if (!this.aau.ContainsKey(pO.Wg("MapToInt")))
    				this.aau.E(pO.Wh("MapToInt"), connString.MapToInt); //bool

    			if (!this.aau.ContainsKey(pO.Wg("MapToLongVarchar")))
    				this.aau.E(pO.Wh("MapToLongVarchar"), connString.MapToLongVarchar); //bool

    			if (!this.aau.ContainsKey(pO.Wg("MapToWVarchar")))
    				this.aau.E(pO.Wh("MapToWVarchar"), connString.MapToWVarchar); //bool

    			if (!this.aau.ContainsKey(pO.Wg("MaximumColumnSize")))
    				this.aau.E(pO.Wh("MaximumColumnSize"), connString.MaximumColumnSize); //int

    			if (!this.aau.ContainsKey(pO.Wg("MaxLogFileCount")))
    				this.aau.E(pO.Wh("MaxLogFileCount"), connString.MaxLogFileCount); //int

    			if (!this.aau.ContainsKey(pO.Wg("MaxLogFileSize")))
    				this.aau.E(pO.Wh("MaxLogFileSize"), connString.MaxLogFileSize); //string

    			if (!this.aau.ContainsKey(pO.Wg("MaxRows")))
    				this.aau.E(pO.Wh("MaxRows"), connString.MaxRows); //int

    			if (!this.aau.ContainsKey(pO.Wg("MFASerialNumber")))
    				this.aau.E(pO.Wh("MFASerialNumber"), connString.MFASerialNumber); //string

    			if (!this.aau.ContainsKey(pO.Wg("MFAToken")))
    				this.aau.E(pO.Wh("MFAToken"), connString.MFAToken); //string

    			if (!this.aau.ContainsKey(pO.Wg("NullValueMode")))
    				this.aau.E(pO.Wh("NullValueMode"), connString.NullValueMode); //string

    			if (!this.aau.ContainsKey(pO.Wg("NullValues")))
    				this.aau.E(pO.Wh("NullValues"), connString.NullValues); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthAccessTokenURL")))
    				this.aau.E(pO.Wh("OAuthAccessTokenURL"), connString.OAuthAccessTokenURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthAuthorizationURL")))
    				this.aau.E(pO.Wh("OAuthAuthorizationURL"), connString.OAuthAuthorizationURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthClientId")))
    				this.aau.E(pO.Wh("OAuthClientId"), connString.OAuthClientId); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthClientSecret")))
    				this.aau.E(pO.Wh("OAuthClientSecret"), connString.OAuthClientSecret); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthGrantType")))
    				this.aau.E(pO.Wh("OAuthGrantType"), connString.OAuthGrantType); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthIncludeCallbackURL")))
    				this.aau.E(pO.Wh("OAuthIncludeCallbackURL"), connString.OAuthIncludeCallbackURL); //bool

    			if (!this.aau.ContainsKey(pO.Wg("OAuthJWTCert")))
    				this.aau.E(pO.Wh("OAuthJWTCert"), connString.OAuthJWTCert); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthJWTCertPassword")))
    				this.aau.E(pO.Wh("OAuthJWTCertPassword"), connString.OAuthJWTCertPassword); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthJWTCertSubject")))
    				this.aau.E(pO.Wh("OAuthJWTCertSubject"), connString.OAuthJWTCertSubject); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthJWTCertType")))
    				this.aau.E(pO.Wh("OAuthJWTCertType"), connString.OAuthJWTCertType); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthJWTIssuer")))
    				this.aau.E(pO.Wh("OAuthJWTIssuer"), connString.OAuthJWTIssuer); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthJWTSubject")))
    				this.aau.E(pO.Wh("OAuthJWTSubject"), connString.OAuthJWTSubject); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthParams")))
    				this.aau.E(pO.Wh("OAuthParams"), connString.OAuthParams); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthPasswordGrantMode")))
    				this.aau.E(pO.Wh("OAuthPasswordGrantMode"), connString.OAuthPasswordGrantMode); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthRefreshTokenURL")))
    				this.aau.E(pO.Wh("OAuthRefreshTokenURL"), connString.OAuthRefreshTokenURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthRequestTokenURL")))
    				this.aau.E(pO.Wh("OAuthRequestTokenURL"), connString.OAuthRequestTokenURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthVerifier")))
    				this.aau.E(pO.Wh("OAuthVerifier"), connString.OAuthVerifier); //string

    			if (!this.aau.ContainsKey(pO.Wg("OAuthVersion")))
    				this.aau.E(pO.Wh("OAuthVersion"), connString.OAuthVersion); //string

    			if (!this.aau.ContainsKey(pO.Wg("Offline")))
    				this.aau.E(pO.Wh("Offline"), connString.Offline); //bool

    			if (!this.aau.ContainsKey(pO.Wg("OracleNamespace")))
    				this.aau.E(pO.Wh("OracleNamespace"), connString.OracleNamespace); //string

    			if (!this.aau.ContainsKey(pO.Wg("Orientation")))
    				this.aau.E(pO.Wh("Orientation"), connString.Orientation); //string

    			if (!this.aau.ContainsKey(pO.Wg("Other")))
    				this.aau.E(pO.Wh("Other"), connString.Other); //string

    			if (!this.aau.ContainsKey(pO.Wg("Password")))
    				this.aau.E(pO.Wh("Password"), connString.Password); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProjectId")))
    				this.aau.E(pO.Wh("ProjectId"), connString.ProjectId); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProxyAuthScheme")))
    				this.aau.E(pO.Wh("ProxyAuthScheme"), connString.ProxyAuthScheme); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProxyAutoDetect")))
    				this.aau.E(pO.Wh("ProxyAutoDetect"), connString.ProxyAutoDetect); //bool

    			if (!this.aau.ContainsKey(pO.Wg("ProxyExceptions")))
    				this.aau.E(pO.Wh("ProxyExceptions"), connString.ProxyExceptions); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProxyPassword")))
    				this.aau.E(pO.Wh("ProxyPassword"), connString.ProxyPassword); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProxyPort")))
    				this.aau.E(pO.Wh("ProxyPort"), connString.ProxyPort); //int

    			if (!this.aau.ContainsKey(pO.Wg("ProxyServer")))
    				this.aau.E(pO.Wh("ProxyServer"), connString.ProxyServer); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProxySSLType")))
    				this.aau.E(pO.Wh("ProxySSLType"), connString.ProxySSLType); //string

    			if (!this.aau.ContainsKey(pO.Wg("ProxyUser")))
    				this.aau.E(pO.Wh("ProxyUser"), connString.ProxyUser); //string

    			if (!this.aau.ContainsKey(pO.Wg("PseudoColumns")))
    				this.aau.E(pO.Wh("PseudoColumns"), connString.PseudoColumns); //string

    			if (!this.aau.ContainsKey(pO.Wg("Readonly")))
    				this.aau.E(pO.Wh("Readonly"), connString.Readonly); //bool

    			if (!this.aau.ContainsKey(pO.Wg("Recalculate")))
    				this.aau.E(pO.Wh("Recalculate"), connString.Recalculate); //bool

    			if (!this.aau.ContainsKey(pO.Wg("Region")))
    				this.aau.E(pO.Wh("Region"), connString.Region); //string

    			if (!this.aau.ContainsKey(pO.Wg("RowScanDepth")))
    				this.aau.E(pO.Wh("RowScanDepth"), connString.RowScanDepth); //int

    			if (!this.aau.ContainsKey(pO.Wg("RTK")))
    				this.aau.E(pO.Wh("RTK"), connString.RTK); //string

    			if (!this.aau.ContainsKey(pO.Wg("Scope")))
    				this.aau.E(pO.Wh("Scope"), connString.Scope); //string

    			if (!this.aau.ContainsKey(pO.Wg("SecretKey")))
    				this.aau.E(pO.Wh("SecretKey"), connString.SecretKey); //string

    			if (!this.aau.ContainsKey(pO.Wg("SharePointEdition")))
    				this.aau.E(pO.Wh("SharePointEdition"), connString.SharePointEdition); //string

    			if (!this.aau.ContainsKey(pO.Wg("ShowEmptyRows")))
    				this.aau.E(pO.Wh("ShowEmptyRows"), connString.ShowEmptyRows); //bool

    			if (!this.aau.ContainsKey(pO.Wg("SkipTop")))
    				this.aau.E(pO.Wh("SkipTop"), connString.SkipTop); //int

    			if (!this.aau.ContainsKey(pO.Wg("SQLDBMSName")))
    				this.aau.E(pO.Wh("SQLDBMSName"), connString.SQLDBMSName); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSHAuthMode")))
    				this.aau.E(pO.Wh("SSHAuthMode"), connString.SSHAuthMode); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSHClientCert")))
    				this.aau.E(pO.Wh("SSHClientCert"), connString.SSHClientCert); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSHClientCertPassword")))
    				this.aau.E(pO.Wh("SSHClientCertPassword"), connString.SSHClientCertPassword); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSHClientCertType")))
    				this.aau.E(pO.Wh("SSHClientCertType"), connString.SSHClientCertType); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSHPassword")))
    				this.aau.E(pO.Wh("SSHPassword"), connString.SSHPassword); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSHUser")))
    				this.aau.E(pO.Wh("SSHUser"), connString.SSHUser); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSLClientCert")))
    				this.aau.E(pO.Wh("SSLClientCert"), connString.SSLClientCert); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSLClientCertPassword")))
    				this.aau.E(pO.Wh("SSLClientCertPassword"), connString.SSLClientCertPassword); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSLClientCertSubject")))
    				this.aau.E(pO.Wh("SSLClientCertSubject"), connString.SSLClientCertSubject); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSLClientCertType")))
    				this.aau.E(pO.Wh("SSLClientCertType"), connString.SSLClientCertType); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSLMode")))
    				this.aau.E(pO.Wh("SSLMode"), connString.SSLMode); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSLServerCert")))
    				this.aau.E(pO.Wh("SSLServerCert"), connString.SSLServerCert); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSOLoginURL")))
    				this.aau.E(pO.Wh("SSOLoginURL"), connString.SSOLoginURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("SSOProperties")))
    				this.aau.E(pO.Wh("SSOProperties"), connString.SSOProperties); //string

    			if (!this.aau.ContainsKey(pO.Wg("StorageBaseURL")))
    				this.aau.E(pO.Wh("StorageBaseURL"), connString.StorageBaseURL); //string

    			if (!this.aau.ContainsKey(pO.Wg("Tables")))
    				this.aau.E(pO.Wh("Tables"), connString.Tables); //string

    			if (!this.aau.ContainsKey(pO.Wg("Timeout")))
    				this.aau.E(pO.Wh("Timeout"), connString.Timeout); //int

    			if (!this.aau.ContainsKey(pO.Wg("TypeDetectionScheme")))
    				this.aau.E(pO.Wh("TypeDetectionScheme"), connString.TypeDetectionScheme); //string

    			if (!this.aau.ContainsKey(pO.Wg("UpperCaseIdentifiers")))
    				this.aau.E(pO.Wh("UpperCaseIdentifiers"), connString.UpperCaseIdentifiers); //bool

    			if (!this.aau.ContainsKey(pO.Wg("URI")))
    				this.aau.E(pO.Wh("URI"), connString.URI); //string

    			if (!this.aau.ContainsKey(pO.Wg("UseFastInsert")))
    				this.aau.E(pO.Wh("UseFastInsert"), connString.UseFastInsert); //bool

    			if (!this.aau.ContainsKey(pO.Wg("User")))
    				this.aau.E(pO.Wh("User"), connString.User); //string

    			if (!this.aau.ContainsKey(pO.Wg("UserDefinedViews")))
    				this.aau.E(pO.Wh("UserDefinedViews"), connString.UserDefinedViews); //string

    			if (!this.aau.ContainsKey(pO.Wg("UseVirtualHosting")))
    				this.aau.E(pO.Wh("UseVirtualHosting"), connString.UseVirtualHosting); //bool

    			if (!this.aau.ContainsKey(pO.Wg("Verbosity")))
    				this.aau.E(pO.Wh("Verbosity"), connString.Verbosity); //string

    			if (!this.aau.ContainsKey(pO.Wg("Views")))
    				this.aau.E(pO.Wh("Views"), connString.Views); //string

    			foreach (KeyValuePair<string, string> kvp in connString.UndocumentedProperties) {
    				this.aau.E(pO.Wh(kvp.Key), kvp.Value);
    			}

    				return;
    		}
    }
}
