namespace QueryRewriting
{
	/// <summary>
	/// Declares the public ReleaseNode contract, which CacheRequest inherits.
	/// </summary>
	public interface IDisposableNode
	{
		void ReleaseNode();
	}
}
