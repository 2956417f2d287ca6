/*
 * LEN: null when u flags the argument, 0 when qd.Ft holds for its text, otherwise the character
 * count.
 */
namespace ceo230G {
  sealed class dYl: cn {
    public dYl(): base("LEN", 11, 1, 1) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0])) {
        return null;
      }

      string strValue = a.bW(args[0], null);
      if (qd.Ft(strValue)) {
        return 0;
      }

      return strValue.Length;
    }
  }
}
