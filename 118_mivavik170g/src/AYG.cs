/*
 * Serializes an aGJ value tree into one JSON-style string. Rf starts AppendValue at the root.
 * AppendValue recurses through AppendMember for document members and directly for array items,
 * writing into CJC builders. GT returns the text, or null before any Rf. extendedJson chooses the
 * $-keyed form over shell helpers such as ObjectId("..."). The static n and x helpers and the
 * format strings are also used by aYa.
 */
namespace mivavik170g
{
  using System;

  internal sealed class aYG : aYm
  {
    protected internal aYG(bool a, bool c)
    {
      this.extendedJson = a;
      this.rawDates = c;
    }

    public void Rf(aGJ a)
    {
      CJC c = new CJC();
      // The root is written with d false and every nested value with true; d only changes how
      // XE.cB writes strings.
      this.AppendValue(c, a, false);
      this.json =  c.ToString();
    }

    public Object GT()
    {
      Object result = this.json;
      return result;
    }

    private void AppendMember(CJC a, aGJ c)
    {
      if (null == c)
      {
        return;
      }
      // A member with no name (t null) is written as a bare value.
      if (c.t != null)
      {
        a.jG("\"").jG(c.t).jG("\"").jG(": ");
      }
      this.AppendValue(a, c, true);
    }

    private void AppendValue(CJC a, aGJ c, bool d)
    {
      int type = c.bwz;
      switch (type)
      {
        case 2:
        case 65535:
          a.jG(XE.cB(c.P, d));
          break;
        case 7:
          if (this.extendedJson)
          {
            a.jG(string.Format(aYG.U, c.P));
          }
          else
          {
            a.jG(aYG.n(aYG.Q, c.P, true));
          }
          break;
        case 18:
          if (this.extendedJson)
          {
            a.jG(string.Format(aYG.w, c.P));
          }
          else
          {
            a.jG(aYG.n(aYG.E, c.P, true));
          }
          break;
        case 19:
          if (this.extendedJson)
          {
            a.jG(string.Format(aYG.b, c.P));
          }
          else
          {
            a.jG(aYG.n(aYG.K, c.P, true));
          }
          break;
        case 9:
          // With rawDates and extendedJson both set, the stored string goes out unchanged.
          // Otherwise it is converted to milliseconds (0 if that fails) and formatted by aGL.n. In
          // extended form a negative value is written as the number itself, so -1000 gives {
          // "$date": "-1000" }; zero and above use the formatted date.
          if (this.rawDates && this.extendedJson)
          {
            a.jG(string.Format(aYG.i, c.P));
          }
          else
          {
            long millis = 0;
            try
            {
              millis = (long)kJ.v.n(c.P, 12, 255);
            }
            catch (Exception)
            {
            }
            string date = aGL.n((object)millis);
            if (this.extendedJson)
            {
              if (millis >= 0L)
              {
                a.jG(string.Format(aYG.i, date));
              }
              else
              {
                a.jG(string.Format(aYG.i, millis));
              }
            }
            else
            {
              a.jG(aYG.n(aYG.D, date, true));
            }
          }
          break;
        case 17:
          // An unconvertible value falls back to 0L, so the timestamp is written as 0 and 0
          // instead of raising an error.
          object value = 0L;
          try
          {
            value = kJ.v.n(c.P, 12, 255);
          }
          catch (Exception)
          {
          }
          int[] parts = aYG.x((long)value);
          if (this.extendedJson)
          {
            a.jG(string.Format(aYG.H, parts[0], parts[1]));
          }
          else
          {
            a.jG(aYG.n(aYG.t, parts[0] + ", " + parts[1], false));
          }
          break;
        case 5:
          int subtype = c.l;
          string data = "";
          try
          {
            if (subtype == 4)
            {
              data = c.P;
            }
            else
            {
              byte[] bytes = XE.mj(c.P, "ISO-8859-1");
              data = XE.QV(bytes);
            }
          }
          catch (Exception)
          {
          }
          if (this.extendedJson)
          {
            a.jG(string.Format(aYG.X, data, subtype));
          }
          else
          {
            a.jG(aYG.n(aYG.A, subtype + ", \"" + data + "\"", false));
          }
          break;
        case 1:
        case 6:
        case 8:
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 127:
        case 255:
          a.jG(c.P);
          break;
        // Content is built in its own builder so commas fall only between items, then wrapped in
        // braces or brackets. Members keep their keys; array items do not.
        case 3:
          CJC members = new CJC();
          for (int i = 0; i < c.j.W(); i++)
          {
            if (members.F() > 0)
            {
              members.jG(", ");
            }
            this.AppendMember(members, c.j.TU(i));
          }
          a.jG("{").jG(members.ToString()).jG("}");
          break;
        case 4:
          CJC items = new CJC();
          for (int i = 0; i < c.j.W(); i++)
          {
            if (items.F() > 0)
            {
              items.jG(", ");
            }
            this.AppendValue(items, c.j.TU(i), true);
          }
          a.jG("[").jG(items.ToString()).jG("]");
          break;
      }
    }

    /// <summary>
    /// Wraps c in a helper call. n("ObjectId", "abc", true) gives ObjectId("abc"); with d false c
    /// stays unquoted, as in Timestamp(5, 3).
    /// </summary>
    public static String n(String a, String c, bool d)
    {
      CJC builder = new CJC();
      if (d)
      {
        builder.jG(a).jG("(\"").jG(c).jG("\")");
      }
      else
      {
        builder.jG(a).jG("(").jG(c).jG(")");
      }
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Returns the upper then the lower 32 bits: 0x0000000500000003 gives [5, 3].
    /// </summary>
    public static int[] x(long a)
    {
      int high = (int)((a >> 32) & 0xffffffffL);
      int low = (int)(a & 0xffffffffL);
      return new Int32[2]
      {
        high,
        low
      };
    }

    private readonly bool extendedJson;

    private string json;

    private bool rawDates = false;

    public static String Q = "ObjectId";

    public static String D = "ISODate";

    public static String t = "Timestamp";

    public static String E = "NumberLong";

    public static String r = "NumberInt";

    public static String A = "BinData";

    public static String K = "NumberDecimal";

    /// <summary>
    /// Doubled braces are literal braces for string.Format, so U with abc yields { "$oid": "abc" }.
    /// </summary>
    public static String U = "{{ \"$oid\": \"{0}\" }}";

    public static String i = "{{ \"$date\": \"{0}\" }}";

    public static String H = "{{ \"$timestamp\": {{ \"t\": {0}, \"i\": {1}}} }}";

    public static String w = "{{ \"$numberLong\": \"{0}\" }}";

    public static String X = "{{ \"$binary\": \"{0}\", \"$type\": \"{1}\" }}";

    public static String b = "{{ \"$numberDecimal\": \"{0}\" }}";
  }
}
