/*
 * Reads the attribute value as a date through LA.d, using an optional input format from args[0].
 * It returns the date rendered by date.DI("file"), which Info describes as a file time. Any
 * exception is rethrown as an RSBException built with LA.hn(this).
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jkg : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            try {
                string inputFormat = null;

                // A null or empty args leaves inputFormat null for LA.d.
                if (args != null && args.Length > 0) {
                    inputFormat = args[0];
                }

                Af date = LA.d(attrvalue, Af.gf(), inputFormat);
                // "file" is passed as the output format, so no caller-supplied output format
                // applies.
                string result = date.DI("file");
                return result;
            } catch (Exception e) {
                throw new RSBException(LA.hn(this), LA.hx(e));
            }
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'>" +
                "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
                "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                "<output desc='The datetime string converted to a valid file-time string.'/>" +
                "</rsb:info>";

            return result;
        }
    }
}
