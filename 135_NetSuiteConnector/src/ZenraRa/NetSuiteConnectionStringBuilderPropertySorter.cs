using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the NetSuite builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class NetSuiteConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "AccountId", "OAuthAccessToken", "OAuthAccessTokenSecret",
            "OAuthClientId", "OAuthClientSecret", "Password", "Schema", "User",
            "AccountSupportsSuiteAnalyticsConnect", "AggregateColumnMode", "ApplicationId",
            "AuthKey", "AuthToken", "AutoCache", "BrowsableSchemas", "CacheConnection",
            "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance",
            "CallbackURL", "CustomFieldPermissions", "DefaultDomain", "EnableForeignKeyDetection",
            "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "IncludeChildTables", "IncludeCustomFieldColumns", "IncludeCustomListTables",
            "IncludeCustomRecordTables", "IncludeDualTable", "IncludeLongTextColumns",
            "IncludeReferenceColumns", "InitiateOAuth", "JWTScope", "LimitKeySize", "Location",
            "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar",
            "MapToWVarchar", "MaximumColumnSize", "MaximumConcurrentSessions", "MaxLogFileCount",
            "MaxLogFileSize", "MaxRows", "NetsuiteDateFormat", "NetsuiteLongDateFormat",
            "NetsuiteMetadataFolder", "OAuthExpiresIn", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthJWTEncryption",
            "OAuthJWTEncryptionKey", "OAuthJWTHeaders", "OAuthJWTIssuer", "OAuthJWTValidityTime",
            "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier",
            "OAuthVersion", "Offline", "Other", "Pagesize", "ProxyAuthScheme", "ProxyAutoDetect",
            "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType",
            "ProxyUser", "PseudoColumns", "Readonly", "ReportDoublesAsDecimal",
            "RequestMemorizedTransactions", "RoleId", "RowScanDepth", "RTK", "Scope",
            "SSLServerCert", "SuiteQLDateFormat", "SuiteQLDatetimeFormat",
            "SuiteQLDatetimeFormula", "Tables", "Timeout", "UpperCaseIdentifiers",
            "UseAsyncServices", "UseInternalNamesForCustomizations", "UserDefinedViews",
            "UserTimezoneOffset", "UseSimpleNames", "UseUpserts", "Verbosity", "Version", "Views",
            "WebServiceHost"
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
