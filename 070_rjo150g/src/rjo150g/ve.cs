/*
 * Resolves a formatter name to a Type. A static table of built-in names is built on the first
 * call, and every later call only looks names up there. Names not in the table go to XuG.l, so the
 * result for them depends on that call. Only the Type is returned; creating an instance is left to
 * the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using rjo150g.lib.formatter;
using rjo150g.lib.melmetro;
using rjo150g.lib.@struct;
using melmetro;
using melmetro.lib;
using IDictionary = System.Collections.IDictionary;

namespace rjo150g {
  /// <summary>
  /// Summary description for FormatterFactory.
  /// </summary>
  internal class ve {
    /// <summary>
    /// Stays null until the first O call fills it. From then on the same table serves every lookup
    /// for the life of the process.
    /// </summary>
    private static XmQ<string, Type> formatters = null;

    public static Type O(String builtInName) {
      // The null check is the only guard. Once filled, the table is never rebuilt or extended
      // here.
      if (formatters == null) {
        formatters = new XmQ<string, Type>();
        // Declare all the built-in functions here as a map from name -> function
        formatters.d("MELMETRO.FORMATTERS.ABS2", typeof(jD));
        // Every key carries the full "MELMETRO.FORMATTERS." prefix, so a bare name such as "ABS2"
        // misses the table and falls through to XuG.l.
        formatters.d("MELMETRO.FORMATTERS.ACOS", typeof(jF));
        formatters.d("MELMETRO.FORMATTERS.ASCII", typeof(jo));
        formatters.d("MELMETRO.FORMATTERS.ASIN", typeof(jC));
        formatters.d("MELMETRO.FORMATTERS.ATAN", typeof(jn));
        formatters.d("MELMETRO.FORMATTERS.ATN2", typeof(jQ));
        // Several keys end in 2, such as CEILING2 and CHAR2; the key is that exact string, suffix
        // included.
        formatters.d("MELMETRO.FORMATTERS.CEILING2", typeof(ju));
        formatters.d("MELMETRO.FORMATTERS.CHAR2", typeof(jB));
        formatters.d("MELMETRO.FORMATTERS.CHARINDEX", typeof(jl));
        formatters.d("MELMETRO.FORMATTERS.CONCAT", typeof(jT));
        formatters.d("MELMETRO.FORMATTERS.CONTAINS2", typeof(jW));
        formatters.d("MELMETRO.FORMATTERS.COS", typeof(jv));
        formatters.d("MELMETRO.FORMATTERS.COT", typeof(ji));
        formatters.d("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(jp));
        formatters.d("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(jj));
        formatters.d("MELMETRO.FORMATTERS.DATEADD2", typeof(jZ));
        formatters.d("MELMETRO.FORMATTERS.DATEDIFF2", typeof(Zk));
        formatters.d("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(ZX));
        formatters.d("MELMETRO.FORMATTERS.DATENAME", typeof(Zy));
        formatters.d("MELMETRO.FORMATTERS.DATEPART", typeof(ZG));
        formatters.d("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(ZH));
        formatters.d("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(Zs));
        // FROM_UNIXTIME sits among the DATE entries rather than in alphabetical place. Lookup is
        // by key, and each name appears once, so the order of these calls does not change any
        // result.
        formatters.d("MELMETRO.FORMATTERS.FROM_UNIXTIME", typeof(Zn));
        formatters.d("MELMETRO.FORMATTERS.DAY2", typeof(Za));
        formatters.d("MELMETRO.FORMATTERS.DEGREES", typeof(Ze));
        formatters.d("MELMETRO.FORMATTERS.EOMONTH", typeof(Zr));
        formatters.d("MELMETRO.FORMATTERS.ENDSWITH2", typeof(Zm));
        formatters.d("MELMETRO.FORMATTERS.EXP", typeof(ZD));
        formatters.d("MELMETRO.FORMATTERS.EXPR2", typeof(ZF));
        formatters.d("MELMETRO.FORMATTERS.FLOOR2", typeof(Zo));
        formatters.d("MELMETRO.FORMATTERS.FORMAT", typeof(ZC));
        formatters.d("MELMETRO.FORMATTERS.GETDATE", typeof(ZQ));
        formatters.d("MELMETRO.FORMATTERS.GETUTCDATE", typeof(ZB));
        formatters.d("MELMETRO.FORMATTERS.INDEXOF", typeof(Zl));
        formatters.d("MELMETRO.FORMATTERS.ISDATE", typeof(ZT));
        formatters.d("MELMETRO.FORMATTERS.ISNULL", typeof(ZW));
        // The six JSON_ names map to six distinct types; no two entries anywhere in the table
        // share a type.
        formatters.d("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(Zp));
        formatters.d("MELMETRO.FORMATTERS.JSON_SUM", typeof(Xkk));
        formatters.d("MELMETRO.FORMATTERS.JSON_AVG", typeof(Zv));
        formatters.d("MELMETRO.FORMATTERS.JSON_MIN", typeof(ZZ));
        formatters.d("MELMETRO.FORMATTERS.JSON_MAX", typeof(Zj));
        formatters.d("MELMETRO.FORMATTERS.JSON_COUNT", typeof(Zi));
        formatters.d("MELMETRO.FORMATTERS.LEFT", typeof(XkX));
        formatters.d("MELMETRO.FORMATTERS.LEN", typeof(Xky));
        formatters.d("MELMETRO.FORMATTERS.LOG", typeof(XkG));
        formatters.d("MELMETRO.FORMATTERS.LOG10", typeof(XkH));
        formatters.d("MELMETRO.FORMATTERS.LOWER", typeof(Xks));
        formatters.d("MELMETRO.FORMATTERS.LTRIM", typeof(Xka));
        formatters.d("MELMETRO.FORMATTERS.MONTH2", typeof(Xkm));
        formatters.d("MELMETRO.FORMATTERS.NCHAR", typeof(Xkr));
        formatters.d("MELMETRO.FORMATTERS.PATINDEX", typeof(XkD));
        formatters.d("MELMETRO.FORMATTERS.PI", typeof(XkF));
        formatters.d("MELMETRO.FORMATTERS.POWER", typeof(Xko));
        formatters.d("MELMETRO.FORMATTERS.QUOTENAME", typeof(XkC));
        formatters.d("MELMETRO.FORMATTERS.RADIANS", typeof(Xkn));
        formatters.d("MELMETRO.FORMATTERS.RAND2", typeof(XkQ));
        formatters.d("MELMETRO.FORMATTERS.REPLACE2", typeof(Xku));
        formatters.d("MELMETRO.FORMATTERS.REPLICATE", typeof(XkB));
        formatters.d("MELMETRO.FORMATTERS.REVERSE", typeof(Xkl));
        formatters.d("MELMETRO.FORMATTERS.RIGHT", typeof(XkT));
        formatters.d("MELMETRO.FORMATTERS.ROUND2", typeof(XkW));
        formatters.d("MELMETRO.FORMATTERS.RTRIM", typeof(Xkv));
        formatters.d("MELMETRO.FORMATTERS.SIGN", typeof(Xki));
        formatters.d("MELMETRO.FORMATTERS.SIN", typeof(Xkp));
        formatters.d("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(Xkj));
        formatters.d("MELMETRO.FORMATTERS.SOUNDEX", typeof(XkZ));
        formatters.d("MELMETRO.FORMATTERS.SPACE", typeof(XXk));
        formatters.d("MELMETRO.FORMATTERS.SQRT2", typeof(XXX));
        formatters.d("MELMETRO.FORMATTERS.SQUARE", typeof(XXy));
        formatters.d("MELMETRO.FORMATTERS.STARTSWITH2", typeof(XXG));
        formatters.d("MELMETRO.FORMATTERS.STR", typeof(XXH));
        formatters.d("MELMETRO.FORMATTERS.STUFF", typeof(XXs));
        formatters.d("MELMETRO.FORMATTERS.SUBSTRING2", typeof(XXa));
        formatters.d("MELMETRO.FORMATTERS.SYSDATETIME", typeof(XXe));
        // SYSUTCDATETIME maps to Zu while its neighbours map to XX types. Only the pairing of key
        // and type matters, not type names.
        formatters.d("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(Zu));
        formatters.d("MELMETRO.FORMATTERS.TAN", typeof(XXm));
        formatters.d("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(XXr));
        formatters.d("MELMETRO.FORMATTERS.TRIM2", typeof(XXF));
        formatters.d("MELMETRO.FORMATTERS.TOSTRING", typeof(XXD));
        formatters.d("MELMETRO.FORMATTERS.UNICODE", typeof(XXo));
        formatters.d("MELMETRO.FORMATTERS.UPPER", typeof(XXC));
        formatters.d("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XXn));
        // The 83 entries run from ABS2 to YEAR2. Adding a built-in means adding one line here with
        // a key not yet used.
        formatters.d("MELMETRO.FORMATTERS.YEAR2", typeof(XXQ));
      }

      // A table hit returns the registered type directly, so the fallback below is never consulted
      // for a built-in name.
      if (formatters.ContainsKey(builtInName))
        return formatters.I(builtInName);
      // With no table entry, the result and any failure come from XuG.l.
      return XuG.l(builtInName);
    }
  }
}
