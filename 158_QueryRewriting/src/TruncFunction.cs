/*
 * Truncates a number toward zero at a given count of decimal digits, or at tens, hundreds and so
 * on when the count is negative. The argument is turned into a decimal according to its runtime
 * type. The integer and fractional parts are then cut separately and added back together.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TruncFunction : ScalarFunctionBase
    {
        public TruncFunction() : base("TRUNC", 7, 1, 2)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            if(IsValidArgument(args[0]))
                return null;
            int digits = 0;
            if(args.Length > 1)
            {
                digits = ValueConverter.py(args[1], 0);
            }

            decimal value;
            if(args[0] is decimal)
            {
                value = (decimal)args[0];
            }
            else
            {
                if(args[0] is string)
                {
                    // When the string does not parse, TryParse sets value to 0, so the result is 0
                    // instead of an error.
                    decimal.TryParse((string)args[0], out value);
                }
                else
                {
                    if(args[0] is double)
                    {
                        value = new decimal((double)args[0]);
                    }
                    else
                    {
                        if (args[0] is float)
                        {
                            value = new decimal((float)args[0]);
                        }
                        else
                        {
                            if (args[0] is long)
                            {
                                value = new decimal((long)args[0]);
                            }
                            else
                            {
                                if (args[0] is int)
                                {
                                    value = new decimal((int)args[0]);
                                }
                                else
                                {
                                    if(args[0] is short)
                                    {
                                        value = new decimal((short)args[0]);
                                    }
                                    else
                                    {
                                        // Types not listed above, such as byte, end here with a
                                        // function error.
                                        throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date-part string.", new object[] { GetName() });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A zero value is returned at once, whatever digits says.
            if (value == new decimal(0))
            {
                return value;
            }
            else
            {
                if(digits == 0)
                {
                    return decimal.Truncate(value);
                }
                decimal integerPart = decimal.Truncate(value);
                decimal fraction = value - integerPart;
                // With 2 digits, 3.14159 splits into 3 and 0.14159; 0.14159 * 100 truncates to 14
                // and divides back to 0.14, giving 3.14. -3.14159 gives -3.14 because Truncate
                // also cuts toward zero.
                if(digits > 0)
                {
                    int factor = (int)Math.Pow(10.0, digits);
                    fraction = decimal.Truncate(fraction * new decimal(factor)) / new decimal(factor);
                }
                else
                {
                    // With -2 digits, 1234.5 drops its fraction, 1234 / 100 truncates to 12, and
                    // 12 * 100 gives 1200.
                    if(digits < 0)
                    {
                        fraction = new decimal(0);
                        int factor = (int)Math.Pow(10.0, -digits);
                        integerPart = decimal.Truncate(integerPart / new decimal(factor)) * new decimal(factor);
                    }
                }
                return integerPart + fraction;
            }
        }
    }
}
