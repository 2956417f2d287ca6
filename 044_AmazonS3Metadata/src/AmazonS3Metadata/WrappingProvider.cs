/*
 * Resolves through the base provider, then returns that result wrapped in a ResultWrapper.
 */
namespace AmazonS3Metadata
{
    internal sealed class WrappingProvider : BaseProvider
    {
        public WrappingProvider(ProviderOptions2 options, ProviderContext context) : base(options, context) { }

        public override TransferSource Resolve(RequestContext request, RequestOptions callback)
        {
            // The base result must be a ResultNode, or this cast throws InvalidCastException.
            ResultNode result = (ResultNode)base.Resolve(request, callback);
            TransferSource wrapped = new ResultWrapper(result);
            return wrapped;
        }
    }
}
