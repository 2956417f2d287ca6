/*
 * Translates a parsed SQL statement into Marketo request fragments for four keywords: REST and
 * SOAP filter strings, and REST and SOAP lists of attributes to return. Translate tries these
 * keywords first and defers to the base class whenever the result is null or empty. AddRestFilter
 * and AddSoapFilter walk the WHERE tree recursively and collect filters into a map keyed by column
 * and operator, which TranslateKeyword then joins with semicolons. Column metadata (ColumnName,
 * DataType, other:xPath, other:Filterable, other:filterOnly) from context.Columns decides the
 * filter names, the value formatting and which columns may be filtered or returned.
 */
using System;

namespace MarketoConnector
{
  class FilterQueryBuilder : FilterQueryBase
  {
    /// <summary>
    /// Extends the base keyword list so that the four keywords handled here are recognised
    /// alongside the inherited ones.
    /// </summary>
    public override ItemList<string> GetKeywords()
    {
      ItemList<string> keywords;
      keywords = base.GetKeywords();
      keywords.Add(WhereKeyword);
      keywords.Add(IncludeAttributesKeyword);
      keywords.Add(SoapWhereKeyword);
      keywords.Add(SoapIncludeAttributesKeyword);
      return keywords;
    }
    public override string Translate(string keyword, QueryContext context)
    {
      string result;
      result = this.TranslateKeyword(keyword, context);
      // An empty string from TranslateKeyword means "not handled or nothing produced", so the base
      // translation gets the same keyword.
      if (result == null || result.Length == 0)
        result = base.Translate(keyword, context);
      return result;
    }
    private string TranslateKeyword(string keyword, QueryContext context)
    {
      ItemList<JsonResponse> columns;
      JsonPathMap filters;
      StringAccumulator text;
      KeyEnumerator keys;
      string key;
      ParameterMap<string, int> columnIndexes;
      int index;
      ItemList<SelectColumn> selected;
      columns = context.Columns;
      // For the REST filter, a SELECT's WHERE clause is used if there is one; otherwise a modify
      // statement's WHERE clause is used.
      if (StringHelper.EqualsIgnoreCase(keyword, WhereKeyword))
      {
        filters = new JsonPathMap();
        if (context.Statement != null && context.Statement.GetSelectStatement() != null && context.Statement.GetSelectStatement().WhereClause != null)
          this.AddRestFilter(context.Statement.GetSelectStatement().WhereClause, filters, context.Parameters, columns);
        else if (context.Statement != null && context.Statement.GetModifyStatement() != null && context.Statement.GetModifyStatement().WhereClause != null)
          this.AddRestFilter(context.Statement.GetModifyStatement().WhereClause, filters, context.Parameters, columns);
        text = new StringAccumulator();
        keys = filters.GetKeys();
        while (keys.HasMoreElements())
        {
          key = (string)keys.NextElement();
          if (text.GetLength() > 0)
            text.Append(";");
          // Each entry is the key with its value appended directly, e.g. key "id[=]" with value
          // "1,2" gives "id[=]1,2", and entries are separated by ";".
          text.Append(key).Append(filters.Get(key));
        }
        // With no filters nothing is returned here, so control reaches the final empty return and
        // Translate falls back to the base class.
        if (text.GetLength() > 0)
          return text.ToString();
      }
      else if (StringHelper.EqualsIgnoreCase(keyword, IncludeAttributesKeyword))
      {
        if (context.Statement != null && context.Statement.GetSelectStatement() != null && context.Statement.GetSelectStatement().SelectColumns != null)
        {
          columnIndexes = new ParameterMap<string, int>();
          // Lower-cased column names map to their metadata index, so selected names match
          // regardless of case.
          for (index = 0; index < columns.GetCount(); index++)
            columnIndexes.Put(columns.Get(index).GetAttribute("ColumnName").ToLower(), index);
          text = new StringAccumulator();
          selected = context.Statement.GetSelectStatement().SelectColumns;
          for (index = 0; index < selected.GetCount(); index++)
          {
            // Selected names that have no metadata column are silently left out of the list.
            if (columnIndexes.ContainsKey(selected.Get(index).Name.ToLower()))
            {
              // Columns flagged other:filterOnly may appear in WHERE but are never requested as
              // returned attributes.
              if (!StringSplitter.ToBoolean(columns.Get(columnIndexes.Get(selected.Get(index).Name.ToLower())).GetAttribute("other:filterOnly"), false))
              {
                if (text.GetLength() > 0)
                  text.Append(",");
                text.Append(selected.Get(index).Name);
              }
            }
          }
          // When no selected column qualifies, "*" is returned, so this keyword never falls back
          // to the base class once SelectColumns exists.
          if (text.GetLength() == 0)
            text.Append("*");
          return text.ToString();
        }
      }
      else if (StringHelper.EqualsIgnoreCase(keyword, SoapWhereKeyword))
      {
        filters = new JsonPathMap();
        // The SOAP filter reads only a SELECT's WHERE clause; modify statements produce no SOAP
        // filter.
        if (context.Statement != null && context.Statement.GetSelectStatement() != null && context.Statement.GetSelectStatement().WhereClause != null)
          this.AddSoapFilter(context.Statement.GetSelectStatement().WhereClause, filters, context.Parameters, columns);
        text = new StringAccumulator();
        keys = filters.GetKeys();
        while (keys.HasMoreElements())
        {
          key = (string)keys.NextElement();
          if (text.GetLength() > 0)
            text.Append(";");
          text.Append(key).Append(filters.Get(key));
        }
        if (text.GetLength() > 0)
          return text.ToString();
      }
      else if (StringHelper.EqualsIgnoreCase(keyword, SoapIncludeAttributesKeyword))
      {
        if (context.Statement != null && context.Statement.GetSelectStatement() != null && context.Statement.GetSelectStatement().SelectColumns != null)
        {
          text = new StringAccumulator();
          selected = context.Statement.GetSelectStatement().SelectColumns;
          // Unlike the REST list, every selected name is passed through without metadata checks,
          // and the names are joined with ";" rather than ",".
          for (index = 0; index < selected.GetCount(); index++)
          {
            if (index > 0)
              text.Append(";");
            text.Append(selected.Get(index).Name);
          }
          return text.ToString();
        }
      }
      return "";
    }
    /// <summary>
    /// Recursively validates a WHERE tree and adds one map entry per distinct column and operator,
    /// merging repeated keys by appending the new value after a comma.
    /// </summary>
    private void AddRestFilter(ExpressionNode node, JsonPathMap filters, ItemList<QueryParameter> parameters, ItemList<JsonResponse> columns)
    {
      LogicalExpression logical;
      ExpressionNode leftLeaf;
      ExpressionNode rightLeaf;
      string leftName, rightName, leftOperator, rightOperator;
      ConditionExpression condition;
      string name, xPath, dataType, columnName, op, value, key, existing;
      JsonResponse column;
      ItemEnumerator<JsonResponse> enumerator;
      if (node == null)
        return;
      if (node is LogicalExpression)
      {
        logical = (LogicalExpression)node;
        // The left subtree is added before the pair check and the right subtree after it, so map
        // entries follow the order of the conditions in the clause.
        this.AddRestFilter(logical.Left, filters, parameters, columns);
        leftLeaf = logical.Left;
        // Finds the rightmost condition of the left side and the leftmost condition of the right
        // side, the two conditions that sit next to each other across this operator.
        while (leftLeaf is LogicalExpression)
          leftLeaf = ((LogicalExpression)leftLeaf).Right;
        leftName = ((ConditionExpression)leftLeaf).Column.Name;
        rightLeaf = logical.Right;
        while (rightLeaf is LogicalExpression)
          rightLeaf = ((LogicalExpression)rightLeaf).Left;
        rightName = ((ConditionExpression)rightLeaf).Column.Name;
        switch (logical.Operator)
        {
          case LogicalOperator.And:
            // AND on one column is allowed only for distinct non-equality operators: "x > 1 AND x
            // < 5" passes, while "x = 1 AND x > 2" or "x > 1 AND x > 2" throws.
            if (leftName.ToLower().Equals(rightName.ToLower()))
            {
              leftOperator = ((ConditionExpression)leftLeaf).Operator;
              rightOperator = ((ConditionExpression)rightLeaf).Operator;
              if (leftOperator.Equals(rightOperator) || leftOperator.Equals("=") || rightOperator.Equals("="))
                throw new ConnectorException("MarketoQueryItemImpl", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + leftName + " AND " + rightName);
            }
            break;
          case LogicalOperator.Or:
            // OR is allowed only on a single column, e.g. "id = 1 OR id = 2", which later merges
            // into the value "1,2" under key "id[=]".
            if (!leftName.ToLower().Equals(rightName.ToLower()))
              throw new ConnectorException("MarketoQueryItemImpl", "Invalid use of OR operator.  An OR cannot be performed on different columns: " + leftName + " OR " + rightName);
            break;
          default:
            throw new ConnectorException("MarketoQueryItemImpl", "Invalid logical operator.  Only the AND and OR operators are supported.");
        }
        this.AddRestFilter(logical.Right, filters, parameters, columns);
        return;
      }
      condition = (ConditionExpression)node;
      name = condition.Column.Name;
      dataType = "string";
      // Looks up the condition's column case-insensitively; if no column matches, the SQL name and
      // the string data type are kept.
      enumerator = columns.GetItemEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          column = enumerator.Current;
          columnName = column.GetAttribute("ColumnName");
          if (StringHelper.EqualsIgnoreCase(columnName, name))
          {
            // Filtering on a matched column needs other:Filterable to be true; a missing attribute
            // counts as false.
            if (!StringSplitter.ToBoolean(column.GetAttribute("other:Filterable"), false))
              throw new ConnectorException("MarketoQueryItemImpl", "The Marketo API does not support filtering results on " + name + ".");
            xPath = StringSplitter.DefaultIfNull(column.GetAttribute("other:xPath"), "");
            // When the xPath has a '/' after its first character, the substring starts at its last
            // '/'; otherwise the start is 0, and a non-empty result replaces the column name.
            xPath = StringHelper.Substring(xPath, xPath.IndexOf('/') > 0 ? xPath.LastIndexOf('/') : 0);
            if (xPath.Length > 0)
              name = xPath;
            else
              name = columnName;
            dataType = column.GetAttribute("DataType").ToLower();
            break;
          }
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable)enumerator).Dispose();
      }
      op = condition.Operator;
      // REST filters accept only "=" or IN, except that a column whose resolved name is
      // activitydate also accepts ">" and ">=".
      if (!(name.ToLower().Equals("activitydate") && (op.Equals(">") || op.Equals(">="))))
      {
        if (!op.Equals("=") && !op.ToUpper().Equals("IN"))
          throw new ConnectorException("MarketoQueryItemImpl", "Invalid condition (" + op + ") for: " + name + ".");
      }
      if (dataType.Equals("datetime"))
        value = FormatDateTime(condition, parameters);
      else
        value = ValueFormatter.FormatValue(condition, parameters);
      // An IN list has its parentheses and both kinds of quote removed and is then filed under
      // "=", so "a IN ('1','2')" and "a = 3" share key "a[=]".
      if (op.ToUpper().Equals("IN"))
      {
        value = StringSplitter.Replace(value, "(", "");
        value = StringSplitter.Replace(value, ")", "");
        value = StringSplitter.Replace(value, "'", "");
        value = StringSplitter.Replace(value, "\"", "");
        op = "=";
      }
      key = name;
      // The name cookies is filed under the key cookie.
      if (key.ToLower().Equals("cookies"))
        key = "cookie";
      key = key + "[" + op + "]";
      // The existing entry is removed before the merged value is put back, so each key appears
      // only once.
      if (filters.ContainsKey(key))
      {
        existing = (string)filters.Get(key);
        filters.Remove(key);
        filters.Put(key, existing + "," + value);
      }
      else
        filters.Put(key, value);
    }
    /// <summary>
    /// Recursively builds SOAP filters with the same AND and OR rules as the REST variant, but with
    /// no Filterable check and no limit on operators.
    /// </summary>
    private void AddSoapFilter(ExpressionNode node, JsonPathMap filters, ItemList<QueryParameter> parameters, ItemList<JsonResponse> columns)
    {
      LogicalExpression logical;
      ExpressionNode leftLeaf;
      ExpressionNode rightLeaf;
      string leftName, rightName, leftOperator, rightOperator;
      ConditionExpression condition;
      string name, xPath, dataType, columnName, op, tag, value, key, existing;
      JsonResponse column;
      ItemEnumerator<JsonResponse> enumerator;
      if (node == null)
        return;
      if (node is LogicalExpression)
      {
        logical = (LogicalExpression)node;
        this.AddSoapFilter(logical.Left, filters, parameters, columns);
        leftLeaf = logical.Left;
        while (leftLeaf is LogicalExpression)
          leftLeaf = ((LogicalExpression)leftLeaf).Right;
        leftName = ((ConditionExpression)leftLeaf).Column.Name;
        rightLeaf = logical.Right;
        while (rightLeaf is LogicalExpression)
          rightLeaf = ((LogicalExpression)rightLeaf).Left;
        rightName = ((ConditionExpression)rightLeaf).Column.Name;
        switch (logical.Operator)
        {
          case LogicalOperator.And:
            if (leftName.ToLower().Equals(rightName.ToLower()))
            {
              leftOperator = ((ConditionExpression)leftLeaf).Operator;
              rightOperator = ((ConditionExpression)rightLeaf).Operator;
              if (leftOperator.Equals(rightOperator) || leftOperator.Equals("=") || rightOperator.Equals("="))
                throw new ConnectorException("MarketoQueryItemImpl", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + leftName + " AND " + rightName);
            }
            break;
          case LogicalOperator.Or:
            if (!leftName.ToLower().Equals(rightName.ToLower()))
              throw new ConnectorException("MarketoQueryItemImpl", "Invalid use of OR operator.  An OR cannot be performed on different columns: " + leftName + " OR " + rightName);
            break;
          default:
            throw new ConnectorException("MarketoQueryItemImpl", "Invalid logical operator.  Only the AND and OR operators are supported.");
        }
        this.AddSoapFilter(logical.Right, filters, parameters, columns);
        return;
      }
      condition = (ConditionExpression)node;
      name = condition.Column.Name;
      dataType = "string";
      enumerator = columns.GetItemEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          column = enumerator.Current;
          columnName = column.GetAttribute("ColumnName");
          if (StringHelper.EqualsIgnoreCase(columnName, name))
          {
            xPath = StringSplitter.DefaultIfNull(column.GetAttribute("other:xPath"), "");
            xPath = StringHelper.Substring(xPath, xPath.IndexOf('/') > 0 ? xPath.LastIndexOf('/') : 0);
            if (xPath.Length > 0)
              name = xPath;
            else
              name = columnName;
            dataType = column.GetAttribute("DataType").ToLower();
            break;
          }
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable)enumerator).Dispose();
      }
      op = condition.Operator;
      // Operators map to tags by case-sensitive comparison, and any other operator, including "="
      // and IN, falls through to <EQ>; e.g. "email = 'x'" gives key "email<EQ>".
      if (op.Equals("!="))
        tag = "<NE>";
      else if (op.Equals("<"))
        tag = "<LT>";
      else if (op.Equals("<="))
        tag = "<LE>";
      else if (op.Equals(">"))
        tag = "<GT>";
      else if (op.Equals(">="))
        tag = "<GE>";
      else if (op.Equals("LIKE"))
        tag = "<LIKE>";
      else
        tag = "<EQ>";
      // Values are also formatted as datetimes when the resolved name ends with UpdatedAt or
      // CreatedAt, whatever the declared data type.
      if (dataType.Equals("datetime") || name.EndsWith("UpdatedAt") || name.EndsWith("CreatedAt"))
        value = FormatDateTime(condition, parameters);
      else
        value = ValueFormatter.FormatValue(condition, parameters);
      key = name + tag;
      // Repeated SOAP keys merge with "|" rather than the "," used by REST filters.
      if (filters.ContainsKey(key))
      {
        existing = (string)filters.Get(key);
        filters.Remove(key);
        filters.Put(key, existing + "|" + value);
      }
      else
        filters.Put(key, value);
    }
    /// <summary>
    /// Formats the condition's value as text, reparses it as a date and reformats it; a parse
    /// failure becomes an error that quotes the offending text.
    /// </summary>
    private static string FormatDateTime(ConditionExpression condition, ItemList<QueryParameter> parameters)
    {
      string text;
      DateParser date;
      text = ValueFormatter.FormatValue(condition, parameters);
      date = null;
      try
      {
        date = DateParser.Parse(text);
      }
      catch (ConnectorException)
      {
        throw new ConnectorException("MarketoQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + text + ")");
      }
      return date.Format("");
    }
    /// <summary>
    /// Keyword names are compared case-insensitively in TranslateKeyword.
    /// </summary>
    private static string WhereKeyword = "Where";
    private static string IncludeAttributesKeyword = "IncludeAttributes";
    private static string SoapWhereKeyword = "SOAPWhere";
    private static string SoapIncludeAttributesKeyword = "SOAPIncludeAttributes";
  }
}
