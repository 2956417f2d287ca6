using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the SAPGatewayConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class SAPGatewayConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "APIKey", "AuthScheme", "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection",
            "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance",
            "CallbackURL", "CustomUrlParams", "DataFormat", "DefaultDomain", "DestinationName",
            "DestinationURL", "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "IncludeDualTable", "InitiateOAuth",
            "LimitKeySize", "Location", "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize",
            "MaxRows", "Namespace", "OAuthAccessToken", "OAuthAccessTokenURL", "OAuthClientId",
            "OAuthClientSecret", "OAuthExpiresIn", "OAuthRefreshToken", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "Other", "Pagesize", "Password",
            "PKCEVerifier", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword",
            "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "Readonly", "RTK",
            "Scope", "Service", "SSLServerCert", "Tables", "Timeout", "UpperCaseIdentifiers", "URL",
            "UseDisplayNames", "UseDynamicStoredProcedures", "User", "UserDefinedViews", "Verbosity",
            "Views"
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
