/*
 * Runs four operations against NetSuite's SOAP web services. Each one has GetXml, which returns
 * the rsb:info description of its inputs and outputs with the inherited CacheOptions appended, and
 * Execute, which sends a request and turns the XML response into output rows. Search posts a
 * caller-built envelope through its own local HttpWebRequest and never calls Connect. GetAll,
 * GetAsyncResults and GetAllCustomizations call Connect and then use the inherited request field.
 * Every Execute stores info in the inherited field first, before ValidateProps, Connect or the URL
 * getters run. Results go out through an XPathReader built from the same info, or, in one Search
 * branch, through info.Set and info.OutputRow.
 */
using System;
using EvdeFen.Cloud.Framework;
using System.IO;
using EvdeFen.Cloud.Core;
using EvdeFen.Cloud.Core.Data;
using EvdeFen.Cloud.Framework.Net;
using EvdeFen.Cloud.Framework.Matching;
using EvdeFen.Cloud.Framework.Operations;
using EvdeFen.Cloud.Framework.Caching;
using EvdeFen.Cloud.Framework.Data;
using EvdeFen.Cloud.Framework.Security;

namespace EvdeFen.Cloud.NetSuiteOps {
  /// <summary>
  /// Sends a complete SOAP request written by the caller, unchanged except for an optional XML
  /// declaration, and maps the response to rows using XPaths the caller supplies.
  /// </summary>
  class Search : NetSuiteOperation, IOperation {

    /// <summary>
    /// Builds the description from one concatenated literal. soaprequest and soapaction are marked
    /// required. Inputs whose names end in # are the repeated ones that Execute reads by index with
    /// GetCount and Get(name, i).
    /// </summary>
    public string GetXml() {
      string xml = "<rsb:info desc='Performs a search on NetSuite.'>" +
        "<ns prefix='netsuite' name='http://www.opsvendor.example/ns?NetsuiteOps/v1/'/>" +
        "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
        "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
        "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
        "<input name='roleid'    desc='The id of the role for the user.' />" +
        "<input name='accountid' desc='The account associated with the user.' />" +
        "<input name='user'      desc='Your netsuite user name.' />" +
        "<input name='password'  desc='Your netsuite password.' />" +
        "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
        "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
        "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
        "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
        "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
        "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
        "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
        "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
        "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
        "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
        "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
        "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
        "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
        "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
        "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
        "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
        "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
        "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
        "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
        "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='soaprequest'     desc='The complete SOAP request. This must include the Envelope, Header, and Body.' required='true'/>" +
        "<input name='soapaction'      desc='The soap action to take. For instance, search.' required='true'/>" +
        "<input name='basexpath'       desc='An XPath for pushing globaly useful information such as pagesize and totalrecords. For instance, /envelope/body/searchresponse/searchresult/recordlist/record.'/>" +
        "<input name='entityxpath#'    desc='A list of XPaths to entities that should be pushed on. For instance, /envelope/body/searchresponse/searchresult/.'/>" +
        "<input name='exceptionxpath#' desc='A list of XPaths to exception messages to throw if found. For instance, /envelope/body/searchresponse/searchresult/status/statusdetail.'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<output name='*' desc='Outputs will vary depending on the query.'/>" + CacheOptions + "</rsb:info>";
      return xml;
    }

    /// <summary>
    /// Execute sends no login request and adds no preferences, so the envelope goes out exactly as
    /// it is given apart from the declaration prefix. The branch at the end depends only on how
    /// many entity and exception XPaths are supplied.
    /// </summary>
    public void Execute(IOperationInfo info) {
      // This must come first because every later step reads its inputs and proxy settings through
      // info.
      this.info = info;

      //Check props
      ValidateProps("webservicesurl");

      string soaprequest = info.Get("soaprequest");
      // The test is a substring search anywhere in the text, not only at the start. An envelope
      // beginning "<soap:Envelope" counts as not XML and gets a declaration, while one that
      // already begins with "<?xml version=..." is left alone.
      bool isXml = !(soaprequest.IndexOf("<?xml") == -1);
      if (!isXml) {
        // The prepended declaration says utf-8, which matches the charset in the Content-Type
        // header set below.
        soaprequest = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + soaprequest;
      }

      //Get the request ready..
      HttpWebRequest request = new HttpWebRequest(info.GetProxySettings());
      request.SetHttpVersion("1.0");
      request.SetContentType("text/xml; charset=utf-8");
      request.SetBody(soaprequest);
      // The SOAPAction header takes the soapaction input verbatim, for example "search".
      request.SetHeader("SOAPAction", info.Get("soapaction"));

      //Make the request..
      string resp;
      // The finally block closes the request only when Success() reports false. That covers the
      // case where GetResponse throws. On success the request is not closed here.
      try {
        // The response goes to the URL returned by GetServiceUrl, which is passed directly to
        // GetResponse rather than set on the request first.
        resp = request.GetResponse(GetServiceUrl());
      } finally {
        if (!request.Success()) {
          request.Close();
        }
      }

      // If at least one entityxpath or exceptionxpath is supplied, the response is parsed into
      // rows. Otherwise the whole response text is returned as a single row.
      if (info.GetCount("entityxpath") > 0 || info.GetCount("exceptionxpath") > 0) {
        //build a list of the entity xpath..
        ItemList<string> entityXPaths = new ItemList<string>();
        // The count is read again on each pass, and values are added in index order, so
        // entityxpath#1 comes before entityxpath#2.
        for (int i = 0; i < info.GetCount("entityxpath"); i++) {
          entityXPaths.Add(info.Get("entityxpath", i));
        }

        //build a list of the exception xpaths..
        ItemList<string> exceptionXPaths = new ItemList<string>();
        for (int i = 0; i < info.GetCount("exceptionxpath"); i++) {
          // Exception XPaths are collected the same way. The list may be empty when only entity
          // XPaths were supplied.
          exceptionXPaths.Add(info.Get("exceptionxpath", i));
        }

        //build a list of the listnames..
        ItemList<string> listNames = new ItemList<string>();
        // listnames is not declared in GetXml but is read here. When it is present it is split on
        // commas, so "a,b" gives two names in that order. When it is null or empty the list stays
        // empty.
        if (!Utilities.IsNullOrEmpty(info.Get("listnames"))) {
          string listnames = info.Get("listnames");
          string[] names = StringUtils.Split(listnames, ",");
          for (int i = 0; i < names.Length; i++) {
            listNames.Add(names[i]);
          }
        }

        // The reader takes info so that it can write output rows itself. The exception paths are
        // always set, even when the list is empty.
        XPathReader reader = new XPathReader(info);
        reader.SetExceptionXPaths(exceptionXPaths);

        if (!Utilities.IsNullOrEmpty(info.Get("basexpath"))) {
          string basexpath = info.Get("basexpath");
          // A trailing slash is added if it is missing, so
          // "/envelope/body/searchresponse/searchresult" becomes
          // "/envelope/body/searchresponse/searchresult/". A value that already ends in "/" is
          // left as it is.
          if (!basexpath.EndsWith("/"))
            basexpath += "/";

          // The base XPath is set only when basexpath is non-empty. Otherwise the reader keeps
          // whatever base it starts with.
          reader.SetBaseXPath(basexpath);
        }
        reader.SetListNames(listNames);

        // The entity list may be empty here when only exception XPaths were given. In that case
        // the reader runs with no entity paths and only the exception checks apply.
        reader.Read(resp, entityXPaths, null, true);
      } else {
        // Without any XPaths there is no parsing: the raw SOAP response is exposed as the single
        // output column responsesoap.
        info.Set("responsesoap", resp);
        info.OutputRow();
      }
    }
  }

  /// <summary>
  /// Sends a getAll request for the record type given and returns each record in the response's
  /// record list as a row.
  /// </summary>
  class GetAll : NetSuiteOperation, IOperation {

    /// <summary>
    /// Same connection and proxy inputs as Search, plus recordtype, which names the list to fetch.
    /// </summary>
    public string GetXml() {
      string xml = "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'>" +
        "<ns prefix='netsuite' name='http://www.opsvendor.example/ns?NetsuiteOps/v1/'/>" +
        "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
        "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
        "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
        "<input name='roleid'    desc='The id of the role for the user.' />" +
        "<input name='accountid' desc='The account associated with the user.' />" +
        "<input name='user'      desc='Your netsuite user name.' />" +
        "<input name='password'  desc='Your netsuite password.' />" +
        "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
        "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
        "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
        "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
        "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
        "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
        "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
        "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
        "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
        "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
        "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
        "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
        "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
        "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
        "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
        "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
        "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
        "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
        "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
        "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='recordtype' desc='The type of record to return all results from.'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<output name='*' desc='Outputs will vary depending on the record being returned.'/>" + CacheOptions + "</rsb:info>";
      return xml;
    }

    /// <summary>
    /// The order of steps is: validate, Connect, set action and namespace, append search
    /// preferences to the body, check the account, add the getAll element, switch to the service
    /// URL, send, and read the records.
    /// </summary>
    public void Execute(IOperationInfo info) {
      this.info = info;

      //Check props
      ValidateProps("webservicesurl");
      // Both the web services URL and the record type are checked before any connection is made.
      ValidateProps("recordtype");

      // Connect runs before anything touches the inherited request field, which every later step
      // of this method uses.
      Connect();

      // The login URL is set only while the body is being built. It is replaced by GetServiceUrl
      // just before GetResponse, so the getAll call goes to the service URL.
      request.SetUrl(GetLoginUrl());
      request.SetAction("getAll");
      // The namespace is built from the version input, so a version of "2013_1" gives
      // "urn:messages_2013_1.platform.webservices.netsuite.com". The getAll element below repeats
      // the same namespace.
      request.SetMessagesNamespace(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", info.Get("version")));
      // The current body is read back, the XML from CreateSearchPreferences is appended to it, and
      // the combined text is stored again with SetBody.
      string body = request.GetBody();

      body += CreateSearchPreferences(info);

      request.SetBody(body);

      //Build the body..
      if (Utilities.IsNullOrEmpty(info.Get("accountid"))) {
        // A missing or empty accountid stops the operation with an OperationException. By then
        // Connect has already run, but nothing has been sent for getAll.
        throw OperationException.Create("GetAll", "An account must be specified in order to login to NetSuite.");
      }

      // {0} is the version, inserted as is. {1} is the record type, which is XML-encoded before it
      // is substituted. A recordtype of "currency" produces <record recordType="currency"/>.
      string getAllXml = "    <getAll xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
        "      <record recordType=\"{1}\"/>\r\n" +
        "    </getAll>\r\n";
      request.AddRawXml(string.Format(getAllXml, info.Get("version"), Utilities.XmlEncode(info.Get("recordtype"))));

      //Call the action..
      request.SetUrl(GetServiceUrl());
      // With no URL argument, GetResponse uses the service URL set on the line above.
      string resp = request.GetResponse();

      XPathReader reader = new XPathReader(info);
      ItemList<string> entityXPaths = new ItemList<string>();
      // This is a fixed path to each record under getAllResult. Like the other XPaths in this
      // file, it is written in lower case with no namespace prefixes.
      entityXPaths.Add("/envelope/body/getallresponse/getallresult/recordlist/record");
      reader.Read(resp, entityXPaths);
    }
  }

  /// <summary>
  /// Fetches one page of results for an asynchronous job and returns each write response as a row,
  /// optionally as rows rather than exceptions when errors are reported.
  /// </summary>
  class GetAsyncResults : NetSuiteOperation, IOperation {

    /// <summary>
    /// Adds three inputs to the shared set: jobid is required, pageindex defaults to 1, and
    /// pusherrors is documented with a default of true.
    /// </summary>
    public string GetXml() {
      string xml = "<rsb:info desc='Gets information about the results of an asynchronous request.'>" +
        "<ns prefix='netsuite' name='http://www.opsvendor.example/ns?NetsuiteOps/v1/'/>" +
        "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
        "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
        "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
        "<input name='roleid'    desc='The id of the role for the user.' />" +
        "<input name='accountid' desc='The account associated with the user.' />" +
        "<input name='user'      desc='Your netsuite user name.' />" +
        "<input name='password'  desc='Your netsuite password.' />" +
        "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
        "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
        "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
        "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
        "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
        "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
        "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
        "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
        "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
        "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
        "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
        "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
        "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
        "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
        "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
        "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
        "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
        "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
        "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
        "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='jobid' desc='The id of the job to retrieve results information about.' required='true'/>" +
        "<input name='pageindex' desc='The index of the page to return results from.' default='1' required='true'/>" +
        "<input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='true'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        CacheOptions + "</rsb:info>";
      return xml;
    }

    /// <summary>
    /// Follows the same sequence as GetAll (validate, Connect, action, preferences, account check,
    /// raw XML, send), but the action is getAsyncResult and the reader is configured in more
    /// detail.
    /// </summary>
    public void Execute(IOperationInfo info) {
      this.info = info;

      //Check props
      ValidateProps("webservicesurl");

      Connect();

      request.SetUrl(GetLoginUrl());
      // The action is set before the body is read back, matching the order used in GetAll.
      request.SetAction("getAsyncResult");
      request.SetMessagesNamespace(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", info.Get("version")));
      string body = request.GetBody();

      body += CreateSearchPreferences(info);

      request.SetBody(body);

      //Build the body..
      if (Utilities.IsNullOrEmpty(info.Get("accountid"))) {
        // The account check gives the same message as GetAll but names this operation as the
        // source of the exception.
        throw OperationException.Create("GetAsyncResults", "An account must be specified in order to login to NetSuite.");
      }

      // The element is built piece by piece. jobid and pageindex are copied into it as plain text,
      // so a jobid of "J1" and a pageindex of "2" produce <jobId>J1</jobId> and
      // <pageIndex>2</pageIndex>.
      StringBuffer getAsyncResults = new StringBuffer();
      getAsyncResults.Append(String.Format("    <getAsyncResult xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", info.Get("version")));
      getAsyncResults.Append(String.Format("      <jobId>{0}</jobId>\r\n", info.Get("jobid")));
      getAsyncResults.Append(String.Format("      <pageIndex>{0}</pageIndex>\r\n", info.Get("pageindex")));
      getAsyncResults.Append("    </getAsyncResult>\r\n");
      request.AddRawXml(getAsyncResults.ToString());


      //Call the action..
      request.SetUrl(GetServiceUrl());
      // The request goes to the service URL, which replaces the login URL set earlier.
      string resp = request.GetResponse();

      XPathReader reader = new XPathReader(info);

      //Treat exceptions as records..
      bool pusherrors = false;
      // SetTreatExceptionsAsRecords is called only when pusherrors is non-empty. Otherwise the
      // reader keeps its own setting. A value that ParseBoolean cannot read falls back to the
      // false passed as its second argument.
      if (!Utilities.IsNullOrEmpty(info.Get("pusherrors"))) {
        pusherrors = Utilities.ParseBoolean(info.Get("pusherrors"), false);
        reader.SetTreatExceptionsAsRecords(pusherrors);
      }

      ItemList<string> entityXPaths = new ItemList<string>();
      // The entity path and the base path below are the same writeResponse node, so each write
      // response is both a row and the base for its own values.
      entityXPaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");
      ItemList<string> exceptionXPaths = new ItemList<string>();
      // A status detail at the response level is registered as an exception path. Whether it is
      // thrown or pushed as a row depends on the pusherrors setting above.
      exceptionXPaths.Add("/envelope/body/getasyncresultresponse/status/statusdetail");
      ItemList<string> basexpaths = new ItemList<string>();
      basexpaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");
      // This uses the list form SetBaseXPaths, whereas Search sets a single string with
      // SetBaseXPath.
      reader.SetBaseXPaths(basexpaths);
      reader.SetExceptionXPaths(exceptionXPaths);
      reader.Read(resp, entityXPaths);
    }
  }

  /// <summary>
  /// Lists the customizations of one type with getCustomizationId, then fetches their full
  /// definitions with getList calls of up to 25 references each, and outputs the records from every
  /// batch.
  /// </summary>
  class GetAllCustomizations : NetSuiteOperation, IOperation {

    /// <summary>
    /// Adds customizationtype, which is required, defaults to crmCustomField and lists ten allowed
    /// values, and includeinactives, which defaults to false.
    /// </summary>
    public string GetXml() {
      string xml = "<rsb:info desc='Gets information about the customizations specified from NetSuite.'>" +
        "<ns prefix='netsuite' name='http://www.opsvendor.example/ns?NetsuiteOps/v1/'/>" +
        "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
        "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
        "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
        "<input name='roleid'    desc='The id of the role for the user.' />" +
        "<input name='accountid' desc='The account associated with the user.' />" +
        "<input name='user'      desc='Your netsuite user name.' />" +
        "<input name='password'  desc='Your netsuite password.' />" +
        "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
        "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
        "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
        "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
        "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
        "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
        "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
        "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
        "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
        "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
        "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
        "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
        "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
        "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
        "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
        "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
        "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
        "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
        "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
        "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name='customizationtype' desc='The type of customization to get information about.' required='true' default='crmCustomField' values='crmCustomField,customList,customRecordType,entityCustomField,itemCustomField,itemNumberCustomField,itemOptionCustomField,otherCustomField,transactionBodyCustomField,transactionColumnCustomField'/>" +
        "<input name='includeinactives' desc='Boolean indicating if inactive customizations should be included in the response.' default='false'/>" +
        "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
        "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
        "<output name='*' desc='Outputs will vary depending on the customizationtype selected.'/>" + CacheOptions + "</rsb:info>";
      return xml;
    }

    /// <summary>
    /// Runs in two stages on the same inherited request. The first stage is one getCustomizationId
    /// call that collects the references. The second is a loop that empties the collected list in
    /// batches, with one getList call and one read per batch.
    /// </summary>
    public void Execute(IOperationInfo info) {
      this.info = info;

      //Check props
      ValidateProps("webservicesurl");
      // The customization type is validated up front because it is used both in the first request
      // and in every baseRef element.
      ValidateProps("customizationtype");

      Connect();

      request.SetUrl(GetLoginUrl());
      // Unlike GetAll and GetAsyncResults, this method never reads the body back or appends search
      // preferences before adding the raw XML.
      request.SetAction("getCustomizationId");
      request.SetMessagesNamespace(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", info.Get("version")));

      //Build the body..
      if (Utilities.IsNullOrEmpty(info.Get("accountid"))) {
        throw OperationException.Create("GetAllCustomizations", "An account must be specified in order to login to NetSuite.");
      }

      // These elements carry the platformMsgs prefix instead of declaring a default xmlns the way
      // the getAll and getAsyncResult elements do.
      string getCustomizationIdXmlFormat = "    <platformMsgs:getCustomizationId>\r\n" +
        "      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n" +
        "      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n" +
        "    </platformMsgs:getCustomizationId>\r\n";
      // The type is XML-encoded. ParseBoolean returns a bool, and String.Format writes it as
      // "True" or "False". An empty or unreadable includeinactives gives "False".
      string getCustomizationIdXml = String.Format(getCustomizationIdXmlFormat, Utilities.XmlEncode(info.Get("customizationtype")), Utilities.ParseBoolean(info.Get("includeinactives"), false));
      request.AddRawXml(getCustomizationIdXml);
      request.SetUrl(GetServiceUrl());
      string resp = request.GetResponse();

      //Send off the getCustomizationId request and read all the items off..
      ItemList<string> entityXPaths = new ItemList<string>();
      // Each customizationRef in the list becomes one item, and the item keeps its attributes.
      entityXPaths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");

      XPathReader reader = new XPathReader(info);

      //Grab the ids..
      reader.Read(resp, entityXPaths, null, false);

      // This buffer holds the baseRef elements for the current batch only. It is emptied at the
      // end of each pass through the loop.
      StringBuffer baseRefElements = new StringBuffer();

      //Grab the internal ids..
      ObjectList values = reader.GetValues();

      //Send off getlist requests..
      while (values.Size() > 0) {
        for (int j = 0; j < 25; j++) {
          // Each item is cast to XmlItem. Its internalId and scriptId attributes are copied into a
          // baseRef, and the type comes from the customizationtype input.
          XmlItem element = (XmlItem)values.Get(0);
          baseRefElements.Append(String.Format("      <platformMsgs:baseRef xsi:type=\"platformCore:CustomizationRef\" internalId=\"{0}\" scriptId=\"{1}\" type=\"{2}\"/>\r\n",
          element.Attributes.GetValue("internalId"),
          element.Attributes.GetValue("scriptId"),
          info.Get("customizationtype")));
          // Removing index 0 after each copy is what lets the list shrink and the outer loop end.
          values.RemoveAt(0);

          // Setting j to 25 stops the batch early when the list runs out. With 10 items left, the
          // tenth removal empties the list, j becomes 25, then 26 after the increment, and the for
          // loop exits.
          if (values.Size() == 0) {
            j = 25;
          }
        }

        // The same request object is switched to getList for each batch, after being used for
        // getCustomizationId.
        request.SetAction("getList");
        string getListXml = "    <platformMsgs:getList>\r\n" + baseRefElements.ToString() + "    </platformMsgs:getList>";
        request.AddRawXml(getListXml);
        request.SetUrl(GetServiceUrl());
        // resp is overwritten with this batch's getList response, and the first response is no
        // longer needed.
        resp = request.GetResponse();

        // The entity list always holds exactly one path. On the first pass this swap replaces the
        // customizationRef path, and on later passes it replaces the getList path with the same
        // path again.
        entityXPaths.RemoveAt(0);
        entityXPaths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
        // A new reader is built for each batch, so every batch's records are read from that
        // batch's response alone.
        reader = new XPathReader(info);
        reader.Read(resp, entityXPaths);

        // Clearing the buffer keeps each batch's refs out of the next one. Without it, the second
        // getList would resend the first 25 references.
        baseRefElements.SetLength(0);
      }
    }
  }
}
