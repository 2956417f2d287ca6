/*
 * Sends a caller-supplied SOAP request and then either pushes parts of the response or returns it
 * whole. It adds an XML declaration when the request has none and takes the SOAPAction header from
 * the soapaction input. Unlike the other operations here, it does not use the builder b; it
 * creates its own kvc from input.gZ() and calls its c method with i(). When any entityxpath# or
 * exceptionxpath# value is given, the response goes to a kvT configured with exception paths, an
 * optional base path and list names. Otherwise the raw text is stored under responsesoap.
 */
using System;
using rsbdata;

namespace dno150b
{
  class kWq : kWg, mk
  {
    /// <summary>
    /// QC declares the shared connection inputs, then soaprequest and soapaction as required, plus
    /// three XPath inputs. The names marked with # in QC are read in eC without the #, through NP
    /// and Qx with an index.
    /// </summary>
    public string QC()
    {
      string info = "";
      info += "<rsb:info desc='Performs a search on NetSuite.'>";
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
      // The example XPaths in these descriptions are lower case and unprefixed, the same style the
      // other operations pass to kvT.
      info += "<input name='soaprequest'     desc='The complete SOAP request. This must include the Envelope, Header, and Body.' required='true'/>" +
       "<input name='soapaction'      desc='The soap action to take. For instance, search.' required='true'/>" +
       "<input name='basexpath'       desc='An XPath for pushing globaly useful information such as pagesize and totalrecords. For instance, /envelope/body/searchresponse/searchresult/recordlist/record.'/>" +
       "<input name='entityxpath#'    desc='A list of XPaths to entities that should be pushed on. For instance, /envelope/body/searchresponse/searchresult/.'/>" +
       "<input name='exceptionxpath#' desc='A list of XPaths to exception messages to throw if found. For instance, /envelope/body/searchresponse/searchresult/status/statusdetail.'/>" +
       "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
       "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";

      info += "<output name='*' desc='Outputs will vary depending on the query.'/>";
      info += kWg.cay;
      info += "</rsb:info>";
      return (info);
    }
    /// <summary>
    /// Only webservicesurl is passed to X here. accountid, version and the other login inputs are
    /// not read by this method itself.
    /// </summary>
    public void eC(klN input)
    {
      x = input;
      X("webservicesurl");

      string requestXml = input.NA("soaprequest");
      // IndexOf searches the whole string, so a declaration found anywhere, not only at the start,
      // stops the prefix from being added. For a request that begins with its Envelope element,
      // the result starts with the utf-8 declaration directly followed by that element, with no
      // separator.
      if (requestXml.IndexOf("<?xml") == -1)
        requestXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + requestXml;

      kvc httpclient = new kvc(input.gZ());
      // The string text/xml; charset=utf-8 given to S and the SOAPAction header name given to T
      // follow SOAP 1.1 conventions. The utf-8 in the declaration added above matches that
      // charset.
      httpclient.V("1.0");
      httpclient.S("text/xml; charset=utf-8");
      httpclient.i(requestXml);
      httpclient.T("SOAPAction", input.NA("soapaction"));

      string response;
      // The finally block runs whether c returns or throws, and calls httpclient.d() whenever q()
      // returns false. An exception from the request therefore still reaches d before it
      // propagates.
      try
      {
        response = httpclient.c(i());
      }
      finally{
        if(!httpclient.q())
          httpclient.d();

      }

      // One entityxpath or exceptionxpath value is enough to choose the pushing path. With neither
      // present, the raw SOAP text is returned instead.
      if (input.NP("entityxpath") > 0 || input.NP("exceptionxpath") > 0)
      {
        // get the xpaths
        kBe<String> entityXPaths = new kBe<string>();
        for(int j=0; j<input.NP("entityxpath"); j++)
          entityXPaths.Add(input.Qx("entityxpath", j));

        kBe<String> exceptionXPaths = new kBe<string>();
        for (int j = 0; j < input.NP("exceptionxpath"); j++)
          exceptionXPaths.Add(input.Qx("exceptionxpath", j));

        // listnames is not declared in QC but is still read here. Its value is split by kTu.H with
        // a comma as separator. When the kJe.kx check on it holds, the list is passed to kvT
        // empty.
        kBe<String> listNames = new kBe<string>();

        if(!kJe.kx(input.NA("listnames")))
        {
          string names = input.NA("listnames");
          string[] namesArray = kTu.H(names, ",");

          for (int j = 0; j < namesArray.Length; j++)
            listNames.Add(namesArray[j]);

        }
        kvT pusher = new kvT(input);
        pusher.T(exceptionXPaths);

        if(!kJe.kx(input.NA("basexpath")))
        {
          string basex = input.NA("basexpath");
          // A trailing slash is added when missing, so /envelope/body/searchresponse/searchresult
          // becomes /envelope/body/searchresponse/searchresult/ before S receives it. A value that
          // already ends in / is passed on as it is.
          if(!basex.EndsWith("/"))
            basex += "/";
          pusher.S(basex);
        }
        pusher.o(listNames);
        pusher.I(response, entityXPaths, null, true);
      }
      else
      {
        // Without any XPath input, the whole response text is placed under responsesoap, and NQ is
        // called once after it.
        input.QQ("responsesoap", response);
        input.NQ();
      }
    }
    
  }
}
