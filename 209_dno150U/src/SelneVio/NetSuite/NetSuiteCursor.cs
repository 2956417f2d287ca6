/*
 * Implements four NetSuite operations, each as a cursor class that pairs GetMetadata, which
 * returns an rsb:info XML string of inputs and outputs assembled partly from fragments inherited
 * from NetSuiteCursor, with Open, which runs the operation for one OperationItem. Every Open first
 * stores the item in _queryNode, then checks required inputs, then does its work. The roles cursor
 * calls a REST endpoint with an NLAuth header, parses the reply into a JsonDocument and writes one
 * output row per entry. The saved-search and server-time cursors build a SOAP message through
 * soapmessageBodyBuilder and pass it, with the response paths they want, to a NetSuiteConnection.
 * The catalog cursor loads schema metadata and writes the values of one named native list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.XPath;

namespace SelneVio.NetSuite {
  /// <summary>
  /// Lists the role and account pairs a user can log in with, together with the data-center domains
  /// for each pair, by calling the REST roles endpoint.
  /// </summary>
  class GetRolesCursor : NetSuiteCursor, ICursor {
    /// <summary>
    /// Only user, password and resturl are checked by Open; the other declared inputs are shared
    /// with the other cursors in this file.
    /// </summary>
    public String GetMetadata() {
        string metadata =
    "<rsb:info desc='Gets the user roles and associated accounts and web service urls for a given user and password.'>" +
    "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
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
    RsbSSLMetadata +
    RsbProxyMetadata +
    RsbFirewallMetadata +
    RsbLoggingMetadata +
    "<output name='account_internalid'   desc='The internal id of the account.'/>" +
    "<output name='account_name'         desc='The NetSuite name of the account.'/>" +
    "<output name='role_internalid'      desc='The internal id of the role.'/>" +
    "<output name='role_name'            desc='The NetSuite name for the role.'/>" +
    "<output name='restdomain'           desc='The rest domain on NetSuite.'/>" +
    "<output name='systemdomain'         desc='The system domain on NetSuite.'/>" +
    "<output name='webservicesdomain'    desc='The web services domain on NetSuite.'/>" +
    "</rsb:info>";
     
        return metadata;
    }
    
    /// <summary>
    /// Authenticates with user and password in the request header, fetches the roles list, closes
    /// the connection, then emits seven output values per list entry.
    /// </summary>
    public void Open(OperationItem node) {
        _queryNode = node;
      RequireInput("user");
      RequireInput("password");
      RequireInput("resturl");

      var connection = GetConnection();
      var doc = new JsonDocument();
      var password = node.GetAttribute("password");
      var user = node.GetAttribute("user");
      
      // The user and password values are concatenated into the header as given, with no encoding.
      var authHeader = "NLAuth nlauth_email=" + user + ", nlauth_signature=" + password;
      connection.SetHeader("Authorization", authHeader);
      var rolesData = "";
      try {
        rolesData = connection.GetQueryResponse(node.GetAttribute("resturl") + "/rest/roles");
        doc.LoadXml(rolesData);
      } catch (Exception ex) {
        var innerException = "";
        // Failures while reading or parsing the error body are swallowed, so the original
        // exception is always the one that gets reported.
        try {
          if (!String.IsNullOrEmpty(connection.ReadResponse())) {
            doc.LoadXml(connection.ReadResponse());
            // Get returns an empty string when the path is missing, which sends the code to the
            // plain rethrow below.
            innerException = Get(doc, "/json/error/message");
          }
        } catch (Exception) { }
        // With no server message, only the original message is thrown; otherwise both messages are
        // combined in a single exception.
        if (String.IsNullOrEmpty(innerException)) {
          throw new EvdeFenException(ex.Message);
        }
        throw EvdeFenException.Create("Core", "{0}\r\n Inner Exception: {1}", ex.Message, innerException);
      } finally {
        if (!connection.IsClosed()) {
          connection.Close();
        }
      }
      // Selecting the root makes GetNumNodes count the top-level entries, one per role and account
      // pair.
      doc.Select("/json");
      var cnt = doc.GetNumNodes();

      // The path index is one-based, so the loop uses i + 1: for i = 0 the account id is read from
      // "/json/[1]/account/internalId".
      for (var i = 0; i < cnt; i++) {
        node.SetOutput("account_internalId", Get(doc, "/json/[" + (i + 1) + "]/account/internalId"));
        node.SetOutput("account_name", Get(doc, "/json/[" + (i + 1) + "]/account/name"));
        node.SetOutput("role_internalId", Get(doc, "/json/[" + (i + 1) + "]/role/internalId"));
        node.SetOutput("role_name", Get(doc, "/json/[" + (i + 1) + "]/role/name"));
        node.SetOutput("restDomain", Get(doc, "/json/[" + (i + 1) + "]/dataCenterURLs/restDomain"));
        node.SetOutput("systemDomain", Get(doc, "/json/[" + (i + 1) + "]/dataCenterURLs/systemDomain"));
        node.SetOutput("webservicesDomain", Get(doc, "/json/[" + (i + 1) + "]/dataCenterURLs/webservicesDomain"));
        // One row is written per entry after all seven values are set; an empty list writes no
        // rows.
        node.WriteOutput();
      }
    }

    /// <summary>
    /// Reads one value from the document: selects the path, takes the current value, strips one
    /// pair of enclosing double quotes and URL-decodes the result, so "\"My%20Role\"" becomes "My
    /// Role". Any exception is swallowed and whatever ret held at that point is returned, which is
    /// "" when the path cannot be selected.
    /// </summary>
    private String Get(JsonDocument doc, String path) {
      String ret = "";
      try {
        doc.Select(path);
        ret = doc.Current();
        // The && short-circuits, so an empty value never reaches the last-character lookup.
        if (ret.IndexOf('"') == 0 && ret[ret.Length - 1] == '"') {
          ret = ret.Substring(1, ret.Length - 2);
        }
        // UrlDecode also turns '+' into a space and decodes percent escapes.
        ret = HttpUtility.UrlDecode(ret);
      } catch (Exception) { }
      return ret;
    }
  }

  /// <summary>
  /// Asks the SOAP web service for the saved searches defined for one search type.
  /// </summary>
  class GetSavedSearchCursor : NetSuiteCursor, ICursor {
    public String GetMetadata() {
        string metadata =
    "<rsb:info desc='Performs a GetAll request against NetSuite to get all records in a type of list that cannot be searched.'>" +
    "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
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
    RsbSSLMetadata +
    RsbProxyMetadata +
    RsbFirewallMetadata +
    RsbLoggingMetadata +
    "<input name='searchtype' desc='The search type to return saved searches for.' values='Account,AccountingPeriod,AppDefinition,AppPackage,AssemblyItem,Bin,Budget,CalendarEvent,Campaign,Classification,Contact,Customer,CustomerMessage,CustomRecord,Department,Employee,EntityGroup,File,Folder,GiftCertificate,GroupMember,InventoryNumber,Item,Issue,Job,Location,LotNumberedAssemblyItem,ManufacturingCostTemplate,ManufacturingOperationTask,ManufacturingRouting,Message,Nexus,Note,Opportunity,OtherNameCategory,Partner,PhoneCall,PriceLevel,PricingGroup,ProjectTask,PromotionCode,RevRecSchedule,RevRecTemplate,SalesRole,SerializedAssemblyItem,Solution,SiteCategory,Subsidiary,SupportCase,Task,TimeBill,Topic,Transaction,Vendor'/>" +
    RsbSSLMetadata +
        "<output name='*' desc='Outputs will vary depending on the record being returned.'/>" +
    CreateException +
    "</rsb:info>";

        return metadata;
    }

    /// <summary>
    /// Builds a getSavedSearch SOAP request for the searchtype input and sends it, asking for the
    /// record references in the result.
    /// </summary>
    public void Open(OperationItem node) {
      _queryNode = node;
      RequireInput("webservicesurl");
      RequireInput("searchtype");
      var searchType = node.GetAttribute("searchtype");

      // Lowercases only the first character: "CustomRecord" becomes "customRecord".
      searchType = searchType.Substring(0, 1).ToLower() + searchType.Substring(1); //lowercase first letter

      // The envelope must be created before the body node, action and namespace are set. The
      // payload and the closing body node are appended in that order before GetMessage.
      CreateRequestSoapEnvelope();
      soapmessageBodyBuilder.AppendNode(GetSoapBodyNode());
      soapmessageBodyBuilder.SetAction("getSavedSearch");
      // The namespace embeds the version input, so the default 2013_1 gives
      // "urn:messages_2013_1.platform.webservices.netsuite.com".
      soapmessageBodyBuilder.SetNamespace(string.Format(@"urn:messages_{0}.platform.webservices.netsuite.com", node.GetAttribute("version")));

      // Throws before any connection is made when no account is given.
      if (string.IsNullOrEmpty(node.GetAttribute("accountid"))) {
        throw EvdeFenException.Create("GetSavedSearch", "An account must be specified in order to login to NetSuite.");
      }

      // {0} takes the version and {1} takes the search type as returned by
      // EvdeFenUtilities.CamelCase.
      var body = "    <getSavedSearch xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
        "      <record searchType=\"{1}\"/>\r\n" +
        "    </getSavedSearch>\r\n";
      soapmessageBodyBuilder.Append(string.Format(body, node.GetAttribute("version"), EvdeFenUtilities.CamelCase(searchType)));
      soapmessageBodyBuilder.AppendNode(GetSoapEndBodyNode());

      var soapmessageBody = soapmessageBodyBuilder.GetMessage();

      var conn = new NetSuiteConnection(node);
      // Paths use lowercased element names and point at the recordRef entries inside the result's
      // record reference list.
      var refs = new PathList<string>();
      refs.Add("/envelope/body/getsavedsearchresponse/getsavedsearchresult/recordreflist/recordref");

      conn.GetNsQueryResponse(soapmessageBody, refs);
    }
  }

  /// <summary>
  /// Asks the SOAP web service for its current time, a simple call that exercises login and
  /// transport.
  /// </summary>
  class GetServerTimeCursor : NetSuiteCursor, ICursor {
    public String GetMetadata() {
        string metadata =
    "<rsb:info desc='Gets server time from NetSuite. Useful for testing the connection.'>" +
    "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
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
    RsbSSLMetadata +
    RsbProxyMetadata +
    RsbFirewallMetadata +
    RsbLoggingMetadata +
    RsbSSLMetadata +
    "<output name='servertime' desc='The time on the NetSuite server.'/>" +
    CreateException +
    "</rsb:info>";
    
        return metadata;
    }
    
    /// <summary>
    /// Same build-then-send sequence as the saved-search cursor, but the request body is a single
    /// empty getServerTime element.
    /// </summary>
    public void Open(OperationItem node) {
      _queryNode = node;
      RequireInput("webservicesurl");

      CreateRequestSoapEnvelope();
      soapmessageBodyBuilder.AppendNode(GetSoapBodyNode());
      soapmessageBodyBuilder.SetAction("getServerTime");
      soapmessageBodyBuilder.SetNamespace(string.Format(@"urn:messages_{0}.platform.webservices.netsuite.com", node.GetAttribute("version")));

      // The account check comes after the envelope is started but before the request is sent.
      if (string.IsNullOrEmpty(node.GetAttribute("accountid"))) {
        throw EvdeFenException.Create("GetServerTime", "An account must be specified in order to login to NetSuite.");
      }

      var body = "    <getServerTime xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\"/>\r\n";
      soapmessageBodyBuilder.Append(string.Format(body, node.GetAttribute("version")));
      soapmessageBodyBuilder.AppendNode(GetSoapEndBodyNode());

      var soapmessageBody = soapmessageBodyBuilder.GetMessage();

      var conn = new NetSuiteConnection(node);
      var refs = new PathList<string>();
      // The requested path is the getServerTimeResult element of the response.
      refs.Add("/envelope/body/getservertimeresponse/getservertimeresult");

      conn.GetNsQueryResponse(soapmessageBody, refs);
    }
  }

  /// <summary>
  /// Returns the enumeration values of one native list taken from the schema metadata that
  /// NetSuiteSchemaLoader loads.
  /// </summary>
  class GetCatalogCursor : NetSuiteCursor, ICursor {

    static string catalogDir = "";

    public string GetMetadata() {
        string metadata = "<rsb:info desc='Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.'>" +
    "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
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
    RsbSSLMetadata +
    RsbProxyMetadata +
    RsbFirewallMetadata +
    RsbLoggingMetadata +
    "<input name='type'             desc='Specifies the type to return results for.' required='true' />" +
    "<input name='netsuitemetadatafolder'    desc='A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.' />" +
    "<input name='exceptiononfilewrite'  desc='A boolean indicating if exceptions when trying to write the files should be thrown.' default='true' />" +
    RsbSSLMetadata +
    "<output name='value'           desc='The value in the enumeration for the simple type.' />" +
    CreateException +
    "</rsb:info>";

    return metadata;
    }

    /// <summary>
    /// Loads the schema metadata for the requested version and sandbox setting, finds the first
    /// item whose name matches the type input, and writes each value of that list as a separate
    /// row.
    /// </summary>
    public void Open(OperationItem node) {
      _queryNode = node;
      InitializeMetadata(node);
      // The usesandbox input is parsed as a boolean and falls back to false when it cannot be
      // read.
      var aMetadata = new NetSuiteSchemaLoader(node, node.GetAttribute("version"), EvdeFenUtilities.ToBoolean(_queryNode.GetAttribute("usesandbox"), false)).Load();
      MetadataKeyEnumerator keys;
      // The key enumerator is obtained while holding the loader's shared SyncRoot lock.
      lock (NetSuiteSchemaLoader.SyncRoot) {
        keys = aMetadata.GetKeys();
      }
      // Both sides are lowercased, so "Country" and "country" match the same item.
      var type = node.GetAttribute("type").ToLower();
      while (keys.MoveNext()) {
        var key = (string)keys.GetCurrent();
        var item = (MetadataItem)aMetadata.GetItem(key);
        if (item.Name.ToLower().Equals(type)) {
          // The cast throws InvalidCastException if the matching item is not a NativeList.
          var nativeList = (NativeList)item;
          for (int i = 0; i < nativeList.List.Size(); i++) {
            node.SetOutput("value", (string)nativeList.List.Get(i));
            node.WriteOutput();
          }
          // Stops at the first name match; when no item matches, no rows are written.
          break;
        }
      }
    }
  }
}
