/*
 * Describes the inputs of a checkAsyncStatus operation as an rsb:info XML string, and runs it for
 * one job. ps stores the input, calls W for webservicesurl and then v, sets w up with the
 * operation name and a version-based namespace, and appends a fixed preferences block to the
 * header. After the accountid check, it wraps the jobid value in a checkAsyncStatus body and
 * passes it to w.e. The returned reply goes to a Prc parser along with asyncstatusresult and
 * statusdetail path lists.
 */
using System;
using evdefen.util;

namespace dno150U {
  class Pvw : PvF, Um {
    /// <summary>
    /// jobid is marked required='true' in this text. ps names only webservicesurl to W and reads
    /// jobid just once, when it formats the body.
    /// </summary>
    public string @is() {
      string info = "<rsb:info desc='Checks the status of a given job.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>"
          + "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />"
          + "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />"
          + "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />"
          + "<input name='roleid'    desc='The id of the role for the user.' />"
          + "<input name='accountid' desc='The account associated with the user.' />"
          + "<input name='user'      desc='Your netsuite user name.' />"
          + "<input name='password'  desc='Your netsuite password.' />"
          + "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />"
          + "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>"
          + "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>"
          + "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>"
          + "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>"
          + "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>"
          + "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>"
          + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. "
             + "Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. "
             + "If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
          + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"

          + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
          + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
          + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
          + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
          + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
          + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
          + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
          + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
          + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
          + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
          + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
          + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
          + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
          + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
          + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. "
             + "Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. "
             + "If not specified any valid certificate will be accepted.' def='TRUSTED'/>"

          + "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
          + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"

          + "<input name='jobid' desc='The id of the job to retrieve results information about.' required='true'/>"
          + "<input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/>"

           + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. "
             + "Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. "
             + "If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
          + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"

          + PvF.cae + "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Unlike the list operations, ps calls neither d nor this.A. There are no record values, and
    /// the header gets fixed text instead of A's output.
    /// </summary>
    public void ps(PnY input) {
      caa = input;

      W("webservicesurl");

      this.v();
      w.L(this.T());
      w.j("checkAsyncStatus");

      // The default version 2013_1 gives urn:messages_2013_1.platform.webservices.netsuite.com.
      // The body element below uses the same format, so both follow the version input.
      w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.GE("version")));
      string envelopeHeader = w.U();
      // The preferences block is fixed text. ignoreReadOnlyFields is sent as true whatever the
      // input holds, and no other preference from @is is added here.
      envelopeHeader += "    <platformMsgs:preferences>\r\n"
                      + "      <platformMsgs:ignoreReadOnlyFields>true</platformMsgs:ignoreReadOnlyFields>\r\n"
                  + "    </platformMsgs:preferences>\r\n";
      w.U( envelopeHeader);

      // When Pcg.IY is true for accountid, PrL.X's result is thrown with the label
      // CheckAsyncStatus. The W, v and header calls have run by then, and w.e has not.
      bool isEmpty = Pcg.IY(input.GE("accountid"));
      if (isEmpty) {
        throw PrL.X("CheckAsyncStatus", "An account must be specified in order to login to NetSuite.");
      }
      
      PHU body = new PHU();
      body.ac(string.Format("    <checkAsyncStatus xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", input.GE("version")));
      // The jobid value is placed as text between the jobId tags exactly as given. For example,
      // jobid 42 yields "      <jobId>42</jobId>" followed by a line break.
      body.ac(string.Format("      <jobId>{0}</jobId>\r\n", input.GE("jobid")));
      body.ac("    </checkAsyncStatus>\r\n");

      // w.e is called once with the body, then again with no argument after w.L receives X(). That
      // second call's result is the response text.
      w.e(body.ToString());

      w.L(this.X());
      string responseXML = w.e();

      PeT<string> infoNodes;
      Prc parser = new Prc(input);
      bool pushErrors = false;
      // parser.d is reached only when Pcg.IY is false for pusherrors. Otherwise Prc keeps its
      // constructor's setting.
      isEmpty = Pcg.IY(input.GE("pusherrors"));
      if (!isEmpty) {
        pushErrors = Pcg.L(input.GE("pusherrors"), false);
        parser.d(pushErrors);
      }
      infoNodes = new PeT<string>();
      // infoNodes and singleInfoNode hold the same asyncstatusresult path in separate lists.
      // errorNodes points at status/statusdetail directly under checkasyncstatusresponse.
      infoNodes.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
      PeT<string> errorNodes = new PeT<string>();
      errorNodes.Add("/envelope/body/checkasyncstatusresponse/status/statusdetail");
      PeT<string> singleInfoNode = new PeT<string>();
      singleInfoNode.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
      // r and M are set before X reads the response with infoNodes, and X is the last call.
      parser.r(singleInfoNode);
      parser.M(errorNodes);
      parser.X(responseXML, infoNodes);
    }
  }
}
