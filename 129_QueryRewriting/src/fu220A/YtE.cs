/*
 * Prepares the user-authorization step of OAuth and writes its URL to the query. The settings from
 * query.dO() are merged with query.dN(). OAuthVersion, SignMethod, ResponseType, the proxy options
 * and firewall_type are then checked against fixed choices or given defaults, before YtW.C and
 * Yht.y see the data. Unless Yht.g(data) ends the call early, an authorization URL and a client id
 * are required, a YhM is built, OAuthParam:* values are merged in, and Yht.D with true yields the
 * url, which goes to the query along with AuthToken and AuthKey when set.
 */
using System;

namespace fu220A
{
	internal class YtE : QY
	{
		public string YO()
		{
			string toEmit = "";
			return toEmit;
		}

		public void eN(cra query)
		{
			cQJ data = query.dO();
			data.iN(query.dN());

			if (!pf.DY((string)data.id("OAuthVersion")) && !pf.vH((string)data.id("OAuthVersion"), "1.0") && !pf.vH((string)data.id("OAuthVersion"), "2.0"))
				throw new nJ("OAuthVersion should be set to one of these values: 1.0,2.0");

			// Unlike the option checks in YtD, each setting here gets its default in data when
			// pf.DY holds, and is checked against its choices otherwise; for example, an unset
			// SignMethod becomes HMAC-SHA1.
			if (pf.DY((string)data.id("SignMethod")))
				data.bY("SignMethod", "HMAC-SHA1");
			else if (!pf.DY((string)data.id("SignMethod")) && !pf.vH((string)data.id("SignMethod"), "HMAC-SHA1") && !pf.vH((string)data.id("SignMethod"), "HMAC-SHA256") && !pf.vH((string)data.id("SignMethod"), "RSA-SHA1") && !pf.vH((string)data.id("SignMethod"), "PLAINTEXT"))
				throw new nJ("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");

			if (pf.DY((string)data.id("ResponseType")))
				data.bY("ResponseType", "CODE");
			else if (!pf.DY((string)data.id("ResponseType")) && !pf.vH((string)data.id("ResponseType"), "CODE") && !pf.vH((string)data.id("ResponseType"), "IMPLICIT"))
				throw new Dg("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");

			if (pf.DY((string)data.id("CallbackUrl")))
				data.bY("CallbackUrl", "http://127.0.0.1/");
			if (pf.DY((string)data.id("timeout")))
				data.bY("timeout", "60");

			if (pf.DY((string)data.id("proxy_auto")))
				data.bY("proxy_auto", "FALSE");
			else if (!pf.DY((string)data.id("proxy_auto")) && !pf.vH((string)data.id("proxy_auto"), "TRUE") && !pf.vH((string)data.id("proxy_auto"), "FALSE"))
				throw new nJ("proxy_auto should be set to one of these values: TRUE,FALSE");

			if (pf.DY((string)data.id("")))
				data.bY("proxy_authscheme", "BASIC");
			else if (!pf.DY((string)data.id("")) && !pf.vH((string)data.id(""), "BASIC") && !pf.vH((string)data.id(""), "DIGEST") && !pf.vH((string)data.id(""), "PROPRIETARY") && !pf.vH((string)data.id(""), "NONE") && !pf.vH((string)data.id(""), "NTLM") && !pf.vH((string)data.id(""), "NEGOTIATE"))
				throw new nJ("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");

			if (pf.DY((string)data.id("proxy_ssltype")))
				data.bY("proxy_ssltype", "AUTO");
			else if (!pf.DY((string)data.id("proxy_ssltype")) && !pf.vH((string)data.id("proxy_ssltype"), "AUTO") && !pf.vH((string)data.id("proxy_ssltype"), "ALWAYS") && !pf.vH((string)data.id("proxy_ssltype"), "NEVER") && !pf.vH((string)data.id("proxy_ssltype"), "TUNNEL"))
				throw new nJ("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");

			if (pf.DY((string)data.id("firewall_type")))
				data.bY("firewall_type", "NONE");
			else if (!pf.DY((string)data.id("firewall_type")) && !pf.vH((string)data.id("firewall_type"), "NONE") && !pf.vH((string)data.id("firewall_type"), "TUNNEL") && !pf.vH((string)data.id("firewall_type"), "SOCKS4") && !pf.vH((string)data.id("firewall_type"), "SOCKS5"))
				throw new nJ("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");

			// The defaults are written before YtW.C and Yht.y, so both calls receive data with
			// them already filled in.
			YtW.C(query, data);

			Yht.y(data);

			// When Yht.g(data) is true the method returns here, skipping the URL and client id
			// checks and writing no url to the query.
			if (Yht.g(data))
				return;

			//Authorization URL and client id are mandatory
			if (pf.DY((String)data.id("OAuthAuthorizationUrl")))
				throw new Dg("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
			// Either OAuthClientId or client_id is enough to pass this check.
			if (pf.DY((String)data.id("OAuthClientId")) && pf.DY((String)data.id("client_id")))
				throw new Dg("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");

			YhM OAuthData = YhM.KI(data);
			OAuthData.KX(query);

			cvn parameterList = OAuthData.GY();
			cvn oAuthParams = pf.le(data, "OAuthParam:*");
			cvc enm = parameterList.T();
			// Keys already in the OAuthParam:* map win, and parameter list entries are added only
			// under keys it lacks. If pf.le gave null, the map is created at the first entry.
			while (enm.tm())
			{
				if (oAuthParams == null)
					oAuthParams = new cvn();

				object o = enm.tt();
				if (!oAuthParams.ContainsKey(o))
					oAuthParams.C(o, parameterList.L(o));
			}
			OAuthData.wT(oAuthParams);
			// Do OAuth
			string url = Yht.D(OAuthData, query, true);
			query.jS("url", url);

			if (!pf.DY(OAuthData.GG()))
				query.jS("AuthToken", OAuthData.GG());
			if (!pf.DY(OAuthData.GP()))
				query.jS("AuthKey", OAuthData.GP());

			//For OAuth 1.0 we should provide all oauth parameters keys and value pair - accesstoken client purpose
			//This all oauth parameters is used to generate sign for accesstoken
			if (data.id("OAuthVersion").Equals("1.0"))
			{
				for (cvc p = OAuthData.GY().T(); p.tm();)
				{
					string key = (string)p.tt();
					// For OAuth 1.0, each key is written with the text up to its first colon
					// removed, so "x:oauth_nonce" is written as "OAuthParam:oauth_nonce". A colon
					// at index 0 is kept.
					if (key.IndexOf(':') > 0)
					{
						key = key.Substring(key.IndexOf(':') + 1);
					}
					query.jS("OAuthParam:" + key, (string)OAuthData.GY().L(key));
				}
			}
			query.dU();
		}
	}
}
