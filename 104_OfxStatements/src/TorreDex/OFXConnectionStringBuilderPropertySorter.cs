using System;
using System.ComponentModel;

namespace TorreDex {
    /// <summary>
    /// Orders the OFX connection settings in a property grid by category, as the builder's
    /// properties declare them, unless the grid is sorted alphabetically.
    /// </summary>
    public class OFXConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

            // Outside a property grid the fixed order is always used.
            System.Windows.Forms.Control c = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
            if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
                System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
                if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
                    return props;
            }

            // Sort the property descriptors in the given order
            return props.Sort(new string[] {
                "AccountId",
                "AccountType",
                "ApplicationId",
                "ApplicationVersion",
                "BankId",
                "BrokerId",
                "CCNumber",
                "ClientUID",
                "FIId",
                "FIOrganizationName",
                "FIUrl",
                "OFXPassword",
                "OFXUser",
                "OFXVersion",
                "AutoCache",
                "CacheConnection",
                "CacheLocation",
                "CacheMetadata",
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
                "IncludeDualTable",
                "LimitKeySize",
                "MapToInt",
                "MapToLongVarchar",
                "MapToWVarchar",
                "MaximumColumnSize",
                "Other",
                "PseudoColumns",
                "Readonly",
                "RTK",
                "SSLCert",
                "Timeout",
                "UpperCaseIdentifiers",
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
