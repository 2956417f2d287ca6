/*
 * Runs a SOAP RetrieveMultiple call and turns the response into rows on the request. vd reads the
 * paging, top and formatting settings, then takes one of two paths. It either builds a
 * QueryExpression envelope from the request's entity name, columns, orders, criteria and page
 * settings, or injects paging attributes into a given fetch query. Both paths post through the
 * same two transport branches. The parser then calls P and B, which pass each value and element
 * event to ReadValue and ReadElement. Those two share the fields below: they collect column values
 * into the request and emit one row per entity through nW.
 */
using System;
using System.Security;

using System.Xml.XPath;
using System.Xml.Xsl;

using evdefen.util;

namespace pelnoFen {
  class scU : sna, iU {
    /// <summary>
    /// Set when the entities element is seen. If the sni.en event arrives while this is still
    /// false, ReadValue reports that no result could be read.
    /// </summary>
    private bool inEntities = false;
    /// <summary>
    /// Stays true until the first entity value event, so the first entity element event does not
    /// emit a row with nothing collected. vd sets it back to true for each call.
    /// </summary>
    private bool awaitingEntity = true;
    /// <summary>
    /// Holds the lower-cased morerecords text read so far. Only the exact text true lets rows@next
    /// be written.
    /// </summary>
    private string moreRecords = "false";
    /// <summary>
    /// Starts as the cookie from the request and is replaced by the cookie in the response, so
    /// rows@next carries the latest one read.
    /// </summary>
    private string pagingCookie = "";
    /// <summary>
    /// Key of the attribute pair now being read. It is reused as the key of the formatted-value
    /// pair while formattedvalues are read.
    /// </summary>
    private string attributeName = "";
    /// <summary>
    /// Normalized type of the current value element. It picks the branch of ReadValue that stores
    /// values and is cleared at the end of each attribute pair.
    /// </summary>
    private string attributeType = "";
    /// <summary>
    /// Normalized type of the inner value of an aliased value, used to handle aliased option sets
    /// and entity references.
    /// </summary>
    private string aliasedType = "";
    /// <summary>
    /// Rows emitted so far. It is seeded from the request, so the count and the top limit carry
    /// over from earlier pages.
    /// </summary>
    private int rowCount = 0;
    /// <summary>
    /// Top limit, or -1 as set by vd for no limit.
    /// </summary>
    private int maxRows = 0;
    private int pageNumber = 1;
    private string entityName = "";
    /// <summary>
    /// Separator-joined lists built from the nested entities of an entity collection. They are
    /// written out and cleared when the attribute pair ends.
    /// </summary>
    private string collectionIds = "";
    private string collectionNames = "";
    private string collectionLogicalNames = "";
    /// <summary>
    /// Lower-cased key of the current nested pair. Only pairs whose key equals sni.eY add to the
    /// three lists.
    /// </summary>
    private string collectionKey = "";
    /// <summary>
    /// Entity and attribute names of an aliased value, joined as entity_attribute to form its
    /// output column name.
    /// </summary>
    private string aliasedEntity = "";
    private string aliasedAttribute = "";
    /// <summary>
    /// Maps a formatted-value key to the output column that should get the formatted text. It is
    /// filled while option-set values are read and cleared at each entity.
    /// </summary>
    private srv formattedKeys = new srv();
    private bool useFormattedValues = false;
    /// <summary>
    /// Request given to vd. Every value and row produced by the parse callbacks is written into it.
    /// </summary>
    private sUx request;

  //
  // Response -> Table Info
  private static string ResultPath = "/envelope/body/retrievemultipleresponse/retrievemultipleresult";
	/// <summary>
	/// All paths are lower case, because ReadValue and ReadElement lower-case the action text
	/// before comparing it.
	/// </summary>
	private static string TotalRecordCountPath = ResultPath + "/totalrecordcount";
  private static string MoreRecordsPath = ResultPath + "/morerecords";
  private static string PagingCookiePath = ResultPath + "/pagingcookie";

  //
  // Response -> Row Info
  private static string EntitiesPath = ResultPath + "/entities";
  private static string EntityPath = EntitiesPath + "/entity";
  /// <summary>
  /// Each column of an entity is a key/value pair. The key names the column and the type attribute
  /// of the value decides how its children are read.
  /// </summary>
  private static string AttributePath = EntityPath + "/attributes/keyvaluepairofstringanytype";
  //
  // Response -> Column Info
  private static string AttributeKeyPath = AttributePath + "/key";
  /// <summary>
  /// For scalar types the text of this element is the column value itself.
  /// </summary>
  private static string AttributeValuePath = AttributePath + "/value";
  // datatype = string / datetime/ int / decimal / double / memo / bigint / boolean / managedproperty / virtual

  // datatype = money / optionsetvalue / entityreference
  private static string ValueValuePath = AttributePath + "/value/value";
  /// <summary>
  /// Entity references expose id, logical name and name children, which become three columns with
  /// the suffixes sni.eF, sni.ep and sni.eA.
  /// </summary>
  private static string ValueIdPath = AttributePath + "/value/id";
  private static string ValueLogicalNamePath = AttributePath + "/value/logicalname";
  private static string ValueNamePath = AttributePath + "/value/name";

  // datatype = entityCollection
  private static string CollectionAttributePath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype";
  /// <summary>
  /// Paths inside an entity collection value. Each nested entity has its own key/value pairs, and
  /// their key decides whether the id, logical name and name are collected.
  /// </summary>
  private static string CollectionKeyPath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/key";
  private static string CollectionIdPath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/id";
  private static string CollectionLogicalNamePath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/logicalname";
  private static string CollectionNamePath = AttributePath + "/value/entities/entity/attributes/keyvaluepairofstringanytype/value/name";

  // datatype = aliasedValue
  // Aggregate Function Result AliacedValue Type
  private static string AliasedEntityPath = AttributePath + "/value/entitylogicalname";
  /// <summary>
  /// AliasedValuePath is the same string as ValueValuePath, so the branch taken for that path
  /// depends on attributeType, not on the path.
  /// </summary>
  private static string AliasedAttributePath = AttributePath + "/value/attributelogicalname";
  private static string AliasedValuePath = AttributePath + "/value/value";
  private static string AliasedValueValuePath = AliasedValuePath + "/value";
  private static string AliasedIdPath = AliasedValuePath + "/id";
  private static string AliasedLogicalNamePath = AliasedValuePath + "/logicalname";
  private static string AliasedNamePath = AliasedValuePath + "/name";

	//
	// Formatted Value
	private static string FormattedValuesPath = EntityPath + "/formattedvalues";
	/// <summary>
	/// A formatted key is matched against formattedKeys to find the column that should get the
	/// formatted text.
	/// </summary>
	private static string FormattedKeyPath = FormattedValuesPath + "/keyvaluepairofstringstring/key";
	private static string FormattedValuePath = FormattedValuesPath + "/keyvaluepairofstringstring/value";

  public scU() {}

  /// <summary>
  /// Builds the text that lists this operation's inputs and output, one As call per line, with
  /// snd.cmw placed right after the info tag.
  /// </summary>
  public string rg() {
    sri rh = new sri();
      rh.As("<rsb:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
      rh.As(snd.cmw);
      rh.As("<input name='entityset'        desc='The entity set to search.' required='true' />");
      rh.As("<input name='select'           desc='Specifies a sub set of properties to return.' default='*' />");
      rh.As("<input name='orderby'          desc='Determines what values are used to order a collection of records.' />");
      rh.As("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
      rh.As("<input name='pagecount'        desc='The page number of results currently being read.' />");
      rh.As("<input name='resultsreturned'  desc='Number of results already returned.' />");
      rh.As("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");
      rh.As("<input name='query'            desc='Query XML that specifies the object to query, the fields to return, and any conditions.' />");
      rh.As("<input name='top'              desc='Determines the maximum number of records to return.' />");
      rh.As("<input name='cache:*'          desc='The metedata of each columns.' />");
      rh.As("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      rh.As("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      rh.As("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      rh.As("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
      rh.As("");
      rh.As("<output name='*'             desc='Output varies depending on the type of entity.' />");
      rh.As("</rsb:info>");

      String result = rh.ToString();
      return result;
  }
	
	public void vd(sUx req) {
    request = req;
    //
		// Get the datasource information for the this table.  This info will be referenced
		// on function called via this class.  Set the API request header object here.
		// This will be use via all the function call.
		//
		R(req);

    // reset...
    rowCount = 0;
    
    // Get all the request headers here...
    if (!sKn.cV(request.fv(sni.TM))) {
      // Seeded from the TM value. For example, with 50 there and a top of 60, rowCount runs from
      // 50 to 60 and only 10 more rows are emitted.
      rowCount = sKn.co(request.fv(sni.TM));
    }
    if (!sKn.cV(request.fv(sni.TD))) {
      // This cookie goes into the page request. It is overwritten once the response's pagingcookie
      // value is read.
      pagingCookie = request.fv(sni.TD);
    }
    if (!sKn.cV(request.fv(sni.TJ))) {
      // pageNumber is used both in the request and, plus one, in rows@next.
      pageNumber = sKn.co(request.fv(sni.TJ));
    }
    
    String topval = request.fv(sni.Ti);
    if (!sKn.cV(topval)) {
      maxRows = sKn.co(topval);
    }
    else {
      // -1 is the marker ReadElement treats as no top limit.
      maxRows = -1;
    }
    string PageSize = req.fv(sni.Ts);
    if (sKn.cV(PageSize)) {
      // Falls back to the default page size snd.f, as text for the templates.
      PageSize = snd.f + "";
    }
    // Formatted values are used only when the T value turns out true; the default is false.
    useFormattedValues = sKn.dt(req.fv(sni.T), false);
    string Query = req.fv(sni.M);
    // Reset so the first entity element of this response does not flush a row.
    awaitingEntity = true;

    // With no query text, a QueryExpression is built. Otherwise the given fetch XML is sent with
    // paging added.
    if (sKn.cV(Query)) {
      //
      // Query the entity set with the selected columns, order and paging info.
      //
      entityName = snd.H(req.fv(sni.h));
      PagingData(req, entityName, PageSize, pageNumber + "", pagingCookie);
    }
    else {
      //
      // Run the given fetch query.
      //
      QueryData(req, PageSize, pageNumber + "", pagingCookie);
    }
    
    I("SearchException");
	}

  /// <summary>
  /// Sends the caller's fetch query for one page. It throws CoreException when sKn.cV flags the
  /// query text.
  /// </summary>
  private void QueryData(sUx req, string PageSize, string PageNumber, string PagingCookie) {

    string query = req.fv(sni.M);

    if (sKn.cV(query)) {
      throw swc.S("CoreException", "The fetchXML is null or empty.");
    }
    String fetchXML = query;
    String envelope="";

    String fetch_start_tag = "<fetch ";
    // For example, page 2, count 50 and cookie c turn <fetch mapping="logical"> into <fetch
    // paging-cookie="c" page="2" count="50" mapping="logical">.
    String fetch_inner_start_tag = "<fetch paging-cookie=\""+ PagingCookie + "\" page=\""+ PageNumber + "\" count=\""+ PageSize + "\" ";
    
    // Every occurrence of the exact text "<fetch " is replaced. A <fetch> written with no
    // attributes, or in other letter case, gets no paging attributes.
    fetchXML = fetchXML.Replace(fetch_start_tag, fetch_inner_start_tag);
    // CRLF pairs are removed before sKn.cN and O run on the text.
    fetchXML = fetchXML.Replace("\r\n", "");
    fetchXML = sKn.cN(fetchXML);
    // Create Post Envending XML for Query
    envelope = O(fetchXML);

    //
    // Post the XML to the location, read the result and dump it into XML
    //
    string action = sna.N(cng);

    // Two transport branches chosen by O. One passes the header from sna.I separately to sna.j;
    // the other puts the header from w in front of the envelope and posts through snd.R. Either
    // result goes to M.
    if (((snd)this).O == true) {
			((snd)this).M(sna.j(W, action, sna.I("RetrieveMultiple", false), envelope));
    }
    else {
			((snd)this).M(snd.R(W, (snc) null, action, (w(req.fv(sni.n), "RetrieveMultiple", action, false) + envelope)));
    }
    
  }
  
  /// <summary>
  /// Builds a QueryExpression envelope from the entity name, orders made by snd.I with
  /// OrderTemplate, the column set, the page info and the Tu criteria text. It then posts it the
  /// same way as QueryData.
  /// </summary>
  protected internal void PagingData(sUx req, String EntityName, String PageSize, String PageNumber, String PagingCookie) {

    // Create Post Envending XML for Query
    string envelope = BuildEnvelope(EntityName, snd.I(req, OrderTemplate), BuildColumnSet(req), 
          BuildPageInfo(PageSize, PageNumber, PagingCookie), req.fv(sni.Tu));

    //
    // Post the XML to the location, read the result and dump it into XML
    //
    String action = sna.N(cng);

    if (((snd)this).O == true) {
			((snd)this).M(sna.j(W, action, sna.I("RetrieveMultiple", false), envelope));
    }
    else {
			((snd)this).M(snd.R(W, (snc) null, action, (w(req.fv(sni.n), "RetrieveMultiple", action, false) + envelope)));
    }
    
  }

  /// <summary>
  /// Fills the envelope: {0} escaped entity name, {1} orders, {2} column set, {3} page info, {4}
  /// criteria, or empty when null. Only the entity name is escaped here; the other parts go in as
  /// given.
  /// </summary>
  private string BuildEnvelope(String EntityName, String Orders, String ColumnSet, String PageInfo, String Criteria) {
    string str;
    str = String.Format(RetrieveMultipleEnvelope, SecurityElement.Escape(EntityName), Orders, ColumnSet, PageInfo, (Criteria == null ? "" : Criteria));
    return str;
  }
  protected internal string BuildColumnSet(sUx req) {
    string Column = req.fv(sni.TY);
    String columns="";
    String result;
    
    // "*" is taken as every column, the same as giving no columns.
    if (!sKn.cV(Column) && !Column.Equals("*")) {
      String[] array_Column = Column.Split(',');
      for (int i=0; i < array_Column.Length; i++) {
        // Items are not trimmed, so "name, city" yields a column named " city" (with a leading
        // space).
        columns = columns + String.Format(ColumnTemplate, SecurityElement.Escape(array_Column[i]));
      }
    }
    // AllColumns is true exactly when no Column entries were produced. For example, "name,city"
    // gives two entries and false, while "*" gives none and true.
    result = String.Format(ColumnSetTemplate, (sKn.cV(columns) ? "true" : "false"), columns);
    return result;
  }
  
  /// <summary>
  /// Always asks for the total record count. ReadElement uses the totalrecordcount element to emit
  /// the last pending row.
  /// </summary>
  private string BuildPageInfo(string pagesize, string pagenumber, string cookie) {
    string str;
    str = String.Format(PageInfoTemplate, pagesize, pagenumber, cookie);
    return str;
  }
  
	/// <summary>
	/// ReadValue runs before the base handler, so if it throws, base.P is skipped. The exception
	/// becomes a parse message in Y only if Y has no message yet, so the first message is kept.
	/// </summary>
	public override void P(String etc, String proxyloc, String firewallloc, Boolean proxyauto) {
		try {
		 	ProcessValue(cne.ToString(), base.e, cnf.ToString());
      base.P(etc, proxyloc, firewallloc, proxyauto);
		}
		catch (System.Exception ex) {
		  if (sKn.cV(base.Y)) {
		    base.Y = sKn.dA("The XML could not be parsed: {0}", sKn.Pt(ex));
		  }
	  }
	}
	
  /// <summary>
  /// Here the base handler runs first and ReadElement second. Failures are recorded in Y the same
  /// way as in P.
  /// </summary>
  public override void B(String etc, String proxyloc, String firewallloc, Boolean proxyauto) {
		try {
		  base.B(etc, proxyloc, firewallloc, proxyauto);
      ProcessElement(cne.ToString(), base.e);
		}
		catch (System.Exception ex) {
		  if (sKn.cV(base.Y)) {
		    base.Y = sKn.dA("The XML could not be parsed: {0}", sKn.Pt(ex));
		  }
	  }
	}

  protected internal void ProcessValue(String action, String modifiedAction, String xml) {
    this.ReadValue(action, modifiedAction, xml);
 	}
 	
  protected internal void ProcessElement(String action, String modifiedAction) {
    ReadElement(action, modifiedAction);
  }
  
  /// <summary>
  /// Works in two stages. First, attributeType decides whether the text belongs to the column being
  /// read. Then the path alone updates the parser state. The first stage must come first, because
  /// the second clears attributeType and attributeName when an attribute pair ends.
  /// </summary>
  private void ReadValue(String action, String modifiedAction, String xml) {
    
    String temp = action.ToLower();

		// An empty type is included, so the value of an element with no type attribute is still
		// stored under attributeName.
		if (attributeType.Equals("") ||
  	attributeType.Equals("bigint") ||
  	attributeType.Equals("boolean") ||
  	attributeType.Equals("calendarrules") ||
  	attributeType.Equals("datetime") ||

  	attributeType.Equals("decimal") ||
  	attributeType.Equals("double") ||
  	attributeType.Equals("int") ||
  	attributeType.Equals("managedproperty") ||
  	attributeType.Equals("memo") ||
  	attributeType.Equals("partylist") ||
  	attributeType.Equals("string") ||
  	attributeType.Equals("guid") ||
  	attributeType.Equals("virtual")) {
      if (temp.Equals(AttributeValuePath)) {
        request.Yi(attributeName, modifiedAction);
      }

    }
  	else if (attributeType.Equals("money")) {
      // Money values sit one level deeper, so only the text at value/value is stored.
      if (temp.Equals(ValueValuePath)) {
        request.Yi(attributeName, modifiedAction);
      }
    }
    else if (attributeType.Equals("optionsetvalue")) {
      if (temp.Equals(ValueValuePath)) {
        // With formatted values on, the number is not written. The column is recorded instead, so
        // the label from formattedvalues is written under the same name.
        if (useFormattedValues) {
          // use formattedvalue
          formattedKeys.E(attributeName, attributeName);
        }
        else {
          request.Yi(attributeName, modifiedAction);
        }
      }
    }
    else if (attributeType.Equals("entityreference")) {
      if (temp.Equals(ValueIdPath)) {
        request.Yi(attributeName + sni.eF, modifiedAction);
      }
      else if (temp.Equals(ValueLogicalNamePath)) {
        request.Yi(attributeName + sni.ep, modifiedAction);
      }
      else if (temp.Equals(ValueNamePath)) {
        request.Yi(attributeName + sni.eA, modifiedAction);
      }
    }
    else if (attributeType.Equals("entitycollection")) {
      if (temp.Equals(CollectionKeyPath)) {
        // The key must be read before its sibling value, because collectionKey gates the id,
        // logical name and name branches below.
        collectionKey = modifiedAction.ToLower();
      }
      if (collectionKey.Equals(sni.eY) && temp.Equals (CollectionIdPath)) {
        // Each match is followed by the separator sni.e, so two ids give id1, separator, id2,
        // separator.
        collectionIds = collectionIds + modifiedAction + sni.e;
      }
      else if (collectionKey.Equals(sni.eY) && temp.Equals (CollectionLogicalNamePath)) {
        collectionLogicalNames = collectionLogicalNames + modifiedAction + sni.e;
      }
      else if (collectionKey.Equals(sni.eY) && temp.Equals (CollectionNamePath)) {
        collectionNames = collectionNames + modifiedAction + sni.e;
      }
    }
    else if (attributeType.Equals("aliasedvalue")) {
      // tmp_str uses whatever aliasedEntity and aliasedAttribute hold at this moment, so their
      // elements must be read before the value for the name to be right.
      String tmp_str = aliasedEntity + "_" + aliasedAttribute;
      String tmp_key = sKn.O(attributeName, ".", "-");
      
      // The value is written under both the entity_attribute name and the key-based name, and only
      // when sKn.cV is false for it.
      if (temp.Equals(AliasedValuePath) || temp.Equals(AliasedValueValuePath)) {
        if (!sKn.cV(modifiedAction)) {
          request.Yi(tmp_str, modifiedAction);
          request.Yi(tmp_key, modifiedAction);
        }

        // For an aliased option set, the formatted label is later written under the
        // entity_attribute name.
        if (aliasedType.Equals("optionsetvalue") && useFormattedValues) {
          formattedKeys.E(tmp_key, tmp_str);
        }
      }
      else if (temp.Equals(AliasedEntityPath)) {
        aliasedEntity = modifiedAction;
      }
      else if (temp.Equals(AliasedAttributePath)) {
        aliasedAttribute = modifiedAction;
      }
      else if (aliasedType.Equals("entityreference")) {
        if (temp.Equals(AliasedIdPath)) {
          request.Yi(tmp_str + sni.eF, modifiedAction);
        }
        else if (temp.Equals(AliasedLogicalNamePath)) {
          request.Yi(tmp_str + sni.ep, modifiedAction);
        }
        else if (temp.Equals(AliasedNamePath)) {
          request.Yi(tmp_str + sni.eA, modifiedAction);
        }
      }
      
    }

    // Path stage: each match updates state and returns, so at most one of these steps runs per
    // event.
    if (temp.Equals(AttributeKeyPath)) {
      attributeName = modifiedAction; 
      return;
    }
    else if (temp.Equals(CollectionAttributePath)) {
      // Each nested pair starts with no key, so a key from the previous pair cannot gate this
      // pair's values.
      collectionKey = "";
      return;
    }
    else if (temp.Equals(AttributePath)) {
      // At the end of the pair, the collected lists become three columns with the suffixes sni.eq,
      // sni.es and sni.eD.
      if (attributeType.Equals("entitycollection")) { 
        //
        // On the last node
        //
        request.Yi(attributeName + sni.eq, collectionIds);
        request.Yi(attributeName + sni.es, collectionLogicalNames);
        request.Yi(attributeName + sni.eD, collectionNames);
      }
      // Clears the per-attribute state so the next pair starts clean. A value whose type matches
      // no branch above leaves nothing written.
      attributeName = "";
      attributeType = "";
      collectionIds = "";
      collectionLogicalNames = "";
      collectionNames = "";
      return;
    }
    else if (temp.Equals(EntityPath)) {
			awaitingEntity = false;
      // Cleared so option-set keys of one entity are not matched with formatted values of the
      // next.
      formattedKeys.Clear();
      return;  // gonna end
    }
    else if (temp.Equals(MoreRecordsPath)) {
			moreRecords = modifiedAction.ToLower();
      return;  // gonna end
    }
    else if (temp.Equals(PagingCookiePath)) {
			// The cookie is lower-cased and passed through sKn.cN before it is reused in
			// rows@next.
			pagingCookie = sKn.cN(modifiedAction.ToLower());
      return;  // gonna end
    }
    else if (temp.Equals(sni.en) && !inEntities) {
      if (sKn.cV(base.Y)) {
      base.Y = "The result could not be obtained from the response XML.";
      }
      return;
    }
    else if (useFormattedValues==true && temp.Equals(FormattedKeyPath)) {
      // attributeName can be reused here because each attribute pair clears it when it ends.
      attributeName = modifiedAction;
      return;
    }
    else if (useFormattedValues==true && temp.Equals(FormattedValuePath)) {
      String tmp_key = sKn.O(attributeName, ".", "-");
      // Only keys recorded from option-set values get their formatted text written, under the
      // column stored for that key.
      if (formattedKeys.R()>0 && formattedKeys.ContainsKey(tmp_key)) {
        String tmp_val = formattedKeys.S(tmp_key).ToString();

        if (!sKn.cV(tmp_val)) {
          request.Yi(tmp_val, modifiedAction);
        }
      }
    }
  }
  
  private void ReadElement(String action, String modifiedAction) {

  	// Lower-cased to match the lower-case path constants.
  	String temp = action.ToLower();
    //
    // Get the total rows of a query string.
    //
    if (temp.Equals(EntitiesPath)) {
      inEntities = true;  // gonna start
    }
    else if (temp.Equals(AttributeValuePath)) {
      // Looks among the cnd.y() entries for the one named type and keeps its value, normalized by
      // sna.j, as attributeType.
      int xmlen = cnd.y();
      if (xmlen > 0) {
        for (int i = 0; i < xmlen; i++) {
          if (cnd.D(i).ToLower().Equals("type")) {
            attributeType = cnd.X(i).ToLower();
            attributeType = sna.j(attributeType);  // prep datatype
          }
        }
      }
    } 
    else if (temp.Equals(AliasedValuePath)) {
      int xmlen = cnd.y();
      if (xmlen > 0) {
        for (int i = 0; i < xmlen; i++) {
          if (cnd.D(i).ToLower().Equals("type")) {
            aliasedType = cnd.X(i).ToLower();
            aliasedType = sna.j(aliasedType);  // prep datatype
          }
        }
      }
    }
    else if (awaitingEntity==false && (temp.Equals (EntityPath) ||
                            temp.Equals (TotalRecordCountPath))) {
      // A row is flushed only after an entity value event has cleared awaitingEntity. So the next
      // entity element, or the totalrecordcount element, emits the values collected so far.
      // Example: with maxRows 3, rows 1 to 3 are emitted and a fourth is skipped because 3 > 3 is
      // false.
      if (maxRows==-1 || (maxRows > rowCount)) {
        rowCount++;

        // rows@next is written only while more records remain and the top limit is not yet
        // reached. With maxRows 3 and rowCount 3, it is skipped.
        if (moreRecords.Equals("true") && !((maxRows <= rowCount) && (maxRows!=-1))) {
          // Three CRLF-separated parts. For example, rowCount 50, page 1 and cookie c give "50",
          // "2" and "c".
          request.Yi("rows@next", rowCount + "\r\n" + (pageNumber+1) + "\r\n" + pagingCookie);
        }
        // nW emits the row built from the values collected so far.
        request.nW();
      }
    }
  }  // end of function
  
  //
  // defines
  //
  private static string RetrieveMultipleEnvelope = @"
  <soap:Body>
    <RetrieveMultiple xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"">
      <query i:type=""b:QueryExpression""
      xmlns:b=""http://schemas.microsoft.com/xrm/2011/Contracts""
      xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">{2}{4}
        <b:EntityName>{0}</b:EntityName>
        <b:Orders>{1}
        </b:Orders>{3}
      </query>
    </RetrieveMultiple>
  </soap:Body>
</soap:Envelope>"; 

  /// <summary>
  /// {0} page size, {1} page number, {2} paging cookie, inserted without escaping.
  /// </summary>
  private static string PageInfoTemplate = @"
         <b:PageInfo>
           <b:Count>{0}</b:Count>
           <b:PageNumber>{1}</b:PageNumber>
           <b:PagingCookie>{2}</b:PagingCookie>
           <b:ReturnTotalRecordCount>true</b:ReturnTotalRecordCount>
         </b:PageInfo>";

  /// <summary>
  /// Passed to snd.I in PagingData; {0} is the attribute name and {1} the order type.
  /// </summary>
  private static string OrderTemplate = @"
           <b:OrderExpression>
              <b:AttributeName>{0}</b:AttributeName>
              <b:OrderType>{1}</b:OrderType>
           </b:OrderExpression>";

  /// <summary>
  /// {0} is the AllColumns flag and {1} the joined column entries from BuildColumnSet.
  /// </summary>
  private static string ColumnSetTemplate = @"
        <b:ColumnSet>
          <b:AllColumns>{0}</b:AllColumns>
          <b:Columns>{1}
          </b:Columns>
        </b:ColumnSet>";

  /// <summary>
  /// One entry per requested column, with its escaped name in {0}.
  /// </summary>
  private static string ColumnTemplate = @"
              <arr:string xmlns:arr=""http://schemas.microsoft.com/2003/10/Serialization/Arrays"">{0}</arr:string>";
}
}
