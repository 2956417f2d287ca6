/*
 * Describes one entity's attributes against the older web service, following the same steps as the
 * 2011 describe operation. Those steps are init, a required PricingDecimalPrecision stored in the
 * static CConstants.pricingDecimalPrecision, then a RetrieveEntity request whose reply text is
 * handed to processResponse. The body template here uses the web: prefix with IncludeAttributes.
 * RetrieveEntityEnvelope has a single transport path: the header from getEnvelopeHeader is
 * prepended and the result is posted to the URL that getServiceUrl returns.
 */
using System;

namespace welleFen
{
	internal class CDescribeEntityV4 : TemplatePOSTV4, SearchConnection
	{
		/// <summary>
		/// Body text from soap:Body through the closing Envelope tag; the envelope start and header
		/// come from getEnvelopeHeader. {0} takes the entity logical name and is the only brace in
		/// the text, as String.Format requires.
		/// </summary>
		private static String WSDKRetrieveEntityRequestRaw =
				"\n  <soap:Body>\n" +
				"      <web:Execute>\n" +
				"         <web:Request xsi:type=\"web:RetrieveEntityRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
				"            <web:MetadataId>00000000-0000-0000-0000-000000000000</web:MetadataId>\n" +
				"            <web:EntityItems>IncludeAttributes</web:EntityItems>\n" +
				"            <web:LogicalName>{0}</web:LogicalName>\n" +
				"            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>\n" +
				"         </web:Request>\n" +
				"      </web:Execute>\n" +
				"   </soap:Body>\n" +
				"</soap:Envelope>";
		
		/// <summary>
		/// Builds the same input list as the 2011 describe operation, wrapped in rsb:info between
		/// CConstants.searchR and CConstants.searchS.
		/// </summary>
		public String getSearchTable()
		{
			CTCStringBuilder info = new CTCStringBuilder();
			
			info.append("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
			info.append(CConstants.searchR);
			info.append("<input name='entityset'       />");
			info.append("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
							"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
							"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
							"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
							"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
							"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
							"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
							"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
							"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
							"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
							"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
							"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.append("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			info.append("");
			info.append(CConstants.searchS);
			info.append("</rsb:info>");
			
			return info.ToString();
		}
		
		public void performSearchRequest(CRSBProps rsbprops)
		{
			init(rsbprops);
			String precisionValue = rsbprops.getValue(CNames.C_PRICINGDECIMALPRECISION);
			
			// A null or empty precision throws a DescribeEntityException before any request is
			// sent.
			if (CStrings.isNullOrEmpty(precisionValue))
			{
				throw CException.newException("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
			}
			
			// Must be set before processResponse runs, since the metadata handler reads this
			// static while turning each attribute into a column.
			CConstants.pricingDecimalPrecision = CStrings.parseInt(precisionValue);
			
			// The request is built and sent, and its reply passed on, in one expression;
			// processResponse receives null as its first argument.
			processResponse(null, rsbprops, RetrieveEntityEnvelope(rsbprops));
		}
		
		/// <summary>
		/// Returns the reply text from the server rather than the envelope itself.
		/// </summary>
		protected internal String RetrieveEntityEnvelope(CRSBProps rsbprops)
		{
			// The endpoint comes from getServiceUrl with the operation name DescribeEntity rather
			// than from a fixed path appended to the server URL.
			String serviceUrl = getServiceUrl(strServerURL, "DescribeEntity");
			String body = String.Format(WSDKRetrieveEntityRequestRaw, CConstants.xmlSafe(rsbprops.getValue(CNames.C_ENTITYSET)));
			
			// The header for the configured user and the body are concatenated into one envelope
			// and posted with CConstants.performRequest. No SOAP action is passed, unlike the
			// useMexAddress branch of the 2011 transport.
			return CConstants.performRequest(httpContext, null, serviceUrl, getEnvelopeHeader(rsbprops.getValue(CNames.C_USER)) + body);
		}
	}
}
