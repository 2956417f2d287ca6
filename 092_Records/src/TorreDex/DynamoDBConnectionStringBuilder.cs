/*
 * Keeps connection settings both as typed properties and as the key/value pairs of a
 * DbConnectionStringBuilder, and keeps the two views in step. Each property setter writes its
 * private field and then mirrors the value, as text, into the base dictionary under a spaced
 * display name such as "Access Key"; that dictionary is what forms ConnectionString. Reads and
 * writes by key go through the indexer, which strips whitespace from the key and matches it
 * without regard to case, so "accesskey", "Access Key" and "ACCESS KEY" reach the same property.
 * Clear and Remove put fields back to the defaults the DefaultValue attributes also declare. Keys
 * outside the documented set are accepted only when they appear in a list of extra names, and are
 * then kept in a separate dictionary rather than in the connection string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Drawing.Design;

namespace TorreDex {
	/// <summary>
	/// The class-level TypeConverter and DefaultProperty only affect how designers such as a
	/// property grid present the builder; DefaultProperty makes AccessKey the entry selected first.
	/// </summary>
	[TypeConverter(typeof(DynamoDBConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AccessKey")]
	public class DynamoDBConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
        /// <summary>
        /// Backing fields, one per documented setting. The getters return these typed values, which
        /// exist even when the key is absent from the base dictionary (for example right after
        /// Clear), so no getter reads the connection string text. Settings that look numeric, such
        /// as limits, sizes and timeouts, are kept as strings and are not parsed or range-checked
        /// anywhere in this class.
        /// </summary>
        private string _AccessKey;
        private bool _AutoCache;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private bool _DisableTypeDetection;
        private string _Domain;
        private string _FirewallPassword;
        private string _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private bool _IncludeDualTable;
        private string _InsertMode;
        private string _LimitKeySize;
        private string _Location;
        private string _Logfile;
        private bool _MapToInt;
        private string _MapToLongVarchar;
        private bool _MapToWVarchar;
        private string _MaximumColumnSize;
        private string _MaxLogFileSize;
        private string _NumberColumnMode;
        private bool _Offline;
        private string _Other;
        private string _ProxyAuthScheme;
        private bool _ProxyAutoDetect;
        private string _ProxyPassword;
        private string _ProxyPort;
        private string _ProxyServer;
        private string _ProxySSLType;
        private string _ProxyUser;
        private string _PseudoColumns;
        private string _QueryCache;
        private bool _Readonly;
        private string _Region;
        private string _RowScanDepth;
        private string _RTK;
        private string _SecretKey;
        private string _SSLCert;
        private string _Tables;
        private string _Timeout;
        private bool _UpperCaseIdentifiers;
        private string _Url;
        private bool _UseSimpleNames;
        private string _Verbosity;
		/// <summary>
		/// Passing an empty string makes the ConnectionString setter fall back to
		/// GetDefaultConnectionString, so a new builder starts from "Offline=False" instead of an
		/// empty string.
		/// </summary>
		public DynamoDBConnectionStringBuilder () : this("") {}
		/// <summary>
		/// Cache for Keys. It is built on first read and kept for the life of the instance, since
		/// the list of names never changes; Clear does not reset it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Used for key matching in Remove, TryGetValue and TrySetValue. It is ordinal and
		/// case-insensitive, so "OFFLINE" equals "offline" and no culture rules apply.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Clear runs first so every field holds its default before the string is parsed; pairs in
		/// connString then overwrite only the settings they name.
		/// </summary>
		public DynamoDBConnectionStringBuilder (string connString) {
			Clear();
			ConnectionString = connString;
		}
		/// <summary>
		/// Hides the base property to add the empty-input rule; the get side returns the base text
		/// unchanged. Because it is declared new rather than override, code holding the object as a
		/// DbConnectionStringBuilder calls the base setter and skips the fallback.
		/// </summary>
		public new string ConnectionString {
			get { return base.ConnectionString; }
			set {
				// Null or empty input is replaced by the one-pair default string, so the base
				// parser always receives at least the Offline setting.
				if(String.IsNullOrEmpty(value)) {
					base.ConnectionString = GetDefaultConnectionString();
				}
				else {
					// The base setter splits the text into pairs and assigns each through the
					// indexer of this class, so every key is matched as TryGetValue and
					// TrySetValue match keys; an unknown key such as "Foo=1" ends in the
					// ArgumentException from InvalidKeyword.
					base.ConnectionString = value;
				}
			}
		}
		/// <summary>
		/// Formats the current Offline field with bool.ToString, giving "Offline=False" or
		/// "Offline=True". In the constructors Clear has just set the field to false, so the result
		/// there is "Offline=False".
		/// </summary>
		public string GetDefaultConnectionString() {
			string result = String.Format("Offline={0}",Offline);
			return result;
		}
    /// <summary>
    /// Every property below has the same shape. DefaultValue must agree with the value Clear and
    /// Remove assign, DisplayName is the key written to the base dictionary, and
    /// RefreshProperties.All tells a property grid to re-read every property after this one
    /// changes.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Access Key")]
    [Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string AccessKey {
      // Returns the field; after Clear this is "" even though the base dictionary no longer has an
      // Access Key entry.
      get { return _AccessKey; }
      set {
        // Field first, dictionary second. SetValue turns the value into text with
        // Convert.ToString, so assigning null stores an empty entry in the dictionary while the
        // field, and so the getter, keeps null.
        _AccessKey = value;
        // The key must be the same spaced name listed in Keys and tested in Remove; if one changes
        // without the others, the connection-string view and the typed view drift apart.
        SetValue("Access Key", value);
      }
    }
    /// <summary>
    /// For bool properties SetValue stores bool.ToString output, so the dictionary holds "True" or
    /// "False", which Convert.ToBoolean in TrySetValue reads back when the string is parsed again.
    /// </summary>
    [DefaultValue(false)]
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Connection")]
    [DefaultValue("")]
    [Category("Caching")]
    [Description("The connection string for the cache database.")]
    public string CacheConnection {
      get { return _CacheConnection; }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    public string CacheLocation {
      get { return _CacheLocation; }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Cache Metadata")]
    public bool CacheMetadata {
      get { return _CacheMetadata; }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }
    [Description("Boolean determining if type detection should be disabled. If set to true, all columns are reported as string.")]
    [DisplayName("Disable Type Detection")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool DisableTypeDetection {
      get { return _DisableTypeDetection; }
      set {
        _DisableTypeDetection = value;
        SetValue("Disable Type Detection", value);
      }
    }
    /// <summary>
    /// Unlike most string settings its default is not empty; Clear and Remove both restore
    /// "amazonaws.com", matching this attribute.
    /// </summary>
    [Description("Your AWS domain name. You can optionally choose to associate your domain name with AWS.")]
    [MyBrowsable]
    [DefaultValue("amazonaws.com")]
    [Category("Authentication")]
    [DisplayName("Domain")]
    [RefreshProperties(RefreshProperties.All)]
    public string Domain {
      get { return _Domain; }
      set {
        _Domain = value;
        SetValue("Domain", value);
      }
    }
    /// <summary>
    /// PasswordPropertyText makes a property grid mask the value on screen; the text itself is
    /// still stored as given in the base dictionary and so appears in ConnectionString.
    /// </summary>
    [Category("Firewall")]
    [PasswordPropertyText(true)]
    [Description("A password, if authentication is required to connect through a firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Password")]
    [DefaultValue("")]
    public string FirewallPassword {
      get { return _FirewallPassword; }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    [Category("Firewall")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [DisplayName("Firewall Port")]
    public string FirewallPort {
      get { return _FirewallPort; }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    [DefaultValue("")]
    public string FirewallServer {
      get { return _FirewallServer; }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    /// CandidateValue and the type converter are read by designers; the setter itself does not
    /// compare the value with that list, so any text is stored unchanged.
    /// </summary>
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("NONE")]
    [DisplayName("Firewall Type")]
    [Category("Firewall")]
    [TypeConverter(typeof(DynamoDBConnectionStringBuilderConverter))]
    [Description("The type of firewall to connect through.")]
    public string FirewallType {
      get { return _FirewallType; }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall User")]
    [Description("The user name to authenticate with the firewall.")]
    [Category("Firewall")]
    public string FirewallUser {
      get { return _FirewallUser; }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    [DisplayName("Include Dual Table")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("")]
    public bool IncludeDualTable {
      get { return _IncludeDualTable; }
      set {
        _IncludeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }
    [TypeConverter(typeof(DynamoDBConnectionStringBuilderConverter))]
    [CandidateValue("REPLACE,DONTREPLACE")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("REPLACE")]
    [Description("How to handle values when inserting if the same primary key combination already exists in DynamoDB.")]
    [DisplayName("Insert Mode")]
    public string InsertMode {
      get { return _InsertMode; }
      set {
        _InsertMode = value;
        SetValue("Insert Mode", value);
      }
    }
    /// <summary>
    /// Numeric in meaning but held as a string with default "255"; TrySetValue copies whatever text
    /// it receives.
    /// </summary>
    [Category("")]
    [DisplayName("Limit Key Size")]
    [DefaultValue("255")]
    [Description("The maximum length of a primary key column.")]
    [RefreshProperties(RefreshProperties.All)]
    public string LimitKeySize {
      get { return _LimitKeySize; }
      set {
        _LimitKeySize = value;
        SetValue("Limit Key Size", value);
      }
    }
    /// <summary>
    /// The Editor attribute names the UITypeEditor a property grid opens for this entry; the value
    /// is stored as a plain string.
    /// </summary>
    [DefaultValue("")]
    [Category("Schema")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DisplayName("Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    public string Location {
      get { return _Location; }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [DisplayName("Logfile")]
    [Category("Logging")]
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Logfile {
      get { return _Logfile; }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    [DefaultValue(false)]
    [Category("")]
    [DisplayName("Map To Int")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToInt {
      get { return _MapToInt; }
      set {
        _MapToInt = value;
        SetValue("Map To Int", value);
      }
    }
    [Category("")]
    [DisplayName("Map To Long Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    public string MapToLongVarchar {
      get { return _MapToLongVarchar; }
      set {
        _MapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
      }
    }
    /// <summary>
    /// One of the bool settings whose default is true: Clear and Remove set true, so removing the
    /// key makes the getter return true, not false.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Map To WVarchar")]
    [DefaultValue(true)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [Category("")]
    public bool MapToWVarchar {
      get { return _MapToWVarchar; }
      set {
        _MapToWVarchar = value;
        SetValue("Map To WVarchar", value);
      }
    }
    [DefaultValue("16000")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum column size.")]
    [DisplayName("Maximum Column Size")]
    public string MaximumColumnSize {
      get { return _MaximumColumnSize; }
      set {
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
    /// <summary>
    /// The size text, such as "10MB", is stored exactly as given; nothing in this class parses it.
    /// </summary>
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Max Log File Size")]
    [DefaultValue("")]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    public string MaxLogFileSize {
      get { return _MaxLogFileSize; }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    [DisplayName("Number Column Mode")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("DOUBLE,DECIMAL,STRING")]
    [DefaultValue("DOUBLE")]
    [Description("Specifies how to handle detected number columns. DynamoDB returns number values with a total precision of 38.")]
    [Category("")]
    [MyBrowsable]
    [TypeConverter(typeof(DynamoDBConnectionStringBuilderConverter))]
    public string NumberColumnMode {
      get { return _NumberColumnMode; }
      set {
        _NumberColumnMode = value;
        SetValue("Number Column Mode", value);
      }
    }
    /// <summary>
    /// GetDefaultConnectionString reads this field, so an empty connection string always produces
    /// exactly this one pair.
    /// </summary>
    [DefaultValue(false)]
    [Category("Caching")]
    [DisplayName("Offline")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline {
      get { return _Offline; }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [DisplayName("Other")]
    public string Other {
      get { return _Other; }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }
    /// <summary>
    /// DefaultValue, Clear and Remove all use "" for this setting; if its default changes, all
    /// three must change together.
    /// </summary>
    [TypeConverter(typeof(DynamoDBConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Auth Scheme")]
    [DefaultValue("")]
    [Category("Proxy")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [Description("The proxy server authorization scheme (default: BASIC).")]
    public string ProxyAuthScheme {
      get { return _ProxyAuthScheme; }
      set {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    /// <summary>
    /// Another bool whose default is true; Clear and Remove restore true.
    /// </summary>
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    [Description("A password, if authenticating with a proxy server.")]
    [Category("Proxy")]
    [PasswordPropertyText(true)]
    [DisplayName("Proxy Password")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword {
      get { return _ProxyPassword; }
      set {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    [Category("Proxy")]
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [DisplayName("Proxy Port")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string ProxyPort {
      get { return _ProxyPort; }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [DisplayName("Proxy Server")]
    [DefaultValue("")]
    public string ProxyServer {
      get { return _ProxyServer; }
      set {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    [Category("Proxy")]
    [TypeConverter(typeof(DynamoDBConnectionStringBuilderConverter))]
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [DefaultValue("")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy SSL Type")]
    public string ProxySSLType {
      get { return _ProxySSLType; }
      set {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A user name, if authentication is to be used for the proxy.")]
    [DisplayName("Proxy User")]
    [DefaultValue("")]
    public string ProxyUser {
      get { return _ProxyUser; }
      set {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns {
      get { return _PseudoColumns; }
      set {
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }
    [DisplayName("Query Cache")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    public string QueryCache {
      get { return _QueryCache; }
      set {
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }
    [Description("You can use this property to enforce read-only access to DynamoDB from the provider.")]
    [DisplayName("Readonly")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get { return _Readonly; }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }
    /// <summary>
    /// The default "NORTHERNVIRGINIA" is one of the CandidateValue entries; Clear and Remove
    /// restore the same text.
    /// </summary>
    [DefaultValue("NORTHERNVIRGINIA")]
    [Description("The hosting region for your Amazon Web Services.")]
    [CandidateValue("NORTHERNVIRGINIA,OREGON,NORTHERNCALIFORNIA,IRELAND,FRANKFURT,SINGAPORE,SYDNEY,TOKYO,SAOPAULO,BEIJING")]
    [Category("Authentication")]
    [MyBrowsable]
    [DisplayName("Region")]
    [TypeConverter(typeof(DynamoDBConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public string Region {
      get { return _Region; }
      set {
        _Region = value;
        SetValue("Region", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Row Scan Depth")]
    [Category("")]
    [DefaultValue("50")]
    [Description("The maximum number of rows to scan to look for the columns available in a table.")]
    public string RowScanDepth {
      get { return _RowScanDepth; }
      set {
        _RowScanDepth = value;
        SetValue("Row Scan Depth", value);
      }
    }
    [DisplayName("RTK")]
    [Description("The runtime key used for licensing.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK {
      get { return _RTK; }
      set {
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    [Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable]
    [Category("Authentication")]
    [DisplayName("Secret Key")]
    public string SecretKey {
      get { return _SecretKey; }
      set {
        _SecretKey = value;
        SetValue("Secret Key", value);
      }
    }
    /// <summary>
    /// MultilineStringEditor lets a property grid edit text across several lines, so the stored
    /// value may contain line breaks.
    /// </summary>
    [Category("")]
    [DisplayName("SSL Cert")]
    [Description("The certificate to be accepted from the server when connecting using SSL.")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    public string SSLCert {
      get { return _SSLCert; }
      set {
        _SSLCert = value;
        SetValue("SSL Cert", value);
      }
    }
    /// <summary>
    /// The comma-separated list is held as one string; nothing in this class splits it.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DisplayName("Tables")]
    [Category("Schema")]
    public string Tables {
      get { return _Tables; }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    /// <summary>
    /// "timeout" is also in the default undocumented list, but TrySetValue tests documented names
    /// first, so a Timeout key always lands in this property and never in UndocumentedProperties.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("60")]
    [Category("")]
    [DisplayName("Timeout")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    public string Timeout {
      get { return _Timeout; }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    [DisplayName("Upper Case Identifiers")]
    [DefaultValue(false)]
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UpperCaseIdentifiers {
      get { return _UpperCaseIdentifiers; }
      set {
        _UpperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [Description("The url to use when submitting requests. This should not normally need to be set.")]
    [DefaultValue("")]
    [DisplayName("Url")]
    public string Url {
      get { return _Url; }
      set {
        _Url = value;
        SetValue("Url", value);
      }
    }
    [DefaultValue(false)]
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [DisplayName("Use Simple Names")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public bool UseSimpleNames {
      get { return _UseSimpleNames; }
      set {
        _UseSimpleNames = value;
        SetValue("Use Simple Names", value);
      }
    }
    [Category("Logging")]
    [DefaultValue("1")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get { return _Verbosity; }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    /// <summary>
    /// Key-based access used by callers and by the base ConnectionString parser. Get returns the
    /// typed property value, a boxed bool for switches and a string otherwise, and set converts the
    /// incoming object to the property type. A key that matches nothing throws an ArgumentException
    /// with the text "Keyword not supported: ...".
    /// </summary>
    public override object this [string key] {
      get {
          object value = null;
          // TryGetValue knows only the documented settings, so a key accepted earlier through the
          // undocumented list is not found here and the get throws.
          if (TryGetValue(key, out value)) {
            return value;
          } else throw InvalidKeyword(key);
      }
      set {
          // TrySetValue does the conversion. Convert.ToBoolean throws FormatException for text
          // other than true or false, so "Offline=yes" fails inside this call rather than by
          // returning false.
          if (!TrySetValue(key, value)) throw InvalidKeyword(key);
      }
		}
		/// <summary>
		/// Empties the base dictionary and resets each field to the value its DefaultValue
		/// attribute names. It assigns the fields directly, not through the setters, so no pairs
		/// are written back: ConnectionString is empty afterwards while the getters and TryGetValue
		/// still report defaults.
		/// </summary>
		public override void Clear() {
			base.Clear();
			_AccessKey = "";
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_DisableTypeDetection = false;
			_Domain = "amazonaws.com";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_IncludeDualTable = false;
			_InsertMode = "REPLACE";
			_LimitKeySize = "255";
			_Location = "";
			_Logfile = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = "16000";
			_MaxLogFileSize = "";
			_NumberColumnMode = "DOUBLE";
			_Offline = false;
			_Other = "";
			_ProxyAuthScheme = "";
			_ProxyAutoDetect = true;
			_ProxyPassword = "";
			_ProxyPort = "";
			_ProxyServer = "";
			_ProxySSLType = "";
			_ProxyUser = "";
			_PseudoColumns = "";
			_QueryCache = "";
			_Readonly = false;
			_Region = "NORTHERNVIRGINIA";
			_RowScanDepth = "50";
			_RTK = "";
			_SecretKey = "";
			_SSLCert = "";
			_Tables = "";
			_Timeout = "60";
			_UpperCaseIdentifiers = false;
			_Url = "";
			_UseSimpleNames = false;
			_Verbosity = "1";
      // Dropping the dictionary discards values stored for undocumented keys; the
      // UndocumentedProperties getter creates a new empty one on next use.
      _undocumentedProperties = null;
		}
		/// <summary>
		/// Lists the spaced display names used as dictionary keys, in the same order as the
		/// properties; names from the undocumented list are not included. The collection is
		/// read-only, so callers cannot add keys through it.
		/// </summary>
		public override ICollection Keys {
			get {
				if(_validKeyWords == null) {
					List<string> keys = new List<string>();
					keys.Add("Access Key");
					keys.Add("Auto Cache");
					keys.Add("Cache Connection");
					keys.Add("Cache Location");
					keys.Add("Cache Metadata");
					keys.Add("Disable Type Detection");
					keys.Add("Domain");
					keys.Add("Firewall Password");
					keys.Add("Firewall Port");
					keys.Add("Firewall Server");
					keys.Add("Firewall Type");
					keys.Add("Firewall User");
					keys.Add("Include Dual Table");
					keys.Add("Insert Mode");
					keys.Add("Limit Key Size");
					keys.Add("Location");
					keys.Add("Logfile");
					keys.Add("Map To Int");
					keys.Add("Map To Long Varchar");
					keys.Add("Map To WVarchar");
					keys.Add("Maximum Column Size");
					keys.Add("Max Log File Size");
					keys.Add("Number Column Mode");
					keys.Add("Offline");
					keys.Add("Other");
					keys.Add("Proxy Auth Scheme");
					keys.Add("Proxy Auto Detect");
					keys.Add("Proxy Password");
					keys.Add("Proxy Port");
					keys.Add("Proxy Server");
					keys.Add("Proxy SSL Type");
					keys.Add("Proxy User");
					keys.Add("Pseudo Columns");
					keys.Add("Query Cache");
					keys.Add("Readonly");
					keys.Add("Region");
					keys.Add("Row Scan Depth");
					keys.Add("RTK");
					keys.Add("Secret Key");
					keys.Add("SSL Cert");
					keys.Add("Tables");
					keys.Add("Timeout");
					keys.Add("Upper Case Identifiers");
					keys.Add("Url");
					keys.Add("Use Simple Names");
					keys.Add("Verbosity");
					// The ReadOnlyCollection wraps the array copied from the list, and every later
					// call returns this same wrapper.
					_validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
				}
				return _validKeyWords;
			}
		}
		/// <summary>
		/// Matches only the spaced display name, ignoring case but not stripping whitespace:
		/// "access key" matches, "AccessKey" does not. A field is reset only when base.Remove
		/// reports the key was present, so removing a setting that is absent from the dictionary
		/// returns false and leaves the field as it is. Any other key, undocumented names included,
		/// returns false.
		/// </summary>
		public override bool Remove(string key) {
				// The && short-circuits, so base.Remove runs only for the matching name and at
				// most one branch resets a field.
				if (_comparer.Compare(key,"Access Key") == 0 && base.Remove(key)) {
					_AccessKey = "";
					return true;
				}
				if (_comparer.Compare(key,"Auto Cache") == 0 && base.Remove(key)) {
					_AutoCache = false;
					return true;
				}
				if (_comparer.Compare(key,"Cache Connection") == 0 && base.Remove(key)) {
					_CacheConnection = "";
					return true;
				}
				if (_comparer.Compare(key,"Cache Location") == 0 && base.Remove(key)) {
					_CacheLocation = "";
					return true;
				}
				if (_comparer.Compare(key,"Cache Metadata") == 0 && base.Remove(key)) {
					_CacheMetadata = false;
					return true;
				}
				if (_comparer.Compare(key,"Disable Type Detection") == 0 && base.Remove(key)) {
					_DisableTypeDetection = false;
					return true;
				}
				if (_comparer.Compare(key,"Domain") == 0 && base.Remove(key)) {
					_Domain = "amazonaws.com";
					return true;
				}
				if (_comparer.Compare(key,"Firewall Password") == 0 && base.Remove(key)) {
					_FirewallPassword = "";
					return true;
				}
				if (_comparer.Compare(key,"Firewall Port") == 0 && base.Remove(key)) {
					_FirewallPort = "";
					return true;
				}
				if (_comparer.Compare(key,"Firewall Server") == 0 && base.Remove(key)) {
					_FirewallServer = "";
					return true;
				}
				if (_comparer.Compare(key,"Firewall Type") == 0 && base.Remove(key)) {
					_FirewallType = "NONE";
					return true;
				}
				if (_comparer.Compare(key,"Firewall User") == 0 && base.Remove(key)) {
					_FirewallUser = "";
					return true;
				}
				if (_comparer.Compare(key,"Include Dual Table") == 0 && base.Remove(key)) {
					_IncludeDualTable = false;
					return true;
				}
				if (_comparer.Compare(key,"Insert Mode") == 0 && base.Remove(key)) {
					_InsertMode = "REPLACE";
					return true;
				}
				if (_comparer.Compare(key,"Limit Key Size") == 0 && base.Remove(key)) {
					_LimitKeySize = "255";
					return true;
				}
				if (_comparer.Compare(key,"Location") == 0 && base.Remove(key)) {
					_Location = "";
					return true;
				}
				if (_comparer.Compare(key,"Logfile") == 0 && base.Remove(key)) {
					_Logfile = "";
					return true;
				}
				if (_comparer.Compare(key,"Map To Int") == 0 && base.Remove(key)) {
					_MapToInt = false;
					return true;
				}
				if (_comparer.Compare(key,"Map To Long Varchar") == 0 && base.Remove(key)) {
					_MapToLongVarchar = "-1";
					return true;
				}
				if (_comparer.Compare(key,"Map To WVarchar") == 0 && base.Remove(key)) {
					_MapToWVarchar = true;
					return true;
				}
				if (_comparer.Compare(key,"Maximum Column Size") == 0 && base.Remove(key)) {
					_MaximumColumnSize = "16000";
					return true;
				}
				if (_comparer.Compare(key,"Max Log File Size") == 0 && base.Remove(key)) {
					_MaxLogFileSize = "";
					return true;
				}
				if (_comparer.Compare(key,"Number Column Mode") == 0 && base.Remove(key)) {
					_NumberColumnMode = "DOUBLE";
					return true;
				}
				if (_comparer.Compare(key,"Offline") == 0 && base.Remove(key)) {
					_Offline = false;
					return true;
				}
				if (_comparer.Compare(key,"Other") == 0 && base.Remove(key)) {
					_Other = "";
					return true;
				}
				if (_comparer.Compare(key,"Proxy Auth Scheme") == 0 && base.Remove(key)) {
					_ProxyAuthScheme = "";
					return true;
				}
				if (_comparer.Compare(key,"Proxy Auto Detect") == 0 && base.Remove(key)) {
					_ProxyAutoDetect = true;
					return true;
				}
				if (_comparer.Compare(key,"Proxy Password") == 0 && base.Remove(key)) {
					_ProxyPassword = "";
					return true;
				}
				if (_comparer.Compare(key,"Proxy Port") == 0 && base.Remove(key)) {
					_ProxyPort = "";
					return true;
				}
				if (_comparer.Compare(key,"Proxy Server") == 0 && base.Remove(key)) {
					_ProxyServer = "";
					return true;
				}
				if (_comparer.Compare(key,"Proxy SSL Type") == 0 && base.Remove(key)) {
					_ProxySSLType = "";
					return true;
				}
				if (_comparer.Compare(key,"Proxy User") == 0 && base.Remove(key)) {
					_ProxyUser = "";
					return true;
				}
				if (_comparer.Compare(key,"Pseudo Columns") == 0 && base.Remove(key)) {
					_PseudoColumns = "";
					return true;
				}
				if (_comparer.Compare(key,"Query Cache") == 0 && base.Remove(key)) {
					_QueryCache = "";
					return true;
				}
				if (_comparer.Compare(key,"Readonly") == 0 && base.Remove(key)) {
					_Readonly = false;
					return true;
				}
				if (_comparer.Compare(key,"Region") == 0 && base.Remove(key)) {
					_Region = "NORTHERNVIRGINIA";
					return true;
				}
				if (_comparer.Compare(key,"Row Scan Depth") == 0 && base.Remove(key)) {
					_RowScanDepth = "50";
					return true;
				}
				if (_comparer.Compare(key,"RTK") == 0 && base.Remove(key)) {
					_RTK = "";
					return true;
				}
				if (_comparer.Compare(key,"Secret Key") == 0 && base.Remove(key)) {
					_SecretKey = "";
					return true;
				}
				if (_comparer.Compare(key,"SSL Cert") == 0 && base.Remove(key)) {
					_SSLCert = "";
					return true;
				}
				if (_comparer.Compare(key,"Tables") == 0 && base.Remove(key)) {
					_Tables = "";
					return true;
				}
				if (_comparer.Compare(key,"Timeout") == 0 && base.Remove(key)) {
					_Timeout = "60";
					return true;
				}
				if (_comparer.Compare(key,"Upper Case Identifiers") == 0 && base.Remove(key)) {
					_UpperCaseIdentifiers = false;
					return true;
				}
				if (_comparer.Compare(key,"Url") == 0 && base.Remove(key)) {
					_Url = "";
					return true;
				}
				if (_comparer.Compare(key,"Use Simple Names") == 0 && base.Remove(key)) {
					_UseSimpleNames = false;
					return true;
				}
				if (_comparer.Compare(key,"Verbosity") == 0 && base.Remove(key)) {
					_Verbosity = "1";
					return true;
				}
			// Reached when the key matched no display name or the matching entry was not in the
			// base dictionary.
			return false;
		}
		/// <summary>
		/// Builds the exception without throwing it, so both indexer paths can write throw
		/// InvalidKeyword(key) and share one message, for example Keyword not supported: 'Foo'.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
		}
		/// <summary>
		/// Calls the base indexer explicitly, which stores the pair without coming back to the
		/// override in this class; going through this[key] would re-enter TrySetValue and then the
		/// same property setter that called SetValue. Convert.ToString turns true into "True" and
		/// null into an empty string.
		/// </summary>
		private void SetValue(string key, object value) {
			base[key] = Convert.ToString(value);
		}
		/// <summary>
		/// Strips all whitespace, including tabs and line breaks, from the key and compares it,
		/// ignoring case, with each joined lowercase name, so "Row Scan Depth", "rowscandepth" and
		/// "ROW SCAN DEPTH" all return RowScanDepth. The value comes from the property, so defaults
		/// are reported even when the key is absent from the base dictionary. A null key makes
		/// Regex.Replace throw ArgumentNullException.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = Regex.Replace(key, @"\s+", string.Empty);
			// Setting value to null first means the out parameter is assigned on the false path
			// too.
			value = null;
			if (_comparer.Compare(key,"accesskey") == 0) {
				value = AccessKey;
				return true;
			}
			if (_comparer.Compare(key,"autocache") == 0) {
				value = AutoCache;
				return true;
			}
			if (_comparer.Compare(key,"cacheconnection") == 0) {
				value = CacheConnection;
				return true;
			}
			if (_comparer.Compare(key,"cachelocation") == 0) {
				value = CacheLocation;
				return true;
			}
			if (_comparer.Compare(key,"cachemetadata") == 0) {
				value = CacheMetadata;
				return true;
			}
			if (_comparer.Compare(key,"disabletypedetection") == 0) {
				value = DisableTypeDetection;
				return true;
			}
			if (_comparer.Compare(key,"domain") == 0) {
				value = Domain;
				return true;
			}
			if (_comparer.Compare(key,"firewallpassword") == 0) {
				value = FirewallPassword;
				return true;
			}
			if (_comparer.Compare(key,"firewallport") == 0) {
				value = FirewallPort;
				return true;
			}
			if (_comparer.Compare(key,"firewallserver") == 0) {
				value = FirewallServer;
				return true;
			}
			if (_comparer.Compare(key,"firewalltype") == 0) {
				value = FirewallType;
				return true;
			}
			if (_comparer.Compare(key,"firewalluser") == 0) {
				value = FirewallUser;
				return true;
			}
			if (_comparer.Compare(key,"includedualtable") == 0) {
				value = IncludeDualTable;
				return true;
			}
			if (_comparer.Compare(key,"insertmode") == 0) {
				value = InsertMode;
				return true;
			}
			if (_comparer.Compare(key,"limitkeysize") == 0) {
				value = LimitKeySize;
				return true;
			}
			// The comparison covers the whole key, so "cachelocation" never falls into this branch
			// even though it ends with "location".
			if (_comparer.Compare(key,"location") == 0) {
				value = Location;
				return true;
			}
			if (_comparer.Compare(key,"logfile") == 0) {
				value = Logfile;
				return true;
			}
			if (_comparer.Compare(key,"maptoint") == 0) {
				value = MapToInt;
				return true;
			}
			if (_comparer.Compare(key,"maptolongvarchar") == 0) {
				value = MapToLongVarchar;
				return true;
			}
			if (_comparer.Compare(key,"maptowvarchar") == 0) {
				value = MapToWVarchar;
				return true;
			}
			if (_comparer.Compare(key,"maximumcolumnsize") == 0) {
				value = MaximumColumnSize;
				return true;
			}
			if (_comparer.Compare(key,"maxlogfilesize") == 0) {
				value = MaxLogFileSize;
				return true;
			}
			if (_comparer.Compare(key,"numbercolumnmode") == 0) {
				value = NumberColumnMode;
				return true;
			}
			if (_comparer.Compare(key,"offline") == 0) {
				value = Offline;
				return true;
			}
			if (_comparer.Compare(key,"other") == 0) {
				value = Other;
				return true;
			}
			if (_comparer.Compare(key,"proxyauthscheme") == 0) {
				value = ProxyAuthScheme;
				return true;
			}
			if (_comparer.Compare(key,"proxyautodetect") == 0) {
				value = ProxyAutoDetect;
				return true;
			}
			if (_comparer.Compare(key,"proxypassword") == 0) {
				value = ProxyPassword;
				return true;
			}
			if (_comparer.Compare(key,"proxyport") == 0) {
				value = ProxyPort;
				return true;
			}
			if (_comparer.Compare(key,"proxyserver") == 0) {
				value = ProxyServer;
				return true;
			}
			if (_comparer.Compare(key,"proxyssltype") == 0) {
				value = ProxySSLType;
				return true;
			}
			if (_comparer.Compare(key,"proxyuser") == 0) {
				value = ProxyUser;
				return true;
			}
			if (_comparer.Compare(key,"pseudocolumns") == 0) {
				value = PseudoColumns;
				return true;
			}
			if (_comparer.Compare(key,"querycache") == 0) {
				value = QueryCache;
				return true;
			}
			if (_comparer.Compare(key,"readonly") == 0) {
				value = Readonly;
				return true;
			}
			if (_comparer.Compare(key,"region") == 0) {
				value = Region;
				return true;
			}
			if (_comparer.Compare(key,"rowscandepth") == 0) {
				value = RowScanDepth;
				return true;
			}
			if (_comparer.Compare(key,"rtk") == 0) {
				value = RTK;
				return true;
			}
			if (_comparer.Compare(key,"secretkey") == 0) {
				value = SecretKey;
				return true;
			}
			if (_comparer.Compare(key,"sslcert") == 0) {
				value = SSLCert;
				return true;
			}
			if (_comparer.Compare(key,"tables") == 0) {
				value = Tables;
				return true;
			}
			if (_comparer.Compare(key,"timeout") == 0) {
				value = Timeout;
				return true;
			}
			if (_comparer.Compare(key,"uppercaseidentifiers") == 0) {
				value = UpperCaseIdentifiers;
				return true;
			}
			if (_comparer.Compare(key,"url") == 0) {
				value = Url;
				return true;
			}
			if (_comparer.Compare(key,"usesimplenames") == 0) {
				value = UseSimpleNames;
				return true;
			}
			if (_comparer.Compare(key,"verbosity") == 0) {
				value = Verbosity;
				return true;
			}
			// Unknown keys report false with value null; the indexer turns that into an exception.
			return false;
		}
		/// <summary>
		/// Created lazily and set back to null by Clear. Its keys are the whitespace-free lowercase
		/// names TrySetValue produces; its values are Convert.ToString output.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Always returns a dictionary, creating one when the field is null (at first use or after
    /// Clear), so callers need not check for null.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) _undocumentedProperties = new Dictionary<string, string>();
        return _undocumentedProperties;
      }
    }
		/// <summary>
		/// Built once per instance on first use and never rebuilt, so a change to the configuration
		/// setting after that point has no effect on this builder.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		private List<string> ProviderUndocumentedPropertyList {
			get { 
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

          // The setting is read as a comma-separated list of names; a null or empty result leaves
          // only the built-in names.
          string moduleUndocumentedProperties = Records.DynamoDbRegistry.Properties.GetConfigurationSetting("UndocumentedProperties");
          if (!String.IsNullOrEmpty(moduleUndocumentedProperties)) {
            // RemoveEmptyEntries drops gaps such as ",," or a trailing comma; an entry made only
            // of spaces still survives the split and becomes "" after stripping.
            string[] undocumentedPropertyList = moduleUndocumentedProperties.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string property in undocumentedPropertyList) {
              // Entries get the same treatment TrySetValue gives keys, whitespace removed and
              // lowercased, so " Max Rows " is stored as "maxrows" and matches a key written "Max
              // Rows". A name listed twice is added twice, which does not change the Contains
              // result.
              string lowercaseProperty = Regex.Replace(property.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(lowercaseProperty);
            }
          }
        }

        return _providerUndocumentedPropertyList;
      }
    }
		/// <summary>
		/// Returns a new list on every call, so names added from configuration go into this
		/// instance's copy and not into a shared list. Entries are already in the lowercase,
		/// space-free form TrySetValue compares against.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			var list = new List<string>();
			list.Add("allowreadonlycolumnsinupdate");
			list.Add("cachecommandtimeout");
			list.Add("cachetransactionsize");
			list.Add("clientculture");
			list.Add("culture");
			list.Add("defaultcolumnsize");
			list.Add("enablemultiplesyncs");
			list.Add("executestoredprocforschema");
			list.Add("ignoretypes");
			list.Add("initiateoauth");
			list.Add("maxlogsize");
			list.Add("maxprecision");
			list.Add("oauthrefreshtoken");
			list.Add("oauthsettingslocation");
			list.Add("preloaddatalocation");
			list.Add("replaceinvaliddateswithnull");
			list.Add("replicateignoredeletederrors");
			list.Add("replicateinterval");
			list.Add("replicatestartdate");
			list.Add("schemacacheduration");
			list.Add("supportaccesslinkedmode");
			list.Add("timeout");
			return list;
		}
		/// <summary>
		/// Tries each documented name in turn and assigns through the property setter, so the field
		/// and the base dictionary both change. String settings take Convert.ToString of the value
		/// and bool settings take Convert.ToBoolean; for example the text "True" sets Offline to
		/// true and writes "True" back under "Offline". The undocumented list is consulted only
		/// after every documented name misses.
		/// </summary>
		private bool TrySetValue(string key, object value) {
			// Lowercasing is needed for the undocumented lookup below, which uses List.Contains
			// with default, case-sensitive string equality; the documented comparisons ignore case
			// anyway.
			key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
			if (_comparer.Compare(key,"accesskey") == 0) {
				AccessKey = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"autocache") == 0) {
				// Convert.ToBoolean accepts bool values and the strings "true" or "false" in any
				// case; null gives false, and other text throws FormatException out through the
				// indexer.
				AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"cacheconnection") == 0) {
				CacheConnection = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"cachelocation") == 0) {
				CacheLocation = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"cachemetadata") == 0) {
				CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"disabletypedetection") == 0) {
				DisableTypeDetection = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"domain") == 0) {
				Domain = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"firewallpassword") == 0) {
				FirewallPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"firewallport") == 0) {
				FirewallPort = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"firewallserver") == 0) {
				FirewallServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"firewalltype") == 0) {
				FirewallType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"firewalluser") == 0) {
				FirewallUser = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"includedualtable") == 0) {
				IncludeDualTable = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"insertmode") == 0) {
				InsertMode = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"limitkeysize") == 0) {
				LimitKeySize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"location") == 0) {
				Location = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"logfile") == 0) {
				Logfile = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"maptoint") == 0) {
				MapToInt = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"maptolongvarchar") == 0) {
				MapToLongVarchar = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"maptowvarchar") == 0) {
				MapToWVarchar = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"maximumcolumnsize") == 0) {
				MaximumColumnSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"maxlogfilesize") == 0) {
				MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"numbercolumnmode") == 0) {
				NumberColumnMode = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"offline") == 0) {
				Offline = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"other") == 0) {
				Other = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"proxyauthscheme") == 0) {
				ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"proxyautodetect") == 0) {
				ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"proxypassword") == 0) {
				ProxyPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"proxyport") == 0) {
				ProxyPort = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"proxyserver") == 0) {
				ProxyServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"proxyssltype") == 0) {
				ProxySSLType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"proxyuser") == 0) {
				ProxyUser = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"pseudocolumns") == 0) {
				PseudoColumns = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"querycache") == 0) {
				QueryCache = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"readonly") == 0) {
				Readonly = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"region") == 0) {
				Region = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"rowscandepth") == 0) {
				RowScanDepth = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"rtk") == 0) {
				RTK = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"secretkey") == 0) {
				SecretKey = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"sslcert") == 0) {
				SSLCert = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"tables") == 0) {
				Tables = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"timeout") == 0) {
				Timeout = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"uppercaseidentifiers") == 0) {
				UpperCaseIdentifiers = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"url") == 0) {
				Url = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key,"usesimplenames") == 0) {
				UseSimpleNames = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key,"verbosity") == 0) {
				Verbosity = Convert.ToString(value);
				return true;
			}
			// Reached only when no documented name matched. The value goes into
			// UndocumentedProperties, not the base dictionary, so it does not appear in
			// ConnectionString; a repeat of the same key overwrites the earlier value.
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				UndocumentedProperties[key] = Convert.ToString(value);
				return true;
			}
			// A false result makes the indexer throw the InvalidKeyword exception.
			return false;
		}
	}
}
