/*
 * Describes the inputs of an attach operation as an rsb:info XML string, and runs it. ps stores
 * the input, names webservicesurl and the four attachment inputs to W, calls v, and sets w up with
 * the operation name attach and a version-based namespace. It then fills a fixed request template,
 * passes it to w.e, and hands the returned reply to a Prc parser with one writeresponse path.
 * Compared with the other operations here, it leaves the header text alone, has no accountid
 * check, never reads pusherrors, and gives the parser no error or single-node list.
 */
using evdefen.util;

namespace dno150U {
  class PvX : PvF, Um {
    /// <summary>
    /// The @ prefix lets the C# keyword is serve as the method name. The four attach inputs near
    /// the end carry no default or required attribute, yet ps passes each of their names to W.
    /// </summary>
    public string @is() {
      string info = "<rsb:info desc='Attaches a specified attachment to a given record.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>"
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
          + "<input name='attachToInternalId' desc='The internalId of the record to attach the attachment to.'/>"
          + "<input name='attachToRecordType' desc='The record type of the record to attach the attachment to.'/>"
          + "<input name='attachmentInternalId' desc='The internalId of the attachment.'/>"
          + "<input name='attachmentRecordType' desc='The record type of the attachment.'/>"

           + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. "
             + "Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. "
             + "If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
          + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"

          +"<output name='*' desc='Outputs will vary depending on the record being returned.'/>"
          + PvF.cae + "</rsb:info>";
      return info;
    }

    /// <summary>
    /// ps has no loop because the body has one fixed shape with exactly two references, which a
    /// single string.Format call fills.
    /// </summary>
    public void ps(PnY input) {
      // caa takes the input before any inherited call runs. Later steps still read values straight
      // from the input parameter.
      caa = input;

      // The four names given to W are exactly the four values formatted into the template below.
      // Adding a reference input means changing W calls, the template, the format arguments and
      // @is together.
      W("webservicesurl");
      W("attachToInternalId");
      W("attachToRecordType");
      W("attachmentInternalId");
      W("attachmentRecordType");
      this.v();

      w.L(this.T());
      // The operation name given to w.j and the body element attach are separate literals and must
      // stay equal. The namespace follows version, so 2013_1 gives
      // urn:messages_2013_1.platform.webservices.netsuite.com, the same string as the formatted
      // xmlns on the attach element.
      w.j("attach");
      w.Q(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.GE("version")));
      // In this template, {0} is the version. {1} and {2} are the type and internalId of the
      // record being attached to, and {3} and {4} are those of the attached record. Any literal
      // brace added to this text must be written doubled, or string.Format throws a
      // FormatException.
      string attachRequest = "    <attach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n"
                      + "      <attachReference xsi:type=\"platformCore:AttachBasicReference\">\r\n"
                      +"        <platformCore:attachTo xsi:type=\"platformCore:RecordRef\" platformCore:type=\"{1}\" platformCore:internalId=\"{2}\"/>\r\n"
                      + "        <platformCore:attachedRecord xsi:type=\"platformCore:RecordRef\"  platformCore:type=\"{3}\" platformCore:internalId=\"{4}\"/>\r\n"
                      + "      </attachReference>\r\n"
                      + "    </attach>\r\n";
      // The arguments pair type before internalId for each reference, matching the placeholder
      // order. For example, attachToRecordType customer and attachToInternalId 7 render as
      // platformCore:type="customer" platformCore:internalId="7". Each value goes into its
      // attribute exactly as given.
      w.e( string.Format(attachRequest, input.GE("version"), input.GE("attachToRecordType"), input.GE("attachToInternalId"), input.GE("attachmentRecordType"),input.GE("attachmentInternalId")));
      // w.e is called first with the request text, then, after w.L gets X()'s result, with no
      // argument. That second call's return value is the response text.
      w.L(this.X());
      string responseXML = w.e();
      // No pusherrors setting, error list or single-node list reaches this parser. X runs with
      // Prc's initial configuration and only the writeresponse path under attachresponse.
      Prc parser = new Prc(input);
      PeT<string> infoNodes = new PeT<string>();
      infoNodes.Add("/envelope/body/attachresponse/writeresponse");
      parser.X(responseXML, infoNodes);
    }
  }
}
