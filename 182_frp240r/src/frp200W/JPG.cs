/*
 * Rewrites expressions, replacing each parameter reference with a literal. Non-parameter
 * expressions go to the base rewrite. A leading @ is removed from the name before it is compared
 * to the parameter names through bV.KL, and an unmatched reference is returned unchanged.
 */
using System;
using EvdeFen.Redshift;
using System.Security.Cryptography.X509Certificates;
using EVDEFEN;

namespace frp200W {
  internal sealed class JPG : cc {
    private JxR connection;
    private UdT parameters;
    public JPG(JxR c, UdT e) {
      connection = c;
      this.parameters = e;
    }
    protected override Uob TS(Uob expression) {
      if (!UQR.Q(expression)) {
        return base.TS(expression);
      }
      string name = ((UWJ)expression).o();
      if (!bV.yb(name) && name.StartsWith("@")) {
        name = PHE.j(name, 1);
      }
      Uox<Udc> enumerator = this.parameters.m();
      try {
        while (enumerator.MoveNext()) {
          Udc parameter = enumerator.Current;
          if (!bV.KL(parameter.L(), name)) {
            continue;
          }
          object value = parameter.I();
          // Values accepted by JxR.F become string literals from the connection's text form, with
          // single quotes doubled, so O'Brien becomes O''Brien. Other values become a UWP carrying
          // the parameter's c() type code.
          if (JxR.F(value)) {
            string text = connection.D(value);
            text = text.Replace("'", "''");
            return new UWJ(UWx.String, text);
          }
          return new UWJ(new UWP(parameter.c(), value, (Uda)null));
        }
      }
      finally {
        if (enumerator != null) {
          ((System.IDisposable)enumerator).Dispose();
        }
      }
      return expression;
    }
  }
}
