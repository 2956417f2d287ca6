using System;

namespace QueryRewriting
{
    /// <summary>
    /// Used to flatten the concatenations of the select list.
    /// </summary>
    internal sealed class ExpressionSimplifier : ExpressionVisitor
    {
        /// <summary>
        /// flatten the select-list.
        /// </summary>
        private readonly ConcatFlattener flattener = new ConcatFlattener();

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="e">The parent listener.</param>
        /// <param name="f">The exception collector.</param>
        public ExpressionSimplifier(ExpressionVisitor e, ResultList<Exception> f)
            : base(e, f)
        {
        }

        /// <summary>
        /// walk the sql, and flatten the concatenations in the select list.
        /// </summary>
        /// <param name="e">The sql object that will be walk.</param>
        /// <param name="f">The schema metadata.</param>
        /// <param name="g">The collector to which the exception will be added.</param>
        public override void Rewrite(
            QueryNode e, IDataSource f, QueryScope g)
        {
            // Only column-set nodes have a select list to flatten.
            if (!(e is ColumnSetNode))
            {
                return;
            }

            if (e is JoinNode)
            {
                Rewrite(((JoinNode)e).t(), f, g);
                Rewrite(((JoinNode)e).E(), f, g);
            }
            else
            {
                ExpressionList<Expression2> _eAM0
                    = e.Th();
                // The item is read again from the node each time, while changes are written to the
                // list taken before the loop.
                for (int _fAM0 = 0;
                    _fAM0 < _eAM0.l();
                    _fAM0++)
                {
                    Expression2 _gAM0
                        = e.Th().t(_fAM0);

                    Expression2 _hAM0
                        = (Expression2)QueryExpressionUtils.RewriteExpression(_gAM0,
                        null, flattener);
                    // Only items that the rewrite actually replaced are stored back.
                    if (_gAM0 != _hAM0)
                    {
                        _eAM0.c(_fAM0, _hAM0);
                    }
                }

                // The list is always written back, even when nothing in it changed.
                e.ix(_eAM0);
            }
        }
    }
}
