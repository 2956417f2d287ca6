/*
 * Builds a date-time from eight arguments: year, month, day, hour, minute, second, fraction and
 * precision. Each argument is converted with its own error message. The fraction is then rescaled
 * by padding or cutting its decimal digits to the given precision. All parts are range-checked
 * before the result is built, and the rescaled fraction is added to it as milliseconds.
 */
using EvdeFen.EpicorERP;
using System;
using System.Data;
using System.Text;

namespace ue240u
{
  class Function_DATETIME2FROMPARTS : ue240u.Clr
  {
    public Function_DATETIME2FROMPARTS()
      : base("DATETIME2FROMPARTS", 6, 8, 8)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      Validate(a_args);
      int year;
      // Each argument is converted in its own try block, so a conversion failure reports which
      // part was bad. Range checks come later, after the fraction has been processed.
      try {
        year = K.SqlInt32Value(a_args[0], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Year is not a valid value.", new object[0]), new object[0]);
      }

      int month;
      try {
        month = K.SqlInt32Value(a_args[1], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Month is not a valid value.", new object[0]), new object[0]);
      }

      int day;
      try {
        day = K.SqlInt32Value(a_args[2], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Day is not a valid value.", new object[0]), new object[0]);
      }

      int hour;
      try {
        hour = K.SqlInt32Value(a_args[3], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Hour is not a valid value.", new object[0]), new object[0]);
      }

      int min;
      try {
        min = K.SqlInt32Value(a_args[4], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Minutes is not a valid value.", new object[0]), new object[0]);
      }

      int sec;
      try {
        sec = K.SqlInt32Value(a_args[5], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Seconds is not a valid value.", new object[0]), new object[0]);
      }

      int fraction;
      try {
        fraction = K.SqlInt32Value(a_args[6], 0);
      } catch (Exception) {
          throw Res.CreateException("Function", Res.GetString("Fraction is not valid.", new object[0]), new object[0]);
      }

      int precision;
      try {
        precision = K.SqlInt32Value(a_args[7], 0);
      } catch (Exception) {
        throw Res.CreateException("Function", Res.GetString("Precision parameter is not valid.", new object[0]), new object[0]);
      }

      // Precision is rejected here if negative, so the later precision <= 0 branch is reached only
      // with 0.
      if (precision < 0) {
        throw Res.CreateException("Function", Res.GetString("Precision parameter is not valid.", new object[0]), new object[0]);
      }

      // The fraction's decimal digits are padded with zeros or cut to precision digits. Fraction 5
      // with precision 3 becomes "500", and fraction 12345 with precision 3 becomes "123".
      // Precision 0 empties the string.
      String fractionString = "" + fraction;
      if (precision > fractionString.Length) {
        int extraZerosNeeded = precision - fractionString.Length;
        while (extraZerosNeeded > 0) {
          fractionString += "0";
          extraZerosNeeded--;
        }
      } else if (precision <= 0) {
        fractionString = "";
      } else {
        fractionString = fractionString.Substring(0, precision);
      }
      // String to int
      long fractionLong = 0;
      // If this conversion throws, the exception is ignored and fractionLong stays 0.
      try {
        fractionLong = K.SqlInt32Value(fractionString, 0);
      } catch (Exception) {
      }

      // verifying each value
      if (year < 0) {
        throw Res.CreateException("Function", Res.GetString("Year is not a valid value.", new object[0]), new object[0]);
      }

      if (month < 1 || month > 12) {
        throw Res.CreateException("Function", Res.GetString("Month is not a valid value.", new object[0]), new object[0]);
      }

      if (day <= 0 || day > 31) {
        throw Res.CreateException("Function", Res.GetString("Day is not a valid value.", new object[0]), new object[0]);
      }

      if (hour < 0 || hour > 23) {
        throw Res.CreateException("Function", Res.GetString("Hour is not a valid value.", new object[0]), new object[0]);
      }

      if (min < 0 || min > 59) {
        throw Res.CreateException("Function", Res.GetString("Minutes is not a valid value.", new object[0]), new object[0]);
      }

      if (sec < 0 || sec > 59) {
        throw Res.CreateException("Function", Res.GetString("Seconds is not a valid value.", new object[0]), new object[0]);
      }

      // A negative fraction survives the padding step and is rejected here. For example, -5 with
      // precision 3 gives "-50", which converts to -50.
      if (fractionLong < 0) {
        throw Res.CreateException("Function", Res.GetString("Fraction is not valid.", new object[0]), new object[0]);
      }

      FH result = new FH(year, month, day, hour, min, sec);
      // The processed fraction is added as milliseconds, so fraction 5 with precision 3 adds 500.
      result.AddMilliSec(fractionLong);
      return result;
    }
  }
}
