namespace QueryRewriting
{
	/// <summary>
	/// Declares ActivateItem, a single action with no arguments and no result.
	/// </summary>
	internal interface IActivator
	{
		void ActivateItem();
	}
}
