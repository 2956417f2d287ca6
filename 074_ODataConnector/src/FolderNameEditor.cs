/*
 * Provides a folder-picking grid editor that works like the file editor, plus two attributes for
 * properties. ValueListAttribute carries the comma-separated text that DelimitedValuesConverter
 * splits into drop-down choices. PropertyMarkerAttribute carries no data.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ODataConnector
{
    internal class FolderNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            DialogResult dialogResult = dialog.ShowDialog();
            object result;
            bool cancelled = !(dialogResult == DialogResult.OK);
            if (!cancelled)
            {
                // Only an OK result replaces the value; on any other result the original value
                // comes back.
                result = dialog.SelectedPath;
            }
            else
            {
                result = value;
            }
            return result;
        }
    }

    /// <summary>
    /// AllowMultiple is false, so a property holds at most one of these. This matches the
    /// single-attribute lookup in DelimitedValuesConverter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class ValueListAttribute : Attribute
    {
        private string values;

        public string GetValue()
        {
            return this.values;
        }

        public ValueListAttribute(string values)
        {
            this.values = values;
        }
    }

    /// <summary>
    /// Has no members, so code can only test whether a property carries it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class PropertyMarkerAttribute : Attribute
    {
    }
}
