using DataProvider;
using System.Data.CData.AmazonS3;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using System;

namespace DataProvider {
	/// <summary>
	/// Editor for the AmazonS3Connection class.
	/// <see cref="AmazonS3Connection"/>
	/// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class ProductInfoEditor : UITypeEditor
	{
        public object OpenProductPage(int code, ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            int _0 = 0;
            string sno = null;
            try {
                // Failures while reading the license are swallowed. The page still opens, with _0
                // left at 0 and an empty or null serial.
                sno = LicenseManager.GetLicenseMessageForCode(code, null, ref _0, ref sno, false);
            } catch (Exception) {}
			// The numeric code from the license lookup becomes a letter: 0 gives 'A', 2 gives 'C'.
			char tlc = (char) ('A' + _0);
			string url = "http://www.provider-vendor.example/about/?prod=SXN24A" + "&code=" + tlc + "&bld=9175&nodeid=" + NodeIdentity.GetNodeId() + "&sno=" + sno;
            // This opens the URL with the shell's default handler. It returns the fixed About
            // text, so the property value does not change.
            System.Diagnostics.Process.Start(url);         
            return "CData ADO.NET Provider for Amazon S3 2024 [Build 9175]";
		}

	/// <summary>
	/// Gets a value indicating the editor style used by the
	/// <see cref="System.Drawing.Design.UITypeEditor.EditValue(ITypeDescriptorContext,IServiceProvider,Object)"/>
	/// method.
	/// </summary>
	/// <param name="context">
	/// An <see cref="ITypeDescriptorContext"/> that can be used to gain
	/// additional context information.
	/// </param>
	/// <returns>
	/// A <see cref="UITypeEditorEditStyle"/> enumeration value indicating the
	/// provided editing style.
	/// </returns>
	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
	    // The modal style applies only when there is an instance to edit. Otherwise the base style
	    // is used.
	    if (context != null && context.Instance != null) return UITypeEditorEditStyle.Modal;
		return base.GetEditStyle(context);
	}

    }
}
