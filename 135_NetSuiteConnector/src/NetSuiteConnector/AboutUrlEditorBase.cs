/*
 * Property-grid editor base that looks up the installed serial number and edition, opens a web
 * page whose query string carries them with the build and node id, and returns a fixed product
 * description as the edited value. Editing is modal whenever the context has a target instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;

namespace NetSuiteConnector {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutUrlEditorBase : UITypeEditor {

    public object ShowAboutPage(int productIndex, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int editionIndex = 0;
      string serial = null;
      try {
        // Lookup errors are ignored, so the serial stays null and adds nothing after sno=, and the
        // edition index stays 0.
        serial = LicenseChecker.GetSerialNumber(productIndex, (Type)null, ref editionIndex, ref serial, false);
      } catch (Exception) { }

      // Edition index 0 gives 'A', and 2 gives 'C'.
      char code = (char)('A' + editionIndex);
      string url = "http://www.cdata.com/about/?prod=DNN24A"
        + "&code=" + code
        + "&bld=9175&nodeid=" + NodeIdProvider.GetNodeId()
        + "&sno=" + serial;
      Process.Start(url);
      object about = "CData ADO.NET Provider for NetSuite 2024 [Build 9175]";
      return about;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
