/*
 * Builds and reads connection strings for a Databricks provider on top of
 * DbConnectionStringBuilder. Each setting can live in up to three places: the base class's
 * key/value store, a per-platform ConnectionPropertiesBase object, and a dictionary for keywords
 * the typed properties don't cover. Assigning ConnectionString picks the platform from an
 * EvdeFenApp keyword, replaces the property manager, re-tokenizes the input and hands the rebuilt
 * text to the base class. Typed properties write the manager's field and then mirror the value
 * into the base store through SetValue, which also records the raw input. Keyword lookups strip
 * whitespace and lowercase first, then try the manager, then the fixed undocumented list, then the
 * _persist_ prefix.
 */
namespace ZenraRa
{
    using Microsoft.Win32;

    using System;
    using System.IO;
    using System.Data.Common;
    using System.Collections;
    using System.Threading;
    using System.Security.Permissions;
    using System.Web;
    using System.Globalization;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Security.Cryptography;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Collections.ObjectModel;

    using DataProviders;
  /// <summary>
  /// A helper class of type DbConnectionStringBuilder
 /// to create and manage the contents of Databricks ODBC provider connection strings. 
  /// </summary>
  [TypeConverter(typeof(DatabricksConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AuthScheme")]
  public class DatabricksConnectionStringBuilder : DbConnectionStringBuilder
  {
        /// <summary>
        /// Every typed property reads and writes this manager. PropertyManagerInternal creates it
        /// lazily for a null platform, and the ConnectionString setter replaces it with one for the
        /// parsed platform. After a replacement, values held by the earlier manager are no longer
        /// reachable from this builder.
        /// </summary>
        private ConnectionPropertiesBase _platPropertyManager;
        /// <summary>
        /// Values for undocumented and _persist_ keywords, stored as strings under the lowercase,
        /// whitespace-free keyword. Clear sets it to null and the UndocumentedProperties accessor
        /// recreates it, so code reading through that accessor never sees null.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;
        /// <summary>
        /// Receives every keyword/value pair that passes through SetValue. Like the dictionary
        /// above, it is created on demand and dropped by Clear.
        /// </summary>
        private RetryPolicy _userInputProperties;
        /// <summary>
        /// Per-instance copy of the fixed undocumented keyword list, built on first access and kept
        /// for the life of the builder, including across Clear.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// Chains to the string constructor with an empty string. That takes the empty branch of
        /// the ConnectionString setter, so no platform is detected and the manager is created later
        /// for a null platform.
        /// </summary>
        public DatabricksConnectionStringBuilder()
          : this("")
        {
        }
        /// <summary>
        /// Cache for Keys. Field initializers run before either constructor body, so this field and
        /// _comparer are already set when the constructor assigns ConnectionString, even though
        /// they are declared after the first constructor.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
        private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

        public DatabricksConnectionStringBuilder(string connString)
        {
            // Routes the argument through the ConnectionString setter, so tokenizing, platform
            // selection and filling the base store all happen during construction. Any exception
            // raised while the text is parsed escapes from the constructor.
            ConnectionString = connString;
        }

        /// <summary>
        /// Gets an instance of the ConnectionPropertiesBase class, which is an object that manages the interaction between the parent connection string and its child class.
        /// </summary>
        [Browsable(false)]
        internal ConnectionPropertiesBase PropertyManagerInternal
        {
            get
            {
                // This is the lazy path: the first typed property touched on a builder made from
                // an empty or null string gets a manager for a null platform.
                if (_platPropertyManager == null)
                {
                    _platPropertyManager = ConnectionPropertiesBase.i(null);
                }

                return _platPropertyManager;
            }
        }

    /// <summary>
    /// Gets or sets properties from the pseudo-underlying string.
    /// </summary>
    /// <remarks>
    /// Once a valid connection string is set, the parent class (DbConnectionStringBuilder) sets all 
    /// the keys and values that are passed in. If a provider-specific keys are passed in,
    /// this property sets them in the pseudo-underlying string. This ensures 
    /// that all information (documented and undocumented) is stored in the pseudo-underlying string. 
    /// This provider has to override all method so the the parent class(DbConnectionStringBuilder)
    /// uses the pseudo-underlying string as the real source for its operations.
    /// </remarks>
    public String ConnectionString
		{
    // This property hides the non-virtual base ConnectionString. A caller holding the builder as
    // DbConnectionStringBuilder therefore reaches the base class's getter and setter, not these.
    get
    {
      // The result is rebuilt from current state, not returned as the stored text. Documented
      // keywords come first, in the order Keys lists them, each lowercased with its spacing kept.
      // Undocumented keywords follow in the order of the fixed list.
      ConnectionStringWriter connStr = new ConnectionStringWriter();
      foreach (string keyword in Keys)
      {
        string kl = keyword.ToLowerInvariant(); 
        object obj;
        // ShouldSerialize is the base class's check and runs first; TryGetValue then confirms the
        // keyword resolves. Its out value is not used, because the value is read again through the
        // indexer on the next line.
        if (ShouldSerialize(kl) && TryGetValue(kl, out obj)) 
        {
          // A null value is written as null. Anything else is converted with the invariant
          // culture, so a bool becomes True or False and numbers get no culture-specific
          // formatting.
          connStr.X(kl, this[kl] == null ? null : Convert.ToString(this[kl], System.Globalization.CultureInfo.InvariantCulture)); 
        }
      }

      // Only keywords in the fixed list are emitted here. Entries stored under a _persist_ prefix
      // stay in UndocumentedProperties but are not part of this loop, so they do not appear in the
      // returned string.
      foreach (string keyword in ProviderUndocumentedPropertyList)
      {
        string kl = keyword.ToLowerInvariant();
        if (UndocumentedProperties.ContainsKey(kl))
        {
          connStr.X(kl, UndocumentedProperties[kl]);
        }
      }
       // The writer's r() supplies the final text. Reading this property twice in a row with no
       // change in between goes through the same steps and the same inputs both times.
       return connStr.r();
    }
    set
    {
      // Null and empty go straight to the base class and skip platform detection, so the current
      // manager and its values are kept.
      if (string.IsNullOrEmpty(value))
      {
                base.ConnectionString = value;
      }
      else
      {
                // The manager is replaced before the input is parsed. Any property access made
                // while the rebuilt string is stored therefore reaches the manager for the new
                // platform, not the old one.
                _platPropertyManager = ConnectionPropertiesBase.i(GetPlatform(value));

                // The input is read pair by pair with ConnectionStringReader and re-emitted with
                // ConnectionStringWriter; the loop ends when O() returns null. Only this rebuilt
                // text reaches the base class, never the raw input.
                ConnectionStringReader connStringTokenizer = new ConnectionStringReader(value);
        ConnectionStringWriter newConnString = new ConnectionStringWriter();
        ConnectionStringPair keyVal;
                while ((keyVal = connStringTokenizer.O()) != null)
        {
          newConnString.X(keyVal.P, keyVal.F); 
        }

                // The base class parses the rebuilt string into keyword/value pairs. A string it
                // cannot parse throws from here, after the manager has already been replaced.
                base.ConnectionString = newConnString.r();
            }
        }
        }
        /// <summary>
        /// DefaultValue on these properties only informs designers and property grids; nothing in
        /// this class applies it, so a getter returns whatever the manager holds.
        /// RefreshProperties.All makes a property grid re-read every property after one of them
        /// changes.
        /// </summary>
        [Category("")]
        [DefaultValue(true)]
        [Description("Prepare a query statement before its execution.")]
        [DisplayName("Allow Prepared Statement")]
        [RefreshProperties(RefreshProperties.All)]
        public bool AllowPreparedStatement
        {
        get { return PropertyManagerInternal.a; }
      // Every typed property has this shape: the setter writes the manager's field first, then
      // calls SetValue with the display name. If the field assignment throws, the base store is
      // left as it was.
      set { PropertyManagerInternal.a = value; SetValue("Allow Prepared Statement", value); }
    }
    
    [Description("The application name connection string property expresses the HTTP User-Agent.")]
    [DisplayName("Application Name")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    public String ApplicationName
		{
        // A null string is accepted: the manager field receives null, and SetValue writes null to
        // the base store instead of converting it.
        get { return PropertyManagerInternal.sf; }
      set { PropertyManagerInternal.sf = value; SetValue("Application Name", value); }
    }
    
        [Category("")]
        [Description("The timeout for asynchronous requests issued by the provider to download large result sets.")]
        [DefaultValue(300)]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Async Query Timeout")]
        public int AsyncQueryTimeout
        {
        get { return PropertyManagerInternal.x; }
      // An int reaches the base store as Convert.ToString text, so 300 is stored as "300". This
      // setter does no range check of its own.
      set { PropertyManagerInternal.x = value; SetValue("Async Query Timeout", value); }
    }
    
    /// <summary>
    /// The candidate list and TypeConverter offer choices to a designer. The setter below adds no
    /// check of its own, so a string outside the list is passed on unchanged.
    /// </summary>
    [DisplayName("Auth Scheme")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The authentication scheme used. Accepted entries are PersonalAccessToken, Basic, OAuthU2M, AzureServicePrincipal and AzureAD.")]
    [CandidateValue("PersonalAccessToken,Basic,OAuthU2M,OAuthM2M,AzureServicePrincipal,AzureAD")]
    [DefaultValue("PersonalAccessToken")]
    [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [Category("Authentication")]
        public string AuthScheme
    {
        get { return PropertyManagerInternal.sm; }
      // The base store key is the display name with its space, "Auth Scheme", while SetValue
      // records the input under the normalized form "authscheme".
      set { PropertyManagerInternal.sm = value; SetValue("Auth Scheme", value); }
    }

        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DefaultValue(false)]
        [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
        [DisplayName("Auto Cache")]
        public bool AutoCache
        {
        // A bool is stored in the base store as "True" or "False", the text Convert.ToString gives
        // for a boolean.
        get { return PropertyManagerInternal.Y; }
      set { PropertyManagerInternal.Y = value; SetValue("Auto Cache", value); }
    }
    
    [Description("Specifies your AWS account access key. This value is accessible from your AWS security credentials page.")]
    [DisplayName("AWS Access Key")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("AWS Authentication")]
    [DefaultValue("")]
    public String AWSAccessKey
		{
        get { return PropertyManagerInternal.r; }
      // The key is passed as plain text to the manager, the base store and the recorded user
      // input, like every other string property.
      set { PropertyManagerInternal.r = value; SetValue("AWS Access Key", value); }
    }
    
        [Category("AWS Authentication")]
        [Description("The hosting region for your Amazon Web Services.")]
        [DisplayName("AWS Region")]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,HYDERABAD,JAKARTA,MALAYSIA,MELBOURNE,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,CALGARY,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,SPAIN,STOCKHOLM,ZURICH,TELAVIV,BAHRAIN,UAE,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST,ISOLATEDUSEAST,ISOLATEDUSEASTB,ISOLATEDUSWEST,ISOLATEDEUWEST")]
        [DefaultValue("NORTHERNVIRGINIA")]
        [RefreshProperties(RefreshProperties.All)]
        public string AWSRegion 
        {
        // The default, NORTHERNVIRGINIA, is one of the candidate values. Other values are taken in
        // whatever case the caller supplies.
        get { return PropertyManagerInternal.P; }
      set { PropertyManagerInternal.P = value; SetValue("AWS Region", value); }
    }
    
        [Category("AWS Authentication")]
        [DisplayName("AWSS3 Bucket")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The name of your AWS S3 bucket.")]
        public string AWSS3Bucket 
        {
        get { return PropertyManagerInternal.sn; }
      // The display name "AWSS3 Bucket" is the exact base store key. Indexer lookups normalize it
      // to "awss3bucket", the same form the property name gives.
      set { PropertyManagerInternal.sn = value; SetValue("AWSS3 Bucket", value); }
    }
    
    [Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    [DisplayName("AWS Secret Key")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("AWS Authentication")]
    public String AWSSecretKey
		{
        get { return PropertyManagerInternal.v; }
      set { PropertyManagerInternal.v = value; SetValue("AWS Secret Key", value); }
    }
    
        [Category("Azure Authentication")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Azure Access Key")]
        [DefaultValue("")]
        [Description("The storage key associated with your Azure account.")]
        public string AzureAccessKey 
        {
        get { return PropertyManagerInternal.B; }
      // Like the other Azure storage settings, this is a plain string with no format check in this
      // class.
      set { PropertyManagerInternal.B = value; SetValue("Azure Access Key", value); }
    }
    
        [Category("Azure Authentication")]
        [Description("The name of your Azure Blob storage container.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Azure Blob Container")]
        [DefaultValue("")]
        public string AzureBlobContainer 
        {
        get { return PropertyManagerInternal.sr; }
      set { PropertyManagerInternal.sr = value; SetValue("Azure Blob Container", value); }
    }
    
    [DisplayName("Azure Client Id")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("AzureServicePrincipal Authentication")]
    [Description("The application(client) id of your Microsoft Azure Active Directory application.")]
    [DefaultValue("")]
    public String AzureClientId
		{
        get { return PropertyManagerInternal.C; }
      // The client id and the secret below are written independently. Setting one leaves the
      // other's manager field and base store entry unchanged.
      set { PropertyManagerInternal.C = value; SetValue("Azure Client Id", value); }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Azure Client Secret")]
    [DefaultValue("")]
    [Description("The application(client) secret of your Microsoft Azure Active Directory application.")]
    [Category("AzureServicePrincipal Authentication")]
    public String AzureClientSecret
		{
        get { return PropertyManagerInternal.k; }
      set { PropertyManagerInternal.k = value; SetValue("Azure Client Secret", value); }
    }
    
        [DefaultValue("")]
        [Category("Azure Authentication")]
        [DisplayName("Azure Storage Account")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The name of your Azure storage account.")]
        public string AzureStorageAccount 
        {
        get { return PropertyManagerInternal.S; }
      set { PropertyManagerInternal.S = value; SetValue("Azure Storage Account", value); }
    }
    
    [MyBrowsable]
    [DefaultValue("")]
    [DisplayName("Azure Tenant")]
    [Description("Identifies the Databricks tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Azure Authentication")]
    public String AzureTenant
		{
        get { return PropertyManagerInternal.h; }
      // Tenant and Tenant Id are separate keywords with separate manager fields. Their normalized
      // keys, "azuretenant" and "azuretenantid", differ only by the suffix.
      set { PropertyManagerInternal.h = value; SetValue("Azure Tenant", value); }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Category("AzureServicePrincipal Authentication")]
    [DefaultValue("")]
    [DisplayName("Azure Tenant Id")]
    [Description("The Tenant id of your Microsoft Azure Active Directory.")]
    public String AzureTenantId
		{
        get { return PropertyManagerInternal.t; }
      set { PropertyManagerInternal.t = value; SetValue("Azure Tenant Id", value); }
    }
    
    [DisplayName("Batch Size")]
    [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    public int BatchSize 
    {
        get { return PropertyManagerInternal.sy; }
      // The default 0 passes through unchanged. Negative numbers are stored too, since nothing
      // here checks the range.
      set { PropertyManagerInternal.sy = value; SetValue("Batch Size", value); }
    }

        [DisplayName("Browsable Schemas")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
        [Category("Schema")]
        public string BrowsableSchemas 
        {
        get { return PropertyManagerInternal.G; }
      // The comma-separated list is kept as one string; this class neither splits nor validates
      // it.
      set { PropertyManagerInternal.G = value; SetValue("Browsable Schemas", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("The connection string for the specified cache database.")]
        [DisplayName("Cache Connection")]
        [Category("Caching")]
        public string CacheConnection 
        {
        get { return PropertyManagerInternal.E; }
      // A whole connection string is held as one value of this keyword. It is stored as given,
      // with no parsing in this class.
      set { PropertyManagerInternal.E = value; SetValue("Cache Connection", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Caching")]
        [DisplayName("Cache Driver")]
        [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
        public string CacheDriver 
        {
        get { return PropertyManagerInternal.sz; }
      set { PropertyManagerInternal.sz = value; SetValue("Cache Driver", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("%APPDATA%\\EvdeFen\\Databricks Data Provider")]
        [DisplayName("Cache Location")]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        public string CacheLocation 
        {
        get { return PropertyManagerInternal.tl; }
      set { PropertyManagerInternal.tl = value; SetValue("Cache Location", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Category("Caching")]
        [DisplayName("Cache Metadata")]
        [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
        public bool CacheMetadata 
        {
        get { return PropertyManagerInternal.g; }
      // Like every bool property, the getter returns the manager's field, not a parse of the base
      // store's text.
      set { PropertyManagerInternal.g = value; SetValue("Cache Metadata", value); }
    }
    
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Category("Caching")]
        [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
        public string CacheProvider 
        {
        get { return PropertyManagerInternal.U; }
      set { PropertyManagerInternal.U = value; SetValue("Cache Provider", value); }
    }
    
        [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
        [DefaultValue(600)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Caching")]
        [DisplayName("Cache Tolerance")]
        public int CacheTolerance 
        {
        get { return PropertyManagerInternal.c; }
      set { PropertyManagerInternal.c = value; SetValue("Cache Tolerance", value); }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [DisplayName("Callback URL")]
    [Description("The URL users return to after authenticating to Databricks via OAuth.")]
    public String CallbackURL
		{
        get { return PropertyManagerInternal.tm; }
      // A URL is stored as an ordinary string; this class does no escaping or validation.
      set { PropertyManagerInternal.tm = value; SetValue("Callback URL", value); }
    }
    
        [DefaultValue("hive_metastore")]
        [Description("The default catalog name.")]
        [DisplayName("Catalog")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        public string Catalog 
        {
        get { return PropertyManagerInternal.w; }
      // The default catalog name is only a designer hint. A builder that never sets Catalog
      // returns whatever the manager starts with.
      set { PropertyManagerInternal.w = value; SetValue("Catalog", value); }
    }
    
        [DefaultValue(true)]
        [Category("Databricks")]
        [DisplayName("Check SQL Warehouse Availability")]
        [Description("This option specifies whether to check if the Databricks SQL Warehouse is up.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool CheckSQLWarehouseAvailability 
        {
        get { return PropertyManagerInternal.K; }
      set { PropertyManagerInternal.K = value; SetValue("Check SQL Warehouse Availability", value); }
    }
    
        [DisplayName("Cloud Storage Type")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Determine which cloud storage service will be used.")]
        [DefaultValue("DBFS")]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [CandidateValue("DBFS,Azure Blob storage,AWS S3")]
        [Category("Databricks")]
        public string CloudStorageType 
        {
        get { return PropertyManagerInternal.tr; }
      // Candidate values contain spaces, such as "Azure Blob storage". Values are stored as text,
      // so the spaces are kept exactly as supplied.
      set { PropertyManagerInternal.tr = value; SetValue("Cloud Storage Type", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("-1")]
        [DisplayName("Connect Retry Wait Time")]
        [Description("This property specifies the number of seconds to wait prior to retrying a connection request.")]
        [Category("")]
        public string ConnectRetryWaitTime 
        {
        get { return PropertyManagerInternal.Q; }
      // Declared as a string although the default "-1" is numeric. The text is passed through
      // without being parsed as a number.
      set { PropertyManagerInternal.Q = value; SetValue("Connect Retry Wait Time", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Database")]
        [Description("The name of the Databricks database.")]
        [DefaultValue("")]
        [Category("Authentication")]
        public string Database 
        {
        get { return PropertyManagerInternal.F; }
      set { PropertyManagerInternal.F = value; SetValue("Database", value); }
    }
    
    [Description("The Databricks account ID.")]
    [DefaultValue("")]
    [DisplayName("Databricks Account Id")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    public String DatabricksAccountId
		{
        get { return PropertyManagerInternal.vj; }
      set { PropertyManagerInternal.vj = value; SetValue("Databricks Account Id", value); }
    }
    
    [DefaultValue("1048576")]
    [Description("Sets the default length of a string field for a provider.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Default Column Size")]
    [Category("")]
    public String DefaultColumnSize
		{
        get { return PropertyManagerInternal.j; }
      // String-typed like ConnectRetryWaitTime, so a non-numeric value is accepted here.
      set { PropertyManagerInternal.j = value; SetValue("Default Column Size", value); }
    }
    
        [DefaultValue("")]
        [Description("This property is used for the Oracle Database Gateway for ODBC.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Default Domain")]
        public string DefaultDomain 
        {
        get { return PropertyManagerInternal.Z; }
      set { PropertyManagerInternal.Z = value; SetValue("Default Domain", value); }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
    [DisplayName("Describe Command")]
    [Description("The describe command used to communicate with the Hive server. Accepted entries are DESCRIBE and DESC.")]
    [Category("")]
    [DefaultValue("DESCRIBE")]
    [CandidateValue("DESCRIBE,DESC")]
        public string DescribeCommand
    {
        get { return PropertyManagerInternal.oM; }
      // Only DESCRIBE and DESC are offered as candidates, but the setter stores any string it is
      // given.
      set { PropertyManagerInternal.oM = value; SetValue("Describe Command", value); }
    }
    
        [DefaultValue(true)]
        [DisplayName("Detect View")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies whether to use DESCRIBE FORMATTED ... to detect the specified table is view or not.")]
        [Category("")]
        public bool DetectView 
        {
        get { return PropertyManagerInternal.O; }
      // Most bool properties default to false; this one defaults to true. Because DefaultValue
      // applies nothing, the real starting value is whatever the manager holds.
      set { PropertyManagerInternal.O = value; SetValue("Detect View", value); }
    }
    
        [DefaultValue(false)]
        [Category("")]
        [Description("Whether to detect the foreign keys in ODBC.")]
        [DisplayName("Enable Foreign Key Detection")]
        [RefreshProperties(RefreshProperties.All)]
        public bool EnableForeignKeyDetection 
        {
        get { return PropertyManagerInternal.X; }
      set { PropertyManagerInternal.X = value; SetValue("Enable Foreign Key Detection", value); }
    }
    
        [PasswordPropertyText(true)]
        [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
        [Category("Firewall")]
        [DefaultValue("")]
        [DisplayName("Firewall Password")]
        [RefreshProperties(RefreshProperties.All)]
        public string FirewallPassword 
        {
        get { return PropertyManagerInternal.oo; }
      // PasswordPropertyText masks the value in a property grid. It does not change how the value
      // is stored: it is still plain text in the base store and in the recorded input.
      set { PropertyManagerInternal.oo = value; SetValue("Firewall Password", value); }
    }
    
        [Category("Firewall")]
        [DisplayName("Firewall Port")]
        [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
        [DefaultValue(0)]
        [RefreshProperties(RefreshProperties.All)]
        public int FirewallPort 
        {
        get { return PropertyManagerInternal.s; }
      // The default 0 is stored as "0" once set; the port range is not checked here.
      set { PropertyManagerInternal.s = value; SetValue("Firewall Port", value); }
    }
    
        [DisplayName("Firewall Server")]
        [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
        [Category("Firewall")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string FirewallServer 
        {
        get { return PropertyManagerInternal.or; }
      set { PropertyManagerInternal.or = value; SetValue("Firewall Server", value); }
    }
    
        [DefaultValue("NONE")]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [DisplayName("Firewall Type")]
        [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
        [Category("Firewall")]
        public string FirewallType 
        {
        get { return PropertyManagerInternal.oP; }
      // Candidate values are NONE, TUNNEL, SOCKS4 and SOCKS5; the setter does not compare against
      // them.
      set { PropertyManagerInternal.oP = value; SetValue("Firewall Type", value); }
    }
    
        [DisplayName("Firewall User")]
        [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Firewall")]
        public string FirewallUser 
        {
        get { return PropertyManagerInternal.oL; }
      set { PropertyManagerInternal.oL = value; SetValue("Firewall User", value); }
    }
    
        [DefaultValue("")]
        [Description("The path component of the URL endpoint.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("HTTP Path")]
        [Category("Authentication")]
        [MyBrowsable]
        public string HTTPPath 
        {
        get { return PropertyManagerInternal.ov; }
      // The path is one string value; slashes and other URL characters are stored unchanged.
      set { PropertyManagerInternal.ov = value; SetValue("HTTP Path", value); }
    }
    
        [DisplayName("Include Dual Table")]
        [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue(false)]
        public bool IncludeDualTable 
        {
        get { return PropertyManagerInternal.vk; }
      set { PropertyManagerInternal.vk = value; SetValue("Include Dual Table", value); }
    }
    
        [DefaultValue("GETANDREFRESH")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
        [DisplayName("Initiate OAuth")]
        [Category("OAuth")]
        [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        public string InitiateOAuth 
        {
        get { return PropertyManagerInternal.oB; }
      // The default GETANDREFRESH is one of three candidates. This setter only stores the text.
      set { PropertyManagerInternal.oB = value; SetValue("Initiate OAuth", value); }
    }
    
        [Description("The maximum length of a primary key column.")]
        [DisplayName("Limit Key Size")]
        [DefaultValue(255)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        public int LimitKeySize 
        {
        get { return PropertyManagerInternal.wv; }
      set { PropertyManagerInternal.wv = value; SetValue("Limit Key Size", value); }
    }
    
        [Category("Schema")]
        [DisplayName("Location")]
        [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("%APPDATA%\\EvdeFen\\Databricks Data Provider\\Schema")]
        public string Location 
        {
        get { return PropertyManagerInternal.on; }
      // The default has the same unexpanded %APPDATA% form as CacheLocation, with a Schema
      // subfolder appended.
      set { PropertyManagerInternal.on = value; SetValue("Location", value); }
    }
    
        [DisplayName("Logfile")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
        [DefaultValue("")]
        [Category("Logging")]
        public string Logfile 
        {
        get { return PropertyManagerInternal.oC; }
      // FileSelector is attached as the designer editor. The path itself is stored as text and not
      // checked for existence.
      set { PropertyManagerInternal.oC = value; SetValue("Logfile", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [DisplayName("Log Modules")]
        [Category("Logging")]
        [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
        public string LogModules 
        {
        get { return PropertyManagerInternal.ok; }
      set { PropertyManagerInternal.ok = value; SetValue("Log Modules", value); }
    }
    
        [DisplayName("Map Bigint To Varchar")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [Category("")]
        [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
        public bool MapBigintToVarchar 
        {
        get { return PropertyManagerInternal.xm; }
      set { PropertyManagerInternal.xm = value; SetValue("Map Bigint To Varchar", value); }
    }
    
        [Category("")]
        [DefaultValue(false)]
        [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Map To Int")]
        public bool MapToInt 
        {
        get { return PropertyManagerInternal.xv; }
      set { PropertyManagerInternal.xv = value; SetValue("Map To Int", value); }
    }
    
        [DefaultValue("-1")]
        [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
        [DisplayName("Map To Long Varchar")]
        [Category("")]
        [RefreshProperties(RefreshProperties.All)]
        public string MapToLongVarchar 
        {
        get { return PropertyManagerInternal.oS; }
      // String-typed with default "-1", like ConnectRetryWaitTime; no numeric parsing happens
      // here.
      set { PropertyManagerInternal.oS = value; SetValue("Map To Long Varchar", value); }
    }
    
        [Category("")]
        [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [DisplayName("Map To WVarchar")]
        public bool MapToWVarchar 
        {
        get { return PropertyManagerInternal.yh; }
      set { PropertyManagerInternal.yh = value; SetValue("Map To WVarchar", value); }
    }
    
        [DefaultValue(16000)]
        [DisplayName("Maximum Column Size")]
        [Category("")]
        [Description("The maximum column size.")]
        [RefreshProperties(RefreshProperties.All)]
        public int MaximumColumnSize 
        {
        get { return PropertyManagerInternal.ym; }
      set { PropertyManagerInternal.ym = value; SetValue("Maximum Column Size", value); }
    }
    
        [DisplayName("Max Log File Count")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
        [Category("Logging")]
        [DefaultValue(-1)]
        public int MaxLogFileCount 
        {
        get { return PropertyManagerInternal.D; }
      // The default -1 is a plain int. This setter gives negative numbers no special handling.
      set { PropertyManagerInternal.D = value; SetValue("Max Log File Count", value); }
    }
    
        [Category("Logging")]
        [DisplayName("Max Log File Size")]
        [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("100MB")]
        public string MaxLogFileSize 
        {
        get { return PropertyManagerInternal.oh; }
      // Held as text such as "100MB", not as a byte count. Any unit parsing happens outside this
      // class.
      set { PropertyManagerInternal.oh = value; SetValue("Max Log File Size", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(-1)]
        [DisplayName("Max Rows")]
        [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
        [Category("")]
        public int MaxRows 
        {
        get { return PropertyManagerInternal.yr; }
      // Any int, negative ones included, is stored and mirrored as text.
      set { PropertyManagerInternal.yr = value; SetValue("Max Rows", value); }
    }
    
    [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Access Token")]
    [Category("OAuth")]
    [DefaultValue("")]
    public String OAuthAccessToken
		{
        get { return PropertyManagerInternal.ot; }
      set { PropertyManagerInternal.ot = value; SetValue("OAuth Access Token", value); }
    }
    
    [DefaultValue("")]
    [Category("OAuth")]
    [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
    [DisplayName("OAuth Client Id")]
    [RefreshProperties(RefreshProperties.All)]
    public String OAuthClientId
		{
        get { return PropertyManagerInternal.oG; }
      set { PropertyManagerInternal.oG = value; SetValue("OAuth Client Id", value); }
    }
    
    [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
    [Category("OAuth")]
    [DisplayName("OAuth Client Secret")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public String OAuthClientSecret
		{
        get { return PropertyManagerInternal.oE; }
      set { PropertyManagerInternal.oE = value; SetValue("OAuth Client Secret", value); }
    }
    
    [DefaultValue("")]
    [DisplayName("OAuth Expires In")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    [Category("OAuth")]
    public String OAuthExpiresIn
		{
        get { string returnValue = PropertyManagerInternal.od; return returnValue; }
      // The getter's local variable changes nothing; it returns the manager's field just like the
      // other getters.
      set { PropertyManagerInternal.od = value; SetValue("OAuth Expires In", value); }
    }

        [DisplayName("OAuth Level")]
        [Description("You can generate an access token at either the Databricks account level or workspace level.")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("WorkspaceLevel,AccountLevel")]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [Category("OAuth")]
        [DefaultValue("WorkspaceLevel")]
        public string OAuthLevel 
        {
        get { return PropertyManagerInternal.oa; }
      set { PropertyManagerInternal.oa = value; SetValue("OAuth Level", value); }
    }

        [Category("OAuth")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Gets and refreshes the currently-active OAuth Access Token.")]
        [DisplayName("OAuth Refresh Token")]
        public string OAuthRefreshToken 
        {
        get { return PropertyManagerInternal.oU; }
      set { PropertyManagerInternal.oU = value; SetValue("OAuth Refresh Token", value); }
    }
    
        [Category("OAuth")]
        [DefaultValue("registry://%DSN%")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("OAuth Settings Location")]
        [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
        [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
        public string OAuthSettingsLocation 
        {
        get { return PropertyManagerInternal.oy; }
      set { PropertyManagerInternal.oy = value; SetValue("OAuth Settings Location", value); }
    }
    
    [DisplayName("OAuth Token Timestamp")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    public String OAuthTokenTimestamp
		{
        get { return PropertyManagerInternal.ow; }
      // A string, not a number, so a timestamp in milliseconds is stored exactly as it was typed.
      set { PropertyManagerInternal.ow = value; SetValue("OAuth Token Timestamp", value); }
    }
    
    [DisplayName("OAuth Verifier")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
    public String OAuthVerifier
		{
        get { return PropertyManagerInternal.oi; }
      set { PropertyManagerInternal.oi = value; SetValue("OAuth Verifier", value); }
    }
    
        [Description("Get the data from the specified cache database instead of live Databricks data.")]
        [Category("Caching")]
        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool Offline 
        {
        get { return PropertyManagerInternal.b; }
      set { PropertyManagerInternal.b = value; SetValue("Offline", value); }
    }
    
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
        [DefaultValue("")]
        [Category("")]
        public string Other 
        {
        get { return PropertyManagerInternal.oQ; }
      // Holds its own semicolon-separated list inside a single value. It is not split into
      // separate keywords here.
      set { PropertyManagerInternal.oQ = value; SetValue("Other", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [Description("Set this property to define primary keys.")]
        [DisplayName("Primary Key Identifiers")]
        [Category("Schema")]
        [DefaultValue("")]
        public string PrimaryKeyIdentifiers 
        {
        get { return PropertyManagerInternal.oF; }
      set { PropertyManagerInternal.oF = value; SetValue("Primary Key Identifiers", value); }
    }
    
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [Description("The Protocol Version used to authenticate with Databricks.")]
        [Category("Authentication")]
        [DisplayName("Protocol Version")]
        [RefreshProperties(RefreshProperties.All)]
        [CandidateValue("1,2,3,4,5,6,7,8")]
        [DefaultValue("8")]
        public string ProtocolVersion 
        {
        get { return PropertyManagerInternal.ox; }
      // Candidate values are digits but the type is string, so "8" and 8 are not interchangeable
      // when the value is assigned through the indexer.
      set { PropertyManagerInternal.ox = value; SetValue("Protocol Version", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
        [DefaultValue("BASIC")]
        [Category("Proxy")]
        [DisplayName("Proxy Auth Scheme")]
        [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
        public string ProxyAuthScheme 
        {
        get { return PropertyManagerInternal.oj; }
      set { PropertyManagerInternal.oj = value; SetValue("Proxy Auth Scheme", value); }
    }
    
        [DisplayName("Proxy Auto Detect")]
        [Category("Proxy")]
        [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool ProxyAutoDetect 
        {
        get { return PropertyManagerInternal.N; }
      set { PropertyManagerInternal.N = value; SetValue("Proxy Auto Detect", value); }
    }
    
        [Category("Proxy")]
        [DisplayName("Proxy Exceptions")]
        [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string ProxyExceptions 
        {
        get { return PropertyManagerInternal.oZ; }
      set { PropertyManagerInternal.oZ = value; SetValue("Proxy Exceptions", value); }
    }
    
        [PasswordPropertyText(true)]
        [Category("Proxy")]
        [DisplayName("Proxy Password")]
        [Description("The password associated with the user specified in the ProxyUser connection property.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string ProxyPassword 
        {
        get { return PropertyManagerInternal.rM; }
      set { PropertyManagerInternal.rM = value; SetValue("Proxy Password", value); }
    }
    
        [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DisplayName("Proxy Port")]
        [DefaultValue(80)]
        public int ProxyPort 
        {
        get { return PropertyManagerInternal.ze; }
      // The default 80 is stored as "80" once set, with no range check.
      set { PropertyManagerInternal.ze = value; SetValue("Proxy Port", value); }
    }
    
        [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
        [DisplayName("Proxy Server")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Proxy")]
        [DefaultValue("")]
        public string ProxyServer 
        {
        get { return PropertyManagerInternal.ro; }
      set { PropertyManagerInternal.ro = value; SetValue("Proxy Server", value); }
    }
    
        [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
        [DefaultValue("AUTO")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [Category("Proxy")]
        [DisplayName("Proxy SSL Type")]
        [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
        public string ProxySSLType 
        {
        get { return PropertyManagerInternal.rr; }
      set { PropertyManagerInternal.rr = value; SetValue("Proxy SSL Type", value); }
    }
    
        [Category("Proxy")]
        [DisplayName("Proxy User")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
        public string ProxyUser 
        {
        get { return PropertyManagerInternal.rP; }
      set { PropertyManagerInternal.rP = value; SetValue("Proxy User", value); }
    }
    
        [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Pseudo Columns")]
        [DefaultValue("")]
        [Category("")]
        public string PseudoColumns 
        {
        get { return PropertyManagerInternal.rL; }
      // The Table=Column list is one opaque string to this class.
      set { PropertyManagerInternal.rL = value; SetValue("Pseudo Columns", value); }
    }
    
        [Category("Databricks")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This option controls whether to query all catalogs and schemas/databases or only specified ones. The default catalog is specified by the property Catalog . The default schema/database is specified by the property Database .")]
        [DefaultValue(true)]
        [DisplayName("Query All Metadata")]
        public bool QueryAllMetadata 
        {
        get { return PropertyManagerInternal.zl; }
      set { PropertyManagerInternal.zl = value; SetValue("Query All Metadata", value); }
    }
    
        [Category("")]
        [DisplayName("Query Passthrough")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This option passes the query to the Databricks server as is.")]
        public bool QueryPassthrough 
        {
        get { return PropertyManagerInternal.e; }
      set { PropertyManagerInternal.e = value; SetValue("Query Passthrough", value); }
    }

        [Category("Databricks")]
        [DefaultValue(false)]
        [Description("Specifies whether to use DESCRIBE FORMATTED ... to query detailed table information. If set to True, the query runs for a long time.")]
        [DisplayName("Query Table Details")]
        [RefreshProperties(RefreshProperties.All)]
        public bool QueryTableDetails 
        {
        get { return PropertyManagerInternal.H; }
      set { PropertyManagerInternal.H = value; SetValue("Query Table Details", value); }
    }
    
        [Description("Toggles read-only access to Databricks from the provider.")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DisplayName("Readonly")]
        [DefaultValue(false)]
        public bool Readonly 
        {
        get { return PropertyManagerInternal.zr; }
      set { PropertyManagerInternal.zr = value; SetValue("Readonly", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
        [DefaultValue("")]
        [Category("")]
        [DisplayName("RTK")]
        public string RTK 
        {
        get { string returnValue = PropertyManagerInternal.rv; return returnValue; }
      // Reads through a local like OAuthExpiresIn. The value is stored unchanged.
      set { PropertyManagerInternal.rv = value; SetValue("RTK", value); }
    }
    
    [Category("Authentication")]
    [MyBrowsable]
    [Description("The host name or IP address of the server hosting the Databricks database.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Server")]
    public String Server
		{
        get { return PropertyManagerInternal.rB; }
      // Server is one of the properties marked MyBrowsable, along with HTTPPath, Token and
      // AzureTenant.
      set { PropertyManagerInternal.rB = value; SetValue("Server", value); }
    }

        [DisplayName("Server Configurations")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [DefaultValue("")]
        [Description("A name-value list of server configuration variables to override the server defaults.")]
        public string ServerConfigurations 
        {
        get { return PropertyManagerInternal.rn; }
      set { PropertyManagerInternal.rn = value; SetValue("Server Configurations", value); }
    }
    
        [DisplayName("Server Time Zone")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [Category("")]
        [DefaultValue("UTC")]
        [CandidateValue("UTC,LOCAL")]
        [Description("Determine how to interpret datetime values \u200B\u200Bfrom the server.")]
        public string ServerTimeZone 
        {
        get { return PropertyManagerInternal.rC; }
      set { PropertyManagerInternal.rC = value; SetValue("Server Time Zone", value); }
    }
    
        [Description(@"Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
        [Category("SSL")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("SSL Client Cert")]
        [DefaultValue("")]
        public string SSLClientCert 
        {
        get { return PropertyManagerInternal.rk; }
      // The MultilineStringEditor attribute lets a designer edit multi-line text. That text is
      // stored as one value.
      set { PropertyManagerInternal.rk = value; SetValue("SSL Client Cert", value); }
    }
    
        [DefaultValue("")]
        [Category("SSL")]
        [PasswordPropertyText(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
        [DisplayName("SSL Client Cert Password")]
        public string SSLClientCertPassword 
        {
        get { return PropertyManagerInternal.rS; }
      set { PropertyManagerInternal.rS = value; SetValue("SSL Client Cert Password", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
        [DefaultValue("*")]
        [Category("SSL")]
        [DisplayName("SSL Client Cert Subject")]
        public string SSLClientCertSubject 
        {
        get { return PropertyManagerInternal.rh; }
      // The default "*" is a literal string here; this class does not interpret the wildcard.
      set { PropertyManagerInternal.rh = value; SetValue("SSL Client Cert Subject", value); }
    }

        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
        [TypeConverter(typeof(DatabricksConnectionStringBuilderConverter))]
        [DisplayName("SSL Client Cert Type")]
        [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
        [DefaultValue("USER")]
        [Category("SSL")]
        public string SSLClientCertType 
        {
        get { return PropertyManagerInternal.rt; }
      set { PropertyManagerInternal.rt = value; SetValue("SSL Client Cert Type", value); }
    }

        [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("SSL Server Cert")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("SSL")]
        public string SSLServerCert 
        {
        get { return PropertyManagerInternal.rG; }
      set { PropertyManagerInternal.rG = value; SetValue("SSL Server Cert", value); }
    }
    
        [Category("Databricks")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Store Table In Cloud")]
        [DefaultValue(false)]
        [Description("This option specifies whether Databricks server will create and save tables in cloud storage.")]
        public bool StoreTableInCloud 
        {
        get { return PropertyManagerInternal.zs; }
      set { PropertyManagerInternal.zs = value; SetValue("Store Table In Cloud", value); }
    }

        [DisplayName("Tables")]
        [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
        [Category("Schema")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string Tables 
        {
        get { return PropertyManagerInternal.rE; }
      set { PropertyManagerInternal.rE = value; SetValue("Tables", value); }
    }
    
        [DisplayName("Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("")]
        [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
        [DefaultValue(60)]
        public int Timeout 
        {
        get { return PropertyManagerInternal.zv; }
      // 0 is stored like any other value; this class attaches no meaning to it.
      set { PropertyManagerInternal.zv = value; SetValue("Timeout", value); }
    }
    
    [DisplayName("Token")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The token used to access the Databricks server.")]
    [DefaultValue("")]
    [MyBrowsable]
    [Category("Authentication")]
    public string Token 
    {
        get { return PropertyManagerInternal.rd; }
      // Stored as plain text in all three places that SetValue and the manager field use.
      set { PropertyManagerInternal.rd = value; SetValue("Token", value); }
    }
    
        [DefaultValue(false)]
        [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Upper Case Identifiers")]
        [Category("")]
        public bool UpperCaseIdentifiers 
        {
        get { return PropertyManagerInternal.aaa; }
      set { PropertyManagerInternal.aaa = value; SetValue("Upper Case Identifiers", value); }
    }
    
        [DefaultValue(false)]
        [Description("This option specifies whether to use CloudFetch to improve query efficiency when the data volume of the table is large.")]
        [DisplayName("Use Cloud Fetch")]
        [Category("Databricks")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseCloudFetch 
        {
        get { return PropertyManagerInternal.aab; }
      set { PropertyManagerInternal.aab = value; SetValue("Use Cloud Fetch", value); }
    }
    
        [Description("This option specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API.The GetColumns Thrift API works for the Apache Spark 3.0.0 or later.")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Use Desc Table Query")]
        [Category("")]
        [DefaultValue(true)]
        public bool UseDescTableQuery 
        {
        get { return PropertyManagerInternal.aac; }
      set { PropertyManagerInternal.aac = value; SetValue("Use Desc Table Query", value); }
    }
    
        [DefaultValue(false)]
        [Category("")]
        [Description("DEPRECATED. This property is no longer supported, and should not be used. It will be removed in a future release.")]
        [DisplayName("Use Insert Select Syntax")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseInsertSelectSyntax 
        {
        get { return PropertyManagerInternal.p; }
      // Still read from and written to the manager like every other bool, despite its description.
      set { PropertyManagerInternal.p = value; SetValue("Use Insert Select Syntax", value); }
    }

        [DisplayName("Use Legacy Data Model")]
        [Category("Databricks")]
        [DefaultValue(true)]
        [Description("This option specifies whether to support Unity Catalog.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseLegacyDataModel 
        {
        get { return PropertyManagerInternal.aad; }
      set { PropertyManagerInternal.aad = value; SetValue("Use Legacy Data Model", value); }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [DisplayName("User")]
    [Description("The username used to authenticate with Databricks.")]
    [DefaultValue("")]
    public String User
		{
        get { return PropertyManagerInternal.ra; }
      set { PropertyManagerInternal.ra = value; SetValue("User", value); }
    }

        [DefaultValue("")]
        [DisplayName("User Defined Views")]
        [Category("")]
        [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
        [RefreshProperties(RefreshProperties.All)]
        public string UserDefinedViews 
        {
        get { return PropertyManagerInternal.rU; }
      set { PropertyManagerInternal.rU = value; SetValue("User Defined Views", value); }
    }
    
        [DisplayName("Use Upload Api")]
        [Description("This option specifies whether the Databricks Upload API will be used when executing Bulk INSERT operations.")]
        [Category("Databricks")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseUploadApi 
        {
        get { return PropertyManagerInternal.aae; }
      set { PropertyManagerInternal.aae = value; SetValue("Use Upload Api", value); }
    }
    
        [DisplayName("Verbosity")]
        [Category("Logging")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
        [DefaultValue("1")]
        public string Verbosity 
        {
        get { return PropertyManagerInternal.ry; }
      // A string, so the 1 to 5 range in its description is not enforced by this setter.
      set { PropertyManagerInternal.ry = value; SetValue("Verbosity", value); }
    }
    
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
        [Category("Schema")]
        [DisplayName("Views")]
        public string Views 
        {
        get { return PropertyManagerInternal.rw; }
      // Last typed property. Like all the others it bypasses TrySetValue, so the KeywordValidator
      // check used on the indexer path does not apply to it.
      set { PropertyManagerInternal.rw = value; SetValue("Views", value); }
    }
    
        /// <param name="key">The keyword whos associated value should be retured.</param>
  /// <value>An object representing the value for the specified keyword.</value>
  /// <remarks>
  /// This property is identical to the Item property of the parent 
  /// class but takes advantage of the PropertyDescriptor pattern 
  /// to simplify the design.
  /// </remarks>
  public override Object this[String key]
    {
        get
        {
            object value = null;
            // TryGetValue normalizes its own copy of the key. An undocumented keyword that was
            // never set returns null here instead of throwing.
            if (TryGetValue(key, out value))
                return value;
            // The exception carries the key exactly as the caller passed it, with its spacing and
            // case, not the normalized form.
            throw InvalidKeyword(key);
        }
        set
        {
            // The indexer setter goes through TrySetValue, unlike the typed properties. That path
            // is the one that consults KeywordValidator and can store undocumented keywords.
            if (!TrySetValue(key, value))
                throw InvalidKeyword(key);
        }
    }
    /// <summary>
    /// Clears the contents of the pseudo-underlying connection string.
    /// </summary>
    public override void Clear()
    {
        // Order: base store first, then the manager's M(), then the two lazily created stores are
        // dropped. The manager object itself, the Keys cache and the undocumented keyword list are
        // kept.
        base.Clear();
        PropertyManagerInternal.M();
        _undocumentedProperties = null;
        _userInputProperties = null;
    }

    /// <summary>
    /// The collection of keywords that apply for DatabricksConnectionStringBuilder.
    /// </summary>
    public override ICollection Keys
    {
      get
      {        
        // Built once from the manager's V() list and copied into a read-only wrapper. Later
        // changes to that list, or a manager replaced by a new ConnectionString, leave the cached
        // result unchanged.
        if (_validKeyWords == null) 
            {

                List<string> wordList = PropertyManagerInternal.V();
                _validKeyWords = new ReadOnlyCollection<string>(wordList.ToArray());
            }
      return _validKeyWords;
        }
    }

    /// <summary>
    /// Removes an individual property from the connection string.
    /// </summary>
    public override bool Remove(string key)
        {
            // The key is normalized before the undocumented lookup, so "Fetch Size" removes a
            // stored "fetchsize". Success returns at once without touching the base store.
            if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
            {
                return true;
            }
            // Returns true only when both the base store and the property manager drop the key.
            // The base store is tried first, so a key absent there never reaches the manager.
            // Undocumented keywords are removed from their own list above.
            string displayName = PropertyManagerInternal.L(regex.Replace(key, string.Empty).ToLowerInvariant());
            // When L returns null or empty for the normalized key, the caller's original key is
            // used for both base.Remove and the manager's o().
            key = string.IsNullOrEmpty(displayName) ? key : displayName;
            if (base.Remove(key) && PropertyManagerInternal.o(key)) return true;

            // A key found in neither store ends here with false; nothing is thrown.
            return false;
        }

    /// <summary>
    /// Checks if the individual property exist in the connection string.
    /// </summary>
    public override bool ContainsKey(string keyword)
    {
      // Unlike TryGetValue, the keyword is passed on without whitespace removal or lowercasing.
      // Undocumented entries are never consulted, so a keyword stored only there counts only if
      // y() or the base class recognizes it.
      if (PropertyManagerInternal.y(keyword))
          return true;

      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Reads the platform name from the "EvdeFenApp" keyword and falls back to "odbc" when it is
    /// absent or empty. For "EvdeFenApp=excel;Server=h" the token starts at 0, the next character
    /// is '=', the slice up to ';' is "EvdeFenApp=excel", and the result is "excel". Only the
    /// first occurrence counts, the search is case-sensitive, and the value is not trimmed, so
    /// "EvdeFenApp= x" yields " x".
    /// </summary>
    private static string GetPlatform(string connString)
    {
      // This default is returned whenever no usable value is found.
      string platformName = "odbc";
      // The token is found anywhere in the text, including inside another keyword's value:
      // "Other=EvdeFenApp=x" gives "x".
      int platformLoc = connString.IndexOf("EvdeFenApp");
      int platformTokenLen = "EvdeFenApp".Length;
      // The token must be followed by at least one character. Otherwise the index check below
      // would read past the end, so a string ending in "EvdeFenApp" keeps the default.
      if (platformLoc > -1 && platformLoc + platformTokenLen < connString.Length)
      {
        // The next character must be a space or '=', so "EvdeFenAppX=1" keeps "odbc". After a
        // space the value still starts at the first '=', so "EvdeFenApp = excel" gives " excel"
        // with its leading space.
        if (connString[platformLoc + platformTokenLen] == ' ' || connString[platformLoc + platformTokenLen] == '=')
        {
          // The ';' search starts at the token, so an earlier ';' is ignored. For
          // "Server=h;EvdeFenApp=excel" no ';' follows, the slice runs to the end, and the result
          // is "excel".
          int platformEndLoc = connString.IndexOf(";", platformLoc);
          string platformNameVal = string.Empty;
          if (platformEndLoc > -1)
          {
            platformNameVal = connString.Substring(platformLoc, platformEndLoc - platformLoc);
          }
          else
            platformNameVal = connString.Substring(platformLoc);

          // For "EvdeFenApp ;x=1" the slice is "EvdeFenApp " with no '=', so valPos is -1 and
          // "odbc" is kept.
          int valPos = platformNameVal.IndexOf("=");
          // An '=' with nothing after it, as in "EvdeFenApp=;", leaves the default "odbc" rather
          // than an empty platform name.
          if (valPos > -1 && valPos + 1 < platformNameVal.Length) 
          {
            platformName  = platformNameVal.Substring(valPos + 1); 
          }
        }
      }
      return platformName;
    }

    /// <summary>
    /// Every caller replaces matches of this pattern with an empty string, which removes all
    /// whitespace. Together with ToLowerInvariant this turns "Auth Scheme", "AUTH SCHEME" and
    /// "authscheme" into the same key. Being static, one instance is shared by all builders.
    /// </summary>
    private static Regex regex = new Regex(@"\s+");
    public override bool TryGetValue(string key, out object value)
    {
      // Reassigning the parameter leaves the caller's string untouched. value starts as null, so
      // every false return reports null.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();  value = null;
      // The manager is asked first, so a keyword it knows is never looked up among undocumented
      // entries, even if the same name is in the list.
      if (PropertyManagerInternal.n(key, out value)) return true;
      // A listed keyword counts as present even when it was never set: the method returns true
      // with a null value.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        if (UndocumentedProperties.ContainsKey(key))
        {
          value = UndocumentedProperties[key];
        }
        else
        {
          value = null;
        }
        return true;
      }
      // Any key with the "_persist_" prefix is accepted on read and reported as present.
      if (key.StartsWith("_persist_"))
      {
        // An unset _persist_ key reads as null with a true result, like a listed keyword. The
        // prefix check runs on the lowercased key, so "_PERSIST_x" matches too.
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Uses the default ordinal, case-sensitive comparer, so entries have to go in under the
    /// normalized key. TrySetValue and Remove both normalize before touching it.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
      get
      {
        if (_undocumentedProperties == null)
        {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Created on first access, which lets Clear reset it by nulling the field.
    /// </summary>
    internal RetryPolicy UserInputProperties
    {
      get
      {
        if (_userInputProperties == null)
          _userInputProperties = new RetryPolicy();
        return _userInputProperties;
      }
    }

    /// <summary>
    /// Lazily filled from the static builder. Each instance then owns its list.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get
      {
        if (_providerUndocumentedPropertyList == null)
        {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    //These are undocumented keywords. If they exist in the connection string passed in, they are added to the 
    //underlying property collection as undocumented properties. The third party apps that are aware of the 
    //undocumented keywords can obtain the values for specific functionality.
    private static List<string>
    GetDefaultUndocumentedPropertyList()
    {
      // Each call builds a new list. Lookups are ordinal and case-sensitive on lowercased,
      // whitespace-free keys, so an entry that is not lowercase with no whitespace can never
      // match. "serialization.format" keeps its dot, because only whitespace is stripped. This
      // order is the order in which the ConnectionString getter emits undocumented keywords.
      List<string> udList = new List<string>(
       new string[] {"allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "azureresourcegroup", "azuresubscriptionid", "azureworkspace", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "deletedataondrop", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "failoverhosts", "fetchsize", "hasdiscoveryfromzookeeper", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxsqllength", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "password", "personalaccesstokenexpiresin", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "resultqueuesize", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "useshowdatabasesquery", "useshowtablesquery", "usezookeeperdiscovery", "validatestoredprocedureparameters", "webservertimeout", "zookeepernamespace", "zookeepertimeout"});
      return udList;
    }

    private bool TrySetValue(string key, object value)
    {
      // Same normalization as TryGetValue, so "Auth Scheme" and "authscheme" take the same path.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The manager gets the first chance. The base store is written only when o(key, value)
      // returns true.
      if (PropertyManagerInternal.o(key, value)) {
        // The key written to the base store is whatever L returns for the normalized key, not the
        // normalized key itself.
        string modifiedValue = PropertyManagerInternal.L(key); 
        if (KeywordValidator.uh(modifiedValue)) 
        {
          // When KeywordValidator.uh returns true, the method returns false and the indexer throws
          // "Keyword not supported", even though the manager call just before returned true.
          return false;
        }
        // SetValue both mirrors the value into the base store and records the input; typed
        // properties call it directly instead of coming through here.
        SetValue(modifiedValue, value); 
        return true;
      }
       // Reached only when the manager declines. Values are stored as Convert.ToString(value), so
       // a null object becomes an empty string and true becomes "True".
       if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
       {
           if (UndocumentedProperties.ContainsKey(key))
           {
               // An existing entry is overwritten, so a repeated keyword keeps only its last
               // value.
               UndocumentedProperties[key] = Convert.ToString(value);
           }
           else
               UndocumentedProperties.Add(key, Convert.ToString(value));
           return true;
       }
       // Unknown keywords end here; the indexer setter turns this false into an ArgumentException.
       return false;
    }

    private Exception InvalidKeyword(string keyword)
    {
      // Returns the exception instead of throwing it, so call sites read "throw
      // InvalidKeyword(key)" and the throw happens at the caller. The message format and the
      // keyword are passed to ErrorMessages.h.
      return new ArgumentException(ErrorMessages.h("Keyword not supported: '{0}'", new object[] { keyword }));
        }

    //This method sets a property on the parent DbConnectionStringBuilder class
    //directly, bypassing this class, and records the value the user entered.
    private void SetValue(string key, object value)
    {
      // Writes through the base indexer, not this class's override, so no normalization, manager
      // call or validator check happens. Non-null values are stored as Convert.ToString text.
      base[key] = value == null ? null : Convert.ToString(value);
      // The recorded key is normalized like the indexer's keys, so "Auth Scheme" is recorded as
      // "authscheme". The raw, unconverted value goes to UserInputProperties.B with it.
      string value1 = regex.Replace(key, String.Empty).ToLowerInvariant();
      UserInputProperties.B(value1, value);
    }

  }
}
