using System;
using System.ComponentModel;

namespace SelneVio.PowerShell
{
  /// <summary>
  /// Orders the connection settings in a property grid by a fixed list, category by category,
  /// unless the grid is sorted alphabetically.
  /// </summary>
  public class PowerShellConnectionStringBuilderPropertySorter : ExpandableObjectConverter
  {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

      // The editor service is asked for as a Control so its parent grid can be found. Outside a
      // property grid the fixed order is always used.
      System.Windows.Forms.Control c = context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      if (c != null && c.Parent is System.Windows.Forms.PropertyGrid)
      {
        System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
        if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
          return props;
      }

      // Names not listed here follow the listed ones in alphabetical order.
      return props.Sort(new string[] {
        "ASPNetImpersonation",
        "User",
        "Password",
        "Host",
        "Port",
        "Protocol",
        "ScriptLocation",
        "ExecuteQuery",
        "AutoCache",
        "CacheConnection",
        "CacheLocation",
        "CacheMetadata",
        "Offline",
        "QueryCache",
        "FirewallAutoDetect",
        "FirewallHost",
        "FireWallPassword",
        "FirewallPort",
        "FirewallType",
        "FireWallUser",
        "SSHAcceptServerKey",
        "SSHAuthMode",
        "SSHCertStore",
        "SSHCertStorePassword",
        "SSHCertStoreType",
        "SSHCertSubject",
        "SSHCompressionAlgorithms",
        "Logfile",
        "MaxLogFileSize",
        "Verbosity",
        "Other",
        "Readonly",
        "Timeout",
        "Location",
        "Tables"
      });
    }
  }
}
