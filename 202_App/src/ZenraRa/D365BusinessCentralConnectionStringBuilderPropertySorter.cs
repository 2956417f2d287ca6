using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the D365BusinessCentralConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class D365BusinessCentralConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AccessKey", "AuthScheme", "AutoCache", "AzureEnvironment", "AzureTenant", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CallbackURL", "Company", "DefaultDomain",
            "EnableAtomicBatchOperations", "EnableForeignKeyDetection", "EndpointType", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "IncludeDualTable",
            "IncludeNavigationProperties", "InitiateOAuth", "KerberosKDC", "KerberosKeytabFile",
            "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN",
            "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize",
            "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "MinimumColumnSize", "OAuthAccessToken",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthRefreshToken", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "OrganizationURL", "Other", "Pagesize",
            "Password", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword",
            "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "Readonly", "RTK",
            "SSLServerCert", "Tables", "Timeout", "UpperCaseIdentifiers", "User", "UserDefinedViews",
            "UseSandbox", "UseSimpleNames", "Verbosity", "Views"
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
