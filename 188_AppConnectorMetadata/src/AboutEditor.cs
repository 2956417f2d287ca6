/*
 * Opens a web page whose query string carries a letter derived from a license lookup, a node id
 * and a serial, then returns a fixed description; GetEditStyle asks for a modal editor only when
 * it gets a context that has an instance.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace App.Connector.Metadata
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutEditor : UITypeEditor
  {
    public Object OpenAboutPage(int productId, ITypeDescriptorContext context, IServiceProvider provider, Object val) {
      int daysLeft = 0;
      string serial = null;
      try{
        serial = LicenseValidator.ResolveLicenseKey(productId, null, ref daysLeft, ref serial, false);
      }catch(Exception){}

      // The letter is 'A' shifted by daysLeft, so 0 gives 'A' and 3 gives 'D'; if the lookup
      // throws, daysLeft stays 0 and serial stays null, which adds an empty sno value.
      char class_ = (char)('A' + daysLeft);
      string url = "http://www.vendor.example/about/?prod=FFN20A";
      url = url + "&code=" + class_ + "&bld=7703&nodeid=" + ProductInfo.GetNodeId() + "&sno=" + serial;
      System.Diagnostics.Process.Start(url);
      return "CData ADO.NET Provider for Dynamics 365 Finance and Operations 2020 [Build 7703]";
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if(context != null && context.Instance != null) {
         return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
