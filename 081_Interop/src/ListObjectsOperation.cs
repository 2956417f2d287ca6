/*
 * Declares and runs an operation that lists the object types available through the remote SOAP
 * service's describeGlobal call. Execute clears the previous fault, builds a new
 * SalesforceSoapClient into N, and either copies serverurl and sessionid into j and v or calls os.
 * It then runs the call and parses each sobjects entry with a map that also catches SOAP faults.
 * ReadFaults records a fault in errorCode and errorMessage, and Execute throws a DecodeException
 * after parsing if errorCode is set.
 */
namespace Interop {
class ListObjectsOperation : ConnectorOperationBase, IOperation, IDisposable2 {
  /// <summary>
  /// errorCode is typed object but is only assigned null or a yN result here; the string
  /// concatenation in ReadFaults works on it either way.
  /// </summary>
  private object errorCode;
  private string errorMessage;
  public string GetDescription() {
    // The description declares objectcount and a numbered objectname# output, and appends
    // ConnectorOperationBase.cuy before the closing tag.
    string description = "<rsb:info desc='Gets the names of all objects available to your Salesforce account.'><ns prefix='sf' name='http://www.vendor.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name='objectcount'   desc='Count of the objects available.' /><output name='objectname#'   desc='Names of the objects available.' />" + ConnectorOperationBase.cuy + "</rsb:info>";
    return description;
  }
  public void Execute(IConnectorContext context) {
    if (ConnectorUtil.i()) {
      ConnectorUtil.xl(context, null);
    }
    cuw = context;
    // Both fault fields are cleared at the start of each Execute, so a fault recorded by an
    // earlier call on the same instance cannot cause a throw now.
    errorCode = null;
    errorMessage = null;
    // A fresh SalesforceSoapClient is built from the context on every call, and all settings below
    // go onto this new N.
    N = new SalesforceSoapClient(context);
    // The inputs are used only when HY is false for both sessionid and serverurl. A true result
    // for either one sends control to os(context), and neither input is copied here; for example,
    // a serverurl given without a sessionid goes to os.
    if (ConnectorUtil.HY(context.Uf("sessionid")) || ConnectorUtil.HY(context.Uf("serverurl"))) {
      os(context);
    } else {
      j = context.Uf("serverurl");
      v = context.Uf("sessionid");
    }
    N.SetMethodNamespace("urn:enterprise.soap.sforce.com");
    N.SetResponseSchema(j);
    N.SetMethodName("describeGlobal");
    // The header is set outright here, not appended to N's existing header XML, with v as the
    // sessionId.
    N.SetHeaderXml("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + v + "</sessionId></SessionHeader>");
    N.SetEndpoint("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result");
    N.Execute();
    string data = N.GetResponseBody();
    SoapResponseParser parser = new SoapResponseParser(context);
    KeyValueMap map = new KeyValueMap();
    map.u("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
    map.u("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
    // Besides the two fault paths, sobjects/name maps to 'tablename' and sobjects/queryable maps
    // to 'queryable'.
    map.u("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/name", "tablename");
    map.u("/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects/queryable", "queryable");
    parser.O(this);
    // parser.a is given the sobjects element path with false as its last argument, where the user
    // info operation passes its result path and true.
    parser.a(data, map, "/soapenv:Envelope/soapenv:Body/describeGlobalResponse/result/sobjects", false);
    // b and n are filled from N right after parsing and before the errorCode check, so they are
    // stored even on the path that throws.
    b = N.GetErrorMessages();
    ((ConnectorBase)this).n = N.GetResponseBytes();
    if (errorCode != null) {
      throw new DecodeException("ListObjects", errorMessage);
    }
  }
  public void ReadFaults(IConnectorContext context) {
    IQueryResult result = context.UX();
    // When there is no error code, context.UI() is called; unlike the user info operation, yb is
    // not called on the result first.
    if (result.yN("errorcode") == null) {
      context.UI();
    } else {
      errorCode = result.yN("errorcode");
      errorMessage = result.yN("exceptionMessage");
      // Example: errorcode 'C42' with an exceptionMessage for which HY is true gives the fixed
      // message ending in 'Error Code: C42'.
      if (ConnectorUtil.HY(errorMessage)) {
        errorMessage = "Could not get the list of tables from Salesforce. Error Code: " + errorCode;
      }
    }
  }
}
}
