/*
 * Implements UPPER: Yi takes exactly one argument and returns it uppercased, passing null through
 * as null.
 */
using System;

namespace dorvaTor {
    class UUS : AB, Al {
        public string YB() {
            string info = "<rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p("upper", "You must set one parameter.");
            }

            string result;
            if (values[0] == null) {
                result = null;
            } else {
                // ToUpper with no culture argument follows the current culture's casing rules, so
                // the result for letters such as i can differ by culture.
                result = values[0].ToUpper();
            }


            return result;
        }
    }
}
