/*
 * Implements YEAR: Yi checks for exactly one argument and returns what the shared Ucc instance's
 * Ge gives for that date text.
 */
namespace dorvaTor {
    class UUy : AB, Al {
        /// <summary>
        /// Static, so one Ucc instance serves every UUy object and every call.
        /// </summary>
        private static Ucc yearFormatter = new Ucc();

        public string YB() {
            string info = "<rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></rsb:info>";
            return info;
        }



        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p("YEAR", "You must set one parameter.");
            }

            string result = yearFormatter.Ge(values[0]);


            return result;
        }
    }
}
