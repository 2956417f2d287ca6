/*
 * Base class for batched commands that collect one row per execution and later send the rows in
 * batches. The constructor records the statement's V() as the target and builds a lowercased set
 * of column names. BS uses both to decide whether a later command can join this batch. OT builds a
 * row from the columns and queues it with u. BG splits the queued rows into TBatch objects through
 * V and iR, runs each batch, and reports every row's index together with that batch's error, or
 * null.
 */
using System;
using EvdeFen.Redshift;
using EVDEFEN;

namespace frp200W {
  internal abstract class JJS<TBatch> : JJa where TBatch : JbQ {
    /// <summary>
    /// Compared in BS with a later statement's V() through bV.KL.
    /// </summary>
    private string target;
    private UoP<Uoo> columns;
    protected internal JJS(UTl command, string commandText, UoP<Uoo> columns) : base(command, commandText) {
      columnNames = new PUT<string, object>();
      rows = new Uxx<Uxx<object>>();
      this.columns = columns;
      UbV statement = command.g();
      this.target = statement.V();
      Uox<Uoo> enumerator = columns.m();
      try {
        while (enumerator.MoveNext()) {
          // Names are lowercased here and in BS, so column matching ignores case.
          string name = enumerator.Current.w().ToLower();
          columnNames.Y(name, name);
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
    }
    private PUT<string, object> columnNames;
    private Uxx<Uxx<object>> rows;
    protected internal void u(Uxx<object> row) {
      rows.Add(row);
    }
    /// <summary>
    /// Resolves a parameter expression to its value. Any leading @ is removed from the name, and
    /// the first parameter whose L() matches through PHE.c is returned. If none matches, an
    /// exception is thrown. For lo values, type code 17 causes a call to Ts(2) and type code 5 a
    /// call to Ts(1); any other code leaves the value untouched.
    /// </summary>
    protected internal object u(UWJ expression, UdT parameters) {
      string name = expression.o();
      if (!bV.yb(name) && name.StartsWith("@")) {
        name = PHE.j(name, 1);
      }
      Uox<Udc> enumerator = parameters.m();
      try {
        while (enumerator.MoveNext()) {
          Udc parameter = enumerator.Current;
          if (!PHE.c(name, parameter.L())) {
            continue;
          }
          object value = parameter.I();
          if (value is lo) {
            if (parameter.c() == 17) {
              ((lo)value).Ts(2);
            }
            else if (parameter.c() == 5) {
              ((lo)value).Ts(1);
            }
          }
          return value;
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      // Reached only when no parameter matched. The message puts the @ back in front of the name.
      throw new System.Exception("Unable to bind the parameter @" + name);
    }
    /// <summary>
    /// Another command can join only if its statement's V() matches the target and its BX columns
    /// cover every recorded name. matched ensures a repeated column is counted once, and extra
    /// columns are ignored. For example, recorded names {a, b} and new columns (A, b, c) give count
    /// 2, which equals the set size, so the command matches.
    /// </summary>
    protected internal override bool BS(UTl command) {
      UbV statement = command.g();
      if (!bV.KL(target, statement.V())) {
        return false;
      }
      PUT<string, object> matched = new PUT<string, object>();
      int count = 0;
      Uox<Uoo> enumerator = BX(statement).m();
      try {
        while (enumerator.MoveNext()) {
          string name = enumerator.Current.w().ToLower();
          if (columnNames.Contains(name) && !matched.Contains(name)) {
            matched.Y(name, name);
            count++;
          }
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      return count == columnNames.g();
    }
    /// <summary>
    /// Produces one value per column, in order. A column with kP() set has its kJ() expression
    /// bound from parameters. Any other column takes the literal from the BX(statement) column at
    /// the same index, so that list must be at least as long. The value stays null when kh() is
    /// true or there is no literal.
    /// </summary>
    protected internal override void OT(UbV statement, UdT parameters) {
      Uxx<object> row = new Uxx<object>();
      for (int index = 0; index < columns.F(); index++) {
        Uoo column = columns.Y(index);
        object value = null;
        if (column.kP()) {
          value = u((UWJ)column.kJ(), parameters);
        }
        else {
          Uoo source = BX(statement).Y(index);
          if (!source.kh()) {
            UWP literal = source.V();
            value = literal == null ? null : literal.r();
          }
        }
        row.Add(value);
      }
      u(row);
    }
    /// <summary>
    /// Each batch runs with Y(false). An exception is caught and recorded against every row of that
    /// batch, and the remaining batches still run.
    /// </summary>
    protected internal override void BG(JxR connection) {
      Uxx<TBatch> batches = this.V(x().g(), r(), connection);
      PHT<TBatch> enumerator = batches.n();
      try {
        while (enumerator.MoveNext()) {
          TBatch batch = enumerator.Current;
          System.Exception error = null;
          // count is read before the run, so the batch's rows are reported even if Y throws.
          int count = batch.RR();
          try {
            ((JlU)batch).Y(false);
          }
          catch (System.Exception ex) {
            error = ex;
          }
          for (int index = 0; index < count; index++) {
            this.n(batch.Ud(index), error);
          }
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
    }
    /// <summary>
    /// Calls iR at least once, even when no rows are queued. The loop ends only after the iR calls
    /// have taken every row out of the shared rows list.
    /// </summary>
    protected internal Uxx<TBatch> V(UbV statement, string commandText, JxR connection) {
      Uxx<TBatch> batches = new Uxx<TBatch>();
      do {
        batches.Add(iR(statement, commandText, rows, connection));
      } while (rows.dv() > 0);
      return batches;
    }
    protected internal abstract TBatch iR(UbV statement, string commandText, Uxx<Uxx<object>> rows, JxR connection);
    protected internal abstract UoP<Uoo> BX(UbV statement);
  }
}
