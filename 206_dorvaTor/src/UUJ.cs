/*
 * Implements SPACE: Yi takes exactly one argument and returns a string of that many spaces, so "3"
 * gives three spaces.
 */
using System;

namespace dorvaTor {
    class UUJ : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p(Uni.fM(this), "You must set one parameter.");
            }


            string result;
            // A null argument yields an empty string rather than null.
            if (values[0] == null) {
                result = "";
            } else {
                int repeatCount = 0;
                try {
                    // A parse failure leaves repeatCount at 0, and zero or negative counts skip
                    // the loop, so "abc" and "-2" both give an empty string.
                    repeatCount = int.Parse(values[0]);
                } catch (Exception) {
                }

                string str = "";
                while (repeatCount > 0) {
                    str += ' ';
                    repeatCount--;
                }

                result = str;
            }


            return result;
        }
    }
}
