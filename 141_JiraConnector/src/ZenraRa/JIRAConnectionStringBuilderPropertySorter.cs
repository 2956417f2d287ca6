using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the JIRA builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class JIRAConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "APIToken", "OAuthAccessToken", "OAuthAccessTokenSecret", "Password",
            "PAT", "URL", "User", "AcceptLanguage", "AuthKey", "AuthToken", "AutoCache",
            "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation",
            "CacheMetadata", "CacheProvider", "CacheTolerance", "CallbackURL", "CertificateStore",
            "CertificateStorePassword", "CertificateStoreType", "CertificateSubject", "CloudId",
            "DefaultDomain", "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "IncludeCustomFields",
            "IncludeDualTable", "IncludeMetadataDescription", "InitiateOAuth",
            "KeyColumnOperators", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "MaxThreads",
            "OAuthClientId", "OAuthClientSecret", "OAuthExpiresIn", "OAuthRefreshToken",
            "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier", "OAuthVersion",
            "Offline", "Other", "Pagesize", "ProxyAuthScheme", "ProxyAutoDetect",
            "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType",
            "ProxyUser", "PseudoColumns", "Readonly", "RTK", "Scope", "SSLClientCert",
            "SSLClientCertPassword", "SSLClientCertSubject", "SSLClientCertType", "SSLServerCert",
            "SSOAppName", "SSOAppPassword", "SSOExchangeUrl", "SSOLoginURL", "SSOProperties",
            "Tables", "Timeout", "Timezone", "UpperCaseIdentifiers", "UseDefaultOrderBy",
            "UseDisplayNames", "UseJqlSearchEndpoint", "UserDefinedViews", "UseSimpleNames",
            "Verbosity", "Views"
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
