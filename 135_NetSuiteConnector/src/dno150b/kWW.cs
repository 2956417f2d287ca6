using System;
using rsbdata;

namespace dno150b
{
  class kWW : kWg, mk
  {
    /// <summary>
    /// QC lists the same connection, credential, SSL, proxy and firewall inputs as the other
    /// operations, then adds customizationtype and includeinactives.
    /// </summary>
    public string QC()
    {
      string info = "";
      info += "<rsb:info desc='Gets information about the customizations specified from NetSuite.'>";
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
      // customizationtype is required and limited to ten values, with crmCustomField as the
      // default. eC uses the chosen value twice: once in the getCustomizationId body and once as
      // the type attribute of every baseRef line.
      info += "<input name='customizationtype' desc='The type of customization to get information about.' required='true' default='crmCustomField' values='crmCustomField,customList,customRecordType,entityCustomField,itemCustomField,itemNumberCustomField,itemOptionCustomField,otherCustomField,transactionBodyCustomField,transactionColumnCustomField'/>" +
       "<input name='includeinactives' desc='Boolean indicating if inactive customizations should be included in the response.' default='false'/>" +
       "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
       "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";

      // Output columns depend on the customization type, because the records read back by getList
      // differ with it.
      info += "<output name='*' desc='Outputs will vary depending on the customizationtype selected.'/>";
      info += kWg.cay;
      info += "</rsb:info>";
      return (info);
    }
    /// <summary>
    /// The first request only collects references; no records are read until the loop below sends
    /// getList with them. If rows.T() returns 0 before the loop starts, no getList request is sent
    /// at all.
    /// </summary>
    public void eC(klN input)
    {
      x = input;
      X("webservicesurl");
      X("customizationtype");
      W();
      b.J(c());
      // The action starts as getCustomizationId and is switched to getList inside the loop, on the
      // same builder b, before each batch body is written.
      b.k("getCustomizationId");
      b.R(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",
        input.NA("version")));

      // kvB.q tags this exception with GetAllCustomizations. The check sits before any body is
      // written to b.
      if (kJe.kx(input.NA("accountid")))
        throw kvB.q("GetAllCustomizations", "An account must be specified in order to login to NetSuite.");

      //Build the message to send to find out the records that are customized and get their id.
      String q = "    <platformMsgs:getCustomizationId>\r\n" +
      "      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
      "      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
      "    </platformMsgs:getCustomizationId>\r\n";
      // {0} receives customizationtype through kJe.kZ, and {1} receives includeinactives through
      // kJe.b with false as its second argument, which matches the false default QC declares. This
      // template qualifies its elements with the platformMsgs prefix instead of carrying an xmlns
      // attribute.
      q = string.Format(q, kJe.kZ(input.NA("customizationtype")), kJe.b(input.NA("includeinactives"), false));

      b.W(q);
      b.J(i());

      String message = b.c();
      kBe<String> xpaths = new kBe<String>();
      xpaths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
      kvT pusher = new kvT(input);
      pusher.I(message, xpaths, null, false);

      //Build the references needed to search for the records that are customized
      kTf customRef = new kTf();
      // Every element of rows is later cast to kWi, so the loop depends on each row being a kWi.
      kBd rows = pusher.T();
      // Each pass of the outer loop sends one getList request. If each rows.U(0) lowers rows.T()
      // by one, then 60 references give three passes, carrying 25, 25 and 10 baseRef lines.
      while(rows.T() > 0)
      {
        // The inner loop always reads the element at index 0 and then calls rows.U(0), so it works
        // from the front of rows. When rows.T() reaches 0, setting j to 25 makes j++ give 26 and
        // ends the loop, so a short last batch stops without another read.
        for(int j=0; j < 25; j++)
        {
          kWi preserver = (kWi)rows.W(0);
          // internalId and scriptId come from the row's W.a lookups, while the type attribute is
          // the customizationtype input, identical for every reference in every batch.
          customRef.Kl(string.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:CustomizationRef\" internalId=\"{0}\" scriptId=\"{1}\" type=\"{2}\"/>\r\n",preserver.W.a("internalId"), preserver.W.a("scriptId"), input.NA("customizationtype")));

          rows.U(0);
          if(rows.T() == 0)
            j = 25;
        }

        b.k("getList");
        // All baseRef lines gathered in customRef during this pass are wrapped in a single
        // platformMsgs:getList element.
        String finalMessage = "    <platformMsgs:getList>\r\n" + customRef.ToString() + "    </platformMsgs:getList>";
        b.W(finalMessage);
        b.J(i());

        message = b.c();
        // This is the same list object that carried the customizationref path. W(0) is called on
        // it before the record path is added, and that repeats on every pass, so the list is
        // reused across batches rather than rebuilt.
        xpaths.W(0);
        xpaths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
        // A new kvT is made for each batch, so the pusher whose rows drive the loop is never
        // reused for the getList responses.
        pusher = new kvT(input);
        pusher.k(message, xpaths);
          
        // customRef.V(0) is called once per batch, after the getList is sent and pushed, so the
        // next pass builds its baseRef lines in the same kTf object.
        customRef.V(0);
      }
    }
  }
}
