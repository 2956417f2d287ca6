/*
 * Converts the input to lowercase, using the invariant culture when the current thread culture is
 * Turkish and the thread culture otherwise.
 */
using System;
using System.Threading;
using System.Globalization;

namespace Formatters {
    class ToLowerFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | tolower()]' desc='Return" +
            "s the string represented by the attribute value with " +
            "all characters converted to lowercase.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<output desc='A lowercase version of the attribute v" +
            "alue.'/></mirorel:info>";
            return info;
    }

        override public String Apply(String inputString, String[] parameters) {
            string outputString;
            // Under tr-TR, culture-sensitive lowering maps "I" to dotless "ı", so the invariant
            // rules are used there to turn "I" into "i"; in every other culture ToLower follows
            // the thread culture. A null input throws.
            if(Thread.CurrentThread.CurrentCulture.Equals(new CultureInfo("tr-TR")))
                outputString = inputString.ToLowerInvariant();
            else
                outputString = inputString.ToLower();
            return outputString;
        }
    }

}
