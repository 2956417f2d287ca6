/*
 * Performs SSO login for Crowd or Okta and passes the JSESSIONID cookie to settings. h reuses
 * cookies cached on the connection until they are missing or the cached expiry has passed.
 * Otherwise it runs the provider login to get a SAML response, posts it to the exchange url, and
 * caches the merged cookies along with the expiry.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRu {
		private Jns context;

		private JlX settings;

		private bK connection;

		public pRu(Jns context, bK connection, JlX settings) {
			this.context = context;
			this.settings = settings;
			this.connection = connection;
		}

		private static pRn ParseProvider(string provider) {
			pRn result;
			if (hh.UQ(provider, "CROWD")) {
				result = pRn.CROWD;
			} else if (hh.UQ(provider, "OKTA")) {
				result = pRn.OKTA;
			} else {
				result = pRn.NONE;
			}
			return result;
		}

		public void h() {
			QJD cache = ((gu)(object)connection).gY();
			pRn provider = ParseProvider(settings.AB("SSOProvider"));
			JyJ cookies = (JyJ)ptl.S(cache, "Cookies");
			// Refresh when nothing is cached, or, for a known provider, when now.S(expires) is
			// positive against the cached expiry.
			bool refresh = cookies == null;
			if (provider != pRn.NONE && ptl.S(cache, "SSOCookieExpireDateTime") != null) {
				Ft now = Ft.P();
				Ft expires = (Ft)ptl.S(cache, "SSOCookieExpireDateTime");
				if (now.S(expires) > 0) {
					refresh = true;
				}
			}
			if (refresh) {
				cookies = new JyJ();
				// With provider NONE this stays empty, and an empty SAMLResponse is still posted.
				string samlResponse = "";
				if (provider == pRn.CROWD) {
					pDz login = new pbQ(settings, context);
					samlResponse = login.oe(context);
					MergeCookies(cookies, ((pbQ)login).b());
					Ft expiresAt = Ft.h(((pbQ)login).E(), true);
					ptl.R(cache, "SSOCookieExpireDateTime", (object)expiresAt);
				} else if (provider == pRn.OKTA) {
					pDz login = new pbp((gu)(object)connection);
					samlResponse = login.oe(context);
					ptl.R(cache, "SSOCookieExpireDateTime", (object)((pbp)login).R());
				}
				// Crowd login cookies are merged first, then the cookies returned by the exchange.
				JyJ responseCookies = ExchangeSamlResponse(settings, samlResponse);
				MergeCookies(cookies, responseCookies);
				ptl.R(cache, "Cookies", (object)cookies);
			}
			ApplySessionCookie(cookies);
		}

		private void ApplySessionCookie(JyJ cookies) {
			JKy names = cookies.R();
			while (names.Do()) {
				string name = names.DD().ToString();
				string value = (string)cookies.h(name);
				if (name.Equals("JSESSIONID")) {
					settings.TT("cookiename", name);
					settings.TT("cookievalue", value);
				}
			}
		}

		private void MergeCookies(JyJ target, JyJ source) {
			JKy names = source.R();
			while (names.Do()) {
				string name = names.DD().ToString();
				string value = (string)source.h(name);
				target.f(name, value);
			}
		}

		private JyJ ExchangeSamlResponse(JlX properties, string samlResponse) {
			pn request = new pn(properties);
			// Targets the connection's SSOExchangeUrl, combined through hh.UB with the ACSUrl
			// setting.
			request.OL(hh.UB(connection.eM("SSOExchangeUrl"), properties.AB("ACSUrl")));
			request.Ek(false);
			request.C((string)null);
			pe exchange = new pe(request);
			exchange.j("SAMLResponse=" + hh.eK(samlResponse));
			JyJ cookies = new JyJ();
			try {
				new pc().Y(exchange, "post");
			} catch (Fs error) {
				// A 302 response surfaces as Fs here, and only then are the response cookies kept.
				// Any other failure is rethrown, and a post that doesn't throw yields an empty
				// cookie set.
				if (exchange.S() == 302) {
					cookies = exchange.h();
				} else {
					throw error;
				}
			}
			return cookies;
		}
	}
}
