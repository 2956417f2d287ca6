/*
 * Finds the security token service address for the configured deployment type and writes it as
 * output. Mq branches on the value HNo.m derives from a.FO(): two types may ask the online realm
 * service through GetOnlineStsUrl and otherwise take a fixed online address, one takes a fixed
 * address, and two get it from HKU using K. It then sets success, adds the HSf.P output only for a
 * non-empty address, and calls a.Fa.
 */
using System;
using System.Linq;

namespace dratenix {
	internal class HSA : HKU, JC {

		public string bj() {
			HQQ sb = new HQQ();
			sb.td("<rsb:info             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>");
			sb.td(HKC.s);
			sb.td("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />");
			sb.td("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>");
			sb.td(HKC.r);
			sb.td("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.td("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
				"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
				"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
				"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
				"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
				"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
				"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
				"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.td("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
				"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
				"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
				"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
				"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.td("");
			sb.td("<output name='stsurl'  desc='The address for security token service.' />");
			sb.td("</rsb:info>");
			string rs = sb.ToString();
			return rs;
		}

		/// <summary>
		/// An empty user throws before any request; the login is URL-escaped and posted as form
		/// data with xml=1.
		/// </summary>
		private string GetOnlineStsUrl(HMb a) {
		
			string user = a.NM(HSf.T);
			if (HWT.SK(user)) {
				throw HNW.R("CoreException", "The user attribute is null or empty");
			}
			string str = HKC.v(cce, null, "https://login.microsoftonline.com/GetUserRealm.srf", 
    				"login=" + Uri.EscapeDataString(user) + "&xml=1", "application/x-www-form-urlencoded");
				
			JR xml = new JR();
			xml.dN(str);
			string result = "";
			// Any failure while reading the parsed reply leaves result empty, which Mq treats as
			// no address.
			try {
				xml.Y("/RealmInfo");
				int total = xml.L();
				for (int i = 0; i < total; i++) {
				    // Only a RealmInfo entry named success, in any case, whose value HWT.rS
				    // accepts leads to reading STSAuthUrl; the loop stops at the first such entry.
				    if (xml.C(i).ToLower().Equals("success") && HWT.rS(xml.f(i).ToLower())) {
				    	try {
				    		xml.Y("/RealmInfo/STSAuthUrl");
				        	result = xml.H();
				    	} catch (Exception) {
				        	result = "";
				    	}
				        break;
				    }
				}
    		} catch (Exception) { 
    			result = "";
    		}
    		return result;
		}

		public void Mq(HMb a) {
			string brand = HNo.m(a.FO());
			string value = "";
			// u(a) runs before branching, so it also runs when the type is rejected below.
			this.u(a);
			if (brand.Equals(HSf.ki) || brand.Equals(HSf.kY)) { 
				bool online = HWT.rS(a.NM("getOnlineSTS"));
 				if (online) {
			    	value = this.GetOnlineStsUrl(a);
			    }
			    // When the lookup is off or returned nothing, the fixed online address is used.
			    if (HWT.SK(value)) {
			    	value = "https://login.microsoftonline.com/RST2.srf";
			    }
			} else if (brand.Equals(HSf.km)) {
				value = "https://login.live.com/extSTS.srf";
			} else if (brand.Equals(HSf.Yz) || brand.Equals(HSf.kT)) {
				// The address comes from the service at K through HKU and may be empty.
				HSC sts = HKU.C(this.K);
				value = HKU.o(cce, sts);
			} else {
				// Other types throw before any output is written.
				throw HNW.R("GetSTSUrlException", "The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online.");
			}
			// An empty address gives success false and no address output.
			if (HWT.SK(value)) {
				a.hO("success", "false");
			} else {
				a.hO("success", "true");
				a.hO(HSf.P, value);
			}
			a.Fa();
		}
		
    }
}
