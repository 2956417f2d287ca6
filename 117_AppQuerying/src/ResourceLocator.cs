/*
 * Holds a resource's name, alias, base path and key as public fields, joins base path and name
 * into one path, and tests a pattern against key, name and that path.
 */
using System;

namespace App.Querying
{
    sealed class ResourceLocator
    {
        public string Name, Alias, BasePath, Key;

        public ResourceLocator()
        {
            Name = "";
            Alias = "";
            BasePath = "";
            Key = "";
        }

        public ResourceLocator( string name )
        {
            Name = name;
            Alias = "";
            BasePath = "";
            // The key defaults to the name here.
            Key = name;
        }
        public ResourceLocator( string alias, string name, string basePath, string key )
        {
            Name = name;
            Alias = alias;
            BasePath = basePath;
            Key = key;
        }

        public string ResolvePath()
        {
            String path = Name;
            String result;
            // For example, base "data" and name "x" give "data/x", base "data/" gives the same,
            // and an empty base gives "x".
            if ( BasePath.Length > 0 && !BasePath.EndsWith( "/" ) )
            {
                path = "/" + path;
            }
            path = BasePath + path;
            result = path;
            return result;
        }
        public bool Matches( String pattern )
        {
            // The path check passes the pattern as the first argument, unlike the key and name
            // checks, and the checks stop at the first true.
            return StringMatcher.g(Key, pattern) || StringMatcher.g(Name, pattern) || StringMatcher.g(pattern, ResolvePath());
        } // Matches
    }
}
