/*
 * Runs a NetSuite getDeleted search whose body is the caller's own filter XML, optionally paged,
 * and parses the deleted record list from the reply. ps passes webservicesurl and filter to W,
 * then sets up the call through v, T, w.j and w.Q and appends A(a) to the string from w.U(). The
 * body is built in a PHU buffer: the opening getDeleted tag with the versioned namespace, the
 * filter text, an optional pageIndex element and the closing tag. The response goes to a Prc that
 * is given a base path, a status detail list passed to pr.M, and deletedrecord as the repeating
 * node.
 */
namespace dno150U {
  class PrP : PvF, Um {
    public string @is() {
      return "<rsb:info desc='A list of records that have been deleted from NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='filter' desc='The complete filter to use when seaching for deleted results. Do not include the getDeleted tags.'/><input name='pageindex' desc='The current page number to request. Required in 2015_1 and higher versions.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='baseref_internalid' desc='The id of the deleted record.'/><output name='*' desc='Other outputs may also be returned.'/>" + cae + "</rsb:info>";
    }
    public void ps(PnY a) {
      caa = a;

      W("webservicesurl");
      // filter gets the same W call as webservicesurl. Because ps writes the getDeleted tags
      // itself and inserts filter between them, the filter must not contain those tags.
      W("filter");

      v();
      w.L(T());
      w.j("getDeleted");
      w.Q("urn:messages_" + a.GE("version") + ".platform.webservices.netsuite.com");

      // The string from w.U() is extended with A(a) and written back, so what was there before is
      // kept.
      string innerXml = w.U();
      innerXml += A(a);
      w.U(innerXml);

      // Here the account check comes after the header content is rebuilt and the URL and message
      // name are passed on, but before the body is built; without an account, the exception is
      // raised under the label GetDeleted.
      if (Pcg.IY(a.GE("accountid")))
        throw PrL.X("GetDeleted", "An account must be specified in order to login to NetSuite.");

      PHU sq = new PHU();
      // With version 2013_1 the opening tag is <getDeleted
      // xmlns="urn:messages_2013_1.platform.webservices.netsuite.com">, matching the namespace
      // passed to w.Q; version is inserted without Pcg.IS.
      sq.ac("    <getDeleted xmlns=\"urn:messages_" + a.GE("version") + ".platform.webservices.netsuite.com\">\r\n");
      // filter is added verbatim, with no Pcg.IS call and no line break of its own, between the
      // opening tag and the optional pageIndex element.
      sq.ac(a.GE("filter"));

      // pageindex is also inserted as given, so 2 gives <pageIndex>2</pageIndex>; when it is
      // unset, no element is written.
      if (!Pcg.IY(a.GE("pageindex")))
        sq.ac("      <pageIndex>" + a.GE("pageindex") + "</pageIndex>\r\n");

      sq.ac("    </getDeleted>\r\n");

      w.e(sq.ToString());

      // X() reaches w.L only after the body is passed to w.e, mirroring the getList order.
      w.L(X());

      string resp = w.e();

      Prc pr = new Prc(a);

      PeT<string> repeatingNodes = new PeT<string>();
      // Each deletedrecord under deletedrecordlist is the repeating node given to pr.X.
      repeatingNodes.Add("/envelope/body/getdeletedresponse/getdeletedresult/deletedrecordlist/deletedrecord");

      PeT<string> eN = new PeT<string>();
      // eN holds one path, the statusdetail under the result status. It goes to pr.M and is kept
      // separate from the repeating node list.
      eN.Add("/envelope/body/getdeletedresponse/getdeletedresult/status/statusdetail");

      // The path given to pr.j ends with a slash and is the common prefix of both the repeating
      // path and the status detail path.
      pr.j("/envelope/body/getdeletedresponse/getdeletedresult/");

      // pr.j, pr.o(false) and pr.M are all set before pr.X, which receives the response last.
      pr.o(false);
      pr.M(eN);
      pr.X(resp, repeatingNodes);
    }
  }
}
