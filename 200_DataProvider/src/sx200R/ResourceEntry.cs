/*
 * Holds a resource's name, full name, folder and URI, builds a path from folder and name, and
 * checks a value against the URI, the name and that path.
 */
using System;

namespace sx200R {
    internal sealed class ResourceEntry {
        public string Name;
        public string FullName;
        public string Folder;
        public string Uri;
        
        public ResourceEntry() {
            Name = "";
            FullName = "";
            Folder = "";
            Uri = "";
        }

        /// <summary>
        /// The URI also becomes the name, so Matches checks the value against it through both the
        /// URI and the name checks.
        /// </summary>
        public ResourceEntry(string uri) {
            Name = uri;
            FullName = "";
            Folder = "";
            Uri = uri;
        }

        public ResourceEntry(string fullName, string name, string folder, string uri) {
            Name = name;
            FullName = fullName;
            Folder = folder;
            Uri = uri;
        }

        public string GetPath() {
            string path = Name;
            string result;
            // A slash is added only when the folder is non-empty and lacks one: folder "res" and
            // name "a.png" give "res/a.png", "res/" gives the same, and an empty folder gives
            // "a.png".
            bool hasSeparator = Folder.Length <= 0 || Folder.EndsWith("/");
            if (!hasSeparator) {
                path = "/" + path;
            }
            path = Folder + path;
            result = path;

            return result;
        }

        public bool Matches(string value) {
            // Stops at the first check that succeeds; in the path check the value is passed first,
            // the reverse of the other two.
            bool result = Fvh.a(Uri, value) || Fvh.a(Name, value) || Fvh.a(value, GetPath());

            return result;
        }
    }
}
