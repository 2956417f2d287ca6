using System;

namespace QueryRewriting
{
    /// <summary>
    /// Deal with count_distinct
    /// </summary>
    internal sealed class CountDistinctVisitor : ExpressionVisitor
    {
        /// <summary>
        /// The parent listener.
        /// </summary>
        /// <param name="e">The parent listener.</param>
        /// <param name="f">The listener to which to collect exceptions.</param>
        public CountDistinctVisitor(ExpressionVisitor e, ResultList<Exception> f)
            : base(e, f)
        {
        }

        /// <summary>
        /// walk the sql, to find the count(distinct ...), and to convert them to COUNT_DISTINCT.
        /// </summary>
        /// <param name="e">The object to be dealt.</param>
        /// <param name="f">The schema metadata.</param>
        /// <param name="g">The collector gathered exceptions.</param>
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
                SelectNode _eAM1 = (SelectNode)e;
                ErrorCollectingWalker _fAM1 = new ErrorCollectingWalker(this, d, f, g);
                _fAM1.Walk(_eAM1);

                // The loop only runs when the select list passes this check.
                if (QueryChecks.R(_eAM1.Th()))
                {
                    for (int _hAM1 = 0;
                        _hAM1 < _eAM1.Th().l(); _hAM1++)
                    {
                        Expression2 _iAM1
                             = _eAM1.Th().t(_hAM1);

                        if (!(_iAM1 is AliasedColumn))
                        {
                            continue;
                        }

                        // Function names are matched through the string helper.
                        if (!StringUtil2.uQ("COUNT", _iAM1.F()))
                        {
                            continue;
                        }

                        AliasedColumn _jAM1 = (AliasedColumn)_iAM1;
                        // Only the first argument is inspected, and it must itself be a DISTINCT
                        // call.
                        Expression _kAM1 = _jAM1.U().t(0);

                        if (!(_kAM1 is AliasedColumn))
                        {
                            continue;
                        }

                        AliasedColumn _lAM1 = (AliasedColumn)_kAM1;

                        if (!StringUtil2.uQ("DISTINCT", ((Expression2)_lAM1).F()))
                        {
                            continue;
                        }

                        // The outer alias is kept, and the arguments of DISTINCT become the
                        // arguments of the new function.
                        AliasedColumn _mAM1 = new AliasedColumn("COUNT_DISTINCT",
                            _jAM1.t(), _lAM1.U());
                        // The item is replaced at the same position, so the select list keeps its
                        // order.
                        _eAM1.Th().c(_hAM1, _mAM1);
                    }
                }
            }
        }
    }
}
