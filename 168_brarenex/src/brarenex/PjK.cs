/*
 * Turns a named query request and its parsed statement (the wz argument) into text fragments: a
 * column|value list for add and update, t:-prefixed restriction XML for filters, one SortOrder
 * element for ordering, and raw values taken from WHERE equality tests on parentfolderid or the
 * change-key columns. bQ tries BuildQuery first and falls back to the base handler when that
 * returns null or empty, while oE adds the handled names to the base list. Filters recurse over
 * the where tree through BuildRestriction. That method resolves each column against the schema
 * columns in pi.x to get a field URI, field index and data type, substitutes bound parameters and
 * formats date and time values. Function calls in a condition are checked and rendered by
 * FormatFunction and its helpers. A null schema throws before any query name is examined.
 */
using System;
using System.Security;
using System.Web;
using core150v;

using System.Xml.XPath;
using System.Xml.Serialization;

namespace brarenex {
/// <summary>
/// Summary description for ExchangeQueryHandler.
/// </summary>
internal class PjK : jj {
  /// <summary>
  /// Exchange specific queries
  /// </summary>
  public static String EXCHANGE_ADD = "EXCHANGE_Add";
  /// <summary>
  /// BuildQuery has no branch for EXCHANGE_Delete, so bQ passes that name to the base handler;
  /// ParentFolderId and the two change-key names are handled but are not added to the list oE
  /// returns.
  /// </summary>
  public static String EXCHANGE_DELETE = "EXCHANGE_Delete";
  public static String EXCHANGE_FILTER = "EXCHANGE_Filter";
  public static String EXCHANGE_UPDATE = "EXCHANGE_Update";
  public static String EXCHANGE_ORDER = "EXCHANGE_Order";
  public static String EXCHANGE_PARENTFOLDERID = "EXCHANGE_ParentFolderId";
  public static String EXCHANGE_ITEMCHANGEKEY = "EXCHANGE_ItemChangeKey";
  public static String EXCHANGE_FOLDERCHANGEKEY = "EXCHANGE_FolderChangeKey";


  public PjK() {
  }
  
  /// <summary>
  /// Extends the base list with Add, Delete, Filter, Update and Order, in that order.
  /// </summary>
  public override PMb<string> oE()
  {
    PMb<String> ret = base.oE();

    ret.Add(EXCHANGE_ADD);
    ret.Add(EXCHANGE_DELETE);
    ret.Add(EXCHANGE_FILTER);
    ret.Add(EXCHANGE_UPDATE);
    ret.Add(EXCHANGE_ORDER);

    return ret;
  }   

  /// <summary>
  /// An empty string counts the same as null here, so a handled name whose clause piece is missing,
  /// or an unknown name, gets the base class's result instead.
  /// </summary>
  public override String bQ(String query, wz pi)
  {
    String result = this.BuildQuery(query, pi);

    if (result == null || result.Length <= 0)
    {
      result = base.bQ(query, pi);
    }

    return result;
  }     

  /// <summary>
  /// Picks a branch by comparing the query name with PHI.j. Each branch builds its fragment in a
  /// fresh PHQ and returns it, and returns an empty fragment when the statement lacks the clause it
  /// reads.
  /// </summary>
  private String BuildQuery(String query, wz pi) {
    PMb<PUQ> columns = pi.x;

    if (columns == null)
      throw new PVQ("Exchange error", "Schema is null");

    if(PHI.j(query, EXCHANGE_ADD))
    {
      PHQ add_sb = new PHQ();

      if(pi.I != null && pi.I.e() != null && pi.I.e().t != null)
      {
        // Produces "col1,col2|val1,val2" from the statement's e() value list.
        this.AppendColumnsAndValues(add_sb, pi.m, columns, pi.I.e().t);
      }

      return add_sb.ToString();  
    }
    else if(PHI.j(query, EXCHANGE_FILTER))
    {
      PHQ filter_sb = new PHQ();

      // Only the where tree of w() is read; its value list is passed along so aliases can be
      // mapped to column names.
      if(pi.I != null && pi.I.w() != null && pi.I.w().bex != null)
        this.BuildRestriction(pi.I.w().bex, filter_sb, pi.m, 
          columns, pi.I.w().t);

      return filter_sb.ToString();
    }
    else if(PHI.j(query, EXCHANGE_UPDATE))
    {
      PHQ update_sb = new PHQ();

      if(pi.I != null && pi.I.V() != null && pi.I.V().t != null)
        this.AppendColumnsAndValues(update_sb, pi.m, columns, pi.I.V().t);

      return update_sb.ToString();
    }
    else if(PHI.j(query, EXCHANGE_ORDER))
    {
      PHQ sort_sb = new PHQ();

      if (pi.I.w() != null && pi.I.w().bey != null) {
        // Two or more ORDER BY items throw, and zero items leave the fragment empty.
        if (pi.I.w().bey.e() > 1)
          throw new PVQ("OperationException",
                                "Only single ORDER BY clauses are supported");

        if (pi.I.w().bey.e() > 0) {
          nV order = pi.I.w().bey.Y(0);

          sort_sb.yf("<m:SortOrder>");
          // Any direction other than PQN.Ascending is written as Descending.
          String order_type = order.w == PQN.Ascending ? "Ascending" : "Descending";
          sort_sb.yf("<t:FieldOrder Order=\"" + order_type + "\">");
          String column_name_to_match = order.V.w;
          String field_index = "";
          String field_uri = "";
          // The first schema column whose ColumnName matches supplies both attributes; with no
          // match both stay "" and an empty FieldURI attribute is written.
          foreach (PUQ col in columns)
          {
            if (col.IU("ColumnName") != null && PQr.SS(col.IU("ColumnName"), column_name_to_match))
            {
              field_uri = col.IU("other:fieldURI");
              field_index = col.IU("other:fieldindex");
              break;
            }
          }

          // When PgY.rj(field_index) holds, a plain FieldURI is written; otherwise an
          // IndexedFieldURI carries the index as well.
          if (PgY.rj(field_index))
          {
            sort_sb.yf("<t:FieldURI FieldURI=\"" + field_uri + "\" />");
          }
          else
          {
            sort_sb.yf("<t:IndexedFieldURI FieldURI=\"" +
                                      field_uri + "\" FieldIndex=\"" +
                                      field_index + "\" />");
          }

          sort_sb.yf("</t:FieldOrder>");
          sort_sb.yf("</m:SortOrder>");
        }
      }
      return sort_sb.ToString();
    }
    else if(PHI.j(query, EXCHANGE_PARENTFOLDERID))
    {
      PHQ parent_sb = new PHQ();

      // Sources are tried in the order w(), V() and x() where trees, then the e() value list, and
      // only the first one present is searched.
      if(pi.I != null && pi.I.w() != null && pi.I.w().bex != null)
        this.FindParentFolderId(pi.I.w().bex, parent_sb, pi.m, columns, pi.I.w().t);
      else if(pi.I != null && pi.I.V() != null && pi.I.V().bex != null)
        this.FindParentFolderId(pi.I.V().bex, parent_sb, pi.m, columns, pi.I.V().t);
      else if(pi.I != null && pi.I.x() != null && pi.I.x().bex != null)
        this.FindParentFolderId(pi.I.x().bex, parent_sb, pi.m, columns, pi.I.x().t);
      else if(pi.I != null && pi.I.e() != null && pi.I.e().t != null)
        this.FindParentFolderIdInValues(parent_sb, pi.m, columns, pi.I.e().t);

      return parent_sb.ToString();
    }
    else if(PHI.j(query, EXCHANGE_ITEMCHANGEKEY))
    {
      PHQ key_sb = new PHQ();

      // Only the V() and x() where trees are searched; the ItemChangeKey and FolderChangeKey
      // branches differ only in the column they look for.
      if(pi.I != null && pi.I.V() != null && pi.I.V().bex != null)
        FindChangeKey("ITEM", pi.I.V().bex, key_sb, pi.m, columns, pi.I.V().t);
      else if(pi.I != null && pi.I.x() != null && pi.I.x().bex != null)
        FindChangeKey("ITEM", pi.I.x().bex, key_sb, pi.m, columns, pi.I.x().t);

      return key_sb.ToString();
    }
    else if(PHI.j(query, EXCHANGE_FOLDERCHANGEKEY))
    {
      PHQ key_sb = new PHQ();

      if(pi.I != null && pi.I.V() != null && pi.I.V().bex != null)
        FindChangeKey("FOLDER", pi.I.V().bex, key_sb, pi.m, columns, pi.I.V().t);
      else if(pi.I != null && pi.I.x() != null && pi.I.x().bex != null)
        FindChangeKey("FOLDER", pi.I.x().bex, key_sb, pi.m, columns, pi.I.x().t);

      return key_sb.ToString();
    }
    else
    {
      // Returning "" makes bQ fall back to the base handler.
      return "";
    }
  }

  /// <summary>
  /// Writes the column names, a "|" and the values, each list comma-separated. For example,
  /// Subject=hi and Importance=High give "Subject,Importance|hi,High". Function entries (sX) are
  /// skipped, so they add neither a name nor a value.
  /// </summary>
  private void AppendColumnsAndValues(PHQ sb, PMb<CP> parameterInfos, PMb<PUQ> columns,
                       PMb<sK> pvc) {
    String column_list = "";
    String value_list = "";
    foreach(sK pv in pvc)
    {
      if (pv is sX) {
      }
      else if(pv is sK)
      {
        String column_name = pv.f;
        String value = pv.bfg.w;
        // A bound parameter is replaced by its value from the parameter infos; if that lookup
        // finds nothing, the raw parameter text stays.
        if(pv.bfg.T() && parameterInfos != null)
        {
          CP info = Cr.r(parameterInfos, pv.bfg.w);
          if(info != null && info.S != null)
            value = "" + info.S;                
        }

        // When PgY.rj(value) holds, a single space is written, so the value keeps its place in the
        // list.
        if (PgY.rj(value))
          value = " ";

        if(!column_list.Equals(""))
          column_list += ",";
        column_list += column_name;
        
        if(!value_list.Equals(""))
          value_list += ",";
        // Values whose column type is edm.datetime or edm.time are reformatted; all others pass
        // through unchanged.
        value_list += FormatValue(value, 
                             GetColumnDataType(pv, columns));
      }
    }
    sb.yf(column_list);
    sb.yf("|");
    sb.yf(value_list);
  }

  private bool FindParentFolderIdInValues(PHQ sb, 
                              PMb<CP> parameterInfos,
                              PMb<PUQ> columns,
                              PMb<sK> pvc) {
    return this.FindParentFolderId(null, sb, parameterInfos, columns, pvc);
  }                           

  /// <summary>
  /// Appends every "parentfolderid = value" found in the tree to sb, comma-separated, and returns
  /// true if at least one was found. With a null tree it reads the value list instead.
  /// </summary>
  private bool FindParentFolderId(sY pi_vwhere, 
                               PHQ sb,
                               PMb<CP> parameterInfos,
                               PMb<PUQ> columns,                  
                               PMb<sK> pvc) {

    bool rest = false;

    if(pi_vwhere != null) {
      // Ah, they used the new style WHERE clause
      if(pi_vwhere is sd)
      {
        sd cc_where = (sd)pi_vwhere;

        PHQ sb1 = new PHQ();
        // Both sides write into the caller's sb, so matches from the O side come before matches
        // from the b side, and the node reports true if either side matched.
        bool right_side = this.FindParentFolderId(cc_where.O, sb, parameterInfos, columns, pvc);
        PHQ sb2 = new PHQ();
        bool left_side = this.FindParentFolderId(cc_where.b, sb, parameterInfos, columns, pvc);

        PHQ sb_final = null;
        if(right_side)
          sb_final = sb;
        if(left_side)
          sb_final = sb;

        if(sb_final != null)
          rest = true;
      }
      else {
        sO c_where = (sO)pi_vwhere;
        String operator_ = c_where.bfh.ToUpper();
        String column_name_to_match = c_where.q.w;

        // The column name is compared case-insensitively, and only = or == qualifies. The value in
        // c_where.J.w is written as it stands, without parameter substitution.
        if(column_name_to_match.ToLower().Equals("parentfolderid") &&
          (operator_.Equals("=") || operator_.Equals("=="))
          ) {
          // A comma goes in only when sb already has text, so two matches give "id1,id2".
          if(!PgY.rj(sb.ToString())) sb.yf(",");
          sb.yf(c_where.J.w);
          rest = true;
        } else {
            rest = false;
        }
      }
    } else {
      // old style where clause
      foreach(sK pv in pvc)
      {
        // Function entries are skipped. The first parentfolderid pair wins and ends the scan.
        if (pv is sX) {
          continue;
        } else {
          String column_name = pv.f;
          String value = pv.bfg.w;

          if(column_name.ToLower().Equals("parentfolderid"))
          {
            if(!PgY.rj(sb.ToString())) sb.yf(",");
            sb.yf(value);
            rest = true;
            break;
          }
        }
      }
    }

    return rest;
  }
  
  /// <summary>
  /// Writes the restriction XML for pi_vwhere into sb and returns whether anything was written. A
  /// false result lets the enclosing compound node leave that branch out.
  /// </summary>
  private bool BuildRestriction(sY pi_vwhere, 
                               PHQ sb,
                               PMb<CP> parameterInfos,
                               PMb<PUQ> columns,                  
                               PMb<sK> pvc) {

    bool rest = false;

    // A compound node is wrapped in And, Or or Not only when both sides produced a restriction. If
    // just one side did, that side is emitted alone, except under Or, where nothing is emitted so
    // no matching rows are lost. For example, "a=1 AND parentfolderid=x"
    // becomes just the restriction for a. This is because parentfolderid and impersonationuser
    // return false and drop out of the filter.
    if(pi_vwhere is sd)
    {
      sd cc_where = (sd)pi_vwhere;

      PHQ sb1 = new PHQ();
      // The O child is built into sb1 and the b child into sb2, and when both succeed they are
      // emitted in that order inside the wrapper.
      bool right_side = this.BuildRestriction(cc_where.O, sb1, 
        parameterInfos, columns, pvc);
      PHQ sb2 = new PHQ();
      bool left_side = this.BuildRestriction(cc_where.b, sb2, 
        parameterInfos,columns, pvc);

      if(right_side && left_side) {  
        switch(cc_where.P) {
        case nr.CC_AND:
          sb.yf("<t:And>");
          break;
        case nr.CC_OR:
          sb.yf("<t:Or>");
          break;
        case nr.CC_NOT:
          sb.yf("<t:Not>");
          break;
        }

        sb.yf(sb1.ToString());
        sb.yf(sb2.ToString());

        switch(cc_where.P) {
        case nr.CC_AND:
          sb.yf("</t:And>");
          break;
        case nr.CC_OR:
          sb.yf("</t:Or>");
          break;
        case nr.CC_NOT:
          sb.yf("</t:Not>");
          break;
        }
        
        rest = true;
      } else {
        PHQ sb_side = null;
        if (right_side) sb_side = sb1;
        if (left_side) sb_side = sb2;
        if (sb_side != null && cc_where.P != nr.CC_OR) {
          sb.yf(sb_side.ToString());
          rest = true;
        }
      }
    } else {
      bool is_less_thanB = false;
      bool is_greater_thanB = false;

      sO c_where = (sO)pi_vwhere;
      // The operator is upper-cased, so "like" and "in" match too. Comparison operators map to
      // their restriction element names, IN and LIKE keep their own names, and any other operator
      // throws.
      String operator_ = c_where.bfh.ToUpper();
      String functionOperator = "";
      if(operator_.Equals("=") || operator_.Equals("=="))
        functionOperator = "IsEqualTo";
      else if(operator_.Equals("<>") || operator_.Equals("!="))
        functionOperator = "IsNotEqualTo";    
      else if(operator_.Equals("<"))
        functionOperator = "IsLessThan";
      else if(operator_.Equals("<="))
        functionOperator = "IsLessThanOrEqualTo";
      else if(operator_.Equals(">"))
        functionOperator = "IsGreaterThan";
      else if(operator_.Equals(">="))
        functionOperator = "IsGreaterThanOrEqualTo";
      else if(operator_.Equals("IN"))
        functionOperator = operator_;
      else if (operator_.Equals("LIKE")) {
        functionOperator = operator_;
        // This flag marks the LIKE path, which is built as a Contains element below.
        is_less_thanB = true;
      }
      else
        throw new PVQ("ExchangeQueryItem",
                              "Unsupported operator in filter criteria: [" +
                              operator_ + "]");

      String function_to_perform = "";
      // Any function on the condition is rendered first as text such as "length(subject)", which
      // is used only when the column cannot be resolved to a field.
      if (c_where.T != null)
        function_to_perform = FormatFunction(new PHQ(), c_where.T, columns, parameterInfos);

      String column_name_to_match = c_where.q.w;

      // map the referenced name to the column name
      foreach(sK pv in pvc)
      {
        // When the condition names an entry of the value list by its d name, that entry's column
        // name f is used instead.
        if (pv.d.Equals(column_name_to_match))
        {
          column_name_to_match = pv.f; 
          break;
        }
      }

      column_name_to_match = column_name_to_match.ToLower();

      // get it out if impersonationuser is in the where statement
      if (column_name_to_match.Equals("impersonationuser") || column_name_to_match.Equals("parentfolderid")) {
        // These two columns are never turned into restrictions. ParentFolderId is read separately
        // by FindParentFolderId.
        return false;
      }

      String data_source_datatype = "";
      String field_uri = "";
      String field_index = "";

      // Uses the first schema column matching by ColumnName. Its DataSourceDataType is used when
      // present, otherwise the type mapped from systemdatatype by Pjf.Y, lower-cased either way.
      foreach(PUQ col in columns)
      {
        if (col.IU("ColumnName") != null && PQr.SS(col.IU("ColumnName"),column_name_to_match))
        {
          data_source_datatype = col.IU("other:DataSourceDataType");
          if (PgY.rj(data_source_datatype))
            data_source_datatype = Pjf.Y(col.IU("systemdatatype"));

          data_source_datatype = data_source_datatype.ToLower();
          field_uri = col.IU("other:fieldURI");
          field_index = col.IU("other:fieldIndex");
          break;
        }
      }

      String value = c_where.J.w;
      // A bound parameter takes its value from the infos, or "" when no value is bound.
      if (c_where.J.T()) {
        value = GetParameterValue(c_where.J, parameterInfos);
      }

      // The XML form needs a field URI and a known data type other than aggregate; without them
      // the condition falls to the function text or is dropped.
      if(!PgY.rj(field_uri) &&
        !data_source_datatype.Equals("") &&
        !data_source_datatype.Equals("aggregate")
        ) {
        String is_column_name = column_name_to_match.ToLower();
        value = FormatValue(value, data_source_datatype);

        if(is_less_thanB) {
          if(operator_.ToUpper().Equals("LIKE")) {
            functionOperator = "Contains";

            PHQ query = sb;

            String containment_mode = "";
            // ContainmentComparison is always Exact; only the mode depends on where the % signs
            // sit.
            String containment_comparison = "Exact";
            // "%abc%" (Length 5) sets Substring and calls PHI.g(value, 1, 4). "abc%" sets Prefixed
            // and calls PHI.g(value, 0, 3). A value without % is matched as FullString.
            if(value.StartsWith("%") && PHI.T(value, 1).EndsWith("%")) {
              containment_mode = "Substring";
              value = PHI.g(value, 1, value.Length - 1);
            }
            else if(value.EndsWith("%")) {
              containment_mode = "Prefixed";
              value = PHI.g(value, 0, value.Length - 1);
            }
            else if(value.StartsWith("%")) {
              // A value that starts with % but does not also end with one throws.
              throw new PVQ("Exchange Error",
                                    PgY.nj("Unsupported comparision: {0}", value));
            }
            else
              containment_mode = "FullString";

            query.yf("<t:" + functionOperator + " ContainmentMode=\"" + containment_mode +
                        "\" ContainmentComparison=\"" + containment_comparison + "\" >");

            if (PgY.rj(field_index)) {
              query.yf("<t:FieldURI FieldURI=\"" + field_uri + "\" />");
            } else {
              query.yf("<t:IndexedFieldURI FieldURI=\"" +
                field_uri + "\" FieldIndex=\"" +
                field_index + "\" />");
            }          

            // SecurityElement.Escape replaces XML special characters, so quotes and angle brackets
            // in the value cannot break the Value attribute.
            query.yf("<t:Constant Value=\"" + SecurityElement.Escape(value) + "\" />");
            query.yf("</t:" + functionOperator + ">");
          }
        }
        else {
          //<t:FieldURI FieldURI="contacts:DisplayName" />
          if (functionOperator.Equals("IN")) {
            // IN values go through BuildInRestriction, which expands them into IsEqualTo tests
            // joined by Or.
            sb.yf(BuildInRestriction(is_column_name, value, field_index, field_uri));
          }
          else {
            sb.yf("<t:" + functionOperator + ">");

            if (PgY.rj(field_index)) {
              sb.yf("<t:FieldURI FieldURI=\"" + field_uri + "\" />");
            }
            else {
              sb.yf("<t:IndexedFieldURI FieldURI=\"" +
                field_uri + "\" FieldIndex=\"" +
                field_index + "\" />");
            }          

            sb.yf("<t:FieldURIOrConstant><t:Constant Value=\"" + SecurityElement.Escape(value) + "\" /></t:FieldURIOrConstant>");
            sb.yf("</t:" + functionOperator + ">");
          }
        }

        rest = true;
      }
      else if (!function_to_perform.Equals("")) { 
        bool is_d = functionOperator.Equals(":");

        if (functionOperator.Equals("LIKE")) {
          functionOperator = "Contains";
        }

        String decoded_col_name = c_where.T.f;
        decoded_col_name = decoded_col_name.ToLower();

        data_source_datatype = GetFunctionReturnType(c_where.T, columns);

        if (!is_d)
          sb.yf(function_to_perform + functionOperator + FormatValue(value, data_source_datatype));
        else
          sb.yf(function_to_perform + functionOperator + "\"" + FormatValue(value, data_source_datatype) + "\"");

        rest = true;
      }
      else
      {
        // Returning false drops this condition, and the compound logic above then decides what
        // remains.
        rest = false;
      }
    }

    return rest;
  }

  /// <summary>
  /// Appends the value of every "&lt;key column&gt; = value" test in the tree, where the key column
  /// depends on operator_type, and returns true if any was found.
  /// </summary>
  private bool FindChangeKey(String operator_type, sY pi_vwhere, 
                               PHQ sb,
                               PMb<CP> parameterInfos,
                               PMb<PUQ> columns,                  
                               PMb<sK> pvc) {

    bool rest = false;
    // Any operator_type other than "ITEM" selects the folder change key.
    String type_id = (operator_type.Equals("ITEM")) ? "itemchangekey" : "folderchangekey";

    if(pi_vwhere is sd)
    {
      sd cc_where = (sd)pi_vwhere;

      PHQ sb1 = new PHQ();
      // Both sides write into the caller's sb with no separator between matches.
      bool right_side = this.FindChangeKey(operator_type, cc_where.O, sb, 
        parameterInfos, columns, pvc);
      PHQ sb2 = new PHQ();
      bool left_side = this.FindChangeKey(operator_type, cc_where.b, sb, 
        parameterInfos,columns, pvc);

      PHQ sb_side = null;
      if (right_side)   
        sb_side = sb;
      if (left_side)    
        sb_side = sb;
      if (sb_side != null) {
        rest = true;
      }
    }
    else
    {
      sO c_where = (sO)pi_vwhere;
      String operator_ = c_where.bfh.ToUpper();

      String column_name_to_match = c_where.q.w;

      if(column_name_to_match.ToLower().Equals(type_id) &&
        (operator_.Equals("=") || operator_.Equals("=="))
        ) {
        // The value is written as it stands, with no parameter substitution or escaping.
        sb.yf(c_where.J.w);
        rest = true;
      } else {
        rest = false;
      }
    }

    return rest;
  }

  /// <summary>
  /// Expands "(a,b,c)" into nested Or elements holding one IsEqualTo per value.
  /// </summary>
  private String BuildInRestriction(String column_name, String value, String field_index, String field_uri) {
    String func_string = "";
    // For the itemid column the result is "", yet BuildRestriction still reports the condition as
    // written.
    if(!column_name.Equals("itemid"))
    {
      // Parentheses are removed first, and the remaining text is passed to PgY.O with "," as the
      // separator.
      String[] vals = PgY.O(value.Replace("(","").Replace(")",""), true, ",");
      for(int x = 0; x < vals.Length; x++)
      {
        // An Or opens before every value except the last, and all of them close after the last
        // value. Three values a, b, c give Or(Eq a, Or(Eq b, Eq c)).
        if (x < vals.Length - 1) func_string += "<t:Or>";

        func_string += "<t:IsEqualTo>";
        if (PgY.rj(field_index))
          func_string = func_string + "<t:FieldURI FieldURI=\"" + field_uri + "\" />";
        else
          func_string = func_string + "<t:IndexedFieldURI FieldURI=\"" + field_uri + "\" FieldIndex=\"" +
            field_index + "\" />";
        // Single quotes are removed from each value, and the value is then escaped for the
        // attribute.
        func_string = func_string + "<t:FieldURIOrConstant><t:Constant Value=\"" + SecurityElement.Escape(vals[x].Replace("\'","")) + "\" /></t:FieldURIOrConstant>";
        func_string += "</t:IsEqualTo>";

        if (x >= vals.Length - 1) {
          for (int y = 0; y < vals.Length; y++) {
            if (y < vals.Length - 1) func_string += "</t:Or>";
          }
        }
      }
    }

    return func_string;
  }

  /// <summary>
  /// Writes name(arg, ...) in lower case. Nested functions recurse. Columns become service field
  /// names, and literals are formatted by the declared input type and quoted when that input is
  /// string-typed.
  /// </summary>
  private static String FormatFunction(PHQ query, sX function, PMb<PUQ> columns, PMb<CP> pmbCP) {
      // An unrecognized name throws before anything is written.
      ValidateFunctionName(function.f);

      String func_name = function.f;
      String[] inputs = GetFunctionInputTypes(function, columns);
      bool is_str = false;

      query.yf("" + func_name.ToLower() + "(");

      for (int i = 0; i < function.I.A(); i++) {
        // The allowed argument count is the length of the function's input type list, so concat,
        // for example, takes at most two arguments.
        if (i > inputs.Length - 1) {throw new PVQ("500", "The function " + function.f + " has too many inputs. Please input a maximum of " + inputs.Length + " inputs.");}
        if (i > 0) query.yf(", ");

        // Only literals in a position whose type is edm.string are wrapped in single quotes; the
        // two isof positions never are.
        is_str = inputs[i].Equals("edm.string");

        if (function.I.yo(i) is sX) {
          // Nested calls are rendered into their own builder and inlined.
          query.yf(FormatFunction(new PHQ(), (sX)(function.I.yo(i)), columns, pmbCP));
        }
        else if (function.I.yo(i) is sK) {
          // Column arguments become the column's service field name rather than being quoted.
          query.yf(GetFunctionColumnName((sK)(function.I.yo(i)), columns));
        }
        else if (function.I.yo(i) is nH) {
          nH sv = (nH)function.I.yo(i);
          String value1 = "";
          if (sv.T()) {
            value1 = GetParameterValue(sv, pmbCP);
          } else {
            value1 = sv.w;
          }

          if (!is_str) {
            query.yf(FormatValue(value1, inputs[i]));
          }
          else {
            query.yf("'" + FormatValue(value1, inputs[i]) + "'");
          }
        }
      }

      query.yf(")");

      return query.ToString();
  }

  /// <summary>
  /// The check is case-insensitive and throws PVQ with code "500" for any name not listed.
  /// </summary>
  private static void ValidateFunctionName(String function_name) {
    function_name = function_name.ToLower();
    if (
      (!function_name.Equals("substring"))      &&
      (!function_name.Equals("endswith"))       && 
      (!function_name.Equals("startswith"))     &&
      (!function_name.Equals("isof"))           &&
      (!function_name.Equals("length"))         &&  
      (!function_name.Equals("indexof"))        &&
      (!function_name.Equals("day"))            && 
      (!function_name.Equals("hour"))           && 
      (!function_name.Equals("minute"))         &&
      (!function_name.Equals("month"))          &&
      (!function_name.Equals("second"))         &&
      (!function_name.Equals("year"))           && 
      (!function_name.Equals("replace"))        && 
      (!function_name.Equals("substring"))      &&
      (!function_name.Equals("tolower"))        &&
      (!function_name.Equals("toupper"))        && 
      (!function_name.Equals("trim"))           && 
      (!function_name.Equals("concat"))         &&
      (!function_name.Equals("round"))          &&
      (!function_name.Equals("floor"))          &&
      (!function_name.Equals("ceiling"))
    ) {throw new PVQ("500", "The function " + function_name + " is not a recognized OData function.");}
  }

  /// <summary>
  /// Returns the matching column's other:int_ColumnName, or ewsColName when PgY.rj reports that
  /// one. When no column matches, column.f is returned unchanged.
  /// </summary>
  private static String GetFunctionColumnName(sK column, PMb<PUQ> columns) {
    String result_string = column.f;

    foreach (PUQ col in columns)
    {
      if (col.IU("ColumnName") != null && PQr.SS(col.IU("ColumnName"), result_string)) {
        result_string = col.IU("other:int_ColumnName");
        if (PgY.rj(result_string))
          result_string = col.IU("ewsColName");

        // The name is rebuilt from the PHI.g spans before and after its first dot, with "/" put in
        // place of the dot.
        if (result_string.IndexOf(".") > -1) result_string = PHI.g(result_string, 0, result_string.IndexOf(".")) + "/" + PHI.g(result_string, result_string.IndexOf(".") + 1, result_string.Length);
            
        break;
      }
    }

    return result_string;
  }

  //replace {X} for stuff we find in parameterinfos
  private static String GetParameterValue(nH ifc, PMb<CP> pmbCP) {
    // Returns "" unless ifc is a parameter with a bound, non-null value.
    String value = "";
    if (ifc.T() && pmbCP != null) {
      CP info = Cr.r(pmbCP, ifc.w);
      if (info != null && info.S != null)
        value = "" + info.S;
    }
    return value;
  }

  //get the data type of the column
  private static String GetColumnDataType(sK column, PMb<PUQ> columns) {
    // Returns "" when no schema column matches, and FormatValue then leaves values of such columns
    // unchanged.
    String data_source_datatype = "";
    foreach (PUQ col in columns)
    {
      if (col.IU("ColumnName") != null && PQr.SS(col.IU("ColumnName"), column.f))
      {
        data_source_datatype = col.IU("other:DataSourceDataType");
        if (PgY.rj(data_source_datatype))
          data_source_datatype = Pjf.Y(col.IU("systemdatatype"));

        data_source_datatype = data_source_datatype.ToLower();
        break;
      }
    }

    return data_source_datatype;
  }

  //get the datatypes of the inputs for a function  
  private static String[] GetFunctionInputTypes(sX func, PMb<PUQ> columns) {
    //create array of strings
    String[] args = new String[0];
    // Returns the expected input types by position. A name not listed gets an empty array, so any
    // argument passed to it throws in FormatFunction.
    String function_name = func.f;
    function_name = function_name.ToLower();

    //figure out which function type we have...
    if (function_name.Equals("length") || function_name.Equals("tolower") || function_name.Equals("toupper") || function_name.Equals("trim")) {
      //function with 1 string input
      String[] func_newstack = { "edm.string" };
      args = func_newstack;
    }
    else if (function_name.Equals("substringof") || function_name.Equals("startswith") || function_name.Equals("indexof") || function_name.Equals("endswith")) {
      //function with two string inputs
      String[] func_newstack = { "edm.string", "edm.string" };
      args = func_newstack;
    }
    else if (function_name.Equals("replace")) {
      //replace: expression, find, replace
      String[] func_newstack = { "edm.string", "edm.string", "edm.string" };
      args = func_newstack;
    }
    else if (function_name.Equals("substring")) {
      //substring: expression, start, end
      String[] func_newstack = { "edm.string", "edm.int", "edm.int" };
      args = func_newstack;
    }
    else if (function_name.Equals("concat")) {
      //concat
      String[] func_newstack = { "edm.string", "edm.string" };
      args = func_newstack;
    }
    else if (function_name.Equals("day") || function_name.Equals("hour") || function_name.Equals("minute") || function_name.Equals("month") || function_name.Equals("second") || function_name.Equals("year")) {
      //datetime
      String[] func_newstack = { "edm.datetime" };
      args = func_newstack;
    }
    else if (function_name.Equals("round") || function_name.Equals("floor") || function_name.Equals("ceiling")) {
      //approx number
      String[] func_newstack = { "edm.double" };
      args = func_newstack;
    }
    else if (function_name.Equals("isof")) {
      //special function: expression, type
      String[] func_newstack = { "expression", "type" };
      args = func_newstack;
    }

    return args;
  }

  //get the sql data type of the column being called with our function 
  private static String GetFunctionReturnType(sX func, PMb<PUQ> columns) {
    //get the name of the function being called
    String function_name = func.f;
    // The names are checked in order, so substring matches the first branch and gets edm.boolean.
    // Names that match no branch keep edm.string.
    function_name = function_name.ToLower();
    String data_source_datatype = "edm.string";

    //since all of our sql functions can be broken down into
    //  only 3 different return types, we have to check
    //  what sql function we have vs. what the column described
    //  in the called function actually is...thus the cover all if. 
    if (function_name.Equals("substring") || function_name.Equals("endswith") || function_name.Equals("startswith") || function_name.Equals("isof")) {
      data_source_datatype = "edm.boolean";
    }
    else if (function_name.Equals("length") || function_name.Equals("indexof") || function_name.Equals("day") || function_name.Equals("hour") || function_name.Equals("minute") || function_name.Equals("month") || function_name.Equals("second") || function_name.Equals("year")) {
      data_source_datatype = "edm.int";
    }
    else if (function_name.Equals("replace") || function_name.Equals("substring") || function_name.Equals("tolower") || function_name.Equals("toupper") || function_name.Equals("trim") || function_name.Equals("concat")) {
      data_source_datatype = "edm.string";
    }
    else if (function_name.Equals("round") || function_name.Equals("floor") || function_name.Equals("ceiling")) {
      // The rounding functions take their first argument's column type only when it is edm.double
      // or edm.decimal, and use edm.double in every other case.
      if (func.I.A() > 0 && func.I.yo(0) is sK)
        data_source_datatype = GetColumnDataType( (sK)func.I.yo(0), columns);

      if (!data_source_datatype.Equals("edm.double") && !data_source_datatype.Equals("edm.decimal")) {
        data_source_datatype = "edm.double";
      }
    }

    return data_source_datatype;
  }

  //format datetime and time values
  private static String FormatValue(String value, String data_source_datatype) {
    // Only the lower-case type names edm.datetime and edm.time change the value: it is passed with
    // the pattern to PgY.p. Every other type returns the value unchanged.
    String format = "";
    if (data_source_datatype.Equals("edm.datetime")) {
      format = "yyyy-MM-ddTHH:mm:sszzz";
      value = PgY.p(value, "", format);
    }
    else if (data_source_datatype.Equals("edm.time")) {
      format = "HH:mm:sszzz";
      value = PgY.p(value, "", format);
    }

    return value;
  }

}
}
