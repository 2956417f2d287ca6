/*
 * A cache node fixed to mode -99 whose lookup checks the element directly, with no conversion.
 */
namespace DataProvider
{
    sealed class NoLimitCache : OrderedCacheNode
    {
        public NoLimitCache(ICompilationContext context)
            : base(-99, context)
        {
        }

        public override bool HasEntry(IElement element)
        {
            bool found = ContainsKey(element);
            return found;
        }
    }
}
