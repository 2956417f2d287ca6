namespace QueryRewriting
{
	/// <summary>
	/// Declares MarkItem, which takes a single name string.
	/// </summary>
	internal interface IMarker
	{
		void MarkItem(string name);
	}
}
