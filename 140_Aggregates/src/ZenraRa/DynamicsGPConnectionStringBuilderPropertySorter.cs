using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the DynamicsGP builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class DynamicsGPConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "CompanyId", "Password", "URL", "User", "AutoCache", "BrowsableSchemas",
            "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider",
            "CacheTolerance", "DefaultDomain", "EnableForeignKeyDetection", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "IgnoreLookupIdErrors", "IncludeDualTable", "KerberosKDC", "KerberosKeytabFile",
            "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm", "KerberosSPN",
            "KerberosTicketCache", "KerberosUser", "LimitKeySize", "Location", "Logfile",
            "LogModules", "LookupIds", "MapBigintToVarchar", "MapToInt", "MapToLongVarchar",
            "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows",
            "Offline", "Other", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser",
            "PseudoColumns", "Readonly", "RTK", "SSLServerCert", "Tables", "Timeout",
            "UpperCaseIdentifiers", "UserDefinedViews", "Verbosity", "Views"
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
