/*
 * Posts a RemoveMemberListRequest that carries a list id and an entity id read from the call's
 * property pairs, then turns the reply into a success output. ProcessRequest keeps the context in
 * _results, extracts the two ids, throws when either is empty, and calls BuildRequest, which
 * formats RequestTemplate and passes the envelope to p. HandleEndElement sends each closing
 * element to TrackEndElement, which writes through _results, so the request step has to come
 * first. GetOperationDescriptor returns the input metadata separately.
 */
using System;

namespace CrmConnector
{
	internal class RemoveMemberListLegacyHandler : OperationBase, IConnectorOperation
	{
		
		/// <summary>
		/// Set in ProcessRequest and used during parsing by TrackEndElement. Until ProcessRequest
		/// runs it is null, and any tracking call would throw inside HandleEndElement's try.
		/// </summary>
		private IExecutionContext _results;
		
		/// <summary>
		/// The block starts with rsb:info followed by SoapHelper.A. The closing tag is the final
		/// append, after the proxy, firewall and logfile inputs.
		/// </summary>
		public string GetOperationDescriptor()
		{
			StringAccumulator sb;
			sb = new StringAccumulator();

			sb.OC("<rsb:info                    desc='Remove memberlist in list.'>");

			sb.OC(SoapHelper.A);

			sb.OC("<input name='listid'         desc='listid' />");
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
			
			// The loop reads indexes 0 to count - 1. A count of 0 means the ListId_Id error is
			// thrown.
			int count = d.yP("propertyname");
	        string listId      = "";
	        string entityId    = "";
	        for (int i=0; i<count; i++)
	        {
	            // The lowercased name must be exactly listid_id or entityid_id, so ListId_Id
	            // matches but a bare EntityId does not. A duplicate name later in the pairs
	            // replaces the earlier value.
	            if (d.vX("propertyname", i).ToLower().Equals("listid_id"))
	                listId      = d.vX("propertyvalue", i);
	            else if (d.vX("propertyname", i).ToLower().Equals("entityid_id"))
	            	entityId    = d.vX("propertyvalue", i);
	        }
	        
			// The list id is checked first, so only its message appears when both ids are empty,
			// and a throw prevents BuildRequest.
			if (AttributeHelper.dG(listId))
				throw ErrorFactory.j("RemoveMemberListException", "The ListId_Id is null or empty");
			
			if (AttributeHelper.dG(entityId))
				throw ErrorFactory.j("RemoveMemberListException", "The EntityId_Id is null or empty");
		
			BuildRequest(d, listId, entityId);
		}

		/// <summary>
		/// func is W(cem, "Execute"). The escaped ids fill RequestTemplate, which is appended after
		/// q's output for the AttributeName.r value. Because the template closes the Envelope, q's
		/// output has to open it for the combined text passed to SoapHelper.Y to be well formed.
		/// </summary>
		protected internal void BuildRequest(IExecutionContext d, string listId, string entityId)
		{
			string func = this.W(cem, "Execute");

			string content = string.Format(RequestTemplate, System.Security.SecurityElement.Escape(listId),
				System.Security.SecurityElement.Escape(entityId));
			
			// A single wrapper path is used here, with no branch on cen.
			p(SoapHelper.Y(cel, null, func, this.q(d.yJ(AttributeName.r)) + content));
		}

		/// <summary>
		/// Tracking runs before base.HandleEndElement. Any exception is caught, and the parse
		/// message replaces J only when AttributeHelper.dG accepts J's current value.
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
		/// Records that executeresponse has closed. It is never reset in this class.
		/// </summary>
		private bool response = false;

		/// <summary>
		/// p0 is lowercased before comparing. An executeresponse end gives success=true and a UN
		/// call. The AttributeName.qr end gives success=false only while response is false, and
		/// never calls UN.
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
		/// The ids are inserted XML-escaped; the template also closes the Envelope.
		/// </summary>
		private static string RequestTemplate = "\n  <soap:Body>\n      <Execute xmlns=\"http://schemas.microsoft.com/crm/2007/WebServices\">\n         <Request xsi:type=\"RemoveMemberListRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <ListId>{0}</ListId>\n            <EntityId>{1}</EntityId>\n         </Request>\n      </Execute>\n   </soap:Body>\n</soap:Envelope>";
	}
}
