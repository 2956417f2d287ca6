using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Orders the connection settings in a property grid in the order of the builder's Keys,
  /// unless the grid is sorted alphabetically.
  /// </summary>
  internal class ConnectionStringBuilderConverter : ExpandableObjectConverter {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
      PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);

      System.Windows.Forms.Control c = context == null ? null : context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Control;
      if (c != null && c.Parent is System.Windows.Forms.PropertyGrid) {
        System.Windows.Forms.PropertyGrid pGrid = (System.Windows.Forms.PropertyGrid)c.Parent;
        if (pGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
          return props;
      }

      // A setting's property is found by its DisplayName, which is its key.
      List<string> order = new List<string>();
      QuickBooksOnlineConnectionStringBuilder builder = value as QuickBooksOnlineConnectionStringBuilder;
      if (builder != null) {
        foreach (string key in builder.Keys) {
          foreach (PropertyDescriptor prop in props) {
            if (key.Equals(prop.DisplayName, StringComparison.OrdinalIgnoreCase)) {
              order.Add(prop.Name);
            }
          }
        }
      }
      return props.Sort(order.ToArray());
    }
  }
}
