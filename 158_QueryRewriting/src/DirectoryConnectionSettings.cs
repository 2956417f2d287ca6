/*
 * Holds one set of connection option values and maps 58 option names onto properties this class
 * assigns but does not declare. Reset fills every property with a default, and IsOptionSet
 * restores one property to that same default. TryGetOption and SetOption read and write a property
 * through a lower-case compact key; SetOption converts the incoming object with System.Convert.
 * ContainsOption and GetOption accept the compact or the spaced spelling, GetOption returns the
 * spaced one, and GetOptionNames lists the spaced names. ApplySchema copies each property as text
 * into a ColumnEncodings for keys it does not yet hold.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace QueryRewriting
{
	/// <summary>
	/// Internal and sealed, so it is reachable only in this assembly and no subclass can override
	/// these methods. The name-to-property pairing is spread across the seven methods below, so
	/// each must be edited in step. Every property and KeyComparer are used unqualified but
	/// declared outside this class. Pairings do not follow names: "Auto Cache" stores into UseSsl,
	/// "Cache Connection" into Password, "Password" into CertificatePassword and "Port" into
	/// AuthScheme.
	/// </summary>
	internal sealed class DirectoryConnectionSettings : ProviderOptionsBase {
		/// <summary>
		/// Assigns all 58 properties in the order GetOptionNames lists their options. After this
		/// call TryGetOption("cachetolerance", out v) gives a boxed 600 read from Timeout, and
		/// TryGetOption("port", out v) gives the string "389" from AuthScheme. Every string
		/// property gets a non-null value here, which matters later because ApplySchema calls
		/// ToString on each of them.
		/// </summary>
		public override void Reset() {
			// Each assignment pairs with one option in list order: ServerName with Auth Mechanism,
			// UseSsl with Auto Cache, Database with Base DN, and so on down to Catalog with Views.
			// IsOptionSet repeats each literal, so changing a default here without the matching
			// IsOptionSet branch makes the two disagree.
			this.ServerName = "SIMPLE";
			UseSsl = false;
			Database = "";
			// Port is an int paired with Batch Size, so SetOption feeds it through Convert.ToInt32
			// and ApplySchema writes "0" for this default under BatchSize.
			Port = 0;
			UserName = "";
			Password = "";
			Domain = "";
			// Paired with Cache Location. The doubled backslashes are C# escapes for single ones.
			// The value stays literal text: nothing in this class expands %APPDATA%, so
			// TryGetOption and ApplySchema pass it on with the variable name still in it.
			BaseDn = "%APPDATA%\\EvdeFen\\ActiveDirectory Data Provider";
			this.UseWindowsAuth = false;
			Schema = "";
			// Timeout is the int behind "Cache Tolerance"; ApplySchema writes it as "600" under
			// CacheTolerance.
			Timeout = 600;
			Pooling = false;
			Locale = "";
			Verbose = false;
			Logging = false;
			this.LogFile = "";
			MaxPoolSize = 0;
			this.ProxyServer = "";
			// ProxyUser, paired with Firewall Type, is the one string default besides ServerName
			// that is a plain word.
			ProxyUser = "NONE";
			ProxyPassword = "";
			UseProxy = false;
			ReadOnly = false;
			CacheEnabled = false;
			this.EnableCacheWrites = false;
			IncludeDeleted = false;
			// Filter, for LDAP Version, is a string, so "2" is stored as text and SetOption keeps
			// whatever text it is given without parsing it.
			this.Filter = "2";
			// PageSize is an int paired with Limit Key Size; SetOption("limitkeysize", "255")
			// would restore this default through Convert.ToInt32.
			this.PageSize = 255;
			// Paired with Location, and like BaseDn a literal path under %APPDATA% with escaped
			// backslashes. Nothing here expands the variable.
			SearchScope = "%APPDATA%\\EvdeFen\\ActiveDirectory Data Provider\\Schema";
			Referral = "";
			Language = "";
			this.Paging = false;
			Sorting = false;
			// SortTimeout (Map To Long Varchar), RetryDelay (Max Log File Count) and
			// ConnectTimeout (Max Rows) all default to -1, and ApplySchema writes each as "-1".
			SortTimeout = -1;
			// Trace, paired with Map To WVarchar, is the only boolean among the 18 here whose
			// default is true. ApplySchema writes it as "True".
			this.Trace = true;
			// RetryCount holds the Maximum Column Size value.
			RetryCount = 16000;
			RetryDelay = -1;
			// Culture holds Max Log File Size as a string, so the "100MB" suffix is kept as typed
			// text; no code in this class splits the number from the unit.
			Culture = "100MB";
			ConnectTimeout = -1;
			Compression = false;
			CertificatePath = "";
			CertificatePassword = "";
			// AuthScheme, for Port, is a string, so the number is held as text. SetOption("port",
			// 389) stores "389" through Convert.ToString.
			AuthScheme = "389";
			Realm = "";
			Secure = false;
			this.Proxy = "";
			// ClientId pairs with Schema and ClientSecret with Scope; both are plain strings that
			// SetOption stores without checking against any set of allowed words.
			ClientId = "Static";
			ClientSecret = "WHOLESUBTREE";
			this.TokenUrl = "";
			Scope = "";
			Tenant = "";
			// MaxRows holds the Timeout option, while the Max Rows option lives in ConnectTimeout
			// above. TryGetOption("timeout") therefore returns 60 and TryGetOption("maxrows")
			// returns -1 after Reset.
			MaxRows = 60;
			Anonymous = false;
			Signing = false;
			ServerCertificate = "";
			CustomHeader = "";
			this.Strict = false;
			// DataSource holds Verbosity as the string "1", not an int, so ApplySchema writes it
			// unchanged.
			DataSource = "1";
			Catalog = "";
		}

		/// <summary>
		/// Although it returns bool and reads like a query, this method writes. For a matching
		/// spaced name it puts that one property back to its Reset default and returns true.
		/// Otherwise it changes nothing and returns false. Checks run top to bottom and the first
		/// match returns. Only spaced spellings appear as literals here; a caller holding
		/// "FirewallType" can pass it through GetOption first to get "Firewall Type".
		/// </summary>
		public override bool IsOptionSet(string Property) {
			// Auth Mechanism
			if (KeyComparer.Compare(Property, "Auth Mechanism") == 0) {
				// Same literal Reset uses for ServerName; the two must stay equal so that a single
				// restore and a full Reset agree.
				this.ServerName = "SIMPLE";
				return true;
			}

			// Auto Cache
			if (KeyComparer.Compare(Property, "Auto Cache") == 0) {
				UseSsl = false;
				return true;
			}

			// Base DN
			if (KeyComparer.Compare(Property, "Base DN") == 0) {
				Database = "";
				return true;
			}

			// Batch Size
			if (KeyComparer.Compare(Property, "Batch Size") == 0) {
				Port = 0;
				return true;
			}

			// Browsable Schemas
			if (KeyComparer.Compare(Property, "Browsable Schemas") == 0) {
				UserName = "";
				return true;
			}

			// Cache Connection
			if (KeyComparer.Compare(Property, "Cache Connection") == 0) {
				Password = "";
				return true;
			}

			// Cache Driver
			if (KeyComparer.Compare(Property, "Cache Driver") == 0) {
				Domain = "";
				return true;
			}

			// Cache Location
			if (KeyComparer.Compare(Property, "Cache Location") == 0) {
				// Restores the same %APPDATA% path text that Reset stores in BaseDn, again
				// unexpanded.
				BaseDn = "%APPDATA%\\EvdeFen\\ActiveDirectory Data Provider";
				return true;
			}

			// Cache Metadata
			if (KeyComparer.Compare(Property, "Cache Metadata") == 0) {
				this.UseWindowsAuth = false;
				return true;
			}

			// Cache Provider
			if (KeyComparer.Compare(Property, "Cache Provider") == 0) {
				Schema = "";
				return true;
			}

			// Cache Tolerance
			if (KeyComparer.Compare(Property, "Cache Tolerance") == 0) {
				// Example: after SetOption("cachetolerance", 30), IsOptionSet("Cache Tolerance")
				// puts Timeout back to 600 and returns true.
				Timeout = 600;
				return true;
			}

			// Connect On Open
			if (KeyComparer.Compare(Property, "Connect On Open") == 0) {
				Pooling = false;
				return true;
			}

			// Default Domain
			if (KeyComparer.Compare(Property, "Default Domain") == 0) {
				Locale = "";
				return true;
			}

			// Enable Foreign Key Detection
			if (KeyComparer.Compare(Property, "Enable Foreign Key Detection") == 0) {
				Verbose = false;
				return true;
			}

			// Firewall Auto Detect
			if (KeyComparer.Compare(Property, "Firewall Auto Detect") == 0) {
				Logging = false;
				return true;
			}

			// Firewall Password
			if (KeyComparer.Compare(Property, "Firewall Password") == 0) {
				this.LogFile = "";
				return true;
			}

			// Firewall Port
			if (KeyComparer.Compare(Property, "Firewall Port") == 0) {
				MaxPoolSize = 0;
				return true;
			}

			// Firewall Server
			if (KeyComparer.Compare(Property, "Firewall Server") == 0) {
				this.ProxyServer = "";
				return true;
			}

			// Firewall Type
			if (KeyComparer.Compare(Property, "Firewall Type") == 0) {
				// Restores "NONE", not an empty string, because that is ProxyUser's Reset default.
				ProxyUser = "NONE";
				return true;
			}

			// Firewall User
			if (KeyComparer.Compare(Property, "Firewall User") == 0) {
				ProxyPassword = "";
				return true;
			}

			// Follow Referrals
			if (KeyComparer.Compare(Property, "Follow Referrals") == 0) {
				UseProxy = false;
				return true;
			}

			// Friendly GUID
			if (KeyComparer.Compare(Property, "Friendly GUID") == 0) {
				ReadOnly = false;
				return true;
			}

			// Friendly SID
			if (KeyComparer.Compare(Property, "Friendly SID") == 0) {
				CacheEnabled = false;
				return true;
			}

			// Include Dual Table
			if (KeyComparer.Compare(Property, "Include Dual Table") == 0) {
				this.EnableCacheWrites = false;
				return true;
			}

			// Integrated Security
			if (KeyComparer.Compare(Property, "Integrated Security") == 0) {
				IncludeDeleted = false;
				return true;
			}

			// LDAP Version
			if (KeyComparer.Compare(Property, "LDAP Version") == 0) {
				this.Filter = "2";
				return true;
			}

			// Limit Key Size
			if (KeyComparer.Compare(Property, "Limit Key Size") == 0) {
				this.PageSize = 255;
				return true;
			}

			// Location
			if (KeyComparer.Compare(Property, "Location") == 0) {
				// SearchScope returns to the literal path that Reset assigns under Location.
				SearchScope = "%APPDATA%\\EvdeFen\\ActiveDirectory Data Provider\\Schema";
				return true;
			}

			// Logfile
			if (KeyComparer.Compare(Property, "Logfile") == 0) {
				Referral = "";
				return true;
			}

			// Log Modules
			if (KeyComparer.Compare(Property, "Log Modules") == 0) {
				Language = "";
				return true;
			}

			// Map Bigint To Varchar
			if (KeyComparer.Compare(Property, "Map Bigint To Varchar") == 0) {
				this.Paging = false;
				return true;
			}

			// Map To Int
			if (KeyComparer.Compare(Property, "Map To Int") == 0) {
				Sorting = false;
				return true;
			}

			// Map To Long Varchar
			if (KeyComparer.Compare(Property, "Map To Long Varchar") == 0) {
				SortTimeout = -1;
				return true;
			}

			// Map To WVarchar
			if (KeyComparer.Compare(Property, "Map To WVarchar") == 0) {
				// Restores true, matching Reset; every other boolean restored in this method goes
				// back to false.
				this.Trace = true;
				return true;
			}

			// Maximum Column Size
			if (KeyComparer.Compare(Property, "Maximum Column Size") == 0) {
				// RetryCount goes back to 16000, the Maximum Column Size default.
				RetryCount = 16000;
				return true;
			}

			// Max Log File Count
			if (KeyComparer.Compare(Property, "Max Log File Count") == 0) {
				RetryDelay = -1;
				return true;
			}

			// Max Log File Size
			if (KeyComparer.Compare(Property, "Max Log File Size") == 0) {
				// Culture goes back to the text "100MB", not to a number.
				Culture = "100MB";
				return true;
			}

			// Max Rows
			if (KeyComparer.Compare(Property, "Max Rows") == 0) {
				ConnectTimeout = -1;
				return true;
			}

			// Offline
			if (KeyComparer.Compare(Property, "Offline") == 0) {
				Compression = false;
				return true;
			}

			// Other
			if (KeyComparer.Compare(Property, "Other") == 0) {
				CertificatePath = "";
				return true;
			}

			// Password
			if (KeyComparer.Compare(Property, "Password") == 0) {
				CertificatePassword = "";
				return true;
			}

			// Port
			if (KeyComparer.Compare(Property, "Port") == 0) {
				// The Port option restores AuthScheme to the string "389", not an int.
				AuthScheme = "389";
				return true;
			}

			// Pseudo Columns
			if (KeyComparer.Compare(Property, "Pseudo Columns") == 0) {
				Realm = "";
				return true;
			}

			// Readonly
			if (KeyComparer.Compare(Property, "Readonly") == 0) {
				Secure = false;
				return true;
			}

			// RTK
			if (KeyComparer.Compare(Property, "RTK") == 0) {
				this.Proxy = "";
				return true;
			}

			// Schema
			if (KeyComparer.Compare(Property, "Schema") == 0) {
				// "Schema" restores ClientId to "Static", and the "Scope" branch below restores
				// ClientSecret to "WHOLESUBTREE".
				ClientId = "Static";
				return true;
			}

			// Scope
			if (KeyComparer.Compare(Property, "Scope") == 0) {
				ClientSecret = "WHOLESUBTREE";
				return true;
			}

			// Server
			if (KeyComparer.Compare(Property, "Server") == 0) {
				this.TokenUrl = "";
				return true;
			}

			// SSL Server Cert
			if (KeyComparer.Compare(Property, "SSL Server Cert") == 0) {
				Scope = "";
				return true;
			}

			// Tables
			if (KeyComparer.Compare(Property, "Tables") == 0) {
				Tenant = "";
				return true;
			}

			// Timeout
			if (KeyComparer.Compare(Property, "Timeout") == 0) {
				// "Timeout" restores MaxRows to 60; the Max Rows option is handled above through
				// ConnectTimeout.
				MaxRows = 60;
				return true;
			}

			// Upper Case Identifiers
			if (KeyComparer.Compare(Property, "Upper Case Identifiers") == 0) {
				Anonymous = false;
				return true;
			}

			// Use Default DC
			if (KeyComparer.Compare(Property, "Use Default DC") == 0) {
				Signing = false;
				return true;
			}

			// User
			if (KeyComparer.Compare(Property, "User") == 0) {
				ServerCertificate = "";
				return true;
			}

			// User Defined Views
			if (KeyComparer.Compare(Property, "User Defined Views") == 0) {
				CustomHeader = "";
				return true;
			}

			// Use SSL
			if (KeyComparer.Compare(Property, "Use SSL") == 0) {
				this.Strict = false;
				return true;
			}

			// Verbosity
			if (KeyComparer.Compare(Property, "Verbosity") == 0) {
				// Verbosity restores DataSource to the string "1".
				DataSource = "1";
				return true;
			}

			// Views
			if (KeyComparer.Compare(Property, "Views") == 0) {
				Catalog = "";
				return true;
			}

			// Reached only when none of the 58 spaced names matched, for example a compact
			// spelling or a misspelled name; no property has been touched.
			return false;
		}

		/// <summary>
		/// Returns the 58 spaced display names in the same order used by Reset, IsOptionSet,
		/// TryGetOption, SetOption, GetOption and ApplySchema. These are the forms IsOptionSet
		/// compares against and GetOption returns.
		/// </summary>
		public override System.Collections.Generic.List<string> GetOptionNames() {
			// A new list on each call, so a caller may sort or change it without affecting later
			// calls or any other caller.
			System.Collections.Generic.List<string> containerList = new System.Collections.Generic.List<string>();
			containerList.Add("Auth Mechanism");
			containerList.Add("Auto Cache");
			containerList.Add("Base DN");
			containerList.Add("Batch Size");
			containerList.Add("Browsable Schemas");
			containerList.Add("Cache Connection");
			containerList.Add("Cache Driver");
			containerList.Add("Cache Location");
			containerList.Add("Cache Metadata");
			containerList.Add("Cache Provider");
			containerList.Add("Cache Tolerance");
			containerList.Add("Connect On Open");
			containerList.Add("Default Domain");
			containerList.Add("Enable Foreign Key Detection");
			containerList.Add("Firewall Auto Detect");
			containerList.Add("Firewall Password");
			containerList.Add("Firewall Port");
			containerList.Add("Firewall Server");
			containerList.Add("Firewall Type");
			containerList.Add("Firewall User");
			containerList.Add("Follow Referrals");
			containerList.Add("Friendly GUID");
			containerList.Add("Friendly SID");
			containerList.Add("Include Dual Table");
			containerList.Add("Integrated Security");
			containerList.Add("LDAP Version");
			containerList.Add("Limit Key Size");
			containerList.Add("Location");
			containerList.Add("Logfile");
			containerList.Add("Log Modules");
			containerList.Add("Map Bigint To Varchar");
			containerList.Add("Map To Int");
			containerList.Add("Map To Long Varchar");
			containerList.Add("Map To WVarchar");
			containerList.Add("Maximum Column Size");
			containerList.Add("Max Log File Count");
			containerList.Add("Max Log File Size");
			containerList.Add("Max Rows");
			containerList.Add("Offline");
			containerList.Add("Other");
			containerList.Add("Password");
			containerList.Add("Port");
			containerList.Add("Pseudo Columns");
			containerList.Add("Readonly");
			containerList.Add("RTK");
			containerList.Add("Schema");
			containerList.Add("Scope");
			containerList.Add("Server");
			containerList.Add("SSL Server Cert");
			containerList.Add("Tables");
			containerList.Add("Timeout");
			containerList.Add("Upper Case Identifiers");
			containerList.Add("Use Default DC");
			containerList.Add("User");
			containerList.Add("User Defined Views");
			containerList.Add("Use SSL");
			containerList.Add("Verbosity");
			containerList.Add("Views");
			// A newly added option must be added here as well as in the other methods, or it will
			// not appear among the listed names.
			return containerList;
		}

		/// <summary>
		/// Pure test that reads and writes no property: true when Property matches either the
		/// compact or the spaced spelling of a known option. A true result does not guarantee that
		/// TryGetOption or SetOption will accept the same text, because those compare against
		/// lower-case compact literals. Whether "AutoCache" reaches the same property there depends
		/// on how KeyComparer treats case.
		/// </summary>
		public override bool ContainsOption(string Property) {
			// AuthMechanism and Auth Mechanism
			if (KeyComparer.Compare(Property, "AuthMechanism") == 0 || KeyComparer.Compare(Property, "Auth Mechanism") == 0) {
				// Example: both "AuthMechanism" and "Auth Mechanism" land here; GetOption maps
				// either one to "Auth Mechanism".
				return true;
			}

			// AutoCache and Auto Cache
			if (KeyComparer.Compare(Property, "AutoCache") == 0 || KeyComparer.Compare(Property, "Auto Cache") == 0) {
				return true;
			}

			// BaseDN and Base DN
			if (KeyComparer.Compare(Property, "BaseDN") == 0 || KeyComparer.Compare(Property, "Base DN") == 0) {
				return true;
			}

			// BatchSize and Batch Size
			if (KeyComparer.Compare(Property, "BatchSize") == 0 || KeyComparer.Compare(Property, "Batch Size") == 0) {
				return true;
			}

			// BrowsableSchemas and Browsable Schemas
			if (KeyComparer.Compare(Property, "BrowsableSchemas") == 0 || KeyComparer.Compare(Property, "Browsable Schemas") == 0) {
				return true;
			}

			// CacheConnection and Cache Connection
			if (KeyComparer.Compare(Property, "CacheConnection") == 0 || KeyComparer.Compare(Property, "Cache Connection") == 0) {
				return true;
			}

			// CacheDriver and Cache Driver
			if (KeyComparer.Compare(Property, "CacheDriver") == 0 || KeyComparer.Compare(Property, "Cache Driver") == 0) {
				return true;
			}

			// CacheLocation and Cache Location
			if (KeyComparer.Compare(Property, "CacheLocation") == 0 || KeyComparer.Compare(Property, "Cache Location") == 0) {
				return true;
			}

			// CacheMetadata and Cache Metadata
			if (KeyComparer.Compare(Property, "CacheMetadata") == 0 || KeyComparer.Compare(Property, "Cache Metadata") == 0) {
				return true;
			}

			// CacheProvider and Cache Provider
			if (KeyComparer.Compare(Property, "CacheProvider") == 0 || KeyComparer.Compare(Property, "Cache Provider") == 0) {
				return true;
			}

			// CacheTolerance and Cache Tolerance
			if (KeyComparer.Compare(Property, "CacheTolerance") == 0 || KeyComparer.Compare(Property, "Cache Tolerance") == 0) {
				return true;
			}

			// ConnectOnOpen and Connect On Open
			if (KeyComparer.Compare(Property, "ConnectOnOpen") == 0 || KeyComparer.Compare(Property, "Connect On Open") == 0) {
				return true;
			}

			// DefaultDomain and Default Domain
			if (KeyComparer.Compare(Property, "DefaultDomain") == 0 || KeyComparer.Compare(Property, "Default Domain") == 0) {
				return true;
			}

			// EnableForeignKeyDetection and Enable Foreign Key Detection
			if (KeyComparer.Compare(Property, "EnableForeignKeyDetection") == 0 || KeyComparer.Compare(Property, "Enable Foreign Key Detection") == 0) {
				return true;
			}

			// FirewallAutoDetect and Firewall Auto Detect
			if (KeyComparer.Compare(Property, "FirewallAutoDetect") == 0 || KeyComparer.Compare(Property, "Firewall Auto Detect") == 0) {
				return true;
			}

			// FirewallPassword and Firewall Password
			if (KeyComparer.Compare(Property, "FirewallPassword") == 0 || KeyComparer.Compare(Property, "Firewall Password") == 0) {
				return true;
			}

			// FirewallPort and Firewall Port
			if (KeyComparer.Compare(Property, "FirewallPort") == 0 || KeyComparer.Compare(Property, "Firewall Port") == 0) {
				return true;
			}

			// FirewallServer and Firewall Server
			if (KeyComparer.Compare(Property, "FirewallServer") == 0 || KeyComparer.Compare(Property, "Firewall Server") == 0) {
				return true;
			}

			// FirewallType and Firewall Type
			if (KeyComparer.Compare(Property, "FirewallType") == 0 || KeyComparer.Compare(Property, "Firewall Type") == 0) {
				return true;
			}

			// FirewallUser and Firewall User
			if (KeyComparer.Compare(Property, "FirewallUser") == 0 || KeyComparer.Compare(Property, "Firewall User") == 0) {
				return true;
			}

			// FollowReferrals and Follow Referrals
			if (KeyComparer.Compare(Property, "FollowReferrals") == 0 || KeyComparer.Compare(Property, "Follow Referrals") == 0) {
				return true;
			}

			// FriendlyGUID and Friendly GUID
			if (KeyComparer.Compare(Property, "FriendlyGUID") == 0 || KeyComparer.Compare(Property, "Friendly GUID") == 0) {
				return true;
			}

			// FriendlySID and Friendly SID
			if (KeyComparer.Compare(Property, "FriendlySID") == 0 || KeyComparer.Compare(Property, "Friendly SID") == 0) {
				return true;
			}

			// IncludeDualTable and Include Dual Table
			if (KeyComparer.Compare(Property, "IncludeDualTable") == 0 || KeyComparer.Compare(Property, "Include Dual Table") == 0) {
				return true;
			}

			// IntegratedSecurity and Integrated Security
			if (KeyComparer.Compare(Property, "IntegratedSecurity") == 0 || KeyComparer.Compare(Property, "Integrated Security") == 0) {
				return true;
			}

			// LDAPVersion and LDAP Version
			if (KeyComparer.Compare(Property, "LDAPVersion") == 0 || KeyComparer.Compare(Property, "LDAP Version") == 0) {
				return true;
			}

			// LimitKeySize and Limit Key Size
			if (KeyComparer.Compare(Property, "LimitKeySize") == 0 || KeyComparer.Compare(Property, "Limit Key Size") == 0) {
				return true;
			}

			// Location and Location
			if (KeyComparer.Compare(Property, "Location") == 0 || KeyComparer.Compare(Property, "Location") == 0) {
				return true;
			}

			// Logfile and Logfile
			if (KeyComparer.Compare(Property, "Logfile") == 0 || KeyComparer.Compare(Property, "Logfile") == 0) {
				return true;
			}

			// LogModules and Log Modules
			if (KeyComparer.Compare(Property, "LogModules") == 0 || KeyComparer.Compare(Property, "Log Modules") == 0) {
				return true;
			}

			// MapBigintToVarchar and Map Bigint To Varchar
			if (KeyComparer.Compare(Property, "MapBigintToVarchar") == 0 || KeyComparer.Compare(Property, "Map Bigint To Varchar") == 0) {
				return true;
			}

			// MapToInt and Map To Int
			if (KeyComparer.Compare(Property, "MapToInt") == 0 || KeyComparer.Compare(Property, "Map To Int") == 0) {
				return true;
			}

			// MapToLongVarchar and Map To Long Varchar
			if (KeyComparer.Compare(Property, "MapToLongVarchar") == 0 || KeyComparer.Compare(Property, "Map To Long Varchar") == 0) {
				return true;
			}

			// MapToWVarchar and Map To WVarchar
			if (KeyComparer.Compare(Property, "MapToWVarchar") == 0 || KeyComparer.Compare(Property, "Map To WVarchar") == 0) {
				return true;
			}

			// MaximumColumnSize and Maximum Column Size
			if (KeyComparer.Compare(Property, "MaximumColumnSize") == 0 || KeyComparer.Compare(Property, "Maximum Column Size") == 0) {
				return true;
			}

			// MaxLogFileCount and Max Log File Count
			if (KeyComparer.Compare(Property, "MaxLogFileCount") == 0 || KeyComparer.Compare(Property, "Max Log File Count") == 0) {
				return true;
			}

			// MaxLogFileSize and Max Log File Size
			if (KeyComparer.Compare(Property, "MaxLogFileSize") == 0 || KeyComparer.Compare(Property, "Max Log File Size") == 0) {
				return true;
			}

			// MaxRows and Max Rows
			if (KeyComparer.Compare(Property, "MaxRows") == 0 || KeyComparer.Compare(Property, "Max Rows") == 0) {
				return true;
			}

			// Offline and Offline
			if (KeyComparer.Compare(Property, "Offline") == 0 || KeyComparer.Compare(Property, "Offline") == 0) {
				return true;
			}

			// Other and Other
			if (KeyComparer.Compare(Property, "Other") == 0 || KeyComparer.Compare(Property, "Other") == 0) {
				return true;
			}

			// Password and Password
			if (KeyComparer.Compare(Property, "Password") == 0 || KeyComparer.Compare(Property, "Password") == 0) {
				return true;
			}

			// Port and Port
			if (KeyComparer.Compare(Property, "Port") == 0 || KeyComparer.Compare(Property, "Port") == 0) {
				return true;
			}

			// PseudoColumns and Pseudo Columns
			if (KeyComparer.Compare(Property, "PseudoColumns") == 0 || KeyComparer.Compare(Property, "Pseudo Columns") == 0) {
				return true;
			}

			// Readonly and Readonly
			if (KeyComparer.Compare(Property, "Readonly") == 0 || KeyComparer.Compare(Property, "Readonly") == 0) {
				return true;
			}

			// RTK and RTK
			if (KeyComparer.Compare(Property, "RTK") == 0 || KeyComparer.Compare(Property, "RTK") == 0) {
				return true;
			}

			// Schema and Schema
			if (KeyComparer.Compare(Property, "Schema") == 0 || KeyComparer.Compare(Property, "Schema") == 0) {
				return true;
			}

			// Scope and Scope
			if (KeyComparer.Compare(Property, "Scope") == 0 || KeyComparer.Compare(Property, "Scope") == 0) {
				return true;
			}

			// Server and Server
			if (KeyComparer.Compare(Property, "Server") == 0 || KeyComparer.Compare(Property, "Server") == 0) {
				return true;
			}

			// SSLServerCert and SSL Server Cert
			if (KeyComparer.Compare(Property, "SSLServerCert") == 0 || KeyComparer.Compare(Property, "SSL Server Cert") == 0) {
				// The compact form drops all spaces, so "SSLServerCert" and "SSL Server Cert" both
				// count as the same option.
				return true;
			}

			// Tables and Tables
			if (KeyComparer.Compare(Property, "Tables") == 0 || KeyComparer.Compare(Property, "Tables") == 0) {
				return true;
			}

			// Timeout and Timeout
			if (KeyComparer.Compare(Property, "Timeout") == 0 || KeyComparer.Compare(Property, "Timeout") == 0) {
				return true;
			}

			// UpperCaseIdentifiers and Upper Case Identifiers
			if (KeyComparer.Compare(Property, "UpperCaseIdentifiers") == 0 || KeyComparer.Compare(Property, "Upper Case Identifiers") == 0) {
				return true;
			}

			// UseDefaultDC and Use Default DC
			if (KeyComparer.Compare(Property, "UseDefaultDC") == 0 || KeyComparer.Compare(Property, "Use Default DC") == 0) {
				return true;
			}

			// User and User
			if (KeyComparer.Compare(Property, "User") == 0 || KeyComparer.Compare(Property, "User") == 0) {
				return true;
			}

			// UserDefinedViews and User Defined Views
			if (KeyComparer.Compare(Property, "UserDefinedViews") == 0 || KeyComparer.Compare(Property, "User Defined Views") == 0) {
				return true;
			}

			// UseSSL and Use SSL
			if (KeyComparer.Compare(Property, "UseSSL") == 0 || KeyComparer.Compare(Property, "Use SSL") == 0) {
				return true;
			}

			// Verbosity and Verbosity
			if (KeyComparer.Compare(Property, "Verbosity") == 0 || KeyComparer.Compare(Property, "Verbosity") == 0) {
				return true;
			}

			// Views and Views
			if (KeyComparer.Compare(Property, "Views") == 0 || KeyComparer.Compare(Property, "Views") == 0) {
				return true;
			}

			// Unknown names, including the empty string, return false.
			return false;
		}

		/// <summary>
		/// Reads one property selected by a lower-case compact key. bool and int properties come
		/// back boxed, so the caller receives a snapshot that later SetOption calls do not change.
		/// string properties come back as the same reference, which is harmless because strings are
		/// immutable.
		/// </summary>
		public override bool TryGetOption(string Property, out Object Value) {
			// An out parameter must be assigned on every path; starting with null means a false
			// return always comes with Value null.
			Value = null;

			// authmechanism
			if (KeyComparer.Compare(Property, "authmechanism") == 0) {
				// "authmechanism" reads ServerName, the same property that
				// SetOption("authmechanism", ...) writes and that ApplySchema sends under
				// AuthMechanism.
				Value = this.ServerName;
				return true;
			}

			// autocache
			if (KeyComparer.Compare(Property, "autocache") == 0) {
				// UseSsl is a bool, so Value receives a boxed bool; casting it to int would throw
				// InvalidCastException.
				Value = UseSsl;
				return true;
			}

			// basedn
			if (KeyComparer.Compare(Property, "basedn") == 0) {
				Value = Database;
				return true;
			}

			// batchsize
			if (KeyComparer.Compare(Property, "batchsize") == 0) {
				// Port is an int and arrives boxed; after Reset this yields 0.
				Value = Port;
				return true;
			}

			// browsableschemas
			if (KeyComparer.Compare(Property, "browsableschemas") == 0) {
				Value = UserName;
				return true;
			}

			// cacheconnection
			if (KeyComparer.Compare(Property, "cacheconnection") == 0) {
				Value = Password;
				return true;
			}

			// cachedriver
			if (KeyComparer.Compare(Property, "cachedriver") == 0) {
				Value = Domain;
				return true;
			}

			// cachelocation
			if (KeyComparer.Compare(Property, "cachelocation") == 0) {
				// BaseDn is returned as stored, so after Reset the caller sees the %APPDATA% text
				// unexpanded.
				Value = BaseDn;
				return true;
			}

			// cachemetadata
			if (KeyComparer.Compare(Property, "cachemetadata") == 0) {
				Value = this.UseWindowsAuth;
				return true;
			}

			// cacheprovider
			if (KeyComparer.Compare(Property, "cacheprovider") == 0) {
				Value = Schema;
				return true;
			}

			// cachetolerance
			if (KeyComparer.Compare(Property, "cachetolerance") == 0) {
				// Returns Timeout, boxed 600 after Reset.
				Value = Timeout;
				return true;
			}

			// connectonopen
			if (KeyComparer.Compare(Property, "connectonopen") == 0) {
				Value = Pooling;
				return true;
			}

			// defaultdomain
			if (KeyComparer.Compare(Property, "defaultdomain") == 0) {
				Value = Locale;
				return true;
			}

			// enableforeignkeydetection
			if (KeyComparer.Compare(Property, "enableforeignkeydetection") == 0) {
				Value = Verbose;
				return true;
			}

			// firewallautodetect
			if (KeyComparer.Compare(Property, "firewallautodetect") == 0) {
				Value = Logging;
				return true;
			}

			// firewallpassword
			if (KeyComparer.Compare(Property, "firewallpassword") == 0) {
				Value = this.LogFile;
				return true;
			}

			// firewallport
			if (KeyComparer.Compare(Property, "firewallport") == 0) {
				Value = MaxPoolSize;
				return true;
			}

			// firewallserver
			if (KeyComparer.Compare(Property, "firewallserver") == 0) {
				Value = this.ProxyServer;
				return true;
			}

			// firewalltype
			if (KeyComparer.Compare(Property, "firewalltype") == 0) {
				// Returns ProxyUser, "NONE" after Reset.
				Value = ProxyUser;
				return true;
			}

			// firewalluser
			if (KeyComparer.Compare(Property, "firewalluser") == 0) {
				Value = ProxyPassword;
				return true;
			}

			// followreferrals
			if (KeyComparer.Compare(Property, "followreferrals") == 0) {
				Value = UseProxy;
				return true;
			}

			// friendlyguid
			if (KeyComparer.Compare(Property, "friendlyguid") == 0) {
				Value = ReadOnly;
				return true;
			}

			// friendlysid
			if (KeyComparer.Compare(Property, "friendlysid") == 0) {
				Value = CacheEnabled;
				return true;
			}

			// includedualtable
			if (KeyComparer.Compare(Property, "includedualtable") == 0) {
				Value = this.EnableCacheWrites;
				return true;
			}

			// integratedsecurity
			if (KeyComparer.Compare(Property, "integratedsecurity") == 0) {
				Value = IncludeDeleted;
				return true;
			}

			// ldapversion
			if (KeyComparer.Compare(Property, "ldapversion") == 0) {
				Value = this.Filter;
				return true;
			}

			// limitkeysize
			if (KeyComparer.Compare(Property, "limitkeysize") == 0) {
				Value = this.PageSize;
				return true;
			}

			// location
			if (KeyComparer.Compare(Property, "location") == 0) {
				// Returns SearchScope, the unexpanded path after Reset.
				Value = SearchScope;
				return true;
			}

			// logfile
			if (KeyComparer.Compare(Property, "logfile") == 0) {
				Value = Referral;
				return true;
			}

			// logmodules
			if (KeyComparer.Compare(Property, "logmodules") == 0) {
				Value = Language;
				return true;
			}

			// mapbiginttovarchar
			if (KeyComparer.Compare(Property, "mapbiginttovarchar") == 0) {
				Value = this.Paging;
				return true;
			}

			// maptoint
			if (KeyComparer.Compare(Property, "maptoint") == 0) {
				Value = Sorting;
				return true;
			}

			// maptolongvarchar
			if (KeyComparer.Compare(Property, "maptolongvarchar") == 0) {
				// SortTimeout is an int, boxed -1 after Reset.
				Value = SortTimeout;
				return true;
			}

			// maptowvarchar
			if (KeyComparer.Compare(Property, "maptowvarchar") == 0) {
				Value = this.Trace;
				return true;
			}

			// maximumcolumnsize
			if (KeyComparer.Compare(Property, "maximumcolumnsize") == 0) {
				Value = RetryCount;
				return true;
			}

			// maxlogfilecount
			if (KeyComparer.Compare(Property, "maxlogfilecount") == 0) {
				Value = RetryDelay;
				return true;
			}

			// maxlogfilesize
			if (KeyComparer.Compare(Property, "maxlogfilesize") == 0) {
				// Culture is a string, so "100MB" comes back as text and the caller must parse it
				// if it needs a number.
				Value = Culture;
				return true;
			}

			// maxrows
			if (KeyComparer.Compare(Property, "maxrows") == 0) {
				// "maxrows" reads ConnectTimeout, -1 after Reset, while "timeout" below reads
				// MaxRows.
				Value = ConnectTimeout;
				return true;
			}

			// offline
			if (KeyComparer.Compare(Property, "offline") == 0) {
				Value = Compression;
				return true;
			}

			// other
			if (KeyComparer.Compare(Property, "other") == 0) {
				Value = CertificatePath;
				return true;
			}

			// password
			if (KeyComparer.Compare(Property, "password") == 0) {
				Value = CertificatePassword;
				return true;
			}

			// port
			if (KeyComparer.Compare(Property, "port") == 0) {
				// AuthScheme is returned as the string "389", not as an int.
				Value = AuthScheme;
				return true;
			}

			// pseudocolumns
			if (KeyComparer.Compare(Property, "pseudocolumns") == 0) {
				Value = Realm;
				return true;
			}

			// readonly
			if (KeyComparer.Compare(Property, "readonly") == 0) {
				Value = Secure;
				return true;
			}

			// rtk
			if (KeyComparer.Compare(Property, "rtk") == 0) {
				Value = this.Proxy;
				return true;
			}

			// schema
			if (KeyComparer.Compare(Property, "schema") == 0) {
				Value = ClientId;
				return true;
			}

			// scope
			if (KeyComparer.Compare(Property, "scope") == 0) {
				Value = ClientSecret;
				return true;
			}

			// server
			if (KeyComparer.Compare(Property, "server") == 0) {
				Value = this.TokenUrl;
				return true;
			}

			// sslservercert
			if (KeyComparer.Compare(Property, "sslservercert") == 0) {
				Value = Scope;
				return true;
			}

			// tables
			if (KeyComparer.Compare(Property, "tables") == 0) {
				Value = Tenant;
				return true;
			}

			// timeout
			if (KeyComparer.Compare(Property, "timeout") == 0) {
				// Returns MaxRows, boxed 60 after Reset.
				Value = MaxRows;
				return true;
			}

			// uppercaseidentifiers
			if (KeyComparer.Compare(Property, "uppercaseidentifiers") == 0) {
				Value = Anonymous;
				return true;
			}

			// usedefaultdc
			if (KeyComparer.Compare(Property, "usedefaultdc") == 0) {
				Value = Signing;
				return true;
			}

			// user
			if (KeyComparer.Compare(Property, "user") == 0) {
				Value = ServerCertificate;
				return true;
			}

			// userdefinedviews
			if (KeyComparer.Compare(Property, "userdefinedviews") == 0) {
				Value = CustomHeader;
				return true;
			}

			// usessl
			if (KeyComparer.Compare(Property, "usessl") == 0) {
				Value = this.Strict;
				return true;
			}

			// verbosity
			if (KeyComparer.Compare(Property, "verbosity") == 0) {
				// DataSource comes back as the string "1".
				Value = DataSource;
				return true;
			}

			// views
			if (KeyComparer.Compare(Property, "views") == 0) {
				Value = Catalog;
				return true;
			}

			// Unknown keys fall through with Value still null from the first assignment.
			return false;
		}

		/// <summary>
		/// Writes one property selected by a lower-case compact key, converting Value with
		/// System.Convert to the property's type. A conversion failure throws out of this method
		/// before the assignment, so the property keeps its old value and no false is returned.
		/// false means only that the key matched no option.
		/// </summary>
		public override bool SetOption(string Property, Object Value) {
			// authmechanism
			if (KeyComparer.Compare(Property, "authmechanism") == 0) {
				// Convert.ToString turns a null Value into an empty string and anything else into
				// its ToString text. Passing 5 therefore stores "5".
				this.ServerName = Convert.ToString(Value);
				return true;
			}

			// autocache
			if (KeyComparer.Compare(Property, "autocache") == 0) {
				// Convert.ToBoolean accepts the strings "True" and "False" in any letter case and
				// numbers (non-zero becomes true), and maps null to false. A string such as "yes"
				// throws FormatException, and UseSsl stays unchanged.
				UseSsl = Convert.ToBoolean(Value);
				return true;
			}

			// basedn
			if (KeyComparer.Compare(Property, "basedn") == 0) {
				Database = Convert.ToString(Value);
				return true;
			}

			// batchsize
			if (KeyComparer.Compare(Property, "batchsize") == 0) {
				// Convert.ToInt32 parses strings with the current culture, rounds doubles to the
				// nearest even whole number (2.5 becomes 2, 3.5 becomes 4) and maps null to 0.
				// Out-of-range values throw OverflowException and unparsable text throws
				// FormatException.
				Port = Convert.ToInt32(Value);
				return true;
			}

			// browsableschemas
			if (KeyComparer.Compare(Property, "browsableschemas") == 0) {
				UserName = Convert.ToString(Value);
				return true;
			}

			// cacheconnection
			if (KeyComparer.Compare(Property, "cacheconnection") == 0) {
				Password = Convert.ToString(Value);
				return true;
			}

			// cachedriver
			if (KeyComparer.Compare(Property, "cachedriver") == 0) {
				Domain = Convert.ToString(Value);
				return true;
			}

			// cachelocation
			if (KeyComparer.Compare(Property, "cachelocation") == 0) {
				BaseDn = Convert.ToString(Value);
				return true;
			}

			// cachemetadata
			if (KeyComparer.Compare(Property, "cachemetadata") == 0) {
				this.UseWindowsAuth = Convert.ToBoolean(Value);
				return true;
			}

			// cacheprovider
			if (KeyComparer.Compare(Property, "cacheprovider") == 0) {
				Schema = Convert.ToString(Value);
				return true;
			}

			// cachetolerance
			if (KeyComparer.Compare(Property, "cachetolerance") == 0) {
				// SetOption("cachetolerance", "30") stores 30 in Timeout;
				// TryGetOption("cachetolerance") then returns boxed 30 until Reset or
				// IsOptionSet("Cache Tolerance") restores 600.
				Timeout = Convert.ToInt32(Value);
				return true;
			}

			// connectonopen
			if (KeyComparer.Compare(Property, "connectonopen") == 0) {
				Pooling = Convert.ToBoolean(Value);
				return true;
			}

			// defaultdomain
			if (KeyComparer.Compare(Property, "defaultdomain") == 0) {
				Locale = Convert.ToString(Value);
				return true;
			}

			// enableforeignkeydetection
			if (KeyComparer.Compare(Property, "enableforeignkeydetection") == 0) {
				Verbose = Convert.ToBoolean(Value);
				return true;
			}

			// firewallautodetect
			if (KeyComparer.Compare(Property, "firewallautodetect") == 0) {
				Logging = Convert.ToBoolean(Value);
				return true;
			}

			// firewallpassword
			if (KeyComparer.Compare(Property, "firewallpassword") == 0) {
				this.LogFile = Convert.ToString(Value);
				return true;
			}

			// firewallport
			if (KeyComparer.Compare(Property, "firewallport") == 0) {
				MaxPoolSize = Convert.ToInt32(Value);
				return true;
			}

			// firewallserver
			if (KeyComparer.Compare(Property, "firewallserver") == 0) {
				this.ProxyServer = Convert.ToString(Value);
				return true;
			}

			// firewalltype
			if (KeyComparer.Compare(Property, "firewalltype") == 0) {
				// Any text is accepted for Firewall Type; nothing here compares it against "NONE"
				// or any other word.
				ProxyUser = Convert.ToString(Value);
				return true;
			}

			// firewalluser
			if (KeyComparer.Compare(Property, "firewalluser") == 0) {
				ProxyPassword = Convert.ToString(Value);
				return true;
			}

			// followreferrals
			if (KeyComparer.Compare(Property, "followreferrals") == 0) {
				UseProxy = Convert.ToBoolean(Value);
				return true;
			}

			// friendlyguid
			if (KeyComparer.Compare(Property, "friendlyguid") == 0) {
				ReadOnly = Convert.ToBoolean(Value);
				return true;
			}

			// friendlysid
			if (KeyComparer.Compare(Property, "friendlysid") == 0) {
				CacheEnabled = Convert.ToBoolean(Value);
				return true;
			}

			// includedualtable
			if (KeyComparer.Compare(Property, "includedualtable") == 0) {
				this.EnableCacheWrites = Convert.ToBoolean(Value);
				return true;
			}

			// integratedsecurity
			if (KeyComparer.Compare(Property, "integratedsecurity") == 0) {
				IncludeDeleted = Convert.ToBoolean(Value);
				return true;
			}

			// ldapversion
			if (KeyComparer.Compare(Property, "ldapversion") == 0) {
				this.Filter = Convert.ToString(Value);
				return true;
			}

			// limitkeysize
			if (KeyComparer.Compare(Property, "limitkeysize") == 0) {
				// PageSize takes any Int32, including zero or negatives; no range is enforced
				// here.
				this.PageSize = Convert.ToInt32(Value);
				return true;
			}

			// location
			if (KeyComparer.Compare(Property, "location") == 0) {
				SearchScope = Convert.ToString(Value);
				return true;
			}

			// logfile
			if (KeyComparer.Compare(Property, "logfile") == 0) {
				Referral = Convert.ToString(Value);
				return true;
			}

			// logmodules
			if (KeyComparer.Compare(Property, "logmodules") == 0) {
				Language = Convert.ToString(Value);
				return true;
			}

			// mapbiginttovarchar
			if (KeyComparer.Compare(Property, "mapbiginttovarchar") == 0) {
				this.Paging = Convert.ToBoolean(Value);
				return true;
			}

			// maptoint
			if (KeyComparer.Compare(Property, "maptoint") == 0) {
				Sorting = Convert.ToBoolean(Value);
				return true;
			}

			// maptolongvarchar
			if (KeyComparer.Compare(Property, "maptolongvarchar") == 0) {
				// SortTimeout accepts negative values, so passing "-1" restores the Reset default.
				SortTimeout = Convert.ToInt32(Value);
				return true;
			}

			// maptowvarchar
			if (KeyComparer.Compare(Property, "maptowvarchar") == 0) {
				this.Trace = Convert.ToBoolean(Value);
				return true;
			}

			// maximumcolumnsize
			if (KeyComparer.Compare(Property, "maximumcolumnsize") == 0) {
				RetryCount = Convert.ToInt32(Value);
				return true;
			}

			// maxlogfilecount
			if (KeyComparer.Compare(Property, "maxlogfilecount") == 0) {
				RetryDelay = Convert.ToInt32(Value);
				return true;
			}

			// maxlogfilesize
			if (KeyComparer.Compare(Property, "maxlogfilesize") == 0) {
				// Culture is stored as text, so a Value of "50MB" is kept exactly as given and
				// never parsed.
				Culture = Convert.ToString(Value);
				return true;
			}

			// maxrows
			if (KeyComparer.Compare(Property, "maxrows") == 0) {
				ConnectTimeout = Convert.ToInt32(Value);
				return true;
			}

			// offline
			if (KeyComparer.Compare(Property, "offline") == 0) {
				Compression = Convert.ToBoolean(Value);
				return true;
			}

			// other
			if (KeyComparer.Compare(Property, "other") == 0) {
				CertificatePath = Convert.ToString(Value);
				return true;
			}

			// password
			if (KeyComparer.Compare(Property, "password") == 0) {
				CertificatePassword = Convert.ToString(Value);
				return true;
			}

			// port
			if (KeyComparer.Compare(Property, "port") == 0) {
				// Port feeds a string property: SetOption("port", 636) stores "636", and
				// TryGetOption("port") later returns the string, not the int.
				AuthScheme = Convert.ToString(Value);
				return true;
			}

			// pseudocolumns
			if (KeyComparer.Compare(Property, "pseudocolumns") == 0) {
				Realm = Convert.ToString(Value);
				return true;
			}

			// readonly
			if (KeyComparer.Compare(Property, "readonly") == 0) {
				Secure = Convert.ToBoolean(Value);
				return true;
			}

			// rtk
			if (KeyComparer.Compare(Property, "rtk") == 0) {
				this.Proxy = Convert.ToString(Value);
				return true;
			}

			// schema
			if (KeyComparer.Compare(Property, "schema") == 0) {
				ClientId = Convert.ToString(Value);
				return true;
			}

			// scope
			if (KeyComparer.Compare(Property, "scope") == 0) {
				ClientSecret = Convert.ToString(Value);
				return true;
			}

			// server
			if (KeyComparer.Compare(Property, "server") == 0) {
				this.TokenUrl = Convert.ToString(Value);
				return true;
			}

			// sslservercert
			if (KeyComparer.Compare(Property, "sslservercert") == 0) {
				Scope = Convert.ToString(Value);
				return true;
			}

			// tables
			if (KeyComparer.Compare(Property, "tables") == 0) {
				Tenant = Convert.ToString(Value);
				return true;
			}

			// timeout
			if (KeyComparer.Compare(Property, "timeout") == 0) {
				// "timeout" writes MaxRows through Convert.ToInt32, so "90" becomes 90.
				MaxRows = Convert.ToInt32(Value);
				return true;
			}

			// uppercaseidentifiers
			if (KeyComparer.Compare(Property, "uppercaseidentifiers") == 0) {
				Anonymous = Convert.ToBoolean(Value);
				return true;
			}

			// usedefaultdc
			if (KeyComparer.Compare(Property, "usedefaultdc") == 0) {
				Signing = Convert.ToBoolean(Value);
				return true;
			}

			// user
			if (KeyComparer.Compare(Property, "user") == 0) {
				ServerCertificate = Convert.ToString(Value);
				return true;
			}

			// userdefinedviews
			if (KeyComparer.Compare(Property, "userdefinedviews") == 0) {
				CustomHeader = Convert.ToString(Value);
				return true;
			}

			// usessl
			if (KeyComparer.Compare(Property, "usessl") == 0) {
				this.Strict = Convert.ToBoolean(Value);
				return true;
			}

			// verbosity
			if (KeyComparer.Compare(Property, "verbosity") == 0) {
				// Verbosity stays text: SetOption("verbosity", 3) stores "3" in DataSource.
				DataSource = Convert.ToString(Value);
				return true;
			}

			// views
			if (KeyComparer.Compare(Property, "views") == 0) {
				Catalog = Convert.ToString(Value);
				return true;
			}

			// Only an unmatched key reaches here, and no property changed.
			return false;
		}

		/// <summary>
		/// Converts either spelling of an option name into its spaced display form, the form
		/// GetOptionNames lists and IsOptionSet compares against. It changes no state. Unknown
		/// names yield the empty string, so callers can test the result before passing it on.
		/// </summary>
		public override string GetOption(string Property) {
			// AuthMechanism and Auth Mechanism
			if (KeyComparer.Compare(Property, "AuthMechanism") == 0 || KeyComparer.Compare(Property, "Auth Mechanism") == 0) {
				// Example: GetOption("AuthMechanism") and GetOption("Auth Mechanism") both return
				// "Auth Mechanism".
				return "Auth Mechanism";
			}

			// AutoCache and Auto Cache
			if (KeyComparer.Compare(Property, "AutoCache") == 0 || KeyComparer.Compare(Property, "Auto Cache") == 0) {
				return "Auto Cache";
			}

			// BaseDN and Base DN
			if (KeyComparer.Compare(Property, "BaseDN") == 0 || KeyComparer.Compare(Property, "Base DN") == 0) {
				return "Base DN";
			}

			// BatchSize and Batch Size
			if (KeyComparer.Compare(Property, "BatchSize") == 0 || KeyComparer.Compare(Property, "Batch Size") == 0) {
				return "Batch Size";
			}

			// BrowsableSchemas and Browsable Schemas
			if (KeyComparer.Compare(Property, "BrowsableSchemas") == 0 || KeyComparer.Compare(Property, "Browsable Schemas") == 0) {
				return "Browsable Schemas";
			}

			// CacheConnection and Cache Connection
			if (KeyComparer.Compare(Property, "CacheConnection") == 0 || KeyComparer.Compare(Property, "Cache Connection") == 0) {
				return "Cache Connection";
			}

			// CacheDriver and Cache Driver
			if (KeyComparer.Compare(Property, "CacheDriver") == 0 || KeyComparer.Compare(Property, "Cache Driver") == 0) {
				return "Cache Driver";
			}

			// CacheLocation and Cache Location
			if (KeyComparer.Compare(Property, "CacheLocation") == 0 || KeyComparer.Compare(Property, "Cache Location") == 0) {
				return "Cache Location";
			}

			// CacheMetadata and Cache Metadata
			if (KeyComparer.Compare(Property, "CacheMetadata") == 0 || KeyComparer.Compare(Property, "Cache Metadata") == 0) {
				return "Cache Metadata";
			}

			// CacheProvider and Cache Provider
			if (KeyComparer.Compare(Property, "CacheProvider") == 0 || KeyComparer.Compare(Property, "Cache Provider") == 0) {
				return "Cache Provider";
			}

			// CacheTolerance and Cache Tolerance
			if (KeyComparer.Compare(Property, "CacheTolerance") == 0 || KeyComparer.Compare(Property, "Cache Tolerance") == 0) {
				return "Cache Tolerance";
			}

			// ConnectOnOpen and Connect On Open
			if (KeyComparer.Compare(Property, "ConnectOnOpen") == 0 || KeyComparer.Compare(Property, "Connect On Open") == 0) {
				return "Connect On Open";
			}

			// DefaultDomain and Default Domain
			if (KeyComparer.Compare(Property, "DefaultDomain") == 0 || KeyComparer.Compare(Property, "Default Domain") == 0) {
				return "Default Domain";
			}

			// EnableForeignKeyDetection and Enable Foreign Key Detection
			if (KeyComparer.Compare(Property, "EnableForeignKeyDetection") == 0 || KeyComparer.Compare(Property, "Enable Foreign Key Detection") == 0) {
				return "Enable Foreign Key Detection";
			}

			// FirewallAutoDetect and Firewall Auto Detect
			if (KeyComparer.Compare(Property, "FirewallAutoDetect") == 0 || KeyComparer.Compare(Property, "Firewall Auto Detect") == 0) {
				return "Firewall Auto Detect";
			}

			// FirewallPassword and Firewall Password
			if (KeyComparer.Compare(Property, "FirewallPassword") == 0 || KeyComparer.Compare(Property, "Firewall Password") == 0) {
				return "Firewall Password";
			}

			// FirewallPort and Firewall Port
			if (KeyComparer.Compare(Property, "FirewallPort") == 0 || KeyComparer.Compare(Property, "Firewall Port") == 0) {
				return "Firewall Port";
			}

			// FirewallServer and Firewall Server
			if (KeyComparer.Compare(Property, "FirewallServer") == 0 || KeyComparer.Compare(Property, "Firewall Server") == 0) {
				return "Firewall Server";
			}

			// FirewallType and Firewall Type
			if (KeyComparer.Compare(Property, "FirewallType") == 0 || KeyComparer.Compare(Property, "Firewall Type") == 0) {
				return "Firewall Type";
			}

			// FirewallUser and Firewall User
			if (KeyComparer.Compare(Property, "FirewallUser") == 0 || KeyComparer.Compare(Property, "Firewall User") == 0) {
				return "Firewall User";
			}

			// FollowReferrals and Follow Referrals
			if (KeyComparer.Compare(Property, "FollowReferrals") == 0 || KeyComparer.Compare(Property, "Follow Referrals") == 0) {
				return "Follow Referrals";
			}

			// FriendlyGUID and Friendly GUID
			if (KeyComparer.Compare(Property, "FriendlyGUID") == 0 || KeyComparer.Compare(Property, "Friendly GUID") == 0) {
				return "Friendly GUID";
			}

			// FriendlySID and Friendly SID
			if (KeyComparer.Compare(Property, "FriendlySID") == 0 || KeyComparer.Compare(Property, "Friendly SID") == 0) {
				// "FriendlySID" maps to "Friendly SID"; IsOptionSet accepts that result and
				// restores CacheEnabled.
				return "Friendly SID";
			}

			// IncludeDualTable and Include Dual Table
			if (KeyComparer.Compare(Property, "IncludeDualTable") == 0 || KeyComparer.Compare(Property, "Include Dual Table") == 0) {
				return "Include Dual Table";
			}

			// IntegratedSecurity and Integrated Security
			if (KeyComparer.Compare(Property, "IntegratedSecurity") == 0 || KeyComparer.Compare(Property, "Integrated Security") == 0) {
				return "Integrated Security";
			}

			// LDAPVersion and LDAP Version
			if (KeyComparer.Compare(Property, "LDAPVersion") == 0 || KeyComparer.Compare(Property, "LDAP Version") == 0) {
				return "LDAP Version";
			}

			// LimitKeySize and Limit Key Size
			if (KeyComparer.Compare(Property, "LimitKeySize") == 0 || KeyComparer.Compare(Property, "Limit Key Size") == 0) {
				return "Limit Key Size";
			}

			// Location and Location
			if (KeyComparer.Compare(Property, "Location") == 0 || KeyComparer.Compare(Property, "Location") == 0) {
				return "Location";
			}

			// Logfile and Logfile
			if (KeyComparer.Compare(Property, "Logfile") == 0 || KeyComparer.Compare(Property, "Logfile") == 0) {
				return "Logfile";
			}

			// LogModules and Log Modules
			if (KeyComparer.Compare(Property, "LogModules") == 0 || KeyComparer.Compare(Property, "Log Modules") == 0) {
				return "Log Modules";
			}

			// MapBigintToVarchar and Map Bigint To Varchar
			if (KeyComparer.Compare(Property, "MapBigintToVarchar") == 0 || KeyComparer.Compare(Property, "Map Bigint To Varchar") == 0) {
				return "Map Bigint To Varchar";
			}

			// MapToInt and Map To Int
			if (KeyComparer.Compare(Property, "MapToInt") == 0 || KeyComparer.Compare(Property, "Map To Int") == 0) {
				return "Map To Int";
			}

			// MapToLongVarchar and Map To Long Varchar
			if (KeyComparer.Compare(Property, "MapToLongVarchar") == 0 || KeyComparer.Compare(Property, "Map To Long Varchar") == 0) {
				return "Map To Long Varchar";
			}

			// MapToWVarchar and Map To WVarchar
			if (KeyComparer.Compare(Property, "MapToWVarchar") == 0 || KeyComparer.Compare(Property, "Map To WVarchar") == 0) {
				return "Map To WVarchar";
			}

			// MaximumColumnSize and Maximum Column Size
			if (KeyComparer.Compare(Property, "MaximumColumnSize") == 0 || KeyComparer.Compare(Property, "Maximum Column Size") == 0) {
				return "Maximum Column Size";
			}

			// MaxLogFileCount and Max Log File Count
			if (KeyComparer.Compare(Property, "MaxLogFileCount") == 0 || KeyComparer.Compare(Property, "Max Log File Count") == 0) {
				return "Max Log File Count";
			}

			// MaxLogFileSize and Max Log File Size
			if (KeyComparer.Compare(Property, "MaxLogFileSize") == 0 || KeyComparer.Compare(Property, "Max Log File Size") == 0) {
				return "Max Log File Size";
			}

			// MaxRows and Max Rows
			if (KeyComparer.Compare(Property, "MaxRows") == 0 || KeyComparer.Compare(Property, "Max Rows") == 0) {
				return "Max Rows";
			}

			// Offline and Offline
			if (KeyComparer.Compare(Property, "Offline") == 0 || KeyComparer.Compare(Property, "Offline") == 0) {
				return "Offline";
			}

			// Other and Other
			if (KeyComparer.Compare(Property, "Other") == 0 || KeyComparer.Compare(Property, "Other") == 0) {
				return "Other";
			}

			// Password and Password
			if (KeyComparer.Compare(Property, "Password") == 0 || KeyComparer.Compare(Property, "Password") == 0) {
				return "Password";
			}

			// Port and Port
			if (KeyComparer.Compare(Property, "Port") == 0 || KeyComparer.Compare(Property, "Port") == 0) {
				return "Port";
			}

			// PseudoColumns and Pseudo Columns
			if (KeyComparer.Compare(Property, "PseudoColumns") == 0 || KeyComparer.Compare(Property, "Pseudo Columns") == 0) {
				return "Pseudo Columns";
			}

			// Readonly and Readonly
			if (KeyComparer.Compare(Property, "Readonly") == 0 || KeyComparer.Compare(Property, "Readonly") == 0) {
				return "Readonly";
			}

			// RTK and RTK
			if (KeyComparer.Compare(Property, "RTK") == 0 || KeyComparer.Compare(Property, "RTK") == 0) {
				return "RTK";
			}

			// Schema and Schema
			if (KeyComparer.Compare(Property, "Schema") == 0 || KeyComparer.Compare(Property, "Schema") == 0) {
				return "Schema";
			}

			// Scope and Scope
			if (KeyComparer.Compare(Property, "Scope") == 0 || KeyComparer.Compare(Property, "Scope") == 0) {
				return "Scope";
			}

			// Server and Server
			if (KeyComparer.Compare(Property, "Server") == 0 || KeyComparer.Compare(Property, "Server") == 0) {
				return "Server";
			}

			// SSLServerCert and SSL Server Cert
			if (KeyComparer.Compare(Property, "SSLServerCert") == 0 || KeyComparer.Compare(Property, "SSL Server Cert") == 0) {
				// The display form keeps the spaces, so "SSLServerCert" becomes "SSL Server Cert".
				return "SSL Server Cert";
			}

			// Tables and Tables
			if (KeyComparer.Compare(Property, "Tables") == 0 || KeyComparer.Compare(Property, "Tables") == 0) {
				return "Tables";
			}

			// Timeout and Timeout
			if (KeyComparer.Compare(Property, "Timeout") == 0 || KeyComparer.Compare(Property, "Timeout") == 0) {
				return "Timeout";
			}

			// UpperCaseIdentifiers and Upper Case Identifiers
			if (KeyComparer.Compare(Property, "UpperCaseIdentifiers") == 0 || KeyComparer.Compare(Property, "Upper Case Identifiers") == 0) {
				return "Upper Case Identifiers";
			}

			// UseDefaultDC and Use Default DC
			if (KeyComparer.Compare(Property, "UseDefaultDC") == 0 || KeyComparer.Compare(Property, "Use Default DC") == 0) {
				return "Use Default DC";
			}

			// User and User
			if (KeyComparer.Compare(Property, "User") == 0 || KeyComparer.Compare(Property, "User") == 0) {
				return "User";
			}

			// UserDefinedViews and User Defined Views
			if (KeyComparer.Compare(Property, "UserDefinedViews") == 0 || KeyComparer.Compare(Property, "User Defined Views") == 0) {
				return "User Defined Views";
			}

			// UseSSL and Use SSL
			if (KeyComparer.Compare(Property, "UseSSL") == 0 || KeyComparer.Compare(Property, "Use SSL") == 0) {
				return "Use SSL";
			}

			// Verbosity and Verbosity
			if (KeyComparer.Compare(Property, "Verbosity") == 0 || KeyComparer.Compare(Property, "Verbosity") == 0) {
				return "Verbosity";
			}

			// Views and Views
			if (KeyComparer.Compare(Property, "Views") == 0 || KeyComparer.Compare(Property, "Views") == 0) {
				return "Views";
			}

			// Returned for any name matching none of the 58 options.
			return "";
		}

		/// <summary>
		/// Copies every property into connectionValues as text under its compact option name,
		/// skipping names the collection already holds. Values already present take precedence over
		/// these properties. Each property is turned into a string with ToString: bool gives "True"
		/// or "False", int gives its decimal digits. A null string property would throw
		/// NullReferenceException partway through and leave the entries written so far in place.
		/// Reset gives every string a non-null value.
		/// </summary>
		public override void ApplySchema(ColumnEncodings connectionValues) {
			// The ContainsKey test guards each call to u, so u is called only for names the
			// collection does not yet report holding. The same pattern repeats for all 58 names in
			// list order.
			if (!connectionValues.ContainsKey(StringUtil.Gn("AuthMechanism"))) {
				// After Reset this passes "SIMPLE", the ServerName default.
				connectionValues.u(StringUtil.GQ("AuthMechanism"), this.ServerName.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("AutoCache"))) {
				// UseSsl is a bool, so bool.ToString supplies "False" after Reset.
				connectionValues.u(StringUtil.GQ("AutoCache"), UseSsl.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("BaseDN"))) {
				connectionValues.u(StringUtil.GQ("BaseDN"), Database.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("BatchSize"))) {
				// Port is an int, so this writes "0" after Reset.
				connectionValues.u(StringUtil.GQ("BatchSize"), Port.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("BrowsableSchemas"))) {
				connectionValues.u(StringUtil.GQ("BrowsableSchemas"), UserName.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("CacheConnection"))) {
				connectionValues.u(StringUtil.GQ("CacheConnection"), Password.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("CacheDriver"))) {
				connectionValues.u(StringUtil.GQ("CacheDriver"), Domain.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("CacheLocation"))) {
				// BaseDn goes out as the literal %APPDATA% path text; nothing in this method
				// expands it.
				connectionValues.u(StringUtil.GQ("CacheLocation"), BaseDn.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("CacheMetadata"))) {
				connectionValues.u(StringUtil.GQ("CacheMetadata"), this.UseWindowsAuth.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("CacheProvider"))) {
				connectionValues.u(StringUtil.GQ("CacheProvider"), Schema.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("CacheTolerance"))) {
				// Timeout becomes "600" after Reset, or "30" after SetOption("cachetolerance",
				// 30).
				connectionValues.u(StringUtil.GQ("CacheTolerance"), Timeout.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("ConnectOnOpen"))) {
				connectionValues.u(StringUtil.GQ("ConnectOnOpen"), Pooling.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("DefaultDomain"))) {
				connectionValues.u(StringUtil.GQ("DefaultDomain"), Locale.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("EnableForeignKeyDetection"))) {
				connectionValues.u(StringUtil.GQ("EnableForeignKeyDetection"), Verbose.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FirewallAutoDetect"))) {
				connectionValues.u(StringUtil.GQ("FirewallAutoDetect"), Logging.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FirewallPassword"))) {
				connectionValues.u(StringUtil.GQ("FirewallPassword"), this.LogFile.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FirewallPort"))) {
				connectionValues.u(StringUtil.GQ("FirewallPort"), MaxPoolSize.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FirewallServer"))) {
				connectionValues.u(StringUtil.GQ("FirewallServer"), this.ProxyServer.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FirewallType"))) {
				connectionValues.u(StringUtil.GQ("FirewallType"), ProxyUser.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FirewallUser"))) {
				connectionValues.u(StringUtil.GQ("FirewallUser"), ProxyPassword.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FollowReferrals"))) {
				connectionValues.u(StringUtil.GQ("FollowReferrals"), UseProxy.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FriendlyGUID"))) {
				connectionValues.u(StringUtil.GQ("FriendlyGUID"), ReadOnly.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("FriendlySID"))) {
				connectionValues.u(StringUtil.GQ("FriendlySID"), CacheEnabled.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("IncludeDualTable"))) {
				connectionValues.u(StringUtil.GQ("IncludeDualTable"), this.EnableCacheWrites.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("IntegratedSecurity"))) {
				connectionValues.u(StringUtil.GQ("IntegratedSecurity"), IncludeDeleted.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("LDAPVersion"))) {
				connectionValues.u(StringUtil.GQ("LDAPVersion"), this.Filter.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("LimitKeySize"))) {
				connectionValues.u(StringUtil.GQ("LimitKeySize"), this.PageSize.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Location"))) {
				connectionValues.u(StringUtil.GQ("Location"), SearchScope.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Logfile"))) {
				connectionValues.u(StringUtil.GQ("Logfile"), Referral.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("LogModules"))) {
				connectionValues.u(StringUtil.GQ("LogModules"), Language.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MapBigintToVarchar"))) {
				connectionValues.u(StringUtil.GQ("MapBigintToVarchar"), this.Paging.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MapToInt"))) {
				connectionValues.u(StringUtil.GQ("MapToInt"), Sorting.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MapToLongVarchar"))) {
				// SortTimeout writes as "-1" after Reset.
				connectionValues.u(StringUtil.GQ("MapToLongVarchar"), SortTimeout.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MapToWVarchar"))) {
				// Trace writes "True" after Reset, the only boolean key that starts true.
				connectionValues.u(StringUtil.GQ("MapToWVarchar"), this.Trace.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MaximumColumnSize"))) {
				connectionValues.u(StringUtil.GQ("MaximumColumnSize"), RetryCount.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MaxLogFileCount"))) {
				connectionValues.u(StringUtil.GQ("MaxLogFileCount"), RetryDelay.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MaxLogFileSize"))) {
				// Culture is already a string, so "100MB" passes through unchanged.
				connectionValues.u(StringUtil.GQ("MaxLogFileSize"), Culture.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("MaxRows"))) {
				connectionValues.u(StringUtil.GQ("MaxRows"), ConnectTimeout.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Offline"))) {
				connectionValues.u(StringUtil.GQ("Offline"), Compression.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Other"))) {
				connectionValues.u(StringUtil.GQ("Other"), CertificatePath.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Password"))) {
				connectionValues.u(StringUtil.GQ("Password"), CertificatePassword.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Port"))) {
				// AuthScheme is a string, so "389" is written as held, with no number formatting.
				connectionValues.u(StringUtil.GQ("Port"), AuthScheme.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("PseudoColumns"))) {
				connectionValues.u(StringUtil.GQ("PseudoColumns"), Realm.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Readonly"))) {
				connectionValues.u(StringUtil.GQ("Readonly"), Secure.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("RTK"))) {
				connectionValues.u(StringUtil.GQ("RTK"), this.Proxy.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Schema"))) {
				connectionValues.u(StringUtil.GQ("Schema"), ClientId.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Scope"))) {
				connectionValues.u(StringUtil.GQ("Scope"), ClientSecret.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Server"))) {
				connectionValues.u(StringUtil.GQ("Server"), this.TokenUrl.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("SSLServerCert"))) {
				connectionValues.u(StringUtil.GQ("SSLServerCert"), Scope.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Tables"))) {
				connectionValues.u(StringUtil.GQ("Tables"), Tenant.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Timeout"))) {
				// The Timeout key carries MaxRows, "60" after Reset.
				connectionValues.u(StringUtil.GQ("Timeout"), MaxRows.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("UpperCaseIdentifiers"))) {
				connectionValues.u(StringUtil.GQ("UpperCaseIdentifiers"), Anonymous.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("UseDefaultDC"))) {
				connectionValues.u(StringUtil.GQ("UseDefaultDC"), Signing.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("User"))) {
				connectionValues.u(StringUtil.GQ("User"), ServerCertificate.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("UserDefinedViews"))) {
				connectionValues.u(StringUtil.GQ("UserDefinedViews"), CustomHeader.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("UseSSL"))) {
				connectionValues.u(StringUtil.GQ("UseSSL"), this.Strict.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Verbosity"))) {
				connectionValues.u(StringUtil.GQ("Verbosity"), DataSource.ToString());
			}
			if (!connectionValues.ContainsKey(StringUtil.Gn("Views"))) {
				// Last of the 58 names. A new option needs a block here, in addition to its
				// entries in the other methods, or it will never reach connectionValues.
				connectionValues.u(StringUtil.GQ("Views"), Catalog.ToString());
			}
		}
	}
}
