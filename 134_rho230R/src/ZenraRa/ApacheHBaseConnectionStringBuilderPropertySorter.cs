using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the ApacheHBase builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class ApacheHBaseConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "Port", "Server", "AutoCache", "BatchSize", "BrowsableSchemas",
            "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider",
            "CacheTolerance", "ColumnEncoding", "DatetimeFormat", "DefaultDomain",
            "EnableForeignKeyDetection", "ExposeColumnTimestamp", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "IncludeDisabledTables", "IncludeDualTable", "KerberosKDC", "KerberosKeytabFile",
            "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN",
            "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location", "Logfile",
            "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "Offline",
            "Other", "Pagesize", "Password", "ProxyAuthScheme", "ProxyAutoDetect",
            "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType",
            "ProxyUser", "PseudoColumns", "Readonly", "ResetTableMetadataOnDelete",
            "RetrieveSelectedColumnsOnly", "RowScanDepth", "RTK", "ScannerCaching",
            "SSLClientCert", "SSLClientCertPassword", "SSLClientCertSubject", "SSLClientCertType",
            "SSLServerCert", "Tables", "Timeout", "TypeDetectionScheme", "UpperCaseIdentifiers",
            "User", "UserDefinedViews", "UseSQLFiltering", "Verbosity", "Views"
        };

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        /// <summary>
        /// Takes the ordinary descriptors of value, filtered by attributes, and changes only their
        /// order.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
            return props.Sort(orderedNames);
        }
    }
}
