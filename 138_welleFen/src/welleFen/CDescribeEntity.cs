/*
 * Describes one entity's attributes by sending a RetrieveEntity request to the organization
 * service and passing the reply on for parsing. performSearchRequest first calls init with the
 * request properties. It then checks the pricing precision input and stores it in the static
 * CConstants.pricingDecimalPrecision, which the metadata handlers later read when they work out
 * precision for money and decimal columns. Next, RetrieveEntityEnvelope fills the SOAP body
 * template with the entity name, sends it over one of two transports chosen by useMexAddress, and
 * returns the reply text, which goes to processResponse. getSearchTable separately returns the XML
 * that declares the operation's inputs.
 */
using System;

namespace welleFen
{
	internal class CDescribeEntity : TemplatePOST, SearchConnection
	{
		/// <summary>
		/// SOAP body for the request, running from the Body element through the closing Envelope
		/// tag. The envelope start and header come from elsewhere: the non-mex branch of
		/// RetrieveEntityEnvelope puts getWSTStsEnpoint's text in front of it. It asks for
		/// attribute metadata (EntityFilters = Attributes) as if published, naming the entity by
		/// LogicalName. {0} is the only brace in the text, and because it goes through
		/// String.Format, any brace added here must be doubled.
		/// </summary>
		private static String WSDKExecuteEntityRequestsRaw =
				"\n  <soap:Body>\n" +
				"    <Execute\n" +
				"    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"\n" +
				"    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
				"      <request i:type=\"a:RetrieveEntityRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n" +
				"        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n" +
				"          <a:KeyValuePairOfstringanyType>\n" +
				"            <b:key>EntityFilters</b:key>\n" +
				"            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Attributes</b:value>\n" +
				"          </a:KeyValuePairOfstringanyType>\n" +
				"          <a:KeyValuePairOfstringanyType>\n" +
				"            <b:key>RetrieveAsIfPublished</b:key>\n" +
				"            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n" +
				"          </a:KeyValuePairOfstringanyType>\n" +
				"          <a:KeyValuePairOfstringanyType>\n" +
				"            <b:key>LogicalName</b:key>\n" +
				"            <b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">{0}</b:value>\n" +
				"          </a:KeyValuePairOfstringanyType>\n" +
				"          <a:KeyValuePairOfstringanyType>\n" +
				"            <b:key>MetadataId</b:key>\n" +
				"            <b:value i:type=\"ser:guid\"  xmlns:ser=\"http://schemas.microsoft.com/2003/10/Serialization/\">00000000-0000-0000-0000-000000000000</b:value>\n" +
				"          </a:KeyValuePairOfstringanyType>\n" +
				"        </a:Parameters>\n" +
				"        <a:RequestId i:nil=\"true\"/>\n" +
				"        <a:RequestName>RetrieveEntity</a:RequestName>\n" +
				"      </request>\n" +
				"    </Execute>\n" +
				"  </soap:Body>\n" +
				"</soap:Envelope>";
		
		
		/// <summary>
		/// Returns the operation's description as one XML string. The rsb:info element wraps
		/// CConstants.searchR, then the entityset, timeout, proxy, firewall and logfile inputs,
		/// then CConstants.searchS, in append order.
		/// </summary>
		public String getSearchTable()
		{
			CTCStringBuilder xml = new CTCStringBuilder();
			
			xml.append("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
			xml.append(CConstants.searchR);
			xml.append("<input name='entityset'       />");
			xml.append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			xml.append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
							"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
							"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
							"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
							"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
							"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
							"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
							"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			xml.append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
							"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
							"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
							"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
							"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			xml.append("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			xml.append("");
			xml.append(CConstants.searchS);
			
			xml.append("</rsb:info>");
			
			String retResult = xml.ToString();
			
			return retResult;
		}
		
		public void performSearchRequest(CRSBProps rsbprops)
		{
			init(rsbprops);
			// The PricingDecimalPrecision value is required; a null or empty value stops the
			// operation with a DescribeEntityException before any request is sent.
			String attfilter = rsbprops.getValue(CNames.C_PRICINGDECIMALPRECISION);
			
			if (CStrings.isNullOrEmpty(attfilter))
			{
				throw CException.newException("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
			}
			
			// The parsed value goes into a process-wide static rather than onto this object.
			// CEntityMetadataHandler reads it when it computes precision for Money, Decimal and
			// Double attributes, so it has to be set before the response is parsed.
			CConstants.pricingDecimalPrecision = CStrings.parseInt(attfilter);
			
			String requestxml = RetrieveEntityEnvelope(rsbprops);
			
			// The first argument is null, and the third is the server's reply text, not the
			// request, despite the variable name.
			processResponse(null, rsbprops, requestxml);
		}
		
		/// <summary>
		/// Builds and sends the request and returns the server's reply text. It reads strServerURL,
		/// httpContext and useMexAddress, which performSearchRequest only reaches after calling
		/// init.
		/// </summary>
		protected internal String RetrieveEntityEnvelope(CRSBProps rsbprops)
		{
			// The organization service endpoint is a fixed path appended directly to strServerURL.
			String Url =  strServerURL + "/XRMServices/2011/Organization.svc";
			
			// The entity set value passes through CConstants.xmlSafe before it fills {0}, so it
			// lands inside the LogicalName value element.
			String xReq1 = String.Format(WSDKExecuteEntityRequestsRaw, CConstants.xmlSafe(rsbprops.getValue(CNames.C_ENTITYSET)));
			String Response;
			
			// With useMexAddress, the body and an Execute SOAP action go to performSoapWSTRequest.
			// Otherwise the header text from getWSTStsEnpoint, built for the configured user, is
			// concatenated in front of the body and posted with CConstants.performRequest.
			if(useMexAddress)
			{
				Response = performSoapWSTRequest(httpContext, Url, getSoapAction("Execute",false), xReq1);
			}
			else
			{
				Response = CConstants.performRequest(httpContext, null, Url, getWSTStsEnpoint(rsbprops.getValue(CNames.C_USER), "Execute", Url, false) + xReq1);
			}
			
			return Response;
		}
	}
}
