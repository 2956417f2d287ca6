namespace ProviderMetadata {
    
    /// <summary>
    /// Describes a resource by its name, group, base path and lookup key.
    /// </summary>
    internal sealed class ResourcePath {
        public string Name;
        public string Group;
        public string BasePath;
        public string Key;

        public ResourcePath() {
            Name = "";
            Group = "";
            BasePath = "";
            this.Key = "";
        }

        /// <summary>
        /// The key defaults to the name, so a resource built this way matches on either.
        /// </summary>
        public ResourcePath(string name) {
            Name = name;
            Group = "";
            BasePath = "";
            this.Key = name;
        }

        public ResourcePath(string group, string name, string basePath, string key) {
            Name = name;
            Group = group;
            BasePath = basePath;
            this.Key = key;
        }

        /// <summary>
        /// Returns the full path to the resource.
        /// </summary>
        public string BuildFullPath() {
            string path = Name;

            // A slash is inserted only when BasePath is non-empty and lacks a trailing one, so
            // "api" and "users" give "api/users", "api/" gives "api/users", and an empty BasePath
            // gives just "users".
            if(BasePath.Length > 0 && !BasePath.EndsWith("/")) {
                path = "/" + path;
            }
            
            path = BasePath + path;

            return path;
        }

        /// <summary>
        /// Returns whether the resource is identified by the string.
        /// </summary>
        public bool Matches(string value) {
            // The full path is passed as the second argument here, unlike the key and name checks,
            // so any asymmetry in PathUtil.o applies differently to it.
            return PathUtil.o(this.Key, value) || PathUtil.o(Name, value) || PathUtil.o(value, BuildFullPath());
        }
    }
}
