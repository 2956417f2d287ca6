/*
 * Checks a set of OAuth connection properties read from an IDocumentEditor, fills in fallback
 * values and hands the result on. WriteReport tests each property in a fixed order and throws a
 * WrappedException for the first one that fails, so no later property is checked. Only after every
 * check passes does it build an OAuthSettings, replace selected values with fallbacks and pass the
 * settings, the same props and false to OAuthRequestBuilder.I.
 */
namespace QueryEngine
{
    internal class OAuthSettingsValidator: IReportWriter
    {
        /// <summary>
        /// Always returns an empty string, and WriteReport never calls it.
        /// </summary>
        public string GetReport() 
        {
			string report = "";
			return report;
        }

        public void WriteReport(IDocumentEditor props)
        {
			// authorize_url and client_id come first and, unlike the later settings, fail whenever
			// StringUtil.wF holds for them; their exception text calls them required.
			bool flag = StringUtil.wF(props.vN("authorize_url"));
			if (flag)
			{
				throw new WrappedException("authorize_url is required");
			}
			flag = StringUtil.wF(props.vN("client_id"));
			if (flag)
			{
				throw new WrappedException("client_id is required");
			}
			// An enumerated setting passes when StringUtil.wF holds or when StringUtil.Ay matches
			// one listed value; a version such as 3.0 reaches the throw only if wF and both Ay
			// calls are false.
			flag = (StringUtil.wF(props.vN("version")) || StringUtil.Ay(props.vN("version"), "1.0") || StringUtil.Ay(props.vN("version"), "2.0"));
			if (!flag)
			{
				throw new WrappedException("version should be set to one of these values: 1.0,2.0");
			}
			flag = (StringUtil.wF(props.vN("sign_method")) || StringUtil.Ay(props.vN("sign_method"), "HMAC-SHA1") || StringUtil.Ay(props.vN("sign_method"), "RSA-SHA1") || StringUtil.Ay(props.vN("sign_method"), "PLAINTEXT"));
			if (!flag)
			{
				throw new WrappedException("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}
			flag = (StringUtil.wF(props.vN("grant_type")) || StringUtil.Ay(props.vN("grant_type"), "Code") || StringUtil.Ay(props.vN("grant_type"), "Implicit"));
			if (!flag)
			{
				throw new WrappedException("grant_type should be set to one of these values: Code,Implicit");
			}
			flag = (StringUtil.wF(props.vN("proxy_auto")) || StringUtil.Ay(props.vN("proxy_auto"), "TRUE") || StringUtil.Ay(props.vN("proxy_auto"), "FALSE"));
			if (!flag)
			{
				throw new WrappedException("proxy_auto should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.wF(props.vN("proxy_authscheme")) || StringUtil.Ay(props.vN("proxy_authscheme"), "BASIC") || StringUtil.Ay(props.vN("proxy_authscheme"), "DIGEST") || StringUtil.Ay(props.vN("proxy_authscheme"), "PROPRIETARY") || StringUtil.Ay(props.vN("proxy_authscheme"), "NONE") || StringUtil.Ay(props.vN("proxy_authscheme"), "NTLM") || StringUtil.Ay(props.vN("proxy_authscheme"), "NEGOTIATE"));
			if (!flag)
			{
				throw new WrappedException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}
			flag = (StringUtil.wF(props.vN("proxy_ssltype")) || StringUtil.Ay(props.vN("proxy_ssltype"), "AUTO") || StringUtil.Ay(props.vN("proxy_ssltype"), "ALWAYS") || StringUtil.Ay(props.vN("proxy_ssltype"), "NEVER") || StringUtil.Ay(props.vN("proxy_ssltype"), "TUNNEL"));
			if (!flag)
			{
				throw new WrappedException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			flag = (StringUtil.wF(props.vN("firewall_type")) || StringUtil.Ay(props.vN("firewall_type"), "NONE") || StringUtil.Ay(props.vN("firewall_type"), "TUNNEL") || StringUtil.Ay(props.vN("firewall_type"), "SOCKS4") || StringUtil.Ay(props.vN("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new WrappedException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			// Settings are built only after every check has passed, so a WrappedException leaves
			// nothing built or forwarded.
			OAuthSettings settings = OAuthSettings.FromSettings(props);
			// Each block from here writes a fallback through the setter when StringUtil.wF holds
			// for the getter's result; otherwise the value read from props is kept.
			flag = !StringUtil.wF(settings.Version());
			if (!flag)
			{
				settings.Version("1.0");
			}
			flag = !StringUtil.wF(settings.CallbackUrl());
			if (!flag)
			{
				settings.Version("");
			}
			flag = !StringUtil.wF(settings.GrantType());
			if (!flag)
			{
				settings.GrantType("CODE");
			}
			flag = !StringUtil.wF(settings.ProxyAuto());
			if (!flag)
			{
				settings.ProxyAuto("FALSE");
			}
			flag = !StringUtil.wF(settings.ProxyBypass());
			if (!flag)
			{
				settings.ProxyBypass("BASIC");
			}
			flag = !StringUtil.wF(settings.ProxySslType());
			if (!flag)
			{
				settings.ProxySslType("AUTO");
			}
			flag = !StringUtil.wF(settings.FirewallType());
			if (!flag)
			{
				settings.FirewallType("NONE");
			}
			// The fallback-adjusted settings travel together with the props object that was
			// validated above.
			OAuthRequestBuilder.I(settings, props, false);
		}
    }
}
