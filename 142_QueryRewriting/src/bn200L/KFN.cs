/*
 * Validates the OAuth request options read from input, fills defaults on the KHR object built from
 * input, and passes it to KHH.x with false. Each option check throws Hd listing the accepted
 * values, and only authorize_url and client_id throw merely because their Ha.om check holds. Every
 * other option is compared against its list only when its Ha.om check fails. Defaults are applied
 * afterwards through KHR setters, each one only where the matching getter passes the Ha.om check,
 * so values already present are kept.
 */
using bn200L;

namespace bn200L
{
	internal class KFN : OU
	{
		/// <summary>
		/// Returns an empty string in every case.
		/// </summary>
		public string ND()
		{
			string result = "";
			return result;
		}

		public void NN(iTG input)
		{
			KHR oauth;
			// authorize_url and client_id are the only options required outright; the rest are
			// checked only when their Ha.om check fails.
			if (Ha.om(input.vI("authorize_url")))
			{
				throw new Hd("authorize_url is required");
			}

			if (Ha.om(input.vI("client_id")))
			{
				throw new Hd("client_id is required");
			}

			// version accepts 1.0 or 2.0; the same pattern of passing Ha.om or matching one listed
			// value applies to each check below.
			if (!Ha.om(input.vI("version")) && !Ha.eT(input.vI("version"), "1.0") &&
			    !Ha.eT(input.vI("version"), "2.0"))
			{
				throw new Hd("version should be set to one of these values: 1.0,2.0");
			}

			if (!Ha.om(input.vI("sign_method")) && !Ha.eT(input.vI("sign_method"), "HMAC-SHA1") &&
			    !Ha.eT(input.vI("sign_method"), "RSA-SHA1") && !Ha.eT(input.vI("sign_method"), "PLAINTEXT"))
			{
				throw new Hd("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}

			// grant_type is compared against Code and Implicit here, while the default applied
			// later is CODE.
			if (!Ha.om(input.vI("grant_type")) && !Ha.eT(input.vI("grant_type"), "Code") &&
			    !Ha.eT(input.vI("grant_type"), "Implicit"))
			{
				throw new Hd("grant_type should be set to one of these values: Code,Implicit");
			}

			if (!Ha.om(input.vI("proxy_auto")) && !Ha.eT(input.vI("proxy_auto"), "TRUE") &&
			    !Ha.eT(input.vI("proxy_auto"), "FALSE"))
			{
				throw new Hd("proxy_auto should be set to one of these values: TRUE,FALSE");
			}

			if (!Ha.om(input.vI("")) && !Ha.eT(input.vI(""), "BASIC") && !Ha.eT(input.vI(""), "DIGEST") &&
			    !Ha.eT(input.vI(""), "PROPRIETARY") && !Ha.eT(input.vI(""), "NONE") &&
			    !Ha.eT(input.vI(""), "NTLM") && !Ha.eT(input.vI(""), "NEGOTIATE"))
			{
				throw new Hd(
					"proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}

			if (!Ha.om(input.vI("proxy_ssltype")) && !Ha.eT(input.vI("proxy_ssltype"), "AUTO") &&
			    !Ha.eT(input.vI("proxy_ssltype"), "ALWAYS") && !Ha.eT(input.vI("proxy_ssltype"), "NEVER") &&
			    !Ha.eT(input.vI("proxy_ssltype"), "TUNNEL"))
			{
				throw new Hd("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}

			if (!Ha.om(input.vI("firewall_type")) && !Ha.eT(input.vI("firewall_type"), "NONE") &&
			    !Ha.eT(input.vI("firewall_type"), "TUNNEL") && !Ha.eT(input.vI("firewall_type"), "SOCKS4") &&
			    !Ha.eT(input.vI("firewall_type"), "SOCKS5"))
			{
				throw new Hd("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}

			// Defaults go onto the KHR object after all checks, so a default such as CODE never
			// passes through the Code,Implicit check above.
			oauth = KHR.ke(input);
			if (Ha.om(oauth.Jr()))
			{
				// Version defaults to 1.0 when Jr passes the Ha.om check.
				oauth.rS("1.0");
			}

			if (Ha.om(oauth.JO()))
			{
				oauth.rS("");
			}

			if (Ha.om(oauth.kL()))
			{
				oauth.JN("CODE");
			}

			if (Ha.om(oauth.SG()))
			{
				oauth.ku("FALSE");
			}

			if (Ha.om(oauth.Sr()))
			{
				oauth.kv("BASIC");
			}

			if (Ha.om(oauth.SJ()))
			{
				oauth.kY("AUTO");
			}

			if (Ha.om(oauth.SW()))
			{
				oauth.kB("NONE");
			}

			// The false argument here differs from KFl, which passes true to KHH.x and keeps the
			// returned string as url.
			KHH.x(oauth, input, false);
		}
	}
}
