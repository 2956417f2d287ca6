/*
 * Returns the square root of the attribute value. The value is read through LA.LD with 0 as its
 * second argument, and the result is written back as text by LA.Gs. Math.Sqrt gives NaN for a
 * negative input.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jrk : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.Gs(System.Math.Sqrt(LA.LD(attrvalue, 0d)));

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the square root of the numeric attribute value.'>" +
                "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />" +
                "<output desc='The square root of the attribute value.'/>" + "</rsb:info>";

            return result;
        }
    }
}
