using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the CassandraConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class CassandraConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AggregationsSupported", "AllowFiltering", "AuthScheme", "AutoCache", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CaseSensitivity", "ConsistencyLevel", "Database",
            "DefaultDomain", "DefaultLDAPUser", "EnableForeignKeyDetection", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "FlattenArrays",
            "FlattenObjects", "IncludeDualTable", "KerberosKDC", "KerberosKeytabFile", "KerberosRealm",
            "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN", "KerberosTicketCache",
            "KerberosUser", "LDAPPassword", "LDAPPort", "LDAPServer", "LimitKeySize", "Location", "Logfile",
            "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "NullToUnset", "Offline",
            "Other", "Pagesize", "Password", "Port", "PseudoColumns", "QueryPassthrough", "Readonly",
            "RowScanDepth", "RTK", "SearchBase", "SearchFilter", "Server", "SSHAuthMode", "SSHClientCert",
            "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType", "SSHPassword", "SSHPort",
            "SSHServer", "SSHServerFingerprint", "SSHUser", "SSLClientCert", "SSLClientCertPassword",
            "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert", "Tables", "Timeout",
            "UpperCaseIdentifiers", "UseJsonFormat", "User", "UserDefinedViews", "UseSSH", "UseSSL",
            "VarintToString", "Verbosity", "Views"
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
