using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelneVio.ExactOnline {
  /// <summary>
  /// Puts the settings of ExactOnlineConnectionStringBuilder into a fixed display order unless the
  /// grid is set to alphabetical sorting: the default property first, then the settings category by
  /// category (Authentication, Caching, Firewall, Logging, Misc and uncategorised, OAuth, Proxy,
  /// Schema), by name within each.
  /// </summary>
  public class ExactOnlineConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
    public override Boolean GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes) {
      PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
      Control ctrl = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
      if (ctrl != null && ctrl.Parent is PropertyGrid && ((PropertyGrid)ctrl.Parent).PropertySort == PropertySort.Alphabetical) {
        // The alphabetical grid sorts the collection itself.
        return pdc;
      }
      // Listed names come first in this order; any others follow.
      return pdc.Sort(new String[] {
        "Division",
        "Region",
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
        "Other",
        "Readonly",
        "SSLCert",
        "Timeout",
        "OAuthCallbackURL",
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
