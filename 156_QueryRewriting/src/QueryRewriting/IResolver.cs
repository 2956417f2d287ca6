namespace QueryRewriting
{
	/// <summary>
	/// Declares two lookups by name that return IItemCollection, and one by-name dispose step.
	/// </summary>
	internal interface IResolver
	{
		IItemCollection ResolveFirst(string name);

		IItemCollection ResolveSecond(string name);

		void ResolveDispose(string name);
	}
}
