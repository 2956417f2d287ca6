using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Xml.XPath;
using System.Linq;

namespace rxo220u
{
    /// <summary>
    /// Refreshes the OAuth AccessToken.
    /// </summary>
    /// <remarks>
    ///  <para>
    ///  This method is used to refreshes the OAuthAccessToken if it has expired.
    ///  </para>
    /// </remarks>
    internal class SXZ : fV, Sn
    {
        ///  <summary>
        ///  Executes the operation.
        ///  </summary>
        public void HQ(cef b)
        {
            string tokenUrl = b.kc("access_token_url");
            string refreshToken = b.kc("refresh_token");
            string clientId = b.kc("client_id");
            string clientSecret = b.kc("client_secret");

            // The refresh token and client credentials go in a form-encoded body, not the query
            // string.
            string query = "grant_type=refresh_token" + "&refresh_token=" + Uri.EscapeDataString(refreshToken ?? "")
                + "&client_id=" + Uri.EscapeDataString(clientId ?? "")
                + "&client_secret=" + Uri.EscapeDataString(clientSecret ?? "");
            SB hc = new SB(b.JQ());

            // Required keys
            hc.jd().Add("client_id");
            hc.jd().Add("client_secret");
            hc.jd().Add("refresh_token");
            hc.jd().Add("code");

            // Optionals
            hc.dF(true);
            // The Contains checks stop duplicate entries when the same list is filled again.
            if (!hc.ja().Contains("access_token"))
                hc.ja().Add("access_token");

            if (!hc.ja().Contains("refresh_token"))
                hc.ja().Add("refresh_token");

            hc.dM(true);

            // Setup request
            hc.x("application/json");
            ct hd = new ct(hc);
            // The body is set before the URL, and both are set before the POST is sent.
            hd.f(query);
            hc.lx(tokenUrl);
            var response = new Sc().E(hd, "POST");

            SO Api = new SO(b);
            Api.sM(this);
            Api.K(response, "/json");
        }

        ///  <summary>
        ///  Returns an explanation of the last error.
        ///  </summary>
        ///  <returns>
        ///  A String containing the explanation.
        ///  </returns>
        /// <remarks>
        /// <para>
        ///   Whenever a procedure fails (returns false) this can be used to obtain an error message explaining what went wrong.
        /// </para>
        /// </remarks>
        public string yg()
        {
            string op=null;
            return op;
        }

        #region IStreamDeserializable
        public void ss(JQl<cOA> items)
        {
        }

        public void sL(cef c) {
            cOA conn = c.Jg();
            // "ExpiresIn" is written as empty when the response has no expires_in.
            c.aa("OAuthAccessToken", conn.MH("access_token"));
            c.aa("OAuthRefreshToken", conn.MH("refresh_token"));
            string expire_in = conn.MH("expires_in");
            c.aa("ExpiresIn", expire_in == null ? "" : expire_in);
            c.FL();
        }
        #endregion
    }

}
