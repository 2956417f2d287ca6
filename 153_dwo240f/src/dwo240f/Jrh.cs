/*
 * Maps the attribute value to one of two strings given as "false value,true value" in args[0]. An
 * empty args uses "false,true". The value is read through LA.LS with false as its second argument,
 * and errors are rethrown as an RSBException built with LA.hn(this).
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jrh : JEP, RSBFormatter {
        public override string Format(String attrvalue, string[] args) {
            try {
                String format = null;

                if (args != null) {
                    if (args.Length > 0) {
                        format = args[0];
                    } else {
                        format = "false,true";
                    }
                }

                bool v = LA.LS(attrvalue, false);

                // Only the first two comma-separated parts are used, and each is trimmed; for
                // example "no, yes" gives "yes" for a true value.
                string[] formats = format.Split(',');

                // With fewer than two parts this throws, and the catch below wraps that exception
                // in a second RSBException.
                if (formats.Length < 2) {
                    throw new RSBException(LA.hn(this), "The outputformat argument of tobool must be a comma separated string of <false value>,<true value>");
                }

                string ret = v ? formats[1].Trim() : formats[0].Trim();

                return ret;
            } catch (Exception e) {
                throw new RSBException(LA.hn(this), LA.hx(e));
            }
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | tobool([outputformat])]' desc='Returns the boolean as a string specified by the parameter outputformat.'>" +
                "<input name='outputformat' desc='The output format specifier. <false value>,<true value> . e.g. yes,no" +
                "<output desc='The boolean value of the attribute formatted as specified.'/>" + "</rsb:info>";


            return result;
        }
    }
}
