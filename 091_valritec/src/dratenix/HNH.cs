/*
 * Describes one entity: bj returns the info markup listing the operation's inputs, and Mq checks
 * and stores the pricing precision, then passes the response obtained by J to HKZ.g. The precision
 * goes into the static HKC.cby, which the attribute parsers pass to x when adjusting the scale of
 * fractional columns.
 */
using System.Linq;

namespace dratenix {
	internal class HNH : HKZ, JC {

		public string bj() {
			HQQ sb = new HQQ();
			// The operation's own inputs sit between the shared HKC.cbw and HKC.cbx fragments.
			sb.td("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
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
			// u(a) runs first; an empty pricing precision then throws DescribeEntityException
			// before any request is sent.
			u(a);
			
			string precision = a.NM(HSf.l);
			if (HWT.SK(precision)) {
				throw HNW.R("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
			}
			// The field is static, so the value stays in effect for later calls until another Mq
			// replaces it.
			HKC.cby = HWT.Sb(precision);
			HKZ.g(null, a, J(a));
		}

		/// <summary>
		/// Builds the DescribeEntity URL from base.K, sends D's output for the HSf.u input followed
		/// by the formatted body through HKC.D, and returns the response.
		/// </summary>
		protected internal string J(HMb a) {
			string url = C(base.K, "DescribeEntity");
			string entity = RetrieveEntityBody;
			entity = string.Format(entity, HKC.k(a.NM(HSf.o)));
			string doc = HKC.D(cce, null, url, D(a.NM(HSf.u)) + entity);
			return doc;
		}


		/// <summary>
		/// The template opens soap:Body but only closes the envelope, so D's output must open it;
		/// {0} takes the entity name from the HSf.o input after HKC.k.
		/// </summary>
		private static string RetrieveEntityBody = "\n" +
				"  <soap:Body>\n" +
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
    }
}
