/*
 * Builds one SOAP Execute request carrying several update requests, one per indexed entity, then
 * reports a success row per response item and records fault details. ProcessRequest stores the
 * context in requestContext and calls BuildUpdateRequest, which walks the index range given by
 * entitystartIndex and entitycount, formats each entity with genMulProp, wraps the joined text
 * with L and passes it to p. While parsing, HandleStartElement and HandleEndElement feed element
 * names to TrackStartElement and TrackEndElement. Those two share the ehResponse, responseSuccess
 * and _inFaultBranch flags, and write outputs through requestContext, so ProcessRequest must run
 * before any parse callback.
 */
using System;

namespace CrmConnector
{
	internal class UpdateEntitiesHandler : EntityOperationBase, IConnectorOperation
	{
		
		/// <summary>
		/// Set by ProcessRequest and written to by TrackEndElement. It is null until ProcessRequest
		/// runs.
		/// </summary>
		internal IExecutionContext requestContext;
		
		/// <summary>
		/// Unlike the input list, the info block ends with two output declarations, success and id,
		/// placed just before the closing tag.
		/// </summary>
		public string GetOperationDescriptor()
		{
			StringAccumulator sb;
			sb = new StringAccumulator();

			sb.OC("<rsb:info                         desc='Update given entities.'>");

			sb.OC(SoapHelper.A);

			sb.OC("<input name='multiplerequestname#' desc='The name of each request in a multiple request.' required='true' />");
			sb.OC("<input name='entityset:*'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
			sb.OC("<input name='entityid:*'           desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
			sb.OC("<input name='propertyname:*'       desc='The name of a property to update, the attribute value must match to requestname.' />");
			sb.OC("<input name='propertyvalue:*'      desc='The value of the property to update. Use the index# to match the name and data, the attribute value must match to requestname.' />");
			sb.OC("<input name='propertytype:*'       desc='The type of property you are updating. For example, Edm.String, the attribute value must match to requestname.' />");
			sb.OC("<input name='entitycount'          desc='The number of entity to update' required='true' />");
			sb.OC("<input name='entitystartIndex'     desc='The start index of entity to update' required='true' />");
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

			sb.OC("");
			sb.OC("<output name='success'             desc='Whether or not the entity was updated.' />");
			sb.OC("<output name='id'                  desc='Id of the entity.' />");
			sb.OC("</rsb:info>");

			return sb.ToString();
		}
		
		/// <summary>
		/// True from the start of a Fault element until its end inside a response item. While true,
		/// ErrorCode and Message end elements are recorded.
		/// </summary>
		private bool _inFaultBranch = false;
		public void ProcessRequest(IExecutionContext d)
		{
			this.requestContext = d;
			S(d);
			BuildUpdateRequest(d);
		}

		/// <summary>
		/// Any throw in the loop happens before p is reached, so a bad entity means no request is
		/// sent.
		/// </summary>
		protected internal void BuildUpdateRequest(IExecutionContext d)
		{
			string func = F(cem);

			// Both counts go through AttributeHelper.D with 0 as the second argument.
			int entityCount = AttributeHelper.D(d.yJ("entitycount"), 0);
			int start = AttributeHelper.D(d.yJ("entitystartIndex"), 0);
			// The loop covers start to entityEndCount - 1. For example, entitystartIndex 2 and
			// entitycount 3 give i = 2, 3, 4 and entityEndCount 5. With a count of 0 the loop is
			// skipped and L receives an empty string.
			int entityEndCount = start + entityCount;
			string tileProps = "";
	        for (int i = start; i < entityEndCount; i++)
	        {
	        	// Num is the value read under AttributeName.v at index i. It becomes the suffix
	        	// that ties an entity's set, id and properties together, so the entity set is read
	        	// under AttributeName.P plus ":" plus Num.
	        	string Num = d.vX(AttributeName.v, i);
				string entitySet = d.yJ(AttributeName.P + ":" + Num);			
				// An empty entity set for any index aborts the whole batch with CoreException.
				if(AttributeHelper.dG(entitySet))
					throw ErrorFactory.j("CoreException", "The EntitySet attribute is null or empty");			

				// The id key uses the suffix form entityId:Num, and an empty id is not rejected
				// here.
				string entityId = d.yJ("entityId:" + Num);

				string props = EntityOperationBase.V(d, Num);
				
				// Fragments are appended in index order, so the request items follow the order of
				// i.
				tileProps = tileProps + genMulProp(entitySet, props, entityId);
	        }
			
			// content is the whole joined batch. It is built once after the loop and used by
			// whichever branch below runs.
			string content = L(tileProps);
			
			// cen chooses the wrapper. The A branch gets the content as its own argument, while
			// the SoapHelper.Y branch appends it after R's output.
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
		/// Formats ceq with five arguments in a fixed order: entity set, property text, entity id,
		/// UpdateRequest, Update. ceq's placeholders {0} to {4} must follow this order.
		/// </summary>
		private string genMulProp(string entitySet, string props, string entityId) 
		{
			string template = ceq;
			string result;
			result = string.Format(template, entitySet, props, entityId, "UpdateRequest", "Update");
			return result;
		}

		/// <summary>
		/// TrackEndElement is given HandleEndElement's second argument as the element name and O's
		/// text as its value, and it runs before the base handler. An exception from either call is
		/// caught, and J is set only when AttributeHelper.dG accepts its current value.
		/// </summary>
		public override void HandleEndElement(string proto, string contentType, string charSet, bool isHeader)
		{
			try
			{
				TrackEndElement(cej.ToString(), contentType, O.ToString());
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
		/// ehResponse marks being inside an ExecuteMultipleResponseItem. responseSuccess marks that
		/// a Response ended within the current item. Both are cleared when the item closes.
		/// </summary>
		private bool ehResponse = false;
		private bool responseSuccess = false;
		
		/// <summary>
		/// On start elements the base handler runs first, then tracking. Exceptions are caught and
		/// turned into J the same way as on end elements.
		/// </summary>
		public override void HandleStartElement(string p0, string p1, string p2, bool p3)
		{
			try
			{
				base.HandleStartElement(p0,p1,p2,p3);
				TrackStartElement(cej.ToString(), H);
			}
			catch (Exception e)
			{
				if (AttributeHelper.dG(this.J))
				{
					this.J = AttributeHelper.Sa("The XML could not be parsed: {0}", new string[] { AttributeHelper.hB(e) });
				}
			}
		}

		/// <summary>
		/// The name passes through k before comparing. An item start sets ehResponse and a Fault
		/// start sets _inFaultBranch, and p0 is not used.
		/// </summary>
		protected internal void TrackStartElement(string p0, string p1)
		{
			p1 = k(p1);
			if (p1.Equals("ExecuteMultipleResponseItem"))
				this.ehResponse = true;
			if (p1.Equals("Fault"))
				_inFaultBranch = true;
		}

		/// <summary>
		/// Example trace for one item: item start sets ehResponse. Fault start sets the fault flag.
		/// ErrorCode and Message ends write errors_statuscode and errors_message from p2. The Fault
		/// end clears the flag. The item end, with no Response seen, writes success=false and calls
		/// UN, so the error values are set before that row is emitted.
		/// </summary>
		protected internal void TrackEndElement(string p0, string p1, string p2)
		{		
			p1 = k(p1);
			
			// When a Response ends, success=true is written and UN is called at once. At the item
			// end the success=false row is added only if no Response ended, and both flags are
			// then reset so the next item starts fresh.
			if (this.ehResponse)
			{ // success
				if (p1.Equals("Response"))
				{
					this.responseSuccess = true;
					requestContext.vf("success", "true");
					requestContext.UN();
				}
				else if (p1.Equals("ExecuteMultipleResponseItem"))
				{
					if (this.responseSuccess == false)
					{
						requestContext.vf("success", "false");
						requestContext.UN();
					}
					this.ehResponse = false;
					this.responseSuccess = false;
				}
				else if (p1.Equals("Fault"))
				{
					_inFaultBranch = false;	// fault ended
				}
			}
			
			// This check runs after the item block in the same call, so the Fault end element
			// clears the flag before it is tested. ErrorCode and Message are stored only while
			// inside a fault.
			if (this._inFaultBranch)
			{
				if (p1.Equals("ErrorCode"))
				{
					requestContext.vf("errors_statuscode", p2);
				}
				if (p1.Equals("Message"))
				{
					requestContext.vf("errors_message", p2);
				}
			}

		}
	}
}
