using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelneVio.GoogleAnalytics {
  /// <summary>
  /// Puts the settings of GoogleAnalyticsConnectionStringBuilder into a fixed display order unless
  /// the grid is set to alphabetical sorting: the default property first, then the settings category
  /// by category (OAuth, Authentication, Caching, Firewall, JWT OAuth, Logging, Misc and
  /// uncategorised, Proxy, Schema), by name within each.
  /// </summary>
  public class GoogleAnalyticsConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
        "OAuthClientId",
        "OAuthClientSecret",
        "Profile",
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
        "OAuthJWTCert",
        "OAuthJWTCertPassword",
        "OAuthJWTCertSubject",
        "OAuthJWTCertType",
        "OAuthJWTIssuer",
        "OAuthJWTSubject",
        "Logfile",
        "MaxLogFileSize",
        "Verbosity",
        "DefaultFilter",
        "Other",
        "Pagesize",
        "Readonly",
        "SamplingLevel",
        "SSLCert",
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
    }
  }
}
