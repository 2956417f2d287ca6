/*
 * Turns connector settings into NetSuite requests and writes the returned rows back out, with one
 * handler class per operation family. Each Process call first runs Initialize (or InitializeCore
 * for OAuth), which must come before Connection, Record and Query are read. It then puts request
 * parameters into Record and runs a request with the handler itself as the IResultSink. Most
 * handlers buffer rows through AddRow into the shared PendingRecords, clear that buffer before
 * each ExecuteSync, and drain it to the output afterwards. SearchResultsHandler and
 * BudgetExchangeRateHandler instead write each row out as soon as it is delivered.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Security;

namespace NetSuiteConnector
{
  /// <summary>
  /// Runs a named operation: OAuth handlers get their parameters prepared and are handed to the
  /// config, while every other handler is executed and its buffered rows are written out.
  /// </summary>
  class OperationRequestHandler : NetSuiteRequest, IRecordHandler, IResultSink
  {
    /// <summary>
    /// The OAuth branch never calls ExecuteSync or WriteRowValues; only the else branch produces
    /// output rows.
    /// </summary>
    public void Process(ConfigSource config)
    {
      IRecordHandler handler = CreateOperation(config.nn("operationname"));
      if (handler is OAuthLoginHandler || handler is OAuthAuthorizationHandler || handler is OAuthAuthenticator)
      {
        InitializeCore(config, false);
        string str = Connection.DD("OAuthVersion");
        // The realm parameter is only set for the "1.0" OAuthVersion case, using the account id
        // setting after ToEnumName.
        if (StringUtil.yW("1.0", str))
        {
          string str2 = Connection.DD(ProviderConstants2.AccountIdSetting);
          str2 = ToEnumName(str2);
          Record.qB("param:realm", str2);
        }
        // The JWT settings are copied into Record, and AuthMode is forced to WEB, before
        // ApplyJwtSettings and JwtTokenFormatter.O receive Record, so both see these values.
        if (StringUtil.yW(Connection.DD("AuthScheme"), "OAuthJWT"))
        {
          Record.qB("AuthMode", "WEB");
          Record.qB("OAuthJWTHeaders", Connection.DD("OAuthJWTHeaders"));
          Record.qB("OAuthJWTEncryption", Connection.DD("OAuthJWTEncryption"));
          Record.qB("JWTScope", Connection.DD("JWTScope"));
          Record.qB("OfflineTestsJWTTick", Connection.DD("OfflineTestsJWTTick"));
          OAuthHelper.ApplyJwtSettings(Connection, Record);
          JwtTokenFormatter.O(Record);
        }
        // Dq runs only after every Record entry above is in place, and the handler is passed to
        // config.qW last.
        NetSuiteOAuth requestHelper = new NetSuiteOAuth(Connection);
        requestHelper.Dq(config, Connection, Record); 
        config.qW(handler, Record);
      }
      else
      {
        Initialize(config); // need to call parent
        // Each handler type registers its own set of OperationTarget values under its operation
        // name, and the first matching type test wins. Handler types not listed register nothing
        // but still execute.
        if (handler is SoapRequest)
        {
          // ExecuteSoapRequest
          Connection.J(OperationTarget.M, "ExecuteSoapRequest");
          Connection.J(OperationTarget.r, "ExecuteSoapRequest");
          Connection.J(OperationTarget.T, "ExecuteSoapRequest");
        }
        else if (handler is AttachRecordRequest)
        {
          // Detach
          Connection.J(OperationTarget.r, "Detach");
          Connection.J(OperationTarget.T, "Detach");
          
        }
        else if (handler is AttachRequest)
        {
          // Attach
          Connection.J(OperationTarget.r, "Attach");
        }
        else if (handler is UploadFileOperation)
        {
          // UploadFile
          Connection.J(OperationTarget.G, "UploadFile");
          Connection.J(OperationTarget.M, "UploadFile");
        }
        else if (handler is FileDownloadRequest)
        {
          // DownloadFile
          Connection.J(OperationTarget.G, "DownloadFile");
        }
        else if (handler is DetachRecordRequest)
        {
          // DetachRelationship
          Connection.J(OperationTarget.r, "DetachRelationship");
          Connection.J(OperationTarget.T, "DetachRelationship");
        }
        else if (handler is AttachContactRequest)
        {
          // AttachRelationship
          Connection.J(OperationTarget.r, "AttachRelationship");
        }
        else if (handler is InitializeRequest)
        {
          // InitializeVendorBill
          Connection.J(OperationTarget.G, "InitializeVendorBill");
          Connection.J(OperationTarget.M, "InitializeVendorBill");
        }
        
        // Clearing the buffer keeps rows from an earlier run from being written twice. Because
        // this object is the sink, AddRow fills PendingRecords during ExecuteSync.
        PendingRecords.Clear();
        ExecuteSync(handler, config, Record, this as IResultSink);
        
        WriteRowValues();
      }
    }

    /// <summary>
    /// For every buffered row, each name from Fm("*") is written once per index from 0 up to
    /// FD(name), and the index is passed along. A name with FD 2 therefore gives two aX calls, with
    /// indexes 0 and 1. Pc then closes the row.
    /// </summary>
    public void WriteRowValues()
    {
      for (int i = 0; i < PendingRecords.N(); ++i)
      {
        SearchRow rrow = PendingRecords.x(i);
        string[] Names = rrow.Fm("*");
        for (int j = 0; j < Names.Length; j++)
        {
          string t = Names[j];
          for (int u = 0; u < rrow.FD(Names[j]); ++u) 
          {
            Context.aX(t,rrow.qX(Names[j],u),u);
          }
        }
        Context.Pc();
      }      
    }

    public string GetPrefix()
    {
      string x = "";
      return x;
    }
    
    /// <summary>
    /// Only buffers the row; nothing reaches Context until WriteRowValues runs after ExecuteSync.
    /// </summary>
    public void AddRow(SearchRow rrow)
    {
      PendingRecords.Add(rrow);
    }
  }

  /// <summary>
  /// Fetches one page of a JSON query, adjusts percent and blank values in each row, and writes
  /// each row to Context as soon as it arrives.
  /// </summary>
  class SearchResultsHandler : NetSuiteRequest, IRecordHandler, IResultSink
  {
    /// <summary>
    /// Page to request; it is incremented right after the URL is built, so during CollectRows it
    /// already names the next page.
    /// </summary>
    int pageIndex = 0;

    /// <summary>
    /// The id of the column map the index lists were last built for; -1 forces a build on the first
    /// row.
    /// </summary>
    int lastMapId = -1;

    /// <summary>
    /// Once a row reports islast, the value carries over to later rows that lack it.
    /// </summary>
    bool isLast = false;

    ColumnCollection columns = null;
    
    /// <summary>
    /// Value indexes whose final character is dropped.
    /// </summary>
    ItemList<int> percentColumns = new ItemList<int>();
    
    /// <summary>
    /// Value indexes where a single space becomes an empty string.
    /// </summary>
    ItemList<int> blankColumns = new ItemList<int>();

    public void Process(ConfigSource config)
    {
      Initialize(config);
      string tableName = ((StatementMetadata)Query.f()).C();
      columns = TypeMapper.r(Connection, tableName);

      // A rows@next value resumes paging: if it yields 3, page 3 is requested, and rows then carry
      // rows@next "4".
      string str = config.nn("rows@next");
      if (!StringUtil.Ot(str))
        pageIndex = StringUtil.hF(str);
      
      BuildRestletUrl(config, Record, pageIndex);
      pageIndex++;
      
      // Columns flagged other:isaggregate, or whose localpath contains "(", are sent as
      // elementname/elementpath pairs.
      for (int i = 0; i < columns.C(); i++)
      {
        ColumnDefinition2 column = columns.O(i);
        if (StringUtil.yV(column.go("other:isaggregate"), false) || StringUtil.yh(column.go("other:localpath"), "").Contains("("))
        {
          Record.qU("elementname", column.M());
          Record.qU("elementpath", StringUtil.yh(column.go("other:localpath"), ""));
        }
      }
      // OAuth parameters are added after all other Record entries.
      AddOAuthParameters(Connection, Record);
      // An INVALID_PAGE_RANGE error, such as asking past the last page, ends the query with no
      // rows. Any other ConnectorException2 is rethrown with its stack trace intact.
      try
      {
        ExecuteAsync(new JsonGetRequest(), config, Record, this);        
      }
      catch (ConnectorException2 ex)
      {
        if (!StringUtil.kl(ex).Contains("INVALID_PAGE_RANGE"))
          throw;
      }
    }

    public string GetPrefix()
    {
      string x = "";
      return x;
    }

    /// <summary>
    /// The percent and blank index lists are rebuilt only when the row's column map has a different
    /// V() than the last one, so rows sharing a map reuse them.
    /// </summary>
    public void CollectRows(SearchRow rrow)
    {
      if (lastMapId != ((ConnectionStringDictionary)rrow.Pn()).V())
      {
        ConnectionStringDictionary columnMap = (ConnectionStringDictionary)rrow.Pn();
        percentColumns = new ItemList<int>();
        blankColumns = new ItemList<int>();
        int i = -1;
        int j = 0;
        for (; j < columns.C(); j++)
        {
          i = -1;
          ColumnDefinition2 column = columns.O(j);
          // A column missing from the map by its lowercase name is tried by its localpath. For
          // non-group columns, "/" becomes ".", brackets are removed and the text is lowercased,
          // so "item/list[1]" is tried as "item.list1".
          if (!columnMap.ContainsKey(column.M().ToLower()))
          {
            string a = column.go("other:localpath");
            if (!StringUtil.Ot(a))
            {
              a = (!StringUtil.yV(column.go("other:isgroup"), false) ? a.Replace('/', '.').Replace("[", "").Replace("]", "").ToLower() : StringUtil.Xp(a, ")/value", ")").ToLower());
              if (columnMap.ContainsKey(a))
              {
                i = (int) columnMap.C(a);
                columnMap.J(column.M().ToLower(), i);
              }
            }
          }
          else
            i = (int) columnMap.C(column.M().ToLower());
          // The percent flag takes precedence. Otherwise, columns whose s() is 5 or 6 are treated
          // as blank-able. Unmatched columns (i == -1) go on neither list.
          if (i != -1 && StringUtil.yV(column.go("other:ispercent"), false))
            percentColumns.Add(i);
          else if (i != -1 && (column.s() == 5 || column.s() == 6))
            blankColumns.Add(i);
        }
        lastMapId = columnMap.V();
      }
      // Values are changed in place, and indexes at or beyond values.M() are skipped. A percent
      // value "12.5%" becomes "12.5", and a lone " " in a blank column becomes "".
      ElementCollection values = (ElementCollection) rrow.PF();
      foreach (int index in percentColumns)
      {
        if (values.M() > index)
        {
          object o = values.p(index);
          if (o is string && ((string) o).Length > 0)
            values.C(index, ((string) o).Substring(0, ((string) o).Length - 1));
        }
      }
      foreach (int index in blankColumns)
      {
        if (values.M() > index)
        {
          object o = values.p(index);
          if (o is string && ((string) o).Equals(" "))
            values.C(index, "");
        }
      }
      // Rows before the last page get rows@next set to the already-incremented pageIndex, so the
      // caller can ask for the following page.
      isLast = StringUtil.yV(rrow.Fa("islast"), isLast);
      if (!isLast)
        rrow.qB("rows@next", "" + pageIndex);
      // The row is written straight away rather than buffered.
      Context.Pj().Fq(true);
      Context.Pj().Fc(rrow.Pn());
      Context.Pj().Fg(rrow.PF());
      Context.Pc();
    }
  }
  
  /// <summary>
  /// Runs a saved search over the SOAP search endpoint, or continues one from a rows@next token,
  /// and writes the rows with column names translated through aliases.
  /// </summary>
  class SavedSearchHandler : NetSuiteRequest, IRecordHandler, IResultSink
  {
    /// <summary>
    /// Kept so that WriteRows and WriteRow write through the same config that Process received.
    /// </summary>
    ConfigSource context;
    String searchType = "";

    String nsVersion = "";

    /// <summary>
    /// Maps saved-search column names to table column names; only names that differ are stored.
    /// </summary>
    LookupTable<string, string> columnAliases = new LookupTable<string, string>();    
    
    public string GetPrefix()
    {
      string x = "";
      return x;
    }

    public void Process(ConfigSource config)
    {
      context = config;
      Initialize(config);
      nsVersion = GetNsVersionFromConnection(Connection);
      searchType = config.nn("searchtype");
      String q = config.nn("savedsearchid");
      // Missing searchtype or savedsearchid values fall back to the query's filter, and if either
      // is still empty an exception is raised.
      if (StringUtil.Ot(searchType))
      {
        searchType = TypeMapper.uh((SearchFilter)Query.f().tv(),"searchtype");
      }
      if (StringUtil.Ot(q))
      {
        q = TypeMapper.uh((SearchFilter)Query.f().tv(),"savedsearchid");
      }
      if (StringUtil.Ot(q) || StringUtil.Ot(searchType))
      {
        throw ErrorMessages2.CreateException("ExecuteSavedSearch","Both a SearchType and a SavedSearchId must be specified to execute a saved search.", new object[0]);
      }
      // The limit always comes from the query, while pagesize is sent only when the
      // PageSizeSetting is not empty.
      Record.qB("limit",""+Query.f().y());
      if (!StringUtil.Ot(Connection.DD(ProviderConstants2.PageSizeSetting)))
      {
        Record.qB("pagesize", Connection.DD(ProviderConstants2.PageSizeSetting));
      }
      if (!StringUtil.Ot(config.nn("isjoin")))
      {
        Record.qB("isjoin", "true");
      }
      ColumnCollection ddColumns = TypeMapper.Q(config,((StatementMetadata)Query.f()).C());
      int length = ddColumns.C();
      for (int acs=0;acs < length;acs++) 
      {
        String colName = ddColumns.l(acs);
        String saveName = StringUtil.yh(ddColumns.LI(acs,"other:savedsearchcolumnname"), colName);
        if (!saveName.Equals(colName))
        {
          columnAliases.J(saveName, colName);
        }
      }
      // A rows@next token has the form "searchid|pageindex", as written by WriteRow. "abc|2"
      // requests page 2 of search abc through SearchPageRequest.
      if(! StringUtil.Ot(config.nn("rows@next")))
      {
        String t = config.nn("rows@next");
        String tok1 = StringUtil.fV(t, '|')[0];
        String tok2 = StringUtil.fV(t, '|')[1];
        Record.qB("searchid", tok1);
        Record.qB("pageindex", tok2);        
        this.PendingRecords.Clear();        
        ExecuteSync(new SearchPageRequest(),config, Record, this);
      }
      else
      {
        String complete = "";
        String nsName = "";
        String ac = "";      
        String sName = "";      
        // Five search types have a fixed namespace and search record type. Any other type takes
        // both from its record metadata, and each falls back to "" when absent.
        if (searchType.Equals("Entity")) 
        {
          nsName = "urn:common_"+nsVersion+".platform.webservices.netsuite.com";
          sName = "EntitySearchBasic";
        }
        else if (searchType.Equals("GroupMember")) 
        {
          nsName = "urn:common_"+nsVersion+".platform.webservices.netsuite.com";
          sName = "GroupMemberSearchBasic";
        }
        else if (searchType.Equals("Item")) 
        {
          nsName = "urn:accounting_"+nsVersion+".lists.webservices.netsuite.com";
          sName = "ItemSearchAdvanced";
        }
        else if (searchType.Equals("Transaction")) 
        {
          nsName = "urn:sales_"+nsVersion+".transactions.webservices.netsuite.com";
          sName = "TransactionSearchAdvanced";
        }
        else if (searchType.Equals("CustomRecord")) 
        {
          nsName = "urn:customization_"+nsVersion+".setup.webservices.netsuite.com";
          sName = "CustomRecordSearchAdvanced";
        }
        else
        {
          sName = searchType;
          RecordMetadata colDef = TypeMapper.h((Connection)config.nB("connection"), null, null, searchType, true, true);
          nsName = StringUtil.yh(colDef.go("other:namespaceuri"), "");
          sName = StringUtil.yh(colDef.go("other:searchname"), "");
        }
        
        this.PendingRecords.Clear();
        
        Record.qB("pageindex","0");
        Record.qB("searchid",q);
        ac = " platformSearch:savedSearchId=\""+StringUtil.Oi(q)+"\"";
        
        // {0} is the version, {1} the search namespace, {2} the xsi type and {3} the savedSearchId
        // attribute, which carries its own leading space. "Item" yields
        // platformSearch:ItemSearchAdvanced under the accounting lists namespace.
        complete = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
        
        complete = string.Format(complete, nsVersion,nsName,sName,ac);
        Record.qB("query", complete);
        this.PendingRecords.Clear();
        ExecuteSync(new SearchRequest(), config,Record, this);
      }
      // Both the first-page and the continuation branch end here, writing whatever PendingRecords
      // holds.
      WriteRows(q, searchType);
    }
    
    /// <summary>
    /// Each buffered row is written, then tagged with the saved search id and type before Pc.
    /// </summary>
    void WriteRows(string str, string str2)
    {
      for (int k=0;k < PendingRecords.N();k++)
      {
        SearchRow rrow = PendingRecords.C(k);
        WriteRow(rrow);
        context.qY("savedsearchid",str);
        context.qY("searchtype",str2);
        context.Pc();
      }
    }
    
    /// <summary>
    /// The first four characters of nsVersion decide how custom fields are keyed: 2014 or above
    /// uses scriptid names, while shorter versions or 2013 and below use internalid names.
    /// </summary>
    void WriteRow(SearchRow rrow)
    {
      int num = 2013;
      if (nsVersion.Length >= 4)
      {
        num = StringUtil.hF(TextSlicer.l(nsVersion, 0, 4));
      }
      string str = "customfieldlist_customfield_internalid";
      if (num > 2013)
      {
        str = "customfieldlist_customfield_scriptid";
      }
      ItemList2<string> customFieldNames = new ItemList2<string>();
      string[] names = rrow.Fm("*");

      // Single-valued names are written directly, with "_searchvalue" removed and any alias
      // applied, so "email_searchvalue" is written as "email". The custom-field suffix check sees
      // the shortened name.
      for (int i = 0; i < names.Length; i++)
      {
        string text = names[i];
        if (rrow.FD(text) == 1)
        {
          string text2 = rrow.Fa(text);
          if (text.Contains("_searchvalue"))
          {
            text = text.Replace("_searchvalue","");
          }
          string key = StringUtil.yh(columnAliases.w(text), text);
          context.qY(key, text2);
        }
        if (text.EndsWith(str))
        {
          customFieldNames.Add(text);
        }
      }
      // "searchRow_" is exactly 10 characters, matching the 10 passed to TextSlicer.cD for the
      // output key.
      names = rrow.Fm("searchRow_*");
      for (int i = 0; i < names.Length; i++)
      {
        string text = names[i];
        string key = StringUtil.yh(columnAliases.w(TextSlicer.cD(text, 10)), TextSlicer.cD(text, 10));
        string text2 = rrow.Fa(text);
        context.qY(key, text2);
      }
      // For each occurrence j of a custom-field id, the key is the text before "customfieldlist"
      // plus that id value. Value, internalid, externalid and typeid each try the "value" name
      // first and the "searchvalue" name second, and all keys pass through the aliases.
      foreach (string str2 in customFieldNames)
      {
        string text3 = TextSlicer.l(str2, 0, str2.IndexOf("customfieldlist"));
        string str3 = text3;
        for (int j = 0; j < rrow.FD(str2); j++)
        {
          string key = str3 + rrow.qX(str2, j);
          string text2 = rrow.qX(text3 + "customfieldlist_customfield_value", j);
          if (text2 == null)
            text2 = rrow.qX(text3 + "customfieldlist_customfield_searchvalue", j);
          string key2 = StringUtil.yh(columnAliases.w(key), key);
          context.qY(key2, text2);
          string text4 = rrow.qX(text3 + "customfieldlist_customfield_value_internalid", j);
          if (text4 == null)
            text4 = rrow.qX(text3 + "customfieldlist_customfield_searchvalue_internalid", j);
          string key3 = StringUtil.yh(columnAliases.w(key + "_internalid"), key + "_internalid");
          context.qY(key3, text4);
          string text5 = rrow.qX(text3 + "customfieldlist_customfield_value_externalid", j);
          if (text5 == null)
            text5 = rrow.qX(text3 + "customfieldlist_customfield_searchvalue_externalid", j);
          string key4 = StringUtil.yh(columnAliases.w(key + "_externalid"), key + "_externalid");
          context.qY(key4, text5);
          string text6 = rrow.qX(text3 + "customfieldlist_customfield_value_typeid", j);
          if (text6 == null)
            text6 = rrow.qX(text3 + "customfieldlist_customfield_searchvalue_typeid", j);
          string key5 = StringUtil.yh(columnAliases.w(key + "_typeid"), key + "_typeid");
          context.qY(key5, text6);
          string text7 = rrow.qX(text3 + "customfieldlist_customfield_customlabel", j);
          string key6 = StringUtil.yh(columnAliases.w(key + "_customlabel"), key + "_customlabel");
          context.qY(key6, text7);
        }
      }
      // A non-empty internalid or externalid search value overwrites whatever was written under
      // those keys earlier.
      if (!StringUtil.Ot(rrow.Fa("internalid_searchvalue_internalid")))
      {
        string key7 = StringUtil.yh(columnAliases.w("internalid"), "internalid");
        context.qY(key7, rrow.Fa("internalid_searchvalue_internalid"));
      }
      if (!StringUtil.Ot(rrow.Fa("externalid_searchvalue_internalid")))
      {
        string key8 = StringUtil.yh(columnAliases.w("externalid"), "externalid");
        context.qY(key8, rrow.Fa("externalid_searchvalue_internalid"));
      }
      // Emits the continuation token only when both parts are present; Process splits it on "|".
      if (!StringUtil.Ot(rrow.Fa("searchid")) && !StringUtil.Ot(rrow.Fa("pageindex")))
      {
        context.qY("rows@next", rrow.Fa("searchid") + "|" + rrow.Fa("pageindex"));
      }
    }

    public void AddRow(SearchRow rrow)
    {
      PendingRecords.Add(rrow);
    }
  }
  
  /// <summary>
  /// Only collects rows into PendingRecords; it has no Process of its own.
  /// </summary>
  class ResultRowCollector : NetSuiteRequest, IResultSink
  {
    public ResultRowCollector() {}
    
    public String Id = "";

    public String Kind = "";

    public String Label = "";    

    public void AddRow(SearchRow rrow)
    {
      PendingRecords.Add(rrow);
    }
  }
  
  class BudgetExchangeRateHandler : NetSuiteRequest, IRecordHandler, IResultSink
  {
    public void Process(ConfigSource config)
    {
      Initialize(config);
      String complete;
      // Only Select statements are accepted; anything else raises an exception.
      if (Query.C() != OperationKind.Select)
      {
        throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", Query.J());
      }
      // Period defaults to internal id "1". Missing subsidiaries become empty strings, so their
      // elements are left out, and a bare query sends a filter holding only the period element.
      String period = TypeMapper.uh((SearchFilter)Query.f().tv(), "Period_InternalId");
      if (StringUtil.Ot(period))
      {
        period = "1";
      }
      period = StringUtil.Sy("        <platformCore:period internalId=\"{0}\"/>\r\n", period);
      
      String fromSubsidiary = TypeMapper.uh((SearchFilter)Query.f().tv(), "FromSubsidiary_InternalId");
      if (!StringUtil.Ot(fromSubsidiary))
      {
        fromSubsidiary = StringUtil.Sy("        <platformCore:fromSubsidiary internalId=\"{0}\"/>\r\n", fromSubsidiary);
      }
      else
      {
        fromSubsidiary = "";
      }
      String toSubsidiary = TypeMapper.uh((SearchFilter)Query.f().tv(), "ToSubsidiary_InternalId");
      if (!StringUtil.Ot(toSubsidiary))
      {
        toSubsidiary = StringUtil.Sy("        <platformCore:toSubsidiary internalId=\"{0}\"/>\r\n", toSubsidiary);
      }
      else
      {
        toSubsidiary = "";
      }

      complete = StringUtil.SJ("      <budgetExchangeRateFilter>\r\n{0}{1}{2}      </budgetExchangeRateFilter>\r\n",
        period,
        fromSubsidiary,
        toSubsidiary);
      
      Record.qB("filters", complete);
      
      this.PendingRecords.Clear();
      
      ExecuteSync(new GetBudgetExchangeRateRequest(), config, Record, this);
    }
    
    public string GetPrefix()
    {
      string x = "";
      return x;
    }
    
    /// <summary>
    /// Writes a delivered row straight to Context instead of buffering it.
    /// </summary>
    public void WriteOutput(SearchRow rrow)
    {
      Context.Pj().Fq(true);
      Context.Pj().Fc(rrow.Pn());
      Context.Pj().Fg(rrow.PF());
      Context.Pc();
    }
  }
  
  /// <summary>
  /// Gets consolidated exchange rates, either from criteria built from the query or by looking up
  /// accounting periods and sending one request per period.
  /// </summary>
  class ConsolidatedExchangeRateHandler : NetSuiteRequest, IRecordHandler, IResultSink
  {
    public string GetPrefix()
    {
      string x = "";
      return x;
    }
    
    public void Process(ConfigSource config)
    {
      Initialize(config);
      PathTracker filterXml = new PathTracker();
      SearchQueryBuilder queryBuilder = new SearchQueryBuilder();
      queryBuilder.LoadSettings(Connection);
      if (Query.C() != OperationKind.Select)
      {
        throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", Query.J());
      }
      // The builder is given the table's search metadata and record type before the period
      // criteria are built from the query.
      queryBuilder.RegisterSearchMetadata(Query.f().tg().b(), TypeMapper.h((Connection)config.nB("connection"), null, null, ((StatementMetadata)Query.f()).C(), true, true));
      queryBuilder.RegisterRecordType(Query.f().tg().b(), TypeMapper.Q(config, ((StatementMetadata)Query.f()).C()));
      queryBuilder.BuildPeriodCriteria(Query.f());
      queryBuilder.GetCriteriaXml();
      string text = queryBuilder.GetCriteriaXml();
      filterXml.FX("        <platformCore:consolidatedExchangeRateFilter>\r\n");
      int num = 0;
      if (!StringUtil.Ot(config.nn("startyear")))
      {
          num = StringUtil.yU(config.nn("startyear"),num);
      }
      ItemList<string> tSet = new ItemList<string>();
      // Criteria that are non-empty and do not start with "periodname" are sent as they are, in a
      // single request. Otherwise all accounting periods are searched first to collect period ids.
      if (StringUtil.Ot(text) || TextSlicer.l(text, 0, 10).Equals("periodname"))
      {
        string nsVersion = GetNsVersionFromConnection(Connection);                
        string complete = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n  </searchRecord>\r\n</search>";
        
        complete = string.Format(complete, nsVersion, nsVersion, "AccountingPeriodSearchAdvanced");
        Record.qB("query", complete);
        this.PendingRecords.Clear();
        ExecuteSync(new SearchRequest(), this.Context, Record, this);
        if (StringUtil.Ot(text))
        {
          // With no criteria, every period whose name starts with "FY" is kept when startyear is
          // 0, or when the number after the first space is at least startyear. With startyear
          // 2019, "FY 2020" is kept and "FY 2018" is not.
          for (int i = 0; i < this.PendingRecords.N(); i++)
          {
            SearchRow rrow = this.PendingRecords.x(i);
            String str = rrow.Fa("periodname");
            if (TextSlicer.l(str, 0, 2).Equals("FY") && (num == 0 || num <= StringUtil.yU( TextSlicer.cD(str, str.IndexOf(' ') + 1), 0)))
            {
              tSet.Add(rrow.Fa("searchrow_internalid"));
            }
          }
        }
        else
        {
          // A periodname criterion keeps only the first period whose name matches, ignoring case,
          // the text from position 11 of the criteria.
          for (int l = 0; l < this.PendingRecords.N(); l++)
          {
            SearchRow rrow = this.PendingRecords.x(l);
            if (rrow.Fa("periodname").ToUpper().Equals(TextSlicer.cD(text, 11).ToUpper()))
            {
              tSet.Add(rrow.Fa("searchrow_internalid"));
              break;
            }
          }
        }
      }
      else
      {
        filterXml.FX(text);
        filterXml.FX("\r\n       </platformCore:consolidatedExchangeRateFilter>");
        Record.qB("consolidatedexchangeratefilter", filterXml.ToString());
        this.PendingRecords.Clear();
        ExecuteSync(new GetConsolidatedExchangeRateRequest(), config, Record, this);
        WriteResults();
        return;
      }
      // The closing template holds a {0} placeholder, filled once per collected period id. Each id
      // gets its own request and its own WriteResults, and an empty set sends no request.
      filterXml.FX("        <platformCore:period internalId=\"{0}\" />\r\n       </platformCore:consolidatedExchangeRateFilter>");
      string tpeOut = filterXml.ToString();
      foreach (String period in tSet)
      {
        Record.qB("consolidatedexchangeratefilter", string.Format(tpeOut, period));
        this.PendingRecords.Clear();
        ExecuteSync(new GetConsolidatedExchangeRateRequest(), config, Record, this);
        WriteResults();
      }
    }
    
    /// <summary>
    /// Each buffered row is written name by name using the single value from Fa, then ended with
    /// Pc.
    /// </summary>
    void WriteResults()
    {
      for (int i = 0; i < this.PendingRecords.N(); ++i)
      {
        SearchRow rrow = this.PendingRecords.C(i);
        String[] Names = rrow.Ph();
        for (int j = 0; j < Names.Length; j++)
        {
          string t = Names[j];
          Context.qY(t,rrow.Fa(t));
        }
        Context.Pc();
      }      
    }
    
    /// <summary>
    /// Buffers rows for WriteResults; each request clears the buffer first.
    /// </summary>
    public void AddRow(SearchRow rrow)
    {
      PendingRecords.Add(rrow);
    }
  }
}
