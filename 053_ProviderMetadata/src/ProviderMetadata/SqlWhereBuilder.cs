/*
 * Translates a filter tree into SQL WHERE text, starting from rootNode in ToString.
 * BuildWhereClause walks AND, OR and NOT nodes. A NOT flips the operators of the comparisons below
 * it through the recurse flag instead of writing NOT. BuildComparison turns each comparison into
 * "column operator value" with GetOperatorSql and BuildValueList, quoting and escaping values for
 * the column types RequiresQuotes accepts. Nodes that cannot be translated go to unresolvedTerms
 * as LEGACY FilterTerms.
 */
namespace ProviderMetadata {
  internal class SqlWhereBuilder {
    protected internal readonly ColumnSchema requestBuilder;

    private readonly BaseNode rootNode;
    private ItemList<FilterTerm> unresolvedTerms;

    /// <summary>
    /// recurse passes unchanged through AND and OR. One side of an AND may drop out, leaving for
    /// example (a = 1), while an AND with neither side returns null.
    /// </summary>
    protected internal virtual string BuildWhereClause(BaseNode node, bool recurse) {
      var whereBuilder = new TextBuilder();
      if (node is ILogicalNode) {
        ILogicalNode conditional = (ILogicalNode) node;
        whereBuilder.Lc("(");
        var left = BuildWhereClause(conditional.h(), recurse);
        var right = BuildWhereClause(conditional.A(), recurse);
        switch (conditional.W()) {
          case LogicalOperator.AND:
            if (left == null && right == null) {
              return null;
            }
            if (left == null) {
              whereBuilder.Lc(right);
            } else if (right == null) {
              whereBuilder.Lc(left);
            } else {
              whereBuilder.Lc(left).Lc(" AND ").Lc(right);
            }
            break;

          case LogicalOperator.OR:
            // An OR with either side untranslated is dropped whole, since keeping just one side
            // would narrow the match.
            if (left == null || right == null) {
              return null;
            }
            whereBuilder.Lc(left).Lc(" OR ").Lc(right);
            break;

          default:
            return null;
        }
        whereBuilder.Lc(")");
      } else if (node is NotNode) {
        var notNode = (NotNode) node;
        // The NOT adds no text of its own. Its inner part is built with recurse true, so NOT (a =
        // 1) becomes a <> 1, and an inner part that yields nothing leaves the NOT out.
        var condition = BuildWhereClause(notNode.g(), true);
        if (condition != null) {
          whereBuilder.Lc(condition);
        }
      } else if (node is ComparisonNode) {
        var comparisonQuery = BuildComparison((ComparisonNode) node, recurse);
        if (comparisonQuery != null) {
          whereBuilder.Lc(comparisonQuery);
        } else {
          unresolvedTerms.Add(new FilterTerm(node, TermKind.LEGACY));
        }
      } else {
        unresolvedTerms.Add(new FilterTerm(node, TermKind.LEGACY));
      }
      return whereBuilder.O() == 0 ? null : whereBuilder.ToString();
    }

    /// <summary>
    /// Produces a snippet of a query for a specific comparison node.
    /// </summary>
    protected internal virtual TextBuilder BuildComparison(ComparisonNode vnode, bool recurse) {
      var whereBuilder = new TextBuilder();
      ColumnDataType comparison = vnode.V();
      // An operator GetOperatorSql has no case for yields null here, and the caller then records
      // the comparison as unresolved.
      var mappedSqlOperator = GetOperatorSql(comparison, recurse);
      if (mappedSqlOperator != null) {
        var lhs = new ColumnInfo();
        var rhs = new ColumnInfo();
        if (ConnectorUtil.A(vnode, lhs, rhs, requestBuilder, comparison, "")) {
          string columnName = lhs.YN().uL("other:internalname");
          string fieldValue = BuildValueList(rhs, lhs.YN());
          whereBuilder.Lc(columnName).Lc(" ").Lc(mappedSqlOperator);

          // IS_NULL and NOT_NULL take no value, for example name IS NOT NULL.
          if (comparison != ColumnDataType.IS_NULL && comparison != ColumnDataType.NOT_NULL) {
            whereBuilder.Lc(" ").Lc(fieldValue);
          }
        }
      }
      return whereBuilder.O() == 0 ? null : whereBuilder;
    }

    /// <summary>
    /// Produces the expected WHERE-clause contents for a given comparison operand.
    /// </summary>
    protected internal virtual string BuildValueList(ColumnInfo operand, ResultColumn column) {
      TextBuilder fieldValueBuilder = new TextBuilder();
      ItemList<string> fieldArray = operand.YY();
      // For a column of type 16, which is quoted but not a date type, a single value O'K gives
      // 'O''K', and a list of x and O'K gives ('x','O''K'). Types 5 and 6 also pass each value
      // through NormalizeText.
      bool needsQuotes = RequiresQuotes(column), isUserInputType = IsDateType(column);
      if (fieldArray == null) {
        var fieldValue = isUserInputType ? NormalizeText(operand.YG()) : operand.YG();
        fieldValueBuilder.Lc(needsQuotes ? "'" : "").Lc(EscapeQuoted(fieldValue, needsQuotes)).Lc(needsQuotes ? "'" : "");
      }
      else {
        fieldValueBuilder.Lc("(");
        for (int i = 0; i < fieldArray.IE(); i++) {
          string fieldValue = isUserInputType ? NormalizeText(fieldArray.rL(i)) : fieldArray.rL(i);
          if (i != 0) {
            fieldValueBuilder.Lc(",");
          }
          fieldValueBuilder.Lc(needsQuotes ? "'" : "").Lc(EscapeQuoted(fieldValue, needsQuotes)).Lc(needsQuotes ? "'" : "");
        }
        fieldValueBuilder.Lc(")");
      }
      return fieldValueBuilder.ToString();
    }

    public override string ToString() {
      try {
        return BuildWhereClause(rootNode, false);
      }
      catch (JsonStreamException) {
        return null;
      }
    }

    /// <summary>
    /// reverse returns the complement of each operator, for example LESS_THAN gives &gt;= and IN
    /// gives NOT IN; operators without a case give null.
    /// </summary>
    protected internal static string GetOperatorSql(ColumnDataType comparison, bool reverse) {
      switch (comparison) {
        case ColumnDataType.EQUALS:
          return reverse ? "<>" : "=";

        case ColumnDataType.NOT_EQUAL:
          return reverse ? "=" : "<>";

        case ColumnDataType.LESS_OR_EQUAL:
          return reverse ? ">" : "<=";

        case ColumnDataType.LESS_THAN:
          return reverse ? ">=" : "<";

        case ColumnDataType.GREATER_OR_EQUAL:
          return reverse ? "<" : ">=";

        case ColumnDataType.GREATER_THAN:
          return reverse ? "<=" : ">";

        case ColumnDataType.IS_NULL:
          return reverse ? "IS NOT NULL" : "IS NULL";

        case ColumnDataType.NOT_NULL:
          return reverse ? "IS NULL" : "IS NOT NULL";

        case ColumnDataType.IN:
          return reverse ? "NOT IN" : "IN";

        case ColumnDataType.NOT_IN:
          return reverse ? "IN" : "NOT IN";

        default:
          return null;
      }
    }

    /// <summary>
    /// Quotes apply to column types 16, 6 and 5, which include both types IsDateType accepts.
    /// </summary>
    protected internal static bool RequiresQuotes(ResultColumn column) {
      var f = column.m() == 16 || column.m() == 6 || column.m() == 5;
      return f;
    }

    protected internal static string NormalizeText(string userInput) {
      var parser = DateHelper.d(userInput, false, true);
      var odataLiteral = parser.TD("");
      return odataLiteral;
    }

    protected internal static bool IsDateType(ResultColumn column) {
      return column.m() == 5 || column.m() == 6;
    }

    /// <summary>
    /// Quotes are doubled only for quoted values; unquoted values and null are returned unchanged.
    /// </summary>
    private static string EscapeQuoted(string value, bool quoted) {
      if (!quoted || value == null) {
        return value;
      }
      return value.Replace("'", "''");
    }
  }
}
