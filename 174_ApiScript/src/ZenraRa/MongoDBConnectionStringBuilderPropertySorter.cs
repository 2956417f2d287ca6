using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the MongoDBConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class MongoDBConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AuthDatabase", "AuthScheme", "AutoCache", "BatchSize", "BrowsableSchemas",
            "BuiltInColumnMapping", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "Compression", "Database", "DataModel", "DefaultDomain",
            "DNSServer", "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "FlattenArrays", "FlattenObjects", "GenerateSchemaFiles",
            "IncludeDualTable", "KerberosKDC", "KerberosKeytabFile", "KerberosRealm", "KerberosServiceKDC",
            "KerberosServiceRealm", "KerberosSPN", "KerberosTicketCache", "KerberosUser", "LimitKeySize",
            "Location", "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar",
            "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "NoCursorTimeout", "Offline", "Other", "Pagesize", "Password", "Port", "PseudoColumns",
            "QueryPassthrough", "Readonly", "ReadPreference", "ReadPreferenceTags", "ReplicaSet",
            "RowScanDepth", "RTK", "Server", "ServiceKind", "SlaveOK", "SSHAuthMode", "SSHClientCert",
            "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType", "SSHPassword", "SSHPort",
            "SSHServer", "SSHServerFingerprint", "SSHUser", "SSLClientCert", "SSLClientCertPassword",
            "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert", "Tables", "Timeout",
            "TypeDetectionScheme", "UpdateScheme", "UpperCaseIdentifiers", "UseFindAPI", "User",
            "UserDefinedViews", "UseSSH", "UseSSL", "Verbosity", "Views", "WriteConcern",
            "WriteConcernJournaled", "WriteConcernTimeout", "WriteScheme"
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
