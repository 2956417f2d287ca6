namespace rcp220p 
{
	/// <summary>
	/// Immutable record of one schema change. Only the fields that match its target are filled; the
	/// others hold empty strings and a null signature.
	/// </summary>
	internal class FNP
	{
		// The method/operation type of this change event.
		private readonly FNV method;

		// The keyspace in which the change occurred.
		private readonly string keyspace;

		// The table that has changed.
		private readonly string table;

		// The user-defined type that has changed.
		private readonly string typeName;

		// The kind of object that has changed.
		private readonly string target;

		// The name of a function that has changed.
		private readonly string functionName;

		// The name of an aggregate that has changed.
		private readonly string aggregateName;

		// The signature for a function or aggregate.
		private readonly Wjh<string> argumentTypes;

		/// <summary>
		/// Arguments arrive in a different order from the fields they fill; keep both lists in step
		/// when adding a field.
		/// </summary>
		public FNP(FNV changeMethod, string changedKeyspace, string changedTable, string changedTarget, string changedType, string changedAggregate, string changedFunction, Wjh<string> signature) 
		{
			method        = changeMethod;
			keyspace      = changedKeyspace;
			table         = changedTable;
			typeName      = changedType;
			aggregateName = changedAggregate;
			functionName  = changedFunction;
			argumentTypes = signature;
			target        = changedTarget;
		}
	}
}
