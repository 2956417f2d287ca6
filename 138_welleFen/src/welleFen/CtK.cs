using System;
using System.Threading;

namespace welleFen
{
	/// <summary>
	/// Deletes CRM2011 Entity.
	/// </summary>
	internal class CtK : Ctp , Vp
	{
		#region global variables & constants
		bool m_bwithinResponseBody = false;
		CRl m_conn;
		private static string c_DeleteEntityBody = "\n  <soap:Body>\n      <Delete xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n        <entityName>{0}</entityName>\n        <id>{1}</id>\n      </Delete>\n   </soap:Body>\n</soap:Envelope>";
		#endregion

		#region GetInputDefinition for delete
//%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
		/// <summary>
		/// Gets the input definition for CRM Delete Record.
		/// </summary>
		/// <returns>The input definition for CRM Delete Record as a string</returns>
		/// <since>CS 5.1.0</since>
		public string Yh()
		{
			CmV __strb = new CmV();
			__strb.Jk("<rsb:info" +
				"             desc='Deletes a given entity.'>");
			__strb.Jk(Cty.u);
			__strb.Jk("<input name='id'      desc='Id of the item that is being deleted.' required='true' />" +
				
				"<input name='entityset'      desc='Id of the item that is being deleted.' required='true' />" +
				
				"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
				"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. " +
				"This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE," +
				"FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
				"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
        "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
        "");
      __strb.Jk("<output name='success'  desc='Whether or not the entity was deleted.' />");
			__strb.Jk("<output name='id'       desc='Id of the deleted entity.' />");
			__strb.Jk("</rsb:info>");
			string __s = __strb.ToString();
			return __s;
		}//Yh
		#endregion

		#region Send to web service for delete
//%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
		/// <summary>
		/// Send the delete request to the CRM server.
		/// </summary>
		/// <param name="connExecute">Used to sned Soap request to server.</param>
		/// <since>CRM2011V1.1</since>
		public void cB(CRl connExecute)
		{
			this.m_conn = connExecute;
			this.K(connExecute);
			this.ExecuteDelete(connExecute);
		}
		/// <summary>
		/// Prepare soap request and call method to send soap request the CRM server.
		/// </summary>
		/// <param name="connExecute">Used to sned Soap request to server.</param>
		/// <since>CRM2011V1.1</since>
		protected internal void ExecuteDelete(CRl connExecute)
		{
			string string_queryValue = connExecute.Vc(CtX.wx);

			if (!CEt.Kj(string_queryValue))
			{
				throw CGG.g("CoreException", "The Id attribute is null or empty", new System.Object[] { });
			}
			string string_method = Ctp.r(this.G);
			string str_entity = string.Format(c_DeleteEntityBody, Cty.a(connExecute.Vc(CtX.R)), string_queryValue);

			if (w)
			{
        this.D(Ctp.H(cjn, string_method, Ctp.a("Delete", false), str_entity));
				return;
			}
			else
			{
        this.D(Cty.j(cjn, null, string_method, this.q(connExecute.Vc(CtX.H), "Delete", string_method, false) + str_entity));
				return;

			}
		}//ExecuteDelete
		#endregion

		#region Method for XMl parsing and setting value in output section of datastore
//%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
		/// <summary>
		/// parse the XML response from web service
		/// </summary>
		/// <param name="strURI">URI of the element</param>
		/// <param name="strLocalName">name of the element without the namespace designation</param>
		/// <param name="strName">name of the element with its namespace designation</param>
		/// <param name="empty">true if the element is empty</param>
		/// <since>CRM2011V1.0</since>
		public override void m(string strURI, string strLocalName, string strName, bool empty)
		{
			try
			{
				this.SetXMLResponceOutput(this.p.ToString(), cjl, cjk.ToString());

				base.m(strURI, strLocalName, strName, empty);
			}
			catch (Exception e)
			{
				if (CEt.Kj(cji))
					this.cji = CEt.JG("The XML could not be parsed: {0}", new string[] { CEt.tb(e) });
			}
		}//m

//%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
		/// <summary>
		/// Set the out put response attribute with true or false
		/// </summary>
		/// <param name="strparsedXMLResponse">xml response string</param>
		/// <param name="str_RequestType">RequestType string</param>
		/// <param name="str_ResponceType">ResponceType string</param>
		/// <since>CRM2011V1.0</since>
		protected internal void SetXMLResponceOutput(string strparsedXMLResponse, string str_RequestType, string str_ResponceType)
		{
			if (strparsedXMLResponse.ToLower().Equals("/envelope/body/deleteresponse"))
			{
				//Set success to true handle multiple transaction                
				m_bwithinResponseBody = true;
				this.m_conn.wX(CtX.wx, this.m_conn.Vc(CtX.wx));
				this.m_conn.wX("success", "true");
				this.m_conn.pi();
			}
			else if (strparsedXMLResponse.ToLower().Equals(CtX.bH))
			{
				if (m_bwithinResponseBody == false)
				{
					//Set success to false handle multiple transaction                            
					this.m_conn.wX("success", "false");
					this.m_conn.pi();
				}
			}

		}//SetXMLResponceOutput
		#endregion

	}//class specific to Delete request
}//namespace
