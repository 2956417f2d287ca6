/*
 * Picks a name from a slash-separated prefix: the part after the last "/", found with LastIndexOf
 * and j. With isLeaf set and that part equal to leftPad ("%" through the two wrappers), the part
 * before it is used instead. If isEVDEFEN is also set, attrPrefix and "child" are appended to it.
 */
using System;

namespace DataProvider
{
    internal class PathNameResolver
    {
        public static string ChildMarker = "%";

        public static string ResolveName(string cur_prefix, string attrPrefix, bool isLeaf)
        {
            return ResolveNameWithChild(cur_prefix, attrPrefix, isLeaf, false);
        }

        public static string ResolveNameWithChild(string cur_prefix, string attrPrefix, bool isLeaf, bool isEVDEFEN)
        {
            return ResolveNameCore(cur_prefix, attrPrefix, isLeaf, isEVDEFEN, ChildMarker);
        }

        public static string ResolveNameCore(string cur_prefix, string attrPrefix, bool isLeaf, bool isEVDEFEN, string leftPad)
        {
            int ind = cur_prefix.LastIndexOf('/');
            string res = StringSlicer.j(cur_prefix, ind + 1);

            // Example: "a/b/%" with isLeaf gives "b", or "b" plus attrPrefix plus "child" when
            // isEVDEFEN is set. A prefix with no "/" gives ind -1, so j starts at 0.
            if (isLeaf && res.Equals(leftPad))
            {
                cur_prefix = StringSlicer.g(cur_prefix, 0, ind);
                ind = cur_prefix.LastIndexOf('/');
                res = StringSlicer.j(cur_prefix, ind + 1);

                if (isEVDEFEN)
                {
                    res = res + attrPrefix + "child";
                }
            }

            return res;
        }
    }
}
