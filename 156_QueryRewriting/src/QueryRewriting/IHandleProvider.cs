namespace QueryRewriting
{
	/// <summary>
	/// Declares a setter and a getter for an IConnectionHost.
	/// </summary>
	internal interface IHandleProvider
	{
		void SetHandle(IConnectionHost host);

		IConnectionHost GetHandle();
	}
}
