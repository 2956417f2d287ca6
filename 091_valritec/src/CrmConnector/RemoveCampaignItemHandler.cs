/*
 * Builds a SOAP Execute request that removes an entity from a campaign out of
 * propertyname/propertyvalue pairs, then reads the reply to set a success output. ProcessRequest
 * stores the context in _results, picks out the campaign and entity ids, and rejects an empty id
 * before BuildRemoveRequest fills RemoveRequestTemplate and passes the envelope to p. While the
 * reply is parsed, HandleEndElement feeds each closing element to TrackEndElement, which writes
 * success through _results. For that reason ProcessRequest must run before any parse callback.
 * GetOperationDescriptor stands apart and returns the operation's input metadata as text.
 */
using System;

namespace CrmConnector
{
	internal class RemoveCampaignItemHandler : EntityOperationBase, IConnectorOperation
	{
		
		/// <summary>
		/// Set by ProcessRequest and read by TrackEndElement. It stays null until ProcessRequest
		/// runs, so a closing element handled before then throws inside HandleEndElement's try, and
		/// that exception can end up as the text in J.
		/// </summary>
		private IExecutionContext _results;
		
		/// <summary>
		/// Appends in a fixed order: the opening rsb:info tag, SoapHelper.A, the id and timeout
		/// inputs, the proxy and firewall groups, logfile, then the closing tag, which must stay
		/// last for the block to be well formed.
		/// </summary>
		public string GetOperationDescriptor()
		{
			StringAccumulator sb;
			sb = new StringAccumulator();

			sb.OC("<rsb:info                    desc='Remove campaignitem in list.'>");

			sb.OC(SoapHelper.A);

			sb.OC("<input name='campaignid'         desc='campaignid' />");
			sb.OC("<input name='entityid'       desc='entityid' />");
			sb.OC("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			
			 //proxy settings
			sb.OC("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
			+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
			+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
			+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
			+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
			+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.' "
			+" values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
			+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
			+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.' "
			+" values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");

			 // Firewall Settings
			sb.OC("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
			+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
			+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
			+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
			+ "<input name='firewall_type'     desc='The type of the firewall.'"
			+" values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

			// Logging
			sb.OC("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");

			sb.OC("");
			sb.OC("</rsb:info>");

			return sb.ToString();
		}
		
		public void ProcessRequest(IExecutionContext d)
		{
			this._results = d;
			S(d);
			
			// count bounds the loop below. With count 0 both ids stay empty and the campaign check
			// throws.
			int count = d.yP("propertyname");
	        string campaignId  = "";
	        string entityId        = "";
	        string batchTag    = "";
	        // Every pair is scanned and a later match overwrites an earlier one, so if campaignid
	        // appears twice the second value wins.
	        for (int i=0; i<count; i++)
	        {
	            // Names are lowercased before comparing, so CampaignId_Id, CAMPAIGNID and
	            // campaignid all match. The value comes from propertyvalue at the same index i,
	            // and a name matching neither id is skipped.
	            if (d.vX("propertyname", i).ToLower().Equals("campaignid_id")
	                || d.vX("propertyname", i).ToLower().Equals("campaignid"))
	                campaignId  = d.vX("propertyvalue", i);
	            else if (d.vX("propertyname", i).ToLower().Equals("entityid"))
	            	entityId        = d.vX("propertyvalue", i);
	        }
	        
			// The campaign id is checked first, so when both ids are missing only the
			// CampaignId_Id error is raised. A throw here means no request is built.
			if (AttributeHelper.dG(campaignId))
				throw ErrorFactory.j("RemoveCampaignItemException", "The CampaignId_Id is null or empty.");
			
			if (AttributeHelper.dG(entityId))
				throw ErrorFactory.j("RemoveCampaignItemException", "The EntityId is null or empty.");

			BuildRemoveRequest(d, campaignId, entityId, batchTag);
		}

		/// <summary>
		/// func is computed once from cem and used by whichever branch runs. In the else branch the
		/// template text is appended after R's output, and because the template closes
		/// soap:Envelope, that preceding text has to open it.
		/// </summary>
		protected internal void BuildRemoveRequest(IExecutionContext d, string campaignId, string entityId, string batchTag)
		{
			string func = F(cem);

			// The ids are escaped as XML text before they go into the template; they are expected
			// to be valid GUID text.
			string content = string.Format(RemoveRequestTemplate, System.Security.SecurityElement.Escape(campaignId),
				System.Security.SecurityElement.Escape(entityId));
			
			// cen alone picks the wrapper: A receives func, q("Execute", false) and the content as
			// separate arguments, while SoapHelper.Y receives the concatenated text.
			if (cen)
			{
				p(A(cel, func, q("Execute", false), content));
			}
			else
			{
				p(SoapHelper.Y(cel, null, func, R(d.yJ(AttributeName.r), "Execute", func, false) + content));
			}
		}

		/// <summary>
		/// Set only when the executeresponse end element is seen and not cleared in this class. It
		/// decides whether the AttributeName.qr end element writes success=false.
		/// </summary>
		private bool response = false;
		
		/// <summary>
		/// TrackEndElement runs before the base handler, with cej as it stands at that moment. An
		/// exception from either call is caught here. J is written only when AttributeHelper.dG
		/// accepts its current value; otherwise the exception is dropped and J is left unchanged.
		/// </summary>
		public override void HandleEndElement(string proto, string contentType, string charSet, bool isHeader)
		{
			try
			{
				TrackEndElement(cej.ToString(), H, O.ToString());
				base.HandleEndElement(proto, contentType, charSet, isHeader);
			}
			catch (Exception ex)
			{
				if (AttributeHelper.dG(this.J))
				{
					this.J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[] { AttributeHelper.hB(ex) });
				}
			}
		}

		/// <summary>
		/// Only p0 is used, and it is lowercased first, so /Envelope/Body/ExecuteResponse matches.
		/// That end writes success=true and calls UN on _results. The AttributeName.qr end writes
		/// success=false without calling UN, and only if no executeresponse ended before it. For
		/// example, a reply lacking ExecuteResponse yields success=false.
		/// </summary>
		protected internal void TrackEndElement(string p0, string p1, string p2)
		{
			if (p0.ToLower().Equals("/envelope/body/executeresponse"))
			{
				this.response = true;
				_results.vf("success", "true");
				_results.UN();
			}
			else if (p0.ToLower().Equals(AttributeName.qr)) {
				if (this.response == false)
				{
					_results.vf("success", "false");
				}
			}
		}

		/// <summary>
		/// {0} takes the campaign id and {1} the entity id, both typed as guid values. Because
		/// string.Format parses this text, any literal brace added to it has to be doubled.
		/// </summary>
		private static string RemoveRequestTemplate = "\n  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"b:RemoveItemCampaignRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:b=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n        <a:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <c:key>CampaignId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{0}</c:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <c:key>EntityId</c:key>\n            <c:value i:type=\"d:guid\" xmlns:d=\"http://schemas.microsoft.com/2003/10/Serialization/\">{1}</c:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>RemoveItemCampaign</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";

	}
}
