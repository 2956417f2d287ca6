namespace bs160q {
    /// <summary>
    /// Replaces all tab characters found in the attribute value with spaces. If the tab size specified
    /// by the parameter is not given, a default tab size of 8 characters is used.
    /// </summary>
    internal class LUH : LBc, Ze {
        /// <summary>
        /// Replaces all tab characters with spaces.
        /// </summary>
        /// <param name="str">The string to check.</param>
        /// <param name="args">The number of spaces to replace a tab with.</param>
        /// <returns>The original string value with tabs replaced by space characters.</returns>
        public override string sQ(string str, string[] args) {
            // Each tab becomes a fixed run of spaces, and columns are not aligned. The default
            // width is 8.
            int width = 8;
            if (args != null && args.Length > 0) {
                width = LBL.w(args[0], 8);
            }

            string spaces = "";
            // A width of 0 or less produces an empty run, which removes the tabs.
            for (int i = 0; i < width; ++i) {
                spaces += " ";
            }

            // Only the tab character is replaced. Other whitespace stays as it is.
            string result = str.Replace("\t", spaces);
            return result;
        }

        /// <summary>
        /// Returns documentation for the formatter.
        /// </summary>
        /// <returns>Returns documentation for the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | extendtabs([integer_width])]' " +
                    "desc='Replaces all tab characters" +
                    " found in the attribute value with spaces. If the tab size specified by the parameter is not given, " + "a default tab size of 8 characters is used.'>" +
                    "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                    "<input name='width'" + " desc='The optional tab width, defaults to 8 if not specified.'" + " default='8' />" +
                    "<output desc='The original string value with tabs replaced by space characters.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
