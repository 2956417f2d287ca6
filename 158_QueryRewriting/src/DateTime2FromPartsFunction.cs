/*
 * Builds a DateTimeParameterValue from year, month, day, hour, minute, second, a fraction and a
 * precision. Each argument is converted on its own, and any conversion exception is replaced by an
 * error naming that argument. The precision then decides how the fraction's digits are trimmed or
 * padded, and the first three resulting digits are applied to the result through s. Range checks
 * run only after all eight conversions succeed, so a bad conversion in a later argument is
 * reported before an out-of-range value in an earlier one.
 */
using System;

namespace QueryRewriting
{
    /// <remarks>
    /// https://docs.microsoft.com/en-us/sql/t-sql/functions/datetime2-from-parts-transact-sql?view=sql-server-ver15
    /// </remarks>
    internal class DateTime2FromPartsFunction : ScalarFunctionBase
    {
        public DateTime2FromPartsFunction() : base("DATETIME2FROMPARTS", 6, 8, 8)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            int year;
            // The caught exception is discarded here and in each of the seven blocks below; the
            // caller sees only which argument failed.
            try
            {
                year = ScalarFunctionBase.ValueConverter.py(args[0], 0);
            }
            catch (Exception ex)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int month;
            try
            {
                month = ScalarFunctionBase.ValueConverter.py(args[1], 0);
            }
            catch (Exception ex2)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int day;
            try
            {
                day = ScalarFunctionBase.ValueConverter.py(args[2], 0);
            }
            catch (Exception ex3)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int hour;
            try
            {
                hour = ScalarFunctionBase.ValueConverter.py(args[3], 0);
            }
            catch (Exception ex4)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int minute;
            try
            {
                minute = ScalarFunctionBase.ValueConverter.py(args[4], 0);
            }
            catch (Exception ex5)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int second;
            try
            {
                second = ScalarFunctionBase.ValueConverter.py(args[5], 0);
            }
            catch (Exception ex6)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Seconds is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            int num;
            try
            {
                num = ScalarFunctionBase.ValueConverter.py(args[6], 0);
            }
            catch (Exception ex7)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Fraction is not valid.", new object[]
                {
                    this.GetName()
                });
            }
            int num2;
            try
            {
                num2 = ScalarFunctionBase.ValueConverter.py(args[7], 0);
            }
            catch (Exception ex8)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Precision parameter is not valid.", new object[]
                {
                    this.GetName()
                });
            }
            // Precision has a lower bound but no upper bound; a large value only adds more leading
            // zeros to the fraction text.
            bool flag = num2 >= 0;
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Precision parameter is not valid.", new object[]
                {
                    this.GetName()
                });
            }
            // For example, a fraction of 5 gives "5" and 12345 gives "12345".
            string text = string.Concat(num);
            // When the precision does not exceed the digit count, a precision of 0 empties the
            // text, and any other precision passes the text through StringSlice.s with 0 and the
            // precision.
            flag = (num2 <= text.Length);
            if (flag)
            {
                flag = (num2 > 0);
                if (!flag)
                {
                    text = "";
                }
                else
                {
                    text = StringSlice.s(text, 0, num2);
                }
            }
            else
            {
                // Otherwise the text is left-padded with zeros up to the precision; for example,
                // fraction 5 with precision 3 gives "005".
                for (int i = num2 - text.Length; i > 0; i--)
                {
                    text = "0" + text;
                }
            }
            // Appending "000" guarantees that Substring has three characters to take. An empty
            // text becomes "000", "005" stays "005", and "0005" (fraction 5, precision 4) yields
            // "000", which makes the value 0. A failure inside py here is swallowed and leaves
            // num3 at 0.
            long num3 = 0L;
            try
            {
                // The first three digits of the fraction are its milliseconds.
                num3 = ScalarFunctionBase.ValueConverter.py((text + "000").Substring(0, 3), 0);
            }
            catch (Exception ex9)
            {
            }
            // These checks match DATEFROMPARTS: year 0 is allowed, and the day is tested only
            // against 1..31.
            flag = (year >= 0);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Year is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (month >= 1 && month <= 12);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Month is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (day >= 1 && day <= 31);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Day is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (hour >= 0 && hour <= 23);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Hour is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (minute >= 0 && minute <= 59);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Minutes is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            flag = (second >= 0 && second <= 59);
            if (!flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': Seconds is not a valid value.", new object[]
                {
                    this.GetName()
                });
            }
            // Only a negative num3 is rejected here. Otherwise the date and time are constructed
            // first, and s(num3) is applied to that new value.
            flag = (num3 < 0L);
            if (!flag)
            {
                DateTimeParameterValue date = new DateTimeParameterValue(year, month, day, hour, minute, second);
                date.s(num3);
                return date;
            }
            throw FunctionErrors.CreateException("Function", "Function '{0}': Fraction is not valid.", new object[]
            {
                this.GetName()
            });
        }
    }
}
