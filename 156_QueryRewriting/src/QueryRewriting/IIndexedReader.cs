namespace QueryRewriting
{
	/// <summary>
	/// Declares one read that returns an object for a row and column pair.
	/// </summary>
	internal interface IIndexedReader
	{
		object ReadIndexedPair(int row, int column);
	}
}
