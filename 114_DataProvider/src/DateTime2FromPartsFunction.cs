/*
 * Implements DATETIME2FROMPARTS with eight positional arguments: year, month, day, hour, minutes,
 * seconds, fraction and precision. Each argument is converted to int in its own try block, so a
 * failure is re-thrown as a function error that names that argument. A DateFormatter is built from
 * the first six values. The fraction is then padded and cut to precision digits, and the value of
 * its first three digits is passed to v before the DateFormatter is returned.
 */
using System;

namespace DataProvider
{
    class DateTime2FromPartsFunction : FunctionBase
    {
        public DateTime2FromPartsFunction()
            : base("DATETIME2FROMPARTS", 6, 8, 8)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            int year, month, day, hour, minutes, seconds, fraction;
            int precision;

            // The original exception is discarded, so the argument named in the message is the
            // only detail the caller gets.
            try {
                year = Converter.X(b[0], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Year is not a valid value.", new object[0]));
            }

            try {
                month = Converter.X(b[1], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Month is not a valid value.", new object[0]));
            }

            try {
                day = Converter.X(b[2], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Day is not a valid value.", new object[0]));
            }

            try {
                hour = Converter.X(b[3], 0);
            } catch (Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Hour is not a valid value.", new object[0]));
            }

            try {
                minutes = Converter.X(b[4], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Minutes is not a valid value.", new object[0]));
            }

            try {
                seconds = Converter.X(b[5], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Seconds is not a valid value.", new object[0]));
            }

            try {
                fraction = Converter.X(b[6], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Fraction is not valid.", new object[0]));
            }

            try {
                precision = Converter.X(b[7], 0);
            } catch(Exception e) {
                throw SqlErrors.r("Function", SqlErrors.W("Precision parameter is not valid.", new object[0]));
            }
                       
            DateFormatter result = new DateFormatter(year, month, day, hour, minutes, seconds);

            // Left-pads the fraction with zeros up to precision digits; for example, fraction 5
            // with precision 3 gives "005". The inner loop alone reaches the full width, so the
            // outer while makes only one pass.
            String fractionText = fraction + "";
            while (precision > fractionText.Length) {
                for (int i = precision - fractionText.Length; i > 0; i--) {
                    fractionText = "0" + fractionText;
                }
            }
            // A precision of 0 or less drops the fraction entirely. Otherwise the first precision
            // digits are kept, which cuts a longer fraction from the right: 12345 with precision 2
            // gives "12".
            if (precision <= 0) {
                fractionText = "";
            } else {
                fractionText = fractionText.Substring(0, precision);
            }
            // Appending "000" guarantees three characters. For example, "5" from precision 1
            // becomes "500", which is 500, and an empty string becomes "000", which is 0. If the
            // conversion fails, y stays 0.
            Int64 y = 0;
            try {
                // The first three digits of the fraction are its milliseconds.
                y = Converter.X((fractionText + "000").Substring(0, 3), 0);
            } catch (Exception e) {
                // nothing
            }
            result.v(y);
            return result;
        }
    }
}
