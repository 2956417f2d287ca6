/*
 * Produces a user authorization URL from the settings held on input. It validates the OAuth and
 * proxy settings and writes defaults for missing ones, runs KFw.C and KHH.Q, then requires an
 * authorization URL and a client id. Parameters from the KHR object's ka table are merged into any
 * OAuthParam:* settings without replacing entries already there. The merged table is passed on,
 * KHH.x is called with true, and the returned url plus any token and key are written to input. For
 * version 1.0 the ka parameters are also written out as OAuthParam: entries, and input.Gc() is the
 * final call.
 */
using bn200L;

namespace bn200L
{
	internal class KFl : OU
	{
		public string ND()
		{
			string result = "";
			return result;
		}

		public void NN(iTG input)
		{
			ieJ settings = input.Ga();
			// settings is loaded from input.GH() before any check reads it, so the checks see
			// those values.
			settings.YG(input.GH());
			if (!Ha.om(settings.YW("OAuthVersion")) && !Ha.eT(settings.YW("OAuthVersion"), "1.0") &&
			    !Ha.eT(settings.YW("OAuthVersion"), "2.0"))
			{
				throw new Hd("OAuthVersion should be set to one of these values: 1.0,2.0");
			}

			// Unlike KFN, each option here gets its default written into settings when Ha.om
			// holds, and is checked against its list only otherwise.
			if (Ha.om(settings.YW("SignMethod")))
			{
				settings.ck("SignMethod", "HMAC-SHA1");
			}
			else if (!Ha.om(settings.YW("SignMethod")) && !Ha.eT(settings.YW("SignMethod"), "HMAC-SHA1") &&
			         !Ha.eT(settings.YW("SignMethod"), "HMAC-SHA256") && !Ha.eT(settings.YW("SignMethod"), "RSA-SHA1") &&
			         !Ha.eT(settings.YW("SignMethod"), "PLAINTEXT"))
			{
				throw new Hd(
					"SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}

			if (Ha.om(settings.YW("ResponseType")))
			{
				settings.ck("ResponseType", "CODE");
			}
			else if (!Ha.om(settings.YW("ResponseType")) && !Ha.eT(settings.YW("ResponseType"), "CODE") &&
			         !Ha.eT(settings.YW("ResponseType"), "IMPLICIT"))
			{
				throw new vd("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
			}

			// CallbackUrl and timeout (60) receive defaults but are not checked against any list.
			if (Ha.om(settings.YW("CallbackUrl")))
			{
				settings.ck("CallbackUrl", "http://127.0.0.1/");
			}

			if (Ha.om(settings.YW("timeout")))
			{
				settings.ck("timeout", "60");
			}

			if (Ha.om(settings.YW("proxy_auto")))
			{
				settings.ck("proxy_auto", "FALSE");
			}
			else if (!Ha.om(settings.YW("proxy_auto")) && !Ha.eT(settings.YW("proxy_auto"), "TRUE") &&
			         !Ha.eT(settings.YW("proxy_auto"), "FALSE"))
			{
				throw new Hd("proxy_auto should be set to one of these values: TRUE,FALSE");
			}

			if (Ha.om(settings.YW("")))
			{
				settings.ck("proxy_authscheme", "BASIC");
			}
			else if (!Ha.om(settings.YW("")) && !Ha.eT(settings.YW(""), "BASIC") && !Ha.eT(settings.YW(""), "DIGEST") &&
			         !Ha.eT(settings.YW(""), "PROPRIETARY") && !Ha.eT(settings.YW(""), "NONE") &&
			         !Ha.eT(settings.YW(""), "NTLM") && !Ha.eT(settings.YW(""), "NEGOTIATE"))
			{
				throw new Hd(
					"proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}

			if (Ha.om(settings.YW("proxy_ssltype")))
			{
				settings.ck("proxy_ssltype", "AUTO");
			}
			else if (!Ha.om(settings.YW("proxy_ssltype")) && !Ha.eT(settings.YW("proxy_ssltype"), "AUTO") &&
			         !Ha.eT(settings.YW("proxy_ssltype"), "ALWAYS") && !Ha.eT(settings.YW("proxy_ssltype"), "NEVER") &&
			         !Ha.eT(settings.YW("proxy_ssltype"), "TUNNEL"))
			{
				throw new Hd("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}

			if (Ha.om(settings.YW("firewall_type")))
			{
				settings.ck("firewall_type", "NONE");
			}
			else if (!Ha.om(settings.YW("firewall_type")) && !Ha.eT(settings.YW("firewall_type"), "NONE") &&
			         !Ha.eT(settings.YW("firewall_type"), "TUNNEL") && !Ha.eT(settings.YW("firewall_type"), "SOCKS4") &&
			         !Ha.eT(settings.YW("firewall_type"), "SOCKS5"))
			{
				throw new Hd(
					"firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}

			KFw.C(input, settings);
			KHH.Q(settings);
			// These checks run after KFw.C and KHH.Q, so values set by those calls count.
			// client_id is accepted in place of OAuthClientId.
			if (Ha.om(settings.YW("OAuthAuthorizationUrl")))
			{
				throw new vd("OAuthOps",
					"The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
			}

			if (Ha.om(settings.YW("OAuthClientId")) && Ha.om(settings.YW("client_id")))
			{
				throw new vd("OAuthOps",
					"The attribute OAuthClientId is required by GetUserAuthorizationURL.");
			}

			KHR oauth = KHR.kP(settings);
			oauth.kD(input);
			iqa hashtable = oauth.ka();
			iqa hashtable2 = Ha.no(settings, "OAuthParam:*");
			iqw enumerator = hashtable.y();
			// Keys already in the OAuthParam:* table win, and a ka entry is added only when its
			// key is absent. For example, an existing {scope} and ka {scope, state} keep the
			// configured scope and add state. The table is created inside the loop, so if Ha.no
			// returned null and ka is empty, JM receives null.
			while (enumerator.rF())
			{
				if (hashtable2 == null)
				{
					hashtable2 = new iqa();
				}

				object key = enumerator.rq();
				if (!hashtable2.ContainsKey(key))
				{
					hashtable2.x(key, hashtable.i(key));
				}
			}

			oauth.JM(hashtable2);
			string url = KHH.x(oauth, input, true);
			input.aP("url", url);
			if (!Ha.om(oauth.JI()))
			{
				input.aP("AuthToken", oauth.JI());
			}

			if (!Ha.om(oauth.JZ()))
			{
				input.aP("AuthKey", oauth.JZ());
			}

			// Only for version 1.0 are the ka parameters copied out to input.
			if (settings.YW("OAuthVersion").Equals("1.0"))
			{
				iqw enumerator2 = oauth.ka().y();
				while (enumerator2.rF())
				{
					string text = (string)enumerator2.rq();
					// A key with a colon after its first character keeps only the text after the
					// first colon, and is written back with the OAuthParam: prefix. For example,
					// OAuthParam:scope is written as OAuthParam:scope again.
					if (text.IndexOf(':') > 0)
					{
						text = iOH.p(text, text.IndexOf(':') + 1);
					}

					input.aP("OAuthParam:" + text, (string)oauth.ka().i(text));
				}
			}

			input.Gc();
		}
	}
}
