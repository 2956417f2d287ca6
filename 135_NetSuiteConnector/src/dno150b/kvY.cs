/*
 * Implements an operation that asks NetSuite's SOAP web service for its server time, which is
 * useful as a connection test. QC describes the operation's inputs and its servertime output. eC
 * sets up the request on the inherited builder b, checks that an account id was given, and writes
 * a getServerTime element in the messages namespace for the requested API version. It then takes
 * the response from b.c() and hands it to kvT, which reads the getServerTime result path into the
 * item.
 */
namespace dno150b {
  internal class kvY : kWg, mk { 
   /// <summary>
   /// Lists the same inputs as the roles operation, plus a servertime output followed by the cay
   /// text, which is inserted before the closing tag.
   /// </summary>
   public string QC() {
      string info=
      "<rsb:info desc='Gets server time from NetSuite. Useful for testing the connection.'>"+
          "<ns prefix='netsuite' name='http://www.connector-ns.example/ns?NetsuiteOps/v1/'/>"+
          "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
          "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
          "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
          "<input name='roleid'    desc='The id of the role for the user.' />"+
         "<input name='accountid' desc='The account associated with the user.' />"+
          "<input name='user'      desc='Your netsuite user name.' />" +
          "<input name='password'  desc='Your netsuite password.' />"+
        		"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
          "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
          "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
          "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
          "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
          "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
          "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
          
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
          "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
          
          "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"+
          
          "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"+
          "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"+
          "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"+
          "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"+
          "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"+
          "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"+
          "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"+
          "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"+
          "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"+
          "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"+
          "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"+
          "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"+
          "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"+
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
          "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"+
          "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"+
          
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
          "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
          
          "<output name='servertime' desc='The time on the NetSuite server.'/>" + cay + 
          
        "</rsb:info>";
      return info;
    }
    
    public void eC(klN item) {
      x=item;
      // Only webservicesurl is passed to X here; the account id is checked further down, after the
      // builder has been set up.
      X("webservicesurl");
      W();
      // The request element written below sits between this b.J(c()) call and the b.J(i()) call
      // after it, so these calls must stay in this order.
      b.J(c());
      
      b.k("getServerTime");
      // The namespace depends on the version: the default 2013_1 gives
      // urn:messages_2013_1.platform.webservices.netsuite.com, and the same string is used for the
      // request element below.
      b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",item.NA("version")));
      
      // When kJe.kx reports the account id as empty, the call stops with kvB's table message
      // before anything is sent.
      if(kJe.kx(item.NA("accountid")))
        throw kvB.q("GetServerTime","An account must be specified in order to login to NetSuite.");
      
      // {0} is filled with the same version used for the namespace above, so the element and the
      // namespace match.
      string request="    <getServerTime xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\"/>\r\n";
      b.W(string.Format(request,item.NA("version")));
        
      b.J(i());
      string response=b.c();
        
      // kvT is built on the item and then given the response together with a list of paths to read
      // into it.
      kvT parser=new kvT(item);
      kBe<string> paths=new kBe<string>();
         
      // The single path names the getServerTime result under the envelope and body, written in
      // lower case as parser.k receives it.
      paths.Add("/envelope/body/getservertimeresponse/getservertimeresult");
      parser.k(response,paths);
    }
  }
}
