/*
 * Property-grid editor that shows a modal folder browser; OK returns the selected folder path and
 * any other result returns the incoming value.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Identity {
  internal class FolderPathEditor : UITypeEditor {

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      FolderBrowserDialog dialog = new FolderBrowserDialog(); DialogResult dialogResult = dialog.ShowDialog(); Object result;
      if (dialogResult == DialogResult.OK) {
        result = dialog.SelectedPath;
      } else {
        // Cancelling keeps the current property value rather than clearing it.
        result = value; 
      }
      return result;
    }
  }
}
