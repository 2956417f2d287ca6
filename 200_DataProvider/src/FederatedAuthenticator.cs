/*
 * Obtains sign-in cookies for a site through a federated token exchange. GetFederatedCookies
 * rebuilds the site address as https, RequestSecurityToken posts a SOAP WS-Trust Issue request
 * carrying a username token to the security token service, and ParseTokenResponse checks the reply
 * and posts the issued token as a WS-Federation sign-in form to the site's /_trust/ address. One
 * HttpRequest2 carries through both posts, with its URL and content type reset before each one.
 * The caller gets the cookie text together with the token's expiry text.
 */
using System;
using System.Security;

namespace DataProvider
{
    internal class FederatedAuthenticator
    {
        /// <summary>
        /// Returns two strings: index 0 holds the cookies joined as name=value pairs separated by
        /// ";", and index 1 holds the Lifetime/Expires text from the token response. The settings
        /// and logger configure the single request object used for both posts.
        /// </summary>
        public static string[] GetFederatedCookies(string userName, string password, string siteUrl, AttributeCollection2 settings, string stsUrl, string appliesTo, Logger logger)
        {
            HttpRequest2 request = new HttpRequest2(settings, logger);
            string host = StringUtil.Sk(siteUrl);
            // The scheme is always forced to https, and the /_trust/ address built later is
            // appended to this rebuilt value.
            siteUrl = "https://" + host;
            request.SetUrl(siteUrl);
            string response = RequestSecurityToken(request, stsUrl, appliesTo, userName, password);
            string[] cookies = ParseTokenResponse(request, siteUrl, response);
            // Copying two entries needs ParseTokenResponse to return at least two, and it always
            // returns exactly two.
            string[] result = new string[2];
            result[0] = cookies[0];
            result[1] = cookies[1];
            return result;
        }

        /// <summary>
        /// Builds the SOAP 1.2 envelope and posts it to stsUrl, returning the raw response text.
        /// appliesTo goes into the AppliesTo endpoint address and names the party the token is
        /// requested for.
        /// </summary>
        private static string RequestSecurityToken(HttpRequest2 request, string stsUrl, string appliesTo, string userName, string password)
        {
            request.SetContentType("application/soap+xml");
            DateTimeParser now = new DateTimeParser();
            // The zzz specifier writes the local UTC offset such as +02:00, so Created and Expires
            // both carry an explicit time zone.
            string format = "yyyy-MM-dd'T'HH:mm:sszzz";
            string created = now.eJ(format);
            now.d(5);
            string expires = now.eJ(format);
            SqlBuilder envelope = new SqlBuilder();
            envelope.NM("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            envelope.NM("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
            envelope.NM("\r\n  <s:Header>");
            envelope.NM("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
            envelope.NM("\r\n    <a:ReplyTo>");
            envelope.NM("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
            envelope.NM("\r\n    </a:ReplyTo>");
            envelope.NM("\r\n    <a:To s:mustUnderstand=\"1\">").NM(stsUrl).NM("</a:To>");
            envelope.NM("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
            envelope.NM("\r\n      <u:Timestamp Id=\"Timestamp\">");
            envelope.NM("\r\n        <u:Created>").NM(created).NM("</u:Created>");
            envelope.NM("\r\n        <u:Expires>").NM(expires).NM("</u:Expires>");
            envelope.NM("\r\n      </u:Timestamp>");
            envelope.NM("\r\n      <o:UsernameToken>");
            // SecurityElement.Escape replaces <, >, &, " and ' with XML entities, so a user name
            // or password containing them keeps the envelope well formed.
            envelope.NM("\r\n        <o:Username>").NM(SecurityElement.Escape(userName)).NM("</o:Username>");
            envelope.NM("\r\n        <o:Password>").NM(SecurityElement.Escape(password)).NM("</o:Password>");
            envelope.NM("\r\n      </o:UsernameToken>");
            envelope.NM("\r\n    </o:Security>");
            envelope.NM("\r\n  </s:Header>");
            envelope.NM("\r\n  <s:Body>");
            envelope.NM("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
            envelope.NM("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
            envelope.NM("\r\n        <a:EndpointReference>");
            envelope.NM("\r\n          <a:Address>").NM(appliesTo).NM("</a:Address>");
            envelope.NM("\r\n        </a:EndpointReference>");
            envelope.NM("\r\n      </wsp:AppliesTo>");
            envelope.NM("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
            envelope.NM("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
            envelope.NM("\r\n    </t:RequestSecurityToken>");
            envelope.NM("\r\n  </s:Body>");
            envelope.NM("\r\n</s:Envelope>");
            HttpRequest body = new HttpRequest(request);
            body.SetBody(envelope.ToString());
            // The URL moves to the token service only here. ParseTokenResponse points the same
            // request back at the site before the second post.
            request.SetUrl(stsUrl);
            request.SetEncodeSensitivePostData(true);
            RecordingListener listener = new RecordingListener();
            string response = listener.A(body, "POST");
            return response;
        }

        /// <summary>
        /// Both an Assertion and a Lifetime/Expires element must be present. If either is missing,
        /// the SOAP fault's Detail/Text becomes the message of a DetailedException with code "500",
        /// and a fixed credentials message is used when there is no fault. On success the
        /// RequestSecurityTokenResponse element is posted as wresult to siteUrl/_trust/.
        /// </summary>
        private static string[] ParseTokenResponse(HttpRequest2 request, string siteUrl, string response)
        {
            XmlNavigator navigator = new XmlNavigator();
            navigator.Al(response);
            if (!navigator.AO("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion"))
            {
                if (navigator.AO("/Envelope/Body/Fault/Detail/Text"))
                {
                    navigator.z("/Envelope/Body/Fault/Detail/Text");
                    throw new DetailedException("500", navigator.Y());
                }
                throw new DetailedException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
            }
            if (!navigator.AO("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires"))
            {
                if (navigator.AO("/Envelope/Body/Fault/Detail/Text"))
                {
                    navigator.z("/Envelope/Body/Fault/Detail/Text");
                    throw new DetailedException("500", navigator.Y());
                }
                throw new DetailedException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
            }
            // Expires is read first, and the navigator is then moved to
            // RequestSecurityTokenResponse, because the wresult value below is taken from that
            // position.
            navigator.z("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
            string expires = navigator.Y();
            navigator.z("/Envelope/Body/RequestSecurityTokenResponse");
            request.SetContentType("application/x-www-form-urlencoded");
            request.SetUrl(siteUrl + "/_trust/");
            HttpRequest signIn = new HttpRequest(request);
            // wresult, wctx and wa=wsignin1.0 are the WS-Federation passive sign-in parameters,
            // and wctx carries the site URL.
            signIn.AddFormField("wresult", navigator.l());
            signIn.AddFormField("wctx", siteUrl);
            signIn.AddFormField("wa", "wsignin1.0");
            // Any exception from Post is caught and dropped, so cookies are read whatever the
            // outcome. Reset runs in the finally block in every case.
            try
            {
                signIn.Post();
            }
            catch (Exception)
            {
            }
            finally
            {
                signIn.Reset();
            }
            SqlBuilder cookieText = new SqlBuilder();
            CookieJar cookies = signIn.GetRequestCookies();
            ConnectionStringEnumerator names = cookies.W();
            // count puts a ";" before every cookie except the first, so cookies A=1 and B=2 give
            // "A=1;B=2". With no cookies the text is empty.
            int count = 0;
            while (names.ie())
            {
                if (count > 0)
                {
                    cookieText.NM(";");
                }
                string name = StringUtil.SY(names.ib());
                string value = StringUtil.SY(cookies.Y(name));
                cookieText = cookieText.NM(name).NM("=").NM(value);
                count++;
            }
            string[] result = new string[2];
            result[0] = cookieText.ToString();
            result[1] = expires;
            return result;
        }
    }
}
