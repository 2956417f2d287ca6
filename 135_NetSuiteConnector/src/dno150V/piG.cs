/*
 * Runs a getAll request for one record type and hands the response to piU for record extraction.
 * xW stores p in cjt and prepares cjz with the getAll action and the versioned messages namespace.
 * It then builds header content from cjz.U and this.P(p), checks that an account id was given, and
 * writes the getAll body. Finally it passes the text returned by cjz.C to rd.a along with a single
 * record path.
 */
using System;
using System.Linq;

namespace dno150V {
  //Represents an operation that can be performed by the NetSuite connection (like GetAll or Search).
  class piG : pTv, Kz
  {
    /// <summary>
    /// Returns the descriptor of inputs and outputs. recordtype is this operation's own input, and
    /// pTv.f is appended before the closing tag.
    /// </summary>
    public String oW()
    {
                string meta = "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'>" +
            "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
            "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
            "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
            "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
            "<input name='roleid'    desc='The id of the role for the user.' />" +
            "<input name='accountid' desc='The account associated with the user.' />" +
            "<input name='user'      desc='Your netsuite user name.' />" +
            "<input name='password'  desc='Your netsuite password.' />" +
            "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
            "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
            "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
            "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
            "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
            "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
            "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
      "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
      "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
      "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
      "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
      "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
      "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
      "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
      "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
      "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
      "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
      "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
      "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
      "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
      "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
      "<input name='recordtype' desc='The type of record to return all results from.'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<output name='*' desc='Outputs will vary depending on the record being returned.'/>" +
      pTv.f +
      "</rsb:info>";
      return meta;
    }
    
    public void xW(psi p)
    {
      this.cjt = p;
      this.H("webservicesurl");
      this.H("recordtype");
      this.Q();
      cjz.a(this.H());
      cjz.T("getAll");
      // The version input names the messages namespace, so version 2013_1 gives messages_2013_1.
      // The body template below reuses the same pattern.
      cjz.X(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", p.gh("version")));
      String content = this.cjz.U();
      // Header content is cjz.U followed by this.P(p), handed to cjz.b as one string.
      content += this.P(p);
      cjz.b(content);
      // The account check runs after the header content is set on cjz but before the body is
      // written and cjz.C is called. A missing accountid therefore throws what piK.w returns, and
      // no getAll body is written.
      if(pfz.Lp(p.gh("accountid")))
      {
        throw piK.w("GetAll", "An account must be specified in order to login to NetSuite.");
      }
      // {0} takes the version input and {1} takes the recordtype input after pfz.LX. Each line of
      // the body is indented and ends with CR LF.
      String getall = "    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
                      "      <record recordType=\"{1}\"/>\r\n" +
                      "    </getAll>\r\n";
      cjz.r(String.Format(getall, p.gh("version"), pfz.LX(p.gh("recordtype"))));
      cjz.a(this.S());
      String response = cjz.C();
      piU rd = new piU(p);
      // Only this one lowercase path is given, so rd.a is pointed at the record entries under the
      // getAll result's record list and nothing else.
      prz<String> paths = new prz<String>();
      paths.Add("/envelope/body/getallresponse/getallresult/recordlist/record");
      rd.a(response, paths);
    }
  }
}
