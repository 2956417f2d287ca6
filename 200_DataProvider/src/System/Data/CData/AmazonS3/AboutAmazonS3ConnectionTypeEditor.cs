using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
#if MONO
using System.Windows.Forms;
#else 
using System.Web.UI.Design;
#endif
using System.ComponentModel;
using DataProvider;
using System.Data.CData.AmazonS3;


namespace System.Data.CData.AmazonS3 {
	/// <summary>
	/// Editor for the AmazonS3Connection class.
	/// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class AboutAmazonS3ConnectionTypeEditor : ProductInfoEditor {
		/// <summary>
		/// Modifies the value.
		/// </summary>
		///<param name="context">The context.</param>
		///<param name="provider">The IServiceProvider.</param>
		///<param name="value">The value of the component.</param>
		///<returns>An object with the new information or null if an exception occurs.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			object ret = OpenProductPage(0, context, provider, value);
			return ret;
		}
	}
}
