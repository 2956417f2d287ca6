using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the TeradataConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class TeradataConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "Account", "AccountString", "AuthenticationString", "AuthScheme", "AutoCache", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CommandTimeout", "ConnectionPooling",
            "ConnectionPoolingTimeout", "ConnectionTimeout", "ConnectMaxRetryCount", "Database",
            "DataEncryption", "DataIntegrity", "DataSource", "DataSourceDnsEntries", "DefaultDomain",
            "DisableAutoCommitInBatch", "EnableDateTimeOffset", "EnableForeignKeyDetection",
            "EnableTdDateTime", "EnableTdDecimal", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "HttpsPort", "IncludeDualTable", "IntegatedSecurity",
            "LimitKeySize", "Location", "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaxDecimalPrecision", "MaximumColumnSize",
            "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "NodeDownTimeout", "Offline", "Other",
            "Password", "PersistSecurityInfo", "Port", "ProfileName", "QueryBand", "QueryPassthrough",
            "ReadAhead", "Readonly", "Recovery", "RecoveryCommandTimeoutOverride", "RecoveryIntervalFactor",
            "RecoveryMaximumInterval", "RecoveryStartInterval", "RecoveryTimeout", "ResponseBufferSize",
            "RestrictToDefaultDatabase", "RTK", "SessionCharacterSet", "SessionMode", "SslCa", "SslCaPath",
            "SslMode", "SslProtocol", "Tables", "Timeout", "UpperCaseIdentifiers", "UseEnhancedSchemaTable",
            "User", "UseXViews", "Verbosity", "Views"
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
