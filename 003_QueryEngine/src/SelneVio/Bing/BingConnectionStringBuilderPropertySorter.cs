/*
 * Orders connection-string properties for display in a property grid. When the grid is in
 * alphabetical mode, the properties come back unsorted and the grid orders them itself. Otherwise
 * they follow a fixed list of names.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelneVio.Bing {
  public class BingConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override Boolean GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes) {
      PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
      // The as cast yields null when the service is missing or is not a Control. That case, like a
      // parent that is not a PropertyGrid, leads to the fixed order.
      Control ctrl = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
      if (ctrl == null || !(ctrl.Parent is PropertyGrid) || ((PropertyGrid)ctrl.Parent).PropertySort != PropertySort.Alphabetical) {
        // Names in the list come first, in the listed order, and properties not named follow under
        // the collection's default sort. A listed name with no matching property has no effect.
        return pdc.Sort(new String []{
          "ApiKey",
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
          "SSLServerCert",
          "SupportEnhancedSQL",
          "Timeout",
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
      } else {
        // Alphabetical grid mode only: the grid applies its own sort.
        return pdc;
      }
    }
  }
}
