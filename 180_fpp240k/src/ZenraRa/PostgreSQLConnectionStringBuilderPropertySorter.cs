using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the PostgreSQLConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class PostgreSQLConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AllowPreparedStatement", "AuthScheme", "AutoCache", "AWSAccessKey", "AWSExternalId",
            "AWSRoleARN", "AWSSecretKey", "AzureTenant", "BatchSize", "BrowsableSchemas",
            "BrowsePartitions", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CallbackURL", "Database", "DefaultDomain",
            "EnableForeignKeyDetection", "FetchResultSetMetadata", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "IgnoredSchemas", "IncludeDualTable",
            "IncludeTableTypes", "InitiateOAuth", "InsertMode", "KerberosKDC", "KerberosKeytabFile",
            "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN",
            "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize",
            "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "OAuthAccessToken", "OAuthClientId",
            "OAuthClientSecret", "OAuthExpiresIn", "OAuthGrantType", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthRefreshToken", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "Other", "Password", "Port",
            "QueryPassthrough", "Readonly", "RTK", "Server", "SSHAuthMode", "SSHClientCert",
            "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType", "SSHPassword", "SSHPort",
            "SSHServer", "SSHServerFingerprint", "SSHUser", "SSLClientCert", "SSLClientCertPassword",
            "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert", "Tables", "Timeout", "TimeZone",
            "UpperCaseIdentifiers", "User", "UseSSH", "UseSSL", "Verbosity", "Views", "Visibility"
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
