/*
 * Translates a filter tree into Lucene-style query text, starting from rootNode in ToString.
 * BuildQuery walks AND and OR nodes recursively and turns each comparison into a column:value term
 * through BuildFieldTerm. BuildFieldTerm uses IsSearchable to allow only certain operators per
 * column type and BuildTermValue to format single values, quoted lists and type 6 ranges. Every
 * node that cannot be translated is added to unresolvedTerms as a LEGACY FilterTerm.
 */
namespace ProviderMetadata {
  internal class LuceneQueryBuilder {
    protected internal readonly ColumnSchema requestBuilder;

    private readonly BaseNode rootNode;
    private ItemList<FilterTerm> unresolvedTerms;

    /// <summary>
    /// An AND with one untranslated side keeps the other side, since leaving out part of an AND
    /// only widens the match, and an AND with neither side returns null. Any operator other than
    /// AND or OR returns null. Output is parenthesized, for example (a:1 AND b:2).
    /// </summary>
    protected internal virtual string BuildQuery(BaseNode node) {
      var whereBuilder = new TextBuilder();
      if (node is ILogicalNode) {
        var conditional = (ILogicalNode) node;
        whereBuilder.Lc("(");
        var left = this.BuildQuery(conditional.h());
        var right = this.BuildQuery(conditional.A());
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

          // Leaving out one side of an OR would narrow the match, so the whole OR returns null
          // when either side is untranslated.
          case LogicalOperator.OR:
            if (left == null || right == null) {
              return null;
            }
            whereBuilder.Lc(left).Lc(" OR ").Lc(right);
            break;

          default:
            return null;
        }
        whereBuilder.Lc(")");
      }
      else if (node is ComparisonNode) {
        var comparisonQuery = BuildFieldTerm((ComparisonNode) node);
        if (comparisonQuery != null) {
          whereBuilder.Lc(comparisonQuery);
        } else {
          // Comparisons that BuildFieldTerm rejects, and nodes of any other kind, are recorded
          // here and add no text to the result.
          unresolvedTerms.Add(new FilterTerm(node, TermKind.LEGACY));
        }
      } else {
        unresolvedTerms.Add(new FilterTerm(node, TermKind.LEGACY));
      }
      return whereBuilder.O() == 0 ? null : whereBuilder.ToString();
    }

    /// <summary>
    /// Produces a snippet of a query for a specific comparison node, or null if the comparison requires
    /// local evaluation.
    /// </summary>
    protected internal virtual TextBuilder BuildFieldTerm(ComparisonNode vnode) {
      var whereBuilder = new TextBuilder();
      ColumnDataType comparison = vnode.V();
      var operandLhs = new ColumnInfo();
      var operandRhs = new ColumnInfo();
      // The operands are used only when ConnectorUtil.A returns true; otherwise the builder stays
      // empty and null is returned.
      if (ConnectorUtil.A(vnode, operandLhs, operandRhs, requestBuilder, comparison, "")) {
        var columnType = operandLhs.YN().m();
        var isFilterable = StringHelper.hV(operandLhs.YN().uL("other:filterableinlucine"), true);
        // Returning null makes BuildQuery record the comparison in unresolvedTerms. The
        // other:filterableinlucine attribute goes through hV with true passed in.
        if (!isFilterable || !this.IsSearchable(comparison, columnType, operandLhs.YN().LQ())) {
          return null;
        }
        string columnName = operandLhs.YN().uL("other:internalname");
        string fieldValue = this.BuildTermValue(operandRhs, columnType, comparison);
        // A column of type 16 gets its value in double quotes, for example name:"abc"; other types
        // get it bare, for example size:5.
        if (columnType == 16) {
          whereBuilder.Lc(columnName).Lc(":").Lc("\"").Lc(fieldValue).Lc("\"");
        } else {
          whereBuilder.Lc(columnName).Lc(":").Lc(fieldValue);
        }
      }
      return whereBuilder.O() == 0 ? null : whereBuilder;
    }

    /// <summary>
    /// Type 16, and columns whose LQ() flag is true, allow only EQUALS, IN and NOT_NULL. Type 6
    /// adds the four range operators. Every other type allows only EQUALS and NOT_NULL, so IN on
    /// such a column stays unresolved.
    /// </summary>
    protected internal bool IsSearchable(ColumnDataType c, int columnType, bool isUserFilterable) {
      if (columnType == 16 || isUserFilterable) {
        return c == ColumnDataType.EQUALS || c == ColumnDataType.IN || c == ColumnDataType.NOT_NULL;
      } else {
        if (columnType == 6) {
          return c == ColumnDataType.EQUALS || c == ColumnDataType.IN || c == ColumnDataType.NOT_NULL ||
                 c == ColumnDataType.GREATER_OR_EQUAL || c == ColumnDataType.GREATER_THAN ||
                 c == ColumnDataType.LESS_OR_EQUAL || c == ColumnDataType.LESS_THAN;
        } else {
          return c == ColumnDataType.EQUALS || c == ColumnDataType.NOT_NULL;
        }
      }
    }

    /// <summary>
    /// Produces the expected field contents for a given comparison node operand.
    /// </summary>
    protected internal string BuildTermValue(ColumnInfo operand, int columnType, ColumnDataType comparison) {
      var buildQuery = new TextBuilder();
      // A value list becomes quoted items joined by OR, for example a and b give "a" OR "b"; for
      // type 6 each item goes through FormatDate first.
      if (operand.YY() != null) {
        var isDate = columnType == 6;
        for (int i = 0; i < operand.YY().IE(); ++i) {
          string fieldValue = operand.YY().rL(i);
          if (i > 0) {
            buildQuery.Lc(" OR ");
          }
          buildQuery.Lc("\"").Lc(isDate ? FormatDate(fieldValue, false, false) : fieldValue).Lc("\"");
        }
      } else if (columnType == 6) {
        string fieldValue = operand.YG();
        // Type 6 ranges are left open on the other side with *. GREATER_THAN and LESS_THAN set the
        // shift flag, so FormatDate calls parser.g with 1 and -1; the inclusive forms are
        // formatted without that call.
        if (comparison == ColumnDataType.GREATER_THAN) {
          buildQuery.Lc("[").Lc(FormatRangeValue(fieldValue, columnType, true, true)).Lc(" TO ").Lc("*]");
        }
        else if (comparison == ColumnDataType.GREATER_OR_EQUAL) {
          buildQuery.Lc("[").Lc(FormatRangeValue(fieldValue, columnType, true, false)).Lc(" TO ").Lc("*]");
        }
        else if (comparison == ColumnDataType.LESS_OR_EQUAL) {
          buildQuery.Lc("[*").Lc(" TO ").Lc(FormatRangeValue(fieldValue, columnType, false, false)).Lc("]");
        }
        else if (comparison == ColumnDataType.LESS_THAN) {
          buildQuery.Lc("[*").Lc(" TO ").Lc(FormatRangeValue(fieldValue, columnType, false, true)).Lc("]");
        }
        else if (comparison == ColumnDataType.EQUALS) {
          // EQUALS on type 6 yields the formatted value alone, and a type 6 operator with no
          // branch here yields empty text.
          buildQuery.Lc(FormatDate(fieldValue, false, false));
        }
        else if (comparison == ColumnDataType.NOT_NULL) {
          buildQuery.Lc("[* TO *]");
        }
      } else if (comparison == ColumnDataType.NOT_NULL) {
        // For types other than 6, NOT_NULL becomes [* TO *] and every other operator uses the
        // operand's YG() as it stands.
        buildQuery.Lc("[* TO *]");
      } else {
        buildQuery.Lc(operand.YG());
      }
      return buildQuery.ToString();
    }

    public override string ToString() {
      try {
        // A JsonStreamException during the walk makes ToString return null instead of partial
        // text.
        return BuildQuery(rootNode);
      }
      catch (JsonStreamException) {
        return null;
      }
    }

    private static string FormatRangeValue(string c, int columnType, bool strict, bool upward) {
      if (columnType == 6) {
        return FormatDate(c, strict, upward);
      }
      return c;
    }

    /// <summary>
    /// The result is normalized.e() followed by five fields, each passed through PadTwoDigits;
    /// strict and shift only decide whether parser.g is called and with which sign.
    /// </summary>
    private static string FormatDate(string userInput, bool strict, bool shift) {
      var parser = DateHelper.d(userInput, false, true);
      var normalized = parser.Ts();
      if (shift) {
        parser.g(strict ? 1 : -1);
      }
      return new TextBuilder()
          .Lc(normalized.e())
          .Lc(PadTwoDigits(normalized.l()))
          .Lc(PadTwoDigits(normalized.W()))
          .Lc(PadTwoDigits(normalized.Dx()))
          .Lc(PadTwoDigits(normalized.Dq()))
          .Lc(PadTwoDigits(normalized.DJ()))
          .ToString();
    }

    /// <summary>
    /// Pads only one-character values: 7 gives "07", 12 stays "12", and -5 stays "-5" because it
    /// already has two characters.
    /// </summary>
    private static string PadTwoDigits(int i) {
      var value = "" + i;
      var padded = value.Length == 1 ? "0" + value : value;
      return padded;
    }
  }
}
