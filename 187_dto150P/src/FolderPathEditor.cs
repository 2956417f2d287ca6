using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace dto150P {
  /// <summary>
  /// Modal editor that fills a setting with a folder path chosen in a folder dialog.
  /// </summary>
  internal class FolderPathEditor : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      FolderBrowserDialog dialog = new FolderBrowserDialog();
      // A cancelled dialog leaves the old value unchanged.
      return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
    }
  }
}
