/*
 * Builds an HTML mailto link from an address in args[0], an optional subject in args[1], and the
 * attribute value as the link text.
 */
using MelmeTro;

namespace dwo240f {
    internal class JkW : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            // At least the address must be given, otherwise an RSBException is thrown.
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set at least one parameter.");
            }

            string result;
            if (args.Length > 1) {
                result = "<a href=\"" + "mailto:" + args[0] + "?subject=" + args[1] + "\">" + attrvalue + "</a>";
            } else {
                result = "<a href=\"" + "mailto:" + args[0] + "\">" + attrvalue + "</a>";
            }

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'>" +
                 "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<input name='email' desc='The email address of the recipient.' required='true' />" +
                "<input name='subject' desc='The optional default subject to use for the email.' />" +
                "<output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";

            return result;
        }
    }
}
