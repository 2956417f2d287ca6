using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Modal editor that fills a setting with a folder path from a folder-browser dialog.
  /// </summary>
  internal class FolderLocationEditor : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      FolderBrowserDialog dialog = new FolderBrowserDialog();
      DialogResult result = dialog.ShowDialog();
      return (result == DialogResult.OK) ? dialog.SelectedPath : value;
    }
  }
}
