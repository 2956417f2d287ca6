namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback given an ActionRequest over MetadataNodeBase and TableDefinition.
	/// </summary>
	internal delegate void DefineViewHandler(ActionRequest<MetadataNodeBase, TableDefinition> request);
}
