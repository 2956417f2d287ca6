/*
 * Converts a number written in one radix into its text in another radix. The output radix comes
 * from args[0] and the optional input radix from args[1], which is 10 when absent. Format checks
 * both radices, FromRadix turns the attribute text into a long, and ToRadix writes that long in
 * the output radix. Any failure during the conversion is rethrown as an RSBException built with
 * LA.hn(this).
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JkA : JEP, RSBFormatter {
        /// <summary>
        /// Holds the 36 digit symbols twice, uppercase letters first and lowercase second, so
        /// Digits.Length / 2 is 36 (the largest radix allowed) and FromRadix accepts either letter
        /// case.
        /// </summary>
        private static string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";

        public override string Format(string attrvalue, string[] args) {
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set at least one parameter.");
            }

            int outputRadix = LA.LQ(args[0], 0);
            // Digits.Length / 2 is 36, which matches the bound in the message.
            if (outputRadix < 2 || outputRadix > Digits.Length / 2) {
                throw new RSBException(LA.hn(this), "The radix base number must between 2 and 36.");
            }

            int inputRadix = args.Length > 1 ? LA.LQ(args[1], 10) : 10;
            if (inputRadix < 2 || inputRadix > Digits.Length / 2) {
                throw new RSBException(LA.hn(this), "The radix base number must between 2 and 36.");
            }

            try {
                long number = FromRadix(attrvalue, inputRadix);

                string result = ToRadix(number, outputRadix);

                return result;
            } catch (Exception e) {
                throw new RSBException(LA.hn(this), LA.hx(e));
            }
        }

        private string ToRadix(long number, int radix) {
            if (radix == 10) {
                return LA.GG(number);
            }

            long n = number;

            JAX<string> st = new JAX<string>();
            JqO sb = new JqO(0);

            // Digits are produced least significant first; for example 255 in radix 16 yields F,
            // then F. An input of zero never enters the loop.
            while (n != 0) {
                st.w(Digits[(int)(n % radix)] + "");

                n /= radix;
            }

            // Moves the entries from st into sb until st.j() reports zero.
            while (st.j() > 0) {
                sb.Pu(st.F());
            }

            // An empty builder means no digit was produced, that is the number was 0, so "0" is
            // returned.
            return sb.i() == 0 ? "0" : sb.ToString();
        }

        private long FromRadix(string a, int radix) {
            if (radix == 10) {
                return LA.LO(a, 0L);
            }

            char[] chars = a.ToCharArray();
            int len = chars.Length;
            long number = 0;
            long mul = 1;

            int half = Digits.Length / 2;

            // Walks from the rightmost character while mul grows by a factor of radix each step.
            // For "1F" in radix 16, F adds 15*1 and 1 adds 1*16, which totals 31.
            for (int j = len - 1; j >= 0; j--) {
                int offset = Digits.IndexOf(chars[j]);
                // A lowercase letter sits 36 places after its uppercase twin, so subtracting half
                // gives both cases one value; 'f' and 'F' both give 15.
                if (offset >= half) {
                    offset -= half;
                }
                // IndexOf gives -1 for characters that are not in the table, and an offset at or
                // above radix is not a digit of this base, so both cases are rejected.
                if (offset < 0 || offset >= radix) {
                    throw new RSBException(LA.hn(this), "Error parsing number [" + a + "].");
                }
                number += offset * mul;
                mul *= radix;
            }

            return number;
        }

        public string Info() {
            String result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([outputformat][, inputformat])]' desc='Convert and radix base number to any other radix base number(between 2 and 36).'>" +
                "<input name='inputformat' desc=''/><input name='outputformat' desc=''/><output desc=''/></rsb:info>";

            return result;
        }
    }
}
