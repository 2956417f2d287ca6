/*
 * gcM walks a query condition tree in one of two modes. Built with a map, it records every simple
 * comparison as a gcg criterion keyed by the lowercased column name. Built with a column, value
 * and batch size, it replaces an Equal comparison on that column with a condition parsed from SQL
 * text. gcg holds the column, operator and literal of one criterion.
 */
using System.Data.Common;

namespace fn240G {
  sealed class gcM : vN {
    public gcM(MFw<string, gcg> criteria) {
      this.criteria = criteria;
    }
    public gcM(string columnName, string value, int batchSize) {
      this.columnName = columnName;
      this.value = value;
      this.batchSize = batchSize;
    }
    /// <summary>
    /// Handles iXM comparisons in three shapes: column op literal, literal op column, and column
    /// against an iXJ whose values come from cP.e and are used only when there is exactly one.
    /// Every other node goes to the base rewrite.
    /// </summary>
    protected override iDz rT(iDz node) {
      iXM comparison;
      iSA operatorType;
      iDA operand;
      string column, literal;
      iTH<string> values;
      gcg criterion;
      bool skip = !(node is iXM);
      if (!skip) {
        comparison = (iXM)node;
        operatorType = comparison.U();
        column = null;
        literal = null;
        skip = !(comparison.i() is iXF) || comparison.A() is iXJ;
        if (!skip) {
          column = ((iXF)comparison.i()).g();
          operand = comparison.A();
          // A literal is taken only when operand.PP() is true, so a comparison with a non-literal
          // operand is recorded with a null value.
          skip = !operand.PP();
          if (!skip) {
            literal = operand.PG().V(null);
          }
        } else {
          skip = !(comparison.A() is iXF) || comparison.i() is iXJ;
          if (!skip) {
            column = ((iXF)comparison.A()).g();
            operand = comparison.i();
            skip = !operand.PP();
            if (!skip) {
              literal = operand.PG().V(null);
            }
          } else {
            skip = !(comparison.i() is iXF) || !(comparison.A() is iXJ);
            if (!skip) {
              column = ((iXF)comparison.i()).g();
              values = new iTH<string>();
              cP.e(comparison, values, column, -1);
              skip = !(values.SC() == 1);
              if (!skip) {
                literal = values.IX(0);
              }
            }
          }
        }
        skip = criteria == null;
        if (!skip) {
          skip = column == null;
          if (!skip) {
            criterion = new gcg();
            criterion.U(column);
            criterion.q(literal);
            criterion.l(operatorType);
            // The lowercased key lets callers look up a column without matching its case.
            criteria.K(column.ToLower(), criterion);
          }
        } else {
          // In rewrite mode, only an Equal comparison on the configured column is replaced. Other
          // operators and columns are left to the base rewrite.
          skip = operatorType != iSA.Equal || !Pi.ln(column, this.columnName);
          if (!skip) {
            skip = batchSize <= 0;
            string[] parts;
            // With a positive batch size, the value goes into an IN list as given, unquoted and
            // unescaped.
            if (!skip) {
              parts = new string[5];
              parts[0] = "select * from t where [";
              parts[1] = this.columnName;
              parts[2] = "] IN (";
              parts[3] = this.value;
              parts[4] = ")";
              return izc.F(string.Concat(parts)).D().PI();
            }
            // For example, column Id with value O'Neil gives select * from t where [Id]='O''Neil'.
            // The parsed condition replaces the node.
            parts = new string[5];
            parts[0] = "select * from t where [";
            parts[1] = this.columnName;
            parts[2] = "]='";
            parts[3] = EscapeLiteral(this.value);
            parts[4] = "'";
            return izc.F(string.Concat(parts)).D().PI();
          }
        }
      }
      return base.rT(node);
    }
    private static string EscapeLiteral(string text) {
      // Doubles each single quote so that the value stays inside the quoted literal. A null value
      // stays null.
      return text == null ? null : text.Replace("'", "''");
    }
    private string columnName;
    private string value;
    private int batchSize;
    private MFw<string, gcg> criteria;
  }
  /// <summary>
  /// Holds the column, operator and literal of one criterion. The setters used by gcM fill only
  /// those three fields.
  /// </summary>
  class gcg {
    /// <summary>
    /// The default constructor leaves every reference null and the value type cP.YK.Unknown.
    /// </summary>
    public gcg() : this(null, false, null, null, null, null,
      default(iSA), null, cP.YK.Unknown, null, default(izg), default(izg), null) {
    }
    public gcg(iDA expression, bool isNested, MMq metadata, MNT table, string columnName, string tableName, iSA operatorType,
      string value, cP.YK valueType, iTH<string> values, izg mode, izg secondaryMode, string alias) {
      this.mode = mode;
      this.secondaryMode = secondaryMode;
      this.metadata = metadata;
      this.columnName = columnName;
      this.operatorType = operatorType;
      this.alias = alias;
      this.value = value;
      this.valueType = valueType;
      this.tableName = tableName;
      this.table = table;
      this.expression = expression;
      this.isNested = isNested;
      this.values = values;
    }
    private izg mode;
    private izg secondaryMode;
    private MMq metadata;
    private string columnName;
    private iSA operatorType;
    private string alias;
    private string value;
    private cP.YK valueType;
    private string tableName;
    private MNT table;
    private iDA expression;
    private bool isNested;
    private iTH<string> values;
    public void U(string column) {
      columnName = column;
    }
    public void l(iSA op) {
      operatorType = op;
    }
    public void q(string literal) {
      value = literal;
    }
  }
}
