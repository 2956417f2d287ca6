/*
 * Builds layered mv handlers over a connection and holds static lookup tables. When the class is
 * first used, its static constructor stores five settings in a, keyed by gzf values, and maps
 * three upper-case dotted names in o to the types EYl, EYm and EYA.
 */
using System;

namespace garroDex
{
  internal class EYw
  {
    public static DCz<string, System.Type> o = new DCz<string, System.Type>();
    public static DCz<string, System.Type> G = null;
    public static gzj a = new gzj();

    /// <summary>
    /// Each layer receives the connection and the layer it wraps, with gCA innermost on null; mode
    /// gzS.i adds a Dqv layer between gCk and gEb.
    /// </summary>
    public static mv I(wE connection, gzS mode)
    {
      mv inner, middle, extra, outer, result;

      if (mode == gzS.i)
      {
        inner = new gCA(connection, null);
        middle = new gCk(connection, inner);
        extra = new Dqv(connection, middle);
        outer = new gEb(connection, extra);

        result = outer;
      }
      else
      {
        inner = new gCA(connection, null);
        middle = new gCk(connection, inner);
        outer = new gEb(connection, middle);

        result = outer;
      }

      return result;
    }

    static EYw()
    {
      a.c((gzf) 76, gqv.cbd);
      a.c((gzf) 4, (object) true);
      a.c((gzf) 70, new string[] { "User", "Server" });
      a.c((gzf) 58, (object) true);
      a.c((gzf) 89, new string[] { "FILETICKS", "yyyyMMddHHmmss.fZ" });

      o.p("MELMETRO.LDAPADOOPS.STOREDPROCEDURES"
              , typeof(EYl));

      o.p("MELMETRO.LDAPADOOPS.GETATTRIBUTES"
              , typeof(EYm));

      o.p("MELMETRO.LDAPADOOPS.LDAP"
              , typeof(EYA));
    }
  }
}
