using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace dto150P {
  /// <summary>
  /// Modal editor that fills a setting with a file path from an open-file dialog.
  /// </summary>
  internal class FilePathEditor : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      OpenFileDialog dialog = new OpenFileDialog();
      // Lets the user name a file that does not exist yet.
      dialog.CheckFileExists = false;
      // A cancelled dialog leaves the old value unchanged.
      return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
    }
  }
}
