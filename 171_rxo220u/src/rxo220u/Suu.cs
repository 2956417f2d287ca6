/*
 * Signs in through a federation service and returns the resulting site cookies. g reduces the site
 * URL to https plus the value pO.WF returns. RequestSecurityToken posts a WS-Trust issue request
 * carrying the user name, password and a timestamp to fedAuthURL. SignIn checks the response for
 * an assertion and expiry, posts the token response as a wsignin1.0 form to the site's /_trust/
 * path, and joins the cookies that come back. The same SB carries both requests, with its URL and
 * content type changed between them.
 */
using System;


namespace rxo220u
{
  internal class Suu
  {
    public static string[] g(string userName, string password, string siteURL, cOA ct, string fedAuthURL, string relyingParty)
    {
      SB http = new SB(ct);

      string host = pO.WF(siteURL);

      siteURL = "https://" + host;

      http.lx(siteURL);

      string soap = RequestSecurityToken(http, fedAuthURL, relyingParty, userName, password);

      string[] rst = SignIn(http, siteURL, soap);

      // SignIn returns two entries: the cookie string first and the Expires text second.
      string[] output = new string[2];
      output[0] = rst[0];
      output[1] = rst[1];

      return output;
    }

    public Suu()
    {
    }

    private static string RequestSecurityToken(SB http, string fedAuthURL, string relyingParty, string username, string password)
    {
      http.dW("application/soap+xml");

      AG Date = new AG();

      String dateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";

      // Created is formatted before Date.C(5) is applied and Expires after it, both with the
      // numeric offset that zzz produces.
      string timestamp_created = Date.sc(dateFormat);

      Date.C(5);

      string timestamp_expires = Date.sc(dateFormat);

      ckS soap = new ckS();

      soap.Mg("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      soap.Mg("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
      soap.Mg("\r\n  <s:Header>");
      soap.Mg("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
      soap.Mg("\r\n    <a:ReplyTo>");
      soap.Mg("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
      soap.Mg("\r\n    </a:ReplyTo>");
      soap.Mg("\r\n    <a:To s:mustUnderstand=\"1\">").Mg(System.Security.SecurityElement.Escape(fedAuthURL)).Mg("</a:To>");
      soap.Mg("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
      soap.Mg("\r\n      <u:Timestamp Id=\"Timestamp\">");
      soap.Mg("\r\n        <u:Created>").Mg(timestamp_created).Mg("</u:Created>");
      soap.Mg("\r\n        <u:Expires>").Mg(timestamp_expires).Mg("</u:Expires>");
      soap.Mg("\r\n      </u:Timestamp>");
      soap.Mg("\r\n      <o:UsernameToken>");
      soap.Mg("\r\n        <o:Username>").Mg(System.Security.SecurityElement.Escape(username)).Mg("</o:Username>");
      soap.Mg("\r\n        <o:Password>").Mg(System.Security.SecurityElement.Escape(password)).Mg("</o:Password>");
      soap.Mg("\r\n      </o:UsernameToken>");
      soap.Mg("\r\n    </o:Security>");
      soap.Mg("\r\n  </s:Header>");
      soap.Mg("\r\n  <s:Body>");
      soap.Mg("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
      soap.Mg("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
      soap.Mg("\r\n        <a:EndpointReference>");
      // The relying party is written as given, unlike the escaped values in the header.
      soap.Mg("\r\n          <a:Address>").Mg(relyingParty).Mg("</a:Address>");
      soap.Mg("\r\n        </a:EndpointReference>");
      soap.Mg("\r\n      </wsp:AppliesTo>");
      soap.Mg("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
      soap.Mg("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
      soap.Mg("\r\n    </t:RequestSecurityToken>");
      soap.Mg("\r\n  </s:Body>");
      soap.Mg("\r\n</s:Envelope>");

      // The credentials are XML-escaped before being written into the envelope.
      ct pw = new ct(http);
      pw.f(soap.ToString());

      // The envelope is written through pw before the URL is switched to fedAuthURL, and the POST
      // goes through Sc.E, whose returned text is the response handed to SignIn.
      http.lx(fedAuthURL);
      http.dF(true);

      Sc conn = new Sc();

      string xml = conn.E(pw, "POST");

      return xml;
    }

    private static string[] SignIn(SB http, string siteURL, string xmlString)
    {
      AIf rst = new AIf();
      rst.Ax(xmlString);

      // A missing assertion or a missing Lifetime/Expires each throws Af with code 500, using the
      // fault detail text when the response has one and a generic message otherwise.
      if (!rst.AD("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion"))
      {
        if (rst.AD("/Envelope/Body/Fault/Detail/Text"))
        {
          rst.AL("/Envelope/Body/Fault/Detail/Text");
          throw new Af("500", rst.f());
        }

        throw new Af("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
      }

      if (!rst.AD("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires"))
      {
        if (rst.AD("/Envelope/Body/Fault/Detail/Text"))
        {
          rst.AL("/Envelope/Body/Fault/Detail/Text");
          throw new Af("500", rst.f());
        }

        throw new Af("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
      }

      rst.AL("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");

      String expires = rst.f();
      // After the expiry is read, the reader moves back to RequestSecurityTokenResponse, so
      // rst.Y() is taken at that element for the wresult field.
      rst.AL("/Envelope/Body/RequestSecurityTokenResponse");

      http.dW("application/x-www-form-urlencoded");
      http.lx(siteURL + "/_trust/");

      ct pw = new ct(http);
      pw.G("wresult", rst.Y());
      pw.G("wctx", siteURL);
      pw.G("wa", "wsignin1.0");

      // Any exception from the form post is ignored and pw.j() still runs, so cookies are read
      // from pw.K() whatever the outcome.
      try
      {
        pw.f();
      }
      catch (Exception)
      {
      }
      finally
      {
        pw.j();
      }

      ckS cookies = new ckS();
      cut ret;

      ret = pw.K();

      cuV keys = ret.K();

      int j = 0;

      // Cookies are joined as name=value pairs with ';' between them and none at the end; e.g. A=1
      // and B=2 give 'A=1;B=2'.
      while (keys.Ft())
      {
        if (j > 0)
        {
          cookies.Mg(";");
        }

        string remoteCookieName = pO.WV(keys.FB());
        string remoteCookieValue = pO.WV(ret.U(remoteCookieName));
        cookies.Mg(remoteCookieName).Mg("=").Mg(remoteCookieValue);

        j++;
      }

      String[] output = new string[2];
      output[0] = cookies.ToString();
      output[1] = expires;

      return output;
    }
  }
}
