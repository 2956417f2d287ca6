/*
 * Wraps each base-provider result, returning the base's CacheEntry inside a ResultView.
 */
namespace ProviderMetadata
{
	internal sealed class ResultWrapper : ResultProviderBase
	{
		public ResultWrapper(ProviderSettings providerSettings, ConnectionSettings connectionSettings)
			:
			base(providerSettings, connectionSettings)
		{
		}
		public override ResolvedQuery Create(IExecutionContext context, QueryPlan plan)
		{
			// The cast throws InvalidCastException unless the base result is a CacheEntry.
			CacheEntry entry = (CacheEntry)base.Create(context, plan);
			ResolvedQuery view = new ResultView(entry);
			return view;
		}
	}
}
