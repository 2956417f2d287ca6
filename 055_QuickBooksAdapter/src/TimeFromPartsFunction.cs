/*
 * Implements TIMEFROMPARTS by building the time text directly rather than through a date type.
 * Five integers are parsed in the order hour, minute, seconds, fraction, precision, then
 * range-checked. They are joined as hour:minute:seconds, with an optional fractional part sized by
 * the precision. Parse failures go through FunctionErrors.Create, while range failures throw a new
 * QbException.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class TimeFromPartsFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         " +
                      "name=http://www.formatters.example/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' " +
                      "desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and " +
                      "with the specified precision.' xs:type='datetime'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args.Length != 5) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set five parameters.");
        }

        // Get the specified hour, minutes, seconds, fraction, and precision.
        int hour, min, secs, frac, precision;
        String time;
        // Each part has its own try block so the message names the part that failed. Parsing stops
        // at the first failure, before any range check has run.
        try {
          hour = Int32.Parse(args[0]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Hour is not a valid value.");
        }
        try {
          min = Int32.Parse(args[1]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Minutes is not a valid value.");
        }
        try {
          secs = Int32.Parse(args[2]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Seconds is not a valid value.");
        }
        try {
          frac = Int32.Parse(args[3]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Fraction is not valid.");
        }
        try {
          precision = Int32.Parse(args[4]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Precision parameter is not valid.");
        }

        // Hours 0-23, minutes and seconds 0-59 and precision 0-7 are accepted; the fraction value
        // itself is not range-checked.
        if (hour < 0 || hour > 23) {
        	throw new QbException(StringHelper2.GetName(this), "Value of hour does not fall into the valid range.");
        }

        if (min < 0 || min > 59) {
        	throw new QbException(StringHelper2.GetName(this), "Value of minute does not fall into the valid range.");
        }

        if (secs < 0 || secs > 59) {
        	throw new QbException(StringHelper2.GetName(this), "Value of seconds does not fall into the valid range.");
        }

        if (precision < 0 || precision > 7) {
        	throw new QbException(StringHelper2.GetName(this), "Value of precision does not fall into the valid range.");
        }

        // Parts are joined without zero padding, so 9, 5, 3 gives "9:5:3".
        time = hour + ":" + min + ":" + secs;
        String fracs = "" + frac;
        // The fraction's decimal digits are fitted to the precision. Fewer digits are padded with
        // trailing zeros (25 at precision 4 gives "2500"), extra digits are cut from the right
        // (12345 at precision 2 gives "12"), and precision 0 drops the fraction.
        if (precision > fracs.Length) {
        	int cnt = precision - fracs.Length;
        	while (cnt-- > 0) {
        		fracs += "0";
        	}

        } else if (precision <= 0) {
      	   fracs = "";
        } else {
        	fracs = fracs.Substring(0, precision);
        }

        // Only a non-empty fraction adds the dot, so 14, 30, 0, 25, 4 gives "14:30:0.2500".
        if (fracs.Length > 0) {
          time += "." + fracs;
        }

        // Return the result.
        String  retVal = time;
        return retVal;
    }
}
}
