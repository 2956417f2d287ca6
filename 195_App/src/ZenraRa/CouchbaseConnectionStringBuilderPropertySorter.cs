using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the CouchbaseConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class CouchbaseConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AllowJSONParameters", "AnalyticsPort", "AuthScheme", "AutoCache", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "ChildSeparator", "ConnectionMode", "CouchbaseService",
            "CreateTableRamQuota", "CredentialsFile", "Dataverse", "DataverseSeparator", "DefaultDomain",
            "DNSServer", "EnableForeignKeyDetection", "ExposeTTL", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "FlattenArrays", "FlattenObjects",
            "FlavorSeparator", "FlexibleSchemas", "GenerateSchemaFiles", "IgnoreChildAggregates",
            "IncludeDualTable", "InferNumSampleValues", "InferSampleSize", "InferSimilarityMetric",
            "InsertNullValues", "LimitKeySize", "Location", "Logfile", "LogModules", "MapBigintToVarchar",
            "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount",
            "MaxLogFileSize", "MaxRows", "N1QLPort", "NewChildJoinsMode", "NumericStrings", "Offline",
            "Other", "Pagesize", "Password", "PeriodsSeparator", "ProxyAuthScheme", "ProxyAutoDetect",
            "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser",
            "PseudoColumns", "QueryExecutionTimeout", "QueryPassthrough", "Readonly", "RowScanDepth", "RTK",
            "SearchPort", "Server", "SSLClientCert", "SSLClientCertPassword", "SSLClientCertSubject",
            "SSLClientCertType", "SSLServerCert", "StrictComparison", "Tables", "TableSupport", "Timeout",
            "TransactionDurability", "TransactionTimeout", "TypeDetectionScheme", "UpdateNullValues",
            "UpperCaseIdentifiers", "UseCollectionsForDDL", "User", "UserDefinedViews", "UseSSL",
            "UseTransactions", "ValidateJSONParameters", "Verbosity", "Views", "WebConsolePort"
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
