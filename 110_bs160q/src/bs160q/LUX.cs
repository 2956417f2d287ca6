namespace bs160q {
#if !netstandard
using System.Web;
#endif
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the last modification time of the file represented by the attribute value.
    /// </summary>
    internal class LUX : LBc, Ze {
        /// <summary>
        /// Returns the last modification time of a file.
        /// </summary>
        /// <param name="str">The path to a file.</param>
        /// <param name="args">No parameters needed.</param>
        /// <returns>The last modification time of a file.</returns>
        public override string sQ(string str, string[] args) {
            string ret;
            if (LBL.BH(str) || !(System.IO.File.Exists(str) || System.IO.Directory.Exists(str))) {
                ret = "";
            } else {
                System.IO.FileInfo fi = new System.IO.FileInfo(str);
                Lpt dt = new Lpt(fi.LastWriteTime);
                ret = dt.z("s");
            }
            return ret;
        }

        /// <summary>
        /// Returns documentation for the formatter. 
        /// </summary>
        /// <returns>String containing documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "()]' " +
                    "desc='Returns the last modification time of the file represented by the attribute value.'>" +
                    "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
                    "<output desc='The last modification time of a file.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
    /// <summary>
    /// Just an alias to the attr|lastmodtime formatter.
    /// </summary>
    internal class LUZ : LUX {
    }
}
