/*
 * Copies connection properties from a request context into a GQs settings object, one guarded step
 * at a time. A value is written only when Gss.VT returns false for it, so blank properties leave
 * settings untouched. Impersonation values prefer the context's own entry over the connection's.
 * Credentials choose client ID and secret over user and password. Verbosity and auth scheme are
 * normalized before being stored.
 */
using System;

namespace ceo150x
{
internal class GwK
{
	public static void p(Gbr context, GQs settings)
	{
		// The connection entry comes from the context's item collection under the key
		// "_connection", and every lookup except the context-level impersonation ones goes through
		// it.
		GQr items = ((GbX)(object)context).r();
		Gbw connection=items.o("_connection");
		int verbosity;
		string authScheme;
		bool isEmpty=Gss.VT(connection.a("Server"));
		if (!isEmpty)
		{
			settings.SetAttr("server",connection.a("Server"));
		}

		isEmpty=Gss.VT(connection.a("Platform"));
		if (!isEmpty)
		{
			settings.SetAttr("platform",connection.a("Platform"));
		}

		// The context-level impersonation user wins, and the connection value is read only when
		// the context has none.
		isEmpty=Gss.VT(context.mw("ImpersonationUser"));
		if (!isEmpty)
		{
			settings.SetAttr("impersonationuser",context.mw("ImpersonationUser"));
		}
		else
		{
			isEmpty=Gss.VT(connection.a("ImpersonationUser"));
			if (!isEmpty)
			{
				settings.SetAttr("impersonationuser",connection.a("ImpersonationUser"));
			}
		}

		isEmpty=Gss.VT(context.mw("ImpersonationType"));
		if (!isEmpty)
		{
			settings.SetAttr("impersonationtype",context.mw("ImpersonationType"));
		}
		else
		{
			isEmpty=Gss.VT(connection.a("Impersonationtype"));
			if (!isEmpty)
			{
				settings.SetAttr("impersonationtype",connection.a("Impersonationtype"));
			}
		}

		// A present access token also sets version to "2.0".
		isEmpty=Gss.VT(connection.a("OAuthAccessToken"));
		if (!isEmpty)
		{
			settings.SetAttr("token",connection.a("OAuthAccessToken"));
			settings.SetAttr("version","2.0");
		}

		// Client ID and secret must both be present. If either is missing the pair is skipped and
		// user and password are tried instead, again only as a complete pair.
		isEmpty=Gss.VT(connection.a("OAuthClientID"))||Gss.VT(connection.a("OAuthClientSecret"));
		if (!isEmpty)
		{
			settings.SetAttr("client_id",connection.a("OAuthClientID"));
			settings.SetAttr("client_secret",connection.a("OAuthClientSecret"));
		}
		else
		{
			isEmpty=Gss.VT(connection.a("User"))||Gss.VT(connection.a("Password"));
			if (!isEmpty)
			{
				settings.SetAttr("user",connection.a("User"));
				settings.SetAttr("password",connection.a("Password"));
			}
		}

		isEmpty=Gss.VT(connection.a("FirewallServer"));
		if (!isEmpty)
		{
			settings.SetAttr("firewall_server",connection.a("FirewallServer"));
		}

		isEmpty=Gss.VT(connection.a("FirewallType"));
		if (!isEmpty)
		{
			settings.SetAttr("firewall_type",connection.a("FirewallType"));
		}

		isEmpty=Gss.VT(connection.a("FirewallUser"));
		if (!isEmpty)
		{
			settings.SetAttr("firewall_user",connection.a("FirewallUser"));
		}

		isEmpty=Gss.VT(connection.a("FirewallPassword"));
		if (!isEmpty)
		{
			settings.SetAttr("firewall_password",connection.a("FirewallPassword"));
		}

		isEmpty=Gss.VT(connection.a("FirewallPort"));
		if (!isEmpty)
		{
			settings.SetAttr("firewall_port",connection.a("FirewallPort"));
		}

		isEmpty=Gss.VT(connection.a("ProxyServer"));
		if (!isEmpty)
		{
			settings.SetAttr("proxy_server",connection.a("ProxyServer"));
		}

		isEmpty=Gss.VT(connection.a("ProxyUser"));
		if (!isEmpty)
		{
			settings.SetAttr("proxy_user",connection.a("ProxyUser"));
		}

		isEmpty=Gss.VT(connection.a("ProxyPassword"));
		if (!isEmpty)
		{
			settings.SetAttr("proxy_password",connection.a("ProxyPassword"));
		}

		isEmpty=Gss.VT(connection.a("ProxyPort"));
		if (!isEmpty)
		{
			settings.SetAttr("proxy_port",connection.a("ProxyPort"));
		}

		isEmpty=Gss.VT(connection.a("ProxySSLType"));
		if (!isEmpty)
		{
			settings.SetAttr("proxy_ssltype",connection.a("ProxySSLType"));
		}

		isEmpty=Gss.VT(connection.a("SSLCert"));
		if (!isEmpty)
		{
			settings.SetAttr("sslcert",connection.a("sslcert"));
		}

		isEmpty=Gss.VT(connection.a("Timeout"));
		if (!isEmpty)
		{
			settings.SetAttr("timeout",connection.a("timeout"));
		}

		// Verbosity defaults to 1 and is always written back as a string. For example, Verbosity
		// "3" is parsed by Gss.VY to 3 and stored as "3".
		verbosity=1;
		isEmpty=Gss.VT(connection.a("Verbosity"));
		if (!isEmpty)
		{
			verbosity=Gss.VY(connection.a("verbosity"));
		}

		settings.SetAttr("Verbosity",""+verbosity);
		// Logfile is copied only when one is given and verbosity exceeds 1, so with the default of
		// 1 it is dropped.
		isEmpty=Gss.VT(connection.a("Logfile"))||!(verbosity>1);
		if (!isEmpty)
		{
			settings.SetAttr("Logfile",connection.a("logfile"));
		}

		isEmpty=Gss.VT(connection.a("recordtofile"));
		if (!isEmpty)
		{
			settings.SetAttr("recordtofile",connection.a("recordtofile"));
		}

		isEmpty=Gss.VT(connection.a("CustomUrlParams"));
		if (!isEmpty)
		{
			settings.SetAttr("customurlparams",connection.a("CustomUrlParams"));
		}

		isEmpty=Gss.VT(connection.a("CustomHeaders"));
		if (!isEmpty)
		{
			settings.SetAttr("customheaders",connection.a("CustomHeaders"));
		}

		isEmpty=Gss.VT(connection.a("ContentType"));
		if (!isEmpty)
		{
			settings.SetAttr("contenttype",connection.a("ContentType"));
		}

		isEmpty=Gss.VT(connection.a("AuthScheme"));
		if (!isEmpty)
		{
			// The auth scheme is stored upper-cased, so "basic" becomes "BASIC", while
			// "KerberosDelegation" is replaced by "PROPRIETARY".
			authScheme=connection.a("AuthScheme").ToUpper();
			isEmpty=!authScheme.Equals("KERBEROSDELEGATION");
			if (!isEmpty)
			{
				authScheme="PROPRIETARY";
			}

			settings.SetAttr("authscheme",authScheme);
		}
	}
}
}
