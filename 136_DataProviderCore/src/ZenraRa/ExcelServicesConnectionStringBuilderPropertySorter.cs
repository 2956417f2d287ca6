using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the ExcelServices builder's settings in its own order:
    /// AuthScheme, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class ExcelServicesConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "AuthScheme", "File", "Password", "SharePointVersion", "URL", "User", "AutoCache",
            "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation",
            "CacheMetadata", "CacheProvider", "CacheTolerance", "DefaultDomain", "DefineTables",
            "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "Folder", "Header", "IgnoreCalcError",
            "IncludeDualTable", "IncludeNavigationParentColumns", "KerberosKDC",
            "KerberosKeytabFile", "KerberosRealm", "KerberosServiceKDC", "KerberosServiceRealm",
            "KerberosSPN", "KerberosTicketCache", "KerberosUser", "Library", "LimitKeySize",
            "Location", "Logfile", "LogModules", "MapBigintToVarchar", "MapToInt",
            "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxLogFileCount",
            "MaxLogFileSize", "MaxRows", "Offline", "Other", "ProxyAuthScheme", "ProxyAutoDetect",
            "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType",
            "ProxyUser", "PseudoColumns", "RowScanDepth", "RTK", "ShowEmptyRows", "SSLServerCert",
            "SSODomain", "SSOLoginURL", "SSOProperties", "STSURL", "Tables", "Timeout",
            "TypeDetectionScheme", "UpperCaseIdentifiers", "UseNTLMV1", "UserDefinedViews",
            "UseRESTAPI", "Verbosity", "Views"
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
