/*
 * Reads the attribute value as a date through LA.d, using the input format from args[1]. It
 * returns the date rendered by date.DI with the output format from args[0]. Info names this
 * todate. Any exception, including one raised while parsing, is rethrown as an RSBException built
 * with LA.hn(this).
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrZ : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            try {
                string format = null;
                string inputFormat = null;

                // With null args both formats stay null and are passed on as null.
                if (args != null) {
                    if (args.Length > 0) {
                        format = args[0];
                    }

                    if (args.Length > 1) {
                        inputFormat = args[1];
                    }

                    // When LA.Gh returns true for the output format, inputFormat is used for the
                    // output too, so the date is rendered with the pattern it was read with.
                    if (LA.Gh(format)) {
                        format = inputFormat;
                    }
                }

                Af date = LA.d(attrvalue, Af.gf(), inputFormat);

                // JkE calls date.m(format, true) here, while this formatter calls DI with the
                // format alone.
                string result = date.DI(format);
                return result;
            } catch (Exception e) {
                throw new RSBException(LA.hn(this), LA.hx(e));
            }
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'>" +
                "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
                "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' />" +
                "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                "<output desc='The current system date formatted as specified.'/>" +
                "</rsb:info>";

            return result;
        }
    }
}
