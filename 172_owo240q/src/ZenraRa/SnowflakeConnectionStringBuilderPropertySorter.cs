using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the SnowflakeConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class SnowflakeConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "Account", "AllowPreparedStatement", "AllowUserVariables", "ApplicationName",
            "AsyncQueryTimeout", "AuthScheme", "AutoCache", "AzureResource", "AzureTenant", "BatchMode",
            "BatchSize", "BindingType", "BrowsableSchemas", "CacheConnection", "CacheDriver",
            "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance", "CallbackURL",
            "CredentialsLocation", "CustomStage", "Database", "DefaultDomain", "EnableForeignKeyDetection",
            "ExternalStageAWSAccessKey", "ExternalStageAWSSecretKey", "ExternalStageAzureSASToken",
            "ExternalToken", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType",
            "FirewallUser", "IgnoreCase", "IncludeDualTable", "IncludeTableTypes", "InitiateOAuth",
            "LimitKeySize", "Location", "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize",
            "MaxRows", "MaxThreads", "MergeDelete", "MergeInsert", "MergeUpdate", "MFAPasscode",
            "OAuthAccessToken", "OAuthAccessTokenURL", "OAuthAuthenticator", "OAuthAuthorizationURL",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthRefreshToken",
            "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "Other", "Pagesize",
            "Password", "PKCEVerifier", "PrivateKey", "PrivateKeyPassword", "PrivateKeySubject",
            "PrivateKeyType", "ProofKey", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "QueryPassthrough",
            "Readonly", "ReplaceInvalidUTF8Chars", "RetryOnS3Timeout", "RoleName", "RTK", "S3Domain",
            "Schema", "Scope", "SessionIdleTimeout", "SessionParameters", "SSLServerCert", "SSOProperties",
            "State", "Tables", "Timeout", "UpperCaseIdentifiers", "URL", "User", "UseVirtualHosting",
            "Verbosity", "Views", "Warehouse"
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
