namespace QueryEngine
{
	/// <summary>
	/// Query node that refers to a source field.
	/// </summary>
	internal class ReferenceDefinition : QueryNode
	{
		/// <summary>
		/// Set once in the constructor and returned unchanged by Target.
		/// </summary>
		private readonly QueryField target;

		/// <summary>
		/// Initializes a new instance of the <c>ReferenceDefinition</c> class with specified source.
		/// </summary>
		public ReferenceDefinition(QueryField source) : base(ActionKind.Reference)
		{
			this.target = source;
		}

		/// <summary>
		/// Returns the source.
		/// </summary>
		public QueryField Target()
		{
			QueryField source = this.target;
			return source;
		}
	}
}
