/*
 * Implements DATETIME2FROMPARTS: it parses exactly eight integer arguments, builds a DateValue
 * from the first six, passes it to ud with the pattern yyyy-MM-dd HH:mm:ss, and then appends a
 * fractional-second suffix made from the seventh argument and sized by the eighth. Each argument
 * is parsed in its own try block, so a failure reports which field was bad.
 */
using System;

namespace Ldap.Scripts
{
    class DateTime2FromPartsFunction : FunctionBase, IFunction
    {
        /// <summary>
        /// Help markup only; Evaluate does not consult it.
        /// </summary>
        public string GetDescription()
        {
            string text = @"<rsb:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req=true/><input name='precision' desc='The integer expression specifying the precision of the fraction.' req=true/><output desc='The datetime value for the specified date and time and with the specified precision.' xs:type='datetime'/></rsb:info>";
            return text;
        }

        public override string Evaluate(string[] args)
        {
            checked
            {
                // The count is checked before any parsing, so seven or nine arguments fail with
                // one message whatever their contents.
                bool flag = args.Length != 8;
                if (flag)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Eight parameters are required.", new object[0]);
                }
                int year;
                try
                {
                    // int.Parse follows the current culture and throws on null, empty text,
                    // decimals and values beyond the int range; each such failure becomes this
                    // field's own message.
                    year = int.Parse(args[0]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Year is not a valid value.", new object[0]);
                }
                int month;
                try
                {
                    month = int.Parse(args[1]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Month is not a valid value.", new object[0]);
                }
                int day;
                try
                {
                    day = int.Parse(args[2]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Day is not a valid value.", new object[0]);
                }
                int hour;
                try
                {
                    hour = int.Parse(args[3]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Hour is not a valid value.", new object[0]);
                }
                int minute;
                try
                {
                    minute = int.Parse(args[4]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Minutes is not a valid value.", new object[0]);
                }
                int second;
                try
                {
                    second = int.Parse(args[5]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Seconds is not a valid value.", new object[0]);
                }
                int fraction;
                try
                {
                    fraction = int.Parse(args[6]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Fraction is not valid.", new object[0]);
                }
                int precision;
                try
                {
                    precision = int.Parse(args[7]);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "Precision parameter is not valid.", new object[0]);
                }
                // Only the first six parts go into the DateValue; fraction and precision affect
                // only the text suffix built below.
                DateValue date = new DateValue(year, month, day, hour, minute, second);
                string text = date.ud("yyyy-MM-dd HH:mm:ss");
                // The suffix starts as the plain decimal digits of fraction; a negative fraction
                // keeps its minus sign, which counts toward the length comparisons.
                string fractionText = fraction.ToString();
                // When precision exceeds the digit count, zeros are added on the right: fraction 5
                // with precision 3 becomes 500, giving a .500 suffix.
                flag = (precision > fractionText.Length);
                if (flag)
                {
                    int padding = precision - fractionText.Length;
                    while (padding > 0)
                    {
                        fractionText += "0";
                        padding--;
                    }
                }
                else
                {
                    // Reached only when precision is no larger than the digit count; zero or a
                    // negative precision drops the suffix entirely, e.g. fraction 123 with
                    // precision 0.
                    flag = (precision <= 0);
                    if (flag)
                    {
                        fractionText = "";
                    }
                    else
                    {
                        // Precision from 1 up to the digit count, e.g. fraction 12345 with
                        // precision 3, passes the digits with 0 and precision to StringUtil.P.
                        fractionText = StringUtil.P(fractionText, 0, precision);
                    }
                }
                // The dot is added only when some fraction text remains, so precision 0 returns
                // just the text from ud.
                flag = (fractionText.Length > 0);
                if (flag)
                {
                    text = text + "." + fractionText;
                }
                return text;
            }
        }
    }
}
