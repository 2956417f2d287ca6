using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelneVio.Email {
  /// <summary>
  /// Puts the settings of EmailConnectionStringBuilder into a fixed display order unless the grid is
  /// set to alphabetical sorting: the default property first, then the settings category by category
  /// (Authentication, Caching, Firewall, Logging, Misc and uncategorised, Other, Proxy, Schema, SMTP
  /// Configuration), by name within each.
  /// </summary>
  public class EmailConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
        "Protocol",
        "Password",
        "Port",
        "Server",
        "User",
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
        "EmailService",
        "KeepAlive",
        "Other",
        "Readonly",
        "SSLCert",
        "Timeout",
        "UIDMode",
        "ListMailboxes",
        "ProxyAuthScheme",
        "ProxyAutoDetect",
        "ProxyPassword",
        "ProxyPort",
        "ProxyServer",
        "ProxySSLType",
        "ProxyUser",
        "Location",
        "Tables",
        "SMTPPort",
        "SMTPServer"
      });
    }
  }
}
