/*
 * Handles single sign-on by caching session cookies in the request context and writing them into
 * the connection options. a picks a provider from SSOProvider and reuses the cached Cookies,
 * unless none are cached. For a non-default provider with a stored SSOCookieExpireDateTime, a also
 * refreshes when now.pB(expires) is positive. On refresh, the OKTA provider gets a SAML response
 * through lKS and stores its expiry, while other providers post an empty one. The response goes to
 * saml/acs, and the cookies from a 302 reply are cached. a then applies either the cached or the
 * fresh cookies to the options.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// A helper for handling SSO
    /// </summary>
    internal class lRU
    {
        
        private UeU connection;
        
        private Ugt options;
        
        private hA request;
        
        public lRU(UeU conn, hA request, Ugt options)
        {
            connection = conn;
            this.options = options;
            this.request = request;
        }
        
        /// <summary>
        /// Only a name that tN.MS matches with "OKTA" selects uZ; every other name maps to mS.
        /// </summary>
        private static lRN GetProvider(System.String name)
        {
            lRN provider;
            if (tN.MS(name, "OKTA"))
            {
                provider = lRN.uZ;
            }
            else
            {
                provider = lRN.mS;
            }
            return provider;
        }
        
        /// <summary>
        /// Performs SSO negotiation
        /// </summary>
        public void a()
        {
            Sg context = ((gt)(object)this.request).oY();
            lRN provider = GetProvider(this.options.IL("SSOProvider"));
            UyV cookies = ((UyV)(lQy.f(context, "Cookies")));
            // A missing cache entry forces a refresh for every provider.
            System.Boolean refresh = cookies == null;
            // Expiry is checked only for a non-default provider, and only once an expiry has been
            // stored.
            if (provider != lRN.mS && lQy.f(context, "SSOCookieExpireDateTime") != null)
            {
                Wx now = Wx.E();
                Wx expires = ((Wx)(lQy.f(context, "SSOCookieExpireDateTime")));
                if (now.pB(expires) > 0)
                {
                    refresh = true;
                }
            }
            if (refresh)
            {
                cookies = new UyV();
                System.String samlResponse = "";
                if (provider == lRN.uZ)
                {
                    System.String loginUrl = this.options.IL("SSOLoginUrl");
                    System.String apiToken = this.options.IL("OktaApiToken");
                    System.String embedLink = this.options.IL("OktaAppEmbedLink");
                    System.String user = this.options.IL("SSOUser");
                    System.String password = this.options.IL("SSOPassword");
                    lKV handler = new lKS(user, password, loginUrl, embedLink, apiToken);
                    ((lKS)(handler)).J(this.options);
                    samlResponse = tN.Ja(handler.Sy(connection));
                    // Stores the handler's expiry so that later calls can decide when to refresh.
                    lQy.s(context, "SSOCookieExpireDateTime", (object)((lKS)(handler)).l());
                }
                UyV responseCookies = PostSamlResponse(this.options, samlResponse);
                // Copying into a new UyV replaces the cached set rather than merging new cookies
                // with old ones.
                this.CopyCookies(cookies, responseCookies);
                lQy.s(context, "Cookies", (object)cookies);
            }
            // Runs on both paths, so each call reapplies whichever cookie set is current.
            this.ApplyCookies(cookies);
        }
        
        /// <summary>
        /// Calls qc once per cookie under the fixed keys cookiename and cookievalue.
        /// </summary>
        private void ApplyCookies(UyV cookies)
        {
            Uyg names = cookies.E();
            while (names.SA())
            {
                System.String name = names.SV().ToString();
                System.String value = ((System.String)(cookies.s(name)));
                this.options.qc("cookiename", name);
                this.options.qc("cookievalue", value);
            }
        }
        
        private void CopyCookies(UyV target, UyV source)
        {
            Uyg names = source.E();
            while (names.SA())
            {
                System.String name = names.SV().ToString();
                System.String value = ((System.String)(source.s(name)));
                target.E(name, value);
            }
        }
        
        /// <summary>
        /// Posts SAMLResponse to saml/acs, resolved against the url option. If tM throws, the url
        /// option is used as it is. A WP raised on a 302 reply is expected, and that reply's
        /// cookies are returned. Any other status rethrows, and a post that does not throw returns
        /// an empty set.
        /// </summary>
        private UyV PostSamlResponse(Ugt settings, System.String samlResponse)
        {
            ll requestSettings = new ll(settings);
            System.String url = this.options.IL("url");
            try
            {
                url = new tM(url).n("saml/acs", true);
            }
            catch (System.Exception)
            {
            }
            requestSettings.mo(url);
            requestSettings.HD(false);
            requestSettings.Hj(null);
            UA httpRequest = new UA(requestSettings);
            httpRequest.s("SAMLResponse=" + samlResponse);
            UyV cookies = new UyV();
            try
            {
                new UZ().t(httpRequest, "post");
            }
            catch (WP)
            {
                if (httpRequest.t() == 302)
                {
                    cookies = httpRequest.Y();
                }
                else
                {
                    throw;
                }
            }
            return cookies;
        }
    }
}
