/*
 * Backs the About property's editor: it asks U.W for a serial and a code, builds a query with
 * them, opens it through Process.Start, and returns the fixed product text. Failures in U.W are
 * swallowed, leaving code 0 and a null serial.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace fi240Q {

  [ComVisible(false)]
  public class AboutTypeEditor : UITypeEditor {

    /// <summary>
    /// Opens the product web page and returns the product description.
    /// </summary>
    public object OpenAboutPage(int productIndex, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int code = 0;
      string serial = null;
      try {
        serial = U.W(productIndex, null, ref code, ref serial, false);
      } catch (Exception) {
      }
      // Example: code 0 gives 'A' and code 2 gives 'C'. A null serial adds nothing after sno= in
      // string.Concat.
      char codeChar = (char)(65 + code);
      string url = "http://www.vendor.example/about/?prod=FIN24A";
      url = string.Concat(new object[] { url, "&code=", codeChar, "&bld=9175&nodeid=", W.K(), "&sno=", serial });
      Process.Start(url);
      object ret = "CData ADO.NET Provider for Apache Hive 2024 [Build 9175]";
      return ret;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // The modal editor is used only when there is an instance to edit.
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
