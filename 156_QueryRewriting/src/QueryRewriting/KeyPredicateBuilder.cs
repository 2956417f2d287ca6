/*
 * Builds pushed-down criteria for a column of the target query compared with a KeySliceSource.
 * When the predicate's source is bound to a non-constant BindingInfo, the source's key tuples
 * become IN clause criteria. Otherwise the source's own IN clause text is prefixed with the
 * printed operand. If that text is null, the literal FALSE is used and the state is marked false.
 * If the text exists and HasKey holds, the column and the source's slices become the key sets for
 * a join condition.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    internal sealed class KeyPredicateBuilder : PredicateBuilder {
		internal KeyPredicateBuilder(FilterPredicate2 context, SelectQuery query, OrderedColumnMap target, IWriterCursor options,
			bool outer, bool isEntered) : base(context, query, target, options, outer, isEntered) { }

		protected override bool Accepts(ILeafNode leaf, bool isEntered) {
			if (!StringUtil.NamesEqual(((ColumnExpression2) (object) leaf).GetNodeOwner().GetAlias(),
				this.Index.GetAlias()))
				return false;
			// Once entered and prepared, the builder records a True value in the context and
			// declines the leaf, so no criteria are built for it.
			if (isEntered && this.Scope.IsPrepared()) {
				Context.AddItem(ThreeValuedBoolean.True);
				return false;
			}
			return true;
		}

        protected override PushedCriteria Build(ILeafNode left, ILeafNode right, bool outer, bool isEntered)
        {
            Expression operand = ((BinaryExpression) (object) this.Context.GetSourceA()).GetOperand();
            string result = null;
            object binding = this.Scope.GetParameter((IResultHolder) Context.GetSourceA());
            if (binding is BindingInfo && !((BindingInfo) binding).IsConstant())
            {
                KeySliceSource source = (KeySliceSource) right;
                // Fetching stays blocked while the key tuples are read, and the finally block
                // re-allows it even if building throws.
                source.BlockFetch();
                try
                {
                    Expression[] operands = new Expression[] { operand };
                    ResultList<Expression[]> tuples = source.GetKeyTuples(outer);
                    PushedCriteria criteria = Context.BuildInClauseCriteria(this.Index, (BindingInfo) binding, operands, null,
                                  tuples, null, isEntered, GetState(), this.Options);
                    if (criteria != null)
                        return criteria;
                    outer = false;
                }
                finally
                {
                    source.AllowFetch();
                }
            }
            else
                result = ((KeySliceSource) right).GetInClause(outer);
            if (result != null)
            {
                TextBuilder s = new TextBuilder();
                Printer printer = Printer.GetDefault();
                s.Append(printer.Print(operand));
                s.Append(" ").Append(result);
                result = s.ToString();
            }
            NodeSet joinSet = null;
            if (result == null)
            {
                MarkAlwaysFalse();
                result = "FALSE";
            }
            else if (HasKey)
            {
                ColumnExpression2[] keys = new ColumnExpression2[] { (ColumnExpression2) (object) left };
                SetKeys(keys);
                SetKeySets(((KeySliceSource) right).GetSlices(outer));
                // A join set is built only when text criteria exist and HasKey holds; otherwise
                // null is passed to PushedCriteria.
                joinSet = Context.BuildJoinCondition(Index, Target, Options, GetKeyColumns(), GetKeyColumnSets());
            }
            return new PushedCriteria(isEntered, result, GetState(), joinSet, Options);
        }
    }
}
