namespace ConnectionProperties
{
	/// <summary>
	/// Derives from CommandHandle, so a path context can be passed wherever a handle is expected.
	/// </summary>
	interface IPathContext : CommandHandle
	{
		void SetSession(RowCollection session);

		RowCollection GetSession();


		bool IsActive();

		void SetNodeId(FilterBuilder nodeId);

		FilterBuilder GetCurrentNodeId();


		void RegisterName(string name, IValueHandler handler);

		IValueHandler ResolveName(string name);

		CommandHandle GetParentContext();

		/// <summary>
		/// Returns a two-level map: each object key maps to its own string-to-object map.
		/// </summary>
		ConnectionProperties2<object,ConnectionProperties2<string,object>> GetBindings();

		void BindNode(FilterBuilder nodeId, IParameterValue value);

		IParameterValue LookupNode(FilterBuilder nodeId);
    }
}
