using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the MySQL builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class MySQLConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "AWSAccessKey", "AWSRoleARN", "AWSSecretKey", "AzureTenant", "Database",
            "Password", "Port", "Server", "User", "AllowUserVariables", "AutoCache", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "Characterset", "DateTimeTimeZone", "DefaultDomain",
            "Domain", "EnableForeignKeyDetection", "EnsureKeepAlive", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "IncludeDualTable",
            "InitiateOAuth", "IntegratedUser", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "NTLMVersion",
            "OAuthAccessToken", "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn",
            "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier",
            "Offline", "Other", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser",
            "QueryPassthrough", "Readonly", "ReturnSchema", "RTK", "ServerTimeZone", "SSHAuthMode",
            "SSHClientCert", "SSHClientCertPassword", "SSHClientCertSubject", "SSHClientCertType",
            "SSHPassword", "SSHPort", "SSHServer", "SSHServerFingerprint", "SSHUser",
            "SSLClientCert", "SSLClientCertPassword", "SSLClientCertSubject", "SSLClientCertType",
            "SSLServerCert", "Tables", "Timeout", "TinyInt1Type", "UpperCaseIdentifiers", "UseSSH",
            "UseSSL", "Verbosity", "Views", "ZeroDatesToNull"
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
