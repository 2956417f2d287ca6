namespace QueryRewriting
{
	/// <summary>
	/// Declares one getter that returns a CacheRequest.
	/// </summary>
	internal interface IWorkspaceProvider
	{
		CacheRequest GetWorkspace();
	}
}
