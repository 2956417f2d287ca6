/*
 * Overrides gA to inspect comparison nodes in a parsed query. Depending on the constructor used,
 * it either records each comparison's column, literal and operator as an Iuy in a keyed map, or
 * rewrites a matching comparison into a fresh WHERE query. Iuy is a plain holder for those three
 * values.
 */
using System;
using System.Linq;
using System.Data.Common;

namespace fn220P {
  internal sealed class Iuf : uS {
    private string columnName;
    private string filterValue;
    private int valueCount;
    /// <summary>
    /// When conditions is set, gA only collects and never rewrites; when it is null, the
    /// columnName, filterValue and valueCount fields drive the rewrite.
    /// </summary>
    private kuf<string, Iuy> conditions;
    public Iuf(kuf<string, Iuy> conditions) {
      this.conditions = conditions;
    }
    public Iuf(string columnName, string filterValue, int valueCount) {
      this.columnName = columnName;
      this.filterValue = filterValue;
      this.valueCount = valueCount;
    }
    protected override Nld gA(Nld node) {
      if (node is NlM) {
        NlM comparison = (NlM)node;
        Njx op = comparison.O();
        string column = null;
        string literal = null;
        // Three shapes are handled: column op value, value op column, and column against an NAh
        // operand whose values dl.Y collects. The first two shapes exclude NAh operands so that
        // such operands reach the third branch.
        if (comparison.U() is NAy && !(comparison.s() is NAh)) {
          column = ((NAy)comparison.U()).U();
          Nlg operand = comparison.s();
          // The literal stays null unless operand.Vj() holds.
          if (operand.Vj()) {
            literal = operand.Vg().K(null);
          }
        } else if (comparison.s() is NAy && !(comparison.U() is NAh)) {
          column = ((NAy)comparison.s()).U();
          Nlg operand = comparison.U();
          if (operand.Vj()) {
            literal = operand.Vg().K(null);
          }
        } else if (comparison.U() is NAy && comparison.s() is NAh) {
          column = ((NAy)comparison.U()).U();
          Nou<string> values = new Nou<string>();
          dl.Y(comparison, values, column, -1);
          // Only a single collected value becomes the literal; zero or several values leave it
          // null.
          if (values.pN() == 1) {
            literal = values.RM(0);
          }
        }
        if (conditions != null) {
          if (column != null) {
            Iuy condition = new Iuy();
            condition.b(column);
            condition.m(literal);
            condition.n(op);
            // Keys are lowercased column names, so "Name" and "name" map to the same key.
            conditions.a(column.ToLower(), condition);
          }
        } else if (op == (Njx)11 && fc.wO(column, columnName)) {
          if (valueCount > 0) {
            // When valueCount is above zero, filterValue goes inside IN (...) as given. Otherwise
            // it becomes one quoted literal with each single quote doubled, so it's becomes
            // 'it''s'.
            return NSg.Q("select * from t where [" + columnName + "] IN (" + this.filterValue + ")").n().pS();
          } else {
            return NSg.Q("select * from t where [" + columnName + "]='" + (this.filterValue ?? "").Replace("'", "''") + "'").n().pS();
          }
        }
      }
      // Nodes that are not rewritten, including recorded ones, go on to the base gA.
      return base.gA(node);
    }
  }
  internal class Iuy {
    private string column;
    private string value;
    private Njx op = (Njx)0;
    public Iuy() {
    }
    public void b(string column) {
      this.column = column;
    }
    public void n(Njx op) {
      this.op = op;
    }
    public void m(string value) {
      this.value = value;
    }
  }
}
