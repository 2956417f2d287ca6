/*
 * Passes the attribute value through LA.Gl and returns the result, ignoring any arguments. Info
 * names this urldecode.
 */
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jkr : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.Gl(attrvalue);

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'>" +
                "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                "<output desc='The result of URL decoding.'/>" + "</rsb:info>";

            return result;
        }
    }
}
