/*
 * Builds an HTML a element whose name attribute is args[0] and whose text is the attribute value.
 * Info calls this argument url, but it is written into the name attribute, not an href.
 */
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrY : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            // The name argument is required; without it an RSBException is thrown.
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set one parameter.");
            }

            string result = "<a name=\"" + args[0] + "\">" + attrvalue + "</a>";

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(url)]' desc='Creates a named anchor.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<input name='url' desc='The location of the resource.' required='true' />" +
                " <output desc='The named anchor.' /></rsb:info>";

            return result;
        }
    }
}
