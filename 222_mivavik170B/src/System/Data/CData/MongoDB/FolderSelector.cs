namespace System.Data.CData.MongoDB {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Windows.Forms;

  /// <summary>
  /// Modal editor that fills a MongoDBConnectionStringBuilder setting with a folder path picked in
  /// a folder browser.
  /// </summary>
  internal class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      FolderBrowserDialog dialog = new FolderBrowserDialog();
      // Cancelling keeps the current value.
      return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
    }
  }
}
