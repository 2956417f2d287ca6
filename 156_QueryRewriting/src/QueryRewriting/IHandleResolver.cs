namespace QueryRewriting
{
	/// <summary>
	/// Declares an int index, a LimitPeriod scope and a bool-returning attempt on an
	/// IConnectionHost.
	/// </summary>
	internal interface IHandleResolver
	{
		int GetResolverIndex();

		LimitPeriod GetResolverScope();

		bool TryResolveHandle(IConnectionHost host);
	}
}
