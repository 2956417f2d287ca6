/*
 * Expandable converter that sets the order in which nested properties appear in a property grid.
 * When the grid that hosts the editor is in alphabetical mode, the properties are returned as
 * found. Otherwise a fixed grouping order is applied.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;

namespace App.Identity {
  internal class PropertySortingConverter : System.ComponentModel.ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes) {
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
      // The editor service is treated as a Control only so that its parent grid can be reached; if
      // the service is absent or is not a Control, the cast gives null and the fixed order is
      // used.
      Control editorControl = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
      PropertyDescriptorCollection result;
      if (editorControl != null && (editorControl.Parent is PropertyGrid) && ((PropertyGrid)editorControl.Parent).PropertySort == PropertySort.Alphabetical) {
        result = properties;
      } else {
        // The listed names come first, in this order: authentication, caching, firewall, logging,
        // general driver options, proxy, and then Location and Tables. Names that are not in the
        // collection are skipped, and properties that are not listed follow in the collection's
        // default order.
        var propsSorted = properties.Sort(new String[]{
              "CallbackURL",
              "OAuthClientId",
              "OAuthClientSecret",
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
              "SSLServerCert",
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
              "Tables" });
        result = propsSorted; 
      }
      return result;
    }
  }
}
