/*
 * Supplies this provider's query operation: each CreateOperation call returns a new
 * ForwardingValueSource.
 */
namespace SharePointProvider
{
    internal sealed class CamlQueryFactory : QueryFactoryBase
    {
        public override IQueryOperation CreateOperation()
        {
            IQueryOperation operation = new ForwardingValueSource();
            return operation;
        }
    }
}
