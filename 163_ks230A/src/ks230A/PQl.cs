using System;

namespace ks230A {
  /// <summary>
  /// Represents a SQL logical operator.
  /// </summary>
  public abstract class PQl : Pot, PbQ {
    /// <summary>
    /// Returns true if this operator is negated.
    /// </summary>
    /// <returns>
    /// true if this operator is negated.
    /// </returns>
    public abstract System.Boolean TM();

    /// <summary>
    /// Negates this operator.
    /// </summary>
    public abstract void TG();

    /// <summary>
    /// Accepts a clause.
    /// </summary>
    /// <param name="c">
    /// a clause.
    /// </param>
    public abstract void JB(Pbd c);

    /// <summary>
    /// Logical operators carry no state that Pot copies.
    /// </summary>
    protected override void IM(Pot i) {
      // Do nothing.
    }
  } // !PQl
} // !ks230A
