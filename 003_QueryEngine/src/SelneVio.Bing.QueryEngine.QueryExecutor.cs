using System;
using System.Data;

namespace QueryEngine
{
    internal sealed class QueryExecutor : CacheCommandBase
    {
        public QueryExecutor(DatabaseConnection c)
        {
            connection = c;
        }

        protected internal override IRowSet Execute()
        {
            DatabaseConnection c = connection;

            // The branch below runs only when timeout equals 1 and Tp() returns null; every other
            // call skips to the plain reader at the end of the method.
            var inMetadataMode = timeout == 1 && query.Tp() == null;
            if (inMetadataMode)
            {
                c.M();
                var d = query.C();
                CacheQuery e = null;
                // When the setting is on, d becomes c.q(CacheQuery.h(d)); if either call throws, d
                // keeps the original statement.
                if (IsNormalizeQueryEnabled())
                {
                    try
                    {
                        e = CacheQuery.h(d);
                        d = c.q(e);
                    }
                    catch (Exception)
                    {
                        // No-op, just use the statement as is
                    }
                }
                // The branch is chosen from query.C() itself, so the choice does not depend on any
                // replacement of d above.
                if (CacheQuery.M(query.C()))
                {
                    var j = OpenKeyInfoReader(c, d, flags);
                    return BuildResultSet(c, query.T().I(), j);
                }
                else
                {
                    // This path returns the integer from c.r wrapped in a RowCursor, not a built
                    // result set.
                    int k = c.r(d, parameters);
                    c.r();
                    return new RowCursor(k);
                }
            }

            IDataReader reader = OpenReader(c, query.C(), flags);
            return BuildResultSet(c, query.T().I(), reader);
        }

        /// <summary>
        /// Passes the key "NormalizeQuery" to context.o with true as the second argument.
        /// </summary>
        private bool IsNormalizeQueryEnabled()
        {
            bool b = true;
            bool c = context.o("NormalizeQuery", b);
            return c;
        }

        /// <summary>
        /// Set only by the constructor and read once per Execute call.
        /// </summary>
        private DatabaseConnection connection;
    }
}
