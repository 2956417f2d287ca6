namespace QueryRewriting
{
	/// <summary>
	/// Defines a callback that takes a TableNode and returns a string.
	/// </summary>
	internal delegate string GenerateScriptHandler(TableNode table);
}
