/*
 * Resolves a connection option name to its spaced display form, such as "BillingProjectId" to
 * "Billing Project Id", by checking it against a fixed table of name pairs. GetSetting scans that
 * table in order and returns the second element of the first pair whose compact or spaced name
 * matches the input under KeyComparer. Unknown names yield an empty string rather than an
 * exception, so callers must treat "" as "not a recognised option". The table is static and
 * read-only at the reference level, so every instance shares the same lookup data.
 */
namespace BigQueryConnector {
    internal sealed partial class ConnectionOptionSetter : ProviderSettings {
        /// <summary>
        /// Each inner array holds exactly two strings: index 0 is the compact key and index 1 is
        /// the spaced form that GetSetting returns, and GetSetting reads both indexes without a
        /// length check. A new option needs both forms added here, or lookups for it fall through
        /// to "". Where both forms are identical, as with "Location" or "Timeout", either
        /// comparison matches, and the result is the same string.
        /// </summary>
        private static readonly string[][] Options = {
            new[] { "AllowAggregateParameters", "Allow Aggregate Parameters" },
            new[] { "AllowedTableTypes", "Allowed Table Types" },
            new[] { "AllowLargeResultSets", "Allow Large Result Sets" },
            new[] { "AllowUpdatesWithoutKey", "Allow Updates Without Key" },
            new[] { "ApplicationName", "Application Name" },
            new[] { "AuditLimit", "Audit Limit" },
            new[] { "AuditMode", "Audit Mode" },
            new[] { "AuthScheme", "Auth Scheme" },
            new[] { "AutoCache", "Auto Cache" },
            new[] { "AWSWorkloadIdentityConfig", "AWS Workload Identity Config" },
            new[] { "BigQueryOptions", "Big Query Options" },
            new[] { "BillingProjectId", "Billing Project Id" },
            new[] { "BrowsableSchemas", "Browsable Schemas" },
            new[] { "CacheConnection", "Cache Connection" },
            new[] { "CacheDriver", "Cache Driver" },
            new[] { "CacheLocation", "Cache Location" },
            new[] { "CacheMetadata", "Cache Metadata" },
            new[] { "CacheProvider", "Cache Provider" },
            new[] { "CacheTolerance", "Cache Tolerance" },
            new[] { "CallbackURL", "Callback URL" },
            new[] { "DatasetId", "Dataset Id" },
            new[] { "DefaultDomain", "Default Domain" },
            new[] { "DelegatedServiceAccounts", "Delegated Service Accounts" },
            new[] { "DestinationTable", "Destination Table" },
            new[] { "EmptyArraysAsNull", "Empty Arrays As Null" },
            new[] { "EnableForeignKeyDetection", "Enable Foreign Key Detection" },
            new[] { "FilterColumns", "Filter Columns" },
            new[] { "FirewallPassword", "Firewall Password" },
            new[] { "FirewallPort", "Firewall Port" },
            new[] { "FirewallServer", "Firewall Server" },
            new[] { "FirewallType", "Firewall Type" },
            new[] { "FirewallUser", "Firewall User" },
            new[] { "FlattenObjects", "Flatten Objects" },
            new[] { "GCSBucket", "GCS Bucket" },
            new[] { "GCSBucketFolder", "GCS Bucket Folder" },
            new[] { "GenerateSchemaFiles", "Generate Schema Files" },
            new[] { "HidePartitionColumns", "Hide Partition Columns" },
            new[] { "IncludeDualTable", "Include Dual Table" },
            new[] { "InitiateOAuth", "Initiate OAuth" },
            new[] { "InsertMode", "Insert Mode" },
            new[] { "LimitKeySize", "Limit Key Size" },
            new[] { "Location", "Location" },
            new[] { "Logfile", "Logfile" },
            new[] { "LogModules", "Log Modules" },
            new[] { "MapBigintToVarchar", "Map Bigint To Varchar" },
            new[] { "MapToInt", "Map To Int" },
            new[] { "MapToLongVarchar", "Map To Long Varchar" },
            new[] { "MapToWVarchar", "Map To WVarchar" },
            new[] { "MaximumBillingTier", "Maximum Billing Tier" },
            new[] { "MaximumBytesBilled", "Maximum Bytes Billed" },
            new[] { "MaximumColumnSize", "Maximum Column Size" },
            new[] { "MaxLogFileCount", "Max Log File Count" },
            new[] { "MaxLogFileSize", "Max Log File Size" },
            new[] { "MaxRows", "Max Rows" },
            new[] { "OAuthAccessToken", "OAuth Access Token" },
            new[] { "OAuthClientId", "OAuth Client Id" },
            new[] { "OAuthClientSecret", "OAuth Client Secret" },
            new[] { "OAuthExpiresIn", "OAuth Expires In" },
            new[] { "OAuthJWTCert", "OAuth JWT Cert" },
            new[] { "OAuthJWTCertPassword", "OAuth JWT Cert Password" },
            new[] { "OAuthJWTCertSubject", "OAuth JWT Cert Subject" },
            new[] { "OAuthJWTCertType", "OAuth JWT Cert Type" },
            new[] { "OAuthJWTIssuer", "OAuth JWT Issuer" },
            new[] { "OAuthJWTSubject", "OAuth JWT Subject" },
            new[] { "OAuthRefreshToken", "OAuth Refresh Token" },
            new[] { "OAuthSettingsLocation", "OAuth Settings Location" },
            new[] { "OAuthTokenTimestamp", "OAuth Token Timestamp" },
            new[] { "OAuthVerifier", "OAuth Verifier" },
            new[] { "Offline", "Offline" },
            new[] { "Other", "Other" },
            new[] { "PageSize", "Page Size" },
            new[] { "PollingInterval", "Polling Interval" },
            new[] { "PrimaryKeyIdentifiers", "Primary Key Identifiers" },
            new[] { "PrivateEndpointName", "Private Endpoint Name" },
            new[] { "ProjectId", "Project Id" },
            new[] { "ProxyAuthScheme", "Proxy Auth Scheme" },
            new[] { "ProxyAutoDetect", "Proxy Auto Detect" },
            new[] { "ProxyExceptions", "Proxy Exceptions" },
            new[] { "ProxyPassword", "Proxy Password" },
            new[] { "ProxyPort", "Proxy Port" },
            new[] { "ProxyServer", "Proxy Server" },
            new[] { "ProxySSLType", "Proxy SSL Type" },
            new[] { "ProxyUser", "Proxy User" },
            new[] { "PseudoColumns", "Pseudo Columns" },
            new[] { "QueryPassthrough", "Query Passthrough" },
            new[] { "Readonly", "Readonly" },
            new[] { "RefreshViewSchemas", "Refresh View Schemas" },
            new[] { "RequestingServiceAccount", "Requesting Service Account" },
            new[] { "RTK", "RTK" },
            new[] { "Scope", "Scope" },
            new[] { "ShowTableDescriptions", "Show Table Descriptions" },
            new[] { "SSLServerCert", "SSL Server Cert" },
            new[] { "StoragePageSize", "Storage Page Size" },
            new[] { "StorageThreshold", "Storage Threshold" },
            new[] { "StorageTimeout", "Storage Timeout" },
            new[] { "SupportCaseSensitiveTables", "Support Case Sensitive Tables" },
            new[] { "Tables", "Tables" },
            new[] { "TableSamplePercent", "Table Sample Percent" },
            new[] { "TempTableDataset", "Temp Table Dataset" },
            new[] { "Timeout", "Timeout" },
            new[] { "UpperCaseIdentifiers", "Upper Case Identifiers" },
            new[] { "UseArrowFormat", "Use Arrow Format" },
            new[] { "UseLegacySQL", "Use Legacy SQL" },
            new[] { "UseQueryCache", "Use Query Cache" },
            new[] { "UserDefinedViews", "User Defined Views" },
            new[] { "UseStorageAPI", "Use Storage API" },
            new[] { "Verbosity", "Verbosity" },
            new[] { "Views", "Views" },
            new[] { "WaitForBatchResults", "Wait For Batch Results" },
            new[] { "WorkloadPoolId", "Workload Pool Id" },
            new[] { "WorkloadProjectId", "Workload Project Id" },
            new[] { "WorkloadProviderId", "Workload Provider Id" }
        };

        /// <summary>
        /// Accepts either spelling of an option and returns the spaced spelling, for example
        /// "ProxyUser" and "Proxy User" both give "Proxy User". Whether case or other differences
        /// are tolerated depends entirely on KeyComparer, not on this method.
        /// </summary>
        public override string GetSetting(string name) {
            // A linear scan over the whole table, so the cost grows with the number of options,
            // and the first matching pair wins if two pairs ever share a form.
            foreach (string[] option in Options) {
                // Checking index 0 as well as index 1 lets the method work as a normaliser: a name
                // that is already in spaced form maps to itself, so calling GetSetting on its own
                // result returns the same value. KeyComparer.Compare returning 0 is taken as
                // equality, in the manner of an IComparer.
                if (KeyComparer.Compare(name, option[0]) == 0 || KeyComparer.Compare(name, option[1]) == 0) {
                    // Returns the stored display string from the table, not the caller's input, so
                    // the result always has the table's spelling even when KeyComparer matched a
                    // differently written name.
                    return option[1];
                }
            }
            // The empty string marks an unknown option, for example "NoSuchOption" passes every
            // pair without a match and ends here. Callers that pass the result on as a key should
            // check for "" first, since it is not one of the names in the table.
            return "";
        }
    }
}
