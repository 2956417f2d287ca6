using System;

namespace QueryRewriting
{
    /// <summary>
    /// Removes a sort list that only refers to aliased select items.
    /// </summary>
    internal class SortRemovalVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Give the parent listener.
        /// </summary>
        /// <param name="e">The parent listener.</param>
        /// <param name="f">The listener for exceptions.</param>
        public SortRemovalVisitor(ExpressionVisitor e, ResultList<Exception> f)
            : base(e, f)
        {
        }

        /// <summary>
        /// walk the statment, and clear the sort list if every item refers to an alias.
        /// </summary>
        /// <param name="e">The sql object.</param>
        /// <param name="f">The schema that has the database metadata.</param>
        /// <param name="g">The collector that is used to collect the exceptions.</param>
        public override void Rewrite(
            QueryNode e, IDataSource f, QueryScope g)
        {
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
                SelectNode _eAP = (SelectNode)e;
                ErrorCollectingWalker _fAP = new ErrorCollectingWalker(this, d, f, g);
                // Nested parts are handled before this select's own sort list.
                _fAP.Walk(_eAP);

                ExpressionList<Expression> _hAP = _eAP.Ls();

                // A null or empty sort list is left as it is.
                if ((_hAP != null) && (_hAP.l() > 0))
                {
                    for (int i = 0; i < _hAP.l(); i++)
                    {
                        Expression _jAP = _hAP.t(i);

                        // A direct alias reference is always allowed to be dropped.
                        if (_jAP is ColumnAlias)
                        {
                            continue;
                        }
                        else if (_jAP is ColumnReference)
                        {
                            if (IsAliasedColumn((ColumnReference)_jAP, _eAP))
                            {
                                continue;
                            }
                            else
                            {
                                // A single sort key that is not an alias keeps the whole sort
                                // list.
                                return;
                            }
                        }
                        else
                        {
                            // Any other kind of sort key also keeps the list.
                            return;
                        }
                    }

                    // Reached only when every key refers to an alias; the sort list is then
                    // cleared.
                    _eAP.S(new ExpressionList<Expression>(), false);
                }
            }
        }

        /// <summary>
        /// Search whether the column is an alias of the query or of its nested query.
        /// </summary>
        /// <param name="e">The column.</param>
        /// <param name="f">Where the column's from.</param>
        /// <returns>Is true if it is in the query.</returns>
        private bool IsAliasedColumn(ColumnReference e, ColumnSetNode f)
        {
            ExpressionList<Expression2> _fAP = f.Th();
            for (int g = 0; g < _fAP.l(); g++)
            {
                Expression2 _hAP = _fAP.t(g);
                // Only a matching name whose item is an alias node counts.
                if (StringUtil2.uQ(e.t(), _hAP.t()))
                {
                    if (_hAP is ColumnAlias)
                    {
                        return true;
                    }
                }
            }

            SelectQuery _iAP = f.Tv();

            // Without a match here, the search goes on into the nested source, one level per call.
            if (_iAP.HasNestedSource())
            {
                // search currents query's subquery
                return IsAliasedColumn(e, _iAP.GetNestedSource());
            }

            return false;
        }
    }
}
