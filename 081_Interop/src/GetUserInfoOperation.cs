/*
 * Declares and runs an operation that asks the remote SOAP service for details of the user tied to
 * the current session. Execute calls oH and sets the inherited client N up for the getUserInfo
 * call, with the session id v in a SessionHeader. It then runs the call and feeds the response
 * body to a SoapResponseParser, along with a map from SOAP fault paths to result keys. ReadFaults
 * looks those keys up in the context's current result and records any fault in errorCode and
 * errorMessage. After parsing, Execute throws a DecodeException if errorCode is set.
 */
namespace Interop {
class GetUserInfoOperation : ConnectorOperationBase, IOperation, IDisposable2 {
  /// <summary>
  /// errorCode and errorMessage are instance fields, so values set in ReadFaults are visible to
  /// Execute once parser.a has returned. A non-null errorCode is the only signal Execute checks.
  /// </summary>
  private string errorCode;
  private string errorMessage;
  public GetUserInfoOperation() {
  }
  public string GetDescription() {
    // Besides the shared connection inputs, the description takes no operation-specific input and
    // lists one output per user attribute. It ends with ConnectorOperationBase.cuy before the
    // closing tag.
    string description = "<rsb:info desc='Retrieves personal information for the user associated with the current session.'><ns prefix='sf' name='http://www.vendor.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name='AccessibilityMode' desc='Available in API version 7.0 and later. Indicates whether user interface modifications for the visually impaired are on (true) or off (false). The modifications facilitate the use of screen readers such as JAWS.' /><output name='CurrencySymbol' desc='Currency symbol to use for displaying currency values. Applicable only when organizationMultiCurrency is false.' /><output name='OrganizationId' desc='ID of the organization. Allows third-party tools to uniquely identify individual organizations in Salesforce, which is useful for retrieving billing or organization-wide setup information.' /><output name='OrganizationMultiCurrency' desc='Indicates whether the user&apos;s organization uses multiple currencies (true) or not (false).' /><output name='OrganizationName' desc='Name of the users organization or company.' /><output name='OrgDefaultCurrencyIsoCode' desc='Default currency ISO code. Applicable only when organizationMultiCurrency is false. When the logged-in user creates any objects that have a currency ISO code, the API uses this currency ISO code if it is not explicitly specified in the create() call.' /><output name='ProfileID' desc='ID of the profile associated with the role currently assigned to the user.' /><output name='RoleID' desc='Role ID of the role currently assigned to the user.' /><output name='SessionSecondsValid' desc='Number of seconds remaining until the user&apos;s session expires.' /><output name='UserDefaultCurrencyIsoCode' desc='Default currency ISO code. Applicable only when organizationMultiCurrency is true. When the logged-in user creates any objects that have a currency ISO code, the API uses this currency ISO code if it is not explicitly specified in the create() call.' /><output name='UserEmail' desc='The users email address.' /><output name='UserFullName' desc='The users full name.' /><output name='UserID' desc='The users id.' /><output name='UserLanguage' desc='Users language, which controls the language for labels displayed in an application. String is 2-5 characters long. The first two characters are always an ISO language code, for example fr or en. If the value is further qualified by country, then the string also has an underscore (_) and another ISO country code, for example US or UK. For example, the string for the United States is en_US, and the string for French Canadian is fr_CA.' /><output name='UserLocale' desc='Users locale, which controls the formatting of dates and choice of symbols for currency. The first two characters are always an ISO language code, for example fr or en. If the value is further qualified by country, then the string also has an underscore (_) and another ISO country code, for example US or UK. For example, the string for the United States is en_US, and the string for French Canadian is fr_CA.' /><output name='UserName' desc='Users login name.' /><output name='UserTimeZone' desc='Users time zone.' /><output name='UserType' desc='Type of user license assigned to the Profile associated with the user.' /><output name='UserUISkin' desc='Available in API version 7.0 and later. Returns the value Theme2 if the user is using the newer user interface theme of the online application, labeled Salesforce. Returns Theme1 if the user is using the older user interface theme, labeled Salesforce Classic. In the online application, this look and feel setting is configurable from Setup by clicking Customize | User Interface.' />" + ConnectorOperationBase.cuy + "</rsb:info>";
    return description;
  }
  public void Execute(IConnectorContext context) {
    if (ConnectorUtil.i()) {
      ConnectorUtil.xl(context, null);
    }
    // cuw is assigned and oH is called before any setting on N is made, since everything below
    // uses N, j and v.
    cuw = context;
    oH(context);
    // The client gets the enterprise SOAP namespace, an empty auth token, j as response schema,
    // getUserInfo as method name and the result element as endpoint path.
    N.SetMethodNamespace("urn:enterprise.soap.sforce.com");
    N.SetAuthToken("");
    N.SetResponseSchema(j);
    N.SetMethodName("getUserInfo");
    N.SetEndpoint("/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result");
    // The session header is appended to the header XML N already holds rather than replacing it,
    // so earlier header content is kept; v goes in as the sessionId text.
    string headerXml = N.GetHeaderXml();
    headerXml += "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + v + "</sessionId></SessionHeader>";
    N.SetHeaderXml(headerXml);
    // Execute runs after all the setters, and its response body is what the parser reads.
    N.Execute();
    string data = N.GetResponseBody();
    SoapResponseParser parser = new SoapResponseParser(context);
    // The map routes the SOAP fault code and fault string to the keys 'errorcode' and
    // 'exceptionMessage', the same names ReadFaults looks up.
    KeyValueMap map = new KeyValueMap();
    map.u("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
    map.u("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
    // parser.c gets 'sf', the prefix declared in the description's ns element, and parser.O gets
    // this operation before parsing starts.
    parser.c("sf");
    parser.O(this);
    // After parser.a returns, errorCode is the only thing inspected; Execute itself reads no
    // response values.
    parser.a(data, map, "/soapenv:Envelope/soapenv:Body/getUserInfoResponse/result", true);
    // The thrown DecodeException carries the stored message, which ReadFaults replaces with a
    // fixed text when HY is true for it.
    if (errorCode != null) {
      throw new DecodeException("GetUserInformation", errorMessage);
    }
  }
  /// <summary>
  /// ReadFaults branches on whether the current result from context.UX() has an 'errorcode' value.
  /// </summary>
  public void ReadFaults(IConnectorContext context) {
    IQueryResult result = context.UX();
    // With no error code, the result gets yb('sf:_') and context.UI() is called, and errorCode is
    // left unchanged.
    if (result.yN("errorcode") == null) {
      result.yb("sf:_");
      context.UI();
    } else {
      // With an error code present, both fault values are copied from the result, and UI is not
      // called.
      errorCode = result.yN("errorcode");
      errorMessage = result.yN("exceptionMessage");
      // Example: errorcode 'C42' with an exceptionMessage for which HY is true gives the fixed
      // text ending in 'Error Code: C42'.
      if (ConnectorUtil.HY(errorMessage)) {
        errorMessage = "Could not get UserInformation from Salesforce. Error Code: " + errorCode;
      }
    }
  }
}
}
