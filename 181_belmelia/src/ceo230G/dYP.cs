/*
 * LOG10: null when u flags the argument, otherwise Math.Log10 of its double form wrapped by O (0
 * gives -Infinity, negatives NaN).
 */
using System;

namespace ceo230G {
  sealed class dYP: cn {
    public dYP(): base("LOG10", 8, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0])) {
        return null;
      }

      double value = a.bY(args[0], 1);
      return O(System.Math.Log10(value));
    }
  }
}
