/*
 * Holds a route's path, category, base path and alias, builds the full path by joining base path
 * and path with a slash where needed, and tests a name against alias, path and full path.
 */
namespace QuickBooksAdapter
{
    internal sealed class RouteEntry
    {
        public string Path;

        public string Category;

        public string BasePath;

        public string Alias;

        public RouteEntry()
        {
            Path = "";
            this.Category = "";
            this.BasePath = "";
            Alias = "";
        }

        /// <summary>
        /// The alias starts out equal to the path, with no category or base path.
        /// </summary>
        public RouteEntry(string path)
        {
            Path = path;
            this.Category = "";
            this.BasePath = "";
            Alias = path;
        }

        public RouteEntry(string category, string path, string basePath, string alias)
        {
            Path = path;
            this.Category = category;
            this.BasePath = basePath;
            Alias = alias;
        }

        public string GetFullPath()
        {
            string fullPath = Path;
            string result;
            // A slash is added only when BasePath is non-empty and lacks a trailing one, e.g. base
            // "api" and path "items" give "api/items", base "api/" gives "api/items", and an empty
            // base gives "items".
            bool hasSeparator = this.BasePath.Length <= 0 || this.BasePath.EndsWith("/");
            if (!hasSeparator)
            {
                fullPath = "/" + fullPath;
            }

            fullPath = this.BasePath + fullPath;
            result = fullPath;
            return result;
        }

        public bool Matches(string name)
        {
            // Returns true at the first StringHelper.O check that passes; the full-path check
            // passes name as the first argument, unlike the other two.
            bool matches = StringHelper.O(Alias, name) || StringHelper.O(Path, name) || StringHelper.O(name, GetFullPath());
            return matches;
        }
    }
}
