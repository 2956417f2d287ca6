/*
 * Property-grid editor that opens a modal file dialog and returns the chosen path, or the previous
 * value when the dialog is cancelled.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Identity {
  internal class FilePathEditor : UITypeEditor {

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      // CheckFileExists is turned off so that a path to a file that does not exist yet can still
      // be picked.
      OpenFileDialog dialog = new OpenFileDialog(); dialog.CheckFileExists = false;
      DialogResult dialogResult = dialog.ShowDialog(); Object result;
      if (dialogResult == DialogResult.OK) {
        result = dialog.FileName;
      } else {
        result = value;
      }
      return result;
    }

  }
}
