/*
 * Holds a route's segment, group, base path and alias, joins base path and segment into a full
 * path, and tests a name against them.
 */
using System;

namespace QueryEngine {
    internal sealed class RouteEntry {
        public string Segment;
        public string Group;
        public string BasePath;
        public string Alias;

        public RouteEntry() {
            Segment = "";
            Group = "";
            BasePath = "";
            Alias = "";
        }

        public RouteEntry(string segment) {
            Segment = segment;
            Group = "";
            BasePath = "";
            // The alias defaults to the segment itself.
            Alias = segment;
        }

        public RouteEntry(string group, string segment, string basePath, string alias) {
            Segment = segment;
            Group = group;
            BasePath = basePath;
            Alias = alias;
        }

        public string BuildFullPath() {
            string path = Segment;
            // A slash is added only when needed: base "api" gives "api/users", while "api/" or an
            // empty base adds none.
            if (BasePath.Length > 0 && !BasePath.EndsWith("/")) path = "/" + path;
            path = BasePath + path;
            return path;
        }

        public bool Matches(string name) {
            // The third check swaps the argument order, passing name first.
            return LikeMatcher.M(Alias, name) || LikeMatcher.M(Segment, name) || LikeMatcher.M(name, BuildFullPath());
        }
    }
}
