/*
 * Passes the attribute value through LA.jz and returns the result, ignoring any arguments. Info
 * names this toupper.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jkq : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.jz(attrvalue);

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='An uppercase version of the attribute value.'/>" + "</rsb:info>";

            return result;
        }
    }
}
