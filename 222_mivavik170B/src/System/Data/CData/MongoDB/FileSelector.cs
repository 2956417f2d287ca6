namespace System.Data.CData.MongoDB {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Windows.Forms;

  /// <summary>
  /// Modal editor that fills a MongoDBConnectionStringBuilder setting with a file path picked in an
  /// open-file dialog.
  /// </summary>
  internal class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      OpenFileDialog dialog = new OpenFileDialog();
      // Lets the user name a file that does not exist yet, such as a log file to be created.
      dialog.CheckFileExists = false;
      // Cancelling keeps the current value.
      return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
    }
  }
}
