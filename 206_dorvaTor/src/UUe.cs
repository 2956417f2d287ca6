/*
 * Implements STARTSWITH: Yi requires exactly two arguments and returns what the shared UFM
 * instance's Ge gives for the expression, the prefix and the result strings "1" and "0".
 */
namespace dorvaTor {
    class UUe : AB, Al {
        private static UFM startsWithFormatter = new UFM();

        public string YB() {
            string info = "<rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            if (values.Length != 2) {
                throw PJ.p(Uni.fM(this), "Two parameters are required.");
            }

            // Argument order matters: values[0] is the text searched and values[1] the prefix,
            // matching the descriptor's inputs.
            string result = startsWithFormatter.Ge(values[0], values[1], "1", "0");


            return result;
        }
    }
}
