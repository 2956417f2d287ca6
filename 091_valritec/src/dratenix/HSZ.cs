/*
 * Describes one entity against the 2011 organization service endpoint. bj lists the operation's
 * inputs, and Mq checks the pricing precision, stores it in the static HKC.cby and passes the
 * response from H to HKU.f. H formats the entity name into an Execute request carrying
 * RetrieveEntity and sends it by one of two paths, chosen by F.
 */
using System.Linq;

namespace dratenix {
	internal class HSZ : HKU, JC {

		public string bj() {
			HQQ sb = new HQQ();
			sb.td("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
			// The inputs match the other describe-entity info and sit between the shared HKC.cbw
			// and HKC.cbx fragments.
			sb.td(HKC.cbw);
			sb.td("<input name='entityset'       />");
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
			sb.td("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.td("");
			sb.td(HKC.cbx);
			sb.td("</rsb:info>");
			string rs = sb.ToString();
			return rs;
		}

		public void Mq(HMb a) {
			// u(a) runs first; an empty pricing precision throws DescribeEntityException before
			// any request is sent.
			this.u(a);
			string precision = a.NM(HSf.l);
			if (HWT.SK(precision)) {
				throw HNW.R("DescribeEntityException",
        		"The PricingDecimalPrecision attribute is null or empty.");
			}
			// Replaces the static HKC.cby for later calls as well; the attribute parsers pass it
			// to x when adjusting the scale of Money, Decimal, Double or Float columns.
			HKC.cby = HWT.Sb(precision);
			HKU.f(null, a, H(a));
		}

		/// <summary>
		/// The URL is K with the organization service path appended, and the body gets the entity
		/// name from the HSf.o input after HKC.k.
		/// </summary>
		protected internal string H(HMb a) {
			string url = base.K + "/XRMServices/2011/Organization.svc";
			string entity = RetrieveEntityBody;
			entity = string.Format(entity, HKC.k(a.NM(HSf.o)));
	
			string doc;
			
			// When F is set, HKU.n sends the body with a header from HKU.u for Execute; otherwise
			// this.u builds the header from the HSf.u input, action and URL, and HKC.D posts
			// header and body together.
			if (F) {
				doc = HKU.n(cce, url, HKU.u("Execute", false), entity);
			} else {
				string soapAction = this.u(a.NM(HSf.u), "Execute", url, false);
				doc = HKC.D(cce, null, url, soapAction + entity);
			}
			return doc;
		}


		/// <summary>
		/// Parameters travel as key and value pairs: EntityFilters set to Attributes,
		/// RetrieveAsIfPublished set to true, the logical name in {0}, and MetadataId. The template
		/// starts at soap:Body and ends the envelope, so the header sent before it must open the
		/// envelope.
		/// </summary>
		private static string RetrieveEntityBody = "\n" +
				"  <soap:Body>\n" +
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
    }
}
