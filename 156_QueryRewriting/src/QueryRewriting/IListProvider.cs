namespace QueryRewriting
{
	/// <summary>
	/// Declares one parameterless method that returns a string array.
	/// </summary>
	internal interface IListProvider
	{
		string[] GetList();
	}
}
