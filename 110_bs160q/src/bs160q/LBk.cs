namespace bs160q {
    /// <summary>
    /// Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar
    /// specified by the second parameter.
    /// </summary>
    internal class LBk : LBc, Ze {
        /// <summary>
        /// Centers the attribute value in a specified length string.
        /// </summary>
        /// <param name="str">The string to center.</param>
        /// <param name="args">The arguments to center with.</param>
        /// <returns>The centered string value.</returns>
        /// <exception cref="Lva"> If you pass no parameters. </exception>
        public override string sQ(string str, string[] args) {
            // A missing width is rejected here, so every later step can read args[0] without a
            // length check.
            if (args.Length < 1) {
                throw new Lva(LBL.gV(this),
                    "You must set one parameter.");
            }
            // Space is the fill unless a second argument is given. Only its first character is
            // used, so "xy" pads with 'x'.
            char fill = ' ';
            if (args.Length > 1) {
                fill = args[1][0];
            }
            // Get the total width of the output string.
            long width = LBL.w(args[0], 0);
            // A value already at or over the width comes back unchanged and is never cut down.
            if (str.Length < width) {
                string padding = "";
                // Worked example: width 7 and "abc" give total 4, so two fills go on each side.
                long total = width - str.Length;
                // Pad the front and rear of the string with the number of fillchars calculated.
                for (int i = 0; i < total / 2; i++) {
                    padding += fill;
                }
                // When total is odd, the one extra fill goes on the left. Width 6 and "abc" give
                // total 3, producing one fill on the right and two on the left.
                str = padding + ((total - (total / 2) == (total / 2)) ? "" : fill + "") + str + padding;
            }
            return str;
        }

        /// <summary>
        /// Outputs documentation for the formatter.
        /// </summary>
        /// <returns>String containing documentation for the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | center(integer_width[, character])]' " +
                    "desc='Returns the attribute value centered in a string of width specified by the first parameter. " +
                    "Padding is done using the fillchar specified by the second parameter.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='width'     desc='The total width of the output string.' required='true'/>" +
                    "<input name='character' desc='The optional character used for padding. If not specified this defaults to a space.'" + " default=' ' />" +
                    "<output desc='The centered string.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
