/*
 * Sends a SOAP request of type RemoveItemCampaignRequest with the campaign and entity ids taken
 * from the call's property pairs, then reports success from the reply. ProcessRequest keeps the
 * context in _results, collects the two ids, throws when either is empty, and lets BuildRequest
 * fill RequestTemplate and pass the result to p. During parsing, HandleEndElement routes each
 * closing element through TrackEndElement, which needs _results to be set already.
 * GetOperationDescriptor returns the input metadata independently of this flow.
 */
using System;

namespace CrmConnector
{
	internal class RemoveCampaignItemLegacyHandler : OperationBase, IConnectorOperation
	{
		
		/// <summary>
		/// Assigned in ProcessRequest and used by TrackEndElement. If parsing callbacks arrive
		/// before ProcessRequest, the null reference throws inside HandleEndElement's try block.
		/// </summary>
		private IExecutionContext _results;
		
		/// <summary>
		/// The opening rsb:info tag comes first and SoapHelper.A sits right after it. Inputs follow
		/// in declaration order and the closing tag is appended last.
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
			
			// The loop runs from 0 to count - 1. A count of 0 leaves both ids empty, so the
			// campaign check below throws.
			int count = d.yP("propertyname");
	        string campaignId  = "";
	        string entityId        = "";
	        string batchTag    = "";
	        for (int i=0; i<count; i++)
	        {
	            // Matching ignores case: the name is lowercased and compared with campaignid_id or
	            // campaignid, otherwise with entityid. A repeated name overwrites the earlier
	            // value, and unmatched names are skipped.
	            if (d.vX("propertyname", i).ToLower().Equals("campaignid_id")
	                || d.vX("propertyname", i).ToLower().Equals("campaignid"))
	                campaignId        = d.vX("propertyvalue", i);
	            else if (d.vX("propertyname", i).ToLower().Equals("entityid"))
	                entityId        = d.vX("propertyvalue", i);
	        }
	        
			// Checks run campaign first, then entity, and either throw stops the method before
			// BuildRequest.
			if (AttributeHelper.dG(campaignId))
				throw ErrorFactory.j("RemoveCampaignItemException", "The CampaignId_Id is null or empty.");
			
			if (AttributeHelper.dG(entityId))
				throw ErrorFactory.j("RemoveCampaignItemException", "The EntityId is null or empty.");
		
			BuildRequest(d, campaignId, entityId, batchTag);
		}

		/// <summary>
		/// W(cem, "Execute") gives func. The filled template is appended after q's output for the
		/// value read under AttributeName.r, and the combined text goes to SoapHelper.Y together
		/// with cel and func. Because the template closes the Envelope, the text before it has to
		/// open one.
		/// </summary>
		protected internal void BuildRequest(IExecutionContext d, string campaignId, string entityId, string batchTag)
		{
			string func = this.W(cem, "Execute");

			string content = string.Format(RequestTemplate, System.Security.SecurityElement.Escape(campaignId),
				System.Security.SecurityElement.Escape(entityId));
			
			// There is a single path here, with no switch between wrappers.
			p(SoapHelper.Y(cel, null, func, this.q(d.yJ(AttributeName.r)) + content));
		}

		/// <summary>
		/// The end element is tracked before base.HandleEndElement runs. Any exception is caught
		/// and becomes the parse message in J, but only when AttributeHelper.dG accepts J's current
		/// value; otherwise J stays as it was.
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
		/// Marks that the executeresponse end element has been seen. Nothing in this class resets
		/// it.
		/// </summary>
		private bool response = false;

		/// <summary>
		/// p0 is lowercased and compared. /envelope/body/executeresponse sets response, writes
		/// success=true and calls UN. The element equal to AttributeName.qr writes success=false
		/// only if response is still false, and calls no UN. p1 and p2 are unused.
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
		/// CampaignId and EntityId are inserted XML-escaped; the template closes both the Body
		/// and the Envelope.
		/// </summary>
		private static string RequestTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"RemoveItemCampaignRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <CampaignId>{0}</CampaignId>\n            <EntityId>{1}</EntityId>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
	}
}
