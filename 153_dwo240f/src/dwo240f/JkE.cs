/*
 * Reads the attribute value as a date through LA.d and returns it through date.m with true as the
 * second argument. The output format comes from args[0] and the input format from args[1]. Info
 * names this the toutc formatter. Any exception is rethrown as an RSBException built with
 * LA.hn(this).
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JkE : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            try {
                // Both formats stay null when args is null or empty, and are passed on as null to
                // LA.d and date.m.
                string format = null;
                string inputFormat = null;

                if (args != null) {
                    if (args.Length > 0) {
                        format = args[0];
                    }

                    if (args.Length > 1) {
                        inputFormat = args[1];
                    }

                    // When LA.Gh returns true for the output format, inputFormat is used for the
                    // output as well.
                    if (LA.Gh(format)) {
                        format = inputFormat;
                    }
                }

                Af date = LA.d(attrvalue, Af.gf(), inputFormat);

                string result = date.m(format, true);
                return result;
            } catch (Exception e) {
                throw new RSBException(LA.hn(this), LA.hx(e));
            }
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'>" +
                "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
                "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' />" +
                "<output desc='The date converted to UTC and formatted as specified.'/></rsb:info>";

            return result;
        }
    }
}
