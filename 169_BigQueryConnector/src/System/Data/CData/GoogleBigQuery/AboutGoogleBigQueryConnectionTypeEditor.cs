/*
 * Supplies the editor for the connection's About property, passing product code 0 to the shared
 * ShowAbout routine and returning its fixed about text as the property value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ComponentModel;

namespace System.Data.CData.GoogleBigQuery {
	[ComVisible(false)]
	public class AboutGoogleBigQueryConnectionTypeEditor : global::BigQueryConnector.AboutTypeEditorBase {
		//-- UITypeEditor

		/// <exclude/>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value){
			object r = this.ShowAbout(0, context, provider, value);
			return r;
		}
	}
}
