namespace bs160q {
#if !netstandard
using System.Web;
#endif
#region Using Directives
using System;
#endregion

    /// <summary>
    /// Returns the directory name from the path represented by the attribute value.
    /// </summary>
    internal class LUS : LBc, Ze {
        /// <summary>
        /// Returns the directory name of a file.
        /// </summary>
        /// <param name="str">The attribute value.</param>
        /// <param name="args">No parameters.</param>
        /// <returns>The directory name.</returns>
        public override string sQ(string str, string[] args) {
            string ret;
            if (LBL.BH(str)) {
                ret = "";
            } else {
                try {
                    ret = LBL.V(str);
                } catch (Exception) {
                    // Try parsing without an entire path
                    int lindex = Math.Max(str.LastIndexOf("\\"), str.LastIndexOf("/"));
                    string filename = str;
                    if (lindex >= 0) {
                        filename = Lja.O(str, 0, lindex);
                    }
                    if (filename.Equals("..") || filename.Equals(".")) {
                        ret = "";
                    } else {
                        ret = filename;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns documentation on this formatter.
        /// </summary>
        /// <returns>String containing documentation for this method.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' " +
                    "desc='Returns the directory name from the path represented by the attribute value.'>" +
                    "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
                    "<output desc='The directory name.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
