/*
 * Turns connection property keys into readable labels by means of a fixed table of key/label
 * pairs. GetDisplayName scans that table in order and accepts either form of a name, so a label
 * that is passed back in returns itself. A name found in neither column gives an empty string
 * instead of an error. The table and the lookup share no mutable state, so the table is only read
 * after static initialization.
 */
using System;
using System.ComponentModel;
using DataProviders;
using System.Windows.Forms;

namespace DataProviders {
    internal sealed partial class ConnectionProperties2 : ConnectionPropertiesBase {
        /// <summary>
        /// Each row must hold exactly two strings: the key in slot 0 and its label in slot 1,
        /// because GetDisplayName reads both indexes of every row. Labels mostly split the key at
        /// word boundaries, but runs of capitals are kept as written; for example "AWSS3Bucket"
        /// becomes "AWSS3 Bucket" and "MapToWVarchar" becomes "Map To WVarchar". Several rows, such
        /// as "Catalog" or "RTK", use the key unchanged as the label. A key that is added without a
        /// row here gets an empty label.
        /// </summary>
        private static readonly string[][] DisplayNames = {
            new[] { "AllowPreparedStatement", "Allow Prepared Statement" },
            new[] { "ApplicationName", "Application Name" },
            new[] { "AsyncQueryTimeout", "Async Query Timeout" },
            new[] { "AuthScheme", "Auth Scheme" },
            new[] { "AutoCache", "Auto Cache" },
            new[] { "AWSAccessKey", "AWS Access Key" },
            new[] { "AWSRegion", "AWS Region" },
            new[] { "AWSS3Bucket", "AWSS3 Bucket" },
            new[] { "AWSSecretKey", "AWS Secret Key" },
            new[] { "AzureAccessKey", "Azure Access Key" },
            new[] { "AzureBlobContainer", "Azure Blob Container" },
            new[] { "AzureClientId", "Azure Client Id" },
            new[] { "AzureClientSecret", "Azure Client Secret" },
            new[] { "AzureStorageAccount", "Azure Storage Account" },
            new[] { "AzureTenant", "Azure Tenant" },
            new[] { "AzureTenantId", "Azure Tenant Id" },
            new[] { "BatchSize", "Batch Size" },
            new[] { "BrowsableSchemas", "Browsable Schemas" },
            new[] { "CacheConnection", "Cache Connection" },
            new[] { "CacheDriver", "Cache Driver" },
            new[] { "CacheLocation", "Cache Location" },
            new[] { "CacheMetadata", "Cache Metadata" },
            new[] { "CacheProvider", "Cache Provider" },
            new[] { "CacheTolerance", "Cache Tolerance" },
            new[] { "CallbackURL", "Callback URL" },
            new[] { "Catalog", "Catalog" },
            new[] { "CheckSQLWarehouseAvailability", "Check SQL Warehouse Availability" },
            new[] { "CloudStorageType", "Cloud Storage Type" },
            new[] { "ConnectRetryWaitTime", "Connect Retry Wait Time" },
            new[] { "Database", "Database" },
            new[] { "DatabricksAccountId", "Databricks Account Id" },
            new[] { "DefaultColumnSize", "Default Column Size" },
            new[] { "DefaultDomain", "Default Domain" },
            new[] { "DescribeCommand", "Describe Command" },
            new[] { "DetectView", "Detect View" },
            new[] { "EnableForeignKeyDetection", "Enable Foreign Key Detection" },
            new[] { "FirewallPassword", "Firewall Password" },
            new[] { "FirewallPort", "Firewall Port" },
            new[] { "FirewallServer", "Firewall Server" },
            new[] { "FirewallType", "Firewall Type" },
            new[] { "FirewallUser", "Firewall User" },
            new[] { "HTTPPath", "HTTP Path" },
            new[] { "IncludeDualTable", "Include Dual Table" },
            new[] { "InitiateOAuth", "Initiate OAuth" },
            new[] { "LimitKeySize", "Limit Key Size" },
            new[] { "Location", "Location" },
            new[] { "Logfile", "Logfile" },
            new[] { "LogModules", "Log Modules" },
            new[] { "MapBigintToVarchar", "Map Bigint To Varchar" },
            new[] { "MapToInt", "Map To Int" },
            new[] { "MapToLongVarchar", "Map To Long Varchar" },
            new[] { "MapToWVarchar", "Map To WVarchar" },
            new[] { "MaximumColumnSize", "Maximum Column Size" },
            new[] { "MaxLogFileCount", "Max Log File Count" },
            new[] { "MaxLogFileSize", "Max Log File Size" },
            new[] { "MaxRows", "Max Rows" },
            new[] { "OAuthAccessToken", "OAuth Access Token" },
            new[] { "OAuthClientId", "OAuth Client Id" },
            new[] { "OAuthClientSecret", "OAuth Client Secret" },
            new[] { "OAuthExpiresIn", "OAuth Expires In" },
            new[] { "OAuthLevel", "OAuth Level" },
            new[] { "OAuthRefreshToken", "OAuth Refresh Token" },
            new[] { "OAuthSettingsLocation", "OAuth Settings Location" },
            new[] { "OAuthTokenTimestamp", "OAuth Token Timestamp" },
            new[] { "OAuthVerifier", "OAuth Verifier" },
            new[] { "Offline", "Offline" },
            new[] { "Other", "Other" },
            new[] { "PrimaryKeyIdentifiers", "Primary Key Identifiers" },
            new[] { "ProtocolVersion", "Protocol Version" },
            new[] { "ProxyAuthScheme", "Proxy Auth Scheme" },
            new[] { "ProxyAutoDetect", "Proxy Auto Detect" },
            new[] { "ProxyExceptions", "Proxy Exceptions" },
            new[] { "ProxyPassword", "Proxy Password" },
            new[] { "ProxyPort", "Proxy Port" },
            new[] { "ProxyServer", "Proxy Server" },
            new[] { "ProxySSLType", "Proxy SSL Type" },
            new[] { "ProxyUser", "Proxy User" },
            new[] { "PseudoColumns", "Pseudo Columns" },
            new[] { "QueryAllMetadata", "Query All Metadata" },
            new[] { "QueryPassthrough", "Query Passthrough" },
            new[] { "QueryTableDetails", "Query Table Details" },
            new[] { "Readonly", "Readonly" },
            new[] { "RTK", "RTK" },
            new[] { "Server", "Server" },
            new[] { "ServerConfigurations", "Server Configurations" },
            new[] { "ServerTimeZone", "Server Time Zone" },
            new[] { "SSLClientCert", "SSL Client Cert" },
            new[] { "SSLClientCertPassword", "SSL Client Cert Password" },
            new[] { "SSLClientCertSubject", "SSL Client Cert Subject" },
            new[] { "SSLClientCertType", "SSL Client Cert Type" },
            new[] { "SSLServerCert", "SSL Server Cert" },
            new[] { "StoreTableInCloud", "Store Table In Cloud" },
            new[] { "Tables", "Tables" },
            new[] { "Timeout", "Timeout" },
            new[] { "Token", "Token" },
            new[] { "UpperCaseIdentifiers", "Upper Case Identifiers" },
            new[] { "UseCloudFetch", "Use Cloud Fetch" },
            new[] { "UseDescTableQuery", "Use Desc Table Query" },
            new[] { "UseInsertSelectSyntax", "Use Insert Select Syntax" },
            new[] { "UseLegacyDataModel", "Use Legacy Data Model" },
            new[] { "User", "User" },
            new[] { "UserDefinedViews", "User Defined Views" },
            new[] { "UseUploadApi", "Use Upload Api" },
            new[] { "Verbosity", "Verbosity" },
            new[] { "Views", "Views" }
        };

        /// <summary>
        /// The result is always the slot-1 label of the first row whose key or label matches name,
        /// or "" when no row matches. For example, "ProxySSLType" matches a key and returns "Proxy
        /// SSL Type". Passing "Proxy SSL Type" matches the label column and returns the same text,
        /// so calling the method twice on its own output is harmless.
        /// </summary>
        public override string GetDisplayName(string name) {
            // The search is a linear scan in table order, so its cost grows with the number of
            // rows. If two rows shared a string, the earlier row would win.
            foreach (string[] pair in DisplayNames) {
                // Each row is tested against both columns, so both key-style and label-style input
                // resolve to a name. A result of zero from OrdinalStrings.Compare is what counts
                // as a match here.
                if (OrdinalStrings.Compare(name, pair[0]) == 0 || OrdinalStrings.Compare(name, pair[1]) == 0) {
                    // The label is returned even when the match was on the key, which normalizes
                    // either input form to the display form.
                    return pair[1];
                }
            }
            // The empty string, not null, signals an unknown name. Callers that need a visible
            // label must check for "" themselves, for example "Foo" returns "" rather than "Foo".
            return "";
        }
    }
}
