/*
 * MONTH: null when u flags the argument, else M of its a.bt conversion.
 */
namespace ceo230G {
  sealed class dYn: cn {
    public dYn(): base("MONTH", 11, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      return u(args[0])? null: (object)a.bt(args[0], new bs()).M();
    }
  }
}
