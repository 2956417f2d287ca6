/*
 * LOCATE: calls Locator.bx with the second argument before the first and returns the position it
 * reports plus one.
 */
namespace ceo230G {
  sealed class dYY: cn {
    public dYY(): base("LOCATE", 11, 2, 3) {}

    private static lac Locator = new lac();


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0]) || u(args[1])) {
        return null;
      }

      string strValue1 = a.bW(args[0], null);
      string strValue2 = a.bW(args[1], null);
      string position;
      if (args.Length == 2) {
        position = Locator.bx(strValue2, strValue1);
      } else {
        // The third argument is 1-based and is handed over as 0-based text, so 3 becomes "2".
        int start = (a.bU(args[2], 0) - 1);
        position = Locator.bx(strValue2, strValue1, string.Concat(start));
      }
      // A position that does not parse reads as -1, which makes the result 0.
      return a.bU(position, -1) + 1;
    }
  }
}
