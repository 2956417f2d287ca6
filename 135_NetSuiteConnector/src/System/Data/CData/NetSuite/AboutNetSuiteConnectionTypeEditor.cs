/*
 * Type editor for the connection's About property: it calls the base page launcher with product
 * index 0 and returns the description string it produces.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace System.Data.CData.NetSuite {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutNetSuiteConnectionTypeEditor : NetSuiteConnector.AboutUrlEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      object ao = ShowAboutPage(0, context, provider, value);
      return ao;
    }
  }
}
