/*
 * MASK: keeps start leading and end trailing characters of the text and writes one mask character
 * for each character in between. Both start and end default to 0, so a call with two arguments
 * masks the whole text.
 */
namespace ceo230G {
  sealed class dYq: cn {
    public dYq(): base("MASK", 16, 2, 4) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      if (u(args[0]) || u(args[1])) {
        return null;
      }

      string text = a.bW(args[0], null);
      if (qd.Ft(text)) {
        return null;
      }

      string maskChar = a.bW(args[1], null);
      if (qd.Ft(maskChar)) {
        return null;
      }

      // A longer mask is rejected here; an empty one has already returned null.
      if (maskChar.Length > 1) {
        throw dlw.Lo("Function", dlw.y("The value for mask_character must be a single character"));
      }

      int start = 0;
      if (args.Length > 2) {
        start = a.bU(args[2], 0);
        if (start < 0) {
          throw dlw.Lo("Function", dlw.y("You must provide a positive number for {0} index.", new object[] {"start"}));
        }
      }

      int end = 0;
      if (args.Length > 3) {
        end = a.bU(args[3], 0);
        if (end < 0) {
          throw dlw.Lo("Function", dlw.y("You must provide a positive number for {0} index.", new object[] {"end"}));
        }
      }

      // For a 10-character text with start 2 and end 3 this is 5, so five mask characters go
      // between the kept pieces. When start plus end reach the length, the text comes back
      // unmasked.
      int maskLength = (text.Length - end - start);

      if (maskLength < 1) {
        return text;
      }

      lYJ result = new lYJ(lle.R(text, 0, start));
      for (int i = 0; i < maskLength; i++) {
        result.Fm(maskChar);
      }

      if (end > 0) {
        result.Fm(lle.R(text, text.Length - end));
      }

      return result.ToString();
    }
  }
}
