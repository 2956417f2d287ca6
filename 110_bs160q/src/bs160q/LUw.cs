namespace bs160q {
#if !netstandard
using System.Web;
#endif
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the file extension from the path represented by the attribute value.
    /// </summary>
    internal class LUw : LBc, Ze {
        /// <summary>
        /// Returns the file extension from a path.
        /// </summary>
        /// <param name="str">Path to a file.</param>
        /// <param name="args">No parameters.</param>
        /// <returns>The file extension of the file.</returns>
        public override string sQ(string str, string[] args) {
            string ret;
            if (LBL.BH(str)) {
                ret = "";
            } else {
                ret = System.IO.Path.GetExtension(str);
            }
            return ret;
        }

        /// <summary>
        /// Returns documentation on the formatter.
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' " +
                    "desc='Returns the file extension from the path represented by the attribute value.'>" +
                    "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
                    "<output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/>" +
                    "</rsb:info>";
            return str;
        }
    }
    /// <summary>
    /// Alias for the attr|extension formatter.
    /// </summary>
    internal class LUa : LUw {
    }
}
