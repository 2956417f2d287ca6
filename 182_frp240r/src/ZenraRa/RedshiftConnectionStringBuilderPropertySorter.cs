using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the RedshiftConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class RedshiftConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AWSAccessKey", "AWSRegion", "AWSRoleARN", "AWSSecretKey", "AWSSessionToken", "Server", "User",
            "Password", "SSHAuthMode", "SSHClientCert", "SSHClientCertPassword", "SSHClientCertSubject",
            "SSHClientCertType", "SSHPassword", "SSHPort", "SSHServer", "SSHServerFingerprint", "SSHUser",
            "UseSSH", "SSLClientCert", "SSLClientCertPassword", "SSLClientCertSubject", "SSLClientCertType",
            "SSLServerCert", "UseSSL", "Verbosity", "Views", "Visibility", "AuthScheme", "Port", "Database",
            "Other", "AllowPreparedStatement", "QueryPassthrough", "Readonly", "Tables", "CacheLocation",
            "CacheMetadata", "CacheTolerance", "Offline", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "Logfile", "MaxLogFileSize",
            "MaxLogFileCount", "LogModules", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "AutoCache",
            "CacheConnection", "CacheDriver", "CacheProvider", "COPYConversionParameters",
            "EnableForeignKeyDetection", "AutoCreate", "AWSPrincipalARN", "AzureTenant", "BatchSize",
            "BrowsableSchemas", "CallbackURL", "DbGroups", "DefaultDomain", "FetchResultSetMetadata",
            "IgnoredSchemas", "IncludeDualTable", "IncludeTableTypes", "InitiateOAuth", "InsertMode",
            "IsServerless", "LimitKeySize", "Location", "LZ4Compression", "MapBigintToVarchar", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxRows", "OAuthAccessToken",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "PKCEVerifier", "RTK", "S3Bucket", "S3BucketFolder",
            "RedshiftToS3RoleARN", "Scope", "SSOExchangeUrl", "SSOLoginURL", "SSOProperties",
            "StripOutNulls", "Timeout", "TimeZone", "UpperCaseIdentifiers", "UseUIDForStaging"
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
