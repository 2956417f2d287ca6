/*
 * Formats a number as text within a total length, 10 by default, with an optional count of
 * decimals capped at 16. A minus sign takes one character of the length. The fraction is rounded
 * and may carry into the integer part. An integer part too wide for the length is replaced by as
 * many asterisks as the length. Without a third argument, decimals stays -1 and no fraction is
 * written.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class StrFunction : ScalarFunctionBase
    {
        public StrFunction() : base("STR", 16, 1, 3)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }
            double number = 0.0;
            try
            {
                number = ValueConverter.pR(args[0], 0.0);
            }
            catch(Exception e)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': You must provide a number to convert.", new object[] { GetName() });
            }

            int length = 10;
            if(args.Length > 1)
            {
                length = -1;
                length = ValueConverter.py(args[1], 0);
                if(length < 0)
                {
                    throw FunctionErrors.CreateException("Function", "Function '{0}': You must specify a positive number for the length.", new object[] { GetName() });
                }
            }

            // An explicit length of 0 yields null rather than an empty string.
            if(length == 0)
            {
                return null;
            }

            int decimals = -1;
            if(args.Length > 2)
            {
                decimals = ValueConverter.py(args[2], 0);
                if(decimals < 0)
                {
                    throw FunctionErrors.CreateException("Function", "Function '{0}': You must provide a positive number for the decimal parameter.", new object[] { GetName() });
                }

                if(decimals > 16)
                {
                    decimals = 16;
                }
            }


            string sign = "";
            if(number < 0.0)
            {
                sign = "-";
                number = System.Math.Abs(number);
                // The sign's character is taken from the length, so STR(-5, 2) still keeps one
                // character for the digit and gives "-5".
                length--;
            }

            // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
            // the length leaves less room) carries into the integer part; with no or zero decimals, a
            // fraction of .5 or more does. Only the fraction is rounded: Math.Round on the whole
            // number misrounds values such as 123.45 at one place.
            int shown = System.Math.Min(decimals, length - ToText(ToLong(System.Math.Floor(number))).Length - 1);
            // The fraction digits passed to RoundTo are capped at 15, the most Math.Round(double,
            // int) accepts.
            if(decimals <= 0 ? number % 1.0 >= 0.5
                : shown > 0 && RoundTo(System.Math.Min(shown, 15), number % 1.0) >= 1.0)
            {
                number = System.Math.Floor(number) + 1.0;
            }
            long integerPart = ToLong(System.Math.Floor(number));
            string result = "";
            // For example, STR(12345, 3) has a five-digit integer part and returns "***".
            if(ToText(integerPart).Length > length)
            {
                while(length-- > 0)
                {
                    result += "*";
                }
                return result;
            }

            result = ToText(integerPart);
            length -= result.Length;
            if(decimals <= 0)
            {
                return sign + result;
            }
            // One character or fewer left leaves no room for both the point and a digit, so only
            // the integer part is returned.
            if(length <= 1)
            {
                return sign + result;
            }
            
            length--;
            result = result + ".";
            double fraction = number % 1.0;
            int digits = System.Math.Min(length, decimals);
            fraction = RoundTo(digits, fraction);
            // Adding 1 before scaling keeps leading zeros: a fraction of 0.05 at 2 digits becomes
            // 105, and Substring(1, digits) drops the 1 to give "05". STR(123.456, 8, 2) leaves 5
            // characters after "123", the point takes one, and the result is "123.46".
            return sign + result + ToText(ToLong(System.Math.Round((fraction + 1.0) * System.Math.Pow(10.0, digits)))).Substring(1, digits);
        }

        /// <summary>
        /// The cast truncates toward zero; every caller passes a floored, non-negative value, so it
        /// matches Floor here.
        /// </summary>
        private static long ToLong(double value)
        {
            long ret = (long)value;
            return ret;
        }

        private static string ToText(long value)
        {
            string ret = value + "" + "";
            return ret;
        }

        private static double RoundTo(int digits, double value)
        {
            double ret = System.Math.Round(value, digits);
            return ret;
        }
    }
}
