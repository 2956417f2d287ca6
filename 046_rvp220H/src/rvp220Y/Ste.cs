/*
 * Holds one boxed value and routes arithmetic, comparison and conversion between any two values
 * through a 13 by 13 table of shared operator instances. The table is indexed by the ordinals of
 * the fy kinds. Construction first normalizes FCU inputs, then TypeOf classifies the value. PM
 * reports that kind's ordinal, which picks the row; the other operand's ordinal, or the ordinal of
 * a default value chosen by a numeric data-type code, picks the column. OO, cN, cw and A screen
 * out empty operands before the lookup, and OO and A wrap operator failures with readable kind
 * names. Operators that parse strings, dates or times hand the parsed value back to that operand
 * through sa, and each mixed-type pair has a mirrored operator for the opposite argument order.
 */
using System;

namespace rvp220Y
{
  internal abstract class Ste : Stm
  {
    #region Static

    /// <summary>
    /// Indexed as Operators[left ordinal][right ordinal]. Row and column positions must follow the
    /// declaration order of the fy instances, because that order sets each ordinal. The static
    /// constructor fills the table, and the code below only reads it.
    /// </summary>
    private static TypeOperator[][] Operators;

    /// <summary>
    /// Each instance takes its ordinal from a static counter when it is constructed. Because the
    /// constructor is private, the thirteen static fields below are the only instances, numbered 0
    /// to 12 in declaration order. Both the table positions and TypeName depend on that numbering.
    /// </summary>
    public sealed class fy : System.IComparable<fy>
    {
      /// <summary>
      /// Holds the next ordinal to hand out; it advances once for each instance created.
      /// </summary>
      private static int next = 0;
      private int ordinal = 0;

      /// <summary>
      /// Reads the counter and then advances it, so H gets 0, N gets 1 and so on, up to fcq at 12.
      /// </summary>
      private fy()
      {
        ordinal = next++;
      }

      public int C()
      {
        return ordinal;
      }

      /// <summary>
      /// Orders two kinds by ordinal. The subtraction cannot overflow, because ordinals stay
      /// between 0 and 12.
      /// </summary>
      public int CompareTo(fy other)
      {
        return ordinal - other.ordinal;
      }

      #region type definitions

      /// <summary>
      /// Declaration order here fixes the ordinals used as table indexes. TypeName reports H as
      /// byte, N as short, g as integer, d as long, U as float, X as double, K as string, e as
      /// boolean, w as date, A as decimal, f as binary and S as time. TypeOf returns fcq for null
      /// and for unrecognized values. Reordering these lines would misalign every row and column of
      /// Operators.
      /// </summary>
      public static fy H = new fy();
      public static fy N = new fy();
      public static fy g = new fy();
      public static fy d = new fy();
      public static fy U = new fy();
      public static fy X = new fy();
      public static fy K = new fy();
      public static fy e = new fy();
      public static fy w = new fy();
      public static fy A = new fy();
      public static fy f = new fy();
      public static fy S = new fy();
      public static fy fcq = new fy();

      #endregion
    }

    /// <summary>
    /// Row i holds the operators for a left operand whose kind has ordinal i, and column j those
    /// for a right operand of ordinal j. For example, row 2, column 3 is IntLongOperator: an int on
    /// the left and a long on the right. GenericOperator entries fall back to same-type IComparable
    /// comparison, a null sum and an unchanged cast. The last row and the last column are
    /// GenericOperator throughout, so the fcq kind always gets the generic behaviour.
    /// </summary>
    static Ste()
    {
      // Rows run in the order byte, short, integer, long, float, double, string, boolean, date,
      // decimal, binary, time, fcq. Within each row, the columns follow the same order.
      Operators = new TypeOperator[][]
      {
        new TypeOperator[]
        {
          ByteByteOperator.Instance, ByteShortOperator.Instance, ByteIntOperator.Instance,
          ByteLongOperator.Instance, ByteFloatOperator.Instance, ByteDoubleOperator.Instance,
          ByteStringOperator.Instance, ByteBoolOperator.Instance, GenericOperator.Instance,
          ByteDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          ShortByteOperator.Instance, ShortShortOperator.Instance, ShortIntOperator.Instance,
          ShortLongOperator.Instance, ShortFloatOperator.Instance, ShortDoubleOperator.Instance,
          ShortStringOperator.Instance, ShortBoolOperator.Instance, GenericOperator.Instance,
          ShortDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          IntByteOperator.Instance, IntShortOperator.Instance, IntIntOperator.Instance,
          IntLongOperator.Instance, IntFloatOperator.Instance, IntDoubleOperator.Instance,
          IntStringOperator.Instance, IntBoolOperator.Instance, GenericOperator.Instance,
          IntDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          LongByteOperator.Instance, LongShortOperator.Instance, LongIntOperator.Instance,
          LongLongOperator.Instance, LongFloatOperator.Instance, LongDoubleOperator.Instance,
          LongStringOperator.Instance, LongBoolOperator.Instance, GenericOperator.Instance,
          LongDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          FloatByteOperator.Instance, FloatShortOperator.Instance, FloatIntOperator.Instance,
          FloatLongOperator.Instance, FloatFloatOperator.Instance, FloatDoubleOperator.Instance,
          FloatStringOperator.Instance, FloatBoolOperator.Instance, GenericOperator.Instance,
          FloatDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          DoubleByteOperator.Instance, DoubleShortOperator.Instance, DoubleIntOperator.Instance,
          DoubleLongOperator.Instance, DoubleFloatOperator.Instance, DoubleDoubleOperator.Instance,
          DoubleStringOperator.Instance, DoubleBoolOperator.Instance, GenericOperator.Instance,
          DoubleDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          StringByteOperator.Instance, StringShortOperator.Instance, StringIntOperator.Instance,
          StringLongOperator.Instance, StringFloatOperator.Instance, StringDoubleOperator.Instance,
          StringStringOperator.Instance, StringBoolOperator.Instance, StringDateOperator.Instance,
          StringDecimalOperator.Instance, GenericOperator.Instance, StringTimeOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          BoolByteOperator.Instance, BoolShortOperator.Instance, BoolIntOperator.Instance,
          BoolLongOperator.Instance, BoolFloatOperator.Instance, BoolDoubleOperator.Instance,
          BoolStringOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          BoolDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          DateStringOperator.Instance, GenericOperator.Instance, DateDateOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, DateTimeOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          DecimalByteOperator.Instance, DecimalShortOperator.Instance, DecimalIntOperator.Instance,
          DecimalLongOperator.Instance, DecimalFloatOperator.Instance, DecimalDoubleOperator.Instance,
          DecimalStringOperator.Instance, DecimalBoolOperator.Instance, GenericOperator.Instance,
          DecimalDecimalOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, BinaryBinaryOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          TimeStringOperator.Instance, GenericOperator.Instance, TimeDateOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, TimeTimeOperator.Instance,
          GenericOperator.Instance
        },
        new TypeOperator[]
        {
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance, GenericOperator.Instance, GenericOperator.Instance,
          GenericOperator.Instance
        }
      };
    }

    #region instance variables

    /// <summary>
    /// Kind of the current value. SetValue keeps it in step with value, and PM exposes its ordinal
    /// as the table index.
    /// </summary>
    private fy type;
    /// <summary>
    /// Boxed current value. Null marks the empty state that PJ reports, and every operation in this
    /// class tests for it before touching an operator.
    /// </summary>
    private object value = null;

    #endregion

    /// <summary>
    /// Abstract. Its result is passed as the data-type code when StringDateOperator and
    /// DateStringOperator parse the string operand.
    /// </summary>
    public abstract int PG();

    /// <summary>
    /// Normalization must come before SetValue, so that an FCU input is classified by the object it
    /// was turned into.
    /// </summary>
    protected Ste(object initial, bool asTime)
    {
      initial = NormalizeValue(initial, asTime);
      SetValue(initial);
    }

    /// <summary>
    /// Adjusts an FCU in place according to a data-type code. Code 17 calls date.Jm(2), code 5
    /// calls date.Jm(1), and code 6 or any other code leaves the FCU untouched.
    /// </summary>
    public static void p(FCU date, int dataType)
    {
      if (dataType == 6)
        return;

      if (dataType == 17)
        date.Jm(2);
      else if (dataType == 5)
        date.Jm(1);
    }

    /// <summary>
    /// Non-FCU inputs, including null, pass through unchanged. An FCU becomes an FhG through ToTime
    /// when asTime is set and date.yL() returns 2; TypeOf then classifies it as S. Otherwise the
    /// FCU is replaced by date.yE(), which ParseDate shows to be a DateTime and which TypeOf
    /// classifies as w.
    /// </summary>
    static object NormalizeValue(object input, bool asTime)
    {
      object result;

      if (!(input is FCU))
        result = input;
      else
      {
        FCU date = (FCU)input;

        result = asTime && date.yL() == 2 ? ToTime(date) : (object)date.yE();
      }

      return result;
    }

    /// <summary>
    /// Builds an FhG from four values read off the FCU. Constructor normalization,
    /// TimeStringOperator and TimeDateOperator all use this one conversion, so their time values
    /// agree.
    /// </summary>
    static FhG ToTime(FCU date)
    {
      return FhG.C(date.yd(), date.yB(), date.yI(), date.yj());
    }

    /// <summary>
    /// Turns the item's ordinal back into a kind name for error messages. A non-null value
    /// classified as fcq falls to the last branch, which reports its runtime type name, for example
    /// System.Guid for a Guid.
    /// </summary>
    static string TypeName(Stm item)
    {
      int typeId = item.PM();

      if (typeId == Ste.fy.H.C())
        return "byte";
      else if (typeId == Ste.fy.N.C())
        return "short";
      else if (typeId == Ste.fy.g.C())
        return "integer";
      else if (typeId == Ste.fy.d.C())
        return "long";
      else if (typeId == Ste.fy.U.C())
        return "float";
      else if (typeId == Ste.fy.X.C())
        return "double";
      else if (typeId == Ste.fy.K.C())
        return "string";
      else if (typeId == Ste.fy.e.C())
        return "boolean";
      else if (typeId == Ste.fy.w.C())
        return "date";
      else if (typeId == Ste.fy.A.C())
        return "decimal";
      else if (typeId == Ste.fy.f.C())
        return "binary";
      else if (typeId == Ste.fy.S.C())
        return "time";
      else
        return item.PV().GetType().ToString();
    }

    /// <summary>
    /// Recomputes the kind before storing the value, so type and value always describe the same
    /// object. Both the constructor and sx go through here.
    /// </summary>
    void SetValue(object newValue)
    {
      type = TypeOf(newValue);
      value = newValue;
    }

    /// <summary>
    /// Ordinal of the current kind, from 0 to 12, used directly as a row or column index into
    /// Operators.
    /// </summary>
    public int PM()
    {
      return type.C();
    }

    /// <summary>
    /// Operators unbox this result with direct casts, so the kind reported by PM must match the
    /// value's runtime type.
    /// </summary>
    public virtual object PV()
    {
      return value;
    }

    /// <summary>
    /// Replaces the value and reclassifies it, so a later comparison may select a different
    /// operator row.
    /// </summary>
    public virtual void sx(object newValue)
    {
      SetValue(newValue);
    }

    /// <summary>
    /// The base version ignores its argument. Parsing operators call it on the operand they
    /// converted, for example a string read as an int by IntStringOperator, so an override can keep
    /// the converted form. Without an override, the operand keeps its original value and kind.
    /// </summary>
    public virtual void sa(object newValue)
    {
    }

    /// <summary>
    /// Every empty value hashes to -1, whatever its kind. Any other value uses the boxed value's
    /// own GetHashCode.
    /// </summary>
    public override int GetHashCode()
    {
      return PJ() ? -1 : value.GetHashCode();
    }

    /// <summary>
    /// Equality means OO returns 0, so it follows the same cross-type rules. An int 1 and a long 1
    /// are equal through IntLongOperator, and two empty values are equal.
    /// </summary>
    public virtual bool o(Stm other, SmG context)
    {
      return OO(other, context) == 0;
    }

    /// <summary>
    /// Every emptiness check in this class goes through this method, and derived types may override
    /// it.
    /// </summary>
    public virtual bool PJ()
    {
      return value == null;
    }

    /// <summary>
    /// Null handling runs before the table lookup, because operators unbox PV() without checks.
    /// Empty sorts before any value. A null or empty other gives 0 if this is also empty and
    /// int.MaxValue otherwise; an empty this against a value gives -int.MaxValue. For two values,
    /// the row is this kind and the column is the other's kind. For example, a double 2.5 against
    /// an int 3 uses DoubleIntOperator and returns -1.
    /// </summary>
    public virtual int OO(Stm other, SmG context)
    {
      try
      {
        if (other == null || other.PJ())
          return PJ() ? 0 : int.MaxValue;
        else if (PJ())
          return -int.MaxValue;

        return Operators[PM()][other.PM()].Compare(this, other, context);
      }
      catch (System.Exception ex)
      {
        // Any operator failure, such as an invalid unboxing or a parse error, is rethrown naming
        // both kinds, with the original as inner exception. The message names the other kind first
        // and this kind second.
        String thisType = TypeName(this);
        String otherType = TypeName(other);

        throw new System.Exception("Cannot compare data type of " + otherType + " to " + thisType + " [" + 
          ex.Message + "]", ex);
      }
    }

    /// <summary>
    /// Boxed values match only their exact type, since a boxed int is neither a long nor a short,
    /// so the order of these checks does not change the outcome. Null and every unlisted type, such
    /// as char or uint, map to fcq.
    /// </summary>
    static fy TypeOf(object input)
    {
      if (input == null)
        return fy.fcq;
      else if (input is long)
        return fy.d;
      else if (input is int)
        return fy.g;
      else if (input is double)
        return fy.X;
      else if (input is float)
        return fy.U;
      else if (input is bool)
        return fy.e;
      else if (input is String)
        return fy.K;
      else if (input is DateTime)
        return fy.w;
      else if (input is short)
        return fy.N;
      else if (input is byte)
        return fy.H;
      else if (input is decimal)
        return fy.A;
      else if (input is byte[])
        return fy.f;
      else if (input is FhG)
        return fy.S;

      return fy.fcq;
    }

    /// <summary>
    /// Either operand empty yields a new Std holding null. Otherwise the pair's operator computes
    /// the sum, which is wrapped in a new Std. Int 3 plus long 4 goes through IntLongOperator and
    /// yields a boxed long 7, and short plus short yields an int because C# promotes both to int.
    /// GenericOperator and the time operators return null, giving a Std holding null. Boolean pairs
    /// throw from Fail, and nothing here catches that.
    /// </summary>
    public static Stm cN(Stm left, Stm right, SmG context)
    {
      if (left.PJ() || right.PJ())
        return new Std((object)null);

      return new Std(Operators[left.PM()][right.PM()].Add(left, right, context));
    }

    /// <summary>
    /// Uses the same empty-operand rule and dispatch as cN, but through Subtract. For dates, times,
    /// binary data and GenericOperator pairs, the result is an int ordering value rather than an
    /// arithmetic difference. For example, an earlier date minus a later one gives a negative int.
    /// </summary>
    public static Stm cw(Stm left, Stm right, SmG context)
    {
      if (left.PJ() || right.PJ())
        return new Std((object)null);

      return new Std(Operators[left.PM()][right.PM()].Subtract(left, right, context));
    }

    /// <summary>
    /// Divides the held number by a long divisor. A missing or empty dividend, or a zero divisor,
    /// returns SYV.e without dividing. Every non-decimal number is divided in double arithmetic, so
    /// int 7 by 2 gives 3.5 rather than 3. A decimal stays decimal, so 7m by 2 gives 3.5m. Strings,
    /// booleans, dates and the remaining kinds fall through to SYV.e.
    /// </summary>
    public static Stm S(Stm dividend, long divisor)
    {
      if (dividend == null || dividend.PJ() || divisor == 0)
        return SYV.e;

      object number = dividend.PV();

      if (number is float)
        return new Std((float)number / (double)divisor);
      else if (number is double)
        return new Std((double)number / divisor);
      else if (number is short)
        return new Std((short)number / (double)divisor);
      else if (number is int)
        return new Std((int)number / (double)divisor);
      else if (number is long)
        return new Std((long)number / (double)divisor);
      else if (number is byte)
        return new Std((byte)number / (double)divisor);
      else if (number is decimal)
        return new Std((decimal)number / (decimal)divisor);

      return SYV.e;
    }

    private sealed class Defaults
    {
      public static Stm ByteZero = new Std((byte)0);
      public static Stm ShortZero = new Std((short)0);
      public static Stm IntZero = new Std(0);
      public static Stm LongZero = new Std(0L);
      public static Stm FloatZero = new Std(0.0f);
      public static Stm DoubleZero = new Std(0.0d);
      public static Stm EmptyString = new Std(String.Empty);
      public static Stm True = new Std(true);
      public static Stm Now = new Std(System.DateTime.Now);
      public static Stm DecimalZero = new Std(new decimal(0));
      /// <summary>
      /// A single zero byte; its kind f supplies the binary column for conversions.
      /// </summary>
      public static Stm Binary = new Std(new byte[1]);
      public static Stm Time = new Std(FhG.C(0, 0, 0, 0));
      public static Stm Null = new Std((object)null);
    }

    #endregion

    #region static methods

    /// <summary>
    /// Maps a numeric data-type code to a default value; cQ uses only that default's kind, as the
    /// column for a conversion. Codes 7 and 21 share the decimal default, and codes 6, 5 and 17 all
    /// share Now. Any code not listed gets the empty default, whose kind is fcq.
    /// </summary>
    public static Stm I(int dataType, SmG context)
    {
      // This check must come before the switch, because case 2 there always picks the byte
      // default. When context.Qh() is true, code 2 gets the time default instead.
      if (dataType == 2 && context.Qh())
        return Defaults.Time;

      switch (dataType)
      {
        case 2:             return Defaults.ByteZero;
        case 16:            return Defaults.EmptyString;
        case 11:            return Defaults.IntZero;
        case 12:            return Defaults.LongZero;
        case 10:            return Defaults.ShortZero;
        case 3:             return Defaults.True;
        case 15:            return Defaults.FloatZero;
        case 8:             return Defaults.DoubleZero;
        case 7:
        case 21:            return Defaults.DecimalZero;
        case 6:             return Defaults.Now;
        case 5:             return Defaults.Now;
        case 17:            return Defaults.Now;
        case 1:             return Defaults.Binary;
      }

      return Defaults.Null;
    }

    /// <summary>
    /// Converts item toward the kind with ordinal targetTypeId, using the operator at the item's
    /// row and that column. dataType is passed through for operators that parse, such as
    /// StringDateOperator. A null or empty item is returned as it is. Many operators return the
    /// item unchanged; for example, a float cast toward the short column keeps its float value. The
    /// result therefore need not have the target kind.
    /// </summary>
    public static Stm A(Stm item, int targetTypeId, int dataType, SmG context)
    {
      try
      {
        if (item == null || item.PJ())
          return item;

        return Operators[item.PM()][targetTypeId].Cast(item, dataType, context);
      }
      catch (System.Exception ex)
      {
          // Failures are rethrown naming only the source kind, with the original exception kept as
          // inner exception.
          string itemType = TypeName(item);

          throw new System.Exception("Cannot convert value of type " + itemType + " [" +
            ex.Message + "]", ex);
      }
    }

    public static Stm cQ(Stm item, int dataType, SmG context)
    {
      return A(item, I(dataType, context).PM(), dataType, context);
    }

    #endregion

    #region type implementations

    /// <summary>
    /// Contract for one ordered pair of kinds: left has the row kind and right the column kind.
    /// Methods unbox with direct casts, so calling one with other kinds throws
    /// InvalidCastException. Add and Subtract return a boxed result or null, and Compare returns a
    /// negative, zero or positive int. Cast converts an item of the row kind toward the column
    /// kind, or returns it unchanged.
    /// </summary>
    private abstract class TypeOperator
    {
      public abstract object Add(Stm left, Stm right, SmG context);
      public abstract object Subtract(Stm left, Stm right, SmG context);
      public abstract int Compare(Stm left, Stm right, SmG context);
      public abstract Stm Cast(Stm item, int dataType, SmG context);
    }

    /// <summary>
    /// Fallback for pairs without dedicated arithmetic. Add gives null, Subtract gives the
    /// comparison result, and Cast returns the item untouched. DateDateOperator,
    /// StringStringOperator and BinaryBinaryOperator extend it.
    /// </summary>
    private class GenericOperator : TypeOperator
    {
      public static GenericOperator Instance = new GenericOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return null;
      }

      /// <summary>
      /// Compares only when one runtime type is assignable from the other, which for the value
      /// kinds here means the same type; an int against a date, for instance, throws with both kind
      /// names. IComparable values use their own CompareTo, so false sorts before true. Any other
      /// values are ordered by the difference of their hash codes, and equal hash codes give 0.
      /// </summary>
      int CompareValues(Stm left, Stm right)
      {
        object a = left.PV();
        object b = right.PV();

        if (!(a.GetType().IsAssignableFrom(b.GetType()) || b.GetType().IsAssignableFrom(a.GetType())))
        {
          String leftType = TypeName(left);
          String rightType = TypeName(right);

          throw new System.Exception("Impossible to cast type of " + leftType + " to " + rightType +
            " for value '" + a.ToString() + "'");
        }

        if (a is System.IComparable && b is System.IComparable)
          return ((System.IComparable)a).CompareTo(b);

        return a.GetHashCode() - b.GetHashCode();
      }

      /// <summary>
      /// Returns the comparison result boxed as an int, so cw on two booleans, say, yields an
      /// ordering value.
      /// </summary>
      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return CompareValues(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return CompareValues(left, right);
      }

      /// <summary>
      /// Converting toward a column served by GenericOperator leaves both value and kind as they
      /// were.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Compares two DateTime values after converting both to UTC, so a Local and a Utc value for
    /// the same instant compare equal. By .NET rules, ToUniversalTime treats an Unspecified value
    /// as local time. Also supplies ParseDate to the two string-date subclasses.
    /// </summary>
    private class DateDateOperator : GenericOperator
    {
      public new static DateDateOperator Instance = new DateDateOperator();

      protected int CompareDates(System.DateTime a, System.DateTime b)
      {
        return System.DateTime.Compare(a.ToUniversalTime(), b.ToUniversalTime());
      }

      /// <summary>
      /// Subtracting dates gives the ordering value from Compare, not a TimeSpan.
      /// </summary>
      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      /// <summary>
      /// Converts the operand to text with Convert.ToString, then parses it through
      /// context.NY(true).E. It passes 17 when dataType is 17 and 6 for every other code. A null
      /// parse result throws; otherwise the FCU's yE() result is returned as a DateTime. The cast
      /// to FCU throws InvalidCastException if E returns some other non-null type.
      /// </summary>
      protected System.DateTime ParseDate(Stm item, int dataType, SmG context)
      {
        string text = System.Convert.ToString(item.PV());

        FCU parsed = (FCU)context.NY(true).E(text, dataType == 17 ? 17 : 6, 0);

        if (parsed == null)
          throw new System.Exception("Wrong date/time/timestamp literal.");

        return parsed.yE();
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        System.DateTime a = (System.DateTime)left.PV();
        System.DateTime b = (System.DateTime)right.PV();

        return CompareDates(a, b);
      }
    }

    /// <summary>
    /// String on the left, date on the right. The string is parsed using the right operand's PG()
    /// as the data-type code, handed back to the left operand through sa, and then compared in UTC.
    /// </summary>
    private sealed class StringDateOperator : DateDateOperator
    {
      public new static StringDateOperator Instance = new StringDateOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        System.DateTime a = ParseDate(left, right.PG(), context);
        System.DateTime b = (System.DateTime)right.PV();

        left.sa(a);

        return CompareDates(a, b);
      }

      /// <summary>
      /// Parses with the requested code and wraps the DateTime in a new Std. An unparsable string
      /// throws from ParseDate, and A wraps that error.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseDate(item, dataType, context));
      }
    }

    /// <summary>
    /// Mirror of StringDateOperator with the string on the right. It parses with the left operand's
    /// PG() and hands the DateTime back to the right operand.
    /// </summary>
    private sealed class DateStringOperator : DateDateOperator
    {
      public new static DateStringOperator Instance = new DateStringOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        System.DateTime a = (System.DateTime)left.PV();
        System.DateTime b = ParseDate(right, left.PG(), context);

        right.sa(b);

        return CompareDates(a, b);
      }

      /// <summary>
      /// A date cast toward the string column comes back unchanged, still holding a DateTime.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Add concatenates the two strings. Subtract is inherited from GenericOperator, so it returns
    /// string.CompareTo ordering rather than text.
    /// </summary>
    private sealed class StringStringOperator : GenericOperator
    {
      public new static StringStringOperator Instance = new StringStringOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (string)left.PV() + (string)right.PV();
      }

      /// <summary>
      /// context.QT() selects SRV.k or SRV.v for the comparison. The same flag makes Cast lowercase
      /// its result.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        return context.QT() ? SRV.k((string)left.PV(), (string)right.PV()) : SRV.v((string)left.PV(), (string)right.PV());
      }

      /// <summary>
      /// ToLower follows the current culture's casing rules.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        string text = System.Convert.ToString(item.PV());

        return new Std(context.QT() ? text.ToLower() : text);
      }
    }

    /// <summary>
    /// Short on the left, float on the right. The short is widened to float for every operation, so
    /// short 2 plus float 0.5 gives float 2.5. FloatShortOperator reuses these methods with the
    /// arguments swapped.
    /// </summary>
    private class ShortFloatOperator : TypeOperator
    {
      public static ShortFloatOperator Instance = new ShortFloatOperator();

      float Difference(Stm left, Stm right)
      {
        return (short)left.PV() - (float)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (short)left.PV() + (float)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      /// <summary>
      /// Compares explicitly rather than by difference, since a float difference cannot serve
      /// directly as an int result. If either side is NaN, both tests fail and the result is -1.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        float a = (short)left.PV();
        float b = (float)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      /// <summary>
      /// Widens the short to float; for example, 7 becomes 7f.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((float)(short)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair: each method calls the base with right and left swapped, and negates wherever
    /// order matters. Float 5.5 minus short 2 computes the base's 2 - 5.5 = -3.5 and negates it to
    /// 3.5.
    /// </summary>
    private sealed class FloatShortOperator : ShortFloatOperator
    {
      public new static FloatShortOperator Instance = new FloatShortOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(float)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      /// <summary>
      /// A float is not narrowed to short; the item comes back unchanged.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Int on the left, float on the right, with the int widened to float. A float keeps 24 bits of
    /// precision, so 16777217 becomes 16777216f before any operation.
    /// </summary>
    private class IntFloatOperator : TypeOperator
    {
      public static IntFloatOperator Instance = new IntFloatOperator();

      float Difference(Stm left, Stm right)
      {
        return (int)left.PV() - (float)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (int)left.PV() + (float)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        float a = (int)left.PV();
        float b = (float)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((float)(int)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over IntFloatOperator. Comparing float 2.5 with int 3 asks the base to compare
    /// 3 with 2.5, gets 1 and returns -1.
    /// </summary>
    private sealed class FloatIntOperator : IntFloatOperator
    {
      public new static FloatIntOperator Instance = new FloatIntOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(float)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      /// <summary>
      /// The float stays a float.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Short on the left, double on the right. Every short converts to double exactly, so no
    /// rounding happens before comparison.
    /// </summary>
    private class ShortDoubleOperator : TypeOperator
    {
      public static ShortDoubleOperator Instance = new ShortDoubleOperator();

      double Difference(Stm left, Stm right)
      {
        return (short)left.PV() - (double)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (short)left.PV() + (double)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (short)left.PV();
        double b = (double)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      /// <summary>
      /// Widens the short to double; for example, 7 becomes 7.0.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((double)(short)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ShortDoubleOperator: arguments are swapped, and Subtract and Compare
    /// results are negated.
    /// </summary>
    private sealed class DoubleShortOperator : ShortDoubleOperator
    {
      public new static DoubleShortOperator Instance = new DoubleShortOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(double)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      /// <summary>
      /// A double is not narrowed to short; the item comes back unchanged.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Int on the left, double on the right. Every int is exactly representable as a double, so
    /// mixed comparisons are exact.
    /// </summary>
    private class IntDoubleOperator : TypeOperator
    {
      public static IntDoubleOperator Instance = new IntDoubleOperator();

      double Difference(Stm left, Stm right)
      {
        return (int)left.PV() - (double)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (int)left.PV() + (double)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (int)left.PV();
        double b = (double)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((double)(int)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over IntDoubleOperator. Double 2.5 minus int 3 computes the base's 3 - 2.5 =
    /// 0.5 and negates it to -0.5.
    /// </summary>
    private sealed class DoubleIntOperator : IntDoubleOperator
    {
      public new static DoubleIntOperator Instance = new DoubleIntOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(double)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      /// <summary>
      /// A double is not narrowed to int; the item comes back unchanged.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Base for every pair that mixes a boolean with a number or string. Arithmetic with a boolean
    /// always throws through Fail, so subclasses supply only Compare and Cast.
    /// </summary>
    private abstract class BooleanOperator : TypeOperator
    {
      /// <summary>
      /// Throws with both kind names and the left value's text. Because it always throws, the null
      /// returns after it in Add and Subtract are never reached.
      /// </summary>
      void Fail(Stm left, Stm right)
      {
        String leftType = TypeName(left);
        String rightType = TypeName(right);

        throw new System.Exception("Cannot cast data type of " + leftType + " to " + rightType +
          " for value '" + left.PV().ToString() + "'");
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        Fail(left, right);
        return null;
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        Fail(left, right);
        return null;
      }
    }

    private class ShortBoolOperator : BooleanOperator
    {
      public static ShortBoolOperator Instance = new ShortBoolOperator();

      /// <summary>
      /// Any non-zero short counts as 1, and true counts as 1. Short 5 against true gives 1 - 1 =
      /// 0, and short 0 against true gives -1.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        return (((short)left.PV() == 0) ? 0 : 1) - ((bool)right.PV() ? 1 : 0);
      }

      /// <summary>
      /// Only a value equal to 1 becomes true; 0 and any other number, such as 5, become false.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((short)item.PV() == 1);
      }
    }

    /// <summary>
    /// Compare swaps and negates, so true against short 0 gives -(0 - 1) = 1. Cast leaves the
    /// boolean as it is.
    /// </summary>
    private sealed class BoolShortOperator : ShortBoolOperator
    {
      public new static BoolShortOperator Instance = new BoolShortOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    private class IntBoolOperator : BooleanOperator
    {
      public static IntBoolOperator Instance = new IntBoolOperator();

      /// <summary>
      /// Any non-zero int counts as 1 and true as 1, so int -3 against false gives 1 - 0 = 1.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        return (((int)left.PV() == 0) ? 0 : 1) - ((bool)right.PV() ? 1 : 0);
      }

      /// <summary>
      /// Only an int equal to 1 becomes true.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((int)item.PV() == 1);
      }
    }

    /// <summary>
    /// Boolean on the left, int on the right. Compare reuses the base with operands swapped and
    /// negates; Cast keeps the boolean.
    /// </summary>
    private sealed class BoolIntOperator : IntBoolOperator
    {
      public new static BoolIntOperator Instance = new BoolIntOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    private class LongBoolOperator : BooleanOperator
    {
      public static LongBoolOperator Instance = new LongBoolOperator();

      /// <summary>
      /// Any non-zero long counts as 1. Long 0 against true gives 0 - 1 = -1.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        return (((long)left.PV() == 0L) ? 0 : 1) - ((bool)right.PV() ? 1 : 0);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((long)item.PV() == 1L);
      }
    }

    /// <summary>
    /// Boolean on the left, long on the right. Compare is the negated base result, and Cast returns
    /// the boolean unchanged.
    /// </summary>
    private sealed class BoolLongOperator : LongBoolOperator
    {
      public new static BoolLongOperator Instance = new BoolLongOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    private class FloatBoolOperator : BooleanOperator
    {
      public static FloatBoolOperator Instance = new FloatBoolOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        // NaN is not equal to 0f, so a NaN float counts as 1, just like any other non-zero value.
        return (((float)left.PV() == 0f) ? 0 : 1) - ((bool)right.PV() ? 1 : 0);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        // Only exactly 1f becomes true; 0.5f becomes false.
        return new Std((float)item.PV() == 1f);
      }
    }

    /// <summary>
    /// Boolean on the left, float on the right. Compare is the negated base result, and Cast keeps
    /// the boolean.
    /// </summary>
    private sealed class BoolFloatOperator : FloatBoolOperator
    {
      public new static BoolFloatOperator Instance = new BoolFloatOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    private class DoubleBoolOperator : BooleanOperator
    {
      public static DoubleBoolOperator Instance = new DoubleBoolOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        // Any double other than 0d counts as 1, so 0.1 against true gives 0.
        return (((double)left.PV() == 0d) ? 0 : 1) - ((bool)right.PV() ? 1 : 0);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((double)item.PV() == 1d);
      }
    }

    /// <summary>
    /// Boolean on the left, double on the right. Compare is the negated base result, and Cast keeps
    /// the boolean.
    /// </summary>
    private sealed class BoolDoubleOperator : DoubleBoolOperator
    {
      public new static BoolDoubleOperator Instance = new BoolDoubleOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    private class StringBoolOperator : BooleanOperator
    {
      public static StringBoolOperator Instance = new StringBoolOperator();

      /// <summary>
      /// The left value is cast directly to string. The text is true when SRV.o matches it against
      /// "true", "t" or "1", and false when it matches "false", "f" or "0". Text that matches
      /// neither set goes to base.Subtract, which is BooleanOperator.Subtract and throws through
      /// Fail, so unrecognized text never yields a value.
      /// </summary>
      bool ParseBoolean(Stm left, Stm right, SmG context)
      {
        string text = (string)left.PV();
        bool result = SRV.o(text, "true") || SRV.o(text, "t") || SRV.o(text, "1");

        if (!result && !(SRV.o(text, "false") || SRV.o(text, "f") || SRV.o(text, "0")))
          base.Subtract(left, right, context);

        return result;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        bool a = ParseBoolean(left, right, context);

        // Hands the parsed boolean back to the left operand before both sides become 0 or 1. For
        // example, "t" against false gives 1.
        left.sa(a);

        return (a ? 1 : 0) - ((bool)right.PV() ? 1 : 0);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        // Passes the item as both operands, so a parse failure reports the item's kind twice.
        return new Std(ParseBoolean(item, item, context));
      }
    }

    /// <summary>
    /// Boolean on the left, string on the right. Compare parses the string through the base with
    /// the operands swapped and negates the result. Cast leaves the boolean unchanged rather than
    /// producing text.
    /// </summary>
    private sealed class BoolStringOperator : StringBoolOperator
    {
      public new static BoolStringOperator Instance = new BoolStringOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Short on the left, string on the right. The string is parsed to short on every call, and the
    /// parsed value is handed back through sa. Add and Subtract yield an int, because C# promotes
    /// short arithmetic.
    /// </summary>
    private class ShortStringOperator : TypeOperator
    {
      public static ShortStringOperator Instance = new ShortStringOperator();

      int Difference(Stm left, Stm right)
      {
        return (short)left.PV() - ParseShort(right);
      }

      /// <summary>
      /// short.Parse uses the current culture, so "40000" overflows and "12a" fails. Either failure
      /// becomes a new exception carrying only the original message text.
      /// </summary>
      protected short ParseShort(Stm item)
      {
        try
        {
          short parsed = short.Parse(item.PV().ToString());
          item.sa(parsed);

          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Error parsing '" + item.PV() + "' as short: " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (short)left.PV() + ParseShort(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      /// <summary>
      /// A short cast toward the string column stays a short.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      /// <summary>
      /// Returns the int difference, whose sign is the order; for two shorts it cannot overflow.
      /// Short 5 against "7" gives -2.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }
    }

    private sealed class StringShortOperator : ShortStringOperator
    {
      public new static StringShortOperator Instance = new StringShortOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      /// <summary>
      /// For this pair the base Compare is the same difference as the base Subtract. So "7" minus
      /// short 5 gives -(5 - 7) = 2.
      /// </summary>
      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      /// <summary>
      /// Parses the string into a short and wraps it. ParseShort also hands the short back to the
      /// original item through sa.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseShort(item));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Int on the left, string on the right; the string is parsed with int.Parse on every call and
    /// handed back through sa.
    /// </summary>
    private class IntStringOperator : TypeOperator
    {
      public static IntStringOperator Instance = new IntStringOperator();

      int Difference(Stm left, Stm right)
      {
        return (int)left.PV() - ParseInt(right);
      }

      protected int ParseInt(Stm item)
      {
        try
        {
          int parsed = int.Parse(item.PV().ToString());
          item.sa(parsed);

          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Error parsing '" + item.PV() + "' as integer: " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (int)left.PV() + ParseInt(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      /// <summary>
      /// Compares explicitly rather than by difference, because int subtraction can overflow and
      /// flip the sign, for example int.MinValue against 1.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        int a = (int)left.PV();
        int b = ParseInt(right);

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }
    }

    /// <summary>
    /// String on the left, int on the right; every method reuses the base with operands swapped,
    /// negating Subtract and Compare.
    /// </summary>
    private sealed class StringIntOperator : IntStringOperator
    {
      public new static StringIntOperator Instance = new StringIntOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(int)base.Subtract(right, left, context);
      }

      /// <summary>
      /// Parses the string into an int; this is the path cQ takes for a string with code 11.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseInt(item));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Long on the left, string on the right; the string is parsed with long.Parse and handed back
    /// through sa.
    /// </summary>
    private class LongStringOperator : TypeOperator
    {
      public static LongStringOperator Instance = new LongStringOperator();

      long Difference(Stm left, Stm right)
      {
        return (long)left.PV() - ParseLong(right);
      }

      protected long ParseLong(Stm item)
      {
        try
        {
          long parsed = long.Parse(item.PV().ToString());
          item.sa(parsed);

          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Error parsing '" + item.PV() + "' as long: " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (long)left.PV() + ParseLong(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      /// <summary>
      /// Explicit tests avoid the overflow a long difference could hit near long.MinValue or
      /// long.MaxValue.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        long a = (long)left.PV();
        long b = ParseLong(right);

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }
    }

    /// <summary>
    /// String on the left, long on the right, reusing the base with operands swapped and negated.
    /// </summary>
    private sealed class StringLongOperator : LongStringOperator
    {
      public new static StringLongOperator Instance = new StringLongOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(long)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseLong(item));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Float on the left, string on the right. float.Parse uses the current culture's number
    /// format, so whether "1.5" reads as one and a half depends on that culture.
    /// </summary>
    private class FloatStringOperator : TypeOperator
    {
      public static FloatStringOperator Instance = new FloatStringOperator();

      float Difference(Stm left, Stm right)
      {
        return (float)left.PV() - ParseFloat(right);
      }

      protected float ParseFloat(Stm item)
      {
        try
        {
          float parsed = float.Parse(item.PV().ToString());
          item.sa(parsed);

          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Error parsing '" + item.PV() + "' as float: " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (float)left.PV() + ParseFloat(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        float a = (float)left.PV();
        float b = ParseFloat(right);

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }
    }

    /// <summary>
    /// String on the left, float on the right. Cast parses the string into a float and hands it
    /// back through sa.
    /// </summary>
    private sealed class StringFloatOperator : FloatStringOperator
    {
      public new static StringFloatOperator Instance = new StringFloatOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(float)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseFloat(item));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Double on the left, string on the right. double.Parse follows the current culture, and the
    /// parsed double is handed back through sa.
    /// </summary>
    private class DoubleStringOperator : TypeOperator
    {
      public static DoubleStringOperator Instance = new DoubleStringOperator();

      double Difference(Stm left, Stm right)
      {
        return (double)left.PV() - ParseDouble(right);
      }

      protected double ParseDouble(Stm item)
      {
        try
        {
          double parsed = double.Parse(item.PV().ToString());
          item.sa(parsed);

          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Error parsing '" + item.PV() + "' as double: " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (double)left.PV() + ParseDouble(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (double)left.PV();
        double b = ParseDouble(right);

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }
    }

    /// <summary>
    /// String on the left, double on the right; Subtract and Compare are negated base results with
    /// the operands swapped.
    /// </summary>
    private sealed class StringDoubleOperator : DoubleStringOperator
    {
      public new static StringDoubleOperator Instance = new StringDoubleOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(double)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseDouble(item));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Long on the left, float on the right. The long is converted to float before every operation,
    /// so large longs round to the nearest float.
    /// </summary>
    private class LongFloatOperator : TypeOperator
    {
      public static LongFloatOperator Instance = new LongFloatOperator();

      float Difference(Stm left, Stm right)
      {
        return (long)left.PV() - (float)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (long)left.PV() + (float)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        float a = (long)left.PV();
        float b = (float)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((float)(long)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over LongFloatOperator; Cast keeps the float rather than narrowing it to long.
    /// </summary>
    private sealed class FloatLongOperator : LongFloatOperator
    {
      public new static FloatLongOperator Instance = new FloatLongOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(float)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Long on the left, double on the right. Longs beyond 2^53 in magnitude may round when
    /// widened: 9007199254740993 becomes 9007199254740992.
    /// </summary>
    private class LongDoubleOperator : TypeOperator
    {
      public static LongDoubleOperator Instance = new LongDoubleOperator();

      double Difference(Stm left, Stm right)
      {
        return (long)left.PV() - (double)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (long)left.PV() + (double)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (long)left.PV();
        double b = (double)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((double)(long)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over LongDoubleOperator; Cast returns the double unchanged.
    /// </summary>
    private sealed class DoubleLongOperator : LongDoubleOperator
    {
      public new static DoubleLongOperator Instance = new DoubleLongOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(double)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Add yields an int, so 30000 plus 30000 gives 60000 rather than overflowing a short. Compare
    /// uses the int difference, which cannot overflow for two shorts.
    /// </summary>
    private sealed class ShortShortOperator : TypeOperator
    {
      public static ShortShortOperator Instance = new ShortShortOperator();

      int Difference(Stm left, Stm right)
      {
        return (short)left.PV() - (short)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (short)left.PV() + (short)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Add and Subtract use plain int arithmetic. Compare tests explicitly, since the difference of
    /// two ints can overflow.
    /// </summary>
    private sealed class IntIntOperator : TypeOperator
    {
      public static IntIntOperator Instance = new IntIntOperator();

      int Difference(Stm left, Stm right)
      {
        return (int)left.PV() - (int)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (int)left.PV() + (int)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        int a = (int)left.PV();
        int b = (int)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Short on the left, int on the right; the short is widened to int, so all results are int.
    /// </summary>
    private class ShortIntOperator : TypeOperator
    {
      public static ShortIntOperator Instance = new ShortIntOperator();

      int Difference(Stm left, Stm right)
      {
        return (short)left.PV() - (int)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (short)left.PV() + (int)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        int a = (short)left.PV();
        int b = (int)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      /// <summary>
      /// Widens the short to int; for example, -5 stays -5 as an int.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((int)(short)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ShortIntOperator: int 10 minus short 3 computes the base's 3 - 10 = -7
    /// and negates it to 7. Cast keeps the int.
    /// </summary>
    private sealed class IntShortOperator : ShortIntOperator
    {
      public new static IntShortOperator Instance = new IntShortOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(int)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Short on the left, long on the right; the short is widened, so Add and Subtract return boxed
    /// longs.
    /// </summary>
    private class ShortLongOperator : TypeOperator
    {
      public static ShortLongOperator Instance = new ShortLongOperator();

      long Difference(Stm left, Stm right)
      {
        return (short)left.PV() - (long)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (short)left.PV() + (long)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        long a = (short)left.PV();
        long b = (long)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((long)(short)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ShortLongOperator; Cast returns the long unchanged.
    /// </summary>
    private sealed class LongShortOperator : ShortLongOperator
    {
      public new static LongShortOperator Instance = new LongShortOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(long)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Int on the left, long on the right; the int is widened, so int 3 plus long 4 gives long 7.
    /// </summary>
    private class IntLongOperator : TypeOperator
    {
      public static IntLongOperator Instance = new IntLongOperator();

      long Difference(Stm left, Stm right)
      {
        return (int)left.PV() - (long)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (int)left.PV() + (long)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        long a = (int)left.PV();
        long b = (long)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((long)(int)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over IntLongOperator; a long cast toward the int column is not narrowed.
    /// </summary>
    private sealed class LongIntOperator : IntLongOperator
    {
      public new static LongIntOperator Instance = new LongIntOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(long)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Plain long arithmetic; Compare tests explicitly instead of subtracting, so values near the
    /// long range compare correctly.
    /// </summary>
    private sealed class LongLongOperator : TypeOperator
    {
      public static LongLongOperator Instance = new LongLongOperator();

      long Difference(Stm left, Stm right)
      {
        return (long)left.PV() - (long)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (long)left.PV() + (long)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        long a = (long)left.PV();
        long b = (long)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Compare returns -1 whenever either value is NaN, including NaN against NaN.
    /// </summary>
    private sealed class FloatFloatOperator : TypeOperator
    {
      public static FloatFloatOperator Instance = new FloatFloatOperator();

      float Difference(Stm left, Stm right)
      {
        return (float)left.PV() - (float)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (float)left.PV() + (float)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        float a = (float)left.PV();
        float b = (float)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Double on the left, float on the right. The float's binary value is kept when widened, so
    /// 0.1f becomes about 0.100000001490116 and does not equal the double 0.1.
    /// </summary>
    private class DoubleFloatOperator : TypeOperator
    {
      public static DoubleFloatOperator Instance = new DoubleFloatOperator();

      double Difference(Stm left, Stm right)
      {
        return (double)left.PV() - (float)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (double)left.PV() + (float)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (double)left.PV();
        double b = (float)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Mirrored pair over DoubleFloatOperator. Unlike most mirrored classes here, Cast converts: a
    /// float becomes a double.
    /// </summary>
    private sealed class FloatDoubleOperator : DoubleFloatOperator
    {
      public new static FloatDoubleOperator Instance = new FloatDoubleOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(double)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((double)(float)item.PV());
      }
    }

    /// <summary>
    /// Both sides are doubles. Compare gives -1 whenever either side is NaN.
    /// </summary>
    private sealed class DoubleDoubleOperator : TypeOperator
    {
      public static DoubleDoubleOperator Instance = new DoubleDoubleOperator();

      double Difference(Stm left, Stm right)
      {
        return (double)left.PV() - (double)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (double)left.PV() + (double)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (double)left.PV();
        double b = (double)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Exact decimal arithmetic. Decimal operators throw OverflowException past the decimal range;
    /// OO and A wrap that exception, but cN and cw do not.
    /// </summary>
    private class DecimalDecimalOperator : TypeOperator
    {
      public static DecimalDecimalOperator Instance = new DecimalDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + (decimal)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - (decimal)right.PV();
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = (decimal)right.PV();

        return a.CompareTo(b);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Decimal on the left, long on the right. The long converts exactly through the decimal
    /// constructor.
    /// </summary>
    private class DecimalLongOperator : DecimalDecimalOperator
    {
      public new static DecimalLongOperator Instance = new DecimalLongOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + new decimal((long)right.PV());
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - new decimal((long)right.PV());
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = new decimal((long)right.PV());

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// Long on the left, decimal on the right. Cast converts the long exactly, so 5L becomes 5m.
    /// </summary>
    private sealed class LongDecimalOperator : DecimalLongOperator
    {
      public new static LongDecimalOperator Instance = new LongDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(new decimal((long)item.PV()));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Decimal on the left, short on the right; the short converts exactly.
    /// </summary>
    private class DecimalShortOperator : DecimalDecimalOperator
    {
      public new static DecimalShortOperator Instance = new DecimalShortOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + new decimal((short)right.PV());
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - new decimal((short)right.PV());
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = new decimal((short)right.PV());

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// Short on the left, decimal on the right; Cast turns the short into an equal decimal.
    /// </summary>
    private sealed class ShortDecimalOperator : DecimalShortOperator
    {
      public new static ShortDecimalOperator Instance = new ShortDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(new decimal((short)item.PV()));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Decimal on the left, int on the right; the int converts exactly.
    /// </summary>
    private class DecimalIntOperator : DecimalDecimalOperator
    {
      public new static DecimalIntOperator Instance = new DecimalIntOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + new decimal((int)right.PV());
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - new decimal((int)right.PV());
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = new decimal((int)right.PV());

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// Int on the left, decimal on the right; Cast turns the int into an equal decimal.
    /// </summary>
    private sealed class IntDecimalOperator : DecimalIntOperator
    {
      public new static IntDecimalOperator Instance = new IntDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(new decimal((int)item.PV()));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Decimal on the left, float on the right. new decimal(float) keeps at most seven significant
    /// digits, so 1.23456789f converts to 1.234568m. The constructor throws OverflowException for
    /// NaN, infinities and out-of-range values.
    /// </summary>
    private class DecimalFloatOperator : DecimalDecimalOperator
    {
      public new static DecimalFloatOperator Instance = new DecimalFloatOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + new decimal((float)right.PV());
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - new decimal((float)right.PV());
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = new decimal((float)right.PV());

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// Float on the left, decimal on the right; Cast converts with the same seven-digit rounding.
    /// </summary>
    private sealed class FloatDecimalOperator : DecimalFloatOperator
    {
      public new static FloatDecimalOperator Instance = new FloatDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(new decimal((float)item.PV()));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    /// <summary>
    /// Decimal on the left, double on the right. new decimal(double) throws OverflowException for
    /// NaN, infinities and magnitudes beyond the decimal range, such as 1e30.
    /// </summary>
    private class DecimalDoubleOperator : DecimalDecimalOperator
    {
      public new static DecimalDoubleOperator Instance = new DecimalDoubleOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + new decimal((double)right.PV());
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - new decimal((double)right.PV());
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = new decimal((double)right.PV());

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// Double on the left, decimal on the right; Cast applies the same double-to-decimal conversion
    /// and can throw the same way.
    /// </summary>
    private sealed class DoubleDecimalOperator : DecimalDoubleOperator
    {
      public new static DoubleDecimalOperator Instance = new DoubleDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(new decimal((double)item.PV()));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    private class DecimalStringOperator : DecimalDecimalOperator
    {
      public new static DecimalStringOperator Instance = new DecimalStringOperator();

      /// <summary>
      /// decimal.Parse follows the current culture. A failure becomes a new exception whose message
      /// is Parsing error followed by the original message.
      /// </summary>
      protected decimal ParseDecimal(Stm item)
      {
        try
        {
          decimal parsed = decimal.Parse(item.PV().ToString());
          item.sa(parsed);
          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Parsing error " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + ParseDecimal(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - ParseDecimal(right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = ParseDecimal(right);

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// String on the left, decimal on the right. Cast parses the string into a decimal and hands it
    /// back through sa.
    /// </summary>
    private sealed class StringDecimalOperator : DecimalStringOperator
    {
      public new static StringDecimalOperator Instance = new StringDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseDecimal(item));
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    private class DecimalBoolOperator : BooleanOperator
    {
      public static DecimalBoolOperator Instance = new DecimalBoolOperator();

      /// <summary>
      /// True counts as 1m and false as 0m, and the decimal is compared as it is. So 0.5m against
      /// true gives -1, and 2m against true gives 1.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = (bool)right.PV() ? 1 : 0;

        return a.CompareTo(b);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        // Decimal equality ignores scale, so both 1m and 1.0m become true; every other value
        // becomes false.
        bool result = (decimal)item.PV() == 1;

        return new Std(result);
      }
    }

    /// <summary>
    /// Boolean on the left, decimal on the right. Compare is the negated base result, and Cast
    /// keeps the boolean.
    /// </summary>
    private sealed class BoolDecimalOperator : DecimalBoolOperator
    {
      public new static BoolDecimalOperator Instance = new BoolDecimalOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Both bytes promote to int, so 200 plus 100 gives int 300 without wrapping. The difference,
    /// always between -255 and 255, serves as the comparison.
    /// </summary>
    private sealed class ByteByteOperator : TypeOperator
    {
      public static ByteByteOperator Instance = new ByteByteOperator();

      int Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - (byte)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + (byte)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Byte on the left, short on the right. The int difference serves as the comparison, and it
    /// cannot overflow for these ranges.
    /// </summary>
    private class ByteShortOperator : TypeOperator
    {
      public static ByteShortOperator Instance = new ByteShortOperator();

      int Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - (short)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + (short)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        // Widens the byte to short; for example, 200 becomes 200.
        return new Std((short)(byte)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ByteShortOperator; Cast leaves the short as it is.
    /// </summary>
    private sealed class ShortByteOperator : ByteShortOperator
    {
      public new static ShortByteOperator Instance = new ShortByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(int)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Byte on the left, int on the right; results are int, and Compare tests explicitly because
    /// the int side may be extreme.
    /// </summary>
    private class ByteIntOperator : TypeOperator
    {
      public static ByteIntOperator Instance = new ByteIntOperator();

      int Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - (int)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + (int)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        int a = (byte)left.PV();
        int b = (int)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((int)(byte)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ByteIntOperator; Cast returns the int unchanged.
    /// </summary>
    private sealed class IntByteOperator : ByteIntOperator
    {
      public new static IntByteOperator Instance = new IntByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(int)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Byte on the left, long on the right; the byte is widened, so results are longs.
    /// </summary>
    private class ByteLongOperator : TypeOperator
    {
      public static ByteLongOperator Instance = new ByteLongOperator();

      long Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - (long)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + (long)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        long a = (byte)left.PV();
        long b = (long)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((long)(byte)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ByteLongOperator; Cast returns the long unchanged.
    /// </summary>
    private sealed class LongByteOperator : ByteLongOperator
    {
      public new static LongByteOperator Instance = new LongByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(long)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Byte on the left, float on the right; every byte is exact as a float.
    /// </summary>
    private class ByteFloatOperator : TypeOperator
    {
      public static ByteFloatOperator Instance = new ByteFloatOperator();

      float Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - (float)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + (float)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        float a = (byte)left.PV();
        float b = (float)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((float)(byte)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ByteFloatOperator; Cast keeps the float.
    /// </summary>
    private sealed class FloatByteOperator : ByteFloatOperator
    {
      public new static FloatByteOperator Instance = new FloatByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(float)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Byte on the left, double on the right; the byte is widened exactly.
    /// </summary>
    private class ByteDoubleOperator : TypeOperator
    {
      public static ByteDoubleOperator Instance = new ByteDoubleOperator();

      double Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - (double)right.PV();
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + (double)right.PV();
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        double a = (byte)left.PV();
        double b = (double)right.PV();

        return (a == b) ? 0 : ((a > b) ? 1 : -1);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std((double)(byte)item.PV());
      }
    }

    /// <summary>
    /// Mirrored pair over ByteDoubleOperator; Cast keeps the double.
    /// </summary>
    private sealed class DoubleByteOperator : ByteDoubleOperator
    {
      public new static DoubleByteOperator Instance = new DoubleByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(double)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Decimal on the left, byte on the right; the byte converts exactly.
    /// </summary>
    private class DecimalByteOperator : DecimalDecimalOperator
    {
      public new static DecimalByteOperator Instance = new DecimalByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() + new decimal((byte)right.PV());
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return (decimal)left.PV() - new decimal((byte)right.PV());
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        decimal a = (decimal)left.PV();
        decimal b = new decimal((byte)right.PV());

        return a.CompareTo(b);
      }
    }

    /// <summary>
    /// Byte on the left, decimal on the right; Cast turns the byte into an equal decimal.
    /// </summary>
    private sealed class ByteDecimalOperator : DecimalByteOperator
    {
      public new static ByteDecimalOperator Instance = new ByteDecimalOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(decimal)base.Subtract(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        decimal result = new decimal((byte)item.PV());
          
        return new Std(result);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }
    }

    private class ByteStringOperator : TypeOperator
    {
      public static ByteStringOperator Instance = new ByteStringOperator();

      int Difference(Stm left, Stm right)
      {
        return (byte)left.PV() - ParseByte(right);
      }

      /// <summary>
      /// NumberStyles.Integer allows surrounding white space and a leading sign, so " 12 " parses,
      /// while "-1" and "256" fail with an overflow error. The parsed byte is handed back through
      /// sa.
      /// </summary>
      protected byte ParseByte(Stm item)
      {
        try
        {
          byte parsed = byte.Parse(item.PV().ToString(), System.Globalization.NumberStyles.Integer);
          item.sa(parsed);
          return parsed;
        }
        catch (System.Exception ex)
        {
          throw new System.Exception("Parsing error " + ex.Message);
        }
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return (byte)left.PV() + ParseByte(right);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      /// <summary>
      /// The int difference of two bytes lies between -255 and 255, so its sign is the order; byte
      /// 3 against "10" gives -7.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        return Difference(left, right);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// String on the left, byte on the right; Cast parses the string into a byte.
    /// </summary>
    private sealed class StringByteOperator : ByteStringOperator
    {
      public new static StringByteOperator Instance = new StringByteOperator();

      public override object Add(Stm left, Stm right, SmG context)
      {
        return base.Add(right, left, context);
      }

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return -(int)base.Subtract(right, left, context);
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseByte(item));
      }
    }

    private class ByteBoolOperator : BooleanOperator
    {
      public static ByteBoolOperator Instance = new ByteBoolOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        // Any non-zero byte counts as 1 and true as 1, so byte 0 against true gives -1.
        return ((byte)left.PV() == 0 ? 0 : 1) - ((bool)right.PV() ? 1 : 0);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        // Any non-zero byte becomes true; for example, 5 gives true and 0 gives false.
        return new Std(!((byte)item.PV() == 0));
      }
    }

    /// <summary>
    /// Boolean on the left, byte on the right. Compare is the negated base result, and Cast keeps
    /// the boolean.
    /// </summary>
    private sealed class BoolByteOperator : ByteBoolOperator
    {
      public new static BoolByteOperator Instance = new BoolByteOperator();

      public override int Compare(Stm left, Stm right, SmG context)
      {
        return -base.Compare(right, left, context);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }
    }

    /// <summary>
    /// Compares byte arrays by length and then content; Subtract returns that ordering.
    /// </summary>
    private sealed class BinaryBinaryOperator : GenericOperator
    {
      public new static BinaryBinaryOperator Instance = new BinaryBinaryOperator();

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      /// <summary>
      /// Shorter arrays sort first regardless of content: {9} against {1, 2} gives 1 - 2 = -1.
      /// Equal lengths are compared byte by byte until the first difference, so {1, 5} against {1,
      /// 3} gives 2. Identical arrays give 0.
      /// </summary>
      public override int Compare(Stm left, Stm right, SmG context)
      {
        byte[] a = (byte[])left.PV();
        byte[] b = (byte[])right.PV();

        int lengthA = a.Length;
        int lengthB = b.Length;

        if (lengthA != lengthB)
          return lengthA - lengthB;

        int result = 0;
        int i = 0;

        while (result == 0 && i < lengthA)
        {
          result = a[i] - b[i];
          i++;
        }

        return result;
      }

      /// <summary>
      /// Produces an int hash of the bytes, starting at 1 and multiplying by 31 before adding each
      /// byte: {1, 2} gives 31 + 1 = 32, then 32 * 31 + 2 = 994. The result holds an int, not a
      /// byte array, so cQ with code 1 turns binary data into that int.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        int hash = 1;
        byte[] bytes = (byte[])item.PV();

        foreach (byte t in bytes)
          hash = 31 * hash + t;

        return new Std(hash);
      }
    }

    /// <summary>
    /// Compares two FhG values through a.lO(b). Add returns null, which cN turns into an empty
    /// result, and Subtract returns the comparison.
    /// </summary>
    private sealed class TimeTimeOperator : TypeOperator
    {
      public static TimeTimeOperator Instance = new TimeTimeOperator();

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return null;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        FhG a = (FhG)left.PV();
        FhG b = (FhG)right.PV();

        return CompareTimes(a, b);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      int CompareTimes(FhG a, FhG b)
      {
        return a.lO(b);
      }
    }

    /// <summary>
    /// Time on the left, string on the right. The string is parsed with code 17 and handed back to
    /// the right operand through sa.
    /// </summary>
    private class TimeStringOperator : TypeOperator
    {
      public static TimeStringOperator Instance = new TimeStringOperator();

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return null;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        FhG a = (FhG)left.PV();
        FhG b = ParseTime(right, context);

        right.sa(b);

        return a.lO(b);
      }

      /// <summary>
      /// A time cast toward the string column comes back unchanged.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      /// <summary>
      /// Always parses with code 17. A null parse result throws, and the parsed FCU goes through
      /// Ste.ToTime, the same conversion the constructor uses.
      /// </summary>
      protected FhG ParseTime(Stm item, SmG context)
      {
        Object raw = item.PV();
        string text = System.Convert.ToString(raw);

        FCU parsed = (FCU)context.NY(true).E(text, 17, 0);

        if (parsed == null)
          throw new System.Exception("Wrong time literal.");

        return Ste.ToTime(parsed);
      }
    }

    /// <summary>
    /// String on the left, time on the right. The left string is parsed and handed back through sa
    /// before lO compares the two times.
    /// </summary>
    private sealed class StringTimeOperator : TimeStringOperator
    {
      public new static StringTimeOperator Instance = new StringTimeOperator();

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return null;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        FhG a = ParseTime(left, context);
        FhG b = (FhG)right.PV();

        left.sa(a);

        return a.lO(b);
      }

      /// <summary>
      /// Wraps the parsed time using the three-argument Std constructor with 17 and false.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(ParseTime(item, context), 17, false);
      }
    }

    /// <summary>
    /// Time on the left, DateTime on the right. The DateTime is wrapped in a new FCU, converted
    /// with ToTime, and the resulting FhG is handed back to the right operand.
    /// </summary>
    private class TimeDateOperator : TypeOperator
    {
      public static TimeDateOperator Instance = new TimeDateOperator();

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return null;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        FhG a = (FhG)left.PV();
        FhG b = DateToTime(right);

        right.sa(b);

        return a.lO(b);
      }

      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return item;
      }

      protected FhG DateToTime(Stm item)
      {
        System.DateTime day = (System.DateTime)item.PV();
        FCU date = new FCU(day);

        return Ste.ToTime(date);
      }
    }

    /// <summary>
    /// Date on the left, time on the right. The date is converted with DateToTime and handed back
    /// to the left operand before comparing.
    /// </summary>
    private sealed class DateTimeOperator : TimeDateOperator
    {
      public new static DateTimeOperator Instance = new DateTimeOperator();

      public override object Subtract(Stm left, Stm right, SmG context)
      {
        return Compare(left, right, context);
      }

      public override object Add(Stm left, Stm right, SmG context)
      {
        return null;
      }

      public override int Compare(Stm left, Stm right, SmG context)
      {
        FhG a = DateToTime(left);
        FhG b = (FhG)right.PV();

        left.sa(a);

        return a.lO(b);
      }

      /// <summary>
      /// Converts the date into a time and wraps it using the three-argument Std constructor with
      /// 17 and false.
      /// </summary>
      public override Stm Cast(Stm item, int dataType, SmG context)
      {
        return new Std(DateToTime(item), 17, false);
      }
    }

    #endregion
  }
}
