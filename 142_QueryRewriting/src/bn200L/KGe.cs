/*
 * Signs in through a single-sign-on provider and attaches the resulting session cookies to the
 * request settings. R picks the provider from SSOProvider. It reuses cookies cached on the
 * connection's session unless there are none or the stored SSO expiry has passed. Otherwise it
 * runs the provider's login to get a SAML response, posts that response to ACSUrl, and caches the
 * cookies returned. Finally, the cookies are added to settings as cookiename and cookievalue
 * entries.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGe {
		private readonly iTG engine;
		private readonly ieJ settings;
		private readonly de connection;

		public KGe(iTG a, de c, ieJ g) {
			engine = a;
			settings = g;
			connection = c;
		}

		/// <summary>
		/// Names are compared through Ha.eT against the three recognised provider names; any other
		/// name maps to KGR.y, which R rejects with a vd when a new sign-in is needed.
		/// </summary>
		private static KGR GetProvider(string name) {
			if (Ha.eT(name, "OKTA")) {
				return KGR.w;
			}

			if (Ha.eT(name, "ADFS")) {
				return KGR.r;
			}

			if (Ha.eT(name, "OneLogin")) {
				return KGR.t;
			}

			return KGR.y;
		}

		public void R() {
			NG session = ((eK)connection).Nv();
			string providerName = settings.YW("SSOProvider");
			KGR provider = GetProvider(providerName);
			iqa cookies = (iqa)KMp.o(session, "Cookies");
			bool startFlow = cookies == null;

			// Expiry is checked only for a recognised provider that has a stored expiry; only the
			// first provider branch below stores one.
			if (provider != KGR.y && KMp.o(session, "SSOCookieExpireDateTime") != null) {
				vR now = vR.Q();
				vR expires = (vR)KMp.o(session, "SSOCookieExpireDateTime");

				if (now.d(expires) > 0) {
					startFlow = true;
				}
			}

			// The decision is stored in settings as startSSOFlow, via Ha.oV.
			settings.ck("startSSOFlow", Ha.oV(startFlow));

			if (startFlow) {
				cookies = new iqa();
				String samlResponse;

				if (provider == KGR.w) {
					string loginUrl = settings.YW("SSOLoginUrl");
					string apiToken = settings.YW("OktaApiToken");
					string embedLink = settings.YW("OktaAppEmbedLink");
					string user = settings.YW("SSOUser");
					string password = settings.YW("SSOPassword");

					KHa login = new KFi(user, password, loginUrl, embedLink, apiToken);
					((KFi)login).E(settings);

					samlResponse = Ha.Nt(login.re(engine));
					KMp.w(session, "SSOCookieExpireDateTime", (Object)((KFi)login).s());
				}
				
				else if (provider == KGR.r) {
					string user = settings.YW("SSOUser");
					string password = settings.YW("SSOPassword");
					string loginUrl = settings.YW("SSOLoginUrl");
					string instanceUrl = Ha.dX("https://{0}.service-now.com", connection.HN("Instance"));

					KHa login = new KHC(user, password, loginUrl, instanceUrl);
					((KHC)login).n(settings);

					samlResponse = Ha.Nt(login.re(engine));
				}
				
				else if (provider == KGR.t) {
					string loginUrl = settings.YW("SSOLoginUrl");
					string user = settings.YW("SSOUser");
					string password = settings.YW("SSOPassword");

					KHa login = new KFK(user, password, loginUrl);
					((KFK)login).w(settings);

					samlResponse = Ha.Nt(login.re(engine));
				}
				
				else {
					throw new vd("500", Ha.dX("The specified SSOProvider, {0}, is invalid or not supported", providerName));
				}

				// The fresh cookies go into a new map, so any cookies cached earlier are replaced
				// as a whole.
				iqa received = PostSamlResponse(settings, samlResponse);
				MergeCookies(cookies, received);
				KMp.w(session, "Cookies", (Object)cookies);
			}

			AddCookies(cookies);
		}

		private void AddCookies(iqa cookies) {
			iqw keys = cookies.y();

			while (keys.rF()) {
				string name = keys.rq().ToString();
				string value = (string)cookies.i(name);

				// Only the text before the first ';' is sent, which drops cookie attributes; for
				// example "abc; Path=/" becomes "abc".
				if (Ha.yE(value, ";", true)) {
					value = iOH.R(value, 0, value.IndexOf(";"));
				}

				settings.cS("cookiename", name);
				settings.cS("cookievalue", value);
			}
		}

		private void MergeCookies(iqa target, iqa source) {
			iqw keys = source.y();

			while (keys.rF()) {
				string name = keys.rq().ToString();
				string value = (string)source.i(name);
				target.x((Object)name, (Object)value);
			}
		}

		/// <summary>
		/// Posts the SAML response to ACSUrl with options.ei(false). A 302 answer arrives here as a
		/// vd, and the cookies are taken from that request. Any other vd is rethrown, and a call
		/// that does not throw returns an empty map.
		/// </summary>
		private iqa PostSamlResponse(ieJ requestSettings, string samlResponse) {
			iz options = new iz(requestSettings);
			options.nk(requestSettings.YW("ACSUrl"));
			options.ei(false);
			options.y((string)null);

			ie request = new ie(options);
			request.l("SAMLResponse=" + samlResponse);

			iqa cookies = new iqa();
			try {
				new ia().V(request, "post");
			} catch (vd ex) {
				if (request.w() == 302) {
					cookies = request.E();
				}

				else {
					throw ex;
				}
			}

			return cookies;
		}
	}
}
