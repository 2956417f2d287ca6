/*
 * Requests a SAML token from PingFederate over WS-Trust. It builds a SOAP Issue request that
 * carries the username and password in a UsernameToken, posts it to the login URL and returns the
 * BinarySecurityToken text. The constructor reads the URL, credentials, auth scheme and optional
 * client-certificate settings. Each setting comes from the first non-empty of a plain name and an
 * IdPSystem-prefixed name in SSOProperties. GetSamlAssertion fills the template, configures the
 * request, posts it through PostSoapRequest and turns any failure or empty result into a
 * DetailedException. GetTimestamps supplies the created and expires pair for the security header.
 */
using System;
using System.Security;
namespace DataProvider{
  internal class PingFederateAuthenticator : ISsoProvider {
    private readonly string loginUrl;
    private readonly string user;
    private readonly string password;
    private readonly string appliesTo;
    private readonly IPropertyStore properties;
    private readonly string authScheme;
    private readonly string sslClientCert;
    private readonly string sslClientCertType;
    private readonly string sslClientCertSubject;
    private readonly string sslClientCertPassword;
    public PingFederateAuthenticator(IPropertyStore properties,string appliesTo) {
      this.properties=properties;
      this.appliesTo=appliesTo;
      ConnectionSettings2 settings=new ConnectionSettings2(properties);
      // A non-Okta scheme reads IdpUrl only, falling back to the SSOLoginUrl connection option.
      loginUrl=settings.GetLoginUrl(SsoScheme.PingFederate);
      authScheme=settings.GetFirstValue(new string[]{"authscheme","IdPSystemScheme"});
      sslClientCert=settings.GetFirstValue(new string[]{"SSLClientCert","IdPSystemSSLClientCert"});
      sslClientCertType=settings.GetFirstValue(new string[]{"SSLClientCertType","IdPSystemSSLClientCertType"});
      sslClientCertSubject=settings.GetFirstValue(new string[]{"SSLClientCertSubject","IdPSystemSSLClientCertSubject"});
      sslClientCertPassword=settings.GetFirstValue(new string[]{"SSLClientCertPassword","IdPSystemSSLClientCertPassword"});
      // The user name and password fall back to the plain user and password connection options
      // when no SSO-specific name is set.
      user=settings.GetUserName();
      password=settings.GetPassword();
    }
    public string GetSamlAssertion(RequestContext context) {
      string tokenType="urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser";
      string[] timestamps=GetTimestamps();
      // live is false whenever HTTPTestFile is set, which switches the clock- and GUID-based
      // values to fixed literals.
      bool live=StringUtil.IsNullOrEmpty(properties.GetOption("HTTPTestFile"));
      // The placeholders are: {0} and {1} for the created and expires times (Z is appended here),
      // {2} and {3} for the credentials, {4} and {6} for appliesTo, {5} for the message UUID and
      // {7} for the token type. The OnBehalfOf reference points back at the UsernameToken's
      // wsu:Id, so those two ids must stay equal if the template is edited.
      string template="<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">\n  <soap:Header>\n    <wsa:Action xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iF2x9uA9W1rO8zVxnV_6X4bWGckk\">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</wsa:Action>\n    <wsa:MessageID>urn:uuid:{5}</wsa:MessageID>\n    <wsa:To soap:mustUnderstand=\"1\">{6}</wsa:To>\n    <wsse:Security xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" soap:mustUnderstand=\"1\">\n      <wsu:Timestamp xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iHHqo9RfGQqZXBhuXUxTZGZoEvlc\">\n        <wsu:Created>{0}Z</wsu:Created>\n        <wsu:Expires>{1}Z</wsu:Expires>\n      </wsu:Timestamp>\n      <wsse:UsernameToken xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"iA7TPCWEdE5l38Q0z1SNSU8z_zSg\">\n        <wsse:Username>{2}</wsse:Username>\n        <wsse:Password Type=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText\">{3}</wsse:Password>\n      </wsse:UsernameToken>\n    </wsse:Security>\n  </soap:Header>\n  <soap:Body xmlns:wsu=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" wsu:Id=\"i8ZlrxQI7mKby70RpUUoo6JDA8rk\">\n    <wst:RequestSecurityToken xmlns:wst=\"http://docs.oasis-open.org/ws-sx/ws-trust/200512/\">\n      <wst:TokenType>{7}</wst:TokenType>\n      <wst:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</wst:RequestType>\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">\n        <wsa:EndpointReference xmlns:wsa=\"http://www.w3.org/2005/08/addressing\">\n          <wsa:Address>{4}</wsa:Address>\n        </wsa:EndpointReference>\n      </wsp:AppliesTo>\n      <wst:OnBehalfOf>\n        <wsse:SecurityTokenReference xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n          <wsse:Reference URI=\"#iA7TPCWEdE5l38Q0z1SNSU8z_zSg\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#UsernameToken\" />\n        </wsse:SecurityTokenReference>\n      </wst:OnBehalfOf>\n    </wst:RequestSecurityToken>\n  </soap:Body>\n</soap:Envelope>";
      object[] values=new object[8];
      // In test mode these literals keep the request body identical on every run, so a recorded
      // exchange can be replayed.
      values[0]=live?timestamps[0]:"1970-01-01T00:00:00.000";
      values[1]=live?timestamps[1]:"1970-01-01T00:05:00.000";
      // Escaping keeps XML special characters in user input from breaking the envelope. For
      // example, a password of a&b is sent as a&amp;b.
      values[2]=SecurityElement.Escape(user);
      values[3]=SecurityElement.Escape(this.password);
      values[4]=SecurityElement.Escape(appliesTo);
      values[5]=live?StringUtil.NewGuid():"00000000-0000-0000-0000-000000000000";
      values[6]=SecurityElement.Escape(appliesTo);
      // The token type is a constant, so it is inserted without escaping.
      values[7]=tokenType;
      string body=string.Format(template,values);
      HttpRequest2 request=ConnectionHelper.CreateHttpSettings((ConnectionContext)properties.GetConnection());
      request.SetUrl(loginUrl);
      request.SetContentType("application/soap+xml");
      request.SetEncodeSensitivePostData(true);
      // A Basic header is added only when authscheme equals Basic, ignoring case. Any other value
      // explicitly clears the Authorization on the request.
      if(StringUtil.EqualsIgnoreCase(this.authScheme,"Basic")){
        request.SetAuthScheme("Basic");
        request.SetAuthorization("Basic "+StringUtil.Base64Encode(user+":"+this.password));
      } else {
        request.SetAuthScheme("None");
        request.SetAuthorization(null);
      }
      if(!StringUtil.IsNullOrEmpty(sslClientCert)){
        request.SetSslClientCert(sslClientCert);
        request.SetSslClientCertPassword(this.sslClientCertPassword);
        // The client certificate is configured only when a certificate is given. An empty subject
        // becomes "*".
        request.SetSslClientCertSubject(StringUtil.IsNullOrEmpty(sslClientCertSubject)?"*":sslClientCertSubject);
        request.SetSslClientCertType(this.sslClientCertType);
      }
      string response=null;
      string assertion="";
      try {
        response=PostSoapRequest(body,request);
        XmlNavigator xml=new XmlNavigator();
        xml.Load(response);
        // A response without this path leaves assertion empty, and the check after the catch then
        // reports it.
        if(xml.HasXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken")){
          xml.SetXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken");
          assertion=xml.GetText();
        }
      }catch(Exception ex){
        string error="";
        // A null response means the post itself failed, so the exception text is reported.
        // Otherwise the body is read as a SOAP fault, and error stays empty when it has no
        // Fault/Code/Value.
        if(StringUtil.IsNullOrEmpty(response)){
          error=StringUtil.GetExceptionMessage(ex);
        }else{
          XmlNavigator fault=new XmlNavigator();
          fault.Load(response);
          if(fault.HasXPath("/Envelope/Body/Fault/Code/Value")){
            fault.SetXPath("/Envelope/Body/Fault/Code/Value");
            error="Code: "+fault.GetText();
            fault.SetXPath("/Envelope/Body/Fault/Reason/Text");
            error=error+", Message:"+fault.GetText();
          }
        }
        throw new DetailedException("PingFederate","Failed to get SAMLResponse Assertion: '"+error+"'");
      }
      if(StringUtil.IsNullOrEmpty(assertion)){
        throw new DetailedException("PingFederate","Failed to get SAMLResponse Assertion: 'Assertion is null.'");
      }
      return assertion;
    }
    protected internal static string[] GetTimestamps() {
      string[] timestamps=new string[2];
      DateTimeParser created=DateTimeParser.Now();
      // Expires is the created tick count plus a fixed offset, converted to UTC.
      DateTimeParser expires=new DateTimeParser(created.GetTicks()+3000000000L,false,false).ToUtc();
      // Both times are formatted to milliseconds with no zone suffix, because the template adds
      // the Z.
      timestamps[0]=created.Format("yyyy-MM-dd'T'HH:mm:ss.fff");
      timestamps[1]=expires.Format("yyyy-MM-dd'T'HH:mm:ss.fff");
      return timestamps;
    }
    protected internal string PostSoapRequest(string body,HttpRequest2 request) {
      // The body is sent as given, and Reset runs in finally whether the post succeeds or throws.
      HttpRequest http=new HttpRequest(request,false);
      string response=null;
      try {
        http.SetBody(body);
        response=new ReplayListener().SendPost(http);
      } finally {
        http.Reset();
      }
      return response;
    }
  }
}
