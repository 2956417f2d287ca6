namespace bs160q {
    /// <summary>
    /// Returns the specified value if the attribute value is empty, otherwise the original attribute value.
    /// </summary>
    internal class LUB : LBc, Ze {
        /// <summary>
        /// Checks if the attribute value is empty.  If it is, the value specified in the first parameter is returned,
        /// otherwise, the original attribute value is returned.
        /// </summary>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="args">Contains the default value to return if the attribute is empty.</param>
        /// <returns>The value specified by the first parameter if the attribute value's length is zero, the
        /// original attribute value otherwise.</returns>
        public override string sQ(string value, string[] args) {
            // The replacement value is required.
            if (args.Length < 1) {
                throw new Lva(LBL.gV(this),
                    "You must set one parameter.");
            }
            string result;
            // Only a zero-length value counts as empty. Whitespace is kept as is.
            if (value.Length <= 0) {
                result = args[0];
            } else {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Returns documentation of formatter. 
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | empty(value)]' " +
                    "desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='value'" + "      desc='The value that will be used if the attribute is empty.' required='true' />" +
                    "<output desc='The result of the empty comparison.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
