/*
 * Resolves statements via the base provider and returns each result wrapped in a WrappedResult.
 */
namespace SalesforceConnector {
    internal sealed class ResultWrapper : ResultProviderBase {
        public ResultWrapper(ProviderContext context, IConnection connection) : base(context, connection) {
        }
        public override MetadataRow Resolve(IStatement statement, QueryParameters parameters) {
            // The cast through object throws InvalidCastException at run time when the base result
            // is not an InnerResult.
            InnerResult inner = (InnerResult)(object)base.Resolve(statement, parameters);
            MetadataRow result = new WrappedResult(inner);
            return result;
        }
    }
}
