/*
 * Declares thirty-four members over a workspace model of SelectQuery lists, tree node lists,
 * column sets and predicates. Several values come in get/set pairs: items by int index, an int
 * index, an int limit, and WriterOptions keyed by ColumnSetNode. Others add, remove or check
 * entries by SelectQuery. BeginModel and EndModel are parameterless.
 */
namespace QueryRewriting
{
	internal interface IWorkspaceModel
	{
		bool IsModelLoaded();

		/// <summary>
		/// Items are stored per int index, matching the index taken by SetModelItems.
		/// </summary>
		ResultList<SelectQuery> GetModelItems(int index);

		/// <summary>
		/// GetModelA through GetModelD return the same ResultList of ITreeNode type, and
		/// GetModelNested returns a list of such lists.
		/// </summary>
		ResultList<ITreeNode> GetModelA();

		ResultList<ITreeNode> GetModelB();

		ResultList<ITreeNode> GetModelC();

		ResultList<ITreeNode> GetModelD();

		ResultList<ResultList<ITreeNode>> GetModelNested();

		int GetModelCount();

		IWriterCursor GetModelRoot();

		ResultList<ColumnExpression2> GetModelByName(string name);

		/// <summary>
		/// Takes an int start and end.
		/// </summary>
		void SetModelRange(int start, int end);

		NodeSet GetModelEntry(SelectQuery query, int index);

		/// <summary>
		/// Two bools precede the query; swapping them still compiles.
		/// </summary>
		IResultSet ResolveModelEntry(bool first, bool second, SelectQuery query);

		/// <summary>
		/// Takes a ColumnSetNode, a query and a name array, and returns a ColumnSetNode.
		/// </summary>
		ColumnSetNode MergeModelEntry(ColumnSetNode node, SelectQuery query, string[] names);

		void SetModelItems(int index, ResultList<SelectQuery> queries);

		void SetModelFlag(bool flag);

		void SetModelMap(ComparerSortedMap<string, ICountedList> map, bool flag);

		/// <summary>
		/// Five inputs: the query, a list of queries, a dictionary from string to ColumnInfo2
		/// lists, a ColumnInfo2 array and an int count.
		/// </summary>
		void BuildModelEntry(SelectQuery query, ResultList<SelectQuery> queries, PropertyDictionary<string, ResultList<ColumnInfo2>> columns, ColumnInfo2[] selected, int count);

		void SetModelIndex(int index);

		int GetModelIndex();

		void SetModelLimit(int limit);

		int GetModelLimit();

		void RemoveModelEntry(SelectQuery query);

		bool HasModelEntry(SelectQuery query);

		/// <summary>
		/// WriterOptions are stored against a ColumnSetNode and read back through GetModelPair with
		/// the same node.
		/// </summary>
		void SetModelPair(ColumnSetNode node, WriterOptions options);

		WriterOptions GetModelPair(ColumnSetNode node);

		void SetModelName(SelectQuery query, string name);

		bool IsModelEntry(SelectQuery query);

		void SetModelQuery(ExpressionList<Expression2> expressions);

		void SetModelSources(ResultList<FilterPredicate> predicates);

		void BeginModel();

		/// <summary>
		/// Maps a JoinKind to an int.
		/// </summary>
		int GetModelKey(JoinKind kind);

		void EndModel();

		/// <summary>
		/// Takes a query and an IInfoHolder and returns an IProcessor.
		/// </summary>
		IProcessor ResolveModelPath(SelectQuery query, IInfoHolder holder);
	}
}
