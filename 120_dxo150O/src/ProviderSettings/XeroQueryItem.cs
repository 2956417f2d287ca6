/*
 * Translates a parsed WHERE clause into a Xero API filter string and records which conditions the
 * API cannot handle. BuildFilterString drives the recursive walk in AppendFilter. Each comparison
 * is skipped, turned into a request parameter, emitted as text, or flagged through
 * unsupportedFilter or clientSideFilter. The flags and hasOr are shared across the walk, and
 * afterwards they decide whether any text is sent and what CanSendQuery and HasOrFilter report.
 * SetSupportEnhancedSql and SetUseUtc must be called before BuildFilterString, since the walk
 * reads them.
 */
using System;
using System.Data;
namespace ProviderSettings
{
    using System;
    
    class XeroQueryItem : QueryItemBase
    {
      /// <summary>
      /// Only meaningful after BuildFilterString. True when no condition was flagged unsupported or
      /// client-side.
      /// </summary>
      public bool CanSendQuery()
      {
        return (this.canSend);
      }
      public bool HasOrFilter()
      {
        return (this.hasOr);
      }
      
      public void SetSupportEnhancedSql(bool enabled)
      {
        this.supportEnhancedSql = enabled;
      }
      public void SetUseUtc(bool enabled)
      {
        this.useUtc = enabled;
      }
      
      /// <summary>
      /// For an AssignmentStatement the value assigned to column is used; for any other node the
      /// WHERE clause is searched. A NULL, missing, ambiguous or empty value comes back as null.
      /// </summary>
      public static string FindFilterValue(QueryNode node, string column)
      {
          string value = null;
          if (node is AssignmentStatement)
          {
              foreach (ColumnAssignment assignment in node.GetAssignments())
              {
                  if (NameEncoder.EqualsIgnoreCase(assignment.GetColumnName(), column))
                  {
                      FilterValue filterValue = assignment.GetExpression().GetValue();
                      if (filterValue.GetKind() == FilterValueKind.Null)
                          value = null;
                      else
                          value = filterValue.AsString("");
                      break;

                  }
              }
          }
          else
              value = FindValueInExpression(node.GetWhere(), column);

          if ((value != null) && (!value.Equals("")))
            return value;
          else
            return null;
      }
      
      /// <summary>
      /// Returns the constant from a single column = constant comparison, null when column is not
      /// mentioned, and "" when it is mentioned without giving one value. That covers another
      /// operator, a non-constant side, both sides of an AND, or anywhere under OR. Example for A:
      /// A = 1 AND B = 2 gives "1"; A = 1 AND A = 2 gives ""; A = 1 OR B = 2 gives "".
      /// </summary>
      private static string FindValueInExpression(QueryExpression expression, string column)
      {
          if (expression == null)
          { return null; }

          if (expression is LogicalExpression)
          {
              LogicalExpression logical = (LogicalExpression)expression;
              string left = FindValueInExpression(logical.GetLeft(), column);
              string right = FindValueInExpression(logical.GetRight(), column);

              if (logical.GetOperator() == LogicalOperator.And)
              {
                  if (left == null)
                      return right;
                  if (right == null)
                      return left;
                  if (left.Equals("") || right.Equals(""))
                      return "";
                  return "";
              }
              else
              {
                  if ((left != null) || (right != null))
                      return "";
                  return null;
              }
          }

          if (expression is ComparisonExpression)
          {
              ComparisonExpression comparison = (ComparisonExpression)expression;
              QueryExpression leftSide = comparison.GetLeft(), rightSide = comparison.GetRight();
              PropertyReference property;
              QueryExpression other;
   
              if (leftSide is PropertyReference)
              {
                  property = (PropertyReference)leftSide;
                  other = rightSide;
              }
              else if (rightSide is PropertyReference)
              {
                  property = (PropertyReference)rightSide;
                  other = leftSide;
              }
              else
                  return null;
              
              string name = property.GetName();
              bool matches = NameEncoder.EqualsIgnoreCase(name, column);
              bool isConstant = other.IsConstant();
              if( matches && isConstant && comparison.GetOperator() == ComparisonOperator.Equal)
              {
                  return other.GetValue().AsString("");
              }
              else if( matches )
              {
                  return "";
              }
              else
                  return null;
              
          }

          return null;
      }
      
      /// <summary>
      /// Only canSend is reset here. hasOr, unsupportedFilter and clientSideFilter keep whatever
      /// earlier calls on the same instance left in them, and canSend ends up false if any
      /// condition was flagged.
      /// </summary>
      public string BuildFilterString(QueryNode node, SchemaMetadata schema, QueryParameters parameters)
      {  
        canSend = true;
        QueryStringBuilder builder = new QueryStringBuilder();
        AppendFilter( node.GetWhere(),builder,  schema, node.GetTableName(),parameters);
        canSend = (!this.unsupportedFilter && !this.clientSideFilter);

        // When an OR is present, any flagged condition means no text is sent at all. Dropping one
        // side of an OR would make the server return fewer rows than the query asks for. Without
        // SupportEnhancedSQL, an unsupported condition together with an OR is an error. Without an
        // OR, the partial text built from the supported AND branches is returned.
        if( this.unsupportedFilter && this.hasOr )
        {
          if( supportEnhancedSql )
            return "";
          throw new XeroException("XeroQueryItemImpl", "The Xero API does not support this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
        }
        if( this.clientSideFilter && this.hasOr )
          return "";
        
        return builder.ToString();
      }
      
      /// <summary>
      /// Consumes a comparison on UpdatedDateUTC, ModifiedAfter or CreatedDateUTC as a request
      /// parameter instead of filter text. It accepts &gt; or &gt;=, and also = for ModifiedAfter.
      /// The parameter is modifiedafter for the Journals table and updateddateutc otherwise, and
      /// nothing is consumed once an OR has been seen. CreatedDateUTC also sets unsupportedFilter,
      /// so canSend turns false even though the parameter is set.
      /// </summary>
      private bool ApplyModifiedFilter(PropertyReference property, QueryExpression valueExpression, ComparisonOperator op, string table, QueryParameters parameters)
      {
          string name = property.GetName();
          bool isDateColumn = NameEncoder.EqualsIgnoreCase(name,"UpdatedDateUTC") || NameEncoder.EqualsIgnoreCase(name,"ModifiedAfter") || NameEncoder.EqualsIgnoreCase(name,"CreatedDateUTC");
          bool isSupportedOperator = ( (NameEncoder.EqualsIgnoreCase(name,"ModifiedAfter") && op == ComparisonOperator.Equal) || (op == ComparisonOperator.GreaterThan) || (op == ComparisonOperator.GreaterOrEqual) );

          FilterValue filterValue = valueExpression.GetValue();          
          string value = (filterValue.GetKind() == FilterValueKind.Null) ? null : filterValue.AsString("");
          if (isDateColumn && !this.hasOr && isSupportedOperator)
          {
              if (NameEncoder.EqualsIgnoreCase(name, "CreatedDateUTC"))
                  this.unsupportedFilter = true;
              if (NameEncoder.EqualsIgnoreCase(table, "Journals"))
              {                   
                  parameters.Set("modifiedafter", value);
              }
              else
              {                                    
                  parameters.Set("updateddateutc", value);
              }
              return true;
          }
          return false;

      }
      
      /// <summary>
      /// Only Journals.PaymentsOnly with = and no OR becomes the PaymentsOnly parameter, sent as
      /// "true" or "false". The conversion runs before the operator and OR checks, so an
      /// unconvertible value throws even when the comparison would not be consumed. A NULL value is
      /// never consumed.
      /// </summary>
      private bool ApplyPaymentsOnlyFilter(PropertyReference property, QueryExpression valueExpression, ComparisonOperator op, string table, QueryParameters parameters)
      {
      
          string name = property.GetName();
          
          if (!(NameEncoder.EqualsIgnoreCase(table, "Journals") && NameEncoder.EqualsIgnoreCase(name, "PaymentsOnly")))
              return false;
          bool isEqual = (op == ComparisonOperator.Equal);
          FilterValue filterValue = valueExpression.GetValue();
          if (filterValue.GetKind() == FilterValueKind.Null)
              return false;
          string value;
          try
          {
              value = (filterValue.AsBool(false) ? "true" : "false");
          }
          catch (Exception ex)
          {
              throw new XeroException("Xero", "Could not convert PaymentsOnly filter to boolean: " + NameEncoder.GetMessage(ex), ex);

          }
          if (!this.hasOr && isEqual)
          {
              parameters.Set("PaymentsOnly", value);
              return true;
          }
          return false;
      }
      
      /// <summary>
      /// Journals.offset with =, &gt; or &gt;= and no OR sets the offset parameter. The first such
      /// comparison wins because an offset that is already set is kept, yet later ones are still
      /// reported as consumed.
      /// </summary>
      private bool ApplyOffsetFilter(PropertyReference property, QueryExpression valueExpression, ComparisonOperator op, string table, QueryParameters parameters)
      {
          string name = property.GetName();
          
          bool isOffset = (NameEncoder.EqualsIgnoreCase(table, "Journals") && NameEncoder.EqualsIgnoreCase(name, "offset"));
          bool isSupportedOperator = (op == ComparisonOperator.Equal || op == ComparisonOperator.GreaterThan || op == ComparisonOperator.GreaterOrEqual);
          FilterValue filterValue = valueExpression.GetValue();
          string value = (filterValue.GetKind() == FilterValueKind.Null) ? null : filterValue.AsString("");

          if (isOffset && !this.hasOr && isSupportedOperator)
          {
              if (NameEncoder.IsNullOrEmpty(parameters.Get("offset")))
              {                   
                  parameters.Set("offset", value);
              }
              return true;
          }
          return false;

      }
      
      /// <summary>
      /// Each logical child builds into its own builder, so the parent can see which sides produced
      /// text before joining them.
      /// </summary>
      private void AppendFilter(QueryExpression expression, QueryStringBuilder builder, SchemaMetadata schema, String table, QueryParameters parameters)
      {
          if (expression == null)
          {
              return;
          }          
          
          if (expression is LogicalExpression)
          {
              LogicalExpression logical = (LogicalExpression)expression;
              // hasOr is set before the children are visited. Every comparison under or after an
              // OR sees it, but one visited earlier to its left does not: in A AND (B OR C), A may
              // still become a parameter.
              this.hasOr = this.hasOr || (logical.GetOperator() == LogicalOperator.Or);
              QueryStringBuilder leftBuilder = new QueryStringBuilder();
              QueryStringBuilder rightBuilder = new QueryStringBuilder();
              AppendFilter(logical.GetLeft(), leftBuilder, schema, table, parameters);
              AppendFilter(logical.GetRight(), rightBuilder, schema, table, parameters);

              // A side that produced no text is dropped along with its operator, so "A AND
              // unsupported" sends just "(A)" and leaves the rest to local filtering.
              if (leftBuilder.GetLength() > 0)
                builder.Append("(").Append(leftBuilder.ToString()).Append(")");
              if ((leftBuilder.GetLength() > 0) && (rightBuilder.GetLength() > 0))
              {
                  switch (logical.GetOperator())
                  {
                      case LogicalOperator.And: // AND
                          builder.Append(" AND ");
                          break;
                      case LogicalOperator.Or: //OR
                          builder.Append(" OR ");
                          break;
                  }
              }
              if (rightBuilder.GetLength() > 0)
                builder.Append("(").Append(rightBuilder.ToString()).Append(")");
                
              return;
          }
          if (expression is ComparisonExpression)
          {
              ComparisonExpression comparison = (ComparisonExpression)expression;
              QueryExpression leftSide = comparison.GetLeft(), rightSide = comparison.GetRight();              
              PropertyReference property;
              QueryExpression valueExpression;
              
              // A comparison with no column reference on either side emits nothing and sets no
              // flag.
              if (leftSide is PropertyReference)
              {
                  property = (PropertyReference)leftSide;
                  valueExpression = rightSide;
              }
              else if (rightSide is PropertyReference)
              {
                  property = (PropertyReference)rightSide;
                  valueExpression = leftSide;
              }
              else
                 return;

              // Column-to-column comparisons and non-constant values are flagged unsupported and
              // emit nothing.
              if (valueExpression is PropertyReference || !valueExpression.IsConstant())
              {
                this.unsupportedFilter = true;
                return;
              }
                            
              string columnName = property.GetName();
                            
              bool isParameterFilter = false;
              
              // Column metadata is read before the TenantId check. The xPath defaults to the
              // column name, and "/" becomes ".", so "Contact/Name" turns into "Contact.Name".
              int columnIndex = schema.GetColumnIndex(columnName);
              int columnType = schema.GetColumnType(columnIndex);
              bool isRequired = NameEncoder.ToBool(schema.GetColumnProperty(columnIndex, "info:Required"), false);
              bool isXeroId = NameEncoder.ToBool(schema.GetColumnProperty(columnIndex, "other:xeroId"), false);
              string path = NameEncoder.DefaultIfEmpty(schema.GetColumnProperty(columnIndex, "other:xPath"), columnName).Replace("/",".");
              // TenantId conditions produce neither text nor a flag. Id and other:xeroId columns
              // are flagged unsupported and emit nothing.
              if (NameEncoder.EqualsIgnoreCase(columnName, "TenantId"))
              {
                  return;
              }
              else if (NameEncoder.EqualsIgnoreCase(columnName, "Id")) {
                this.unsupportedFilter = true;
              }
              else if (isXeroId) {
                this.unsupportedFilter = true;
              }
              else
              {
                  // Columns listed in ParameterFilterColumns, keyed as "Table:Column", are flagged
                  // unsupported up front. Conditions on paths containing LineItems or JournalLines
                  // are flagged and emit nothing.
                  if (NameEncoder.IndexOf(ParameterFilterColumns, table + ":" + columnName) >= 0)
                  {
                      this.unsupportedFilter = true;
                      isParameterFilter = true;
                  }
                  if (path.Contains("LineItems") ||  path.Contains("JournalLines")) {
                      this.unsupportedFilter = true;
                  }
                  else
                  {
                      ComparisonOperator op = comparison.GetOperator();
                      // When a helper returns true it has consumed the comparison as a request
                      // parameter, so no text is emitted for it.
                      if (ApplyModifiedFilter(property, valueExpression, op, table, parameters))
                          return;
                      if (ApplyPaymentsOnlyFilter(property, valueExpression, op, table, parameters))
                          return;
                      if (ApplyOffsetFilter(property, valueExpression, op, table, parameters))
                        return;

                      FilterValue filterValue = valueExpression.GetValue();
                      string value = (filterValue.GetKind() == FilterValueKind.Null) ? null : filterValue.AsString("");
                      
                      QueryStringBuilder condition = new QueryStringBuilder();
                      
                      // Optional columns get a non-null guard. Example: optional Name with Name =
                      // 'Acme' yields ((Name!=null) AND (Name=="Acme")), while a required Name
                      // yields (Name=="Acme").
                      if (!isRequired)
                          condition.Append("(").Append(path).Append("!=null) AND (");
                      
                      condition.Append(path);
                      
                      bool unsupportedOperator = false;
                       
                      switch (op)
                      {
                          case ComparisonOperator.Equal:
                          case ComparisonOperator.DoubleEqual:
                              condition.Append("==");
                              break;
                          case ComparisonOperator.NotEqual:
                          case ComparisonOperator.LessGreater:
                              condition.Append("!=");
                              break;
                          case ComparisonOperator.GreaterThan:
                              condition.Append(">");
                              break;
                          case ComparisonOperator.LessThan:
                              condition.Append("<");
                              break;
                          case ComparisonOperator.GreaterOrEqual:
                              condition.Append(">=");
                              break;
                          case ComparisonOperator.LessOrEqual:
                              condition.Append("<=");
                              break;
                          // Any other operator, LIKE included, is flagged unsupported and writes
                          // no operator text. LIKE still carries on below, where FormatStringValue
                          // supplies the whole method-call suffix.
                          default:
                              this.unsupportedFilter = true;
                              unsupportedOperator = true;
                              break;
                      }
                      
                      // A listed parameter column under an OR, or with an unusable operator, is
                      // dropped when SupportEnhancedSQL is on and is an error otherwise. With =,
                      // types 16 and 6 put the value into the parameter path + "Value" (type 6 as
                      // yyyy-MM-dd), and no text is emitted. Other operators fall through and emit
                      // filter text as well.
                      if (isParameterFilter)
                      {
                          if (this.hasOr || unsupportedOperator)
                          {
                              if (supportEnhancedSql)
                              {
                                  return;
                              }
                              throw new XeroException("XeroQueryItemImpl", "The Xero API does support not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
                          }
                          if (op == ComparisonOperator.Equal)
                          {
                              if (columnType == 16)
                              {
                                  parameters.Set(path + "Value", value);
                              }
                              else if (columnType == 6)
                              {
                                  parameters.Set(path + "Value", NameEncoder.FormatDate(value, "yyyy-MM-dd"));
                              }
                              return;
                          }
                      }
                          
                      // Apart from LIKE, an unsupported operator emits nothing.
                      if (unsupportedOperator && op != ComparisonOperator.Like)
                          return;

                      // A dotted path is never sent. It becomes a client-side filter, or an error
                      // without SupportEnhancedSQL.
                      if (path.Contains("."))
                      {
                          if(supportEnhancedSql)
                            clientSideFilter = true;
                          else
                            throw new XeroException("XeroQueryItemImpl", "The Xero API does not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
                      }
                      else
                      {
                          // Type 16 goes through FormatStringValue, types 6 and 5 through
                          // FormatDateTime, and type 3 becomes a true/false literal. Any other
                          // type uses the value's own literal form.
                          if (columnType == 16)
                          {
                              // A null result means the LIKE pattern has no service equivalent, or
                              // the value was NULL or holds a double quote.
                              String stringFilter = FormatStringValue(value, op);
                              if (stringFilter == null) {
                                  if(supportEnhancedSql)
                                  {
                                    clientSideFilter = true;
                                    return;
                                  }
                                  throw new XeroException("XeroQueryItemImpl", "The Xero API does not this filter. To perform client side filtering, enable the SupportEnhancedSQL property");
                              }
                              condition.Append(stringFilter);
                          }
                          else if (columnType == 6 || columnType == 5)
                          {
                              condition.Append(FormatDateTime(value));
                          }
                          else if (columnType == 3)
                          {
                              bool boolValue = NameEncoder.ToBool(value, false);
                              condition.Append((boolValue ? "true" : "false"));
                          }
                          else
                          {
                              condition.Append(filterValue.ToLiteral());
                          }
                          if (!isRequired)
                              condition.Append(")");                 
                          builder.Append("(").Append(condition.ToString()).Append(")");
                      }
                                        
                  }
              }

          }
          else
          {
              this.unsupportedFilter = true;
          }
           
      }
      
      /// <summary>
      /// Table:Column pairs whose equality conditions are sent as request parameters named after
      /// the column path plus "Value", rather than as filter text.
      /// </summary>
      static readonly String[] ParameterFilterColumns = { "Invoices:InvoiceNumber", "Invoices:ContactId", "Invoices:Status", "Invoices:InvoiceId", "Contacts:ContactId", "PurchaseOrders:Status", "PurchaseOrders:Date", "Assets:AssetStatus", "Quotes:ContactId", "Quotes:Status", "Quotes:QuoteNumber", "BudgetLines:DateFrom", "BudgetLines:DateTo" };

      /// <summary>
      /// Returns the text that follows the column path. Non-LIKE values are just quoted. For LIKE,
      /// every % is removed and the original wildcard placement picks the form: %Acme% gives
      /// .contains("Acme"), %Acme gives .endsWith("Acme"), Acme% gives .startsWith("Acme"), and no
      /// wildcard gives =="Acme". A % strictly inside the text, or any _ or [, gives null.
      /// </summary>
      private static string FormatStringValue(string value, ComparisonOperator op)
      {
          if (value == null || value.Contains("\""))
              return null;
          
          if (op == ComparisonOperator.Like)
          {
              bool startsWithWildcard = value.StartsWith("%");
              bool endsWithWildcard = value.EndsWith("%");
              // The search starts at index 1 so a leading % does not count as inner. Example:
              // "%Ac%me" finds index 3, which is below the last index 5, so it is inner.
              int innerIndex = value.IndexOf("%", 1);
              bool hasInnerWildcard = (innerIndex >= 1) && (innerIndex < value.Length - 1);
              bool hasOtherPattern = value.Contains("_") || value.Contains("[");
              value = NameEncoder.ReplaceAll(value, "%", "");
              if (hasInnerWildcard || hasOtherPattern) {
                  value = null;
              }    
              else if (startsWithWildcard && endsWithWildcard){
                  value = ".contains(\"" + value + "\")";
              }    
              else if (startsWithWildcard)
              {
                  value = ".endsWith(\"" + value + "\")";
              }
              else if (endsWithWildcard)
              {
                  value = ".startsWith(\"" + value + "\")";
              }
              else
              {
                  value = "==\"" + value + "\"";
              }
          }
          else
          {
              value = "\"" + value + "\"";
          }

          return value;
      }
      
      /// <summary>
      /// Parses text using useUtc and renders it as DateTime.Parse("...") in the
      /// yyyy-MM-dd'T'HH:mm:ss.fff'Z' pattern. A parse failure is rethrown with the offending text
      /// in the message.
      /// </summary>
      private string FormatDateTime(string text)
      {
          DateTimeParser parsed = null;  
          try
          {
              parsed = DateTimeParser.Parse(text, useUtc, true);
          }
          catch (XeroException)
          {
              throw new XeroException("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + text + ")");
          }

          String result = "DateTime.Parse(\"" + parsed.Format("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", true) + "\")";

          return result;
      }
      
      /// <summary>
      /// Defaults to true. Unless SetSupportEnhancedSql(false) is called, an unsupported condition
      /// under OR, a dotted path or an inexpressible LIKE is flagged or dropped instead of
      /// throwing.
      /// </summary>
      private bool supportEnhancedSql = true;
      private bool canSend = true;
      private bool unsupportedFilter = false; //warning, we are now using this to infer that the filter is not supported by the API, not that it is filtered record by record (Non atomic)
      /// <summary>
      /// Set once any OR is visited and never cleared during the walk. It blocks parameter
      /// extraction for later comparisons and makes BuildFilterString discard the text when
      /// anything was flagged.
      /// </summary>
      private bool hasOr = false;
      /// <summary>
      /// Set instead of throwing when SupportEnhancedSQL is on and a dotted path or string
      /// condition can't be expressed. Like unsupportedFilter, it makes canSend false.
      /// </summary>
      private bool clientSideFilter = false;
      /// <summary>
      /// Passed to DateTimeParser.Parse in FormatDateTime.
      /// </summary>
      private bool useUtc = false; 
      
    }
}
