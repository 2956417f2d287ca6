/*
 * Implements TIMEFROMPARTS by building a time-of-day value on the date 1970-01-01 from five
 * integer arguments. Each argument is converted to int in its own try block, so a failed
 * conversion is reported with a message naming that part. Hour, minute, second and precision are
 * then range-checked. The fraction is reshaped into digits using the precision before it is
 * stored.
 */
using System;

using EvdeFen.Sql;
namespace QueryRewriting
{
	//TIMEFROMPARTS(hour, minute, seconds, fraction, precision)	Returns a Time.

	//Parameters
	//	hour	INTEGER Hour to use.
	//	minute	INTEGER Minutes to use.
	//	second	INTEGER Seconds to use.
	//	fraction	INTEGER Fraction of a second.
	//	precision	INTEGER Precision of the fraction.

    internal class TimeFromPartsFunction : ScalarFunctionBase
    {
        public TimeFromPartsFunction() : base("TIMEFROMPARTS", 17, 5, 5)
        {
        }

        public override object Invoke(ProviderContext context, object[] args)
        {
            ValidateArguments(args);
            int hour;
            // The original exception is dropped, and only a function error naming the bad part
            // reaches the caller.
            try
            {
                hour = Converter.ConvertToInt(args[0], 0);
            }
            catch (Exception e)
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Hour is not a valid value.", new object[0]), new object[0]);
            }

            int minute;
            try
            {
                minute = Converter.ConvertToInt(args[1], 0);
            }
            catch (Exception e)
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Minutes is not a valid value.", new object[0]), new object[0]);
            }

            int second;
            try
            {
                second = Converter.ConvertToInt(args[2], 0);
            }
            catch (Exception e)
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Seconds is not a valid value.", new object[0]), new object[0]);
            }

            int fraction;
            try
            {
                fraction = Converter.ConvertToInt(args[3], 0);
            }
            catch (Exception e)
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Fraction is not valid.", new object[0]), new object[0]);
            }

            int precision;
            try
            {
                precision = Converter.ConvertToInt(args[4], 0);
            }
            catch (Exception e)
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Precision parameter is not valid.", new object[0]), new object[0]);
            }

            // Accepted ranges are: hour 0 to 23, minute and second 0 to 59, and precision 0 to 7.
            if ((hour < 0) || (hour > 0x17))
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Value of hour does not fall into the valid range.", new object[0]), new object[0]);
            }
            if ((minute < 0) || (minute > 0x3b))
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Value of minute does not fall into the valid range.", new object[0]), new object[0]);
            }
            if ((second < 0) || (second > 0x3b))
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Value of seconds does not fall into the valid range.", new object[0]), new object[0]);
            }
            if ((precision < 0) || (precision > 7))
            {
                throw ErrorFactory2.S("Function", ErrorFactory2.l("Value of precision does not fall into the valid range.", new object[0]), new object[0]);
            }

            // The fraction is handled as decimal digit text. It is right-padded with zeros or cut
            // to exactly precision characters, and a precision of 0 clears it.
            string s = fraction + "";
            if (precision > s.Length)
            {
                // Padding example: fraction 5 with precision 3 gives "5", then "500".
                for (int i = precision - s.Length; i > 0; i--)
                {
                    s += "0";
                }
            }
            else if (precision <= 0)
            {
                s = "";
            }
            else
            {
                // Cutting example: fraction 12345 with precision 2 gives "12".
                s = s.Substring(0, precision);
            }
            int fractionValue = 0;

            if (!s.Equals(""))
            {
                // Only the first three digits are kept, padding with zeros when fewer exist. "12"
                // becomes 120, "500" stays 500, and "1234567" becomes 123.
                fractionValue = int.Parse((s + "000").Substring(0, 3));
            }

            // The date part is fixed at 1970-01-01, so only the time fields vary.
            object result = new DateValue(0x7b2, 1, 1, hour, minute, second, fractionValue);

            return result;
        }
    }
}
