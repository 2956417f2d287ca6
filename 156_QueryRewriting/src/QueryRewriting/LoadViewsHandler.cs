namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback given RequestArgs over MetadataNodeBase and ViewInfo.
	/// </summary>
	internal delegate void LoadViewsHandler(RequestArgs<MetadataNodeBase, ViewInfo> args);
}
