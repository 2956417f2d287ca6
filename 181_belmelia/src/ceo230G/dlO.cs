/*
 * LAST_MONTH: copies A, M and u of bs.K() into a new bs and applies O(-1) to it; the arguments
 * only go to y.
 */
namespace ceo230G {
  sealed class dlO: cn {
    public dlO(): base("LAST_MONTH", 6, 0, 0) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      bs today = bs.K();
      bs result = new bs(today.A(), today.M(), today.u());
      result.O(-1);
      return result;
    }

  }
}
