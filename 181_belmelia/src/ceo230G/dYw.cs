/*
 * LOG: null when u flags the value, otherwise ln(value) / ln(base), with base e by default,
 * wrapped by O. For example, LOG(8, 2) is 3.
 */
using System;

namespace ceo230G {
  sealed class dYw: cn {
    public dYw(): base("LOG", 8, 1, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0])) {
        return null;
      }

      double value = a.bY(args[0], 1);
      double logBase = 2.718281828459045;

      if (args.Length > 1) {
        logBase = a.bY(args[1], 2.718281828459045);
      }

      return O(System.Math.Log(value) / System.Math.Log(logBase));
    }
  }
}
