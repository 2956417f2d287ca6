/*
 * Chooses how a connection is limited, based on its QueryLimit option. With no resolver, a
 * non-positive resolver index or a handle that fails to resolve, it returns a no-op NoLimit;
 * otherwise it returns a QueryLimiter.
 */
namespace QueryRewriting
{
    class LimiterFactory
    {
        public static global::QueryRewriting.ConnectionEvents CreateLimiter(global::QueryRewriting.Connection connection)
        {
            global::QueryRewriting.IHandleResolver resolver = (global::QueryRewriting.IHandleResolver)connection.GetRawOption(global::QueryRewriting.OptionKey.QueryLimit);
            global::QueryRewriting.ConnectionEvents limiter;
            if (resolver == null)
            {
                limiter = new global::QueryRewriting.NoLimit();
            }
            else
            {
                // Short-circuits, so TryResolveHandle runs only for a positive index. That index
                // becomes the limiter's query cap and the scope becomes its period.
                bool noLimit = resolver.GetResolverIndex() <= 0 || !resolver.TryResolveHandle(connection);
                if (noLimit)
                {
                    limiter = new global::QueryRewriting.NoLimit();
                }
                else
                {
                    limiter = new global::QueryRewriting.QueryLimiter(connection.GetStatFilePath(), resolver.GetResolverIndex(), resolver.GetResolverScope());
                }
            }
            return limiter;
        }
    }
}
