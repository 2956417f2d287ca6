/*
 * Places the attribute value, unchanged, between <i> and </i> tags and ignores any arguments. Info
 * returns the descriptor that presents this as italic rendering.
 */
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JkD : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = "<i>" + attrvalue + "</i>";

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Renders the text represented by the attribute value in italics.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<output desc='The text rendered in italic typeface.' />" + "</rsb:info>";

            return result;
        }
    }
}
