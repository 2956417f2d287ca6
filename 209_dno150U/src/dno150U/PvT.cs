/*
 * Describes the inputs and outputs of an asyncDeleteList operation as an rsb:info XML string, and
 * runs that operation. ps stores the input in caa, makes the inherited W, d and v calls, sets w up
 * with the operation name and a namespace built from version, and extends the header with
 * this.A(input). It then builds a body from every record value, passes it to w.e, and hands the
 * reply text to a Prc parser. The parser gets its path lists before X reads the response, and the
 * accountid check throws only after the header steps have run.
 */
using System;
using evdefen.util;

namespace dno150U {
  class PvT : PvF, Um {
    /// <summary>
    /// The @ prefix is needed because is is a C# keyword. The text is one concatenation that ends
    /// in PvF.cae and the closing rsb:info tag, so whatever PvF.cae holds sits inside the info
    /// element.
    /// </summary>
    public string @is() {
      // The record# input described here corresponds to the record name that ps passes, with an
      // index, to input.iD. Each result is added to the body unchanged, so every record value has
      // to be a complete XML element on its own.
      string info = "<rsb:info desc='A list of records to delete from NetSuite asynchronously.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>"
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
          + "<input name='record#' desc='The complete xml entry to delete a single record.'/>"

           + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. "
             + "Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. "
             + "If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
          + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"

          + "<input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/>"
          + "<output name='*' desc='Other outputs may also be returned.'/>"
          + PvF.cae + "</rsb:info>";
      return info;
    }

    public void ps(PnY input) {
      caa = input;

      // W receives only webservicesurl and d receives record with 0, both before v. PvX passes
      // four more names to W and never calls d, so the d call belongs to the record-list
      // operations.
      W("webservicesurl");
      d("record", 0);
      this.v();

      // The name given to w.j and the body element asyncDeleteList are separate literals. Changing
      // one without the other makes the operation name and the body disagree.
      w.L(this.T());
      w.j("asyncDeleteList");

      // With the default version 2013_1 listed in @is, this gives
      // urn:messages_2013_1.platform.webservices.netsuite.com. The body element below formats the
      // same string, so both follow the version input.
      w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.GE("version")));
      // The text w.U() returns is kept, and this.A(input) is appended after it before the combined
      // string goes back to w.U.
      string envelopeHeader = w.U();
      envelopeHeader += this.A(input);
      w.U( envelopeHeader);

      // When Pcg.IY is true for accountid, the value PrL.X returns is thrown, with DeleteListAsync
      // as its label. By then the W, d, v and header calls have all run, but w.e has not been
      // called yet.
      bool isEmpty = Pcg.IY(input.GE("accountid"));
      if (isEmpty) {
        throw PrL.X("DeleteListAsync", "An account must be specified in order to login to NetSuite.");
      }
      PHU body = new PHU();
      body.ac(string.Format("    <asyncDeleteList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", input.GE("version")));
      // i runs from 0 while it stays below Gl("record"). When that is 0, the body is just the
      // opening and closing asyncDeleteList lines. Records go in by index order, so record 0 comes
      // first.
      for (int i = 0; i < input.Gl("record"); i++) {
        body.ac(input.iD("record", i));
      }

      body.ac("    </asyncDeleteList>\r\n");

      // w.e is called twice: first with the body text, then, after w.L gets X()'s result, with no
      // argument. The string that second call returns is the response the parser reads.
      w.e(body.ToString());
      w.L(this.X());
      string responseXML = w.e();

      Prc parser = new Prc(input);
      bool pushErrors = false;
      // parser.d is called only when Pcg.IY is false for pusherrors. Otherwise Prc keeps the
      // setting its constructor gave, and pushErrors is not read again.
      isEmpty = Pcg.IY(input.GE("pusherrors"));
      if (!isEmpty) {
        pushErrors = Pcg.L(input.GE("pusherrors"), false);
        parser.d(pushErrors);
      }
      // infoNodes and singleInfoNode are separate lists that hold the same asyncstatusresult path.
      // errorNodes points at status/statusdetail directly under the response element. The paths
      // are all lowercase, although the request element is asyncDeleteList.
      PeT<string> infoNodes = new PeT<string>();
      infoNodes.Add("/envelope/body/asyncdeletelistresponse/asyncstatusresult");
      PeT<string> errorNodes = new PeT<string>();
      errorNodes.Add("/envelope/body/asyncdeletelistresponse/status/statusdetail");
      PeT<string> singleInfoNode = new PeT<string>();
      singleInfoNode.Add("/envelope/body/asyncdeletelistresponse/asyncstatusresult");
      // r and M get their lists before X, which receives the response text together with infoNodes
      // and is the last call ps makes.
      parser.r(singleInfoNode);
      parser.M(errorNodes);
      parser.X(responseXML, infoNodes);
    }
  }
}
