using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Modal editor that fills a setting with a file path from an open-file dialog.
  /// </summary>
  internal class FileLocationEditor : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.CheckFileExists = false;
      DialogResult result = dialog.ShowDialog();
      return (result == DialogResult.OK) ? dialog.FileName : value;
    }
  }
}
