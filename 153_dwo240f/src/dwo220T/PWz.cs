/*
 * Implements an aggregate over one argument expression, using nested ha strategies that fold
 * argument values into an accumulator kept in a row slot. Ru installs the argument, and PX binds
 * it and picks a strategy by matching the node name against PCx constants. nw then points the
 * strategy at one slot of a row, PE feeds one row's argument value into that slot, and Pq reads
 * the slot back and finishes it through PB. PX creates the strategy once, so state in its fields
 * is shared by every slot it is later bound to. PX must run before nw, PE or Pq, since all of them
 * use the strategy.
 */
using System;
namespace dwo220T {
internal class PWz : PWu, PWy, PWk, PWn, PWE, PWl {
  /// <summary>
  /// The name comes from expression.Eh(), and the expression is registered as a reference so Pn
  /// finds this node by it.
  /// </summary>
  public PWz(gbP expression, PWn parent) : base(expression.Eh(), parent) { this.expression = expression; this.Pd(expression); }
  /// <summary>
  /// Binds the strategy's accumulator to slot index of row; flag goes on to nq, where the count
  /// strategies use it to ignore values.
  /// </summary>
  public void nw(Pag row, int index, bool flag) { aggregator.L(row, index, flag); this.row = row; }
  public Pag gX() { Pag result = row; return result; }
  public override gCx<PWk> Bg() {
    gCx<PWk> result;
    if (argument == null) result = null;
    else { result = new gCx<PWk>(); result.Add(argument); }
    return result;
  }
  public override int GetHashCode() { int result = base.GetHashCode(); return result; }
  /// <summary>
  /// Also true for subclasses, since is matches derived types: the collecting, variance and
  /// standard deviation strategies all inherit from AverageAggregate.
  /// </summary>
  public bool gR() { bool result = this.aggregator != null && this.aggregator is AverageAggregate; return result; }
  public bool gv() { bool result = Pfr.vg(this.BE(), "COUNT"); return result; }
  /// <summary>
  /// argument must already have been set through Ru.
  /// </summary>
  public override string Bc() {
    string result = argument.Bc();
    return result;
  }
  public override string BY() {
    string alias = expression.Em(), result = Pfr.gK(alias) ? lC.N(expression) : alias; return result;
  }
  public override bool Bh() { bool result = this.argument != null && this.argument.Bh(); return result; }
  public override int BA() { int result = this.precision;  return result; }
  public override void PR(int value) { this.precision = value; }
  public override int BZ() { int result = this.scale; return result; }
  public override void Pv(int value) { this.scale = value; }
  /// <summary>
  /// Bm and Bo are fixed here instead of following the parent.
  /// </summary>
  public override bool Bm() { bool result = false; return result; }
  public override bool Bo() { bool result = true; return result; }
  public override PWn[] gu() { PWn[] result = new PWn[] { this }; return result; }
  /// <summary>
  /// Cached after the first call, so the type code comes from whichever strategy was installed at
  /// that time, and the ordinal of the first call is kept.
  /// </summary>
  protected override gnx Rn(int ordinal, int options) {
    gnx result;
    if (this.resultColumn != null) result = this.resultColumn;
    else {
      int typeCode = this.aggregator.gw(), columnSize = fd.Rq(typeCode), typeScale = fd.RP(typeCode), displaySize = fd.di(typeCode, columnSize);
      this.resultColumn = new gnu(ordinal, "", "", "", "", this.BE(), this.BY(), typeCode, 0, columnSize, displaySize, typeScale, false, false, false, true, true, false, false, null, null, null); result = this.resultColumn;
    }
    return result;
  }
  /// <summary>
  /// In star mode every row contributes Par.l, whose value is 1. Only the count strategies get this
  /// input, because RS refuses star mode for the others.
  /// </summary>
  protected override PWl PE(Pag row) {
    PWl value = isStar ? Par.l : this.argument.Pw(row);
    PWl result = aggregator.D(value); return result;
  }
  public override PWl Pq(Pag row) {
    PWl result = aggregator.N(row);
    return result;
  }
  /// <summary>
  /// Once star mode is on, further replacements are ignored. A Pay child whose hn() matches "*" is
  /// replaced by a PiP over a literal "1". Its alias is the column's BY(), or the node name plus
  /// "_" and starSuffix when Pfr.gK accepts that alias.
  /// </summary>
  public override void Ru(PWk oldChild, PWk newChild) {
    if (!isStar) {
      if (newChild != null && newChild is Pay) {
        Pay column = (Pay)newChild;
        if (Pfr.vg(column.hn(), "*")) {
          isStar = true;
          string alias = column.BY(); if (Pfr.gK(alias)) alias = BE() + "_" + starSuffix;
          newChild = new PiP(new gMa(gMo.aR, "1"), this, alias);
        }
      }
      argument = newChild;
    }
  }
  /// <summary>
  /// Base strategy: L fixes the row slot and its accumulator, D folds one value in through RR, and
  /// N reads a slot back through PB. A null value, or one whose Bw() is true, never reaches RR and
  /// leaves the accumulator unchanged.
  /// </summary>
  protected abstract class ha {
    public abstract PWl RR(Pfx accumulator, PWl value);
    protected ha(gnx column, PiE context) { this.column = column; this.context = context; }
    protected PiE U() { PiE result = this.context; return result; }
    public virtual PWl PB(Pfx accumulator) { PWl result = accumulator;  return result; }
    /// <summary>
    /// Reuses the Pfx already in the slot when the row is long enough and otherwise starts a fresh
    /// Pfx(null); with Count 2 and index 2 a fresh one is made.
    /// </summary>
    public virtual Pfx nq(Pag row, int index, bool flag) { Pfx result = row.Count <= index ? new Pfx(null) : (Pfx)row.wj(index); return result; }
    public PWl D(PWl value) { PWl result; if (value != null && !value.Bw()) result = this.RR(this.accumulator, value); else result = this.accumulator; return result; }
    public PWl N(Pag row) { Pfx stored = (Pfx)row.wj(this.index); PWl result = this.PB(stored); return result; }
    /// <summary>
    /// Gives -99 when there is no argument column, as with the count strategies.
    /// </summary>
    public virtual int gw() { int result = column == null ? -99 : column.Bn(); return result; }
    public void L(Pag row, int index, bool flag) { this.index = index;  this.accumulator = this.nq(row, index, flag); }
    private PiE context; private gnx column; private Pfx accumulator; private int index;
  }
  private ha aggregator; private int precision; private int scale; private gnx resultColumn;
  private gbP expression; private PWk argument; private Pag row; private bool isStar = false;
  private static int starSuffix = 1;
  /// <summary>
  /// argumentColumn is computed before the choice, so the argument's Rl runs even for counts. Only
  /// the two count strategies accept star mode; any other name throws when isStar is set. A name
  /// matching none of the constants gets PassThroughAggregate.
  /// </summary>
  protected virtual ha RS(PWk argument, PiE context) {
    gnx argumentColumn = argument.Rl(-1, 0); ha result;
    if (Pfr.vg(BE(), PCx.q)) result = new CountAggregate(context);
    else if (Pfr.vg(BE(), PCx.P)) result = new LongCountAggregate(context);
    else {
      if (isStar) { throw new System.Exception("Aggregate function " + BE().ToUpper() + " cannot contain '*' argument"); }
      if (Pfr.vg(BE(), PCx.u)) result = new AverageAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.n)) result = new SampleVarianceAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.S)) result = new PopulationVarianceAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.l)) result = new SampleStdDevAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.d)) result = new PopulationStdDevAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.w)) result = new MinAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.X)) result = new MaxAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.v)) result = new SumAggregate(argumentColumn, context);
      else if (Pfr.vg(BE(), PCx.R)) result = new CollectingAggregate(argumentColumn, context);
      else result = new PassThroughAggregate(argumentColumn, context);
    }
    return result;
  }
  /// <summary>
  /// argument.PX must come before RS, which reads the argument's column description.
  /// </summary>
  public override void PX(Pat context) {
    Pov.D(this.argument != null);
    this.argument.PX(context);
    this.aggregator = RS(this.argument, context.gY());
  }
  /// <summary>
  /// Ignores every value and leaves the accumulator as the slot had it.
  /// </summary>
  private sealed class PassThroughAggregate : ha {
    public PassThroughAggregate(gnx column, PiE context) : base(column, context) {}
    public override PWl RR(Pfx accumulator, PWl value) { PWl result = accumulator; return result; }
  }
  private class SumAggregate : ha {
    public SumAggregate(gnx column, PiE context) : base(column, context) {}
    public override PWl RR(Pfx accumulator, PWl value) {
      PWl result;
      // The first value is stored directly after widening. Unboxing casts need the exact boxed
      // type, so a value tagged he.d must hold an int, he.l a short and he.u a byte, or the cast
      // throws.
      if (accumulator.Bw()) {
        Object first = value.BX();
        if (value.Bq() == PWt.he.d.L()) first = (long)(int)first;
        else if (value.Bq() == PWt.he.l.L()) first = (long)(short)first;
        else if (value.Bq() == PWt.he.u.L()) first = (int)(byte)first;
        accumulator.Pu(first);
      } else accumulator.Pu(PWt.nS(accumulator, value, this.U()).BX());
      accumulator.a(); result = accumulator;
      return result;
    }
    public override int gw() {
      int typeCode = base.gw();
      switch (typeCode) {
        // Maps the column type code: 2 becomes 11, 10 and 11 become 12, and any other code passes
        // through.
        case 2: return 11;
        case 10: case 11: return 12;
        default: return typeCode;
      }
    }
  }
  private class AverageAggregate : SumAggregate {
    private int typeCode = -99;
    public AverageAggregate(gnx column, PiE context) : base(column, context) {}
    /// <summary>
    /// -99 marks the code as not yet computed. base.gw applies SumAggregate's mapping first, so a
    /// column type 2 becomes 11 and then 8; only a mapped 7 stays 7, and without a column -99 also
    /// ends as 8.
    /// </summary>
    public override int gw() { int result;
      if (typeCode != -99) result = this.typeCode; else {
        int baseType = base.gw();
        this.typeCode = baseType == 7 ? 7 : 8;
        result = this.typeCode;
      } return result;
    }
    protected virtual long Pg(Pfx accumulator) { long count = accumulator.U(); return count; }
    protected virtual Object Ph(PWl value) { Object result = value.BX(); return result; }
    /// <summary>
    /// Null or empty accumulators are returned as they are. Otherwise the accumulator and Pg's
    /// count go through PWt.L, and Ph's result is stored back into the same accumulator.
    /// </summary>
    public override PWl PB(Pfx accumulator) {
      PWl quotient, result;
      if (accumulator == null || accumulator.Bw()) result = accumulator;
      else {
        quotient = PWt.L(accumulator, this.Pg(accumulator));
        accumulator.Pu(this.Ph(quotient)); result = accumulator;
      }
      return result;
    }
  }
  /// <summary>
  /// Gathers values into a PfW instead of combining them, then hands them to PfW.F with the final
  /// type code in PB.
  /// </summary>
  private sealed class CollectingAggregate : AverageAggregate {
    private bool isIntegral = false;
    private bool isFirst = true;
    public CollectingAggregate(gnx column, PiE context) : base(column, context) {}
    public override Pfx nq(Pag row, int index, bool flag) {
      Pfx result = row.Count <= index ? new PfW() : (Pfx)row.wj(index); return result;
    }
    public override PWl RR(Pfx accumulator, PWl value) {
      // The type test runs once per strategy instance and is shared across slots. If the first
      // value seen has none of the listed he codes, no value is stored for any later slot either.
      if (this.isFirst && !value.Bw()) {
        int valueType = value.Bq();
        this.isIntegral = valueType == PWt.he.q.L() || valueType == PWt.he.R.L() || valueType == PWt.he.S.L() || valueType == PWt.he.d.L() || valueType == PWt.he.n.L() || valueType == PWt.he.u.L() || valueType == PWt.he.l.L();
        this.isFirst = false;
      }
      if (this.isIntegral) accumulator.Pu(value);
      PWl result = accumulator; return result;
    }
    public override PWl PB(Pfx accumulator) {
      PWl result;
      if (accumulator == null || accumulator.Bw()) result = accumulator;
      else {
        PfW values = (PfW)accumulator;
        values.F(gw(), U()); result = accumulator;
      }
      return result;
    }
  }
  private class PopulationVarianceAggregate : AverageAggregate {
    public PopulationVarianceAggregate(gnx column, PiE context) : base(column, context) {}
    /// <summary>
    /// Variance state is a PfS, which also carries the running mean read through O().
    /// </summary>
    public override Pfx nq(Pag row, int index, bool flag) {
      Pfx result = row.Count <= index ? new PfS(null) : (Pfx)row.wj(index); return result;
    }
    public override PWl RR(Pfx accumulator, PWl value) {
      // count is one more than state.U(). The new mean is PWt.nS of the old mean and PWt.L of the
      // delta and count, and it is stored back with state.O. The deltas against the old and the
      // new mean are multiplied as decimals and folded into the accumulator, so both must hold
      // boxed decimals or the casts throw.
      PfS state = (PfS)accumulator;
      long count = state.U();
      count++;
      PWl mean = state.O();
      PWl delta = PWt.nR(value, mean, this.U());
      mean = PWt.nS(mean, PWt.L(delta, count), this.U());
      state.O(mean);
      PWl newDelta = PWt.nR(value, mean, this.U());
      Object deltaValue = delta.BX();
      Object newDeltaValue = newDelta.BX();
      PWl product = new PWv((Object)((decimal)deltaValue * (decimal)newDeltaValue));
      accumulator.Pu(accumulator.Bw() ? product.BX() : PWt.nS(accumulator, product, this.U()).BX());
      accumulator.a(); PWl result = accumulator;
      return result;
    }
    /// <summary>
    /// Runs after AverageAggregate.PB. A type code of 8 turns the decimal result into a double, so
    /// the standard deviation square root taken in Ph comes before this conversion.
    /// </summary>
    public override PWl PB(Pfx accumulator) {
      base.PB(accumulator);
      int typeCode = gw();
      if (typeCode == 8 && !accumulator.Bw())
        accumulator.Pu((Object)(double)(decimal)accumulator.BX());
      PWl result = accumulator; return result;
    }
    protected override Object Ph(PWl value) { Object result = value.BX(); return result; }
  }
  private class SampleVarianceAggregate : PopulationVarianceAggregate {
    public SampleVarianceAggregate(gnx column, PiE context) : base(column, context) {}
    /// <summary>
    /// Passes one less than U() to PWt.L in AverageAggregate.PB; if U() is 5 the count used is 4
    /// instead of 5.
    /// </summary>
    protected override long Pg(Pfx accumulator) { long count = accumulator.U() - 1L; return count; }
  }
  private sealed class SampleStdDevAggregate : SampleVarianceAggregate {
    public SampleStdDevAggregate(gnx column, PiE context) : base(column, context) {}
    /// <summary>
    /// The square root goes through double and back to decimal; an empty value gives null.
    /// </summary>
    protected override Object Ph(PWl value) {
      decimal variance; Object result;
      if (value.Bw()) result = null;
      else {
        variance = (decimal)value.BX();
        result = (decimal)System.Math.Sqrt((double)variance);
      } return result;
    }
  }
  private sealed class PopulationStdDevAggregate : PopulationVarianceAggregate {
    public PopulationStdDevAggregate(gnx column, PiE context) : base(column, context) {}
    protected override Object Ph(PWl value) { decimal variance = (decimal)value.BX(); Object result = (decimal)System.Math.Sqrt((double)variance); return result; }
  }
  /// <summary>
  /// Uses the accumulator's own counter: a() is called, then U() is stored back cast to int. The
  /// slot starts at boxed int 0, and values that D filters out, null or Bw, are not counted.
  /// </summary>
  private class CountAggregate : ha {
    private bool suppressed;
    public CountAggregate(PiE context) : base(null, context) {}
    protected virtual Object Pm(Pfx accumulator) { Object result = (int)accumulator.U(); return result; }
    public override Pfx nq(Pag row, int index, bool flag) {
      // suppressed takes the flag of the latest binding, and while it is set RR leaves the count
      // untouched.
      suppressed = flag; Pfx result = row.Count <= index ? new Pfx((Object)0) : (Pfx)row.wj(index); return result;
    }
    public override PWl RR(Pfx accumulator, PWl value) {
      PWl result;
      if (suppressed) result = accumulator;
      else {
        accumulator.a();
        accumulator.Pu(Pm(accumulator)); result = accumulator;
      }
      return result;
    }
    /// <summary>
    /// The code is fixed at 11 whatever the argument is.
    /// </summary>
    public override int gw() {
      int result = 11; return result;
    }
  }
  private sealed class LongCountAggregate : CountAggregate {
    public LongCountAggregate(PiE context) : base(context) {}
    /// <summary>
    /// Keeps U() as a long and reports code 12.
    /// </summary>
    protected override Object Pm(Pfx accumulator) { Object result = accumulator.U(); return result; }
    public override int gw() {
      int result = 12; return result;
    }
  }
  private sealed class MinAggregate : ha {
    public MinAggregate(gnx column, PiE context) : base(column, context) {}
    public override PWl RR(Pfx accumulator, PWl value) {
      // An empty accumulator takes the value; otherwise the value replaces it when SZ is positive.
      // MaxAggregate differs only in testing for a negative result.
      PWl chosen = accumulator.Bw() ? value : accumulator.SZ(value, U()) > 0 ? value : accumulator;
      accumulator.Pu(chosen.BX()); PWl result = accumulator;
      return result;
    }
  }
  private sealed class MaxAggregate : ha {
    public MaxAggregate(gnx column, PiE context) : base(column, context) {}
    public override PWl RR(Pfx accumulator, PWl value) {
      PWl chosen = accumulator.Bw() ? value : accumulator.SZ(value, U()) < 0 ? value : accumulator;
      accumulator.Pu(chosen.BX()); PWl result = accumulator;
      return result;
    }
  }
} // PWz
}
