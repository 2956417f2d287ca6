/*
 * Sets up an SSO session and applies its cookies to the request settings. k picks the provider
 * from SSOType, falling back to SSOProvider. It reuses cookies cached on the session unless none
 * exist or a stored expiry has passed. Otherwise it runs that provider's client to get a SAML
 * response, posts the response to ACSUrl and caches the returned cookies. Finally, every cookie is
 * written into the settings.
 */
using System;

using bn230O;
namespace bn230O
{
	internal class hVt
	{
		public hVt(CtZ context, DC connection, hGk settings)
		{
			this.context = context;
			this.settings = settings;
			this.connection = connection;
		}

		private static hVw ParseProvider(string name)
		{
			// Names are checked in the order OKTA, ADFS, OneLogin, PingFederate. Any other name
			// gives hVw.R, which k rejects with an error when a new flow is needed.
			bool isOkta = lk.Ns(name, "OKTA");
			hVw result;
			if (isOkta)
			{
				result = hVw.V;
			}
			else
			{
				bool isAdfs = lk.Ns(name, "ADFS");
				if (isAdfs)
				{
					result = hVw.O;
				}
				else
				{
					bool isOneLogin = lk.Ns(name, "OneLogin");
					if (isOneLogin)
					{
						result = hVw.F;
					}
					else
					{
						bool isPing = lk.Ns(name, "PingFederate");
						if (isPing)
						{
							result = hVw.w;
						}
						else
						{
							result = hVw.R;
						}
					}
				}
			}
			return result;
		}

		public void k()
		{
			SBG session = ((cw)connection).OT();

			string ssoProvider = settings.KB("SSOProvider");

			string ssoType = settings.KB("SSOType");

			hVw provider;
			// SSOType wins, and SSOProvider is read only when SSOType names none of the four
			// providers.
			if (lk.Ns(ssoType, "OneLogin"))
			{
				provider = hVw.F;
			}
			else if (lk.Ns(ssoType, "ADFS"))
			{
				provider = hVw.O;
			}
			else if (lk.Ns(ssoType, "OKTA"))
			{
				provider = hVw.V;
			}
			else if (lk.Ns(ssoType, "PingFederate"))
			{
				provider = hVw.w;
			}
			else
			{
				provider = ParseProvider(ssoProvider);
			}

			hCo cookies = (hCo)hfr.y(session, "Cookies");

			bool startFlow = cookies == null;
			// For hVw.R no expiry is checked; within this method, an expiry is recorded only after
			// an OKTA flow.
			bool checkExpiry = provider != hVw.R && hfr.y(session, "SSOCookieExpireDateTime") != null;
			if (checkExpiry)
			{
				Yk now = Yk.X();
				Yk expiry = (Yk)hfr.y(session, "SSOCookieExpireDateTime");
				bool expired = now.i(expiry) > 0;
				if (expired)
				{
					startFlow = true;
				}
			}
			// startSSOFlow is written whether or not a new flow runs.
			settings.fh("startSSOFlow", lk.fy(startFlow));
			if (startFlow)
			{
				cookies = new hCo();
				string samlResponse = "";
				bool isOkta = provider == hVw.V;
				hiw ssoClient;
				if (isOkta)
				{
					ssoClient = new hrG((cw)connection);
					samlResponse = ssoClient.jq(context);
					hfr.k(session, "SSOCookieExpireDateTime", ((hrG)ssoClient).E());
				}
				else
				{
					bool isAdfs = provider == hVw.O;
					if (isAdfs)
					{
						string relyingParty = lk.NR(settings.KB("RelyingParty"), settings.KB("InstanceUrl"));
						ssoClient = new hit((cw)connection, relyingParty);
						samlResponse = ssoClient.jq(context);
					}
					else
					{
						bool isOneLogin = provider == hVw.F;
						if (isOneLogin)
						{
							ssoClient = new hrS((cw)connection);
							samlResponse = ssoClient.jq(context);
						}
						else
						{
							bool isPing = provider == hVw.w;
							if (isPing)
							{
								// PingFederate targets InstanceUrl + "/navpage.do" and is called
								// with a null context.
								ssoClient = new hrC((cw)connection, settings.KB("InstanceUrl") + "/navpage.do");
								samlResponse = ssoClient.jq(null);
							}
							else
							{
								throw new YP("500", lk.bc("The specified SSOProvider, {0}, is invalid or not supported", new object[]
								{
									ssoProvider
								}));
							}
						}
					}
				}
				// Because the target set starts empty, the cached cookies are exactly those
				// returned by the ACS post.
				hCo responseCookies = this.PostSamlResponse(settings, samlResponse);
				this.MergeCookies(cookies, responseCookies);
				hfr.k(session, "Cookies", cookies);
			}
			this.ApplyCookies(cookies);
		}

		private void ApplyCookies(hCo cookies)
		{
			hCi iterator = cookies.R();
			while (iterator.ja())
			{
				string name = iterator.jB().ToString();
				string value = (string)cookies.E(name);
				bool hasAttributes = lk.kk(value, ";", true);
				if (hasAttributes)
				{
					// Only the part before the first ';' is kept, so "abc; Path=/" becomes "abc".
					value = hhh.R(value, 0, value.IndexOf(";"));
				}
				// fo is called once per cookie, adding one cookiename/cookievalue pair to the
				// settings for each.
				settings.fo("cookiename", name);
				settings.fo("cookievalue", value);
			}
		}

		private void MergeCookies(hCo target, hCo source)
		{
			hCi iterator = source.R();
			while (iterator.ja())
			{
				string name = iterator.jB().ToString();
				string value = (string)source.E(name);
				target.X(name, value);
			}
		}

		private hCo PostSamlResponse(hGk requestSettings, string samlResponse)
		{
			hU request = new hU(requestSettings, connection.gn());
			request.XP(requestSettings.KB("ACSUrl"));
			request.gh(0);
			request.J((string)null);
			hB call = new hB(request);
			call.C("SAMLResponse=" + lk.fw(samlResponse));
			hCo cookies = new hCo();
			hCo result;
			try
			{
				// A successful post yields an empty cookie set. Cookies are taken only when the
				// post fails with status 302, and any other YP failure is rethrown.
				new ha().s(call, "post");
			}
			catch (YP)
			{
				bool redirected = call.E() == 302;
				if (redirected)
				{
					cookies = call.C();
				}
				else
				{
					throw;
				}
			}
			result = cookies;
			return result;
		}

		private readonly CtZ context;

		private readonly hGk settings;

		private readonly DC connection;
	}
}
