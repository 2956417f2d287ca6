/*
 * Truncates a number toward zero at a given count of decimal places, 0 by default, or null when
 * IsTrueValue holds for it. The first argument becomes a decimal by its runtime type; unparseable
 * strings end up as 0 and unsupported types throw. A positive count cuts digits after the point,
 * and a negative one zeroes digits before it.
 */
using System;

namespace DataProvider
{
  internal class TruncFunction : ScalarFunction
  {
    public TruncFunction() : base("TRUNC", 7, 1, 2)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return null;
      }
      int decimals = 0;
      if (args.Length > 1)
      {
        decimals = Functions.ReadInt(args[1], 0);
      }
      decimal value = new decimal();
      if (args[0] is decimal)
      {
        value = (decimal) args[0];
      }
      else if (args[0] is string)
      {
        // A failed TryParse leaves value at zero, which the zero check below returns as is.
        decimal.TryParse((string) args[0], out value);
      }
      else if (args[0] is double)
      {
        value = new decimal((double) args[0]);
      }
      else if (args[0] is float)
      {
        value = new decimal((float) args[0]);
      }
      else if (args[0] is long)
      {
        value = new decimal((long) args[0]);
      }
      else if (args[0] is int)
      {
        value = new decimal((int) args[0]);
      }
      else if (args[0] is short)
      {
        value = new decimal((short) args[0]);
      }
      else
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
      }
      if (value == new decimal(0))
      {
        return value;
      }
      if (decimals == 0)
      {
        return decimal.Truncate(value);
      }
      decimal integerPart = decimal.Truncate(value);
      decimal fractionPart = value - integerPart;
      // Only the fraction is scaled: 3.14159 at 2 gives 14.159, truncated to 14 and divided back
      // to 0.14, so 3.14; -3.789 gives -0.78, so -3.78.
      if (decimals > 0)
      {
        int factor = (int) Math.Pow(10.0, (double) decimals);
        fractionPart = decimal.Truncate((decimal) (fractionPart * factor)) / ((decimal) factor);
      }
      else if (decimals < 0)
      {
        // Here the integer part is scaled down instead: 1234.5 at -1 gives 123.4, truncated to
        // 123, times 10, so 1230.
        fractionPart = new decimal(0);
        int factor = (int) Math.Pow(10.0, (double) -decimals);
        integerPart = decimal.Truncate((decimal) (integerPart / ((decimal) factor))) * (decimal) factor;
      }
      return (integerPart + fractionPart);
    }
  }
}
