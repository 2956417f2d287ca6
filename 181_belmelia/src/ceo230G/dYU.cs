/*
 * LDWEEK: applies p with 7 - (l() + 1) to the argument date (bs.K() by default), then seven times
 * the optional second argument, and returns a new bs built from A, M and u.
 */
namespace ceo230G {
  sealed class dYU: cn {
    public dYU(): base("LDWEEK", 5, 1, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      bs date = a.bt(args[0], bs.K());

      date.p((7 - (date.l() + 1)));

      if (args.Length >= 2) {
        date.p(7 * a.bU(args[1], 0));
      }

      return new bs(date.A(), date.M(), date.u());
    }
  }
}
