namespace bs160q {
    /// <summary>
    /// Returns the number of occurrences in the attribute value of a substring specified by the first parameter.
    /// </summary>
    internal class LBa : LBc, Ze {
        /// <summary>
        /// Counts the number of occurrences in a string of a substring.
        /// </summary>
        /// <param name="str">The string in which to look.</param>
        /// <param name="args">The string to look for.</param>
        /// <returns>The number of occurences of the substring.</returns>
        /// <exception cref="Lva"> If you pass no arguments. </exception>
        public override string sQ(string str, string[] args) {
            // Without a substring there is nothing to count, so this is rejected before the loop.
            if (args.Length < 1) {
                throw new Lva(LBL.gV(this), "You must set at least one parameter.");
            }

            string substring = args[0];
            int count = 0;
            int index = 0;
            // An empty substring returns 0, because otherwise IndexOf would match at the same
            // index forever.
            while (!LBL.BH(substring) && !((index = str.IndexOf(substring, index)) == -1)) {
                // Searching resumes after the whole match, so matches never overlap. "aaaa"
                // counted for "aa" gives 2, not 3.
                index += substring.Length;
                count++;
            }
            string result = LBL.BJ(count);
            return result;
        }

        /// <summary>
        /// Returns documentation of formatter. 
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | count(substring)]' " +
                    "desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='substring'" + " desc='The substring to search for in the attribute value.' required='true' />" +
                    "<output desc='The number of occurrences of the substring.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
