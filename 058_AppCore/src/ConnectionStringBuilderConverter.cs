namespace App {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Windows.Forms;

    /// <summary>
    /// Orders a connection-string builder's settings in the property grid as the builder's own
    /// keyword list (Keys) gives them, unless the grid is sorted alphabetically.
    /// </summary>
    internal class ConnectionStringBuilderConverter : ExpandableObjectConverter {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, attributes);
            // Outside a property grid the builder's order is always used.
            Control c = context == null ? null : context.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as Control;
            if (c != null && c.Parent is PropertyGrid && ((PropertyGrid)c.Parent).PropertySort == PropertySort.Alphabetical) {
                return props;
            }
            DbConnectionStringBuilder builder = value as DbConnectionStringBuilder;
            if (builder == null) {
                return props;
            }
            // Keys holds display names; each is matched to the property that shows it. Properties
            // not named there follow the listed ones.
            List<string> order = new List<string>();
            foreach (string keyword in builder.Keys) {
                foreach (PropertyDescriptor property in props) {
                    if (string.Equals(property.DisplayName, keyword, StringComparison.OrdinalIgnoreCase)) {
                        order.Add(property.Name);
                        break;
                    }
                }
            }
            return props.Sort(order.ToArray());
        }
    }
}
