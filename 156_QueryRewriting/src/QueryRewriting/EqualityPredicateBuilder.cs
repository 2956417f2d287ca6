/*
 * Turns an equality between a column of the target query and an InSubqueryCriteria into
 * pushed-down IN criteria, using that column as the single key and its expression as the single
 * operand. When HasKey holds, the right side's results become the key sets. When the predicate's
 * source is bound to a non-constant BindingInfo, the value rows feed
 * Context.BuildInClauseCriteria; if there are no rows or nothing is built, the state is marked
 * false and the keys are cleared.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    internal sealed class EqualityPredicateBuilder : PredicateBuilder {
		internal EqualityPredicateBuilder(FilterPredicate2 context, SelectQuery query, OrderedColumnMap target, IWriterCursor options, bool outer,
			bool isEntered) : base(context, query, target, options, outer, isEntered) { }

		/// <summary>
		/// Only columns whose owner alias matches the query's alias under StringUtil.NamesEqual are
		/// accepted.
		/// </summary>
		protected override bool Accepts(ILeafNode leaf, bool isEntered) {
			return StringUtil.NamesEqual(((ColumnExpression2) (object) leaf).GetNodeOwner().GetAlias(),
				this.Index.GetAlias()) ? true : false;
		}

		protected override PushedCriteria Build(ILeafNode left, ILeafNode right, bool outer, bool isEntered) {
			IQueryTracer tracer = this.Scope.GetEnvironment();
			InSubqueryCriteria criteria = (InSubqueryCriteria) (object) right;
			if (HasKey) {
				ResultList<ColumnExpression2[]> results = criteria.GetResults(tracer, true);
				if (results != null && !results.IsEmpty()) {
					ColumnExpression2[] keys = new ColumnExpression2[] { (ColumnExpression2) (object) left };
					SetKeys(keys);
					SetKeySets(results);
				}
			}
			object binding = this.Scope.GetParameter((IResultHolder) Context.GetSourceA());
			if (binding is BindingInfo && !((BindingInfo) binding).IsConstant()) {
				Expression[] operands
					= new Expression[] { ((ColumnExpression2) (object) left).GetNodeB() };
				ResultList<Expression[]> valueRows = criteria.GetValueRows(tracer, true);
				if (valueRows != null && !valueRows.IsEmpty()) {
					PushedCriteria pushed = Context.BuildInClauseCriteria(this.Index, (BindingInfo) binding, operands,
						GetKeyColumns(), valueRows, GetKeyColumnSets(), isEntered, GetState(), this.Options);
					if (pushed != null)
						return pushed;
				}
				MarkAlwaysFalse();
				SetKeys(null);
				SetKeySets(null);
			}
			return null;
		}
    }
}
