using EvdeFen.Raldebex.GoogleCalendar.cwg625;
using EvdeFen.Raldebex.GoogleCalendar.dwb693;
using EvdeFen.Raldebex.GoogleCalendar.yg083;
namespace EvdeFen.Raldebex.GoogleCalendar.eg220n {
/// <summary>Expression node representing a right-hand portion of join expression.</summary>
internal sealed class JoinExpression : EID {
  /// <summary>
  /// Holds the right-hand side of a join: the flags, the inner expression and the column info for
  /// both sides.
  /// </summary>
  private readonly bool flags;
  private readonly JoinColumnInfo leftColumns;
  private readonly JoinColumnInfo rightColumns;
  private readonly EID inner;
  public JoinExpression(bool flags,EID inner,JoinColumnInfo leftColumns,JoinColumnInfo rightColumns) {
    this.flags = flags;
    this.inner = inner;
    this.leftColumns = leftColumns;
    this.rightColumns = rightColumns;
  }
  /// <summary>Determines whether expression result can have NULL value.</summary>
  public override bool Po() {
    // Never reported as nullable, whatever the inner expression is.
    bool result = false;
    return result;
  }
  /// <summary>Evaluates constant subexpressions of the expression and returns result.</summary>
  public override EqD Pl() {
    // Nothing is folded; the result is always EqD.w().
    EqD result = EqD.w();
    return result;
  }
  /// <summary>Creates a deep copy of Expression.</summary>
  public override object XS() {
    // inner and leftColumns must not be null when copying; only rightColumns may be null.
    JoinExpression copy = new JoinExpression(this.flags,((EID)(inner.XS())),((JoinColumnInfo)(this.leftColumns.XS())),((this.rightColumns == null) ? ((JoinColumnInfo)(null)) : ((JoinColumnInfo)(this.rightColumns.XS()))));
    return copy;
  }
  /// <summary>Sets variant independent members of Expression.</summary>
  protected override void vJ(EID other) {
  }
  /// <summary>Gets expression flags.</summary>
  public bool g() {
      return this.flags;
  }
  /// <summary>Gets right-hand side columns.</summary>
  public JoinColumnInfo B() {
      return this.rightColumns;
  }
  /// <summary>Gets left-hand side columns.</summary>
  public JoinColumnInfo R() {
      return this.leftColumns;
  }
  /// <summary>Gets inner expression.</summary>
  public EID M() {
      return this.inner;
  }
}
}
