using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelneVio {
  /// <summary>
  /// Modal editor that fills a setting of a SelneVio.* builder with a folder path picked in a
  /// folder browser.
  /// </summary>
  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      var dialog = new FolderBrowserDialog();
      DialogResult result = dialog.ShowDialog();
      // Cancelling keeps the current value.
      return result == DialogResult.OK ? dialog.SelectedPath : value;
    }
  }
}
