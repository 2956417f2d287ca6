/*
 * Expandable converter that lists a connection-string builder's sub-properties in a fixed order,
 * unless the hosting PropertyGrid is set to alphabetical sorting, in which case the properties
 * come back unsorted.
 */
using System;
using System.ComponentModel;

namespace SelneVio.Square {
    public class SquareConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            // The attributes passed in filter the properties, and the result is what gets sorted
            // or returned below.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

            // Handle rendering for PropertyGrid and preserve category-based sorting
            System.Windows.Forms.Control c = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
            // The grid is found as the parent of the control that the editor service resolves to;
            // when there is no such control or parent grid, the fixed order is applied.
            if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
                System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
                // Otherwise, Sort places the listed names first in the given order (cache,
                // firewall, logging, connection, OAuth and proxy settings, then Location and
                // Tables), and any unlisted property follows alphabetically.
                if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
                    return props;
            }

            // Sort the property descriptors in the given order
            return props.Sort(new string[] {

                "AutoCache",
                "CacheConnection",
                "CacheLocation",
                "CacheMetadata",
                "CacheProvider",
                "Offline",
                "QueryCache",
                "FirewallPassword",
                "FirewallPort",
                "FirewallServer",
                "FirewallType",
                "FirewallUser",
                "Logfile",
                "MaxLogFileSize",
                "Verbosity",
                "Other",
                "Readonly",
                "SSLServerCert",
                "Timeout",
                "CallbackURL",
                "OAuthClientId",
                "OAuthClientSecret",
                "ProxyAuthScheme",
                "ProxyAutoDetect",
                "ProxyPassword",
                "ProxyPort",
                "ProxyServer",
                "ProxySSLType",
                "ProxyUser",
                "Location",
                "Tables"
            });

        }
    }
}
