using EvdeFen.ODBCm.Engine;
using System;

namespace evdefen.client.odbcm.engine.local {
    /// <summary>
    /// Implements STR: fixed-width number to text, with stars when the whole part does not fit.
    /// </summary>
    internal class S_X86_STR_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc =
                "<rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )'" +
                " desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'>"
                + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
                + "<input name='float_expression' desc='The float expression.' req='true' />"
                + "<input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/>"
                + "<input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/>"
                + "<output desc='The string.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            if (values.Length < 1) {
                throw CommonUtil.CreateInvalidFormulaException("STR", "You must set one parameter.");
            }
            if (values.Length > 3) {
                throw CommonUtil.CreateInvalidFormulaException("STR", "You can set at most three parameters.");
            }

            double d = 0;
            try {
                d = Double.Parse(values[0]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException("STR", "You must provide a number to convert.");
            }

            // Length defaults to 10. An explicit unparseable length stays -1 and is rejected
            // below.
            int length = 10;
            if (values.Length > 1) {
                length = -1;
                try {
                    length = Int32.Parse(values[1]);
                }
                catch (Exception) {
                }
                if (length < 0) {
                    throw CommonUtil.CreateInvalidFormulaException("STR", "You must specify a positive number for the length.");
                }
            }
            // A length of zero returns null.
            if (length == 0) {
                return null;
            }

            int decimals = -1;
            if (values.Length > 2) {
                try {
                    decimals = Int32.Parse(values[2]);
                }
                catch (Exception) {
                }
                if (decimals < 0) {
                    throw CommonUtil.CreateInvalidFormulaException("STR", "You must provide a positive number for the decimal parameter.");
                }
                // Decimals above 16 are clamped to 16 rather than rejected.
                if (decimals > 16) {
                    decimals = 16;
                }
            }

            String sign = "";
            // The minus sign takes one position of the length; the rest works on the absolute
            // value.
            if (d < 0) {
                sign = "-";
                d = Math.Abs(d);
                length--;
            }
            // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer
            // when the length leaves less room) carries into the integer part. Only the fraction is
            // rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
            int shown = Math.Min(decimals, length - ConvertLongToString(ConvertDoubleToLong(Math.Floor(d))).Length - 1);
            if (shown > 0 && Round(Math.Min(shown, 15), d % 1) >= 1.0) {
                d = Math.Floor(d) + 1.0;
            }
            long ceil = ConvertDoubleToLong(Math.Floor(d));
            String filler = "";

            // If the integer digits do not fit, the result is all '*' for the remaining length,
            // e.g. STR(12345, 3) gives "***".
            if (ConvertLongToString(ceil).Length > length) {
                while (length-- > 0) {
                    filler += "*";
                }
                return filler;
            }

            String whole = ConvertLongToString(ceil);
            length -= whole.Length;

            // With no decimals requested, or room only for the point, only the integer part is
            // returned, without padding.
            if (decimals <= 0) {
                return sign + whole;
            }

            if (length <= 1) {
                return sign + whole;
            }

            // Reserves one position for the decimal point.
            length--;
            whole += ".";
            double rem = d % 1;
            // The shown decimals are the smaller of the remaining room and the requested count.
            // The fraction is rounded to them; one that rounds up to 1 was carried above.
            int prec = Math.Min(length, decimals);
            rem = Round(prec, rem);

            // Adding 1 keeps leading zeros: rem 0.05 with prec 2 gives (1.05*100)=105, then
            // dropping the leading "1" leaves "05".
            String retVal = sign + whole + ConvertLongToString(ConvertDoubleToLong(Math.Round((rem + 1) * Math.Pow(10, prec)))).Substring(1);

            return retVal;
        }

        private static long ConvertDoubleToLong(double x) {
            // The cast truncates toward zero; the input here is already a whole number and non-negative.
            long ret = (long)x;
            return ret;
        }

        private static string ConvertLongToString(long x) {
            string ret = x + "";
            return ret;
        }

        private static double Round(int precision, double d) {
            double ret = Math.Round(d, precision);
            return ret;
        }
    }
}
