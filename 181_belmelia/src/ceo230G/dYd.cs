/*
 * LEFT: null when u flags either argument, and a negative count throws.
 */
using System;

namespace ceo230G {
  sealed class dYd: cn {
    public dYd(): base("LEFT", 16, 2, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0]) || u(args[1])) {
        return null;
      }

      String strValue = a.bW(args[0], null);
      int count = -1;
      count = a.bU(args[1], 0);
      if (count < 0) {
        throw dlw.Lo("Function", dlw.y("The count value requires a positive number."));
      }

      // Clamping to the length keeps the count inside the string, so "abc" with a count of 5
      // passes 3, and a count of 0 passes 0.
      return lle.R(strValue, 0, Math.Min(strValue.Length, count));
    }
  }
}
