/*
 * LDQUARTER: applies O with three times the optional quarter count, then rebuilds the date from A,
 * M and gI.
 */
namespace ceo230G {
  sealed class dlZ: cn {
    public dlZ(): base("LDQUARTER", 5, 1, 2) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      bs date = a.bt(args[0], bs.K());

      if (args.Length >= 2) {
        int quarters = a.bU(args[1], 0);
        date.O(quarters * 3);
      }

      // 2 - ((M() - 1) % 3) is 2, 1 or 0: for an M() of 5 it is 1, and for 3 it is 0.
      date.O(2 - ((date.M() - 1) % 3));

      return new bs(date.A(), date.M(), date.gI());
    }
  }
}
