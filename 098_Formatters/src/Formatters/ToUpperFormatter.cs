/*
 * Converts the input to uppercase, using the invariant culture when the current thread culture is
 * Turkish and the thread culture otherwise.
 */
using System;
using System.Threading;
using System.Globalization;

namespace Formatters {
    class ToUpperFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | toupper()]' desc='Return" +
            "s the string represented by the attribute value with" +
            " all characters converted to uppercase.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<output desc='An uppercase version of the attribute" +
            " value.'/></mirorel:info>";
            return info;
    }

        override public String Apply(String inputString, String[] parameters) {
            string outputString;
            // Under tr-TR, culture-sensitive uppercasing maps "i" to dotted "İ", so the invariant
            // rules are used there to turn "i" into "I"; elsewhere ToUpper follows the thread
            // culture. A null input throws.
            if(Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("tr-TR")))
                outputString = inputString.ToUpperInvariant();
            else
                outputString = inputString.ToUpper();
            return outputString;
        }
    }

}
