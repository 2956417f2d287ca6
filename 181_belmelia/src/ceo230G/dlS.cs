/*
 * LDMONTH: reads the first argument as a bs (bs.K() by default), applies O with the optional
 * second argument, and returns a new bs built from A, M and gI.
 */
namespace ceo230G {
  sealed class dlS: cn {
    public dlS(): base("LDMONTH", 5, 1, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      bs date = a.bt(args[0], bs.K());

      if (args.Length >= 2) {
        int months = a.bU(args[1], 0);
        date.O(months);
      }

      return new bs(date.A(), date.M(), date.gI());
    }
  }
}
