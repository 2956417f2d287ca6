/*
 * Tests an incoming path against a route's alias, bare path and root-joined path, succeeding on
 * the first hit.
 */
using System;
using System.Security.Permissions;

namespace XmlDataProvider
{
    internal sealed class RouteMatcher
    {
        public String Path;
        public String Name;
        public String Root;
        public String Alias;

        public RouteMatcher() { Path = ""; Name = ""; Root = ""; Alias = ""; }
        public RouteMatcher(String path) { Path = path; Name = ""; Root = ""; Alias = path; }
        public RouteMatcher(String name, String path, String root, String alias) { Path = path; Name = name; Root = root; Alias = alias; }

        public String BuildFullPath()
        {
            String fullPath = Path;
            
            // Joins with "/" only when Root is non-empty and lacks one: Root "api" and Path
            // "users" give "api/users", while Root "" gives "users".
            if(!((Root.Length <= 0) || Root.EndsWith("/")))
            {
                fullPath = "/" + fullPath;
            }

            fullPath = Root + fullPath;
            
            String result = fullPath;

            return result;
        }

        public bool Matches(String path)
        {
            // The third check takes the incoming path as its first argument, reversing the earlier
            // order.
            bool result = (PathComparer.IsMatch( Alias , path ) || PathComparer.IsMatch( Path , path ) || PathComparer.IsMatch( path , BuildFullPath() ));

            return result;
        }
    } 
    
}
