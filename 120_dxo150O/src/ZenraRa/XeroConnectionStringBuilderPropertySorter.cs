using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the XeroConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class XeroConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AuthScheme", "AutoCache", "AutoExpandDetails", "BatchSize", "BrowsableSchemas",
            "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider",
            "CacheTolerance", "CallbackURL", "DefaultDomain", "EnableForeignKeyDetection",
            "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "IncludeArchived", "IncludeDualTable", "InitiateOAuth", "LimitKeySize", "Location",
            "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar",
            "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "OAuthAccessToken", "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn",
            "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier",
            "Offline", "Other", "Pagesize", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser",
            "PseudoColumns", "Readonly", "RetryDailyLimit", "RetryWaitTime", "RTK", "Schema",
            "Scope", "SSLServerCert", "Tables", "Tenant", "Timeout", "UpperCaseIdentifiers",
            "UseOptimizedFiltersOnly", "UserDefinedViews", "Verbosity", "Views"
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
