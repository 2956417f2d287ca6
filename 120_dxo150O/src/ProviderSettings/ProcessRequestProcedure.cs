/*
 * Loads the operation context and then applies rate-limit state stored by earlier calls through
 * RateLimitTracker.ApplyStoredLimits.
 */
namespace ProviderSettings
{
	/// <summary>
	/// Applies the stored rate limit state to the request context.
	/// </summary>
	internal class ProcessRequestProcedure : XeroOperationBase, IOperation
	{
		public string GetRequestSuffix()
		{
			string rv = "";
			return rv;
		}

		public void Execute(OperationContext data)
		{
			LoadContext(data);
			RateLimitTracker.ApplyStoredLimits(data);
		}
	}
}
