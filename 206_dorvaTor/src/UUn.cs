/*
 * Implements UNICODE: Yi takes exactly one argument and returns the numeric value of its first
 * character as text.
 */
namespace dorvaTor {
    class UUn : AB, Al {
        public string YB() {
            string info = "<rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p(Uni.fM(this), "You must set one parameter.");
            }

            string result;
            // A null argument or an empty string gives "0".
            if (values[0] == null || values[0].Length == 0) {
                result = 0 + "";
            } else {
                // Casting a char to int gives its UTF-16 code unit, so "A" gives "65". A character
                // outside the basic plane yields only its high surrogate value.
                result = (int)values[0][0] + "";
            }


            return result;
        }
    }
}
