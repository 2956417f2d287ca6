namespace QueryEngine {
	/// <summary>
	/// Get, open and close handlers by name.
	/// </summary>
	internal interface ISchemaHandlerProvider {
		QueryEngine.DataReader GetSchemaHandler(string name);
		QueryEngine.DataReader OpenSchemaHandler(string name);
		void CloseSchemaHandler(string name);
	}
}
