/*
 * LTRIM: returns qd.bE of the argument's a.bW text, with no u check first.
 */
namespace ceo230G {
  sealed class dYk: cn {
    public dYk(): base("LTRIM", 16, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      return qd.bE(a.bW(args[0], null));
    }
  }
}
