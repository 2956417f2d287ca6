/*
 * Finds the security token service address for the configured server and reports it as one output
 * row. performSearchRequest looks up the product name from the server, calls init, then chooses by
 * product. For CRM 2011 and CRM Online it can ask the online realm service for the user's token
 * URL and otherwise falls back to a fixed online endpoint. Live ID uses a fixed endpoint, 2013 and
 * 2015 ask the discovery service, and any other product throws. The result is written to rsbprops
 * as success and, when found, the stsurl value.
 */
using System;

namespace welleFen
{
	internal class CGetSTSUrl : TemplatePOST, SearchConnection
	{
		/// <summary>
		/// Declares the user and getOnlineSTS inputs, the shared timeout, proxy and firewall
		/// inputs, and the single stsurl output.
		/// </summary>
		public String getSearchTable()
		{
			CTCStringBuilder xml = new CTCStringBuilder();
			
			xml.append("<rsb:info             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>");
			xml.append(CConstants.searchStsR);
			xml.append("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />");
			xml.append("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>");
			xml.append(CConstants.searchStsS);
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
			
			xml.append("");
			xml.append("<output name='stsurl'  desc='The address for security token service.' />");
			
			xml.append("</rsb:info>");
			
			String retResult = xml.ToString();
			
			return retResult;
		}
		
		/// <summary>
		/// Returns the realm's token URL, or an empty string when the realm reply does not report
		/// success or cannot be read; the caller treats empty as a reason to use the default. A
		/// missing user throws instead.
		/// </summary>
		private String getOnlineSTSServerUrl(CRSBProps rsbprops)
		{
			String user = rsbprops.getValue(CNames.CS_USER);
			
			if (CStrings.isNullOrEmpty(user))
			{
				throw CException.newException("CoreException", "The user attribute is null or empty");
			}
			
			// The user name is percent-encoded with Uri.EscapeDataString, so characters such as &
			// or = inside it cannot split the form fields; xml=1 is sent as a second field.
			String strResponse = CConstants.performFormRequest(httpContext, null, "https://login.microsoftonline.com/GetUserRealm.srf", "login="+Uri.EscapeDataString(user)+"&xml=1", "application/x-www-form-urlencoded");
			CXML xmlDocument = new CXML();
			xmlDocument.setXML(strResponse);
			
			String returnValue = "";
			
			try
			{
				xmlDocument.createXPath("/RealmInfo");
				int nCnt = xmlDocument.getNodeCount();
				
				// Scans the nodes under /RealmInfo for one named success, in any case. Only a
				// value that parses as true leads to reading STSAuthUrl, and the loop stops there;
				// a false value leaves the result empty.
				for (int n = 0; n < nCnt; n++)
				{
					if(xmlDocument.getName(n).ToLower().Equals("success"))
					{
						if(CStrings.parseBoolean(xmlDocument.getString(n).ToLower(), false))
						{
							try
							{
								xmlDocument.createXPath("/RealmInfo/STSAuthUrl");
								returnValue = xmlDocument.getString();
							} catch (Exception e)
							{
								returnValue = "";
							}
							break;
						}
					}
				}
				
			} catch (Exception e)
			{
				returnValue = "";
			}
			
			return returnValue;
		}
		
		public void performSearchRequest(CRSBProps rsbprops)
		{
			// The product name is taken from the server value before init runs.
			String strProductName = CProductName.getProductName(rsbprops.getServer());
			
			String stsUrl = "";
			
			init(rsbprops);
			
			if(strProductName.Equals(CNames.DYNAMICS_CRM_2011) || strProductName.Equals(CNames.MICROSOFT_DYNAMICS_CRM_ONLINE))
			{
				// getOnlineSTS defaults to false when it is missing or not a boolean, so the realm
				// lookup happens only when it is asked for.
				bool getOnlineSTS = CStrings.parseBoolean(rsbprops.getValue("getOnlineSTS"), false);
				
				if(getOnlineSTS)
				{
					stsUrl = getOnlineSTSServerUrl(rsbprops);
				}
				
				// Reached when the lookup was not asked for or returned empty, so these two
				// products always end with a non-empty address.
				if(CStrings.isNullOrEmpty(stsUrl))
				{
					stsUrl = "https://login.microsoftonline.com/RST2.srf";
				}
			}
			else if(strProductName.Equals(CNames.MICROSOFT_LIVE_ID))
			{
				stsUrl = "https://login.live.com/extSTS.srf";
			}
			else if(strProductName.Equals(CNames.DYNAMICS_CRM_2013) || strProductName.Equals(CNames.DYNAMICS_CRM_2015))
			{
				// For 2013 and 2015, the address comes from the discovery service at a URL derived
				// from strServerURL. This is the only branch that can leave stsUrl empty.
				stsUrl = getDiscoveryCrmServiceUrl(httpContext, getDiscoveryOn2013Url(this.strServerURL));
			}
			else
			{
				// Any other product fails the operation rather than returning success false.
				throw CException.newException("GetSTSUrlException", "The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based "
				+ "authentication or Dynamics CRM Online.");
			}
			
			
			// success is "false" only when the address is empty, and stsurl is then left unset.
			if (CStrings.isNullOrEmpty(stsUrl))
			{
				rsbprops.setValue("success", "false");
			}
			else
			{
				rsbprops.setValue("success", "true");
				rsbprops.setValue(CNames.C_STSURL, stsUrl);
			}
			
			// One output row is finalized whether or not an address was found.
			rsbprops.finalizeOutputRow();
		}
	}
}
