using System.IO;
namespace bs160q {
#if !netstandard
using System.Web;
#endif
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the file name from the path represented by the attribute value - the same as rss:attr | filename().
    /// </summary>
    internal class LFe : LBc, Ze {
        /// <summary>
        /// Returns the filename from a path.
        /// </summary>
        /// <param name="str">The value of the attribute.</param>
        /// <param name="args">No parameters.</param>
        /// <returns>The name of the file, including the file extension.</returns>
        public override string sQ(string str, string[] args) {
            string result;
            if (LBL.BH(str) || LBL.A(str)) {
                result = "";
            } else {
                result = System.IO.Path.GetFileName(str);
            }
            return result;
        }

        /// <summary>
        /// Returns documentation on the formatter.
        /// </summary>
        /// <returns>String containing documentation for the method.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' " +
                    "desc='Returns the file name from the path represented by the attribute value.'>" +
                    "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
                    "<output desc='The name of the file including the file extension.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
    /// <summary>
    /// Alias for the attr|filename
    /// </summary>
    internal class LFL : LFe {
    }
}
