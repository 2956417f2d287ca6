using djo220Y;
using System;
namespace djo220Y
{
    /// <summary>
    /// Table mapping for table name case sensitivity
    /// </summary>
    internal sealed class AsyncCase
    {
        public string TableName;
        public string SchemaName;
        public string CatalogName;
        public string Line;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCase"/> class.
        /// </summary>
        public AsyncCase()
        {
            // Fields start empty rather than null, so GetFullPath can concatenate without null
            // checks.
            this.TableName = "";
            this.SchemaName = "";
            this.CatalogName = "";
            this.Line = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCase"/> class.
        /// </summary>
        /// <param name="line">The line.</param>
        public AsyncCase(string line)
        {
            // The whole line stands in as the table name, with no schema or catalog parts split
            // out of it.
            this.TableName = line;
            this.SchemaName = "";
            this.CatalogName = "";
            this.Line = line;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCase"/> class.
        /// </summary>
        /// <param name="schemaname">The schemaname.</param>
        /// <param name="tablename">The tablename.</param>
        /// <param name="catalogname">The catalogname.</param>
        /// <param name="line">The line.</param>
        public AsyncCase(String schemaname, String tablename, String catalogname, String line)
        {
            this.TableName = tablename;
            this.SchemaName = schemaname;
            this.CatalogName = catalogname;
            this.Line = line;
        }

        /// <summary>
        /// Gets the full path.
        /// </summary>
        /// <returns>Full Path to Object</returns>
        public String GetFullPath()
        {
            string path = this.TableName;
            // No separator is added when the catalog is null or empty, or already ends with "/".
            // For example, catalog "db" and table "t" give "db/t", catalog "db/" gives "db/t", and
            // an empty catalog gives just "t".
            bool hasSeparator = string.IsNullOrEmpty(this.CatalogName) || this.CatalogName.EndsWith("/");
            if (!hasSeparator)
            {
                path = "/" + path;
            }

            path = this.CatalogName + path;
            return path;
        }

        /// <summary>
        /// Returns a value indicating if the Target is a match for this case sensitive mapping
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns><c>true</c> if [is match] [the specified target]; otherwise, <c>false</c>.</returns>
        public bool IsMatch(String target)
        {
            // A match is tried against the original line, then the bare table name, then the full
            // path. Note that the argument order is reversed for the full path check, so any
            // asymmetry in LOn.n matters there.
            bool isMatch = LOn.n(this.Line, target)
                || LOn.n(this.TableName, target)
                || LOn.n(target, this.GetFullPath());
            return isMatch;
        }
    }
}
