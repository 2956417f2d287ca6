/*
 * Answers whether a given string names one of this connector's recognized connection options.
 * HasSetting passes the candidate through a fixed chain of IsNamed checks, one per option. IsNamed
 * accepts either the run-together form of the option name or its word-spaced form, and it leaves
 * every comparison to KeyComparer. Nothing is read or written except KeyComparer, so the check can
 * be called at any time and in any order with the class's other members. Whatever equality rules
 * KeyComparer applies, such as how it treats letter case, become the matching rules for option
 * names.
 */
using System;

namespace BigQueryConnector
{
    internal sealed partial class ConnectionOptionSetter : ProviderSettings
    {
        /// <summary>
        /// Overrides the ProviderSettings member, so callers holding the base type can test a name
        /// before acting on it. The result is true as soon as any IsNamed call in the chain
        /// succeeds. It is false only after every pair has been tried and has failed. To add an
        /// option, add one more IsNamed line with both of its forms. If either form is left out,
        /// that spelling reports false.
        /// </summary>
        public override bool HasSetting(string name)
        {
            // The || chain short-circuits, so list order changes only how many comparisons run
            // before a match, never the answer. Worked trace: for the input "Max Rows", each
            // earlier pair fails. The MaxRows pair then compares the input against "MaxRows" and,
            // failing that, against "Max Rows". If KeyComparer returns 0 there, the chain stops
            // and the remaining pairs down to WorkloadProviderId are never evaluated. Some
            // options, such as Location, Timeout or Views, pass the same string for both forms, so
            // their two comparisons test the same text.
            return IsNamed(name, "AllowAggregateParameters", "Allow Aggregate Parameters")
                || IsNamed(name, "AllowedTableTypes", "Allowed Table Types")
                || IsNamed(name, "AllowLargeResultSets", "Allow Large Result Sets")
                || IsNamed(name, "AllowUpdatesWithoutKey", "Allow Updates Without Key")
                || IsNamed(name, "ApplicationName", "Application Name")
                || IsNamed(name, "AuditLimit", "Audit Limit")
                || IsNamed(name, "AuditMode", "Audit Mode")
                || IsNamed(name, "AuthScheme", "Auth Scheme")
                || IsNamed(name, "AutoCache", "Auto Cache")
                || IsNamed(name, "AWSWorkloadIdentityConfig", "AWS Workload Identity Config")
                || IsNamed(name, "BigQueryOptions", "Big Query Options")
                || IsNamed(name, "BillingProjectId", "Billing Project Id")
                || IsNamed(name, "BrowsableSchemas", "Browsable Schemas")
                || IsNamed(name, "CacheConnection", "Cache Connection")
                || IsNamed(name, "CacheDriver", "Cache Driver")
                || IsNamed(name, "CacheLocation", "Cache Location")
                || IsNamed(name, "CacheMetadata", "Cache Metadata")
                || IsNamed(name, "CacheProvider", "Cache Provider")
                || IsNamed(name, "CacheTolerance", "Cache Tolerance")
                || IsNamed(name, "CallbackURL", "Callback URL")
                || IsNamed(name, "DatasetId", "Dataset Id")
                || IsNamed(name, "DefaultDomain", "Default Domain")
                || IsNamed(name, "DelegatedServiceAccounts", "Delegated Service Accounts")
                || IsNamed(name, "DestinationTable", "Destination Table")
                || IsNamed(name, "EmptyArraysAsNull", "Empty Arrays As Null")
                || IsNamed(name, "EnableForeignKeyDetection", "Enable Foreign Key Detection")
                || IsNamed(name, "FilterColumns", "Filter Columns")
                || IsNamed(name, "FirewallPassword", "Firewall Password")
                || IsNamed(name, "FirewallPort", "Firewall Port")
                || IsNamed(name, "FirewallServer", "Firewall Server")
                || IsNamed(name, "FirewallType", "Firewall Type")
                || IsNamed(name, "FirewallUser", "Firewall User")
                || IsNamed(name, "FlattenObjects", "Flatten Objects")
                || IsNamed(name, "GCSBucket", "GCS Bucket")
                || IsNamed(name, "GCSBucketFolder", "GCS Bucket Folder")
                || IsNamed(name, "GenerateSchemaFiles", "Generate Schema Files")
                || IsNamed(name, "HidePartitionColumns", "Hide Partition Columns")
                || IsNamed(name, "IncludeDualTable", "Include Dual Table")
                || IsNamed(name, "InitiateOAuth", "Initiate OAuth")
                || IsNamed(name, "InsertMode", "Insert Mode")
                || IsNamed(name, "LimitKeySize", "Limit Key Size")
                || IsNamed(name, "Location", "Location")
                || IsNamed(name, "Logfile", "Logfile")
                || IsNamed(name, "LogModules", "Log Modules")
                || IsNamed(name, "MapBigintToVarchar", "Map Bigint To Varchar")
                || IsNamed(name, "MapToInt", "Map To Int")
                || IsNamed(name, "MapToLongVarchar", "Map To Long Varchar")
                || IsNamed(name, "MapToWVarchar", "Map To WVarchar")
                || IsNamed(name, "MaximumBillingTier", "Maximum Billing Tier")
                || IsNamed(name, "MaximumBytesBilled", "Maximum Bytes Billed")
                || IsNamed(name, "MaximumColumnSize", "Maximum Column Size")
                || IsNamed(name, "MaxLogFileCount", "Max Log File Count")
                || IsNamed(name, "MaxLogFileSize", "Max Log File Size")
                || IsNamed(name, "MaxRows", "Max Rows")
                || IsNamed(name, "OAuthAccessToken", "OAuth Access Token")
                || IsNamed(name, "OAuthClientId", "OAuth Client Id")
                || IsNamed(name, "OAuthClientSecret", "OAuth Client Secret")
                || IsNamed(name, "OAuthExpiresIn", "OAuth Expires In")
                || IsNamed(name, "OAuthJWTCert", "OAuth JWT Cert")
                || IsNamed(name, "OAuthJWTCertPassword", "OAuth JWT Cert Password")
                || IsNamed(name, "OAuthJWTCertSubject", "OAuth JWT Cert Subject")
                || IsNamed(name, "OAuthJWTCertType", "OAuth JWT Cert Type")
                || IsNamed(name, "OAuthJWTIssuer", "OAuth JWT Issuer")
                || IsNamed(name, "OAuthJWTSubject", "OAuth JWT Subject")
                || IsNamed(name, "OAuthRefreshToken", "OAuth Refresh Token")
                || IsNamed(name, "OAuthSettingsLocation", "OAuth Settings Location")
                || IsNamed(name, "OAuthTokenTimestamp", "OAuth Token Timestamp")
                || IsNamed(name, "OAuthVerifier", "OAuth Verifier")
                || IsNamed(name, "Offline", "Offline")
                || IsNamed(name, "Other", "Other")
                || IsNamed(name, "PageSize", "Page Size")
                || IsNamed(name, "PollingInterval", "Polling Interval")
                || IsNamed(name, "PrimaryKeyIdentifiers", "Primary Key Identifiers")
                || IsNamed(name, "PrivateEndpointName", "Private Endpoint Name")
                || IsNamed(name, "ProjectId", "Project Id")
                || IsNamed(name, "ProxyAuthScheme", "Proxy Auth Scheme")
                || IsNamed(name, "ProxyAutoDetect", "Proxy Auto Detect")
                || IsNamed(name, "ProxyExceptions", "Proxy Exceptions")
                || IsNamed(name, "ProxyPassword", "Proxy Password")
                || IsNamed(name, "ProxyPort", "Proxy Port")
                || IsNamed(name, "ProxyServer", "Proxy Server")
                || IsNamed(name, "ProxySSLType", "Proxy SSL Type")
                || IsNamed(name, "ProxyUser", "Proxy User")
                || IsNamed(name, "PseudoColumns", "Pseudo Columns")
                || IsNamed(name, "QueryPassthrough", "Query Passthrough")
                || IsNamed(name, "Readonly", "Readonly")
                || IsNamed(name, "RefreshViewSchemas", "Refresh View Schemas")
                || IsNamed(name, "RequestingServiceAccount", "Requesting Service Account")
                || IsNamed(name, "RTK", "RTK")
                || IsNamed(name, "Scope", "Scope")
                || IsNamed(name, "ShowTableDescriptions", "Show Table Descriptions")
                || IsNamed(name, "SSLServerCert", "SSL Server Cert")
                || IsNamed(name, "StoragePageSize", "Storage Page Size")
                || IsNamed(name, "StorageThreshold", "Storage Threshold")
                || IsNamed(name, "StorageTimeout", "Storage Timeout")
                || IsNamed(name, "SupportCaseSensitiveTables", "Support Case Sensitive Tables")
                || IsNamed(name, "Tables", "Tables")
                || IsNamed(name, "TableSamplePercent", "Table Sample Percent")
                || IsNamed(name, "TempTableDataset", "Temp Table Dataset")
                || IsNamed(name, "Timeout", "Timeout")
                || IsNamed(name, "UpperCaseIdentifiers", "Upper Case Identifiers")
                || IsNamed(name, "UseArrowFormat", "Use Arrow Format")
                || IsNamed(name, "UseLegacySQL", "Use Legacy SQL")
                || IsNamed(name, "UseQueryCache", "Use Query Cache")
                || IsNamed(name, "UserDefinedViews", "User Defined Views")
                || IsNamed(name, "UseStorageAPI", "Use Storage API")
                || IsNamed(name, "Verbosity", "Verbosity")
                || IsNamed(name, "Views", "Views")
                || IsNamed(name, "WaitForBatchResults", "Wait For Batch Results")
                || IsNamed(name, "WorkloadPoolId", "Workload Pool Id")
                || IsNamed(name, "WorkloadProjectId", "Workload Project Id")
                || IsNamed(name, "WorkloadProviderId", "Workload Provider Id");
        }

        /// <summary>
        /// Matches one option under its two accepted spellings. In every call from HasSetting,
        /// compactName is the joined name and spacedName is the same words separated by single
        /// spaces. The method does not derive one from the other, so whatever two strings are
        /// passed are both accepted as they stand.
        /// </summary>
        private bool IsNamed(string name, string compactName, string spacedName)
        {
            // A Compare result of 0 counts as equality, so any nonzero result, positive or
            // negative, means no match. The spaced form is compared only when the compact
            // comparison is nonzero, because || skips the second call once the first succeeds.
            return KeyComparer.Compare(name, compactName) == 0 || KeyComparer.Compare(name, spacedName) == 0;
        }
    }
}
