/*
 * Statement-level session contract that combines a SQL context with plan state. It holds
 * subqueries, a current node, named batch writers, per-node limits, index plans and scope values.
 */
namespace QueryRewriting {
	internal interface ISessionChannel : ISqlContext, IPlanState
	{
		void SetSubQueries(SubQueryHolder subQueries);

		SubQueryHolder GetSubQueries();

		bool HasSubQueries();

		void SetCurrentNode(MappingSpec node);

		MappingSpec GetCurrentNode();

		void AddBinding(string name, IBatchWriter writer);

		IBatchWriter GetBinding(string name);

		ISqlContext GetParentContext();

		LookupTable<object, LookupTable<string, object> > GetScopeValues();

		void SetLimit(MappingSpec node, SchemaNode limit);

		SchemaNode GetLimit(MappingSpec node);

		/// <summary>
		/// Takes a reader result and returns ICommandParameters, the same type that GetIndexPlan
		/// returns by name.
		/// </summary>
		ICommandParameters ReplaceIndexPlan(string name, DataReaderWrapper result);

		ICommandParameters GetIndexPlan(string name);

		ValueList<MappingSpec> GetMergeCandidates();

		ValueList<NamedReference> GetNamedRows(string name);
	}
}
