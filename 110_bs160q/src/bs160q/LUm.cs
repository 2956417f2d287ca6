namespace bs160q {
#if !netstandard
using System.Web;
#endif
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.
    /// </summary>
    internal class LUm : LBc, Ze {
        /// <summary>
        /// If the directory specified by the attribute exists, the first parameter is returned or true,
        /// else returns the second parameter or false.
        /// </summary>
        /// <param name="str">Path of the directory to check.</param>
        /// <param name="args">Values to return if it exists and doesn't.</param>
        /// <returns>true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.</returns>
        public override string sQ(string str, string[] args) {
            string existsResult = (args != null && args.Length > 0) ? args[0] : "true";
            string notexistsResult = (args != null && args.Length > 1) ? args[1] : "false";

            string result;
            if (!LBL.BH(str) && LBL.A(str) && LBL.F(str)) {
                result = existsResult;
            } else {
                result = notexistsResult;
            }

            return result;
        }

        /// <summary>
        /// Returns documentation for the formatter. 
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' " +
                    "desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'>" +
                    "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
                    "<input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' />" + "<input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' />" +
                    "<output desc='The string true/false or ifexist/ifnotexist as described.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
