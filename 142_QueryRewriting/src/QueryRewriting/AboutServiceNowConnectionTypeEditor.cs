/*
 * Backs the About property in a designer property grid: editing it builds a product page address
 * from license details, opens that address with the system's default handler, and returns a fixed
 * product string as the new value. The base class does all of this, and the subclass only passes
 * code 0 into it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using Microsoft.Win32;
using QueryRewriting;

namespace QueryRewriting {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutEditorBase : System.Drawing.Design.UITypeEditor {
  public object OpenAboutPage(int code, System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
    int index = 0; string serial = null;
    try {
      // Any failure in the license lookup is swallowed, which leaves serial null and index 0, so
      // the page still opens with code letter A and an empty sno value.
      serial = QueryRewriting.LicenseManager.BuildLicenseMessage(code, null, ref index, ref serial, false);
    } catch (System.Exception) {}
    // Turns the index into an uppercase letter: 0 gives 'A' and 2 gives 'C'.
    char letter = ((char) (65 + index));
    string url = "http://www.vendor.example/about/?prod=BNN24A";
    url += "&code=" + letter + "&bld=9175&nodeid=" + PlatformInfo.J();
    url += "&sno=" + serial;
    Process.Start(url);
    return "CData ADO.NET Provider for ServiceNow 2024 [Build 9175]";
  }

  public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)  {
    // Modal style gives the grid an ellipsis button that calls EditValue; without a live instance
    // the base style is used instead.
    if(context != null && context.Instance != null) {
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    }
    return base.GetEditStyle(context);
  }
}

}

namespace System.Data.CData.ServiceNow {

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutServiceNowConnectionTypeEditor : AboutEditorBase { 
  public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
    return OpenAboutPage(0, context, provider, value);
  } 
}

}
