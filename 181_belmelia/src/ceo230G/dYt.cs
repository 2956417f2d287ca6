/*
 * MOD: null when u flags either argument. Otherwise the remainder is computed in the widest type
 * present, checked in the order double, float, long, short, then int. The sign follows the
 * dividend, so -7 and 3 give -1, and C# promotes short operands to int. A zero divisor gives NaN
 * on the floating paths and throws on the integer paths.
 */
using System;

namespace ceo230G {
  sealed class dYt: cn {
    public dYt(): base("MOD", -99, 2, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0]) || u(args[1])) {
        return null;
      }

      if (args[0] is double || args[1] is double) {
        Double l = a.bY(args[0], 0.0);
        Double r = a.bY(args[1], 0.0);

        return (l % r);
      }

      if (args[0] is float || args[1] is float) {
        float l = a.bq(args[0], 0.0F);
        float r = a.bq(args[1], 0.0F);

        return (l % r);
      }

      if (args[0] is long || args[1] is long) {
        long l = a.bH(args[0], 0);
        long r = a.bH(args[1], 0);

        return (l % r);
      }

      if (args[0] is short || args[1] is short) {
        short l = a.bo(args[0], 0);
        short r = a.bo(args[1], 0);

        return (l % r);
      }

      int left = a.bU(args[0], 0);
      int right = a.bU(args[1], 0);

      return left % right;
    }
  }
}
