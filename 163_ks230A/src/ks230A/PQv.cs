using System;

namespace ks230A {
  /// <summary>
  /// A logical node over a column list. It never counts as evaluatable and never yields a value.
  /// </summary>
  internal sealed class PQv : PQl {
    private readonly PdC m_columns;
    public PQv(PdC columns) {
      m_columns = columns;
    }

    /// <summary>
    /// Accepts a clause.
    /// </summary>
    /// <param name="c">
    /// a clause.
    /// </param>
    public override void JB(Pbd c) {
      c.JZ((PQl)this);
    }

    /// <summary>
    /// Returns true if there are no operators or the operator is
    /// evaluatable.
    /// </summary>
    /// <returns>
    /// true if there are no operators or the operator is
    /// evaluatable.
    /// </returns>
    public override System.Boolean AB() {
      System.Boolean included = false;

      return (included);
    }

    public override Pdz AZ() {
      Pdz l_cdm = Pdz.n();

      return l_cdm;
    }

    public override System.Boolean TM() {
      System.Boolean l_negated = false;

      return l_negated;
    }

    /// <summary>
    /// Negation is ignored.
    /// </summary>
    public override void TG() {
      // Unsupported Operation
    }

    public PdC E() {
      PdC l_columns = m_columns;

      return l_columns;
    }

    public override System.Object AD() {
      // The clone shares the same column vector.
      System.Object l_obj = new PQv(E());

      return l_obj;
    }
  }
} // !ks230A
