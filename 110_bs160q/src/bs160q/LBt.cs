namespace bs160q {
    /// <summary>
    /// Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.
    /// </summary>
    internal class LBt : LBc, Ze {
        /// <summary>
        /// If the attribute value contains the parameter value, this method returns true or ifcontains,
        /// else it returns false or ifnotcontains.
        /// </summary>
        /// <param name="str">The string to check.</param>
        /// <param name="args">The string to look for.</param>
        /// <returns>
        /// Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.
        /// </returns>
        public override string sQ(string str, string[] args) {
            string ifContains = "true";
            string ifNotContains = "false";
            // The search text is required. The result values for found and not found are optional.
            if (args.Length < 1) {
                throw new Lva(LBL.gV(this), "You must set at least one parameter.");
            }
            if (args.Length > 1) {
                ifContains = args[1];
            }
            if (args.Length > 2) {
                ifNotContains = args[2];
            }
            // The match is an ordinal, case-sensitive search. An empty args[0] always matches,
            // because IndexOf returns 0 for it.
            string result = (str.IndexOf(args[0]) >= 0) ? ifContains : ifNotContains;
            return result;
        }

        /// <summary>
        /// Returns documentation of formatter. 
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(value[, ifcontains][, ifnotcontains])]' " +
                    "desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='value' desc='The string to find from the attribute value.' required='true' />" +
                    "<input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  />" +
                    "<input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' />" +
                    "<output desc='The string true/false or ifcontains/ifnotcontains as described.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
