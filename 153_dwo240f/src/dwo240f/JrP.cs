/*
 * Checks whether the attribute value starts with args[0]. It returns args[1] if it does and
 * args[2] if it does not, with "true" and "false" as the defaults.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrP : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set one parameter.");
            }

            // A missing iftrue or iffalse falls back to the literal strings "true" and "false".
            // For example startswith("ab") on "abc" gives "true".
            string ift = args != null && args.Length > 1 ? args[1] : "true";
            string iff = args != null && args.Length > 2 ? args[2] : "false";

            // String.StartsWith with a single string argument compares using the current culture,
            // and an empty args[0] always matches.
            string result = attrvalue.StartsWith(args[0]) ? ift : iff;

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<input name='substring' desc='The string expected at the begining.' required='true' />" +
                "<input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' />" +
                "<input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' />" +
                "<output desc='The string true/false or iftrue/iffalse as described.'/>" + "</rsb:info>";

            return result;
        }
    }
}
