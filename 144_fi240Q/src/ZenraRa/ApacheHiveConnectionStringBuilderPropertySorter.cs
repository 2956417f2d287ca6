using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the ApacheHive builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class ApacheHiveConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "Port", "Server", "TransportMode", "AsyncQueryTimeout", "AutoCache",
            "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation",
            "CacheMetadata", "CacheProvider", "CacheTolerance", "Database", "DefaultDomain",
            "EnableForeignKeyDetection", "EnableXSRF", "FailoverHosts", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "HTTPPath",
            "ImpersonationProxyUser", "IncludeDualTable", "JGSSPrincipalAsDBUser", "KerberosKDC",
            "KerberosKeytabFile", "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm",
            "KerberosSPN", "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location",
            "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar",
            "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "Offline", "Other", "Pagesize", "Password", "ProtocolVersion", "ProxyAuthScheme",
            "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer",
            "ProxySSLType", "ProxyUser", "PseudoColumns", "QueryPassthrough", "Readonly", "RTK",
            "SaslQop", "ServerConfigurations", "SSHAuthMode", "SSHClientCert",
            "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType", "SSHPassword",
            "SSHPort", "SSHServer", "SSHServerFingerprint", "SSHUser", "SSLClientCert",
            "SSLClientCertPassword", "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert",
            "Tables", "Timeout", "UpperCaseIdentifiers", "UseDescTableQuery", "UseJGSS", "User",
            "UserDefinedViews", "UseShowDatabasesQuery", "UseShowTablesQuery", "UseSSH", "UseSSL",
            "UseZookeeperDiscovery", "Verbosity", "Views", "ZookeeperNamespace"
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
