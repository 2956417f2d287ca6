/*
 * Ten public boolean fields, all false on construction, set and read directly by callers.
 */
namespace QueryRewriting
{
    internal class RewriteFlags
    {
        public bool HasJoin;
        public bool HasSubquery;
        public bool IsDistinct;
        public bool HasGroupBy;
        public bool HasOrderBy;
        public bool HasHaving;
        public bool HasLimit;
        public bool HasUnion;
        public bool HasCte;
        public bool HasAlias;
    }
}
