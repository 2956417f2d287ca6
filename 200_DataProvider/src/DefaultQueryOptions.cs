/*
 * Concrete options with default settings; cloning yields a fresh default instance rather than a
 * copy of the current one.
 */
namespace DataProvider {
    internal sealed class DefaultQueryOptions
     : QueryOptions2
     {
        public override QueryOptions2 Clone()
        {
            QueryOptions2 result = new DefaultQueryOptions();
            return result;
        }
    }
}
