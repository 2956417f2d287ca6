/*
 * Holds a resource's name, owner, prefix and alias, builds a full path by joining prefix and name,
 * and tests a string against that identity.
 */
namespace App.Connector.Metadata {
    
    internal sealed class ResourceLocator {
        
        public string Name;
        
        public string Owner;
        
        public string Prefix;
        
        public string Alias;
        
        public ResourceLocator() {
            this.Name = "";
            this.Owner = "";
            this.Prefix = "";
            this.Alias = "";
        }

        public ResourceLocator(string name) {
            this.Name = name;
            this.Owner = "";
            this.Prefix = "";
            // The alias defaults to the name, so an unaliased locator is matched through its name
            // twice.
            this.Alias = name;
        }
        
        public ResourceLocator(string owner, string name, string prefix, string alias) {
            this.Name = name;
            this.Owner = owner;
            this.Prefix = prefix;
            this.Alias = alias;
        }
        
        public string GetFullPath() {
            string path = this.Name;
            // True only for a non-empty prefix without a trailing slash: prefix "api", name
            // "users" gives "api/users"; "api/" or an empty prefix adds no slash.
            bool b = -1 < this.Prefix.Length - 1 && !this.Prefix.EndsWith("/");
            if (b) {
                path = "/" + path;
            }
            path = this.Prefix + path;
            string result = path;
            return result;
        }
        
        public bool Matches(string value) {
            // The three checks short-circuit in order; the full-path check passes its arguments in
            // reverse order.
            bool b = UrlHelper.L(this.Alias, value) || UrlHelper.L(this.Name, value) || UrlHelper.L(value, this.GetFullPath());
            return b;
        }
    }
}
