/*
 * Builds a NetSuite SOAP detach request from the caller's parameters and sends it through
 * InvokeWebServices. getSpecification returns the XML description of the accepted inputs and
 * outputs, ending with the shared kWg.COMMON_SPECIFICATION block. processConnectionMethod first
 * stores the parameters in m_oParams, because every NA lookup below reads from that field. It then
 * checks the detach inputs and builds the message in _oSOAPMgr as header, body and footer, in that
 * order. Only then does it serialise the message with toString and hand the text to
 * InvokeWebServices with the one response path it registers.
 */
using System;

namespace dno150b {

/// <summary>
/// m_oParams, _oSOAPMgr, verifyRequiredParameter, initSOAPManager and the header and footer helpers
/// used below are not declared here, so they come from kWg.
/// </summary>
internal class DetachAttachment : kWg, IConnectionMethod {

  public string getSpecification() {
    // The specification is one concatenated string literal. The detachFromInternalId,
    // detachFromRecordType, attachmentInternalId and attachmentRecordType inputs are the ones
    // processConnectionMethod reads into the request body. version, declared with a default, is
    // the value substituted into the message namespace.
    String sSpec = "<rsb:info desc=\'Detaches an attachment from a specified record.\'>"+
    "<ns prefix=\'netsuite\' name=\'http://www.melmetro.com/ns?NetsuiteOps/v1/\'/>"+
    "<input name=\'webservicesurl\' desc=\'The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com\' />"+
    "<input name=\'resturl\'   desc=\'The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com\' />"+
    "<input name=\'systemurl\' desc=\'The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com\' />"+
    "<input name=\'roleid\'    desc=\'The id of the role for the user.\' />"+
    "<input name=\'accountid\' desc=\'The account associated with the user.\' />"+
    "<input name=\'user\'      desc=\'Your netsuite user name.\' />"+
    "<input name=\'password\'  desc=\'Your netsuite password.\' />"+
    "<input name=\'cookies\'   desc=\'Optional cookies to pass to NetSuite in case a session is already established.\' />"+
     "<input name=\'version\'   desc=\'The version of the NetSuite API in usage.\' default=\'2013_1\' required=\'true\'/>"+
    "<input name=\'usesandbox\'  desc=\'A boolean indicating if you would like to use the sandbox.\' default=\'false\'/>"+
      "<input name=\'warningAsError\'  desc=\'A boolean indicating if warnings should be returned as errors.\' default=\'false\'/>"+
      "<input name=\'disableMandatoryCustomFieldValidation\'  desc=\'A boolean indicating if mandatory custom field validation should be disabled.\' default=\'false\'/>"+
       "<input name=\'ignoreReadOnlyFields\'  desc=\'A boolean indicating if you would like to use the sandbox.\' default=\'true\'/>"+
       "<input name=\'useaggregatepostfix\'  desc=\'A boolean indicating if you would like to append the aggregate postfix to aggregate column names.\' default=\'true\'/>" +
       "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>"+
       "<input name=showsslstatus       desc=\'Whether to return the list of SSL status messages.\' values=\'FALSE,TRUE\' default=\'FALSE\'/>"+
       "<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />"+
       "<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' />"+
       "<input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' />"+
       "<input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' />"+
       "<input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' />"+
       "<input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' />"+
       "<input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' />"+
       "<input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' />"+
       "<input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>"+
       "<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' />"+
       "<input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' />"+
       "<input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' />"+
       "<input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' />"+
       "<input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>"+

    //Logging
    "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>" +
    "<input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.\'/>"+
   "<input name=internalconfig#     desc=\'Sets a configuration setting on component.\'/>"+

   //Detach specific settings
   "<input name=\'detachFromInternalId\' desc=\'The internalId of the record to attach the attachment to.\'/>"+
   "<input name=\'detachFromRecordType\' desc=\'The record type of the record to attach the attachment to.\'/>"+
   "<input name=\'attachmentInternalId\' desc=\'The internalId of the attachment.\'/>"+
   "<input name=\'attachmentRecordType\' desc=\'The record type of the attachment.\'/>"+

    //SSL Settings
    "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/>" +
    "<input name=showsslstatus       desc=\'Whether to return the list of SSL status messages.\' values=\'FALSE,TRUE\' default=\'FALSE\'/>" +

    //Response
    "<output name=\'*\' desc=\'Outputs will vary depending on the record being returned.\'/>" +
    kWg.COMMON_SPECIFICATION +
    "</rsb:info>";

    return sSpec;
  }

  /// <summary>
  /// Validates the inputs, assembles the SOAP envelope and sends it. Nothing is returned here; the
  /// response is handled inside sendWebServiceMessage.
  /// </summary>
  public void processConnectionMethod(klN oParams) {

    // This must come first, since verification and every NA read below go through this field
    // rather than through the oParams argument.
    this.m_oParams = oParams;

    // webservicesurl is the only connection setting checked here. The other four checks cover
    // exactly the values substituted into the detach body below, so they run before the SOAP
    // manager is touched.
    verifyRequiredParameter("webservicesurl");
    verifyRequiredParameter("detachFromInternalId");
    verifyRequiredParameter("detachFromRecordType");
    verifyRequiredParameter("attachmentInternalId");
    verifyRequiredParameter("attachmentRecordType");

    // _oSOAPMgr is used on the next line, so initialisation has to precede createDocumentHeader.
    initSOAPManager();

    //create SOAP message
    _oSOAPMgr.createDocumentHeader(this.getDocumentHeader());
    _oSOAPMgr.setPrefix("detach");
    // The namespace is derived from version, e.g. version 2013_1 gives
    // urn:messages_2013_1.platform.webservices.netsuite.com, the same URN that the body's detach
    // element declares through placeholder {0}.
    _oSOAPMgr.setMsgNameSpace("urn:messages_"+this.m_oParams.NA("version")+".platform.webservices.netsuite.com");
    // Placeholder mapping: {0} is version, {1} and {2} are the type and internalId of the record
    // detached from, and {3} and {4} are the type and internalId of the attachment record.
    _oSOAPMgr.createMessage(System.String.Format(
      "    <detach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
      "      <detachReference xsi:type=\"platformCore:AttachBasicReference\">\r\n" +
      "        <platformCore:detachFrom xsi:type=\"platformCore:RecordRef\" platformCore:type=\"{1}\" platformCore:internalId=\"{2}\"/>\r\n"+
      "        <platformCore:detachedRecord xsi:type=\"platformCore:RecordRef\"  platformCore:type=\"{3}\" platformCore:internalId=\"{4}\"/>\r\n"+
      "      </detachReference>\r\n" +
      "    </detach>\r\n",
      this.m_oParams.NA("version"),
      this.m_oParams.NA("detachFromRecordType"),
      this.m_oParams.NA("detachFromInternalId"),
      this.m_oParams.NA("attachmentRecordType"),
      this.m_oParams.NA("attachmentInternalId")));
    // The footer is added after the message body and before toString, so the serialised text holds
    // all three parts in order.
    _oSOAPMgr.createDocumentFooter(this.getDocumentFooter());
    String sSoapMessage = _oSOAPMgr.toString();

    kBe<string> oResponsePathStrings = new kBe<string>();
    // Only one response path is registered, pointing at writeresponse inside detachresponse under
    // the envelope body.
    oResponsePathStrings.Add("/envelope/body/detachresponse/writeresponse");
    // InvokeWebServices receives the same parameter set, so the connection settings it uses are
    // those this method validated and read.
    InvokeWebServices oInvokeWebServices = new InvokeWebServices(this.m_oParams);
    oInvokeWebServices.sendWebServiceMessage(sSoapMessage, oResponsePathStrings);
  }
 }
}
