/*
 * Implements IQueryContext over the inherited connection. Each key-store lookup builds a new
 * RestrictedQueryValidator, hands it the connection current at call time, and delegates the
 * request to it. SetCurrentState swaps that connection, so it changes the lookups made after it,
 * and no validator is kept between calls.
 */
using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class QueryTranslatorAdapter : DelegatingConnection2, IQueryContext
    {
        public QueryTranslatorAdapter(IConnectionHost host, IQuerySource source) : base(host, source) { }

        public IKeyStoreSource GetItem2(ConnectionSource source)
        {
            RestrictedQueryValidator validator = new RestrictedQueryValidator();
            validator.SetCurrentState(connection);
            IKeyStoreSource result = validator.GetItem2(source);
            return result;
        }

        public IKeyStoreSource GetItemByRef(CacheRequest request)
        {
            RestrictedQueryValidator validator = new RestrictedQueryValidator();
            validator.SetCurrentState(connection);
            IKeyStoreSource result = validator.GetItemByRef(request);
            return result;
        }

        public IKeyStoreSource FindItem(ConnectionSource source)
        {
            RestrictedQueryValidator validator = new RestrictedQueryValidator();
            validator.SetCurrentState(connection);
            IKeyStoreSource result = validator.FindItem(source);
            return result;
        }

        public IConnectionHost GetCurrentState()
        {
            IConnectionHost host = connection;
            return host;
        }

        public void SetCurrentState(IConnectionHost host)
        {
            // The host set here is what later GetItem2, GetItemByRef and FindItem calls pass to
            // their validators.
            connection = host;
        }
    }
}
