using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Type converter that makes a property grid list the ActiveDirectory builder's settings in its own order:
    /// Server, its DefaultProperty, first, then the settings it marks MyBrowsable, then the rest as its
    /// Keys list them. Names not listed follow alphabetically.
    /// </summary>
    public sealed class ActiveDirectoryConnectionStringBuilderPropertySorter : TypeConverter {
        private static string[] orderedNames = {
            "Server", "AuthMechanism", "BaseDN", "LDAPVersion", "Password", "Port", "Schema",
            "Scope", "User", "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection",
            "CacheDriver", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheTolerance",
            "ConnectOnOpen", "DefaultDomain", "EnableForeignKeyDetection", "FirewallAutoDetect",
            "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser",
            "FollowReferrals", "FriendlyGUID", "FriendlySID", "IncludeDualTable",
            "IntegratedSecurity", "LimitKeySize", "Location", "Logfile", "LogModules",
            "MapBigintToVarchar", "MapToInt", "MapToLongVarchar", "MapToWVarchar",
            "MaximumColumnSize", "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "Offline",
            "Other", "PseudoColumns", "Readonly", "RTK", "SSLServerCert", "Tables", "Timeout",
            "UpperCaseIdentifiers", "UseDefaultDC", "UserDefinedViews", "UseSSL", "Verbosity",
            "Views"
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
