/*
 * Implements the designer editor behind a product's About property. Edit requests launch a product
 * page in the default handler and return the fixed about text, while GetEditStyle asks for a modal
 * editor only when there is a component instance. Derived editors such as the REST one pass their
 * product number to ShowAbout.
 */
using System;
using System.Data.Common;
using dwo240f;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Data.CData.REST;
using System.Runtime.InteropServices;


#region dwo240f

namespace dwo240f {
[ComVisible(false)]
    public class AboutEditorBase : System.Drawing.Design.UITypeEditor
    {
        public object ShowAbout(int product, System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            int code = 0;
            string serial;
            serial = null;
            try
            {
                // A failing lookup is ignored, leaving serial null and code 0 unless T.K set them
                // first.
                serial = dwo240f.T.K(product, null, ref code, ref serial, false);
            }
            catch (Exception)
            {
            }

            // The numeric code is sent as a letter offset from 'A'. For example, code 0 gives 'A'
            // and code 2 gives 'C'.
            char codeChar = (char)('A' + code);
            string url = "http://www.cdata.example/about/?prod=DWN24A";
            object retval;
            url += "&code=" + codeChar + "&bld=" + 9175 + "&nodeid=" + dwo240f.E.P() + "&sno=" + serial;
            // Process.Start opens the URL with the system's default handler.
            System.Diagnostics.Process.Start(url);
            // The incoming value is ignored, and the fixed text is returned as the edited value.
            retval = (object)"CData ADO.NET Provider for REST 2024 [Build 9175]";
            return retval;
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            System.Drawing.Design.UITypeEditorEditStyle retval;
            // Modal only when both context and its Instance exist. Otherwise the base UITypeEditor
            // style is used.
            if (context != null && context.Instance != null)
                retval = System.Drawing.Design.UITypeEditorEditStyle.Modal;
            else
                retval = base.GetEditStyle(context);
            return retval;
        }

    }

}

#endregion
