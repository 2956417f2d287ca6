/*
 * Exposes typed, attribute-described connection settings on top of the DbConnectionStringBuilder
 * keyword dictionary. Each property setter stores its value in a private backing field and also
 * writes it into the base dictionary through SetValue, under the spaced keyword that Keys reports.
 * The string indexer does not touch the fields directly: it routes through TryGetValue and
 * TrySetValue and turns a failed lookup into the exception built by InvalidKeyword. Clear empties
 * the base dictionary and puts every backing field back to its default. Keys builds the keyword
 * list on first use and caches it in _validKeyWords.
 */
namespace ZenraRa
{
  /// <summary>
  /// A string builder that generates connection strings for the Excel OdbcConnection. 
  /// </summary>
  public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
  {
    /// <summary>
    /// Gets or sets the Microsoft Excel user account used to authenticate.
    /// </summary>
    [System.ComponentModel.Description("The Microsoft Excel user account used to authenticate.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("User")]
    [MyBrowsable()]
    public string User
    {
      get
      {
        return this._User;
      }
      set
      {
        // The backing field is updated before SetValue, so the getter returns the new value even
        // when it equals the default. SetValue is what puts the pair into the base dictionary and
        // therefore into the generated connection string.
        this._User = value;
        // The keyword passed here must match the "User" entry that Keys returns, so that the typed
        // property and the indexer refer to the same setting.
        this.SetValue("User", value);
      }
    }

    /// <summary>
    /// Gets or sets a filepath pointing to the JSON configuration file containing your custom views.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.DisplayName("User Defined Views")]
    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.Description("A filepath pointing to the JSON configuration file containing your custom views.")]
    public string UserDefinedViews
    {
      get
      {
        return this._UserDefinedViews;
      }
      set
      {
        this._UserDefinedViews = value;
        // The keyword contains spaces ("User Defined Views") and matches the Keys entry exactly.
        // Changing one without the other would split the property and the indexer into two
        // different entries.
        this.SetValue("User Defined Views", value);
      }
    }

    /// <summary>
    /// Gets or sets whether buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.
    /// </summary>
    [System.ComponentModel.Description("If true (default), buckets will be referenced in the request using the hosted-style request: http://yourbucket.s3.amazonaws.com/yourobject. If set to false, the bean will use the path-style request: http://s3.amazonaws.com/yourbucket/yourobject. Note that this property will be set to false, in case of an S3 based custom service when the CustomURL is specified.")]
    [System.ComponentModel.DisplayName("Use Virtual Hosting")]
    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("Connection")]
    public bool UseVirtualHosting
    {
      get
      {
        return this._UseVirtualHosting;
      }
      set
      {
        this._UseVirtualHosting = value;
        // A bool is passed to SetValue as is, so the text written into the connection string for
        // this keyword depends on how SetValue formats the value. The default restored by Clear is
        // true, matching the DefaultValue attribute.
        this.SetValue("Use Virtual Hosting", value);
      }
    }

    /// <summary>
    /// Gets or sets the verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Verbosity")]
    [System.ComponentModel.DefaultValue("1")]
    public string Verbosity
    {
      get
      {
        return this._Verbosity;
      }
      set
      {
        // Verbosity is held as a string, not a number, so any text is accepted here. Clear
        // restores "1", the same value as the DefaultValue attribute.
        this._Verbosity = value;
        this.SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Gets or sets restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
    /// </summary>
    [System.ComponentModel.Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Views")]
    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.DefaultValue("")]
    public string Views
    {
      get
      {
        return this._Views;
      }
      set
      {
        // The value is stored as a single string, such as "ViewA,ViewB,ViewC", and this setter
        // does not split or check it.
        this._Views = value;
        this.SetValue("Views", value);
      }
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this ExcelConnectionStringBuilder.
    /// </summary>
    /// <param name="key">The key of the item to retrieve.</param>
    /// <returns>The value corresponding to the key.</returns>
    public override object this[
    string key] {
      get {
        object value = null;
        object __retval;
        // Lookup is delegated to TryGetValue, so the indexer and TryGetValue accept the same set
        // of keys. A key it reports as missing ends in an exception instead of a null result.
        bool success = this.TryGetValue(key, out value);
        if (success)
        {
          __retval = value;
        }
        else
        {
          // InvalidKeyword returns an exception object that is thrown here, so callers of the
          // getter see an exception for an unknown key rather than a default value.
          throw ExcelConnectionStringBuilder.InvalidKeyword(key);
        }
        return __retval;
      }
      set {
        // TrySetValue decides whether the key is recognised. A false result is turned into the
        // same InvalidKeyword exception the getter throws, so unknown keys fail the same way
        // whether read or written.
        bool success = this.TrySetValue(key, value);
        if (!success)
        {
          throw ExcelConnectionStringBuilder.InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Clears the contents of the ExcelConnectionStringBuilder instance.
    /// </summary>
    public override void Clear() {
      // base.Clear empties the stored keyword/value pairs first, which leaves the connection
      // string empty. The fields below are then assigned directly, not through the property
      // setters, so no keyword is written back into the dictionary. After Clear, each property
      // getter returns its default, while the dictionary holds no entries.
      base.Clear();
      // Each assignment below restores one backing field to its default. For the properties with a
      // DefaultValue attribute shown here (User, UserDefinedViews, UseVirtualHosting, Verbosity,
      // Views), the value matches that attribute. A new property needs a line here as well, or
      // Clear would leave its old value in place.
      this._AccessKey = "";
      this._AllowFormula = true;
      this._AuthKey = "";
      this._AuthScheme = "None";
      this._AuthToken = "";
      this._AutoCache = false;
      this._AWSAccessKey = "";
      this._AWSPrincipalARN = "";
      this._AWSRegion = "NORTHERNVIRGINIA";
      this._AWSRoleARN = "";
      this._AWSSecretKey = "";
      this._AWSSessionToken = "";
      this._AzureAccessKey = "";
      this._AzureEnvironment = "GLOBAL";
      this._AzureSharedAccessSignature = "";
      this._AzureStorageAccount = "";
      this._AzureTenant = "";
      this._BatchSize = 0;
      this._BrowsableSchemas = "";
      this._BufferChanges = true;
      this._CacheConnection = "";
      this._CacheDriver = "";
      // The path is stored as a literal containing the %APPDATA% token. Nothing in this method
      // expands the environment variable.
      this._CacheLocation = "%APPDATA%\\EvdeFen\\Excel Data Provider";
      this._CacheMetadata = false;
      this._CacheProvider = "";
      this._CacheTolerance = 600;
      this._CallbackURL = "";
      this._Charset = "UTF-8";
      this._ClientCulture = "";
      this._ConnectionType = "Auto";
      this._Culture = "";
      this._CustomHeaders = "";
      this._CustomUrlParams = "";
      this._DefaultDomain = "";
      this._DefineTables = "";
      this._EmptyValueMode = "ReadAsEmpty";
      this._EnableForeignKeyDetection = false;
      this._EnableOleDbCompatibility = false;
      this._ExcelFile = "";
      this._FirewallPassword = "";
      this._FirewallPort = 0;
      this._FirewallServer = "";
      this._FirewallType = "NONE";
      this._FirewallUser = "";
      this._HasCrossSheetReferences = false;
      this._Header = "true";
      this._IgnoreCalcError = false;
      this._IncludeCustomNames = true;
      this._IncludeDropboxTeamResources = false;
      this._IncludeDualTable = false;
      this._InitiateOAuth = "GETANDREFRESH";
      this._KerberosKDC = "";
      this._KerberosKeytabFile = "";
      this._KerberosRealm = "";
      this._KerberosServiceKDC = "";
      this._KerberosServiceRealm = "";
      this._KerberosSPN = "";
      this._KerberosTicketCache = "";
      this._LimitKeySize = 255;
      this._Location = "%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema";
      this._Logfile = "";
      this._LogModules = "";
      this._MapBigintToVarchar = false;
      this._MapToInt = false;
      this._MapToLongVarchar = "-1";
      this._MapToWVarchar = true;
      this._MaximumColumnSize = 16000;
      // MaxLogFileCount and MaxRows are reset to -1, a value different from the 0 used for
      // BatchSize, FirewallPort and SkipTop.
      this._MaxLogFileCount = -1;
      this._MaxLogFileSize = "100MB";
      this._MaxRows = -1;
      this._MFASerialNumber = "";
      this._MFAToken = "";
      this._NullValueMode = "ReadAsNull";
      this._NullValues = "";
      this._OAuthAccessTokenURL = "";
      this._OAuthAuthorizationURL = "";
      this._OAuthClientId = "";
      this._OAuthClientSecret = "";
      this._OAuthGrantType = "CODE";
      this._OAuthIncludeCallbackURL = true;
      this._OAuthJWTCert = "";
      this._OAuthJWTCertPassword = "";
      this._OAuthJWTCertSubject = "*";
      this._OAuthJWTCertType = "USER";
      this._OAuthJWTIssuer = "";
      this._OAuthJWTSubject = "";
      this._OAuthParams = "";
      this._OAuthPasswordGrantMode = "Post";
      this._OAuthRefreshTokenURL = "";
      this._OAuthRequestTokenURL = "";
      this._OAuthVerifier = "";
      this._OAuthVersion = "Disabled";
      this._Offline = false;
      this._OracleNamespace = "";
      this._Orientation = "Vertical";
      this._Other = "";
      this._Password = "";
      this._ProjectId = "";
      this._ProxyAuthScheme = "BASIC";
      this._ProxyAutoDetect = true;
      this._ProxyExceptions = "";
      this._ProxyPassword = "";
      this._ProxyPort = 80;
      this._ProxyServer = "";
      this._ProxySSLType = "AUTO";
      this._ProxyUser = "";
      this._PseudoColumns = "";
      this._Readonly = false;
      this._Recalculate = true;
      this._Region = "";
      this._RowScanDepth = 15;
      this._RTK = "";
      this._Scope = "";
      this._SecretKey = "";
      this._SharePointEdition = "SharePointOnline";
      this._ShowEmptyRows = false;
      this._SkipTop = 0;
      this._SQLDBMSName = "";
      this._SSHAuthMode = "Password";
      this._SSHClientCert = "";
      this._SSHClientCertPassword = "";
      this._SSHClientCertType = "PUBLIC_KEY_FILE";
      this._SSHPassword = "";
      this._SSHUser = "";
      this._SSLClientCert = "";
      this._SSLClientCertPassword = "";
      this._SSLClientCertSubject = "*";
      this._SSLClientCertType = "USER";
      this._SSLMode = "AUTOMATIC";
      this._SSLServerCert = "";
      this._SSOLoginURL = "";
      this._SSOProperties = "";
      this._StorageBaseURL = "";
      this._Tables = "";
      this._Timeout = 60;
      this._TypeDetectionScheme = "ColumnFormat";
      this._UpperCaseIdentifiers = false;
      this._URI = "";
      this._UseFastInsert = false;
      this._User = "";
      this._UserDefinedViews = "";
      this._UseVirtualHosting = true;
      this._Verbosity = "1";
      this._Views = "";
      // Setting this field to null, rather than to an empty collection, drops whatever it held.
      // Any later code that reads it has to allow for null after a Clear.
      this._undocumentedProperties = null;
    }

    /// <summary>
    /// Gets an <see cref="T:System.Collections.ICollection"></see> containing the keys of the <see cref="T:System.Data.Common.DbConnectionStringBuilder"></see>.
    /// </summary>
    /// <returns>An <see cref="T:System.Collections.ICollection"></see> containing the keys of the <see cref="T:System.Data.Common.DbConnectionStringBuilder"></see>.</returns>
    public override System.Collections.ICollection Keys {
      // Overrides the base Keys so that it returns the full list of recognised keywords, whether
      // or not a value has been set for them, instead of only the keys now in the dictionary.
      get {
        System.Collections.Generic.List<string> __keyList;
        System.Collections.ICollection __retval;
        // The list is built only when _validKeyWords is still null. After the first call, every
        // later call returns the same cached collection. Clear does not reset this field, so the
        // cache survives a Clear.
        bool __check = this._validKeyWords == null;
        if (__check)
        {
          // Keywords are added in a fixed order, and that order is the enumeration order of the
          // returned collection. Each entry must match, character for character, the keyword the
          // matching property passes to SetValue, for example "User Defined Views" for
          // UserDefinedViews.
          __keyList = new System.Collections.Generic.List<string>();
          __keyList.Add("Access Key");
          __keyList.Add("Allow Formula");
          __keyList.Add("Auth Key");
          __keyList.Add("Auth Scheme");
          __keyList.Add("Auth Token");
          __keyList.Add("Auto Cache");
          __keyList.Add("AWS Access Key");
          __keyList.Add("AWS Principal ARN");
          __keyList.Add("AWS Region");
          __keyList.Add("AWS Role ARN");
          __keyList.Add("AWS Secret Key");
          __keyList.Add("AWS Session Token");
          __keyList.Add("Azure Access Key");
          __keyList.Add("Azure Environment");
          __keyList.Add("Azure Shared Access Signature");
          __keyList.Add("Azure Storage Account");
          __keyList.Add("Azure Tenant");
          __keyList.Add("Batch Size");
          __keyList.Add("Browsable Schemas");
          __keyList.Add("Buffer Changes");
          __keyList.Add("Cache Connection");
          __keyList.Add("Cache Driver");
          __keyList.Add("Cache Location");
          __keyList.Add("Cache Metadata");
          __keyList.Add("Cache Provider");
          __keyList.Add("Cache Tolerance");
          __keyList.Add("Callback URL");
          __keyList.Add("Charset");
          __keyList.Add("Client Culture");
          __keyList.Add("Connection Type");
          __keyList.Add("Culture");
          __keyList.Add("Custom Headers");
          __keyList.Add("Custom Url Params");
          __keyList.Add("Default Domain");
          __keyList.Add("Define Tables");
          __keyList.Add("Empty Value Mode");
          __keyList.Add("Enable Foreign Key Detection");
          __keyList.Add("Enable Ole Db Compatibility");
          __keyList.Add("Excel File");
          __keyList.Add("Firewall Password");
          __keyList.Add("Firewall Port");
          __keyList.Add("Firewall Server");
          __keyList.Add("Firewall Type");
          __keyList.Add("Firewall User");
          __keyList.Add("Has Cross Sheet References");
          __keyList.Add("Header");
          __keyList.Add("Ignore Calc Error");
          __keyList.Add("Include Custom Names");
          __keyList.Add("Include Dropbox Team Resources");
          __keyList.Add("Include Dual Table");
          __keyList.Add("Initiate OAuth");
          __keyList.Add("Kerberos KDC");
          __keyList.Add("Kerberos Keytab File");
          __keyList.Add("Kerberos Realm");
          __keyList.Add("Kerberos Service KDC");
          __keyList.Add("Kerberos Service Realm");
          __keyList.Add("Kerberos SPN");
          __keyList.Add("Kerberos Ticket Cache");
          __keyList.Add("Limit Key Size");
          __keyList.Add("Location");
          __keyList.Add("Logfile");
          __keyList.Add("Log Modules");
          __keyList.Add("Map Bigint To Varchar");
          __keyList.Add("Map To Int");
          __keyList.Add("Map To Long Varchar");
          __keyList.Add("Map To WVarchar");
          __keyList.Add("Maximum Column Size");
          __keyList.Add("Max Log File Count");
          __keyList.Add("Max Log File Size");
          __keyList.Add("Max Rows");
          __keyList.Add("MFA Serial Number");
          __keyList.Add("MFA Token");
          __keyList.Add("Null Value Mode");
          __keyList.Add("Null Values");
          __keyList.Add("OAuth Access Token URL");
          __keyList.Add("OAuth Authorization URL");
          __keyList.Add("OAuth Client Id");
          __keyList.Add("OAuth Client Secret");
          __keyList.Add("OAuth Grant Type");
          __keyList.Add("OAuth Include Callback URL");
          __keyList.Add("OAuth JWT Cert");
          __keyList.Add("OAuth JWT Cert Password");
          __keyList.Add("OAuth JWT Cert Subject");
          __keyList.Add("OAuth JWT Cert Type");
          __keyList.Add("OAuth JWT Issuer");
          __keyList.Add("OAuth JWT Subject");
          __keyList.Add("OAuth Params");
          __keyList.Add("OAuth Password Grant Mode");
          __keyList.Add("OAuth Refresh Token URL");
          __keyList.Add("OAuth Request Token URL");
          __keyList.Add("OAuth Verifier");
          __keyList.Add("OAuth Version");
          __keyList.Add("Offline");
          __keyList.Add("Oracle Namespace");
          __keyList.Add("Orientation");
          __keyList.Add("Other");
          __keyList.Add("Password");
          __keyList.Add("Project Id");
          __keyList.Add("Proxy Auth Scheme");
          __keyList.Add("Proxy Auto Detect");
          __keyList.Add("Proxy Exceptions");
          __keyList.Add("Proxy Password");
          __keyList.Add("Proxy Port");
          __keyList.Add("Proxy Server");
          __keyList.Add("Proxy SSL Type");
          __keyList.Add("Proxy User");
          __keyList.Add("Pseudo Columns");
          __keyList.Add("Readonly");
          __keyList.Add("Recalculate");
          __keyList.Add("Region");
          __keyList.Add("Row Scan Depth");
          __keyList.Add("RTK");
          __keyList.Add("Scope");
          __keyList.Add("Secret Key");
          __keyList.Add("Share Point Edition");
          __keyList.Add("Show Empty Rows");
          __keyList.Add("Skip Top");
          __keyList.Add("SQLDBMS Name");
          __keyList.Add("SSH Auth Mode");
          __keyList.Add("SSH Client Cert");
          __keyList.Add("SSH Client Cert Password");
          __keyList.Add("SSH Client Cert Type");
          __keyList.Add("SSH Password");
          __keyList.Add("SSH User");
          __keyList.Add("SSL Client Cert");
          __keyList.Add("SSL Client Cert Password");
          __keyList.Add("SSL Client Cert Subject");
          __keyList.Add("SSL Client Cert Type");
          __keyList.Add("SSL Mode");
          __keyList.Add("SSL Server Cert");
          __keyList.Add("SSO Login URL");
          __keyList.Add("SSO Properties");
          __keyList.Add("Storage Base URL");
          __keyList.Add("Tables");
          __keyList.Add("Timeout");
          __keyList.Add("Type Detection Scheme");
          __keyList.Add("Upper Case Identifiers");
          __keyList.Add("URI");
          __keyList.Add("Use Fast Insert");
          __keyList.Add("User");
          __keyList.Add("User Defined Views");
          __keyList.Add("Use Virtual Hosting");
          __keyList.Add("Verbosity");
          __keyList.Add("Views");
          // Copying the list into an array and wrapping it in a ReadOnlyCollection keeps callers
          // from adding or removing keywords through the returned ICollection.
          this._validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(__keyList.ToArray());
        }
        // Both paths end here. On the first call the newly built collection is returned, and on
        // later calls the cached one is returned.
        __retval = this._validKeyWords;
        return __retval;
      }
    }
  }
}
