using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// HDFS parameter collections.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMO
    {
        /// <summary>
        /// The operation whose name becomes the "op" parameter in I().
        /// </summary>
        internal WMW.dh g_op;
        private string g_baseUrl;
        private string g_path;
        private string g_user;
        private string g_content;
        private string g_sources;
        private string g_filePath;
        private string g_overWrite;
        /// <summary>
        /// All values are kept as the strings read from the connection; empty ones are left out of
        /// the URL by h().
        /// </summary>
        private string g_blockSize;
        private string g_permission;
        private string g_snapshotName;
        private string g_destination;
        private string g_createParent;
        private string g_recursive;
        private string g_writeToFile;
        private string g_oldSnapshotName;
        private string g_owner;
        private string g_groups;
        private string g_newLength;

        /// <summary>
        /// Parameter collections.
        /// </summary>
        internal ked<ON> P = new ked<ON>();

        /// <summary>
        /// Required parameters for a webhdfs path.
        /// </summary>
        /// <param name="basePath">Path provided .</param>
        /// <param name="parentPath">Path where query starts.</param>
        /// <param name="parameters">Key value pairs for URL.</param>
        /// <returns>Returns merged url string.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public static string k(string basePath, string parentPath, ked<ON> parameters)
        {
            // Builds base URL + path + query string; the path always gets leading and trailing
            // slashes.
            string url = basePath;
            if (!LF.Sk(parentPath))
            {
                // The path is encoded, then encoded slashes are put back so separators stay
                // readable. Example: "a b/c" keeps "/" while the space is encoded.
                parentPath = LF.Se(parentPath).Replace(LF.Se("/"), "/");
                url = url + (parentPath.StartsWith("/") ? "" : "/") + parentPath + (parentPath.EndsWith("/") ? "" : "/");
            }
            // With no parameters the URL has no query string.
            if (parameters != null && parameters.EL() != 0)
            {
                // The flag true passed to Mc.hf here decides how the query string begins.
                url = url + Mc.hf(parameters, true);
            }
            return url;
        }

        /// <summary>
        /// Required parameters for a webhdfs path.
        /// </summary>
        /// <param name="parameters">Key value pairs for URL.</param>
        /// <param name="name">Key name for the url parameter.</param>
        /// <param name="value">Key value.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public static void h(ked<ON> parameters, string name, string value)
        {
            // Empty or null values are skipped, so an unset property never appears as an empty
            // parameter.
            if (!LF.Sk(value))
                parameters.Add(new ON(name, value));
        }

        /// <summary>
        /// Sets up HDFS URL parameters.
        /// </summary>
        /// <param name="properties">Query properties.</param>
        /// <param name="operation">Function name.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void g(iVj properties, WMW.dh operation)
        {
            // All properties are re-read on each call, so this object can be reused for another
            // operation.
            this.g_op = operation;
            this.P = new ked<ON>();
            this.g_path = properties.Lu("Path");
            this.g_groups = properties.Lu("Group");
            this.g_owner = properties.Lu("Owner");
            this.g_user = properties.Lu("User");
            this.g_content = properties.Lu("Content");
            this.g_sources = properties.Lu("Sources");
            // The base URL comes from "baseurl"; Y() can override it afterwards.
            this.g_baseUrl = properties.Lu("baseurl");
            this.g_filePath = properties.Lu("FilePath");
            this.g_recursive = properties.Lu("Recursive");
            this.g_overWrite = properties.Lu("Overwrite");
            this.g_newLength = properties.Lu("NewLength");
            this.g_blockSize = properties.Lu("BlockSize");
            this.g_permission = properties.Lu("Permission");
            this.g_destination = properties.Lu("Destination");
            this.g_writeToFile = properties.Lu("WriteToFile");
            this.g_createParent = properties.Lu("CreateParent");
            this.g_snapshotName = properties.Lu("SnapshotName");
            // Values missing from the connection are left as returned by Lu.
            this.g_oldSnapshotName = properties.Lu("OldSnapshotName");
        }

        /// <summary>
        /// Getter for User.
        /// </summary>
        /// <returns>Returns the user.</returns>
        public string n()
        {
            string result = g_user;
            return result;
        }

        /// <summary>
        /// Set parameters.
        /// </summary>
        /// <param name="targetProps">Service-Target properties.</param>
        /// <param name="userProps">User properties.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void I(string[] targetProps, string[] userProps)
        {
            // "op" is always added first.
            h(P, "op", WMW.s(this.g_op));
            // The two arrays are paired by index; userProps must be at least as long as
            // targetProps.
            for (int i = 0; i < targetProps.Length; ++i)
                h(P, targetProps[i], userProps[i]);
        }

        /// <summary>
        /// Generate a webhdfs path.
        /// </summary>
        /// <returns>Returns webhdfs path.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string J()
        {
            // Uses the current base URL, path and parameters; call g() and I() first.
            string url = k(this.g_baseUrl, g_path, P);
            return url;
        }

        /// <summary>
        /// Gets the property write to file.
        /// </summary>
        /// <returns>Returns the property WriteToFile.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string I()
        {
            string result = g_writeToFile;
            return result;
        }

        /// <summary>
        /// Setter for Path.
        /// </summary>
        /// <param name="path">Set the path.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void Q(string path)
        {
            // Null leaves the path out of the URL.
            g_path = path;
        }

        /// <summary>
        /// Getter for sources.
        /// </summary>
        /// <returns>Returns the sources.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string t()
        {
            string result = g_sources;
            return result;
        }

        /// <summary>
        /// Get overwrite.
        /// </summary>
        /// <returns>Gets the overwrite.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string m()
        {
            string result = g_overWrite;
            return result;
        }

        /// <summary>
        /// Getter for permission.
        /// </summary>
        /// <returns>Returns the permissions.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string e()
        {
            string result = g_permission;
            return result;
        }

        /// <summary>
        /// Getter for snapshot name.
        /// </summary>
        /// <returns>Returns snapshot name.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string r()
        {
            string result = g_snapshotName;
            return result;
        }

        /// <summary>
        /// Getter for owner.
        /// </summary>
        /// <returns>Returns owner.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string A()
        {
            string result = g_owner;
            return result;
        }

        /// <summary>
        /// sets base url.
        /// </summary>
        /// <param name="url">Base url.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void Y(string url)
        {
            g_baseUrl = url;
        }

        /// <summary>
        /// Gets the file content.
        /// </summary>
        /// <returns>Returns the file content.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string W()
        {
            string result = g_content;
            return result;
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <returns>Returns the file path.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string o()
        {
            string result = g_filePath;
            return result;
        }

        /// <summary>
        /// Gets block size.
        /// </summary>
        /// <returns>Returns the block size.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string d()
        {
            string result = g_blockSize;
            return result;
        }

        /// <summary>
        /// Gets recursive.
        /// </summary>
        /// <returns>Returns the recursive.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string h()
        {
            string result = g_recursive;
            return result;
        }

        /// <summary>
        /// Getter for Group.
        /// </summary>
        /// <returns>Returns the Group.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string V()
        {
            string result = g_groups;
            return result;
        }

        /// <summary>
        /// Getter for Destination Path property.
        /// </summary>
        /// <returns>Returns the Destination Path property.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string bn()
        {
            string result = g_destination;
            return result;
        }

        /// <summary>
        /// Getter for Create Parent property.
        /// </summary>
        /// <returns>Returns the Create Parent property.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string bJ()
        {
            string result = g_createParent;
            return result;
        }

        /// <summary>
        /// Getter for Old Snapshot Name property.
        /// </summary>
        /// <returns>Returns the Old Snapshot Name property.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string bI()
        {
            string result = g_oldSnapshotName;
            return result;
        }

        /// <summary>
        /// Getter for NewLength property.
        /// </summary>
        /// <returns>Returns the new length of the file property.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string bt()
        {
            string result = g_newLength;
            return result;
        }
    }
}
