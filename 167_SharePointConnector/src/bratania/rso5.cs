/*
 * Handles SharePoint view, column and folder operations, and turns SQL-style filter and ORDER BY
 * trees into a CAML Query string. ifB takes a request, splits an optional "list|viewid" id and
 * clears its output stack p. It then runs the handler chosen by V through YU, passing itself so
 * that Hd collects each result into p, and r writes the collected results out as rows. ifP hands
 * column and value requests to ifV, which adds a computed CAMLQuery column built by walking the
 * filter expression recursively in AppendFilter. ifN runs St to resolve the table's internal name
 * and base template, runs itk to gather the list's columns into p, then filters and renames them
 * in C. ifO uses an ef client to add a folder to a document library, with ifz hooks before the
 * call, after it and on failure.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;
using EvdeFen.RSSQLParser;
using EvdeFen.DbFilter;
using System.Linq;
using EvdeFen.Common;

namespace bratania
{
internal class ifB : iUU, SS, Um { 

	// Create dc object the corresponds to the operation's rsb.
	public static SS V(string b)
	{
		SS e = null;

		if (b.Equals("spsListViews"))
		{
			e = new iXc();
		}
		else if (b.Equals("spsAddView"))
		{
			e = new ifU();
		}
		else if (b.Equals("spsUpdateView"))
		{
			e = new iXJ();
		}
		else if (b.Equals("spsDeleteView"))
		{
			e = new itm();
		}
		else 
		{
			throw new ilc("operation", "The operation [" + b + "] has not been mapped.");
		}

		return e;
	}

  // perform operations.
  public void HF(ilr message) 
  {
    // Transfer properties from message to function dc object.
    k(message);
    
    string operationName = message.Sg("operationname"); 

	// Copies the paging token from "rows@next" into "nextpage" so that the handler invoked below
	// sees it under that name.
	A.SetAttr("nextpage", A.GetAttr("rows@next"));

	string[] idParts;
    // An empty id leaves list and viewid untouched. Otherwise iOc.dg breaks the id at '|':
    // "Tasks|V1" sets list "Tasks" and viewid "V1", while "a|b|c" or "abc" gives a part count
    // other than two and throws "Invalid Id."
    if (!iOc.UM(message.Sg("id")))
    {
	    idParts = iOc.dg(message.Sg("id"), "|");
		if (idParts.Length != 2)
		{
			throw iXN.V("SharePoint Exception", "Invalid Id.");
		}
		A.SetAttr("list", idParts[0]);
		A.SetAttr("viewid", idParts[1]);
    }
    
    // Make sure output stack is empty.
    p.Clear();

	((ill)message).YU(V(operationName), A, this);

    // Response to message with data from operation, if any.
    // Handle returning entities.
    
    iyw languageService = (iyw)message.Sn("language.service");
    
    // The limit field changes only when a "_query" item exists and its limit attribute is
    // non-empty; otherwise it keeps its value, which starts at -1.
    iVc query = languageService.nq("_query");
    
    if (query != null && !iOc.UM(query.GetAttr("limit")))
    {
        limit = iOc.Uy(query.GetAttr("limit"));
    }
    
    r();
  }

  /// <summary>
  /// For each result in p, a new row is taken from U.nY(), the result's values are copied into it,
  /// and sps:id is rebuilt as list + "|" + viewid, the same form HF splits on input. nL is called
  /// once per result.
  /// </summary>
  public void r()
  {
      for (int i = 0; i < p.V(); i++)
      {
          ilJ result = (ilJ)p.V(i);
          ilJ output = ((iVN)U.nY()).s();
          output.A(result.B());
          U.gv("sps:id", result.r("list") + "|" + result.r("viewid"));
          U.nL();
      }
  }
  
	/// <summary>
	/// Returns fixed rsb:info markup: a required operationname input plus wildcard inputs and
	/// outputs, since the fields vary per mapped operation.
	/// </summary>
	public string gc() 
	{
		imP builder = new imP();
		builder.Sc("<rsb:info                     desc='Executes a stored procedure.'>");

		builder.Sc("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");

		builder.Sc("<input name='*'               desc='Inputs may vary for various operations.' />");

		builder.Sc("<output name='id'             desc='Id of the returned entity.' />");

		builder.Sc("<output name='*'              desc='Entities may be returned with many values.' />");

		builder.Sc("</rsb:info>");

		string info = builder.ToString();

		return info;
	}
  
  /// <summary>
  /// Callback passed to YU. Each item is converted with s() and pushed onto p, which HF clears
  /// first, so r sees only this run's results.
  /// </summary>
  public void Hd(iVc item)
  {
    ilJ result = ((iVN)item).s();
    p.Add(result);
  }

  /// <summary>
  /// -1 means no limit was supplied.
  /// </summary>
  private int limit = -1;
}

/// <summary>
/// Forwards both the column list and value lookups to a single ifV instance, so the CAMLQuery
/// column shows up here too.
/// </summary>
internal class ifP : fJ { 
  public override iNd<string> LF() 
  {
    iNd<string> columns = queryBuilder.LF();
    
    return columns;
  }
  
  public override string bJ(string b, dt c) 
  {
    string value = queryBuilder.bJ(b, c);

    return value;
  }
    
  private ifV queryBuilder = new ifV();
}

/// <summary>
/// Extends fQ with one extra computed column whose value is a CAML Query built from the filter and
/// ordering in the query context.
/// </summary>
internal class ifV : fQ { 

  private static string CamlQueryColumn = "CAMLQuery";
    
  /// <summary>
  /// Returns the base columns with CAMLQuery appended at the end.
  /// </summary>
  public override iNd<string> LF() 
  {
    iNd<string> columns = base.LF();
    columns.Add(CamlQueryColumn);
    
    iNd<string> result = columns;
    
    return result;
  }
  
  /// <summary>
  /// BuildCamlQuery returns "" for every column other than CAMLQuery, and also for CAMLQuery when
  /// there is neither a filter nor ordering. In those cases the value comes from base.bJ instead.
  /// </summary>
  public override string bJ(string b, dt c) 
  {
    string query = BuildCamlQuery(b, c);
    
    string result;
    if (query == null || query.Length <= 0) {
      query = base.bJ(b, c);
    }
    result = query;

    return result;
  }
  
  private string BuildCamlQuery(string columnName, dt context) 
  {
    iNd<iVc> columns = context.p;
    
    if (context.p != null) {
      columns = context.p;
    }

    // Only the CAMLQuery column is built here; every other name returns an empty string.
    if (imB.M(columnName, CamlQueryColumn))
    {
      string query = "";
      string whereClause = "";
      string orderByClause = "";
      
      imP whereBuilder = new imP();
      
      // A WHERE part is written only when context.l.f() exists and has a non-null root expression
      // V. The context's parameters, columns and bje aliases are passed along so that names and
      // parameter references can be resolved.
      if (context.l != null && context.l.f() != null && ((Xr)context.l.f()).V != null) {
          AppendFilter(((Xr)context.l.f()).V, whereBuilder, context.s, columns, context.l.f().bje);
      }
      
      bool hasWhere = whereBuilder.V() > 0;
      if (hasWhere) 
      {
        whereClause = iOc.di("<Where>{0}</Where>", whereBuilder.ToString());
      }

      bool hasOrderBy = context.l.i != null && context.l.i.bji != null;
      if (hasOrderBy) 
      {
        iNd<wi> orderByItems = context.l.i.bji;
        
        // The OrderBy element is opened and closed only when there is at least one order item, so
        // an empty list adds nothing.
        bool openOrderBy = orderByItems.E() > 0;
        if (openOrderBy) 
        {
          orderByClause += "<OrderBy>";
        }

        iNf<wi> orderEnumerator = orderByItems.k();
        try {
        while (orderEnumerator.MoveNext()) {
          wi orderItem = orderEnumerator.get_Current();
          
          string fieldName = orderItem.E;
          
          // The ORDER BY name is swapped for the internalcolumnname of the first column whose
          // ColumnName matches by ikt.E; with no match, the name is kept as written.
          iNf<iVc> columnEnumerator = columns.k();
          try {
          while (columnEnumerator.MoveNext()) {
              iVc column = columnEnumerator.get_Current();
              
	          if (column.GetAttr("ColumnName") != null && ikt.E(column.GetAttr("ColumnName"), fieldName)) 
	          {
	            fieldName = column.GetAttr("internalcolumnname");
	            break;
	          }
    
          } } finally { if (columnEnumerator != null) { columnEnumerator.Dispose(); } }
          
          // An order item whose u equals 0 gives Ascending='True'; any other value gives 'False'.
          // For example, Title with u 0 becomes <FieldRef Name='Title' Ascending='True'/>.
          orderByClause += iOc.di("<FieldRef Name='{0}' Ascending='{1}'/>", fieldName, ((int)orderItem.u == 0) ? "True" : "False");
        } } finally { if (orderEnumerator != null) { orderEnumerator.Dispose(); } }

        bool closeOrderBy = orderByItems.E() > 0;
        if (closeOrderBy) 
        {
          orderByClause += "</OrderBy>";
        }
      }
      
      // With ordering only, the result is "<Query><OrderBy>…</OrderBy></Query>". With neither
      // part, query stays "" and the caller falls back to the base value.
      bool hasQuery = whereClause.Length > 0 || orderByClause.Length > 0;
      if (hasQuery) 
      { 
        query = "<Query>" + whereClause + orderByClause + "</Query>";
      }
      
      return query;
    } else {
      return "";
    }
  }
  
  /// <summary>
  /// Drops every character outside a–z, including uppercase letters, digits, spaces and
  /// parentheses; for example "(currency)" becomes "currency".
  /// </summary>
  private static String KeepLowercaseLetters(string text) {
    
    String result = "";
    for (int i = 0; i < text.Length; i++) {
      char ch = text[i];
      if (ch >= 'a' && ch <= 'z') {
        result = result + ch;
      }
    }
    return result;
  }
    
  /// <summary>
  /// Walks the filter tree recursively, writing CAML into builder. Xh nodes are joins, and every
  /// other node is cast to Xg, a single comparison.
  /// </summary>
  private static void AppendFilter(Xk expression, imP builder, iNd<dw> parameters, iNd<iVc> columns, iNd<XV> aliases) {

    if (expression is Xh)
    {
      Xh binary = (Xh)expression;
      
      string joinOperator = "";
      // Join kind 2 becomes And and kind 3 becomes Or; any other kind leaves joinOperator empty.
      switch (binary.V) {
        case (Xw)2:
          joinOperator = "And";
          break;
        case (Xw)3:
          joinOperator = "Or";
          break;
      }
      
      // The And/Or wrapper is left out when either side is a comparison on queryoptions or viewid,
      // or when the join kind is unknown. The children are then written side by side, so "viewid =
      // 'x' AND Title = 'a'" yields only the Title element.
      bool wrapInJoin = true;
      if (((binary.X is Xg && (((Xg)binary.X).bjx.bkg.ToLower().Equals("queryoptions") || ((Xg)binary.X).bjx.bkg.ToLower().Equals("viewid"))) ||
    		  (binary.m is Xg && (((Xg)binary.m).bjx.bkg.ToLower().Equals("queryoptions") || ((Xg)binary.m).bjx.bkg.ToLower().Equals("viewid")))) ||
	      joinOperator.Equals("")) {
        wrapInJoin = false;
      }

      if (wrapInJoin) {
        builder.Sc("<" + joinOperator + ">");
      }
      
      // Side m is written before side X. Comparisons on queryoptions are skipped on both sides and
      // produce no CAML at all.
      if (!(binary.m is Xg && ((Xg)binary.m).bjx.bkg.ToLower().Equals("queryoptions"))) {
        AppendFilter(binary.m, builder, parameters, columns, aliases);
      }
    
      if (!(binary.X is Xg && ((Xg)binary.X).bjx.bkg.ToLower().Equals("queryoptions"))) {
        AppendFilter(binary.X, builder, parameters, columns, aliases);
      }
      
      if (wrapInJoin) {
        builder.Sc("</" + joinOperator + ">");
      }
    } else {
    
      Xg comparison = (Xg)expression;
      
      // Upper-casing lets lower-case operators such as "like", "in" or "is not" match the table
      // below. LIKE is left unmapped here and is handled after the values are known.
      string sqlOperator = comparison.bjy.ToUpper();
      string camlOperator = "";
      if (sqlOperator.Equals("=")) {
        camlOperator = "Eq";
      } else if (sqlOperator.Equals(">=")) {
        camlOperator = "Geq";
      } else if (sqlOperator.Equals("<>") || sqlOperator.Equals("!=")) {
        camlOperator = "Neq";
      } else if (sqlOperator.Equals("<=")) {
        camlOperator = "Leq";
      } else if (sqlOperator.Equals("<")) {
        camlOperator = "Lt";
      } else if (sqlOperator.Equals(">")) {
        camlOperator = "Gt";
      } else if (sqlOperator.Equals("IS")) {
        camlOperator = "IsNull";
      } else if (sqlOperator.Equals("IS NOT")) {
        camlOperator = "IsNotNull";
      } else if (sqlOperator.Equals("BEGINSWITH")) {
        camlOperator = "BeginsWith";
      } else if (sqlOperator.Equals("CONTAINS")) {
        camlOperator = "Contains";
      } else if (sqlOperator.Equals("IN")) {
        camlOperator = "In";
      }
      
      // Each alias that is not an XS and whose B equals the field name, ignoring case, replaces
      // the name with its i; if several match, the last one wins.
      string fieldName = comparison.bjx.bkg;
      
      iNf<XV> aliasEnumerator = aliases.k();
      try {
      while (aliasEnumerator.MoveNext()) {
        XV alias = aliasEnumerator.get_Current();
        
	      if (alias is XS)
	      {
	      } 
	      else if (alias.B.ToLower().Equals(fieldName.ToLower()))
	      {
	        fieldName = alias.i;
	      }
      } } finally { if (aliasEnumerator != null) { aliasEnumerator.Dispose(); } }

      // Convert any object names
      string valueType = "text";
      bool isCalculated = false;
      bool includeTime = false;
      iNf<iVc> columnEnumerator = columns.k();
      try {
      while (columnEnumerator.MoveNext()) {
        iVc column = columnEnumerator.get_Current();
        
        // The first column whose ColumnName matches supplies the internal name through iOc.dR, and
        // its lower-cased datasourcedatatype becomes the CAML value type. Without a match, the
        // type stays "text".
        if (column.GetAttr("ColumnName") != null && ikt.E(column.GetAttr("ColumnName"), fieldName)) 
        {
          string dataSourceType = column.GetAttr("datasourcedatatype");
          fieldName = iOc.dR(column.GetAttr("internalcolumnname"), fieldName);
          
          // Save off type information
          if (dataSourceType != null && dataSourceType.Length > 0)
          {
            valueType = dataSourceType.ToLower();
          }
          break;
        }

      } } finally { if (columnEnumerator != null) { columnEnumerator.Dispose(); } }
      
      // These should be converted to literal.
      iNV values = new iNV();
      // For IN, each list entry that I() marks as a reference is looked up in parameters with
      // dX.X. An entry is dropped when it is not found or its value is null, and a literal entry
      // with a null bkg becomes "".
      if (camlOperator.Equals("In")) {
        wc valueList = (wc)comparison.X;
        for (int index = 0; index < valueList.Lp(); index++)
        {
            if (valueList.T(index).I() && parameters != null) {
              //Replace any column names with values
              dw parameter = dX.X(parameters, valueList.T(index).bkg);
                
              if (parameter != null && parameter.p != null) {
                  values.Add("" + parameter.p);
              }
            } else {
              values.Add(valueList.T(index).bkg ?? "");
            }
        }
      } else {
        // Other operators use one value: the raw right-hand bkg, replaced by the parameter value
        // when I() is true and a parameter with a non-null value is found.
        values.Add(comparison.X.bkg);
        if (comparison.X.I()) {
          //Replace any column names with values
          if (parameters != null) {
              dw parameter = dX.X(parameters, comparison.X.bkg);
                
              if (parameter != null && parameter.p != null) {
                  values.N(0, "" + parameter.p);
              }
          }
        }
      }

      // Calculated types are reduced to their result type: "calculated(currency)" has the prefix
      // cut off and then keeps only "currency". The datetime and boolean handling below uses that
      // result type, and Type='Calculated' is written later.
      if (valueType.StartsWith("calculated")) {
        isCalculated = true;
        // trim anything in parentheses at the end - i.e. 'Calculated: (Currency)'
        valueType = imB.B(valueType, "calculated".Length);
        valueType = KeepLowercaseLetters(valueType);
      }

      // Handle time formats.
      for (int index = 0; index < values.V(); ++index) {
       // Each value is parsed by iOB and rewritten as yyyy-MM-ddTHH:mm:ss followed by "Z".
       // includeTime then adds the IncludeTimeValue and StorageTZ attributes to the single-value
       // element.
       if (valueType.Equals("datetime")) {
          string format = "yyyy-MM-dd'T'HH:mm:ss";
          iOB dateValue = iOB.k((string)values.T(index)).f();
          values.N(index, dateValue.f(format) + "Z");
          includeTime = true;
        }
        
        if (valueType.Equals("boolean")) {
          // Boolean values are written as "1" or "0", according to iwd.T.
          values.N(index, iwd.T((string)values.T(index)) ? "1" : "0");
        }
      }
      
      // LIKE is decided by where the '%' signs sit: "%abc%" and "%abc" become Contains, "abc%"
      // becomes BeginsWith, and "abc" becomes Eq. Every '%' is then removed, so "%abc" is sent as
      // Contains "abc".
      if (sqlOperator.Equals("LIKE")) {
        if (((string)values.T(0)).StartsWith("%") && ((string)values.T(0)).EndsWith("%")) {
          camlOperator = "Contains";
        } else if (((string)values.T(0)).StartsWith("%")) {
          camlOperator = "Contains";
        } else if (((string)values.T(0)).EndsWith("%")) {
          camlOperator = "BeginsWith";
        } else {
          camlOperator = "Eq";
        }
        values.N(0, ((string)values.T(0)).Replace("%", ""));
      }

      //These don't appear to be supported.
      if (camlOperator.Equals("")) {
        // Any operator still unmapped at this point, for example "BETWEEN", ends the whole query
        // build with an exception naming it.
        throw iXN.V("SharePoint Exception", "Unsupported operator in filter criteria: [{0}]", sqlOperator);
      }

      if (isCalculated) {
        valueType = "Calculated";
      }

      // Comparisons whose resolved field name is viewid write no CAML.
      if (!fieldName.ToLower().Equals("viewid"))
      {
          // IsNull and IsNotNull take only a FieldRef and no Value element.
          if (camlOperator.Equals("IsNull") || camlOperator.Equals("IsNotNull"))
          {
            builder.Sc(iOc.di("<{0}><FieldRef Name='{1}'/></{0}>", camlOperator, fieldName));
          } 
          else if (camlOperator.Equals("In")) 
          {
            builder.Sc(iOc.di("<{0}><FieldRef Name='{1}'/><Values>", camlOperator, fieldName));
            for (int index = 0; index < values.V(); ++index) {
              // Each IN value is passed through iOc.UZ before it is placed inside its Value
              // element.
              builder.Sc(iOc.di("<Value Type='{0}'>{1}</Value>", valueType, iOc.UZ((string)values.T(index))));
            }
            builder.Sc(iOc.di("</Values></{0}>", camlOperator));
          } else {
            string valueElement = "";
            if (includeTime) {
              valueElement = iOc.di("<Value IncludeTimeValue='TRUE' StorageTZ='TRUE' Type='{0}'>{1}</Value>", valueType, iOc.UZ((string)values.T(0)));
            } else {
              valueElement = iOc.di("<Value Type='{0}'>{1}</Value>", valueType, iOc.UZ((string)values.T(0)));
            }
            
            // These types come from the extra _ID columns made by ifN, whose datasourcedatatype is
            // the original type plus "_id"; after lower-casing, "User" gives "user_id".
            // LookupId='TRUE' makes the comparison use the referenced id.
            if (valueType.Equals("user_id") || valueType.Equals("lookup_id") || valueType.Equals("taxonomyfieldtype_id")) {
              builder.Sc(iOc.di("<{0}><FieldRef Name='{1}' LookupId='TRUE'/>{2}</{0}>", camlOperator, fieldName, valueElement));
            } else {
              builder.Sc(iOc.di("<{0}><FieldRef Name='{1}'/>{2}</{0}>", camlOperator, fieldName, valueElement));
            }
          }
      }
    }
  }
}

/// <summary>
/// Builds the column list for one SharePoint list, writing one row per column, plus an extra _ID
/// row for lookup-like columns.
/// </summary>
internal class ifN : iUU, SS, Um { 

  /// <summary>
  /// Read in pairs by index in N: a display name of "title" is allowed only when the internal name
  /// is also "title".
  /// </summary>
  private static string[] excludedDisplayNames = {"title"};
  private static string[] allowedInternalNames = {"title"};

  /// <summary>
  /// Maps each generated column name to how many times it has been used; MakeUnique reads it and C
  /// resets it.
  /// </summary>
  private iNg columnNameCounts = new iNg();
  
  // Perform the getColumns operation.
  public void HF(ilr message)
  {
    k(message);

    string tableName = message.Sg("TableName");
    
    iyw languageService = (iyw)message.Sn("language.service");
    iVc connection = languageService.nq("_connection");

    A.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
    A.SetAttr("tablename", message.Sg("tablename"));
    
    // Cleared so that the loop below scans only the table rows returned by the St run.
    p.Clear();

    ((ill)message).YU(new St(), A, this);
      
    string baseTemplate = "";

    // Matches tablename ignoring case. The first match supplies the internal list name for both
    // list and query:table, and its basetemplate.
    for (int i = 0; i < p.V(); i++) {
      iVc table = (iVc)p.V(i);
      if (table.GetAttr("tablename").ToLower().Equals(tableName.ToLower()))
      {
        A.SetAttr("list", table.GetAttr("internaltablename"));
        A.SetAttr("query:table", table.GetAttr("internaltablename"));
        baseTemplate = table.GetAttr("basetemplate");
        break;
      }
    }
    
    // When no table matched, the name as given is used for both attributes.
    if (iOc.UM(A.GetAttr("list"))) {
      A.SetAttr("list", tableName);
      A.SetAttr("query:table", tableName);
    }
    
    // Cleared again so that p holds only the column items collected by Hd during the itk run,
    // which C then reads.
    p.Clear();

    ((ill)message).YU(new itk(), A, this);
    C(tableName, baseTemplate);
  }

  public void C(string tableName, string baseTemplate) 
  {
    // A fresh map per call, so repeated calls number duplicate names from scratch.
    columnNameCounts = new iNg();

    iyw languageService = (iyw)U.Sn("language.service");
    iVc connection = languageService.nq("_connection");

    // Handle custom connection properties.
    bool showHidden = iOc.dV(connection.GetAttr("showhiddencolumns"), false);

    // Defaults: hidden columns, simple names, display names and normalizeschema are off;
    // predefined columns, lookup fields, multi-lookup ids and id columns are on.
    bool showPredefined = iOc.dV(connection.GetAttr("showpredefinedcolumns"), true);

    bool useSimpleNames = iOc.dV(connection.GetAttr("usesimplenames"), false);

    bool getLookupFields = iOc.dV(connection.GetAttr("getlookupfields"), true);

    bool useDisplayNames = iOc.dV(connection.GetAttr("usedisplaynames"), false);

    bool normalizeSchema = iOc.dV(connection.GetAttr("normalizeschema"), false);
    
    bool createMultiLookupIds = iOc.dV(connection.GetAttr("createmultilookupidcolumns"), true);

    bool createIdColumns = iOc.dV(connection.GetAttr("createidcolumns"), true);

    // Getting lookup fields with a normalize schema operation 
    // fails when a lookup references itself.
    if (normalizeSchema) {
      getLookupFields = false;
    }

    // When set, this type overrides systemdatatype for every calculated column.
    string calculatedDataType = connection.GetAttr("calculateddatatype");

    for (int i = 0; i < p.V(); i++) 
    {
      iVc column = (iVc)p.V(i);
      bool isKey = iOc.dV(column.GetAttr("iskey"), false);
      bool isHidden = iOc.dV(column.GetAttr("hidden"), false);
      
      string columnName = column.GetAttr("displayname");
      string internalName = column.GetAttr("name");
      // An empty display name falls back to the internal name. The internal name is also used
      // whenever usedisplaynames is off.
      if (iOc.UM(columnName)) {
        columnName = internalName;
      }

      if (!useDisplayNames)
      {
        columnName = internalName;
      }
      
      // Exceptions to displaying columns.
      if (useDisplayNames && I(columnName) && !N(columnName, internalName))
      {
        // With display names on, a column shown as "title" is skipped unless its internal name is
        // also "title"; for example, display "Title" with internal "LinkTitle" is dropped.
        continue;
      }
      
      // Key ID columns should always be shown.
      if (!isKey && !(baseTemplate.Equals("DocumentLibrary") && columnName.ToLower().Equals("fileref"))) 
      {
        // Skip hidden if not showing hidden.
        if (isHidden & showHidden == false) 
        {
          // Key columns, and FileRef in a DocumentLibrary, get past both the hidden and the
          // predefined filter; all other hidden or frombasetype columns need the matching setting
          // turned on.
          continue;
        }
      
        // Skip predefined if not showing predefined.
        bool fromBaseType = iOc.dV(column.GetAttr("frombasetype"), false);
        if (fromBaseType & showPredefined == false) 
        {
          continue;
        }
      }

      if (useSimpleNames)
      {
        // The name is first formatted by iOc.Ux for simple names or iOc.US otherwise, then made
        // unique.
        columnName = MakeUnique(iOc.Ux(columnName));
      }
      else
      {
        columnName = MakeUnique(iOc.US(columnName));
      }

      string type = column.GetAttr("type").ToLower();
      // User and lookup columns are left out when getLookupFields is false, which normalizeschema
      // forces. Their _ID row below can still be written.
      if (!((type.Equals("user") || type.Equals("lookup")) && getLookupFields == false)) 
      {
        U.gv("hidden", "" + isHidden);
        U.gv("frombasetype", "" + iOc.dV(column.GetAttr("frombasetype"), false));
        U.gv("datasourcedatatype", column.GetAttr("type"));

        U.gv("displayname", columnName);

        // Indicate we have a key column of 'FileRef' when a document library
        if (baseTemplate.Equals("DocumentLibrary") && columnName.ToLower().Equals("fileref")) 
        {
          U.gv("iskey", "true");
        } 
        else 
        {
          U.gv("iskey", "" + isKey);
        }

        U.gv("isreadonly", "" + iOc.dV(column.GetAttr("readonly"), false)); 
        U.gv("internalcolumnname", internalName); 
        U.gv("columnname", columnName);
        U.gv("description", columnName + " of type " + column.GetAttr("type"));
      
        // A non-empty calculateddatatype wins for every calculated type. Otherwise number,
        // currency and their calculated forms map to double, integer to int, boolean to boolean,
        // datetime and calculated(datetime) to datetime, and everything else to string.
        if (type.StartsWith("calculated") && !iOc.UM(calculatedDataType)) {
          U.gv("systemdatatype", calculatedDataType.ToLower());
        } else if (type.Equals("number") || type.Equals("calculated(number)") || type.Equals("currency") || type.Equals("calculated(currency)")) {
          U.gv("systemdatatype", "double");
        } else if (type.Equals("integer")) {
          U.gv("systemdatatype", "int");
        } else if (type.Equals("boolean")) {
          U.gv("systemdatatype", "boolean");
        } else if (type.Equals("datetime") || type.Equals("calculated(datetime)")) {
          U.gv("systemdatatype", "datetime");
        } else {
          U.gv("systemdatatype", "string");
        }

        // Expand content from Site Pages
        if (tableName.ToLower().Equals("pages") && (iOc.Ux(columnName).ToLower().Equals("page_content") || iOc.Ux(columnName).ToLower().Equals("publishingpagecontent"))) 
        {
              // The page content columns of the pages table get a column size of 10000.
              U.gv("columnsize", "10000");
        }

        U.nL();
      }
 
      // When createidcolumns is on, an extra string column is written for lookup, user and
      // taxonomyfieldtype, and for lookupmulti only when createmultilookupidcolumns is also on.
      // Its name is the column name plus "_ID", so "Author" gives "Author_ID", and it reuses the
      // same internal name.
      if (createIdColumns && ((type.Equals("lookupmulti") && createMultiLookupIds) || type.Equals("lookup") || type.Equals("user") || type.Equals("taxonomyfieldtype"))) {
        columnName = MakeUnique(columnName = columnName + "_ID");
      
        U.gv("hidden", "" + isHidden);
        U.gv("frombasetype", "" + iOc.dV(column.GetAttr("frombasetype"), false));
        U.gv("datasourcedatatype", column.GetAttr("type") + "_id");
        U.gv("displayname", columnName);

        U.gv("iskey", "" + isKey);
        U.gv("isreadonly", "" + iOc.dV(column.GetAttr("readonly"), false)); 
        U.gv("internalcolumnname", internalName); 
        U.gv("columnname", columnName);
        U.gv("description", "The id value of " + internalName + ".");
        U.gv("systemdatatype", "string");

        U.nL();
      }
    }
  }
  
  /// <summary>
  /// The first use of a name returns it unchanged and stores a count of 1. Each repeat increments
  /// the count and appends it, so "Name", "Name", "Name" become "Name", "Name2", "Name3".
  /// </summary>
  private string MakeUnique(string name) 
  {
    bool exists = columnNameCounts.ContainsKey(name);
    if (exists)
    {
      string key = name;
      int count = (int)columnNameCounts.r(key);
      count++;
      name = name + count;
      columnNameCounts.T(key);
      columnNameCounts.V(key, count);
      
    } else {
      columnNameCounts.V(name, 1);
    }
    
    return name;
  }
  
  // Describe the operation.
  public string gc() 
  {
    imP builder = new imP();
    builder.Sc("<rsb:info                     desc='Executes a stored procedure.'>");

    builder.Sc("<input name='*'               desc='Inputs may vary for various operations.' />");

    builder.Sc("<output name='iskey'             desc='Boolean indicating if the column is a key.' />");
    builder.Sc("<output name='isreadonly'        desc='Boolean indicating if the column is read-only.' />");
    builder.Sc("<output name='columnname'        desc='The column name.' />");
    builder.Sc("<output name='description'       desc='Description of the column.' />");
    builder.Sc("<output name='systemdatatype'    desc='Data type of the column.' />");
    builder.Sc("<output name='hidden'            desc='Boolean indicating if the column is hidden.' />");

    builder.Sc("</rsb:info>");

    string info = builder.ToString();
    
    return info;
  }
  
 /// <summary>
 /// True when the display name matches any entry in excludedDisplayNames.
 /// </summary>
 private bool I(string displayName) {
     bool matches = false;
	 for (int i = 0; i < excludedDisplayNames.Length; i++) {
	   matches = matches || imB.M(displayName, excludedDisplayNames[i]);
	 }
	 return matches;
 }
 
 /// <summary>
 /// True when the display and internal names match the pair at the same index in the two arrays.
 /// </summary>
 private bool N(string displayName, string internalName) {
     bool matches = false;
	 for (int i = 0; i < excludedDisplayNames.Length; i++) {
	   matches = matches || imB.M(displayName, excludedDisplayNames[i]) && imB.M(internalName, allowedInternalNames[i]);
	 }
	 return matches;
 }
  
  /// <summary>
  /// Callback for the column run: key columns are placed with p.r(item, 0), and all others are
  /// appended with Add.
  /// </summary>
  public void Hd(iVc item) 
  {
    bool isKey = iOc.dV(item.GetAttr("iskey"), false);
    if (isKey) 
    {
      p.r(item, 0);
    } 
    else 
    {
      p.Add(item);
    }
  }
}

/// <summary>
/// Adds a folder, named by the "name" input, to the document library named by "library", then
/// reports success on the message.
/// </summary>
internal class ifO : SS, eU { 

  /// <summary>
  /// Stored so that the certificate callback e can check certificates against this request.
  /// </summary>
  private ilr message;
  
  // Perform operation's functionality.
  public void HF(ilr b)
  {
      message = b;
      
      ef client = new ef(this);
      
      // ifz.k prepares the client before the call, ifz.h runs on failure before the error is
      // rethrown wrapped in iOr, and ifz.u runs only after success.
      ifz.k(b, client);
      
      // When iOc.f() is true, the client is switched to the platform HTTP client.
      if (iOc.f())
      {
          iOc.ed(b, null);
          client.Ar("UsePlatformHTTPClient=true");
      }
      
      try {
          client.A(b.Sg("library"));
          
          string folderName = b.Sg("name");
          
          client.AC(folderName);
      } catch (System.Exception ex) {
          ifz.h(b, client, ex);
          
          throw new iOr(ex);
      }

      ifz.u(b, client);
      
      // Reached only when no exception was thrown, so "result" is set to "true" only on success.
      b.gv("result", "true");
      b.gx("Successfully added the folder to document library " + b.Sg("library"), null);
  }
  
  // Describe operation.
  public string gc()
  {
      // Combines the shared ifz input descriptions with timeout, sslcert and name inputs and a
      // result output.
      return "<rsb:info desc='Adds a folder to a document library on a SharePoint site.'>" +
      	ihf.l(ifz.m) + ifz.g + ifz.L + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
          "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + 
      		"<input name=name\t\t\tdesc='Name of the folder that the document is being added to.' req='true'/>" +
      		"<output name=result  desc='Boolean value indicating whether the operation was successful.' />" + "</rsb:info>";
  }
  
    /// <summary>
    /// Empty handlers: the client's other events are ignored by this operation.
    /// </summary>
    public void Yp(int code, string text)
    {
    }

    public void Yv(int code, string text)
    {
    }

    public void g(string first, string second, string third, string fourth, string fifth, string sixth, string seventh, bool flag)
    {
    }

    public void S(string first, string second, string third, long size, string fifth, string sixth)
    {
    }

    public void Li(int value)
    {
    }

    public void Yx(int code, string text)
    {
    }

    /// <summary>
    /// The certificate decision is left to iXX.A, given the stored message and the current
    /// accept[0]. The array lets the answer go back to the client, and any exception leaves
    /// accept[0] unchanged.
    /// </summary>
    public void e(byte[] certificate, string subject, string issuer, string status, bool[] accept)
    {
        try {
            accept[0] = iXX.A(message, certificate, accept[0]);
        } catch (System.Exception) {
        }
    }

    public void La(string text)
    {
    }

    public void Lt(int value)
    {
    }

    public void J(int index, long position, int length, byte[] data)
    {
    }
}
} // namespace bratania
