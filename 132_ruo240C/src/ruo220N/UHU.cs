/*
 * Defines an abstract base whose subclasses answer metadata lookups, each returning an array of
 * row objects, using references set once in the constructor. Static helpers back those lookups: a
 * null-safe string conversion, E, which turns the schema rows from gl.E into a key list, and Y,
 * which scans rows for a flag. The nested HS builds double-quoted dotted names and maps type names
 * to integer codes.
 */
namespace ruo220N {
  using System.CodeDom;
  using System.CodeDom.Compiler;
  using System.Data.Common;
  using Microsoft.CSharp;

  internal abstract class UHU {
    protected internal readonly UeD i;
    protected internal readonly kU k;
    protected internal readonly Ult F;
    protected internal readonly OU A;
    protected internal readonly int N = -1;
    public UHU(kU d, UeD e, Ult f) {
      // A is derived from d at construction and, being readonly, stays fixed for the object's
      // lifetime.
      this.k = d; this.i = e; this.F = f; this.A = d.uT();
    }

    internal abstract Rap[] gO(string p0, string p1, string p2);
    internal abstract RbU[] ge(string p0, string p1, string p2);
    internal abstract RaO[] pp(string p0, string p1, string p2, int p3);
    internal abstract RaS[] gV(string p0, string p1, string p2);
    internal abstract RbH[] Dc(string p0, string p1);
    internal abstract RbM[] gc(string p0, string p1, string p2);
    internal abstract RbY[] pJ(string p0, string p1, string p2, string[] p3);
    internal abstract RbS[] Fg(string p0);
    internal abstract RaQ[] Oy();

    /// <summary>
    /// Returns null for a null argument instead of throwing; otherwise returns the object's own
    /// ToString result.
    /// </summary>
    internal static string a(object d) {
      string _g;
      bool _g0 = d == null;
      if (_g0) {
        _g = null;
      } else {
        _g = d.ToString();
      }
      return _g;
    }
    /// <summary>
    /// Reads the schema rows for the given names, keeps only those whose CC() is true, and builds
    /// one RaD per kept row. With h true, the first argument is a running count over kept rows
    /// starting at 0, so kept rows found at positions 1 and 3 get 0 and 1. With h false, it is the
    /// row's own m() value.
    /// </summary>
    internal static RaD[] E(FQ d, string e, string f, string g, bool h) {
      iD IResultSetReader = gl.E(d, e, f, g);
      RaS[] pr = IResultSetReader.s();
      RMS<RaD> keys = new RMS<RaD>();
      int c = 0;
      int i = 0;
      while (i < pr.Length) {
        RaS p = pr[i];
        bool _g = p.CC();
        if (_g) {
          int _g0;
          RMS<RaD> _g1 = keys;
          if (h) {
            // Post-increment: the current count is used, then advanced for the next kept row.
            _g0 = c;
            c = _g0 + 1;
          } else {
            _g0 = p.m();
          }
          _g1.Add(RaD.H(_g0, p.R(), p.br(), p.w(), p.bO(), p));
        }
        i++;
      }
      RaD[] _g2;
      _g2 = keys.q();
      return _g2;
    }
    /// <summary>
    /// Returns true at the first row whose Ck() is true, and false when none match, including for
    /// an empty array.
    /// </summary>
    internal static bool Y(RaS[] d) {
      RaS[] schemaRows = d;
      int i = 0;
      while (i < schemaRows.Length) {
        RaS schemaRow = schemaRows[i];
        bool _g0 = schemaRow.Ck();
        if (_g0) {
          return true;
        }
        i++;
      }
      return false;
    }
    internal static class HS {
      /// <summary>
      /// Joins the non-null parts with dots and wraps each part in double quotes. The K() &gt; 0
      /// check keeps a dot from leading when earlier parts are null, so (null, "dbo", "T", null)
      /// gives "dbo"."T".
      /// </summary>
      public static string a(string d, string e, string f, string g) {
        nDj id = new nDj();
        string _g;
        bool _g0 = d != null;
        if (_g0) {
          id.yl("\"").yl(d).yl("\"");
        }
        _g0 = e != null;
        if (_g0) {
          _g0 = id.K() > 0;
          if (_g0) {
            id.yl(".");
          }
          id.yl("\"").yl(e).yl("\"");
        }
        _g0 = f != null;
        if (_g0) {
          _g0 = id.K() > 0;
          if (_g0) {
            id.yl(".");
          }
          id.yl("\"").yl(f).yl("\"");
        }
        _g0 = g != null;
        if (_g0) {
          _g0 = id.K() > 0;
          if (_g0) {
            id.yl(".");
          }
          id.yl("\"").yl(g).yl("\"");
        }
        _g = id.ToString();
        return _g;
      }
      /// <summary>
      /// Tests the name against each known type in order and returns the code of the first match,
      /// so several names share one code. Every character and text type, plus xml and table, gives
      /// 16; the binary-like, hierarchyid, spatial and sql_variant types give 1; float and real
      /// both give 15. "table" and "table type" are tested separately and give 16 and 13.
      /// </summary>
      public static int L(string d) {
        int _g;
        if (Sc.Cf("bigint", d) || Sc.Cf("bigint identity", d)) {
          _g = 12;
        } else if (Sc.Cf("numeric", d) || Sc.Cf("numeric identity", d)) {
          _g = 7;
        } else if (Sc.Cf("bit", d)) {
          _g = 3;
        } else if (Sc.Cf("smallint", d) || Sc.Cf("smallint identity", d)) {
          _g = 10;
        } else if (Sc.Cf("decimal", d) || Sc.Cf("decimal identity", d)) {
          _g = 7;
        } else if (Sc.Cf("smallmoney", d)) {
          _g = 7;
        } else if (Sc.Cf("money", d)) {
          _g = 7;
        } else if (Sc.Cf("int", d) || Sc.Cf("int identity", d)) {
          _g = 11;
        } else if (Sc.Cf("tinyint", d) || Sc.Cf("tinyint identity", d)) {
          _g = 2;
        } else if (Sc.Cf("UniqueIdentifier", d)) {
          _g = 9;
        } else if (Sc.Cf("float", d)) {
          _g = 15;
        } else if (Sc.Cf("real", d)) {
          _g = 15;
        } else if (Sc.Cf("date", d)) {
          _g = 5;
        } else if (Sc.Cf("datetimeoffset", d)) {
          _g = 6;
        } else if (Sc.Cf("datetime2", d)) {
          _g = 6;
        } else if (Sc.Cf("smalldatetime", d)) {
          _g = 6;
        } else if (Sc.Cf("datetime", d)) {
          _g = 6;
        } else if (Sc.Cf("time", d)) {
          _g = 17;
        } else if (Sc.Cf("char", d)) {
          _g = 16;
        } else if (Sc.Cf("varchar", d)) {
          _g = 16;
        } else if (Sc.Cf("text", d)) {
          _g = 16;
        } else if (Sc.Cf("nchar", d)) {
          _g = 16;
        } else if (Sc.Cf("nvarchar", d)) {
          _g = 16;
        } else if (Sc.Cf("ntext", d)) {
          _g = 16;
        } else if (Sc.Cf("binary", d)) {
          _g = 1;
        } else if (Sc.Cf("varbinary", d)) {
          _g = 1;
        } else if (Sc.Cf("image", d)) {
          _g = 1;
        } else if (Sc.Cf("timestamp", d) || Sc.Cf("rowversion", d)) {
          _g = 1;
        } else if (Sc.Cf("xml", d)) {
          _g = 16;
        } else if (Sc.Cf("table", d)) {
          _g = 16;
        } else if (Sc.Cf("hierarchyid", d)) {
          _g = 1;
        } else if (Sc.Cf("geography", d) || Sc.Cf("geometry", d)) {
          _g = 1;
        } else if (Sc.Cf("sql_variant", d)) {
          _g = 1;
        } else if (Sc.Cf("table type", d)) {
          _g = 13;
        } else {
          // cursor is the only name that throws; any other unmatched name returns -99.
          if (Sc.Cf("cursor", d)) {
            string message = "The data type '{0}' is not supported.";
            object[] args = new object[1];
            args[0] = d;
            throw UYk.f(null, message, args);
          }
          _g = -99;
        }
        return _g;
      }
    }
  }
}
