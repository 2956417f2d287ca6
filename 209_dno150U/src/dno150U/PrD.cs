/*
 * Requests the data center URLs for one NetSuite account with a getDataCenterUrls SOAP message and
 * hands the reply to Prc for parsing. @is returns a fixed XML descriptor of the accepted inputs
 * and the three domain outputs, with cae spliced in just before the closing rsb:info tag. ps
 * stores the input set in caa and passes the message name, namespace, body and endpoint URL to
 * members of w. It then gives the string returned by the argument-free w.e() to a Prc, with the
 * data center URL list marked as the repeating node. Of the inputs, only accountid and version
 * appear in the body, and usesandbox takes part in choosing the host.
 */
using System;

namespace dno150U {
  class PrD : PvF, Um {
    public string @is() {
      return "<rsb:info desc='Returns the data center urls associated specified user, password, and account.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='restdomain' desc='URL used by external client applications to access NetSuite through a RESTlet.'/><output name='webservicesdomain' desc='URL used by external client applications to access NetSuite through Web services.'/><output name='systemdomain' desc='URL to the NetSuite system domain associated with the given account.'/>" + cae + "</rsb:info>";
    }
    /// <summary>
    /// a is stored in caa before anything else; the endpoint line below reads version from caa
    /// while the other lines read it from a, and at that point both refer to the same object.
    /// </summary>
    public void ps(PnY a) {
      caa = a;
      e(false);

      w.j("getDataCenterUrls");

      // With version 2013_1 this gives urn:messages_2013_1.platform.webservices.netsuite.com; the
      // same text is rebuilt in the xmlns attribute of the body below, so the two must stay in
      // step.
      w.Q("urn:messages_" + a.GE("version") + ".platform.webservices.netsuite.com");

      // The account check runs after the message name and namespace are passed on but before the
      // body is built; without an account, the exception built by PrL.X is thrown under the label
      // GetDataCenterUrls.
      if (Pcg.IY(a.GE("accountid")))
        throw PrL.X("GetDataCenterUrls", "An account must be specified in order to login to NetSuite.");

      // Only the account value goes through Pcg.IS; version is inserted as given. The template is
      // a constant and the values are format arguments, so braces inside input values cannot upset
      // String.Format.
      w.e(String.Format
        (
          "    <getDataCenterUrls xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
          "      <account>{1}</account>\r\n" +
          "    </getDataCenterUrls>\r\n",
          a.GE("version"), Pcg.IS(a.GE("accountid"))
        )
      );

      // The host comes from j with the prefix webservices and the usesandbox value passed through
      // Pcg.L, and the path ends with the version; with version 2013_1 the URL ends in
      // /services/NetSuitePort_2013_1.
      w.L("https://" + j("webservices", Pcg.L(a.GE("usesandbox"))) + "/services/NetSuitePort_" + caa.GE("version"));

      string resp = w.e();

      Prc pr = new Prc(a);

      PeT<string> repeatingNodes = new PeT<string>();
      // The path is lower case and starts at the envelope root; the datacenterurls element is the
      // only path marked as repeating for pr.X.
      repeatingNodes.Add("/envelope/body/getdatacenterurlsresponse/getdatacenterurlsresult/datacenterurls");

      pr.X(resp, repeatingNodes);
    }
  }
}
