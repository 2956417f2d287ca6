using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ZenraRa {
    /// <summary>
    /// Modal editor that fills a setting with a folder path chosen in a folder dialog.
    /// </summary>
    public class FolderSelector : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            DialogResult result = dialog.ShowDialog();
            // A cancelled dialog leaves the old value unchanged.
            return (result == DialogResult.OK) ? dialog.SelectedPath : value;
        }
    }
}
