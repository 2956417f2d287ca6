namespace QueryRewriting
{
	/// <summary>
	/// Declares access to an ICommandText array, a presence check and a count.
	/// </summary>
	internal interface IResultSet
	{
		ICommandText[] GetResultItems();

		bool HasResults();

		int GetResultCount();
	}
}
