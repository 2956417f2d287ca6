namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback given RequestArgs over SchemaNode and TableNode.
	/// </summary>
	internal delegate void LoadTreeHandler(RequestArgs<SchemaNode, TableNode> args);
}
