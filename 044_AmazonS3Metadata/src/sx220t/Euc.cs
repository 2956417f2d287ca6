/*
 * Performs a federated username and password sign-in and returns the resulting cookie header and
 * token expiry. M rebuilds the site as https plus its host, n posts a WS-Trust issue request
 * carrying a username token to stsUrl, and o reads the returned assertion. o then posts that
 * assertion to the site's /_trust/ endpoint and collects the cookies the post sets. The same tyN
 * client is reused throughout, with its URL and content type changed between steps.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class Euc {
    
     public static string[] M(string user, string password, string site, utQ config, string stsUrl, string appliesTo) {
       
      tyN http = new tyN(config);
      
      String host = tQr.du(site);
      site = "https://" + host;
      
      http.Yu(site);
      
      String response = n(http, stsUrl, appliesTo, user, password);
      String[] tokens = o(http, site, response);
      // The result holds the cookie string first and the Expires text second.
      String[] result = { tokens[0], tokens[1] };
      return result;
    }

    private static string n(tyN http, string stsUrl, string appliesTo, string user, string password) {
      http.bM("application/soap+xml");

      // Created and Expires come from the same thr; Expires is formatted again after time.o(5).
      // Both use seconds and a zone offset.
      thr time = new thr();
      string format = "yyyy-MM-dd'T'HH:mm:sszzz";
      string created = time.VX(format);
      time.o(5);
      string expires = time.VX(format);

      // Construct SOAP request
      uuI l = new uuI();
      l.Jg("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      l.Jg("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
      l.Jg("\r\n  <s:Header>");
      l.Jg("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
      l.Jg("\r\n    <a:ReplyTo>");
      l.Jg("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
      l.Jg("\r\n    </a:ReplyTo>");
      // stsUrl, user and password pass through SecurityElement.Escape, so characters such as < or
      // & in a password do not break the XML.
      l.Jg("\r\n    <a:To s:mustUnderstand=\"1\">").Jg(System.Security.SecurityElement.Escape(stsUrl)).Jg("</a:To>");
      l.Jg("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
      l.Jg("\r\n      <u:Timestamp Id=\"Timestamp\">");
      l.Jg("\r\n        <u:Created>").Jg(created).Jg("</u:Created>");
      l.Jg("\r\n        <u:Expires>").Jg(expires).Jg("</u:Expires>");
      l.Jg("\r\n      </u:Timestamp>");
      l.Jg("\r\n      <o:UsernameToken>");
      l.Jg("\r\n        <o:Username>").Jg(System.Security.SecurityElement.Escape(user)).Jg("</o:Username>");
      l.Jg("\r\n        <o:Password>").Jg(System.Security.SecurityElement.Escape(password)).Jg("</o:Password>");
      l.Jg("\r\n      </o:UsernameToken>");
      l.Jg("\r\n    </o:Security>");
      l.Jg("\r\n  </s:Header>");
      l.Jg("\r\n  <s:Body>");
      l.Jg("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
      l.Jg("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
      l.Jg("\r\n        <a:EndpointReference>");
      l.Jg("\r\n          <a:Address>").Jg(appliesTo).Jg("</a:Address>");
      l.Jg("\r\n        </a:EndpointReference>");
      l.Jg("\r\n      </wsp:AppliesTo>");
      l.Jg("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
      l.Jg("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
      l.Jg("\r\n    </t:RequestSecurityToken>");
      l.Jg("\r\n  </s:Body>");
      l.Jg("\r\n</s:Envelope>");

      twQ request = new twQ(http);
      request.n(l.ToString());
      
      // The request body is attached from the client first; only then is the URL switched to
      // stsUrl and bq(true) set, before the POST.
      http.Yu(stsUrl);
      http.bq(true);
      twZ sender = new twZ();
      String response = sender.R(request, "POST");
      return response;
    }
    
    private static string[] o(tyN http, string site, string response) {
      // Response is XML. Parse it sec tokens.
      tKK xml = new tKK();
      xml.HH(response);
      // A missing assertion, or a missing Lifetime/Expires, each throws thD with code 500. The
      // message is the fault detail text when the response carries one, and a generic credentials
      // message otherwise.
      bool found = xml.Hq("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion");
      // Check if we have a security error
      if (!found) {
        if (xml.Hq("/Envelope/Body/Fault/Detail/Text")) {
          xml.D("/Envelope/Body/Fault/Detail/Text");
          throw new thD("500", xml.x());
        }
        
        throw new thD("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
      }
      found = xml.Hq("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
      if (!found) {
        if (xml.Hq("/Envelope/Body/Fault/Detail/Text")) {
          xml.D("/Envelope/Body/Fault/Detail/Text");
          throw new thD("500", xml.x());
        }
        
        throw new thD("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
      }
      
      xml.D("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
      String expires = xml.x();
      // Positions on the RequestSecurityTokenResponse element so that xml.t() supplies the wresult
      // value. wctx is set to the site and wa to wsignin1.0.
      xml.D("/Envelope/Body/RequestSecurityTokenResponse");
      http.bM("application/x-www-form-urlencoded");
      http.Yu(site + "/_trust/");
      twQ signIn = new twQ(http);
      signIn.t("wresult", xml.t());
      signIn.t("wctx", site);
      signIn.t("wa", "wsignin1.0");
      // Any exception from the post is caught and dropped, and v() still runs, so the cookies are
      // read from whatever signIn holds afterwards.
      try {
          signIn.e();
      } catch (Exception) {
      } finally {
          signIn.v();
      }
      
      uuI cookies = new uuI();
      uNo cookieTable = signIn.G();
      uNF keys = cookieTable.x();
      int count = 0;
      // Cookies are joined as name=value pairs separated by ';' with no space, such as "a=1;b=2".
      // Names and values pass through tQr.aX.
      while (keys.Zw()) {
        if (count > 0) {
          cookies.Jg(";");
        }
        String name = tQr.aX((String)keys.JZ());
        String value = tQr.aX((String)cookieTable.v(name));
        cookies = cookies.Jg(name).Jg("=").Jg(value);
        count++;
      }
      String[] result = new String[2];result[0] = cookies.ToString();result[1] = expires;
      return result;
    }
  }
}
