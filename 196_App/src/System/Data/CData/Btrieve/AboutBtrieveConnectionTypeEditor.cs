/*
 * Binds the about-page editor to the connection's About property: editing the value calls
 * OpenAboutPage with product id 0 and passes the designer's context, provider and value through
 * unchanged.
 */
using System;
using System.Data.CData.Btrieve;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing.Design;


using App.Networking;

namespace System.Data.CData.Btrieve {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutBtrieveConnectionTypeEditor : AboutPageEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return base.OpenAboutPage(0, context, provider, value);
    }
  }
}
