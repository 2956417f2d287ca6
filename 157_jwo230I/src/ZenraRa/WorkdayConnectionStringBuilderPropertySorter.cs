using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the Workday builder's settings in its own order:
    /// ConnectionType, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class WorkdayConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "ConnectionType", "BaseURL", "OAuthAccessToken", "OAuthClientId", "OAuthClientSecret",
            "Password", "Tenant", "User", "AuthScheme", "AutoCache", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "CallbackURL", "CustomReportURL", "DefaultDomain",
            "EnableForeignKeyDetection", "EnforceWQLRowLimit", "ExpandIDTypes",
            "ExpandMultiValueLimit", "ExpandMultiValues", "FirewallPassword", "FirewallPort",
            "FirewallServer", "FirewallType", "FirewallUser", "IncludeChildTableAggregates",
            "IncludeDualTable", "IncludeIDInDescriptor", "IncludeRESTTenantFields",
            "InitiateOAuth", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "MetadataFilters",
            "OAuthAuthorizationURL", "OAuthExpiresIn", "OAuthJWTCert", "OAuthJWTCertPassword",
            "OAuthJWTCertSubject", "OAuthJWTCertType", "OAuthJWTIssuer", "OAuthJWTSubject",
            "OAuthRefreshToken", "OAuthSettingsLocation", "OAuthTokenTimestamp", "OAuthVerifier",
            "Offline", "Other", "Pagesize", "ProxyAuthScheme", "ProxyAutoDetect",
            "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType",
            "ProxyUser", "PseudoColumns", "RTK", "Service", "SingleEntryTables",
            "SOAPRequestDates", "SplitSingleValuePrompts", "SSLServerCert", "SSOProperties",
            "TablePageSizes", "Tables", "Timeout", "UpperCaseIdentifiers", "UserDefinedViews",
            "UseSplitTables", "Verbosity", "Views", "WQLDataSourceFilters", "WSDLURL",
            "WSDLVersion"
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
