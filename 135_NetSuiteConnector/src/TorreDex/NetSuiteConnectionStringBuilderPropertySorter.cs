using System;
using System.ComponentModel;

namespace TorreDex {
    /// <summary>
    /// Type converter that makes a property grid list the NetSuite builder's settings in its own order:
    /// AccountId, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class NetSuiteConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AccountId", "Password", "User", "UseSandbox", "AggregateColumnMode", "AutoCache",
            "CacheConnection", "CacheLocation", "CacheMetadata", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "IncludeChildTables",
            "IncludeCustomFieldColumns", "IncludeCustomListTables", "IncludeCustomRecordTables",
            "IncludeDualTable", "IncludeReferenceColumns", "LimitKeySize", "Location", "Logfile",
            "LogoutUnknownSessions", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaximumConcurrentSessions", "MaxLogFileSize",
            "NetsuiteMetadataFolder", "Offline", "Other", "Pagesize", "ProxyAuthScheme",
            "ProxyAutoDetect", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType",
            "ProxyUser", "PseudoColumns", "QueryCache", "Readonly", "RequestMemorizedTransactions",
            "RoleId", "RTK", "SSLCert", "Tables", "Timeout", "UpperCaseIdentifiers",
            "UseAsyncServices", "UseSessions", "UseUpserts", "Verbosity", "Version",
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
