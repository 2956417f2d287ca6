namespace bs160q {
    /// <summary>
    /// Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value
    /// and false (or iffalse) if not.
    /// </summary>
    internal class LUU : LBc, Ze {
        /// <summary>
        /// Sees if the attribute value ends with a string.
        /// </summary>
        /// <param name="value">The string to examine.</param>
        /// <param name="args">The ending string to check for, and the values to return.</param>
        /// <returns>Returns true (or iftrue) if the attribute ends in the sepcified string,
        /// false (or iffalse) if not.</returns>
        public override string sQ(string value, string[] args) {
            // The suffix is required. args is dereferenced here, so the null checks below never
            // change the outcome.
            if (args.Length < 1) {
                throw new Lva(LBL.gV(this), "You must set at least one parameter.");
            }
            string ifTrue = (args != null && args.Length > 1) ? args[1] : "true";
            string ifFalse = (args != null && args.Length > 2) ? args[2] : "false";

            // The comparison is culture-sensitive and case-sensitive. An empty suffix always gives
            // ifTrue.
            string result = (value.EndsWith(args[0])) ? ifTrue : ifFalse;
            return result;
        }

        /// <summary>
        /// Returns documentation on the formatter.
        /// </summary>
        /// <returns>Returns documentation for the method.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' " +
                    "desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='substring'" + " desc='The string expected at the end.' required='true' />" +
                    "<input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.'" +
                    " default= 'true' />" +
                    "<input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.'" +
                    " default= 'false' />" +
                    "<output desc='The string true/false or iftrue/iffalse as described.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
