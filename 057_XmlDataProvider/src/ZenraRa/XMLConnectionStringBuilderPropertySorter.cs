using System;
using System.ComponentModel;

namespace ZenraRa {
    /// <summary>
    /// Orders connection settings in a property grid by a fixed list, unless the grid is sorted
    /// alphabetically. Names not in the list follow alphabetically.
    /// </summary>
    public class XMLConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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

            // Sort the property descriptors in the given order
            return props.Sort(new string[] {
                "URI",
                "AuthScheme",
                "User",
                "Password",
                "DataModel",
                "XPath",
                "XMLFormat",
                "FlattenArrays",
                "FlattenObjects",
                "Location",
                "Tables",
                "Views",
                "AutoCache",
                "CacheConnection",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "CacheTolerance",
                "Offline",
                "FirewallType",
                "FirewallServer",
                "FirewallPort",
                "FirewallUser",
                "FirewallPassword",
                "ProxyAutoDetect",
                "ProxyServer",
                "ProxyPort",
                "ProxyAuthScheme",
                "ProxyUser",
                "ProxyPassword",
                "ProxySSLType",
                "Logfile",
                "MaxLogFileSize",
                "Verbosity",
                "Other",
                "Readonly",
                "Timeout"
            });
        }
    }
}
