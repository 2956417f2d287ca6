/*
 * Formats SQL for BigQuery. Identifiers are quoted in square brackets, table names render as
 * [v:E.S] from the table's parts, and string literals use backslash escaping. CAST, LOCATE and
 * CONCAT are rewritten; other functions go to the base formatter. tN ignores its settings and
 * returns a Sqlite dialect carrying a fresh TqN.
 */
using System;

namespace dbo200c {
  internal class TqN : Nuk {
    protected internal bool f;
    public TqN(NPD dialect) : base(dialect) {
      NDc quoting = NDc.T; quoting.a("[{0}]");
      quoting.F(true); Rb(quoting);
    }

    public override NPD tN(Iv settings) {
      return this.tN("");
    }

    public override NPD tN(string settings) {
      NPD dialect = NPD.v("Sqlite");
      TqN formatter = new TqN(bqb); dialect.I(formatter);
      return dialect;
    }

    public void b(bool enabled) {
      this.f = enabled;
    }

    public override void tV(NSL statement) {
      base.tV(statement);
      if (f) {
        u.J(0);
        bqi.J(0);
        A.J(0);
      }
    }

    /// <summary>
    /// An alias is added only when jq is true and neither jW nor jv is; alias t gives the base text
    /// followed by AS [t].
    /// </summary>
    protected internal override string tW(NIN table) {
      string text = base.tW(table);
      if (table.jW() || table.jv()) return text;
      if (!table.jq()) return text;
      return text + " AS [" + table.k() + "]";
    }

    /// <summary>
    /// Empty parts are dropped with their separators: v p, E d and S t give [p:d.t], and with E
    /// empty they give [p:t].
    /// </summary>
    public override string UR(NIN table) {
      fJk name = new fJk(); name.ii("[");
      if (!DZ.Kn(table.v())) {
        name.ii(table.v()); name.ii(":");
      }
      if (!DZ.Kn(table.E())) {
        name.ii(table.E()); name.ii(".");
      }
      name.ii(table.S()); name.ii("]");
      return name.ToString();
    }

    /// <summary>
    /// String literals of value type 2 get a backslash before each backslash or quote, so it's
    /// becomes 'it\'s'. Other literals, and the v case unless bqd.q is true, use the base output.
    /// </summary>
    public override string Uj(NIA literal) {
      if (literal.v() && !bqd.q()) return base.Uj(literal);
      NIv value = literal.jB();
      if (value.d() == (NIw)2) {
        string text = value.r("");
        fJk quoted = new fJk("'");
        for (int index = 0; index < text.Length; index++) {
          char ch = text[index];
          if (ch == '\\' || ch == '\'') quoted.ii('\\');
          quoted.ii(ch);
        }
        quoted.ii("'");
        return quoted.ToString();
      }
      return base.Uj(literal);
    }

    /// <summary>
    /// CAST maps int and bigint to INT64 and real to FLOAT64, keeps other type names as written,
    /// and wraps the result in an extra pair of parentheses. CONCAT quotes non-string literals as
    /// text, for example 1 becomes '1'. Non-literal arguments are wrapped in CAST(... AS STRING)
    /// around their formatted text.
    /// </summary>
    public override string Ul(NxI function) {
      string name = function.E();
      if (fJr.x(name, "CAST")) {
        fJk cast = new fJk();
        cast.ii("(").ii(name).ii("(");
        cast.ii(oK(function.F().u(0))).ii(" AS ");
        string type = function.F().u(1).jB().r("");
        if (DZ.tn("int", type)) {
          type = "INT64";
        }
        else if (DZ.tn("bigint", type)) {
          type = "INT64";
        }
        else if (DZ.tn("real", type)) {
          type = "FLOAT64";
        }
        return cast.ii(type).ii("))").ToString();
      }

      if (fJr.x(name, "LOCATE"))  //legacy mode it doesn't support the 'LOCATE' function 
        throw new Exception("It doesn't support the 'LOCATE' function in Legacy SQL, please configure the driver to use the Standard SQL.");
      if (fJr.x(name, "CONCAT"))
      {
        fJk concat = new fJk(); concat.ii(name).ii("(");
        NPv<NPe> arguments = function.F(); fJk list = new fJk();
        for (int index = 0; index < arguments.E(); ++index) {
          if (list.r() > 0) list.ii(", ");
          if (arguments.u(index) is NIA) {
            if (arguments.u(index).jB().d() != (NIw)2) {
              list.ii("'").ii(arguments.u(index).jB().r(null)).ii("'");
            }
            else {
              list.ii(oK(arguments.u(index)));
            }
          }
          else {
            list.ii("CAST(").ii(oK(arguments.u(index))).ii(" AS STRING)");
          }
        }
        return concat.ii(list.ToString()).ii(")").ToString();
      }
      return base.Ul(function);
    }
  }
}
