/*
 * Holds one URL rule made of a title, a relative path, a base path and an alias. A joined path and
 * a name match are built from these fields.
 */
using System;
namespace CodeMessages
{
    internal sealed class UrlRule
    {
        public string RelativePath;
        public string Title;
        public string BasePath;
        public string Alias;

        public UrlRule()
        {
            this.RelativePath = "";
            this.Title = "";
            this.BasePath = "";
            Alias = "";
        }
        /// <summary>
        /// The single path serves as both the relative path and the alias; title and base path are
        /// empty.
        /// </summary>
        public UrlRule(string path)
        {
            this.RelativePath = path;
            this.Title = "";
            this.BasePath = "";
            Alias = path;
        }
        public UrlRule(string title, string relativePath, string basePath, string alias)
        {
            this.RelativePath = relativePath;
            this.Title = title;
            this.BasePath = basePath;
            Alias = alias;
        }
        /// <summary>
        /// A slash is added only when the base path is non-empty and does not already end with one.
        /// Base "api" with "x" gives "api/x", base "api/" also gives "api/x", and an empty base
        /// gives "x". BasePath must be non-null.
        /// </summary>
        public string CombinedPath()
        {
            string path = this.RelativePath;
            if (this.BasePath.Length > 0 && !this.BasePath.EndsWith("/"))
            {
                path = "/" + path;
            }
            return this.BasePath + path;
        }
        /// <summary>
        /// Compares a name to this rule. The alias, the relative path and the combined path are checked.
        /// </summary>
        /// <param name="name">name to be checked</param>
        /// <returns>true if the names are equal</returns>
        public bool Matches(string name)
        {
            // A name matches if JsonUtil.AreEqual reports it equal to the alias, the relative path
            // or the joined path, checked in that order.
            return JsonUtil.AreEqual(Alias, name) || JsonUtil.AreEqual(this.RelativePath, name) || JsonUtil.AreEqual(name, CombinedPath());
        }
    }
}
