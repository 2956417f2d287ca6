/*
 * Modal property editor that lets the user pick a directory through a folder browser dialog.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelneVio.Bing {
  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      var dialog = new FolderBrowserDialog();
      DialogResult result = dialog.ShowDialog();
      if (result == DialogResult.OK) {
        // Only OK replaces the value with the chosen path; any other result returns the value
        // unchanged.
        return dialog.SelectedPath;
      } else {
        return value;
      }
    }
  }
}
