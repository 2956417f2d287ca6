using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the SAPHANAConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class SAPHANAConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AuthScheme", "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver",
            "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance", "Database",
            "DefaultDomain", "EmptyTimestampIsNull", "EnableForeignKeyDetection", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "IncludeDualTable",
            "IncludeSystemObjects", "IncludeTableTypes", "InitiateOAuth", "KerberosKDC",
            "KerberosKeytabFile", "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm",
            "KerberosSPN", "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location", "Logfile",
            "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "OAuthAccessToken",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "Other", "Password", "Port",
            "QueryPassthrough", "Readonly", "RTK", "Schema", "Server", "SessionVariables", "SSHAuthMode",
            "SSHClientCert", "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType",
            "SSHPassword", "SSHPort", "SSHServer", "SSHServerFingerprint", "SSHUser", "SSLClientCert",
            "SSLClientCertPassword", "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert",
            "SSOProperties", "Tables", "Timeout", "UpperCaseIdentifiers", "User", "UseSSH", "UseSSL",
            "Verbosity", "Views"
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
