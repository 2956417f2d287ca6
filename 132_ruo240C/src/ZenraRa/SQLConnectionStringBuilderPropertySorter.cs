using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the SQL builder's settings in a property grid in the order of its keyword list,
    /// unless the grid is sorted alphabetically.
    /// </summary>
    public class SQLConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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

            // Sort the property descriptors in the given order
            return props.Sort(new string[] {
                "ApplicationIntent",
                "ApplicationName",
                "AuthScheme",
                "AutoCache",
                "AzureEnvironment",
                "AzureTenant",
                "BatchMode",
                "BatchSize",
                "BrowsableSchemas",
                "CacheConnection",
                "CacheDriver",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "CacheTolerance",
                "CallbackURL",
                "Database",
                "DefaultDomain",
                "Domain",
                "EnableForeignKeyDetection",
                "Encrypt",
                "FirewallPassword",
                "FirewallPort",
                "FirewallServer",
                "FirewallType",
                "FirewallUser",
                "IncludeDualTable",
                "IncludeSystemSchemas",
                "IncludeTableTypes",
                "InitiateOAuth",
                "IntegratedSecurity",
                "KerberosKDC",
                "KerberosKeytabFile",
                "KerberosRealm",
                "KerberosServiceKDC",
                "KerberosServiceRealm",
                "KerberosSPN",
                "KerberosTicketCache",
                "KerberosUser",
                "LimitKeySize",
                "Location",
                "Logfile",
                "LogModules",
                "MapBigintToVarchar",
                "MapToInt",
                "MapToLongVarchar",
                "MapToWVarchar",
                "MaximumColumnSize",
                "MaxLogFileCount",
                "MaxLogFileSize",
                "MaxRows",
                "NTLMVersion",
                "OAuthAccessToken",
                "OAuthClientId",
                "OAuthClientSecret",
                "OAuthExpiresIn",
                "OAuthGrantType",
                "OAuthJWTCert",
                "OAuthJWTCertPassword",
                "OAuthJWTCertSubject",
                "OAuthJWTCertType",
                "OAuthRefreshToken",
                "OAuthSettingsLocation",
                "OAuthTokenTimestamp",
                "OAuthVerifier",
                "Offline",
                "Other",
                "Password",
                "Port",
                "ProxyAuthScheme",
                "ProxyAutoDetect",
                "ProxyExceptions",
                "ProxyPassword",
                "ProxyPort",
                "ProxyServer",
                "ProxySSLType",
                "ProxyUser",
                "QueryPassthrough",
                "Readonly",
                "RTK",
                "Server",
                "SSHAuthMode",
                "SSHClientCert",
                "SSHClientCertPassword",
                "SSHClientCertSubject",
                "SSHClientCertType",
                "SSHPassword",
                "SSHPort",
                "SSHServer",
                "SSHServerFingerprint",
                "SSHUser",
                "SSLClientCert",
                "SSLClientCertPassword",
                "SSLClientCertSubject",
                "SSLClientCertType",
                "SSLServerCert",
                "Tables",
                "Timeout",
                "UpperCaseIdentifiers",
                "User",
                "UseSSH",
                "Verbosity",
                "Views"
            });
        }
    }
}
