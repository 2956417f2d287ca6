/*
 * Runs a record search against the CRM web service and turns the SOAP response into rows. Qh reads
 * the paging and limit inputs into fields, then chooses by BYn.kj on the InputNames.T input. One
 * path builds a QueryExpression RetrieveMultiple request from the templates at the end of the
 * class; the other splices paging attributes into the FetchXML read from that input. The
 * overridden p and D callbacks pass each event's path to HandleElementEnd and HandleElementStart,
 * and these share per-column fields, so events must arrive in document order. Start events collect
 * paging state, party type and name attributes and lookup attributes; end events write column
 * values through input and call input.YG as each businessentity element closes. Column types for
 * lookup detection come from cache: inputs or, failing those, from metadata read once into
 * columnTypes.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using EvdeFen.Streams;

using ralriRen.Org.Xml.Sax;
using ralriRen.Org.Xml.Sax.Ext;

using System.Xml.XPath;

using System.Threading;

namespace ralriRen
{
 internal class BnY : BPl, wT
 {
  private BuM input;

  public string NV()
  {
   // Builds the rsb:info descriptor listing the accepted inputs, their defaults and the output,
   // with the shared BPd.ciy block placed right after the opening tag.
   BEA a = new BEA();
   a.tD("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
   a.tD(BPd.ciy);
   a.tD("<input name='entityset'        desc='The entity set to search.' required='true' />");
   a.tD("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
   a.tD("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
   a.tD("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
   a.tD("<input name='pagecount'        desc='The page number of results currently being read.' />");
   a.tD("<input name='resultsreturned'  desc='Number of results already returned.'" + " />");
   a.tD("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
   a.tD("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
   a.tD("<input name='top'              desc='Determines the maximum number of records to return.' />");
   a.tD("<input name='cache:*'          desc='The metedata of each columns.' />");
   a.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
   a.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
    + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
    + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
    + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
    + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
    + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
    + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
    + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
   a.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
    + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
    + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
    + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
    + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
   a.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
   a.tD("");
   a.tD("<output name='*'             desc='Output varies depending on the type of entity.' />");
   a.tD("</rsb:info>");
   string info = a.ToString();
   return info;
  }

  public void Qh(BuM a)
  {
   // input is kept in a field because both parse handlers later read cache: values from it and
   // write each column through it.
   input = a;
   ((BPd)this).x(a);
   // rowsReturned restarts at zero unless InputNames.xT supplies a count of rows already returned;
   // that count feeds both the top limit and the rows@next value.
   rowsReturned = 0;
   string topValue, pageSize, fetchXml;
   bool isEmpty = BYn.kj(input.bQ(InputNames.xT));
   if (!isEmpty) { rowsReturned = BYn.kF(input.bQ(InputNames.xT)); }
   isEmpty = BYn.kj(input.bQ(InputNames.xj));
   if (!isEmpty) { pagingCookie = input.bQ(InputNames.xj); }
   isEmpty = BYn.kj(input.bQ(InputNames.xG));
   if (!isEmpty) { pageNumber = BYn.kF(input.bQ(InputNames.xG)); }
   topValue = input.bQ(InputNames.xd);
   isEmpty = BYn.kj(topValue);
   // A top of -1 means no limit, and HandleElementEnd tests for -1 before comparing top with
   // rowsReturned.
   if (!isEmpty) { top = BYn.kF(topValue); } else { top = -1; }
   pageSize = a.bQ(InputNames.xY);
   // isEmpty holds the negation of BYn.kj here, so pageSize is replaced by BPd.cja exactly when
   // BYn.kj(pageSize) is true.
   isEmpty = !BYn.kj(pageSize);
   if (!isEmpty) { pageSize = string.Concat((object)BPd.cja); }
   fetchXml = a.bQ(InputNames.T);
   // In the same way, the QueryExpression branch runs when BYn.kj(fetchXml) is true and the
   // FetchXML branch otherwise; both send pageNumber, which stays 1 unless InputNames.xG supplied
   // a value.
   isEmpty = !BYn.kj(fetchXml);
   if (!isEmpty)
   {
    entitySet = BPd.y(a.bQ(InputNames.c));
    c(a, entitySet, pageSize, string.Concat((object)pageNumber), pagingCookie);
   }
   else
   {
    SearchWithFetchXml(a, pageSize, string.Concat((object)pageNumber), pagingCookie);
   }
   g("SearchException");
  }

  private void SearchWithFetchXml(BuM a, string pageSize, string page, string cookie)
  {
   string fetchXml = a.bQ(InputNames.T);
   string body, action;
   bool hasFetch = !BYn.kj(fetchXml);
   if (!hasFetch) { throw Bni.i("CoreException", "The fetchXML is null or empty."); }
   string original = fetchXml;
   string fetchStart = "<fetch ";
   // The seven parts form the replacement for the '<fetch ' opening. With cookie abc, page 2 and
   // count 50, '<fetch mapping="logical">' becomes '<fetch paging-cookie="abc" page="2" count="50"
   // mapping="logical">'. Only the cookie is escaped.
   string[] parts = new string[7];
   parts[0] = "<fetch paging-cookie=\"";
   parts[1] = System.Security.SecurityElement.Escape(cookie);
   parts[2] = "\" page=\"";
   parts[3] = page;
   parts[4] = "\" count=\"";
   parts[5] = pageSize;
   parts[6] = "\" ";
   // String.Replace changes every occurrence and needs the trailing space, so a bare '<fetch>' tag
   // gets no paging attributes.
   fetchXml = original.Replace(fetchStart, string.Concat(parts));
   // Carriage-return line-feed pairs are stripped before the text goes through BYn.kt and x.
   fetchXml = fetchXml.Replace("\r\n", "");
   fetchXml = BYn.kt(fetchXml);
   body = x(fetchXml);
   action = q(f, "Fetch");
   this.J(BPd.U(((BPd)this).I, null, action, v(a.bQ(InputNames.Q)) + body));
  }

  protected internal void c(BuM a, string e, string n, string t, string z)
  {
   // Orders come from BPd.B filled with OrderTemplate, columns from L and paging from
   // BuildPageInfo. InputNames.xP is inserted unchanged as the criteria fragment.
   string body = BuildQueryBody(e, BPd.B(a, OrderTemplate), L(a), BuildPageInfo(n, t, z), a.bQ(InputNames.xP));
   string action = q(f, "Search");
   // RetrieveMultipleTemplate starts at soap:Body and ends with the closing soap:Envelope tag, so
   // body holds no opening envelope tag; it is placed after the text v returns for InputNames.Q.
   this.J(BPd.U(((BPd)this).I, null, action, v(a.bQ(InputNames.Q)) + body));
  }

  protected internal string L(BuM a)
  {
   string select = a.bQ(InputNames.xS);
   string attributes = "";
   // A select that BYn.kj accepts, or '*', yields AllColumnsTemplate. Otherwise each
   // comma-separated name is escaped and wrapped in AttributeTemplate without trimming, so 'name,
   // city' produces the attributes 'name' and ' city'.
   bool allColumns = BYn.kj(select) || select.Equals("*");
   if (!allColumns)
   {
    string[] columns = select.Split(',');
    int i;
    for (i = 0; i < columns.Length; i++) { attributes += string.Format(AttributeTemplate, System.Security.SecurityElement.Escape(columns[i])); }
   }
   string columnSet = BYn.kj(attributes) ? AllColumnsTemplate : string.Format(ColumnSetTemplate, attributes);
   return columnSet;
  }

  private string BuildQueryBody(string entityName, string orders, string columnSet, string pageInfo, string criteria)
  {
   string template = RetrieveMultipleTemplate;
   // The template puts columnSet, pageInfo and criteria ({2}{3}{4}) right after EntityName and
   // puts the orders ({1}) last. A null criteria becomes an empty string. Only the entity name is
   // escaped here, because the other pieces arrive as finished XML.
   string body = string.Format(template, System.Security.SecurityElement.Escape(entityName), orders, columnSet, pageInfo, criteria == null ? "" : criteria);
   return body;
  }

  private string BuildPageInfo(string count, string page, string cookie)
  {
   // count and page are inserted as given; only the cookie is escaped, since it comes from an
   // input or a response attribute.
   string pageInfo = string.Format(PageInfoTemplate, count, page, System.Security.SecurityElement.Escape(cookie));
   return pageInfo;
  }

  public override void p(string a, string e, string n, bool t)
  {
   try
   {
    // The end handler reads h before base.p runs. Any exception is caught and not rethrown; its
    // message goes into cjd only while BYn.kj(cjd) holds, so an earlier message is kept.
    B(h.ToString(), cjg, cjf.ToString());
    base.p(a, e, n, t);
   }
   catch (System.Exception ex)
   {
    bool hasError = !BYn.kj(cjd);
    if (!hasError)
    {
     BnY self = this;
     string message = "The XML could not be parsed: {0}";
     string[] args = new string[1];
     args[0] = BYn.On(ex);
     self.cjd = BYn.SJ(message, args);
    }
   }
  }

  public override void D(string a, string e, string n, bool t)
  {
   try
   {
    // Here base.D runs first and the start handler second, the reverse of p, so HandleElementStart
    // reads h after the base class has handled the start event.
    base.D(a, e, n, t);
    w(h.ToString(), cjg);
   }
   catch (System.Exception ex)
   {
    bool hasError = !BYn.kj(cjd);
    if (!hasError)
    {
     BnY self = this;
     string message = "The XML could not be parsed: {0}";
     string[] args = new string[1];
     args[0] = BYn.On(ex);
     self.cjd = BYn.SJ(message, args);
    }
   }
  }

  protected internal void B(string a, string e, string n) { HandleElementEnd(a, e, n); }

  protected internal void w(string a, string e) { HandleElementStart(a, e); }

  private void HandleElementEnd(string path, string name, string value)
  {
   // EntityPath is lowercase, so this prefix test ignores case. A longer path is a column or
   // nested party element of the current entity; a path of equal length is the businessentity
   // element itself.
   bool skip = !path.ToLower().StartsWith(EntityPath);
   if (!skip)
   {
    skip = path.Length <= EntityPath.Length;
    if (!skip)
    {
     // relative is taken by BEM.M from just past EntityPath and its separator, for example
     // 'requiredattendees/activityparty/partyid' for a party id or 'name' for a plain column.
     string relative = BEM.M(path, EntityPath.Length + 1, path.Length);
     skip = !relative.Contains("/");
     if (!skip)
     {
      string[] parts = BEM.q(relative, "/");
      // Only a three-level column/activityparty/partyid path counts here, and its text is a party
      // id; other nested paths are ignored.
      skip = parts.Length != 3 || !parts[1].ToLower().Equals("activityparty") || !parts[2].ToLower().Equals("partyid");
      // Party ids, types and names accumulate with the InputNames.W separator so that all parties of one
      // column end up in one output value.
      if (!skip) { partyIds = partyIds + value + InputNames.W; }
     }
     else
     {
      // A path without '/' is a direct column closing. The values gathered since its start event
      // are written under name plus a suffix: party lists first, then lookup value, name and type,
      // then the plain value.
      skip = !inActivityParty;
      if (!skip)
      {
       input.mu(name + InputNames.Wi, partyIds);
       input.mu(name + InputNames.WY, partyTypes);
       input.mu(name + InputNames.Wj, partyNames);
      }
      else
      {
       skip = !this.isLookup;
       if (!skip)
       {
        input.mu(name + InputNames.Wh, value);
        input.mu(name + InputNames.Wf, lookupName);
        input.mu(name + InputNames.WO, lookupType);
       }
       else { input.mu(name, value); }
      }
      // Every per-column field is cleared after each direct column, so the next column starts from
      // empty lists and flags.
      inActivityParty = false;
      this.isLookup = false;
      partyIds = "";
      partyTypes = "";
      partyNames = "";
      lookupName = "";
      lookupType = "";
     }
    }
    else
    {
     skip = !(path.Length == EntityPath.Length);
     if (!skip)
     {
      // A row is taken only while top is -1 or greater than rowsReturned. With top 3, the third
      // entity raises rowsReturned to 3 and gets no rows@next, and a fourth entity is skipped
      // entirely.
      skip = top != -1 && !(top > rowsReturned);
      if (!skip)
      {
       rowsReturned++;
       // rows@next joins the running count, the next page number and the current cookie with CRLF,
       // such as '1\r\n2\r\nabc' for the first row of page 1. It is written only when the result
       // reported more records and the top limit is not yet reached.
       skip = !this.moreRecords.Equals("true") || top <= rowsReturned && !(top == -1);
       if (!skip) { input.mu("rows@next", rowsReturned + "\r\n" + (pageNumber + 1) + "\r\n" + pagingCookie); }
       input.YG();
      }
     }
    }
   }
  }

  private void HandleElementStart(string path, string name)
  {
   string lowerPath = path.ToLower();
   // At the result element, morerecords is matched ignoring case and becomes 'true' only for the
   // value '1', while PagingCookie must match exactly, case included.
   bool skip = !lowerPath.Equals(ResultPath);
   if (!skip)
   {
    int count = cje.L();
    int i;
    for (i = 0; i < count; i++)
    {
     skip = !cje.g(i).ToLower().Equals("morerecords");
     if (!skip) { this.moreRecords = cje.H(i).Equals("1") ? "true" : "false"; }
     else
     {
      skip = !cje.g(i).Equals("PagingCookie");
      if (!skip) { pagingCookie = cje.H(i); }
     }
    }
   }
   else
   {
    skip = !lowerPath.StartsWith(EntityPath) || !(path.Length > EntityPath.Length);
    if (!skip)
    {
     string relative = BEM.M(path, EntityPath.Length + 1, path.Length);
     skip = !relative.Contains("/");
     if (!skip)
     {
      string[] parts = BEM.q(relative, "/");
      // This is the same three-level party test as in HandleElementEnd. The start event supplies
      // the party's type and name attributes, each appended with InputNames.W alongside the id
      // that the end event adds.
      skip = parts.Length != 3 || !parts[1].ToLower().Equals("activityparty") || !parts[2].ToLower().Equals("partyid");
      if (!skip)
      {
       inActivityParty = true;
       int count = cje.L();
       skip = count <= 0;
       if (!skip)
       {
        int i;
        for (i = 0; i < count; i++)
        {
         skip = !cje.g(i).ToLower().Equals("type");
         if (!skip) { partyTypes = partyTypes + cje.H(i) + InputNames.W; }
         else
         {
          skip = !cje.g(i).ToLower().Equals("name");
          if (!skip) { partyNames = partyNames + cje.H(i) + InputNames.W; }
         }
        }
       }
      }
     }
     else
     {
      String columnType = "";
      // Types are looked up in cache: inputs only until columnTypes is loaded; after that,
      // columnTypes answers for every column.
      skip = !(columnTypes == null);
      if (!skip)
      {
       // Lookup order is cache:name (lowercased), then cache:name plus InputNames.Wh, then plus
       // InputNames.Wi, each used as is. Only if all fail is metadata read through Bxw and stored
       // in columnTypes, keyed by lowercase column name.
       columnType = input.bQ("cache:" + name);
       skip = !BYn.kj(columnType);
       if (!skip)
       {
        String cachedValueType = input.bQ("cache:" + name + InputNames.Wh);
        String cachedIdType = input.bQ("cache:" + name + InputNames.Wi);
        skip = BYn.kj(cachedValueType);
        if (!skip) { columnType = cachedValueType; }
        else
        {
         skip = BYn.kj(cachedIdType);
         if (!skip) { columnType = cachedIdType; }
         else
         {
          Bxw metadataReader = new Bxw();
          String metadata = metadataReader.U(input);
          columnTypes = BPl.s(input, metadata);
          columnType = (String)columnTypes.U(name.ToLower());
         }
        }
       }
       else { columnType = columnType.ToLower(); }
      }
      else { columnType = (String)columnTypes.U(name.ToLower()); }
      // lookup, customer and owner are compared case-sensitively, so a type taken from a suffixed
      // cache input must already be lowercase to set isLookup.
      skip = BYn.kj(columnType) || !columnType.Equals("lookup") && !columnType.Equals("customer") && !columnType.Equals("owner");
      if (!skip) { this.isLookup = true; }
      // type and name attributes are recorded even when isLookup stays false; HandleElementEnd
      // writes them only for lookup columns and then clears them.
      int attributeCount = cje.L();
      skip = attributeCount <= 0;
      if (!skip)
      {
       int i;
       for (i = 0; i < attributeCount; i++)
       {
        skip = !cje.g(i).ToLower().Equals("type");
        if (!skip) { lookupType = cje.H(i); }
        else
        {
         skip = !cje.g(i).ToLower().Equals("name");
         if (!skip) { lookupName = cje.H(i); }
        }
       }
      }
     }
    }
   }
  }

  /// <summary>
  /// Kept as the text 'true' or 'false' because HandleElementEnd compares it with Equals("true").
  /// </summary>
  private string moreRecords = "false";
  private string pagingCookie = "";
  private int rowsReturned = 0;
  private int top = 0;
  /// <summary>
  /// Sent as the page number and advanced by one in rows@next.
  /// </summary>
  private int pageNumber = 1;
  private string entitySet = "";
  private string partyIds = "";
  private string partyNames = "";
  private string partyTypes = "";
  private string lookupType = "";
  private string lookupName = "";
  private bool inActivityParty = false;
  private bool isLookup = false;
  /// <summary>
  /// null until metadata has been read; once set, it stays loaded for the instance.
  /// </summary>
  private BEB columnTypes = null;

  public BnY() { }

  /// <summary>
  /// Both paths are lowercase because the handlers compare them with lowercased event paths.
  /// </summary>
  static string ResultPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult";
  static string EntityPath = string.Concat(ResultPath, "/businessentities/businessentity");
  static string RetrieveMultipleTemplate = "\n   <soap:Body>\n      <web:RetrieveMultiple>\n         <web:query xsi:type=\"quer:QueryExpression\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n            xmlns:quer=\"http://schemas.microsoft.com/crm/2006/Query\">\n            <quer:EntityName>{0}</quer:EntityName>{2}{3}{4}\n            <quer:Orders>{1}\n            </quer:Orders>\n         </web:query>\n      </web:RetrieveMultiple>\n   </soap:Body>\n</soap:Envelope>";
  /// <summary>
  /// {0} count, {1} page number, {2} escaped paging cookie.
  /// </summary>
  static string PageInfoTemplate = "\n            <quer:PageInfo>\n               <quer:Count>{0}</quer:Count>\n               <quer:PageNumber>{1}</quer:PageNumber>\n               <quer:PagingCookie>{2}</quer:PagingCookie>\n            </quer:PageInfo>";
  /// <summary>
  /// Passed to BPd.B with {0} the attribute name and {1} the order type.
  /// </summary>
  static string OrderTemplate = "\n               <quer:Order>\n                  <quer:AttributeName>{0}</quer:AttributeName>\n                  <quer:OrderType>{1}</quer:OrderType>\n               </quer:Order>";
  static string AllColumnsTemplate = "\n            <quer:ColumnSet xsi:type=\"quer:AllColumns\"/>";
  static string ColumnSetTemplate = "\n            <quer:ColumnSet xsi:type=\"quer:ColumnSet\">\n              <quer:Attributes>{0}\n               </quer:Attributes>\n            </quer:ColumnSet>";
  static string AttributeTemplate = "\n                <quer:Attribute>{0}</quer:Attribute>";
 }
}
