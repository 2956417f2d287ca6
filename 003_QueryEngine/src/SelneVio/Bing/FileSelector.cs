/*
 * Modal property editor that lets the user pick a file path through an open-file dialog.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelneVio.Bing {
  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      var dialog = new OpenFileDialog();
      // Accepts a path to a file that does not exist yet.
      dialog.CheckFileExists = false;
      DialogResult result = dialog.ShowDialog();
      if (result == DialogResult.OK) {
        return dialog.FileName;
      } else {
        // Cancelling, or any result other than OK, keeps the current value.
        return value;
      }
    }
  }
}
