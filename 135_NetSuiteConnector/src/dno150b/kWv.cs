/*
 * Fetches one page of results of an asynchronous job. QC describes the inputs, and eC sends a
 * getAsyncResult request carrying jobid and pageindex. The request follows the same builder
 * sequence as kWH's getAll: base-class calls with x set, the action and version namespace on b,
 * the server string extended with G(input), then the body and a final b.J(i()). The response goes
 * to a kvT that receives an error path and an exception path before k pushes the writeresponse
 * elements. A given pusherrors value decides what is passed to pusher.c.
 */
using System;
using rsbdata;

namespace dno150b
{
  class kWv : kWg, mk
  {
    /// <summary>
    /// QC lists the shared connection inputs, then jobid, pageindex and pusherrors. It declares no
    /// output element.
    /// </summary>
    public string QC()
    {
      string info = "";
      info += "<rsb:info desc='Gets information about the results of an asynchronous request.'>";
      info += "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>";
      info += "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />";
      info += "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />";
      info += "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />";
      info += "<input name='roleid'    desc='The id of the role for the user.' />";
      info += "<input name='accountid' desc='The account associated with the user.' />";
      info += "<input name='user'      desc='Your netsuite user name.' />";
      info += "<input name='password'  desc='Your netsuite password.' />";
      info += "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />";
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
      // pageindex declares a default of 1, so the first page is requested when that default
      // applies. jobid has no default and goes into the request text exactly as given.
      info += "<input name='jobid' desc='The id of the job to retrieve results information about.' required='true'/>" +
       "<input name='pageindex' desc='The index of the page to return results from.' default='1' required='true'/>" +
       "<input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='true'/>" +
       "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
       "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";

      // kWg.cay goes after the operation-specific inputs and before the closing rsb:info tag.
      info += kWg.cay;
      info += "</rsb:info>";
      return (info);
    }
    /// <summary>
    /// b.c() is read only after the body and the final b.J(i()) have been applied; all kvT
    /// configuration below works on that finished text.
    /// </summary>
    public void eC(klN input)
    {
      x = input;
      // Only webservicesurl goes through X here; jobid, although marked required in QC, is not
      // passed to it.
      X("webservicesurl");
      W();
      b.J(c());
      b.k("getAsyncResult");
      // With version 2013_1 the namespace reads urn:messages_2013_1 plus the platform suffix. The
      // getAsyncResult element's xmlns below is built from the same input.
      b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",
        input.NA("version")));
      // b.L()'s string is extended with G(input) and written back through b.p, the same step kWH
      // takes before its body.
      String serverString = b.L();
      serverString = serverString + G(input);
      b.p(serverString);

      // Tagged with GetAsyncResults. No body has been written to b when this throws.
      if (kJe.kx(input.NA("accountid")))
        throw kvB.q("GetAsyncResults", "An account must be specified in order to login to NetSuite.");

      // The body is built in four appends to a kTf: the opening element with its namespace, jobId,
      // pageIndex, and the closing tag. For jobid 42 and pageindex 2 the lines read
      // <jobId>42</jobId> and <pageIndex>2</pageIndex>, since neither value passes through kJe.kZ.
      kTf request = new kTf();
      request.Kl(string.Format("    <getAsyncResult xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", input.NA("version")));
      request.Kl(string.Format("      <jobId>{0}</jobId>\r\n", input.NA("jobid")));
      request.Kl(string.Format("      <pageIndex>{0}</pageIndex>\r\n", input.NA("pageindex")));
      request.Kl("    </getAsyncResult>\r\n");

      b.W(request.ToString());
      b.J(i());

      String message = b.c();
      kvT pusher = new kvT(input);
      // pusherrors starts false and changes only when the kJe.kx check on the input fails. Only
      // then is the value parsed by kJe.b with false as its second argument and handed to
      // pusher.c; otherwise pusher.c is never called.
      bool pusherrors=false;
      if (!kJe.kx(input.NA("pusherrors")))
      {
        pusherrors = kJe.b(input.NA("pusherrors"), false);
        pusher.c(pusherrors);
      }
      // paths and errorPaths hold the same writeresponse XPath. One list goes to R and the other
      // to k, so every writeresponse element is matched by both.
      kBe<String> paths = new kBe<String>();
      paths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");



      kBe<String> exPaths = new kBe<String>();
      // The statusdetail path under getasyncresultresponse is handed to T, the call that kWq feeds
      // with its exceptionxpath# values.
      exPaths.Add("/envelope/body/getasyncresultresponse/status/statusdetail");

      kBe<String> errorPaths = new kBe<String>();
      errorPaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");
      // R and T are both called before k, so both path lists are in place when the message is
      // handed over.
      pusher.R(errorPaths);
      pusher.T(exPaths);

      pusher.k(message,paths);
    }
  }
}
