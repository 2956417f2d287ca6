using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ZenraRa {
    /// <summary>
    /// Modal editor that fills a setting with a file path from an open-file dialog.
    /// </summary>
    public class FileSelector : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            var dialog = new OpenFileDialog();
            // Lets the user name a file that does not exist yet.
            dialog.CheckFileExists = false;
            var result = dialog.ShowDialog();

            // A cancelled dialog leaves the old value unchanged.
            return (result == DialogResult.OK) ? dialog.FileName : value;
        }
    }
}
