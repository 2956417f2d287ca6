/*
 * Implements TOSTRING by returning the first argument unchanged, including null.
 */
namespace dorvaTor {
    class UUi : AB, Al {
        public string YB() {
            string info = "<rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            string result;
            // A null or empty argument array gives "" instead of an error, and any arguments after
            // the first are ignored.
            if (values != null && values.Length > 0) {
                result = values[0];
            } else {
                result = "";
            }

            return result;
        }
    }
}
