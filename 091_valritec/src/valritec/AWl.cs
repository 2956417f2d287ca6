/*
 * Reads records from a RetrieveMultiple SOAP service. fT takes the call's inputs and builds one of
 * two requests: a QueryExpression request (through H, k and FormatPageInfo) or a paged FetchXML
 * request (SearchFetchXml). It passes that request to t. The response arrives as element events:
 * the overrides A and h route each element's lowercased path into ProcessEndElement and
 * ProcessStartElement, which write values into callItem through Mu and call callItem.Nb when the
 * next entity or the total-record-count element starts. All parsing state is kept in instance
 * fields shared by these handlers, so fT must run before any response is parsed; some fields carry
 * over from one element or entity to the next.
 */
namespace valritec
{
   using System;
   using div;

   /// <summary>
   /// Each response element arrives in a separate callback, so row state is kept in fields rather
   /// than locals. Values written to callItem build up across the elements of one entity until
   /// callItem.Nb is called.
   /// </summary>
   internal class AWl : AeT, VV
   {
      /// <summary>
      /// Set by fT. Every parsed value is written into it and callItem.Nb is called on it, so it
      /// must be set before any parse callback runs.
      /// </summary>
      private Amj callItem;      
      
//========================================================================
//============================ private section ===========================
//========================================================================

      private bool hasEntities = false;
      /// <summary>
      /// Stays true until the first entity element ends. While it is true, the start of an entity
      /// or of totalrecordcount calls nothing, since no row has been filled yet. fT resets it for
      /// each call.
      /// </summary>
      private bool firstEntity = true;
      /// <summary>
      /// Kept as text and compared with the literal "true". It holds the lowercased content of the
      /// morerecords element once that element has ended, and "false" before then.
      /// </summary>
      private string moreRecords = "false";
      /// <summary>
      /// Starts from the caller's cookie input in fT. It is then replaced by the response's
      /// pagingcookie (lowercased and passed through Any.Ru) and echoed into rows@next.
      /// </summary>
      private string pagingCookie = "";
      
      private string attributeName = ""; //the attribute we are now processing      
      /// <summary>
      /// Lowercased and passed through AeT.Q when the value element starts. An empty value falls
      /// into the simple-type branch of ProcessEndElement. Cleared when the attribute element ends.
      /// </summary>
      private string attributeType = ""; //the attribute type      
      /// <summary>
      /// Set the same way from the nested value element of an aliased value. Unlike attributeType,
      /// it is not cleared when the attribute ends.
      /// </summary>
      private string aliasedType = ""; //the aliased value type      
      /// <summary>
      /// Can start from a caller-supplied count, so the top limit is checked against all rows
      /// returned so far, not only this page's.
      /// </summary>
      private int rowCount = 0; // counter to count how many row(s) we have returned
      /// <summary>
      /// -1 means no limit. fT sets -1 when Any.Rx holds for the top input.
      /// </summary>
      private int maxRows = 0;
      /// <summary>
      /// Defaults to 1. rows@next advertises pageNumber + 1.
      /// </summary>
      private int pageNumber = 1;

      private string entityName = "";
      /// <summary>
      /// These accumulate, across the inner entities of an entity collection, each id, name and
      /// logical name, each followed by the AFi.Y separator. They are written out and cleared when
      /// the outer attribute ends.
      /// </summary>
      private string collectionIds = "";
      private string collectionNames = "";
      private string collectionLogicalNames = "";      
      /// <summary>
      /// Lowercased key of the inner collection attribute being read. Only values under the key
      /// AFi.YT are collected. Cleared when that inner attribute ends.
      /// </summary>
      private string collectionKey = "";
      /// <summary>
      /// Taken from the entitylogicalname and attributelogicalname elements of an aliased value and
      /// joined with "_" to form the output column name, e.g. "account" and "name" give
      /// "account_name".
      /// </summary>
      private string aliasedEntity = "";
      private string aliasedAttribute = "";

      /// <summary>
      /// Maps a column key to the output column that receives its formatted label. Entries are
      /// added while attributes are read, and the map is cleared at the end of each entity, so it
      /// only matches labels from the same entity.
      /// </summary>
      private Ahn formattedMap = new Ahn();
      /// <summary>
      /// When true, option-set columns take their formatted labels instead of their raw numbers.
      /// </summary>
      private bool useFormattedValues = false;      

      // MSCRM RetrieveMultiple Possible result
      private static string ResultPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult";
      /// <summary>
      /// Every path is lowercase because the handlers lowercase the incoming element path before
      /// comparing. The paths are absolute, so a match identifies both the element and its nesting.
      /// </summary>
      private static string TotalRecordCountPath = ResultPath + "/totalrecordcount";
      private static string MoreRecordsPath = ResultPath + "/morerecords";
      private static string PagingCookiePath = ResultPath + "/pagingcookie";
      private static string EntitiesPath = ResultPath + "/entities";
      private static string EntityPath = EntitiesPath + "/entity";
      /// <summary>
      /// One attribute of an entity; the key, value and nested paths below are all anchored here.
      /// </summary>
      private static string AttributePath = EntityPath + "/attributes/keyvaluepairofstringanytype";
      private static string AttributeKeyPath = AttributePath + "/key";
      private static string AttributeValuePath = AttributePath + "/value";
      private static string AttributeValueValuePath = AttributePath + "/value/value";
      private static string AttributeIdPath = AttributePath + "/value/id";
      private static string AttributeLogicalNamePath = AttributePath + "/value/logicalname";
      private static string AttributeNamePath = AttributePath + "/value/name";
      /// <summary>
      /// Paths inside an entity-collection value, i.e. the attributes of each inner entity.
      /// </summary>
      private static string CollectionAttributePath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype";
      private static string CollectionKeyPath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/key";
      private static string CollectionIdPath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/id";
      private static string CollectionLogicalNamePath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/logicalname";
      private static string CollectionNamePath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/name";
      /// <summary>
      /// Paths inside an aliased value: the source entity and attribute names, and the wrapped
      /// value. AliasedValuePath is the same string as AttributeValueValuePath; attributeType
      /// decides which branch handles it.
      /// </summary>
      private static string AliasedEntityPath = AttributePath + "/value/entitylogicalname";
      private static string AliasedAttributePath = AttributePath + "/value/attributelogicalname";
      private static string AliasedValuePath = AttributePath + "/value/value";
      private static string AliasedValueValuePath = AliasedValuePath + "/value";
      private static string AliasedIdPath = AliasedValuePath + "/id";
      private static string AliasedLogicalNamePath = AliasedValuePath + "/logicalname";
      private static string AliasedNamePath = AliasedValuePath + "/name";
      /// <summary>
      /// Key/value string pairs of formatted labels for the current entity.
      /// </summary>
      private static string FormattedValuesPath = EntityPath + "/formattedvalues";
      private static string FormattedKeyPath = FormattedValuesPath + "/keyvaluepairofstringstring/key";
      private static string FormattedValuePath = FormattedValuesPath + "/keyvaluepairofstringstring/value";

      // Template for creating MSCRM Request
      private static string RequestTemplate = "\n"
                               + "  <soap:Body>\n"
                               + "    <RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n"
                               + "      <query i:type=\"b:QueryExpression\"\n"
                               + "      xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\"\n"
                               + "      xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">{2}{4}\n"
                               + "        <b:EntityName>{0}</b:EntityName>\n"
                               + "        <b:Orders>{1}\n"
                               + "        </b:Orders>{3}\n"
                               + "      </query>\n"
                               + "    </RetrieveMultiple>\n"
                               + "  </soap:Body>\n"
                               + "</soap:Envelope>";

      /// <summary>
      /// Placeholders: {0} page size, {1} page number, {2} paging cookie. The total record count is
      /// always requested.
      /// </summary>
      private static string PageInfoTemplate = "\n         <b:PageInfo>\n"
                                + "           <b:Count>{0}</b:Count>\n"
                                + "           <b:PageNumber>{1}</b:PageNumber>\n"
                                + "           <b:PagingCookie>{2}</b:PagingCookie>\n"
                                + "           <b:ReturnTotalRecordCount>true</b:ReturnTotalRecordCount>\n"
                                + "         </b:PageInfo>";
      /// <summary>
      /// {0} is the attribute name and {1} the order type of one sort entry.
      /// </summary>
      private static string OrderTemplate = "\n           <b:OrderExpression>\n"
                                + "              <b:AttributeName>{0}</b:AttributeName>\n"
                                + "              <b:OrderType>{1}</b:OrderType>\n"
                                + "           </b:OrderExpression>";
      /// <summary>
      /// {0} is "true" or "false" for AllColumns; {1} is the concatenated ColumnTemplate elements.
      /// </summary>
      private static string ColumnSetTemplate = "\n        <b:ColumnSet>\n"
                                + "          <b:AllColumns>{0}</b:AllColumns>\n"
                                + "          <b:Columns>{1}\n"
                                + "          </b:Columns>\n"
                                + "        </b:ColumnSet>";
      /// <summary>
      /// One requested column name inside the Columns list.
      /// </summary>
      private static string ColumnTemplate = "\n              <arr:string xmlns:arr=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\">{0}</arr:string>";

//========================================================================
//============================ public section ============================
//========================================================================

      public string wD()
      {
         // Builds a fixed descriptor, appended in this order: the info element, AeV.f, the inputs,
         // an empty separator line and the output.
         AUm info = new AUm();
         info.gE("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
         info.gE(AeV.f);
         info.gE("<input name='entityset'        desc='The entity set to search.' required='true' />");
         info.gE("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
         info.gE("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
         info.gE("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
         info.gE("<input name='pagecount'        desc='The page number of results currently being read.' />");
         info.gE("<input name='resultsreturned'  desc='Number of results already returned.' />");
         info.gE("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
         info.gE("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
         info.gE("<input name='top'              desc='Determines the maximum number of records to return.' />");
         info.gE("<input name='cache:*'          desc='The metedata of each columns.' />");
         info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
       info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
            "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
            "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
            "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
            "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
            "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.' "
            + " values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
            "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
            "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.' "
            + " values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.gE(
            "<input name='firewall_server'   " +
            "desc='IP Address or host name of the firewall.' source='firewall_host' />" +
            "<input name='firewall_port'     " +
            "desc='Port number of the firewall.' source='firewall_port' />" +
            "<input name='firewall_user'     " +
            "desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
            "<input name='firewall_password' " +
            "desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
            "<input name='firewall_type'     " +
            "desc='The type of the firewall.' " +
            "values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
         info.gE(""); //separator for input and output
         info.gE("<output name='*'             desc='Output varies depending on the type of entity.' />");
         info.gE("</rsb:info>");
         string result = info.ToString();
         return result;
      }

      /// <summary>
      /// Entry point for one call. It sets callItem, resets the row counter and chooses the request
      /// type. Each optional paging input replaces its default only when Any.Rx is false for it, so
      /// a continued read resumes from the caller's count, cookie and page.
      /// </summary>
      public void fT(Amj item)
      {
         callItem = item;
         F(item);
         rowCount = 0;
         if (! Any.Rx(callItem.Vf(AFi.qa)))
         {
            rowCount = Any.RE(callItem.Vf(AFi.qa));
         }
         if (! Any.Rx(callItem.Vf(AFi.qM)))
         {
            pagingCookie = callItem.Vf(AFi.qM);
         }
         if (! Any.Rx(callItem.Vf(AFi.qs)))
         {
            pageNumber = Any.RE(callItem.Vf(AFi.qs));
         }
         string top = callItem.Vf(AFi.qK);
         if (! Any.Rx(top))
         {
            maxRows = Any.RE(top);
         }
         else
         {
            // -1 tells ProcessStartElement there is no row limit.
            maxRows = -1;
         }
         string pageSize = item.Vf(AFi.qW);
         if (Any.Rx(pageSize))
         {
            // When Any.Rx holds for the page size, AeV.M is used as text.
            pageSize = "" + AeV.M;
         }
         useFormattedValues = Any.kg(item.Vf(AFi.q), false);
         string fetchXml = item.Vf(AFi.a);
         // Reset so that the first entity start of this response calls nothing.
         firstEntity = true;
         // Without FetchXML the request is a QueryExpression built from the call's inputs;
         // otherwise the caller's FetchXML gets paging attributes and is sent.
         if (Any.Rx(fetchXml))
         {
            entityName = AeV.v(item.Vf(AFi.v));
            H(item, entityName, pageSize, "" + pageNumber, pagingCookie);
         }
         else
         {
            SearchFetchXml(item, pageSize, "" + pageNumber, pagingCookie);
         }
         ((AeV) this).H("SearchException");
      }

      /// <summary>
      /// Adds paging attributes to the caller's FetchXML opening tag and sends it under the
      /// RetrieveMultiple action.
      /// </summary>
      private void SearchFetchXml(Amj item, string pageSize, string page, string cookie)
      {
         string fetchXml = item.Vf(AFi.a);
         if (Any.Rx(fetchXml))
         {
            throw AWp.a("CoreException", "The fetchXML is null or empty.");
         }
         // The attributes are spliced in by replacing "<fetch ". For example, page "2", size "50"
         // and an empty cookie give <fetch paging-cookie="" page="2" count="50" followed by the
         // caller's own attributes. String.Replace changes every occurrence.
         string pagedFetch = string.Concat("<fetch paging-cookie=\"", cookie, "\" page=\"", page, "\" count=\"", pageSize, "\" ");
         fetchXml = fetchXml.Replace("<fetch ", pagedFetch);
         // CRLF pairs are removed before the XML is passed to Any.Ru and then G.
         fetchXml = fetchXml.Replace("\r\n", "");
         fetchXml = Any.Ru(fetchXml);
         string body = G(fetchXml);
         string url = AeT.k(p);
         // Both branches use the RetrieveMultiple action and the same body; when T is false, the
         // string from v(...) is placed in front of the body.
         if (T)
         {
            t(AeT.G(cgq, url, AeT.m("RetrieveMultiple", false), body));
         }
         else
         {
            t(AeV.k(cgq, null, url, v(item.Vf(AFi.N), "RetrieveMultiple", url, false) + body));
         }
      }

      /// <summary>
      /// Builds the QueryExpression request from the order list, the column set, the page info and
      /// the caller's criteria, then sends it the same way SearchFetchXml does.
      /// </summary>
      protected internal void H(Amj item, string entity, string pageSize, string page, string cookie)
      {
         string body = FormatRequest(entity, AeV.t(item, OrderTemplate), k(item), FormatPageInfo(pageSize, page, cookie), item.Vf(AFi.qL));
         string url = AeT.k(p);
         if (T)
         {
            t(AeT.G(cgq, url, AeT.m("RetrieveMultiple", false), body));
         }
         else
         {
            // RequestTemplate closes soap:Envelope without opening it, so in this branch the body
            // depends on the prefix produced by v(...).
            t(AeV.k(cgq, null, url, v(item.Vf(AFi.N), "RetrieveMultiple", url, false) + body));
         }
      }

      private string FormatRequest(string entity, string orders, string columns, string pageInfo, string criteria)
      {
         // Slots: {0} escaped entity name, {1} orders inside Orders, {2} column set and {4}
         // criteria right after the query tag, {3} page info after Orders. Criteria XML goes in
         // unescaped, and null becomes an empty string.
         string request = string.Format(RequestTemplate, System.Security.SecurityElement.Escape(entity), orders, columns, pageInfo, criteria == null ? "" : criteria);
         return request;
      }

      /// <summary>
      /// Builds the ColumnSet. A select for which Any.Rx holds, or "*", gives AllColumns true and
      /// an empty list. Otherwise each comma-separated name is escaped and listed: "name,revenue"
      /// yields two arr:string elements and AllColumns false. Names are not trimmed, so "a, b"
      /// keeps the space before b.
      /// </summary>
      protected internal string k(Amj item)
      {
         string select = item.Vf(AFi.qT);
         string columns = "";
         if (! (Any.Rx(select) || select.Equals("*")))
         {
            string[] names = select.Split(',');
            for (int i = 0; i < names.Length; i++)
            {
               columns += string.Format(ColumnTemplate, System.Security.SecurityElement.Escape(names[i]));
            }
         }
         string columnSet = string.Format(ColumnSetTemplate, Any.Rx(columns) ? "true" : "false", columns);
         return columnSet;
      }

      private string FormatPageInfo(string pageSize, string page, string cookie)
      {
         // Size and page are escaped; the cookie is placed as given.
         string pageInfo = string.Format(PageInfoTemplate, System.Security.SecurityElement.Escape(pageSize), System.Security.SecurityElement.Escape(page), cookie);
         return pageInfo;
      }

      /// <summary>
      /// Calls j, which hands the path, prefix and text (cgn, cgp, cgo) to ProcessEndElement before
      /// base.A runs.
      /// </summary>
      public override void A(string uri, string localName, string qualifiedName, bool flag)
      {
         try
         {
            j(cgn.ToString(), cgp, cgo.ToString());
            base.A(uri, localName, qualifiedName, flag);
         }
         catch (System.Exception ex)
         {
            // The exception is not rethrown, so parsing goes on with later elements. The message
            // is written to cgm only while Any.Rx(cgm) holds.
            if (Any.Rx(cgm))
            {
               string[] args = new string[] { Any.Qa(ex) };
               cgm = Any.ky("The XML could not be parsed: {0}", args);
            }
         }
      }

      /// <summary>
      /// base.h runs first, then ProcessStartElement reads the path, so the type-attribute lookups
      /// through E happen after base.h.
      /// </summary>
      public override void h(string uri, string localName, string qualifiedName, bool flag)
      {
         try
         {
            base.h(uri, localName, qualifiedName, flag);
            s(cgn.ToString(), cgp);
         }
         catch (System.Exception ex)
         {
            if (Any.Rx(cgm))
            {
               string[] args = new string[] { Any.Qa(ex) };
               cgm = Any.ky("The XML could not be parsed: {0}", args);
            }
         }
      }

      protected internal void j(string name, string prefix, string text)
      {
         // Forwards unchanged to ProcessEndElement.
         ProcessEndElement(name, prefix, text);
      }

      protected internal void s(string name, string prefix)
      {
         ProcessStartElement(name, prefix);
      }

      /// <summary>
      /// Handles the end of one element in two blocks, both run for every element. The first stores
      /// the attribute's value according to attributeType, which was set when the value element
      /// started. The second tracks keys and clears state by position, so a value is read before
      /// its attribute's state is cleared.
      /// </summary>
      private void ProcessEndElement(string name, string prefix, string text)
      {
         string path = name.ToLower();
         string mapKey;
         // Types stored directly from the value element's text, including no type at all. For
         // example, a "string" attribute keyed "name" whose value text is "abc" gives Mu("name",
         // "abc").
         bool simpleType = attributeType.Equals("") || attributeType.Equals("bigint") || attributeType.Equals("boolean") || attributeType.Equals("calendarrules") || attributeType.Equals("datetime") || attributeType.Equals("decimal") || attributeType.Equals("double") || attributeType.Equals("int") || attributeType.Equals("managedproperty") || attributeType.Equals("memo") || attributeType.Equals("partylist") || attributeType.Equals("string") || attributeType.Equals("guid") || attributeType.Equals("virtual");
         if (simpleType)
         {
            if (path.Equals(AttributeValuePath))
            {
               callItem.Mu(attributeName, text);
            }
         }
         else if (attributeType.Equals("money"))
         {
            // Money wraps its number one level deeper, under value/value.
            if (path.Equals(AttributeValueValuePath))
            {
               callItem.Mu(attributeName, text);
            }
         }
         else if (attributeType.Equals("optionsetvalue"))
         {
            if (path.Equals(AttributeValueValuePath))
            {
               // With formatted values on, the raw number is not written. Instead the attribute is
               // registered so that its formatted label, read later in the same entity, is written
               // under its own name.
               if (useFormattedValues)
               {
                  formattedMap.G(attributeName, attributeName);
               }
               else
               {
                  callItem.Mu(attributeName, text);
               }
            }
         }
         else if (attributeType.Equals("entityreference"))
         {
            // A reference becomes three columns: the attribute name with the AFi.YO, AFi.Yi and
            // AFi.YP suffixes, for id, logical name and name.
            if (path.Equals(AttributeIdPath))
            {
               callItem.Mu(attributeName + AFi.YO, text);
            }
            else if (path.Equals(AttributeLogicalNamePath))
            {
               callItem.Mu(attributeName + AFi.Yi, text);
            }
            else if (path.Equals(AttributeNamePath))
            {
               callItem.Mu(attributeName + AFi.YP, text);
            }
         }
         else if (attributeType.Equals("entitycollection"))
         {
            if (path.Equals(CollectionKeyPath))
            {
               // The key is stored first, so collectionKey is current when the id, logical name
               // and name of the same inner attribute end.
               collectionKey = text.ToLower();
            }
            if (collectionKey.Equals(AFi.YT) && path.Equals(CollectionIdPath))
            {
               collectionIds = collectionIds + text + AFi.Y;
            }
            else if (collectionKey.Equals(AFi.YT) && path.Equals(CollectionLogicalNamePath))
            {
               collectionLogicalNames = collectionLogicalNames + text + AFi.Y;
            }
            else if (collectionKey.Equals(AFi.YT) && path.Equals(CollectionNamePath))
            {
               collectionNames = collectionNames + text + AFi.Y;
            }
         }
         else if (attributeType.Equals("aliasedvalue"))
         {
            // aliasedEntity and aliasedAttribute must already have ended for this name to be
            // right. They are not cleared between attributes, so an earlier pair stays until it is
            // replaced.
            string aliasName = aliasedEntity + "_" + aliasedAttribute;
            mapKey = Any.F(attributeName, ".", "-");
            if (path.Equals(AliasedValuePath) || path.Equals(AliasedValueValuePath))
            {
               // Text for which Any.Rx is false is written under both the alias name and mapKey,
               // the key derived from the attribute name by Any.F.
               if (! Any.Rx(text))
               {
                  callItem.Mu(aliasName, text);
                  callItem.Mu(mapKey, text);
               }
               // For an aliased option set, mapKey is linked to the alias column, so the formatted
               // label read later is written to that column.
               if (aliasedType.Equals("optionsetvalue") && useFormattedValues)
               {
                  formattedMap.G(mapKey, aliasName);
               }
            }
            else if (path.Equals(AliasedEntityPath))
            {
               aliasedEntity = text;
            }
            else if (path.Equals(AliasedAttributePath))
            {
               aliasedAttribute = text;
            }
            else if (aliasedType.Equals("entityreference"))
            {
               if (path.Equals(AliasedIdPath))
               {
                  callItem.Mu(aliasName + AFi.YO, text);
               }
               else if (path.Equals(AliasedLogicalNamePath))
               {
                  callItem.Mu(aliasName + AFi.Yi, text);
               }
               else if (path.Equals(AliasedNamePath))
               {
                  callItem.Mu(aliasName + AFi.YP, text);
               }
            }
         }

         // Position tracking, independent of type. A key sets the current attribute name, and the
         // end of an inner collection attribute clears its key. The end of an outer attribute
         // flushes the collected lists and clears the per-attribute state.
         if (path.Equals(AttributeKeyPath))
         {
            attributeName = text;
         }
         else if (path.Equals(CollectionAttributePath))
         {
            collectionKey = "";
         }
         else if (path.Equals(AttributePath))
         {
            if (attributeType.Equals("entitycollection"))
            {
               // Each list is written even when empty, and a non-empty list keeps its trailing
               // AFi.Y separator.
               callItem.Mu(attributeName + AFi.Yb, collectionIds);
               callItem.Mu(attributeName + AFi.YW, collectionLogicalNames);
               callItem.Mu(attributeName + AFi.YM, collectionNames);
            }
            attributeName = "";
            attributeType = "";
            collectionIds = "";
            collectionLogicalNames = "";
            collectionNames = "";
         }
         else if (path.Equals(EntityPath))
         {
            // From now on an entity start calls callItem.Nb. The map is cleared so labels do not
            // reach the next entity.
            firstEntity = false;
            formattedMap.Clear();
         }
         else if (path.Equals(MoreRecordsPath))
         {
            moreRecords = text.ToLower();
         }
         else if (path.Equals(PagingCookiePath))
         {
            // Kept lowercased after Any.Ru, and echoed into rows@next.
            pagingCookie = Any.Ru(text.ToLower());
         }
         else if (path.Equals(AFi.YN) && ! hasEntities)
         {
            // Reached when the AFi.YN element ends before any entities element has started. The
            // message is set only while Any.Rx(cgm) holds.
            if (Any.Rx(cgm))
            {
               cgm = "The result could not be obtained from the response XML.";
            }
         }
         else if (useFormattedValues && path.Equals(FormattedKeyPath))
         {
            attributeName = text;
         }
         else if (useFormattedValues && path.Equals(FormattedValuePath))
         {
            // Uses the same Any.F derivation as aliased entries, with attributeName being the key
            // just read from the formatted pair, so it can match a mapKey registered earlier.
            mapKey = Any.F(attributeName, ".", "-");
            if (formattedMap.I() > 0 && formattedMap.ContainsKey(mapKey))
            {
               string column = formattedMap.t(mapKey).ToString();
               if (! Any.Rx(column))
               {
                  // The label goes under the column chosen when the value was read, e.g. the alias
                  // name for an aliased option set.
                  callItem.Mu(column, text);
               }
            }
         }
      }

      /// <summary>
      /// Handles element starts: it records that entities exist, captures value types from the type
      /// attribute, and calls callItem.Nb for the entity whose values were written before.
      /// </summary>
      private void ProcessStartElement(string name, string prefix)
      {
         string path = name.ToLower();
         int count;
         if (path.Equals(EntitiesPath))
         {
            hasEntities = true;
         }
         else if (path.Equals(AttributeValuePath))
         {
            // Scans E's entries for one whose E.d name lowercases to "type", and keeps that
            // entry's lowercased E.Y value after AeT.Q.
            count = E.c();
            for (int i = 0; i < count; i++)
            {
               if (E.d(i).ToLower().Equals("type"))
               {
                  attributeType = E.Y(i).ToLower();
                  attributeType = AeT.Q(attributeType);
               }
            }
         }
         else if (path.Equals(AliasedValuePath))
         {
            count = E.c();
            for (int i = 0; i < count; i++)
            {
               if (E.d(i).ToLower().Equals("type"))
               {
                  aliasedType = E.Y(i).ToLower();
                  aliasedType = AeT.Q(aliasedType);
               }
            }
         }
         else if (! firstEntity && (path.Equals(EntityPath) || path.Equals(TotalRecordCountPath)))
         {
            // Rows are counted only while under the limit. With top 3 and rowCount starting at 1,
            // the next row takes rowCount to 2 and, if more records exist, sets rows@next. The row
            // after that reaches 3 with no rows@next, and any further rows are not counted.
            if (maxRows == -1 || maxRows > rowCount)
            {
               rowCount++;
               if (moreRecords.Equals("true") && (maxRows == -1 || maxRows > rowCount))
               {
                  // Continuation value: count, next page number and cookie separated by CRLF, e.g.
                  // "2\r\n3\r\nxyz" for rowCount 2 on page 2 with cookie xyz.
                  callItem.Mu("rows@next", string.Concat(rowCount, "\r\n", pageNumber + 1, "\r\n", pagingCookie));
               }
               // Runs at the start of the next entity or of totalrecordcount, after the previous
               // entity's values were written as its elements ended.
               callItem.Nb();
            }
         }
      }
   }
}
