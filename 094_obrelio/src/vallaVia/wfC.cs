using System;

namespace vallaVia {
	internal class wfC : weX, RN {
		public void sq(wMP input) {
			m = input;
			// The three CO results must be equal, and the FieldName one must be at least 1. Counts
			// 2, 2, 2 pass, while 2, 2, 1 or 0, 0, 0 throw UpdateEntityException with the message
			// keyed in weJ.
			if (input.CO("FieldName") != input.CO("Fieldvalue") || 
				input.CO("Fieldvalue") != input.CO("FieldType") || 
				input.CO("FieldName") < 1) {
				throw weJ.M(
					"UpdateEntityException",
					"An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.");
			}

			E("/json");

			string url = "";
			string target = input.Cd("Target");

			url = string.Format("https://graph.facebook.com/v{0}/",
				input.Cd("Version"))
				+ target + "/" + input.Cd("ID") + "/?";

			string body = "";

			wIk dateFormatter =
				new wIk();

			try {
				// The FieldName count bounds the loop. The check above makes the other two lists
				// match it, so NH reads one name, type and value for each index.
				for (int index = 0; index < input.CO("FieldName"); index++) {
				string name = input.NH("FieldName", index);
				string type = input.NH("FieldType", index);
				string value = input.NH("Fieldvalue", index);

				// Matching is exact and case-sensitive, so only date and datetime are converted.
				// Other types, such as integer or boolean, are sent as given.
				if (type.Equals("date") || type.Equals("datetime")) {
					value = E(dateFormatter, value);
				}

				// The & goes before every pair except the first, so fields Message and Link give
				// message=...&link=.... Names are lowercased before wIl.rq encodes them.
				if (index > 0) {
					body += "&";
				}

				body = body + wIl.rq(name.ToLower()) + "=" + wIl.rq(value);
			}
			}
			catch (Exception ex) {
				throw new wIP(ex);
			}

			// The body is handed over before the request call, which must come last.
			o(body);
			I = false;
			a(input, url);
		}
		
		/// <summary>
		/// Returns the descriptive block listing ID and the numbered field inputs accepted here.
		/// </summary>
		public override string Hm() {
			wSS builder = new wSS();
			builder.jb("<rsb:info                    desc='Posts a message to the wall of an object.'>");
			builder.jb(wet.G);
			builder.jb("<input name='ID'                    desc='The id of the object being updated.' required='true'/>");
			builder.jb("<input name='FieldName#'            desc='The name of the field used when inserting.'/>");
			builder.jb("<input name='Fieldvalue#'           desc='The value to specify for the field when inserting.'/>");
			builder.jb("<input name='FieldType#'            desc='The type of field being inserted.' values='string,double,integer,boolean,date,datetime'/>");
			builder.jb("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.jb("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.jb("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.jb("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			builder.jb("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			builder.jb("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
			builder.jb("");
			builder.jb("<output name='facebook:id'     desc='The id of the status update.' />");
			builder.jb("</rsb:info>");

			string info = builder.ToString();
			return info;
		}
	}
}
