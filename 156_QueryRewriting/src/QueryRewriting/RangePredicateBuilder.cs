/*
 * Builds pushed-down IN criteria when the left side is an InSubqueryCriteria with exactly one
 * value row and the right side is a KeySliceSource, binding them with a BindingInfo of kind In and
 * index -1. If Context.BuildInClauseCriteria returns criteria, they are returned. Otherwise the
 * result is a PushedCriteria with the text FALSE and the state marked false.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    internal sealed class RangePredicateBuilder : PredicateBuilder {
		internal RangePredicateBuilder(FilterPredicate2 context, SelectQuery query, OrderedColumnMap target, IWriterCursor options,
			bool outer, bool isEntered) : base(context, query, target, options, outer, isEntered) { }

		protected override bool Accepts(ILeafNode leaf, bool isEntered) {
			// Once entered and prepared, the builder adds a True value to the context and declines
			// the leaf, so Build is not called.
			if (isEntered && this.Scope.IsPrepared()) {
				Context.AddItem(ThreeValuedBoolean.True);
				return false;
			}
			return true;
		}

		protected override PushedCriteria Build(ILeafNode left, ILeafNode right, bool outer, bool isEntered) {
			IQueryTracer tracer = this.Scope.GetEnvironment();
			InSubqueryCriteria criteria = (InSubqueryCriteria) (object) left;
			string result = null;
			ResultList<Expression[]> valueRows = criteria.GetValueRows(tracer, false);
			if (valueRows != null && valueRows.Size() == 1) {
				((KeySliceSource) (object) right).BlockFetch();
				// Fetching on the right side stays blocked while its key tuples are read, and the
				// finally block re-allows it even when building throws.
				try {
					ResultList<Expression[]> tuples = ((KeySliceSource) (object) right).GetKeyTuples(outer);
					PushedCriteria pushed = Context.BuildInClauseCriteria(Index, new BindingInfo(BindingInfo.BindingKind.In, -1),
						valueRows.GetItemAt(0), null, tuples, null, isEntered, GetState(), Options);
					if (pushed != null)
						return pushed;
					outer = false;
				}
				finally {
					((KeySliceSource) (object) right).AllowFetch();
				}
				if (result != null) {
					TextBuilder s = new TextBuilder();
					Printer printer = Printer.GetDefault();
					s.Append(printer.Print(new ArgumentHolder(valueRows.GetItemAt(0))));
					s.Append(" ").Append(result);
					result = s.ToString();
				}
			}
			NodeSet joinSet = null;
			if (result == null) {
				MarkAlwaysFalse();
				result = "FALSE";
			}
			else if (HasKey) {
				ResultList<ColumnExpression2[]> results = criteria.GetResults(tracer, false);
				if (results != null && results.Size() == 1) {
					SetKeys(results.GetItemAt(0));
					SetKeySets(((KeySliceSource) right).GetSlices(outer));
					joinSet = Context.BuildJoinCondition(Index, Target, Options, GetKeyColumns(), GetKeyColumnSets());
				}
			}
			return new PushedCriteria(isEntered, result, GetState(), joinSet, Options);
		}
    }
}
