using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the ServiceNow builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class ServiceNowConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "OAuthAccessToken", "OAuthClientId", "OAuthClientSecret", "URL",
            "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver",
            "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance", "CallbackURL",
            "CredentialsLocation", "DefaultDomain", "DisplayValue", "DisplayValueColumnName",
            "EnableForeignKeyDetection", "EnforceColumnValues", "ExcludeReferenceLink",
            "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "GetColumnsMetadata", "IncludeDatabaseViews", "IncludeDualTable",
            "IncludeSystemTables", "InitiateOAuth", "LimitKeySize", "Location", "Logfile",
            "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "OAuthExpiresIn",
            "OAuthGrantType", "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp",
            "OAuthVerifier", "Offline", "Other", "Pagesize", "Password", "ProxyAuthScheme",
            "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer",
            "ProxySSLType", "ProxyUser", "PseudoColumns", "PushEmptyValuesAsNull", "Readonly",
            "RTK", "ShowDescriptions", "SSLServerCert", "SSOLoginURL", "SSOProperties", "Tables",
            "Timeout", "UpperCaseIdentifiers", "UseDisplayColumnNames", "UseDisplayTableNames",
            "User", "UserDefinedViews", "Verbosity", "Views"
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
