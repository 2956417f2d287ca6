using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders the EmailConnectionStringBuilder settings in a property grid as the builder's keyword
    /// list does, unless the grid is sorted alphabetically. Names not in the list follow
    /// alphabetically.
    /// </summary>
    public class EmailConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        private static readonly string[] orderedNames = {
            "AutoCache", "BatchSize", "BrowsableSchemas", "CacheConnection", "CacheDriver", "CacheLocation",
            "CacheMetadata", "CacheProvider", "CacheTolerance", "DefaultDomain", "EmailService",
            "EnableForeignKeyDetection", "FirewallPassword", "FirewallPort", "FirewallServer",
            "FirewallType", "FirewallUser", "IncludeDualTable", "IncludeMessage", "IsHTML", "KeepAlive",
            "LimitKeySize", "ListMailboxes", "Location", "Logfile", "LogModules", "MapBigintToVarchar",
            "MapToInt", "MapToLongVarchar", "MapToWVarchar", "MaximumColumnSize", "MaxItems",
            "MaxLogFileCount", "MaxLogFileSize", "MaxRows", "MessageCharset", "Offline", "Other",
            "Password", "Port", "Protocol", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions",
            "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns",
            "Readonly", "RTK", "Server", "SMTPPort", "SMTPServer", "SSLMode", "SSLServerCert", "Tables",
            "Timeout", "UIDMode", "UpperCaseIdentifiers", "User", "UserDefinedViews", "Verbosity", "Views"
        };

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

            // Handle rendering for PropertyGrid and preserve category-based sorting
            System.Windows.Forms.Control c = context == null ? null : context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
            if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
                System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
                if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
                    return props;
            }

            return props.Sort(orderedNames);
        }
    }
}
