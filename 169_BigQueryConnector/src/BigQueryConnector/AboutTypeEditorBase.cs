/*
 * Backs a design-time property editor whose edit action opens a product web page built from
 * license build info and returns a fixed about string as the edited value; derived editors call
 * ShowAbout from EditValue.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace BigQueryConnector {
	[ComVisible(false)]
	public class AboutTypeEditorBase : UITypeEditor {
		//-- UITypeEditor

		/// <exclude/>
		public object ShowAbout(int productCode, System.ComponentModel.ITypeDescriptorContext context, IServiceProvider service, object value){
			int sst = 0;
			string instanceUid = null;
			try{
				instanceUid = LicenseValidator.GetBuildInfo(productCode, null, ref sst, ref instanceUid, false);
			} catch (System.Exception e){}
			// The status code becomes a letter offset from 'A': 0 gives 'A', 1 gives 'B'; if the
			// lookup throws, it stays 0.
			char b = (char) (65 + sst);
			string webPage = "http://www.product-vendor.example/about/?prod=DBN24A";
			webPage += "&code=" + b + "&bld=9175&nodeid=" + NodeInfo.GetNodeId() + "&sno=" + instanceUid;
			System.Diagnostics.Process.Start(webPage);
			return "CData ADO.NET Provider for Google BigQuery 2024 [Build 9175]";
		}

		/// <exclude/>
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context){
			if(context == null || context.Instance == null) {
				return base.GetEditStyle(context);
			} else {
				return UITypeEditorEditStyle.Modal;
			}
		}
}
}
