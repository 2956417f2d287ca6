/*
 * Each of the four classes below derives from qvH, implements kX, and pairs an Fv that returns a
 * fixed XML description of its inputs and outputs with an Hv that carries out one request for a
 * qFM item. Hv always stores the item in the inherited field R first. qlG and qlW then go through
 * j(), d.Y(t()), d.b, d.L and a header built from d.Q() plus Q(item). qlB instead builds d afresh
 * with qlI. All three put a request body on d with d.E, call d.Y(k()) and read a reply string from
 * d.w, which qlG and qlW hand to a qlj parser. qlX makes no request of its own; it looks a type up
 * in a schema object built by qle and writes one "value" per entry it finds.
 */
using System;
using System.Threading;
using System.Web;
using System.Runtime.InteropServices;
using qvk;
using qxT;
using qxq;
using qFM = qxT.qxe;
namespace dno150J
{
  /// <summary>
  /// Handles the getDeleted request: the body is the caller's filter wrapped in a versioned
  /// getDeleted element, with an optional pageIndex, and qlj is pointed at each deletedrecord
  /// element of the reply.
  /// </summary>
  internal class qlG : qvH, kX
  {

    /// <summary>
    /// Returns identical text on every call; the only part not written inline is qvH.cim, which is
    /// inserted just before the closing rsb:info tag so whatever it holds ends up inside the info
    /// element.
    /// </summary>
    public string Fv()
    {
      // The filter input declared here is spliced into the request by Hv exactly as given, so it
      // must be the inner markup of getDeleted without the getDeleted tags, which is what its
      // description asks for.
      string info = "<rsb:info desc='A list of records that have been deleted from NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='filter' desc='The complete filter to use when seaching for deleted results. Do not include the getDeleted tags.'/><input name='pageindex' desc='The current page number to request. Required in 2015_1 and higher versions.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='baseref_internalid' desc='The id of the deleted record.'/><output name='*' desc='Other outputs may also be returned.'/>" + qvH.cim + "</rsb:info>";
      return info;
    }//#method-end

    public void Hv(qFM item)
    {
      // The item is stored in the inherited field R before any other step; every Hv in this file
      // does this as its first statement.
      R = item;
      // E is called only for webservicesurl and filter. The account is checked separately further
      // down, and version and pageindex are read without such a call.
      E("webservicesurl");
      E("filter");
      j();
      d.Y(t());
      d.b("getDeleted");
      // The version input is inserted into the namespace, so the default version 2013_1 gives
      // urn:messages_2013_1.platform.webservices.netsuite.com.
      d.L(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", item.KP("version")));
      // The header is built in a fixed order: the text from d.Q() comes first, Q(item) is appended
      // after it, and only the joined string is passed to d.D.
      string header = d.Q();
      header += Q(item);
      d.D(header);
      // The account check runs after the header is set on d but before the body is built and
      // before d.w, so a missing account ends the call with this message and no reply is read.
      if(qad.dr(item.KP("accountid")))
      {
        throw qlk.E("GetDeleted", "An account must be specified in order to login to NetSuite.");
      }
      qGO body = new qGO();
      // The opening tag repeats the versioned namespace used for d.L above, so the header and body
      // refer to the same version string.
      body.Jq(string.Format("    <getDeleted xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", item.KP("version")));
      // The filter text is appended as given, with no qad.dt wrapping such as qlW and qlB use for
      // their values, so its markup becomes the child elements of getDeleted.
      body.Jq(item.KP("filter"));
      // The pageIndex element is added only when qad.dr is false for pageindex. For example,
      // pageindex "2" appends "      <pageIndex>2</pageIndex>\r\n" just before the closing
      // getDeleted tag.
      bool hasPageIndex = !qad.dr(item.KP("pageindex"));
      if(hasPageIndex)
      {
        body.Jq(string.Format("      <pageIndex>{0}</pageIndex>\r\n", item.KP("pageindex")));
      }
      body.Jq("    </getDeleted>\r\n");
      // In all three request classes the order is the same: the body goes to d.E, then d.Y(k())
      // runs, and only then is the reply read from d.w.
      d.E(body.ToString());
      d.Y(k());
      string response = d.w();
      // The parser is configured with the result prefix, k(false) and the statusdetail path before
      // b receives the reply and the record paths; b is the only call here that is given the reply
      // string.
      qlj parser = new qlj(item);
      qGd<string> recordPaths = new qGd<string>();
      // Each deletedrecord element under deletedrecordlist is selected as a record, and the path
      // is written entirely in lower case.
      recordPaths.Add("/envelope/body/getdeletedresponse/getdeletedresult/deletedrecordlist/deletedrecord");
      qGd<string> statusPaths = new qGd<string>();
      // Status details are given to the parser with L, separately from the record list, so they
      // are not selected as records.
      statusPaths.Add("/envelope/body/getdeletedresponse/getdeletedresult/status/statusdetail");
      parser.Q("/envelope/body/getdeletedresponse/getdeletedresult/");
      parser.k(false);
      parser.L(statusPaths);
      parser.b(response, recordPaths);
    }//#method-end

  }

  /// <summary>
  /// Handles the getList request: one baseRef element is written for each position of the type
  /// input, and the matching basereftype, internalid and optional scriptid values are taken from
  /// the same position.
  /// </summary>
  internal class qlW : qvH, kX
  {

    public string Fv()
    {
      // The inputs marked with # (basereftype, type, internalid, scriptid) are the ones Hv reads
      // by position with Fc and counts with Ky. The listnames, pushexactnetsuiteaggregates and
      // pushonlist inputs read by Hv are not declared in this text.
      string info = "<rsb:info desc='Executes a GetList operation on NetSuite. Used to get information about various types of records such as custom fields.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='basereftype#' desc='The type of base reference being used which the Type is a part of. This value must be extended from BaseRef. For instance, RecordRef or CustomizationRef.'/><input name='type#' desc='The type of data to get a list of information about.'/><input name='internalid#' desc='The internalid for the given element we are listing information about.'/><input name='scriptid#' desc='The scriptid for the element we are listing information about.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='*' desc='Outputs may vary depending on the specified internalid and basereftype.'/>" + qvH.cim + "</rsb:info>";
      return info;
    }//#method-end

    public void Hv(qFM item)
    {
      R = item;
      E("webservicesurl");
      // C is called with 0 for type, basereftype and internalid, but not for scriptid, which is
      // handled as optional in the loop below.
      C("type", 0);
      C("basereftype", 0);
      C("internalid", 0);
      // All three counts must be equal. For example, two types, two basereftypes and one
      // internalid throw before any request is set up. The scriptid count is not part of this
      // check.
      if(! (item.Ky("basereftype") == item.Ky("type") && item.Ky("basereftype") == item.Ky("internalid")))
      {
        throw qlk.E("GetList", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.");
      }
      qGO baseRefs = new qGO();
      // The loop bound is the type count; after the equality check that is also the basereftype
      // and internalid count, so Fc is only asked for positions those inputs have.
      for(int index = 0; index < item.Ky("type"); index++)
      {
        // With the counts already equal, the internalid guard matters only if Ky changes between
        // calls. The scriptid guard is the one that drops attributes: with two types and one
        // scriptid, position 0 gets scriptId and position 1 gets an empty string.
        string internalIdAttr = item.Ky("internalid") > index ? "internalId=\"" + qad.dt(item.Fc("internalid", index)) + "\"" : "";
        string scriptIdAttr = item.Ky("scriptid") > index ? "scriptId=\"" + qad.dt(item.Fc("scriptid", index)) + "\"" : "";
        // For values that qad.dt leaves unchanged, the basereftype RecordRef, internalid 5, no
        // scriptid and type customer give <platformMsgs:baseRef xsi:type="platformCore:RecordRef"
        // internalId="5"  type="customer"/>. The empty attribute leaves two spaces.
        baseRefs.Jq(string.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:{0}\" {1} {2} type=\"{3}\"/>\r\n", qad.dt(item.Fc("basereftype", index)), internalIdAttr, scriptIdAttr, qad.dt(item.Fc("type", index))));
      }
      // The baseRef list is built before j() and the rest of the setup, so a count mismatch throws
      // before d is touched.
      j();
      d.Y(t());
      d.b("getList");
      d.L(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", item.KP("version")));
      string header = d.Q();
      header += Q(item);
      d.D(header);
      // The getList wrapper has no trailing \r\n after its closing tag, unlike the getDeleted
      // body, and this class makes no accountid check.
      string request = "    <platformMsgs:getList>\r\n" + baseRefs.ToString() + "    </platformMsgs:getList>";
      d.E(request);
      d.Y(k());
      string response = d.w();
      qGd<string> recordPaths = new qGd<string>();
      // Each record element under readresponselist/readresponse is selected as a record.
      recordPaths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
      qGd<string> listNames = new qGd<string>();
      // listnames is a comma-separated input split with qGv.t. For example, "a,b" adds "a" and
      // then "b" in that order. When the input is not set, the empty list is still passed to xa.
      if(! qad.dr(item.KP("listnames")))
      {
        string names = item.KP("listnames");
        string[] parts = qGv.t(names, ",");
        for(int index = 0; index < parts.Length; index++)
        {
          listNames.Add(parts[index]);
        }
      }
      qlj parser = new qlj(item);
      // The aggregates option is passed to the parser only when the input is set, and its text
      // goes through qad.t with false as the second argument; otherwise E is not called at all.
      if(! qad.dr(item.KP("pushexactnetsuiteaggregates")))
      {
        parser.E(qad.t(item.KP("pushexactnetsuiteaggregates"), false));
      }
      // pushonlist is passed to xx as raw text, with no conversion.
      if(! qad.dr(item.KP("pushonlist")))
      {
        parser.xx(item.KP("pushonlist"));
      }
      // The list names and options are set before b, the same configure-then-parse order used by
      // qlG.
      parser.xa(listNames);
      parser.b(response, recordPaths);
    }//#method-end

  }

  /// <summary>
  /// Describes one type from a schema object built by qle: it scans every key, takes the first
  /// entry whose T matches the type input regardless of case, and writes each of that entry's D
  /// values as a "value".
  /// </summary>
  internal class qlX : qvH, kX
  {

    public string Fv()
    {
      string info = "<rsb:info desc='Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='type'             desc='Specifies the type to return results for.' required='true' /><input name='netsuitemetadatafolder'    desc='A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.' /><input name='exceptiononfilewrite'  desc='A boolean indicating if exceptions when trying to write the files should be thrown.' default='true' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='value'           desc='The value in the enumeration for the simple type.' />" + qvH.cim + "</rsb:info>";
      return info;
    }//#method-end

    public void Hv(qFM item)
    {
      R = item;
      // V is called with the whole item, where the other classes call E for each named input.
      V(item);
      // The schema source is built from the item, the version input and the usesandbox flag read
      // through qad.t with false. R and item are the same object here, since R was just assigned.
      qGU schema = new qle(item, item.KP("version"), qad.t(R.KP("usesandbox"), false)).j();
      qGF keys;
      // The lock object is the string held by the static field qle.h, so every caller locking on
      // qle.h contends for this one instance.
      string lockObject = qle.h;
      // Enter is called before the try, so the finally block runs only once the lock is held. If
      // schema.Q throws, the lock is still released.
      Monitor.Enter(lockObject);
      try
      {
        // Only the call to schema.Q is made under the lock; the schema.E lookups in the loop below
        // run after it has been released.
        keys = schema.Q();
      }
      finally
      {
        Monitor.Exit(lockObject);
      }
      // Both sides of the match are lower-cased, so a type input of "AbcType" matches an entry
      // whose T is "abctype".
      string typeName = item.KP("type").ToLower();
      // Every key is cast to string and every looked-up entry to qvl. The break ends the scan at
      // the first match. If no entry matches, the loop finishes without writing any value and
      // without an exception.
      while(keys.Ky())
      {
        string key = (string) keys.KB();
        qvl entry = (qvl) schema.E(key);
        if(entry.T.ToLower().Equals(typeName))
        {
          // Only the matching entry is cast to qlM; other entries are used only through their qvl
          // T member.
          qlM simpleType = (qlM) entry;
          // FF and KF run once per entry of D, in index order; with three values the pair runs
          // three times, each time setting "value" to the next one.
          for(int index = 0; index < simpleType.D.x(); index++)
          {
            item.FF("value", (string) simpleType.D.g(index));
            item.KF();
          }
          break;
        }
      }
    }//#method-end

    private static string syncKey = "";
  }

  /// <summary>
  /// Handles the login request: it builds its own d with qlI, sends the user, password, account and
  /// optional role in a passport element, and returns the session cookies as the "cookies" output.
  /// </summary>
  internal class qlB : qvH, kX
  {

    public string Fv()
    {
      string info = "<rsb:info desc='Login to NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='LogoutUnknownSessions'  desc='A boolean indicating if you would like to log off unknown sessions.' default='false'/><output name='cookies' desc='The cookies associated witht the NetSuite session.' />" + qvH.cim + "</rsb:info>";
      return info;
    }//#method-end

    public void Hv(qFM item)
    {
      R = item;
      // user, password and webservicesurl go through E before d is created, and accountid is
      // checked separately below.
      E("user");
      E("password");
      E("webservicesurl");
      // d is replaced with a new qlI for this item on every login, instead of going through the
      // j(), t() sequence the other request classes use.
      d = new qlI(item);
      d.b();
      d.b("login");
      // Three namespaces are declared: the default messages URN, the platformMsgs prefix with that
      // same URN, and platformCore with the core URN. The template's platformMsgs: and
      // platformCore: prefixes depend on these declarations.
      d.L(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", item.KP("version")));
      d.L("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", item.KP("version")));
      d.L("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", item.KP("version")));
      // A missing account throws before the body is built or d.w is called.
      if(qad.dr(item.KP("accountid")))
      {
        throw qlk.E("Login", "An account must be specified in order to login to NetSuite.");
      }
      // {0} to {2} take the user, password and account, and {3} takes either the role line or
      // nothing, which places the closing passport tag right after the account line.
      string template = "    <login>\r\n      <platformMsgs:passport>\r\n        <platformCore:email>{0}</platformCore:email>\r\n        <platformCore:password>{1}</platformCore:password>\r\n        <platformCore:account>{2}</platformCore:account>\r\n        {3}      </platformMsgs:passport>\r\n    </login>\r\n";
      // With roleid "3", and qad.dt leaving it unchanged, the role line is <platformCore:role
      // internalId="3"  />\r\n. When roleid is not set, {3} is an empty string.
      string roleElement = qad.dr(item.KP("roleid")) ? "" : "<platformCore:role internalId=\"" + qad.dt(item.KP("roleid")) + "\"  />\r\n";
      d.E(string.Format(template, qad.dt(item.KP("user")), qad.dt(item.KP("password")), qad.dt(item.KP("accountid")), roleElement));
      d.Y(k());
      // LogoutUnknownSessions is read only when set and otherwise stays false; it decides whether
      // one specific error is tolerated below.
      bool logoutUnknown = false;
      if(! qad.dr(item.KP("LogoutUnknownSessions")))
      {
        logoutUnknown = qad.t(item.KP("LogoutUnknownSessions"), false);
      }
      try
      {
        // d.I(true) is inside the try together with d.w, so an exception from either goes through
        // the same handler.
        d.I(true);
        d.w();
      }
      catch(Exception ex)
      {
        // The exception text from qad.XM is compared against the exact prefix "Error Code:
        // WS_CONCUR_SESSION_DISALLWD"; any other text, or the flag being off, leads to the throw
        // below.
        string message = qad.XM(ex);
        if(logoutUnknown && message.StartsWith("Error Code: WS_CONCUR_SESSION_DISALLWD"))
        {
          // In the tolerated case the errorCode output is set on the item and execution continues
          // to the cookie collection instead of ending the call.
          item.FF("errorCode", "WS_CONCUR_SESSION_DISALLWD");
        }
        else
        {
          // Only the message text is passed to qcM, not the caught exception object.
          throw (new qcM(message));
        }
      }
      // Cookies are read from d after either a normal reply or the tolerated error.
      qtz cookieList = d.g();
      // Each kept cookie is followed by "; ". For example, "a=1; Path=/" and "b=2" give "a=1; b=2;
      // ", while no cookies at all leave the output empty.
      string cookies = "";
      for(int index = 0; index < cookieList.x(); index++)
      {
        string cookie = (string) cookieList.g(index);
        // Only the part before the first semicolon is kept, so for "a=1; Path=/; Secure" the text
        // kept is "a=1" and then "; " is appended, giving "a=1; ".
        if(cookie.IndexOf(';') > -1)
        {
          cookies += qGv.u(cookie, 0, cookie.IndexOf(';')) + "; ";
        }
        else
        {
          cookies += cookie + "; ";
        }
      }
      // The cookies output is set after any errorCode was set on the same item, so both are
      // already present when KF is called once.
      item.FF("cookies", cookies);
      item.KF();
    }//#method-end

  }

}
