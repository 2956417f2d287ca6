using System;

using MelmeTro;


namespace dwo230R {
/// <summary>
/// Message table for this driver; registered messages map to empty strings, so lookups fall back to
/// the original text.
/// </summary>
internal class Qyx : B {
    private Nmy<String, String> map = null;

    protected internal Qyx () {
      map = new Nmy<String, String> ();

      map.rB("Column '{0}' is required.", "");
      map.rB("Operator '{0}' not supported.", "");
      map.rB("The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions.", "");
    }

    public static RSBException I(String s, String s2, params object[] args) {
      RSBException data = yc.Y(T, s, s2, args);
      return data;
    }

    public String l(string p5, string p6) {
      var data = p6;

      // Only lookups in the yc.u category consult the map; an empty mapped value keeps the text
      // passed in.
      if (p5.Equals(yc.u)) {
        var retValue = map.b(p6);

        if (!KK.aG(retValue)) {
          data = retValue;
	}
      }
      return data;
    }

    public static Qyx T = new Qyx ();
}
}
