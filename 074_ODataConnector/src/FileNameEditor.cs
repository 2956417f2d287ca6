/*
 * Lets a property grid edit a value by choosing a file in an open-file dialog, and keeps the old
 * value when the dialog is cancelled.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace ODataConnector
{
    internal class FileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid show a button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Turned off so that a name for a file that does not exist yet can be entered.
            dialog.CheckFileExists = false;
            DialogResult dialogResult = dialog.ShowDialog();
            object result;
            bool cancelled = !(dialogResult == DialogResult.OK);
            if (!cancelled)
            {
                result = dialog.FileName;
            }
            else
            {
                // Any result other than OK, such as Cancel, returns the incoming value, so the
                // property stays as it was.
                result = value;
            }
            return result;
        }
    }
}
