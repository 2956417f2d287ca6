/*
 * Copies the attributes named in d from a to b, skipping values that ITa.uo rejects; a name that
 * IGE.s matches to "limit" is instead written to b as MaxOutputItems, taken from a's Limit.
 */
namespace cpo160t {
internal class INL {
   public static void T(IkE a, IkE b, string[] d) {
       string[] g = d;
       for (int i = 0, n = g.Length; i < n; i++) {
           string attr = g[i];
           // limit does not match the key in the limit hint.
           if (IGE.s(attr, "limit")) {
               if (!ITa.uo(a.GetAttr("Limit"))) {
                  b.SetAttr("MaxOutputItems", ITa.i(a.GetAttr("Limit"), ""));
               }
           } else {
                string p = a.GetAttr(attr);
               if (!ITa.uo(p)) {
                  b.SetAttr(attr, p);
               }
           }
       }
  }
}
}
