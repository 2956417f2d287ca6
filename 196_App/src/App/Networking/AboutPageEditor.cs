/*
 * Provides a design-time property editor that, when invoked, builds a query string from a license
 * status code, a node identity and a serial, hands it to Process.Start and returns a fixed
 * description string. GetEditStyle makes it a modal editor whenever there is an instance being
 * edited.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;

namespace App.Networking {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutPageEditor : UITypeEditor {
    public object OpenAboutPage(int productId, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int code = 0;
      string serial = null;
      try {
        serial = LicenseManager.BuildLicenseMessage(productId, null, ref code, ref serial, false);
      }
      catch (Exception) { }
      // The numeric code becomes one letter offset from 'A': code 0 gives 'A' and code 3 gives
      // 'D'; it stays 0 when the license call above throws.
      char codeLetter = (char)('A' + code);
      string url = "http://www.vendor.example/about/?prod=OBN22A"
        + "&code=" + codeLetter
        + "&bld=8322&nodeid=" + NodeIdentity.O()
        + "&sno=" + serial;
      Process.Start(url);
      return "CData ADO.NET Provider for Btrieve 2022 [Build 8322]";
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;
      return base.GetEditStyle(context);
    }
  }
}
