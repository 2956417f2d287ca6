namespace ConnectionProperties
{
	/// <summary>
	/// Extends IPathNode with access to a table.
	/// </summary>
	interface IPathNodeWithTable : IPathNode
	{
		PathTable GetTable();
    }
}
