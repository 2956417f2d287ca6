namespace bs160q {
    /// <summary>
    /// Checks for the existence of an attribute and returns the specified parameter value if it does not.
    /// </summary>
    internal class LUn : LBr, Ze {
        /// <summary>
        /// Does a null check.  If the attribute is null (does not exist) the first parameter is returned.
        /// Returns the second parameter if the attribute exists.
        /// </summary>
        /// <param name="value">The string value of the attribute if one exists.</param>
        /// <param name="args">Two strings that contain the parameters to the formatter.</param>
        /// <returns>Returns the first parameter if the attribute does not exist, the second
        /// parameter if it does.</returns>
        public override string sQ(string value, string[] args) {
            // If value is null it has not been initialized. 
            string existsResult = (args.Length < 2) ? value : args[1];

            // Empty and null are different here. Only null counts as missing, so an empty string
            // takes the exists branch.
            string result;
            if (value == null) {
                // With no arguments, a missing attribute becomes an empty string rather than null.
                result = (args.Length < 1) ? "" : args[0];
            } else {
                // With fewer than two arguments, an existing value is returned unchanged.
                result = existsResult;
            }
            return result;
        }

        /// <summary>
        /// Returns documentation of formatter. 
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                "<rsb:info title='[rss:attr | def([notexists][, exists])]' " +
                "desc='Checks for the existence of an attribute and returns the specified parameter value if it" +
                " does not.'>" +
                "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                "<input name='notexists'    desc='The optional value to return if the attribute value does not exist.'" +
                " default=''/>" +
                "<input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/>" +
                "<output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/>" +
                "</rsb:info>";
            return str;
        }
    }
}
