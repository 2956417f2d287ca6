using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the SparkSQL builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class SparkSQLConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "Password", "Port", "Server", "TransportMode", "User",
            "AsyncQueryTimeout", "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection",
            "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance",
            "Database", "DefaultDomain", "DescribeCommand", "DetectView",
            "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "HTTPPath", "ImpersonationProxyUser",
            "IncludeDualTable", "KerberosKDC", "KerberosKeytabFile", "KerberosRealm",
            "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN", "KerberosTicketCache",
            "KerberosUser", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "Offline",
            "Other", "ProtocolVersion", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser",
            "PseudoColumns", "QueryPassthrough", "Readonly", "RTK", "SaslQop",
            "ServerConfigurations", "SSLClientCert", "SSLClientCertPassword",
            "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert", "Tables", "Timeout",
            "UpperCaseIdentifiers", "UseDatabricksUploadApi", "UseDescTableQuery",
            "UseInsertSelectSyntax", "UserDefinedViews", "UseSSL", "Verbosity", "Views"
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
