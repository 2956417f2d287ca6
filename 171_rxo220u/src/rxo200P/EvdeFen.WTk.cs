using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// A handler for responses where data is returned from the API in JSON.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal sealed class WTk : WB
    {
        /* @category Member declarations */
        private readonly ked<WPB> g_rows = new ked<WPB>();
        /// <summary>
        /// Ends with "/" so names can be appended directly.
        /// </summary>
        private string g_path;
        private readonly WMU util;
        private readonly string subscriptionId;
        /// <summary>
        /// Set when a non-directory entry has the same name as the last segment of the listed path.
        /// </summary>
        private bool fail_name;
        /// <summary>
        /// Set when a directory filter is sent; names then come back as full paths and need
        /// trimming.
        /// </summary>
        private bool needsModifyName = false;

        /* @category constructors */
        /// <summary>
        /// Create an instance to intialize vars.
        /// </summary>
        /// <param name="util">HTTP connection utility.</param>
        /// <param name="subscriptionId">Azure account id.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public WTk(WMU util, string subscriptionId)
        {
            this.util = util;
            this.subscriptionId = subscriptionId;
        }

        /* @category repeat handler */
        /// <summary>
        /// Handle one account response.
        /// </summary>
        /// <param name="a_conn">Connection instance.</param>
        /// <param name="properties">Query properties.</param>
        /// <param name="aparentPath">Path where query starts.</param>
        /// <returns>Result from handling of one account.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public ked<WPB> k(iVj a_conn, iBq properties, string aparentPath)
        {
            // Example: "fs/dir" becomes "fs/dir/".
            this.g_path = aparentPath.EndsWith("/") ? aparentPath : aparentPath + "/";
            WTi.ds spec = WTi.ds.r(aparentPath);
            string resourceGroup = LF.Cp(spec.Y, properties.bP("account"));
            string path = WTi.c(this.subscriptionId, resourceGroup);
            // Null on the first request; a non-null token from the reply starts another request.
            string continuationToken = null;
            string url = WTi.e(spec.P, "", false);

            do
            {
                iPF contentHeader = WTi.F();
                // The query is rebuilt every time round so the latest token is sent.
                string urlPath = path + url + this.J(spec.o, continuationToken);
                string jsonResult = this.util.Y(properties, urlPath, resourceGroup, "GET", contentHeader);
                // Cleared before checking, so a reply with no continuation header ends the loop.
                continuationToken = null;
                iPF props = util.F();
                if (props != null && props.ContainsKey("x-ms-continuation"))
                    continuationToken = (string)props.t("x-ms-continuation");
                WN jsonParser = new WN(a_conn);
                jsonParser.e(this);
                // Each path entry calls Hw, so rows build up across every page.
                jsonParser.s(jsonResult, "/json/paths/");
            }
            while (continuationToken != null);
            // When names were trimmed and exactly one row came back that is the listed file itself,
            // an empty list is returned instead of that single row.
            ked<WPB> results = !needsModifyName || g_rows.EL() != 1 || !fail_name ? g_rows : new ked<WPB>();
            return results;

        }

        private string J(string paths, string continuationToken)
        {
            // An empty path leaves out the directory filter, which lists the file system root.
            if (paths.Equals("/")) paths = ""; // remove slash for querying root folder

            ked<ON> parameters = new ked<ON>();
            parameters.Add(new ON("recursive", "false"));
            parameters.Add(new ON("resource", "filesystem"));
            // The timeout is sent as the string "901".
            parameters.Add(new ON("timeout", "901"));

            // Both the first request and continuation requests pass the directory through WTi.l.
            if (!LF.Sk(paths) && !LF.Sk(continuationToken))
            {
                needsModifyName = true;
                parameters.Add(new ON("continuation", continuationToken));
                parameters.Add(new ON("directory", WTi.l(paths)));
            }
            else if (!LF.Sk(paths))
            {
                needsModifyName = true;
                parameters.Add(new ON("directory", WTi.l(paths)));
            }
            else if (!LF.Sk(continuationToken))
            {
                parameters.Add(new ON("continuation", continuationToken));
            }
            // The query is built from the parameters in the order they were added.
            string result = Mc.A(parameters);
            return result;
        }

        /// <summary>
        /// Parse a path entry, normally you will not need to override this method.
        /// </summary>
        /// <param name="conn">Connection holding the path element.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void Hw(iVj conn)
        {
            iBq props = conn.Ka();

            // A missing or unreadable isDirectory counts as a file.
            bool is_dir = LF.Cf(props.bP("isDirectory"), false);
            string fname = props.bP("name");
            // Example: with trimming, "dir/sub/file.txt" becomes "file.txt"; a name with no "/" is
            // kept whole.
            string exportName = needsModifyName ? iPV.V(fname, fname.LastIndexOf('/') + 1) : fname;
            // Detects listing a file's own path, where the service returns that file itself.
            if (this.g_path.EndsWith(fname + "/") && !is_dir)
            {
                fail_name = true;
            }
            string path = g_path + exportName;
            // Directory paths end in "/" so they can be listed again directly.
            if (is_dir)
                path = path + "/";

            // A missing lastmodified gives -1; otherwise the date is parsed by HT.h.
            long mTime = LF.Sk(props.bP("lastmodified")) ? -1 : HT.h(props.bP("lastmodified")).ey();

            // The stored flag is !is_dir, the opposite of what WTF passes for its flag.
            g_rows.Add(new WPB(14, path, exportName, !is_dir, mTime));

        }

    }

}
