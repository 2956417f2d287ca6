/*
 * Maps a month number held in the attribute value to its English name, from 1 for January to 12
 * for December.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class JkO : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            String[] months = new String[] {"January", "February", "March",
				"April", "May", "June", "July", "August", "September",
				"October", "November", "December"};

            // The number is read through LA.LQ with 1 as its second argument, then shifted down to
            // a zero-based index.
            int i = LA.LQ(attrvalue, 1);

            i--;

            // An out-of-range value such as 0 or 13 returns the original text instead of raising
            // an error.
            if (i < 0 || i >= months.Length) {
                return attrvalue;
            } else {
                return months[i];
            }
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'>" +
                "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
                "<output desc='The name of the month.' /></rsb:info>";

            return result;
        }
    }
}
