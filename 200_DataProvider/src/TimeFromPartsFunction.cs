/*
 * Builds a time value from five int arguments: hour, minute, second, a fraction and a precision
 * from 0 to 7. Each part is read on its own, so a failed read reports which part was bad. Hour,
 * minute, second and precision are then range-checked. The fraction's digits are padded or cut to
 * the precision, then held to at most three digits, and all of it lands on a DateTimeParser dated
 * 1970-01-01.
 */
using System;

namespace DataProvider
{
  internal class TimeFromPartsFunction : ScalarFunction
  {
    public TimeFromPartsFunction() : base("TIMEFROMPARTS", 17, 5, 5)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      int hour = 0;
      int minute = 0;
      int second = 0;
      int fraction = 0;
      int precision = 0;
      // Each read has its own try, so the error names the failing part; the caught exception
      // itself is dropped.
      try
      {
        hour = Functions.ReadInt(args[0], 0);
      }
      catch (Exception)
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
      }
      try
      {
        minute = Functions.ReadInt(args[1], 0);
      }
      catch (Exception)
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
      }
      try
      {
        second = Functions.ReadInt(args[2], 0);
      }
      catch (Exception)
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Seconds is not a valid value.", new object[0]), new object[0]);
      }
      try
      {
        fraction = Functions.ReadInt(args[3], 0);
      }
      catch (Exception)
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Fraction is not valid.", new object[0]), new object[0]);
      }
      try
      {
        precision = Functions.ReadInt(args[4], 0);
      }
      catch (Exception)
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
      }
      // Hour must lie in 0..23 and minute and second in 0..59; the fraction gets no range check,
      // only the digit handling below.
      if ((hour < 0) || (hour > 0x17))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Value of hour does not fall into the valid range.", new object[0]), new object[0]);
      }
      if ((minute < 0) || (minute > 0x3b))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Value of minute does not fall into the valid range.", new object[0]), new object[0]);
      }
      if ((second < 0) || (second > 0x3b))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Value of seconds does not fall into the valid range.", new object[0]), new object[0]);
      }
      if ((precision < 0) || (precision > 7))
      {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Value of precision does not fall into the valid range.", new object[0]), new object[0]);
      }
      // The digits are padded with zeros on the right up to the precision, so fraction 5 at
      // precision 3 becomes "500", not "005". Precision 0 empties the text, and a longer text goes
      // through StringSlicer.g with 0 and the precision.
      string fractionText = fraction.ToString();
      if (precision > fractionText.Length)
      {
        int padding = precision - fractionText.Length;
        while (padding > 0)
        {
          fractionText = fractionText + "0";
          padding--;
        }
      }
      else if (precision <= 0)
      {
        fractionText = "";
      }
      else
      {
        fractionText = StringSlicer.g(fractionText, 0, precision);
      }
      int fractionValue = 0;
      if (!StringUtil.vO(fractionText))
      {
        // Appending "000" and keeping three characters fixes the width at three digits: "5" gives
        // 500, and fraction 12 at precision 7 gives "1200000", cut to "120", so 120.
        fractionValue = int.Parse((fractionText + "000").Substring(0, 3));
      }
      // The seventh argument sits where ValueConverter2.ToDate passes a TimeOfDay's milliseconds.
      return new DateTimeParser(1970, 1, 1, hour, minute, second, fractionValue);
    }
  }
}
