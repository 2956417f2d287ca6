/*
 * Base for the builders that turn one comparison of a FilterPredicate2 into PushedCriteria. Create
 * first runs TryEnter, which asks the subclass's Accepts and then rejects the leaf if the context
 * already holds a value for the planner's WHERE clauses. Only after both checks pass is Build
 * called. Subclasses record their results through SetKeys, SetKeySets and MarkAlwaysFalse, and
 * callers read them back through the internal getters.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    internal abstract class PredicateBuilder {
        protected readonly FilterPredicate2 Context;
        protected readonly QueryPlanner Scope;
        protected readonly SelectQuery Index;
        protected readonly OrderedColumnMap Target;
        protected readonly IWriterCursor Options;
        protected readonly bool IsOuter;
        protected readonly bool HasKey;
        private bool entered;
		private bool? state;
		private ColumnExpression2[] keyColumns;
		private ResultList<ColumnExpression2[]> keyColumnSets;

		protected abstract bool Accepts(ILeafNode leaf, bool isEntered);

		protected abstract PushedCriteria Build(ILeafNode left, ILeafNode right, bool outer, bool isEntered);

		protected PredicateBuilder(FilterPredicate2 context, SelectQuery query, OrderedColumnMap target, IWriterCursor options,
			bool outer, bool isEntered) {
			Context = context;
			Index = query;
			Target = target;
			Options = options;
			IsOuter = outer;
			entered = isEntered;
			// The state starts as true when not yet entered and as null when entered; a successful
			// TryEnter resets it to null, and MarkAlwaysFalse sets it to false.
			state = isEntered ? null : (bool?) true;
			Scope = options.GetPath();
			// HasKey is fixed at construction from whether the planner reports the query as
			// unblocked.
			HasKey = Scope.IsUnblocked(query);
		}

        private bool TryEnter(ILeafNode leaf)
        {
			if (!Accepts(leaf, entered))
                return false;
            if (Context.HasValue(Scope.GetClauses(ContextKey.Where)))
                return false;
            entered = true;
            state = null;
            return true;
        }

		internal PushedCriteria Create(ILeafNode left, ILeafNode right) {
            PushedCriteria result;
            if (!TryEnter(left))
                result = null;
            else
                result = Build(left, right, IsOuter, entered);
            return result;
        }

		protected void MarkAlwaysFalse() {
            state = false;
        }

        protected void SetKeys(ColumnExpression2[] columns)
        {
            keyColumns = columns;
        }

        protected void SetKeySets(ResultList<ColumnExpression2[]> columnSets)
        {
            keyColumnSets = columnSets;
        }

        internal bool IsMatched() { return entered; }

        internal bool? GetState() { return state; }

        internal ColumnExpression2[] GetKeyColumns() { return keyColumns; }

        internal ResultList<ColumnExpression2[]> GetKeyColumnSets() { return keyColumnSets; }
	}
}
