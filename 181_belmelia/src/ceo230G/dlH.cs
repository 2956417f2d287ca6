/*
 * HOUR: null when u flags the argument, otherwise gC of its a.bt conversion, with a new bs as the
 * default.
 */
using System.Runtime.CompilerServices;


namespace ceo230G {
  sealed class dlH: cn {
    public dlH(): base("HOUR", 11, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      return u(args[0])? null: (object)a.bt(args[0], new bs()).gC();
    }

  }
}
