/*
 * Places the attribute value, unchanged, between <b> and </b> tags and ignores any arguments. Info
 * presents this as bold rendering.
 */
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrX : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = "<b>" + attrvalue + "</b>";

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<output desc='The text rendered in bold typeface.' />" + "</rsb:info>";

            return result;
        }
    }
}
