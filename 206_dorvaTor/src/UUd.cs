/*
 * Implements TRIM by checking for exactly one argument and returning what the shared Uci
 * instance's Ge gives for it.
 */
namespace dorvaTor {
    class UUd : AB, Al {
        /// <summary>
        /// Static, so one Uci instance serves every UUd object and every call, and any state it
        /// keeps is shared across them.
        /// </summary>
        private static Uci trimFormatter = new Uci();

        public string YB() {
            string info = "<rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p(Uni.fM(this), "You must set one parameter.");
            }

            string result = trimFormatter.Ge(values[0]);


            return result;
        }
    }
}
