/*
 * LOWER: null when u flags the argument, otherwise its a.bW text lowercased under the current
 * culture.
 */
using System;


namespace ceo230G {
  sealed class dYa: cn {
    public dYa(): base("LOWER", 16, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0])) {
        return null;
      }

      return a.bW(args[0], "").ToLower();
    }
  }
}
