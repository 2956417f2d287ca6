/*
 * Checks the OAuth options on the request context before building the authorization URL.
 * authorize_url and client_id are mandatory. Each enumerated option (version, sign_method,
 * grant_type, proxy and firewall settings) may be left as it is when it passes the vO test, or
 * must tA-match one of its listed values. Checks run in a fixed order, so only the first bad
 * option is reported. Afterwards, a RequestSigner is built from the context, signer fields that
 * fail the vO test get defaults, and OAuthFlow.BuildAuthorizationUrl runs with false.
 */
namespace DataProvider
{
	internal class OAuthSettingsValidator : IIdentified
	{
		public string GetIdentifier()
		{
			string text = "";
			return text;
		}
		public void Accept(RequestContext context)
		{
			bool flag = !StringUtil.vO(context.La("authorize_url"));
			if (!flag)
			{
				throw new ParseException("authorize_url is required");
			}
			flag = !StringUtil.vO(context.La("client_id"));
			if (!flag)
			{
				throw new ParseException("client_id is required");
			}
			// The allowed values are matched through StringUtil.tA, so whether case counts depends
			// on that helper.
			flag = (StringUtil.vO(context.La("version")) || StringUtil.tA(context.La("version"), "1.0") || StringUtil.tA(context.La("version"), "2.0"));
			if (!flag)
			{
				throw new ParseException("version should be set to one of these values: 1.0,2.0");
			}
			flag = (StringUtil.vO(context.La("sign_method")) || StringUtil.tA(context.La("sign_method"), "HMAC-SHA1") || StringUtil.tA(context.La("sign_method"), "RSA-SHA1") || StringUtil.tA(context.La("sign_method"), "PLAINTEXT"));
			if (!flag)
			{
				throw new ParseException("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}
			flag = (StringUtil.vO(context.La("grant_type")) || StringUtil.tA(context.La("grant_type"), "Code") || StringUtil.tA(context.La("grant_type"), "Implicit"));
			if (!flag)
			{
				throw new ParseException("grant_type should be set to one of these values: Code,Implicit");
			}
			flag = (StringUtil.vO(context.La("proxy_auto")) || StringUtil.tA(context.La("proxy_auto"), "TRUE") || StringUtil.tA(context.La("proxy_auto"), "FALSE"));
			if (!flag)
			{
				throw new ParseException("proxy_auto should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.vO(context.La("proxy_authscheme")) || StringUtil.tA(context.La("proxy_authscheme"), "BASIC") || StringUtil.tA(context.La("proxy_authscheme"), "DIGEST") || StringUtil.tA(context.La("proxy_authscheme"), "PROPRIETARY") || StringUtil.tA(context.La("proxy_authscheme"), "NONE") || StringUtil.tA(context.La("proxy_authscheme"), "NTLM") || StringUtil.tA(context.La("proxy_authscheme"), "NEGOTIATE"));
			if (!flag)
			{
				throw new ParseException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}
			flag = (StringUtil.vO(context.La("proxy_ssltype")) || StringUtil.tA(context.La("proxy_ssltype"), "AUTO") || StringUtil.tA(context.La("proxy_ssltype"), "ALWAYS") || StringUtil.tA(context.La("proxy_ssltype"), "NEVER") || StringUtil.tA(context.La("proxy_ssltype"), "TUNNEL"));
			if (!flag)
			{
				throw new ParseException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			flag = (StringUtil.vO(context.La("firewall_type")) || StringUtil.tA(context.La("firewall_type"), "NONE") || StringUtil.tA(context.La("firewall_type"), "TUNNEL") || StringUtil.tA(context.La("firewall_type"), "SOCKS4") || StringUtil.tA(context.La("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new ParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			// Defaults are written only where the signer's getter fails the vO test, so values
			// given by the caller are never overwritten.
			RequestSigner signer = RequestSigner.fi(context);
			flag = !StringUtil.vO(signer.H());
			if (!flag)
			{
				signer.n("1.0");
			}
			flag = !StringUtil.vO(signer.Ox());
			if (!flag)
			{
				signer.n("");
			}
			flag = !StringUtil.vO(signer.sO());
			if (!flag)
			{
				signer.qi("CODE");
			}
			flag = !StringUtil.vO(signer.jH());
			if (!flag)
			{
				signer.lv("FALSE");
			}
			flag = !StringUtil.vO(signer.jG());
			if (!flag)
			{
				signer.lx("BASIC");
			}
			flag = !StringUtil.vO(signer.jL());
			if (!flag)
			{
				signer.lZ("AUTO");
			}
			flag = !StringUtil.vO(signer.jm());
			if (!flag)
			{
				signer.lu("NONE");
			}
			// Runs only after every check above has passed, with the defaults already in place.
			OAuthFlow.BuildAuthorizationUrl(signer, context, false);
		}
	}
}
