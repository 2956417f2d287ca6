/*
 * Runs a statement through the base bulk-load processor, then wraps the returned BcpBulkResult in
 * a BcpResultReader for the caller.
 */
namespace DataProvider.BulkLoading
{
    internal sealed class BcpBulkLoadProcessor : BulkLoadProcessorBase
    {
        public BcpBulkLoadProcessor(BulkLoadContext context, BulkLoadOptions options)
            : base(context, options) { }
        public override IResultReader Execute(Statement statement, QueryContext queryContext)
        {
            // The cast throws InvalidCastException if the base returns any other result type.
            BcpBulkResult result = (BcpBulkResult)base.Execute(statement, queryContext);
            IResultReader reader = new BcpResultReader(result);
            return reader;
        }
    }
}
