using System;
using System.ComponentModel;

namespace dto150P {
  /// <summary>
  /// Orders the connection settings in a property grid by category, as the builder's properties
  /// declare them, unless the grid is sorted alphabetically.
  /// </summary>
  internal class ConnectionStringConverter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(value, attributes);

      // Outside a property grid the fixed order is always used.
      System.Windows.Forms.Control c = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
        if (((System.Windows.Forms.PropertyGrid)c.Parent).PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
          return props;
      }

      return props.Sort(new string[] {
        "AuthScheme",
        "Password",
        "SharePointEdition",
        "URL",
        "User",
        "AutoCache",
        "CacheConnection",
        "CacheLocation",
        "CacheMetadata",
        "Offline",
        "QueryCache",
        "File",
        "Folder",
        "Library",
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
