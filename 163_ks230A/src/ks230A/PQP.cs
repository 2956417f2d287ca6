using System;

namespace ks230A {
  /// <summary>
  /// A template class for query implementations.
  /// </summary>
  public class PQP : PoS {
    public PQP(oF c)
        : base(c) {
    }

    /// <summary>
    /// Visits this clause.
    /// </summary>
    /// <param name="c">
    /// a clause.
    /// </param>
    public override void JB(Pbd c) {
    }

    /// <summary>
    /// Parses a COMMIT statement; any token left after COMMIT is rejected.
    /// </summary>
    public PQP(Pdo p, oF c)
        : base(c) {
      p.k("COMMIT");

      // Check for errors.
      Pdb l_token = p.n();

      if (false == l_token.U()) {
        throw PgP.b("QueryException",
            "Unexpected token encountered: [{0}].",
            l_token.T);
      }
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>
    /// a clone.
    /// </returns>
    public override System.Object AD() {
      // Built with a null connection argument; the state comes from Ir.
      PQP l_obj = new PQP(null);

      l_obj.Ir(this);

      return l_obj;
    }

    /// <summary>
    /// Copies the given information to this instance.
    /// </summary>
    /// <param name="source">
    /// a commit.
    /// </param>
    protected override void Ir(PoS source) {
      base.Ir(source);
    }
  } // !PQP
} // !ks230A
