/*
 * Value pairing a plan cardinality kind with a repeat count. Equality compares both parts.
 */
using System;
using QueryEngine;

namespace QueryEngine
{
  internal partial class PlanCardinality
  {
    private int repeatCount = -1;
    private PlanCardinality.CardinalityKind kind = PlanCardinality.CardinalityKind.None;

    public PlanCardinality(PlanCardinality.CardinalityKind kind, int count)
    {
      // Only Single and Repeated keep a count, and it is clamped to at least 1. Repeated with 0 or
      // -5 stores 1, and Repeated with 3 stores 3. Any other kind leaves the count at -1.
      if (kind == PlanCardinality.CardinalityKind.Single || kind == PlanCardinality.CardinalityKind.Repeated)
      {
        this.repeatCount = count;
        if (this.repeatCount <= 0)
          this.repeatCount = 1;
      }
      this.kind = kind;
    }

    public bool HasKind() => this.kind != PlanCardinality.CardinalityKind.None;

    public bool IsSingle() => this.kind == PlanCardinality.CardinalityKind.Single;

    public bool IsRepeated() => this.kind == PlanCardinality.CardinalityKind.Repeated;

    public int GetRepeatCount() => this.repeatCount;

    /// <summary>
    /// Two Repeated values with counts 2 and 3 are not equal.
    /// </summary>
    public override bool Equals(object other) => other is PlanCardinality && ((PlanCardinality) other).kind == this.kind && ((PlanCardinality) other).repeatCount == this.repeatCount;
  }
}
