/*
 * Stores a path with its value, base URL and name, joins the base URL and path into a full path,
 * and compares a given string against the name, path or full path.
 */
using System;
namespace rfo200D
{
    internal sealed class PathEntry
    {
        public string Path;
        public string Value;
        public string BaseUrl;
        public string Name;
        public PathEntry ()
        {
            this.Path = "";
            this.Value = "";
            this.BaseUrl = "";
            this.Name = "";
        }
        /// <summary>
        /// Name starts out equal to the path, so Matches can succeed on either.
        /// </summary>
        public PathEntry (string path)
        {
            this.Path = path;
            this.Value = "";
            this.BaseUrl = "";
            this.Name = path;
        }
        public PathEntry (string value, string path, string baseUrl, string name)
        {
            this.Path = path;
            this.Value = value;
            this.BaseUrl = baseUrl;
            this.Name = name;
        }
        public string GetFullPath ()
        {
            string text = this.Path;
            // A slash is added only when BaseUrl is non-empty and lacks a trailing one, for
            // example "api" and "v1" give "api/v1". An empty BaseUrl returns Path unchanged.
            bool flag = this.BaseUrl.Length > 0 && !this.BaseUrl.EndsWith("/");
            if (flag)
            {
                text = "/" + text;
            }
            text = this.BaseUrl + text;
            string result = text;
            return result;
        }
        public bool Matches (string text)
        {
            // In the third check the argument order is reversed, with text first and the full path
            // second.
            bool result = fjR.K(this.Name, text) || fjR.K(this.Path, text) || fjR.K(text, this.GetFullPath());
            return result;
        }
    }
}
