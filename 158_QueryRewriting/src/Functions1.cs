/*
 * Implements scalar SQL functions as subclasses of ScalarFunctionBase. Each constructor passes the
 * function name and three numbers to the base class. Each Invoke override receives an
 * EvaluationContext and an object array of arguments and returns a boxed value, or null. Most
 * bodies call ValidateArgumentCount first, return null when IsValidArgument is true for a required
 * argument, read values through ScalarFunctionBase.ValueConverter, and raise errors through
 * FunctionErrors.CreateException. PATINDEX and REGEXP_REPLACE build .NET regular expressions, and
 * only POSITION and REPLICATE read anything from the context.
 */
using System;

using System.Text.RegularExpressions;

namespace QueryRewriting
{
  // LOG10 [double] LOG10(double numeric_expression)
  class Log10Function : ScalarFunctionBase
  {
    public Log10Function() : base("LOG10", 8, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // When IsValidArgument reports true for the argument, the result is null and no logarithm is
      // taken. This is the same guard most functions below use.
      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      double numericParam0 = ScalarFunctionBase.ValueConverter.pR(parametros[0], 1.0);

      // Math.Log10 gives negative infinity for 0 and NaN for negative input. Either value then
      // goes through ToNullableDouble.
      return ToNullableDouble(Math.Log10(numericParam0));
    }
  }

  // LOWER(charindex) / LCASE(charindex) - Returns the lower case string.
  class LowerFunction : ScalarFunctionBase
  {
    public LowerFunction() : base("LOWER", 16, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      // string.ToLower() with no argument uses the current culture's casing rules.
      return ScalarFunctionBase.ValueConverter.pn(parametros[0], "").ToLower();
    }
  }

  // LTRIM(string) - Returns a string after removing the blank spaces from the left of a string string.
  class LeftTrimFunction : ScalarFunctionBase
  {
    public LeftTrimFunction() : base("LTRIM", 16, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      return StringUtil.hy(ScalarFunctionBase.ValueConverter.pn(parametros[0], null));
    }
  }

  // MAKEDATE(int year, int dayOfYear) - Convert a year + day of year into a date.
  class MakeDateFunction : ScalarFunctionBase
  {
    public MakeDateFunction() : base("MAKEDATE", 5, 2, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // A null result comes back if IsValidArgument is true for either argument. The date is only
      // built when both arguments pass this check.
      if (IsValidArgument(parametros[0]) || IsValidArgument(parametros[1]))
      {
        return null;
      }

      int year = StringUtil.nJ(string.Concat(parametros[0]), -1);
      int dayOfYear = StringUtil.nJ(string.Concat(parametros[1]), -1);
      // Years 0 to 9999 and day numbers of 1 or more pass this check. The two-digit year mapping
      // below happens only after this range test.
      if (dayOfYear < 1 || year < 0 || year > 9999)
      {
        return null;
      }
      // Years 0 to 69 become 2000 to 2069, for example 24 becomes 2024. Years 70 to 99 become 1970
      // to 1999, for example 85 becomes 1985. A year of 100 or more is kept as given. After adding
      // 2000 the year is at least 2000, so the second test cannot fire on it as well.
      if (year < 70)
      {
        year += 2000;
      }
      if (year >= 70 && year <= 99)
      {
        year += 1900;
      }
      DateTimeParameterValue maxDate = new DateTimeParameterValue(9999, 12, 31);
      DateTimeParameterValue minDate = new DateTimeParameterValue(year, 1, 1);
      // dayOfYear - 1 is compared with the value G returns for the last allowed date against
      // January 1 of the chosen year. Above that value the result is null instead of a date past
      // the end.
      if (dayOfYear - 1 > maxDate.G(minDate, 0))
      {
        return null;
      }
      // L receives the zero-based day offset. For example, day 32 passes 31 to L on January 1 of
      // the year.
      minDate.L(dayOfYear - 1);
      return minDate;
    }
  }

  // MASK(string, maskChar, start, end) - replaces internal characters of the string with a replacement character
  class MaskFunction : ScalarFunctionBase
  {
    public MaskFunction() : base("MASK", 16, 2, 4)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // If IsValidArgument is true for the string or the mask argument, the result is null. The
      // optional start and end arguments have no such check.
      if (IsValidArgument(parametros[0]) || IsValidArgument(parametros[1]))
      {
        return null;
      }

      string s = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      // A string for which StringUtil.uu reports true gives null. The mask character is checked
      // the same way below.
      if (StringUtil.uu(s))
      {
        return null;
      }

      string m = ScalarFunctionBase.ValueConverter.pn(parametros[1], null);
      if (StringUtil.uu(m))
      {
        return null;
      }

      // Only a mask of length 0 or 1 gets past this check, and length 0 already returned null
      // above. So the mask is exactly one character from here on.
      if (m.Length > 1)
      {
        throw FunctionErrors.CreateException("Function", "Function '{0}': The value for mask_character must be a single character", new object[]{GetName()});
      }

      // start counts characters kept at the front and end counts characters kept at the back. Both
      // default to 0 when their argument is absent.
      int start = 0;
      if (parametros.Length > 2)
      {
        start = ScalarFunctionBase.ValueConverter.py(parametros[2], 0);
        if (start < 0)
        {
          throw FunctionErrors.CreateException("Function", "Function '{0}': You must provide a positive number for {1} index.", new object[]{GetName(), "start"});
        }
      }

      int end = 0;
      if (parametros.Length > 3)
      {
        end = ScalarFunctionBase.ValueConverter.py(parametros[3], 0);
        if (end < 0)
        {
          throw FunctionErrors.CreateException("Function", "Function '{0}': You must provide a positive number for {1} index.", new object[]{GetName(), "end"});
        }
      }

      // nc is the number of characters to cover. For example, a 9-character string with start 2
      // and end 3 gives 9 - 3 - 2 = 4, so ZT gets the mask 4 times.
      int nc = s.Length - end - start;
      // When start and end together cover the whole string or more, nothing is masked and s comes
      // back unchanged. For example, length 3 with start 2 and end 1 gives nc = 0.
      if (nc < 1)
      {
        return s;
      }

      // The builder starts from the StringSlice.s piece of s between 0 and start. The loop then
      // adds nc mask characters, and the tail piece taken at s.Length - end follows.
      TextBuilder builder = new TextBuilder(StringSlice.s(s, 0, start));
      for (int k = 0; k < nc; k++)
      {
        builder.ZT(m);
      }
      if (end > 0)
      {
        builder.ZT(StringSlice.h(s, s.Length - end));
      }

      return builder.ToString();
    }
  }

  // MINUTE(date) - Return the minute of a date/time expression
  class MinuteFunction : ScalarFunctionBase
  {
    public MinuteFunction() : base("MINUTE", 11, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.pb(parametros[0], new DateTimeParameterValue());
      return date.sH();
    }
  }

  // MOD(integer_expression, integer_expression) - Return the remainder (modulo) of integer_expression
  class ModuloFunction : ScalarFunctionBase
  {
    public ModuloFunction() : base("MOD", -99, 2, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // Both operands stay as raw objects so their runtime types can choose which arithmetic is
      // used.
      object obj = parametros[0];
      object obj2 = parametros[1];

      if (IsValidArgument(obj) || IsValidArgument(obj2))
      {
        return null;
      }

      // The type tests run widest first: decimal, then double, float, ulong, long and uint, with
      // int as the fallback. The first type found on either side decides the branch. For example,
      // an int 7 and a double 2.5 take the double branch and give 2.0.
      if (obj is decimal || obj2 is decimal)
      {
        decimal d = ScalarFunctionBase.ValueConverter.pI(obj, new decimal(0.0));
        decimal value = ScalarFunctionBase.ValueConverter.pI(obj2, new decimal(0.0));
        // C# % keeps the sign of the dividend, so -7 % 3 is -1. A zero divisor throws
        // DivideByZeroException in the decimal and integer branches, but gives NaN in the double
        // and float branches.
        return d % value;
      }

      if (obj is double || obj2 is double)
      {
        double d2 = ScalarFunctionBase.ValueConverter.pR(obj, 0.0);
        double value2 = ScalarFunctionBase.ValueConverter.pR(obj2, 0.0);
        return d2 % value2;
      }

      if (obj is float || obj2 is float)
      {
        float num = ScalarFunctionBase.ValueConverter.pw(obj, 0f);
        float value3 = ScalarFunctionBase.ValueConverter.pw(obj2, 0f);
        return num % value3;
      }

      // ulong is tested before long. So a long paired with a ulong is computed as ulong.
      if (obj is ulong || obj2 is ulong)
      {
        ulong num2 = (ulong)ScalarFunctionBase.ValueConverter.Ka(obj, 20, 0, 0uL);
        ulong value4 = (ulong)ScalarFunctionBase.ValueConverter.Ka(obj2, 20, 0, 0uL);
        return num2 % value4;
      }

      if (obj is long || obj2 is long)
      {
        long num3 = ScalarFunctionBase.ValueConverter.pg(obj, 0L);
        long value5 = ScalarFunctionBase.ValueConverter.pg(obj2, 0L);
        return num3 % value5;
      }

      if (obj is uint || obj2 is uint)
      {
        uint num4 = (uint)ScalarFunctionBase.ValueConverter.Ka(obj, 19, 0, 0u);
        uint value6 = (uint)ScalarFunctionBase.ValueConverter.Ka(obj2, 19, 0, 0u);
        return num4 % value6;
      }

      // Any other combination, such as short or byte operands, falls through to int.
      int num5 = ScalarFunctionBase.ValueConverter.py(obj, 0);
      int value7 = ScalarFunctionBase.ValueConverter.py(obj2, 0);
      return num5 % value7;
    }
  }

  // MONTH(date) - Return the month of a date/time expression
  class MonthFunction : ScalarFunctionBase
  {
    public MonthFunction() : base("MONTH", 11, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.pb(parametros[0], new DateTimeParameterValue());
      return date.v();
    }
  }

  // MONTHNAME(date) - Return the name of the month of a date/time expression
  class MonthNameFunction : ScalarFunctionBase
  {
    public MonthNameFunction() : base("MONTHNAME", 16, 1, 1)
    {
    }

    private static string[] MonthNames = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      // A null result comes back if IsValidArgument is true, or if the pn text of the argument is
      // empty. This body has no ValidateArgumentCount call.
      if (IsValidArgument(parametros[0]) || ScalarFunctionBase.ValueConverter.pn(parametros[0], null).Length <= 0)
      {
        return null;
      }

      DateTimeParameterValue date;
      // A DateTimeParameterValue argument is used as it is. Any other argument goes through pb
      // with null passed as the second argument, and a null date gives a null name.
      if (parametros[0] is DateTimeParameterValue)
      {
        date = (DateTimeParameterValue)parametros[0];
      }
      else
      {
        date = ScalarFunctionBase.ValueConverter.pb(parametros[0], null);
      }

      // The array index is v() - 1, so 1 picks "January" and 12 picks "December".
      return (date == null) ? null : MonthNames[date.v() - 1];
    }
  }

  // NCHAR(int) - Returns an Unicode string with an integer.
  class NCharFunction : ScalarFunctionBase
  {
    public NCharFunction() : base("NCHAR", 16, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      // When AllArgumentsValid returns false for the arguments, the result is null.
      if (!AllArgumentsValid(parametros, true))
      {
        return null;
      }

      int num = ScalarFunctionBase.ValueConverter.py(parametros[0], -1);
      // Only code units 0 through 65535 fit in a char. Anything outside that range, including the
      // -1 passed to py, gives null.
      if (num < 0 || num > 65535)
      {
        return null;
      }

      // The number becomes a single UTF-16 character, for example 65 becomes "A".
      return string.Concat((char)num);
    }
  }

  // NEGATE(numeric_expression) - Returns the negative value of numeric_expression.
  class NegateFunction : ScalarFunctionBase
  {
    public NegateFunction() : base("NEGATE", -99, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      // Each numeric type is matched exactly, with no conversion. Unary minus on a short produces
      // an int in C#, so a short argument comes back as an int.
      if (parametros[0] is short)
      {
        short num = (short)parametros[0];
        return -num;
      }

      if (parametros[0] is int)
      {
        int num2 = (int)parametros[0];
        return -num2;
      }

      if (parametros[0] is long)
      {
        long num3 = (long)parametros[0];
        return -num3;
      }

      // Subtracting from 0.0 turns 0.0 into positive 0.0, not negative zero. The float branch does
      // the same.
      if (parametros[0] is double)
      {
        double num4 = (double)parametros[0];
        return 0.0 - num4;
      }

      if (parametros[0] is float)
      {
        float num5 = (float)parametros[0];
        return 0f - num5;
      }

      if (parametros[0] is decimal)
      {
        decimal d = (decimal)parametros[0];
        decimal d2 = new decimal(0);
        return d2 - d;
      }

      // Any type not matched above throws, including byte, uint, ulong and strings.
      throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid dataTypes.", new object[] { GetName() });
    }
  }

  // OCTET_LENGTH(expression) - Returns the number of bytes used to represent expression.
  class OctetLengthFunction : ScalarFunctionBase
  {
    public OctetLengthFunction() : base("OCTET_LENGTH", 11, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      string text = ScalarFunctionBase.ValueConverter.pn(parametros[0], "");
      try
      {
        // Any exception from StringUtil.hn is replaced by the function error. That error names the
        // argument's runtime type and "BINARY", and the original exception is not passed on.
        return StringUtil.hn(text);
      }
      catch (Exception)
      {
        throw FunctionErrors.CreateException("Function", "Function '{0}': It doesn't support to convert the '{1}' to '{2}'.", new object[] { GetName(), parametros[0].GetType().ToString(), "BINARY" });
      }
    }
  }

  // PATINDEX(pattern, expression) - Returns the starting position of the first occurrence of a pattern in a specified expression, or zeros if the pattern is not found.
  class PatIndexFunction : ScalarFunctionBase
  {
    public PatIndexFunction() : base("PATINDEX", 11, 1, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // A null result comes back for an empty pattern, a missing second argument, or when
      // IsValidArgument is true for either argument.
      if (IsValidArgument(parametros[0]) || ScalarFunctionBase.ValueConverter.pn(parametros[0], null).Length == 0
        || parametros.Length < 2 || IsValidArgument(parametros[1]))
      {
        return null;
      }
      string text = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      bool flag = false;
      bool flag2 = false;
      // Turns a SQL LIKE-style pattern into a regex. A leading or trailing '%' drops that anchor,
      // a missing one adds ^ or $, and '_' becomes '.'. Example: "ab%" becomes "^ab". "[...]" sets
      // are kept; any other character, including an inner '%', is escaped so it matches literally.
      if (text.StartsWith("%"))
      {
        flag = true;
      }
      if (text.EndsWith("%"))
      {
        flag2 = true;
      }
      if (flag && flag2)
      {
        text = StringSlice.s(text, 1, text.Length - 1);
      }
      else if (flag && !flag2)
      {
        text = StringSlice.h(text, 1) + "$";
      }
      else if (!flag && flag2)
      {
        text = "^" + StringSlice.s(text, 0, text.Length - 1);
      }
      else
      {
        text = "^" + text + "$";
      }
      // In the loop, the characters from '[' through ']' are copied unchanged. The '^' or '$'
      // anchor added above is also copied raw, because it sits at index 0 when flag is false or at
      // the last index when flag2 is false.
      TextBuilder builder = new TextBuilder();
      bool inSet = false;
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        if (inSet)
        {
          builder.ZT(c);
          inSet = c != ']';
        }
        else if (c == '_')
        {
          builder.ZT(".");
        }
        else if (c == '[' || (i == 0 && !flag) || (i == text.Length - 1 && !flag2))
        {
          builder.ZT(c);
          inSet = c == '[';
        }
        else
        {
          builder.ZT(Regex.Escape(c.ToString()));
        }
      }
      text = builder.ToString();
      // RegexOptions.Singleline lets '.' (from '_') also match a newline.
      Regex regex = new Regex(text, RegexOptions.Singleline);
      Match match = regex.Match(ScalarFunctionBase.ValueConverter.pn(parametros[1], null));
      if (match.Success)
      {
        // The result is 1-based and 0 means no match. For example, "%b_d%" becomes "b.d", which
        // matches "abcd" at index 1, so 2 is returned.
        return match.Index + 1;
      }
      return 0;
    }
  }

  // PI() - Returns the constant value of pi.
  class PiFunction : ScalarFunctionBase
  {
    public PiFunction() : base("PI", 8, 0, 0)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      return 3.1415926535897931;
    }
  }

  // POSITION(expression IN string) - Returns the position of the first occurrence of expression in string.
  class PositionFunction : ScalarFunctionBase
  {
    public PositionFunction() : base("POSITION", 11, 2, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]) || IsValidArgument(parametros[1]))
      {
        return null;
      }

      // The arguments are swapped for the search: the second argument is the text searched and the
      // first is what is looked for.
      string s = ScalarFunctionBase.ValueConverter.pn(parametros[1], null);
      string searchString = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      // The + 1 turns a zero-based index from FindIndex into a 1-based position, so a -1 from
      // FindIndex becomes 0.
      return IndexOfFunction.FindIndex(sistema.gb(), s, searchString, 0) + 1;
    }
  }

  // POWER(numeric_expression , power) - Returns the value of numeric_expression to the power of power.
  class PowerFunction2 : ScalarFunctionBase
  {
    public PowerFunction2() : base("POWER", -99, 2, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]) || IsValidArgument(parametros[1]))
      {
        return null;
      }

      double x = ScalarFunctionBase.ValueConverter.pR(parametros[0], 0.0);
      double y = ScalarFunctionBase.ValueConverter.pR(parametros[1], 0.0);
      // Math.Pow(0, 0) is 1, and a negative base with a fractional exponent gives NaN.
      return Math.Pow(x, y);
    }
  }

  // QUARTER(date) - Return the quarter of a date/time expression
  class QuarterFunction : ScalarFunctionBase
  {
    public QuarterFunction() : base("QUARTER", 11, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.pb(parametros[0], new DateTimeParameterValue());
      // Months 1-3 map to 1, 4-6 to 2, 7-9 to 3 and 10-12 to 4, so 5 gives 2. A v() of 0 or less,
      // or above 12, throws the same error from either of the two throw sites.
      int num = date.v();
      if (num > 0)
      {
        if (num <= 3)
        {
          return 1;
        }
        if (num <= 6)
        {
          return 2;
        }
        if (num <= 9)
        {
          return 3;
        }
        if (num <= 12)
        {
          return 4;
        }

        throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[] { GetName() });
      }

      throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[] { GetName() });
    }
  }

  // QUOTENAME(string, [quote_character]) - Return the string delimited by the specified character.
  class QuoteNameFunction : ScalarFunctionBase
  {
    public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // A null result comes back for empty text, for text longer than 128 characters, or when
      // IsValidArgument is true for the first argument.
      if (IsValidArgument(parametros[0]) || ScalarFunctionBase.ValueConverter.pn(parametros[0], null).Length == 0 || ScalarFunctionBase.ValueConverter.pn(parametros[0], null).Length > 128)
      {
        return null;
      }
      string text = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      char c;
      // Without a usable second argument the quote defaults to ']', which gives square brackets.
      // Only the first character of the second argument is used.
      if (parametros.Length <= 1 || IsValidArgument(parametros[1]) || ScalarFunctionBase.ValueConverter.pn(parametros[1], null).Length <= 0)
      {
        c = ']';
      }
      else
      {
        c = ScalarFunctionBase.ValueConverter.pn(parametros[1], null)[0];
      }
      TextBuilder builder = new TextBuilder();
      // For the four bracket pairs, either side of the pair may be given. The opening side goes to
      // the builder first and c becomes the closing side, so '(' and ')' both give ( … ). Single
      // quote, double quote and backtick use the same character on both sides, and any other
      // character gives null.
      switch (c)
      {
        case '[':
        case ']':
          if (c == '[')
          {
            c = ']';
          }
          if (c == ']')
          {
            builder.ZT('[');
          }
          else
          {
            builder.ZT(c);
          }
          break;
        case '<':
        case '>':
          if (c == '<')
          {
            c = '>';
          }
          if (c == '>')
          {
            builder.ZT('<');
          }
          else
          {
            builder.ZT(c);
          }
          break;
        case '(':
        case ')':
          if (c == '(')
          {
            c = ')';
          }
          if (c == ')')
          {
            builder.ZT('(');
          }
          else
          {
            builder.ZT(c);
          }
          break;
        case '{':
        case '}':
          if (c == '{')
          {
            c = '}';
          }
          if (c == '}')
          {
            builder.ZT('{');
          }
          else
          {
            builder.ZT(c);
          }
          break;
        case '\'':
          builder.ZT('\'');
          break;
        case '"':
          builder.ZT('"');
          break;
        case '`':
          builder.ZT('`');
          break;
        default:
          return null;
      }
      // Only the closing character is doubled inside the text. For example, with the default
      // brackets each ']' in the text is sent twice, while a '[' is sent once.
      for (int i = 0; i < text.Length; i++)
      {
        char c2 = text[i];
        if (c2 == c)
        {
          builder.ZT(c2).ZT(c2);
        }
        else
        {
          builder.ZT(c2);
        }
      }
      builder.ZT(c);
      return builder.ToString();
    }
  }

  // RADIANS(numeric_expression) - Convert the input number from degrees to radians.
  class RadiansFunction : ScalarFunctionBase
  {
    public RadiansFunction() : base("RADIANS", 8, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      double a = ScalarFunctionBase.ValueConverter.pR(parametros[0], 0.0);
      // The factor is pi/180, so 180 degrees becomes pi.
      return a * 0.017453292519943295;
    }
  }

  // RAND([seed]) - Returns a pseudo-random value from 0 to 1, optionally seeded.
  class RandFunction : ScalarFunctionBase
  {
    public RandFunction() : base("RAND", 8, 0, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // With no argument the seed comes from RandomFromClock. With an argument its py value is the
      // seed.
      if (parametros.Length == 0)
      {
        return RandomFromClock();
      }

      int seed = ScalarFunctionBase.ValueConverter.py(parametros[0], 0);
      return RandomFromSeed(seed);
    }

    /// <summary>
    /// Returns false because the unseeded path picks a new seed on each call. The seeded path, by
    /// contrast, returns the same value for the same seed.
    /// </summary>
    public override bool IsDeterministic()
    {
      return false;
    }

    #region Support functions
    
    private double RandomFromClock()
    {
      return RandomFromSeed(ArrayUtil.h());
    }

    private double RandomFromSeed(long seed)
    {
      // Only the low 32 bits of the long seed reach Random. A new Random with the same seed
      // produces the same first NextDouble, so RAND(5) repeats its value.
      Random random = new Random((int)seed);
      return random.NextDouble();
    }
    
    #endregion
  }

  // REGEXP_REPLACE(string, regex, [replacement, position, occurrence, regex_mode])
  class RegExpReplaceFunction : ScalarFunctionBase
  {
    public RegExpReplaceFunction() : base("REGEXP_REPLACE", 16, 2, 6)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      // A null result comes back when StringUtil.uu reports true for the text or the pattern.
      // Later arguments for which IsValidArgument is true keep their defaults.
      string text = StringUtil.ue(ScalarFunctionBase.ValueConverter.pn(parametros[0], null));
      string pattern = ScalarFunctionBase.ValueConverter.pn(parametros[1], null);

      if (StringUtil.uu(text) || StringUtil.uu(pattern))
      {
        return null;
      }

      // The defaults are: replace with "", start at position 1, treat occurrence 0 as every match,
      // and use no regex options.
      string replacement = "";
      int position = 1;
      int occurrence = 0;
      int options = 0;
      int count = parametros.Length;
      if (count > 2 && !IsValidArgument(parametros[2]))
      {
        replacement = ConvertReplacement(ScalarFunctionBase.ValueConverter.pn(parametros[2], ""));
      }
      if (count > 3 && !IsValidArgument(parametros[3]))
      {
        position = ScalarFunctionBase.ValueConverter.py(parametros[3], 1);
      }
      if (count > 4 && !IsValidArgument(parametros[4]))
      {
        occurrence = ScalarFunctionBase.ValueConverter.py(parametros[4], 0);
      }
      if (count > 5 && !IsValidArgument(parametros[5]))
      {
        options = ParseMatchType(ScalarFunctionBase.ValueConverter.pn(parametros[5], "c"));
      }
      TextBuilder builder = new TextBuilder();
      // position is 1-based and may go one past the end, which leaves an empty remainder. Below 1,
      // or beyond that, it throws.
      if (position < 1 || position - 1 > text.Length)
      {
        throw FunctionErrors.CreateException("Function", "Function '{0}': Position is out of range for the expression.", new object[] { GetName() });
      }
      // The characters before position go to the builder through Uy unchanged. text is cut at
      // position - 1, so the matching and the match indexes only cover the rest.
      if (position > 1)
      {
        builder.Uy(text, 0, position - 1);
        text = StringSlice.h(text, position - 1);
      }
      Regex regex = new Regex(pattern, (RegexOptions)options);
      MatchCollection matchCollection = regex.Matches(text);
      int matchNumber = 0;
      int lastIndex = 0;
      // Each match sends the gap since lastIndex to the builder. When occurrence is 0 every match
      // is replaced. With occurrence n > 0 only the nth is replaced and the loop stops. A negative
      // occurrence never equals matchNumber, so every match is sent unchanged.
      foreach (Match item in matchCollection)
      {
        matchNumber++;
        builder.ZT(text.Substring(lastIndex, item.Index - lastIndex));
        if (occurrence != 0 && matchNumber != occurrence)
        {
          builder.ZT(item.Value);
        }
        else
        {
          // item.Result applies .NET substitution syntax, so the replacement text must already be
          // in $-group form, which ConvertReplacement supplies. For example, with "aXbXc", pattern
          // "X" and occurrence 2, the builder receives "a", "X", "b", the replacement, then "c".
          builder.ZT(item.Result(replacement));
          lastIndex = item.Index + item.Length;
          if (occurrence > 0)
          {
            break;
          }
        }
        lastIndex = item.Index + item.Length;
      }
      // Everything after the last handled match, or the whole remainder when nothing matched, is
      // sent last.
      builder.ZT(text.Substring(lastIndex));
      return builder.ToString();
    }
    
    #region Support functions

    /// <summary>
    /// Rewrites the replacement into .NET substitution syntax. Control characters 1 through 9
    /// become $1 to $9, since 48 + 1 is '1'. A backslash followed by a digit becomes '$' and that
    /// digit. A doubled backslash becomes one backslash, and \n, \r and \t become the control
    /// characters. Any other backslash pair is kept. Each '$' is doubled so .NET treats it as
    /// literal, so "\1-$" is sent as "$1-$$".
    /// </summary>
    private string ConvertReplacement(string replacement)
    {
      if (StringUtil.uu(replacement))
      {
        return replacement;
      }
      TextBuilder builder = new TextBuilder();
      int length = replacement.Length;
      for (int i = 0; i < length; i++)
      {
        char c = replacement[i];
        if (c >= '\u0001' && c <= '\t')
        {
          builder.ZT('$').ZT((char)(48 + (int)c));
        }
        else if (c == '\\' && i + 1 < length)
        {
          char c2 = replacement[i + 1];
          i++;
          switch (c2)
          {
            case '0':
            case '1':
            case '2':
            case '3':
            case '4':
            case '5':
            case '6':
            case '7':
            case '8':
            case '9':
              builder.ZT('$').ZT(c2);
              break;
            case '\\':
              builder.ZT("\\");
              break;
            case 'n':
              builder.ZT('\n');
              break;
            case 'r':
              builder.ZT('\r');
              break;
            case 't':
              builder.ZT('\t');
              break;
            default:
              builder.ZT("\\").ZT(c2);
              break;
          }
        }
        else if (c == '$')
        {
          builder.ZT("$$");
        }
        else
        {
          builder.ZT(c);
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// Every character adds one RegexOptions flag. 'c' adds nothing, 'i' adds IgnoreCase, 'm' adds
    /// Multiline, 'n' adds Singleline and 'x' adds IgnorePatternWhitespace. So "in" gives
    /// IgnoreCase plus Singleline, and null or empty text gives 0. Any other character throws.
    /// </summary>
    private int ParseMatchType(string matchType)
    {
      if (matchType == null)
      {
        return 0;
      }
      int num = 0;
      for (int i = 0; i < matchType.Length; i++)
      {
        char c = matchType[i];
        switch (c)
        {
          case 'c':
            continue;
          case 'i':
            num |= (int)RegexOptions.IgnoreCase;
            continue;
          case 'm':
            num |= (int)RegexOptions.Multiline;
            continue;
          case 'n':
            num |= (int)RegexOptions.Singleline;
            continue;
          case 'x':
            num |= (int)RegexOptions.IgnorePatternWhitespace;
            continue;
        }

        throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid match type character: '{1}'. Valid characters are 'c', 'i', 'm', 'n', 'x'.", new object[] { GetName(), string.Concat(c) });
      }
      return num;
    }
    
    #endregion
  }

  // REPLACE(string1, string2, string3) - Replaces all occurrences of string2 in string1 with string3.
  class ReplaceFunction : ScalarFunctionBase
  {
    public ReplaceFunction() : base("REPLACE", 16, 3, 3)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]) || IsValidArgument(parametros[1]) || IsValidArgument(parametros[2]))
      {
        return null;
      }

      string text = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      // Null comes back when StringUtil.uu reports true for the source text.
      if (StringUtil.uu(text))
      {
        return null;
      }

      string b = ScalarFunctionBase.ValueConverter.pn(parametros[1], null);
      // When uu reports true for the search text, the result is the third argument's pn value, not
      // the source text.
      if (StringUtil.uu(b))
      {
        return ScalarFunctionBase.ValueConverter.pn(parametros[2], null);
      }

      text = StringUtil.aE(text, b, ScalarFunctionBase.ValueConverter.pn(parametros[2], null));
      return text;
    }
  }

  // REPLICATE(string, integer_expression) - Replicates a string a specified number of times.
  class ReplicateFunction : ScalarFunctionBase
  {
    public ReplicateFunction() : base("REPLICATE", 16, 2, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      // When AllArgumentsValid returns false, the result is null.
      if (!AllArgumentsValid(parametros, true))
      {
        return null;
      }

      int num = ScalarFunctionBase.ValueConverter.py(parametros[1], 0);
      // The limit is the context value named "defaultcolumnsize", cast to int. It is checked
      // before the sign of the count, so an oversized count throws rather than returning null.
      int num2 = (int)sistema.eZ("defaultcolumnsize");
      if (num > num2)
      {
        throw FunctionErrors.CreateException("Function", "Function '{0}': The count ({1}) is greater than the max column size ({2}).", new object[]
        {
          GetName(),
          num,
          num2
        });
      }

      // A negative count gives null and a zero count gives an empty string. Any other count adds
      // the pn value of the first argument that many times.
      if (num < 0)
      {
        return null;
      }

      if (num == 0)
      {
        return "";
      }

      TextBuilder builder = new TextBuilder();
      string text;
      for (text = ScalarFunctionBase.ValueConverter.pn(parametros[0], null); num > 0; num--)
      {
        builder.ZT(text);
      }

      return builder.ToString();
    }
  }

  // REVERSE(string) - Returns the reverse of a string.
  class ReverseFunction : ScalarFunctionBase
  {
    public ReverseFunction() : base("REVERSE", 16, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      TextBuilder builder = new TextBuilder(ScalarFunctionBase.ValueConverter.pn(parametros[0], null));
      return builder.r().ToString();
    }
  }

  // RIGHT(string, integer_expression) - Returns the rightmost part of a string with a specified number of characters.
  class RightFunction : ScalarFunctionBase
  {
    public RightFunction() : base("RIGHT", 16, 2, 2)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]) || IsValidArgument(parametros[1]))
      {
        return null;
      }

      string text = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      int num = -1;
      num = ScalarFunctionBase.ValueConverter.py(parametros[1], 0);
      // A negative count throws. A count longer than the string is clamped by Math.Max to start 0,
      // so the whole string comes back. For example, "hello" with 3 takes characters 2 to 5.
      if (num < 0)
      {
        throw FunctionErrors.CreateException("Function", "Function '{0}': You must provide a positive number for the characters to count.", new object[] { GetName() });
      }

      return StringSlice.s(text, Math.Max(0, text.Length - num), text.Length);
    }
  }

  // ROUND(x, [y], [truncate]) - Rounds x to y decimal places, or truncates when the third argument is non-zero.
  class RoundFunction : ScalarFunctionBase
  {
    public RoundFunction() : base("ROUND", 8, 1, 3)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      // ROUND first re-rounds x to the number of decimals in its own text form, then applies the
      // requested precision. Example: "2.345" has three decimals, so x is rounded to 2.345 before
      // rounding to y places. A value without '.' gets zero here and is rounded to a whole number
      // first. Text in exponent notation, such as "1E-05", skips this pre-rounding.
      string value = ScalarFunctionBase.ValueConverter.pn(parametros[0], null);
      int num = value.IndexOf('.');
      int num2 = 0;
      if (num > -1)
      {
        num2 = StringSlice.h(value, num + 1).Length;
      }

      double x = ScalarFunctionBase.ValueConverter.pR(parametros[0], 0.0);
      int num3 = 0;
      if (parametros.Length > 1)
      {
        num3 = ScalarFunctionBase.ValueConverter.py(parametros[1], 0);
      }

      // Truncation is chosen when the third argument is non-zero. Otherwise the value is rounded
      // to num3 places, which defaults to 0.
      bool flag = false;
      if (parametros.Length > 2)
      {
        int num4 = ScalarFunctionBase.ValueConverter.py(parametros[2], 0);
        if (num4 != 0)
        {
          flag = true;
        }
      }

      double num5 = value.IndexOfAny(new char[] { 'E', 'e' }) > -1 ? x : RoundTo(num2, x);
      if (flag)
      {
        num5 = TruncateTo(num3, num5);
      }
      else
      {
        num5 = RoundTo(num3, num5);
      }

      return num5;
    }
    
    #region Support functions

    /// <summary>
    /// Negative digits round to the left of the decimal point. For example, 1234 with -2 scales by
    /// 0.01 to 12.34, rounds to 12 and divides back to 1200.
    /// </summary>
    private double RoundTo(int digits, double value)
    {
      if (digits == 0)
      {
        return RoundHalfAwayFromZero(value);
      }

      if (digits > 0)
      {
        double num = Math.Pow(10.0, digits);
        return RoundHalfAwayFromZero(value * num) / num;
      }

      double num2 = Math.Pow(10.0, digits);
      double a = value * num2;
      // Only a scaled value from 0.5 up to just under 1 throws. So ROUND(60, -2) throws, since 60
      // * 0.01 is 0.6, but -60 scales to -0.6, rounds to -1 and gives -100.
      if (a < 1.0 && a >= 0.5)
      {
        throw FunctionErrors.CreateException("Function", "Function '{0}': Precision parameter is not valid.", new object[] { GetName() });
      }

      return RoundHalfAwayFromZero(a) / num2;
    }

    /// <summary>
    /// Halves move away from zero: 2.5 gives 3 and -2.5 gives -3. The sign is set aside, floor(|x|
    /// + 0.5) is taken, and the sign is put back.
    /// </summary>
    private double RoundHalfAwayFromZero(double value)
    {
      int num = ((value < 0.0) ? (-1) : 1);
      value = Math.Abs(value);
      return num * Math.Floor(value + 0.5);
    }

    /// <summary>
    /// The magnitude is floored and the sign is put back, so -3.7 at 0 digits gives -3. Negative
    /// digits divide by a power of ten first, so 1299 at -2 gives floor(12.99) * 100 = 1200.
    /// </summary>
    private double TruncateTo(int digits, double value)
    {
      int num = ((value < 0.0) ? (-1) : 1);
      value = Math.Abs(value);
      if (digits == 0)
      {
        return num * Math.Floor(value);
      }

      if (digits > 0)
      {
        double num2 = Math.Pow(10.0, digits);
        return num * Math.Floor(value * num2) / num2;
      }

      double num3 = Math.Pow(10.0, Math.Abs(digits));
      return num * Math.Floor(value / num3) * num3;
    }
    
    #endregion
  }

  // RTRIM(string) - Returns a string removing blank spaces from the end.
  class RightTrimFunction : ScalarFunctionBase
  {
    public RightTrimFunction() : base("RTRIM", 16, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      return StringUtil.hA(ScalarFunctionBase.ValueConverter.pn(parametros[0], null));
    }
  }

  // SECOND(date) - Return the second of a date/time expression
  class SecondFunction : ScalarFunctionBase
  {
    public SecondFunction() : base("SECOND", 11, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.pb(parametros[0], new DateTimeParameterValue());
      return date.sI();
    }
  }

  // SIGN(numeric_expression) - Returns the sign of a number expression.
  class SignFunction : ScalarFunctionBase
  {
    public SignFunction() : base("SIGN", 11, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      // A zero value gives 0, a negative one gives -1 and any other gives 1, all as int. NaN fails
      // both comparisons and gives 1.
      double num = ScalarFunctionBase.ValueConverter.pR(parametros[0], 1.0);
      if (num == 0.0)
      {
        return 0;
      }

      if (num < 0.0)
      {
        return -1;
      }

      return 1;
    }
  }

  // SIN(numeric_expression) - Returns the trigonometric sine of an expression.
  class SinFunction : ScalarFunctionBase
  {
    public SinFunction() : base("SIN", 8, 1, 1)
    {
    }

    public override object Invoke(EvaluationContext sistema, object[] parametros)
    {
      ValidateArgumentCount(parametros);

      if (IsValidArgument(parametros[0]))
      {
        return null;
      }

      double d = ScalarFunctionBase.ValueConverter.pR(parametros[0], 0.0);
      // Math.Sin takes the angle in radians.
      return Math.Sin(d);
    }
  }
}
