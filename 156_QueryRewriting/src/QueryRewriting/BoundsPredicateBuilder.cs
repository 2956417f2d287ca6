/*
 * Builds pushed-down IN criteria when both sides of the predicate are InSubqueryCriteria. The left
 * side must supply exactly one row of key columns or operand values, and the right side at least
 * one row. Key columns are recorded only when HasKey holds. Criteria are built only when the
 * planner binds the predicate's source to a non-constant BindingInfo; if none can be built, the
 * state is marked false, the keys are cleared and null is returned.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    internal sealed class BoundsPredicateBuilder : PredicateBuilder {
		internal BoundsPredicateBuilder(FilterPredicate2 context, SelectQuery query, OrderedColumnMap target, IWriterCursor options, bool outer,
			bool isEntered) : base(context, query, target, options, outer, isEntered) { }

		/// <summary>
		/// Every leaf is accepted, so TryEnter in the base class depends only on the WHERE clause
		/// check.
		/// </summary>
		protected override bool Accepts(ILeafNode leaf, bool isEntered) {
			return true;
		}

		protected override PushedCriteria Build(ILeafNode left, ILeafNode right, bool outer, bool isEntered) {
			IQueryTracer tracer = this.Scope.GetEnvironment();
			InSubqueryCriteria leftCriteria = (InSubqueryCriteria) (object) left;
			InSubqueryCriteria rightCriteria = (InSubqueryCriteria) (object) right;
			if (HasKey) {
				ResultList<ColumnExpression2[]> leftResults = leftCriteria.GetResults(tracer, false);
				if (leftResults != null && leftResults.Size() == 1) {
					SetKeys(leftResults.GetItemAt(0));
					ResultList<ColumnExpression2[]> rightResults = rightCriteria.GetResults(tracer, false);
					if (rightResults != null && !rightResults.IsEmpty())
						SetKeySets(rightResults);
				}
			}
			object binding = this.Scope.GetParameter((IResultHolder) Context.GetSourceA());
			if (binding is BindingInfo && !((BindingInfo) binding).IsConstant()) {
				ResultList<Expression[]> leftRows = leftCriteria.GetValueRows(tracer, false);
				if (leftRows != null && leftRows.Size() == 1) {
					ResultList<Expression[]> valueRows = rightCriteria.GetValueRows(tracer, false);
					if (valueRows != null && !valueRows.IsEmpty()) {
						PushedCriteria pushed = Context.BuildInClauseCriteria(Index, (BindingInfo) binding, leftRows.GetItemAt(0),
							GetKeyColumns(), valueRows, GetKeyColumnSets(), isEntered, GetState(),
							Options);
						if (pushed != null)
							return pushed;
					}
				}
				MarkAlwaysFalse();
				SetKeys(null);
				SetKeySets(null);
			}
			return null;
		}
    }
}
