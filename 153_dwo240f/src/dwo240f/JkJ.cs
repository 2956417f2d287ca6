/*
 * Builds an HTML a element whose href is args[0] and whose text is the attribute value, with both
 * inserted exactly as given.
 */
using MelmeTro;

namespace dwo240f {
    internal class JkJ : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            // The url argument is required. args is read directly here, so callers must always
            // pass an array.
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set one parameter.");
            }

            string result = "<a href=\"" + args[0] + "\">" + attrvalue + "</a>";

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<input name='url' desc='The location of the resource.' required='true' />" +
                " <output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";

            return result;
        }
    }
}
