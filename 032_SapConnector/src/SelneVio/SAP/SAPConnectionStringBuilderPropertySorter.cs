using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelneVio.SAP {
  /// <summary>
  /// Puts the settings of SAPConnectionStringBuilder into a fixed display order unless the grid is
  /// set to alphabetical sorting: the default property first, then the settings category by category
  /// (Authentication, Caching, Firewall, Logging, Misc and uncategorised, Proxy, Schema, Security),
  /// by name within each.
  /// </summary>
  public class SAPConnectionStringBuilderPropertySorter : ExpandableObjectConverter {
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
        "ConnectionType",
        "Client",
        "Group",
        "Host",
        "Location",
        "MessageServer",
        "Password",
        "RFCUrl",
        "SystemId",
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
        "Charset",
        "Destination",
        "EndianType",
        "GatewayHost",
        "GatewayService",
        "InitialValueMode",
        "Language",
        "MaxRows",
        "Other",
        "Pagesize",
        "Readonly",
        "ReadTableFunction",
        "SSLCert",
        "SystemNumber",
        "Timeout",
        "UseUnicodeRFC",
        "ProxyAuthScheme",
        "ProxyAutoDetect",
        "ProxyPassword",
        "ProxyPort",
        "ProxyServer",
        "ProxySSLType",
        "ProxyUser",
        "Tables",
        "SNCLibPath",
        "SNCMode",
        "SNCName",
        "SNCPartnerName",
        "SNCQop"
      });
    }
  }
}
