using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Handle responses that only return JSON result rows.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WTF : XU
    {
        /* @category Member declarations */
        private readonly ked<WPB> f_rows = new ked<WPB>();
        /// <summary>
        /// The parent path with a trailing slash, used as the prefix for each row.
        /// </summary>
        private string f_path;

        /* @category Api methods */
        /* @method execute */
        /// <summary>
        /// Query logic custom processor.
        /// </summary>
        /// <param name="conn">Connection object.</param>
        /// <param name="properties">Query properties.</param>
        /// <param name="parentPath">Source path.</param>
        /// <returns>result ked.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public ked<WPB> F(iVj conn, iBq properties, string parentPath)
        {
            this.f_path = parentPath;
            // The account property names the WebHDFS host.
            properties.PN("baseurl", LF.Dj("https://{0}.azuredatalakestore.net/webhdfs/v1", properties.bP("account")));
            // An empty path lists the root "/".
            properties.PN("Path", this.f_path.Length == 0 ? "/" : this.f_path);

            // Each FileStatus element of the JSON reply becomes one record passed to Rf.
            properties.PN("repeatelementxpath", "/json/FileStatuses/FileStatus");
            // The slash is added after "Path" is set, so the request uses the path as given and
            // only row paths get the separator. Example: "a/b" gives rows "a/b/name".
            if (!LF.Sk(this.f_path) && !this.f_path.EndsWith("/"))
                this.f_path = this.f_path + "/";
            // This object handles the response, so rows are collected in Rf during the call.
            conn.yM(new WMj(WMW.dh.ListStatus), properties, this);
            return f_rows;
        }

        /// <summary>
        /// Parse a file status, normally you will not need to override this method.
        /// </summary>
        /// <param name="record">File status element.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void Rf(iBq record)
        {
            // A file listed by its own path comes back with an empty pathSuffix.
            string name = record.bP("pathSuffix");
            // The result is true exactly when type compares with "FILE" according to LF.CY, and it
            // is stored as isDirectory.
            bool isDirectory = LF.CY(record.bP("type"), "FILE");
            // An entry counts as the root only when that flag is set and the name is empty; such
            // entries are skipped.
            bool isRoot = isDirectory && LF.Sk(name);
            if (!isRoot)
                this.f_rows.Add(new WPB(16, f_path + name, name, isDirectory, LF.Cm(record.bP("modificationtime"), -1L)));
        }
    }
}
