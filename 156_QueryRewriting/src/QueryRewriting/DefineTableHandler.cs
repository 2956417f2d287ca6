namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback given an ActionRequest over SchemaNode and TableDefinition.
	/// </summary>
	internal delegate void DefineTableHandler(ActionRequest<SchemaNode, TableDefinition> request);
}
