/*
 * Registered as MINUTE; yields null when u flags the first argument, else gK of its a.bt
 * conversion.
 */
namespace ceo230G {
  sealed class dYH: cn {
    public dYH(): base("MINUTE", 11, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      return u(args[0])? null: (object)a.bt(args[0], new bs()).gK();
    }
  }
}
