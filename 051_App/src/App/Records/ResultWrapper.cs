/*
 * Builds the base adapter's result for a request and returns it wrapped in a WrappedResult.
 */
namespace App.Records
{
    internal sealed class ResultWrapper : BaseAdapter
    {
        public ResultWrapper(ProviderOptions options, IColumnSet columns) : base(options, columns)
        {
        }

        public override ResultNode Wrap(QueryRequest request, RequestContext context)
        {
            // The cast throws InvalidCastException if the base returns a node that is not an
            // InnerResult.
            InnerResult inner = (InnerResult)base.Wrap(request, context);
            return new WrappedResult(inner);
        }
    }
}
