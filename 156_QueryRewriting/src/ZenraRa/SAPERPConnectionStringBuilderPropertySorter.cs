using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the SAPERP builder's settings in its own order:
    /// ConnectionType, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class SAPERPConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "ConnectionType", "Client", "ConnectionScheme", "Host", "Password", "SAPEdition",
            "SystemNumber", "User", "AutoCache", "BAPINameSeparator", "BatchSize",
            "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation", "CacheMetadata",
            "CacheProvider", "CacheTolerance", "Charset", "CheckDecimalNotation", "ConnectOnOpen",
            "CustomTableFilter", "DefaultDomain", "Destination", "EnableForeignKeyDetection",
            "EndianType", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType",
            "FirewallUser", "GatewayHost", "GatewayService", "GenerateSchemaFiles", "Group",
            "IncludeDualTable", "IncludeMetadataDescription", "InitialValueMode", "Language",
            "LimitKeySize", "Location", "Logfile", "LogModules", "MapBigintToVarchar",
            "MapNUMCToVarchar", "MapRAWToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "MessageServer",
            "MessageServerService", "Offline", "Other", "Pagesize", "PaginationScheme",
            "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort",
            "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "QueryMode",
            "ReadTableDelimiter", "ReadTableFunction", "RFCURL", "RTK", "SNCLibPath", "SNCMode",
            "SNCName", "SNCPartnerName", "SNCQop", "SNCSSO", "SSLServerCert",
            "StoredProcedureFilter", "SupportServerSideCount", "SystemId", "TableMode", "Tables",
            "Timeout", "TrimStrings", "UpperCaseIdentifiers", "UseInternalNames", "UseLabels",
            "UserDefinedViews", "UseSimpleNames", "UseUnicodeRFC", "Verbosity", "Views",
            "WhitespaceToNull", "X509Certificate"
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
