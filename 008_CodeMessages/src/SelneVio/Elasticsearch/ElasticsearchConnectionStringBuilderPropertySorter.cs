using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelneVio.Elasticsearch {
  /// <summary>
  /// Puts the settings of ElasticsearchConnectionStringBuilder into a fixed display order unless the
  /// grid is set to alphabetical sorting: the default property first, then the settings category by
  /// category (Authentication, Caching, Firewall, Logging, Misc and uncategorised, Proxy, Schema,
  /// SSL), by name within each.
  /// </summary>
  public class ElasticsearchConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
        "Server",
        "Password",
        "Port",
        "User",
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
        "FlattenArrays",
        "FlattenObjects",
        "MaxResults",
        "Other",
        "PageSize",
        "QueryPassthrough",
        "Readonly",
        "RowScanDepth",
        "ScrollDuration",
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
        "Tables",
        "SSLClientCert",
        "SSLClientCertPassword",
        "SSLClientCertSubject",
        "SSLClientCertType"
      });
    }
  }
}
