using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelneVio {
  /// <summary>
  /// Modal editor that fills a setting of a SelneVio.* builder with a file path picked in an
  /// open-file dialog.
  /// </summary>
  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      var dialog = new OpenFileDialog();
      // Lets the user name a file that does not exist yet, such as a log file to be created.
      dialog.CheckFileExists = false;
      DialogResult result = dialog.ShowDialog();
      // Cancelling keeps the current value.
      return result == DialogResult.OK ? dialog.FileName : value;
    }
  }
}
