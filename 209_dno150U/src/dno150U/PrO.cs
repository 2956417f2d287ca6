/*
 * Sends a NetSuite getList request for one or more base references, each given by a type, a base
 * reference type, an internal id and an optional script id, and parses the records that come back.
 * ps passes webservicesurl to W and the three list names to d, checks that the lists line up, and
 * builds one baseRef line per type entry in a PHU buffer. It then passes the message name,
 * namespace, the w.U() string with A(a) appended, the body, and the values of T and X to members
 * of w, and takes the response string. A Prc set up from the optional listnames,
 * pushexactnetsuiteaggregates and pushonlist inputs parses it, with the record element under each
 * readresponse as the repeating node.
 */
using System;

namespace dno150U {
  class PrO : PvF, Um {
    public string @is() {
      return "<rsb:info desc='Executes a GetList operation on NetSuite. Used to get information about various types of records such as custom fields.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='basereftype#' desc='The type of base reference being used which the Type is a part of. This value must be extended from BaseRef. For instance, RecordRef or CustomizationRef.'/><input name='type#' desc='The type of data to get a list of information about.'/><input name='internalid#' desc='The internalid for the given element we are listing information about.'/><input name='scriptid#' desc='The scriptid for the element we are listing information about.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='*' desc='Outputs may vary depending on the specified internalid and basereftype.'/>" + cae + "</rsb:info>";
    }
    public void ps(PnY a) {
      caa = a;

      W("webservicesurl");

      d("type");
      d("basereftype");
      d("internalid");

      // The Gl counts compared here are the same ones that bound and guard the loop below.
      // basereftype must match both type and internalid, so 3 types need exactly 3 base reference
      // types and 3 internal ids. scriptid is not part of this check and may have fewer entries.
      if (a.Gl("basereftype") != a.Gl("type") || a.Gl("basereftype") != a.Gl("internalid"))
        throw PrL.X("GetList", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.");

      // x serves both the baseRef loop and the later listnames loop.
      int x;

      PHU types = new PHU();
      String internalIdString = "";
      String scriptIdString = "";

      // With two types and one scriptid, index 0 gets a scriptId attribute and index 1 gets an
      // empty string in its place, which leaves only an extra space between attributes, and XML
      // allows that.
      for(x = 0; x < a.Gl("type"); x++) {
        // Both attribute strings are reassigned on every pass, so a value from one index never
        // carries over to the next.
        internalIdString = a.Gl("internalid") > x ? "internalId=\"" + Pcg.IS(a.iD("internalid", x)) + "\"" : "";
        scriptIdString = a.Gl("scriptid") > x ? "scriptId=\"" + Pcg.IS(a.iD("scriptid", x)) + "\"" : "";
        // xsi:type is platformCore: plus the base reference type; for values Pcg.IS leaves as they
        // are, RecordRef, customer and 5 with no script id give <platformMsgs:baseRef
        // xsi:type="platformCore:RecordRef" internalId="5"  type="customer"/>.
        types.ac(String.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:{0}\" {1} {2} type=\"{3}\"/>\r\n", Pcg.IS(a.iD("basereftype", x)), internalIdString, scriptIdString, Pcg.IS(a.iD("type", x))));
      }

      // The setup runs in the same order as the getDeleted and customization operations: v first,
      // then the value of T into w.L, then the message name and namespace.
      v();
      w.L(T());
      w.j("getList");

      w.Q("urn:messages_" + a.GE("version") + ".platform.webservices.netsuite.com");

      // The string from w.U() is read, A(a) is appended, and the result is passed back to w.U, so
      // the existing content is extended rather than replaced.
      string innerXml = w.U();
      innerXml += A(a);
      w.U(innerXml);

      // The per-type lines are wrapped in one getList element; the closing tag has no trailing
      // line break, unlike each baseRef line.
      String items = "    <platformMsgs:getList>\r\n" + types.ToString() + "    </platformMsgs:getList>";

      w.e(items);

      // w.L receives T() before the body is set and X() only after it; keep the two calls on
      // either side of the body.
      w.L(X());

      string resp = w.e();

      PeT<string> repeatingNodes = new PeT<string>();
      repeatingNodes.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");

      PeT<string> itemNames = new PeT<string>();
      // listnames is optional. A value such as a,b goes to PHX.U with a comma separator and each
      // resulting entry is added to itemNames. With no value, itemNames stays empty but is still
      // passed to pr.Y.
      if (!Pcg.IY(a.GE("listnames"))) {
        string listNames = a.GE("listnames");
        String[] item = PHX.U(listNames, ",");
        for (x = 0; x < item.Length; x++)
          itemNames.Add(item[x]);
      }

      Prc pr = new Prc(a);

      // Each of these two options reaches pr only when it is set; when it is unset, pr gets no
      // call for it at all.
      if (!Pcg.IY(a.GE("pushexactnetsuiteaggregates")))
        pr.T(Pcg.L(a.GE("pushexactnetsuiteaggregates")));

      if (!Pcg.IY(a.GE("pushonlist")))
        pr.g(a.GE("pushonlist"));

      // pr.Y gets the item names before pr.X receives the response and the repeating path.
      pr.Y(itemNames);
      pr.X(resp, repeatingNodes);
    }
  }
}
