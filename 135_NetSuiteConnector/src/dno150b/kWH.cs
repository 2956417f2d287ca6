/*
 * Implements the GetAll operation. QC returns an rsb:info XML description of the inputs this
 * operation accepts, and eC runs the call. eC stores the input in the base-class field x and
 * passes webservicesurl and recordtype to X. It then drives the shared builder b in a fixed order:
 * the c() and W setup, the getAll action and its version namespace, a server string extended with
 * G(input), the getAll body, and a final b.J(i()). The text read from b.c() is handed to a new kvT
 * together with a single record XPath.
 */
using System;
using rsbdata;

namespace dno150b
{
  class kWH : kWg, mk
  {
    /// <summary>
    /// QC builds its description by plain string concatenation. Each input element carries a name
    /// and desc, and some also carry default, values, required or source attributes. The
    /// connection, credential, SSL, proxy and firewall entries are the same set the other
    /// operations in this namespace declare.
    /// </summary>
    public string QC()
    {
      string info = "";
      info += "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'>";
      info += "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>";
      info += "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />";
      info += "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />";
      info += "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />";
      info += "<input name='roleid'    desc='The id of the role for the user.' />";
      info += "<input name='accountid' desc='The account associated with the user.' />";
      info += "<input name='user'      desc='Your netsuite user name.' />";
      info += "<input name='password'  desc='Your netsuite password.' />";
      info += "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />";
      // The declared default of 2013_1 is the version that fills the {0} placeholder of both
      // namespace strings in eC whenever this default is applied.
      info += "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>";
      info += "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>";
      info += "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>";
      info += "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>";
      info += "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>";
      info += "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>";
      info += "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
      info += "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";
      info += "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />";
      info += "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />";
      info += "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />";
      info += "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />";
      info += "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />";
      info += "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />";
      info += "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />";
      info += "<input name='proxy_authtoken'   desc='The proxy authentication token.' />";
      info += "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>";
      info += "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />";
      info += "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />";
      info += "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />";
      info += "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />";
      info += "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>";
      info += "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
      info += "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>";
      info += "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>";
      // The operation-specific recordtype input is joined with + in one statement, together with
      // another sslcert and showsslstatus pair, so the finished string names those two inputs more
      // than once.
      info += "<input name='recordtype' desc='The type of record to return all results from.'/>" +
            "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
            "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";

      // The name '*' declares that output columns are not fixed; they follow the fields of
      // whichever record type is returned.
      info += "<output name='*' desc='Outputs will vary depending on the record being returned.'/>";
      // kWg.cay is inserted after every operation-specific element and before the closing rsb:info
      // tag, so whatever it holds lands inside the info element.
      info += kWg.cay;
      info += "</rsb:info>";
      return (info);
    }
    /// <summary>
    /// b.c() is read only after the action, namespace, server string, body and final b.J(i()) have
    /// all been applied to b; kvT only ever sees the text produced by that complete sequence.
    /// </summary>
    public void eC(klN input)
    {
      // x is assigned before any base-class call, so the parameterless calls X, W, c and i that
      // follow run with this request's input already in place.
      x = input;
      X("webservicesurl");
      X("recordtype");
      W();
      b.J(c());
      b.k("getAll");
      // With version 2013_1 the namespace becomes urn:messages_2013_1 followed by the fixed
      // platform suffix. The getAll element below builds its xmlns from the same input, so both
      // strings name the same version.
      b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",
        input.NA("version")));
      // The string from b.L() is extended with G(input) and written back through b.p, so G's text
      // is appended after what b.L returns rather than replacing it.
      String serverString = b.L();
      serverString = serverString + G(input);
      b.p(serverString);

      // This check comes after the setup calls on b but before any body is written. When it fails,
      // kvB.q builds the exception, tagged with the operation name GetAll.
      if (kJe.kx(input.NA("accountid")))
        throw kvB.q("GetAll", "An account must be specified in order to login to NetSuite.");

      // The template uses {0} for the version and {1} for the record type. The leading spaces and
      // \r\n pairs only lay out the text inside the SOAP body.
      String q = "    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
      "      <record recordType=\"{1}\"/>\r\n" +
      "    </getAll>\r\n";
      // The record type passes through kJe.kZ before it is inserted, while the version goes in
      // exactly as read from the input.
      q = String.Format(q,input.NA("version"), kJe.kZ(input.NA("recordtype")));

      b.W(q);
      b.J(i());

      String message = b.c();
      kvT pusher = new kvT(input);
      kBe<String> xpaths = new kBe<String>();
      // The path is written in lower case without namespace prefixes, unlike the element names in
      // the request. It points at each record under the getAll result's record list and is the
      // only path given to kvT.k.
      xpaths.Add("/envelope/body/getallresponse/getallresult/recordlist/record");
      pusher.k(message, xpaths);

    }
  }
}
