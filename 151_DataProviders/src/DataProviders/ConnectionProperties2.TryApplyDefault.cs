/*
 * Restores a single named connection setting of ConnectionProperties2 to a fixed default by
 * testing the incoming key against a list of setting names. A match assigns one literal value to
 * one field of this class and makes the method report success. An unmatched key changes no field
 * and reports failure. Each call touches at most one field, so several settings can be reset only
 * by calling it once per key, in any order. No other state is read or validated here, so the reset
 * value is always the literal written in the matching branch.
 */
using System;
using System.IO;

namespace DataProviders
{
	internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase
	{
		/// <summary>
		/// Resets a known connection setting to its default value.
		/// </summary>
		/// <param name="key">The name of the connection setting to reset.</param>
		/// <returns>Returns true if the key was recognised and reset, and returns false otherwise.</returns>
		public override bool TryApplyDefault(string key)
		{
			// The result starts false and is set to true only inside a branch whose comparison
			// matched. A key that matches no name therefore falls through every test and leaves
			// this value false, which is exactly what the caller sees as "not recognised".
			bool retval = false;

			// The chain is tested from top to bottom and stops at the first branch whose
			// OrdinalStrings.Compare call returns zero, so at most one assignment runs per call.
			// Each literal has the type of its field: some numeric-looking defaults are strings
			// ("-1", "8", "1048576"), while others are integers (-1, 80, 255), so a new default
			// must keep its field's type. Several keys write a field whose name differs from the
			// key: "Other" sets m_pOther, "OAuth Level" sets m_oAuthAccessScopeLevel, and "SSL
			// Client Cert" sets m_proxySSLClientCert. To find a setting's default, search for the
			// key text rather than the field name. The path defaults contain %APPDATA% and %DSN%
			// placeholders. They are stored as literal text, since nothing in this method expands
			// them. For example, "Proxy Port" sets m_iProxyPort to 80 and returns true. "Batch
			// Size" sets m_batchSize to 0. A setting with no branch here can never be reset this
			// way and always yields false.
			if (OrdinalStrings.Compare(key, "Allow Prepared Statement") == 0) { m_allowPreparedStatement = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Application Name") == 0) { m_applicationName = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Async Query Timeout") == 0) { m_asyncQueryTimeout = 300; retval = true; }
			else if (OrdinalStrings.Compare(key, "Auth Scheme") == 0) { m_authScheme = "PersonalAccessToken"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Auto Cache") == 0) { m_autoCache = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "AWS Access Key") == 0) { m_awsAccessKey = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "AWS Region") == 0) { m_awsRegion = "NORTHERNVIRGINIA"; retval = true; }
			else if (OrdinalStrings.Compare(key, "AWSS3 Bucket") == 0) { m_awss3Bucket = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "AWS Secret Key") == 0) { m_awsSecretKey = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Access Key") == 0) { m_azureAccessKey = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Blob Container") == 0) { m_azureBlobContainer = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Client Id") == 0) { m_azureClientId = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Client Secret") == 0) { m_azureClientSecret = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Storage Account") == 0) { m_azureStorageAccount = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Tenant") == 0) { m_azureTenant = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Azure Tenant Id") == 0) { m_azureTenantId = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Batch Size") == 0) { m_batchSize = 0; retval = true; }
			else if (OrdinalStrings.Compare(key, "Browsable Schemas") == 0) { m_browsableSchemas = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cache Connection") == 0) { m_cacheConnection = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cache Driver") == 0) { m_cacheDriver = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cache Location") == 0) { m_cacheLocation = "%APPDATA%\\EvdeFen\\Databricks Data Provider"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cache Metadata") == 0) { m_cacheMetadata = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cache Provider") == 0) { m_cacheProvider = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cache Tolerance") == 0) { m_cacheTolerance = 600; retval = true; }
			else if (OrdinalStrings.Compare(key, "Callback URL") == 0) { m_callbackUrl = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Catalog") == 0) { m_catalog = "hive_metastore"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Check SQL Warehouse Availability") == 0) { m_checkSQLWarehouseAvailability = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Cloud Storage Type") == 0) { m_cloudStorageType = "DBFS"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Connect Retry Wait Time") == 0) { m_connectRetryWaitTime = "-1"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Database") == 0) { m_database = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Databricks Account Id") == 0) { m_databricksAccountId = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Default Column Size") == 0) { m_defaultColumnSize = "1048576"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Default Domain") == 0) { m_defaultDomain = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Describe Command") == 0) { m_describeCommand = "DESCRIBE"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Detect View") == 0) { m_detectView = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Enable Foreign Key Detection") == 0) { m_enableForeignKeyDetection = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Firewall Password") == 0) { m_firewallPassword = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Firewall Port") == 0) { m_firewallPort = 0; retval = true; }
			else if (OrdinalStrings.Compare(key, "Firewall Server") == 0) { m_firewallServer = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Firewall Type") == 0) { m_firewallType = "NONE"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Firewall User") == 0) { m_firewallUser = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "HTTP Path") == 0) { m_httpPath = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Include Dual Table") == 0) { m_includeDualTable = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Initiate OAuth") == 0) { m_initiateOAuth = "GETANDREFRESH"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Limit Key Size") == 0) { m_limitKeySize = 255; retval = true; }
			else if (OrdinalStrings.Compare(key, "Location") == 0) { m_location = "%APPDATA%\\EvdeFen\\Databricks Data Provider\\Schema"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Logfile") == 0) { m_logfile = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Log Modules") == 0) { m_logModules = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Map Bigint To Varchar") == 0) { m_mapBigintToVarchar = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Map To Int") == 0) { m_mapToInt = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Map To Long Varchar") == 0) { m_mapToLongVarchar = "-1"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Map To WVarchar") == 0) { m_mapToWVarchar = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Maximum Column Size") == 0) { m_maximumColumnSize = 16000; retval = true; }
			else if (OrdinalStrings.Compare(key, "Max Log File Count") == 0) { m_maxLogFileCount = -1; retval = true; }
			else if (OrdinalStrings.Compare(key, "Max Log File Size") == 0) { m_maxLogFileSize = "100MB"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Max Rows") == 0) { m_maxRows = -1; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Access Token") == 0) { m_oAuthAccessToken = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Client Id") == 0) { m_oAuthClientId = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Client Secret") == 0) { m_oAuthClientSecret = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Expires In") == 0) { m_oAuthExpiresIn = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Level") == 0) { m_oAuthAccessScopeLevel = "WorkspaceLevel"; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Refresh Token") == 0) { m_oAuthRefreshToken = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Settings Location") == 0) { m_oAuthSettingsLocation = "registry://%DSN%"; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Token Timestamp") == 0) { m_oAuthTokenTimestamp = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "OAuth Verifier") == 0) { m_oAuthVerifier = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Offline") == 0) { m_bOffline = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Other") == 0) { m_pOther = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Primary Key Identifiers") == 0) { m_primaryKeyIdentifiers = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Protocol Version") == 0) { m_protocolVersion = "8"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy Auth Scheme") == 0) { m_proxyAuthScheme = "BASIC"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy Auto Detect") == 0) { m_proxyAutoDetect = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy Exceptions") == 0) { m_proxyExceptions = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy Password") == 0) { m_sProxyPassword = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy Port") == 0) { m_iProxyPort = 80; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy Server") == 0) { m_proxyServer = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy SSL Type") == 0) { m_proxyProxySSLType = "AUTO"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Proxy User") == 0) { m_proxyUser = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Pseudo Columns") == 0) { m_pseudoColumns = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Query All Metadata") == 0) { m_queryAllMetadata = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Query Passthrough") == 0) { m_queryPassthrough = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Query Table Details") == 0) { m_queryTableDetails = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Readonly") == 0) { m_bReadonly = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "RTK") == 0) { m_sRTK = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Server") == 0) { m_server = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Server Configurations") == 0) { m_serverConfigurations = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Server Time Zone") == 0) { m_serverTimezone = "UTC"; retval = true; }
			else if (OrdinalStrings.Compare(key, "SSL Client Cert") == 0) { m_proxySSLClientCert = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "SSL Client Cert Password") == 0) { m_proxySSLClientCertPassword = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "SSL Client Cert Subject") == 0) { m_proxySSLClientCertSubject = "*"; retval = true; }
			else if (OrdinalStrings.Compare(key, "SSL Client Cert Type") == 0) { m_proxySSLClientCertType = "USER"; retval = true; }
			else if (OrdinalStrings.Compare(key, "SSL Server Cert") == 0) { m_proxySSLServerCert = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Store Table In Cloud") == 0) { m_storeTableInCloud = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Tables") == 0) { m_tables = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Timeout") == 0) { m_iTimeout = 60; retval = true; }
			else if (OrdinalStrings.Compare(key, "Token") == 0) { m_token = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Upper Case Identifiers") == 0) { m_upperCaseIdentifiers = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Use Cloud Fetch") == 0) { m_useCloudFetch = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Use Desc Table Query") == 0) { m_useDescTableQuery = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "Use Insert Select Syntax") == 0) { m_useInsertSelectSyntax = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Use Legacy Data Model") == 0) { m_useLegacyDataModel = true; retval = true; }
			else if (OrdinalStrings.Compare(key, "User") == 0) { m_user = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "User Defined Views") == 0) { m_userDefinedViews = ""; retval = true; }
			else if (OrdinalStrings.Compare(key, "Use Upload Api") == 0) { m_useUploadApi = false; retval = true; }
			else if (OrdinalStrings.Compare(key, "Verbosity") == 0) { m_sVerbosity = "1"; retval = true; }
			else if (OrdinalStrings.Compare(key, "Views") == 0) { m_views = ""; retval = true; }

			// A true result means exactly one field now holds its default. A false result means no
			// field was written, so a caller can use the value to tell a recognised key from an
			// unknown one without inspecting any state.
			return retval;
		}
	}
}
