/*
 * LAST_WEEK: copies A, M and u of bs.K() into a new bs and applies p(-7) to it; the arguments only
 * go to y.
 */
namespace ceo230G {
  sealed class dlI: cn {
    public dlI(): base("LAST_WEEK", 6, 0, 0) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      bs today = bs.K();
      bs result = new bs(today.A(), today.M(), today.u());
      result.p(-7);
      return result;
    }

  }
}
