/*
 * Stores a resource's relative path, base path, alias and display name, joins base and relative
 * path into a full path, and reports whether a given name equals the alias, the relative path or
 * that full path.
 */
using System;

namespace App.Records
{
    internal sealed class ResourceLocation
    {
        public string RelativePath;
        public string DisplayName;
        public string BasePath;
        public string Alias;
        public ResourceLocation()
        {
            this.RelativePath = "";
            this.DisplayName = "";
            this.BasePath = "";
            this.Alias = "";
        }

        public ResourceLocation(string table)
        {
            this.RelativePath = table;
            this.DisplayName = "";
            this.BasePath = "";
            this.Alias = table;
        }

        /// <summary>
        /// Values go into differently named fields: schema becomes RelativePath, catalog
        /// DisplayName, name BasePath, type Alias.
        /// </summary>
        public ResourceLocation(string catalog, string schema, string name, string type)
        {
            this.RelativePath = schema;
            this.DisplayName = catalog;
            this.BasePath = name;
            this.Alias = type;
        }

        public String GetFullPath()
        {
            string table = this.RelativePath;
            string result;
            // A slash is added only when needed. BasePath "a" with RelativePath "b" gives "a/b",
            // "a/" also gives "a/b", and an empty BasePath leaves "b".
            if (this.BasePath.Length > 0 && !this.BasePath.EndsWith("/"))
            {
                table = "/" + table;
            }
            table = this.BasePath + table;
            result = table;
            return result;
        }

        public bool Matches(string name)
        {
            bool result = StringHelper.AreEqual(this.Alias, name) || StringHelper.AreEqual(this.RelativePath, name) || StringHelper.AreEqual(name, this.GetFullPath());
            return result;
        }
    }
}
