using System;

namespace QueryRewriting
{
    /// <summary>
    /// Gives generated aliases to the computed select items.
    /// </summary>
    internal sealed class AliasAssigningVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Give the parent listener.
        /// </summary>
        /// <param name="_eAK2">The parent listener.</param>
        /// <param name="_fAK2">The listener for exceptions.</param>
        public AliasAssigningVisitor(ExpressionVisitor _eAK2, ResultList<Exception> _fAK2)
            :
            base(_eAK2, _fAK2)
        {
        }

        /// <summary>
        /// walk the statment, find the computed select items without alias and give them one.
        /// </summary>
        /// <param name="_eAK3">The sql object.</param>
        /// <param name="_fAK3">The schema that has the database metadata.</param>
        /// <param name="_gAK3">The collector that is used to collect the exceptions.</param>
        public override void Rewrite(
            QueryNode _eAK3, IDataSource _fAK3, QueryScope _gAK3)
        {
            // Only column-set nodes carry a select list, so any other statement kind is left
            // untouched.
            if (!(_eAK3 is ColumnSetNode))
            {
                return;
            }

            // A join has no select list of its own; each side is rewritten separately so aliases
            // are numbered per side.
            if (_eAK3 is JoinNode)
            {
                Rewrite(((JoinNode)_eAK3).t(), _fAK3, _gAK3);
                Rewrite(((JoinNode)_eAK3).E(), _fAK3, _gAK3);
            }
            else
            {
                // The walker visits nested parts first, so inner queries get their aliases before
                // this level is renumbered.
                ErrorCollectingWalker _hAK3 = new ErrorCollectingWalker(this, d, _fAK3, _gAK3);
                _hAK3.Walk(_eAK3);
                SelectNode _iAK3 = (SelectNode)_eAK3;
                ExpressionList<Expression2> _jAK3 = new ExpressionList<Expression2>();
                // Counts only the items that receive a generated alias, so the numbering starts at
                // c1 and has no gaps.
                int _kAK3 = 0;
                foreach (Expression2 _lAK3 in _iAK3.Th().c())
                {
                    // Items that already have an alias keep it and do not consume a number.
                    if (_lAK3.A())
                    {
                        _jAK3.Add(_lAK3);
                    }
                    else if (_lAK3 is AggregateWithContext)
                    {
                        // Example: a plain column, then two unaliased aggregates, gives the
                        // aggregates c1 and c2.
                        _kAK3++;
                        _jAK3.Add(new AggregateWithContext(_lAK3.F(),
                            AliasName(_kAK3), ((AggregateWithContext)_lAK3).U(), true,
                            ((AggregateWithContext)_lAK3).F(), ((AggregateWithContext)_lAK3).A()));
                    }
                    else if (_lAK3 is AliasedColumn)
                    {
                        _kAK3++;
                        _jAK3.Add(new AliasedColumn(_lAK3.F(),
                            AliasName(_kAK3), ((AliasedColumn)_lAK3).U(),
                            ((AliasedColumn)_lAK3).F()));
                    }
                    else if (_lAK3 is ColumnDefinition)
                    {
                        _kAK3++;
                        ColumnDefinition _mAK3 = (ColumnDefinition)_lAK3;
                        _jAK3.Add(new ColumnDefinition(_lAK3.F(),
                            AliasName(_kAK3), _mAK3.W(), _mAK3.R(), _mAK3.t()));
                    }
                    else
                    {
                        // Plain items of any other kind pass through unchanged and are not
                        // counted.
                        _jAK3.Add(_lAK3);
                    }
                }

                // The select list is only replaced when at least one alias was generated, so
                // untouched queries keep their original list object.
                if (_kAK3 > 0)
                {
                    _iAK3.ix(_jAK3);
                }
            }
        }

        /// <summary>
        /// Get the generated alias name of the column.
        /// </summary>
        /// <param name="_eAK4">The alias number.</param>
        /// <returns>forms like "c"+eAK4.</returns>
        private static string AliasName(int _eAK4)
        {
            // Generated names have the form "c" plus the counter, e.g. 3 gives "c3"; a user alias
            // of that form could collide with it.
            string _fAK4 = "c" + _eAK4;
            return _fAK4;
        }
    }
}
