namespace bs160q {
    /// <summary>
    /// Escapes toescape with escapewith.
    /// </summary>
    internal class LUY : LBc, Ze {
        /// <summary>
        /// Basic search and replace method to switch a character(s) with another character(s).
        /// </summary>
        /// <param name="value">The string in which to switch.</param>
        /// <param name="args">The character(s) to escape and the character(s) by which to escape them.</param>
        /// <returns>The escaped string.</returns>
        /// <exception cref="Lva"> If you pass incorrect arguments. </exception>
        public override string sQ(string value, string[] args) {
            // Both the character to escape and the escape character are required.
            if (args.Length < 2) {
                throw new Lva(LBL.gV(this),
                    "You passed an incorrect number of arguments to " + LBL.gV(this));
            }

            // An empty argument is rejected because only the first character of each is read.
            if (args[0].Length <= 0 || args[1].Length <= 0) {
                throw new Lva(LBL.gV(this),
                    "You passed incorrect arguments to " + LBL.gV(this));
            }

            string str = "";

            // Only the first character of each argument is used. Longer arguments are cut down
            // silently.
            char escapeChar = args[0][0];
            char substChar = args[1][0];

            for (int i = 0; i < value.Length; ++i) {
                if (value[i] == escapeChar) {
                    // Escape character can be escaped by a duplicate escape
                    if (i + 1 < value.Length) {
                        // A lone escape character gets the substitute placed in front of it.
                        if (value[i + 1] != escapeChar) {
                            str += substChar;
                            str += value[i];
                        } else {
                            // A doubled escape character collapses to one and is not prefixed,
                            // unless it is its own substitute: with '"' and '\', "a""b" becomes
                            // a"b, while with '"' and '"' it stays a""b.
                            str += value[i];
                            if (substChar == escapeChar) {
                                str += value[i + 1];
                            }
                            i++;
                        }
                    } else {
                        // A trailing escape character at the end of the string is still prefixed.
                        str += substChar;
                        str += value[i];
                    }
                } else {
                    str += value[i];
                }
            }
            return str;
        }

        /// <summary>
        /// Returns documentation about the formatter.
        /// </summary>
        /// <returns>String containing documentation for the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' " +
                    "desc='Escapes toescape with escapewith.'>" +
                    "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
                    "<input name='toescape'" + " desc='The character to escape.' required='true' />" +
                    "<input name='escapewith'" + " desc='The character to escape the character.' required='true' />" +
                    "<output desc='The escaped string.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
