using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the Databricks builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class DatabricksConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "AzureTenant", "HTTPPath", "Server", "Token", "AllowPreparedStatement",
            "ApplicationName", "AsyncQueryTimeout", "AutoCache", "AWSAccessKey", "AWSRegion",
            "AWSS3Bucket", "AWSSecretKey", "AzureAccessKey", "AzureBlobContainer", "AzureClientId",
            "AzureClientSecret", "AzureStorageAccount", "AzureTenantId", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CallbackURL", "Catalog",
            "CheckSQLWarehouseAvailability", "CloudStorageType", "ConnectRetryWaitTime",
            "Database", "DatabricksAccountId", "DefaultColumnSize", "DefaultDomain",
            "DescribeCommand", "DetectView", "EnableForeignKeyDetection", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "IncludeDualTable",
            "InitiateOAuth", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "OAuthAccessToken", "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn",
            "OAuthLevel", "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp",
            "OAuthVerifier", "Offline", "Other", "PrimaryKeyIdentifiers", "ProtocolVersion",
            "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort",
            "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "QueryAllMetadata",
            "QueryPassthrough", "QueryTableDetails", "Readonly", "RTK", "ServerConfigurations",
            "ServerTimeZone", "SSLClientCert", "SSLClientCertPassword", "SSLClientCertSubject",
            "SSLClientCertType", "SSLServerCert", "StoreTableInCloud", "Tables", "Timeout",
            "UpperCaseIdentifiers", "UseCloudFetch", "UseDescTableQuery", "UseInsertSelectSyntax",
            "UseLegacyDataModel", "User", "UserDefinedViews", "UseUploadApi", "Verbosity", "Views"
        };

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        /// <summary>
        /// Takes the ordinary descriptors of value, filtered by attributes, and changes only their
        /// order.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
            return props.Sort(orderedNames);
        }
    }
}
