namespace QueryRewriting
{
	/// <summary>
	/// Declares a parameterless method named Finalize with no result.
	/// </summary>
	internal interface IFinalizer
	{
		void Finalize();
	}
}
