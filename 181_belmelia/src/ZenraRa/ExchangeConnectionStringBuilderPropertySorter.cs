using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the ExchangeConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class ExchangeConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AlwaysRequestTableDependencies", "AuthScheme", "AutoCache", "AzureTenant", "BatchSize",
            "BodyType", "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation",
            "CacheMetadata", "CacheProvider", "CacheTolerance", "CallbackURL", "CustomHeaders",
            "DefaultDomain", "DirectoryRetrievalDepth", "DisableServerSideFiltering",
            "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "GroupId", "ImpersonationType", "ImpersonationUser",
            "IncludeContent", "IncludeDualTable", "InitiateOAuth", "KerberosKDC", "KerberosKeytabFile",
            "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN",
            "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize",
            "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "OAuthAccessToken", "OAuthClientId",
            "OAuthClientSecret", "OAuthExpiresIn", "OAuthGrantType", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthRefreshToken", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "Office365Environment", "Offline", "Other", "Pagesize",
            "Password", "Platform", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns",
            "Readonly", "RTK", "Schema", "Server", "SSLServerCert", "Tables", "Timeout",
            "UpperCaseIdentifiers", "UseInplaceArchive", "User", "UserDefinedViews", "UserId", "Verbosity",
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
