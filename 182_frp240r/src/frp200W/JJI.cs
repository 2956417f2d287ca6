/*
 * Queues one row per execution for a batched command whose values come from its own expression
 * list, not from the statement's columns. OT turns each expression into a value and queues the
 * row, and iR later wraps the queued rows in a JbH along with the column list.
 */
using System;
using EvdeFen.Redshift;
using EVDEFEN;

namespace frp200W {
  internal sealed class JJI : JJS<JbQ> {
    private UoP<Uoo> columns;
    private UoP<UWJ> values;
    protected internal JJI(UTl command, string commandText, UoP<Uoo> columns, UoP<UWJ> values) : base(command, commandText, columns) {
      this.columns = columns;
      this.values = values;
    }
    protected internal override JbQ iR(UbV statement, string commandText, Uxx<Uxx<object>> rows, JxR connection) {
      JbQ batch = new JbH(statement, commandText, columns, rows, connection);
      return batch;
    }
    protected internal override void OT(UbV statement, UdT parameters) {
      Uxx<object> row = new Uxx<object>();
      Uox<UWJ> enumerator = values.m();
      try {
        while (enumerator.MoveNext()) {
          UWJ expression = enumerator.Current;
          object value;
          // When D() is true, the expression is resolved by name against the supplied parameters.
          // Otherwise its literal value is used, or null when kT() gives no literal.
          if (expression.D()) {
            value = u(expression, parameters);
          }
          else {
            UWP literal = expression.kT();
            value = literal == null ? null : literal.r();
          }
          row.Add(value);
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      u(row);
    }
    /// <summary>
    /// Returns no column list. This class's OT reads from values and never calls BX.
    /// </summary>
    protected internal override UoP<Uoo> BX(UbV statement) {
      UoP<Uoo> result = null;
      return result;
    }
  }
}
