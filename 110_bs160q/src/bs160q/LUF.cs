namespace bs160q {
    /// <summary>
    /// Compares the attribute value with the first parameter value and returns true (or ifequals) if they are
    /// equal and false (or ifnotequals) if they are not.
    /// </summary>
    internal class LUF : LBc, Ze {
        /// <summary>
        /// Compares two strings.
        /// </summary>
        /// <param name="str">The attribute value.</param>
        /// <param name="args">The string to compare with the attribute value, and the values to return.</param>
        /// <returns>true (or ifequals) if they are equal and false (or ifnotequals) if they are not.</returns>
        /// <exception cref="Lva"> If you pass incorrect arguments. </exception>
        public override string sQ(string str, string[] args) {
            string ifEquals = "true";
            string notequals = "false";
            // The comparison value is required. The result strings are optional.
            if (args.Length < 1) {
                throw new Lva
                    (LBL.gV(this),
                     "You must set at least one parameter.");
            }
            if (args.Length > 1) {
                ifEquals = args[1];
            }
            if (args.Length > 2) {
                notequals = args[2];
            }

            // This is an exact ordinal match, and case matters.
            string result = (str.Equals(args[0])) ? ifEquals : notequals;
            return result;
        }

        /// <summary>
        /// Returns documentation on the formatter.
        /// </summary>
        /// <returns>Documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(value[, ifequals][, ifnotequals])]' " +
                    "desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='value'" + " desc='The string to compare with the attribute value.' required='true' />" +
                    "<input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.'" +
                    " default= 'true' />" +
                    "<input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.'" +
                    " default= 'false' />" +
                    "<output desc='The string true/false or equals/notequals as described.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
