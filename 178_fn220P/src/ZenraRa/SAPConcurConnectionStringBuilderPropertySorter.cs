using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the SAPConcurConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class SAPConcurConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AuthScheme", "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver",
            "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance", "CallbackURL", "CompanyId",
            "CompanyRequestToken", "ConcurInstanceURL", "DefaultDomain", "EnableForeignKeyDetection",
            "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "GeoLocation", "IncludeDualTable", "InitiateOAuth", "LimitKeySize", "Location", "Logfile",
            "LoginId", "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "OAuthAccessToken",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthGrantType", "OAuthRefreshToken",
            "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "Other", "Pagesize",
            "Password", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword",
            "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "Readonly", "Region",
            "RTK", "SSLServerCert", "Tables", "Timeout", "UpperCaseIdentifiers", "UserDefinedViews",
            "UserId", "Username", "UseSandbox", "Verbosity", "Views"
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
