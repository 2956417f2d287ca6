/*
 * Holds the reset and key-listing members of a connection-string builder that keeps each option in
 * its own backing field beside the base keyword/value dictionary. Clear puts both back to their
 * starting state: the base dictionary is emptied and every backing field gets its default value.
 * Keys builds a fixed list of option names once, caches it in _validKeyWords, and hands the same
 * read-only instance to every later caller. The keyword list and the field resets in Clear follow
 * the same option order, so an added option has to be placed in both.
 */
namespace ZenraRa {
	using System.Data.OleDb;
	using System.Data.Odbc;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Collections;
    using System.Collections.ObjectModel;
    using EvdeFen.Raldebex.Salesforce;
    using EvdeFenCore;

	public partial class SalesforceConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {	

		/// <summary>
		/// Resets every option field to its default and calls base.Clear(), so the base dictionary,
		/// the backing fields and the unlisted-key store are all reset.
		/// </summary>
		public override void Clear()  {
			// The base dictionary is emptied first, and the fields are then written directly
			// rather than through their properties, so none of these defaults is added back as an
			// entry in that dictionary.
			base.Clear();
			// Boolean options start false unless listed otherwise below; Proxy Auto Detect and
			// Server Side Aggregation are the two that start true.
			this._AllOrNone = false;
			this._APIVersion = "56.0";
			this._ArchiveMode = false;
			this._AuthScheme = "Auto";
			this._AutoCache = false;
			this._BrowsableSchemas = "";
			this._BulkAPIConcurrencyMode = "Serial";
			this._BulkPageSize = 2000;
			// Some options that look numeric, such as this one, Bulk Query Timeout, Session
			// Timeout and Verbosity, are strings, so their defaults stay in text form; others,
			// such as Bulk Page Size and Timeout, are ints.
			this._BulkPollingInterval = "500";
			this._BulkQueryTimeout = "25";
			this._CacheConnection = "";
			// Path defaults keep the %APPDATA% token as literal text; nothing here expands it.
			this._CacheLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider";
			this._CacheMetadata = false;
			this._CacheProvider = "";
			this._CacheTolerance = 600;
			this._CallbackURL = "http://localhost:33333";
			this._ContinueOnAlterException = false;
			this._CredentialsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\CredentialsFile.txt";
			this._ExposeConceptualEntities = false;
			this._FilterScope = "None";
			this._FirewallPassword = "";
			// Firewall Port resets to 0 while Proxy Port below resets to 80, so the two port
			// defaults differ.
			this._FirewallPort = 0;
			this._FirewallServer = "";
			this._FirewallType = "NONE";
			this._FirewallUser = "";
			this._IncludeMetadataDescription = "NONE";
			this._InitiateOAuth = "OFF";
			this._Location = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\Schema";
			this._Logfile = "";
			this._LoginURL = "";
			this._LogModules = "";
			this._MaximumColumnSize = 16000;
			// Max Log File Count and Max Rows both reset to -1; what the negative value means is
			// decided by code that reads these fields.
			this._MaxLogFileCount = -1;
			this._MaxLogFileSize = "100MB";
			this._MaxRows = -1;
			this._OAuthAccessToken = "";
			this._OAuthAccessTokenURL = "";
			this._OAuthAuthorizationURL = "";
			this._OAuthClientId = "";
			this._OAuthClientSecret = "";
			this._OAuthExpiresIn = "";
			this._OAuthGrantType = "CODE";
			this._OAuthJWTCert = "";
			this._OAuthJWTCertPassword = "";
			this._OAuthJWTCertSubject = "*";
			this._OAuthJWTCertType = "PFXFILE";
			this._OAuthJWTIssuer = "";
			this._OAuthJWTSubject = "";
			this._OAuthRefreshToken = "";
			this._OAuthServerURL = "";
			this._OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\Salesforce Data Provider\\OAuthSettings.txt";
			this._OAuthTokenTimestamp = "";
			this._OAuthVerifier = "";
			this._Offline = false;
			this._Other = "";
			this._Password = "";
			this._ProxyAuthScheme = "BASIC";
			this._ProxyAutoDetect = true;
			this._ProxyExceptions = "";
			this._ProxyPassword = "";
			this._ProxyPort = 80;
			this._ProxyServer = "";
			this._ProxySSLType = "AUTO";
			this._ProxyUser = "";
			this._PseudoColumns = "";
			this._QueryPassthrough = false;
			this._Readonly = false;
			this._ReplaceInvalidUTF8Chars = false;
			this._RTK = "";
			this._SecurityToken = "";
			this._ServerSideAggregation = true;
			this._SessionTimeout = "10";
			this._SkipFormulaFields = false;
			this._SortColumns = false;
			this._SSLServerCert = "";
			this._SSOExchangeUrl = "";
			this._SSOLoginURL = "";
			this._SSOProperties = "";
			this._Tables = "";
			this._Timeout = 60;
			this._UseBulkAPI = false;
			this._UseDisplayNames = false;
			this._User = "";
			this._UserDefinedViews = "";
			this._UseSandbox = false;
			this._UseToolingAPI = false;
			this._Verbosity = "1";
			this._Views = "";
			this._WaitForBulkResults = false;
			// The unlisted-key store is dropped by nulling the reference instead of emptying it,
			// so code that uses it after Clear gets null.
			_undocumentedProperties = null;
		}

		/// <summary>
		/// Returns the fixed option-name list instead of the keys actually stored in the base
		/// dictionary, so names held only in that dictionary or in the unlisted-key store do not
		/// appear here.
		/// </summary>
		public override System.Collections.ICollection Keys { 
			get {
                // The list is built only on the first call; Clear never resets _validKeyWords, so
                // the cached list survives a Clear.
                if (_validKeyWords == null) {
                    List<string> keywords = new List<string>();
					keywords.Add("All Or None");
					keywords.Add("API Version");
					keywords.Add("Archive Mode");
					keywords.Add("Auth Scheme");
					keywords.Add("Auto Cache");
					keywords.Add("Browsable Schemas");
					keywords.Add("Bulk API Concurrency Mode");
					keywords.Add("Bulk Page Size");
					keywords.Add("Bulk Polling Interval");
					keywords.Add("Bulk Query Timeout");
					keywords.Add("Cache Connection");
					keywords.Add("Cache Location");
					keywords.Add("Cache Metadata");
					keywords.Add("Cache Provider");
					keywords.Add("Cache Tolerance");
					keywords.Add("Callback URL");
					keywords.Add("Continue On Alter Exception");
					keywords.Add("Credentials Location");
					keywords.Add("Expose Conceptual Entities");
					keywords.Add("Filter Scope");
					keywords.Add("Firewall Password");
					keywords.Add("Firewall Port");
					keywords.Add("Firewall Server");
					keywords.Add("Firewall Type");
					keywords.Add("Firewall User");
					keywords.Add("Include Metadata Description");
					keywords.Add("Initiate OAuth");
					keywords.Add("Location");
					keywords.Add("Logfile");
					keywords.Add("Login URL");
					keywords.Add("Log Modules");
					keywords.Add("Maximum Column Size");
					keywords.Add("Max Log File Count");
					keywords.Add("Max Log File Size");
					keywords.Add("Max Rows");
					keywords.Add("OAuth Access Token");
					keywords.Add("OAuth Access Token URL");
					keywords.Add("OAuth Authorization URL");
					keywords.Add("OAuth Client Id");
					keywords.Add("OAuth Client Secret");
					keywords.Add("OAuth Expires In");
					keywords.Add("OAuth Grant Type");
					keywords.Add("OAuth JWT Cert");
					keywords.Add("OAuth JWT Cert Password");
					keywords.Add("OAuth JWT Cert Subject");
					keywords.Add("OAuth JWT Cert Type");
					keywords.Add("OAuth JWT Issuer");
					keywords.Add("OAuth JWT Subject");
					keywords.Add("OAuth Refresh Token");
					keywords.Add("OAuth Server URL");
					keywords.Add("OAuth Settings Location");
					keywords.Add("OAuth Token Timestamp");
					keywords.Add("OAuth Verifier");
					keywords.Add("Offline");
					keywords.Add("Other");
					keywords.Add("Password");
					keywords.Add("Proxy Auth Scheme");
					keywords.Add("Proxy Auto Detect");
					keywords.Add("Proxy Exceptions");
					keywords.Add("Proxy Password");
					keywords.Add("Proxy Port");
					keywords.Add("Proxy Server");
					keywords.Add("Proxy SSL Type");
					keywords.Add("Proxy User");
					keywords.Add("Pseudo Columns");
					keywords.Add("Query Passthrough");
					keywords.Add("Readonly");
					keywords.Add("Replace Invalid UTF8 Chars");
					keywords.Add("RTK");
					keywords.Add("Security Token");
					keywords.Add("Server Side Aggregation");
					keywords.Add("Session Timeout");
					keywords.Add("Skip Formula Fields");
					keywords.Add("Sort Columns");
					keywords.Add("SSL Server Cert");
					keywords.Add("SSO Exchange Url");
					keywords.Add("SSO Login URL");
					keywords.Add("SSO Properties");
					keywords.Add("Tables");
					keywords.Add("Timeout");
					keywords.Add("Use Bulk API");
					keywords.Add("Use Display Names");
					keywords.Add("User");
					keywords.Add("User Defined Views");
					keywords.Add("Use Sandbox");
					keywords.Add("Use Tooling API");
					keywords.Add("Verbosity");
					keywords.Add("Views");
					keywords.Add("Wait For Bulk Results");
					// Wrapping a copied array in ReadOnlyCollection keeps callers from adding or
					// removing names in the shared cached list.
					_validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
                }
                // Every call after the first returns this same instance, so callers share one
                // object rather than getting a fresh copy.
                return _validKeyWords;
            }
		} 
	}
}
