/*
 * Declares and runs an operation that fetches the status of one asynchronous job by its id.
 * GetDescription returns the shared connection inputs, the required id and the listed outputs
 * inside rsb:info, with the inherited cuy text included. Execute stores the context in cuw, calls
 * oH, then builds a job URL from the inherited j. It sends that URL through a SoapRequest with the
 * session value v in a header, loads the reply into an XmlReader and passes it to T with the
 * '/jobInfo' path.
 */
namespace Interop {
class GetJobStatusOperation : ConnectorOperationBase, IOperation {
  public string GetDescription() {
    // The closing rsb:info tag is appended after ConnectorOperationBase.cuy, so whatever cuy holds
    // ends up inside the info element.
    string description = "<rsb:info desc='Gets details about a job.'><ns prefix='sf' name='http://www.vendor.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='id' desc='The id of the job.' required='true' /><output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' /><output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' /><output name='totalrecords' desc='The total number of records matching the query.' /><output name='*' desc='Further output varies dependent upon the query.' />" + ConnectorOperationBase.cuy + "</rsb:info>";
    return description;
  }
  public void Execute(IConnectorContext context) {
    // The SoapRequest is created from context.Ur() before the i/xl step and before oH.
    SoapRequest request = new SoapRequest(context.Ur());
    if (ConnectorUtil.i()) {
      ConnectorUtil.xl(context, null);
    }
    cuw = context;
    // The job id is read through cuw, which now holds the context just assigned.
    string job = cuw.Uf("id");
    // oH(context) runs before j and v are read; both are used below to build the URL and the
    // session header.
    oH(context);
    try {
      // The request gets '1.0' via G and an XML content type with UTF-8 via S, and v is sent under
      // the X-SFDC-Session header name.
      request.G("1.0");
      request.S("application/xml; charset=UTF-8");
      request.Q("X-SFDC-Session", v);
      string url = StringHelper.w(j, 0, j.IndexOf("/Soap/")) + "/async/" + StringHelper.w(j, j.IndexOf("/c/") + 3, j.LastIndexOf("/")) + "/job/" + job;
      // The string returned by R for the finished URL is what reader.Y receives next.
      string data = request.R(url);
      XmlReader reader = new XmlReader();
      reader.Y(data);
      T(context, reader, "/jobInfo");
    } finally {
      // request.B() sits in finally, so it runs whether R, the XML load or T throws.
      request.B();
    }
  }
}
}
