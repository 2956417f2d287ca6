/*
 * Shows the provider's About information when the About property is edited in a designer, passing
 * product number 0 and the edit arguments to AboutEditorBase.ShowAbout.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Web.UI.Design;

namespace System.Data.CData.REST
{
  [
  ComVisible (false),
  ]
  public class AboutRESTConnectionTypeEditor : dwo240f.AboutEditorBase
  {
    public override object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      object retval = ShowAbout(0, context, provider, value);
      return retval;
    }
  }
}
