/*
 * A property-grid editor base that opens an about web page when its property button is used. It
 * first asks LicenseManager for license text, then builds a query string from a letter derived
 * from num, a LicenseUtil.w value and the serial number. The string it returns becomes the
 * property value.
 */
using System;
using System.Diagnostics;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DataProviderCore
{
    [ComVisible(false)]
    public class AboutTypeEditorBase : UITypeEditor
    {
        public object OpenAboutPage(int licenseId, ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            int num = 0;
            string serialNumber = null;
            try
            {
                // Any exception here is swallowed so the page still opens; num stays 0 unless the
                // call set it first.
                serialNumber = LicenseManager.GetLicenseText(licenseId, null, ref num, ref serialNumber, false);
            }
            catch (Exception)
            {
            }
            // Turns num into a letter counting from 'A': 0 gives 'A' and 2 gives 'C'.
            char c = Convert.ToChar(65 + num);
            string text = "http://www.provider.example/about/?prod=" + "DTN24A" + "&code=" + c + "&bld=9175&nodeid=" + LicenseUtil.w() + "&sno=" + serialNumber;
            Process.Start(text);
            return "CData ADO.NET Provider for Microsoft SharePoint Excel 2024 [Build 9175]";
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            UITypeEditorEditStyle result;
            // A modal style is requested only when the grid supplies a real instance, so EditValue
            // runs from a button.
            if (context != null && context.Instance != null)
            {
                result = UITypeEditorEditStyle.Modal;
            }
            else
            {
                result = base.GetEditStyle(context);
            }
            return result;
        }
    }
}
