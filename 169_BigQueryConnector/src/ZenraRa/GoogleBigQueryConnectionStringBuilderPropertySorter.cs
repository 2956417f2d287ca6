using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the GoogleBigQueryConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class GoogleBigQueryConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AllowAggregateParameters", "AllowedTableTypes", "AllowLargeResultSets",
            "AllowUpdatesWithoutKey", "ApplicationName", "AuditLimit", "AuditMode", "AuthScheme",
            "AutoCache", "AWSWorkloadIdentityConfig", "BigQueryOptions", "BillingProjectId",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CallbackURL", "DatasetId", "DefaultDomain",
            "DelegatedServiceAccounts", "DestinationTable", "EmptyArraysAsNull",
            "EnableForeignKeyDetection", "FilterColumns", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "FlattenObjects", "GCSBucket",
            "GCSBucketFolder", "GenerateSchemaFiles", "HidePartitionColumns", "IncludeDualTable",
            "InitiateOAuth", "InsertMode", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumBillingTier",
            "MaximumBytesBilled", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "OAuthAccessToken", "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthJWTCert",
            "OAuthJWTCertPassword", "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthJWTIssuer",
            "OAuthJWTSubject", "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp",
            "OAuthVerifier", "Offline", "Other", "PageSize", "PollingInterval", "PrimaryKeyIdentifiers",
            "PrivateEndpointName", "ProjectId", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns",
            "QueryPassthrough", "Readonly", "RefreshViewSchemas", "RequestingServiceAccount", "RTK",
            "Scope", "ShowTableDescriptions", "SSLServerCert", "StoragePageSize", "StorageThreshold",
            "StorageTimeout", "SupportCaseSensitiveTables", "Tables", "TableSamplePercent",
            "TempTableDataset", "Timeout", "UpperCaseIdentifiers", "UseArrowFormat", "UseLegacySQL",
            "UseQueryCache", "UserDefinedViews", "UseStorageAPI", "Verbosity", "Views",
            "WaitForBatchResults", "WorkloadPoolId", "WorkloadProjectId", "WorkloadProviderId"
        };

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

            // Handle rendering for PropertyGrid and preserve category-based sorting
            System.Windows.Forms.Control c = context == null ? null : context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
            if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
                System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
                if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
                    return props;
            }

            return props.Sort(orderedNames);
        }
    }
}
