/*
 * Fetches the saved searches available for one record type by sending a getSavedSearch SOAP
 * request and mapping the reply. GetSavedSearchDescription returns the rsb:info XML listing the
 * inputs, including the allowed searchtype values, while ExecuteSavedSearch performs the call. The
 * path through ExecuteSavedSearch is: set Context, require webservicesurl and searchtype,
 * lowercase the first letter of the search type, and connect. It then configures the shared Soap
 * client with URL, operation and namespace, checks the account, builds the body and switches to
 * the port URL. Finally it sends the request and hands the response, with the record-reference
 * path, to a SearchResultMapper.
 */
using System;

namespace NetSuiteConnector {
  #region GetSavedSearch
  internal class GetSavedSearch : NetSuiteConnectorBase, IConnectorCommand {
    public string GetSavedSearchDescription() {
      string retValue = "";
      // The searchtype values are listed with a capital first letter, as the user supplies them;
      // execution changes only that first letter before putting the value in the request body.
      retValue = "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'><ns prefix='netsuite' name='http://www.vendor.example/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='searchtype' desc='The search type to return saved searches for.' values='Account,AccountingPeriod,AppDefinition,AppPackage,AssemblyItem,Bin,Budget,CalendarEvent,Campaign,Classification,Contact,Customer,CustomerMessage,CustomRecord,Department,Employee,EntityGroup,File,Folder,GiftCertificate,GroupMember,InventoryNumber,Item,Issue,Job,Location,LotNumberedAssemblyItem,ManufacturingCostTemplate,ManufacturingOperationTask,ManufacturingRouting,Message,Nexus,Note,Opportunity,OtherNameCategory,Partner,PhoneCall,PriceLevel,PricingGroup,ProjectTask,PromotionCode,RevRecSchedule,RevRecTemplate,SalesRole,SerializedAssemblyItem,Solution,SiteCategory,Subsidiary,SupportCase,Task,TimeBill,Topic,Transaction,Vendor'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs will vary depending on the record being returned.'/>" + OutputSpec + "</rsb:info>";
      return retValue;
    }

    public void ExecuteSavedSearch(ConnectorContext request) {
      // Context is assigned before the base-class calls that follow (RequireSetting, Connect,
      // GetServiceUrl, GetPortUrl) run; both webservicesurl and searchtype are required settings
      // for this command.
      this.Context = request;
      RequireSetting("webservicesurl");
      RequireSetting("searchtype");

      string type = request.GetInput("searchtype");
      // Lowers only the first character and keeps the rest unchanged, e.g. 'Customer' becomes
      // 'customer' and 'SalesRole' becomes 'salesRole'.
      type = StringHelper.Substring(type, 0, 1).ToLower() + StringHelper.Substring(type, 1, type.Length);

      // Connect runs before the Soap client is configured, and the accountid check comes after it,
      // so a missing account is reported only once Connect has returned.
      Connect();

      // The namespace embeds the version input, e.g. version 2013_1 gives
      // 'urn:messages_2013_1.platform.webservices.netsuite.com'. The body below uses the same
      // version, so its xmlns matches.
      Soap.SetUrl(GetServiceUrl());
      Soap.SetOperation("getSavedSearch");
      Soap.SetNamespace("urn:messages_" + request.GetInput("version") + ".platform.webservices.netsuite.com");

      // An empty or missing accountid stops the command with a GetSavedSearch error before the
      // body is built or anything is sent.
      if (ValueHelper.IsNullOrEmpty(request.GetInput("accountid")))
        throw ErrorFactory.Create("GetSavedSearch", "An account must be specified in order to login to NetSuite.");

      // Format template in which {0} is the API version and {1} the encoded search type. For
      // example, version 2013_1 with 'customer' produces a record element with
      // searchType="customer" inside a getSavedSearch element in the matching namespace.
      string body = 
      "    <getSavedSearch xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
      "      <record searchType=\"{1}\"/>\r\n" +
      "    </getSavedSearch>\r\n";


      // The search type is XML-encoded before it goes into the attribute; the version is inserted
      // as given.
      Soap.SetBody( string.Format(body, request.GetInput("version"), ValueHelper.XmlEncode(type)));

      // The URL is set a second time, now from GetPortUrl, right before Send and after the body is
      // in place; Send returns the raw response text.
      Soap.SetUrl(GetPortUrl());
      string response = Soap.Send();

      // The mapper receives the raw response and a list of element paths. The list holds a single
      // lowercase path ending at each recordref under recordreflist.
      SearchResultMapper mapper = new SearchResultMapper(request);
      TypedList<string> xmlArrayPath = new TypedList<string>();
      xmlArrayPath.Add("/envelope/body/getsavedsearchresponse/getsavedsearchresult/recordreflist/recordref");
      mapper.r(response, xmlArrayPath);
    }
  }
  #endregion GetSavedSearch
}
