using System;
using System.ComponentModel;

namespace TorreDex {
    /// <summary>
    /// Type converter that makes a property grid list the ExcelServices builder's settings in its own order:
    /// URL, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class ExcelServicesConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "URL", "File", "Password", "SharePointEdition", "User", "AuthScheme", "AutoCache",
            "CacheConnection", "CacheLocation", "CacheMetadata", "FirewallPassword",
            "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "Folder",
            "IncludeDualTable", "Library", "LimitKeySize", "Location", "Logfile", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileSize", "Offline",
            "Other", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyPassword", "ProxyPort",
            "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "QueryCache", "Readonly",
            "RTK", "SSLCert", "Tables", "Timeout", "UpperCaseIdentifiers", "Verbosity"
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
