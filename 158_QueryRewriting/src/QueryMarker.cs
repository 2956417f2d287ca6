/*
 * Empty class with only a no-argument constructor, carrying no state or behavior.
 */
namespace QueryRewriting {
    internal class QueryMarker
    {
        public QueryMarker()
        {
        }
    }
}
