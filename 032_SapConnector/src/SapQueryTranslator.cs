/*
 * Turns the WHERE clause of a parsed query into SAP filter properties: one filter string, or
 * parallel CRLF-separated lists of columns, operators and values. Translate chooses the output by
 * property name. The filter string is built by the recursive AppendCondition, which uses column
 * metadata to rename columns, format dates and times, and widen NULL tests to the column's SAP
 * initial value. The three lists come from a static criteria list that CollectCriteria fills on
 * first use. It stays until SAPClearQueryInfo resets it, and any name this class does not produce,
 * or that yields an empty result, is handed to the base translator.
 */
using SapConnector;

namespace SapConnector {
/// <summary>
/// Translates the criteria of a query (SELECT foo FROM Target WHERE bar = 'value') into SAP filter properties.
/// </summary>
internal class SapQueryTranslator: TranslatorCore 
{

    /// <summary>
    /// Adds the SAP specific property names handled by this translator
    /// </summary>
    public override ItemList3<string> GetNames() {
        // The base names are kept, and the six SAP names are added on top.
        ItemList3<string> mapping = base.GetNames();
        mapping.Add("SAPCriteria");
        mapping.Add("SAPQueryOperators");
        mapping.Add("SAPQueryValues");
        mapping.Add("SAPQueryColumns");
        mapping.Add("SAPClearQueryInfo");
        mapping.Add("SAPRawFilter");
        return mapping;
    }

    /// <summary>
    /// Generates SAP query text
    /// </summary>
    public override string Translate(string propertyName, QueryContext query) {
        // Names are compared in lower case, so "SAPCriteria" and "sapcriteria" select the same
        // branch.
        string name = propertyName.ToLower();
        string propertyValue = null;
        if (name.Equals("sapcriteria")) {
            propertyValue = BuildCriteria(query);
        } else if (name.Equals("SAPQueryOperators".ToLower())) {
            // The criteria list is static and built only when null, so the first of the three list
            // properties fills it and the others reuse it. It is shared by every translator
            // instance until SAPClearQueryInfo resets it.
            if(criteria == null) {
                criteria = new ObjectList();
                if(((query.y != null && query.y.u() != null) && query.y.u().bln != null)) {
                    CollectCriteria(query.y.u().bln, query.P);
                }
            }
            propertyValue = GetOperators();
        } else if(name.Equals("SAPQueryValues".ToLower())) {
            if(criteria == null) {
                criteria = new ObjectList();
                if(((query.y != null && query.y.u() != null) && query.y.u().bln != null)) {
                    CollectCriteria(query.y.u().bln, query.P);
                }
            }
            propertyValue = GetValues();
        } else if(name.Equals("SAPQueryColumns".ToLower())) {
            if(criteria == null) {
                criteria = new ObjectList();
                if(((query.y != null && query.y.u() != null) && query.y.u().bln != null)) {
                    CollectCriteria(query.y.u().bln, query.P);
                }
            }
            propertyValue = GetColumns();
        } else if(name.Equals("SAPClearQueryInfo".ToLower())) {
            // Returns an empty string, so the final check hands this name to the base translator
            // as well.
            criteria = null;
            propertyValue = "";
        } else if(name.Equals("SAPCount".ToLower())) {
            propertyValue = "false";
            // Reports "true" as soon as one COUNT function column is found; the non-empty "false"
            // keeps the base translator out of this name.
            if(query.y.u() != null && query.y.u().bll != null) {
                ItemEnumerator<Column> wheres = query.y.u().bll.p();
                try {
                    while(wheres.MoveNext()) {
                        Column w = wheres.Current;
                        if (w.Y == ColumnKind.Function) {
                            ColumnReference p = (ColumnReference) w;
                            if (query.n.functionRegistry.g(p)) {
                                if(((Column) p).q.ToUpper().Equals("COUNT")) {
                                    propertyValue = "true";
                                    break;
                                }
                            }
                        }
                    }
                } finally {
                    if (wheres != null) {
                        ((System.IDisposable) wheres).Dispose();
                    }
                }

            }
        }
        else if(name.Equals("SAPRawFilter".ToLower())) {
            propertyValue = "";
            // Returns the WHERE text as written, cut at GROUP BY, ORDER BY or LIMIT. FindKeyword
            // returns the index of the leading space in " WHERE ", so adding 7 starts just after
            // the keyword and its trailing space. Only one cut is applied, in the order GROUP BY,
            // ORDER BY, LIMIT.
            if(!(query.y.u() == null || query.y.u().bln == null) && query.y.q().ToUpper().IndexOf("WHERE") > -1) {
                string query_string = query.y.q();
                int where_pos = FindKeyword(query.y.q(), "WHERE");
                if(where_pos > -1) {
                    propertyValue = StringHelper.x(query_string, where_pos + 7);
                    int group_by_pos = FindKeyword(propertyValue, "GROUP BY");
                    int order_by_pos = FindKeyword(propertyValue, "ORDER BY");
                    int limit_pos = FindKeyword(propertyValue, "LIMIT");
                    if(query.y.u().G != null && group_by_pos > -1) {
                        propertyValue = StringHelper.p(propertyValue, 0, group_by_pos);
                    }
                    else if(query.y.u().blo != null && order_by_pos > -1) {
                        propertyValue = StringHelper.p(propertyValue, 0, order_by_pos);
                    }
                    else if(limit_pos > -1) {
                        propertyValue = StringHelper.p(propertyValue, 0, limit_pos);
                    }
                }
            }
        }
        // Null or empty results, including a failed BuildCriteria, fall back to the base
        // translator.
        if(propertyValue == null || propertyValue.Length <= 0) {
            propertyValue = base.Translate(propertyName, query);
        }
        return propertyValue;
    }

    /// <summary>
    /// Finds the beginning position of the criteria in the query
    /// </summary>
    private int FindKeyword(string str, string findStr) {
        // Only matches preceded by a space or a newline and followed by a space count, and a match
        // at index 0 is ignored. The search is case-insensitive because both strings are
        // upper-cased.
        int index = -1;
        str = str.ToUpper();
        findStr = findStr.ToUpper();
        if(str.IndexOf(" " + findStr + " ") > 0) {
            index = str.IndexOf(" " + findStr + " ");
        }
        else if(str.IndexOf("\n" + findStr + " ") > 0) {
            index = str.IndexOf("\n" + findStr + " ");
        }
        return index;
    }

    /// <summary>
    /// Builds a string that incorporates the where clause in the query
    /// </summary>
    private string BuildCriteria(QueryContext query) {
        // Any exception while building the filter yields an empty string, which sends SAPCriteria
        // to the base translator.
        try {
            TextBuilder sap_criteria_string = new TextBuilder();
            if(!(query.y == null || query.y.u() == null || query.y.u().bln == null)) {
                ItemList3<ConnectionProperties> columns = query.E;
                AppendCondition(query.y.u().bln, sap_criteria_string, query.P, columns, query.y.u().bll, query);
            }
            return sap_criteria_string.ToString();
        } catch (System.Exception) {
            return "";
        }
    }

    /// <summary>
    /// Recursive method that builds a string that incorporates the where clause in the query
    /// </summary>
    private void AppendCondition(Condition where, TextBuilder sb, ItemList3<CacheParameter> parms, ItemList3<ConnectionProperties> columns, ItemList3<Column> wheres, QueryContext query) {
        // Writes one filter expression for a WHERE subtree into sb, recursing through BinaryFilter
        // nodes. A comparison such as BUDAT IS NULL, with initial value "00000000", becomes (
        // BUDAT IS NULL OR BUDAT = '00000000' ).
        bool setInitVal = false;
        // Initial-value handling is on when initialvaluemode is empty or matches "null", mirroring
        // the mode the reader uses to turn initial values into nulls.
        if(CommonHelpers.IsNullOrEmpty(query.n.GetProperty("initialvaluemode")) || BufferUtil.s("null", query.n.GetProperty("initialvaluemode"))) {
            setInitVal = true;
        }
        if (where is BinaryFilter) {
            BinaryFilter and = (BinaryFilter) where;
            // Each binary node is wrapped in parentheses so nesting is kept. Only And and Or write
            // a connector.
            sb.VJ("( ");
            AppendCondition(and.U, sb, parms, columns, wheres, query);
            sb.VJ(" ");
            switch (and.T) {
                case ConditionOperator.And:
                    sb.VJ("AND ");
                    break;
                case ConditionOperator.Or:
                    sb.VJ("OR ");
                    break;
            }
            AppendCondition(and.A, sb, parms, columns, wheres, query);
            sb.VJ(" )");
        }
        else {
            Comparison comp = (Comparison) where;
            string columnNamePotentiallyProperties = comp.Q.E;
            // The comparison's column name is replaced by q of any query column whose r equals it;
            // if several match, the last one wins.
            ItemEnumerator<Column> qc = wheres.p();
            try {
                while(qc.MoveNext()) {
                    Column check = qc.Current;
                    if(check.r.Equals(columnNamePotentiallyProperties)) {
                        columnNamePotentiallyProperties = check.q;
                    }
                }
            } finally {
                if (qc != null) {
                    ((System.IDisposable) qc).Dispose();
                }
            }
            string columnDataType        = "string";
            string columnInitVal         = "";
            ItemEnumerator<ConnectionProperties> columns_info = columns.p();
            try {
                while(columns_info.MoveNext()) {
                    ConnectionProperties column = columns_info.Current;
                    // The first metadata column whose ColumnName matches supplies the data type, a
                    // replacement Properties name and the initial value. The initial value is
                    // parsed from OTHER the same way RfcTableReader does, and with no match the
                    // type stays "string".
                    if(column.Vi("ColumnName") != null && BufferUtil.s(column.Vi("ColumnName"), columnNamePotentiallyProperties)) {
                        columnDataType = column.Vi("DataType").ToLower();
                        if(!CommonHelpers.IsNullOrEmpty(column.Vi("PROPERTIES"))) {
                            columnNamePotentiallyProperties = column.Vi("PROPERTIES");
                        }
                        string[] otherFields = CommonHelpers.SplitAndTrim(column.Vi("OTHER"), ",");
                        if(otherFields.Length >= 3) {
                            columnInitVal   = otherFields[2];
                            if(columnInitVal.Length > 2) {
                                columnInitVal   = StringHelper.p(columnInitVal, 1, columnInitVal.Length - 1);
                            }
                            if (columnInitVal.EndsWith("...")) {
                                char     letter        = columnInitVal[0];
                                columnInitVal   = "";
                                int      repeatCount   = int.Parse(otherFields[1]);
                                for (int a=0; a < repeatCount; a++) {
                                    columnInitVal   = columnInitVal + letter;
                                }
                            }
                        }
                        break;
                    }
                }
            } finally {
                if (columns_info != null) {
                    ((System.IDisposable) columns_info).Dispose();
                }
            }
            ObjectList filters = new ObjectList();
            // We need to change the IN, NOT IN, and the "=" and "<> / !=" case where the initial value setting is Null...
            if(comp.R.ToUpper().Equals("IN") || comp.R.ToUpper().Equals("NOT IN")) {
                ValueList comp_predicate = (ValueList) comp.blz;
                for(int in_index = 0; in_index < comp_predicate.H(); in_index++) {
                    if((comp_predicate.l(in_index)).e() && parms != null) {
                        CacheParameter parm = TypeMapper.c(parms, (comp_predicate.l(in_index)).E);
                        if(parm != null && parm.L != null) {
                            filters.Add("" + parm.L);
                        }
                    }
                    else {
                        filters.Add((comp_predicate.l(in_index)).E != null?(comp_predicate.l(in_index)).E:"");
                    }
                }
            }
            else {
                filters.Add(comp.blz.E);
                if(comp.blz.e()) {
                    if(parms != null) {
                        CacheParameter parm = TypeMapper.c(parms, comp.blz.E);
                        if(parm != null && parm.L != null) {
                            filters.l(0, "" + parm.L);
                        }
                    }
                }
            }

            // Date and time values are reformatted to SAP's digit form, and any value matching
            // "null" is written as the keyword NULL.
            for (int val_index=0; val_index < filters.w(); val_index++) {
                if (columnDataType.Equals("date")) {
                    filters.l(val_index, FormatDateValue((string) filters.g(val_index))); 
                }
                else if (columnDataType.Equals("time")) {
                    filters.l(val_index, FormatTimeValue((string) filters.g(val_index)));
                } 
                if (BufferUtil.s((string) filters.g(val_index), "null")) {
                    filters.l(val_index, "NULL");
                }
            }

            //We build the SAP string with parenthesis first;
            sb.VJ("( ");
            sb.VJ(columnNamePotentiallyProperties);
            sb.VJ(" ").VJ(comp.R.ToUpper()).VJ(" ");
            string filter_element = "";
            // Several values, or an IN / NOT IN operator, give a parenthesised comma list. A NULL
            // entry is followed by the quoted initial value when initial-value handling is on, for
            // example ( COL IN ( NULL, '00000000' ) ).
            if(filters.w() > 1 || comp.R.ToUpper().Equals("IN") || comp.R.ToUpper().Equals("NOT IN")) {
                sb.VJ("( ");
                for(int filter_count = 0; filter_count < filters.w(); filter_count++) {
                    filter_element = (string) filters.g(filter_count);
                    if(filter_count > 0) {
                        sb.VJ(", ");
                    }
                    if (filter_element.Equals("NULL")) {
                        sb.VJ(filter_element);
                        if (setInitVal && columnInitVal.Length > 0) {
                            sb.VJ(", " + QuoteLiteral(columnInitVal));
                        }
                    }
                    else {
                        sb.VJ(QuoteLiteral(filter_element));
                    }
                }
                sb.VJ(" )");
            }
            else {
                filter_element = (string) filters.g(0);
                // A single NULL widens IS to also match the initial value and narrows IS NOT to
                // exclude it.
                if (BufferUtil.s(filter_element, "null")) {
                    sb.VJ("NULL");
                    if (setInitVal && columnInitVal.Length > 0) {
                        string compOperator = comp.R.ToUpper();
                        if (compOperator.Equals("IS")) {
                            sb.VJ(" OR " + columnNamePotentiallyProperties + " = " + QuoteLiteral(columnInitVal));
                        }
                        else if (compOperator.Equals("IS NOT")) {
                            sb.VJ(" AND " + columnNamePotentiallyProperties + " <> " + QuoteLiteral(columnInitVal));
                        }
                    }
                }
                else {
                    sb.VJ(QuoteLiteral(filter_element));
                    // Comparing with = or <> against the column's initial value also includes or
                    // excludes NULL, since SAP may store either form for an empty field.
                    if (setInitVal && columnInitVal.Length > 0 && filter_element.Equals(columnInitVal)) {
                        string compOperator = comp.R.ToUpper();
                        if (compOperator.Equals("=")) {
                            sb.VJ(" OR " + columnNamePotentiallyProperties + " IS NULL");
                        }
                        else if (compOperator.Equals("<>")) {
                            sb.VJ(" AND " + columnNamePotentiallyProperties + " IS NOT NULL");
                        }
                    }
                }
            }
            sb.VJ(" )");
        }
    }

    /// <summary>
    /// Generates the operators used in the where clause for the query
    /// </summary>
    private static string GetOperators() {
        // Joins the operator of every collected criterion with CRLF, in collection order, so line
        // n lines up with line n of GetColumns and GetValues.
        TextBuilder operatorString = new TextBuilder();
        for(int i = 0; i < criteria.w(); i++) {
            FilterCriterion def = (FilterCriterion) criteria.s(i);
            if (operatorString.f() > 0) {
                operatorString.VJ("\r\n");
            }
            operatorString.VJ(def.Operator);
        }
        string operators = operatorString.ToString();
        return operators;
    }

    /// <summary>
    /// Generates the values for the columns in the where clause for the query
    /// </summary>
    private static string GetValues() {
        // Joins each criterion's Value with CRLF, one line per criterion.
        TextBuilder valueString = new TextBuilder();
        for(int i = 0; i < criteria.w(); i++) {
            FilterCriterion def = (FilterCriterion) criteria.s(i);
            if (valueString.f() > 0) {
                valueString.VJ("\r\n");
            }
            valueString.VJ(def.Value);
        }
        string values = valueString.ToString();
        return values;
    }
    
    /// <summary>
    /// Generates the columns in the where clause for the query
    /// </summary>
    private static string GetColumns() {
        // Joins each criterion's ColumnName with CRLF, one line per criterion.
        TextBuilder columnString = new TextBuilder();
        for(int i = 0; i < criteria.w(); i++) {
            FilterCriterion def = (FilterCriterion) criteria.s(i);
            if (columnString.f() > 0) {
                columnString.VJ("\r\n");
            }
            columnString.VJ(def.ColumnName);
        }
        string values = columnString.ToString();
        return values;
    }

    /// <summary>
    /// Recursive method that builds a lineup of operators, values, and columns 
    /// </summary>
    private static void CollectCriteria(Condition where, ItemList3<CacheParameter> filters) {
        // Both sides of every BinaryFilter are flattened in left-to-right order, whether they are
        // joined by AND or OR, so the lists carry no connectors.
        if (where is BinaryFilter) {
            BinaryFilter and = (BinaryFilter) where;
            CollectCriteria(and.U, filters);
            CollectCriteria(and.A, filters);
        }
        else {
            Comparison comp = (Comparison) where;
            string value = comp.blz.E;
            // Parameter references are replaced by the parameter's value when it has one;
            // otherwise the raw text is kept.
            if(comp.blz.e() && filters != null) {
                CacheParameter parm = TypeMapper.c(filters, comp.blz.E);
                if(parm != null && parm.L != null) {
                    value = "" + parm.L;
                }
            }
            FilterCriterion afilter = new FilterCriterion(comp.Q.E, comp.R, value, value);
            // For LIKE, SQL's % wildcard is rewritten to *, e.g. 'AB%' becomes 'AB*'.
            if(afilter.Operator.ToUpper().Equals("LIKE")) {
                afilter.Value = CommonHelpers.ReplaceIfNotEmpty(afilter.Value, "%", "*");
                afilter.SecondValue = CommonHelpers.ReplaceIfNotEmpty(afilter.SecondValue, "%", "*");
            }
            criteria.Add(afilter);
        }
    }

    private static ObjectList criteria = null;
    /// <summary>
    /// Left-pads one-digit numbers with a zero: 7 gives "07" and 12 gives "12".
    /// </summary>
    private static string Pad(int i) {
        string val;
        if(i > 9) {
            val = "" + i;
        }
        else {
            val = "0" + i;
        }
        return val;
    }

    /// <summary>
    /// Wraps the value in single quotes and doubles embedded quotes, so O'Brien becomes 'O''Brien';
    /// null becomes ''.
    /// </summary>
    private static string QuoteLiteral(string value) {
        if (value == null) {
            return "''";
        }
        return "'" + value.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Rebuilds a parsed date by joining d() with the zero-padded l() and Y() without separators.
    /// If parsing throws, the input is returned unchanged.
    /// </summary>
    private string FormatDateValue(string p1) {
        ConfigValue dt;
        string dateVal;
        try {
            dt = dateParser.s(p1);
            dateVal = dt.d() + Pad(dt.l()) + Pad(dt.Y());
        }
        catch (System.Exception) {
            dateVal = p1;
        }
        return dateVal;
    }

    /// <summary>
    /// Rebuilds a parsed time as three zero-padded parts, B(), s() and x(), without separators. If
    /// parsing throws, the input is returned unchanged.
    /// </summary>
    private string FormatTimeValue(string p1) {
        ConfigValue dt;
        string timeVal;
        try {
            dt = dateParser.s(p1);
            timeVal = Pad(dt.B()) + Pad(dt.s()) + Pad(dt.x());
        }
        catch (System.Exception) {
            timeVal = p1;
        }
        return timeVal;
    }

    /// <summary>
    /// A single parser instance is shared by both formatters of this translator.
    /// </summary>
    private ConfigValue dateParser = new ConfigValue();
}

}
