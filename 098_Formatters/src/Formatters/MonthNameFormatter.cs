/*
 * Maps a month number in the input to its English name, from 1 for January to 12 for December, and
 * describes itself as markup.
 */
using System;

namespace Formatters {
    class MonthNameFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Return" +
            "s the name of the month for the numeric value sp" +
            "ecified by the attribute value.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<output desc='The name of the month.' />" +
            "</mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            string[] monthNames = {"January", "February", "March", "April",
            "May", "June", "July", "August","September", "October", 
            "November", "December"};

            int monthValue = HttpUtil.ParseInt(inputString, 1);
            // The number is shifted to a zero-based index; anything outside 0 to 11 returns the
            // input unchanged, so "13" or "0" come back as given while "3" becomes "March".
            monthValue = monthValue - 1;
            if(monthValue < 0 || monthValue >= monthNames.Length) {
                return inputString;
            } else {
                return monthNames[monthValue];
            }
        }
    }

}
