using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the AzureAD builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class AzureADConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "AzureTenant", "OAuthAccessToken", "AutoCache", "AzureEnvironment",
            "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation",
            "CacheMetadata", "CacheProvider", "CacheTolerance", "CallbackURL", "DefaultDomain",
            "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "IncludeDualTable", "InitiateOAuth", "LimitKeySize",
            "Location", "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount",
            "MaxLogFileSize", "MaxRows", "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn",
            "OAuthGrantType", "OAuthJWTCert", "OAuthJWTCertPassword", "OAuthJWTCertSubject",
            "OAuthJWTCertType", "OAuthRefreshToken", "OAuthSettingsLocation",
            "OAuthTokenTimestamp", "OAuthVerifier", "Offline", "Other", "ProxyAuthScheme",
            "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer",
            "ProxySSLType", "ProxyUser", "PseudoColumns", "Readonly", "RTK", "SSLServerCert",
            "Tables", "Timeout", "UpperCaseIdentifiers", "UserDefinedViews", "Verbosity", "Views"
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
