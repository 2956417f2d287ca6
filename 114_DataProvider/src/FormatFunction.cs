/*
 * Implements FORMAT with a value, an optional input pattern and an output pattern. A null value
 * returns null. String values are first tried as dates, using the input pattern with
 * DateFormatter.K when one is given and DateFormatter.s otherwise, and DateFormatter values are
 * formatted directly. Anything else, or a string that fails the date step, is tried as a decimal
 * number. If that also fails, the original value is returned unchanged.
 */
using System;
using System.Globalization;

namespace DataProvider
{
    class FormatFunction : FunctionBase
    {
        public FormatFunction()
            : base("FORMAT", 16, 2, 3)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);
            Object p = b[0];
            if (p == null) {
                return null;
            } else {
                // The output pattern is always the last argument. With two arguments it is b[1];
                // with three it is b[2], and b[1] is then the input pattern.
                string format = Converter.q(b[b.Length - 1], null);
                string inputFormat = null;

                if (b.Length > 2) {
                    inputFormat = Converter.q(b[1], null);
                }

                // A string that parses as a date is formatted as a date even if it also looks like
                // a number. Any exception in the date step is swallowed, and the value then falls
                // through to the number path.
                if (p is String) {
                    // 
                    // the input value is a SQL string
                    // 
                    try {
                        DateFormatter date;
                        if (inputFormat != null) {
                            date = DateFormatter.K((string)p, inputFormat);
                        } else {
                            date = DateFormatter.s((string)p);
                        }
                        return date.ss(format);
                    } catch (Exception e) {
                        // nothing.
                    }
                } else if (p is DateFormatter) {
                    return ((DateFormatter)p).ss(format);
                }

                string text = p.ToString();
                decimal number;
                // Input is parsed in the invariant culture with NumberStyles.Any, while
                // ToString(format) uses the current culture. So "1234.5" with "N2" gives
                // "1,234.50" in a culture that uses comma groups.
                if (decimal.TryParse(text,
                                      NumberStyles.Any,
                                      CultureInfo.InvariantCulture,
                                      out number)) {
                    return number.ToString(format);
                } else {
                    return p;
                }
            }
        }
    }
}
