/*
 * Holds one typed value and turns it into text, numbers, booleans or objects on request, falling
 * back to a caller-supplied default when no value is held. The kind and the integer type code are
 * kept together: the kind-based constructors derive the code from the kind, and the code-based
 * constructor derives the kind through l. Every numeric and boolean conversion first renders the
 * value with m(null), so a null value produces the caller's default. I(Hr) caches its parsed
 * result, and cloning builds a fresh Hr from that cache rather than sharing it.
 */
using System;
using System.Globalization;

namespace eo160m
{
  internal class CmA : CIT
  {
    protected int o;
    protected Cmd p;
    protected object Q;
    protected CultureInfo g;
    /// <summary>
    /// Filled lazily by I(Hr) and set only after a successful parse.
    /// </summary>
    private Hr cachedNumber;
    /// <summary>
    /// Only the first entry is ever used, and only when the value is an Hr, or a string in P.
    /// </summary>
    private string[] formats = null;

    public CmA(Cmd type, string value) : this(type, value, null)
    {
    }

    /// <summary>
    /// Number maps to code 8 and Integer to 3; every other kind, Null included, gets 16.
    /// </summary>
    public CmA(Cmd type, string value, CultureInfo culture)
    {
      this.p = type;
      if (type == Cmd.Number)
      {
        this.o = 8;
      }
      else if (type == Cmd.Integer)
      {
        this.o = 3;
      }
      else
      {
        this.o = 16;
      }
      Q = value;
      g = culture;
    }

    /// <summary>
    /// The culture stays null here, so the numeric conversions below pass a null culture to WI.
    /// </summary>
    public CmA(int typeCode, object value, string[] valueFormats)
    {
      this.o = typeCode;
      this.p = l(typeCode, value);
      Q = value;
      this.formats = valueFormats;
    }

    private CmA()
    {
    }

    public int I()
    {
      int typeCode = this.o;
      return typeCode;
    }

    public Cmd O()
    {
      Cmd kind = this.p;
      return kind;
    }

    public CultureInfo j()
    {
      CultureInfo culture = g;
      return culture;
    }

    public object Y()
    {
      object value = Q;
      return value;
    }

    /// <summary>
    /// For an Hr value with formats this uses Eb with the first format; any other non-null value
    /// uses ToString; a null value returns defaultValue.
    /// </summary>
    public virtual string m(string defaultValue)
    {
      string text;
      if (Q != null)
      {
        if (this.formats != null && this.formats.Length > 0 && Q is Hr)
        {
          text = ((Hr)Q).Eb(this.formats[0]);
        }
        else
        {
          text = Q.ToString();
        }
      }
      else
      {
        text = defaultValue;
      }
      return text;
    }

    /// <summary>
    /// Unlike m, a value that is neither an Hr nor a string yields defaultValue instead of its
    /// ToString text; a string with formats is parsed with Hr.O before formatting.
    /// </summary>
    public virtual string P(string defaultValue, bool flag)
    {
      string text = defaultValue;
      if (Q != null)
      {
        if (this.formats != null && this.formats.Length > 0 && Q is Hr)
        {
          text = ((Hr)Q).P(this.formats[0], flag);
        }
        else if (Q is string)
        {
          if (this.formats != null && this.formats.Length > 0)
          {
            text = Hr.O((string)Q).P(this.formats[0], flag);
          }
          else
          {
            text = (string)Q;
          }
        }
      }
      return text;
    }

    /// <summary>
    /// When the text is blank by WI.pm, the default is returned and nothing is cached, so a later
    /// call parses again.
    /// </summary>
    public Hr I(Hr defaultValue)
    {
      if (cachedNumber == null)
      {
        string text = m(null);
        if (WI.pm(text))
        {
          return defaultValue;
        }
        cachedNumber = Hr.O(text);
      }
      return cachedNumber;
    }

    public int D(int defaultValue)
    {
      int value = WI.N(m(null), defaultValue, g);
      return value;
    }

    public double Y(double defaultValue)
    {
      double value = WI.R(m(null), defaultValue, g);
      return value;
    }

    /// <summary>
    /// If WI.pt throws, the text is retried with WI.R using default 0 and the instance culture.
    /// </summary>
    public object v(object defaultValue)
    {
      string text = m(null);
      object value;
      if (text == null)
      {
        value = defaultValue;
      }
      else
      {
        try
        {
          value = WI.pt(text);
        }
        catch (Exception)
        {
          value = WI.R(text, 0d, g);
        }
      }
      return value;
    }

    public bool e(bool defaultValue)
    {
      bool value = WI.K(m(null), defaultValue);
      return value;
    }

    /// <summary>
    /// Returns the one shared static instance, not a copy.
    /// </summary>
    public static CmA D()
    {
      CmA nullValue = N;
      return nullValue;
    }

    /// <summary>
    /// A null or DBNull value gives Null whatever the code. For example, code 3 with value 5 gives
    /// Integer, code 7 gives Number, code 6 gives Binary, and code 4 gives Unknown.
    /// </summary>
    private static Cmd l(int typeCode, object value)
    {
      Cmd kind;
      if (value == null || DBNull.Value.Equals(value))
      {
        kind = Cmd.Null;
      }
      else
      {
        switch (typeCode)
        {
          case 16:
            kind = Cmd.String;
            break;
          case 3:
            kind = Cmd.Integer;
            break;
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
            kind = Cmd.Number;
            break;
          case 5:
          case 6:
          case 17:
            kind = Cmd.Binary;
            break;
          default:
            kind = Cmd.Unknown;
            break;
        }
      }
      return kind;
    }

    /// <summary>
    /// Q and the formats array are copied as references; only the cached number is rebuilt.
    /// </summary>
    public object pG()
    {
      CmA copy = new CmA();
      copy.l(this);
      return copy;
    }

    protected void l(CmA other)
    {
      this.o = other.o;
      this.p = other.p;
      Q = other.Q;
      cachedNumber = other.cachedNumber == null ? null : new Hr(other.cachedNumber.v());
      this.formats = other.formats;
      g = other.g;
    }

    /// <summary>
    /// Built through the kind-based constructor, so its kind is Null while its code is 16.
    /// </summary>
    private static CmA N = new CmA(Cmd.Null, "NULL");
  } // class CmA
} // namespace
