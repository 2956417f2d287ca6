/*
 * Checks that a request can be made. It requires an API key containing '-' and an OAuth access
 * token, derives the data center from the text after the key's last '-', and asks for the id of a
 * single list. If that request succeeds the output success is "true". Any UgQ raised is rethrown
 * as TestConnectionException with the same message.
 */
using System;

namespace dorvaTor {
	/// <summary>
	/// Tests the connection to the service.
	/// </summary>
	internal class UPg : UMo, FS {
		#region INTERFACE FUNCTION IRA
		public void YG(Ugx _out) {
			
			L = _out.oo();
			UMk.H(_out, L);
			
			String apikey = L.GetAttr("apikey");
			
			if(Uni.MB(apikey)){
				throw new UgQ("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");
			}

			if (apikey.IndexOf('-') == -1){
				throw new UgQ("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");
			}

			if(Uni.MB(L.GetAttr("oauthaccesstoken"))) {
				throw new UgQ("TestConnectionException", "The OAuth Token is required to retrieve data from MailChimp.");
			}	
			
			String dataCenter = "";
			
			try {
				dataCenter = UlQ.y(apikey, apikey.LastIndexOf('-') + 1);
			} catch (Exception e) {
				throw new UgQ("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");
			}
			
			L.SetAttr("datacenter", dataCenter);
			
			L.SetAttr("resource", "lists");
			L.SetAttr("xpath", "lists");
			L.SetAttr("fields", "lists.id");
			L.SetAttr("columns", "id");
			L.SetAttr("columnxpaths", "id");
			L.SetAttr("aggregates", "");
			L.SetAttr("aggregatexpaths", "");
			// Only one list id is requested.
			L.SetAttr("count", "1");
						
			try {
				
				_out.VS(new UkV(), L);
				
				_out.VY("success", "true");
				_out.oS();
			
			} catch(UgQ e){
				throw new UgQ("TestConnectionException", e.Message);
			}
		}
		
		public String Ra() {
			Ull sb = new Ull();
			sb.SU("<rsb:info                     desc='Test the connection to MailChimp.'>");
			sb.SU("<output name='success'        desc='Whether the test was successful or not.' />");
			sb.SU("</rsb:info>");
			string mstrRet = sb.ToString();
			return mstrRet;
		}
	    #endregion
	}
}
