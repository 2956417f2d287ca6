/*
 * Dialect subclass whose constructor passes SqlDialect.k.G() to Builder.sQ, and whose CreateNew
 * builds a fresh instance from the current GetTypeMapper result.
 */
namespace DataProvider
{
    internal sealed class SessionCommand : SqlDialect2
    {
        public SessionCommand(DialectOptions theTableProvider) : base(theTableProvider)
        {
            Builder.sQ(SqlDialect.k.G());
        }

        public override SqlDialect2 CreateNew()
        {
            SqlDialect2 lRetVal = new SessionCommand(GetTypeMapper());

            return lRetVal;
        }
    }
}
