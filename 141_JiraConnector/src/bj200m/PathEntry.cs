/*
 * Holds an entry's name, kind, parent path and id, builds its full path by joining parent and name
 * with one slash, and checks a value against the id, name or full path.
 */
using System;

namespace bj200m
{
    internal sealed class PathEntry
    {
        public String Name;
        public String Kind;
        public String Parent;
        public String Id;

        public PathEntry()
        {
            Name = "";
            Kind = "";
            Parent = "";
            Id = "";
        }

        public PathEntry(String name)
        {
            Name = name;
            Kind = "";
            Parent = "";
            Id = name;
        }

        public PathEntry(String kind, String name, String parent, String id)
        {
            Name = name;
            Kind = kind;
            Parent = parent;
            Id = id;
        }

        /// <summary>
        /// Adds a slash only when Parent is non-empty and lacks a trailing one, so Parent "a" or
        /// "a/" with Name "b" gives "a/b", and empty Parent gives "b". Parent must not be null.
        /// </summary>
        public String GetFullPath()
        {
            String path = Name;
            String result;
            if(Parent.Length > 0 && !Parent.EndsWith("/"))
            {
                path = "/" + path;
            }

            path = Parent + path;
            result = path;
            return result;
        }

        public bool Matches(String value)
        {
            // The value is the second argument for Id and Name but the first for the full path.
            bool matches = ULt.e(Id, value) || ULt.e(Name, value) || ULt.e(value, GetFullPath());
            return matches;
        }
    }
    /* namespace bj200m */
}
